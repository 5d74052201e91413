using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// One row per module of the application, linked to the users who may open it.
    /// </summary>
    public class ApplicationModule
    {
        public ApplicationModule()
        {
            Users = new List<User>();
        }

        public int ApplicationModuleId { get; set; }

        [Display(Name = "Modul")]
        public ModuleEnum Module { get; set; }

        public virtual ICollection<User> Users { get; set; }
    }
}
