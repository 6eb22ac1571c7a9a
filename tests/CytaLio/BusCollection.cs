using Xunit;

namespace Tests.CytaLio
{
    /// <summary>
    /// DataCom and Communication are static: tests that use them run one at a time.
    /// </summary>
    [CollectionDefinition("Bus", DisableParallelization = true)]
    public class BusCollection { }
}
