/*
 * Search form for the overdue-bill report. EducationYearId is the filter, Results holds the paged
 * rows, and the virtual members carry the year name, the total, and per-class-level,
 * per-class-group, per-cost and per-student breakdowns. The virtual getters keep those members out
 * of GetCurrentRoute, and Results is left out there by name.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.OverdueBillReportModule.Models
{
    public class OverdueBillReportSearchFromVM : SearchFormVM
    {
        DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Starts every collection non-null: Results as an empty first page with page size 1 and
        /// the four breakdown lists empty, so the form can be read before any search has filled it.
        /// </summary>
        public OverdueBillReportSearchFromVM() : base()
        {
            this.Results = new List<OverdueBillReportSearchDataVM>().AsQueryable().ToPagedList(1, 1);

            this.OverdueBillPerClassLevelDataVMs = new List<OverdueBillPerClassLevelDataVM>();
            this.OverdueBillPerClassGroupDataVMs = new List<OverdueBillPerClassGroupDataVM>();
            this.OverdueBillPerEducationCostDataVMs = new List<OverdueBillPerEducationCostDataVM>();
            this.OverdueBillPerStudents = new List<OverdueBillReportSearchDataVM>();
        }

        /// <summary>
        /// Nullable, so when no year is chosen the value is null and GetCurrentRoute omits it.
        /// </summary>
        [Display(Name = "Tahun Ajaran")]
        public int? EducationYearId { get; set; }

        public IPagedList<OverdueBillReportSearchDataVM> Results { get; set; }

        /// <summary>
        /// Queries every education year through this form's own context on each call and returns
        /// one select item per year, with the year's name as text and its id as the value string.
        /// </summary>
        public List<SelectListItem> EducationYears()
        {
            List<SelectListItem> selectList = new List<SelectListItem>();
            foreach (EducationYear educationYear in db.EducationYears.ToList())
            {
                selectList.Add(new SelectListItem
                {
                    Text = educationYear.EducationYearName,
                    Value = educationYear.EducationYearId.ToString()
                });
            }
            return selectList;
        }

        public virtual string EducationYearName { get; set; }

        [DataType(DataType.Currency)]
        public virtual decimal OverdueBillSum { get; set; }

        public virtual List<OverdueBillPerClassLevelDataVM> OverdueBillPerClassLevelDataVMs { get; set; }
        public virtual List<OverdueBillPerClassGroupDataVM> OverdueBillPerClassGroupDataVMs { get; set; }
        public virtual List<OverdueBillPerEducationCostDataVM> OverdueBillPerEducationCostDataVMs { get; set; }
        public virtual List<OverdueBillReportSearchDataVM> OverdueBillPerStudents { get; set; }

    }
}
