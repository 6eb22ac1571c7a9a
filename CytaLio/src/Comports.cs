/*
 * Holds the serial settings for one port. Communication.InitializedRS485 copies them onto its
 * SerialPort, and DataCom.SetDevice gives them to the serial device and copies TimeRWIntervalms
 * into DataCom. Each constructor fills defaults: 115200 baud, 8 data bits, even parity, one stop
 * bit, 1000 ms timeouts, a 10 ms interval and a nine-slot UnitsInfo array. Every property setter
 * except UnitsInfo raises PropertyChanged with its own name, so bound views update when a value is
 * assigned.
 */
using System.ComponentModel;
using System.IO.Ports;
using CytaLio.XDb;

namespace CytaLio
{
    /// <summary>
    /// Serial port communication configuration container
    /// </summary>
    public class Comports : XDbBase, INotifyPropertyChanged
    {
        /// <summary>
        /// These backing fields are written directly by the constructors, so building an instance
        /// raises no PropertyChanged.
        /// </summary>
        string _PortName;
        int _Baudrate;
        int _DataBits;
        Parity _PortParity;
        StopBits _PortStopBits;
        int _WriteTimeOut;
        int _ReadTimeOut;
        int _TimeRWIntervalms;

        /// <summary>
        /// The port name starts as an empty string and has to be set before InitializedRS485 can
        /// open a port.
        /// </summary>
        public Comports()
        {
            _PortName = "";
            _Baudrate = 115200;
            _DataBits = 8;
            _PortParity = System.IO.Ports.Parity.Even;
            _PortStopBits = System.IO.Ports.StopBits.One;
            // The nine UnitInformation elements start as null, so callers must create each entry
            // before they read its fields.
            UnitsInfo = new UnitInformation[9];
            _ReadTimeOut = 1000;
            _WriteTimeOut = 1000;
            _TimeRWIntervalms = 10;
        }
        /// <summary>
        /// Uses the same defaults as the parameterless constructor, with only the port name
        /// supplied.
        /// </summary>
        public Comports(string portName)
        {
            _PortName = portName;
            _Baudrate = 115200;
            _DataBits = 8;
            _PortParity = System.IO.Ports.Parity.Even;
            _PortStopBits = System.IO.Ports.StopBits.One;
            UnitsInfo = new UnitInformation[9];
            _ReadTimeOut = 1000;
            _WriteTimeOut = 1000;
            _TimeRWIntervalms = 10;
        }
        /// <summary>
        /// Only the five framing values come from the caller; the timeouts and the read/write
        /// interval still take their defaults.
        /// </summary>
        public Comports(string portName, int baudRate, int databits, Parity parity, StopBits stopBits)
        {
            _PortName = portName;
            _Baudrate = baudRate;
            _DataBits = databits;
            _PortParity = parity;
            _PortStopBits = stopBits;
            UnitsInfo = new UnitInformation[9];
            _ReadTimeOut = 1000;
            _WriteTimeOut = 1000;
            _TimeRWIntervalms = 10;
        }

        public string PortName
        {
            get { return _PortName; }
            set
            {
                _PortName = value;
                // The null check skips raising the event when there are no subscribers. The event
                // is raised on every assignment, even when the value is unchanged.
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("PortName"));
            }
        }

        public int Baudrate
        {
            get { return _Baudrate; }
            set
            {
                _Baudrate = value;
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("Baudrate"));
            }
        }

        public int DataBits
        {
            get { return _DataBits; }
            set
            {
                _DataBits = value;
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("DataBits"));
            }
        }

        public Parity PortParity
        {
            get { return _PortParity; }
            set
            {
                _PortParity = value;
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("PortParity"));
            }
        }

        public StopBits PortStopBits
        {
            get { return _PortStopBits; }
            set
            {
                _PortStopBits = value;
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("PortStopBits"));
            }
        }

        /// <summary>
        /// This auto-property raises no PropertyChanged, so a view bound to it is not told when the
        /// array is replaced.
        /// </summary>
        public UnitInformation[] UnitsInfo
        {
            get; set;
        }

        /// <summary>
        /// The value is in milliseconds and InitializedRS485 copies it to SerialPort.WriteTimeout.
        /// A change has no effect on a port that is already open until it is reopened.
        /// </summary>
        public int WriteTimeOut
        {
            get { return _WriteTimeOut; } 
            set
            {
                _WriteTimeOut = value;
                if (null != PropertyChanged)
                    PropertyChanged(this,new PropertyChangedEventArgs("WriteTimeOut"));
            }
        }
        /// <summary>
        /// The value is in milliseconds and becomes SerialPort.ReadTimeout when the port is opened.
        /// It bounds how long each byte read in Communication.Read may wait.
        /// </summary>
        public int ReadTimeOut
        {
            get { return _ReadTimeOut; }
            set
            {
                _ReadTimeOut = value;
                if (null != PropertyChanged)
                    PropertyChanged(this,new PropertyChangedEventArgs("ReadTimeOut"));
            }
        }
        /// <summary>
        /// Time delay between Read and Write ( Receive and Response )
        /// </summary>
        public int TimeRWIntervalms
        {
            get { return _TimeRWIntervalms; }
            set
            {
                // DataCom.SetDevice copies this into DataCom.TimeRWIntervalms, but only at that
                // moment; later changes are not picked up.
                _TimeRWIntervalms = value;
                if (null != PropertyChanged)
                    PropertyChanged(this, new PropertyChangedEventArgs("TimeRWIntervalms"));
            }
        }

        /// <summary>
        /// All the notifying setters raise this event, each passing the name of its property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

    }
}
