/*
 * Holds the input for creating a school, with data annotation attributes that supply labels and
 * required-field checks. The two list methods turn active educational levels and active
 * institution branches into dropdown items whose values are the numeric ids as strings, so the
 * selected item posts back into EducationalLevelId or InstitutionBranchId. Both methods query the
 * same context created with the instance, and each call runs a new query.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.SchoolModule.Models
{
    public class SchoolCreateFormVM
    {
        /// <summary>
        /// Created with each instance and shared by EducationalLevels and InstitutionBranches.
        /// </summary>
        private DatabaseContext db = new DatabaseContext();

        [Required]
        [Display(Name = "Nama Sekolah")]
        public String Name { get; set; }

        [Required]
        [Display(Name = "Jenjang Pendidikan")]
        public int EducationalLevelId { get; set; }

        [Required]
        [Display(Name = "Alamat")]
        public String Address { get; set; }

        [Display(Name = "Telepon")]
        public String Telephone { get; set; }

        [Display(Name = "Fax")]
        public String Fax { get; set; }

        [Display(Name = "Situs Web")]
        public String Website { get; set; }

        [Display(Name = "Email")]
        public String Email { get; set; }

        [Display(Name = "Kode Pos")]
        public String PostalCode { get; set; }

        [Required]
        [Display(Name = "Provinsi")]
        public String Province { get; set; }

        [Required]
        [Display(Name = "Kabupaten / Kota")]
        public String City { get; set; }

        [Required]
        [Display(Name = "Kecamatan")]
        public String District { get; set; }

        [Display(Name = "Desa / Kelurahan")]
        public String Region { get; set; }

        [Required]
        [Display(Name = "Cabang Yayasan / Lembaga")]
        public int InstitutionBranchId { get; set; }

        /// <summary>
        /// Loads only levels with IsActive set, so inactive levels can't be picked for a new
        /// school. ToList runs the query once before the loop. Each level becomes one item with its
        /// Name as text and its id as value, for example id 3 becomes "3". No active levels gives
        /// an empty list.
        /// </summary>
        public List<SelectListItem> EducationalLevels()
        {
            var model = new List<SelectListItem>();

            var educationalLevels = db.EducationalLevels.Where(el => el.IsActive == true).ToList();

            foreach(var educationalLevel in educationalLevels)
            {
                model.Add(new SelectListItem
                {
                    Text = educationalLevel.Name,
                    Value = educationalLevel.EducationalLevelId.ToString(),
                });
            }

            return model;
        }

        /// <summary>
        /// Works like EducationalLevels: active branches only, with InstitutionBranchName as text
        /// and the id string as value. An empty list comes back when none are active.
        /// </summary>
        public List<SelectListItem> InstitutionBranches()
        {
            var model = new List<SelectListItem>();

            var institutionBranches = db.InstitutionBranches.Where(ib => ib.IsActive == true).ToList();

            foreach (var institutionBranch in institutionBranches)
            {
                model.Add(new SelectListItem
                {
                    Text = institutionBranch.InstitutionBranchName,
                    Value = institutionBranch.InstitutionBranchId.ToString(),
                });
            }

            return model;
        }

        
    }
}
