/*
 * Describes moving a student from one class to another within an education year, with the months
 * spent in the old class and in the new class given as MonthYear ids. The lookup properties query
 * the student, year, level and months by id through the form's own context each time they are
 * read. ClassGroups and MonthYears build dropdown lists from the chosen level and year. Validate
 * compares the raw month ids, so it relies on ids running one after another within a year and on
 * the last month's id equalling the year's month count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;

namespace ClassLibrary.Service.ClassGroupStudentModule.Models
{
	public class ChangeClassFormVM : IValidatableObject
	{
		/// <summary>
		/// Each lookup property queries again on every read, so reading a property twice hits the
		/// database twice.
		/// </summary>
		private DatabaseContext db = new DatabaseContext();

		[Required]
		[Display(Name = "Enrollment")]
		public int EnrollmentId { get; set; }

		[Required]
		[Display(Name = "Siswa")]
		public int StudentId { get; set; }
		public virtual Student Student
		{
			get
			{
				return db.Students.Where(s => s.StudentId == StudentId).FirstOrDefault();
			}
		}

		[Required]
		[Display(Name = "Tahun Ajaran")]
		public int EducationYearId { get; set; }
		public virtual EducationYear EducationYear
		{
			get
			{
				return db.EducationYears.Where(ey => ey.EducationYearId == EducationYearId).FirstOrDefault();
			}
		}

		[Required]
		[Display(Name = "Tingkat Kelas")]
		public int ClassLevelId { get; set; }
		public virtual ClassLevel ClassLevel
		{
			get
			{
				return db.ClassLevels.Where(cl => cl.ClassLevelId == ClassLevelId).FirstOrDefault();
			}
		}

		[Required]
		[Display(Name = "Kelas Dari")]
		public int FromClassGroupId { get; set; }

		[Required]
		[Display(Name = "Bulan Efektif Dari")]
		public int FromClassGroupMonthYearIdFromId { get; set; }
		public virtual MonthYear FromClassGroupMonthYearIdFrom
		{
			get
			{
				// Reads EducationYear, which queries by EducationYearId, so EducationYearId must
				// be set first. The month is searched only among that year's months.
				return EducationYear.MonthYears.Where(m => m.MonthYearId == FromClassGroupMonthYearIdFromId).FirstOrDefault();
			}
		}

		[Required]
		[Display(Name = "Bulan Efektif Sampai")]
		public int FromClassGroupMonthYearIdToId { get; set; }
		public virtual MonthYear FromClassGroupMonthYearIdTo
		{
			get
			{
				return EducationYear.MonthYears.Where(m => m.MonthYearId == FromClassGroupMonthYearIdToId).FirstOrDefault();
			}
		}

		[Required]
		[Display(Name = "Pindah Ke")]
		public int ToClassGroupId { get; set; }

		[Required]
		[Display(Name = "Bulan Efektif Dari")]
		public int ToClassGroupMonthYearIdFromId { get; set; }
		public virtual MonthYear ToClassGroupMonthYearIdFrom
		{
			get
			{
				return EducationYear.MonthYears.Where(m => m.MonthYearId == ToClassGroupMonthYearIdFromId).FirstOrDefault();
			}
		}

		[Required]
		[Display(Name = "Bulan Efektif Sampai")]
		public int ToClassGroupMonthYearIdToId { get; set; }
		public virtual MonthYear ToClassGroupMonthYearIdTo
		{
			get
			{
				return EducationYear.MonthYears.Where(m => m.MonthYearId == ToClassGroupMonthYearIdToId).FirstOrDefault();
			}
		}

		public List<SelectListItem> ClassGroups()
		{
			var selectListItems = new List<SelectListItem>();

			// Only classes of the chosen level in the chosen education year are offered, sorted by name.
			var classGroups = db.ClassGroups.Where(cg => cg.ClassLevel.ClassLevelId == ClassLevelId && cg.EducationYear.EducationYearId == EducationYearId).OrderBy(cg => cg.ClassGroupName).ToList();

			foreach (var e in classGroups)
			{

				selectListItems.Add(new SelectListItem
				{
					Text = e.ClassGroupName,
					Value = e.ClassGroupId.ToString()
				});
			}

			return selectListItems;
		}

		public List<SelectListItem> MonthYears()
		{
			var selectListItems = new List<SelectListItem>();

			// The months are listed in whatever order the year's collection holds them.
			var monthYears = EducationYear.MonthYears;

			foreach (var e in monthYears)
			{

				selectListItems.Add(new SelectListItem
				{
					Text = e.MonthYearName,
					Value = e.MonthYearId.ToString()
				});
			}

			return selectListItems;
		}

		/// <summary>
		/// Every failing check is yielded and tied to its field, so several errors can show at
		/// once.
		/// </summary>
		public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			// The new class must start the month after the old one ends: if the old period ends at
			// id 5, the new one must start at id 6.
			if (ToClassGroupMonthYearIdFromId != FromClassGroupMonthYearIdToId + 1)
			{
				yield return new ValidationResult("Bulan harus bulan selanjutnya dari bulan efektif kelas sebelumnya.", new[] { "ToClassGroupMonthYearIdFromId" });
			}

			if (ToClassGroupMonthYearIdToId < ToClassGroupMonthYearIdFromId)
			{
				yield return new ValidationResult("Bulan harus sama atau lebih besar dari bulan efektif dari.", new[] { "ToClassGroupMonthYearIdToId" });
			}

			// The new period must run to the end of the year: in a year of 12 months, the end id
			// must be 12.
			if (ToClassGroupMonthYearIdToId != EducationYear.MonthYears.Count)
			{
				yield return new ValidationResult("Bulan harus sama dengan bulan terakhir pada tahun ajaran ini.", new[] { "ToClassGroupMonthYearIdToId" });
			}

			if (FromClassGroupId == ToClassGroupId)
			{
				yield return new ValidationResult("Kelas tidak boleh sama dengan kelas sebelumnya", new[] { "ToClassGroupId" });
			}
		}
	}
}
