/*
 * View-model rows for the user detail screen. Module rows carry the module, its database id and
 * whether the user holds it. School rows carry the school id, its name and a selection flag.
 */
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace ClassLibrary.Service.UserAccessModule.Models
{
    #region Detail
    public class UserAccessDetailDetailApplicationModuleVM
    {
        [Required]
        public int ApplicationModuleId { get; set; }

        [Required]
        [Display(Name = "Menu")]
        public ModuleEnum Module { get; set; }

        /// <summary>
        /// The setter discards any value assigned to it, so the label is always computed from
        /// Module by EnumHelper.
        /// </summary>
        public string ModuleDisplayName
        {
            get
            {
                return EnumHelper<ModuleEnum>.GetDisplayValue(this.Module);
            }
            set
            {
            }
        }

        [Required]
        [Display(Name = "Menu")]
        public bool IsSelected { get; set; }
    }

    public class UserAccessDetailDetailSchoolVM
    {
        [Required]
        [Display(Name = "Sekolah Id")]
        public int SchoolId { get; set; }

        [Required]
        [Display(Name = "Nama Sekolah")]
        public string Name { get; set; }

        [Required]
        [Display(Name = "Menu")]
        public bool IsSelected { get; set; }
    }
    #endregion Detail
}
