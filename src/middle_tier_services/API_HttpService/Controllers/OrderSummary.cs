/*
 * Turns database result tables into JSON-ready objects for subscription carts, subscriptions,
 * order histories and single-order details. Each list class has an internal builder that creates a
 * fresh instance, walks the DataRows, parses column text into typed fields and returns the new
 * instance, leaving the one it was called on untouched. Order summaries group item rows by
 * customer_order_id and recompute a total from line costs, tax rows and the promo discount. The
 * order-detail builder combines item, tax and header tables but copies to_pay from the header
 * instead of deriving it. A missing required column or unparsable number throws and aborts the
 * whole result.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace RalvoRa.Controllers
{
    /// <summary>
    /// One cart line per database row, filled by SubscriptionCartMenuListInfo;
    /// customer_subscription_cart_id comes from the csi_id column.
    /// </summary>
    public class SubscriptionCartInfo
    {
        public int customer_subscription_cart_id { get; set; }
        public int customer_id { get; set; }
        public int delivery_address_id { get; set; }
        public string address_tag_name { get; set; }
        public int menu_summary_id { get; set; }
        public int qty { get; set; }
        public int subscription_pattern_id { get; set; }
        public string pattern_value { get; set; }
        public bool is_active { get; set; }
        public bool is_paused { get; set; }

        public double menu_cost { get; set; }
        public string menu_name { get; set; }
        public string menu_media_url { get; set; }
    }

    public class SubscriptionCartMenuListInfo
    {
        public List<SubscriptionCartInfo> subscription_info { get; set; }

        /// <summary>
        /// An empty starting list means a table with no rows serializes as an empty array rather
        /// than null.
        /// </summary>
        public SubscriptionCartMenuListInfo()
        {
            this.subscription_info = new List<SubscriptionCartInfo>();
        }

        /// <summary>
        /// Can be called on any instance and always returns a new one. A null dt throws, and an
        /// empty table gives an empty list.
        /// </summary>
        internal SubscriptionCartMenuListInfo GetSubscriptionCartMenuListObject(DataTable dt)
        {
            SubscriptionCartMenuListInfo pci = new SubscriptionCartMenuListInfo();

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    SubscriptionCartInfo object_CustomerPurchaseInfo = new SubscriptionCartInfo();

                    // Numeric columns go through ToString and then Int32.Parse. A DBNull (empty
                    // text) or a value such as "2.0" throws FormatException and aborts the whole
                    // list.
                    object_CustomerPurchaseInfo.customer_subscription_cart_id = Int32.Parse(dr["csi_id"].ToString());
                    object_CustomerPurchaseInfo.customer_id = Int32.Parse(dr["customer_id"].ToString());
                    object_CustomerPurchaseInfo.delivery_address_id = Int32.Parse(dr["delivery_address_id"].ToString());
                    object_CustomerPurchaseInfo.address_tag_name = dr["address_tag_name"].ToString();
                    
                    object_CustomerPurchaseInfo.menu_summary_id = Int32.Parse(dr["menu_summary_id"].ToString());
                    object_CustomerPurchaseInfo.menu_name = dr["menu_name"].ToString();
                    // double.Parse follows the server's current culture, so whether a comma or a
                    // point is the decimal separator depends on server settings.
                    object_CustomerPurchaseInfo.menu_cost = double.Parse(dr["menu_cost"].ToString());
                    object_CustomerPurchaseInfo.qty = Int32.Parse(dr["qty"].ToString());
                    object_CustomerPurchaseInfo.menu_media_url = dr["media_url"].ToString();
                    object_CustomerPurchaseInfo.subscription_pattern_id = Int32.Parse(dr["subscription_pattern_id"].ToString());
                    // The pattern text is normalized by getPatternDays before it is stored.
                    object_CustomerPurchaseInfo.pattern_value = this.getPatternDays(dr["pattern_value"].ToString());
                    // Both flags start false. Only the exact text "1" sets them, so any other
                    // value, including "True", leaves them false.
                    if(dr["is_active"].ToString() == "1")
                        object_CustomerPurchaseInfo.is_active = true;
                    if (dr["is_paused"].ToString() == "1")
                        object_CustomerPurchaseInfo.is_paused = true;

                    pci.subscription_info.Add(object_CustomerPurchaseInfo);
                }
            }
            return pci;
        }

        /// <summary>
        /// Drops empty entries between commas and rejoins the rest: "1,,3," becomes "1,3". Spaces
        /// are kept, and empty input gives empty output.
        /// </summary>
        string getPatternDays(string patternValue)
        {
            string[] days = patternValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            return String.Join(",", days);
        }
    }

    /// <summary>
    /// Same fields as SubscriptionCartInfo, except that the row id lands in subscription_menu_id.
    /// </summary>
    public class SubscriptionInfo
    {
        public int subscription_menu_id { get; set; }
        public int customer_id { get; set; }
        public int delivery_address_id { get; set; }
        public string address_tag_name { get; set; }
        public int menu_summary_id { get; set; }
        public int qty { get; set; }
        public int subscription_pattern_id { get; set; }
        public string pattern_value { get; set; }
        public bool is_active { get; set; }
        public bool is_paused { get; set; }


        public double menu_cost { get; set; }
        public string menu_name { get; set; }
        public string menu_media_url { get; set; }
    }

    public class SubscriptionMenuListInfo
    {
        public List<SubscriptionInfo> subscription_info { get; set; }

        public SubscriptionMenuListInfo()
        {
            this.subscription_info = new List<SubscriptionInfo>();
        }

        /// <summary>
        /// Maps the same columns as the cart builder, but fills SubscriptionInfo objects and
        /// returns a new SubscriptionMenuListInfo.
        /// </summary>
        internal SubscriptionMenuListInfo GetSubscriptionCartMenuListObject(DataTable dt)
        {
            SubscriptionMenuListInfo pci = new SubscriptionMenuListInfo();

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    SubscriptionInfo object_CustomerPurchaseInfo = new SubscriptionInfo();
                    
                    // Here csi_id maps to subscription_menu_id rather than to a cart id.
                    object_CustomerPurchaseInfo.subscription_menu_id = Int32.Parse(dr["csi_id"].ToString());
                    object_CustomerPurchaseInfo.customer_id = Int32.Parse(dr["customer_id"].ToString());
                    object_CustomerPurchaseInfo.delivery_address_id = Int32.Parse(dr["delivery_address_id"].ToString());
                    object_CustomerPurchaseInfo.address_tag_name = dr["address_tag_name"].ToString();

                    object_CustomerPurchaseInfo.menu_summary_id = Int32.Parse(dr["menu_summary_id"].ToString());
                    object_CustomerPurchaseInfo.menu_name = dr["menu_name"].ToString();
                    object_CustomerPurchaseInfo.menu_cost = double.Parse(dr["menu_cost"].ToString());
                    object_CustomerPurchaseInfo.qty = Int32.Parse(dr["qty"].ToString());
                    object_CustomerPurchaseInfo.menu_media_url = dr["media_url"].ToString();
                    object_CustomerPurchaseInfo.subscription_pattern_id = Int32.Parse(dr["subscription_pattern_id"].ToString());
                    object_CustomerPurchaseInfo.pattern_value = this.getPatternDays(dr["pattern_value"].ToString());
                    if (dr["is_active"].ToString() == "1")
                        object_CustomerPurchaseInfo.is_active = true;
                    if (dr["is_paused"].ToString() == "1")
                        object_CustomerPurchaseInfo.is_paused = true;

                    pci.subscription_info.Add(object_CustomerPurchaseInfo);
                }
            }
            return pci;
        }

        /// <summary>
        /// Same normalization as the cart class: empty comma-separated entries are removed, so
        /// ",2,,5" becomes "2,5".
        /// </summary>
        string getPatternDays(string patternValue)
        {
            string[] days = patternValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            return String.Join(",", days);
        }
    }


    /// <summary>
    /// One history entry per order. order_amount is computed by OrderSummaryList, not read from a
    /// column.
    /// </summary>
    public class OrderSummaryInfo
    {        
        public string order_id { get; set; }
        public string order_mt_locality { get; set; }
        public string order_mt_locality_img { get; set; }
        public string order_date { get; set; }
        public string order_summary { get; set; }
        public string status { get; set; }
        public Double order_amount { get; set; }
        public string feedback_status { get; set; }
    }

    public class OrderSummaryList
    {
        public List<OrderSummaryInfo> order_summary_list { get; set; }

        public OrderSummaryList()
        {
            this.order_summary_list = new List<OrderSummaryInfo>();
        }

        /// <summary>
        /// dt holds one row per ordered item, with customer_order_id repeating across rows.
        /// dtTaxCharges and dtFeedbackInfo are filtered by the same id. Each order's figures are
        /// built from its own rows only.
        /// </summary>
        internal OrderSummaryList GetOrderSummaryListObject(DataTable dt, DataTable dtTaxCharges, DataTable dtFeedbackInfo)
        {
            OrderSummaryList osl = new OrderSummaryList();



            DataView dv = new DataView(dt);
            // A distinct ToTable keeps one row per customer_order_id, so an order with three item
            // rows produces a single summary.
            var dtOrders = dv.ToTable(true, new string[] { "customer_order_id" });

            foreach (DataRow dr in dtOrders.Rows)
            {
                string order_date = string.Empty;
                string order_menu = string.Empty;
                string order_status = string.Empty;

                double final_cost = 0;
                double packing_charge = 0;
                double cgstper = 0;
                double sgstper = 0;
                double delivery_charge = 0;
                double promo_discount = 0;

                OrderSummaryInfo oms_locatity_info = new OrderSummaryInfo();
                oms_locatity_info.order_id = dr["customer_order_id"].ToString();


                DataRow[] foundRows;
                // The id is placed unquoted in the filter expression, which expects
                // customer_order_id to be numeric. All three tables are filtered again for each
                // distinct order.
                foundRows = dt.Select("customer_order_id =" + oms_locatity_info.order_id);

                DataRow[] foundRowsTaxInfo;
                foundRowsTaxInfo = dtTaxCharges.Select("customer_order_id =" + oms_locatity_info.order_id);


                DataRow[] foundRowsFeedbackInfo;
                foundRowsFeedbackInfo = dtFeedbackInfo.Select("customer_order_id =" + oms_locatity_info.order_id);

                if (foundRows.Length > 0)
                {
                    // The first matching item row supplies the kitchen name and image shown for
                    // the whole order.
                    if (string.IsNullOrEmpty(oms_locatity_info.order_mt_locality))
                    {
                        oms_locatity_info.order_mt_locality = foundRows[0]["kitchen_name"].ToString();
                        oms_locatity_info.order_mt_locality_img = foundRows[0]["kitchen_img_pth"].ToString();
                    }
                }

                // Feedback status comes from the first feedback row for the order; if there is
                // none it stays null.
                if (foundRowsFeedbackInfo.Length > 0)
                {
                    if (string.IsNullOrEmpty(oms_locatity_info.feedback_status))
                    {
                        oms_locatity_info.feedback_status = foundRowsFeedbackInfo[0]["feedback_status"].ToString();
                    }
                }

                foreach (DataRow item in foundRows)
                {
                    // Each item appends its menu_qty text plus ", ", so two items give "<first>,
                    // <second>, " with a trailing separator.
                    order_menu += item["menu_qty"].ToString() + ", ";
                    if (string.IsNullOrEmpty(order_date))
                    {
                        // Only the first row's order_date is used, formatted as a long date plus a
                        // short time in the server culture.
                        order_date = DateTime.Parse(item["order_date"].ToString()).ToLongDateString() + " - " + DateTime.Parse(item["order_date"].ToString()).ToShortTimeString();
                    }

                        // The promo discount is read from the first row with a non-empty
                        // promo_code. If that row's amount is 0, a later promo row can still set
                        // it.
                        if (!string.IsNullOrEmpty(item["promo_code"].ToString()) && promo_discount == 0)
                    {
                        promo_discount = Double.Parse(item["promo_discount_amount"].ToString());
                    }
                    // Adds unit final_cost times qty to the subtotal before any charges; for
                    // example, 50 × 2 adds 100.
                    final_cost += Double.Parse(item["final_cost"].ToString()) * Double.Parse(item["qty"].ToString());

                    if (string.IsNullOrEmpty(order_status))
                    {
                        // Status comes from the first row: is_delivered "1" means delivered, and
                        // anything else means order booked.
                        order_status = item["is_delivered"].ToString() == "1" ? "delivered" : "order booked";
                    }
                }

                
                // Tax names are matched by substring, ignoring case, in the order packaging, cgst,
                // sgst, delivery. A later row of the same kind overwrites the earlier value.
                foreach (DataRow item in foundRowsTaxInfo)
                {
                    if (item["tax_name"].ToString().ToLower().Contains("packaging"))
                        packing_charge = Double.Parse(item["charge_value"].ToString());
                    else if (item["tax_name"].ToString().ToLower().Contains("cgst"))
                        cgstper = Double.Parse(item["charge_value"].ToString());
                    else if (item["tax_name"].ToString().ToLower().Contains("sgst"))
                        sgstper = Double.Parse(item["charge_value"].ToString());
                    else if (item["tax_name"].ToString().ToLower().Contains("delivery"))
                        delivery_charge = Double.Parse(item["charge_value"].ToString());
                }

                // cgst and sgst are percentages of the item subtotal, while packing and delivery
                // are flat amounts. Example: subtotal 200, packing 10, cgst 2.5, sgst 2.5 and
                // delivery 20 give 200 + 10 + 5 + 5 + 20 = 240.
                final_cost = final_cost + packing_charge + cgstper * final_cost / 100 + sgstper * final_cost / 100 + delivery_charge;

                oms_locatity_info.order_date = order_date;
                oms_locatity_info.order_summary = order_menu;
                oms_locatity_info.status = order_status;
                // The promo discount comes off last, after tax. Continuing the example, a discount
                // of 40 leaves 200. There is no lower bound, so a discount larger than the total
                // gives a negative amount.
                oms_locatity_info.order_amount = final_cost - promo_discount;

                osl.order_summary_list.Add(oms_locatity_info);
            }

            return osl;
        }
    }


    /// <summary>
    /// One item line in the order detail, with menu_final_cost as the rounded unit price.
    /// </summary>
    public class OrderMenuInfo
    {        
        public string menu_summary_id { get; set; }        
        public string menu_name { get; set; }        
        public string mass_value { get; set; }        
        public string mass_unit { get; set; }        
        public string menu_image { get; set; }        
        public int qty { get; set; }        
        public Double menu_final_cost { get; set; }
    }

    /// <summary>
    /// Full detail of a single order: item lines, charge breakdown, delivery and payment data, all
    /// filled by GetOrderMenuListObject.
    /// </summary>
    public class OrderMenuListInfo
    {        
        public string order_id { get; set; }        
        public string delivered_from { get; set; }        
        public string order_type { get; set; }        
        public string address_tag { get; set; }        
        public string delivery_address { get; set; }        
        public string city_pincode { get; set; }        
        public string kerbside_pickup_time { get; set; }        
        public string delivered_by { get; set; }        
        public string delivered_time { get; set; }        
        public string payment_mode { get; set; }        
        public string payment_id { get; set; }        
        public Double item_total { get; set; }        
        public Double packing_charges { get; set; }        
        public Double cgst { get; set; }        
        public Double sgst { get; set; }        
        public Double delivery_fee { get; set; }        
        public Double to_pay { get; set; }        
        public string coupon_code { get; set; }        
        public Double coupon_code_discount { get; set; }        
        public string order_date { get; set; }        
        public string phone_no { get; set; }        
        public string status { get; set; }        
        public bool is_directpay{ get; set; }        
        public Double total_saved_amount { get; set; }        
        public List<OrderMenuInfo> menu_info { get; set; }

        public OrderMenuListInfo()
        {
            this.menu_info = new List<OrderMenuInfo>();
        }

        /// <summary>
        /// dtItemInfo has one row per menu item and dtTaxCharges holds named charge rows.
        /// dtOrderInfo must have at least one row: only its first row is read, and an empty table
        /// throws IndexOutOfRangeException.
        /// </summary>
        internal OrderMenuListInfo GetOrderMenuListObject(DataTable dtItemInfo, DataTable dtTaxCharges, DataTable dtOrderInfo)
        {
            string currency = string.Empty;
            Double dblMenuTotal = 0;
           

            OrderMenuListInfo om_info = new OrderMenuListInfo();
            OrderMenuInfo mi = new OrderMenuInfo();

            foreach(DataRow dr in dtItemInfo.Rows)
            {
                mi = new OrderMenuInfo();
                mi.menu_summary_id = dr["msid"].ToString();
                mi.menu_name = dr["menu_name"].ToString();
                mi.mass_value = dr["mass_value"].ToString();
                mi.mass_unit = dr["mass_unit"].ToString();
                mi.menu_image = dr["menu_image"].ToString();
                // is_direct_pay "0" uses final_cost. Any other value uses final_cost_directpay and
                // marks the whole order as direct pay, so one such item is enough. Rounding is
                // to-even at two places, so 2.125 becomes 2.12.
                if (dr["is_direct_pay"].ToString() == "0")
                    mi.menu_final_cost = Math.Round(Double.Parse(dr["final_cost"].ToString()), 2, MidpointRounding.ToEven);
                else
                {
                    om_info.is_directpay = true;
                    mi.menu_final_cost = Math.Round(Double.Parse(dr["final_cost_directpay"].ToString()), 2, MidpointRounding.ToEven);
                }
                mi.qty = Int32.Parse(dr["qty"].ToString());

                // The subtotal is the rounded unit price times qty, so cgst and sgst below are
                // taken as percentages of this rounded sum.
                dblMenuTotal = dblMenuTotal + (mi.menu_final_cost * mi.qty);

                om_info.menu_info.Add(mi);

            }

            om_info.item_total = dblMenuTotal;

            // Each charge takes the first row whose tax_name matches the LIKE pattern. DataTable
            // string comparison ignores case by default, so "CGST" also matches.
            if (dtTaxCharges.Rows.Count > 0)
            {
                DataRow[] foundRowsTaxInfo;
                foundRowsTaxInfo = dtTaxCharges.Select("tax_name Like '%packaging%'");

                if (foundRowsTaxInfo.Length > 0)
                {
                    // The packing charge is a flat amount, kept as rounded.
                    om_info.packing_charges = Math.Round(Double.Parse(foundRowsTaxInfo[0]["charge_value"].ToString()), 2, MidpointRounding.ToEven);
                }

                foundRowsTaxInfo = dtTaxCharges.Select("tax_name Like '%cgst%'");

                if (foundRowsTaxInfo.Length > 0)
                {
                    // The stored value is a percentage. It is rounded first and then applied to
                    // the subtotal, and the resulting amount is not rounded again. Example: 2.5 on
                    // 300 gives 7.5.
                    om_info.cgst = Math.Round(Double.Parse(foundRowsTaxInfo[0]["charge_value"].ToString()), 2, MidpointRounding.ToEven);
                    om_info.cgst = (om_info.cgst * dblMenuTotal) / 100;
                }

                foundRowsTaxInfo = dtTaxCharges.Select("tax_name Like '%sgst%'");

                if (foundRowsTaxInfo.Length > 0)
                {
                    om_info.sgst = Math.Round(Double.Parse(foundRowsTaxInfo[0]["charge_value"].ToString()), 2, MidpointRounding.ToEven);
                    om_info.sgst = (om_info.sgst*dblMenuTotal)/100;
                }

                foundRowsTaxInfo = dtTaxCharges.Select("tax_name Like '%delivery%'");

                if (foundRowsTaxInfo.Length > 0)
                {
                    // The delivery fee is a flat amount, not a percentage.
                    om_info.delivery_fee = Math.Round(Double.Parse(foundRowsTaxInfo[0]["charge_value"].ToString()), 2, MidpointRounding.ToEven);
                }
            }

            // Header fields all come from the first row of dtOrderInfo. A missing required column
            // throws ArgumentException.
            om_info.total_saved_amount = Double.Parse(dtOrderInfo.Rows[0]["total_save_amount"].ToString());
            om_info.order_id = dtOrderInfo.Rows[0]["customer_order_id"].ToString();
            om_info.order_type= dtOrderInfo.Rows[0]["order_type"].ToString();
            om_info.address_tag = dtOrderInfo.Rows[0]["address_tag_name"].ToString();
            om_info.delivery_address = dtOrderInfo.Rows[0]["address_line_1"].ToString() + " " + dtOrderInfo.Rows[0]["address_line_2"].ToString();
            om_info.city_pincode = dtOrderInfo.Rows[0]["city"].ToString() + " - " + dtOrderInfo.Rows[0]["pin_code"].ToString();
            om_info.delivered_by = dtOrderInfo.Rows[0]["delivered_by"].ToString();

            // Text containing 0001 is treated as the unset minimum DateTime, and delivered_time
            // stays null. The check runs on the formatted string.
            if (!dtOrderInfo.Rows[0]["delivered_time"].ToString().Contains("0001"))
            {
                om_info.delivered_time = dtOrderInfo.Rows[0]["delivered_time"].ToString();
            }

            // status and phone_1 are optional columns and are set only when the query returns
            // them.
            if (dtOrderInfo.Rows[0].Table.Columns.Contains("status"))
            {
                om_info.status = dtOrderInfo.Rows[0]["status"].ToString();
            }

            // order_date is filled from the delivery_date column.
            om_info.order_date = dtOrderInfo.Rows[0]["delivery_date"].ToString();
            if (dtOrderInfo.Rows[0].Table.Columns.Contains("phone_1"))
            {
                om_info.phone_no = dtOrderInfo.Rows[0]["phone_1"].ToString();
            }
            om_info.payment_mode = dtOrderInfo.Rows[0]["payment_type"].ToString();
            om_info.payment_id = dtOrderInfo.Rows[0]["transaction_id"].ToString();

            om_info.coupon_code = dtOrderInfo.Rows[0]["promo_code"].ToString();
            om_info.coupon_code_discount = Double.Parse(dtOrderInfo.Rows[0]["promo_discount_amount"].ToString());
            // to_pay is copied from the header, not computed from item_total and the charges, so
            // the two can differ.
            om_info.to_pay = Double.Parse(dtOrderInfo.Rows[0]["to_pay"].ToString());

            if (om_info.coupon_code_discount > 0)
            {
                om_info.to_pay = Double.Parse(dtOrderInfo.Rows[0]["to_pay"].ToString());

            }

            return om_info;
        }
    }

}
