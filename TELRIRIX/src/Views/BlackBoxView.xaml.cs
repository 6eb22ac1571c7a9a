/*
 * Shows the PSU's black box in a grid and lets the user ask for one page of it. A click only
 * records the page in the view's BlackBoxService, clears IsComplete and raises IsPolled. The read
 * itself runs when a caller passes a BackgroundWorker to ExecuteBlackBoxData, and
 * RefreshBlackBoxDataGrid then rebinds the grid and shows either success or the service's error
 * message.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using TELRIRIX.Services;

namespace TELRIRIX.Views
{
    /// <summary>
    /// Interaction logic for BlackBoxView.xaml: reads the PSU's black box through the main worker
    /// and shows each parameter with its raw and decoded value.
    /// </summary>
    public partial class BlackBoxView : UserControl
    {
        private readonly BlackBoxService blackBoxService = new BlackBoxService();

        public BlackBoxView()
        {
            InitializeComponent();
        }

        #region Properties
        public bool IsPolled
        {
            get { return blackBoxService.IsPolled; }
            set { blackBoxService.IsPolled = value; }
        }
        public bool IsComplete
        {
            get { return blackBoxService.IsComplete; }
        }
        public bool IsAppOnline { get; set; }
        #endregion

        #region Methods
        public void InitializeBlackBoxParameter()
        {
            blackBoxService.InitializeBlackBoxParameter();
            gridBlackBox.ItemsSource = blackBoxService.BlackBoxParameters;
        }

        public void ExecuteBlackBoxData(BackgroundWorker worker)
        {
            blackBoxService.ExecuteBlackBoxData(worker);
        }

        /// <summary>
        /// Rebinds ItemsSource before refreshing, so the grid follows whatever list
        /// BlackBoxParameters returns now, then redraws it.
        /// </summary>
        public void RefreshBlackBoxDataGrid()
        {
            gridBlackBox.ItemsSource = blackBoxService.BlackBoxParameters;
            gridBlackBox.Items.Refresh();
            txtBlackBoxStatus.Text = blackBoxService.IsError ? "Black Box Read Failed: " + blackBoxService.ErrorMessage : "Black Box Read Completed.";
        }
        #endregion

        private void BtnReadBlackBox_Click(object sender, RoutedEventArgs e)
        {
            int page;
            if (!IsAppOnline)
                txtBlackBoxStatus.Text = "Black Box read disabled during offline mode.";
            else if (!int.TryParse(txtPage.Text, out page))
                txtBlackBoxStatus.Text = "Enter the page number.";
            else if (!blackBoxService.IsPolled)
            {
                // Page and IsComplete are set before IsPolled, so the read this click starts uses
                // the new page. While IsPolled stays set, further clicks change nothing.
                blackBoxService.Page = page;
                blackBoxService.IsComplete = false;
                txtBlackBoxStatus.Text = "Please wait.. Reading Black Box..";
                blackBoxService.IsPolled = true;
            }
        }
    }
}
