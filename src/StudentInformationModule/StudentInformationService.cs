/*
 * Searches students by a substring of the name and by exact, case-insensitive NIS and NISN
 * matches. It keeps only the ids of the matching students, sorts them by student name in memory,
 * and returns one page.
 */
using System;
using System.Linq;
using ClassLibrary.Service.Models;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.Transactions;
using System.Data.Entity;
using PagedList;
using ClassLibrary.Service.StudentInformationModule.Models;

namespace ClassLibrary.Service.StudentInformationModule
{
    public class StudentInformationService
    {
        DatabaseContext db = new DatabaseContext();

        public StudentInformationSearchFormVM GetStudent(StudentInformationSearchFormVM model)
        {
            var query = db.Students.AsQueryable();
            // Only null skips a filter, so each non-null filter narrows the query further.
            if (model.Name != null)
            {
                query = query.Where(s => s.Name.Contains(model.Name));
            }
            if (model.IdentificationNumber != null)
            {
                query = query.Where(s => s.IdentificationNumber.ToLower() == model.IdentificationNumber.ToLower());
            }
            if (model.NationalIdentificationNumber != null)
            {
                query = query.Where(s => s.NationalIdentificationNumber.ToLower() == model.NationalIdentificationNumber.ToLower());
            }
            // ToList loads the id of every matching student before paging. Sorting by
            // p.Student.Name then runs a separate lookup for each row, so 200 matches mean 200
            // student queries even when the page shows only 10.
            var data = query.Select(s => new StudentInformationSearchDataVM { StudentId = s.StudentId }).ToList().OrderBy(p => p.Student.Name).AsQueryable();

            model.Results = data.ToPagedList(model.CurrentPage, model.PageSize);

            return model;
        }
    }
}
