/*
 * Helpers for a database setup tool that talk to SQL Server through the sqloledb OLE DB provider.
 * They test and open connections, create databases and logins, grant permissions, run script
 * batches, and pick update script folders by release. They also read stored release strings, clone
 * a company database through backup and restore, and drive a multi-step migration of the
 * eSigipOrtems databases that runs external executables and script files through the main form.
 * Most methods take an open OleDbConnection from the caller; those that need another database go
 * through CopyConnection, whose out flag tells whether a separate connection was opened and must
 * be closed afterwards. Failures mostly come back as a bool plus a ref message, and several
 * helpers swallow exceptions and return false or an empty value. Every command here sets
 * CommandTimeout to 0, so statements wait with no time limit.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.Sql;
using Microsoft.Win32;

namespace SetupDatabase
{
    /// <summary>
    /// Has no static fields, so calls share nothing except the connections and commands passed
    /// between them.
    /// </summary>
    public static class SqlUtil
    {
        /// <summary>
        /// Passes a null catalog, so no Initial Catalog is added and the session starts in the
        /// login's default database.
        /// </summary>
        public static bool TestConnection(string strServer, string strUser, string strPwd, bool bWinAut, bool bCheckIfAdmin, ref string strErrMsg)
        {
            return TestConnection(strServer, strUser, strPwd, null, bWinAut, bCheckIfAdmin, ref strErrMsg);
        }

        /// <summary>
        /// Opens a throwaway connection, optionally checks that the login is in the sysadmin role,
        /// and rejects servers whose major version is below 8. Returns true only when the
        /// connection opens and every requested check passes; otherwise strErrMsg holds the reason.
        /// With Windows authentication, server "SRV1" and catalog "DB", the connection string
        /// becomes "provider=sqloledb;data source=SRV1;integrated security=sspi;Initial
        /// Catalog=DB;". The connection is closed in finally on every path, including the early
        /// returns.
        /// </summary>
        public static bool TestConnection(string strServer, string strUser, string strPwd, string catalog, bool bWinAut, bool bCheckIfAdmin, ref string strErrMsg)
        {
            OleDbConnection conn = new OleDbConnection();
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;
            string loginName = String.Empty;
            int iServerVersion = 0;
            bool bIfAdmin = false;

            // Cleared first, so a true result always leaves the message empty.
            strErrMsg = String.Empty;

            try
            {
                // Open connection
                if (bWinAut)
                    conn.ConnectionString = String.Format("provider=sqloledb;data source={0};integrated security=sspi;", strServer);
                else
                    conn.ConnectionString = String.Format("provider=sqloledb;data source={0};user id={1};password={2};", strServer, strUser, strPwd);

                // The provider strings above end with ";", so the catalog can be appended as one
                // more key without a separator.
                if (!string.IsNullOrEmpty(catalog))
                    conn.ConnectionString += "Initial Catalog=" + catalog + ";";

                conn.Open();

                if (bCheckIfAdmin)
                {
                    cmd.Connection = conn;
                    // Zero means the command waits without a time limit.
                    cmd.CommandTimeout = 0;
                    // suser_sname() gives the name of the current login, and
                    // is_srvrolemember('sysadmin') gives 1 when that login belongs to the role.
                    cmd.CommandText = "select suser_sname() loginname, is_srvrolemember('sysadmin') check_if_admin";
                    dr = cmd.ExecuteReader();
                    // With no row, loginName stays empty and bIfAdmin stays false, so the admin
                    // check below fails and reports an empty login name.
                    if (dr.HasRows && dr.Read())
                    {
                        loginName = dr["loginname"].ToString();
                        // The column is cast straight to int; a DBNull value would make the cast
                        // throw, and the catch would then return its message.
                        bIfAdmin = ((int)dr["check_if_admin"] == 1) ? true : false;
                    }
                }

                // The version is read even when the admin check was not requested, so every
                // successful test also proves the server is recent enough.
                iServerVersion = GetSQLServerVersionMajor(conn);

                // Check version
                if (iServerVersion < 8)
                {
                    // Checked before the admin flag, so an old server is reported as unsupported
                    // even when the login is not an administrator.
                    strErrMsg = "Versione di SQL Server non supportata (" + iServerVersion + ").";
                    return false;
                }

                // Verifico se utente amministratore
                if ((bCheckIfAdmin) && (!bIfAdmin))
                {
                    strErrMsg = "L'utente " + loginName + " non è amministratore di SQL Server.";
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure, from a bad connection string to a refused login, ends here with the
                // provider's own message.
                strErrMsg = e.Message;
                return false;
            }
            finally
            {
                // The finally block also runs after the early returns above, so the reader and
                // command are released on every path.
                if(dr!=null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();

                // Close connection
                conn.Close();
            }
        }

        /// <summary>
        /// Points the caller's connection object at strServer and opens it, with no Initial
        /// Catalog, so the session lands in the login's default database. Returns false with
        /// strErrMsg set when opening fails. On success strErrMsg is left untouched, so callers
        /// that need an empty message clear it themselves.
        /// </summary>
        public static bool ConnectSQLServer(ref OleDbConnection con, string strServer, string strUser, string strPwd, bool bWinAut, ref string strErrMsg)
        {
            try
            {
                // An open OleDbConnection rejects a new ConnectionString, so it is closed before
                // the string is replaced.
                if (con.State == ConnectionState.Open)
                    con.Close();
                // Open connection
                if (bWinAut)
                    con.ConnectionString = "provider=sqloledb;data source=" + strServer + ";integrated security=sspi;";
                else
                    con.ConnectionString = "provider=sqloledb;data source=" + strServer + ";user id=" + strUser + ";password=" + strPwd + ";";

                con.Open();
                return true;
            }
            catch (Exception e)
            {
                strErrMsg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs strSQL on the caller's connection and loads the whole result into a new DataTable,
        /// since DataTable.Load reads the reader to its end. On any failure dtDataTable is null and
        /// strErrMsg holds the message; the two catch blocks act the same way. The reader and
        /// command are released in finally, but the connection stays open for the caller.
        /// </summary>
        public static bool OpenDataTable(ref OleDbConnection con, out DataTable dtDataTable, string strSQL, ref string strErrMsg)
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;
            // An out parameter must be set before any return, and null tells the caller that
            // nothing was loaded.
            dtDataTable = null;

            try
            {
                cmd.Connection = con;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strSQL;
                dr = cmd.ExecuteReader();
                dtDataTable = new DataTable();
                dtDataTable.Load(dr);
                return true;
            }
            catch (OleDbException e)
            {
                strErrMsg = e.Message;
                return false;
            }
            catch (Exception e)
            {
                strErrMsg = e.Message;
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Closes and then disposes the connection, and does nothing when it is null. Although the
        /// parameter is passed by ref, the caller's variable is not set to null here, so
        /// GetDatabaseVersion clears its own reference after calling.
        /// </summary>
        public static void DisconnectSQLServer(ref OleDbConnection con)
        {
            if (con != null)
            {
                con.Close();
                con.Dispose();
            }
        }

        /// <summary>
        /// Reports whether a database named strDatabase is listed in master.dbo.sysdatabases.
        /// Apostrophes in the name are doubled, so O'Neil is sent as 'O''Neil'. An empty name
        /// returns false without a query, and any error, including a null name, also returns false.
        /// A false result can therefore mean the database is absent or that the lookup failed. The
        /// reader is closed in finally, so callers can run further commands on the same connection.
        /// </summary>
        public static bool ExistDatabase(OleDbConnection con, string strDatabase)
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;

            try
            {
                if (strDatabase.Length == 0)
                    return false;

                cmd.Connection = con;
                cmd.CommandTimeout = 0;
                cmd.CommandText = "select 1 from master.dbo.sysdatabases where name = '" + strDatabase.Replace("'", "''") + "'";
                dr = cmd.ExecuteReader();
                // Only the presence of a row matters; the reader is not advanced.
                return dr.HasRows;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Creates strDatabase and then applies settings in separate statements: binary collation,
        /// simple recovery, statistics and option flags, and then ANSI null settings chosen by
        /// database type. The three eSigipOrtems types get ANSI_NULL_DEFAULT and ANSI_NULLS ON plus
        /// a compatibility level; every other type gets ANSI_NULL_DEFAULT OFF. Each statement runs
        /// on its own, so a failure after the CREATE leaves the new database in place with only
        /// part of the settings applied, and the method returns false with strErrMsg set.
        /// </summary>
        public static bool CreaDatabase(OleDbConnection con, string strDatabase, string strTipoDatabase, ref string strErrMsg)
        {
            OleDbCommand cmd = new OleDbCommand();
            string strSQL = string.Empty;

            try
            {
                // Create database
                strSQL = "create database " + QuoteName(strDatabase) + " collate Latin1_General_BIN";
                cmd.Connection = con;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strSQL;
                cmd.ExecuteNonQuery();

                // Alter recovery mode
                strSQL = "alter database " + QuoteName(strDatabase) + " set recovery simple";
                cmd.CommandText = strSQL;
                cmd.ExecuteNonQuery();

                strSQL = string.Empty;
                // A single ALTER DATABASE statement sets several options at once;
                // QUOTED_IDENTIFIER OFF makes double-quoted text a string literal by default in
                // this database.
                strSQL = strSQL + " ALTER DATABASE " + QuoteName(strDatabase) + " SET AUTO_CREATE_STATISTICS ON, AUTO_UPDATE_STATISTICS ON, QUOTED_IDENTIFIER OFF, RECURSIVE_TRIGGERS OFF, AUTO_CLOSE OFF, AUTO_SHRINK OFF ";
                cmd.CommandText = strSQL;
                cmd.ExecuteNonQuery();

                // In questi database fa vedere i campi NULL
                if (strTipoDatabase == Program.TipoDatabase.eSigipOrtemsConf ||
                    strTipoDatabase == Program.TipoDatabase.eSigipOrtemsUsr ||
                    strTipoDatabase == Program.TipoDatabase.eSigipOrtemsEnv)
                {
                    strSQL = string.Empty;
                    // With ANSI_NULL_DEFAULT ON, columns created without an explicit NULL or NOT
                    // NULL become nullable.
                    strSQL = strSQL + " ALTER DATABASE " + QuoteName(strDatabase) + " SET ANSI_NULL_DEFAULT ON, ANSI_NULLS ON ";
                    cmd.CommandText = strSQL;
                    cmd.ExecuteNonQuery();
                    
                    strSQL = string.Empty;
                    
                    // Servers with a major version below 11 get compatibility level 80 for these
                    // types; newer servers get 100.
                    if (GetSQLServerVersionMajor(con) < 11)
                    {
                        if (strTipoDatabase == Program.TipoDatabase.eSigipOrtemsConf ||
                            strTipoDatabase == Program.TipoDatabase.eSigipOrtemsUsr ||
                            strTipoDatabase == Program.TipoDatabase.eSigipOrtemsEnv)
                        {
                            // sp_dbcmptlevel takes the database name as a string literal, so it is
                            // quoted by doubling apostrophes rather than with brackets.
                            strSQL += " exec sp_dbcmptlevel '" + strDatabase.Replace("'", "''") + "', '80' \r\n";
                        }
                        else
                        {
                            strSQL += " exec sp_dbcmptlevel '" + strDatabase.Replace("'", "''") + "', '100' \r\n";
                        }
                    }                                      
                    else
                    {
                        strSQL += " exec sp_dbcmptlevel '" + strDatabase.Replace("'", "''") + "', '100' \r\n";
                    }
                    cmd.CommandText = strSQL;
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    strSQL = string.Empty;
                    // Other types keep columns NOT NULL by default when their scripts do not say
                    // otherwise.
                    strSQL = strSQL + " ALTER DATABASE " + QuoteName(strDatabase) + " SET ANSI_NULL_DEFAULT OFF ";
                    cmd.CommandText = strSQL;
                    cmd.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                strErrMsg = e.Message;
                return false;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        public static int GetSQLServerVersionMajor(OleDbConnection con)
        {
            OleDbCommand cmd = new OleDbCommand();
            int iVersion = 0;

            cmd.Connection = con;
            cmd.CommandTimeout = 0;
            cmd.CommandText = "select (@@microsoftversion / 0x1000000) & 0xff AS [VersionMajor]";
            iVersion = (int)cmd.ExecuteScalar();
            cmd.Dispose();

            return iVersion;
        }

        /// <summary>
        /// Turns a value into a SQL literal for string-built statements. DBNull or a value whose
        /// text is empty becomes the bare word null; anything else is wrapped in apostrophes with
        /// inner apostrophes doubled. "O'Neil" becomes 'O''Neil', and "" becomes null. A null
        /// reference, as opposed to DBNull, throws at ToString.
        /// </summary>
        public static string SQLFmt(object objVal)
        {
            if (objVal == DBNull.Value || objVal.ToString() == string.Empty)
                return "null";

            return ("'" + objVal.ToString().Replace("'", "''") + "'");
        }

        /// <summary>
        /// Same as the full overload with commit false, so no transaction is begun.
        /// </summary>
        public static bool ExecCommand(OleDbConnection conBase, string strDatabase, SetupDatabaseOptions options, bool bCheckChangeDB, string strSQL, ref string strErrMsg, ref ExtendedScriptSqlError extError)
        {
            return ExecCommand(conBase, strDatabase, options, bCheckChangeDB, strSQL, ref strErrMsg, false, ref extError);
        }
        /// <summary>
        /// Runs one SQL batch. When bCheckChangeDB is set, the batch runs on a connection placed on
        /// strDatabase by CopyConnection, and with commit set it runs inside a transaction begun on
        /// that connection. A server error whose text is exactly "{SKIP_FILE}" or
        /// "{ERR_SKIP_DATABASE}" counts as success: the method returns true and reports the
        /// matching value in extError, so callers can skip work instead of failing. Any other error
        /// returns false with strErrMsg set.
        /// </summary>
        public static bool ExecCommand(OleDbConnection conBase, string strDatabase, SetupDatabaseOptions options, bool bCheckChangeDB, string strSQL, ref string strErrMsg, bool commit, ref ExtendedScriptSqlError extError)
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbConnection con = conBase;
            OleDbTransaction trans = null;
            bool isLocalConnection = false;

            try
            {
                if (bCheckChangeDB)
                {
                    // CopyConnection hands back conBase itself when it is already on strDatabase;
                    // isLocalConnection is true only when a new connection was opened here.
                    con = CopyConnection(conBase, strDatabase, options, out isLocalConnection);
                    if (commit)
                        trans = con.BeginTransaction();
                }

                cmd.Connection = con;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strSQL;
                // With trans still null, the command runs outside any explicit transaction.
                cmd.Transaction = trans;
                cmd.ExecuteNonQuery();

                // Reset before the commit, so a successful run never carries an earlier extended
                // error back to the caller.
                extError = ExtendedScriptSqlError.NO_EXT_ERROR;
                if (commit)
                    cmd.Transaction.Commit();

                return true;
            }
            catch (OleDbException ex)
            {
                strErrMsg = ex.Message;

                // The match is on the whole message text, so any extra wording in the server error
                // makes it an ordinary failure.
                if (ex.Message == "{SKIP_FILE}")
                {
                    extError = ExtendedScriptSqlError.SKIP_FILE;
                    return true;
                }

                if (ex.Message == "{ERR_SKIP_DATABASE}")
                {
                    extError = ExtendedScriptSqlError.ERR_SKIP_DATABASE;
                    return true;
                }

                // Other provider errors undo the work done inside the transaction.
                if (commit)
                    cmd.Transaction.Rollback();
                
                return false;
            }
            catch (Exception ex)
            {
                // Non-provider exceptions are never treated as sentinels.
                extError = ExtendedScriptSqlError.NO_EXT_ERROR;
                strErrMsg = ex.Message;
                
                if (commit)
                    cmd.Transaction.Rollback();
                    
                return false;
            }
            finally
            {
                if (commit)
                    trans = null;

                cmd.Dispose();

                // Only a connection opened by CopyConnection is closed here; the caller's conBase
                // stays open.
                if(isLocalConnection)
                    DisconnectSQLServer(ref con);
            }
        }

        /// <summary>
        /// Reports whether master.dbo.syslogins has a login named strLogin, with apostrophes
        /// doubled in the literal. Any error gives false, so a failed lookup reads the same as a
        /// missing login.
        /// </summary>
        public static bool ExistLogin(OleDbConnection con, string strLogin)
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;
            bool bExists;

            try
            {
                cmd.Connection = con;
                cmd.CommandTimeout = 0;
                cmd.CommandText = "select * from master.dbo.syslogins where name = '" + strLogin.Replace("'", "''") + "'";
                dr = cmd.ExecuteReader();
                bExists = (dr.HasRows) ? true : false;
            }
            catch
            {
                bExists = false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();
            }

            return bExists;
        }

        /// <summary>
        /// Maps strLogin into strDatabase as a user with default schema dbo and adds it to
        /// db_owner. The USE statement runs on the caller's connection, so that connection stays on
        /// strDatabase after the call. CREATE USER and ALTER USER may fail, for example when the
        /// user already exists, without stopping the method. Only the USE and the sp_addrolemember
        /// calls decide the result, so an existing user still gets the role.
        /// </summary>
        public static bool GrantDbOwnerPermission(OleDbConnection con, string strLogin, string strDatabase)
        {
            OleDbCommand cmd = new OleDbCommand();
            bool bSuccess = true;

            cmd.Connection = con;
            // The same command object is reused for each statement, because TryExecuteNonQuery
            // replaces its text each time.
            cmd.CommandTimeout = 0;

            // If the switch fails, nothing else is attempted and false is returned.
            bSuccess = TryExecuteNonQuery(cmd, "use " + QuoteName(strDatabase));
            if (bSuccess)
            {
                TryExecuteNonQuery(cmd, "CREATE USER " + QuoteName(strLogin) + " FOR LOGIN " + QuoteName(strLogin));
                TryExecuteNonQuery(cmd, "ALTER USER " + QuoteName(strLogin) + " WITH DEFAULT_SCHEMA=[dbo]");
                bSuccess = TryExecuteNonQuery(cmd, "EXEC sp_addrolemember  N'db_owner', N'" + strLogin.Replace("'", "''") + "'");
            }

            cmd.Dispose();

            return bSuccess;
        }

        /// <summary>
        /// Ensures strLogin exists with password strPwd: a missing login is created, and an
        /// existing one has its password reset. Servers with major version 8 or below use the
        /// sp_addlogin and sp_password procedures; newer ones use CREATE or ALTER LOGIN with
        /// check_policy off. Then the login is either added to sysadmin or removed from eight fixed
        /// server roles. The existence query is outside any try, so its errors reach the caller.
        /// With bAdmin set, the result is that of the role addition, which overwrites the result of
        /// the create or alter step.
        /// </summary>
        public static bool CreateLogin(OleDbConnection con, string strLogin, string strPwd, bool bAdmin)
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;
            int iSQLServerVersionMajor = GetSQLServerVersionMajor(con);
            bool bSuccess = true;
            bool bExists;

            cmd.Connection = con;
            cmd.CommandTimeout = 0;

            // Se il login non esiste allora lo creo, altrimenti ne cambio la password
            cmd.CommandText = "select * from master.dbo.syslogins where name = '" + strLogin.Replace("'", "''") + "'";
            // The reader is closed before any other statement runs on this connection.
            dr = cmd.ExecuteReader();
            bExists = (dr.HasRows) ? true : false;
            dr.Close();
            dr.Dispose();

            // Gestione errori
            if (!bExists)
            {
                // The major version read above chooses between the old system procedures and the
                // LOGIN statements.
                if (iSQLServerVersionMajor <= 8)
                    bSuccess = TryExecuteNonQuery(cmd, "exec master.dbo.sp_addlogin '" + strLogin.Replace("'", "''") + "', '" + strPwd.Replace("'", "''") + "'");
                else
                    bSuccess = TryExecuteNonQuery(cmd, "create login " + QuoteName(strLogin) + " with password = '" + strPwd.Replace("'", "''") + "', check_policy = off");
            }
            else
            {
                if (iSQLServerVersionMajor <= 8)
                    bSuccess = TryExecuteNonQuery(cmd, "exec master.dbo.sp_password null, '" + strPwd.Replace("'", "''") + "', '" + strLogin.Replace("'", "''") + "'");
                else
                    bSuccess = TryExecuteNonQuery(cmd, "alter login " + QuoteName(strLogin) + " with password = '" + strPwd.Replace("'", "''") + "', check_policy = off");
            }

            // Forzo il login ad essere di tipo amministratore
            if (bAdmin)
                bSuccess = TryExecuteNonQuery(cmd, "exec master.dbo.sp_addsrvrolemember '" + strLogin.Replace("'", "''") + "', 'sysadmin'");
            else
            {
                // The quoted login literal is built once and reused for the role removals below.
                string strLoginLiteral = "'" + strLogin.Replace("'", "''") + "'";
                // Failures here are ignored, since dropping a role the login does not hold raises
                // an error that does not matter.
                TryExecuteNonQuery(cmd, "exec master.dbo.sp_dropsrvrolemember " + strLoginLiteral + ", 'sysadmin'");
                TryExecuteNonQuery(cmd, "exec master.dbo.sp_dropsrvrolemember " + strLoginLiteral + ", 'securityadmin'");
                TryExecuteNonQuery(cmd, "exec master.dbo.sp_dropsrvrolemember " + strLoginLiteral + ", 'serveradmin'");
                TryExecuteNonQuery(cmd, "exec master.dbo.sp_dropsrvrolemember " + strLoginLiteral + ", 'setupadmin'");
                TryExecuteNonQuery(cmd, "exec master.dbo.sp_dropsrvrolemember " + strLoginLiteral + ", 'processadmin'");
                TryExecuteNonQuery(cmd, "exec master.dbo.sp_dropsrvrolemember " + strLoginLiteral + ", 'diskadmin'");
                TryExecuteNonQuery(cmd, "exec master.dbo.sp_dropsrvrolemember " + strLoginLiteral + ", 'dbcreator'");
                TryExecuteNonQuery(cmd, "exec master.dbo.sp_dropsrvrolemember " + strLoginLiteral + ", 'bulkadmin'");
            }

            cmd.Dispose();

            return bSuccess;
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket inside it, so a]b
        /// becomes [a]]b]. A null name throws.
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Sets commandText on the caller's command, which keeps its connection, timeout and
        /// transaction, and runs it. Any exception gives false and is otherwise dropped.
        /// </summary>
        static bool TryExecuteNonQuery(OleDbCommand cmd, string commandText)
        {
            cmd.CommandText = commandText;
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// Gives Program.LOGIN_USER access to strDatabase and, for a few database types, grants it
        /// rights on specific tables. The user is created when the database's sysusers has no row
        /// of that name; otherwise sp_change_users_login 'update_one' links the existing user to
        /// the login of the same name. Every grant ignores failures, so the method returns true
        /// whenever it gets past the existence query. Errors from CopyConnection or from that query
        /// reach the caller.
        /// </summary>
        public static bool CreateUserLogin(OleDbConnection conBase, string strDatabase, string strTipoDatabase, SetupDatabaseOptions options)
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbConnection con = null;
            OleDbDataReader dr;
            bool bExists;
            // The version is read on conBase before switching databases; it is a server property,
            // so the result is the same on either connection.
            int iSQLServerVersionMajor = GetSQLServerVersionMajor(conBase);
            bool isLocalConnection = false;

            // Porto la connessione sul database appropriato
            con = CopyConnection(conBase, strDatabase, options, out isLocalConnection);

            cmd.Connection = con;
            cmd.CommandTimeout = 0;

            // Se il login non esiste allora lo creo, altrimenti ne cambio la password (tanto c'è già)
            cmd.CommandText = "select * from sysusers where name = '" + Program.LOGIN_USER + "'";
            dr = cmd.ExecuteReader();
            bExists = (dr.HasRows) ? true : false;

            dr.Close();
            dr.Dispose();

            // Gestione errori
            if (!bExists)
            {
                if (iSQLServerVersionMajor <= 8)
                    TryExecuteNonQuery(cmd, "exec sp_grantdbaccess login, " + Program.LOGIN_USER);
                else
                    TryExecuteNonQuery(cmd, "create user [" + Program.LOGIN_USER + "] for login [" + Program.LOGIN_USER + "] with default_schema = dbo");
            }
            else
            {
                TryExecuteNonQuery(cmd, "exec sp_change_users_login 'update_one', '" + Program.LOGIN_USER + "', '" + Program.LOGIN_USER + "'");
            }

            // Each type check is independent; types not named below get no table grants.
            if (strTipoDatabase == Program.TipoDatabase.ESASession)
            {
                TryExecuteNonQuery(cmd, "grant select on FW_Licensors to " + Program.LOGIN_USER);
                TryExecuteNonQuery(cmd, "grant select on FW_UserLicensor to " + Program.LOGIN_USER);
                TryExecuteNonQuery(cmd, "grant select, update, delete on FW_Sessions to " + Program.LOGIN_USER);
                TryExecuteNonQuery(cmd, "grant select on FW_SessionLicensorConfigurations to " + Program.LOGIN_USER);
                TryExecuteNonQuery(cmd, "grant select on FW_SessionConfigurations to " + Program.LOGIN_USER);
                TryExecuteNonQuery(cmd, "grant select on FW_SessionSTDConfigurations to " + Program.LOGIN_USER);
                TryExecuteNonQuery(cmd, "grant select on FW_SESSION_VERSION to " + Program.LOGIN_USER);
                // The GDPR tables are only granted when they exist, as the helper checks for each
                // one.
                GrantPermissionToLoginUserOnGdprTables(cmd);
            }

            if (strTipoDatabase == Program.TipoDatabase.ESAFramework)
            {
                TryExecuteNonQuery(cmd, "grant select on FW_Companies to " + Program.LOGIN_USER);
                TryExecuteNonQuery(cmd, "grant select on FW_UsersCompanies to " + Program.LOGIN_USER);
                TryExecuteNonQuery(cmd, "grant select on FW_Users to " + Program.LOGIN_USER);
            }

            if (strTipoDatabase == Program.TipoDatabase.eSYS)
            {
                TryExecuteNonQuery(cmd, "grant select on TS_AZIENDE_INFO to " + Program.LOGIN_USER);
            }
            // A local connection from CopyConnection is closed here; the caller's connection is
            // left open.
            cmd.Dispose();
            if(isLocalConnection)
                DisconnectSQLServer(ref con);

            return true;
        }
        /// <summary>
        /// Grants Program.LOGIN_USER rights on two tables, each inside an OBJECT_ID check with type
        /// 'U', so the batch does nothing when the user table is absent. Failures are ignored like
        /// the other grants.
        /// </summary>
        private static void GrantPermissionToLoginUserOnGdprTables(OleDbCommand cmd)
        {
            string query = "IF OBJECT_ID(N'FW_TsIdMapping', N'U') IS NOT NULL" +
                            "\nbegin" +
                            "\ngrant select, insert, update, delete on FW_TsIdMapping to " + Program.LOGIN_USER +
                            "\nend";
            TryExecuteNonQuery(cmd, query);

            query = "IF OBJECT_ID(N'FW_PbD', N'U') IS NOT NULL" +
                    "\nbegin" +
                    "\ngrant select, update on FW_PbD to " + Program.LOGIN_USER +
                    "\nend";
            TryExecuteNonQuery(cmd, query);
        }

        public static string[] GetScriptDirectories(string strPathScript, string strTipoDatabase, string strTipoScript, string strCurrentRelease, bool bReturnOnlyMax)
        {
            List<string> strRetValue = new List<string>();
            string strSubDir;
            string strDirectory = string.Empty;
            string directoryMax = string.Empty;

            string releaseToCompare = string.Empty;

            strPathScript = strPathScript.Trim();
            strPathScript = Path.Combine(strPathScript, strTipoDatabase);
            strPathScript = Path.Combine(strPathScript, strTipoScript);

            // The trailing backslash makes GetDirectories list the folder's contents and not look
            // the folder up by name.
            if (!strPathScript.EndsWith("\\"))
                strPathScript += "\\";

            string[] strDirectories = System.IO.Directory.GetDirectories(strPathScript, "*.*", SearchOption.TopDirectoryOnly);
            Array.Sort(strDirectories, StringComparer.OrdinalIgnoreCase);

            strCurrentRelease = ReFactorBadReleaseFormat(strCurrentRelease, strTipoDatabase);

            for (int i = 0; i < strDirectories.Length; i++)
            {
                strSubDir = Path.GetFileName(strDirectories[i]).Trim().ToUpper();
                strDirectory = strDirectories[i].Trim();

                // String.CompareTo uses the current culture, and a positive result means the
                // folder name sorts after the current release.
                if (strSubDir.CompareTo(strCurrentRelease) > 0)
                {
                    if (bReturnOnlyMax)
                    {
                        // The full path is compared, and directoryMax starts empty, so the first
                        // qualifying folder always wins at first. All paths share the same parent,
                        // so the comparison orders them by folder name.
                        if (strDirectory.CompareTo(directoryMax) > 0)
                        {
                            // The list holds at most one entry in this mode: the first match is
                            // added, and each later, larger match replaces it.
                            if (strRetValue.Count == 0)
                                strRetValue.Add(strDirectory);
                            else
                                strRetValue[0] = strDirectory;

                            directoryMax = strDirectory;
                        }
                    }
                    else
                    {
                        strRetValue.Add(strDirectory);
                    }
                }
            }
            return strRetValue.ToArray();
        }

        /// <summary>
        /// Returns the PATH value of a fixed HKLM key, or null or empty when neither place has it.
        /// Registry.GetValue gives null for a missing key and the empty default for a missing
        /// value; both cases throw on purpose so the catch retries under Wow6432Node. Wow6432Node
        /// holds the 32-bit registry view on 64-bit Windows. The second lookup is returned as it
        /// is, even when it is null or empty.
        /// </summary>
        public static string GetPathInstallazioneOrtems() {
            string pathReturn = null;
            try {
                pathReturn = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\ORTEMS\\MP\\7.4.0\\MP&PS", "PATH", String.Empty);
               	if (pathReturn == null || (pathReturn != null && pathReturn.Length == 0)) {
					throw new System.Exception("Chiave ortems installazione non trovata a 32 bit");      
                }
                
            } catch {
                try {
                     // Errors from this second lookup, such as a value that is not a string, give
                     // null.
                     pathReturn = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\ORTEMS\\MP\\7.4.0\\MP&PS", "PATH", String.Empty);
                } catch {
                     pathReturn = null;
                }
            }
            return pathReturn;
        }
        
      	/// <summary>
      	/// Runs the 7.3-to-7.4 conversion for the three eSigipOrtems types and returns false for
      	/// any other type. If the default Usr or Conf database is missing, it returns true at once.
      	/// When either database reports a version starting with "73", the user is asked to confirm.
      	/// The steps then run in order, each only if the previous one succeeded: upddb.exe,
      	/// CreateOrtemsUser, CreateEnvironnementStandard, CreateEnvironnementENV for each ENV
      	/// database, CreateEnvClassStandard, CreateEnvClassENV for each ENV database, upddb.exe
      	/// again, then confvisu.exe. External tools block this thread until they exit, and every
      	/// failure is shown in a message box.
      	/// </summary>
      	public static bool MigrateOrtemsTo740 (OleDbConnection conBase, string strServer, string strDatabase, string strTipoDatabase, SetupDatabaseOptions options, Form parent){
			bool bReturn = false;
      		if (strTipoDatabase.CompareTo(Program.TipoDatabase.eSigipOrtemsEnv) == 0 || 
                strTipoDatabase.CompareTo(Program.TipoDatabase.eSigipOrtemsConf) == 0 ||
                strTipoDatabase.CompareTo(Program.TipoDatabase.eSigipOrtemsUsr) == 0)
            {
            	// The non-short-circuit & still requires both databases to exist; it only means
            	// both lookups always run.
            	if ( ExistDatabase(conBase, Program.DefaultDatabaseOrtemsUsr) & ExistDatabase(conBase, Program.DefaultDatabaseOrtemsConf)  ) {
                    // RetrieveOrtemsVersionFromDatabase falls back to "730", so a database whose
                    // version cannot be read is treated as still at 7.3.
                    string dbOrtemsUsr = RetrieveOrtemsVersionFromDatabase(conBase, options, Program.DefaultDatabaseOrtemsUsr);
                    string dbOrtemsConf = RetrieveOrtemsVersionFromDatabase(conBase, options, Program.DefaultDatabaseOrtemsConf);
                    
             		// && binds tighter than ||, so this reads as (Usr known and 73x) or (Conf
             		// known and 73x).
             		if (dbOrtemsUsr!= null && dbOrtemsUsr.StartsWith("73") || (dbOrtemsConf!= null && dbOrtemsConf.StartsWith("73"))){
                        // Cancel skips the whole conversion and bReturn stays false, unless the
                        // "74" check further down sets it.
                        if (MessageBox.Show ("E' richiesta la conversione dei database di Ortems alla versione 7.4.0. Verrà lanciata automaticamente la procedura di conversione. Continuare? Se si risponde OK è necessario disporre di una licenza valida per la versione 7.4.0. altrimenti Ortems NON sarà piu' utilizzabile.", Program.MESSAGE_CAPTION, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK) {
              	            string pathInstall = GetPathInstallazioneOrtems();
              	            List<string> dbOrtemsConfEnv = null;
              	            
                           	if (!string.IsNullOrEmpty(pathInstall)){
								MessageBox.Show ("Procedere convertendo il database degli utenti alla versione 7.4.0.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                string pathupdb = Path.Combine(pathInstall, "bin\\upddb.exe");
                                // WaitForExit blocks until the tool closes, so the version read
                                // below sees what the tool did.
                                Process.Start(new ProcessStartInfo {FileName = pathupdb, Arguments = null}).WaitForExit();
                                dbOrtemsUsr = RetrieveOrtemsVersionFromDatabase(conBase, options, Program.DefaultDatabaseOrtemsUsr);
                                // After the tool, a Usr database still at 73 stops the chain; only
                                // a version starting with "74" lets it go on, and any other prefix
                                // also leaves bReturn false.
                                if (dbOrtemsUsr!= null && dbOrtemsUsr.StartsWith("73")){
                                    MessageBox.Show ("Procedura di conversione database degli utenti alla versione 7.4.0. terminata senza conversione dei database. L'aggiornamento alla versione 7.4.0. non verrà effettuato.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);                               
                                }else{
									if (dbOrtemsUsr!= null && dbOrtemsUsr.StartsWith("74")){
                                   		bReturn = true;
                                    }
                                }
                            }else{
                           	    // Without an install path no tool can be run, so every step below
                           	    // is skipped because bReturn is false.
                           	    bReturn = false;
             					MessageBox.Show ("Chiave di installazione di Ortems 7.40 non trovata. I database NON potranno essere convertiti.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning); 
                            }
                            
							if (bReturn){
                                bReturn = CreateOrtemsUser (conBase, options, parent);
                            }
                            
                            if (bReturn){
                                bReturn = CreateEnvironnementStandard( conBase,  options,  parent);
                            }
                            // ENV databases are listed only after the standard steps succeed. A
                            // null list, meaning none were found, leaves bReturn true and skips
                            // both loops.
                            dbOrtemsConfEnv = null;
                            if (bReturn){
                                dbOrtemsConfEnv = RetrieveOrtemsENVDatabase (conBase, options);
                                if( dbOrtemsConfEnv != null && dbOrtemsConfEnv.Count > 0){
                                    for(int i = 0; i < dbOrtemsConfEnv.Count; i++){
                                        // The first ENV database that fails stops the loop;
                                        // earlier ones keep their changes.
                                        if (!CreateEnvironnementENV( conBase,  options, dbOrtemsConfEnv[i], parent)){
                                            bReturn = false;
                                        	break;
                                        }
                                    }
                                 }
                            }
                            
                            if (bReturn){
                                bReturn = CreateEnvClassStandard( conBase,  options,  parent);
                            }
                            if (bReturn) {
                                if (dbOrtemsConfEnv != null && dbOrtemsConfEnv.Count > 0){
                                    for(int i = 0; i < dbOrtemsConfEnv.Count; i++){
                                        if (!CreateEnvClassENV( conBase,  options, dbOrtemsConfEnv[i], parent)){
                                            bReturn = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (bReturn){
                                MessageBox.Show ("Procedere convertendo manualmente gli ambienti ENV utilizzando utente ORTEMS.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                // pathInstall is non-empty here, because bReturn can only be true
                                // after the branch that found it.
                                string pathupdb = Path.Combine(pathInstall, "bin\\upddb.exe");
                                Process.Start(new ProcessStartInfo {FileName = pathupdb, Arguments = null}).WaitForExit();
                                if (dbOrtemsConfEnv != null && dbOrtemsConfEnv.Count > 0){
                                    bool bReturn2 = true;
									// Each ENV database must have left 7.3 after the second tool
									// run. The first one still at 73 fails the whole migration.
									for(int i = 0; i < dbOrtemsConfEnv.Count; i++){
                                    	string dbOrtemsEnv = RetrieveOrtemsVersionFromDatabase(conBase, options, dbOrtemsConfEnv[i]);
                                    	if (dbOrtemsEnv != null && dbOrtemsEnv.StartsWith("73")){
                                        	bReturn2 = false;
                                        	MessageBox.Show ("Procedura di conversione databases ENV alla versione 7.4.0. terminata senza conversione dei database. L'aggiornamento alla versione 7.4.0. non verrà effettuato.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                            break;
                                    	}
                                    }
                                    if (!bReturn2){
                                        bReturn = false;
                                    }
                                }
                            }
                            
                            if (bReturn){
                                MessageBox.Show ("Procedere convertendo manualmente gli ambienti CONF (Interfaccia) dal VIC EDITOR utilizzando utente ORTEMS.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                string pathconfvisu = Path.Combine(pathInstall, "bin\\confvisu.exe");
                                Process.Start(new ProcessStartInfo {FileName = pathconfvisu, Arguments = null}).WaitForExit();
                                // Only the Conf database is re-read after confvisu.exe; a version
                                // still starting with "73" fails the migration.
                                string dbOrtemsConfConverted = RetrieveOrtemsVersionFromDatabase(conBase, options, Program.DefaultDatabaseOrtemsConf);
                                if (dbOrtemsConfConverted != null && dbOrtemsConfConverted.StartsWith("73")){
                                    bReturn = false;
                                    MessageBox.Show ("Procedura di conversione database CONF alla versione 7.4.0. terminata senza conversione dei database. L'aggiornamento alla versione 7.4.0. non verrà effettuato.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                            }
                        }
            		}
                    // Runs whether or not the conversion block ran. It uses the versions as last
                    // read: dbOrtemsUsr may have been refreshed after the first tool run, but
                    // dbOrtemsConf is not re-read here.
                    if( (dbOrtemsUsr!= null && dbOrtemsUsr.StartsWith("74")) || (dbOrtemsConf!= null && dbOrtemsConf.StartsWith("74"))){
                    	string strRelease = GetDatabaseVersion (strServer, Program.DefaultDatabaseOrtemsConf, Program.TipoDatabase.eSigipOrtemsConf, options);
                        if (strRelease != null && strRelease.IndexOf("7.4") < 0)
                            bReturn = true;
                    }
            	}else{
                 	// Without both default databases there is nothing to convert, so the caller
                 	// may go on.
                 	bReturn = true;
            	}
            }
            return bReturn;
      	}
        
		private static bool CreateOrtemsUser (OleDbConnection conBase, SetupDatabaseOptions options, Form parent){
			bool bReturn = true;
            try {
                // Path.Combine with a single argument returns it unchanged, so the path is exactly
                // PathScript followed by the fixed relative part.
                string strInitialTransformScript = Path.Combine(options.PathScript + "\\ORTDBUsr\\Update\\7.4.0.1\\01_Creazione_User_Ortems.sql");
                SqlUtil.ExtendedScriptSqlError extSqlError = new SqlUtil.ExtendedScriptSqlError();
            	((frmMain)parent).strCurrentDatabaseOrtemsUsr = Program.DefaultDatabaseOrtemsUsr;
                if (!((frmMain)parent).ExecuteFileScriptSQL(conBase, Program.DefaultDatabaseOrtemsUsr, strInitialTransformScript, ref extSqlError) || ((frmMain)parent).bErroreSQL)
					throw new Exception(extSqlError.ToString());
			}catch{
				MessageBox.Show ("Creazione utente ORTEMS fallita. L'aggiornamento alla versione 7.4.0. non verrà effettuato.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				bReturn = false;
			}
			return bReturn;         
		}
         /// <summary>
         /// Same pattern as CreateOrtemsUser, using script 04 against the default Usr database,
         /// with its own failure message.
         /// </summary>
         private static bool CreateEnvClassStandard (OleDbConnection conBase, SetupDatabaseOptions options, Form parent){
			bool bReturn = true;
            try {
                string strInitialTransformScript = Path.Combine(options.PathScript + "\\ORTDBUsr\\Update\\7.4.0.1\\04_Creazione_Env_Class_Standard.sql");
                SqlUtil.ExtendedScriptSqlError extSqlError = new SqlUtil.ExtendedScriptSqlError();
            	((frmMain)parent).strCurrentDatabaseOrtemsUsr = Program.DefaultDatabaseOrtemsUsr;
                if (!((frmMain)parent).ExecuteFileScriptSQL(conBase, Program.DefaultDatabaseOrtemsUsr, strInitialTransformScript, ref extSqlError) || ((frmMain)parent).bErroreSQL)
					throw new Exception(extSqlError.ToString());
			}catch{
				MessageBox.Show ("Creazione ENV_CLASS Stamdard fallita. L'aggiornamento alla versione 7.4.0. non verrà effettuato.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				bReturn = false;
			}
			return bReturn;         
		}
        
         /// <summary>
         /// Same pattern using script 03, but it also sets the form's current ENV database to name,
         /// so each call targets one ENV database while the script still runs against the default
         /// Usr database.
         /// </summary>
         private static bool CreateEnvironnementENV (OleDbConnection conBase, SetupDatabaseOptions options, string name, Form parent){
			bool bReturn = true;
            try {
                string strInitialTransformScript = Path.Combine(options.PathScript + "\\ORTDBUsr\\Update\\7.4.0.1\\03_Creazione_Environnement_ENV.sql");
                SqlUtil.ExtendedScriptSqlError extSqlError = new SqlUtil.ExtendedScriptSqlError();
            	((frmMain)parent).strCurrentDatabaseOrtemsUsr = Program.DefaultDatabaseOrtemsUsr;
                ((frmMain)parent).strCurrentDatabaseOrtemsEnv = name;
                if (!((frmMain)parent).ExecuteFileScriptSQL(conBase, Program.DefaultDatabaseOrtemsUsr, strInitialTransformScript, ref extSqlError) || ((frmMain)parent).bErroreSQL)
					throw new Exception(extSqlError.ToString());
			}catch{
				MessageBox.Show (string.Format("Creazione Environnement per database {0} fallita. L'aggiornamento alla versione 7.4.0. non verrà effettuato.", name), Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				bReturn = false;
			}
			return bReturn;         
		}

		/// <summary>
		/// Same as CreateEnvironnementENV but with script 05. It shows the same failure text, so
		/// the message alone does not tell the two steps apart.
		/// </summary>
		private static bool CreateEnvClassENV (OleDbConnection conBase, SetupDatabaseOptions options, string name, Form parent){
			bool bReturn = true;
            try {
                string strInitialTransformScript = Path.Combine(options.PathScript + "\\ORTDBUsr\\Update\\7.4.0.1\\05_Creazione_Env_Class_ENV.sql");
                SqlUtil.ExtendedScriptSqlError extSqlError = new SqlUtil.ExtendedScriptSqlError();
            	((frmMain)parent).strCurrentDatabaseOrtemsUsr = Program.DefaultDatabaseOrtemsUsr;
                ((frmMain)parent).strCurrentDatabaseOrtemsEnv = name;
                if (!((frmMain)parent).ExecuteFileScriptSQL(conBase, Program.DefaultDatabaseOrtemsUsr, strInitialTransformScript, ref extSqlError) || ((frmMain)parent).bErroreSQL)
					throw new Exception(extSqlError.ToString());
			}catch{
				MessageBox.Show (string.Format("Creazione Environnement per database {0} fallita. L'aggiornamento alla versione 7.4.0. non verrà effettuato.", name), Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				bReturn = false;
			}
			return bReturn;         
		}
        
		/// <summary>
		/// Same pattern using script 02 against the default Usr database, with its own failure
		/// message.
		/// </summary>
		private static bool CreateEnvironnementStandard (OleDbConnection conBase, SetupDatabaseOptions options, Form parent){
			bool bReturn = true;
            try {
                string strInitialTransformScript = Path.Combine(options.PathScript + "\\ORTDBUsr\\Update\\7.4.0.1\\02_Creazione_Environnement_standard.sql");
                SqlUtil.ExtendedScriptSqlError extSqlError = new SqlUtil.ExtendedScriptSqlError();
            	((frmMain)parent).strCurrentDatabaseOrtemsUsr = Program.DefaultDatabaseOrtemsUsr;
                if (!((frmMain)parent).ExecuteFileScriptSQL(conBase, Program.DefaultDatabaseOrtemsUsr, strInitialTransformScript, ref extSqlError) || ((frmMain)parent).bErroreSQL)
					throw new Exception(extSqlError.ToString());
			}catch{
				MessageBox.Show ("Popolamento Environnement standard fallita. L'aggiornamento alla versione 7.4.0. non verrà effettuato.", Program.MESSAGE_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				bReturn = false;
			}
			return bReturn;         
		}
        
        /// <summary>
        /// Returns the names of all databases whose name matches LIKE 'ENV%', read from
        /// sys.sysdatabases on a connection placed on master. Returns null, never an empty list,
        /// when there are none or when anything fails, since errors are swallowed. A local
        /// connection is closed but not disposed; the caller's conBase is left open.
        /// </summary>
        private static List<string> RetrieveOrtemsENVDatabase (OleDbConnection conBase, SetupDatabaseOptions options) {
            List<string> retValue = null;
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;
            OleDbConnection con = null;
            bool isLocalConnection = false;

            try
            {
                // Porto la connessione sul database appropriato
                con = CopyConnection(conBase, "master", options, out isLocalConnection);

                cmd.Connection = con;
                cmd.CommandTimeout = 0;

                cmd.CommandText = " SELECT name FROM sys.sysdatabases where name like 'ENV%';";
                dr = cmd.ExecuteReader();
                if (dr.HasRows){
                    // The counter only makes the list be created on the first row, so no rows
                    // leaves retValue null.
                    int i = 0;
                    while (dr.Read()){
                        if (i == 0) {
                            retValue = new List<string>();
                        }
                        retValue.Add (dr["name"].ToString());
                        i = i + 1;
                    }
                }

            }
            catch
            {
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();
                if (con != null && isLocalConnection)
                {
                    con.Close();
                }
            }

            return retValue;
         }
        
        /// <summary>
        /// Reads a version code from the column names of the table named VERSION in strDataBase. A
        /// column named VERSION_740 gives "740"; the last row read wins. Returns "730" when the
        /// table has no columns, does not exist, or the query fails. Callers test the result with
        /// StartsWith("73") and StartsWith("74").
        /// </summary>
        public static string RetrieveOrtemsVersionFromDatabase (OleDbConnection conBase, SetupDatabaseOptions options, string strDataBase) {
            string retValue = "730";
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;
            OleDbConnection con = null;
            bool isLocalConnection = false;

            try
            {
                // Porto la connessione sul database appropriato
                con = CopyConnection(conBase, strDataBase, options, out isLocalConnection);

                cmd.Connection = con;
                cmd.CommandTimeout = 0;

                // OBJECT_NAME(object_id) matches a table called VERSION in any schema of the
                // current database.
                cmd.CommandText = "SELECT c.name FROM sys.columns AS c WHERE OBJECT_NAME(object_id) = 'VERSION' ORDER BY c.OBJECT_ID;";
                dr = cmd.ExecuteReader();
                if (dr.HasRows){
                    while (dr.Read()){
                        //si potrebberoo caricare piu versioni in caso di attivita non fatte toralmente.
                        retValue = dr["name"].ToString();
                        // Only the VERSION_ prefix is removed; the rest of the column name is
                        // returned as it is.
                        retValue = retValue.Replace ("VERSION_", string.Empty);
                    }
                }
                
            }
            catch
            {
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();
                if (con != null && isLocalConnection)
                {
                    con.Close();
                }
            }

         return retValue;
         
         }

        private static string ReFactorBadReleaseFormat(string strCurrentRelease, string strTipoDatabase)
        {
            if (strTipoDatabase.CompareTo(Program.DefaultDatabaseESAFramework) == 0)
            {
                if ((strCurrentRelease.CompareTo("03.0.0.0") == 0) || (strCurrentRelease.CompareTo("3.0.0.0") == 0))
                    strCurrentRelease = "03.00.00.00";
                else
                    if (strCurrentRelease.CompareTo("4.0.0.0") == 0)
                        strCurrentRelease = "04.00.00.00";
                    else
                        if (strCurrentRelease.CompareTo("4.1.0.0") == 0)
                            strCurrentRelease = "04.01.00.00";
                        else
                            if (strCurrentRelease.CompareTo("4.2.0.0") == 0)
                                strCurrentRelease = "04.02.00.00";
                            else
                                if (strCurrentRelease.CompareTo("4.3.0.0") == 0)
                                    strCurrentRelease = "04.03.00.00";
            }

            // The same mapping as above, applied for the session type.
            if (strTipoDatabase.CompareTo(Program.DefaultDatabaseESASession) == 0)
            {
                if ((strCurrentRelease.CompareTo("03.0.0.0") == 0) || (strCurrentRelease.CompareTo("3.0.0.0") == 0))
                    strCurrentRelease = "03.00.00.00";
                else
                    if (strCurrentRelease.CompareTo("4.0.0.0") == 0)
                        strCurrentRelease = "04.00.00.00";
                    else
                        if (strCurrentRelease.CompareTo("4.1.0.0") == 0)
                            strCurrentRelease = "04.01.00.00";
                        else
                            if (strCurrentRelease.CompareTo("4.2.0.0") == 0)
                                strCurrentRelease = "04.02.00.00";
                            else
                                if (strCurrentRelease.CompareTo("4.3.0.0") == 0)
                                    strCurrentRelease = "04.03.00.00";
            }

            return strCurrentRelease;
        }

        /// <summary>
        /// Returns the .sql files directly in strPathScript. Directory.GetFiles does not promise
        /// any order, so callers that depend on order must sort the result. A three-letter
        /// extension pattern also matches longer extensions that begin with .sql.
        /// </summary>
        public static string[] GetScriptFiles(string strPathScript)
        {
            return System.IO.Directory.GetFiles(strPathScript, "*.sql");
        }

        /// <summary>
        /// Returns a connection on strDatabase. conBase is reused, with local set to false, when
        /// its Database already equals the name under a case-sensitive comparison. Otherwise a new
        /// connection is opened with the server from conBase.DataSource and the credentials in
        /// options, since ConnectSQLServer rebuilds the connection string, and local is true. When
        /// strDatabase does not exist, the new connection stays on the login's default database.
        /// When DataSource is empty, the copy is never opened, ExistDatabase reports false, and the
        /// unopened connection is returned. A connect failure throws.
        /// </summary>
        private static OleDbConnection CopyConnection(OleDbConnection conBase, string strDatabase, SetupDatabaseOptions options, out bool local)
        {
            string strErrMsg = String.Empty;

            // Porto la connessione sul database appropriato
            if (!conBase.Database.Equals(strDatabase))
            {
                var connection = new OleDbConnection(conBase.ConnectionString);

                var server = conBase.DataSource;
                if (!String.IsNullOrEmpty(server) &&
                    !SqlUtil.ConnectSQLServer(ref connection, server, options.User, options.Password, options.BWinAut,
                        ref strErrMsg))
                {
                    throw new Exception(strErrMsg);
                }

                if (SqlUtil.ExistDatabase(connection, strDatabase))
                {
                    // ChangeDatabase needs an open connection and throws with its own message when
                    // the switch fails.
                    connection = SqlUtil.ChangeDatabase(connection, strDatabase);
                }
                
                local = true;
                return connection;
            }

            local = false;

            return conBase;
        }

        /// <summary>
        /// Opens its own connection, moves it to strDatabase when that database exists, and returns
        /// the largest release string from the version table that belongs to strTipoDatabase. MAX
        /// on text compares strings, so the release format decides which value counts as largest.
        /// An unknown type returns an empty string without querying. Any error returns whatever was
        /// read so far, usually empty. The connection is disconnected in finally on every path.
        /// </summary>
        public static string GetDatabaseVersion(string strServer, string strDatabase, string strTipoDatabase, SetupDatabaseOptions options)
        {
            string strErrMsg = String.Empty;
            OleDbConnection conn = null;
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;
            string strRetValue = String.Empty;

            try
            {
                // Open connection
                conn = new OleDbConnection();
                // ConnectSQLServer replaces the connection string of the new object, so the object
                // created just above only provides the instance.
                if (!SqlUtil.ConnectSQLServer(ref conn, strServer, options.User, options.Password, options.BWinAut, ref strErrMsg))
                    throw new Exception(strErrMsg);

                // Verifico esistenza database
                if (SqlUtil.ExistDatabase(conn, strDatabase))
                {
                    // Porto la connessione sul database appropriato
                    conn = SqlUtil.ChangeDatabase(conn, strDatabase);
                }

                // When the database is missing, the query below runs in the login's default
                // database and usually fails, which gives an empty result.
                cmd.Connection = conn;
                cmd.CommandTimeout = 0;

                // Estrapolo release
                if (strTipoDatabase == Program.TipoDatabase.ESASession)
                    cmd.CommandText = "select max(version) Release from FW_SESSION_VERSION where len(version) > 0 ";
                else if (strTipoDatabase == Program.TipoDatabase.ESAFramework)
                    cmd.CommandText = "select max(version) Release from FW_VERSION where len(version) > 0 ";
                else if (strTipoDatabase == Program.TipoDatabase.eSYS)
                    cmd.CommandText = "select max(num_versione) Release from TS_VERSIONE ";
                else if (strTipoDatabase == Program.TipoDatabase.eSigip)
                    cmd.CommandText = "select max(version) Release from eSigipVersion where len(version) > 0 ";
                else if (strTipoDatabase == Program.TipoDatabase.eFiscali)
                    cmd.CommandText = "select max(Release) Release from EFiscaliRelease where len(Release) > 0 ";
                else if (strTipoDatabase == Program.TipoDatabase.eSigipOrtemsConf || strTipoDatabase == Program.TipoDatabase.eSigipOrtemsEnv || strTipoDatabase == Program.TipoDatabase.eSigipOrtemsUsr)
	                cmd.CommandText = "select max(VERSION) Release from ESAVERSION ";
                else
                    return string.Empty;
                                   
                dr = cmd.ExecuteReader();
                // An aggregate always returns one row; on an empty table it is NULL, and
                // DBNull.ToString() gives an empty string.
                if (dr.HasRows && dr.Read())
                    strRetValue = dr["Release"].ToString();

                return strRetValue;
            }
            catch
            {
                return strRetValue;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }

                if (cmd != null)
                    cmd.Dispose();

                if (conn != null)
                {
                    SqlUtil.DisconnectSQLServer(ref conn);
                    conn = null;
                }
            }
        }

        /// <summary>
        /// Reads the first row of the eSigipOrtems table in strDatabase and returns its Usr, ENV
        /// and Conf database names through the ref parameters. All three are null when the table
        /// has no rows or anything fails; a NULL column gives an empty string. A local connection
        /// from CopyConnection is disconnected in finally; conBase is left as it was.
        /// </summary>
        public static void GetOrtemsDatabasesName (OleDbConnection conBase, string strDatabase, SetupDatabaseOptions options, ref string strCurrentDatabaseOrtemsUsr, ref string strCurrentDatabaseOrtemsEnv, ref string strCurrentDatabaseOrtemsConf )
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;
            strCurrentDatabaseOrtemsUsr = null;
            strCurrentDatabaseOrtemsEnv = null;
            strCurrentDatabaseOrtemsConf = null;
            OleDbConnection con = null;
            bool isLocalConnection = false;

            try
            {
                // Porto la connessione sul database appropriato
                con = CopyConnection(conBase, strDatabase, options, out isLocalConnection);

                cmd.Connection = con;
                cmd.CommandTimeout = 0;

                cmd.CommandText = "select top 1 * from eSigipOrtems ";
                dr = cmd.ExecuteReader();
                if (dr.HasRows && dr.Read())
                {
                    strCurrentDatabaseOrtemsUsr = dr["DBUsrName"].ToString();
                    strCurrentDatabaseOrtemsEnv = dr["EnvName"].ToString();
                    strCurrentDatabaseOrtemsConf = dr["ConfName"].ToString();
                }

                return;
            }
            catch
            {
                strCurrentDatabaseOrtemsUsr = null;
                strCurrentDatabaseOrtemsEnv = null;
                strCurrentDatabaseOrtemsConf = null;
                return;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();
                if (isLocalConnection)
                {
                    SqlUtil.DisconnectSQLServer(ref con);
                }
            }
        }

        /// <summary>
        /// Switches the caller's connection to strDatabase, which stays in effect after the call,
        /// and reads EnvName from eSigipOrtems. Returns that name only when a database of that name
        /// exists, and an empty string otherwise. The switch is outside the try, so a failed
        /// ChangeDatabase throws to the caller, while query errors are swallowed.
        /// </summary>
        public static string VerifyOrtems(OleDbConnection connection, string strDatabase)
        {
            string envDb = string.Empty;

            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;

            connection = SqlUtil.ChangeDatabase(connection, strDatabase);
             
            string strDatabaseENV = string.Empty;

            try
            {
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = "select top 1 * from eSigipOrtems ";
                dr = cmd.ExecuteReader();
                if (dr.HasRows && dr.Read())
                {
                    strDatabaseENV = dr["EnvName"].ToString();

                    if (SqlUtil.ExistDatabase(connection, strDatabaseENV))
                        envDb = strDatabaseENV;
                }
            }
            catch
            {
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();
            }
            return envDb;
        }

        /// <summary>
        /// Wraps OleDbConnection.ChangeDatabase, which needs an open connection. Any failure,
        /// including the null-connection case raised just below, is rethrown as a new exception
        /// whose text names the database. Returns the same object, so callers can assign the result
        /// back.
        /// </summary>
        public static OleDbConnection ChangeDatabase(OleDbConnection connection, string strDatabase)
        {
            try
            {
                if (connection != null)
                {
                    connection.ChangeDatabase(strDatabase);
                }
                else
                    throw new Exception("ChangeDatabase(). La connessione passata in argomento non è valida. connection = null");
            }
            catch (Exception e)
            {
                throw new Exception("ChangeDatabase(). Si sono verificati degli errori nel cambio database " + strDatabase + " alla connessione (il database esiste?). " + Environment.NewLine + e.Message);
            }
            return connection;
        }

        /// <summary>
        /// Stores the three database names in the eSigipOrtems table of strDatabase on a connection
        /// it opens and closes itself. If any row exists, every row is updated, since the UPDATE
        /// has no WHERE; otherwise one row is inserted. Null names are stored as empty strings.
        /// Failures disconnect and rethrow.
        /// </summary>
        public static void SetOrtemsDatabasesName(string server, string user, string password, bool bWinAut, string strDatabase, string strCurrentDatabaseOrtemsUsr, string strCurrentDatabaseOrtemsEnv, string strCurrentDatabaseOrtemsConf)
        {
            OleDbConnection conBase = new OleDbConnection();
            string err = string.Empty;

            if (!SqlUtil.ConnectSQLServer(ref conBase, server, user, password, bWinAut, ref err))
            {
                SqlUtil.DisconnectSQLServer(ref conBase);
                throw new Exception(err);
            }

            conBase = ChangeDatabase(conBase, strDatabase);

            // ChangeDatabase works only on an open connection, so this reopen is reached only if
            // something closed it in between.
            if (conBase.State == ConnectionState.Closed)
                conBase.Open();

            OleDbCommand cmd = null;
            OleDbDataReader dr = null;
            bool rowsExist = false;

            try
            {
                cmd = new OleDbCommand();
                cmd.Connection = conBase;
                cmd.CommandTimeout = 0;

                cmd.CommandText = "select top 1 * from eSigipOrtems ";

                dr = cmd.ExecuteReader();
                rowsExist = dr.HasRows;
            }
            catch (Exception ex)
            {
                SqlUtil.DisconnectSQLServer(ref conBase);
                throw ex;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }

                // The reader is closed before the update, because the connection is reused for the
                // next command.
                cmd.Dispose();
            }

            OleDbCommand cmdUpdateInsert = null;
            try
            {
                cmdUpdateInsert = new OleDbCommand();
                cmdUpdateInsert.Connection = conBase;
                cmdUpdateInsert.CommandTimeout = 0;

                if (rowsExist)
                {
                    // OLE DB binds "?" placeholders by position and ignores parameter names, so
                    // the three AddWithValue calls must stay in the same order as the
                    // placeholders.
                    cmdUpdateInsert.CommandText = "update eSigipOrtems set DBUsrName = ?, " +
                                          "EnvName = ?, ConfName = ?";
                }
                else
                {
                    cmdUpdateInsert.CommandText = "insert into eSigipOrtems (DBUsrName, EnvName, ConfName) " + 
                                          "VALUES (?, ?, ?)";
                }

                cmdUpdateInsert.Parameters.AddWithValue("@DBUsrName", strCurrentDatabaseOrtemsUsr ?? string.Empty);
                cmdUpdateInsert.Parameters.AddWithValue("@EnvName", strCurrentDatabaseOrtemsEnv ?? string.Empty);
                cmdUpdateInsert.Parameters.AddWithValue("@ConfName", strCurrentDatabaseOrtemsConf ?? string.Empty);

                cmdUpdateInsert.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                SqlUtil.DisconnectSQLServer(ref conBase);
                throw ex;
            }
            finally
            {
                if(cmdUpdateInsert!=null)
                    cmdUpdateInsert.Dispose();
            }
            // Reached only on success; every failure path above disconnects before rethrowing.
            SqlUtil.DisconnectSQLServer(ref conBase);
        }

        /// <summary>
        /// Clones a company database. It backs up databaseManufactOrigin, and the ENV database
        /// named in its eSigipOrtems table when chkOrtems is set, then restores them under new
        /// names. UpdateDb then rewrites ids and registers the new company in databaseESAFramework.
        /// The steps stop at the first failure and return false, with errMsg from the failing step.
        /// update, when given, gets 0, 0.33, 0.66 and 1 as each stage completes. VerifyOrtems
        /// leaves the connection on the origin database; later statements use three-part or
        /// server-level names.
        /// </summary>
        public static bool ExecuteDuplication(OleDbConnection connection,
                                              string manufactIdNew, 
                                              string manufactIdOrigin, 
                                              string databaseManufactNew,
                                              string databaseManufactOrigin, 
                                              string companyEId, 
                                              string companyEDB, 
                                              string companyManufactDescription, 
                                              string databaseESAFramework, 
                                              string pathTemp, 
                                              bool chkOrtems, 
                                              ref string errMsg,
                                              Action<double> update)
        {
            string envDb = string.Empty;

            if (update != null)
                update(0);

            if (chkOrtems)
            {
                envDb = VerifyOrtems(connection, databaseManufactOrigin);
            }

            if (OriginBackUp(connection, databaseManufactOrigin, envDb, pathTemp, ref errMsg))
            {
                if (update != null)
                    update(0.33);

                if (RestoreOriginBackup(connection, databaseManufactNew, databaseManufactOrigin, envDb, pathTemp, ref errMsg))
                {
                    if (update != null)
                        update(0.66);
                    
                    if (UpdateDb(connection, databaseManufactNew, manufactIdNew, manufactIdOrigin, companyEId, companyEDB, companyManufactDescription, databaseESAFramework, envDb, ref errMsg))
                    {
                        if (update != null)
                            update(1);
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Runs a fixed series of statements on the restored copy and on the framework database,
        /// each on its own, with no transaction. CompanyId and DivisionId move from the origin id
        /// to the new one, two ParameterSysStd values take the new company data, and the new
        /// company is added to FW_Companies and FW_ApplicationsCompanies. Per-company rows in
        /// several FW_ tables are copied from the origin code to the new code. An OleDbException
        /// drops the new database, and its ENV copy when envDbOrtems is set, but rows already
        /// inserted into the framework database are not removed by this handler. Other exceptions
        /// reach the caller.
        /// </summary>
        private static bool UpdateDb(OleDbConnection connection, 
                                     string databaseManufactNew, 
                                     string manufactIdNew, 
                                     string manufactIdOrigin, 
                                     string companyEId, 
                                     string companyEDB, 
                                     string companyManufactDescription, 
                                     string databaseESAFramework, 
                                     string envDbOrtems, 
                                     ref string errMsg)
        {
            OleDbCommand cmd = new OleDbCommand();
            try
            {
                string strQueryUpdate = string.Empty;

                strQueryUpdate = "UPDATE " + QuoteName(databaseManufactNew) + ".dbo.Company  SET CompanyId = " + SqlUtil.SQLFmt(manufactIdNew) + " where CompanyId  = " + SqlUtil.SQLFmt(manufactIdOrigin);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                strQueryUpdate = "UPDATE " + QuoteName(databaseManufactNew) + ".dbo.Division  SET CompanyId = " + SqlUtil.SQLFmt(manufactIdNew) + " where CompanyId  = " + SqlUtil.SQLFmt(manufactIdOrigin);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                strQueryUpdate = "UPDATE " + QuoteName(databaseManufactNew) + ".dbo.Division  SET DivisionId = " + SqlUtil.SQLFmt(manufactIdNew) + " where DivisionId  = " + SqlUtil.SQLFmt(manufactIdOrigin);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                // ParameterSysStd rows are matched by fixed ParameterSysId keys; only their ValueP
                // changes.
                strQueryUpdate = "UPDATE " + QuoteName(databaseManufactNew) + ".dbo.ParameterSysStd  SET ValueP  = " + SqlUtil.SQLFmt(companyEDB) + " where ParameterSysId = 'eDBName'";
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                strQueryUpdate = "UPDATE " + QuoteName(databaseManufactNew) + ".dbo.ParameterSysStd  SET ValueP  = " + SqlUtil.SQLFmt(companyEId) + " where ParameterSysId = 'eCompanyName'";
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                // ActivationKey is inserted as NULL, and ECompanyCodeLink gets companyEId.
                strQueryUpdate = "INSERT INTO " + QuoteName(databaseESAFramework) + ".dbo.FW_Companies   ( Code, Description, ActivationKey, DBName, ECompanyCodeLink ) ";
                strQueryUpdate = strQueryUpdate + " SELECT " + SqlUtil.SQLFmt(manufactIdNew) + " , " + SqlUtil.SQLFmt(companyManufactDescription) + ", NULL, " + SqlUtil.SQLFmt(databaseManufactNew) + ", " + SqlUtil.SQLFmt(companyEId);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                strQueryUpdate = "INSERT INTO " + QuoteName(databaseESAFramework) + ".dbo.FW_ApplicationsCompanies ( ApplicationCode, CompanyCode ) ";
                // The application code is a fixed literal, so the new company is linked only to
                // that application.
                strQueryUpdate = strQueryUpdate + " SELECT 'eSigip', " + SqlUtil.SQLFmt(manufactIdNew);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                // INSERT ... SELECT without a column list depends on FW_SubModuleCompany's columns
                // being ApplicationCode, SubModuleId, CompanyCode, State in that order.
                strQueryUpdate = "INSERT INTO " + QuoteName(databaseESAFramework) + ".dbo.FW_SubModuleCompany ";
                strQueryUpdate = strQueryUpdate + " SELECT ApplicationCode, SubModuleId, " + SqlUtil.SQLFmt(manufactIdNew) + " , State ";
                strQueryUpdate = strQueryUpdate + " FROM " + QuoteName(databaseESAFramework) + ".dbo.FW_SubModuleCompany";
                strQueryUpdate = strQueryUpdate + " WHERE CompanyCode = " + SqlUtil.SQLFmt(manufactIdOrigin);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                // Relies on FW_CompanyConfigurations being laid out as Name, CompanyCode,
                // ConfigurationValue, since no column list is given.
                strQueryUpdate = "INSERT INTO " + QuoteName(databaseESAFramework) + ".dbo.FW_CompanyConfigurations ";
                strQueryUpdate = strQueryUpdate + " SELECT Name, " + SqlUtil.SQLFmt(manufactIdNew) + " , ConfigurationValue";
                strQueryUpdate = strQueryUpdate + " FROM " + QuoteName(databaseESAFramework) + ".dbo.FW_CompanyConfigurations";
                strQueryUpdate = strQueryUpdate + " WHERE CompanyCode = " + SqlUtil.SQLFmt(manufactIdOrigin);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                // Relies on FW_CompanyMenu having exactly the columns MenuCode and CompanyCode in
                // that order.
                strQueryUpdate = "INSERT INTO " + QuoteName(databaseESAFramework) + ".dbo.FW_CompanyMenu";
                strQueryUpdate = strQueryUpdate + " SELECT MenuCode, " + SqlUtil.SQLFmt(manufactIdNew);
                strQueryUpdate = strQueryUpdate + " FROM " + QuoteName(databaseESAFramework) + ".dbo.FW_CompanyMenu";
                strQueryUpdate = strQueryUpdate + " WHERE CompanyCode = " + SqlUtil.SQLFmt(manufactIdOrigin);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                // Relies on FW_CompanyPreferred having exactly PreferredCode and CompanyCode in
                // that order.
                strQueryUpdate = "INSERT INTO " + QuoteName(databaseESAFramework) + ".dbo.FW_CompanyPreferred";
                strQueryUpdate = strQueryUpdate + " SELECT PreferredCode, " + SqlUtil.SQLFmt(manufactIdNew);
                strQueryUpdate = strQueryUpdate + " FROM " + QuoteName(databaseESAFramework) + ".dbo.FW_CompanyPreferred";
                strQueryUpdate = strQueryUpdate + " WHERE CompanyCode = " + SqlUtil.SQLFmt(manufactIdOrigin);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                // This insert names its columns, so only the selected values must line up with
                // that list.
                strQueryUpdate = "INSERT INTO " + QuoteName(databaseESAFramework) + ".dbo.FW_LinkedForm ";
                strQueryUpdate += "(ApplicationCode, BusinessName, ElementAlias, FieldAlias, Standard, FormIdentity, CompanyCode, UserId, Data) ";
                strQueryUpdate = strQueryUpdate + " SELECT ApplicationCode, BusinessName, ElementAlias, FieldAlias, Standard, FormIdentity, " + SqlUtil.SQLFmt(manufactIdNew) + ", UserId, Data ";
                strQueryUpdate = strQueryUpdate + " FROM " + QuoteName(databaseESAFramework) + ".dbo.FW_LinkedForm";
                strQueryUpdate = strQueryUpdate + " WHERE CompanyCode = " + SqlUtil.SQLFmt(manufactIdOrigin);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                // No column list: FW_ProcessLinkerItem must be laid out as ApplicationCode,
                // CompanyCode, FormId, ProcessId, Parameters.
                strQueryUpdate = "INSERT INTO " + QuoteName(databaseESAFramework) + ".dbo.FW_ProcessLinkerItem";
                strQueryUpdate = strQueryUpdate + " SELECT ApplicationCode, " + SqlUtil.SQLFmt(manufactIdNew) + ", FormId, ProcessId, Parameters";
                strQueryUpdate = strQueryUpdate + " FROM " + QuoteName(databaseESAFramework) + ".dbo.FW_ProcessLinkerItem";
                strQueryUpdate = strQueryUpdate + " WHERE CompanyCode = " + SqlUtil.SQLFmt(manufactIdOrigin);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();
                // Copies the origin company's lookup rows under the new code, with the same
                // explicit column list as FW_LinkedForm.
                strQueryUpdate = ("INSERT INTO " + QuoteName(databaseESAFramework) + ".dbo.FW_QueryLookUp ");
                strQueryUpdate += "(ApplicationCode, BusinessName, ElementAlias, FieldAlias, Standard, FormIdentity, CompanyCode, UserId, Data)";
                strQueryUpdate = strQueryUpdate + " SELECT ApplicationCode, BusinessName, ElementAlias, FieldAlias, Standard, FormIdentity," + SqlUtil.SQLFmt(manufactIdNew) + ", UserId, Data";
                strQueryUpdate = strQueryUpdate + " FROM " + QuoteName(databaseESAFramework) + ".dbo.FW_QueryLookUp";
                strQueryUpdate = strQueryUpdate + " WHERE CompanyCode = " + SqlUtil.SQLFmt(manufactIdOrigin);
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryUpdate;
                cmd.ExecuteNonQuery();

                if (!string.IsNullOrEmpty (envDbOrtems)){
	                // Points the copy's EnvName at "ENV" followed by the new company id, but only
	                // where it still holds the origin ENV name.
	                strQueryUpdate = "UPDATE " + QuoteName(databaseManufactNew) + ".dbo.eSigipOrtems  SET EnvName = " + SqlUtil.SQLFmt("ENV" + manufactIdNew) + " where EnvName  = " + SqlUtil.SQLFmt(envDbOrtems);
    	            cmd.Connection = connection;
        	        cmd.CommandTimeout = 0;
            	    cmd.CommandText = strQueryUpdate;
                	cmd.ExecuteNonQuery();
                }
                return true;

            }
            catch (OleDbException ex)
            {
                // Remove di database
                if (SqlUtil.ExistDatabase(connection, databaseManufactNew))
                {
                    string strQueryDrop = "drop database " + QuoteName(databaseManufactNew);

                    cmd.Connection = connection;
                    cmd.CommandTimeout = 0;
                    cmd.CommandText = strQueryDrop;
                    cmd.ExecuteNonQuery();
                }

                // The ENV copy is dropped only when an ENV database took part and a database with
                // the ENV-prefixed new name exists.
                if (!string.IsNullOrEmpty (envDbOrtems) && SqlUtil.ExistDatabase(connection, "ENV" + databaseManufactNew))
                {
                    string strQueryDrop = "drop database " + QuoteName("ENV" + databaseManufactNew);

                    cmd.Connection = connection;
                    cmd.CommandTimeout = 0;
                    cmd.CommandText = strQueryDrop;
                    cmd.ExecuteNonQuery();
                }

                errMsg = ex.Message;
                return false;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Backs up databaseOrigin to DATABASE_ORIG.bak in pathTemp, and envDbOrtems to a file
        /// prefixed with its name when one is given. WITH INIT overwrites any backup sets already
        /// in those files. The path is opened by the SQL Server service, so it must be reachable
        /// from the server machine, and "C:\Temp" becomes "C:\Temp\DATABASE_ORIG.bak". An empty
        /// pathTemp makes Substring throw before the try. Only provider errors are turned into
        /// false.
        /// </summary>
        private static bool OriginBackUp(OleDbConnection connection, string databaseOrigin, string envDbOrtems, string pathTemp, ref string errMsg)
        {
            bool retValue = true;

            OleDbCommand cmd = new OleDbCommand();

            if (pathTemp.Substring(pathTemp.Length - 1) != @"\")
                pathTemp = pathTemp + @"\";

            // Backup Database
            try
            {
                string strFilePath = pathTemp + "DATABASE_ORIG.bak";

                string strQueryBackup = "BACKUP DATABASE " + QuoteName(databaseOrigin) + " TO DISK = " + SqlUtil.SQLFmt(strFilePath) + " with init";
                
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQueryBackup;
                cmd.ExecuteNonQuery();

                if (!string.IsNullOrEmpty(envDbOrtems)){
                	strFilePath = pathTemp + envDbOrtems + "_DATABASE_ORIG.bak";
                	strQueryBackup = "BACKUP DATABASE " + QuoteName(envDbOrtems) + " TO DISK = " + SqlUtil.SQLFmt(strFilePath) + " with init";
                    cmd.Connection = connection;
                    cmd.CommandTimeout = 0;
                    cmd.CommandText = strQueryBackup;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (OleDbException ex)
            {
                errMsg = ex.Message + Environment.NewLine + " Errore: " + ex.Errors.ToString();
                retValue = false;
            }

            return retValue;
        }

        /// <summary>
        /// Restores the backups made by OriginBackUp under strNewDatabase, and under "ENV" plus
        /// strNewDatabase when envDbOrtems is set. Files are placed in the folder of the origin's
        /// primary data file. RESTORE FILELISTONLY lists the files; rows of type "D" are data
        /// files, and every other type is handled as a log file. For new name PRODB2 in D:\Data\
        /// with two data files and one log file, the result is PRODB2.mdf, PRODB2_1.mdf and
        /// PRODB2_log.LDF. Any exception drops whichever new databases exist and returns false.
        /// </summary>
        private static bool RestoreOriginBackup(OleDbConnection connection, string strNewDatabase, string strOriginDatabase, string envDbOrtems, string pathTemp, ref string errMsg)
        {
            string strQuery = "";

            if (pathTemp.Substring(pathTemp.Length - 1) != @"\")
                pathTemp = pathTemp + @"\";

            string strBackupFile = pathTemp + "DATABASE_ORIG.bak";

            // sysdatabases.filename holds the primary data file path, so its folder becomes the
            // target folder for every restored file.
            string dbFile = Path.GetDirectoryName(GetDBFileName(connection, strOriginDatabase));

            if (dbFile.Substring(dbFile.Length - 1) != @"\")
                dbFile = dbFile + @"\";

            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;
            List<string> fileNames = new List<string>();
            List<string> filePathNames = new List<string>();
            List<string> lfileNames = new List<string>();
            List<string> lfilePathNames = new List<string>();

            try
            {
                strQuery = "RESTORE FILELISTONLY FROM DISK = " + SqlUtil.SQLFmt(strBackupFile) + " WITH FILE = 1, NOUNLOAD ";
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQuery;
                dr = cmd.ExecuteReader();

                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        // Each file keeps its logical name for the MOVE clauses below; the
                        // physical paths are collected but not used.
                        if (dr["Type"].ToString() == "D")
                        {
                            fileNames.Add(dr["LogicalName"].ToString());
                            filePathNames.Add(dr["PhysicalName"].ToString());
                        }
                        else
                        {
                            lfileNames.Add(dr["LogicalName"].ToString());
                            lfilePathNames.Add(dr["PhysicalName"].ToString());
                        }
                    }
                }
                else
                {
                    // An empty file list returns before any restore, so nothing needs to be
                    // dropped.
                    errMsg = "Impossibile leggere i file di backup (" + strQuery + ")";
                    return false;
                }

                // The reader is closed before the same connection runs the RESTORE.
                dr.Close();

                // REPLACE lets the restore overwrite an existing database with the new name.
                strQuery = "restore database " + QuoteName(strNewDatabase) + " from disk = " + SqlUtil.SQLFmt(strBackupFile) + " with file = 1 , nounload, recovery, replace ";
                
                for (int i = 0; i < fileNames.Count; i++)
                {
                    // The first data file keeps the bare name and each later one gets _1, _2 and
                    // so on, so the target paths never collide.
                    strQuery += ", move " + SqlUtil.SQLFmt(fileNames[i]) + " to " + SqlUtil.SQLFmt(dbFile + strNewDatabase + (i == 0 ? "" : "_" + i) + ".mdf");
                }

                for (int i = 0; i < lfileNames.Count; i++)
                {
                    strQuery += ", move " + SqlUtil.SQLFmt(lfileNames[i]) + " to " + SqlUtil.SQLFmt(dbFile + strNewDatabase + "_log" + (i == 0 ? "" : "_" + i) + ".LDF");
                }
                
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();

                
                
                // Logical names are renamed to match the new database, starting with the first
                // data and first log file. The backup must hold at least one of each, or the index
                // throws and the catch drops the new database.
                strQuery = "alter database " + QuoteName(strNewDatabase) + " modify file ( name = " + SqlUtil.SQLFmt(fileNames[0]) + " , newname = " + SqlUtil.SQLFmt(strNewDatabase) + ")";
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();

                strQuery = "alter database " + QuoteName(strNewDatabase) + " modify file ( name = " + SqlUtil.SQLFmt(lfileNames[0]) + " , newname = " + SqlUtil.SQLFmt(strNewDatabase + "_log") + ")";
                cmd.Connection = connection;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQuery;
                cmd.ExecuteNonQuery();
                
                
                
                if (!string.IsNullOrEmpty(envDbOrtems))
                {
                   
                    // The ENV backup goes through the same steps, with every name prefixed by ENV;
                    // its files land in the same folder as the main copy.
                    strBackupFile = pathTemp + envDbOrtems + "_DATABASE_ORIG.bak";

                    fileNames = new List<string>();
                    filePathNames = new List<string>();
                    lfileNames = new List<string>();
                    lfilePathNames = new List<string>();

                    strQuery = "RESTORE FILELISTONLY FROM DISK = " + SqlUtil.SQLFmt(strBackupFile) + " WITH FILE = 1, NOUNLOAD ";
                    cmd.Connection = connection;
                    cmd.CommandTimeout = 0;
                    cmd.CommandText = strQuery;
                    dr = cmd.ExecuteReader();

                    if (dr.HasRows)
                    {
                        while (dr.Read())
                        {
                            if (dr["Type"].ToString() == "D")
                            {
                                fileNames.Add(dr["LogicalName"].ToString());
                                filePathNames.Add(dr["PhysicalName"].ToString());
                            }
                            else
                            {
                                lfileNames.Add(dr["LogicalName"].ToString());
                                lfilePathNames.Add(dr["PhysicalName"].ToString());
                            }
                        }
                    }
                    else
                    {
                        errMsg = "Impossibile leggere i file di backup (" + strQuery + ")";
                        return false;
                    }

                    dr.Close();

                    strQuery = "restore database " + QuoteName("ENV" + strNewDatabase) + " from disk = " + SqlUtil.SQLFmt(strBackupFile) + " with file = 1 , nounload, recovery, replace ";

                    for (int i = 0; i < fileNames.Count; i++)
                    {
                        strQuery += ", move " + SqlUtil.SQLFmt(fileNames[i]) + " to " + SqlUtil.SQLFmt(dbFile + "ENV" + strNewDatabase + (i == 0 ? "" : "_" + i) + ".mdf");
                    }

                    for (int i = 0; i < lfileNames.Count; i++)
                    {
                        strQuery += ", move " + SqlUtil.SQLFmt(lfileNames[i]) + " to " + SqlUtil.SQLFmt(dbFile + "ENV" + strNewDatabase + "_log" + (i == 0 ? "" : "_" + i) + ".LDF");
                    }

                    cmd.Connection = connection;
                    cmd.CommandTimeout = 0;
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();


                    strQuery = "alter database " + QuoteName("ENV" + strNewDatabase) + " modify file ( name = " + SqlUtil.SQLFmt(fileNames[0]) + " , newname = " + SqlUtil.SQLFmt("ENV" + strNewDatabase) + ")";
                    cmd.Connection = connection;
                    cmd.CommandTimeout = 0;
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();

                    strQuery = "alter database " + QuoteName("ENV" + strNewDatabase) + " modify file ( name = " + SqlUtil.SQLFmt(lfileNames[0]) + " , newname = " + SqlUtil.SQLFmt("ENV" + strNewDatabase + "_log") + ")";
                    cmd.Connection = connection;
                    cmd.CommandTimeout = 0;
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                // Remove di database
                if (SqlUtil.ExistDatabase(connection, strNewDatabase))
                {
                    strQuery = "drop database " + QuoteName(strNewDatabase);
                    cmd.Connection = connection;
                    cmd.CommandTimeout = 0;
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();
                }

                if (!string.IsNullOrEmpty(envDbOrtems) && SqlUtil.ExistDatabase(connection, "ENV" + strNewDatabase))
                {
                    strQuery = "drop database " + QuoteName("ENV" + strNewDatabase);
                    cmd.Connection = connection;
                    cmd.CommandTimeout = 0;
                    cmd.CommandText = strQuery;
                    cmd.ExecuteNonQuery();
                }

                errMsg = ex.Message;
                return false;
            }
            finally
            {
                if(dr!=null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Returns the trimmed path of strDatabase's primary data file from
        /// master.dbo.sysdatabases, or an empty string when the database is not listed or the query
        /// fails.
        /// </summary>
        public static string GetDBFileName(OleDbConnection con, string strDatabase)
        {
            string strQuery = "";
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataReader dr = null;

            try
            {
                strQuery = "select filename from master.dbo.sysdatabases where name = " + SqlUtil.SQLFmt(strDatabase);
                cmd.Connection = con;
                cmd.CommandTimeout = 0;
                cmd.CommandText = strQuery;
                dr = cmd.ExecuteReader();

                if (dr.HasRows && dr.Read())
                    return dr["filename"].ToString().Trim();

                return "";
            }
            catch
            {
                return "";
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                    dr.Dispose();
                }
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Extra result reported by ExecCommand next to its bool. NO_EXT_ERROR means an ordinary
        /// outcome. SKIP_FILE and ERR_SKIP_DATABASE are set only when the server error text matched
        /// the sentinel of the same name, and ExecCommand then returns true.
        /// </summary>
        public enum ExtendedScriptSqlError
        {
            /// <summary>
            /// Set on success and on any failure that is not a sentinel.
            /// </summary>
            NO_EXT_ERROR = 0,
            /// <summary>
            /// Set when the error text is exactly "{SKIP_FILE}".
            /// </summary>
            SKIP_FILE,
            /// <summary>
            /// Set when the error text is exactly "{ERR_SKIP_DATABASE}".
            /// </summary>
            ERR_SKIP_DATABASE,
        }

    }
}
