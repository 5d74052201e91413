/*
 * Holds the form state for managing the class groups of one class level within an education year:
 * identifying and display fields for the year, a name for a new class group, and a list of
 * existing class groups. Each class group row carries its old and new name and a delete flag, and
 * checks through its own Validate that a group marked for deletion has no enrolments.
 */
using ClassLibrary.Entities.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearManageClassGroupFromVM
    {
        public EducationYearManageClassGroupFromVM()
        {
            // Starting with an empty list means code that reads or adds rows never meets null,
            // unless a caller or model binder later replaces it.
            this.EducationYearManageClassGroupFromDetailClassGroupVMs = new List<EducationYearManageClassGroupFromDetailClassGroupVM>();
        }

        //Id Tahun Ajaran
        [Required]
        [Display(Name = "Id Tahun Ajaran")]
        public Int32 EducationYearId { get; set; }

        //Sekolah
        [Display(Name = "Sekolah")]
        public String SchoolName { get; set; }

        //Nama TIngkat Kelas
        [Display(Name = "Tingkat Kelas")]
        public String ClassLevelName { get; set; }

        public Int32 ClassLevelId { get; set; }

        //Bulan Dari
        [Display(Name = "Bulan Dari")]
        public String MonthFrom { get; set; }

        //Tahun Dari
        [Display(Name = "Tahun Dari")]
        public Int32 YearFrom { get; set; }

        //Bulan Sampai
        [Display(Name = "Bulan Sampai")]
        public String MonthTo { get; set; }

        //Tahun Sampai
        [Display(Name = "Tahun Sampai")]
        public Int32 YearTo { get; set; }

        //Aktif
        [Display(Name = "Aktif")]
        public Boolean IsActive { get; set; }

        //Rombel Baru
        public String ClassGroupName { get; set; }

        //Rombongan Belajar / Kelas
        public List<EducationYearManageClassGroupFromDetailClassGroupVM> EducationYearManageClassGroupFromDetailClassGroupVMs { get; set; }

        /// <summary>
        /// Turns a SubmitManageClassGroup value into its display text through EnumHelper, so the
        /// shown label comes from the enum's display name rather than its member name.
        /// </summary>
        public String GetEnumSubmitDisplayName(SubmitManageClassGroup submit)
        {
            return EnumHelper<SubmitManageClassGroup>.GetDisplayValue(submit);
        }
    }
}
