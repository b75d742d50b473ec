/*
 * Carries a message text and a numeric value back to callers.
 */
using System.Web;

namespace RalvoRa.DAO
{
    public class ReturnMessage
    {
        public string retMessage { get; set; }
        public double retVal { get; set; }
    }
}
