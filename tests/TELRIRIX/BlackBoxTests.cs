using System.Linq;
using CytaLio;
using TELRIRIX.Services;
using TELRIRIX.ViewModels;
using Xunit;

namespace Tests.TELRIRIX
{
    /// <summary>
    /// The black box read the Black Box tab asks of the main worker.
    /// </summary>
    [Collection("Bus")]
    public class BlackBoxTests
    {
        [Fact]
        public void BlackBoxIsDecodedIntoItsParametersAndALostPsuIsReported()
        {
            using (AppFolder app = new AppFolder())
            {
                BlackBoxService blackBox = new BlackBoxService { Page = 1 };
                using (StandIn psu = new StandIn())
                {
                    app.Start(psu);

                    blackBox.InitializeBlackBoxParameter();
                    Assert.Equal(37, blackBox.BlackBoxParameters.Count);
                    blackBox.ExecuteBlackBoxData(null);
                    Assert.True(blackBox.IsComplete);
                    Assert.False(blackBox.IsError, blackBox.ErrorMessage);
                    Assert.Contains(psu.Frames, frame => frame.StartsWith("C0 06 06 00 00 01"));

                    // Parameters are keyed by offset; ToDictionary throws if two share one.
                    var values = blackBox.BlackBoxParameters.ToDictionary(p => p.Offset, p => p.ActualData);
                    Assert.Equal("NONE OF THE ABOVE", values[0x00]);
                    // Bit lists are joined with the platform newline, so the expected text is
                    // converted to it.
                    Assert.Equal("BIT00\r\nBIT07".Replace("\r\n", System.Environment.NewLine), values[0x01]);
                    Assert.Equal("47.5", values[0x09]);
                    Assert.Equal("231", values[0x0D]);
                    Assert.Equal("61.2", values[0x10]);
                    Assert.Equal("PSON ACTIVE HIGH" + System.Environment.NewLine + "CURRENT SOURCE", values[0x1B]);
                    Assert.Equal("65538", values[0x23]);
                    Assert.Equal("100", values[0x25]);
                    Assert.Equal("0", values[0x08]);
                }

                // Clearing IsComplete first means the next assertion proves the failed read set it
                // again.
                blackBox.IsComplete = false;
                blackBox.ExecuteBlackBoxData(null);
                Assert.True(blackBox.IsComplete);
                Assert.True(blackBox.IsError);
                Assert.False(string.IsNullOrEmpty(blackBox.ErrorMessage));
            }
        }
    }
}
