// Stand-in for the KKMlib cash-register library, which can't be had: the interface holds only the
// members that CashController calls.
using System.Collections.Generic;

namespace KKMlib
{
    public interface ICashUtil
    {
        Dictionary<string, string> PrintCash(string serialNumber, List<string> headerRows, Dictionary<string, decimal> tariffs, decimal sumPaid,
            int type, Dictionary<string, int> depTariffs, int department, long fls, string eMail, int count);

        Dictionary<string, string> PrintReverse(string serialNumber, List<string> headerRows, Dictionary<string, decimal> tariffs, decimal sumPaid,
            int type, Dictionary<string, int> depTariffs, int department, long fls, string eMail, int count);

        Dictionary<string, string> PrintCashByReestr(string serialNumber, Dictionary<string, decimal> tariffs, decimal sumPaid,
            int type, Dictionary<string, int> depTariffs, int department, long fls, string eMail);

        Dictionary<string, string> PrintReverseByReestr(string serialNumber, Dictionary<string, decimal> tariffs, decimal sumPaid,
            int type, Dictionary<string, int> depTariffs, int department, long fls, string eMail);

        int GetSessionNo(string serialNumber);

        void PrintXReport(string serialNumber);

        void PrintZReport(string serialNumber);

        void Disconnect();

        bool IsConnected { get; }
    }
}
