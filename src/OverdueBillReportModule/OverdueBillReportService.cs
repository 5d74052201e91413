/*
 * Turns the overdue-bill report for one education year into an Excel workbook using EPPlus.
 * DownlodReport gets the report model from LoadReport, passing a search form that carries only the
 * year. It then writes one sheet per grouping, each with headers in row 1 and data from row 2,
 * sizes the columns to fit, and copies the finished package into a memory stream.
 */
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Service.OverdueBillReportModule.Models;
using OfficeOpenXml;
using System.IO;

namespace ClassLibrary.Service.OverdueBillReportModule
{
    public partial class OverdueBillReportService
    {
        private DatabaseContext db = new DatabaseContext();

        /// <summary>
        /// Builds a workbook of five sheets: the overall total, then totals per grade level, per
        /// class, per fee and per student, in that order. It passes true to LoadReport, so every row
        /// goes on one page. The returned stream's position is 0, so it can be sent without
        /// rewinding.
        /// </summary>
        public MemoryStream DownlodReport(int? EducationYearId)
        {
            // The search form is built here with only EducationYearId set, so a null year is
            // passed on unchanged.
            var reportModel = LoadReport(new OverdueBillReportSearchFromVM
            {
                EducationYearId = EducationYearId,
            }, true);

            // The package holds the workbook only while this block runs. Its bytes are copied out
            // before it is disposed.
            using (var package = new ExcelPackage())
            {
                // This first sheet has a single data row: the year's name and the overall overdue
                // sum.
                var worksheet = package.Workbook.Worksheets.Add("TOTAL TUNGGAKAN");

                // Money columns show grouping and two decimals, with a leading minus for
                // negatives; for example, 1234567.5 shows as 1,234,567.50 and -12 as -12.00.
                worksheet.Column(2).Style.Numberformat.Format = "#,##0.00;-#,##0.00";

                worksheet.Cells["A1"].Value = "Tahun Ajaran";
                worksheet.Cells["B1"].Value = "Tunggakan (Rp)";

                worksheet.Cells["A2"].Value = reportModel.EducationYearName;
                worksheet.Cells["B2"].Value = reportModel.OverdueBillSum;

                // AutoFit measures what is already in the cells, so it runs only after every value
                // on the sheet has been written.
                for (var i = 1; i <= 2; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                worksheet = package.Workbook.Worksheets.Add("PER TINGKAT KELAS");

                worksheet.Column(2).Style.Numberformat.Format = "#,##0.00;-#,##0.00";

                worksheet.Cells["A1"].Value = "Tingkat Kelas";
                worksheet.Cells["B1"].Value = "Tunggakan (Rp)";

                // One row counter serves all the per-group sheets. It is reset to 2 before each
                // new sheet so data starts just under the header.
                var row = 2;

                foreach (var reportData in reportModel.OverdueBillPerClassLevelDataVMs)
                {
                    // ClassLevel queries the database on each read, so every row here issues its
                    // own lookup.
                    worksheet.Cells["A" + row].Value = reportData.ClassLevel.Name;
                    worksheet.Cells["B" + row].Value = reportData.OverdueBill;

                    row += 1;
                }

                for (var i = 1; i <= 2; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                worksheet = package.Workbook.Worksheets.Add("PER KELAS");

                worksheet.Column(3).Style.Numberformat.Format = "#,##0.00;-#,##0.00";

                worksheet.Cells["A1"].Value = "Tingkat Kelas";
                worksheet.Cells["B1"].Value = "Kelas";
                worksheet.Cells["C1"].Value = "Tunggakan (Rp)";

                row = 2;

                foreach (var reportData in reportModel.OverdueBillPerClassGroupDataVMs)
                {
                    // Each read of ClassGroup runs the lookup again, so these two cells query
                    // twice per row.
                    worksheet.Cells["A" + row].Value = reportData.ClassGroup.ClassLevel.Name;
                    worksheet.Cells["B" + row].Value = reportData.ClassGroup.ClassGroupName;
                    worksheet.Cells["C" + row].Value = reportData.OverdueBill;

                    row += 1;
                }

                for (var i = 1; i <= 3; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                worksheet = package.Workbook.Worksheets.Add("PER BIAYA PENDIDIKAN");

                worksheet.Column(3).Style.Numberformat.Format = "yyyy-mm-dd";
                worksheet.Column(4).Style.Numberformat.Format = "#,##0.00;-#,##0.00";

                worksheet.Cells["A1"].Value = "Tingkat Kelas";
                worksheet.Cells["B1"].Value = "Biaya Pendidikan";
                worksheet.Cells["C1"].Value = "Tanggal Jatuh Tempo";
                worksheet.Cells["D1"].Value = "Tunggakan (Rp)";

                row = 2;

                foreach (var reportData in reportModel.OverdueBillPerEducationCostDataVMs)
                {
                    worksheet.Cells["A" + row].Value = reportData.EducationCost.ClassLevel.Name;
                    worksheet.Cells["B" + row].Value = reportData.EducationCost.CostName;
                    // The due date is written as text in year-month-day form. Its fixed width
                    // keeps text order the same as date order, for example 2-digit months sort
                    // correctly.
                    worksheet.Cells["C" + row].Value = reportData.EducationCost.DueDate.ToString("yyyy-MM-dd");
                    worksheet.Cells["D" + row].Value = reportData.OverdueBill;

                    row += 1;
                }

                for (var i = 1; i <= 4; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                worksheet = package.Workbook.Worksheets.Add("PER SISWA");

                // The per-student sheet has nine columns. Column 4 holds the due date and columns
                // 7 to 9 hold the cost, paid and overdue amounts.
                worksheet.Column(4).Style.Numberformat.Format = "yyyy-mm-dd";
                worksheet.Column(7).Style.Numberformat.Format = "#,##0.00;-#,##0.00";
                worksheet.Column(8).Style.Numberformat.Format = "#,##0.00;-#,##0.00";
                worksheet.Column(9).Style.Numberformat.Format = "#,##0.00;-#,##0.00";

                worksheet.Cells["A1"].Value = "Tingkat Kelas";
                worksheet.Cells["B1"].Value = "Kelas";
                worksheet.Cells["C1"].Value = "Biaya Pendidikan";
                worksheet.Cells["D1"].Value = "Tanggal Jatuh Tempo";
                worksheet.Cells["E1"].Value = "NIS";
                worksheet.Cells["F1"].Value = "Nama Siswa";
                worksheet.Cells["G1"].Value = "Biaya (Rp)";
                worksheet.Cells["H1"].Value = "Pembayaran (Rp)";
                worksheet.Cells["I1"].Value = "Tunggakan (Rp)";

                row = 2;

                // Each entry carries its own fee, class group and student, which fill the
                // descriptive columns A to F.
                foreach (var reportData in reportModel.OverdueBillPerStudents)
                {
                    worksheet.Cells["A" + row].Value = reportData.EducationCost.ClassLevel.Name;
                    worksheet.Cells["B" + row].Value = reportData.ClassGroup.ClassGroupName;
                    worksheet.Cells["C" + row].Value = reportData.EducationCost.CostName;
                    worksheet.Cells["D" + row].Value = reportData.EducationCost.DueDate.ToString("yyyy-MM-dd");
                    worksheet.Cells["E" + row].Value = reportData.Student.IdentificationNumber;
                    worksheet.Cells["F" + row].Value = reportData.Student.Name;
                    worksheet.Cells["G" + row].Value = reportData.CostAmount;
                    worksheet.Cells["H" + row].Value = reportData.PaymentAmount;
                    worksheet.Cells["I" + row].Value = reportData.BillAmount;

                    row += 1;
                }

                for (var i = 1; i <= 9; i++)
                {
                    worksheet.Column(i).AutoFit();
                }

                // GetAsByteArray writes out the whole workbook, so every sheet must be complete
                // before this call.
                return new MemoryStream(package.GetAsByteArray());
            }
        }
    }
}
