using System;
using System.IO;

namespace Tests.TELRIRIX
{
    /// <summary>
    /// A fresh working directory for the application's settings file, restored on Dispose.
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

        public void Dispose()
        {
            Directory.SetCurrentDirectory(m_Previous);
            Directory.Delete(m_Folder, true);
        }
    }
}
