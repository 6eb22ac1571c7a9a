/*
 * Opens, uses and closes the static DataCom serial link. The tests check that a failed open leaves
 * an error message naming the port, and that isError and IsError track each request. One bad
 * request does not spoil the next good one, and a closed link makes requests fail.
 */
using CytaLio;
using Xunit;

namespace Tests.CytaLio
{
    /// <summary>
    /// DataCom's serial link: opening, failing and closing.
    /// </summary>
    [Collection("Bus")]
    public class LinkTests
    {
        /// <summary>
        /// A Modbus RTU request for address C0, function 03, register 0x0080 and one register,
        /// followed by its two CRC bytes. The 7-byte reply fits address, function, byte count, two
        /// data bytes and a two-byte CRC.
        /// </summary>
        private static readonly byte[] m_Request = { 0xC0, 0x03, 0x00, 0x80, 0x00, 0x01, 0x95, 0x33 };

        [Fact]
        public void OpeningAMissingPortReportsWhy()
        {
            // The port path does not exist, so opening fails and IsConnected stays false.
            DataCom.SetDevice(DataCom.ComType.RS485, new Comports("/tmp/no-such-port"));
            DataCom.Initialized();
            Assert.False(DataCom.IsConnected);
            Assert.Contains("no-such-port", DataCom.ErrorMsg);
        }

        [Fact]
        public void RequestsFailAfterCloseAndOnAnException()
        {
            using (StandIn psu = new StandIn())
            {
                DataCom.SetDevice(DataCom.ComType.RS485, psu.Settings());
                DataCom.Initialized();
                byte[] reply = new byte[7];
                string message = "";
                DataCom.SendRequest(m_Request, ref reply, ref message);
                Assert.False(DataCom.isError, message);

                // A null request must set both the isError field and the IsError property, for
                // plain and for record requests alike.
                DataCom.SendRequest(null, ref reply, ref message);
                Assert.True(DataCom.isError);
                Assert.True(DataCom.IsError);
                DataCom.SendRequestForRecord(null, ref reply, ref message);
                Assert.True(DataCom.isError);
                // A good request after the failures clears the error and leaves the message empty.
                DataCom.SendRequest(m_Request, ref reply, ref message);
                Assert.False(DataCom.IsError);
                Assert.Equal("", message);

                DataCom.Close();
                Assert.False(DataCom.IsConnected);
                // Once the link is closed, the same valid request fails.
                DataCom.SendRequest(m_Request, ref reply, ref message);
                Assert.True(DataCom.isError);
            }
        }
    }
}
