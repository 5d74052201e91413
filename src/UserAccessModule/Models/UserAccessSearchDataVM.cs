/*
 * Holds one user row of the access search results: identity and contact fields, the active flag,
 * and the modules the user may open. Each Display attribute supplies the label shown for its
 * field.
 */
using ClassLibrary.Entities.Models;
using ClassLibrary.Entities.Helper;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.UserAccessModule.Models
{
    public class UserAccessSearchDataVM
    {
        [Display(Name = "Pengguna Id")]
        public int UserId { get; set; }

        [Display(Name = "Email")]
        public string Email { get; set; }

        [Display(Name = "Nama")]
        public string Name { get; set; }

        [Display(Name = "Jabatan")]
        public string Tittle { get; set; }

        [Display(Name = "Unit / Divisi / Bagian")]
        public string UnitDivisionDepartment { get; set; }

        [Display(Name = "Nomor Hp")]
        public string MobileNumber { get; set; }

        [Display(Name = "Nomor Whats App")]
        public string WhatsAppNumber { get; set; }

        [Display(Name = "Nomor Tlp / Extension")]
        public string TelephoneExtentionNumber { get; set; }

        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        /// <summary>
        /// Each entry computes its own module display name, so a view can list the accessible menus
        /// without further lookups.
        /// </summary>
        [Display(Name = "Menu yang bisa diakses")]
        public List<UserAccessSearchDataDetailApplicationModulesVM> UserAccessSearchDataDetailApplicationModuleVMs { get; set; }
    }
}
