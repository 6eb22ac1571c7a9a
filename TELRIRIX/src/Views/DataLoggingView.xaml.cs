using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using TELRIRIX.Services;
using TELRIRIX.ViewModels;
using CytaLio;
using Debug = System.Diagnostics.Debug;
using Microsoft.Win32;

namespace TELRIRIX.Views
{
    /// <summary>
    /// This View Class is use for Managing the Data Logging view that hold different controls layout
    /// in the XAML file.
    /// </summary>
    public partial class DataLoggingView : UserControl
    {
        public delegate void ResetCounterHandeler(object sender, EventArgs e);
        public event ResetCounterHandeler ResetCounterTriggered;
        protected virtual void OnResetCounterTriggered(object sender, EventArgs e)
        {
            // With no subscribers the event is null, so it is raised only when someone listens.
            if (ResetCounterTriggered != null) ResetCounterTriggered(sender, e);
        }

        private enum modbusRequest
        {
            /// <summary>
            /// Values start at 0 and run in order, with None last.
            /// </summary>
            SendActiveRequest = 0,
            SendSelectedRequest,
            SendAllRequest,
            None
        }

        private DataLoggingViewModel dataLoggingViewModel;

        private GridLength oldLenght = new GridLength(350);

        #region Properties
        private bool m_Ispolled = false; // Track if currently sending a command
        /// <summary>
        /// Published flag for checking if communication process is triggered
        /// </summary>
        public bool Ispolled
        {
            get { return m_Ispolled; }
            set
            {
                // The field is written first so both helpers below see the new state.
                m_Ispolled = value;
                // when the request is processing then disabled the button to avoid double clicking
                EnableSequenceFunctionButtons(!m_Ispolled);
                //when the request is processing. Show the progress bar
                EnableProgressDisplay(m_Ispolled);
            }

        }
        /// <summary>
        /// Published flag for checking if communication process is aborted
        /// </summary>
        public bool IsAbort { get; set; }

        /// <summary>
        /// Published flag for checking connection status
        /// </summary>
        public bool IsAppOnline
        {
            get
            {
                if (dataLoggingViewModel != null) return dataLoggingViewModel.IsAppOnline;
                else return false;
            }
            set
            {
                if (dataLoggingViewModel != null) dataLoggingViewModel.IsAppOnline = value;
                else dataLoggingViewModel.IsAppOnline = false;
            }
        }

        /// <summary>
        /// Published polling delay used for polling multiple registers
        /// </summary>
        public int PollingDelay
        {
            get
            {
                // Without a view model the delay reads as 0.
                if (dataLoggingViewModel != null) return dataLoggingViewModel.PollingDelay;
                else return 0;
            }
            set
            {
                // Without a view model the value is dropped.
                if (dataLoggingViewModel != null) dataLoggingViewModel.PollingDelay = value;
            }
        }

        #endregion Properties


        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public DataLoggingView()
        {
            InitializeComponent();

            //Keep old size of command selection panel
            oldLenght = new GridLength(commandSelectionColumn.ActualWidth);

            // The view model is both this control's data context and the object the code-behind
            // reads and writes directly.
            dataLoggingViewModel = new DataLoggingViewModel();
            this.DataContext = dataLoggingViewModel;

            // The log grid's vertical scroll bar turns autoscroll back on when the pointer leaves
            // it or lets it go; it exists once the grid's template is applied.
            gridDataLog.Loaded += (sender, e) =>
            {
                ScrollViewer scrollViewer = gridDataLog.Template.FindName("DG_ScrollViewer", gridDataLog) as ScrollViewer;
                System.Windows.Controls.Primitives.ScrollBar scrollBar = scrollViewer?.Template.FindName("PART_VerticalScrollBar", scrollViewer) as System.Windows.Controls.Primitives.ScrollBar;
                if (scrollBar != null)
                {
                    scrollBar.MouseLeave -= Scrollbar_MouseLeave;
                    scrollBar.MouseLeave += Scrollbar_MouseLeave;
                    scrollBar.LostMouseCapture -= Scrollbar_MouseCaptureChanged;
                    scrollBar.LostMouseCapture += Scrollbar_MouseCaptureChanged;
                }
            };

        }
        #endregion

        #region Unitlity functions
        /// <summary>
        /// update the command list when the set command list button is clicked
        /// </summary>
        public void SetCommandList()
        {
            // Refills the list from the view model's command list when one exists.
            if (dataLoggingViewModel != null)
            {
                dataLoggingViewModel.IntializedCommandList();
            }
        }

        /// <summary>
        /// Control the visibility of progress bar
        /// </summary>
        /// <param name="enable"></param>
        public void EnableProgressDisplay(bool enable)
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    // Hidden keeps the bar's space in the status bar, so the layout does not shift
                    // when it appears.
                    if (enable) dataLoggingViewModel.Visible = Visibility.Visible;
                    else dataLoggingViewModel.Visible = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Control the abort button image, display if the request is abortable
        /// </summary>
        /// <param name="isAbort"></param>
        public void SetAbortButtonImage(bool isAbort)
        {
            if (isAbort )
            {
                imgAbortIcon.Source = new BitmapImage(new Uri(@"/ImageIcon/abort_32x32.png", UriKind.Relative));
            }
            else
            {
                imgAbortIcon.Source = new BitmapImage(new Uri(@"/ImageIcon/abort_Red_32x32.png", UriKind.Relative));
            }
        }


        private void EnableSequenceFunctionButtons(bool status )
        {
            try
            {
                btnAddCommand.IsHitTestVisible = status;
                // IsHitTestVisible blocks mouse clicks but leaves the buttons looking enabled.
                btnOpenFile.IsHitTestVisible = status;
                btnSaveFile.IsHitTestVisible = status;
                btnClearCommand.IsHitTestVisible = status;
                btnDuplicateCommand.IsHitTestVisible = status;
                btnMoveDownCommand.IsHitTestVisible = status;
                btnMoveUpCommand.IsHitTestVisible = status;
                btnStart.IsHitTestVisible = status;
                btnStartContinuous.IsHitTestVisible = status;
                btnRemoveCommand.IsHitTestVisible = status;
                // Stop is clickable exactly when the other sequence buttons are not.
                btnStop.IsHitTestVisible = !status;

                //change abort button image
                SetAbortButtonImage(status);
            }
            catch(Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }

        }
        #endregion Utility functions

        #region Update display functions
        /// <summary>
        /// Update the data grid header
        /// </summary>
        private void UpdateGridDataLogHeader()
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    // A new table is built on every run, so rows and columns from the previous
                    // sequence are dropped, not merged.
                    dataLoggingViewModel.DataLogTable = new DataTable();
                    if (dataLoggingViewModel.DataLogHeader != null)
                    {
                        int headerIndex = 0;
                        string header = "";

                        // Foreach Command Header Title
                        //add the column name into the data table

                        foreach (string title in dataLoggingViewModel.DataLogHeader)
                        {

                            // The first three titles become column names unchanged; every later
                            // title is numbered from 1 and wrapped, so header index 3 titled
                            // "Temp" becomes "1-(Temp)" and index 4 becomes "2-(...)". The number
                            // keeps column names unique when the same register appears twice,
                            // because DataColumnCollection.Add throws on a duplicate name.
                            if (headerIndex < 3) header = title;
                            else
                                header = string.Format("{0}-({1})", headerIndex - 2, title);


                            DataColumn column = dataLoggingViewModel.DataLogTable.Columns.Add(header);
                            // The caption keeps the plain title, so the numbered name is only the
                            // column key.
                            column.Caption = title;
                            headerIndex++;
                        }

                        // The CSV header is written only after all columns exist and only when
                        // file logging is on, so the file header matches the grid columns of this
                        // run.
                        if (dataLoggingViewModel.EnableDataLogToFile)
                        {
                            dataLoggingViewModel.SaveHeaderToLogCSVFile();
                        }
                    }

                }

                //attached the datatable into the datagrid
                gridDataLog.DataContext = dataLoggingViewModel.DataLogTable.DefaultView;
                gridDataLog.Items.Refresh();
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }
        /// <summary>
        /// Update the Status Log text
        /// </summary>
        /// <param name="activeCmd">Active request name</param>
        public void UpdateStatusLog(Command activeCmd)
        {
            // A null command leaves the status text unchanged.
            if (activeCmd != null) txtStatusLog.Text = string.Format("Send Request Successful for [{0}][{1}]... Please Wait..", activeCmd.RegisterHex, activeCmd.Name);
        }

        /// <summary>
        /// Attach the result of the request into the data grid row
        /// </summary>
        /// <param name="dataStrings"></param>
        public void AppendDataLogStringToGrid(List<string> dataStrings)
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    DataRow rowData = dataLoggingViewModel.DataLogTable.NewRow();

                    for (int i = 0; i < dataStrings.Count; i++)
                    {
                        // Values are placed by position, so the strings must follow the header
                        // order. More strings than columns throws and is reported in the status
                        // log; fewer strings leave the remaining cells empty.
                        rowData[i] = dataStrings[i];
                    }

                    dataLoggingViewModel.DataLogTable.Rows.Add(rowData);
                    // This scrolls to the row just added. It runs before the limit check, so the
                    // grid always holds at least one item at this point.
                    gridDataLog.ScrollIntoView(gridDataLog.Items[gridDataLog.Items.Count - 1]);

                    // The row goes to the file before the grid may be cleared, so the CSV keeps
                    // every row even when the grid resets.
                    if (dataLoggingViewModel.EnableDataLogToFile)
                    {
                        string strJoined = string.Join(",", dataStrings);
                        dataLoggingViewModel.AppendDataDataToFile(strJoined);
                    }

                    // if row reaches limits
                    // remove the data from the datatable.
                    // this prevent more memory space allocation
                    if (gridDataLog.Items.Count >= dataLoggingViewModel.DataLogGridRowDisplayLimit)
                    {
                        dataLoggingViewModel.DataLogTable.Rows.Clear();
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Refresh the datagrid display
        /// </summary>
        private void RefreshSelectionGridDisplay()
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    // ItemsSource is set again before Refresh so that a list replaced inside the
                    // view model, not only changed, is picked up.
                    cmdSelectDataGrid.ItemsSource = dataLoggingViewModel.CommandSequenceList;
                    cmdSelectDataGrid.Items.Refresh();
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }
        #endregion Update display functions

        #region UI Event Handler
        /// <summary>
        /// Event that trigger the add command button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAddCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Collections.IList itemList = (System.Collections.IList)lsvListSelection.SelectedItems;
                if (itemList.Count > 0)
                {
                    List<int> registers = new List<int>();

                    // Every selected item must be a string; any other item type throws
                    // InvalidCastException here.
                    foreach (string item in itemList)
                    {
                        string trimStr = item.Trim();
                        string[] str = trimStr.Split(':');
                        if (str.Length > 0)
                        {
                            // Only the text before the first ':' is read, as hexadecimal:
                            // "1A:Flow" gives register 26. An item with no ':' is parsed whole.
                            // Text that is not hex throws FormatException, so no register from
                            // this click is added.
                            int parseInt = int.Parse(str[0], System.Globalization.NumberStyles.HexNumber);
                            registers.Add(parseInt);
                            System.Console.WriteLine("Register Conversion : " + str[0] + "|" + parseInt);
                        }
                        System.Console.WriteLine("Selected Regiters: " + item);
                    }

                    if (dataLoggingViewModel != null)
                    {
                        dataLoggingViewModel.AddSelectedRegisterToSequenceList(registers.ToArray());
                        // The header is rebuilt after each add so that it covers the new
                        // registers.
                        dataLoggingViewModel.CreateHeaderForMultipleRegister();
                        RefreshSelectionGridDisplay();
                    }
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event that trigger the move up button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMoveUpCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    dataLoggingViewModel.MoveSequenceUp();
                    RefreshSelectionGridDisplay();
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event that trigger the move down button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMoveDownCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    dataLoggingViewModel.MoveSequenceDown();
                    RefreshSelectionGridDisplay();
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when then list view is resize
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdListSelection_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            System.Console.WriteLine("DataGrid Size changed");
        }

        /// <summary>
        /// Event to trigger when the Open button is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Ispolled)
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = "*.* | *.mseq";
                    openFileDialog.FileName = "*.mseq";
                    bool? result = openFileDialog.ShowDialog();
                    if (result == true)
                    {
                        string filename = openFileDialog.FileName;
                        dataLoggingViewModel.SequenceFileName = filename;
                        // The header and grid are refreshed only when loading succeeds; on failure
                        // the previous list stays on screen.
                        if (dataLoggingViewModel.LoadSequenceListFromFile())
                        {
                            if (dataLoggingViewModel != null)
                            {
                                dataLoggingViewModel.CreateHeaderForMultipleRegister();
                                RefreshSelectionGridDisplay();
                            }
                        }
                    }
                    else
                    {

                    }
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the save button is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSaveFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "*.mseq|*.*";
                // Pre-fills the dialog with the last used sequence file so saving again defaults
                // to the same path.
                if (dataLoggingViewModel.SequenceFileName != "") saveFileDialog.FileName = dataLoggingViewModel.SequenceFileName;
                saveFileDialog.DefaultExt = "mseq";
                // With AddExtension, a name typed without an extension gets ".mseq".
                saveFileDialog.AddExtension = true;
                saveFileDialog.Title = "Save To File";


                bool? result = saveFileDialog.ShowDialog();
                if (result == true)
                {
                    dataLoggingViewModel.SequenceFileName = saveFileDialog.FileName;
                    dataLoggingViewModel.SaveSequenceListToFile();
                    lblSequenceFileName.Text = dataLoggingViewModel.SequenceFileName;
                }
                else
                {


                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the duplicate register button is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnDuplicateCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    dataLoggingViewModel.DuplicateSequenceCommand();
                    RefreshSelectionGridDisplay();
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the remove button is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnRemoveCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    dataLoggingViewModel.RemoveSelectedSequenceCommand();
                    RefreshSelectionGridDisplay();
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the clear sequence list button is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClearCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    dataLoggingViewModel.ClearCommandSequenceList();
                    RefreshSelectionGridDisplay();
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the start button is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainCommandServices.MainCommandSequenceService != null)
                {
                    // If the service is already polling, the click does nothing and shows no
                    // message.
                    if (MainCommandServices.MainCommandSequenceService.IsPolled == false)
                    {
                        if (dataLoggingViewModel.CommandSequenceList != null)
                        {
                            if (dataLoggingViewModel.CommandSequenceList.Count > 0)
                            {
                                //fetch only select command for 
                                var sequenceCmd = dataLoggingViewModel.CommandSequenceList.Where(s => s.Select == true);
                                int count = sequenceCmd.Count();
                                if (count > 0)
                                {
                                    // The header and grid columns are set up before any polling
                                    // flag is raised, so the first result row has columns to fill.
                                    dataLoggingViewModel.CreateHeaderForMultipleRegister();
                                    //start the polling to send request
                                    UpdateGridDataLogHeader();
                                    // Setting this property also locks the sequence buttons,
                                    // unlocks Stop and shows the progress bar.
                                    Ispolled = true;
                                    // This always clears the abort flag at start, because Ispolled
                                    // has just become true.
                                    IsAbort = !Ispolled;
                                    dataLoggingViewModel.Visible = Visibility.Visible;
                                    MainCommandServices.MainCommandSequenceService.IsAbort = IsAbort;
                                    MainCommandServices.MainCommandSequenceService.IsSingleExecutionComplete = false;
                                    // True runs the selected sequence once; the Continuous button
                                    // sets it false.
                                    MainCommandServices.MainCommandSequenceService.IsSingleExecutionCommand = true;
                                    // Set last, after abort and execution mode are in place, since
                                    // this is the flag that start clicks check.
                                    MainCommandServices.MainCommandSequenceService.IsPolled = Ispolled;
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show("No Sequence Registers Selected. Please Select Registers to execute.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }
                            else
                            {
                                System.Windows.MessageBox.Show("Sequence List Empty. Make sure that you already added registers in the Sequence List.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        else //show error
                        {
                            System.Windows.MessageBox.Show("Sequence List Empty. Make sure that you already added registers in the Sequence List.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the continuous is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnStartContinuous_Click(object sender, RoutedEventArgs e)
        {
                try
                {
                    if (MainCommandServices.MainCommandSequenceService != null)
                    {
                        if (MainCommandServices.MainCommandSequenceService.IsPolled == false)
                        {
                            if (dataLoggingViewModel.CommandSequenceList != null)
                            {
                                if (dataLoggingViewModel.CommandSequenceList.Count > 0)
                                {
                                    //fetch only select command for 
                                    var sequenceCmd = dataLoggingViewModel.CommandSequenceList.Where(s => s.Select == true);
                                    int count = sequenceCmd.Count();
                                    if (count > 0)
                                    {
                                        dataLoggingViewModel.CreateHeaderForMultipleRegister();
                                        //start the polling to send request
                                        UpdateGridDataLogHeader();
                                        Ispolled = true;
                                        IsAbort = !Ispolled;
                                        dataLoggingViewModel.Visible = Visibility.Visible;
                                        MainCommandServices.MainCommandSequenceService.IsAbort = IsAbort;
                                        MainCommandServices.MainCommandSequenceService.IsSingleExecutionComplete = false;
                                        // False keeps repeating the sequence until aborted.
                                        MainCommandServices.MainCommandSequenceService.IsSingleExecutionCommand = false;
                                        MainCommandServices.MainCommandSequenceService.IsPolled = Ispolled;
                                    }
                                    else
                                    {
                                        System.Windows.MessageBox.Show("No Sequence Registers Selected. Please Select Registers to execute.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    }                       
                                }
                                else
                                {
                                    System.Windows.MessageBox.Show("Sequence List Empty. Make sure that you already added registers in the Sequence List.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }
                            else //show error
                            {
                                System.Windows.MessageBox.Show("Sequence List Empty. Make sure that you already added registers in the Sequence List.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    txtStatusLog.Text = "Error: " + ex.Message;
                }
        }

        /// <summary>
        /// Event to trigger when the Stop button is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    // Stop has an effect only while polling and only once per run.
                    if (Ispolled == true)
                    {
                        if (IsAbort == false)
                        {
                            // Only this view's flag is set here; the service's own abort flag is
                            // not written in this handler.
                            IsAbort = true;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the set address button is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSetAddress_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    dataLoggingViewModel.SetAddressToAllSequenceCommand();
                    RefreshSelectionGridDisplay();
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the set polling delay button is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSetPollingDelay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dataLoggingViewModel != null)
                {
                    dataLoggingViewModel.SetPollingToAllSequenceCommand();
                    RefreshSelectionGridDisplay();
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the data grid cell selection change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdSelectDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                DataGrid dg = sender as DataGrid;
                if (dg == null) return;
                if (dataLoggingViewModel != null)
                {
                    // SelectedIndex is -1 when no row is selected, and that value is passed on as
                    // is.
                    dataLoggingViewModel.ActiveIndex = dg.SelectedIndex;
                    System.Console.WriteLine("Change Row: " + dataLoggingViewModel.ActiveIndex);
                }
            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the data grid cell is being edit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdSelectDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            System.Console.WriteLine("Begin Editing");
        }

        /// <summary>
        /// Event to trigger when the data grid cell is end editing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdSelectDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            System.Console.WriteLine("Cell Edit Ending");
            // DisplayIndex follows column reordering, so this matches whichever column is shown
            // first, not the one declared first.
            if (e.Column.DisplayIndex == cmdSelectDataGrid.Columns[0].DisplayIndex)
            {
                System.Console.WriteLine("Select was click");

            }

        }

        /// <summary>
        /// Event to trigger when the data grid row editing ends
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdSelectDataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            System.Console.WriteLine("Row Edit Ending");
        }

        /// <summary>
        /// Event to trigger when the data grid cell changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CmdSelectDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            System.Console.WriteLine("Cell changed");
        }

        /// <summary>
        /// Event to trigger when the Log to file checkbox is checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbxLogToFile_Checked(object sender, RoutedEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                txtStatusLog.Text = "Error: " + ex.Message;
            }
        }

        /// <summary>
        /// Event to trigger when the Log to file checkbox is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CbxLogToFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Unticking the box only turns logging off through the binding; the file name
                // shown is kept.
                if (cbxLogToFile.IsChecked.Value)
                {
                    System.Console.WriteLine("Log to File enable");

                    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.DefaultExt = "*.csv";
                    dlg.Filter = "All Files (*.*)|*.csv";
                    // Suggested name only; the user may pick any path.
                    dlg.FileName = "DebugLogFile.csv";

                    // Display the save dialog by calling ShowDialog method
                    bool? result = dlg.ShowDialog();
                    // Get the selected file name and display in a TextBlock
                    if (result == true)
                    {
                        if (dataLoggingViewModel != null)
                        {
                            // Set before the next start so that the header written at start goes
                            // to this file.
                            dataLoggingViewModel.LogFileName = dlg.FileName;
                            txtLogFileName.Text = dataLoggingViewModel.LogFileName;
                            System.Console.WriteLine("Save Filename: " + dataLoggingViewModel.LogFileName);
                            // The reset event fires only after a log file is actually chosen;
                            // cancelling the dialog leaves the counter alone.
                            OnResetCounterTriggered(sender, e); // trigger event
                        }

                    }
                }
                else
                {

                }


            }
            catch (Exception ex)
            {
                txtStatusLog.Text = string.Format("Error: [{0}]", ex.Message);
            }
        }

        /// <summary>
        /// Event to trigger when the Clear button is click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClearLog_Click(object sender, RoutedEventArgs e)
        {
            // Only the grid rows are cleared; rows already written to the CSV file remain.
            if (dataLoggingViewModel.DataLogTable.Rows.Count > 0)
            {
                dataLoggingViewModel.DataLogTable.Rows.Clear();
            }
        }

        /// <summary>
        /// Event to trigger when the Splitter is trigger
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridSplitter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            System.Console.WriteLine("Splitter Size changed");
        }

        /// <summary>
        /// Clear the text in the search field
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClearSeachText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(dataLoggingViewModel!=null)
                {
                    // Clearing through the view model updates the bound search box too.
                    dataLoggingViewModel.SeachCommandString = string.Empty;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Raised when the text in the search field changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtCommandSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

#endregion UI function
                #region scrollbar data grid events

        /// <summary>
        /// Event to trigger when the data grid is scrolling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridDataLog_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalChange > 0.0f)
            {
                System.Console.WriteLine("Scroll Change " + e.VerticalChange);
            }

            System.Console.WriteLine("Scroll Change");
        }

        private void GridDataLog_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void GridDataLog_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void Scrollbar_MouseLeave(object sender, EventArgs e)
        {
            // Enables Autoscoll
            // When user mouse leave the Datagrid
            try
            {
                if (dataLoggingViewModel != null)
                {
                    // Autoscroll comes back on when the pointer leaves the grid's scrollbar.
                    dataLoggingViewModel.EnableAutoScoll = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
           
        }

        private void Scrollbar_MouseCaptureChanged(object sender, EventArgs e)
        {
            // Enables Autoscoll
            // When user mouse capture changed in the Datagrid
            try
            {
                if (dataLoggingViewModel != null)
                {
                    // A change of mouse capture also turns autoscroll back on, such as when a
                    // scrollbar drag ends.
                    dataLoggingViewModel.EnableAutoScoll = true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        #endregion scrollbar data grid events

    }
}
