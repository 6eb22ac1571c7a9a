/*
 * Wraps a System.IO.Ports.SerialPort behind ICommInterface so callers can open a port from a
 * Comports settings object, exchange request and response byte arrays, and close the port again.
 * Initialized or FindPort replace the underlying SerialPort, and OpenPort applies the settings and
 * opens it. SendRequest and SendRequestForRecord then clear the buffers, write, wait a fixed
 * interval and read back into the caller's buffer. Every method shares the single serialPort field
 * and reports failure through a bool return, the IsError flag and an error string, either the
 * caller's ref parameter or errMEssage. The send methods proceed only while IsConnected is true,
 * which only Initialized sets, so it must run first.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Timers;

namespace CytaLio.ComInterface
{
    public class DeviceSerial : ICommInterface
    {
        #region . Members .

        /// <summary>
        /// This is the one port every method works through; Initialized and FindPort swap in a
        /// fresh instance, so anything holding the earlier instance no longer sees the live port.
        /// </summary>
        private SerialPort serialPort = new SerialPort();
        /// <summary>
        /// This shared error text is passed by ref into OpenPort and ClosePort, overwritten by the
        /// SendRequest methods and exposed through ErrMEssage.
        /// </summary>
        private string errMEssage = string.Empty;                
        #endregion

        public DeviceSerial() { }
        ~DeviceSerial() { }

        #region . Properties .

        public string ErrMEssage
        {
            get { return errMEssage; }
            set { errMEssage = value; }
        }

        /// <summary>
        /// Only Initialized sets this, from OpenPort's result, and Uninitialized clears it; both
        /// SendRequest methods refuse to send while it is false.
        /// </summary>
        public bool IsConnected { get; set; }
        /// <summary>
        /// Every failure path sets this. Only a successful OpenPort, ClosePort or Initialized
        /// clears it, so after a failed read it stays true until the port is opened or closed
        /// successfully.
        /// </summary>
        public bool IsError { get; set; }
        public Comports PortSettings { get; set; }
        #endregion

        #region . Methods .
        /// <summary>
        /// Closes the port it had, then starts from a new SerialPort, so OpenPort always sees a
        /// closed port and applies every value in PortSettings.
        /// </summary>
        public bool Initialized()
        {
            if (serialPort.IsOpen)
                serialPort.Close();
            serialPort = new SerialPort();

            if (PortSettings != null)
            {

                // OpenPort writes its failure text straight into errMEssage through the ref, so no
                // separate message is set here.
                IsConnected = OpenPort(PortSettings.PortName, ref errMEssage, PortSettings.Baudrate,
                                        PortSettings.PortParity,
                                         PortSettings.DataBits,
                                         PortSettings.PortStopBits,
                                         false, PortSettings.WriteTimeOut,
                                         PortSettings.ReadTimeOut);
                // On failure OpenPort has already set IsError and the message, so only the success
                // case needs handling.
                if (IsConnected)
                    IsError = false;

                return IsConnected;
            }
            else
            {
                IsError = true;
                errMEssage = "PortSettings equal to null. Please set value on this property first, before Initializing this device.";
                return false;
            }
        }

        #region IServices Members

        //****************** Write ***************************//

        public bool Write(byte[] WriteArray, ref int nbrWritten, ref string ErMsg)
        {
            // This count is taken before sending, so a failed write still reports the full array
            // length. A null WriteArray throws here, outside the try.
            nbrWritten = WriteArray.Count();
            try
            {
                serialPort.Write(WriteArray, 0, WriteArray.Count());
            }
            catch (Exception)
            {
                IsError = true;
                // Every exception, including a write timeout, is reported with this same text.
                ErMsg = string.Format("Communication Port {0} was either not opened or instance not created.", serialPort.PortName);
                return false;
            }
            return true;
        }


        public bool Read(ref byte[] response, ref string ErMsg)
        {
            try
            {
                // The reply length is fixed by response.Length. A 6-byte buffer needs six ReadByte
                // calls, each bounded by ReadTimeout. If the device answers only 4 bytes, the
                // fifth call times out and the method returns false, with the 4 bytes already
                // stored.
                for (int i = 0; i < response.Length; i++)
                {
                    response[i] = (byte)serialPort.ReadByte();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                IsError = true;
                ErMsg = string.Format("Communication Port {0} was either not opened or instance not created.", serialPort.PortName);
  
                return false;
            }
            return true;
        }


        public bool ReadArray(ref byte[] response, ref string ErMsg)
        {
            try
            {
                // SerialPort.Read returns once at least one byte is available, so bytes can be
                // smaller than response.Length. The count is only printed, and a partial read
                // still returns true, leaving the rest of the buffer unchanged.
                var bytes = serialPort.Read(response, 0, response.Length);
                Console.WriteLine("Error Number: " + bytes);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
                IsError = true;
                ErMsg = string.Format("Communication Port {0} was either not opened or instance not created.", serialPort.PortName);

                return false;
            }
            return true;
        }

       

        public bool Read(ref byte[] ReadArray, ref int nbrToRead, ref uint BytesRead, ref string ErMsg)
        {
            try
            {
                // A new array of nbrToRead bytes replaces the caller's array through the ref. With
                // nbrToRead of 0 the loop is skipped and BytesRead is 0, which the check below
                // turns into a "did not send a response" failure. A negative count throws and is
                // caught.
                ReadArray = new byte[nbrToRead];
                for (int i = 0; i < nbrToRead; i++)
                {
                   ReadArray[i] = (byte)serialPort.ReadByte();
                }               
                BytesRead = (uint)ReadArray.Length;
            }
            catch (Exception)
            {
                IsError = true;
                ErMsg = string.Format("Communication Port {0} was either not opened or instance not created.", serialPort.PortName);
                return false;
            }


            // BytesRead is unsigned, so only 0 reaches this branch, and after the loop it equals
            // nbrToRead.
            if (BytesRead <= 0)
            {                
                IsError = true;
                ErMsg = string.Format("Communication Port {0} did not send a response.\t\r Be sure the Port is correct and the message sent was correct.", serialPort.PortName);
                return false;
            }
            return true;
        }
    


        public bool SendRequest(byte[] writeArray, ref byte[] readArray, ref string errorMessage, int timeIntervalms = 10)
        {
            #region . Serial Send and Receive .
            int nbrWritten = 0;
            bool retVal = true;
            // Reset so the text handed back below reflects only this call.
            errMEssage = string.Empty;

            try
            {
                if (this.IsConnected)
                {
                    // Discards stale input and pending output so the bytes read next belong to
                    // this request's reply. On a closed port this throws, and the catch below
                    // reports it.
                    ClearBuffer();
                    if (Write(writeArray, ref nbrWritten, ref errorMessage))
                    {
                        // Gives the device timeIntervalms, 10 ms by default, before reading
                        // starts; each byte read can still wait up to ReadTimeout after this.
                        Thread.Sleep(timeIntervalms);
                        // This uses the fixed-length Read, so readArray must already be allocated
                        // with the expected reply length.
                        if (!Read(ref readArray, ref errorMessage))
                        {
                            retVal = false;
                            errMEssage = "Serial Device Get Request Response Failed.";
                        }

                    }
                    else
                    {
                        retVal = false;
                        errMEssage = "Send Serial Device Request Failed.";
                    }
                }
                else
                {
                    retVal = false;
                    errMEssage = "Serial Device Port Not open.";
                }


                // This overwrites whatever Write or Read put in errorMessage. On success the
                // caller gets an empty string; on failure it gets the generic summary instead of
                // the port-specific text.
                errorMessage = errMEssage;
            }
            catch (Exception ex)
            {
                retVal = false;
                IsError = true;
                // Exceptions not caught by the helpers land here, for example from ClearBuffer on
                // a closed or disposed port.
                errorMessage = errMEssage = ex.Message;
            }

            #endregion

            return retVal;
        }

  
        /// <summary>
        /// Same sequence as SendRequest, except the reply is read with ReadArray, which accepts a
        /// partial reply instead of filling the whole buffer.
        /// </summary>
        public bool SendRequestForRecord(byte[] writeArray, ref byte[] readArray, ref string errorMessage, int timeIntervalms = 10)
        {
            #region . Serial Send and Receive .
            int nbrWritten = 0;
            bool retVal = true;
            errMEssage = string.Empty;

            try
            {
                if (this.IsConnected)
                {
                    ClearBuffer();
                    if (Write(writeArray, ref nbrWritten, ref errorMessage))
                    {
                        Thread.Sleep(timeIntervalms);
                        if (!ReadArray(ref readArray, ref errorMessage))
                        {
                            retVal = false;
                            errMEssage = "Serial Device Get Request Response Failed.";
                        }

                    }
                    else
                    {
                        retVal = false;
                        errMEssage = "Send Serial Device Request Failed.";
                    }
                }
                else
                {
                    retVal = false;
                    errMEssage = "Serial Device Port Not open.";
                }


                errorMessage = errMEssage;
            }
            catch (Exception ex)
            {
                retVal = false;
                IsError = true;
                errorMessage = errMEssage = ex.Message;
            }

            #endregion

            return retVal;
        }

        /// <summary>
        /// If the port is already closed, ClosePort returns false and sets IsError and errMEssage;
        /// IsConnected is cleared in either case.
        /// </summary>
        public void Uninitialized()
        {
            ClosePort(ref errMEssage);
            IsConnected = false;
        }
        #endregion

        #region . Serial Port Region .

        /// <summary>
        /// The result is always true; exceptions from the discard calls reach the caller.
        /// </summary>
        public bool ClearBuffer()
        {
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();

            return true;
        }

        public static string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Closes the current port and replaces it with a new, unopened instance. When the name is
        /// found, that instance is set to fixed framing: no parity, 8 data bits, no handshake,
        /// 250 ms read timeout. The name must match exactly.
        /// </summary>
        public bool FindPort(string PortName, ref string ErMsg, 
                            UInt32 BaudRate, StopBits NumberOfBits = StopBits.Two)
        {
            string[] ports = SerialPort.GetPortNames();
            Array.Sort(ports);
            bool isFound = false;
            if (serialPort.IsOpen)
                serialPort.Close();
            serialPort = new SerialPort();
            try
            {
                foreach (string port in ports)
                {
                    if (port == PortName)
                    {
                        if (serialPort.IsOpen)
                            serialPort.Close();

                        // Convert.ToInt32 throws for a value above int.MaxValue, and the port
                        // rejects a rate of 0. Either way isFound stays false, so the not-found
                        // text below replaces the catch message.
                        serialPort.BaudRate = Convert.ToInt32(BaudRate);
                        serialPort.StopBits = NumberOfBits;
                        serialPort.Parity = Parity.None;
                        serialPort.DataBits = 8;
                        serialPort.Handshake = Handshake.None;
                        serialPort.PortName = port;
                        serialPort.ReadTimeout = 250;
                        // The port is configured but not opened, and IsConnected is left as it
                        // was.
                        serialPort.WriteTimeout = 1000;
                        isFound = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ErMsg = string.Format("Problem Finding Serial Port Device.\t" +
                                        "\r Error Code: {0}", ex.Message);
            }

            if (!isFound)
                ErMsg = string.Format("Port {0} was not found." +
                                        "\t\rPlease Select a different COM.", PortName);

            return isFound;
        }

        public bool IsOpen(ref string ErMsg)
        {
            if (serialPort == null)
            {
                IsError = true;
                ErMsg = "COM port not Found.";
                return false;
            }
            else
                return serialPort.IsOpen;
        }

        private bool OpenPort(string portName, ref string ErMsg,
                                int BaudRate = 115200, Parity parity = Parity.Even,
                                int databits = 8, StopBits NumberOfBits = StopBits.One,
                                bool enableAsync = true,
                                int writeTimeout = 1000, int readTimeout = 1000)
        {
            try
            {
                // If the port is already open, the new settings are not applied and the call still
                // succeeds, leaving an informational note in ErMsg.
                if (!serialPort.IsOpen)
                {
                    serialPort.PortName = portName;
                    serialPort.ReadTimeout = readTimeout;
                    serialPort.WriteTimeout = writeTimeout;
                    serialPort.BaudRate = BaudRate;
                    serialPort.StopBits = NumberOfBits;
                    serialPort.Parity = parity;
                    serialPort.DataBits = databits;
                    // Open throws for an unknown name, a port already in use or an invalid
                    // setting; the catch reports the exception text.
                    serialPort.Open();
                    if (serialPort.IsOpen)
                    {
                        IsError = false;
                        return true;
                    }
                }
                else
                {
                    IsError = false;
                    ErMsg = portName + " already opened";
                    return true;
                }
            }
            catch (Exception ex)
            {
                IsError = true;
                ErMsg = string.Format("Communication port {0} Threw an exception with the error: {1}",
                                                                serialPort.PortName, ex.Message);
                return false;
            }

            // Reached only when Open returned without throwing but the port still reports closed.
            IsError = true;
            ErMsg = string.Format("Problem Opening the port. Check that {0} is the correct Port.",
                    serialPort.PortName);
            return false;
        }

        private bool ClosePort(ref string ErMsg)
        {
            try
            {
                // A port that is already closed skips this block and falls through to the failure
                // result below.
                if (serialPort.IsOpen)
                {
                    serialPort.Close();

                    if (!serialPort.IsOpen)
                    {
                        IsError = false;
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                IsError = true;
                ErMsg = string.Format("Communication port {0} Threw an exception with the error: {1}",
                                                                serialPort.PortName, ex.Message);
                return false;
            }

            IsError = true;
            ErMsg = string.Format("Problem Closing the port. Check that {0} is the correct Port.",
                    serialPort.PortName);
            return false;
        }
        #endregion
        private void OnTimedEvent(Object Source, ElapsedEventArgs e)
        {
        }

        #endregion

        #region . Private Methods .

        /// <summary>
        /// Dispose the communication port
        /// </summary>
        public void DisposeCOM()
        {
            try
            {
                if (serialPort.IsOpen)
                    serialPort.Close();
                // After disposal this instance cannot be reused; further use needs Initialized or
                // FindPort, which assign a new SerialPort.
                serialPort.Dispose();
            }
            catch (Exception ex)
            {
                this.IsError = true;
                this.errMEssage = ex.Message;
            }
        }

        private string GetBytesString(byte[] bytesValue)
        {
            string returnString = string.Empty;

            if (bytesValue.Length > 0)
            {
                foreach (byte b in bytesValue)
                {
                    // Each byte becomes two uppercase hex digits plus a space, so {0x0A, 0xFF}
                    // gives "0A FF ". An empty array gives an empty string.
                    returnString += b.ToString("X").PadLeft(2, '0') + " ";
                }
            }

            return returnString;
        }
        #endregion
    }
}
