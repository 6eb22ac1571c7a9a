using System.Windows;
using System.Windows.Controls;
using TELRIRIX.Services;
using TELRIRIX.Services.BackEnd_Services;

namespace TELRIRIX.Components
{
    /// <summary>
    /// Interaction logic for MonitoringUserControl.xaml: the polled readings, and the output trim
    /// set beside them.
    /// </summary>
    public partial class MonitoringUserControl : UserControl
    {
        private PsuMonitoringParameters m_BasicParameters;
        private PsuOutputTrimConfigParameters m_BasicOutputTrimConfigParameters;

        public MonitoringUserControl()
        {
            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// The readings shown; the control binds to them.
        /// </summary>
        public PsuMonitoringParameters BasicParameters
        {
            get { return m_BasicParameters; }
            set { m_BasicParameters = value; this.DataContext = value; }
        }

        public PsuOutputTrimConfigParameters BasicOutputTrimConfigParameters
        {
            set { m_BasicOutputTrimConfigParameters = value; panelOutputTrim.DataContext = value; }
        }

        /// <summary>
        /// Set while the back end writes read values into the trim boxes, so they are not taken as
        /// edits.
        /// </summary>
        public bool IsBackEndEventRunning { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Starts with no trim changed.
        /// </summary>
        public void InitializedChangeFlag()
        {
            if (m_BasicOutputTrimConfigParameters != null)
                m_BasicOutputTrimConfigParameters.IsVRefTrimChanged = m_BasicOutputTrimConfigParameters.IsIRefTrimChanged = false;
        }

        public void ResetOutputTrimChangesFlags()
        {
            m_BasicOutputTrimConfigParameters?.ResetOutputTrimChangesFlags();
        }
        #endregion

        #region Control Events
        private void TxtVRefTrim_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsBackEndEventRunning && m_BasicOutputTrimConfigParameters != null)
                m_BasicOutputTrimConfigParameters.IsVRefTrimChanged = true;
        }

        private void TxtIRefTrim_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsBackEndEventRunning && m_BasicOutputTrimConfigParameters != null)
                m_BasicOutputTrimConfigParameters.IsIRefTrimChanged = true;
        }

        /// <summary>
        /// Online, stages the changed trims for the main loop to write and read back.
        /// </summary>
        private void BtnSetOutputTrim_Click(object sender, RoutedEventArgs e)
        {
            if (m_BasicOutputTrimConfigParameters != null && MainCommandServices.CaseCommandService != null
                && MainCommandServices.CaseCommandService.IsPolled && !m_BasicOutputTrimConfigParameters.IsWritePolled)
            {
                MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete = false;
                m_BasicOutputTrimConfigParameters.UpdateOutputTrimParameters();
                m_BasicOutputTrimConfigParameters.IsWritePolled = true;
            }
        }
        #endregion
    }
}
