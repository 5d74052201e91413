/*
 * A student row shown in student search results. It holds identity, personal and status fields,
 * and most of them are marked required for validation. GenderName turns Gender into its display
 * text through EnumHelper. BirthDate is shown as year-month-day.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.PaymentModule.Models
{
    public class StudentSearchDataVM
    {
        /// <summary>
        /// The only key field and not marked required, so a new row can leave it at 0.
        /// </summary>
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
        /// Read-only text for the Gender value, fetched again from EnumHelper on each read.
        /// </summary>
        [Display(Name = "Jenis Kelamin")]
        public virtual string GenderName { get { return EnumHelper<GenderEnum>.GetDisplayValue(Gender); } }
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
        /// <summary>
        /// A plain flag with no Required attribute, which defaults to false.
        /// </summary>
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

    }
}
