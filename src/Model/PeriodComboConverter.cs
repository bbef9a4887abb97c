/*
 * Turns a bound boolean into a font weight for the period combo box: true gives FontCurrentPeriod,
 * false gives DefaultPeriod, and ConvertBack just returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Expert.Kassa.Model
{
     //Конвертер шрифта комбобокса выбора периода
     class PeriodComboConverter:IValueConverter
    {
        public FontWeight FontCurrentPeriod { get; set; }
        public FontWeight DefaultPeriod { get; set; }

        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool; a null or a value of another type throws on this
            // cast.
            if ((bool)value)
            {
                return FontCurrentPeriod;
            }
            return DefaultPeriod;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
