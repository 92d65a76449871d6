// Stand-in for the framework's database layer (the framework assembly is not here): Transact-SQL naming rules.
using System.Text.RegularExpressions;

namespace Lantedor.Data
{
    public static class TSqlDatabaseHelper
    {
        static readonly Regex s_regularIdentifier = new Regex(@"^[\p{L}_@#][\p{L}\p{Nd}_@#$]{0,122}$");

        /// <summary>
        /// Whether the name is a regular Transact-SQL identifier that a database may take: at most 123 characters,
        /// a letter, _, @ or # first, then letters, digits, _, @, # or $.
        /// </summary>
        public static bool IsDatabaseNameLegal(string name)
        {
            return name != null && s_regularIdentifier.IsMatch(name);
        }

        /// <summary>
        /// Whether the database server is an Azure SQL server: its host name, without port, ends with .database.windows.net.
        /// </summary>
        public static bool IsAzure(string databaseServer)
        {
            if (string.IsNullOrWhiteSpace(databaseServer))
                return false;
            string host = databaseServer.Trim();
            if (host.StartsWith("tcp:", System.StringComparison.OrdinalIgnoreCase))
                host = host.Substring(4);
            host = host.Split(',')[0].Split('\\')[0];
            return host.EndsWith(".database.windows.net", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
