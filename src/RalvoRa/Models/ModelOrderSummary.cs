/*
 * Turns order and subscription rows from DataTables into nested objects for display.
 * UpcomingOrderSummary groups order rows by delivery date. OrderCalendar walks each day of a month
 * or a date range: it first adds that day's real orders, then adds placeholder "Scheduled" entries
 * for future subscription weekdays that have no order yet. Both builders are instance methods that
 * return a new object instead of filling the one they are called on. They read columns by name, so
 * the tables must carry those columns. OrderReport returns a fixed sample built from literals.
 */
using RalvoRa.DAO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;


namespace RalvoRa.Models
{
    public class MT_OrderSummary
    {

    }

    /// <summary>
    /// One order line as shown to the customer, filled by both builders below. subscription_id is
    /// set only when the row is a subscription order, and otherwise stays 0.
    /// </summary>
    public class OrderSummaryDetail
    {
        public string customer_order_id { get; set; }
        public string menu_info { get; set; }
        public string media_url { get; set; }
        public string order_status { get; set; }
        public double order_amount { get; set; }
        public string delivery_text { get; set; }
        public bool is_cancellable { get; set; }
        public bool is_dispatched { get; set; }
        public bool is_delivered { get; set; }
        public bool is_paused { get; set; }
        public bool is_cancelled { get; set; }
        public bool is_subscription { get; set; }
        public int subscription_id { get; set; }
    }

    public class UpcomingOrderSummaryList
    {
        public string delivery_date { get; set; }
        public List<OrderSummaryDetail> order_summary_info { get; set; }

        public UpcomingOrderSummaryList()
        {
            order_summary_info = new List<OrderSummaryDetail>();
        }
    }

    public class UpcomingOrderSummary
    {
        public List<UpcomingOrderSummaryList> upcoming_order_summary_list { get; set; }

        public UpcomingOrderSummary()
        {
            upcoming_order_summary_list = new List<UpcomingOrderSummaryList>();
        }
        /// <summary>
        /// Each distinct date collects every row whose delivery_date string equals it, so the work
        /// grows as dates times rows. Distinct dates keep the order in which they first appear in
        /// dt, and a date with rows always gets at least one entry.
        /// </summary>
        internal UpcomingOrderSummary GetUpcomingOrderSummaryListObject(DataTable dt)
        {
            UpcomingOrderSummary upcomingOrderSummary = new UpcomingOrderSummary();
            DataView dv = new DataView(dt);
            // ToTable with distinct set to true returns one row per delivery_date value. It serves
            // as the outer grouping key.
            DataTable dtDistinctDate = dv.ToTable(true, "delivery_date");
            foreach (DataRow drDate in dtDistinctDate.Rows)
            {
                UpcomingOrderSummaryList upcomingOrderSummaryList = new UpcomingOrderSummaryList();
                upcomingOrderSummaryList.delivery_date = drDate["delivery_date"].ToString();

                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["delivery_date"].ToString() == drDate["delivery_date"].ToString())
                    {
                        OrderSummaryDetail objOrderSummary = new OrderSummaryDetail();

                        objOrderSummary.customer_order_id = dr["customer_order_id"].ToString();
                        objOrderSummary.menu_info = dr["menu_info"].ToString();
                        // A booked order whose is_dispatched column reads "1" is relabelled "Out
                        // for delivery". Every other status string passes through unchanged.
                        if (dr["order_status"].ToString() == "booked" && dr["is_dispatched"].ToString() == "1")
                        {
                            objOrderSummary.order_status = "Out for delivery";
                        }
                        else
                        {
                            objOrderSummary.order_status = dr["order_status"].ToString();
                        }
                        // An empty or non-numeric amount makes double.Parse throw, which aborts
                        // the whole build. Parsing follows the current culture.
                        objOrderSummary.order_amount = double.Parse(dr["amount"].ToString());
                        objOrderSummary.delivery_text = dr["delivery_text"].ToString();

                        // The flags are compared against exact string forms ("true" for the two
                        // booleans, "1" for dispatched). Any other value leaves the default false.
                        if (dr["is_cancellable"].ToString() == "true")
                        {
                            objOrderSummary.is_cancellable = true;
                        }

                        if (dr["is_subscription"].ToString() == "true")
                        {
                            objOrderSummary.is_subscription = true;
                        }

                        if (dr["is_dispatched"].ToString() == "1")
                        {
                            objOrderSummary.is_dispatched = true;
                        }
                        objOrderSummary.media_url = dr["media_url"].ToString();
                        upcomingOrderSummaryList.order_summary_info.Add(objOrderSummary);
                    }
                }


                upcomingOrderSummary.upcoming_order_summary_list.Add(upcomingOrderSummaryList);
            }

            return upcomingOrderSummary;
        }


    }

    public class OrderCalendarSummaryList
    {
        public string for_date { get; set; }
        public int order_count { get; set; }
        public List<OrderSummaryDetail> order_summary_info { get; set; }
        public OrderCalendarSummaryList()
        {
            order_summary_info = new List<OrderSummaryDetail>();
        }
    }


    public class OrderCalendar
    {
        public string for_month { get; set; }
        public int for_year { get; set; }

        public string from_date { get; set; }
        public string to_date { get; set; }
        public bool is_all_subscrition_paused { get; set; }
        public bool is_all_subscrition_inactive { get; set; }

        public string subscription_message { get; set; }
        public List<OrderCalendarSummaryList> order_calendar_summary_list { get; set; }
        public OrderCalendar()
        {
            order_calendar_summary_list = new List<OrderCalendarSummaryList>();
        }

        /// <summary>
        /// Month overload. It lists every day of the given month and labels the result with the
        /// month name in the current culture before building the calendar.
        /// </summary>
        internal OrderCalendar GetOrderCalendarSummary(DataTable dtSubscription, DataTable dtOrders, int month, int year)
        {
            List<DateTime> listofdates = GetDates(year, month);
            OrderCalendar root = new OrderCalendar();
            root.for_month = System.Globalization.DateTimeFormatInfo.CurrentInfo.GetMonthName(month);
            root.for_year = year;
            return GetOrderCalendar(dtSubscription, dtOrders, root, listofdates);
        }

        /// <summary>
        /// Range overload. It lists every day from start to end inclusive and records both ends as
        /// short date strings in the current culture.
        /// </summary>
        internal OrderCalendar GetOrderCalendarSummary(DataTable dtSubscription, DataTable dtOrders, DateTime start, DateTime end)
        {
            List<DateTime> listofdates = GetDatesRange(start, end);
            OrderCalendar root = new OrderCalendar();
            root.from_date = start.ToShortDateString();
            root.to_date = end.ToShortDateString();
            return GetOrderCalendar(dtSubscription, dtOrders, root, listofdates);
        }


        /// <summary>
        /// Builds the calendar from objRoot and lstDates. Days that end up with no entries are left
        /// out of order_calendar_summary_list. Both flags are computed once up front, and the
        /// per-day loop may reset them when there are no subscriptions.
        /// </summary>
        internal OrderCalendar GetOrderCalendar(DataTable dtSubscription, DataTable dtOrders, OrderCalendar objRoot, List<DateTime> lstDates)
        {
            DateTime currentDate = System.DateTime.Now.Date;

            objRoot.is_all_subscrition_paused = isAllSubscriptionPaused(dtSubscription);

            objRoot.is_all_subscrition_inactive = isAllInactiveSubscription(dtSubscription);

            foreach (DateTime dt in lstDates)
            {
                OrderCalendarSummaryList cs = new OrderCalendarSummaryList();
                cs.for_date = dt.ToShortDateString();
                // DayOfWeek enum names are English whatever the culture, so lowering them gives
                // keys like "monday" that match the cases in is_dayOrderAvail.
                string calendarDayname = dt.DayOfWeek.ToString().ToLower();
                int order_count = 0;
                if (dtOrders != null)
                {
                    foreach (DataRow dr in dtOrders.Rows)
                    {
                        // Dates are matched by their default string form. A DateTime delivery_date
                        // at midnight formats the same as the loop's day and so matches it.
                        if (dt.ToString() == dr["delivery_date"].ToString())
                        {
                            OrderSummaryDetail objOrderSummary = new OrderSummaryDetail();

                            objOrderSummary.customer_order_id = dr["customer_order_id"].ToString();
                            objOrderSummary.menu_info = dr["menu_info"].ToString();
                            objOrderSummary.order_amount = double.Parse(dr["amount"].ToString());
                            objOrderSummary.media_url = dr["media_url"].ToString();
                            // The branches are checked in order, so a cancelled row wins even if
                            // is_delivered is "1". A row that fits no branch keeps a null status
                            // and default flags but is still counted and added.
                            if (dr["order_status"].ToString() == "cancelled")
                            {
                                objOrderSummary.order_status = "cancelled";
                                objOrderSummary.delivery_text = "Order has been cancelled";
                                objOrderSummary.is_cancellable = false;
                                objOrderSummary.is_dispatched = false;
                                objOrderSummary.is_paused = false;
                                objOrderSummary.is_cancelled = true;
                            }
                            else if (dr["is_delivered"].ToString() == "1")
                            {
                                objOrderSummary.order_status = "delivered";
                                objOrderSummary.delivery_text = "Order has been delivered";
                                objOrderSummary.is_cancellable = false;
                                objOrderSummary.is_dispatched = true;
                                objOrderSummary.is_delivered = true;
                                objOrderSummary.is_paused = false;
                                objOrderSummary.is_cancelled = false;
                            }
                            else if (dr["order_status"].ToString() == "booked" && dr["is_dispatched"].ToString() == "0")
                            {

                                objOrderSummary.order_status = "booked";
                                objOrderSummary.delivery_text = "Order will be delivered";
                                objOrderSummary.is_cancellable = true;
                                objOrderSummary.is_dispatched = false;
                                objOrderSummary.is_paused = false;

                                if (dt > currentDate)
                                {
                                    objOrderSummary.is_cancelled = true;
                                }
                                else
                                {
                                    objOrderSummary.is_cancelled = false;
                                }
                            }
                            else if (dr["order_status"].ToString() == "booked" && dr["is_dispatched"].ToString() == "1" && dr["is_delivered"].ToString() == "0")
                            {
                                objOrderSummary.order_status = "out for delivery";
                                objOrderSummary.delivery_text = "Order is on the way for delivery";
                                objOrderSummary.is_cancellable = false;
                                objOrderSummary.is_dispatched = true;
                                objOrderSummary.is_paused = false;
                                objOrderSummary.is_cancelled = false;
                            }

                            // Only subscription orders carry subscription_id. int.Parse throws if
                            // that column is empty on such a row.
                            if (dr["is_subscription"].ToString() == "true")
                            {
                                objOrderSummary.is_subscription = true;
                                objOrderSummary.subscription_id = int.Parse(dr["subscription_id"].ToString());
                            }

                            order_count += 1;
                            cs.order_summary_info.Add(objOrderSummary);
                        }

                    }
                }

                // With zero subscription rows, both helper checks return true because 0 equals 0.
                // This block resets them to false so an empty table is not reported as all paused.
                if (dtSubscription.Rows.Count == 0)
                {
                    objRoot.is_all_subscrition_paused = false;
                    objRoot.is_all_subscrition_inactive = false;
                    if (dtOrders.Rows.Count == 0)
                    {
                        objRoot.subscription_message = "No upcoming deliveries";
                    }
                }

                // When every subscription is paused, no placeholder entries are projected, and the
                // day shows only real orders.
                if (objRoot.is_all_subscrition_paused == false)
                {
                    foreach (DataRow drs in dtSubscription.Rows)
                    {
                        try
                        {

                            // The creation timestamp is cut to its date, so days before the
                            // subscription existed get no placeholder. A created_on value that
                            // fails to parse throws.
                            DateTime created_on = DateTime.Parse(drs["created_on"].ToString()).Date;

                            bool is_order_available = false;

                            if (dt >= created_on)
                            {
                                is_order_available = is_dayOrderAvail(calendarDayname, drs);

                                // Looks for a real order already placed for this subscription on
                                // this day. Field<DateTime> needs delivery_date typed as DateTime.
                                // subscription_id is read as int?, so orders with a null
                                // subscription never match.
                                var rows = from r in dtOrders.AsEnumerable()
                                           where (r.Field<DateTime>("delivery_date") == dt) && (r.Field<int?>("subscription_id") == int.Parse(drs["csi_id"].ToString()))
                                           select r;

                                int do_not_add_as_order_exists = 0;
                                foreach (DataRow drr in rows)
                                {
                                    // if today's order is already there in MT order table then do not consider 
                                    do_not_add_as_order_exists = 1;
                                }

                                // Placeholders are only added for days strictly after today. Today
                                // and past days show only rows that exist in dtOrders.
                                if (do_not_add_as_order_exists == 0 && dt > currentDate)
                                {
                                    if (is_order_available)
                                    {
                                        if (drs["is_paused"].ToString() != "1")
                                        {
                                            OrderSummaryDetail objOrderSummary = new OrderSummaryDetail();

                                            objOrderSummary.customer_order_id = string.Empty;
                                            objOrderSummary.menu_info = drs["menu_info"].ToString();
                                            objOrderSummary.order_amount = 0;
                                            objOrderSummary.media_url = drs["media_url"].ToString(); ;
                                            objOrderSummary.order_status = "Scheduled";
                                            objOrderSummary.delivery_text = String.Empty;
                                            // Once the current hour reaches
                                            // SysConstants.subscription_cancel_time, every
                                            // placeholder built in this call is marked not
                                            // cancellable, whatever day it falls on.
                                            if (System.DateTime.Now.Hour >= SysConstants.subscription_cancel_time)
                                            {
                                                objOrderSummary.is_cancellable = false;
                                            }
                                            else
                                            {
                                                objOrderSummary.is_cancellable = true;
                                            }

                                            objOrderSummary.is_dispatched = true;
                                            if (drs["is_paused"].ToString() == "1")
                                            {
                                                objOrderSummary.is_paused = true;
                                            }
                                            objOrderSummary.is_cancelled = false;
                                            objOrderSummary.is_subscription = true;
                                            // A placeholder has no customer_order_id and an amount
                                            // of 0. It is tied back to its subscription through
                                            // csi_id.
                                            objOrderSummary.subscription_id = int.Parse(drs["csi_id"].ToString());
                                            order_count += 1;
                                            cs.order_summary_info.Add(objOrderSummary);
                                        }
                                    }
                                }

                            }
                        }

                        catch (Exception)
                        {
                            throw;
                        }

                    }
                }
                // order_count covers real orders plus placeholders for the day. A day only reaches
                // the result list when it has at least one of either.
                cs.order_count = order_count;

                if (order_count > 0)
                {
                    objRoot.order_calendar_summary_list.Add(cs);
                }

            }

            // Set after the loop, so it replaces "No upcoming deliveries" whenever the paused flag
            // is still true.
            if (objRoot.is_all_subscrition_paused)
            {
                objRoot.subscription_message = "All your subscriptions are paused";
            }


            return objRoot;
        }

        /// <summary>
        /// Maps a lowercase day name to the subscription's w_ column for that weekday. Only the
        /// string "1" counts as a delivery day, and an unknown name returns false.
        /// </summary>
        bool is_dayOrderAvail(string calendarDayname, DataRow drs)
        {
            bool daypending = false;
            switch (calendarDayname)
            {

                case "monday":
                    if (drs["w_monday"].ToString() == "1")
                    {
                        daypending = true;
                    }
                    break;
                case "tuesday":
                    if (drs["w_tuesday"].ToString() == "1")
                    {
                        daypending = true;
                    }
                    break;
                case "wednesday":
                    if (drs["w_wednesday"].ToString() == "1")
                    {
                        daypending = true;
                    }
                    break;
                case "thursday":
                    if (drs["w_thursday"].ToString() == "1")
                    {
                        daypending = true;
                    }
                    break;
                case "friday":
                    if (drs["w_friday"].ToString() == "1")
                    {
                        daypending = true;
                    }
                    break;
                case "saturday":
                    if (drs["w_saturday"].ToString() == "1")
                    {
                        daypending = true;
                    }
                    break;
                case "sunday":
                    if (drs["w_sunday"].ToString() == "1")
                    {
                        daypending = true;
                    }
                    break;
            }

            return daypending;
        }

        /// <summary>
        /// Produces day 1 through DaysInMonth, so a 30-day month yields 30 dates, each at midnight.
        /// </summary>
        internal List<DateTime> GetDates(int year, int month)
        {
            return Enumerable.Range(1, DateTime.DaysInMonth(year, month))
                                         .Select(day => new DateTime(year, month, day)) // Select the dates
                                         .ToList(); // Convert to a List
        }

        /// <summary>
        /// Inclusive range built from whole days. If start and end are 3 days apart, the count is 1
        /// + 3 = 4 dates. If end equals start, one date is returned. If end is one day earlier, the
        /// list is empty. If end is two or more days earlier, the count is negative and
        /// Enumerable.Range throws.
        /// </summary>
        internal List<DateTime> GetDatesRange(DateTime start, DateTime end)
        {
            return Enumerable.Range(0, 1 + end.Subtract(start).Days)
                  .Select(offset => start.AddDays(offset))
                  .ToList();
        }

        /// <summary>
        /// True when every row has is_paused "1". An empty table also returns true, because both
        /// counts are 0.
        /// </summary>
        private bool isAllSubscriptionPaused(DataTable dtSubscription)
        {
            int subscribecnt = 0;
            int subscribecntpaused = 0;
            foreach (DataRow drs in dtSubscription.Rows)
            {
                if (drs["is_paused"].ToString() == "1")
                {
                    subscribecntpaused += 1;
                }
                subscribecnt += 1;
            }
            if (subscribecnt == subscribecntpaused)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when every row has is_active "0". As with the paused check, an empty table returns
        /// true.
        /// </summary>
        private bool isAllInactiveSubscription(DataTable dtSubscription)
        {
            int subscribecnt = 0;
            int nomenucnt = 0;
            foreach (DataRow drs in dtSubscription.Rows)
            {
                if (drs["is_active"].ToString() == "0")
                {
                    nomenucnt += 1;
                }
                subscribecnt += 1;
            }
            if (subscribecnt == nomenucnt)
            {
                return true;
            }
            return false;
        }



    }


    //order-report

    public class OrderReportDetail
    {
        public string menu_name { get; set; }
    }

    public class OrderReportInfo
    {
        public string customer_order_id { get; set; }
        public string delivery_date { get; set; }
        public List<OrderReportDetail> order_report_detail { get; set; }

        public OrderReportInfo()
        {
            order_report_detail = new List<OrderReportDetail>();
        }
    }

    public class OrderReport
    {
        public List<OrderReportInfo> order_report_info { get; set; }

         public OrderReport()
        {
            order_report_info = new List<OrderReportInfo>();
        }

        /// <summary>
        /// Returns a fixed report built from literal values: one order with two menu lines. It
        /// reads no data and ignores the instance it is called on.
        /// </summary>
        internal OrderReport GetOrderReport(){
            OrderReport root = new OrderReport();
            OrderReportInfo info = new OrderReportInfo();
            info.customer_order_id = "1";
            info.delivery_date = "22-09-2021";
            OrderReportDetail detail = new OrderReportDetail();
            detail.menu_name = "Dosa";
            info.order_report_detail.Add(detail);
            detail = new OrderReportDetail();
            detail.menu_name = "Idli";
            info.order_report_detail.Add(detail);
            root.order_report_info.Add(info);
            return root;
        }
    }
}
