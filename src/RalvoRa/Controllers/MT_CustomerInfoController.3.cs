/*
 * Serves Web API endpoints for customer wallet top-ups and meal subscriptions. It captures an
 * authorized Razorpay payment and records the credit, reports a kitchen status for a cart, adds,
 * updates, removes and reads subscription cart items, and lists, cancels and pauses subscriptions
 * for customers or staff. Each action reads claims from the caller's ClaimsIdentity and parses
 * string fields from the posted dictionary. It then calls its own new MT_Customerinfo_DAL and maps
 * the first table of any returned DataSet into a list-info object. No state is shared between
 * actions. Exceptions raised inside the try blocks become a 500 response whose ErrorMessage
 * description ends with the exception text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Web.Http;
using System.Security.Claims;
using System.Net.Http;
using RalvoRa.DAO;
using Razorpay.Api;
using System.Dynamic;
using Newtonsoft.Json;
using System.Net.Mail;
using System.Data;
namespace RalvoRa.Controllers
{
    public partial class MT_CustomerInfoController : ApiController
    {
        
        /// <summary>
        /// Fetches the payment named by payment_id from Razorpay. Only when its status is
        /// "authorized" does it capture it for its full amount and then record the wallet credit
        /// through the DAL. Any other status, for example "captured" or "failed", is thrown as an
        /// exception, so the caller gets a 500 whose description ends with that status word.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_payment_capture_wallet")]
        public IHttpActionResult update_payment_capture_wallet([FromBody] Dictionary<string, string> dictCustomer)
        {
            // The username claim is read before the try block, so a missing claim here is not
            // turned into the ErrorMessage response below.
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            string namefull = identity.FindFirst("username").Value;
            try
            {
               
                // The customerid claim must hold an integer string; a missing claim or bad text
                // throws and ends in the 500 response.
                int customerid = int.Parse(identity.FindFirst("customerid").Value);
                string customer_name = identity.Name;
                
                
                // A body without payment_id throws KeyNotFoundException, which the catch turns
                // into a 500.
                string payment_id = dictCustomer["payment_id"];
                Razorpay.Api.RazorpayClient client;

                // A fresh client is built for each request from the key pair held in SysConstants.
                client = new RazorpayClient(SysConstants.raz_key, SysConstants.raz_sec);
                Razorpay.Api.Payment payment = client.Payment.Fetch(payment_id);

                string status = (string)payment["status"];
                // Razorpay reports amounts in the currency's smallest unit, so this value is later
                // divided by 100 before it is stored as credit.
                double amount = (double)payment["amount"];
                string method = (string)payment["method"];
                // The top-up id is read from the payment's notes and must parse as an integer; it
                // is passed to the DAL as the receipt id.
                var topupID = (String)payment["notes"]["topup_id"];
                int receiptId = int.Parse(topupID);
                // created_at is Unix epoch seconds. The epoch DateTime has Unspecified kind, which
                // ToLocalTime later treats as UTC; for example 86400 gives 1970-01-02 00:00 UTC
                // before conversion to server local time.
                System.DateTime dtCapturedTime = new DateTime(1970, 1, 1).AddSeconds((double)payment["created_at"]);
                dynamic Json = new ExpandoObject();
                // Capture and credit happen only for a payment that is still in the authorized
                // state, so a payment already captured is neither captured nor credited again on
                // this path.
                if (status == "authorized")
                {
                    Dictionary<string, object> options = new Dictionary<string, object>();
                    options.Add("amount", amount);
                    // The capture runs before the DAL update. If capture throws, no credit is
                    // written. If the DAL call throws after a successful capture, the payment
                    // stays captured while the caller still receives a 500.
                    payment.Capture(options);
                    MT_Customerinfo_DAL objCustomerinfo_DAL = new MT_Customerinfo_DAL();
                    // Converts to the main currency unit for the credit: 25050 becomes 250.5. The
                    // capture time is passed in server local time, and the username claim is
                    // passed as the acting user.
                    objCustomerinfo_DAL.updateCustomerCredits(customerid, customer_name, receiptId, payment_id, method, dtCapturedTime.ToLocalTime(), amount / 100.0, namefull);
                    Json.retMessage = "success";
                    // A retValue of 0 together with "success" marks the completed top-up for the
                    // client.
                    Json.retValue = 0;
                }
                else
                {
                    // The exception message is the raw status string, which the catch appends to
                    // the support text.
                    throw new Exception(status);
                    
                }


                return Ok(Json);
            }
            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                // The exception message is exposed to the caller inside error_description.
                message.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, message);
            }
        }

        

       
        /// <summary>
        /// Reads the customerid claim and parses to_pay_amount from the body, then returns Ok with
        /// an empty string. A missing or malformed value in either place ends in the 500 response
        /// instead.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_order_old")]
        public IHttpActionResult update_order([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                 int.Parse(identity.FindFirst("customerid").Value);
                 _ = identity.Name;
                  // double.Parse uses the server's current culture, so the decimal separator
                  // accepted depends on that culture.
                  double.Parse(dictCustomer["to_pay_amount"]);

                new MT_Customerinfo_DAL();
                dynamic retJson = "";
                

                return Ok(retJson);
            }
            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                message.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, message);
            }

        }

        /// <summary>
        /// Returns the DAL's kitchen status text for the posted cart_id in
        /// ReturnMessage.retMessage. The caller must hold the user role.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/kitchen_status")]
        public IHttpActionResult Get_kitchen_status([FromBody] Dictionary<string, string> dictCustomer)
        {
            _ = (ClaimsIdentity)User.Identity;
            string kitchenOperationStatus = string.Empty;
            try
            {
                // cart_id is required and must be an integer; otherwise the catch answers with
                // 500.
                int cart_id = int.Parse(dictCustomer["cart_id"]);

                MT_Customerinfo_DAL objCustomerinfo_DAL = new MT_Customerinfo_DAL();
                kitchenOperationStatus = objCustomerinfo_DAL.getKitchen_status(cart_id);

                ReturnMessage returnMessageObj = new ReturnMessage();
                returnMessageObj.retMessage = kitchenOperationStatus;
                return Ok(returnMessageObj);



            }


            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                // This group of actions uses "internal exception:" wording instead of the
                // support-center wording used elsewhere.
                message.error_description = "Something went wrong in this request. internal exception: " + ex.Message;

                return Content(HttpStatusCode.InternalServerError, message);
            }
        }

        

        /// <summary>
        /// Carries no Authorize attribute of its own. When the identity is not authenticated,
        /// customerid stays 0 and username stays empty, and both are still sent to the DAL.
        /// </summary>
        [HttpPost]
        [Route("api/add_update_subscription_cart")]
        public IHttpActionResult Add_update_subscription_cart([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            SubscriptionCartMenuListInfo cartobj = null;
            DataSet ds = null;

            try
            {
                int customerid = 0;
                string username = string.Empty;
                if (identity.IsAuthenticated)
                {
                    customerid = int.Parse(identity.FindFirst("customerid").Value);
                    username = identity.Name;
                }
                // The cart JSON argument is always sent as an empty string from this action.
                string cartjson = "";
                int customer_subscription_cart_id = 0;
                // A missing or empty customer_subscription_cart_id is sent to the DAL as 0. Any
                // other value must parse as an integer.
                if (dictCustomer.ContainsKey("customer_subscription_cart_id") && dictCustomer["customer_subscription_cart_id"] != string.Empty)
                {
                    customer_subscription_cart_id = int.Parse(dictCustomer["customer_subscription_cart_id"]);
                }
                // menu_summary_id, qty, delivery_address_id and subscription_pattern_id are all
                // required integers; a missing key or bad text ends in 500.
                int menu_summary_id = int.Parse(dictCustomer["menu_summary_id"]);
                int qty = int.Parse(dictCustomer["qty"]);
                int delivery_address_id = int.Parse(dictCustomer["delivery_address_id"]);
                int subscription_pattern_id = int.Parse(dictCustomer["subscription_pattern_id"]);
                // The pattern value is passed through as raw text with no parsing.
                string subscription_pattern_value = dictCustomer["subscription_pattern_value"];

                MT_Customerinfo_DAL objCustomerinfo_DAL = new MT_Customerinfo_DAL();
                ds = objCustomerinfo_DAL.Add_update_subscription_cart(customerid, cartjson, customer_subscription_cart_id, menu_summary_id, qty, delivery_address_id, subscription_pattern_id, subscription_pattern_value, username);

                // A null DataSet or one with no tables leaves cartobj null, so the response is 200
                // with a null body rather than an error.
                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        // Only the first table of the DataSet is mapped; any later tables are
                        // ignored.
                        cartobj = new SubscriptionCartMenuListInfo().GetSubscriptionCartMenuListObject(ds.Tables[0]);
                        
                    }
                }
                return Ok(cartobj);
            }


            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                message.error_description = "Something went wrong in this request. internal exception: " + ex.Message;

                return Content(HttpStatusCode.InternalServerError, message);
            }
        }

        /// <summary>
        /// Removes one subscription cart item and returns the cart as the DAL reports it
        /// afterwards. Unlike the add action, customer_subscription_cart_id is required here.
        /// </summary>
        [HttpPost]
        [Route("api/remove_subscription_cart_item")]
        public IHttpActionResult Remove_subscription_cart_item([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            SubscriptionCartMenuListInfo cartobj = null;
            DataSet ds = null;

            try
            {
                int customerid = 0;
                string username = string.Empty;
                if (identity.IsAuthenticated)
                {
                    customerid = int.Parse(identity.FindFirst("customerid").Value);
                    username = identity.Name;
                }
                string cartjson = "";
                int customer_subscription_cart_id = int.Parse(dictCustomer["customer_subscription_cart_id"]);

                MT_Customerinfo_DAL objCustomerinfo_DAL = new MT_Customerinfo_DAL();
                // The cart JSON is sent empty, and the customer id falls back to 0 for
                // unauthenticated callers.
                ds = objCustomerinfo_DAL.removeSubscriptionCartItem(customerid, cartjson, customer_subscription_cart_id);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        cartobj = new SubscriptionCartMenuListInfo().GetSubscriptionCartMenuListObject(ds.Tables[0]);

                    }
                }
                return Ok(cartobj);
            }


            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                message.error_description = "Something went wrong in this request. internal exception: " + ex.Message;

                return Content(HttpStatusCode.InternalServerError, message);
            }
        }

        /// <summary>
        /// Returns the caller's subscription cart. Nothing is read from the body, and 0 is passed
        /// for both trailing DAL arguments, whereas the by-menu action below puts a menu id in the
        /// third.
        /// </summary>
        [HttpGet]
        [Route("api/get_subscription_cart_info")]
        public IHttpActionResult get_subscription_cart_info([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            SubscriptionCartMenuListInfo cartobj = null;
            DataSet ds = null;

            try
            {
                int customerid = 0;
                string username = string.Empty;
                if (identity.IsAuthenticated)
                {
                    customerid = int.Parse(identity.FindFirst("customerid").Value);
                    username = identity.Name;
                }
                MT_Customerinfo_DAL objCustomerinfo_DAL = new MT_Customerinfo_DAL();
                // An unauthenticated caller reaches the DAL with customer id 0.
                ds = objCustomerinfo_DAL.get_subscription_cart_info(customerid, 0, 0);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        cartobj = new SubscriptionCartMenuListInfo().GetSubscriptionCartMenuListObject(ds.Tables[0]);

                    }
                }
                return Ok(cartobj);
            }


            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                message.error_description = "Something went wrong in this request. internal exception: " + ex.Message;

                return Content(HttpStatusCode.InternalServerError, message);
            }
        }

        /// <summary>
        /// Same as the cart read above, but narrows the DAL query by the posted menu_summary_id in
        /// the third argument.
        /// </summary>
        [HttpPost]
        [Route("api/get_subscription_cart_info_by_menu")]
        public IHttpActionResult get_subscription_cart_info_by_menu([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            SubscriptionCartMenuListInfo cartobj = null;
            DataSet ds = null;

            try
            {
                int customerid = 0;
                string username = string.Empty;
                if (identity.IsAuthenticated)
                {
                    customerid = int.Parse(identity.FindFirst("customerid").Value);
                    username = identity.Name;
                }
                // menu_summary_id is required; a missing or non-integer value ends in 500.
                int _menu_summary_id= int.Parse(dictCustomer["menu_summary_id"]);
                MT_Customerinfo_DAL objCustomerinfo_DAL = new MT_Customerinfo_DAL();
                ds = objCustomerinfo_DAL.get_subscription_cart_info(customerid, 0, _menu_summary_id);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        cartobj = new SubscriptionCartMenuListInfo().GetSubscriptionCartMenuListObject(ds.Tables[0]);

                    }
                }
                return Ok(cartobj);
            }


            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                message.error_description = "Something went wrong in this request. internal exception: " + ex.Message;

                return Content(HttpStatusCode.InternalServerError, message);
            }
        }
        /// <summary>
        /// Lists the calling customer's subscriptions. The customer id always comes from the token
        /// claim, never from the body.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpGet]
        [Route("api/get_subscription_menu_list")]
        public IHttpActionResult get_subscription_menu_list([FromBody]Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            SubscriptionMenuListInfo cartobj = null;

            try
            {
                int customerid = int.Parse(identity.FindFirst("customerid").Value);
                _ = identity.Name;

                MT_Customerinfo_DAL objCustomerinfo_DAL = new MT_Customerinfo_DAL();
                DataSet ds = objCustomerinfo_DAL.get_subscription_list(customerid);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        // This maps into SubscriptionMenuListInfo, a different type from the cart
                        // actions' SubscriptionCartMenuListInfo.
                        cartobj = new SubscriptionMenuListInfo().GetSubscriptionCartMenuListObject(ds.Tables[0]);
                    }
                }
                return Ok(cartobj);
            }
            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                message.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, message);
            }

        }

        /// <summary>
        /// Staff version of the subscription list. The customer is chosen by the posted customer_id
        /// instead of a claim.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport,sales,finance")]
        [HttpPost]
        [Route("api/get_subscription_menu_list_admin")]
        public IHttpActionResult get_subscription_menu_list_admin([FromBody] Dictionary<string, string> dictCustomer)
        {
            _ = (ClaimsIdentity)User.Identity;
            
            SubscriptionMenuListInfo cartobj = null;

            try
            {
                int customerid = 0;
                // Without customer_id the DAL receives 0. A key that is present with empty or
                // non-numeric text throws and ends in 500.
                if (dictCustomer.ContainsKey("customer_id"))
                {
                    customerid = int.Parse(dictCustomer["customer_id"]);
                }
                
                MT_Customerinfo_DAL objCustomerinfo_DAL = new MT_Customerinfo_DAL();
                DataSet ds = objCustomerinfo_DAL.get_subscription_list(customerid);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        cartobj = new SubscriptionMenuListInfo().GetSubscriptionCartMenuListObject(ds.Tables[0]);
                    }
                }
                return Ok(cartobj);
            }
            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                message.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, message);
            }

        }



        /// <summary>
        /// Open to users and staff roles. A posted customer_id takes precedence over the caller's
        /// customerid claim, which is read only when the key is absent.
        /// </summary>
        [Authorize(Roles = "user,sa,admin,customersupport,sales,finance")]
        [HttpPost]
        [Route("api/cancel_subscription")]
        public IHttpActionResult cancel_subscription([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            SubscriptionMenuListInfo cartobj = null;

            try
            {
                int customerid =0;
                if (dictCustomer.ContainsKey("customer_id"))
                {
                    customerid = int.Parse(dictCustomer["customer_id"]);
                }
                else
                {
                    // When customer_id is absent, a caller with no customerid claim gets an
                    // exception here and a 500 response.
                    customerid = int.Parse(identity.FindFirst("customerid").Value);
                }
                // The caller's name, not the target customer's, is passed to the DAL as the acting
                // user.
                string username = identity.Name;
                // subscription_menu_id is required and must be an integer.
                int subscription_menu_id= int.Parse(dictCustomer["subscription_menu_id"]);
                MT_Customerinfo_DAL objCustomerinfo_DAL = new MT_Customerinfo_DAL();
                DataSet ds = objCustomerinfo_DAL.cancel_subscription(customerid,subscription_menu_id,username);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        // The DataSet from the cancel call is mapped the same way as the listing,
                        // so the response carries the subscription list as the DAL returns it.
                        cartobj = new SubscriptionMenuListInfo().GetSubscriptionCartMenuListObject(ds.Tables[0]);
                    }
                }
                return Ok(cartobj);
            }
            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                message.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, message);
            }

        }


        /// <summary>
        /// Mirrors cancel_subscription but calls the DAL pause routine. Its role list adds chef and
        /// leaves out sales and finance.
        /// </summary>
        [Authorize(Roles = "user,sa,admin,chef,customersupport")]
        [HttpPost]
        [Route("api/pause_subscription")]
        public IHttpActionResult pause_subscription([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            SubscriptionMenuListInfo cartobj = null;

            try
            {
                int customerid =0;
                if (dictCustomer.ContainsKey("customer_id"))
                {
                    // As in cancel, a posted customer_id overrides the claim; when it is absent
                    // the customerid claim must exist.
                    customerid = int.Parse(dictCustomer["customer_id"]);
                }
                else
                {
                    customerid = int.Parse(identity.FindFirst("customerid").Value);
                }
                string username = identity.Name;
                int subscription_menu_id = int.Parse(dictCustomer["subscription_menu_id"]);
                MT_Customerinfo_DAL objCustomerinfo_DAL = new MT_Customerinfo_DAL();
                // The caller's name is sent to the DAL as the acting user, together with the
                // target customer and subscription ids.
                DataSet ds = objCustomerinfo_DAL.pause_subscription(customerid, subscription_menu_id, username);

                if (ds != null)
                {
                    if (ds.Tables.Count > 0)
                    {
                        cartobj = new SubscriptionMenuListInfo().GetSubscriptionCartMenuListObject(ds.Tables[0]);
                    }
                }
                return Ok(cartobj);
            }
            catch (Exception ex)
            {
                ErrorMessage message = new ErrorMessage();
                message.error = "InternalServerError";
                message.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, message);
            }

        }

    }
}
