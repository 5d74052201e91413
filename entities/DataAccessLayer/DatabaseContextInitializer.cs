using System;
using System.Data.Entity;
using ClassLibrary.Entities.Models;

namespace ClassLibrary.Entities.DataAccessLayer
{
    /// <summary>
    /// Creates the application database on first use, with one ApplicationModule row per
    /// ModuleEnum value and the one Institution row the application edits.
    /// </summary>
    public class DatabaseContextInitializer : CreateDatabaseIfNotExists<DatabaseContext>
    {
        protected override void Seed(DatabaseContext context)
        {
            foreach (ModuleEnum module in Enum.GetValues(typeof(ModuleEnum)))
            {
                context.ApplicationModules.Add(new ApplicationModule { Module = module });
            }

            context.Institutions.Add(new Institution
            {
                InstitutionName = "Yayasan Pendidikan",
                Address = "-",
                Telephone = "-",
                Fax = "-",
                Website = "-",
                Email = "-",
                PostalCode = "-",
                Province = "-",
                City = "-",
                District = "-",
                Region = "-"
            });

            context.SaveChanges();
        }
    }
}
