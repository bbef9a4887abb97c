/*
 * Builds the server addresses the client calls, each by appending a path and query to the urlApi
 * base, which is read from App.config once, when the class is first used. Fixed endpoints are
 * ready-made strings, and the methods insert identifiers, filters and amounts. The base is joined
 * by plain concatenation, so urlApi has to end with a slash. Query values are placed exactly as
 * given, with no escaping.
 */
using Expert.Kassa.Types;
using System.Configuration;
using System.Globalization;
namespace Expert.Kassa.Model
{
    /// <summary>
    /// If urlApi is absent from appSettings, the base is null and every address reduces to its
    /// relative path. GetPaymentDistributions(42, 150.5m) yields the PaymentDistributions address
    /// followed by /42/?amount=150.50, because F with the invariant culture prints two decimals and
    /// a dot.
    /// </summary>
    static class Urls
    {
        private const string DateFormat = "yyyy-MM-ddTHH:mm:ss";

        /// <summary>
        /// Base address of the server API, the appSettings key urlApi of App.config.
        /// </summary>
        private static readonly string
            urlApi = ConfigurationManager.AppSettings["urlApi"];

        //Изначальные запросы
        internal static readonly string Autorisation =
            urlApi + "api/login",
            UpdateToken = urlApi + "api/refresh",
            ListCash = urlApi + "cashbox/shifts",
            ListKassa = urlApi + "cashbox/cashboxes",
            CreateCash = urlApi + "cashbox/shifts",
            CashChecks = urlApi + "cashbox/checks?shift=",
            SaveCheckByReestr = urlApi + "cashbox/checks",
            SaveCheck = urlApi + "cashbox/check-payments",
            SelectOpenCash = urlApi + "cashbox/cashboxes/",
            GetListKassaSettings = urlApi + "cashbox/cashboxes",
            GetPaimentsReestrs = urlApi + "cashbox/payments/",
            ListPlaceName = urlApi + "cashbox/places?org=",
            ListTypesOtherPaid = urlApi + "cashbox/extra-services?org=",
            PaymentDistributions = urlApi + "billing/api/v2/billing/payment-distributions-for-cash-registers/account"; //Лицевой счет для начислений

        //Запросы в работе
        public static string GetPaymentDistributions(long accountId, decimal sumPay)
        { return string.Format("{0}/{1}/?amount={2}", PaymentDistributions, accountId, sumPay.ToString("F", CultureInfo.InvariantCulture)); }

        public static string GetListReestr(string shift, string sdv, string edv, string with_check, string service_type)
        {
            // Each argument becomes a query value in this fixed order; an empty string still sends
            // the parameter, only with no value, e.g. &with_check=.
            return urlApi + "cashbox/registrs?shift=" + shift + "&from_date=" + sdv + "&to_date=" + edv + "&with_check=" + with_check + "&service_type=" + service_type + "";
        }

        public static string GetPaimentsReestr(string idReestr)
        {
            return urlApi + "cashbox/registrs/" + idReestr + "/payments";

        }
        public static string GetPaimentsReestrForReverse(string idReestr, string idCash)
        {
            // Adds with_check=1 and the shift id to the same path that GetPaimentsReestr builds.
            return urlApi + "cashbox/registrs/" + idReestr + "/payments?with_check=1&shift=" + idCash + "";

        }
        public static string CreateKassaSetting(int cashBoxId)
        {
            // Create, update and get settings all resolve to this one address, e.g. cash box 7
            // gives the base followed by cashbox/cashboxes/7/settings.
            return string.Format("{0}cashbox/cashboxes/{1}/settings", urlApi, cashBoxId);
        }

        public static string UpdateKassaSetting(int cashBoxId)
        {
            return string.Format("{0}cashbox/cashboxes/{1}/settings", urlApi, cashBoxId);
        }

        public static string GetKassaSetting(int cashBoxId)
        {
            return string.Format("{0}cashbox/cashboxes/{1}/settings", urlApi, cashBoxId);
        }

        public static string GetListAccounts(string org, string house, string apartment_number, string code, string service_type, string payer_name, string registr_name)
        {
            // The number of returned accounts is capped by the fixed limit=25 at the end.
            return urlApi + "cashbox/accounts?org=" + org + "&house=" + house + "&apartment_number=" + apartment_number + "&code=" + code + "&service_type=" + service_type + "&payer_name=" + payer_name + "&registr_name=" + registr_name + "&limit=25"; 
        }

        public static string GetListStreet(string org, string place)
        {
            return urlApi + "cashbox/streets?org=" + org + "&place=" + place + ""; 
        }

        public static string GetListHouses(string org, string street)
        {
            return urlApi + "cashbox/houses?org=" + org + "&street=" + street + "";
        }

        public static string ListCashByDate(string sdv, string edv)
        {
            // sdv and edv bound the shift start date from both sides, as gte and lte.
            return urlApi + "cashbox/shifts?start_date_gte=" + sdv + "&start_date_lte=" + edv + "";
        }

        public static string GetDataAccount(string ID_ACCOUNT)
        {
            return urlApi + "cashbox/accounts/" + ID_ACCOUNT + "/current-state";
        }

        public static string GetParamsChecks(string idCheck) 
        {
            return urlApi + "cashbox/checks/" + idCheck + "/extra-detail";
        }

        
    }
}
