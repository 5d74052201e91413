/*
 * Builds an Excel workbook about one student's bills and payments and returns it as an in-memory
 * stream. The method first gets a filled search model from GetBillAndPayment. It then writes a
 * fixed layout from top to bottom: identity rows, one row per enrollment, five summary totals and
 * a detail table of costs. A running row counter carries the position from the enrollment list
 * through the totals to the table, so where each block lands depends on how many rows came before
 * it. A final pass sizes the columns and draws borders before the bytes are copied out.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.BillAndPaymentInformationModule.Models;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System.Drawing;
using System.IO;

namespace ClassLibrary.Service.BillAndPaymentInformationModule
{
    public partial class BillAndPaymentInformationService
    {
        /// <summary>
        /// One context is made with each service instance, so every member of this partial class
        /// that runs on that instance reads through the same context.
        /// </summary>
        private DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Both arguments go straight into the search model. The sheet uses only columns B to G:
        /// identity and enrollment fields span two merged columns, totals span three, and table
        /// cells span one.
        /// </summary>
        public MemoryStream DownlodBillAndPaymentInformation(int? EducationYearId, string IdentificationNumber)
        {
            // From the returned model, the method reads only Student, Enrollments, the five amount
            // fields and BillAndPaymentInformationSearchDataVMs.
            BillAndPaymentInformationSearchFormVM model = GetBillAndPayment(new BillAndPaymentInformationSearchFormVM()
            {
                EducationYearId = EducationYearId,
                IdentificationNumber = IdentificationNumber
            }, true);

            // The package lives only inside this using block. Its bytes are copied out before it
            // is disposed, so the returned stream does not depend on it.
            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                ExcelWorksheet excelWorksheet = excelPackage.Workbook.Worksheets.Add("INFO TAGIHAN DAN PEMBAYARAN");

                excelWorksheet.Cells["B2:C2"].Merge = true;
                excelWorksheet.Cells["D2:E2"].Merge = true;
                excelWorksheet.Cells["F2:G2"].Merge = true;
                excelWorksheet.Cells["B2:C2"].Value = "Nama";
                excelWorksheet.Cells["D2:E2"].Value = "NIS";
                excelWorksheet.Cells["F2:G2"].Value = "NISN";

                excelWorksheet.Cells["B3:C3"].Merge = true;
                excelWorksheet.Cells["D3:E3"].Merge = true;
                excelWorksheet.Cells["F3:G3"].Merge = true;
                // When no student was found, every identity cell in sheet rows 3 and 6 shows a
                // dash instead.
                excelWorksheet.Cells["B3:C3"].Value = model.Student == null ? "-" : model.Student.Name;
                excelWorksheet.Cells["D3:E3"].Value = model.Student == null ? "-" : model.Student.IdentificationNumber;
                excelWorksheet.Cells["F3:G3"].Value = model.Student == null ? "-" : model.Student.NationalIdentificationNumber;

                excelWorksheet.Cells["B5:C5"].Merge = true;
                excelWorksheet.Cells["D5:E5"].Merge = true;
                excelWorksheet.Cells["F5:G5"].Merge = true;
                excelWorksheet.Cells["B5:C5"].Value = "Nama Ibu Kandung";
                excelWorksheet.Cells["D5:E5"].Value = "Tempat Lahir";
                excelWorksheet.Cells["F5:G5"].Value = "Tanggal Lahir";

                excelWorksheet.Cells["B6:C6"].Merge = true;
                excelWorksheet.Cells["D6:E6"].Merge = true;
                excelWorksheet.Cells["F6:G6"].Merge = true;
                excelWorksheet.Cells["B6:C6"].Value = model.Student == null ? "-" : model.Student.BiologicalMotherName;
                excelWorksheet.Cells["D6:E6"].Value = model.Student == null ? "-" : model.Student.PlaceOfBirth;
                excelWorksheet.Cells["F6:G6"].Style.Numberformat.Format = "yyyy-mm-dd";
                // The birth date goes in as a yyyy-MM-dd text string, or as the dash when there is
                // no student.
                excelWorksheet.Cells["F6:G6"].Value = model.Student == null ? "-" : model.Student.BirthDate.ToString("yyyy-MM-dd");

                excelWorksheet.Cells["B8:C8"].Merge = true;
                excelWorksheet.Cells["D8:E8"].Merge = true;
                excelWorksheet.Cells["F8:G8"].Merge = true;
                excelWorksheet.Cells["B8:C8"].Value = "Tahun Ajaran";
                excelWorksheet.Cells["D8:E8"].Value = "Kelas";
                excelWorksheet.Cells["F8:G8"].Value = "Efektif";

                // Enrollment rows start right under their header at row 9. After the loop, row
                // points one past the last enrollment: 11 after two enrollments, or still 9 when
                // there are none.
                int row = 9;
                foreach (Enrollment enrollment in model.Enrollments)
                {
                    excelWorksheet.Cells["B" + row + ":C" + row].Merge = true;
                    excelWorksheet.Cells["D" + row + ":E" + row].Merge = true;
                    excelWorksheet.Cells["F" + row + ":G" + row].Merge = true;
                    excelWorksheet.Cells["B" + row + ":C" + row].Value = enrollment.ClassGroup.EducationYear.EducationYearName;
                    // The Kelas cell joins the level name and group name with a dash, and Efektif
                    // joins the two effective month names; both read navigation properties of each
                    // enrollment.
                    excelWorksheet.Cells["D" + row + ":E" + row].Value = enrollment.ClassGroup.ClassLevel.Name + " - " + enrollment.ClassGroup.ClassGroupName;
                    excelWorksheet.Cells["F" + row + ":G" + row].Value = enrollment.EffectiveMonthFromName + " - " + enrollment.EffectiveMonthToName;
                    row = row + 1;
                }

                // Skipping one row leaves a blank separator, so with two enrollments the totals
                // fill rows 12 to 16, and with none they fill rows 10 to 14.
                row = row + 1;
                excelWorksheet.Cells["B" + row + ":D" + row].Merge = true;
                excelWorksheet.Cells["B" + row + ":D" + row].Value = "Total Biaya (Rp)";
                excelWorksheet.Cells["E" + row + ":G" + row].Merge = true;
                // Totals use a two-decimal format with thousands separators and a separate section
                // for negative values.
                excelWorksheet.Cells["E" + row + ":G" + row].Style.Numberformat.Format = "#,##0.00;-#,##0.00";
                excelWorksheet.Cells["E" + row + ":G" + row].Value = model.CostAmmount;

                row = row + 1;
                excelWorksheet.Cells["B" + row + ":D" + row].Merge = true;
                excelWorksheet.Cells["B" + row + ":D" + row].Value = "Total Pembayaran (Rp)";
                excelWorksheet.Cells["E" + row + ":G" + row].Merge = true;
                excelWorksheet.Cells["E" + row + ":G" + row].Style.Numberformat.Format = "#,##0.00;-#,##0.00";
                excelWorksheet.Cells["E" + row + ":G" + row].Value = model.PaymentAmmount;

                row = row + 1;
                excelWorksheet.Cells["B" + row + ":D" + row].Merge = true;
                excelWorksheet.Cells["B" + row + ":D" + row].Value = "Tagihan (Rp)";
                excelWorksheet.Cells["E" + row + ":G" + row].Merge = true;
                excelWorksheet.Cells["E" + row + ":G" + row].Style.Numberformat.Format = "#,##0.00;-#,##0.00";
                excelWorksheet.Cells["E" + row + ":G" + row].Value = model.BillAmmount;

                row = row + 1;
                excelWorksheet.Cells["B" + row + ":D" + row].Merge = true;
                excelWorksheet.Cells["B" + row + ":D" + row].Value = "Tagihan Lewat Jatuh Tempo (Rp)";
                excelWorksheet.Cells["E" + row + ":G" + row].Merge = true;
                excelWorksheet.Cells["E" + row + ":G" + row].Style.Numberformat.Format = "#,##0.00;-#,##0.00";
                excelWorksheet.Cells["E" + row + ":G" + row].Value = model.OverdueBillAmmount;

                row = row + 1;
                excelWorksheet.Cells["B" + row + ":D" + row].Merge = true;
                excelWorksheet.Cells["B" + row + ":D" + row].Value = "Total Tagihan (Rp)";
                excelWorksheet.Cells["E" + row + ":G" + row].Merge = true;
                excelWorksheet.Cells["E" + row + ":G" + row].Style.Numberformat.Format = "#,##0.00;-#,##0.00";
                // Only this last of the five amounts is set bold.
                excelWorksheet.Cells["E" + row + ":G" + row].Style.Font.Bold = true;
                excelWorksheet.Cells["E" + row + ":G" + row].Value = model.TotalBillAmmount;

                // After one blank row, the detail table header starts two rows on; with two
                // enrollments that is row 18, and detail rows follow from row 19.
                row = row + 2;
                excelWorksheet.Cells["B" + row].Value = "Tingkat Kelas";
                excelWorksheet.Cells["C" + row].Value = "Biaya Pendidikan";
                excelWorksheet.Cells["D" + row].Value = "Tanggal Jatuh Tempo";
                excelWorksheet.Cells["E" + row].Value = "Biaya (Rp)";
                excelWorksheet.Cells["F" + row].Value = "Pembayaran (Rp)";
                excelWorksheet.Cells["G" + row].Value = "Tagihan (Rp)";
                foreach (BillAndPaymentInformationSearchDataVM bp in model.BillAndPaymentInformationSearchDataVMs)
                {
                    // The counter moves before each write, so row ends on the last detail row, or
                    // on the header row when the list is empty. The border pass below uses it as
                    // its upper bound.
                    row = row + 1;
                    excelWorksheet.Cells["B" + row].Value = bp.ClassGroup.ClassLevel.Name;
                    excelWorksheet.Cells["C" + row].Value = bp.EducationCost.CostName;
                    excelWorksheet.Cells["D" + row].Style.Numberformat.Format = "yyyy-mm-dd";
                    excelWorksheet.Cells["D" + row].Value = bp.EducationCost.DueDate.ToString("yyyy-MM-dd");
                    excelWorksheet.Cells["E" + row].Style.Numberformat.Format = "#,##0.00;-#,##0.00";
                    excelWorksheet.Cells["E" + row].Value = bp.CostAmount;
                    excelWorksheet.Cells["F" + row].Style.Numberformat.Format = "#,##0.00;-#,##0.00";
                    excelWorksheet.Cells["F" + row].Value = bp.PaymentAmount;
                    excelWorksheet.Cells["G" + row].Style.Numberformat.Format = "#,##0.00;-#,##0.00";
                    excelWorksheet.Cells["G" + row].Value = bp.BillAmount;
                }

                // Columns A to G are auto-fitted only after all values are written, so the widths
                // reflect the final content.
                for (int i = 1; i <= 7; i++)
                {
                    excelWorksheet.Column(i).AutoFit();
                }

                var col = new System.Collections.Generic.List<string>() { "B", "C", "D", "E", "F", "G" };
                // Sheet rows 1 to the last written row are scanned over columns B to G. Column A
                // is never scanned, and cells without a value, such as the separator rows, get no
                // border.
                for (int i = 1; i <= row; i++)
                {
                    foreach (var c in col)
                    {
                        // Setting Value on a merged range writes every cell of it, so each cell
                        // of the range gets its own border.
                        if (excelWorksheet.Cells[c + i].Value != null)
                        {
                            excelWorksheet.Cells[c + i].Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.Black);
                        }
                    }
                }

                // GetAsByteArray serializes the whole package, and the new MemoryStream wraps
                // those bytes starting at position 0, ready for the caller to read.
                return new MemoryStream(excelPackage.GetAsByteArray());
            }
        }
    }
}
