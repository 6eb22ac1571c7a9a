using System.Linq;
using CytaLio;
using CytaLio.ModbusProtocol;
using CytaLio.Registers;
using Xunit;

namespace Tests.CytaLio
{
    /// <summary>
    /// Command.Read and Command.Write through ModBus2 over the static Communication link, with
    /// Command.comport pointing at the stand-in.
    /// </summary>
    [Collection("Bus")]
    public class CommandReadWriteTests
    {
        private static Command Register(ushort register) => new Command
        {
            Address = 0xC0,
            Register = register,
            DataSize = 1,
            DataFormat = new Direct(DataFormat.mode.DIRECT, 1),
            ReadFunctionCode = ModBus2.FunctionCode.ReadHoldingRegisters,
            WriteFunctionCode = ModBus2.FunctionCode.WriteSingleRegister,
        };

        [Fact]
        public void ReadAndWriteGoThroughTheComport()
        {
            using (StandIn psu = new StandIn())
            {
                // Command.comport is static, so this assignment applies to every Command created
                // afterwards.
                Command.comport = psu.Settings();
                Command write = Register(0x85);
                write.ActualData = "321";
                write.Write();
                Assert.Equal("Write successful", write.MessageStatus);

                Command read = Register(0x85);
                read.Read();
                Assert.Equal("Read Successful", read.MessageStatus);
                Assert.Equal("321", read.ActualData);
            }
        }

        [Fact]
        public void AGoodRequestAfterAFailedOneGoesOutOnce()
        {
            using (StandIn psu = new StandIn())
            {
                Communication.InitializedRS485(psu.Settings(100));
                // With three retries, a request to the silent address 0xC5 goes out three times.
                // The good request that follows adds exactly one more frame, for four in total.
                ModBus2 modbus = new ModBus2 { maxCommandRetry = 3 };
                byte[] data = new byte[2];
                Assert.False(modbus.Func03_ReadHoldingRegisters(0xC5, 0xB0, 1, ref data));
                Assert.Equal(3, psu.Frames.Length);

                Assert.True(modbus.Func03_ReadHoldingRegisters(0xC0, 0xB0, 1, ref data));
                // The bytes come big-endian: 0x12C0 is 4800, the raw value at register 0xB0.
                Assert.Equal(new byte[] { 0x12, 0xC0 }, data);
                Assert.Equal(4, psu.Frames.Length);
                Communication.UnInitializedRS485();
            }
        }

        [Fact]
        public void ModBus2ReportsWritesReadsAndRecordsAsTheyWent()
        {
            using (StandIn psu = new StandIn())
            {
                Communication.InitializedRS485(psu.Settings(100));
                ModBus2 modbus = new ModBus2 { maxCommandRetry = 1 };
                short[] echo = new short[1];
                Assert.True(modbus.Func16_WriteMultipleRegister(0xC0, 0x90, 2, new ushort[] { 7, 8 }, ref echo), modbus.modbusStatus);
                byte[] data = new byte[4];
                Assert.True(modbus.Read(ModBus2.FunctionCode.ReadHoldingRegisters, 0xC0, 0x90, 2, ref data));
                // Each register arrives as two bytes with the high byte first, so the values 7 and
                // 8 read back as 0,7,0,8.
                Assert.Equal(new byte[] { 0, 7, 0, 8 }, data);
                Assert.False(modbus.Read(ModBus2.FunctionCode.ReadHoldingRegisters, 0xC5, 0x90, 2, ref data));

                short[] values = null;
                // The record read here gives the same two leading words, 0x0100 and 0x0101, that
                // the 38-word record in the execute tests starts with.
                Assert.True(modbus.Func20_ReadFileRecord(0xC0, 0, new[] { new RecordFile(6, 3, 0, 2) }, ref values), modbus.modbusStatus);
                Assert.Equal(new short[] { 0x0100, 0x0101 }, values);
                Communication.UnInitializedRS485();
            }
        }
    }
}
