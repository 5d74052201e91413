/*
 * Supplies the application menu as a fixed in-memory list and filters it by name. GetAllMenu
 * builds a fresh list on every call without touching the database. SearchMenu sorts that list by
 * Order, keeps the entries whose MenuName contains the search text regardless of case, and writes
 * the result back into the form model it was given.
 */
using ClassLibrary.Service.MenuModule.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClassLibrary.Service.MenuModule
{
    public class MenuService
    {
        /// <summary>
        /// Returns 19 entries in five categories: three PROSES, four INFORMATION, two REPORT, seven
        /// MASTER_DATA and three SETTING. Order runs from 0 to 17 with 5 used twice, and the name
        /// Data Siswa appears under two controllers, so a search for it returns two rows.
        /// </summary>
        public List<MenuSearchDataVM> GetAllMenu()
        {
            return new List<MenuSearchDataVM>
            {
                new MenuSearchDataVM {
                    // Every entry sets the same five fields: Category groups it through
                    // CategoryName, Action and Contoller hold the target names as strings,
                    // MenuName is shown and searched, and Order sorts. All entries use Index as
                    // the action except Activation, which uses Details.
                    Category = MenuCategoryEnum.PROSES,
                    Action = "Index",
                    Contoller = "Payment",
                    MenuName = "Pembayaran",
                    Order = 0
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.PROSES,
                    Action = "Index",
                    Contoller = "PaymentCancellation",
                    MenuName = "Pembatalan Pembayaran",
                    Order = 1
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.PROSES,
                    Action = "Index",
                    Contoller = "EducationCostOptionalRegistration",
                    MenuName = "Registrasi Biaya Pilihan",
                    Order = 2
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.INFORMATION,
                    Action = "Index",
                    Contoller = "BillAndPaymentInformation",
                    MenuName = "Tagihan dan Pembayaran",
                    Order = 3
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.INFORMATION,
                    Action = "Index",
                    Contoller = "PaymentInformation",
                    MenuName = "Riwayat Pembayaran",
                    Order = 4
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.INFORMATION,
                    Action = "Index",
                    Contoller = "PaymentCancellationInformation",
                    MenuName = "Riwayat Pembatalan Pembayaran",
                    Order = 5
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.INFORMATION,
                    Action = "Index",
                    Contoller = "StudentInformation",
                    MenuName = "Data Siswa",
                    Order = 5
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.REPORT,
                    Action = "Index",
                    Contoller = "PaymentReport",
                    MenuName = "Penerimaan Pembayaran",
                    Order = 6
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.REPORT,
                    Action = "Index",
                    Contoller = "OverdueBillReport",
                    MenuName = "Tunggakan Pembayaran / Lewat Jatuh Tempo",
                    Order = 7
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.MASTER_DATA,
                    Action = "Index",
                    Contoller = "Institution",
                    MenuName = "Yayasan / Lembaga",
                    Order = 8
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.MASTER_DATA,
                    Action = "Index",
                    Contoller = "EducationalLevel",
                    MenuName = "Jenjang Pendidikan",
                    Order = 9
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.MASTER_DATA,
                    Action = "Index",
                    Contoller = "School",
                    MenuName = "Sekolah",
                    Order = 10
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.MASTER_DATA,
                    Action = "Index",
                    Contoller = "EducationYear",
                    MenuName = "Tahun Ajaran dan Rombongan Belajar (Kelas)",
                    Order = 11
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.MASTER_DATA,
                    Action = "Index",
                    Contoller = "Student",
                    MenuName = "Data Siswa",
                    Order = 12
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.MASTER_DATA,
                    Action = "Index",
                    Contoller = "EducationCost",
                    MenuName = "Biaya Pendidikan",
                    Order = 13
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.MASTER_DATA,
                    Action = "Index",
                    Contoller = "ClassGroupStudent",
                    MenuName = "Penempatan Siswa ke Kelas dan Pindah Kelas",
                    Order = 14
                },
                 new MenuSearchDataVM {
                    Category = MenuCategoryEnum.SETTING,
                    Action = "Details",
                    Contoller = "Activation",
                    MenuName = "Aktivasi Aplikasi / Tingkatkan Lisensi",
                    Order = 15
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.SETTING,
                    Action = "Index",
                    Contoller = "DatabaseConnection",
                    MenuName = "Koneksi Database",
                    Order = 16
                },
                new MenuSearchDataVM {
                    Category = MenuCategoryEnum.SETTING,
                    Action = "Index",
                    Contoller = "UserAccess",
                    MenuName = "User dan Akses Aplikasi",
                    Order = 17
                }
            };
        }

        /// <summary>
        /// Always replaces MenuSearchDataVMs, so any list the caller put there is discarded. With
        /// MenuName null or empty, every entry comes back sorted by Order.
        /// </summary>
        public MenuSearchFormVM SearchMenu(MenuSearchFormVM model)
        {
            // OrderBy is stable, so the two Order 5 entries keep their list order:
            // PaymentCancellationInformation before StudentInformation.
            model.MenuSearchDataVMs = GetAllMenu().OrderBy(m => m.Order).ToList();
            // Both sides are lowercased for a case-insensitive substring match. Example: BAYAR
            // becomes bayar and keeps seven entries, each containing Pembayaran, while Registrasi
            // Biaya Pilihan and Biaya Pendidikan drop out.
            if(!String.IsNullOrEmpty(model.MenuName)) {
                model.MenuSearchDataVMs = model.MenuSearchDataVMs.Where(m => m.MenuName.ToLower().Contains(model.MenuName.ToLower())).ToList();
            }

            // Returns the instance it received, now holding the filtered list.
            return model;
        }
    }
}
