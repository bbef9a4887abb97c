using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Expert.Kassa.Model;
using Expert.Kassa.Util;

namespace Expert.Kassa
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Creates the tables of the local check database from Schema.sql where they are missing.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            try
            {
                using (ApplicationContext db = new ApplicationContext())
                {
                    db.Database.ExecuteSqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "App");
            }
        }

        /// <summary>
        /// An exception no handler caught (a register fault rethrown to a menu command) is logged,
        /// and the cashier stays in the program.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.Error(e.Exception, "App");
            e.Handled = true;
        }
    }
}
