using TELRIRIX.Services.BackEnd_Services;

namespace TELRIRIX.ViewModels
{
    /// <summary>
    /// The Details tab's model: the readings, the output trim, the fixed information and the
    /// configuration of the PSU.
    /// </summary>
    public class DetailsViewModel
    {
        public PsuMonitoringParameters BasicParameters { get; } = new PsuMonitoringParameters();
        public PsuOutputTrimConfigParameters BasicOutputTrimConfigParameters { get; } = new PsuOutputTrimConfigParameters();
        public PsuStaticParameters StaticParameters { get; } = new PsuStaticParameters();
        public PsuConfigurableParameters ConfigurableParameters { get; } = new PsuConfigurableParameters();
        public bool IsAppOnline { get; set; }
    }
}
