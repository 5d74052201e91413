/*
 * Edit form for one student, with required-field attributes and a Validate check against the
 * database. The check rejects an NIS or NISN that already belongs to a different student, using a
 * context the form creates for itself.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using ClassLibrary.Entities.Helper;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.StudentModule.Models
{
    public class StudentEditFormVM : IValidatableObject
    {
        [Required]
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

        [Required]
        [Display(Name = "Nama Ibu Kandung")]
        public string BiologicalMotherName { get; set; }

        [Required]
        [Display(Name = "Tempat Lahir")]
        public string PlaceOfBirth { get; set; }

        [Required]
        [Display(Name = "Tangga lLahir")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}", ApplyFormatInEditMode = true)]
        public DateTime BirthDate { get; set; }

        [Required]
        [Display(Name = "Alamat")]
        public string Address { get; set; }

        /// <summary>
        /// PostalCode and Region have no Required attribute, so they may be left empty.
        /// </summary>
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
        /// Being a non-nullable bool, IsActive always has a value and needs no Required attribute.
        /// </summary>
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Each form instance opens its own context, used only by Validate.
        /// </summary>
        DatabaseContext db = new DatabaseContext();
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // The stored row for this StudentId, used to tell "unchanged value" apart from "taken
            // by someone else"; with no stored row, any holder of the number is someone else.
            var student = db.Students.Where(s => s.StudentId == this.StudentId).FirstOrDefault();
            // Suppose student 5 is stored with NIS "A1". Submitting "A1" again finds a holder, but
            // the stored value matches, so no error is raised. Submitting "B2" while student 7
            // holds it adds an error on IdentificationNumber.
            if (db.Students.Where(s => s.IdentificationNumber == this.IdentificationNumber).FirstOrDefault() != null
                && (student == null || student.IdentificationNumber != this.IdentificationNumber))
                yield return new System.ComponentModel.DataAnnotations.ValidationResult("Data sudah ada", new[] { "IdentificationNumber" });

            // The NISN is checked separately and in the same way, so both errors can be returned
            // together, each on its own field.
            if (db.Students.Where(s => s.NationalIdentificationNumber == this.NationalIdentificationNumber).FirstOrDefault() != null
                && (student == null || student.NationalIdentificationNumber != this.NationalIdentificationNumber))
                yield return new System.ComponentModel.DataAnnotations.ValidationResult("Data sudah ada", new[] { "NationalIdentificationNumber" });
        }
    }
}
