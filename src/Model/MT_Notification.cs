/*
 * Builds a push notification and posts it as JSON to the Firebase Cloud Messaging legacy send
 * endpoint. sendNotification fills a RootNotification with a Notification (title, body, badge) and
 * a data block (type, date text, image path). It serializes the object with Json.NET and hands the
 * text to FCMNotification_Iphone, which writes it as the request body, reads and discards the
 * reply, and lets network or HTTP errors reach the caller. FCMNotification posts a form-encoded
 * body instead. The three small classes set the JSON shape, because their property names become
 * the JSON keys.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;


namespace RalvoRa.DAO
{
    public class MT_Notification
    {
        /// <summary>
        /// mobile_make is accepted but never read, so the same message is built for every device.
        /// fcmRegId becomes the JSON to field, which picks the recipient.
        /// </summary>
        public void sendNotification(string fcmRegId, string headerText, string strContent, DateTime dt, string notificationType, string imgPth, string mobile_make)
        {
            RootNotification root = new RootNotification();
            root.to = fcmRegId;

            Notification Noti = new Notification();
            data Data = new data();

            Noti.title = headerText;
            Noti.body = strContent;
            // The badge count is set to 1 on each message.
            Noti.badge = 1;

            Data.notification_type = notificationType;
            // ToLongDateString formats with the server's current culture, so this text changes
            // with the server's locale.
            Data.for_date = dt.ToLongDateString();
            // A null imgPth is not equal to string.Empty, so it is copied as null and Json.NET
            // writes it as null. An empty path is sent as an empty string.
            if (imgPth != string.Empty)
            {
                Data.img_pth = imgPth;
            }
            else
            {
                Data.img_pth = "";
            }
            root.notification = Noti;
            root.data = Data;
            string msg = JsonConvert.SerializeObject(root);

            FCMNotification_Iphone(fcmRegId, msg);
        }
        private void FCMNotification_Iphone(string RegistrationId, string msg)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://fcm.googleapis.com/fcm/send");
                string SenderId = "YOUR_FCM_SENDER_ID";
                String postData = msg;
                // Encoding.ASCII turns each non-ASCII character into a question mark, so such
                // characters in the title or body are sent as '?'.
                Byte[] byteArray = Encoding.ASCII.GetBytes(postData);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.Headers.Add("authorization", "key=YOUR_FCM_SERVER_KEY");
                request.Headers.Add(string.Format("Sender: id={0}", SenderId));
                request.Accept = "application/json";
                // ContentLength has to match the number of bytes written below, or the request
                // stream will not accept the write.
                request.ContentLength = byteArray.Length;


                using (Stream dataStream = request.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
                // GetResponse throws WebException on an HTTP error status, so a failed send
                // surfaces as an exception.
                using (WebResponse response = request.GetResponse())
                {
                    using (Stream dataStream = response.GetResponseStream())
                    {
                        using (StreamReader tReader = new StreamReader(dataStream))
                        {
                            // The reply is read to the end but not inspected, so only transport
                            // and HTTP errors reach the caller.
                            String sResponseFromServer = tReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void FCMNotification(string RegistrationId, string msg)
        {
            try
            {
                string postData, response;
                string GoogleAppID = "YOUR_FCM_SERVER_KEY";
                string SenderId = "YOUR_FCM_SENDER_ID";
                postData = msg;

                WebRequest tRequest = WebRequest.Create("https://fcm.googleapis.com/fcm/send");
                tRequest.Method = "post";
                tRequest.ContentType = " application/x-www-form-urlencoded;charset=UTF-8";
                tRequest.Headers.Add(string.Format("Authorization: key={0}", GoogleAppID));
                tRequest.Headers.Add(string.Format("Sender: id={0}", SenderId));

                // msg, a timestamp from the server clock and the registration id are joined into
                // one form body, with msg under the data.message field.
                string postData1 = "collapse_key=score_update&time_to_live=108&delay_while_idle=1&data.message=" + postData + "&data.time=" + System.DateTime.Now.ToString() + "&registration_id=" + RegistrationId + "";
                Byte[] byteArray = Encoding.UTF8.GetBytes(postData1);
                tRequest.ContentLength = byteArray.Length;

                Stream dataStream = tRequest.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();

                WebResponse tResponse = tRequest.GetResponse();

                dataStream = tResponse.GetResponseStream();

                StreamReader tReader = new StreamReader(dataStream);

                String sResponseFromServer = tReader.ReadToEnd();

                tReader.Close();
                dataStream.Close();
                tResponse.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    /// <summary>
    /// Top-level JSON object whose to field carries the device registration token.
    /// </summary>
    public class RootNotification
    {
        public string to { get; set; }
        public Notification notification { get; set; }
        public data data { get; set; }
    }

    public class Notification
    {
        public string title { get; set; }
        public string body { get; set; }
        public int badge { get; set; }
    }

    /// <summary>
    /// Custom payload for the app; its lowercase property names are the JSON keys.
    /// </summary>
    public class data
    {
        public string notification_type { get; set; }
        public string for_date { get; set; }
        public string img_pth { get; set; }
    }
}
