/*
 * Declares a byte-level link: setup, teardown, raw write and read, and a combined request-response
 * call, with failures reported through a bool and error text.
 */
namespace CytaLio.ComInterface
{
    public interface ICommInterface
    {
        bool Initialized();
        bool Write(byte[] WriteArray, ref int nbrWritten, ref string ErMsg);
        bool Read(ref byte[] response, ref string ErMsg);
        bool SendRequest(byte[] writeArray, ref byte[] readArray, ref string errorMessage, int timeIntervalms = 10);
        void Uninitialized();
        string ErrMEssage { get; set; }
        bool IsConnected { get; set; }
    }
    
}
