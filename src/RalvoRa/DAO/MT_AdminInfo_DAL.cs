/*
 * Wraps the admin portal's stored procedures behind internal methods, each building a fresh
 * DBManager from DBConstants.ConnectionString, packing its arguments into named IDbDataParameter
 * values and running one procedure named in SpConstants. Passwords go through
 * StaticUtility.Encrypt before registration and before both reset procedures, while the login
 * lookup forwards its password unchanged. Reader-based methods get the open connection back
 * through an out parameter and close the reader and then the connection in finally. The class
 * holds no fields, so nothing is shared between calls and the methods can run in any order.
 */
using DataAccessHandler;
using RalvoRa.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalvoRa.DAO
{
    public class MT_AdminInfo_DAL
    {
        #region Admin Authentication

        /// <summary>
        /// Inserts a new admin account and maps the procedure's reply to a code: 1 when no error
        /// text comes back, 2 otherwise; database exceptions are rethrown to the caller after
        /// cleanup.
        /// </summary>
        internal int RegisterAdminUser(MT_AdminInfo objAdminInfo)
        {
            //Begin of Code to Register New User
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            IDbConnection connection = null;
            IDataReader dr = null;

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_name", objAdminInfo.name, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_user_id", objAdminInfo.username, DbType.String));
            // Only the encrypted password is sent, and the reset methods below encrypt the same
            // way, so stored values stay comparable.
            parameters.Add(dbManager.CreateParameter("@p_password", StaticUtility.Encrypt(objAdminInfo.password), DbType.String));
            // role_id and ds_id are declared as Int16 here and in UpdateAdminUser, while the list
            // queries send the ds id as Int32.
            parameters.Add(dbManager.CreateParameter("@p_role_id", objAdminInfo.role_id, DbType.Int16));
            parameters.Add(dbManager.CreateParameter("@p_ds_id", objAdminInfo.ds_id, DbType.Int16));
            parameters.Add(dbManager.CreateParameter("@p_update_by", objAdminInfo.updated_by, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_status", objAdminInfo.status, DbType.Boolean));
            // The creation time comes from the application server's local clock, not from the
            // database.
            parameters.Add(dbManager.CreateParameter("@p_created_on", System.DateTime.Now, DbType.DateTime));
            parameters.Add(dbManager.CreateParameter("@p_otp", objAdminInfo.otp, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_otp_status", objAdminInfo.otp_status, DbType.Boolean));
            parameters.Add(dbManager.CreateParameter("@p_user_authentication", objAdminInfo.user_authentication, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_user_image_url", objAdminInfo.user_image_url, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_email", objAdminInfo.email, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_phone_no", objAdminInfo.phone_no, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_address_1", objAdminInfo.address_1, DbType.String));
            string retVal = string.Empty;
            try
            {
                dr = dbManager.GetDataReader(SpConstants.sp_add_admin_signup, System.Data.CommandType.StoredProcedure, parameters.ToArray(), out connection);

                // Each row overwrites retVal, so only the last row's text decides the result; with
                // no rows retVal stays empty and the call counts as success.
                while (dr.Read())
                {
                    // The @LID column goes through text and Convert.ToInt32, so a non-numeric or
                    // empty value throws FormatException, which the catch rethrows after finally
                    // runs.
                    int LID = Convert.ToInt32(dr["@LID"].ToString());
                    retVal = dr["@retVal"].ToString();
                }

                // Example: a last row whose @retVal is empty returns 1; any non-empty text returns
                // 2, whatever it says.
                if (retVal == "") return 1; //1=Success
                else
                    return 2; //Some error occurred
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                // The reader is closed before its connection; GetDataReader hands the connection
                // out separately, and it stays open until CloseConnection here.
                dr.Close();
                dbManager.CloseConnection(connection);
            }
            //End of Code to Register New user
        }
        /// <summary>
        /// Rewrites the profile fields of the row picked by admin_portal_login_id; the password is
        /// not among the parameters, so it is changed only through the reset methods.
        /// </summary>
        internal void UpdateAdminUser(MT_AdminInfo objAdminInfo)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            parameters.Add(dbManager.CreateParameter("@p_admin_portal_login_id", objAdminInfo.admin_portal_login_id, DbType.Int32));
            parameters.Add(dbManager.CreateParameter("@p_name", objAdminInfo.name, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_user_id", objAdminInfo.username, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_role_id", objAdminInfo.role_id, DbType.Int16));
            parameters.Add(dbManager.CreateParameter("@p_ds_id", objAdminInfo.ds_id, DbType.Int16));
            parameters.Add(dbManager.CreateParameter("@p_update_by", objAdminInfo.updated_by, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_status", objAdminInfo.status, DbType.Boolean));
            parameters.Add(dbManager.CreateParameter("@p_otp", objAdminInfo.otp, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_otp_status", objAdminInfo.otp_status, DbType.Boolean));
            parameters.Add(dbManager.CreateParameter("@p_user_authentication", objAdminInfo.user_authentication, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_user_image_url", objAdminInfo.user_image_url, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_email", objAdminInfo.email, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_phone_no", objAdminInfo.phone_no, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_address_1", objAdminInfo.address_1, DbType.String));

            try
            {
                dbManager.Update(SpConstants.sp_update_admin_user_info, System.Data.CommandType.StoredProcedure, parameters.ToArray());
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Sets a new encrypted password for the account with the given admin_portal_login_id and
        /// returns the procedure's single scalar result as text.
        /// </summary>
        internal string ResetAdminUser_Password(MT_AdminInfo objAdminInfo)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();

            parameters.Add(dbManager.CreateParameter("@p_admin_portal_login_id", objAdminInfo.admin_portal_login_id, DbType.Int32));
            parameters.Add(dbManager.CreateParameter("@p_password", StaticUtility.Encrypt(objAdminInfo.password), DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_update_by", objAdminInfo.updated_by, DbType.String));

            try
            {
                return dbManager.GetScalarValue(SpConstants.sp_reset_admin_user_password, System.Data.CommandType.StoredProcedure, parameters.ToArray()).ToString();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Generates an OTP through MT_Customerinfo_DAL, texts it to mobileNo, then stores it
        /// against the admin login with otp_status false.
        /// </summary>
        void Send_Update_OTP(string mobileNo, int AdminUserLoginId, string updatedBy)
        {
            try
            {

                DBManager dbManager = new DBManager(DBConstants.ConnectionString);
                MT_Customerinfo_DAL objddl = new MT_Customerinfo_DAL();
                var OTP = objddl.getOTP();

                // The SMS goes out before the insert: if sending throws, nothing is stored; if the
                // insert throws, the code has already been sent.
                objddl.Send_SMS(mobileNo, OTP, "YOUR_SMS_TEMPLATE_ID");

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();

                parameters.Add(dbManager.CreateParameter("@p_admin_portal_login_id", AdminUserLoginId, DbType.Int32));
                // The mobile number is passed as the user id parameter.
                parameters.Add(dbManager.CreateParameter("@p_user_id", mobileNo, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_otp", OTP, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_otp_status", false, DbType.Boolean));

                dbManager.Insert(SpConstants.sp_update_admin_otp, System.Data.CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception)
            {
                throw;
            }            
        }

        /// <summary>
        /// Looks up an admin by user id and password, passing both unchanged, and fills one
        /// AdminLoginDetails from the result.
        /// </summary>
        internal AdminLoginDetails GetAdminLoginInfo(string username, string pwd)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@user_id", username, DbType.String));
            parameters.Add(dbManager.CreateParameter("@pwd", pwd, DbType.String));


            IDbConnection connection = null;
            // The reader is opened before the try, so if GetDataReader throws, the finally with
            // its Close calls does not run.
            IDataReader dr = dbManager.GetDataReader(SpConstants.sp_get_admin_login_info, System.Data.CommandType.StoredProcedure, parameters.ToArray(), out connection);
            try
            {
                AdminLoginDetails objAdminUserResponse = new AdminLoginDetails();
                // Each row overwrites every field, so the last row wins; with no rows the object
                // comes back with its default field values.
                while (dr.Read())
                {
                    // A DBNull here or in role_id turns into an empty string and int.Parse throws
                    // FormatException; a DBNull in password_change_done makes Convert.ToBoolean
                    // throw InvalidCastException.
                    objAdminUserResponse.admin_portal_login_id = int.Parse(dr["admin_portal_login_id"].ToString());
                    objAdminUserResponse.name = dr["name"].ToString();
                    objAdminUserResponse.userid = dr["user_id"].ToString();
                    objAdminUserResponse.role = dr["role"].ToString();
                    objAdminUserResponse.role_id = int.Parse(dr["role_id"].ToString());
                    objAdminUserResponse.pwd_changed = Convert.ToBoolean(dr["password_change_done"]);
                }
                return objAdminUserResponse;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                dr.Close();
                dbManager.CloseConnection(connection);
            }
        }

        /// <summary>
        /// Stores the encrypted new password for user_id and returns the password column from the
        /// procedure's reply.
        /// </summary>
        internal string Reset_pwd(string user_id, string new_pwd)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            IDbConnection connection = null;
            IDataReader dr = null;
            string response = string.Empty;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@user_id", user_id, DbType.String));
                parameters.Add(dbManager.CreateParameter("@new_pwd", StaticUtility.Encrypt(new_pwd), DbType.String));

                dr = dbManager.GetDataReader(SpConstants.sp_update_admin_reset_pwd, System.Data.CommandType.StoredProcedure, parameters.ToArray(), out connection);

                // The last row's password becomes the response; useId is read but not used
                // further; with no rows the method returns an empty string.
                while (dr.Read())
                {
                    string useId = dr["user_id"].ToString();
                    string password = dr["password"].ToString();
                    response = password;
                }

                return response;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                dr.Close();
                dbManager.CloseConnection(connection);
            }
        }

        #endregion

        #region Get Role And User List

        /// <summary>
        /// Asks whether a role may open a page, deciding on the first row returned.
        /// </summary>
        internal bool getAuthPage(string pageName, string role)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            IDbConnection connection = null;
            IDataReader dr = null;
            bool auth = false;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_pageName", pageName, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_role", role, DbType.String));

                dr = dbManager.GetDataReader(SpConstants.sp_get_auth_page_info, System.Data.CommandType.StoredProcedure, parameters.ToArray(), out connection);

                while (dr.Read())
                {
                    // The id is compared as text, so only the exact string "0" denies access; any
                    // other value, including an empty string from DBNull, grants it.
                    if (dr["id"].ToString() == "0")
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                // Reached only when no row comes back, giving false.
                return auth;
            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                dr.Close();
                dbManager.CloseConnection(connection);
            }
        }
        /// <summary>
        /// Returns every role with no parameters; the first table, if any, is renamed RoleList, and
        /// an empty set is returned unchanged.
        /// </summary>
        internal DataSet getRolesLIst()
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            var dsResult = dbManager.GetDataSet(SpConstants.sp_get_roles, System.Data.CommandType.StoredProcedure, null);
            if (dsResult.Tables.Count > 0)
            {
                dsResult.Tables[0].TableName = "RoleList";
            }


            return dsResult;
        }
        /// <summary>
        /// Lists the admin users for one ds id.
        /// </summary>
        internal DataSet getAdminUserLIst(int dsID)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_ds_id", dsID, DbType.Int32));

            var dsResult = dbManager.GetDataSet(SpConstants.sp_get_admin_user_list, System.Data.CommandType.StoredProcedure, parameters.ToArray());
            if (dsResult.Tables.Count > 0)
            {
                // The user list's first table is named RoleList, the same name the role and
                // inactive user lists use.
                dsResult.Tables[0].TableName = "RoleList";
            }
            return dsResult;
        }
        /// <summary>
        /// Same as getAdminUserLIst but runs the procedure for inactive users, with the same
        /// RoleList table name.
        /// </summary>
        internal DataSet getInactiveAdminUserLIst(int dsId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_ds_id", dsId, DbType.Int32));
            var dsResult = dbManager.GetDataSet(SpConstants.sp_get_inactive_admin_user_list, System.Data.CommandType.StoredProcedure, parameters.ToArray());
            if (dsResult.Tables.Count > 0)
            {
                dsResult.Tables[0].TableName = "RoleList";
            }
            return dsResult;
        }
        /// <summary>
        /// Deactivates the admin login with the given id, recording the remarks and who made the
        /// change.
        /// </summary>
        internal void deactivateUser(int adminPortalLoginId, string remarks, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_admin_portal_login_id", adminPortalLoginId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_remarks", remarks, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));

                dbManager.Update(SpConstants.sp_admin_user_deactivate, System.Data.CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Get Customer List
        /// <summary>
        /// Searches customers by name and phone number, both passed as given; the first result
        /// table is renamed CustomerList.
        /// </summary>
        internal DataSet getCustomerLIst(string customerName, string PhoneNo)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_customer_name", customerName, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_phone_no", PhoneNo, DbType.String));
            var dsResult = dbManager.GetDataSet(SpConstants.sp_get_customer_list_by_search, System.Data.CommandType.StoredProcedure, parameters.ToArray());
            if (dsResult.Tables.Count > 0)
            {
                dsResult.Tables[0].TableName = "CustomerList";
            }
            return dsResult;
        }
        #endregion
    }
}
