/*
 * Defines the shape of an order sent by a client: a RootObject wraps an Order that holds the
 * customer, fingerprint, promo code, total and a list of menu lines, each with its own add-on
 * lines. Every value, quantities and costs included, is a string.
 */
using System.Collections.Generic;
using System.Web;

/// <summary>
/// Summary description for Order
/// </summary>
namespace RalvoRa.DAO
{
    public class AddonMenuInfo
    {
        public string add_on_menu_summary_id { get; set; }
        public string addon_unit_cost { get; set; }
    }
    public class MenuInfo
    {
        public string menu_summary_id { get; set; }
        public string unit_cost { get; set; }
        public string qty { get; set; }

        public List<AddonMenuInfo> addon_menu_info { get; set; }
    }

    public class Order
    {
        public string customer_id { get; set; }
        public string fingerprint { get; set; }
        public List<MenuInfo> menu_info { get; set; }
        public string promo_code { get; set; }
        public string total_cost { get; set; }
    }

    public class RootObject
    {
        public Order order { get; set; }
    }
}
