/*
 * Handles every Web API request before routing. A POST to /api/token is answered here and never
 * reaches a controller. A request with a Bearer header has its token read, and when the token is
 * valid its principal is set on the request context, the thread and HttpContext. The token is a
 * JSON list of claim type and value pairs plus an expiry, protected with MachineKey and URL-token
 * encoded, so no token store is kept. Login tries the customer lookup with the password as sent,
 * then with it encrypted, then the staff lookup with the encrypted password.
 */
using Newtonsoft.Json;
using RalvoRa.DAO;
using RalvoRa.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;

namespace RalvoRa.OAuth
{
    /// <summary>
    /// The token endpoint (POST /api/token, password grant) and bearer authentication of the API.
    /// Customers log in with phone + current OTP or phone + password, staff with user id + password.
    /// </summary>
    public class Mt_AuthoriszationServiceProvider : DelegatingHandler
    {
        /// <summary>
        /// Protect and Unprotect must use the same purpose; a token protected under any other
        /// purpose fails to unprotect and is treated as absent.
        /// </summary>
        private const string Purpose = "RalvoRa.OAuth.Token";
        /// <summary>
        /// One day, reported to clients as an expires_in of 86400 seconds.
        /// </summary>
        private static readonly TimeSpan Lifetime = TimeSpan.FromDays(1);

        /// <summary>
        /// Gives an empty string, never null, when the identity or the claim is missing.
        /// </summary>
        public static string getUserName(ClaimsIdentity identity)
        {
            Claim claim = identity == null ? null : identity.FindFirst("username");
            return claim == null ? string.Empty : claim.Value;
        }

        /// <summary>
        /// The value is 2 for customers and the account's role_id for staff.
        /// </summary>
        public static string getRoleId(ClaimsIdentity identity)
        {
            Claim claim = identity == null ? null : identity.FindFirst("roleid");
            return claim == null ? string.Empty : claim.Value;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A trailing slash and letter case are ignored, so POST /API/Token/ is answered here
            // too. Other verbs on that path fall through to routing.
            if (request.Method == HttpMethod.Post && request.RequestUri.AbsolutePath.TrimEnd('/').Equals("/api/token", StringComparison.OrdinalIgnoreCase))
            {
                return GrantToken(request, await request.Content.ReadAsStringAsync());
            }
            if (request.Headers.Authorization != null && request.Headers.Authorization.Scheme.Equals("Bearer", StringComparison.OrdinalIgnoreCase))
            {
                ClaimsPrincipal principal = ReadToken(request.Headers.Authorization.Parameter);
                // A missing, unreadable or expired token is not rejected here; the request goes on
                // unauthenticated, and authorization on the target decides.
                if (principal != null)
                {
                    // The principal is set in three places so that Web API, code reading
                    // Thread.CurrentPrincipal, and ASP.NET code reading HttpContext.User all see
                    // the same user. HttpContext.Current can be null outside an ASP.NET host.
                    request.GetRequestContext().Principal = principal;
                    Thread.CurrentPrincipal = principal;
                    if (HttpContext.Current != null) HttpContext.Current.User = principal;
                }
            }
            return await base.SendAsync(request, cancellationToken);
        }

        private static HttpResponseMessage GrantToken(HttpRequestMessage request, string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Parses the form body. A pair without '=' or with an empty name is dropped, and a
            // repeated key keeps its last value. For example,
            // grant_type=password&username=u1&password=a%2Bb gives the password a+b.
            foreach (string pair in body.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) form[HttpUtility.UrlDecode(pair.Substring(0, eq))] = HttpUtility.UrlDecode(pair.Substring(eq + 1));
            }
            string grantType, username, password;
            form.TryGetValue("grant_type", out grantType);
            form.TryGetValue("username", out username);
            form.TryGetValue("password", out password);
            // A missing grant_type is null here, so it also gets unsupported_grant_type.
            if (grantType != "password")
            {
                return Error(request, "unsupported_grant_type", "Only the password grant is supported.");
            }
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
            {
                // This is the same error a failed lookup gives.
                return Error(request, "invalid_grant", "The user name or password is incorrect.");
            }

            Dictionary<string, object> answer = new Dictionary<string, object>();
            List<Claim> claims = new List<Claim>();
            MT_Customerinfo_DAL customerDAL = new MT_Customerinfo_DAL();
            // The first lookup uses the password exactly as sent. When it finds no customer (id
            // 0), the encrypted form is tried, since Encrypt is deterministic and matches a stored
            // value.
            CustomerLoginDetails customer = customerDAL.GetCustomerLoginInfo(username, password);
            if (customer.customer_id == 0)
            {
                customer = customerDAL.GetCustomerLoginInfo(username, StaticUtility.Encrypt(password));
            }
            if (customer.customer_id > 0)
            {
                // ClaimTypes.Name makes identity.Name the user name; the same value goes under the
                // plain username claim that getUserName reads.
                claims.Add(new Claim(ClaimTypes.Name, customer.username));
                claims.Add(new Claim("username", customer.username));
                claims.Add(new Claim("customerid", customer.customer_id.ToString()));
                claims.Add(new Claim("roleid", "2"));
                claims.Add(new Claim(ClaimTypes.Role, customer.role));
                answer["userName"] = customer.username;
                answer["customer_id"] = customer.customer_id.ToString();
                answer["name"] = customer.name;
                answer["role"] = customer.role;
                answer["screen"] = customer.screen;
            }
            else
            {
                // Staff are looked up only with the encrypted password.
                AdminLoginDetails admin = new MT_AdminInfo_DAL().GetAdminLoginInfo(username, StaticUtility.Encrypt(password));
                if (admin.admin_portal_login_id == 0)
                {
                    return Error(request, "invalid_grant", "The user name or password is incorrect.");
                }
                claims.Add(new Claim(ClaimTypes.Name, admin.userid));
                claims.Add(new Claim("username", admin.userid));
                // For staff, the customerid claim carries the admin login id.
                claims.Add(new Claim("customerid", admin.admin_portal_login_id.ToString()));
                claims.Add(new Claim("roleid", admin.role_id.ToString()));
                claims.Add(new Claim(ClaimTypes.Role, admin.role));
                answer["userName"] = admin.userid;
                answer["admin_portal_login_id"] = admin.admin_portal_login_id.ToString();
                answer["name"] = admin.name;
                answer["role"] = admin.role;
                answer["role_id"] = admin.role_id.ToString();
                answer["pwd_changed"] = admin.pwd_changed.ToString();
            }

            // The expiry is in UTC and is compared with DateTime.UtcNow in ReadToken.
            DateTime expires = DateTime.UtcNow.Add(Lifetime);
            Dictionary<string, object> token = new Dictionary<string, object>();
            token["access_token"] = WriteToken(claims, expires);
            token["token_type"] = "bearer";
            token["expires_in"] = (long)Lifetime.TotalSeconds;
            // Account fields are added after the three token fields; the keys never overlap, so
            // none is overwritten.
            foreach (KeyValuePair<string, object> item in answer) token[item.Key] = item.Value;
            return Json(request, HttpStatusCode.OK, token);
        }

        private static string WriteToken(List<Claim> claims, DateTime expires)
        {
            // Each claim becomes a [type, value] pair. The expiry is appended as an exp pair
            // holding UTC ticks.
            List<string[]> data = claims.Select(c => new[] { c.Type, c.Value }).ToList();
            data.Add(new[] { "exp", expires.Ticks.ToString() });
            byte[] protectedBytes = MachineKey.Protect(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data)), Purpose);
            // The URL-token form is base64 with URL-safe characters and a trailing padding-count
            // digit, so it fits in a header without escaping.
            return HttpServerUtility.UrlTokenEncode(protectedBytes);
        }

        private static ClaimsPrincipal ReadToken(string token)
        {
            try
            {
                byte[] bytes = MachineKey.Unprotect(HttpServerUtility.UrlTokenDecode(token), Purpose);
                List<string[]> data = JsonConvert.DeserializeObject<List<string[]>>(Encoding.UTF8.GetString(bytes));
                // First throws if there is no exp pair; the catch below turns that into null.
                string[] exp = data.First(d => d[0] == "exp");
                if (new DateTime(long.Parse(exp[1]), DateTimeKind.Utc) < DateTime.UtcNow) return null;
                // exp is left out of the claims. The non-empty authentication type "Bearer" makes
                // IsAuthenticated true.
                ClaimsIdentity identity = new ClaimsIdentity(data.Where(d => d[0] != "exp").Select(d => new Claim(d[0], d[1])), "Bearer");
                return new ClaimsPrincipal(identity);
            }
            catch (Exception)
            {
                // Bad encoding, a different machine key or purpose, altered bytes, bad JSON or a
                // bad exp value all end here as no principal.
                return null;
            }
        }

        private static HttpResponseMessage Error(HttpRequestMessage request, string error, string description)
        {
            // Gives an OAuth-style error body with status 400.
            return Json(request, HttpStatusCode.BadRequest, new Dictionary<string, object> { { "error", error }, { "error_description", description } });
        }

        private static HttpResponseMessage Json(HttpRequestMessage request, HttpStatusCode status, object value)
        {
            HttpResponseMessage response = new HttpResponseMessage(status);
            response.Content = new StringContent(JsonConvert.SerializeObject(value), Encoding.UTF8, "application/json");
            // no-cache keeps token responses out of caches.
            response.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
            return response;
        }
    }
}
