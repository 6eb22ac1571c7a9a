/*
 * Static WPF text-box event handlers that limit typed characters and move the caret around the
 * current culture's decimal separator. The two Allow methods take text composition events and
 * block input by setting Handled. MoveCaret reacts to text changes and HandleThousandSeparator to
 * key presses, and each reads and writes the sender's CaretIndex. All of them assume the sender is
 * a TextBox, and they share no state.
 */
using TELRIRIX.Services;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace TELRIRIX.Components
{
    public class baseControlFilter
    {
        
        public static void AllowDecimalValueOnly(object sender, TextCompositionEventArgs e)
        {
            try
            {
                TextBox txt = (TextBox)sender;
                Console.WriteLine("Triggered by " + txt.Name);
                Regex regex = new Regex("[^0-9]+");
                // Handled becomes true when the typed text has any character other than 0-9, which
                // stops it from being entered, so a decimal separator or minus sign is rejected
                // too.
                e.Handled = regex.IsMatch(e.Text);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void AllowHexaDecimalValueOnly(object sender, TextCompositionEventArgs e)
        {
            try
            {
                TextBox txt = (TextBox)sender;
                Console.WriteLine("Triggered by " + txt.Name);
                // Accepts 0-9 and a-f in either case, so typing "G" or "x" sets Handled and is
                // dropped.
                Regex regex = new Regex(@"[^0-9a-f]+", RegexOptions.IgnoreCase);
                e.Handled = regex.IsMatch(e.Text);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void MoveCaret(object sender, TextChangedEventArgs args)
        {
            TextBox tbox = sender as TextBox;

            if (args.Changes.Any())
            {
                // Only the first change in the event is used to place the caret.
                TextChange tc = args.Changes.First();

                int offsetAdj = 1; // a non-delete change => move right

                if (tc.AddedLength > 0)
                {
                    // Resulting lengths 5, 9, 13 and so on step the caret two places: inserting at
                    // offset 6 into text now 9 long puts the caret at 8.
                    if ((tbox.Text.Length > 4) && ((tbox.Text.Length % 4) == 1))
                        offsetAdj = 2;

                    tbox.CaretIndex = tc.Offset + offsetAdj;
                }
                else
                {
                    // With the caret already at 0, a delete leaves it where it is.
                    if (tbox.CaretIndex > 0)
                    {
                        offsetAdj = 0; // a delete change => stay left

                        // Remaining lengths 3, 7, 11 and so on pull the caret one further left: a
                        // delete at offset 4 leaving 7 characters sets the caret to 3.
                        if ((tbox.Text.Length > 2) && (((tbox.Text.Length + 2) % 4) == 1))
                            offsetAdj = -1;

                        tbox.CaretIndex = tc.Offset + offsetAdj;
                    }
                }
            }

            args.Handled = true;
        }

        public static void HandleThousandSeparator(object sender, KeyEventArgs e)
        {
            TextBox tbox = sender as TextBox;

            if (e.Key == Key.Back)
            {
                if (tbox.CaretIndex > 0)
                {
                    // Backspace just right of the decimal separator moves the caret over it and
                    // marks the key handled, so the separator is not deleted.
                    if (tbox.Text[tbox.CaretIndex - 1].ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                    {
                        tbox.CaretIndex = tbox.CaretIndex - 1;
                        e.Handled = true;
                    }
                }
            }

            if (e.Key == Key.Delete)
            {
                if (tbox.CaretIndex < tbox.Text.Length)
                {
                    // Delete mirrors this, stepping right over a separator at the caret.
                    if (tbox.Text[tbox.CaretIndex].ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                    {
                        tbox.CaretIndex = tbox.CaretIndex + 1;
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
