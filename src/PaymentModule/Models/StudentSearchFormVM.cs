/*
 * Search criteria for finding students by name and by the two identification numbers, plus a page
 * of matching rows.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.PaymentModule.Models
{
    public class StudentSearchFormVM : SearchFormVM
    {
        [Display(Name = "Nama Siswa")]
        public string Name { get; set; }
        [Display(Name = "NIS")]
        public string IdentificationNumber { get; set; }
        [Display(Name = "NISN")]
        public string NationalIdentificationNumber { get; set; }
        /// <summary>
        /// Holds one page of matches as StudentSearchDataVM rows.
        /// </summary>
        public IPagedList<StudentSearchDataVM> Results { get; set; }
    }
}
