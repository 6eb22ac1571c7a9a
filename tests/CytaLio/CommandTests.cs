using CytaLio;
using Xunit;

namespace Tests.CytaLio
{
    public class CommandTests
    {
        [Fact]
        public void RegisterHexTakesThreeDigitText()
        {
            Command command = new Command { RegisterHex = "600" };
            Assert.Equal(0x600, command.Register);
            command.RegisterHex = "0AA";
            Assert.Equal(0xAA, command.Register);
        }
    }
}
