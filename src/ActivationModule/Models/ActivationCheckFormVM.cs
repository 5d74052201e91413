/*
 * Form model holding a device id and a serial number, each required and exactly 12 characters
 * long. LoadActivationForm fills in only DeviceId.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.ActivationModule.Models
{
    public class ActivationCheckFormVM
    {
        [Required]
        [Display(Name = "ID Perangkat")]
        [MaxLength(12, ErrorMessage = "Harus 12 digit.")]
        [MinLength(12, ErrorMessage = "Harus 12 digit.")]
        public string DeviceId { get; set; }

        [Required]
        [Display(Name = "Nomor Serial")]
        [MaxLength(12, ErrorMessage = "Harus 12 digit.")]
        [MinLength(12, ErrorMessage = "Harus 12 digit.")]
        public string SerialNumber { get; set; }
    }
}
