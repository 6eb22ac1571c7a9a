/*
 * Reads and writes one PSU over Modbus. It keeps command lists built by CommandGenerator for each
 * category, reads register blocks into three CommandDataServer caches, and copies slices of those
 * caches into each command's Data. A typical poll runs ExecuteStandardBlockData or
 * ExecuteBlackboxData first, then the Update...Command methods, which do not touch the bus. The
 * Execute...Command loops send one transaction per command, stamp each with DeviceAddress, honour
 * IsAbort, report progress through a BackgroundWorker and pause between commands. IsError and
 * ErrorMessage carry status back to the caller; some methods store exceptions there and others
 * rethrow them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using TELRIRIX.Models;
using TELRIRIX.Models.DeviceConfiguration;
using CytaLio;
using CytaLio.ModbusProtocol;

namespace TELRIRIX.Services
{
    public class PSUCommandService
    {
        /// <summary>
        /// Floor in milliseconds for SetPollingDelay. Any PollingDelay below 10, including zero or
        /// a negative value, still sleeps 10 ms between transactions.
        /// </summary>
        int pollingDelayLoLimit = 10;
        /// <summary>
        /// Transport for the block reads in this class; its RetryLimit comes from the constructor.
        /// The per-command loops call ExecuteRead/ExecuteWrite on the commands themselves and do
        /// not use this field.
        /// </summary>
        ModBusInterface modBus = new ModBusInterface();

        #region Properties
        /// <summary>
        /// Caches are found by position in this list. Index 0 serves registers whose high byte
        /// equals the Monitoring category (the 0x00 block), index 1 serves the 0x44xx registers and
        /// index 2 serves the 0x06xx blackbox registers. Within each cache, a register's low byte
        /// is its index, so the order of this list must not change.
        /// </summary>
        public List<CommandDataServer> CommandDataServers { get; set; } = new List<CommandDataServer> { new CommandDataServer(0), new CommandDataServer(0x44), new CommandDataServer(6) };

        #region Status Properties


        /// <summary>
        /// Status of the I/O controller Error bit
        /// </summary>
        public bool IsError { get; set; }
        /// <summary>
        /// After a successful block read this holds the timestamped transaction log lines, not an
        /// error text. Otherwise it holds an error or abort message.
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Checked before each command in the Execute... loops; when set, the loop ends and an
        /// abort message is stored. Nothing in this class clears it, so it stays set until the
        /// caller resets it.
        /// </summary>
        public bool IsAbort { get; set; }
        public bool IsPolled { get; set; }

        /// <summary>
        /// Milliseconds to pause after each block read and after each monitoring or static command;
        /// values under 10 are raised to 10. The configurable, advance and control loops ignore it
        /// and always pause 50 ms.
        /// </summary>
        public int PollingDelay { get; set; }
        /// <summary>
        /// Static, like ActiveModuleState below, so one value is shared by every instance of this
        /// service.
        /// </summary>
        public static CaseStandardModel ActiveCaseModel { get; set; }
        public static ModuleState ActiveModuleState { get; set; }


        #endregion

        #region Commands Properties

        /// <summary>
        /// Monitoring and status report Commands
        /// </summary>
        public List<CommandSequence> MonitoringCommands { get; set; }


        /// <summary>
        /// PSU parameters Commands
        /// </summary>
        public List<Command> StaticCommands { get; set; }

        /// <summary>
        /// PSU configurable paramters Command
        /// </summary>
        public List<CommandSequence> ConfigurableCommands { get; set; }

        /// <summary>
        /// Holds the registers the helper methods look up by Register: 0x84 (bit 7, used by
        /// SetMainPowerEnable), 0x88 (bit 0, used by OuputConfigEnable), 138/0x8A (used by
        /// ExecuteSaveCommand) and 1536/0x0600 (used by SetBlackboxPage).
        /// </summary>
        public List<CommandSequence> ControlCommands { get; set; }

        /// <summary>
        /// PSU Advance Configuration Commands
        /// </summary>
        public List<CommandSequence> AdvanceConfigurableCommands { get; set; }

        /// <summary>
        /// Written by ExecuteAdvanceConfigurableWriteCommand. The constructor does not fill it, so
        /// that write sends nothing until a caller assigns a list.
        /// </summary>
        public List<CommandSequence> AdvanceConfigCommandListBaseOnProfile { get; set; }

        /// <summary>
        /// Filled from cache index 2 by UpdateBlackboxCommand.
        /// </summary>
        public List<CommandSequence> BlackboxCommands { get; set; }

        /// <summary>
        /// Blackbox command data
        /// </summary>
        private List<ushort> BlackBoxData { get; set; }


        #endregion
        #endregion


        /// <summary>
        /// PSU Services Constructor
        /// </summary>
        /// <returns></returns>
        public PSUCommandService(byte deviceAddress = 0xc0, int retryLimit = 10)
        {
            // Each command receives DeviceAddress just before it runs, so changing this property
            // later redirects later transactions without rebuilding the lists.
            this.DeviceAddress = deviceAddress;
            // Each Extract call replaces one command list with what CommandGenerator returns for
            // its category. All six run here, so the lists are set before any Execute or Update
            // method is called.
            this.ExtractMonitoringCommand();
            this.ExtractStaticCommand();
            this.ExtractConfigurableCommand();
            this.ExtractControlCommand();
            this.ExtractAdvanceConfigCommand();
            this.ExtractBlackboxCommand();
            // Retry count for transactions made through modBus, which means the block reads in
            // this class.
            this.modBus.RetryLimit = retryLimit;
        }

        public bool IsConfigurationExecutionComplete { get; set; }

        public byte DeviceAddress { get; set; }
        public bool EnableAdvanceConfigurationUpdate { get; set; }

        #region Black Box Data section


        /// <summary>
        /// Execute on time update of the blockbox data information
        /// </summary>
        public void ExecuteBlackboxData()
        {
            // temp serves the empty-result check. BlackBoxData is reset before the read, so
            // ReadUpdatedBlackBoxData returns an empty list if this read fails or throws.
            List<ushort> temp = new List<ushort>();
            BlackBoxData = new List<ushort>();
            string errMsg = "";

            if (modBus != null)
            {
                // The link is opened here and closed at the end on the success path and the
                // exception path, so each call is a self-contained session.
                DataCom.Initialized();

                if (DataCom.IsConnected)
                {

                    try
                    {
                        // Registers 0x0600 up to 0x0650: 1616 - 1536 = 80 registers in one
                        // request, below the 125-register Modbus limit. The high byte 0x06 matches
                        // cache index 2 and the routing test in UpdateBlackboxCommand.
                        ushort StartRegister = 1536;
                        ushort EndRegister = 1616;

                        string msg = "";
                        #region Read Blackbox Data
                        ushort ElementCount = (ushort)(EndRegister - StartRegister);

                        // Element i of the result is register 0x0600 + i.
                        ushort[] tempValues = modBus.ReadBlockRegisters(DeviceAddress, StartRegister, ElementCount);

                        // Waits at least 10 ms before the link is used again.
                        SetPollingDelay(PollingDelay);

                        string txTime = System.DateTime.Now.TimeOfDay.ToString();
                        // One log line per transaction: the time of day, then the send and read
                        // message strings exposed by modBus.
                        string msg1 = $"{txTime} | {"RX: " + modBus.SendMessagesString} | {"TX: " + modBus.ReadMessagesString}";

                        msg += msg1 + Environment.NewLine;
                        temp.AddRange(tempValues);
                        BlackBoxData.AddRange(tempValues);
                        #endregion

                        // Comes from the link state, not from the amount of data, so it can be
                        // false while temp is empty.
                        this.IsError = DataCom.isError;
                        System.Console.WriteLine(msg1);
                        this.ErrorMessage = msg;
                        // If the read returned nothing and the link reports an error, the cache is
                        // replaced by a zeroed array of the same length, so stale blackbox values
                        // are not decoded later. If it returned nothing without a link error, the
                        // cache keeps its old contents.
                        if (temp.Count <= 0)
                        {
                            if (DataCom.isError)
                            {
                                errMsg = DataCom.ErrorMsg;

                                if (CommandDataServers != null)
                                {
                                    if (CommandDataServers.Count >= 1)
                                    {
                                        CommandDataServer dServer = CommandDataServers[2];

                                        if (dServer.DataStorage.Length >= 255)
                                            dServer.DataStorage = new ushort[dServer.DataStorage.Length];
                                    }
                                }
                            }
                            else
                            {
                                errMsg = modBus.modbusStatus;

                            }
                        }
                        else
                        {
                            #region Data Storage Update
                            // Register 0x0600 + i is stored at DataStorage[i], matching the
                            // low-byte offsets UpdateBlackboxCommand passes to GetDataBytes. No
                            // copy happens when the cache holds fewer than 255 entries.
                            if (CommandDataServers != null)
                            {
                                if (CommandDataServers.Count >= 1)
                                {
                                    CommandDataServer dServer = CommandDataServers[2];

                                    if (dServer.DataStorage.Length >= 255)
                                    {
                                        for (int i = 0; i < temp.Count; i++)
                                        {
                                            dServer.DataStorage[i] = temp[i];
                                        }
                                    }
                                }
                            }

                            #endregion Data Storage Update
                        }
                    }
                    catch (Exception ex)
                    {
                        //Handle command timeout exception
                        //Application must throw and exception to the parent 
                        DataCom.Close();
                        // The link is closed before rethrowing, so a timeout does not leave it
                        // open for the next call; the caller receives the exception.
                        throw ex;
                    }

                    // Normal close after a completed read, including one that returned no data.
                    DataCom.Close();
                }
                else
                {
                    // A failed connection is reported through IsError and ErrorMessage only; no
                    // exception is raised.
                    IsError = true;
                    ErrorMessage = DataCom.ErrorMsg;
                }
            }
            else
            {
                IsError = true;
                ErrorMessage = "Modbus Class Interface is null";
            }
        }

        /// <summary>
        /// Writes the page number into the second data byte of the 0x0600 control command and sends
        /// it. The value is cast to byte, so page 300 is sent as 44 (300 - 256).
        /// </summary>
        public void SetBlackboxPage(int page)
        {
            try
            {
                ushort address = 1536;

                // Where never yields null. If no control command has Register 1536, First throws
                // InvalidOperationException, which the catch rethrows to the caller.
                var controlCmd = ControlCommands.Where(cmd => cmd.Register == address);

                if (controlCmd != null)
                {
                    var cmdSeq = controlCmd.First();
                    cmdSeq.Address = DeviceAddress;

                    if (cmdSeq != null)
                    {
                        // Data is allocated when missing or shorter than two bytes, so index 1
                        // exists before it is set.
                        if (cmdSeq.Data == null)
                            cmdSeq.InitializedData();
                        if (cmdSeq.Data != null)
                        {
                            if (cmdSeq.Data.Length <= 1)
                            {
                                cmdSeq.InitializedData();
                            }
                            cmdSeq.Data[1] = (byte)page;
                        }

                        // This method does not call DataCom.Initialized or DataCom.Close itself.
                        cmdSeq.ExecuteWrite();
                    }
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }

        #endregion

        #region General PSU Service Execution Method
        /// <summary>
        /// Execute the standard bock read of module data from 0x00 - 0x44 address location
        /// </summary>
        public void ExecuteStandardBlockData()
        {
            List<ushort> temp = new List<ushort>();
            string errMsg = "";

            if (modBus != null)
            {
                // Same session pattern as ExecuteBlackboxData: initialise, read, then close on
                // every path.
                DataCom.Initialized();

                if (DataCom.IsConnected)
                {

                    try
                    {

                        // With requestSize 125 and two passes, the reads cover 0..124 and
                        // 125..249, 250 registers in all. Both passes take the first branch below,
                        // since 0 + 125 and 125 + 125 both stay under 255.
                        ushort requestSize = 125; //125 is the max data size limit of modbus trasnsaction
                        ushort StartingRegisterAddress = 0x0;

                        #region Read Measurement and Status bytes in block transmission format
                        //Excute the read transaction more the 1 time if the required data to read exceeds the maximum request size
                        ushort quantityOfLoopIteration = 2;

                        string msg = "";
                        //read all block data
                        //Read the total data items
                        for (int i = 0; i < quantityOfLoopIteration; i++)
                        {
                            ushort tempStartAddress = (ushort)(i * requestSize); // Based on Iteration Level
                            // The else branch trims a request so that it ends at register 255. A
                            // third pass would set the start to 125 + 125 = 250 and the size to
                            // 256 - 250 = 6, reading 250..255.
                            if ((tempStartAddress + requestSize) < 255)
                            {
                                StartingRegisterAddress = tempStartAddress;
                            }
                            else
                            {
                                StartingRegisterAddress += requestSize;
                                requestSize = (ushort)(256 - StartingRegisterAddress);
                            }

                            // Results are appended in order, so temp[i] is register i.
                            ushort[] tempValues = modBus.ReadBlockRegisters(DeviceAddress, StartingRegisterAddress, requestSize);
                            SetPollingDelay(PollingDelay);

                            string txTime = System.DateTime.Now.TimeOfDay.ToString();
                            string msg1 = $"{txTime} | {"RX: " + modBus.SendMessagesString} | {"TX: " + modBus.ReadMessagesString}";

                            // Log lines are separated by newlines, with none after the last;
                            // ExecuteExtendedBlockData adds its own line after a newline.
                            if (i < (quantityOfLoopIteration - 1))
                                msg += msg1 + Environment.NewLine;
                            else
                                msg += msg1;

                            temp.AddRange(tempValues);
                            // Overwritten after every read, so the flag reflects the last
                            // transaction of the loop.
                            this.IsError = DataCom.isError;

                            System.Console.WriteLine(msg1);
                        }
                        this.ErrorMessage = msg;
                        #endregion

                        // As in the blackbox path, an empty result with a link error zeroes cache
                        // 0, and an empty result without one leaves it unchanged.
                        if (temp.Count <= 0)
                        {
                            if (DataCom.isError)
                            {
                                errMsg = DataCom.ErrorMsg;

                                if (CommandDataServers != null)
                                {
                                    if (CommandDataServers.Count >= 1)
                                    {

                                        CommandDataServer dServer = CommandDataServers[0];

                                        if (dServer.DataStorage.Length >= 255)
                                            dServer.DataStorage = new ushort[dServer.DataStorage.Length];

                                    }
                                }
                            }
                            else
                            {
                                errMsg = modBus.modbusStatus;

                            }
                        }
                        else
                        {
                            #region Data Storage Update
                            // Copies register i into DataStorage[i] for each i below temp.Count,
                            // which is 250 with the sizes above.
                            if (CommandDataServers != null)
                            {
                                if (CommandDataServers.Count >= 1)
                                {

                                    CommandDataServer dServer = CommandDataServers[0];

                                    if (dServer.DataStorage.Length >= 255)
                                    {
                                        for (int i = 0; i < temp.Count; i++)
                                        {
                                            dServer.DataStorage[i] = temp[i];
                                        }
                                    }
                                }
                            }

                            #endregion Data Storage Update
                            // Runs only when the standard block returned data, and before
                            // DataCom.Close below, while the link is still open.
                            ExecuteExtendedBlockData();
                        }
                    }
                    catch (Exception ex)
                    {
                        //Handle command timeout exception
                        //Application must throw and exception to the parent 
                        DataCom.Close();
                        // Closes the link before the caller sees the exception, as in
                        // ExecuteBlackboxData.
                        throw ex;
                    }

                    DataCom.Close();
                }
                else
                {
                    IsError = true;
                    ErrorMessage = DataCom.ErrorMsg;
                }
            }
            else
            {
                IsError = true;
                ErrorMessage = "Modbus Class Interface is null";
            }
        }

        /// <summary>
        /// Reads the PSU's 0x44xx registers that the commands cover (the compensation type) into
        /// server 1 in one block read, the way the standard block fills server 0; called only
        /// when the standard block was read, so a silent link is not retried once more.
        /// </summary>
        private void ExecuteExtendedBlockData()
        {
            CommandDataServer dServer = CommandDataServers[1];
            // Concat throws if any of the three lists is null. The filter keeps commands whose
            // register high byte equals this cache's ExtendedLocationAddress.
            List<Command> extendedCommands = StaticCommands.Concat(ConfigurableCommands).Concat(AdvanceConfigurableCommands)
                .Where(cmd => (cmd.Register >> 8) == dServer.ExtendedLocationAddress).ToList();
            if (extendedCommands.Count == 0)
                return;

            // One read spans from the lowest low byte to the end of the furthest command, with
            // DataSize taken as a register count. For example, commands at 0x4410 (size 2) and
            // 0x4420 (size 1) give start 0x10 and end 0x21, so 17 registers are read from 0x4410,
            // including the unused ones between the commands.
            ushort startAddress = (ushort)extendedCommands.Min(cmd => cmd.Register & 0xff);
            ushort endAddress = (ushort)extendedCommands.Max(cmd => (cmd.Register & 0xff) + cmd.DataSize);
            ushort[] tempValues = modBus.ReadBlockRegisters(DeviceAddress, (ushort)((dServer.ExtendedLocationAddress << 8) | startAddress), (ushort)(endAddress - startAddress));
            SetPollingDelay(PollingDelay);

            // Appends to the log left by ExecuteStandardBlockData instead of replacing it. The OR
            // keeps an error already reported by the standard block.
            this.ErrorMessage += Environment.NewLine + $"{System.DateTime.Now.TimeOfDay} | {"RX: " + modBus.SendMessagesString} | {"TX: " + modBus.ReadMessagesString}";
            this.IsError |= DataCom.isError;
            // Stored at the low-byte index, so register 0x4410 goes to DataStorage[0x10], the
            // offset the Update methods pass to GetDataBytes for 0x44 registers.
            for (int i = 0; i < tempValues.Length; i++)
                dServer.DataStorage[startAddress + i] = tempValues[i];
        }


        /// <summary>
        /// Get the recently upated blockdata
        /// called from the block timer event loop
        /// </summary>
        /// <param name="values">out parameter containning the refreshed block data</param>
        public void ReadUpdatedBlackBoxData(out List<ushort> values)
        {
            // Returns a copy, so the caller's list is not changed when the next
            // ExecuteBlackboxData replaces BlackBoxData. The list is empty if no blackbox read has
            // run.
            values = new List<ushort>();
            try
            {
                if (this.BlackBoxData != null)
                {
                    foreach (var value in this.BlackBoxData)
                    {
                        values.Add(value);
                    }
                }
            }
            catch (Exception ex)
            {
                this.ErrorMessage = ex.Message;
            }

        }


        #region Black Box 

        /// <summary>
        /// Update the blackbox data command
        /// </summary>
        public void UpdateBlackboxCommand()
        {
            try
            {
                if (this.BlackboxCommands != null)
                {
                    var cnt = this.BlackboxCommands.Count();
                    if (cnt > 0)
                    {
                        foreach (var cmd in BlackboxCommands)
                        {
                            // Splits a register such as 0x0612 into low byte 0x12 (the cache
                            // offset) and high byte 0x06 (the cache selector). The shift changes
                            // only this local copy, not cmd.Register.
                            ushort registerAdrress = cmd.Register;
                            byte lSBaddress = (byte)(0xff & registerAdrress);
                            byte cmdServiceType = (byte)(registerAdrress >>= 8);

                            // Commands with any other high byte keep their previous Data. An
                            // exception ends the loop for the remaining commands and is stored in
                            // ErrorMessage.
                            if (cmdServiceType == 0x06)
                            {
                                cmd.Data = this.CommandDataServers[2].GetDataBytes(lSBaddress, cmd.DataSize);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.ErrorMessage = e.Message;
            }
        }

        #endregion

        /// <summary>
        /// Update the monitoring status command
        /// </summary>
        public void UpdateMonitoringCommand()
        {
            try
            {
                if (this.MonitoringCommands != null)
                {
                    var cnt = this.MonitoringCommands.Count();
                    if (cnt > 0)
                    {
                        foreach (var cmd in MonitoringCommands)
                        {
                            ushort registerAdrress = cmd.Register;
                            byte lSBaddress = (byte)(0xff & registerAdrress);
                            byte cmdServiceType = (byte)(registerAdrress >>= 8);

                            // Only registers with the Monitoring high byte are served, from cache
                            // 0; any other command in this list keeps its old Data.
                            if (cmdServiceType == (byte)Command.CommandServicesCategory.Monitoring)
                            {
                                cmd.Data = this.CommandDataServers[0].GetDataBytes(lSBaddress, cmd.DataSize);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Fills control commands from cache 0 with the same test as UpdateMonitoringCommand, so
        /// their values come from the block ExecuteStandardBlockData reads. An exception ends the
        /// loop and is stored in ErrorMessage.
        /// </summary>
        public void UpdateControlCommand()
        {
            try
            {
                if (this.ControlCommands != null)
                {
                    var cnt = this.ControlCommands.Count();
                    if (cnt > 0)
                    {
                        foreach (var cmd in ControlCommands)
                        {
                            ushort registerAdrress = cmd.Register;
                            byte lSBaddress = (byte)(0xff & registerAdrress);
                            byte cmdServiceType = (byte)(registerAdrress >>= 8);

                            if (cmdServiceType == (byte)Command.CommandServicesCategory.Monitoring)
                            {
                                cmd.Data = this.CommandDataServers[0].GetDataBytes(lSBaddress, cmd.DataSize);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Update the static data command
        /// </summary>
        public void UpdateStaticCommand()
        {
            try
            {
                if (this.StaticCommands != null)
                {
                    foreach (var cmd in StaticCommands)
                    {
                        ushort registerAdrress = cmd.Register;
                        byte lSBaddress = (byte)(0xff & registerAdrress);
                        byte cmdServiceType = (byte)(registerAdrress >>= 8);

                        // Routes by high byte: the Monitoring value selects cache 0, and 0x44
                        // selects cache 1, which ExecuteExtendedBlockData fills. Any other high
                        // byte leaves Data unchanged.
                        if (cmdServiceType == (byte)Command.CommandServicesCategory.Monitoring)
                        {
                            cmd.Data = this.CommandDataServers[0].GetDataBytes(lSBaddress, cmd.DataSize);
                        }
                        else if (cmdServiceType == 0x44)
                        {
                            cmd.Data = this.CommandDataServers[1].GetDataBytes(lSBaddress, cmd.DataSize);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Unlike the monitoring, control and blackbox updates, this method passes
                // exceptions to the caller instead of storing them.
                throw e;
            }
        }

        /// <summary>
        /// Update the configurable perameter value
        /// </summary>
        public void UpdateConfigurationCommand()
        {
            try
            {
                if (this.ConfigurableCommands != null)
                {
                    var cnt = this.ConfigurableCommands.Count();
                    if (cnt > 0)
                    {
                        foreach (var cmd in ConfigurableCommands)
                        {
                            ushort registerAdrress = cmd.Register;
                            byte lSBaddress = (byte)(0xff & registerAdrress);
                            byte cmdServiceType = (byte)(registerAdrress >>= 8);

                            // Uses the same two-cache routing as UpdateStaticCommand. For 0x44
                            // registers it relies on ExecuteExtendedBlockData having run;
                            // otherwise cache 1 still holds older values.
                            if (cmdServiceType == (byte)Command.CommandServicesCategory.Monitoring)
                            {
                                cmd.Data = this.CommandDataServers[0].GetDataBytes(lSBaddress, cmd.DataSize);
                            }
                            else if (cmdServiceType == 0x44)
                            {
                                cmd.Data = this.CommandDataServers[1].GetDataBytes(lSBaddress, cmd.DataSize);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }


        /// <summary>
        /// Applies that routing to AdvanceConfigurableCommands, not to the profile list that
        /// ExecuteAdvanceConfigurableWriteCommand writes.
        /// </summary>
        public void UpdateAdvanceConfiguration()
        {
            try
            {
                if (this.AdvanceConfigurableCommands != null)
                {
                    var cnt = this.AdvanceConfigurableCommands.Count();
                    if (cnt > 0)
                    {
                        foreach (var cmd in AdvanceConfigurableCommands)
                        {
                            ushort registerAdrress = cmd.Register;
                            byte lSBaddress = (byte)(0xff & registerAdrress);
                            byte cmdServiceType = (byte)(registerAdrress >>= 8);

                            if (cmdServiceType == (byte)Command.CommandServicesCategory.Monitoring)
                            {
                                cmd.Data = this.CommandDataServers[0].GetDataBytes(lSBaddress, cmd.DataSize);
                            }
                            else if (cmdServiceType == 0x44)
                            {
                                cmd.Data = this.CommandDataServers[1].GetDataBytes(lSBaddress, cmd.DataSize);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Blocks the calling thread for the larger of pollingDelay and 10 ms: 0 sleeps 10 ms and
        /// 25 sleeps 25 ms.
        /// </summary>
        private void SetPollingDelay(int pollingDelay)
        {
            if (pollingDelay < this.pollingDelayLoLimit)
                Thread.Sleep(this.pollingDelayLoLimit);
            else
                Thread.Sleep(pollingDelay);
        }


        #region PSU Synchronous Execution Services


        /// <summary>
        /// ExecuteCommandAsync PSU parameters 
        /// </summary>
        /// <param name="worker">Background worker progress reporting</param>
        /// <returns>void</returns>
        public void ExecuteCommandAsync(BackgroundWorker worker)
        {
            // Runs synchronously on the calling thread, one read per monitoring command, so the
            // caller blocks for the whole loop.
            try
            {
                this.IsError = false;

                //Execute the Input status commands if Input Status Service are available
                if (this.MonitoringCommands != null)
                {
                    //Create iterating variables
                    int totalCommand = Enumerable.Count(MonitoringCommands);
                    int commandExecutionCount = 0;
                    int percentage = 0;
                    // With 8 commands, percentile is 12.5 and the third command reports (int)37.5
                    // = 37; the last one reports 100. An empty list gives an infinite percentile,
                    // but the loop then never uses it.
                    double percentile = 100.0 / totalCommand; //calculate percentage to completion

                    foreach (Command cmd in this.MonitoringCommands)
                    {
                        cmd.Address = DeviceAddress; //Set device address to the commands

                        //exit the iteration on the abort input event invokation
                        if (this.IsAbort == true)
                        {
                            // The abort check comes before the count is incremented, so the
                            // command being stopped is neither read nor reported.
                            this.ErrorMessage = "Case Input Parameters Abort Detected";
                            break;
                        }

                        commandExecutionCount++;
                        cmd.ExecuteRead();
                        // Overwritten for each command, so after the loop IsError shows only
                        // whether the last command read failed.
                        this.IsError = cmd.IsError;
                        percentage = (int)(percentile * commandExecutionCount);
                        // ReportProgress needs WorkerReportsProgress set on the worker. Any
                        // exception here ends the loop through the catch below.
                        worker.ReportProgress(percentage, cmd);
                        System.Console.WriteLine("Executing:" + cmd.RegisterHex + "||" + cmd.Name);
                        SetPollingDelay(this.PollingDelay);
                    }
                }

            }
            catch (Exception ex)
            {

                // Exceptions are not passed on: the loop stops and the message is stored.
                this.IsError = true;
                this.ErrorMessage = ex.Message;
            }

        }


        /// <summary>
        /// ExecuteStaticCommand PSU parameters 
        /// </summary>
        /// <param name="worker">Background worker progress reporting</param>
        /// <returns>void</returns>
        public void ExecuteStaticCommand(BackgroundWorker worker)
        {
            try
            {
                this.IsError = false;

                //Execute the Input status commands if Input Status Service are available
                if (this.StaticCommands != null)
                {
                    //Create iterating variables
                    int totalCommand = Enumerable.Count(StaticCommands);
                    int commandExecutionCount = 0;
                    int percentage = 0;
                    double percentile = 100.0 / totalCommand; //calculate percentage to completion

                    foreach (Command cmd in this.StaticCommands)
                    {
                        cmd.Address = DeviceAddress; //Set device address to the commands


                        //exit the iteration on the abort input event invokation
                        if (this.IsAbort == true)
                        {
                            this.ErrorMessage = "PSU Input Parameters Abort Detected";
                            break;
                        }

                        commandExecutionCount++;
                        cmd.ExecuteRead();
                        this.IsError = cmd.IsError;
                        percentage = (int)(percentile * commandExecutionCount);
                        // worker may be null here; progress is then not reported.
                        if (worker != null)
                            worker.ReportProgress(percentage, cmd);
                        SetPollingDelay(this.PollingDelay);
                    }
                }

            }
            catch (Exception ex)
            {

                this.IsError = true;
                this.ErrorMessage = ex.Message;
            }

        }

        /// <summary>
        /// SetMainPowerOn
        /// </summary>
        /// <returns>void</returns>
        public void SetMainPowerEnable(bool enable)
        {
            try
            {
                // Register 0x84 is decoded from the command's cached Data, so the control
                // registers must be read first (for example by ExecuteControlReadCommand). All
                // other bits are written back as cached.
                byte permissionRgister = 0x84;
                for (int i = 0; i < this.ControlCommands.Count; i++)
                {
                    var cmdSeq = this.ControlCommands[i];
                    cmdSeq.Address = DeviceAddress; //Set device address to the commans

                    if (cmdSeq != null)
                    {
                        if (cmdSeq.Register == permissionRgister)
                        {
                            var smreg = (StatusRegister)cmdSeq.DataFormat;
                            smreg.UpdateCommandRegister(cmdSeq.Data);
                            var bm = smreg.BitmapRegisters[7];

                            if (bm != null)
                            {
                                // Writes only when bit 7 differs from the requested state, so a
                                // repeated call causes no bus traffic. No read-back follows,
                                // unlike in OuputConfigEnable.
                                if (bm.State != enable)
                                {
                                    bm.State = enable;
                                    cmdSeq.Data = smreg.GetBitmapValue();
                                    cmdSeq.ExecuteWrite();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions reach the caller.
                throw ex;
            }


        }


        /// <summary>
        /// Check if the anolog mod is ON or OFF
        /// </summary>
        /// <returns></returns>
        public bool IsAnalogModeActive()
        {
            bool state = false;

            try
            {

                byte permissionRgister = 0x87;
                // Reads register 0x87 bit 1 from the cached data of ConfigurableCommands, with no
                // bus transaction, so the result is only as fresh as the last configurable read or
                // UpdateConfigurationCommand. Returns false when no command has that register.
                int index = this.ConfigurableCommands.FindIndex(c => c.Register == permissionRgister);

                if (index >= 0)
                {
                    var cmdSeq = this.ConfigurableCommands[index];

                    if (cmdSeq != null)
                    {
                        if (cmdSeq.Register == permissionRgister)
                        {
                            var smreg = (StatusRegister)cmdSeq.DataFormat;
                            smreg.UpdateCommandRegister(cmdSeq.Data);
                            var bm = smreg.BitmapRegisters[1];

                            if (bm != null)
                            {
                                state = bm.State;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return state;
        }

        /// <summary>
        /// Check if the current source is ON
        /// </summary>
        /// <returns></returns>
        public bool IsCurrentSourceActive()
        {
            bool state = false;

            try
            {

                byte permissionRgister = 0x87;
                int index = this.ConfigurableCommands.FindIndex(c => c.Register == permissionRgister);

                if (index >= 0)
                {
                    var cmdSeq = this.ConfigurableCommands[index];

                    if (cmdSeq != null)
                    {
                        if (cmdSeq.Register == permissionRgister)
                        {
                            var smreg = (StatusRegister)cmdSeq.DataFormat;
                            smreg.UpdateCommandRegister(cmdSeq.Data);
                            // Uses the same cached 0x87 register as IsAnalogModeActive, but bit 3.
                            var bm = smreg.BitmapRegisters[3];

                            if (bm != null)
                            {
                                state = bm.State;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return state;
        }

        /// <summary>
        /// Sets bit 0 of control register 0x88 and returns true once a read-back shows that state.
        /// Returns false when the command is missing or the bit read back disagrees.
        /// </summary>
        public bool OuputConfigEnable(bool enable)
        {
            bool ackn = false;

            try
            {

                byte permissionRgister = 0x88;
                int index = this.ControlCommands.FindIndex(c => c.Register == permissionRgister);

                if (index >= 0)
                {
                    var cmdSeq = this.ControlCommands[index];

                    if (cmdSeq != null)
                    {
                        var smreg = (StatusRegister)cmdSeq.DataFormat;
                        smreg.UpdateCommandRegister(cmdSeq.Data);
                        var bm = smreg.BitmapRegisters[0];

                        if (bm != null)
                        {
                            // Already in the requested state: returns true without any bus
                            // transaction.
                            if (bm.State != enable)
                            {
                                bm.State = enable;
                                cmdSeq.Address = DeviceAddress;
                                cmdSeq.Data = smreg.GetBitmapValue();
                                cmdSeq.ExecuteWrite();

                                // Gives the device 50 ms to apply the write before the read-back
                                // that confirms it.
                                Thread.Sleep(50);
                                cmdSeq.ExecuteRead();
                                // Decodes the read-back Data into smreg before bm.State is
                                // compared.
                                smreg.UpdateCommandRegister(cmdSeq.Data);

                                if (bm.State == enable)
                                    ackn = true;
                            }
                            else
                            {
                                ackn = true;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ackn;
        }
        /// <summary>
        /// ExecuteSaveCommand configurable parameters
        /// to be read back to confirm the operation click execution
        /// </summary>
        /// <returns>void</returns>
        public void ExecuteSaveCommand()
        {
            try
            {

                try
                {
                    // Register 138 (0x8A): the value 1 is placed in the second data byte before
                    // the write. When Data is null, the write is still sent without setting that
                    // byte.
                    byte saveConfigAddRress = 138;
                    // The loop does not stop at the first match, so every control command with
                    // register 138 is written.
                    for (int i = 0; i < this.ControlCommands.Count; i++)
                    {
                        var cmdSeq = this.ControlCommands[i];

                        if (cmdSeq != null)
                        {
                            if (cmdSeq.Register == saveConfigAddRress)
                            {
                                cmdSeq.Address = DeviceAddress; //Set device address to the commans

                                if (cmdSeq.Data != null)
                                {
                                    // Data shorter than two bytes is reallocated so that index 1
                                    // exists.
                                    if (cmdSeq.Data.Length <= 1)
                                    {
                                        cmdSeq.InitializedData();
                                    }
                                    cmdSeq.Data[1] = 0x01;
                                }

                                cmdSeq.ExecuteWrite();
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Both catch blocks only rethrow, so any failure reaches the caller.
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        /// <summary>
        /// ExecuteConfigurableReadCommand configurable parameters
        /// to be read back to confirm the operation click execution
        /// </summary>
        /// <returns>void</returns>
        public void ExecuteConfigurableReadCommand(BackgroundWorker worker, bool readAll = true)
        {
            try
            {
                this.IsError = false;

                //Execute the Input config commands if Input Config Service are available
                if (this.ConfigurableCommands != null)
                {
                    //Create iterating variables

                    int totalCommand = Enumerable.Count(ConfigurableCommands);
                    int commandExecutionCount = 0;
                    int percentage = 0;
                    double percentile = 100.0 / totalCommand; //calculate percentage to completion

                    foreach (var cmd in ConfigurableCommands)
                    {
                        CommandSequence cmdSeq = cmd;
                        cmdSeq.Address = DeviceAddress; //Set device address to the commands

                        //exit the iteration on the abort input event invokation
                        if (this.IsAbort == true)
                        {

                            this.ErrorMessage = "PSU Configurable Parameters Abort Detected";
                            break;
                        }

                        commandExecutionCount++;
                        bool readCommand = true;

                        // With readAll false, only commands with Select set are read. Skipped
                        // commands are still counted, so the percentage jumps past them.
                        if (readAll == false)
                        {
                            if (cmd.Select == false)
                                readCommand = false;
                        }

                        if (readCommand == true)
                        {
                            cmd.ExecuteRead();
                            this.IsError = cmd.IsError;
                            percentage = (int)(percentile * commandExecutionCount);

                            if (worker != null)
                                worker.ReportProgress(percentage, cmd);
                        }

                        // A fixed 50 ms pause follows every command, read or skipped, whatever
                        // PollingDelay is.
                        SetPollingDelay(50);
                    }
                }

            }
            catch (Exception ex)
            {

                this.IsError = true;
                this.ErrorMessage = ex.Message;
            }

        }

        /// <summary>
        /// Follows the same selection, progress and pause rules as ExecuteConfigurableReadCommand,
        /// applied to AdvanceConfigurableCommands.
        /// </summary>
        public void ExecuteAdvanceConfigurableReadCommand(BackgroundWorker worker, bool readAll = true)
        {
            try
            {
                this.IsError = false;

                //Execute the Input config commands if Input Config Service are available
                if (this.AdvanceConfigurableCommands != null)
                {
                    //Create iterating variables

                    int totalCommand = Enumerable.Count(AdvanceConfigurableCommands);
                    int commandExecutionCount = 0;
                    int percentage = 0;
                    double percentile = 100.0 / totalCommand; //calculate percentage to completion

                    foreach (var cmd in AdvanceConfigurableCommands)
                    {
                        CommandSequence cmdSeq = cmd;
                        cmdSeq.Address = DeviceAddress; //Set device address to the commands

                        //exit the iteration on the abort input event invokation
                        if (this.IsAbort == true)
                        {

                            this.ErrorMessage = "PSU Advance Configurable Parameters Abort Detected";
                            break;
                        }

                        commandExecutionCount++;
                        bool readCommand = true;

                        if (readAll == false)
                        {
                            if (cmd.Select == false)
                                readCommand = false;
                        }

                        if (readCommand == true)
                        {
                            cmd.ExecuteRead();
                            this.IsError = cmd.IsError;
                            percentage = (int)(percentile * commandExecutionCount);

                            if (worker != null)
                                worker.ReportProgress(percentage, cmd);
                        }

                        SetPollingDelay(50);
                    }
                }

            }
            catch (Exception ex)
            {

                this.IsError = true;
                this.ErrorMessage = ex.Message;
            }

        }

        /// <summary>
        /// Same pattern for ControlCommands. These reads refresh the Data that SetMainPowerEnable
        /// and OuputConfigEnable decode.
        /// </summary>
        public void ExecuteControlReadCommand(BackgroundWorker worker, bool readAll = true)
        {
            try
            {
                this.IsError = false;

                //Execute the Input config commands if Input Config Service are available
                if (this.ControlCommands != null)
                {
                    //Create iterating variables

                    int totalCommand = Enumerable.Count(ControlCommands);
                    int commandExecutionCount = 0;
                    int percentage = 0;
                    double percentile = 100.0 / totalCommand; //calculate percentage to completion

                    foreach (var cmd in ControlCommands)
                    {
                        CommandSequence cmdSeq = cmd;
                        cmdSeq.Address = DeviceAddress; //Set device address to the commands

                        //exit the iteration on the abort input event invokation
                        if (this.IsAbort == true)
                        {

                            this.ErrorMessage = "PSU Control Parameters Abort Detected";
                            break;
                        }

                        commandExecutionCount++;
                        bool readCommand = true;

                        if (readAll == false)
                        {
                            if (cmd.Select == false)
                                readCommand = false;
                        }

                        if (readCommand == true)
                        {
                            cmd.ExecuteRead();
                            this.IsError = cmd.IsError;
                            percentage = (int)(percentile * commandExecutionCount);

                            if (worker != null)
                                worker.ReportProgress(percentage, cmd);
                        }

                        SetPollingDelay(50);
                    }
                }

            }
            catch (Exception ex)
            {
                this.IsError = true;
                this.ErrorMessage = ex.Message;
            }
        }
        /// <summary>
        /// ExecuteControlWriteCommand control PSU parameters
        /// </summary>
        /// <param name="worker">Background worker progress reporting</param>
        /// <returns>void</returns>
        public void ExecuteControlWriteCommand(BackgroundWorker worker, bool writeAll = true)
        {
            try
            {
                this.IsError = false;

                if (this.ControlCommands != null)
                {
                    int totalCommand = Enumerable.Count(ControlCommands);
                    int commandExecutionCount = 0;
                    int percentage = 0;
                    double percentile = 100.0 / totalCommand; //calculate percentage to completion

                    foreach (var cmd in ControlCommands)
                    {
                        bool writeCommand = false;

                        CommandSequence cmdSeq = cmd;

                        //exit the iteration on the abort input event invokation
                        if (this.IsAbort == true)
                        {

                            this.ErrorMessage = "PSU Control Parameters Abort Detected";
                            break;
                        }


                        commandExecutionCount++;

                        // writeAll sends every command; otherwise only those with Select set. Only
                        // commands that are actually written receive the device address.
                        if (writeAll == true)
                        {
                            writeCommand = true;
                        }
                        else
                        {
                            if (cmd.Select == true) writeCommand = true;
                        }

                        percentage = (int)(percentile * commandExecutionCount);

                        if (writeCommand == true)
                        {
                            cmdSeq.Address = DeviceAddress; //Set device address to the commands
                            cmdSeq.ExecuteWrite();
                            if (worker != null)
                                worker.ReportProgress(percentage, cmd);

                            System.Console.WriteLine("Send Write Control Registers:" + cmd.RegisterHex + "||" + cmd.Name + "||" + cmd.ActualData + "||" + this.PollingDelay);
                        }

                        // Read after every command, written or not, so after the loop IsError
                        // reflects the last command in the list.
                        this.IsError = cmd.IsError;
                        SetPollingDelay(50);
                    }
                }
            }
            catch (Exception ex)
            {

                this.IsError = true;
                this.ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// ExecuteConfigurableWriteCommand configurable PSU parameters
        /// </summary>
        /// <param name="worker">Background worker progress reporting</param>
        /// <returns>void</returns>
        public void ExecuteConfigurableWriteCommand(BackgroundWorker worker, bool writeAll = true)
        {
            try
            {
                this.IsError = false;
                //write configuration data only

                if (this.ConfigurableCommands != null)
                {
                    int totalCommand = Enumerable.Count(ConfigurableCommands);
                    int commandExecutionCount = 0;
                    int percentage = 0;
                    double percentile = 100.0 / totalCommand; //calculate percentage to completion

                    foreach (var cmd in ConfigurableCommands)
                    {
                        bool writeCommand = false;

                        CommandSequence cmdSeq = cmd;

                        //exit the iteration on the abort input event invokation
                        if (this.IsAbort == true)
                        {

                            this.ErrorMessage = "PSU Configurable Parameters Abort Detected";
                            break;
                        }


                        commandExecutionCount++;

                        if (writeAll == true)
                        {
                            writeCommand = true;
                        }
                        else
                        {
                            if (cmd.Select == true) writeCommand = true;
                        }

                        percentage = (int)(percentile * commandExecutionCount);

                        if (writeCommand == true)
                        {
                            cmdSeq.Address = DeviceAddress; //Set device address to the commands

                            //Open control enable byte
                            if (cmdSeq.Register == 0x87)
                            {
                                this.OuputConfigEnable(enable: true);
                                Thread.Sleep(100);
                            }

                            cmdSeq.ExecuteWrite();


                            if (cmdSeq.Register == 0x87)
                            {
                                Thread.Sleep(100);
                                this.OuputConfigEnable(enable: false);
                            }

                            if (worker != null)
                                worker.ReportProgress(percentage, cmd);

                            System.Console.WriteLine("Send Write Config Registers:" + cmd.RegisterHex + "||" + cmd.Name + "||" + cmd.ActualData + "||" + this.PollingDelay);
                        }

                        this.IsError = cmd.IsError;
                        SetPollingDelay(50);
                    }
                }
            }
            catch (Exception ex)
            {

                this.IsError = true;
                this.ErrorMessage = ex.Message;
            }
        }

        public void ExecuteAdvanceConfigurableWriteCommand(BackgroundWorker worker, bool writeAll = true)
        {
            try
            {
                this.IsError = false;
                //write configuration data only

                var AdvanceConfigCommands = this.AdvanceConfigCommandListBaseOnProfile;

                // Writes the profile list, not AdvanceConfigurableCommands. When it is null,
                // nothing is sent and IsError stays false. No register gets an enable window here.
                if (AdvanceConfigCommands != null)
                {
                    int totalCommand = Enumerable.Count(AdvanceConfigCommands);
                    int commandExecutionCount = 0;
                    int percentage = 0;
                    double percentile = 100.0 / totalCommand; //calculate percentage to completion

                    foreach (var cmd in AdvanceConfigCommands)
                    {
                        bool writeCommand = false;

                        CommandSequence cmdSeq = cmd;

                        //exit the iteration on the abort input event invokation
                        if (this.IsAbort == true)
                        {

                            this.ErrorMessage = "PSU Configurable Parameters Abort Detected";
                            break;
                        }


                        commandExecutionCount++;

                        if (writeAll == true)
                        {
                            writeCommand = true;
                        }
                        else
                        {
                            if (cmd.Select == true) writeCommand = true;
                        }

                        percentage = (int)(percentile * commandExecutionCount);

                        if (writeCommand == true)
                        {
                            cmdSeq.Address = DeviceAddress; //Set device address to the commands

                            cmdSeq.ExecuteWrite();


                            if (worker != null)
                                worker.ReportProgress(percentage, cmd);

                            System.Console.WriteLine("Send Write Config Registers:" + cmd.RegisterHex + "||" + cmd.Name + "||" + cmd.ActualData + "||" + this.PollingDelay);
                        }

                        this.IsError = cmd.IsError;
                        SetPollingDelay(50);
                    }
                }
            }
            catch (Exception ex)
            {

                this.IsError = true;
                this.ErrorMessage = ex.Message;
            }
        }
        #endregion

        #endregion

        #region Private Utility Methods

        #region Extract Device Commands
        /// <summary>
        /// Called by the constructor. Calling one again replaces that list with the generator's
        /// result for the category.
        /// </summary>
        public void ExtractMonitoringCommand()
        {
            this.MonitoringCommands = CommandGenerator.GetPSUCommandSequence(Command.CommandServicesCategory.Monitoring);
        }

        public void ExtractStaticCommand()
        {
            // Built with GetPSUCommands, so this is the only list typed as plain Command rather
            // than CommandSequence.
            this.StaticCommands = CommandGenerator.GetPSUCommands(Command.CommandServicesCategory.StaticInfo);
        }

        public void ExtractConfigurableCommand()
        {
            this.ConfigurableCommands = CommandGenerator.GetPSUCommandSequence(Command.CommandServicesCategory.Configurable);
        }

        public void ExtractControlCommand()
        {
            this.ControlCommands = CommandGenerator.GetPSUCommandSequence(Command.CommandServicesCategory.ControlRegisters);
        }

        public void ExtractAdvanceConfigCommand()
        {
            this.AdvanceConfigurableCommands = CommandGenerator.GetPSUCommandSequence(Command.CommandServicesCategory.AdvanceConfig);
        }

        public void ExtractBlackboxCommand()
        {
            // These commands are filled from cache index 2 by UpdateBlackboxCommand.
            this.BlackboxCommands = CommandGenerator.GetPSUCommandSequence(Command.CommandServicesCategory.BlackBox);
        }



        #endregion



        #endregion

    }
}
