/*
 * Shows one stored student on detail and delete screens and decides whether the student may be
 * removed. GenderName turns the Gender value into its display text. IsDeletable loads the student
 * by StudentId from this form's own DatabaseContext and looks for linked records.
 * StudentService.Delete calls IsDeletable to choose between removing the row and marking it
 * inactive, so StudentId must be filled in first.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;

namespace ClassLibrary.Service.StudentModule.Models
{
    public class StudentDetailFormVM
    {
        [Display(Name = "Id Siswa")]
        public int StudentId { get; set; }

        [Required]
        [Display(Name = "Nama Siswa")]
        public string Name { get; set; }

        [Required]
        [Display(Name = "NIS")]
        public string IdentificationNumber { get; set; }

        [Required]
        [Display(Name = "NISN")]
        public string NationalIdentificationNumber { get; set; }

        [Required]
        [Display(Name = "Jenis Kelamin")]
        public GenderEnum Gender { get; set; }

        /// <summary>
        /// Computed from Gender on every read and has no setter, so it always matches Gender.
        /// </summary>
        [Display(Name = "Jenis Kelamin")]
        public virtual string GenderName
        {
            get
            {
                return EnumHelper<GenderEnum>.GetDisplayValue(Gender);
            }
        }

        [Required]
        [Display(Name = "Nama Ibu Kandung")]
        public string BiologicalMotherName { get; set; }

        [Required]
        [Display(Name = "Tempat Lahir")]
        public string PlaceOfBirth { get; set; }

        [Required]
        [Display(Name = "Tangga Lahir")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}")]
        public DateTime BirthDate { get; set; }

        [Required]
        [Display(Name = "Alamat")]
        public string Address { get; set; }

        [Display(Name = "Kode Pos")]
        public string PostalCode { get; set; }

        [Required]
        [Display(Name = "Provinsi")]
        public string Province { get; set; }

        [Required]
        [Display(Name = "Kabupaten / Kota")]
        public string City { get; set; }

        [Required]
        [Display(Name = "Kecamatan")]
        public string District { get; set; }

        [Display(Name = "Desa / Kelurahan")]
        public string Region { get; set; }

        /// <summary>
        /// StudentService.Delete sets this to false when it keeps the row instead of removing it.
        /// </summary>
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Separate from the service's context, so IsDeletable sees the student as currently
        /// stored, with its related collections loaded through this context.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Gives a SubmitDetail value its display text through the same helper GenderName uses.
        /// </summary>
        public string GetEnumSubmitDisplayName(SubmitDetail submit)
        {
            return EnumHelper<SubmitDetail>.GetDisplayValue(submit);
        }

        /// <summary>
        /// Returns true only when the student has no optional education costs, no enrolments and no
        /// payments. A single enrolment, for example, makes it false, and Delete then deactivates
        /// the student instead.
        /// </summary>
        public bool IsDeletable()
        {
            var student = db.Students.Where(s => s.StudentId == this.StudentId).FirstOrDefault();
            
            if (student.OptionalEducationCosts.Any() || student.Enrolments.Any() || student.Payments.Any())
            {
                return false;
            }

            return true;
        }
    }
}
