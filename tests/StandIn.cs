using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CytaLio;

namespace Tests
{
    /// <summary>
    /// Starts the PSU stand-in the way a user does (stubs/start-psu.sh) on a fresh pty, and stops
    /// it on Dispose.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private static int m_Count;
        private readonly Process m_Process;

        public static readonly string Root = FindRoot();

        public StandIn(string addresses = "C0", string image = null, bool tcp = false)
        {
            string name = "psu" + Process.GetCurrentProcess().Id + "_" + Interlocked.Increment(ref m_Count);
            LogFile = Path.Combine(Path.GetTempPath(), name + ".log");
            // Example: process id 12345 and the first instance give 20000 + 12345 + 1 = 32346.
            TcpPort = 20000 + (Process.GetCurrentProcess().Id % 20000) + m_Count;
            Port = tcp ? "tcp:" + TcpPort : Path.Combine(Path.GetTempPath(), name);
            // An old log under the same name is removed, so Frames shows only this instance's
            // traffic.
            File.Delete(LogFile);
            m_Process = Process.Start(new ProcessStartInfo("bash",
                $"\"{Path.Combine(Root, "stubs", "start-psu.sh")}\" {Port} {addresses} \"{image ?? ""}\" {LogFile}")
            { UseShellExecute = false });
            // Waits up to 100 × 100 ms for the port file or a listener, then pauses another 300
            // ms; if neither appears the constructor still returns.
            for (int i = 0; i < 100 && !(tcp ? IsListening() : File.Exists(Port)); i++)
                Thread.Sleep(100);
            Thread.Sleep(300);
        }

        public string Port { get; }
        public int TcpPort { get; }
        public string LogFile { get; }

        /// <summary>
        /// The frames the stand-in received so far, one hex line each.
        /// </summary>
        public string[] Frames => File.Exists(LogFile) ? File.ReadAllLines(LogFile) : new string[0];

        /// <summary>
        /// Port settings for this stand-in with short timeouts, default framing otherwise.
        /// </summary>
        public Comports Settings(int timeout = 300) =>
            new Comports { PortName = Port, ReadTimeOut = timeout, WriteTimeOut = timeout };

        private bool IsListening()
        {
            try { using (new System.Net.Sockets.TcpClient("127.0.0.1", TcpPort)) return true; }
            catch (System.Net.Sockets.SocketException) { return false; }
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the script has already exited; that case
            // is ignored and the wait is capped at two seconds.
            try { m_Process.Kill(); } catch (InvalidOperationException) { }
            m_Process.WaitForExit(2000);
            File.Delete(LogFile);
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }
}
