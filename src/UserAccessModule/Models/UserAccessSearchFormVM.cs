/*
 * Adds Email and Name filters to the shared search form and holds the current page of matching
 * users in Results.
 */
using PagedList;
using System.ComponentModel.DataAnnotations;
using ClassLibrary.Service.Models;

namespace ClassLibrary.Service.UserAccessModule.Models
{
    public class UserAccessSearchFormVM : SearchFormVM
    {
        [Display(Name = "Email")]
        public string Email { get; set; }

        [Display(Name = "Nama")]
        public string Name { get; set; }

        public IPagedList<UserAccessSearchDataVM> Results { get; set; }
    }
}
