/*
 * Serves authenticated HTTP endpoints for a customer's subscriptions, orders, refunds, passbook
 * and order feedback. Each action works out a customer or order id from the caller's "customerid"
 * claim or from the request body and hands it to a fresh MT_Customerinfo_DAL. It then either maps
 * the first table of the returned DataSet into a model object or returns the DataSet unchanged.
 * Actions share no state, and each builds its own data access object per request. Any exception,
 * including failed id parsing or missing body keys, becomes a 500 response whose ErrorMessage
 * carries the exception text.
 */
using DataAccessHandler;
using RalvoRa.DAO;
using RalvoRa.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;

namespace RalvoRa.Controllers
{
    public partial class MT_CustomerInfoController : ApiController
    {
        /// <summary>
        /// Restarts a subscription menu and returns the resulting cart menu list. The body must
        /// contain "subscription_menu_id" and may contain "customer_id"; staff roles are allowed
        /// here as well as customers.
        /// </summary>
        [Authorize(Roles = "user,sa,admin,chef,customersupport")]
        [HttpPost]
        [Route("api/restart_subscription")]
        public IHttpActionResult restart_subscription([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            SubscriptionMenuListInfo objSubscriptionMenuListInfo = null;
            try
            {
                int customerId = 0;
                // A "customer_id" in the body takes precedence over the claim. Without it,
                // FindFirst returns null for a token that has no "customerid" claim, .Value then
                // throws, and the request ends as a 500.
                if(dictCustomer.ContainsKey("customer_id"))
                {
                    customerId = int.Parse(dictCustomer["customer_id"]);
                }
                else
                {
                    customerId = int.Parse(identity.FindFirst("customerid").Value);
                }
                
                string user = identity.Name;
                // int.Parse throws KeyNotFoundException when the key is absent, FormatException
                // for text such as "12a", and OverflowException above Int32.MaxValue. The catch
                // block turns each of these into a 500.
                int subscriptionId = int.Parse(dictCustomer["subscription_menu_id"]);

                MT_Customerinfo_DAL objCustomer = new MT_Customerinfo_DAL();
                DataSet dSet = objCustomer.restart_subscription(customerId, subscriptionId, user);

                // If the data layer returns null or a DataSet with no tables, the model stays null
                // and the client receives 200 with null content. An empty first table is still
                // passed to the mapper.
                if (dSet != null && dSet.Tables.Count > 0)
                {
                    objSubscriptionMenuListInfo = new SubscriptionMenuListInfo().GetSubscriptionCartMenuListObject(dSet.Tables[0]);
                }

                return Ok(objSubscriptionMenuListInfo);
            }
            catch (Exception ex)
            {
                // Every action in this controller returns this same error/error_description shape
                // with status 500.
                ErrorMessage objErrorMessage = new ErrorMessage();
                objErrorMessage.error = "InternalServerError";
                objErrorMessage.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErrorMessage);
            }
        }

        /// <summary>
        /// Returns the logged-in customer's passbook. Only the "user" role may call it, and the
        /// customer comes solely from the token claim.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpGet]
        [Route("api/get_passbook")]
        public IHttpActionResult getPassbook()
        {            
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            try
            {
                int customerId = int.Parse(identity.FindFirst("customerid").Value);
                string user = identity.Name;

                PassbookInfo objPassbook = new PassbookInfo();
                MT_Customerinfo_DAL objCustomer = new MT_Customerinfo_DAL();
                DataSet dSet = objCustomer.getPassbookInfo(customerId);

                // This check also requires at least one row. With zero rows, the default
                // PassbookInfo created above is returned instead of null, so the client still
                // receives an object.
                if (dSet != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows.Count > 0)
                {
                    objPassbook = objPassbook.getPassbook(dSet.Tables[0]);
                }
                
                return Ok(objPassbook);                
            }
            catch( Exception ex)
            {
                ErrorMessage objErrorMessage = new ErrorMessage();
                objErrorMessage.error = "InternalServerError";
                objErrorMessage.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErrorMessage);
            }
        }
        [Authorize(Roles = "user")]
        [HttpGet]
        [Route("api/get_upcoming_order_summary_list")]
        public IHttpActionResult getUpcomingActiveOrder_summary_list()
        {
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            try
            {
                int customerId = int.Parse(identity.FindFirst("customerid").Value);
                string user = identity.Name;

                // Stays null when no table comes back, which gives a 200 response with null
                // content, as in restart_subscription.
                UpcomingOrderSummary objOrderSummaryList = null;
                MT_Customerinfo_DAL objCustomer = new MT_Customerinfo_DAL();
                DataSet dSet = objCustomer.getUpcomingOrderSummaryList(customerId);

                if (dSet != null && dSet.Tables.Count > 0)
                {
                    objOrderSummaryList = new UpcomingOrderSummary().GetUpcomingOrderSummaryListObject(dSet.Tables[0]);
                }
                
                return Ok(objOrderSummaryList);
            }
            catch (Exception ex)
            {
                ErrorMessage objErrorMessage = new ErrorMessage();
                objErrorMessage.error = "InternalServerError";
                objErrorMessage.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErrorMessage);
            }
        }
        /// <summary>
        /// Lists the caller's active orders. The DataSet is returned directly instead of being
        /// mapped into a model.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpGet]
        [Route("api/get_order_summary_list")]
        public IHttpActionResult getActiveOrder_summary_list()
        {            
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            try
            {
                int customerId = int.Parse(identity.FindFirst("customerid").Value);
                string user = identity.Name;

                OrderSummaryList objOrderSummaryList = new OrderSummaryList();
                MT_Customerinfo_DAL objCustomer = new MT_Customerinfo_DAL();
                DataSet dSet = objCustomer.getOrderSummaryList(customerId);

                if (dSet != null && dSet.Tables.Count > 0)
                {
                    // Renaming the first table sets the key under which the serialized DataSet
                    // exposes it, so clients read the rows from "ActiveOrdersList". Any further
                    // tables keep the names the data layer gave them.
                    dSet.Tables[0].TableName = "ActiveOrdersList";
                }
                
                // Because the raw DataSet is serialized, the query's column names become the
                // response field names. Changing the data-layer query therefore changes the API
                // contract.
                return Ok(dSet);
            }
            catch (Exception ex)
            {
                ErrorMessage objErrorMessage = new ErrorMessage();
                objErrorMessage.error = "InternalServerError";
                objErrorMessage.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErrorMessage);
            }
        }

        [Authorize(Roles = "user")]
        [HttpGet]
        [Route("api/get_archive_order_summary_list")]
        public IHttpActionResult getArchiveOrder_summary_list()
        {
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            try
            {
                int customerId = int.Parse(identity.FindFirst("customerid").Value);
                string user = identity.Name;

                OrderSummaryList objOrderSummaryList = new OrderSummaryList();
                MT_Customerinfo_DAL objCustomer = new MT_Customerinfo_DAL();
                DataSet dSet = objCustomer.getOrderSummaryList_Archived(customerId);

                if (dSet != null && dSet.Tables.Count > 0)
                {
                    // Gives the archived list its own table name, so clients can tell it apart
                    // from the active list returned by get_order_summary_list.
                    dSet.Tables[0].TableName = "ArchiveOrdersList";
                }

                return Ok(dSet);
            }
            catch (Exception ex)
            {
                ErrorMessage objErrorMessage = new ErrorMessage();
                objErrorMessage.error = "InternalServerError";
                objErrorMessage.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErrorMessage);
            }
        }

        /// <summary>
        /// Returns one order's menu details. Only the body's "order_id" is passed to the data
        /// layer.
        /// </summary>
        [Authorize(Roles = "user,sa,admin")]
        [HttpPost]
        [Route("api/get_order_summary_details")]
        public IHttpActionResult getOrder_summary_details([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            try
            {
                int customerId = int.Parse(identity.FindFirst("customerid").Value);
                string user = identity.Name;

                OrderMenuListInfo objOrderMenuListInfo = new OrderMenuListInfo();
                int orderId = int.Parse(dictCustomer["order_id"]);
                MT_Customerinfo_DAL objCustomer = new MT_Customerinfo_DAL();
                DataSet dSet = objCustomer.getOrderSummaryDetails(orderId);

                if (dSet != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows.Count > 0)
                {
                    // Once the first table has rows, the result must contain at least three
                    // tables. Otherwise Tables[1] or Tables[2] throws and the request returns 500.
                    // With no rows, an empty OrderMenuListInfo is returned.
                    objOrderMenuListInfo = new OrderMenuListInfo().GetOrderMenuListObject(dSet.Tables[0], dSet.Tables[1], dSet.Tables[2]);
                }
                
                return Ok(objOrderMenuListInfo);
            }
            catch (Exception ex)
            {
                ErrorMessage objErrorMessage = new ErrorMessage();
                objErrorMessage.error = "InternalServerError";
                objErrorMessage.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErrorMessage);
            }
        }

        [Authorize(Roles = "user,sa,admin")]
        [HttpPost]
        [Route("api/get_refund_order_details")]
        public IHttpActionResult getRefund_Order_Details([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            try
            {
                int customerId = int.Parse(identity.FindFirst("customerid").Value);
                string user = identity.Name;
                OrderMenuListInfo objOrderMenuListInfo = new OrderMenuListInfo();
                int orderId = int.Parse(dictCustomer["order_id"]);
                MT_Customerinfo_DAL objCustomer = new MT_Customerinfo_DAL();
                DataSet dSet = objCustomer.getRefundOrderDetails(orderId);

                // The ExpandoObject builds the response one field at a time. When no row is found,
                // it serializes as an empty object rather than null.
                dynamic orderInfo = new ExpandoObject();
                if (dSet != null && dSet.Tables.Count > 0 && dSet.Tables[0].Rows.Count > 0)
                {
                    // Only the first row is read, and any further rows are ignored.
                    orderInfo.customer_order_id = dSet.Tables[0].Rows[0]["customer_order_id"].ToString();
                    // DateTime.Parse and ToShortDateString both use the server's current culture,
                    // so the output date format depends on server settings. A NULL created_on
                    // becomes an empty string, Parse throws, and the result is a 500.
                    orderInfo.order_date = DateTime.Parse(dSet.Tables[0].Rows[0]["created_on"].ToString()).ToShortDateString();
                    orderInfo.amount = dSet.Tables[0].Rows[0]["paid_amount"].ToString();
                    orderInfo.id = dSet.Tables[0].Rows[0]["id"].ToString();
                    orderInfo.refund_id = dSet.Tables[0].Rows[0]["refund_id"].ToString();
                    // A database NULL converts to an empty string through ToString. In that case
                    // refund_date is never added, so the field is missing from the JSON instead of
                    // present as null.
                    if(dSet.Tables[0].Rows[0]["refund_date"].ToString() != null && dSet.Tables[0].Rows[0]["refund_date"].ToString() != string.Empty)
                        orderInfo.refund_date = DateTime.Parse(dSet.Tables[0].Rows[0]["refund_date"].ToString()).ToShortDateString();
                    // The refund amount comes from the "amount" column, while the order amount
                    // above comes from "paid_amount".
                    orderInfo.refund_amount = dSet.Tables[0].Rows[0]["amount"].ToString();
                    orderInfo.update_by = dSet.Tables[0].Rows[0]["update_by"].ToString();
                    orderInfo.is_cod = dSet.Tables[0].Rows[0]["is_cod"].ToString();
                    orderInfo.reason_for_cancel = dSet.Tables[0].Rows[0]["reason_for_cancel"].ToString();
                }

                return Ok(orderInfo);
            }
            catch (Exception ex)
            {
                ErrorMessage objErrorMessage = new ErrorMessage();
                objErrorMessage.error = "InternalServerError";
                objErrorMessage.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErrorMessage);
            }
        }

        /// <summary>
        /// Saves feedback text for an order. The caller's identity name is passed along with it,
        /// and the data layer's DataSet is returned as is.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_feedback_info")]
        public IHttpActionResult Update_feedback_info([FromBody] Dictionary<string, string> dictCustomer)
        {            
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            string result = string.Empty;

            try
            {
                int customerId = int.Parse(identity.FindFirst("customerid").Value);
                string user = identity.Name;

                int order_id = int.Parse(dictCustomer["order_id"]);
                // A missing "feedback_info" key throws KeyNotFoundException, which ends in the 500
                // path. The text is forwarded without any changes.
                string feedback_info = dictCustomer["feedback_info"];

                MT_Customerinfo_DAL objCustomer = new MT_Customerinfo_DAL();
                DataSet dSet = objCustomer.Update_feedback_info(order_id, user, feedback_info);

                return Ok(dSet);
            }
            catch (Exception ex)
            {
                ErrorMessage objErrorMessage = new ErrorMessage();
                objErrorMessage.error = "InternalServerError";
                // Unlike the earlier actions, this message uses the "internal exception:" wording
                // before the exception text.
                objErrorMessage.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErrorMessage);
            }
        }
        /// <summary>
        /// Reads the stored feedback for an order. Customers and the "sa" and "admin" roles may
        /// call it, and the lookup uses only the body's "order_id".
        /// </summary>
        [Authorize(Roles = "user,sa,admin")]
        [HttpPost]
        [Route("api/get_feedback_info")]
        public IHttpActionResult Get_feedback_info([FromBody] Dictionary<string, string> dictCustomer)
        {            
            var identity = (System.Security.Claims.ClaimsIdentity)User.Identity;
            string result = string.Empty;

            try
            {
                int order_id = int.Parse(dictCustomer["order_id"]);                
                MT_Customerinfo_DAL objCustomer = new MT_Customerinfo_DAL();
                DataSet dSet = objCustomer.Get_feedback_info(order_id);
               
                // Returns the DataSet without renaming any table, so the serialized table names
                // are whatever the data layer assigned.
                return Ok(dSet);
            }
            catch (Exception ex)
            {
                ErrorMessage objErrorMessage = new ErrorMessage();
                objErrorMessage.error = "InternalServerError";
                objErrorMessage.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErrorMessage);
            }
        }
    }
}
