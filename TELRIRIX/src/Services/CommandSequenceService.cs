using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using CytaLio;

namespace TELRIRIX.Services
{
    /// <summary>
    /// Runs the data-logging sequence: each pass executes the selected commands of
    /// CommandSequenceList and leaves one row of their values in DataLogString.
    /// </summary>
    public class CommandSequenceService
    {
        #region Members
        private int m_SampleNumber = 0;
        #endregion

        #region Properties
        /// <summary>
        /// Set while the sequence is to run; the main loop drives it only then.
        /// </summary>
        public bool IsPolled { get; set; }
        public bool IsAbort { get; set; }
        /// <summary>
        /// Set when a pass has left its row in DataLogString; the reader clears it, and no pass
        /// runs until then, so no row is lost.
        /// </summary>
        public bool IsSingleExecutionComplete { get; set; }
        /// <summary>
        /// True runs the sequence once, false until aborted.
        /// </summary>
        public bool IsSingleExecutionCommand { get; set; }
        /// <summary>
        /// The last pass's row: sample number, date, time, then each selected command's value.
        /// </summary>
        public List<string> DataLogString { get; private set; } = new List<string>();
        public List<CommandSequence> CommandSequenceList { get; set; } = new List<CommandSequence>();
        #endregion

        #region Methods
        /// <summary>
        /// One pass over the selected commands, each read (or written when IsWrite) after its
        /// Delay, with progress reported per command and once more when the row is ready.
        /// </summary>
        public void ExecuteCommandSequence(BackgroundWorker worker)
        {
            if (!IsPolled || IsAbort || IsSingleExecutionComplete)
            {
                Thread.Sleep(10);
                return;
            }

            List<CommandSequence> selected = CommandSequenceList.Where(cmd => cmd.Select).ToList();
            DateTime time = DateTime.Now;
            List<string> row = new List<string> { (++m_SampleNumber).ToString(), time.ToString("yyyy-MM-dd"), time.ToString("HH:mm:ss.fff") };

            for (int i = 0; i < selected.Count && !IsAbort; i++)
            {
                CommandSequence cmd = selected[i];
                Thread.Sleep(cmd.Delay);
                if (cmd.IsWrite)
                    cmd.ExecuteWrite();
                else
                    cmd.ExecuteRead();
                row.Add(cmd.ActualData);
                worker?.ReportProgress(100 * (i + 1) / selected.Count, cmd);
            }

            DataLogString = row;
            IsSingleExecutionComplete = true;
            worker?.ReportProgress(100);
        }

        /// <summary>
        /// The next row is sample 1 again, as when a new log file is chosen.
        /// </summary>
        public void ResetSampleNumber()
        {
            m_SampleNumber = 0;
        }
        #endregion
    }
}
