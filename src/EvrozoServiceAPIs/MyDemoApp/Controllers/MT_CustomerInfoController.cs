/*
 * Web API actions let a caller in the "user" role read, add, update, check and remove their saved
 * addresses. Each action takes the customer id from the caller's "customerid" claim and the rest
 * from a string dictionary posted as the body. It copies them into a CustomerAddressInfo and
 * passes that to a new MT_Customerinfo_DAL, so requests share no state. Street-address add and
 * update first ask the DAL whether the pin code is deliverable. The activity-center variants reuse
 * the address line fields for subscriber, class and section. Caught failures become 500 responses
 * carrying the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using RalvoRa.DAO;
using RalvoRa.Models;
using System.Security.Claims;
using Razorpay.Api;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace RalvoRa.Controllers
{
    /// <summary>
    /// Customer address information
    /// </summary>
    public partial class MT_CustomerInfoController : ApiController
    {
        /// <summary>
        /// Customer address information by customer_address_info_id
        /// </summary>
        /// <param name="dictCustomer">example {"customer_address_info_id":"12"} </param>
        /// <returns></returns>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/customer_address_by_address_id")]
        public IHttpActionResult Customer_address_by_addressId([FromBody] Dictionary<string, string> dictCustomer)
        {
            // The claims cast is done before the try, but the claim lookups are inside it. If the
            // "customerid" claim is absent, FindFirst returns null, the .Value access throws, and
            // the catch turns that into a 500.
            var customer_claims = User.Identity as ClaimsIdentity;
            try
            {
                // The caller's id from the token and the requested address id are both put on the
                // lookup object, so the DAL receives the owner alongside the address.
                CustomerAddressInfo customerAddInfo = new CustomerAddressInfo();
                customerAddInfo.customer_id = int.Parse(customer_claims.FindFirst("customerid").Value);
                // A missing key throws KeyNotFoundException and a non-numeric value throws
                // FormatException; both end in the 500 branch. For example "12" parses to 12,
                // while "12a" fails.
                customerAddInfo.customer_address_info_id = int.Parse(dictCustomer["customer_address_info_id"]);

                MT_Customerinfo_DAL customerInfo_dal = new MT_Customerinfo_DAL();
                // Only the first row of the returned table is read below; any further rows are
                // ignored.
                DataTable dtCustomer_address_info = customerInfo_dal.Get_customer_addres_info_list(customerAddInfo);

                dynamic retData = new System.Dynamic.ExpandoObject();
                // With no matching row, the ExpandoObject stays empty and the action still returns
                // 200 with a JSON body of {}.
                if (dtCustomer_address_info.Rows.Count > 0)
                {
                    // The id columns go through ToString and int.Parse. A DBNull value would turn
                    // into an empty string and fail to parse, which sends the request to the 500
                    // branch.
                    retData.customer_address_info_id = int.Parse(dtCustomer_address_info.Rows[0]["customer_address_info_id"].ToString());
                    retData.customer_id = int.Parse(dtCustomer_address_info.Rows[0]["customer_id"].ToString());
                    // The text columns become strings by ToString, so a DBNull column comes back
                    // as an empty string rather than null.
                    retData.address_tag_name = dtCustomer_address_info.Rows[0]["address_tag_name"].ToString();
                    retData.address_line_1 = dtCustomer_address_info.Rows[0]["address_line_1"].ToString();
                    retData.address_line_2 = dtCustomer_address_info.Rows[0]["address_line_2"].ToString();
                    retData.city = dtCustomer_address_info.Rows[0]["city"].ToString();
                    retData.pin_code = dtCustomer_address_info.Rows[0]["pin_code"].ToString();
                    retData.state = dtCustomer_address_info.Rows[0]["state"].ToString();
                    retData.country = dtCustomer_address_info.Rows[0]["country"].ToString();
                    // The response property names copy the column names, including "lattitude",
                    // while the add and update bodies use "adds_lattitude" and "adds_longitude".
                    // Clients read one spelling and send the other.
                    retData.longitude = dtCustomer_address_info.Rows[0]["longitude"].ToString();
                    retData.lattitude = dtCustomer_address_info.Rows[0]["lattitude"].ToString();
                    retData.landmark = dtCustomer_address_info.Rows[0]["landmark"].ToString();
                }
                // The dynamic ExpandoObject is serialized as a plain JSON object whose keys are
                // the properties assigned above.
                return Ok(retData);
            }
            catch (Exception ex)
            {
                // The error_description adds the raw exception text to a fixed prefix, so the
                // client sees messages such as a missing dictionary key.
                ErrorMessage errmessage = new ErrorMessage();
                errmessage.error = "InternalServerError";
                errmessage.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errmessage);
            }
        }
        /// <summary>
        /// Add address for customer 
        /// </summary>
        /// <param name="dictCustomer">
        /// {"address_tag_name":"mothers home",
        /// "address_line_1":"",
        /// "address_line_2":"",
        /// "adds_lattitude":"", //optional
        /// "adds_longitude":"", //optional
        /// "landmark":"", //optional
        /// "city":"Bangalore",
        /// "state":"Karnataka",
        /// "country":"India",
        /// "pin_code":""
        /// }
        /// </param>
        /// <returns></returns>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/add_customer_address_info")]
        public IHttpActionResult Customer_address_info_add([FromBody] Dictionary<string, string> dictCustomer)
        {
            var customer_claims = User.Identity as ClaimsIdentity;
            try
            {
                CustomerAddressInfo customerAddInfo = new CustomerAddressInfo();
                customerAddInfo.customer_id = int.Parse(customer_claims.FindFirst("customerid").Value);
                // The required keys are read with the indexer, so leaving any of them out of the
                // body throws before the DAL is reached.
                customerAddInfo.address_tag_name = dictCustomer["address_tag_name"];
                customerAddInfo.address_line_1 = dictCustomer["address_line_1"];
                customerAddInfo.address_line_2 = dictCustomer["address_line_2"];
                customerAddInfo.city = dictCustomer["city"];
                customerAddInfo.pin_code = dictCustomer["pin_code"];
                customerAddInfo.state = dictCustomer["state"];
                customerAddInfo.country = dictCustomer["country"];
                // The optional keys are copied only when present. When absent, the property keeps
                // whatever default CustomerAddressInfo gives it.
                if (dictCustomer.ContainsKey("adds_lattitude"))
                    customerAddInfo.adds_latt = dictCustomer["adds_lattitude"];
                if (dictCustomer.ContainsKey("adds_longitude"))
                    customerAddInfo.adds_long = dictCustomer["adds_longitude"];
                if (dictCustomer.ContainsKey("landmark"))
                    customerAddInfo.landmark = dictCustomer["landmark"];

                // Every address saved through this action is marked deliver_here = true, whatever
                // the body says.
                customerAddInfo.deliver_here = true;

                // updated_by takes the identity's Name claim, not the numeric customer id.
                customerAddInfo.updated_by = customer_claims.Name;
                MT_Customerinfo_DAL customerInfo_dal = new MT_Customerinfo_DAL();
                // The deliverability check runs before any write. An empty string means the pin
                // code is served. Any other result, including null (which also differs from
                // String.Empty), blocks the save.
                string checkPin = customerInfo_dal.verifyPincode_deliverable(customerAddInfo.pin_code);
                if(checkPin != String.Empty)
                {
                    // The plain Exception carries a marker message that the catch block matches to
                    // choose the 403 response over the 500.
                    throw new Exception("not_deliverable");
                }
                // The same DAL method serves both add and update. The DataTable it returns is sent
                // back as the response body.
                DataTable dtCustomer_address_info = customerInfo_dal.Customer_addres_info_add_update(customerAddInfo);
                return Ok(dtCustomer_address_info);
            }
            catch (Exception ex)
            {
                // The match uses Contains, so any exception whose message holds "not_deliverable"
                // is reported as 403.
                if(ex.Message.Contains("not_deliverable"))
                {

                    // The body is serialized by hand with JsonConvert into a StringContent, whose
                    // content type defaults to text/plain, not application/json.
                    var response=new HttpResponseMessage(HttpStatusCode.Forbidden)
                    {
                        Content= new StringContent(JsonConvert.SerializeObject(new ErrorMessage
                  
                        {
                            error = "Not Deliverable",
                            error_description = "Currently not delivering to current address"
                        }))
                    };
                    // Throwing HttpResponseException from inside the catch leaves the method. Web
                    // API then sends this 403 response unchanged.
                    throw new HttpResponseException(response);

                }
                ErrorMessage errmessage = new ErrorMessage();
                errmessage.error = "InternalServerError";
                errmessage.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errmessage);
            }
        }

        /// <summary>
        /// Check address tag name is duplicated or not
        /// </summary>
        /// <param name="dictCustomer">Example {"address_tag_name":"mothers home"}</param>
        /// <returns></returns>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/validate_address_tagname")]
        public IHttpActionResult Validate_Address_Tag_Name([FromBody] Dictionary<string, string> dictCustomer)
        {
            var customer_claims = User.Identity as ClaimsIdentity;
            try
            {

                // The tag name is checked only against the caller's own customer id, so two
                // customers may use the same tag.
                int customerId = int.Parse(customer_claims.FindFirst("customerid").Value);
                string addressTag_name = dictCustomer["address_tag_name"];

                MT_Customerinfo_DAL customerInfo_dal = new MT_Customerinfo_DAL();
                // A non-empty result means the tag is already used by this customer, and an empty
                // string means it is free.
                string istagName_exist = customerInfo_dal.verifyAddressTag(customerId, addressTag_name);
                ReturnMessage retObj = new ReturnMessage();
                // null also counts as "exists" here, because it differs from String.Empty.
                if (istagName_exist != String.Empty)
                {
                    // A duplicate is reported as 409 Conflict with a JSON ErrorMessage body, the
                    // same shape used for the 403 elsewhere.
                    var response = new HttpResponseMessage(HttpStatusCode.Conflict)
                    {
                        Content = new StringContent(JsonConvert.SerializeObject(new ErrorMessage
                        {
                            error = "Duplicate Address Tag Name",
                            error_description = "Address with this tag name already exists"
                        }))
                    };
                    // This HttpResponseException is thrown inside the try, but the catch handles
                    // only WebException, so it passes through to Web API as the 409 response.
                    throw new HttpResponseException(response);

                }
                else
                {
                    // A free tag returns 200 with retMessage "not_exist".
                    retObj.retMessage = "not_exist";
                    return Ok(retObj);
                }


            }
            catch (WebException ex)
            {
                // Only WebException reaches this 500 branch. Other exceptions, such as a missing
                // "address_tag_name" key or a bad customerid claim, leave the action uncaught.
                ErrorMessage errmessage = new ErrorMessage();
                errmessage.error = "InternalServerError";
                errmessage.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errmessage);
            }
        }

        /// <summary>
        /// Update customer address information based on address id
        /// </summary>
        /// <returns></returns>
        /// <param name="dictCustomer">
        /// {"customer_address_info_id":"12",
        /// "address_tag_name":"mothers home",
        /// "address_line_1":"",
        /// "address_line_2":"",
        /// "adds_lattitude":"", //optional
        /// "adds_longitude":"", //optional
        /// "landmark":"", //optional
        /// "city":"Bangalore",
        /// "state":"Karnataka",
        /// "country":"India",
        /// "pin_code":""
        /// }
        /// </param>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_customer_address_info")]
        public IHttpActionResult Customer_address_info_update([FromBody] Dictionary<string, string> dictCustomer)
        {
            var customer_claims = User.Identity as ClaimsIdentity;
            try
            {
                CustomerAddressInfo customerAddInfo = new CustomerAddressInfo();

                // The address id is parsed first, so a missing or non-numeric id fails before any
                // other field is read.
                customerAddInfo.customer_address_info_id = int.Parse(dictCustomer["customer_address_info_id"]);
                // The owner comes from the token, not from the body, and is passed to the DAL
                // together with the address id being updated.
                customerAddInfo.customer_id = int.Parse(customer_claims.FindFirst("customerid").Value);
                customerAddInfo.address_tag_name = dictCustomer["address_tag_name"];
                customerAddInfo.address_line_1 = dictCustomer["address_line_1"];
                customerAddInfo.address_line_2 = dictCustomer["address_line_2"];
                customerAddInfo.city = dictCustomer["city"];
                customerAddInfo.pin_code = dictCustomer["pin_code"];
                customerAddInfo.state = dictCustomer["state"];
                customerAddInfo.country = dictCustomer["country"];
                if (dictCustomer.ContainsKey("adds_lattitude"))
                    customerAddInfo.adds_latt = dictCustomer["adds_lattitude"];
                if (dictCustomer.ContainsKey("adds_longitude"))
                    customerAddInfo.adds_long = dictCustomer["adds_longitude"];
                if (dictCustomer.ContainsKey("landmark"))
                    customerAddInfo.landmark = dictCustomer["landmark"];
                // As with add, an update always sets deliver_here to true.
                customerAddInfo.deliver_here = true;
                customerAddInfo.updated_by = customer_claims.Name;
                MT_Customerinfo_DAL customerInfo_dal = new MT_Customerinfo_DAL();
                // The update goes through the same pin-code check as add, so changing an address
                // to an undeliverable pin code is refused with 403 and nothing is written.
                string checkPin=customerInfo_dal.verifyPincode_deliverable(customerAddInfo.pin_code);
                if(checkPin != String.Empty)
                {
                    throw new Exception("not_deliverable");
                }
                // Add and update differ only in customer_address_info_id being set, and the same
                // DAL method receives both.
                DataTable dtCustomer_address_info = customerInfo_dal.Customer_addres_info_add_update(customerAddInfo);
                return Ok(dtCustomer_address_info);
            }
            catch (Exception ex)
            {

                // This catch mirrors the add action: the marker message picks the 403 path, and
                // everything else becomes a 500.
                if (ex.Message.Contains("not_deliverable"))
                {

                    var response = new HttpResponseMessage(HttpStatusCode.Forbidden)
                    {
                        Content = new StringContent(JsonConvert.SerializeObject(new ErrorMessage

                        {
                            error = "Not Deliverable",
                            error_description = "Currently not delivering to current address"
                        }))
                    };
                    throw new HttpResponseException(response);

                }
                ErrorMessage errmessage = new ErrorMessage();
                errmessage.error = "InternalServerError";
                errmessage.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errmessage);
            }
        }
        /// <summary>
        /// Add address for customer 
        /// </summary>
        /// <param name="dictCustomer">
        /// {"address_tag_name":"mothers home",
        /// "activity_center_id":"1",
        /// "subscriber_name":"Kids",
        /// "class_dept":"",
        /// "section_year":"1st"
        /// }
        /// </param>
        /// <returns></returns>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/add_customer_activity_center_address")]
        public IHttpActionResult Customer_activity_center_address_info_add([FromBody] Dictionary<string, string> dictCustomer)
        {
            var customer_claims = User.Identity as ClaimsIdentity;
            try
            {
                CustomerAddressInfo customerAddInfo = new CustomerAddressInfo();
                customerAddInfo.customer_id = int.Parse(customer_claims.FindFirst("customerid").Value);
                customerAddInfo.address_tag_name = dictCustomer["address_tag_name"];
                // Activity-center entries store subscriber_name, class_dept and section_year in
                // address_line_1, address_line_2 and address_line_3. City, state, country and pin
                // code are not set, and all three keys are required even if empty.
                customerAddInfo.address_line_1 = dictCustomer["subscriber_name"];
                customerAddInfo.address_line_2 = dictCustomer["class_dept"];
                customerAddInfo.address_line_3 = dictCustomer["section_year"];
                customerAddInfo.deliver_here = true;
                customerAddInfo.updated_by = customer_claims.Name;
                // activity_center_id is parsed after the other fields are copied. A non-numeric
                // value still throws before the DAL call, so nothing is saved.
                customerAddInfo.activity_center_id = int.Parse(dictCustomer["activity_center_id"]);

                MT_Customerinfo_DAL customerInfo_dal = new MT_Customerinfo_DAL();
                // This path skips the pin-code deliverability check and uses a separate DAL method
                // for activity-center addresses.
                DataTable dtCustomer_address_info = customerInfo_dal.Customer_activity_center_addres_add_update(customerAddInfo);
                return Ok(dtCustomer_address_info);
            }
            catch (Exception ex)
            {
                ErrorMessage errmessage = new ErrorMessage();
                errmessage.error = "InternalServerError";
                errmessage.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errmessage);
            }
        }
        /// <summary>
        /// Update customer address information based on address id
        /// </summary>
        /// <returns></returns>
        /// <param name="dictCustomer">
        /// {"customer_address_info_id":"12",
        /// "address_tag_name":"Work",
        /// "activity_center_id":"1",
        /// "subscriber_name":"Kids",
        /// "class_dept":"",
        /// "section_year":"1st"
        /// }
        /// </param>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_customer_activity_center_address")]
        public IHttpActionResult Customer_activity_center_address_info_update([FromBody] Dictionary<string, string> dictCustomer)
        {
            var customer_claims = User.Identity as ClaimsIdentity;
            try
            {
                CustomerAddressInfo customerAddInfo = new CustomerAddressInfo();
                // As in the street-address update, the address id comes from the body and the
                // owner comes from the claims. A missing key or non-numeric value ends in the 500
                // branch.
                customerAddInfo.customer_address_info_id = int.Parse(dictCustomer["customer_address_info_id"]);
                customerAddInfo.customer_id = int.Parse(customer_claims.FindFirst("customerid").Value);
                customerAddInfo.address_tag_name = dictCustomer["address_tag_name"];
                customerAddInfo.address_line_1 = dictCustomer["subscriber_name"];
                customerAddInfo.address_line_2 = dictCustomer["class_dept"];
                customerAddInfo.address_line_3 = dictCustomer["section_year"];
                customerAddInfo.deliver_here = true;
                customerAddInfo.updated_by = customer_claims.Name;
                customerAddInfo.activity_center_id = int.Parse(dictCustomer["activity_center_id"]);

                MT_Customerinfo_DAL customerInfo_dal = new MT_Customerinfo_DAL();
                // The activity-center update shares the DAL method with the activity-center add.
                // The returned DataTable is sent back as is.
                DataTable dtCustomer_address_info = customerInfo_dal.Customer_activity_center_addres_add_update(customerAddInfo);
                return Ok(dtCustomer_address_info);
            }
            catch (Exception ex)
            {
                ErrorMessage errmessage = new ErrorMessage();
                errmessage.error = "InternalServerError";
                errmessage.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errmessage);
            }
        }
        /// <summary>
        /// remove customer address info
        /// </summary>
        /// <param name="dictCustomer">{"customer_address_info_id":"12"}</param>
        /// <returns></returns>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/delete_customer_address_info")]
        public IHttpActionResult Customer_address_info_delete([FromBody] Dictionary<string, string> dictCustomer)
        {
            var customer_claims = User.Identity as ClaimsIdentity;
            try
            {
                var customerid = int.Parse(customer_claims.FindFirst("customerid").Value);
                // The "username" claim is read with FindFirst(...).Value, so a token without it
                // throws here and the request gets a 500.
                var username = customer_claims.FindFirst("username").Value;
                // nameClaim, the identity's Name, is what the removal records as the actor.
                var nameClaim = customer_claims.Name;
                int customer_address_info_id = int.Parse(dictCustomer["customer_address_info_id"]);

                MT_Customerinfo_DAL customerInfo_dal = new MT_Customerinfo_DAL();
                CustomerAddressInfo ownedAddress = new CustomerAddressInfo();
                ownedAddress.customer_id = customerid;
                ownedAddress.customer_address_info_id = customer_address_info_id;
                // The address is looked up with the caller's id before anything is removed, so
                // ownership is checked in this action as well as whatever the DAL query does.
                DataTable dtOwnedAddress = customerInfo_dal.Get_customer_addres_info_list(ownedAddress);
                // A missing row, or a row whose customer_id differs from the caller's, gives the
                // same 404. For example, customer 7 asking to delete address 12 owned by customer
                // 9 sees "Address not found".
                if (dtOwnedAddress.Rows.Count == 0
                    || int.Parse(dtOwnedAddress.Rows[0]["customer_id"].ToString()) != customerid)
                {
                    ErrorMessage notFoundMessage = new ErrorMessage();
                    notFoundMessage.error = "NotFound";
                    notFoundMessage.error_description = "Address not found";
                    return Content(HttpStatusCode.NotFound, notFoundMessage);
                }
                // Success is reported as soon as this call returns without throwing. Any return
                // value it has is not inspected.
                customerInfo_dal.Customer_addres_info_remove(customer_address_info_id, nameClaim);
                ReturnMessage retMessage = new ReturnMessage();
                retMessage.retMessage = "successfully removed";
                return Ok(retMessage);
            }
            catch (Exception ex)
            {
                // Parse failures, missing claims and DAL errors in the delete path all become this
                // 500 with the exception text.
                ErrorMessage errmessage = new ErrorMessage();
                errmessage.error = "InternalServerError";
                errmessage.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, errmessage);
            }
        }

    }
}
