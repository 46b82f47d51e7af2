// Stand-in for an EF6 provider for MariaDB (none is served): SQL Server's SQL from EF6's SqlProviderServices, rewritten for MariaDB and run through MySqlConnector.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.SqlServer;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Stubs
{
    public class MariaDbProviderServices : DbProviderServices
    {
        public static readonly MariaDbProviderServices Instance = new MariaDbProviderServices();

        MariaDbProviderServices()
        {
            DbInterception.Add(new MariaDbInterceptor());
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // A fixed token for any server, whereas SqlProviderServices derives it from the
            // connected server's version; SQL Server 2008 mapping is used.
            return "2008";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var sql_cmd = SqlProviderServices.Instance.CreateCommandDefinition(providerManifest, commandTree).CreateCommand();
            var cmd = new MySqlCommand(Rewrite(sql_cmd.CommandText));
            // Only the name and value are copied; parameter types, sizes and directions from the
            // generated command are dropped.
            foreach (DbParameter p in sql_cmd.Parameters)
                cmd.Parameters.AddWithValue(p.ParameterName, p.Value);
            return CreateCommandDefinition(cmd);
        }

        static string Rewrite(string s)
        {
            s = Regex.Replace(s, @"(?:\bN)?'(?:[^']|'')*'|\[([^\]]*)\]", m => m.Groups[1].Success ? "`" + m.Groups[1].Value + "`" : m.Value.TrimStart('N'));
            s = s.Replace("`dbo`.", "").Replace("@@ROWCOUNT", "ROW_COUNT()").Replace("scope_identity()", "LAST_INSERT_ID()");
            s = Regex.Replace(s, @"cast\((\d) as bit\)", "$1");
            s = Regex.Replace(Regex.Replace(s, "^INSERT ", "INSERT INTO "), "^DELETE ", "DELETE FROM ");
            if (!s.StartsWith("SELECT")) s = s.Replace("\nSELECT", ";\nSELECT");
            for (Match m; (m = Regex.Match(s, @"\bTOP \(([^)]+)\)")).Success;)
            {
                int i = m.Index + m.Length, d = 0;
                for (bool q = false; i < s.Length && (q || s[i] != ';' && (s[i] != ')' || d-- > 0)); i++)
                    if (s[i] == '\'') q = !q;
                    else if (!q && s[i] == '(') d++;
                s = s.Substring(0, m.Index) + s.Substring(m.Index + m.Length, i - m.Index - m.Length) + " LIMIT " + m.Groups[1].Value + s.Substring(i);
            }
            return s;
        }
    }
}
