/*
 * Handles startup: scans the command-line arguments for a minimize switch, lowers the default
 * animation frame rate, then creates and shows the main window.
 */
using System.Media;
using System.Windows;
using System.Windows.Media.Animation;

namespace TELRIRIX
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e)
        {
            bool StartMinimized = false;
            int iArgCount;

            // Each argument must match exactly, including case; other arguments are ignored.
            for (iArgCount = 0; iArgCount != e.Args.Length; iArgCount++)
            {
                if (e.Args[iArgCount] == "/StartMinimized")
                {
                    StartMinimized = true;
                }
            }

            // Timelines that set no frame rate of their own default to 10 per second; this runs
            // before the window and its animations exist.
            Timeline.DesiredFrameRateProperty.OverrideMetadata(
                typeof(Timeline),
                new FrameworkPropertyMetadata { DefaultValue = 10 });

            var mainWindow = new MainWindow();

            if (StartMinimized)
            {
                // Setting the state before Show makes the window open minimized.
                mainWindow.WindowState = WindowState.Minimized;
            }
            mainWindow.Show();
        }
    }
}
