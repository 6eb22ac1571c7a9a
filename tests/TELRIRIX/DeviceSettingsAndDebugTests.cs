using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CytaLio;
using TELRIRIX.ViewModels;
using Xunit;

namespace Tests.TELRIRIX
{
    /// <summary>
    /// The Device Settings tab's scan and the Debug Utilities tab's commands, as their views run
    /// them, against the stand-in.
    /// </summary>
    [Collection("Bus")]
    public class DeviceSettingsAndDebugTests
    {
        [Fact]
        public void ScanOfTheConfigurationsRangeListsEachPsuOnce()
        {
            using (new AppFolder())
            using (StandIn psu = new StandIn("C0,C1"))
            {
                MainViewModel main = new MainViewModel();
                main.GetSpecificDevice("FCM10KW-N-P");
                DeviceSettingViewModel settings = new DeviceSettingViewModel { ApplicationSettings = main.MainAppSetting, ConfigDeviceList = main.Devices };
                // A 100 ms timeout keeps each unanswered address in the scan short.
                settings.ApplicationSettings.PortSettings = psu.Settings(100);
                settings.ScannedDevices = new ScanDevices(settings.ConfigDeviceList.First(dev => dev.ConfigDisplayName == "FCM10KW-N-P_Standard"));

                // The detected list is cleared once, and each range's scan adds to it.
                settings.ScannedDevices.ClearDetectedDeviceList();
                foreach (AddressRange range in settings.ScannedDevices.DeviceReference.AssignAddressRange)
                    settings.ScannedDevices.ExecuteScanDevicesFromSerialDevice(range, new BackgroundWorker { WorkerReportsProgress = true }, settings.ApplicationSettings.PortSettings, 0);

                Assert.Equal(new byte[] { 0xC0, 0xC1 }, settings.ScannedDevices.DetectedDevices.Select(dev => dev.Address));
                Assert.All(settings.ScannedDevices.DetectedDevices, dev => Assert.Equal("LCM10KW-N-P", dev.Model));
            }
        }

        [Fact]
        public void CommandsAreLoadedThenReadAndWrittenByHand()
        {
            using (AppFolder app = new AppFolder())
            using (StandIn psu = new StandIn())
            {
                MainViewModel main = app.Start(psu);
                DebuggerViewModel debugger = new DebuggerViewModel();
                // An empty list is refused and leaves no commands loaded.
                Assert.False(debugger.LoadCommands(new List<Command>()));
                Assert.Empty(debugger.CaseCommands);
                Assert.True(debugger.LoadCommands(main.CommandList));
                Assert.Equal(main.CommandList.Count, debugger.CaseCommands.Count);

                Command trim = debugger.CaseCommands.First(cmd => cmd.Name == "VREF TRIM");
                // The address is set by hand before the read.
                trim.Address = 0xC0;
                trim.ExecuteRead();
                Assert.Equal("48", trim.ActualData);
                trim.ActualData = "50.5";
                trim.ExecuteWrite();
                Assert.False(trim.IsError, trim._ErrorComLog);
                Assert.Contains(psu.Frames, frame => frame.StartsWith("C0 06 00 85 13 BA"));
            }
        }
    }
}
