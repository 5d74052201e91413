/*
 * Search form for the student list with three optional text filters, paging values from the
 * SearchFormVM base, and a page of StudentSearchDataVM results.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using PagedList;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.StudentModule.Models
{
    public class StudentSearchFormVM : ClassLibrary.Service.Models.SearchFormVM
    {
        [Display(Name = "Nama Siswa")]
        public string Name { get; set; }

        [Display(Name = "NIS")]
        public string IdentificationNumber { get; set; }

        [Display(Name = "NISN")]
        public string NationalIdentificationNumber { get; set; }
        
        /// <summary>
        /// Holds one page of matches after a search has run. It stays null until a search fills it
        /// in.
        /// </summary>
        public IPagedList<StudentSearchDataVM> Results { get; set; }
    }
}
