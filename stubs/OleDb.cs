// Stand-in for the Access (Jet/ACE) OLE DB provider, which these Linux machines lack: only the
// members that the program calls, handing the work on to SQLite through Mono.Data.Sqlite. The
// database is the SQLite file named by the connection string's Data Source; the provider is
// ignored. The build compiles it in off Windows only; on Windows the real System.Data.OleDb runs.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal readonly SqliteConnection sqlite;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            sqlite = new SqliteConnection(string.Format("Data Source={0};Version=3", builder["Data Source"]));
        }

        public void Open()
        {
            sqlite.Open();
        }

        public void Close()
        {
            sqlite.Close();
        }

        public void Dispose()
        {
            sqlite.Dispose();
        }
    }

    public class OleDbParameterCollection
    {
        internal readonly List<object> values = new List<object>();

        public void Clear()
        {
            values.Clear();
        }

        /// <summary>OLE DB binds "?" by position, so the name is only a label.</summary>
        public void AddWithValue(string parameterName, object value)
        {
            values.Add(value);
        }
    }

    public class OleDbCommand
    {
        private readonly OleDbParameterCollection parameters = new OleDbParameterCollection();

        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }

        public OleDbParameterCollection Parameters
        {
            get { return parameters; }
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(ToSqlite().ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = ToSqlite())
            {
                return command.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = ToSqlite())
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Rewrites the Access SQL that SQLite does not take: DISTINCTROW, and the * wildcard
        /// inside Like '…' patterns. The values bind to the "?" marks in order.
        /// </summary>
        private SqliteCommand ToSqlite()
        {
            string sql = Regex.Replace(CommandText, @"\bDISTINCTROW\b", "DISTINCT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(\bLike\s+')((?:[^']|'')*)'", m => m.Groups[1].Value + m.Groups[2].Value.Replace('*', '%') + "'", RegexOptions.IgnoreCase);
            SqliteCommand command = Connection.sqlite.CreateCommand();
            command.CommandText = sql;
            foreach (object value in parameters.values)
            {
                SqliteParameter parameter = new SqliteParameter();
                parameter.Value = value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public object this[string name]
        {
            get { return reader[name]; }
        }

        public bool Read()
        {
            return reader.Read();
        }

        public void Close()
        {
            reader.Close();
        }
    }
}
