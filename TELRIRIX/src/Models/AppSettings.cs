using System.Collections.Generic;
using System.Linq;
using CytaLio;
using CytaLio.ComInterface;
using CytaLio.XDb;

namespace TELRIRIX.Models
{
    /// <summary>
    /// The application's saved settings, kept in the XDb settings file the way the library keeps
    /// its own (ITS.Settings beside Comports). A new instance holds the first-start defaults.
    /// </summary>
    public class AppSettings : XDbBase
    {
        public AppSettings()
        {
            ComInterface = DataCom.ComType.RS485;
            // The first serial port the system reports, as ScanDevices picks one when none is set.
            PortSettings = new Comports(DeviceSerial.GetPortNames().FirstOrDefault() ?? "");
            DeviceAddress = 0xC0;
            DetectedDevices = new List<ScanDeviceAttribute>();
            PollingDelay = 100;
            SelectedConfigurationFile = "";
        }

        #region Properties
        /// <summary>
        /// The link the PSU is reached through, handed to DataCom.SetDevice with PortSettings.
        /// </summary>
        public DataCom.ComType ComInterface { get; set; }
        public Comports PortSettings { get; set; }
        /// <summary>
        /// Modbus address of the active PSU.
        /// </summary>
        public byte DeviceAddress { get; set; }
        public List<ScanDeviceAttribute> DetectedDevices { get; set; }
        /// <summary>
        /// Pause between bus transactions, in milliseconds.
        /// </summary>
        public int PollingDelay { get; set; }
        public bool EnableInputReadingEnhancement { get; set; }
        /// <summary>
        /// Display name of the device configuration chosen in the settings.
        /// </summary>
        public string SelectedConfigurationFile { get; set; }
        #endregion
    }
}
