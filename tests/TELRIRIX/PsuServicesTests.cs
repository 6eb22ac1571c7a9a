using System.ComponentModel;
using System.Linq;
using CytaLio;
using TELRIRIX.Services;
using TELRIRIX.ViewModels;
using Xunit;

namespace Tests.TELRIRIX
{
    /// <summary>
    /// Finding the PSU, polling it and switching its output, as the main window runs them, against
    /// the stand-in holding the PSU's register image.
    /// </summary>
    [Collection("Bus")]
    public class PsuServicesTests
    {
        [Fact]
        public void AutoDetectionFindsThePsuOrReportsOffline()
        {
            using (AppFolder app = new AppFolder())
            using (StandIn psu = new StandIn("C1"))
            {
                MainViewModel model = app.Start(psu);
                BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
                AutoDetection detection = new AutoDetection(0xC1, 0, model.ActiveDevice);
                detection.Execute(worker);
                detection.CheckActiveMode();
                Assert.Equal(AutoDetection.UIMode.OnlineMode, detection.ActiveMode);
                // Null characters and surrounding whitespace are removed from the model before
                // comparing.
                Assert.Equal("LCM10KW-N-P", detection.Model.Replace("\0", "").Trim());
                Assert.Equal(0xC1, detection.DeviceAddress);

                // Pointing the link at a path with no port makes the same detection fall back to
                // offline mode.
                DataCom.SetDevice(DataCom.ComType.RS485, new Comports("/tmp/no-such-port"));
                detection.Execute(worker);
                detection.CheckActiveMode();
                Assert.Equal(AutoDetection.UIMode.OfflineMode, detection.ActiveMode);
            }
        }

        [Fact]
        public void PollingGivesEachMonitoringCommandItsValue()
        {
            using (AppFolder app = new AppFolder())
            using (StandIn psu = new StandIn("C0,C1"))
            {
                app.Start(psu);
                MainCommandServices services = new MainCommandServices(0xC0);
                services.ExecuteStandardBlockData();
                services.UpdateCaseMonitoringCommand();
                Assert.False(services.IsError, services.ErrorMessage);

                var monitoring = MainCommandServices.CaseCommandService.MonitoringCommands.ToDictionary(cmd => cmd.Register, cmd => cmd.ActualData);
                // There are 24 monitoring commands, keyed by register; a duplicate register would
                // make ToDictionary throw.
                Assert.Equal(24, monitoring.Count);
                Assert.Equal("1000000000000001", monitoring[0x70]);
                Assert.Equal("48", monitoring[0xB0]);
                Assert.Equal("123.45", monitoring[0xB1]);
                Assert.Equal("230", monitoring[0xB4]);
                Assert.Equal("45.5", monitoring[0xBB]);
                Assert.Equal("38.9", monitoring[0xC1]);
                Assert.Equal("5150", monitoring[0xBF]);

                services.SetAddress(0xC1);
                services.ExecuteStandardBlockData();
                Assert.StartsWith("C1 03 00 00 00 7D", psu.Frames.Last(f => f.Contains(" 03 00 00 00 7D")));
            }
        }

        [Fact]
        public void OutputIsSwitchedOnAndOffAndReadBack()
        {
            using (AppFolder app = new AppFolder())
            using (StandIn psu = new StandIn())
            {
                MainViewModel model = app.Start(psu);
                MainCommandServices services = new MainCommandServices(0xC0);
                foreach (bool on in new[] { true, false })
                {
                    // Each pass reads the control registers fresh before writing.
                    services.ExecuteStandardBlockData();
                    services.UpdateControlCommand();
                    model.IsPowerOn = on;
                    // The polled flag is raised only around the write, as the main window runs it.
                    model.IsWriteMainOperationPolled = true;
                    services.EnableMainOperation(model.IsPowerOn);
                    model.IsWriteMainOperationPolled = false;
                    // Register 0x84 gets 00 80 to switch on and 00 00 to switch off.
                    Assert.Contains(psu.Frames, f => f.StartsWith(on ? "C0 06 00 84 00 80" : "C0 06 00 84 00 00"));

                    // IsPowerOn is set to the opposite first, so only the refresh from the
                    // read-back can restore it.
                    model.IsPowerOn = !on;
                    services.ExecuteStandardBlockData();
                    services.UpdateControlCommand();
                    model.RefreshMainOperationControlCommand();
                    Assert.Equal(on, model.IsPowerOn);
                }
            }
        }
    }
}
