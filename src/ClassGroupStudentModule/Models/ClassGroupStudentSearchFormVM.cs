/*
 * Carries the class-group search filters, the paged results and the two dropdown sources for year
 * and level. Each dropdown is read from the form's own database context whenever it is called.
 */
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Helper;
using ClassLibrary.Service.Models;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PagedList;
using ClassLibrary.Entities.DataAccessLayer;

namespace ClassLibrary.Service.ClassGroupStudentModule.Models
{
	public class ClassGroupStudentSearchFormVM : SearchFormVM
	{
		private DatabaseContext db = new DatabaseContext();

		[Display(Name = "Nama Rombongan Belajar (Kelas)")]
		public string ClassGroupName { get; set; }

		[Display(Name = "Tahun Ajaran")]
		public int? EducationYearId { get; set; }

		[Display(Name = "Tingkat Kelas")]
		public int? ClassLevelId { get; set; }

		public IPagedList<ClassGroupStudentSearchDataVM> Results { get; set; }

		public List<SelectListItem> EducationYears()
		{
			var selectListItems = new List<SelectListItem>();

			// ToList loads every year first, so the sort by name runs in memory rather than in the
			// query.
			var educationYears = db.EducationYears.ToList().OrderBy(ey => ey.EducationYearName);

			foreach (var e in educationYears)
			{
				selectListItems.Add(new SelectListItem
				{
					Text = e.EducationYearName,
					Value = e.EducationYearId.ToString()
				});
			}

			return selectListItems;
		}

		public List<SelectListItem> ClassLevels()
		{
			var selectListItems = new List<SelectListItem>();

			// Groups levels by their educational level id, then by their order within that level.
			var classLevels = db.ClassLevels.OrderBy(cl => cl.EducationalLevel.EducationalLevelId).ThenBy(cl => cl.ClassLevelOrder).ToList();

			foreach (var g in classLevels)
			{

				selectListItems.Add(new SelectListItem
				{
					Text = g.Name,
					Value = g.ClassLevelId.ToString()
				});
			}

			return selectListItems;
		}		
	}
}
