using System.ComponentModel;

namespace Expert.Kassa.ViewModels
{
    /// <summary>
    /// Базовая модель представления с уведомлением об изменении свойств
    /// </summary>
    internal abstract class WorkspaceViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
