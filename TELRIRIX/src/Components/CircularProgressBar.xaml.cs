/*
 * Wraps a XAML progress bar named progressBar in a user control, exposing its value as an integer
 * Progress property and a routine that steps it from 0 to 100.
 */
using System.ComponentModel;
using System.Windows.Controls;


namespace TELRIRIX.Components
{
    /// <summary>
    /// Interaction logic for CircularProgressBar.xaml
    /// </summary>
    public partial class CircularProgressBar : UserControl, INotifyPropertyChanged
    {
        public CircularProgressBar()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int Progress
        {
            get
            {
                // The cast truncates any fractional value, so 42.7 reads as 42.
                return (int)progressBar.Value;
            }
            set
            {
                progressBar.Value = value;
            }
        }

        public void TestProgress()
        {
            Progress = 0;
            while (Progress < 100)
            {
                // Sleeping 100 ms per step makes the 100 steps take about ten seconds, blocking
                // the calling thread throughout.
                System.Threading.Thread.Sleep(100);
                Progress++;
            }
        }

        private void ProgressBar_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {

        }
    }
}
