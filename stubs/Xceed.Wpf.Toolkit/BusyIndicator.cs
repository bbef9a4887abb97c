// Stand-in for the BusyIndicator of the Extended WPF Toolkit (Xceed.Wpf.Toolkit), which no
// package registry here serves. It only disables its content and shows the wait cursor while busy.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        private bool isBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                if (Content is UIElement element)
                {
                    element.IsEnabled = !value;
                }
                Cursor = value ? Cursors.Wait : null;
            }
        }
    }
}
