/*
 * Lets the user edit and apply configuration for a power supply unit through a WPF view bound to a
 * shared PsuConfigurableParameters object. User edits in radio buttons, text boxes and combo boxes
 * mark change flags on that object, and no flag is marked while IsBackEndEventRunning is set, so
 * values loaded by back-end code are not counted as user edits. InitializedChangeFlag must run
 * first, because it builds the flag lists from the command lists of
 * MainCommandServices.CaseCommandService. The Update, Set Address and Set BaudRate buttons then
 * start the matching work on the parameters object and show a wait message. Once that work has
 * run, the matching Update...StatusString method shows the result and resets the flags. Every
 * action first checks CaseCommandService.IsPolled, and when it is false an offline message is
 * shown instead.
 */
using TELRIRIX.Models;
using TELRIRIX.Services.BackEnd_Services;
using CytaLio;
using CytaLio.XDb;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using MainCommandServices = TELRIRIX.Services.MainCommandServices;

namespace TELRIRIX.Components
{
    /// <summary>
    /// Interaction logic for BasicConfigUserControl.xaml
    /// </summary>
    public partial class BasicConfigUserControl : UserControl
    {
        /// <summary>
        /// Backing store for BasicParameters. It starts as its own instance, but DataContext is set
        /// only when a new object is assigned through the property setter, so the bindings show
        /// nothing until that happens.
        /// </summary>
        private PsuConfigurableParameters m_BasicParameters = new PsuConfigurableParameters();

        public BasicConfigUserControl()
        {
            InitializeComponent();
            // Subscribes to the instance that exists at construction time. An object assigned
            // later through the setter does not get this handler.
            BasicParameters.PropertyChanged += BasicParameters_PropertyChanged;
        }
        /// <summary>
        /// Only writes a console trace; it takes no action on the changed property.
        /// </summary>
        void BasicParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Console.WriteLine("Property Changed Detected");
        }
        /// <summary>
        /// The object that every handler in this control reads and updates. Assigning it also makes
        /// it the DataContext, so all XAML bindings follow the new object.
        /// </summary>
        public PsuConfigurableParameters BasicParameters
        {
            get
            {
                return m_BasicParameters;
            }

            set
            {
                m_BasicParameters = value;
                this.DataContext = m_BasicParameters;
            }
        }
        /// <summary>
        /// Set from outside this control while back-end code is writing values into the bound
        /// controls. When it is true, the Checked, Unchecked, TextChanged and SelectionChanged
        /// handlers below skip their flag updates, so loaded values are not marked as user changes.
        /// </summary>
        public bool IsBackEndEventRunning { get; set; }
        private void TxtAllowDecimalOnly_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // Hands both the sender and the event args to
                // baseControlFilter.AllowDecimalValueOnly, which decides whether the typed text is
                // accepted. This handler adds no filtering of its own.
                baseControlFilter.AllowDecimalValueOnly(sender, e);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the change-flag structures from the service command lists: one flag per command,
        /// with the address and baud-rate commands held in dedicated slots. It must run before the
        /// update buttons are used, and calling it again replaces both flag lists.
        /// </summary>
        public void InitializedChangeFlag()
        {
            try
            {
                // With no parameters object, the method does nothing and leaves every flag as it
                // was.
                if (m_BasicParameters != null)
                {
                    // The basic list is recreated on each call. The address and baud-rate slots
                    // are not cleared, so they keep their old values if the command list has no
                    // register 170 or 171 entry.
                    m_BasicParameters.BasicConfigurationChangeFlags = new List<BasicConfigurationChangeFlag>();
                    // A null command list leaves the basic list empty but still allocated, so
                    // later code can iterate it without a null check.
                    if (MainCommandServices.CaseCommandService.ConfigurableCommands != null)
                        foreach (CommandSequence commandSequence in MainCommandServices.CaseCommandService.ConfigurableCommands)
                        {
                            // Each flag holds the object returned by
                            // XMLSerializer.CreateObjectDeepCopy, not the element of the service's
                            // list itself.
                            CommandSequence commandRef = XMLSerializer.CreateObjectDeepCopy(commandSequence);
                            // Register 170 goes into the dedicated address slot and register 171
                            // into the baud-rate slot, so neither one is added to
                            // BasicConfigurationChangeFlags. If the list holds several entries
                            // with the same register, only the last one is kept in the slot.
                            if (commandRef.Register == 170)
                            {
                                // Assigned, not added to a list, so the separate Set Address
                                // action can track this register on its own.
                                m_BasicParameters.AddressConfigChangeFlags = (new BasicConfigurationChangeFlag()
                                {
                                    CommandReference = commandRef
                                });
                            }
                            else if (commandRef.Register == 171)
                            {
                                // Same as the address slot, but for the baud-rate command, which
                                // is used by Set BaudRate.
                                m_BasicParameters.BaudRateConfigChangeFlags = (new BasicConfigurationChangeFlag()
                                {
                                    CommandReference = commandRef
                                });
                            }
                            else
                            {
                                // Every other configurable register gets one flag in the general
                                // list, in the same order as the service's command list.
                                BasicConfigurationChangeFlag ConfigFlag = (new BasicConfigurationChangeFlag()
                                {
                                    CommandReference = commandRef
                                });
                                m_BasicParameters.BasicConfigurationChangeFlags.Add(ConfigFlag);
                            }
                        }
                    // Advanced commands have no special registers: every entry of
                    // AdvanceConfigurableCommands becomes one flag, and the list is rebuilt on
                    // each call.
                    m_BasicParameters.AdvanceConfigurationChangeFlags = new List<BasicConfigurationChangeFlag>();
                    if (MainCommandServices.CaseCommandService.AdvanceConfigurableCommands != null)
                        foreach (CommandSequence commandSequence in MainCommandServices.CaseCommandService.AdvanceConfigurableCommands)
                        {
                            CommandSequence commandRef = XMLSerializer.CreateObjectDeepCopy(commandSequence);
                            BasicConfigurationChangeFlag ConfigFlag = (new BasicConfigurationChangeFlag()
                            {
                                CommandReference = commandRef
                            });
                            m_BasicParameters.AdvanceConfigurationChangeFlags.Add(ConfigFlag);
                        }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Shows the result of an address change. When online, the label and icon come from
        /// BasicParameters.IsUpdateSuccessful and the summary text from
        /// GetUpdateAddressSummaryStatus. When offline, only failstring is shown. The address flags
        /// are reset only on success.
        /// </summary>
        public void UpdateAddressStatusString(string failstring = "")
        {
            try
            {
                // The offline branch below does not change the visibility of the icon or the
                // summary border, so if an earlier update hid them they stay hidden while only the
                // label text changes.
                if (MainCommandServices.CaseCommandService.IsPolled)
                {
                    // The label wording depends only on IsUpdateSuccessful, which the Set Address
                    // handler sets to true before the work starts, so it reads as completed unless
                    // something else cleared it.
                    lblUpdateStatus.Content = BasicParameters.IsUpdateSuccessful ? "Address Update Completed" : "Address Update Failed";
                    picUpdateStatus.Visibility = Visibility.Visible;
                    borderSummaryUpdate.Visibility = Visibility.Visible;
                    // The summary text is replaced here, not appended, so any earlier text in the
                    // box is lost.
                    txtSummaryStatusDisplay.Text = BasicParameters.GetUpdateAddressSummaryStatus();
                    if (BasicParameters.IsUpdateSuccessful)
                    {
                        picUpdateStatus.Source = new BitmapImage(new Uri("/ImageIcon/CheckGreen_64x64.png", UriKind.Relative));
                        // The flags are cleared only after a successful update, so a failed change
                        // keeps its pending flags for a retry.
                        BasicParameters.ResetAddressChangeFlags();
                    }
                    else
                    {
                        picUpdateStatus.Source = new BitmapImage(new Uri("/ImageIcon/failIcon_64x64.png", UriKind.Relative));
                        // An empty failstring, which is the default, adds nothing. Otherwise it
                        // goes on a new line under the summary.
                        if (failstring != "")
                            txtSummaryStatusDisplay.Text += Environment.NewLine + failstring;
                    }
                }
                else
                {
                    // Offline, failstring becomes the whole label. Called with the default empty
                    // string, the label is blanked and the fail icon is set.
                    picUpdateStatus.Source = new BitmapImage(new Uri("/ImageIcon/failIcon_64x64.png", UriKind.Relative));
                    lblUpdateStatus.Content = failstring;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same flow as UpdateAddressStatusString, but it uses the baud-rate summary and resets
        /// only the baud-rate flags on success.
        /// </summary>
        public void UpdateBaudRateStatusString(string failstring = "")
        {
            try
            {
                if (MainCommandServices.CaseCommandService.IsPolled)
                {
                    lblUpdateStatus.Content = BasicParameters.IsUpdateSuccessful ? "BaudRate Update Completed" : "BaudRate Update Failed";
                    picUpdateStatus.Visibility = Visibility.Visible;
                    borderSummaryUpdate.Visibility = Visibility.Visible;
                    txtSummaryStatusDisplay.Text = BasicParameters.GetUpdateBaudRateSummaryStatus();
                    if (BasicParameters.IsUpdateSuccessful)
                    {
                        picUpdateStatus.Source = new BitmapImage(new Uri("/ImageIcon/CheckGreen_64x64.png", UriKind.Relative));
                        BasicParameters.ResetBaudRateChangeFlags();
                    }
                    else
                    {
                        picUpdateStatus.Source = new BitmapImage(new Uri("/ImageIcon/failIcon_64x64.png", UriKind.Relative));
                        if (failstring != "")
                            txtSummaryStatusDisplay.Text += Environment.NewLine + failstring;
                    }
                }
                else
                {
                    picUpdateStatus.Source = new BitmapImage(new Uri("/ImageIcon/failIcon_64x64.png", UriKind.Relative));
                    lblUpdateStatus.Content = failstring;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Same flow for the general configuration update. The buttons also call it with a message
        /// to show in offline mode, and on success it resets the general configuration flags
        /// through ResetConfigurationUpdateFlags.
        /// </summary>
        public void UpdateStatusString(string failstring = "")
        {
            try
            {
                if (MainCommandServices.CaseCommandService.IsPolled)
                {
                    lblUpdateStatus.Content = BasicParameters.IsUpdateSuccessful ? "Configuration Completed" : "Configuration Update Failed";
                    picUpdateStatus.Visibility = Visibility.Visible;
                    borderSummaryUpdate.Visibility = Visibility.Visible;
                    txtSummaryStatusDisplay.Text = BasicParameters.GetUpdateSummaryStatus();
                    if (BasicParameters.IsUpdateSuccessful)
                    {
                        picUpdateStatus.Source = new BitmapImage(new Uri("/ImageIcon/CheckGreen_64x64.png", UriKind.Relative));
                        BasicParameters.ResetConfigurationUpdateFlags();
                    }
                    else
                    {
                        picUpdateStatus.Source = new BitmapImage(new Uri("/ImageIcon/failIcon_64x64.png", UriKind.Relative));
                        if (failstring != "")
                            txtSummaryStatusDisplay.Text += Environment.NewLine + failstring;
                    }
                }
                else
                {
                    picUpdateStatus.Source = new BitmapImage(new Uri("/ImageIcon/failIcon_64x64.png", UriKind.Relative));
                    lblUpdateStatus.Content = failstring;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Appends a line, so it should follow one of the status methods above, which replace the
        /// summary text rather than adding to it.
        /// </summary>
        public void UpdateStringAfterReadConfigurationCompleted()
        {
            try
            {
                txtSummaryStatusDisplay.Text += Environment.NewLine + "Read Configuration Completed.";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// True shows the down arrow with the caption to show the advanced details, and false shows
        /// the up arrow with the caption to hide them.
        /// </summary>
        private void ChangeShowAdvanceSettingIcon(bool IsAdvanceConfigVisible)
        {
            try
            {
                if (IsAdvanceConfigVisible)
                {
                    imgShowAdvanceConfig.Source = new BitmapImage(new Uri("/ImageIcon/arrow-down-32x32.png", UriKind.Relative));
                    txtShowAdvanceConfiCaption.Text = "Show Advance Configuration Details";
                }
                else
                {
                    imgShowAdvanceConfig.Source = new BitmapImage(new Uri("/ImageIcon/arrow-up-32x32.png", UriKind.Relative));
                    txtShowAdvanceConfiCaption.Text = "Hide Advance Configuration Details";
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Called when the profile selection changes and when either Vprog or Iprog grid is enabled
        /// or disabled. It clears the advanced flags and then enables the rescale boxes that fit
        /// the selected profile.
        /// </summary>
        private void UpdateVprogAndIProgScaleEnableState()
        {
            try
            {
                // Index 0 skips everything, including the flag reset, so the boxes keep whatever
                // enabled state they had before.
                if (cmbConfigProfile.SelectedIndex > 0)
                {
                    if (BasicParameters != null)
                    {
                        // Runs before the boxes are re-enabled, so any advanced edits pending from
                        // the previous profile are dropped whenever the profile or the grid
                        // enabled state changes.
                        BasicParameters.ResetAdvanceConfigurationFlags();
                        // Vprog takes precedence: when both modes are enabled, only the Vprog
                        // boxes are reconfigured, and the Iprog boxes keep their previous state.
                        if (BasicParameters.IsVprogUpdateEnable)
                        {
                            EnableVProgUserControl(cmbConfigProfile.SelectedIndex);
                        }
                        else if (BasicParameters.IsIprogUpdateEnable)
                        {
                            EnableIProgUserControl(cmbConfigProfile.SelectedIndex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void CbxPSONLevel_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CbxPSONLevel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void CbxPSKILLLevel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void CbxPSKILLLevel_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        #region Button and Combo Box Event start

        /// <summary>
        /// Online, this only sets IsReadPolled on the parameters object and does not read anything
        /// itself. Offline, it routes a message through UpdateStatusString, whose offline branch
        /// puts that text in the label.
        /// </summary>
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainCommandServices.CaseCommandService.IsPolled)
                {
                    if (BasicParameters != null)
                    {
                        BasicParameters.IsReadPolled = true;
                    }
                }
                else
                    UpdateStatusString("Read Configuration feature disable during offline mode.");

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Starts a configuration write. IsWritePolled works as a busy flag: a second click does
        /// nothing until that flag is cleared again.
        /// </summary>
        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainCommandServices.CaseCommandService.IsPolled)
                {
                    if (BasicParameters != null)
                    {
                        // Cleared even when the IsWritePolled check below skips the write.
                        MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete = false;
                        // While a write is still pending, the whole block is skipped, so the
                        // parameters are not prepared twice.
                        if (BasicParameters.IsWritePolled == false)
                        {
                            // The previous result is hidden so that only the wait message is shown
                            // until UpdateStatusString displays the new outcome.
                            borderSummaryUpdate.Visibility = Visibility.Hidden;
                            picUpdateStatus.Visibility = Visibility.Hidden;
                            lblUpdateStatus.Content = "Please wait.. Configuration Update Ongoing..";
                            // The basic parameters are prepared first. The advanced step below
                            // runs only when IsAdvanceConfigUpdateEnable is true.
                            BasicParameters.UpdateConfigParameters();
                            // The advanced values are prepared before the advanced command list is
                            // chosen for the active profile, so the list selection comes after
                            // those values are set.
                            if (BasicParameters.IsAdvanceConfigUpdateEnable)
                            {
                                BasicParameters.UpdateAdvanceConfigParameters();
                                BasicParameters.SetAdvanceCommandListBaseOnActiveProfile();
                            }
                            // Set to true before the write is flagged. Whatever handles the write
                            // has to set it to false on failure, otherwise UpdateStatusString
                            // reports success.
                            BasicParameters.IsUpdateSuccessful = true;
                            // Set last, after all the preparation steps, so the write is flagged
                            // only once everything is ready.
                            BasicParameters.IsWritePolled = true;
                        }
                    }
                }
                else
                    UpdateStatusString("Configuration feature disable during offline mode.");

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RbtnPSonHigh_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Radio button click");
        }
        private void RbtnPSOnActiveLow_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Radio button click");
        }
        /// <summary>
        /// The PS_ON pair raises the same flag update from all four Checked and Unchecked handlers.
        /// One user switch fires Unchecked on one button and Checked on the other, so
        /// UpdateConfigFlagPSON runs twice for a single change.
        /// </summary>
        private void RbtnPSonHigh_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Skipped while the back end is setting the radio buttons, so loaded values do not
                // mark a pending change.
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagPSON();
                    Console.WriteLine("Radio button Check");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void RbtnPSonHigh_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagPSON();
                    Console.WriteLine("Radio button UnCheck");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void RbtnPSOnActiveLow_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagPSON();
                    Console.WriteLine("Radio button Check");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void RbtnPSOnActiveLow_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagPSON();
                    Console.WriteLine("Radio button Check");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The PS_KILL pair follows the same pattern as PS_ON: every Checked and Unchecked event
        /// calls UpdateConfigFlagPSKILL, and nothing runs while IsBackEndEventRunning is true.
        /// </summary>
        private void RbtnPSkillHigh_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagPSKILL();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RbtnPSkillHigh_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagPSKILL();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RbtnPSkillActiveLow_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagPSKILL();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RbtnPSkillActiveLow_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagPSKILL();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The current-source and voltage-source buttons form one group, and all four of their
        /// events refresh the output operation mode flag.
        /// </summary>
        private void RbtnCurrentSource_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagOutputOperationMode();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RbtnCurrentSource_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagOutputOperationMode();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RbtnVoltageSource_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagOutputOperationMode();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RbtnVoltageSource_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagOutputOperationMode();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The analog and digital buttons form one group, and all four of their events refresh the
        /// output control mode flag.
        /// </summary>
        private void RbtnAnalogMode_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagOutputControlMode();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RbtnAnalogMode_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagOutputControlMode();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RbtnDigitalMode_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagOutputControlMode();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void RbtnDigitalMode_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagOutputControlMode();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TxtDeviceAddress_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TxtBaudRate_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void SetToNormalTextFormat(Object sender)
        {
            try
            {
                TextBox txtBox = sender as TextBox;
                if (txtBox.Text.Length > 0)
                { }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void TxtVRefTrim_GotFocus(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Passes each key press to baseControlFilter.HandleThousandSeparator together with the
        /// event args, so this handler does no key handling of its own.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                baseControlFilter.HandleThousandSeparator(sender, e);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void TxtVRefTrim_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    // Each numeric text box passes its own fixed number, here 133, to
                    // UpdateConfigFlagNumericParameters. Changing which box sends which number
                    // changes which flag is marked.
                    BasicParameters.UpdateConfigFlagNumericParameters(133);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TxtIrefTrim_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagNumericParameters(134);

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TxtVRefTrimMax_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagNumericParameters(151);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TxtIRefTrimMax_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagNumericParameters(152);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private void TxtDeviceAddress_KeyUp(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Same pattern as the trim boxes, with the fixed number 130.
        /// </summary>
        private void TxtFanSpeedOverride_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagNumericParameters(130);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// A change to any Vprog rescale box marks the flags for every box that is active in the
        /// current profile. The boxes are marked as a set, not singly, so the values stay
        /// consistent with each other.
        /// </summary>
        private void TxtVprogRescaleMin_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    // 140 and 141 are always marked, because profile 1 already enables the min and
                    // max boxes.
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(140);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(141);
                    // Example: in profile 2, EnableVProgUserControl enables min, max, PT1 and PT2,
                    // so editing min marks 140 to 143. In profile 3 the turn-on point is enabled
                    // as well, which adds 144. Profile 1 stops at 140 and 141.
                    if (cmbConfigProfile.SelectedIndex == 2)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(142);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(143);
                    }
                    else if (cmbConfigProfile.SelectedIndex == 3)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(142);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(143);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(144);
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TxtVprogRescaleMax_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(140);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(141);
                    if (cmbConfigProfile.SelectedIndex == 2)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(142);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(143);
                    }
                    else if (cmbConfigProfile.SelectedIndex == 3)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(142);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(143);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(144);
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// PT1 is enabled only from profile 2 on, so 140 to 143 are always marked here, and 144 is
        /// added only for profile 3, which also enables the turn-on point.
        /// </summary>
        private void TxtVprogRescalePT1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(140);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(141);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(142);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(143);
                    if (cmbConfigProfile.SelectedIndex == 3)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(144);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TxtVprogRescalePT2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(140);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(141);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(142);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(143);
                    if (cmbConfigProfile.SelectedIndex == 3)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(144);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The turn-on point box is enabled only in profile 3, so every Vprog number from 140 to
        /// 144 is marked without checking the profile.
        /// </summary>
        private void TxtVprogTurnOnPoint_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(140);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(141);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(142);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(143);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(144);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TxtVprogTurnOnPoint_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This is the Iprog version of the Vprog min handler. It uses 145 and 146 always, adds 147
        /// and 148 for profile 2, and adds 149 as well for profile 3.
        /// </summary>
        private void TxtIprogRescaleMin_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(145);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(146);
                    if (cmbConfigProfile.SelectedIndex == 2)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(147);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(148);
                    }
                    else if (cmbConfigProfile.SelectedIndex == 3)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(147);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(148);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(149);
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TxtIprogRescaleMax_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(145);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(146);
                    if (cmbConfigProfile.SelectedIndex == 2)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(147);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(148);
                    }
                    else if (cmbConfigProfile.SelectedIndex == 3)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(147);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(148);
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(149);
                    }

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The Iprog PT1 box is enabled from profile 2 on, so 145 to 148 are always marked, and 149
        /// only for profile 3.
        /// </summary>
        private void TxtIprogRescalePT1_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(145);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(146);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(147);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(148);
                    if (cmbConfigProfile.SelectedIndex == 3)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(149);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void TxtIprogRescalePT2_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(145);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(146);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(147);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(148);
                    if (cmbConfigProfile.SelectedIndex == 3)
                    {
                        BasicParameters.UpdateAdvanceConfigFlagNumericParameters(149);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Only reachable in profile 3, so every Iprog number from 145 to 149 is marked.
        /// </summary>
        private void TxtIprogTurnOnPoint_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(145);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(146);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(147);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(148);
                    BasicParameters.UpdateAdvanceConfigFlagNumericParameters(149);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion Button and Combo Box Event end
        private void BtnShowAdvanceConfiguration_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Toggles the advanced section. Any change in visibility comes from bindings on
        /// IsAdvanceConfigVisible.
        /// </summary>
        private void TxtShowAdvanceConfiCaption_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BasicParameters.IsAdvanceConfigVisible = BasicParameters.IsAdvanceConfigVisible ? false : true;
        }

        private void TxtVprogRescaleMin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// A profile change re-runs the enable logic, which also clears the pending advanced flags,
        /// as described in UpdateVprogAndIProgScaleEnableState.
        /// </summary>
        private void CmbConfigProfile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UpdateVprogAndIProgScaleEnableState();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Profile index mapping for the Vprog boxes: 1 enables min and max; 2 adds PT1 and PT2; 3
        /// adds the turn-on point. Any other value disables all five. The TextChanged handlers
        /// above mark their flags according to this same mapping.
        /// </summary>
        private void EnableVProgUserControl(int profile)
        {
            try
            {
                switch (profile)
                {
                    // Profile 1 is a two-point rescale, so the three other boxes are disabled
                    // explicitly in case a previous profile had enabled them.
                    case 1:
                        {
                            txtVprogRescaleMin.IsEnabled = txtVprogRescaleMax.IsEnabled = true;
                            txtVprogRescalePT2.IsEnabled = txtVprogTurnOnPoint.IsEnabled = txtVprogRescalePT1.IsEnabled = false;
                            break;

                        }
                    case 2:
                        {
                            txtVprogRescaleMin.IsEnabled = txtVprogRescaleMax.IsEnabled = txtVprogRescalePT1.IsEnabled = txtVprogRescalePT2.IsEnabled = true;
                            txtVprogTurnOnPoint.IsEnabled = false;
                            break;

                        }

                    case 3:
                        {
                            txtVprogRescaleMin.IsEnabled = txtVprogRescaleMax.IsEnabled = txtVprogRescalePT1.IsEnabled = txtVprogRescalePT2.IsEnabled = txtVprogTurnOnPoint.IsEnabled = true;
                            break;

                        }

                    // Reached for any index other than 1 to 3. UpdateVprogAndIProgScaleEnableState
                    // calls this method only for indices above 0, so in practice that means
                    // indices above 3.
                    default:
                        {
                            txtVprogRescaleMax.IsEnabled = txtVprogRescalePT2.IsEnabled = txtVprogTurnOnPoint.IsEnabled = txtVprogRescalePT1.IsEnabled = false;
                            txtVprogRescaleMin.IsEnabled = false;
                            break;

                        }


                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }
        /// <summary>
        /// Uses the same profile mapping as EnableVProgUserControl, applied to the five Iprog
        /// boxes.
        /// </summary>
        private void EnableIProgUserControl(int profile)
        {
            try
            {
                switch (profile)
                {
                    case 1:
                        {
                            txtIprogRescaleMin.IsEnabled = txtIprogRescaleMax.IsEnabled = true;
                            txtIprogRescalePT2.IsEnabled = txtIprogTurnOnPoint.IsEnabled = txtIprogRescalePT1.IsEnabled = false;
                            break;

                        }
                    case 2:
                        {
                            txtIprogRescaleMin.IsEnabled = txtIprogRescaleMax.IsEnabled = txtIprogRescalePT1.IsEnabled = txtIprogRescalePT2.IsEnabled = true;
                            txtIprogTurnOnPoint.IsEnabled = false;
                            break;

                        }

                    case 3:
                        {
                            txtIprogRescaleMin.IsEnabled = txtIprogRescaleMax.IsEnabled = txtIprogRescalePT1.IsEnabled = txtIprogRescalePT2.IsEnabled = txtIprogTurnOnPoint.IsEnabled = true;
                            break;

                        }

                    default:
                        {
                            txtIprogRescaleMax.IsEnabled = txtIprogRescalePT2.IsEnabled = txtIprogTurnOnPoint.IsEnabled = txtIprogRescalePT1.IsEnabled = false;
                            txtIprogRescaleMin.IsEnabled = false;
                            break;

                        }


                }
            }
            catch (Exception ex)
            {
                throw ex;
            }


        }

        /// <summary>
        /// The Iprog grid's IsEnabled changing re-runs the same logic as a profile change, so the
        /// pending advanced flags are cleared here too.
        /// </summary>
        private void GridIprog_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVprogAndIProgScaleEnableState();
        }

        private void GridVprog_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVprogAndIProgScaleEnableState();
        }

        /// <summary>
        /// Starts a device address change. The new address combines the high hex digit of the
        /// entered address with the low hex digit of the device's current address, and the change
        /// runs only when IsAddressUpdateEnable is false.
        /// </summary>
        private void BtnSetAddress_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainCommandServices.CaseCommandService.IsPolled)
                {
                    if (BasicParameters != null)
                    {
                        MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete = false;
                        // The address the service currently uses for the device. Only its low hex
                        // digit is kept.
                        byte address = MainCommandServices.CaseCommandService.DeviceAddress;
                        // Convert to hexadecimal string
                        string hexValue1 = (BasicParameters.DeviceAddress).ToString("X").PadLeft(2, '0');
                        // Both values are padded to two hex digits so that Substring can take one
                        // digit from a fixed position. For example, 5 becomes "05".
                        string hexValue2 = (address).ToString("X").PadLeft(2, '0');
                        // Example: entered 0x3A and current 0x05 give hex strings "3A" and "05",
                        // so "3" + "5" = "35", and parsing it in base 16 gives 0x35, which is 53.
                        // The low digit the user typed is replaced.
                        BasicParameters.DeviceAddress = Convert.ToByte((hexValue1.Substring(0, 1) + hexValue2.Substring(1, 1)), 16);
                        // Runs after the address has been rewritten, so the flag reflects the
                        // combined value rather than the one the user entered.
                        BasicParameters.UpdateAddressFlag();
                        // Like IsWritePolled in BtnUpdate_Click, this is a busy flag. The
                        // DeviceAddress above is still overwritten even when an address change is
                        // already pending.
                        if (BasicParameters.IsAddressUpdateEnable == false)
                        {
                            borderSummaryUpdate.Visibility = Visibility.Hidden;
                            picUpdateStatus.Visibility = Visibility.Hidden;
                            lblUpdateStatus.Content = "Please wait.. Changing Device Address Ongoing..";
                            // Prepares the address change. Success is assumed, and
                            // IsAddressUpdateEnable is set afterwards, so
                            // UpdateAddressStatusString later reports completed unless something
                            // clears IsUpdateSuccessful.
                            BasicParameters.UpdateCaseAddressParameters();
                            BasicParameters.IsUpdateSuccessful = true;
                            BasicParameters.IsAddressUpdateEnable = true;
                        }
                    }
                }
                else
                    UpdateStatusString("Updating Address feature disable during offline mode.");

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void CmbBaudRateConfig_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Passes the fixed number 17408 when the compensation type changes. It does not go through
        /// the trim or rescale number ranges used elsewhere.
        /// </summary>
        private void CmbCompesationTypeg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (IsBackEndEventRunning == false)
                {
                    BasicParameters.UpdateConfigFlagNumericParameters(17408);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Starts a baud-rate change. It follows the same steps as BtnSetAddress_Click without the
        /// address digit math, and the offline message also goes through UpdateStatusString.
        /// </summary>
        private void BtnSetBaudrate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MainCommandServices.CaseCommandService.IsPolled)
                {
                    if (BasicParameters != null)
                    {
                        MainCommandServices.CaseCommandService.IsConfigurationExecutionComplete = false;
                        // The flag is refreshed first, so the check below sees the current state.
                        BasicParameters.UpdateBaudRateFlag();
                        // IsBaudRateUpdateEnable acts as the busy flag. The baud-rate parameters
                        // are prepared, success is assumed, and the flag is set, so
                        // UpdateBaudRateStatusString can report the result later.
                        if (BasicParameters.IsBaudRateUpdateEnable == false)
                        {
                            borderSummaryUpdate.Visibility = Visibility.Hidden;
                            picUpdateStatus.Visibility = Visibility.Hidden;
                            lblUpdateStatus.Content = "Please wait.. Changing Device BaudRate Ongoing..";
                            BasicParameters.UpdateCaseBaudRateParameters();
                            BasicParameters.IsUpdateSuccessful = true;
                            BasicParameters.IsBaudRateUpdateEnable = true;
                        }
                    }
                }
                else
                    UpdateStatusString("Updating BaudRate feature disable during offline mode.");

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
