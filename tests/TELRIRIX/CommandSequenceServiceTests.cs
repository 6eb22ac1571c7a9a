using System.ComponentModel;
using System.Linq;
using CytaLio;
using TELRIRIX.Services;
using Xunit;

namespace Tests.TELRIRIX
{
    /// <summary>
    /// The data-logging sequence the main loop drives while it is polled.
    /// </summary>
    [Collection("Bus")]
    public class CommandSequenceServiceTests
    {
        [Fact]
        public void APassLeavesOneRowOfTheSelectedValues()
        {
            using (new AppFolder())
            using (StandIn psu = new StandIn())
            {
                var model = new global::TELRIRIX.ViewModels.MainViewModel();
                model.GetSpecificDevice("FCM10KW-N-P");
                CommandGenerator.SetDevice(model.ActiveDevice);
                DataCom.SetDevice(DataCom.ComType.RS485, psu.Settings());
                MainCommandServices services = new MainCommandServices(0xC0);

                CommandSequenceService sequence = MainCommandServices.MainCommandSequenceService;
                sequence.CommandSequenceList = CommandGenerator.GetPSUCommandSequence(Command.CommandServicesCategory.Monitoring)
                    .Where(cmd => cmd.Register == 0xB0 || cmd.Register == 0xB4 || cmd.Register == 0xBE).ToList();
                sequence.CommandSequenceList.ForEach(cmd => { cmd.Address = 0xC0; cmd.Select = cmd.Register != 0xBE; });
                sequence.IsSingleExecutionCommand = true;
                sequence.IsPolled = true;

                services.ExecuteCommandSequenceService(new BackgroundWorker { WorkerReportsProgress = true });
                Assert.True(sequence.IsSingleExecutionComplete);
                Assert.Equal(new[] { "48", "230" }, sequence.DataLogString.Skip(3));
                int frames = psu.Frames.Length;

                services.ExecuteCommandSequenceService(null);
                Assert.Equal(frames, psu.Frames.Length);
                sequence.IsSingleExecutionComplete = false;
                sequence.IsPolled = false;
            }
        }
    }
}
