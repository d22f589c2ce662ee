using System.Configuration;
using System.Data.OleDb;

namespace ExportAccpac
{
    /// <summary>
    /// Access to the application's database through the connection string in the program's
    /// settings (ExportAccpac.exe.config).
    /// </summary>
    static class db
    {
        public static string ConnectionString { get; set; }

        public static void getUserConnectionString()
        {
            ConnectionString = ConfigurationManager.ConnectionStrings["UserConnectionString"].ConnectionString;
        }

        /// <summary>
        /// Runs the SQL on a connection of its own and returns the first column of the first row
        /// as text, or "" when there is no row or the value is null. SQL errors reach the caller.
        /// </summary>
        public static string getDataField2(string sql)
        {
            using (OleDbConnection dbConn = new OleDbConnection(ConnectionString))
            {
                dbConn.Open();
                OleDbCommand dbCmd = new OleDbCommand();
                dbCmd.Connection = dbConn;
                dbCmd.CommandText = sql;
                object value = dbCmd.ExecuteScalar();
                return value == null ? "" : value.ToString();
            }
        }
    }
}
