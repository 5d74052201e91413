/*
 * Pairs one student with a list of enrollments.
 */
using System.Collections.Generic;
using System.Web;
using ClassLibrary.Entities.Models;

namespace ClassLibrary.Service.ClassGroupStudentModule.Models
{
	public class EnrollmentStudentVM
	{
		public Student Student { get; set; }
		public List<Enrollment> Enrollments { get; set; }
	}
}
