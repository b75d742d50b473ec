using System.Web;

/// <summary>
/// Summary description for ErrorMessage
/// </summary>

namespace RalvoRa.DAO
{
    public class ErrorMessage
    {
        public string error { get; set; }
        public string error_description { get; set; }
    }
}
