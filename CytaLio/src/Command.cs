using CytaLio;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CytaLio.Registers;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Text;

namespace CytaLio
{

    /// <summary>
    /// Command.
    /// </summary>
    public class Command
    {

        /// <summary>
        /// Category list consist of : NA, Input, Output, Thermal, InputConfiguration, OutputConfiguration, ThermalConfiguration, BasicConfiguration, StatusRegisters.
        /// </summary>
        public enum Category { NA, Input, Output, Thermal, InputConfiguration, OutputConfiguration, ThermalConfiguration, BasicConfiguration, StatusRegisters,Information }

        /// <summary>
        /// Command services category list consist of : Monitoring, StaticInfo, Configurable,AdvanceConfig, BlackBox
        /// </summary>
        public enum CommandServicesCategory { Monitoring, StaticInfo, Configurable,AdvanceConfig,ControlRegisters,BlackBox,Compensation }


        /// <summary>
        /// Transactions category list consist of : Read, RWType, Write
        /// </summary>
        public enum Transactions { Read, RWType, Write }

        /// <summary>
        /// Each Command owns its own protocol objects. Read and Write use this one, and ExecuteRead
        /// and ExecuteWrite use newModBus.
        /// </summary>
        private CytaLio.ModbusProtocol.ModBus2 modbus = new CytaLio.ModbusProtocol.ModBus2();

        private CytaLio.ModbusProtocol.ModBusInterface newModBus = new CytaLio.ModbusProtocol.ModBusInterface();

        private bool isErrorFromComInterface = false;

        /// <summary>
        /// The _ message comm status.
        /// </summary>
        public string _MessageCommStatus = string.Empty;
        /// <summary>
        /// The _ send string.
        /// </summary>
        public string _SendString = string.Empty;
        /// <summary>
        /// The _ response string.
        /// </summary>
        public string _ResponseString = string.Empty;
        /// <summary>
        /// The error COM log.
        /// </summary>
        public string _ErrorComLog = string.Empty;

        #region publicVar


        /// <summary>
        /// Comports.
        /// </summary>
        public static Comports comport = new Comports();

        /// <summary>
        /// The hex characters.
        /// </summary>
        private static char[] hexCharacters1 = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        private string dataByteString = string.Empty;
        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="CytaLio.Command"/> class.
        /// </summary>
        public Command()
        {

        }
        #region Properties
        /// <summary>
        /// Address of this command
        /// </summary>
        [XmlIgnore]
        public byte Address { get; set; }

        /// <summary>
        /// Register ushort value. Memory locatiion in device.
        /// </summary>
        /// <value>The register.</value>
        public ushort Register { get; set; }

        /// <summary>
        /// Gets or sets the register in hexadecimal format.
        /// </summary>
        /// <value>The register hex.</value>
        public string RegisterHex
        {
            set
            {
                string res = "0000";
                if (value != null)
                {
                    // Only the first four digits are kept.
                    if (value.Length > 4)
                        res = value.Substring(0, 4);
                    else res = value;
                }

                // Text that is not pure hex sets Register to 0 instead of throwing.
                if (IsStringInHexFormat(res))
                {
                    try
                    {
                        Register = ushort.Parse(res, NumberStyles.AllowHexSpecifier);
                    }
                    catch (Exception ex)
                    {
                       throw ex;
                    }
                }
                else Register = 0;

            }

            get
            {
                // Always four uppercase digits; for example, register 26 reads back as "001A".
                return Register.ToString("X").PadLeft(4, '0');
            }

        }

        /// <summary>
        /// Gets or sets the name of the command.
        /// </summary>The name of the command.
        public string Name { get; set; }

        /// <summary>
        /// DataSize byte value. 1 byte = 0x01
        /// </summary>
        public byte DataSize { get; set; }


        /// <summary>
        /// Gets or sets the command transaction. Read, RWType and Write
        /// </summary>
        /// <value>The command transaction.</value>
        public Transactions Transaction { get; set; }

        /// <summary>
        /// Gets or sets the data format.
        /// </summary>
        /// <value>The data format.</value>
        public DataFormat DataFormat { get; set; }

        /// <summary>
        /// Gets or sets the data format mode. 5 types of mode: NA, Direct, Bitmap, ASCII and Binary.
        /// </summary>
        /// <value>The command transaction info.</value>
        [XmlIgnore]
        public DataFormat.mode DataFormatMode
        {
            set
            {
                if (DataFormat != null)
                {
                    DataFormat.Mode = value;
                }
                else
                {
                    // With no DataFormat yet, the mode picks which subclass to create; DIRECT
                    // starts with a multiplier of 1.
                    if (value == CytaLio.Registers.DataFormat.mode.DIRECT)
                    {
                        DataFormat = new Direct(CytaLio.Registers.DataFormat.mode.DIRECT, 1);
                    }
                    else if (value == CytaLio.Registers.DataFormat.mode.BITMAP)
                    {

                        DataFormat = new StatusRegister(CytaLio.Registers.DataFormat.mode.BITMAP);
                    }
                    else DataFormat = new DataFormat() { Mode = CytaLio.Registers.DataFormat.mode.NA };
                }



            }

            get
            {
                if (DataFormat != null)
                {
                    return DataFormat.Mode;
                }
                else return DataFormat.mode.NA;
            }


        }

        /// <summary>
        /// Gets or sets the Accesss data multiplier. 5 types of multiplier: 1, 10, 100, 1000 and 10000
        /// </summary>
        /// <value>The command transaction multiplier.</value>
        [XmlIgnore]
        public short Multiplier
        {
            set
            {
                if (DataFormat != null)
                {
                    // The multiplier is kept only in Direct formats; in other modes the value is
                    // dropped and the getter returns 0.
                    if (DataFormat.Mode == DataFormat.mode.DIRECT)
                    {
                        (DataFormat as Direct).Multiplier = value;
                    }
                }
                else
                {
                    DataFormat = new DataFormat();
                    DataFormat.Mode = DataFormat.mode.NA;
                }
            }

            get
            {
                if (DataFormat != null)
                {
                    if (DataFormat.Mode == DataFormat.mode.DIRECT)
                    {
                        return (DataFormat as Direct).Multiplier;
                    }
                    else return 0;
                }
                else
                {
                    return 0;
                }

            }

        }

        /// <summary>
        /// Gets or sets the write function of modbus code.
        /// </summary>
        /// <value>The write function code.</value>
        public CytaLio.ModbusProtocol.ModBus2.FunctionCode WriteFunctionCode { get; set; }

        /// <summary>
        /// Gets or sets the read function of modbus code.
        /// </summary>
        /// <value>The read function code.</value>
        public CytaLio.ModbusProtocol.ModBus2.FunctionCode ReadFunctionCode { get; set; }

        /// <summary>
        /// Data in byte format.
        /// </summary>
        public byte[] Data { get; set; }


        /// <summary>
        /// Gets a value indicating whether this <see cref="CytaLio.Command"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled { get; set; }
        /// <summary>
        /// Gets or sets the actual data of command.
        /// </summary>
        /// <value>The actual data.</value>
        [XmlIgnore]
        public string ActualData
        {
            get
            {
                if (Data != null)
                {
                    //if the DataFormat is ASCII, convert the Data to ASCII and return to the reference class
                    if (DataFormat.Mode == DataFormat.mode.ASCII)
                    {
                        return System.Text.Encoding.Default.GetString(Data);
                    }
                    else if (DataFormat.Mode == DataFormat.mode.BITMAP)
                    {
                        // A bitmap is shown as a 16-character binary string; for example, bytes {
                        // 0x00, 0x05 } give "0000000000000101".
                        return DecimalToBase((int)ConvertDataByteHexValue(Data), 2, 16);
                    }
                    else if (DataFormat.Mode == DataFormat.mode.DIRECT)
                    {
                        if (DataSize == 2)
                        {
                            // When Data holds fewer than four bytes for a size of 2, it is
                            // replaced with zeros before conversion, so the short value already
                            // there is thrown away.
                            if (Data.Length < (DataSize * 2))
                                Data = new byte[DataSize * 2];
                        }
                        return System.Math.Round(DataFormatConversion.Convert(Data, DataFormat, DataSize), 3).ToString();
                    }
                    else
                    {
                        return ConvertByteListIntoCommandSeparatedString(Data, "");
                    }
                }
                else
                {

                    // A fixed marker is returned instead of null, so display code can bind to it
                    // directly.
                    return "Data=Null";
                }
            }

            set
            {
                if (DataFormat.Mode == DataFormat.mode.ASCII)
                {
                    byte[] DataAscii = System.Text.Encoding.Default.GetBytes(value);
                    // Short ASCII text is padded with zeros to two bytes per register; longer text
                    // is kept in full and not cut down to DataSize.
                    if (DataAscii.Length < (DataSize * 2))
                    {
                        Data = new byte[DataSize * 2];
                        for (int i = 0; i < DataAscii.Length; i++)
                        {
                            Data[i] = DataAscii[i];
                        }
                    }
                    else
                    {
                        Data = DataAscii;
                    }
                }
                else if (DataFormat.Mode == DataFormat.mode.BITMAP)
                {
                    Data = BinaryToByteArray(value);
                }
                else if (DataFormat.Mode == DataFormat.mode.DIRECT)
                {
                    double ResultOfConvert = Convert.ToDouble(value);
                    Data = DataFormatConversion.Convert(ResultOfConvert, DataFormat, DataSize);
                }

                else
                {
                    Data = ConvertHexadecimalStringIntoByteList(value);
                }

            }
        }

        public string GroupCategory { get; set; }

        /// <summary>
        /// Gets or sets the delay.
        /// </summary>
        /// <value>The delay.</value>
        public int Delay { get; set; }


        /// <summary>
        /// Gets or sets the message status.
        /// </summary>
        /// <value>The message status.</value>
        [XmlIgnore]
        public string MessageStatus
        {
            get
            {
                return this._MessageCommStatus;
            }
        }



        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="CytaLio.Command"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="CytaLio.Command"/>.</returns>
        public override string ToString()
        {
            if (DataFormat.Mode == DataFormat.mode.DIRECT)
            {
                return ActualData + " " + (DataFormat as Direct).Units;
            }
            else return ActualData;
        }

        /// <summary>
        /// Gets or sets the raw data. A combination of String.Name and Command.ActualData
        /// </summary>
        /// <value>The raw data.</value>
        [XmlIgnore]
        public string RawData
        {
            get
            {

                return ConvertByteListIntoCommandSeparatedString(Data, " ");

            }
            set
            {
                // The setter accepts hex bytes with spaces or a single run of digits, and pads the
                // result with zeros up to DataSize * 2 bytes.
                this.dataByteString = value;
                if (dataByteString != "")
                {
                    byte[] bytes = ConvertHexadecimalStringIntoByteList(this.dataByteString);
                    if (bytes != null)
                    {
                        int byteSize = bytes.Length;
                        int dataLength = DataSize * 2;
                        Data = new byte[dataLength];
                        if (byteSize < dataLength)
                        {
                            for (int i = 0; i < byteSize; i++)
                            {

                                Data[i] = bytes[i];
                            }
                        }
                        else
                        {
                            Data = bytes;
                        }
                    }
                    else
                    {
                        if (!(DataSize > 0))
                        {
                            // With no valid size and nothing parsed, the command falls back to one
                            // register holding two zero bytes.
                            Data = new byte[2];
                            DataSize = 1;
                        }
                        else
                        {
                            Data = new byte[DataSize * 2];
                        }
                    }
                }
                else
                {
                    Data = new byte[DataSize * 2];
                }
            }
        }

        [XmlIgnore]
        public bool IsError { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CytaLio.Command"/> enable log. Enable error display from device. This value is used to enable printing of Errors coming from the device,
        /// like Bus lost, Read Retry counter, and Read Timeout message. This message normally does not want to be displayed for normal operation, but if its enabled from the start, if 
        /// the device, for some reason becomes unresponsive, the users will see immediatelty this error messages.
        /// </summary>
        /// <value><c>true</c> if enable log; otherwise, <c>false</c>.</value>
        [XmlIgnore]
        public bool EnableLog { get;  set; }

        #endregion

        /// <summary>
        /// Gets or sets the services category.
        /// </summary>
        /// <value>The services category.</value>
        public CommandServicesCategory ServicesCategory { get; set; }

        #region Functions
        /// <summary>
        /// Initializeds the data for direct modbus funcion write and read.
        /// </summary>
        public void InitializedData()
        {
            if (!(DataSize > 0))
                DataSize = 1;
            // Each register is two bytes, so the buffer is always twice DataSize and at least two
            // bytes long.
            Data = new byte[DataSize * 2];
        }
        

        /// <summary>
        /// Determines whether this instance is error from COM interface.
        /// </summary>
        /// <returns><c>true</c> if this instance is error from COM interface; otherwise, <c>false</c>.</returns>
        public bool IsErrorFromComInterface()
        {
            return isErrorFromComInterface;
        }


        /// <summary>
        /// Convert Data String value from the Datagrid into a proper byte form.
        /// </summary>
        /// <returns>Byte Array of the string.</returns>
        /// <param name="binaryString">Binary string.</param>
        public static byte[] BinaryToByteArray(string binaryString)
        {
            // Bits are grouped into bytes from the right, so a leading partial group becomes the
            // first byte; for example, "101000000001" becomes { 0x0A, 0x01 }.
            int byteArrLength = (int)Math.Ceiling((decimal)binaryString.Length / 8);
            byte[] byteArray = new byte[byteArrLength];

            int increment = 8;

            for(int i = 1; i <= byteArrLength; i++)
            {
                int index = binaryString.Length - 8 * (i);

                if(index < 0)
                {
                    // The last, leftmost group is shorter than 8, so only the remaining leading
                    // characters are taken.
                    increment = 8 + index;
                    index = 0;
                }
                string tmp = binaryString.Substring(index, increment);
                byteArray[byteArrLength - i] = Convert.ToByte(tmp, 2);
            }
            return byteArray;
        }

        /// <summary>
        /// Convert Data from Byte content to a 4 bytes hexadecimal Value.
        /// </summary>
        /// <returns>Value from Byte formatted content.</returns>
        /// <param name="data">Data.</param>
        public static uint ConvertDataByteHexValue(byte[] data)
        {
            byte[] reversedData = new System.Byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                reversedData[i] = data[i];
            }


            // Data is big-endian while BitConverter reads little-endian on Windows, so the copy is
            // reversed first. Only two bytes are read, so the result never exceeds 0xFFFF, and
            // input shorter than two bytes throws.
            Array.Reverse(reversedData);



            return BitConverter.ToUInt16(reversedData, 0);
        }

        /// <summary>
        /// Convert a decimal to its ASCII value
        /// </summary>
        /// <returns>ASCII deciaml representaation.</returns>
        /// <param name="decimal_number">Decimal.</param>
        /// <param name="number_base">Number base.</param>
        /// <param name="zero_padding">Zero padding.</param>
        public static string DecimalToBase(int decimal_number, int number_base, int zero_padding)
        {
            if (number_base > 16 || number_base < 2)
            {
                throw new ArgumentOutOfRangeException("number_base", number_base, "number_base - Range: 2..16");
            }

            if (zero_padding < 0)
            {
                throw new ArgumentOutOfRangeException("zero_padding", zero_padding, "zero_padding should be positive");
            }

            StringBuilder temp_string = new StringBuilder();
            Boolean negative = false;

            if (decimal_number < 0)
            {
                negative = true;
                decimal_number *= -1;
            }
            else
            {
                negative = false;
            }

            // There are 32 digit slots, enough for any positive int in base 2; digits fill from
            // the right end.
            int j = 32;
            int[] number = new int[32];

            while (decimal_number > 0)
            {
                number[--j] = (decimal_number % number_base);
                decimal_number /= number_base;
            }

            if (decimal_number > 0)
            {
                throw new ArgumentOutOfRangeException("decimal_number", decimal_number, "decimal_number - Too large");
            }

            for (int i = j; i < 32; i++)
            {
                temp_string.Append(hexCharacters1[number[i]]);
            }

            // The zero padding counts digits only, so a minus sign is added outside the padded
            // width.
            int pad = zero_padding - (32 - j);
            if (pad > 0)
            {
                temp_string.Insert(0, new String('0', pad));
            }

            if (negative)
            {
                temp_string.Insert(0, '-');
            }

            return temp_string.ToString();

        }

        /// <summary>
        /// Converting a Byte List into a series of command separated string
        /// </summary>
        /// <returns>The byte list into command separated string.</returns>
        /// <param name="byteList">Byte list.</param>
        public static string ConvertByteListIntoCommandSeparatedString(byte[] byteList, string delimeter = " ")
        {
            string convertResult = string.Empty;
            int count = 0;
            if (byteList != null)
            {
                if (!(byteList.Length < 1))
                {
                    foreach (byte element in byteList)
                    {
                        convertResult += element.ToString("X").PadLeft(2, '0');
                        // No delimiter follows the last byte, so { 0x01, 0xAB } with " " gives "01
                        // AB".
                        if (count != (byteList.Length - 1))
                        {
                            convertResult = convertResult + delimeter;
                        }
                        count++;
                    }
                }
            }
            return convertResult;
        }

        /// <summary>
        /// Converts the hexadecimal string into byte list.
        /// </summary>
        /// <returns>Byte Array.</returns>
        /// <param name="hexString">Hex Decimal String.</param>
        public static byte[] ConvertHexadecimalStringIntoByteList(string hexString)
        {
            List<byte> returnedValue = new List<byte>();

            if (hexString != null)
            {
                if (hexString != string.Empty)
                {
                    // Null, empty and single-space input all yield one zero byte. Unparseable or
                    // too-short unspaced input yields two zero bytes instead.
                    if (hexString != " ")
                    {
                        string reString = hexString.TrimStart().TrimEnd();
                        if (reString.Contains(" "))
                        {
                            // Tokens split on spaces, doubled ones included. A token that is not
                            // a hex byte yields two zero bytes, as unparseable unspaced input does.
                            string[] Array_string = reString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                            if (!(Array_string.Length < 1))
                            {
                                try
                                {
                                    foreach (var element in Array_string)
                                    {
                                        returnedValue.Add(byte.Parse(element, NumberStyles.AllowHexSpecifier));
                                    }
                                }
                                catch (Exception)
                                {
                                    returnedValue.Clear();
                                    returnedValue.Add(0);
                                    returnedValue.Add(0);
                                }
                            }
                        }
                        else
                        {
                            if (!(reString.Length < 2))
                            {
                                if (IsStringInHexFormat(reString))
                                {

                                    System.Console.WriteLine(hexString);
                                    try
                                    {
                                        // The digits are read in pairs; an odd trailing digit is
                                        // dropped, so "ABC" gives { 0xAB }.
                                        for (int i = 0; i < reString.Length / 2; i++)
                                        {
                                            string reValue = reString.Substring(i * 2, 2);
                                            returnedValue.Add(byte.Parse(reValue, NumberStyles.AllowHexSpecifier));
                                        }
                                    }
                                    catch (Exception)
                                    {
                                        returnedValue.Clear();
                                        returnedValue.Add(0);
                                        returnedValue.Add(0);

                                    }
                                }
                            }
                            else
                            {
                                returnedValue.Clear();
                                returnedValue.Add(0);
                                returnedValue.Add(0);
                            }
                        }
                    }
                    else
                    {
                        returnedValue.Clear();
                        returnedValue.Add(0);
                    }
                }
                else
                {
                    returnedValue.Clear();
                    returnedValue.Add(0);
                }
            }

            else
            {
                returnedValue.Clear();
                returnedValue.Add(0);
            }

            return returnedValue.ToArray();
        }

        /// <summary>
        /// Determines whether the string passed is a valid hex representation in string.
        /// </summary>
        /// <returns><c>true</c> if is string in hex format the specified dataString; otherwise, <c>false</c>.</returns>
        /// <param name="dataString">Data string.</param>
        public static bool IsStringInHexFormat(string dataString)
        {
            // \A and \Z anchor the whole string, so any space or prefix such as "0x" fails the
            // match. Null input throws.
            return Regex.IsMatch(dataString, @"\A\b[0-9a-fA-F]+\b\Z");
        }


        /// <summary>
        /// Returns the energy data.
        /// </summary>
        /// <returns>The energy data as comma separated values.</returns>
        /// <param name="data">Data.</param>
        public string ReturnEnergyData(byte[] data)
        {
            string returnedDataString = string.Empty;

            if (data != null)
            {
                if (!(data.Length < 6))
                {
                    // The fields are little-endian: a 2-byte value, a 1-byte value, then a 3-byte
                    // value. For example, bytes 01 00 05 02 00 00 give "1 , 5 , 2".
                    returnedDataString = ((data[1] * 256) + data[0]).ToString() + " , ";
                    returnedDataString += data[2].ToString() + " , ";
                    returnedDataString += ((data[5] * 65536) + (data[4] * 256) + (data[3])).ToString();
                }
            }

            return returnedDataString;

        }

        /// <summary>
        /// Read data 
        /// </summary>
        public void Read()
        {
            byte[] data = new byte[2];

            if (comport != null)
            {
                if (comport.PortName != "")
                {

                    if (modbus != null)
                    {
                        // The port is opened for each call and closed after it, so commands never
                        // share an open connection.
                        Communication.InitializedRS485(comport);
                        if (Communication.IsConnected)
                        {

                            try
                            {
                                if (ReadFunctionCode == ModbusProtocol.ModBus2.FunctionCode.ReadHoldingRegisters)
                                {
                                    modbus.Func03_ReadHoldingRegisters(Address, Register, DataSize, ref data);
                                }
                                else if (ReadFunctionCode == ModbusProtocol.ModBus2.FunctionCode.ReadInputRegister)
                                {
                                    modbus.Func04_ReadInputRegisters(Address, Register, DataSize, ref data);
                                }

                                _ErrorComLog = modbus.ErrorMessageLog;
                            }
                            catch (Exception ex)
                            {
                                this._ErrorComLog = ex.Message;
                            }
                            // Data is replaced even when the read threw, so after a failure it
                            // holds whatever the call left in the 2-byte buffer.
                            Data = data;

                            _SendString = modbus.SendMessagesString;
                            _ResponseString = modbus.ReadMessagesString;
                            _MessageCommStatus = modbus.modbusStatus;



                            Communication.UnInitializedRS485();
                        }
                        else
                            _MessageCommStatus = "Error: Serial Port Open Initialization Failed.";

                    }
                    else
                        _MessageCommStatus = "Error: ModBus Class Not Initialized.";

                }
                else
                    _MessageCommStatus = "Error: Serial Port Not set";
            }
            else
                _MessageCommStatus = "Error: Serial Port Settings is empty.";
        }

        /// <summary>
        /// Executes the read command. DataCom.SpecificDataCom must be predefined. Function Code must also be pre-defined.
        /// </summary>
        public void ExecuteRead()
        {
            byte[] data = new byte[2];


            if (newModBus != null)
            {
                this.isErrorFromComInterface = false;
                DataCom.Initialized();
                if (DataCom.IsConnected)
                {
                    try
                    {
                        // Both protocols use the same function code numbering, so the enum value
                        // is cast straight across.
                        if (!newModBus.Read((CytaLio.ModbusProtocol.ModBusInterface.FunctionCode)this.ReadFunctionCode, Address, Register, DataSize, ref data))
                        {
                            this.IsError = true;
                            _ErrorComLog = newModBus.ErrorMessageLog;
                        }
                        else
                        {
                            this.IsError = false;
                            _ErrorComLog = "No Error";
                        }
                    }
                    catch (Exception ex)
                    {
                        this.IsError = true;
                        _ErrorComLog = ex.Message;
                    }
                    // As in Read, Data is overwritten whether or not the transfer succeeded; check
                    // IsError before using it.
                    Data = data;

                    _SendString = newModBus.SendMessagesString;
                    _ResponseString = newModBus.ReadMessagesString;
                    _MessageCommStatus = newModBus.modbusStatus;

                    // The port is closed only on the connected path; the failure branch below
                    // never opened it.
                    DataCom.Close();
                }
                else
                {
                    this.IsError = true;
                    this.isErrorFromComInterface = true;
                    _MessageCommStatus = "Error: Serial Port Open Initialization Failed.";
                    _ErrorComLog = _MessageCommStatus;

                }
            }
            else
                _MessageCommStatus = "Error: ModBus Class Not Initialized.";
        }


        /// <summary>
        /// Executes the write command. DataCom.SpecificDataCom must be predefined. Function Code must also be pre-defined.
        /// </summary>
        public void ExecuteWrite()
        {
            short[] data = new short[2];

            if (newModBus != null)
            {
                this.isErrorFromComInterface = false;
                DataCom.Initialized();
                if (DataCom.IsConnected)
                {
                    try
                    {
                        // The response words come back in data; the command's Data is sent as it
                        // is and is not changed by the write.
                        if (!newModBus.Write((CytaLio.ModbusProtocol.ModBusInterface.FunctionCode)this.WriteFunctionCode, Address, Register, Data, ref data))
                        {
                            this.IsError = true;
                            _ErrorComLog = newModBus.ErrorMessageLog;
                        }
                        else
                        {
                            this.IsError = false;
                            _ErrorComLog = "No Error";
                        }
                    }
                    catch (Exception ex)
                    {
                        this.IsError = true;
                        _ErrorComLog = ex.Message;
                    }

                    _SendString = newModBus.SendMessagesString;
                    _ResponseString = newModBus.ReadMessagesString;
                    _MessageCommStatus = newModBus.modbusStatus;

                    DataCom.Close();
                }
                else
                {
                    this.IsError = true;
                    this.isErrorFromComInterface = true;
                    _MessageCommStatus = "Error: Serial Port Open Initialization Failed.";
                    _ErrorComLog = _MessageCommStatus;

                }
            }
            else
                _MessageCommStatus = "Error: ModBus Class Not Initialized.";
        }



        /// <summary>
        /// Write data.
        /// </summary>
        public void Write()
        {
            short[] data = new short[2];

            if (comport != null)
            {
                if (comport.PortName != "")
                {

                    if (modbus != null)
                    {
                        Communication.InitializedRS485(comport);
                        if (Communication.IsConnected)
                        {

                            try
                            {

                                if (WriteFunctionCode == ModbusProtocol.ModBus2.FunctionCode.WriteSingleRegister)
                                {
                                    // Only the first two bytes of Data are sent, packed big-endian
                                    // into one register value.
                                    modbus.Func06_WriteSingleRegister(Address, Register, ConvertDataByteToHex(Data), ref data);
                                }
                                else if (WriteFunctionCode == ModbusProtocol.ModBus2.FunctionCode.WriteSingleCoil)
                                {
                                    modbus.Func05_WriteSingleCoil(Address, Register, ConvertDataByteToHex(Data), ref data);
                                }
                                else if (WriteFunctionCode == ModbusProtocol.ModBus2.FunctionCode.DirectSerialWrite)
                                {
                                    modbus.DirectSerialWrite(Address, Register, Data, ref data);
                                }


                                _ErrorComLog = modbus.ErrorMessageLog;
                            }
                            catch (Exception ex)
                            {
                                this._ErrorComLog = ex.Message;
                            }

                            _SendString = modbus.SendMessagesString;
                            _ResponseString = modbus.ReadMessagesString;
                            _MessageCommStatus = modbus.modbusStatus;

                            Communication.UnInitializedRS485();
                        }
                        else
                            _MessageCommStatus = "Error: Serial Port Open Initialization Failed.";

                    }
                    else
                        _MessageCommStatus = "Error: ModBus Class Not Initialized.";

                }
                else
                    _MessageCommStatus = "Error: Serial Port Not set";
            }
            else
                _MessageCommStatus = "Error: Serial Port Settings is empty.";
        }

        /// <summary>
        /// Convert Data from Byte content to a 2Bytes Value.
        /// </summary>
        /// <returns>Value of byte format if encapsulated into 2 bytes.</returns>
        /// <param name="data">Data.</param>
        public static ushort ConvertDataByteToHex(byte[] data)
        {
            if (data != null)
            {
                // At least two bytes are required; a shorter array throws. For example, { 0x12,
                // 0x34 } gives 0x1234.
                ushort LowByte = data[1];
                ushort HighByte = data[0];
                HighByte = (ushort)(HighByte << 8);
                return (ushort)(HighByte | LowByte);
            }
            else
                return 0;
        }


        /// <summary>
        /// Sets the retry max limit.
        /// </summary>
        /// <param name="retryLimit">Retry limit.</param>
        public void SetRetryMAxLimit(int retryLimit)
        {
            if (this.newModBus != null)
            {
                newModBus.RetryLimit = retryLimit;
            }
        }

        /// <summary>
        /// Ons the ly hex in string.
        /// </summary>
        /// <returns><c>true</c>, if ly hex in string was oned, <c>false</c> otherwise.</returns>
        /// <param name="test">Test.</param>
        public bool OnlyHexInString(string test)
        {
            return Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");
        }
        #endregion
    }
}
