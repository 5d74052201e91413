/*
 * One row of the class-group list, holding the group's year, level and student count.
 */
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace ClassLibrary.Service.ClassGroupStudentModule.Models
{
	public class ClassGroupStudentSearchDataVM
	{
		/// <summary>
		/// Starts with empty EducationYear and ClassLevel objects, so both properties are non-null
		/// even when a row is built without them.
		/// </summary>
		public ClassGroupStudentSearchDataVM()
		{
			this.EducationYear = new EducationYear();
			this.ClassLevel = new ClassLevel();
		}

		[Display(Name = "Id Rombongan Belajar (Kelas)")]
		public int ClassGroupId { get; set; }

		[Display(Name = "Nama Rombongan Belajar (Kelas)")]
		public string ClassGroupName { get; set; }

		[Display(Name = "Tahun Ajaran")]
		public EducationYear EducationYear { get; set; }

		[Display(Name = "Tingkat Kelas")]
		public ClassLevel ClassLevel { get; set; }

		[Display(Name = "Jumlah Siswa")]
		public int StudentCount { get; set; }
	}
}
