/*
 * Holds the PSU configuration the user edits and moves it through a write cycle with
 * MainCommandServices.CaseCommandService, whose shared command lists every method reaches.
 * RefreshParameters, RefreshAdvanceConfigParameters and RefreshCompensationType copy read-back
 * data into the properties. Edits set Select on a flag's own command copy, through the
 * UpdateConfigFlag and UpdateAddressFlag methods. The Update...Parameters methods then fill those
 * copies with the edited values and copy the bytes into the matching case commands, selected for
 * the main loop to write. After the read-back, the Execute...Verification methods compare the
 * bytes and build summaries. The Reset methods clear Select on both sides. The flag lists must be
 * filled, and the case service set, before any of this runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using CytaLio;

namespace TELRIRIX.Services.BackEnd_Services
{
    /// <summary>
    /// The PSU configuration as the user edits it: the values, the change flag of each register,
    /// the staging of the changed values into CaseCommandService's commands for the main loop to
    /// write, and the verification of what was read back.
    /// </summary>
    public class PsuConfigurableParameters : INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// The module configuration register holds four settings as bits, at the positions given by
        /// the bit constants below. It is encoded and decoded through its StatusRegister data
        /// format.
        /// </summary>
        private const ushort m_ModuleConfigRegister = 135;
        private const ushort m_AddressRegister = 170;
        private const ushort m_BaudRateRegister = 171;
        /// <summary>
        /// Compensation is handled apart from the other registers. RefreshParameters leaves it
        /// alone, and only RefreshCompensationType reads it back.
        /// </summary>
        private const ushort m_CompensationRegister = 17408;
        /// <summary>
        /// These are indices into BitmapRegisters of the module configuration register's
        /// StatusRegister.
        /// </summary>
        private const int m_PSONBit = 0;
        private const int m_AnalogModeBit = 1;
        private const int m_PSKILLBit = 2;
        private const int m_CurrentSourceBit = 3;
        /// <summary>
        /// The advance registers each profile writes: profile 1 the rescale minimum and maximum,
        /// profile 2 also the two rescale points, profile 3 also the turn-on point.
        /// </summary>
        private static readonly ushort[][] m_VprogProfileRegisters = { new ushort[] { 140, 141 }, new ushort[] { 142, 143 }, new ushort[] { 144 } };
        /// <summary>
        /// Same layout for the current programming input: 145 and 146, then 147 and 148, then 149.
        /// </summary>
        private static readonly ushort[][] m_IprogProfileRegisters = { new ushort[] { 145, 146 }, new ushort[] { 147, 148 }, new ushort[] { 149 } };

        /// <summary>
        /// Numeric register values, keyed by register number. A register never read or set reads as
        /// 0 through GetValue.
        /// </summary>
        private readonly Dictionary<ushort, double> m_Values = new Dictionary<ushort, double>();
        private bool m_IsPSONActiveHigh;
        private bool m_IsPSKILLActiveHigh;
        private bool m_IsCurrentSource;
        private bool m_IsAnalogMode;
        private byte m_DeviceAddress;
        private int m_BaudRateConfig;
        private int m_CompensationType;
        private int m_ConfigProfile;
        private bool m_IsAdvanceConfigVisible;
        /// <summary>
        /// These are filled by the last verification of each kind and returned by the
        /// GetUpdate...SummaryStatus methods. They stay empty until a verification runs.
        /// </summary>
        private string m_UpdateSummary = "";
        private string m_AddressSummary = "";
        private string m_BaudRateSummary = "";
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Change Flags
        /// <summary>
        /// Each flag's CommandReference must be non-null, because FindFlag, ResetFlags and Verify
        /// read its Register and Select without checking.
        /// </summary>
        public List<BasicConfigurationChangeFlag> BasicConfigurationChangeFlags { get; set; } = new List<BasicConfigurationChangeFlag>();
        public List<BasicConfigurationChangeFlag> AdvanceConfigurationChangeFlags { get; set; } = new List<BasicConfigurationChangeFlag>();
        /// <summary>
        /// The flag of the address register, 170.
        /// </summary>
        public BasicConfigurationChangeFlag AddressConfigChangeFlags { get; set; }
        /// <summary>
        /// The flag of the baud rate register, 171.
        /// </summary>
        public BasicConfigurationChangeFlag BaudRateConfigChangeFlags { get; set; }
        #endregion

        #region Status Properties
        public bool IsReadPolled { get; set; }
        public bool IsWritePolled { get; set; }
        /// <summary>
        /// IsUpdateSuccessful is only ever ANDed by the verification methods in this class. It has
        /// to be set true before a write cycle; after any failure it stays false.
        /// </summary>
        public bool IsUpdateSuccessful { get; set; }
        /// <summary>
        /// UpdateAdvanceConfigFlagNumericParameters sets this and ResetAdvanceConfigurationFlags
        /// clears it. ExecuteConfigVerification checks the advance registers only while it is true.
        /// </summary>
        public bool IsAdvanceConfigUpdateEnable { get; set; }
        public bool IsAddressUpdateEnable { get; set; }
        public bool IsBaudRateUpdateEnable { get; set; }
        public bool DeviceAddressEventUpdateSuccessful { get; set; }
        public bool DeviceBaudRateEventUpdateSuccessful { get; set; }

        public bool IsAdvanceConfigVisible
        {
            get { return m_IsAdvanceConfigVisible; }
            set { m_IsAdvanceConfigVisible = value; OnPropertyChanged("IsAdvanceConfigVisible"); }
        }

        /// <summary>
        /// The rescale of the voltage programming input applies to a voltage source, the current
        /// one to a current source.
        /// </summary>
        public bool IsVprogUpdateEnable
        {
            // These derived values raise no notification when IsCurrentSource is set. A bound view
            // picks them up through the all-properties notification at the end of
            // RefreshParameters.
            get { return !IsCurrentSource; }
        }
        public bool IsIprogUpdateEnable
        {
            get { return IsCurrentSource; }
        }
        #endregion

        #region Values
        /// <summary>
        /// Returns 0 for a register missing from the dictionary instead of throwing.
        /// </summary>
        private double GetValue(ushort register)
        {
            double value;
            return m_Values.TryGetValue(register, out value) ? value : 0;
        }

        /// <summary>
        /// Notifies on every call, even when the value is unchanged.
        /// </summary>
        private void SetValue(ushort register, double value, string propertyName)
        {
            m_Values[register] = value;
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Each property maps to one register number. For example, VRefTrim reads and writes
        /// m_Values[133], and FillFlagData writes that value for register 133 in the default case.
        /// </summary>
        public double FanSpeedOverride { get { return GetValue(130); } set { SetValue(130, value, "FanSpeedOverride"); } }
        public double VRefTrim { get { return GetValue(133); } set { SetValue(133, value, "VRefTrim"); } }
        public double IRefTrim { get { return GetValue(134); } set { SetValue(134, value, "IRefTrim"); } }
        public double VRefTrimMax { get { return GetValue(151); } set { SetValue(151, value, "VRefTrimMax"); } }
        public double IRefTrimMax { get { return GetValue(152); } set { SetValue(152, value, "IRefTrimMax"); } }
        public double VprogRescaleMin { get { return GetValue(140); } set { SetValue(140, value, "VprogRescaleMin"); } }
        public double VprogRescaleMax { get { return GetValue(141); } set { SetValue(141, value, "VprogRescaleMax"); } }
        public double VprogRescalePT1 { get { return GetValue(142); } set { SetValue(142, value, "VprogRescalePT1"); } }
        public double VprogRescalePT2 { get { return GetValue(143); } set { SetValue(143, value, "VprogRescalePT2"); } }
        public double VprogTurnOnPoint { get { return GetValue(144); } set { SetValue(144, value, "VprogTurnOnPoint"); } }
        public double IprogRescaleMin { get { return GetValue(145); } set { SetValue(145, value, "IprogRescaleMin"); } }
        public double IprogRescaleMax { get { return GetValue(146); } set { SetValue(146, value, "IprogRescaleMax"); } }
        public double IprogRescalePT1 { get { return GetValue(147); } set { SetValue(147, value, "IprogRescalePT1"); } }
        public double IprogRescalePT2 { get { return GetValue(148); } set { SetValue(148, value, "IprogRescalePT2"); } }
        public double IprogTurnOnPoint { get { return GetValue(149); } set { SetValue(149, value, "IprogTurnOnPoint"); } }

        public bool IsPSONActiveHigh
        {
            get { return m_IsPSONActiveHigh; }
            // Both names are raised because the Low property is derived from this field, so views
            // bound to either property of the pair update.
            set { m_IsPSONActiveHigh = value; OnPropertyChanged("IsPSONActiveHigh"); OnPropertyChanged("IsPSONActiveLow"); }
        }
        public bool IsPSONActiveLow
        {
            get { return !IsPSONActiveHigh; }
            // The setter writes through the High property, so one field backs both properties and
            // they can never disagree.
            set { IsPSONActiveHigh = !value; }
        }
        public bool IsPSKILLActiveHigh
        {
            get { return m_IsPSKILLActiveHigh; }
            set { m_IsPSKILLActiveHigh = value; OnPropertyChanged("IsPSKILLActiveHigh"); OnPropertyChanged("IsPSKILLActiveLow"); }
        }
        public bool IsPSKILLActiveLow
        {
            get { return !IsPSKILLActiveHigh; }
            set { IsPSKILLActiveHigh = !value; }
        }
        public bool IsCurrentSource
        {
            get { return m_IsCurrentSource; }
            set { m_IsCurrentSource = value; OnPropertyChanged("IsCurrentSource"); OnPropertyChanged("IsVoltageSource"); }
        }
        public bool IsVoltageSource
        {
            get { return !IsCurrentSource; }
            set { IsCurrentSource = !value; }
        }
        public bool IsAnalogMode
        {
            get { return m_IsAnalogMode; }
            set { m_IsAnalogMode = value; OnPropertyChanged("IsAnalogMode"); OnPropertyChanged("IsDigitalMode"); }
        }
        public bool IsDigitalMode
        {
            get { return !IsAnalogMode; }
            set { IsAnalogMode = !value; }
        }

        public byte DeviceAddress
        {
            get { return m_DeviceAddress; }
            set { m_DeviceAddress = value; OnPropertyChanged("DeviceAddress"); }
        }
        /// <summary>
        /// The baud rate code of register 171, the index of the rate in the baud rate list.
        /// </summary>
        public int BaudRateConfig
        {
            get { return m_BaudRateConfig; }
            set { m_BaudRateConfig = value; OnPropertyChanged("BaudRateConfig"); }
        }
        public int CompensationType
        {
            get { return m_CompensationType; }
            set { m_CompensationType = value; OnPropertyChanged("CompensationType"); }
        }
        /// <summary>
        /// Advance configuration profile 1 to 3; 0 for none.
        /// </summary>
        public int ConfigProfile
        {
            get { return m_ConfigProfile; }
            set { m_ConfigProfile = value; OnPropertyChanged("ConfigProfile"); }
        }
        #endregion

        #region Change Flag Methods
        private static BasicConfigurationChangeFlag FindFlag(IEnumerable<BasicConfigurationChangeFlag> flags, ushort register)
        {
            // Returns the first flag with that register. The result is null when the list is null
            // or no flag matches.
            return flags?.FirstOrDefault(flag => flag.CommandReference.Register == register);
        }

        /// <summary>
        /// Marks only the flag's own copy. The case commands are untouched until staging, and an
        /// unknown register does nothing.
        /// </summary>
        public void UpdateConfigFlagNumericParameters(ushort register)
        {
            BasicConfigurationChangeFlag flag = FindFlag(BasicConfigurationChangeFlags, register);
            if (flag != null)
                flag.CommandReference.Select = true;
        }

        public void UpdateAdvanceConfigFlagNumericParameters(ushort register)
        {
            BasicConfigurationChangeFlag flag = FindFlag(AdvanceConfigurationChangeFlags, register);
            if (flag != null)
                flag.CommandReference.Select = IsAdvanceConfigUpdateEnable = true;
        }

        /// <summary>
        /// PS_ON, PS_KILL, output operation mode and output control mode are bits of the module
        /// configuration register.
        /// </summary>
        public void UpdateConfigFlagPSON()
        {
            // All four bit edits share the one flag of register 135. Changing any one of them
            // writes the whole register, with all four bits as currently edited.
            UpdateConfigFlagNumericParameters(m_ModuleConfigRegister);
        }
        public void UpdateConfigFlagPSKILL()
        {
            UpdateConfigFlagNumericParameters(m_ModuleConfigRegister);
        }
        public void UpdateConfigFlagOutputOperationMode()
        {
            UpdateConfigFlagNumericParameters(m_ModuleConfigRegister);
        }
        public void UpdateConfigFlagOutputControlMode()
        {
            UpdateConfigFlagNumericParameters(m_ModuleConfigRegister);
        }

        /// <summary>
        /// Flags the address as changed when it differs from the one the PSU is polled at.
        /// </summary>
        public void UpdateAddressFlag()
        {
            if (AddressConfigChangeFlags != null)
                AddressConfigChangeFlags.CommandReference.Select = DeviceAddress != MainCommandServices.CaseCommandService.DeviceAddress;
        }

        /// <summary>
        /// Flags the baud rate as changed when it differs from the one last read.
        /// </summary>
        public void UpdateBaudRateFlag()
        {
            // When register 171 is missing from the case commands, the rate counts as changed. For
            // example, BaudRateConfig 3 against a read-back of 3 is not flagged, and 3 against 2
            // is.
            CommandSequence read = CaseCommand(MainCommandServices.CaseCommandService.ConfigurableCommands, m_BaudRateRegister);
            if (BaudRateConfigChangeFlags != null)
                BaudRateConfigChangeFlags.CommandReference.Select = read == null || BaudRateConfig != (int)ReadValue(read);
        }

        public void ResetConfigurationUpdateFlags()
        {
            // Clears the basic flags first, then the advance flags and
            // IsAdvanceConfigUpdateEnable.
            ResetFlags(BasicConfigurationChangeFlags, MainCommandServices.CaseCommandService.ConfigurableCommands);
            ResetAdvanceConfigurationFlags();
        }

        public void ResetAdvanceConfigurationFlags()
        {
            IsAdvanceConfigUpdateEnable = false;
            ResetFlags(AdvanceConfigurationChangeFlags, MainCommandServices.CaseCommandService.AdvanceConfigurableCommands);
        }

        public void ResetAddressChangeFlags()
        {
            // Wrapping the single flag in an array and filtering out null makes a missing flag a
            // no-op.
            ResetFlags(new[] { AddressConfigChangeFlags }.Where(flag => flag != null), MainCommandServices.CaseCommandService.ConfigurableCommands);
        }

        public void ResetBaudRateChangeFlags()
        {
            ResetFlags(new[] { BaudRateConfigChangeFlags }.Where(flag => flag != null), MainCommandServices.CaseCommandService.ConfigurableCommands);
        }

        private static void ResetFlags(IEnumerable<BasicConfigurationChangeFlag> flags, List<CommandSequence> caseCommands)
        {
            // A null list is treated as empty. Each flag clears both its own copy and the case
            // command with the same register.
            foreach (BasicConfigurationChangeFlag flag in flags ?? new List<BasicConfigurationChangeFlag>())
            {
                flag.CommandReference.Select = false;
                CommandSequence command = CaseCommand(caseCommands, flag.CommandReference.Register);
                if (command != null)
                    command.Select = false;
            }
        }
        #endregion

        #region Staging
        private static CommandSequence CaseCommand(List<CommandSequence> commands, ushort register)
        {
            return commands?.FirstOrDefault(cmd => cmd.Register == register);
        }

        private static double ReadValue(Command command)
        {
            return command.Data == null ? 0 : Convert.ToDouble(command.ActualData);
        }

        /// <summary>
        /// The value edited for the flag's register, put in its command's Data.
        /// </summary>
        private void FillFlagData(CommandSequence command)
        {
            // The module configuration case writes Data directly; every other register sets
            // ActualData on the flag's own command.
            switch (command.Register)
            {
                case m_ModuleConfigRegister:
                    // Starts from the last read bytes of the case command, so the register's other
                    // bits keep their read values, and only the four edited bits are overwritten.
                    StatusRegister bits = (StatusRegister)command.DataFormat;
                    bits.UpdateCommandRegister(CaseCommand(MainCommandServices.CaseCommandService.ConfigurableCommands, command.Register)?.Data);
                    bits.BitmapRegisters[m_PSONBit].State = IsPSONActiveHigh;
                    bits.BitmapRegisters[m_AnalogModeBit].State = IsAnalogMode;
                    bits.BitmapRegisters[m_PSKILLBit].State = IsPSKILLActiveHigh;
                    bits.BitmapRegisters[m_CurrentSourceBit].State = IsCurrentSource;
                    command.Data = bits.GetBitmapValue();
                    break;
                case m_AddressRegister:
                    command.ActualData = DeviceAddress.ToString();
                    break;
                case m_BaudRateRegister:
                    command.ActualData = BaudRateConfig.ToString();
                    break;
                case m_CompensationRegister:
                    command.ActualData = CompensationType.ToString();
                    break;
                default:
                    // All other registers take the edited dictionary value, which is 0 when the
                    // register was never read or set.
                    command.ActualData = GetValue(command.Register).ToString();
                    break;
            }
        }

        /// <summary>
        /// Puts the value of each changed flag in its command and hands it to the matching case
        /// command, selected for the write; the case commands of unchanged flags are not selected.
        /// </summary>
        private void StageFlags(IEnumerable<BasicConfigurationChangeFlag> flags, List<CommandSequence> caseCommands)
        {
            // Null flags are skipped. A flag that is not selected keeps its old Data, but its case
            // command is still deselected, so registers that did not change are left out of the
            // write.
            foreach (BasicConfigurationChangeFlag flag in flags.Where(flag => flag != null))
            {
                CommandSequence command = CaseCommand(caseCommands, flag.CommandReference.Register);
                if (flag.CommandReference.Select)
                    FillFlagData(flag.CommandReference);
                if (command != null)
                {
                    // The case command's Select mirrors the flag, so a flag cleared since the last
                    // staging also withdraws its register.
                    command.Select = flag.CommandReference.Select;
                    if (command.Select)
                        command.Data = (byte[])flag.CommandReference.Data.Clone();
                }
            }
        }

        public void UpdateConfigParameters()
        {
            StageFlags(BasicConfigurationChangeFlags, MainCommandServices.CaseCommandService.ConfigurableCommands);
        }

        public void UpdateAdvanceConfigParameters()
        {
            StageFlags(AdvanceConfigurationChangeFlags, MainCommandServices.CaseCommandService.AdvanceConfigurableCommands);
        }

        /// <summary>
        /// The advance registers of the active profile, of the programming input in use.
        /// </summary>
        private IEnumerable<ushort> ActiveProfileRegisters
        {
            get
            {
                // Uses the voltage programming registers for a voltage source and the current ones
                // for a current source. For example, ConfigProfile 2 on a voltage source takes two
                // groups, registers 140 to 143. Profile 0 or below gives none, and anything above
                // 3 is clamped to all five registers.
                ushort[][] registers = IsVprogUpdateEnable ? m_VprogProfileRegisters : m_IprogProfileRegisters;
                return registers.Take(Math.Max(0, Math.Min(ConfigProfile, registers.Length))).SelectMany(group => group);
            }
        }

        public void SetAdvanceCommandListBaseOnActiveProfile()
        {
            // The list is rebuilt on each call, so it must be called again after ConfigProfile or
            // the source type changes.
            MainCommandServices.CaseCommandService.AdvanceConfigCommandListBaseOnProfile = MainCommandServices.CaseCommandService.AdvanceConfigurableCommands
                .Where(cmd => ActiveProfileRegisters.Contains(cmd.Register)).ToList();
        }

        /// <summary>
        /// Stages the address alone: only register 170 is selected for the write.
        /// </summary>
        public void UpdateCaseAddressParameters()
        {
            StageAlone(AddressConfigChangeFlags);
        }

        /// <summary>
        /// Stages the baud rate alone: only register 171 is selected for the write.
        /// </summary>
        public void UpdateCaseBaudRateParameters()
        {
            StageAlone(BaudRateConfigChangeFlags);
        }

        private void StageAlone(BasicConfigurationChangeFlag flag)
        {
            // Deselecting every configurable case command first means only the single flag's
            // register can be written. Other pending basic edits keep Select on their own copies
            // but are left out of this write.
            MainCommandServices.CaseCommandService.ConfigurableCommands.ForEach(cmd => cmd.Select = false);
            StageFlags(new[] { flag }, MainCommandServices.CaseCommandService.ConfigurableCommands);
        }
        #endregion

        #region Verification
        /// <summary>
        /// Compares each written value with the one read back; false and a FAILED line when they
        /// differ.
        /// </summary>
        private bool Verify(IEnumerable<BasicConfigurationChangeFlag> flags, List<CommandSequence> caseCommands, StringBuilder summary)
        {
            // With no selected flags, the result stays true and the summary stays empty.
            bool isSuccessful = true;
            foreach (BasicConfigurationChangeFlag flag in flags.Where(flag => flag != null && flag.CommandReference.Select))
            {
                CommandSequence written = flag.CommandReference;
                CommandSequence read = CaseCommand(caseCommands, written.Register);
                // Compares the staged bytes with the read-back bytes one by one. A missing case
                // command, or one with no read data, counts as a failure.
                bool isEqual = read != null && read.Data != null && written.Data.SequenceEqual(read.Data);
                isSuccessful &= isEqual;
                // For example, an address written and read back as 5 gives a line such as "name
                // (0x00AA): written 5, read back 5 - OK", because register 170 is 0x00AA.
                summary.AppendLine(string.Format("{0} (0x{1:X4}): written {2}, read back {3} - {4}",
                    written.Name, written.Register, written.ActualData, read?.ActualData, isEqual ? "OK" : "FAILED"));
            }
            return isSuccessful;
        }

        public void ExecuteConfigVerification()
        {
            StringBuilder summary = new StringBuilder();
            bool isSuccessful = Verify(BasicConfigurationChangeFlags, MainCommandServices.CaseCommandService.ConfigurableCommands, summary);
            // Advance flags are checked only when an advance edit was flagged, and only for the
            // registers of the active profile, the same set
            // SetAdvanceCommandListBaseOnActiveProfile selects for the write.
            if (IsAdvanceConfigUpdateEnable)
                isSuccessful &= Verify(AdvanceConfigurationChangeFlags.Where(flag => ActiveProfileRegisters.Contains(flag.CommandReference.Register)),
                    MainCommandServices.CaseCommandService.AdvanceConfigurableCommands, summary);
            // The result is ANDed into the earlier value rather than replacing it, while the
            // summary text is replaced.
            IsUpdateSuccessful &= isSuccessful;
            m_UpdateSummary = summary.ToString();
        }

        public void ExecuteAddressUpdateVerification()
        {
            StringBuilder summary = new StringBuilder();
            // Verify filters out null, so a missing address flag adds no line and leaves
            // IsUpdateSuccessful unchanged.
            IsUpdateSuccessful &= Verify(new[] { AddressConfigChangeFlags }, MainCommandServices.CaseCommandService.ConfigurableCommands, summary);
            m_AddressSummary = summary.ToString();
        }

        public void ExecuteBaudRateUpdateVerification()
        {
            StringBuilder summary = new StringBuilder();
            IsUpdateSuccessful &= Verify(new[] { BaudRateConfigChangeFlags }, MainCommandServices.CaseCommandService.ConfigurableCommands, summary);
            m_BaudRateSummary = summary.ToString();
        }

        public string GetUpdateSummaryStatus()
        {
            // Each summary is the text of the last verification of its kind, not an accumulation
            // across runs.
            return m_UpdateSummary;
        }
        public string GetUpdateAddressSummaryStatus()
        {
            return m_AddressSummary;
        }
        public string GetUpdateBaudRateSummaryStatus()
        {
            return m_BaudRateSummary;
        }
        #endregion

        #region Refresh
        /// <summary>
        /// The configuration values as last read.
        /// </summary>
        public void RefreshParameters()
        {
            // Only commands with read data are taken; registers not yet read keep their previous
            // values.
            foreach (CommandSequence command in MainCommandServices.CaseCommandService.ConfigurableCommands.Where(cmd => cmd.Data != null))
            {
                switch (command.Register)
                {
                    case m_ModuleConfigRegister:
                        StatusRegister bits = (StatusRegister)command.DataFormat;
                        bits.UpdateCommandRegister(command.Data);
                        IsPSONActiveHigh = bits.BitmapRegisters[m_PSONBit].State;
                        IsAnalogMode = bits.BitmapRegisters[m_AnalogModeBit].State;
                        IsPSKILLActiveHigh = bits.BitmapRegisters[m_PSKILLBit].State;
                        IsCurrentSource = bits.BitmapRegisters[m_CurrentSourceBit].State;
                        break;
                    case m_AddressRegister:
                        // The read value is cast straight to byte without range checks.
                        DeviceAddress = (byte)ReadValue(command);
                        break;
                    case m_BaudRateRegister:
                        BaudRateConfig = (int)ReadValue(command);
                        break;
                    case m_CompensationRegister:
                        // Left unchanged here; only RefreshCompensationType copies this register
                        // into CompensationType.
                        break;
                    default:
                        // The value goes straight into the dictionary, raising no per-property
                        // notification; the notification after the loop covers it.
                        m_Values[command.Register] = ReadValue(command);
                        break;
                }
            }
            // A null property name tells WPF bindings that every property of the object may have
            // changed.
            OnPropertyChanged(null);
        }

        public void RefreshAdvanceConfigParameters()
        {
            foreach (CommandSequence command in MainCommandServices.CaseCommandService.AdvanceConfigurableCommands.Where(cmd => cmd.Data != null))
                m_Values[command.Register] = ReadValue(command);
            OnPropertyChanged(null);
        }

        public void RefreshCompensationType()
        {
            CommandSequence command = CaseCommand(MainCommandServices.CaseCommandService.ConfigurableCommands, m_CompensationRegister);
            // When the register is missing or unread, CompensationType keeps its current value.
            if (command != null && command.Data != null)
                CompensationType = (int)ReadValue(command);
        }
        #endregion
    }
}
