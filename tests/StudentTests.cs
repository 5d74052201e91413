/*
 * Tests StudentService against freshly recreated databases, covering the student list,
 * single-student forms and the Excel import. Students are created through CreateForm. Each test
 * then reads back through the service's search, edit and detail forms, or opens the stored rows
 * directly with a DatabaseContext. The import tests build workbooks from the service's own
 * template via Workbook and ImportRow. They wrap those bytes in UploadedFile, a posted-file class
 * that lives only in memory. They then read the per-row status the service writes into the
 * returned workbook.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.Models;
using ClassLibrary.Service.StudentModule;
using ClassLibrary.Service.StudentModule.Models;
using OfficeOpenXml;
using Xunit;
using static ClassLibrary.Service.Tests.TestDatabase;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// Student jobs: search and sort, create, edit, detail, delete or deactivate, and the Excel import.
    /// </summary>
    public class StudentTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so this Reset runs before each one and
        /// every test starts from empty databases. The CHECK constraint that one test adds is
        /// therefore gone again for the next test.
        /// </summary>
        public StudentTests()
        {
            TestDatabase.Reset();
        }

        [Fact]
        public void Student_CreateSearchSortEditDetailAndDelete()
        {
            // NIS and NISN are chosen so each sort gives a different order. By name the order is
            // Ani, Budi, Citra. By NISN (9001, 9002, 9003) it is Citra, Budi, Ani. Ani's NIS is
            // stored in lower case.
            var budiId = new StudentService().CreateStudent(CreateForm("Budi Santoso", "S-002", "9002"));
            var aniId = new StudentService().CreateStudent(CreateForm("Ani Lestari", "s-001", "9003"));
            var citraId = new StudentService().CreateStudent(CreateForm("Citra Dewi", "S-003", "9001"));

            // An empty search form returns every student, sorted by name when no order is given.
            var byName = new StudentService().GetStudent(new StudentSearchFormVM()).Results;
            Assert.Equal(new[] { "Ani Lestari", "Budi Santoso", "Citra Dewi" }, byName.Select(s => s.Name));
            Assert.Equal(3, byName.TotalItemCount);
            var byNisn = new StudentService().GetStudent(new StudentSearchFormVM { ShortOrder = SortableColumn.NationalIdentificationNumberAsc.ToString() }).Results;
            Assert.Equal(new[] { citraId, budiId, aniId }, byNisn.Select(s => s.StudentId));
            // "an" also occurs in "Budi Santoso", so it is the NIS filter that narrows the result
            // to Ani. Ani is stored as "s-001", so the NIS match must ignore case for Single to
            // succeed. Her gender is P because CreateForm gives P to every name not starting with
            // "B".
            var found = new StudentService().GetStudent(new StudentSearchFormVM { Name = "an", IdentificationNumber = "S-001" }).Results.Single();
            Assert.Equal(aniId, found.StudentId);
            Assert.Equal("Perempuan", found.GenderName);

            var edit = new StudentService().LoadEditForm(budiId);
            Assert.Equal("S-002", edit.IdentificationNumber);
            edit.Name = "Budi Setiawan";
            edit.City = "Bandung";
            // The edit form still carries Budi's own NIS, so validation must not count his own
            // record as a duplicate.
            Assert.Empty(Validate(edit));
            Assert.Equal(budiId, new StudentService().EditSave(edit));

            var detail = new StudentService().LoadDetailForm(budiId);
            Assert.Equal("Budi Setiawan", detail.Name);
            Assert.Equal("Bandung", detail.City);
            Assert.Equal(new DateTime(2010, 7, 5), detail.BirthDate);
            // Budi has no enrollment, so nothing references him and he can be removed outright.
            Assert.True(detail.IsDeletable());

            var deleted = new StudentService().Delete(new StudentService().LoadDetailForm(budiId));
            Assert.Equal(DeleteInfoAction.Deleted, deleted.Action);

            // The enrollment gives Citra a reference, so Delete now deactivates her instead of
            // removing the row.
            Enrol(citraId);
            var deactivated = new StudentService().Delete(new StudentService().LoadDetailForm(citraId));
            Assert.Equal(DeleteInfoAction.Deactivated, deactivated.Action);
            using (var db = new DatabaseContext())
            {
                Assert.Null(db.Students.Find(budiId));
                Assert.False(db.Students.Find(citraId).IsActive);
            }
        }

        [Fact]
        public void EditSave_KeepsThePostedAktifValue()
        {
            // The edit form is reloaded before each save, so the second save starts from the
            // stored false value. Both changes must reach the database, which shows EditSave
            // writes the posted IsActive.
            var studentId = new StudentService().CreateStudent(CreateForm("Dewi Kartika", "S-004", "9004"));
            var edit = new StudentService().LoadEditForm(studentId);
            edit.IsActive = false;
            new StudentService().EditSave(edit);
            using (var db = new DatabaseContext())
            {
                Assert.False(db.Students.Find(studentId).IsActive);
            }

            edit = new StudentService().LoadEditForm(studentId);
            edit.IsActive = true;
            new StudentService().EditSave(edit);
            using (var db = new DatabaseContext())
            {
                Assert.True(db.Students.Find(studentId).IsActive);
            }
        }

        [Fact]
        public void StudentForms_RejectDuplicateNis()
        {
            // S-001 and S-002 are now taken.
            var aniId = new StudentService().CreateStudent(CreateForm("Ani Lestari", "S-001", "9001"));
            new StudentService().CreateStudent(CreateForm("Budi Santoso", "S-002", "9002"));

            Assert.Empty(Validate(CreateForm("Citra Dewi", "S-003", "9003")));
            // Reusing S-001 gives exactly one error, and it is attached only to
            // IdentificationNumber.
            var create = Validate(CreateForm("Citra Dewi", "S-001", "9003")).Single();
            Assert.Equal("IdentificationNumber", create.MemberNames.Single());

            var edit = new StudentService().LoadEditForm(aniId);
            Assert.Empty(Validate(edit));
            // S-002 belongs to Budi, so Ani's edit form now fails on the same member.
            edit.IdentificationNumber = "S-002";
            Assert.Equal("IdentificationNumber", Validate(edit).Single().MemberNames.Single());
        }

        [Fact]
        public void ImportTemplate_HasThirteenHeaders_AndWrongHeaderIsNamed()
        {
            using (var template = new ExcelPackage(new StudentService().GetExcelImportStudentTemplate()))
            {
                var sheet = template.Workbook.Worksheets[1];
                // Thirteen columns means the headers run from A to M. The probed cells cover the
                // first column, the gender and date formats, and the last column.
                Assert.Equal(13, sheet.Dimension.End.Column);
                Assert.Equal("Nama Siswa", sheet.Cells["A1"].Text);
                Assert.Equal("Jenis Kelamin (L/P)", sheet.Cells["D1"].Text);
                Assert.Equal("Tanggal Lahir (yyyy-mm-dd)", sheet.Cells["G1"].Text);
                Assert.Equal("Desa / Kelurahan", sheet.Cells["M1"].Text);
            }

            // An untouched template passes. A changed header yields one message that names the
            // cell and the header the template expects there, NISN for column C.
            Assert.Empty(new StudentService().ImportStudentValidate(ImportForm(Workbook(), "siswa.xlsx")));
            var messages = new StudentService().ImportStudentValidate(ImportForm(Workbook(p => p.Workbook.Worksheets[1].Cells["C1"].Value = "NIK"), "siswa.xlsx"));
            Assert.Equal("Header file cell C1 tidak sesuai template harsunya NISN", messages.Single());
        }

        [Fact]
        public void ImportStudentSave_SavesGoodRows_AndMarksBadGenderGagal()
        {
            // The three rows differ only in name, NIS and gender code: "L" is valid, "X" is not,
            // and lower-case "p" is accepted.
            var bytes = Workbook(p =>
            {
                var sheet = p.Workbook.Worksheets[1];
                ImportRow(sheet, 2, "Ani Lestari", "S-001", "L");
                ImportRow(sheet, 3, "Budi Santoso", "S-002", "X");
                ImportRow(sheet, 4, "Citra Dewi", "S-003", "p");
            });
            var form = ImportForm(bytes, "siswa.xlsx");
            Assert.Empty(Validate(form));
            Assert.Empty(new StudentService().ImportStudentValidate(form));

            // The save returns the workbook with a status in column N, the first column after the
            // 13 template columns. A refused row reads "Gagal" followed by its reason.
            using (var result = new ExcelPackage(new StudentService().ImportStudentSave(form)))
            {
                var sheet = result.Workbook.Worksheets[1];
                Assert.Equal("Sukses", sheet.Cells["N2"].Text);
                Assert.StartsWith("Gagal", sheet.Cells["N3"].Text);
                Assert.Contains("jenis kelamin salah", sheet.Cells["N3"].Text);
                Assert.Equal("Sukses", sheet.Cells["N4"].Text);
            }
            using (var db = new DatabaseContext())
            {
                // Ordered by name, saved holds Ani then Citra. saved[1] is Citra, whose "p" was
                // stored as GenderEnum.P and whose date cell became her birth date.
                var saved = db.Students.OrderBy(s => s.Name).ToList();
                Assert.Equal(new[] { "S-001", "S-003" }, saved.Select(s => s.IdentificationNumber));
                Assert.Equal(GenderEnum.P, saved[1].Gender);
                Assert.Equal(new DateTime(2010, 7, 5), saved[1].BirthDate);
            }

            // The same bytes under an .xls name fail on FileUpload, so that check goes by the file
            // name and not by the content.
            Assert.Equal("FileUpload", Validate(ImportForm(bytes, "siswa.xls")).Single().MemberNames.Single());
        }

        [Fact]
        public void ImportStudentSave_RowRefusedByTheDatabase_LeavesTheRowsAfterItToBeSaved()
        {
            // A rule of the database, not of the form, refuses the second row's postal code.
            using (var db = new DatabaseContext())
            {
                // This runs after the constructor's Reset, so the constraint exists only in this
                // test's database.
                db.Database.ExecuteSqlCommand("ALTER TABLE Students ADD CONSTRAINT PostalCodeLength CHECK (CHAR_LENGTH(PostalCode) <= 5)");
            }
            var bytes = Workbook(p =>
            {
                var sheet = p.Workbook.Worksheets[1];
                ImportRow(sheet, 2, "Ani Lestari", "S-001", "P");
                ImportRow(sheet, 3, "Budi Santoso", "S-002", "L");
                sheet.Cells["I3"].Value = "161610";
                ImportRow(sheet, 4, "Citra Dewi", "S-003", "P");
            });

            using (var result = new ExcelPackage(new StudentService().ImportStudentSave(ImportForm(bytes, "siswa.xlsx"))))
            {
                var sheet = result.Workbook.Worksheets[1];
                Assert.Equal("Sukses", sheet.Cells["N2"].Text);
                Assert.StartsWith("Gagal", sheet.Cells["N3"].Text);
                // Row 4 is still saved after row 3 was refused, so one refused row neither stops
                // the import nor removes the rows saved before it.
                Assert.Equal("Sukses", sheet.Cells["N4"].Text);
            }
            using (var db = new DatabaseContext())
            {
                Assert.Equal(new[] { "S-001", "S-003" }, db.Students.OrderBy(s => s.Name).Select(s => s.IdentificationNumber));
            }
        }

        /// <summary>
        /// Gender follows the first letter: names starting with "B" get L, all others P. Every
        /// other field is fixed, so every student is born on 5 July 2010.
        /// </summary>
        private static StudentCreateFormVM CreateForm(string name, string nis, string nisn)
        {
            return new StudentCreateFormVM
            {
                Name = name,
                IdentificationNumber = nis,
                NationalIdentificationNumber = nisn,
                Gender = name.StartsWith("B") ? GenderEnum.L : GenderEnum.P,
                BiologicalMotherName = "Siti",
                PlaceOfBirth = "Bogor",
                BirthDate = new DateTime(2010, 7, 5),
                Address = "Jl. Melati 1",
                Province = "Jawa Barat",
                City = "Bogor",
                District = "Tanah Sareal"
            };
        }

        /// <summary>
        /// Adding the Enrollment also inserts the new level, class level, year and class group it
        /// points to, because Entity Framework adds the whole untracked graph. The student comes
        /// from Find on the same context, so it is attached rather than inserted again.
        /// </summary>
        private static void Enrol(int studentId)
        {
            using (var db = new DatabaseContext())
            {
                var level = new EducationalLevel { Name = "SD", NumberOfSchoolYears = 6, NumberOfSemestersPerSchoolYear = 2, IsActive = true };
                var classLevel = new ClassLevel { Name = "Kelas 1", ClassLevelOrder = 1, EducationalLevel = level };
                var year = new EducationYear { MonthFrom = MonthEnum.Juli, YearFrom = 2020, MonthTo = MonthEnum.Juni, YearTo = 2021, IsActive = true };
                var classGroup = new ClassGroup { ClassGroupName = "1A", ClassLevel = classLevel, EducationYear = year };
                db.Enrollments.Add(new Enrollment
                {
                    Student = db.Students.Find(studentId),
                    ClassGroup = classGroup,
                    EffectiveMonthFrom = MonthEnum.Juli,
                    EffectiveYearFrom = 2020,
                    EffectiveMonthTo = MonthEnum.Juni,
                    EffectiveYearTo = 2021
                });
                db.SaveChanges();
            }
        }

        private static byte[] Workbook(Action<ExcelPackage> fill = null)
        {
            // Starting from the service's own template keeps the headers matching. With no fill
            // the result is the bare header row, which header validation accepts.
            using (var package = new ExcelPackage(new StudentService().GetExcelImportStudentTemplate()))
            {
                fill?.Invoke(package);
                // The bytes are taken while the package is still open, before the using block
                // disposes it.
                return package.GetAsByteArray();
            }
        }

        private static void ImportRow(ExcelWorksheet sheet, int row, string name, string nis, string gender)
        {
            var values = new object[] { name, nis, "99" + row, gender, "Siti", "Bogor", new DateTime(2010, 7, 5), "Jl. Melati 1", "16161", "Jawa Barat", "Bogor", "Tanah Sareal", "Kebon Pedes" };
            for (int column = 1; column <= values.Length; column++)
            {
                // Worksheet cells count from 1 and the array from 0, hence column - 1.
                sheet.Cells[row, column].Value = values[column - 1];
            }
        }

        private static StudentImportFormVM ImportForm(byte[] bytes, string fileName)
        {
            return new StudentImportFormVM { FileUpload = new UploadedFile(bytes, fileName) };
        }

        /// <summary>
        /// A posted file built from bytes in memory, so the upload forms can be used without an
        /// HTTP request. Only the stream, the file name and the length are overridden.
        /// </summary>
        private class UploadedFile : HttpPostedFileBase
        {
            private readonly MemoryStream stream;
            private readonly string fileName;

            public UploadedFile(byte[] bytes, string fileName)
            {
                this.stream = new MemoryStream(bytes);
                this.fileName = fileName;
            }

            public override Stream InputStream => stream;

            public override string FileName => fileName;

            /// <summary>
            /// The length of the whole buffer, cast to int.
            /// </summary>
            public override int ContentLength => (int)stream.Length;
        }
    }
}
