using System.Collections.Generic;
using CytaLio;
using TELRIRIX.Models;

namespace TELRIRIX.ViewModels
{
    /// <summary>
    /// The Device Settings tab's model: the settings being edited, the device configurations to
    /// choose from and the devices found by a scan.
    /// </summary>
    public class DeviceSettingViewModel
    {
        public bool IsAppOnline { get; set; }
        /// <summary>
        /// The scanner, made anew with the chosen configuration as its reference device.
        /// </summary>
        public ScanDevices ScannedDevices { get; set; } = new ScanDevices();
        public AppSettings ApplicationSettings { get; set; }
        public List<Device> ConfigDeviceList { get; set; }
    }
}
