/*
 * Reads the connection string named RalvoRa from Web.config on each access; if that entry is
 * missing, the getter throws NullReferenceException.
 */
using System.Web.Configuration;

namespace DataAccessHandler
{
    public static class DBConstants
    {
        public static string ConnectionString
        {
            get { return WebConfigurationManager.ConnectionStrings["RalvoRa"].ConnectionString; }
        }
    }
}
