namespace CytaLio
{
    /// <summary>
    /// Pertains the Status Bit formats.
    /// </summary>
    public class Bitmapped
    {

        /// <summary>
        /// Status Bit Format Category list consist of: Statuses, Faults, Warning, Reserved
        /// </summary>
        public enum Format
        {
            /// <summary>
            /// Status Format.
            /// </summary>
            Status,
            /// <summary>
            /// Fault Format.
            /// </summary>
            Fault,
            /// <summary>
            /// Warning Format.
            /// </summary>
            Warning,
            /// <summary>
            /// Reserved or empty bit.
            /// </summary>
            Reserved
        }

        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; set; }
        /// <summary>
        /// Gets or sets the name of the bit.
        /// </summary>
        /// <value>The name of the bit.</value>
        public string BitName { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CytaLio.Bitmapped"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled { get; set; } = true;
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CytaLio.Bitmapped"/> state.
        /// </summary>
        /// <value><c>true</c> if state; otherwise, <c>false</c>.</value>
        public bool State { get; set; }
        /// <summary>
        /// Gets or sets the bit format.
        /// </summary>
        /// <value>The bit format.</value>
        public Format StatusFormat { get; set; }


    }

}
