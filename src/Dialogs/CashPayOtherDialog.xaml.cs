/*
 * Lets the cashier pick a payment type, loaded for the given org, and enter an amount that starts
 * at zero. OK or Cancel comes back through DialogResult, and the caller then reads SumPay and
 * TypeOtherPaid.
 */
using System;
using System.Windows;
using Expert.Kassa.Services;
using Expert.Kassa.Types;

namespace Expert.Kassa.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для CashPayOtherDialog.xaml
    /// </summary>
    public partial class CashPayOtherDialog : Window, IDisposable
    {
        public decimal SumPay { get { return Convert.ToDecimal(sumPayTextBox.Value); } }
        /// <summary>
        /// Null when the combo box is missing or its selected value is not a TypeOtherPaid, which
        /// includes the case where nothing is selected.
        /// </summary>
        public TypeOtherPaid TypeOtherPaid { get { return ( typeOtherComboBox != null) ? typeOtherComboBox.SelectedValue as TypeOtherPaid : null; } }

        public CashPayOtherDialog(int org)
        {
            InitializeComponent();

            var list = MelviNia.GetListTypeOtherPaid(WebTokensWorker.CheckToken(), org);
            // If the list is null, the combo box gets no items and the totals keep whatever the
            // XAML sets.
            if (list != null)
            {
                typeOtherComboBox.ItemsSource = list.Data;

                itogTextBox.Text =  0.ToString("0.00");
                sumPayTextBox.Value = 0;
                typeOtherComboBox.Focus();
            }
        }

        public void Dispose()
        {
            
        }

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
