/*
 * Reads and writes educational levels and their class levels through one DatabaseContext shared by
 * every method, mapping between entities and the form view models. A search filters by name and
 * detail, projects each level with its class levels, then sorts and pages into the search form. An
 * edit runs in a transaction that updates the level, inserts rows posted with id 0, updates
 * matched rows and deletes stored rows missing from the form unless they have class groups.
 * Deletion removes or deactivates the level depending on the detail form's IsDeletable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Service.EducationalLevelModule.Models;
using PagedList;
using ClassLibrary.Service.Models;
using ClassLibrary.Entities.Models;

namespace ClassLibrary.Service.EducationalLevelModule
{
    public class  EducationalLevelService
    {
        /// <summary>
        /// Created with the service and used by every method, so each query, each save and the edit
        /// transaction go through this one context.
        /// </summary>
        DatabaseContext db = new DatabaseContext();




        /// <summary>
        /// Builds the query in steps and runs it only at paging; a criterion is applied only when
        /// non-empty, so empty Name and Detail list every level.
        /// </summary>
        public EducationalLevelSearchFormVM GetEducationalLevel(EducationalLevelSearchFormVM model)
        {
            var educationalLevels = db.EducationalLevels.AsQueryable();

            if (!String.IsNullOrEmpty(model.Name))
            {
                educationalLevels = educationalLevels.Where(e => e.Name.Contains(model.Name));
            }
            if (!String.IsNullOrEmpty(model.Detail))
            {
                educationalLevels = educationalLevels.Where(e => e.Detail.Contains(model.Detail));
            }

            // The projection is part of the database query; NumberOfClassLevels is filled from the
            // stored NumberOfSchoolYears, not from counting ClassLevels.
            var query = educationalLevels
            .Select(e => new EducationalLevelSearchDataVM()
            {
                EducationalLevelId = e.EducationalLevelId,
                Name = e.Name,
                Detail = e.Detail,
                NumberOfClassLevels = e.NumberOfSchoolYears,
                NumberOfSemestersPerSchoolYear = e.NumberOfSemestersPerSchoolYear,
                IsActive = e.IsActive,
                EducationalLevelSearchDataDetailClassLevelVMs = e.ClassLevels
                .Select(cl => new EducationalLevelSearchDataDetailClassLevelVM
                {
                    ClassLevelId = cl.ClassLevelId,
                    ClassLevelOrder = cl.ClassLevelOrder,
                    Name = cl.Name,
                    Detail = cl.Detail
                }).ToList()
            });
            // ShortOrder is compared with enum names; any other value, null included, falls back
            // to name order, so NameAsc and the fallback sort the same. An order is always set,
            // which Entity Framework needs before the Skip that paging applies.
            if (model.ShortOrder == SortableColumn.NameAsc.ToString())
            {
                query = query.OrderBy(r => r.Name);
            }
            else if (model.ShortOrder == SortableColumn.DetailAsc.ToString())
            {
                query = query.OrderBy(r => r.Detail);
            }
            else
                query = query.OrderBy(r => r.Name);

            // PagedList pages are 1-based: CurrentPage 2 with PageSize 10 returns sorted rows 11
            // to 20, and the total count is queried alongside.
            model.Results = query.ToPagedList(model.CurrentPage, model.PageSize);

            return model;
        }


        /// <summary>
        /// Returns the key Entity Framework writes into the entity during SaveChanges.
        /// </summary>
        public int CreateEducationalLevel(EducationalLevelCreateFormVM model)
        {
            var educationalLevel = new EducationalLevel();
            educationalLevel.Name = model.Name;
            educationalLevel.Detail = model.Detail;
            educationalLevel.NumberOfSchoolYears = model.NumberOfSchoolYears;
            educationalLevel.NumberOfSemestersPerSchoolYear = model.NumberOfSemestersPerSchoolYear;
            educationalLevel.IsActive = true;

            List<ClassLevel> classLevels = new List<ClassLevel>();

            foreach (var item in model.EducationalLevelCreateFormDetailClassLevelVMs)
            {
                var classLevel = new ClassLevel();
                classLevel.Name = item.Name;
                classLevel.Detail = item.Detail;
                classLevel.ClassLevelOrder = item.ClassLevelOrder;

                classLevels.Add(classLevel);
            }

            // Attaching through the navigation collection lets one SaveChanges insert the level
            // and each class level with its foreign key; an empty row list gives a level with no
            // class levels.
            educationalLevel.ClassLevels = classLevels;


            db.EducationalLevels.Add(educationalLevel);
            db.SaveChanges();
            return educationalLevel.EducationalLevelId;

        }

        /// <summary>
        /// Copies a stored level into a new edit form; each row's IsRemoveable is true only when
        /// the class level has no class groups, the same test EditSave applies before deleting a
        /// row dropped from the form.
        /// </summary>
        public EducationalLevelEditFormVM LoadEditForm(Int32 id)
        {
            var model = new EducationalLevelEditFormVM();

            var educationalLevel = db.EducationalLevels.Where(e => e.EducationalLevelId == id).FirstOrDefault();

            model.EducationalLevelId = educationalLevel.EducationalLevelId;
            model.Name = educationalLevel.Name;
            model.Detail = educationalLevel.Detail;
            model.NumberOfSchoolYears = educationalLevel.NumberOfSchoolYears;
            model.NumberOfSemestersPerSchoolYear = educationalLevel.NumberOfSemestersPerSchoolYear;
            model.IsActive = educationalLevel.IsActive;

            foreach (var item in educationalLevel.ClassLevels.ToList())
            {
                model.EducationalLevelEditFormDetailClassLevelVMs.Add(
                    new EducationalLevelEditFormDetailClassLevelVM()
                    {
                        ClassLevelId = item.ClassLevelId,
                        ClassLevelOrder = item.ClassLevelOrder,
                        Name = item.Name,
                        Detail = item.Detail,
                        IsRemoveable = !item.ClassGroups.Any()
                    }
                );
            }
            return model;
        }

        /// <summary>
        /// Everything runs in one transaction, so the level update, new rows and deletions commit
        /// together or are all rolled back.
        /// </summary>
        public void EditSave(EducationalLevelEditFormVM model)
        {
            using (var transaction = db.Database.BeginTransaction())
            {
                try
                {

                    var educationalLevel = db.EducationalLevels.Where(e => e.EducationalLevelId == model.EducationalLevelId).FirstOrDefault();

                    educationalLevel.Name = model.Name;
                    educationalLevel.Detail = model.Detail;
                    educationalLevel.NumberOfSchoolYears = model.NumberOfSchoolYears;
                    educationalLevel.NumberOfSemestersPerSchoolYear = model.NumberOfSemestersPerSchoolYear;
                    educationalLevel.IsActive = model.IsActive;

                    foreach (var item in model.EducationalLevelEditFormDetailClassLevelVMs)
                    {
                        if (item.ClassLevelId == 0)
                        {
                            // insert new class level
                            educationalLevel.ClassLevels.Add(
                                new ClassLevel()
                                {
                                    ClassLevelOrder = item.ClassLevelOrder,
                                    Name = item.Name,
                                    Detail = item.Detail
                                }
                                );

                        }
                        else
                        {
                            // update previous class level
                            var classLevelUpdate = educationalLevel.ClassLevels.Where(cl => cl.ClassLevelId == item.ClassLevelId && cl.ClassLevelOrder == item.ClassLevelOrder).FirstOrDefault();
                            // Only Name and Detail are copied; the order is part of the match
                            // above, so an edit never changes a stored row's order.
                            classLevelUpdate.Name = item.Name;
                            classLevelUpdate.Detail = item.Detail;

                        }
                    }


                    // Removals are gathered first because removing from ClassLevels while the loop
                    // enumerates it would break the enumeration.
                    List<ClassLevel> classLevelRemoves = new List<ClassLevel>();
                    foreach (var item in educationalLevel.ClassLevels)
                    {
                        // A stored class level is kept only if the form holds a row with the same
                        // id and order. New rows were just added with id 0 and match their own
                        // posted row, so they are kept.
                        if (model.EducationalLevelEditFormDetailClassLevelVMs.Where(row => row.ClassLevelOrder == item.ClassLevelOrder && row.ClassLevelId == item.ClassLevelId).FirstOrDefault() == null)
                        {
                            classLevelRemoves.Add(item);
                        }
                    }

                    foreach (var item in classLevelRemoves)
                    {
                        // A row with class groups is kept even though the form dropped it; e.g.
                        // posting ids 1 and 2 when ids 1, 2 and 3 are stored deletes id 3 only if
                        // it has no class groups.
                        if (item.ClassGroups.Count() == 0)
                        {
                            // Removing from the collection only severs the link; removing from the
                            // DbSet marks the row itself for deletion.
                            educationalLevel.ClassLevels.Remove(item);
                            db.ClassLevels.Remove(item);
                        }
                    }

                    // Marks the level's own columns modified; the class level changes tracked
                    // above are saved by the same SaveChanges before the commit.
                    db.Entry(educationalLevel).State = System.Data.Entity.EntityState.Modified;
                    db.SaveChanges();
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    // Rethrows after the rollback, keeping the original message and passing the
                    // original as the inner exception.
                    throw new Exception(ex.Message, ex);
                }
            }
        }

        public EducationalLevelDetailFormVM LoadDetailForm(Int32 id)
        {

            var educationalLevel = db.EducationalLevels.Where(e => e.EducationalLevelId == id).FirstOrDefault();

            var model = new EducationalLevelDetailFormVM()
            {
                EducationalLevelId = educationalLevel.EducationalLevelId,
                Name = educationalLevel.Name,
                Detail = educationalLevel.Detail,
                NumberOfSchoolYears = educationalLevel.NumberOfSchoolYears,
                NumberOfSemestersPerSchoolYear = educationalLevel.NumberOfSemestersPerSchoolYear,
                IsActive = educationalLevel.IsActive,
            };

            foreach (var item in educationalLevel.ClassLevels.ToList())
            {
                model.EducationalLevelDetailFormDetailClassLevelVMs.Add(
                    new EducationalLevelDetailFormDetailClassLevelVM()
                    {
                        ClassLevelId = item.ClassLevelId,
                        Detail = item.Detail,
                        Name = item.Name,
                        ClassLevelOrder = item.ClassLevelOrder

                    });

            }

            return model;


        }

        /// <summary>
        /// IsDeletable queries by the posted EducationalLevelId through the detail form's own
        /// context, while the removal or deactivation happens in this service's context.
        /// </summary>
        public DeleteInfoVM DeleteEducationalLevel(EducationalLevelDetailFormVM model)
        {
            DeleteInfoVM del = new DeleteInfoVM();

            var educationalLevel = db.EducationalLevels.Where(e => e.EducationalLevelId == model.EducationalLevelId).FirstOrDefault();
            if (model.IsDeletable())
            {
                // Hard delete only when no school and no class level with class groups refers to
                // the level.
                db.EducationalLevels.Remove(educationalLevel);
                db.SaveChanges();
                del.Action = DeleteInfoAction.Deleted;
                del.Message = "Data Jenjang pendidikan " + educationalLevel.Name + " berhasil dihapus";
            }
            else
            {
                // Otherwise the level stays and is marked inactive, leaving its schools and class
                // groups pointing at it.
                educationalLevel.IsActive = false;
                db.Entry(educationalLevel).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                del.Action = DeleteInfoAction.Deactivated;
                del.Message = "Data Jenjang pendidikan " + educationalLevel.Name + " berhasil di-nonaktifkan";
            }

            return del;
        }





    }
}
