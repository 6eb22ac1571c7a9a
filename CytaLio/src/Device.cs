/*
 * Describes one device model: its names, Modbus slave address, command templates, bootloader and
 * blackbox settings, and a profile of record files. Construction builds ten default record-file
 * entries, and GenerateConfigurationForBlackBox fills a fixed parameter table.
 * GetFileSingleRecordFromDevice joins a RecordFile to the communication layer. It opens DataCom,
 * reads through this instance's ModBusInterface at Address, then closes DataCom, so a device and
 * its settings must first be chosen through DataCom.SetDevice. The command lookups search Commands
 * by register and return a match or null.
 */
using CytaLio.ModbusProtocol;
using CytaLio.XDb;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CytaLio
{
    /// <summary>
    /// Device Information Region
    /// </summary>
    public class Device : XDbBase
    {
        // =============================
        // Public Constants
        // =============================
        public enum device_type : int
        {
            /// <summary>
            /// ACDC is 0, and DCDC, given no value, becomes 1. InputType stores one of these two.
            /// </summary>
            ACDC = 0,
            DCDC
        }
         

        /// <summary>
        /// These constants let callers write Device.ACDC instead of Device.device_type.ACDC. Being
        /// const, they are compiled into any code that uses them.
        /// </summary>
        public const device_type ACDC = device_type.ACDC;
        public const device_type DCDC = device_type.DCDC;

        // =============================
        // Private Members / Fields
        // =============================
        /// <summary>
        /// MODBUS (All Commands)
        /// </summary>
        ModBusInterface newModBus = new ModBusInterface();

        /// <summary>
        /// This class only stores the abort request, through SetAbortSCanDevice, and reports it,
        /// through GetAbortScanDeviceStatus. Scanning code has to poll it to stop.
        /// </summary>
        bool m_AbortScanDEvice = false;

        /// <summary>
        /// RecordDataFile is XmlIgnore, so it is never read from XML. Building it here gives every
        /// instance, including one XmlSerializer creates through this constructor, the ten default
        /// record files.
        /// </summary>
        public Device()
        {
          GenerateProfileForRecordDataFile();
        }


        /// <summary>
        /// Name and Model are joined into ConfigDisplayName.
        /// </summary>
        public string Name { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// Defines Device Type of ACDC or DCDC
        /// </summary>
        public device_type InputType { get; set; }

        /// <summary>
        /// MODBUS (Slave Address)
        /// </summary>
        public byte Address { get; set; }

        /// <summary>
        /// GetCommand and both GetNewCommand overloads search this list by register, and
        /// GetEnableCommands filters it by Enabled.
        /// </summary>
        public List<Command> Commands { get; set; }

        public string ImageString { get; set; }

        public string AutoDetectID { get; set; }

        public string FWConsoleFileName { get; set; }

        public List<Bootloader> BootloadConfig { get; set; }

        public string[] CategoryOption { get; set; }

        [XmlIgnore]
        public string ConfigDisplayName
        {
            // The name is derived and never serialized; for example, Model "A1" and Name "B" give
            // "A1_B".
            get { return this.Model + "_" + this.Name; }
        }

        //SSDS Datan Members
        /// <summary>
        /// Output Quantity for the selected device
        /// </summary>
        public UInt16 NumberOfOutputs { get; set; }
        public List<AddressRange> AssignAddressRange { get; set; }
        public List<string> TemperatureLabels { get; set; }
        /// <summary>
        /// GenerateConfigurationForBlackBox replaces this with a new list, dropping any earlier
        /// entries.
        /// </summary>
        public List<BlackBoxParameter> BlackBoxParameters { get; set; }
        
        // Filed for FW File Location and others
        public String FWBinConsoleFileName { get; set; }

        // Black Box Record File address in the Device
        [XmlIgnore]
        public List<RecordFile> RecordDataFile { get; set; }

        // ==============================
        // Public Methods
        // ==============================
        #region Device Commands               
        public Command GetCommand(ushort register)
        {
            // This is a linear search in which the first command with an equal Register wins, so a
            // duplicate register hides later entries. No match returns null.
            foreach (Command command in Commands)
            {
                if (command.Register == register)
                {
                    return command;
                }
            }
            return null;
        }
        /// <summary>
        /// Builds a new Command from the matching template, taking the caller's address and enabled
        /// flag and keeping the template's name, transaction, data format and size. The template in
        /// Commands is not modified. Because register is a byte, this overload can only find
        /// registers 0 to 255.
        /// </summary>
        public Command GetNewCommand(byte address, byte register,bool enabled)
        {
            foreach (Command command in Commands)
            {
                if (command.Register == register)
                {
                    Command comNew = new Command()
                    {
                        Address = address,
                        Register = command.Register,
                        Name = command.Name,
                        Transaction = command.Transaction,
                        DataFormat = command.DataFormat,
                        DataSize = command.DataSize,
                        Enabled = enabled
                    };
                    return comNew;
                }
            }
            return null;
        }
        /// <summary>
        /// Works like the overload above, except that the transaction also comes from the caller,
        /// so a template's Read access can be replaced with Write or RWType.
        /// </summary>
        public Command GetNewCommand(byte address, byte register,Command.Transactions transaction, bool enabled)
        {
            foreach (Command command in Commands)
            {
                if (command.Register == register)
                {
                    Command comNew = new Command()
                    {
                        Address = address,
                        Register = command.Register,
                        Name = command.Name,
                        Transaction = transaction,
                        DataFormat = command.DataFormat,
                        DataSize = command.DataSize,
                        Enabled = enabled
                    };
                    return comNew;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null, not an empty list, both when Commands is null and when no command is
        /// enabled, so callers must check for null.
        /// </summary>
        public List<Command> GetEnableCommands()
        {
            if (Commands != null)
            {
                var listCommand = from cmd in Commands
                                  where cmd.Enabled == true
                                  select cmd;
                // Count() runs the query once and ToList() runs it again; the result holds the
                // same Command objects, not copies.
                if (listCommand.Count() > 0) return listCommand.ToList();
            }
            return null;
        }

        public void SetAbortSCanDevice(bool abort)
        {
            m_AbortScanDEvice = abort;
        }

        public bool GetAbortScanDeviceStatus()
        {
            return m_AbortScanDEvice;
        }

        private void GenerateProfileForRecordDataFile() 
        {
            try
            {
                // An existing list is cleared rather than appended to, so a repeated call does not
                // duplicate entries.
                if (RecordDataFile == null)
                    RecordDataFile = new List<RecordFile>();
                else
                    RecordDataFile.Clear();

                // Builds ten entries with file numbers 0 to 9, each with record 0, type 0x06 and
                // length 38.
                for (ushort index = 0; index < 10; index++)
                {
                    AddFileRecord(index);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Each call appends one record file of type 0x06, and nothing happens while RecordDataFile
        /// is null. A file number that is already present is added again, not rejected.
        /// </summary>
        public void AddFileRecord(ushort fileNumber = 0, ushort recordNumber = 0,ushort lenght = 38)
        {
            try
            {
                if (RecordDataFile != null)
                    RecordDataFile.Add(new RecordFile(0x06, fileNumber, recordNumber, lenght));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion


        /// <summary>
        /// Opens the connection, reads one record and closes it again. Returns null with no error
        /// when the device is not connected. An empty reply gives a zero-filled list and an error.
        /// If the read throws, the connection is closed and the exception passed on.
        /// </summary>
        public List<ushort> GetFileSingleRecordFromDevice(RecordFile recordFile, out bool isError, out string errorMessage)
        {
            // Stays null unless DataCom reports a connection, which lets the caller tell a read
            // that never happened from an empty one.
            List<ushort> data = null;

            bool isErr = false;
            string errMsg = "";

            if (newModBus != null)
            {
                // Opens whichever interface DataCom.SetDevice selected earlier. Every connected
                // path below closes it again.
                DataCom.Initialized();

                if (DataCom.IsConnected)
                {
                    try
                    {
                        data = new List<ushort>();
                        // Address is this device's slave address. The reply's words are copied
                        // into the fresh list.
                        data.AddRange(newModBus.ReadSingleFileRecord(Address, recordFile));

                        if (data.Count > 0)
                        {

                        }
                        else
                        {
                            if (recordFile != null)
                            {
                                // Adds one zero word per requested word, so Lenght 38 gives 38
                                // zeros and the caller still gets a list of the expected size.
                                ushort[] zero = new ushort[recordFile.Lenght];
                                data.AddRange(zero);
                                isErr = true;
                                // DataCom's message is used when the transport flagged a failure;
                                // otherwise the Modbus layer's status text explains the empty
                                // reply.
                                if (DataCom.isError)
                                {
                                    errMsg = DataCom.ErrorMsg;
                                }
                                else
                                {
                                    errMsg = newModBus.modbusStatus;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The link is closed before the exception is rethrown, so a failed read
                        // does not leave the port open.
                        DataCom.Close();
                        throw ex;
                    }
                    DataCom.Close();

                }
            }
            else
            {
                isErr = true;
                errMsg = "Modbus Class Interface is null";
            }

            // The out parameters are assigned only here, after every branch, so each way out of
            // the method sets them.
            isError = isErr;
            errorMessage = errMsg;

            return data;

        }
        public void GenerateConfigurationForBlackBox()
        {

            try
            {
                // Replaces any earlier table with a new one of 37 entries.
                BlackBoxParameters = new List<BlackBoxParameter>();

                // The first argument rises by one for each entry whose second argument is 0x02,
                // and by two after the 0x04 entry at 0x23, which puts the last entry at 0x25.
                // RESERVED, TOTAL TIME and TIME SINCE LAST carry 0xFFFF as their last argument.
                BlackBoxParameters.Add(new BlackBoxParameter(0x00, 0x02, "STATUS_WORD", 0x0000, "", 0x0070));
                BlackBoxParameters.Add(new BlackBoxParameter(0x01, 0x02, "STATUS_INPUT", 0x0000, "", 0x0071));
                BlackBoxParameters.Add(new BlackBoxParameter(0x02, 0x02, "STATUS_VOUT", 0x0000, "", 0x0072));
                BlackBoxParameters.Add(new BlackBoxParameter(0x03, 0x02, "STATUS_IOUT", 0x0000, "", 0x0073));
                BlackBoxParameters.Add(new BlackBoxParameter(0x04, 0x02, "STATUS_MFR_SPECIFIC", 0x0000, "", 0x0074));
                BlackBoxParameters.Add(new BlackBoxParameter(0x05, 0x02, "STATUS_STANDBY", 0x0000, "", 0x0075));
                BlackBoxParameters.Add(new BlackBoxParameter(0x06, 0x02, "STATUS_TEMPERATURE", 0x0000, "", 0x0076));
                BlackBoxParameters.Add(new BlackBoxParameter(0x07, 0x02, "STATUS_FAN_1_2", 0x0000, "", 0x0071));
                BlackBoxParameters.Add(new BlackBoxParameter(0x08, 0x02, "RESERVED", 0x0000, "", 0xFFFF));
                BlackBoxParameters.Add(new BlackBoxParameter(0x09, 0x02, "PSU_OUTPUT_VOLTAGE", 0x0000, "", 0x00B0));
                BlackBoxParameters.Add(new BlackBoxParameter(0x0A, 0x02, "PSU_OUTPUT_CURRENT", 0x0000, "", 0x00B1));
                BlackBoxParameters.Add(new BlackBoxParameter(0x0B, 0x02, "PSU_OUTPUT_POWER", 0x0000, "", 0x00B2));
                BlackBoxParameters.Add(new BlackBoxParameter(0x0C, 0x02, "RESERVED", 0x0000, "", 0xFFFF));
                BlackBoxParameters.Add(new BlackBoxParameter(0x0D, 0x02, "PSU_INPUT_VOLTAGE", 0x0000, "", 0x00B4));
                BlackBoxParameters.Add(new BlackBoxParameter(0x0E, 0x02, "PSU_INPUT_CURRENT", 0x0000, "", 0x00B5));
                BlackBoxParameters.Add(new BlackBoxParameter(0x0F, 0x02, "PSU_INPUT_POWER", 0x0000, "", 0x00B6));
                BlackBoxParameters.Add(new BlackBoxParameter(0x10, 0x02, "PSU_TEMP1- FWD FWL1", 0x0000, "", 0x00B7));
                BlackBoxParameters.Add(new BlackBoxParameter(0x11, 0x02, "PSU_TEMP2- FWD FWL2", 0x0000, "", 0x00B8));
                BlackBoxParameters.Add(new BlackBoxParameter(0x12, 0x02, "PSU_TEMP3- TRF1", 0x0000, "", 0x00B9));
                BlackBoxParameters.Add(new BlackBoxParameter(0x13, 0x02, "PSU_TEMP4- TRF2", 0x0000, "", 0x00BA));
                BlackBoxParameters.Add(new BlackBoxParameter(0x14, 0x02, "PSU_TEMP0- BOOST", 0x0000, "", 0x00BB));
                BlackBoxParameters.Add(new BlackBoxParameter(0x15, 0x02, "PSU_TEMP5- AUXILLARY", 0x0000, "", 0x00BC));
                BlackBoxParameters.Add(new BlackBoxParameter(0x16, 0x02, "PSU_TEMP6-AMBIENT", 0x0000, "", 0x00BD));
                BlackBoxParameters.Add(new BlackBoxParameter(0x17, 0x02, "PSU RPM FAN0", 0x0000, "", 0x00BE));
                BlackBoxParameters.Add(new BlackBoxParameter(0x18, 0x02, "PSU RPM FAN1", 0x0000, "", 0x00BF));
                BlackBoxParameters.Add(new BlackBoxParameter(0x19, 0x02, "STBY_OUTPUT_VOLTAGE", 0x0000, "", 0x00B0));
                BlackBoxParameters.Add(new BlackBoxParameter(0x1A, 0x02, "STBY_OUTPUT_CURRENT", 0x0000, "", 0x00B1));
                BlackBoxParameters.Add(new BlackBoxParameter(0x1B, 0x02, "MODULE CONFIG", 0x0000, "", 0x0087));
                BlackBoxParameters.Add(new BlackBoxParameter(0x1C, 0x02, "VREF_TRIM", 0x0000, "", 0x0085));
                BlackBoxParameters.Add(new BlackBoxParameter(0x1D, 0x02, "IREF_TRIM", 0x0000, "", 0x0086));
                BlackBoxParameters.Add(new BlackBoxParameter(0x1E, 0x02, "BAUD_RATE_CONFIG", 0x0000, "", 0x00AB));
                BlackBoxParameters.Add(new BlackBoxParameter(0x1F, 0x02, "VREF_MAX_LIMIT", 0x0000, "", 0x0097));
                BlackBoxParameters.Add(new BlackBoxParameter(0x20, 0x02, "IREF_MAX_LIMIT", 0x0000, "", 0x0098));
                BlackBoxParameters.Add(new BlackBoxParameter(0x21, 0x02, "RESERVED", 0x0000, "", 0xFFFF));
                BlackBoxParameters.Add(new BlackBoxParameter(0x22, 0x02, "RESERVED", 0x0000, "", 0xFFFF));
                BlackBoxParameters.Add(new BlackBoxParameter(0x23, 0x04, "TOTAL TIME", 0x0000, "", 0xFFFF));
                BlackBoxParameters.Add(new BlackBoxParameter(0x25, 0x04, "TIME SINCE LAST", 0x0000, "", 0xFFFF));

            }
            catch (Exception ex)
            {
                throw ex;
            }
                    }
        
        #region Others
        public void GetBlockRegisterData(ushort startAddress, ushort numberOfRegisters)
        {
        }
        public void GetMonitoringBlockData(int startAddress)
        {

        }
        public void GetManufacturingBlockData()
        {

        }
        public void GetConfigurationBlockData()              
        {
        }
        #endregion
    }
}
