using System.Windows;

namespace TELRIRIX.ViewModels
{
    /// <summary>
    /// The Data Logging tab's model: its logic, and the progress bar's visibility.
    /// </summary>
    public class DataLoggingViewModel : DataLoggingViewModelBase
    {
        private Visibility m_Visible = Visibility.Hidden;

        public Visibility Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; OnPropertyChanged("Visible"); }
        }
    }
}
