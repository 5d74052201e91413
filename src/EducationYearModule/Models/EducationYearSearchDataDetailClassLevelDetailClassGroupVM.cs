/*
 * Carries only a class group's name, with no id, for listing under a class level in search
 * results.
 */
using ClassLibrary.Entities.Helper;
using System;
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.EducationYearModule.Models
{
    public class EducationYearSearchDataDetailClassLevelDetailClassGroupVM
    {
        //hanya tampilkan nama kelas saja
        public String ClassGroupName { get; set; }
    }
}
