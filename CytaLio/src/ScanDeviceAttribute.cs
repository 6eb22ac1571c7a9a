namespace CytaLio
{
    /// <summary>
    /// Scanned device attribute container class
    /// </summary>
    public class ScanDeviceAttribute
    {
        /// <summary>
        /// Port assignment for the scanned device
        /// </summary>
        public string Comport { get; set; }
        /// <summary>
        /// Device modbus address
        /// </summary>
        public byte Address { get; set; }
        /// <summary>
        /// Display address in Hex format
        /// </summary>
        public string AddressHex
        {
            get
            {
                // ToString("X") drops the leading zero, so padding keeps two digits. Address 10
                // gives "0A", and 255 gives "FF".
                return Address.ToString("X").PadLeft(2,'0');
            }
        }
        /// <summary>
        /// Model id for the device
        /// </summary>
        public string ModelID { get; set; }
        /// <summary>
        /// Model name displayed on platform
        /// </summary>
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string MfrLocation { get; set; }
        public string MfrDate { get; set; }
        public string HWRevision { get; set; }
        public string FWRevision { get; set; }
        public string CalibrationDate { get; set; }
    }
}
