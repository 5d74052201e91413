/*
 * One class level row in an education year search result, holding the level's order and name plus
 * the names of its class groups.
 */
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearSearchDataDetailClassLevelVM
    {
        //Tingkat Kelas - Urutan
        [Display(Name = "Urutan Tingkat Kelas")]
        public Int32 ClassLevelOrder { get; set; }

        //Tingkat Kelas - Nama
        [Display(Name = "Nama Tingkat Kelas")]
        public String Name { get; set; }

        /// <summary>
        /// Nothing initializes this list, so it stays null until a caller assigns it.
        /// </summary>
        public List<EducationYearSearchDataDetailClassLevelDetailClassGroupVM> ClassGroups { get; set; }
    }
}
