/*
 * Shows a running log of serial command traffic and lets the user send one chosen command, as a
 * read or a write, to the device at DeviceAddress. UploadCommands fills the view model and the
 * command combo box, and the send button executes the selected command and reports the result
 * through UpdateSerialOutput. Both UpdateSerialOutput overloads share the view model's
 * SerialOutputBinding list and its SerialOutputTemporaryString buffer. They turn each entry into a
 * comma-separated line, which AppendDataDataToFile later appends to LogFileName. The checkbox
 * handlers choose that file and enable or disable the log-to-file box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using CytaLio;
using TELRIRIX.ViewModels;
using Microsoft.Win32;
using System.IO;
using TELRIRIX.Models.DeviceConfiguration;
using TELRIRIX.Services;

namespace TELRIRIX.Views
{
	/// <summary>
	/// Interaction logic for DebuggerView.xaml
	/// </summary>
	public partial class DebuggerView : UserControl
	{
		/// <summary>
		/// Created in the constructor and used as DataContext; the list box, the combo box and both
		/// logging paths read its state.
		/// </summary>
		private DebuggerViewModel debuggerViewModel;
		/// <summary>
		/// Once the visible log holds more than this many entries, it is cleared back to a single
		/// welcome line.
		/// </summary>
		int resetLogLimit = 500;
		/// <summary>
		/// Counts calls of the string overload of UpdateSerialOutput made while saving to CSV is
		/// enabled; it decides when the buffered CSV text is written to the file.
		/// </summary>
		int logCounter = 0;

		public DebuggerView()
		{
			InitializeComponent();
			debuggerViewModel = new DebuggerViewModel();
			this.DataContext = debuggerViewModel;
			// Default device address; the send button copies it onto the selected command before
			// executing it.
			DeviceAddress = 192;
			// Bound in code, so the list shows the same collection that both logging overloads add
			// to.
			lsvSerialOutput.ItemsSource = debuggerViewModel.SerialOutputBinding;
		}

		public byte DeviceAddress { get; set; }

		/// <summary>
		/// Requires a non-empty collection, because caseCommands[0] throws otherwise. Selects the
		/// first command, shows its register, and preselects the first transaction type.
		/// </summary>
		private void InitializedCaseCommand(ObservableCollection<Command> caseCommands)
		{
			cmbCaseCommand.ItemsSource = caseCommands;
			cmbCaseCommand.DisplayMemberPath = "Name";
			cmbCaseCommand.SelectedIndex = 0;
			txtCaseHexAddress.Text = caseCommands[0].RegisterHex;
			cmbCaseTransaction.SelectedIndex = 0;
		}

		public void UploadCommands(List<Command> CommandList)
		{
			if (debuggerViewModel != null)
			{
				// The combo box is rebound only when the view model accepts the list; otherwise
				// the combo box is left as it was.
				if (debuggerViewModel.LoadCommands(CommandList))
				{
					InitializedCaseCommand(debuggerViewModel.CaseCommands);
				}
			}
		}

		#region USER INTERFACE UPDATES

		/// <summary>
		/// Formats the time, register, name, sent and received strings, data and status as one
		/// pipe-separated line, adds it to the log and buffers a comma version of it. Nothing
		/// happens for a null command or while logging is disabled, and any exception becomes a log
		/// line instead of propagating.
		/// </summary>
		public void UpdateSerialOutput(Command command)
		{
			try
			{
				if (command != null)
				{
					if (debuggerViewModel.EnableSerialOutputLog)
					{
						//Hex,command name,sendString,responseString,time 
						string strCSV = String.Empty;
						string strTime = DateTime.Now.TimeOfDay.ToString();

						string strReport = String.Format("{0} | {1} | {2} | {3} | {4} | {5} | {6} ",
							strTime, command.RegisterHex, command.Name, command._SendString, command._ResponseString, command.ActualData, command._MessageCommStatus);
						debuggerViewModel.SerialOutputBinding.Add(strReport);

						// The line is added before this check, so the 501st entry triggers the
						// reset. The list is cleared, and when saving is enabled and a file name
						// is set, this line is buffered and the whole buffer is appended to the
						// file in one write.
						if (debuggerViewModel.SerialOutputBinding.Count > resetLogLimit)
						{
							debuggerViewModel.SerialOutputBinding.Clear();
							debuggerViewModel.SerialOutputBinding.Add("Welcome to Contoso STANDANRD GUI");

							if (debuggerViewModel.EnableSaveSerialOutputToCSVFile)
							{
								if (debuggerViewModel.LogFileName != "")
								{
									strCSV = strReport.Replace("|", ",");
									debuggerViewModel.SerialOutputTemporaryString += strCSV + "\n";

									AppendDataDataToFile(debuggerViewModel.LogFileName, debuggerViewModel.SerialOutputTemporaryString);
									debuggerViewModel.SerialOutputTemporaryString = "";
								}
							}
						}
						else
						{
							// Below the limit the line is only buffered. It reaches the file
							// later, either on an overflow here or on a counter flush in the
							// string overload.
							strCSV = strReport.Replace("|", ",");
							Console.WriteLine("Converted datalog for csv: " + strCSV);
							debuggerViewModel.SerialOutputTemporaryString += strCSV + "\n";
						}
					}
				}
				command = null;
			}
			catch (Exception ex)
			{
				debuggerViewModel.SerialOutputBinding.Add(String.Format("Update Serial Output Error: [{0}]", ex.Message));
			}
		}

		/// <summary>
		/// Logs a preformatted message unchanged. An empty message, a missing view model or
		/// disabled logging makes it do nothing.
		/// </summary>
		public void UpdateSerialOutput(string Message)
		{
			try
			{
				if (Message != string.Empty)
				{
					if (debuggerViewModel != null)
					{
						if (debuggerViewModel.EnableSerialOutputLog)
						{
							//Hex,command name,sendString,responseString,time 
							string strCSV = String.Empty;
							String strTime = DateTime.Now.TimeOfDay.ToString();

							String strReport = Message;

							if (debuggerViewModel.SerialOutputBinding != null)
							{
								// The check comes before the add. So a message that arrives when
								// the list already holds 501 entries clears the list and goes only
								// into the CSV buffer, not into the visible log.
								if (debuggerViewModel.SerialOutputBinding.Count > resetLogLimit)
								{
									debuggerViewModel.SerialOutputBinding.Clear();
									debuggerViewModel.SerialOutputBinding.Add("Welcome to Contoso STANDANRD GUI");
									debuggerViewModel.SerialOutputTemporaryString += strReport.Replace("|", ",") + "\n";
								}
								else
								{
									strCSV = strReport.Replace("|", ",");
									Console.WriteLine("Converted datalog for csv: " + strCSV);
									debuggerViewModel.SerialOutputTemporaryString += strCSV + "\n";
									debuggerViewModel.SerialOutputBinding.Add(strReport);

								}

								if (debuggerViewModel.EnableSaveSerialOutputToCSVFile)
								{
									// The file is written only after more than 100 messages, so
									// about every 101st call flushes the buffered messages.
									if (logCounter > 100)
									{
										// With no file name chosen, the buffer keeps growing and
										// the counter is still reset, so the text is written at a
										// later flush once a name is set.
										if (debuggerViewModel.LogFileName != "")
										{
											AppendDataDataToFile(debuggerViewModel.LogFileName, debuggerViewModel.SerialOutputTemporaryString);
											debuggerViewModel.SerialOutputTemporaryString = "";
										}
										logCounter = 0;
									}
									// The counter starts at 0 and is incremented after the check,
									// so the first flush happens on the 102nd call with saving
									// enabled; after a flush the counter is left at 1.
									logCounter++;
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				debuggerViewModel.SerialOutputBinding.Add(String.Format("Error: [{0}]", ex.Message));
			}
		}

		#endregion

		#region DATALOG METHODS

		/// <summary>
		/// Appends the text plus a line break to the file, creating the file if it is missing, and
		/// ignores names shorter than two characters. An exception from opening the file happens
		/// outside the try and reaches the caller's catch. A write error is logged, and finally
		/// closes the writer in either case.
		/// </summary>
		private void AppendDataDataToFile(string filename, String dataToAppend)
		{
			if (filename == null || filename.Length <= 1)
				return;

			StreamWriter streamWriter = System.IO.File.AppendText(filename);

			try
			{
				streamWriter.WriteLine(dataToAppend);
			}
			catch (Exception ex)
			{
				debuggerViewModel.SerialOutputBinding.Add(String.Format("Error: [{0}]", ex.Message));
			}
			finally
			{
				streamWriter.Close();
			}
		}
		#endregion


		#region MODULE COMMAND FUNCTIONS

		/// <summary>
		/// Combines the module's enum value, as the high byte, with the register's low byte. For
		/// example, with an enum value of 2 at the given index and register 0x1234, lowerByte is
		/// 0x34 and the result is 2 * 256 + 0x34 = 0x0234. The byte cast keeps only the enum
		/// value's low byte, so the sum never exceeds 0xFFFF, and an index outside the enum's
		/// values throws.
		/// </summary>
		private ushort GetModuleAddress(int ModuleSelectedIndex, int modRegister)
        {
            ushort retAddress = 0;

            //Use 2 bytes bit wise operator to cut off unecessary address bits.. in short extract the lower byte and upper byte...
            ModuleAddress[] moduleAddresses = Enum.GetValues(typeof(ModuleAddress)).Cast<ModuleAddress>().ToArray();
            //Shifting

            //Get the upper and lower bytes from the FCM10K Registers
            byte lowerByte = Convert.ToByte(modRegister & 0xFF); //CUT OFF
            byte upperByte = Convert.ToByte((modRegister >> 8) & 0xFF); //CUT OFF

            //Get required Address Fix
            int offset = (byte)moduleAddresses[ModuleSelectedIndex];

            //Shift Multiply
            int Shift = offset * 256; //(A)x(2^8)(2Bytes)

            retAddress = (ushort)(Shift + lowerByte);

            return retAddress;
        }

		#endregion

		#region COTROL EVENT

		/// <summary>
		/// Shows an open dialog for .mbsx configuration files; dialog errors are written to the
		/// log.
		/// </summary>
		private void BtnLoadConfig_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				//Loading Module Config
				var openFileDialog = new OpenFileDialog();
				openFileDialog.Filter = "*.mbsx|*.*";
				openFileDialog.FileName = "*.mbsx";
				openFileDialog.Title = "Load Configuration File";
				if (openFileDialog.ShowDialog() == true)
				{
					string path = openFileDialog.FileName;
				}
			}
			catch (Exception ex)
			{
				UpdateSerialOutput(String.Format("Load Config Error: [{0}]", ex.Message));
			}
		}

		/// <summary>
		/// Runs the selected command as a read or a write, depending on the transaction combo box
		/// text compared case-insensitively; any other text does nothing.
		/// </summary>
		private void BtnSendCaseCommand_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (cmbCaseCommand.SelectedItem != null)
				{
					Command caseCommand = cmbCaseCommand.SelectedItem as Command;
					// The selected item is cast with as, so a non-Command item gives null and this
					// line throws into the catch below.
					caseCommand.Address = DeviceAddress;

					if (cmbCaseTransaction.SelectedItem.ToString().ToUpper() == "READ")
					{
						caseCommand.ExecuteRead();
						txtCaseActualValue.Text = caseCommand.ActualData;

						UpdateSerialOutput(String.Format("[{0}] {1} --> {2} || {3}", caseCommand.RegisterHex, caseCommand.Name, caseCommand._SendString, caseCommand._ResponseString));
					}
					else if (cmbCaseTransaction.SelectedItem.ToString().ToUpper() == "WRITE")
					{
						// A write sends whatever the user typed in the value box; the read branch
						// fills that same box from the response.
						caseCommand.ActualData = txtCaseActualValue.Text;
						caseCommand.ExecuteWrite();
						UpdateSerialOutput(String.Format("[{0}] {1} --> {2} || {3}", caseCommand.RegisterHex, caseCommand.Name, caseCommand._SendString, caseCommand._ResponseString));
					}
				}
			}
			catch (Exception ex)
			{
				// Logging is forced on just for the error message, because the string overload
				// ignores messages while logging is disabled; the user's setting is then restored.
				bool isConsoleLogEnable = debuggerViewModel.EnableSerialOutputLog;
				if(!debuggerViewModel.EnableSerialOutputLog)
					debuggerViewModel.EnableSerialOutputLog = true;

				UpdateSerialOutput("Module Command Error: " + ex.Message);

				debuggerViewModel.EnableSerialOutputLog = isConsoleLogEnable;
			}
		}

		/// <summary>
		/// Asks for a CSV file name only when the box becomes checked; cancelling the dialog or
		/// unchecking the box leaves LogFileName unchanged.
		/// </summary>
		private void CbxLogToFile_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (cbxLogToFile.IsChecked.Value)
				{
					Console.WriteLine("Log to File enable");
					var saveFileDialog = new SaveFileDialog();
					saveFileDialog.DefaultExt = "*.csv";
					saveFileDialog.Filter = "CSV file (*.csv)|*.csv| All Files (*.*)|*.*";
					saveFileDialog.FileName = "DebugLogFile.csv";
					if (saveFileDialog.ShowDialog() == true)
					{
						if (debuggerViewModel != null)
						{
							debuggerViewModel.LogFileName = saveFileDialog.FileName;
							Console.WriteLine("Save Filename: " + debuggerViewModel.LogFileName);
						}
					}
				}
				else
				{
					//Nothing
				}
			}
			catch (Exception ex)
			{
				UpdateSerialOutput(String.Format("Enable Log To File Error: [{0}]", ex.Message));
			}
		}
		#endregion

		#region DEBUGGER COSMETICS METHODS

		/// <summary>
		/// Turning data logging off also unchecks and disables the log-to-file box, so file logging
		/// can be chosen only while data logging is on.
		/// </summary>
		private void CbxEnableDataLog_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (cbxEnableDataLog.IsChecked.Value == false)
				{
					cbxLogToFile.IsChecked = false;
					cbxLogToFile.IsEnabled = false;
				}
				else
				{
					cbxLogToFile.IsEnabled = true;
				}
			}
			catch (Exception ex)
			{
				UpdateSerialOutput(String.Format("Enable Data Log Error: [{0}]", ex.Message));
			}
		}

		/// <summary>
		/// ScrollChanged also fires when the user scrolls. Only a change in content height, such as
		/// a new log line or a clear, snaps the view to the bottom.
		/// </summary>
		private void LsvSerialOutput_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			ScrollViewer scrollViewer;
			if ((scrollViewer = e.OriginalSource as ScrollViewer) != null && Math.Abs(e.ExtentHeightChange) > 0.0)
			{
				scrollViewer.ScrollToBottom();
			}
		}
		#endregion

		private void CbxEnableDataLog_Checked(object sender, RoutedEventArgs e)
		{

		}

		private void TxtCaseActualValue_SelectionChanged(object sender, RoutedEventArgs e)
		{

		}

		/// <summary>
		/// SelectedIndex maps straight into CaseCommands because that collection is the combo box's
		/// ItemsSource. An index of -1, after the selection is cleared, is skipped.
		/// </summary>
		private void CmbCaseCommand_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (cmbCaseCommand.SelectedIndex >= 0)
			{
				Command caseCommand = debuggerViewModel.CaseCommands[cmbCaseCommand.SelectedIndex];
				txtCaseHexAddress.Text = caseCommand.RegisterHex;
			}
		}
	}
}
