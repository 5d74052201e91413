/*
 * Backs the form for editing one existing education cost, pairing submitted values with lookups
 * read live from the database. Its own DatabaseContext serves the lookup properties, the two
 * dropdown builders, Validate and IsDeletable. The cost amount arrives as text in CostStr and
 * becomes a number only through Cost. Validate compares the submitted values with the stored
 * record and rejects type or class-level changes once students or payments depend on that cost.
 * IsDeletable applies the same dependency test to decide whether the record may be removed.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace ClassLibrary.Service.EducationCostModule.Models
{
    public class EducationCostEditFormVM: IValidatableObject
    {
        /// <summary>
        /// Each instance creates its own context, and every lookup property, list builder and check
        /// in this class queries through it, so reading EducationYear or ClassLevel twice runs two
        /// queries.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

        [Required]
        [Display(Name = "Id Biaya Pendidikan")]
        public int EducationCostId { get; set; }


        [Required]
        [Display(Name = "Tahun Ajaran")]
        public int EducationYearId { get; set; }
        public virtual EducationYear EducationYear
        {
            get
            {
                // Gives null when no year has the current EducationYearId, for example while it is
                // still 0 on a fresh form.
                return db.EducationYears.Where(ey => ey.EducationYearId == EducationYearId).FirstOrDefault();
            }
        }


        [Required]
        [Display(Name = "Jenis Biaya")]
        public CostTypeEnum CostType { get; set; }
        public virtual string CostTypeName
        {
            get
            {
                // Display text comes from the enum member's display value rather than its
                // identifier.
                return EnumHelper<CostTypeEnum>.GetDisplayValue(CostType);
            }
        }


        [Required]
        [Display(Name = "Nama Biaya")]
        public string CostName { get; set; }


        [Required]
        [Display(Name = "Biaya")]
        public string CostStr { get; set; }

       
        /// <summary>
        /// Dots are stripped before parsing, so "1.500.000" becomes 1500000. The parse uses the
        /// current culture, and text that is still not a number after stripping gives 0, which
        /// Validate reports.
        /// </summary>
        [DataType(DataType.Currency)]
        public virtual decimal Cost
        {
            get
            {
                if (String.IsNullOrEmpty(CostStr))
                {
                    return 0;
                } else
                {
                    Decimal cost;
                    return Decimal.TryParse(CostStr.Replace(".", ""), out cost) ? cost : 0;
                }
            }
        }


        [Required]
        [Display(Name = "Tingkat Kelas")]
        public int ClassLevelId { get; set; }
        public virtual ClassLevel ClassLevel
        {
            get
            {
                // Like EducationYear, this is read on every access and is null when no class level
                // matches.
                return db.ClassLevels.Where(cl => cl.ClassLevelId == ClassLevelId).FirstOrDefault();
            }
        }


        [Required]
        [Display(Name = "Tanggal Jatuh Tempo")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:yyyy-MM-dd}", ApplyFormatInEditMode = true)]
        public DateTime DueDate { get; set; }


        [Required]
        [Display(Name = "Aktif")]
        public bool IsActive { get; set; }



        public List<SelectListItem> ClassLevels()
        {
            List<SelectListItem> listClassLevel = new List<SelectListItem>();
            
            // The join on true is a cross join, narrowed to the selected year, that keeps only
            // class levels having a class group in that year; with no matching year the list is
            // empty.
            List<ClassLevel> generatedClassLevels = (from a in db.ClassLevels
                                                     join b in db.EducationYears on true equals true
                                                     where
                                                     b.EducationYearId == this.EducationYearId
                                                     && b.ClassGroups.Where(cg=>cg.ClassLevel.ClassLevelId == a.ClassLevelId).Any()  == true
                                                     select a).OrderBy(cl=>cl.Name).ToList();
            foreach(ClassLevel classLevel in generatedClassLevels)
            {
                listClassLevel.Add(new SelectListItem() { Text = classLevel.Name, Value = classLevel.ClassLevelId.ToString() });
            }
            
            
            return listClassLevel;
        }

        public List<SelectListItem> EducationYears()
        {
            List<SelectListItem> listEducationYear = new List<SelectListItem>();

            // Years keep the order the database returns them in, unlike the search form, which
            // sorts by name.
            foreach (EducationYear educationYear in db.EducationYears.ToList())
            {
                listEducationYear.Add(new SelectListItem() { Text = educationYear.EducationYearName, Value = educationYear.EducationYearId.ToString() });
            }


            return listEducationYear;
        }

        public IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> Validate(ValidationContext validationContext)
        {
            Decimal cost;
            // Uses the same dot stripping as Cost, so "1.500.000" passes while "abc" is reported
            // on CostStr; empty text skips this check and is left to the Required rule.
            if (!String.IsNullOrEmpty(CostStr) && !Decimal.TryParse(CostStr.Replace(".", ""), out cost))
            {
                yield return new ValidationResult("Biaya harus berupa angka", new[] { "CostStr" });
            }
            // The stored record is the reference point: every later check compares its values with
            // the submitted ones.
            EducationCost educationCost = db.EducationCosts.Where(e => e.EducationCostId == EducationCostId).FirstOrDefault();
            List<PaymentDetail> paymentDetails = db.PaymentDetails.Where(pd => pd.EducationCost.EducationCostId == EducationCostId).ToList();
            // Fires only when the stored type is OptionalCost, the submitted type differs and at
            // least one student chose this cost; a change in the other direction is not checked
            // here.
            if(educationCost.CostType == CostTypeEnum.OptionalCost && educationCost.CostType != this.CostType && educationCost.OptionalEducationCostChoosers.Count() > 0)
            {
                yield return new ValidationResult("Tidak bisa mengubah tipe biaya menjadi biaya wajib, karena sudah terdapat siswa yang ter registrasi pada biaya pilihan ini.", new[] { "CostType" });
            }
            // Any recorded payment locks both the type and the class level, so an optional cost
            // with both choosers and payments can get two errors on CostType.
            if(paymentDetails.Count() > 0)
            {
                if(educationCost.CostType != CostType)
                {
                    yield return new ValidationResult("Tidak bisa mengubah tipe biaya karena sudah ada data pembayaran biaya ini", new[] { "CostType" });
                }

                if (educationCost.ClassLevel.ClassLevelId != ClassLevelId)
                {
                    yield return new ValidationResult("Tidak bisa mengubah tingkat kelas biaya karena sudah ada data pembayaran biaya ini", new[] { "ClassLevelId" });
                }
            }
        }

        public bool IsDeletable()
        {
            EducationCost educationCost = db.EducationCosts.Where(e => e.EducationCostId == EducationCostId).FirstOrDefault();
            // One chooser or one payment detail is enough to block deletion, mirroring the
            // conditions Validate checks.
            if(educationCost.OptionalEducationCostChoosers.Any() || educationCost.PaymentDetails.Any())
            {
                return false;
            } else
            {
                return true;
            }
        }
    }
}
