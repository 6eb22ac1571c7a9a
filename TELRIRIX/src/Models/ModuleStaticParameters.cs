/*
 * Keeps the fixed settings of one module slot as notifying properties and fills them from that
 * slot's command list. RefreshParameters looks up the slot in the shared
 * MainCommandServices.ModuleCommandService collection. If the module there is present, it walks
 * the module's StaticCommands in order, picks a property by the low byte of each command's
 * register, and assigns the command's ActualData to it as text or parsed to double or int. Each
 * assignment goes through a setter that stores the value and then calls OnPropertyChanged with the
 * property's name, so bound views update while the loop runs. Nothing is reset before a refresh,
 * so a property with no matching command keeps its previous value.
 */
using TELRIRIX.Services;
using System;
using System.Security;

namespace TELRIRIX.Models
{
    /// <summary>
    /// Holds one module's fixed settings as read over Modbus. RefreshParameters fills it, and every
    /// setter raises a change notification so bound views update.
    /// </summary>
    public class ModuleStaticParameters : IStaticParameters
    {
        #region Parameters

        /// <summary>
        /// This is one-based for display. RefreshParameters sets it to the zero-based slot index
        /// plus one, so index 0 shows as slot 1.
        /// </summary>
        private int m_SlotNumner = 1;
        public int SlotNumber
        {
            get
            {
                return m_SlotNumner;
            }
            // The setter does not compare with the old value, so assigning the same number still
            // raises the notification. Every other setter in this class behaves the same way.
            set
            {
                m_SlotNumner = value;
                // The string must match the property name exactly. If it doesn't, bindings never
                // hear of the change and keep showing the old value.
                OnPropertyChanged("SlotNumber");
            }
        }

        /// <summary>
        /// Numeric values stay 0 until a present module is refreshed. A displayed zero can
        /// therefore mean "not read yet" as well as a real reading.
        /// </summary>
        private double m_MfrVoutMin = 0.000;
        /// <summary>
        /// Only the MfrVoutMin case of RefreshParameters feeds this property. Nothing ties it to
        /// MfrVoutMax, so whatever pair the module reports is kept as read.
        /// </summary>
        public double MfrVoutMin
        {
            get { return m_MfrVoutMin; }
            set
            {
                // The field is written before OnPropertyChanged runs, so a handler that reads the
                // property during the notification sees the new value. Every setter in this class
                // keeps that order.
                m_MfrVoutMin = value;
                OnPropertyChanged("MfrVoutMin");
            }
        }

        private double m_MfrVoutMax = 0.000;
        public double MfrVoutMax
        {
            get { return m_MfrVoutMax; }
            set
            {
                m_MfrVoutMax = value;
                OnPropertyChanged("MfrVoutMax");
            }
        }

        /// <summary>
        /// The initializers 0.00 and 0.000 are the same double zero. The number of digits written
        /// here affects neither the stored value nor how it is shown.
        /// </summary>
        private double m_MfrIoutMax = 0.00;
        public double MfrIoutMax
        {
            get { return m_MfrIoutMax; }
            set
            {
                m_MfrIoutMax = value;
                OnPropertyChanged("MfrIoutMax");
            }
        }

        private double m_MfrPoutMax = 0.00;
        public double MfrPoutMax
        {
            get { return m_MfrPoutMax; }
            set
            {
                m_MfrPoutMax = value;
                OnPropertyChanged("MfrPoutMax");
            }
        }

        /// <summary>
        /// Text values start empty, so bound fields show blank until they are filled.
        /// </summary>
        private string m_CalibrationDate = "";
        /// <summary>
        /// No case in RefreshParameters assigns this property, so a refresh leaves it as it was.
        /// </summary>
        public string CalibrationDate
        {
            get { return m_CalibrationDate; }
            set
            {
                m_CalibrationDate = value;
                OnPropertyChanged("CalibrationDate");
            }
        }

        /// <summary>
        /// VoutMax and PoutMax are fed by their own commands, separate from the Mfr-prefixed
        /// properties. Each is filled independently, and nothing here keeps one within the range of
        /// the other.
        /// </summary>
        private double m_VoutMax = 0.000;
        public double VoutMax
        {
            get { return m_VoutMax; }
            set
            {
                m_VoutMax = value;
                OnPropertyChanged("VoutMax");
            }
        }

        private double m_PoutMax = 0.00;
        public double PoutMax
        {
            get { return m_PoutMax; }
            set
            {
                m_PoutMax = value;
                OnPropertyChanged("PoutMax");
            }
        }

        /// <summary>
        /// Each limit is a double and its paired response is an int, and they come from separate
        /// commands. If only one of the pair appears in the list, one updates while the other keeps
        /// its earlier value.
        /// </summary>
        private double m_OTFaultLimit = 0.00;
        public double OTFaultLimit
        {
            get { return m_OTFaultLimit; }
            set
            {
                m_OTFaultLimit = value;
                OnPropertyChanged("OTFaultLimit");
            }
        }

        /// <summary>
        /// This is held as an int, so its case in RefreshParameters uses int.Parse. Changing the
        /// type here means changing that case to match.
        /// </summary>
        private int m_OTFaultResponse = 0;
        public int OTFaultResponse
        {
            get { return m_OTFaultResponse; }
            set
            {
                m_OTFaultResponse = value;
                OnPropertyChanged("OTFaultResponse");
            }
        }

        private double m_OTWarnLimit = 0.00;
        public double OTWarnLimit
        {
            get { return m_OTWarnLimit; }
            set
            {
                m_OTWarnLimit = value;
                OnPropertyChanged("OTWarnLimit");
            }
        }

        private int m_OTWarnResponse = 0;
        public int OTWarnResponse
        {
            get { return m_OTWarnResponse; }
            set
            {
                m_OTWarnResponse = value;
                OnPropertyChanged("OTWarnResponse");
            }
        }

        private double m_VoltageRiseSettings = 0.000;
        public double VoltageRiseSettings
        {
            get { return m_VoltageRiseSettings; }
            set
            {
                m_VoltageRiseSettings = value;
                OnPropertyChanged("VoltageRiseSettings");
            }
        }

        private double m_CurrentRiseSettings = 0.00;
        public double CurrentRiseSettings
        {
            get { return m_CurrentRiseSettings; }
            set
            {
                m_CurrentRiseSettings = value;
                OnPropertyChanged("CurrentRiseSettings");
            }
        }

        private int m_IOActiveLevelLogic = 0;
        public int IOActiveLevelLogic
        {
            get { return m_IOActiveLevelLogic; }
            set
            {
                m_IOActiveLevelLogic = value;
                OnPropertyChanged("IOActiveLevelLogic");
            }
        }

        private int m_LoadType = 0;
        public int LoadType
        {
            get { return m_LoadType; }
            set
            {
                m_LoadType = value;
                OnPropertyChanged("LoadType");
            }
        }

        /// <summary>
        /// The value is an int, not a bool, so any whole number that parses is stored as it is. For
        /// example, "2" is kept as 2 just as "0" and "1" are.
        /// </summary>
        private int m_AnalogFilterEnable = 0;
        public int AnalogFilterEnable
        {
            get { return m_AnalogFilterEnable; }
            set
            {
                m_AnalogFilterEnable = value;
                OnPropertyChanged("AnalogFilterEnable");
            }
        }

        private string m_OperationTimeTotal = "";
        public string OperationTimeTotal
        {
            get { return m_OperationTimeTotal; }
            set
            {
                m_OperationTimeTotal = value;
                OnPropertyChanged("OperationTimeTotal");
            }
        }

        private string m_OperationTimePresent = "";
        public string OperationTimePresent
        {
            get { return m_OperationTimePresent; }
            set
            {
                m_OperationTimePresent = value;
                OnPropertyChanged("OperationTimePresent");
            }
        }

        private int m_HistoryData = 0;
        public int HistoryData
        {
            get { return m_HistoryData; }
            set
            {
                m_HistoryData = value;
                OnPropertyChanged("HistoryData");
            }
        }

        /// <summary>
        /// int.Parse accepts a leading sign and surrounding spaces by default, so " -1 " is stored
        /// as -1.
        /// </summary>
        private int m_FaultConfig = 0;
        public int FaultConfig
        {
            get { return m_FaultConfig; }
            set
            {
                m_FaultConfig = value;
                OnPropertyChanged("FaultConfig");
            }
        }

        #endregion

        #region Autonomous Methods
        /// <summary>
        /// activeCaseSlot is a zero-based index into MainCommandServices.ModuleCommandService.
        /// Callers must pass a value below its Count, because the only check here is that the
        /// collection is not empty.
        /// </summary>
        public void RefreshParameters(int activeCaseSlot)
        {
            // The catch only rethrows, so every failure in the body reaches the caller. This
            // includes a parse error and a bad slot index. Properties assigned before the failure
            // keep their new values, which leaves the object holding a mix of old and new
            // readings.
            try
            {
                // Writes the command values to the corresponding properties
                if (MainCommandServices.ModuleCommandService != null)
                {
                    // An empty collection leaves every property unchanged, so the view keeps
                    // showing whatever was there before.
                    if (MainCommandServices.ModuleCommandService.Count > 0)
                    {
                        ModuleCommandService moduleCommandService = MainCommandServices.ModuleCommandService[activeCaseSlot];

                        // A null entry at this slot ends the refresh quietly, with no property
                        // touched and nothing thrown.
                        if (moduleCommandService != null)
                        {
                            // An absent module also leaves everything unchanged, SlotNumber
                            // included. The view can then still show the previous module's values.
                            if (moduleCommandService.IsPresent == true)
                            {
                                // SlotNumber is set before any command is applied. For example,
                                // activeCaseSlot 2 shows slot 3 even if a later command fails to
                                // parse and most values still belong to the previous refresh.
                                SlotNumber = activeCaseSlot + 1;

								// Commands are applied in collection order, and null entries are
								// skipped. If two commands map to the same property, the later one
								// wins.
								foreach (CytaLio.Command cmd in moduleCommandService.StaticCommands)
                                {
                                    if (cmd != null)
                                    {
                                        // Only the low byte of the register selects the property.
                                        // For example, 0x0123 and 0x0223 both give 0x23 and would
                                        // land on the same case. Addresses with no matching case
                                        // are ignored.
                                        byte Address = (byte)(cmd.Register & 0xFF);

                                        // Every non-null command is logged here before mapping,
                                        // including commands whose address matches no case. The
                                        // console can therefore list more commands than are
                                        // applied.
                                        Console.WriteLine("Mdoule Static Command = " + cmd.Name + "| Actual Value = " + cmd.ActualData);

                                        // Each case label casts a StaticCommand member to byte.
                                        // Two members with the same low byte would make duplicate
                                        // case labels, which the compiler rejects.
                                        switch (Address)
                                        {
                                            // The identity and revision cases store ActualData as
                                            // it is, with no parsing. They never throw on content,
                                            // and empty or null text is stored unchanged.
                                            case (byte)StaticCommand.MODEL_ID:
                                                {
                                                    ModelID = cmd.ActualData;
                                                    break;
                                                }
                                            case (byte)StaticCommand.Model:
                                                {
                                                    Model = cmd.ActualData;
                                                    break;
                                                }
                                            case (byte)StaticCommand.ManufacturingLocation:
                                                {
                                                    ManufacturingLocation = cmd.ActualData;
                                                    break;
                                                }
                                            case (byte)StaticCommand.ManufacturingDate:
                                                {
                                                    ManufacturingDate = cmd.ActualData;
                                                    break;
                                                }
                                            case (byte)StaticCommand.SerialNumber:
                                                {
                                                    SerialNumber = cmd.ActualData;
                                                    break;
                                                }
                                            case (byte)StaticCommand.HWRevision:
                                                {
                                                    HWRevision = cmd.ActualData;
                                                    break;
                                                }
                                            case (byte)StaticCommand.FWRevision:
                                                {
                                                    FWRevision = cmd.ActualData;
                                                    break;
                                                }
                                            case (byte)StaticCommand.MfrVoutMin:
                                                {
                                                    // Numeric text is parsed with the current culture.
                                                    // Text that does not parse throws, the exception
                                                    // leaves this method, and commands after it in the
                                                    // list are not applied.
                                                    MfrVoutMin = double.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.MfrVoutMax:
                                                {
                                                    // double.Parse uses the current culture. Under a
                                                    // culture that uses a comma as the decimal separator
                                                    // and a point for grouping, "12.5" is read as 125
                                                    // rather than 12.5, because the point is taken as a
                                                    // group separator.
                                                    MfrVoutMax = double.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.MfrIoutMax:
                                                {
                                                    MfrIoutMax = double.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.MfrPoutMax:
                                                {
                                                    MfrPoutMax = double.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.VoutMax:
                                                {
                                                    VoutMax = double.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.PoutMax:
                                                {
                                                    PoutMax = double.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.OTFaultLimit:
                                                {
                                                    OTFaultLimit = double.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.OTFaultResponse:
                                                {
                                                    // int.Parse rejects text with a fraction such as
                                                    // "1.0". Response, logic and flag values must
                                                    // therefore arrive as whole numbers.
                                                    OTFaultResponse = int.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.OTWarnLimit:
                                                {
                                                    OTWarnLimit = double.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.OTWarnResponse:
                                                {
                                                    OTWarnResponse = int.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.VoutOVFaultSettings:
                                                {
                                                    // The command name and the property name differ
                                                    // here. VoutOVFaultSettings feeds
                                                    // VoltageRiseSettings, and IocpSettings feeds
                                                    // CurrentRiseSettings.
                                                    VoltageRiseSettings = double.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.IocpSettings:
                                                {
                                                    CurrentRiseSettings = double.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.IOActiveLevelLogic:
                                                {
                                                    // If ActualData is null, int.Parse and double.Parse
                                                    // throw, and the refresh stops at this command. The
                                                    // text cases above would just store the null.
                                                    IOActiveLevelLogic = int.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.LoadType:
                                                {
                                                    LoadType = int.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.AnalogFilterEnable:
                                                {
                                                    AnalogFilterEnable = int.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.OperationTimeTotal:
                                                {
                                                    // Run-time values are set from the helper methods
                                                    // below, not from ActualData directly.
                                                    OperationTimeTotal = GetTotalOperationalTime(cmd);
                                                    break;
                                                }
                                            case (byte)StaticCommand.OperationTimePresent:
                                                {
                                                    OperationTimePresent = GetPresentOperationalTime(cmd);
                                                    break;
                                                }
                                            case (byte)StaticCommand.HistoryData:
                                                {
                                                    // A value outside the int range, such as
                                                    // "3000000000", throws an OverflowException. Like a
                                                    // format error, it stops the refresh at this
                                                    // command.
                                                    HistoryData = int.Parse(cmd.ActualData);
                                                    break;
                                                }
                                            case (byte)StaticCommand.FaultConfig:
                                                {
                                                    FaultConfig = int.Parse(cmd.ActualData);
                                                    break;
                                                }                                            
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private string GetTotalOperationalTime(CytaLio.Command command)
        {
            return "";
        }

        private string GetPresentOperationalTime(CytaLio.Command command)
        {
            return "";
        }
        #endregion

    }   
}
