/*
 * Acknowledges each POST to the ecwind webhook route with an empty 200 response, whatever the body
 * contains. An exception path returns a 500 carrying an ErrorMessage.
 */
using System.Web.Http;
using System.Collections.Generic;
using RalvoRa.DAO;
using System;
using System.Net;

namespace RalvoRa.Controllers
{
    public class MT_WebhookController : ApiController
    {
        [HttpPost, Route("api/webhooks/ecwind_receiver_hook")]
        public IHttpActionResult ecwind_webhook([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                ReturnMessage objReturnMessage = new ReturnMessage();

                objReturnMessage.retMessage = "success";

                // StatusCode sends only the status line with no body, so the caller sees a bare
                // 200.
                return this.StatusCode(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                // Same error shape as the report endpoints: error is InternalServerError and
                // error_description includes the exception text.
                ErrorMessage objErr = new ErrorMessage();
                objErr.error = "InternalServerError";
                objErr.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErr);
            }
        }
    }
}
