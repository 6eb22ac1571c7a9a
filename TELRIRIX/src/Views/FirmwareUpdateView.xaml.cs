/*
 * Lets the user pick a firmware file and a bootloader option, then starts the update and shows its
 * progress. All update state lives in FirmwareUpdateParameters: the start button fills it in,
 * resets its completion and success flags and raises Ispolled. Online, the view does nothing more.
 * Offline, its own BackgroundWorker calls StartFWUpdate, each progress report goes through
 * RefreshProgressBarDisplay, and completion raises FWUpdateOfflineCompleted. InitializedParameters
 * must run first, so the bootloader option list is filled.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CytaLio;
using Microsoft.Win32;
using TELRIRIX.Services;

namespace TELRIRIX.Views
{
    /// <summary>
    /// Interaction logic for FirmwareUpdateView.xaml: choose the firmware file and the bootloader
    /// option, start the update and follow its progress. Online, the main worker runs the update;
    /// offline, this view runs it and then raises FWUpdateOfflineCompleted.
    /// </summary>
    public partial class FirmwareUpdateView : UserControl
    {
        #region Members
        /// <summary>
        /// WorkerReportsProgress must be true for ReportProgress on this worker to raise
        /// ProgressChanged; BackgroundWorker throws otherwise.
        /// </summary>
        private readonly BackgroundWorker offlineBackgroundWorker = new BackgroundWorker { WorkerReportsProgress = true };
        #endregion

        public event EventHandler FWUpdateOfflineCompleted;

        public FirmwareUpdateView()
        {
            InitializeComponent();
            // DoWork runs on a pool thread. ProgressChanged and RunWorkerCompleted come back on
            // the UI thread when the worker is started from it, as from the button click here, so
            // they may touch controls.
            offlineBackgroundWorker.DoWork += (sender, e) => FirmwareUpdateParameters.StartFWUpdate(sender as BackgroundWorker);
            offlineBackgroundWorker.ProgressChanged += (sender, e) => RefreshProgressBarDisplay(e.ProgressPercentage);
            offlineBackgroundWorker.RunWorkerCompleted += (sender, e) => FWUpdateOfflineCompleted?.Invoke(this, EventArgs.Empty);
        }

        #region Properties
        public FirmwareUpdateParameters FirmwareUpdateParameters { get; } = new FirmwareUpdateParameters();
        #endregion

        #region Methods
        public void InitializedParameters(string fwConsoleFileName, string fwBinConsoleFileName, byte deviceAddress, string portName, int baudrate)
        {
            FirmwareUpdateParameters.InitializedParameters(fwConsoleFileName, fwBinConsoleFileName, deviceAddress, portName, baudrate);
            cmbBootloaderOption.ItemsSource = FirmwareUpdateParameters.BootloadConfig;
            // Preselects the option whose name matches ActiveBootloaderOptionName. With no match
            // or no list, nothing is selected.
            cmbBootloaderOption.SelectedItem = FirmwareUpdateParameters.BootloadConfig?.FirstOrDefault(option => option.OptionName == FirmwareUpdateParameters.ActiveBootloaderOptionName);
        }

        /// <summary>
        /// Shows the update's progress and, once it has ended, its result; the update is then over.
        /// </summary>
        public void RefreshProgressBarDisplay(int progressPercentage)
        {
            progressUpdate.Progress = progressPercentage;
            txtUpdateStatus.Text = FirmwareUpdateParameters.StatusMessage;
            // Clearing Ispolled once IsUpdateCompleted is seen is what lets the start button
            // accept a new update.
            if (FirmwareUpdateParameters.IsUpdateCompleted)
            {
                txtUpdateStatus.Text = (FirmwareUpdateParameters.IsSuccessful ? "Firmware Update Successful. " : "Firmware Update Failed. ") + FirmwareUpdateParameters.StatusMessage;
                FirmwareUpdateParameters.Ispolled = false;
            }
        }
        #endregion

        #region Control Events
        private void BtnBrowseFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Firmware (*.hex;*.bin)|*.hex;*.bin|All Files (*.*)|*.*",
                Title = "Select Firmware File"
            };
            if (openFileDialog.ShowDialog() == true)
                txtFirmwareFile.Text = openFileDialog.FileName;
        }

        private void BtnStartUpdate_Click(object sender, RoutedEventArgs e)
        {
            // A click is ignored while an update is polled or the offline worker still runs, so a
            // second click cannot start another update.
            if (FirmwareUpdateParameters.Ispolled || offlineBackgroundWorker.IsBusy)
                return;
            if (txtFirmwareFile.Text == "")
            {
                txtUpdateStatus.Text = "Select a firmware file first.";
                return;
            }

            FirmwareUpdateParameters.FileName = txtFirmwareFile.Text;
            if (cmbBootloaderOption.SelectedItem is Bootloader option)
                FirmwareUpdateParameters.ActiveBootloaderOptionName = option.OptionName;
            // The flags are reset before Ispolled is raised, so the last update's completion is
            // not read as this one's.
            FirmwareUpdateParameters.IsUpdateCompleted = false;
            FirmwareUpdateParameters.IsSuccessful = false;
            progressUpdate.Progress = 0;
            txtUpdateStatus.Text = "Firmware Update Started.";
            FirmwareUpdateParameters.Ispolled = true;

            if (!FirmwareUpdateParameters.IsAppOnline)
                offlineBackgroundWorker.RunWorkerAsync();
        }
        #endregion
    }
}
