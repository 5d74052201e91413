/*
 * Holds one row of the optional cost search, filled by GetEducationCost's projection and labelled
 * for display.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System;
using System.ComponentModel.DataAnnotations;
using ClassLibrary.Entities.Helper;

namespace ClassLibrary.Service.EducationCostOptionalRegistrationModule.Models
{
    public class EducationCostOptionalRegistrationSearchDataVM
    {
        [Display(Name = "Id Education Cost")]
        public int EducationCostId { get; set; }

        [Display(Name = "Tahun Ajaran")]
        public EducationYear EducationYear { get; set; }

        [Display(Name = "Jenis Biaya")]
        public CostTypeEnum CostType { get; set; }

        /// <summary>
        /// Gives the display text for CostType through EnumHelper, and is worked out on each read.
        /// </summary>
        public string CostTypeName
        {
            get
            {
                return EnumHelper<CostTypeEnum>.GetDisplayValue(CostType);
            }
        }

        [Display(Name = "Nama Biaya")]
        public string CostName { get; set; }

        [Display(Name = "Tingkat Kelas")]
        public ClassLevel ClassLevel { get; set; }

        /// <summary>
        /// Shown as year, month and day joined by hyphens, for example 2024-03-05, and marked
        /// Required for validation.
        /// </summary>
        [Required]
        [Display(Name = "Tanggal Jatuh Tempo")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}")]
        public DateTime DueDate { get; set; }

        /// <summary>
        /// Marked as currency, so templates that read DataType can format it as money.
        /// </summary>
        [Display(Name = "Biaya")]
        [DataType(DataType.Currency)]
        public decimal Cost { get; set; }

        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

    }
}
