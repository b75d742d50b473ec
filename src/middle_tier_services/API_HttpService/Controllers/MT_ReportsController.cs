/*
 * Serves four report queries to callers in the sa or admin roles. Each action parses ids and dates
 * from a JSON string dictionary and passes them to a new MT_Reports_DAL. It returns the resulting
 * DataSet directly, so the column names chosen by the data layer become the JSON shape. Any
 * failure, whether parsing or database, is caught and turned into a 500 response carrying an
 * ErrorMessage. Body keys differ between endpoints, so callers must match each one exactly.
 */
using System.Web.Http;
using System.Collections.Generic;
using System;
using RalvoRa.DAO;
using System.Data;
using System.Net;

namespace RalvoRa.Controllers
{
    public class MT_ReportsController : ApiController
    {
        /// <summary>
        /// Only authenticated callers in role sa or admin reach the body; others are rejected with
        /// 401 before any parsing happens.
        /// </summary>
        [Authorize(Roles = "sa,admin")]
        [HttpPost, Route("api/get_order_reports")]
        public IHttpActionResult Get_Order_Reports([FromBody] Dictionary<string, string> dictCustomer)
        {
            try {
                // ds_id is required. If it is absent or holds non-integer text, control goes to
                // the catch and the caller gets a 500 reply.
                int distriuted_id = int.Parse(dictCustomer["ds_id"]);

                // This endpoint reads report_dt_from and report_dt_to, while the cancelled-orders
                // endpoint reads order_dt_from and order_dt_to. DateTime.Parse follows the
                // server's current culture, so a form such as yyyy-MM-dd avoids day/month swaps.
                DateTime order_dt_from = DateTime.Parse(dictCustomer["report_dt_from"]);
                DateTime order_dt_to = DateTime.Parse(dictCustomer["report_dt_to"]);

                MT_Reports_DAL objMT_Reports = new MT_Reports_DAL();

                // The fourth argument is fixed at 0 for every call from this action. The DataSet
                // is serialized as returned, one JSON array per table.
                DataSet dsRetSet = objMT_Reports.getOrdersReport(order_dt_from, order_dt_to, distriuted_id, 0);

                return Ok(dsRetSet);
            }
            catch (Exception ex)
            {
                // Parse errors and data-layer exceptions both end here. The reply is a 500 whose
                // error_description includes the exception message.
                ErrorMessage objErr = new ErrorMessage();
                objErr.error = "InternalServerError";
                objErr.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErr);
            }
        }

        [Authorize(Roles = "sa,admin")]
        [HttpPost, Route("api/get_cancelled_order_reports")]
        public IHttpActionResult Get_Cancelled_Order_Reports([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                int distriuted_id = int.Parse(dictCustomer["ds_id"]);

                // Unlike Get_Order_Reports, the range keys here are order_dt_from and order_dt_to.
                DateTime order_dt_from = DateTime.Parse(dictCustomer["order_dt_from"]);
                DateTime order_dt_to = DateTime.Parse(dictCustomer["order_dt_to"]);

                MT_Reports_DAL objMT_Reports = new MT_Reports_DAL();

                DataSet dsRetSet = objMT_Reports.getCancelledOrdersList(order_dt_from, order_dt_to, distriuted_id);

                return Ok(dsRetSet);
            }
            catch (Exception ex)
            {
                ErrorMessage objErr = new ErrorMessage();
                objErr.error = "InternalServerError";
                objErr.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErr);
            }
        }

        [Authorize(Roles = "sa,admin")]
        [HttpPost, Route("api/get_institution_order_summary")]
        public IHttpActionResult Get_Institution_Order_Summary([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                // Both kitchen_id and activity_center_id are required, and the report covers the
                // single day given in report_dt.
                int kitchen_id = int.Parse(dictCustomer["kitchen_id"]);
                int activity_center_id = int.Parse(dictCustomer["activity_center_id"]);

                DateTime report_dt = DateTime.Parse(dictCustomer["report_dt"]);

                MT_Reports_DAL objMT_Reports = new MT_Reports_DAL();

                DataSet dsRetSet = objMT_Reports.getInstitutionOrdersSummary(report_dt, kitchen_id, activity_center_id);

                return Ok(dsRetSet);
            }
            catch (Exception ex)
            {
                ErrorMessage objErr = new ErrorMessage();
                objErr.error = "InternalServerError";
                objErr.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErr);
            }
        }

        [Authorize(Roles = "sa,admin")]
        [HttpPost, Route("api/get_feedback_reports")]
        public IHttpActionResult Get_Feedback_Reports([FromBody] Dictionary<string, string> dictCustomer)
        {
            try
            {
                int kitchen_id = int.Parse(dictCustomer["kitchen_id"]);
                // The activity center filter is always 0 here, so only kitchen_id and report_dt
                // come from the body.
                int activity_center_id = 0;                

                DateTime report_dt = DateTime.Parse(dictCustomer["report_dt"]);

                MT_Reports_DAL objMT_Reports = new MT_Reports_DAL();

                DataSet dsRetSet = objMT_Reports.getFeedbackReport(report_dt, kitchen_id, activity_center_id);

                return Ok(dsRetSet);
            }
            catch (Exception ex)
            {
                ErrorMessage objErr = new ErrorMessage();
                objErr.error = "InternalServerError";
                objErr.error_description = "Something went wrong in this request. internal exception: " + ex.Message;
                return Content(HttpStatusCode.InternalServerError, objErr);
            }
        }
    }
}
