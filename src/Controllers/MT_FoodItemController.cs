/*
 * Serves two GET endpoints that each create a new MT_FoodItem_DAL, fetch one DataSet and return it
 * unchanged with a 200 response. Any exception becomes a 500 response whose ErrorMessage
 * description ends with the exception's own message.
 */
using DataAccessHandler;
using RalvoRa.DAO;
using System;
using System.Data;
using System.Data.Common;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;

namespace RalvoRa.Controllers
{
    public class MT_FoodItemController : ApiController
    {
        /// <summary>
        /// The leading "~/" makes this an absolute attribute route, so any route prefix on the
        /// controller is ignored and the URL is exactly api/get_food_category_info.
        /// </summary>
        [Route("~/api/get_food_category_info")]
        [HttpGet]
        public IHttpActionResult GetFoodCategoryInfo()
        {
            try
            {
                MT_FoodItem_DAL foodItemDAL = new MT_FoodItem_DAL();
                // The DataSet is serialized as it is, so the tables and columns the DAL returns
                // form the response shape.
                DataSet foodItemDS = foodItemDAL.GetMealCategoryInfo();
                return Ok(foodItemDS);
            }
            catch (Exception ex)
            {
                // Every action in this controller builds the same error body, so callers can rely
                // on the fields "error" and "error_description".
                ErrorMessage error = new ErrorMessage();
                error.error = "InternalServerError";
                error.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, error);
            }
        }
        [Route("~/api/get_menu_section_info")]
        [HttpGet]
        public IHttpActionResult GetMenuSectionInfo()
        {
            try
            {
                MT_FoodItem_DAL foodItemDAL = new MT_FoodItem_DAL();
                // Same flow as the category endpoint, with a different DAL query.
                DataSet foodItemDS = foodItemDAL.GetMenuSectionInfo();
                return Ok(foodItemDS);
            }
            catch (Exception ex)
            {
                ErrorMessage error = new ErrorMessage();
                error.error = "InternalServerError";
                error.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, error);
            }
        }
    }
}
