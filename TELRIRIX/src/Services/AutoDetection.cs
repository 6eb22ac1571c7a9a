using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CytaLio;

namespace TELRIRIX.Services
{
    /// <summary>
    /// Looks for the PSU on the link DataCom is set to: first at the configured address, then over
    /// the device configuration's address range, and tells which mode the application is in.
    /// </summary>
    public class AutoDetection
    {
        public enum UIMode
        {
            OfflineMode,
            OnlineMode,
            BootloadMode
        }

        #region Members
        private readonly int m_PollingDelay;
        private readonly Device m_Device;
        private ScanDevices m_ScanDevices;
        private bool m_IsAbort = false;
        #endregion

        public AutoDetection(byte deviceAddress, int pollingDelay, Device device)
        {
            DeviceAddress = deviceAddress;
            m_PollingDelay = pollingDelay;
            m_Device = device;
        }

        #region Properties
        public UIMode ActiveMode { get; set; } = UIMode.OfflineMode;
        /// <summary>
        /// Set while a detection is wanted; the main window clears it once it has the result.
        /// </summary>
        public bool isPolled { get; set; }
        /// <summary>
        /// The model the PSU reported, null when none answered.
        /// </summary>
        public string Model { get; private set; }
        public byte DeviceAddress { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Runs on the worker thread. Progress reports carry the address tried and the command
        /// read there, as ScanDevices reports them. An abort asked during an earlier detection
        /// does not carry over.
        /// </summary>
        public void Execute(BackgroundWorker worker)
        {
            Model = null;
            m_IsAbort = false;
            Device configuredAddress = new Device
            {
                Commands = m_Device.Commands,
                AssignAddressRange = new List<AddressRange> { new AddressRange { StartAddress = DeviceAddress, EndAddress = DeviceAddress } }
            };
            foreach (Device reference in new[] { configuredAddress, m_Device })
            {
                m_ScanDevices = new ScanDevices(reference) { IsAbortScan = m_IsAbort };
                m_ScanDevices.ExecuteFirstScanDeviceDetectedFromActiveSerialDevice(worker, m_PollingDelay);
                ScanDeviceAttribute detected = m_ScanDevices.DetectedDevices.FirstOrDefault();
                if (detected != null)
                {
                    Model = detected.Model;
                    DeviceAddress = detected.Address;
                    return;
                }
                if (m_IsAbort)
                    return;
            }
        }

        /// <summary>
        /// Stops a detection under way, or lets the next one run.
        /// </summary>
        public void AbortDeviceScanning(bool abort)
        {
            m_IsAbort = abort;
            if (m_ScanDevices != null)
                m_ScanDevices.IsAbortScan = abort;
        }

        /// <summary>
        /// Takes a progress report of Execute: a model read without error at an address is the PSU
        /// answering there.
        /// </summary>
        public void UpdateProperties(ProgressChangedEventArgs e)
        {
            Command command = e.UserState as Command;
            if (command != null && !command.IsError && command.Register == 2)
            {
                Model = command.ActualData;
                DeviceAddress = (byte)e.ProgressPercentage;
            }
        }

        /// <summary>
        /// OnlineMode when a PSU answered with its model, else OfflineMode.
        /// </summary>
        public void CheckActiveMode()
        {
            ActiveMode = string.IsNullOrWhiteSpace(Model?.Replace("\0", string.Empty)) ? UIMode.OfflineMode : UIMode.OnlineMode;
        }
        #endregion
    }
}
