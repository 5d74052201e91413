/*
 * Checks and records whether the application is activated on this machine. A device id is built
 * from the processor id and the baseboard serial number, which are read through WMI. A license
 * code is built from the device id, a key and a level number. Both values pass through the same
 * 12-character hash. GetActivation reads the newest stored license row, adds a trial row first if
 * the table is empty, and recomputes the code for every level to find the level and the status.
 * SaveActivation adds a new row and then calls GetActivation, so the row it just saved is the one
 * that gets read.
 */
using ClassLibrary.Entities.DataAccessLayer;
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Management;
using ClassLibrary.Entities.Models;
using System.Text;
using System.Security.Cryptography;
using ClassLibrary.Service.ActivationModule.Models;

namespace ClassLibrary.Service.ActivationModule
{
    public class ActivationService
    {
        private LicenseContext db = new LicenseContext();
        /// <summary>
        /// Hashes the input with SHA-256 over its UTF-8 bytes and writes the result as 64 uppercase
        /// hex characters. It then takes 12 of them from the eight 8-character blocks. From block i
        /// it takes character i. Block 0 also adds character 7, block 3 adds character 7, block 4
        /// adds character 0 and block 7 adds character 0. That gives 8 + 4 = 12 characters, the
        /// length the form models require.
        /// </summary>
        private static string GetHashString(string inputString)
        {
            byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(inputString));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
                sb.Append(b.ToString("X2"));

            string mess = sb.ToString();
            string mess2 = "";
            for (int i = 0; i < 8; i++)
            {
                mess2 = mess2 + mess.Substring(i * 8, (8)).Substring(i, 1);
                if (i == 0)
                    mess2 = mess2 + mess.Substring(i * 8, (8)).Substring(7, 1);
                if (i == 7)
                    mess2 = mess2 + mess.Substring(i * 8, (8)).Substring(0, 1);
                if (i == 3)
                    mess2 = mess2 + mess.Substring(i * 8, (8)).Substring(7, 1);
                if (i == 4)
                    mess2 = mess2 + mess.Substring(i * 8, (8)).Substring(0, 1);
            }
            return mess2;
        }

        private string MASTER_KEY = "MASTER_KEY_PLACEHOLDER";
        /// <summary>
        /// The license value stored in a seeded trial row. GetActivation checks for this same
        /// literal to detect the trial state.
        /// </summary>
        private string License_LEVEL_0 = "000000000000";
        /// <summary>
        /// The inputs are joined as device id, then key, then level, and that order is part of the
        /// result. GetActivation passes the level as the enum's number turned into a string, for
        /// example "3".
        /// </summary>
        private string GenerateLicense(string licenseLevel, string DeviceId)
        {
            return GetHashString((DeviceId + MASTER_KEY + licenseLevel));
        }

        /// <summary>
        /// If WMI returns several processors, the value of the last one is kept. If it returns
        /// none, the result is an empty string.
        /// </summary>
        private string ProcessorID()
        {

            ManagementObjectSearcher mos = new ManagementObjectSearcher("Select * From Win32_processor");
            ManagementObjectCollection moc = mos.Get();

            string result = "";

            foreach (ManagementObject mo in moc)
            {
                result = mo["ProcessorID"].ToString();
            }

            return result;
        }

        /// <summary>
        /// Same pattern as ProcessorID: the last board's SerialNumber wins, and the result is empty
        /// if WMI returns no boards.
        /// </summary>
        private string BaseBoardSerialNumber()
        {
            ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
            ManagementObjectCollection moc = mos.Get();

            string result = "";
            foreach (ManagementObject mo in moc)
            {
                result = (string)mo["SerialNumber"];
            }

            return result;
        }

        /// <summary>
        /// The id stays the same only while the processor and the baseboard report the same values,
        /// so a change in either one gives a new id.
        /// </summary>
        public string GetDeviceId()
        {
            var processorID = ProcessorID();
            var baseBoardSerialNumber = BaseBoardSerialNumber();
            return GetHashString(processorID + baseBoardSerialNumber);
        }

        /// <summary>
        /// The newest row is the one with the highest ApplicationLicenseId. When the table is
        /// empty, a trial row is saved at once so that later calls find a row.
        /// </summary>
        private ApplicationLicense LoadActivationLicenseFromDatabase()
        {
            ApplicationLicense license = null;
            if (db.ApplicationLicenses.Any())
            {
                license = db.ApplicationLicenses.OrderByDescending(a => a.ApplicationLicenseId).FirstOrDefault();
            }
            else
            {
                license = new ApplicationLicense
                {
                    DeviceId = GetDeviceId(),
                    License = License_LEVEL_0,
                    ActivationDate = DateTime.Now,
                    LicenseLevel = 0,
                    SerialNumber = "000000000000",
                };
                db.ApplicationLicenses.Add(license);
                db.SaveChanges();
            }
            return license;
        }

        public ActivationDataVM GetActivation()
        {
            var data = LoadActivationLicenseFromDatabase();
            var license = data.License;

            var activation = new ActivationDataVM();
            activation.DeviceId = GetDeviceId();
            activation.PreviousDeviceId = data.DeviceId;
            activation.SerialNumber = data.SerialNumber;
            activation.ActivationDate = data.ActivationDate;
            activation.License = license;
            activation.LicenseLevel = LicenseLevelEnum.LEVEL_0;

            // When the hardware has changed, the stored code is checked against the stored device
            // id. The level then still reflects the saved license, while the status below reports
            // the device mismatch.
            string tempDeviceId = activation.DeviceId;
            if (activation.DeviceId != activation.PreviousDeviceId)
            {
                tempDeviceId = activation.PreviousDeviceId;
            }
            // Every level is tried in turn. A later match overwrites an earlier one. If nothing
            // matches, the level stays at LEVEL_0.
            foreach (int levelEnumValue in Enum.GetValues(typeof(LicenseLevelEnum)))
            {
                string levelEnumCode = levelEnumValue.ToString();
                var newLicense = GenerateLicense(levelEnumCode, tempDeviceId);
                if (license == newLicense)
                {
                    activation.LicenseLevel = (LicenseLevelEnum)int.Parse(levelEnumCode);
                }
            }
            
            // The checks run in order: the trial literal first, then a device mismatch, then any
            // non-zero level. A code that matches only level 0, or no level at all, ends up as
            // NOT_ACTIVATED_LICENSE_INVALID.
            if(license == "000000000000")
            {
                activation.Status = ActivationStatusEnum.NOT_ACTIVATED_TRIAL;
            }
            else if (activation.DeviceId != activation.PreviousDeviceId)
            {
                activation.Status = ActivationStatusEnum.NOT_ACTIVATED_DEVICEID_INVALID;
            }
            else if (activation.LicenseLevel != LicenseLevelEnum.LEVEL_0)
            {
                activation.Status = ActivationStatusEnum.ACTIVATED;
            }
            else
            {
                activation.Status = ActivationStatusEnum.NOT_ACTIVATED_LICENSE_INVALID;
            }
            return activation;
        }

        public ActivationCheckFormVM LoadActivationForm()
        {
            return new ActivationCheckFormVM
            {
                DeviceId = GetDeviceId()
            };
        }

        /// <summary>
        /// The device id is taken from this machine, and model.DeviceId is not stored.
        /// GetActivation does not read the stored LicenseLevel; it works the level out again from
        /// the license code.
        /// </summary>
        public ActivationDataVM SaveActivation(ActivationSaveFormVM model)
        {
            var license = new ApplicationLicense
            {
                DeviceId = GetDeviceId(),
                License = model.License,
                ActivationDate = DateTime.Now,
                SerialNumber = model.SerialNumber,
                LicenseLevel = (int)model.LicenseLevel
            };
            db.ApplicationLicenses.Add(license);
            db.SaveChanges();

            return GetActivation();
        }
    }
}
