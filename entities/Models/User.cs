using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// A person who signs in to the application; the modules decide what they may open.
    /// </summary>
    public class User
    {
        public User()
        {
            ApplicationModules = new List<ApplicationModule>();
            Payments = new List<Payment>();
        }

        public int UserId { get; set; }

        [Display(Name = "Email")]
        public string Email { get; set; }

        /// <summary>
        /// The hash of the password (Security.GetHashString), never the password itself.
        /// </summary>
        [Display(Name = "Kata Sandi")]
        public string Password { get; set; }

        [Display(Name = "Nama")]
        public string Name { get; set; }

        [Display(Name = "Jabatan")]
        public string Tittle { get; set; }

        [Display(Name = "Unit / Divisi / Departemen")]
        public string UnitDivisionDepartment { get; set; }

        [Display(Name = "Nomor HP")]
        public string MobileNumber { get; set; }

        [Display(Name = "Nomor WhatsApp")]
        public string WhatsAppNumber { get; set; }

        [Display(Name = "Nomor Ekstensi Telepon")]
        public string TelephoneExtentionNumber { get; set; }

        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        /// <summary>
        /// The modules the user may open (many-to-many).
        /// </summary>
        public virtual ICollection<ApplicationModule> ApplicationModules { get; set; }

        /// <summary>
        /// The payments this user received as payment officer.
        /// </summary>
        public virtual ICollection<Payment> Payments { get; set; }
    }
}
