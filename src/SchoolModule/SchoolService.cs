/*
 * Handles listing, creating, loading, editing and deleting school records through one
 * DatabaseContext that the service instance creates and keeps. GetSchool narrows the query by
 * name, projects each row to SchoolSearchDataVM, orders it and pages it. CreateSchool and EditSave
 * look up the educational level and institution branch by id in that same context and attach them
 * as references before saving. The two load methods fetch one school by id and copy its fields
 * into a form model. DeleteSchool removes the row when the model reports it deletable, and
 * otherwise keeps it with IsActive set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClassLibrary.Service.Models;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using System.Transactions;
using System.Data.Entity;
using PagedList;
using ClassLibrary.Service.SchoolModule.Models;

namespace ClassLibrary.Service.SchoolModule
{
    public class SchoolService
    {
        /// <summary>
        /// Every method on one service instance uses this one context, so entities loaded by one
        /// call stay tracked for later calls on the same instance.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

        public SchoolSearchFormVM GetSchool(SchoolSearchFormVM model)
        {
            var query = db.Schools.AsQueryable();
            // A null or empty Name adds no filter, so every school is listed.
            if (!string.IsNullOrEmpty(model.Name))
            {
                query = query.Where(e => e.Name.Contains(model.Name));
            }
            var data = query
                .Select(s => new SchoolSearchDataVM
                {
                    Address = s.Address,
                    City = s.City,
                    District = s.District,
                    EducationalLevel = s.EducationalLevel,
                    Email = s.Email,
                    Fax = s.Fax,
                    InstitutionBranch = s.InstitutionBranch,
                    IsActive = s.IsActive,
                    Name = s.Name,
                    PostalCode = s.PostalCode,
                    Province = s.Province,
                    Region = s.Region,
                    SchoolId = s.SchoolId,
                    Telephone = s.Telephone,
                    Website = s.Website
                });
            
            #region Sorting is handled here
            // Every ShortOrder value, including null, gives ascending order by Name. The ordering
            // is applied before paging so each page is cut from a fixed order.
            if (model.ShortOrder == SortableColumn.NameAsc.ToString()) { data = data.OrderBy(r => r.Name); }
            else { data = data.OrderBy(r => r.Name); }
            #endregion

            // PagedList page numbers start at 1. With PageSize 10 and CurrentPage 3, Results holds
            // rows 21 to 30 of the ordered list, along with the total count.
            model.Results = data.ToPagedList(model.CurrentPage, model.PageSize);

            // Returns the same model instance that was passed in, now with Results filled, so the
            // search filters go back to the view unchanged.
            return model;
        }

        public int CreateSchool(SchoolCreateFormVM model)
        {
            // A new school always starts active. An educational level or branch id with no match
            // leaves that reference null.
            var s = new School()
            {
                Address = model.Address,
                City = model.City,
                District = model.District,
                EducationalLevel = db.EducationalLevels.Where(el => el.EducationalLevelId == model.EducationalLevelId).FirstOrDefault(),
                Email = model.Email,
                Fax = model.Fax,
                InstitutionBranch = db.InstitutionBranches.Where(ib => ib.InstitutionBranchId == model.InstitutionBranchId).FirstOrDefault(),
                IsActive = true,
                Name = model.Name,
                PostalCode = model.PostalCode,
                Province = model.Province,
                Region = model.Region,
                Telephone = model.Telephone,
                Website = model.Website
            };

            db.Schools.Add(s);

            db.SaveChanges();

            // SchoolId is read after SaveChanges, once the key generated by the database has been
            // written back to the entity.
            return s.SchoolId;
        }

        public SchoolEditFormVM LoadEditForm(int id)
        {
            // An id with no matching row makes s null, and building the form from it then throws a
            // NullReferenceException.
            var s = db.Schools.Where(x => x.SchoolId == id).FirstOrDefault();
            return new SchoolEditFormVM()
            {
                SchoolId = s.SchoolId,
                Address = s.Address,
                City = s.City,
                District = s.District,
                EducationalLevelId = s.EducationalLevel.EducationalLevelId,
                Email = s.Email,
                Fax = s.Fax,
                InstitutionBranchId = s.InstitutionBranch.InstitutionBranchId,
                IsActive = s.IsActive,
                Name = s.Name,
                PostalCode = s.PostalCode,
                Province = s.Province,
                Region = s.Region,
                Telephone = s.Telephone,
                Website = s.Website
            };
        }

        public void EditSave(SchoolEditFormVM model)
        {
            // The school is built from the form values alone and is never read from the database
            // first. It has no references set at this point.
            var s = new School() { 
                SchoolId = model.SchoolId,
                Address = model.Address,
                City = model.City,
                District = model.District,
                Email = model.Email,
                Fax = model.Fax,
                IsActive = model.IsActive,
                Name = model.Name,
                PostalCode = model.PostalCode,
                Province = model.Province,
                Region = model.Region,
                Telephone = model.Telephone,
                Website = model.Website
            };

            // Marking the entity Modified attaches it and flags every scalar property, so each
            // column is overwritten with the form's values.
            db.Entry(s).State = System.Data.Entity.EntityState.Modified;

            // The stored references are loaded first so the change tracker knows the current
            // relationships. The assignments below are then recorded as changes to those
            // relationships.
            db.Entry(s).Reference(p => p.EducationalLevel).Load();
            db.Entry(s).Reference(p => p.InstitutionBranch).Load();
            s.EducationalLevel = db.EducationalLevels.Where(el => el.EducationalLevelId == model.EducationalLevelId).FirstOrDefault();
            s.InstitutionBranch = db.InstitutionBranches.Where(ib => ib.InstitutionBranchId == model.InstitutionBranchId).FirstOrDefault();

            db.SaveChanges();
        }

        /// <summary>
        /// Unlike the edit form, the detail form carries the related entity objects themselves
        /// rather than their ids.
        /// </summary>
        public SchoolDetailFormVM LoadDetailForm(int id)
        {
            var s = db.Schools.Where(x => x.SchoolId == id).FirstOrDefault();
            return new SchoolDetailFormVM()
            {
                SchoolId = s.SchoolId,
                Address = s.Address,
                City = s.City,
                District = s.District,
                EducationalLevel = s.EducationalLevel,
                Email = s.Email,
                Fax = s.Fax,
                InstitutionBranch = s.InstitutionBranch,
                IsActive = s.IsActive,
                Name = s.Name,
                PostalCode = s.PostalCode,
                Province = s.Province,
                Region = s.Region,
                Telephone = s.Telephone,
                Website = s.Website
            };
        }

        public DeleteInfoVM DeleteSchool(SchoolDetailFormVM model)
        {
            var info = new DeleteInfoVM();
            // The row is looked up before the branch because both outcomes need it, for the delete
            // or the update and for the message.
            var row = db.Schools.Where(e => e.SchoolId == model.SchoolId).FirstOrDefault();
            if (model.IsDeletable())
            {
                db.Schools.Remove(row);
                db.SaveChanges();

                info.Action = DeleteInfoAction.Deleted;
                // row.Name is still readable after the removal because the entity object stays in
                // memory.
                info.Message = "Data " + row.Name + " berhasil dihapus";
            }
            else
            {
                // A school that may not be removed is kept but marked inactive.
                row.IsActive = false;
                db.Entry(row).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                info.Action = DeleteInfoAction.Deactivated;
                info.Message = "Data " + row.Name + " berhasil di-nonaktifkan";
            }
            return info;
        }
    }
}
