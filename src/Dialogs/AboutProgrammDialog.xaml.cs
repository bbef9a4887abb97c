/*
 * Shows the program's about window with the four-part version of the running assembly in a label,
 * and closes with a positive result when OK is pressed.
 */
using System;
using System.Reflection;
using System.Windows;
using Expert.Kassa.Services;
using Expert.Kassa.Types;

namespace Expert.Kassa.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для AboutProgrammDialog.xaml
    /// </summary>
    public partial class AboutProgrammDialog : Window, IDisposable
    {
        public AboutProgrammDialog()
        {
            InitializeComponent();

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            numberVersionLabel.Content = string.Format("версия {0}.{1}.{2}.{3}",
                version.Major, version.Minor, version.Build, version.Revision);
        }

        public void Dispose()
        {
        }

        //нажатие ок
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
