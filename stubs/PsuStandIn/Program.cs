// Stand-in for the power supply unit (PSU), not project code: a device is not rebuilt. It is a
// plain Modbus RTU slave that talks over its standard input and output, so socat can wire it to
// one end of a pty (or a loopback TCP port) that the project opens exactly as it opens a COM port.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace PsuStandIn
{
    /// <summary>
    /// Usage: PsuStandIn.exe --image FILE --address C0[,C1...] [--log FILE]
    /// Answers FC03/FC04 reads, FC06/FC16 writes, FC20 file-record reads and FC21 file-record
    /// writes at the given slave addresses from its own memory, which starts from the register
    /// image FILE; any other function code gets an exception reply and a frame for another address
    /// or with a wrong CRC gets none. A write to register 170 (0xAA) moves the slave that took it
    /// to the address written, as the PSU does. Each frame received is appended to the log file.
    /// </summary>
    class Program
    {
        #region Members
        private const ushort m_AddressRegister = 0xAA;
        private static readonly Dictionary<ushort, ushort> m_Registers = new Dictionary<ushort, ushort>();
        private static readonly Dictionary<ushort, Dictionary<ushort, ushort>> m_Files = new Dictionary<ushort, Dictionary<ushort, ushort>>();
        private static readonly List<byte> m_Addresses = new List<byte>();
        private static readonly BlockingCollection<byte[]> m_Received = new BlockingCollection<byte[]>();
        private static string m_LogFile;
        #endregion

        static int Main(string[] args)
        {
            string imageFile = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--image": imageFile = args[i + 1]; break;
                    case "--log": m_LogFile = args[i + 1]; break;
                    case "--address":
                        m_Addresses.AddRange(args[i + 1].Split(',').Select(a => byte.Parse(a, NumberStyles.HexNumber)));
                        break;
                }
            }
            if (m_Addresses.Count == 0)
            {
                Console.Error.WriteLine("Usage: PsuStandIn.exe --image FILE --address C0[,C1...] [--log FILE]");
                return 2;
            }
            if (imageFile != null)
                LoadImage(imageFile);

            Stream input = Console.OpenStandardInput();
            Stream output = Console.OpenStandardOutput();
            new Thread(() => ReadInput(input)) { IsBackground = true }.Start();
            Serve(output);
            return 0;
        }

        #region Register image
        /// <summary>
        /// One entry a line: "register = value" or "file:record = value"; a register or record is
        /// decimal or 0x hex, a value is decimal, 0x hex, or "text" laid over consecutive
        /// registers, two characters a register, high byte first. '#' starts a comment.
        /// </summary>
        private static void LoadImage(string fileName)
        {
            foreach (string rawLine in File.ReadAllLines(fileName))
            {
                string line = rawLine.Split('#')[0].Trim();
                int equals = line.IndexOf('=');
                if (equals < 0)
                    continue;
                string key = line.Substring(0, equals).Trim();
                string value = line.Substring(equals + 1).Trim();
                Dictionary<ushort, ushort> memory = m_Registers;
                if (key.Contains(":"))
                {
                    ushort file = ParseNumber(key.Split(':')[0]);
                    if (!m_Files.TryGetValue(file, out memory))
                        m_Files[file] = memory = new Dictionary<ushort, ushort>();
                    key = key.Split(':')[1];
                }
                ushort register = ParseNumber(key);
                if (value.StartsWith("\""))
                {
                    byte[] text = Encoding.ASCII.GetBytes(value.Trim('"'));
                    for (int i = 0; i < text.Length; i += 2)
                        memory[(ushort)(register + i / 2)] = (ushort)((text[i] << 8) | (i + 1 < text.Length ? text[i + 1] : 0));
                }
                else
                    memory[register] = ParseNumber(value);
            }
        }

        private static ushort ParseNumber(string text)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return ushort.Parse(text.Substring(2), NumberStyles.HexNumber);
            return ushort.Parse(text);
        }
        #endregion

        #region Framing
        private static void ReadInput(Stream input)
        {
            byte[] buffer = new byte[1024];
            int count;
            while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                m_Received.Add(buffer.Take(count).ToArray());
            m_Received.CompleteAdding();
        }

        /// <summary>
        /// Frames are cut by the length their function code gives; a frame of any other function
        /// code ends at the first pause of 20 ms.
        /// </summary>
        private static void Serve(Stream output)
        {
            List<byte> pending = new List<byte>();
            while (!m_Received.IsCompleted)
            {
                byte[] chunk;
                if (pending.Count == 0)
                {
                    try { chunk = m_Received.Take(); }
                    catch (InvalidOperationException) { break; }
                    pending.AddRange(chunk);
                }
                int length = FrameLength(pending);
                if (length == 0 || pending.Count < length)
                {
                    if (m_Received.TryTake(out chunk, 20))
                    {
                        pending.AddRange(chunk);
                        continue;
                    }
                    length = pending.Count;
                }
                byte[] frame = pending.Take(length).ToArray();
                pending.RemoveRange(0, length);
                byte[] reply = Answer(frame);
                if (reply != null)
                {
                    output.Write(reply, 0, reply.Length);
                    output.Flush();
                }
            }
        }

        /// <summary>
        /// The whole frame's length, CRC included, or 0 while it cannot be told yet.
        /// </summary>
        private static int FrameLength(List<byte> frame)
        {
            if (frame.Count < 2)
                return 0;
            switch (frame[1])
            {
                case 3: case 4: case 5: case 6:
                    return 8;
                case 16:
                    return frame.Count < 7 ? 0 : 9 + frame[6];
                case 20: case 21:
                    return frame.Count < 3 ? 0 : 5 + frame[2];
                default:
                    return 0;
            }
        }
        #endregion

        #region Modbus
        private static byte[] Answer(byte[] frame)
        {
            if (m_LogFile != null)
                File.AppendAllText(m_LogFile, string.Join(" ", frame.Select(b => b.ToString("X2"))) + Environment.NewLine);
            if (frame.Length < 4 || !m_Addresses.Contains(frame[0]) || Crc(frame, frame.Length - 2) != ReadWord(frame, frame.Length - 2, false))
                return null;

            byte address = frame[0];
            byte function = frame[1];
            List<byte> reply = new List<byte> { address, function };
            switch (function)
            {
                case 3:
                case 4:
                    {
                        ushort start = ReadWord(frame, 2), quantity = ReadWord(frame, 4);
                        reply.Add((byte)(quantity * 2));
                        for (int i = 0; i < quantity; i++)
                            AddWord(reply, Get(m_Registers, (ushort)(start + i)));
                        break;
                    }
                case 6:
                    Store(address, ReadWord(frame, 2), ReadWord(frame, 4));
                    reply.AddRange(frame.Skip(2).Take(4));
                    break;
                case 16:
                    {
                        ushort start = ReadWord(frame, 2), quantity = ReadWord(frame, 4);
                        for (int i = 0; i < quantity; i++)
                            Store(address, (ushort)(start + i), ReadWord(frame, 7 + 2 * i));
                        reply.AddRange(frame.Skip(2).Take(4));
                        break;
                    }
                case 20:
                    {
                        List<byte> records = new List<byte>();
                        for (int i = 3; i + 7 <= 3 + frame[2]; i += 7)
                        {
                            ushort file = ReadWord(frame, i + 1), record = ReadWord(frame, i + 3), length = ReadWord(frame, i + 5);
                            records.Add((byte)(1 + 2 * length));
                            records.Add(6);
                            for (int j = 0; j < length; j++)
                                AddWord(records, Get(FileMemory(file), (ushort)(record + j)));
                        }
                        reply.Add((byte)records.Count);
                        reply.AddRange(records);
                        break;
                    }
                case 21:
                    for (int i = 3; i + 7 <= 3 + frame[2];)
                    {
                        ushort file = ReadWord(frame, i + 1), record = ReadWord(frame, i + 3), length = ReadWord(frame, i + 5);
                        for (int j = 0; j < length; j++)
                            FileMemory(file)[(ushort)(record + j)] = ReadWord(frame, i + 7 + 2 * j);
                        i += 7 + 2 * length;
                    }
                    reply = frame.Take(frame.Length - 2).ToList();
                    break;
                default:
                    reply[1] = (byte)(function | 0x80);
                    reply.Add(1);
                    break;
            }
            AddWord(reply, Crc(reply.ToArray(), reply.Count), false);
            return reply.ToArray();
        }

        private static void Store(byte address, ushort register, ushort value)
        {
            m_Registers[register] = value;
            if (register == m_AddressRegister)
                m_Addresses[m_Addresses.IndexOf(address)] = (byte)value;
        }

        private static Dictionary<ushort, ushort> FileMemory(ushort file)
        {
            if (!m_Files.ContainsKey(file))
                m_Files[file] = new Dictionary<ushort, ushort>();
            return m_Files[file];
        }

        private static ushort Get(Dictionary<ushort, ushort> memory, ushort register)
        {
            ushort value;
            return memory.TryGetValue(register, out value) ? value : (ushort)0;
        }

        private static ushort ReadWord(byte[] frame, int index, bool highFirst = true)
        {
            return highFirst ? (ushort)((frame[index] << 8) | frame[index + 1]) : (ushort)((frame[index + 1] << 8) | frame[index]);
        }

        private static void AddWord(List<byte> frame, ushort value, bool highFirst = true)
        {
            frame.Add(highFirst ? (byte)(value >> 8) : (byte)value);
            frame.Add(highFirst ? (byte)value : (byte)(value >> 8));
        }

        /// <summary>
        /// CRC-16/MODBUS of the first length bytes.
        /// </summary>
        private static ushort Crc(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }
        #endregion
    }
}
