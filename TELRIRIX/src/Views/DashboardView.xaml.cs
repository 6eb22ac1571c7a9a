using System.Windows.Controls;
using System.Windows.Input;
using TELRIRIX.Services;
using TELRIRIX.Services.BackEnd_Services;

namespace TELRIRIX.Views
{
    /// <summary>
    /// Interaction logic for DashboardView.xaml: the polled input and output readings and the PSU
    /// status; a click on the input or output readings asks for the Details tab.
    /// </summary>
    public partial class DashboardView : UserControl
    {
        private readonly PsuMonitoringParameters monitoringParameters = new PsuMonitoringParameters();

        public DashboardView()
        {
            InitializeComponent();
            this.DataContext = monitoringParameters;
        }

        #region Properties
        public bool IsAppOnline
        {
            set { txtOnlineStatus.Text = value ? "Online" : "Offline"; }
        }
        public bool IsInputParameterClicked { get; set; }
        public bool IsOutputParameterClicked { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// The readings of the last poll of the monitoring commands.
        /// </summary>
        public void RefreshDisplay()
        {
            MainCommandServices.CaseCommandService?.MonitoringCommands?.ForEach(monitoringParameters.RefreshParameters);
        }

        public void SetEnableEnhancement(bool enable)
        {
            monitoringParameters.EnableInputReadingEnhancement = enable;
        }
        #endregion

        private void BorderInput_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsInputParameterClicked = true;
        }

        private void BorderOutput_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsOutputParameterClicked = true;
        }
    }
}
