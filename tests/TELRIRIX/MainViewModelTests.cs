/*
 * Starts MainViewModel in an empty working folder and checks that it writes a settings file with
 * defaults. It also checks that the shipped FCM10KW-N-P configuration loads, and that changed
 * settings are saved so a new instance reads them back.
 */
using System.IO;
using System.Linq;
using CytaLio;
using CytaLio.XDb;
using TELRIRIX.ViewModels;
using Xunit;

namespace Tests.TELRIRIX
{
    /// <summary>
    /// Start: the shipped device configuration and the saved settings.
    /// </summary>
    [Collection("Bus")]
    public class MainViewModelTests
    {
        [Fact]
        public void StartsWithTheShippedConfigurationAndTheSavedSettings()
        {
            using (AppFolder folder = new AppFolder())
            {
                MainViewModel model = new MainViewModel();
                // The constructor creates AppSettings.xml in the working folder, with RS485 and
                // address C0 as defaults.
                Assert.True(File.Exists(folder.SettingsFile));
                Assert.Equal(DataCom.ComType.RS485, model.MainAppSetting.ComInterface);
                Assert.Equal(0xC0, model.MainAppSetting.DeviceAddress);

                // An unknown model returns false.
                Assert.False(model.GetSpecificDevice("XYZ100"));
                Assert.True(model.GetSpecificDevice("FCM10KW-N-P"));
                Assert.Equal("FCM10KW-N-P_Standard", model.ActiveDevice.ConfigDisplayName);
                Assert.Equal(9, model.ActiveDevice.TemperatureLabels.Count);
                Assert.Contains(model.CommandList, cmd => cmd.Register == 0x84 && cmd.ServicesCategory == Command.CommandServicesCategory.ControlRegisters);
                // Every loaded command has both a read and a write function code.
                Assert.DoesNotContain(model.CommandList, cmd => cmd.ReadFunctionCode == 0 || cmd.WriteFunctionCode == 0);

                model.MainAppSetting.DeviceAddress = 0xC3;
                model.MainAppSetting.PortSettings.PortName = "/dev/ttyUSB7";
                model.MainAppSetting.PollingDelay = 250;
                model.ApplicationSettingSave();
                // Saving twice checks that the second save replaces the first: the reopened model
                // sees 300, and only one port record is stored.
                model.MainAppSetting.PollingDelay = 300;
                model.ApplicationSettingSave();

                MainViewModel reopened = new MainViewModel();
                Assert.Equal(0xC3, reopened.MainAppSetting.DeviceAddress);
                Assert.Equal("/dev/ttyUSB7", reopened.MainAppSetting.PortSettings.PortName);
                Assert.Equal(300, reopened.MainAppSetting.PollingDelay);
                Assert.Single(XDbBase.Search<Comports>(port => true));
            }
        }
    }
}
