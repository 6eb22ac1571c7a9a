namespace TELRIRIX.Models.DeviceConfiguration
{
    /// <summary>
    /// State of a module in the case; only the type of PSUCommandService.ActiveModuleState.
    /// </summary>
    public class ModuleState
    {
    }
}
