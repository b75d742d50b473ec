/*
 * Defines the data shapes for a menu item and for its price at one kitchen. The price record holds
 * the cost, the MRP, a discount value with its unit, and the MRP after discount.
 */
namespace RalvoRa.Models
{
    public class MT_MenuInfo
    {
        public int menu_id { get; set; }
        public string menu_name { get; set; }
        public string menu_description { get; set; }
        public short meal_category_id { get; set; }
        public short menu_section_id { get; set; }
        public string meal_type { get; set; }
        public bool is_add_on { get; set; }
        public bool status { get; set; }
        public string update_by { get; set; }
    }

    //----menu price in a delivery store---
    public class menu_kitchen_price_info
    {
        public int menu_id { get; set; }
        public int menu_kitchen_info_id { get; set; }
        public int kitchenId { get; set; }
        public int menu_pricing_id { get; set; }
        public decimal menu_cost { get; set; }
        public bool kitchen_status { get; set; }
        public decimal mrp_cost { get; set; }
        /// <summary>
        /// discount_unit says how discount_value is read. Nothing here derives mrp_after_discount
        /// from the other fields; it is carried as given.
        /// </summary>
        public decimal discount_value { get; set; }
        public string discount_unit { get; set; }
        public decimal mrp_after_discount { get; set; }
    }
}
