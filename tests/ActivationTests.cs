/*
 * Checks how ActivationService reads and writes the licence record in LicenseContext. The first
 * call on an empty store records a trial for this device, and later calls reuse that record. A
 * saved licence that fails the check, or a record made on another device, leaves the product not
 * activated, with a status that says why. Each test starts from a reset database.
 */
using System;
using System.Linq;
using ClassLibrary.Entities.DataAccessLayer;
using ClassLibrary.Entities.Models;
using ClassLibrary.Service.ActivationModule;
using ClassLibrary.Service.ActivationModule.Models;
using Xunit;

namespace ClassLibrary.Service.Tests
{
    /// <summary>
    /// The licence state as a first run records it, the activation form, and licences that fail the check.
    /// </summary>
    public class ActivationTests
    {
        public ActivationTests()
        {
            TestDatabase.Reset();
        }

        [Fact]
        public void GetActivation_FirstRunRecordsTrial_AndMadeUpLicenceIsInvalid()
        {
            var trial = new ActivationService().GetActivation();

            Assert.Equal(ActivationStatusEnum.NOT_ACTIVATED_TRIAL, trial.Status);
            Assert.Equal(LicenseLevelEnum.LEVEL_0, trial.LicenseLevel);
            // Only the length of the device id is fixed; its characters are not checked.
            Assert.Equal(12, trial.DeviceId.Length);
            // On a first run there is no earlier device, so the previous id equals the current
            // one.
            Assert.Equal(trial.DeviceId, trial.PreviousDeviceId);
            Assert.Equal("Belum Diaktivasi / Uji Coba", trial.StatusName);
            Assert.Equal("Mysql", trial.DatabaseType);
            Assert.True(trial.IsCurrentDatabaseSupported);

            // A second call keeps the trial status and adds no row: the store still holds one
            // licence record.
            Assert.Equal(ActivationStatusEnum.NOT_ACTIVATED_TRIAL, new ActivationService().GetActivation().Status);
            using (var license = new LicenseContext())
            {
                Assert.Equal(1, license.ApplicationLicenses.Count());
            }
            Assert.Equal(trial.DeviceId, new ActivationService().LoadActivationForm().DeviceId);

            var saved = new ActivationService().SaveActivation(new ActivationSaveFormVM
            {
                DeviceId = trial.DeviceId,
                SerialNumber = "SN0000000001",
                License = "ABCDEF123456",
                LicenseLevel = LicenseLevelEnum.LEVEL_3
            });

            // The made-up licence fails the check, so the status is licence-invalid and the level
            // falls to LEVEL_0 although LEVEL_3 was asked. The serial number is kept as entered,
            // and the next GetActivation reports the same status, so the failed save was stored.
            Assert.Equal(ActivationStatusEnum.NOT_ACTIVATED_LICENSE_INVALID, saved.Status);
            Assert.Equal(LicenseLevelEnum.LEVEL_0, saved.LicenseLevel);
            Assert.Equal("SN0000000001", saved.SerialNumber);
            Assert.Equal(ActivationStatusEnum.NOT_ACTIVATED_LICENSE_INVALID, new ActivationService().GetActivation().Status);
        }

        [Fact]
        public void GetActivation_LicenceOfAnotherDevice_GivesDeviceIdInvalid()
        {
            using (var license = new LicenseContext())
            {
                // The record is written directly, not through the service, with a device id the
                // test expects not to match this machine.
                license.ApplicationLicenses.Add(new ApplicationLicense { DeviceId = "AAAAAAAAAAAA", License = "123456789012", SerialNumber = "SN0000000002", LicenseLevel = 3, ActivationDate = DateTime.Now });
                license.SaveChanges();
            }

            var activation = new ActivationService().GetActivation();

            Assert.Equal(ActivationStatusEnum.NOT_ACTIVATED_DEVICEID_INVALID, activation.Status);
            // The stored id comes back as the previous device id, which shows the device the
            // licence was made for.
            Assert.Equal("AAAAAAAAAAAA", activation.PreviousDeviceId);
        }
    }
}
