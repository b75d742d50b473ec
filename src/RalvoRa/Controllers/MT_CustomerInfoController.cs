/*
 * A Web API controller for customer accounts. It covers sign-up, OTP checks, password reset, OTP
 * resend, profile and device updates, and order-calendar queries. Each action reads its inputs
 * from a string dictionary in the body or from the caller's claims, and creates its own
 * MT_Customerinfo_DAL to do the data work. Success and failure are decided here from what that
 * layer returns. After a good OTP check or password reset, two actions ask the configured OAuth
 * token endpoint for a password-grant token and return its JSON. The actions marked with the user
 * role take the customer id from the "customerid" claim instead of the body. Errors come back
 * either as an ErrorMessage body through Content, or as an HttpResponseException, which Web API
 * turns into the response unchanged.
 */
using RalvoRa.DAO;
using RalvoRa.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Security.Claims;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;

namespace RalvoRa.Controllers
{
    public partial class MT_CustomerInfoController : ApiController
    {
        /// <summary>
        /// Registers a customer from the "mobile_no" key and an optional "email" key. Only
        /// WebException is caught, so other exceptions pass out to Web API and come back as its own
        /// error response. These include the KeyNotFoundException from a missing "mobile_no" and
        /// the Conflict HttpResponseException below.
        /// </summary>
        [HttpPost]
        [Route("api/customersignup")]
        public IHttpActionResult Customer_signup([FromBody]Dictionary<string, string> dictCustomer)
        {
            try
            {
                // Stays null if the data layer returns an empty array, and in that case the action
                // answers 200 with a null body.
                MT_CustomerInfo_ResponseMsg retCustomer = null;
                MT_CustomerInfo objCustomer = new MT_CustomerInfo();
                // The names start empty on every sign-up, which is why the name in the response is
                // always an empty string.
                objCustomer.first_name = string.Empty;
                objCustomer.last_name = string.Empty;
                if (dictCustomer.ContainsKey("email"))
                {
                    objCustomer.email_1 = dictCustomer["email"];
                }
                else
                {
                    objCustomer.email_1 = string.Empty;
                }
                // The mobile number is required. It fills both the phone field and updated_by, so
                // the new record shows the customer as its own editor.
                objCustomer.phone_1 = dictCustomer["mobile_no"];
                objCustomer.status = true;
                objCustomer.created_on = DateTime.Now;
                objCustomer.updated_by = dictCustomer["mobile_no"];
                // Every account made through this action gets role id 2 and an empty password.
                objCustomer.role_id = 2;
                objCustomer.pwd = string.Empty;
                string return_string = string.Empty;
                string pomo_code = string.Empty;
                string reg_source = string.Empty;
                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                // The return string, registration source and promo code all go in empty. The
                // returned array is read by position below.
                string[] results = objCustomerInfo.RegisterCustomer(objCustomer, return_string, reg_source, pomo_code);
                if (results.Length > 0)
                {
                    // A duplicate is reported only when the first three entries are all not "0".
                    // For example, {"15","1","1"} gives 409 Conflict. {"15","0","0"} goes on and
                    // returns customer id 15. Because indices 0 to 2 are read, a non-empty result
                    // must hold at least three entries.
                    if (results[0] != "0" && results[1] != "0" && results[2] != "0")
                    {
                        string reason = JsonConvert.SerializeObject(new ErrorMessage
                        {
                            error = "Duplicate userid",
                            error_description = "User Id already exists",
                        });
                        // The body is the serialized ErrorMessage as plain text, sent with status
                        // 409.
                        var resp = new HttpResponseMessage(HttpStatusCode.Conflict) { Content = new StringContent(reason) };
                        throw new HttpResponseException(resp);
                    }
                    retCustomer = new MT_CustomerInfo_ResponseMsg();
                    // int.Parse fails on a non-numeric first entry. That FormatException is not a
                    // WebException, so it also escapes this action.
                    retCustomer.customer_id = int.Parse(results[0]);
                    retCustomer.name = objCustomer.first_name;
                }
                return Ok(retCustomer);
            }
            catch (WebException wex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + wex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Checks a sign-up OTP. If the check passes, it records the cart/device info and returns a
        /// bearer token from the OAuth server, obtained with the user id and the OTP as the
        /// password. So the OTP must still be valid at the token endpoint when this call reaches
        /// it. Required keys are "customer_id", "user_id" and "otp". "thumb_print" is optional.
        /// </summary>
        [HttpPost]
        [Route("api/verify_otp")]
        public JToken Verify_otp_v2([FromBody]Dictionary<string, string> dictCustomer)
        {
            try
            {
                // A missing key or a non-numeric customer id throws here, and the catch below
                // reports it as a 500.
                int customer_id = int.Parse(dictCustomer["customer_id"]);
                string user_name = dictCustomer["user_id"];
                string otp = dictCustomer["otp"];
                // The same user id is passed both as the user name and as the updater.
                string updatedby = dictCustomer["user_id"];
                string thumb_print = string.Empty;
                if (dictCustomer.ContainsKey("thumb_print"))
                {
                    thumb_print = dictCustomer["thumb_print"];
                }
                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                MT_CustomerInfo_ResponseMsg cusInfoResponse = objCustomerInfo.Verify_OTP(customer_id, user_name, otp, updatedby);
                // A non-empty user_name in the response is the only sign that the OTP matched. An
                // empty or null one means it failed.
                if (!string.IsNullOrEmpty(cusInfoResponse.user_name))
                {
                    // Runs only after a good OTP and before the token request. If the token call
                    // then fails, this update is not undone.
                    objCustomerInfo.Update_cart_user_info(customer_id, thumb_print, updatedby);
                    string tokenEndpoint = string.Empty;
                    // Built from the "oauth_url" app setting. A missing setting leaves just
                    // "/api/token", which WebClient cannot post to without a base address.
                    tokenEndpoint = WebConfigurationManager.AppSettings["oauth_url"] + "/api/token";
                    string formData = string.Format("grant_type=password&username={0}&password={1}", user_name, otp);
                    using (WebClient wc = new WebClient())
                    {
                        // UploadString posts the form and returns the server's body. A non-success
                        // status from the token server throws a WebException, which the catch
                        // below reports as a 500.
                        JToken json = JObject.Parse(wc.UploadString(tokenEndpoint, formData));
                        return json;
                    }
                }
                else
                {
                    // The message contains "OTP" on purpose. The catch matches on that text to
                    // choose the 400 reply.
                    throw new Exception("Provided OTP is incorrect");
                }
            }
            catch (Exception ex)
            {
                // Any exception whose message holds the exact, case-sensitive text "OTP" gets the
                // 400 reply with error "Unauthorized". Every other exception becomes a 500
                // carrying the exception message.
                if(ex.Message.Contains("OTP"))
                {
                    string credentials = JsonConvert.SerializeObject(new ErrorMessage
                    {
                        error = "Unauthorized",
                        error_description = "Provided OTP is incorrect",
                    });
                    var msgFail = new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent(credentials) };
                    throw new HttpResponseException(msgFail);
                }
                string reason = JsonConvert.SerializeObject(new ErrorMessage
                {
                    error = "InternalServerError",
                    error_description = "Something went wrong in this request. internal exception: " + ex.Message,
                });
                var resp = new HttpResponseMessage(HttpStatusCode.InternalServerError) { Content = new StringContent(reason) };
                throw new HttpResponseException(resp);
            }
        }

        /// <summary>
        /// Requests a token from the configured endpoint with fixed form values. It blocks on each
        /// async call with .Result and returns the parsed token.
        /// </summary>
        [HttpPost]
        [Route("api/test_token")]
        public JToken Test_token()
        {
            string tokenEndpoint = WebConfigurationManager.AppSettings["oauth_url"] + "/api/token";

            var client = new HttpClient();
            var request = new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", "9000000000" },
                { "password", "PASSWORD_PLACEHOLDER" }
            };
            // .Result waits synchronously. A failure inside the request surfaces as an
            // AggregateException, and nothing here catches it.
            var response = client.PostAsync(tokenEndpoint, new FormUrlEncodedContent(request)).Result;
            // The body is read with a JSON formatter into the Razorpay.Api.Token type and then
            // converted back to text. JObject.Parse needs that text to be a JSON object, or it
            // throws.
            var tokenResponse = response.Content.ReadAsAsync<Razorpay.Api.Token>(new[] { new JsonMediaTypeFormatter() }).Result;
            JToken json = JObject.Parse(tokenResponse.ToString());
            return json;
        }

        /// <summary>
        /// Accepts a JSON array of employees in the body and returns 200 with an empty string. The
        /// list is not used.
        /// </summary>
        [HttpPost]
        [Route("api/test_array")]
        public IHttpActionResult Test_array([FromBody]List<employees> paramsList)
        {
            return Ok("");
        }

        /// <summary>
        /// Always answers 200 with an empty string and reads nothing from the request.
        /// </summary>
        [HttpPost]
        [Route("api/test_formdata")]
        public IHttpActionResult Test_formdata()
        {
            return Ok("");
        }
        
        /// <summary>
        /// Looks up the account for "user_id" before a password reset and returns its customer id
        /// and first name. Only WebException is caught, so the 400 HttpResponseException below and
        /// any parse or missing-key error pass out to Web API.
        /// </summary>
        [HttpPost]
        [Route("api/forgot_password")]
        public IHttpActionResult Forgot_password([FromBody]Dictionary<string, string> dictCustomer)
        {
            string return_string = string.Empty;
            try
            {
                string user_name = dictCustomer["user_id"];
                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                MT_CustomerInfo_ResponseMsg objResponseMsg = new MT_CustomerInfo_ResponseMsg();
                DataTable dt = objCustomerInfo.get_reset_pwd_info(user_name);
                // Both a null table and a table with no rows count as an unregistered user and
                // give 400.
                if (dt == null || dt.Rows.Count == 0)
                {
                    string credentials = JsonConvert.SerializeObject(new ErrorMessage
                    {
                        error = "Unauthorized",
                        error_description = "User not registered",
                    });
                    var msgFail = new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent(credentials) };
                    throw new HttpResponseException(msgFail);
                }
                // Only the first row is used. A table with several rows for the user still answers
                // with row 0.
                objResponseMsg.customer_id = int.Parse(dt.Rows[0]["customer_id"].ToString());
                objResponseMsg.name = dt.Rows[0]["first_name"].ToString();
                return Ok(objResponseMsg);
            }
            catch (WebException wex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + wex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Checks an OTP during password reset and returns "success" without issuing a token.
        /// Unlike the sign-up check, the updater comes from its own "updated_by" key.
        /// </summary>
        [HttpPost]
        [Route("api/verify_otp_reset_pwd")]
        public IHttpActionResult Verify_otp_reset_pwd([FromBody]Dictionary<string, string> dictCustomer)
        {
            try
            {
                ReturnMessage retMsg = new ReturnMessage();
                int customer_id = int.Parse(dictCustomer["customer_id"]);
                string user_name = dictCustomer["user_id"];
                string otp = dictCustomer["otp"];
                string updatedby = dictCustomer["updated_by"];

                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                MT_CustomerInfo_ResponseMsg cusInfoResponse = objCustomerInfo.Verify_OTP(customer_id, user_name, otp, updatedby);
                // The same rule as sign-up: an empty user_name from Verify_OTP means the OTP was
                // wrong.
                if (string.IsNullOrEmpty(cusInfoResponse.user_name))
                {
                    throw new Exception("Provided OTP is incorrect");
                }
              
                retMsg.retMessage = "success";
                return Ok(retMsg);
            }
            catch (Exception ex)
            {
                // A message containing "OTP" is rethrown as a 400 HttpResponseException. Any other
                // error is returned as a 500 ErrorMessage through Content instead of being thrown.
                if (ex.Message.Contains("OTP"))
                {
                    string credentials = JsonConvert.SerializeObject(new ErrorMessage
                    {
                        error = "Unauthorized",
                        error_description = "Provided OTP is incorrect",
                    });
                    var msgFail = new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent(credentials) };
                    throw new HttpResponseException(msgFail);
                }
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Saves a new password for "customer_id" and returns the user name and password that the
        /// data layer sends back. It does not fetch a token.
        /// </summary>
        [HttpPost]
        [Route("api/update_reset_pwd")]
        public IHttpActionResult Update_reset_pwd([FromBody]Dictionary<string, string> dictCustomer)
        {
            try
            {
                int customer_id = int.Parse(dictCustomer["customer_id"]);
                string new_password = dictCustomer["new_password"];
                string user_name = dictCustomer["user_id"];
                string updatedby = dictCustomer["updated_by"];
                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                // The password is passed through StaticUtility.Encrypt before it reaches the data
                // layer, so the plain value is never handed to update_reset_password.
                MT_CustomerInfo_ResponseMsg cusInfoResponse = objCustomerInfo.update_reset_password(customer_id, StaticUtility.Encrypt(new_password), updatedby);
                // As with the OTP checks, a non-empty user_name in the reply is the success test.
                // Otherwise the action returns a 500 with no exception detail.
                if (!string.IsNullOrEmpty(cusInfoResponse.user_name))
                {
                    return Ok(new { user_name = cusInfoResponse.user_name, password = cusInfoResponse.password });
                }
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request.";
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Saves the new password like the unversioned route, then trades the user id and the
        /// password returned by the data layer for an OAuth token. It returns that token's JSON.
        /// </summary>
        [HttpPost]
        [Route("api/v2/update_reset_pwd")]
        public JToken Update_reset_pwd_v2([FromBody]Dictionary<string, string> dictCustomer)
        {
            try
            {
                int customer_id = int.Parse(dictCustomer["customer_id"]);
                string new_password = dictCustomer["new_password"];
                string user_name = dictCustomer["user_id"];
                string updatedby = dictCustomer["updated_by"];
                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                // The value sent to the token endpoint below is cusInfoResponse.password as the
                // data layer returns it, not the plain new_password from the request.
                MT_CustomerInfo_ResponseMsg cusInfoResponse = objCustomerInfo.update_reset_password(customer_id, StaticUtility.Encrypt(new_password), updatedby);
                if (!string.IsNullOrEmpty(cusInfoResponse.user_name))
                {
                    string tokenEndpoint = string.Empty;
                    tokenEndpoint = WebConfigurationManager.AppSettings["oauth_url"] + "/api/token";
                    // Unlike the update itself, the user name here comes from the request's
                    // "user_id", not from the data layer's reply.
                    string formData = string.Format("grant_type=password&username={0}&password={1}", user_name, cusInfoResponse.password);
                    using (WebClient wc = new WebClient())
                    {
                        JToken json = JObject.Parse(wc.UploadString(tokenEndpoint, formData));
                        return json;
                    }
                }
                else
                {
                    // A parameterless Exception carries the framework's default message, and that
                    // text then appears in the 401 body.
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                // Every failure path in this action, including missing keys and token-server
                // errors, ends as a 401 with the exception message.
                string reason = JsonConvert.SerializeObject(new ErrorMessage
                {
                    error = "InternalServerError",
                    error_description = "Something went wrong in this request. internal exception: " + ex.Message,
                });
                var resp = new HttpResponseMessage(HttpStatusCode.Unauthorized) { Content = new StringContent(reason) };
                throw new HttpResponseException(resp);
            }
        }

        /// <summary>
        /// Fetches the current OTP for "user_id" and sends it again by SMS using the given template
        /// id. If no OTP is found, it answers 500 with "user id does not exist".
        /// </summary>
        [HttpPost]
        [Route("api/resend_otp")]
        public IHttpActionResult Get_otp([FromBody]Dictionary<string, string> dictCustomer)
        {
            try
            {
                string user_name = dictCustomer["user_id"];
                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                string user_otp = objCustomerInfo.get_otp(user_name);
                ReturnMessage return_message = new ReturnMessage();
                // Only the empty string is treated as unknown. A null from get_otp is not equal to
                // string.Empty, so it takes the send branch.
                if (user_otp != string.Empty)
                {
                    objCustomerInfo.Send_SMS(user_name, user_otp, "SMS_TEMPLATE_ID");
                    return_message.retMessage = "resend success";
                }
                else
                {
                    return_message.retMessage = "user id does not exist";
                    return Content(System.Net.HttpStatusCode.InternalServerError, return_message);
                }
                return Ok(return_message);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Returns the OTP that get_otp finds for "user_id" directly in retMessage. Nothing is
        /// sent, and no check is made on the result.
        /// </summary>
        [HttpPost]
        [Route("api/get_otp")]
        public IHttpActionResult Get_otp_temp([FromBody]Dictionary<string, string> dictCustomer)
        {
            try
            {
                string user_name = dictCustomer["user_id"];
                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                string user_otp = objCustomerInfo.get_otp(user_name);
                ReturnMessage return_message = new ReturnMessage();
                return_message.retMessage = user_otp;
                return Ok(return_message);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Stores the caller's FCM registration id and device make and model against the customer
        /// id from the token. It returns whatever status string the data layer gives.
        /// </summary>
        [Authorize(Roles = "user")]
        [Route("~/api/update_fcm_registration")]
        [HttpPost]
        public IHttpActionResult Update_FCM_Registration([FromBody] Dictionary<string, string> dictval)
        {
            // The cast runs outside the try, so an identity that is not a ClaimsIdentity is not
            // turned into the ErrorMessage reply.
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                // FindFirst returns null when the "customerid" claim is missing. The .Value access
                // then throws, and the request ends in the catch as a 500.
                int customer_id = int.Parse(identity.FindFirst("customerid").Value);
                // identity.Name is the updater here. It is read from the identity's name claim
                // type, which may differ from the "username" claim used by other actions.
                string updatedby = identity.Name;
                string fcm_id = dictval["fcm_id"];
                string mobile_make = dictval["mobile_make"];
                string mobile_model = dictval["mobile_model"];
                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                string retStatus = obj.update_fcm_registration(customer_id, mobile_make, mobile_model, fcm_id, updatedby);
                ReturnMessage retMsg = new ReturnMessage();
                retMsg.retMessage = retStatus;
                return Ok(retMsg);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Updates the caller's name and email from the "name" and "email" keys. It echoes the data
        /// layer's status string back in retMessage.
        /// </summary>
        [Authorize(Roles = "user")]
        [Route("~/api/update_customer_info")]
        [HttpPost]
        public IHttpActionResult Update_Customer_Info([FromBody] Dictionary<string, string> dictval)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                int customer_id = int.Parse(identity.FindFirst("customerid").Value);
                string username = identity.Name;
                string fname = dictval["name"];
                string mailid = dictval["email"];
                MT_Customerinfo_DAL obj = new MT_Customerinfo_DAL();
                string retStatus = obj.update_customer_info(customer_id, fname, mailid);
                ReturnMessage retMsg = new ReturnMessage();
                retMsg.retMessage = retStatus;
                return Ok(retMsg);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Builds an order-calendar summary for the caller for the given numeric "month" and
        /// "year".
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/get_order_calendar")]
        public IHttpActionResult Get_Order_Calendar([FromBody] Dictionary<string, string> dictParam)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            OrderCalendar retOrder = null;
            try
            {
                int customer_id = int.Parse(identity.FindFirst("customerid").Value);
                int month1 = int.Parse(dictParam["month"]);
                int year1 = int.Parse(dictParam["year"]);
                MT_Customerinfo_DAL objCustInfo = new MT_Customerinfo_DAL();
                // The returned tables are handed to GetOrderCalendarSummary in order. Table 0 is
                // always passed first, and table 1 is passed only if it exists.
                DataSet dsInfo = objCustInfo.GetOrderCalendar(customer_id, month1, year1);
                // A DataSet with no tables leaves retOrder null, so the caller gets 200 with a
                // null body rather than an error.
                if (dsInfo.Tables.Count > 0)
                {
                    if (dsInfo.Tables.Count > 1) // Order calendar available
                        retOrder = new OrderCalendar().GetOrderCalendarSummary(dsInfo.Tables[0], dsInfo.Tables[1], month1, year1);
                    else
                        retOrder = new OrderCalendar().GetOrderCalendarSummary(dsInfo.Tables[0], null, month1, year1);
                }
                return Ok(retOrder);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Same as the monthly calendar, but the period comes from "start" and "end" date strings,
        /// and the summary overload takes the two dates.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/get_order_calendar_range")]
        public IHttpActionResult Get_Order_Calendar_Range([FromBody] Dictionary<string, string> dictParam)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            OrderCalendar retOrder = null;
            try
            {
                int customer_id = int.Parse(identity.FindFirst("customerid").Value);
                // DateTime.Parse uses the server thread's current culture. For example, "03/04"
                // may be read as March 4 or April 3, depending on that culture.
                DateTime fromdate = DateTime.Parse(dictParam["start"]);
                DateTime todate = DateTime.Parse(dictParam["end"]);
                MT_Customerinfo_DAL objCustInfo = new MT_Customerinfo_DAL();
                DataSet dsInfo = objCustInfo.GetOrderCalendarByRange(customer_id, fromdate, todate);
                if (dsInfo.Tables.Count > 0)
                {
                    if (dsInfo.Tables.Count > 1) // Order calendar available
                        retOrder = new OrderCalendar().GetOrderCalendarSummary(dsInfo.Tables[0], dsInfo.Tables[1], fromdate, todate);
                    else
                        retOrder = new OrderCalendar().GetOrderCalendarSummary(dsInfo.Tables[0], null, fromdate, todate);
                }
                return Ok(retOrder);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Returns the caller's customer data as the raw DataSet from GetCustomerInfo. Web API's
        /// formatter serializes the whole set, with each table under its name.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpGet]
        [Route("api/get_customer_info")]
        public IHttpActionResult Get_CustomerInfo()
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                int customer_id = int.Parse(identity.FindFirst("customerid").Value);
                MT_Customerinfo_DAL objCustInfo = new MT_Customerinfo_DAL();
                DataSet dsInfo = objCustInfo.GetCustomerInfo(customer_id);                
                return Ok(dsInfo);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Changes the caller's email to "new_email" and returns "success" whenever the data layer
        /// call does not throw. Its result is not checked.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_change_email")]
        public IHttpActionResult Edit_email([FromBody]Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                int customer_id = int.Parse(identity.FindFirst("customerid").Value);
                // The "username" claim is read even though it is not passed on. A token without
                // that claim therefore fails with a 500 before any update.
                string user_name = identity.FindFirst("username").Value;
                string updatedby = identity.Name;
                string new_email = dictCustomer["new_email"];
                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                objCustomerInfo.update_change_email(customer_id, new_email, updatedby);
                ReturnMessage retMsg = new ReturnMessage();
                retMsg.retMessage = "success";
                return Ok(retMsg);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Asks the data layer to create and send an OTP for the caller's user name and customer
        /// id. The OTP itself is not returned to the caller.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/send_otp")]
        public IHttpActionResult send_otp([FromBody] Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                int customer_id = int.Parse(identity.FindFirst("customerid").Value);
                string user_name = identity.FindFirst("username").Value;
                string updatedby = identity.Name;
                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                objCustomerInfo.Send_Update_OTP(user_name, customer_id, updatedby);
                ReturnMessage retMsg = new ReturnMessage();
                retMsg.retMessage = "success";
                return Ok(retMsg);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }

        /// <summary>
        /// Changes the caller's phone number using an OTP, and returns the user name and password
        /// that the data layer reports afterwards.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/change_phone_no")]
        public IHttpActionResult Edit_phone_no([FromBody]Dictionary<string, string> dictCustomer)
        {
            ClaimsIdentity identity = (ClaimsIdentity)User.Identity;
            try
            {
                int customer_id = int.Parse(identity.FindFirst("customerid").Value);
                string user_name = identity.FindFirst("username").Value;
                string updatedby = identity.Name;
                string new_phone_no = dictCustomer["new_phone_no"];
                // The OTP is parsed as an int, so a non-numeric value fails as a 500, and leading
                // zeros are lost. For example, "0123" reaches the data layer as 123.
                int otp = int.Parse(dictCustomer["otp"]);

                MT_Customerinfo_DAL objCustomerInfo = new MT_Customerinfo_DAL();
                MT_CustomerInfo_ResponseMsg cusInfoResponse = objCustomerInfo.update_change_phone_no(customer_id, new_phone_no, updatedby, otp);
                // Here success is judged only by a non-null reply, not by a non-empty user_name as
                // in the reset actions.
                if (cusInfoResponse != null)
                {
                    return Ok(new { user_name = cusInfoResponse.user_name, password = cusInfoResponse.password });
                }
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request.";
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
            catch (Exception ex)
            {
                ErrorMessage oErrormsg = new ErrorMessage();
                oErrormsg.error = "InternalServerError";
                oErrormsg.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(System.Net.HttpStatusCode.InternalServerError, oErrormsg);
            }
        }
    }
}
