/*
 * Search form for one student's bills and payments in an education year. The user picks a year and
 * a NIS, and validation checks that the student exists. The form then carries the year name, total
 * amounts, per-item rows, enrollments and a paged Results list.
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

namespace ClassLibrary.Service.BillAndPaymentInformationModule.Models
{
    public class BillAndPaymentInformationSearchFormVM : SearchFormVM, IValidatableObject
    {
        private DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Sets up empty collections so a view can render the form before any search. Results is an
        /// empty paged list with page 1 and size 1.
        /// </summary>
        public BillAndPaymentInformationSearchFormVM()
        {
            Results = (new List<BillAndPaymentInformationSearchDataVM>()).AsQueryable().ToPagedList(1, 1);
            BillAndPaymentInformationSearchDataVMs = new List<BillAndPaymentInformationSearchDataVM>();
            Enrollments = new List<Enrollment>();
        }

        [Required]
        [Display(Name = "Tahun Ajaran")]
        public int? EducationYearId { get; set; }

        [Required]
        [Display(Name = "NIS")]
        public string IdentificationNumber { get; set; }
        /// <summary>
        /// Matches NIS case-insensitively by lowercasing both sides. It queries again on every read
        /// and returns null when no student matches.
        /// </summary>
        public virtual Student Student
        {
            get
            {
                return db.Students
                    .Where(s => s.IdentificationNumber.ToLower() == IdentificationNumber.ToLower())
                    .FirstOrDefault();
            }
        }

        public IPagedList<BillAndPaymentInformationSearchDataVM> Results { get; set; }

        /// <summary>
        /// Builds drop-down options from every education year. The text is the year name and the
        /// value is the id as a string, which binds back to EducationYearId.
        /// </summary>
        public List<SelectListItem> EducationYears()
        {
            List<SelectListItem> selectListItems = new List<SelectListItem>();
            List<EducationYear> educationYears = db.EducationYears.ToList();
            foreach (EducationYear educationYear in educationYears)
            {
                selectListItems.Add(new SelectListItem { Text = educationYear.EducationYearName, Value = educationYear.EducationYearId.ToString() });
            }
            return selectListItems;
        }

        /// <summary>
        /// Checks only that the student exists, and only when a NIS is given. An empty NIS is left
        /// to the Required attribute. The match is the same case-insensitive one that Student uses.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (!string.IsNullOrEmpty(IdentificationNumber))
            {
                var student = db.Students.Where(s => s.IdentificationNumber.ToLower() == IdentificationNumber.ToLower()).FirstOrDefault();
                if (student == null)
                {
                    yield return new ValidationResult("Tidak ditemukan siswa dengan NIS ini", new string[] { "IdentificationNumber" });
                }
            }
        }

        public virtual string EducationYearName { get; set; }

        [DataType(DataType.Currency)]
        public virtual decimal CostAmmount { get; set; }

        [DataType(DataType.Currency)]
        public virtual decimal BillAmmount { get; set; }

        [DataType(DataType.Currency)]
        public virtual decimal OverdueBillAmmount { get; set; }

        /// <summary>
        /// Adds the current bill to the overdue bill; for example, 300000 + 150000 gives 450000.
        /// </summary>
        [DataType(DataType.Currency)]
        public virtual decimal TotalBillAmmount { get { return BillAmmount + OverdueBillAmmount; } }

        [DataType(DataType.Currency)]
        public virtual decimal PaymentAmmount { get; set; }

        public virtual List<BillAndPaymentInformationSearchDataVM> BillAndPaymentInformationSearchDataVMs { get; set; }

        public virtual List<Enrollment> Enrollments { get; set; }
    }
}
