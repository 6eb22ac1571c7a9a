using System.Collections.Generic;
using System.Linq;
using CytaLio;
using CytaLio.ModbusProtocol;
using Xunit;

namespace Tests.CytaLio
{
    /// <summary>
    /// File records written (FC21) and read (FC20) with Modbus.SendRequest, and read through
    /// Device.GetFileSingleRecordFromDevice.
    /// </summary>
    [Collection("Bus")]
    public class RecordFileTests
    {
        [Fact]
        public void RecordWrittenIsReadBack()
        {
            using (StandIn psu = new StandIn())
            {
                ushort[] words = { 0x1234, 0xABCD, 0x0001 };
                Modbus modbus = new Modbus();
                // The port opens at 115200 baud, 8 data bits, even parity and one stop bit.
                Assert.True(modbus.Open(psu.Port, 115200, 8, System.IO.Ports.Parity.Even, System.IO.Ports.StopBits.One));
                short[] values = new short[8];
                RecordFile written = new RecordFile(6, 5, 10, 3) { Data = words.ToList() };
                Assert.True(modbus.SendRequest(0xC0, Modbus.FunctionCode.WriteFileRecord, 0, new[] { written }, ref values), modbus.modbusStatus);

                // Two records in one request are returned one after the other in a single array: 3
                // words followed by 2, giving 5 values.
                Assert.True(modbus.SendRequest(0xC0, Modbus.FunctionCode.ReadFileRecord, 0,
                    new[] { new RecordFile(6, 5, 10, 3), new RecordFile(6, 3, 0, 2) }, ref values), modbus.modbusStatus);
                // 0xABCD is above short.MaxValue, so it is compared as its wrapped signed value.
                Assert.Equal(new short[] { 0x1234, unchecked((short)0xABCD), 0x0001, 0x0100, 0x0101 }, values);
                modbus.Close();

                DataCom.SetDevice(DataCom.ComType.RS485, psu.Settings());
                List<ushort> read = new Device { Address = 0xC0 }.GetFileSingleRecordFromDevice(new RecordFile(6, 5, 10, 3), out bool isError, out string message);
                Assert.False(isError, message);
                Assert.Equal(words, read);

                RecordFile parsed = new RecordFile();
                // As in a Modbus FC20 sub-response, 7 is the length (a reference byte plus six
                // data bytes) and 6 is the reference type. The six bytes after them are the three
                // words, each with the high byte first.
                parsed.ExtractResponseData(new byte[] { 7, 6, 0x12, 0x34, 0xAB, 0xCD, 0x00, 0x01 });
                Assert.Equal(words, parsed.Data);
            }
        }
    }
}
