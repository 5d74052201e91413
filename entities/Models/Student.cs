using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A student, with the class groups they are enrolled in, the optional costs they chose and
    /// their payments.
    /// </summary>
    public class Student
    {
        public Student()
        {
            Enrolments = new List<Enrollment>();
            OptionalEducationCosts = new List<EducationCost>();
            Payments = new List<Payment>();
        }

        public int StudentId { get; set; }

        [Display(Name = "Nama")]
        public string Name { get; set; }

        /// <summary>
        /// The school's student number (NIS).
        /// </summary>
        [Display(Name = "NIS")]
        public string IdentificationNumber { get; set; }

        /// <summary>
        /// The national student number (NISN).
        /// </summary>
        [Display(Name = "NISN")]
        public string NationalIdentificationNumber { get; set; }

        [Display(Name = "Jenis Kelamin")]
        public GenderEnum Gender { get; set; }

        [Display(Name = "Nama Ibu Kandung")]
        public string BiologicalMotherName { get; set; }

        [Display(Name = "Tempat Lahir")]
        public string PlaceOfBirth { get; set; }

        [Display(Name = "Tanggal Lahir")]
        public DateTime BirthDate { get; set; }

        [Display(Name = "Alamat")]
        public string Address { get; set; }

        [Display(Name = "Kode Pos")]
        public string PostalCode { get; set; }

        [Display(Name = "Provinsi")]
        public string Province { get; set; }

        [Display(Name = "Kota / Kabupaten")]
        public string City { get; set; }

        [Display(Name = "Kecamatan")]
        public string District { get; set; }

        [Display(Name = "Kelurahan / Desa")]
        public string Region { get; set; }

        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        public virtual ICollection<Enrollment> Enrolments { get; set; }

        /// <summary>
        /// The optional costs the student is registered for (many-to-many with
        /// EducationCost.OptionalEducationCostChoosers).
        /// </summary>
        public virtual ICollection<EducationCost> OptionalEducationCosts { get; set; }

        public virtual ICollection<Payment> Payments { get; set; }
    }
}
