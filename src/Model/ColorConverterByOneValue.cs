/*
 * Maps a single bound integer to a brush: exactly 1 gives DefaultBrush, and any other value gives
 * HighlightBrush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Expert.Kassa.Model
{
    //Конвертер фона одно значения
    public class ColorConverterByOneValue : IValueConverter
    {
        public Brush HighlightBrush { get; set; }
        public Brush DefaultBrush { get; set; }
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
           // The value must be a boxed int; 0, 2 or -1 all fall through to HighlightBrush.
           if ((int)value == 1)
                return DefaultBrush;
           return HighlightBrush;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
