/*
 * Lists Modbus requests to run in sequence. Each ModbusAttribute gives a slave address, register,
 * access kind, data bytes and a delay after the transaction.
 */
using System.Collections.Generic;

namespace CytaLio
{
    public class ModbusSequence
    {
        public List<ModbusAttribute> ModbusRegisterList { get; set; }
    } 
    public class ModbusAttribute
    {
        public bool Select { get; set; }
        public int SequenceNumber { get; set; }
        /// <summary>
        /// Modbus Devoce Address
        /// </summary>
        public byte Address { get; set; }
        /// <summary>
        /// Transaction for modbus request
        /// </summary>
        public CommandSequence.Access Transaction { get; set; }

        /// <summary>
        /// Starts as two zero bytes, so Data is never null until a Write item is given null.
        /// </summary>
        private byte[] data = new byte[2];
        /// <summary>
        /// Register Data
        /// </summary>
        public byte[] Data
        {
            get
            {
                return data;
            }
            set
            {
                // Transaction must be set before Data, because only a Write item keeps the
                // assigned bytes. Any other item gets zeroed bytes of the same length, or two on
                // null; {0x12, 0x34} becomes {0, 0}.
                if (Transaction == CommandSequence.Access.Write)
                {
                    data = value;
                }
                else
                {                    
                    if (value != null)
                        data = new byte[value.Length];
                    else
                        data = new byte[2];
                }
            }
        }
        /// <summary>
        /// modbus register
        /// </summary>
        public ushort Register { get; set; }
        /// <summary>
        /// Sequence delay after the Transaction
        /// </summary>
        public int Delay { get; set; }
    }
}
