/*
 * Edit form model for an existing user, with an optional password change and one grant row per
 * module. The constructor creates one unselected row for each ModuleEnum value, and LoadEditForm
 * then fills in the ids and selections. Validate, from IValidatableObject, checks that the two
 * password fields match and that the email is unique. It queries the database through the model's
 * own DatabaseContext.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ClassLibrary.Service.UserAccessModule.Models
{
    public class UserAccessEditVM : IValidatableObject
    {
        private DatabaseContext db = new DatabaseContext();
        public UserAccessEditVM()
        {
            UserAccessEditDetailApplicationModuleVMs = new List<UserAccessEditDetailApplicationModuleVM>();
            foreach (ModuleEnum item in GetAllModule())
            {
                UserAccessEditDetailApplicationModuleVMs.Add(new UserAccessEditDetailApplicationModuleVM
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

        /// <summary>
        /// If this is left blank, EditUserAccess keeps the stored hash. If both password fields are
        /// blank, the match check in Validate passes.
        /// </summary>
        [Display(Name = "Kata Sandi (Kosongkan jika tidak diubah)")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        [Display(Name = "Konfirmasi Kata Sandi (Kosongkan jika tidak diubah)")]
        [DataType(DataType.Password)]
        public string PasswordConfirmation { get; set; }

        [Required]
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }

        [Display(Name = "Berikan Akses ke Modul")]
        public List<UserAccessEditDetailApplicationModuleVM> UserAccessEditDetailApplicationModuleVMs { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {

            // This is a plain string comparison, so two nulls count as equal and leaving both
            // password fields empty is accepted.
            if (Password != PasswordConfirmation)
            {
                yield return new ValidationResult("Tidak sama.", new[] { "PasswordConfirmation", "Email" });
            }

            // Uniqueness is checked only when the email differs, ignoring case, from the one
            // stored for UserId. Keeping the same address skips the lookup, so the user never
            // collides with their own record.
            if (db.Users.Where(u => u.UserId == UserId).FirstOrDefault().Email.ToLower() != Email.ToLower())
            {
                if (db.Users.Where(u => u.Email == Email).FirstOrDefault() != null)
                {
                    yield return new ValidationResult("Email sudah ada", new[] { "Email" });
                }
            }
        }

        /// <summary>
        /// Lists every declared ModuleEnum value, which the constructor uses to seed one row per
        /// module.
        /// </summary>
        private Array GetAllModule()
        {
            return Enum.GetValues(typeof(ModuleEnum));
        }
    }
}
