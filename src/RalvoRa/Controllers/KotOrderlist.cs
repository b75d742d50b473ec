/*
 * Turns a flat DataTable of order rows into a nested list of orders, each holding its menu items
 * and their add-ons. Get_KOT_Order_list groups rows first by distinct customer_order_id and
 * delivery_date, then by customer_order_detail_id within each order. In each detail group, rows
 * whose is_add_on is "0" fill the order-level fields and the main fields of one menu_item, and
 * every other row becomes an add_on_item on that same item. The container classes start their
 * lists empty in their constructors, so items can be added without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace RalvoRa.Controllers
{
    /// <summary>
    /// One add-on row attached to a main menu item, filled from the menu_qty, menu_name and qty
    /// columns.
    /// </summary>
    public class add_on_item
    {
        public string a_menu_qty { get; set; }
        public string a_menu { get; set; }
        public string a_qty { get; set; }
    }
    public class menu_item
    {
        public string order_detail_id { get; set; }
        public string main_menu_qty { get; set; }
        public string main_menu { get; set; }
        public string main_qty { get; set; }
        public string no_of_unit { get; set; }
        public string is_kot_done { get; set; }
        public List<add_on_item> a_item { get; set; }

        public menu_item()
        {
            this.a_item = new List<add_on_item>();
        }

    }
    public class Order
    {
        public string order_id { get; set; }
        public string order_type { get; set; }
        public string comments { get; set; }
        public DateTime booked_date { get; set; }
        public DateTime order_date { get; set; }
        public DateTime kerbside_pickup { get; set; }
        public string deli_address { get; set; }
        public string payment_link_id { get; set; }
        /// <summary>
        /// These flags start false and the loader only ever sets them to true, when the matching
        /// column reads exactly "1".
        /// </summary>
        public bool is_payment_link_paid { get; set; } = false;
        public bool is_cod { get; set; } = false;
		public bool is_subscription { get; set; } = false;
        public string order_date_string { get; set; }
        public string customer_name { get; set; }
        public string city { get; set; }
        public string email { get; set; }
        public string phone_no { get; set; }
        public string pin_code { get; set; }
        public string lang { get; set; }
        /// <summary>
        /// lang is filled from the longitude column and lat from the lattitude column.
        /// </summary>
        public string lat { get; set; }
        public string amount { get; set; }
        public string slot_info { get; set; }
        public string delivery_person { get; set; }
        public List<menu_item> menu_item { get; set; }

        public Order()
        {
            this.menu_item = new List<menu_item>();
        }
    }
    public class KotOrderlist
    {
        public List<Order> order { get; set; }
        public KotOrderlist()
        {
            this.order = new List<Order>();
        }

        /// <summary>
        /// Uses no instance state and returns a new KotOrderlist. DateTime.Parse throws if
        /// delivery_date or created_on is not a parseable date.
        /// </summary>
        internal KotOrderlist Get_KOT_Order_list(DataTable dt)
        {
            KotOrderlist oResponse = new KotOrderlist();
            DataView view = new DataView(dt);
            // If one customer_order_id appears with two delivery dates, two Order objects result,
            // and each is filled from all rows for that id, because the filter below matches on id
            // alone.
            foreach (DataRow dr in view.ToTable(true, new string[] { "customer_order_id", "delivery_date" }).Rows)
            {
                Order o = new Order();
                o.order_id = dr["customer_order_id"].ToString();
                o.order_date = DateTime.Parse(dr["delivery_date"].ToString());
                // The id is put into the filter expression without quotes. Every id comes from dt
                // itself, so at least one row matches.
                DataTable dt_order_id = dt.Select("customer_order_id =" + o.order_id).CopyToDataTable();
                DataView v1 = new DataView(dt_order_id);
                foreach (DataRow dr1 in v1.ToTable(true, "customer_order_detail_id").Rows)
                {
                    // Sorting by is_add_on puts the main row ahead of its add-on rows.
                    DataRow[] drs = dt_order_id.Select("customer_order_detail_id=" + dr1["customer_order_detail_id"].ToString(), "is_add_on ASC");
                    menu_item m = new menu_item();
                    foreach (DataRow d in drs)
                    {
                        if (d["is_add_on"].ToString() == "0")
                        {
                            // When the pickup time is empty, kerbside_pickup keeps its default
                            // DateTime value.
                            if (!String.IsNullOrEmpty(d["kerbside_pickup_time"].ToString()))
                            {
                                o.kerbside_pickup = DateTime.Parse(d["kerbside_pickup_time"].ToString());
                            }
                            // These order-level fields are rewritten by the main row of every
                            // detail, so the last detail processed sets the final values.
                            o.booked_date = DateTime.Parse(d["created_on"].ToString());
                            o.order_type = d["order_type"].ToString();
                            o.comments = d["comments"].ToString();
                            if (d["is_subscription"].ToString() == "1")
                            {
                                o.is_subscription = true;
                            }
                            if (d["is_cod"].ToString() == "1")
                            {
                                o.is_cod = true;
                            }
                            o.payment_link_id = d["payment_link_id"].ToString();
                            if (d["is_payment_link_paid"].ToString() == "1")
                            {
                                o.is_payment_link_paid = true;
                            }                            

                            o.order_date_string = d["date_string"].ToString();
                            o.customer_name = d["first_name"].ToString();
                            o.city = d["city"].ToString();
                            o.email = d["email_1"].ToString();
                            // delivery_person is read only when the column exists. Otherwise the
                            // field stays null.
                            if (d.Table.Columns.Contains("delivery_person"))
                            {
                                o.delivery_person = d["delivery_person"].ToString();
                            }
                            o.pin_code = d["pin_code"].ToString();
                            o.lang = d["longitude"].ToString();
                            o.lat = d["lattitude"].ToString();
                            o.amount = d["to_pay"].ToString();
                            // For example, a slot_start_time of "10:00" and a slot_end_time of
                            // "11:00" give " ( 10:00 - 11:00 )".
                            o.slot_info = " ( " + d["slot_start_time"].ToString() + " - " + d["slot_end_time"].ToString() + " )";
                            // The address and phone are read only when phone_1 exists. When it is
                            // absent, deli_address and phone_no both stay null.
                            if (d.Table.Columns.Contains("phone_1"))
                            {
                                o.deli_address = d["address_line_1"].ToString() + " - " + d["address_line_2"].ToString();
                                o.phone_no = d["phone_1"].ToString();
                            }
                            m.main_menu_qty = d["menu_qty"].ToString();
                            m.main_menu = d["menu_name"].ToString();
                            m.main_qty = d["qty"].ToString();
                            m.no_of_unit = d["no_of_unit"].ToString();
                            m.order_detail_id = d["customer_order_detail_id"].ToString();
                            m.is_kot_done = d["is_kot_dispatched"].ToString();
                        }
                        else
                        {
                            // Each row with is_add_on other than "0" becomes a separate add-on, in
                            // sorted row order.
                            add_on_item a = new add_on_item();
                            a.a_menu_qty = d["menu_qty"].ToString();
                            a.a_menu = d["menu_name"].ToString();
                            a.a_qty = d["qty"].ToString();
                            m.a_item.Add(a);
                        }
                    }
                    // A detail group with no main row is still added, with null main fields and
                    // only its add-ons.
                    o.menu_item.Add(m);
                }
                oResponse.order.Add(o);
            }
            return oResponse;
        }


    }




}
