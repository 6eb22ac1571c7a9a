/*
 * Holds a register's data format as a mode value; the XmlInclude attributes let XmlSerializer
 * handle Direct and StatusRegister objects where a DataFormat is declared.
 */
using System;
using System.Xml.Serialization;

namespace CytaLio.Registers
{
    [XmlInclude(typeof(Direct))]
    [XmlInclude(typeof(StatusRegister))]
    public class DataFormat
    {
        public enum mode
        {
            NA = 0,
            DIRECT,
            BITMAP,
            ASCII
        };
        public const mode NA = mode.NA;
        public const mode DIRECT = mode.DIRECT;
        public const mode ASCII = mode.ASCII;
        public const mode BITMAP = mode.BITMAP;
        public mode Mode
        {
            get;
            set;
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive: "BITMAP" or "2" gives BITMAP, while "bitmap" throws
        /// ArgumentException.
        /// </summary>
        public static mode Parse(string text)
        {
            return (mode)Enum.Parse(typeof(mode), text);
        }
    }
}
