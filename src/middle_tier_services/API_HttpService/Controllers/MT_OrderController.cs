/*
 * Exposes four POST cart endpoints that read a customer_id from a JSON string dictionary, parse it
 * as an integer and answer with a ReturnMessage whose retMessage is "success". The endpoints share
 * no state, and each request builds its own reply object. Parsing is the only check on the input.
 * A missing key, non-numeric text or a null body raises an exception, and the catch blocks rethrow
 * it unchanged to the Web API pipeline.
 */
using System;
using System.Web.Http;
using System.Collections.Generic;

using RalvoRa.DAO;
using Newtonsoft.Json;
using Razorpay.Api;

namespace RalvoRa.Controllers
{
    public class MT_OrderController : ApiController
    {
        [HttpPost, Route("api/add_to_cart_finger_print")]
        public IHttpActionResult Add_to_cart_finger_print([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                ReturnMessage objReturnMessage = new ReturnMessage();

                // Throws KeyNotFoundException when customer_id is absent, and FormatException or
                // OverflowException for text such as "abc" or "99999999999". Any of these skips
                // the success reply.
                int CustomerID = Int32.Parse(dictCustomer["customer_id"]);

                objReturnMessage.retMessage = "success";

                return Ok(objReturnMessage);
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace. The exception leaves the action
                // unhandled, so the framework builds the error response.
                throw;
            }
        }

        [HttpPost, Route("api/add_to_cart")]
        public IHttpActionResult Add_to_cart([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                ReturnMessage objReturnMessage = new ReturnMessage();

                // Same parsing rule as above: a bad or missing customer_id ends the request before
                // the reply is returned.
                int CustomerID = Int32.Parse(dictCustomer["customer_id"]);

                objReturnMessage.retMessage = "success";

                return Ok(objReturnMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        [HttpPost, Route("api/cart_info_finger_print")]
        public IHttpActionResult Cart_info_finger_print([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                ReturnMessage objReturnMessage = new ReturnMessage();

                // Same parsing rule: the request fails before "success" is returned unless
                // customer_id holds integer text.
                int CustomerID = Int32.Parse(dictCustomer["customer_id"]);

                objReturnMessage.retMessage = "success";

                return Ok(objReturnMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }

        [HttpPost, Route("api/cart_info")]
        public IHttpActionResult Cart_info([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                ReturnMessage objReturnMessage = new ReturnMessage();

                // Same parsing rule as the other cart endpoints.
                int CustomerID = Int32.Parse(dictCustomer["customer_id"]);

                objReturnMessage.retMessage = "success";

                return Ok(objReturnMessage);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
