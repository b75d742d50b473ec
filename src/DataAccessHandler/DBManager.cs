/*
 * Wraps MySqlConnector behind the ADO.NET interfaces. Each call except GetDataReader opens a fresh
 * connection, builds a command from the text, command type and parameters, runs it, and disposes
 * both before returning. GetDataReader instead hands its open connection back to the caller, who
 * must pass it to CloseConnection once reading is done. Parameters must be MySqlParameter objects,
 * which CreateParameter makes, because the command casts each one.
 */
using MySqlConnector;
using System;
using System.Data;

namespace DataAccessHandler
{
    /// <summary>Runs the stored procedures of db/procedures/ on MariaDB through MySqlConnector.</summary>
    public class DBManager
    {
        private readonly string connectionString;

        public DBManager(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// dbType is not read; a null value becomes DBNull, so the parameter is sent as SQL NULL.
        /// </summary>
        public IDbDataParameter CreateParameter(string name, object value, DbType dbType)
        {
            // The value's own type is sent; the procedure's parameter types convert it (an OTP string goes to an INT parameter).
            return new MySqlParameter(name, value ?? DBNull.Value);
        }

        private MySqlCommand CreateCommand(MySqlConnection connection, string commandText, CommandType commandType, IDbDataParameter[] parameters)
        {
            MySqlCommand command = new MySqlCommand(commandText, connection);
            command.CommandType = commandType;
            if (parameters != null)
            {
                foreach (IDbDataParameter parameter in parameters)
                {
                    // A parameter that was not made by CreateParameter fails this cast with
                    // InvalidCastException.
                    command.Parameters.Add((MySqlParameter)parameter);
                }
            }
            return command;
        }

        private MySqlConnection Open()
        {
            MySqlConnection connection = new MySqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        public DataSet GetDataSet(string commandText, CommandType commandType, IDbDataParameter[] parameters = null)
        {
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = CreateCommand(connection, commandText, commandType, parameters))
            {
                DataSet dataSet = new DataSet();
                // The connection is already open. Each result set the procedure returns becomes
                // one table, named Table, Table1 and so on.
                new MySqlDataAdapter(command).Fill(dataSet);
                // Clearing detaches the parameter objects from this command, so the caller's array
                // can be used again with another command.
                command.Parameters.Clear();
                return dataSet;
            }
        }

        public DataTable GetDataTable(string commandText, CommandType commandType, IDbDataParameter[] parameters = null)
        {
            DataSet dataSet = GetDataSet(commandText, commandType, parameters);
            // Only the first result set is returned; a call that yields no result set gives null
            // rather than an empty table.
            return dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null;
        }

        /// <summary>Leaves the connection open for the reader; the caller closes it with CloseConnection.</summary>
        public IDataReader GetDataReader(string commandText, CommandType commandType, IDbDataParameter[] parameters, ref IDbConnection connection)
        {
            MySqlConnection mySqlConnection = Open();
            // The connection is handed out before the command runs, so if ExecuteReader throws,
            // the caller still holds the open connection and can close it.
            connection = mySqlConnection;
            MySqlCommand command = CreateCommand(mySqlConnection, commandText, commandType, parameters);
            return command.ExecuteReader();
        }

        /// <summary>The same, for the callers that pass the connection with out.</summary>
        public IDataReader GetDataReader(string commandText, CommandType commandType, IDbDataParameter[] parameters, out IDbConnection connection, bool outConnection = true)
        {
            // outConnection only tells this overload apart, because C# cannot overload on ref
            // versus out alone. The out value must be assigned before it is passed on by ref.
            connection = null;
            return GetDataReader(commandText, commandType, parameters, ref connection);
        }

        public object GetScalarValue(string commandText, CommandType commandType, IDbDataParameter[] parameters = null)
        {
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = CreateCommand(connection, commandText, commandType, parameters))
            {
                // This is the first column of the first row: null when there are no rows, DBNull
                // when the value is NULL.
                object value = command.ExecuteScalar();
                command.Parameters.Clear();
                return value;
            }
        }

        /// <summary>
        /// Insert and Update differ only in name; both return the affected-row count.
        /// </summary>
        public int Insert(string commandText, CommandType commandType, IDbDataParameter[] parameters = null)
        {
            return ExecuteNonQuery(commandText, commandType, parameters);
        }

        public int Update(string commandText, CommandType commandType, IDbDataParameter[] parameters = null)
        {
            return ExecuteNonQuery(commandText, commandType, parameters);
        }

        private int ExecuteNonQuery(string commandText, CommandType commandType, IDbDataParameter[] parameters)
        {
            using (MySqlConnection connection = Open())
            using (MySqlCommand command = CreateCommand(connection, commandText, commandType, parameters))
            {
                int rows = command.ExecuteNonQuery();
                command.Parameters.Clear();
                return rows;
            }
        }

        /// <summary>
        /// Null is ignored, so this can run in a finally block even when GetDataReader failed
        /// before assigning the connection.
        /// </summary>
        public void CloseConnection(IDbConnection connection)
        {
            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
            }
        }
    }
}
