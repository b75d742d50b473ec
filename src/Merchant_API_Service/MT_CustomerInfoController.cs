/*
 * Provides Web API actions for a signed-in customer in the "user" role: changing phone number or
 * password, listing and updating favourite menu items, choosing a delivery address and listing
 * addresses. Each action reads the customer id from the "customerid" claim on the caller's
 * ClaimsIdentity, creates its own MT_Customerinfo_DAL and passes the values to it. The two v2
 * change actions then sign in again by posting the password that the DAL returns to the
 * "/api/token" path under the oauth_url app setting, and they return that token JSON unchanged.
 * Failures come back as ErrorMessage JSON, either returned as a result or thrown as
 * HttpResponseException with a chosen status code.
 */
using RalvoRa.DAO;
using RalvoRa.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Configuration;
using System.Web.Http;
using System.Web.Http.Results;

namespace RalvoRa.Controllers
{
    public partial class MT_CustomerInfoController : ApiController
    {

        /// <summary>
        /// Changes the phone number after the DAL checks the OTP, then requests a token with the
        /// new number as username, so the client gets credentials tied to the new login. A null DAL
        /// result is treated as a rejected OTP.
        /// </summary>
        [Authorize(Roles ="user")]
        [HttpPost]
        [Route("api/v2/change_phone_no")]
        public JToken Edit_phone_no_v2([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (ClaimsIdentity)User.Identity;
            
            try
            {
                // FindFirst returns null when the claim is absent, so a token without "customerid"
                // or "username" throws here. That exception matches neither message check below,
                // so it is rethrown.
                int customerid = int.Parse(identity.FindFirst("customerid").Value);
                string username = identity.FindFirst("username").Value;
                string current_user_name = identity.Name;

                // A missing key throws KeyNotFoundException and a non-numeric otp throws
                // FormatException. Leading zeros are lost in parsing: "0123" reaches the DAL as
                // 123.
                string phoneNo = dictCustomer["new_phone_no"];
                int otp = int.Parse(dictCustomer["otp"]);

                RalvoRa.DAO.MT_Customerinfo_DAL aCustomerInfo = new DAO.MT_Customerinfo_DAL();
                MT_CustomerInfo_ResponseMsg responseMsg = aCustomerInfo.update_change_phone_no(customerid, phoneNo,current_user_name, otp);

                if (responseMsg != null)
                {
                    // Runs only after the DAL update has returned, so the token request is made
                    // with the number just stored.
                    string uri = string.Empty;
                    uri = WebConfigurationManager.AppSettings["oauth_url"] + "/api/token";
                    string mypostString = string.Format("grant_type=password&username={0}&password={1}", phoneNo, responseMsg.password);

                    using (WebClient wc = new WebClient())
                    {
                        // WebClient throws a WebException when the token server answers with an
                        // error status, and the message of that exception contains the status
                        // code, such as "(400)". The catch below looks for that text.
                        var jsonData = wc.UploadString(uri, mypostString);
                        var jArr = JObject.Parse(jsonData);

                        return jArr;

                    }

                }
                else
                {
                    
                    // This exception is raised inside the try, so the catch below receives it
                    // first. Its message contains neither checked word, so it falls through to the
                    // bare rethrow and the 400 response is kept.
                    var message = JsonConvert.SerializeObject(new ErrorMessage { error = "Unauthorized"
                    , error_description = "Provided OTP is incorrect" });
                    throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                    {
                        Content = new StringContent(message)
                    });  
                }

            }
            catch (Exception ex)
            {
                // The match is on the message text only, so any exception that contains
                // "Duplicate", whatever its source, becomes a 300 MultipleChoices response.
                if (ex.Message.Contains("Duplicate"))
                {
                    var message = JsonConvert.SerializeObject(new ErrorMessage { error = "duplicate_userid", error_description = "Duplicate user id found" });
                    throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.MultipleChoices)
                    {
                        Content = new StringContent(message)
                    });                    
                }
                else if(ex.Message.Contains("400"))
                {
                    // Reached mainly when the token request fails with HTTP 400. The phone change
                    // stored by the DAL stays in place.
                    var message = JsonConvert.SerializeObject(new ErrorMessage { error = "invalid_grant", error_description = "Provided username and password is incorrect" });
                    throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.BadRequest)
                    {
                        Content = new StringContent(message)
                    });
                }
                else
                {
                    
                    // A bare throw keeps the original stack trace.
                    throw;
                }

            }
        }

        /// <summary>
        /// Stores the new password after StaticUtility.Encrypt has processed it, and returns the
        /// user_name and password the DAL reports, with no token request. An empty user_name is
        /// reported as a 500.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/change_password")]
        public IHttpActionResult Edit_password([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (ClaimsIdentity)User.Identity;
            try
            {
                int customerid = int.Parse(identity.FindFirst("customerid").Value);
                // A missing "new_password" key throws here, and the catch returns a 500 rather
                // than a 400.
                string new_password = dictCustomer["new_password"];
                string username = identity.FindFirst("username").Value;
                string current_user_name = identity.Name;

          

                RalvoRa.DAO.MT_Customerinfo_DAL aCustomerInfo = new DAO.MT_Customerinfo_DAL();
                MT_CustomerInfo_ResponseMsg responseMsg = aCustomerInfo.update_reset_password(customerid, StaticUtility.Encrypt(new_password),current_user_name);

                // A null responseMsg would throw NullReferenceException here, which the catch
                // turns into the same 500 with the exception text.
                if (!string.IsNullOrEmpty(responseMsg.user_name))
                {
                    return Ok(new { user_name = responseMsg.user_name, password = responseMsg.password });

                }
                else
                {
                    var err = new ErrorMessage
                    {
                        error = "InternalServerError",
                        error_description = "Something went wrong in this request."
                    };
                    return Content(HttpStatusCode.InternalServerError, err);
                }
            }
            catch (Exception ex)
            {
                // Every failure in this action, including missing claims or body keys, becomes a
                // returned 500 result whose description ends with the raw exception message.
                var err = new ErrorMessage
                {
                    error = "InternalServerError",
                    error_description = "Something went wrong in this request. internal exception: " + ex.Message
                };
                return Content(HttpStatusCode.InternalServerError, err);
                
            }
        }

        /// <summary>
        /// Performs the same update as Edit_password. On success it requests a token with the
        /// caller's "username" claim and the password the DAL returns, and passes on the token
        /// server's JSON.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/v2/change_password")]
        public JToken Edit_password_v2([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (ClaimsIdentity)User.Identity;
            try
            {
                int customerid = int.Parse(identity.FindFirst("customerid").Value);
                string new_password = dictCustomer["new_password"];
                string username = identity.FindFirst("username").Value;
                string current_user_name = identity.Name;



                RalvoRa.DAO.MT_Customerinfo_DAL aCustomerInfo = new DAO.MT_Customerinfo_DAL();
                MT_CustomerInfo_ResponseMsg responseMsg = aCustomerInfo.update_reset_password(customerid, StaticUtility.Encrypt(new_password), current_user_name);

                if (!string.IsNullOrEmpty(responseMsg.user_name))
                {
                    string uri = string.Empty;
                    uri = WebConfigurationManager.AppSettings["oauth_url"] + "/api/token";
                    // The login name comes from the "username" claim, unlike Edit_phone_no_v2,
                    // which uses the new phone number.
                    string mypostString = string.Format("grant_type=password&username={0}&password={1}", username, responseMsg.password);

                    using (WebClient wc = new WebClient())
                    {

                        // A WebException thrown here for an error status from the token server is
                        // handled by the catch below, like any other failure.
                        var jsonData = wc.UploadString(uri, mypostString);
                        var jArr = JObject.Parse(jsonData);
                        return jArr;

                    }
                }
                else
                {
                    var message = JsonConvert.SerializeObject(new ErrorMessage { error = "invalid_grant", error_description = "Provided username is incorrect" });
                    throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Unauthorized)
                    {
                        Content = new StringContent(message)
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception, including token server errors, is sent as 401 Unauthorized with
                // the exception message in the description.
                var message = JsonConvert.SerializeObject(new ErrorMessage { error = "InternalServerError", error_description = "Something went wrong in this request. internal exception: " + ex.Message });
                    throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Unauthorized)
                    {
                        Content = new StringContent(message)
                    });
            }
        }

        /// <summary>
        /// Takes the customer id from the body field "customer_id", not from the claim. A missing
        /// or non-numeric value throws, and the exception is rethrown to the framework. Otherwise
        /// the action returns "success".
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/customer_order_list_archive")]
        public IHttpActionResult Customer_order_list_archive([FromBody] Dictionary<string, string> dictCustomer)
        {

            try
            {
                ReturnMessage retMEssage = new ReturnMessage();
                int customerid = int.Parse(dictCustomer["customer_id"]);

                retMEssage.retMessage = "success";
                return Ok(retMEssage);
            }
            catch (Exception)
            {
                throw;
            }
            
            
        }

        /// <summary>
        /// Reads the caller's favourite menu rows and shapes them with
        /// MenuListInfo.GetMenuListObject.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpGet]
        [Route("api/customer_favourite_menu_list")]
        public IHttpActionResult Customer_favourite_menu_list()
        {
            var identity = (ClaimsIdentity)User.Identity;
            try
            {
                int customerid = int.Parse(identity.FindFirst("customerid").Value);
                MT_Customerinfo_DAL aCustomerInfo = new MT_Customerinfo_DAL();
                System.Data.DataTable dtRecords = aCustomerInfo.Get_customer_fav_menu_info_list(customerid);

                MenuListInfo objMenuListInfo = null;
                // With zero rows a plain new MenuListInfo is returned, so the client gets an empty
                // object and GetMenuListObject is never called with an empty table. A null table
                // would throw and become a 500.
                if (dtRecords.Rows.Count > 0)
                {
                    objMenuListInfo = new MenuListInfo().GetMenuListObject(dtRecords, false);
                }
                else
                {
                    objMenuListInfo = new MenuListInfo();
                }



                return Ok(objMenuListInfo);
                
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage
                {
                    error = "InternalServerError",
                    error_description = "Something went wrong in this request. internal exception: " + ex.Message
                };
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Passes the caller's id, the body's "menu_summary_id" and the identity name to the DAL,
        /// which does the add or update. A missing or non-numeric id becomes a 500 before the DAL
        /// is called.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_customer_favourite_menu")]
        public IHttpActionResult Add_update_customer_favourite_menu([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (ClaimsIdentity)User.Identity;
            try
            {
                int customerid = int.Parse(identity.FindFirst("customerid").Value);
                int menu_smmry_id = int.Parse(dictCustomer["menu_summary_id"]);
                string current_user_name = identity.Name;
                MT_Customerinfo_DAL aCustomerInfo = new MT_Customerinfo_DAL();
                aCustomerInfo.Add_update_customer_fav_menu_info(customerid,menu_smmry_id,current_user_name);


                // "success" is returned only when the DAL call completes without throwing. A
                // rejected update has to surface as an exception to be reported.
                ReturnMessage retMEssage = new ReturnMessage();

                retMEssage.retMessage = "success";
                return Ok(retMEssage);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage
                {
                    error = "InternalServerError",
                    error_description = "Something went wrong in this request. internal exception: " + ex.Message
                };
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }
        /// <summary>
        /// Marks one of the caller's saved addresses for delivery. The DAL gets a
        /// CustomerAddressInfo that pairs the claim's customer id with the body's
        /// "customer_address_info_id".
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_order_deliver_here")]
        public IHttpActionResult Order_deliver_here_update([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (ClaimsIdentity)User.Identity;
            try
            {

                CustomerAddressInfo aCustomerAddress = new CustomerAddressInfo();
                aCustomerAddress.customer_id = int.Parse(identity.FindFirst("customerid").Value);
                // Setting both ids on one object lets the DAL match the address to the customer
                // who owns it.
                aCustomerAddress.customer_address_info_id = int.Parse(dictCustomer["customer_address_info_id"]);

                MT_Customerinfo_DAL aCustomerInfo = new MT_Customerinfo_DAL();
                aCustomerInfo.Update_order_deliver_here(aCustomerAddress);

                ReturnMessage retMEssage = new ReturnMessage();
                retMEssage.retMessage = "success";
                return Ok(retMEssage);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage
                {
                    error = "InternalServerError",
                    error_description = "Something went wrong in this request. internal exception: " + ex.Message
                };
                return Content(HttpStatusCode.InternalServerError, err);
            }
        }

        /// <summary>
        /// Returns the caller's saved addresses. The customer id again comes from the claim, so one
        /// caller cannot list another customer's addresses through this action.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpGet]
        [Route("api/customer_address_list")]
        public IHttpActionResult Customer_address_list([FromBody] Dictionary<string, string> dictCustomer)
        {
            var identity = (ClaimsIdentity)User.Identity;
            try
            {
                CustomerAddressInfo aCustomerAddress = new CustomerAddressInfo();
                aCustomerAddress.customer_id = int.Parse(identity.FindFirst("customerid").Value);
                MT_Customerinfo_DAL aCustomerInfo = new MT_Customerinfo_DAL();
                System.Data.DataTable dtRecords =  aCustomerInfo.Get_customer_addres_info_list(aCustomerAddress);

                
                
                // The raw DataTable is handed to the formatter. With Json.NET it is written as an
                // array of objects keyed by the table's column names, so renaming a column in the
                // DAL query changes the response fields.
                return Ok(dtRecords);
            }
            catch (Exception ex)
            {
                ErrorMessage err = new ErrorMessage
                {
                    error = "InternalServerError",
                    error_description = "Something went wrong in this request. internal exception: " + ex.Message
                };
                return Content(HttpStatusCode.InternalServerError, err);
            }

        }
    }
}
