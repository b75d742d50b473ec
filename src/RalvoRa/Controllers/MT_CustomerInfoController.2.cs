/*
 * Exposes the customer-facing order scheduling and payment endpoints of this controller: pickup
 * time slots, delivery date and slot, delivery address, cutoff check, top-up list, and Razorpay
 * capture and refund. Most endpoints read the caller's "customerid" claim, hand it to a new
 * MT_Customerinfo_DAL, and return what the data layer gives back. The cart-changing endpoints
 * return a CartMenuListInfo built from five result tables. On errors, an exception message
 * containing "Sorry" becomes a 403 with a specific error code, and any other message becomes a
 * 500. The payment endpoints fetch the payment from Razorpay first and only then write the outcome
 * through the data layer.
 */
using RalvoRa.DAO;
using Newtonsoft.Json;
using Razorpay.Api;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Web.Http;

namespace RalvoRa.Controllers
{
    public partial class MT_CustomerInfoController : ApiController
    {

      

        /// <summary>
        /// Returns the pickup times from the kitchen's opening and closing hours that are still
        /// more than 30 minutes away, as short time strings. Authentication is optional here.
        /// </summary>
        [HttpGet]
        [Route("api/get_pickup_time_intervals")]
        public IHttpActionResult getTimeIntervals([FromBody]Dictionary<string, string> dictCustomer)
        {
            var userIdentity = (ClaimsIdentity)User.Identity;

            int customerid = 0;
            _ = string.Empty;
            // An anonymous caller keeps customerid 0, and that 0 is still passed to
            // getKitchenTimings.
            if (userIdentity.IsAuthenticated)
            {
                customerid = int.Parse(userIdentity.FindFirst("customerid").Value);
            }
            MT_Customerinfo_DAL mobileVerificationRepository = new MT_Customerinfo_DAL();
            DataSet kitchenTimingInfo = mobileVerificationRepository.getKitchenTimings(customerid);
            List<string> dateTimePickups = new List<string>();
            // If no table or row comes back, the slot list stays empty and the endpoint returns an
            // empty array rather than an error.
            if (kitchenTimingInfo.Tables.Count > 0 && kitchenTimingInfo.Tables[0].Rows.Count > 0)
            {
                // Only the first row is used, and its start_time and close_time must parse as
                // TimeSpan values such as "09:00:00", otherwise the parse throws.
                dateTimePickups = GetTimeIntervals(TimeSpan.Parse(kitchenTimingInfo.Tables[0].Rows[0]["start_time"].ToString()), TimeSpan.Parse(kitchenTimingInfo.Tables[0].Rows[0]["close_time"].ToString()));
            }
            List<string> dateTimeAvailablePickups = new List<string>();
            DateTime earliestPickup;
            var localDate = DateTime.Now;


            // The cutoff is the current server time plus 30 minutes, so slots inside the next half
            // hour are dropped.
            localDate = localDate.AddMinutes(30);
            earliestPickup = localDate.ToLocalTime();
            foreach (string dtString in dateTimePickups)
            {
                DateTime now = earliestPickup.ToLocalTime();
                // Each slot string holds only a time, so DateTime.Parse gives today's date at that
                // time, and the comparison below works against today's clock.
                localDate = DateTime.Parse(dtString);
                localDate = localDate.ToUniversalTime();
                DateTime cre = localDate.ToLocalTime();
                // The comparison is strict. With now at 10:10 the cutoff is 10:40, so the 10:30
                // slot is dropped and the 11:00 slot is kept, and a slot exactly at the cutoff is
                // also dropped.
                if (now < cre)
                {
                    dateTimeAvailablePickups.Add(dtString);
                }
            }

            return Ok(dateTimeAvailablePickups);
        }
        /// <summary>
        /// Builds 30-minute steps from startTime up to and including endTime, all on one base day
        /// so only the time of day matters. For example, 09:00 to 11:00 gives 09:00, 09:30, 10:00,
        /// 10:30 and 11:00.
        /// </summary>
        public List<string> GetTimeIntervals(TimeSpan startTime, TimeSpan endTime)
        {
            List<string> allPickupTimes = new List<string>();

            TimeSpan OpeiningMTimeSpan = new TimeSpan(20, 0, 0);
            TimeSpan ClosingMTimeSpan = new TimeSpan(23, 30, 0);
            DateTime nowNewDayMTime = DateTime.MinValue;

            DateTime openningM = new DateTime(nowNewDayMTime.Ticks);

            DateTime closingM = new DateTime(nowNewDayMTime.Ticks);
            closingM = (closingM + endTime);
            // 48 steps of 30 minutes cover 24 hours, which caps the list at 48 entries whatever
            // the range.
            for (int i = 0; i < 48; i++)
            {
                int minutesToAdd = 30 * i;
                TimeSpan t = new TimeSpan(0, minutesToAdd, 0);
                TimeSpan timeAdded = startTime.Add(t);
                DateTime d = nowNewDayMTime + timeAdded;
                // The test is inclusive, so a closing time that falls exactly on a step appears as
                // the last slot.
                if (d <= closingM)
                {
                    // ToShortTimeString formats with the server's current culture, and
                    // getTimeIntervals parses these strings back with DateTime.Parse.
                    allPickupTimes.Add(d.ToShortTimeString());
                }
            }

            return allPickupTimes;
        }


        /// <summary>
        /// Sets the delivery date and slot on the caller's order and returns the updated cart.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_order_date_slot")]
        public IHttpActionResult UpdateOrderDateSlot([FromBody]Dictionary<string, string> dictCustomer)
        {
            var userIdentity = (ClaimsIdentity)User.Identity;
            CartMenuListInfo cartMenucartMenuListInfo = new CartMenuListInfo();
            try
            {


                int customerid = int.Parse(userIdentity.FindFirst("customerid").Value);
                string customerMobile = userIdentity.Name;
                // If the request gives no slot_id, slot 1 is used; if it gives no delivery_date,
                // tomorrow at the current time is used.
                int slot_id = 1;
                if (dictCustomer.ContainsKey("slot_id"))
                {
                    slot_id = int.Parse(dictCustomer["slot_id"]);
                }
                DateTime deliveryDate = DateTime.Now.AddDays(1);
                if (dictCustomer.ContainsKey("delivery_date"))
                {
                    deliveryDate = DateTime.Parse(dictCustomer["delivery_date"]);
                }
                MT_Customerinfo_DAL objRepo = new MT_Customerinfo_DAL();
                DataSet result = objRepo.update_order_date_slot_info(customerid, deliveryDate, slot_id);
                // When the first table has rows, the data layer is expected to return at least
                // five tables. Otherwise an empty CartMenuListInfo is returned with 200.
                if (result != null && result.Tables.Count > 0 && result.Tables[0].Rows.Count > 0)
                {
                    cartMenucartMenuListInfo = new CartMenuListInfo().GetCartMenuListObject(result.Tables[0], result.Tables[1], result.Tables[2], result.Tables[3], result.Tables[4]);


                }
                return Ok(cartMenucartMenuListInfo);
            }
            catch (Exception ex)
            {
                ErrorMessage obj;
                // Messages containing "Sorry" from the data layer are returned to the client as a
                // 403 DeliveryNotAvailable with the message as given.
                if (ex.Message.Contains("Sorry"))
                {
                    obj = new ErrorMessage();
                    obj.error = "DeliveryNotAvailable";
                    obj.error_description = ex.Message;
                    return Content(HttpStatusCode.Forbidden, obj);
                }
                else
                {
                    obj = new ErrorMessage();
                    obj.error = "InternalServerError";
                    obj.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                    return Content(HttpStatusCode.InternalServerError, obj);
                }
            }
        }

        /// <summary>
        /// Sets the caller's order to delivery (type id 1) at the address id from the request and
        /// returns the updated cart.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_order_delivery")]
        public IHttpActionResult UpdateOrderDelivery([FromBody]Dictionary<string, string> dictCustomer)
        {
            var userIdentity = (ClaimsIdentity)User.Identity;
            CartMenuListInfo cartMenucartMenuListInfo = new CartMenuListInfo();
            try
            {


                int customerid = int.Parse(userIdentity.FindFirst("customerid").Value);
                string customerMobile = userIdentity.Name;
                var ordertype = "delivery";
                int ordertypeid = 0, address_id = 0;
                if (ordertype == "delivery")
                {
                    ordertypeid = 1;
                    // address_info_id must be present and numeric. A missing key or bad value
                    // throws and ends in the 500 branch.
                    address_id = int.Parse(dictCustomer["address_info_id"]);
                }
                else if (ordertype == "pickup")
                {
                    ordertypeid = 3;
                    DateTime.Parse(dictCustomer["pickup_time"]);
                    address_id = 0;
                }

                MT_Customerinfo_DAL objRepo = new MT_Customerinfo_DAL();
                DataSet result = objRepo.update_order_type_info(customerid, ordertypeid, address_id);
                if (result != null && result.Tables.Count > 0 && result.Tables[0].Rows.Count > 0)
                {
                    cartMenucartMenuListInfo = new CartMenuListInfo().GetCartMenuListObject(result.Tables[0], result.Tables[1], result.Tables[2], result.Tables[3], result.Tables[4]);


                }
                return Ok(cartMenucartMenuListInfo);
            }
            catch (Exception ex)
            {
                ErrorMessage obj;
                if (ex.Message.Contains("Sorry"))
                {
                    obj = new ErrorMessage();
                    obj.error = "DeliveryNotAvailable";
                    obj.error_description = ex.Message;
                    return Content(HttpStatusCode.Forbidden, obj);
                }
                else
                {
                    obj = new ErrorMessage();
                    obj.error = "InternalServerError";
                    obj.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                    return Content(HttpStatusCode.InternalServerError, obj);
                }
            }
        }


        /// <summary>
        /// Asks the data layer whether the caller is still within the ordering cutoff and returns
        /// its message wrapped in ReturnMessage.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpGet]
        [Route("api/verify_cutoff_time")]
        public IHttpActionResult VerifyCutOffTime()
        {
            var userIdentity = (ClaimsIdentity)User.Identity;
            CartMenuListInfo cartMenucartMenuListInfo = new CartMenuListInfo();
            try
            {
                int customerid = int.Parse(userIdentity.FindFirst("customerid").Value);

                MT_Customerinfo_DAL objRepo = new MT_Customerinfo_DAL();
                string result = objRepo.verifyCutOffTime(customerid);
                ReturnMessage objmessage = new ReturnMessage();
                objmessage.retMessage = result;
                return Ok(objmessage);
            }
            catch (Exception ex)
            {

                ErrorMessage obj;
                // Here a "Sorry" message is reported as CutOffExceeded with 403.
                if (ex.Message.Contains("Sorry"))
                {
                    obj = new ErrorMessage();
                    obj.error = "CutOffExceeded";
                    obj.error_description = ex.Message;
                    return Content(HttpStatusCode.Forbidden, obj);
                }
                else
                {
                    obj = new ErrorMessage();
                    obj.error = "InternalServerError";
                    obj.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                    return Content(HttpStatusCode.InternalServerError, obj);
                }
            }
        }


        /// <summary>
        /// Returns the top-up list to any caller, signed in or not.
        /// </summary>
        [HttpGet]
        [Route("api/get_topup_list")]
        public IHttpActionResult getTopUpList([FromBody]Dictionary<string, string> dictCustomer)
        {
            var userIdentity = (ClaimsIdentity)User.Identity;

            int customerid = 0;
            _ = string.Empty;
            if (userIdentity.IsAuthenticated)
            {
                customerid = int.Parse(userIdentity.FindFirst("customerid").Value);
            }
            MT_Customerinfo_DAL mobileVerificationRepository = new MT_Customerinfo_DAL();
            DataSet topupInfo = mobileVerificationRepository.getTopupList();

            // The raw DataSet goes straight to the serializer, so table and column names from the
            // data layer shape the JSON.
            return Ok(topupInfo);


        }

        /// <summary>
        /// Records payment for the caller's order. A non-empty payment_id is checked and captured
        /// through Razorpay, and a missing or empty one is recorded as cash on delivery.
        /// </summary>
        [Authorize(Roles = "user")]
        [HttpPost]
        [Route("api/update_payment_capture")]
        public IHttpActionResult update_payment_capture([FromBody] Dictionary<string, string> dictCustomer)
        {
            var userIdentity = (ClaimsIdentity)User.Identity;
            try
            {
                // Verify the Payment

                int customerid = int.Parse(userIdentity.FindFirst("customerid").Value);
                string customerMobile = userIdentity.Name;
                // The amount is scaled to the smallest currency unit and divided back before it is
                // stored. For example, "499.50" becomes 49950 and is saved as 499.5. to_pay_amount
                // is required even on the Razorpay path, where it is not used afterward.
                double to_pay_amount = double.Parse(dictCustomer["to_pay_amount"]) * 100;
                string paymentId = string.Empty;
                dynamic result = new ExpandoObject();
                int cart_id = 0;
                if (dictCustomer.ContainsKey("cart_id"))
                {
                    cart_id = int.Parse(dictCustomer["cart_id"]);
                }


                if (dictCustomer.ContainsKey("payment_id"))
                {

                    if (!string.IsNullOrEmpty(dictCustomer["payment_id"]))
                    {
                        paymentId = dictCustomer["payment_id"];

                        // Uses the key pair from SysConstants, so the gateway account is fixed by
                        // configuration.
                        RazorpayClient client = new RazorpayClient(SysConstants.raz_key, SysConstants.raz_sec);

                        Razorpay.Api.Payment order = client.Payment.Fetch(paymentId);
                        string status = (string)order["status"];
                        // Razorpay amounts are in the smallest currency unit, so this is divided
                        // by 100 before it is stored.
                        double paid_amount = (double)order["amount"];
                        string method = (string)order["method"];
                        // For online payments the cart id comes from the payment's notes, not from
                        // the request, and the note must be a numeric string or the parse throws.
                        int notes_cart_id = int.Parse((string)order["notes"]["cart_id"]);
                        bool success = true;
                        DateTime trans_time;
                        DateTime date_time = new DateTime(1970, 1, 01);//Convert EpocTime data to dateTime data for C# 
                        // created_at is Unix epoch seconds. The base DateTime has Unspecified
                        // kind, which ToLocalTime treats as UTC when converting.
                        trans_time = date_time.AddSeconds((double)order["created_at"]);
                        // Only an authorized payment is captured, and for the full amount that was
                        // paid.
                        if (status == "authorized")
                        {
                            var paymentCapturedAmount = new Dictionary<string, object>();
                            paymentCapturedAmount.Add("amount", paid_amount);
                            order.Capture(paymentCapturedAmount);
                            if (success == true)
                            {
                                MT_Customerinfo_DAL objRepo = new MT_Customerinfo_DAL();
                                result = objRepo.Update_order(customerid, notes_cart_id, customerMobile, paymentId, method, trans_time.ToLocalTime(), paid_amount / 100, true);

                            }
                            else
                            {

                                result.retMessage = "success";
                                result.retValue = 0;
                            }
                        }
                        else
                        {
                            // Any other status, such as one already captured or failed, becomes an
                            // exception whose message is the status, and the client gets a 500.
                            throw new Exception(status);
                        }
                    }
                    else
                    {
                        MT_Customerinfo_DAL objRepo = new MT_Customerinfo_DAL();
                        // An empty payment_id is also handled as COD, using the request's cart_id
                        // (0 if absent) and the current time.
                        result = objRepo.Update_order(customerid, cart_id, customerMobile, paymentId, "COD", DateTime.Now, to_pay_amount/100, true);
                    }


                }
                else
                {
                    MT_Customerinfo_DAL objRepo = new MT_Customerinfo_DAL();
                    result = objRepo.Update_order(customerid, cart_id, customerMobile, paymentId, "COD", DateTime.Now, to_pay_amount/100, true);
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                // Every failure here returns a 500 that includes the exception message, including
                // gateway errors and a missing to_pay_amount.
                ErrorMessage er = new ErrorMessage();
                er.error = "InternalServerError";
                er.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, er);
            }
        }


        /// <summary>
        /// Staff-only endpoint that refunds a Razorpay payment and records the refund against the
        /// order, attributing it to the logged-in staff user's name.
        /// </summary>
        [Authorize(Roles = "sa,admin,customersupport,sales,finance")]
        [HttpPost]
        [Route("api/update_refund")]
        public IHttpActionResult update_refund([FromBody] Dictionary<string, string> dictCustomer)
        {
            var userIdentity = (ClaimsIdentity)User.Identity;
            try
            {
                int loginCustomerId = int.Parse(userIdentity.FindFirst("customerid").Value);
                string loginCustomerMobile = userIdentity.Name;
                string paymentId = dictCustomer["payment_id"];
                // The request key order_id is read as the cart id passed to Update_Refund.
                int cart_id = int.Parse(dictCustomer["order_id"]);

                RazorpayClient client = new RazorpayClient(SysConstants.raz_key, SysConstants.raz_sec);

                Razorpay.Api.Payment payment = client.Payment.Fetch(paymentId);
                // The refund is requested with no parameters, and its id is what Update_Refund
                // records afterward.
                Razorpay.Api.Refund refund = payment.Refund(null);
                // The stored refund amount is the payment's own amount scaled down by 100, not an
                // amount from the request.
                double to_pay_amount = (double)payment["amount"];
                string refundId = string.Empty;
                refundId = refund["id"];



                DateTime trans_time;
                DateTime date_time = new DateTime(1970, 01, 01);//Convert EpocTime data to dateTime data for C#
                trans_time = date_time.AddSeconds((double)payment["created_at"]);

                dynamic result = new ExpandoObject();
                // A refund without an id throws and is reported as a 500.
                if (refundId != "")
                {
                    MT_Customerinfo_DAL objRepo = new MT_Customerinfo_DAL();
                    result = objRepo.Update_Refund(cart_id, paymentId, refundId, trans_time.ToLocalTime(), to_pay_amount/100, loginCustomerMobile);
                }
                else
                {
                    throw new Exception("error occured");
                }
                return Ok(result);
            }
            catch (Exception ex)
            {
                ErrorMessage er = new ErrorMessage();
                er.error = "InternalServerError";
                er.error_description = "Something went wrong in this request. Please contact support center: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, er);
            }
        }

    }
}
