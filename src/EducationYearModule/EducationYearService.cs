/*
 * Reads and writes education year records, each tied to a school and holding class groups per
 * class level, through one database context kept for the life of the service. Search builds a
 * filtered query, projects nested class level and class group lists, and pages the result. Create
 * and edit each have a load step that fills a view model and a save step that writes it. The
 * create form is reloaded repeatedly to resize each level's detail rows to a requested count
 * before CreateEducationYear turns those rows into class groups. A separate load/save pair manages
 * the class groups of one level within one year.
 */
using ClassLibrary.Entities.DataAccessLayer;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;
using ClassLibrary.Service.Models;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.EducationYearModule.Models;

namespace ClassLibrary.Service.EducationYearModule
{
    public class EducationYearService
    {
        /// <summary>
        /// The context is created with the service and shared by every method. Entities loaded in
        /// one call stay tracked for later calls on the same instance, and SaveChanges in any
        /// method writes every pending change held in it.
        /// </summary>
        DatabaseContext db = new DatabaseContext();
        public EducationYearSearchFormVM GetEducationYear(EducationYearSearchFormVM model)
        {
            var educationyears = db.EducationYears.AsQueryable();
            // With only YearFrom set, YearFrom must match exactly. With only YearTo set, YearTo
            // must match exactly. With both set, the year must lie inside the range: 2019 to 2021
            // matches a 2020/2021 year but not a 2018/2019 one.
            if (model.YearFrom != null && model.YearTo == null)
            {
                educationyears = educationyears.Where(ey => ey.YearFrom == model.YearFrom);
            }
            if (model.YearTo != null && model.YearFrom == null)
            {
                educationyears = educationyears.Where(ey => ey.YearTo == model.YearTo);
            }
            if (model.YearTo != null && model.YearFrom != null)
            {
                educationyears = educationyears.Where(ey => ey.YearFrom >= model.YearFrom && ey.YearTo <= model.YearTo);
            }
            if (model.SchoolId != null)
            {
                educationyears = educationyears.Where(ey => ey.School.SchoolId == model.SchoolId);
            }
            // Each row gets every class level of its school's educational level. Under each level
            // are only the class groups of this education year, so a level with no groups still
            // appears, with an empty list.
            var data = educationyears.Select(e => new EducationYearSearchDataVM()
            {
                EducationYearId = e.EducationYearId,
                MonthFrom = e.MonthFrom,
                MonthTo = e.MonthTo,
                School = e.School,
                YearFrom = e.YearFrom,
                YearTo = e.YearTo,
                IsActive = e.IsActive,
                ClassLevels = db.ClassLevels.Where(cl => cl.EducationalLevel.EducationalLevelId == e.School.EducationalLevel.EducationalLevelId).Select(cl => new EducationYearSearchDataDetailClassLevelVM
                {
                    ClassLevelOrder = cl.ClassLevelOrder,
                    Name = cl.Name,
                    ClassGroups = db.ClassGroups.Where(cg => cg.ClassLevel.ClassLevelId == cl.ClassLevelId && cg.EducationYear.EducationYearId == e.EducationYearId).Select(cg => new EducationYearSearchDataDetailClassLevelDetailClassGroupVM
                    {
                        ClassGroupName = cg.ClassGroupName
                    }).ToList()
                }).ToList()

            }).OrderBy(r => new { r.School.SchoolId, r.YearFrom, r. MonthFrom });

            // Paging is applied to the query, so only the requested page is loaded. PagedList
            // takes a 1-based page number.
            model.Results = data.ToPagedList(model.CurrentPage, model.PageSize);
            return (model);
        }

        public EducationYearCreateFromVM LoadCreateForm(EducationYearCreateFromVM model)
        {          
            // Picks the class levels whose educational level lists the school with model.SchoolId
            // among its schools.
            var ClassLevels = db.ClassLevels.Where(cl => cl.EducationalLevel.Schools.Contains(db.Schools.Where(s => s.SchoolId == model.SchoolId).ToList().FirstOrDefault()));
            // An empty list means first load: one entry with a null count is added per class level
            // for the user to fill in. On later loads each level's detail rows are resized to its
            // count instead.
            if (model.EducationYearCreateFromClassLevelCountVMs.Count() <= 0)
            {
                foreach (var cl in ClassLevels.ToList())
                {
                    model.EducationYearCreateFromClassLevelCountVMs.Add(new EducationYearCreateFromClassLevelCountVM { ClassLevelId = cl.ClassLevelId, ClassLevelCount = null });
                }
            }
            else {
                for (int i = 0; i < model.EducationYearCreateFromClassLevelCountVMs.Count; i++)
                {
                    // Example: a count of 3 with 1 row adds 2 empty rows, and a count of 1 with 3
                    // rows removes index 1 twice. A null count never equals the row count, but it
                    // also stops both the adding loop and the removing loop, so the rows stay as
                    // they are.
                    if (model.EducationYearCreateFromClassLevelCountVMs[i].EducationYearCreateFromClassLevelDetailVMs.Count() != model.EducationYearCreateFromClassLevelCountVMs[i].ClassLevelCount)
                    {
                        // Rows already there are kept: only the missing ones are added, and rows
                        // past a lowered count are dropped.
                        for (int z = model.EducationYearCreateFromClassLevelCountVMs[i].EducationYearCreateFromClassLevelDetailVMs.Count(); z < model.EducationYearCreateFromClassLevelCountVMs[i].ClassLevelCount; z++)
                        {
                            model.EducationYearCreateFromClassLevelCountVMs[i].EducationYearCreateFromClassLevelDetailVMs.Add(new EducationYearCreateFromClassLevelDetailVM { });
                        }
                        while (model.EducationYearCreateFromClassLevelCountVMs[i].EducationYearCreateFromClassLevelDetailVMs.Count() > model.EducationYearCreateFromClassLevelCountVMs[i].ClassLevelCount)
                        {
                            // Removing at the index equal to the count always drops the first row
                            // past the limit, so the earlier rows keep their places and contents.
                            model.EducationYearCreateFromClassLevelCountVMs[i].EducationYearCreateFromClassLevelDetailVMs.RemoveAt(model.EducationYearCreateFromClassLevelCountVMs[i].ClassLevelCount.Value);
                        }
                    }
                }
            }
            
            return (model);
        }

        public int CreateEducationYear(EducationYearCreateFromVM model)
        {
            // Null months and years become 0 through GetValueOrDefault. A new year always starts
            // active. The school is looked up by id.
            EducationYear educationyear = new EducationYear
            {
                IsActive = true,
                MonthFrom = model.MonthFrom.GetValueOrDefault(),
                MonthTo = model.MonthTo.GetValueOrDefault(),
                School = db.Schools.Where(s => s.SchoolId == model.SchoolId).FirstOrDefault(),
                YearFrom = model.YearFrom.GetValueOrDefault(),
                YearTo = model.YearTo.GetValueOrDefault(),
            };
            educationyear.ClassGroups = new List<ClassGroup>();
            // One class group is made for each detail row, named from that row and tied to the
            // row's class level. The groups hang off the year's collection, so adding the year and
            // calling SaveChanges once inserts the year and all its groups together.
            foreach (var item in model.EducationYearCreateFromClassLevelCountVMs)
            {
                foreach (var detail in item.EducationYearCreateFromClassLevelDetailVMs)
                {
                    educationyear.ClassGroups.Add(new ClassGroup
                    {
                        ClassGroupName = detail.ClassGroupName,
                        ClassLevel = db.ClassLevels.Where(cl => cl.ClassLevelId == item.ClassLevelId).FirstOrDefault()
                    }); 
                }
            }
            db.EducationYears.Add(educationyear);
            db.SaveChanges();
            // The id is assigned by the database during SaveChanges, so it is read only after the
            // save.
            return educationyear.EducationYearId;
        }

        public EducationYearEditFromVM LoadEditForm(int id)
        {
            EducationYear educationyear = db.EducationYears.Where(ey => ey.EducationYearId == id).FirstOrDefault();
            EducationYearEditFromVM model = new EducationYearEditFromVM()
            {
                EducationYearId = educationyear.EducationYearId,
                MonthFrom = educationyear.MonthFrom,
                MonthTo = educationyear.MonthTo,
                SchoolId = educationyear.School.SchoolId,
                YearFrom = educationyear.YearFrom,
                YearTo = educationyear.YearTo,
                IsActive = educationyear.IsActive
            };
            // The year's class groups are sorted by level name and then group name. ClassLevels
            // lists every level of the school's educational level, including levels with no group
            // yet.
            model.EducationYearEditFromDetailClassGroupVMs = db.ClassGroups.Where(c => c.EducationYear.EducationYearId == educationyear.EducationYearId).Select(cg => new EducationYearEditFromDetailClassGroupVM
            {
                ClassGroupName = cg.ClassGroupName,
                ClassLevelName = cg.ClassLevel.Name,
                ClassGroupId = cg.ClassGroupId,
                ClassLevelId = cg.ClassLevel.ClassLevelId
            }).OrderBy(a => new { a.ClassLevelName, a.ClassGroupName}).ToList();
            model.ClassLevels = db.ClassLevels.Where(cl => cl.EducationalLevel.EducationalLevelId == educationyear.School.EducationalLevel.EducationalLevelId).ToList();
            return model;


        }

        /// <summary>
        /// Only the months, years and IsActive are copied; the school and class groups stay as
        /// stored. A null month or year is saved as 0.
        /// </summary>
        public int EditSave(EducationYearEditFromVM model)
        {
            EducationYear educationyear = db.EducationYears.Where(e => e.EducationYearId == model.EducationYearId).FirstOrDefault();
            educationyear.MonthFrom = model.MonthFrom.GetValueOrDefault();
            educationyear.MonthTo = model.MonthTo.GetValueOrDefault();
            educationyear.YearFrom = model.YearFrom.GetValueOrDefault();
            educationyear.YearTo = model.YearTo.GetValueOrDefault();
            educationyear.IsActive = model.IsActive;
            db.Entry(educationyear).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();
            return educationyear.EducationYearId;
        }

        public EducationYearDetailFromVM LoadDetailForm(int id)
        {
            // Matches LoadEditForm except that it also carries the School entity itself, which
            // Delete later reads for its message, and it leaves out ClassGroupId.
            EducationYear educationyear = db.EducationYears.Where(ey => ey.EducationYearId == id).FirstOrDefault();
            EducationYearDetailFromVM model = new EducationYearDetailFromVM()
            {
                EducationYearId = educationyear.EducationYearId,
                MonthFrom = educationyear.MonthFrom,
                MonthTo = educationyear.MonthTo,
                School = educationyear.School,
                YearFrom = educationyear.YearFrom,
                YearTo = educationyear.YearTo,
                IsActive = educationyear.IsActive,
                SchoolId = educationyear.School.SchoolId

            };
            model.EducationYearDetailFormClassGroupVMs = db.ClassGroups.Where(c => c.EducationYear.EducationYearId == educationyear.EducationYearId).Select(cg => new EducationYearDetailFormClassGroupVM
            {
                ClassGroupName = cg.ClassGroupName,
                ClassLevelName = cg.ClassLevel.Name,
                ClassLevelId = cg.ClassLevel.ClassLevelId
            }).OrderBy(a => new { a.ClassLevelName, a.ClassGroupName }).ToList();
            model.ClassLevels = db.ClassLevels.Where(cl => cl.EducationalLevel.EducationalLevelId == educationyear.School.EducationalLevel.EducationalLevelId).ToList();
            return model;
        }
        public DeleteInfoVM Delete(EducationYearDetailFromVM model)
        {
            DeleteInfoVM info = new DeleteInfoVM();
            // Single throws when no record, or more than one, has this id, unlike the
            // FirstOrDefault lookups in the other methods.
            EducationYear educationyear = db.EducationYears.Single(ey => ey.EducationYearId == model.EducationYearId);

            // Whether removal is allowed is decided by the model itself. When it is not, the
            // record stays and only IsActive is cleared, reported as Deactivated.
            if (model.IsDeletable()) 
            {
                
                db.EducationYears.Remove(educationyear);
                db.SaveChanges();
                info.Action = DeleteInfoAction.Deleted;
                // The message is built from the incoming model, so model.School must be filled, as
                // LoadDetailForm does.
                info.Message = "Data (" + model.School.Name + " " + model.EducationYearName + ") berhasil dihapus";
            }
            else 
            {

                educationyear.IsActive = false;
                db.Entry(educationyear).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
                info.Action = DeleteInfoAction.Deactivated;
                info.Message = "Data berhasil di-nonaktifkan";
            }
            return info;
        }

        public EducationYearManageClassGroupFromVM LoadManageClassgroupForm(int EducationYearId, int ClassLevelId)
        {
            EducationYear educationyear = db.EducationYears.Where(ey => ey.EducationYearId == EducationYearId).FirstOrDefault();
            ClassLevel classlevel = db.ClassLevels.Where(cl => cl.ClassLevelId == ClassLevelId).FirstOrDefault();
            // The stored months are turned into display text through EnumHelper over MonthEnum.
            // The school and level are shown by name only.
            EducationYearManageClassGroupFromVM model = new EducationYearManageClassGroupFromVM()
            {
                EducationYearId = educationyear.EducationYearId,
                MonthFrom = ClassLibrary.Entities.Helper.EnumHelper<MonthEnum>.GetDisplayValue(educationyear.MonthFrom),
                MonthTo = ClassLibrary.Entities.Helper.EnumHelper<MonthEnum>.GetDisplayValue(educationyear.MonthTo),
                SchoolName = educationyear.School.Name,
                YearFrom = educationyear.YearFrom,
                YearTo = educationyear.YearTo,
                IsActive = educationyear.IsActive,
                ClassLevelName = classlevel.Name,
                ClassLevelId = classlevel.ClassLevelId,

            };
            // Only groups of this year and this level are listed. ClassGroupNameOld keeps the
            // stored name beside the editable one, and IsDeleteRequsted starts false for each row.
            model.EducationYearManageClassGroupFromDetailClassGroupVMs = db.ClassGroups.Where(c => c.EducationYear.EducationYearId == educationyear.EducationYearId && c.ClassLevel.ClassLevelId == ClassLevelId).Select(cg => new EducationYearManageClassGroupFromDetailClassGroupVM
            {
                ClassGroupName = cg.ClassGroupName,
                ClassGroupId = cg.ClassGroupId,
                IsDeleteRequsted = false,
                ClassGroupNameOld = cg.ClassGroupName
            }).OrderBy(a => new { a.ClassGroupName }).ToList();
            return model;
        }

        public EducationYearManageClassGroupFromVM LoadManageClassgroupSave(EducationYearManageClassGroupFromVM model)
        {
            ClassLevel classlevel = db.ClassLevels.Where(cl => cl.ClassLevelId == model.ClassLevelId).FirstOrDefault();
            EducationYear educationyear = db.EducationYears.Where(ey => ey.EducationYearId == model.EducationYearId).FirstOrDefault();
            // Each row is handled by its id and delete flag, and everything is written by the
            // single SaveChanges at the end.
            foreach (var item in model.EducationYearManageClassGroupFromDetailClassGroupVMs)
            {
                // An id of 0 marks a row that is not yet stored. If such a row is also marked for
                // deletion, as when it was added and then removed in the form before saving,
                // nothing is written for it.
                if (item.ClassGroupId == 0)
                {
                    if (item.IsDeleteRequsted == false)
                    {
                        db.ClassGroups.Add(new ClassGroup()
                        {
                            ClassGroupName = item.ClassGroupName,
                            ClassLevel = classlevel,
                            EducationYear = educationyear
                        });
                    }
                }
                else 
                {
                    var classgroupdb = db.ClassGroups.Where(cg => cg.ClassGroupId == item.ClassGroupId).FirstOrDefault();
                    if (item.IsDeleteRequsted == true)
                    {
                        // A class group that is already gone needs no removal.
                        if (classgroupdb != null)
                        {
                            db.ClassGroups.Remove(classgroupdb);
                        }
                    }
                    else
                    {
                        // The name is written even when it has not changed. Setting the state to
                        // Modified marks every property of the group for update.
                        classgroupdb.ClassGroupName = item.ClassGroupName;
                        db.Entry(classgroupdb).State = System.Data.Entity.EntityState.Modified;
                    }
                }
            }
            db.SaveChanges();
            // The model comes back as given: groups added in this call still show id 0 in it.
            return model;
        }
    }
}
