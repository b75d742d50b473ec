/*
 * Defines the data shapes for staff accounts. MT_AdminInfo holds a full account record.
 * AdminLoginDetails holds what a staff login yields, which the token endpoint copies into claims
 * and into the token response.
 */
namespace RalvoRa.Models
{
    public class MT_AdminInfo
    {
        public int admin_portal_login_id { get; set; }
        public string name { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public int role_id { get; set; }
        public int ds_id { get; set; }
        public string updated_by { get; set; }
        public bool status { get; set; }
        public string otp { get; set; }
        public bool otp_status { get; set; }
        public string user_authentication { get; set; }
        public string user_image_url { get; set; }
        public string email { get; set; }
        public string phone_no { get; set; }
        public string address_1 { get; set; }
    }

    public class AdminLoginDetails
    {
        public int admin_portal_login_id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// userid becomes both the Name claim and the username claim of a staff token.
        /// </summary>
        public string userid { get; set; }
        public string role { get; set; }
        public int role_id { get; set; }
        /// <summary>
        /// This reaches the client in the token response as the string True or False.
        /// </summary>
        public bool pwd_changed { get; set; }
    }
}
