/*
 * Hosts three child parameter controls and a tab control, and fronts a DetailsViewModel for
 * callers. The constructor hands each child the parameter sets it displays: the monitoring control
 * gets the basic and output-trim sets, the information control the static set, and the
 * configuration control the configurable set. Most public members pass flags, refresh requests and
 * verification calls through to those sets, returning false or doing nothing when a set is null.
 * Monitoring values are pulled from the shared CaseCommandService commands. A tab change records
 * the new header and raises TabSelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using CytaLio;
using TELRIRIX.ViewModels;

namespace TELRIRIX.Views
{
    /// <summary>
    /// Interaction logic for DetailsView.xaml
    /// </summary>
    public partial class DetailsView : UserControl
    {
		/// <summary>
		/// Names the three tabs that ChangeDetailTab can select.
		/// </summary>
		public enum DetailTab
		{
			Monitoring,
			Information,
			BasicConfig,
		}

		/// <summary>
		/// Raised after each tab change with the tab control's sender and selection arguments, once
		/// ActiveCaseDetailTab has been updated.
		/// </summary>
		public event TabSelectionChangedHandeler TabSelectionChanged;
		/// <summary>
		/// Invokes the subscribers; with none attached it does nothing.
		/// </summary>
		protected virtual void OnTabSelectionChanged(Object sender, EventArgs e)
		{
			if (TabSelectionChanged != null)
			{
				TabSelectionChanged(sender, e);
			}
		}
		public delegate void TabSelectionChangedHandeler(Object sender, EventArgs e);

		/// <summary>
		/// Created by a field initializer, so it already exists when the constructor body passes
		/// its parameter sets to the children.
		/// </summary>
		DetailsViewModel DetailsViewModel = new DetailsViewModel();

		public DetailsView()
		{
			InitializeComponent();
			// These assignments must follow InitializeComponent, which creates the named child
			// controls.
			MonitoringParameters.BasicParameters = DetailsViewModel.BasicParameters;
			MonitoringParameters.BasicOutputTrimConfigParameters = DetailsViewModel.BasicOutputTrimConfigParameters;
			InformationParameters.BasicParameters = DetailsViewModel.StaticParameters;
			BasicConfigurationParameters.BasicParameters = DetailsViewModel.ConfigurableParameters;
		}

		#region PROPERTY GSETTERS AND SETTERS
		/// <summary>
		/// Holds the header text of the selected tab, set in TabControl_SelectionChanged.
		/// </summary>
		public String ActiveCaseDetailTab { get; set; }

		/// <summary>
		/// Reads or writes the configurable set's write-poll flag. With no set, the getter returns
		/// false and the setter is ignored; the flag properties below follow the same pattern on
		/// their own sets.
		/// </summary>
		public Boolean IsWriteConfigPolled
		{
			get
			{
				Boolean isPollEnabled = false;
				if(DetailsViewModel.ConfigurableParameters != null)
				{
					isPollEnabled = DetailsViewModel.ConfigurableParameters.IsWritePolled;
				}

				return isPollEnabled;
			}
			set
			{
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					DetailsViewModel.ConfigurableParameters.IsWritePolled = value;
				}
			}
		}

		/// <summary>
		/// Same pattern on the output-trim set, whose flag is separate from the configurable set's
		/// write-poll flag.
		/// </summary>
		public Boolean IsWriteOutputTrimConfigPolled
		{
			get
			{
				Boolean isPollEnabled = false;
				if (DetailsViewModel.BasicOutputTrimConfigParameters != null)
				{
					isPollEnabled = DetailsViewModel.BasicOutputTrimConfigParameters.IsWritePolled;
				}

				return isPollEnabled;
			}
			set
			{
				if (DetailsViewModel.BasicOutputTrimConfigParameters != null)
				{
					DetailsViewModel.BasicOutputTrimConfigParameters.IsWritePolled = value;
				}
			}
		}

		public Boolean IsAddressUpdateEnable
		{
			get
			{
				Boolean isEnabled = false;
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					isEnabled = DetailsViewModel.ConfigurableParameters.IsAddressUpdateEnable;
				}
				return isEnabled;
			}
			set
			{
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					DetailsViewModel.ConfigurableParameters.IsAddressUpdateEnable = value;
				}
			}
		}

		public Boolean IsBaudRateUpdateEnable
		{
			get
			{
				Boolean isEnabled = false;
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					isEnabled = DetailsViewModel.ConfigurableParameters.IsBaudRateUpdateEnable;
				}
				return isEnabled;
			}
			set
			{
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					DetailsViewModel.ConfigurableParameters.IsBaudRateUpdateEnable = value;
				}
			}
		}

		public Boolean IsAdvanceWriteConfigEnabled
		{
			get
			{
				Boolean isEnabled = false;
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					isEnabled = DetailsViewModel.ConfigurableParameters.IsAdvanceConfigUpdateEnable;
				}
				return isEnabled;
			}
			set
			{
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					DetailsViewModel.ConfigurableParameters.IsAdvanceConfigUpdateEnable = value;
				}
			}
		}


		public Boolean IsReadConfigPolled
		{
			get
			{
				Boolean isPollEnabled = false;
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					isPollEnabled = DetailsViewModel.ConfigurableParameters.IsReadPolled;
				}

				return isPollEnabled;
			}
			set
			{
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					DetailsViewModel.ConfigurableParameters.IsReadPolled = value;
				}
			}
		}

		public Boolean IsReadOutputTrimConfigPolled
		{
			get
			{
				Boolean isPollEnabled = false;
				if (DetailsViewModel.BasicOutputTrimConfigParameters != null)
				{
					isPollEnabled = DetailsViewModel.BasicOutputTrimConfigParameters.IsReadPolled;
				}

				return isPollEnabled;
			}
			set
			{
				if (DetailsViewModel.BasicOutputTrimConfigParameters != null)
				{
					DetailsViewModel.BasicOutputTrimConfigParameters.IsReadPolled = value;
				}
			}
		}

		public Boolean IsAppOnline
		{
			get
			{
				if (DetailsViewModel != null)
					return DetailsViewModel.IsAppOnline;
				else
					return false;
			}
			set
			{
				if (DetailsViewModel != null)
					DetailsViewModel.IsAppOnline = value;
				else
					DetailsViewModel.IsAppOnline = false;
			}
		}

        #endregion

        /// <summary>
        /// Sets the input-reading enhancement flag on the basic parameters that the monitoring
        /// control shows.
        /// </summary>
        public void SetEnableEnhancement(bool enable)
        {
			if (DetailsViewModel != null)
				DetailsViewModel.BasicParameters.EnableInputReadingEnhancement = enable;
		}

		/// <summary>
		/// Forwards the status text to the configuration control; the empty default is passed
		/// unchanged, as in the address and baud-rate variants.
		/// </summary>
		public void UpdateConfigurationStatusString(String failString = "")
		{
			BasicConfigurationParameters.UpdateStatusString(failString);
		}


		public void UpdateAddressStatusString(String failString = "")
		{
			BasicConfigurationParameters.UpdateAddressStatusString(failString);
		}

		public void UpdateBaudRateStatusString(String failString = "")
		{
			BasicConfigurationParameters.UpdateBaudRateStatusString(failString);
		}

        /// <summary>
        /// Selects the tab item that matches the enum value; any other value leaves the selection
        /// unchanged, and errors propagate to the caller.
        /// </summary>
        public void ChangeDetailTab(DetailTab detailTab)
		{
			try
			{
				if (detailTab == DetailTab.Monitoring)
					mainTabControl.SelectedItem = tabMonitoring;
				else if (detailTab == DetailTab.Information)
					mainTabControl.SelectedItem = tabInformation;
				else if (detailTab == DetailTab.BasicConfig)
					mainTabControl.SelectedItem = tabConfiguration;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

        /// <summary>
        /// Runs the configurable set's verification; it is skipped when no set exists, and
        /// exceptions are rethrown to the caller. The address and baud-rate variants below behave
        /// the same way.
        /// </summary>
        public void ExecuteConfigVerification()
		{
			try
			{
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					DetailsViewModel.ConfigurableParameters.ExecuteConfigVerification();
				}
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}

        public void ExecuteAddressUpdateVerification()
		{
			try
			{
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					DetailsViewModel.ConfigurableParameters.ExecuteAddressUpdateVerification();
				}
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}

        public void ExecuteBaudRateUpdateVerification()
		{
			try
			{
				if (DetailsViewModel.ConfigurableParameters != null)
				{
					DetailsViewModel.ConfigurableParameters.ExecuteBaudRateUpdateVerification();
				}
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}

        /// <summary>
        /// Copies the first nine labels onto monitoring temperature labels 0 to 8. Fewer than nine
        /// labels, or no basic parameter set, changes nothing. Extra entries match no case: a list
        /// of 12 sets labels 0 to 8 and ignores items 9 to 11.
        /// </summary>
        public void UpdateTemperatureLabel(List<String> TempLabels)
        {
            try
            {
				if (TempLabels !=null)
                {
					if (TempLabels.Count>=9)
                    {
						if (MonitoringParameters.BasicParameters != null)
						{
							for (int i=0; i<TempLabels.Count; i++)
                            {
								switch (i)
								{
									case 0:
										MonitoringParameters.BasicParameters.Temperature0Label = TempLabels[i];
										break;
									case 1:
										MonitoringParameters.BasicParameters.Temperature1Label = TempLabels[i];
										break;
									case 2:
										MonitoringParameters.BasicParameters.Temperature2Label = TempLabels[i];
										break;
									case 3:
										MonitoringParameters.BasicParameters.Temperature3Label = TempLabels[i];
										break;
									case 4:
										MonitoringParameters.BasicParameters.Temperature4Label = TempLabels[i];
										break;
									case 5:
										MonitoringParameters.BasicParameters.Temperature5Label = TempLabels[i];
										break;
									case 6:
										MonitoringParameters.BasicParameters.Temperature6Label = TempLabels[i];
										break;
									case 7:
										MonitoringParameters.BasicParameters.Temperature7Label = TempLabels[i];
										break;
									case 8:
										MonitoringParameters.BasicParameters.Temperature8Label = TempLabels[i];
										break;

								}
							}
						}
					}
				}
            }
            catch(Exception ex)
            {
				throw ex;
            }
        }

        /// <summary>
        /// Refreshes values only while the monitoring tab is selected, passing each non-null
        /// command from the shared case command service to the single-command overload; the other
        /// tabs do nothing here.
        /// </summary>
        public void RefreshDisplay()
		{
			try
			{
				if (mainTabControl.SelectedItem == tabMonitoring)
				{
					if (Services.MainCommandServices.CaseCommandService != null)
					{
						if (Services.MainCommandServices.CaseCommandService.MonitoringCommands != null)
						{
							foreach (var command in Services.MainCommandServices.CaseCommandService.MonitoringCommands)
							{
								if (command != null)
								{
									RefreshDisplay(command);
								}
							}
						}
					}
				}
				else if (mainTabControl.SelectedItem == tabConfiguration)
				{
					//EVENT IS RUNNING IN BACKGROUND
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Passes a command to the basic parameters only when its register lies in 0 to 0xFF; for
		/// example, 0x3A is applied while 0x100 is ignored.
		/// </summary>
		public void RefreshDisplay(Command command)
		{
			try
			{
				if (command != null)
				{
					if (command.Register >= 0 && command.Register <= 0xFF)
					{
						DetailsViewModel.BasicParameters.RefreshParameters(command);
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Reloads the information tab's static values when that set exists.
		/// </summary>
		public void RefreshStaticInformation()
		{
			try
			{
				if (DetailsViewModel != null)
				{
					if (DetailsViewModel.StaticParameters != null)
					{
						DetailsViewModel.StaticParameters.RefreshStaticInformation();
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Both child controls are flagged as running a back-end event while the four refreshes
		/// run, and the flag is cleared afterwards. If a refresh throws, the clearing line is
		/// skipped and the flags stay true when the exception reaches the caller.
		/// </summary>
		public void RefreshConfigurableParameters()
		{
			try
			{
				if (DetailsViewModel != null)
				{
					if (DetailsViewModel.ConfigurableParameters != null)
					{
						MonitoringParameters.IsBackEndEventRunning = BasicConfigurationParameters.IsBackEndEventRunning = true;
						DetailsViewModel.BasicOutputTrimConfigParameters.RefreshOutputTrimConfigParameters();
						DetailsViewModel.ConfigurableParameters.RefreshCompensationType();
						DetailsViewModel.ConfigurableParameters.RefreshParameters();
						DetailsViewModel.ConfigurableParameters.RefreshAdvanceConfigParameters();
						MonitoringParameters.IsBackEndEventRunning = BasicConfigurationParameters.IsBackEndEventRunning = false;
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Lets the configuration control update its summary text once reading the configuration
		/// has finished.
		/// </summary>
		public void ReadConfigRefreshSummaryDisplay()
		{
			try
			{
				BasicConfigurationParameters.UpdateStringAfterReadConfigurationCompleted();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Refreshes only the output-trim set, from one command. It runs only when the configurable
		/// set exists, and only the monitoring control, which shows the output-trim set, is flagged
		/// during the refresh.
		/// </summary>
		public void RefreshOutputTrimConfigParametersOnly(Command tempCommand)
        {
			try
			{
				if (DetailsViewModel != null)
				{
					if (DetailsViewModel.ConfigurableParameters != null)
					{
						MonitoringParameters.IsBackEndEventRunning = true;
						DetailsViewModel.BasicOutputTrimConfigParameters.RefreshOutputTrimConfigParameters(tempCommand);
						MonitoringParameters.IsBackEndEventRunning = false;
					}
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Sets the configurable set's success flag directly with no null check, so a missing set
		/// throws to the caller.
		/// </summary>
		public void OverrideWriteConfigurationUpdateStatus(bool isSuccessFul)
        {
			try
			{
				DetailsViewModel.ConfigurableParameters.IsUpdateSuccessful = isSuccessFul;
			}
			catch (Exception ex)
			{
				throw ex;
			}
        }

		/// <summary>
		/// Resets change tracking in the configuration control first, then in the monitoring
		/// control.
		/// </summary>
		public void InitializedBasicConfigurationChangeFlags()
        {
			try
			{
				BasicConfigurationParameters.InitializedChangeFlag();
				MonitoringParameters.InitializedChangeFlag();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Resets the output-trim change flags held by the monitoring control.
		/// </summary>
		public void ResetOutputTrimChangesFlags()
		{
			try
			{
				MonitoringParameters.ResetOutputTrimChangesFlags();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Stores the new tab's header text before notifying subscribers, so handlers of
		/// TabSelectionChanged can read ActiveCaseDetailTab.
		/// </summary>
		private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ActiveCaseDetailTab = (mainTabControl.SelectedItem as TabItem).Header.ToString();
			OnTabSelectionChanged(sender, e);
		}

		private void MonitoringParameters_Loaded(object sender, RoutedEventArgs e)
		{

		}
	}
}
