// Stand-in for the KKMlib cash register (ШТРИХ or АТОЛ) and its device, which can't be had here.
// Every document it "prints" is appended as text to KKM_<serial>.txt in the working folder, and
// the register's counters (last closed shift, checks of the open shift, fiscal documents, shift
// totals) and the INN it was registered with are kept in KKM_<serial>.state, so they survive a
// new connection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace KKMlib
{
    public class CashUtil : ICashUtil
    {
        private readonly string typeKkm;
        private readonly List<string> connected = new List<string>();

        public CashUtil(string typeKkm)
        {
            this.typeKkm = typeKkm;
        }

        /// <summary> Подключение ККМ с заводским номером serialNumber </summary>
        public bool Connect(string serialNumber, int comNumber, int baudRate, int password)
        {
            if (string.IsNullOrEmpty(serialNumber) || comNumber <= 0 || baudRate <= 0)
            {
                return false;
            }
            connected.Add(serialNumber);
            Print(serialNumber, new List<string> { string.Format("Подключение {0} №{1}: COM{2}, {3} бод", typeKkm, serialNumber, comNumber, baudRate) });
            return true;
        }

        public Dictionary<string, string> PrintCash(string serialNumber, List<string> headerRows, Dictionary<string, decimal> tariffs, decimal sumPaid,
            int type, Dictionary<string, int> depTariffs, int department, long fls, string eMail, int count)
        {
            return PrintCheck(serialNumber, "ПРИХОД", headerRows, tariffs, sumPaid, type, depTariffs, eMail);
        }

        public Dictionary<string, string> PrintReverse(string serialNumber, List<string> headerRows, Dictionary<string, decimal> tariffs, decimal sumPaid,
            int type, Dictionary<string, int> depTariffs, int department, long fls, string eMail, int count)
        {
            return PrintCheck(serialNumber, "ВОЗВРАТ ПРИХОДА", headerRows, tariffs, sumPaid, type, depTariffs, eMail);
        }

        public Dictionary<string, string> PrintCashByReestr(string serialNumber, Dictionary<string, decimal> tariffs, decimal sumPaid,
            int type, Dictionary<string, int> depTariffs, int department, long fls, string eMail)
        {
            return PrintCheck(serialNumber, "ПРИХОД", new List<string>(), tariffs, sumPaid, type, depTariffs, eMail);
        }

        public Dictionary<string, string> PrintReverseByReestr(string serialNumber, Dictionary<string, decimal> tariffs, decimal sumPaid,
            int type, Dictionary<string, int> depTariffs, int department, long fls, string eMail)
        {
            return PrintCheck(serialNumber, "ВОЗВРАТ ПРИХОДА", new List<string>(), tariffs, sumPaid, type, depTariffs, eMail);
        }

        /// <summary> Номер последней закрытой смены </summary>
        public int GetSessionNo(string serialNumber)
        {
            CheckConnected(serialNumber);
            return (int)Read(serialNumber)["shift"];
        }

        public void PrintXReport(string serialNumber)
        {
            Dictionary<string, long> state = Read(serialNumber);
            Print(serialNumber, Report("X-ОТЧЕТ", state));
        }

        /// <summary> Z-отчет закрывает текущую смену </summary>
        public void PrintZReport(string serialNumber)
        {
            Dictionary<string, long> state = Read(serialNumber);
            Print(serialNumber, Report("Z-ОТЧЕТ", state));
            state["shift"]++;
            state["checks"] = 0;
            state["sales"] = 0;
            state["refunds"] = 0;
            state["fd"]++;
            Write(serialNumber, state);
        }

        public void Disconnect()
        {
            foreach (string serialNumber in connected)
            {
                Print(serialNumber, new List<string> { "Отключение" });
            }
            connected.Clear();
        }

        public bool IsConnected
        {
            get { return connected.Count > 0; }
        }

        private Dictionary<string, string> PrintCheck(string serialNumber, string kind, List<string> headerRows, Dictionary<string, decimal> tariffs,
            decimal sumPaid, int type, Dictionary<string, int> depTariffs, string eMail)
        {
            Dictionary<string, long> state = Read(serialNumber);
            decimal total = tariffs.Values.Sum();
            state["checks"]++;
            state["fd"]++;
            state[kind == "ПРИХОД" ? "sales" : "refunds"] += (long)Math.Round(total * 100);
            DateTime now = DateTime.Now;
            string fp = ((uint)string.Join("|", serialNumber, state["fd"], total, now.Ticks).GetHashCode()).ToString();

            List<string> rows = new List<string>(headerRows);
            rows.Add(string.Format("КАССОВЫЙ ЧЕК №{0} {1}, смена {2}", state["checks"], kind, state["shift"] + 1));
            foreach (KeyValuePair<string, decimal> tariff in tariffs)
            {
                rows.Add(string.Format(CultureInfo.InvariantCulture, "{0} = {1:0.00} (НДС {2}%)", tariff.Key, tariff.Value, depTariffs[tariff.Key]));
            }
            rows.Add(string.Format(CultureInfo.InvariantCulture, "ИТОГ = {0:0.00}", total));
            rows.Add(string.Format(CultureInfo.InvariantCulture, "{0} = {1:0.00}", type == 0 ? "НАЛИЧНЫМИ" : "БЕЗНАЛИЧНЫМИ", sumPaid));
            if (!string.IsNullOrEmpty(eMail))
            {
                rows.Add("Эл. адрес покупателя: " + eMail);
            }
            rows.Add(string.Format("ФД {0} ФП {1}", state["fd"], fp));
            Print(serialNumber, rows);
            Write(serialNumber, state);

            return new Dictionary<string, string>
            {
                { "Номер чека", state["checks"].ToString() },
                { "РН_ККТ", serialNumber.PadLeft(16, '0') },
                { "ФН", ("99" + serialNumber).PadLeft(16, '0') },
                { "ФД", state["fd"].ToString() },
                { "ФП", fp },
                { "ИНН", state["inn"].ToString().PadLeft(10, '0') },
                { "Год", now.Year.ToString() },
                { "Месяц", now.Month.ToString() },
                { "День", now.Day.ToString() },
                { "Час", now.Hour.ToString() },
                { "Минута", now.Minute.ToString() }
            };
        }

        private static List<string> Report(string name, Dictionary<string, long> state)
        {
            return new List<string>
            {
                string.Format("{0}, смена {1}", name, state["shift"] + 1),
                "Чеков: " + state["checks"],
                string.Format(CultureInfo.InvariantCulture, "Приход: {0:0.00}", state["sales"] / 100m),
                string.Format(CultureInfo.InvariantCulture, "Возврат прихода: {0:0.00}", state["refunds"] / 100m)
            };
        }

        private void Print(string serialNumber, List<string> rows)
        {
            CheckConnected(serialNumber);
            rows.Insert(0, "---- " + DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss"));
            File.AppendAllLines("KKM_" + serialNumber + ".txt", rows);
        }

        /// <summary> Неподключенная ККМ ничего не отвечает </summary>
        private void CheckConnected(string serialNumber)
        {
            if (!connected.Contains(serialNumber))
            {
                throw new InvalidOperationException("ККМ №" + serialNumber + " не подключена.");
            }
        }

        private static Dictionary<string, long> Read(string serialNumber)
        {
            Dictionary<string, long> state = new Dictionary<string, long> { { "shift", 0 }, { "checks", 0 }, { "fd", 0 }, { "sales", 0 }, { "refunds", 0 }, { "inn", 0 } };
            string path = "KKM_" + serialNumber + ".state";
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] pair = line.Split('=');
                    state[pair[0]] = long.Parse(pair[1]);
                }
            }
            return state;
        }

        private static void Write(string serialNumber, Dictionary<string, long> state)
        {
            File.WriteAllLines("KKM_" + serialNumber + ".state", state.Select(p => p.Key + "=" + p.Value));
        }
    }
}
