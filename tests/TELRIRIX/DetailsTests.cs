using System.Collections.Generic;
using System.Linq;
using CytaLio;
using CytaLio.XDb;
using TELRIRIX.Services;
using TELRIRIX.Services.BackEnd_Services;
using TELRIRIX.ViewModels;
using Xunit;

namespace Tests.TELRIRIX
{
    /// <summary>
    /// The Details tab: readings, fixed information and configuration writes, as DetailsView,
    /// BasicConfigUserControl and the main worker run them, against the stand-in.
    /// </summary>
    [Collection("Bus")]
    public class DetailsTests
    {
        private static MainCommandServices Start(AppFolder app, StandIn psu)
        {
            app.Start(psu);
            // One poll before returning, so the case commands hold device values before any view
            // model reads them.
            Poll(app.Services);
            return app.Services;
        }

        private static void Poll(MainCommandServices services)
        {
            // The block read comes first, followed by the four case-command updates; the tests
            // only read values after this whole sequence.
            services.ExecuteStandardBlockData();
            services.UpdateCaseMonitoringCommand();
            services.UpdateCaseStaticCommand();
            services.UpdateCaseBasicConfigurationCommand();
            services.UpdateCaseAdvanceConfigurationCommand();
        }

        /// <summary>
        /// The change flags BasicConfigUserControl.InitializedChangeFlag files, then the values
        /// read.
        /// </summary>
        private static PsuConfigurableParameters Configuration()
        {
            PsuConfigurableParameters parameters = new PsuConfigurableParameters();
            // Register 170 (0xAA) gets the address flag and 171 (0xAB) the baud-rate flag; every
            // other configurable command goes to the basic list.
            foreach (CommandSequence command in MainCommandServices.CaseCommandService.ConfigurableCommands)
            {
                BasicConfigurationChangeFlag flag = new BasicConfigurationChangeFlag { CommandReference = XMLSerializer.CreateObjectDeepCopy(command) };
                if (command.Register == 170)
                    parameters.AddressConfigChangeFlags = flag;
                else if (command.Register == 171)
                    parameters.BaudRateConfigChangeFlags = flag;
                else
                    parameters.BasicConfigurationChangeFlags.Add(flag);
            }
            parameters.AdvanceConfigurationChangeFlags = MainCommandServices.CaseCommandService.AdvanceConfigurableCommands
                .Select(command => new BasicConfigurationChangeFlag { CommandReference = XMLSerializer.CreateObjectDeepCopy(command) }).ToList();
            // The refreshes load the polled values into the parameters, so VRefTrim reads 48
            // before any edit.
            parameters.RefreshCompensationType();
            parameters.RefreshParameters();
            parameters.RefreshAdvanceConfigParameters();
            return parameters;
        }

        /// <summary>
        /// BasicConfigUserControl.BtnUpdate_Click: stage the changed values.
        /// </summary>
        private static void Update(PsuConfigurableParameters parameters)
        {
            parameters.UpdateConfigParameters();
            // Advance values are staged only when their update is enabled, then matched to the
            // active profile, which for profile 2 limits the write to four registers, as the last
            // test shows.
            if (parameters.IsAdvanceConfigUpdateEnable)
            {
                parameters.UpdateAdvanceConfigParameters();
                parameters.SetAdvanceCommandListBaseOnActiveProfile();
            }
            // Set to true before the write, so only the verification step can clear it.
            parameters.IsUpdateSuccessful = true;
        }

        /// <summary>
        /// MainWindow.ExecuteWriteConfiguration: write, read back, verify.
        /// </summary>
        private static void WriteConfiguration(MainCommandServices services, PsuConfigurableParameters parameters)
        {
            // The static service is told whether advance settings are written before the write
            // runs.
            MainCommandServices.CaseCommandService.EnableAdvanceConfigurationUpdate = parameters.IsAdvanceConfigUpdateEnable;
            services.ExecuteConfigurableWriteCommand();
            // Polling between write and verification makes the read-back values current.
            Poll(services);
            parameters.ExecuteConfigVerification();
        }

        [Fact]
        public void ReadingsAndInformationComeFromThePolledCommands()
        {
            using (AppFolder app = new AppFolder())
            using (StandIn psu = new StandIn())
            {
                MainCommandServices services = Start(app, psu);
                DetailsViewModel details = new DetailsViewModel();
                // Every monitoring command is passed to RefreshParameters, filling the readings
                // checked below.
                MainCommandServices.CaseCommandService.MonitoringCommands.ForEach(details.BasicParameters.RefreshParameters);
                Assert.Equal(48, details.BasicParameters.OutputVoltage);
                Assert.Equal(45.5, details.BasicParameters.Temperature0);
                Assert.Equal(35.1, details.BasicParameters.Temperature1);
                Assert.Equal("1000000000000001", details.BasicParameters.StatusWord);

                details.StaticParameters.RefreshStaticInformation();
                Assert.Equal("LCM10KW-N-P", details.StaticParameters.Model);
                Assert.Equal("SN0000000001", details.StaticParameters.SerialNumber);

                details.BasicParameters.EnableInputReadingEnhancement = true;
                // This refresh, with enhancement on, takes in the polled 230 before anything is
                // written.
                details.BasicParameters.RefreshParameters(MainCommandServices.CaseCommandService.MonitoringCommands.First(cmd => cmd.Register == 0xB4));
                // A separate command from CommandGenerator writes 234 to input voltage 0xB4 at C0.
                CommandSequence inputVoltage = CommandGenerator.GetPSUCommandSequence(Command.CommandServicesCategory.Monitoring).First(cmd => cmd.Register == 0xB4);
                inputVoltage.Address = 0xC0;
                inputVoltage.ActualData = "234";
                inputVoltage.ExecuteWrite();
                Poll(services);
                details.BasicParameters.RefreshParameters(MainCommandServices.CaseCommandService.MonitoringCommands.First(cmd => cmd.Register == 0xB4));
                // With enhancement on, the shown value is 232, between the earlier 230 and the
                // written 234; with it off, the raw 234 appears.
                Assert.Equal(232, details.BasicParameters.InputVoltage);
                details.BasicParameters.EnableInputReadingEnhancement = false;
                details.BasicParameters.RefreshParameters(MainCommandServices.CaseCommandService.MonitoringCommands.First(cmd => cmd.Register == 0xB4));
                Assert.Equal(234, details.BasicParameters.InputVoltage);
            }
        }

        [Fact]
        public void ChangedTrimIsWrittenAndVerifiedAndARefusedWriteFails()
        {
            using (AppFolder app = new AppFolder())
            {
                MainCommandServices services;
                PsuConfigurableParameters parameters;
                using (StandIn psu = new StandIn())
                {
                    services = Start(app, psu);
                    parameters = Configuration();
                    Assert.Equal(48, parameters.VRefTrim);
                    Assert.Equal(0xC0, parameters.DeviceAddress);

                    parameters.VRefTrim = 50.5;
                    parameters.UpdateConfigFlagNumericParameters(133);
                    // Flag 133 is 0x0085, the VREF TRIM register named in the summary;
                    // CompensationType already reads 2 from the device.
                    Assert.Equal(2, parameters.CompensationType);
                    parameters.CompensationType = 3;
                    // 17408 is 0x4400, the COMPENSATION TYPE register.
                    parameters.UpdateConfigFlagNumericParameters(17408);
                    Update(parameters);
                    WriteConfiguration(services, parameters);
                    Assert.True(parameters.IsUpdateSuccessful, parameters.GetUpdateSummaryStatus());
                    Assert.Contains("VREF TRIM (0x0085): written 50.5, read back 50.5 - OK", parameters.GetUpdateSummaryStatus());
                    Assert.Contains("COMPENSATION TYPE (0x4400): written 3, read back 3 - OK", parameters.GetUpdateSummaryStatus());
                    // Only the two changed registers were written.
                    Assert.Equal(2, psu.Frames.Count(frame => frame.Contains(" 06 ")));
                    // Resetting the flags keeps VREF TRIM and compensation type out of the next
                    // write.
                    parameters.ResetConfigurationUpdateFlags();
                }

                parameters.IRefTrim = 210;
                parameters.UpdateConfigFlagNumericParameters(134);
                Update(parameters);
                WriteConfiguration(services, parameters);
                Assert.False(parameters.IsUpdateSuccessful);
                Assert.Contains("IREF TRIM (0x0086): written 210, read back 200 - FAILED", parameters.GetUpdateSummaryStatus());
            }
        }

        [Fact]
        public void AddressChangeLeavesThePsuAnsweringAtTheNewAddress()
        {
            using (AppFolder app = new AppFolder())
            using (StandIn psu = new StandIn())
            {
                MainCommandServices services = Start(app, psu);
                PsuConfigurableParameters parameters = Configuration();
                // 0xC5 is the new address, written to register 170 (0xAA).
                parameters.DeviceAddress = 0xC5;
                parameters.UpdateAddressFlag();
                parameters.UpdateCaseAddressParameters();
                parameters.IsUpdateSuccessful = true;

                services.ExecuteConfigurableWriteCommand();
                Assert.False(services.IsError, services.ErrorMessage);
                // The case service moves to the new address before polling, so the read-back and
                // the model read below come from C5.
                MainCommandServices.CaseCommandService.DeviceAddress = parameters.DeviceAddress;
                Poll(services);
                parameters.ExecuteAddressUpdateVerification();
                Assert.True(parameters.IsUpdateSuccessful, parameters.GetUpdateAddressSummaryStatus());
                // Substring(0, 17) keeps six bytes, 6 × 2 hex digits plus 5 spaces. The single
                // write went to the old address C0, with register 00 AA and value 00 C5.
                Assert.Equal(new[] { "C0 06 00 AA 00 C5" }, psu.Frames.Where(frame => frame.Contains(" 06 ")).Select(frame => frame.Substring(0, 17)));
                // The model string is padded with null characters, which are trimmed.
                Assert.Equal("LCM10KW-N-P", MainCommandServices.CaseCommandService.StaticCommands.First(cmd => cmd.Register == 2).ActualData.TrimEnd('\0'));
            }
        }

        [Fact]
        public void Profile2WritesTheFirstFourVprogRegistersOnly()
        {
            using (AppFolder app = new AppFolder())
            using (StandIn psu = new StandIn())
            {
                MainCommandServices services = Start(app, psu);
                PsuConfigurableParameters parameters = Configuration();
                // Vprog updates are enabled in the freshly read configuration.
                Assert.True(parameters.IsVprogUpdateEnable);
                parameters.ConfigProfile = 2;
                parameters.VprogRescaleMax = 6;
                parameters.VprogTurnOnPoint = 4;
                // TxtVprogTurnOnPoint_TextChanged's flags.
                foreach (ushort register in new ushort[] { 140, 141, 142, 143, 144 })
                    parameters.UpdateAdvanceConfigFlagNumericParameters(register);
                // All five registers, 140 to 144, are flagged before staging.
                Update(parameters);
                WriteConfiguration(services, parameters);

                Assert.True(parameters.IsUpdateSuccessful, parameters.GetUpdateSummaryStatus());
                // Substring(9, 2) is the fourth byte, the register's low byte. Registers 140 to
                // 143 appear as 0x8C to 0x8F, while 144 (0x90) is flagged but not written under
                // profile 2.
                Assert.Equal(new[] { "8C", "8D", "8E", "8F" }, psu.Frames.Where(frame => frame.Contains(" 06 ")).Select(frame => frame.Substring(9, 2)));
            }
        }
    }
}
