/*
 * View-model rows for the user edit form. Module rows carry the module, the ApplicationModuleId
 * that EditUserAccess uses to compare grants, and a selection flag. School rows carry the school
 * id, its name and a selection flag.
 */
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace ClassLibrary.Service.UserAccessModule.Models
{
    #region Edit
    public class UserAccessEditDetailApplicationModuleVM
    {
        [Required]
        public int ApplicationModuleId { get; set; }

        [Required]
        [Display(Name = "Menu")]
        public ModuleEnum Module { get; set; }

        /// <summary>
        /// Assignments are ignored, so the label is always derived from Module and a posted value
        /// cannot change it.
        /// </summary>
        public string ModuleDisplayName
        {
            get
            {
                return Entities.Helper.EnumHelper<ModuleEnum>.GetDisplayValue(this.Module);
            }
            set
            {
            }
        }

        [Required]
        [Display(Name = "Menu")]
        public bool IsSelected { get; set; }
    }

    public class UserAccessEditDetailSchoolVM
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
    #endregion Edit
}
