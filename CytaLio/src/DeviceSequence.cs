/*
 * Holds one step of a device scan: selected flag, register, slave address, access kind and delay.
 */
namespace CytaLio
{
    /// <summary>
    /// Scan Device Sequence Container
    /// </summary>
    public class DeviceSequence
    {
        public bool Select { get; set; }
        public ushort Registers { get; set; }
        public byte DeviceAddress { get; set; }
        public CommandSequence.Access Transaction { get; set; }
        public int Delay { get; set; }
    }
}
