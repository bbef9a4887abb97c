/*
 * Prefills a cash payment dialog with the account's legal debt, lets the amount be edited, and
 * reports OK or Cancel through DialogResult.
 */
using System;
using System.Windows;
using Expert.Kassa.Types;

namespace Expert.Kassa.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для CashPayLegalDialog.xaml
    /// </summary>
    public partial class CashPayLegalDialog : Window, IDisposable
    {
        /// <summary>
        /// Converts the edited value to decimal on each access, so read it after the dialog closes.
        /// </summary>
        public decimal SumPay { get { return Convert.ToDecimal(sumPayTextBox.Value); } }

        public CashPayLegalDialog(AccountInfoData accountInfo)
        {
            InitializeComponent();

            itogTextBox.Text = accountInfo.Data.Legal_debt.ToString("0.00");
            sumPayTextBox.Value = Convert.ToDouble(accountInfo.Data.Legal_debt);
            // Focus goes to the amount so the cashier can change it at once.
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
