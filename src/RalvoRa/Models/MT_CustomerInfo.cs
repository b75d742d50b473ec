/*
 * Defines the data shapes for customers: a profile record, a response carrying id and credentials,
 * the login details the token endpoint turns into claims and response fields, and a delivery
 * address whose coordinates are kept as strings.
 */
using System;

namespace RalvoRa.Models
{
    public class MT_CustomerInfo
    {
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string email_1 { get; set; }
        public string phone_1 { get; set; }
        public bool status { get; set; }
        public DateTime created_on { get; set; }
        public string updated_by { get; set; }
        public string customer_img_url { get; set; }
        public string customer_authentication { get; set; }
        public int role_id { get; set; }
        public string pwd { get; set; }
    }

    public class MT_CustomerInfo_ResponseMsg
    {
        public int customer_id { get; set; }
        public string name { get; set; }
        public string user_name { get; set; }
        public string password { get; set; }
    }

    public class CustomerLoginDetails
    {
        /// <summary>
        /// The token endpoint treats 0 as no matching customer and only a value above 0 as a
        /// successful login.
        /// </summary>
        public int customer_id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// This becomes the Name claim and the username claim, and userName in the token response.
        /// </summary>
        public string username { get; set; }
        /// <summary>
        /// The role is copied into the Role claim, while the customer's roleid claim is fixed at 2
        /// whatever this holds.
        /// </summary>
        public string role { get; set; }
        /// <summary>
        /// screen is passed to the token response unchanged.
        /// </summary>
        public string screen { get; set; }
    }

    public class CustomerAddressInfo
    {
        public int customer_address_info_id { get; set; }
        public int customer_id { get; set; }
        public string address_tag_name { get; set; }
        public string address_line_1 { get; set; }
        public string address_line_2 { get; set; }
        public string address_line_3 { get; set; }
        public string city { get; set; }
        public string pin_code { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public bool deliver_here { get; set; }
        public string updated_by { get; set; }
        /// <summary>
        /// Latitude and longitude are strings, so no numeric form or range is checked here.
        /// </summary>
        public string adds_latt { get; set; }
        public string adds_long { get; set; }
        public string landmark { get; set; }
        public int activity_center_id { get; set; }
    }
}
