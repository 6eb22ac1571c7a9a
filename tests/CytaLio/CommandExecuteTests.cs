using System.Diagnostics;
using System.Linq;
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
        /// <summary>
        /// The write function code follows the size: a two-register command uses
        /// WriteMultipleRegister, and any other size uses WriteSingleRegister.
        /// </summary>
        private static Command Register(ushort register, DataFormat format, byte size = 1, byte address = 0xC0) => new Command
        {
            Address = address,
            Register = register,
            DataSize = size,
            DataFormat = format,
            ReadFunctionCode = ModBus2.FunctionCode.ReadHoldingRegisters,
            WriteFunctionCode = size == 2 ? ModBus2.FunctionCode.WriteMultipleRegister : ModBus2.FunctionCode.WriteSingleRegister,
        };

        /// <summary>
        /// The default multiplier of 100 makes a raw register of 4800 read back as "48" (4800 /
        /// 100).
        /// </summary>
        private static Command Direct(ushort register, short multiplier = 100, byte size = 1, byte address = 0xC0) =>
            Register(register, new Direct(DataFormat.mode.DIRECT, multiplier), size, address);

        /// <summary>
        /// The command's error log is passed as the assertion message, so a failed read shows why
        /// it failed.
        /// </summary>
        private static string Read(Command command)
        {
            command.ExecuteRead();
            Assert.False(command.IsError, command._ErrorComLog);
            return command.ActualData;
        }

        [Fact]
        public void RegistersReadAndWriteInTheirDataFormats()
        {
            using (StandIn psu = new StandIn())
            {
                DataCom.SetDevice(DataCom.ComType.RS485, psu.Settings());
                Assert.Equal("48", Read(Direct(0xB0)));
                Assert.Equal("1000000000000001", Read(Register(0x70, new StatusRegister(DataFormat.mode.BITMAP))));
                // Six registers hold twelve bytes of text, and the trailing NUL padding is trimmed
                // before comparing.
                Assert.Equal("LCM10KW-N-P", Read(Register(2, new DataFormat { Mode = DataFormat.mode.ASCII }, 6)).TrimEnd('\0'));

                Command single = Direct(0x85);
                single.ActualData = "12.34";
                single.ExecuteWrite();
                Assert.False(single.IsError, single._ErrorComLog);
                Assert.Equal("12.34", Read(Direct(0x85)));
                single.ActualData = "40.05";
                single.ExecuteWrite();
                Assert.Equal("40.05", Read(Direct(0x85)));

                // A multiplier of 1 with two registers lets 70000 go through unscaled. 70000 is
                // 0x11170, which is larger than one 16-bit word and splits into a high word 0x0001
                // and a low word 0x1170.
                Command pair = Direct(60, 1, 2);
                pair.ActualData = "70000";
                pair.ExecuteWrite();
                Assert.False(pair.IsError, pair._ErrorComLog);
                Assert.Equal("70000", Read(Direct(60, 1, 2)));
                // The frame is address C0, function 0x10, register 0x003C (60), count 2, byte
                // count 4, then the words 0001 and 1170 with the high word first.
                Assert.Contains(psu.Frames, f => f.StartsWith("C0 10 00 3C 00 02 04 00 01 11 70"));
                // With Data cleared there is nothing to encode, and the write is expected to
                // report an error.
                pair.Data = null;
                pair.ExecuteWrite();
                Assert.True(pair.IsError);
            }
        }

        [Fact]
        public void ReadAtAnAbsentAddressReportsTheError()
        {
            using (StandIn psu = new StandIn())
            {
                DataCom.SetDevice(DataCom.ComType.RS485, psu.Settings());
                Command absent = Direct(0xB0, address: 0xC5);
                // A retry limit of 1 makes the absent address fail after a single attempt instead
                // of several.
                absent.SetRetryMAxLimit(1);
                absent.ExecuteRead();
                Assert.True(absent.IsError);
                Assert.NotEqual("Read Successful", absent.MessageStatus);
                Assert.False(string.IsNullOrEmpty(absent._ErrorComLog));
            }
        }

        [Fact]
        public void BlockReadsGiveEveryRegister()
        {
            using (StandIn psu = new StandIn())
            {
                DataCom.SetDevice(DataCom.ComType.RS485, psu.Settings());
                DataCom.Initialized();
                ModBusInterface modbus = new ModBusInterface();
                // These are raw unscaled words: register 0xB0 holds 4800, the value that Direct
                // reads as "48".
                Assert.Equal(new ushort[] { 4800, 12345 }, modbus.ReadBlockRegisters(0xC0, 0xB0, 2));
                ushort[] block = modbus.ReadBlockRegisters(0xC0, 0, 125);
                Assert.Equal(125, block.Length);
                // Word 2 of the 125 is the first word of the model text that the ASCII read above
                // returns.
                Assert.Equal(0x4C43, block[2]);
                DataCom.Close();
            }
        }

        [Fact]
        public void WriteMultipleSendsWholeValueListsOnly()
        {
            using (StandIn psu = new StandIn())
            {
                DataCom.SetDevice(DataCom.ComType.RS485, psu.Settings());
                DataCom.Initialized();
                ModBusInterface modbus = new ModBusInterface();
                short[] echo = new short[1];
                Assert.True(modbus.Func16_WriteMultipleRegister(0xC0, 0x90, 2, new ushort[] { 5, 6 }, ref echo), modbus.modbusStatus);
                // A value list shorter than the register count is refused, and the stored
                // registers keep 5 and 6.
                Assert.False(modbus.Func16_WriteMultipleRegister(0xC0, 0x90, 2, new ushort[] { 9 }, ref echo));
                Assert.Equal(new ushort[] { 5, 6 }, modbus.ReadBlockRegisters(0xC0, 0x90, 2));
                // A null value list is accepted and writes zeros to both registers.
                Assert.True(modbus.Func16_WriteMultipleRegister(0xC0, 0x90, 2, null, ref echo), modbus.modbusStatus);
                Assert.Equal(new ushort[] { 0, 0 }, modbus.ReadBlockRegisters(0xC0, 0x90, 2));
                DataCom.Close();
            }
        }

        [Fact]
        public void FileRecordReadKeepsTheLastRegister()
        {
            using (StandIn psu = new StandIn())
            {
                DataCom.SetDevice(DataCom.ComType.RS485, psu.Settings());
                Device device = new Device { Address = 0xC0 };
                // The record holds 38 words, counting up from 0x0100, so the last word is 0x0100 +
                // 37 = 0x0125.
                var data = device.GetFileSingleRecordFromDevice(new RecordFile(6, 3, 0, 38), out bool isError, out string message);
                Assert.False(isError, message);
                Assert.Equal(38, data.Count);
                Assert.Equal(new ushort[] { 0x0100, 0x0101 }, data.Take(2));
                Assert.Equal(0x0125, data.Last());
            }
        }

        [Fact]
        public void ReadWaitsTheConfiguredReplyTime()
        {
            using (StandIn psu = new StandIn())
            {
                Comports settings = psu.Settings();
                // Raising the read/write interval to 800 ms must delay the reply, which the
                // stopwatch confirms.
                settings.TimeRWIntervalms = 800;
                DataCom.SetDevice(DataCom.ComType.RS485, settings);
                Stopwatch watch = Stopwatch.StartNew();
                Assert.Equal("48", Read(Direct(0xB0)));
                Assert.True(watch.ElapsedMilliseconds >= 800, watch.ElapsedMilliseconds + " ms");
            }
        }
    }
}
