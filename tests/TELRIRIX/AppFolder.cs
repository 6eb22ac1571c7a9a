using System;
using System.IO;
using CytaLio;
using TELRIRIX.Services;
using TELRIRIX.ViewModels;

namespace Tests.TELRIRIX
{
    /// <summary>
    /// A fresh working directory for the application's settings file, restored on Dispose, and
    /// the application's start in it.
    /// </summary>
    public sealed class AppFolder : IDisposable
    {
        private readonly string m_Previous = Directory.GetCurrentDirectory();
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "telririx" + Guid.NewGuid().ToString("N"));

        public AppFolder()
        {
            Directory.CreateDirectory(m_Folder);
            Directory.SetCurrentDirectory(m_Folder);
        }

        public string SettingsFile => Path.Combine(m_Folder, "AppSettings.xml");

        public MainCommandServices Services { get; private set; }

        /// <summary>
        /// Starts as MainWindow.Window_Loaded does, with the PSU configuration active, the link set
        /// to the stand-in and the services at its address.
        /// </summary>
        public MainViewModel Start(StandIn psu)
        {
            MainViewModel main = new MainViewModel();
            main.GetSpecificDevice("FCM10KW-N-P");
            CommandGenerator.SetDevice(main.ActiveDevice);
            DataCom.SetDevice(DataCom.ComType.RS485, psu.Settings());
            Services = new MainCommandServices(0xC0);
            return main;
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(m_Previous);
            Directory.Delete(m_Folder, true);
        }
    }
}
