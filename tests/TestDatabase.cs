using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using ClassLibrary.Entities.DataAccessLayer;
using MySql.Data.MySqlClient;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Drops both test databases and lets the contexts create them again with their first-run
    /// data, so every test starts from empty databases; and validates a form as MVC would.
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

        public static List<ValidationResult> Validate(object model)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);
            return results;
        }
    }
}
