/*
 * Drives relay modules by Modbus over a serial port through static methods that share one Modbus
 * instance and the public static settings, _MessagesString and _MessageCommStatus. Each method
 * that talks to a device checks settings and settings.PortSettings, opens the port with the saved
 * serial parameters or a caller-given port name, sends one Fc6 register write or one-register Fc3
 * read, copies the Modbus message and status text into the static fields, and closes the port. A
 * failed check or open stores a fixed error text, sends nothing and yields 0 where a value is
 * returned. SetDeviceAddress chooses the target address; ChangeAddress rewrites the device's
 * address register without updating it.
 */
using System;
using System.Text;
using CytaLio.XDb;
namespace CytaLio.ITS
{
    public static class RelayFunction
    {
        /// <summary>
        /// Shared by every method here except the ReadModuleStatus overload that takes its own
        /// Modbus instance; each successful Open is followed by a single request and a Close, so
        /// the port is reopened with whatever settings are current on the next call.
        /// </summary>
        private static CytaLio.ModbusProtocol.Modbus modBusTransaction = new CytaLio.ModbusProtocol.Modbus();

        
        /// <summary>
        /// Maps 0 to 15 onto the DeviceAddress members 0xD0 to 0xDF, so the result equals 0xD0 plus
        /// the input: 10 gives DeviceAddress_DA (0xDA). Any input above 15 matches no case and
        /// keeps the D0 default.
        /// </summary>
        public static CytaLio.ITS.RelayFunction.DeviceAddress GetDeviceAddress(byte address)
        {
            CytaLio.ITS.RelayFunction.DeviceAddress deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D0;

            switch (address)
            {
                case 0: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D0; break;
                case 1: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D1; break;
                case 2: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D2; break;
                case 3: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D3; break;
                case 4: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D4; break;
                case 5: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D5; break;
                case 6: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D6; break;
                case 7: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D7; break;
                case 8: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D8; break;
                case 9: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_D9; break;
                case 10: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_DA; break;
                case 11: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_DB; break;
                case 12: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_DC; break;
                case 13: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_DD; break;
                case 14: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_DE; break;
                case 15: deviceAddr = CytaLio.ITS.RelayFunction.DeviceAddress.DeviceAddress_DF; break;
            }

            return deviceAddr;
        }

        public static string[] GetPortNames()
        {
            return System.IO.Ports.SerialPort.GetPortNames();
        }
        /// <summary>
        /// Closes the shared Modbus instance and copies its status text, so afterwards
        /// _MessageCommStatus reflects the close rather than the last request.
        /// </summary>
        public static bool CloseSerial()
        {
            bool status = modBusTransaction.Close();
            _MessageCommStatus = modBusTransaction.modbusStatus;

            return status;
        }
        /// <summary>
        /// Writes relayState to register 0xAC of settings.DeviceAddress with one Fc6 request over
        /// the saved port. On success _MessagesString takes the Modbus instance's
        /// SendMessagesString; a failed check instead stores its own error text, sends nothing and
        /// leaves _MessageCommStatus at its previous value.
        /// </summary>
        public static void SetAllRelayModule(RelayState relayState)
        {
            // The checks run from outer to inner so that no property is read through a null
            // reference, and the first one that fails decides which error text is stored.
            if (settings != null)
            {

                if (settings.PortSettings != null)
                {
                    Comports com = settings.PortSettings;

                    if (modBusTransaction != null)
                    {
                        if (modBusTransaction.Open(com.PortName, com.Baudrate, com.DataBits, com.PortParity, com.PortStopBits))
                        {
                            // The Fc6 call takes this buffer by ref; its contents are not read
                            // back here.
                            short[] values = new short[8];
                            // The enum's ushort value is the register value itself: RelayA_ON
                            // writes 0x5555 and BothRelayOff writes 0.
                            modBusTransaction.SendFc6(settings.DeviceAddress, 0xAC, (ushort)relayState, ref values);
                            _MessagesString = modBusTransaction.SendMessagesString;
                            _MessageCommStatus = modBusTransaction.modbusStatus;
                            modBusTransaction.Close();
                        }
                        else
                        {
                            _MessagesString = "Error: Serial Port Open Initialization Failed.";
                        }
                    }
                    else
                    {
                        _MessagesString = "Error: ModBus Class Not Initialized.";
                    }
                }
                else
                {
                    _MessagesString = "Error: Serial Port Settings is empty.";
                }
            }
            else
            {
                _MessagesString = "Error: ITS GUI Settings is empty.";
            }

            
        }
        /// <summary>
        /// Writes NewAddress, for example 0xD1 for DeviceAddress_D1, into register 0xAA of the
        /// device at the current settings.DeviceAddress. settings.DeviceAddress is not changed, so
        /// later calls still target the old address until SetDeviceAddress is called with the new
        /// one.
        /// </summary>
        public static void ChangeAddress(DeviceAddress NewAddress)
        {
            if(settings != null)
            {

                if (settings.PortSettings != null)
                {
                    Comports com = settings.PortSettings;

                    if (modBusTransaction != null)
                    {
                        if (modBusTransaction.Open(com.PortName, com.Baudrate, com.DataBits, com.PortParity, com.PortStopBits))
                        {
                            short[] values = new short[8];
                            modBusTransaction.SendFc6(settings.DeviceAddress, 0xAA, (ushort)NewAddress, ref values);
                            _MessagesString = modBusTransaction.SendMessagesString;
                            _MessageCommStatus = modBusTransaction.modbusStatus;
                            modBusTransaction.Close();
                        }
                        else
                        {
                            _MessagesString = "Error: Serial Port Open Initialization Failed.";
                        }
                    }
                    else 
                    {
                        _MessagesString = "Error: ModBus Class Not Initialized.";
                    }
                }
                else
                {
                    _MessagesString = "Error: Serial Port Settings is empty.";
                }



            }
            else
            {
                _MessagesString = "Error: ITS GUI Settings is empty.";
            }
        }
        
        /// <summary>
        /// Issues an Fc3 request for one register at 0xAA on the device whose address is passed in,
        /// using the saved port.
        /// </summary>
        public static short ReadDeviceAddress(byte newDeviceAddress)
        {

            // Starts at 0, which is what is returned when any check or the port open fails.
            short deviceAddress = 0;
            
            if (settings != null)
            {

                if (settings.PortSettings != null)
                {
                    Comports com = settings.PortSettings;

                    if (modBusTransaction != null)
                    {
                        if (modBusTransaction.Open(com.PortName, com.Baudrate, com.DataBits, com.PortParity, com.PortStopBits))
                        {

                            // 0xAA is the same register ChangeAddress writes to; the value read
                            // lands in deviceAddress through the ref argument, and _MessagesString
                            // takes the read-side message text rather than the send-side text the
                            // write methods store.
                            modBusTransaction.SendFc3(newDeviceAddress, 0xAA, 0x01, ref deviceAddress);
                            _MessagesString = modBusTransaction.ReadMessagesString;
                            _MessageCommStatus = modBusTransaction.modbusStatus;

                            modBusTransaction.Close();
                        }
                        else
                        {
                            _MessagesString = "Error: Serial Port Open Initialization Failed.";
                        }
                    }
                    else
                    {
                        _MessagesString = "Error: ModBus Class Not Initialized.";
                    }
                }
                else
                {
                    _MessagesString = "Error: Serial Port Settings is empty.";
                }

            }
            else
            {
                _MessagesString = "Error: ITS GUI Settings is empty.";
            }

            return deviceAddress;
        }
        /// <summary>
        /// Same Fc6 write to register 0xAC as the other overload, but opens portName instead of the
        /// saved PortName; baud rate, data bits, parity and stop bits still come from
        /// settings.PortSettings, which must therefore be non-null. SetAll_ITSRelayModule calls
        /// this once per assigned unit port.
        /// </summary>
        public static void SetAllRelayModule(string portName, RelayState relayState)
        {
            if (settings != null)
            {

                if (settings.PortSettings != null)
                {
                    Comports com = settings.PortSettings;

                    if (modBusTransaction != null)
                    {
                        if (modBusTransaction.Open(portName, com.Baudrate, com.DataBits, com.PortParity, com.PortStopBits))
                        {
                            short[] values = new short[8];
                            modBusTransaction.SendFc6(settings.DeviceAddress, 0xAC, (ushort)relayState, ref values);
                            _MessagesString = modBusTransaction.SendMessagesString;
                            _MessageCommStatus = modBusTransaction.modbusStatus;
                            modBusTransaction.Close();
                        }
                        else
                        {
                            _MessagesString = "Error: Serial Port Open Initialization Failed.";
                        }
                    }
                    else
                    {
                        _MessagesString = "Error: ModBus Class Not Initialized.";
                    }
                }
                else
                {
                    _MessagesString = "Error: Serial Port Settings is empty.";
                }
            }
            else
            {
                _MessagesString = "Error: ITS GUI Settings is empty.";
            }
        }
        /// <summary>
        /// Reads one holding register at 0x55 from settings.DeviceAddress over the saved port and
        /// returns its raw value; 0 comes back when a check or the open fails.
        /// </summary>
        public static short ModuleDetect()
        {
            short value = 0;
            
            if (settings != null)
            {

                if (settings.PortSettings != null)
                {
                    Comports com = settings.PortSettings;

                    if (modBusTransaction != null)
                    {
                        if (modBusTransaction.Open(com.PortName, com.Baudrate, com.DataBits, com.PortParity, com.PortStopBits))
                        {

                            modBusTransaction.SendFc3(settings.DeviceAddress, 0x55, 0x01, ref value);
                            _MessagesString = modBusTransaction.ReadMessagesString;
                            _MessageCommStatus = modBusTransaction.modbusStatus;
                            modBusTransaction.Close();
                        }
                        else
                        {
                            _MessagesString = "Error: Serial Port Open Initialization Failed.";
                        }
                    }
                    else
                    {
                        _MessagesString = "Error: ModBus Class Not Initialized.";
                    }
                }
                else
                {
                    _MessagesString = "Error: Serial Port Settings is empty.";
                }
            }
            else
            {
                _MessagesString = "Error: ITS GUI Settings is empty.";
            }

            return value;
        }
        /// <summary>
        /// Sets the address every other call talks to.
        /// </summary>
        public static bool SetDeviceAddress(byte deviceAddress)
        {
            // settings is read without the null check the port-opening methods make, so a null
            // settings throws NullReferenceException here; otherwise the return is always true,
            // and nothing is sent to the device.
            settings.DeviceAddress = deviceAddress;
            return true;
        }
        /// <summary>
        /// Returns the saved address only; unlike the overload taking a byte, it does not contact
        /// the device.
        /// </summary>
        public static byte ReadDeviceAddress()
        {
            return settings.DeviceAddress;
        }
        /// <summary>
        /// Same register 0x55 read as ModuleDetect(), but on portName, with the other serial
        /// parameters taken from settings.PortSettings.
        /// </summary>
        public static short ModuleDetect(string portName)
        {
            short value = 0;
            
            if (settings != null)
            {

                if (settings.PortSettings != null)
                {
                    Comports com = settings.PortSettings;

                    if (modBusTransaction != null)
                    {
                        if (modBusTransaction.Open(portName, com.Baudrate, com.DataBits, com.PortParity, com.PortStopBits))
                        {

                            modBusTransaction.SendFc3(settings.DeviceAddress, 0x55, 0x01, ref value);
                            _MessagesString = modBusTransaction.ReadMessagesString;
                            _MessageCommStatus = modBusTransaction.modbusStatus;
                            modBusTransaction.Close();
                        }
                        else
                        {
                            _MessagesString = "Error: Serial Port Open Initialization Failed.";
                        }
                    }
                    else
                    {
                        _MessagesString = "Error: ModBus Class Not Initialized.";
                    }
                }
                else
                {
                    _MessagesString = "Error: Serial Port Settings is empty.";
                }
            }
            else
            {
                _MessagesString = "Error: ITS GUI Settings is empty.";
            }

            return value;
        }
        private static short GetModuleControlStatus(short value)
        {
            short ctrlStatus = 0;

            return ctrlStatus;
        }
        /// <summary>
        /// Produces the byte as eight binary digits, most significant first: Convert.ToString gives
        /// the shortest binary form, Int32.Parse reads it as a decimal number, and D8 pads it with
        /// leading zeros. For 5, "101" becomes 101 and then "00000101"; 255 gives 11111111, which
        /// still fits in an Int32.
        /// </summary>
        public static string HexToBitConverter(byte hexValue)
        {
            return string.Format("{0:D8}", Int32.Parse(Convert.ToString(hexValue, 2)));
        }
        
        /// <summary>
        /// Reads the register numbered by ModuleRegisters and returns a two-bit field from it, 0 to
        /// 3. A failed check or open also returns 0, so a 0 result alone does not show that the
        /// device answered.
        /// </summary>
        public static short ReadModuleStatus(Modules ModuleRegisters)
        {

            short holdingReg = 0;
            short ctrlStatus = 0;
            
            if (settings != null)
            {

                if (settings.PortSettings != null)
                {
                    Comports com = settings.PortSettings;

                    if (modBusTransaction != null)
                    {
                        if (modBusTransaction.Open(com.PortName, com.Baudrate, com.DataBits, com.PortParity, com.PortStopBits))
                        {

                            modBusTransaction.SendFc3(settings.DeviceAddress,(ushort)ModuleRegisters, 0x01, ref holdingReg);

                            // BitConverter uses the machine's byte order, so on a little-endian
                            // machine index 0 is the register's low byte; the high byte is not
                            // used.
                            var ModuleArray = BitConverter.GetBytes(holdingReg);

                            string Module = "00";

                            if (ModuleArray.Length >= 2)
                            {
                                Module = HexToBitConverter( ModuleArray[0]);
                            }

                            // Index 0 of the string is bit 7, so characters 3 and 4 are bits 4 and
                            // 3 and the result equals (lowByte >> 3) & 3. For a low byte of 0x18,
                            // "00011000" gives "11", which is 3; for 0x10, "00010000" gives "10",
                            // which is 2.
                            ctrlStatus = Convert.ToInt16(Module.Substring(3, 2), 2);

                            _MessagesString = modBusTransaction.ReadMessagesString;
                            _MessageCommStatus = modBusTransaction.modbusStatus;
                            modBusTransaction.Close();
                        }
                        else
                        {
                            _MessagesString = "Error: Serial Port Open Initialization Failed.";
                        }
                    }
                    else
                    {
                        _MessagesString = "Error: ModBus Class Not Initialized.";
                    }
                }
                else
                {
                    _MessagesString = "Error: Serial Port Settings is empty.";
                }

            }
            else
            {
                _MessagesString = "Error: ITS GUI Settings is empty.";
            }

            return ctrlStatus;
        }
        /// <summary>
        /// Same read and decode as ReadModuleStatus(Modules), but the port is opened by portName,
        /// with the remaining serial parameters from settings.PortSettings.
        /// </summary>
        public static short ReadModuleStatus(string portName, Modules ModuleRegisters)
        {

            short holdingReg = 0;
            short ctrlStatus = 0;
            
            if (settings != null)
            {

                            
               
                if (settings.PortSettings != null)
                {
                    Comports com = settings.PortSettings;

                    if (modBusTransaction != null)
                    {
                        if (modBusTransaction.Open(portName, com.Baudrate, com.DataBits, com.PortParity, com.PortStopBits))
                        {

                            modBusTransaction.SendFc3(settings.DeviceAddress, (ushort)ModuleRegisters, 0x01, ref holdingReg);

                            var ModuleArray = BitConverter.GetBytes(holdingReg);

                            string Module = "00";

                            if (ModuleArray.Length >= 2)
                            {
                                Module = HexToBitConverter(ModuleArray[0]);
                            }

                            ctrlStatus = Convert.ToInt16(Module.Substring(3, 2), 2);

                            _MessagesString = modBusTransaction.ReadMessagesString;
                            _MessageCommStatus = modBusTransaction.modbusStatus;
                            modBusTransaction.Close();
                        }
                        else
                        {
                            _MessagesString = "Error: Serial Port Open Initialization Failed.";
                        }
                    }
                    else
                    {
                        _MessagesString = "Error: ModBus Class Not Initialized.";
                    }
                }
                else
                {
                    _MessagesString = "Error: Serial Port Settings is empty.";
                }

            }
            else
            {
                _MessagesString = "Error: ITS GUI Settings is empty.";
            }

            return ctrlStatus;
        }
        /// <summary>
        /// The parameter hides the shared static instance inside this method, so CloseSerial and
        /// CloseAllSerial do not act on it; it is still opened and closed around the single read.
        /// The static message fields are written as in the other overloads, and a null instance
        /// stores the "ModBus Class Not Initialized" error and returns 0.
        /// </summary>
        public static short ReadModuleStatus(CytaLio.ModbusProtocol.Modbus modBusTransaction, string portName, Modules ModuleRegisters)
        {
            short holdingReg = 0;
            short ctrlStatus = 0;
            
            if (settings != null)
            {
                if (settings.PortSettings != null)
                {
                    Comports com = settings.PortSettings;

                    if (modBusTransaction != null)
                    {
                        if (modBusTransaction.Open(portName, com.Baudrate, com.DataBits, com.PortParity, com.PortStopBits))
                        {

                            modBusTransaction.SendFc3(settings.DeviceAddress, (ushort)ModuleRegisters, 0x01, ref holdingReg);

                            var ModuleArray = BitConverter.GetBytes(holdingReg);

                            string Module = "00";

                            if (ModuleArray.Length >= 2)
                            {
                                Module = HexToBitConverter( ModuleArray[0]);
                            }

                            ctrlStatus = Convert.ToInt16(Module.Substring(3, 2), 2);

                            _MessagesString = modBusTransaction.ReadMessagesString;
                            _MessageCommStatus = modBusTransaction.modbusStatus;
                            modBusTransaction.Close();
                        }
                        else
                        {
                            _MessagesString = "Error: Serial Port Open Initialization Failed.";
                        }
                    }
                    else
                    {
                        _MessagesString = "Error: ModBus Class Not Initialized.";
                    }
                }
                else
                {
                    _MessagesString = "Error: Serial Port Settings is empty.";
                }

            }
            else
            {
                _MessagesString = "Error: ITS GUI Settings is empty.";
            }
            return ctrlStatus;
        }
        /// <summary>
        /// Closes only the shared static instance, as CloseSerial does.
        /// </summary>
        public static bool CloseAllSerial()
        {
            return CloseSerial();
        }
        /// <summary>
        /// Applies relayState to every assigned unit port when the first unit is marked active;
        /// otherwise, or with no first unit, it uses the single saved port.
        /// </summary>
        public static void SetAll_ITSRelayModule(RelayState relayState)
        {
            // settings and settings.PortSettings are read here without the null checks the other
            // methods make, so both must be non-null.
            Comports comSettings = settings.PortSettings;

            // The ?. makes a null first entry compare as false and take the single-port path. Only
            // the first unit's IsUnitActive is looked at; every unit with a usable port name is
            // then switched, whatever its own flag.
            if (comSettings.UnitsInfo[0]?.IsUnitActive == true)
            {
                foreach (UnitInformation unitInfo in comSettings.UnitsInfo)
                {
                    // ToUpper makes "select" and "Select" match as well, and PortAssignment must
                    // be non-null because ToUpper is called on it first. Entries that are empty or
                    // a single space are skipped too; any other value is opened as a port name.
                    if ((unitInfo.PortAssignment.ToUpper() == "SELECT") || (unitInfo.PortAssignment == string.Empty)
                        || (unitInfo.PortAssignment == " "))
                    {
                        continue;
                    }

                    // Each port is opened, written and closed in turn, so after the loop
                    // _MessagesString holds only the last unit's outcome.
                    SetAllRelayModule(unitInfo.PortAssignment, relayState);
                }
            }
            else
            {
                SetAllRelayModule(relayState);
            }
        }
        public static short ReadAll_ITSRelayStatus()
        {
            return 0;
        }
        public static short ModuleDetectAll_ITS()
        {
            return 0;
        }
        public static short ReadModuleStatusAll_ITS(Modules ModuleRegisters)
        {
            return 0;
        }
        /// <summary>
        /// The default instance starts at address 0xD0 with a new Comports. SetDeviceAddress,
        /// ReadDeviceAddress() and SetAll_ITSRelayModule read it directly, while each method that
        /// opens a port first checks it for null and stores "ITS GUI Settings is empty" instead of
        /// throwing.
        /// </summary>
        public static Settings settings = new Settings();
        /// <summary>
        /// Set from the Modbus instance only after a successful open or by CloseSerial; error paths
        /// leave it unchanged, so it can belong to an earlier call while _MessagesString holds an
        /// error.
        /// </summary>
        public static string _MessageCommStatus = string.Empty;
        /// <summary>
        /// Overwritten by every port-opening call with either the Modbus message text or one of the
        /// fixed error strings.
        /// </summary>
        public static string _MessagesString = string.Empty;

        /// <summary>
        /// Only the first value is set, so the members run consecutively from 0xD0 to 0xDF;
        /// ChangeAddress sends the value itself, such as 0xD5, while settings.DeviceAddress keeps
        /// it as a byte.
        /// </summary>
        public enum DeviceAddress
        {
            DeviceAddress_D0 = 0xD0,
            DeviceAddress_D1,
            DeviceAddress_D2,
            DeviceAddress_D3,
            DeviceAddress_D4,
            DeviceAddress_D5,
            DeviceAddress_D6,
            DeviceAddress_D7,
            DeviceAddress_D8,
            DeviceAddress_D9,
            DeviceAddress_DA,
            DeviceAddress_DB,
            DeviceAddress_DC,
            DeviceAddress_DD,
            DeviceAddress_DE,
            DeviceAddress_DF
        }
        /// <summary>
        /// Register numbers read by ReadModuleStatus: Module1 is 0x58 and each following member
        /// adds one, up to Module8 at 0x5F. The ushort base type lets the value be passed straight
        /// as the Fc3 start register.
        /// </summary>
        public enum Modules : ushort
        {
            Module1 = 0x58,
            Module2,
            Module3,
            Module4,
            Module5,
            Module6,
            Module7,
            Module8
        }
        /// <summary>
        /// Values written to register 0xAC by the relay methods; 0x5555 and 0xAAAA are
        /// complementary bit patterns, and BothRelayOff clears all sixteen bits.
        /// </summary>
        public enum RelayState : ushort
        {
            BothRelayOff    = 0x0000,
            RelayA_ON       = 0x5555,
            RelayB_ON       = 0xAAAA,
        }

    }
    
    /// <summary>
    /// Saved configuration held in RelayFunction.settings: the serial port and its unit
    /// assignments, the current device address, four timer values and a start time.
    /// </summary>
    public class Settings : XDbBase
    {
        /// <summary>
        /// The default device address is 0xD0, the first member of DeviceAddress.
        /// </summary>
        public Settings()
        {
            DeviceAddress = (byte)RelayFunction.DeviceAddress.DeviceAddress_D0;
            // A fresh Settings gets a non-null Comports, so the PortSettings checks in
            // RelayFunction fail only if it is later replaced by null.
            PortSettings = new Comports();
            // StartTime defaults to the text "00:00:00" and the four timers to 720;
            // IsStartTimeEnable is left false.
            StartTime = "00:00:00";
            TimerSetting1 = 720;
            TimerSetting2 = 720;
            TimerSetting3 = 720;
            TimerSetting4 = 720;
        }
        public Comports PortSettings { get; set; }

        public byte DeviceAddress { get; set; }
        public long TimerSetting1 { get; set; }
        public long TimerSetting2 { get; set; }
        public long TimerSetting3 { get; set; }
        public long TimerSetting4 { get; set; }
        public string StartTime { get; set; }
        public bool IsStartTimeEnable { get; set; }
    }
}
