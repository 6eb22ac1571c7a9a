using System;
using System.ComponentModel;
using System.Linq;
using CytaLio;

namespace TELRIRIX.Services.BackEnd_Services
{
    /// <summary>
    /// The output trim set beside the readings: the voltage and current reference trims
    /// (registers 133 and 134), staged in CaseCommandService's configurable commands for the main
    /// loop to write.
    /// </summary>
    public class PsuOutputTrimConfigParameters : INotifyPropertyChanged
    {
        #region Members
        private const ushort m_VRefTrimRegister = 133;
        private const ushort m_IRefTrimRegister = 134;
        private double m_VRefTrim;
        private double m_IRefTrim;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Properties
        public bool IsWritePolled { get; set; }
        public bool IsReadPolled { get; set; }
        public bool IsVRefTrimChanged { get; set; }
        public bool IsIRefTrimChanged { get; set; }

        public double VRefTrim
        {
            get { return m_VRefTrim; }
            set { m_VRefTrim = value; OnPropertyChanged("VRefTrim"); }
        }
        public double IRefTrim
        {
            get { return m_IRefTrim; }
            set { m_IRefTrim = value; OnPropertyChanged("IRefTrim"); }
        }
        #endregion

        #region Methods
        private static CommandSequence CaseCommand(ushort register)
        {
            return MainCommandServices.CaseCommandService.ConfigurableCommands?.FirstOrDefault(cmd => cmd.Register == register);
        }

        /// <summary>
        /// Both trims as last read.
        /// </summary>
        public void RefreshOutputTrimConfigParameters()
        {
            RefreshOutputTrimConfigParameters(CaseCommand(m_VRefTrimRegister));
            RefreshOutputTrimConfigParameters(CaseCommand(m_IRefTrimRegister));
        }

        /// <summary>
        /// The trim a command read, when it is one of the two.
        /// </summary>
        public void RefreshOutputTrimConfigParameters(Command command)
        {
            if (command == null || command.Data == null)
                return;
            if (command.Register == m_VRefTrimRegister)
                VRefTrim = Convert.ToDouble(command.ActualData);
            else if (command.Register == m_IRefTrimRegister)
                IRefTrim = Convert.ToDouble(command.ActualData);
        }

        /// <summary>
        /// Selects the changed trims, with their values, as the only configurable commands to
        /// write.
        /// </summary>
        public void UpdateOutputTrimParameters()
        {
            MainCommandServices.CaseCommandService.ConfigurableCommands.ForEach(cmd => cmd.Select = false);
            Stage(CaseCommand(m_VRefTrimRegister), IsVRefTrimChanged, VRefTrim);
            Stage(CaseCommand(m_IRefTrimRegister), IsIRefTrimChanged, IRefTrim);
        }

        private static void Stage(CommandSequence command, bool isChanged, double value)
        {
            if (command != null && isChanged)
            {
                command.ActualData = value.ToString();
                command.Select = true;
            }
        }

        /// <summary>
        /// No trim is changed any more, and neither is selected for a write.
        /// </summary>
        public void ResetOutputTrimChangesFlags()
        {
            IsVRefTrimChanged = IsIRefTrimChanged = false;
            foreach (CommandSequence command in new[] { CaseCommand(m_VRefTrimRegister), CaseCommand(m_IRefTrimRegister) }.Where(cmd => cmd != null))
                command.Select = false;
        }
        #endregion
    }
}
