/*
 * Checks the catalogue endpoints against the seeded data. It covers banners and articles, stores
 * and activity centres, and menu sections with their prices and images. It also covers menu
 * detail, recommendations, add-ons and the promo and subscription pattern lists, plus a customer's
 * favourites toggle. Only Favourites uses a customer token; the other tests call without one,
 * passing a throwaway thumbprint where the endpoint asks for it.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace RalvoRa.Tests
{
    [Collection("api")]
    public class CatalogueTests
    {
        [Fact]
        public void HomeContent()
        {
            Assert.Equal("banner_breakfast.png", (string)Api.Get("api/get_banner_image_info")["BannerImageList"][0]["image_url"]);
            JToken article = Api.Get("api/get_articles_list")["ArticleList"][0];
            // The detail is fetched by the id taken from the list, and its heading must match the
            // list entry.
            JToken detail = Api.Post("api/get_article_detail", new { articleId = (string)article["article_id"] });
            Assert.Equal((string)article["article_heading"], (string)detail["article_heading"]);
            Assert.Contains("balanced breakfast", (string)detail["article_text"]);
        }

        [Fact]
        public void StoresAndInstitutions()
        {
            JArray stores = (JArray)Api.Post("api/get_delivery_store_list", null)["DeliveryStoreList"];
            // Store 1 is open; ClosedStoreMarksEveryItemUnavailable uses store 2.
            Assert.Equal("open", (string)stores.Single(s => (int)s["ds_id"] == 1)["delivery_store_status"]);
            JArray centres = (JArray)Api.Post("api/get_activity_center_list", new { city_name = "Bengaluru", kitchen_id = "1" })["ActivityCenterList"];
            Assert.Equal("Greenwood High School", (string)centres[0]["name"]);
            // A city with no centres gives an empty list rather than an error.
            Assert.Empty((JArray)Api.Post("api/get_activity_center_list", new { city_name = "Mysuru" })["ActivityCenterList"]);
        }

        [Fact]
        public void MenuListSectionsPricesAndImages()
        {
            JToken list = Api.Post("api/get_menu_list", new { thumb_print = "guest-catalogue" });
            JArray sections = (JArray)list["menu_list"];
            // Sections come back in this order: Breakfast, then Lunch.
            Assert.Equal(new[] { "Breakfast", "Lunch" }, sections.Select(s => (string)s["menu_section_name"]));
            JToken dosa = sections[0]["menu_info"].Single(m => (string)m["menu_name"] == "Masala Dosa");
            // Price fields for the dosa: MRP 100, final 90, and a discount of (100 - 90) / 100
            // shown as "10.00%". unit_cost 80 is a separate field.
            Assert.Equal(100.0, (double)dosa["menu_mrp_cost"]);
            Assert.Equal(90.0, (double)dosa["menu_final_cost"]);
            Assert.Equal(80.0, (double)dosa["unit_cost"]);
            Assert.Equal("10.00%", (string)dosa["menu_discount"]);
            Assert.True((bool)dosa["avail_status"]);
            Assert.Equal("masala_dosa.png", (string)dosa["menu_media_info"][0]["menu_image"]);
            // Filter Coffee appears only as an add-on and is never listed in any section.
            Assert.DoesNotContain(sections.SelectMany(s => s["menu_info"]), m => (string)m["menu_name"] == "Filter Coffee");
        }

        [Fact]
        public void ClosedStoreMarksEveryItemUnavailable()
        {
            // ds_id 2 selects a store whose items are all expected to be unavailable.
            JArray sections = (JArray)Api.Post("api/get_menu_list", new { thumb_print = "guest-closed", ds_id = "2" })["menu_list"];
            // Assert.All passes on an empty sequence, so this check keeps the next one meaningful.
            Assert.NotEmpty(sections);
            Assert.All(sections.SelectMany(s => s["menu_info"]), m => Assert.False((bool)m["avail_status"]));
        }

        [Fact]
        public void MenuDetailsRecommendationsAddOnsAndPromo()
        {
            JToken dosa = Api.Post("api/get_menu_detail_info", new { thumb_print = "g", menu_summary_id = "1" })["menu_list"][0]["menu_info"].Single();
            Assert.Equal("Served with chutney and sambar", (string)dosa["menu_detail_info"]);
            Assert.Equal(new[] { "Rice batter", "Potato" }, dosa["menu_ingredient_info"].Select(i => (string)i["menu_ingredient"]));
            JArray recommended = (JArray)Api.Post("api/get_recommended_menu_list", new { menu_summary_id = "1" })["MenuList"];
            Assert.Equal("Idli Vada", (string)recommended[0]["menu_name"]);
            // Recommended entries carry no miid field.
            Assert.Null(recommended[0]["miid"]);
            Assert.Equal("Filter Coffee", (string)Api.Post("api/get_add_on_menu", new { menu_summary_id = "1" })["Addon_MenuList"].Single()["menu_name"]);
            // Menu 3 has no add-ons; the by-id detail below matches this with has_addon "no".
            Assert.Empty((JArray)Api.Post("api/get_add_on_menu", new { menu_summary_id = "3" })["Addon_MenuList"]);
            JToken byId = Api.Post("api/get_menu_info_by_id", new { thumb_print = "g", menu_summary_id = "3" })["menu_list"][0]["menu_info"].Single();
            Assert.Equal(200.0, (double)byId["menu_final_cost"]);
            Assert.Equal("no", (string)byId["has_addon"]);
            JArray promo = (JArray)Api.Get("api/promo_menu_list")["menu_list"];
            // The promo list flattens to the dosa first, then the biryani.
            Assert.Equal(new[] { "Masala Dosa", "Chicken Biryani" }, promo.SelectMany(s => s["menu_info"]).Select(m => (string)m["menu_name"]));
            Assert.Equal("M,T,W,Th,F", (string)Api.Get("api/get_subscription_pattern_info")["Pattern_List"][0]["pattern_value"]);
        }

        [Fact]
        public void Favourites()
        {
            var c = Api.NewCustomer();
            Assert.Empty((JArray)Api.Get("api/customer_favourite_menu_list", c.Item3)["menu_list"]);
            // The first update marks menu 3 as a favourite and reports success.
            Assert.Equal("success", (string)Api.Post("api/update_customer_favourite_menu", new { menu_summary_id = "3" }, c.Item3)["retMessage"]);
            JToken fav = Api.Get("api/customer_favourite_menu_list", c.Item3)["menu_list"][0]["menu_info"].Single();
            Assert.Equal("Chicken Biryani", (string)fav["menu_name"]);
            Assert.Equal("yes", (string)fav["fav_menu"]);
            // The same call a second time toggles it off, which leaves the list empty again.
            Api.Post("api/update_customer_favourite_menu", new { menu_summary_id = "3" }, c.Item3);
            Assert.Empty((JArray)Api.Get("api/customer_favourite_menu_list", c.Item3)["menu_list"]);
        }
    }
}
