using CytaLio;
using System;

namespace CytaLio
{
    /// <summary>
    /// Command sequence. Allow sending of multiple commands in one readcommand click.
    /// </summary>
    public class CommandSequence:Command
    {
        ///<summary>
        ///Select a read or write 
        /// </summary>
        public bool Select { get; set; }

        /// <summary>
        /// Transaction methods.
        /// </summary>
        public enum Access{ Read,Write }


        /// <summary>
        /// Gets or sets the sequence number.
        /// </summary>
        /// <value>The sequence number.</value>
        public int SequenceNumber{ get; set; }


        #region setteGetters
        /// <summary>
        /// Gets or sets the device address in hexadecimal format.
        /// </summary>
        /// <value>The device address.</value>
        public string DeviceAddress //about device
        {
            get
            {
                // The address always reads back as two uppercase hex digits; for example, 10 reads
                // back as "0A".
                return Address.ToString("X").PadLeft(2,'0');
            }
            set
            {
                string convertString = "00";

                if (value != null)
                {
                    if (value.Length > 2)
                        convertString = value.Substring(0, 2);
                    else convertString = value;
                }

                // Only the first two hex digits are parsed.
                if (Command.IsStringInHexFormat(convertString))
                {
                    try
                    {
                        Address = Byte.Parse(convertString, System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                    catch (Exception ex)
                    {
                        Address = 0xe0;
                        throw ex;
                    }
                }
                else Address = 0;
            }

        }

        /// <summary>
        /// Gets or sets the register of command
        /// </summary>
        /// <value>The code register.</value>
        public string CodeRegister //register of commands
        {
            set
            {
                // This goes through RegisterHex, so non-hex text sets the register to 0.
                RegisterHex = value;
            }
            get
            {

                return RegisterHex;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the command transaction method. Read or Write.
        /// </summary>
        /// <value>The command transaction.</value>
        public Access CommandTransaction { get; set; }//false is Read access

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CytaLio.CommandSequence"/> is write.
        /// </summary>
        /// <value><c>true</c> if is write; otherwise, <c>false</c>.</value>
        public bool IsWrite
        {
            set
            {
                // A true value maps to Write and false to Read; the setter and getter stay
                // consistent because both use CommandTransaction.
                CommandTransaction = value ? Access.Write : Access.Read;
            }
            get
            {
                return CommandTransaction == Access.Write;
            }
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>The name of the command.</value>
        public string CommandName { get { return Name; } }


        /// <summary>
        /// Gets the hexadecimal string of Data.
        /// </summary>
        /// <value>The hex.</value>
        public string Hex { get { return "0x" + ConvertByteListIntoCommandSeparatedString(Data,""); } }
    }
}
