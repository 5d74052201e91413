using System;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A licence saved on activation; the newest row is the licence in force.
    /// </summary>
    public class ApplicationLicense
    {
        public int ApplicationLicenseId { get; set; }

        [Display(Name = "ID Perangkat")]
        public string DeviceId { get; set; }

        [Display(Name = "Lisensi")]
        public string License { get; set; }

        [Display(Name = "Nomor Serial")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// The licence level as a number (0 = trial).
        /// </summary>
        [Display(Name = "Level Lisensi")]
        public int LicenseLevel { get; set; }

        [Display(Name = "Tanggal Aktivasi")]
        public DateTime ActivationDate { get; set; }
    }
}
