using CytaLio.Registers;
using System;
using System.Text;

namespace CytaLio.Registers
{
    /// <summary>
    /// Class that holds function that convert double to bytes and bytes 
    /// to double. 
    /// </summary>
    public static class DataFormatConversion
    {
        /// <summary>
        /// Decodes a 16-bit register. Any format that is not DIRECT returns 0.
        /// </summary>
        public static double Convert(Byte[] bytes, DataFormat dataFormat)
        {
            double x = 0;

            if (dataFormat.Mode == DataFormat.mode.DIRECT)
            {
                // The cast to Direct assumes every DIRECT-mode format is a Direct instance.
                // Otherwise Multiplier is read through null.
                x = DirectConversion.GetRealWith2SComplement(bytes, (dataFormat as CytaLio.Registers.Direct).Multiplier);
            }

            return x;

        }

        /// <summary>
        /// A dataSize of 2 means two registers (32 bits); any other value decodes a single 16-bit
        /// register.
        /// </summary>
        public static double Convert(Byte[] bytes, DataFormat dataFormat, int dataSize)
        {
            double x = 0;

            if (dataFormat.Mode == DataFormat.mode.DIRECT)
            {
                if(dataSize == 2)
                    x = DirectConversion.GetReal32BitWith2SComplement(bytes, (dataFormat as CytaLio.Registers.Direct).Multiplier);
                else
                    x = DirectConversion.GetRealWith2SComplement(bytes, (dataFormat as CytaLio.Registers.Direct).Multiplier);
            }

            return x;

        }


        public static Byte[] Convert(double x, DataFormat dataFormat)
        {
            if (dataFormat.Mode == DataFormat.mode.DIRECT)
            {
                return DirectConversion.GetBytes2S(x, (dataFormat as CytaLio.Registers.Direct).Multiplier); 
            }
            else 
                return LinearConversion.GetBytes(x);
        }

        /// <summary>
        /// A dataSize of 2 selects 32-bit big-endian output. Any other format than DIRECT is
        /// encoded as linear with its own exponent and dataSize is ignored.
        /// </summary>
        public static Byte[] Convert(double x, DataFormat dataFormat, int dataSize = 1)
        {
            if (dataFormat.Mode == DataFormat.mode.DIRECT)
            {
                if (dataSize == 2)
                {
                    return DirectConversion.GetBytes32BitWith2SComplement(x, (dataFormat as CytaLio.Registers.Direct).Multiplier);
                }
                else
                {
                    return DirectConversion.GetBytes2S(x, (dataFormat as CytaLio.Registers.Direct).Multiplier);
                }
            }
            else
                return LinearConversion.GetBytes(x);
        }

        /// <summary>
        /// The exponent comes from the format's register, e.g. LinearVout.Exponent.
        /// </summary>
        public static double Convert(Byte[] bytes, sbyte exponent)
        {
            return LinearConversion.GetReal(bytes, exponent);
        }

        public static Byte[] Convert(double x, Byte exponent)
        {
            return LinearConversion.GetBytes(x, exponent);
        }

        /// <summary>
        /// Class that holds function for linear conversion.
        /// </summary>
        public static class LinearConversion // conversion class based on according application notes
        {
            /// <summary>
            /// Function that is used to decode difference of two values in regs.
            /// </summary>
            /// <param name="y_bytes"></param>
            /// <returns></returns>
            public static double GetReal(Byte[] y_bytes)
            {
                if (y_bytes == null)
                {
                    return 0;
                }

                // Mantissa is the lower 11 bits of N1 and N0.

                ushort temp1 = y_bytes[1]; // N1
                temp1 <<= 8;
                ushort temp2 = y_bytes[0]; // N0

                ushort temp = (ushort)(temp1 | temp2);
                // Keeps only the 11-bit mantissa; the upper 5 bits of the word belong to the
                // exponent.
                temp &= 2047; // 2^11 = 2048 -> 2048 - 1 = 2047 to extract 11 bits

                // sign extention

                if (!(temp < (2048 / 2)))
                {
                    // Values 1024..2047 are negative in 11-bit two's complement, so the top 5 bits
                    // are set (64512 = 0xFC00). Example: 0x7FF becomes 0xFFFF, which is -1.
                    temp |= 64512;
                }

                short x = (short)temp;

                // upper 5 bits of N1 hold the exponent

                byte exp = y_bytes[1];

                // After shifting N1 right by 3, only the 5 exponent bits remain, in the range
                // 0..31.
                exp >>= 3;  // right shift by 3 to extract exponent
                             

                // sign extention

                if (!(exp < 16))
                {
                    // Exponents 16..31 are negative in 5-bit two's complement, so the top 3 bits
                    // are set (224 = 0xE0). Example: 0x1F becomes 0xFF, which is -1.
                    exp |= 224;
                }

                sbyte exponent = (sbyte)exp;

                double P = x * Math.Pow(2, exponent);

                return P;
            }

            /// <summary>
            /// Encodes double into 5bit exponent and 11 bit mantissa.
            /// </summary>
            /// <param name="x"></param>
            /// <returns></returns>
            public static Byte[] GetBytes(double x)
            {
                // Picks a starting exponent that puts the mantissa's size near 1023, for negative
                // x too. The logarithm of zero is not finite, so the cast result is not meaningful
                // for that input.
                short exp = (short)Math.Round(Math.Log(Math.Abs(x) / 1023) / Math.Log(2));
                short m = (short)Math.Round(x * Math.Pow(2, -exp));
                
                // Raises the exponent until the mantissa fits in 11 signed bits. Example: x = 3000
                // starts at exp 2 with m = 750, so the loop does not run.
                while (m > 1023 || m < -1023)
                {
                    exp++;
                    m = (short)Math.Round(x * Math.Pow(2, -exp));
                } 

                // Masking drops the sign-extension bits so they cannot overwrite the exponent
                // field after the OR.
                m &= 2047;  // all 1s for 11 bit mantissa
                // A negative exponent keeps only its low 5 bits once shifted into the top of the
                // 16-bit word.
                exp <<= 11;
                short number = (short)(exp | m);
                
                // The result is little-endian (N0, N1), which is the order GetReal(Byte[]) reads
                // back.
                Byte[] bytes = { (Byte)(255 & number), (Byte)(number >>= 8) };

                return bytes;
            }
            
            /// <summary>
            /// Function that converts data received behind command pointer 
            /// when defined format is LINEAR 
            /// </summary>
            /// <param name="bytes"></param>
            /// <param name="exponent">stored in particular reg defined by format</param>
            /// <returns></returns>
            public static double GetReal(Byte[] bytes, sbyte exponent)
            {
                ushort temp1 = bytes[1];
                temp1 <<= 8;
                ushort temp2 = bytes[0];
                
                // The 16-bit word is read as a signed mantissa, low byte first. Example: bytes
                // {0x00, 0x02} with exponent -9 give 512 * 2^-9 = 1.0.
                short m = (short)(temp1 | temp2);

                double P = (double)(m * Math.Pow(2, exponent));

                return P;
            }

            /// <summary>
            /// Function that converts data received behind command pointer 
            /// when defined format is LINEAR 
            /// </summary>
            /// <param name="X"></param>
            /// <param name="exponent">stored in particular reg defined by format</param>
            /// <returns></returns>
            public static Byte[] GetBytes(double X, sbyte exponent)
            {
                // Only the low 16 bits of the rounded value are written, so values outside the
                // range of a short wrap around.
                int number = (int)Math.Round(X * Math.Pow(2, -exponent));

                Byte[] bytes = { (Byte)(255 & number), (Byte)(number >>= 8) };

                return bytes;
            }

            /// <summary>
            /// Function that converts data received behind command pointer 
            /// when defined format is LINEAR 
            /// </summary>
            /// <param name="X"></param>
            /// <param name="exponent">actual 5bit exponent used to convert data</param>
            /// <returns></returns>
            public static Byte[] GetBytes(double X, Byte exponent)
            {
                // Only the 5-bit exponent field of the byte is used.
                exponent &= 0x1F;  // 5 bit exponent

                // encode 5 bit exponent to 8 bit, 5 significant;

                if (!(exponent < 16))
                {
                    // Sign-extends the 5-bit exponent to 8 bits. Example: 0x17 becomes 0xF7, which
                    // is -9.
                    exponent |= 0xF0;
                }

                sbyte exp = (sbyte)exponent;

                return GetBytes(X, exp);
            }
        }

        public static class DirectConversion
        {
            public static double GetReal(Byte[] Y_bytes, short multiplier)
            {
                // Direct values are big-endian: byte 0 is the high byte. This is the opposite
                // order from the linear format.
                ushort temp1 = Y_bytes[0];
                temp1 <<= 8;
                ushort temp2 = (ushort)(Byte.MaxValue & Y_bytes[1]);

                ushort temp = (ushort)(temp1 | temp2);

                // Result = raw / multiplier. Example: raw 1234 with multiplier 100 gives 12.34. A
                // multiplier of 0 gives infinity or NaN rather than an exception.
                double result = temp / (double)multiplier;

                return result;
            }

            public static double GetRealWith2SComplement(Byte[] Y_bytes, short multiplier)
            {
                ushort temp1 = Y_bytes[0];
                temp1 <<= 8;
                ushort temp2 = (ushort)(Byte.MaxValue & Y_bytes[1]);

                ushort temp = (ushort)(temp1 | temp2);
                // Reinterprets the word as signed, so 0xFFFF reads as -1 instead of 65535.
                short sTemp = (short)temp;

                double result = sTemp / (double)multiplier;

                return result;
            }

            /// <summary>
            /// Overload function to support formats where the response data is 32bit
            /// </summary>
            /// <param name="Y_bytes"></param>
            /// <param name="multiplier"></param>
            /// <returns></returns>
            public static double GetReal32Bit(Byte[] Y_bytes, short multiplier)
            {
                Int32 temp1 = Y_bytes[0];
                Int32 temp2 = Y_bytes[1];
                Int32 temp3 = Y_bytes[2];
                Int32 temp4 = Y_bytes[3];

                temp1 <<= 24;
                temp2 <<= 16;
                temp3 <<= 8;

                Int32 tt4 = Byte.MaxValue & temp4;

                // Bytes are combined big-endian and read unsigned, so a high byte of 0x80 or above
                // gives a large positive value.
                Int32 temp = temp1 | temp2 | temp3 | tt4;

                double result = (UInt32)temp / (double)multiplier;

                return result;
            }
            
            /// <summary>
            /// Overload function to support formats where the response data is 32bit
            /// </summary>
            /// <param name="Y_bytes"></param>
            /// <param name="multiplier"></param>
            /// <returns></returns>
            public static double GetReal32BitWith2SComplement(Byte[] Y_bytes, short multiplier)
            {
                UInt32 temp1 = Y_bytes[0];
                UInt32 temp2 = Y_bytes[1];
                UInt32 temp3 = Y_bytes[2];
                UInt32 temp4 = Y_bytes[3];

                temp1 <<= 24;
                temp2 <<= 16;
                temp3 <<= 8;

                UInt32 tt4 = Byte.MaxValue & temp4;

                UInt32 temp = temp1 | temp2 | temp3 | tt4;
                // Reinterprets all 32 bits as signed, so 0xFFFFFFFE reads as -2.
                Int32 sTemp = (Int32)temp;

                double result = sTemp / (double)multiplier;

                return result;
            }

            public static Byte[] GetBytes(double x, short multiplier)
            {
                Byte[] bytes = new Byte[2];
                
                // Rounded to 6 decimals first, so that a value given at the register's resolution
                // is kept (40.05 * 100 is 4004.999... in binary); the cast then truncates toward
                // zero, not rounds. Example: 1.239 with multiplier 100 becomes 123.
                int num = (int)Math.Round(x * multiplier, 6);
                ushort nnum = (ushort)num;

                bytes[1] = (Byte)(Byte.MaxValue & nnum);
                nnum >>= 8;
                bytes[0] = (Byte)nnum;

                return bytes;
            }

            public static Byte[] GetBytes2S(double x, short multiplier)
            {
                Byte[] bytes = new Byte[2];

                int num = (int)Math.Round(x * multiplier, 6);

                // Only the low 16 bits of num are kept. A negative value comes out as its
                // two's-complement bytes, e.g. -1 gives {0xFF, 0xFF}.
                bytes[1] = (Byte)(Byte.MaxValue & num);
                num >>= 8;
                bytes[0] = (Byte)num;

                return bytes;
            }

            /// <summary>
            /// Overload function for support for 32bit data
            /// </summary>
            /// <param name="x"></param>
            /// <param name="multiplier"></param>
            /// <returns></returns>
            public static Byte[] GetBytes32Bit(double x, short multiplier)
            {
                Byte[] bytes = new Byte[4];

                UInt32 num = (UInt32)Math.Round(x * multiplier, 6);

                Byte temp1 = (Byte)(num >> 24);
                Byte temp2 = (Byte)(num >> 16);
                Byte temp3 = (Byte)(num >> 8);
                Byte temp4 = (Byte)num;

                bytes[0] = temp1;
                bytes[1] = temp2;
                bytes[2] = temp3;
                bytes[3] = temp4;

                return bytes;
            }

            /// <summary>
            /// Overload function for support for 32bit data
            /// </summary>
            /// <param name="x"></param>
            /// <param name="multiplier"></param>
            /// <returns></returns>
            public static Byte[] GetBytes32BitWith2SComplement(double x, short multiplier)
            {
                Byte[] bytes = new Byte[4];

                // Truncates toward zero before splitting into big-endian bytes, byte 0 being the
                // highest.
                Int32 num = (Int32)Math.Round(x * multiplier, 6);

                Byte temp1 = (Byte)(num >> 24);
                Byte temp2 = (Byte)(num >> 16);
                Byte temp3 = (Byte)(num >> 8);
                Byte temp4 = (Byte)num;

                bytes[0] = temp1;
                bytes[1] = temp2;
                bytes[2] = temp3;
                bytes[3] = temp4;

                return bytes;
            }

        }

    }
}
