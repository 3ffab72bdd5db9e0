// Stand-in for System.Data.SqlClient. SQL Server can't be had here, so these classes hold only the
// members that the RSVP library calls and hand the work on to MySqlConnector against MariaDB. A
// stored-procedure call keeps its parameter names: "@EventId" binds the procedure's EventId.
using System.Collections.Generic;
using System.Data;
using MySqlConnector;

namespace System.Data.SqlClient
{
    /// <summary>
    /// A connection to the database named by the connection string.
    /// </summary>
    public class SqlConnection
    {
        internal MySqlConnection ocConnection;

        public SqlConnection(string vConnectionString)
        {
            ocConnection = new MySqlConnection(vConnectionString);
        }

        public void Open()
        {
            ocConnection.Open();
        }

        public void Close()
        {
            ocConnection.Close();
        }
    }

    /// <summary>
    /// A named value handed to a command.
    /// </summary>
    public class SqlParameter
    {
        /// <summary>
        /// The type is the one the stored procedure declares, so MariaDB converts the value to it.
        /// </summary>
        public SqlParameter(string vParameterName, SqlDbType vSqlDbType)
        {
            ParameterName = vParameterName;
        }

        public string ParameterName { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// A command text or stored procedure run on an open connection.
    /// </summary>
    public class SqlCommand
    {
        string cCommandText;
        SqlConnection cConnection;

        public SqlCommand(string vCommandText, SqlConnection vConnection)
        {
            cCommandText = vCommandText;
            cConnection = vConnection;
            Parameters = new List<SqlParameter>();
            CommandType = CommandType.Text;
        }

        public CommandType CommandType { get; set; }

        public List<SqlParameter> Parameters { get; private set; }

        MySqlCommand BuildCommand()
        {
            MySqlCommand ocCommand = new MySqlCommand(cCommandText, cConnection.ocConnection);
            ocCommand.CommandType = CommandType;
            foreach (SqlParameter ocParameter in Parameters)
            {
                ocCommand.Parameters.AddWithValue(ocParameter.ParameterName, ocParameter.Value);
            }
            return ocCommand;
        }

        public SqlDataReader ExecuteReader()
        {
            return new SqlDataReader(BuildCommand().ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            return BuildCommand().ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return BuildCommand().ExecuteScalar();
        }
    }

    /// <summary>
    /// Reads the rows of a command's result forward, one at a time.
    /// </summary>
    public class SqlDataReader
    {
        MySqlDataReader ocReader;

        internal SqlDataReader(MySqlDataReader vReader)
        {
            ocReader = vReader;
        }

        public bool HasRows
        {
            get { return ocReader.HasRows; }
        }

        public object this[string vName]
        {
            get { return ocReader[vName]; }
        }

        public bool Read()
        {
            return ocReader.Read();
        }

        public void Close()
        {
            ocReader.Close();
        }
    }
}
