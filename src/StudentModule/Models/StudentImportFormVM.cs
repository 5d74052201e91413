/*
 * Upload form for a student import that accepts only files whose name ends in .xlsx.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using ClassLibrary.Entities.Helper;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace ClassLibrary.Service.StudentModule.Models
{
    public class StudentImportFormVM : IValidatableObject
    {
        [Required]
        [Display(Name = "Unggah")]
        public HttpPostedFileBase FileUpload { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Only the file name is checked, not the content. ToUpper makes the check ignore case,
            // so "data.xlsx" and "DATA.XLSX" pass while "data.xls" fails.
            if (System.IO.Path.GetExtension(FileUpload.FileName).ToUpper() != ".XLSX")
                yield return new ValidationResult("Tipe file salah, file harus berupa excel 2007 ke atas (.xlsx)", new[] { "FileUpload" });
        }
    }
}
