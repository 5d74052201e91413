/*
 * Paged model for the page shown when access is refused. It holds the requested URL, the module
 * and its display name, and the page of active users that LoadUsers fills in for that module.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;

namespace ClassLibrary.Service.ApplicationAccessModule.Models
{
    public class UnauthorizedFormVM : SearchFormVM
    {
        private DatabaseContext db = new DatabaseContext();

        public string Url { get; set; }
        public ModuleEnum Module { get; set; }
        public virtual string ModuleName
        {
            get
            {
                return EnumHelper<ModuleEnum>.GetDisplayValue(Module);
            }
        }
        public virtual IPagedList<User> Users { get; set; }
    }
}
