/*
 * Login form model. Its validation looks up the user by email and hashed password, and on success
 * keeps the entity in User for ApplicationAccessService.Login.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ClassLibrary.Service.ApplicationAccessModule.Models
{
    public class LoginFormVM : IValidatableObject
    {
        private DatabaseContext db = new DatabaseContext();

        [Required]
        [Display(Name = "Email")]
        [EmailAddress]
        public string Email { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Kata Sandi")]
        public string Password { get; set; }

        public string ReturnUrl { get; set; }

        public virtual Entities.Models.User User { get; set; }

        /// <summary>
        /// Password is hashed with Security.GetHashString and compared together with Email. No
        /// match puts an error on Password, and an inactive account puts one on Email. Because this
        /// is an iterator, User is set only once the results are enumerated.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            var password = Security.GetHashString(Password);
            var user = db.Users.Where(u => u.Password == password && u.Email == Email).FirstOrDefault();
            if (user == null)
            {
                yield return new ValidationResult("Email atau Kata Sandi tidak cocok", new string[] { "Password" });
            }
            else if (user.IsActive == false)
            {
                yield return new ValidationResult("Akun sudah di-nonaktifkan", new string[] { "Email" });
            }
            else
            {
                User = user;
            }
        }
    }
}
