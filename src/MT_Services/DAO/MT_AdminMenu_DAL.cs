/*
 * Wraps a set of stored procedures for an admin back office covering menus, kitchen price, slot
 * and tax mappings, delivery areas, orders, dispatch, payment links, kitchens, institutions and
 * holidays. Read methods call DBManager.GetDataSet with a parameter array and give the first
 * result table a fixed name so callers can look it up by name. Write methods call GetDataReader,
 * which hands back the open connection through a ref argument. They read a returned id or status
 * string from the rows, then close the reader and that connection in a finally block. The class
 * holds no fields, so calls share no state and need no set order.
 */
using DataAccessHandler;
using RalvoRa.Models;
using System;
using System.Collections.Generic;
using System.Data;

namespace RalvoRa.DAO
{
    /// <summary>
    /// Stateless data-access class. Each method builds its own DBManager from
    /// DBConstants.ConnectionString and its own parameter list, so no connection or parameter
    /// object is reused between calls. Parameter names and DbTypes must match what each stored
    /// procedure declares.
    /// </summary>
    public class MT_AdminMenu_DAL
    {
        /// <summary>
        /// Runs the category procedure with no parameters, passing null instead of an empty array.
        /// The first result table is renamed "CategoryList", and that name is what callers must use
        /// to read it.
        /// </summary>
        internal DataSet getFoodCategoryList()
        {
            string strQuery;

            strQuery = SpConstants.sp_get_food_category;

            DataSet dsFoodCat = new DBManager(DBConstants.ConnectionString).GetDataSet(strQuery, CommandType.StoredProcedure, null);
            // The rename happens only when the procedure returned at least one table, because
            // Tables[0] on an empty collection would throw. An empty DataSet is still returned as
            // is, so callers must check Tables.Count themselves.
            if (dsFoodCat.Tables.Count > 0)
                dsFoodCat.Tables[0].TableName = "CategoryList";
            return (dsFoodCat);
        }

        /// <summary>
        /// Same shape as getFoodCategoryList: no parameters, and the first table becomes
        /// "MenuSectionList" when present.
        /// </summary>
        internal DataSet getMenuSectionList()
        {
            string strQuery;

            strQuery = SpConstants.sp_get_menu_section;

            DataSet dsMenuSeq = new DBManager(DBConstants.ConnectionString).GetDataSet(strQuery, CommandType.StoredProcedure, null);
            if (dsMenuSeq.Tables.Count > 0)
                dsMenuSeq.Tables[0].TableName = "MenuSectionList";
            return (dsMenuSeq);
        }

        /// <summary>
        /// Returns the menu summary list with no filter, with the first table named
        /// "AdminMenuList". Its per-menu counterpart is getAdminMenuInfo.
        /// </summary>
        internal DataSet getAdminMenuList()
        {
            string strQuery;

            strQuery = SpConstants.sp_get_menu_summary_info;

            DataSet dsAdminMenuList = new DBManager(DBConstants.ConnectionString).GetDataSet(strQuery, CommandType.StoredProcedure, null);
            if (dsAdminMenuList.Tables.Count > 0)
                dsAdminMenuList.Tables[0].TableName = "AdminMenuList";
            return (dsAdminMenuList);
        }


        internal DataSet getAdminMenuInfo(int menuId)
        {
            string strQuery;
            // The list gathers parameters and is turned into an array by ToArray only at call
            // time, because GetDataSet takes an array.
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_menu_summary_info_by_id;

            // The parameter is created by the same DBManager instance that then runs the query.
            // This keeps creation and execution on one provider.
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_menu_id", menuId, DbType.Int32));
            DataSet dsAdminMenuInfo = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (dsAdminMenuInfo.Tables.Count > 0)
                dsAdminMenuInfo.Tables[0].TableName = "AdminMenuInfo";
            return (dsAdminMenuInfo);
        }

        /// <summary>
        /// Returns the kitchen price rows for one menu, with the first table named
        /// "MenuDsPriceInfo". Writes to this data go through Add_Update_Menu_Kitchen_Price_Info.
        /// </summary>
        internal DataSet getMenuDsPriceList(int menuId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_menu_kitchen_price_list;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_menu_id", menuId, DbType.Int32));
            DataSet dsMenuDsPriceInfo = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (dsMenuDsPriceInfo.Tables.Count > 0)
                dsMenuDsPriceInfo.Tables[0].TableName = "MenuDsPriceInfo";
            return (dsMenuDsPriceInfo);
        }
        /// <summary>
        /// Returns add-on menu rows for the given menuId, with the first table named
        /// "AdminAddonMenuList". Add_Update_Menu_AddOn is the matching write.
        /// </summary>
        internal DataSet getAdminAddonMenuList(int menuId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_admin_addon_menu_list;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_menu_id", menuId, DbType.Int32));
            DataSet dsAdminAddonMenuList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (dsAdminAddonMenuList.Tables.Count > 0)
                dsAdminAddonMenuList.Tables[0].TableName = "AdminAddonMenuList";
            return (dsAdminAddonMenuList);
        }
        internal int Add_Update_Admin_Menu_info(MT_MenuInfo objAdminMenuInfo)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            // Every field of the model is sent unchanged. No validation or defaulting happens
            // here, so null strings in the model go straight to CreateParameter.
            parameterList.Add(dbManager.CreateParameter("@p_menu_id", objAdminMenuInfo.menu_id, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_menu_name", objAdminMenuInfo.menu_name, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_menu_description", objAdminMenuInfo.menu_description, DbType.String));
            // Category and section ids are declared Int16, so their values must fit in
            // -32768..32767 for the provider to accept them.
            parameterList.Add(dbManager.CreateParameter("@p_meal_category_id", objAdminMenuInfo.meal_category_id, DbType.Int16));
            parameterList.Add(dbManager.CreateParameter("@p_menu_section_id", objAdminMenuInfo.menu_section_id, DbType.Int16));
            parameterList.Add(dbManager.CreateParameter("@p_meal_type", objAdminMenuInfo.meal_type, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_is_add_on", objAdminMenuInfo.is_add_on, DbType.Boolean));
            parameterList.Add(dbManager.CreateParameter("@p_status", objAdminMenuInfo.status, DbType.Boolean));
            parameterList.Add(dbManager.CreateParameter("@p_update_by", objAdminMenuInfo.update_by, DbType.String));
            // created_on comes from the server's local clock at call time, not from the model. Two
            // calls a second apart therefore send different timestamps even for identical data.
            parameterList.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));
           
            int LID = 0;
            string errorMessage = string.Empty;
            string retVal = string.Empty;

            try
            {
                // GetDataReader opens the connection and returns it through the ref argument. That
                // is why connection starts as null and the finally block can close it.
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_menu_summary, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                // Every returned row overwrites LID, so when the procedure returns several rows
                // only the last one decides the result.
                while (reader.Read())
                {
                    // The status check is an exact, case-sensitive string compare against
                    // "success". On success @LID must hold an integer string, or int.Parse throws
                    // a FormatException that propagates after the finally block runs.
                    if (reader["@p_status"].ToString() == "success")
                        LID = int.Parse(reader["@LID"].ToString());
                    else
                        LID = -1;
                }
                // Stays 0 when the reader yields no rows. Callers can tell "no row" (0) apart from
                // "procedure reported failure" (-1).
                return LID;
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the same exception with its stack trace intact. The catch
                // adds no handling, but the finally block below still runs first.
                throw;
            }
            finally
            {
                // The reader is closed before its connection. The connection is then released
                // through DBManager rather than directly.
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal int Add_Admin_Menu_Media_Info(int menuMeddiaInfoId, int menuId, string imgPth, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_menu_media_info_id", menuMeddiaInfoId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_menu_id", menuId, DbType.Int32));
            // Tag name and thumbnail are always sent as null, and only the full image path comes
            // from the caller. The active flag below is fixed to true for every row written here.
            parameterList.Add(dbManager.CreateParameter("@p_menu_tag_name", null, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_thumb_img", null, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_real_img", imgPth, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_active", true, DbType.Boolean));
            parameterList.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));

            int LID = 0;
            string errorMessage = string.Empty;

            try
            {
                // A non-integer @LID makes int.Parse throw. The exception reaches the caller only
                // after the reader and connection are closed.
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_menu_media_info, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    LID = int.Parse(reader["@LID"].ToString());
                }
                return LID;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal int Add_Admin_DS_Media_Info(int Ds_Id, string imgPth, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_ds_id", Ds_Id, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_ds_img_pth", imgPth, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_update_by", updatedBy, DbType.String));

            int LID = 0;
            string errorMessage = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_kitchen_image, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    LID = int.Parse(reader["@LID"].ToString());
                }
                return LID;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal int Add_Admin_ds_Tax_Info(int taxMappingId, int dsId, short taxId, string unit, double tax_val, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_tax_charges_ds_mapping_id", taxMappingId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_tax_id", taxId, DbType.Int16));
            parameterList.Add(dbManager.CreateParameter("@p_charge_unit", unit, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_charge_value", tax_val, DbType.Double));
            parameterList.Add(dbManager.CreateParameter("@p_description", null, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_tax_rule", null, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));

            int LID = 0;
            string errorMessage = string.Empty;
            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_kitchen_tax_mapping, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    LID = int.Parse(reader["@LID"].ToString());
                    // @retMsg is read from each row along with @LID, so both columns must exist in
                    // the result or the indexer throws. Only LID is returned to the caller.
                    retVal = reader["@retMsg"].ToString();
                }
                return LID;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }


        internal string updateMenuAvailDays(int mdsId, string avail_days, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_menu_ds_info_id", mdsId, DbType.Int32));
            // avail_days is passed as a single string. Its format is not checked here, so whatever
            // the caller composed reaches the procedure unchanged.
            parameterList.Add(dbManager.CreateParameter("@p_days_available", avail_days, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
          
            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_update_menu_kitchen_info_avail_days, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    // The @retVal column must be present in every returned row, or the indexer
                    // throws inside the try. The finally block still closes the reader and
                    // connection.
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }


        internal string Add_Update_Menu_Kitchen_Price_Info(string strParams, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            // strParams is forwarded without parsing. A malformed list is detected only by the
            // procedure, if at all.
            parameterList.Add(dbManager.CreateParameter("@_list", strParams, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_update_by", updatedBy, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));

            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_menu_kitchen_price_info, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal string Add_Update_Menu_Kitchen_Slot_Info(string strParams, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@_list", strParams, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_update_by", updatedBy, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));

            string retVal = string.Empty;

            try
            {
                // The whole batch goes in one procedure call over one connection, so the C# side
                // makes one round trip however many entries the list holds.
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_menu_kitchen_slot_info, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        /// <summary>
        /// Batch save for add-on menu links, with the same shape as the price and slot saves.
        /// getAdminAddonMenuList reads the resulting rows.
        /// </summary>
        internal string Add_Update_Menu_AddOn(string strParams, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@_list", strParams, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_update_by", updatedBy, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));

            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_addon_menu_info, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }
        /// <summary>
        /// Returns a kitchen's orders for a date, with the first table named "AdminOrderList".
        /// orderDate is sent as a full DateTime, so any time-of-day part reaches the procedure
        /// unchanged.
        /// </summary>
        internal DataSet getAdminOrderList(int dsId, DateTime orderDate)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_orders_kitchen_admin;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_order_date", orderDate, DbType.DateTime));
            DataSet adminOrderList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminOrderList.Tables.Count > 0)
                adminOrderList.Tables[0].TableName = "AdminOrderList";
            return (adminOrderList);
        }

        /// <summary>
        /// Returns all delivery areas with no filter, passing null for the parameter array. The
        /// first table is named "AdminDeliveryAreaList".
        /// </summary>
        internal DataSet getAdminDeliveryAreaList()
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_admin_delivery_area_list;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            
            DataSet getAdminDeliveryAreaList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, null);
            if (getAdminDeliveryAreaList.Tables.Count > 0)
                getAdminDeliveryAreaList.Tables[0].TableName = "AdminDeliveryAreaList";
            return (getAdminDeliveryAreaList);
        }

        internal string Add_Update_Delivery_Area_Info(int da_Id, string areaName, string city, string pinCode, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_delievry_area_id", da_Id, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_area_name", areaName, DbType.String));
            // The sub-area field is always sent as an empty string rather than null.
            parameterList.Add(dbManager.CreateParameter("@p_sub_area_info", string.Empty, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_city", city, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_pin_code", pinCode, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));

            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_delivery_area_info, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal string Deactivate_Delivery_Area_Info(int da_Id, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_delievry_area_id", da_Id, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
           
            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_deactivate_delivery_area, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        /// <summary>
        /// Returns a per-menu order summary for a kitchen and date, scoped by the admin user id.
        /// The first table is named "AdminMenuOrderSummary".
        /// </summary>
        internal DataSet getAdminMenuOrderSummmary(int dsId, DateTime orderDate, string user_id)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_menu_order_summary;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_date", orderDate, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_admin_user_id", user_id, DbType.String));
            DataSet adminMenuOrderSummary = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminMenuOrderSummary.Tables.Count > 0)
                adminMenuOrderSummary.Tables[0].TableName = "AdminMenuOrderSummary";
            return (adminMenuOrderSummary);
        }

        /// <summary>
        /// Takes only the kitchen id and no date parameter. The first table is named
        /// "AdminTodayMenuList".
        /// </summary>
        internal DataSet getAdminTodayMenuList(int dsId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_todays_menu_list;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));

            DataSet adminTodayMenuList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminTodayMenuList.Tables.Count > 0)
                adminTodayMenuList.Tables[0].TableName = "AdminTodayMenuList";
            return (adminTodayMenuList);
        }

        /// <summary>
        /// Returns trending menus for a kitchen as of dt, with the first table named
        /// "AdminTrendingMenuList".
        /// </summary>
        internal DataSet getAdminTrendingMenuList(int dsId, DateTime dt)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_trending_menu;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_date", dt, DbType.DateTime));

            DataSet adminTrendingMenuList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminTrendingMenuList.Tables.Count > 0)
                adminTrendingMenuList.Tables[0].TableName = "AdminTrendingMenuList";
            return (adminTrendingMenuList);
        }

        /// <summary>
        /// The table name "AdminSalesAggregateInfo" does not follow the method name, so callers
        /// must read it by that exact name.
        /// </summary>
        internal DataSet getAdmin_Aggregate_Sales_Info(int dsId, DateTime dt)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_admin_aggregate_order_info;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_date", dt, DbType.DateTime));

            DataSet adminAggregateSalesInfo = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminAggregateSalesInfo.Tables.Count > 0)
                adminAggregateSalesInfo.Tables[0].TableName = "AdminSalesAggregateInfo";
            return (adminAggregateSalesInfo);
        }

        /// <summary>
        /// Returns orders for the kitchen order ticket view, filtered by admin user, kitchen and
        /// date. The first table is named "AdminKOTOrderList".
        /// </summary>
        internal DataSet getAdmin_DSOT_Orderlist(string adminUserId, int dsId, DateTime dt)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_orderslist_for_kot;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_admin_user_id", adminUserId, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_date", dt, DbType.DateTime));

            DataSet adminKOTOrderList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminKOTOrderList.Tables.Count > 0)
                adminKOTOrderList.Tables[0].TableName = "AdminKOTOrderList";
            return (adminKOTOrderList);
        }

        /// <summary>
        /// Same filters as getAdmin_DSOT_Orderlist plus an activity center id sent as Int32. The
        /// first table is named "AdminKOTOrderDispatchList".
        /// </summary>
        internal DataSet getAdmin_DSOT_Order_Dispatchlist(string adminUserId, int dsId, DateTime dt, int activityCenterId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_orders_kot_dispacthed;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_admin_user_id", adminUserId, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_date", dt, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_activity_center_id", activityCenterId, DbType.Int32));

            DataSet adminKOTOrderDispatchList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminKOTOrderDispatchList.Tables.Count > 0)
                adminKOTOrderDispatchList.Tables[0].TableName = "AdminKOTOrderDispatchList";
            return (adminKOTOrderDispatchList);
        }

        /// <summary>
        /// Returns orders waiting for dispatch for one admin user, kitchen and date, with the first
        /// table named "AdminPendingDispatchList". Update_Dispatch_Status is the write that moves
        /// an order on from this list.
        /// </summary>
        internal DataSet getAdmin_Pending_Dispatchlist(string adminUserId, int dsId, DateTime dt)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_dispatch_pending_list;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_admin_user_id", adminUserId, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_date", dt, DbType.DateTime));
            
            DataSet adminPendingDispatchList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminPendingDispatchList.Tables.Count > 0)
                adminPendingDispatchList.Tables[0].TableName = "AdminPendingDispatchList";
            return (adminPendingDispatchList);
        }

        /// <summary>
        /// Returns the delivery people for a kitchen as seen by the given admin user, with the
        /// first table named "DeliveryPersonList". An id from this list is what
        /// Update_Dispatch_Status takes as deliveryPersonId.
        /// </summary>
        internal DataSet getDeliveryPersonlist(string adminUserId, int dsId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_delivery_person_list;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_admin_user_id", adminUserId, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));

            DataSet deliveryPersonlist = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (deliveryPersonlist.Tables.Count > 0)
                deliveryPersonlist.Tables[0].TableName = "DeliveryPersonList";
            return (deliveryPersonlist);
        }

        internal DataSet getAdmin_Pending_Deliverylist(string adminUserId, int dsId, DateTime dt, DateTime to_dt)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_delivery_pending_list;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_admin_user_id", adminUserId, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_date", dt, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_to_date", to_dt, DbType.DateTime));

            DataSet adminPendingDeliveryList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminPendingDeliveryList.Tables.Count > 0)
                adminPendingDeliveryList.Tables[0].TableName = "AdminPendingDeliveryList";
            return (adminPendingDeliveryList);
        }

        /// <summary>
        /// Same parameters and range handling as the pending delivery list, but runs the
        /// delivered-list procedure. The first table is named "AdminDeliveredList".
        /// </summary>
        internal DataSet getAdmin_Deliveredlist(string adminUserId, int dsId, DateTime dt, DateTime to_dt)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_delivered_list;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_admin_user_id", adminUserId, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_date", dt, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_to_date", to_dt, DbType.DateTime));

            DataSet adminDeliveredList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminDeliveredList.Tables.Count > 0)
                adminDeliveredList.Tables[0].TableName = "AdminDeliveredList";
            return (adminDeliveredList);
        }

        /// <summary>
        /// Returns tax and charge mappings for one kitchen, with the first table named "DsTaxList".
        /// Rows are written by Add_Admin_ds_Tax_Info.
        /// </summary>
        internal DataSet getAdmin_DsTaxChargesList(int dsId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_kitchen_tax_charges_list;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));

            DataSet dsTaxList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (dsTaxList.Tables.Count > 0)
                dsTaxList.Tables[0].TableName = "DsTaxList";
            return (dsTaxList);
        }

        /// <summary>
        /// Returns the kitchen's time slots, with the first table named "DsSlots". Single slots are
        /// saved through Add_Update_Admin_ds_Slot_info.
        /// </summary>
        internal DataSet getAdmin_DsSlots(int dsId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_kicthen_slots;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));

            DataSet dsSlots = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (dsSlots.Tables.Count > 0)
                dsSlots.Tables[0].TableName = "DsSlots";
            return (dsSlots);
        }

        /// <summary>
        /// Returns holiday periods for a kitchen, with the first table named "HolidayInfo".
        /// Add_Update_Admin_Ds_Holiday_info writes them.
        /// </summary>
        internal DataSet getAdmin_Ds_HolidayInfo(int dsId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_kitchen_holiday_list;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));

            DataSet dsHolidayInfo = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (dsHolidayInfo.Tables.Count > 0)
                dsHolidayInfo.Tables[0].TableName = "HolidayInfo";
            return (dsHolidayInfo);
        }

        /// <summary>
        /// Unlike the other readers it returns a plain string: the days_available value of the
        /// first row only.
        /// </summary>
        internal string getAdmin_DsMenuAvailDays(int menuDsInfoId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_menu_avail_days;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_menu_ds_info_id", menuDsInfoId, DbType.Int32));

            DataSet dsMenuAvailDays = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            // Both the table and a row must exist before indexing, or the call would throw. With
            // no result it returns an empty string, and a database null in the column also becomes
            // an empty string via DBNull.ToString.
            if (dsMenuAvailDays.Tables.Count > 0 && dsMenuAvailDays.Tables[0].Rows.Count > 0)
                return dsMenuAvailDays.Tables[0].Rows[0]["days_available"].ToString();
            else
                return string.Empty;
        }

        /// <summary>
        /// Returns slot mappings for one menu-kitchen record. Despite the local variable's name,
        /// the first table is named "KitchenMenuSlots".
        /// </summary>
        internal DataSet getAdmin_DsMenuSlots(int menuDsInfoId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_mki_slot_mappings;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_menu_ds_info_id", menuDsInfoId, DbType.Int32));

            DataSet dsMenuAvailDays = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (dsMenuAvailDays.Tables.Count > 0)
                dsMenuAvailDays.Tables[0].TableName = "KitchenMenuSlots";
            return (dsMenuAvailDays);
        }

        /// <summary>
        /// Returns orders for one customer id, with the first table named "OrdersList".
        /// </summary>
        internal DataSet getAdmin_orders_by_customerid(int customerid)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_orders_by_customer_id;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_customer_id", customerid, DbType.Int32));

            DataSet dsOrdersList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (dsOrdersList.Tables.Count > 0)
                dsOrdersList.Tables[0].TableName = "OrdersList";
            return (dsOrdersList);
        }

        /// <summary>
        /// Runs with no parameters and names the first table "TaxMaster". Its rows are the source
        /// for the taxId passed to Add_Admin_ds_Tax_Info.
        /// </summary>
        internal DataSet getAdmin_TaxMasterInfo()
        {
            string strQuery;

            strQuery = SpConstants.sp_get_tax_master_info;
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet dsTaxList = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, null);
            if (dsTaxList.Tables.Count > 0)
                dsTaxList.Tables[0].TableName = "TaxMaster";
            return (dsTaxList);
        }

        /// <summary>
        /// Returns order details by order id for the payment-link flow, with the first table named
        /// "order_plink".
        /// </summary>
        internal DataSet getAdmin_Order_Detail(int orderId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_order_info_plink;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            parameterList.Add(dbManager.CreateParameter("@p_order_id", orderId, DbType.Int32));
            DataSet dsOrderDetail = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (dsOrderDetail.Tables.Count > 0)
                dsOrderDetail.Tables[0].TableName = "order_plink";
            return (dsOrderDetail);
        }

        internal string Update_Payment_link_Info(int orderId, string plinkId, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_order_id", orderId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_plink_id", plinkId, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));

            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_update_plink_info, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal string Update_Plink_Order(string plinkId, string transaction_id, string transaction_mode, DateTime tran_date, double toPay)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_plink_id", plinkId, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_transaction_id", transaction_id, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_transaction_mode", transaction_mode, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_transaction_dt", tran_date, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_to_pay", toPay, DbType.Double));
            // The updater is fixed to "plink_customer" rather than taken from a signed-in admin.
            // Rows changed through this path are therefore marked with that constant.
            parameterList.Add(dbManager.CreateParameter("@p_updated_by", "plink_customer", DbType.String));

            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_update_plink_order, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal string Update_KOTDispatch(int orderId, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_co_id", orderId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_update_by", updatedBy, DbType.String));

            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_update_kot_dispatch, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal string Update_Delivery_Status(int orderId, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_order_id", orderId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_update_by", updatedBy, DbType.String));

            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_update_delivery_status, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal string Update_Dispatch_Status(int orderId, string updatedBy, int deliveryPersonId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_order_id", orderId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_update_by", updatedBy, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_deliveryPersonId", deliveryPersonId, DbType.Int32));

            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_update_dispatch_status, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    retVal = reader["@retVal"].ToString();
                }
                return retVal;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal DataSet getKitcheninfoById(int kitchenId)
        {
            string strQuery;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            strQuery = SpConstants.sp_get_kitchen_info_by_id;

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            parameterList.Add(dbManager.CreateParameter("@p_ds_id", kitchenId, DbType.Int32));
            DataSet adminKitchenInfo = dbManager.GetDataSet(strQuery, CommandType.StoredProcedure, parameterList.ToArray());
            if (adminKitchenInfo.Tables.Count > 0)
                adminKitchenInfo.Tables[0].TableName = "AdminKitchenInfo";
            return (adminKitchenInfo);
        }

        internal int Add_Update_Admin_Kitchen_info(int ds_Id, string name, string address, string city, string pinCode, 
                                                DateTime startTime,
                                                DateTime endTime, string updatedBy, 
                                                string addsLat, string addsLang, int deliveryRadius)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_dsId", ds_Id, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_name", name, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_address_line1", address, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_address_line2", null, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_city", city, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_pin_code", pinCode, DbType.String));
            // State is sent as an empty string and country is fixed to "India" for every kitchen
            // saved here.
            parameterList.Add(dbManager.CreateParameter("@p_state", "", DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_country", "India", DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_start_time", startTime, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_close_time", endTime, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_gstn_uniqueid", null, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_ds_lat", addsLat, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_ds_long", addsLang, DbType.String));
            // deliveryRadius is an int but is declared Int16, so it must stay within -32768..32767
            // to be accepted.
            parameterList.Add(dbManager.CreateParameter("@p_delivery_radius", deliveryRadius, DbType.Int16));
            parameterList.Add(dbManager.CreateParameter("@p_update_by", updatedBy, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));

            int LID = 0;
            string errorMessage = string.Empty;
            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_kitchen_info, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    // The status column here is @retVal, not the "@p_status" column used by the
                    // menu save. Each procedure's result shape must match the column read.
                    if (reader["@retVal"].ToString() == "success")
                        LID = int.Parse(reader["@LID"].ToString());
                    else
                        LID = -1;
                }
                return LID;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal int Add_Update_Admin_ds_Slot_info(int dsId, int kwtId, DateTime startTime,
                                                DateTime endTime, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_kwt_id", kwtId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_start_time", startTime, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_close_time", endTime, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_update_by", updatedBy, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));

            int LID = 0;
            string errorMessage = string.Empty;
            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_kitchen_slots_info, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    // As in the kitchen save, only the last row counts. A "success" row with a
                    // non-integer @LID makes int.Parse throw.
                    if (reader["@retVal"].ToString() == "success")
                        LID = int.Parse(reader["@LID"].ToString());
                    else
                        LID = -1;
                }
                return LID;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal int Add_Update_Institution_info(int activityCenterId, string Instiname, string address, string city, string state, string pinCode, string contactNo, string shortName, string updatedBy, int kitchenId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_activity_centre_id", activityCenterId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_name", Instiname, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_address_1", address, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_areainfo", null, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_city", city, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_pin_code", pinCode, DbType.String));
            // Unlike the kitchen save, state comes from the caller here. Country is still fixed to
            // "India", and area info and email are always null.
            parameterList.Add(dbManager.CreateParameter("@p_state", state, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_country", "India", DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_email_1", null, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_phone_1", contactNo, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_short_name", shortName, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_kitchen_id", kitchenId, DbType.Int32));

            int LID = 0;
            string errorMessage = string.Empty;
            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_activity_center, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    if (reader["@retVal"].ToString() == "success")
                        LID = int.Parse(reader["@LID"].ToString());
                    else
                        LID = -1;
                }
                return LID;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }

        internal int Add_Update_Admin_Ds_Holiday_info(int DsHId, int dsId, string reason, DateTime fromDt, DateTime toDt, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection connection = null;
            IDataReader reader = null;
            List<IDbDataParameter> parameterList = new List<IDbDataParameter>();

            parameterList.Add(dbManager.CreateParameter("@p_ds_holiday_id", DsHId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            parameterList.Add(dbManager.CreateParameter("@p_start_from", fromDt, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_start_to", toDt, DbType.DateTime));
            parameterList.Add(dbManager.CreateParameter("@p_reason", reason, DbType.String));
            // updatedBy is sent as the creator field, @p_created_by, rather than an update field.
            // This holds even when an existing holiday id is passed.
            parameterList.Add(dbManager.CreateParameter("@p_created_by", updatedBy, DbType.String));
            parameterList.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));

            int LID = 0;
            string errorMessage = string.Empty;
            string retVal = string.Empty;

            try
            {
                reader = dbManager.GetDataReader(SpConstants.sp_add_update_kitchen_holiday_info, CommandType.StoredProcedure, parameterList.ToArray(), ref connection);
                while (reader.Read())
                {
                    if (reader["@retVal"].ToString() == "success")
                        LID = int.Parse(reader["@LID"].ToString());
                    else
                        LID = -1;
                }
                return LID;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                reader.Close();
                dbManager.CloseConnection(connection);
            }
        }
    }
}
