/*
 * Holds process-wide shared state through static properties with no checks: the main view, the
 * current period and the selected period, each set and read by other classes.
 */
using Expert.Kassa.Types;
using MvvmStarter.Views;

namespace Expert.Kassa.Services
{
    static class MainViewControler
    {
        static private MainView mainView;
        static private CurrentPeriod curentPeriod;
        static private Period selectedPeriod;

        static public MainView MainView { get => mainView; set => mainView = value; }
        static public CurrentPeriod CurentPeriod { get => curentPeriod; set => curentPeriod = value; }
        public static Period SelectedPeriod { get => selectedPeriod; set => selectedPeriod = value; }
    }
}
