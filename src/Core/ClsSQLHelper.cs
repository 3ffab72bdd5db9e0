#region USING DIRECTIVES

using System;
using System.Data;
using System.Data.SqlClient;
#endregion

namespace Core
{
    /// <summary>
    /// Runs stored procedures for the data helpers. These methods throw; the callers catch.
    /// </summary>
    public class ClsSQLHelper
    {
        #region CONNECTION

        /// <summary>
        /// The connection string, read from the RSVP_CONNECTION setting.
        /// </summary>
        public string connString()
        {
            return Environment.GetEnvironmentVariable("RSVP_CONNECTION");
        }

        /// <summary>
        /// Opens a connection for a reader. The caller closes it with CloseDatabaseConncetion.
        /// </summary>
        public SqlConnection OpenDatabaseConnection()
        {
            SqlConnection conn = new SqlConnection(connString());
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Closes a connection. It does nothing for null, because it runs in finally blocks also
        /// when opening failed.
        /// </summary>
        public void CloseDatabaseConncetion(SqlConnection conn)
        {
            if (conn != null)
            {
                conn.Close();
            }
        }

        #endregion CONNECTION

        #region COMMANDS

        /// <summary>
        /// Builds a command on the connection with the given parameters, which may be null.
        /// </summary>
        private SqlCommand CreateCommand(SqlConnection conn, CommandType vCommandType, string vCommandText, SqlParameter[] vParams)
        {
            SqlCommand cmd = new SqlCommand(vCommandText, conn);
            cmd.CommandType = vCommandType;
            if (vParams != null)
            {
                foreach (SqlParameter param in vParams)
                {
                    cmd.Parameters.Add(param);
                }
            }
            return cmd;
        }

        /// <summary>
        /// Returns a reader on the open connection; the connection stays open while it is read.
        /// </summary>
        public SqlDataReader ExecuteReader(SqlConnection conn, CommandType vCommandType, string vCommandText, SqlParameter[] vParams)
        {
            return CreateCommand(conn, vCommandType, vCommandText, vParams).ExecuteReader();
        }

        /// <summary>
        /// Opens its own connection, runs the command and closes the connection.
        /// </summary>
        public int ExecuteNonQuery(string vConnString, CommandType vCommandType, string vCommandText, SqlParameter[] vParams)
        {
            SqlConnection conn = new SqlConnection(vConnString);
            try
            {
                conn.Open();
                return CreateCommand(conn, vCommandType, vCommandText, vParams).ExecuteNonQuery();
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Opens its own connection, returns the first column of the first row (null when there
        /// is no row) and closes the connection.
        /// </summary>
        public object ExecuteScalar(string vConnString, CommandType vCommandType, string vCommandText, SqlParameter[] vParams)
        {
            SqlConnection conn = new SqlConnection(vConnString);
            try
            {
                conn.Open();
                return CreateCommand(conn, vCommandType, vCommandText, vParams).ExecuteScalar();
            }
            finally
            {
                conn.Close();
            }
        }

        #endregion COMMANDS
    }
}
