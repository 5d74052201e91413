// Stand-in written for this project for the Entity Framework 6 provider for MySQL
// (MySql.Data.EntityFramework), which no registry here serves: the code-based configuration.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// Registers MySqlProviderServices and MySql.Data's MySqlClientFactory under "MySql.Data.MySqlClient"
    /// (SQL Server's provider stays available under "System.Data.SqlClient"), and MySqlConnectionFactory
    /// as the default connection factory. Apply with [DbConfigurationType(typeof(MySqlEFConfiguration))].
    /// </summary>
    public class MySqlEFConfiguration : DbConfiguration
    {
        public MySqlEFConfiguration()
        {
            SetProviderFactory(MySqlProviderServices.ProviderInvariantName, MySqlClientFactory.Instance);
            SetProviderServices(MySqlProviderServices.ProviderInvariantName, MySqlProviderServices.Instance);
            SetProviderServices(SqlProviderServices.ProviderInvariantName, SqlProviderServices.Instance);
            SetDefaultConnectionFactory(new MySqlConnectionFactory());
        }
    }

    /// <summary>Makes MySqlConnections from a connection string (or a database name on localhost).</summary>
    public class MySqlConnectionFactory : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            if (!nameOrConnectionString.Contains("="))
            {
                nameOrConnectionString = "server=localhost;database=" + nameOrConnectionString;
            }
            return new MySqlConnection(nameOrConnectionString);
        }
    }
}
