/*
 * Manages student records. It searches with filters, sorting and paging, creates, edits and shows
 * students, deletes or deactivates them, and imports them in bulk from an Excel sheet through
 * EPPlus. Every method uses one DatabaseContext owned by the service instance, so entities tracked
 * in one call stay tracked for later calls on that instance. For import,
 * GetExcelImportStudentTemplate builds the expected header row and ImportStudentValidate compares
 * an upload's headers with it. ImportStudentSave reads each data row, validates it as a
 * StudentCreateFormVM, saves it through CreateStudent and returns the sheet with a result written
 * into column N.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Helper;
using ClassLibrary.Service.StudentModule.Models;
using OfficeOpenXml;
using PagedList;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ClassLibrary.Service.Models;
using OfficeOpenXml.Style;
using System.IO;
using System.Drawing;

namespace ClassLibrary.Service.StudentModule
{
    public class StudentService
    {
        /// <summary>
        /// One context per service instance. Entities added or attached by any method remain
        /// tracked until the instance is discarded.
        /// </summary>
        private DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Builds the query step by step, adding a filter only for each criterion that is not null,
        /// so an empty model lists all students. Name matches on a substring. The two numbers match
        /// on equality after lowering both sides. Nothing reaches the database until ToPagedList,
        /// which counts the rows and fetches one page.
        /// </summary>
        public StudentSearchFormVM GetStudent(StudentSearchFormVM model)
        {
            IQueryable<Student> studentQueryable = db.Students.AsQueryable();

            if (model.Name != null)
            {
                studentQueryable = studentQueryable.Where(s => s.Name.Contains(model.Name));
            }

            if (model.IdentificationNumber != null)
            {
                studentQueryable = studentQueryable.Where(s => s.IdentificationNumber.ToLower() == model.IdentificationNumber.ToLower());
            }

            if (model.NationalIdentificationNumber != null)
            {
                studentQueryable = studentQueryable.Where(s => s.NationalIdentificationNumber.ToLower() == model.NationalIdentificationNumber.ToLower());
            }


            // Projects to the search view model before sorting, so the sort and paging work on
            // these fields. Some OrderBy is always applied below because Entity Framework will not
            // page with Skip over an unordered query.
            var search = studentQueryable.Select(s => new StudentSearchDataVM()
            {
                StudentId = s.StudentId,
                Address = s.Address,
                BiologicalMotherName = s.BiologicalMotherName,
                BirthDate = s.BirthDate,
                PlaceOfBirth = s.PlaceOfBirth,
                NationalIdentificationNumber = s.NationalIdentificationNumber,
                City = s.City,
                District = s.District,
                Gender = s.Gender,
                IdentificationNumber = s.IdentificationNumber,
                Name = s.Name,
                PostalCode = s.PostalCode,
                Province = s.Province,
                Region = s.Region,
                IsActive = s.IsActive

            });

            // ShortOrder is compared with the enum member names as text. For example,
            // "IdentificationNumberAsc" sorts by NIS; any other value, including null, falls back
            // to sorting by name.
            if (model.ShortOrder == SortableColumn.NameAsc.ToString())
            {
                search = search.OrderBy(r => r.Name);
            }
            else if (model.ShortOrder == SortableColumn.IdentificationNumberAsc.ToString())
            {
                search = search.OrderBy(r => r.IdentificationNumber);
            }
            else if (model.ShortOrder == SortableColumn.NationalIdentificationNumberAsc.ToString())
            {
                search = search.OrderBy(r => r.NationalIdentificationNumber);
            }
            else
            {
                search = search.OrderBy(r => r.Name);
            }

            // CurrentPage and PageSize go straight to PagedList. For example, page 2 with size 10
            // returns rows 11 to 20 of the sorted result.
            model.Results = search.ToPagedList(model.CurrentPage, model.PageSize);

            return model;
        }

        /// <summary>
        /// Copies the form into a new student that always starts active and returns the key the
        /// database assigned. It does not run the form's validation itself; ImportStudentSave
        /// validates before calling it.
        /// </summary>
        public int CreateStudent(StudentCreateFormVM model)
        {
            // StudentId 0 marks a new row. After SaveChanges the entity holds the assigned key,
            // which is what the method returns.
            var student = new Student()
            {
                StudentId = 0,
                Address = model.Address,
                BiologicalMotherName = model.BiologicalMotherName,
                BirthDate = model.BirthDate,
                City = model.City,
                District = model.District,
                Gender = model.Gender,
                IdentificationNumber = model.IdentificationNumber,
                IsActive = true,
                Name = model.Name,
                NationalIdentificationNumber = model.NationalIdentificationNumber,
                PlaceOfBirth = model.PlaceOfBirth,
                PostalCode = model.PostalCode,
                Province = model.Province,
                Region = model.Region
            };

            db.Students.Add(student);
            // The StudentId read below is filled in only after SaveChanges. A student that fails
            // to save is detached, so a later save through this context (the import's next row)
            // does not try it again.
            try
            {
                db.SaveChanges();
            }
            catch
            {
                db.Entry(student).State = System.Data.Entity.EntityState.Detached;
                // Rethrows the original exception so the caller, such as the import's row loop,
                // can report its message.
                throw;
            }

            return student.StudentId;
        }

        /// <summary>
        /// Loads one student by key and copies every field into the edit form, IsActive included,
        /// so that EditSave can write them all back unchanged if the user edits nothing.
        /// </summary>
        public StudentEditFormVM LoadEditForm(int StudentId)
        {
            var student = db.Students.Where(s => s.StudentId == StudentId).FirstOrDefault();
            return new StudentEditFormVM()
            {
                StudentId = student.StudentId,
                Address = student.Address,
                BiologicalMotherName = student.BiologicalMotherName,
                BirthDate = student.BirthDate,
                City = student.City,
                District = student.District,
                Gender = student.Gender,
                IdentificationNumber = student.IdentificationNumber,
                IsActive = student.IsActive,
                Name = student.Name,
                NationalIdentificationNumber = student.NationalIdentificationNumber,
                PlaceOfBirth = student.PlaceOfBirth,
                PostalCode = student.PostalCode,
                Province = student.Province,
                Region = student.Region

            };
        }

        /// <summary>
        /// Returns the same key it was given, since the update does not change StudentId.
        /// </summary>
        public int EditSave(StudentEditFormVM model)
        {
            // Builds a detached entity and marks it Modified, so every column is overwritten with
            // the form values, IsActive included.
            var student = new Student()
            {
                StudentId = model.StudentId,
                Address = model.Address,
                BiologicalMotherName = model.BiologicalMotherName,
                BirthDate = model.BirthDate,
                City = model.City,
                District = model.District,
                Gender = model.Gender,
                IdentificationNumber = model.IdentificationNumber,
                IsActive = model.IsActive,
                Name = model.Name,
                NationalIdentificationNumber = model.NationalIdentificationNumber,
                PlaceOfBirth = model.PlaceOfBirth,
                PostalCode = model.PostalCode,
                Province = model.Province,
                Region = model.Region
            };

            // Attaches the new instance as Modified without reading the row first. SaveChanges
            // then issues an update for the row whose key is model.StudentId.
            db.Entry(student).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();

            return student.StudentId;
        }

        /// <summary>
        /// Uses the same field mapping as LoadEditForm, but fills the detail form, which adds
        /// GenderName and the deletability check used by Delete.
        /// </summary>
        public StudentDetailFormVM LoadDetailForm(int StudentId)
        {
            var student = db.Students.Where(s => s.StudentId == StudentId).FirstOrDefault();
            return new StudentDetailFormVM()
            {
                StudentId = student.StudentId,
                Address = student.Address,
                BiologicalMotherName = student.BiologicalMotherName,
                BirthDate = student.BirthDate,
                City = student.City,
                District = student.District,
                Gender = student.Gender,
                IdentificationNumber = student.IdentificationNumber,
                IsActive = student.IsActive,
                Name = student.Name,
                NationalIdentificationNumber = student.NationalIdentificationNumber,
                PlaceOfBirth = student.PlaceOfBirth,
                PostalCode = student.PostalCode,
                Province = student.Province,
                Region = student.Region
            };
        }

        /// <summary>
        /// Removes the student when model.IsDeletable finds no linked records; otherwise it keeps
        /// the row and sets IsActive to false. The returned Action tells the caller which path ran,
        /// and Message gives the text to show. The deletion message uses the model's name and
        /// numbers, not the stored ones.
        /// </summary>
        public DeleteInfoVM Delete(StudentDetailFormVM model)
        {
            DeleteInfoVM result = new DeleteInfoVM();

            var student = db.Students.Where(s => s.StudentId == model.StudentId).FirstOrDefault();
            if (model.IsDeletable())
            {
                db.Students.Remove(student);
                db.SaveChanges();

                result.Action = DeleteInfoAction.Deleted;
                result.Message = "Data (" + model.Name + " " + model.IdentificationNumber + " " + model.NationalIdentificationNumber + ") berhasil dihapus";
            }
            else
            {
                // The student was loaded through this context and is already tracked. Marking it
                // Modified makes SaveChanges write all its columns with the new IsActive value.
                student.IsActive = false;
                db.Entry(student).State = System.Data.Entity.EntityState.Modified;
                db.SaveChanges();

                result.Action = DeleteInfoAction.Deactivated;
                result.Message = "Data berhasil di-nonaktifkan";
            }

            return result;
        }

        /// <summary>
        /// Builds a workbook in memory with one sheet. Row 1 holds the display names of the form's
        /// fields in columns A to M, in the order ImportStudentSave reads them. The returned stream
        /// wraps a byte array taken before the package is disposed, so it stays usable after this
        /// method returns.
        /// </summary>
        public MemoryStream GetExcelImportStudentTemplate()
        {
            using (ExcelPackage p = new ExcelPackage())
            {
                //Untuk mendapatkan colum yang sesuai dengan display property nama

                var workSheet = p.Workbook.Worksheets.Add("Siswa");
                // Column 7 is G, the birth date column. Dates entered there display as yyyy-mm-dd,
                // the only format the import parses.
                workSheet.Column(7).Style.Numberformat.Format = "yyyy-mm-dd";

                workSheet.Cells["A1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "Name");
                workSheet.Cells["B1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "IdentificationNumber");
                workSheet.Cells["C1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "NationalIdentificationNumber");
                // The hint suffixes on D1 and G1 are part of the header text, so an uploaded
                // header must include them to pass ImportStudentValidate.
                workSheet.Cells["D1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "Gender") + " (L/P)";
                workSheet.Cells["E1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "BiologicalMotherName");
                workSheet.Cells["F1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "PlaceOfBirth");
                workSheet.Cells["G1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "BirthDate") + " (yyyy-mm-dd)";
                workSheet.Cells["H1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "Address");
                workSheet.Cells["I1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "PostalCode");
                workSheet.Cells["J1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "Province");
                workSheet.Cells["K1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "City");
                workSheet.Cells["L1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "District");
                workSheet.Cells["M1"].Value = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), "Region");
                
                // Fits columns 1 to 14, A to N. Column N stays empty here and later holds the
                // import results.
                for(int i = 1; i < 15; i++)
                {
                    workSheet.Column(i).AutoFit();
                }

                return new MemoryStream(p.GetAsByteArray());
            }
        }

        /// <summary>
        /// Returns one message for each header cell from A1 to M1 whose text differs from the
        /// template's; an empty list means the headers match. An empty cell in the upload counts as
        /// a mismatch, because its null text is compared with the template string. Only the first
        /// worksheet of each workbook is checked.
        /// </summary>
        public List<string> ImportStudentValidate(StudentImportFormVM model)
        {
            var result = new List<string>();
            var headerColumn = new[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M" };

            using (ExcelPackage pTemplate = new ExcelPackage(this.GetExcelImportStudentTemplate()))
            {
                using (ExcelPackage pUpload = new ExcelPackage(model.FileUpload.InputStream))
                {
                    ExcelWorksheet wsUpload = pUpload.Workbook.Worksheets[1];
                    ExcelWorksheet wsTemplate = pTemplate.Workbook.Worksheets[1];

                    foreach (var col in headerColumn)
                    {
                        if (wsUpload.Cells[col + "1"].Value?.ToString() != wsTemplate.Cells[col + "1"].Value.ToString())
                        {
                            result.Add("Header file cell " + col + "1 tidak sesuai template harsunya " + wsTemplate.Cells[col + "1"].Value?.ToString());
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Processes each data row on its own. A failing row is marked and the loop moves on, so
        /// one upload can save some rows and reject others. Values are read through pRead and
        /// results written through pUpload, both opened from the upload's InputStream. The method
        /// returns the written package as a new stream holding every uploaded row plus its result
        /// in column N.
        /// </summary>
        public MemoryStream ImportStudentSave(StudentImportFormVM model)
        {

            using (ExcelPackage pUpload = new ExcelPackage(model.FileUpload.InputStream))
            {
                using (ExcelPackage pRead = new ExcelPackage(model.FileUpload.InputStream))
                {
                    ExcelWorksheet wsUpload = pUpload.Workbook.Worksheets[1];
                    ExcelWorksheet wsRead = pRead.Workbook.Worksheets[1];

                    wsUpload.Cells["N1"].Value = "Info";

                    // Dimension spans the used range, so lastRow is the last row with content. Row
                    // 1 is the header; for example, data in rows 2 to 6 gives five iterations.
                    int lastRow = wsRead.Dimension.End.Row;

                    for (int row = 2; row <= lastRow; row++)
                    {
                        try
                        {
                            //get cell values
                            string name = wsRead.Cells["A" + row.ToString()].Text;
                            // Text returns each cell's displayed text, so a date cell formatted
                            // yyyy-mm-dd reads as that string and can be parsed below.
                            string identificationNumber = wsRead.Cells["B" + row.ToString()].Text;
                            string nationalIdentificationNumber = wsRead.Cells["C" + row.ToString()].Text;
                            string genderString = wsRead.Cells["D" + row.ToString()].Text;
                            string biologicalMotherName = wsRead.Cells["E" + row.ToString()].Text;
                            string placeOfBirth = wsRead.Cells["F" + row.ToString()].Text;
                            string birthDateString = wsRead.Cells["G" + row.ToString()].Text;
                            string address = wsRead.Cells["H" + row.ToString()].Text;
                            string postalCode = wsRead.Cells["I" + row.ToString()].Text;
                            string province = wsRead.Cells["J" + row.ToString()].Text;
                            string city = wsRead.Cells["K" + row.ToString()].Text;
                            string district = wsRead.Cells["L" + row.ToString()].Text;
                            string region = wsRead.Cells["M" + row.ToString()].Text;

                            //convert and validate gender
                            GenderEnum gender = 0;
                            // Accepts only L or P in either case. For example, "p" becomes
                            // GenderEnum.P, while an empty cell throws and marks the row as
                            // failed.
                            if (genderString.ToUpper() == "L")
                            {
                                gender = GenderEnum.L;
                            }
                            else if (genderString.ToUpper() == "P")
                            {
                                gender = GenderEnum.P;
                            }
                            else
                            {
                                throw new Exception("jenis kelamin salah, seharusnya L/P");
                            }

                            //convert and validae birthdate
                            DateTime birthDate = new DateTime();
                            try
                            {
                                // The pattern allows only a four-digit year, then a two-digit
                                // month and day separated by dashes. A slash-separated value fails
                                // and is reported by the catch below.
                                birthDate = DateTime.ParseExact(birthDateString, "yyyy-MM-dd", null);
                            }
                            catch (Exception ex)
                            {
                                // Wraps the parse error in a short message that ends up in the
                                // row's Info cell.
                                throw new Exception("Format tanggal lahir salah", ex);
                            }

                            StudentCreateFormVM input = new StudentCreateFormVM()
                            {
                                Name = name,
                                IdentificationNumber = identificationNumber,
                                NationalIdentificationNumber = nationalIdentificationNumber,
                                Gender = gender,
                                BiologicalMotherName = biologicalMotherName,
                                PlaceOfBirth = placeOfBirth,
                                BirthDate = birthDate,
                                Address = address,
                                PostalCode = postalCode,
                                Province = province,
                                City = city,
                                District = district,
                                Region = region
                            };

                            var validationResults = new List<ValidationResult>();
                            // Without validateAllProperties, only the Required attributes are
                            // checked. The form's Validate, which holds the NIS and NISN lookups,
                            // runs only when those all pass.
                            var context = new ValidationContext(input, serviceProvider: null, items: null);
                            if (!Validator.TryValidateObject(input, context, validationResults))
                            {
                                // Joins every result into one message, one line per result. Each
                                // line starts with the display names of the members the result
                                // names, so a taken NIS gives "NIS Data sudah ada".
                                string message = "";
                                foreach (var result in validationResults)
                                {
                                    string columnName = "";
                                    foreach (string member in result.MemberNames)
                                    {
                                        if (columnName == "")
                                        {
                                            columnName = GeneralHelper.DisplayName(typeof(StudentCreateFormVM), member);
                                        }
                                        else
                                        {
                                            columnName = columnName + ", " + GeneralHelper.DisplayName(typeof(StudentCreateFormVM), member);
                                        }
                                    }


                                    if(message == "") {
                                        message = columnName + " " + result.ErrorMessage;
                                    }
                                    else
                                    {
                                        message = message + Environment.NewLine + columnName + " " + result.ErrorMessage;
                                    }

                                    

                                }
                                  
                                // Throwing sends the joined text to the catch below, which writes
                                // it into this row's column N.
                                throw new System.Exception(message);
                            }
                            // A database error raised here is caught the same way as a validation
                            // error and marked on this row.
                            this.CreateStudent(input);
                            wsUpload.Cells["N" + row.ToString()].Value = "Sukses";
                        }
                        catch (Exception ex)
                        {
                            // A failed row gets "Gagal" followed by the error text in column N,
                            // with wrapping on. Cells A to N are filled red, so the returned sheet
                            // shows which rows need fixing.
                            wsUpload.Cells["N" + row.ToString()].Value = "Gagal" + Environment.NewLine + ex.Message;
                            wsUpload.Cells["N" + row.ToString()].Style.WrapText = true;
                            wsUpload.Cells["A" + row.ToString() + ":N" + row.ToString()].Style.Fill.PatternType = ExcelFillStyle.Solid;
                            wsUpload.Cells["A" + row.ToString() + ":N" + row.ToString()].Style.Fill.BackgroundColor.SetColor(Color.Red);
                        }
                    }

                    // Column 14 is N. The wide column and top alignment keep multi-line error
                    // messages readable next to their rows.
                    wsUpload.Column(14).Width = 90;
                    wsUpload.Cells["A1:N" + lastRow.ToString()].Style.VerticalAlignment = ExcelVerticalAlignment.Top;
                    // Returns the marked-up copy of the upload, not the template, so the user can
                    // correct the failed rows and upload them again.
                    return new MemoryStream(pUpload.GetAsByteArray());
                }
            }
        }
    }
}
