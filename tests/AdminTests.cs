/*
 * These tests drive the site's staff back office with an admin bearer token. They check that
 * master data is hidden from customer and chef tokens. One test builds a menu end to end: create,
 * reject the duplicate, upload an image, price it for kitchen 1, open a slot, add an add-on and
 * set available days, then check that the public menu list shows it. Other tests cover delivery
 * areas, a new delivery store with its slots, holidays, taxes and institutions, the order
 * dashboards for a day with a placed order, and a date-parsing route. The tests depend on the seed
 * rows loaded by ApiFixture, such as category "Veg" and add-on "Filter Coffee".
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Xunit;

namespace RalvoRa.Tests
{
    [Collection("api")]
    public class AdminTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test logs in as admin afresh.
        /// </summary>
        private readonly string admin = Api.StaffToken("admin");

        /// <summary>
        /// Posts one multipart part named "file" with seven fixed bytes under the name photo.png,
        /// asserts 200 and returns retMessage, which the tests treat as the stored file name. If a
        /// token is given it is sent as a bearer token.
        /// </summary>
        private static string Upload(string route, string token)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, ApiFixture.Site + route);
            ByteArrayContent file = new ByteArrayContent(new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            // The quotes around the name and file name are part of the header values as given
            // here.
            file.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"file\"", FileName = "\"photo.png\"" };
            request.Content = new MultipartFormDataContent { file };
            if (token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpResponseMessage response = new HttpClient().SendAsync(request).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return (string)JToken.Parse(response.Content.ReadAsStringAsync().Result)["retMessage"];
        }

        [Fact]
        public void MasterDataIsForStaffOnly()
        {
            // These expected names are the first rows of the seed data, so this line breaks if
            // db/load.sh changes their order.
            Assert.Equal("Veg", (string)Api.Get("api/get_food_category_list", admin)["CategoryList"][0]["category_name"]);
            Assert.Equal("Breakfast", (string)Api.Get("api/get_menu_section_list", admin)["MenuSectionList"][0]["section_name"]);
            Assert.Contains(Api.Get("api/get_admin_menu_list", admin)["AdminMenuList"], m => (string)m["menu_name"] == "Filter Coffee");
            var customer = Api.NewCustomer();
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Get, "api/get_food_category_list", null, customer.Item3).Item1);
            // Both a customer token and a chef staff token get 401, so this route needs more than
            // any valid login.
            Assert.Equal(HttpStatusCode.Unauthorized, Api.Send(HttpMethod.Get, "api/get_food_category_list", null, Api.StaffToken("chef")).Item1);
        }

        [Fact]
        public void CreateAMenuAndOfferItInStore1()
        {
            // A random six-character suffix keeps the name unique, so the duplicate check fires
            // only on the deliberate second post below.
            string name = "Paneer Roll " + Guid.NewGuid().ToString("N").Substring(0, 6);
            object menu = new { menu_name = name, menu_description = "Grilled paneer wrap", menu_category_id = "1", menu_section_id = "2", meal_type = "lunch", is_add_on = "false" };
            // For a new menu, retMessage carries its id as a string.
            string id = (string)Api.Post("api/add_update_admin_menu_info", menu, admin)["retMessage"];
            var duplicate = Api.Send(HttpMethod.Post, "api/add_update_admin_menu_info", menu, admin);
            Assert.Equal(HttpStatusCode.InternalServerError, duplicate.Item1);
            Assert.Contains("Menu Name Duplicate Entry", (string)duplicate.Item2["error_description"]);
            string image = Upload("api/upload_menu_image", admin);
            Assert.EndsWith(".png", image);
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(ApiFixture.Root, "src", "images", image)));
            // This upload route is called with no token and must still answer 200.
            Assert.EndsWith(".png", Upload("api/test_upload_image", null));
            Api.Post("api/add_update_admin_menu_media_info", new { menu_id = id, image_path = image }, admin);
            Assert.Equal(image, (string)Api.Post("api/get_admin_menu_info", new { menu_id = id }, admin)["Table1"][0]["real_img"]);
            // This prices the menu for kitchen 1 at cost 120 and MRP 150 with zero discount, so
            // mrp_after_discount stays 150. The ids of 0 ask for new rows.
            var price = new[] { new { menu_id = int.Parse(id), menu_kitchen_info_id = 0, kitchenId = 1, menu_pricing_id = 0, menu_cost = 120, kitchen_status = true, mrp_cost = 150, discount_value = 0, discount_unit = "%", mrp_after_discount = 150 } };
            Assert.Equal("success", (string)Api.Post("api/add_update_kitchen_price_info", price, admin)["retMessage"]);
            JToken offer = Api.Post("api/get_menu_ds_price_list", new { menu_id = id }, admin)["MenuDsPriceInfo"].Single(o => (int)o["kitchenId"] == 1);
            string mdsi = (string)offer["menu_kitchen_info_id"];
            Assert.Equal(150.0, (double)offer["mrp_after_discount"]);
            // Creating a slot mapping with slot_status false answers 500, while the same call with
            // true below succeeds.
            Assert.Equal(HttpStatusCode.InternalServerError, Api.Send(HttpMethod.Post, "api/add_update_menu_ds_slot_info", new[] { new { ds_menu_time_slot_mapping_id = 0, mdsi_id = int.Parse(mdsi), ds_working_time_id = 2, slot_status = false } }, admin).Item1);
            Api.Post("api/add_update_menu_ds_slot_info", new[] { new { ds_menu_time_slot_mapping_id = 0, mdsi_id = int.Parse(mdsi), ds_working_time_id = 2, slot_status = true } }, admin);
            // The slot status read back is an int, so true is stored as 1.
            Assert.Equal(1, (int)Api.Post("api/get_admin_menu_slots", new { mdsi_id = mdsi }, admin)["KitchenMenuSlots"].Single(s => (int)s["ds_working_time_id"] == 2)["slot_status"]);
            // Add-on menu 4 must be the seed "Filter Coffee" row, because the last line of this
            // test expects that name.
            Api.Post("api/add_update_menu_addon", new[] { new { menu_id = int.Parse(id), add_on_menu_id = 4, menu_add_on_mapping_id = 0, addon_status = true } }, admin);
            Assert.Equal(1, (int)Api.Post("api/get_admin_addon_menu_list", new { menu_id = id }, admin)["AdminAddonMenuList"].Single()["addon_status"]);
            Assert.Equal("updated successfully", (string)Api.Post("api/update_menu_availdays", new { mdsi_id = mdsi, avail_days = "M,W,F" }, admin)["retMessage"]);
            Assert.Equal("M,W,F", (string)Api.Post("api/get_admin_menu_availdays", new { mdsi_id = mdsi }, admin)["avail_days"]);
            // The public menu list is called without a token and grouped by section, so SelectMany
            // flattens every section's menu_info before looking up the new name.
            JToken listed = Api.Post("api/get_menu_list", new { thumb_print = "guest-admin" })["menu_list"].SelectMany(s => s["menu_info"]).Single(m => (string)m["menu_name"] == name);
            // The final cost shown to guests equals mrp_after_discount set above, 150.
            Assert.Equal(150.0, (double)listed["menu_final_cost"]);
            Assert.Equal(image, (string)listed["menu_media_info"][0]["menu_image"]);
            Assert.Equal("Filter Coffee", (string)Api.Post("api/get_add_on_menu", new { menu_summary_id = mdsi })["Addon_MenuList"].Single()["menu_name"]);
        }

        [Fact]
        public void DeliveryAreas()
        {
            // The pin is "99" plus four random digits, for example 995432, so it is unlikely to
            // clash with other areas in the list.
            string pin = "99" + new Random().Next(1000, 9999);
            Assert.Equal("success", (string)Api.Post("api/add_update_delivery_area", new { delivery_area_id = "0", area_name = "Test Nagar", city = "Bengaluru", pin_code = pin }, admin)["retMessage"]);
            JToken area = Api.Get("api/get_admin_delivery_area_list", admin)["AdminDeliveryAreaList"].Single(a => (string)a["pin_code"] == pin);
            // A new area starts active with status 1; deactivating it must turn the same row to 0.
            Assert.Equal(1, (int)area["status"]);
            Assert.Equal("success", (string)Api.Post("api/deactivate_delivery_area", new { delivery_area_id = (string)area["delivery_area_id"] }, admin)["retMessage"]);
            Assert.Equal(0, (int)Api.Get("api/get_admin_delivery_area_list", admin)["AdminDeliveryAreaList"].Single(a => (string)a["pin_code"] == pin)["status"]);
        }

        [Fact]
        public void DeliveryStoreInfoImageSlotsHolidaysTaxesAndInstitutions()
        {
            object store = new { ds_id = "0", name = "Test Kitchen", address = "1 Test Street", city = "Bengaluru", pin_code = "560001", start_time = "2026-01-01 07:00", end_time = "2026-01-01 21:00", adds_lat = "12.9", adds_lang = "77.6", delivery_radius = "4" };
            // A ds_id of "0" creates a store and returns its id. Posting again with that id
            // updates the row and returns the same id.
            string ds = (string)Api.Post("api/add_update_ds_info", store, admin)["retMessage"];
            JObject update = JObject.FromObject(store); update["ds_id"] = ds; update["name"] = "Test Kitchen 2";
            Assert.Equal(ds, (string)Api.Post("api/add_update_ds_info", update, admin)["retMessage"]);
            Assert.Equal(ds, (string)Api.Post("api/add_update_ds_media_info", new { ds_id = ds, image_path = "kitchen.png" }, admin)["retMessage"]);
            JToken info = Api.Post("api/get_ds_info_by_id", new { ds_id = ds }, admin)["AdminKitchenInfo"].Single();
            Assert.Equal("Test Kitchen 2", (string)info["ds_name"]);
            Assert.Equal("kitchen.png", (string)info["ds_img_pth"]);
            Api.Post("api/add_update_ds_slot_info", new { ds_id = ds, kwt_id = "0", start_time = "2026-01-01 09:00", end_time = "2026-01-01 11:00" }, admin);
            // The slot start comes back as a bare time, so "2026-01-01 09:00" reads "09:00:00".
            Assert.Equal("09:00:00", (string)Api.Post("api/get_admin_ds_slots", new { ds_id = ds }, admin)["DsSlots"].Single()["start_time"]);
            Api.Post("api/add_update_ds_holiday_info", new { ds_holiday_id = "0", ds_id = ds, start_dt = "2026-12-25", to_dt = "2026-12-26", holiday_reason = "Christmas" }, admin);
            Assert.Equal("Christmas", (string)Api.Post("api/get_admin_ds_holiday_info", new { ds_id = ds }, admin)["HolidayInfo"].Single()["reason"]);
            // The second row of the seeded tax master is expected to be cgst, which is why tax_id
            // "2" is used next.
            Assert.Equal("cgst", (string)Api.Get("api/get_tax_master_info", admin)["TaxMaster"][1]["tax_name"]);
            Assert.Equal("updated successfully", (string)Api.Post("api/add_update_ds_tax_info", new { tax_mapping_id = "0", ds_id = ds, tax_id = "2", tax_unit = "%", tax_val = "9" }, admin)["retMessage"]);
            // tax_val "9" is read back as charge_value 9.0.
            Assert.Equal(9.0, (double)Api.Post("api/get_admin_ds_tax_charges", new { ds_id = ds }, admin)["DsTaxList"].Single()["charge_value"]);
            string centre = (string)Api.Post("api/add_update_institution_info", new { activity_center_id = "0", name = "Test College", address = "2 College Road", city = "Bengaluru", pin_code = "560001", state = "Karnataka", contact_no = "8000000000", short_name = "TC", kitchen_id = ds }, admin)["retMessage"];
            // The institution list is public and filtered by kitchen, so the new store must list
            // only this centre.
            Assert.Equal(centre, (string)Api.Post("api/get_activity_center_list", new { city_name = "", kitchen_id = ds })["ActivityCenterList"].Single()["activity_center_id"]);
        }

        [Fact]
        public void DashboardOfADayWithAnOrder()
        {
            // Item2 of the placed order is its customer_order_id. The dashboards below are queried
            // for two days ahead, where the order is expected to fall.
            var order = OrderTests.PlacedOrder();
            string day = DateTime.Today.AddDays(2).ToString("yyyy-MM-dd");
            Assert.Contains(Api.Post("api/get_admin_order_list", new { ds_id = "1", order_date = day }, admin)["AdminOrderList"], o => (int)o["customer_order_id"] == order.Item2);
            Assert.Contains(Api.Post("api/get_admin_menu_order_summary", new { ds_id = "1", order_date = day }, admin)["AdminMenuOrderSummary"], m => (string)m["menu_name"] == "Masala Dosa");
            Assert.Contains(Api.Post("api/get_admin_today_menu_list", new { ds_id = "1" }, admin)["AdminTodayMenuList"], m => (string)m["menu_name"] == "Masala Dosa");
            Assert.Contains(Api.Post("api/get_admin_trending_menu_list", new { ds_id = "1", order_date = day }, admin)["AdminTrendingMenuList"], m => (string)m["menu_name"] == "Masala Dosa");
            // The test checks ">= 1" rather than an exact count, since other tests may place
            // orders on the same store and day.
            Assert.True((int)Api.Post("api/get_admin_aggregate_sales_info", new { ds_id = "1", delivery_date = day }, admin)["AdminSalesAggregateInfo"][0]["total_orders"] >= 1);
        }

        [Fact]
        public void CheckDatetime()
        {
            // This route answers plain text, which Api.Send wraps as a JSON string. "2026-03-05"
            // must read as day 5 and month 3, with no leading zeros.
            Assert.StartsWith("Day : 5 ; Month : 3 ; Full Dateformat : ", (string)Api.Post("api/check_datetime", new { date_selected = "2026-03-05" }));
        }
    }
}
