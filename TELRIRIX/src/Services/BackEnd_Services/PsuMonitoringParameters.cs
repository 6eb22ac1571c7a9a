/*
 * Turns polled PSU commands into named readings that a bound view can show. RefreshParameters
 * sends the status-word register to StatusWord as text. It converts each mapped monitoring
 * register to a number, stores it under its reading name and raises PropertyChanged with that
 * name, so the property of the same name updates. The input voltage, current and power registers
 * can instead be averaged over a rolling window of recent polls. The temperature labels are set
 * separately and raise their own change events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CytaLio;

namespace TELRIRIX.Services.BackEnd_Services
{
    /// <summary>
    /// The PSU's polled readings, each from its monitoring register, with the labels of the
    /// temperatures the device configuration names.
    /// </summary>
    public class PsuMonitoringParameters : INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// The status word is handled before the register map is checked, so its text is stored as
        /// is and never converted to a number.
        /// </summary>
        private const ushort m_StatusWordRegister = 0x70;
        /// <summary>
        /// The reading each monitoring register holds.
        /// </summary>
        private static readonly Dictionary<ushort, string> m_ReadingOfRegister = new Dictionary<ushort, string>
        {
            { 0xB0, "OutputVoltage" }, { 0xB1, "OutputCurrent" }, { 0xB2, "OutputPower" },
            { 0xB4, "InputVoltage" }, { 0xB5, "InputCurrent" }, { 0xB6, "InputPower" },
            { 0xBB, "Temperature0" }, { 0xB7, "Temperature1" }, { 0xB8, "Temperature2" }, { 0xB9, "Temperature3" },
            { 0xBA, "Temperature4" }, { 0xBC, "Temperature5" }, { 0xBD, "Temperature6" }, { 0xC0, "Temperature7" },
            { 0xC1, "Temperature8" }, { 0xBE, "Fan0Speed" }, { 0xBF, "Fan1Speed" },
        };
        /// <summary>
        /// Only these three registers are ever averaged; every other mapped reading is stored
        /// exactly as polled, even while enhancement is on.
        /// </summary>
        private static readonly ushort[] m_InputRegisters = { 0xB4, 0xB5, 0xB6 };
        /// <summary>
        /// How many polls an enhanced input reading averages.
        /// </summary>
        private const int m_EnhancementSamples = 4;

        /// <summary>
        /// Keys are the reading names from the register map, which match the property names; a key
        /// is absent until its register has been polled once.
        /// </summary>
        private readonly Dictionary<string, double> m_Readings = new Dictionary<string, double>();
        /// <summary>
        /// One queue per input register, created on that register's first averaged poll;
        /// RefreshParameters trims it so it never holds more than m_EnhancementSamples values.
        /// </summary>
        private readonly Dictionary<ushort, Queue<double>> m_InputHistory = new Dictionary<ushort, Queue<double>>();
        /// <summary>
        /// Index n holds the label of TemperatureNLabel, for n from 0 to 8; an entry stays null
        /// until its setter runs.
        /// </summary>
        private readonly string[] m_TemperatureLabels = new string[9];
        /// <summary>
        /// Starts as an empty string, so StatusWord has a value before the first status poll
        /// arrives.
        /// </summary>
        private string m_StatusWord = "";
        private bool m_EnableInputReadingEnhancement;
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Properties
        /// <summary>
        /// A reading that has not been polled yet returns 0, so a caller cannot tell it apart from
        /// a real zero reading.
        /// </summary>
        private double Reading(string name)
        {
            double value;
            return m_Readings.TryGetValue(name, out value) ? value : 0;
        }

        public double OutputVoltage { get { return Reading("OutputVoltage"); } }
        public double OutputCurrent { get { return Reading("OutputCurrent"); } }
        public double OutputPower { get { return Reading("OutputPower"); } }
        public double InputVoltage { get { return Reading("InputVoltage"); } }
        public double InputCurrent { get { return Reading("InputCurrent"); } }
        public double InputPower { get { return Reading("InputPower"); } }
        public double Temperature0 { get { return Reading("Temperature0"); } }
        public double Temperature1 { get { return Reading("Temperature1"); } }
        public double Temperature2 { get { return Reading("Temperature2"); } }
        public double Temperature3 { get { return Reading("Temperature3"); } }
        public double Temperature4 { get { return Reading("Temperature4"); } }
        public double Temperature5 { get { return Reading("Temperature5"); } }
        public double Temperature6 { get { return Reading("Temperature6"); } }
        public double Temperature7 { get { return Reading("Temperature7"); } }
        public double Temperature8 { get { return Reading("Temperature8"); } }
        public double Fan0Speed { get { return Reading("Fan0Speed"); } }
        public double Fan1Speed { get { return Reading("Fan1Speed"); } }

        /// <summary>
        /// The status word's bits, most significant first.
        /// </summary>
        public string StatusWord
        {
            get { return m_StatusWord; }
            // Raises the change event on every assignment, even when the text is the same as
            // before.
            private set { m_StatusWord = value; OnPropertyChanged("StatusWord"); }
        }

        private void SetLabel(int index, string label)
        {
            m_TemperatureLabels[index] = label;
            // The event name is built from the index, so index 3 raises "Temperature3Label", which
            // matches the property name.
            OnPropertyChanged("Temperature" + index + "Label");
        }

        public string Temperature0Label { get { return m_TemperatureLabels[0]; } set { SetLabel(0, value); } }
        public string Temperature1Label { get { return m_TemperatureLabels[1]; } set { SetLabel(1, value); } }
        public string Temperature2Label { get { return m_TemperatureLabels[2]; } set { SetLabel(2, value); } }
        public string Temperature3Label { get { return m_TemperatureLabels[3]; } set { SetLabel(3, value); } }
        public string Temperature4Label { get { return m_TemperatureLabels[4]; } set { SetLabel(4, value); } }
        public string Temperature5Label { get { return m_TemperatureLabels[5]; } set { SetLabel(5, value); } }
        public string Temperature6Label { get { return m_TemperatureLabels[6]; } set { SetLabel(6, value); } }
        public string Temperature7Label { get { return m_TemperatureLabels[7]; } set { SetLabel(7, value); } }
        public string Temperature8Label { get { return m_TemperatureLabels[8]; } set { SetLabel(8, value); } }

        /// <summary>
        /// When set, the input voltage, current and power are shown as the average of their last
        /// four polls, which steadies them; each poll is shown as it is otherwise.
        /// </summary>
        public bool EnableInputReadingEnhancement
        {
            get { return m_EnableInputReadingEnhancement; }
            set
            {
                m_EnableInputReadingEnhancement = value;
                // Any set clears the history, even one that keeps the value, so averaging restarts
                // from the next poll and never mixes in polls taken before the switch.
                m_InputHistory.Clear();
                OnPropertyChanged("EnableInputReadingEnhancement");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Puts a polled monitoring command's value in its reading; other commands are ignored.
        /// </summary>
        public void RefreshParameters(Command command)
        {
            string reading;
            // A command that carries no data is ignored, so the previous reading stays in place.
            if (command == null || command.Data == null)
                return;
            if (command.Register == m_StatusWordRegister)
            {
                StatusWord = command.ActualData;
                return;
            }
            if (!m_ReadingOfRegister.TryGetValue(command.Register, out reading))
                return;

            double value = Convert.ToDouble(command.ActualData);
            if (EnableInputReadingEnhancement && m_InputRegisters.Contains(command.Register))
            {
                Queue<double> history;
                if (!m_InputHistory.TryGetValue(command.Register, out history))
                    m_InputHistory[command.Register] = history = new Queue<double>();
                history.Enqueue(value);
                // With polls of 10, 12, 14, 16 and 18, the first poll shows 10 and the second
                // shows 11. After the fifth poll the queue holds 12, 14, 16 and 18, so it shows
                // 15.
                if (history.Count > m_EnhancementSamples)
                    history.Dequeue();
                // The average is rounded to three decimals; until four polls have arrived it
                // covers only the polls received so far.
                value = Math.Round(history.Average(), 3);
            }
            m_Readings[reading] = value;
            // The event carries the reading name, which names the matching property.
            OnPropertyChanged(reading);
        }
        #endregion
    }
}
