/*
 * One row of the bulk-create form, holding a single required class group name. The class-level
 * count view model keeps a list of these rows.
 */
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearCreateFromClassLevelDetailVM
    {
        [Required]
        public string ClassGroupName { get; set; }

        public EducationYearCreateFromClassLevelDetailVM()
        {

        }
    }
}
