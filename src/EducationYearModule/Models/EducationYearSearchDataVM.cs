using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearSearchDataVM
    {
        /// <summary>
        /// School is created up front so nested property access such as School.Name does not hit a
        /// null reference.
        /// </summary>
        public EducationYearSearchDataVM()
        {
            //hanya digunakan untuk instalisasi, kalau tidak diinstace maka akan error
            this.School = new School();
        }

        [Display(Name = "Id Tahun Ajaran")]
        public Int32 EducationYearId { get; set; }

        [Required]
        [Display(Name = "Sekolah")]
        public School School { get; set; }

        [Required]
        [Display(Name = "Bulan Dari")]
        public MonthEnum MonthFrom { get; set; }

        [Required]
        [Display(Name = "Tahun Dari")]
        public Int32 YearFrom { get; set; }

        [Required]
        [Display(Name = "Bulan Sampai")]
        public MonthEnum MonthTo { get; set; }

        [Required]
        [Display(Name = "Tahun Sampai")]
        public Int32 YearTo { get; set; }

        //Hanya untuk Data IO saja
        [Display(Name = "Tahun Ajaran")]
        public String EducationYearName
        {
            // Built from the four range fields, for example months Juli and Juni with years 2020
            // and 2021 give "Juli 2020 - Juni 2021", with the month text coming from each enum's
            // display name.
            get
            {
                return EnumHelper<MonthEnum>.GetDisplayValue(this.MonthFrom) +
                    " " + this.YearFrom.ToString() + " - " +
                    EnumHelper<MonthEnum>.GetDisplayValue(this.MonthTo) +
                " " + this.YearTo.ToString();

            }

            // Setting is ignored so binding or deserialisation can write the field without error;
            // the value is always recomputed.
            set
            {
                //kosongkan saja
            }
        }

        [Required]
        [Display(Name = "Aktif")]
        public Boolean IsActive { get; set; }

        //Tingkat Kelas
        public List<EducationYearSearchDataDetailClassLevelVM> ClassLevels { get; set; }
    }
}
