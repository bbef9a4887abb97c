/*
 * Lists the payment registries of one cashbox for a chosen period and service type and, on OK,
 * loads the payment data for the selected ones. The constructor shows the registry list it is
 * given, then selects the current period and the first service type. Each of these selection
 * changes reloads the list in the background through GetListReestrs. On OK, the selected registry
 * ids are joined for MelviNia.GetPaimentsReestrs, or in reverse mode only the main selected id is
 * sent together with the cashbox. SelectedReestr and DataPaimentsReestr hold the outcome once the
 * dialog returns true.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Expert.Kassa.Model;
using Expert.Kassa.Services;
using Expert.Kassa.Types;

namespace Expert.Kassa.Dialogs
{
	/// <summary>
	/// Логика взаимодействия для SelectPaidReestrDialog.xaml
	/// </summary>
	public partial class SelectPaidReestrDialog : Window, IDisposable
	{
		private DataPaimentsReestr dataPaimentsReestr;
        private int selectedReestr;
		/// <summary>
		/// Выбранный реестр
		/// </summary>
		public int SelectedReestr
		{
			get { return this.selectedReestr; }
		}

		/// <summary>
		/// Данные для формыреестра кассового дня
		/// </summary>
		public DataPaimentsReestr DataPaimentsReestr
		{
			get { return this.dataPaimentsReestr; }
		}

		/// <summary>
		/// Касса
		/// </summary>
		private int idCash;
		private string with_check;
		/// <summary>
		/// Список периодов
		/// </summary>
		private PeriodService periodService;
		private DataReestrList reestrList;
		/// <summary>
		/// Counts the reloads started; each async reload compares its own number against this value
		/// to drop stale results.
		/// </summary>
		private int reloadNo;

		/// <summary>
		/// Сторнирование или нет
		/// </summary>
		private bool isReverse;

		public SelectPaidReestrDialog(DataReestrList reestrList, int idCash, bool isReverse, string with_check)
		{
			InitializeComponent();
			periodService = new PeriodService();
			// idCash and with_check are set before a period is selected, because that selection
			// already starts a reload that sends them.
			this.idCash = idCash;
			this.with_check = with_check;

			periodCombo.ItemsSource = periodService.Periods;

			FillDataGrid(reestrList);
			int counter = 0;
			// Selects the period whose start equals the current period's start. If several match,
			// the last one wins; if none match, no reload starts and the passed list stays in the
			// grid.
			foreach (var period in periodService.Periods)
			{
				if (period.Sdv == MainViewControler.CurentPeriod.Start)
				{
					periodCombo.SelectedIndex = counter;
				}
				counter++;
			}
			this.isReverse = isReverse;

			// The period selection above already reloaded with no service type selected, which
			// means gku; selecting index 0 here starts a second reload.
			ServiceTypeModel service_type = new ServiceTypeModel();
			this.ServiceTypeCombo.ItemsSource = service_type.Data;
			this.ServiceTypeCombo.SelectedIndex = 0;
		}

		/// <summary>
		/// Rows are shown ordered by Id, and a null list leaves the grid as it was.
		/// </summary>
		private void FillDataGrid(DataReestrList reestrList)
		{
			if (reestrList != null)
			{
                this.cashListDataGrid.ItemsSource = from rl in reestrList.Data
                                                    orderby rl.Id
                                                    select rl;
                
			}
		}

		public void Dispose() { }

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			ReestrList reestr = cashListDataGrid.SelectedItem as ReestrList;
			if (reestr != null)
			{
				selectedReestr = reestr.Id;
				string token = WebTokensWorker.CheckToken();
				if (!isReverse)
				{
                    // Builds a comma list of every selected row. For example, ids 7 and 3 selected
                    // in that order give 7,3, followed by a trailing comma, which is trimmed to
                    // leave 7,3.
                    System.Text.StringBuilder idReestrs = new System.Text.StringBuilder("");
                    for (int i = 0; i < cashListDataGrid.SelectedItems.Count; i++)
                    {
                        ReestrList item = cashListDataGrid.SelectedItems[i] as ReestrList;
                        idReestrs.Append(item.Id.ToString() + ",");
                    }
                    dataPaimentsReestr = MelviNia.GetPaimentsReestrs(idReestrs.ToString().TrimEnd(','), token);
				}
				else
				{
					// Reverse mode uses only the main selected row, even when several rows are
					// selected.
					dataPaimentsReestr = MelviNia.GetPaimentsReestrsForReverse(reestr.Id, idCash, token);
				}
			}

			// Closes with false when no row is selected or the payments could not be loaded, so
			// callers can treat the result as cancel.
			DialogResult = dataPaimentsReestr != null;
		}


		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
		private void periodCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			GetListReestrs();
		}

		private void GetListReestrs()
		{
			Period period = (Period)periodCombo.SelectedItem;
			if (period == null)
			{
				return;
			}
			CurrentPeriod selPeriod = new CurrentPeriod(period.Sdv.ToString(), period.Edv.ToString());
			string token = WebTokensWorker.CheckToken();
			string serviceType = SelectedValInServiceTypeCombo();
			GetListReestrsAsync(selPeriod, token, serviceType);
		}

		private async void GetListReestrsAsync(CurrentPeriod selPeriod, string token, string serviceType)
		{
			busyIndicator.IsBusy = true;
			// Overlapping reloads from both combos can finish out of order; only the last one
			// started fills the grid and clears the busy indicator.
			int no = ++reloadNo;
			reestrList = null;
			DataReestrList data = await Task.Run(() =>
			{
				return MelviNia.GetListReestrs(idCash.ToString(), selPeriod, with_check, token, serviceType);
			});
			if (no != reloadNo)
			{
				return;
			}
			reestrList = data;
			FillDataGrid(reestrList);

			busyIndicator.IsBusy = false;
		}

		/// <summary>
		/// Maps the service type by its display name: ЖКУ gives gku and Капремонт gives kap. Any
		/// other name, or no selection at all, falls back to gku.
		/// </summary>
		private string SelectedValInServiceTypeCombo()
		{
			ServiceType selected = (ServiceType)ServiceTypeCombo.SelectedItem;
			string serviceType = "gku";
			if (selected != null)
			{
				switch (selected.Name)
				{
					case "ЖКУ":
						serviceType = "gku";
						break;
					case "Капремонт":
						serviceType = "kap";
						break;
				}
			}
			return serviceType;
		}

		private void ServiceTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			GetListReestrs();
		}
	}
}
