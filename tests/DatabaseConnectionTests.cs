/*
 * Exercises the service that shows and switches the application's database connection, and the
 * validation of the connection and licence forms. The switch test saves a MySQL connection string
 * that points at a new database name. It checks that saving signs the user out but leaves new
 * contexts on the old database. It then checks that UpdateChange clears the scheduled flag held in
 * the licence context, and that new contexts open the new database with its module rows present.
 * The moved database is dropped before and after the test, using a helper that connects to the
 * configured server without selecting a database.
 */
using System.Configuration;
using System.Linq;
using System.Security.Claims;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.ActivationModule;
using ClassLibrary.Service.DatabaseConnectionModule;
using ClassLibrary.Service.DatabaseConnectionModule.Models;
using MySql.Data.MySqlClient;
using Xunit;
using static ClassLibrary.Service.Tests.TestDatabase;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Showing, scheduling and applying the application database's connection, and the forms that guard it.
    /// </summary>
    public class DatabaseConnectionTests
    {
        public DatabaseConnectionTests()
        {
            TestDatabase.Reset();
        }

        [Fact]
        public void SaveConnection_ThenUpdateChange_NextContextOpensTheNewDatabase()
        {
            // The form should show the configured connection string, unchanged, as the MySQL one.
            var configured = ConfigurationManager.ConnectionStrings["DatabaseContext"].ConnectionString;
            var form = new DatabaseConnectionService().LoadForm();
            Assert.Equal(DatabaseTypeEnum.MYSQL, form.DatabaseType);
            Assert.Equal(configured, form.MYSQLConnectionString);

            var builder = new MySqlConnectionStringBuilder(configured);
            var oldName = builder.Database;
            // Appending "_moved" to the configured name gives a separate target database. Dropping
            // it first removes anything left by an earlier run.
            builder.Database = oldName + "_moved";
            DropDatabase(builder.Database);
            form.MYSQLConnectionString = builder.ConnectionString;
            try
            {
                // An OwinContext carrying a signed-in cookie identity lets the test check that
                // SaveConnection signs the user out.
                var owin = new Microsoft.Owin.OwinContext();
                owin.Authentication.SignIn(new Microsoft.Owin.Security.AuthenticationProperties(), new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "a@b.c") }, "ApplicationCookie"));
                new DatabaseConnectionService().SaveConnection(form, owin);
                Assert.False(owin.Authentication.User.Identity.IsAuthenticated);

                using (var context = new DatabaseContext())
                {
                    // Saving only schedules the change: a new context still opens the old database
                    // until UpdateChange runs.
                    Assert.Equal(oldName, context.Database.Connection.Database);
                }

                new DatabaseConnectionService().UpdateChange();

                using (var license = new LicenseContext())
                {
                    // Single() means the licence context holds one connection row, and its
                    // scheduled flag is cleared once the change is applied.
                    Assert.False(license.DatabaseConnectionStrings.Single().IsScheduledChange);
                }
                using (var context = new DatabaseContext())
                {
                    Assert.Equal(builder.Database, context.Database.Connection.Database);
                    // The new database holds one module row per ModuleEnum value, so applying the
                    // change also populated its data.
                    Assert.Equal(System.Enum.GetValues(typeof(ModuleEnum)).Length, context.ApplicationModules.Count());
                }
            }
            finally
            {
                DropDatabase(builder.Database);
            }
        }

        [Fact]
        public void Validate_EmptyStringForChosenType_AndWrongLicence()
        {
            // The MSSQL string is filled but ignored, since only the string for the chosen type is
            // required. The single error therefore names MYSQLConnectionString.
            var errors = Validate(new DatabaseConnectionFormVM { DatabaseType = DatabaseTypeEnum.MYSQL, MYSQLConnectionString = "", MSSQLServerConnectionString = "server=x" });
            Assert.Equal("MYSQLConnectionString", errors.Single().MemberNames.Single());
            Assert.Empty(Validate(new DatabaseConnectionFormVM { DatabaseType = DatabaseTypeEnum.MSSQL_SERVER, MSSQLServerConnectionString = "server=x" }));

            // The licence returned by GetActivation is the one that the verification form must
            // match.
            var trial = new ActivationService().GetActivation();
            var wrong = Validate(new VerificationFormVM { License = "ABCDEF123456" });
            Assert.Equal("Lisensi tidak sama dengan yang terdaftar", wrong.Single().ErrorMessage);
            Assert.Empty(Validate(new VerificationFormVM { License = trial.License }));
        }

        private static void DropDatabase(string name)
        {
            // Clearing Database lets the connection open at server level, where the named database
            // can be dropped.
            var builder = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["DatabaseContext"].ConnectionString) { Database = "" };
            using (var connection = new MySqlConnection(builder.ConnectionString))
            {
                connection.Open();
                new MySqlCommand("DROP DATABASE IF EXISTS `" + name + "`", connection).ExecuteNonQuery();
            }
        }
    }
}
