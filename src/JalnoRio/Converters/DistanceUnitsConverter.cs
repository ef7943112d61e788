/*
 * Turns a distance unit value into a Czech unit label for display by matching the value's text.
 * ConvertBack passes the value through unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace JalnoRio.Converters
{
    /// <summary>
    /// Konvertor pro zobrazování jednotek vzdálenosti v mapových prvcích
    /// </summary>
    [ValueConversion(typeof(object), typeof(object))]
    public class DistanceUnitsConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
                // Matching uses the value's ToString text and is case-sensitive, so an enum member
                // or a string with that exact name both match. Each returned label begins with a
                // space. Any other value is returned as is.
                if (value.ToString().Equals("Meters"))
                {
                    return " metrů";
                }
                else if (value.ToString().Equals("Kilometers"))
                {
                    return " kilometrů";
                }
                else return value;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
