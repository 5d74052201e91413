using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// The connection settings of the application database (a single row). DBConnectionString is
    /// the connection in use, of type DatabaseType; a scheduled switch waits in
    /// DatabaseTypeChange until it is applied.
    /// </summary>
    public class DatabaseConnectionString
    {
        public int DatabaseConnectionStringId { get; set; }

        [Display(Name = "Jenis Database")]
        public DatabaseTypeEnum DatabaseType { get; set; }

        [Display(Name = "Jenis Database Baru")]
        public DatabaseTypeEnum DatabaseTypeChange { get; set; }

        /// <summary>
        /// True while a switch to DatabaseTypeChange waits to be applied.
        /// </summary>
        [Display(Name = "Perubahan Terjadwal")]
        public bool IsScheduledChange { get; set; }

        /// <summary>
        /// The connection string in use.
        /// </summary>
        [Display(Name = "Connection String")]
        public string DBConnectionString { get; set; }

        [Display(Name = "MSSQL LocalDB Connection String")]
        public string MSSQLLocalDBConnectionString { get; set; }

        [Display(Name = "MSSQL Server Connection String")]
        public string MSSQLServerConnectionString { get; set; }

        [Display(Name = "MYSQL Connection String")]
        public string MYSQLConnectionString { get; set; }
    }
}
