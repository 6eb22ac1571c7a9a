/*
 * A WPF binding converter that shows a byte as two-digit uppercase hex and parses hex text back to
 * a byte.
 */
using System;
using System.Windows.Data;

namespace TELRIRIX.Models
{
    public class StringToByteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed byte: 10 gives "A", padded to "0A", and 255 gives "FF".
            return ((byte)value).ToString("X").PadLeft(2, '0');
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                string valueString = (string)value;

                if (!string.IsNullOrEmpty(valueString) && valueString.Length <= 4)
                {
                    try
                    {
                        // "1FF" passes the length check but overflows a byte, and HexNumber
                        // rejects a "0x" prefix, so both reach the catch.
                        return byte.Parse(valueString, System.Globalization.NumberStyles.HexNumber);
                    }
                    catch (Exception)
                    {
                        System.Windows.MessageBox.Show(string.Format("Error: {0} Value is out of range. Please try again.", valueString));
                    }
                }

            }

            // Empty text yields 0. Over-long or failed text leaves the source as it was; only a
            // parse failure shows a message.
            return string.IsNullOrEmpty(value as string) ? (object)(byte)0x00 : Binding.DoNothing;
        }
    }

}
