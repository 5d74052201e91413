/*
 * Carries search criteria in and a page of results out: the service filters by non-empty Name and
 * Detail, uses the inherited sort and paging values, and sets Results.
 */
using System;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.ComponentModel.DataAnnotations;
using PagedList;
using ClassLibrary.Service.Models;

namespace ClassLibrary.Service.EducationalLevelModule.Models
{
    public class EducationalLevelSearchFormVM:SearchFormVM
    {

        [Display(Name = "Nama Jenjang Pendidikan")]
        public String Name { get; set; }

        [Display(Name = "Keterangan")]
        public String Detail { get; set; }




        //Bantuan Tampil
        public IPagedList<EducationalLevelSearchDataVM> Results { get; set; }








    }
}
