/*
 * Reads menu, delivery, article, subscription and cart data by running stored procedures through
 * DBManager and handing back the DataSet. Each method opens its own DBManager from
 * DBConstants.ConnectionString, packs its arguments into IDbDataParameter values, and calls
 * GetDataSet with a procedure name from SpConstants. Where a result set comes back, most methods
 * rename only the first table so callers can find it by name, and any further tables keep the
 * names GetDataSet gave them. The one write, Update_Delivery_Area_Suggest, uses a data reader
 * instead and returns an id. No state is kept between calls.
 */
using DataAccessHandler;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

namespace RalvoRa.DAO
{
    public class MT_MenuInfoDAL
    {
        /// <summary>
        /// When the procedure returns no result set, the DataSet is handed back empty and no table
        /// is renamed.
        /// </summary>
        internal DataSet GetDeliveryAreaList()
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_delivery_area_list, CommandType.StoredProcedure);
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "DeliveryAreaList";
            }
            return dataset;
        }

        internal int Update_Delivery_Area_Suggest(string delivery_area, string updated_by)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            // GetDataReader fills conn through ref, so the finally block can close the same
            // connection that the reader uses.
            IDbConnection conn = null;
            IDataReader dataReader = null;

            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_area_name", delivery_area, DbType.String));
            // The timestamp comes from the web server's local clock, not from the database.
            _params.Add(dBManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));
            _params.Add(dBManager.CreateParameter("@p_updated_by", updated_by, DbType.String));

            int ret = 0;
            try
            {

                dataReader = dBManager.GetDataReader(SpConstants.sp_add_update_delivery_area_suggest_info, CommandType.StoredProcedure, _params.ToArray(), ref conn);

                // If several rows come back, each one overwrites ret, so the last row's value is
                // returned. int.Parse throws FormatException on a non-integer value, and that
                // exception reaches the caller after the finally block runs.
                while (dataReader.Read())
                {
                    ret = int.Parse(dataReader["@LID"].ToString());
                }
                return ret;
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                // The reader is closed before the connection because it reads through that
                // connection.
                dataReader.Close();
                dBManager.CloseConnection(conn);
            }

        }

        /// <summary>
        /// Only the first table is renamed, to BannerImageList.
        /// </summary>
        internal DataSet GetBannerImageLIst()
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_banner_image_list, CommandType.StoredProcedure);
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "BannerImageList";
            }
            return dataset;
        }

        internal DataSet GetArticleList()
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_articles_info, CommandType.StoredProcedure);
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "ArticleList";
            }
            return dataset;
        }

        /// <summary>
        /// Looks up one article by id. The id goes out as a 16-bit parameter, and unlike the list
        /// methods no table is renamed, so callers must read the tables by position.
        /// </summary>
        internal DataSet GetArticleDetailInfo(int articleId)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_articleId", articleId, DbType.Int16));

            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_articles_detail_info, CommandType.StoredProcedure, _params.ToArray());
            return dataset;
        }

        /// <summary>
        /// Returns stores for a city, filtered by role and user. It runs the kitchen list procedure
        /// but names the first table DeliveryStoreList.
        /// </summary>
        internal DataSet GetDsList(int roleId, string userId, string cityName)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_city", cityName, DbType.String));
            // roleId is sent as a 16-bit value.
            _params.Add(dBManager.CreateParameter("@p_role_id", roleId, DbType.Int16));
            _params.Add(dBManager.CreateParameter("@p_user_id", userId, DbType.String));


            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_kitchen_list, CommandType.StoredProcedure, _params.ToArray());
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "DeliveryStoreList";
            }
            return dataset;
        }

        /// <summary>
        /// Only cityName and kitchenId reach the procedure. roleId and userId are accepted but not
        /// sent.
        /// </summary>
        internal DataSet GetActivityCenterList(int roleId, string userId, string cityName, int kitchenId)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_city", cityName, DbType.String));
            _params.Add(dBManager.CreateParameter("@p_kitchen_id", kitchenId, DbType.Int32));

            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_activity_center_list, CommandType.StoredProcedure, _params.ToArray());
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "ActivityCenterList";
            }
            return dataset;
        }

        internal DataSet GetRecommendedMenuList(int mdsId)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            // The argument is sent under the parameter name @p_msId.
            _params.Add(dBManager.CreateParameter("@p_msId", mdsId, DbType.Int32));

            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_recommended_menu, CommandType.StoredProcedure, _params.ToArray());
            if (dataset.Tables.Count > 0)
            {
                // Columns.Remove throws ArgumentException when a column is absent, so the
                // procedure must return both miid and menu_id. After this step both columns are
                // gone from the returned table.
                dataset.Tables[0].Columns.Remove("miid");
                dataset.Tables[0].Columns.Remove("menu_id");
                dataset.Tables[0].TableName = "MenuList";
            }
            return dataset;
        }

        internal DataSet GetSubscriptionPatternInfo()
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_subscription_pattern, CommandType.StoredProcedure);
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "Pattern_List";
            }
            return dataset;
        }

        /// <summary>
        /// Runs the same procedure as GetMenuList, but it always sends 0 as the customer id instead
        /// of customerId and sends no kitchen id. The first table is named PromoMenuList rather
        /// than MenuList.
        /// </summary>
        internal DataSet GetPromoMenuList(int customerId, string thumbPrint, int cartId)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_customer_id", 0, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));
            _params.Add(dBManager.CreateParameter("@p_cart_id", cartId, DbType.Int32));

            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_menu_list, CommandType.StoredProcedure, _params.ToArray());
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "PromoMenuList";
            }
            return dataset;
        }

        /// <summary>
        /// Passes all four arguments to the menu list procedure. It names the first table MenuList,
        /// the same name that GetMenuList_v2 and GetMenuInfoById use, so callers can read any of
        /// the three the same way.
        /// </summary>
        internal DataSet GetMenuList(int customerId, string thumbPrint, int cartId, int kitchenId)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));
            _params.Add(dBManager.CreateParameter("@p_cart_id", cartId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_kitchen_id", kitchenId, DbType.Int32));

            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_menu_list, CommandType.StoredProcedure, _params.ToArray());
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "MenuList";
            }
            return dataset;
        }

        /// <summary>
        /// Has the same shape as GetMenuList but runs the v2 procedure and passes dsId in place of
        /// a kitchen id.
        /// </summary>
        internal DataSet GetMenuList_v2(int customerId, string thumbPrint, int cartId, int dsId)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));
            _params.Add(dBManager.CreateParameter("@p_cart_id", cartId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));

            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_menu_list_v2, CommandType.StoredProcedure, _params.ToArray());
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "MenuList";
            }
            return dataset;
        }

        /// <summary>
        /// Adds the menu summary id to the GetMenuList_v2 arguments, and the first table is named
        /// MenuInfo.
        /// </summary>
        internal DataSet GetMenuDetailInfo(int customerId, string thumbPrint, int cartId, int dsId, int MenuSummaryId)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));
            _params.Add(dBManager.CreateParameter("@p_cart_id", cartId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_MS_Id", MenuSummaryId, DbType.Int32));

            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_menu_details, CommandType.StoredProcedure, _params.ToArray());
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "MenuInfo";
            }
            return dataset;
        }

        /// <summary>
        /// Sends only the customer id and thumbprint, and the first table is named
        /// OrderBookedDatesList.
        /// </summary>
        internal DataSet GetOrderBookedDates(int customerId, string thumbPrint)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));

            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_order_booked_dates, CommandType.StoredProcedure, _params.ToArray());
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "OrderBookedDatesList";
            }
            return dataset;
        }

        /// <summary>
        /// Adds mkiId to the GetMenuList arguments and names the result MenuList, like the list
        /// methods.
        /// </summary>
        internal DataSet GetMenuInfoById(int customerId, string thumbPrint, int cartId, int kitchenId, int mkiId)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));
            _params.Add(dBManager.CreateParameter("@p_cart_id", cartId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_kitchen_id", kitchenId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_mki_id", mkiId, DbType.Int32));

            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_menu_info_by_id, CommandType.StoredProcedure, _params.ToArray());
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "MenuList";
            }
            return dataset;
        }

        /// <summary>
        /// Returns the add-on menus for one menu summary id in a table named Addon_MenuList.
        /// </summary>
        internal DataSet Get_AddOn_Menu_by_MenuSummaryId(int menuSummaryId)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_menu_summary_id", menuSummaryId, DbType.Int32));

            DataSet dataset = dBManager.GetDataSet(SpConstants.sp_get_addon_menu_by_menu_summary_id, CommandType.StoredProcedure, _params.ToArray());
            if (dataset.Tables.Count > 0)
            {
                dataset.Tables[0].TableName = "Addon_MenuList";
            }
            return dataset;
        }

        /// <summary>
        /// Cart tables keep the names GetDataSet gave them, so callers index them by position.
        /// </summary>
        internal DataSet GetUserCartInfo(int customerId, string thumbPrint)
        {
            DBManager dBManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> _params = new List<IDbDataParameter>();

            _params.Add(dBManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
            _params.Add(dBManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));

            DataSet ds = dBManager.GetDataSet(SpConstants.sp_get_user_cart_info, CommandType.StoredProcedure, _params.ToArray());

            return ds;
        }
    }
}
