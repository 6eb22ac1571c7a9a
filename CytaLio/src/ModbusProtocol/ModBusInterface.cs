namespace CytaLio.ModbusProtocol
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    public partial class ModBusInterface
    {

        
        /// <summary>
        /// The values match the Modbus function-code byte sent on the wire, except
        /// DirectSerialWrite. Write uses that value to send a raw frame with no function byte.
        /// </summary>
        public enum FunctionCode : byte
        {
            /// <summary>
            /// Direct serial write with register address and raw data bytes.
            /// </summary>
            DirectSerialWrite = 0,
            /// <summary>
            /// Function code 03 Read Holding registers.
            /// </summary>
            ReadHoldingRegisters = 3,
            /// <summary>
            /// Function code 04 Read  Input Registers.
            /// </summary>
            ReadInputRegister = 4,
            /// <summary>
            /// Function code 05 Write Single Coil.
            /// </summary>
            WriteSingleCoil = 5,
            /// <summary>
            /// Function code 06 Write Single Register.
            /// </summary>
            WriteSingleRegister = 6,
            /// <summary>
            /// Function code 16 Write Multiple Registers.
            /// </summary>
            WriteMultipleRegister = 16,
            /// <summary>
            /// Function code 20 Read File Records.
            /// </summary>
            ReadFileRecord = 0x14,
            /// <summary>
            /// Function code 21 Write File Records.
            /// </summary>
            WriteFileRecord = 0x15
        }

        public enum DataAccess
        {
            /// <summary>
            /// Input Discrete
            /// </summary>
            Input_Discrete = 0,
            /// <summary>
            /// Coils
            /// </summary>
            Coils = 1,
            /// <summary>
            /// Input Register
            /// </summary>
            Input_Registers = 2,
            /// <summary>
            /// Holding Register
            /// </summary>
            Holding_Registers = 3
        }

        public string modbusStatus;

        public bool IsConnected = false;
        /// <summary>
        /// true if data is ready to read
        /// </summary>
        public bool blnDataReady = false;
        private bool blnTimeOut = false;

        /// <summary>
        /// Intial how many retires command will be issue
        /// </summary>
        public int maxCommandRetry = 10;

        /// <summary>
        /// Messages that send to the port.
        /// </summary>
        public string SendMessagesString = string.Empty;

        /// <summary>
        /// Messages that receive from the port.
        /// </summary>
        public string ReadMessagesString = string.Empty;

        /// <summary>
        /// Error log of message and communication error
        /// </summary>
        public string ErrorMessageLog = string.Empty;

        public ModBusInterface()
        {

        }
        //Destructor
        ~ModBusInterface()
        {

        }

        //Accessor that gets/sets the maximum retry of command
        public int RetryLimit
        {
            get { return maxCommandRetry; }
            set {
                    // No range check is done here. A value of 0 or less still allows one attempt
                    // per call.
                    maxCommandRetry = value; 
                }
        }

        ///<summary>
        /// Calculate CRC
        ///</summary>
        private void GetCRC(byte[] message, ref byte[] CRC)
        {
            ushort CRCFull = 0xFFFF;
            byte CRCHigh = 0xFF, CRCLow = 0xFF;
            char CRCLSB;
            // The last two bytes are left out of the CRC, so every caller must pass a buffer whose
            // final two bytes are reserved for the CRC. For an 8-byte request only bytes 0..5 are
            // covered. CheckResponse depends on the same rule to check a received frame.
            for (int i = 0; i < (message.Length) - 2; i++)
            {
                // This is the Modbus CRC-16: start value 0xFFFF, each byte XORed into the low end,
                // then eight right shifts with the reflected polynomial 0xA001 applied whenever a
                // 1 bit is shifted out.
                CRCFull = (ushort)(CRCFull ^ message[i]);

                for (int j = 0; j < 8; j++)
                {
                    CRCLSB = (char)(CRCFull & 0x0001);
                    // The & 0x7FFF keeps bit 15 clear after the shift, so no sign bit can be
                    // carried in before the polynomial XOR.
                    CRCFull = (ushort)((CRCFull >> 1) & 0x7FFF);

                    if (CRCLSB == 1)
                        CRCFull = (ushort)(CRCFull ^ 0xA001);
                }
            }
            CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            // The CRC goes out low byte first: CRC[0] holds the low byte and CRC[1] the high byte,
            // and every builder writes CRC[0] to Length-2 and CRC[1] to Length-1 to match.
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF); 
        }

        ///<summary>
        ///Build MODBUS Serial message with address and function code only
        ///</summary>
        private void BuildMessage(byte address, byte type, ref byte[] message)
        {
            //Array to received CRC bytes
            byte[] CRC = new byte[2];

            //Add addresss & function code to the message      
            message = new byte[4];
            message[0] = address;
            message[1] = type;

            //Get CRC
            GetCRC(message, ref CRC);

            message[message.Length - 1] = CRC[1];
            message[message.Length - 2] = CRC[0];
        }

        ///<summary>
        ///Build direct serial write message with address, register address and data bytes
        ///</summary>
        private void BuildMessage(byte address, ushort regAddress, byte[] dataBytes, ref byte[] message)
        {
            //Array to received CRC bytes
            byte[] CRC = new byte[2];

            // A list is used because the frame length depends on dataBytes. Assigning message a
            // new byte[4] first has no effect, because it is replaced at the end.
            List<byte> listMessage = new List<byte>();

            //Add addresss & register address to the message
            message = new byte[4];
            // This frame has no function-code byte: address, register address high, register
            // address low, raw data, then CRC.
            listMessage.Add(address);
            listMessage.Add((byte)(regAddress >> 8));
            listMessage.Add((byte)regAddress);

            //if data bytes available add to list
            if (dataBytes != null)
            {
                listMessage.AddRange(dataBytes);
            }
            
            //Add 2 empty bytes for new CRC.
            listMessage.Add(0);
            listMessage.Add(0);

            //Get CRC
            GetCRC(listMessage.ToArray(), ref CRC);

            //Replace the two  bytes with correct crc in sequence
            listMessage[listMessage.Count - 1] = CRC[1];
            listMessage[listMessage.Count - 2] = CRC[0];

            //convert back to array
            message = listMessage.ToArray();
        }

        ///<summary>
        ///Build file record message [20] Read File Records and [21] Write File Records
        ///</summary>
        private void BuildMessage(byte address, byte type, List<RecordFile> recordFileParameter, ref byte[] message)
        {
            //Array to received CRC bytes
            byte[] CRC = new byte[2];
            byte byteCount = 7;

            List<byte> listMessage = new List<byte>();

            //Add addresss & function code to the message
            listMessage.Add(address);
            listMessage.Add(type);

            // With a null list the frame carries only address, function code and CRC, with no byte
            // count.
            if (recordFileParameter != null)
            {
                if (type == (byte)FunctionCode.ReadFileRecord)
                {
                    //byte count
                    //Modbus byte count = 7 * numbers of sub request
                    byteCount = (byte)(recordFileParameter.Count * 7);
                    listMessage.Add(byteCount);

                    foreach (RecordFile recFile in recordFileParameter)
                    {
                        listMessage.AddRange(recFile.GetRecordParameterDataForReadRecord());
                    }
                }
                else if (type == (byte)FunctionCode.WriteFileRecord)
                { 
                    byteCount = 0;
                    List<byte> dataParameter = new List<byte>();

                    //Calculate Byte Count
                    //Modbus byte count = numbers of parameter buffer sent * 2 + sub request * 7
                    foreach (RecordFile recFile in recordFileParameter)
                    {
                        // For function 21 each sub-request is a 7-byte header plus Lenght
                        // registers of 2 bytes each. For example, Lenght 3 gives 13. The running
                        // byte total wraps past 255.
                        byteCount += (byte)(recFile.Lenght * 2 + 7);
                        dataParameter.AddRange(recFile.GetRecordParameterDataForWriteRecord());
                    }

                    // The byte count has to be known before the data, so the data is collected
                    // first and appended after the count byte.
                    listMessage.Add(byteCount);
                    listMessage.AddRange(dataParameter);
                }

            }

            //Add 2 empty bytes for new CRC.
            listMessage.Add(0);
            listMessage.Add(0);

            //Get CRC
            GetCRC(listMessage.ToArray(), ref CRC);

            //Replace the two  bytes with correct crc in sequence
            listMessage[listMessage.Count - 1] = CRC[1];
            listMessage[listMessage.Count - 2] = CRC[0];

            //convert back to array
            message = listMessage.ToArray();
        }

        ///<summary>
        ///Build Read or Write Single Register function message [03] Read Holding Register, [06]Write holding register and [04] Read Input Register
        ///</summary>
        private void BuildMessage(byte address, byte type, ushort start, ushort registers, ref byte[] message)
        {
            //Array to received CRC bytes
            byte[] CRC = new byte[2];

            
                //Add addresss & function code to the message
                message = new byte[8];
                message[0] = address;
                message[1] = type;

                //Add start of read registers
                message[2] = (byte)(start >> 8);
                message[3] = (byte)start;


            //read multi quantiy or write single register

                message[4] = (byte)(registers >> 8);
                message[5] = (byte)registers;



            //Get CRC
            GetCRC(message, ref CRC);

            //Change CRC 
            message[message.Length - 1] = CRC[1];
            message[message.Length - 2] = CRC[0];
        }

        ///<summary>
        ///Build Write Multi Register function message [16] Write Multi register
        ///</summary>
        private void BuildMessage(byte address, byte type, ushort start, ushort outputQuantity, ushort[] registerValue, ref byte[] message)
        {
            //Array to received CRC bytes
            byte[] CRC = new byte[2];
            // byteCount is two bytes per register and is cast to byte, so it wraps once
            // outputQuantity goes above 127. For example, 2 registers give 4, and the frame is 7
            // header bytes + 4 data bytes + 2 CRC bytes = 13.
            byte byteCount = (byte)(outputQuantity * (byte)2);

            
            ////Add addresss & function code to the message
            //For function 16 the request is different from Function 03 & 04
            //message lenght = 9 + byte counts
            message = new byte[9 + byteCount];
            // Register data starts at byte 7, after address, function, start (2 bytes), quantity
            // (2 bytes) and the byte-count byte.
            int messageIndex = 7;

            //First 6 bytes of the message similar to function 03, 04,06
            message[0] = address;
            message[1] = type;

            //Add start of read registers
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            //2 Bytes of Outputs to Be Written (Number of Registers * 2)
            message[4] = (byte)(outputQuantity >> 8);
            message[5] = (byte)outputQuantity;

            //Byte Count	1 Byte was ADDED.
            message[6] = byteCount;
            
            if (registerValue != null)
            {
                // Func16 sends no frame when registerValue holds fewer values than outputQuantity.
                if (registerValue.Length >= outputQuantity)
                {
                    for (int i = 0; i < outputQuantity; i++)
                    {
                        ushort value = registerValue[i];
                        // Each register is written big-endian, high byte first, as Modbus
                        // requires.
                        message[messageIndex] = (byte)(value >> 8);
                        message[messageIndex + 1] = (byte)(value);
                        messageIndex += 2;
                    }
                }
            }
            else
            {
                registerValue = new ushort[outputQuantity];
                for (int i = 0; i < outputQuantity; i++)
                {
                    ushort value = registerValue[i];
                    message[messageIndex] = (byte)(value >> 8);
                    message[messageIndex + 1] = (byte)(value);
                    messageIndex += 2;
                }
            }


            //Get CRC
            GetCRC(message, ref CRC);

            //Change CRC 
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
        }

        ///<summary>
        ///Build Dynamic length Function for Config Device[68] 
        ///</summary>
        private void BuildMessage(byte address, byte type, ushort[] configCode, ushort configValue, ref byte[] message)
        {
            //Array to received CRC bytes
            byte[] CRC = new byte[2];
            List<byte> listMessage = new List<byte>();

            //Add addresss & function code to the message
            listMessage.Add(address);
            listMessage.Add(type);

            // add config code and value if in Comfiguration function [68]
            if (type == 0x44)
            {
                if (configCode != null)
                {
                    foreach (ushort codes in configCode)
                    {
                        listMessage.Add((byte)(codes >> 8));
                        listMessage.Add((byte)(codes));
                    }
                }
                listMessage.Add((byte)(configValue >> 8));
                listMessage.Add((byte)(configValue));
            }

            //Fill CRC with Zero value
            listMessage.Add(0);
            listMessage.Add(0);

            //Calculate CRC based on the current
            GetCRC(listMessage.ToArray(), ref CRC);

            listMessage[listMessage.Count - 1] = CRC[1];
            listMessage[listMessage.Count - 2] = CRC[0];

            //Change CRC 
            message = listMessage.ToArray();
        }

        ///<summary>
        /// Build Write Multiple Coils message [15]
        ///</summary>
        private void BuildMessage(byte address, byte type, ushort start, ushort outputQuantity, byte byteCount, byte[] outputValue, ref byte[] message)
        {
            //Array to received CRC bytes
            byte[] CRC = new byte[2];

            //Add addresss & function code to the message
            message = new byte[9 + byteCount];
            message[0] = address;
            message[1] = type;
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(outputQuantity >> 8);
            message[5] = (byte)outputQuantity;
            message[6] = byteCount;

            //Fill Output value
            int messageIndex = 7;
            for (int i = 0; i < byteCount; i++)
            {
                message[messageIndex + i] = outputValue[i];
            }


            //Get CRC
            GetCRC(message, ref CRC);

            //Change CRC 
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
        }

        ///<summary>
        /// Checks response validity.
        ///</summary>
        private bool CheckResponse(byte[] response)
        {
            byte[] CRC = new byte[2];

            // The CRC is recomputed over everything except the last two bytes of the whole receive
            // buffer. The buffer must therefore be exactly the frame length; any slack bytes at
            // the end would be treated as the CRC.
            GetCRC(response, ref CRC);

            //Compare calculated CRC with CRC received. 
            if (CRC[0] == response[response.Length - 2] && CRC[1] == response[response.Length - 1])
                return true;
            else
                return false;
        }

        private string GetBytesString(byte[] bytesValue)
        {
            string returnString = string.Empty;

            if (bytesValue.Length != 0)
            {
                foreach (byte value in bytesValue)
                {
                    // Each byte is rendered as two uppercase hex digits followed by a space. For
                    // example, { 0x0A, 0xFF } gives "0A FF ".
                    returnString = returnString + (value.ToString("X").PadLeft(2, '0') + " ");
                }
            }

            return returnString;
        }

        private bool IsErrorFound(byte functionCode)
        {
            //identify error bit only
            int bitno = 7;

            // bitno is fixed at 7, so this range check cannot fire as written. It only matters if
            // bitno is ever made a parameter.
            if ((bitno < 0) || (bitno > 7))
            {
                throw new ArgumentOutOfRangeException("bitNumber", bitno, "bitNumber must be 0..7");
            }

            // An exception reply sets the high bit of the echoed function code. For example, a
            // failed function 03 comes back as 0x83, and byte 2 then holds the exception code that
            // callers pass to ModbusException.IdentifyError.
            return (functionCode & (1 << bitno)) != 0;
        }

        ///<summary>
        ///Generic Function 
        ///</summary>
        public bool SendRequest(byte address, ModBusInterface.FunctionCode functionCode, ushort startAddress, ushort quantityRegister, ref short[] responseValues)
        {
            //Init or set default value
            SendMessagesString = string.Empty;
            ErrorMessageLog = string.Empty;
            modbusStatus = string.Empty;

            if (DataCom.IsConnected)
            {
                //Set the default to true
                bool bFlag = true;

                //Array with message, include address
                byte[] message = new byte[8];
                // The expected reply is address, function, byte count, 2 bytes per register, then
                // 2 CRC bytes, so 5 + 2n. For example, 10 registers give 25 bytes. The buffer size
                // matters because CheckResponse reads the CRC from its end.
                byte[] returnResponse = new byte[5 + (2 * quantityRegister)];

                //During function code 5 return length of 8
                if (functionCode == FunctionCode.WriteSingleCoil || functionCode == ModBusInterface.FunctionCode.WriteSingleRegister)
                    returnResponse = new byte[8];
                

                //Calculate message, pass by ref
                BuildMessage(address, (byte)functionCode, startAddress, quantityRegister, ref message);

                SendMessagesString = "TX: " + GetBytesString(message);

                //Send and receive response
                try
                {
                    // Single exchanges wait the link's configured reply time; the file-record read
                    // passes 500 instead.
                    DataCom.SendRequest(message, ref returnResponse, ref modbusStatus, DataCom.TimeRWIntervalms);
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    ErrorMessageLog = ErrorMessageLog +
                                            Environment.NewLine + modbusStatus;
                    return false;
                }

                // Here the RX line is appended to SendMessagesString, while the Func03/04/05/06/16
                // paths put it in ReadMessagesString.
                SendMessagesString = SendMessagesString +
                                            Environment.NewLine + "RX: " + GetBytesString(returnResponse);

                if (DataCom.isError)
                    ErrorMessageLog = ErrorMessageLog +
                                            Environment.NewLine + DataCom.tempErrorLog;

                //analyze the response
                //Byte 2: Shl 7,eg 7th bit, Error code = 1
                if (IsErrorFound(returnResponse[1]) == false)
                {
                    //Check response CRC passed
                    if (CheckResponse(returnResponse))
                    {
                        //Convert byte in returnResponse to value in responseValues. 2 bytes are combine to be one number 
                        for (int i = 0; i < (returnResponse.Length - 5) / 2; i++)
                        {
                            // The two data bytes are combined big-endian into a short. A high byte
                            // of 0x80 or more gives a negative value. responseValues must already
                            // hold at least (Length-5)/2 elements.
                            responseValues[i] = returnResponse[2 * i + 3];
                            responseValues[i] <<= 8;
                            responseValues[i] += returnResponse[2 * i + 4];
                        }

                        if ((functionCode == FunctionCode.WriteSingleCoil) ||
                            (functionCode == FunctionCode.WriteSingleRegister))
                        {

                            //hex =  A5 01 00 06 48 3B
                            //Onboard Loopback Cable = can read response 8 bytes,0, 1,6,12,13
                            //External Loopback cable = canot read response 8 bytes
                            if (returnResponse.Length >= 8)
                            {
                                short returnResponseValue0 = returnResponse[6];
                                short returnResponseValue1 = returnResponse[7];

                                if (message.Length >= 8)
                                {    
                                    if (returnResponseValue0 == message[6] && returnResponseValue1 == message[7])
                                    {
                                        bFlag = true;
                                        modbusStatus = "Write successful";
                                    }
                                    else
                                    {
                                        modbusStatus = "Write Failed. Response not the same from responce data.";
                                        ErrorMessageLog = ErrorMessageLog +
                                                    Environment.NewLine + modbusStatus;
                                        bFlag = false;
                                    }

                                }
       
                            }
                            else
                            {
                                //hex =  A5 01 00 05 E0 01 A9 1F
                                modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
                                ErrorMessageLog = ErrorMessageLog +
                                                    Environment.NewLine + modbusStatus;
                                bFlag = false;
                            }
                        }

                        return bFlag;

                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                        return false;
                    }
                }
                else
                {
                    // After an exception reply, byte 2 is the Modbus exception code, not a byte
                    // count.
                    modbusStatus = ModbusException.IdentifyError(returnResponse[2]);
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                return false;
            }
        }


        ///<summary>
        ///[03]Read Holding Registers
        ///</summary>
        public bool Func03_ReadHoldingRegisters(byte address, ushort startAddress, ushort registerCount, ref byte[] responseValues)
        {
            //Init or set default value
            SendMessagesString = string.Empty;
            ErrorMessageLog = string.Empty;
            modbusStatus = string.Empty;

            if (DataCom.IsConnected)
            {
                //Array with message, include address
                byte[] request = new byte[8];
                byte[] returnResponse = new byte[5 + (2 * registerCount)];

                //Calculate message to request, pass by ref
                BuildMessage(address, (byte)ModBusInterface.FunctionCode.ReadHoldingRegisters, startAddress, registerCount, ref request);

                SendMessagesString = "TX: " + GetBytesString(request);

                //Send and receive response
                try
                {
                    int Retries = 0;
                    // The exchange runs at least once, even if maxCommandRetry is 0 or negative.
                    // It repeats while DataCom.isError is set, for at most maxCommandRetry
                    // attempts in total.
                    do
                    {
                        // modbusStatus is reset on each attempt, so only the last attempt's status
                        // survives.
                        modbusStatus = string.Empty ;
                        DataCom.SendRequest(request, ref returnResponse, ref modbusStatus, DataCom.TimeRWIntervalms);
                        Console.WriteLine("Retries =" + Retries + " | Communication Error: " + DataCom.isError +"| Response Lenght: "+ returnResponse.Length);
                        Retries++;
                    } while ((DataCom.isError == true) && (Retries < maxCommandRetry));
                    


                    // Only the error text of the final attempt is logged. If every retry failed,
                    // the code still goes on to parse whatever is in the buffer.
                    if (DataCom.isError)
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + DataCom.tempErrorLog;
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }

                ReadMessagesString = "RX: " + GetBytesString(returnResponse);

                //identify error bit only
                if (IsErrorFound(returnResponse[1]) == false)
                {
                    //Check response CRC passed
                    if (CheckResponse(returnResponse))
                    {
                        byte length = returnResponse[2];

                        // The declared byte count must fit inside the frame minus its 5 framing
                        // bytes. Otherwise the copy from offset 3 would run into the CRC or past
                        // the end.
                        if (length > returnResponse.Length - 5)
                        {
                            modbusStatus = "Invalid response length";
                            ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                            return false;
                        }

                        // responseValues is replaced by a new array sized to the reported byte
                        // count, so the caller's buffer size is irrelevant on success.
                        responseValues = new byte[length];

                        //Copy data bytes from returnResponse to responseValues
                        for (int i = 0; i < length; i++)
                        {
                            
                                responseValues[i] = returnResponse[i+3];
                        }

                        modbusStatus = "Read Successful";
                        return true;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                        return false;
                    }
                }
                else
                {
                    // After an exception reply the caller gets a zeroed buffer of 2 bytes per
                    // register requested, not the reply data.
                    responseValues = new byte[registerCount*2];
                    modbusStatus = ModbusException.IdentifyError(returnResponse[2]);
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                return false;
            }
        }


        ///<summary>
        ///[04]Read Input Register
        ///</summary>
        public bool Func04_ReadInputRegisters(byte address, ushort startAddress, ushort registerCount, ref byte[] responseValues)
        {
            //Init or set default value
            SendMessagesString = string.Empty;
            ErrorMessageLog = string.Empty;
            modbusStatus = string.Empty;

            if (DataCom.IsConnected)
            {
                //Array with message, include address
                byte[] request = new byte[8];
                byte[] returnResponse = new byte[5 + (2 * registerCount)];

                //Calculate message to request, pass by ref
                BuildMessage(address, (byte)ModBusInterface.FunctionCode.ReadInputRegister, startAddress, registerCount, ref request);

                SendMessagesString = "TX: " + GetBytesString(request);

                //Send and receive response
                try
                {
                    int Retries = 0;
                    do
                    {
                        modbusStatus = string.Empty;
                        DataCom.SendRequest(request, ref returnResponse, ref modbusStatus, DataCom.TimeRWIntervalms);
                        Console.WriteLine("Retries =" + Retries + " | Communication Error: " + DataCom.isError);
                        Retries++;
                    } while ((DataCom.isError == true) && (Retries < maxCommandRetry));


                    if (DataCom.isError)
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + DataCom.tempErrorLog;
                }
                catch (Exception ex)
                {
                    // This catch sets only modbusStatus and, unlike the other functions, appends
                    // nothing to ErrorMessageLog.
                    modbusStatus = "Error in read event: " + ex.Message;
                    return false;
                }

                ReadMessagesString = "RX: " + GetBytesString(returnResponse);

                //identify error bit only
                if (IsErrorFound(returnResponse[1]) == false)
                {
                    //Check response CRC passed
                    if (CheckResponse(returnResponse))
                    {
                        byte length = returnResponse[2];

                        if (length > returnResponse.Length - 5)
                        {
                            modbusStatus = "Invalid response length";
                            ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                            return false;
                        }

                        responseValues = new byte[length];

                        //Copy data bytes from returnResponse to responseValues
                        for (int i = 0; i < length; i++)
                        {
                                responseValues[i] = returnResponse[i + 3];
                        }

                        modbusStatus = "Read Successful";
                        return true;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                        return false;
                    }
                }
                else
                {
                    modbusStatus = ModbusException.IdentifyError(returnResponse[2]);
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }

            }
            else
            {
                modbusStatus = "Serial port not open";
                ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                return false;
            }
        }


        ///<summary>
        ///[05]Write Single Coil
        ///</summary>
        public bool Func05_WriteSingleCoil(byte address, ushort outputAddress, ushort outputValue, ref short[] responseValues)
        {
            //Init or set default value
            SendMessagesString = string.Empty;
            ErrorMessageLog = string.Empty;
            modbusStatus = string.Empty;

            //Default = response == request
            bool bFlag = true;

            if (DataCom.IsConnected)
            {
                //Array, include address
                byte[] request = new byte[8];

                // Function 05 always gets an 8-byte echo, so the buffer is fixed at that length.
                byte[] returnedResponse = new byte[8];

                //Calculate message, pass by ref
                BuildMessage(address,(byte)ModBusInterface.FunctionCode.WriteSingleCoil, outputAddress, outputValue, ref request);

                SendMessagesString = "TX: " + GetBytesString(request);
                int Retries = 0;
                //Send and receive response
                try
                {
                    do
                    {
                        modbusStatus = string.Empty;
                        DataCom.SendRequest(request, ref returnedResponse, ref modbusStatus, DataCom.TimeRWIntervalms);
                        Console.WriteLine("Retries =" + Retries + " | Communication Error: " + DataCom.isError);
                        Retries++;
                    } while ((DataCom.isError == true) && (Retries < maxCommandRetry));


                    if (DataCom.isError)
                        ErrorMessageLog = ErrorMessageLog +
                                        Environment.NewLine + DataCom.tempErrorLog;
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }

                ReadMessagesString = "RX: " +GetBytesString(returnedResponse);

                //identify error bit only
                if (IsErrorFound(returnedResponse[1]) == false)
                {
                    //Check response CRC passed
                    //Check response
                    if (CheckResponse(returnedResponse))
                    {
                        // The reply counts only when bytes 6 and 7 equal those of the request; see
                        // the CRC-echo note in SendRequest.
                        if (returnedResponse.Length >= 8)
                        {
                            short returnResponseValue0 = returnedResponse[6];
                            short returnResponseValue1 = returnedResponse[7];

                            if (request.Length >= 8)
                            {    
                                if (returnResponseValue0 == request[6] && returnResponseValue1 == request[7])
                                {
                                    bFlag = true;
                                    modbusStatus = "Write successful";
                                }
                                else
                                {
                                    modbusStatus = "Write Failed. Response not the same from request data.";
                                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                                    bFlag = false;
                                }

                            }

                        }
                        else
                        {
                            modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
                            ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                            bFlag = false;
                        }
                        return bFlag;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                        return false;
                    }
                }
                else
                {
                    modbusStatus = ModbusException.IdentifyError(returnedResponse[2]);
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                return false;
            }
        }

        ///<summary>
        ///[06]Write Single Register
        ///</summary>
        public bool Func06_WriteSingleRegister(byte address, ushort registerAddress, ushort registerValue, ref short[] responseValues)
        {
            //Init or set default value
            SendMessagesString = string.Empty;
            ErrorMessageLog = string.Empty;
            modbusStatus = string.Empty;

            //Default = response == request
            bool bFlag = true;

            if (DataCom.IsConnected)
            {
                //Array, include address
                byte[] request = new byte[8];

                byte[] returnedResponse = new byte[8];

                //Calculate message, pass by ref
                BuildMessage(address, (byte)ModBusInterface.FunctionCode.WriteSingleRegister, registerAddress, registerValue, ref request);

                SendMessagesString = "TX: " + GetBytesString(request);

                //Send and receive response
                try
                {
                   int Retries = 0;

                    do
                    {
                        modbusStatus = string.Empty;
                        DataCom.SendRequest(request, ref returnedResponse, ref modbusStatus, DataCom.TimeRWIntervalms);

                        Console.WriteLine("Retries =" + Retries + " | Communication Error: " + DataCom.isError);
                        Retries++;
                    } while ((DataCom.isError == true) && (Retries < maxCommandRetry));

                    if (DataCom.isError)
                        ErrorMessageLog = ErrorMessageLog +
                                        Environment.NewLine + DataCom.tempErrorLog;
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }

                ReadMessagesString = "RX: " + GetBytesString(returnedResponse);

                //identify error bit only
                if (IsErrorFound(returnedResponse[1]) == false)
                {
                    //Check response CRC passed
                    //Check response
                    if (CheckResponse(returnedResponse))
                    {
                        if (returnedResponse.Length >= 8)
                        {
                            short returnResponseValue0 = returnedResponse[6];
                            short returnResponseValue1 = returnedResponse[7];

                            if (request.Length >= 8)
                            {    
                                if (returnResponseValue0 == request[6] && returnResponseValue1 == request[7])
                                {
                                    bFlag = true;
                                    modbusStatus = "Write successful";
                                }
                                else
                                {
                                    modbusStatus = "Write Failed. Response not the same from request data.";
                                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                                    bFlag = false;
                                }

                            }

                        }
                        else
                        {
                            modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
                            ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                            bFlag = false;
                        }
                        return bFlag;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                        return false;
                    }
                }
                else
                {
                    modbusStatus = ModbusException.IdentifyError(returnedResponse[2]);
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                return false;
            }
        }
        /// <summary>
        /// write a bytes to modbus unit. length only reply the CRC.
        /// </summary>
        public bool DirectSerialWrite(byte address, ushort regAddress, byte[] dataBytes, ref short[] responseValues)
        {
            //Init or set default value
            SendMessagesString = string.Empty;
            ErrorMessageLog = string.Empty;
            modbusStatus = string.Empty;

            //Default = response == request
            bool bFlag = true;

            if (DataCom.IsConnected)
            {
                //Array, include address
                byte[] message = new byte[8];

                // The expected reply is sized as 5 + dataBytes.Length, the same as the request:
                // address, 2 register-address bytes, data and 2 CRC bytes. dataBytes must not be
                // null here, even though BuildMessage accepts null.
                byte[] returnResponse = new byte[5 + (dataBytes.Length)];

                //Calculate message, pass by ref
                BuildMessage(address, regAddress, dataBytes, ref message);

                SendMessagesString = "TX: " + GetBytesString(message);

                //Send and receive response
                try
                {
                   int Retries = 0;

                    do
                    {
                        modbusStatus = string.Empty ;
                        DataCom.SendRequest(message, ref returnResponse, ref modbusStatus, DataCom.TimeRWIntervalms);
                        Console.WriteLine("Retries =" + Retries + " | Communication Error: " + DataCom.isError);
                        Retries++;
                    } while ((DataCom.isError == true) && (Retries < maxCommandRetry));

                    if (DataCom.isError)
                        ErrorMessageLog = ErrorMessageLog +
                                        Environment.NewLine + DataCom.tempErrorLog;
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }

                ReadMessagesString = "RX: " + GetBytesString(returnResponse);

                // Byte 1 echoes the register address high byte, which is no exception flag when it
                // matches the request's.
                if (returnResponse[1] == message[1] || IsErrorFound(returnResponse[1]) == false)
                {
                    //Check response CRC passed
                    if (CheckResponse(returnResponse))
                    {
                        // Only the CRC is checked here; the returned content is not compared to
                        // the request. "Write successful" is also written to ErrorMessageLog.
                        bFlag = true;
                        modbusStatus = "Write successful";
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                        return bFlag;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                        return false;
                    }
                }
                else
                {
                    modbusStatus = ModbusException.IdentifyError(returnResponse[2]);
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                return false;
            }
        }

        ///<summary>
        ///[16]Write Multi Register
        ///</summary>
        public bool Func16_WriteMultipleRegister(byte address, ushort registerAddress, ushort quantityOfRegister, ushort[] registerValue, ref short[] responseValues)
        {
            SendMessagesString = string.Empty;
            ErrorMessageLog = string.Empty;
            modbusStatus = string.Empty;

            //Default = response == request
            bool bFlag = true;

            // Fewer values than registers would write zeros to the rest, so nothing is sent.
            if (registerValue != null && registerValue.Length < quantityOfRegister)
            {
                modbusStatus = "Write Failed. Fewer register values than the quantity.";
                ErrorMessageLog = ErrorMessageLog + Environment.NewLine + modbusStatus;
                return false;
            }

            if (DataCom.IsConnected)
            {
                //Array with 9+byteCount
                byte[] message = new byte[8];

                // A function 16 reply is 8 bytes: address, function, start address (2 bytes),
                // quantity (2 bytes), CRC (2 bytes).
                byte[] returnResponse = new byte[8];

                //Calculate request, pass by ref
                BuildMessage(address, (byte)ModBusInterface.FunctionCode.WriteMultipleRegister, registerAddress, quantityOfRegister, registerValue, ref message);

                SendMessagesString = "TX: " + GetBytesString(message);

                //Send and receive response
                try
                {
                   int Retries = 0;

                    do
                    {
                        modbusStatus = string.Empty;
                        DataCom.SendRequest(message, ref returnResponse, ref modbusStatus, DataCom.TimeRWIntervalms);
                        Console.WriteLine("Retries =" + Retries + " | Communication Error: " + DataCom.isError);
                        Retries++;
                    } while ((DataCom.isError == true) && (Retries < maxCommandRetry));
    
                    if (DataCom.isError)
                        ErrorMessageLog = ErrorMessageLog +
                                        Environment.NewLine + DataCom.tempErrorLog;
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }

                ReadMessagesString = "RX: " + GetBytesString(returnResponse);
                //hex =  A5 01 00 05 E0 01 29 CF
                //Onboard Loopback Cable = can read response 8 bytes,0, 1,2,3
                //External Loopback cable = canot read response 8 bytes
                //In Linux response 6 bytes
                //identify error bit only
                if (IsErrorFound(returnResponse[1]) == false)
                {
                    //Check response CRC passed
                    if (CheckResponse(returnResponse))
                    {
                        if (returnResponse.Length >= 8)
                        {
                            // Only the echoed start address (bytes 2-3) is compared. The echoed
                            // quantity is not checked.
                            short returnResponseValue0 = returnResponse[2];
                            short returnResponseValue1 = returnResponse[3];

                            if (message.Length >= 8)
                            {    
                                if (returnResponseValue0 == message[2] && returnResponseValue1 == message[3])
                                {
                                    bFlag = true;
                                    modbusStatus = "Write successful";
                                }
                                else
                                {
                                    modbusStatus = "Write Failed. Start address return value not received.";
                                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                                    bFlag = false;
                                }

                            }

                        }
                        else
                        {
                           
                            modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
                            ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                            bFlag = false;
                        }

                        return bFlag;

                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                        return false;
                    }
                }
                else
                {
                    modbusStatus = ModbusException.IdentifyError(returnResponse[2]);
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                return false;
            }
        }
        ///<summary>
        ///[20]Read Record File
        ///</summary>
        public bool Func20_ReadFileRecord(byte address, List<RecordFile> recordFileParameters, ref byte[] responseValues)
        {
            //Init or set default value
            SendMessagesString = string.Empty;
            ErrorMessageLog = string.Empty;
            modbusStatus = string.Empty;

            if (DataCom.IsConnected)
            {
                //modbus specification response length will be the data + CRC
                int requestLenthMax = 100;
                int requestNumbers = 1;

                //Sum the requested lengths of every record file
                if (recordFileParameters != null)
                {
                    // With a non-null list the totals restart from zero. With null, the defaults
                    // of 100 registers in one request size the buffer.
                    requestLenthMax = 0;
                    requestNumbers = 0;
                    foreach (RecordFile recFile in recordFileParameters)
                    {
                        requestLenthMax += recFile.Lenght;
                        requestNumbers += 1;
                    }
                }
                byte[] message = new byte[8];
                // The expected reply adds a length byte and a reference-type byte (2 bytes) per
                // sub-response on top of 2 bytes per register, plus 5 framing bytes. For example,
                // two records of Lenght 4 give 5 + 16 + 4 = 25.
                byte[] returnResponse = new byte[5 + ((2 * requestLenthMax) + (2 * requestNumbers))];

                //Calculate message to send, pass by ref
                BuildMessage(address, (byte)ModBusInterface.FunctionCode.ReadFileRecord, recordFileParameters, ref message);

                SendMessagesString = "TX: " + GetBytesString(message);

                //Send and receive response
                try
                {
                    int Retries = 0;

                    do
                    {
                        modbusStatus = string.Empty;
                        // File-record reads pass 500 instead of the link's reply time to DataCom.SendRequest.
                        DataCom.SendRequest(message, ref returnResponse, ref modbusStatus, 500);
                        Console.WriteLine("Retries =" + Retries + " | Communication Error: " + DataCom.isError);
                        Retries++;
                    } while ((DataCom.isError == true) && (Retries < maxCommandRetry));

                    if (DataCom.isError)
                        ErrorMessageLog = ErrorMessageLog +
                                        Environment.NewLine + DataCom.tempErrorLog;
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error in read event: " + ex.Message;
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }

                SendMessagesString = SendMessagesString +
                                            Environment.NewLine + "RX: " + GetBytesString(returnResponse);

                //identify error bit only
                if (IsErrorFound(returnResponse[1]) == false)
                {
                    int length = returnResponse[2];

                    IEnumerable<byte> testData = returnResponse.Skip(0).Take(length+2);

                    //Check response CRC passed
                    if (CheckResponse(returnResponse))
                    {
                        if (length > returnResponse.Length - 5)
                        {
                            modbusStatus = "Invalid response length";
                            ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                            return false;
                        }

                        // Data is copied from offset 2, so responseValues[0] is the reply byte
                        // count, followed by the sub-responses.
                        responseValues = new byte[length + 1];

                        //Copy data bytes from returnResponse to responseValues
                        for (int i = 0; i < length + 1; i++)
                        {
                            responseValues[i] = returnResponse[i + 2];
                        }

                        modbusStatus = "Read Successful";
                        return true;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                        return false;
                    }
                }
                else
                {
                    modbusStatus = ModbusException.IdentifyError(returnResponse[2]);
                    ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                    return false;
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                ErrorMessageLog = ErrorMessageLog +
                                                Environment.NewLine + modbusStatus;
                return false;
            }
        }

        /// <summary>
        /// Write request to modbus device. <c>writeFunctionCode</c> is the function code of modbus to call, 
        /// <c>address</c> is the modbus slave address, <c>registerAddress</c> is start register address,
        /// <c>writeData</c> contain the bytes array of data that being write to the modbus and <c>responseValues</c> is the return value of
        /// modbus device
        /// </summary>
        /// <param name="writeFunctionCode">Function Code type that want to write</param>
        /// <param name="address">Device modbus address</param>
        /// <param name="registerAddress">Start address of register</param>
        /// <param name="writeData">Byte array of data to be send to write</param>
        /// <param name="responseValues">Response of the modbus device</param>
        /// <returns>True if function code executed without error else false</returns>
        public bool Write(FunctionCode writeFunctionCode, byte address, ushort registerAddress, byte[] writeData, ref short[] responseValues)
        {
            bool functionResult = true;

            // Function codes not listed here are not sent and return false.
            if (writeFunctionCode == FunctionCode.WriteSingleRegister)
            {
                // writeData must hold at least 2 bytes. The first two are read big-endian as the
                // value, and any extra bytes are ignored.
                functionResult = Func06_WriteSingleRegister(address, registerAddress,ConvertDataByteToHex(writeData),ref responseValues);
            }
            else if (writeFunctionCode == FunctionCode.WriteSingleCoil)
            {
                functionResult = Func05_WriteSingleCoil(address, registerAddress, ConvertDataByteToHex(writeData), ref responseValues);
            }
            else if (writeFunctionCode == FunctionCode.WriteMultipleRegister)
            {
                // Function 16 is always sent with a quantity of 2, so writeData must supply 4
                // bytes, big-endian, two per register.
                functionResult = Func16_WriteMultipleRegister(address, registerAddress, 2, ConvertDataByteToHexArray(writeData), ref responseValues);
            }
            else if (writeFunctionCode == FunctionCode.DirectSerialWrite)
            {
                functionResult = DirectSerialWrite(address, registerAddress, writeData, ref responseValues);
            }
            else
            {
                functionResult = false;
            }
            return functionResult;
        }
        /// <summary>
        /// Read request from modbus device. <c>readFunctionCode</c> is the function code of modbus to call, 
        /// <c>address</c> is the modbus slave address, <c>startAddress</c> is start register address,
        /// <c>registerCount</c> is the number of register to be read and <c>responseValue</c> is the bytes of raw data return value of
        /// modbus device
        /// </summary>
        /// <param name="readFunctionCode">Function Code type that want to read</param>
        /// <param name="address">Device modbus address</param>
        /// <param name="startAddress">Start address of register</param>
        /// <param name="registerCount">Number of register to be read</param>
        /// <param name="responseValue">Bytes array of raw return value</param>
        /// <returns>True if function code executed without error else false</returns>
       public bool Read(FunctionCode readFunctionCode, byte address, ushort startAddress, ushort registerCount, ref byte[] responseValue)
        {
            bool functionResult = true;

            if (readFunctionCode == FunctionCode.ReadHoldingRegisters)
            {
                functionResult = Func03_ReadHoldingRegisters(address, startAddress, registerCount, ref responseValue);
            }
            else if (readFunctionCode == FunctionCode.ReadInputRegister)
            {
                functionResult = Func04_ReadInputRegisters(address, startAddress, registerCount, ref responseValue);
            }
            else if (readFunctionCode == FunctionCode.ReadFileRecord)
            {
            }
            return functionResult;
        }

        /// <summary>
        /// Read modbus register by block function code 03 depends on register count <c>registerCount</c>
        /// </summary>
        /// <param name="address">Modbus address</param>
        /// <param name="startAddress">Start of register address</param>
        /// <param name="registerCount">Number of registers</param>
        public ushort[] ReadBlockRegisters(byte address, ushort startAddress, ushort registerCount)
        {
            List<ushort> listRegisterValue = new List<ushort>();
            // This 256-byte array is only a placeholder; on success Func03 replaces it with an
            // array of the returned data length.
            byte[] responseValueBytes = new byte[256];

            //Get bytes return from Function 03. Read Holding Register
            if (Func03_ReadHoldingRegisters(address, startAddress, registerCount, ref responseValueBytes))
            {
                Console.WriteLine("Func03_ReadHoldingRegisters Return Byte Count: " +responseValueBytes.Length);
                if (responseValueBytes != null)
                {
                    if (responseValueBytes.Length > 0)
                    {
                        //Move by two bytes each that form a number
                        for (int i = 0; i + 1 < responseValueBytes.Length; i += 2)
                        {
                            // Each pair of bytes is combined big-endian into one register value.
                            // An odd trailing byte is dropped.
                            ushort highByte = responseValueBytes[i + 0];
                            ushort lowByte = responseValueBytes[i + 1];
                            highByte <<= 8;
                            ushort value = (ushort)(highByte | lowByte);

                            listRegisterValue.Add(value);
                        }
                    }
                }

                return listRegisterValue.ToArray();
            }else
                return listRegisterValue .ToArray();

        }

        /// <summary>
        /// Read request from modbus method. <c>address</c> is the modbus device  address, <c>recordFile</c> is the one <see cref="RecordFile"/> read request data in
        /// byte array format.
        /// </summary>
        /// <param name="address">Modbus Device Address</param>
        /// <param name="recordFile"><see cref="RecordFile"/> to be read</param>
        public ushort[] ReadSingleFileRecord(byte address, RecordFile recordFile)
        {
            List<ushort> listRegisterValue = new List<ushort>();

            byte[] responseValueBytes = new byte[256];
            List<RecordFile> recordFileParameters = new List<RecordFile>() { recordFile };
            // A null record returns an empty array without contacting the device.
            if (recordFile != null)
            {
                if (Func20_ReadFileRecord(address, recordFileParameters, ref responseValueBytes))
                {
                    if (responseValueBytes != null)
                    {
                        if (responseValueBytes.Length > 0)
                        {
                            // In the array filled by Func20, index 0 is the overall byte count,
                            // index 1 is this sub-response's length and index 2 is its reference
                            // type. Register data therefore starts at index 3.
                            byte parameterLength = responseValueBytes[0];
                            byte dataLenght = responseValueBytes[1];
                            //Address of first register
                            ushort expectedAddress = recordFile.RecordNumber;
                            // i runs up to the sub-response length and the array bound, taking 2
                            // bytes per register big-endian.
                            for (int i = 3; i <= dataLenght && i + 1 < responseValueBytes.Length; i += 2)
                            {
                                ushort highByte = responseValueBytes[i + 0];
                                ushort lowByte = responseValueBytes[i + 1];
                                highByte <<= 8;
                                ushort value = (ushort)(highByte | lowByte);

                                listRegisterValue.Add(value);
                                expectedAddress += 1;
                            }
                        }
                    }
                }
            }
            return listRegisterValue.ToArray();
        }

        /// <summary>
        /// Convert data bytes (2 bytes fixed) to hex value
        /// </summary>
        /// <param name="data">Two byte length value</param>
        /// <returns>Ushort of byte array value</returns>
        public static ushort ConvertDataByteToHex(byte[] data)
        {
            // data must hold at least 2 bytes; data[0] is the high byte. For example, { 0x12, 0x34
            // } gives 0x1234.
            ushort secondDataByte = data[1];
            ushort firstDataByte = data[0];
            firstDataByte <<= 8;

            return ((ushort)(firstDataByte | secondDataByte));
        }

        /// <summary>
        /// Convert data bytes (2 bytes fixed) total to hex array
        /// </summary>
        /// <param name="data">Two byte length value arrays</param>
        /// <returns>Array of Ushort </returns>
        public static ushort[] ConvertDataByteToHexArray(byte[] data)
        {
            List<ushort> conversionList = new List<ushort>();
            // Each pair of bytes becomes one value, high byte first. An odd final byte is ignored.
            // For example, 5 bytes give 2 values.
            int byteIdentifer = data.Length / 2;
            for (int i = 0; i < byteIdentifer; i++)
            {
                int index = i * 2;
                ushort firstDataByte = data[index];
                ushort secondDataByte = data[index + 1];
                firstDataByte <<= 8;

                conversionList.Add((ushort)(firstDataByte | secondDataByte));
            }
            return conversionList.ToArray();
        }

    }
}
