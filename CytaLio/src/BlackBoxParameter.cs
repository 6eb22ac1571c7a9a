/*
 * Holds one black-box parameter: its offset, Lenght, raw 16-bit words and a text value.
 * ExtractCommandReferenceFromDeviceCommandList first binds a Command, looked up from the device by
 * ReferenceRegister or built as a placeholder when that is 0xFFFF. ConvertData then copies RawData
 * into the command's bytes, while ConvertDataDirectModbus goes the other way and rebuilds RawData
 * from bytes the command already holds. Both derive ActualData the same way: when Lenght is 2, a
 * single word is read according to the command's DataFormatMode; for any other Lenght, two words
 * are combined into one 32-bit number. The Lenght-2 path does nothing until a command reference
 * has been bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CytaLio;


namespace CytaLio
{
    /// <summary>
    /// Class for BlackBoxParamater Properties
    /// </summary>
    public class BlackBoxParameter
    {
        /// <summary>
        /// The base command reference.
        /// </summary>
        private Command baseCommandReference = null;



        /// <summary>
        /// Constructor for XMLSerializer Constructor.
        /// </summary>
        public BlackBoxParameter()
        {
        }


        /// <summary>
        /// Constructor for initializing a black box parameter for Command List.
        /// Should be called prior to list predefined command list of black box parameter.
        /// </summary>
        /// <param name="offset">Offset.</param>
        /// <param name="lenght">Length.</param>
        /// <param name="description">Description.</param>
        /// <param name="rawData">Raw data.</param>
        /// <param name="actualData">Actual data.</param>
        /// <param name="referenceRegister">Reference register.</param>
        public BlackBoxParameter(int offset = 0, int lenght = 2, string description = "Enter Description Here", ushort rawData = 0, string actualData = "", ushort referenceRegister = 0
            )
        {
            Offset = offset;
            Lenght = lenght;
            Description = description;
            // The single raw word is wrapped in a one-element array, so a parameter whose Lenght
            // is not 2 needs RawData replaced with two words before ConvertData reads RawData[1].
            RawData = new ushort[] { rawData };
            ActualData = actualData;
            ReferenceRegister = referenceRegister;
        }


        /// <summary>
        /// Offset of this instance of Black Box Parameter.
        /// </summary>
        public int Offset { get; set; }
        /// <summary>
        /// Gets the offset hex string.
        /// </summary>
        /// <value>The offset hex string.</value>
        public string OffsetHexString { get { return Offset.ToString("X").PadLeft(4, '0'); } }

        /// <summary>
        /// Length of this instant of Black Box Parameter.
        /// </summary>
        public int Lenght { get; set; }

        /// <summary>
        /// Description of this instance of Black Box Parameter.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Raw Data of this instance of the Black Box Parameter.
        /// </summary>
        public ushort[] RawData { get; set; }
        /// <summary>
        /// Gets the raw data hex string with full 4 digits padded.
        /// </summary>
        /// <value>The raw data hex string.</value>
        public string RawDataHexString
        {
            get
            {
                // A null RawData shows as "0000", and an empty array shows as "".
                string retString = "0000";
                if (RawData != null)
                {
                    retString = "";
                    for (int i = 0; i < RawData.Length; i++)
                    {
                        // Each word is padded to four hex digits and appended with no separator,
                        // so {0x1A, 0xBEEF} gives "001ABEEF".
                        retString += RawData[i].ToString("X").PadLeft(4, '0');
                    }
                }
                return retString;

            }
        }

        /// <summary>
        /// Actual Data of this instance of Black Box Parameter.
        /// </summary>
        public string ActualData { get; set; }
        ///<summary>
        /// Reference register value
        /// </summary>
        public ushort ReferenceRegister { get; set; }
        
        /// <summary>
        /// Gets or sets the command reference.
        /// </summary>
        /// <value>The command reference.</value>
        public Command CommandReference
        {
            // Writes the same field that the extraction method and both conversions use, so
            // assigning here replaces the lookup.
            set
            {
                baseCommandReference = value;
            }

            get
            {
                return baseCommandReference;
            }
        }

        /// <summary>
        /// Extracts the command reference from device command list.
        /// </summary>
        /// <param name="device">Device.</param>
        public void ExtractCommandReferenceFromDeviceCommandList(CytaLio.Device device)
        {
            //Extract the Reference Command from the current Family Command

            try
            {
                // A null device or a null command list leaves the current reference as it was,
                // possibly null.
                if (device != null)
                {
                    if (device.Commands != null)
                    {
                        // 0xFFFF marks a parameter with no register in the device's command list.
                        if (ReferenceRegister != 0xffff)
                        {
                            Command cmd = device.GetCommand(ReferenceRegister);
                            // Stores the result of CreateObjectDeepCopy rather than the device's
                            // own Command instance, so the conversions below write Data into that
                            // result.
                            baseCommandReference = XDb.XMLSerializer.CreateObjectDeepCopy(cmd);
                        }
                        else
                        {
                            // The placeholder uses NA mode, so conversion shows the plain number,
                            // with DataSize set to Lenght*2 and the Description as its name.
                            baseCommandReference = new Command()
                            {
                                DataFormatMode = Registers.DataFormat.mode.NA,
                                DataSize = (byte)(Lenght*2),
                                Name = Description

                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure from GetCommand or the copy reaches the caller.
                throw ex;
            }

        }

        /// <summary>
        /// Converts the data.
        /// </summary>
        public void ConvertData()
        {
            try
            {
                if (Lenght == 2)
                {
                    // Without a bound command, the Lenght-2 path leaves ActualData unchanged.
                    if (baseCommandReference != null)
                    {
                        ushort reValue = RawData[0];
                        System.Console.WriteLine("Status Registers Raw Data value = " + reValue);
                        // The word is split big-endian: 0x1234 gives high byte 0x12 and low byte
                        // 0x34, stored as Data {0x12, 0x34}.
                        byte lowByte = (byte)(reValue & 255);

                        byte highByte = (byte)(reValue >> 8);

                        baseCommandReference.Data = new byte[] { highByte, lowByte };
                        if (baseCommandReference.DataFormatMode == Registers.DataFormat.mode.BITMAP)
                        {
                            StatusRegister sr = baseCommandReference.DataFormat as StatusRegister;
                            if (sr != null)
                            {
                                System.Collections.Generic.List<string> faultsThatContainsValues = new System.Collections.Generic.List<string>();
                                // StatusRegister.UpdateCommandRegister is given the two bytes, and
                                // afterwards every Bitmapped whose State is true contributes its
                                // BitName.
                                sr.UpdateCommandRegister( baseCommandReference.Data);

                                foreach (Bitmapped b in sr.BitmapRegisters)
                                {
                                    if (b.State)
                                        faultsThatContainsValues.Add(b.BitName);
                                }
                                if (faultsThatContainsValues.Count > 0)
                                {
                                    // Names of set bits are joined one per line; when none are
                                    // set, ActualData becomes an empty string.
                                    ActualData = string.Join(System.Environment.NewLine, faultsThatContainsValues);
                                    Console.WriteLine("Status Registers has value");
                                }
                                else
                                {
                                    ActualData = "";
                                    Console.WriteLine("Status Registers has no value");

                                }
                            }

                        }
                        else if (baseCommandReference.DataFormatMode == Registers.DataFormat.mode.DIRECT ||
                            baseCommandReference.DataFormatMode == Registers.DataFormat.mode.ASCII)
                        {
                            // Uses Command.ActualData, which formats Data by mode: ASCII decodes
                            // the bytes, and DIRECT converts them and rounds to three decimals.
                            ActualData = baseCommandReference.ActualData;
                        }
                        else if (baseCommandReference.DataFormatMode == Registers.DataFormat.mode.NA)
                        {
                            // NA shows the word in decimal, so 0x1234 gives "4660".
                            ActualData = RawData[0].ToString();
                        }
                    }

                }
                else
                {
                    if (RawData != null)
                    { 
                // RawData must hold at least two words here: the first is the high word and the
                // second the low word.
                ushort value1 = RawData[0];
                ushort value2 = RawData[1];

                // Casting to decimal before multiplying keeps the sum exact; for example, value1 =
                // 1 and value2 = 2 give 65538, and the largest result is 4294967295.
                decimal convertTotal = (decimal)value1 * 65536 + value2;
                ActualData = convertTotal.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        
        /// <summary>
        /// Converts the data direct modbus.
        /// </summary>
        public void ConvertDataDirectModbus()
        {
            try
            {
                if (Lenght == 2)
                {
                    if (baseCommandReference != null)
                    {
                        // Command.Data must hold at least two bytes; {0x12, 0x34} gives 0x1234.
                        ushort reValue = (ushort)(baseCommandReference.Data[0] * 256 + baseCommandReference.Data[1]);
                        // RawData is replaced so that RawDataHexString reflects the bytes just
                        // read.
                        RawData = new ushort[] { reValue };
                        if (baseCommandReference.DataFormatMode == Registers.DataFormat.mode.BITMAP)
                        {
                            StatusRegister sr = baseCommandReference.DataFormat as StatusRegister;
                            if (sr != null)
                            {
                                System.Collections.Generic.List<string> faultsThatContainsValues = new System.Collections.Generic.List<string>();
                                // Same bitmap handling as in ConvertData, but the bytes come
                                // straight from the command rather than from RawData.
                                sr.UpdateCommandRegister(baseCommandReference.Data);

                                foreach (Bitmapped b in sr.BitmapRegisters)
                                {
                                    if (b.State)
                                        faultsThatContainsValues.Add(b.BitName);
                                }
                                if (faultsThatContainsValues.Count > 0)
                                {
                                    ActualData = string.Join(System.Environment.NewLine, faultsThatContainsValues);
                                    Console.WriteLine("Status Registers has value");
                                }
                                else
                                {
                                    ActualData = "";
                                    Console.WriteLine("Status Registers has no value");

                                }
                            }

                        }
                        else if (baseCommandReference.DataFormatMode == Registers.DataFormat.mode.DIRECT ||
                            baseCommandReference.DataFormatMode == Registers.DataFormat.mode.ASCII)
                        {
                            ActualData = baseCommandReference.ActualData;

                        }
                        else if (baseCommandReference.DataFormatMode == Registers.DataFormat.mode.NA)
                        {
                            if (baseCommandReference.Data != null)
                            {
                                if (baseCommandReference.Data.Length >= 2)
                                {
                                    // Unlike ConvertData, NA here shows hex: Data {0x0A, 0x05}
                                    // gives "0x0A05". Fewer than two bytes leave ActualData
                                    // unchanged.
                                    ActualData = string.Format("0x{0}{1}", baseCommandReference.Data[0].ToString("X").PadLeft(2, '0'), baseCommandReference.Data[1].ToString("X").PadLeft(2, '0'));
                                }
                            }
                        }
                    }

                }
                else
                {

                    if ((baseCommandReference != null))
                    {
                        if (baseCommandReference.Data != null)
                        {
                            // With fewer than four bytes, both RawData and ActualData stay
                            // unchanged.
                            if (baseCommandReference.Data.Length >= 4)
                            {

                                ushort value1 = (ushort)(baseCommandReference.Data[0] * 256 + baseCommandReference.Data[1]);
                                ushort value2 = (ushort)(baseCommandReference.Data[2] * 256 + baseCommandReference.Data[3]);

                                decimal convertTotal = (decimal)value1 * 65536 + value2;
                                // Data {0x00, 0x01, 0x00, 0x02} gives RawData {1, 2} and
                                // ActualData "65538".
                                RawData = new ushort[] { value1, value2 };
                                ActualData = convertTotal.ToString();
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure during conversion, such as a short Data array in the Lenght-2 path,
                // reaches the caller.
                throw ex;
            }

        }
    }
}
