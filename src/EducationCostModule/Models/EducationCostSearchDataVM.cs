/*
 * Carries one row of education cost search results for display. It holds the related year and
 * class level as full entities rather than ids, and derives the type's display text from CostType.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;

namespace ClassLibrary.Service.EducationCostModule.Models
{
    public class EducationCostSearchDataVM
    {

      
        [Display(Name = "Id Education Cost")]
        public int EducationCostId { get; set; }

        [Display(Name = "Tahun Ajaran")]
        public EducationYear EducationYear { get; set; }
        
        [Display(Name = "Jenis Biaya")]
        public CostTypeEnum CostType { get; set; }
        /// <summary>
        /// Recomputed on each read, so it always matches the current CostType.
        /// </summary>
        public virtual string CostTypeName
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

        [Display(Name = "Tanggal Jatuh Tempo")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}")]
        public DateTime DueDate { get; set; }

        [Display(Name = "Biaya")]
        [DataType(DataType.Currency)]
        public decimal Cost { get; set; }
        
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }
    }
}
