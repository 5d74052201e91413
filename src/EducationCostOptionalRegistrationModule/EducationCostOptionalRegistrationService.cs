/*
 * Lists optional education costs and lets staff register or unregister students for them, working
 * with the view models in this module. GetEducationCost filters the optional costs and pages them.
 * LoadSearchStudentForm finds the students enrolled at the cost's class level, then filters and
 * pages them by registration status. registration adds a student to the cost's chooser collection,
 * or removes them, and saves. The service has its own DatabaseContext, and every view model below
 * opens a separate context of its own.
 */
using ClassLibrary.Service.EducationCostOptionalRegistrationModule.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using PagedList;
using System.Web.Mvc;

namespace ClassLibrary.Service.EducationCostOptionalRegistrationModule
{
    public class EducationCostOptionalRegistrationService
    {
        /// <summary>
        /// A context created with the service; all three methods load and save through it.
        /// </summary>
        private DatabaseContext db = new DatabaseContext();

        public EducationCostOptionalRegistrationSearchFormVM GetEducationCost(EducationCostOptionalRegistrationSearchFormVM model)
        {
            // Only costs of type OptionalCost are listed; the filters below narrow this query
            // further.
            var query = db.EducationCosts.Where(ec => ec.CostType == CostTypeEnum.OptionalCost).AsQueryable();

            // A null year means no year filter, so costs from all years stay in the list.
            if(model.EducationYearId != null)
            {
                query = query.Where(ec => ec.EducationYear.EducationYearId == model.EducationYearId);

            }

            if(!string.IsNullOrEmpty(model.CostName))
            {
                // An empty or null name skips this filter instead of matching every row.
                query = query.Where(ec => ec.CostName.Contains(model.CostName));

            }

            var searchDataResult = query.Select(ec => new EducationCostOptionalRegistrationSearchDataVM
            {
                ClassLevel = ec.ClassLevel,
                Cost = ec.Cost,
                DueDate = ec.DueDate,
                CostName = ec.CostName,
                EducationCostId = ec.EducationCostId,
                EducationYear = ec.EducationYear,
                IsActive = ec.IsActive,
                CostType = ec.CostType

            });

            // The sort comes before paging because Entity Framework needs sorted input before it
            // can skip rows, and a fixed sort keeps page contents stable between requests.
            searchDataResult = searchDataResult.OrderBy(r => r.CostName);

            // PagedList pages start at 1, so with PageSize 10, CurrentPage 2 returns the 11th to
            // 20th cost by name.
            model.Results = searchDataResult.ToPagedList(model.CurrentPage, model.PageSize);

            return model;

        }

        public EducationCostOptionalSearchStudentFormVM LoadSearchStudentForm(EducationCostOptionalSearchStudentFormVM model)
        {
            // Null when the id matches nothing; the form's empty Results are then shown.
            var educationCost = db.EducationCosts.Where(e => e.EducationCostId == model.EducationCostId).FirstOrDefault();
            if (educationCost == null)
            {
                return model;
            }

            // A student matches when any of their enrolments is in a class group at the same class
            // level as the cost.
            var query = db.Students.Where(s => s.Enrolments.Where(e => e.ClassGroup.ClassLevel.ClassLevelId == educationCost.ClassLevel.ClassLevelId).Any()).AsQueryable();

            if(model.Name != null)
            {
                query = query.Where(s => s.Name.Contains(model.Name));

            }

            if (model.IdentificationNumber != null)
            {
                // Lowering both sides makes the NIS match ignore case, but the whole value must
                // match.
                query = query.Where(s => s.IdentificationNumber.ToLower() == model.IdentificationNumber.ToLower());

            }

            if (model.NationalIdentificationNumber != null)
            {
                query = query.Where(s => s.NationalIdentificationNumber.ToLower() == model.NationalIdentificationNumber.ToLower());

            }

            if(model.ClassGroupId != null)
            {
                // Limits the list to students enrolled in the chosen class group, on top of the
                // class-level filter.
                query = query.Where(s => s.Enrolments.Where(e => e.ClassGroup.ClassGroupId == model.ClassGroupId).Any());

            }

            // Only the two ids are projected, and ToList runs the query here. Registration status
            // is computed in C#, so the status filter, sort and paging below all run in memory.
            IQueryable<EducationCostOptionalSearchStudentDataVM> searchDataResult = query.Select(s => new EducationCostOptionalSearchStudentDataVM
            {
                StudentId = s.StudentId,
                EducationCostId = educationCost.EducationCostId

            }).ToList().AsQueryable();

            // A null status keeps every student. A value other than NotRegistered is treated as
            // Registered.
            if(model.EducationCostOptionalStatus != null)
            {
                if(model.EducationCostOptionalStatus == EducationCostOptionalStatusEnum.NotRegistered)
                {
                    searchDataResult = searchDataResult.Where(r => r.EducationCostOptionalStatus == EducationCostOptionalStatusEnum.NotRegistered);
                }
                else
                {
                    searchDataResult = searchDataResult.Where(r => r.EducationCostOptionalStatus == EducationCostOptionalStatusEnum.Registered);

                }

            }

            // Each row's Student property runs its own database lookup, so this sort loads every
            // matching student.
            searchDataResult = searchDataResult.OrderBy(r => r.Student.Name);

            model.Results = searchDataResult.ToPagedList(model.CurrentPage, model.PageSize);

            return model;
        }

        /// <summary>
        /// The status in the model is the student's current status, so the call flips it.
        /// NotRegistered adds the student to the cost's choosers, and any other value removes them.
        /// </summary>
        public void registration(EducationCostOptionalRegisterUnRegisterFormVM model)
        {
            var educationCost = db.EducationCosts.Where(e => e.EducationCostId == model.EducationCostId).FirstOrDefault();

            var student = db.Students.Where(s => s.StudentId == model.StudentId).FirstOrDefault();

            if(model.EducationCostOptionalStatus == EducationCostOptionalStatusEnum.NotRegistered)
            {
                educationCost.OptionalEducationCostChoosers.Add(student);
                // Marks the cost as Modified before SaveChanges writes the change to its chooser
                // list.
                db.Entry(educationCost).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
            }
            else
            {
                educationCost.OptionalEducationCostChoosers.Remove(student);
                db.Entry(educationCost).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                
            }

        }

    }
}
