/*
 * Search form model for class groups. It adds name, year and level filters and a paged result list
 * to the SearchFormVM base, plus option lists for the two filter dropdowns.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.ClassGroupModule.Models
{
    public class ClassGroupSearchFormVM : SearchFormVM
    {
        /// <summary>
        /// Each instance opens its own context, which this class uses only to build the option
        /// lists.
        /// </summary>
        private DatabaseContext db = new DatabaseContext();

        [Display(Name = "Nama Rombongan Belajar (Kelas)")]
        public string ClassGroupName { get; set; }

        /// <summary>
        /// Both id filters are nullable, so a search can leave the year or level with no value.
        /// </summary>
        [Display(Name = "Tahun Ajaran")]
        public int? EducationYearId { get; set; }

        [Display(Name = "Tingkat Kelas")]
        public int? ClassLevelId { get; set; }

        /// <summary>
        /// Holds one page of matching rows as an IPagedList, which carries the page number and
        /// total counts alongside the items.
        /// </summary>
        public IPagedList<ClassGroupSearchDataVM> Results { get; set; }

        public List<SelectListItem> EducationYears()
        {
            List<SelectListItem> selectListItems = new List<SelectListItem>();

            // Every year is listed, unlike the create form's list of active years only.
            foreach (EducationYear educationYear in db.EducationYears.ToList())
            {
                selectListItems.Add(new SelectListItem()
                {
                    Text = educationYear.EducationYearName,
                    Value = educationYear.EducationYearId.ToString()
                });
            }

            return selectListItems;
        }

        public List<SelectListItem> ClassLevels()
        {
            List<SelectListItem> selectListItems = new List<SelectListItem>();

            foreach (ClassLevel classLevel in db.ClassLevels.ToList())
            {
                selectListItems.Add(new SelectListItem()
                {
                    Text = classLevel.Name,
                    Value = classLevel.ClassLevelId.ToString()
                });
            }

            return selectListItems;
        }
    }
}
