using CytaLio;
using CytaLio.ModbusProtocol;
using CytaLio.Registers;
using Xunit;

namespace Tests.CytaLio
{
    /// <summary>
    /// Commands read and written through DataCom, DeviceSerial and ModBusInterface, the way
    /// TELRIRIX runs them, against the PSU stand-in on a pty.
    /// </summary>
    [Collection("Bus")]
    public class CommandExecuteTests
    {
        private static Command Register(ushort register, byte address = 0xC0) => new Command
        {
            Address = address,
            Register = register,
            DataSize = 1,
            DataFormat = new Direct(DataFormat.mode.DIRECT, 100),
            ReadFunctionCode = ModBus2.FunctionCode.ReadHoldingRegisters,
            WriteFunctionCode = ModBus2.FunctionCode.WriteSingleRegister,
        };

        [Fact]
        public void ReadGivesTheRegisterValueAndAnAbsentAddressReportsTheError()
        {
            using (StandIn psu = new StandIn())
            {
                DataCom.SetDevice(DataCom.ComType.RS485, psu.Settings());
                Command voltage = Register(0x80);
                voltage.ExecuteRead();
                Assert.False(voltage.IsError, voltage._ErrorComLog);
                Assert.Equal("48", voltage.ActualData);

                Command absent = Register(0x80, 0xC5);
                absent.SetRetryMAxLimit(1);
                absent.ExecuteRead();
                Assert.True(absent.IsError);
                Assert.NotEqual("Read Successful", absent.MessageStatus);
                Assert.False(string.IsNullOrEmpty(absent._ErrorComLog));
            }
        }
    }
}
