/*
 * Lets the user pick a cashbox from the list MelviNia.GetKassaList returns when the window is
 * built, and exposes the choice through Cashbox after the dialog closes. A null list leaves the
 * combo empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Expert.Kassa.Services;
using Expert.Kassa.Types;

namespace Expert.Kassa.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для SelectKassaDialog.xaml
    /// </summary>
    public partial class SelectKassaDialog : Window, IDisposable
    {
        public Cashbox Cashbox
        {
            get { return (Cashbox)kassaNameCombo.SelectedItem; }
        }
        public SelectKassaDialog()
        {            
            InitializeComponent();

            DataCashboxes cashboxes = MelviNia.GetKassaList(WebTokensWorker.CheckToken());
            if (cashboxes != null)
            {
                this.kassaNameCombo.ItemsSource = cashboxes.Data;
            }
        }

        public void Dispose() { }

        /// <summary>
        /// Returns true even when no cashbox is chosen, and in that case Cashbox is null.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
