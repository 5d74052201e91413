using System.Data.Entity;
using ClassLibrary.Entities.Models;

namespace ClassLibrary.Entities.DataAccessLayer
{
    /// <summary>
    /// The licence database: licences and the settings naming the application database. It uses
    /// the host's connection string named "LicenseContext".
    /// </summary>
    [DbConfigurationType(typeof(MySql.Data.EntityFramework.MySqlEFConfiguration))]
    public class LicenseContext : DbContext
    {
        static LicenseContext()
        {
            Database.SetInitializer(new LicenseContextInitializer());
        }

        public LicenseContext() : base("name=LicenseContext")
        {
        }

        public DbSet<ApplicationLicense> ApplicationLicenses { get; set; }

        public DbSet<DatabaseConnectionString> DatabaseConnectionStrings { get; set; }
    }
}
