/*
 * One row of the student search results: a flat copy of the student's fields with display labels,
 * plus a readable gender label.
 */
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.StudentModule.Models
{
    public class StudentSearchDataVM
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
        /// GenderName has no setter. It is worked out from Gender through EnumHelper on every read
        /// and is never stored.
        /// </summary>
        [Display(Name = "Jenis Kelamin")]
        public virtual string GenderName
        {
            get
            {
                return EnumHelper<GenderEnum>.GetDisplayValue(this.Gender);
            }
        }

        [Required]
        [Display(Name = "Nama Ibu Kandung")]
        public string BiologicalMotherName { get; set; }

        [Required]
        [Display(Name = "Tempat Lahir")]
        public string PlaceOfBirth { get; set; }

        /// <summary>
        /// ApplyFormatInEditMode is not set, so the yyyy-MM-dd format applies when the date is
        /// shown but not in edit fields.
        /// </summary>
        [Required]
        [Display(Name = "Tanggal Lahir")]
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

        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }
    }
}
