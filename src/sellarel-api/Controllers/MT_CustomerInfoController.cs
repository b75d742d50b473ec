/*
 * Holds customer-facing endpoints for notifications and delivery areas, plus two small JSON
 * transfer classes. Actions that identify the caller read the "customerid" claim from the
 * authenticated ClaimsIdentity and pass it to MT_Customerinfo_DAL. The delivery-area actions go
 * through MT_MenuInfoDAL instead. Each action catches any exception and returns a 500
 * ErrorMessage, so a missing claim, a missing body key or an unexpected DataSet shape all reach
 * the caller as the same error.
 */
using DataAccessHandler;
using RalvoRa.DAO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;

namespace RalvoRa.Controllers
{
    public partial class MT_CustomerInfoController : ApiController
    {
        [Authorize(Roles = "user,sa,admin")]
        [Route("api/get_notification_info")]
        [HttpGet]
        public IHttpActionResult Get_notification_info()
        {
            var identity = (ClaimsIdentity)User.Identity;
            string retMessage = string.Empty;
            try
            {
                // FindFirst returns null when the claim is absent, so .Value throws. int.Parse
                // throws on non-numeric text. Both cases end in the 500 response below.
                int customerid = int.Parse(identity.FindFirst("customerid").Value);
                MT_Customerinfo_DAL customerDAL = new MT_Customerinfo_DAL();
                DataSet dataset = customerDAL.Get_notification_info(customerid);
                // The ExpandoObject serializes as a plain object with just the two properties set
                // here.
                dynamic response = new System.Dynamic.ExpandoObject();
                response.notification_info = dataset.Tables[0];
                // The DAL result must hold at least two tables, and the second must have a row
                // with a "count" column. For example, a count of 3 yields new_notification_count
                // "3" as a string. A missing table or row throws and becomes a 500.
                response.new_notification_count = dataset.Tables[1].Rows[0]["count"].ToString();
                return Ok(response);
            }
            catch (Exception ex)
            {
                ErrorMessage error = new ErrorMessage();
                error.error = "InternalServerError";
                error.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, error);
            }
        }

        [Route("api/add_send_notification")]
        [HttpPost]
        public IHttpActionResult add_send_notification([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (ClaimsIdentity)User.Identity;
            string retMessage = string.Empty;

            try
            {
                int customerid = int.Parse(identity.FindFirst("customerid").Value);
                // The body must contain both keys. A missing key throws KeyNotFoundException, and
                // a missing body leaves dictCustomer null. Both end in a 500.
                string fcm_title = dictCustomer["fcm_title"];
                string fcm_text = dictCustomer["fcm_text"];

                MT_Customerinfo_DAL customerDAL = new MT_Customerinfo_DAL();
                // The literal 1 and the empty string are passed on every call. The timestamp is
                // the server's local time, not UTC.
                customerDAL.add_Send_Notification(customerid, fcm_title, fcm_text, 1, DateTime.Now, "");
                ReturnMessage retMsg = new ReturnMessage();
                // "notificationsent" is returned whenever the DAL call does not throw. Its result
                // is not inspected.
                retMsg.retMessage = "notificationsent";
                return Ok(retMsg);
            }
            catch (Exception ex)
            {
                ErrorMessage error = new ErrorMessage();
                error.error = "InternalServerError";
                error.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, error);
            }
        }

        [Route("api/get_deliveryarea_info")]
        [HttpGet]
        public IHttpActionResult Get_DeliveryArea_Info()
        {
            string retMessage = string.Empty;
            try
            {
                // This endpoint reads no identity, so its response does not depend on the caller.
                MT_MenuInfoDAL menuInfoDAL = new MT_MenuInfoDAL();
                DataSet ds = menuInfoDAL.GetDeliveryAreaList();
                return Ok(ds);
            }
            catch (Exception ex)
            {
                ErrorMessage error = new ErrorMessage();
                error.error = "InternalServerError";
                error.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, error);
            }
        }

        [Authorize(Roles = "user")]
        [Route("api/update_delivery_area_suggest_info")]
        [HttpPost]
        public IHttpActionResult Update_Delivery_Area_Suggest([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (ClaimsIdentity)User.Identity;

            try
            {
                int customerid = int.Parse(identity.FindFirst("customerid").Value);
                // The identity's Name value is sent to the DAL as the customer area, next to the
                // area taken from the request body.
                string customer_area = identity.Name;
                string delivery_area = dictCustomer["delivery_area"];

                MT_MenuInfoDAL menuInfoDAL = new MT_MenuInfoDAL();
                int errorCode = menuInfoDAL.Update_Delivery_Area_Suggest(delivery_area, customer_area);
                ReturnMessage retMsg = new ReturnMessage();
                // A positive code maps to "success". Zero or a negative code maps to "error". Both
                // go back with HTTP 200, so callers must check retMessage rather than the status.
                if (errorCode > 0)
                {
                    retMsg.retMessage = "success";
                }
                else
                {
                    retMsg.retMessage = "error";
                }
                return Ok(retMsg);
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

    /// <summary>
    /// These classes match JSON shaped as {"employees":[{"arrstring":"..."}]}, where each element
    /// carries a single string.
    /// </summary>
    public class employees
    {
        public string arrstring { get; set; }
    }
    public class EmpRootObject
    {
        public List<employees> employees { get; set; }
    }
}
