using System;
using CytaLio.ComInterface;

namespace CytaLio
{
    /// <summary>
    /// Front end over one ICommInterface chosen by ComType. Only TCPIP gets its own implementation;
    /// every other type, CAN and I2C included, gets DeviceSerial.
    /// </summary>
    public static class DataCom
    {
        public enum ComType
        {
            RS485,
            CAN,
            I2C,
            TCPIP
        }
        #region Global Variables
        private static ComType comType = ComType.RS485;
        public static bool isError = false;
        public static string tempErrorLog = "";
        public static int TimeRWIntervalms = 10;
        private static ICommInterface mainComInterface;
        #endregion
        #region Properties
        public static string ErrorMsg
        {
            get { return errorMsg; }
        }
        public static bool IsError
        {
            get { return isError; }
            set { isError = value; }
        }
        public static bool IsConnected { get; set; }
        /// <summary>
        /// Setting this creates a fresh interface object, which drops any settings given earlier
        /// through SetDevice.
        /// </summary>
        public static ComType DeviceComType
        {
            get { return comType; }
            set
            {
                comType = value;
                SelectComDevice(comType);
            }
        }

        #endregion
        private static string errorMsg;
        /// <summary>
        /// Does nothing until SetDevice has created an interface. Exceptions are stored in errorMsg
        /// instead of being thrown.
        /// </summary>
        public static void Initialized()
        {
            try
            {
                if (mainComInterface != null)
                {
                    mainComInterface.Initialized();
                    IsConnected = mainComInterface.IsConnected;
                    if (!IsConnected)
                        errorMsg = mainComInterface.ErrMEssage;
                }
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }
        }

        /// <summary>
        /// The interface must be created before settings can be assigned to it, so the order of
        /// these two calls matters.
        /// </summary>
        public static void SetDevice(ComType comInterface, object settings)
        {
            comType = comInterface;

            // First, Initialize COM Device (Basically just assigns the proper object)
            SelectComDevice(comInterface);

            // Now, pass the proper system settings object to the mainComInterface object's settings
            SetDeviceSettings(settings);

        }
        private static void SelectComDevice(ComType comInterface)
        {
            switch (comInterface)
            {
                case ComType.TCPIP:

                    mainComInterface = new DeviceTCPIP();
                    break;
                // RS485 falls through to the default serial implementation.
                case ComType.RS485:

                default:

                    mainComInterface = new DeviceSerial();
                    break;
            }
        }

        /// <summary>
        /// The interface cast relies on comType matching the object SelectComDevice created. If the
        /// settings object is of the wrong type, the `as` cast passes null settings.
        /// </summary>
        private static void SetDeviceSettings(object settings)
        {
            if (mainComInterface != null)
            {
                switch (comType)
                {
                    case ComType.TCPIP:
                        (mainComInterface as DeviceTCPIP).Settings = settings as TCPIPSettings;
                        break;
                    case ComType.RS485:
                    default:
                        (mainComInterface as DeviceSerial).PortSettings = settings as Comports;
                        TimeRWIntervalms = (settings as Comports)?.TimeRWIntervalms ?? TimeRWIntervalms;
                        break;
                }
            }
        }

        /// <summary>
        /// The caller's errorMessage is replaced with errorMsg at the end: empty after a success,
        /// the reason after a failure.
        /// </summary>
        public static void SendRequest(byte[] writeArray, ref byte[] readArray, ref string errorMessage, int timeIntervalms = 10)
        {
            tempErrorLog = string.Empty;
            try
            {
                // a call to Open the port can NEVER be done in here. This was done to make sure the communication
                // port can be customized by the user

                if (IsConnected)
                {
                    // The error flag and message are cleared at the start of every request.
                    isError = false;
                    errorMsg = string.Empty;
                    if (!mainComInterface.SendRequest(writeArray, ref readArray, ref errorMessage, timeIntervalms))
                    {
                        isError = true;
                        errorMsg = mainComInterface.ErrMEssage;
                    }
                }
                else
                {
                    isError = true;
                    errorMsg = "Communication Device Not Connected.";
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
        }

        /// <summary>
        /// Serial connections go through DeviceSerial's record-specific request. A failure sets
        /// isError and errorMsg, as SendRequest does.
        /// </summary>
        public static void SendRequestForRecord(byte[] writeArray, ref byte[] readArray, ref string errorMessage, int timeIntervalms = 10)
        {
            tempErrorLog = string.Empty;
            try
            {
                // a call to Open the port can NEVER be done in here. This was done to make sure the communication
                // port can be customized by the user
                
                if (IsConnected)
                {
                    isError = false;
                    errorMsg = string.Empty;
                    if(DeviceComType == ComType.RS485)
                    {
                        DeviceSerial serialPort = mainComInterface as DeviceSerial;
                        isError = !serialPort.SendRequestForRecord(writeArray, ref readArray, ref errorMessage,timeIntervalms);
                    }
                    else
                    isError = !mainComInterface.SendRequest(writeArray, ref readArray, ref errorMessage, timeIntervalms);
                    if (isError)
                        errorMsg = mainComInterface.ErrMEssage;
                }
                else
                {
                    isError = true;
                    errorMsg = "Communication Device Not Connected.";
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
        }

        /// <summary>
        /// Closes the interface, if one was ever selected; the link is not connected afterwards.
        /// </summary>
        public static void Close()
        {
            if (mainComInterface != null)
            {
                mainComInterface.Uninitialized();
            }
            IsConnected = false;
        }
    }
}
