/*
 * A WPF user control that edits the serial port settings held in a Comports object. Its combo
 * boxes and text boxes show those settings. UpdateDisplay copies the settings into the controls as
 * text and sets a flag first, so the change handlers ignore those writes. When the user changes a
 * control, its handler parses the new text or selection and writes it back into the same object.
 * The combo box handlers also raise PropertyChanged, but the timeout text boxes do not.
 */
using CytaLio;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TELRIRIX.Components
{
    /// <summary>
    /// Interaction logic for SerialSettingsUserControl.xaml
    /// </summary>
    public partial class SerialSettingsUserControl : UserControl
    {
        #region <=================== Private Variables ===================>

        /// <summary>
        /// True only while UpdateDisplay fills the controls; every change handler checks it, so
        /// values written by code are not parsed back into the settings.
        /// </summary>
        private bool SkipTriggerEvent = false;

        /// <summary>
        /// The settings being edited. The constructor creates a default instance and makes it the
        /// DataContext of serialGrid.
        /// </summary>
        private Comports _PortSettings;

        private List<String> portNames = new List<String>();

        #endregion


        /// <summary>   
        /// PropertyChanged   
        /// </summary>   
        public event PropertyChangedEventHandler PropertyChanged;


        public SerialSettingsUserControl()
        {
            // Design
            InitializeComponent();

            // Gives the control a settings object from the start, so the handlers' null checks
            // pass before any caller sets PortSettings.
            _PortSettings = new Comports();

            serialGrid.DataContext = _PortSettings;

        }

        public Comports PortSettings
        {
            get => _PortSettings;
            // The setter compares references and refreshes the controls only when given a
            // different object. Assigning the same instance after changing its fields shows
            // nothing new, so call UpdateDisplay directly in that case.
            set
            {
                if (_PortSettings != value)
                {
                    _PortSettings = value;
                    UpdateDisplay();
                }
            }
        }

        public List<string> ComPortList
        {
            get => portNames;
            // ItemsSource is set to null first because assigning the same list reference again
            // would not make the combo box rebuild its items.
            set { portNames = value; cmbComport.ItemsSource = null; cmbComport.Items.Clear(); cmbComport.ItemsSource = portNames;  }
        }

        #region <====================== Events Handlers ======================>

        /// <summary>
        /// Rejects a piece of typed text that contains any non-digit; for example, typing "a"
        /// matches "[^0-9]+", so e.Handled is set and the character never reaches the box.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        #endregion
        #region <================== Public Method Functions ==================>

        /// <summary>
        /// Enums and numbers are shown through ToString, so the combo box entries must match those
        /// strings, such as "Even" or "One", for the Text assignment to show them. Does nothing
        /// when there are no settings.
        /// </summary>
        public void UpdateDisplay()
        {
            if (_PortSettings != null)
            {
                SkipTriggerEvent = true;

                cmbComport.Text = _PortSettings.PortName;
                cmbBaudRate.Text = _PortSettings.Baudrate.ToString();
                cmbDataBits.Text = _PortSettings.DataBits.ToString();
                cmbParity.Text = _PortSettings.PortParity.ToString();
                cmbStopBits.Text = _PortSettings.PortStopBits.ToString();
                txtWriteTimeout.Text = _PortSettings.WriteTimeOut.ToString();
                txtReadTimeout.Text = _PortSettings.ReadTimeOut.ToString();
                txtResponseInterval.Text = _PortSettings.TimeRWIntervalms.ToString();

                // Cleared after all the controls are set, so the handlers respond to user edits
                // again.
                SkipTriggerEvent = false;
            }
        }

#endregion


#region <================== Private Method Functions ==================>

/// <summary>   
        /// Notification Property Changed   
        /// </summary>   
        /// <param name="property">target property</param>   
        private void RaisePropertyChanged(String property)
        {


            // Checks for subscribers, so raising the event with none attached does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        #region <==================== Event Handlers ====================>

        private void CmbComport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!SkipTriggerEvent)
            {
                if(_PortSettings != null)
                {
                    // The selection can become null, for example after ComPortList replaces the
                    // items. The else branch then puts the stored PortName back in the box and
                    // leaves the setting unchanged.
                    if (cmbComport.SelectedItem != null)
                    {
                        _PortSettings.PortName = cmbComport.SelectedItem.ToString();
                        // The names raised are labels with spaces, such as "Port Name", not the
                        // names of the Comports properties.
                        RaisePropertyChanged("Port Name");
                    }
                    else
                    {
                        cmbComport.Text = _PortSettings.PortName;
                    }
                }
            }
        }

        private void CmbBaudRate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
          if (!SkipTriggerEvent)
            {
                try
                {
                    if (_PortSettings != null)
                    {
                        // With no selected item, this throws NullReferenceException, and int.Parse
                        // throws FormatException for text that is not a number; the catch block
                        // sends both on to the caller.
                        String data = cmbBaudRate.SelectedItem.ToString();
                        _PortSettings.Baudrate = int.Parse(data);
                        RaisePropertyChanged("Baud Rate");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        private void CmbDataBits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           if (!SkipTriggerEvent)
            {
                try
                {
                    if (_PortSettings != null)
                    {
                        // Follows the same steps as the baud rate handler: parse the selected item
                        // as an int, store it, then raise "Data Bits".
                        _PortSettings.DataBits = int.Parse(cmbDataBits.SelectedItem.ToString());
                        RaisePropertyChanged("Data Bits");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        private void CmbParity_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           if (!SkipTriggerEvent)
            {
                try
                {
                    if (_PortSettings != null)
                    {
                        // The parse ignores case, so "even" and "Even" both give Parity.Even; a
                        // name that matches no member throws ArgumentException.
                        _PortSettings.PortParity = (Parity)Enum.Parse(typeof(Parity), cmbParity.SelectedItem.ToString(), true);
                        RaisePropertyChanged("Parity");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        private void CmbStopBits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!SkipTriggerEvent)
            {
                try
                {
                    if (_PortSettings != null)
                    {
                        // Parsed the same way as parity; for example, "one" gives StopBits.One.
                        _PortSettings.PortStopBits = (StopBits)Enum.Parse(typeof(StopBits), cmbStopBits.SelectedItem.ToString(), true);
                        RaisePropertyChanged("Stop Bits");
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        private void TxtWriteTimeout_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!SkipTriggerEvent)
            {
                try
                {
                    if (_PortSettings != null)
                    {
                        int value;
                        // TryParse fails on empty text, non-digits or values beyond int range, and
                        // the old setting is then kept; for example, clearing the box leaves the
                        // previous WriteTimeOut in place. No PropertyChanged is raised here.
                        if (int.TryParse(txtWriteTimeout.Text, out value))
                        {
                            _PortSettings.WriteTimeOut = value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        private void TxtReadTimeout_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!SkipTriggerEvent)
            {
                try
                {
                    if(_PortSettings != null)
                    {
                        int value;
                        if (int.TryParse(txtReadTimeout.Text, out value))
                        {
                            // Uses the same TryParse rule as the write timeout: text that does not
                            // parse leaves ReadTimeOut unchanged.
                            _PortSettings.ReadTimeOut = value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        private void TxtResponseInterval_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!SkipTriggerEvent)
            {
                try
                {
                    if (_PortSettings != null)
                    {
                        int value;
                        if (int.TryParse(txtResponseInterval.Text, out value))
                        {
                            // Text that does not parse leaves TimeRWIntervalms at its last valid
                            // value.
                            _PortSettings.TimeRWIntervalms = value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        #endregion

    }
}
