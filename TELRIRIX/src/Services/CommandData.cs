/*
 * Holds bindable command metadata that notifies listeners on each change, and a fixed bank of
 * 16-bit registers that GetDataBytes reads as a contiguous range and flattens into bytes, two per
 * register.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TELRIRIX.Services
{
    public class BaseCommandData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; with no subscribers the null-conditional
        /// call does nothing, and a null name is passed through unchanged.
        /// </summary>
        protected void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Properties

        private ushort m_Register = 0;
        public ushort Register
        {
            get { return m_Register; }
            // Every assignment raises the event, even when the new value equals the old one.
            set { m_Register = value; OnPropertyChanged(nameof(Register)); }
        }





        private string m_Name = string.Empty;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; OnPropertyChanged(nameof(Name)); }
        }

        private string m_Data = string.Empty;
        public string Data
        {
            get { return m_Data; }
            set { m_Data = value; OnPropertyChanged(nameof(Data)); }
        }

        private string m_Category = string.Empty;

        public string Category
        {
            get { return m_Category; }
            set { m_Category = value; OnPropertyChanged(nameof(Category)); }
        }


        #endregion
    }


    public class CommandDataServer
    {

        /// <summary>
        /// The bank has 255 registers, so valid addresses run from 0 to 254.
        /// </summary>
        public ushort[] DataStorage { get; set; } = new ushort[255]; // each address holds a 16 bit register
        // which means each address holds two bytes.
        // i.e. address 0 hold value: 0x1234, address in memory = [0x34] [0x12]

        public CommandDataServer(ushort extendedLocationAddress = 0)
        {
            ExtendedLocationAddress = extendedLocationAddress;
        }

        public ushort ExtendedLocationAddress { get; set; }

        public byte[] GetDataBytes(ushort startAddress, ushort dataLenght)
        {
            List<byte> data = new List<byte>();
            if (DataStorage != null)
            {
                // The sum is computed as int, so two large ushort values cannot wrap around.
                int endIndex = startAddress + dataLenght;
                // A range past the end returns an empty array rather than a partial one; start 250
                // with length 10 gives end 260 > 255, so nothing is read. A length of zero also
                // yields an empty array.
                if (endIndex <= DataStorage.Length)
                {

                    for (int i = startAddress; i < endIndex; i++)
                    {
                        ushort register = DataStorage[i];
                        byte lowByte = (byte)(register & 0xFF);
                        byte highByte = (byte)(register >> 8);
                        // The high byte goes out first, so register 0x1234 contributes 0x12 then
                        // 0x34.
                        data.Add(highByte);
                        data.Add(lowByte);

                    }
                }
            }
            return data.ToArray();
        }
    }
}
