// STAND-IN for Microsoft SQL Server: the in-process "server" behind the System.Data.OleDb stand-in classes of this
// folder (OleDbStandIn.cs). It is NOT SQL Server and not a SQL Server clone: it understands exactly the T-SQL that
// SetupDatabase and its scripts send. A server is the folder <SQLSTANDIN_ROOT>/<data source> ('\' written as '$'),
// a database is the SQLite file <name>.mdf in it (Mono.Data.Sqlite), master.mdf holds the logins (syslogins).
// T-SQL is cut into statements by Microsoft.SqlServer.TransactSql.ScriptDom; server commands (create/drop/alter
// database, use, backup/restore, logins, users, exec, if, raiserror, xp_dirtree) are run here, everything else is
// rewritten token by token (three-part names, TOP, N'', functions) and run by SQLite.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>A materialized result set of the stand-in.</summary>
    internal sealed class StandInRowset
    {
        public readonly List<string> Names = new List<string>();
        public readonly List<object[]> Rows = new List<object[]>();
        public StandInRowset(params string[] names) { Names.AddRange(names); }
    }

    /// <summary>Storage of the stand-in: server folders and SQLite database files.</summary>
    internal static class StandInStore
    {
        public const long MicrosoftVersion = 15L * 16777216 + 2000;   // @@microsoftversion of "SQL Server 15.0.2000"
        static readonly Dictionary<string, int> generations = new Dictionary<string, int>();
        public static readonly object Sync = new object();

        public static string Root
        {
            get
            {
                string r = Environment.GetEnvironmentVariable("SQLSTANDIN_ROOT");
                return string.IsNullOrEmpty(r) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".setupdatabase-sqlserver") : r;
            }
        }

        public static string SaPassword
        {
            get { string p = Environment.GetEnvironmentVariable("SQLSTANDIN_SA_PASSWORD"); return string.IsNullOrEmpty(p) ? "SetupDb1" : p; }
        }

        public static bool Eq(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        public static string FindServer(string dataSource)
        {
            if (string.IsNullOrEmpty(dataSource) || !Directory.Exists(Root)) return null;
            string folder = dataSource.Trim().Replace('\\', '$');
            return Directory.GetDirectories(Root).FirstOrDefault(d => Eq(Path.GetFileName(d), folder));
        }

        /// <summary>The .mdf files of a server, master first.</summary>
        public static List<string> Databases(string server)
        {
            return Directory.GetFiles(server).Where(f => Eq(Path.GetExtension(f), ".mdf"))
                .OrderBy(f => Eq(DbName(f), "master") ? 0 : 1).ThenBy(f => DbName(f), StringComparer.OrdinalIgnoreCase).ToList();
        }

        public static string DbName(string path) { return Path.GetFileNameWithoutExtension(path); }
        public static string FindDb(string server, string name) { return Databases(server).FirstOrDefault(f => Eq(DbName(f), name)); }

        public static int DbId(string server, string name)
        {
            List<string> dbs = Databases(server);
            int i = dbs.FindIndex(f => Eq(DbName(f), name));
            // Ids follow the sorted file list: master is 1, and the others get their position plus
            // 4 (alphabetical after master, so the first is 5). Creating or dropping a database
            // can therefore change other databases' ids, unlike SQL Server, where a database id is
            // fixed when the database is created.
            return i < 0 ? 0 : Eq(name, "master") ? 1 : i + 4;
        }

        /// <summary>Bumped when a database file is created, dropped or restored: attachments of it are renewed.</summary>
        public static int Generation(string path) { lock (Sync) { int g; generations.TryGetValue(path, out g); return g; } }
        public static void Touch(string path) { lock (Sync) generations[path] = Generation(path) + 1; }

        public static SqliteConnection Connect(string path)
        {
            var c = new SqliteConnection("Data Source=" + path + ";Pooling=False");
            c.Open();
            Exec(c, "PRAGMA busy_timeout = 10000");
            return c;
        }

        static SqliteCommand Command(SqliteConnection c, string sql, object[] args)
        {
            var cmd = new SqliteCommand(sql, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.Add(new SqliteParameter("@p" + i, args[i] ?? DBNull.Value));
            return cmd;
        }

        public static int Exec(SqliteConnection c, string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(c, sql, args)) return cmd.ExecuteNonQuery();
        }

        public static StandInRowset Query(SqliteConnection c, string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(c, sql, args))
            using (SqliteDataReader r = cmd.ExecuteReader()) return Read(r);
        }

        /// <summary>Reads all rows; integers come back as Int32 when the whole column fits.</summary>
        public static StandInRowset Read(SqliteDataReader r)
        {
            var rs = new StandInRowset();
            for (int i = 0; i < r.FieldCount; i++) rs.Names.Add(r.GetName(i));
            while (r.Read())
            {
                var row = new object[r.FieldCount];
                for (int i = 0; i < row.Length; i++)
                {
                    try { row[i] = r.GetValue(i) ?? DBNull.Value; }
                    catch { try { row[i] = r.GetString(i); } catch { row[i] = DBNull.Value; } }
                }
                rs.Rows.Add(row);
            }
            for (int i = 0; i < rs.Names.Count; i++)
            {
                bool anyLong = rs.Rows.Any(x => x[i] is long);
                if (!anyLong) continue;
                // Integer columns are typed from the values rather than a declared schema. A
                // column comes back as Int32 only when every integer in it fits, so the same query
                // can return Int32 or Int64 depending on the data; SQL Server types the column
                // from its definition.
                bool fits = rs.Rows.All(x => !(x[i] is long) || ((long)x[i] >= int.MinValue && (long)x[i] <= int.MaxValue));
                foreach (object[] x in rs.Rows)
                    if (x[i] is long || x[i] is int) x[i] = fits ? (object)Convert.ToInt32(x[i]) : Convert.ToInt64(x[i]);
            }
            return rs;
        }

        /// <summary>A new database file with the stand-in's catalog tables sysusers and sysfiles.</summary>
        public static void CreateDb(string path, string name, Action<SqliteConnection> more)
        {
            using (SqliteConnection c = Connect(path))
            {
                Exec(c, "CREATE TABLE sysusers (name varchar(128) COLLATE NOCASE PRIMARY KEY)");
                Exec(c, "INSERT INTO sysusers (name) VALUES ('dbo')");
                Exec(c, "CREATE TABLE sysfiles (name varchar(128), filename varchar(260), type char(1))");
                Exec(c, "INSERT INTO sysfiles VALUES (@p0, @p1, 'D'), (@p2, @p3, 'L')", name, path, name + "_log",
                    Path.Combine(Path.GetDirectoryName(path), name + "_log.ldf"));
                if (more != null) more(c);
            }
            Touch(path);
        }
    }

    /// <summary>One open stand-in connection: a login, a current database (the SQLite main file), attachments.</summary>
    internal sealed class StandInSession
    {
        public readonly string Server, Login;
        readonly bool integrated;
        public string Database { get; private set; }
        SqliteConnection conn;
        string mainPath;
        bool inTx, needDbs, needObjs, needCols;
        int affected;
        readonly Dictionary<string, KeyValuePair<string, int>> attached = new Dictionary<string, KeyValuePair<string, int>>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, object> prm = new Dictionary<string, object>();

        StandInSession(string server, string login, bool integrated) { Server = server; Login = login; this.integrated = integrated; }

        internal static OleDbException Err(string message) { return new OleDbException(message); }
        static bool Eq(string a, string b) { return StandInStore.Eq(a, b); }
        static string Q(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }

        static string SqlLit(object v)
        {
            if (v == null || v is DBNull) return "NULL";
            if (v is string) return "'" + ((string)v).Replace("'", "''") + "'";
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static StandInSession Open(string dataSource, string user, string password, bool integrated, string catalog)
        {
            string server = StandInStore.FindServer(dataSource);
            if (server == null) throw Err("[DBNETLIB][ConnectionOpen (Connect()).]SQL Server non esistente o accesso negato.");
            string master = Path.Combine(server, "master.mdf");
            lock (StandInStore.Sync)
            {
                if (StandInStore.FindDb(server, "master") == null)
                    StandInStore.CreateDb(master, "master", c =>
                    {
                        StandInStore.Exec(c, "CREATE TABLE syslogins (name varchar(128) COLLATE NOCASE PRIMARY KEY, password varchar(128), sysadmin int NOT NULL DEFAULT 0)");
                        StandInStore.Exec(c, "INSERT INTO syslogins VALUES ('sa', @p0, 1)", StandInStore.SaPassword);
                    });
            }
            master = StandInStore.FindDb(server, "master");
            string login = integrated ? Environment.UserName : (user ?? string.Empty);
            if (!integrated)
                using (SqliteConnection c = StandInStore.Connect(master))
                {
                    StandInRowset rs = StandInStore.Query(c, "SELECT name FROM syslogins WHERE name = @p0 AND password = @p1", login, password ?? string.Empty);
                    if (rs.Rows.Count == 0) throw Err("Login failed for user '" + login + "'.");
                    login = (string)rs.Rows[0][0];
                }
            var s = new StandInSession(server, login, integrated);
            string db = string.IsNullOrEmpty(catalog) ? "master" : catalog;
            if (StandInStore.FindDb(server, db) == null)
                throw Err("Cannot open database \"" + db + "\" requested by the login. The login failed.\r\nLogin failed for user '" + login + "'.");
            s.Use(db);
            return s;
        }

        public void Close()
        {
            if (conn != null) conn.Dispose();
            conn = null;
            inTx = false;
            attached.Clear();
        }

        int Exec(string sql, params object[] args) { return StandInStore.Exec(conn, sql, args); }
        StandInRowset Query(string sql, params object[] args) { return StandInStore.Query(conn, sql, args); }

        // ---- transactions (real SQLite transactions on the current connection) ----
        public void Begin()
        {
            if (inTx) throw new InvalidOperationException("OleDbConnection does not support parallel transactions.");
            Exec("BEGIN");
            inTx = true;
        }
        public void Commit() { if (inTx && conn != null) Exec("COMMIT"); inTx = false; }
        public void Rollback() { if (inTx && conn != null) Exec("ROLLBACK"); inTx = false; }

        // ---- databases ----
        public void Use(string name)
        {
            string path = StandInStore.FindDb(Server, name);
            if (path == null) throw Err("Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            if (conn != null && path == mainPath) return;
            Commit();
            Close();
            conn = StandInStore.Connect(path);
            mainPath = path;
            Database = StandInStore.DbName(path);
            Schema("master");
        }

        /// <summary>SQLite schema name of a database: main for the current one, else attached on demand.</summary>
        string Schema(string db)
        {
            if (string.IsNullOrEmpty(db) || Eq(db, Database)) return "main";
            string path = StandInStore.FindDb(Server, db);
            if (path == null) throw Err("Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            string alias = StandInStore.DbName(path);
            int gen = StandInStore.Generation(path);
            KeyValuePair<string, int> a;
            if (attached.TryGetValue(alias, out a))
            {
                if (a.Key == path && a.Value == gen) return Q(alias);
                // Attaching commits the session's open transaction (see the next lines), so a
                // three-part name used inside a transaction ends it. SQL Server keeps the
                // transaction open across databases.
                Detach(alias);
            }
            Commit();   // SQLite cannot ATTACH inside a transaction
            Exec("ATTACH DATABASE " + SqlLit(path) + " AS " + Q(alias));
            attached[alias] = new KeyValuePair<string, int>(path, gen);
            return Q(alias);
        }

        void Detach(string alias)
        {
            if (!attached.ContainsKey(alias)) return;
            Commit();
            Exec("DETACH DATABASE " + Q(alias));
            attached.Remove(alias);
        }

        string NeedDb(string name)
        {
            string path = StandInStore.FindDb(Server, name);
            if (path == null) throw Err("Database '" + name + "' does not exist. Make sure that the name is entered correctly.");
            return path;
        }

        void CreateDatabase(string name)
        {
            if (StandInStore.FindDb(Server, name) != null) throw Err("Database '" + name + "' already exists. Choose a different database name.");
            if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Contains("\\")) throw Err("Invalid database name '" + name + "'.");
            StandInStore.CreateDb(Path.Combine(Server, name + ".mdf"), name, null);
        }

        void DropDatabase(string name)
        {
            string path = StandInStore.FindDb(Server, name);
            if (path == null) throw Err("Cannot drop the database '" + name + "', because it does not exist or you do not have permission.");
            // Only this session's current database counts as in use; SQL Server also refuses while
            // other connections are using the database.
            if (path == mainPath || Eq(name, "master")) throw Err("Cannot drop database \"" + name + "\" because it is currently in use.");
            Detach(StandInStore.DbName(path));
            File.Delete(path);
            if (File.Exists(path + "-journal")) File.Delete(path + "-journal");
            StandInStore.Touch(path);
        }

        static string DiskPath(string p) { return (p ?? string.Empty).Replace('\\', '/'); }

        void Backup(BackupDatabaseStatement b)
        {
            // Only the first device is used, and every WITH option is ignored; the backup is a
            // plain copy of the SQLite file, not a SQL Server media set.
            string path = NeedDb(b.DatabaseName.Value), dest = DiskPath(Lit(b.Devices[0].PhysicalDevice));
            try { File.Copy(path, dest, true); }
            catch (Exception e) { throw Err("Cannot open backup device '" + dest + "'. Operating system error (" + e.Message + ").\r\nBACKUP DATABASE is terminating abnormally."); }
        }

        StandInRowset Restore(RestoreStatement r)
        {
            string file = DiskPath(Lit(r.Devices[0].PhysicalDevice));
            if (!File.Exists(file)) throw Err("Cannot open backup device '" + file + "'. Operating system error 2(The system cannot find the file specified.).\r\nRESTORE is terminating abnormally.");
            if (r.Kind == RestoreStatementKind.FileListOnly)
            {
                var rs = new StandInRowset("LogicalName", "PhysicalName", "Type");
                try
                {
                    using (SqliteConnection c = StandInStore.Connect(file))
                        foreach (object[] x in StandInStore.Query(c, "SELECT name, filename, type FROM sysfiles ORDER BY type").Rows) rs.Rows.Add(x);
                }
                catch (SqliteException) { throw Err("The media family on device '" + file + "' is incorrectly formed. SQL Server cannot process this media family.\r\nRESTORE FILELIST is terminating abnormally."); }
                return rs;
            }
            if (r.Kind != RestoreStatementKind.Database) throw Err("The stand-in restores only databases.");
            string name = r.DatabaseName.Value, target = StandInStore.FindDb(Server, name);
            bool replace = r.Options.Any(o => o.OptionKind == RestoreOptionKind.Replace);
            if (target != null && !replace) throw Err("Database '" + name + "' already exists. Use WITH REPLACE to overwrite it.\r\nRESTORE DATABASE is terminating abnormally.");
            if (target != null && target == mainPath) throw Err("Exclusive access could not be obtained because the database is in use.\r\nRESTORE DATABASE is terminating abnormally.");
            using (SqliteConnection c = StandInStore.Connect(file))
            {
                List<object[]> files = StandInStore.Query(c, "SELECT name FROM sysfiles").Rows;
                foreach (MoveRestoreOption m in r.Options.OfType<MoveRestoreOption>())
                    if (!files.Any(x => Eq((string)x[0], Lit(m.LogicalFileName))))
                        throw Err("Logical file '" + Lit(m.LogicalFileName) + "' is not part of database '" + name + "'. Use RESTORE FILELISTONLY to list the logical file names.\r\nRESTORE DATABASE is terminating abnormally.");
            }
            // WITH MOVE names are checked above, but their target paths are ignored: the file
            // always lands in the server folder as <name>.mdf. SQL Server puts the files where
            // MOVE says.
            if (target != null) { Detach(StandInStore.DbName(target)); File.Delete(target); }
            else target = Path.Combine(Server, name + ".mdf");
            File.Copy(file, target, true);
            StandInStore.Touch(target);
            using (SqliteConnection c = StandInStore.Connect(target))
                StandInStore.Exec(c, "UPDATE sysfiles SET filename = CASE type WHEN 'D' THEN @p0 ELSE @p1 END", target,
                    Path.Combine(Server, StandInStore.DbName(target) + "_log.ldf"));
            return null;
        }

        /// <summary>Renames a logical file name (sysfiles); accepted even when there is nothing to rename.</summary>
        void ModifyFile(string db, string text)
        {
            string schema = Schema(StandInStore.DbName(NeedDb(db)));
            // Only the logical name is changed; FILENAME, SIZE and other MODIFY FILE settings are
            // accepted and ignored, unlike SQL Server.
            Match m = Regex.Match(text, @"\bname\s*=\s*N?'?([^',)]+?)'?\s*,\s*newname\s*=\s*N?'?([^',)]+?)'?\s*\)", RegexOptions.IgnoreCase);
            if (!m.Success) return;
            try { Exec("UPDATE " + schema + ".sysfiles SET name = @p0 WHERE name = @p1 COLLATE NOCASE", m.Groups[2].Value, m.Groups[1].Value); }
            catch (SqliteException) { }   // a database without sysfiles: nothing to rename
        }

        // ---- logins and users ----
        void CreateLogin(string name, string password)
        {
            if (Query("SELECT 1 FROM " + Schema("master") + ".syslogins WHERE name = @p0", name).Rows.Count > 0)
                throw Err("The server principal '" + name + "' already exists.");
            Exec("INSERT INTO " + Schema("master") + ".syslogins (name, password, sysadmin) VALUES (@p0, @p1, 0)", name, password ?? string.Empty);
        }

        void AlterLogin(string name, string column, object value)
        {
            if (Exec("UPDATE " + Schema("master") + ".syslogins SET " + column + " = @p0 WHERE name = @p1", value, name) == 0)
                throw Err("Cannot alter the login '" + name + "', because it does not exist or you do not have permission.");
        }

        bool IsSysadmin(string login)
        {
            // The integrated login of this session always counts as sysadmin here, whatever
            // syslogins says.
            if (integrated && Eq(login, Login)) return true;
            StandInRowset rs = Query("SELECT sysadmin FROM " + Schema("master") + ".syslogins WHERE name = @p0", login);
            return rs.Rows.Count > 0 && Convert.ToInt64(rs.Rows[0][0]) == 1;
        }

        void AddUser(string name, bool strict)
        {
            Exec("CREATE TABLE IF NOT EXISTS main.sysusers (name varchar(128) COLLATE NOCASE PRIMARY KEY)");
            if (Query("SELECT 1 FROM main.sysusers WHERE name = @p0", name).Rows.Count > 0)
            {
                if (strict) throw Err("User, group, or role '" + name + "' already exists in the current database.");
                return;
            }
            Exec("INSERT INTO main.sysusers (name) VALUES (@p0)", name);
        }

        // ---- execution ----
        /// <summary>Runs a command text; returns the rows of the last statement that returned rows.</summary>
        public StandInRowset Execute(string text, IList<object> values, out int rowsAffected)
        {
            // positional ? markers become @__pN (outside strings, quoted names and comments)
            prm = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i], nx = i + 1 < text.Length ? text[i + 1] : '\0';
                string end = ch == '\'' ? "'" : ch == '[' ? "]" : ch == '"' ? "\"" : ch == '-' && nx == '-' ? "\n" : ch == '/' && nx == '*' ? "*/" : null;
                if (end != null)
                {
                    int j = text.IndexOf(end, i + 1 + (end.Length - 1), StringComparison.Ordinal);
                    j = j < 0 ? text.Length : j + end.Length;
                    sb.Append(text, i, j - i);
                    i = j - 1;
                }
                else if (ch == '?')
                {
                    string name = "@__p" + prm.Count;
                    prm[name] = prm.Count < values.Count ? values[prm.Count] ?? DBNull.Value : DBNull.Value;
                    sb.Append(name);
                }
                else sb.Append(ch);
            }
            affected = -1;
            try
            {
                StandInRowset rs = ExecBatch(sb.ToString());
                rowsAffected = affected;
                return rs;
            }
            catch (OleDbException) { throw; }
            catch (SqliteException e) { throw Err(CleanMessage(e.Message)); }
            catch (Exception e) { throw Err(e.Message); }
        }

        static string CleanMessage(string m)
        {
            m = m.Trim();
            int nl = m.LastIndexOf('\n');
            if (nl >= 0) m = m.Substring(nl + 1).Trim();
            Match x = Regex.Match(m, @"^no such table: (.+)$");
            if (x.Success) return "Invalid object name '" + x.Groups[1].Value + "'.";
            x = Regex.Match(m, @"^no such column: (.+)$");
            if (x.Success) return "Invalid column name '" + x.Groups[1].Value + "'.";
            return m;
        }

        StandInRowset ExecBatch(string sql)
        {
            IList<ParseError> errors;
            var script = new TSql150Parser(true).Parse(new StringReader(sql), out errors) as TSqlScript;
            if (errors.Count > 0) throw Err(errors[0].Message);
            StandInRowset last = null;
            foreach (TSqlBatch batch in script.Batches)
                foreach (TSqlStatement st in batch.Statements)
                    last = Exec(st, script.ScriptTokenStream) ?? last;
            return last;
        }

        static string Lit(ScalarExpression e)
        {
            if (e is NullLiteral) return null;
            var l = e as Literal;
            if (l != null) return l.Value;
            var c = e as ColumnReferenceExpression;
            if (c != null && c.MultiPartIdentifier != null) return c.MultiPartIdentifier.Identifiers.Last().Value;
            return null;
        }

        static string Text(IList<TSqlParserToken> t, TSqlFragment f)
        {
            var sb = new StringBuilder();
            for (int i = f.FirstTokenIndex; i <= f.LastTokenIndex; i++) sb.Append(t[i].Text);
            return sb.ToString();
        }

        StandInRowset Exec(TSqlStatement st, IList<TSqlParserToken> t)
        {
            if (st is UseStatement) { Use(((UseStatement)st).DatabaseName.Value); return null; }
            if (st is CreateDatabaseStatement) { CreateDatabase(((CreateDatabaseStatement)st).DatabaseName.Value); return null; }
            if (st is DropDatabaseStatement) { foreach (Identifier d in ((DropDatabaseStatement)st).Databases) DropDatabase(d.Value); return null; }
            if (st is AlterDatabaseStatement)
            {
                string db = ((AlterDatabaseStatement)st).DatabaseName.Value;
                NeedDb(db);
                if (st is AlterDatabaseModifyFileStatement) ModifyFile(db, Text(t, st));
                return null;
            }
            if (st is BackupDatabaseStatement) { Backup((BackupDatabaseStatement)st); return null; }
            if (st is RestoreStatement) return Restore((RestoreStatement)st);
            if (st is CreateLoginStatement)
            {
                var cl = (CreateLoginStatement)st;
                var src = cl.Source as PasswordCreateLoginSource;
                CreateLogin(cl.Name.Value, src != null && src.Password != null ? src.Password.Value : string.Empty);
                return null;
            }
            if (st is AlterLoginOptionsStatement)
            {
                var al = (AlterLoginOptionsStatement)st;
                foreach (PasswordAlterPrincipalOption o in al.Options.OfType<PasswordAlterPrincipalOption>())
                    AlterLogin(al.Name.Value, "password", o.Password.Value);
                return null;
            }
            if (st is CreateUserStatement) { AddUser(((CreateUserStatement)st).Name.Value, true); return null; }
            // ALTER USER, GRANT, DENY, REVOKE, PRINT and SET statements are accepted and have no
            // effect. SQL Server applies permissions, prints messages and changes session
            // settings.
            if (st is AlterUserStatement || st is GrantStatement || st is DenyStatement || st is RevokeStatement
                || st is PrintStatement || st is SetOnOffStatement || st is SetCommandStatement
                || (st.GetType().Name.StartsWith("Set") && !(st is SetVariableStatement))) return null;
            if (st is RaiseErrorStatement)
            {
                var re = (RaiseErrorStatement)st;
                int severity;
                int.TryParse(Lit(re.SecondParameter), out severity);
                // Severity 10 or lower is dropped silently, and above 10 the message is raised as
                // given: %-placeholders are not filled from the arguments, and the state is
                // ignored. SQL Server formats the message and also reports low-severity messages.
                if (severity > 10) throw Err(Lit(re.FirstParameter) ?? Text(t, re.FirstParameter));
                return null;
            }
            if (st is IfStatement)
            {
                var ifs = (IfStatement)st;
                StandInRowset c = RunSql("SELECT CASE WHEN " + Map(t, ifs.Predicate.FirstTokenIndex, ifs.Predicate.LastTokenIndex) + " THEN 1 ELSE 0 END");
                TSqlStatement branch = Convert.ToInt64(c.Rows[0][0]) == 1 ? ifs.ThenStatement : ifs.ElseStatement;
                return branch == null ? null : Exec(branch, t);
            }
            if (st is BeginEndBlockStatement)
            {
                StandInRowset last = null;
                foreach (TSqlStatement s in ((BeginEndBlockStatement)st).StatementList.Statements) last = Exec(s, t) ?? last;
                return last;
            }
            if (st is ExecuteStatement) return ExecProc(((ExecuteStatement)st).ExecuteSpecification.ExecutableEntity);
            return RunSql(Map(t, st.FirstTokenIndex, st.LastTokenIndex));
        }

        StandInRowset ExecProc(ExecutableEntity entity)
        {
            var strings = entity as ExecutableStringList;
            if (strings != null) return ExecBatch(string.Concat(strings.Strings.Select(s => Lit(s))));
            var proc = entity as ExecutableProcedureReference;
            if (proc == null || proc.ProcedureReference == null || proc.ProcedureReference.ProcedureReference == null) throw Err("The stand-in cannot run this EXEC.");
            string name = proc.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value.ToLowerInvariant();
            List<string> a = proc.Parameters.Select(p => Lit(p.ParameterValue)).ToList();
            Func<int, string> arg = i => i < a.Count ? a[i] : null;
            switch (name)
            {
                // Only checks that the database exists; the compatibility level is neither changed
                // nor reported, unlike SQL Server.
                case "sp_dbcmptlevel": NeedDb(arg(0)); return null;
                case "sp_addlogin": CreateLogin(arg(0), arg(1)); return null;
                // The old password (first argument) is ignored, whereas SQL Server checks it when
                // a login changes its own password.
                case "sp_password": AlterLogin(arg(2) ?? Login, "password", arg(1) ?? string.Empty); return null;
                case "sp_addsrvrolemember":
                case "sp_dropsrvrolemember":
                    if (Eq(arg(1), "sysadmin")) AlterLogin(arg(0), "sysadmin", name == "sp_addsrvrolemember" ? 1 : 0);
                    else if (Query("SELECT 1 FROM " + Schema("master") + ".syslogins WHERE name = @p0", arg(0)).Rows.Count == 0)
                        throw Err("'" + arg(0) + "' is not a valid login or you do not have permission.");
                    return null;
                case "sp_grantdbaccess": AddUser(arg(1) ?? arg(0), true); return null;
                // The role name is ignored: the user is only added to sysusers if missing, with no
                // role membership recorded. SQL Server records the membership and fails for an
                // unknown user.
                case "sp_addrolemember": AddUser(arg(1), false); return null;
                // Accepted as a no-op; nothing is remapped.
                case "sp_change_users_login": return null;
                case "xp_dirtree": return DirTree(DiskPath(arg(0)), arg(1), arg(2));
            }
            throw Err("Could not find stored procedure '" + name + "'.");
        }

        static StandInRowset DirTree(string path, string depthArg, string filesArg)
        {
            int depth, files;
            int.TryParse(depthArg, out depth);
            int.TryParse(filesArg, out files);
            var rs = files != 0 ? new StandInRowset("subdirectory", "depth", "file") : new StandInRowset("subdirectory", "depth");
            Action<string, int> walk = null;
            walk = (dir, level) =>
            {
                string[] dirs, list = new string[0];
                try { dirs = Directory.GetDirectories(dir); if (files != 0) list = Directory.GetFiles(dir); }
                catch (Exception) { return; }
                foreach (string d in dirs.OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
                {
                    rs.Rows.Add(files != 0 ? new object[] { Path.GetFileName(d), level, 0 } : new object[] { Path.GetFileName(d), level });
                    // A depth of 0 or less lists one level only. For example, depth 0 starts at
                    // level 1, and 1 < Max(0, 1) is false, so there is no recursion. SQL Server's
                    // xp_dirtree treats depth 0 as all levels.
                    if (level < Math.Max(depth, 1)) walk(d, level + 1);
                }
                foreach (string f in list.OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
                    rs.Rows.Add(new object[] { Path.GetFileName(f), level, 1 });
            };
            if (Directory.Exists(path)) walk(path, 1);
            return rs;
        }

        /// <summary>Runs one mapped statement on SQLite.</summary>
        StandInRowset RunSql(string sql)
        {
            if (needDbs)
            {
                Exec("CREATE TEMP TABLE IF NOT EXISTS sysdatabases (name varchar(128) COLLATE NOCASE, dbid int, filename varchar(260))");
                Exec("DELETE FROM temp.sysdatabases");
                foreach (string f in StandInStore.Databases(Server))
                    Exec("INSERT INTO temp.sysdatabases VALUES (@p0, @p1, @p2)", StandInStore.DbName(f), StandInStore.DbId(Server, StandInStore.DbName(f)), f);
            }
            if (needObjs || needCols)
            {
                Exec("CREATE TEMP TABLE IF NOT EXISTS sysobjects (id int, name varchar(128) COLLATE NOCASE, type varchar(2))");
                Exec("DELETE FROM temp.sysobjects");
                // Only tables and views of the current database appear, typed U or V, with ids of
                // sqlite_master rowid plus 1000. SQL Server's sysobjects covers every object type,
                // and its ids are stable.
                Exec("INSERT INTO temp.sysobjects SELECT rowid + 1000, name, CASE type WHEN 'table' THEN 'U' ELSE 'V' END FROM main.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%'");
            }
            if (needCols)
            {
                Exec("CREATE TEMP TABLE IF NOT EXISTS syscolumns (name varchar(128) COLLATE NOCASE, object_id int, column_id int)");
                Exec("DELETE FROM temp.syscolumns");
                Exec("INSERT INTO temp.syscolumns SELECT p.name, o.id, p.cid + 1 FROM temp.sysobjects o, pragma_table_info(o.name, 'main') p");
            }
            needDbs = needObjs = needCols = false;
            using (var cmd = new SqliteCommand(sql, conn))
            {
                foreach (string name in Regex.Matches(sql, @"@__p\d+").Cast<Match>().Select(m => m.Value).Distinct())
                    cmd.Parameters.Add(new SqliteParameter(name, prm.ContainsKey(name) ? prm[name] : DBNull.Value));
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    if (r.FieldCount > 0) return StandInStore.Read(r);
                    if (r.RecordsAffected >= 0) affected = Math.Max(affected, 0) + r.RecordsAffected;
                    return null;
                }
            }
        }

        // ---- T-SQL -> SQLite, token by token ----
        static bool Blank(TSqlParserToken k)
        {
            return k.TokenType == TSqlTokenType.WhiteSpace || k.TokenType == TSqlTokenType.SingleLineComment || k.TokenType == TSqlTokenType.MultilineComment;
        }
        static int Next(IList<TSqlParserToken> t, int i, int last)
        {
            for (int j = i + 1; j <= last; j++) if (!Blank(t[j])) return j;
            return -1;
        }
        static int Prev(IList<TSqlParserToken> t, int i, int first)
        {
            for (int j = i - 1; j >= first; j--) if (!Blank(t[j])) return j;
            return -1;
        }
        static int Closing(IList<TSqlParserToken> t, int open, int last)
        {
            int d = 0;
            for (int j = open; j <= last; j++)
            {
                if (t[j].TokenType == TSqlTokenType.LeftParenthesis) d++;
                else if (t[j].TokenType == TSqlTokenType.RightParenthesis && --d == 0) return j;
            }
            return last;
        }
        static bool IsName(TSqlParserToken k) { return k.TokenType == TSqlTokenType.Identifier || k.TokenType == TSqlTokenType.QuotedIdentifier; }
        static bool IsPart(TSqlParserToken k) { return IsName(k) || Regex.IsMatch(k.Text, @"^[A-Za-z_][A-Za-z0-9_]*$"); }
        static string Unq(TSqlParserToken k)
        {
            string s = k.Text;
            if (k.TokenType != TSqlTokenType.QuotedIdentifier || s.Length < 2) return s;
            return s[0] == '[' ? s.Substring(1, s.Length - 2).Replace("]]", "]") : s.Substring(1, s.Length - 2).Replace("\"\"", "\"");
        }
        static string Unquote(TSqlParserToken k)
        {
            string s = k.TokenType == TSqlTokenType.UnicodeStringLiteral ? k.Text.Substring(1) : k.Text;
            return s.Substring(1, s.Length - 2).Replace("''", "'");
        }

        object ObjectId(string name, string type)
        {
            string[] parts = (name ?? string.Empty).Split('.').Select(p => p.Trim().Trim('[', ']', '"')).ToArray();
            string schema = parts.Length >= 3 ? Schema(parts[parts.Length - 3]) : "main";
            StandInRowset rs = Query("SELECT rowid + 1000, type FROM " + schema + ".sqlite_master WHERE name = @p0 COLLATE NOCASE AND type IN ('table', 'view')", parts.Last());
            if (rs.Rows.Count == 0) return null;
            string kind = (string)rs.Rows[0][1], want = (type ?? string.Empty).Trim().ToUpperInvariant();
            if ((want == "U" && kind != "table") || (want == "V" && kind != "view")) return null;
            return rs.Rows[0][0];
        }

        object Builtin(string f, List<string> a)
        {
            switch (f)
            {
                case "db_id": int id = StandInStore.DbId(Server, a.Count > 0 ? a[0] : Database); return id == 0 ? null : (object)id;
                case "object_id": return ObjectId(a.Count > 0 ? a[0] : null, a.Count > 1 ? a[1] : null);
                case "suser_sname": return Login;
                // Only the sysadmin role is known; any other role name gives 0, whereas SQL Server
                // checks every fixed server role.
                default: return a.Count > 0 && Eq(a[0], "sysadmin") && IsSysadmin(a.Count > 1 ? a[1] : Login) ? 1 : 0;   // is_srvrolemember
            }
        }

        /// <summary>
        /// GETDATE yields SQLite's local-time text "YYYY-MM-DD HH:MM:SS" without milliseconds, not
        /// a SQL Server datetime value.
        /// </summary>
        static readonly Dictionary<string, string[]> Rewrites = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {   // name -> { opening text, text for the first top-level comma (null: unchanged), closing text }
            { "len", new[] { "length(rtrim(", null, "))" } },
            { "left", new[] { "substr(", ", 1, ", ")" } },
            { "isnull", new[] { "ifnull(", null, ")" } },
            { "getdate", new[] { "datetime('now', 'localtime'", null, ")" } },
            { "object_name", new[] { "(SELECT o_.name FROM temp.sysobjects o_ WHERE o_.id = (", null, "))" } },
        };
        static readonly HashSet<string> Evaluated = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "db_id", "object_id", "suser_sname", "is_srvrolemember" };

        /// <summary>Rewrites the tokens first..last of a T-SQL statement or expression as SQLite SQL.</summary>
        string Map(IList<TSqlParserToken> t, int first, int last)
        {
            var sb = new StringBuilder();
            var open = new List<object[]>();   // { depth, comma text, closing text } of rewritten calls
            string limit = null;
            int depth = 0;
            bool hasPrimary = false;
            for (int i = first; i <= last; i++) hasPrimary |= Eq(t[i].Text, "primary");
            for (int i = first; i <= last; i++)
            {
                TSqlParserToken k = t[i];
                string s = k.Text;
                object[] top = open.Count > 0 && (int)open[open.Count - 1][0] == depth ? open[open.Count - 1] : null;
                switch (k.TokenType)
                {
                    case TSqlTokenType.WhiteSpace: case TSqlTokenType.SingleLineComment: case TSqlTokenType.MultilineComment: sb.Append(' '); continue;
                    case TSqlTokenType.Semicolon: case TSqlTokenType.EndOfFile: continue;
                    case TSqlTokenType.UnicodeStringLiteral: sb.Append(s.Substring(1)); continue;
                    case TSqlTokenType.HexLiteral: sb.Append(s.Length > 2 ? Convert.ToInt64(s.Substring(2), 16) : 0); continue;
                    case TSqlTokenType.Variable: sb.Append(Eq(s, "@@microsoftversion") ? StandInStore.MicrosoftVersion.ToString(CultureInfo.InvariantCulture) : s); continue;
                    case TSqlTokenType.LeftParenthesis: depth++; sb.Append('('); continue;
                    case TSqlTokenType.RightParenthesis:
                        if (top != null) { sb.Append((string)top[2]); open.RemoveAt(open.Count - 1); } else sb.Append(')');
                        depth--;
                        continue;
                    case TSqlTokenType.Comma:
                        if (top != null && top[1] != null) { sb.Append((string)top[1]); top[1] = null; } else sb.Append(',');
                        continue;
                }
                int nx = Next(t, i, last), pv = Prev(t, i, first);
                bool afterDot = i > first && t[i - 1].TokenType == TSqlTokenType.Dot;
                bool call = nx >= 0 && t[nx].TokenType == TSqlTokenType.LeftParenthesis && !afterDot;
                if (k.TokenType == TSqlTokenType.Top && nx >= 0)
                {
                    int j = nx;
                    bool paren = t[j].TokenType == TSqlTokenType.LeftParenthesis;
                    if (paren) j = Next(t, j, last);
                    limit = t[j].Text;
                    // Only a plain count is handled, and it is appended as LIMIT at the end of the
                    // whole mapped statement. TOP ... PERCENT and WITH TIES are not honoured as in
                    // SQL Server.
                    i = paren ? Next(t, j, last) : j;
                    continue;
                }
                if (Eq(s, "clustered") || Eq(s, "nonclustered")) continue;
                if (Eq(s, "identity") && call)
                {
                    i = Closing(t, nx, last);
                    Match m = Regex.Match(sb.ToString(), @"\b(big|small|tiny)?int(eger)?\s*$", RegexOptions.IgnoreCase);
                    // The seed and increment in IDENTITY(seed, increment) are dropped, so
                    // numbering is SQLite's autoincrement from 1 by 1. If the statement already
                    // mentions a primary key, IDENTITY is dropped entirely and no values are
                    // generated. SQL Server honours both.
                    if (!hasPrimary && m.Success) { sb.Length = m.Index; sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT"); hasPrimary = true; }
                    continue;
                }
                if (call && Rewrites.ContainsKey(s))
                {
                    string[] r = Rewrites[s];
                    if (Eq(s, "object_name")) needObjs = true;
                    sb.Append(r[0]);
                    depth++;
                    open.Add(new object[] { depth, r[1], r[2] });
                    i = nx;
                    continue;
                }
                // These functions are evaluated once in C# before SQLite runs, and take only
                // string or integer literals; SQL Server accepts any expression and evaluates per
                // row.
                if (call && Evaluated.Contains(s))
                {
                    int close = Closing(t, nx, last);
                    var args = new List<string>();
                    for (int j = nx + 1; j < close; j++)
                    {
                        TSqlTokenType ty = t[j].TokenType;
                        if (Blank(t[j]) || ty == TSqlTokenType.Comma) continue;
                        if (ty == TSqlTokenType.AsciiStringLiteral || ty == TSqlTokenType.UnicodeStringLiteral) args.Add(Unquote(t[j]));
                        else if (ty == TSqlTokenType.Integer) args.Add(t[j].Text);
                        else throw Err("The stand-in accepts only literal arguments in " + s + "().");
                    }
                    sb.Append(SqlLit(Builtin(s.ToLowerInvariant(), args)));
                    i = close;
                    continue;
                }
                if (Eq(s, "max") && pv >= 0 && t[pv].TokenType == TSqlTokenType.LeftParenthesis && nx >= 0 && t[nx].TokenType == TSqlTokenType.RightParenthesis)
                {
                    sb.Append("2147483647");   // varchar(max)
                    continue;
                }
                if (IsName(k) && !afterDot)
                {
                    var parts = new List<string> { Unq(k) };
                    int j = i;
                    while (j + 2 <= last && t[j + 1].TokenType == TSqlTokenType.Dot)
                    {
                        if (t[j + 2].TokenType == TSqlTokenType.Dot) { parts.Add(string.Empty); j++; continue; }
                        if (!IsPart(t[j + 2])) break;
                        parts.Add(Unq(t[j + 2]));
                        j += 2;
                    }
                    string name = parts[parts.Count - 1], mapped = null;
                    if (parts.Count >= 3)
                    {
                        if (Eq(name, "sysdatabases")) { needDbs = true; mapped = "temp.sysdatabases"; }
                        else if (Eq(name, "syslogins")) mapped = Schema("master") + ".syslogins";
                        else mapped = Schema(parts[parts.Count - 3]) + "." + Q(name);
                    }
                    else if (parts.Count == 2 && Eq(parts[0], "dbo")) mapped = Q(name);
                    else if (parts.Count == 2 && Eq(parts[0], "sys") && Eq(name, "sysdatabases")) { needDbs = true; mapped = "temp.sysdatabases"; }
                    else if (parts.Count == 2 && Eq(parts[0], "sys") && Eq(name, "columns")) { needCols = true; mapped = "temp.syscolumns"; }
                    if (mapped == null) for (int x = i; x <= j; x++) sb.Append(t[x].Text);
                    else sb.Append(mapped);
                    i = j;
                    continue;
                }
                sb.Append(s);
            }
            if (limit != null) sb.Append(" LIMIT ").Append(limit);
            return sb.ToString();
        }
    }
}
