/*
 * Searches, creates, edits and deletes education cost records through one DatabaseContext that
 * every method of a service instance shares. Search starts from all costs and adds one filter for
 * each criterion the form sets, then projects to view models, orders by name and returns one page.
 * Create and edit look up the year and class level by id in the same context before saving. Delete
 * removes the row only when the form model allows it, and otherwise keeps the row but sets
 * IsActive to false.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.EducationCostModule.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;

namespace ClassLibrary.Service.EducationCostModule
{
    public class EducationCostService
    {
        /// <summary>
        /// Created with the service, so entities loaded by one method stay in this context for the
        /// later calls on the same instance.
        /// </summary>
        readonly DatabaseContext db = new DatabaseContext();
        public EducationCostSearchFormVM GetEducationCost(EducationCostSearchFormVM model)
        {
            var Query = db.EducationCosts.AsQueryable();
            // Each filter is applied only when its criterion is set, so an empty search form
            // returns every cost, including inactive ones.
            if(model.EducationYearId != null)
            {
                Query = Query.Where(ec => ec.EducationYear.EducationYearId == model.EducationYearId);
            }
            if(model.ClassLevelId != null)
            {
                Query = Query.Where(ec => ec.ClassLevel.ClassLevelId == model.ClassLevelId);
            }
            if(model.CostType != null)
            {
                Query = Query.Where(ec => ec.CostType == model.CostType);
            }
            if (!string.IsNullOrEmpty(model.CostName))
            {
                // A substring match: a name of "SPP" also matches "SPP Juli".
                Query = Query.Where(ec => ec.CostName.Contains(model.CostName));
            }
            // The OrderBy is needed as well as useful: Entity Framework rejects Skip on an
            // unordered query, and the sort also keeps the pages in a stable order.
            var Data = Query.Select(ec => new EducationCostSearchDataVM
            {
                ClassLevel = ec.ClassLevel,
                Cost = ec.Cost,
                CostName = ec.CostName,
                EducationCostId = ec.EducationCostId,
                EducationYear = ec.EducationYear,
                IsActive = ec.IsActive,
                CostType = ec.CostType,
                DueDate = ec.DueDate
            }).OrderBy(r => r.CostName);

            // PagedList page numbers start at 1, so CurrentPage 2 with PageSize 10 gives rows 11
            // to 20. The same model object is returned with Results filled.
            model.Results = Data.ToPagedList(model.CurrentPage, model.PageSize);
            return model;
        }

        public EducationCost CreateEducationCost(EducationCostCreateFormVM model)
        {
            // FirstOrDefault gives null for an unknown id, and the cost is then saved without that
            // reference. New costs always start active.
            var EducationCost = new EducationCost
            {
                ClassLevel = db.ClassLevels.Where(c => c.ClassLevelId == model.ClassLevelId).FirstOrDefault(),
                Cost = model.Cost,
                CostName = model.CostName,
                CostType = model.CostType,
                DueDate = model.DueDate,
                EducationYear = db.EducationYears.Where(e => e.EducationYearId == model.EducationYearId).FirstOrDefault(),
                IsActive = true
            };

            db.EducationCosts.Add(EducationCost);
            // After SaveChanges the returned entity also holds the key that the database
            // generated.
            db.SaveChanges();

            return EducationCost;
        }

        /// <summary>
        /// Throws NullReferenceException when no fee has this id. Cost is sent back as text in
        /// CostStr because the form posts the amount as a string; as whole digits, since the form
        /// reads dots as thousand separators.
        /// </summary>
        public EducationCostEditFormVM LoadEditForm(int id)
        {
            var EducationCost = db.EducationCosts.Where(ec => ec.EducationCostId == id).FirstOrDefault();

            return new EducationCostEditFormVM
            {
                ClassLevelId = EducationCost.ClassLevel.ClassLevelId,
                CostName = EducationCost.CostName,
                CostStr = EducationCost.Cost.ToString("0"),
                CostType = EducationCost.CostType,
                DueDate = EducationCost.DueDate,
                EducationYearId = EducationCost.EducationYear.EducationYearId,
                EducationCostId = EducationCost.EducationCostId,
                IsActive = EducationCost.IsActive
            };
        }

        public void EditSave(EducationCostEditFormVM model)
        {
            // An unknown id makes this null, and the next line then throws NullReferenceException.
            // Every editable field is overwritten from the form, not only the fields that changed.
            var EducationCost = db.EducationCosts.Where(ec => ec.EducationCostId == model.EducationCostId).FirstOrDefault();
            EducationCost.EducationYear = db.EducationYears.Where(ey => ey.EducationYearId == model.EducationYearId).FirstOrDefault();
            EducationCost.CostName = model.CostName;
            EducationCost.ClassLevel = db.ClassLevels.Where(c => c.ClassLevelId == model.ClassLevelId).FirstOrDefault();
            EducationCost.Cost = model.Cost;
            EducationCost.CostType = model.CostType;
            EducationCost.DueDate = model.DueDate;
            EducationCost.IsActive = model.IsActive;
            // Marking the whole entry Modified makes the update write all of its scalar columns.
            db.Entry(EducationCost).State = EntityState.Modified;
            db.SaveChanges();
        }
        public void DeleteEducationCost(EducationCostEditFormVM model)
        {
            var EducationCost = db.EducationCosts.Where(ec => ec.EducationCostId == model.EducationCostId).FirstOrDefault();
            // IsDeletable decides whether the row is removed. When it is false, the row stays and
            // only IsActive is cleared, so it still shows up in search.
            if (model.IsDeletable())
            {
                db.EducationCosts.Remove(EducationCost);
                db.SaveChanges();
            }
            else
            {
                EducationCost.IsActive = false;
                db.Entry(EducationCost).State = EntityState.Modified;
                db.SaveChanges();
            }
            
        }
    }
}
