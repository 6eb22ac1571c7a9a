using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using CytaLio;
using CytaLio.XDb;
using TELRIRIX.Services;

namespace TELRIRIX.ViewModels
{
    /// <summary>
    /// The Data Logging tab's model, all but its one WPF-typed property (DataLoggingViewModel adds
    /// it), so this logic also runs where WPF does not: the registers to pick from, the sequence
    /// the main loop runs, its .mseq file and the CSV log.
    /// </summary>
    public class DataLoggingViewModelBase : INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Columns every log row starts with, before one column per selected command.
        /// </summary>
        private static readonly string[] m_FixedHeader = { "Sample", "Date", "Time" };
        private int m_PollingDelay = 100;
        private bool m_EnableDataLogToFile = false;
        private string m_SeachCommandString = string.Empty;
        private string m_DeviceAddress = "C0";
        private List<string> m_CommandListSelection = new List<string>();
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Properties
        public bool IsAppOnline { get; set; }

        /// <summary>
        /// Delay before each command of the sequence, in milliseconds; SetPollingToAllSequenceCommand
        /// gives it to every command.
        /// </summary>
        public int PollingDelay
        {
            get { return m_PollingDelay; }
            set { m_PollingDelay = value; OnPropertyChanged("PollingDelay"); }
        }

        /// <summary>
        /// Address, in hex, that SetAddressToAllSequenceCommand gives to every command.
        /// </summary>
        public string DeviceAddress
        {
            get { return m_DeviceAddress; }
            set { m_DeviceAddress = value; OnPropertyChanged("DeviceAddress"); }
        }

        /// <summary>
        /// The registers to pick from, "HEX:Name", filtered by SeachCommandString.
        /// </summary>
        public List<string> CommandListSelection
        {
            get { return m_CommandListSelection; }
            private set { m_CommandListSelection = value; OnPropertyChanged("CommandListSelection"); }
        }

        public string SeachCommandString
        {
            get { return m_SeachCommandString; }
            set
            {
                m_SeachCommandString = value ?? string.Empty;
                OnPropertyChanged("SeachCommandString");
                IntializedCommandList();
            }
        }

        /// <summary>
        /// The sequence the data-logging service runs: its own list, edited here in place.
        /// </summary>
        public List<CommandSequence> CommandSequenceList
        {
            get { return MainCommandServices.MainCommandSequenceService.CommandSequenceList; }
        }

        /// <summary>
        /// Row of the sequence grid the edits apply to, -1 for none.
        /// </summary>
        public int ActiveIndex { get; set; } = -1;
        public string SequenceFileName { get; set; } = "";

        public DataTable DataLogTable { get; set; } = new DataTable();
        public List<string> DataLogHeader { get; private set; }
        /// <summary>
        /// The grid is cleared when it holds this many rows; the CSV file keeps them all.
        /// </summary>
        public int DataLogGridRowDisplayLimit { get; } = 1000;

        public bool EnableDataLogToFile
        {
            get { return m_EnableDataLogToFile; }
            set { m_EnableDataLogToFile = value; OnPropertyChanged("EnableDataLogToFile"); }
        }
        public string LogFileName { get; set; } = "";
        public bool EnableAutoScoll { get; set; } = true;
        #endregion

        #region Command selection
        /// <summary>
        /// Builds the "HEX:Name" list of the active device's commands whose text holds
        /// SeachCommandString, in any case.
        /// </summary>
        public void IntializedCommandList()
        {
            CommandListSelection = (CommandGenerator.ActiveDevice?.Commands ?? new List<Command>())
                .Select(cmd => cmd.Register.ToString("X4") + ":" + cmd.Name)
                .Where(item => item.IndexOf(SeachCommandString, StringComparison.OrdinalIgnoreCase) >= 0)
                .ToList();
        }

        /// <summary>
        /// Appends a selected sequence command for each register, at the active PSU's address and
        /// with PollingDelay as its delay. Registers the device does not have are skipped.
        /// </summary>
        public void AddSelectedRegisterToSequenceList(int[] registers)
        {
            foreach (int register in registers)
            {
                Command source = CommandGenerator.ActiveDevice?.Commands?.FirstOrDefault(cmd => cmd.Register == register);
                if (source == null)
                    continue;
                CommandSequence command = CommandGenerator.GetPSUCommandSequence(source.ServicesCategory).First(cmd => cmd.Register == register);
                command.Address = MainCommandServices.CaseCommandService?.DeviceAddress ?? command.Address;
                command.Delay = PollingDelay;
                command.Select = true;
                CommandSequenceList.Add(command);
            }
            RenumberSequence();
        }
        #endregion

        #region Sequence editing
        private bool IsActiveIndexValid
        {
            get { return ActiveIndex >= 0 && ActiveIndex < CommandSequenceList.Count; }
        }

        private void RenumberSequence()
        {
            for (int i = 0; i < CommandSequenceList.Count; i++)
                CommandSequenceList[i].SequenceNumber = i + 1;
        }

        private void MoveSequence(int step)
        {
            int target = ActiveIndex + step;
            if (IsActiveIndexValid && target >= 0 && target < CommandSequenceList.Count)
            {
                CommandSequence command = CommandSequenceList[ActiveIndex];
                CommandSequenceList[ActiveIndex] = CommandSequenceList[target];
                CommandSequenceList[target] = command;
                ActiveIndex = target;
                RenumberSequence();
            }
        }

        public void MoveSequenceUp()
        {
            MoveSequence(-1);
        }

        public void MoveSequenceDown()
        {
            MoveSequence(1);
        }

        /// <summary>
        /// Inserts a copy of the active command after it.
        /// </summary>
        public void DuplicateSequenceCommand()
        {
            if (IsActiveIndexValid)
            {
                CommandSequenceList.Insert(ActiveIndex + 1, XMLSerializer.CreateObjectDeepCopy(CommandSequenceList[ActiveIndex]));
                RenumberSequence();
            }
        }

        public void RemoveSelectedSequenceCommand()
        {
            if (IsActiveIndexValid)
            {
                CommandSequenceList.RemoveAt(ActiveIndex);
                ActiveIndex = -1;
                RenumberSequence();
            }
        }

        public void ClearCommandSequenceList()
        {
            CommandSequenceList.Clear();
            ActiveIndex = -1;
        }

        public void SetAddressToAllSequenceCommand()
        {
            CommandSequenceList.ForEach(cmd => cmd.DeviceAddress = DeviceAddress);
        }

        public void SetPollingToAllSequenceCommand()
        {
            CommandSequenceList.ForEach(cmd => cmd.Delay = PollingDelay);
        }
        #endregion

        #region Sequence file
        /// <summary>
        /// Writes the sequence to SequenceFileName as XML.
        /// </summary>
        public void SaveSequenceListToFile()
        {
            XMLSerializer.SaveXMLDocumentToFile(XMLSerializer.SerializeObject(CommandSequenceList), SequenceFileName);
        }

        /// <summary>
        /// Replaces the sequence with the one in SequenceFileName. False, with the sequence kept,
        /// when the file is missing or holds no sequence.
        /// </summary>
        public bool LoadSequenceListFromFile()
        {
            if (!File.Exists(SequenceFileName))
                return false;

            List<CommandSequence> loaded = XMLSerializer.LoadXMLDocumentfromFile(typeof(List<CommandSequence>), SequenceFileName) as List<CommandSequence>;
            if (loaded == null)
                return false;

            CommandSequenceList.Clear();
            CommandSequenceList.AddRange(loaded);
            ActiveIndex = -1;
            RenumberSequence();
            return true;
        }
        #endregion

        #region Data log
        /// <summary>
        /// The log's column titles: the fixed ones, then each selected command's name, in the order
        /// the sequence service puts their values.
        /// </summary>
        public void CreateHeaderForMultipleRegister()
        {
            DataLogHeader = m_FixedHeader.Concat(CommandSequenceList.Where(cmd => cmd.Select).Select(cmd => cmd.Name)).ToList();
        }

        /// <summary>
        /// Appends the header line to LogFileName, once for each run.
        /// </summary>
        public void SaveHeaderToLogCSVFile()
        {
            AppendDataDataToFile(string.Join(",", DataLogHeader ?? new List<string>()));
        }

        /// <summary>
        /// Appends one line to LogFileName; nothing without a file name.
        /// </summary>
        public void AppendDataDataToFile(string csvLine)
        {
            if (!string.IsNullOrEmpty(LogFileName))
                File.AppendAllText(LogFileName, csvLine + Environment.NewLine);
        }
        #endregion
    }
}
