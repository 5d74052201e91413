/*
 * Holds the filters and paged results of the education cost search and supplies the dropdown lists
 * for its form. Every filter is nullable, so the form can leave any of them unset, and Results
 * holds the current page of rows. Both list builders query the database through the instance's own
 * context each time they are called.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ClassLibrary.Service.EducationCostModule.Models
{
    public class EducationCostSearchFormVM: SearchFormVM
    {
        DatabaseContext db = new DatabaseContext();
        
        [Display(Name = "Tahun Ajaran")]
        public Nullable<int> EducationYearId { get; set; }

        [Display(Name = "Tingkat Kelas")]
        public Nullable<int> ClassLevelId { get; set; }

        [Display(Name = "Jenis Biaya")]
        public Nullable<CostTypeEnum> CostType { get; set; }

        [Display(Name = "Biaya Nama Biaya")]
        public string CostName { get; set; }
        
        public IPagedList<EducationCostSearchDataVM> Results { get; set; }

        public List<SelectListItem> EducationYears()
        {
            List<SelectListItem> listEducationYear = new List<SelectListItem>();

            // The years are loaded first and then sorted in memory by name as text, so the order
            // is alphabetical, not by id.
            foreach (EducationYear educationYear in db.EducationYears.ToList().OrderBy(ey=>ey.EducationYearName))
            {
                listEducationYear.Add(new SelectListItem() { Text = educationYear.EducationYearName, Value = educationYear.EducationYearId.ToString() });
            }


            return listEducationYear;
        }

        public List<SelectListItem> ClassLevels()
        {
            List<SelectListItem> listClassLevel = new List<SelectListItem>();

            // The sort runs in the database: by educational level id, then by ClassLevelOrder
            // within each level, so the classes of one level stay grouped.
            foreach (ClassLevel classLevel in db.ClassLevels.OrderBy(cl => cl.EducationalLevel.EducationalLevelId).ThenBy(cl => cl.ClassLevelOrder).ToList())
            {
                listClassLevel.Add(new SelectListItem() { Text = classLevel.Name, Value = classLevel.ClassLevelId.ToString() });
            }


            return listClassLevel;
        }
    }
}
