/*
 * Checks read-only reference endpoints that need no token: about text, Android and iOS build info,
 * and the food category, menu section and delivery-area lists, asserting their seeded values.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace RalvoRa.Tests
{
    [Collection("api")]
    public class ReferenceTests
    {
        [Fact]
        public void AboutUsAndBuildInfo()
        {
            Assert.Contains("balanced nutrition", (string)Api.Get("api/aboutus")["retMessage"]);
            JToken android = Api.Get("api/getbuildinfo_android");
            // Android expects build 1.4.2 with a forced update and a store link, while iOS at
            // 1.4.0 must not force one.
            Assert.Equal("1.4.2", (string)android["buildno"]);
            Assert.True((bool)android["is_force_update"]);
            Assert.Contains("play.google.com", (string)android["PlayStoreUrl"]);
            JToken ios = Api.Get("api/getbuildinfo_ios");
            Assert.Equal("1.4.0", (string)ios["buildno"]);
            Assert.False((bool)ios["is_force_update"]);
        }

        [Fact]
        public void CategoriesSectionsAndDeliveryAreas()
        {
            Assert.Equal("Veg", (string)Api.Get("api/get_food_category_info")["FoodCategoryInfo"][0]["category_name"]);
            Assert.Equal("Breakfast", (string)Api.Get("api/get_menu_section_info")["MenuSectionInfo"][0]["section_name"]);
            JArray areas = (JArray)Api.Get("api/get_deliveryarea_info")["DeliveryAreaList"];
            // Pin 560038 must be in the list because ProfileTests adds an address with it and
            // expects that add to succeed.
            Assert.Contains(areas, a => (string)a["pin_code"] == "560038");
        }
    }
}
