// Stand-in for the outside services RalvoRa calls: MSG91 (SMS flow), textlocal (SMS), FCM (push) and Razorpay
// (payments, refunds, payment links). It records what it receives; GET /outbox lists the SMS and pushes.
// It is a billing stand-in: a payment it was not told about answers unpaid (status "created"). Only a test's own
// call to the test-only POST /test/payments registers an authorized payment.
//   mono Outside.exe [--url http://127.0.0.1:9090/]
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace RalvoRa.Outside
{
    public static class Program
    {
        private static readonly List<JObject> Outbox = new List<JObject>();
        private static readonly Dictionary<string, JObject> Payments = new Dictionary<string, JObject>();
        private static readonly Dictionary<string, JObject> PaymentLinks = new Dictionary<string, JObject>();
        private static readonly object Sync = new object();
        private static long counter = DateTime.UtcNow.Ticks % 1000000;

        public static void Main(string[] args)
        {
            string url = args.Length > 1 && args[0] == "--url" ? args[1] : "http://127.0.0.1:9090/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Console.WriteLine("Outside services on " + url);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private static string NewId(string prefix)
        {
            return prefix + "_" + Interlocked.Increment(ref counter).ToString("x8");
        }

        private static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        private static void Serve(HttpListenerContext context)
        {
            int status = 200;
            JToken answer;
            try
            {
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string verb = context.Request.HttpMethod;
                Match m;
                lock (Sync)
                {
                    if (verb == "GET" && path == "/outbox")
                    {
                        answer = new JArray(Outbox);
                    }
                    else if (verb == "POST" && path == "/api/v5/flow")
                    {
                        // No credentials are checked on any route. The authkey header is only
                        // recorded and no API key or Basic auth is read, unlike MSG91, textlocal,
                        // FCM and Razorpay, which reject requests without valid keys.
                        JObject sms = JObject.Parse(body);
                        Outbox.Add(new JObject { ["kind"] = "sms", ["service"] = "msg91", ["to"] = sms["mobiles"], ["authkey"] = context.Request.Headers["authkey"], ["body"] = sms, ["at"] = DateTime.Now });
                        answer = new JObject { ["type"] = "success", ["message"] = NewId("msg") };
                    }
                    else if (verb == "POST" && path == "/send")
                    {
                        var form = HttpUtility.ParseQueryString(body);
                        Outbox.Add(new JObject { ["kind"] = "sms", ["service"] = "textlocal", ["to"] = form["numbers"], ["sender"] = form["sender"], ["message"] = form["message"], ["at"] = DateTime.Now });
                        answer = new JObject { ["status"] = "success" };
                    }
                    else if (verb == "POST" && path == "/fcm/send")
                    {
                        JObject push = JObject.Parse(body);
                        Outbox.Add(new JObject { ["kind"] = "push", ["service"] = "fcm", ["to"] = push["to"], ["body"] = push, ["at"] = DateTime.Now });
                        answer = new JObject { ["success"] = 1, ["failure"] = 0, ["results"] = new JArray(new JObject { ["message_id"] = NewId("fcm") }) };
                    }
                    else if (verb == "POST" && path == "/test/payments")
                    {
                        // test-only: register an authorized payment
                        JObject request = JObject.Parse(body);
                        string id = (string)request["id"] ?? NewId("pay");
                        JObject payment = new JObject
                        {
                            ["id"] = id, ["entity"] = "payment", ["amount"] = (long)request["amount"], ["currency"] = "INR",
                            ["status"] = "authorized", ["method"] = (string)request["method"] ?? "card",
                            ["notes"] = request["notes"] ?? new JObject(), ["captured"] = false, ["amount_refunded"] = 0, ["created_at"] = Now()
                        };
                        Payments[id] = payment;
                        answer = payment;
                    }
                    else if (verb == "GET" && (m = Regex.Match(path, "^/v1/payments/([^/]+)$")).Success)
                    {
                        JObject payment;
                        // An unknown payment id answers 200 with status created and amount 0,
                        // whereas Razorpay answers an error for an id it does not have.
                        answer = Payments.TryGetValue(m.Groups[1].Value, out payment) ? payment : new JObject
                        {
                            ["id"] = m.Groups[1].Value, ["entity"] = "payment", ["amount"] = 0, ["currency"] = "INR", ["status"] = "created",
                            ["method"] = "", ["notes"] = new JObject(), ["captured"] = false, ["created_at"] = Now()
                        };
                    }
                    else if (verb == "POST" && (m = Regex.Match(path, "^/v1/payments/([^/]+)/capture$")).Success)
                    {
                        JObject payment;
                        JObject request = JObject.Parse(body);
                        if (!Payments.TryGetValue(m.Groups[1].Value, out payment) || (string)payment["status"] != "authorized")
                        {
                            status = 400; answer = Error("This payment has not been authorized and cannot be captured");
                        }
                        else if ((double)request["amount"] != (double)payment["amount"])
                        {
                            status = 400; answer = Error("Capture amount must be equal to the amount authorized");
                        }
                        else
                        {
                            payment["status"] = "captured"; payment["captured"] = true; answer = payment;
                        }
                    }
                    else if (verb == "POST" && (m = Regex.Match(path, "^/v1/payments/([^/]+)/refund$")).Success)
                    {
                        JObject payment;
                        if (!Payments.TryGetValue(m.Groups[1].Value, out payment) || (string)payment["status"] != "captured")
                        {
                            status = 400; answer = Error("The payment has not been captured and cannot be refunded");
                        }
                        else
                        {
                            JObject request = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                            long amount = request["amount"] != null && request["amount"].Type != JTokenType.Null ? (long)request["amount"] : (long)payment["amount"];
                            // Any refund, partial or full, sets the payment to refunded, and no
                            // second refund is possible because the payment is no longer captured.
                            // Razorpay allows several partial refunds up to the captured amount.
                            payment["status"] = "refunded"; payment["amount_refunded"] = amount;
                            answer = new JObject { ["id"] = NewId("rfnd"), ["entity"] = "refund", ["payment_id"] = payment["id"], ["amount"] = amount, ["status"] = "processed", ["created_at"] = Now() };
                        }
                    }
                    else if (verb == "POST" && path == "/v1/payment_links")
                    {
                        JObject link = JObject.Parse(body);
                        string id = NewId("plink");
                        link["id"] = id; link["status"] = "created"; link["short_url"] = "https://rzp.io/i/" + id; link["created_at"] = Now();
                        PaymentLinks[id] = link;
                        Outbox.Add(new JObject { ["kind"] = "payment_link", ["service"] = "razorpay", ["to"] = link["customer"]?["contact"], ["body"] = link, ["at"] = DateTime.Now });
                        answer = link;
                    }
                    else if (verb == "POST" && (m = Regex.Match(path, "^/v1/payment_links/([^/]+)/cancel$")).Success)
                    {
                        JObject link;
                        if (!PaymentLinks.TryGetValue(m.Groups[1].Value, out link) || (string)link["status"] != "created")
                        {
                            status = 400; answer = Error("The payment link cannot be cancelled");
                        }
                        else
                        {
                            link["status"] = "cancelled"; answer = link;
                        }
                    }
                    else
                    {
                        // Every unmatched verb and path pair gets 404 with a Razorpay-shaped error
                        // body.
                        status = 404; answer = Error("The requested URL was not found on the server.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Malformed JSON or a missing field ends here as 400 carrying the exception
                // message.
                status = 400; answer = Error(ex.Message);
            }
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }

        private static JObject Error(string description)
        {
            return new JObject { ["error"] = new JObject { ["code"] = "BAD_REQUEST_ERROR", ["description"] = description } };
        }
    }
}
