/*
 * Adds the token and bearer handler to every request ahead of routing, then maps the token route
 * and the attribute routes.
 */
using RalvoRa.OAuth;
using System.Web.Http;

namespace RalvoRa
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Token endpoint (POST /api/token) and bearer authentication
            config.MessageHandlers.Add(new Mt_AuthoriszationServiceProvider());
            config.Routes.MapHttpRoute("token", "api/token");

            config.MapHttpAttributeRoutes();
        }
    }
}
