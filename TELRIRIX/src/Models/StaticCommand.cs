/*
 * Names the PSU's static information registers so that code can pick a register by name instead of
 * by its bare number.
 */
namespace TELRIRIX.Models
{
    /// <summary>
    /// Static information registers, by the low byte of their register in the device
    /// configuration (DeviceConfiguration.xml).
    /// </summary>
    public enum StaticCommand : byte
    {
        MODEL_ID = 0,
        Model = 2,
        ManufacturingLocation = 12,
        ManufacturingDate = 22,
        SerialNumber = 26,
        HWRevision = 36,
        FWRevision = 38,
        MfrVoutMin = 40,
        MfrVoutMax = 41,
        MfrIoutMax = 42,
        MfrPoutMax = 43,
        VoutMax = 44,
        PoutMax = 45,
        OTFaultLimit = 46,
        OTFaultResponse = 47,
        OTWarnLimit = 48,
        OTWarnResponse = 49,
        VoutOVFaultSettings = 50,
        IocpSettings = 51,
        IOActiveLevelLogic = 52,
        LoadType = 53,
        AnalogFilterEnable = 54,
        /// <summary>
        /// Values are not consecutive: gaps such as 2 to 12 or 54 to 60 leave numbers unnamed, so
        /// casting an arbitrary byte to this enum can give a value with no name.
        /// </summary>
        OperationTimeTotal = 60,
        OperationTimePresent = 62,
        HistoryData = 64,
        FaultConfig = 65
    }
}
