using CytaLio;


namespace CytaLio
{



    /// <summary>
    /// Class to hold the values of the start and stop address for each range, merely used in Winmax 2 Modbus protocols.
    /// </summary>
    public class AddressRange
    {
        /// <summary>
        /// Start of address in 1 byte value, value ranges of this member is from 0x01 - 0xF7.
        /// </summary>
        /// <value>The size of the start address.</value>
        public byte StartAddress { get; set; }
        /// <summary>
        /// End of address in 1 byte value, value ranges of this member is from 0x01 - 0xF7.
        /// </summary>
        /// <value>The size of the end address.</value>
        public byte EndAddress { get; set; }

        
    }

}
