/*
 * Service operations behind the user access screens: creating, searching, loading, editing and
 * deleting users, together with the application modules each user may use. All queries and saves
 * go through one DatabaseContext held for the life of the service. Module grants travel as one row
 * per ModuleEnum value with an IsSelected flag. Create and edit turn the selected rows into
 * ApplicationModule entities looked up in the database, and LoadEditForm turns stored grants back
 * into rows.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Helper;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.UserAccessModule.Models;
using PagedList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace ClassLibrary.Service.UserAccessModule
{
    /// <summary>
    /// User Access
    /// </summary>
    public class UserAccessService
    {
        private DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Builds a new active user from the create form, stores a hash of the password, grants the
        /// modules whose rows are selected, and returns the new UserId.
        /// </summary>
        public int CreateNewUserAccess(UserAccessCreateVM model)
        {
            User user = new User();
            user.Email = model.Email;
            user.MobileNumber = model.MobileNumber;
            user.Name = model.Name;
            user.Password = Security.GetHashString(model.Password);
            user.TelephoneExtentionNumber = model.TelephoneExtentionNumber;
            user.Tittle = model.Tittle;
            user.UnitDivisionDepartment = model.UnitDivisionDepartment;
            user.WhatsAppNumber = model.WhatsAppNumber;
            user.IsActive = true;
            user.ApplicationModules = new List<ApplicationModule>();

            List<ModuleEnum> selectedModules = new List<ModuleEnum>();

            foreach (UserAccessCreateDetailApplicationModuleVM modulesModel in model.UserAccessCreateDetailApplicationModuleVMs)
            {
                if (modulesModel.IsSelected)
                {
                    selectedModules.Add(modulesModel.Module);
                }
            }

            // If no module is selected, the user keeps the empty list set above. Modules are
            // matched by enum value, so a selected module that has no ApplicationModules row is
            // not granted.
            if (selectedModules.Count() > 0)
            {
                user.ApplicationModules = db.ApplicationModules.Where(am => selectedModules.Contains(am.Module)).ToList();
            }


            db.Users.Add(user);
            db.SaveChanges();

            // Read after SaveChanges, once Entity Framework has written the database-generated key
            // back into the entity.
            return user.UserId;
        }

        /// <summary>
        /// Filters users by a substring of email and of name when those fields are non-empty,
        /// projects them into search rows with their modules, sorts them, and stores one page in
        /// model.Results.
        /// </summary>
        public UserAccessSearchFormVM GetUserAccess(UserAccessSearchFormVM model)
        {
            var data = db.Users.AsQueryable();

            if (!string.IsNullOrEmpty(model.Email))
            {
                data = data.Where(p => p.Email.Contains(model.Email));
            }            

            if (!string.IsNullOrEmpty(model.Name))
            {
                data = data.Where(p => p.Name.Contains(model.Name));
            }

            var results = data.Select(u => new UserAccessSearchDataVM
            {
                UserId = u.UserId,
                Email = u.Email,
                Name = u.Name,
                Tittle = u.Tittle,
                UnitDivisionDepartment = u.UnitDivisionDepartment,
                MobileNumber = u.MobileNumber,
                WhatsAppNumber = u.WhatsAppNumber,
                TelephoneExtentionNumber = u.TelephoneExtentionNumber,
                IsActive = u.IsActive,
                UserAccessSearchDataDetailApplicationModuleVMs = u.ApplicationModules.Select(am => new UserAccessSearchDataDetailApplicationModulesVM
                {
                    ApplicationModuleId = am.ApplicationModuleId,
                    Module = am.Module
                }).ToList()
            });

            // ShortOrder is matched against SortableColumn names; any other value, including null,
            // falls back to sorting by name. For example, "EmailAsc" sorts by email in ascending
            // order.
            if (model.ShortOrder == SortableColumn.NameAsc.ToString())
            {
                results = results.OrderBy(r => r.Name);
            }
            else if (model.ShortOrder == SortableColumn.EmailAsc.ToString())
            {
                results = results.OrderBy(r => r.Email);
            }
            else if (model.ShortOrder == SortableColumn.TittleAsc.ToString())
            {
                results = results.OrderBy(r => r.Tittle);
            }
            else if (model.ShortOrder == SortableColumn.UnitDivisionDepartmentAsc.ToString())
            {
                results = results.OrderBy(r => r.UnitDivisionDepartment);
            }
            else
            {
                results = results.OrderBy(r => r.Name);
            }

            // Ordering is applied first because paging an Entity Framework query needs a defined
            // order. PagedList treats CurrentPage as one-based.
            model.Results = results.ToPagedList(model.CurrentPage, model.PageSize);

            return model;
        }

        /// <summary>
        /// Reuses LoadEditForm for the lookup and module mapping, then copies every field except
        /// the passwords into the detail model, replacing the rows its constructor seeded.
        /// </summary>
        public UserAccessDetailVM LoadDetailForm(int id)
        {
            UserAccessEditVM editModel = this.LoadEditForm(id);
            UserAccessDetailVM model = new UserAccessDetailVM();
            model.Email = editModel.Email;
            model.IsActive = editModel.IsActive;
            model.MobileNumber = editModel.MobileNumber;
            model.Name = editModel.Name;
            model.TelephoneExtentionNumber = editModel.TelephoneExtentionNumber;
            model.Tittle = editModel.Tittle;
            model.UnitDivisionDepartment = editModel.UnitDivisionDepartment;
            model.UserId = editModel.UserId;
            model.WhatsAppNumber = editModel.WhatsAppNumber;
            model.UserAccessDetailDetailApplicationModuleVMs = new List<UserAccessDetailDetailApplicationModuleVM>();
            editModel.UserAccessEditDetailApplicationModuleVMs.ForEach(m =>
            {
                model.UserAccessDetailDetailApplicationModuleVMs.Add(new UserAccessDetailDetailApplicationModuleVM
                {
                    ApplicationModuleId = m.ApplicationModuleId,
                    IsSelected = m.IsSelected,
                    Module = m.Module
                });
            });

            return model;
        }

        /// <summary>
        /// Fills the edit form for user id, which must exist. It starts from the rows the
        /// constructor seeded, one per ModuleEnum value, and marks a row selected when the user
        /// already holds that module.
        /// </summary>
        public UserAccessEditVM LoadEditForm(int id)
        {
            UserAccessEditVM model = new UserAccessEditVM();
            User user = db.Users.Where(u => u.UserId == id).FirstOrDefault();
            model.UserId = user.UserId;
            model.Email = user.Email;
            model.Name = user.Name;
            model.Tittle = user.Tittle;
            model.UnitDivisionDepartment = user.UnitDivisionDepartment;
            model.MobileNumber = user.MobileNumber;
            model.WhatsAppNumber = user.WhatsAppNumber;
            model.TelephoneExtentionNumber = user.TelephoneExtentionNumber;
            model.IsActive = user.IsActive;

            // ApplicationModule
            List<UserAccessEditDetailApplicationModuleVM> userAccessEditDetailApplicationModules = new List<UserAccessEditDetailApplicationModuleVM>();
            foreach (UserAccessEditDetailApplicationModuleVM userAccessEditDetailApplicationModuleVM in model.UserAccessEditDetailApplicationModuleVMs)
            {
                ApplicationModule applicationModule =
                    user.ApplicationModules.Where(u => u.Module == userAccessEditDetailApplicationModuleVM.Module)
                    .FirstOrDefault();

                // Modules the user does not hold still get their database id, so EditUserAccess
                // can add them later. This expects an ApplicationModules row for every ModuleEnum
                // value. For example, with enum values A, B and C and the user holding B, there
                // are three rows and only B is selected.
                if (applicationModule == null)
                {
                    userAccessEditDetailApplicationModuleVM.ApplicationModuleId = db.ApplicationModules.Where(a => a.Module == userAccessEditDetailApplicationModuleVM.Module).FirstOrDefault().ApplicationModuleId;
                    userAccessEditDetailApplicationModuleVM.IsSelected = false;
                    userAccessEditDetailApplicationModules.Add(userAccessEditDetailApplicationModuleVM);
                }
                else
                {
                    userAccessEditDetailApplicationModuleVM.ApplicationModuleId = applicationModule.ApplicationModuleId;
                    userAccessEditDetailApplicationModuleVM.IsSelected = true;
                    userAccessEditDetailApplicationModules.Add(userAccessEditDetailApplicationModuleVM);
                }
            }
            model.UserAccessEditDetailApplicationModuleVMs = userAccessEditDetailApplicationModules;

            return model;
        }

        /// <summary>
        /// Saves the edit form onto the stored user and reconciles module grants by id. Only
        /// changes are applied, and grants whose selection already matches the database are left
        /// untouched.
        /// </summary>
        public void EditUserAccess(UserAccessEditVM model)
        {
            User user = db.Users.Where(u => u.UserId == model.UserId).FirstOrDefault();
            // Loads the current grants explicitly, so the comparison below sees the stored set.
            db.Entry(user).Collection(u => u.ApplicationModules).Load();

            user.Email = model.Email;
            user.MobileNumber = model.MobileNumber;
            user.Name = model.Name;
            // A blank password keeps the existing hash; otherwise the new password is hashed.
            user.Password = string.IsNullOrEmpty(model.Password) ? user.Password : Security.GetHashString(model.Password);
            user.TelephoneExtentionNumber = model.TelephoneExtentionNumber;
            user.Tittle = model.Tittle;
            user.UnitDivisionDepartment = model.UnitDivisionDepartment;
            user.WhatsAppNumber = model.WhatsAppNumber;
            user.IsActive = model.IsActive;

            //ApplicationModules
            List<int> removeApplicationModuleIds = new List<int>();
            List<int> addApplicationModuleIds = new List<int>();

            // Example: the stored grants are ids 1 and 2 and the form selects 2 and 3. Then 1 goes
            // to the remove list, 3 goes to the add list, and 2 is left as is.
            foreach (UserAccessEditDetailApplicationModuleVM detail in model.UserAccessEditDetailApplicationModuleVMs)
            {
                var existing = user.ApplicationModules.Any(am => am.ApplicationModuleId == detail.ApplicationModuleId);
                if (detail.IsSelected)
                {
                    if (!existing)
                    {
                        addApplicationModuleIds.Add(detail.ApplicationModuleId);
                    }
                }
                else if (existing)
                {
                    removeApplicationModuleIds.Add(detail.ApplicationModuleId);
                }
            }

            if (removeApplicationModuleIds.Count() > 0)
            {
                // Entities fetched from the same context are the tracked instances already in the
                // collection, so Remove finds them by reference.
                db.ApplicationModules.Where(am => removeApplicationModuleIds.Contains(am.ApplicationModuleId)).ToList().ForEach(am =>
                {
                    user.ApplicationModules.Remove(am);
                });
            }

            if (addApplicationModuleIds.Count() > 0)
            {
                db.ApplicationModules.Where(am => addApplicationModuleIds.Contains(am.ApplicationModuleId)).ToList().ForEach(am =>
                {
                    user.ApplicationModules.Add(am);
                });
            }

            // Marks the user's fields as modified; SaveChanges picks up the grant changes from the
            // tracked collection.
            db.Entry(user).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();
        }

        /// <summary>
        /// Deletes the user when IsDeletable finds no payment or payment cancellation linked to
        /// them; otherwise keeps the row and sets IsActive to false. The check runs on the model's
        /// own context using model.UserId.
        /// </summary>
        public void DeleteUserAccess(UserAccessDetailVM model)
        {
            User user = db.Users.Where(u => u.UserId == model.UserId).FirstOrDefault();
            if (model.IsDeletable())
            {
                db.Users.Remove(user);
                db.SaveChanges();
            }
            else
            {
                user.IsActive = false;
                db.Entry(user).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();
            }
        }
    }
}
