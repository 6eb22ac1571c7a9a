/*
 * Turns a progress bar's current value into a sweep angle in degrees, just under a full turn at
 * the top of its range.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TELRIRIX.Components
{
    public class ProgressToAngleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var currentValue = (double)values[0];
            var progressBar = values[1] as ProgressBar;

            // The angle is the value divided by the bar's range, times 359.999; for example, 50 on
            // a 0–100 bar gives 359.999 × 0.5 ≈ 180.
            return 359.999 * (currentValue / (progressBar.Maximum - progressBar.Minimum));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
