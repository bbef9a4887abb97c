/*
 * A modal window that builds a receipt for one account: it loads the account's balances, lets the
 * cashier add payment lines through separate sub-dialogs, totals those lines and works out change
 * from the amount tendered. The constructor fetches account data through MelviNia with a fresh
 * token. Each add handler opens a dialog and passes its result to AddPaid, then to ChangePaids,
 * which writes the new total into totalTextBox. The TextChanged handlers call SetRemainTextBoxText
 * to refill the change box. OkButton_Click checks that box and the total before setting
 * DialogResult, after which callers read Paids, Type, CashPaidSum and Description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Expert.Kassa.Types;
using Expert.Kassa.Services;
using System.Threading;
using System.Windows.Media;

namespace Expert.Kassa.Dialogs {
	/// <summary>
	/// Interaction logic for CheckDialog.xaml
	/// </summary>
	public partial class CheckDialog : Window, IDisposable {
		/// <summary>
		/// Bound to the grid in the constructor; as a BindingList, each Add and Remove shows up in
		/// the grid without a manual refresh.
		/// </summary>
		BindingList<CashPaid> paids;
		/// <summary>
		/// Stays null when the fetch returns null; it is still passed as is to the GKU, penalty,
		/// duty and legal dialogs.
		/// </summary>
		private AccountInfoData dataAccount;
		private Accounts account;
		private int org;

		/// <summary>
		/// Платежи
		/// </summary>
		public List<CashPaid> Paids {
			get {
				// Returns a new list, so changes to it do not reach the grid.
				return paids.ToList();
			}
		}

		/// <summary>
		/// Лицевой счет
		/// </summary>
		public long AccountId {
			get {
				return account.Id;
			}
		}
		/// <summary>
		/// ФЛС
		/// </summary>
		public long Fls {
			get {
				// Convert.ToInt64 throws a FormatException when Code is not a whole number.
				return Convert.ToInt64(account.Code);
			}
		}
		/// <summary>
		/// Название организации
		/// </summary>
		public string CompanyText {
			get {
				return account.Org_name;
			}
		}
		/// <summary>
		/// Адрес
		/// </summary>
		public string Address {
			get {
				return account.Address;
			}
		}
		/// <summary>
		/// Платежи
		/// </summary>
		public List<CashPaid> PaidsProperty {
			get {
				return Paids;
			}
		}

		TypeOperationPaid cash = new TypeOperationPaid("0", "Наличными");
		TypeOperationPaid nonCash = new TypeOperationPaid("1", "Картой");
		/// <summary>
		/// Filled in the constructor with cash at index 0 and card at index 1, so Type returns 0
		/// for cash and 1 for card.
		/// </summary>
		TypeOperationPaid[] data = new TypeOperationPaid[2];

		/// <summary>
		/// Тип платежа
		/// </summary>
		public int Type {
			get {
				// Would be -1 with no selection; the constructor selects index 0.
				return typeOperationPaidCombo.SelectedIndex;
			}
		}
		/// <summary>
		/// Сумма принятых средств
		/// </summary>
		public decimal CashPaidSum {
			get {
				// Convert.ToDecimal throws on an empty box, so this should be read after OK, which
				// rejects an empty or unparsable amount.
				return ConvertToDecimal(sumPayTextBox.Text);
			}
		}
		/// <summary>
		/// Итоговая сумма всех выбранных платежей
		/// </summary>
		public decimal CashTotalSum {
			get {
				return ConvertToDecimal(totalTextBox.Text);
			}
		}

		public string Description {
			get {
				return description.Text;
			}
		}

		public CheckDialog(Accounts account, int org) {
			// Must run before any named control is touched below.
			InitializeComponent();

			paids = new BindingList<CashPaid>();
			paidsDataGrid.ItemsSource = paids;

			this.account = account;
			this.org = org;

			data[0] = cash;
			data[1] = nonCash;
			typeOperationPaidCombo.ItemsSource = data;
			// Selecting cash raises SelectionChanged, but its handler only acts on card, so this
			// does not copy the total.
			typeOperationPaidCombo.SelectedIndex = 0;

			string CheckToken = WebTokensWorker.CheckToken();
			dataAccount = MelviNia.GetDataAccount(CheckToken, account.Id.ToString());

			// With no account data, the labels, colours and initial focus are all skipped.
			if(dataAccount != null) {

				nameOrgLabel.Content = account.Org_name;
				flsTextBox.Text = account.Code;
				addressTextBox.Text = account.Address;
				FIOTextBox.Text = account.Payer;
				GKULabelText.Content = dataAccount.Data.Balance;
				peniLabelText.Content = dataAccount.Data.Penalty;
				dutyDebtLabelText.Content = dataAccount.Data.Duty_debt;
				legalDebtLabelText.Content = dataAccount.Data.Legal_debt;
				itogLabelText.Content = dataAccount.Data.Itog;
				// A positive amount is a debt and shows red; zero or a credit shows green. The
				// same rule is used for each balance below.
				if(dataAccount.Data.Balance > 0) {
					GKULabelText.Foreground = new SolidColorBrush(Colors.Red);
				}
				else {
					GKULabelText.Foreground = new SolidColorBrush(Colors.Green);
				}

				if(dataAccount.Data.Penalty > 0) {
					peniLabelText.Foreground = new SolidColorBrush(Colors.Red);
				}
				else {
					peniLabelText.Foreground = new SolidColorBrush(Colors.Green);
				}

				if(dataAccount.Data.Duty_debt > 0) {
					dutyDebtLabelText.Foreground = new SolidColorBrush(Colors.Red);
				}
				else {
					dutyDebtLabelText.Foreground = new SolidColorBrush(Colors.Green);
				}

				if(dataAccount.Data.Legal_debt > 0) {
					legalDebtLabelText.Foreground = new SolidColorBrush(Colors.Red);
				}
				else {
					legalDebtLabelText.Foreground = new SolidColorBrush(Colors.Green);
				}

				if(dataAccount.Data.Itog > 0) {
					itogLabelText.Foreground = new SolidColorBrush(Colors.Red);
				}
				else {
					itogLabelText.Foreground = new SolidColorBrush(Colors.Green);
				}

				sumPayTextBox.Focus();
			}
		}

		/// <summary>
		/// Holds nothing to release; it lets the window sit in a using block.
		/// </summary>
		public void Dispose() {
		}

		#region Add paid functions

		/// <summary>
		/// удаление ранее добавленных выплат по типу выплаты
		/// </summary>
		private void RemovePaidByType(CashPaidType cashType, string typeName) {
			// SingleOrDefault throws if two lines match, but AddPaid always removes before it
			// adds, so each type and name pair occurs at most once.
			CashPaid paidToDelete = paids.SingleOrDefault((c) => {
				return c.Type == cashType && c.TypeName == typeName;
			});
			if(paidToDelete != null) {
				paids.Remove(paidToDelete);
			}
		}

		/// <summary>
		/// Static, so ids keep growing across every instance of this window; they only need to be
		/// unique within one list.
		/// </summary>
		private static int counterForListPaids = 0;

		/// <summary>
		/// удаление ранее добавленных выплат по id выплат
		/// </summary>
		private void RemovePaidById(int idCashPaid) {
			// Ids come from a counter that only increments, so at most one line matches.
			CashPaid paidToDelete = paids.SingleOrDefault((c) => {
				return c.IdCashPaid == idCashPaid;
			});
			if(paidToDelete != null) {
				paids.Remove(paidToDelete);
			}
		}

		/// <summary>
		/// paidType 1 is GKU, 2 is penalty, 3 is duty or legal costs (chosen by typeName), and 4 is
		/// other. Any other combination adds nothing. Adding the same type and name again replaces
		/// the earlier line: adding a penalty of 300 and then 500 leaves one line of 500.
		/// </summary>
		private void AddPaid(decimal cashPaidSum, int paidType, string typeName, int vat, int typeOtherPaid = 0) {
			if(paidType == 1) {
				RemovePaidByType(CashPaidType.PaidGKU, typeName);
				paids.Add(new CashPaid {
					IdCashPaid = ++counterForListPaids,
					Type = CashPaidType.PaidGKU,
					Source_type = -1,
					PaidSum = cashPaidSum,
					TypePaid = paidType,
					TypeName = typeName,
					Vat = vat
				});
			}
			else if(paidType == 2) {
				RemovePaidByType(CashPaidType.PaidPeni, typeName);
				paids.Add(new CashPaid {
					IdCashPaid = ++counterForListPaids,
					Type = CashPaidType.PaidPeni,
					Source_type = -1,
					PaidSum = cashPaidSum,
					TypePaid = paidType,
					TypeName = typeName,
					Vat = vat
				});
			}
			else if(paidType == 3 && typeName == "Гос. пошлина") {
				// Duty and legal services share PaidLegalCosts and differ by TypeName and
				// Source_type (1 and 2), so replacing one does not remove the other.
				RemovePaidByType(CashPaidType.PaidLegalCosts, typeName);
				paids.Add(new CashPaid {
					IdCashPaid = ++counterForListPaids,
					Type = CashPaidType.PaidLegalCosts,
					Source_type = 1,
					PaidSum = cashPaidSum,
					TypePaid = paidType,
					TypeName = typeName,
					Vat = vat
				});
			}
			else if(paidType == 3 && typeName == "Юр. услуги") {
				RemovePaidByType(CashPaidType.PaidLegalCosts, typeName);
				paids.Add(new CashPaid {
					IdCashPaid = ++counterForListPaids,
					Type = CashPaidType.PaidLegalCosts,
					Source_type = 2,
					PaidSum = cashPaidSum,
					TypePaid = paidType,
					TypeName = typeName,
					Vat = vat
				});
			}
			else if(paidType == 4) {
				RemovePaidByType(CashPaidType.PaidOther, typeName);
				paids.Add(new CashPaid {
					IdCashPaid = ++counterForListPaids,
					Type = CashPaidType.PaidOther,
					Source_type = -1,
					PaidSum = cashPaidSum,
					TypePaid = paidType,
					TypeName = typeName,
					TypeOtherPaid = typeOtherPaid,
					Vat = vat
				});
			}
		}
		/// <summary>
		/// Перезагрузка платежей и сумм
		/// </summary>
		private void ChangePaids() {
			// An empty list sums to 0 and shows "0.00". The "0.00" format uses the current
			// culture's separator, which ConvertToDecimal can read back.
			decimal sum = paids.Sum(c => c.PaidSum);
			totalTextBox.Text = sum.ToString("0.00");
			sumPayTextBox.Focus();
		}

		#endregion

		#region OnClickEvents 

		private void addGKUPaidButton_Click(object sender, RoutedEventArgs e) {
			// The token is fetched before the dialog opens and used for the distribution request.
			string CheckToken = WebTokensWorker.CheckToken();
			using(CashPayGKUDialog cashPayGKUDialog = new CashPayGKUDialog(dataAccount)) {
				if((bool)cashPayGKUDialog.ShowDialog()) {
					if(cashPayGKUDialog.SumPay > 0) {
						// The server splits the entered sum across services. Each service becomes
						// its own GKU line keyed by service name, so a new split replaces
						// same-named lines but keeps lines for services it does not mention.
						var _melviNiaDistribution = MelviNia.GetPaymentDistributions(CheckToken, AccountId, cashPayGKUDialog.SumPay);

						foreach(DistributedService item in _melviNiaDistribution.Data) {
							AddPaid(item.amount, 1, item.service_name, (int)item.wat,0);
						}
						ChangePaids();
					}
				}
			}
		}

		private void addOtherPaidButton_Click(object sender, RoutedEventArgs e) {
			using(CashPayOtherDialog cashPayOtherDialog = new CashPayOtherDialog(org)) {
				if((bool)cashPayOtherDialog.ShowDialog()) {
					// A line is added only when a positive sum and an other-payment type were both
					// chosen.
					if(cashPayOtherDialog.SumPay > 0 && cashPayOtherDialog.TypeOtherPaid != null) {
						AddPaid(cashPayOtherDialog.SumPay, 4, cashPayOtherDialog.TypeOtherPaid.Name, 0, cashPayOtherDialog.TypeOtherPaid.Id);
						ChangePaids();
					}
				}
			}
		}

		private void addPeniPaidButton_Click(object sender, RoutedEventArgs e) {
			using(CashPayPeniDialog cashPayPeniDialog = new CashPayPeniDialog(dataAccount)) {
				if((bool)cashPayPeniDialog.ShowDialog()) {
					if(cashPayPeniDialog.SumPay > 0) {
						AddPaid(cashPayPeniDialog.SumPay, 2, "Платеж по пени", 0, 0);
						ChangePaids();
					}
				}
			}
		}

		private void addDutyPaidButton_Click(object sender, RoutedEventArgs e) {
			using(CashPayDutyDialog cashPayDutyDialog = new CashPayDutyDialog(dataAccount)) {
				if((bool)cashPayDutyDialog.ShowDialog()) {
					if(cashPayDutyDialog.SumPay > 0) {
						AddPaid(cashPayDutyDialog.SumPay, 3, "Гос. пошлина", 0, 0);
						ChangePaids();
					}
				}
			}
		}

		private void addLegalPaidButton_Click(object sender, RoutedEventArgs e) {
			using(CashPayLegalDialog cashPayLegalDialog = new CashPayLegalDialog(dataAccount)) {
				if((bool)cashPayLegalDialog.ShowDialog()) {
					if(cashPayLegalDialog.SumPay > 0) {
						AddPaid(cashPayLegalDialog.SumPay, 3, "Юр. услуги", 0, 0);
						ChangePaids();
					}
				}
			}
		}

		#endregion

		#region OnEnterText

		/// <summary>
		/// Расчет сдачи от принятых средств
		/// </summary>
		private void SetRemainTextBoxText() {
			// If either box is empty, the change box keeps its previous value.
			if(totalTextBox.Text != "" && sumPayTextBox.Text != "") {
				try {
					// Trims the amount to two digits after a comma; the substring from the comma
					// counts the comma itself, so a length over 3 means more than two digits. For
					// example, "12,345" becomes "12,34". Setting Text raises TextChanged again,
					// and that pass finds nothing left to trim.
					if(sumPayTextBox.Text.IndexOf(",") != -1 && sumPayTextBox.Text.Length > 0 && sumPayTextBox.Text.Substring(sumPayTextBox.Text.IndexOf(","), (sumPayTextBox.Text.Length - sumPayTextBox.Text.IndexOf(","))).Length > 3) {
						sumPayTextBox.Text = sumPayTextBox.Text.Substring(0, sumPayTextBox.Text.IndexOf(",")) +
							sumPayTextBox.Text.Substring(sumPayTextBox.Text.IndexOf(","), 3);
						sumPayTextBox.SelectionStart = sumPayTextBox.Text.Length;
						sumPayTextBox.Focus();
					}
					// Applies the same two-digit trim when a period is the separator.
					if(sumPayTextBox.Text.IndexOf(".") != -1 && sumPayTextBox.Text.Length > 0 && sumPayTextBox.Text.Substring(sumPayTextBox.Text.IndexOf("."), (sumPayTextBox.Text.Length - sumPayTextBox.Text.IndexOf("."))).Length > 3) {
						sumPayTextBox.Text = sumPayTextBox.Text.Substring(0, sumPayTextBox.Text.IndexOf(".")) +
							sumPayTextBox.Text.Substring(sumPayTextBox.Text.IndexOf("."), 3);
						sumPayTextBox.SelectionStart = sumPayTextBox.Text.Length;
						sumPayTextBox.Focus();
					}

					decimal totalSum = ConvertToDecimal(totalTextBox.Text);
					// Example: a total of 150.00 and a tendered 200 give 50.00; a tendered 100
					// gives -50.00, which OK rejects.
					decimal remainSum = ConvertToDecimal(sumPayTextBox.Text) - totalSum;
					remainTextBox.Text = remainSum.ToString("0.00");
				}
				catch(Exception ex) {
					// Input such as a lone "," fails to convert; the change box is cleared so OK
					// refuses to proceed.
					remainTextBox.Text = "";
					MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}
		//Конвертируем
		private decimal ConvertToDecimal(string input) {
			// Whichever separator was typed is turned into the culture's own. With a comma
			// culture, "10.5" becomes "10,5", which is 10.5. Only periods are replaced when any
			// period is present.
			if(input.Contains(".")) {
				return Convert.ToDecimal(input.Replace(".", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator));
			}
			else {
				return Convert.ToDecimal(input.Replace(",", Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator));
			}
		}

		private void totalTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
			SetRemainTextBoxText();
		}

		private void OkButton_Click(object sender, RoutedEventArgs e) {
			// A total of zero means no payment lines are left.
			if(totalTextBox.Text == "" || ConvertToDecimal(totalTextBox.Text) <= 0) {
				MessageBox.Show("Добавьте платёж.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			if(sumPayTextBox.Text == "" || remainTextBox.Text == "") {
				MessageBox.Show("Укажите сумму принятых средств.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			// Relies on the change box having been filled by SetRemainTextBoxText, which empties it
			// when the accepted amount is not a number; an accepted amount below the total leaves
			// a negative value here.
			if(ConvertToDecimal(remainTextBox.Text) < 0) {
				MessageBox.Show("Сдача не может быть отрицательной.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			// With card payment the tendered amount must equal the total exactly, so only a change
			// of zero passes.
			if(((TypeOperationPaid)typeOperationPaidCombo.SelectedValue).Id == "1" && ConvertToDecimal(remainTextBox.Text) > 0) {
				MessageBox.Show("При оплате картой сдача не указывается", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e) {
			DialogResult = false;
		}

		private void DelPaidFromList_Click(object sender, RoutedEventArgs e) {
			var item = paidsDataGrid.SelectedValue as CashPaid;
			// Nothing happens when no row is selected.
			if(item != null) {
				RemovePaidById(item.IdCashPaid);
				ChangePaids();
			}
		}

		private void paidsDataGrid_PreviewKeyDown(object sender, KeyEventArgs e) {
			if(e.Key == Key.Delete) {
				// Reuses the button handler, so the Delete key and the button follow the same
				// path.
				DelPaidFromList_Click(sender, e);
			}
		}

		private void sumPayTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e) {
			decimal number;
			// Each typed piece must parse as a number or be a comma or period; anything else is
			// blocked. Space is blocked separately in PreviewKeyDown.
			if(!decimal.TryParse(e.Text, out number)) {
				if(e.Text != "," && e.Text != ".") {
					e.Handled = true;
				}
			}
		}

		private void sumPayTextBox_TextChanged(object sender, TextChangedEventArgs e) {
			SetRemainTextBoxText();
		}

		private void sumPayTextBox_PreviewKeyDown(object sender, KeyEventArgs e) {
			if(e.Key == Key.Space) {
				e.Handled = true;
			}
		}

		private void sumPayTextBox_KeyDown(object sender, KeyEventArgs e) {
			if(e.Key == Key.Decimal || e.Key == Key.OemPeriod || e.Key == Key.OemComma || e.Key == Key.Oem2) {
				// A separator key is blocked when the box is empty or already has a separator, so
				// the amount never starts with one and has at most one.
				if(String.IsNullOrEmpty((sender as TextBox).Text) || (sender as TextBox).Text.Contains('.') || (sender as TextBox).Text.Contains(',')) {
					e.Handled = true;
				}
			}
		}

		private void typeOperationPaidCombo_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			var cmb = sender as ComboBox;
			if(cmb != null) {
				var x = cmb.SelectedItem as TypeOperationPaid;
				if(x != null) {
					if(x.Id == "1") {
						// Switching to card copies the total into the tendered amount, so the
						// change becomes zero; switching back to cash leaves the copied value.
						sumPayTextBox.Text = totalTextBox.Text;
					}
				}
			}
		}
		#endregion
	}
}
