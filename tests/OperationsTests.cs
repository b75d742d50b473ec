/*
 * Drives the staff side: kitchen tickets, dispatch and delivery, and customer support acting for
 * customers. Staff tokens come from Api.StaffToken by role name. Customer calls on staff endpoints
 * are expected to get 401. One cash order is followed from the kitchen list through dispatch to
 * delivered, checking the list for each stage. CustomerCartBuiltBySupport builds a cart only
 * through admin endpoints. The two support tests then place it as cash or capture a Razorpay
 * payment for it.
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
    public class OperationsTests
    {
        /// <summary>
        /// Computed once when the class loads and sent as both order_date and delivery_date, so the
        /// order lands in today's staff lists.
        /// </summary>
        private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");
        /// <summary>
        /// An instance field, so each test instance asks for its own support token.
        /// </summary>
        private readonly string support = Api.StaffToken("customersupport");

        /// <summary>
        /// Single throws when the id is missing or repeated. A bare call to Order therefore works
        /// as an assertion that the order is listed.
        /// </summary>
        private static JToken Order(JToken list, int id)
        {
            return list["order"].Single(o => (int)o["order_id"] == id);
        }

        [Fact]
        public void KitchenTicketThenDispatchThenDelivery()
        {
            var c = CartTests.CustomerWithCart();
            // The cart is moved to today so the order shows in today's kitchen list.
            JToken cart = Api.Post("api/update_order_date_slot", new { delivery_date = Today, slot_id = "2" }, c.Item3);
            // Menu 4 added against the dosa line becomes its add-on, which the ticket later shows
            // as Filter Coffee.
            Api.Post("api/add_update_cart", new { thumb_print = "", menu_summary_id = "4", cart_detail_id = (string)cart["menu_info"][0]["cart_detail_id"] }, c.Item3);
            // No payment_id, so the order is cash on delivery; the ticket checks is_cod. The
            // amount is a fixed "250".
            int id = (int)Api.Post("api/update_payment_capture", new { to_pay_amount = "250", cart_id = (string)cart["cart_id"] }, c.Item3)["customer_order_id"];
            string chef = Api.StaffToken("chef"), logistics = Api.StaffToken("logistics");
            // The customer's own token is refused with 401 on the kitchen list.
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Post, "api/get_admin_kot_orderlist", new { ds_id = "1", order_date = Today }, c.Item3).Item1);
            JToken ticket = Order(Api.Post("api/get_admin_kot_orderlist", new { ds_id = "1", order_date = Today }, chef), id);
            JToken line = ticket["menu_item"].Single();
            Assert.Equal("Masala Dosa", (string)line["main_menu"]);
            // main_qty comes back as the string "2".
            Assert.Equal("2", (string)line["main_qty"]);
            Assert.Equal("Filter Coffee", (string)line["a_item"].Single()["a_menu"]);
            Assert.True((bool)ticket["is_cod"]);
            // The same dispatch call is made twice: the first reply is "dispatched", the second
            // "all-dispatched". After that, the dispatch list shows is_kot_done as "1".
            Assert.Equal("dispatched", (string)Api.Post("api/update_kot_dispatch", new { order_id = id.ToString() }, chef)["retMessage"]);
            Assert.Equal("all-dispatched", (string)Api.Post("api/update_kot_dispatch", new { order_id = id.ToString() }, chef)["retMessage"]);
            Assert.Equal("1", (string)Order(Api.Post("api/get_admin_kot_order_dispatch_list", new { ds_id = "1" }, chef), id)["menu_item"][0]["is_kot_done"]);
            // The order must now be waiting in the pending dispatch list.
            Order(Api.Post("api/get_admin_pending_dispatch_list", new { ds_id = "1", order_date = Today }, logistics), id);
            // Ravi Kumar's id is taken from store 1's delivery people.
            string person = (string)Api.Post("api/get_delivery_person_list", new { ds_id = "1" }, logistics)["DeliveryPersonList"].Single(p => (string)p["name"] == "Ravi Kumar")["delivery_person_id"];
            Assert.Equal("dispatched", (string)Api.Post("api/update_dispatch_status", new { order_id = id.ToString(), delivery_person_id = person }, logistics)["retMessage"]);
            // Once assigned, the order leaves the pending dispatch list.
            Assert.DoesNotContain(Api.Post("api/get_admin_pending_dispatch_list", new { ds_id = "1", order_date = Today }, logistics)["order"], o => (int)o["order_id"] == id);
            Assert.Equal("Ravi Kumar", (string)Order(Api.Post("api/get_admin_pending_delivery_list", new { ds_id = "1", order_date = Today, to_date = Today }, logistics), id)["delivery_person"]);
            // The delivery role marks the order delivered.
            Assert.Equal("delivered", (string)Api.Post("api/update_delivery_status", new { order_id = id.ToString() }, Api.StaffToken("delivery"))["retMessage"]);
            Order(Api.Post("api/get_admin_delivered_list", new { ds_id = "1", order_date = Today, to_date = Today }, logistics), id);
            // A second delivered update is answered with a message, not an error status, because
            // the order is no longer out for delivery.
            Assert.Equal("order not out for delivery", (string)Api.Post("api/update_delivery_status", new { order_id = id.ToString() }, logistics)["retMessage"]);
        }

        [Fact]
        public void SupportRegistersCustomersAndKeepsTheirAddresses()
        {
            string phone = Api.NewPhone();
            object customer = new { customer_name = "Meera", email = "meera@example.com", mobile_no = phone };
            int id = (int)Api.Post("api/admin_add_update_customer_info", customer, support)["customer_id"];
            // Posting the same customer payload again is refused with 409.
            Assert.Equal(HttpStatusCode.Conflict, Api.Send(HttpMethod.Post, "api/admin_add_update_customer_info", customer, support).Item1);
            object address = new { customer_id = id.ToString(), address_tag_name = "Home", address_line_1 = "9 Lake Road", address_line_2 = "Domlur", city = "Bengaluru", pin_code = "560071" };
            Assert.Equal("9 Lake Road", (string)Api.Post("api/admin_add_update_address_info", address, support)[0]["address_line_1"]);
            // The same address with pin 110001 is refused with 403.
            JObject far = JObject.FromObject(address); far["pin_code"] = "110001";
            Assert.Equal(HttpStatusCode.Forbidden, Api.Send(HttpMethod.Post, "api/admin_add_update_address_info", far, support).Item1);
            Assert.Equal("Meera", (string)Api.Post("api/get_customers_list", new { user_name = "Meera", phone_no = phone }, support)["CustomerList"].Single()["first_name"]);
            // The stored address has the state Karnataka even though the payload sent no state.
            Assert.Equal("Karnataka", (string)Api.Post("api/get_address_by_customer_id", new { customer_id = id.ToString() }, support).Single()["state"]);
            Assert.Empty((JArray)Api.Post("api/get_orders_by_customer_id", new { customer_id = id.ToString() }, support)["OrdersList"]);
        }

        private Tuple<string, string> CustomerCartBuiltBySupport()
        {
            var c = Api.NewCustomer();
            // The numeric customer id is sent as a string in every admin body.
            string cid = c.Item2.ToString();
            string address = (string)Api.Post("api/admin_add_update_address_info", new { customer_id = cid, address_tag_name = "Home", address_line_1 = "3 Park Road", address_line_2 = "Indiranagar", city = "Bengaluru", pin_code = "560038" }, support)[0]["customer_address_info_id"];
            // Idli Vada is on the admin menu for this customer; it is menu 2, added next.
            Assert.Contains(Api.Post("api/get_admin_menu_list", new { customer_id = cid }, support)["menu_list"].SelectMany(s => s["menu_info"]), m => (string)m["menu_name"] == "Idli Vada");
            Api.Post("api/admin_add_update_cart", new { customer_id = cid, menu_summary_id = "2" }, support);
            JToken cart = Api.Post("api/admin_add_update_cart", new { customer_id = cid, menu_summary_id = "3" }, support);
            // Two separate adds give two cart entries.
            Assert.Equal(2, Api.Post("api/get_admin_cart_info_list", new { customer_id = cid }, support)["menu_info"].Count());
            // The biryani line id is read from the second add's reply.
            string biryani = (string)cart["menu_info"].Single(m => (string)m["menu_name"] == "Chicken Biryani")["cart_detail_id"];
            // Removing the biryani leaves only the Idli Vada.
            Assert.Single(Api.Post("api/admin_remove_cart_menu", new { customer_id = cid, cart_detail_id = biryani, menu_summary_id = "3" }, support)["menu_info"]);
            // Slot 2 for tomorrow; the reply echoes delivery_slot_id.
            Assert.Equal(2, (int)Api.Post("api/admin_update_order_date_slot", new { customer_id = cid, delivery_date = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), slot_id = "2" }, support)["delivery_slot_id"]);
            cart = Api.Post("api/admin_update_order_delivery", new { customer_id = cid, address_info_id = address }, support);
            Assert.Equal(address, (string)cart["delivery_address_id"]);
            // Returns the customer id and the cart id, the two ids the support capture calls need.
            return Tuple.Create(cid, (string)cart["cart_id"]);
        }

        [Fact]
        public void SupportPlacesAnOrderCashOnDelivery()
        {
            var c = CustomerCartBuiltBySupport();
            // A fixed amount of "110" and a comment, with no payment_id, so the order is recorded
            // as COD.
            JToken placed = Api.Post("api/admin_update_payment_capture", new { customer_id = c.Item1, cart_id = c.Item2, to_pay_amount = "110", comments = "ring the bell" }, support);
            int id = (int)placed["customer_order_id"];
            JToken order = Api.Post("api/get_orders_by_customer_id", new { customer_id = c.Item1 }, support)["OrdersList"].Single();
            Assert.Equal(id, (int)order["customer_order_id"]);
            // The comment is stored on the order as given.
            Assert.Equal("ring the bell", (string)order["comments"]);
            Assert.Equal("COD", (string)order["payment_type"]);
        }

        [Fact]
        public void SupportCapturesTheCustomersRazorpayPayment()
        {
            var c = CustomerCartBuiltBySupport();
            // 10000 paise is 100 rupees, matching the to_pay_amount "100" sent next.
            string payment = Api.AuthorizedPayment(10000, new { cart_id = c.Item2 });
            // No cart_id is sent here; the cart id only appears in the payment's notes.
            JToken placed = Api.Post("api/admin_update_payment_capture", new { customer_id = c.Item1, to_pay_amount = "100", comments = "paid by upi", payment_id = payment }, support);
            Assert.True((int)placed["customer_order_id"] > 0);
            Assert.Equal("captured", (string)Api.Send(HttpMethod.Get, "v1/payments/" + payment, null, null, ApiFixture.Outside).Item2["status"]);
            // After capture, the order's payment_type reads "upi".
            Assert.Equal("upi", (string)Api.Post("api/get_orders_by_customer_id", new { customer_id = c.Item1 }, support)["OrdersList"].Single()["payment_type"]);
        }
    }
}
