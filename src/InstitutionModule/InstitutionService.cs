/*
 * Reads and writes the single institution record and its branches through one DatabaseContext kept
 * for the service's lifetime, copying between entities and form view models. Institution reads
 * take the first Institution row the query returns, and branch methods look rows up by
 * InstitutionBranchId. Edit saves mark the entry Modified before SaveChanges, so every mapped
 * column is written. Branch removal asks the detail view model whether any School references the
 * branch, deleting it if none does and otherwise clearing IsActive.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.InstitutionModule.Models;
using ClassLibrary.Service.Models;
using System.Data.Entity;
using System.Linq;

namespace ClassLibrary.Service.InstitutionModule
{
    public class InstitutionService
    {
        /// <summary>
        /// One context per service instance, shared by every method, so entities loaded by one call
        /// stay tracked for later calls on the same instance.
        /// </summary>
        DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Copies the institution's fields, then appends one branch view model per related branch,
        /// inactive branches included with their IsActive flag. Needs at least one Institution row
        /// and a non-null branch list on the new view model.
        /// </summary>
        public InstitutionDetailFormVM GetInstitution()
        {
            // Loads every Institution row into memory and keeps the first; LoadEditInstitutionForm
            // and CreateInstitutionBranch pick their institution the same way.
            Institution i = db.Institutions.ToList().FirstOrDefault();
            InstitutionDetailFormVM model = new InstitutionDetailFormVM()
            {
                Address = i.Address,
                City = i.City,
                District = i.District,
                Email = i.Email,
                Fax = i.Fax,
                InstitutionId = i.InstitutionId,
                InstitutionName = i.InstitutionName,
                PostalCode = i.PostalCode,
                Province = i.Province,
                Region = i.Region,
                Telephone = i.Telephone,
                Website = i.Website
            };
            foreach (InstitutionBranch branch in i.InstitutionBranches)
            {
                model.InstitutionDetailFormDetailInstitutionBranchVMs
                    .Add(new InstitutionDetailFormDetailInstitutionBranchVM
                    {
                        Address = branch.Address,
                        City = branch.City,
                        District = branch.District,
                        Email = branch.Email,
                        Fax = branch.Fax,
                        InstitutionBranchId = branch.InstitutionBranchId,
                        InstitutionBranchName = branch.InstitutionBranchName,
                        PostalCode = branch.PostalCode,
                        Province = branch.Province,
                        Region = branch.Region,
                        Telephone = branch.Telephone,
                        Website = branch.Website,
                        IsActive = branch.IsActive
                    });
            }
            return model;
        }

        /// <summary>
        /// Same first-row lookup as GetInstitution, mapped to the edit form without branches;
        /// InstitutionId is carried so EditInstitutionSave can find the row again.
        /// </summary>
        public InstitutionEditFormVM LoadEditInstitutionForm()
        {
            Institution i = db.Institutions.ToList().FirstOrDefault();
            return new InstitutionEditFormVM()
            {
                Address = i.Address,
                City = i.City,
                District = i.District,
                Email = i.Email,
                Fax = i.Fax,
                InstitutionId = i.InstitutionId,
                InstitutionName = i.InstitutionName,
                PostalCode = i.PostalCode,
                Province = i.Province,
                Region = i.Region,
                Telephone = i.Telephone,
                Website = i.Website
            };
        }

        /// <summary>
        /// Finds the row by the form's InstitutionId and copies every editable field onto it. The
        /// id itself is never copied, so the form cannot move the edit to another row, and the id
        /// must match an existing row.
        /// </summary>
        public void EditInstitutionSave(InstitutionEditFormVM model)
        {
            Institution i = db.Institutions.Where(inst => inst.InstitutionId == model.InstitutionId).FirstOrDefault();

            i.Address = model.Address;
            i.City = model.City;
            i.District = model.District;
            i.Email = model.Email;
            i.Fax = model.Fax;
            i.InstitutionName = model.InstitutionName;
            i.PostalCode = model.PostalCode;
            i.Province = model.Province;
            i.Region = model.Region;
            i.Telephone = model.Telephone;
            i.Website = model.Website;

            // The entity is already tracked, so this marks all its properties modified and
            // SaveChanges writes every column, not only the changed ones.
            db.Entry(i).State = EntityState.Modified;
            db.SaveChanges();
        }

        /// <summary>
        /// Creates an active branch tied to the first Institution row and returns its key, read
        /// from the entity after SaveChanges, which is when the saved id is available on it.
        /// </summary>
        public int CreateInstitutionBranch(InstitutionBranchCreateFormVM model)
        {
            InstitutionBranch newInstitutionBranch = new InstitutionBranch()
            {
                Address = model.Address,
                City = model.City,
                District = model.District,
                Email = model.Email,
                Fax = model.Fax,
                InstitutionBranchName = model.InstitutionBranchName,
                PostalCode = model.PostalCode,
                Province = model.Province,
                Region = model.Region,
                Telephone = model.Telephone,
                Website = model.Website,
                Institution = db.Institutions.ToList().FirstOrDefault(),
                IsActive = true,
            };

            db.InstitutionBranches.Add(newInstitutionBranch);

            db.SaveChanges();

            return newInstitutionBranch.InstitutionBranchId;
        }

        /// <summary>
        /// Looks the branch up by id and copies its fields plus the Institution entity reference,
        /// which the edit form carries back to InstitutionBranchEditSave. The id must exist.
        /// </summary>
        public InstitutionBranchEditFormVM LoadInstitutionBranchEditForm(int id)
        {
            InstitutionBranch ib = db.InstitutionBranches.Where(branch => branch.InstitutionBranchId == id).FirstOrDefault();

            return new InstitutionBranchEditFormVM()
            {
                Address = ib.Address,
                City = ib.City,
                District = ib.District,
                Email = ib.Email,
                Fax = ib.Fax,
                Institution = ib.Institution,
                InstitutionBranchId = ib.InstitutionBranchId,
                InstitutionBranchName = ib.InstitutionBranchName,
                PostalCode = ib.PostalCode,
                Province = ib.Province,
                Region = ib.Region,
                Telephone = ib.Telephone,
                Website = ib.Website,
                IsActive = ib.IsActive
            };
        }

        /// <summary>
        /// Does not load the row: it builds a new entity from the form and attaches it as Modified,
        /// so the form's InstitutionBranchId picks the row and every column, IsActive included, is
        /// overwritten with the form's values, null ones too. This service's context must not
        /// already track a branch with the same key, or the attach fails.
        /// </summary>
        public void InstitutionBranchEditSave(InstitutionBranchEditFormVM model)
        {
            InstitutionBranch ib = new InstitutionBranch
            {
                Address = model.Address,
                City = model.City,
                District = model.District,
                Email = model.Email,
                Fax = model.Fax,
                InstitutionBranchId = model.InstitutionBranchId,
                InstitutionBranchName = model.InstitutionBranchName,
                PostalCode = model.PostalCode,
                Province = model.Province,
                Region = model.Region,
                Telephone = model.Telephone,
                Website = model.Website,
                Institution = model.Institution,
                IsActive = model.IsActive
            };

            db.Entry(ib).State = EntityState.Modified;
            db.SaveChanges();
        }

        /// <summary>
        /// Same lookup and mapping as LoadInstitutionBranchEditForm, returning the detail form
        /// whose IsDeletable decides the outcome of InstitutionBranchDelete.
        /// </summary>
        public InstitutionBranchDetailFormVM LoadInstitutionBranchDetailForm(int id)
        {
            InstitutionBranch ib = db.InstitutionBranches.Where(branch => branch.InstitutionBranchId == id).FirstOrDefault();

            return new InstitutionBranchDetailFormVM()
            {
                Address = ib.Address,
                City = ib.City,
                District = ib.District,
                Email = ib.Email,
                Fax = ib.Fax,
                Institution = ib.Institution,
                InstitutionBranchId = ib.InstitutionBranchId,
                InstitutionBranchName = ib.InstitutionBranchName,
                PostalCode = ib.PostalCode,
                Province = ib.Province,
                Region = ib.Region,
                Telephone = ib.Telephone,
                Website = ib.Website,
                IsActive = ib.IsActive
            };
        }

        /// <summary>
        /// Removes the branch only when no School points at it; otherwise it keeps the row and sets
        /// IsActive to false. Action tells the caller which happened, and Message names the branch,
        /// read from the in-memory entity after the save.
        /// </summary>
        public DeleteInfoVM InstitutionBranchDelete(InstitutionBranchDetailFormVM model)
        {
            DeleteInfoVM deleteInfoVM = new DeleteInfoVM();

            InstitutionBranch ib = db.InstitutionBranches.Where(branch => branch.InstitutionBranchId == model.InstitutionBranchId).FirstOrDefault();

            // IsDeletable runs on the model's own DatabaseContext and counts Schools by the
            // model's InstitutionBranchId, not by the loaded entity.
            if(model.IsDeletable())
            {
                db.InstitutionBranches.Remove(ib);
                db.SaveChanges();
                deleteInfoVM.Message = "Data cabang yayasan / lembaga " + ib.InstitutionBranchName + " berhasil dihapus.";
                deleteInfoVM.Action = DeleteInfoAction.Deleted;
            } 
            else
            {
                // The row has to stay because schools still reference it, so only IsActive
                // changes.
                ib.IsActive = false;
                db.Entry(ib).State = EntityState.Modified;
                db.SaveChanges();
                deleteInfoVM.Message = "Data cabang yayasan / lembaga " + ib.InstitutionBranchName + " berhasil di-nonaktifkan.";
                deleteInfoVM.Action = DeleteInfoAction.Deactivated;
            }

            return deleteInfoVM;
        }

    }
}
