/*
 * Covers staff and admin flows: payment links created for a placed order and settled by callback,
 * order, cancellation, feedback and institution reports, and diagnostic routes. Orders come from
 * OrderTests.PlacedOrder, whose Item1 is the customer tuple and Item2 the order id; they are then
 * queried under staff tokens from Api.StaffToken. Side effects such as SMS or payment-link
 * messages are checked through Api.Outbox. Report queries span today up to Day, the delivery date
 * this file's own orders use.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace RalvoRa.Tests
{
    [Collection("api")]
    public class ReportsTests
    {
        /// <summary>
        /// Two days ahead, formatted yyyy-MM-dd; being static it is computed once and shared by all
        /// tests here.
        /// </summary>
        private static readonly string Day = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd");
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own admin token.
        /// </summary>
        private readonly string admin = Api.StaffToken("admin");

        [Fact]
        public void PaymentLinkCreatedPaidAndCancelled()
        {
            var order = OrderTests.PlacedOrder();
            string id = order.Item2.ToString();
            string sales = Api.StaffToken("sales");
            Assert.Equal("payment link sent", (string)Api.Post("api/create_payment_link", new { order_id = id }, sales));
            // The link message is read from the outbox under the customer's number with a +91
            // prefix, and Single requires exactly one message there.
            JToken link = Api.Outbox("+91" + order.Item1.Item1).Single()["body"];
            // The link reference is the order id prefixed with "O_ID_", which the callbacks below
            // echo back.
            Assert.Equal("O_ID_" + id, (string)link["reference_id"]);
            JToken ticket = Api.Post("api/get_admin_kot_orderlist", new { ds_id = "1", order_date = Day }, admin)["order"].Single(o => (string)o["order_id"] == id);
            Assert.Equal((string)link["id"], (string)ticket["payment_link_id"]);
            Assert.False((bool)ticket["is_payment_link_paid"]);
            // Both callbacks share this link id, status and reference and differ only in
            // razorpay_payment_id.
            object callback = new { razorpay_payment_id = "", razorpay_payment_link_id = (string)link["id"], razorpay_payment_link_status = "paid", razorpay_payment_link_reference_id = "O_ID_" + id, razorpay_signature = "s" };
            // A payment id that no authorized payment matches must not mark the order paid.
            JObject unpaid = JObject.FromObject(callback); unpaid["razorpay_payment_id"] = "pay_unknown" + id;
            Assert.Equal("payment does not cover the order", (string)Api.Post("api/update_plink_order", unpaid));
            // The link amount is read as a double and truncated to long, then a payment for that
            // amount is authorized, so the callback covers the order.
            JObject paid = JObject.FromObject(callback); paid["razorpay_payment_id"] = Api.AuthorizedPayment((long)((double)link["amount"]), new { });
            Assert.Equal("success", (string)Api.Post("api/update_plink_order", paid));
            ticket = Api.Post("api/get_admin_kot_orderlist", new { ds_id = "1", order_date = Day }, admin)["order"].Single(o => (string)o["order_id"] == id);
            Assert.True((bool)ticket["is_payment_link_paid"]);
            // The cancel route returns the payment service reply as a JSON string, hence the
            // second parse.
            JToken cancelled = JToken.Parse((string)Api.Post("api/cancel_payment_link", new { plink_id = (string)link["id"] }));
            Assert.Equal("cancelled", (string)cancelled["status"]);
            // An unknown link id gives an empty string instead of an error status.
            Assert.Equal("", (string)Api.Post("api/cancel_payment_link", new { plink_id = "plink_unknown" }));
        }

        [Fact]
        public void Reports()
        {
            var booked = OrderTests.PlacedOrder();
            var cancelled = OrderTests.PlacedOrder();
            // The cancel and feedback posts use each order's own customer token.
            Api.Post("api/cancel_order", new { order_id = cancelled.Item2.ToString(), reason_for_cancel = "no longer needed" }, cancelled.Item1.Item3);
            Api.Post("api/update_feedback_info", new { order_id = booked.Item2.ToString(), feedback_info = "great dosa" }, booked.Item1.Item3);
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            JToken orders = Api.Post("api/get_order_reports", new { ds_id = "1", report_dt_from = today, report_dt_to = Day }, admin);
            Assert.Contains(orders["OrdersReport"], o => (int)o["customer_order_id"] == booked.Item2);
            // At least one, not exactly one, since other tests may cancel orders for the same day;
            // Single still needs exactly one summary row for Day.
            Assert.True((int)orders["OrdersSummaryReport"].Single(d => DateTime.Parse((string)d["delivery_date"]) == DateTime.Parse(Day))["cancelled_orders"] >= 1);
            JToken cancel = Api.Post("api/get_cancelled_order_reports", new { ds_id = "1", order_dt_from = today, order_dt_to = Day }, admin)["CancelledOrders"].Single(o => (int)o["customer_order_id"] == cancelled.Item2);
            Assert.Equal("no longer needed", (string)cancel["reason_for_cancel"]);
            Assert.Contains(Api.Post("api/get_feedback_reports", new { kitchen_id = "1", report_dt = today }, admin)["FeedbackReport"], f => (string)f["feedback_info"] == "great dosa");
            // A customer token is refused with Unauthorized on an admin report.
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Post, "api/get_order_reports", new { ds_id = "1", report_dt_from = today, report_dt_to = Day }, booked.Item1.Item3).Item1);
        }

        [Fact]
        public void InstitutionSummary()
        {
            var c = Api.NewCustomer();
            // The order is delivered to an activity-center address so it counts toward that
            // center's institution summary.
            string school = (string)Api.Post("api/add_customer_activity_center_address", new { address_tag_name = "School", subscriber_name = "Kid", class_dept = "2", section_year = "A", activity_center_id = "1" }, c.Item3)[0]["customer_address_info_id"];
            JToken cart = Api.Post("api/add_update_cart", new { thumb_print = "", menu_summary_id = "2" }, c.Item3);
            Api.Post("api/update_order_date_slot", new { delivery_date = Day, slot_id = "1" }, c.Item3);
            Api.Post("api/update_order_delivery", new { address_info_id = school }, c.Item3);
            // The cart, slot, delivery address and payment capture calls run in this order to turn
            // the cart into an order for Day.
            Api.Post("api/update_payment_capture", new { to_pay_amount = "100", cart_id = (string)cart["cart_id"] }, c.Item3);
            JToken summary = Api.Post("api/get_institution_order_summary", new { kitchen_id = "1", activity_center_id = "1", report_dt = Day }, admin)["InstituionSummary"].Single();
            Assert.Equal("Greenwood High School", (string)summary["name"]);
            // The count is only checked as at least one, since other orders for the same center
            // and day may exist.
            Assert.True((int)summary["order_count"] >= 1);
        }

        [Fact]
        public void DiagnosticRoutes()
        {
            Assert.Equal("", (string)Api.Post("api/test_sms", null));
            // The test SMS is recorded in the outbox under a fixed number; Last takes the newest
            // message there.
            Assert.Equal("order_confirmation_flow", (string)Api.Outbox("910000000000").Last()["body"]["flow_id"]);
            JToken token = Api.Post("api/test_token", null);
            // The token test route surfaces an invalid_grant error in its body instead of failing
            // the request.
            Assert.Equal("invalid_grant", (string)token["error"]);
            Assert.Equal("", (string)Api.Post("api/test_array", new[] { new { arrstring = "a" } }));
            Assert.Equal("", (string)Api.Post("api/test_formdata", null));
            // The webhook is called without a token and still answers OK.
            var hook = Api.Send(HttpMethod.Post, "api/webhooks/ecwind_receiver_hook", new { order = "1" }, null);
            Assert.Equal(HttpStatusCode.OK, hook.Item1);
        }
    }
}
