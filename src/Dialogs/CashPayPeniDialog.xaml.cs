/*
 * Prefills a cash payment dialog with the account's penalty, lets the amount be edited, and
 * reports OK or Cancel through DialogResult.
 */
using System;
using System.Windows;
using Expert.Kassa.Types;

namespace Expert.Kassa.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для CashPayPeniDialog.xaml
    /// </summary>
    public partial class CashPayPeniDialog : Window, IDisposable
    {
        /// <summary>
        /// Converts the edited value to decimal on each access, so read it after the dialog closes.
        /// </summary>
        public decimal SumPay { get { return Convert.ToDecimal(sumPayTextBox.Value); } }

        public CashPayPeniDialog(AccountInfoData accountInfo)
        {
            InitializeComponent();

            itogTextBox.Text = accountInfo.Data.Penalty.ToString("0.00");
            sumPayTextBox.Value = Convert.ToDouble(accountInfo.Data.Penalty);
            sumPayTextBox.Focus();
        }

        public void Dispose()
        {

        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, and ShowDialog then
            // returns true.
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
