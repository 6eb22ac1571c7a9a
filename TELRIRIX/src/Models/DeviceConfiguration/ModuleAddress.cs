namespace TELRIRIX.Models.DeviceConfiguration
{
    /// <summary>
    /// Module slots, each value the high byte of that module's register addresses.
    /// </summary>
    public enum ModuleAddress : byte
    {
        Module1 = 1,
        Module2,
        Module3,
        Module4,
        Module5,
        Module6,
        Module7,
        Module8
    }
}
