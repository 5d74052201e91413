/*
 * Lists the modules that users are given access to, each with its menu text in its Display
 * attribute. DatabaseContextInitializer seeds one ApplicationModule row per member, in
 * Enum.GetValues order, but only when the database is first created. A member added later
 * therefore has no row until one is inserted.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Entities.Models
{
    /// <summary>
    /// The application's modules, one per menu entry, named after the entry's controller. A
    /// user's modules become role claims by member name, so the names must not change.
    /// </summary>
    public enum ModuleEnum
    {
        /// <summary>
        /// The members have no explicit values, so Payment is 0 and each following member is one
        /// more. ApplicationModule.Module stores that number, so inserting or reordering members
        /// would change which module the stored rows refer to.
        /// </summary>
        [Display(Name = "Pembayaran")]
        Payment,
        [Display(Name = "Pembatalan Pembayaran")]
        PaymentCancellation,
        [Display(Name = "Registrasi Biaya Pilihan")]
        EducationCostOptionalRegistration,
        [Display(Name = "Tagihan dan Pembayaran")]
        BillAndPaymentInformation,
        [Display(Name = "Riwayat Pembayaran")]
        PaymentInformation,
        [Display(Name = "Riwayat Pembatalan Pembayaran")]
        PaymentCancellationInformation,
        [Display(Name = "Data Siswa")]
        StudentInformation,
        [Display(Name = "Penerimaan Pembayaran")]
        PaymentReport,
        [Display(Name = "Tunggakan Pembayaran / Lewat Jatuh Tempo")]
        OverdueBillReport,
        [Display(Name = "Yayasan / Lembaga")]
        Institution,
        [Display(Name = "Jenjang Pendidikan")]
        EducationalLevel,
        [Display(Name = "Sekolah")]
        School,
        [Display(Name = "Tahun Ajaran dan Rombongan Belajar (Kelas)")]
        EducationYear,
        /// <summary>
        /// This member shares its display text with StudentInformation, so EnumHelper shows the
        /// same label for both; only the member name tells them apart.
        /// </summary>
        [Display(Name = "Data Siswa")]
        Student,
        [Display(Name = "Biaya Pendidikan")]
        EducationCost,
        [Display(Name = "Penempatan Siswa ke Kelas dan Pindah Kelas")]
        ClassGroupStudent,
        [Display(Name = "Aktivasi Aplikasi / Tingkatkan Lisensi")]
        Activation,
        [Display(Name = "Koneksi Database")]
        DatabaseConnection,
        [Display(Name = "User dan Akses Aplikasi")]
        UserAccess
    }
}
