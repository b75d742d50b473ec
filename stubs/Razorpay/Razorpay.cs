// Stand-in for the Razorpay .NET SDK (NuGet "Razorpay", not served here): only the members RalvoRa calls.
// It calls the Razorpay REST API at https://api.razorpay.com/v1/ with WebRequest; under the host stand-in
// that origin is routed to the outside-services stand-in (stubs/Outside).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Razorpay.Api
{
    /// <summary>
    /// This stub turns every error answer into a plain Exception whose message is the error
    /// description, or the raw text if there is no error object. The real SDK raises its own error
    /// types instead.
    /// </summary>
    public class RazorpayClient
    {
        internal const string BaseUrl = "https://api.razorpay.com/v1/";
        internal readonly string Key;
        internal readonly string Secret;

        public RazorpayClient(string key, string secret)
        {
            Key = key;
            Secret = secret;
        }

        public Payment Payment
        {
            get { return new Payment(this, null); }
        }

        internal Dictionary<string, object> Request(string method, string path, Dictionary<string, object> body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BaseUrl + path);
            request.Method = method;
            request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(Key + ":" + Secret)));
            if (method == "POST")
            {
                byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body ?? new Dictionary<string, object>()));
                request.ContentType = "application/json";
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            try
            {
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    return (Dictionary<string, object>)ToClr(JToken.Parse(reader.ReadToEnd()));
                }
            }
            catch (WebException ex)
            {
                if (ex.Response == null) throw;
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    string text = reader.ReadToEnd();
                    JToken error = JObject.Parse(text)["error"];
                    throw new Exception(error != null ? (string)error["description"] : text);
                }
            }
        }

        // JSON to plain CLR values: string, long, double, bool, Dictionary<string, object>, List<object>.
        internal static object ToClr(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToClr(p.Value));
                case JTokenType.Array:
                    return token.Select(ToClr).ToList();
                case JTokenType.Null:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }

    public class Entity
    {
        internal Dictionary<string, object> Attributes = new Dictionary<string, object>();

        public dynamic this[string key]
        {
            get { return Attributes[key]; }
        }
    }

    public class Payment : Entity
    {
        private readonly RazorpayClient client;

        internal Payment(RazorpayClient client, Dictionary<string, object> attributes)
        {
            this.client = client;
            if (attributes != null) Attributes = attributes;
        }

        public Payment Fetch(string id)
        {
            return new Payment(client, client.Request("GET", "payments/" + id, null));
        }

        public Payment Capture(Dictionary<string, object> data)
        {
            return new Payment(client, client.Request("POST", "payments/" + this["id"] + "/capture", data));
        }

        public Refund Refund(Dictionary<string, object> data)
        {
            return new Refund(client.Request("POST", "payments/" + this["id"] + "/refund", data));
        }
    }

    public class Refund : Entity
    {
        internal Refund(Dictionary<string, object> attributes)
        {
            Attributes = attributes;
        }
    }

    /// <summary>An OAuth token answer read from JSON; ToString gives the JSON back.</summary>
    public class Token
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Attributes { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(Attributes);
        }
    }
}
