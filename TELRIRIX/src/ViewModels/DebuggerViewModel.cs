using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CytaLio;

namespace TELRIRIX.ViewModels
{
    /// <summary>
    /// The Debug Utilities tab's model: the serial traffic log, its CSV file and the commands that
    /// can be read or written by hand.
    /// </summary>
    public class DebuggerViewModel : INotifyPropertyChanged
    {
        #region Members
        private bool m_EnableSerialOutputLog = true;
        private bool m_EnableSaveSerialOutputToCSVFile = false;
        private string m_LogFileName = "";
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Properties
        /// <summary>
        /// The lines shown in the serial output list.
        /// </summary>
        public ObservableCollection<string> SerialOutputBinding { get; } = new ObservableCollection<string>();

        public bool EnableSerialOutputLog
        {
            get { return m_EnableSerialOutputLog; }
            set { m_EnableSerialOutputLog = value; OnPropertyChanged("EnableSerialOutputLog"); }
        }

        public bool EnableSaveSerialOutputToCSVFile
        {
            get { return m_EnableSaveSerialOutputToCSVFile; }
            set { m_EnableSaveSerialOutputToCSVFile = value; OnPropertyChanged("EnableSaveSerialOutputToCSVFile"); }
        }

        /// <summary>
        /// The CSV file the serial output is saved to.
        /// </summary>
        public string LogFileName
        {
            get { return m_LogFileName; }
            set { m_LogFileName = value; OnPropertyChanged("LogFileName"); }
        }

        /// <summary>
        /// CSV lines gathered for the next write to LogFileName.
        /// </summary>
        public string SerialOutputTemporaryString { get; set; } = "";

        public ObservableCollection<Command> CaseCommands { get; private set; } = new ObservableCollection<Command>();
        #endregion

        #region Methods
        /// <summary>
        /// Takes the commands offered for reading and writing by hand. A null or empty list is
        /// refused and the commands already loaded stay.
        /// </summary>
        public bool LoadCommands(List<Command> commandList)
        {
            if (commandList == null || commandList.Count == 0)
                return false;

            CaseCommands = new ObservableCollection<Command>(commandList);
            return true;
        }
        #endregion
    }
}
