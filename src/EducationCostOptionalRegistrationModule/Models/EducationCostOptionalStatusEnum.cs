/*
 * Optional education cost registration status, Registered or NotRegistered, with Indonesian
 * display labels.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationCostOptionalRegistrationModule.Models
{
    public enum EducationCostOptionalStatusEnum
    {
        [Display(Name = "Teregistrasi")]
        Registered,
        [Display(Name = "Belum Teregistrasi")]
        NotRegistered,
    }
}
