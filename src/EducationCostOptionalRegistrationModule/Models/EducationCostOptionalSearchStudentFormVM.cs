/*
 * Holds the student search filters for one optional cost, plus its paged results. EducationCostId
 * ties the form to that cost. LoadSearchStudentForm fills Results, and ClassGroups limits the
 * class dropdown to the cost's class level.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace ClassLibrary.Service.EducationCostOptionalRegistrationModule.Models
{
    public class EducationCostOptionalSearchStudentFormVM : SearchFormVM
    {

        private DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Results starts as an empty page. If the cost id matches nothing, LoadSearchStudentForm
        /// returns the model unchanged, and the view still gets a list.
        /// </summary>
        public EducationCostOptionalSearchStudentFormVM()
        {
            this.Results = new List<EducationCostOptionalSearchStudentDataVM>().ToPagedList(this.CurrentPage, this.PageSize);
        }

        [Display(Name = "Nama Siswa")]
        public String Name { get; set; }
        [Display(Name = "NIS")]
        public String IdentificationNumber { get; set; }
        [Display(Name = "NISN")]
        public String NationalIdentificationNumber { get; set; }

        [Display(Name = "Status Registrasi")]
        public EducationCostOptionalStatusEnum? EducationCostOptionalStatus { get; set; }
        public int EducationCostId { get; set; }
        /// <summary>
        /// Runs a new lookup on every read, and ClassGroups reaches the cost's class level through
        /// it.
        /// </summary>
        public virtual EducationCost EducationCost
        {
            get
            {
                return db.EducationCosts.Where(e => e.EducationCostId == EducationCostId).FirstOrDefault();
            }
        }


        [Display(Name = "Kelas")]
        public int? ClassGroupId { get; set; }

        public IPagedList<EducationCostOptionalSearchStudentDataVM> Results { get; set; }

        /// <summary>
        /// Offers only class groups at the cost's class level, which is the same level
        /// LoadSearchStudentForm searches. A chosen group then always lies inside that search.
        /// </summary>
        public List<SelectListItem> ClassGroups()
        {
            var items = new List<SelectListItem>();

            foreach (var classGroup in db.ClassGroups.Where(cg => cg.ClassLevel.ClassLevelId == EducationCost.ClassLevel.ClassLevelId).ToList())
                {
                items.Add(new SelectListItem() { Text = classGroup.ClassGroupName, Value = classGroup.ClassGroupId.ToString() });

            }

            return items;
        }

    }
}
