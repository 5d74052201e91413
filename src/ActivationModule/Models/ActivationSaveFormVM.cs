/*
 * Form model posted to SaveActivation. The 12-character serial number, the license and the level
 * are stored. The stored device id is taken from the machine, not from DeviceId.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.ActivationModule.Models
{
    public class ActivationSaveFormVM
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
        [Required]
        [Display(Name = "Lisensi")]
        public string License { get; set; }
        [Required]
        [Display(Name = "Level Lisensi")]
        public LicenseLevelEnum LicenseLevel { get; set; }
    }
}
