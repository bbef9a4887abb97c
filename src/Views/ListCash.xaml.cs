/*
 * Shows the shifts of the current period in a grid and offers three ways to open a shift card:
 * open a new shift on a chosen cash box, reopen the shift already running on one, or open the
 * selected row. Each of these ends in OpenCashCard, which stores the shift and its checks in
 * CashCheckControler, puts the cash box settings into CashService, sets the tab header and asks
 * the main view to show the card. Each server call is preceded by a token from
 * WebTokensWorker.CheckToken. When settings or a new shift can't be obtained, the first message in
 * MelviNia.Error.Error_list is shown.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Expert.Kassa.Dialogs;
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
        /// The grid is filled at construction with the shifts of MainViewControler.CurentPeriod.
        /// </summary>
        public ListCash()
        {
            InitializeComponent();
            FillGrid();
        }

        /// <summary>
        /// The token is read on the UI thread, and only the server call runs in Task.Run so the
        /// busy indicator stays responsive. The ItemsSource assignment after the await runs back on
        /// the UI context. A null result leaves the grid's previous rows in place.
        /// </summary>
        public async void FillGrid()
        {
            busyIndicator.IsBusy = true;
            string token = WebTokensWorker.CheckToken();
            DataCashsList cashList = await Task.Run(() =>
            {
                return MelviNia.GetCashList(token, MainViewControler.CurentPeriod);
            });
            if (cashList != null)
            {
                cashListDataGrid.ItemsSource = cashList.Data;
            }
            busyIndicator.IsBusy = false;
        }

        private void refreshPage_Click(object sender, RoutedEventArgs e)
        {
            FillGrid();
        }

        private void openCash_Click(object sender, RoutedEventArgs e)
        {
            using (SelectKassaDialog dialog = new SelectKassaDialog())
            {
                if (dialog.ShowDialog() == true && dialog.Cashbox != null)
                {
                    string token = WebTokensWorker.CheckToken();
                    // The settings are stored in CashService before the register is queried,
                    // because CashController is built from their Data.
                    CashService.KassaSettings = MelviNia.GetKassaSettings(dialog.Cashbox.Id, token);
                    if (CashService.KassaSettings == null)
                    {
                        MessageBox.Show(MelviNia.Error.Error_list[0], "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // 0 means the register could not give its shift number; nothing is opened then.
                    int shift = new CashController(CashService.KassaSettings.Data).GetSessionNo(CashService.KassaSettings.Data);
                    if (shift == 0)
                    {
                        return;
                    }
                    // The server record is created only after the register has reported a nonzero
                    // shift number, and it uses that number.
                    DataCashList cash = MelviNia.CreateCash(dialog.Cashbox.Id, shift, token);
                    if (cash == null)
                    {
                        MessageBox.Show(MelviNia.Error.Error_list[0], "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    // FillGrid returns at its first await, so the card below opens while the list
                    // is still reloading.
                    FillGrid();
                    OpenCashCard(cash.Data);
                }
            }
        }

        private void inOpenCash_Click(object sender, RoutedEventArgs e)
        {
            using (SelectKassaDialog dialog = new SelectKassaDialog())
            {
                if (dialog.ShowDialog() == true && dialog.Cashbox != null)
                {
                    // A null reply ends the click without a message, unlike the other failures.
                    DataCashbox cashbox = MelviNia.GetOpenCash(dialog.Cashbox.Id.ToString(), WebTokensWorker.CheckToken());
                    if (cashbox == null)
                    {
                        return;
                    }
                    if (cashbox.Data.Opened_shift == null)
                    {
                        MessageBox.Show("В кассе нет открытой смены.", "Сообщение", MessageBoxButton.OK, MessageBoxImage.Information);
                        return;
                    }
                    // The shift is taken from the list when it is there; otherwise only its id and
                    // cash box are known.
                    int id = (int)cashbox.Data.Opened_shift;
                    // The cast gives null while the grid has no List<CashList> source, for example
                    // before the first load completes, so the fallback record is used then.
                    CashList cash = (cashListDataGrid.ItemsSource as List<CashList>)?.FirstOrDefault(c => c.Id == id)
                        ?? new CashList { Id = id, Cashbox = cashbox.Data };
                    OpenCashCard(cash);
                }
            }
        }

        private void inSelectCash_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null when no row is selected.
            CashList cash = cashListDataGrid.SelectedItem as CashList;
            if (cash == null)
            {
                MessageBox.Show("Выберите смену.", "Сообщение", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            OpenCashCard(cash);
        }

        private void OpenCashCard(CashList cash)
        {
            string token = WebTokensWorker.CheckToken();
            // The shift and its checks are stored before the settings are fetched. If the settings
            // fail, the method returns and the card is not shown.
            CashCheckControler.CashList = cash;
            CashCheckControler.CurrentCashCheck = MelviNia.GetCashChecks(cash.Id, token);
            // This replaces any settings openCash_Click stored, and uses the cash box taken from
            // the shift itself.
            CashService.KassaSettings = MelviNia.GetKassaSettings(cash.Cashbox.Id, token);
            if (CashService.KassaSettings == null)
            {
                MessageBox.Show(MelviNia.Error.Error_list[0], "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // For a shift numbered 5, the tab header reads "Смена №5".
            CashService.CashTabHeader = "Смена №" + cash.Shift;
            MainViewControler.MainView.ShowCashCard();
        }
    }
}
