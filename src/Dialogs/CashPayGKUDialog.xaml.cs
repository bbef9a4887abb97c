/*
 * Prefills a cash payment dialog with the account balance, lets the amount be edited, and reports
 * OK or Cancel through DialogResult.
 */
using System;
using System.Windows;
using Expert.Kassa.Types;

namespace Expert.Kassa.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для CashPayGKUDialog.xaml
    /// </summary>
    public partial class CashPayGKUDialog : Window , IDisposable
    {
        /// <summary>
        /// Read this after the dialog closes, because it converts the edited value to decimal on
        /// each access.
        /// </summary>
        public decimal SumPay { get { return Convert.ToDecimal(sumPayTextBox.Value); } }

        public CashPayGKUDialog( AccountInfoData accountInfo)
        {
            InitializeComponent();

            // Shown with two decimals, so 1234.5 appears as 1234.50.
            itogTextBox.Text =  accountInfo.Data.Balance.ToString("0.00");
            sumPayTextBox.Value = Convert.ToDouble( accountInfo.Data.Balance);
            sumPayTextBox.Focus();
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
