/*
 * Searches the personal accounts of one organisation and lets the user pick one row from the
 * result grid. The constructor fills the service type and place name lists. Choosing a place loads
 * its streets, choosing a street loads its houses, and choosing a house loads that house's
 * accounts in the background. The flat number, FLS, payer, register and service type inputs each
 * start their own MelviNia.GetListAccounts query, filling only their own argument and leaving the
 * rest as empty strings, except that the flat query also passes the selected house. Each input
 * empties the others, so the grid reflects a single criterion, and every query takes a fresh token
 * from WebTokensWorker.CheckToken.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Expert.Kassa.Model;
using Expert.Kassa.Services;
using Expert.Kassa.Types;

namespace Expert.Kassa.Dialogs
{
	/// <summary>
	/// Логика взаимодействия для SearchFLSDialog.xaml
	/// </summary>
	public partial class SearchFLSDialog : Window, IDisposable
	{
		/// <summary>
		/// Organisation id sent with every place, street, house and account request; it is set from
		/// the constructor argument.
		/// </summary>
		private int org;
		public int Org
		{
			get { return org; }
			set { org = value; }
		}
		/// <summary>
		/// The selected grid row, read after the dialog closes; it is null when no row is selected.
		/// </summary>
		public Accounts Account
		{
			get { return (Accounts)accountsListDataGrid.SelectedItem; }
		}

		public SearchFLSDialog(int org)
		{
			InitializeComponent();
			this.Org = org;

			ServiceTypeModel service_type = new ServiceTypeModel();
			this.ServiceTypeCombo.ItemsSource = service_type.Data;

			// If the place list comes back null, the combo stays empty and the place, street and
			// house path cannot be used to reach any account.
			DataPlaceName place_names = MelviNia.GetPlaceNameList(WebTokensWorker.CheckToken(), this.Org);
			if(place_names != null)
			{
				this.PlaceNameCombo.ItemsSource = place_names.Data;
			}
		}
		public void Dispose() { }

		/// <summary>
		/// These methods each empty every search input except the one they name, so stale values
		/// from another criterion are not shown beside new results. Combos are reset by setting
		/// SelectedValue to -1; when no item has that value the selection becomes empty, and the
		/// selection handlers below stop at their null checks without querying.
		/// </summary>
		private void ClearElementExceptHouseCombo()
		{
			FlatTextBox.Text = "";
			FlsTextBox.Text = "";
			ServiceTypeCombo.SelectedValue = -1;
			PayerTextBox.Text = "";
			RegisterTextBox.Text = "";
		}
		/// <summary>
		/// The place, street and house combos are kept as well, because the flat query needs the
		/// selected house.
		/// </summary>
		private void ClearElementExceptFlatTextBox()
		{
			FlsTextBox.Text = "";
			ServiceTypeCombo.SelectedValue = -1;
			PayerTextBox.Text = "";
			RegisterTextBox.Text = "";
		}
		private void ClearElementExceptFLSTextBox()
		{
			PlaceNameCombo.SelectedValue = -1;
			StreetCombo.SelectedValue = -1;
			HouseCombo.SelectedValue = -1;
			FlatTextBox.Text = "";
			ServiceTypeCombo.SelectedValue = -1;
			PayerTextBox.Text = "";
			RegisterTextBox.Text = "";
		}

		private void ClearElementExceptPayerTextBox()
		{
			PlaceNameCombo.SelectedValue = -1;
			StreetCombo.SelectedValue = -1;
			HouseCombo.SelectedValue = -1;
			FlatTextBox.Text = "";
			FlsTextBox.Text = "";
			ServiceTypeCombo.SelectedValue = -1;
			RegisterTextBox.Text = "";
		}

		private void ClearElementExceptRegisterTextBox()
		{
			PlaceNameCombo.SelectedValue = -1;
			StreetCombo.SelectedValue = -1;
			HouseCombo.SelectedValue = -1;
			FlatTextBox.Text = "";
			FlsTextBox.Text = "";
			ServiceTypeCombo.SelectedValue = -1;
			PayerTextBox.Text = "";
		}

		private void ClearElementExceptServiceTypeCombo()
		{
			PlaceNameCombo.SelectedValue = -1;
			StreetCombo.SelectedValue = -1;
			HouseCombo.SelectedValue = -1;
			FlatTextBox.Text = "";
			FlsTextBox.Text = "";
			PayerTextBox.Text = "";
			RegisterTextBox.Text = "";
		}

		/// <summary>
		/// Streets are loaded only for a real selection; clearing the place leaves the street list
		/// unchanged.
		/// </summary>
		private void PlaceNameCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string token = WebTokensWorker.CheckToken();
			PlaceName name = PlaceNameCombo.SelectedItem as PlaceName;
			if(name != null)
			{
				DataStreet streets = MelviNia.GetStreetList(token, this.Org, name.Id);
				if(streets != null)
				{
					this.StreetCombo.ItemsSource = streets.Data;
				}
			}
		}

		private void StreetCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string token = WebTokensWorker.CheckToken();
			Street name = StreetCombo.SelectedItem as Street;
			if(name != null)
			{
				DataHouse houses = MelviNia.GetHouseList(token, this.Org, name.Id);
				if(houses != null)
				{
					this.HouseCombo.ItemsSource = houses.Data;
				}
			}
		}

		/// <summary>
		/// The other fields are cleared before the load starts. The load itself runs in the
		/// background, so the window stays responsive while the house's accounts are fetched.
		/// </summary>
		private void HouseCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string token = WebTokensWorker.CheckToken();
			House house = HouseCombo.SelectedItem as House;
			if(house != null)
			{
				ClearElementExceptHouseCombo();
				GetListAccountAsync(token, house.Id.ToString());
			}
		}

		/// <summary>
		/// The busy indicator is shown around the call. The query runs on a pool thread through
		/// Task.Run, and the grid is assigned after the await, back on the UI thread. A null result
		/// leaves the previous rows in the grid.
		/// </summary>
		private async void GetListAccountAsync(string token, string house = "", string apartment_number = "", string code = "")
		{
			busyIndicator.IsBusy = true;
			DataAccounts accounts = await Task.Run(() =>
			{
				return MelviNia.GetListAccounts(token, this.Org.ToString(), house, apartment_number, "", "", "", "");
			});
			if(accounts != null)
			{
				this.accountsListDataGrid.ItemsSource = accounts.Data;
			}
			busyIndicator.IsBusy = false;
		}

		/// <summary>
		/// Queries on every keystroke, but only while a house is selected; a flat number on its own
		/// never searches. The other fields are cleared only after a non-null result.
		/// </summary>
		private void FlatTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			string token = WebTokensWorker.CheckToken();
			House house = HouseCombo.SelectedItem as House;
			if(house != null)
			{
				DataAccounts accounts = MelviNia.GetListAccounts(token, this.Org.ToString(), house.Id.ToString(), FlatTextBox.Text, "", "", "", "");
				if(accounts != null)
				{
					ClearElementExceptFlatTextBox();
					this.accountsListDataGrid.ItemsSource = accounts.Data;
				}
			}
		}

		private void FlsTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			string token = WebTokensWorker.CheckToken();
			// Searches only on Enter with at least three characters. For example, typing 12 and
			// pressing Enter does nothing, while 123 runs the query.
			if(FlsTextBox.Text.Length >= 3 && e.Key == Key.Return)
			{
				DataAccounts accounts = MelviNia.GetListAccounts(token, this.Org.ToString(), "", "", FlsTextBox.Text, "", "", "");
				if(accounts != null)
				{
					ClearElementExceptFLSTextBox();
					this.accountsListDataGrid.ItemsSource = accounts.Data;
				}
			}
		}

		private void PayerTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			string token = WebTokensWorker.CheckToken();
			if(PayerTextBox.Text.Length >= 3 && e.Key == Key.Return)
			{
				// Unlike the FLS search, the other fields are emptied before the query, so they
				// stay empty even when the query returns null.
				ClearElementExceptPayerTextBox();
				DataAccounts accounts = MelviNia.GetListAccounts(token, this.Org.ToString(), "", "", "", "", PayerTextBox.Text, "");
				if(accounts != null)
				{
					this.accountsListDataGrid.ItemsSource = accounts.Data;
				}
			}
		}

		private void RegisterTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			string token = WebTokensWorker.CheckToken();
			if(RegisterTextBox.Text.Length >= 3 && e.Key == Key.Return)
			{
				ClearElementExceptRegisterTextBox();
				DataAccounts accounts = MelviNia.GetListAccounts(token, this.Org.ToString(), "", "", "", "", "", RegisterTextBox.Text);
				if(accounts != null)
				{
					this.accountsListDataGrid.ItemsSource = accounts.Data;
				}
			}
		}

		private void ServiceTypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			string service = "";
			string token = WebTokensWorker.CheckToken();
			ServiceType service_type = ServiceTypeCombo.SelectedItem as ServiceType;
			if(service_type != null)
			{
				ClearElementExceptServiceTypeCombo();

				// Id 1 maps to gku and id 2 to kap; any other id sends an empty service value.
				if(service_type.Id == "1")
				{
					service = "gku";
				}
				if(service_type.Id == "2")
				{
					service = "kap";
				}
				DataAccounts accounts = MelviNia.GetListAccounts(token, this.Org.ToString(), "", "", "", service, "", "");
				if(accounts != null)
				{
					this.accountsListDataGrid.ItemsSource = accounts.Data;
				}
			}
		}

		private void accountsListDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// A double click off the rows, with nothing selected, leaves the dialog open.
			if (accountsListDataGrid.SelectedItem is Accounts)
			{
				DialogResult = true;
			}
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			// OK closes the dialog either way. The result is true only when an account row is
			// selected, so Account is non-null whenever the result is true.
			if (accountsListDataGrid.SelectedItem is Accounts)
			{
				DialogResult = true;
			}
			else
			{
				DialogResult = false;
			}
		}
	}
}
