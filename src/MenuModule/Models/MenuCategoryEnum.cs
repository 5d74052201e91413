/*
 * Five menu categories, each labelled in Indonesian through Display(Name). PROSES is 0, so it is
 * the default value.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.MenuModule.Models
{
    public enum MenuCategoryEnum
    {
        [Display(Name = "Proses")]
        PROSES,
        [Display(Name = "Informasi")]
        INFORMATION,
        [Display(Name = "Laporan")]
        REPORT,
        [Display(Name = "Master Data")]
        MASTER_DATA,
        [Display(Name = "Pengaturan")]
        SETTING
    }
}
