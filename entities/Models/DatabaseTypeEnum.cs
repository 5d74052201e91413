using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// The kinds of database the application data can live in.
    /// </summary>
    public enum DatabaseTypeEnum
    {
        [Display(Name = "SQL Server LocalDB")]
        MSSQL_LOCALDB,
        [Display(Name = "SQL Server (Database Server)")]
        MSSQL_SERVER,
        [Display(Name = "Mysql")]
        MYSQL
    }
}
