// STAND-IN for System.Data.OleDb (provider "sqloledb", Microsoft SQL Server): OleDbConnection, OleDbCommand,
// OleDbDataReader, OleDbTransaction, OleDbParameter(Collection), OleDbException. Mono's own System.Data.OleDb throws
// on every member and there is no SQL Server here, so these classes, compiled into the program, take precedence
// (warning CS0436) and talk to the in-process stand-in server of SqlServerStandIn.cs. NOT the real OleDb provider:
// only the members and the behaviour that SetupDatabase uses.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace System.Data.OleDb
{
    /// <summary>
    /// Unlike the real OleDbConnection, which derives from DbConnection, this class only implements
    /// IDisposable, so it cannot be passed where a DbConnection or IDbConnection is expected.
    /// </summary>
    public sealed class OleDbConnection : IDisposable
    {
        string connectionString = string.Empty;
        internal StandInSession Session;

        public OleDbConnection() { }
        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }

        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                if (Session != null) throw new InvalidOperationException("Not allowed to change the 'ConnectionString' property. The connection's current state is open.");
                connectionString = value ?? string.Empty;
            }
        }

        public ConnectionState State { get { return Session != null ? ConnectionState.Open : ConnectionState.Closed; } }
        public string Database { get { return Session != null ? Session.Database : Get("initial catalog") ?? Get("database") ?? string.Empty; } }
        public string DataSource { get { return Get("data source") ?? Get("server") ?? string.Empty; } }

        string Get(string key)
        {
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && string.Equals(part.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase)) return part.Substring(eq + 1).Trim();
            }
            return null;
        }

        public void Open()
        {
            if (Session != null) throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            string sspi = Get("integrated security") ?? Get("trusted_connection");
            bool integrated = sspi != null && (sspi.Equals("sspi", StringComparison.OrdinalIgnoreCase) || sspi.Equals("true", StringComparison.OrdinalIgnoreCase) || sspi.Equals("yes", StringComparison.OrdinalIgnoreCase));
            // The Provider keyword, which the real provider requires in the connection string, is
            // never read here; only the server, login, integrated security and catalog keys are
            // used.
            Session = StandInSession.Open(DataSource, Get("user id") ?? Get("uid"), Get("password") ?? Get("pwd"), integrated, Get("initial catalog") ?? Get("database"));
        }

        public void Close()
        {
            if (Session != null) Session.Close();
            Session = null;
        }

        public void Dispose() { Close(); }

        internal StandInSession Live(string what)
        {
            if (Session == null) throw new InvalidOperationException(what + " requires an open and available Connection. The connection's current state is closed.");
            return Session;
        }

        public void ChangeDatabase(string value) { Live("ChangeDatabase").Use(value); }

        public OleDbTransaction BeginTransaction()
        {
            StandInSession s = Live("BeginTransaction");
            s.Begin();
            return new OleDbTransaction(this, s);
        }
    }

    public sealed class OleDbTransaction : IDisposable
    {
        readonly StandInSession session;
        bool done;

        internal OleDbTransaction(OleDbConnection connection, StandInSession session) { Connection = connection; this.session = session; }

        public OleDbConnection Connection { get; private set; }

        void End(bool commit)
        {
            if (done) throw new InvalidOperationException("This OleDbTransaction has completed; it is no longer usable.");
            done = true;
            if (commit) session.Commit(); else session.Rollback();
        }

        public void Commit() { End(true); }
        public void Rollback() { End(false); }
        public void Dispose() { if (!done) { done = true; session.Rollback(); } }
    }

    public sealed class OleDbParameter
    {
        public OleDbParameter(string name, object value) { ParameterName = name; Value = value; }
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public sealed class OleDbParameterCollection : IEnumerable
    {
        readonly List<OleDbParameter> items = new List<OleDbParameter>();
        public OleDbParameter Add(OleDbParameter parameter) { items.Add(parameter); return parameter; }
        public OleDbParameter AddWithValue(string parameterName, object value) { return Add(new OleDbParameter(parameterName, value)); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        internal IList<object> Values() { return items.Select(p => p.Value).ToList(); }
    }

    public sealed class OleDbCommand : IDisposable
    {
        public OleDbCommand() { }

        public string CommandText { get; set; }
        /// <summary>
        /// The timeout is stored but never applied to the statement, unlike the real command, which
        /// cancels a statement that runs longer.
        /// </summary>
        public int CommandTimeout { get; set; } = 30;
        public OleDbConnection Connection { get; set; }
        public OleDbTransaction Transaction { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        /// <summary>
        /// Transaction is never checked: the real provider throws when the connection has a pending
        /// transaction and the command's Transaction is not set, while this stub runs the statement
        /// on the connection's session either way.
        /// </summary>
        StandInRowset Run(string what, out int affected)
        {
            if (Connection == null) throw new InvalidOperationException(what + ": Connection property has not been initialized.");
            if (string.IsNullOrEmpty(CommandText)) throw new InvalidOperationException(what + ": CommandText property has not been initialized");
            return Connection.Live(what).Execute(CommandText, Parameters.Values(), out affected);
        }

        public int ExecuteNonQuery() { int n; Run("ExecuteNonQuery", out n); return n; }

        public object ExecuteScalar()
        {
            int n;
            StandInRowset rs = Run("ExecuteScalar", out n);
            return rs == null || rs.Names.Count == 0 || rs.Rows.Count == 0 ? null : rs.Rows[0][0];
        }

        public OleDbDataReader ExecuteReader() { int n; StandInRowset rs = Run("ExecuteReader", out n); return new OleDbDataReader(rs, n); }
        public void Dispose() { }
    }

    /// <summary>Reader over the materialized rows of the last statement that returned rows.</summary>
    public sealed class OleDbDataReader : DbDataReader
    {
        readonly StandInRowset rs;
        readonly int affected;
        int pos = -1;
        bool closed;

        internal OleDbDataReader(StandInRowset rowset, int recordsAffected) { rs = rowset ?? new StandInRowset(); affected = recordsAffected; }

        object[] Row
        {
            get
            {
                if (closed) throw new InvalidOperationException("Invalid attempt to read when reader is closed.");
                if (pos < 0 || pos >= rs.Rows.Count) throw new InvalidOperationException("No data exists for the row/column.");
                return rs.Rows[pos];
            }
        }

        public override int FieldCount { get { return rs.Names.Count; } }
        public override bool HasRows { get { return rs.Rows.Count > 0; } }
        public override bool IsClosed { get { return closed; } }
        public override int RecordsAffected { get { return affected; } }
        public override int Depth { get { return 0; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool Read()
        {
            if (closed) throw new InvalidOperationException("Invalid attempt to call Read when reader is closed.");
            if (pos < rs.Rows.Count) pos++;
            return pos < rs.Rows.Count;
        }

        /// <summary>
        /// Always false, so only one rowset is ever readable; the real reader moves on to each
        /// further result set of a batch.
        /// </summary>
        public override bool NextResult() { return false; }
        public override void Close() { closed = true; }
        public override string GetName(int ordinal) { return rs.Names[ordinal]; }

        public override int GetOrdinal(string name)
        {
            int i = rs.Names.IndexOf(name);
            if (i < 0) i = rs.Names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }

        /// <summary>
        /// The type is guessed from the first non-null value in the materialized rows, and is
        /// string when every value is DBNull or there are no rows; the real reader reports the
        /// column's declared type even then.
        /// </summary>
        public override Type GetFieldType(int ordinal)
        {
            foreach (object[] r in rs.Rows) if (!(r[ordinal] is DBNull)) return r[ordinal].GetType();
            return typeof(string);
        }

        public override string GetDataTypeName(int ordinal) { return GetFieldType(ordinal).Name; }
        public override object GetValue(int ordinal) { return Row[ordinal]; }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            Array.Copy(Row, values, n);
            return n;
        }

        public override bool IsDBNull(int ordinal) { return Row[ordinal] is DBNull; }
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(Row[ordinal]); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(Row[ordinal]); }
        public override char GetChar(int ordinal) { return Convert.ToChar(Row[ordinal]); }
        public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(Row[ordinal]); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(Row[ordinal]); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(Row[ordinal]); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(Row[ordinal]); }
        public override Guid GetGuid(int ordinal) { object v = Row[ordinal]; return v is Guid ? (Guid)v : new Guid(v.ToString()); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(Row[ordinal]); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(Row[ordinal]); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(Row[ordinal]); }
        public override string GetString(int ordinal) { return Convert.ToString(Row[ordinal]); }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var b = (byte[])Row[ordinal];
            if (buffer == null) return b.Length;
            int n = (int)Math.Max(0, Math.Min(length, b.Length - dataOffset));
            Array.Copy(b, dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string s = GetString(ordinal);
            if (buffer == null) return s.Length;
            int n = (int)Math.Max(0, Math.Min(length, s.Length - dataOffset));
            s.CopyTo((int)dataOffset, buffer, bufferOffset, n);
            return n;
        }

        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        /// <summary>
        /// Column size is always -1, and every column is reported as nullable, not read-only and
        /// not a key, whatever the column really is; the real provider fills these from the column
        /// metadata.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            var t = new DataTable("SchemaTable");
            t.Columns.Add("ColumnName", typeof(string));
            t.Columns.Add("ColumnOrdinal", typeof(int));
            t.Columns.Add("ColumnSize", typeof(int));
            t.Columns.Add("NumericPrecision", typeof(short));
            t.Columns.Add("NumericScale", typeof(short));
            t.Columns.Add("DataType", typeof(Type));
            t.Columns.Add("ProviderType", typeof(int));
            t.Columns.Add("IsLong", typeof(bool));
            t.Columns.Add("AllowDBNull", typeof(bool));
            t.Columns.Add("IsReadOnly", typeof(bool));
            t.Columns.Add("IsRowVersion", typeof(bool));
            t.Columns.Add("IsUnique", typeof(bool));
            t.Columns.Add("IsKey", typeof(bool));
            t.Columns.Add("IsAutoIncrement", typeof(bool));
            t.Columns.Add("BaseSchemaName", typeof(string));
            t.Columns.Add("BaseCatalogName", typeof(string));
            t.Columns.Add("BaseTableName", typeof(string));
            t.Columns.Add("BaseColumnName", typeof(string));
            for (int i = 0; i < FieldCount; i++)
                t.Rows.Add(GetName(i), i, -1, DBNull.Value, DBNull.Value, GetFieldType(i), 0, false, true, false, false, false, false, false,
                    DBNull.Value, DBNull.Value, DBNull.Value, GetName(i));
            return t;
        }
    }

    public sealed class OleDbError
    {
        internal OleDbError(string message) { Message = message; }
        public string Message { get; private set; }
        public override string ToString() { return Message; }
    }

    public sealed class OleDbErrorCollection : IEnumerable
    {
        readonly List<OleDbError> errors;
        internal OleDbErrorCollection(params OleDbError[] errors) { this.errors = errors.ToList(); }
        public IEnumerator GetEnumerator() { return errors.GetEnumerator(); }
    }

    /// <summary>
    /// Unlike the real exception, the single error here carries only the message, with no SQLState,
    /// NativeError or Source.
    /// </summary>
    public sealed class OleDbException : DbException
    {
        internal OleDbException(string message) : base(message) { Errors = new OleDbErrorCollection(new OleDbError(message)); }
        public OleDbErrorCollection Errors { get; private set; }
    }
}
