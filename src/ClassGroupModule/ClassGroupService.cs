/*
 * Reads, creates and updates class groups through one database context per service instance.
 * GetClassGroup narrows a query with optional name, level and year filters, turns the rows into
 * search rows, sorts them by name and stores one page back on the same form model. Create and edit
 * both look up the chosen level and year by id, attach them, save, and return the group's id.
 * LoadEditForm fills the edit form that EditSave later writes back.
 */
using System;
using System.Linq;
using Microsoft.Owin.Security;
using System.Security.Claims;
using ClassLibrary.Service.ClassGroupModule.Models;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using PagedList;

namespace ClassLibrary.Service.ClassGroupModule
{
	public class ClassGroupService
	{
		DatabaseContext db = new DatabaseContext();

		public ClassGroupSearchFormVM GetClassGroup(ClassGroupSearchFormVM model)
		{
			IQueryable<ClassGroup> query = db.ClassGroups;

			// Filter
			if (!String.IsNullOrEmpty(model.ClassGroupName))
			{
				// Contains matches part of a name, so "A" matches both "X-A" and "XA-2".
				query = query.Where(cg => cg.ClassGroupName.Contains(model.ClassGroupName));
			}

			if (model.ClassLevelId.HasValue)
			{
				query = query.Where(cg => cg.ClassLevel.ClassLevelId == model.ClassLevelId);
			}
			if (model.EducationYearId.HasValue)
			{
				query = query.Where(cg => cg.EducationYear.EducationYearId == model.EducationYearId);
			}



			// Conversion
			var data = query.Select(cg => new ClassGroupSearchDataVM
			{
				ClassGroupId = cg.ClassGroupId,
				ClassGroupName = cg.ClassGroupName,
				ClassLevel = cg.ClassLevel,
				EducationYear = cg.EducationYear
			});

			//Order 
			data = data.OrderBy(r => r.ClassGroupName);

			// Sorting has to happen before ToPagedList, because paging takes the page from the
			// sorted query.
			model.Results = data.ToPagedList(model.CurrentPage, model.PageSize);

			return model;
		}

		public int CreateClassGroup(ClassGroupCreateFormVM model)
		{
			var cg = new ClassGroup()
			{
				ClassGroupName = model.ClassGroupName,
				ClassLevel = db.ClassLevels.Where(cl => cl.ClassLevelId == model.ClassLevelId).FirstOrDefault(),
				EducationYear = db.EducationYears.Where(ey => ey.EducationYearId == model.EducationYearId).FirstOrDefault()
			};
			db.ClassGroups.Add(cg);

			db.SaveChanges();

			// The id is read after SaveChanges, once the database has assigned it.
			return cg.ClassGroupId;
		}

		public ClassGroupEditFormVM LoadEditForm(int id)
		{
			var cg = db.ClassGroups.Where(g => g.ClassGroupId == id).FirstOrDefault();

			return new ClassGroupEditFormVM
			{
				ClassGroupId = cg.ClassGroupId,
				ClassGroupName = cg.ClassGroupName,
				ClassLevelId = cg.ClassLevel.ClassLevelId,
				EducationYearId = cg.EducationYear.EducationYearId
			};
		}

		public int EditSave(ClassGroupEditFormVM model)
		{
			var cg = new ClassGroup()
			{
				ClassGroupId = model.ClassGroupId,
				ClassGroupName = model.ClassGroupName
			};

			// Attaches a stub with only id and name as modified; ClassGroup has no other scalar
			// columns, and its level and year are set below.
			db.Entry(cg).State = System.Data.Entity.EntityState.Modified;
			// Loading the current level and year first lets the context see the change from the
			// old references to the new ones when it saves.
			db.Entry(cg).Reference(m => m.ClassLevel).Load();
			db.Entry(cg).Reference(m => m.EducationYear).Load();

			cg.ClassLevel = db.ClassLevels.Where(cl => cl.ClassLevelId == model.ClassLevelId).FirstOrDefault();
			cg.EducationYear = db.EducationYears.Where(ey => ey.EducationYearId == model.EducationYearId).FirstOrDefault();

			db.SaveChanges();

			return cg.ClassGroupId;
		}

	}
}
