using System.Collections.Generic;
using System.ComponentModel;

namespace TELRIRIX.Services
{
    /// <summary>
    /// The services the main window drives: the PSU's own commands (CaseCommandService, made anew
    /// for each address), the data-logging sequence and the module slots. Its members hand on to
    /// CaseCommandService.
    /// </summary>
    public class MainCommandServices
    {
        #region Static Services
        public static PSUCommandService CaseCommandService { get; private set; }
        public static CommandSequenceService MainCommandSequenceService { get; private set; } = new CommandSequenceService();
        public static List<ModuleCommandService> ModuleCommandService { get; private set; } = new List<ModuleCommandService>();
        #endregion

        /// <summary>
        /// CommandGenerator must hold the active device first: the PSU service takes its commands
        /// from it.
        /// </summary>
        public MainCommandServices(byte deviceAddress)
        {
            CaseCommandService = new PSUCommandService(deviceAddress);
        }

        #region Properties
        public bool IsAbort
        {
            get { return CaseCommandService.IsAbort; }
            set { CaseCommandService.IsAbort = value; }
        }
        public bool IsPolled
        {
            get { return CaseCommandService.IsPolled; }
            set { CaseCommandService.IsPolled = value; }
        }
        public bool IsError
        {
            get { return CaseCommandService.IsError; }
        }
        public string ErrorMessage
        {
            get { return CaseCommandService.ErrorMessage; }
        }
        public int PollingDelay
        {
            set { CaseCommandService.PollingDelay = value; }
        }
        #endregion

        #region Methods
        public void SetAddress(byte address)
        {
            CaseCommandService.DeviceAddress = address;
        }
        public void ExecuteStandardBlockData()
        {
            CaseCommandService.ExecuteStandardBlockData();
        }
        public void UpdateCaseMonitoringCommand()
        {
            CaseCommandService.UpdateMonitoringCommand();
        }
        public void UpdateCaseStaticCommand()
        {
            CaseCommandService.UpdateStaticCommand();
        }
        public void UpdateCaseBasicConfigurationCommand()
        {
            CaseCommandService.UpdateConfigurationCommand();
        }
        public void UpdateCaseAdvanceConfigurationCommand()
        {
            CaseCommandService.UpdateAdvanceConfiguration();
        }
        public void UpdateControlCommand()
        {
            CaseCommandService.UpdateControlCommand();
        }
        /// <summary>
        /// Switches the PSU's output on or off (bit 7 of its control register 0x84).
        /// </summary>
        public void EnableMainOperation(bool enable)
        {
            CaseCommandService.SetMainPowerEnable(enable);
        }
        /// <summary>
        /// Writes the selected configurable commands, and the selected advance ones of the active
        /// profile when EnableAdvanceConfigurationUpdate is set.
        /// </summary>
        public void ExecuteConfigurableWriteCommand(BackgroundWorker worker = null)
        {
            CaseCommandService.ExecuteConfigurableWriteCommand(worker, false);
            if (CaseCommandService.EnableAdvanceConfigurationUpdate && !CaseCommandService.IsError)
                CaseCommandService.ExecuteAdvanceConfigurableWriteCommand(worker, false);
        }
        public void ExecuteCommandSequenceService(BackgroundWorker worker)
        {
            MainCommandSequenceService.ExecuteCommandSequence(worker);
        }
        #endregion
    }
}
