// Device stand-in for System.Management (WMI), which Linux lacks and Mono does not implement:
// ManagementObjectSearcher(query).Get() answers the two queries this project makes,
// Win32_processor's ProcessorID and Win32_BaseBoard's SerialNumber, read from this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // Any query naming neither class throws NotSupportedException in this stub, whereas
            // real WMI would run it against the system.
            if (query.IndexOf("Win32_processor", StringComparison.OrdinalIgnoreCase) >= 0)
                values["ProcessorID"] = ProcessorId();
            else if (query.IndexOf("Win32_BaseBoard", StringComparison.OrdinalIgnoreCase) >= 0)
                values["SerialNumber"] = BoardSerial();
            else
                throw new NotSupportedException("Query not answered by the device stand-in: " + query);
            return new ManagementObjectCollection(new[] { new ManagementObject(values) });
        }

        /// <summary>
        /// 16 hex digits taken from the CPU's identifying lines of /proc/cpuinfo.
        /// </summary>
        private static string ProcessorId()
        {
            var keys = new[] { "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU part", "flags" };
            var text = File.Exists("/proc/cpuinfo")
                ? string.Join("\n", File.ReadLines("/proc/cpuinfo")
                    .TakeWhile(l => l.Trim().Length > 0)
                    .Where(l => keys.Contains(l.Split(':')[0].Trim())))
                : Environment.ProcessorCount.ToString();
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                // The value here is the first 8 bytes of a SHA-256 hash of the CPU lines, written
                // as 16 hex digits, not the processor ID that WMI reports.
                return BitConverter.ToString(hash, 0, 8).Replace("-", "");
            }
        }

        private static string BoardSerial()
        {
            foreach (var path in new[] { "/sys/class/dmi/id/board_serial", "/etc/machine-id" })
            {
                try
                {
                    var value = File.ReadAllText(path).Trim();
                    if (value.Length > 0)
                        return value;
                }
                catch (Exception)
                {
                    // Unreadable without root or missing: try the next source.
                }
            }
            return "";
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly IEnumerable<ManagementObject> objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly IDictionary<string, object> values;

        internal ManagementObject(IDictionary<string, object> values)
        {
            this.values = values;
        }

        public object this[string propertyName]
        {
            // An unknown property name throws KeyNotFoundException in this stub; the real class
            // throws ManagementException.
            get { return values[propertyName]; }
        }
    }
}
