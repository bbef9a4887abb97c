/*
 * Lists register settings records in a grid and opens SettingsKassaDialog to add a record (passing
 * null) or edit the selected one. The grid is reloaded from the server only when the dialog
 * returns true. Unlike ListCash, the load here runs synchronously on the UI thread.
 */
#region

using System.Windows;
using System.Windows.Controls;
using Expert.Kassa.Types;
using Expert.Kassa.Services;
using Expert.Kassa.Dialogs;

#endregion

namespace Expert.Kassa.Views
{
    /// <summary>
    ///     Логика взаимодействия для TuningTradingEquipmentView.xaml
    /// </summary>
    public partial class TuningTradingEquipmentView : UserControl
    {
        public TuningTradingEquipmentView()
        {
            InitializeComponent();
            FillGrid();
        }

        private void FillGrid()
        {
            // A null result leaves the grid's previous rows unchanged.
            var kassaSettings = MelviNia.GetListKassaSettings(WebTokensWorker.CheckToken());
            if (null != kassaSettings)
            {
                kassaSettingsDataGrid.ItemsSource = kassaSettings.Data;
            }
        }

        private void addSettingsKassa_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new SettingsKassaDialog(null))
            {
                if (dialog.ShowDialog() == true)
                {
                    FillGrid();
                }
            }
        }

        private void editSettingsKassa_Click(object sender, RoutedEventArgs e)
        {
            // With no row selected, the as cast passes null, the same argument the add button
            // uses.
            using (var dialog = new SettingsKassaDialog(kassaSettingsDataGrid.SelectedItem as ListKassaSettings))
            {
                if (dialog.ShowDialog() == true)
                {
                    FillGrid();
                }
            }
        }

    }
}
