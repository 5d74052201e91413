/*
 * One menu entry as built by MenuService. CategoryName has no setter and is computed from Category
 * through EnumHelper on every read, so it always follows Category.
 */
using ClassLibrary.Entities.Helper;
using System;

namespace ClassLibrary.Service.MenuModule.Models
{
    public class MenuSearchDataVM
    {
        public MenuCategoryEnum Category { get; set; }
        public virtual string CategoryName { get { return EnumHelper<MenuCategoryEnum>.GetDisplayValue(this.Category); } }
        public string Contoller { get; set; }
        public string Action { get; set; }
        public string MenuName { get; set; }
        public int Order { get; set; }
    }
}
