// STAND-IN for System.Data.Sql.SqlDataSourceEnumerator (SQL Server instances on the network; not implemented in
// Mono). NOT the real enumerator: it lists the servers of the in-process SQL Server stand-in (SqlServerStandIn.cs),
// i.e. the folders under SQLSTANDIN_ROOT; a folder "PC$SQLEXPRESS" is server "PC", instance "SQLEXPRESS".
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace System.Data.Sql
{
    public sealed class SqlDataSourceEnumerator : DbDataSourceEnumerator
    {
        static readonly SqlDataSourceEnumerator instance = new SqlDataSourceEnumerator();
        SqlDataSourceEnumerator() { }
        public static SqlDataSourceEnumerator Instance { get { return instance; } }

        public override DataTable GetDataSources()
        {
            var t = new DataTable("SqlDataSources");
            foreach (string c in new[] { "ServerName", "InstanceName" }) t.Columns.Add(c, typeof(string));
            string root = StandInStore.Root;
            if (!Directory.Exists(root)) return t;
            foreach (string name in Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase))
            {
                int i = name.IndexOf('$');
                t.Rows.Add(i < 0 ? name : name.Substring(0, i), i < 0 ? string.Empty : name.Substring(i + 1));
            }
            return t;
        }
    }
}
