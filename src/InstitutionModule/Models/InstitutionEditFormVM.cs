/*
 * Holds editable institution fields with DataAnnotations rules. Unlike InstitutionDetailFormVM it
 * carries no branch list, so only the institution's own data is edited through it.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.InstitutionModule.Models
{
    /// <summary>
    /// ViewModel untuk edit Institution
    /// </summary>
    public class InstitutionEditFormVM
    {
        /// <summary>
        /// Key of the institution being edited; it has no Required attribute and, as an int,
        /// defaults to 0 when unset.
        /// </summary>
        [Display(Name = "Institution Id")]
        public int InstitutionId { get; set; }

        [Required]
        [Display(Name = "Nama Yayasan / Lembaga")]
        public string InstitutionName { get; set; }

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

        /// <summary>
        /// Region is optional, like Telephone through PostalCode; the required fields are the name,
        /// Address, Province, City and District.
        /// </summary>
        [Display(Name = "Desa / Kelurahan")]
        public string Region { get; set; }
    }
}
