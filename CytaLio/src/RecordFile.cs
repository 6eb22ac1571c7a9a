/*
 * Describes one file record to read from or write to a device: type, file number, record number,
 * length, and the data words. It turns these parameters into request bytes and turns a response
 * back into Data. Device builds its default profiles from this class, and ExtractResponseData
 * fills Data from one sub-response.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CytaLio
{
   public class RecordFile
    {
        /// <summary>
        /// Leaves every number at zero and Data null, so GetRecordParameterDataForWriteRecord needs
        /// Data set before it is called.
        /// </summary>
        public RecordFile() { }
       public RecordFile(byte type, ushort fileNumber, ushort recordNumber, ushort lenght) 
       {
            Type = type;
           FileNumber = fileNumber;
           RecordNumber = recordNumber;
           Lenght = lenght;
       }
        public byte Type { get; set; }
        public ushort FileNumber { get; set; }
        public ushort RecordNumber { get; set; }
        public ushort Lenght { get; set; }

        /// <summary>
        /// Holds 16-bit words, written to the request high byte first and filled from a response by
        /// ExtractResponseData.
        /// </summary>
        public List<ushort> Data { get; set; }

        /// <summary>
        /// registerData is one sub-response: its length (the type byte and the data), the type,
        /// then the data. For example, a length of 79 gives 39 words, read from index pairs 2-3 up
        /// to 78-79, high byte first. Null or shorter-than-three input leaves Data as it was.
        /// </summary>
        public void ExtractResponseData(byte[] registerData)
        {
            int length = 2;

            try
            {
                if (registerData != null)
                {
                    if (registerData.Length >= 3)
                    {
                        length = (registerData[0] - 1) / 2;
                        Data = new List<ushort>();
                        for (int index = 2; index < 2 + 2 * length; index += 2)
                        {
                            ushort ubData = registerData[index];
                            ushort lbData = registerData[index + 1];
                            ubData <<= 8;
                            Data.Add((ushort)(ubData | lbData));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Builds seven bytes: the type, then file, record and length, each high byte first. For
        /// example, type 0x06, file 3, record 0 and length 38 give 06 00 03 00 00 00 26.
        /// </summary>
        public byte[] GetRecordParameterDataForReadRecord()
        {
            List<byte> data = new List<byte>();
            data.Add(Type);
            UInt16 file = FileNumber;
            UInt16 record = RecordNumber;
            UInt16 length = Lenght;
            byte fileLsb = (byte)(file & 0x00FF);
            // The low byte is taken before the local copy is shifted, and this order matters:
            // shifting first would turn the low byte into the high one.
            byte fileMsb = (byte)(file >>= 8);
            byte recordLsb = (byte)(record & 0x00FF);
            byte recordMsb = (byte)(record >>= 8);
            byte lenLsb = (byte)(length & 0x00FF);
            byte lenMsb = (byte)(length >>= 8);
            data.Add(fileMsb);
            data.Add(fileLsb);
            data.Add(recordMsb);
            data.Add(recordLsb);            
            data.Add(lenMsb);            
            data.Add( lenLsb);
            return data.ToArray();
        }
        /// <summary>
        /// The type, then file, record and length, then each Data word, all high byte first, e.g.
        /// 0x1234 gives 12 34. Data must not be null.
        /// </summary>
        public byte[] GetRecordParameterDataForWriteRecord()
        {
            // Lenght is written as stored and is not compared with Data.Count, so the two can
            // disagree in the request.
            List<byte> data = new List<byte>();
            
            UInt16 file = FileNumber;
            UInt16 record = RecordNumber;
            UInt16 length = Lenght;
            byte fileLsb = (byte)(file & 0x00FF);
            byte fileMsb = (byte)(file >>= 8);
            byte recordLsb = (byte)(record & 0x00FF);
            byte recordMsb = (byte)(record >>= 8);
            byte lenLsb = (byte)(length & 0x00FF);
            byte lenMsb = (byte)(length >>= 8);
            data.Add(Type);
            data.Add(fileMsb);
            data.Add(fileLsb);
            data.Add(recordMsb);
            data.Add(recordLsb);
            data.Add(lenMsb);
            data.Add(lenLsb);
            // Each word adds two bytes, so with the seven header bytes a length-38 record of 38
            // words gives 83 bytes.
            foreach (ushort us in Data) 
            {
                data.Add((byte)(us >> 8));
                data.Add((byte)(us & 0x00FF));
            }

            return data.ToArray();
        }
    }
}
