/*
 * Turns database result tables into the response objects for an account passbook, menu listings
 * and a shopping cart. Each builder takes one or more DataTables and creates a fresh result
 * object; the instance it is called on is not used. Rows are grouped by taking the distinct values
 * of a few key columns with DataView.ToTable and then scanning the whole table once per distinct
 * value. The cart builder also adds up three item totals, applies percentage taxes, a packing
 * charge, a delivery slot price and a coupon, and rounds money with banker's rounding.
 */
using DataAccessHandler;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;


namespace RalvoRa.Controllers
{
    /// <summary>
    /// One line of a passbook day. Every value is already formatted as text for display, except the
    /// timestamp.
    /// </summary>
    public class TransactionInfo
    {
        public string transaction_text { get; set; }
        /// <summary>
        /// Built by getPassbook as "(" + credit_debit + ") " + transaction_value; for example "C"
        /// and "150" give "(C) 150".
        /// </summary>
        public string transaction_val { get; set; }
        public DateTime date_time{ get; set; }
        /// <summary>
        /// Hex colour string chosen by getPassbook from the transaction text.
        /// </summary>
        public string color { get; set; }
    }
    /// <summary>
    /// Holds the transactions that fall on one calendar day.
    /// </summary>
    public class Passbook
    {
        /// <summary>
        /// Set from each matching row in turn, so it ends up holding the UTC time of the last
        /// matching row in table order, not the earliest one.
        /// </summary>
        public DateTime transaction_date { get; set; }
        public List<TransactionInfo> TransactionInfo { get; set; }
        public Passbook()
        {
            TransactionInfo = new List<TransactionInfo>();
        }
    }
    public class PassbookInfo
    {
        public List<Passbook> Passbook { get; set; }
        public PassbookInfo()
        {
            this.Passbook = new List<Passbook>();
        }
        /// <summary>
        /// Groups transaction rows by day. It needs a tran_date column to find the days and a
        /// created_on column on each row to place it in a day, then makes one Passbook per day that
        /// has at least one row. For example, three rows created on two dates with two distinct
        /// tran_date values give two Passbook entries, holding two rows and one row.
        /// </summary>
        internal PassbookInfo getPassbook(DataTable dt)
        {
            PassbookInfo pInfo = new PassbookInfo();
            Passbook pbook = new Passbook();
            TransactionInfo Transactioninfo = new TransactionInfo();
            DataView view = new DataView(dt);
            // The distinct tran_date values decide how many day groups there are and their order,
            // which is the order in which each value first appears in dt.
            foreach (DataRow row in view.ToTable(true, "tran_date").Rows)
            {
                pbook = new Passbook();
                // Scans every row once for each distinct date, so the work grows as days × rows.
                foreach (DataRow row1 in dt.Rows)
                {
                    // Both sides are reduced to the current culture's short date text, so only the
                    // day counts and the time of day is ignored. DateTime.Parse throws a
                    // FormatException when either column is DBNull, because its text is empty.
                    if (DateTime.Parse(row1["created_on"].ToString()).ToShortDateString() == DateTime.Parse(row["tran_date"].ToString()).ToShortDateString())
                    {
                        pbook.transaction_date = DateTime.Parse(row1["created_on"].ToString()).ToUniversalTime();
                        Transactioninfo = new TransactionInfo();
                        Transactioninfo.transaction_text = row1["transaction_text"].ToString();
                        Transactioninfo.transaction_val = "(" + row1["credit_debit"].ToString() + ") " + row1["transaction_value"].ToString();
                        // ToUniversalTime treats a parsed value with no time zone as local time
                        // and shifts it by the server's offset.
                        Transactioninfo.date_time = DateTime.Parse(row1["created_on"].ToString()).ToUniversalTime();
                        // String.Contains here is case-sensitive and ordinal, so only text with
                        // exactly "Money" gets the green colour and all other text gets black.
                        if (Transactioninfo.transaction_text.Contains("Money"))
                        {
                            Transactioninfo.color = "#6BC163";
                        }
                        else
                        {
                            Transactioninfo.color = "#000000";
                        }
                        pbook.TransactionInfo.Add(Transactioninfo);
                    }
                }
                // A tran_date value that no created_on matches on the same day would give an empty
                // group, and it is left out of the result.
                if (pbook.TransactionInfo.Count > 0)
                {
                    pInfo.Passbook.Add(pbook);
                }
            }
            return pInfo;
        }
    }

    //-------------------------menu listing---------------
    public class MenuMedia_Info
    {
        public string menu_image { get; set; }
        public string media_type { get; set; }
       
    }
    /// <summary>
    /// Ingredient entry with an image URL. Only GetMenuDetailInfoObject fills this list.
    /// </summary>
    public class MenuIngredient_Info
    {
        public string menu_ingredient { get; set; }
        public string media_url { get; set; }

    }

    /// <summary>
    /// Shared item shape for several builders, and each fills a different subset of fields. Fields
    /// a builder does not set keep their defaults: null strings, zero numbers and empty lists.
    /// </summary>
    public class MenuInfo
    {
        public string cart_detail_id{ get; set; }
        public string menu_summary_id { get; set; }
        public string menu_name { get; set; }
        public string menu_description{ get; set; }
        public string menu_detail_info{ get; set; }
        public string menu_slogan_text { get; set; }
        public string menu_caution_text { get; set; }
        /// <summary>
        /// Cart quantity for this item, read from the qty column; int.Parse throws if the column is
        /// DBNull.
        /// </summary>
        public int qty { get; set; }
        public float mass_value { get; set; }

        public string mass_unit { get; set; }
        public string category_name { get; set; }
        public string background_color { get; set; }
        /// <summary>
        /// Read from the menu_cost column. The v2 and detail builders keep it apart from
        /// menu_final_cost, which comes from mrp_after_discount instead.
        /// </summary>
        public double unit_cost { get; set; }

      
        public double menu_mrp_cost { get; set; }
        public double menu_mrp_cost_after_discount { get; set; }
        public double menu_final_cost { get; set; }
        public double menu_subscription_cost { get; set; }

        /// <summary>
        /// Discount value and unit joined with no separator, for example "10" and "%" become "10%".
        /// </summary>
        public string menu_discount { get; set; }
        public double max_discount_amount { get; set; }
        public int minimum_order_value { get; set; }
        public string has_addon { get; set; }
        public string best_seller { get; set; }
        public string fav_menu { get; set; }

        public bool is_login { get; set; }
        /// <summary>
        /// The builders here only ever set this to false, so it stays true unless the kitchen is
        /// closed or the row says "no".
        /// </summary>
        public bool avail_status { get; set; } = true; //indicator for yes/no for menu availability
        public bool is_booked { get; set; }

        public List<MenuMedia_Info> menu_media_info { get; set; }
        public List<MenuIngredient_Info> menu_ingredient_info { get; set; }
        public MenuInfo()
        {
            menu_media_info = new List<MenuMedia_Info>();
            menu_ingredient_info = new List<MenuIngredient_Info>();
        }           

    }
    public class MenuList
    {
        public string menu_section_name { get; set; }
        public string menu_section_image { get; set; }
        public string menu_section_discount { get; set; }
        public string menu_section_discount_description { get; set; }
        public List<MenuInfo> menu_info { get; set; }
        public MenuList()
        {
            menu_info = new List<MenuInfo>();
        }
    }
    
    /// <summary>
    /// Menu page response: sections of items plus cart-level totals. The listing builders set every
    /// total except item_total to zero.
    /// </summary>
    public class MenuListInfo
    {
        public string cart_id { get; set; }
        public string order_type { get; set; }
        public string delivery_address_id { get; set; }
        public string kerbside_pickup_time { get; set; }
        public double item_total { get; set; }
        public double packing_charges { get; set; }
        public double cgst { get; set; }
        public double sgst { get; set; }
        public double delivery_fee { get; set; }
        public double to_pay { get; set; }
        public string coupon_code { get; set; }
        /// <summary>
        /// None of the builders here changes this default text.
        /// </summary>
        public string info_board_text { get; set; } = "Subscribers get 10% off on every purchase and free delivery.";
        /// <summary>
        /// True when at least one source row has a non-zero is_booked flag.
        /// </summary>
        public bool is_booked_cart { get;  set; }
        public string saved_amount_text { get; set; }

        public List<MenuList> menu_list { get; set; }
        public MenuListInfo()
        {
            menu_list = new List<MenuList>();
        }
        /// <summary>
        /// Builds the basic menu listing. Items are grouped into sections by section_name, and the
        /// first non-empty cart_id found in the rows becomes the cart id of the whole response.
        /// </summary>
        internal MenuListInfo GetMenuListObject(DataTable dt, bool is_login=false)
        {
            string cartId = string.Empty;
            MenuListInfo MenuListinfo = new MenuListInfo();
            MenuList menuList = new MenuList();
            MenuInfo menuinfo = new MenuInfo();
            DataView view = new DataView(dt);
            // Distinct pairs of section name and image define the sections. If one section name
            // appears with two different images, it becomes two sections, and each of them holds
            // every item with that name, because items are matched on section_name alone below.
            foreach (DataRow row in view.ToTable(true, "section_name", "menu_section_img").Rows)
            {
                menuList = new MenuList();
                menuList.menu_section_name = row["section_name"].ToString();
                menuList.menu_section_image = row["menu_section_img"].ToString();
                foreach (DataRow row1 in dt.Rows)
                {
                    // Only the first non-empty cart_id is taken. Later rows cannot change it, even
                    // in later sections.
                    if (cartId == string.Empty && !string.IsNullOrEmpty(row1["cart_id"].ToString()))
                    {
                        cartId = row1["cart_id"].ToString();
                    }
                    if (row["section_name"].ToString() == row1["section_name"].ToString())
                    {
                        menuinfo = new MenuInfo();
                        menuinfo.cart_detail_id = row1["cart_detail_id"].ToString();
                        menuinfo.qty = int.Parse(row1["qty"].ToString());
                        menuinfo.menu_summary_id = row1["menu_summary_id"].ToString();
                        menuinfo.menu_name = row1["menu_name"].ToString();
                        menuinfo.menu_description = row1["menu_description"].ToString();
                        menuinfo.category_name = row1["category_name"].ToString();

                        menuinfo.menu_discount = row1["discount_value"].ToString() + row1["discount_unit"].ToString();
                        // double.Parse and int.Parse throw on DBNull or text that is not a number,
                        // so each of these columns must hold a value in every row.
                        menuinfo.max_discount_amount = double.Parse(row1["max_discount_amount"].ToString());
                        menuinfo.minimum_order_value = int.Parse(row1["minimum_order_value"].ToString());
                        menuinfo.unit_cost = double.Parse(row1["menu_cost"].ToString());
                        menuinfo.menu_final_cost = double.Parse(row1["final_cost"].ToString());


                        menuinfo.has_addon = row1["has_add_on"].ToString();
                        // best_seller is always set to "no" and is never read from the data.
                        menuinfo.best_seller = "no";
                        menuinfo.fav_menu = row1["fav_menu"].ToString();
                        menuinfo.is_login = is_login;
                        menuList.menu_info.Add(menuinfo);
                    }
                }
                MenuListinfo.menu_list.Add(menuList);
            }
            MenuListinfo.cart_id = cartId;
            // This builder works out no totals, so every amount is returned as zero.
            MenuListinfo.item_total = 0;
            MenuListinfo.packing_charges = 0;
            MenuListinfo.cgst = 0;
            MenuListinfo.sgst = 0;
            MenuListinfo.delivery_fee = 0;
            MenuListinfo.to_pay = 0;
            MenuListinfo.coupon_code = string.Empty;

            return MenuListinfo;
        }

        /// <summary>
        /// Like GetMenuListObject, but it also sets availability, booking flags, weights, prices
        /// from the MRP columns, media and an item total. dtKitchenStatus may be null or empty, and
        /// then the kitchen counts as open. dtMenuMedia must not be null, because it is filtered
        /// for every item.
        /// </summary>
        internal MenuListInfo GetMenuListObject_v2(DataTable dt,DataTable dtKitchenStatus,DataTable dtMenuMedia, bool is_login = false)
        {
            string cartId = string.Empty;
            bool is_booked_cart = false;
            double m_item_total = 0, total = 0;
            bool available = true;
            // Only the first row of the kitchen status table is checked. Any value other than
            // exactly "closed" counts as open.
            if (dtKitchenStatus != null && dtKitchenStatus.Rows.Count>0)
            {
                if (dtKitchenStatus.Rows[0]["delivery_store_status"].ToString()=="closed")
                {
                    available = false;
                }
            }
            MenuListInfo MenuListinfo = new MenuListInfo();
            MenuList menuList = new MenuList();
            MenuInfo menuinfo = new MenuInfo();
            DataView view = new DataView(dt);
            foreach (DataRow row in view.ToTable(true, "section_name", "menu_section_img").Rows)
            {
                menuList = new MenuList();
                menuList.menu_section_name = row["section_name"].ToString();
                menuList.menu_section_image = row["menu_section_img"].ToString();
                foreach (DataRow row1 in dt.Rows)
                {
                    if (cartId == string.Empty && !string.IsNullOrEmpty(row1["cart_id"].ToString()))
                    {
                        cartId = row1["cart_id"].ToString();
                    }
                    // Once a row sets this flag to true, later rows are skipped, so a single
                    // booked row marks the whole cart as booked.
                    if (is_booked_cart == false)
                    {
                        // The text flag is parsed as a short and then any non-zero value counts as
                        // true. Text that is not a number, such as an empty DBNull value, throws a
                        // FormatException.
                        is_booked_cart = Convert.ToBoolean(Convert.ToInt16(row1["is_booked"].ToString()));
                    }
                    if (row["section_name"].ToString() == row1["section_name"].ToString())
                    {
                        menuinfo = new MenuInfo();
                        // A closed kitchen makes every item unavailable. When the kitchen is open,
                        // an item is unavailable only if its avail_status is exactly "no".
                        if (available == true)
                        {
                            if (row1["avail_status"].ToString()=="no")
                            {
                                menuinfo.avail_status = false;
                            }
                        }
                        else
                        {
                            menuinfo.avail_status = false;
                        }
                        menuinfo.is_booked = Convert.ToBoolean(Convert.ToInt16(row1["is_booked"].ToString()));
                        menuinfo.cart_detail_id = row1["cart_detail_id"].ToString();
                        menuinfo.qty = int.Parse(row1["qty"].ToString());
                        menuinfo.menu_summary_id = row1["menu_summary_id"].ToString();
                        menuinfo.menu_name = row1["menu_name"].ToString();
                        menuinfo.menu_description = row1["menu_description"].ToString();
                        menuinfo.category_name = row1["category_name"].ToString();
                        menuinfo.background_color = row1["background_color"].ToString();
                        menuinfo.mass_value = float.Parse(row1["mass_value"].ToString());
                        menuinfo.mass_unit = row1["mass_unit"].ToString();
                        menuinfo.menu_discount = row1["discount_value"].ToString() + row1["discount_unit"].ToString();
                        menuinfo.max_discount_amount = double.Parse(row1["max_discount_amount"].ToString());
                        menuinfo.minimum_order_value = int.Parse(row1["minimum_order_value"].ToString());
                        menuinfo.menu_mrp_cost = double.Parse(row1["mrp_cost"].ToString());
                        menuinfo.menu_mrp_cost_after_discount = double.Parse(row1["mrp_after_discount"].ToString());


                        menuinfo.unit_cost = double.Parse(row1["menu_cost"].ToString());
                        // The price shown is the MRP after discount, not menu_cost. For example,
                        // mrp_cost 150 and mrp_after_discount 120 give a final cost of 120.
                        menuinfo.menu_final_cost = menuinfo.menu_mrp_cost_after_discount;
                        menuinfo.menu_subscription_cost = double.Parse(row1["menu_cost_membership"].ToString());

                        total = total + menuinfo.menu_final_cost;
                        // item_total is the sum of final cost times quantity. Items at 120 × 2 and
                        // 80 × 1 give 320. Items with qty 0 add nothing.
                        m_item_total = m_item_total + (menuinfo.menu_final_cost * menuinfo.qty);

                        menuinfo.best_seller = "no";
                        menuinfo.fav_menu = row1["fav_menu"].ToString();
                        menuinfo.is_login = is_login;

                        // The mid value is put into the filter text without quotes, so it is
                        // compared as a number against menu_id. Each matching media row adds one
                        // image.
                        foreach (DataRow row2 in dtMenuMedia.Select("menu_id =" + row1["mid"].ToString()))
                        {
                            MenuMedia_Info mm_info = new MenuMedia_Info();
                            mm_info.menu_image = row2["media_url"].ToString();
                            mm_info.media_type = "image";
                            menuinfo.menu_media_info.Add(mm_info);
                        }
                        menuList.menu_info.Add(menuinfo);
                    }
                }
                MenuListinfo.menu_list.Add(menuList);
            }
            MenuListinfo.cart_id = cartId;
            // Only item_total comes from the data. The charges and to_pay are fixed at zero here.
            MenuListinfo.is_booked_cart = is_booked_cart;
            MenuListinfo.item_total = m_item_total;
            MenuListinfo.packing_charges = 0;
            MenuListinfo.cgst = 0;
            MenuListinfo.sgst = 0;
            MenuListinfo.delivery_fee = 0;
            MenuListinfo.to_pay = 0;
            MenuListinfo.coupon_code = string.Empty;
            
            return MenuListinfo;
        }

        /// <summary>
        /// Builds the same result as GetMenuListObject_v2 and also adds slogan, detail and caution
        /// text and ingredients. It is meant for a detail view, though the rows are still grouped
        /// into sections.
        /// </summary>
        internal MenuListInfo GetMenuDetailInfoObject(DataTable dt, DataTable dtKitchenStatus, DataTable dtMenuMedia,DataTable menuIngredient, bool is_login = false)
        {
            string cartId = string.Empty;
            bool is_booked_cart = false;
            double m_item_total = 0, total = 0;
            bool available = true;
            if (dtKitchenStatus != null && dtKitchenStatus.Rows.Count > 0)
            {
                if (dtKitchenStatus.Rows[0]["delivery_store_status"].ToString() == "closed")
                {
                    available = false;
                }
            }
            MenuListInfo MenuListinfo = new MenuListInfo();
            MenuList menuList = new MenuList();
            MenuInfo menuinfo = new MenuInfo();
            DataView view = new DataView(dt);
            foreach (DataRow row in view.ToTable(true, "section_name", "menu_section_img").Rows)
            {
                menuList = new MenuList();
                menuList.menu_section_name = row["section_name"].ToString();
                menuList.menu_section_image = row["menu_section_img"].ToString();
                foreach (DataRow row1 in dt.Rows)
                {
                    if (cartId == string.Empty && !string.IsNullOrEmpty(row1["cart_id"].ToString()))
                    {
                        cartId = row1["cart_id"].ToString();
                    }
                    if (is_booked_cart == false)
                    {
                        // Sticky in the same way as in GetMenuListObject_v2: the first non-zero
                        // is_booked makes the whole cart booked.
                        is_booked_cart = Convert.ToBoolean(Convert.ToInt16(row1["is_booked"].ToString()));
                    }
                    if (row["section_name"].ToString() == row1["section_name"].ToString())
                    {
                        menuinfo = new MenuInfo();
                        if (available == true)
                        {
                            if (row1["avail_status"].ToString() == "no")
                            {
                                menuinfo.avail_status = false;
                            }
                        }
                        else
                        {
                            menuinfo.avail_status = false;
                        }
                        menuinfo.is_booked = Convert.ToBoolean(Convert.ToInt16(row1["is_booked"].ToString()));
                        menuinfo.cart_detail_id = row1["cart_detail_id"].ToString();
                        menuinfo.qty = int.Parse(row1["qty"].ToString());
                        menuinfo.menu_summary_id = row1["menu_summary_id"].ToString();
                        menuinfo.menu_name = row1["menu_name"].ToString();
                        // These text columns exist only in this builder's input, so dt must have
                        // them or the indexer throws.
                        menuinfo.menu_slogan_text = row1["menu_slogan_text"].ToString();
                        menuinfo.menu_description = row1["menu_description"].ToString();
                        menuinfo.menu_detail_info = row1["menu_detail_info"].ToString();
                        menuinfo.menu_caution_text = row1["menu_caution_text"].ToString();
                        menuinfo.category_name = row1["category_name"].ToString();
                        menuinfo.background_color = row1["background_color"].ToString();
                        menuinfo.mass_value = float.Parse(row1["mass_value"].ToString());
                        menuinfo.mass_unit = row1["mass_unit"].ToString();
                        menuinfo.menu_discount = row1["discount_value"].ToString() + row1["discount_unit"].ToString();
                        menuinfo.max_discount_amount = double.Parse(row1["max_discount_amount"].ToString());
                        menuinfo.minimum_order_value = int.Parse(row1["minimum_order_value"].ToString());
                        menuinfo.menu_mrp_cost = double.Parse(row1["mrp_cost"].ToString());
                        menuinfo.menu_mrp_cost_after_discount = double.Parse(row1["mrp_after_discount"].ToString());


                        menuinfo.unit_cost = double.Parse(row1["menu_cost"].ToString());
                        menuinfo.menu_final_cost = menuinfo.menu_mrp_cost_after_discount;
                        menuinfo.menu_subscription_cost = double.Parse(row1["menu_cost_membership"].ToString());

                        total = total + menuinfo.menu_final_cost;
                        m_item_total = m_item_total + (menuinfo.menu_final_cost * menuinfo.qty);

                        menuinfo.best_seller = "no";
                        menuinfo.fav_menu = row1["fav_menu"].ToString();
                        menuinfo.is_login = is_login;

                        foreach (DataRow row2 in dtMenuMedia.Select("menu_id =" + row1["mid"].ToString()))
                        {
                            MenuMedia_Info mm_info = new MenuMedia_Info();
                            mm_info.menu_image = row2["media_url"].ToString();
                            mm_info.media_type = "image";
                            menuinfo.menu_media_info.Add(mm_info);
                        }

                        // menuIngredient is not filtered by menu, so every item in dt gets every
                        // ingredient row. This fits input where dt holds a single menu item.
                        foreach (DataRow row2 in menuIngredient.Rows)
                        {
                            MenuIngredient_Info ingredient = new MenuIngredient_Info();
                            ingredient.menu_ingredient = row2["ingredient"].ToString();
                            ingredient.media_url = row2["img_url"].ToString();
                            menuinfo.menu_ingredient_info.Add(ingredient);
                        }


                        menuList.menu_info.Add(menuinfo);
                    }
                }
                MenuListinfo.menu_list.Add(menuList);
            }
            MenuListinfo.cart_id = cartId;
            MenuListinfo.is_booked_cart = is_booked_cart;
            MenuListinfo.item_total = m_item_total;
            MenuListinfo.packing_charges = 0;
            MenuListinfo.cgst = 0;
            MenuListinfo.sgst = 0;
            MenuListinfo.delivery_fee = 0;
            MenuListinfo.to_pay = 0;
            MenuListinfo.coupon_code = string.Empty;

            return MenuListinfo;
        }

        /// <summary>
        /// Builds a favourites listing grouped by section. It keeps names and descriptions and
        /// returns no cart, quantity or price data.
        /// </summary>
        internal MenuListInfo GetFavMenuListObject(DataTable dt)
        {
            string cartId = string.Empty;
            MenuListInfo MenuListinfo = new MenuListInfo();
            MenuList menuList = new MenuList();
            MenuInfo menuinfo = new MenuInfo();
            DataView view = new DataView(dt);
            foreach (DataRow row in view.ToTable(true, "section_name", "menu_section_img").Rows)
            {
                menuList = new MenuList();
                menuList.menu_section_name = row["section_name"].ToString();
                menuList.menu_section_image = row["menu_section_img"].ToString();
                foreach (DataRow row1 in dt.Rows)
                {
                    // cartId is reset to empty for every row, so the response's cart_id always
                    // ends up empty.
                    cartId = string.Empty;
                    if (row["section_name"].ToString() == row1["section_name"].ToString())
                    {
                        menuinfo = new MenuInfo();
                        // Favourites are shown outside any cart, so the cart detail and quantity
                        // stay empty and zero.
                        menuinfo.cart_detail_id = string.Empty;
                        menuinfo.qty = 0;
                        menuinfo.menu_summary_id = row1["menu_summary_id"].ToString();
                        menuinfo.menu_name = row1["menu_name"].ToString();
                        menuinfo.menu_description = row1["menu_description"].ToString();
                        menuinfo.category_name = row1["category_name"].ToString();

                        // Every price and discount field is set to empty or zero, whatever the row
                        // holds.
                        menuinfo.menu_discount = "";
                        menuinfo.max_discount_amount = 0;
                        menuinfo.minimum_order_value = 0;
                        menuinfo.unit_cost = 0;
                        menuinfo.menu_final_cost =0;


                        menuinfo.has_addon = row1["has_add_on"].ToString();
                        menuinfo.best_seller = "no";

                        menuList.menu_info.Add(menuinfo);
                    }
                }
                MenuListinfo.menu_list.Add(menuList);
            }
            // All totals are zero and the coupon is empty, just as in GetMenuListObject.
            MenuListinfo.cart_id = cartId;
            MenuListinfo.item_total = 0;
            MenuListinfo.packing_charges = 0;
            MenuListinfo.cgst = 0;
            MenuListinfo.sgst = 0;
            MenuListinfo.delivery_fee = 0;
            MenuListinfo.to_pay = 0;
            MenuListinfo.coupon_code = string.Empty;

            return MenuListinfo;
        }
    }


    //---------------------get cart listing------------

    public class CartMenuInfo
    {
        /// <summary>
        /// GetCartMenuListObject parses this id with int.Parse, so every cart row must hold a whole
        /// number here.
        /// </summary>
        public string cart_detail_id { get; set; }
        public string menu_summary_id { get; set; }
        public string menu_name { get; set; }
        public float mass_value { get; set; }
        public string mass_unit { get; set; }
        public bool is_booked { get; set; }
        public int qty { get; set; }
        public string menu_description { get; set; }
        public string category_name { get; set; }
        public string background_color { get; set; }
        public double unit_cost { get; set; }


        public double menu_mrp_cost { get; set; }
        public double menu_mrp_cost_after_discount { get; set; }
        public double menu_final_cost { get; set; }
        public double menu_subscription_cost { get; set; }
        /// <summary>
        /// Quantity times the membership price, for example 3 × 40 = 120. The cart's item_total is
        /// the sum of these values.
        /// </summary>
        public double menu_final_cost_subscription { get; set; }


        public string menu_discount { get; set; }
        public double max_discount_amount { get; set; }
        public int minimum_order_value { get; set; }
        public string has_addon { get; set; }
        public string best_seller { get; set; }
        public string fav_menu { get; set; }
        public bool is_login { get; set; }
        public bool avail_status { get; set; } = true; //indicator for yes/no for menu availability
        public string menu_section_name { get; set; }
        public string menu_section_image { get; set; }
        public List<MenuMedia_Info> menu_media_info { get; set; }
        public CartMenuInfo()
        {
            menu_media_info = new List<MenuMedia_Info>();
        }

    }


    /// <summary>
    /// Cart response with two sets of prices. The plain fields use membership prices plus packing,
    /// taxes and delivery. The _directpay fields use the discounted MRP prices plus delivery only.
    /// </summary>
    public class CartMenuListInfo
    {
        public string cart_id { get; set; }
        public string delivery_date { get; set; }
        public int delivery_slot_id { get; set; }
        public int delivery_center_id { get; set; }
        public string delivery_center_name { get; set; }
        public int cart_cnt { get; set; }
        public string order_type { get; set; }
        public string delivery_address_id { get; set; }
        public string delivery_address_tag { get; set; }
        public string delivery_address { get; set; }
        public string kerbside_pickup_time { get; set; }
        public double item_total { get; set; }
        /// <summary>
        /// Sum of mrp_after_discount × qty over the cart rows, rounded to two decimals.
        /// </summary>
        public double item_total_directpay { get; set; }
        public double packing_charges { get; set; }
        public double cgst { get; set; }
        public double sgst { get; set; }
        public double cgst_directpay { get; set; }
        public double sgst_directpay { get; set; }
        public double delivery_fee { get; set; }
        public double to_pay { get; set; }
        public double to_pay_directpay { get; set; }
        public string coupon_code { get; set; }
        public double coupon_code_discount { get; set; }
        public double coupon_code_discount_directpay { get; set; }
        public string total_save_amount_text { get; set; }
        public List<CartMenuInfo> menu_info { get; set; }
        public CartMenuListInfo()
        {
            menu_info = new List<CartMenuInfo>();
        }
        /// <summary>
        /// Builds the cart from the cart rows in dt, tax and charge rows in dtTaxCharges, at most
        /// one coupon row in dtCoupon, future order totals in dtTotal and media rows in
        /// dtMenuMedia. The cart rows are grouped by delivery date, slot and price. The
        /// single-value cart fields come from the last group and the last row scanned. Item totals
        /// add up across all groups, and then taxes, charges and the coupon are applied to those
        /// totals to get both payable amounts.
        /// </summary>
        internal CartMenuListInfo GetCartMenuListObject(DataTable dt,DataTable dtTaxCharges,DataTable dtCoupon, DataTable dtTotal, DataTable dtMenuMedia)
        {
            ArrayList arrDelDates = new ArrayList();
            int cartCnt = 0;
            string cartId = string.Empty;
            string delDate = string.Empty;
            int deliverySlotId = 0;
            double deliverySlotPrice = 0;
            int deliveryCenterId = 0;
            string deliveryCenterName = string.Empty;
            // Three running totals over the matched rows: the MRP-after-discount price × qty
            // (direct pay), menu_cost × qty (used for the direct-pay taxes), and membership price
            // × qty (used for item_total, the taxes and to_pay).
            double _m_item_total_directpay = 0, m_item_total_subscription = 0,m_total_already_paid = 0;
            double future_cart_total = 0, future_cart_total_directpay = 0;
            double total_save_amount = 0, total_save_amount_directpay = 0;
            bool isRegularOrder = true;
            string order_type = string.Empty,delivery_address_id=string.Empty,delivery_address_tag = string.Empty, delivery_address = string.Empty;
            CartMenuListInfo MenuListinfo = new CartMenuListInfo();
            CartMenuInfo menuinfo = new CartMenuInfo();
            DataView view = new DataView(dt);
            // Each distinct combination of date, cart, slot and slot price is one group. cartId,
            // delDate, deliverySlotId and deliverySlotPrice are overwritten for each group, so the
            // response keeps the values of the last group.
            foreach (DataRow row in view.ToTable(true, "delivery_date","cart_id", "delivery_slot_id", "slot_dellivery_price").Rows)
            {
                cartId = row["cart_id"].ToString();
                DateTime mDate = DateTime.Parse(row["delivery_date"].ToString());
                delDate = mDate.ToShortDateString();
                deliverySlotId = int.Parse(row["delivery_slot_id"].ToString());
                deliverySlotPrice = double.Parse(row["slot_dellivery_price"].ToString());
                // The count is reset for each group, so cart_cnt ends up counting only the
                // non-zero items of the last group.
                cartCnt = 0;
                foreach (DataRow row1 in dt.Rows)
                {

                    // cartId was just set from the group row, so this branch runs only when the
                    // group's cart_id is empty and the scanned row has one. Otherwise the delivery
                    // centre stays 0 and empty.
                    if (cartId == string.Empty && !string.IsNullOrEmpty(row1["cart_id"].ToString()))
                    {
                        deliveryCenterId = int.Parse(row1["ds_id"].ToString());
                        deliveryCenterName = row1["ds_name"].ToString();
                    }

                    // Once any row has order_type "0", every row after it clears order_type and
                    // delivery_address_id, so the response returns them empty.
                    if (row1["order_type"].ToString() == "0")
                    {
                        isRegularOrder = false;
                    }
                    // These values are taken from every row scanned, so the response keeps those
                    // of the last row in dt.
                    order_type = row1["order_type"].ToString();
                    delivery_address_id = string.Empty;
                    // Checks whether the order_type text contains the name of the OrderType
                    // member. The check is case-sensitive.
                    if (row1["order_type"].ToString().Contains(OrderType.delivery.ToString()))
                    {
                        //adding delivery id
                        delivery_address_id = row1["delivery_address_id"].ToString();
                        delivery_address_tag = row1["address_tag_name"].ToString();
                        // Address parts are joined with single spaces. Empty parts leave doubled
                        // spaces, and DBNull parts become empty text.
                        delivery_address = row1["address_line_1"].ToString() + " " + row1["address_line_2"].ToString() + " " + row1["city"].ToString() + " " + row1["pin_code"].ToString();
                    }
                    else if (row1["order_type"].ToString().Contains(OrderType.pickup.ToString()))
                    {
                        row1["kerbside_pickup_time"].ToString();
                    }
                    if (isRegularOrder == false)
                    {
                        order_type = string.Empty;
                        delivery_address_id = string.Empty;
                    }
                    // Rows are matched to a group only by the raw delivery_date text. If one date
                    // appears with two slots or cart ids, its rows are matched, listed and added
                    // to the totals once for each of those groups.
                    if (row["delivery_date"].ToString() == row1["delivery_date"].ToString())
                    {
                        menuinfo = new CartMenuInfo();

                        menuinfo.mass_value = float.Parse(row1["mass_value"].ToString());
                        menuinfo.mass_unit = row1["mass_unit"].ToString();

                        menuinfo.menu_section_name = row1["section_name"].ToString();
                        menuinfo.menu_section_image = row1["menu_section_img"].ToString();
                        menuinfo.cart_detail_id = row1["cart_detail_id"].ToString();
                        menuinfo.menu_summary_id = row1["menu_summary_id"].ToString();
                        menuinfo.menu_name = row1["menu_name"].ToString();
                        // Only the exact text "1" marks an item as booked here. Other values leave
                        // the default false.
                        if (row1["is_booked"].ToString() == "1")
                        {
                            menuinfo.is_booked = true;
                        }
                        menuinfo.menu_description = row1["menu_description"].ToString();
                        menuinfo.category_name = row1["category_name"].ToString();
                        menuinfo.background_color = row1["background_color"].ToString();

                        menuinfo.menu_discount = row1["discount_value"].ToString() + row1["discount_unit"].ToString();
                        menuinfo.max_discount_amount = double.Parse(row1["max_discount_amount"].ToString());
                        menuinfo.minimum_order_value = int.Parse(row1["minimum_order_value"].ToString());
                        menuinfo.qty = int.Parse(row1["qty"].ToString());

                        menuinfo.menu_mrp_cost = double.Parse(row1["mrp_cost"].ToString());
                        menuinfo.menu_mrp_cost_after_discount = double.Parse(row1["mrp_after_discount"].ToString());


                        menuinfo.unit_cost = double.Parse(row1["menu_cost"].ToString());
                        menuinfo.menu_subscription_cost = double.Parse(row1["menu_cost_membership"].ToString());

                        // Uses the MRP-after-discount price, so for example 3 × 45.5 = 136.5.
                        // int.Parse throws if cart_detail_id is empty.
                        menuinfo.menu_final_cost = getFinalCost(menuinfo.qty, menuinfo.menu_mrp_cost_after_discount, int.Parse(menuinfo.cart_detail_id));

                        menuinfo.menu_final_cost_subscription = menuinfo.qty * menuinfo.menu_subscription_cost;
                        int.Parse(row1["cart_total_qty"].ToString());
                       
                        // Direct-pay subtotal: discounted MRP × qty, added up across all matched
                        // rows.
                        _m_item_total_directpay = _m_item_total_directpay + (menuinfo.menu_mrp_cost_after_discount * menuinfo.qty);

                        // menu_cost × qty. The direct-pay cgst and sgst below are worked out from
                        // this sum.
                        m_item_total_subscription = m_item_total_subscription + (menuinfo.unit_cost * menuinfo.qty);
                        // Membership subtotal. It becomes item_total and is the base for the main
                        // taxes and to_pay.
                        m_total_already_paid = m_total_already_paid + menuinfo.menu_final_cost_subscription;
                        menuinfo.best_seller = "no";
                        menuinfo.fav_menu = row1["fav_menu"].ToString();

                        foreach (DataRow row2 in dtMenuMedia.Select("menu_id =" + row1["mid"].ToString()))
                        {
                            MenuMedia_Info mm_info = new MenuMedia_Info();
                            mm_info.menu_image = row2["media_url"].ToString();
                            mm_info.media_type = "image";
                            menuinfo.menu_media_info.Add(mm_info);
                        }

                        if (row1["is_booked"].ToString() == "1" && !arrDelDates.Contains(row1["delivery_date"].ToString()))
                        {
                            arrDelDates.Add(row1["delivery_date"].ToString());
                        }
                        // Items with qty 0 are left out of the list and the count. They add
                        // nothing to the totals anyway, because each term above is multiplied by
                        // qty.
                        if (menuinfo.qty > 0)
                        {
                            MenuListinfo.menu_info.Add(menuinfo);
                            cartCnt = cartCnt + 1; //checkig any cart of that same delivery date
                        }
                    }
                }
            }
            MenuListinfo.cart_id = cartId;
            MenuListinfo.delivery_date = delDate;
            MenuListinfo.delivery_slot_id = deliverySlotId;
            MenuListinfo.cart_cnt = cartCnt;
            MenuListinfo.order_type = order_type;
            MenuListinfo.delivery_address_id = delivery_address_id;
            MenuListinfo.delivery_address_tag = delivery_address_tag;
            MenuListinfo.delivery_address = delivery_address;

            MenuListinfo.delivery_center_id = deliveryCenterId;
            MenuListinfo.delivery_center_name = deliveryCenterName;
            // MidpointRounding.ToEven sends exact halves to the even digit, for example 0.125
            // becomes 0.12 and 0.135 rounds as its nearest double value.
            MenuListinfo.item_total =Math.Round( m_total_already_paid,2,MidpointRounding.ToEven);
            MenuListinfo.item_total_directpay = Math.Round(_m_item_total_directpay,2, MidpointRounding.ToEven);
            // Only the first row of dtTotal is read. An empty table leaves both future totals at
            // zero.
            if(dtTotal.Rows.Count>0)
            {
                double.Parse(dtTotal.Rows[0]["already_paid"].ToString());
                future_cart_total = double.Parse(dtTotal.Rows[0]["all_future_cart_order_tot"].ToString());
                future_cart_total_directpay = double.Parse(dtTotal.Rows[0]["all_future_cart_order_directpay_tot"].ToString());

            }
            
            // When the tax table is empty, packing, taxes and the delivery fee all stay zero,
            // because the delivery fee is also set inside this block.
            if (dtTaxCharges.Rows.Count > 0)
            {
                // The pattern is a DataTable filter LIKE match on the tax name. If several rows
                // match, only the first is used, and its charge_value is a flat amount, not a
                // percentage.
                DataRow[] result = dtTaxCharges.Select("tax_name Like '%packaging%'");
                if(result.Length>0)
                {
                    MenuListinfo.packing_charges = double.Parse(result[0]["charge_value"].ToString());
                    MenuListinfo.packing_charges = Math.Round( MenuListinfo.packing_charges,2,MidpointRounding.ToEven);
                    total_save_amount = MenuListinfo.packing_charges;
                    total_save_amount_directpay = MenuListinfo.packing_charges;
                }
                result = dtTaxCharges.Select("tax_name Like '%cgst%'");
                if (result.Length > 0)
                {                   
                    // charge_value is read as a percentage of the membership subtotal. For
                    // example, 2.5 on 400 gives 10.00.
                    MenuListinfo.cgst = Math.Round((((double.Parse(result[0]["charge_value"].ToString())) * m_total_already_paid) / 100),2, MidpointRounding.ToEven);

                    // The direct-pay tax uses the menu_cost subtotal at the same rate, for example
                    // 2.5 % of 360 gives 9.00.
                    MenuListinfo.cgst_directpay = Math.Round((((double.Parse(result[0]["charge_value"].ToString())) * m_item_total_subscription) / 100),2, MidpointRounding.ToEven);

                    total_save_amount = total_save_amount + Math.Round(((double.Parse(result[0]["charge_value"].ToString())) * future_cart_total) / 100, 2, MidpointRounding.ToEven);
                    total_save_amount_directpay = total_save_amount_directpay + Math.Round(((double.Parse(result[0]["charge_value"].ToString())) * future_cart_total_directpay) / 100, 2, MidpointRounding.ToEven);
                }
                result = dtTaxCharges.Select("tax_name Like '%sgst%'");
                if (result.Length > 0)
                { 
                    // Worked out in the same way as cgst, using the first tax row whose name
                    // contains "sgst".
                    MenuListinfo.sgst = Math.Round((((double.Parse(result[0]["charge_value"].ToString())) * m_total_already_paid) / 100), 2, MidpointRounding.ToEven);

                    MenuListinfo.sgst_directpay = Math.Round((((double.Parse(result[0]["charge_value"].ToString())) * m_item_total_subscription) / 100), 2, MidpointRounding.ToEven);

                    total_save_amount = total_save_amount + Math.Round(((double.Parse(result[0]["charge_value"].ToString())) * future_cart_total) / 100, 2, MidpointRounding.ToEven);
                    total_save_amount_directpay = total_save_amount_directpay + Math.Round(((double.Parse(result[0]["charge_value"].ToString())) * future_cart_total_directpay) / 100, 2, MidpointRounding.ToEven);
                }
                // The delivery fee is the slot price of the last group, rounded to two decimals.
                MenuListinfo.delivery_fee = Math.Round(deliverySlotPrice, 2, MidpointRounding.ToEven);
            }
            // Only the first coupon row is used. With no coupon row, the code and both discounts
            // are cleared.
            if (dtCoupon.Rows.Count > 0)
            {
                MenuListinfo.coupon_code_discount = double.Parse(dtCoupon.Rows[0]["promo_discount_amount"].ToString());
                MenuListinfo.coupon_code_discount = Math.Round(MenuListinfo.coupon_code_discount,2,MidpointRounding.ToEven);

                MenuListinfo.coupon_code_discount_directpay = Math.Round (double.Parse(dtCoupon.Rows[0]["promo_discount_amount_directpay"].ToString()),2,MidpointRounding.ToEven);
                MenuListinfo.coupon_code = dtCoupon.Rows[0]["promo_code"].ToString();
               
            }
            else
            {
                MenuListinfo.coupon_code = string.Empty;
                MenuListinfo.coupon_code_discount = 0;
                MenuListinfo.coupon_code_discount_directpay =0;
            }
            // For example: subtotal 400 + packing 20 + cgst 10 + sgst 10 + delivery 30 gives 470.
            // It is rounded only at the end, after the coupon.
            MenuListinfo.to_pay = m_total_already_paid + MenuListinfo.packing_charges + MenuListinfo.cgst + MenuListinfo.sgst+MenuListinfo.delivery_fee;
            // The direct-pay total adds only the delivery fee to the discounted MRP subtotal. No
            // packing or tax is added.
            MenuListinfo.to_pay_directpay = _m_item_total_directpay + MenuListinfo.delivery_fee;

           
            // A discount is taken off only when it is above zero. With the numbers above, a coupon
            // of 50 turns 470 into 420.
            if (MenuListinfo.coupon_code_discount>0)
            {
                MenuListinfo.to_pay = MenuListinfo.to_pay - MenuListinfo.coupon_code_discount;
            }
            if (MenuListinfo.coupon_code_discount_directpay > 0)
            {
                MenuListinfo.to_pay_directpay = MenuListinfo.to_pay_directpay - MenuListinfo.coupon_code_discount_directpay;
            }
            // The final rounding catches any fractions left over from the unrounded membership
            // subtotal.
            MenuListinfo.to_pay = Math.Round(MenuListinfo.to_pay, 2, MidpointRounding.ToEven);
            MenuListinfo.to_pay_directpay = Math.Round(MenuListinfo.to_pay_directpay, 2, MidpointRounding.ToEven);
            return MenuListinfo;
        }

        /// <summary>
        /// Returns quantity times unit price. The cart detail id plays no part in the result.
        /// </summary>
        private double  getFinalCost(int qty, double m_Final_unit_cost, int cartDetailid)
        {
            return qty * m_Final_unit_cost;
        }


    }

}
