#region

using System.Windows;
using System.Windows.Controls;
using Expert.Kassa.Dialogs;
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
        /// The menu items are bound to the commands of CashCardViewModel, the DataContext.
        /// </summary>
        public CashCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The selected row reaches the view model through the SelectedItem binding; this handler
        /// does nothing.
        /// </summary>
        private void cashListDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
