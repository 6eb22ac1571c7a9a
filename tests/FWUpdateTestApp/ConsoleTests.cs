/*
 * Runs the firmware-update console executable as a child process under mono and checks what it
 * prints for each command. Start launches it with only standard output redirected. Run waits for
 * the whole output and returns its non-empty lines. The last test instead reads line by line and
 * kills the process once the first progress line appears.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.FWUpdateTestApp
{
    /// <summary>
    /// The firmware-update console, run as a process under Mono as TELRIRIX runs it.
    /// </summary>
    public class ConsoleTests
    {
        private static Process Start(string arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FWUpdateTestApp.exe");
            // UseShellExecute must be false for standard output to be redirected, and the quoted
            // path keeps a base directory with spaces as one argument.
            return Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {arguments}")
            { UseShellExecute = false, RedirectStandardOutput = true });
        }

        private static string[] Run(string arguments)
        {
            using (Process process = Start(arguments))
            {
                // Reading to the end before WaitForExit keeps the child from blocking on a full
                // output pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The byte-order mark is removed and both line endings are split on, so a line
                // compares equal whichever newline the console writes.
                return output.Replace("\uFEFF", "").Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Fact]
        public void CommandsAnswerAsTheyAreNamed()
        {
            Assert.Contains("v00.00.00", Run("version"));
            Assert.Contains("address C0", Run("address C0"));
            Assert.Contains("address activated", Run("address"));
            Assert.Contains("hexfile x.hex", Run("hexfile x.hex"));
            Assert.Contains("hexfile activated", Run("hexfile"));
            Assert.Equal(new[] { "No Argument received" }, Run(""));
        }

        [Fact]
        public void RunReportsProgressThenPass()
        {
            string[] lines = Run("run E0 /tmp/port x.hex");
            Assert.Contains("Received => Address: E0, Port: /tmp/port, hexfile: x.hex", lines);
            string[] progress = lines.Where(l => l.EndsWith(" %")).ToArray();
            Assert.Equal(Enumerable.Range(0, 100).Select(i => i + " %"), progress);
            Assert.Equal("PASS", lines.Last());
        }

        [Fact]
        public void RunAlonePrintsNoReceivedLine()
        {
            using (Process process = Start("run"))
            {
                string line;
                // Reads until the first progress line. Assert.Equal below fails if output ends
                // before that line appears, and Kill stops the rest of the run, which otherwise
                // keeps printing up to PASS.
                while ((line = process.StandardOutput.ReadLine()) != null && line != "0 %")
                    Assert.DoesNotContain("Received", line);
                Assert.Equal("0 %", line);
                process.Kill();
            }
        }
    }
}
