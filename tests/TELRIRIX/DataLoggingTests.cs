using System.ComponentModel;
using System.IO;
using System.Linq;
using CytaLio;
using TELRIRIX.Services;
using TELRIRIX.ViewModels;
using Xunit;

namespace Tests.TELRIRIX
{
    /// <summary>
    /// The Data Logging tab: a sequence built from the device's registers, run by the main loop's
    /// sequence service, saved to an .mseq file and logged to CSV.
    /// </summary>
    [Collection("Bus")]
    public class DataLoggingTests
    {
        private static DataLoggingViewModelBase Start(AppFolder app, StandIn psu)
        {
            app.Start(psu);

            CommandSequenceService service = MainCommandServices.MainCommandSequenceService;
            // The service is static and shared between tests, so flags left by an earlier test are
            // cleared before use.
            service.IsPolled = service.IsAbort = service.IsSingleExecutionComplete = false;
            DataLoggingViewModelBase logging = new DataLoggingViewModelBase { PollingDelay = 0 };
            logging.ClearCommandSequenceList();
            logging.SeachCommandString = "temperature";
            // The search filters the pick list to temperature entries. The registers added next
            // are passed by number, so OUTPUT VOLTAGE at 0xB0 is still added although the filter
            // hides it.
            Assert.Contains("00BB:TEMPERATURE 0", logging.CommandListSelection);
            Assert.DoesNotContain(logging.CommandListSelection, item => item.EndsWith("OUTPUT VOLTAGE"));
            logging.AddSelectedRegisterToSequenceList(new[] { 0xB0, 0xBE, 0xB4, 0xBB });
            // Deselecting 0xBE leaves 0xB0, 0xB4 and 0xBB to be read and logged, in that order.
            logging.CommandSequenceList[1].Select = false;
            return logging;
        }

        /// <summary>
        /// Runs the sequence as the main loop does and takes each row as the main window does,
        /// until the service stops or the row count is reached.
        /// </summary>
        private static int Run(DataLoggingViewModelBase logging, int rows, bool abortAfter)
        {
            CommandSequenceService service = MainCommandServices.MainCommandSequenceService;
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            int taken = 0;
            // At most 50 service calls; if fewer passes finish, the returned count is short and
            // the caller's assertion fails.
            for (int loop = 0; loop < 50 && service.IsPolled; loop++)
            {
                // Each iteration uses a new MainCommandServices at C0, while the completion and
                // abort flags checked below are read from the static service.
                new MainCommandServices(0xC0).ExecuteCommandSequenceService(worker);
                if (service.IsSingleExecutionComplete)
                {
                    logging.AppendDataDataToFile(string.Join(",", service.DataLogString));
                    taken++;
                    // A single execution stops after one row. With abortAfter, a continuous run
                    // stops once the requested number of rows is taken; for example, rows 3 aborts
                    // on the third finished pass.
                    if (service.IsSingleExecutionCommand || (abortAfter && taken == rows))
                        service.IsAbort = true;
                    // Clearing the flag lets the next finished pass be detected.
                    service.IsSingleExecutionComplete = false;
                    if (service.IsAbort)
                        break;
                }
            }
            return taken;
        }

        [Fact]
        public void APassLogsTheSelectedValuesInOrderAndContinuousRunsUntilAborted()
        {
            using (AppFolder app = new AppFolder())
            using (StandIn psu = new StandIn())
            {
                DataLoggingViewModelBase logging = Start(app, psu);
                logging.LogFileName = Path.Combine(Directory.GetCurrentDirectory(), "log.csv");
                logging.EnableDataLogToFile = true;
                logging.CreateHeaderForMultipleRegister();
                logging.SaveHeaderToLogCSVFile();

                CommandSequenceService service = MainCommandServices.MainCommandSequenceService;
                service.IsSingleExecutionCommand = true;
                service.IsPolled = true;
                Assert.Equal(1, Run(logging, 1, false));
                // The first three columns are sample, date and time, as the header shows; the rest
                // are 0xB0, 0xB4 and 0xBB.
                Assert.Equal(new[] { "48", "230", "45.5" }, service.DataLogString.Skip(3));
                Assert.DoesNotContain(psu.Frames, frame => frame.StartsWith("C0 03 00 BE"));

                service.IsAbort = false;
                service.IsSingleExecutionCommand = false;
                Assert.Equal(3, Run(logging, 3, true));
                int frames = psu.Frames.Length;
                // After the abort, one more call sends no frame, so the log length is unchanged.
                new MainCommandServices(0xC0).ExecuteCommandSequenceService(null);
                Assert.Equal(frames, psu.Frames.Length);
                service.IsPolled = false;

                string[] lines = File.ReadAllLines(logging.LogFileName);
                Assert.Equal("Sample,Date,Time,OUTPUT VOLTAGE,INPUT VOLTAGE,TEMPERATURE 0", lines[0]);
                // The header, one single-execution row and three continuous rows make five lines.
                Assert.Equal(5, lines.Length);
                Assert.All(lines.Skip(1), line => Assert.EndsWith(",48,230,45.5", line));
            }
        }

        [Fact]
        public void SequenceIsSavedAndLoadedBack()
        {
            using (AppFolder app = new AppFolder())
            using (StandIn psu = new StandIn())
            {
                DataLoggingViewModelBase logging = Start(app, psu);
                logging.ActiveIndex = 2;
                // Moving index 2 up turns B0, BE, B4, BB into B0, B4, BE, BB.
                logging.MoveSequenceUp();
                logging.DeviceAddress = "C5";
                logging.SetAddressToAllSequenceCommand();
                logging.SequenceFileName = Path.Combine(Directory.GetCurrentDirectory(), "test.mseq");
                logging.SaveSequenceListToFile();
                var saved = logging.CommandSequenceList.Select(cmd => (cmd.Register, cmd.Select, cmd.Address, cmd.SequenceNumber)).ToList();

                logging.ClearCommandSequenceList();
                Assert.True(logging.LoadSequenceListFromFile());
                // Register, selection, address and sequence number all survive the round trip
                // through the .mseq file.
                Assert.Equal(saved, logging.CommandSequenceList.Select(cmd => (cmd.Register, cmd.Select, cmd.Address, cmd.SequenceNumber)));
                Assert.Equal(new ushort[] { 0xB0, 0xB4, 0xBE, 0xBB }, logging.CommandSequenceList.Select(cmd => cmd.Register));
                Assert.Equal(0xC5, logging.CommandSequenceList[0].Address);

                logging.SequenceFileName = "missing.mseq";
                // A missing file returns false and leaves the loaded list as it was.
                Assert.False(logging.LoadSequenceListFromFile());
                Assert.Equal(4, logging.CommandSequenceList.Count);
            }
        }
    }
}
