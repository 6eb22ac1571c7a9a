using System.Xml.Serialization;

namespace CytaLio
{
    /// <summary>
    /// Unit management region
    /// </summary>
    public class UnitInformation
    {
        /// <summary>
        /// Default Constructor with blank port assignment 
        /// </summary>
        public UnitInformation()
        {
            // "SELECT" marks a unit that has no port chosen yet.
            IsUnitActive = false;
            PortAssignment = "SELECT";
            // Both arrays hold one entry per slot, eight slots. They are XmlIgnore, so after
            // deserialization they are the fresh eight-entry arrays from this constructor.
            ModuleStatusData = new short[8];
            DetectedModules = new bool[8];
        }
        /// <summary>
        /// Constructor with port assignment parameter
        /// </summary>
        /// <param name="portAssignment">Port assignment for the unit in the product</param>
        /// <param name="isUnitActive">Is the unit active or not</param>
        public UnitInformation(string portAssignment, bool isUnitActive)
        {
            IsUnitActive = isUnitActive;
            PortAssignment = portAssignment;
            ModuleStatusData = new short[8];
            DetectedModules = new bool[8];
        }

        /// <summary>
        /// Is the unit active or not
        /// </summary>
        public bool IsUnitActive { get; set; }

        /// <summary>
        /// Port assignment for the unit in the product
        /// </summary>
        public string PortAssignment { get; set; }

        /// <summary>
        /// Data that represent PSU status for all 8 slot, each slot occupies 2 bytes
        /// </summary>
        [XmlIgnore]
        public short[] ModuleStatusData { get; set; }

        /// <summary>
        /// To check which slot is having PSU connected
        /// </summary>
        [XmlIgnore]
        public bool[] DetectedModules { get; set; }
    }
}
