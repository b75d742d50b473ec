/*
 * Fetches report data for orders, cancellations, institution summaries and feedback by running
 * stored procedures through DBManager. Each method builds its own DBManager from
 * DBConstants.ConnectionString, passes its date and id filters as parameters, and names the
 * returned tables so callers can read them by name. Any exception from the database call is
 * rethrown to the caller.
 */
using DataAccessHandler;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;


namespace RalvoRa.DAO
{
    public class MT_Reports_DAL
    {
        /// <summary>
        /// Requires the procedure to return at least two result sets. Whenever any table comes
        /// back, Tables[1] is renamed as well, and with only one result set that line throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal DataSet getOrdersReport(DateTime reportDt_from, DateTime reportDt_to, int dsId, int activityCenterId)
        {

            try
            {
                DBManager dBManager = new DBManager(DBConstants.ConnectionString);
                List<IDbDataParameter> _params = new List<IDbDataParameter>();

                // Both ends of the range are sent as full DateTime values, time of day included.
                // The procedure decides whether the end date is inclusive.
                _params.Add(dBManager.CreateParameter("@p_date_from", reportDt_from, DbType.DateTime));
                _params.Add(dBManager.CreateParameter("@p_date_to", reportDt_to, DbType.DateTime));
                _params.Add(dBManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
                _params.Add(dBManager.CreateParameter("@p_activity_center_id", activityCenterId, DbType.Int32));

                DataSet dataset = dBManager.GetDataSet(SpConstants.sp_orders_report, CommandType.StoredProcedure, _params.ToArray());
                if (dataset.Tables.Count > 0)
                {
                    dataset.Tables[0].TableName = "OrdersReport";
                    dataset.Tables[1].TableName = "OrdersSummaryReport";
                }
                return dataset;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lists cancelled orders in a date range for one dsId, in a table named CancelledOrders.
        /// </summary>
        internal DataSet getCancelledOrdersList(DateTime reportDt_From, DateTime reportDt_To, int dsId)
        {

            try
            {
                DBManager dBManager = new DBManager(DBConstants.ConnectionString);
                List<IDbDataParameter> _params = new List<IDbDataParameter>();

                _params.Add(dBManager.CreateParameter("@p_date_from", reportDt_From, DbType.DateTime));
                _params.Add(dBManager.CreateParameter("@p_date_to", reportDt_To, DbType.DateTime));
                _params.Add(dBManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));

                DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_cancelled_orders_list, CommandType.StoredProcedure, _params.ToArray());
                if (dataset.Tables.Count > 0)
                {
                    dataset.Tables[0].TableName = "CancelledOrders";
                }
                return dataset;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Covers a single date. The first table gets the name InstituionSummary, spelled that way,
        /// and callers must use that exact spelling.
        /// </summary>
        internal DataSet getInstitutionOrdersSummary(DateTime reportDt, int kitchenId, int activityCenterId)
        {
            try
            {
                DBManager dBManager = new DBManager(DBConstants.ConnectionString);
                List<IDbDataParameter> _params = new List<IDbDataParameter>();

                _params.Add(dBManager.CreateParameter("@p_date", reportDt, DbType.DateTime));
                _params.Add(dBManager.CreateParameter("@p_kitchen_id", kitchenId, DbType.Int32));
                _params.Add(dBManager.CreateParameter("@p_activity_center_id", activityCenterId, DbType.Int32));

                DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_institution_order_summary, CommandType.StoredProcedure, _params.ToArray());
                if (dataset.Tables.Count > 0)
                {
                    dataset.Tables[0].TableName = "InstituionSummary";
                }
                return dataset;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Takes the same parameters as getInstitutionOrdersSummary but sends them to the feedback
        /// procedure, and the first table becomes FeedbackReport.
        /// </summary>
        internal DataSet getFeedbackReport(DateTime reportDt, int kitchenId, int activityCenterId)
        {
            try
            {
                DBManager dBManager = new DBManager(DBConstants.ConnectionString);
                List<IDbDataParameter> _params = new List<IDbDataParameter>();

                _params.Add(dBManager.CreateParameter("@p_date", reportDt, DbType.DateTime));
                _params.Add(dBManager.CreateParameter("@p_kitchen_id", kitchenId, DbType.Int32));
                _params.Add(dBManager.CreateParameter("@p_activity_center_id", activityCenterId, DbType.Int32));

                DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_feedback_report, CommandType.StoredProcedure, _params.ToArray());
                if (dataset.Tables.Count > 0)
                {
                    dataset.Tables[0].TableName = "FeedbackReport";
                }
                return dataset;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
