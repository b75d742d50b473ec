using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using Xunit;

namespace RalvoRa.Tests
{
    /// <summary>Loads a fresh database, starts the outside-services stand-in and the host stand-in on src/.</summary>
    public class ApiFixture : IDisposable
    {
        public const string Site = "http://127.0.0.1:8080/";
        public const string Outside = "http://127.0.0.1:9090/";
        private readonly Process outside, host;
        /// <summary>
        /// Set by the constructor so tests can find files written under the site folder, such as
        /// uploaded images.
        /// </summary>
        public static string Root;

        public ApiFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "db", "load.sh"))) root = Path.GetDirectoryName(root);
            Root = root;
            // The load must finish before either service starts, so the host only ever sees the
            // fresh database.
            Run("bash", "db/load.sh", root).WaitForExit();
            outside = Run("mono", "stubs/Outside/bin/Debug/net48/Outside.exe --url " + Outside, root);
            host = Run("mono", "stubs/Host/bin/Debug/net48/Host.exe --site src --url " + Site + " --outside " + Outside.TrimEnd('/'), root);
            // This polls up to 120 times, one second apart; errors such as a refused connection
            // count as "not up yet". If the host never answers, both processes are killed before
            // the exception is thrown.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    if (Api.Send(HttpMethod.Get, "api/aboutus", null, null).Item1 == HttpStatusCode.OK) return;
                }
                catch (Exception) { }
                Thread.Sleep(1000);
            }
            Dispose();
            throw new Exception("the host stand-in did not start");
        }

        private static Process Run(string file, string args, string dir)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false };
            return Process.Start(info);
        }

        public void Dispose()
        {
            // This kills both processes, swallowing errors from ones that have already exited or
            // were never started.
            foreach (Process p in new[] { host, outside }) { try { p.Kill(); } catch (Exception) { } }
        }
    }

    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture> { }

    /// <summary>Calls the routes as a client does.</summary>
    public static class Api
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
        /// <summary>
        /// Seeds the phone counter per run with whole seconds modulo 99999, times 10000, plus
        /// 7000000000. For example, 12345 seconds gives 7123450000. The largest seed is 7999980000,
        /// so numbers stay ten digits and start with 7.
        /// </summary>
        private static long phone = 7000000000 + DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 99999 * 10000;

        public static Tuple<HttpStatusCode, JToken> Send(HttpMethod method, string path, object body, string token, string baseUrl = ApiFixture.Site)
        {
            HttpRequestMessage request = new HttpRequestMessage(method, baseUrl + path);
            // A string body is sent as form-urlencoded, as api/token expects, while any other
            // object is serialized to JSON.
            if (body != null) request.Content = new StringContent(body is string ? (string)body : JsonConvert.SerializeObject(body), Encoding.UTF8, body is string ? "application/x-www-form-urlencoded" : "application/json");
            if (token != null) request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpResponseMessage response = Client.SendAsync(request).Result;
            string text = response.Content.ReadAsStringAsync().Result;
            JToken json;
            // An empty answer becomes null and non-JSON text becomes a JSON string value, so
            // callers always get a JToken back.
            try { json = string.IsNullOrEmpty(text) ? null : JToken.Parse(text); } catch (JsonException) { json = text; }
            return Tuple.Create(response.StatusCode, json);
        }

        public static JToken Get(string path, string token = null) { return Ok(Send(HttpMethod.Get, path, null, token)); }
        /// <summary>
        /// A null body is replaced by {}, so a POST always carries JSON content.
        /// </summary>
        public static JToken Post(string path, object body, string token = null) { return Ok(Send(HttpMethod.Post, path, body ?? new { }, token)); }

        public static JToken Ok(Tuple<HttpStatusCode, JToken> answer)
        {
            // On failure, the assertion message shows the status and the body the server sent
            // back.
            Assert.True(answer.Item1 == HttpStatusCode.OK, answer.Item1 + ": " + answer.Item2);
            return answer.Item2;
        }

        /// <summary>
        /// The counter is bumped atomically, so each call returns a number no earlier call
        /// returned, and the first is the seed plus one.
        /// </summary>
        public static string NewPhone() { return Interlocked.Increment(ref phone).ToString(); }

        public static JArray Outbox(string to) { return new JArray(((JArray)Send(HttpMethod.Get, "outbox", null, null, ApiFixture.Outside).Item2).Where(m => (string)m["to"] == to)); }

        /// <summary>
        /// SMS messages are addressed with a "91" prefix. The last one carrying body.otpno wins,
        /// and Last throws if none exists.
        /// </summary>
        public static string LastOtp(string phone) { return (string)Outbox("91" + phone).Last(m => m["body"]?["otpno"] != null)["body"]["otpno"]; }

        /// <summary>Signs a new customer up by phone and OTP; returns (phone, customer id, token).</summary>
        public static Tuple<string, int, string> NewCustomer(string thumbPrint = "")
        {
            string phone = NewPhone();
            int id = (int)Post("api/customersignup", new { mobile_no = phone })["customer_id"];
            JToken token = Post("api/verify_otp", new { customer_id = id.ToString(), user_id = phone, otp = LastOtp(phone), thumb_print = thumbPrint });
            return Tuple.Create(phone, id, (string)token["access_token"]);
        }

        public static string StaffToken(string role)
        {
            string[] roles = { "sa", "admin", "chef", "customersupport", "logistics", "delivery", "sales", "finance" };
            // The staff user is "900000000" plus the role's position from 1, so "admin" logs in as
            // 9000000002 with password admin@Ralvora1.
            string user = "900000000" + (Array.IndexOf(roles, role) + 1);
            return (string)Post("api/token", "grant_type=password&username=" + user + "&password=" + role + "@Ralvora1")["access_token"];
        }

        /// <summary>The test-only call that tells the outside-services stand-in of an authorized payment.</summary>
        public static string AuthorizedPayment(long paise, object notes)
        {
            return (string)Ok(Send(HttpMethod.Post, "test/payments", new { amount = paise, method = "upi", notes }, null, ApiFixture.Outside))["id"];
        }
    }
}
