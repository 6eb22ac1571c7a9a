/*
 * Scans a serial bus by polling a range of addresses and records the devices that answer. The
 * constructor that takes a device copies that device's StaticInfo commands. Each scan first probes
 * an address by reading register 2. If that read succeeds, it runs every static command at the
 * same address and builds a ScanDeviceAttribute from their ActualData through
 * GetActiveDeviceInfromation. The static command list and DetectedDevices persist across calls,
 * and each probe overwrites the Address of the commands it uses. IsAbortScan is checked between
 * reads. An error that IsErrorFromComInterface reports ends the scan; any other error moves on to
 * the next address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using CytaLio.Registers;
using static CytaLio.ModbusProtocol.ModBus2;
using CytaLio.ComInterface;

namespace CytaLio
{
    public class ScanDevices
    {
        /// <summary>
        /// Represent the static information commands of the device reference
        /// </summary>
        private List<Command> staticCommands = new List<Command>();

        /// <summary>
        /// Is class constructor (no argument)
        /// </summary>
        public ScanDevices()
        {
            this.DetectedDevices = new List<ScanDeviceAttribute>();
        }

        /// <summary>
        /// Builds the static command list only here. The list holds the same Command objects as
        /// DeviceReference.Commands, so a scan also changes the Address of the device's own
        /// commands.
        /// </summary>
        public ScanDevices(Device deviceReference)
        {
            this.DetectedDevices = new List<ScanDeviceAttribute>();
            this.DeviceReference = deviceReference;
            this.GenerateStaticCommands();
        }

        public List<ScanDeviceAttribute> DetectedDevices { get; set; }

        public Device DeviceReference { get; set; }

        /// <summary>
        /// The scans read this flag but never reset it. A caller must clear it before starting a
        /// new scan, or that scan stops at its first address.
        /// </summary>
        public bool IsAbortScan { get; set; }

        /// <summary>
        /// Returns the live list, so changes a caller makes to it affect later scans.
        /// </summary>
        public List<Command> StaticCommand
        {
            get
            {
                return this.staticCommands;
            }
        }

        /// <summary>
        /// Keeps only the commands whose ServicesCategory is StaticInfo, in the order they have in
        /// DeviceReference.Commands. With no device or no command list, the field keeps its
        /// existing empty list.
        /// </summary>
        private void GenerateStaticCommands()
        {
            try
            {
                if (this.DeviceReference != null)
                {
                    if (this.DeviceReference.Commands != null)
                    {
                        //Generate the command which are only under StaticInformation services category
                        this.staticCommands = new List<Command>();
                        IEnumerable<Command> cmds = this.DeviceReference.Commands.Where(cmd => cmd.ServicesCategory == Command.CommandServicesCategory.StaticInfo);
                        if (cmds != null)
                        {
                            this.staticCommands.AddRange(cmds.ToList());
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
        /// Reads no device itself; it only folds the ActualData already held by the given commands
        /// into one attribute. Registers with no case are ignored, and a later command with the
        /// same register overwrites the value from an earlier one. A null list gives an attribute
        /// that holds only the address.
        /// </summary>
        public ScanDeviceAttribute GetActiveDeviceInfromation(byte address, List<Command> staticCommands)
        {
            ScanDeviceAttribute scanDevice = new ScanDeviceAttribute() { Address = address };

            try
            {
                if (staticCommands != null)
                {
                    foreach (Command scanCmd in staticCommands)
                    {
                        // NUL characters are removed wherever they occur, then surrounding
                        // whitespace is trimmed, so " AB\0\0" becomes "AB".
                        string actualData = scanCmd.ActualData.Replace("\0", string.Empty).Trim();
                        switch (scanCmd.Register)
                        {
                            case 0:
                                scanDevice.ModelID = actualData;
                                break;
                            case 2:
                                scanDevice.Model = actualData;
                                break;
                            case 12:
                                scanDevice.MfrLocation = actualData;
                                break;
                            case 22:
                                scanDevice.MfrDate = actualData;
                                break;
                            case 26:
                                scanDevice.SerialNumber = actualData;
                                break;
                            case 36:
                                scanDevice.HWRevision = actualData;
                                break;
                            case 38:
                                scanDevice.FWRevision = actualData;
                                break;
                            case 56:
                                scanDevice.CalibrationDate = actualData;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return scanDevice;

        }

        /// <summary>
        /// Replaces an entry with the same address or appends and re-sorts by address.
        /// </summary>
        public void AddDetectedDeviceToList(ScanDeviceAttribute deviceDetected)
        {
            if (this.DetectedDevices != null)
            {
                bool isModified = false;
                if (this.DetectedDevices.Count >= 1)
                {
                    // The loop does not stop at the first match, so every non-null entry with a
                    // matching address is replaced. A replacement keeps its position, so no sort
                    // is needed. Example: [224, 230] plus 226 appends and sorts to [224, 226,
                    // 230]; plus 230 replaces the second entry.
                    for (int i = 0; i < this.DetectedDevices.Count; i++)
                    {
                        ScanDeviceAttribute device = this.DetectedDevices[i];
                        if (device != null)
                        {
                            if (deviceDetected.Address == device.Address)
                            {
                                this.DetectedDevices[i] = deviceDetected;
                                isModified = true;
                            }
                        }
                    }
                }

                if (!isModified)
                {
                    this.DetectedDevices.Add(deviceDetected);
                    this.DetectedDevices.Sort(delegate(ScanDeviceAttribute x, ScanDeviceAttribute y) { return x.Address.CompareTo(y.Address); });
                }
            }
        }

        /// <summary>
        /// Appends the whole list without the address check or the sort that the single-device
        /// overload performs, so duplicates and the given order pass through unchanged.
        /// </summary>
        public void AddDetectedDeviceToList(List<ScanDeviceAttribute> devicesDetected)
        {
            if (this.DetectedDevices != null)
            {
                this.DetectedDevices.AddRange(devicesDetected);
            }
        }

        /// <summary>
        /// Also recreates the list if it was set to null; while it is null, both add methods do
        /// nothing.
        /// </summary>
        public void ClearDetectedDeviceList()
        {
            if (this.DetectedDevices != null)
            {
                this.DetectedDevices.Clear();
            }
            else
                this.DetectedDevices = new List<ScanDeviceAttribute>();
        }

        /// <summary>
        /// Scans over RS485. The range is 224 to 255 unless addressRange is given, and the port is
        /// the first system port unless portSettings is given. Each answering device is appended
        /// with Add and its Comport is set, so repeated scans without ClearDetectedDeviceList can
        /// list one address twice. pollingDelay is the pause in milliseconds after each read.
        /// </summary>
        public void ExecuteScanDevicesFromSerialDevice(AddressRange addressRange, BackgroundWorker worker = null, Comports portSettings = null, int pollingDelay = 50)
        {
            try
            {
                string[] ports = null;
                byte start_address = 224;
                byte end_address = 255;

                //hardcoded.
                DataCom.ComType comType = DataCom.ComType.RS485;

                // Without a DeviceReference the method returns without setting a port or reading
                // anything.
                if (this.DeviceReference != null)
                {

                    // With no port settings the first port name reported by the system is used; with
                    // no port at all the scan finds nothing.
                    if (portSettings == null)
                    {
                        //Get Ports Name from Windows OS machine
                        ports = DeviceSerial.GetPortNames();
                        if (ports != null && ports.Length > 0)
                        {
                            portSettings = new Comports();
                            portSettings.PortName = ports[0];
                        }

                    }

                    //Set Serial Port
                    DataCom.SetDevice(comType, portSettings);

                    // Set Scanning Device Address
                    Command scanCommand;
                    // When the device has a register-2 static command, that command becomes the
                    // probe. It is then read twice for each responding address, and its retry
                    // limit of 2 stays set afterwards. Otherwise a new two-register ASCII read of
                    // register 2 is built, and no retry limit is set on it.
                    if (this.staticCommands != null)
                    {
                        //search for command where register 2 "model"
                        int index = this.staticCommands.FindIndex(c => c.Register == 2); //Model register is 2
                        if (index >= 0)
                        {
                            scanCommand = this.staticCommands[index];
                            scanCommand.Address = start_address;
                            scanCommand.SetRetryMAxLimit(2);
                        }
                        else
                            scanCommand = new Command()
                            {
                                Address = start_address,
                                Name = "Model",
                                Register = 2,
                                DataFormat = new DataFormat() { Mode = DataFormat.mode.ASCII },
                                DataSize = 2,
                                GroupCategory = "StaticInformation",
                                ServicesCategory = Command.CommandServicesCategory.StaticInfo,
                                Transaction = Command.Transactions.Read,
                                WriteFunctionCode = FunctionCode.WriteSingleRegister,
                                ReadFunctionCode = FunctionCode.ReadHoldingRegisters,
                                Enabled = true
                            };
                    }
                    else
                    {
                        scanCommand = new Command()
                        {
                            Address = start_address,
                            Name = "Model",
                            Register = 2,
                            DataFormat = new DataFormat() { Mode = DataFormat.mode.ASCII },
                            DataSize = 2,
                            GroupCategory = "StaticInformation",
                            ServicesCategory = Command.CommandServicesCategory.StaticInfo,
                            Transaction = Command.Transactions.Read,
                            WriteFunctionCode = FunctionCode.WriteSingleRegister,
                            ReadFunctionCode = FunctionCode.ReadHoldingRegisters,
                            Enabled = true
                        };

                    }
                    
                    
                    //Handle Device Address range no need to exceed the range
                    if (addressRange != null)
                    {
                        // A range whose StartAddress is above EndAddress runs no iterations, and
                        // the scan finds nothing.
                        start_address = addressRange.StartAddress;
                        end_address = addressRange.EndAddress;
                    }

                    // The counter is an int so that an EndAddress of 255 still ends the loop: a
                    // byte counter would wrap from 255 to 0 and never exceed 255.
                    for (int i = start_address; i <= end_address; i++)
                    {
                        //if the abort in called then break the loop
                        if (this.IsAbortScan)
                        {
                            break;
                        }


                        //Instantiate ScanDeviceAttribute object
                        ScanDeviceAttribute scanDevice = new ScanDeviceAttribute();

                        // Change the addresss
                        scanCommand.Address = (byte)i;
                        // Execute the read the command.
                        scanCommand.ExecuteRead();
                        // The pause follows every read, so scanning 224 to 255 with no device
                        // present waits at least 32 × 50 ms, or 1.6 s, at the default delay, plus
                        // the read time.
                        Thread.Sleep(pollingDelay);

                        //Check if the command if did not give error response
                        if (scanCommand.IsError == false)
                        {
                            //Execute the static command to detected device, before committing the scandevice attribute to list
                            foreach (Command scanCmd in this.staticCommands)
                            {
                                // Each command keeps its own address and ActualData, which
                                // GetActiveDeviceInfromation reads after this loop.
                                //execute command
                                scanCmd.Address = (byte)i;
                                scanCmd.ExecuteRead();
                                Thread.Sleep(pollingDelay);

                                //report progress
                                if (worker != null)
                                    worker.ReportProgress(i);

                                //check infunction input for abort intruction
                                if (this.IsAbortScan)
                                {
                                    //Abort for loop now
                                    break;
                                }
                            }

                            //Get Device Information    
                            scanDevice = this.GetActiveDeviceInfromation(scanCommand.Address, this.staticCommands);
                            // An abort during the static reads still records this device with the
                            // fields read so far, and the outer loop then ends at its next check.
                            // Comport comes from portSettings, which is either the caller's
                            // settings or the ones created above.
                            scanDevice.Comport = portSettings.PortName;
                            this.DetectedDevices.Add(scanDevice);
                        }
                        else
                        {
                            // This error ends the whole scan, and devices already found stay in
                            // the list. A device that does not answer only reports progress. The
                            // progress value passed is the address (for example 224), not a
                            // percentage, and BackgroundWorker.ReportProgress throws if the worker
                            // does not report progress.
                            if (scanCommand.IsErrorFromComInterface())
                            {
                                scanDevice = null;
                                break;
                            }
                            else  // if the command error was because of no response from the device
                            {
                                //report progress
                                if (worker != null)
                                    worker.ReportProgress(i);
                            }
                        }

                    }//for
                }//if
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uses the same probe as ExecuteScanDevicesFromSerialDevice, with these differences: it
        /// sets no port itself, takes its range from the first entry of
        /// DeviceReference.AssignAddressRange (otherwise 224 to 255), passes the command just read
        /// as the progress user state, and stops at the first device that answers. The attribute it
        /// records gets no Comport.
        /// </summary>
        public void ExecuteFirstScanDeviceDetectedFromActiveSerialDevice(BackgroundWorker worker = null, int pollingDelay = 50)
        {
            try
            {
                byte start_address = 224;
                byte end_address = 255;

                if (this.DeviceReference != null)
                {

                    // Set Scanning Device Address
                    Command scanCommand;
                    if (this.staticCommands != null)
                    {
                        //search for command where register 2 "model"
                        int index = this.staticCommands.FindIndex(c => c.Register == 2); //Model register is 2
                        if (index >= 0)
                        {
                            scanCommand = this.staticCommands[index];
                            scanCommand.Address = start_address;
                            scanCommand.SetRetryMAxLimit(2);
                        }
                        else
                            scanCommand = new Command()
                            {
                                Address = start_address,
                                Name = "Model",
                                Register = 2,
                                DataFormat = new DataFormat() { Mode = DataFormat.mode.ASCII },
                                DataSize = 2,
                                GroupCategory = "StaticInformation",
                                ServicesCategory = Command.CommandServicesCategory.StaticInfo,
                                Transaction = Command.Transactions.Read,
                                WriteFunctionCode = FunctionCode.WriteSingleRegister,
                                ReadFunctionCode = FunctionCode.ReadHoldingRegisters,
                                Enabled = true
                            };
                    }
                    else
                    {
                        scanCommand = new Command()
                        {
                            Address = start_address,
                            Name = "Model",
                            Register = 2,
                            DataFormat = new DataFormat() { Mode = DataFormat.mode.ASCII },
                            DataSize = 2,
                            GroupCategory = "StaticInformation",
                            ServicesCategory = Command.CommandServicesCategory.StaticInfo,
                            Transaction = Command.Transactions.Read,
                            WriteFunctionCode = FunctionCode.WriteSingleRegister,
                            ReadFunctionCode = FunctionCode.ReadHoldingRegisters,
                            Enabled = true
                        };

                    }


                    //Handle Device Address range no need to exceed the range
                    if (this.DeviceReference.AssignAddressRange != null)
                    {
                        // Only the first range is scanned; any further entries in
                        // AssignAddressRange are ignored.
                        if (this.DeviceReference.AssignAddressRange.Count > 0)
                        {
                            
                            AddressRange addressRange = this.DeviceReference.AssignAddressRange[0];
                            if (addressRange != null)
                            {
                                start_address = addressRange.StartAddress;
                                end_address = addressRange.EndAddress;
                            }
                        }
                    }



                    for (int i = start_address; i <= end_address; i++)
                    {
                        //if the abort in called then break the loop
                        if (this.IsAbortScan)
                        {
                            break;
                        }

                        //Instantiate ScanDeviceAttribute object
                        ScanDeviceAttribute scanDevice = new ScanDeviceAttribute();

                        // Change the addresss
                        scanCommand.Address = (byte)i;
                        // Execute the read the command.
                        scanCommand.ExecuteRead();
                        Thread.Sleep(pollingDelay);

                        //report progress
                        if (worker != null)
                            worker.ReportProgress(i,scanCommand);

                        //Check if the command if did not give error response
                        if (scanCommand.IsError == false)
                        {
                            //Execute the static command to detected device, before committing the scandevice attribute to list
                            foreach (Command scanCmd in this.staticCommands)
                            {
                                //execute command
                                scanCmd.Address = (byte)i;
                                scanCmd.ExecuteRead();
                                Thread.Sleep(pollingDelay);

                                //report progress
                                if (worker != null)
                                    worker.ReportProgress(i, scanCmd);

                                //check infunction input for abort intruction
                                if (this.IsAbortScan)
                                {
                                    //Abort for loop now
                                    break;
                                }
                            }

                            //Get Device Information    
                            scanDevice = this.GetActiveDeviceInfromation(scanCommand.Address, this.staticCommands);
                            this.DetectedDevices.Add(scanDevice);
                            // Leaves the address loop after the first responding device, so at
                            // most one device is added per call.
                            break;
                        }
                        else
                        {
                            if (scanCommand.IsErrorFromComInterface())
                            {
                                scanDevice = null;
                                break;
                            }
                            else  // if the command error was because of no response from the device
                            {
                                //report progress
                                if (worker != null)
                                    worker.ReportProgress(i,scanCommand);
                            }
                        }

                    }//for
                }//if
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }//end class
}
