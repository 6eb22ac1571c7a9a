namespace CytaLio
{
    /// <summary>
    /// SDS (Supported setting structure)
    /// Configurable Item
    /// </summary>
    public class ConfigSDSReference
    {
        /// <summary>
        /// Register address
        /// </summary>
        public byte Register { get; set; }
        /// <summary>
        /// Is register availableto readback
        /// </summary>
        public bool IsReadSupport { get; set; }
        /// <summary>
        /// Is register available to read and write
        /// </summary>
        public bool IsWriteSupport { get; set; }

        /// <summary>
        /// Get the Transaction access for each register
        /// </summary>
        public Command.Transactions GetRegisterTransaction()
        {
            // Readable and writable gives RWType, and write-only gives Write. Every other case
            // gives Read, including a register that supports neither.
            if (IsReadSupport && IsWriteSupport)
            {
                return Command.Transactions.RWType;
            }
            else if (!IsReadSupport && IsWriteSupport)
            {
                return Command.Transactions.Write;
            }
            else
                return Command.Transactions.Read;
        }
    }
}
