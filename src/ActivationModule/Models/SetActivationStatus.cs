/*
 * Activation states carry Indonesian labels through Display(Name): trial, invalid license, device
 * ID mismatch and activated. License levels run 0 to 4 in declaration order and have no labels.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.ActivationModule.Models
{
    public enum ActivationStatusEnum
    {
        [Display(Name = "Belum Diaktivasi / Uji Coba")]
        NOT_ACTIVATED_TRIAL,
        [Display(Name = "Lisensi Tidak Valid")]
        NOT_ACTIVATED_LICENSE_INVALID,
        [Display(Name = "ID Perangkat Berbeda Dengan ID Perangkat Yang Didaftarkan Pada Lisensi")]
        NOT_ACTIVATED_DEVICEID_INVALID,
        [Display(Name = "Sudah Diaktivasi / Lisensi Valid")]
        ACTIVATED,
    }

    public enum LicenseLevelEnum
    {
        LEVEL_0,
        LEVEL_1,
        LEVEL_2,
        LEVEL_3,
        LEVEL_4,
    }
}
