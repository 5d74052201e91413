/*
 * Runs the library from a console in one fixed sequence. It creates a branch, a level with two
 * class levels, a school, an education year with one class group, two enrolled students, one cost
 * per class level and a payment officer. It then records a partial payment and prints the bill
 * summary and the menu. Each step takes ids returned by earlier create calls, so the steps cannot
 * be reordered. Each step also builds a new service, and the returned ids and view models are the
 * only link between steps in this method.
 */
using System;
using System.Linq;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.BillAndPaymentInformationModule;
using ClassLibrary.Service.BillAndPaymentInformationModule.Models;
using ClassLibrary.Service.ClassGroupStudentModule;
using ClassLibrary.Service.EducationalLevelModule;
using ClassLibrary.Service.EducationalLevelModule.Models;
using ClassLibrary.Service.EducationCostModule;
using ClassLibrary.Service.EducationCostModule.Models;
using ClassLibrary.Service.EducationYearModule;
using ClassLibrary.Service.EducationYearModule.Models;
using ClassLibrary.Service.InstitutionModule;
using ClassLibrary.Service.InstitutionModule.Models;
using ClassLibrary.Service.MenuModule;
using ClassLibrary.Service.MenuModule.Models;
using ClassLibrary.Service.PaymentModule;
using ClassLibrary.Service.PaymentModule.Models;
using ClassLibrary.Service.SchoolModule;
using ClassLibrary.Service.SchoolModule.Models;
using ClassLibrary.Service.StudentModule;
using ClassLibrary.Service.StudentModule.Models;
using ClassLibrary.Service.UserAccessModule;
using ClassLibrary.Service.UserAccessModule.Models;

namespace Example
{
    /// <summary>
    /// A caller of the library, as the web front end would be: each step makes a new service, as
    /// a new request would. It sets up a school year, takes one payment and prints the figures.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // The returned branch id links the school created below to this branch.
            int branchId = new InstitutionService().CreateInstitutionBranch(new InstitutionBranchCreateFormVM
            {
                InstitutionBranchName = "Cabang Utama", Address = "Jl. Merdeka 1", City = "Bandung", Province = "Jawa Barat"
            });

            var level = new EducationalLevelCreateFormVM { Name = "SD", Detail = "Sekolah Dasar", NumberOfSchoolYears = 6, NumberOfSemestersPerSchoolYear = 2 };
            // The billing and overdue queries sort costs by ClassLevelOrder, so this number sets
            // the order in which this level's rows appear.
            level.EducationalLevelCreateFormDetailClassLevelVMs.Add(new EducationalLevelCreateFormDetailClassLevelVM { ClassLevelOrder = 1, Name = "Kelas 1" });
            level.EducationalLevelCreateFormDetailClassLevelVMs.Add(new EducationalLevelCreateFormDetailClassLevelVM { ClassLevelOrder = 2, Name = "Kelas 2" });
            int levelId = new EducationalLevelService().CreateEducationalLevel(level);

            int schoolId = new SchoolService().CreateSchool(new SchoolCreateFormVM
            {
                Name = "SD Harapan", EducationalLevelId = levelId, InstitutionBranchId = branchId, Address = "Jl. Merdeka 2", City = "Bandung"
            });

            // The year's form lists the school's class levels; one class group for the first.
            var yearService = new EducationYearService();
            // The range runs from Juli 2026 to Juni 2027, which is twelve months; counted as
            // MonthYearId, Juli 2026 is 1 and Juni 2027 is 12. This first load starts with an
            // empty list.
            var year = yearService.LoadCreateForm(new EducationYearCreateFromVM
            {
                SchoolId = schoolId, MonthFrom = MonthEnum.Juli, YearFrom = 2026, MonthTo = MonthEnum.Juni, YearTo = 2027
            });
            // Asks for one class group at the first class-level entry.
            year.EducationYearCreateFromClassLevelCountVMs[0].ClassLevelCount = 1;
            // The count is set and the form is loaded a second time; only after that is the first
            // group's detail entry indexed and named.
            year = yearService.LoadCreateForm(year);
            year.EducationYearCreateFromClassLevelCountVMs[0].EducationYearCreateFromClassLevelDetailVMs[0].ClassGroupName = "1A";
            int yearId = new EducationYearService().CreateEducationYear(year);
            // Single throws unless the saved year has exactly one class group, which the count of
            // 1 above asks for.
            var classGroupId = new EducationYearService().LoadEditForm(yearId).EducationYearEditFromDetailClassGroupVMs.Single().ClassGroupId;
            // Takes the class level id from the form model that LoadCreateForm filled, not from
            // the database.
            int classLevelId = year.EducationYearCreateFromClassLevelCountVMs[0].ClassLevelId;

            // The index i builds numbers such as NIS 20260001 for the first student and 20260002
            // for the second, and picks gender L then P. ToArray runs the creates now; without it,
            // the lazy Select would create the students again each time the sequence is
            // enumerated.
            int[] studentIds = new[] { "Budi Santoso", "Siti Aminah" }.Select((name, i) => new StudentService().CreateStudent(new StudentCreateFormVM
            {
                Name = name, IdentificationNumber = "2026000" + (i + 1), NationalIdentificationNumber = "00987654" + (i + 1),
                Gender = i == 0 ? GenderEnum.L : GenderEnum.P, BiologicalMotherName = "Ibu " + name, PlaceOfBirth = "Bandung",
                BirthDate = new DateTime(2019, 3, 1 + i), Address = "Jl. Melati " + (i + 1), City = "Bandung"
            })).ToArray();
            foreach (int studentId in studentIds)
            {
                // Prints whatever AddStudentToClassGroup returns for each student.
                Console.WriteLine(new ClassGroupStudentService().AddStudentToClassGroup(classGroupId, studentId));
            }

            // A PerClassLevel cost is billed to every student enrolled at its class level; only
            // OptionalCost needs the student among its choosers. GetBillAndPayment counts the cost
            // as overdue if its due date is before the day the program runs, and as a current bill
            // otherwise.
            new EducationCostService().CreateEducationCost(new EducationCostCreateFormVM
            {
                EducationYearId = yearId, ClassLevelId = classLevelId, CostType = CostTypeEnum.PerClassLevel,
                CostName = "SPP Juli", CostStr = "500.000", DueDate = new DateTime(2026, 7, 10)
            });

            var officer = new UserAccessCreateVM { Email = "kasir@sdharapan.sch.id", Name = "Kasir", Password = "rahasia", PasswordConfirmation = "rahasia" };
            // Single throws unless exactly one module entry is Payment; selecting it gives the
            // officer that module.
            officer.UserAccessCreateDetailApplicationModuleVMs.Single(m => m.Module == ModuleEnum.Payment).IsSelected = true;
            // The returned id becomes the officer passed to SavePayment below.
            int officerId = new UserAccessService().CreateNewUserAccess(officer);

            // The cashier's form: the student's bill, of which 200.000 is paid now.
            var bill = new PaymentService().LoadBillFrom(new BillPaymentFormVM { StudentId = studentIds[0] });
            // Only the first bill row gets a payment; any other rows stay unset.
            bill.BillDataVMs[0].PaymentAmountStr = "200.000";
            // The sum field is set to the same text as the single row's payment.
            bill.PaymentAmmountSumStr = "200.000";
            // The amount received, 250.000, is set apart from the 200.000 payment.
            bill.MoneyReceivedAmountStr = "250.000";
            bill.Notes = "Cicilan pertama";
            var payment = new PaymentService().SavePayment(bill, officerId);
            Console.WriteLine("Pembayaran #" + payment.PaymentId + " disimpan");

            // Looks up the first student through the NIS built above. With all false, the result
            // is paged by the model's CurrentPage and PageSize.
            var info = new BillAndPaymentInformationService().GetBillAndPayment(new BillAndPaymentInformationSearchFormVM
            {
                EducationYearId = yearId, IdentificationNumber = "20260001"
            }, false);
            Console.WriteLine("Siswa: " + info.Student.Name + " (" + info.Student.IdentificationNumber + "), " + info.EducationYearName);
            foreach (var row in info.BillAndPaymentInformationSearchDataVMs)
            {
                // Prints one line per billed cost; the class group shown is the student's latest
                // at that cost's class level.
                Console.WriteLine("  " + row.ClassGroup.ClassLevel.Name + " " + row.ClassGroup.ClassGroupName + " | " + row.EducationCost.CostName
                    + " | biaya " + row.CostAmount.ToString("N0") + " | dibayar " + row.PaymentAmount.ToString("N0") + " | tagihan " + row.BillAmount.ToString("N0"));
            }
            // Cost and payment totals are sums of the rows. Tagihan and lewat jatuh tempo split
            // the amount owed by due date.
            Console.WriteLine("Total biaya " + info.CostAmmount.ToString("N0") + ", total pembayaran " + info.PaymentAmmount.ToString("N0")
                + ", tagihan " + info.BillAmmount.ToString("N0") + ", lewat jatuh tempo " + info.OverdueBillAmmount.ToString("N0")
                + ", total tagihan " + info.TotalBillAmmount.ToString("N0"));

            Console.WriteLine("Menu:");
            // An empty search form lists the menus with no filter set.
            foreach (var menu in new MenuService().SearchMenu(new MenuSearchFormVM()).MenuSearchDataVMs)
            {
                Console.WriteLine("  " + menu.Category + " - " + menu.MenuName + " (" + menu.Contoller + "/" + menu.Action + ")");
            }
        }
    }
}
