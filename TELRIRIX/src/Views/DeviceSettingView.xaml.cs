/*
 * A WPF user control that edits serial device settings and scans a serial bus for devices. It
 * holds one DeviceSettingViewModel: SetApplicationSettings copies its ApplicationSettings into the
 * text boxes, checkbox and serial control, the change handlers write edits back, and
 * GetUpdatedApplicationSettings returns them with the detected devices attached. When the app is
 * not online, a scan runs on a BackgroundWorker: DoWork calls ScanConnectedDevices, progress
 * reports refresh the grid and the label, and completion hides the overlay and shows any error.
 * The IsScanStart, IsScanPolled and IsScanComplete flags link the progress handler to the scan
 * loop, and the Save and Set Device buttons raise DeviceSettingSaved for the host.
 */
using CytaLio;
using TELRIRIX.Models;
using TELRIRIX.Services;
using TELRIRIX.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace TELRIRIX.Views
{
    /// <summary>
    /// Interaction logic for DeviceSettingView.xaml
    /// </summary>
    #region DeviceSettingView
    public partial class DeviceSettingView : UserControl
    {
        #region Attributes
        /// <summary>
        /// Subscribers receive the clicked button as sender, because both click handlers pass their
        /// own sender through.
        /// </summary>
        public delegate void DeviceSettingSavedHandeler(object sender, EventArgs e);
        public event DeviceSettingSavedHandeler DeviceSettingSaved;
        /// <summary>
        /// Static, so every instance shares this field, and each constructor replaces it with a new
        /// worker wired to that instance's handlers.
        /// </summary>
        private static BackgroundWorker deviceBackgroundWorker;

        private List<string> _ComportList;
        /// <summary>
        /// Created at field initialisation; the constructor then gives it a ScanDevices so the scan
        /// and abort paths have an object to work on.
        /// </summary>
        private DeviceSettingViewModel deviceSettingViewModel = new DeviceSettingViewModel();
        #endregion

        protected virtual void OnDeviceSettingSaved(object sender, EventArgs e)
        {
            DeviceSettingSaved?.Invoke(sender, e);
        }

        #region Properties
        /// <summary>
        /// The setter also pushes the list into the serial settings control, so assigning here
        /// refreshes the port choices shown.
        /// </summary>
        public List<string> ComportList
        {
            get { return _ComportList; }
            set
            {
                _ComportList = value;
                serialSettingControl.ComPortList = _ComportList;
            }

        }
        
        /// <summary>
        /// Set to true by the Set Device click, together with IsScanDeviceSetCompleted being set to
        /// false, just before DeviceSettingSaved is raised.
        /// </summary>
        public bool IsScanDeviceSet { get; set; }

        public bool IsScanDeviceSetCompleted { get; set; }
        /// <summary>
        /// Set to true by the Scan click and cleared by the progress handler once it sees
        /// IsScanComplete; only while it is true is the progress label updated.
        /// </summary>
        public bool IsScanPolled { get; set; }

        public bool IsScanStart { get; set; }
        public bool IsScanComplete { get; set; }
        
        public bool IsAppOnline
        {
            get { return deviceSettingViewModel.IsAppOnline; }
            set { deviceSettingViewModel.IsAppOnline = value; }
        }

        /// <summary>
        /// The setter creates a missing view model or ScanDevices first, so the flag always has an
        /// object to land on.
        /// </summary>
        public bool IsAbortScan
        {
            get {return  deviceSettingViewModel.ScannedDevices.IsAbortScan; }
            set { if (deviceSettingViewModel == null)
                    deviceSettingViewModel = new DeviceSettingViewModel();
                  if (deviceSettingViewModel.ScannedDevices != null)
                        deviceSettingViewModel.ScannedDevices.IsAbortScan = value;
                else
                {
                    deviceSettingViewModel.ScannedDevices = new ScanDevices();
                    deviceSettingViewModel.ScannedDevices.IsAbortScan = value;
                }
            }
            
        }

        private ScanDeviceAttribute m_ActiveScanDevice = null;
        
        /// <summary>
        /// When nothing has been chosen and exactly one device was detected, the getter picks that
        /// device and caches it; with zero or several it stays null until Set Device or
        /// SelectDeviceAddressFromList assigns one. Once cached, later changes to the list do not
        /// replace it.
        /// </summary>
        public ScanDeviceAttribute ActiveScanDevice
        {
            get 
            {
                if (m_ActiveScanDevice == null)
                {
                    if (deviceSettingViewModel != null)
                    {
                        if (deviceSettingViewModel.ScannedDevices != null)
                        {
                            if (deviceSettingViewModel.ScannedDevices.DetectedDevices.Count == 1)
                                m_ActiveScanDevice = deviceSettingViewModel.ScannedDevices.DetectedDevices[0];
                        }
                    }
                }

                return m_ActiveScanDevice;
            }
            internal set { m_ActiveScanDevice = value; }
        }

        /// <summary>
        /// Builds a fresh ObservableCollection on every call, so adding to or removing from the
        /// result does not change the scan's own list; returns null when there is no view model or
        /// ScanDevices.
        /// </summary>
        public ObservableCollection<ScanDeviceAttribute> DetectedDevices
        {
            get
            {
                if (deviceSettingViewModel != null)
                {
                    if (deviceSettingViewModel.ScannedDevices != null)
                    {
                        ObservableCollection<ScanDeviceAttribute> devices = new ObservableCollection<ScanDeviceAttribute>();
                        foreach (ScanDeviceAttribute device in deviceSettingViewModel.ScannedDevices.DetectedDevices)
                        {
                            devices.Add(device);
                        }
                        return devices;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Attaches the scan's detected devices to the settings object and returns that same
        /// settings object, so callers see later edits made through this control. Returns null when
        /// the view model or its settings are missing.
        /// </summary>
        public AppSettings GetUpdatedApplicationSettings()
        {
            if (deviceSettingViewModel != null)
                if (deviceSettingViewModel.ApplicationSettings != null)
                {
                    if (deviceSettingViewModel.ScannedDevices.DetectedDevices != null)
                        deviceSettingViewModel.ApplicationSettings.DetectedDevices = deviceSettingViewModel.ScannedDevices.DetectedDevices;
                    return deviceSettingViewModel.ApplicationSettings;
                }
                else
                    return null;
            else
                return null;
        }
        /// <summary>
        /// Clears earlier results, then scans each non-null range from the selected device
        /// reference in turn; an empty range list falls back to 0xC0..0xFF, which is 64 addresses
        /// (192 to 255). IsScanComplete is set only when the range list exists, so with no device
        /// reference or no range list the progress handler never hides the overlay and only the
        /// completion handler does. When DoWork calls it, it runs on the worker thread.
        /// </summary>
        public void ScanConnectedDevices(BackgroundWorker worker)
        {
            try
            {
                if (deviceSettingViewModel != null)
                {
                    deviceSettingViewModel.ScannedDevices.ClearDetectedDeviceList();
                    IsScanStart = true;
                    if (deviceSettingViewModel.ScannedDevices.DeviceReference != null)
                    {
                        List<AddressRange> addressRange = deviceSettingViewModel.ScannedDevices.DeviceReference.AssignAddressRange;
                        Comports ports = deviceSettingViewModel.ApplicationSettings.PortSettings;
                        if (addressRange!=null)
                        {
                            if(addressRange.Count>0)
                            {
                                foreach(AddressRange address in addressRange)
                                {
                                    if (address != null)
                                    {
                                        deviceSettingViewModel.ScannedDevices.ExecuteScanDevicesFromSerialDevice(address, worker, ports, 50);
                                    }
                                }
                            }
                            else
                            {
                                deviceSettingViewModel.ScannedDevices.ExecuteScanDevicesFromSerialDevice(new AddressRange { StartAddress = 0xC0, EndAddress = 0xff }, worker, ports, 50);
                            }
                            IsScanComplete = true;
                        }
                    }
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Returns a new, empty ScanDeviceAttribute when there is no ScanDevices; otherwise it asks
        /// ScanDevices for the device at this address, using the command service's static command
        /// set.
        /// </summary>
        public ScanDeviceAttribute GetActiveDeviceInfromation(byte address)
        {
            ScanDeviceAttribute scanDevice = new ScanDeviceAttribute();
            try
            {
                if (deviceSettingViewModel.ScannedDevices != null)
                {
                    scanDevice = deviceSettingViewModel.ScannedDevices.GetActiveDeviceInfromation(address, Services.MainCommandServices.CaseCommandService.StaticCommands);
                }
            }
            catch(Exception eror)
            {
                throw eror;
            }
            return scanDevice;

        }
        /// <summary>
        /// Stores the chosen name, then replaces ScannedDevices with a new ScanDevices built from
        /// the first configuration whose display name matches, so earlier detections and the abort
        /// flag are dropped. Where never returns null, so a name with no match makes First throw
        /// InvalidOperationException, which reaches the caller; with duplicate names the first
        /// entry wins.
        /// </summary>
        public void SelectDeviceFromList(string configDisplayName)
        {
            try
            {
                cmbConfigList.Text = configDisplayName;
                if (deviceSettingViewModel != null)
                {
                    if (deviceSettingViewModel.ApplicationSettings != null)
                        deviceSettingViewModel.ApplicationSettings.SelectedConfigurationFile = configDisplayName;

                    if (deviceSettingViewModel.ConfigDeviceList != null)
                    {
                        
                        var configs = deviceSettingViewModel.ConfigDeviceList.Where(dev => dev.ConfigDisplayName == configDisplayName);
                        
                        if (configs != null)
                        {
                            Device device = configs.First();
                            
                            deviceSettingViewModel.ScannedDevices = new ScanDevices(device);
                        }
                        

                    }
                }
               
            }
            catch(Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Forwards to ScanDevices; does nothing when the view model or ScanDevices is missing.
        /// </summary>
        public void AddDetectedDeviceToList(ScanDeviceAttribute deviceDetected)
        {
            try
            {
                if(deviceSettingViewModel != null)
                {
                    if(deviceSettingViewModel.ScannedDevices!=null)
                    {
                        deviceSettingViewModel.ScannedDevices.AddDetectedDeviceToList(deviceDetected);
                    }
                }

            }
            catch(Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// List form of AddDetectedDeviceToList, with the same no-op rule when the view model or
        /// ScanDevices is missing.
        /// </summary>
        public void AddDeviceList(List<ScanDeviceAttribute> devicesListDetected)
        {
            try
            {
                if (deviceSettingViewModel != null)
                {
                    if (deviceSettingViewModel.ScannedDevices != null)
                    {
                        deviceSettingViewModel.ScannedDevices.AddDetectedDeviceToList(devicesListDetected);
                    }
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }


        public void ClearDetectDeviceList()
        {
            try
            {
                if (deviceSettingViewModel != null)
                {
                    if (deviceSettingViewModel.ScannedDevices != null)
                        deviceSettingViewModel.ScannedDevices.ClearDetectedDeviceList();
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// The settings are stored before any control is filled, because setting txtHexAddress.Text
        /// fires TxtHexAddress_TextChanged, which writes the parsed address back into these same
        /// settings. An address of 10 is shown as "A" padded to "0A". A null deviceList keeps the
        /// configuration list and combo items from before. DataContext is set last, once the view
        /// model holds everything.
        /// </summary>
        public void SetApplicationSettings(AppSettings AppSettings, List<Device> deviceList=null)
        {
            try
            {
                if(deviceSettingViewModel == null)
                {
                    deviceSettingViewModel = new DeviceSettingViewModel();
                }
                deviceSettingViewModel.ApplicationSettings = AppSettings;
                if (deviceSettingViewModel != null)
                {
                    serialSettingControl.PortSettings = deviceSettingViewModel.ApplicationSettings.PortSettings;
                    appSettingGrid.DataContext = deviceSettingViewModel.ApplicationSettings;
                    txtHexAddress.Text = deviceSettingViewModel.ApplicationSettings.DeviceAddress.ToString("X").PadLeft(2, '0');
                    // The "0" format shows the delay with no decimal places.
                    txtPollingDelay.Text = String.Format("{0:0}", deviceSettingViewModel.ApplicationSettings.PollingDelay);
                    // Changing IsChecked fires the Checked or Unchecked handler, which writes the
                    // same value back.
                    chkEnableEnhancement.IsChecked = deviceSettingViewModel.ApplicationSettings.EnableInputReadingEnhancement;
                    if (deviceList != null)
                    {
                        deviceSettingViewModel.ConfigDeviceList = deviceList;
                        cmbConfigList.ItemsSource = GetConfigList(deviceList);
                    }

                    this.DataContext = deviceSettingViewModel;
                }
                
                
            }
            catch(Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Updates the settings and the text box together; for example, 5 is shown as "05".
        /// </summary>
        public void ChangeDefaultAddress(byte Address)
        {
            try
            {
                
                if (deviceSettingViewModel.ApplicationSettings != null)
                {
                    deviceSettingViewModel.ApplicationSettings.DeviceAddress = Address;
                    txtHexAddress.Text = deviceSettingViewModel.ApplicationSettings.DeviceAddress.ToString("X").PadLeft(2, '0');
                }
                
            }
            catch(Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Walks the whole list without stopping, so when several devices share an address the last
        /// match sets both ActiveScanDevice and the grid selection. The grid index equals the list
        /// index only while the grid is bound to this same list, as RefreshScanDeviceList sets it.
        /// </summary>
        public void SelectDeviceAddressFromList(byte address)
        {
            try
            {
                
                if (deviceSettingViewModel.ScannedDevices.DetectedDevices != null)
                {
                    for(int i=0; i<deviceSettingViewModel.ScannedDevices.DetectedDevices.Count; i++)
                    {
                        ScanDeviceAttribute dev = deviceSettingViewModel.ScannedDevices.DetectedDevices[i];
                        if(dev.Address == address)
                        {
                            ActiveScanDevice = dev;
                            deviceListDataGrid.SelectedIndex = i;
                        }
                    }
                }
                
            }
            catch (Exception error)
            {
                throw error;
            }
        }


        /// <summary>
        /// Handles progress reports, where the reported value is the address being scanned: 200
        /// shows "SCANNING DEVICE ADDRESS 0xC8". Reports that arrive before ScanConnectedDevices
        /// sets IsScanStart, or after completion clears it, are ignored. Once IsScanComplete is
        /// seen, it hides the overlay and clears both flags so later reports do nothing.
        /// </summary>
        public void RefreshScanDeviceList(int scanDeviceAddress)
        {
            try
            {
                if (IsScanStart)
                {
                    if (deviceSettingViewModel != null)
                    {
                        RefreshScanDeviceList();
                        if (IsScanPolled)
                        {
                            progressLabel.Content = "SCANNING DEVICE ADDRESS 0x" + scanDeviceAddress.ToString("X").PadLeft(2, '0');
                            if (IsScanComplete)
                            {
                                borderProgressBar.Visibility = Visibility.Hidden;
                                IsScanPolled = false;
                                IsScanStart = false;
                            }
                        }
                    }
                }
            }
            catch(Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Rebinds the grid to the scan list and calls Items.Refresh, so the rows are redrawn even
        /// when the same list instance was already bound.
        /// </summary>
        public void RefreshScanDeviceList()
        {
            try
            {
                if (deviceSettingViewModel != null)
                {
                    if (deviceSettingViewModel.ScannedDevices != null)
                    {
                        deviceListDataGrid.ItemsSource = deviceSettingViewModel.ScannedDevices.DetectedDevices;
                        deviceListDataGrid.Items.Refresh();
                    }
                }
            }
            catch(Exception error)
            {
                throw error;
            }
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Returns an empty list for a null or empty input; duplicate display names are kept in
        /// order.
        /// </summary>
        private List<string> GetConfigList(List<Device> list)
        {
            List<string> configNameList = new List<string>();
            if (list != null)
            {
                if (list.Count > 0)
                {
                    foreach (Device device in list)
                    {
                        configNameList.Add(device.ConfigDisplayName);
                    }

                }
            }

            return configNameList;
        }
        #endregion

        #region Event Handling
        public DeviceSettingView()
        {
            InitializeComponent();
            deviceSettingViewModel.ScannedDevices = new ScanDevices();
            // Any property change in the serial settings control enables the Save button.
            serialSettingControl.PropertyChanged += SerialSettingControl_PropertyChanged;

            deviceBackgroundWorker = new BackgroundWorker();

            // Progress reporting carries the scanned address to the UI thread, and cancellation
            // support is what allows the Stop button's CancelAsync.
            deviceBackgroundWorker.WorkerReportsProgress = true;
            deviceBackgroundWorker.WorkerSupportsCancellation = true;
            deviceBackgroundWorker.DoWork += new DoWorkEventHandler(deviceBackgroundWorker_DoWork);
            deviceBackgroundWorker.ProgressChanged += new ProgressChangedEventHandler(deviceBackgroundWorker_ProgressChanged);
            deviceBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(deviceBackgroundWorkerr_RunWorkerCompleted);
        }

        /// <summary>
        /// Disposal.
        /// </summary>
        public void Dispose()
        {
            // Removal works with new delegate instances because delegates compare equal by target
            // and method.
            deviceBackgroundWorker.DoWork -= new DoWorkEventHandler(deviceBackgroundWorker_DoWork);
            deviceBackgroundWorker.ProgressChanged -= new ProgressChangedEventHandler(deviceBackgroundWorker_ProgressChanged);
            deviceBackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(deviceBackgroundWorkerr_RunWorkerCompleted);

        }
        //********************** Event Handling

        private void deviceBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Runs on a thread-pool thread. Nothing is scanned while the app is online.
                // Exceptions leaving DoWork are captured by BackgroundWorker and arrive as e.Error
                // in the completion handler.
                if(!IsAppOnline)
                {
                    ScanConnectedDevices(deviceBackgroundWorker);
                }
            }
            catch(Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, so it
        /// can touch controls. The progress value is passed on as the address being scanned.
        /// </summary>
        private void deviceBackgroundWorker_ProgressChanged(object send, ProgressChangedEventArgs e)
        {
            try
            {
                if (!IsAppOnline)
                {
                    RefreshScanDeviceList(e.ProgressPercentage);
                }

            }
            catch (Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Runs after the scan ends, whether it finished, failed or was cancelled, and hides the
        /// overlay in every offline case; a failure in DoWork shows up here as e.Error and is
        /// reported in a warning box.
        /// </summary>
        private void deviceBackgroundWorkerr_RunWorkerCompleted(object send, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if(!IsAppOnline)
                {
                    borderProgressBar.Visibility = Visibility.Hidden;
                    if (e.Error != null)
                        MessageBox.Show("Scan Failed: " + e.Error.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }


        private void SerialSettingControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            btnSaveAppSettings.IsEnabled = true;
            Console.WriteLine("Device Setting Changed Detected");
        }

        private void BtnSaveAppSettings_Click(object sender, RoutedEventArgs e)
        {
            
            // Only raises the event; the edits are already in ApplicationSettings through the
            // change handlers, and the host can read them through GetUpdatedApplicationSettings.
            OnDeviceSettingSaved(sender, e);
        }

        private void TxtHexAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (deviceSettingViewModel.ApplicationSettings != null)
                {
                    // Empty text or a single space is skipped, so clearing the box while typing
                    // keeps the earlier address.
                    if(txtHexAddress.Text != "" && txtHexAddress.Text != " ")
                    {
                        String addressStr = txtHexAddress.Text;
                        // Three or more characters keep only the characters at positions 1 and 2:
                        // "xC8" and "0C8" both become "C8", and "ABCD" becomes "BC".
                        if (addressStr.Length >= 3)
                            addressStr = addressStr.Substring(1, 2);

                        // Parsed as hex into a byte: "C8" gives 200. Non-hex text throws
                        // FormatException, which is rethrown out of the event handler.
                        deviceSettingViewModel.ApplicationSettings.DeviceAddress = byte.Parse(addressStr, System.Globalization.NumberStyles.HexNumber);
                    }
                    
                }
            }
            catch(Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// NumberStyles.Number with a null provider uses the current culture, so a value such as
        /// "1,000" with group separators parses as 1000.
        /// </summary>
        private void TxtPollingDelay_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (deviceSettingViewModel.ApplicationSettings != null)
                {
                    // This parses on every keystroke; empty or partial non-numeric text leaves the
                    // delay as it was.
                    if (int.TryParse(txtPollingDelay.Text, System.Globalization.NumberStyles.Number, null, out int pollingDelay))
                        deviceSettingViewModel.ApplicationSettings.PollingDelay = pollingDelay;
                }
            }
            catch(Exception error)
            {
                throw error;
            }
        }

        private void BtnScanDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The overlay is shown even when the app is online, where no worker is started and
                // the click only shows the overlay and resets the flags.
                borderProgressBar.Visibility = Visibility.Visible;
                // The flags are reset before the worker starts, and IsAbortScan is cleared, so a
                // new scan is not stopped by an earlier Stop. If the worker is still busy, the
                // click only shows the overlay.
                if (deviceBackgroundWorker == null || !deviceBackgroundWorker.IsBusy)
                    IsScanComplete = IsAbortScan = IsScanStart = false;
                IsScanPolled = true;


                if (!IsAppOnline)
                {
                    if (deviceBackgroundWorker != null)
                    {
                        if (!deviceBackgroundWorker.IsBusy)
                        {
                            deviceBackgroundWorker.RunWorkerAsync();
                        }
                    }
                }

            }
            catch(Exception error)
            {
                throw error;
            }
        }
        /// <summary>
        /// Pushes a nested dispatcher frame that ends when a Background-priority callback runs, so
        /// the calling thread's dispatcher first processes all work queued at a higher priority,
        /// such as input and rendering.
        /// </summary>
        public void DoEvents()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                new DispatcherOperationCallback(f =>
                {     ((DispatcherFrame)f).Continue = false;
                    return null;
                }), frame);
            Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// The cast expects the grid rows to be ScanDeviceAttribute items. It applies the chosen
        /// device's address and port to the settings and controls; setting txtHexAddress.Text fires
        /// TxtHexAddress_TextChanged, which writes the same address back. The handler then marks
        /// the device as set and raises DeviceSettingSaved.
        /// </summary>
        private void BtnSetDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (deviceListDataGrid.SelectedItem != null)
                {
                    ScanDeviceAttribute activeScanDevice = (ScanDeviceAttribute)deviceListDataGrid.SelectedItem;
                    ActiveScanDevice = activeScanDevice;
                    if (deviceSettingViewModel != null)
                        if (deviceSettingViewModel.ApplicationSettings != null)
                            deviceSettingViewModel.ApplicationSettings.DeviceAddress = activeScanDevice.Address;
                    txtHexAddress.Text = activeScanDevice.Address.ToString("X").PadLeft(2, '0');
                    if (serialSettingControl.PortSettings != null)
                        serialSettingControl.PortSettings.PortName = activeScanDevice.Comport;

                    IsScanDeviceSet = true;
                    IsScanDeviceSetCompleted = false;
                    OnDeviceSettingSaved(sender, e);
                }
            }
            catch (Exception error)
            {
                throw error;
            }
        }

        private void DeviceListDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

            }
            catch(Exception error)
            {
                throw error;
            }
        }

        /// <summary>
        /// When online, only the abort flag on ScanDevices is raised, because no worker is running
        /// here. When offline, it acts only while the worker is busy: it raises the flag and calls
        /// CancelAsync, which only sets CancellationPending. The overlay is hidden at once, and the
        /// completion handler hides it again when the worker ends.
        /// </summary>
        private void BtnStopScanDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (deviceSettingViewModel != null)
                {
                    if (IsAppOnline)
                    {
                        if (deviceSettingViewModel.ScannedDevices != null)
                        {
                            deviceSettingViewModel.ScannedDevices.IsAbortScan = true;
                            borderProgressBar.Visibility = Visibility.Hidden;
                        }
                    }
                    else
                    {
                        if (deviceBackgroundWorker != null)
                        {
                            if (deviceBackgroundWorker.IsBusy)
                            {
                                deviceSettingViewModel.ScannedDevices.IsAbortScan = true;
                                borderProgressBar.Visibility = Visibility.Hidden;
                                deviceBackgroundWorker.CancelAsync();
                            }
                        }

                    }
                }
            }
            catch (Exception error)
            {
                throw error;
            }

        }

        /// <summary>
        /// Checked and Unchecked both copy the box's current state, so the same body serves both
        /// directions; IsChecked.Value holds a value because the box only takes two states here.
        /// </summary>
        private void ChkEnableEnhancement_Checked(object sender, RoutedEventArgs e)
        {
            if (deviceSettingViewModel.ApplicationSettings != null)
            {
                deviceSettingViewModel.ApplicationSettings.EnableInputReadingEnhancement = chkEnableEnhancement.IsChecked.Value;
            }
        }

        /// <summary>
        /// Mirror of the Checked handler; it writes false when the box is cleared.
        /// </summary>
        private void ChkEnableEnhancement_Unchecked(object sender, RoutedEventArgs e)
        {
            if (deviceSettingViewModel.ApplicationSettings != null)
            {
                deviceSettingViewModel.ApplicationSettings.EnableInputReadingEnhancement = chkEnableEnhancement.IsChecked.Value;
            }
        }

        #endregion //********************Event Handling
    }
    #endregion
}
