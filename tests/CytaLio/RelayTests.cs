using System.IO;
using System.Linq;
using CytaLio;
using CytaLio.ITS;
using CytaLio.ModbusProtocol;
using Xunit;

namespace Tests.CytaLio
{
    /// <summary>
    /// Relay modules through RelayFunction and the Modbus class, against the stand-in holding a
    /// relay module's registers.
    /// </summary>
    [Collection("Bus")]
    public class RelayTests
    {
        private static StandIn RelayModule() =>
            new StandIn("D0", Path.Combine(StandIn.Root, "tests", "data", "relay-registers.txt"));

        /// <summary>
        /// Every RelayFunction call in a test uses these settings and this address until they are
        /// set again.
        /// </summary>
        private static void UsePort(StandIn module, byte address = 0xD0)
        {
            RelayFunction.settings = new Settings { PortSettings = new Comports(module.Port) };
            RelayFunction.SetDeviceAddress(address);
        }

        [Fact]
        public void RelaysAreSetWithoutError()
        {
            using (StandIn module = RelayModule())
            {
                UsePort(module);
                RelayFunction.SetAllRelayModule(RelayFunction.RelayState.RelayA_ON);
                Assert.Equal("Write successful", RelayFunction._MessageCommStatus);
                // The last frame is function 06 writing 0x5555 to register 0xAC, followed by its
                // CRC.
                Assert.EndsWith("D0 06 00 AC 55 55 A4 C5", module.Frames.Last());
                RelayFunction.SetAllRelayModule(module.Port, RelayFunction.RelayState.BothRelayOff);
                Assert.Equal("Write successful", RelayFunction._MessageCommStatus);
                RelayFunction.SetAll_ITSRelayModule(RelayFunction.RelayState.RelayB_ON);
                Assert.Equal("Write successful", RelayFunction._MessageCommStatus);

                Modbus modbus = new Modbus();
                short relays = 0;
                Assert.True(modbus.Open(module.Port, 115200, 8, System.IO.Ports.Parity.Even, System.IO.Ports.StopBits.One));
                // The last relay call, RelayB_ON, leaves 0xAAAA in register 0xAC.
                Assert.True(modbus.SendFc3(0xD0, 0xAC, 1, ref relays));
                Assert.Equal(unchecked((short)0xAAAA), relays);
                modbus.Close();
            }
        }

        [Fact]
        public void ChangedAddressIsReadBackAtTheNewAddress()
        {
            using (StandIn module = RelayModule())
            {
                UsePort(module);
                RelayFunction.ChangeAddress(RelayFunction.DeviceAddress.DeviceAddress_D3);
                Assert.Equal("Write successful", RelayFunction._MessageCommStatus);
                // After the change, the module is expected to answer at 0xD3 rather than D0.
                Assert.Equal(0xD3, RelayFunction.ReadDeviceAddress(0xD3));
                Assert.StartsWith("Read successful", RelayFunction._MessageCommStatus);
            }
        }

        [Fact]
        public void ModuleDetectAndStatusDecodeTheModule()
        {
            using (StandIn module = RelayModule())
            {
                UsePort(module);
                // The expected counts come from the register file. Each overload, whether it uses
                // the stored settings, an explicit port or a caller-supplied Modbus, must agree.
                Assert.Equal(3, RelayFunction.ModuleDetect());
                Assert.Equal(3, RelayFunction.ModuleDetect(module.Port));
                Assert.Equal(3, RelayFunction.ReadModuleStatus(RelayFunction.Modules.Module1));
                Assert.Equal(1, RelayFunction.ReadModuleStatus(module.Port, RelayFunction.Modules.Module2));
                Assert.Equal(1, RelayFunction.ReadModuleStatus(new Modbus(), module.Port, RelayFunction.Modules.Module2));
            }
        }

        [Fact]
        public void WriteToAnAbsentAddressReportsTheFailure()
        {
            using (StandIn module = RelayModule())
            {
                UsePort(module, 0xD5);
                // Nothing answers at D5, so the write is expected to report a message starting
                // with "Error in read event".
                RelayFunction.SetAllRelayModule(RelayFunction.RelayState.RelayA_ON);
                Assert.StartsWith("Error in read event", RelayFunction._MessageCommStatus);
            }
        }
    }
}
