/*
 * Holds one school's id and name for the user access search detail.
 */
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;

namespace ClassLibrary.Service.UserAccessModule.Models
{
    public class UserAccessSearchDataDetailSchoolVM
    {
        public int SchoolId { get; set; }

        public string Name { get; set; }
    }
}
