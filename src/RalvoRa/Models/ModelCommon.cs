/*
 * Data holders that link a menu item to a kitchen working-time slot, or to an add-on menu item,
 * each with the id of its mapping row and an on/off status flag.
 */
using RalvoRa.DAO;
using System.Net.Http.Headers;
using System.Web;

namespace RalvoRa.Models
{
    //----kitchen-Time-Slot---
    public class menu_kitchen_slot_info
    {
        public int ds_menu_time_slot_mapping_id { get; set; }
        public int mdsi_id { get; set; }
        public int ds_working_time_id { get; set; }
        public bool slot_status { get; set; }
    }
    public class menu_addon_info
    {
        public int menu_id { get; set; }
        public int add_on_menu_id { get; set; }
        public int menu_add_on_mapping_id { get; set; }
        public bool addon_status { get; set; }
    }
}
