using System;
using System.IO.Ports;
using System.Linq;

namespace CytaLio
{
    /// <summary>
    /// Communication Handling for Serial Modbus
    /// </summary>
    public static class Communication
    {

        /// <summary>
        /// Only the stored value is kept here. Every method in this class drives the serial port,
        /// whatever interface is selected.
        /// </summary>
        public enum ComInterface
        {
            /// This assumes that the analog on the Device side is
            /// RS-485. Also, this assumes that a RS232-to-RS485
            /// converter is being used, enabling RS485 communication from host.
            RS485,

            /// Assumes that a device is reachable through the IP Address
            /// of the Ethernet Dongle that's conencted to the device's serial port.
            TCPIP
        }

        #region Global Variables
        public static ComInterface comInterface = ComInterface.RS485;
        /// <summary>
        /// Pause in milliseconds between writing a request and reading its reply in SendRequest. It
        /// gives the device time to start answering.
        /// </summary>
        public static int TimeRWIntervalms = 10;
        public static string ErrorMsg
        {
            get { return errorMsg; }
        }
        public static bool IsConnected { get; set; }
        /// <summary>
        /// Set on any failure. InitializedRS485 and each SendRequest clear it.
        /// </summary>
        public static bool isError = false;
        public static string tempErrorLog = "";

        /// <summary>
        /// grouping of port parameters. 
        /// </summary>
        static Comports portSettings;

        /// <summary>
        /// RS485 Handler
        /// </summary>
        static SerialPort serialPort = new SerialPort();

        /// <summary>
        /// flag for data received event
        /// </summary>
        static bool blnDataReady = false;

        /// <summary>
        /// flag for time out event
        /// </summary>
        static bool blnTimeOut = false;

        /// <summary>
        /// error log container
        /// </summary>
        private static string errorMsg;
        #endregion

        #region PublicMethods
        /// <summary>
        /// Applies the settings and opens the port. If the port is already open, the new settings
        /// are not applied: the port keeps its old ones and is reported as connected. Failures are
        /// recorded in errorMsg and isError and never thrown. With null settings, IsConnected is
        /// left as it was.
        /// </summary>
        public static void InitializedRS485(Comports comSettings)
        {
            isError = false;
            try
            {
                portSettings = comSettings;
                if (portSettings != null)
                {
                    if (serialPort == null) serialPort = new SerialPort();
                    // SerialPort will not accept a new PortName while it is open, so settings are
                    // written only to a closed port.
                    if (!serialPort.IsOpen)
                    {
                        serialPort.PortName = portSettings.PortName;
                        serialPort.ReadTimeout = portSettings.ReadTimeOut;
                        serialPort.WriteTimeout = portSettings.WriteTimeOut;
                        serialPort.BaudRate = portSettings.Baudrate;
                        serialPort.StopBits = portSettings.PortStopBits;
                        serialPort.Parity = portSettings.PortParity;
                        serialPort.DataBits = portSettings.DataBits;
                        serialPort.Open();
                        IsConnected = serialPort.IsOpen;
                    }
                    else
                    {
                        errorMsg = serialPort.PortName + " already opened";
                        IsConnected = true;
                    }
                }
                else
                {
                    errorMsg = "Port Settings equal to null.";
                    isError = true;
                }

            }
            catch (Exception ex)
            {
                // If Open or a property setter throws, the port can be left partly configured and
                // still closed.
                errorMsg = string.Format("Communication port {0} Threw an exception with the error: {1}", serialPort.PortName, ex.Message);
                isError = true;
            }

        }

        /// <summary>
        /// Closes the serial port
        /// </summary>
        public static void UnInitializedRS485()
        {
            // Closing an already closed port is not an error. It only records a message and marks
            // the port disconnected.
            if (serialPort.IsOpen)
            {
                try
                {
                    serialPort.Close();
                    IsConnected = serialPort.IsOpen;
                }
                catch (Exception ex)
                {
                    errorMsg = "Error closing " + serialPort.PortName + ": " + ex.Message;
                    isError = true;
                }
            }
            else
            {
                errorMsg = serialPort.PortName + " Already closed.";
                IsConnected = false;
            }

        }

        /// <summary>
        /// Closes the port if it is open, then releases it. Errors are recorded, not thrown.
        /// </summary>
        public static void DisposedRS485()
        {
            try
            {
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                IsConnected = serialPort.IsOpen;
                serialPort.Dispose();
            }
            catch (Exception ex)
            {
                errorMsg = string.Format("Communication port {0} Threw an exception with the error: {1}", serialPort.PortName, ex.Message);
                isError = true;
            }
        }

        /// <summary>
        /// Selects the communication interface.
        /// </summary>
        /// <param name="comInterface">specifies the type of communications to use in connecting to the device</param>
        public static void SetDevice(ComInterface comInterface)
        {
            Communication.comInterface = comInterface;
        }
        #endregion

        #region PrivateMethods

        /// <summary>
        ///  method sending a stream of data to the communication port
        /// </summary>
        private static bool Write(byte[] WriteArray, ref int nbrWritten, ref string ErMsg)
        {

            // Reported as the full request length before the write is tried, so the count is set
            // even when the write fails.
            nbrWritten = WriteArray.Count();
            blnDataReady = false;

            try
            {
                serialPort.Write(WriteArray, 0, WriteArray.Count());

            }
            catch (Exception)
            {
                ErMsg = string.Format("Communication Port {0} was either not opened or instance not created.", serialPort.PortName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the whole buffer one byte at a time. The caller must size it to the exact reply
        /// length. Each byte waits up to ReadTimeout, and a timeout makes the read fail.
        /// </summary>
        private static bool Read(ref byte[] response, ref string ErMsg)
        {

            try
            {
                for (int c = 0; c < response.Length; c++)
                {
                    response[c] = (byte)serialPort.ReadByte();
                }
            }
            catch (Exception)
            {
                ErMsg = string.Format("Communication Port {0} was either not opened or instance not created.", serialPort.PortName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires InitializedRS485 to have connected first, because this method never opens the
        /// port. At the end, errorMessage is overwritten with errorMsg, so after a success it still
        /// carries whatever message an earlier call stored. isError tells of this request only.
        /// </summary>
        public static void SendRequest(byte[] writeArray, ref byte[] readArray, ref string errorMessage)
        {
            int nbrWritten = 0;
            tempErrorLog = string.Empty;
            isError = false;
            try
            {
                // a call to Open the port can NEVER be done in here. This was done to make sure the communication
                // port can be customized by the user

                if (IsConnected)
                {
                    // Drops stale bytes so the read does not pick up the tail of an earlier reply.
                    serialPort.DiscardInBuffer();
                    serialPort.DiscardOutBuffer();
                    if (Write(writeArray, ref nbrWritten, ref errorMessage))
                    {
                        System.Threading.Thread.Sleep(TimeRWIntervalms);
                        if (!Read(ref readArray, ref errorMessage))
                        {
                            isError = true;
                            errorMsg = string.Format("Serial {0} Get Request Response Failed. " + errorMessage, serialPort.PortName);
                            tempErrorLog += "Error Log: " + errorMsg;
                        }
                    }
                    else
                    {
                        isError = true;
                        errorMsg = string.Format("{0} Send Request Failed. " + errorMessage, serialPort.PortName);
                        tempErrorLog += "Error Log: " + errorMsg;
                    }
                }
                else
                {
                    isError = true;
                    errorMsg = string.Format("Serial {0} Port Not open.", serialPort.PortName);
                    tempErrorLog += Environment.NewLine + "Error Log: " + errorMsg;
                }

                //this way warnings will come along during sendrequest
                errorMessage = errorMsg;

            }
            catch (Exception ex)
            {
                tempErrorLog += Environment.NewLine + "Error Log: " + ex.Message;
                isError = true;
                throw ex;
            }
            finally
            {
                Console.WriteLine();
            }
        }
        #endregion
    }
}
