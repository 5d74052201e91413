/*
 * Extends SearchFormVM with a school-name filter and one page of matching SchoolSearchDataVM rows.
 */
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;
using System;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.SchoolModule.Models
{
    public class SchoolSearchFormVM : SearchFormVM
    {
        [Display(Name = "Nama Sekolah")]
        public String Name { get; set; }
        public IPagedList<SchoolSearchDataVM> Results { get; set; }
    }
}
