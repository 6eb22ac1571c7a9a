/*
 * Runs the connection to one power-supply case through two static BackgroundWorkers. On load,
 * Window_Loaded reads the named device config, sets up the serial interface and command services,
 * and starts auto-detection. When detection ends online, the completion handler switches to the
 * detected model and address, reads the case's data once on the UI thread, and starts the main
 * worker. That worker loops reading monitoring data and acting on request flags raised by the view
 * controls and by MainCommandServices' static services. Its progress reports let the UI thread
 * refresh whichever tab is selected and clear flags that have been handled. Window_Loaded must
 * have created autodetect and mainCommandServices before the refresh, skip-scan or address
 * handlers can work; until then those handlers throw and only log the error.
 */
using TELRIRIX.Services;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Serialization;
using TELRIRIX.ViewModels;

using CytaLio;
using CytaLio.ComInterface;
using System.Threading;
using TELRIRIX.Views;
using System.Windows.Media.Animation;

namespace TELRIRIX
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shown unchanged in txtUIVersion by the constructor, leading space included.
        /// </summary>
        private string Version = " V2024.07.04.001";
        // References ******************************************************************
        private ViewModels.MainViewModel modelReference;
        /// <summary>
        /// Created in Window_Loaded only when the named device config and its command list are
        /// found. Until then, every handler that dereferences it throws, and its catch block sends
        /// the message to the debugger output.
        /// </summary>
        private AutoDetection autodetect;
        /// <summary>
        /// Both workers are static, but their handlers are this instance's methods and are attached
        /// in the constructor. RunWorkerAsync throws InvalidOperationException on a busy worker,
        /// which is why every start first checks IsBusy.
        /// </summary>
        private static BackgroundWorker mainBackgroundWorker = new BackgroundWorker();
        private static BackgroundWorker autoDetectBackgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Replaced with a new instance after each successful online detection. Settings such as
        /// PollingDelay are therefore set again on the new object after it is created.
        /// </summary>
        private static MainCommandServices mainCommandServices;
        /// <summary>
        /// Tracks the maximize/restore toggle itself instead of reading WindowState. It is static,
        /// so all instances share it.
        /// </summary>
        private static bool _maximized = false;
        // *****************************************************************************
        private bool isPolled = false;
        /// <summary>
        /// Set on the UI thread by the refresh button while polling is active. The worker loop
        /// reads it, copies it to mainCommandServices.IsAbort and breaks. RunWorkerCompleted clears
        /// it again.
        /// </summary>
        private bool isAbort = false;
        /// <summary>
        /// Error state from the most recent progress report. It selects the error icon in
        /// SetRefreshButtonImage.
        /// </summary>
        private bool isError = false;

        /// <summary>
        /// Raised by the Details view's TabSelectionChanged event. The next progress report handled
        /// while the Details tab is selected uses it to update lblActiveButton, then clears it.
        /// </summary>
        private bool isDetailTabChange = false;

        //Control Trays
        private MenuItem[] detailContextMenuItem = new MenuItem[16];
        /// <summary>
        /// Records the selected index on user-driven tab changes in TabControl_SelectionChanged;
        /// here it is only written to the console.
        /// </summary>
        private int mainTabIndex = 0;
        /// <summary>
        /// Set by the worker thread for the length of a firmware update or command-sequence run.
        /// While it is set, TabControl_SelectionChanged pushes the selection back to the tab doing
        /// the work.
        /// </summary>
        private bool cancellingTabSelectionChange = false;
        /// <summary>
        /// Marks that the next SelectionChanged comes from this code resetting the tab. The handler
        /// then skips that one event and clears the flag, so the reset does not trigger itself
        /// again.
        /// </summary>
        private bool isSelfTrigggieredTabSelectionChange = false;
        /// <summary>
        /// Raised around programmatic updates of cmbAddress. It stops CmbAddress_SelectionChanged
        /// from running SetSelectedAddress, which would save settings and queue a re-read of the
        /// case.
        /// </summary>
        private bool IsBackEndEventRunning = false;
        // Initialize ************************************************************************************************************************************

        public MainWindow()
        {
            // A failure anywhere in setup is only logged to the debugger output; the window is
            // still created.
            try
            {
                // Must run first, because every named control used below is created by it.
                InitializeComponent();

                // Initialie Background Objects
                mainBackgroundWorker.WorkerReportsProgress = true;
                // Cancellation support lets the stop and exit handlers call CancelAsync. The
                // polling loop itself ends through isPolled and isAbort, not through
                // CancellationPending.
                mainBackgroundWorker.WorkerSupportsCancellation = true;

                // The detection worker also reports progress: ProgressPercentage carries the
                // address being probed and UserState carries the Command.
                autoDetectBackgroundWorker.WorkerSupportsCancellation = true;
                autoDetectBackgroundWorker.WorkerReportsProgress = true;

                // Create Event for BackGround Worker
                CreateAutoDetectEvent();
                // Handlers are attached once here. The detection completion handler detaches and
                // reattaches the main handlers before it starts polling.
                CreateMainBackgroundWorkerEvent();
                //initialize Custom Event

                mainTabControl.Items.CurrentChanging += new CurrentChangingEventHandler(mainTabControl_CurrentChanging);

                // A saved device setting feeds new settings into the model and may start a new
                // detection pass.
                DeviceSettingViewUserControl.DeviceSettingSaved += DeviceSettingViewUserControl_DeviceSettingSaved;
                // A firmware update that finishes while offline may start detection again through
                // InitiateAutoDetectionRoutine.
                FirmwareUpdateViewUserControl.FWUpdateOfflineCompleted += FirmwareUpdateViewUserControl_FWUpdateOfflineCompleted;
                // Only raises isDetailTabChange; the progress handler does the label update.
                DetailViewUserControl.TabSelectionChanged += DetailViewUserControl_TabSelectionChanged;
                // Resets the sample counter of the data-logging sequence service.
                DataLoggingViewUserControl.ResetCounterTriggered += DataLoggingViewUserControl_ResetCounterTriggered;

                // Lets the borderless window be dragged from any point that does not handle
                // MouseDown itself.
                this.MouseDown += Window_MouseDown;

                // Initial caption. TabControl_SelectionChanged replaces it with the header of the
                // selected tab.
                lblActiveButton.Text = "Dashboard";
                txtUIVersion.Text = Version;
            }
            catch (Exception ex)
            {
                // The debugger control is used as the application-wide error log throughout this
                // class.
                DebuggerViewUserControl.UpdateSerialOutput("Application Initialization Error: " + ex.Message);
            }
        }



        // USER INTERFACE Events ************************************************************************************************
        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every bound window command can always run.
            e.CanExecute = true;
        }

        private void CloseWindowCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Routes the custom title-bar buttons through SystemCommands, so the window behaves as
            // it would with standard chrome.
            SystemCommands.CloseWindow(this);
        }

        /// <summary>
        /// Alternates between maximize and restore, based on _maximized.
        /// </summary>
        private void MaximizeWindowCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // If the window was maximized some other way, _maximized can disagree with the real
            // state, and the first click then maximizes again.
            if (_maximized)
            {
                SystemCommands.RestoreWindow(this);
                _maximized = false;
            }
            else
            {
                SystemCommands.MaximizeWindow(this);
                _maximized = true;
            }

        }

        /// <summary>
        /// Minimizes the window through the shell command.
        /// </summary>
        private void MinimizeWindowCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        /// <summary>
        /// Acts as a connect/disconnect toggle. While not polling and offline it restarts
        /// auto-detection. While polling it only requests a stop; the worker loop reacts to
        /// isAbort.
        /// </summary>
        private void ImgRefreshButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // isPolled is true only while a main polling session is active, as set by the
                // detection completion handler.
                if (!isPolled)
                {
                    // A click in any other mode, for example bootload mode, does nothing.
                    if (autodetect.ActiveMode == AutoDetection.UIMode.OfflineMode)
                    {
                        if (!mainBackgroundWorker.IsBusy)
                        {
                            // Both abort flags are cleared so that the next polling loop does not
                            // exit on its first pass.
                            mainCommandServices.IsAbort = isAbort = false;
                            if (!autoDetectBackgroundWorker.IsBusy)
                            {
                                // Detection progress is shown in the status text, and the user is
                                // returned to the Dashboard.
                                mainTabControl.SelectedItem = tabDashboard;
                                // The detection progress and completion handlers ignore results
                                // unless autodetect.isPolled is set, so it must be set before the
                                // worker starts.
                                autodetect.isPolled = true;
                                // Passing false clears a skip request left over from an earlier
                                // BtnSkipScan click, which passes true.
                                autodetect.AbortDeviceScanning(false);
                                // The skip button stays visible only while a scan runs; the
                                // detection completion handler hides it again.
                                btnSkipScan.Visibility = Visibility.Visible;
                                // DoWork runs autodetect.Execute on a pool thread. Progress and
                                // completion come back on the UI thread.
                                autoDetectBackgroundWorker.RunWorkerAsync();
                            }
                            else
                            {
                                // Offline mode with a busy detection worker means an earlier scan
                                // has not finished yet; nothing is started.
                                DebuggerViewUserControl.UpdateSerialOutput("Error: Status was offline but Auto Detection Routine still running.");
                            }
                        }
                        else
                        {
                            // Offline mode while the main worker is still busy means the polling
                            // loop has not finished yet.
                            DebuggerViewUserControl.UpdateSerialOutput("Error: Status was offline but Main Command services still active");
                        }
                    }
                }
                else
                {
                    // Only requests the stop. The loop breaks at its next check of isAbort, and
                    // RunWorkerCompleted then sets the offline state.
                    isAbort = true;
                    // Setting offline mode now means the next click, once the worker has ended,
                    // starts detection again.
                    autodetect.ActiveMode = AutoDetection.UIMode.OfflineMode;
                }
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Auto Detection Routine Completed Error: " + ex.Message);
            }

        }

        /// <summary>
        /// Only the left button starts a drag; DragMove throws unless the left button is pressed.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        // Main Algorithim *********************************************************************************************

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Any failure during startup setup is logged, and the window stays open without a
            // connection.
            try
            {

                // Builds the view model, which holds settings, device configs and the command list
                // that the rest of startup reads.
                modelReference = new MainViewModel();

                // Initialize Specific Command **********************************
                if (modelReference.GetSpecificDevice("FCM10KW-N-P"))
                {
                    // Everything below runs only when the named device config exists. Otherwise
                    // DataContext stays unset and detection never starts. SetDevice chooses which
                    // device's command definitions the generator uses.
                    CommandGenerator.SetDevice(modelReference.ActiveDevice);

                    // Detail view labels come from the active device's config.
                    DetailViewUserControl.UpdateTemperatureLabel(modelReference.ActiveDevice.TemperatureLabels);

                    // Fills the port choices with the serial ports present on this machine right
                    // now.
                    DeviceSettingViewUserControl.ComportList = DeviceSerial.GetPortNames().ToList();
                    DeviceSettingViewUserControl.SetApplicationSettings(modelReference.MainAppSetting, modelReference.Devices);
                    // Shows the active config as selected in the device list.
                    DeviceSettingViewUserControl.SelectDeviceFromList(modelReference.ActiveDevice.ConfigDisplayName);

                    if (modelReference != null)
                    {
                        // Configures the shared communication layer with the chosen interface and
                        // port before any command is sent.
                        DataCom.SetDevice(modelReference.MainAppSetting.ComInterface, modelReference.MainAppSetting.PortSettings);

                        if (modelReference.CommandList != null)
                        {
                            // The debugger view gets the address and command set so it can send
                            // commands by hand.
                            DebuggerViewUserControl.DeviceAddress = modelReference.MainAppSetting.DeviceAddress;
                            DebuggerViewUserControl.UploadCommands(modelReference.CommandList);

                            // First service instance, using the stored address. A new instance
                            // replaces it once detection finds the device.
                            mainCommandServices = new MainCommandServices(modelReference.MainAppSetting.DeviceAddress);
                            // Starts the Details view with no pending configuration changes.
                            DetailViewUserControl.InitializedBasicConfigurationChangeFlags();

                            // Restores a stored list of detected devices. An empty list is
                            // skipped, so the control's list is not cleared for nothing.
                            if (modelReference.MainAppSetting.DetectedDevices != null)
                            {
                                if (modelReference.MainAppSetting.DetectedDevices.Count > 0)
                                {
                                    DeviceSettingViewUserControl.ClearDetectDeviceList();
                                    DeviceSettingViewUserControl.AddDeviceList(modelReference.MainAppSetting.DetectedDevices);
                                }
                            }

                            // The same delay goes to the command service and the data-logging
                            // view, so both poll at one pace.
                            mainCommandServices.PollingDelay = modelReference.MainAppSetting.PollingDelay;
                            DataLoggingViewUserControl.PollingDelay = modelReference.MainAppSetting.PollingDelay;
                            // The scan starts from the stored address and is bound to the active
                            // device config.
                            autodetect = new AutoDetection(modelReference.MainAppSetting.DeviceAddress, 100, modelReference.ActiveDevice);

                            // Set before the worker starts, so its completion handler processes
                            // the result.
                            autodetect.isPolled = true;
                            // Guards against a detection run that is still in progress.
                            if (!autoDetectBackgroundWorker.IsBusy)
                                autoDetectBackgroundWorker.RunWorkerAsync();
                        }
                    }
                    // Bindings see the model only after the setup above. This happens even when
                    // the command list is missing and detection was skipped.
                    this.DataContext = modelReference;
                }
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Application Loaded Error: " + ex.Message);
            }
        }

        //Auto Detection ***********************************************************************

        private void autoDetectBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. An exception here ends detection, and RunWorkerCompleted
            // still runs.
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                // Execute drives the scan and reports each probe through the worker it receives.
                autodetect.Execute(worker);
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Auto Detection Routine Completed Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs on the UI thread for each probe that Execute reports.
        /// </summary>
        private void autoDetectBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Once the flag is cleared (for example after completion), late reports are
                // ignored.
                if (autodetect.isPolled)
                {
                    string strPortName = "";
                    // Lets autodetect update its own state from the report before it is shown.
                    autodetect.UpdateProperties(e);
                    // UserState must be a Command. Any other type throws InvalidCastException,
                    // which the catch logs.
                    Command cmd = (Command)e.UserState;
                    DebuggerViewUserControl.UpdateSerialOutput(cmd);

                    // Each link is checked, so a missing port setting leaves the port text empty
                    // instead of throwing.
                    if ((modelReference != null) && (modelReference.MainAppSetting != null) && (modelReference.MainAppSetting.PortSettings != null))
                        strPortName = "[" + modelReference.MainAppSetting.PortSettings.PortName + "]";

                    // ProgressPercentage carries the probed address, shown as two hex digits: 10
                    // becomes "A" and is padded to "0A"; 255 gives "FF".
                    txtStatusDisplay.Text = string.Format("Please Wait... Auto Scan Detection ongoing on {0} Device Address: 0x{1}", strPortName, e.ProgressPercentage.ToString("X").PadLeft(2, '0'));
                }
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Auto Detection Routine Completed Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs on the UI thread after each detection run. It either moves the app online and
        /// starts polling, or shows a "no device" message and opens Device Settings.
        /// </summary>
        private void autoDetectBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Cleared at once, so this result is handled only once. Later reports from the
                // same run are then ignored as well.
                if (autodetect.isPolled)
                {
                    autodetect.isPolled = false;
                    // Sets ActiveMode from what the scan found. Only OnlineMode leads to polling.
                    autodetect.CheckActiveMode();

                    if (autodetect.ActiveMode == AutoDetection.UIMode.OnlineMode)
                    {
                        #region MODEL CODE REPLACE LCM10K to FCM10K
                        // With no model string, the current active device config stays, and
                        // polling still starts below.
                        if (autodetect.Model != null)
                        {
                            // Removes NUL characters and outer whitespace from the raw model
                            // string; for example "LCM10KX\0\0 " becomes "LCM10KX".
                            string activeModel = autodetect.Model.Replace("\0", string.Empty).Trim();
                            // The case model label shows the name as read from the device, before
                            // any renaming.
                            txtCaseModel.Text = activeModel;

                            // The check ignores case. The Replace is case-sensitive, so only an
                            // upper-case prefix is rewritten: "LCM10KX" becomes "FCM10KX".
                            if (activeModel.ToUpper().StartsWith("LCM10K"))
                            {
                                activeModel = activeModel.Replace("LCM10K", "FCM10K");
                            }
                            // When a config exists for the detected model, it becomes the active
                            // device, and every dependent object is moved to it and to the
                            // detected address.
                            if (modelReference.GetSpecificDevice(activeModel))
                            {
                                // The address is stored in settings, the current service and the
                                // debugger. The generator is then switched to the new device.
                                modelReference.MainAppSetting.DeviceAddress = autodetect.DeviceAddress;
                                mainCommandServices.SetAddress(autodetect.DeviceAddress);
                                DebuggerViewUserControl.DeviceAddress = autodetect.DeviceAddress;
                                CommandGenerator.SetDevice(modelReference.ActiveDevice);
                                DeviceSettingViewUserControl.SelectDeviceFromList(modelReference.ActiveDevice.ConfigDisplayName);

                                if (modelReference.MainAppSetting.DetectedDevices != null)
                                {
                                    if (modelReference.MainAppSetting.DetectedDevices.Count > 0)
                                    {
                                        DeviceSettingViewUserControl.ClearDetectDeviceList();
                                        DeviceSettingViewUserControl.AddDeviceList(modelReference.MainAppSetting.DetectedDevices);
                                    }
                                }

                                // Device Settings takes the detected address as its default.
                                DeviceSettingViewUserControl.ChangeDefaultAddress(autodetect.DeviceAddress);

                                DetailViewUserControl.UpdateTemperatureLabel(modelReference.ActiveDevice.TemperatureLabels);
                                // Firmware update options come from the new device's config.
                                FirmwareUpdateViewUserControl.FirmwareUpdateParameters.BootloadConfig = modelReference.ActiveDevice.BootloadConfig;

                                if (modelReference.ActiveDevice.BootloadConfig != null)
                                {
                                    // The first bootloader option becomes the preselected one.
                                    FirmwareUpdateViewUserControl.FirmwareUpdateParameters.ActiveBootloaderOptionName = modelReference.ActiveDevice.BootloadConfig[0].OptionName;
                                }

                                // Shows the ID with spaces between its characters; for example
                                // "AB12" becomes "A B 1 2".
                                txtModelID.Text = InsertSpaceInBetween(modelReference.ActiveDevice.AutoDetectID);
                                // The debugger's command list is reloaded after the device change.
                                DebuggerViewUserControl.UploadCommands(modelReference.CommandList);

                                // A new service is built for the detected address. PollingDelay is
                                // applied again because this is a new object.
                                mainCommandServices = new MainCommandServices(modelReference.MainAppSetting.DeviceAddress);
                                mainCommandServices.PollingDelay = modelReference.MainAppSetting.PollingDelay;
                                // Saves the detected device and address so the next start uses
                                // them.
                                modelReference.ApplicationSettingSave();
                            }
                        }
                        #endregion

                        // Must be true before the worker starts, because the loop's while
                        // condition reads it after the first pass.
                        isPolled = true;
                        // Update Case Information
                        mainCommandServices.IsPolled = isPolled;
                        // One synchronous round on the UI thread fills block, monitoring, static
                        // and configuration data before the views refresh below.
                        mainCommandServices.ExecuteStandardBlockData();
                        mainCommandServices.UpdateCaseMonitoringCommand();
                        mainCommandServices.UpdateCaseStaticCommand();
                        mainCommandServices.UpdateCaseBasicConfigurationCommand();
                        mainCommandServices.UpdateCaseAdvanceConfigurationCommand();
                        // Black box parameters are prepared for the newly connected case.
                        BlackBoxViewUserControl.InitializeBlackBoxParameter();



                        // If the main worker is still busy, no second loop starts; the running
                        // loop continues with the new flags.
                        if (!mainBackgroundWorker.IsBusy)
                        {
                            // Shows the connected icon.
                            SetRefreshButtonImage(isPolled);

                            // Views refresh from the values just read. The change flags are reset
                            // so the fresh values do not count as user edits.
                            DetailViewUserControl.RefreshStaticInformation();
                            DetailViewUserControl.RefreshConfigurableParameters();
                            DetailViewUserControl.InitializedBasicConfigurationChangeFlags();

                            // Looks up the entry for the active address. It is added to the scan
                            // list and then shown in the address combo.
                            ScanDeviceAttribute attribute = DeviceSettingViewUserControl.GetActiveDeviceInfromation(modelReference.MainAppSetting.DeviceAddress);

                            DeviceSettingViewUserControl.AddDetectedDeviceToList(attribute);
                            DeviceSettingViewUserControl.RefreshScanDeviceList();

                            if (attribute != null)
                            {
                                // The guard stops the combo update from being treated as a user
                                // choice of address.
                                IsBackEndEventRunning = true;
                                UpdateAddressSelection(attribute.AddressHex);
                                IsBackEndEventRunning = false;
                            }


                            //Clear Text
                            txtStatusDisplay.Text = "";
                            // Detaching and then attaching keeps one subscription of each main
                            // handler, including after DisposeMainBackgroundWorkerEvent has
                            // removed them.
                            DisposeMainBackgroundWorkerEvent();
                            CreateMainBackgroundWorkerEvent();
                            // The saved input-reading option is applied to the Dashboard and
                            // Details views.
                            SetInputEnhancement(modelReference.MainAppSetting.EnableInputReadingEnhancement);

                            if (mainTabControl.SelectedItem != tabDashboard)
                                mainTabControl.SelectedItem = tabDashboard;

                            // Starts the polling loop. From here on, UI actions reach the device
                            // only through the flags the loop checks.
                            mainBackgroundWorker.RunWorkerAsync();
                        }
                    }
                    else
                    {
                        // Reached for any mode other than online, bootload mode included.
                        SetRefreshButtonImage(false);

                        // Clears the power state on the model while no device is connected.
                        modelReference.IsPowerOn = false;
                        string port = "";

                        if ((modelReference != null) && (modelReference.MainAppSetting != null) && (modelReference.MainAppSetting.PortSettings != null))
                            port = "on " + modelReference.MainAppSetting.PortSettings.PortName;

                        // Opens Device Settings so the user can check the port.
                        mainTabControl.SelectedItem = tabDeviceSettings;

                        txtStatusDisplay.Text = string.Format("No Device Detected {0} during Auto Scan Detection. Make sure your device is connected on correct Communication Port.", port);
                    }

                    // Tells each view whether the app is online. Bootload mode counts as offline.
                    SetOnlineMode(autodetect.ActiveMode);
                    // Firmware update parameters are set up for both outcomes, from the current
                    // device, address and port settings.
                    FirmwareUpdateViewUserControl.InitializedParameters(modelReference.ActiveDevice.FWConsoleFileName,
                    modelReference.ActiveDevice.FWBinConsoleFileName,
                    modelReference.MainAppSetting.DeviceAddress,
                    modelReference.MainAppSetting.PortSettings.PortName,
                    modelReference.MainAppSetting.PortSettings.Baudrate);
                    // Points the generator at the device that is finally active.
                    CommandGenerator.SetDevice(modelReference.ActiveDevice);

                    // The data-logging view reloads its command list for that device.
                    DataLoggingViewUserControl.SetCommandList();
                }
                // Runs whether or not the result was handled, so the skip button always disappears
                // when a scan ends.
                btnSkipScan.Visibility = Visibility.Hidden;

            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Auto Detection Routine Completed Error: " + ex.Message);
            }

        }
        /// <summary>
        /// Subscribes this instance's three detection handlers to the shared static worker.
        /// </summary>
        private void CreateAutoDetectEvent()
        {
            try
            {
                autoDetectBackgroundWorker.DoWork += autoDetectBackgroundWorker_DoWork;
                autoDetectBackgroundWorker.ProgressChanged += autoDetectBackgroundWorker_ProgressChanged;
                autoDetectBackgroundWorker.RunWorkerCompleted += autoDetectBackgroundWorker_RunWorkerCompleted;
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Auto Detection Routine Completed Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Removes one subscription of each detection handler.
        /// </summary>
        private void DisposeAutoDetectEvent()
        {
            autoDetectBackgroundWorker.DoWork -= autoDetectBackgroundWorker_DoWork;
            autoDetectBackgroundWorker.ProgressChanged -= autoDetectBackgroundWorker_ProgressChanged;
            autoDetectBackgroundWorker.RunWorkerCompleted -= autoDetectBackgroundWorker_RunWorkerCompleted;
        }
        //Main Background Processor ***********************************************************************

        private void mainBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // An exception anywhere in the loop ends this polling session; see the catch below.
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;
                // Without a service the worker returns at once, and RunWorkerCompleted marks the
                // session offline.
                if (mainCommandServices != null)
                {
                    // Runs at least one pass, then repeats while isPolled and not isAbort. Stop
                    // and exit end the loop by clearing isPolled after the current pass.
                    do
                    {
                        // When the service is not marked polled, the pass does no device work.
                        if (mainCommandServices.IsPolled)
                        {

                            // In each pass the loop runs either the normal monitoring and request
                            // handling or the data-logging command sequence, never both.
                            if (!MainCommandServices.MainCommandSequenceService.IsPolled) //if it is not data logging sequence
                            {
                                // Checked before any command, so a stop request that arrives
                                // between passes sends no further traffic.
                                if (isAbort)
                                {
                                    mainCommandServices.IsAbort = isAbort;
                                    break;
                                }

                                //Update Montoring Data
                                mainCommandServices.ExecuteStandardBlockData();


                                // Reads monitoring values and the control state every pass.
                                mainCommandServices.UpdateCaseMonitoringCommand();
                                mainCommandServices.UpdateControlCommand();

                                // A report with no UserState makes the progress handler take the
                                // error state from the service.
                                worker.ReportProgress(100); // update version display



                                //This is for Main Operation Control Except for Dashboard
                                if (modelReference.IsWriteMainOperationPolled)
                                {
                                    // Power on/off is written only once per click: the flag is set
                                    // on the UI thread by ChkPsuPowerEnable_Click and cleared
                                    // here.
                                    mainCommandServices.EnableMainOperation(modelReference.IsPowerOn);
                                    modelReference.IsWriteMainOperationPolled = false;
                                }

                                //UPDATE Device SETTING DISPLAY - SCAN NEW DEVICE
                                if (DeviceSettingViewUserControl.IsScanDeviceSet)
                                {
                                    //Update Montoring Data
                                    mainCommandServices.ExecuteStandardBlockData();

                                    // After an address is chosen (SetSelectedAddress sets
                                    // IsScanDeviceSet), the new case's static and configuration
                                    // data are read.
                                    mainCommandServices.UpdateCaseStaticCommand();
                                    mainCommandServices.UpdateCaseBasicConfigurationCommand();
                                    mainCommandServices.UpdateCaseAdvanceConfigurationCommand();

                                    // Lets RefreshInfoAndConfigDisplayAfterAddressSet update the
                                    // views on the next progress report on the UI thread.
                                    DeviceSettingViewUserControl.IsScanDeviceSetCompleted = true;
                                }

                                // A write runs once; its flag stays set until the Details tab shows
                                // its outcome.
                                bool isConfigWritePending = !MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete;
                                // isConfigWritePending is captured once per pass. If one write
                                // sets the complete flag, the later write requests in the same
                                // pass still run.
                                if (DetailViewUserControl.IsWriteConfigPolled && isConfigWritePending)
                                {
                                    // Writes the edited configuration and reads it back for
                                    // verification.
                                    ExecuteWriteConfiguration(worker);

                                }
                                if (DetailViewUserControl.IsWriteOutputTrimConfigPolled && isConfigWritePending)
                                {
                                    // Writes only the output trim values and then reads the basic
                                    // configuration back.
                                    ExecuteWriteOutputTrimConfiguration(worker);
                                }
                                if (DetailViewUserControl.IsAddressUpdateEnable && isConfigWritePending)
                                {
                                    // Sends the new address to the device and checks the readback.
                                    ExecuteSetAddressToDevice(worker);
                                }
                                if (DetailViewUserControl.IsBaudRateUpdateEnable && isConfigWritePending)
                                {
                                    // Sends the new baud rate to the device and checks the
                                    // readback.
                                    ExecuteSetBaudRateToDevice(worker);
                                }
                                // The complete flag is cleared during the read, so the UI does not
                                // refresh from half-read values. The read repeats each pass until
                                // the Details tab clears IsReadConfigPolled.
                                if (DetailViewUserControl.IsReadConfigPolled)
                                {
                                    MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete = false;
                                    mainCommandServices.UpdateCaseBasicConfigurationCommand();
                                    mainCommandServices.UpdateCaseAdvanceConfigurationCommand();
                                    MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete = true;
                                    worker.ReportProgress(100); // update version display
                                }


                                #region Device Setting Save Button Events
                                //Device Setting Save Configuration Events **********************
                                if (DeviceSettingViewUserControl.IsScanPolled)
                                {
                                    // A scan for connected devices runs inside this pass and
                                    // reports its progress through the worker.
                                    DeviceSettingViewUserControl.ScanConnectedDevices(worker);
                                }
                                #endregion


                                #region Firmware Update System Routine
                                // While the firmware update runs, the selection guard stays
                                // raised, so TabControl_SelectionChanged keeps the user on the
                                // firmware tab.
                                if (FirmwareUpdateViewUserControl.FirmwareUpdateParameters.Ispolled)
                                {
                                    cancellingTabSelectionChange = true;
                                    FirmwareUpdateViewUserControl.FirmwareUpdateParameters.StartFWUpdate(worker);
                                    cancellingTabSelectionChange = false;
                                }
                                #endregion

                                #region Black Box Routine
                                if (BlackBoxViewUserControl.IsPolled)
                                {
                                    // Black box data is read through the worker. The Black Box tab
                                    // clears IsPolled once IsComplete is set.
                                    BlackBoxViewUserControl.ExecuteBlackBoxData(worker);
                                }

                                #endregion

                            }
                            else
                            {
                                // The same tab guard applies during a command sequence. The Data
                                // Logging tab is forced back if the user leaves it.
                                cancellingTabSelectionChange = true;
                                mainCommandServices.ExecuteCommandSequenceService(worker);
                                Console.WriteLine("Main Command Sequence Service Active");
                                cancellingTabSelectionChange = false;
                            }
                            // A second check, so an abort raised during this pass's work stops the
                            // loop without running another pass.
                            if (isAbort)
                            {
                                mainCommandServices.IsAbort = isAbort;
                                break;
                            }
                        }
                        // Written once per pass, including passes that do no device work.
                        Console.WriteLine("Main Loop Active");
                    } while (isPolled && !isAbort);
                }
            }
            catch (Exception ex)
            {
                // This runs on the worker thread, so UI updates go through Dispatcher.Invoke.
                // After the catch, DoWork returns and RunWorkerCompleted sets the offline state.
                Console.WriteLine("Error: " + ex.Message);
                Dispatcher.Invoke(() => SetRefreshButtonImage(false));
                mainBackgroundWorker.CancelAsync();
                Dispatcher.Invoke(() => DebuggerViewUserControl.UpdateSerialOutput("Main Background Worker Error: " + ex.Message));
            }
        }
        /// <summary>
        /// Runs on the UI thread for every ReportProgress call from the loop and its helpers. It
        /// refreshes only the selected tab, and it clears request flags once the worker marks them
        /// done.
        /// </summary>
        private void mainBackgroundWorker_ProgressChanged(object send, ProgressChangedEventArgs e)
        {
            try
            {
                // Reports that arrive after a stop or exit cleared isPolled are ignored.
                if (isPolled)
                {
                    // UserState is a Command when a service reported one. The loop's own
                    // ReportProgress(100) and ReportProgress(100, null) calls deliver null.
                    Command cmd = (Command)e.UserState;
                    if (cmd != null)
                    {
                        string message = "Update Display Progress for " + cmd.Name + "||" + cmd.ActualData;
                        Console.WriteLine(message);
                        DebuggerViewUserControl.UpdateSerialOutput(cmd);
                        // Per-command reports set the error icon from that command.
                        isError = cmd.IsError;
                    }
                    else
                    {
                        // Reports without a command take the error state and message from the
                        // service.
                        isError = mainCommandServices.IsError;
                        DebuggerViewUserControl.UpdateSerialOutput(mainCommandServices.ErrorMessage);
                    }

                    // While a command sequence runs, only the data-log display is updated.
                    if (!MainCommandServices.MainCommandSequenceService.IsPolled)
                    {
                        // The model refreshes its power and operation control state from the
                        // latest data.
                        modelReference.RefreshMainOperationControlCommand();

                        // On the Dashboard, a click on an input or output parameter switches to
                        // Details. Both click flags are cleared so the switch happens once.
                        if (mainTabControl.SelectedItem == tabDashboard)
                        {
                            DashboardViewUserControl.RefreshDisplay();
                            if (DashboardViewUserControl.IsInputParameterClicked || DashboardViewUserControl.IsOutputParameterClicked)
                            {
                                mainTabControl.SelectedItem = tabDetails;
                                DashboardViewUserControl.IsInputParameterClicked = false;
                                DashboardViewUserControl.IsOutputParameterClicked = false;
                            }
                            // Completes any pending address change for the display; see
                            // RefreshInfoAndConfigDisplayAfterAddressSet.
                            RefreshInfoAndConfigDisplayAfterAddressSet();
                        }
                        else if (mainTabControl.SelectedItem == tabDetails)
                        {
                            //Device Config Events
                            if (DetailViewUserControl.IsWriteConfigPolled || DetailViewUserControl.IsWriteOutputTrimConfigPolled || DetailViewUserControl.IsAddressUpdateEnable || DetailViewUserControl.IsBaudRateUpdateEnable)
                            {
                                // The success flag is set by ExecuteSetAddressToDevice on the
                                // worker. Handling it here moves the whole app to the new address
                                // once, then clears the flag.
                                if (DetailViewUserControl.IsAddressUpdateEnable)
                                {
                                    if(DetailViewUserControl.BasicConfigurationParameters.BasicParameters.DeviceAddressEventUpdateSuccessful)
                                    {
                                        UpdateUIDefaultDeviceAddress();
                                        DetailViewUserControl.BasicConfigurationParameters.BasicParameters.DeviceAddressEventUpdateSuccessful = false;

                                    }
                                }

                                // After a baud rate write, the success flag is only cleared;
                                // nothing else is changed here.
                                if (DetailViewUserControl.IsBaudRateUpdateEnable)
                                {
                                    if (DetailViewUserControl.BasicConfigurationParameters.BasicParameters.DeviceBaudRateEventUpdateSuccessful)
                                    {
                                        DetailViewUserControl.BasicConfigurationParameters.BasicParameters.DeviceBaudRateEventUpdateSuccessful = false;

                                    }
                                }

                                // These read flags are set during a write's readback, so the
                                // configuration fields show the read values.
                                if (DetailViewUserControl.IsReadConfigPolled || DetailViewUserControl.IsReadOutputTrimConfigPolled)
                                {
                                    DetailViewUserControl.RefreshConfigurableParameters();
                                }

                                // Once the worker marks the write complete, each pending write
                                // flag is cleared and its status text emptied. This clearing
                                // happens only while the Details tab is selected.
                                if (MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete)
                                {
                                    if (DetailViewUserControl.IsWriteConfigPolled)
                                    {
                                        DetailViewUserControl.IsWriteConfigPolled = false;
                                        DetailViewUserControl.UpdateConfigurationStatusString("");
                                    }
                                    if (DetailViewUserControl.IsAddressUpdateEnable)
                                    {
                                        DetailViewUserControl.IsAddressUpdateEnable = false;
                                        DetailViewUserControl.UpdateAddressStatusString("");
                                    }
                                    if (DetailViewUserControl.IsBaudRateUpdateEnable)
                                    {
                                        DetailViewUserControl.IsBaudRateUpdateEnable = false;
                                        DetailViewUserControl.UpdateBaudRateStatusString("");
                                    }
                                    if (DetailViewUserControl.IsWriteOutputTrimConfigPolled)
                                    {
                                        DetailViewUserControl.ResetOutputTrimChangesFlags();
                                        DetailViewUserControl.IsWriteOutputTrimConfigPolled = false;
                                    }
                                }
                            }
                            else
                            {
                                // A plain read is shown only after the worker has finished it.
                                // Clearing IsReadConfigPolled here stops the loop from reading
                                // again.
                                if (DetailViewUserControl.IsReadConfigPolled)
                                {
                                    if (MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete)
                                    {
                                        DetailViewUserControl.RefreshConfigurableParameters();
                                        DetailViewUserControl.ReadConfigRefreshSummaryDisplay();
                                        DetailViewUserControl.IsReadConfigPolled = false;
                                    }
                                }
                                else
                                {
                                    // With no configuration request pending, only the live values
                                    // are refreshed.
                                    DetailViewUserControl.RefreshDisplay();
                                }

                                RefreshInfoAndConfigDisplayAfterAddressSet();
                            }

                            // Shows the Details sub-tab name in the header after the user changed
                            // sub-tabs.
                            if (isDetailTabChange)
                            {
                                lblActiveButton.Text = DetailViewUserControl.ActiveCaseDetailTab;
                                isDetailTabChange = false;
                            }
                        }
                        else if (mainTabControl.SelectedItem == tabFWUpdate)
                        {
                            //Firmware Update Displays
                            if (FirmwareUpdateViewUserControl.FirmwareUpdateParameters.Ispolled)
                            {
                                // After a completed update, the static information is read again
                                // so the Details view shows the device's new data.
                                if (FirmwareUpdateViewUserControl.FirmwareUpdateParameters.IsUpdateCompleted)
                                {
                                    mainCommandServices.ExecuteStandardBlockData(); // Update Static information after complete
                                    mainCommandServices.UpdateCaseStaticCommand();
                                    DetailViewUserControl.RefreshStaticInformation();
                                }
                                // ProgressPercentage is passed to the progress bar as the firmware
                                // update progress.
                                FirmwareUpdateViewUserControl.RefreshProgressBarDisplay(e.ProgressPercentage);
                            }
                        }
                        else if (mainTabControl.SelectedItem == tabBlackBox)
                        {
                            //Black Box Displays
                            if (BlackBoxViewUserControl.IsPolled)
                            {
                                // Fills the grid once the read is complete, then clears IsPolled
                                // so the loop stops reading.
                                if (BlackBoxViewUserControl.IsComplete)
                                {
                                    BlackBoxViewUserControl.RefreshBlackBoxDataGrid();
                                    BlackBoxViewUserControl.IsPolled = false;
                                }
                            }
                        }
                        else if (mainTabControl.SelectedItem == tabDeviceSettings)
                        {
                            //Device Setting Scanning List
                            if (DeviceSettingViewUserControl.IsScanPolled)
                            {
                                // ProgressPercentage is passed on as the scan progress.
                                DeviceSettingViewUserControl.RefreshScanDeviceList(e.ProgressPercentage);

                                // When the scan finishes, the combo shows the active address, with
                                // the guard raised so this is not taken as a user choice.
                                if (DeviceSettingViewUserControl.IsScanComplete)
                                {
                                    IsBackEndEventRunning = true;
                                    ScanDeviceAttribute attribute = DeviceSettingViewUserControl.GetActiveDeviceInfromation(modelReference.MainAppSetting.DeviceAddress);
                                    if (attribute != null)
                                        UpdateAddressSelection(attribute.AddressHex);
                                    IsBackEndEventRunning = false;
                                }
                            }

                            // A pending address change is also completed from this tab.
                            RefreshInfoAndConfigDisplayAfterAddressSet();
                        }
                    }
                    else
                    {
                        // Appends finished data-log samples and handles the end of a sequence.
                        UpdateDataLogDisplay();
                        Console.WriteLine("Updating data Log Display");
                    }
                    // The icon shows connected or error from the latest report.
                    SetRefreshButtonImage(isPolled, isError);
                    cmd = null;
                }
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Main Background Worker Progress Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Runs after the loop ends for any reason, including an exception. It always returns the
        /// UI to the disconnected, offline state.
        /// </summary>
        private void mainBackgroundWorker_RunWorkerCompleted(object send, RunWorkerCompletedEventArgs e)
        {
            try
            {
                isPolled = false;
                // Clears the flag on the current service too, so its own checks also see the
                // session as over.
                mainCommandServices.IsPolled = false;
                SetRefreshButtonImage(isPolled);
                SetOnlineMode(AutoDetection.UIMode.OfflineMode);
                // Clears a stop request so the next session is not aborted at once.
                if (isAbort)
                {
                    isAbort = false;
                }
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Main Background Routine Completed Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Subscribes this instance's three main-loop handlers to the shared static worker.
        /// </summary>
        private void CreateMainBackgroundWorkerEvent()
        {
            try
            {
                mainBackgroundWorker.DoWork += mainBackgroundWorker_DoWork;
                mainBackgroundWorker.ProgressChanged += mainBackgroundWorker_ProgressChanged;
                mainBackgroundWorker.RunWorkerCompleted += mainBackgroundWorker_RunWorkerCompleted;
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Main Background Routine Completed Error: " + ex.Message);
            }


        }
        /// <summary>
        /// Removes one subscription of each main-loop handler. It is used before restarting and
        /// before closing.
        /// </summary>
        private void DisposeMainBackgroundWorkerEvent()
        {
            try
            {
                mainBackgroundWorker.DoWork -= mainBackgroundWorker_DoWork;
                mainBackgroundWorker.ProgressChanged -= mainBackgroundWorker_ProgressChanged;
                mainBackgroundWorker.RunWorkerCompleted -= mainBackgroundWorker_RunWorkerCompleted;
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Main Background Routine Completed Error: " + ex.Message);
            }

        }



        /// <summary>
        /// Called on the UI thread after the device accepted a new address. Every object that holds
        /// the address is moved to it, and the result is saved.
        /// </summary>
        private void UpdateUIDefaultDeviceAddress()
        {
            try
            {
                // The new address is the value the user entered in the basic configuration.
                byte newAddress = DetailViewUserControl.BasicConfigurationParameters.BasicParameters.DeviceAddress;
                // Updates the address in autodetect, the debugger and the command service.
                SetAddress(newAddress);
                DeviceSettingViewUserControl.ChangeDefaultAddress(newAddress);
                // Settings and the active device config receive the same address in one chained
                // assignment.
                modelReference.MainAppSetting.DeviceAddress = modelReference.ActiveDevice.Address = newAddress;

                ScanDeviceAttribute attribute = DeviceSettingViewUserControl.GetActiveDeviceInfromation(modelReference.MainAppSetting.DeviceAddress);
                //if there is only Current device Detected then Clear List
                if (cmbAddress.Items.Count <= 1)  // if value is 1 below mean there is no Other DEvice Detected on Address List
                {
                    // When no other device is listed, the list is rebuilt from the active device
                    // alone.
                    DeviceSettingViewUserControl.ClearDetectDeviceList();
                }
                // Adds the device at the new address, refreshes the list and selects it.
                DeviceSettingViewUserControl.AddDetectedDeviceToList(attribute);
                DeviceSettingViewUserControl.RefreshScanDeviceList();
                DeviceSettingViewUserControl.SelectDeviceAddressFromList(newAddress);
                if (attribute != null)
                {
                    // Guards the combo update so it does not start SetSelectedAddress.
                    IsBackEndEventRunning = true;
                    UpdateAddressSelection(attribute.AddressHex);
                    IsBackEndEventRunning = false;
                }


                //Firmware Update Configuration
                FirmwareUpdateViewUserControl.InitializedParameters(modelReference.ActiveDevice.FWConsoleFileName,
                    modelReference.ActiveDevice.FWBinConsoleFileName,
                    modelReference.MainAppSetting.DeviceAddress,
                    modelReference.MainAppSetting.PortSettings.PortName,
                    modelReference.MainAppSetting.PortSettings.Baudrate);

                // Saves the new address so the next start uses it.
                modelReference.ApplicationSettingSave();
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Main Background Routine Completed Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Restarts detection only in offline mode, and only after an address was set or a firmware
        /// update succeeded. Both flags are cleared first, so a request is used up even when a busy
        /// worker blocks the restart.
        /// </summary>
        private void InitiateAutoDetectionRoutine()
        {
            try
            {
                if (autodetect.ActiveMode == AutoDetection.UIMode.OfflineMode)
                {
                    if (DeviceSettingViewUserControl.IsScanDeviceSet || FirmwareUpdateViewUserControl.FirmwareUpdateParameters.IsSuccessful)
                    {
                        DeviceSettingViewUserControl.IsScanDeviceSet = false;
                        FirmwareUpdateViewUserControl.FirmwareUpdateParameters.IsSuccessful = false;
                        if (!mainBackgroundWorker.IsBusy)
                        {
                            if (!autoDetectBackgroundWorker.IsBusy)
                            {
                                // Same start sequence as the refresh button, without clearing a
                                // skip request.
                                mainTabControl.SelectedItem = tabDashboard;
                                autodetect.isPolled = true;
                                autoDetectBackgroundWorker.RunWorkerAsync();
                            }
                            else
                            {
                                DebuggerViewUserControl.UpdateSerialOutput("Error: Status was offline but Auto Detection Routine still running.");
                            }
                        }
                        else
                        {
                            DebuggerViewUserControl.UpdateSerialOutput("Error: Status was offline but Main Command services still active");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Passes the error to the calling event handler, whose catch block logs it.
                throw ex;
            }
        }
        /// <summary>
        /// Runs on the worker thread inside a polling pass. It writes the output trim values, then
        /// reads the basic configuration back while IsReadOutputTrimConfigPolled is set.
        /// </summary>
        private void ExecuteWriteOutputTrimConfiguration(BackgroundWorker worker)
        {
            try
            {
                // Advance configuration is kept out of this write.
                MainCommandServices.CaseCommandService.EnableAdvanceConfigurationUpdate = false;
                // This overload receives the worker, so it can report progress for each command.
                mainCommandServices.ExecuteConfigurableWriteCommand(worker);

                mainBackgroundWorker.ReportProgress(100, null); // update version display

                // The read flag covers only the readback. Reports sent during it make the Details
                // tab show the trim values read back.
                DetailViewUserControl.IsReadOutputTrimConfigPolled = true;
                //Update Montoring Data
                mainCommandServices.ExecuteStandardBlockData();
                mainCommandServices.UpdateCaseBasicConfigurationCommand();
                mainBackgroundWorker.ReportProgress(100, null); // update version display
                DetailViewUserControl.IsReadOutputTrimConfigPolled = false;

                // Marks the write as done. The loop will not repeat it, and the Details tab then
                // clears IsWriteOutputTrimConfigPolled.
                MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete = true;

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Runs on the worker thread. It writes the configuration, reads monitoring, basic and
        /// advance data back, and verifies the result against the values just read.
        /// </summary>
        private void ExecuteWriteConfiguration(BackgroundWorker worker)
        {
            try
            {
                // Advance settings are written only when the Details view enabled them.
                MainCommandServices.CaseCommandService.EnableAdvanceConfigurationUpdate = DetailViewUserControl.IsAdvanceWriteConfigEnabled;
                mainCommandServices.ExecuteConfigurableWriteCommand(worker);

                // Raised only for the readback, so progress reports in between refresh the
                // configuration fields.
                DetailViewUserControl.IsReadConfigPolled = true;
                //Update Montoring Data
                mainCommandServices.ExecuteStandardBlockData();
                mainCommandServices.UpdateCaseMonitoringCommand();
                mainCommandServices.UpdateCaseBasicConfigurationCommand();
                mainCommandServices.UpdateCaseAdvanceConfigurationCommand();

                mainBackgroundWorker.ReportProgress(100, null); // update version display

                // Runs after the readback, so verification works on the values now held by the
                // services.
                DetailViewUserControl.ExecuteConfigVerification();

                DetailViewUserControl.IsReadConfigPolled = false;

                // Set before the last report, so the progress handler sees the write as complete
                // and clears the write flag.
                MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete = true;
                mainBackgroundWorker.ReportProgress(100, null); // update version display

            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Writes the new address using the overload without a worker. It then reads the basic
        /// configuration back and verifies the change.
        /// </summary>
        private void ExecuteSetAddressToDevice(BackgroundWorker worker)
        {
            try
            {
                // The chained assignment turns off advance writing in both the service and the
                // Details view.
                MainCommandServices.CaseCommandService.EnableAdvanceConfigurationUpdate = DetailViewUserControl.IsAdvanceWriteConfigEnabled = false;
                mainCommandServices.ExecuteConfigurableWriteCommand();


                // The success flag is set only when the service reports no error. The progress
                // handler then calls UpdateUIDefaultDeviceAddress.
                if (!mainCommandServices.IsError)
                {
                    DetailViewUserControl.BasicConfigurationParameters.BasicParameters.DeviceAddressEventUpdateSuccessful = true;
                    // Records the new address on CaseCommandService before the readback.
                    MainCommandServices.CaseCommandService.DeviceAddress = DetailViewUserControl.BasicConfigurationParameters.BasicParameters.DeviceAddress;
                    mainBackgroundWorker.ReportProgress(100, null); // update version display
                }
                // Waits 100 ms between the address write and the readback.
                Thread.Sleep(100);

                //AddressUpdate Verfication
                DetailViewUserControl.IsReadConfigPolled = true;
                //Update Montoring Data
                mainCommandServices.ExecuteStandardBlockData();
                mainCommandServices.UpdateCaseBasicConfigurationCommand();
                // Checks the address read back against the one requested.
                DetailViewUserControl.ExecuteAddressUpdateVerification();


                // Marks the write as done, so the loop does not repeat it and the Details tab can
                // clear IsAddressUpdateEnable.
                MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete = true;
                mainBackgroundWorker.ReportProgress(100, null); // update version display
                DetailViewUserControl.IsReadConfigPolled = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Same sequence as the address change, for the baud rate and without the pause. The
        /// success flag is only cleared later, in the progress handler.
        /// </summary>
        private void ExecuteSetBaudRateToDevice(BackgroundWorker worker)
        {
            try
            {
                // Advance writing is turned off in both places before the baud rate write.
                MainCommandServices.CaseCommandService.EnableAdvanceConfigurationUpdate = DetailViewUserControl.IsAdvanceWriteConfigEnabled = false;
                mainCommandServices.ExecuteConfigurableWriteCommand();
                if (!mainCommandServices.IsError)
                {
                    DetailViewUserControl.BasicConfigurationParameters.BasicParameters.DeviceBaudRateEventUpdateSuccessful = true;
                    mainBackgroundWorker.ReportProgress(100, null); // update version display
                }

                //BaudRateUpdate Verfication
                DetailViewUserControl.IsReadConfigPolled = true;
                //Update Montoring Data
                mainCommandServices.ExecuteStandardBlockData();
                mainCommandServices.UpdateCaseBasicConfigurationCommand();
                // Checks the baud rate read back against the requested one.
                DetailViewUserControl.ExecuteBaudRateUpdateVerification();


                MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete = true;
                mainBackgroundWorker.ReportProgress(100, null); // update version display
                DetailViewUserControl.IsReadConfigPolled = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Puts one space between each pair of characters, with none at either end: "12AB" becomes
        /// "1 2 A B", and an empty string stays empty. A null argument throws at ToCharArray.
        /// </summary>
        private string InsertSpaceInBetween(string stringValue)
        {
            char[] charArray = stringValue.ToCharArray();
            List<Char> charList = new List<Char>();
            string ResultString = string.Empty;
            for (int i = 0; i < charArray.Length; i++)
            {
                charList.Add(charArray[i]);


                // Leaves out the separator after the last character.
                if (i != charArray.Length - 1)
                {
                    charList.Add(' ');
                }
            }

            ResultString = new string(charList.ToArray());

            Console.WriteLine(string.Format("Convert String {0} to Space string {1}", stringValue, ResultString));

            return ResultString;

        }

        /// <summary>
        /// Dashboard and Details share one input-reading setting.
        /// </summary>
        private void SetInputEnhancement(bool enable)
        {
            DashboardViewUserControl.SetEnableEnhancement(enable);
            DetailViewUserControl.SetEnableEnhancement(enable);
        }

        /// <summary>
        /// Keeps the detector, the debugger and the command service on one address, so later scans
        /// and commands target the same device.
        /// </summary>
        private void SetAddress(byte address)
        {
            autodetect.DeviceAddress = address;
            DebuggerViewUserControl.DeviceAddress = address;
            mainCommandServices.SetAddress(address);
        }
        /// <summary>
        /// Applies to the current service instance only; a new instance receives the delay
        /// separately.
        /// </summary>
        private void SetPollingDelay(int pollingDelay)
        {
            mainCommandServices.PollingDelay = pollingDelay;
        }

        /// <summary>
        /// Connected with an error shows the error icon, connected without one shows green, and
        /// disconnected shows the refresh icon. The label follows the connection state only.
        /// </summary>
        private void SetRefreshButtonImage(bool isPolled, bool isError = false)
        {
            if (isPolled)
            {
                if (isError)
                    imgRefreshButton.Source = new BitmapImage(new Uri("/ImageIcon/error_circle_32x32.png", UriKind.Relative));
                else
                    imgRefreshButton.Source = new BitmapImage(new Uri("/ImageIcon/greenCircle32x32.png", UriKind.Relative));
                txtRefreshLabel.Text = "Connected";
            }
            else
            {
                imgRefreshButton.Source = new BitmapImage(new Uri("/ImageIcon/refresh.png", UriKind.Relative));
                txtRefreshLabel.Text = "Disconnected";
            }
        }

        /// <summary>
        /// Only bootload and offline modes count as offline; every other mode makes the views
        /// online.
        /// </summary>
        private void SetOnlineMode(AutoDetection.UIMode uiMode)
        {
            try
            {
                bool IsOnline = true;
                if ((uiMode == AutoDetection.UIMode.BootloadMode) || (uiMode == AutoDetection.UIMode.OfflineMode))
                {
                    IsOnline = false;
                }
                // The firmware parameters object is checked for null; the other views are assumed
                // to exist.
                if (FirmwareUpdateViewUserControl.FirmwareUpdateParameters != null)
                {
                    FirmwareUpdateViewUserControl.FirmwareUpdateParameters.IsAppOnline = IsOnline;
                }
                DeviceSettingViewUserControl.IsAppOnline = IsOnline;
                BlackBoxViewUserControl.IsAppOnline = IsOnline;
                DataLoggingViewUserControl.IsAppOnline = IsOnline;
                DashboardViewUserControl.IsAppOnline = IsOnline;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }
        }


        // CUSTOM Event Delegate *************************************************************************************************

        private void FirmwareUpdateViewUserControl_FWUpdateOfflineCompleted(object sender, EventArgs e)
        {
            try
            {
                // A successful offline firmware update starts detection again through
                // InitiateAutoDetectionRoutine.
                InitiateAutoDetectionRoutine();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }

        }

        private void DetailViewUserControl_TabSelectionChanged(object sender, EventArgs e)
        {
            // Picked up by the next progress report handled on the Details tab.
            isDetailTabChange = true;
        }

        private void DataLoggingViewUserControl_ResetCounterTriggered(object sender, EventArgs e)
        {
            // Resets the sample number of the data-logging sequence.
            MainCommandServices.MainCommandSequenceService.ResetSampleNumber();
        }

        /// <summary>
        /// Applies settings saved in Device Settings. It replaces the model's settings object,
        /// syncs the address, saves, reapplies the delay and input options, then tries to restart
        /// detection.
        /// </summary>
        private void DeviceSettingViewUserControl_DeviceSettingSaved(object sender, EventArgs e)
        {
            //Update New configuration
            try
            {
                if (modelReference != null)
                {
                    // The settings object is replaced as a whole by the one the control returns.
                    modelReference.MainAppSetting = DeviceSettingViewUserControl.GetUpdatedApplicationSettings();
                    modelReference.ActiveDevice.Address = modelReference.MainAppSetting.DeviceAddress;
                    modelReference.ApplicationSettingSave();
                    Console.WriteLine("Device Setting Save Button Activated");
                    // Dereferences mainCommandServices, so this throws, and is logged, if
                    // Window_Loaded never created it.
                    SetPollingDelay(modelReference.MainAppSetting.PollingDelay);
                    SetInputEnhancement(modelReference.MainAppSetting.EnableInputReadingEnhancement);
                    // Starts detection only if offline and IsScanDeviceSet or a firmware success
                    // flag is set.
                    InitiateAutoDetectionRoutine();

                }
                else
                    Console.WriteLine("Error: Application Setting Object Null");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }

        }
        private void SaveDeviceSettings()
        {
        }
        /// <summary>
        /// Runs when the user picks an address in cmbAddress. It moves the app to that address,
        /// saves the detected device list, and asks the loop to re-read the case.
        /// </summary>
        private void SetSelectedAddress()
        {
            try
            {
                // SelectedValue must be a boxed byte. A null selection or another type throws, and
                // the catch logs it.
                byte newAddress = (byte)cmbAddress.SelectedValue;
                // Logs the address as two hex digits, for example 5 as "05".
                Console.WriteLine("Address Change to " + newAddress.ToString("X").PadLeft(2, '0'));
                SetAddress(newAddress);
                DeviceSettingViewUserControl.ChangeDefaultAddress(newAddress);
                DeviceSettingViewUserControl.SelectDeviceAddressFromList(newAddress);
                modelReference.MainAppSetting.DeviceAddress = modelReference.ActiveDevice.Address = newAddress;
                // A fresh list receives a copy of the control's detected devices, so the saved
                // list does not share the control's list object.
                modelReference.MainAppSetting.DetectedDevices = new List<ScanDeviceAttribute>();
                modelReference.MainAppSetting.DetectedDevices.AddRange(DeviceSettingViewUserControl.DetectedDevices);

                //Firmware Update Configuration
                FirmwareUpdateViewUserControl.InitializedParameters(modelReference.ActiveDevice.FWConsoleFileName,
                    modelReference.ActiveDevice.FWBinConsoleFileName,
                    modelReference.MainAppSetting.DeviceAddress,
                    modelReference.MainAppSetting.PortSettings.PortName,
                    modelReference.MainAppSetting.PortSettings.Baudrate);

                modelReference.ApplicationSettingSave();
                // Raising IsScanDeviceSet and lowering IsScanDeviceSetCompleted asks the polling
                // loop to read the new case. The two flags form a handshake that
                // RefreshInfoAndConfigDisplayAfterAddressSet completes.
                DeviceSettingViewUserControl.IsScanDeviceSet = true;
                DeviceSettingViewUserControl.IsScanDeviceSetCompleted = false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Rebinds the combo to the current detected devices and sets its text to the given hex
        /// address. Callers raise IsBackEndEventRunning when the resulting selection change must
        /// not count as a user choice.
        /// </summary>
        private void UpdateAddressSelection(string addressString)
        {
            try
            {
                cmbAddress.ItemsSource = DeviceSettingViewUserControl.DetectedDevices;
                cmbAddress.Items.Refresh();
                cmbAddress.Text = addressString;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Completes the address-change handshake on the UI thread. After the loop has read the new
        /// case, the combo, static information and configuration views are refreshed, and both
        /// flags are cleared so this runs once.
        /// </summary>
        private void RefreshInfoAndConfigDisplayAfterAddressSet()
        {
            try
            {
                if (DeviceSettingViewUserControl.IsScanDeviceSet)
                {
                    if (DeviceSettingViewUserControl.IsScanDeviceSetCompleted)
                    {
                        if (DeviceSettingViewUserControl.ActiveScanDevice != null)
                            UpdateAddressSelection(DeviceSettingViewUserControl.ActiveScanDevice.AddressHex);
                        DetailViewUserControl.RefreshStaticInformation();
                        DetailViewUserControl.RefreshConfigurableParameters();
                        DeviceSettingViewUserControl.IsScanDeviceSet = false;
                        DeviceSettingViewUserControl.IsScanDeviceSetCompleted = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Called on the UI thread for progress reports while a command sequence runs. Each
        /// finished execution adds one row, and the check below decides whether the sequence stops.
        /// </summary>
        private void UpdateDataLogDisplay()
        {
            if (MainCommandServices.MainCommandSequenceService.IsSingleExecutionComplete)
            {
                DataLoggingViewUserControl.AppendDataLogStringToGrid(MainCommandServices.MainCommandSequenceService.DataLogString);
                // A single-execution sequence stops after its first result, and any abort flag on
                // the service is cleared.
                if (MainCommandServices.MainCommandSequenceService.IsSingleExecutionCommand)
                {
                    MainCommandServices.MainCommandSequenceService.IsPolled = false;
                    DataLoggingViewUserControl.Ispolled = false;
                    if (mainCommandServices.IsAbort)
                        mainCommandServices.IsAbort = false;
                }
                else
                {
                    //Emergency Exit Call this part if user hit stops button..
                    if (DataLoggingViewUserControl.IsAbort)
                    {

                        // A continuous sequence stops only when the data-logging view reports an
                        // abort.
                        if (mainCommandServices.IsAbort)
                            mainCommandServices.IsAbort = false;

                        MainCommandServices.MainCommandSequenceService.IsPolled = false;
                        DataLoggingViewUserControl.Ispolled = false;
                    }
                }
                // Cleared so the same data-log string is not appended again on the next report.
                MainCommandServices.MainCommandSequenceService.IsSingleExecutionComplete = false;

            }
            else
            {
                // Pauses the UI thread for 10 ms when no new result is ready.
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Blocks navigation before it happens. During data logging it blocks changes while
        /// Dashboard or Details is the selected tab. During a firmware update it blocks every
        /// change.
        /// </summary>
        private void mainTabControl_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
            // Changes that cannot be cancelled are let through unchecked.
            if (e.IsCancelable)
            {
                // Skips the checks until the sequence service exists.
                if (MainCommandServices.MainCommandSequenceService != null)
                {
                    if (MainCommandServices.MainCommandSequenceService.IsPolled)
                    {
                        //Unallow Navigation to Dashboard and Details
                        if (mainTabControl.SelectedItem == tabDashboard)
                        {
                            MessageBox.Show("Data Logging is currently Active. Moving to Dashboard not allowed for the moment.");
                            e.Cancel = true;
                        }
                        else if (mainTabControl.SelectedItem == tabDetails)
                        {
                            MessageBox.Show("Data Logging is currently Active. Moving to Case Details not allowed for the moment.");
                            e.Cancel = true;
                        }
                    }
                    else if (FirmwareUpdateViewUserControl.FirmwareUpdateParameters.Ispolled)
                    {
                        MessageBox.Show("Firmware Update is currently ongoing. Moving to other section not allowed for the moment. Please wait until FW Update Completed.");
                        e.Cancel = true;
                    }
                }
            }
        }
        private void Grid_Click(object sender, RoutedEventArgs e)
        {

        }

        private void BtnUserLogin_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Each navigation button only sets SelectedItem. The CurrentChanging and SelectionChanged
        /// handlers may still block or reverse the change.
        /// </summary>
        private void BtnDatalogging_Click(object sender, RoutedEventArgs e)
        {
            mainTabControl.SelectedItem = tabDataLogging;
        }
        private void BtnFirmwareUpdate_Click(object sender, RoutedEventArgs e)
        {
            mainTabControl.SelectedItem = tabFWUpdate;
        }
        private void BtnDeviceSettings_Click(object sender, RoutedEventArgs e)
        {
            mainTabControl.SelectedItem = tabDeviceSettings;
        }
        private void BtnDEbugger_Click(object sender, RoutedEventArgs e)
        {
            mainTabControl.SelectedItem = tabDebugUtilities;
        }
        private void BtnBlackBox_Click(object sender, RoutedEventArgs e)
        {
            mainTabControl.SelectedItem = tabBlackBox;
        }


        /// <summary>
        /// Runs after a selection change. It either records the new tab, or reverses the change
        /// while the worker is running a firmware update or a command sequence.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The change caused by a reset below is skipped once, then the flag is cleared.
                if (!isSelfTrigggieredTabSelectionChange)
                {
                    var activeTab = mainTabControl.SelectedItem as TabItem;


                    if (MainCommandServices.MainCommandSequenceService != null)
                    {
                        if (FirmwareUpdateViewUserControl.FirmwareUpdateParameters != null)
                        {
                            // Only the worker raises this flag, while a firmware update or a
                            // command sequence runs.
                            if (cancellingTabSelectionChange)
                            {
                                if (FirmwareUpdateViewUserControl.FirmwareUpdateParameters.Ispolled)
                                {
                                    // Set before the reassignment, so the SelectionChanged it
                                    // causes is ignored.
                                    isSelfTrigggieredTabSelectionChange = true;
                                    MessageBox.Show("Firmware Update Ongoing. You can not navigate to other pages. Please wait until FW Update Completed.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    mainTabControl.SelectedItem = tabFWUpdate;
                                }

                                if (MainCommandServices.MainCommandSequenceService.IsPolled)
                                {
                                    isSelfTrigggieredTabSelectionChange = true;
                                    MessageBox.Show("Command Sequence Currently Active. You can not navigate to other pages.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    mainTabControl.SelectedItem = tabDataLogging;
                                }
                            }
                            else
                            {
                                // A normal user change updates the header caption from the tab's
                                // Header.
                                mainTabIndex = mainTabControl.SelectedIndex;
                                lblActiveButton.Text = activeTab.Header.ToString();
                                Console.WriteLine("Selected Item: " + mainTabIndex);

                            }
                        }
                    }
                }
                else
                    isSelfTrigggieredTabSelectionChange = false;

            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }


        }
        /// <summary>
        /// Opens Details at its Monitoring sub-tab.
        /// </summary>
        private void Monitoring_Click(object sender, RoutedEventArgs e)
        {
            mainTabControl.SelectedItem = tabDetails;
            DetailViewUserControl.ChangeDetailTab(DetailsView.DetailTab.Monitoring);


        }
        /// <summary>
        /// Opens Details at its Information sub-tab.
        /// </summary>
        private void Information_Click(object sender, RoutedEventArgs e)
        {
            mainTabControl.SelectedItem = tabDetails;
            DetailViewUserControl.ChangeDetailTab(DetailsView.DetailTab.Information);

        }
        /// <summary>
        /// Only queues the power write. The loop sends it on its next pass, using
        /// modelReference.IsPowerOn.
        /// </summary>
        private void ChkPsuPowerEnable_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clicks while not polling are ignored; no write is queued.
                if (mainCommandServices.IsPolled)
                {
                    modelReference.IsWriteMainOperationPolled = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                DebuggerViewUserControl.UpdateSerialOutput("Device Setting Save Events Error: " + ex.Message);
            }
        }
        private void ChkPsuPowerEnable_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void ChkPsuPowerEnable_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Asks for confirmation before closing. While polling, it first stops the loop; if a
        /// data-logging sequence is running, agreeing also ends that sequence.
        /// </summary>
        private void BtnExitWindow_Click(object sender, RoutedEventArgs e)
        {
            if (isPolled)
            {
                bool isOkey = true;
                if (MainCommandServices.MainCommandSequenceService.IsPolled) //Shutdown/Kill Datalogging Sequence
                {
                    if (MessageBox.Show("Datalogging Script Still Running. Are you sure you want to exit and automatically end datalogging sequence?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        // Ending the sequence lets the loop's next pass run normal processing,
                        // which then exits because isPolled is cleared below.
                        MainCommandServices.MainCommandSequenceService.IsPolled = false;
                        isOkey = true;
                    }
                    else
                        isOkey = false;
                }
                else
                {
                    if (MessageBox.Show("Are you sure you want to close this application", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        isOkey = true;
                    }
                    else
                        isOkey = false;
                }

                if (isOkey)
                {
                    // Clearing isPolled ends the loop after its current pass. Detaching the
                    // handlers means late progress and completion events from the ending worker no
                    // longer reach this window.
                    isPolled = false;
                    if (mainBackgroundWorker.IsBusy)
                        mainBackgroundWorker.CancelAsync();
                    DisposeMainBackgroundWorkerEvent();
                    Close();

                }

            }
            else
            {
                if (MessageBox.Show("Are you sure you want to close this application", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Opens Details at its basic configuration sub-tab.
        /// </summary>
        private void BasicConfiguration_Click(object sender, RoutedEventArgs e)
        {

            mainTabControl.SelectedItem = tabDetails;
            DetailViewUserControl.ChangeDetailTab(DetailsView.DetailTab.BasicConfig);
        }
        private void BtnDashboard_Click(object sender, RoutedEventArgs e)
        {
            mainTabControl.SelectedItem = tabDashboard;
        }
        /// <summary>
        /// Only selections made by the user move the app to a new address; programmatic updates
        /// raise IsBackEndEventRunning.
        /// </summary>
        private void CmbAddress_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsBackEndEventRunning)
            {
                SetSelectedAddress();
            }

        }

        /// <summary>
        /// Asks a running scan to stop early. The detection completion handler then handles the
        /// result and hides this button.
        /// </summary>
        private void BtnSkipScan_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only acts while a scan result is still expected and the detection worker is
                // busy.
                if (autodetect.isPolled)
                {
                    if (autoDetectBackgroundWorker.IsBusy)
                    {
                        autodetect.AbortDeviceScanning(true);
                    }
                }
            }
            catch (Exception ex)
            {
                DebuggerViewUserControl.UpdateSerialOutput("Main Background Routine Completed Error: " + ex.Message);
            }
        }

        private void BtnDetails_Click(object sender, RoutedEventArgs e)
        {
            mainTabControl.SelectedItem = tabDetails;
        }

        /// <summary>
        /// Clearing isPolled ends the loop after its current pass, and the progress handler ignores
        /// further reports. RunWorkerCompleted then sets the offline state.
        /// </summary>
        private void BtnStopPolling_Click(object sender, RoutedEventArgs e)
        {
            if (isPolled)
            {
                isPolled = false;
                if (mainBackgroundWorker.IsBusy)
                    mainBackgroundWorker.CancelAsync();
            }
        }
    }
}
