using CytaLio;
using TELRIRIX.Models;

namespace TELRIRIX.Services.BackEnd_Services
{
    /// <summary>
    /// The PSU's fixed information, from its static information commands.
    /// </summary>
    public class PsuStaticParameters : IStaticParameters
    {
        /// <summary>
        /// Each static command as last read, by the low byte of its register; padding NULs and
        /// spaces are dropped.
        /// </summary>
        public void RefreshStaticInformation()
        {
            foreach (Command command in MainCommandServices.CaseCommandService?.StaticCommands ?? new System.Collections.Generic.List<Command>())
            {
                if (command.Data == null)
                    continue;
                string value = command.ActualData.Replace("\0", string.Empty).Trim();
                switch ((StaticCommand)(byte)command.Register)
                {
                    case StaticCommand.MODEL_ID: ModelID = value; break;
                    case StaticCommand.Model: Model = value; break;
                    case StaticCommand.ManufacturingLocation: ManufacturingLocation = value; break;
                    case StaticCommand.ManufacturingDate: ManufacturingDate = value; break;
                    case StaticCommand.SerialNumber: SerialNumber = value; break;
                    case StaticCommand.HWRevision: HWRevision = value; break;
                    case StaticCommand.FWRevision: FWRevision = value; break;
                }
            }
        }
    }
}
