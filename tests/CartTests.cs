/*
 * Checks the cart and checkout endpoints through the shared Api helpers. Guest tests give each
 * cart a fresh "guest-" thumbprint. Customer tests pass the token held in Item3 of the tuple that
 * Api.NewCustomer returns. CustomerWithCart builds a customer with an address, two Masala Dosas
 * (menu 1), a slot two days ahead and a delivery address. OperationsTests and OrderTests reuse
 * this setup. The payment tests read cart totals, call update_payment_capture to get an order id,
 * then check that the cart is empty and that the SMS outbox or payment status changed.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace RalvoRa.Tests
{
    /// <summary>
    /// Every class tagged with the "api" collection runs in xUnit's shared collection, so these
    /// tests do not run in parallel with the other API test classes.
    /// </summary>
    [Collection("api")]
    public class CartTests
    {
        /// <summary>
        /// An empty cart_detail_id adds a new line. Passing an existing line id with the same menu
        /// raises that line's qty. Passing it with another menu adds a second entry tied to that
        /// line, which GuestCartByThumbprint later finds as the line's add-on.
        /// </summary>
        private static JToken Add(string thumb, string menu, string line = "", string token = null)
        {
            // The token defaults to null, so guest calls rely on thumb_print alone to name the
            // cart.
            return Api.Post("api/add_update_cart", new { thumb_print = thumb, menu_summary_id = menu, cart_detail_id = line }, token);
        }

        /// <summary>A customer with an address in store 1's area and a cart of two Masala Dosas.</summary>
        public static Tuple<string, int, string, string> CustomerWithCart()
        {
            // The NewCustomer tuple is reused as is: Item1 is prefixed with "91" for outbox
            // lookups, Item2 is the numeric customer id, and Item3 is the token sent with every
            // call.
            var c = Api.NewCustomer();
            // The endpoint returns an array, and the id of the new address is read from its first
            // element. It becomes Item4 of the returned tuple.
            string address = (string)Api.Post("api/add_customer_address_info", new { address_tag_name = "Home", address_line_1 = "4 Main Road", address_line_2 = "HAL", city = "Bengaluru", pin_code = "560038", state = "Karnataka", country = "India" }, c.Item3)[0]["customer_address_info_id"];
            // Two separate adds with no line id and no thumbprint. The tests then expect to_pay of
            // 198, and OrderTests expects item_total 180, which is 2 × the final cost of 90.
            Add("", "1", "", c.Item3);
            Add("", "1", "", c.Item3);
            // Date and slot are set before the delivery address. Slot 1 gives the delivery fee of
            // 20 seen in OrderTests; slot 2 gives the 30 seen below.
            Api.Post("api/update_order_date_slot", new { delivery_date = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"), slot_id = "1" }, c.Item3);
            Api.Post("api/update_order_delivery", new { address_info_id = address }, c.Item3);
            return Tuple.Create(c.Item1, c.Item2, c.Item3, address);
        }

        [Fact]
        public void GuestCartByThumbprint()
        {
            // A new Guid for each run keeps this guest cart apart from carts left by earlier runs.
            string thumb = "guest-" + Guid.NewGuid();
            JToken cart = Add(thumb, "1");
            string line = (string)cart["menu_info"].Single()["cart_detail_id"];
            // Re-adding menu 1 with its own line id takes the qty from 1 to 2 rather than adding a
            // second line.
            Assert.Equal(2, (int)Add(thumb, "1", line)["menu_info"].Single()["qty"]);
            // Menu 4 added against the dosa line makes a second entry, so the count becomes 2.
            cart = Add(thumb, "4", line);
            Assert.Equal(2, cart["menu_info"].Count());
            string cartId = (string)cart["cart_id"];
            // The chosen add-on for the dosa line is Filter Coffee. This shows that menu 4 was
            // attached as that line's add-on.
            JToken chosen = Api.Post("api/get_chosen_addon_cart", new { cart_id = cartId, menu_summary_id = "1", cart_detail_id = line })["CustomerCartInfo"].Single();
            Assert.Equal("Filter Coffee", (string)chosen["menu_name"]);
            // With cart_detail_id "0", the repeated-addon check reports the add-on ids as the
            // string "4" and names the main menu.
            JToken repeat = Api.Post("api/check_repeated_addon", new { cart_id = cartId, menu_summary_id = "1", cart_detail_id = "0" });
            Assert.Equal("4", (string)repeat["addon_ids"]);
            Assert.Equal("Masala Dosa", (string)repeat["addon_menu"]);
            // A comma-joined line list ("line,9") is refused with 403. Send returns the status in
            // Item1 instead of failing the call.
            Assert.Equal(HttpStatusCode.Forbidden, Api.Send(HttpMethod.Post, "api/remove_cart_menu", new { thumb_print = thumb, menu_summary_id = "1", cart_detail_id = line + ",9" }, null).Item1);
            // Removing the dosa line lowers its qty from 2 to 1 rather than deleting it.
            cart = Api.Post("api/remove_cart_menu", new { thumb_print = thumb, menu_summary_id = "1", cart_detail_id = line });
            Assert.Equal(1, (int)cart["menu_info"].First()["qty"]);
            // Both entries, the dosa and the coffee, are still listed after that one decrement.
            Assert.Equal(2, Api.Post("api/get_cart_info_list", new { thumb_print = thumb })["menu_info"].Count());
            JToken user = Api.Post("api/get_user_cart_info", new { thumb_print = thumb });
            Assert.Equal(cartId, (string)user["cart_id"]);
            Assert.Equal(1, (int)user["kitchen_id"]);
            // A guest with no placed orders has an empty booked-dates list.
            Assert.Empty((JArray)Api.Post("api/get_order_booked_dates_list", new { thumb_print = thumb })["OrderBookedDatesList"]);
            // The second removal takes the qty from 1 to 0. The next assertion expects the whole
            // list to be empty, including the add-on entry.
            Api.Post("api/remove_cart_menu", new { thumb_print = thumb, menu_summary_id = "1", cart_detail_id = line });
            Assert.Empty(Api.Post("api/get_cart_info_list", new { thumb_print = thumb })["menu_info"]);
        }

        [Fact]
        public void SigningInMovesTheGuestCartToTheCustomer()
        {
            string thumb = "guest-" + Guid.NewGuid();
            // The guest adds Chicken Biryani (menu 3) before the account exists.
            Add(thumb, "3");
            // The guest thumbprint is handed to NewCustomer. The customer's cart then holds the
            // guest's item, and the thumbprint cart alone is empty.
            var c = Api.NewCustomer(thumb);
            Assert.Equal("Chicken Biryani", (string)Api.Post("api/get_cart_info_list", new { thumb_print = thumb }, c.Item3)["menu_info"].Single()["menu_name"]);
            // Without a token, the same thumbprint now shows an empty cart, so the line moved
            // rather than being copied.
            Assert.Empty(Api.Post("api/get_cart_info_list", new { thumb_print = thumb })["menu_info"]);
        }

        [Fact]
        public void DeliveryDateSlotAddressAndChecks()
        {
            var c = CustomerWithCart();
            // Slot availability is asked for the same date CustomerWithCart used, two days ahead.
            JArray slots = (JArray)Api.Post("api/get_delivery_slots", new { date_selected = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd") })["DeliverySlotList"];
            Assert.Equal("yes", (string)slots.First(s => (int)s["delivery_slot_id"] == 2)["is_available"]);
            // Switching the cart to slot 2 returns the updated cart. The fee, order type and
            // address id below are read from that reply.
            JToken cart = Api.Post("api/update_order_date_slot", new { delivery_date = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd"), slot_id = "2" }, c.Item3);
            Assert.Equal(2, (int)cart["delivery_slot_id"]);
            Assert.Equal(30.0, (double)cart["delivery_fee"]);
            Assert.Equal("delivery", (string)cart["order_type"]);
            // The address chosen in CustomerWithCart survives the slot change.
            Assert.Equal(c.Item4, (string)cart["delivery_address_id"]);
            // A date in the past is refused with 403 and the error code DeliveryNotAvailable.
            var past = Api.Send(HttpMethod.Post, "api/update_order_date_slot", new { delivery_date = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), slot_id = "1" }, c.Item3);
            Assert.Equal(HttpStatusCode.Forbidden, past.Item1);
            Assert.Equal("DeliveryNotAvailable", (string)past.Item2["error"]);
            // A second customer is created only to supply an address id that this customer does
            // not own.
            var other = CustomerWithCart();
            var notServed = Api.Send(HttpMethod.Post, "api/update_order_delivery", new { address_info_id = other.Item4 }, c.Item3);
            Assert.Equal(HttpStatusCode.Forbidden, notServed.Item1);
            Assert.StartsWith("Sorry", (string)notServed.Item2["error_description"]);
            // Cutoff check and kitchen status are read for a cart due two days ahead. Each expects
            // a retMessage word.
            Assert.Equal("allowed", (string)Api.Get("api/verify_cutoff_time", c.Item3)["retMessage"]);
            Assert.Equal("open", (string)Api.Post("api/kitchen_status", new { cart_id = (string)cart["cart_id"] }, c.Item3)["retMessage"]);
            // Only the shape is checked: the pickup intervals endpoint must return a JSON array.
            Assert.IsType<JArray>(Api.Get("api/get_pickup_time_intervals"));
        }

        [Fact]
        public void PromoCodeChangesTheTotals()
        {
            var c = CustomerWithCart();
            // The seeded promo list starts with WELCOME50.
            Assert.Equal("WELCOME50", (string)Api.Get("api/get_promocode_list")["PromoCodeList"][0]["promo_code"]);
            JToken cart = Api.Post("api/get_cart_info_list", new { thumb_print = "" }, c.Item3);
            // 198 to pay before any promo, for the two-dosa cart.
            Assert.Equal(198.0, (double)cart["to_pay"]);
            cart = Api.Post("api/apply_verify_promocode", new { promo_code = "WELCOME50" }, c.Item3);
            Assert.Equal("WELCOME50", (string)cart["coupon_code"]);
            // WELCOME50 takes 50 off: 198 - 50 = 148.
            Assert.Equal(148.0, (double)cart["to_pay"]);
            // An unknown code is answered with 500, not a 4xx, with an error_description
            // containing "Sorry".
            var wrong = Api.Send(HttpMethod.Post, "api/apply_verify_promocode", new { promo_code = "NOPE" }, c.Item3);
            Assert.Equal(HttpStatusCode.InternalServerError, wrong.Item1);
            Assert.Contains("Sorry", (string)wrong.Item2["error_description"]);
            // remove_promocode takes no body and returns the cart with the original 198.
            Assert.Equal(198.0, (double)Api.Post("api/remove_promocode", null, c.Item3)["to_pay"]);
        }

        [Fact]
        public void CashOnDeliveryPlacesTheOrder()
        {
            var c = CustomerWithCart();
            JToken cart = Api.Post("api/get_cart_info_list", new { thumb_print = "" }, c.Item3);
            // No payment_id is sent, so this is a cash order; OperationsTests sees such an order
            // as is_cod on the kitchen ticket. The amount is passed back as the string form of
            // to_pay.
            JToken placed = Api.Post("api/update_payment_capture", new { to_pay_amount = (string)cart["to_pay"], cart_id = (string)cart["cart_id"] }, c.Item3);
            Assert.Equal("success", (string)placed["retMessage"]);
            Assert.True((int)placed["customer_order_id"] > 0);
            // The order confirmation SMS is looked up in the outbox under "91" followed by Item1.
            Assert.Equal("order_confirmation_flow", (string)Api.Outbox("91" + c.Item1).Last()["body"]["flow_id"]);
            Assert.Empty(Api.Post("api/get_cart_info_list", new { thumb_print = "" }, c.Item3)["menu_info"]);
            // One booked date now exists, where a cart-only customer had none.
            Assert.Single((JArray)Api.Post("api/get_order_booked_dates_list", new { thumb_print = "" }, c.Item3)["OrderBookedDatesList"]);
            // Capturing again on the same cart_id is answered with 500 once its order is placed.
            Assert.Equal(HttpStatusCode.InternalServerError, Api.Send(HttpMethod.Post, "api/update_payment_capture", new { to_pay_amount = "10", cart_id = (string)cart["cart_id"] }, c.Item3).Item1);
        }

        [Fact]
        public void RazorpayPaymentIsCapturedOrRefused()
        {
            var c = CustomerWithCart();
            JToken cart = Api.Post("api/get_cart_info_list", new { thumb_print = "" }, c.Item3);
            string cartId = (string)cart["cart_id"];
            // An unknown payment id is refused with 500, and the next line checks that the cart
            // still has its items.
            var unknown = Api.Send(HttpMethod.Post, "api/update_payment_capture", new { to_pay_amount = "180", payment_id = "pay_unknown" + cartId }, c.Item3);
            Assert.Equal(HttpStatusCode.InternalServerError, unknown.Item1);
            Assert.NotEmpty(Api.Post("api/get_cart_info_list", new { thumb_print = "" }, c.Item3)["menu_info"]);
            // to_pay_directpay is in rupees and is multiplied by 100 for paise; 198.5 would become
            // 19850.
            long paise = (long)((double)cart["to_pay_directpay"] * 100);
            // The payment is authorized with the cart_id in its notes.
            string payment = Api.AuthorizedPayment(paise, new { cart_id = cartId });
            // This capture sends no cart_id; only the payment id and the amount go with the token.
            JToken placed = Api.Post("api/update_payment_capture", new { to_pay_amount = (string)cart["to_pay_directpay"], payment_id = payment }, c.Item3);
            Assert.True((int)placed["customer_order_id"] > 0);
            // The payment is read back directly from the v1/payments endpoint through
            // ApiFixture.Outside, and its status must now be captured.
            Assert.Equal("captured", (string)Api.Send(HttpMethod.Get, "v1/payments/" + payment, null, null, ApiFixture.Outside).Item2["status"]);
            Assert.Empty(Api.Post("api/get_cart_info_list", new { thumb_print = "" }, c.Item3)["menu_info"]);
        }

        [Fact]
        public void WalletTopUpCreditsThePassbook()
        {
            var c = Api.NewCustomer();
            JToken pack = Api.Get("api/get_topup_list")["TopUpList"][0];
            // An unknown payment id on the wallet capture is refused with 500 before any top-up
            // happens.
            Assert.Equal(HttpStatusCode.InternalServerError, Api.Send(HttpMethod.Post, "api/update_payment_capture_wallet", new { payment_id = "pay_nothing" + c.Item2 }, c.Item3).Item1);
            // 50000 paise is 500 rupees, authorized with the first top-up pack's id in its notes.
            string payment = Api.AuthorizedPayment(50000, new { topup_id = (string)pack["topup_id"] });
            Assert.Equal("success", (string)Api.Post("api/update_payment_capture_wallet", new { payment_id = payment }, c.Item3)["retMessage"]);
            JToken entry = Api.Get("api/get_passbook", c.Item3)["Passbook"].Single()["TransactionInfo"].Single();
            // The single passbook entry is a credit of 550.00, so the first pack adds 50 on top of
            // the 500 paid.
            Assert.Equal("(CR) 550.00", (string)entry["transaction_val"]);
            Assert.Equal("wallet_recharge_flow", (string)Api.Outbox("91" + c.Item1).Last()["body"]["flow_id"]);
        }
    }
}
