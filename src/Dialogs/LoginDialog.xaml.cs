/*
 * Signs a user in. On OK the typed login and password go to MelviNia.Autorisation. The token is
 * saved, its User is stored under "currentUser", the login is remembered, the current month
 * becomes the period, and the main window opens in place of this dialog.
 */
using System;
using System.Windows;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Expert.Kassa.Util;
using MvvmStarter.Views;

namespace Expert.Kassa.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog : Window
    {
        private RegistrWorker registrWorker = new RegistrWorker();

        public LoginDialog()
        {
            InitializeComponent();

            loginCombo.ItemsSource = registrWorker.GetUsedLogins();
            loginCombo.Text = registrWorker.LastLoginRegValue;
            passwordBox.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Token token = MelviNia.Autorisation(loginCombo.Text, passwordBox.Password);
                if (token == null)
                {
                    // A null token means refusal, so the first message of MelviNia.Error is shown
                    // and the dialog stays open.
                    MessageBox.Show(MelviNia.Error.Error_list[0], "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                XMLWorker.WriteToken(token);
                ApplicationState.SetValue("currentUser", token.User);
                registrWorker.SaveLogin(loginCombo.Text);

                // Текущий период - текущий месяц
                DateTime start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                // The period runs from day 1 to one month on minus a day, e.g. day 30 in a 30-day
                // month; CurrentPeriod parses both strings back.
                MainViewControler.CurentPeriod = new CurrentPeriod(start.ToString(), start.AddMonths(1).AddDays(-1).ToString());
                MainViewControler.MainView = new MainView();
                Application.Current.MainWindow = MainViewControler.MainView;
                MainViewControler.MainView.Show();
                Close();
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown, and the dialog stays open.
                Logger.Error(ex, "LoginForm");
                MessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
