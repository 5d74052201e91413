/*
 * Search form for education years that adds optional school and year-range filters to
 * SearchFormVM. It also holds a paged result list and builds school dropdown items from the
 * database.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Service.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearSearchFormVM : SearchFormVM
    {
        private DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Nullable, so an empty filter stays null and is not read as school id zero.
        /// </summary>
        [Display(Name = "Sekolah")]
        public Int32? SchoolId { get; set; }

        [Display(Name = "Tahun Dari")]
        public Int32? YearFrom { get; set; }

        [Display(Name = "Tahun Sampai")]
        public Int32? YearTo { get; set; }

        public IPagedList<EducationYearSearchDataVM> Results { get; set; }

        /// <summary>
        /// Loads every school and maps each to a dropdown item, with the name as the text and the
        /// id as a string value; an empty table gives an empty list.
        /// </summary>
        public List<SelectListItem> Schools()
        {
            var schoolsSelectItemList = new List<SelectListItem>();
            foreach (var school in db.Schools.ToList())
            {
                schoolsSelectItemList.Add(new SelectListItem
                {
                    Text = school.Name,
                    Value = school.SchoolId.ToString()
                });
            }

            return schoolsSelectItemList;
        }
    }
}
