using System.Net.Sockets;
using System.Net;

namespace CytaLio.ComInterface
{
    /// <summary>
    /// Network interface that performs no I/O: every operation reports success and no fields are
    /// filled in.
    /// </summary>
    public class DeviceTCPIP : ICommInterface
    {
        public string errMEssage = string.Empty;
        public DeviceTCPIP()
        {
        }
        public string ErrMEssage
        {
            get
            {
                return errMEssage;
            }
            set
            {
                errMEssage = value;
            }
        }
        public bool IsConnected { get; set; }
        public byte ErrorCode { get; set; }
        public string SendMessagesString { get; set; }
        public string ReadMessagesString { get; set; }

        public bool Initialized()
        {
            return true;
        }
        public bool Write(byte[] WriteArray, ref int nbrWritten, ref string ErMsg)
        {
            return true;
        }
        public bool Read(ref byte[] response, ref string ErMsg)
        {
            return true;
        }
        /// <summary>
        /// Returns true without sending; readArray and errorMessage come back unchanged.
        /// </summary>
        public bool SendRequest(byte[] writeArray, ref byte[] readArray, ref string errorMessage, int timeIntervalms = 10)
        {
            return true;
        }

        public void Uninitialized()
        {

        }

        public TCPIPSettings Settings { get; set; }
        
    }
    
    public class TCPIPSettings
    {
        public IPAddress IpAddress { get; set; }
        public int Port { get; set; }
    }
}
