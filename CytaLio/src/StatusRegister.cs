/*
 * Holds a 16-bit status word as a list of named Bitmapped flags and converts between that list and
 * a register's two bytes. UpdateCommandRegister spreads two bytes onto the flags, and
 * GetBitmapValue packs the flags back into two bytes. In both directions, list index 0 is the
 * least significant bit of the second byte and index 15 the most significant bit of the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CytaLio.Registers;

namespace CytaLio
{
    public class StatusRegister : DataFormat
    {
        public List<Bitmapped> BitmapRegisters { get; set; }

        public StatusRegister() : this(mode.BITMAP)
        {
        
        }

        public StatusRegister(mode m)
        {
            this.Mode = m;
            // This only reserves capacity. At least 16 entries must be added before
            // UpdateCommandRegister runs, since it indexes positions 0 to 15.
            this.BitmapRegisters = new List<Bitmapped>(16);
        }

        private static string HexToBitConverter(byte hexValue)
        {
            // Example: 5 gives the binary text "101", which is parsed as the decimal number 101
            // and padded to "00000101".
            return String.Format("{0:D8}", Int32.Parse(Convert.ToString(hexValue, 2)));
        }

        private static byte[] GetBitStatus(byte[] value)
        {
            byte[] BitArray = new byte[16];
            // Needs at least two bytes. For {0x01, 0x02} the text is "0000000100000010"; it is
            // written into the array backwards, so indexes 1 and 8 hold 1.
            string strHex = HexToBitConverter(value[0]) + HexToBitConverter(value[1]);
            Console.WriteLine(strHex);
            int i = strHex.Length - 1;
            foreach (char c in strHex)
            {
                BitArray[i] = byte.Parse(c.ToString());
                i--;
            }
            return BitArray; 
        }

        public byte[] GetBitmapValue()
        {
            byte[] values = new byte[2];
            uint uiWordvalue = 0;
            ushort usWord = 0;
            if (this.BitmapRegisters != null)
            {
                if (this.BitmapRegisters.Count >= 16)
                {
                    var status = from bit in this.BitmapRegisters
                                 select bit.State;

                    bool[] BitArray2 = status.ToArray();

                    string[] s = new string[BitArray2.Length];
                    for (int j = 0; j < BitArray2.Length; j++)
                    {
                        s[j] = (Convert.ToInt16(BitArray2[j])).ToString();
                    }

                    // Reversing puts entry 0 at the right, making it the least significant bit.
                    // Entries beyond 16 add higher bits, but only the low 16 reach the two bytes.
                    Array.Reverse(s);
                    string result = string.Join("", s);
                    uiWordvalue = Convert.ToUInt32(result, 2);
                }

            }

            // Example: only entries 1 and 8 true gives 0x0102, so the result is {0x01, 0x02}. A
            // list with fewer than 16 entries gives {0, 0}.
            usWord = (ushort)uiWordvalue;

            values[1] = (byte)(0xff & uiWordvalue);
            usWord >>= 8;
            values[0] = (byte)usWord;
            
            return values;
        }

        public void UpdateCommandRegister(byte[] value)
        {
            //Turn 2 bytes of data to 16 bit
            //convert the command hex value to bit map arrangement
            if (value == null)
                value = new byte[2] { 0x00, 0x00 };

            byte[] bitRegisters = GetBitStatus(value);

            //Copy each bit register to the bitmap device bit register for soft controller display and operate
            if (this.BitmapRegisters != null)
            {
                int i = 0;
                foreach (byte bit in bitRegisters)
                {
                    if (this.BitmapRegisters != null)
                    {
                        Bitmapped b = this.BitmapRegisters[i];
                        Console.WriteLine("  Register status || "+b.BitName + " : " + bit);
                        this.BitmapRegisters[i].State = System.Convert.ToBoolean(bit);
                    }

                    i++;
                }
            }
        }

    }
}
