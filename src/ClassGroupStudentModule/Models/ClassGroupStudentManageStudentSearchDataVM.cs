/*
 * One row of the student search that is shown when managing a class, with display labels for each
 * column and the gender kept as a GenderEnum value.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using ClassLibrary.Entities.Models;

namespace ClassLibrary.Service.ClassGroupStudentModule.Models
{
	public class ClassGroupStudentManageStudentSearchDataVM
	{
		[Display(Name = "Id Siswa")]
		public int StudentId { get; set; }

		[Display(Name = "Nama Siswa")]
		public string Name { get; set; }

		[Display(Name = "NIS")]
		public string IdentificationNumber { get; set; }

		[Display(Name = "NISN")]
		public string NationalIdentificationNumber { get; set; }

		[Display(Name = "Jenis Kelamin")]
		public GenderEnum Gender { get; set; }

		[Display(Name = "Nama Ibu Kandung")]
		public string BiologicalMotherName { get; set; }
	}
}
