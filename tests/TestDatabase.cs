using System.Configuration;
using ClassLibrary.Entities.DataAccessLayer;
using MySql.Data.MySqlClient;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Drops both test databases and lets the contexts create them again with their first-run
    /// data, so every test starts from empty databases.
    /// </summary>
    public static class TestDatabase
    {
        public static void Reset()
        {
            foreach (var name in new[] { "LicenseContext", "DatabaseContext" })
            {
                var builder = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings[name].ConnectionString);
                var database = builder.Database;
                builder.Database = "";
                using (var connection = new MySqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                    new MySqlCommand("DROP DATABASE IF EXISTS `" + database + "`", connection).ExecuteNonQuery();
                }
            }
            using (var license = new LicenseContext())
            {
                license.Database.Initialize(true);
            }
            using (var context = new DatabaseContext())
            {
                context.Database.Initialize(true);
            }
        }
    }
}
