/*
 * Carries a serial number and a device id under snake_case property names.
 */
using System.ComponentModel.DataAnnotations;

namespace ClassLibrary.Service.ActivationModule.Models
{
    public class ApiActivationCheckForm
    {
        public string serial_number { get; set; }
        public string device_id { get; set; }
    }
}
