/*
 * Picks a background brush from two bound integers: one brush when they are equal, another when
 * the first exceeds a nonzero second, otherwise the default.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Expert.Kassa.Model
{
    //Конветер фона
    public class BackgroundConverter : IMultiValueConverter
    {
        public Brush HighlightBrushEqual { get; set; }
        public Brush HighlightBrushNotEqual { get; set; }
        public Brush DefaultBrush { get; set; }
        public object Convert(object[] value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value[0] == (int)value[1])
            {
                return HighlightBrushEqual;
            }

            // A zero second value is excluded, so 5 against 0 gets DefaultBrush while 5 against 3
            // gets HighlightBrushNotEqual; 0 against 0 already matched as equal above.
            if ((int)value[0] > (int)value[1] && (int)value[1] != 0)
            {
                return HighlightBrushNotEqual;
            }

            return DefaultBrush;
        }

        public object[] ConvertBack(object value, Type[] targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
