using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CytaLio;

namespace TELRIRIX.Services
{
    /// <summary>
    /// A firmware update: runs the device configuration's firmware console on the chosen file,
    /// "&lt;syntax&gt; &lt;address in hex&gt; &lt;port&gt; &lt;file&gt;", reads its "N %" progress lines and
    /// ends successful when it prints PASS.
    /// </summary>
    public class FirmwareUpdateParameters
    {
        #region Members
        /// <summary>
        /// The console's command when the bootloader option gives no syntax.
        /// </summary>
        private const string m_DefaultSyntax = "run";
        private static readonly Regex m_ProgressLine = new Regex(@"^(\d+) %$");
        private string m_ConsoleFileName = "";
        private string m_BinConsoleFileName = "";
        private byte m_DeviceAddress;
        private string m_PortName = "";
        #endregion

        #region Properties
        public List<Bootloader> BootloadConfig { get; set; }
        public string ActiveBootloaderOptionName { get; set; }
        /// <summary>
        /// The hex or bin file to send; a .bin file goes through the bin console.
        /// </summary>
        public string FileName { get; set; } = "";
        /// <summary>
        /// Set to start an update; cleared once its end has been shown.
        /// </summary>
        public bool Ispolled { get; set; }
        public bool IsUpdateCompleted { get; set; }
        public bool IsSuccessful { get; set; }
        public bool IsAppOnline { get; set; }
        /// <summary>
        /// The console's last line, or why it could not run.
        /// </summary>
        public string StatusMessage { get; private set; } = "";
        #endregion

        #region Methods
        /// <summary>
        /// The consoles of the device configuration, found beside the application, and the PSU's
        /// link. The consoles take no baud rate.
        /// </summary>
        public void InitializedParameters(string fwConsoleFileName, string fwBinConsoleFileName, byte deviceAddress, string portName, int baudrate)
        {
            m_ConsoleFileName = fwConsoleFileName ?? "";
            m_BinConsoleFileName = fwBinConsoleFileName ?? "";
            m_DeviceAddress = deviceAddress;
            m_PortName = portName ?? "";
        }

        /// <summary>
        /// Runs the update to its end, reporting each progress line; runs nothing while the end of
        /// the last one has not been taken (IsUpdateCompleted).
        /// </summary>
        public void StartFWUpdate(BackgroundWorker worker)
        {
            if (IsUpdateCompleted)
                return;

            IsSuccessful = false;
            bool isBin = string.Equals(Path.GetExtension(FileName), ".bin", StringComparison.OrdinalIgnoreCase);
            string console = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, isBin ? m_BinConsoleFileName : m_ConsoleFileName);
            string syntax = BootloadConfig?.FirstOrDefault(option => option.OptionName == ActiveBootloaderOptionName)?.Syntax;
            if (string.IsNullOrWhiteSpace(syntax))
                syntax = m_DefaultSyntax;

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(console, string.Format("{0} {1:X2} {2} \"{3}\"", syntax, m_DeviceAddress, m_PortName, FileName))
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                };
                using (Process process = Process.Start(startInfo))
                {
                    string line;
                    while ((line = process.StandardOutput.ReadLine()) != null)
                    {
                        line = line.Trim('\uFEFF', ' ');
                        StatusMessage = line;
                        Match progress = m_ProgressLine.Match(line);
                        if (progress.Success)
                            worker?.ReportProgress(int.Parse(progress.Groups[1].Value));
                        else if (line == "PASS")
                            IsSuccessful = true;
                    }
                    process.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                StatusMessage = "Firmware update error: " + ex.Message;
            }

            IsUpdateCompleted = true;
            worker?.ReportProgress(IsSuccessful ? 100 : 0);
        }
        #endregion
    }
}
