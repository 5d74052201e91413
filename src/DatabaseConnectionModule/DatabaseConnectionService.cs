/*
 * Reads and updates one stored row of database-connection settings through a LicenseContext.
 * LoadForm copies that row's current type and its three per-database connection strings into a
 * form model. SaveConnection signs the user out, overwrites only the string for the chosen type,
 * and records the type as a scheduled change instead of applying it. UpdateChange later applies a
 * pending change by copying the matching string into DBConnectionString. Every method takes the
 * first row, so if the table is empty FirstOrDefault returns null and the property accesses throw.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.DatabaseConnectionModule.Models;
using ClassLibrary.Service.Models;
using Microsoft.Owin;
using System.Data.Entity;
using System.Linq;
using System.Web;


namespace ClassLibrary.Service.DatabaseConnectionModule
{
    public class DatabaseConnectionService
    {
        /// <summary>
        /// One context lives as long as the service object, so every call on an instance shares its
        /// tracked entities.
        /// </summary>
        private LicenseContext db = new LicenseContext();

        public DatabaseConnectionFormVM LoadForm()
        {
            var entityModel = db.DatabaseConnectionStrings.FirstOrDefault();
            return new DatabaseConnectionFormVM
            {
                DatabaseType = entityModel.DatabaseType,
                MSSQLLocalDBConnectionString = entityModel.MSSQLLocalDBConnectionString,
                MSSQLServerConnectionString = entityModel.MSSQLServerConnectionString,
                MYSQLConnectionString = entityModel.MYSQLConnectionString
            };
        }

        public void SaveConnection(DatabaseConnectionFormVM model, IOwinContext context)
        {
            // Signs out the "ApplicationCookie" authentication type before the new settings are
            // written.
            context.Authentication.SignOut("ApplicationCookie");

            var entityModel = db.DatabaseConnectionStrings.FirstOrDefault();

            // Only the string for the selected type is overwritten; for example, choosing MYSQL
            // leaves both MSSQL strings exactly as stored.
            if (model.DatabaseType == DatabaseTypeEnum.MSSQL_LOCALDB)
            {
                entityModel.MSSQLLocalDBConnectionString = model.MSSQLLocalDBConnectionString;
            }

            if (model.DatabaseType == DatabaseTypeEnum.MSSQL_SERVER)
            {
                entityModel.MSSQLServerConnectionString = model.MSSQLServerConnectionString;
            }

            if (model.DatabaseType == DatabaseTypeEnum.MYSQL)
            {
                entityModel.MYSQLConnectionString = model.MYSQLConnectionString;
            }

            // The active DatabaseType is left unchanged here; the choice waits in
            // DatabaseTypeChange until UpdateChange applies it.
            entityModel.IsScheduledChange = true;
            entityModel.DatabaseTypeChange = model.DatabaseType;

            db.Entry(entityModel).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();
        }

        public void UpdateChange()
        {
            var entityModel = db.DatabaseConnectionStrings.FirstOrDefault();

            // With no pending change nothing is written, and clearing the flag makes a second call
            // do nothing.
            if (entityModel.IsScheduledChange)
            {
                entityModel.IsScheduledChange = false;
                entityModel.DatabaseType = entityModel.DatabaseTypeChange;
                // If DatabaseTypeChange matches none of the three values, DatabaseType still
                // changes but DBConnectionString keeps its old value.
                if (entityModel.DatabaseType == DatabaseTypeEnum.MSSQL_LOCALDB)
                {
                    entityModel.DBConnectionString = entityModel.MSSQLLocalDBConnectionString;
                }

                if (entityModel.DatabaseType == DatabaseTypeEnum.MSSQL_SERVER)
                {
                    entityModel.DBConnectionString = entityModel.MSSQLServerConnectionString;
                }

                if (entityModel.DatabaseType == DatabaseTypeEnum.MYSQL)
                {
                    entityModel.DBConnectionString = entityModel.MYSQLConnectionString;
                }

                db.Entry(entityModel).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
            }
        }
    }
}
