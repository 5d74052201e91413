/*
 * Holds the fields for a new student and checks them. DataAnnotations attributes mark the required
 * fields and give each field its Indonesian display name. Validate adds a database check that NIS
 * and NISN are not already taken. Each instance creates its own DatabaseContext, and only Validate
 * uses it.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;

namespace ClassLibrary.Service.StudentModule.Models
{
    public class StudentCreateFormVM :IValidatableObject
    {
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
        [Display(Name = "Tanggal Lahir")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}")]
        public DateTime BirthDate { get; set; }

        [Required]
        [Display(Name = "Alamat")]
        public string Address { get; set; }

        /// <summary>
        /// No Required attribute, so the postal code may be left empty.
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

        /// <summary>
        /// Optional like PostalCode; every other text field here is required.
        /// </summary>
        [Display(Name = "Desa / Kelurahan")]
        public string Region { get; set; }


        /// <summary>
        /// Created with each instance. The form's duplicate checks run through this context, not
        /// the service's.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Runs one query per number and yields a separate error for each one already stored,
        /// attached to that member. For example, if both NIS and NISN exist, the caller gets two
        /// results. As an iterator, it runs its queries only when the results are enumerated.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (db.Students.Where(s => s.IdentificationNumber == this.IdentificationNumber).FirstOrDefault() != null)
            {
                yield return
                  new ValidationResult("Data sudah ada",
                                      new[] { nameof(IdentificationNumber) });
            }

            if (db.Students.Where(s => s.NationalIdentificationNumber == this.NationalIdentificationNumber).FirstOrDefault() != null)
            {
                yield return
                  new ValidationResult("Data sudah ada",
                                      new[] { nameof(NationalIdentificationNumber) });
            }

        }
    }
}
