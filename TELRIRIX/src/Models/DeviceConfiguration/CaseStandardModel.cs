namespace TELRIRIX.Models.DeviceConfiguration
{
    /// <summary>
    /// The standard model of the case; only the type of PSUCommandService.ActiveCaseModel.
    /// </summary>
    public class CaseStandardModel
    {
    }
}
