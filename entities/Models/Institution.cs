/*
 * Holds the name, contact and address fields of the foundation that runs the schools, together
 * with its branches. DatabaseContextInitializer seeds one row with a name set and "-" in every
 * other text field. The link from a branch is optional and does not cascade, so deleting this row
 * does not delete its branches.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// The foundation / institution running the schools; the database holds exactly one.
    /// </summary>
    public class Institution
    {
        /// <summary>
        /// Filling the collection lets code add branches to a new object before saving, with no
        /// null check.
        /// </summary>
        public Institution()
        {
            InstitutionBranches = new List<InstitutionBranch>();
        }

        public int InstitutionId { get; set; }

        [Display(Name = "Nama Yayasan / Lembaga")]
        public string InstitutionName { get; set; }

        [Display(Name = "Alamat")]
        public string Address { get; set; }

        [Display(Name = "Telepon")]
        public string Telephone { get; set; }

        [Display(Name = "Fax")]
        public string Fax { get; set; }

        [Display(Name = "Website")]
        public string Website { get; set; }

        [Display(Name = "Email")]
        public string Email { get; set; }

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

        /// <summary>
        /// Virtual, so EF can load the branches lazily on first access.
        /// </summary>
        public virtual ICollection<InstitutionBranch> InstitutionBranches { get; set; }
    }
}
