using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using CytaLio;
using TELRIRIX.Services;
using Xunit;

namespace Tests.TELRIRIX
{
    /// <summary>
    /// A firmware update through the configuration's console, as the main worker runs it.
    /// </summary>
    public class FirmwareUpdateTests
    {
        [Fact]
        public void UpdateReportsTheConsolesProgressAndEndsOnPass()
        {
            FirmwareUpdateParameters update = new FirmwareUpdateParameters
            {
                BootloadConfig = new List<Bootloader> { new Bootloader("Application", "run") },
                ActiveBootloaderOptionName = "Application",
                FileName = "fw.hex",
                Ispolled = true,
            };
            update.InitializedParameters("FWUpdateTestApp.exe", "missing-console.exe", 0xC3, "/tmp/psu", 115200);
            List<int> progress = new List<int>();
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            // ProgressChanged can be raised on another thread, so the list is locked.
            worker.ProgressChanged += (sender, e) => { lock (progress) progress.Add(e.ProgressPercentage); };

            update.StartFWUpdate(worker);
            Assert.True(update.IsUpdateCompleted);
            Assert.True(update.IsSuccessful, update.StatusMessage);
            // Waits up to 50 × 20 ms for all 101 reports, since they arrive asynchronously.
            for (int i = 0; i < 50 && progress.Count < 101; i++)
                Thread.Sleep(20);
            lock (progress)
                Assert.Equal(Enumerable.Range(0, 100).Concat(new[] { 100 }), progress.OrderBy(p => p));

            update.StartFWUpdate(worker);
            Assert.Equal("PASS", update.StatusMessage);

            // Reset first, so the check below proves this run completed.
            update.IsUpdateCompleted = false;
            update.FileName = "fw.bin";
            update.StartFWUpdate(null);
            Assert.True(update.IsUpdateCompleted);
            Assert.False(update.IsSuccessful);
            Assert.Contains("error", update.StatusMessage);
        }
    }
}
