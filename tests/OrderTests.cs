/*
 * Covers booked orders: calendar views, order lists and details, and cancellation with its SMS or
 * push. It also covers removing an item from a booked order, staff refunds, subscriptions and
 * feedback. PlacedOrder places the two-dosa cart from CartTests.CustomerWithCart for Day. It
 * returns the customer tuple and the order id. Subscribe adds a subscription line for Idli Vada on
 * every weekday pattern. Messages are checked through Api.Outbox, keyed by "91" followed by the
 * first tuple item for SMS and by the FCM id for push.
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
    public class OrderTests
    {
        /// <summary>
        /// Two days ahead, the same date CustomerWithCart books, so calendar and cancel calls aim
        /// at the order's date.
        /// </summary>
        private static readonly DateTime Day = DateTime.Today.AddDays(2);

        /// <summary>A customer's booked cash-on-delivery order of two Masala Dosas for Day: (customer, order id).</summary>
        public static Tuple<Tuple<string, int, string, string>, int> PlacedOrder(string payment = null)
        {
            var c = CartTests.CustomerWithCart();
            JToken cart = Api.Post("api/get_cart_info_list", new { thumb_print = "" }, c.Item3);
            // Any non-null payment string switches to an authorized Razorpay payment for
            // to_pay_directpay in paise. The string's own value is then replaced by the payment
            // id.
            if (payment != null) payment = Api.AuthorizedPayment((long)((double)cart["to_pay_directpay"] * 100), new { cart_id = (string)cart["cart_id"] });
            // A null payment sends an empty payment_id, which places the order as cash on
            // delivery.
            JToken placed = Api.Post("api/update_payment_capture", new { to_pay_amount = (string)cart["to_pay_directpay"], cart_id = (string)cart["cart_id"], payment_id = payment ?? "" }, c.Item3);
            return Tuple.Create(c, (int)placed["customer_order_id"]);
        }

        private static JToken Subscribe(Tuple<string, int, string, string> c)
        {
            // An empty customer_subscription_cart_id creates a new line: menu 2, qty 1, pattern 2
            // with all seven days.
            return Api.Post("api/add_update_subscription_cart", new { customer_subscription_cart_id = "", menu_summary_id = "2", qty = "1", delivery_address_id = c.Item4, subscription_pattern_id = "2", subscription_pattern_value = "M,T,W,Th,F,S,Su" }, c.Item3)["subscription_info"].Single();
        }

        [Fact]
        public void CalendarByMonthAndByRange()
        {
            var order = PlacedOrder();
            Subscribe(order.Item1);
            JToken month = Api.Post("api/get_order_calendar", new { month = Day.Month.ToString(), year = Day.Year.ToString() }, order.Item1.Item3);
            // for_date is compared with Day.ToShortDateString(), so the expected text follows the
            // test machine's culture.
            JToken day = month["order_calendar_summary_list"].Single(d => (string)d["for_date"] == Day.ToShortDateString());
            Assert.Equal("booked", (string)day["order_summary_info"].Single(o => (string)o["customer_order_id"] == order.Item2.ToString())["order_status"]);
            // The subscription shows on the same day with the status Scheduled.
            Assert.Contains(day["order_summary_info"], o => (string)o["order_status"] == "Scheduled");
            JToken range = Api.Post("api/get_order_calendar_range", new { start = DateTime.Today.ToString("yyyy-MM-dd"), end = DateTime.Today.AddDays(6).ToString("yyyy-MM-dd") }, order.Item1.Item3);
            // Today through today + 6 spans seven dates, and exactly six of them are expected to
            // hold a Scheduled entry.
            Assert.Equal(6, range["order_calendar_summary_list"].Count(d => d["order_summary_info"].Any(o => (string)o["order_status"] == "Scheduled")));
        }

        [Fact]
        public void OrderListsAndDetails()
        {
            var order = PlacedOrder("razorpay");
            string token = order.Item1.Item3, id = order.Item2.ToString();
            JToken upcoming = Api.Get("api/get_upcoming_order_summary_list", token)["upcoming_order_summary_list"].Single()["order_summary_info"].Single();
            Assert.Equal(id, (string)upcoming["customer_order_id"]);
            // An upcoming order two days out is still cancellable.
            Assert.True((bool)upcoming["is_cancellable"]);
            Assert.Equal(id, (string)Api.Get("api/get_order_summary_list", token)["ActiveOrdersList"].Single()["customer_order_id"]);
            Assert.Empty((JArray)Api.Get("api/get_archive_order_summary_list", token)["ArchiveOrdersList"]);
            JToken details = Api.Post("api/get_order_summary_details", new { order_id = id }, token);
            Assert.True((bool)details["is_directpay"]);
            // One line at 90 each: 2 × 90 = 180 item total. CGST 4.5 is 2.5% of 180, and slot 1
            // carries a 20 delivery fee.
            Assert.Equal(90.0, (double)details["menu_info"].Single()["menu_final_cost"]);
            Assert.Equal(180.0, (double)details["item_total"]);
            Assert.Equal(4.5, (double)details["cgst"]);
            Assert.Equal(20.0, (double)details["delivery_fee"]);
            Assert.Equal("upi", (string)details["payment_mode"]);
            Assert.Equal("success", (string)Api.Post("api/customer_order_list_archive", new { customer_id = "1" }, token)["retMessage"]);
        }

        [Fact]
        public void CancelAnOrderSendsTheSms()
        {
            var order = PlacedOrder();
            // The cancel reply is a success message; the SMS check follows.
            Assert.Equal("success", (string)Api.Post("api/cancel_order", new { order_id = order.Item2.ToString(), reason_for_cancel = "plans changed" }, order.Item1.Item3)["retMessage"]);
            JToken sms = Api.Outbox("91" + order.Item1.Item1).Last()["body"];
            Assert.Equal("cancel_order_flow", (string)sms["flow_id"]);
            // The SMS body carries the order id as orderno.
            Assert.Equal(order.Item2, (int)sms["orderno"]);
            Assert.Equal("cancelled", (string)Api.Get("api/get_archive_order_summary_list", order.Item1.Item3)["ArchiveOrdersList"].Single()["order_status"]);
            // Cancelling the same order again is refused with 500.
            Assert.Equal(HttpStatusCode.InternalServerError, Api.Send(HttpMethod.Post, "api/cancel_order", new { order_id = order.Item2.ToString() }, order.Item1.Item3).Item1);
        }

        [Fact]
        public void CancelACartOrderSendsThePush()
        {
            var order = PlacedOrder();
            string fcm = "fcm-" + order.Item1.Item1;
            // The FCM id is registered first; the push is then read from the outbox under that id.
            Api.Post("api/update_fcm_registration", new { fcm_id = fcm, mobile_make = "Apple", mobile_model = "iPhone" }, order.Item1.Item3);
            JToken answer = Api.Post("api/cancel_cart_order", new { date_selected = Day.ToString("yyyy-MM-dd"), order_id = order.Item2.ToString() }, order.Item1.Item3);
            Assert.Equal("success", (string)answer["retMessage"]);
            // Exactly one push, titled Cancel Order Confirmation.
            Assert.Equal("Cancel Order Confirmation", (string)Api.Outbox(fcm).Single()["body"]["notification"]["title"]);
        }

        [Fact]
        public void RemoveAnItemFromABookedOrder()
        {
            var c = CartTests.CustomerWithCart();
            // The biryani is added as a new line next to the dosas before the order is placed.
            JToken cart = Api.Post("api/add_update_cart", new { thumb_print = "", menu_summary_id = "3" }, c.Item3);
            string biryaniLine = (string)cart["menu_info"].Single(m => (string)m["menu_name"] == "Chicken Biryani")["cart_detail_id"];
            // Cash order for the cart's to_pay.
            int id = (int)Api.Post("api/update_payment_capture", new { to_pay_amount = (string)cart["to_pay"], cart_id = (string)cart["cart_id"] }, c.Item3)["customer_order_id"];
            // The line is removed from the booked order by date and line id. Both the reply and
            // the order details then list only the dosa.
            JToken after = Api.Post("api/remove_order_menu", new { date_selected = Day.ToString("yyyy-MM-dd"), cart_detail_id = biryaniLine }, c.Item3);
            Assert.Equal("Masala Dosa", (string)after["menu_info"].Single()["menu_name"]);
            Assert.Equal("Masala Dosa", (string)Api.Post("api/get_order_summary_details", new { order_id = id.ToString() }, c.Item3)["menu_info"].Single()["menu_name"]);
        }

        [Fact]
        public void StaffRefundARazorpayPayment()
        {
            var order = PlacedOrder("razorpay");
            string id = order.Item2.ToString();
            JToken before = Api.Post("api/get_refund_order_details", new { order_id = id }, order.Item1.Item3);
            // No refund yet, so refund_id is an empty string, while id holds the payment id used
            // below.
            Assert.Equal("", (string)before["refund_id"]);
            string payment = (string)before["id"];
            // The customer's token is refused with 401; the finance role is allowed to refund.
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Post, "api/update_refund", new { payment_id = payment, order_id = id }, order.Item1.Item3).Item1);
            Assert.Equal("success", (string)Api.Post("api/update_refund", new { payment_id = payment, order_id = id }, Api.StaffToken("finance"))["retMessage"]);
            JToken after = Api.Post("api/get_refund_order_details", new { order_id = id }, Api.StaffToken("admin"));
            Assert.StartsWith("rfnd_", (string)after["refund_id"]);
            // A full refund: refund_amount equals the order amount.
            Assert.Equal((string)after["amount"], (string)after["refund_amount"]);
            // The refund SMS is the latest message in the customer's outbox.
            Assert.Equal("refund_initiate_flow", (string)Api.Outbox("91" + order.Item1.Item1).Last()["body"]["flow_id"]);
        }

        [Fact]
        public void Subscriptions()
        {
            var c = CartTests.CustomerWithCart();
            JToken line = Subscribe(c);
            string csi = (string)line["customer_subscription_cart_id"];
            Assert.Equal("M,T,W,Th,F,S,Su", (string)line["pattern_value"]);
            // Removing the only subscription line empties the subscription cart.
            Assert.Empty(Api.Post("api/remove_subscription_cart_item", new { customer_subscription_cart_id = csi }, c.Item3)["subscription_info"]);
            // The line is added again, and its new id is kept for the calls below.
            csi = (string)Subscribe(c)["customer_subscription_cart_id"];
            Assert.Single(Api.Get("api/get_subscription_cart_info", c.Item3)["subscription_info"]);
            Assert.Single(Api.Post("api/get_subscription_cart_info_by_menu", new { menu_summary_id = "2" }, c.Item3)["subscription_info"]);
            // The filter by menu finds nothing for menu 1, which has no subscription.
            Assert.Empty(Api.Post("api/get_subscription_cart_info_by_menu", new { menu_summary_id = "1" }, c.Item3)["subscription_info"]);
            // A new subscription is listed as inactive until restart_subscription activates it.
            Assert.False((bool)Api.Get("api/get_subscription_menu_list", c.Item3)["subscription_info"].Single()["is_active"]);
            Assert.True((bool)Api.Post("api/restart_subscription", new { subscription_menu_id = csi }, c.Item3)["subscription_info"].Single()["is_active"]);
            Assert.True((bool)Api.Post("api/pause_subscription", new { subscription_menu_id = csi }, c.Item3)["subscription_info"].Single()["is_paused"]);
            // Support sees the pause through the admin view, addressed by customer id.
            JToken staffView = Api.Post("api/get_subscription_menu_list_admin", new { customer_id = c.Item2.ToString() }, Api.StaffToken("customersupport"))["subscription_info"].Single();
            Assert.True((bool)staffView["is_paused"]);
            // Restarting a paused subscription clears is_paused.
            Assert.False((bool)Api.Post("api/restart_subscription", new { subscription_menu_id = csi }, c.Item3)["subscription_info"].Single()["is_paused"]);
            // Cancelling removes the subscription from the list.
            Assert.Empty(Api.Post("api/cancel_subscription", new { subscription_menu_id = csi }, c.Item3)["subscription_info"]);
        }

        [Fact]
        public void Feedback()
        {
            var order = PlacedOrder();
            string id = order.Item2.ToString();
            // Feedback is sent as one string and is read back unchanged.
            Api.Post("api/update_feedback_info", new { order_id = id, feedback_info = "taste:5,packaging:4" }, order.Item1.Item3);
            Assert.Equal("taste:5,packaging:4", (string)Api.Post("api/get_feedback_info", new { order_id = id }, order.Item1.Item3)["FoodReviewInfo"].Single()["feedback_info"]);
        }
    }
}
