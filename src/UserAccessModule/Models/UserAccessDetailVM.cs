/*
 * Holds a user's profile and module grants for display, and decides whether that user may be
 * deleted. The constructor seeds one unselected row for each ModuleEnum value; callers such as
 * LoadDetailForm replace these rows with the real grants. IsDeletable queries the database through
 * the model's own context using UserId, so UserId must be set before it is called.
 */
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;

namespace ClassLibrary.Service.UserAccessModule.Models
{
    public class UserAccessDetailVM
    {
        /// <summary>
        /// Each instance opens its own context, and IsDeletable queries through it rather than
        /// through a caller's context.
        /// </summary>
        private DatabaseContext db = new DatabaseContext();
        public UserAccessDetailVM()
        {
            UserAccessDetailDetailApplicationModuleVMs = new List<UserAccessDetailDetailApplicationModuleVM>();
            // Enum.GetValues returns the values in ascending order of their underlying numbers, so
            // the rows follow that order.
            foreach (ModuleEnum item in GetAllModule())
            {
                UserAccessDetailDetailApplicationModuleVMs.Add(new UserAccessDetailDetailApplicationModuleVM
                {
                    Module = item,
                    IsSelected = false
                });
            }
        }

        [Required]
        public int UserId { get; set; }

        [Required]
        [Display(Name = "Email")]
        [DataType(DataType.EmailAddress)]
        public string Email { get; set; }

        [Required]
        [Display(Name = "Nama")]
        public string Name { get; set; }

        [Required]
        [Display(Name = "Jabatan")]
        public string Tittle { get; set; }

        [Required]
        [Display(Name = "Unit / Divisi / Bagian")]
        public string UnitDivisionDepartment { get; set; }

        [Required]
        [Display(Name = "Nomor Hp")]
        public string MobileNumber { get; set; }

        [Required]
        [Display(Name = "Nomor Whats App")]
        public string WhatsAppNumber { get; set; }

        [Display(Name = "Nomor Tlp / Extension")]
        public string TelephoneExtentionNumber { get; set; }

        [Required]
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        [Display(Name = "Berikan Akses ke Modul")]

        public List<UserAccessDetailDetailApplicationModuleVM> UserAccessDetailDetailApplicationModuleVMs { get; set; }

        public string GetEnumSubmitDisplayName(Submit submit)
        {
            return EnumHelper<Submit>.GetDisplayValue(submit);
        }

        private Array GetAllModule()
        {
            return Enum.GetValues(typeof(ModuleEnum));
        }

        /// <summary>
        /// Returns false when the user has any payment, or is named as cancellation officer or
        /// payment officer on any payment cancellation; otherwise returns true. A user with this
        /// UserId is expected to exist.
        /// </summary>
        public bool IsDeletable()
        {
            var user = db.Users.Where(u => u.UserId == UserId).FirstOrDefault();
            var isCancellationOfficer = db.PaymentCancellations.Where(p => p.PaymentCancellationOfficer.UserId == UserId).Any();
            var isPaymentOfficerOfCancellation = db.PaymentCancellations.Where(p => p.PaymentOfficer.UserId == UserId).Any();

            if (user.Payments.Any() || isCancellationOfficer || isPaymentOfficerOfCancellation)
            {
                return false;
            }
            return true;
        }

    }
}
