/*
 * Hosts the main window. The period combo lists PeriodService.Periods, and choosing one sets
 * MainViewControler's selected and current period and refills the shift grid. Tabs are found by
 * header text, so reopening a header replaces that tab's content. StartProcess runs a counting
 * loop on a background thread and posts each step's text to the window. The loop ends when the
 * count is reached, when StopProcess sets the shared flag, or when the step function throws;
 * completed then runs on the window's thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Expert.Kassa.Dialogs;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Expert.Kassa.Util;
using Expert.Kassa.ViewModels;
using Expert.Kassa.Views;

namespace MvvmStarter.Views
{
    /// <summary>
    /// Главное окно: список смен, карточки смен и настройки ККМ на вкладках, выбор периода
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// StopProcess writes this flag on the window's thread, and the worker reads it before each
        /// step; volatile makes the new value visible to the worker.
        /// </summary>
        private volatile bool stopProcess;

        public MainView()
        {
            InitializeComponent();

            PeriodService periodService = new PeriodService();
            periodCombo.ItemsSource = periodService.Periods;
            periodCombo.SelectedItem = periodService.Periods.FirstOrDefault(p => p.CurrentPeriod);
            // The handler is attached after the initial SelectedItem is set, so the constructor's
            // preselection does not refill the grid.
            periodCombo.SelectionChanged += periodCombo_SelectionChanged;
        }

        /// <summary>
        /// Вызывает function для counter = start, start + step, ... меньше count в фоновом потоке,
        /// показывая возвращаемый текст, пока не вызван StopProcess, затем completed в потоке окна.
        /// </summary>
        public void StartProcess(string caption, int start, int step, int count, ProcessFunction function, ProcessCompletedFunction completed)
        {
            // The flag is cleared first so that an earlier StopProcess does not end this run at
            // once.
            stopProcess = false;
            busyIndicator.IsBusy = true;
            processCaption.Text = caption;
            Thread thread = new Thread(() =>
            {
                try
                {
                    // With start 0, step 10 and count 25, function is called for 0, 10 and 20; the
                    // stop flag is checked only between calls.
                    for (int counter = start; counter < count && !stopProcess; counter += step)
                    {
                        string text = function(counter);
                        // Invoke waits until the window shows the text, so the next step starts
                        // only after the update.
                        Dispatcher.Invoke(() => processText.Text = text);
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the loop, but control still falls through to the
                    // completion below.
                    Logger.Error(ex, "MainView.StartProcess");
                }
                Dispatcher.Invoke(() =>
                {
                    busyIndicator.IsBusy = false;
                    processCaption.Text = string.Empty;
                    completed();
                });
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void StopProcess()
        {
            stopProcess = true;
        }

        /// <summary>
        /// Открывает карточку смены CashCheckControler.CashList на вкладке CashService.CashTabHeader
        /// </summary>
        public void ShowCashCard()
        {
            ShowTab(CashService.CashTabHeader, new CashCardView { DataContext = new CashCardViewModel() });
        }

        private void ShowTab(string header, object content)
        {
            TabItem tab = tabControl.Items.OfType<TabItem>().FirstOrDefault(t => (string)t.Header == header);
            if (tab == null)
            {
                tab = new TabItem { Header = header };
                tabControl.Items.Add(tab);
            }
            tab.Content = content;
            tabControl.SelectedItem = tab;
        }

        private void periodCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Period period = periodCombo.SelectedItem as Period;
            if (period != null)
            {
                MainViewControler.SelectedPeriod = period;
                MainViewControler.CurentPeriod = new CurrentPeriod(period.Sdv.ToString(), period.Edv.ToString());
                listCash.FillGrid();
            }
        }

        private void settingsMenu_Click(object sender, RoutedEventArgs e)
        {
            ShowTab("Настройка ККМ", new TuningTradingEquipmentView());
        }

        private void aboutMenu_Click(object sender, RoutedEventArgs e)
        {
            using (AboutProgrammDialog dialog = new AboutProgrammDialog())
            {
                dialog.Owner = this;
                dialog.ShowDialog();
            }
        }
    }
}
