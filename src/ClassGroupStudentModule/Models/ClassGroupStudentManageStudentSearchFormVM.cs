/*
 * Carries the name and number filters, plus the paged results, for a student search tied to one
 * class. It looks up that class and its enrollments through its own context each time those
 * properties are read.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;

namespace ClassLibrary.Service.ClassGroupStudentModule.Models
{
	/// <summary>
	/// Student search for managing one class, identified by ClassGroupId; the search itself
	/// runs over all students, so that students can be found to add.
	/// </summary>
	public class ClassGroupStudentManageStudentSearchFormVM : SearchFormVM
	{
		private DatabaseContext db = new DatabaseContext();

		[Display(Name = "Nama Siswa")]
		public string Name { get; set; }

		[Display(Name = "NIS")]
		public string IdentificationNumber { get; set; }

		[Display(Name = "NISN")]
		public string NationalIdentificationNumber { get; set; }

		public int ClassGroupId { get; set; }
		public virtual string ClassGroupName
		{
			get
			{
				var classGroup = db.ClassGroups.Where(cg => cg.ClassGroupId == this.ClassGroupId).FirstOrDefault();

				// Joins three names with " | ": year "Y1", level "L7" and group "A" give "Y1 | L7
				// | A".
				return (classGroup.EducationYear.EducationYearName + " | " + classGroup.ClassLevel.Name + " | " + classGroup.ClassGroupName);
			}
		}

		public virtual ClassGroup ClassGroup
		{
			get
			{
				return db.ClassGroups.Where(cg => cg.ClassGroupId == this.ClassGroupId).FirstOrDefault();
			}
		}

		//Relations
		public virtual List<Enrollment> Enrolments
		{
			get
			{
				// Returns every enrollment in this class and queries again on each read.
				return db.Enrollments.Where(e => e.ClassGroup.ClassGroupId == this.ClassGroupId).ToList();
			}
		}

		public IPagedList<ClassGroupStudentManageStudentSearchDataVM> Results { get; set; }
	}
}
