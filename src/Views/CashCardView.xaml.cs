#region

using System.Windows;
using System.Windows.Controls;
using Expert.Kassa.Dialogs;
using Expert.Kassa.Exceptions;
using Expert.Kassa.ExceptionTypes;
using Expert.Kassa.Types;
using Xceed.Wpf.Toolkit;

#endregion

namespace Expert.Kassa.Views
{
    /// <summary>
    ///     Логика взаимодействия для CashCardView.xaml
    /// </summary>
    public partial class CashCardView : UserControl
    {
        /// <summary>
        /// None of the menu items in the XAML has a Click handler, so they do nothing when clicked.
        /// </summary>
        public CashCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The handler is wired from the XAML and does nothing, so changing the selection has no
        /// effect.
        /// </summary>
        private void cashListDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
