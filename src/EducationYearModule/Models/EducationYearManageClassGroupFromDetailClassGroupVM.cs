using ClassLibrary.Entities.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    /// <summary>
    /// Each instance opens its own DatabaseContext, so Validate reads enrolment counts through a
    /// context separate from any the caller uses.
    /// </summary>
    public class EducationYearManageClassGroupFromDetailClassGroupVM : IValidatableObject
    {
        private DatabaseContext db = new DatabaseContext();

        //Id Rombongan Belajar (Kelas)
        [Display(Name = "Id Rombongan Belajar (Kelas)")]
        public Int32 ClassGroupId { get; set; }

        //Rombongan Belajar / kelas - Nama Sebelumnya
        [Display(Name = "Rombongan Belajar / kelas - Nama Sebelumnya")]
        public String ClassGroupNameOld { get; set; }

        //Rombongan Belajar / kelas - Nama Baru
        [Required]
        [Display(Name = "Rombongan Belajar / kelas - Nama Baru")]
        public String ClassGroupName { get; set; }

        //Akan Dihapus
        public Boolean IsDeleteRequsted { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            //validasi, untuk proses hapus data harus tidak ada enrollment
            if (this.IsDeleteRequsted && this.ClassGroupId > 0)
            {
                // A class group that is already gone counts no students.
                var countEnrollment = this.db.ClassGroups.Where(cg => cg.ClassGroupId == this.ClassGroupId).Select(cg => cg.Enrolments.Count()).FirstOrDefault();
                if (countEnrollment > 0)
                {
                    // The error is attached to ClassGroupNameOld so it shows beside the existing
                    // name rather than the new one.
                    yield return new ValidationResult("Tidak bisa dihapus karena terdapat data siswa di kelas ini", new[] { "ClassGroupNameOld" });
                }
            }
        }
    }
}
