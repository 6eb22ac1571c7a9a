/*
 * Turns Modbus exception codes into text and keeps error state in static members shared by every
 * instance. Both constructors store the code in the static error field and run IdentifyError.
 * IdentifyError overwrites the static msg that Message and ToString return, so any instance
 * reports the most recent code handled. The three-argument constructor also appends a six-column
 * row (date, time, command code, command name, error code, text) to a static list that this class
 * only grows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CytaLio.ModbusProtocol
{
    public class ModbusException : Exception
    {
        // Normal Error code
        public const ErrorCode NoError = ErrorCode.NoError;
        // Modbus Error Code
        public const ErrorCode Illegal_Function = ErrorCode.Illegal_Function;
        public const ErrorCode Illegal_Data_Address = ErrorCode.Illegal_Data_Address;
        public const ErrorCode Illegal_Data_Value = ErrorCode.Illegal_Data_Value;
        public const ErrorCode Slave_Device_Failure = ErrorCode.Slave_Device_Failure;
        public const ErrorCode Acknowledge = ErrorCode.Acknowledge;
        public const ErrorCode Slave_Device_Busy = ErrorCode.Slave_Device_Busy;
        public const ErrorCode Memory_Parity_Error = ErrorCode.Memory_Parity_Error;
        public const ErrorCode Gateway_Path_Unavailable = ErrorCode.Gateway_Path_Unavailable;
        public const ErrorCode Gateway_Target_Device_Failed_To_Respond = ErrorCode.Gateway_Target_Device_Failed_To_Respond;
        
        /// <summary>
        /// Byte-backed, so a raw response byte casts straight to it; 0x08 and 0x09 have no member
        /// and fall to the unknown branch of IdentifyError.
        /// </summary>
        public enum ErrorCode : byte
        {
            NoError = 0x00,
            Illegal_Function = 0x01,
            Illegal_Data_Address = 0x02,
            Illegal_Data_Value = 0x03,
            Slave_Device_Failure = 0x04,
            Acknowledge = 0x05,
            Slave_Device_Busy = 0x06,
            Memory_Parity_Error = 0x07,
            Gateway_Path_Unavailable = 0x0A,
            Gateway_Target_Device_Failed_To_Respond = 0x0B
        }
        public static List<ListViewItem> ErrorLogListItem { get; set; }
        public ModbusException(byte err)
        {
            error = err;
            IdentifyError(error);
        }
        public ModbusException(byte err, byte commandCode, string cmdName)
        {
            error = err;
            DateTime now = DateTime.Now;
            string dd = now.ToShortDateString();
            string tt = now.ToLongTimeString();
            // GetError reads the code the constructor has just stored, and both hex columns pad to
            // two digits, so command 0x3 shows as 0x03.
            ListViewItem listItem = new ListViewItem(new string[] { dd, tt, "0x" + commandCode.ToString("X").PadLeft(2, '0'), cmdName, "0x" + GetError().ToString("X").PadLeft(2, '0'), IdentifyError(error) });
            // Created on the first logged error; the list is static, so rows from all instances
            // collect in one place.
            if (ErrorLogListItem == null)
            {
                ErrorLogListItem = new List<ListViewItem>();
            }
            ErrorLogListItem.Add(listItem);
        }
        // Return Error Code
        private static byte error;
        public static byte Error
        {
            get
            {
                return error;
            }
        }
        /// <summary>
        /// Within this class only SetError touches this, resetting it to zero when the code is
        /// zero.
        /// </summary>
        public static uint ErrorCount { get; set; }

        // Return Message
        static String msg = String.Empty;
        /// <summary>
        /// Prefixes the shared static text, so it reflects the last IdentifyError call anywhere
        /// rather than this instance's own code.
        /// </summary>
        public override String Message
        {
            get
            {
                return "Communication error: " + msg;
            }
        }
        public static byte GetError()
        {
            return error;
        }

        /// <summary>
        /// Storing 0 marks success and also clears ErrorCount; nonzero codes leave the count
        /// unchanged.
        /// </summary>
        public static void SetError(byte err)
        {
            error = err;
            if (error == 0)
            {
                ErrorCount = 0;
            }
        }
        /// <summary>
        /// Sets the shared msg as a side effect as well as returning it, so calling this alone
        /// changes what existing exceptions report.
        /// </summary>
        public static string IdentifyError(byte error)
        {            
            switch ((ErrorCode)error)
            {
                case ErrorCode.NoError:
                    msg = "Successful.";
                    break;
                case ErrorCode.Illegal_Function:
                    msg = "Illegal Function.";
                    break;
                case ErrorCode.Illegal_Data_Address:
                    msg = "Illegal Data Address.";
                    break;
                case ErrorCode.Illegal_Data_Value:
                    msg = "Illegal Data Value.";
                    break;
                case ErrorCode.Slave_Device_Failure:
                    msg = "Slave Device Failure.";
                    break;
                case ErrorCode.Acknowledge:
                    msg = "Acknowledge";
                    break;
                case ErrorCode.Slave_Device_Busy:
                    msg = "Slave Device Busy";
                    break;
                case ErrorCode.Memory_Parity_Error:
                    msg = "Memory Parity Error";
                    break;
                case ErrorCode.Gateway_Path_Unavailable:
                    msg = "Gateway Path Unavailable";
                    break;
                case ErrorCode.Gateway_Target_Device_Failed_To_Respond:
                    msg = "Gateway Target Device Failed To Respond";
                    break;
                default:
                    // byte.ToString prints decimal, so code 0x0C gives Unknown error, Error code =
                    // 12.
                    msg = "Unknown error, Error code = " + error.ToString();
                    break;
            }
            return msg;
        }
        /// <summary>
        /// Returns only the text, without the prefix that Message adds or the type name and stack
        /// trace of the default Exception output.
        /// </summary>
        public override string ToString()
        {
            return msg;
        }
    }
}
