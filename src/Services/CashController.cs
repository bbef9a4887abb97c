/*
 * Drives a cash register for payments, refunds, session numbers and X and Z reports, then records
 * each printed check through MelviNia. The public pay methods build a list of CashPaid lines and
 * hand it to a print helper. That helper initialises cashUtil and returns the register's check
 * data as a string dictionary. The data goes to one of three save methods, which fetch an access
 * token and send either per-line registry records or one merged check. Pay failures are logged,
 * shown in a message box and rethrown, while report and session failures end in a message box or a
 * false or zero result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Timers;
using Expert.Kassa.Types;
using Expert.Kassa.Util;
using KKMlib;
using System.Windows;

namespace Expert.Kassa.Services
{
    public partial class CashController
    {
        /// <summary>
        /// Every print and report path calls InitCashUtil before using this field; the catch blocks
        /// in the pay methods call Disconnect on it, the registry ones only once it is created.
        /// </summary>
        ICashUtil cashUtil;
        /// <summary>
        /// Kept from the constructor, which allows null; every method shown receives its settings
        /// as a parameter instead of reading this field.
        /// </summary>
        KassaSettings kassaSettings;

        /// <summary> Ф.И.О. Кассира </summary>
        public string NameKassir { get; set; }

        /// <summary> Модель ККМ </summary>
        public string Model { get; set; }

        private List<KKMDevice> listKKM = new List<KKMDevice>();
        private int cashPwd = 30;
        private bool connectOnInit = true;
        private int managerPwd = 30;

        RegistrWorker registrWorker = new RegistrWorker();
        
        public CashController(KassaSettings kassaSettings = null)
        {
            this.kassaSettings = kassaSettings;
        }

        /// <summary> Инициализация транспортного уровня ККМ </summary>
        /// <returns> Признак выполнения операции </returns>
        public bool Init(KassaSettings kassaSettings)
        {
            // Any exception from initialisation is logged with the full exception object and
            // turned into false plus a support message, so callers only need to check the return
            // value.
            try
            {
                return InitCashUtil(kassaSettings);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "CashController");
                MessageBox.Show("Сбой при инициализации кассы. Обратитесь в службу поддержки!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
        }

        /// <summary>
        /// Оплата ЛС по реестру
        /// </summary>
        /// <param name="kassaSettings">Настройки кассы</param>
        /// <param name="fls">ЛС</param>
        /// <param name="reestrId">ИД платежа (реестра)</param>
        /// <param name="selectedPeriod">Платежный период</param>
        /// <param name="datePaid">Дата платежа</param>
        /// <param name="cashPaidSum">Сумма платежа</param>
        /// <param name="idOpl">Строка реестра</param>
        /// <param name="eMail">Эл. почта для электронного чека</param>
        /// <param name="paidType">Тип платежа: 1 - ГКУ, 2 - пени, 3 - гос.пошлина, 4 - прочее</param>
        /// <param name="typeName">Название тарифа (типа оплаты)</param>
        public void ReversePaidByReestr(KassaSettings kassaSettings, long fls, long reestrId, DateTime selectedPeriod, DateTime datePaid,
                            decimal cashPaidSum, long idOpl, string eMail, int paidType, string typeName, long accountId)
        {
            // Refunds one registry payment. The lines come from FillListPaid, the register prints
            // a reverse check with print type 1 and department 1, and the result is saved as a
            // registry refund.
            try
            {
                List<CashPaid> paids = new List<CashPaid>();
                FillListPaid(paids, cashPaidSum, paidType, typeName, accountId,fls);
                int type = 1;

                Dictionary<string, string> checkParams = PrintReverseCashByReestr(kassaSettings, fls, paids, type, cashPaidSum, 1, eMail);
                // The total is forced negative whatever sign the caller used, e.g. 250 and -250
                // both become -250. isReestPaid 1 sends the save down the per-line registry
                // branch, where each line's own positive PaidSum is sent.
                SaveReversePaid(0, fls, reestrId, checkParams, datePaid, paids, -Math.Abs(cashPaidSum), 0, "", 1, idOpl);
            }
            catch (Exception ex)
            {
                // Every failure ends here, whether it comes from the distribution lookup, printing
                // or saving. The register connection is dropped if one was made, and a new
                // parameterless Exception tells the caller that the operation failed, while the
                // details stay in the log and the message box.
                Logger.Error(ex.Message, "CashController");
                MessageBox.Show("Общий сбой при печати чека. " + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                cashUtil?.Disconnect();
                throw new Exception();
            }
        }
        public void ReverseCheckByReestr(KassaSettings kassaSettings, long fls, long reestrId, DateTime selectedPeriod, DateTime datePaid,
                           decimal cashPaidSum, long idOpl, string eMail, int paidType, string typeName, long accountId)
        {
            // Same steps as ReversePaidByReestr, except that saving goes through SaveReverseCheck,
            // which passes false instead of true as the last flag to SaveCheckByReestr.
            try
            {
                List<CashPaid> paids = new List<CashPaid>();
                FillListPaid(paids, cashPaidSum, paidType, typeName, accountId, fls);
                int type = 1;

                Dictionary<string, string> checkParams = PrintReverseCashByReestr(kassaSettings, fls, paids, type, cashPaidSum, 1, eMail);
                SaveReverseCheck(0, fls, reestrId, checkParams, datePaid, paids, -Math.Abs(cashPaidSum), 0, "", 1, idOpl);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "CashController");
                MessageBox.Show("Общий сбой при печати чека. " + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                cashUtil?.Disconnect();
                throw new Exception();
            }
        }
        /// <summary>
        /// Оплата счета через эл. кассу
        /// </summary>
        /// <param name="kassaSettings">Настройки кассы</param>
        /// <param name="fls">Лицевой счет плательщика</param>
        /// <param name="companyText">Название рабочего места</param>
        /// <param name="address">Адрес рабочего места</param>
        /// <param name="kassaAddr">Адрес точек оплаты для вывода в чеке</param>
        /// <param name="paids">Список платежей</param>
        /// <param name="type">Тип чека (0 - приход, 1 - возврат)</param>
        /// <param name="cashPaidSum">Сумма оплаты единым платежом</param>
        /// <param name="cashTotalSum">Сумма оплаты после округления и т.д.</param>
        /// <param name="eMail">Адрес эл. почты</param>
        /// <param name="idOpl">ID платежа</param>
        /// <param name="reestrId">ID реестра</param>
        /// <param name="datePaid">Дата платежа</param>
        /// <param name="description">Описание отмены в случае возврата, номер возвращаемого идентификатора контрагента иначе null.</param>
        public void Pay(KassaSettings kassaSettings, long accointId, long fls, string companyText, string address, DataTable kassaAddr, List<CashPaid> paids,
                        int type, decimal cashPaidSum, decimal cashTotalSum, string eMail, long idOpl, long reestrId, DateTime datePaid, string description)
        {
            try
            {

                // Department is fixed at 1 for every printed line, and isPaid true selects the
                // sale print path in PrintCash.
                int Department = 1;
                Dictionary<string, string> checkParams = PrintCash(kassaSettings, fls, companyText, address, kassaAddr, paids, type, cashPaidSum, Department, eMail,true);
                // A null result from the register means no check data came back, so nothing is
                // saved and the method returns normally.
                if (checkParams != null)
                {
                    // isReestPaid 0 sends the save to the merged-check branch, and description is
                    // passed through to SaveCheck. The recorded total is cashTotalSum, while
                    // cashPaidSum only goes to the printer.
                    SavePaid(accointId, fls, reestrId, checkParams, datePaid, paids, cashTotalSum, type, "", 0, idOpl, true, description);
                }
            }
            catch (Exception ex)
            {
                // Logs the message, shows it, disconnects the register and rethrows a bare
                // Exception, so the caller sees only that the payment failed.
                Logger.Error(ex.Message, "CashController");
                MessageBox.Show("Общий сбой при печати чека. " + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                cashUtil.Disconnect();
                throw new Exception();
            }
        }

        /// <summary>
        /// Оплата счета через эл. кассу
        /// </summary>
        /// <param name="kassaSettings">Настройки кассы</param>
        /// <param name="fls">Лицевой счет плательщика</param>
        /// <param name="companyText">Название рабочего места</param>
        /// <param name="address">Адрес рабочего места</param>
        /// <param name="kassaAddr">Адрес точек оплаты для вывода в чеке</param>
        /// <param name="paids">Список платежей</param>
        /// <param name="type">Тип чека (0 - приход, 1 - возврат)</param>
        /// <param name="cashPaidSum">Сумма оплаты единым платежом</param>
        /// <param name="cashTotalSum">Сумма оплаты после округления и т.д.</param>
        /// <param name="eMail">Адрес эл. почты</param>
        /// <param name="idOpl">ID платежа</param>
        /// <param name="reestrId">ID реестра</param>
        /// <param name="datePaid">Дата платежа</param>
        public void PayReverce(KassaSettings kassaSettings, long accointId, long fls, string companyText, string address, DataTable kassaAddr, List<CashPaid> paids,
                        int type, decimal cashPaidSum, decimal cashTotalSum, string eMail, long idOpl, long reestrId, DateTime datePaid, int idReverceCheck)
        {
            try
            {

                // Prints through the refund path (isPaid false) and records the result as a
                // reverse check that references idReverceCheck, converted to its decimal string.
                int Department = 1;
                Dictionary<string, string> checkParams = PrintCash(kassaSettings, fls, companyText, address, kassaAddr, paids, type, cashPaidSum, Department, eMail,false);
                if (checkParams != null)
                {
                    // In the merged branch CreatePaidsForCheck negates each line amount, while
                    // cashTotalSum is passed with whatever sign the caller gave.
                    SaveReverseCheck(accointId, fls, reestrId, checkParams, datePaid, paids, cashTotalSum, type, "", 0, idOpl, true, idReverceCheck.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "CashController");
                MessageBox.Show("Общий сбой при печати чека. " + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                cashUtil.Disconnect();
                throw new Exception();
            }
        }

        /// <summary>
        /// Оплата ЛС по реестру
        /// </summary>
        /// <param name="kassaSettings">Настройки кассы</param>
        /// <param name="fls">ЛС</param>
        /// <param name="reestrId">ИД платежа (реестра)</param>
        /// <param name="selectedPeriod">Платежный период</param>
        /// <param name="datePaid">Дата платежа</param>
        /// <param name="cashPaidSum">Сумма платежа</param>
        /// <param name="idOpl">Строка реестра</param>
        /// <param name="eMail">Эл. почта для электронного чека</param>
        /// <param name="paidType">Тип платежа: 1 - ГКУ, 2 - пени, 3 - гос.пошлина, 4 - прочее</param>
        /// <param name="typeName">Название тарифа (типа оплаты)</param>
        public void PayByReestr(KassaSettings kassaSettings, long fls, long reestrId, DateTime selectedPeriod, DateTime datePaid,
                                decimal cashPaidSum, long idOpl, string eMail, int paidType, string typeName, long accountId)
        {
            try
            {
                // FillListPaid may split a utilities payment into several service lines, and those
                // lines become the printed items.
                List<CashPaid> paids = new List<CashPaid>();
                FillListPaid(paids, cashPaidSum, paidType, typeName, accountId, fls);
                int type = 1;

                Dictionary<string, string> checkParams = PrintCashByReestr(kassaSettings, fls, paids, type, cashPaidSum, 1, eMail);
                // The saved amounts come from the merged lines built in SavePaid, so several
                // utilities lines of one payment are sent as one registry record of their sum,
                // e.g. distributions of 300 and 200 become a single record of 500.
                SavePaid(0, fls, reestrId, checkParams, datePaid, paids, cashPaidSum, 0, "", 1, idOpl);
            }
            catch (System.Exception ex)
            {
                // This handler also logs the stack trace, the inner exception message when there
                // is one, and the exception source, then shows the usual message box, disconnects
                // and rethrows.
                Logger.Error(ex.Message, "CashController");
                Logger.Error(ex.StackTrace, "CashController StackTrace");
                if (ex.InnerException != null)
                    Logger.Error(ex.InnerException.Message, "CashController InnerException");
                Logger.Error(ex.Source, "CashController InnerException");
                MessageBox.Show("Общий сбой при печати чека. " + ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                cashUtil?.Disconnect();
                throw new Exception();
            }
        }

        /// <summary>
        /// Records a refund from the register's check data. In the registry branch each raw
        /// CashPaid is sent on its own with its positive PaidSum; otherwise the lines are merged
        /// and negated and sent with totalSum as one check.
        /// </summary>
        private void SaveReversePaid(long accountId, long fls, long reestrId, Dictionary<string, string> paramCheck, DateTime datePaid,
                                    List<CashPaid> paids, decimal totalSum, int type, string desc, int isReestPaid = 0,
                                    long idOpl = 0, bool commit = true, string idReverceCheck = null)
        {
            try
            {
                // The check time is rebuilt from the register's Год, Месяц, День, Час and Минута
                // entries, with seconds at zero. A null paramCheck, a missing key, a non-numeric
                // value or an impossible date all fall into the catch, which uses a fixed
                // year-1900 value.
                DateTime dtPaid = new DateTime(Convert.ToInt32(paramCheck["Год"]), Convert.ToInt32(paramCheck["Месяц"]), Convert.ToInt32(paramCheck["День"]),
                                        Convert.ToInt32(paramCheck["Час"]), Convert.ToInt32(paramCheck["Минута"]), 0);
            }
            catch (Exception)
            {
                DateTime dtPaid = new DateTime(1900, 1, 1, 0, 0, 0);
            }

            // Saving is skipped entirely when the register returned no data; the date step above
            // runs first, and a null there is already caught.
            if (paramCheck != null)
            {
                // One token is fetched per save and reused for every call in the loop below.
                string accessToken = WebTokensWorker.CheckToken();

                if (isReestPaid == 1)
                {
                    foreach (CashPaid paid in paids)
                    {
                        // The two true flags set this call apart from SaveReverseCheck, which
                        // passes true and false, and from SavePaid, which passes false and false.
                        MelviNia.SaveCheckByReestr(reestrId, idOpl, paid.TypePaid, paid.PaidSum, paramCheck, accessToken, true, true);
                    }
                }
                else
                {
                    // Amounts are negated here, e.g. a utilities line of 100 becomes -100.
                    // totalSum is sent alongside with the sign the caller passed, idReverceCheck
                    // is forwarded, and the description is null.
                    List<CashPaidShort> shortPaids = CreatePaidsForCheck(paids, true);
                    MelviNia.SaveCheck(accountId, reestrId, shortPaids, totalSum, paramCheck, accessToken, true, type, idReverceCheck, null);
                }
            }
        }

        /// <summary>
        /// Identical to SaveReversePaid apart from the last flag of the registry call; the merged
        /// branch produces the same negated lines.
        /// </summary>
        private void SaveReverseCheck(long accountId, long fls, long reestrId, Dictionary<string, string> paramCheck, DateTime datePaid,
                            List<CashPaid> paids, decimal totalSum, int type, string desc, int isReestPaid = 0,
                            long idOpl = 0, bool commit = true, string idReverceCheck = null)
        {
            try
            {
                DateTime dtPaid = new DateTime(Convert.ToInt32(paramCheck["Год"]), Convert.ToInt32(paramCheck["Месяц"]), Convert.ToInt32(paramCheck["День"]),
                                        Convert.ToInt32(paramCheck["Час"]), Convert.ToInt32(paramCheck["Минута"]), 0);
            }
            catch (Exception)
            {
                DateTime dtPaid = new DateTime(1900, 1, 1, 0, 0, 0);
            }

            if (paramCheck != null)
            {
                string accessToken = WebTokensWorker.CheckToken();

                if (isReestPaid == 1)
                {
                    foreach (CashPaid paid in paids)
                    {
                        MelviNia.SaveCheckByReestr(reestrId, idOpl, paid.TypePaid, paid.PaidSum, paramCheck, accessToken, true, false);
                    }
                }
                else
                {
                    List<CashPaidShort> shortPaids = CreatePaidsForCheck(paids, true);
                    MelviNia.SaveCheck(accountId, reestrId, shortPaids, totalSum, paramCheck, accessToken, true, type, idReverceCheck, null);
                }
            }
        }

        /// <summary>
        /// Records a sale. Unlike the refund savers, it merges the lines before choosing a branch,
        /// so both the registry path and the merged path send positive amounts with the utilities
        /// lines combined.
        /// </summary>
        private void SavePaid(long accountId, long fls, long reestrId, Dictionary<string, string> paramCheck, DateTime datePaid,
                              List<CashPaid> paids, decimal totalSum, int type, string desc, int isReestPaid = 0,
                              long idOpl = 0, bool commit = true, string description = null)
        {
            try
            {
                DateTime dtPaid = new DateTime(Convert.ToInt32(paramCheck["Год"]), Convert.ToInt32(paramCheck["Месяц"]), Convert.ToInt32(paramCheck["День"]),
                                        Convert.ToInt32(paramCheck["Час"]), Convert.ToInt32(paramCheck["Минута"]), 0);
            }
            catch (Exception)
            {
                DateTime dtPaid = new DateTime(1900, 1, 1, 0, 0, 0);
            }

            if (paramCheck != null)
            {
                string accessToken = WebTokensWorker.CheckToken();

                // isReverce false keeps the amounts positive; the merged list is built even for
                // registry payments.
                List<CashPaidShort> shortPaids = CreatePaidsForCheck(paids, false);
                if (isReestPaid == 1)
                {
                    foreach (CashPaidShort paid in shortPaids)
                    {
                        // Each merged entry becomes one registry record. For example, utilities
                        // lines of 300 and 200 plus a penalty of 50 give two calls: 500 with type
                        // 1 and 50 with type 2.
                        MelviNia.SaveCheckByReestr(reestrId, idOpl, paid.payment_type, paid.amount, paramCheck, accessToken, false, false);
                    }
                }
                else
                {
                    // For a sale the reverse-check reference is null, and description carries the
                    // caller's note.
                    MelviNia.SaveCheck(accountId, reestrId, shortPaids, totalSum, paramCheck, accessToken, false, type, null, description);
                }
            }
        }


        /// <summary>
        /// Maps CashPaid lines to the short form sent with a saved check, negating the amounts when
        /// isReverce is true. Utilities lines (type 1) collapse into one entry, while penalty,
        /// duty, legal and other lines stay one entry each. Type 3 lines whose TypeName matches
        /// neither string compared below are left out, and so are lines of any type outside 1 to 4.
        /// An input made only of such lines gives an empty list.
        /// </summary>
        private List<CashPaidShort> CreatePaidsForCheck(List<CashPaid> paids, bool isReverce)
        {
            List<CashPaidShort> shortPaids = new List<CashPaidShort>();

            foreach (CashPaid paid in paids)
            {
                if (paid.TypePaid == 1)//ГКУ
                {
                    // The first utilities line creates the entry and later ones add to it, e.g.
                    // lines of 120 and 80 with isReverce true give one entry of -200.
                    CashPaidShort shortPaid = shortPaids.FirstOrDefault(x => x.payment_type == 1);
                    if (shortPaid == null)
                    {
                        shortPaid = new CashPaidShort();
                        shortPaid.payment_type = paid.TypePaid;
                        shortPaid.amount = isReverce ? -paid.PaidSum : paid.PaidSum;
                        shortPaid.source_id = -1;
                        shortPaid.source_type = -1;
                        shortPaids.Add(shortPaid);
                    }
                    else
                    {
                        shortPaid.amount += isReverce ? -paid.PaidSum : paid.PaidSum;
                    }
                }
                else if (paid.TypePaid == 2)//Пени
                {
                    CashPaidShort shortPaid = new CashPaidShort();
                    shortPaid.payment_type = paid.TypePaid;
                    shortPaid.amount = isReverce ? -paid.PaidSum : paid.PaidSum;
                    shortPaid.source_id = -1;
                    shortPaid.source_type = -1;
                    shortPaids.Add(shortPaid);
                }
                else if (paid.TypePaid == 3 && paid.TypeName == "Гос. пошлина")//Госпошлина
                {
                    // Type 3 is split by the exact TypeName text: state duty gets source_type 1
                    // and legal services source_type 2. Any difference in spacing or case drops
                    // the line.
                    CashPaidShort shortPaid = new CashPaidShort();
                    shortPaid.payment_type = paid.TypePaid;
                    shortPaid.amount = isReverce ? -paid.PaidSum : paid.PaidSum;
                    shortPaid.source_id = -1;
                    shortPaid.source_type = 1;
                    shortPaids.Add(shortPaid);
                }
                else if (paid.TypePaid == 3 && paid.TypeName == "Юр. услуги")//Юр услуги
                {
                    CashPaidShort shortPaid = new CashPaidShort();
                    shortPaid.payment_type = paid.TypePaid;
                    shortPaid.amount = isReverce ? -paid.PaidSum : paid.PaidSum;
                    shortPaid.source_id = -1;
                    shortPaid.source_type = 2;
                    shortPaids.Add(shortPaid);
                }
                else if (paid.TypePaid == 4)
                {
                    CashPaidShort shortPaid = new CashPaidShort();
                    shortPaid.payment_type = paid.TypePaid;
                    shortPaid.amount = isReverce ? -paid.PaidSum : paid.PaidSum;
                    // Other payments carry their TypeOtherPaid value as source_id, the only branch
                    // where source_id is not -1.
                    shortPaid.source_id = paid.TypeOtherPaid;
                    shortPaid.source_type = -1;
                    shortPaids.Add(shortPaid);
                }
            }

            return shortPaids;
        }

        /// <summary>
        /// Appends the check header to headerRows and returns the same list. In order it adds a
        /// separator, the company name when Print_org_name is true, the address, the account
        /// number, a blank line, the payment-place caption, one row per kassaAddr row and a closing
        /// separator.
        /// </summary>
        private List<string> FillHeaderCheck(KassaSettings kassaSettings, List<string> headerRows, long fls, string companyText, string address, DataTable kassaAddr)
        {
            //Заголовок
            headerRows.Add("=====================================");

            if (kassaSettings.Print_org_name == true)
                headerRows.Add(companyText);

            // Splits the address so that the first row fits Check_size_string, since the prefix "
            // Адрес: " takes 8 characters. With a size of 40, a 50-character address puts 32
            // characters on the first row and the other 18 on the second, while exactly 32
            // characters stay on one row. The remainder is never split again, and a size below 8
            // makes Substring throw.
            if (address.Length > kassaSettings.Check_size_string - 8)
            {
                headerRows.Add(" Адрес: " + address.Substring(0, kassaSettings.Check_size_string - 8));
                headerRows.Add("" + address.Substring(kassaSettings.Check_size_string - 8));
            }
            else
            {
                headerRows.Add(" Адрес: " + address);
            }

            headerRows.Add(" Лицевой счет: " + fls);

            headerRows.Add("");
            headerRows.Add("Место приема денежных средств:");
            for (int i = 0; i < kassaAddr.Rows.Count; i++)
            {
                // Each kassaAddr row must have a column named String, and its value becomes one
                // header row.
                headerRows.Add(kassaAddr.Rows[i]["String"].ToString());
            }
            headerRows.Add("=====================================");

            return headerRows;
        }

        /// <summary>
        /// Opens the register, builds the header and turns each line into a named amount and a VAT
        /// value. It then prints a sale or a refund depending on isPaid and passes the register's
        /// returned dictionary back unchanged.
        /// </summary>
        private Dictionary<string, string> PrintCash(KassaSettings kassaSettings, long fls, string companyText, string address, DataTable kassaAddr, List<CashPaid> paids,
                                                    int type, decimal sumPaid, int Department, string eMail,bool isPaid)
        {
            InitCashUtil(kassaSettings);
            List<string> headerRows = new List<string>();
            headerRows = FillHeaderCheck(kassaSettings, headerRows, fls, companyText, address, kassaAddr);

            Dictionary<string, decimal> tariffs = new Dictionary<string, decimal>();
            Dictionary<string, int> depTariffs = new Dictionary<string, int>();
            foreach (CashPaid paid in paids)
            {
                // Item names get the account suffix, e.g. TypeName "Пени" and fls 123 give "Пени
                // (ЛС:123)". Because the names are dictionary keys, two lines with the same
                // TypeName make Dictionary.Add throw ArgumentException.
                string name = paid.TypeName + " (ЛС:" + fls.ToString().Trim() + ")";
                tariffs.Add(name, paid.PaidSum);
                // Vat is stored in a second dictionary under the same item name, so both
                // dictionaries always hold the same keys.
                depTariffs.Add(name, paid.Vat);
            }
            if (isPaid)
            {
                return cashUtil.PrintCash(kassaSettings.Serial_number, headerRows, tariffs, sumPaid, type, depTariffs, Department, fls, eMail, 1);
            }
            else
            {
                return cashUtil.PrintReverse(kassaSettings.Serial_number, headerRows, tariffs, sumPaid, type, depTariffs, Department, fls, eMail, 1);
            }

        }

        /// <summary>
        /// Registry variant with no header rows. Item names are used as given because FillListPaid
        /// already appended the account suffix to utilities lines, and duplicate names still make
        /// Add throw.
        /// </summary>
        private Dictionary<string, string> PrintCashByReestr(KassaSettings kassaSettings, long fls, List<CashPaid> paids,
                                            int type, decimal sumPaid, int Department, string eMail)
        {
            InitCashUtil(kassaSettings);

            Dictionary<string, decimal> tariffs = new Dictionary<string, decimal>();
            Dictionary<string, int> depTariffs = new Dictionary<string, int>();
            foreach (CashPaid paid in paids)
            {
                tariffs.Add(paid.TypeName, paid.PaidSum);
                depTariffs.Add(paid.TypeName, paid.Vat);
            }

            return cashUtil.PrintCashByReestr(kassaSettings.Serial_number, tariffs, sumPaid, type, depTariffs, Department, fls, eMail);

        }

        private Dictionary<string, string> PrintReverseCashByReestr(KassaSettings kassaSettings, long fls, List<CashPaid> paids,
                                            int type, decimal sumPaid, int Department, string eMail)
        {
            InitCashUtil(kassaSettings);

            Dictionary<string, decimal> tariffs = new Dictionary<string, decimal>();
            Dictionary<string, int> depTariffs = new Dictionary<string, int>();
            foreach (CashPaid paid in paids)
            {
                tariffs.Add(paid.TypeName, paid.PaidSum);
                depTariffs.Add(paid.TypeName, paid.Vat);
            }

            // Differs from PrintCashByReestr only in calling the register's reverse-by-registry
            // print.
            return cashUtil.PrintReverseByReestr(kassaSettings.Serial_number, tariffs, sumPaid, type, depTariffs, Department, fls, eMail);

        }




        /// <summary>
        /// Заполняет список выбранных платежей "Списком дистрибьюций платежа по длл", если дистрибьюций нет, заполняет переданными данными
        /// </summary>
        private void FillListPaid(List<CashPaid> paids, decimal cashPaidSum, int paidType, string typeName, long accountId, long fls)
        {
            // Builds the CashPaid lines for one registry payment. For utilities (paidType 1) it
            // asks MelviNia how cashPaidSum splits across services and adds one line per returned
            // item. Types 2 to 4 each add a single line with VAT 20 and no account suffix;
            // penalties are PaidPeni, while duty and other share PaidOther and differ only by
            // TypePaid. Any other paidType leaves the list empty.
            if (paidType == 1)
            {
                ResponseData ResponseDataDistributions = MelviNia.GetPaymentDistributions(WebTokensWorker.CheckToken(), accountId, cashPaidSum);
                // An empty distribution falls back to a single line with VAT 20 named from
                // typeName, e.g. typeName "ГКУ", fls 77 and a sum of 500 give one line "ГКУ
                // (ЛС:77)" of 500.
                if (ResponseDataDistributions.Data.Count > 0)
                {
                    foreach (var v in ResponseDataDistributions.Data)
                    {
                        // Each distribution amount is used as returned, so the printed items add
                        // up to whatever the service gave, and the cast truncates wat to int.
                        paids.Add(new CashPaid() { Type = CashPaidType.PaidGKU, PaidSum = v.amount, TypePaid = paidType, TypeName = v.service_name + " (ЛС:" + fls.ToString().Trim() + ")", Vat = (int)v.wat });
                    }
                }
                else
                {
                    paids.Add(new CashPaid() { Type = CashPaidType.PaidGKU, PaidSum = cashPaidSum, TypePaid = paidType, TypeName = typeName + " (ЛС:" + fls.ToString().Trim() + ")", Vat = 20 }); // Применение НДС 20 %
                }
            }
            else if (paidType == 2) // Пени
                paids.Add(new CashPaid() { Type = CashPaidType.PaidPeni, PaidSum = cashPaidSum, TypePaid = paidType, TypeName = typeName, Vat = 20 }); // Применение НДС 20 %
            else if (paidType == 3) // Госпошлина
                paids.Add(new CashPaid() { Type = CashPaidType.PaidOther, PaidSum = cashPaidSum, TypePaid = paidType, TypeName = typeName, Vat = 20 }); // Применение НДС 20 %
            else if (paidType == 4) // Прочее
                paids.Add(new CashPaid() { Type = CashPaidType.PaidOther, PaidSum = cashPaidSum, TypePaid = paidType, TypeName = typeName, Vat = 20 }); // Применение НДС 20 %
        }

        /// <summary> Получение номера текущей смены </summary>
        /// <returns> Признак выполнения операции </returns>
        public int GetSessionNo(KassaSettings kassaSettings)
        {
            // Returns the register's session number plus one, e.g. 41 gives 42. After any failure
            // it returns 0, so 0 means the number could not be read.
            try
            {
                cashUtil = null;
                InitCashUtil(kassaSettings);
                int shiftNo = cashUtil.GetSessionNo(kassaSettings.Serial_number);
                return shiftNo + 1;
            }
            catch (Exception)
            {
                MessageBox.Show("Сбой при получении номера смены.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return 0;
            }
        }

        /// <summary> Закрытие смены </summary>
        /// <returns> Признак выполнения операции </returns>
        public bool CloseSession(KassaSettings kassaSettings)
        {
            // The Z report is printed through PrintZReport, and any failure there arrives as its
            // fixed-text exception, which is what gets logged before false is returned.
            try
            {
                PrintZReport(kassaSettings);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "CashController");
                MessageBox.Show("Сбой при закрытии смены. Обратитесь в службу поддержки!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
        }

        /// <summary> Печать Z-отчета </summary>
        private void PrintZReport(KassaSettings kassaSettings)
        {
            // Every failure, including one from InitCashUtil, is replaced by an exception with a
            // fixed message, so the original details do not reach CloseSession.
            try
            {
                InitCashUtil(kassaSettings);
                cashUtil.PrintZReport(kassaSettings.Serial_number);
            }
            catch
            {
                throw new Exception("Сбой при печати Z-отчета.");
            }
        }

        /// <summary> Печать X-отчета </summary>
        public void PrintSession(KassaSettings kassaSettings)
        {
            // Failures are logged and shown but not rethrown, so the caller cannot tell whether
            // the X report printed.
            try
            {
                PrintXReport(kassaSettings);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "CashController");
                MessageBox.Show("Сбой при печати Х отчёта.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary> Печать X-отчета </summary>
        private void PrintXReport(KassaSettings kassaSettings)
        {
            try
            {
                InitCashUtil(kassaSettings);
                cashUtil.PrintXReport(kassaSettings.Serial_number);
            }
            catch (Exception ex)
            {
                // Rethrows a new exception that carries only the original message, which
                // PrintSession then logs.
                throw new Exception(ex.Message);
            }
        }
    }
}
