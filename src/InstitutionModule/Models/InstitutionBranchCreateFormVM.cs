/*
 * Holds the fields a user enters to create a branch. CreateInstitutionBranch copies each field
 * onto a new InstitutionBranch and sets the institution and IsActive itself, so neither appears
 * here. Name, address, province, city and district are Required; the rest may be left empty.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace ClassLibrary.Service.InstitutionModule.Models
{
    public class InstitutionBranchCreateFormVM
    {
        [Required]
        [Display(Name = "Nama Cabang Yayasan / Lembaga")]
        public string InstitutionBranchName { get; set; }

        [Required]
        [Display(Name = "Alamat")]
        public string Address { get; set; }

        [Display(Name = "Telepon")]
        public string Telephone { get; set; }

        [Display(Name = "Fax")]
        public string Fax { get; set; }

        [Display(Name = "Situs Web")]
        public string Website { get; set; }

        [Display(Name = "Email")]
        public string Email { get; set; }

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
    }
}
