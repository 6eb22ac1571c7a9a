using CytaLio.Registers;
using System;

namespace CytaLio.Registers
{
    /// <summary>
    /// Class that contains information of the direct payload data type.
    /// </summary>
    public class Direct : DataFormat
    {
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public Direct()
            :
            this(mode.DIRECT, 1)
        {
        
        }

        /// <summary>
        /// Constructor that takes in DataFormat mode and resolutin scale factor.
        /// </summary>
        /// <param name="m"></param>
        /// <param name="resolution"></param>
        public Direct(mode m, short resolution)
        {
            // The mode is taken as passed, so a Direct can carry a non-DIRECT mode. Convert then
            // treats it as linear.
            Mode = m;
            // Raw values are divided by this on decode and multiplied by it on encode, so 1 means
            // unscaled.
            Multiplier = resolution;
            Units = "";
        }

        /// <summary>
        /// Resolution multipler.
        /// </summary>
        public short Multiplier { get; set; }

        /// <summary>
        /// Units based on the data payload.
        /// </summary>
        public String Units { get; set; }
    }

    /// <summary>
    /// Class that holds the linear data type.
    /// </summary>
    public class Linear : DataFormat
    {
        public Linear()
        {
        
        }

        /// <summary>
        /// Constructor that sets the mode.
        /// </summary>
        /// <param name="m"></param>
        public Linear(mode m)
        {
            Mode = m;
        }
    }

    /// <summary>
    /// Class that holds Linear Vout mode data type. VOUT formats uses 8 lst significant bits to
    /// defined the exponent. 
    /// </summary>
    public class LinearVout : Linear
    {
        public LinearVout()
        {
            // Only this constructor sets the default exponent. LinearVout(mode) leaves it at 0 and
            // does not set it.
            Exponent = -9;
        }
        
        /// <summary>
        /// Constructor that sets the format mode.
        /// </summary>
        /// <param name="m"></param>
        public LinearVout(mode m)
        {
            // Exponent stays 0 here until it is assigned.
            Mode = m;
        }

        /// <summary>
        /// Property that contains exponent defined by vout mode command.
        /// </summary>
        public sbyte Exponent { get; set; }
    }
}
