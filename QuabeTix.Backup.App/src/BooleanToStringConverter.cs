/*
 * Turns the string "true" into "Correcto" and any other string, including null, into "Error".
 * Converting back gives "true" only for "Correcto" and "false" for anything else.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuabeTix.Backup.App
{
    /// <summary>
    /// Converts a "true"/"false" string into "Correcto" or "Error" and back
    /// </summary>
    /// 
    public class BooleanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string makes this cast throw.
            string isCorrect = (string)value;
            return isCorrect == "true" ? "Correcto" : "Error";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string isCorrect = (string)value;
            return isCorrect == "Correcto" ? "true" : "false";
        }

    }
}
