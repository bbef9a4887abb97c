using Expert.Kassa.Types;
namespace Expert.Kassa.Model
{
    static class Urls
    {
        /// <summary>
        /// Declared here, but no URL builder in this class uses it.
        /// </summary>
        private const string DateFormat = "yyyy-MM-ddTHH:mm:ss";

        private const string
            urlApi = "https://cashbox-api.example/";

        //Изначальные запросы
        internal const string Autorisation =
            "https://cashbox-api.example/api/login",
            UpdateToken = "https://cashbox-api.example/api/refresh",
            ListCash = "https://cashbox-api.example/cashbox/shifts",
            ListKassa = "https://cashbox-api.example/cashbox/cashboxes",
            CreateCash = "https://cashbox-api.example/cashbox/shifts",
            CashChecks = "https://cashbox-api.example/cashbox/checks?shift=",
            SaveCheckByReestr = "https://cashbox-api.example/cashbox/checks",
            SaveCheck = "https://cashbox-api.example/cashbox/check-payments",
            SelectOpenCash = "https://cashbox-api.example/cashbox/cashboxes/",
            GetListKassaSettings = "https://cashbox-api.example/cashbox/cashboxes",
            GetPaimentsReestrs = "https://cashbox-api.example/cashbox/payments/",
            ListPlaceName = "https://cashbox-api.example/cashbox/places?org=",
            ListTypesOtherPaid = "https://cashbox-api.example/cashbox/extra-services?org=",
            PaymentDistributions = "https://cashbox-api.example/billing/api/v2/billing/payment-distributions-for-cash-registers/account"; //Лицевой счет для начислений

        //Запросы в работе
        public static string GetPaymentDistributions(long accountId, decimal sumPay)
        { return string.Format("{0}/{1}/?amount={2}", PaymentDistributions, accountId, sumPay.ToString("F")); }

        /// <summary>
        /// Arguments go into the query without escaping, so values with &amp; or spaces change the
        /// request.
        /// </summary>
        public static string GetListReestr(string shift, string sdv, string edv, string with_check, string service_type)
        {
            return "https://cashbox-api.example/cashbox/registrs?shift=" + shift + "&from_date=" + sdv + "&to_date=" + edv + "&with_check=" + with_check + "&service_type=" + service_type + "";
        }

        public static string GetPaimentsReestr(string idReestr)
        {
            return "https://cashbox-api.example/cashbox/registrs/" + idReestr + "/payments";

        }
        public static string GetPaimentsReestrForReverse(string idReestr, string idCash)
        {
            return "https://cashbox-api.example/cashbox/registrs/" + idReestr + "/payments?with_check=1&shift=" + idCash + "";

        }
        /// <summary>
        /// Create, update and get return the same address; the HTTP method must be what tells them
        /// apart.
        /// </summary>
        public static string CreateKassaSetting(int cashBoxId)
        {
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

        /// <summary>
        /// Server results are capped at 25 accounts per request.
        /// </summary>
        public static string GetListAccounts(string org, string house, string apartment_number, string code, string service_type, string payer_name, string registr_name)
        {
            return "https://cashbox-api.example/cashbox/accounts?org=" + org + "&house=" + house + "&apartment_number=" + apartment_number + "&code=" + code + "&service_type=" + service_type + "&payer_name=" + payer_name + "&registr_name=" + registr_name + "&limit=25"; 
        }

        public static string GetListStreet(string org, string place)
        {
            return "https://cashbox-api.example/cashbox/streets?org=" + org + "&place=" + place + ""; 
        }

        public static string GetListHouses(string org, string street)
        {
            return "https://cashbox-api.example/cashbox/houses?org=" + org + "&street=" + street + "";
        }

        public static string ListCashByDate(string sdv, string edv)
        {
            return "https://cashbox-api.example/cashbox/shifts?start_date_gte=" + sdv + "&start_date_lte=" + edv + "";
        }

        public static string GetDataAccount(string ID_ACCOUNT)
        {
            return "https://cashbox-api.example/cashbox/accounts/" + ID_ACCOUNT + "/current-state";
        }

        public static string GetParamsChecks(string idCheck) 
        {
            return "https://cashbox-api.example/cashbox/checks/" + idCheck + "/extra-detail";
        }

        
    }
}
