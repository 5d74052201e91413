using System.Configuration;
using System.Data.Entity;
using ClassLibrary.Entities.Models;

namespace ClassLibrary.Entities.DataAccessLayer
{
    /// <summary>
    /// Creates the licence database on first use, with one connection-settings row pointing at
    /// the host's MySQL connection string named "DatabaseContext".
    /// </summary>
    public class LicenseContextInitializer : CreateDatabaseIfNotExists<LicenseContext>
    {
        protected override void Seed(LicenseContext context)
        {
            var databaseContextSetting = ConfigurationManager.ConnectionStrings["DatabaseContext"];
            var connectionString = databaseContextSetting == null ? null : databaseContextSetting.ConnectionString;

            context.DatabaseConnectionStrings.Add(new DatabaseConnectionString
            {
                DatabaseType = DatabaseTypeEnum.MYSQL,
                DatabaseTypeChange = DatabaseTypeEnum.MYSQL,
                IsScheduledChange = false,
                MYSQLConnectionString = connectionString,
                DBConnectionString = connectionString
            });
            context.SaveChanges();
        }
    }
}
