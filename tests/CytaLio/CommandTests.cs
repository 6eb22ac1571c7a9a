/*
 * Checks Command and format behaviour that needs no bus: hex register text, the transaction chosen
 * for a new command, and linear encoding of a small negative number.
 */
using System.Collections.Generic;
using CytaLio;
using CytaLio.Registers;
using Xunit;

namespace Tests.CytaLio
{
    public class CommandTests
    {
        [Fact]
        public void RegisterHexTakesThreeDigitText()
        {
            // The text is parsed as hexadecimal: "600" becomes 1536, and "0AA" becomes 170 even
            // with its leading zero.
            Command command = new Command { RegisterHex = "600" };
            Assert.Equal(0x600, command.Register);
            command.RegisterHex = "0AA";
            Assert.Equal(0xAA, command.Register);
        }

        [Fact]
        public void NewCommandTakesTheTransactionAskedFor()
        {
            Device device = new Device { Commands = new List<Command> { new Command { Register = 5, Transaction = Command.Transactions.Read } } };
            // The existing command at register 5 is a Read, but the new command must take the
            // Write transaction that was asked for.
            Assert.Equal(Command.Transactions.Write, device.GetNewCommand(0xC0, 5, Command.Transactions.Write, true).Transaction);
        }

        [Fact]
        public void LinearEncodingKeepsSmallNegativeValues()
        {
            // -0.75 has magnitude below one, and encoding it and decoding it again must return the
            // same negative value.
            byte[] bytes = DataFormatConversion.Convert(-0.75, new DataFormat { Mode = DataFormat.mode.NA });
            Assert.Equal(-0.75, DataFormatConversion.LinearConversion.GetReal(bytes));
        }
    }
}
