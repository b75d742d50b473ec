/*
 * Serves app-support endpoints: a fixed about text, per-platform build information read through
 * MBUtility, and a one-time-password flow. SendOTP gets a code from getOTP, puts it in a message
 * and hands it to SendTextLocal_SMS. That method posts a form-encoded request to an SMS gateway
 * and discards any failure. The client always receives an empty ReturnMessage, so the code itself
 * never appears in the HTTP reply. The classes after the controller are plain data shapes for
 * build and notification JSON.
 */
using System;
using System.Web.Http;
using System.Collections.Generic;
using RalvoRa.DAO;
using System.Net.Http;
using System.Net;
using System.Data;
using System.Linq;
namespace RalvoRa.Controllers
{
    public class OTPController : ApiController
    {
        [Route("~/api/aboutus"), HttpGet]
        public IHttpActionResult aboutUs([FromBody] Dictionary<string, string> dictval)
        {
            ReturnMessage retmsg = new ReturnMessage();
            retmsg.retMessage = "We ensure  delivering balanced nutrition every day.Subscribe and we would deliver variety of tasty, fresh, warm and healthy food . This app lets you subscribe, view available menu each day, choose and track what's good for you.For more information visit http://www.mealservice.example";
            return Ok(retmsg);
        }
        [Route("~/api/getbuildinfo_android"), HttpGet]
        public IHttpActionResult getbuildinfo_android()
        {
            MBUtility objWelteFen = new MBUtility();

            DataSet dsResultSet = objWelteFen.getBuildInfo("android");



            BuildInfo objBuildInfo = new BuildInfo();
            // Every row overwrites the same object, so with several rows the last one wins. With
            // no rows the reply has null buildno and PlayStoreUrl and is_force_update false.
            // Tables[0] must exist or this line throws.
            foreach (DataRow dr in dsResultSet.Tables[0].Rows)
            {
                objBuildInfo.buildno = dr["build_no_android"].ToString();
                // Only the exact text "1" means a forced update; "true", "0" and an empty value
                // all map to false.
                objBuildInfo.is_force_update = dr["is_force_update"].ToString().Equals("1") ? true : false;
                objBuildInfo.PlayStoreUrl = dr["PlayStoreUrl"].ToString();
            }
            return Ok(objBuildInfo);
        }
        [Route("~/api/getbuildinfo_ios"), HttpGet]
        public IHttpActionResult getbuildinfo_ios()
        {
            MBUtility objWelteFen = new MBUtility();

            DataSet dsResultSet = objWelteFen.getBuildInfo("ios");



            BuildInfo objBuildInfo = new BuildInfo();
            foreach (DataRow dr in dsResultSet.Tables[0].Rows)
            {
                // The iOS reply reads build_no_ios and leaves PlayStoreUrl unset, so it serializes
                // as null.
                objBuildInfo.buildno = dr["build_no_ios"].ToString();
                objBuildInfo.is_force_update = dr["is_force_update"].ToString().Equals("1") ? true : false;
            }
            return Ok(objBuildInfo);
        }

        [Route("~/api/sendotp"), HttpPost]
        public IHttpActionResult SendOTP([FromBody] Dictionary<string, string> dictval)
        {
            // A missing telephoneno key throws here, before any code is generated or sent.
            string telephoneno = dictval["telephoneno"];
            string otp = getOTP();
            string returnMessage = "Thank you for registering with EvneRix. Your one time password is " + otp + ". Please login using the same.";
            // The sender swallows its own exceptions, so this endpoint replies 200 even when no
            // SMS went out.
            SendTextLocal_SMS(telephoneno, returnMessage);
            string errMsg = string.Empty;
            ReturnMessage retmsg = new DAO.ReturnMessage();

            return Ok(retmsg);
        }

        public void SendTextLocal_SMS(string teleno, string msg)
        {
            try
            {
                System.Net.WebRequest request = System.Net.WebRequest.Create("http://api.textlocal.in/send/");
                request.Method = "POST";
                // numbers and message are percent-escaped, so characters such as + or & in them
                // cannot split the form fields, and a null value becomes empty text.
                string postData = "username=dev@mealservice.example&hash=YOUR_TEXTLOCAL_API_HASH&sender=MLSRVC&" + "numbers=" + Uri.EscapeDataString(teleno ?? string.Empty) + "&message=" + Uri.EscapeDataString(msg ?? string.Empty);


                // ContentLength must be the byte count of the UTF-8 body, not the character count,
                // because a non-ASCII character takes more than one byte.
                byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(postData);

                request.ContentType = "application/x-www-form-urlencoded";
                // Set the ContentLength property of the WebRequest.
                request.ContentLength = byteArray.Length;

                // Get the request stream.
                System.IO.Stream dataStream = request.GetRequestStream();
                // Write the data to the request stream.

                dataStream.Write(byteArray, 0, byteArray.Length);
                // Close the Stream object.

                dataStream.Close();
                // Get the response.
                System.Net.WebResponse response = request.GetResponse();
                // Display the status.
                Console.WriteLine(((System.Net.HttpWebResponse)response).StatusDescription);

                // Get the stream containing content returned by the server.
                // The using block ensures the stream is automatically closed.
                using (dataStream = response.GetResponseStream())
                {
                    // Open the stream using a StreamReader for easy access.
                    System.IO.StreamReader reader = new System.IO.StreamReader(dataStream);
                    // Read the content.
                    string responseFromServer = reader.ReadToEnd();
                    // The gateway's reply text is read to finish the exchange, but its content
                    // does not change the outcome.
                    reader.Close();
                }

                // Close the response.
                response.Close();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Builds a six-character code of distinct digits from a cryptographic random generator. A
        /// position is drawn again whenever its digit already appears in the code.
        /// </summary>
        protected string getOTP()
        {
            char[] otpchar = "0123456789".ToCharArray();
            string otpstring = string.Empty;
            using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < 6; i++)
                {
                    random.GetBytes(buffer);
                    // The modulus is otpchar.Length - 1 = 9, which gives 0..8, and the +1 shifts
                    // it to indices 1..9, so '0' is never chosen. Example: a draw of 20 gives 20 %
                    // 9 = 2, index 3, digit '3'.
                    int randomrange = 1 + (int)(BitConverter.ToUInt32(buffer, 0) % (uint)(otpchar.Length - 1));
                    if (!otpstring.Contains(otpchar.GetValue(randomrange).ToString()))
                    {
                        otpstring += otpchar.GetValue(randomrange);
                    }
                    else
                    {
                        // Decrementing i repeats this position. Nine digits are usable and only
                        // six are needed, so a retry always has unused digits to hit, and the loop
                        // ends with probability one.
                        i--;
                    }
                }
            }
            return otpstring;
        }
    }

    /// <summary>
    /// Wraps a flat list of notification strings.
    /// </summary>
    public class NotificationInfo
    {
        public List<string> notification { get; set; }

        public NotificationInfo()
        {
            // Creating the list up front means an instance with no entries serializes as an empty
            // array, not null.
            this.notification = new List<string>();
        }
    }
    /// <summary>
    /// Reply shape for the build info endpoints. PlayStoreUrl is filled only by the Android
    /// endpoint.
    /// </summary>
    public class BuildInfo
    {
        public string buildno { get; set; }
        public bool is_force_update { get; set; }
        public string PlayStoreUrl { get; set; }
    }
    public class Notification
    {
        public string header_txt { get; set; }
        public string text { get; set; }
        public string type { get; set; }
        public string for_date { get; set; }
        public string is_expired { get; set; }
        public string imgpth { get; set; }
    }
    /// <summary>
    /// Holds structured Notification entries, with the list created empty so it is never null.
    /// </summary>
    public class NotificationList
    {
        public List<Notification> notification { get; set; }

        public NotificationList()
        {
            this.notification = new List<Notification>();
        }
    }

    /// <summary>
    /// Adds an outer notifications property, so the JSON nests as notifications.notification[...].
    /// </summary>
    public class notificationRoot
    {
        public NotificationList notifications { get; set; }
    }
}
