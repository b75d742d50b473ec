using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace RalvoRa.Tests
{
    [Collection("api")]
    public class AccountTests
    {
        [Fact]
        public void SignUpVerifyOtpAndUseTheToken()
        {
            string phone = Api.NewPhone();
            int id = (int)Api.Post("api/customersignup", new { mobile_no = phone, email = "a@example.com" })["customer_id"];
            // The OTP comes from the outbox message sent to this phone with a "91" prefix, as
            // Api.LastOtp builds it.
            JToken token = Api.Post("api/verify_otp", new { customer_id = id.ToString(), user_id = phone, otp = Api.LastOtp(phone), thumb_print = "" });
            Assert.Equal("bearer", (string)token["token_type"]);
            Assert.Equal("user", (string)token["role"]);
            // The token from verify_otp is used at once as a bearer token on a route that needs
            // one.
            Assert.Equal("success", (string)Api.Post("api/update_cart_user", new { thumb_print = "" }, (string)token["access_token"])["retMessage"]);
            // A bearer value the server never issued must give 401, which shows the route really
            // checks the token.
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Post, "api/update_cart_user", new { thumb_print = "" }, "not-a-token").Item1);
        }

        [Fact]
        public void WrongOtpIsRefused()
        {
            string phone = Api.NewPhone();
            int id = (int)Api.Post("api/customersignup", new { mobile_no = phone })["customer_id"];
            // This picks a value that is sure to differ from the real OTP: if the real one happens
            // to be 123456, the test uses 654321 instead.
            string wrong = Api.LastOtp(phone) == "123456" ? "654321" : "123456";
            var answer = Api.Send(HttpMethod.Post, "api/verify_otp", new { customer_id = id.ToString(), user_id = phone, otp = wrong }, null);
            Assert.Equal(HttpStatusCode.BadRequest, answer.Item1);
            Assert.Equal("Provided OTP is incorrect", (string)answer.Item2["error_description"]);
            // The string body goes out form-encoded, and the wrong OTP used as a password must not
            // earn a token either.
            Assert.Equal(HttpStatusCode.BadRequest, Api.Send(HttpMethod.Post, "api/token", "grant_type=password&username=" + phone + "&password=" + wrong, null).Item1);
        }

        [Fact]
        public void SigningUpAgainSendsANewOtpUntilAPasswordIsSetThenConflicts()
        {
            var customer = Api.NewCustomer();
            string first = Api.LastOtp(customer.Item1);
            // Signing up the same phone again gives back the same customer id, and the outbox now
            // holds two messages for it.
            Assert.Equal(customer.Item2, (int)Api.Post("api/customersignup", new { mobile_no = customer.Item1 })["customer_id"]);
            Assert.Equal(2, Api.Outbox("91" + customer.Item1).Count);
            // Once a password is set, the account is no longer pending, so a further sign-up with
            // that phone answers 409 with "Duplicate userid".
            Api.Post("api/update_reset_pwd", new { customer_id = customer.Item2.ToString(), new_password = "Secret#1", user_id = customer.Item1, updated_by = customer.Item1 });
            var again = Api.Send(HttpMethod.Post, "api/customersignup", new { mobile_no = customer.Item1 }, null);
            Assert.Equal(HttpStatusCode.Conflict, again.Item1);
            Assert.Equal("Duplicate userid", (string)again.Item2["error"]);
        }

        [Fact]
        public void ResendAndGetOtp()
        {
            var customer = Api.NewCustomer();
            string otp = Api.LastOtp(customer.Item1);
            Assert.Equal("resend success", (string)Api.Post("api/resend_otp", new { user_id = customer.Item1 })["retMessage"]);
            // A resend repeats the existing OTP instead of making a new one, and get_otp returns
            // that same value in retMessage.
            Assert.Equal(otp, Api.LastOtp(customer.Item1));
            Assert.Equal(otp, (string)Api.Post("api/get_otp", new { user_id = customer.Item1 })["retMessage"]);
            // A phone that never signed up makes resend_otp answer 500, not 400.
            var unknown = Api.Send(HttpMethod.Post, "api/resend_otp", new { user_id = "1000000000" }, null);
            Assert.Equal(HttpStatusCode.InternalServerError, unknown.Item1);
            Assert.Equal("user id does not exist", (string)unknown.Item2["retMessage"]);
        }

        [Fact]
        public void ForgotPasswordVerifyAndReset()
        {
            var customer = Api.NewCustomer();
            string phone = customer.Item1, id = customer.Item2.ToString();
            // Forgot-password for an unknown phone is refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, Api.Send(HttpMethod.Post, "api/forgot_password", new { user_id = "1000000001" }, null).Item1);
            Assert.Equal(customer.Item2, (int)Api.Post("api/forgot_password", new { user_id = phone })["customer_id"]);
            Assert.Equal("success", (string)Api.Post("api/verify_otp_reset_pwd", new { customer_id = id, user_id = phone, otp = Api.LastOtp(phone), updated_by = phone })["retMessage"]);
            JToken reset = Api.Post("api/update_reset_pwd", new { customer_id = id, new_password = "First#Pass1", user_id = phone, updated_by = phone });
            Assert.Equal("First#Pass1", (string)reset["password"]);
            // The v2 route sets a second password over the first one and answers with the user
            // name.
            JToken v2 = Api.Post("api/v2/update_reset_pwd", new { customer_id = id, new_password = "Second#Pass2", user_id = phone, updated_by = phone });
            Assert.Equal(phone, (string)v2["userName"]);
            // In the form body, %23 encodes '#', so this logs in with Second#Pass2; the old
            // First#Pass1 is then refused.
            Assert.NotNull(Api.Post("api/token", "grant_type=password&username=" + phone + "&password=Second%23Pass2")["access_token"]);
            Assert.Equal(HttpStatusCode.BadRequest, Api.Send(HttpMethod.Post, "api/token", "grant_type=password&username=" + phone + "&password=First%23Pass1", null).Item1);
        }

        [Fact]
        public void TextlocalOtp()
        {
            string phone = Api.NewPhone();
            Api.Post("api/sendotp", new { telephoneno = phone });
            // This outbox is looked up by the bare phone without "91", and Single asserts that
            // exactly one message went out.
            JToken sms = Api.Outbox(phone).Single();
            Assert.Equal("textlocal", (string)sms["service"]);
            // The pattern allows only the digits 1 to 9, so an OTP containing a 0 would fail this
            // test.
            Assert.Matches("one time password is [1-9]{6}", (string)sms["message"]);
        }

        [Fact]
        public void StaffTokenFindsCustomersAndCustomerTokenIsRefused()
        {
            var customer = Api.NewCustomer();
            // A customersupport staff token may search customers by phone, and the new customer
            // must be the only match.
            JArray list = (JArray)Api.Post("api/get_customers_list", new { phone_no = customer.Item1 }, Api.StaffToken("customersupport"))["CustomerList"];
            Assert.Equal(customer.Item2, (int)list.Single()["customer_id"]);
            // A customer's own token is refused on the same route.
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Post, "api/get_customers_list", new { }, customer.Item3).Item1);
        }
    }
}
