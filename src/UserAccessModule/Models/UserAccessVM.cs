/*
 * Create form model for a new user, along with its module and school row types. The constructor
 * seeds one unselected row for each ModuleEnum value, so the form can show one checkbox per
 * module. CreateNewUserAccess later reads the posted rows. Validate checks that the two passwords
 * match and that no stored user already has the email, querying through the model's own
 * DatabaseContext.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;

namespace ClassLibrary.Service.UserAccessModule.Models
{
    #region Create
    public class UserAccessCreateVM : IValidatableObject
    {
        /// <summary>
        /// Opened per instance so that Validate can query users during model validation.
        /// </summary>
        private DatabaseContext db = new DatabaseContext();

        public UserAccessCreateVM()
        {
            this.UserAccessCreateDetailApplicationModuleVMs = new List<UserAccessCreateDetailApplicationModuleVM>();
            foreach (var item in this.GetAllModule())
            {
                // GetAllModule returns an untyped Array, so each value is cast back to ModuleEnum.
                this.UserAccessCreateDetailApplicationModuleVMs.Add(new UserAccessCreateDetailApplicationModuleVM { Module = (ModuleEnum)item, IsSelected = false });
            }
        }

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
        /// Unlike the edit form, both password fields are required here, so the create form rejects
        /// an empty password.
        /// </summary>
        [Required]
        [Display(Name = "Kata Sandi")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        [Required]
        [Display(Name = "Konfirmasi Kata Sandi")]
        [DataType(DataType.Password)]
        public string PasswordConfirmation { get; set; }

        [Display(Name = "Berikan Akses ke Modul")]
        public List<UserAccessCreateDetailApplicationModuleVM> UserAccessCreateDetailApplicationModuleVMs { get; set; }

        #region Validators
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (this.Password != this.PasswordConfirmation)
            {
                // The mismatch is reported against both password fields, so each field shows the
                // message.
                yield return new ValidationResult("Tidak sama.", new[] { nameof(PasswordConfirmation), nameof(Password) });
            }

            // The query compares emails for exact equality, and any existing row, active or not,
            // blocks reuse of the address.
            if (this.db.Users.Where(u => u.Email == this.Email).FirstOrDefault() != null)
            {
                yield return new ValidationResult("Email sudah ada", new[] { nameof(Email) });
            }

        }
        #endregion

        #region Reuseable Codes for Initialisation
        private Array GetAllModule()
        {
            return Enum.GetValues(typeof(ModuleEnum));
        }
        #endregion
    }



    /// <summary>
    /// One checkbox row per module. When the user is created, only Module and IsSelected are read
    /// from it.
    /// </summary>
    public class UserAccessCreateDetailApplicationModuleVM
    {
        [Required]
        [Display(Name = "Menu")]
        public ModuleEnum Module { get; set; }

        /// <summary>
        /// The setter is empty, so posted values are dropped and the label always comes from
        /// Module.
        /// </summary>
        public string ModuleDisplayName
        {
            get
            {
                return EnumHelper<ModuleEnum>.GetDisplayValue(this.Module);
            }
            set
            {
            }
        }

        [Required]
        [Display(Name = "Menu")]
        public bool IsSelected { get; set; }
    }

    public class UserAccessCreateDetailSchoolVM
    {
        [Required]
        [Display(Name = "Sekolah Id")]
        public int SchoolId { get; set; }

        [Required]
        [Display(Name = "Nama Sekolah")]
        public string Name { get; set; }

        [Required]
        [Display(Name = "Menu")]
        public bool IsSelected { get; set; }
    }
    #endregion Create


}
