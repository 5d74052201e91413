/*
 * Holds one application module assigned to a user in the access search results.
 */
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;

namespace ClassLibrary.Service.UserAccessModule.Models
{
    public class UserAccessSearchDataDetailApplicationModulesVM
    {
        public int ApplicationModuleId { get; set; }

        public ModuleEnum Module { get; set; }
        /// <summary>
        /// Computed from Module on each read; any value assigned is discarded.
        /// </summary>
        public string ModuleDisplayName { get { return EnumHelper<ModuleEnum>.GetDisplayValue(Module); } set { } }
    }
}
