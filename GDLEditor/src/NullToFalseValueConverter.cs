using System;
using System.Windows.Data;

namespace GDLEditor
{
    public class NullToFalseValueConverter : IValueConverter
    {
        /// <summary>
        /// Maps any non-null value to true, so controls are enabled only while an item is selected.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // return true if the value is not null or false if the value is null
            return (value != null);
        }

        /// <summary>
        /// Used only for one-way bindings; converting back is not supported.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
