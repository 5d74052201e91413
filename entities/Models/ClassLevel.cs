using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A class level (grade) of an educational level, e.g. "Kelas 1".
    /// </summary>
    public class ClassLevel
    {
        public ClassLevel()
        {
            ClassGroups = new List<ClassGroup>();
        }

        public int ClassLevelId { get; set; }

        [Display(Name = "Nama")]
        public string Name { get; set; }

        [Display(Name = "Keterangan")]
        public string Detail { get; set; }

        /// <summary>
        /// Position of the level within its educational level (1 = first year).
        /// </summary>
        [Display(Name = "Urutan")]
        public int ClassLevelOrder { get; set; }

        /// <summary>
        /// The educational level it belongs to (required; deleted with it).
        /// </summary>
        [Display(Name = "Jenjang Pendidikan")]
        public virtual EducationalLevel EducationalLevel { get; set; }

        public virtual ICollection<ClassGroup> ClassGroups { get; set; }
    }
}
