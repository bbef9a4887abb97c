/*
 * Drives a cash-register shift card. It shows the shift's checks with their count and total. It
 * runs sales, returns, X-reports, shift closing, posting and cancelling of payment registries, and
 * re-saving of checks the server marks with ColorRow 2. Actions call MelviNia for server data and
 * CashController for the fiscal device, and those that post checks then call FillGrid to reload
 * the list, totals and button flags. Batch actions hand a per-item step method and EndProcess to
 * the main view's StartProcess; the steps read paimentsReestr or listNotLoadChecks by index and
 * share the ifCorrectOperation flag, which EndProcess reads and resets. Buttons follow two rules:
 * a shift with Finish_date set allows no operations, and any ColorRow 2 check hides the registry
 * buttons until it is loaded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Expert.Kassa.Commands;
using Expert.Kassa.Dialogs;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Expert.Kassa.Util;
using System.Threading.Tasks;
using MvvmStarter.Views;
using Newtonsoft.Json;

namespace Expert.Kassa.ViewModels
{
    /// <summary>
    /// Представление свойств ККМ модели.
    /// </summary>
    internal class CashCardViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Device settings read once in the constructor; used to build cashController and passed to
        /// every CashController call.
        /// </summary>
        private KassaSettings kassaSettings;
        /// <summary>
        /// Main window captured in the constructor; used for the busy indicator, to start a posting
        /// run and to stop a batch run after a failed step.
        /// </summary>
        private MainView view;
        /// <summary>
        /// Display strings for the summary panel; amounts are formatted with "0.00", so 1234.5
        /// shows as 1234.50, with the decimal separator of the current culture.
        /// </summary>
        private string countCheck;
        private string sumChecks;
        private string sumLastCheck;
        private string getPaid;
        private string changePaid;
        /// <summary>
        /// Payment items of the selected registry, filled by OpenListReestrClick or
        /// ReturnListReestrClick and read by index by RegistrateCheck or RegistrateReverseCheck
        /// during a run, so each new selection replaces the items of the previous run.
        /// </summary>
        private PaimentsReestr[] paimentsReestr;
        private CashController cashController;
        /// <summary>
        /// Registry list written by GetListReestrsAsync and passed to SelectPaidReestrDialog right
        /// after the await.
        /// </summary>
        private DataReestrList reestrList;
        private CashCheck selectedCheck;
        /// <summary>
        /// Snapshot of ColorRow 2 checks taken when loading starts; LoadCheck indexes this list, so
        /// the step counter refers to a fixed list even though CurrentCashCheck is replaced by
        /// later refreshes.
        /// </summary>
        private List<CashCheck> listNotLoadChecks;
        /// <summary>
        /// Button flags exposed through the properties below; set by SetVisibleButtoms and
        /// SetVisibleButtonsFromHaveChackLocalDB.
        /// </summary>
        private bool checkButtonVisible;
        private bool xReportButtonVisible;
        private bool closeSesionButton;
        private bool openListReestrButton;
        private bool loadChecksToDBButton;
        private bool returnListReestrButton;

        /// <summary>
        /// Shift record shown by this card; CloseSession replaces it with the record returned by
        /// the server, and its Finish_date decides whether operations are allowed.
        /// </summary>
        public CashList cashList { get; set; }
        /// <summary>
        /// Id of the shift open on the cashbox when a cancellation run starts; reverse checks are
        /// registered into it, not into cashList.Id.
        /// </summary>
        public int NewOpenSession { get; set; }

        /// <summary>
        /// Unsorted backing list; reads go through CurrentCashCheck, which returns a sorted copy.
        /// </summary>
        private List<CashCheck> currentCashCheck = new List<CashCheck>();
        /// <summary>
        /// Shared by every batch run. It is cleared by a failed step and set back to true by
        /// EndProcess, so each run starts anew.
        /// </summary>
        private bool ifCorrectOperation = true;
        /// <summary>
        /// Takes the first run of digits in an account code as the account number, so "AB-0125/3"
        /// gives 125; a code with no digits leaves the callers with 0.
        /// </summary>
        private string patternFLS = @"\d+";

        #region Properties
        public CashCheck SelectedCheck
        {
            get { return selectedCheck; }
            set
            {
                selectedCheck = value;
                OnPropertyChanged("SelectedCheck");
            }
        }

        public bool CheckButtonVisible
        {
            get { return checkButtonVisible; }
            set
            {
                checkButtonVisible = value;
                OnPropertyChanged("CheckButtonVisible");
            }
        }

        public bool XReportButtonVisible
        {
            get { return xReportButtonVisible; }
            set
            {
                xReportButtonVisible = value;
                OnPropertyChanged("XReportButtonVisible");
            }
        }

        public bool CloseSesionButton
        {
            get { return closeSesionButton; }
            set
            {
                closeSesionButton = value;
                OnPropertyChanged("CloseSesionButton");
            }
        }

        public bool OpenListReestrButton
        {
            get { return openListReestrButton; }
            set
            {
                openListReestrButton = value;
                OnPropertyChanged("OpenListReestrButton");
            }
        }

        public bool ReturnListReestrButton
        {
            get { return returnListReestrButton; }
            set
            {
                returnListReestrButton = value;
                OnPropertyChanged("ReturnListReestrButton");
            }
        }

        public bool LoadChecksToDBButton
        {
            get { return loadChecksToDBButton; }
            set
            {
                loadChecksToDBButton = value;
                OnPropertyChanged("LoadChecksToDBButton");
            }
        }

        /// <summary>
        /// Each read builds a new list sorted by Check_number, so changes to the returned list do
        /// not reach the field and two reads give two different list objects.
        /// </summary>
        public List<CashCheck> CurrentCashCheck
        {
            get 
            {
                if (currentCashCheck != null) return currentCashCheck.OrderBy(c => c.Check_number).ToList();
                else
                    return null;
            }
            set
            {
                currentCashCheck = value;
                OnPropertyChanged("CurrentCashCheck");
            }
        }

        public string CountCheck
        {
            get { return countCheck; }
            set
            {
                countCheck = value;
                OnPropertyChanged("CountCheck");
            }
        }

        public string SumChecks
        {
            get { return sumChecks; }
            set
            {
                sumChecks = value;
                OnPropertyChanged("SumChecks");
            }
        }

        public string SumLastCheck
        {
            get { return sumLastCheck; }
            set
            {
                sumLastCheck = value;
                OnPropertyChanged("SumLastCheck");
            }
        }

        public string GetPaid
        {
            get { return getPaid; }
            set
            {
                getPaid = value;
                OnPropertyChanged("GetPaid");
            }
        }

        public string ChangePaid
        {
            get { return changePaid; }
            set
            {
                changePaid = value;
                OnPropertyChanged("ChangePaid");
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// Commands are created on first read and cached in the fields below, so bindings get the
        /// same instance on every later read.
        /// </summary>
        public ICommand CloseCash
        {
            get
            {
                if (closeCash == null)
                    closeCash = new DelegateCommand(CloseSession);
                return closeCash;
            }
        }

        public ICommand OpenListReestr
        {
            get 
            {
                if (openListReestr == null)
                    openListReestr = new DelegateCommand(OpenListReestrClick);
                return openListReestr;
            }
            
        }

        public ICommand ReturnListReestr
        {
            get
            {
                if (returnListReestr == null)
                    returnListReestr = new DelegateCommand(ReturnListReestrClick);
                return returnListReestr;
            }

        }

        public ICommand PrintXReport
        {
            get 
            {
                if (printXReport == null)
                    printXReport = new DelegateCommand(PrintXReportKKM);
                return printXReport;
            }
            
        }

        public ICommand Check
        {
            get 
            {
                if (check == null)
                    check = new DelegateCommand(CheckKKM);
                return check;
            }
            
        }

        public ICommand ReturnCheck
        {
            get 
            {
                if (returnCheck == null)
                    returnCheck = new DelegateCommand(ReturnCheckKKM);
                return returnCheck;
            }
            
        }

        public ICommand LoadChecksToDB
        {
            get
            {
                if (loadChecksToDB == null)
                    loadChecksToDB = new DelegateCommand(LoadChecksToDBClick);
                return loadChecksToDB;
            }

        }

        private DelegateCommand closeCash;
        private DelegateCommand openListReestr;
        private DelegateCommand returnListReestr;
        private DelegateCommand printXReport;
        private DelegateCommand check;
        private DelegateCommand returnCheck;
        private DelegateCommand loadChecksToDB;
        #endregion

        /// <summary>
        /// Takes shared state from CashCheckControler, CashService and MainViewControler. Count and
        /// total are written to the backing fields directly, which raises no change notification.
        /// </summary>
        public CashCardViewModel()
        {
            cashList = CashCheckControler.CashList;
            kassaSettings = CashService.KassaSettings.Data;
            cashController = new CashController(kassaSettings);
            view = MainViewControler.MainView;
            currentCashCheck = CashCheckControler.CurrentCashCheck;
            int count = 0;
            // A null list gives count 0 and SumCash returns 0, so the panel shows 0 and 0.00.
            if (CashCheckControler.CurrentCashCheck != null) count = CashCheckControler.CurrentCashCheck.Count;
            sumChecks = SumCash(CashCheckControler.CurrentCashCheck).ToString("0.00");
            countCheck = count.ToString();
            // Order matters: SetVisibleButtonsFromHaveChackLocalDB runs second and may turn
            // OpenListReestrButton off again when unloaded checks exist.
            SetVisibleButtoms();
            SetVisibleButtonsFromHaveChackLocalDB(currentCashCheck);



        }

        /// <summary>
        /// All four flags follow one rule: operations are allowed only while Finish_date is null,
        /// that is, while the shift is open.
        /// </summary>
        private void SetVisibleButtoms()
        {
            //Если сессиия закрыта, отключаем возможность выполнения каких либо операций
            CheckButtonVisible = cashList.Finish_date == null;
            XReportButtonVisible = cashList.Finish_date == null;
            CloseSesionButton = cashList.Finish_date == null;
            OpenListReestrButton = cashList.Finish_date == null;
        }

        /// <summary>
        /// Adds Amount over all checks; null or empty input gives 0. Example: 100.00 and 49.50 give
        /// 149.50.
        /// </summary>
        private decimal SumCash(List<CashCheck> cashCheck)
        {
            decimal sum = 0m;
            if (cashCheck != null && cashCheck.Count > 0)
                for (int i = 0; i < cashCheck.Count; i++)
                {
                    sum += cashCheck[i].Amount;
                }

            return sum;
        }

        /// <summary>
        /// After confirmation chooses by the check list. A null or empty list closes the shift on
        /// the server only. A non-empty list must have no ColorRow 2 checks, otherwise an error is
        /// shown. Then the session is closed on the device, and the shift is closed on the server
        /// only if the device returns true. A false device result leaves the shift open and shows
        /// no message.
        /// </summary>
        private void CloseSession()
        {
            if (MessageBox.Show("Внимание! Смена будет закрыта. Закрыть смену?", "Подтверждение закрытия смены",
                            MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // The token is fetched before the branch because every server path below needs it.
                string token = WebTokensWorker.CheckToken();
                if (CurrentCashCheck == null)
                {
                    // The returned record replaces cashList, so SetVisibleButtoms next reads its
                    // Finish_date.
                    cashList = MelviNia.CloseCash(cashList.Id, token);
                    SetVisibleButtoms();
                    return;
                }
                else
                    if (CurrentCashCheck.Count > 0)
                    {
                        if (!IsHaveNotLoadChekcs(CurrentCashCheck))
                        { 
                            //Если чеки имеются, закрываем смену на кассовом аппарате
                            if (cashController.CloseSession(kassaSettings))
                            {
                                cashList = MelviNia.CloseCash(cashList.Id, token);
                                SetVisibleButtoms();
                                return;
                            }
                        }
                        else
                        { 
                            MessageBox.Show("Внимание! В смене имеются незагруженные чеки.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    else
                    {
                        //Если чеки отстутствуют, закрываем смену без закрытия на кассовом аппарате
                        cashList = MelviNia.CloseCash(cashList.Id, token);
                        SetVisibleButtoms();
                    }
            }
        }

        /// <summary>
        /// The X-report is sent only when the shift has at least one check; otherwise nothing
        /// happens.
        /// </summary>
        private void PrintXReportKKM()
        {
            if (CurrentCashCheck != null && CurrentCashCheck.Count > 0)
                cashController.PrintSession(kassaSettings);
        }

        /// <summary>
        /// Turns each payment of a check into one CashPaid line by Payment_type.Id: 1 to PaidGKU, 2
        /// to PaidPeni, 3 to PaidLegalCosts with Source_type 1 or 2 taken from Service.Id "1" or
        /// "2", and 4 to PaidOther. A type 3 payment with another service id, or any other type id,
        /// adds no line. Every line carries Vat 20.
        /// </summary>
        private List<CashPaid> AddPaids(CheckParamsData checkParamsData)
        {
            List<CashPaid> cashPaids = new List<CashPaid>();
            foreach (var payment in checkParamsData.Data.Payments)
            {
                if (payment.Payment_type.Id == 1)
                {
                    // The line name switches to the capital-repair label when the account code
                    // contains the capital-repair text; otherwise the payment type name is used.
                    cashPaids.Add(new CashPaid()
                    {
                        Type = CashPaidType.PaidGKU,
                        Source_type = -1,
                        PaidSum = payment.Amount,
                        TypePaid = 1,
                        TypeName = payment.Account.Code.IndexOf("Капитальный ремонт") != -1 ? "Взнос на кап.ремонт" : payment.Payment_type.Name,
                        Vat = 20
                    });
                }

                if (payment.Payment_type.Id == 2)
                {
                    cashPaids.Add(new CashPaid()
                    {
                        Type = CashPaidType.PaidPeni,
                        Source_type = -1,
                        PaidSum = payment.Amount,
                        TypePaid = 2,
                        TypeName = payment.Payment_type.Name,
                        Vat = 20
                    });
                }
                if (payment.Payment_type.Id == 3 && payment.Service.Id == "1")
                {
                    cashPaids.Add(new CashPaid()
                    {
                        Type = CashPaidType.PaidLegalCosts,
                        Source_type = 1,
                        PaidSum = payment.Amount,
                        TypePaid = 3,
                        TypeName = payment.Service.Name,
                        Vat = 20
                    });
                }
                if (payment.Payment_type.Id == 3 && payment.Service.Id == "2")
                {
                    cashPaids.Add(new CashPaid()
                    {
                        Type = CashPaidType.PaidLegalCosts,
                        Source_type = 2,
                        PaidSum = payment.Amount,
                        TypePaid = 3,
                        TypeName = payment.Service.Name,
                        Vat = 20
                    });
                }
                //Другое
                if (payment.Payment_type.Id == 4)
                {
                    // Service.Id must be numeric here: Convert.ToInt32 throws FormatException
                    // otherwise, and the exception leaves AddPaids.
                    cashPaids.Add(new CashPaid()
                    {
                        Type = CashPaidType.PaidOther,
                        Source_type = -1,
                        PaidSum = payment.Amount,
                        TypePaid = 4,
                        TypeName = payment.Service.Name,
                        TypeOtherPaid = Convert.ToInt32(payment.Service.Id),
                        Vat = 20
                    });
                }
            }
            return cashPaids;
        }

        /// <summary>
        /// Refunds the selected sale. Nothing happens with no selection, and only Check_type 1 can
        /// be returned. The check's parameters are fetched from the server and confirmed by the
        /// user. They are then converted to lines by AddPaids and sent to PayReverce, after which
        /// the grid is reloaded.
        /// </summary>
        private void ReturnCheckKKM()
        {
            //Определяем выделенную строку
            CashCheck selrow = SelectedCheck;
            if (selrow != null)
            {
                //Возвращать чеки должны только с типом=1
                if (selrow.Check_type == 1)
                {
                    string token = WebTokensWorker.CheckToken();
                    // A null result ends the method without a message.
                    CheckParamsData checkParamsData = MelviNia.GetParamsChecks(selrow.Id, token);
                    if (checkParamsData != null)
                    {
                        if ((MessageBox.Show("Внимание, по ФЛС:" + selrow.Account_code + " бутет проведен Возврат продажи на сумму " + checkParamsData.Data.Amount.ToString("0.00") + ". Продолжить?", "Предупреждение", MessageBoxButton.OKCancel, MessageBoxImage.Warning)) == MessageBoxResult.OK)
                        {
                            DataTable dt = new DataTable();
                            List<CashPaid> cashPaids = AddPaids(checkParamsData);
                            // Account id, organization, method and e-mail come from Payments[0],
                            // so the parameters must hold at least one payment. Account_code must
                            // be numeric for Convert.ToInt64. Paid and total are both the check
                            // amount, and the shift id comes from the check's parameters.
                            cashController.PayReverce(kassaSettings, checkParamsData.Data.Payments[0].Account.Id, System.Convert.ToInt64(selrow.Account_code), checkParamsData.Data.Payments[0].Org, selrow.Payer_address, dt, cashPaids, checkParamsData.Data.Payments[0].Method, checkParamsData.Data.Amount, checkParamsData.Data.Amount, checkParamsData.Data.Payments[0].Account.Email, 0, checkParamsData.Shift.Id, DateTime.Now.Date, selrow.Id);

                            SumLastCheck = checkParamsData.Data.Amount.ToString("0.00");
                            GetPaid = checkParamsData.Data.Amount.ToString("0.00");
                            // Paid equals total here, so change is always 0.00.
                            ChangePaid = (checkParamsData.Data.Amount - checkParamsData.Data.Amount).ToString("0.00");

                            //Обновление списка чеков.
                            FillGrid();
                        }
                    }

                    return;
                }
                else
                {
                    MessageBox.Show("Нельзя вернуть Возврат продажи.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }
        }

        /// <summary>
        /// Sale flow in two modal dialogs. The account search must return true and an account
        /// before the check dialog opens. Only a confirmed check dialog sends Pay to the device,
        /// with an empty e-mail and this shift's id. Both dialogs are disposed on every exit path
        /// by their using blocks.
        /// </summary>
        private void CheckKKM()
        {
            using (SearchFLSDialog searchFLSDialog = new SearchFLSDialog(cashList.Cashbox.Org))
            {
                //Если найден ФЛС, вызываем окно для проведения чека
                if ((searchFLSDialog.ShowDialog()).GetValueOrDefault() && searchFLSDialog.Account != null)
                {
                    using (CheckDialog checkDialog = new CheckDialog(searchFLSDialog.Account, cashList.Cashbox.Org))
                    {
                        if ((checkDialog.ShowDialog()).GetValueOrDefault())
                        {
                            DataTable dt = new DataTable();
                            cashController.Pay(kassaSettings, checkDialog.AccountId, checkDialog.Fls, checkDialog.CompanyText, checkDialog.Address, dt, checkDialog.PaidsProperty, checkDialog.Type, checkDialog.CashPaidSum, checkDialog.CashTotalSum, "", 0, cashList.Id, DateTime.Now.Date, checkDialog.Description);
                            SumLastCheck = checkDialog.CashTotalSum.ToString("0.00");
                            GetPaid = checkDialog.CashPaidSum.ToString("0.00");
                            // Change is paid minus total: paid 1000.00 for total 850.50 shows
                            // 149.50.
                            ChangePaid = (checkDialog.CashPaidSum - checkDialog.CashTotalSum).ToString("0.00");

                            //Обновление списка чеков.
                            FillGrid();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Runs the blocking server call on the thread pool so the window stays responsive while
        /// the busy indicator shows. Callers await it, so reestrList is set before the selection
        /// dialog reads it.
        /// </summary>
        private async Task GetListReestrsAsync(string with_check, string token, string service_type)
        {
            view.busyIndicator.IsBusy = true;
            // The local variable shadows the field; the field is written only after the call
            // completes.
            DataReestrList reestrList = await Task.Run(() =>
            {
                return MelviNia.GetListReestrs(cashList.Id.ToString(), MainViewControler.CurentPeriod, with_check, token, service_type);
            });
            this.reestrList = reestrList;
            view.busyIndicator.IsBusy = false;
        }

        /// <summary>
        /// Loads registries with with_check "0" and service "gku" and lets the user pick one. After
        /// confirmation it starts a run that calls RegistrateCheck per payment and EndProcess at
        /// the end. A cancelled dialog, an empty selection or a No answer does nothing.
        /// </summary>
        private async void OpenListReestrClick()
        {
            string token = WebTokensWorker.CheckToken();
            string with_check = "0";
            string service_type = "gku";
            await GetListReestrsAsync(with_check, token, service_type);
            bool isReverse = false;
            using (SelectPaidReestrDialog selectPaidReestrDialog = new SelectPaidReestrDialog(reestrList, cashList.Id, isReverse, "0"))
            {
                if ((selectPaidReestrDialog.ShowDialog()).GetValueOrDefault())
                {
                    DataPaimentsReestr dataPaimentsReestr = selectPaidReestrDialog.DataPaimentsReestr;
                    paimentsReestr = dataPaimentsReestr.Data;
                    // The question is shown only for a non-empty list, because && stops at the
                    // length test.
                    if (paimentsReestr.Length > 0 && MessageBox.Show("Внимание! В смену будут проведены платежи из выбранных реестров, продолжить?", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == MessageBoxResult.Yes)
                        view.StartProcess("Проводка платежей по ККМ", 0, 1, paimentsReestr.Length, RegistrateCheck, EndProcess);
                }
            }
        }

        /// <summary>
        /// One step of the posting run. It reads item counter of paimentsReestr, derives the
        /// account number and type name, and registers the item through RegistrateCheckByOne. It
        /// returns progress text on success, and null when counter is past the end, when the step
        /// fails (after stopping the run) or when an exception is logged.
        /// </summary>
        private string RegistrateCheck(int counter)
        {
            string ret = null;
            if (paimentsReestr != null && counter < paimentsReestr.Length)
            {
                try
                {
                    // Example: code "12/7" gives 12. A digit run beyond the long range makes
                    // long.Parse throw; the catch below logs it and stops the run.
                    Match match = Regex.Match(paimentsReestr[counter].Account.Code, patternFLS);
                    long fls = match.Success ? long.Parse(match.Value) : 0;
                    long accountId = paimentsReestr[counter].Account.Id;
                    decimal cashPaidSum = paimentsReestr[counter].Amount;
                    long idOpl = paimentsReestr[counter].Id;
                    string eMail = paimentsReestr[counter].Account.Email;
                    int paidType = paimentsReestr[counter].Payment_type.Id;
                    // Types 3 and 4 are named by their service, all others by the payment type.
                    string typeName = paimentsReestr[counter].Payment_type.Id == 4 || paimentsReestr[counter].Payment_type.Id == 3 ? paimentsReestr[counter].Service.Name : paimentsReestr[counter].Payment_type.Name;
                    if (RegistrateCheckByOne(accountId, cashPaidSum, idOpl, eMail, paidType, typeName, fls))
                    {
                        if (ifCorrectOperation)
                        {
                            // The counter is printed as received, followed by the item count and
                            // the account code.
                            ret = "Выполнено: " + counter.ToString() + " из " + paimentsReestr.Length.ToString() + ": " + (paimentsReestr[counter].Account.Code != null ? paimentsReestr[counter].Account.Code.ToString() : string.Empty);
                            ifCorrectOperation = true;
                        }
                    }
                    else
                        view.StopProcess();
                }
                catch (Exception ex)
                {
                    // Both the message and the whole item as JSON are logged, tagged with the step
                    // index.
                    Logger.Error(ex.Message, String.Format("CashCardViewModel.RegistrateCheck[{0}]", counter));
                    Logger.Error(JsonConvert.SerializeObject(paimentsReestr[counter]), String.Format("CashCardViewModel.RegistrateCheck[{0}]", counter));
                    view.StopProcess();
                }
            }
            return ret;
        }

        /// <summary>
        /// Turns a PayByReestr exception into false and clears ifCorrectOperation, so EndProcess
        /// later skips the success message.
        /// </summary>
        private bool RegistrateCheckByOne(long accountId, decimal cashPaidSum, long idOpl, string eMail, int paidType, string typeName, long fls)
        {
            try
            {
                PayByReestr(accountId, cashPaidSum, idOpl, eMail, paidType, typeName, fls);
                return true;
            }
            catch (Exception e)
            {
                ifCorrectOperation = false;
                Logger.Error(e, "CashCardView");
                return false;
            }
        }

        /// <summary>
        /// The sign picks the device operation: 150.00 is registered as a payment, and -150.00 as a
        /// refund of 150.00 through Math.Abs; zero goes the payment path. Both use this card's
        /// shift id and the start of the current period.
        /// </summary>
        private void PayByReestr(long accountId, decimal cashPaidSum, long idOpl, string eMail, int paidType, string typeName, long fls)
        {
            if (cashPaidSum >= 0)
            {
                cashController.PayByReestr(kassaSettings, fls, cashList.Id, MainViewControler.CurentPeriod.Start, DateTime.Now.Date, cashPaidSum, idOpl, eMail, paidType, typeName, accountId);
            }
            //Если сумма < 0, то это возврат и нам необходимо умножить ее на -1
            else
            {
                cashController.ReversePaidByReestr(kassaSettings, fls, cashList.Id, MainViewControler.CurentPeriod.Start, DateTime.Now.Date, Math.Abs(cashPaidSum), idOpl, eMail, paidType, typeName, accountId);
            }
        }

        /// <summary>
        /// Completion callback of every batch run in this class: reloads the grid, shows success
        /// only when no step cleared ifCorrectOperation, then resets the flag for the next run.
        /// </summary>
        public void EndProcess()
        {
            FillGrid();
            if (ifCorrectOperation)
                MessageBox.Show("Платежи проведены!");
            ifCorrectOperation = true;

        }

        /// <summary>
        /// Reloads this shift's checks from the server. Count, total and load-related buttons are
        /// recomputed through the property setters, which raise change notifications. A null
        /// response keeps the previous list and totals.
        /// </summary>
        private void FillGrid()
        {
            string token = WebTokensWorker.CheckToken();
            List<CashCheck> cashChecks = MelviNia.GetCashChecks(cashList.Id, token);
            if (cashChecks != null)
            {
                CurrentCashCheck = cashChecks;
                int count = CurrentCashCheck.Count;
                SumChecks = SumCash(CurrentCashCheck).ToString("0.00");
                CountCheck = count.ToString();

                SetVisibleButtonsFromHaveChackLocalDB(CurrentCashCheck);
            }
        }

        /// <summary>
        /// A ColorRow 2 check turns on only the load button and turns off both registry buttons;
        /// posting also needs an open shift.
        /// </summary>
        private void SetVisibleButtonsFromHaveChackLocalDB(List<CashCheck> cashChecks)
        {
            bool isHaveNotLoadChekcs = IsHaveNotLoadChekcs(cashChecks);
            //Кнопка загрузки чеков в локальную БД
            LoadChecksToDBButton = isHaveNotLoadChekcs;
            //Кнопка проведения реестров
            OpenListReestrButton = cashList.Finish_date == null && !isHaveNotLoadChekcs;
            //Кнопка выгрузки реестра
            ReturnListReestrButton = !isHaveNotLoadChekcs;
        }

        /// <summary>
        /// Cancellation flow. It loads registries with with_check "1", lets the user pick one, then
        /// asks the server which shift is open on this cashbox. With no open shift it refuses.
        /// Otherwise it stores that shift in NewOpenSession and runs RegistrateReverseCheck over
        /// the registry items, ending with EndProcess.
        /// </summary>
        private async void ReturnListReestrClick()
        {

            string token = WebTokensWorker.CheckToken();
            string with_check = "1";
            string service_type = "gku";
            await GetListReestrsAsync(with_check, token, service_type);
            bool isReverse = true;

            using (SelectPaidReestrDialog selectPaidReestrDialog = new SelectPaidReestrDialog(reestrList, cashList.Id, isReverse, "1"))
            {
                if ((selectPaidReestrDialog.ShowDialog()).GetValueOrDefault())
                {
                    // The open shift is looked up by cashbox id, so it can differ from cashList
                    // when this card shows a closed shift.
                    DataCashbox openSession = MelviNia.GetOpenCash(cashList.Cashbox.Id.ToString(), token);

                    if (openSession.Data.Opened_shift == null)
                    {
                        MessageBox.Show("Для отмены необходимо открыть смену.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                    else
                    {
                        if (paimentsReestr != null)
                            paimentsReestr = null;
                        paimentsReestr = selectPaidReestrDialog.DataPaimentsReestr.Data;
                        // Opened_shift must convert to int; PayReverseByReestr reads this value
                        // for every item of the run.
                        NewOpenSession = Convert.ToInt32(openSession.Data.Opened_shift);
                        if (paimentsReestr.Length > 0)
                        {
                            if (MessageBox.Show("Внимание! В смене будут отменены платежи из реестра  " + selectPaidReestrDialog.SelectedReestr.ToString() + " , продолжить?", "Внимание!", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == MessageBoxResult.Yes)
                                MainViewControler.MainView.StartProcess("Отмена платежей по ККМ", 0, 1, paimentsReestr.Length, RegistrateReverseCheck, EndProcess);
                        }
                        else
                        {
                            MessageBox.Show("В реестре  " + selectPaidReestrDialog.SelectedReestr.ToString() + " отсутствуют платежи для отмены.", "Внимание!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a run only when there are checks with ColorRow 2; the snapshot is stored in
        /// listNotLoadChecks before StartProcess so LoadCheck can index it.
        /// </summary>
        private void LoadChecksToDBClick()
        {
            if (CurrentCashCheck != null)
            {
                listNotLoadChecks = GetNotLoadChecksParametrs(CurrentCashCheck);
                if (listNotLoadChecks.Count > 0)
                    MainViewControler.MainView.StartProcess("Допроводка чеков", 0, 1, listNotLoadChecks.Count, LoadCheck, EndProcess);
            }
        }

        /// <summary>
        /// One step of the load run. It passes all fields of check counter to LoadCheckByOne with a
        /// freshly fetched token. It returns progress text, or null when counter is past the end or
        /// a failure has stopped the run.
        /// </summary>
        private string LoadCheck(int counter)
        {
            string ret = null;
            string token = WebTokensWorker.CheckToken();
            if (listNotLoadChecks != null && counter < listNotLoadChecks.Count)
            {
                if (LoadCheckByOne(listNotLoadChecks[counter].Cashshift, listNotLoadChecks[counter].Check_number, listNotLoadChecks[counter].Amount, listNotLoadChecks[counter].Check_type, listNotLoadChecks[counter].Rn_kkt, listNotLoadChecks[counter].Fn, listNotLoadChecks[counter].Fd, listNotLoadChecks[counter].Fp, listNotLoadChecks[counter].Inn, listNotLoadChecks[counter].Payment_id, listNotLoadChecks[counter].Payment_type, token, listNotLoadChecks[counter].Id, listNotLoadChecks[counter].Account_id, listNotLoadChecks[counter].Method, listNotLoadChecks[counter].Return_check, listNotLoadChecks[counter].Description))
                {
                    if (ifCorrectOperation)
                    {
                        ret = "Выполнено: " + counter.ToString() + " из " + listNotLoadChecks.Count.ToString() + ": " + (listNotLoadChecks[counter].Check_number.ToString() != null ? listNotLoadChecks[counter].Check_number.ToString() : string.Empty);
                        ifCorrectOperation = true;
                    }
                }
                else
                    view.StopProcess();
            }
            return ret;
        }

        /// <summary>
        /// A null account_id selects the registry save, keyed by payment id and type; otherwise the
        /// direct save with account, method, return check and description is used. Any exception
        /// clears ifCorrectOperation and returns false.
        /// </summary>
        private bool LoadCheckByOne(long cashshift, int check_number, decimal amount, int check_type, string rn_kkt, string fn, string fd, string fp, string inn, long payment_id, long payment_type, string token, int idCheck, long? account_id, int? method, string return_check, string description)
        {
            try
            {
                //Указываем, это чек допроведен из реестра или нет

                if (account_id == null)
                {
                    MelviNia.SaveCheckByReestrNotLoad(cashshift, check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, payment_id, payment_type, token, idCheck);
                    return true;
                }
                MelviNia.SaveCheckNotLoad(cashshift, check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, account_id, method, return_check, token, idCheck, description);
                return true;
            }
            catch (Exception e)
            {
                ifCorrectOperation = false;
                Logger.Error(e, "LoadCheckByOne");
                return false;
            }
        }

        /// <summary>
        /// Cancellation step built like RegistrateCheck, but only type 4 is named by its service
        /// and there is no try here. An exception from parsing the account number leaves this
        /// method, while exceptions from the device call are caught by RegistrateReverseCheckByOne.
        /// </summary>
        private string RegistrateReverseCheck(int counter)
        {
            string ret = null;
            if (paimentsReestr != null && counter < paimentsReestr.Length)
            {
                Match match = Regex.Match(paimentsReestr[counter].Account.Code, patternFLS);
                long fls = match.Success ? long.Parse(match.Value) : 0;
                long accountId = paimentsReestr[counter].Account.Id;
                decimal cashPaidSum = paimentsReestr[counter].Amount;
                long idOpl = paimentsReestr[counter].Id;
                string eMail = paimentsReestr[counter].Account.Email;
                int paidType = paimentsReestr[counter].Payment_type.Id;
                string typeName = paimentsReestr[counter].Payment_type.Id == 4 ? paimentsReestr[counter].Service.Name : paimentsReestr[counter].Payment_type.Name;
                if (RegistrateReverseCheckByOne(accountId, cashPaidSum, idOpl, eMail, paidType, typeName, fls))
                {
                    if (ifCorrectOperation)
                    {
                        ret = "Выполнено: " + counter.ToString() + " из " + paimentsReestr.Length.ToString() + ": " + (paimentsReestr[counter].Account.Code != null ? paimentsReestr[counter].Account.Code.ToString() : string.Empty);
                        ifCorrectOperation = true;
                    }
                }
                else
                    view.StopProcess();
            }
            return ret;
        }

        /// <summary>
        /// Same contract as RegistrateCheckByOne: an exception clears ifCorrectOperation and
        /// returns false.
        /// </summary>
        private bool RegistrateReverseCheckByOne(long accountId, decimal cashPaidSum, long idOpl, string eMail, int paidType, string typeName, long fls)
        {
            try
            {
                PayReverseByReestr(accountId, cashPaidSum, idOpl, eMail, paidType, typeName, fls);
                return true;
            }
            catch (Exception e)
            {
                ifCorrectOperation = false;
                Logger.Error(e, "CashCardView");
                return false;
            }
        }

        /// <summary>
        /// Only items with a positive account number and a positive amount are cancelled on the
        /// device, in the shift from NewOpenSession. Other items are skipped yet still count as a
        /// successful step; for example, amount -20.00 or a code without digits (fls 0) does
        /// nothing.
        /// </summary>
        private void PayReverseByReestr(long accountId, decimal cashPaidSum, long idOpl, string eMail, int paidType, string typeName, long fls)
        {
            //Если сумма > 0, то это отмена
            if (fls > 0 && cashPaidSum > 0)
            {
                cashController.ReverseCheckByReestr(kassaSettings, fls, NewOpenSession, MainViewControler.CurentPeriod.Start, DateTime.Now.Date, cashPaidSum, idOpl, eMail, paidType, typeName, accountId);
            }
        }

        /// <summary>
        /// ColorRow 2 marks a check the server holds as not loaded; a null list counts as having
        /// none.
        /// </summary>
        private bool IsHaveNotLoadChekcs(List<CashCheck> listCashCheck)
        {
            if (listCashCheck != null)
                return listCashCheck.Any(c => c.ColorRow == 2);
            else
                return false;
        }

        /// <summary>
        /// Expects a non-null list; the only caller checks for null first.
        /// </summary>
        private List<CashCheck> GetNotLoadChecksParametrs(List<CashCheck> listCashCheck)
        {
            return listCashCheck.Where(l => l.ColorRow == 2).ToList();
        }
    }
}
