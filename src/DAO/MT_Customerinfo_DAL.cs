/*
 * Handles data access for customer accounts, one-time passwords, addresses, favourites, carts,
 * promo codes, orders, payments, refunds, subscriptions, feedback and notifications. Each method
 * creates its own DBManager from DBConstants.ConnectionString, fills a list of named parameters
 * and runs one stored procedure named in SpConstants. It returns the result as reader-built
 * objects, a scalar string, a DataTable or a DataSet. The class keeps no fields, so calls share no
 * state. Several flows go past the database: registration and password reset generate an OTP, text
 * it and then store it. Order, refund, top-up and cancellation calls send SMS through
 * Send_SMS_Generic after the database step, and one order-cancel path also stores and pushes a
 * notification.
 */
using DataAccessHandler;
using RalvoRa.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace RalvoRa.DAO
{
    /// <summary>
    /// Holds no instance fields, so every method stands alone and can be called in any order.
    /// Methods that use a data reader close the reader and then the connection in a finally block.
    /// Methods that use GetDataSet, GetDataTable, GetScalarValue, Insert or Update never touch the
    /// connection here. The many catch blocks that only contain a bare throw pass the original
    /// exception up with its stack trace unchanged.
    /// </summary>
    public class MT_Customerinfo_DAL
    {

       

        internal string[] RegisterCustomer(MT_CustomerInfo objCustomerInfo, string mobileMake, string mobileModel, string fcmId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            IDbConnection dbConnection = null;
            IDataReader dataReader = null;
            // Slots stay null until a row is read, so callers must handle null entries when the
            // procedure returns nothing.
            string[] strRetXml = new string[3];
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@first_name", objCustomerInfo.first_name, DbType.String));
            parameters.Add(dbManager.CreateParameter("@last_name", objCustomerInfo.last_name, DbType.String));
            parameters.Add(dbManager.CreateParameter("@email_1", objCustomerInfo.email_1, DbType.String));
            parameters.Add(dbManager.CreateParameter("@phone_1", objCustomerInfo.phone_1, DbType.String));
            parameters.Add(dbManager.CreateParameter("@status", objCustomerInfo.status, DbType.Boolean));
            // created_on is taken from the server's local clock at call time, not from
            // objCustomerInfo.
            parameters.Add(dbManager.CreateParameter("@created_on", DateTime.Now, DbType.DateTime));
            parameters.Add(dbManager.CreateParameter("@updated_by", objCustomerInfo.updated_by, DbType.String));
            parameters.Add(dbManager.CreateParameter("@customer_img_url", objCustomerInfo.customer_img_url, DbType.String));
            parameters.Add(dbManager.CreateParameter("@customer_authentication", objCustomerInfo.customer_authentication, DbType.String));
            parameters.Add(dbManager.CreateParameter("@role_id", objCustomerInfo.role_id, DbType.Int16));
            parameters.Add(dbManager.CreateParameter("@pwd", objCustomerInfo.pwd, DbType.String));

            // l_id stays 0 unless a row is read, and the OTP step below is gated on it being
            // nonzero.
            int l_id = 0;
            try
            {
                dataReader = dbManager.GetDataReader(SpConstants.sp_add_customer_registration, CommandType.StoredProcedure, parameters.ToArray(), ref dbConnection);

                while (dataReader.Read())
                {
                    // int.Parse throws FormatException if @LID comes back empty or non-numeric,
                    // including DBNull, whose ToString is empty. The exception reaches the bare
                    // throw below, and the finally block still closes the reader and connection.
                    l_id = int.Parse(dataReader["@LID"].ToString());
                    strRetXml[0] = dataReader["@LID"].ToString();
                    strRetXml[1] = dataReader["CustID"].ToString();
                    strRetXml[2] = dataReader["Existing_CustID"].ToString();
                }

                //send otp
                if (l_id != 0)
                {
                    // Chooses the existingOTP flag from the CustID text. For example, CustID "0"
                    // sends with false, while CustID "57" or any other text sends with true. The
                    // comparison is an exact string match, so "00" or " 0" would take the true
                    // branch.
                    if (strRetXml[1] == "0")
                    {
                        Send_Update_OTP(objCustomerInfo.phone_1, l_id, objCustomerInfo.first_name, mobileMake, mobileModel, fcmId, false);
                    }
                    else
                    {
                        Send_Update_OTP(objCustomerInfo.phone_1, l_id, objCustomerInfo.first_name, mobileMake, mobileModel, fcmId, true);
                    }

                }
                // The return comes after the OTP step, so an exception from Send_Update_OTP, such
                // as a failed SMS, propagates and the caller never receives the ids even though
                // the registration procedure has already run.
                return strRetXml;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                // Closes the reader before releasing the connection through DBManager, in that
                // order, on both the success and the exception path.
                dataReader.Close();
                dbManager.CloseConnection(dbConnection);
            }
        }


        internal string[] Admin_Add_UpdateCustomer(MT_CustomerInfo objCustomerInfo, string mobileMake, string mobileModel, string fcmId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            IDbConnection dbConnection = null;
            IDataReader dataReader = null;
            string[] strRetXml = new string[3];
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@first_name", objCustomerInfo.first_name, DbType.String));
            parameters.Add(dbManager.CreateParameter("@last_name", objCustomerInfo.last_name, DbType.String));
            parameters.Add(dbManager.CreateParameter("@email_1", objCustomerInfo.email_1, DbType.String));
            parameters.Add(dbManager.CreateParameter("@phone_1", objCustomerInfo.phone_1, DbType.String));
            parameters.Add(dbManager.CreateParameter("@status", objCustomerInfo.status, DbType.Boolean));
            parameters.Add(dbManager.CreateParameter("@created_on", DateTime.Now, DbType.DateTime));
            parameters.Add(dbManager.CreateParameter("@updated_by", objCustomerInfo.updated_by, DbType.String));
            parameters.Add(dbManager.CreateParameter("@customer_img_url", objCustomerInfo.customer_img_url, DbType.String));
            parameters.Add(dbManager.CreateParameter("@customer_authentication", objCustomerInfo.customer_authentication, DbType.String));
            parameters.Add(dbManager.CreateParameter("@role_id", objCustomerInfo.role_id, DbType.Int16));
            parameters.Add(dbManager.CreateParameter("@pwd", objCustomerInfo.pwd, DbType.String));

            int l_id = 0;
            try
            {
                dataReader = dbManager.GetDataReader(SpConstants.sp_add_update_admin_customer_info, CommandType.StoredProcedure, parameters.ToArray(), ref dbConnection);

                while (dataReader.Read())
                {
                    // Parsing @LID here still throws on a non-numeric value even though l_id is
                    // not used afterwards, so a bad @LID makes the whole call fail.
                    l_id = int.Parse(dataReader["@LID"].ToString());
                    strRetXml[0] = dataReader["@LID"].ToString();
                    strRetXml[1] = dataReader["CustID"].ToString();
                    strRetXml[2] = dataReader["Existing_CustID"].ToString();
                }

                return strRetXml;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                dataReader.Close();
                dbManager.CloseConnection(dbConnection);
            }
        }


        internal void Send_Update_OTP(string mobileNo, int CustomerId, string updatedBy,string mobileMake = null,string mobileModel = null,string fcmId = null,bool existingOTP = false)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            string otp = string.Empty;
            // getOTP returns six distinct digits drawn from 1 to 9, for example "418263".
            otp = getOTP();
            //Send via messagging gateway
            Send_SMS(mobileNo, otp, "YOUR_OTP_FLOW_ID");
            // The SMS has already been sent before these parameters are built. Send_SMS rethrows
            // any failure, so if the gateway call fails the method exits there and no OTP row is
            // written.
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_customer_id", CustomerId, DbType.Int32));
            parameters.Add(dbManager.CreateParameter("@p_telephoneno", mobileNo, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_otp", otp, DbType.String));
            // A new OTP is always stored with status false. Verify_OTP later sends @p_curr_status
            // true for the same customer and phone.
            parameters.Add(dbManager.CreateParameter("@p_status", false, DbType.Boolean));
            parameters.Add(dbManager.CreateParameter("@p_mobile_make", mobileMake, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_mobile_model", mobileModel, DbType.String));
            // Device id and GPS coordinates are always sent as null from this method; only make,
            // model and FCM id come from the caller.
            parameters.Add(dbManager.CreateParameter("@p_device_id", null, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_gps_coordinates", null, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_fcm_registration_id", fcmId, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));
            parameters.Add(dbManager.CreateParameter("@p_created_by", updatedBy, DbType.String));

            // Insert runs the procedure without returning anything, so no confirmation of the
            // stored row reaches the caller.
            dbManager.Insert(SpConstants.sp_add_update_customer_otp_info, CommandType.StoredProcedure, parameters.ToArray());
        }

        /// <summary>
        /// Sends the customer id, phone and OTP to the verification procedure and returns the user
        /// name and decrypted password from its result. The response object is created before
        /// reading, so the method returns a non-null object with unset fields when no row matches.
        /// update_reset_password and update_change_phone_no do not do this; they return null when
        /// no row comes back.
        /// </summary>
        internal MT_CustomerInfo_ResponseMsg Verify_OTP(int customerId, string mobileNo, string otp, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection dbConnection = null;
            IDataReader dataReader = null;
            string pwd = string.Empty;
            MT_CustomerInfo_ResponseMsg responseMsg = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_telephoneno", mobileNo, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_otp", otp, DbType.Int16));
                parameters.Add(dbManager.CreateParameter("@p_curr_status", true, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));

                // dataReader stays null if GetDataReader throws, which is why the finally block
                // below checks it before closing.
                dataReader = dbManager.GetDataReader(SpConstants.sp_update_customer_otp_verification, CommandType.StoredProcedure, parameters.ToArray(), ref dbConnection);
                responseMsg = new MT_CustomerInfo_ResponseMsg();
                while (dataReader.Read())
                {
                    responseMsg.user_name= dataReader["user_name"].ToString();
                    // The stored password column is passed through StaticUtility.Decrypt before it
                    // is handed back, so the caller receives the decrypted value. With several
                    // rows, the last row's values win.
                    responseMsg.password= StaticUtility.Decrypt(dataReader["password"].ToString());
                }

                return responseMsg;
            }
            catch (Exception ex)
            {
                throw;

            }
            finally
            {
                if (dataReader != null)
                    dataReader.Close();
                dbManager.CloseConnection(dbConnection);
            }
        }



        /// <summary>
        /// Builds a six-character OTP from a cryptographic random source. Each draw maps four
        /// random bytes to an index from 1 to 9, so the digit '0' at index 0 is never picked. A
        /// digit already in the string is rejected and the draw is repeated. The result therefore
        /// always has six different digits out of nine possible ones.
        /// </summary>
        internal string getOTP()
        {
            var chars = "0123456789".ToCharArray();
            string finalString = string.Empty;
            // RandomNumberGenerator.Create gives a cryptographically strong generator, and the
            // using block disposes it after the six digits are built.
            using (var Rand = RandomNumberGenerator.Create())
            {
                // The same four-byte buffer is refilled for every draw and read as one unsigned
                // 32-bit integer.
                byte[] buffer = new byte[4];

                for (int k = 0; k < 6; k++)
                {
                    Rand.GetBytes(buffer);
                    // chars.Length - 1 is 9, so the remainder falls in 0 to 8 and the index in 1
                    // to 9. For example, a draw of 17 gives 17 % 9 = 8 and index 9, which is '9'.
                    // A draw of 4000000005 gives remainder 0 and index 1, which is '1'.
                    int r = 1 + (int)(BitConverter.ToUInt32(buffer, 0) % (uint)(chars.Length - 1));
                    // Checks whether the digit is already present in the string so far, which is
                    // what keeps every digit in the OTP unique.
                    if (!finalString.Contains(chars.GetValue(r).ToString()))
                    {
                        finalString = finalString + chars.GetValue(r);
                    }
                    else
                    {
                        // Decrementing k makes the loop redo this position, so only accepted
                        // digits count toward six. Nine candidates exist and only six are needed,
                        // so the loop always finishes, though the last picks may need several
                        // draws.
                        k--;
                    }

                }
            }

            return finalString;
        }

        /// <summary>
        /// Sends the OTP as a form-encoded POST to the SMS gateway's older HTTP endpoint, with the
        /// message text built around otp. The empty catch means any failure, from DNS to HTTP
        /// errors, returns normally and the caller gets no signal. The server's reply is read into
        /// a string but not inspected.
        /// </summary>
        internal void Send_SMS_Old(string teleno, string otp)
        {
            try
            {
                WebRequest request = WebRequest.Create("http://api.msg91.com/api/sendhttp.php");
                request.Method = "POST";

                string postData = "country=91&sender=EXKTCN&route=4&mobiles=" + teleno + "&authkey=YOUR_MSG91_AUTH_KEY&message=Thank you for registering with Example Kitchen. Your one time password is " + otp + ". Please login using the same.";

                // The body is encoded as UTF-8 and ContentLength is set from the byte count. The
                // byte count, not the character count, is what the request must declare.
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);

                request.ContentType = "application/x-www-form-urlencoded";

                request.ContentLength = byteArray.Length;
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);

                // The request stream must be closed after writing and before GetResponse so the
                // full body is sent.
                dataStream.Close();

                WebResponse response = request.GetResponse();

                // Writes the HTTP status description to the console, which is the only trace this
                // method leaves of the call's outcome.
                Console.WriteLine(((HttpWebResponse)response).StatusDescription);

                dataStream = response.GetResponseStream();

                StreamReader reader = new StreamReader(dataStream);

                string responseFromServer = reader.ReadToEnd();

                // The reader, response stream and response are closed by hand here and are not
                // closed if an earlier step throws, since there is no using or finally around
                // them.
                reader.Close();
                dataStream.Close();
                response.Close();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Sends one OTP through the gateway's JSON flow endpoint. The body is an ExpandoObject
        /// serialized by Json.NET, so the property names flow_id, mobiles and otpno become the JSON
        /// keys the gateway template receives; renaming one changes the request. Unlike
        /// Send_SMS_Old, it rethrows any failure. That is why a gateway error stops Send_Update_OTP
        /// before the OTP is stored.
        /// </summary>
        internal void Send_SMS(string teleno, string otp,string flow_id= "YOUR_OTP_FLOW_ID")
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create("https://api.msg91.com/api/v5/flow/");
                dynamic Requestdata = new ExpandoObject();
                Requestdata.flow_id = flow_id;
                // Prefixes 91 to the number, the same value the form-based sender passes as
                // country. For example, "9000000000" becomes "919000000000". A number that already
                // has the prefix would get it twice.
                Requestdata.mobiles = "91" + teleno;
                Requestdata.otpno = otp;
                var str = (string)JsonConvert.SerializeObject(Requestdata);

                // Encoding.ASCII turns any non-ASCII character into '?', so flow ids and numbers
                // must be plain ASCII. ContentLength is then taken from this byte array.
                Byte[] byteArray = Encoding.ASCII.GetBytes(str);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                // The gateway authenticates the call through the authkey header rather than a
                // field in the JSON body.
                httpWebRequest.Headers.Add("authkey", "YOUR_MSG91_AUTH_KEY");
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentLength = byteArray.Length;
                // The using block closes the request stream once the body is written, before
                // GetResponse is called.
                using (Stream dataStream = httpWebRequest.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
                // A non-success HTTP status makes GetResponse throw WebException, which the catch
                // below passes on. A success reply is read into a string and otherwise ignored.
                WebResponse response = httpWebRequest.GetResponse();
                string responseFromServer = new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
            catch (Exception ex)
            {
                // throw ex rethrows the same exception object, so callers see the gateway or
                // network error, with the stack trace starting here.
                throw ex;
            }
        }


        /// <summary>
        /// Posts to the same JSON flow endpoint as Send_SMS but sends only flow_id and mobiles with
        /// no template variables, so the chosen flow must need none. The number gets the same 91
        /// prefix, the same ASCII encoding and the same auth header, and failures are rethrown to
        /// the caller.
        /// </summary>
        internal void Send_SMS_Promotional(string teleno,string flow_id= "YOUR_PROMO_FLOW_ID")
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create("https://api.msg91.com/api/v5/flow/");
                dynamic Requestdata = new ExpandoObject();
                Requestdata.flow_id = flow_id;
                Requestdata.mobiles = "91" + teleno;
                var str = (string)JsonConvert.SerializeObject(Requestdata);
                Byte[] byteArray = Encoding.ASCII.GetBytes(str);

                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("authkey", "YOUR_MSG91_AUTH_KEY");
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentLength = byteArray.Length;

                using (Stream dataStream = httpWebRequest.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }

                WebResponse response = httpWebRequest.GetResponse();
                string responseFromServer = new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Sends any caller-built object to the JSON flow endpoint as-is, so the caller decides
        /// every JSON key. In this class, callers build an ExpandoObject with flow_id and mobiles
        /// (already prefixed with 91) plus template values such as orderno, amount or deli_time.
        /// Failures propagate, so an SMS error surfaces as an exception from CancelOrder,
        /// updateCustomerCredits, Update_order or Update_Refund after their database work is done.
        /// </summary>
        internal void Send_SMS_Generic(dynamic dynObject)
        {
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create("https://api.msg91.com/api/v5/flow/");
                // Json.NET serializes an ExpandoObject as a JSON object of its members, so any
                // member added by the caller, including numbers like orderId or paymentAmount,
                // appears in the body.
                var str = (string)JsonConvert.SerializeObject(dynObject);
                Byte[] byteArray = Encoding.ASCII.GetBytes(str);
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Headers.Add("authkey", "YOUR_MSG91_AUTH_KEY");
                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentLength = byteArray.Length;
                using (Stream dataStream = httpWebRequest.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }
                WebResponse response = httpWebRequest.GetResponse();
                string responseFromServer = new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the login procedure with the user name and password as given and copies the
        /// returned row into a CustomerLoginDetails. When no row comes back, the object is returned
        /// with its fields at their defaults; callers must tell a failed login apart by checking
        /// those fields, since nothing here throws. With several rows, the last row wins.
        /// </summary>
        internal CustomerLoginDetails GetCustomerLoginInfo(string username, string pwd)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@username", username, DbType.String));
            parameters.Add(dbManager.CreateParameter("@pwd", pwd, DbType.String));
            IDbConnection dbConnection = null;
            IDataReader dataReader = dbManager.GetDataReader(SpConstants.sp_get_customer_login_info, CommandType.StoredProcedure, parameters.ToArray(), ref dbConnection);


            try
            {
                CustomerLoginDetails d = new CustomerLoginDetails();
                while (dataReader.Read())
                {
                    // int.Parse throws FormatException when customer_id is empty or DBNull. The
                    // exception is rethrown after the reader and connection are closed.
                    d.customer_id = int.Parse(dataReader["customer_id"].ToString());
                    d.name = dataReader["name"].ToString();
                    d.username = dataReader["user_name"].ToString();
                    d.role = dataReader["role"].ToString();
                    d.screen = dataReader["navigation_screen"].ToString();
                }
                return d;
            }
            catch (Exception ex)
            {
                throw;

            }
            finally
            {
                dataReader.Close();
                dbManager.CloseConnection(dbConnection);
            }

        }

        /// <summary>
        /// Looks up reset-password details for userId and, when at least one row is found, sends an
        /// OTP using the first row. That row's user_name is used as the phone number to text, its
        /// customer_id as the customer, and its first_name as the created-by value. The table is
        /// returned as-is, so the caller gets null or an empty table, and no OTP is sent, when the
        /// user is not found.
        /// </summary>
        internal DataTable get_reset_pwd_info(string userId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataTable retDataTable = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_userid", userId, DbType.String));
                retDataTable = dbManager.GetDataTable(SpConstants.sp_get_resetpwd_info, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataTable != null && retDataTable.Rows.Count > 0)
                {

                    // Passes null for make, model and FCM id and false for existingOTP explicitly.
                    // A reset OTP therefore carries no device details, and a failed SMS throws out
                    // of this method before the table is returned.
                    Send_Update_OTP(retDataTable.Rows[0]["user_name"].ToString(), int.Parse(retDataTable.Rows[0]["customer_id"].ToString()), retDataTable.Rows[0]["first_name"].ToString(), null, null, null, false);

                }

                return retDataTable;

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the customer id and new password to the reset procedure and returns the user name
        /// and decrypted password it reports. The response object is created only inside the read
        /// loop, so the method returns null when the procedure returns no row, and callers must
        /// check for that.
        /// </summary>
        internal MT_CustomerInfo_ResponseMsg update_reset_password(int customerId, string new_password, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection dbConnection = null;
            IDataReader dataReader = null;
            string pwd = string.Empty;
            MT_CustomerInfo_ResponseMsg responseMsg = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_new_pwd", new_password, DbType.String));

                dataReader = dbManager.GetDataReader(SpConstants.sp_update_customer_reset_pwd, CommandType.StoredProcedure, parameters.ToArray(), ref dbConnection);

                while (dataReader.Read())
                {
                    responseMsg = new MT_CustomerInfo_ResponseMsg();
                    responseMsg.user_name = dataReader["user_name"].ToString();
                    // With several rows, each one creates a fresh object, so only the last row's
                    // name and password are returned.
                    responseMsg.password = StaticUtility.Decrypt(dataReader["password"].ToString());
                }


                return responseMsg;

            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                dataReader.Close();
                dbManager.CloseConnection(dbConnection);
            }
        }

        /// <summary>
        /// Returns the OTP stored for userId as text, from the last row the procedure returns, or
        /// an empty string when there is no row.
        /// </summary>
        internal string get_otp(string userId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection dbConnection = null;
            IDataReader dataReader = null;
            string retOTP = string.Empty;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_user_id", userId, DbType.String));

                dataReader = dbManager.GetDataReader(SpConstants.sp_get_otp, CommandType.StoredProcedure, parameters.ToArray(), ref dbConnection);

                while (dataReader.Read())
                {
                    retOTP = dataReader["otp"].ToString();
                }
                return retOTP;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                dataReader.Close();
                dbManager.CloseConnection(dbConnection);
            }
        }

        /// <summary>
        /// Fetches customer details by id and renames the first table to "CustomerInfo" so callers
        /// can address it by name. Both branches return the same DataSet; the result is null only
        /// if GetDataSet returns null, and it is returned unrenamed when there are no tables.
        /// </summary>
        internal DataSet GetCustomerInfo(int customerId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_get_customer_info, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerInfo";
                    return retDataSet;
                }
                return retDataSet;

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Fetches the customer's order calendar for one month of one year and returns the DataSet
        /// without renaming any table. month and year are sent as 16-bit values, so a year such as
        /// 2030 fits easily.
        /// </summary>
        internal DataSet GetOrderCalendar(int customerId, int month, int year)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_month", month, DbType.Int16));
                parameters.Add(dbManager.CreateParameter("@p_year", year, DbType.Int16));
                return dbManager.GetDataSet(SpConstants.sp_get_order_calendar, CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Same purpose as GetOrderCalendar but bounded by explicit start and end timestamps
        /// instead of a month and year. Whether the bounds are inclusive is decided by the
        /// procedure, not here.
        /// </summary>
        internal DataSet GetOrderCalendarByRange(int customerId, DateTime start, DateTime end)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_start", start, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@p_end", end, DbType.DateTime));

                return dbManager.GetDataSet(SpConstants.sp_get_order_calendar_by_range, CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Updates the device make, model and FCM registration id for a customer and returns the
        /// procedure's scalar result as text.
        /// </summary>
        internal string update_fcm_registration(int customerId, string mobileMake, string mobileModel, string fcm_id, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            string RetVal = string.Empty;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_mobile_make", mobileMake, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_mobile_model", mobileModel, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_fcm_registration_id", fcm_id, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                // The scalar is converted with ToString, so a DBNull result becomes an empty
                // string.
                RetVal = dbManager.GetScalarValue(SpConstants.sp_update_fcm_info, CommandType.StoredProcedure, parameters.ToArray()).ToString();

                return RetVal;

            }
            catch
            {
                throw;
            }
        }

        internal string update_customer_info(int customerId, string name, string email)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            string RetVal = string.Empty;

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_first_name", name, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_email", email, DbType.String));
                RetVal = dbManager.GetScalarValue(SpConstants.sp_update_customer_info, CommandType.StoredProcedure, parameters.ToArray()).ToString();

                return RetVal;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Changes the customer's user id to new_phone_no after OTP verification in the procedure,
        /// then returns the user name and decrypted password from the result. responseMsg is
        /// created per row, so null comes back when the procedure returns nothing, as in
        /// update_reset_password.
        /// </summary>
        internal MT_CustomerInfo_ResponseMsg update_change_phone_no(int customerId, string new_phone_no, string updatedBy, int otp)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            IDbConnection dbConnection = null;
            IDataReader dataReader = null;
            string retVal = string.Empty;
            MT_CustomerInfo_ResponseMsg responseMsg = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_new_user_id", new_phone_no, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_OTP", otp, DbType.Int16));

                // The new phone number is sent as @p_new_user_id, so the phone number serves as
                // the login user id here; get_reset_pwd_info likewise texts the user_name column.
                dataReader = dbManager.GetDataReader(SpConstants.sp_update_customer_change_userid, CommandType.StoredProcedure, parameters.ToArray(), ref dbConnection);

                while (dataReader.Read())
                {
                    responseMsg = new MT_CustomerInfo_ResponseMsg();
                    responseMsg.user_name = dataReader["user_name"].ToString();
                    responseMsg.password = StaticUtility.Decrypt(dataReader["password"].ToString());
                }

                return responseMsg;
            }
            catch
            {
                throw;
            }
            finally
            {
                if(dataReader!=null)
                 dataReader.Close();
                dbManager.CloseConnection(dbConnection);
            }


        }

        /// <summary>
        /// Sends a customer's new email to the change-email procedure. Nothing is returned, so
        /// success shows only as the absence of an exception.
        /// </summary>
        internal void update_change_email(int customerId, string new_email, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_new_email", new_email, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                dbManager.Update(SpConstants.sp_update_customer_change_email, CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Removes one saved address by its id, recording who made the change. The customer id is
        /// not sent, so the address id alone selects the row.
        /// </summary>
        internal void Customer_addres_info_remove(int customerAddressInfoId, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_address_info_id", customerAddressInfoId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                dbManager.Update(SpConstants.sp_remove_customer_address_info, CommandType.StoredProcedure, parameters.ToArray());
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Asks the procedure whether a PIN code is served. Only the exact scalar "no" produces the
        /// not-delivering message; any other value, including an empty result, returns an empty
        /// string, which callers treat as deliverable. Failures are rethrown to the caller.
        /// </summary>
        internal string verifyPincode_deliverable(string pin_code)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_pin_code", pin_code, DbType.String));
               var  retString = dbManager.GetScalarValue(SpConstants.sp_check_delivarable_pincodes, CommandType.StoredProcedure, parameters.ToArray()).ToString();
                if (retString== "no") {
                    return "Currently not delivering to current address/area";
                }
                return string.Empty;
                
               
            }
            catch (Exception ex)
            {
                
                throw ex;
            }
        }

        /// <summary>
        /// Checks whether the customer already has an address with this tag name. The exact scalar
        /// "exist" yields the duplicate-tag message, and anything else yields an empty string,
        /// meaning the tag is free. The comparison is case-sensitive on the procedure's reply.
        /// </summary>
        internal string verifyAddressTag(int customerId,string addressTag)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id",customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_address_tag_name", addressTag, DbType.String));
                var retString = dbManager.GetScalarValue(SpConstants.sp_check_existing_address_tags, CommandType.StoredProcedure, parameters.ToArray()).ToString();
                if (retString == "exist")
                {
                    return "Address with this tag name already exist";
                }
                return string.Empty;


            }
            catch (Exception ex)
            {

                throw ex;
            }
        }


        /// <summary>
        /// Adds or updates a delivery address with all fields from objCustomerAddressInfo,
        /// including latitude, longitude and landmark as strings. It returns the first result table
        /// renamed "CustomerAddressInfo", or a new empty DataTable when the procedure returns no
        /// table. Callers therefore never get null from this method.
        /// </summary>
        internal DataTable Customer_addres_info_add_update(CustomerAddressInfo objCustomerAddressInfo)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_address_info_id", objCustomerAddressInfo.customer_address_info_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_customer_id", objCustomerAddressInfo.customer_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_address_tag_name", objCustomerAddressInfo.address_tag_name, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_address_line_1", objCustomerAddressInfo.address_line_1, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_address_line_2", objCustomerAddressInfo.address_line_2, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_city", objCustomerAddressInfo.city, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_pin_code", objCustomerAddressInfo.pin_code, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_state", objCustomerAddressInfo.state, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_country", objCustomerAddressInfo.country, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_deliver_here", objCustomerAddressInfo.deliver_here, DbType.Boolean));
                // Status is always sent as 1 with a Boolean type, so an address saved here is
                // always marked active regardless of the object's own fields.
                parameters.Add(dbManager.CreateParameter("@p_status", 1, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", objCustomerAddressInfo.updated_by, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_lattitude", objCustomerAddressInfo.adds_latt, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_longitude", objCustomerAddressInfo.adds_long, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_landmark", objCustomerAddressInfo.landmark, DbType.String));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_add_update_customer_address_info, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerAddressInfo";

                    return retDataSet.Tables[0];
                }

                return new DataTable();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal DataTable Customer_activity_center_addres_add_update(CustomerAddressInfo objCustomerAddressInfo)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_address_info_id", objCustomerAddressInfo.customer_address_info_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_customer_id", objCustomerAddressInfo.customer_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_address_tag_name", objCustomerAddressInfo.address_tag_name, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_name", objCustomerAddressInfo.address_line_1, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_class_dept", objCustomerAddressInfo.address_line_2, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_sec_year", objCustomerAddressInfo.address_line_3, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_status", 1, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", objCustomerAddressInfo.updated_by, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_activity_center_id", objCustomerAddressInfo.activity_center_id, DbType.String));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_add_update_customer_institution_address, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerAddressInfo";

                    return retDataSet.Tables[0];
                }

                return new DataTable();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists a customer's addresses, filtered by both the address id and the customer id taken
        /// from the object. Any further narrowing is left to the procedure. It returns the first
        /// table renamed "CustomerAddressInfo" or an empty DataTable.
        /// </summary>
        internal DataTable Get_customer_addres_info_list(CustomerAddressInfo objCustomerAddressInfo)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_address_info_id", objCustomerAddressInfo.customer_address_info_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_customer_id", objCustomerAddressInfo.customer_id, DbType.Int32));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_get_customer_address_list, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerAddressInfo";

                    return retDataSet.Tables[0];
                }

                return new DataTable();
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Marks the given address as the deliver-here address. Only the address id and updated_by
        /// are read from the object, and nothing is returned.
        /// </summary>
        internal void Update_order_deliver_here(CustomerAddressInfo objCustAddress) {

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_address_info_id", objCustAddress.customer_address_info_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", objCustAddress.updated_by, DbType.String));
                dbManager.Update(SpConstants.sp_update_deliver_here_address, CommandType.StoredProcedure, parameters.ToArray());
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Adds or updates a favourite menu item for a customer and returns the first table renamed
        /// "CustomerFavMenuInfo", or an empty DataTable.
        /// </summary>
        internal DataTable Add_update_customer_fav_menu_info(int customerId, int menuSummaryId, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_menu_summary_id", menuSummaryId, DbType.Int32));
                // The same menuSummaryId value is sent both as @p_menu_summary_id and as
                // @p_menu_info_id, so the procedure receives one id under two names.
                parameters.Add(dbManager.CreateParameter("@p_menu_info_id", menuSummaryId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_add_update_customer_fav_menu, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerFavMenuInfo";

                    return retDataSet.Tables[0];
                }

                return new DataTable();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists a customer's favourite menu items. The cart id is always sent as 0, so no specific
        /// cart is selected from this call. It returns the first table renamed
        /// "CustomerFavMenuInfo", or an empty DataTable.
        /// </summary>
        internal DataTable Get_customer_fav_menu_info_list(int customerId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_cart_id", 0, DbType.Int32));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_get_customer_fav_menu_list, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerFavMenuInfo";

                    return retDataSet.Tables[0];
                }

                return new DataTable();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds, updates or removes one menu line in the customer's cart, keyed by customer id and
        /// device thumbprint. It returns the DataSet with its first table renamed
        /// "CustomerCartInfo"; null from GetDataSet is passed through unchanged. isRemoveMenu and
        /// qty tell the procedure which change to make.
        /// </summary>
        internal DataSet Add_update_cart(int customerId, string thumbPrint, int menu_summary_id, int cartDetailId, int qty, bool isRemoveMenu, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));
                // The order date uses the server's local clock while created_on uses UTC, so the
                // two timestamps differ by the server's UTC offset, for example five hours and
                // thirty minutes at +05:30.
                parameters.Add(dbManager.CreateParameter("@p_order_date", DateTime.Now, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@p_status", true, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_created_on", DateTime.UtcNow, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_menu_summary_id", menu_summary_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_cart_detail_id", cartDetailId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_qty", qty, DbType.Int16));
                parameters.Add(dbManager.CreateParameter("@p_remove_menu", isRemoveMenu, DbType.Boolean));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_add_update_cart_info, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerCartInfo";

                    return retDataSet;
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes one cart line for a given delivery date and returns the resulting DataSet with
        /// its first table renamed "CustomerCartInfo", or null if GetDataSet returns null.
        /// </summary>
        internal DataSet removeMenuItem(int customerId, int cartDetailId, string updatedBy, DateTime deliveryDate)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_delivery_date", deliveryDate, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_cart_detail_id", cartDetailId, DbType.Int32));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_update_remove_cart_order, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerCartInfo";

                    return retDataSet;
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Cancels an order for a delivery date through the procedure and returns its scalar reply
        /// as text. Only when that reply is exactly "success" does it store and push a
        /// cancel-confirmation notification. Notification type 1 is sent with the delivery date and
        /// an empty image path.
        /// </summary>
        internal string updateCancelOrder(int customerId, int orderId, string updatedBy, DateTime deliveryDate)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_delivery_date", deliveryDate, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_order_id", orderId, DbType.Int32));
                var retVal = dbManager.GetScalarValue(SpConstants.sp_update_cancel_cart_order, CommandType.StoredProcedure, parameters.ToArray());

                if (retVal.ToString() == "success")
                {
                    // The message embeds deliveryDate.ToShortDateString(), which formats with the
                    // server's current culture. add_Send_Notification can throw, in which case the
                    // cancellation has already happened but the caller gets an exception.
                    add_Send_Notification(customerId, "Cancel Order Confirmation",
                    "Your Order for the date : " + deliveryDate.ToShortDateString() + " has been cancelled successfully.", 1, deliveryDate, string.Empty);
                }                

                return retVal.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels an order with an optional reason and texts the customer a confirmation. The
        /// procedure's scalar result is used as the phone number for the SMS. Once the procedure
        /// and the SMS both succeed, it always returns "success"; an SMS failure throws after the
        /// cancellation is already stored.
        /// </summary>
        internal string CancelOrder(int customerId, int orderId, string updatedBy,string strCancelReason="") {

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_order_id", orderId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_reason", strCancelReason, DbType.String));
                var retPhoneNo = dbManager.GetScalarValue(SpConstants.sp_cancel_order, CommandType.StoredProcedure, parameters.ToArray());

                // Builds the JSON body for the cancel-order SMS flow; its keys are flow_id,
                // mobiles and orderno, with the order id sent as a number.
                dynamic obj = new ExpandoObject();
                obj.flow_id = SysConstants.sms_canceel_order_flow_id;
                obj.mobiles = "91" + retPhoneNo.ToString();
                obj.orderno = orderId;
                Send_SMS_Generic(obj);

                return "success";


            }
            catch (Exception ex)
            {
                throw;
            }


        }

        /// <summary>
        /// Fetches the delivery slots for a date and renames the first table "DeliverySlotList"
        /// when one exists. The result's Tables property is read without a null check, so a null
        /// DataSet would throw here.
        /// </summary>
        internal DataSet getDeliverySlotInfo(DateTime deliveryDate)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_delivery_date", deliveryDate, DbType.DateTime));
                DataSet retDataSet = dbManager.GetDataSet(SpConstants.sp_get_delivery_slots, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "DeliverySlotList";
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reorders a comma-separated list of integers numerically. For example, "10,2,7" becomes
        /// "2,7,10", whereas a plain string sort would give "10,2,7". A null or empty input is
        /// returned as-is. Any piece that is not an integer, including one produced by a trailing
        /// comma, makes int.Parse throw FormatException.
        /// </summary>
        private string returnAscendingOrder(string nos)
        {
            if (String.IsNullOrEmpty(nos))
                return nos;
            else
            {
                var result = string.Join(",", nos.Split(',')
                 .OrderBy(x => int.Parse(x)));

                return result;
            }



        }

        /// <summary>
        /// Links the cart stored under a device thumbprint to a customer id and returns the
        /// procedure's scalar result as text.
        /// </summary>
        internal string Update_cart_user_info(int customerId, string thumbPrint, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                var retVal = dbManager.GetScalarValue(SpConstants.sp_update_cart_user, CommandType.StoredProcedure, parameters.ToArray());

                return retVal.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Returns the kitchen status for a cart as the procedure's scalar text.
        /// </summary>
        internal string getKitchen_status(int cartId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_cartId", cartId, DbType.Int32));
                var retVal = dbManager.GetScalarValue(SpConstants.sp_get_kitchen_status, CommandType.StoredProcedure, parameters.ToArray());

                return retVal.ToString();
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Lists the add-ons chosen for one cart line and returns the DataSet with its first table
        /// renamed "CustomerCartInfo". When no table comes back, it returns a new empty DataSet
        /// rather than null.
        /// </summary>
        internal DataSet Get_addon_menu_chosen_list(int cartId, int menuSummaryId, int cartDetailId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_cart_id", cartId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_menu_summary_id", menuSummaryId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_cart_detail_id", cartDetailId, DbType.Int32));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_get_add_on_chosen, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerCartInfo";
                    return retDataSet;
                }

                return new DataSet();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the repeat-add-on check and returns only the first scalar value as text. A null
        /// scalar gives an empty string, and DBNull also becomes empty through ToString.
        /// </summary>
        internal string Check_repeat_addon_for_menu(int cartId, int menuSummaryId, int cartDetailId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_cart_id", cartId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_menu_summary_id", menuSummaryId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_cart_detail_id", cartDetailId, DbType.Int32));
                var retMessage = dbManager.GetScalarValue(SpConstants.sp_check_repeat_addon, CommandType.StoredProcedure, parameters.ToArray());
                if (retMessage!=null)
                {
                    return retMessage.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the same repeat-add-on procedure as Check_repeat_addon_for_menu but returns the
        /// full DataSet, with no table renaming, so callers needing more than the first value use
        /// this one.
        /// </summary>
        internal DataSet check_repeat_addon_for_menu(int cartId, int menuSummaryId, int cartDetailId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_cart_id", cartId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_menu_summary_id", menuSummaryId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_cart_detail_id", cartDetailId, DbType.Int32));
                return dbManager.GetDataSet(SpConstants.sp_check_repeat_addon, CommandType.StoredProcedure, parameters.ToArray());
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches the cart for a customer id and device thumbprint and renames the first table
        /// "MenuList". There is no try block, so any exception propagates directly.
        /// </summary>
        internal DataSet GetCartInfoList(int customerId, string thumbPrint)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
            parameters.Add(dbManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));
            DataSet retDataSet = dbManager.GetDataSet(SpConstants.sp_get_cart_info, CommandType.StoredProcedure, parameters.ToArray());

            if (retDataSet.Tables.Count > 0)
            {
                retDataSet.Tables[0].TableName = "MenuList";
            }

            return retDataSet;
        }

        /// <summary>
        /// Fetches the available promo codes with an empty parameter list and renames the first
        /// table "PromoCodeList".
        /// </summary>
        internal DataSet getPromoCodeList()
        {

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            DataSet retDataSet = dbManager.GetDataSet(SpConstants.sp_get_promocode_list, CommandType.StoredProcedure, parameters.ToArray());

            if (retDataSet.Tables.Count > 0)
            {
                retDataSet.Tables[0].TableName = "PromoCodeList";
            }

            return retDataSet;
        }

        /// <summary>
        /// Applies a promo code to the customer's cart and returns the cart data. The first table
        /// is named "MenuList", the same name GetCartInfoList and removePromocode use, so all three
        /// results share one table name.
        /// </summary>
        internal DataSet Applyverifypromocode(int customerId, string promoCode)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);



            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_customerId", customerId, DbType.Int32));
            parameters.Add(dbManager.CreateParameter("@p_promo_code", promoCode, DbType.String));
            DataSet retDataSet = dbManager.GetDataSet(SpConstants.sp_apply_promo, CommandType.StoredProcedure, parameters.ToArray());

            if (retDataSet.Tables.Count > 0)
            {
                retDataSet.Tables[0].TableName = "MenuList";
            }

            return retDataSet;
        }
        /// <summary>
        /// Removes any applied promo code from the customer's cart and returns the updated cart
        /// with its first table named "MenuList".
        /// </summary>
        internal DataSet removePromocode(int customerId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);



            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_customerId", customerId, DbType.Int32));
            DataSet retDataSet = dbManager.GetDataSet(SpConstants.sp_remove_promo, CommandType.StoredProcedure, parameters.ToArray());

            if (retDataSet.Tables.Count > 0)
            {
                retDataSet.Tables[0].TableName = "MenuList";
            }

            return retDataSet;
        }
        /// <summary>
        /// Fetches kitchen timings for a customer and renames the first table "kt_timings".
        /// </summary>
        internal DataSet getKitchenTimings(int customerId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
            DataSet retDataSet = dbManager.GetDataSet(SpConstants.sp_get_kitchen_timings, CommandType.StoredProcedure, parameters.ToArray());

            if (retDataSet.Tables.Count > 0)
            {
                retDataSet.Tables[0].TableName = "kt_timings";
            }

            return retDataSet;
        }

        /// <summary>
        /// Sets the cart's delivery address for a customer and returns the DataSet with its first
        /// table renamed "AddressInfo", or null as returned by GetDataSet.
        /// </summary>
        internal DataSet update_deliver_here_address(int customerId, int addressInfoId)
        {
            DataSet retDataSet = null;
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_customer_address_info_id", addressInfoId, DbType.Int32));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_update_delivery_address, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "AddressInfo";

                    return retDataSet;
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the delivery date and slot for the customer's current order and returns the
        /// procedure's DataSet without renaming.
        /// </summary>
        internal DataSet update_order_date_slot_info(int customer_id, DateTime deliveryDate, int slotId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customer_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_delivery_date", deliveryDate, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@p_slot_id", slotId, DbType.Int32));
                return dbManager.GetDataSet(SpConstants.sp_update_order_date_slot_info, CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the order type and delivery address in two steps. The verify procedure first checks
        /// the address, and only when its scalar is not "notavailable" does the update procedure
        /// run. The same parameter list is passed to both procedures.
        /// </summary>
        internal DataSet update_order_type_info(int customer_id, int orderTypeId, int deliveryAddressId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                var newParams = new List<IDbDataParameter>();
                newParams.Add(dbManager.CreateParameter("@p_customer_id", customer_id, DbType.Int32));
                newParams.Add(dbManager.CreateParameter("@p_order_type_id", orderTypeId, DbType.Int16));
                newParams.Add(dbManager.CreateParameter("@p_delivery_address_id", deliveryAddressId, DbType.Int32));
                var val=dbManager.GetScalarValue(SpConstants.sp_verify_delivery_address, CommandType.StoredProcedure, newParams.ToArray());

                // Any reply other than exactly "notavailable", including an empty one, counts as
                // deliverable. "notavailable" throws an exception whose message is meant for
                // display, and the update never runs.
                if (val.ToString() != "notavailable")
                {
                    retDataSet = dbManager.GetDataSet(SpConstants.sp_update_order_type, CommandType.StoredProcedure, newParams.ToArray());
                }
                else {

                    throw new Exception("Sorry Currently We Are Not Delivering To Your Selected Area.");

                }
                return retDataSet;

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks the order cutoff for a customer. A scalar containing "allowed" anywhere is
        /// returned to the caller. Any other reply is placed into the exception message as the
        /// order date, so the procedure is expected to return that date text when the cutoff has
        /// passed.
        /// </summary>
        internal string verifyCutOffTime(int customer_id)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customer_id, DbType.Int32));
                
                var result= dbManager.GetScalarValue(SpConstants.sp_verify_cutoff_time, CommandType.StoredProcedure, parameters.ToArray());

                if (result.ToString().Contains("allowed") == true)
                {
                    return result.ToString();
                }
                else
                {
                    throw new Exception("Sorry Cutoff time for Placing The Order For The Date : " + result.ToString() + " Is Exceeded.");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches the wallet top-up options with no parameters and renames the first table
        /// "TopUpList".
        /// </summary>
        internal DataSet getTopupList()
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            DataSet retDataSet = dbManager.GetDataSet(SpConstants.sp_get_topup_list, CommandType.StoredProcedure, parameters.ToArray());

            if (retDataSet.Tables.Count > 0)
            {
                retDataSet.Tables[0].TableName = "TopUpList";
            }

            return retDataSet;
        }

        /// <summary>
        /// Records a wallet top-up payment, then sends a recharge confirmation SMS with the paid
        /// amount. The SMS goes out even if the procedure returns no tables, because no result is
        /// inspected first. An SMS failure throws after the credit is stored, and the DataSet is
        /// then not returned.
        /// </summary>
        internal DataSet updateCustomerCredits(int customerId, string updatedBy, int topup_Id, string paymentId, string paymentMode,
            DateTime paymentDate, double paymentAmount, string phoneNo)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_transaction_id", paymentId, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_transaction_mode", paymentMode, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_transaction_dt", paymentDate, DbType.DateTime));
            parameters.Add(dbManager.CreateParameter("@p_to_pay", paymentAmount, DbType.Double));
            parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
            parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_topup_id", topup_Id, DbType.Int16));

            DataSet retDataSet = dbManager.GetDataSet(SpConstants.sp_update_customer_credits, CommandType.StoredProcedure, parameters.ToArray());

            dynamic dynObject = new ExpandoObject();
            dynObject.flow_id = SysConstants.sms_wallet_recharge_confirmation_flow_id;
            dynObject.mobiles = "91" + phoneNo;
            // The amount is sent as a JSON number taken from the double, so 499.0 serializes as
            // 499.0 and not as a formatted currency string.
            dynObject.amount = paymentAmount;
            Send_SMS_Generic(dynObject);

            return retDataSet;

        }
        /// <summary>
        /// Records an order payment and returns a dynamic object with retMessage, retText_line1,
        /// retText_line2 and customer_order_id. These start as empty strings so the object is
        /// complete even with no rows. Each row read also sends one order-confirmation SMS, with a
        /// delivery-time phrase chosen by the server's current hour.
        /// </summary>
        internal object Update_order(int customerId, int cartId, string updatedBy, string transactionId, string paymentMode,
           DateTime paymentDate, double paymentAmount,bool is_direct_pay)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            IDbConnection dbConnection = null;
            IDataReader dataReader = null;
            try
            {

                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_transaction_id", transactionId, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_transaction_mode", paymentMode, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_transaction_dt", paymentDate, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@p_to_pay", paymentAmount, DbType.Double));
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_cart_id", cartId, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_is_direct_pay", is_direct_pay, DbType.Boolean));
                dataReader = dbManager.GetDataReader(SpConstants.sp_update_payment_transaction, CommandType.StoredProcedure, parameters.ToArray(), ref dbConnection);

                // Callers read this ExpandoObject dynamically, so these four member names are the
                // contract with them.
                dynamic dynObject = new ExpandoObject();

                dynObject.retMessage = string.Empty;
                dynObject.retText_line1 = string.Empty;
                dynObject.retText_line2 = string.Empty;
                dynObject.customer_order_id = string.Empty;

                while (dataReader.Read())
                {
                    dynObject.retMessage = dataReader["success"].ToString();
                    dynObject.retText_line1 = dataReader["l_ret_line_1"].ToString();
                    dynObject.retText_line2 = dataReader["l_ret_line_2"].ToString();
                    // customer_order_id changes from an empty string to an int once a row is read,
                    // so its runtime type depends on whether the procedure returned a row.
                    dynObject.customer_order_id = int.Parse(dataReader["l_order_id"].ToString());

                    //Trigger SMS
                    dynamic dynObject2 = new ExpandoObject();
                    dynObject2.flow_id = SysConstants.sms_order_confirmation_flow_id_2;
                    dynObject2.mobiles = "91" + dataReader["l_phone_no"].ToString();                
                  
                    // Hour is an int, so the fractional bounds act as whole hours. Hours 2 to 13
                    // get "within 3 hours", and hours 0 and 1 get today's date. Hours 14 to 23 get
                    // the delivery date from the row. For example, 13:40 has Hour 13, which is
                    // below 13.5, so it gives "within 3 hours", while 14:05 uses l_delivery_date.
                    int hoursNow = DateTime.Now.Hour;
                    if (hoursNow > 1.5 && hoursNow < 13.5)
                    {
                        dynObject2.deli_time = "within 3 hours";
                    }
                    else if (hoursNow < 1.5)
                    {
                        dynObject2.deli_time = "by " + DateTime.Now.ToShortDateString();
                    }
                    else
                    {
                        // DateTime.Parse reads the delivery date with the server's current
                        // culture, and ToShortDateString formats it the same way.
                        dynObject2.deli_time = "by " + DateTime.Parse(dataReader["l_delivery_date"].ToString()).ToShortDateString();
                    }

                    // The SMS is sent while the reader is still open, so a gateway failure aborts
                    // the loop. The finally block then closes the reader, and the payment rows
                    // already written stay written.
                    Send_SMS_Generic(dynObject2);
                }


                return dynObject;
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                dataReader.Close();
                dbManager.CloseConnection(dbConnection);
            }
        }

        /// <summary>
        /// Records a refund against an order and texts the customer the refund amount. retMessage,
        /// the phone number and the amount come from the last row read. The SMS is sent after the
        /// loop even when no row came back, in which case mobiles is only "91" and amount is empty.
        /// </summary>
        internal object Update_Refund(int orderId, string transactionId, string refundId, DateTime paymentDate, double paymentAmount, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            IDbConnection dbConnection = null;
            IDataReader dataReader = null;
            try
            {                
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_order_id", orderId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_transaction_id", transactionId, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_refund_id", refundId, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_transaction_dt", paymentDate, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@p_to_pay", paymentAmount, DbType.Double));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));
                
                dataReader = dbManager.GetDataReader(SpConstants.sp_update_refund_info, CommandType.StoredProcedure, parameters.ToArray(), ref dbConnection);

                dynamic dynObject = new ExpandoObject();
                dynObject.retMessage = string.Empty;

                string customerPhoneNo = string.Empty;
                string refundAmount = string.Empty;

                while (dataReader.Read())
                {                    
                    dynObject.retMessage = dataReader["success"].ToString();
                    customerPhoneNo = dataReader["l_phone_no"].ToString();
                    // The amount is taken as text from the p_to_pay column, so the SMS carries
                    // whatever formatting the database returns.
                    refundAmount= dataReader["p_to_pay"].ToString();
                }

                //Trigger SMS
                dynamic dynObject2 = new ExpandoObject();  
                dynObject2.flow_id = SysConstants.sms_refund_initiate_flow_id;                
                dynObject2.mobiles = "91" + customerPhoneNo;
                dynObject2.amount = refundAmount;
                Send_SMS_Generic(dynObject2);
                return dynObject;
            }
            catch (Exception ex)
            {                
                throw;
            }
            finally
            {
                dataReader.Close();
                dbManager.CloseConnection(dbConnection);
            }
        }


        /// <summary>
        /// Saves comments on an order and returns the procedure's reply when it contains "success"
        /// anywhere. Any other reply throws an Exception with no message, so callers see a generic
        /// failure.
        /// </summary>
        internal string updateOrderComments(int order_id, string comments)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_order_id", order_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_comments", comments, DbType.String));

               var retVal= dbManager.GetScalarValue(SpConstants.sp_update_order_comments, CommandType.StoredProcedure, parameters.ToArray());

                if (retVal.ToString().Contains("success") == true)
                {
                    return retVal.ToString();
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds or updates a subscription cart line and turns pattern_value into seven weekday
        /// flags. The tokens are comma-separated, case-sensitive and must match exactly: M, T, W,
        /// Th, F, S and Su stand for Monday to Sunday. For example, "M,W,F" sets Monday, Wednesday
        /// and Friday, while "M, W" sets only Monday because " W" has a leading space. It returns
        /// the DataSet with its first table renamed "CustomerSubscriptionCartInfo".
        /// </summary>
        internal DataSet Add_update_subscription_cart(int customerId, string thumbPrint, int csci_id, int menu_summary_id, int qty, 
            int delivery_address_id, int subscription_pattern_id,string pattern_value, string updatedBy)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            bool sunday = false;
            bool monday = false;
            bool tuesday = false;
            bool wednesday = false;
            bool thursday = false;
            bool friday = false;
            bool saturday = false;
                //Monday - M
                //Sat - S

            DataSet retDataSet = null;
            // The split runs before the try block, so a null pattern_value throws
            // NullReferenceException straight to the caller. Unknown tokens fall through the
            // switch and are ignored.
            string[] strSplitArray = pattern_value.Split(',');

            foreach (string val in strSplitArray)
            {
                switch (val)
                {
                    case "M":
                        monday = true;
                        break;
                    case "T":
                        tuesday = true;
                        break;
                    case "W":
                        wednesday = true;
                        break;
                    case "Th":
                        thursday = true;
                        break;
                    case "F":
                        friday = true;
                        break;
                    case "S":
                        saturday = true;
                        break;
                    case "Su":
                        sunday = true;
                        break;
                }
            }

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_csci_id", csci_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_mdsi_id", menu_summary_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_qty", qty, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_delivery_address_id", delivery_address_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_pattern_id", subscription_pattern_id, DbType.Int16));

                // Start and end dates are always sent as null, and the line is saved active-status
                // true but is_active false and is_paused false. Activation is therefore left to
                // later procedure calls.
                parameters.Add(dbManager.CreateParameter("@p_start_date", null, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@p_end_date", null, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@p_status", true, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_is_active", false, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_is_paused", false, DbType.Boolean));

                parameters.Add(dbManager.CreateParameter("@p_is_monday", monday, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_is_tuesday", tuesday, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_is_wednesday", wednesday, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_is_thursday", thursday, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_is_friday", friday, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_is_saturday", saturday, DbType.Boolean));
                parameters.Add(dbManager.CreateParameter("@p_is_sunday", sunday, DbType.Boolean));

                parameters.Add(dbManager.CreateParameter("@p_updated_by", updatedBy, DbType.String));               
                retDataSet = dbManager.GetDataSet(SpConstants.sp_customer_subscription_add_update, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerSubscriptionCartInfo";

                    return retDataSet;
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal DataSet removeSubscriptionCartItem(int customerId, string thumbPrint,  int csci_id)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_customer_thumbprint", thumbPrint, DbType.String));
                parameters.Add(dbManager.CreateParameter("@p_csi_id", csci_id, DbType.Int32));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_remove_subscription_cart_item, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerSubscriptionCartInfo";

                    return retDataSet;
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches subscription cart details for a customer, filtered by the csi and msci ids, and
        /// renames the first table "CustomerSubscriptionCartInfo".
        /// </summary>
        internal DataSet get_subscription_cart_info(int customerId,int csi_id,int msci_id)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_csi_id", csi_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_msci_id", msci_id, DbType.Int32));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_get_subscription_cart_info, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "CustomerSubscriptionCartInfo";

                    return retDataSet;
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        internal DataSet cancel_subscription(int customerId, int csc_id,string updated_by)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_csi_id", csc_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updated_by, DbType.String));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_cancel_subscription, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "SubscriptionInfo";

                    return retDataSet;
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Pauses the subscription identified by csc_id and returns the updated data with its first
        /// table named "SubscriptionInfo".
        /// </summary>
        internal DataSet pause_subscription(int customerId, int csc_id, string updated_by)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_csi_id", csc_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updated_by, DbType.String));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_pause_subscription, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "SubscriptionInfo";

                    return retDataSet;
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Restarts a paused subscription identified by csc_id and returns the updated data with
        /// its first table named "SubscriptionInfo".
        /// </summary>
        internal DataSet restart_subscription(int customerId, int csc_id, string updated_by)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_csi_id", csc_id, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_updated_by", updated_by, DbType.String));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_restart_subscription, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "SubscriptionInfo";

                    return retDataSet;
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists a customer's subscriptions, naming the first table "SubscriptionInfo" when one
        /// exists; otherwise the DataSet is returned unchanged.
        /// </summary>
        internal DataSet get_subscription_list(int customerId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));

                retDataSet = dbManager.GetDataSet(SpConstants.sp_get_subscription_list, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "SubscriptionInfo";

                    return retDataSet;
                }

                return retDataSet;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Fetches the customer's wallet passbook entries and returns the procedure's DataSet with
        /// no renaming.
        /// </summary>
        internal DataSet getPassbookInfo(int customerId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                return dbManager.GetDataSet(SpConstants.sp_get_passbook, CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches the customer's upcoming order summaries, returned as the procedure's DataSet
        /// without renaming.
        /// </summary>
        internal DataSet getUpcomingOrderSummaryList(int customerId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                return dbManager.GetDataSet(SpConstants.sp_get_upcoming_customer_order_summary_list, CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches the customer's order summary list. getOrderSummaryList_Archived has the same
        /// shape but calls the archived-orders procedure.
        /// </summary>
        internal DataSet getOrderSummaryList(int customerId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                return dbManager.GetDataSet(SpConstants.sp_get_customer_order_summary_list, CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches archived order summaries for the customer, returned without renaming.
        /// </summary>
        internal DataSet getOrderSummaryList_Archived(int customerId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                return dbManager.GetDataSet(SpConstants.sp_get_customer_order_summary_list_archived, CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches line-level details for one order by its id. No customer id is sent, so the order
        /// id alone selects the data.
        /// </summary>
        internal DataSet getOrderSummaryDetails(int Orderid)
        {

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_order_id", Orderid, DbType.Int32));
                return dbManager.GetDataSet(SpConstants.sp_customer_order_details, CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Fetches refund details for one order by its id, returned as the procedure's DataSet.
        /// </summary>
        internal DataSet getRefundOrderDetails(int Orderid)
        {

            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_order_id", Orderid, DbType.Int32));
                return dbManager.GetDataSet(SpConstants.sp_get_refund_order_details, CommandType.StoredProcedure, parameters.ToArray());

            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Fetches food review data for one customer order and returns the DataSet with its first
        /// table renamed "FoodReviewInfo". When no table comes back it returns a new empty DataSet,
        /// never null.
        /// </summary>
        internal DataSet Get_feedback_info(int customerOrderId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_order_id", customerOrderId, DbType.Int32));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_get_food_review, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "FoodReviewInfo";

                    return retDataSet;
                }

                return new DataSet();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        internal DataSet Update_feedback_info(int customerOrderId,string updatedBy,string feedbackInfoList)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_order_id", customerOrderId, DbType.Int32));
                parameters.Add(dbManager.CreateParameter("@p_update_by", updatedBy, DbType.String));
                // The created-on value uses the server's local clock at save time.
                parameters.Add(dbManager.CreateParameter("@p_created_on", DateTime.Now, DbType.DateTime));
                parameters.Add(dbManager.CreateParameter("@_list", feedbackInfoList, DbType.String));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_add_update_feedback, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "FoodReviewInfo";

                    return retDataSet;
                }

                return new DataSet();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Stores a notification through the procedure and pushes each row it returns to the device
        /// through MT_Notification. The header, text, date, type and image path sent in the push
        /// come from the returned row, not directly from the arguments. No row means no push.
        /// </summary>
        internal void add_Send_Notification(int customerId, string fcm_header, string fcm_content, int notificationType, DateTime forDate, string imgPth)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);

            IDbConnection dbConnection = null;
            IDataReader dataReader = null;

            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
            parameters.Add(dbManager.CreateParameter("@p_fcm_header", fcm_header, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_fcm_content", fcm_content, DbType.String));
            parameters.Add(dbManager.CreateParameter("@p_notification_type", notificationType, DbType.Int16));
            parameters.Add(dbManager.CreateParameter("@p_for_date", forDate, DbType.DateTime));
            parameters.Add(dbManager.CreateParameter("@p_img_pth", imgPth, DbType.String));

            try
            {
                dataReader = dbManager.GetDataReader(SpConstants.sp_add_notification_info, CommandType.StoredProcedure, parameters.ToArray(), ref dbConnection);

                while (dataReader.Read())
                {

                    // Parsing notification_id makes the call throw FormatException if the
                    // procedure returns a non-numeric id. The finally block still closes the
                    // reader and connection.
                    int l_notification_id = int.Parse(dataReader["notification_id"].ToString());


                    MT_Notification mt_notification = new MT_Notification();
                    // Sends to the FCM registration id from the row, parses created_on with the
                    // server's culture and passes "Apple" as the last argument on every push. A
                    // failed push stops the loop, and later rows are not sent.
                    mt_notification.sendNotification(dataReader["fcm_registration_id"].ToString(),
                       dataReader["notification_header"].ToString(),
                       dataReader["notification_text"].ToString(),
                       DateTime.Parse(dataReader["created_on"].ToString()),
                       dataReader["notification_type"].ToString(),
                       dataReader["img_path"].ToString(),"Apple");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                dataReader.Close();
                dbManager.CloseConnection(dbConnection);
            }
        }

        /// <summary>
        /// Lists a customer's notifications and returns the DataSet with its first table renamed
        /// "NotificationInfo", or a new empty DataSet when none comes back.
        /// </summary>
        internal DataSet Get_notification_info(int customerId)
        {
            DBManager dbManager = new DBManager(DBConstants.ConnectionString);
            DataSet retDataSet = null;
            try
            {
                List<IDbDataParameter> parameters = new List<IDbDataParameter>();
                parameters.Add(dbManager.CreateParameter("@p_customer_id", customerId, DbType.Int32));
                retDataSet = dbManager.GetDataSet(SpConstants.sp_get_notification_list, CommandType.StoredProcedure, parameters.ToArray());

                if (retDataSet != null && retDataSet.Tables.Count > 0)
                {
                    retDataSet.Tables[0].TableName = "NotificationInfo";

                    return retDataSet;
                }

                return new DataSet();
            }
            catch (Exception ex)
            {
                throw;
            }
        }





    }
}
