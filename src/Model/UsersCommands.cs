/*
 * Declares the routed commands for the payment kinds: housing services, other services, penalties,
 * state duty and legal costs. The static constructor creates each of them once, and command
 * bindings can then refer to them.
 */
using System.Windows.Input;

namespace Expert.Kassa.Model
{
    public static class UsersCommands
    {
        //Команда оплаты ЖКУ
        public static RoutedCommand AddPaidGKU { get; private set; }

        //Команда оплаты прочего
        public static RoutedCommand AddPaidOther { get; private set; }

        //Команда оплаты пени
        public static RoutedCommand AddPaidPeni { get; private set; }

        //Команда оплаты госпошлины
        public static RoutedCommand AddPaidDuty { get; private set; }

        //Команда оплаты судебных расходов
        public static RoutedCommand AddPaidLegal { get; private set; }

        static UsersCommands()
        {
            // Each command's text is its property name and its name adds the Command suffix, with
            // UsersCommands as owner; a binding works only with these same instances.
            AddPaidGKU = new RoutedUICommand("AddPaidGKU", "AddPaidGKUCommand", typeof(UsersCommands));
            AddPaidOther = new RoutedUICommand("AddPaidOther", "AddPaidOtherCommand", typeof(UsersCommands));
            AddPaidPeni = new RoutedUICommand("AddPaidPeni", "AddPaidPeniCommand", typeof(UsersCommands));
            AddPaidDuty = new RoutedUICommand("AddPaidDuty", "AddPaidDutyCommand", typeof(UsersCommands));
            AddPaidLegal = new RoutedUICommand("AddPaidLegal", "AddPaidLegalCommand", typeof(UsersCommands));
        }
    }
}
