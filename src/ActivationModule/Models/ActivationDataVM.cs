/*
 * Result returned by GetActivation: the current and stored device ids, serial number, license
 * code, derived level, status and activation date. It opens its own DatabaseContext so it can
 * report which database provider is in use and whether the current level allows it.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using MySql.Data.MySqlClient;
using System;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;

namespace ClassLibrary.Service.ActivationModule.Models
{
    public class ActivationDataVM
    {
        private DatabaseContext db = new DatabaseContext();

        [Display(Name = "ID Perangkat")]
        public string DeviceId { get; set; }

        [Display(Name = "ID Perangkat Yang Didaftarkan")]
        public string PreviousDeviceId { get; set; }

        [Required]
        [Display(Name = "Nomor Serial")]
        public string SerialNumber { get; set; }

        [Display(Name = "Lisensi")]
        public string License { get; set; }

        [Display(Name = "Level Lisensi")]
        public LicenseLevelEnum LicenseLevel { get; set; }

        [Display(Name = "Status")]
        public ActivationStatusEnum Status { get; set; }

        [Display(Name = "Tanggal Aktivasi")]
        [DataType(DataType.DateTime)]
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd H:mm:ss}", ApplyFormatInEditMode = true)]
        public DateTime ActivationDate { get; set; }

        /// <summary>
        /// Returns the display name of Status rather than the enum member's name.
        /// </summary>
        public virtual string StatusName { get { return EnumHelper<ActivationStatusEnum>.GetDisplayValue(Status); } }

        /// <summary>
        /// Compares the runtime type of the context's connection with SqlConnection and
        /// MySqlConnection. For SQL Server, it then checks whether the lowercased connection string
        /// contains "localdb". Any other provider gives an empty string.
        /// </summary>
        public virtual string DatabaseType {
            get {
                var mysqlDatabaseClass = new MySqlConnection().GetType();
                var sqlserverDatabaseClass = new SqlConnection().GetType();
                var currentDatabaseClass = db.Database.Connection.GetType();
                var connectionString = db.Database.Connection.ConnectionString.ToLower();
                if (sqlserverDatabaseClass == currentDatabaseClass && connectionString.Contains("localdb")) { return "SQL Server LocalDB"; }
                if (sqlserverDatabaseClass == currentDatabaseClass && !connectionString.Contains("localdb")) { return "SQL Server (Database Server)"; }
                if (mysqlDatabaseClass == currentDatabaseClass) { return "Mysql"; }
                return "";
            }
        }

        /// <summary>
        /// LEVEL_0 and LEVEL_4 accept any database, while LEVEL_1 and LEVEL_2 accept only SQL
        /// Server LocalDB and LEVEL_3 accepts only MySQL. For example, LEVEL_3 on a SQL Server
        /// connection returns false, and so does any level not listed here.
        /// </summary>
        public virtual bool IsCurrentDatabaseSupported { get {
                if (LicenseLevel == LicenseLevelEnum.LEVEL_0 || LicenseLevel == LicenseLevelEnum.LEVEL_4) {
                    return true;
                }
                var mysqlDatabaseClass = new MySqlConnection().GetType();
                var sqlserverDatabaseClass = new SqlConnection().GetType();
                var currentDatabaseClass = db.Database.Connection.GetType();
                var connectionString = db.Database.Connection.ConnectionString.ToLower();

                if (LicenseLevel == LicenseLevelEnum.LEVEL_1 || LicenseLevel == LicenseLevelEnum.LEVEL_2 ) {
                    if (sqlserverDatabaseClass == currentDatabaseClass && connectionString.Contains("localdb"))
                    {
                        return true;
                    }
                }
                if (LicenseLevel == LicenseLevelEnum.LEVEL_3 ) {
                    if (mysqlDatabaseClass == currentDatabaseClass)
                    {
                        return true;
                    }
                }
                return false;
            } }
    }
}
