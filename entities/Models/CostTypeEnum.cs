using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// Whom an education cost is billed to.
    /// </summary>
    public enum CostTypeEnum
    {
        /// <summary>Billed to every student of the class level.</summary>
        [Display(Name = "Biaya Wajib")]
        PerClassLevel,

        /// <summary>Billed only to the students registered for it (its choosers).</summary>
        [Display(Name = "Biaya Pilihan")]
        OptionalCost
    }
}
