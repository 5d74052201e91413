/*
 * Holds the filters for the optional cost search and the paged results that GetEducationCost
 * returns.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.EducationCostOptionalRegistrationModule.Models
{
    public class EducationCostOptionalRegistrationSearchFormVM : SearchFormVM
    {
        private DatabaseContext db = new DatabaseContext();

        [Display(Name = "Tahun Ajaran")]
        public int? EducationYearId { get; set; }

        [Display(Name = "Biaya Nama Biaya")]
        public string CostName { get; set; }

        public IPagedList<EducationCostOptionalRegistrationSearchDataVM> Results { get; set; }
        /// <summary>
        /// Builds the year dropdown. Each item shows the year's name and uses its id, as a string,
        /// for the value, which binds back to EducationYearId.
        /// </summary>
        public List<SelectListItem> EducationYears()
        {
            var items = new List<SelectListItem>();

            foreach(var educationYear in db.EducationYears.ToList())
            {
                items.Add(new SelectListItem() { Text = educationYear.EducationYearName, Value = educationYear.EducationYearId.ToString() });

            }

            return items;
        }
    }
}
