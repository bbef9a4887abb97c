/*
 * Asks how much to pay against an account's Duty_debt. It shows the debt, pre-fills the editable
 * amount with it, and exposes the entered amount as SumPay once OK or Cancel has set DialogResult.
 */
using Expert.Kassa.Types;
using System;
using System.Windows;

namespace Expert.Kassa.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для CashPayDutyDialog.xaml
    /// </summary>
    public partial class CashPayDutyDialog : Window, IDisposable
    {
        public CashPayDutyDialog(AccountInfoData accountInfo)
        {
            InitializeComponent();
            // Two decimals with the current culture's separator, e.g. a debt of 1234.5 is shown as
            // 1234.50.
            itogTextBox.Text = accountInfo.Data.Duty_debt.ToString("0.00");
            sumPayTextBox.Value = Convert.ToDouble(accountInfo.Data.Duty_debt);
            sumPayTextBox.Focus();
        }

        public void Dispose()
        {
        }

        //нажатие ок
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        //нажатие отмена
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        //Получаем значение для оплаты
        public decimal SumPay
        {
            get
            {
                // Meant to be read after the dialog closes; the box holds a double, which is
                // turned back into decimal here.
                return Convert.ToDecimal(sumPayTextBox.Value);
            }
        }
    }
}
