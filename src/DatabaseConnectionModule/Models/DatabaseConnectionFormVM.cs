/*
 * Form models that validate themselves through IValidatableObject. VerificationFormVM compares the
 * entered license with the most recently activated license stored in the database.
 * DatabaseConnectionFormVM requires only the connection string that belongs to the selected
 * database type. Each message is attached to the named property, so it shows beside that field.
 */
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;

namespace ClassLibrary.Service.DatabaseConnectionModule.Models
{
    public class VerificationFormVM : IValidatableObject
    {
        [Required]
        [Display(Name = "Lisensi")]
        public string License { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // A new context is created on every validation, and the license with the latest
            // ActivationDate is the one compared.
            var applicationLicense = new Entities.DataAccessLayer.LicenseContext()
                .ApplicationLicenses
                .OrderByDescending(a => a.ActivationDate)
                .FirstOrDefault();

            // The comparison is exact and case-sensitive; if no license is stored,
            // applicationLicense is null and this line throws.
            if (applicationLicense.License != License)
            {
                yield return new ValidationResult("Lisensi tidak sama dengan yang terdaftar", new[] { "License" });
            }
        }
    }

    public class DatabaseConnectionFormVM:IValidatableObject
    {
        [Required]
        [Display(Name = "Database Type")]
        public DatabaseTypeEnum DatabaseType { get; set; }

        [Display(Name = "MSSQL LocalDB Connection String")]
        public string MSSQLLocalDBConnectionString { get; set; }
        
        [Display(Name = "MSSQL Server Connection String")]
        public string MSSQLServerConnectionString { get; set; }

        [Display(Name = "MYSQL Connection String")]
        public string MYSQLConnectionString { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Each check pairs one type with its own field, so with MSSQL_SERVER selected an empty
            // LocalDB string still passes, and at most one result is returned.
            if (DatabaseType == DatabaseTypeEnum.MSSQL_LOCALDB && string.IsNullOrEmpty(MSSQLLocalDBConnectionString))
            {
                yield return new ValidationResult("Harus diisi", new[] { "MSSQLLocalDBConnectionString" });
            }

            if (DatabaseType == DatabaseTypeEnum.MSSQL_SERVER && string.IsNullOrEmpty(MSSQLServerConnectionString))
            {
                yield return new ValidationResult("Harus diisi", new[] { "MSSQLServerConnectionString" });
            }

            if (DatabaseType == DatabaseTypeEnum.MYSQL && string.IsNullOrEmpty(MYSQLConnectionString))
            {
                yield return new ValidationResult("Harus diisi", new[] { "MYSQLConnectionString" });
            }
        }
    }
}
