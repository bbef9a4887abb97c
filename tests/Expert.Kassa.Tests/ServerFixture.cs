/*
 * Shared base of the server-backed tests. It starts the test server from data.json, logs in, and
 * wraps the raw HTTP call, the reads of checks and journals, and the program's shift, sale, refund
 * and registry posting sequences. The tests share three things: the KKM_* files in the working
 * directory, the stored token and ApplicationState's currentUser. The constructor clears the files
 * and sets the other two before any test body runs. xUnit builds and disposes one fixture per
 * test, so each test works against a freshly started server.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Expert.Kassa.Util;
using Newtonsoft.Json.Linq;

namespace Expert.Kassa.Tests
{
    /// <summary>
    /// Each test gets a new cash-box server stand-in at the test App.config's urlApi and new
    /// registers (their KKM_* files are removed), and is logged in as the login window does. The
    /// helpers make the program's calls in the order its handlers make them.
    /// </summary>
    public abstract class ServerFixture : IDisposable
    {
        /// <summary>
        /// Read once for the whole run; Send and the server both use it, so requests reach the
        /// server that was started.
        /// </summary>
        public static readonly string UrlApi = ConfigurationManager.AppSettings["urlApi"];

        private readonly CashboxServer.Server server = new CashboxServer.Server(UrlApi, "data.json");

        protected readonly string token;

        protected ServerFixture()
        {
            // The KKM_* files are removed before anything prints, so Journal sees only this test's
            // output and the registers start over, which is why ShiftTests expects the first shift
            // to be numbered 1.
            foreach (string file in Directory.GetFiles(".", "KKM_*"))
            {
                File.Delete(file);
            }
            server.Start();
            // The login mirrors the login window: the token is stored, kassir becomes the current
            // user, and the access token is kept for the direct calls made through Send.
            Token login = MelviNia.Autorisation("kassir", "kassir");
            XMLWorker.WriteToken(login);
            ApplicationState.SetValue("currentUser", login.User);
            token = login.Access;
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Sends one request to UrlApi + path and blocks on Result, which keeps the helper
        /// synchronous. A null token sends no Authorization header, and a body is serialized as
        /// UTF-8 JSON. A reply that is not a JSON object makes Parse throw.
        /// </summary>
        public static JObject Send(HttpMethod method, string path, string token, object body = null)
        {
            using (HttpClient client = new HttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage(method, UrlApi + path);
                if (token != null)
                {
                    request.Headers.Add("Authorization", "JWT " + token);
                }
                if (body != null)
                {
                    request.Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
                }
                return JObject.Parse(client.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
            }
        }

        protected JArray Checks(int shift)
        {
            // The checks of one shift sit under the reply's data key.
            return (JArray)Send(HttpMethod.Get, "cashbox/checks?shift=" + shift, token)["data"];
        }

        protected static string Journal(KassaSettings settings)
        {
            // The register writes its journal to KKM_<serial number>.txt in the working directory,
            // the file the constructor clears.
            return File.ReadAllText("KKM_" + settings.Serial_number + ".txt");
        }

        protected static CurrentPeriod Month(DateTime day)
        {
            // The period runs from the first of the month to one month later minus one day, so a
            // day in February of a leap year gives the 1st through the 29th. Both bounds are
            // formatted with ToString in the current culture.
            DateTime start = new DateTime(day.Year, day.Month, 1);
            return new CurrentPeriod(start.ToString(), start.AddMonths(1).AddDays(-1).ToString());
        }

        /// <summary> ListCash.openCash_Click </summary>
        protected CashList OpenShift(int cashbox, out KassaSettings settings)
        {
            settings = MelviNia.GetKassaSettings(cashbox, token).Data;
            // The shift number comes from the register, so the server shift follows the register's
            // count: 1 on fresh registers, 2 after a close.
            int shift = new CashController(settings).GetSessionNo(settings);
            return MelviNia.CreateCash(cashbox, shift, token).Data;
        }

        /// <summary> CashCardViewModel.CheckKKM with CheckDialog's lines: services of 1000.00, penalty, duty and an other kind </summary>
        protected List<CashPaid> Sell(CashController controller, KassaSettings settings, CashList shift, Accounts account)
        {
            // The server splits 1000.00 over the account's services, and each share becomes a
            // type-1 line with its service name and VAT rate.
            List<CashPaid> paids = MelviNia.GetPaymentDistributions(token, account.Id, 1000m).Data
                .Select(d => new CashPaid { Type = CashPaidType.PaidGKU, Source_type = -1, PaidSum = d.amount, TypePaid = 1, TypeName = d.service_name, Vat = (int)d.wat }).ToList();
            // The other-kind line uses the first type listed for the organization of the shift's
            // cashbox.
            TypeOtherPaid other = MelviNia.GetListTypeOtherPaid(token, shift.Cashbox.Org).Data[0];
            paids.Add(new CashPaid { Type = CashPaidType.PaidPeni, Source_type = -1, PaidSum = 20.30m, TypePaid = 2, TypeName = "Платеж по пени" });
            paids.Add(new CashPaid { Type = CashPaidType.PaidLegalCosts, Source_type = 1, PaidSum = 300m, TypePaid = 3, TypeName = "Гос. пошлина" });
            paids.Add(new CashPaid { Type = CashPaidType.PaidOther, Source_type = -1, PaidSum = 150m, TypePaid = 4, TypeName = other.Name, TypeOtherPaid = other.Id });
            // 1500 is tendered against the 1470.30 total of all lines, and the account code string
            // is converted to the number that appears in the journal.
            controller.Pay(settings, account.Id, Convert.ToInt64(account.Code), account.Org_name, account.Address, new DataTable(), paids, 0, 1500m, 1470.30m, "", 0, shift.Id, DateTime.Now.Date, "");
            return paids;
        }

        /// <summary> CashCardViewModel.ReturnCheckKKM with AddPaids </summary>
        protected void Refund(CashController controller, KassaSettings settings, JToken check)
        {
            // Rebuilds the lines from the saved check's payments. Types 1 and 2 take the
            // payment-type name, and types 3 and 4 take the service name. The service id becomes
            // the source for duty and the other-kind type for type 4. VAT is fixed at 20.
            CheckParamsData details = MelviNia.GetParamsChecks((int)check["id"], token);
            List<CashPaid> paids = details.Data.Payments.Select(p => new CashPaid
            {
                TypePaid = p.Payment_type.Id,
                PaidSum = p.Amount,
                TypeName = p.Payment_type.Id == 1 || p.Payment_type.Id == 2 ? p.Payment_type.Name : p.Service.Name,
                Source_type = p.Payment_type.Id == 3 ? Convert.ToInt32(p.Service.Id) : -1,
                TypeOtherPaid = p.Payment_type.Id == 4 ? Convert.ToInt32(p.Service.Id) : 0,
                Vat = 20
            }).ToList();
            // The first payment supplies the account, organization, payment method and email, and
            // the saved amount is passed as both tendered and total.
            PaimentsReestr first = details.Data.Payments[0];
            controller.PayReverce(settings, first.Account.Id, Convert.ToInt64((string)check["account_code"]), first.Org, (string)check["payer_address"], new DataTable(), paids,
                first.Method, details.Data.Amount, details.Data.Amount, first.Account.Email, 0, details.Shift.Id, DateTime.Now.Date, (int)check["id"]);
        }

        /// <summary> CashCardViewModel.OpenListReestrClick: the registry dialog joins every registry to post, then RegistrateCheck runs for each payment </summary>
        protected void PostRegistries(CashController controller, KassaSettings settings, CashList shift, CurrentPeriod period)
        {
            // The ids of the registries still to post in the period are joined with commas, as in
            // "1,2", and their payments are fetched as one list.
            string ids = string.Join(",", MelviNia.GetListReestrs(shift.Id.ToString(), period, "0", token, "gku").Data.Select(r => r.Id));
            foreach (PaimentsReestr payment in MelviNia.GetPaimentsReestrs(ids, token).Data)
            {
                // The account number is the first run of digits in the code, so "1000101" gives
                // 1000101.
                long fls = long.Parse(Regex.Match(payment.Account.Code, @"\d+").Value);
                string typeName = payment.Payment_type.Id == 4 || payment.Payment_type.Id == 3 ? payment.Service.Name : payment.Payment_type.Name;
                // Zero and positive amounts are posted as payments. A negative one, such as -300,
                // goes to ReversePaidByReestr as 300.
                if (payment.Amount >= 0)
                {
                    controller.PayByReestr(settings, fls, shift.Id, period.Start, DateTime.Now.Date, payment.Amount, payment.Id, payment.Account.Email, payment.Payment_type.Id, typeName, payment.Account.Id);
                }
                else
                {
                    controller.ReversePaidByReestr(settings, fls, shift.Id, period.Start, DateTime.Now.Date, Math.Abs(payment.Amount), payment.Id, payment.Account.Email, payment.Payment_type.Id, typeName, payment.Account.Id);
                }
            }
        }
    }
}
