/*
 * Builds placeholder register tables and fake payloads for Modbus work without a live device. Each
 * builder returns a fresh list, so callers can edit the entries freely. The bitmap list from
 * GetDummyBitmapRegister becomes the bit table of register 0 in InitializedMobusCommandRegisters.
 * The larger builders print one console line per generated register, and GetDummyData fills a byte
 * array shaped by a DataFormat mode and size.
 */
using CytaLio.Registers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CytaLio.ModbusProtocol
{
    public static class ModbusDummyRegister
    {
        /// <summary>
        /// Returns four ASCII read entries at registers 0x00, 0x02, 0x0C and 0x16. Each start
        /// equals the previous start plus its DataSize (0x02+10=0x0C, 0x0C+10=0x16), so the blocks
        /// sit back to back.
        /// </summary>
        public static List<CommandSequence> GetDummyRegisters()
        {
            List<CommandSequence> dummyRegisters = new List<CommandSequence>();

            dummyRegisters.Add(new CommandSequence()
            {
                Register = 0x00,
                Transaction = Command.Transactions.Read,
                DataSize = 2,
                Name = "PSU_MODEL_ID",
                DataFormat = new DataFormat() { Mode = DataFormat.mode.ASCII }
            });

            dummyRegisters.Add(new CommandSequence()
            {
                Register = 0x02,
                Transaction = Command.Transactions.Read,
                DataSize = 10,
                Name = "PSU_MFR_MODEL",
                DataFormat = new DataFormat() { Mode = DataFormat.mode.ASCII }
            });

            dummyRegisters.Add(new CommandSequence()
            {
                Register = 0x0C,
                Transaction = Command.Transactions.Read,
                DataSize = 10,
                Name = "PSU_MFR_LOCATION",
                DataFormat = new DataFormat() { Mode = DataFormat.mode.ASCII }
            });

            dummyRegisters.Add(new CommandSequence()
            {
                Register = 0x16,
                Transaction = Command.Transactions.Read,
                DataSize = 2,
                Name = "PSU_MFR_DATE",
                DataFormat = new DataFormat() { Mode = DataFormat.mode.ASCII }
            });

            return dummyRegisters;
        }
        /// <summary>
        /// Returns 16 cleared bit entries with indexes 0 to 15; names use two hex digits, so index
        /// 10 becomes BITREGISTER0A.
        /// </summary>
        public static List<Bitmapped> GetDummyBitmapRegister()
        {
            List<Bitmapped> bm = new List<Bitmapped>();
            for (int i=0; i < 16; i++)
            {
                bm.Add(new Bitmapped { Index = i, BitName = "BITREGISTER" + i.ToString("X").PadLeft(2, '0'), State = false});
            }

            return bm;
        }
        /// <summary>
        /// Builds 16 labels with decimal, not hex, numbering: StatusRegister00 through
        /// StatusRegister15.
        /// </summary>
        private static List<string> GenerateStringList()
        {
            List<string> s = new List<string>();

            for (int i = 0; i < 16; i++)
            {
                s.Add("StatusRegister" +  i.ToString().PadLeft(2, '0'));
            }
            return s;
        }

        /// <summary>
        /// Returns 256 Command entries, one per register 0x00 to 0xFF, all reads at address 0xE0
        /// with both function codes preset, a DataSize of one and a zeroed two-byte Data buffer.
        /// </summary>
        public static List<Command> Get256MobusCommandRegisters()
        {
            List<Command> ms = new List<Command>();
            // The bound is inclusive at 0xFF, so the byte cast never wraps; i=255 gives register
            // 0xFF and the name Modbus Register FF.
            for (int i = 0x00; i <= 0xFF; i++)
            {
                ms.Add(new Command()
                {
                    Address = 0xE0,
                    Register = (byte)i,
                    Transaction = Command.Transactions.Read,
                    DataSize = 1,
                    Name = "Modbus Register " + i.ToString("X").PadLeft(2, '0'),
                    DataFormat = new Registers.DataFormat() {  Mode = DataFormat.mode.NA},
                    Data = new byte[2],
                    WriteFunctionCode = ModBus2.FunctionCode.WriteSingleRegister,
                    ReadFunctionCode = ModBus2.FunctionCode.ReadHoldingRegisters,
                    GroupCategory = "NA"
                });

                Console.WriteLine("Generated Register: " + i.ToString("X").PadLeft(2, '0'));
            }

            return ms;
        }

        /// <summary>
        /// Returns a fake payload for a format: DIRECT and BITMAP fill an array of dataSize bytes,
        /// ASCII returns fresh letter bytes, and NA or any other mode returns zeros.
        /// </summary>
        public static byte[] GetDummyData(DataFormat.mode mode, byte dataSize = 2)
        {
            byte[] data = new byte[dataSize];
            switch (mode)
            {
                case DataFormat.mode.DIRECT:
                    // Only sizes 2 and 4 get a value, and both end in 100 (0x64); any other size
                    // returns all zeros, including an empty array for size 0.
                    if (dataSize == 2)
                    {
                        data[0] = 0x00;
                        data[1] = 100;
                    }
                    else if (dataSize == 4)
                    {
                        data[0] = 0x00;
                        data[1] = 0x00;
                        data[2] = 0x00;
                        data[3] = 0x64;
                    }
                    break;
                case DataFormat.mode.ASCII:
                    // There are 26 letters here, so GetRange throws when dataSize is over 26.
                    List<char> letters = new List<char>() { 'A',  'B',  'C',  'D',  'E',  'F',  'G',  'H',  'I',  'J',  'K',  'L',  'M',  'N',  'O',  'P',  'Q',  'R',  'S',  'T',  'U',  'V',  'W',  'X',  'Y',  'Z' };
                    // Each capital letter encodes to one UTF-8 byte, so dataSize 3 yields 0x41,
                    // 0x42, 0x43 (ABC) and the result length equals dataSize.
                    data = Encoding.UTF8.GetBytes(letters.GetRange(0, dataSize).ToArray());

                    break;
                // This branch and the NA/default branch write indexes 0 and 1, so a dataSize below
                // 2 throws IndexOutOfRangeException; larger sizes leave the extra bytes zero.
                case DataFormat.mode.BITMAP:
                    // 0b 0000 0000 1000 1000
                    data[0] = 0x00;
                    data[1] = 0x88;
                    break;
                case DataFormat.mode.NA:
                default:
                    data[0] = 0x00;
                    data[1] = 0x00;
                    break;

            }

            return data;
        }

        /// <summary>
        /// Returns 256 CommandSequence reads at address 0xE0. Register 0 is the only entry with a
        /// BITMAP StatusRegister format, function codes and Enabled set; registers 1 to 0xFF get an
        /// NA format and leave those properties at their defaults.
        /// </summary>
        public static List<CommandSequence> InitializedMobusCommandRegisters()
        {
            List<CommandSequence> ms = new List<CommandSequence>();
            // Starting the loop at 1 keeps register 0 from being added twice after the hand-built
            // entry.
            int step = 1;
            ms.Add(new CommandSequence()
            {                
                Address = 0xE0, 
                Register = 0x00,
                Transaction = Command.Transactions.Read,
                DataSize = 1,
                Name = "Modbus Register " + 0x00.ToString("X").PadLeft(2, '0'),
                DataFormat = new StatusRegister() { Mode = DataFormat.mode.BITMAP, BitmapRegisters = ModbusDummyRegister.GetDummyBitmapRegister() },
                Data = new byte[2],
                WriteFunctionCode = ModBus2.FunctionCode.WriteSingleRegister,
                ReadFunctionCode = ModBus2.FunctionCode.ReadHoldingRegisters, 
                Enabled = true                
            });

            for (int i = step; i <= 0xFF; i++)
            {
                ms.Add(new CommandSequence()
                {
                    Address = 0xE0,
                    Register = (byte)i,
                    Transaction = Command.Transactions.Read,
                    DataSize = 1,
                    Name = "Modbus Register " + i.ToString("X").PadLeft(2, '0'),
                    DataFormat = new Registers.DataFormat() { Mode = DataFormat.mode.NA },
                    Data = new byte[2],
                });                

                // Only loop entries are logged, so register 00 prints no line.
                Console.WriteLine("Generated Register: " + i.ToString("X").PadLeft(2, '0'));
            }

            return ms;
        }



        /// <summary>
        /// Returns 128 two-unit read entries for registers 0x00 to 0x7F, built in two runs with no
        /// Address set; the runs differ only in their console label.
        /// </summary>
        public static List<Command> InitializedLCM4000Registers()
        {
            List<Command> ms = new List<Command>();
            int step = 0;
            for (int i = 0x00; i < 0x38; i++)
            {
                ms.Add(new Command()
                {
                    Register = (byte)i,
                    Transaction = Command.Transactions.Read,
                    DataSize = 2,
                    Name = "Modbus Register " + i.ToString("X").PadLeft(2, '0'),
                    DataFormat = new Registers.DataFormat() { Mode = DataFormat.mode.NA }

                });

                Console.WriteLine("Generated Register: " + i.ToString("X").PadLeft(2, '0'));
                // After the last pass step holds 0x37, so the second loop starts at 0x38 and the
                // runs join with no gap or overlap: 56 plus 72 entries.
                step = i;
            }

            for (int i = step + 1; i < 0x80; i++)
            {
                ms.Add(new Command()
                {
                    Register = (byte)i,
                    Transaction = Command.Transactions.Read,
                    DataSize = 2,
                    Name = "Modbus Register " + i.ToString("X").PadLeft(2, '0'),
                    DataFormat = new Registers.DataFormat() { Mode = DataFormat.mode.NA }

                });

                Console.WriteLine("Status Register: " + i.ToString("X").PadLeft(2, '0'));
                step = i;

            }

            return ms;
        }


    }
}
