using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A fee of one class level in one education year, due on DueDate.
    /// </summary>
    public class EducationCost
    {
        public EducationCost()
        {
            OptionalEducationCostChoosers = new List<Student>();
            PaymentDetails = new List<PaymentDetail>();
        }

        public int EducationCostId { get; set; }

        [Display(Name = "Nama Biaya")]
        public string CostName { get; set; }

        [Display(Name = "Biaya")]
        public decimal Cost { get; set; }

        [Display(Name = "Jenis Biaya")]
        public CostTypeEnum CostType { get; set; }

        [Display(Name = "Tanggal Jatuh Tempo")]
        public DateTime DueDate { get; set; }

        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        [Display(Name = "Tingkat Kelas")]
        public virtual ClassLevel ClassLevel { get; set; }

        [Display(Name = "Tahun Ajaran")]
        public virtual EducationYear EducationYear { get; set; }

        /// <summary>
        /// For an OptionalCost: the students registered for it (many-to-many with
        /// Student.OptionalEducationCosts).
        /// </summary>
        public virtual ICollection<Student> OptionalEducationCostChoosers { get; set; }

        public virtual ICollection<PaymentDetail> PaymentDetails { get; set; }
    }
}
