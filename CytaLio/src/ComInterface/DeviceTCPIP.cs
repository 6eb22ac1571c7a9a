using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace CytaLio.ComInterface
{
    /// <summary>
    /// Network interface to a device reached through the IP address of an Ethernet dongle on its
    /// serial port: the same frames as over the serial link, carried on one TCP connection. Errors
    /// are reported through return values and ErrMEssage rather than by throwing.
    /// </summary>
    public class DeviceTCPIP : ICommInterface
    {
        #region . Members .
        /// <summary>
        /// How long a reply byte is awaited, as the serial link's default read timeout.
        /// </summary>
        private const int m_ReadTimeoutms = 1000;
        private TcpClient tcpClient;
        private NetworkStream networkStream;
        #endregion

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

        /// <summary>
        /// Connects to Settings.IpAddress and Settings.Port, dropping any earlier connection.
        /// </summary>
        public bool Initialized()
        {
            Uninitialized();
            if (Settings == null || Settings.IpAddress == null)
            {
                errMEssage = "TCPIPSettings not set. Please set the IP address and port first, before Initializing this device.";
                return false;
            }
            try
            {
                tcpClient = new TcpClient(Settings.IpAddress.AddressFamily) { ReceiveTimeout = m_ReadTimeoutms, SendTimeout = m_ReadTimeoutms };
                tcpClient.Connect(Settings.IpAddress, Settings.Port);
                networkStream = tcpClient.GetStream();
                IsConnected = true;
            }
            catch (Exception ex)
            {
                errMEssage = string.Format("Connection to {0}:{1} Threw an exception with the error: {2}", Settings.IpAddress, Settings.Port, ex.Message);
                Uninitialized();
            }
            return IsConnected;
        }
        public bool Write(byte[] WriteArray, ref int nbrWritten, ref string ErMsg)
        {
            try
            {
                networkStream.Write(WriteArray, 0, WriteArray.Length);
                nbrWritten = WriteArray.Length;
            }
            catch (Exception ex)
            {
                ErMsg = string.Format("Connection to {0} was either not opened or lost: {1}", Settings?.IpAddress, ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Fills the caller's buffer in place, and its length sets how many bytes are expected. A
        /// short reply ends in a timeout and a false return, with earlier bytes already stored.
        /// </summary>
        public bool Read(ref byte[] response, ref string ErMsg)
        {
            try
            {
                for (int i = 0, count; i < response.Length; i += count)
                {
                    count = networkStream.Read(response, i, response.Length - i);
                    if (count == 0)
                        throw new SocketException((int)SocketError.ConnectionReset);
                }
            }
            catch (Exception ex)
            {
                ErMsg = string.Format("Connection to {0} did not send a response: {1}", Settings?.IpAddress, ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// readArray must already be sized to the expected reply length. Bytes left from an earlier
        /// exchange are dropped first so they are not taken as this reply.
        /// </summary>
        public bool SendRequest(byte[] writeArray, ref byte[] readArray, ref string errorMessage, int timeIntervalms = 10)
        {
            int written = 0;
            bool retVal = false;

            try
            {
                if (!IsConnected)
                    errMEssage = "TCPIP Device Not connected.";
                else
                {
                    byte[] stale = new byte[256];
                    while (networkStream.DataAvailable)
                        networkStream.Read(stale, 0, stale.Length);
                    if (!Write(writeArray, ref written, ref errMEssage))
                        errMEssage = "Send TCPIP Device Request Failed. " + errMEssage;
                    else
                    {
                        Thread.Sleep(timeIntervalms);
                        retVal = Read(ref readArray, ref errMEssage);
                        if (!retVal)
                            errMEssage = "TCPIP Device Get Request Response Failed. " + errMEssage;
                    }
                }
            }
            catch (Exception ex)
            {
                retVal = false;
                errMEssage = ex.Message;
            }
            errorMessage = errMEssage;
            return retVal;
        }

        public void Uninitialized()
        {
            networkStream?.Close();
            tcpClient?.Close();
            networkStream = null;
            tcpClient = null;
            IsConnected = false;
        }

        public TCPIPSettings Settings { get; set; }
        
    }
    
    public class TCPIPSettings
    {
        public IPAddress IpAddress { get; set; }
        public int Port { get; set; }
    }
}
