/*
 * Builds Modbus RTU-style request frames, sends them over the static CytaLio.Communication link,
 * and checks each reply by its CRC and by the high bit of its function-code byte. Each public
 * request method clears modbusStatus, SendMessagesString and ErrorMessageLog, and fails with
 * "Serial port not open" when Communication is not connected. Otherwise it builds the frame with
 * one of the private BuildMessage overloads, sends it, then validates and unpacks the reply; all
 * but SendRequest resend while Communication.isError stays set, up to maxCommandRetry attempts.
 * Results come back both as the bool return and as text in those shared fields, which the next
 * request resets, so callers must read them first. Read and Write only route a function code to
 * the matching method.
 */
using System;
using System.Collections.Generic;

namespace CytaLio.ModbusProtocol
{
    public class ModBus2
    {
        /// <summary>
        /// Status text of the last request. It is also passed by ref into
        /// Communication.SendRequest, which may set it, and each retry clears it before sending.
        /// </summary>
        public string modbusStatus;
        public bool IsConnected = false;
        public bool blnDataReady = false;
        private bool blnTimeOut = false;
        /// <summary>
        /// The retry loops are do-while, so a request is always sent once even if this is zero or
        /// negative. With 10, a frame is sent at most 10 times while Communication.isError stays
        /// true.
        /// </summary>
        public int maxCommandRetry = 10;

        public enum DataAccess
        {
            /// <summary>
            /// Across small memory space (Single bit of data)
            /// </summary>
            Input_Discrete = 0,
            /// <summary>
            /// Single bit of data
            /// </summary>
            Coils = 1,

            /// <summary>
            /// Can be used for 16-bit data for external inputs to microcontroller (16-bit integer data)
            /// </summary>
            Input_Registers = 2,
            /// <summary>
            /// Similar to input_register but can also be produced by the microcontroller (16-bit integer data)
            /// </summary>
            Holding_Registers
        };

        /// <summary>
        /// Function code for operation
        /// </summary>
        public enum FunctionCode : byte
        {
            /// <summary>
            /// Not a function byte on the wire: Write uses it to pick the raw frame of address,
            /// register address, data and CRC, which carries no function code.
            /// </summary>
            DirectSerialWrite = 0,
            ReadHoldingRegisters = 0x03,
            
            ReadInputRegister = 0x04,
            /// <summary>
            /// 5.1
            /// </summary>
            WriteSingleCoil = 5,
            /// <summary>
            /// 5.2
            /// </summary>
            WriteSingleRegister = 6,

            /// <summary>
            /// 5.12
            /// </summary>
            WriteMultipleRegister = 0x10,

            /// <summary>
            /// 5.7
            /// </summary>
            ReadFileRecord = 0x14,

            /// <summary>
            /// 5.8
            /// </summary>
            WriteFileRecord = 0x15, 
        };

        /// <summary>
        /// Hex trace of the transmitted frame, prefixed "TX: ". SendRequest and Func20 also append
        /// the "RX: " reply here, while the other request methods write the reply to
        /// ReadMessagesString instead.
        /// </summary>
        public string SendMessagesString = string.Empty;
        public string ReadMessagesString = string.Empty;
        /// <summary>
        /// Newline-separated log for the current request only. Failures are added here, and
        /// DirectSerialWrite and Func20 also add their success text.
        /// </summary>
        public string ErrorMessageLog = string.Empty;

        public ModBus2() { }
        ~ModBus2() { }

        #region[Internal Functions]

        /// <summary>
        /// Calculate the CRC for message in byte array 
        /// </summary>
        /// <param name="message">Message in bytes</param>
        /// <param name="CRC">CRC value</param>
        private void GetCRC(byte[] message, ref byte[] CRC)
        {
            // Modbus CRC-16: the register starts at 0xFFFF, and for each bit shifted out that is 1
            // it is XORed with the reflected polynomial 0xA001. CRCHigh and CRCLow only mirror the
            // two bytes written out.
            ushort CRCFull = 0xFFFF;
            byte CRCHigh = 0xFF, CRCLow = 0xFF;
            char CRCLSB;
            // The last two bytes are left out because every builder reserves them for the CRC, and
            // CheckResponse relies on the same rule to check a received frame without its CRC.
            // With a two-byte array the loop does not run and the result is 0xFFFF.
            for (int i = 0; i < (message.Length) - 2; i++)
            {
                CRCFull = (ushort)(CRCFull ^ message[i]);

                for (int j = 0; j < 8; j++)
                {
                    // Take the bit about to be shifted out. When it was 1, the polynomial is
                    // folded in after the shift.
                    CRCLSB = (char)(CRCFull & 0x0001);
                    CRCFull = (ushort)((CRCFull >> 1) & 0x7FFF);
                    if (CRCLSB == 1)
                        CRCFull = (ushort)(CRCFull ^ 0xA001);
                }
            }
            // The high byte goes to CRC[1] and the low byte to CRC[0]. Callers place CRC[0] first,
            // so the CRC goes on the wire low byte first.
            CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);
        }

        /// <summary>
        /// Build message for modbus operation
        /// </summary>
        /// <param name="address">Address of the device name</param>
        /// <param name="function">Function code to the device</param>
        /// ReadHoldingRegisters, ReadInputRegister
        /// <param name="message">Message in byte array (to Device)</param>
        private void BuildMessage(byte address, byte type, ref byte[] message)
        {
            byte[] CRC = new byte[2];
            // Four bytes: address, type, then the two CRC bytes, which are computed over the first
            // two bytes only.
            message = new byte[4];
            //Address
            message[0] = address;
            message[1] = type;
            GetCRC(message, ref CRC);
            message[message.Length - 1] = CRC[1];
            message[message.Length - 2] = CRC[0];
        }

        /// <summary>
        /// Build message for modbus operation
        /// </summary>
        /// <param name="address">Device's slave address</param>
        /// <param name="regAddress">Register address for data write</param>
        /// <param name="dataBytes">Byte of data for write</param>
        /// <param name="message">Message in byte array (to Device)</param>
        private void BuildMessage(byte address, ushort regAddress, byte[] dataBytes, ref byte[] message)
        {
            byte[] CRC = new byte[2];
            // The frame has no function-code byte: address, register address high then low, the
            // data bytes, then the CRC. Three data bytes give 1 + 2 + 3 + 2 = 8 bytes, and null
            // data gives a 5-byte frame. The 4-byte array made next is replaced at the end.
            List<byte> writeRequest = new List<byte>();
            message = new byte[4];

            //Slave Address
            writeRequest.Add(address);
            //DAT LO/HI (2)
            writeRequest.Add((byte)(regAddress >> 8));
            writeRequest.Add((byte)regAddress);
            //Data byte (n)
            if (dataBytes != null)
            {
                writeRequest.AddRange(dataBytes);
            }
            //CRC (2)
            writeRequest.Add(0);
            writeRequest.Add(0);

            GetCRC(writeRequest.ToArray(), ref CRC);
            //Check CRC
            writeRequest[writeRequest.Count - 1] = CRC[1];
            writeRequest[writeRequest.Count - 2] = CRC[0];

            message = writeRequest.ToArray();
        }

        /// <summary>
        /// Build message for modbus operation
        /// </summary>
        /// <param name="address">Address of the device name</param>
        /// <param name="function">Function code to the device</param>
        /// ReadHoldingRegisters, ReadInputRegister
        /// <param name="message">Message in byte array (to Device)</param>
        private void BuildMessage(byte address, byte type, RecordFile[] recordFileParameter, ref byte[] message)
        {
            // Layout: address, type, byte count, the record sub-requests, then the CRC. With a
            // null parameter array no byte count is added and the frame is just address, type and
            // CRC. Other types with a non-null array add nothing between type and CRC either.
            byte[] CRC = new byte[2];
            byte responseByteCount = 7;
            List<byte> readRecordRequest = new List<byte>();
            //Slave Address
            readRecordRequest.Add(address);
            //Function Code = 20
            readRecordRequest.Add(type);
            //RecordFileParameter (x1) [RecordNumber::01 to 99]
            //RecordFileParameter (x2) [FileNumber:0001H to FFFFH]
            if (recordFileParameter != null)
            {
                if (type == (byte)FunctionCode.ReadFileRecord)
                {
                    // For a read, the byte count is seven per record: the reference type, file,
                    // record and length of each sub-request. With 3 records the byte count is 21.
                    responseByteCount = (byte)(recordFileParameter.Length * 7);
                    //Response Byte Count
                    readRecordRequest.Add(responseByteCount);

                    // File Number + Record Number + Record Count
                    foreach (RecordFile rPara in recordFileParameter)
                    {
                        // Each record supplies its own sub-request bytes, appended in array order.
                        readRecordRequest.AddRange(rPara.GetRecordParameterDataForReadRecord());
                    }
                }
                else if (type == (byte)FunctionCode.WriteFileRecord)
                {
                    // For a write, the count is summed as each record is visited. A record with
                    // Lenght 3 adds 3 * 2 + 7 = 13. The total is kept in a byte, so it wraps
                    // modulo 256.
                    responseByteCount = 0;
                    List<byte> writingData = new List<byte>();

                    //File Number + Record Number + Record Length + Registers Value
                    foreach (RecordFile rPara in recordFileParameter)
                    {
                        responseByteCount += (byte)((rPara.Lenght * 2) + 7); //7 = (File Resp Leng + 3 TYPE + 2 DAT + 2 CLC) 
                        writingData.AddRange(rPara.GetRecordParameterDataForWriteRecord());
                    }
                    //Response Byte Count
                    readRecordRequest.Add(responseByteCount);

                    // The record data is gathered in writingData first because the byte count it
                    // depends on must come before it in the frame.
                    readRecordRequest.AddRange(writingData);
                }
            }
            //CRC (2)
            readRecordRequest.Add(0);
            readRecordRequest.Add(0);

            GetCRC(readRecordRequest.ToArray(), ref CRC);
            //Check CRC
            readRecordRequest[readRecordRequest.Count - 1] = CRC[1];
            readRecordRequest[readRecordRequest.Count - 2] = CRC[0];

            message = readRecordRequest.ToArray();
        }

        /// <summary>
        /// Build message for modbus operation
        /// </summary>
        /// <param name="address">Address of the device name</param>
        /// <param name="regAddress">Address of the device memory</param>
        /// <param name="regCount">How many memory to read</param>
        /// <param name="message">Message in byte array</param>
        private void BuildMessage(byte address, byte type, ushort start, ushort registers, ref byte[] message)
        {
            byte[] CRC = new byte[2];
            // Fixed 8-byte frame: address, function, start high and low, the 16-bit field high and
            // low, then the CRC. Single-write calls (05 and 06) pass the value to write through
            // the registers argument. Example: address 1, type 3, start 0 and registers 10 give 01
            // 03 00 00 00 0A followed by the CRC.
            message = new byte[8];
            //Address
            message[0] = address;
            //Type
            message[1] = type;
            //Start Address
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            //Registers
            message[4] = (byte)(registers >> 8);
            message[5] = (byte)registers;

            GetCRC(message, ref CRC);
            message[message.Length - 1] = CRC[1];
            message[message.Length - 2] = CRC[0];
        }

        /// <summary>
        /// Build message for writing to registers in the device (06h and 10h)
        /// </summary>
        /// <param name="address"></param>
        /// <param name="type"></param>
        /// <param name="start"></param>
        /// <param name="registers"></param>
        /// <param name="message"></param>
        private void BuildMessage(byte address, byte type, ushort start, ushort outputQuantity, ushort[] registerValue, ref byte[] message)
        {
            byte[] CRC = new byte[2];
            // Two bytes per register, cast to a byte: 10 registers give 20. Quantities above 127
            // wrap, because the count is held in a byte.
            byte numberOfBytes = (byte)(outputQuantity * 2);

            // Seven header bytes, the data, then two CRC bytes, so 10 registers make a 29-byte
            // frame.
            message = new byte[9 + numberOfBytes];
            //Address
            message[0] = address;
            //Type
            message[1] = type;
            //Starting Address
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            //Quantity of Output
            message[4] = (byte)(outputQuantity >> 8);
            message[5] = (byte)outputQuantity;
            // Byte count
            message[6] = numberOfBytes;

            // Register values start at byte 7, each written high byte first. When fewer values
            // than outputQuantity are supplied, the data bytes keep their default zero.
            int index = 7;
            //Register value
            if (registerValue != null)
            {
                // Func16 sends no frame when fewer values than outputQuantity are supplied.
                if (registerValue.Length >= outputQuantity)
                {
                    for (int i = 0; i < outputQuantity; i++)
                    {
                        message[index] = (byte)(registerValue[i] >> 8);
                        message[index + 1] = (byte)(registerValue[i]);
                        index += 2;
                    }
                }
            }
            else
            {
                // With no values supplied, a zero-filled array is used, so every register in the
                // range is written as 0.
                registerValue = new ushort[outputQuantity];
                for (int i = 0; i < outputQuantity; i++)
                {
                    message[index] = (byte)(registerValue[i] >> 8);
                    message[index + 1] = (byte)(registerValue[i]);
                    index += 2;
                }
            }

            // The CRC is computed only after the data is in place, because it covers bytes 0
            // through Length - 3.
            GetCRC(message, ref CRC);
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
        }

        /// <summary>
        /// Build message for encoder data write
        /// </summary>
        /// <param name="address"></param>
        /// <param name="type"></param>
        /// <param name="configCode"></param>
        /// <param name="configValue"></param>
        /// <param name="message"></param>
        private void BuildMessage(byte address, byte type, ushort[] configCode, ushort configValue, ref byte[] message)
        {
            byte[] CRC = new byte[2];
            // The payload is added only for function byte 0x44: each configuration code as two
            // bytes, high first, then the value. For example, codes {1, 2} with value 5 give
            // address, 44, 00 01 00 02 00 05, CRC, which is 10 bytes. Any other type yields
            // address, type and CRC only.
            List<byte> encoderData = new List<byte>();
            //Address
            encoderData.Add(address);
            //Type
            encoderData.Add(type);
            
            if (type == 0x44)
            {
                // Configuration Code
                if(configCode != null)
                {
                    foreach (ushort i in configCode)
                    {
                        encoderData.Add((byte)(i >> 8));
                        encoderData.Add((byte)(i));
                    }
                }

                //Configuration Value
                encoderData.Add((byte)(configValue >> 8));
                encoderData.Add((byte)(configValue));
            }

            //CRC(2)
            encoderData.Add(0);
            encoderData.Add(0);

            GetCRC(encoderData.ToArray(), ref CRC);
            encoderData[encoderData.Count - 1] = CRC[1];
            encoderData[encoderData.Count - 2] = CRC[0];

            message = encoderData.ToArray();
        }

        /// <summary>
        /// Build message for modbus operation for Function Code 15
        /// </summary>
        /// <param name="address"></param>
        /// <param name="type"></param>
        /// <param name="start"></param>
        /// <param name="registers"></param>
        /// <param name="message"></param>
        private void BuildMessage(byte address, byte type, ushort start, ushort outputQuantity, byte byteCount, byte[] outputValue, ref byte[] message)
        {
            byte[] CRC = new byte[2];
            // The frame is 9 + byteCount bytes. The byte count is taken as given and is not
            // checked against outputQuantity. outputValue must hold at least byteCount bytes, or
            // the copy below throws.
            message = new byte[9 + byteCount];
            //Address
            message[0] = address;
            //Type
            message[1] = type;
            //Starting Address
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            //Quantity of Output
            message[4] = (byte)(outputQuantity >> 8);
            message[5] = (byte)outputQuantity;
            // Byte count
            message[6] = byteCount;

            int index = 7;
            //Register Value
            for (int i = 0; i < byteCount; i++)
            {
                message[index + i] = outputValue[i];
            }

            GetCRC(message, ref CRC);
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
        }
        
        /// <summary>
        /// Check response data with CRC
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private bool CheckResponse(byte[] response)
        {
            byte[] CRC = new byte[2];
            // The CRC is recomputed over all but the last two bytes and compared with them, low
            // byte at Length - 2. An array shorter than two bytes throws at the comparison.
            GetCRC(response, ref CRC);

            if ((CRC[0] == response[response.Length - 2]) && (CRC[1] == response[response.Length - 1]))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Convert to string response data value
        /// </summary>
        /// <param name="bytesValue"></param>
        /// <returns></returns>
        private string GetBytesString(byte[] bytesValue)
        {
            // Each byte becomes two uppercase hex digits followed by a space: {0x01, 0x0A} gives
            // "01 0A ". An empty array gives an empty string.
            string resultValue = string.Empty;

            if (bytesValue.Length > 0)
            {
                foreach (byte bitValue in bytesValue)
                {
                    resultValue += (bitValue.ToString("X").PadLeft(2, '0') + " ");
                }
            }
            return resultValue;
        }

        private bool IsErrorFound(byte functionCode)
        {
            int bitNumber = 7;

            if (bitNumber < 0 || bitNumber > 7)
            {
                throw new ArgumentOutOfRangeException("bitNumber", bitNumber, "bitNumber must be 0..7");
            }
            // True when bit 7 of the function byte is set, which is how Modbus marks an exception
            // reply. For example, 0x83 answers a failed 0x03 and gives true, while a normal 0x03
            // gives false.
            return ((functionCode & (1 << bitNumber)) != 0);
        }
        #endregion
        	
	/// <summary>
	/// Single-shot general request that uses the 8-byte frame builder. It does no retry, and its
	/// reply trace goes to SendMessagesString.
	/// </summary>
	public bool SendRequest(byte address, FunctionCode functionCode, ushort startAddress, ushort quantityRegister, ref short[] responseValues)
	{
		SendMessagesString = string.Empty;
		ErrorMessageLog = string.Empty;
		modbusStatus = string.Empty;

		if (CytaLio.Communication.IsConnected)
		{
			bool resultValue = true;
			byte[] message = new byte[8];
			
			// Normal read reply size: address, function, byte count, two bytes per register, and
			// the CRC. Two registers give 9 bytes, while single writes expect their 8-byte echo.
			byte[] response = new byte[2 * quantityRegister + 5];
			if ((functionCode == FunctionCode.WriteSingleCoil) || (functionCode == FunctionCode.WriteSingleRegister))
			{
				response = new byte[8];
			}
			
			// For 05 and 06, quantityRegister is sent as the value to write, in bytes 4 and 5.
			BuildMessage(address, (byte)functionCode, startAddress, quantityRegister, ref message);
			SendMessagesString = "TX: " + GetBytesString(message);
			
			try
			{
				CytaLio.Communication.SendRequest(message, ref response, ref modbusStatus);
			}
			catch (Exception ex)
			{
				modbusStatus = "Error in read event: " + ex.Message;
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
			
			SendMessagesString += System.Environment.NewLine + "RX: " + GetBytesString(response);
			if (CytaLio.Communication.isError == true)
				ErrorMessageLog += System.Environment.NewLine + CytaLio.Communication.tempErrorLog;
			
			// The exception bit is tested before the CRC. On an exception reply, byte 2 holds the
			// exception code passed to ModbusException.IdentifyError.
			if (IsErrorFound(response[1]) == false)
			{
				if (CheckResponse(response))
				{
					// Unpacks 16-bit words high byte first, starting at byte 3. responseValues
					// must already hold at least (Length - 5) / 2 elements. An 8-byte write echo
					// yields one word, taken from bytes 3 and 4.
					for (int i = 0; i < (response.Length - 5) / 2; i++)
					{
						responseValues[i] = response[2 * i + 3];
						responseValues[i] <<= 8;
						responseValues[i] += response[2 * i + 4];
					}
					
					if ((functionCode == FunctionCode.WriteSingleCoil) || (functionCode == FunctionCode.WriteSingleRegister))
					{
						//check response message length for writing coil/register
						if (response.Length >= 8)
						{
							//match respose and request msg bit15 and bit16
							short msgBit15Values = response[6];
							// In an 8-byte frame, bytes 6 and 7 are the CRC, so this compares the
							// echo's CRC with the request's.
							short msgBit16Values = response[7];
							if (message.Length >= 8)
							{
								if ((msgBit15Values == message[6])
								  && (msgBit16Values == message[7]))
								{
									resultValue = true;
									modbusStatus = "Write successful";
								}
								else
								{
									modbusStatus = "Write Failed. Response not the same from responce data.";
									ErrorMessageLog += System.Environment.NewLine + modbusStatus;
									resultValue = false;
								}
							}
						}
						else
						{
							modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
							ErrorMessageLog += System.Environment.NewLine + modbusStatus;
							resultValue = false;
						}
					}
					return resultValue;
				}
				else
				{
					modbusStatus = "CRC error";
					ErrorMessageLog += System.Environment.NewLine + modbusStatus;
					return false;
				}
			}
			else
			{
				modbusStatus = ModbusException.IdentifyError(response[2]);
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
		}
		else
		{
			modbusStatus = "Serial port not open";
			ErrorMessageLog += System.Environment.NewLine + modbusStatus;
			return false;
		}
	}
	
	/// <summary>
	/// Request Read Holding Register value
	/// </summary>
	/// <param name="address"></param>
	/// <param name="startAddress"></param>
	/// <param name="registerCount"></param>
	/// <param name="responseValues"></param>
	/// <returns></returns>
	public bool Func03_ReadHoldingRegisters(byte address, ushort startAddress, ushort registerCount, ref byte[] responseValues)
	{

		SendMessagesString = string.Empty;
		ErrorMessageLog = string.Empty;
		modbusStatus = string.Empty;
		if (CytaLio.Communication.IsConnected)
		{
			// The reply buffer is sized for the expected data: 4 registers give 5 + 8 = 13 bytes.
			// It is passed by ref, so Communication may fill or replace it.
			byte[] sendRequestMessage = new byte[8], recievedResponseMessage = new byte[5 + 2 * registerCount];
			//Building Read Message
			BuildMessage(address, (byte)ModBus2.FunctionCode.ReadHoldingRegisters, startAddress, registerCount, ref sendRequestMessage);
			SendMessagesString = "TX: " + GetBytesString(sendRequestMessage);
			
			try
			{
				int retryCount = 0;

				// Every attempt reuses the same frame and reply buffer. Only the last attempt's
				// reply is checked, and each try writes its count and error state to the console.
				do
				{
					modbusStatus = string.Empty;
					CytaLio.Communication.SendRequest(sendRequestMessage, ref recievedResponseMessage, ref modbusStatus);
					Console.WriteLine("Retries =" + retryCount + " | Communication Error: " + CytaLio.Communication.isError.ToString());
					retryCount++;
				} while (CytaLio.Communication.isError == true && retryCount < maxCommandRetry);

				// Only the error text left by the final attempt is logged.
				if (CytaLio.Communication.isError == true)
					ErrorMessageLog += System.Environment.NewLine + CytaLio.Communication.tempErrorLog;
			}
			catch (Exception ex)
			{
				modbusStatus = "Error in read event: " + ex.Message;
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}

			ReadMessagesString = "RX: " + GetBytesString(recievedResponseMessage);
			
			if (IsErrorFound(recievedResponseMessage[1]) == false)
			{
				if (CheckResponse(recievedResponseMessage))
				{
					//No of bytes attach with in 
					
					byte actualDataSet = recievedResponseMessage[2];
					// Output is the raw data bytes, not words. The array is replaced with one
					// sized by the byte count in reply byte 2, so 4 registers give 8 bytes, high
					// byte first per register.
					responseValues = new byte[actualDataSet];

					//Stract data out of responsed message 
					for (int i = 0; (i < actualDataSet); i++)
					{
						// Data starts after address, function and byte count.
						responseValues[i] = recievedResponseMessage[i+3];
					}
					modbusStatus = "Read Successful";
					return true;
				}
				else
				{
					modbusStatus = "CRC error";
					ErrorMessageLog += System.Environment.NewLine + modbusStatus;
					return false;
				}
			}
			else
			{
				modbusStatus = ModbusException.IdentifyError(recievedResponseMessage[2]);
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
		}
		else
		{
			modbusStatus = "Serial port not open";
			ErrorMessageLog += System.Environment.NewLine + modbusStatus;
			return false;
		}
	}
	
	/// <summary>
	/// Request Read Input Register value
	/// </summary>
	/// <param name="address"></param>
	/// <param name="startAddress"></param>
	/// <param name="registerCount"></param>
	/// <param name="responseValues"></param>
	/// <returns></returns>
	public bool Func04_ReadInputRegisters(byte address, ushort startAddress, ushort registerCount, ref byte[] responseValues)
	{
		
		// Follows the same path as Func03_ReadHoldingRegisters, but with function 0x04 and a
		// single return true after the checks.
		SendMessagesString = string.Empty;
		ErrorMessageLog = string.Empty;
		modbusStatus = string.Empty;
		
		if (CytaLio.Communication.IsConnected)
		{
			
			byte[] sendRequestMessage = new byte[8], recievedResponseMessage = new byte[5 + 2 * registerCount];
			//Building Read Message
			BuildMessage(address, (byte)ModBus2.FunctionCode.ReadInputRegister, startAddress, registerCount, ref sendRequestMessage);
			SendMessagesString = "TX: " + GetBytesString(sendRequestMessage);
			
			try
			{
				int retryCount = 0;

				do
				{
					modbusStatus = string.Empty;
					CytaLio.Communication.SendRequest(sendRequestMessage, ref recievedResponseMessage, ref modbusStatus);
					Console.WriteLine("Retries =" + retryCount + " | Communication Error: " + CytaLio.Communication.isError.ToString());
					retryCount++;
				} while (CytaLio.Communication.isError == true && retryCount < maxCommandRetry);

				if (CytaLio.Communication.isError == true)
					ErrorMessageLog += System.Environment.NewLine + CytaLio.Communication.tempErrorLog;
			}
			catch (Exception ex)
			{
				// This catch sets only modbusStatus and leaves ErrorMessageLog unchanged.
				modbusStatus = "Error in read event: " + ex.Message;
				return false;
			}

			ReadMessagesString = "RX: " + GetBytesString(recievedResponseMessage);
			
			if (IsErrorFound(recievedResponseMessage[1]) == false)
			{
				if (CheckResponse(recievedResponseMessage))
				{
					//No of bytes attach with in 
					byte actualDataSet = recievedResponseMessage[2];
					responseValues = new byte[actualDataSet];
					//Stract data out of responsed message 
					for (int i = 0; (i < actualDataSet); i++)
					{
						responseValues[i] = recievedResponseMessage[i+3];
					}
					modbusStatus = "Read Successful";
				}
				else
				{
					modbusStatus = "CRC error";
					ErrorMessageLog += System.Environment.NewLine + modbusStatus;
					return false;
				}
			}
			else
			{
				modbusStatus = ModbusException.IdentifyError(recievedResponseMessage[2]);
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
			return true;
		}
		else
		{
			modbusStatus = "Serial port not open";
			ErrorMessageLog += System.Environment.NewLine + modbusStatus;
			return false;
		}
	}

	/// <summary>
	/// Request Write Single Coil or Forced Single Discrete value
	/// </summary>
	/// <param name="address"></param>
	/// <param name="outputAddress"></param>
	/// <param name="outputValue"></param>
	/// <param name="responseValues"></param>
	/// <returns></returns>
	public bool Func05_WriteSingleCoil(byte address
	                                   , ushort outputAddress, ushort outputValue
	                                   , ref short[] responseValues)
	{
		SendMessagesString = string.Empty;
		ErrorMessageLog = string.Empty;
		modbusStatus = string.Empty;
		
		if (CytaLio.Communication.IsConnected)
		{
			bool resultValue = true;
			// A successful 05 reply echoes the 8-byte request, so the buffer is sized to match.
			byte[] sendRequestMessage = new byte[8], recievedResponseMessage = new byte[8];
			// The coil value goes into bytes 4 and 5 of the 8-byte frame.
			BuildMessage(address, (byte)ModBus2.FunctionCode.WriteSingleCoil, outputAddress, outputValue, ref sendRequestMessage);
			SendMessagesString = "TX: " + GetBytesString(sendRequestMessage);

			try
			{
				int retryCount = 0;

				do
				{
					modbusStatus = string.Empty;
					CytaLio.Communication.SendRequest(sendRequestMessage, ref recievedResponseMessage, ref modbusStatus);
					Console.WriteLine("Retries =" + retryCount + " | Communication Error: " + CytaLio.Communication.isError.ToString());
					retryCount++;
				} while (CytaLio.Communication.isError == true && retryCount < maxCommandRetry);

				if (CytaLio.Communication.isError == true)
					ErrorMessageLog += System.Environment.NewLine + CytaLio.Communication.tempErrorLog;
			}
			catch (Exception ex)
			{
				modbusStatus = "Error in read event: " + ex.Message;
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
			
			ReadMessagesString = "RX: " + GetBytesString(recievedResponseMessage);
			
			if (IsErrorFound(recievedResponseMessage[1]) == false)
			{
				
				if (CheckResponse(recievedResponseMessage))
				{
					//check response message length for writing coil/register
					
					if (recievedResponseMessage.Length >= 8)
					{
						//match respose and request msg bit15 and bit16
						short msgBit15Values = recievedResponseMessage[6];
						short msgBit16Values = recievedResponseMessage[7];
						if (sendRequestMessage.Length >= 8)
						{
							// Bytes 6 and 7 of the echo are its CRC, so a match here means the
							// echoed CRC equals the one sent.
							if ((msgBit15Values == sendRequestMessage[6]) && (msgBit16Values == sendRequestMessage[7]))
							{
								resultValue = true;
								modbusStatus = "Write successful";
							}
							else
							{
								modbusStatus = "Write Failed. Response not the same from request data.";
								ErrorMessageLog += System.Environment.NewLine + modbusStatus;
								resultValue = false;
							}
						}
					}
					else
					{
						modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
						ErrorMessageLog += System.Environment.NewLine + modbusStatus;
						resultValue = false;
					}
					return resultValue;
				}
				else
				{
					modbusStatus = "CRC error";
					ErrorMessageLog += System.Environment.NewLine + modbusStatus;
					return false;
				}
			}
			else
			{
				modbusStatus = ModbusException.IdentifyError(recievedResponseMessage[2]);
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
		}
		else
		{
			modbusStatus = "Serial port not open";
			ErrorMessageLog += System.Environment.NewLine + modbusStatus;
			return false;
		}
	}
	
	/// <summary>
	/// Request Write Single Holding Register value
	/// </summary>
	/// <param name="address"></param>
	/// <param name="registerAddress"></param>
	/// <param name="registerValue"></param>
	/// <param name="responseValues"></param>
	/// <returns></returns>
	public bool Func06_WriteSingleRegister(byte address
	                                       , ushort registerAddress, ushort registerValue
	                                       , ref short[] responseValues)
	{
		SendMessagesString = string.Empty;
		ErrorMessageLog = string.Empty;
		modbusStatus = string.Empty;
		
		if (CytaLio.Communication.IsConnected)
		{
			bool resultValue = true;
			// Like the coil write, a 06 reply is an 8-byte echo, and its CRC bytes 6 and 7 are
			// compared with the request's.
			byte[] sendRequestMessage = new byte[8], recievedResponseMessage = new byte[8];
			// The register value travels in bytes 4 and 5, high byte first.
			BuildMessage(address, (byte)ModBus2.FunctionCode.WriteSingleRegister, registerAddress, registerValue, ref sendRequestMessage);
			SendMessagesString = "TX: " + GetBytesString(sendRequestMessage);
			
			try
			{
				int retryCount = 0;

				do
				{
					modbusStatus = string.Empty;
					CytaLio.Communication.SendRequest(sendRequestMessage, ref recievedResponseMessage, ref modbusStatus);
					Console.WriteLine("Retries =" + retryCount + " | Communication Error: " + CytaLio.Communication.isError.ToString());
					retryCount++;
				} while (CytaLio.Communication.isError == true && retryCount < maxCommandRetry);

				if (CytaLio.Communication.isError == true)
					ErrorMessageLog += System.Environment.NewLine + CytaLio.Communication.tempErrorLog;
			}
			catch (Exception ex)
			{
				modbusStatus = "Error in read event: " + ex.Message;
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
			
			ReadMessagesString = "RX: " + GetBytesString(recievedResponseMessage);

			if (IsErrorFound(recievedResponseMessage[1]) == false)
			{
				if (CheckResponse(recievedResponseMessage))
				{
					//check response message length for writing coil/register
					if (recievedResponseMessage.Length >= 8)
					{
						//match respose and request msg bit15 and bit16
						short msgBit15Values = recievedResponseMessage[6];
						short msgBit16Values = recievedResponseMessage[7];
						if (sendRequestMessage.Length >= 8)
						{
							if ((msgBit15Values == sendRequestMessage[6])
							    && (msgBit16Values == sendRequestMessage[7]))
							{
								resultValue = true;
								modbusStatus = "Write successful";
							}
							else
							{
								modbusStatus = "Write Failed. Response not the same from request data.";
								ErrorMessageLog += System.Environment.NewLine + modbusStatus;
								resultValue = false;
							}
						}
					}
					else
					{
						modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
						ErrorMessageLog += System.Environment.NewLine + modbusStatus;
						resultValue = false;
					}
					return resultValue;
				}
				else
				{
					modbusStatus = "CRC error";
					ErrorMessageLog += System.Environment.NewLine + modbusStatus;
					return false;
				}
			}
			else
			{
				modbusStatus = ModbusException.IdentifyError(recievedResponseMessage[2]);
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}

		}
		else
		{
			modbusStatus = "Serial port not open";
			ErrorMessageLog += System.Environment.NewLine + modbusStatus;
			return false;
		}
	}

	public bool DirectSerialWrite(byte address
	                             , ushort regAddress, byte[] dataBytes
	                             , ref short[] responseValues)
	{
		SendMessagesString = string.Empty;
		ErrorMessageLog = string.Empty;
		modbusStatus = string.Empty;

		if (CytaLio.Communication.IsConnected)
		{
			bool resultValue = true;
			// The reply buffer is 5 + dataBytes.Length bytes. A null dataBytes throws here, before
			// anything is sent.
			byte[] sendRequestMessage = new byte[8], recievedResponseMessage = new byte[5 + dataBytes.Length];

			// This uses the builder that sends no function code, so byte 1 of the frame is the
			// register address high byte.
			BuildMessage(address, regAddress, dataBytes, ref sendRequestMessage);
			SendMessagesString = "TX: " + GetBytesString(sendRequestMessage);
			
			try
			{
				int retryCount = 0;
				
				do
				{
					modbusStatus = string.Empty;
					CytaLio.Communication.SendRequest(sendRequestMessage, ref recievedResponseMessage, ref modbusStatus);
					Console.WriteLine("Retries =" + retryCount + " | Communication Error: " + CytaLio.Communication.isError.ToString());
					retryCount++;
				} while (CytaLio.Communication.isError == true && retryCount < maxCommandRetry);
				
				if (CytaLio.Communication.isError == true)
					ErrorMessageLog += System.Environment.NewLine + CytaLio.Communication.tempErrorLog;
			}
			catch (Exception ex)
			{
				modbusStatus = "Error in read event: " + ex.Message;
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}

			ReadMessagesString = "RX: " + GetBytesString(recievedResponseMessage);
			
			if (IsErrorFound(recievedResponseMessage[1]) == false)
			{
				if (CheckResponse(recievedResponseMessage))
				{
					// Success is decided only by the exception-bit test and the CRC. No echo
					// comparison is made, and the success text is also added to ErrorMessageLog.
					resultValue = true;
					modbusStatus = "Write successful";
					ErrorMessageLog += System.Environment.NewLine + modbusStatus;
					return resultValue;
				}
				else
				{
					modbusStatus = "CRC error";
					ErrorMessageLog += System.Environment.NewLine + modbusStatus;
					return false;
				}
			}
			else
			{
				modbusStatus = ModbusException.IdentifyError(recievedResponseMessage[2]);
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
		}
		else
		{
			modbusStatus = "Serial port not open";
			ErrorMessageLog += System.Environment.NewLine + modbusStatus;
			return false;
		}
	}
	
	/// <summary>
	/// Dispatch on the function code. Each branch returns the called method's result, and every
	/// status field is left as that method set it.
	/// </summary>
	public bool Write(ModBus2.FunctionCode writeFunctionCode, byte address
	                  , ushort registerAddress, byte[] writeData, ref short[] responseValues)
	{
		bool resultValue = true;
		
		if (writeFunctionCode == FunctionCode.WriteSingleRegister)
		{
			// The first two bytes of writeData become one 16-bit value, high byte first: {0x12,
			// 0x34} gives 0x1234. writeData needs at least two bytes.
			resultValue = Func06_WriteSingleRegister(address, registerAddress, ConvertDataByteToHex(writeData), ref responseValues);
		}
		else if (writeFunctionCode == FunctionCode.WriteSingleCoil)
		{
			resultValue = Func05_WriteSingleCoil(address, registerAddress, ConvertDataByteToHex(writeData), ref responseValues);
		}
		else if (writeFunctionCode == FunctionCode.DirectSerialWrite)
		{
			// The raw bytes go out unchanged after the register address, with no function byte.
			resultValue = DirectSerialWrite(address, registerAddress, writeData, ref responseValues);
		}
		else
		{
			// Any other function code sends nothing and fails.
			resultValue = false;
		}
		return resultValue;
	}
	
	/// <summary>
	/// Routes only 03 and 04. Any other code returns true without sending, leaves responseValue
	/// untouched and leaves the status fields as they were.
	/// </summary>
	public bool Read(ModBus2.FunctionCode readFunctionCode, byte address, ushort startAddress, ushort registerCount, ref byte[] responseValue)
	{
		bool resultValue = true;
		
		if (readFunctionCode == FunctionCode.ReadHoldingRegisters)
		{
			resultValue = Func03_ReadHoldingRegisters(address, startAddress, registerCount, ref responseValue);
		}
		else if (readFunctionCode == FunctionCode.ReadInputRegister)
		{
			resultValue = Func04_ReadInputRegisters(address, startAddress, registerCount, ref responseValue);
		}
		return resultValue;
	}
	
	/// <summary>
	/// Request Force Multiple Holding Register value
	/// </summary>
	/// <param name="address"></param>
	/// <param name="registerAddress"></param>
	/// <param name="quantityOfRegister"></param>
	/// <param name="registerValue"></param>
	/// <param name="responseValues"></param>
	/// <returns></returns>
	public bool Func16_WriteMultipleRegister(byte address
	                                         , ushort registerAddress, ushort quantityOfRegister, ushort[] registerValue
	                                         , ref short[] responseValues)
	{
		// The status fields are cleared before the length check, so a rejected call still leaves a
		// fresh status and log.
		SendMessagesString = string.Empty;
		ErrorMessageLog = string.Empty;
		modbusStatus = string.Empty;
		
		// Fewer values than registers would write zeros to the rest, so nothing is sent.
		if (registerValue != null && registerValue.Length < quantityOfRegister)
		{
			modbusStatus = "Write Failed. Fewer register values than the quantity.";
			ErrorMessageLog += System.Environment.NewLine + modbusStatus;
			return false;
		}
		
		if (CytaLio.Communication.IsConnected)
		{
			bool resultValue = true;
			// A 0x10 reply is 8 bytes: address, function, start address, quantity and CRC. The
			// 8-byte request array here is replaced by the builder's 9 + 2n frame.
			byte[] sendRequestMessage = new byte[8], recievedResponseMessage = new byte[8];
			// A null registerValue passes the check above, and the builder then writes zeros to
			// every register.
			BuildMessage(address, (byte)ModBus2.FunctionCode.WriteMultipleRegister, registerAddress, quantityOfRegister, registerValue, ref sendRequestMessage);
			SendMessagesString = "TX: " + GetBytesString(sendRequestMessage);

			try
			{
				int retryCount = 0;
				
				do
				{
					modbusStatus = string.Empty;
					CytaLio.Communication.SendRequest(sendRequestMessage, ref recievedResponseMessage, ref modbusStatus);
					Console.WriteLine("Retries =" + retryCount + " | Communication Error: " + CytaLio.Communication.isError.ToString());
					retryCount++;
				} while (CytaLio.Communication.isError == true && retryCount < maxCommandRetry);
				
				if (CytaLio.Communication.isError == true)
					ErrorMessageLog += System.Environment.NewLine + CytaLio.Communication.tempErrorLog;
			}
			catch (Exception ex)
			{
				modbusStatus = "Error in read event: " + ex.Message;
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
			
			ReadMessagesString = "RX: " + GetBytesString(recievedResponseMessage);
			
			if (IsErrorFound(recievedResponseMessage[1]) == false)
			{
				if (CheckResponse(recievedResponseMessage))
				{
					//convert response raw data to be humen understand value
					for (int i = 0; i < (recievedResponseMessage.Length - 5) / 2; i++)
					{
						// With the 8-byte reply this loop runs once, taking bytes 3 and 4, so
						// responseValues needs at least one element.
						responseValues[i] = recievedResponseMessage[2 * i + 3];
						responseValues[i] <<= 8;
						responseValues[i] += recievedResponseMessage[2 * i + 4];
					}
					
					//check response message length for writing coil/register
					if (recievedResponseMessage.Length >= 8)
					{
						//match the echoed start address (bytes 2-3) with the request's
						short msgBit15Values = recievedResponseMessage[2];
						short msgBit16Values = recievedResponseMessage[3];
						
						// The request here is always at least 9 bytes, so this test holds.
						if (sendRequestMessage.Length >= 8)
						{
							if ((msgBit15Values == sendRequestMessage[2])
							    && (msgBit16Values == sendRequestMessage[3]))
							{
								resultValue = true;
								modbusStatus = "Write successful";
							}
							else
							{
								modbusStatus = "Write Failed. Response not the same from request data.";
								ErrorMessageLog += System.Environment.NewLine + modbusStatus;
								resultValue = false;
							}
						}
					}
					else
					{
						modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
						ErrorMessageLog += System.Environment.NewLine + modbusStatus;
						resultValue = false;
					}
					return resultValue;
				}
				else
				{
					modbusStatus = "CRC error";
					ErrorMessageLog += System.Environment.NewLine + modbusStatus;
					return false;
				}
			}
			else
			{
				modbusStatus = ModbusException.IdentifyError(recievedResponseMessage[2]);
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
		}
		else
		{
			modbusStatus = "Serial port not open";
			ErrorMessageLog += System.Environment.NewLine + modbusStatus;
			return false;
		}
	}
	
	/// <summary>
	/// Request var length data from data memory
	/// </summary>
	/// <param name="address"></param>
	/// <param name="recordFileParameters"></param>
	/// <param name="responseValues"></param>
	/// <returns></returns>
	public bool Func20_ReadFileRecord(  byte address, byte byteCount
	                                  , RecordFile[] recordFileParameters
	                                  , ref short[] responseValues)
	{
		SendMessagesString = string.Empty;
		ErrorMessageLog = string.Empty;
		modbusStatus = string.Empty;
		
		if (CytaLio.Communication.IsConnected)
		{
			bool resultValue = true;
			// The reply carries, per record, a length byte, a reference-type byte and two bytes
			// per register, plus 5 framing bytes, so CheckResponse reads the CRC at its end.
			int responseLength = 5;
			if (recordFileParameters != null)
				foreach (RecordFile recordFile in recordFileParameters)
					responseLength += 2 + 2 * recordFile.Lenght;
			// Two records with Lenght 3 and 1 give 5 + (2 + 6) + (2 + 2) = 17 bytes.
			byte[] sendRequestMessage = new byte[8], recievedResponseMessage = new byte[responseLength];
			// The request is built from the record parameters by the RecordFile overload, with a
			// read byte count of seven per record.
			BuildMessage(address, (byte)ModBus2.FunctionCode.ReadFileRecord, recordFileParameters, ref sendRequestMessage);
			SendMessagesString = "TX: " + GetBytesString(sendRequestMessage);

			try
			{
				int retryCount = 0;

				do
				{
					modbusStatus = string.Empty;
					CytaLio.Communication.SendRequest(sendRequestMessage, ref recievedResponseMessage, ref modbusStatus);
					Console.WriteLine("Retries =" + retryCount + " | Communication Error: " + CytaLio.Communication.isError.ToString());
					retryCount++;
				} while (CytaLio.Communication.isError == true && retryCount < maxCommandRetry);
				
				if (CytaLio.Communication.isError == true)
					ErrorMessageLog += System.Environment.NewLine + CytaLio.Communication.tempErrorLog;
			}
			catch (Exception ex)
			{
				modbusStatus = "Error in read event: " + ex.Message;
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
			
			// As in SendRequest, the reply trace is appended to SendMessagesString.
			SendMessagesString += System.Environment.NewLine + "RX: " + GetBytesString(recievedResponseMessage);
			
			// The exception bit is not checked here. Only the CRC decides the result.
			if (CheckResponse(recievedResponseMessage))
			{
				// The registers of every record read, in order, each high byte first.
				List<short> values = new List<short>();
				// Byte 2 is the total data length. Each sub-response starts with its length byte
				// L, then a reference byte, then L - 1 data bytes, and the next one starts at
				// index + L + 1. For L = 7 at index 3, the words are read at 5, 7 and 9, giving
				// three values, and the next record starts at 11.
				for (int index = 3; index < 3 + recievedResponseMessage[2]; index += recievedResponseMessage[index] + 1)
					for (int i = index + 2; i + 1 <= index + recievedResponseMessage[index]; i += 2)
						values.Add((short)((recievedResponseMessage[i] << 8) | recievedResponseMessage[i + 1]));
				// The caller's array is replaced, so its original size does not matter.
				responseValues = values.ToArray();
				resultValue = true;
				modbusStatus = "Request successful";
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return resultValue;
			}
			else
			{
				modbusStatus = "CRC error";
				ErrorMessageLog += System.Environment.NewLine + modbusStatus;
				return false;
			}
		}
		else
		{
			modbusStatus = "Serial port not open";
			ErrorMessageLog += System.Environment.NewLine + modbusStatus;
			return false;
		}
	}

	//------------------------------- User Defined ---------------------
	/// <summary>
	/// Convert byte data into 16 bit hex value
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
	public static ushort ConvertDataByteToHex(byte[] data)
	{
		// data[0] is the high byte and data[1] the low one, and any further bytes are ignored.
		// {0x00, 0x01} gives 1, and an array shorter than two bytes throws.
		ushort lowValue = data[1];
		ushort hightValue = (ushort)(data[0]);
		hightValue <<= 8;
		ushort returnValue = (ushort)(hightValue | lowValue);
		return returnValue;
	}

    }
}
