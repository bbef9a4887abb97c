// Stand-in for the DoubleUpDown of the Extended WPF Toolkit (Xceed.Wpf.Toolkit), which no
// package registry here serves: a text box whose text is read as a number no less than Minimum.
using System;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class DoubleUpDown : TextBox
    {
        public string FormatString { get; set; }

        public double Minimum { get; set; } = double.MinValue;

        public double? Value
        {
            get { return double.TryParse(Text, out double value) ? Math.Max(value, Minimum) : (double?)null; }
            set { Text = value?.ToString(FormatString); }
        }
    }
}
