/*
 * Backs the create form for an education cost. It holds the posted inputs, turns the typed amount
 * into a decimal, and builds the year and class-level dropdowns from its own DatabaseContext. The
 * class-level list depends on EducationYearId, so the year must be bound before ClassLevels or
 * Validate is called. Validate uses that same list to reject a year that has no classes.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace ClassLibrary.Service.EducationCostModule.Models
{
    public class EducationCostCreateFormVM : IValidatableObject
    {
        /// <summary>
        /// Each form model opens its own context, which is separate from the one the service uses.
        /// </summary>
        readonly DatabaseContext db = new DatabaseContext();

        [Required]
        [Display(Name = "Tahun Ajaran")]
        public int EducationYearId { get; set; }
        [Required]
        [Display(Name = "Jenis Biaya")]
        public CostTypeEnum CostType { get; set; }
        [Required]
        [Display(Name = "Nama Biaya")]
        public string CostName { get; set; }
        /// <summary>
        /// This is the raw text the form posts; Cost is derived from it.
        /// </summary>
        [Required]
        [Display(Name = "Biaya")]
        public string CostStr { get; set; }
        /// <summary>
        /// Dots are stripped before parsing, so "1.500.000" becomes 1500000. An empty string, or
        /// text that is still not a number, gives zero; Validate reports the latter.
        /// </summary>
        public virtual decimal Cost
        {
            get
            {
                if (string.IsNullOrEmpty(this.CostStr))
                {
                    return decimal.Zero;
                }
                else
                {
                    decimal cost;
                    return decimal.TryParse(this.CostStr.Replace(".", ""), out cost) ? cost : decimal.Zero;
                }
            }
        }
        [Display(Name = "Tingkat Kelas")]
        public int ClassLevelId { get; set; }
        [Required]
        [Display(Name = "Tanggal Jatuh Tempo")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}")]
        public DateTime DueDate { get; set; }

        public List<SelectListItem> ClassLevels()
        {
            var classLevelItems = new List<SelectListItem>();
            // The always-true join pairs each class level with every year. The where clause then
            // keeps only the chosen year and only levels that have at least one class group in it,
            // so each level appears at most once. For example, a year whose groups are all in
            // levels VII and X gives exactly those two items.
            var classLevels = from a in db.ClassLevels
                              join b in db.EducationYears on true equals true
                              where b.EducationYearId == EducationYearId &&
                                (from cg in b.ClassGroups where cg.ClassLevel.ClassLevelId == a.ClassLevelId select cg).Any() == true
                              select a;
            foreach (var classLevel in classLevels.OrderBy(cl => cl.Name).ToList())
            {
                // Value is the id as text, which binds back to ClassLevelId when the form posts.
                classLevelItems.Add(new SelectListItem { Text = classLevel.Name, Value = classLevel.ClassLevelId.ToString() });
            }
            return classLevelItems;
        }

        public List<SelectListItem> EducationYears()
        {
            var educationYearItems = new List<SelectListItem>();

            // Lists every year, in no set order, with no filter on whether it is active.
            foreach (var educationYear in db.EducationYears.ToList())
            {
                educationYearItems.Add(new SelectListItem { Text = educationYear.EducationYearName, Value = educationYear.EducationYearId.ToString() });
            }
            return educationYearItems;
        }
        /// <summary>
        /// Reports a cost that is not a number; the class-level checks run only once a year is
        /// chosen. If the year has no class levels, the error goes on
        /// EducationYearId; otherwise a missing ClassLevelId (0) is required, since that property
        /// carries no Required attribute.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            decimal cost;
            // Uses the same dot-stripping parse as Cost, so Cost reads zero only when this error
            // is reported or when CostStr is empty.
            if (!string.IsNullOrEmpty(this.CostStr) && !decimal.TryParse(this.CostStr.Replace(".", ""), out cost))
            {
                yield return new ValidationResult("Biaya harus berupa angka", new[] { "CostStr" });
            }

            if (this.EducationYearId > 0)
            {
                // Runs the class-level query again against the database, with the year currently
                // bound.
                if (this.ClassLevels().Count() <= 0)
                {
                    yield return new ValidationResult("Tidak ada data kelas pada tahun ajaran yang dipilih", new[] { "EducationYearId" });
                }
                else if (this.ClassLevelId == 0 && this.EducationYearId != 0)
                {
                    yield return new ValidationResult("Harus diisi.", new[] { "ClassLevelId" });
                }
            }
        }
    }
}
