/*
 * Exposes a register format's value as one untyped, settable object.
 */
namespace CytaLio.Registers
{
    public interface IDataFormat
    {
        object dataObject { get; set; }
    }
}
