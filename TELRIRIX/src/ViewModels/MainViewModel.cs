using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using CytaLio;
using CytaLio.XDb;
using TELRIRIX.Models;
using TELRIRIX.Services;

namespace TELRIRIX.ViewModels
{
    /// <summary>
    /// The main window's model: the device configurations shipped beside the application, the
    /// saved application settings, the active device and the PSU's output state.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// The device configurations, shipped in the application's folder.
        /// </summary>
        private const string m_ConfigurationFileName = "DeviceConfiguration.xml";
        /// <summary>
        /// The XDb settings file, opened by bare name in the working directory: XDb takes its root
        /// element from the text after the last backslash.
        /// </summary>
        private const string m_SettingsFileName = "AppSettings.xml";
        /// <summary>
        /// The output is switched by bit 7 of this control register.
        /// </summary>
        private const ushort m_OperationRegister = 0x84;
        private const int m_PowerBit = 7;
        private bool m_IsPowerOn = false;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Loads the configurations and the settings; on first start the settings are the defaults,
        /// saved at once.
        /// </summary>
        public MainViewModel()
        {
            Devices = (List<Device>)XMLSerializer.LoadXMLDocumentfromFile(typeof(List<Device>),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, m_ConfigurationFileName)) ?? new List<Device>();

            XDbBase.OpenDb(m_SettingsFileName);
            MainAppSetting = XDbBase.GetSingle<AppSettings>(setting => true);
            if (MainAppSetting == null)
            {
                MainAppSetting = new AppSettings();
                ApplicationSettingSave();
            }
        }

        #region Properties
        public List<Device> Devices { get; private set; }
        public Device ActiveDevice { get; private set; }
        public AppSettings MainAppSetting { get; set; }
        /// <summary>
        /// The active device's commands.
        /// </summary>
        public List<Command> CommandList { get; private set; }

        /// <summary>
        /// The PSU's output state, bound to the power switch.
        /// </summary>
        public bool IsPowerOn
        {
            get { return m_IsPowerOn; }
            set
            {
                m_IsPowerOn = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsPowerOn"));
            }
        }

        /// <summary>
        /// Set when IsPowerOn is to be written to the PSU by the main loop.
        /// </summary>
        public bool IsWriteMainOperationPolled { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Makes the configuration of this model the active device. False when none matches.
        /// </summary>
        public bool GetSpecificDevice(string model)
        {
            Device device = Devices.FirstOrDefault(dev => string.Equals(dev.Model, model?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (device == null)
                return false;

            ActiveDevice = device;
            CommandList = device.Commands;
            return true;
        }

        public void ApplicationSettingSave()
        {
            MainAppSetting.Save();
        }

        /// <summary>
        /// Reads the output state back from the power bit of the last polled control command,
        /// unless a change of it is still waiting to be written.
        /// </summary>
        public void RefreshMainOperationControlCommand()
        {
            CommandSequence operation = MainCommandServices.CaseCommandService?.ControlCommands?.FirstOrDefault(cmd => cmd.Register == m_OperationRegister);
            if (operation != null && !IsWriteMainOperationPolled)
            {
                StatusRegister register = (StatusRegister)operation.DataFormat;
                register.UpdateCommandRegister(operation.Data);
                IsPowerOn = register.BitmapRegisters[m_PowerBit].State;
            }
        }
        #endregion
    }
}
