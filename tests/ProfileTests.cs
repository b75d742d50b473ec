/*
 * Exercises the customer-profile endpoints end to end: each test creates a fresh customer with
 * Api.NewCustomer and calls the API with its token (Item3), sometimes using its login name (Item1)
 * for OTP, outbox and token lookups. Tests cover contact details and device registration, password
 * and phone changes, saved addresses and notifications. Where a test needs a failure status
 * instead of a parsed body, it calls Api.Send, whose Item1 is the HTTP status and Item2 the body.
 * Assertions read the JSON replies through Newtonsoft JToken indexers.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace RalvoRa.Tests
{
    /// <summary>
    /// xUnit does not run tests in the same named collection in parallel, so this class never
    /// overlaps the other "api" classes.
    /// </summary>
    [Collection("api")]
    public class ProfileTests
    {
        /// <summary>
        /// Only the tag and pin code vary; every other field is fixed, so the pin code alone
        /// decides whether an address is deliverable.
        /// </summary>
        private static object Address(string tag, string pin)
        {
            return new { address_tag_name = tag, address_line_1 = "4 Main Road", address_line_2 = "HAL 2nd Stage", city = "Bengaluru", pin_code = pin, state = "Karnataka", country = "India", adds_lattitude = "12.97", adds_longitude = "77.64", landmark = "Park" };
        }

        [Fact]
        public void ProfileEmailAndDevice()
        {
            // A new customer per test keeps phone numbers, addresses and notification counts from
            // leaking between tests.
            var c = Api.NewCustomer();
            Assert.Equal("success", (string)Api.Post("api/update_customer_info", new { name = "Asha", email = "asha@example.com" }, c.Item3)["retMessage"]);
            // The reply is not asserted; the email change is checked later through email_1 from
            // get_customer_info.
            Api.Post("api/update_change_email", new { new_email = "asha2@example.com" }, c.Item3);
            Assert.Equal("success", (string)Api.Post("api/update_fcm_registration", new { fcm_id = "fcm-" + c.Item1, mobile_make = "Apple", mobile_model = "iPhone" }, c.Item3)["retMessage"]);
            JToken info = Api.Get("api/get_customer_info", c.Item3)["CustomerInfo"][0];
            Assert.Equal("Asha", (string)info["first_name"]);
            Assert.Equal("asha2@example.com", (string)info["email_1"]);
            Assert.Equal("iPhone", (string)info["mobile_model"]);
        }

        [Fact]
        public void ChangePasswordV1AndV2()
        {
            var c = Api.NewCustomer();
            // The v1 route echoes the new password back in its reply body.
            Assert.Equal("Pass#One1", (string)Api.Post("api/change_password", new { new_password = "Pass#One1" }, c.Item3)["password"]);
            JToken token = Api.Post("api/v2/change_password", new { new_password = "Pass#Two2" }, c.Item3);
            // The cart call must succeed with the access_token the v2 route returned, not with the
            // token the customer started with.
            Assert.Equal("success", (string)Api.Post("api/update_cart_user", new { thumb_print = "" }, (string)token["access_token"])["retMessage"]);
            // The "%23" is the form-encoded '#', so this logs in with the v1 password, which the
            // v2 change must have replaced, hence BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Api.Send(HttpMethod.Post, "api/token", "grant_type=password&username=" + c.Item1 + "&password=Pass%23One1", null).Item1);
        }

        [Fact]
        public void ChangePhoneNumberWithTheOtpSentToTheOldOne()
        {
            var c = Api.NewCustomer();
            // The customer is given a known password before the phone changes.
            Api.Post("api/change_password", new { new_password = "Phone#Pass1" }, c.Item3);
            Api.Post("api/send_otp", null, c.Item3);
            // The wrong code is picked so it can never equal the real one: if the sent OTP is
            // 123456 the wrong code becomes 654321, otherwise 123456.
            string otp = Api.LastOtp(c.Item1), wrong = otp == "123456" ? "654321" : "123456";
            string second = Api.NewPhone(), third = Api.NewPhone();
            // A wrong OTP is rejected with status 500, and the number stays unchanged.
            Assert.Equal(HttpStatusCode.InternalServerError, Api.Send(HttpMethod.Post, "api/change_phone_no", new { new_phone_no = second, otp = wrong }, c.Item3).Item1);
            // The same OTP is then reused on both the v1 and v2 routes, so one code must stay
            // valid across two changes.
            Assert.Equal(second, (string)Api.Post("api/change_phone_no", new { new_phone_no = second, otp }, c.Item3)["user_name"]);
            // the v2 route answers with a token for the new number
            JToken token = Api.Post("api/v2/change_phone_no", new { new_phone_no = third, otp }, c.Item3);
            // The v2 token names the new number as its userName.
            Assert.Equal(third, (string)token["userName"]);
            var other = Api.NewCustomer();
            Api.Post("api/send_otp", null, other.Item3);
            // A second customer with its own valid OTP tries to take the number the first customer
            // now holds.
            var duplicate = Api.Send(HttpMethod.Post, "api/v2/change_phone_no", new { new_phone_no = third, otp = Api.LastOtp(other.Item1) }, other.Item3);
            // A number already in use is refused with status 300.
            Assert.Equal((HttpStatusCode)300, duplicate.Item1);
        }

        [Fact]
        public void Addresses()
        {
            var c = Api.NewCustomer();
            JToken home = Api.Post("api/add_customer_address_info", Address("Home", "560038"), c.Item3)[0];
            int homeId = (int)home["customer_address_info_id"];
            // The first address a customer adds is marked as the delivery address.
            Assert.Equal(1, (int)home["deliver_here"]);
            var tag = Api.Send(HttpMethod.Post, "api/validate_address_tagname", new { address_tag_name = "Home" }, c.Item3);
            // A tag the customer already uses yields Conflict; an unused tag answers not_exist in
            // a normal reply.
            Assert.Equal(HttpStatusCode.Conflict, tag.Item1);
            Assert.Equal("not_exist", (string)Api.Post("api/validate_address_tagname", new { address_tag_name = "Work" }, c.Item3)["retMessage"]);
            var far = Api.Send(HttpMethod.Post, "api/add_customer_address_info", Address("Far", "110001"), c.Item3);
            // Pin 110001 is outside the delivery area, so the add is refused with Forbidden and a
            // "Not Deliverable" error body.
            Assert.Equal(HttpStatusCode.Forbidden, far.Item1);
            Assert.Equal("Not Deliverable", (string)far.Item2["error"]);
            JToken work = Api.Post("api/add_customer_address_info", Address("Work", "560071"), c.Item3)[0];
            var update = Address("Work", "560071");
            // A JObject is used because the anonymous object has no id property; the id and the
            // changed first line are added on top of the copied fields.
            JObject body = JObject.FromObject(update); body["customer_address_info_id"] = (string)work["customer_address_info_id"]; body["address_line_1"] = "7 Domlur Layout";
            Assert.Equal("7 Domlur Layout", (string)Api.Post("api/update_customer_address_info", body, c.Item3)[0]["address_line_1"]);
            Assert.Equal("7 Domlur Layout", (string)Api.Post("api/customer_address_by_address_id", new { customer_address_info_id = (string)work["customer_address_info_id"] }, c.Item3)["address_line_1"]);
            // An activity-center address is built from the center id, and the reply carries that
            // center's name.
            JToken school = Api.Post("api/add_customer_activity_center_address", new { address_tag_name = "School", subscriber_name = "Kid", class_dept = "3", section_year = "B", activity_center_id = "1" }, c.Item3)[0];
            Assert.Equal("Greenwood High School", (string)school["activity_center_name"]);
            JToken school2 = Api.Post("api/update_customer_activity_center_address", new { customer_address_info_id = (string)school["customer_address_info_id"], address_tag_name = "School", subscriber_name = "Kid", class_dept = "4", section_year = "A", activity_center_id = "1" }, c.Item3)[0];
            // The updated class_dept value comes back in address_line_2.
            Assert.Equal("4", (string)school2["address_line_2"]);
            Assert.Equal("success", (string)Api.Post("api/update_order_deliver_here", new { customer_address_info_id = homeId.ToString() }, c.Item3)["retMessage"]);
            JArray list = (JArray)Api.Get("api/customer_address_list", c.Item3);
            Assert.Equal(3, list.Count);
            // Single fails if zero or more than one address is marked, so after switching back to
            // Home exactly one of the three may carry deliver_here.
            Assert.Equal(homeId, (int)list.Single(a => (int)a["deliver_here"] == 1)["customer_address_info_id"]);
            var other = Api.NewCustomer();
            // Another customer deleting this address gets NotFound, so deletes are scoped to the
            // owner.
            Assert.Equal(HttpStatusCode.NotFound, Api.Send(HttpMethod.Post, "api/delete_customer_address_info", new { customer_address_info_id = homeId.ToString() }, other.Item3).Item1);
            Assert.Equal("successfully removed", (string)Api.Post("api/delete_customer_address_info", new { customer_address_info_id = homeId.ToString() }, c.Item3)["retMessage"]);
            Assert.Equal(2, ((JArray)Api.Get("api/customer_address_list", c.Item3)).Count);
        }

        [Fact]
        public void AreaSuggestion()
        {
            var c = Api.NewCustomer();
            Assert.Equal("success", (string)Api.Post("api/update_delivery_area_suggest_info", new { delivery_area = "Whitefield" }, c.Item3)["retMessage"]);
        }

        [Fact]
        public void Notifications()
        {
            var c = Api.NewCustomer();
            Api.Post("api/update_fcm_registration", new { fcm_id = "fcm-" + c.Item1, mobile_make = "Apple", mobile_model = "iPhone" }, c.Item3);
            Assert.Equal("notificationsent", (string)Api.Post("api/add_send_notification", new { fcm_title = "Hello", fcm_text = "Lunch is ready" }, c.Item3)["retMessage"]);
            // The outbox is keyed by the registered FCM id, and Single requires exactly one push
            // for this new customer.
            JToken push = Api.Outbox("fcm-" + c.Item1).Single();
            Assert.Equal("Lunch is ready", (string)push["body"]["notification"]["body"]);
            JToken info = Api.Get("api/get_notification_info", c.Item3);
            Assert.Equal("Hello", (string)info["notification_info"][0]["notification_header"]);
            // The count is a string, and 1 here because the customer is new.
            Assert.Equal("1", (string)info["new_notification_count"]);
        }
    }
}
