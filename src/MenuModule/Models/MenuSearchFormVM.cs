/*
 * Menu search form: MenuName is the filter text, and MenuSearchDataVMs receives the matches
 * written back by MenuService.SearchMenu.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.MenuModule.Models
{
    public class MenuSearchFormVM
    {
        [Display(Name = "Nama Menu")]
        public string MenuName { get; set; }

        public virtual List<MenuSearchDataVM> MenuSearchDataVMs { get; set; }
    }
}
