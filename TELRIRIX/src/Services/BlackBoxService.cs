using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CytaLio;

namespace TELRIRIX.Services
{
    /// <summary>
    /// Reads the PSU's black box: selects the page, reads the black-box block and gives each
    /// parameter of the active device its words, by Offset and Lenght, decoded by its command.
    /// </summary>
    public class BlackBoxService
    {
        #region Properties
        public List<BlackBoxParameter> BlackBoxParameters { get; private set; } = new List<BlackBoxParameter>();
        /// <summary>
        /// The black-box page to read.
        /// </summary>
        public int Page { get; set; }
        /// <summary>
        /// Set to read; cleared once the read has been shown.
        /// </summary>
        public bool IsPolled { get; set; }
        /// <summary>
        /// Set when a read has ended; no read runs until it is cleared.
        /// </summary>
        public bool IsComplete { get; set; }
        public bool IsError { get; private set; }
        public string ErrorMessage { get; private set; } = "";
        #endregion

        #region Methods
        /// <summary>
        /// The active device's black-box parameters, each tied to a copy of its reference command.
        /// </summary>
        public void InitializeBlackBoxParameter()
        {
            Device device = CommandGenerator.ActiveDevice;
            if (device == null)
                return;
            device.GenerateConfigurationForBlackBox();
            device.BlackBoxParameters.ForEach(parameter => parameter.ExtractCommandReferenceFromDeviceCommandList(device));
            BlackBoxParameters = device.BlackBoxParameters;
        }

        /// <summary>
        /// One read of the selected page; the error, if any, is in IsError and ErrorMessage.
        /// </summary>
        public void ExecuteBlackBoxData(BackgroundWorker worker)
        {
            if (IsComplete)
                return;

            PSUCommandService service = MainCommandServices.CaseCommandService;
            service.SetBlackboxPage(Page);
            service.ExecuteBlackboxData();
            List<ushort> values;
            service.ReadUpdatedBlackBoxData(out values);

            IsError = service.IsError || values.Count == 0;
            ErrorMessage = IsError ? service.ErrorMessage : "";
            if (!IsError)
            {
                foreach (BlackBoxParameter parameter in BlackBoxParameters)
                {
                    parameter.RawData = values.Skip(parameter.Offset).Take(parameter.Lenght / 2).ToArray();
                    parameter.ConvertData();
                }
            }
            IsComplete = true;
            worker?.ReportProgress(100);
        }
        #endregion
    }
}
