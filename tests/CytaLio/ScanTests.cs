using System.Collections.Generic;
using System.Linq;
using CytaLio;
using CytaLio.ModbusProtocol;
using CytaLio.Registers;
using Xunit;

namespace Tests.CytaLio
{
    /// <summary>
    /// Scanning an address range for devices and keeping the list of those found.
    /// </summary>
    [Collection("Bus")]
    public class ScanTests
    {
        /// <summary>
        /// The address is left unset so the scan can fill it in for each address it tries.
        /// </summary>
        private static Command Ascii(ushort register, byte size) => new Command
        {
            Register = register,
            DataSize = size,
            DataFormat = new DataFormat { Mode = DataFormat.mode.ASCII },
            ServicesCategory = Command.CommandServicesCategory.StaticInfo,
            ReadFunctionCode = ModBus2.FunctionCode.ReadHoldingRegisters,
        };

        [Fact]
        public void ScanFindsEveryAnsweringAddressAndListsEachOnce()
        {
            using (StandIn psu = new StandIn("C0,C1"))
            {
                // Registers 2 and 26, six words each, give the model and the serial number
                // asserted below.
                Device reference = new Device { Commands = new List<Command> { Ascii(2, 6), Ascii(26, 6) } };
                ScanDevices scan = new ScanDevices(reference);
                // The range runs from C0 to C2, but C2 does not answer, so only two devices are
                // expected.
                scan.ExecuteScanDevicesFromSerialDevice(new AddressRange { StartAddress = 0xC0, EndAddress = 0xC2 }, null, psu.Settings(200), 0);

                Assert.Equal(new byte[] { 0xC0, 0xC1 }, scan.DetectedDevices.Select(d => d.Address));
                Assert.All(scan.DetectedDevices, d => Assert.Equal("LCM10KW-N-P", d.Model));
                Assert.Equal("SN0000000001", scan.DetectedDevices[1].SerialNumber);

                ScanDevices list = new ScanDevices();
                // The second entry with address C0 replaces the first, so one device with model
                // "new" remains.
                list.AddDetectedDeviceToList(new ScanDeviceAttribute { Address = 0xC0, Model = "old" });
                list.AddDetectedDeviceToList(new ScanDeviceAttribute { Address = 0xC0, Model = "new" });
                Assert.Equal("new", Assert.Single(list.DetectedDevices).Model);
            }
        }
    }
}
