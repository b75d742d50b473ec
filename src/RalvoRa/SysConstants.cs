/*
 * Each property reads its appSettings entry on every access, with nothing cached, so a missing key
 * gives null for the string settings.
 */
using System.Web.Configuration;

namespace RalvoRa
{
    /// <summary>Settings from the appSettings of Web.config.</summary>
    public static class SysConstants
    {
        public static string raz_key { get { return WebConfigurationManager.AppSettings["raz_key"]; } }
        public static string raz_sec { get { return WebConfigurationManager.AppSettings["raz_sec"]; } }
        public static string raz_callback_url { get { return WebConfigurationManager.AppSettings["raz_callback_url"]; } }
        public static string sms_canceel_order_flow_id { get { return WebConfigurationManager.AppSettings["sms_canceel_order_flow_id"]; } }
        public static string sms_order_confirmation_flow_id_2 { get { return WebConfigurationManager.AppSettings["sms_order_confirmation_flow_id_2"]; } }
        public static string sms_refund_initiate_flow_id { get { return WebConfigurationManager.AppSettings["sms_refund_initiate_flow_id"]; } }
        public static string sms_wallet_recharge_confirmation_flow_id { get { return WebConfigurationManager.AppSettings["sms_wallet_recharge_confirmation_flow_id"]; } }
        /// <summary>
        /// int.Parse throws ArgumentNullException when the entry is missing and FormatException for
        /// values such as 30m; surrounding spaces are allowed.
        /// </summary>
        public static int subscription_cancel_time { get { return int.Parse(WebConfigurationManager.AppSettings["subscription_cancel_time"]); } }
    }
}
