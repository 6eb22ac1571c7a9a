using System.Net;
using CytaLio;
using CytaLio.ComInterface;
using CytaLio.ModbusProtocol;
using CytaLio.Registers;
using Xunit;

namespace Tests.CytaLio
{
    /// <summary>
    /// DataCom over TCP/IP: the stand-in served on a loopback port, as behind an Ethernet dongle.
    /// </summary>
    [Collection("Bus")]
    public class TcpLinkTests
    {
        private static Command Voltage() => new Command
        {
            Address = 0xC0,
            Register = 0xB0,
            DataSize = 1,
            DataFormat = new Direct(DataFormat.mode.DIRECT, 100),
            ReadFunctionCode = ModBus2.FunctionCode.ReadHoldingRegisters,
        };

        [Fact]
        public void ReadGoesThroughTheConfiguredAddressAndFailsWithNothingListening()
        {
            int port;
            using (StandIn psu = new StandIn(tcp: true))
            {
                port = psu.TcpPort;
                DataCom.SetDevice(DataCom.ComType.TCPIP, new TCPIPSettings { IpAddress = IPAddress.Loopback, Port = port });
                Command voltage = Voltage();
                voltage.ExecuteRead();
                Assert.False(voltage.IsError, voltage._ErrorComLog);
                Assert.Equal("48", voltage.ActualData);
                // The test expects DataCom to report no open connection once the read has
                // finished.
                Assert.False(DataCom.IsConnected);
            }

            // Nothing listens on the port any more, so the read fails and the error message names
            // the port.
            DataCom.SetDevice(DataCom.ComType.TCPIP, new TCPIPSettings { IpAddress = IPAddress.Loopback, Port = port });
            Command absent = Voltage();
            absent.ExecuteRead();
            Assert.True(absent.IsError);
            Assert.Contains(port.ToString(), DataCom.ErrorMsg);
        }
    }
}
