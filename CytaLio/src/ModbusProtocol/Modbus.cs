/*
 * Sends Modbus RTU requests over one serial port and decodes the replies. Open configures and
 * opens the shared SerialPort, and every send method needs it open or returns false with "Serial
 * port not open". Each send builds a request frame with a BuildMessage overload, which appends the
 * CRC from GetCRC. It then clears the port buffers, writes the frame and uses GetResponse to read
 * a reply whose size was fixed in advance from the function code, then checks it with
 * CheckResponse. Outcomes come back as a bool with a text in modbusStatus, and most sends also
 * leave a hex trace in SendMessagesString or ReadMessagesString.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;


namespace CytaLio.ModbusProtocol
{
    public class Modbus
    {

        /// <summary>
        /// Open sets this to true when it opens the port and to false when opening fails. Close
        /// leaves it as it was, and Open on a port that is already open does not touch it.
        /// </summary>
        public bool IsConnected = false;
        /// <summary>
        /// Rs485_DataReceived sets this when character data arrives. The send methods read their
        /// replies synchronously and never consult it.
        /// </summary>
        public bool blnDataReady = false;
        /// <summary>
        /// Holds the text of the last outcome. Every false return from the public methods writes
        /// the reason here first, but a successful register read in SendRequest leaves the previous
        /// text in place.
        /// </summary>
        public string modbusStatus;
        /// <summary>
        /// These are the byte values placed in the second byte of each frame. A reply whose second
        /// byte has bit 7 set, the code plus 0x80, is an exception reply.
        /// </summary>
        public enum FunctionCode : Byte { ReadCoils = 0x01, ReadDiscreteInputs = 0x02, ReadHoldingRegisters = 0x03, ReadInputRegister = 0x04, WriteSingleCoil = 0x05, WriteSingleRegister = 0x06, ReadExceptionStatus = 0x07, Diagnostic = 0x08, GetComEventCounter = 0x0B, GetComEventLog = 0x0C, WriteMultipleCoils = 0x0F, WriteMultipleRegister = 0x10, ReportSlaveID = 0x11, ReadFileRecord = 0x14, WriteFileRecord = 0x15, MaskWRiteRegister = 0x16, ReadWriteMultipleRegisters = 0x17, ReadFIFOqueue = 0x18, ReadDeviceInformation = 0x2B };

        public enum DataAccess : int { Input_Discrete = 0, Coils = 1, Input_Registers = 2, Holding_Registers = 3 };
        /// <summary>
        /// Every method on this instance uses this one port, and each request and reply runs
        /// synchronously on the calling thread. Calls on one instance must therefore not overlap,
        /// or their bytes would interleave on the line.
        /// </summary>
        SerialPort rs485 = new SerialPort();


        public Modbus()
        {
        }

        ~Modbus()
        {
        }

        bool blnTimeOut = false;

       


        /// <summary>
        /// The settings are applied only when the port is closed; if it is already open, the
        /// existing settings stay in force and the call still returns true. Both timeouts are 1000
        /// ms, so a blocked write, or a ReadByte waiting for a reply byte that never comes, throws
        /// TimeoutException after one second. The send methods catch that and return false.
        /// </summary>
        public bool Open(string portName, int baudRate, int databits, Parity parity, StopBits stopBits)
        {
            //ensure port isn't already opened:
            if (!rs485.IsOpen)
            {
                //assign desired settings to the serial port:
                rs485.PortName = portName;
                rs485.BaudRate = baudRate;
                rs485.DataBits = databits;
                rs485.Parity = parity;
                rs485.StopBits = stopBits;
                //These time out setting are required for this to work - see help for serialPort Read method for reasons why
                rs485.ReadTimeout = 1000;
                rs485.WriteTimeout = 1000;

                //open the port:
                try
                {
                    // SerialPort.Open throws when, for example, the name is not a port or the port
                    // is in use. The catch turns that into a false return with the exception
                    // message in modbusStatus.
                    rs485.Open();
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error opening " + portName + ": " + ex.Message;
                    IsConnected = false;
                    return false;
                }
                modbusStatus = portName + " opened successfully";
                IsConnected = true;
                return true;
            }
            else
            {
                modbusStatus = portName + " already opened";
                return true;
            }
        }
        /// <summary>
        /// Hex trace of the last exchange: "TX: " with the request, then a new line with "RX: "
        /// once a reply was read. Cleared at the start of each SendRequest and SendFc6; if the
        /// write or read throws, only the TX line remains.
        /// </summary>
        public string SendMessagesString = string.Empty;

        /// <summary>
        /// Trace written by SendFc3 only.
        /// </summary>
        public string ReadMessagesString = string.Empty;

  

        /// <summary>
        /// Handler for SerialPort.DataReceived. It raises the flag only for SerialData.Chars and
        /// ignores end-of-file notifications.
        /// </summary>
        void Rs485_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {

            try
            {
                if (e.EventType == SerialData.Chars)
                    blnDataReady = true;
            }
            catch (Exception)
            {
                this.modbusStatus = "Data Received Event Error";
                return;
            }


        }

        /// <summary>
        /// Returns false both when closing throws and when the port was not open, so only
        /// modbusStatus tells the two apart.
        /// </summary>
        public bool Close()
        {
            //ensure port is open:
            if (rs485.IsOpen)
            {
                //close port
                try
                {
                    rs485.Close();
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error closing " + rs485.PortName + ": " + ex.Message;
                    return false;
                }
                modbusStatus = rs485.PortName + " closed successfully";
                return true;
            }
            else
            {
                modbusStatus = rs485.PortName + " is not open";
                return false;
            }
        }

        /// <summary>
        /// Computes the Modbus RTU CRC-16. The register starts at 0xFFFF and each byte is XORed
        /// into its low bits; then, eight times, it shifts right and XORs 0xA001 whenever the bit
        /// shifted out was 1. The last two bytes are skipped because every caller passes a whole
        /// frame whose final two slots hold, or will receive, the CRC. The result is split low byte
        /// into CRC[0] and high byte into CRC[1], so 0x0A84 gives CRC[0] = 0x84 and CRC[1] = 0x0A.
        /// An array shorter than three bytes leaves the value at 0xFFFF.
        /// </summary>
        private void GetCRC(byte[] message, ref byte[] CRC)
        {
            //Function expects a modbus message of any length as well as a 2 byte CRC array in which to 
            //return the CRC values:
            ushort CRCFull = 0xFFFF;
            byte CRCHigh = 0xFF, CRCLow = 0xFF;
            char CRCLSB;
            for (int i = 0; i < (message.Length) - 2; i++)
            {
                CRCFull = (ushort)(CRCFull ^ message[i]);

                for (int j = 0; j < 8; j++)
                {
                    CRCLSB = (char)(CRCFull & 0x0001);
                    // The mask keeps bit 15 clear after the shift; shifting an unsigned value
                    // already fills it with zero.
                    CRCFull = (ushort)((CRCFull >> 1) & 0x7FFF);

                    if (CRCLSB == 1)
                        CRCFull = (ushort)(CRCFull ^ 0xA001);
                }
            }
            // CRCHigh and CRCLow only mirror what goes into CRC; callers read the array.
            CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);
        }

        //Build Modbus Message
        private void BuildMessage(byte address, byte type, ref byte[] message)
        {
            //Array to hold the CRC:
            byte[] CRC = new byte[2];

            //Function expects a modbus message of any length as well as a 2 byte CRC array in which to 
            //return the CRC values:

            message = new byte[4];

            // Builds a request with no data field: address, function code and the two CRC bytes,
            // four bytes in all. The array the caller passed is replaced.
            message[0] = address;
            message[1] = type;

            GetCRC(message, ref CRC);
            // Index 3 gets the high CRC byte and index 2 the low one, the same low-first order as
            // the other builders.
            message[message.Length - 1] = CRC[1];
            message[message.Length - 2] = CRC[0];
        }
        /// <summary>
        /// For 0x14 the byte count field is seven per record, followed by each record's read
        /// sub-request. For 0x15 each record adds 7 header bytes plus two per register, so two
        /// records of Lenght 3 give (3*2+7)*2 = 26. The count is a byte, so totals above 255 wrap.
        /// For other function codes or a null array only address and function code precede the CRC.
        /// </summary>
        private void BuildMessage(byte address, byte type, RecordFile[] recordFileParameter, ref byte[] message)
        {
            byte[] CRC = new byte[2];
            byte dataFieldLenght = 7;
            List<byte> listByteMessage = new List<byte>();
            listByteMessage.Add(address);
            listByteMessage.Add(type);
            if (recordFileParameter != null)
            {
                if (type == (byte)FunctionCode.ReadFileRecord)
                {
                    // For example, three records give a byte count of 21.
                    dataFieldLenght = (byte)(recordFileParameter.Length * 7);
                    listByteMessage.Add(dataFieldLenght);
                    foreach (RecordFile recordFile in recordFileParameter)
                    {
                        listByteMessage.AddRange(recordFile.GetRecordParameterDataForReadRecord());
                    }
                }
                else if (type == (byte)FunctionCode.WriteFileRecord)
                {
                    // The count restarts at zero and the sub-requests go into a separate list. The
                    // count byte must come before them in the frame but is only known after every
                    // record has been visited.
                    dataFieldLenght = 0;
                    List<byte> listByteRecordFile = new List<byte>();
                    foreach (RecordFile recordFile in recordFileParameter)
                    {
                        dataFieldLenght += (byte)(recordFile.Lenght*2 + 7);
                        listByteRecordFile.AddRange(recordFile.GetRecordParameterDataForWriteRecord());
                    }
                    listByteMessage.Add(dataFieldLenght);
                    listByteMessage.AddRange(listByteRecordFile);
                }
            }



            // Two slots for the CRC, which GetCRC leaves out; it goes low byte first, then high byte.
            listByteMessage.Add(0);
            listByteMessage.Add(0);
            message = listByteMessage.ToArray();
            // GetCRC skips the two zero slots just added, so the checksum covers everything from
            // the address to the last data byte.
            GetCRC(message, ref CRC);
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
        }
        /// <summary>
        /// Builds the fixed 8-byte request: address, function code, start and quantity each high
        /// byte first, then the CRC low byte first. Start 0x0102 with quantity 10 puts 01 02 00 0A
        /// in bytes 2 to 5. For functions 0x05 and 0x06 the quantity slot carries the value to
        /// write.
        /// </summary>
        private void BuildMessage(byte address, byte type, ushort start, ushort registers, ref byte[] message)
        {
            //Array to hold the CRC:
            byte[] CRC = new byte[2];

            //Function expects a modbus message of any length as well as a 2 byte CRC array in which to 
            //return the CRC values:

            message = new byte[8];

            message[0] = address;
            message[1] = type;
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(registers >> 8);
            message[5] = (byte)registers;

            GetCRC(message, ref CRC);
            message[message.Length - 1] = CRC[1];
            message[message.Length - 2] = CRC[0];
        }

        /// <summary>
        /// Builds a frame of 16-bit values: seven header bytes, then two bytes per value high byte
        /// first, then the CRC. byteCount sets both the loop count and the frame size, and is sent
        /// unchanged in byte 6. byteCount 2 gives 9 + 4 = 13 bytes, with values at indexes 7 to 10
        /// and the CRC at 11 and 12. registerValue needs at least byteCount entries, or the loop
        /// throws IndexOutOfRangeException.
        /// </summary>
        private void BuildMessage(byte address, byte type, ushort start,
            ushort outputQuantity, byte byteCount, ushort[] registerValue, ref byte[] message)
        {
        
            //Array to hold the CRC:
            byte[] CRC = new byte[2];

            //Function expects a modbus message of any length as well as a 2 byte CRC array in which to 
            //return the CRC values:

            message = new byte[9 + (byteCount*2)];

            message[0] = address;
            message[1] = type;
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(outputQuantity >> 8);
            message[5] = (byte)outputQuantity;
            message[6] = byteCount;

            // j moves two bytes per value, starting just after the byte count.
            int j = 7;
            for (int i = 0; i < byteCount; i++)
            {
                message[j] = (byte)(registerValue[i] >> 8);
                message[j+1] = (byte)registerValue[i];
                j = j + 2;
            }

            GetCRC(message, ref CRC);
            
            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
        }

        /// <summary>
        /// Builds a frame of raw data bytes, such as packed coil states: the header, byteCount
        /// bytes copied from outputValue, then the CRC, 9 + byteCount bytes in all. byteCount 2
        /// gives an 11-byte frame with data at 7 and 8 and the CRC at 9 and 10. outputValue needs
        /// at least byteCount entries.
        /// </summary>
        private void BuildMessage(byte address, byte type, ushort start,
            ushort outputQuantity, byte byteCount, byte[] outputValue, ref byte[] message)
        {

            //Array to hold the CRC:
            byte[] CRC = new byte[2];

            //Function expects a modbus message of any length as well as a 2 byte CRC array in which to 
            //return the CRC values:

            message = new byte[9 + (byteCount)];

            message[0] = address;
            message[1] = type;
            message[2] = (byte)(start >> 8);
            message[3] = (byte)start;
            message[4] = (byte)(outputQuantity >> 8);
            message[5] = (byte)outputQuantity;
            message[6] = byteCount;

            int j = 7;
            for (int i = 0; i < byteCount; i++)
            {
                // j stays at 7, so i alone moves through the data.
                message[j + i] = outputValue[i];
          
            }

            GetCRC(message, ref CRC);

            message[message.Length - 2] = CRC[0];
            message[message.Length - 1] = CRC[1];
        }


        //Check Response
        private bool CheckResponse(byte[] response)
        {
            //Perform a basic CRC check:
            byte[] CRC = new byte[2];
            // The CRC is recomputed over all but the last two bytes of the buffer and must equal
            // those two, low byte then high byte. The last two slots are taken as the CRC wherever
            // they fall, so the buffer length must match the reply exactly.
            GetCRC(response, ref CRC);
            if (CRC[0] == response[response.Length - 2] && CRC[1] == response[response.Length - 1])
                return true;
            else
                return false;
        }

        //Get Response
        private void GetResponse(ref byte[] response)
        {

            // Blocks on ReadByte for each slot until the buffer is full. A byte that does not
            // arrive within ReadTimeout makes ReadByte throw TimeoutException, and the caller's
            // catch abandons the partly filled buffer.
            for (int i = 0; i < response.Length; i++)
            {
                response[i] = (byte)rs485.ReadByte();
            }
        }

        /// <summary>
        /// An exception reply echoes the function code with bit 7 set.
        /// </summary>
        private bool IsErrorFound(byte functionCode)
        {
            // For example, 0x83, the exception reply to 0x03, gives true, and 0x03 gives false.
            int bitNumber = 7;
            if (bitNumber < 0 || bitNumber > 7)
                throw new ArgumentOutOfRangeException("bitNumber", bitNumber, "bitNumber must be 0..7");
            return ((functionCode & (1 << bitNumber)) != 0);
        }

       
        //Send Modbus Request Command
        public bool SendRequest(byte address, FunctionCode functionCode, ushort startAddress, ushort quantityRegister, ref short[] responseValues)
        {
            // Cleared first so that a failed call never shows the previous exchange; the
            // port-not-open path returns with it empty.
            this.SendMessagesString = string.Empty;
            
            //ensure port is open:
            if (rs485.IsOpen)
            {

                bool bRetrn = true;

               
                //Clear in/out buffers:
                rs485.DiscardOutBuffer();
                // Dropping stale input before writing keeps leftovers from an earlier, incomplete
                // reply from being read as the start of this one.
                rs485.DiscardInBuffer();

                //Request is always 8 bytes:
                byte[] message = new byte[8];
                //Response buffer:
                //5 bytes + 2 bytes per register requested:
                byte[] response = new byte[5 +
                    (2 * quantityRegister)];
                // Reply sizes: register reads take 5 framing bytes plus two per register, so 4
                // registers need 13 bytes. Functions 0x05 and 0x06 echo the 8-byte request
                // whatever quantityRegister holds. For coils, (n + 7) / 8 rounds up, so 10 coils
                // give 2 data bytes and 7 bytes in all.
                if (functionCode == FunctionCode.WriteSingleCoil || functionCode == FunctionCode.WriteSingleRegister)
                    response = new byte[8];
                // Coils and discrete inputs come back one bit each, packed eight to a byte.
                if (functionCode == FunctionCode.ReadCoils || functionCode == FunctionCode.ReadDiscreteInputs)
                    response = new byte[5 + (quantityRegister + 7) / 8];
            
                //Build outgoing modbus message:
                BuildMessage(address, (byte)functionCode, startAddress, quantityRegister, ref message);
            
                // The TX line is set before writing so that the request still shows if the write
                // or read then throws.
                this.SendMessagesString = "TX: " + GetBytesString(message);
            
                    //Send modbus message to Serial Port:
                    try
                    { 
                        rs485.Write(message, 0, message.Length);
                        // A short pause after writing before reading starts; ReadByte would in any
                        // case wait up to ReadTimeout for each byte.
                        Thread.Sleep(10);
                        // The whole fixed-size reply must arrive; a shorter one ends in the
                        // timeout catch below.
                        GetResponse(ref response);
                    }
                    catch (Exception err)
                    {
                        // Any write or read exception, including a read timeout, ends the exchange
                        // here.
                        modbusStatus = "Error in read event: " + err.Message;
                        return false;
                    }

                    this.SendMessagesString = this.SendMessagesString + System.Environment.NewLine + "RX: " + GetBytesString(response);

                    // response[1] is the function code echoed by the device.
                    if (!IsErrorFound(response[1]))
                    {                  //Evaluate message:
                        // The function byte is tested before the CRC, so an exception reply goes
                        // to IdentifyError without its CRC being checked.
                        if (CheckResponse(response))
                        {

                            //Return requested register values:
                            for (int i = 0; i < ((response.Length - 5) / 2); i++)
                            {
                                // Each pair of data bytes from index 3 on becomes one short, high
                                // byte first. Bytes 0x12 and 0x34 give 0x1234 = 4660, and a high
                                // byte of 0x80 or more gives a negative value. The loop runs
                                // (length − 5) / 2 times, so responseValues must hold that many
                                // entries: quantityRegister for register reads, one for the 8-byte
                                // echo, and for coils the packed bytes taken in pairs, rounded
                                // down.
                                responseValues[i] = response[(2 * i) + 3];
                                responseValues[i] <<= 8;
                                responseValues[i] += response[(2 * i) + 4];
                            }

                            if (functionCode == FunctionCode.WriteSingleCoil || functionCode == FunctionCode.WriteSingleRegister)
                            {
                                if (response.Length < 8)
                                {
                                    modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
                                    bRetrn = false;
                                }
                                else
                                {
                                    // In an 8-byte frame, indexes 6 and 7 are the CRC bytes, so an
                                    // echo identical to the request matches here.
                                    short shortRespone1 = response[6],shortRespone2 =response[7];

                                    if (message.Length >= 8)
                                    {

                                        if (shortRespone1 == message[6] &&
                                                       shortRespone2 == message[7])
                                        {
                                            bRetrn = true;
                                            modbusStatus = "Write successful";
                                        }
                                        else
                                        {
                                            modbusStatus = "Write Failed. Response not the same from responce data.";
                                            bRetrn = false;
                                        }
                                    }
                                }
                                    
                            }

                           
                          
                            
                        
                              
                       

                            // A successful read returns true without writing modbusStatus.
                            return bRetrn;
                        }
                        else
                        {
                            modbusStatus = "CRC error";
                            return false;
                        }
                    }
                    else
                    {
                        // In an exception reply, response[2] is the exception code, which
                        // ModbusException turns into the status text.
                        modbusStatus = ModbusException.IdentifyError(response[2]);
                        return false;
                    }


            }
            else
            {
                modbusStatus = "Serial port not open";
                return false;
            }
        }

        //Send Modbus Request Command
        public bool SendRequest(byte address, FunctionCode functionCode,  ref short[] responseValues)
        {
            this.SendMessagesString = string.Empty;

            //ensure port is open:
            if (rs485.IsOpen)
            {

                bool bRetrn = true;


                //Clear in/out buffers:
                rs485.DiscardOutBuffer();
                rs485.DiscardInBuffer();

                // Requests that carry only address and function code go out as the four-byte frame
                // from the shortest BuildMessage, which replaces this array. A 5-byte reply is
                // expected unless the code is 0x05 or 0x06.
                byte[] message = new byte[2];
                byte[] response = new byte[5];
                if (functionCode == FunctionCode.WriteSingleCoil || functionCode == FunctionCode.WriteSingleRegister)
                    response = new byte[8];
            
                //Build outgoing modbus message:
                BuildMessage(address, (byte)functionCode,  ref message);
            
                this.SendMessagesString = "TX: " + GetBytesString(message);
            
                    //Send modbus message to Serial Port:
                    try
                    { 
                        rs485.Write(message, 0, message.Length);
                        Thread.Sleep(10);
                        GetResponse(ref response);
                    }
                    catch (Exception err)
                    {
                        modbusStatus = "Error in read event: " + err.Message;
                        return false;
                    }

                    this.SendMessagesString = this.SendMessagesString + System.Environment.NewLine + "RX: " + GetBytesString(response);

                   
                        //Evaluate message:
                        if (CheckResponse(response))
                        {

                            //Return requested register values:
                            for (int i = 0; i < ((response.Length - 5) / 2); i++)
                            {
                                // Unlike the first overload, this one does not test the function
                                // byte for an exception reply; only the CRC decides. With the
                                // 5-byte buffer the loop runs zero times and responseValues is
                                // left untouched; with the 8-byte buffer it fills one entry.
                                responseValues[i] = response[(2 * i) + 3];
                                responseValues[i] <<= 8;
                                responseValues[i] += response[(2 * i) + 4];
                            }

                            if (functionCode == FunctionCode.WriteSingleCoil || functionCode == FunctionCode.WriteSingleRegister)
                            {
                                if (response.Length < 8)
                                {
                                    modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
                                    bRetrn = false;
                                }
                                else
                                {
                                    short shortRespone1 = response[6], shortRespone2 = response[7];

                                    if (message.Length >= 8)
                                    {

                                        if (shortRespone1 == message[6] &&
                                                       shortRespone2 == message[7])
                                        {
                                            bRetrn = true;
                                            modbusStatus = "Write successful";
                                        }
                                        else
                                        {
                                            modbusStatus = "Write Failed. Response not the same from responce data.";
                                            bRetrn = false;
                                        }
                                    }
                                }
                                    
                            }

                           
                          
                            
                        
                              
                       

                            return bRetrn;
                        }
                        else
                        {
                            modbusStatus = "CRC error";
                            return false;
                        }
                   
            }
            else
            {
                modbusStatus = "Serial port not open";
                return false;
            }
        }

        public bool SendRequest(byte address, FunctionCode functionCode, ushort startAddress, ushort quantityRegister, byte byteCount, Byte[] valueToWrite,ref short[] responseValues)
        {
            this.SendMessagesString = string.Empty;
            
            //ensure port is open:
            if (rs485.IsOpen)
            {

                bool bRetrn = true;

               
                //Clear in/out buffers:
                rs485.DiscardOutBuffer();
                rs485.DiscardInBuffer();

                // The builder replaces this array with a 9 + byteCount byte frame. The reply is
                // fixed at 8 bytes, the layout a multiple write (0x0F, 0x10) sends back: address,
                // function, start, quantity and CRC.
                byte[] message = new byte[8];
                
                byte[] response = new byte[8];
           
              
                //Build outgoing modbus message:
                BuildMessage(address, (byte)functionCode, startAddress, quantityRegister,byteCount, valueToWrite, ref message);
                    
                this.SendMessagesString = "TX: " + GetBytesString(message);
            
                    //Send modbus message to Serial Port:
                    try
                    { 
                        rs485.Write(message, 0, message.Length);
                        Thread.Sleep(10);
                        GetResponse(ref response);
                    }
                    catch (Exception err)
                    {
                        modbusStatus = "Error in read event: " + err.Message;
                        return false;
                    }

                    this.SendMessagesString = this.SendMessagesString + System.Environment.NewLine + "RX: " + GetBytesString(response);

                    //Evaluate message:
                        if (CheckResponse(response))
                        {
                            

                            // Only the CRC is checked. The echoed start and quantity are not
                            // compared, and responseValues is never written.
                            bRetrn = true;
                            modbusStatus = "Send Request successful";
                            return bRetrn;
                        }
                        else
                        {
                            modbusStatus = "CRC error";
                            return false;
                        }
                  
            }
            else
            {
                modbusStatus = "Serial port not open";
                return false;
            }
        }
        public bool SendRequest(byte address, FunctionCode functionCode, byte byteCount, RecordFile[] recordFileParameters, ref short[] responseValues)
        {
            this.SendMessagesString = string.Empty;
            
            //ensure port is open:
            if (rs485.IsOpen)
            {

                bool bRetrn = true;

               
                //Clear in/out buffers:
                rs485.DiscardOutBuffer();
                rs485.DiscardInBuffer();

                byte[] message = new byte[8];

                //Build outgoing modbus message:
                BuildMessage(address, (byte)functionCode, recordFileParameters, ref message);

                // A write (0x15) is echoed whole. A read reply carries, per record, a length byte, a
                // reference-type byte and two bytes per register, plus 5 framing bytes.
                int responseLength = 5;
                // For example, two records of Lenght 3 give 5 + 2 × (2 + 6) = 21 bytes.
                if (recordFileParameters != null)
                    foreach (RecordFile recordFile in recordFileParameters)
                        responseLength += 2 + 2 * recordFile.Lenght;
                // For 0x15 the device echoes the request, so the reply buffer takes the request's
                // length.
                byte[] response = new byte[functionCode == FunctionCode.WriteFileRecord ? message.Length : responseLength];

                this.SendMessagesString = "TX: " + GetBytesString(message);

                //Send modbus message to Serial Port:
                try
                {
                    rs485.Write(message, 0, message.Length);
                    Thread.Sleep(10);
                    GetResponse(ref response);
                }
                catch (Exception err)
                {
                    modbusStatus = "Error in read event: " + err.Message;
                    return false;
                }

                this.SendMessagesString = this.SendMessagesString + System.Environment.NewLine + "RX: " + GetBytesString(response);

                //Evaluate message:
                if (CheckResponse(response))
                {
                    // The registers of every record read, in order, each high byte first.
                    if (functionCode == FunctionCode.ReadFileRecord)
                    {
                        List<short> values = new List<short>();
                        // The loop walks the sub-responses from index 3 until the data-length byte
                        // at index 2 is used up. Each sub-response starts with its own length
                        // byte, which counts the reference-type byte and the data but not itself;
                        // hence the step of response[index] + 1. A length of 7 covers the
                        // reference type plus 6 data bytes, so i takes index+2, index+4 and
                        // index+6, three values, and the next sub-response starts at index+8.
                        for (int index = 3; index < 3 + response[2]; index += response[index] + 1)
                        {
                            for (int i = index + 2; i + 1 <= index + response[index]; i += 2)
                                values.Add((short)((response[i] << 8) | response[i + 1]));
                        }
                        // responseValues is replaced by a new array sized to the registers found,
                        // so the caller's array is not filled in. For 0x15 it is left as passed.
                        responseValues = values.ToArray();
                    }

                    bRetrn = true;
                    modbusStatus = "Send Request successful";
                    return bRetrn;
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }

            }
            else
            {
                modbusStatus = "Serial port not open";
                return false;
            }
        }
        public bool SendFc16(byte address, ushort start, ushort registers, short[] values)
        {
            
            //ensure port is open:
            if (rs485.IsOpen)
            {
                //Clear in/out buffers:
                rs485.DiscardOutBuffer();
                rs485.DiscardInBuffer();

                // Frame size is 9 plus two bytes per register, so 2 registers give 13 bytes. Byte
                // 6 gets registers × 2 cast to a byte, which is exact only up to 127 registers.
                // The data is placed first and the header copied over afterwards.
                byte[] message = new byte[9+(2 * registers)];

                //Function 16 response is fixed at 8 bytes
                byte[] response = new byte[8];


                //Add bytecount to message:
                message[6] = (byte)(registers * 2);

                //Put write values into message prior to sending:
                for (int i = 0; i < registers; i++)
                {
                    // values needs at least `registers` entries; each one is written high byte
                    // first at 7 + 2i.
                    message[7 + (2 * i)] = (byte)(values[i] >> 8);
                    message[8 + (2 * i)] = (byte)(values[i]);
                }
                //Build outgoing message header and append the CRC:
                byte[] header = new byte[8];
                // The 8-byte frame from BuildMessage supplies the address, function 0x10, start
                // and quantity. Only its first six bytes are copied, and its own CRC is dropped
                // because the checksum must also cover the data.
                BuildMessage(address, (byte)FunctionCode.WriteMultipleRegister, start, registers, ref header);
                Array.Copy(header, message, 6);
                byte[] CRC = new byte[2];
                // The checksum covers everything before the last two slots: header, byte count and
                // values.
                GetCRC(message, ref CRC);
                message[message.Length - 2] = CRC[0];
                message[message.Length - 1] = CRC[1];

                //Send Modbus message to Serial Port:
                try
                {
                    // Unlike the other send methods, there is no pause between write and read, and
                    // neither trace string is updated.
                    rs485.Write(message, 0, message.Length);
                    GetResponse(ref response);
                }
                catch (Exception err)
                {
                    modbusStatus = "Error in write event: " + err.Message;
                    return false;
                }
                    //Evaluate message:
                    if (CheckResponse(response))
                    {
                        // Success rests on the CRC alone; the echoed start and quantity are not
                        // compared with the request.
                        modbusStatus = "Write successful";
                        return true;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        return false;
                    }
               
                
            }
            else
            {
                modbusStatus = "Serial port not open";
                return false;
            }
        }

        private string GetBytesString(byte[] bytesValue)
        {
            // Output is uppercase hex, two digits per byte, each followed by a space, so {0x01,
            // 0xAB} gives "01 AB ". An empty array gives an empty string.
            string strBytesValue = string.Empty;

            if (bytesValue.Length > 0)
            {

                foreach (byte byteValue in bytesValue)
                {
                    strBytesValue += byteValue.ToString("X").PadLeft(2, '0') + " ";
                }
            }
            return strBytesValue;
        }

        /// <summary>
        /// Writes one holding register with function 0x06. start is the register address, and
        /// registers is sent in the quantity slot as the value to write. Device 1, start 0x0010 and
        /// registers 0x00FF send 01 06 00 10 00 FF and then the CRC. The reply must pass the CRC
        /// check, and then its bytes 6 and 7 are compared with the request's.
        /// </summary>
        public bool SendFc6(byte address, ushort start, ushort registers, ref short[] values)
        {
            SendMessagesString = string.Empty;

            //ensure port is open:
            if (rs485.IsOpen)
            {
                bool bRetrn = true;

                
                //Clear in/out buffers:
                rs485.DiscardOutBuffer();
                rs485.DiscardInBuffer();

                //Request is always 8 bytes:
                byte[] message = new byte[8];
                
                // The function 06 reply is the 8-byte echo of the request.
                byte[] response = new byte[8];

             
                //Build outgoing modbus message:
                BuildMessage(address, (byte)FunctionCode.WriteSingleRegister, start, registers, ref message);
                this.SendMessagesString = "TX: " + GetBytesString(message);
                
                //Send modbus message to Serial Port:
                    try
                    { 
                        rs485.Write(message, 0, message.Length);
                        Thread.Sleep(10);
                        GetResponse(ref response);
                    }
                    catch (Exception err)
                    {
                        modbusStatus = "Error in read event: " + err.Message;
                        return false;
                    }
                    this.SendMessagesString = this.SendMessagesString + System.Environment.NewLine + "RX: " + GetBytesString(response);

                    
                   

                    //Evaluate message:
                    if (CheckResponse(response))
                    { 
                        //Return requested register values:
                        for (int i = 0; i < ((response.Length - 5)/2); i++)
                        {
                            // (8 − 5) / 2 = 1, so only values[0] is filled, from echo bytes 3 and
                            // 4 taken high byte first; values must have at least one element.
                            values[i] = response[(2 * i) + 3];
                            values[i] <<= 8;
                            values[i] += response[(2 * i) + 4];
                        }

                        if (response.Length < 8)
                        {
                            modbusStatus = "Write Failed. Response lenght recevied is less the 8 bytes.";
                            bRetrn = false;
                        }
                        else
                        {
                            // Bytes 6 and 7 of both 8-byte frames hold their CRC, so this
                            // comparison passes when the echo's CRC equals the request's.
                            short shortRespone1 = response[6], shortRespone2 = response[7];

                            if (message.Length >= 8)
                            {

                                if (shortRespone1 == message[6] &&
                                               shortRespone2 == message[7])
                                {
                                    bRetrn = true;
                                    modbusStatus = "Write successful";
                                }
                                else
                                {
                                    modbusStatus = "Write Failed. Response not the same from responce data.";
                                    bRetrn = false;
                                }
                            }
                        }
                        

                        


                        return bRetrn;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        return false;
                    }
                
                
            }
            else
            {
                modbusStatus = "Serial port not open";
                return false;
            }
        }

        /// <summary>
        /// Reads holding registers with function 0x03 but hands back only the first one through
        /// values. The reply buffer still has room for all of them, 5 + 2 × registers bytes, so
        /// every requested register must arrive or the read times out.
        /// </summary>
        public bool SendFc3(byte address, ushort start, ushort registers, ref short values)
        {

            ReadMessagesString = string.Empty;
            //ensure port is open:
            if (rs485.IsOpen)
            {
                //Clear in/out buffers:
                rs485.DiscardOutBuffer();
                rs485.DiscardInBuffer();
                //Function 3 request is always 8 bytes:
                byte[] message = new byte[8];
                //Function 3 response buffer:
                //5 bytes + 2 bytes per register requested:
                byte[] response = new byte[5 +
                    (2 * registers)];
                    //Build outgoing modbus message:
                    BuildMessage(address, (byte)FunctionCode.ReadHoldingRegisters, start, registers, ref message);
                    // The trace goes to ReadMessagesString, not SendMessagesString, and its TX
                    // line begins with " ||  ".
                    ReadMessagesString = ReadMessagesString + " ||  TX: " + GetBytesString(message);
                    //Send modbus message to Serial Port:
                    try
                    {
                        rs485.Write(message, 0, message.Length);
                        Thread.Sleep(10);
                        GetResponse(ref response);
                    }
                    catch (Exception err)
                    {
                        modbusStatus = "Error in read event: " + err.Message;
                        return false;
                    }
                    //Evaluate message:
                    ReadMessagesString = ReadMessagesString + System.Environment.NewLine + "RX: " + GetBytesString(response);

                    if (CheckResponse(response))
                    {
                        //Return requested register values:


                        if (response.Length >= 5)
                        {
                            short shortResponse1 = response[3];
                            short shortResponse2 = response[4];
                            shortResponse1 <<= 8;
                            // Bytes 3 and 4 form the first register, high byte first. A high byte
                            // of 0x80 or more makes the shift yield a negative short, so 0x80 and
                            // 0x34 give 0x8034.
                            values = (short)(shortResponse1 | shortResponse2);
                        }
                        // The status shows the value as four hex digits: 0x00FF gives "Read
                        // successful (0x00FF)", and −1 gives "(0xFFFF)".
                        modbusStatus = "Read successful (0x" + values.ToString("X").PadLeft(4, '0') + ")";
                        return true;
                    }
                    else
                    {
                        modbusStatus = "CRC error";
                        return false;
                    }
                
            }
            else
            {
                modbusStatus = "Serial port not open";
                return false;
            }
        }
               
    }




}
