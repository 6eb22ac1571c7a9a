/*
 * Describes how one item of device data may be used: its direction (Read or Write), its access
 * type (read-only, read-write or write-only), and the function code used for each operation.
 */
using System;
using static CytaLio.ModbusProtocol.ModBus2;

namespace CytaLio
{
    public class DataAccess
    {
        //Access
        public enum Access
        {
            Read=0,
            Write = 1
        }

        public enum Type
        {
            ReadOnly = 0,
            ReadWrite = 1,
            WriteOnly = 2
        }
        
        public Access DataDirection { get; set; }

        public Type DataType { get; set; }

        public FunctionCode WriteFunctionCode { get; set; }

        public FunctionCode ReadFunctionCode { get; set; }

        public DataAccess()
        {
        }
    }
}
