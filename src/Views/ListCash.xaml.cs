#region

using System.Windows;
using System.Windows.Controls;
using Expert.Kassa.Dialogs;
using Expert.Kassa.Exceptions;
using Expert.Kassa.ExceptionTypes;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Xceed.Wpf.Toolkit;

#endregion

namespace Expert.Kassa.Views
{
    /// <summary>
    /// Логика взаимодействия для ListCash.xaml
    /// </summary>
    public partial class ListCash : UserControl
    {
        /// <summary>
        /// None of the menu items in the XAML has a Click handler, and nothing here fills the grid.
        /// </summary>
        public ListCash()
        {
            InitializeComponent();
        }
    }
}
