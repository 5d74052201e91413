/*
 * View model for the form that creates several class groups under one class level. It carries the
 * level id, the number of groups to create and one name row per group. ClassLevelName is not
 * stored: each read runs a query through the model's own DatabaseContext.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using ClassLibrary.Entities.Helper;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearCreateFromClassLevelCountVM
    {
        private DatabaseContext db = new DatabaseContext();

        public EducationYearCreateFromClassLevelCountVM()
        {
            // Starts as an empty list so callers can add rows without a null check. Nothing here
            // ties its length to ClassLevelCount.
            EducationYearCreateFromClassLevelDetailVMs = new List<EducationYearCreateFromClassLevelDetailVM>();
        }

        [Required]
        [Display(Name = "Tingkat Kelas")]
        public int ClassLevelId { get; set; }
        public virtual string ClassLevelName
        {
            get
            {
                // Queries the database on every read; null when no class level has this id.
                return db.ClassLevels.Where(cl => cl.ClassLevelId == ClassLevelId).Select(cl => cl.Name).FirstOrDefault();
            }
        }

        /// <summary>
        /// Because this is a nullable int marked Required, a missing value fails validation instead
        /// of silently becoming 0.
        /// </summary>
        [Required]
        [Display(Name = "Jumlah Kelas")]
        public int? ClassLevelCount { get; set; }

        [Display(Name = "Nama Rombongan Belajar / Kelas")]
        public List<EducationYearCreateFromClassLevelDetailVM> EducationYearCreateFromClassLevelDetailVMs { get; set; }
    }

    
}
