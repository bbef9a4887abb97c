/*
 * Wraps the REST back end of a cash-register application and a local offline store of checks. Each
 * network method builds a new HttpClient for one endpoint from Urls, blocks on the request with
 * .Result, and deserializes the JSON body into a model, returning null when the status is not
 * successful. All calls except Autorisation and UpdateToken add an Authorization header built from
 * the access token passed in. Failures go to the shared static error field, the Logger and, in
 * most methods, a warning MessageBox, so most methods return null instead of throwing. SaveCheck
 * and SaveCheckByReestr store a check in the local database through ApplicationContext when the
 * send fails. The two NotLoad methods resend stored checks and delete them once the server accepts
 * them, and GetCashChecks merges unsent local checks into a shift's list.
 */
using Expert.Kassa.Model;
using Expert.Kassa.Types;
using Expert.Kassa.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace Expert.Kassa.Services
{
    /// <summary>
    /// The class is static, so all callers share one error field and the process-wide TLS setting.
    /// It stores no tokens: each call receives the access token as an argument.
    /// </summary>
    public static class MelviNia
    {
        /// <summary>
        /// Holds the last parsed server error. Most methods replace it with a newly deserialized
        /// Errors object on a non-success status. CreateCash and CreateKassaSettings instead write
        /// into slot 0 of the current object's Error_list. It is never reset on success, so Error
        /// can still show an earlier failure after a later call succeeds. Read it right after the
        /// call whose failure it should describe.
        /// </summary>
        private static Errors error = new Errors();
        /// <summary>
        /// Exposes the current error object read-only, so callers cannot assign the field through
        /// this property.
        /// </summary>
        public static Errors Error => error;

        /// <summary>
        /// Авторизация пользователя
        /// </summary>
        /// <param name="username"> Логин</param>
        /// <param name="password">Пароль</param>
        /// <returns>Объект содержащий два токена, нужно сохранить их в памяти</returns>
        public static Token Autorisation(string username, string password)
        {
            // Stays null unless the status code is successful. A rejected login therefore returns
            // null instead of throwing, and the server's reason is left in Error.
            Token result = null;
            try
            {
                // No Authorization header is added, because this call is what obtains the token
                // the other methods need. The endpoint URL serves both as BaseAddress and as the
                // request URI.
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.Autorisation)
                };
                // The anonymous object's property names become the JSON keys, giving a body of the
                // form {"username":...,"password":...}. Renaming the parameters would change the
                // field names the server receives.
                var content = new StringContent(JsonConvert.SerializeObject(new { username, password }), Encoding.UTF8, "application/json");
                // SecurityProtocol is a process-wide ServicePointManager setting. Assigning it
                // before the request forces TLS 1.2 for this connection and for later ones in the
                // whole application, not only for this client.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // .Result blocks the calling thread until the response arrives. A transport
                // failure surfaces as an AggregateException, which the catch below turns into a
                // new exception.
                HttpResponseMessage response = client.PostAsync(client.BaseAddress, content).Result;
                // GetResultAsync reads the body once into its Message, and the body is read again
                // below. This works because HttpClient buffers response content by default for
                // these calls.
                Model.Result res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<Token>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // On failure the body is parsed as Errors and replaces the shared error
                    // object. If the body does not deserialize, the exception goes to the catch.
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                // Unlike most methods here, failures reach the caller. The new exception carries
                // only a prefixed copy of the original message; the original is not attached as
                // InnerException.
                throw new Exception($"Сбой при авторизации. {ex.Message}");
            }
        }

        /// <summary>
        /// Получение нового access токена, по refresh
        /// </summary>
        /// <param name="refresh">Refresh токен</param>
        /// <returns>Возвращает оба токена</returns>
        public static Token UpdateToken(string refresh)
        {
            try
            {
                // Posts the refresh token as {"refresh":...} without an Authorization header, so
                // this call does not depend on a valid access token.
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.UpdateToken)
                };
                var content = new StringContent(JsonConvert.SerializeObject(new { refresh }), Encoding.UTF8, "application/json");
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response;
                Token result = null;
                response = client.PostAsync(client.BaseAddress, content).Result;
                Model.Result res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<Token>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // A rejected refresh returns null and leaves the server's reason in the shared
                    // error object.
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }

                return result;

            }
            catch (Exception)
            {
                // Rethrows unchanged, keeping the original exception type and stack trace.
                // Transport errors therefore reach the caller as the AggregateException produced
                // by .Result.
                throw;
            }
        }

        /// <summary>
        /// Получает данные всех смен по заданному периоду
        /// </summary>
        /// <param name="token">токен access</param>
        /// <param name="curentPeriod">выбранный период</param>
        /// <returns>возвращает объект с данными, если успешно, данные есть, если НЕ успешно, данных нет.</returns>
        public static DataCashsList GetCashList(string token, CurrentPeriod curentPeriod)
        {
            DataCashsList result = null;
            try
            {
                HttpClient client = new HttpClient();
                HttpResponseMessage response;
                // Both ends of the period are formatted as two-digit day, two-digit month and
                // four-digit year separated by dots. For example, day 1 of month 3 gives "01.03."
                // followed by the year, and Urls.ListCashByDate builds the query from these two
                // strings. A null curentPeriod raises a NullReferenceException, which lands in the
                // catch.
                client.BaseAddress = new Uri(Urls.ListCashByDate(curentPeriod.Start.ToString("dd.MM.yyyy"), curentPeriod.Finish.ToString("dd.MM.yyyy")));
                // The header value has the form "JWT " followed by the token. The other
                // authenticated methods build the same value.
                client.DefaultRequestHeaders.Add("Authorization", "JWT " + token);
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                response = client.GetAsync(client.BaseAddress).Result;
                Model.Result res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataCashsList>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                // Transport and parsing failures are logged under the tag "ListCash", shown in a
                // blocking warning box and swallowed. The method then returns result, which is
                // still null at this point.
                Logger.Error(ex.Message, "ListCash");
                System.Windows.MessageBox.Show($"Сбой при попытке открыть список смен. Обратитесь в службу поддержки!", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }

        }

        /// <summary>
        /// Fetches the cash-box list from Urls.ListKassa with the same request and parse pattern as
        /// GetCashList.
        /// </summary>
        public static DataCashboxes GetKassaList(string token)
        {
            DataCashboxes result = null;
            try
            {
                // The collection initializer on DefaultRequestHeaders calls Add with the name and
                // value. It has the same effect as the explicit Add call in GetCashList.
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.ListKassa),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataCashboxes>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // On a non-success status only Error records the failure; nothing is logged
                    // here.
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "ListCashBox");
                System.Windows.MessageBox.Show($"Сбой при попытке получить список касс. Обратитесь в службу поддержки!", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }

        }

        /// <summary>
        /// Создает новую смену
        /// </summary>
        /// <param name="cashbox">ID кассы</param>
        /// <param name="shiftInt">номер смены</param>
        /// <param name="token">access токен</param>
        /// <returns>возвращает инфо о смене, если все ок, иначе без данных</returns>
        public static DataCashList CreateCash(int cashbox, int shiftInt, string token)
        {
            DataCashList result = null;
            try
            {
                // shift is sent as a JSON string while cashbox stays a number. For example,
                // cashbox 3 with shiftInt 7 sends "cashbox":3,"shift":"7".
                string shift = shiftInt.ToString();
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.CreateCash),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                var content = new StringContent(JsonConvert.SerializeObject(new { cashbox, shift }), Encoding.UTF8, "application/json");
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.PostAsync(client.BaseAddress, content).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataCashList>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // Error bodies from this endpoint have a different shape, with messages
                    // grouped under a Cashbox list. The first message is copied into slot 0 of the
                    // shared error object rather than replacing the object, so the rest of that
                    // object keeps whatever an earlier failure left there. A body without Cashbox
                    // entries makes the indexing throw into the catch.
                    ErrorsCashBox errors_cashbox = JsonConvert.DeserializeObject<ErrorsCashBox>(response.Content.ReadAsStringAsync().Result);
                    error.Error_list[0] = errors_cashbox.Error_list.Cashbox[0];
                    // Logs the extracted Cashbox message and then the raw response body held in
                    // res.Message.
                    Logger.Error(error.Error_list[0], nameof(MelviNia));
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при создании смены.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// Закрывает открытую смену смена
        /// </summary>
        /// <param name="cashbox">ID смены</param>
        /// <param name="token">access токен</param>
        /// <returns>возвращает инфо о закрытой смене, если все ок, иначе без данных</returns>
        public static CashList CloseCash(int cashbox, string token)
        {
            // The response is parsed into the DataCashList wrapper, but only its Data is returned,
            // which is why the return type is CashList. A null wrapper gives null through ?.Data.
            DataCashList result = null;
            try
            {
                // The id is appended to the CreateCash endpoint as a path segment; for example,
                // cashbox 42 adds "/42". Closing therefore addresses an item under the same URL
                // that CreateCash posts to.
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.CreateCash + string.Format("/{0}", cashbox)),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                // Closing is a PUT whose body is the empty JSON object {}, so the request carries
                // no fields.
                var content = new StringContent(JsonConvert.SerializeObject(new { }), Encoding.UTF8, "application/json");
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.PutAsync(client.BaseAddress, content).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataCashList>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(error.Error_list[0], nameof(MelviNia));
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result?.Data;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при закрытии смены.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result?.Data;
            }
        }

        /// <summary>
        /// Получение инфо по чекам, переданным в смену
        /// </summary>
        /// <param name="idCash">ID смены</param>
        /// <param name="token">access токен</param>
        /// <returns>Возвращает объект содержащий чеки смены, если все ок, иначе без данных</returns>
        public static List<CashCheck> GetCashChecks(int idCash, string token)
        {
            List<CashCheck> result = null;
            try
            {
                // idCash is appended directly to Urls.CashChecks with no separator. Any separator
                // has to be part of Urls.CashChecks itself.
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.CashChecks + idCash.ToString()),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {                    
                    // On success, the server's checks are merged with this shift's checks still
                    // held in the local database (see GetDataFromLocalDB). An exception from the
                    // local read, such as a null Data list, ends in the catch, and the method
                    // returns null.
                    result = GetDataFromLocalDB(JsonConvert.DeserializeObject<DataCashChecks>(response.Content.ReadAsStringAsync().Result), idCash);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    // Error_list[0] is read right after error is replaced. An error body without
                    // that list throws into the catch, which shows the message box.
                    Logger.Error(error.Error_list[0], nameof(GetCashChecks));
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(GetCashChecks));
                // Blocking .Result calls wrap the real failure in an AggregateException whose own
                // message is generic. The inner exception's message is therefore logged as well.
                if (ex.InnerException != null)
                {
                    Logger.Error(ex.InnerException.Message, nameof(GetCashChecks));
                }
                System.Windows.MessageBox.Show($"Сбой при получении чеков смены.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// Получение списка реестров за период, по заданным фильтрам.
        /// </summary>
        /// <param name="shift">номер смены</param>
        /// <param name="selectPeriod">выбранный период</param>
        /// <param name="with_check">по пробитым(1) или не пробитым(0) чекам</param>
        /// <param name="token">access токен</param>
        /// <returns>если все ок, то спиок реестров, иначе без данных</returns>
        public static DataReestrList GetListReestrs(string shift, CurrentPeriod selectPeriod, string with_check, string token, string service_type)
        {
            DataReestrList result = null;
            try
            {
                // Urls.GetListReestr receives five strings: shift, both ends of the period
                // (formatted as in GetCashList), with_check and service_type. with_check is passed
                // in its text form, not as a bool.
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetListReestr(shift, selectPeriod.Start.ToString("dd.MM.yyyy"), selectPeriod.Finish.ToString("dd.MM.yyyy"), with_check, service_type)),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataReestrList>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    // Logs only the first server error message, not the whole body.
                    Logger.Error(error.Error_list[0], nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при получении списка реестров.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// Получение списка платежей реестра по реестру
        /// </summary>
        /// <param name="idReest">id реестра</param>
        /// <param name="token">access токен</param>
        /// <returns>если все ок, то спиок платежей, иначе без данных</returns>
        public static DataPaimentsReestr GetPaimentsReestr(int idReest, string token)
        {
            DataPaimentsReestr result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetPaimentsReestr(idReest.ToString())),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataPaimentsReestr>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // A non-success status is kept only in Error; nothing is logged.
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при получении платежей реестра.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }
        /// <summary>
        /// Получение списка платежей реестра по реестрам
        /// </summary>
        /// <param name="idReests">id реестров</param>
        /// <param name="token">access токен</param>
        /// <returns>если все ок, то спиок платежей, иначе без данных</returns>
        public static DataPaimentsReestr GetPaimentsReestrs(string idReests, string token)
        {
            DataPaimentsReestr result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetPaimentsReestrs + idReests),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataPaimentsReestr>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при получении платежей реестра.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// Сохраняет свой чек, если нет сети
        /// </summary>
        /// <param name="cashshift">id смены</param>
        /// <param name="check_number">номер чека</param>
        /// <param name="amount">сумма чека</param>
        /// <param name="check_type">тип чека</param>
        /// <param name="rn_kkt">РН ККТ</param>
        /// <param name="fn">ФН</param>
        /// <param name="fd">ФД</param>
        /// <param name="fp">ФП</param>
        /// <param name="inn">ИНН</param>
        /// <param name="account_id">id лицевого счетта</param>
        /// <param name="method">0 - чек оплаты, 1 - чек возврата</param>
        /// <param name="return_check">чек возврата</param>
        /// <param name="token">access</param>
        /// <param name="idCheck">id локального чека</param>
        public static void SaveCheckNotLoad(long cashshift, int check_number, decimal amount, int check_type, string rn_kkt, string fn, string fd, string fp, string inn,
            long? account_id, int? method, string return_check, string token, int idCheck, string description = null)
        {
            try
            {
                // Payments are read from the local SimplePayments table before the request,
                // because a successful send deletes them. An idCheck with no stored payments sends
                // an empty list.
                List<CashPaidShort> payments = GetPaymentsCheckFromLocalDB(idCheck);
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.SaveCheck),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                // Uses the same JSON shape as SaveCheck, so a stored check is replayed with the
                // fields it would have had if sent live. Null account_id, method, return_check and
                // description are written as JSON nulls, because Newtonsoft includes nulls by
                // default.
                var content = new StringContent(JsonConvert.SerializeObject(new { cashshift, check_number, amount, check_type,
                    rn_kkt, fn, fd, fp, inn, account_id, payments, method, return_check, description }), Encoding.UTF8, "application/json");
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.PostAsync(client.BaseAddress, content).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    // Only a successful response removes the local check and its payments. On a
                    // non-success status or an exception nothing is deleted, and the row stays in
                    // the local database.
                    DelSimpleCheckFromLocalDB(idCheck);
                }
                else
                {
                    Logger.Error(res.Message, "SaveCheckNotLoadInElse");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with their stack trace and swallowed. The method returns
                // nothing, so a caller can tell success from failure only by whether the local row
                // is gone.
                Logger.Error(ex.Message + " ### " + ex.StackTrace, nameof(SaveCheckNotLoad) + "InCatch");
            }
        }

        /// <summary>
        /// отправляет чек оплаты по реестру
        /// </summary>
        /// <param name="cashshift">id смены</param>
        /// <param name="check_number">номер чека</param>
        /// <param name="amount">сумма чека</param>
        /// <param name="check_type">тип чека</param>
        /// <param name="rn_kkt">РН ККТ</param>
        /// <param name="fn">ФН</param>
        /// <param name="fd">ФД</param>
        /// <param name="fp">ФП</param>
        /// <param name="inn">ИНН</param>
        /// <param name="payment_id">id реестра</param>
        /// <param name="payment_type">1 - пей код, 2 - QR code, 3 - карта</param>
        /// <param name="token">access</param>
        /// <param name="idCheck">id локального чека</param>
        public static void SaveCheckByReestrNotLoad(long cashshift, int check_number, decimal amount, int check_type, string rn_kkt, string fn, string fd, string fp, string inn, long payment_id, long payment_type,
  string token, int idCheck)
        {
            try
            {
                // Resends a stored registry check. Unlike SaveCheckNotLoad, no payment list is
                // loaded: the body carries payment_id and payment_type instead.
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.SaveCheckByReestr),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                var content = new StringContent(JsonConvert.SerializeObject(new { cashshift, check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, payment_id, payment_type }), Encoding.UTF8, "application/json");
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.PostAsync(client.BaseAddress, content).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    // Deletes only the Cheque row by id, since AddCheckFromLocalDB stores registry
                    // checks without SimplePayment rows. A non-success status is not logged and
                    // removes nothing, leaving the row in place.
                    DelCheckFromLocalDB(idCheck);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + " ### " + ex.StackTrace, "SaveCheckInElseInCatch");
            }
        }

        /// <summary>
        /// отправляет чек оплаты по реестру
        /// </summary>
        /// <param name="cashshift">id смены</param>
        /// <param name="payment_id">id реестра</param>
        /// <param name="payment_type">1 - пей код, 2 - QR code, 3 - карта</param>
        /// <param name="token">access</param>
        /// <param name="sum">сумма</param>
        /// <param name="paramCheck">параметры чека</param>
        /// <param name="isReverse">если флаг true, то отправляется чек возврата, если false, то это чек оплаты</param>
        public static void SaveCheckByReestr(long cashshift, long payment_id, long payment_type, decimal sum, Dictionary<string, string> paramCheck,
            string token, bool isReverse, bool isReversPaid)
        {
            // The fiscal fields are read from paramCheck by exact key before the try. A missing
            // key therefore throws KeyNotFoundException to the caller, and a non-numeric check
            // number throws FormatException. In both cases nothing is sent or stored locally.
            int check_number = Convert.ToInt32(paramCheck["Номер чека"]);
            string rn_kkt = paramCheck["РН_ККТ"];
            string fn = paramCheck["ФН"];
            string fd = paramCheck["ФД"];
            string fp = paramCheck["ФП"];
            string inn = paramCheck["ИНН"];
            // check_type is 1 for a sale and 2 for a reverse, and isReversPaid overrides it to 3
            // below. The amount sign follows isReverse only. For example, sum 250.00 with both
            // flags true sends check_type 3 and amount -250.00, while isReversPaid true with
            // isReverse false sends check_type 3 with +250.00. The amount is not rounded here,
            // unlike in SaveCheck.
            int check_type = (!isReverse) ? 1 : 2;
            decimal amount = (!isReverse) ? sum : -sum;
            if (isReversPaid)
            {
                check_type = 3;
            }
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.SaveCheckByReestr),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                var content = new StringContent(JsonConvert.SerializeObject(new
                {
                    cashshift, check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, payment_id, payment_type
                }), Encoding.UTF8, "application/json");
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response;
                response = client.PostAsync(client.BaseAddress, content).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    var result = JsonConvert.DeserializeObject<DataCashCheck>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // When the server rejects the check, it is stored locally as a registry check,
                    // the kind of row that SaveCheckByReestrNotLoad sends and deletes by id.
                    // Description, type_payment and apartment_type are stored as null.
                    AddCheckFromLocalDB(check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, cashshift, payment_id, payment_type,
                        null, null, null);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + " ### " + ex.StackTrace, "SaveCheckInElseInCatch");
                // Network and parsing failures take the same local-save path, so the check is
                // stored whether the server refused it or could not be reached. A failure inside
                // AddCheckFromLocalDB is itself only logged.
                AddCheckFromLocalDB(check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, cashshift, payment_id, payment_type,
                     null, null, null);
            }
        }

        /// <summary>
        /// отправляет обычный платеж
        /// </summary>
        /// <param name="account_id">id лицевого счетта</param>
        /// <param name="cashshift">id смены</param>
        /// <param name="payments">список платежей</param>
        /// <param name="sum">сумма чека или возврата</param>
        /// <param name="paramCheck">параметры чека</param>
        /// <param name="token">access</param>
        /// <param name="isReverse">если флаг true, то отправляется чек возврата, если false, то это чек обычного приема платежей</param>
        /// <param name="type">0 - чек оплаты, 1 - чек возврата</param>
        public static void SaveCheck(long account_id, long cashshift, List<CashPaidShort> payments, decimal sum, Dictionary<string, string> paramCheck,
            string token, bool isReverse, int type, string return_check = null, string description = null)
        {
            // Reads paramCheck outside the try, as SaveCheckByReestr does, so a missing key or a
            // non-numeric check number reaches the caller and nothing is stored.
            int check_number = Convert.ToInt32(paramCheck["Номер чека"]);
            string rn_kkt = paramCheck["РН_ККТ"];
            string fn = paramCheck["ФН"];
            string fd = paramCheck["ФД"];
            string fp = paramCheck["ФП"];
            string inn = paramCheck["ИНН"];
            // check_type (1 or 2) and the sign of amount follow isReverse, while method is copied
            // from type. The two come from separate arguments, so callers keep them consistent.
            int check_type = (!isReverse) ? 1 : 2;
            decimal amount = (!isReverse) ? sum : -sum;
            int method = type;// type = 0 - ОПЛАТА, type = 1 - ВОЗВРАТ 
            // Math.Round uses banker's rounding by default. For example, 10.125 becomes 10.12,
            // -10.125 becomes -10.12 and 10.135 becomes 10.14. The rounded value is both the one
            // sent and the one stored locally on failure.
            amount = Math.Round(amount, 2);
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.SaveCheck),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                // return_check and description default to null and are then serialized as JSON
                // nulls.
                var content = new StringContent(JsonConvert.SerializeObject(new
                {
                    cashshift, check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, account_id, payments, method, return_check, description
                }), Encoding.UTF8, "application/json");
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.PostAsync(client.BaseAddress, content).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    var result = JsonConvert.DeserializeObject<DataCashCheck>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    Logger.Error(res.Message, "SaveCheckInElse");
                    // A rejected check is stored together with its payments through
                    // AddSimpleCheckFromLocalDB. type_payment and apartment_type are null because
                    // this method never receives them.
                    AddSimpleCheckFromLocalDB(check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, cashshift,
account_id, payments, method, return_check, description, null, null);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + " ### " + ex.StackTrace, "SaveCheckInElseInCatch");
                // The exception path stores the same local copy as the non-success path, so a
                // check that could not be sent at all is kept locally too.
                AddSimpleCheckFromLocalDB(check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, cashshift,
    account_id, payments, method, return_check, description, null, null);
            }
        }

        /// <summary>
        /// Проверяет наличие открытой смены
        /// </summary>
        /// <returns>объект кассы, иначе данных нет, если смена открыта.</returns>
        public static DataCashbox GetOpenCash(string kassaId, string token)
        {
            DataCashbox result = null;
            try
            {
                // kassaId is appended verbatim to Urls.SelectOpenCash.
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.SelectOpenCash + kassaId),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                // No SecurityProtocol assignment precedes this request. It uses whatever
                // process-wide setting an earlier call left in place.
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    // A null return means a non-success status or an exception. A successful
                    // response is always deserialized, even when its payload carries no data.
                    result = JsonConvert.DeserializeObject<DataCashbox>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при проверке существования открытой смены.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// Возвращает список платежей для выбранного реестра при возврате
        /// </summary>
        /// <param name="idReest">id реестра</param>
        /// <param name="idCash">id смены</param>
        /// <param name="token">access токен</param>
        /// <returns>если все ок, то спиок платежей, иначе без данных</returns>
        public static DataPaimentsReestr GetPaimentsReestrsForReverse(int idReest, int idCash, string token)
        {
            DataPaimentsReestr result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetPaimentsReestrForReverse(idReest.ToString(), idCash.ToString())),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataPaimentsReestr>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при получении платежей для возврата.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// Получает список настроек касс
        /// </summary>
        /// <param name="token">access токен</param>
        /// <returns>возвращает объект с данными, если успешно, данные есть, если НЕ успешно, данных нет.</returns>
        public static DataListKassaSettings GetListKassaSettings(string token)
        {
            DataListKassaSettings result = null;
            try
            {
                // Sets up the client with explicit assignments instead of an object initializer.
                // The resulting request is the same as in the other GET methods.
                HttpClient client = new HttpClient();
                HttpResponseMessage response;
                client.BaseAddress = new Uri(Urls.GetListKassaSettings);
                client.DefaultRequestHeaders.Add("Authorization", "JWT " + token);
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataListKassaSettings>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "ListCash");
                System.Windows.MessageBox.Show($"Сбой при попытке открыть список смен. Обратитесь в службу поддержки!", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// создание настроек ККТ
        /// </summary>
        /// <param name="device"> KKMDevice/KKMDeviceDRV объект, содержаший все параметры ККТ</param>
        /// <param name="cashBoxId">id кассы</param>
        /// <param name="type_kkm">тип ККТ</param>
        /// <param name="token">access токен</param>
        /// <returns>возвращает объект с данными, если успешно, данные есть, если НЕ успешно, данных нет.</returns>
        public static DataKassaSettings CreateKassaSettings(KKMDevice device, int cashBoxId, string type_kkm, string token)
        {
            DataKassaSettings result = null;
            try
            {
                // Device properties are copied into locals whose names become the JSON keys, so
                // the body uses deviceName, baud, com, waiteBefore and so on, not the KKMDevice
                // property names. Renaming a local changes the field the server receives. A null
                // device throws on the first read, which lands in the catch.
                string deviceName = device.Model;
                int baud = device.BaudRate;
                int com = device.ComNumber;
                int waiteBefore = device.WaitFRBeforeSaving;
                int waiteGetProp = device.WaitFRBeforeGetProp;
                int wrapWidth = device.CheckSizeString; 
                // The three flags are converted with Convert.ToBoolean so they are sent as JSON
                // true or false. A value Convert cannot interpret throws before any request is
                // made.
                bool printOrgName = Convert.ToBoolean(device.OrgNameInCheck);
                bool test_mode = Convert.ToBoolean(device.CheckMode);
                string email = device.EmailForCheck;
                string number_fr = device.SerialNumber;
                bool driver_10 = Convert.ToBoolean(device.Driver_atol_gt_10);
                HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(Urls.CreateKassaSetting(cashBoxId));
                client.DefaultRequestHeaders.Add("Authorization", "JWT " + token);
                var content = new StringContent(JsonConvert.SerializeObject(new { type_kkm, deviceName, baud, com, waiteBefore, waiteGetProp, wrapWidth, printOrgName, test_mode, email, number_fr, driver_10 }), Encoding.UTF8, "application/json");
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response;
                response = client.PostAsync(client.BaseAddress, content).Result;               
                Model.Result res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataKassaSettings>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // Errors from this endpoint use the same Cashbox-grouped shape as CreateCash.
                    // Only the first message is copied into slot 0 of the shared error object.
                    ErrorsCashBox errors_cashbox = JsonConvert.DeserializeObject<ErrorsCashBox>(response.Content.ReadAsStringAsync().Result);
                    error.Error_list[0] = errors_cashbox.Error_list.Cashbox[0];
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при создании смены.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// обновление настроек ККТ
        /// </summary>
        /// <param name="device"> KKMDevice/KKMDeviceDRV объект, содержаший все параметры ККТ</param>
        /// <param name="cashBoxId">id кассы</param>
        /// <param name="type_kkm">тип ККТ</param>
        /// <param name="token">access токен</param>
        /// <returns>возвращает объект с данными, если успешно, данные есть, если НЕ успешно, данных нет.</returns>
        public static DataKassaSettings UpdateKassaSettings(KKMDevice device, int cashBoxId, string type_kkm, string token)
        {
            DataKassaSettings result = null;
            try
            {
                // Builds exactly the same body as CreateKassaSettings. The two differ in the URL
                // helper and in sending PUT instead of POST, so any change to the field list must
                // be made in both.
                string deviceName = device.Model;
                int baud = device.BaudRate;
                int com = device.ComNumber;
                int waiteBefore = device.WaitFRBeforeSaving;
                int waiteGetProp = device.WaitFRBeforeGetProp;
                int wrapWidth = device.CheckSizeString;
                bool printOrgName = Convert.ToBoolean(device.OrgNameInCheck);
                bool test_mode = Convert.ToBoolean(device.CheckMode);
                string email = device.EmailForCheck;
                string number_fr = device.SerialNumber;
                bool driver_10 = Convert.ToBoolean(device.Driver_atol_gt_10);
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.UpdateKassaSetting(cashBoxId)),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                var content = new StringContent(JsonConvert.SerializeObject(new { type_kkm, deviceName, baud, com, waiteBefore, waiteGetProp, wrapWidth, printOrgName, test_mode, email, number_fr, driver_10 }), Encoding.UTF8, "application/json");
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response;
                response = client.PutAsync(client.BaseAddress, content).Result;
                
                Model.Result res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataKassaSettings>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // Unlike CreateKassaSettings, the error body here is parsed as plain Errors
                    // and replaces the shared object.
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при закрытии смены.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// Получение инфо по настройкам смены
        /// </summary>
        /// <param name="cashBoxId">ID смены</param>
        /// <param name="token">access токен</param>
        /// <returns>Возвращает объект с данными </returns>
        public static DataKassaSettings GetKassaSettings(int cashBoxId, string token)
        {
            DataKassaSettings result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetKassaSetting(cashBoxId)),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataKassaSettings>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при получении чеков смены.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// Получение списка населенных пунктов
        /// </summary>
        /// <param name="token">access токен</param>
        /// <returns>если все ок, то спиок населенных пунктов, иначе без данных</returns>
        public static DataPlaceName GetPlaceNameList(string token, int org)
        {
            DataPlaceName result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.ListPlaceName + org.ToString()),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataPlaceName>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // A failure is stored in Error but not logged; the same holds for the street
                    // and house lookups.
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "ListCashBox");
                System.Windows.MessageBox.Show($"Сбой при попытке получить сисок населенных пунктов. Обратитесь в службу поддержки!", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }

        }

        /// <summary>
        /// Получение списка улиц
        /// </summary>
        /// <param name="token">access токен</param>
        /// <returns>если все ок, то спиок улиц, иначе без данных</returns>
        public static DataStreet GetStreetList(string token, int org, int place)
        {
            DataStreet result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetListStreet(org.ToString(), place.ToString())),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataStreet>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "ListCashBox");
                System.Windows.MessageBox.Show($"Сбой при попытке получить сисок улиц. Обратитесь в службу поддержки!", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }

        }

        /// <summary>
        /// Получение списка домов
        /// </summary>
        /// <param name="token">access токен</param>
        /// <returns>если все ок, то спиок домов, иначе без данных</returns>
        public static DataHouse GetHouseList(string token, int org, int street)
        {
            DataHouse result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetListHouses(org.ToString(), street.ToString())),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataHouse>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "ListCashBox");
                System.Windows.MessageBox.Show($"Сбой при попытке получить сисок домов. Обратитесь в службу поддержки!", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }

        }

        /// <summary>
        /// Получение списка реестров по выбранным параметрам.
        /// </summary>
        /// <param name="token">access токен</param>
        /// <returns>если все ок, то спиок реестров, иначе без данных</returns>
        public static DataAccounts GetListAccounts(string token, string org, string house = "", string apartment_number = "",
            string code = "", string service_type = "", string payer_name = "", string registr_name = "")
        {
            DataAccounts result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetListAccounts(org, house, apartment_number, code, service_type, payer_name, registr_name)),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataAccounts>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    // Logs only the first server error message. An error body without that list
                    // throws into the catch.
                    Logger.Error(error.Error_list[0], nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при получении списка реестров.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// получает данные о лицевом счетте
        /// </summary>
        /// <param name="token">access токен</param>
        /// <returns>возвращает объект данных о лицевом счетте</returns>
        public static AccountInfoData GetDataAccount(string token, string ID_ACCOUNT)
        {
            AccountInfoData result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetDataAccount(ID_ACCOUNT)),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<AccountInfoData>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, " GetDataAccount");
                System.Windows.MessageBox.Show($"Сбой при попытке получить данные лицевого счёта. Обратитесь в службу поддержки!", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// Получение списка типов сторонних платежей
        /// </summary>
        /// <param name="token">access токен</param>
        /// <returns>если все ок, то спиок, иначе без данных</returns>
        public static DataTypeOtherPaid GetListTypeOtherPaid(string token, int org)
        {
            DataTypeOtherPaid result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.ListTypesOtherPaid + org.ToString()),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<DataTypeOtherPaid>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "GetListTypeOtherPaid");
                System.Windows.MessageBox.Show($"Сбой при попытке получить список типов сторонних платежей. Обратитесь в службу поддержки!", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }

        }

        /// <summary>
        /// Получение списка платежей чеков кассы определенной смены
        /// </summary>
        /// <param name="idCash">id смены</param>
        /// <param name="token">access токен</param>
        /// <returns>если все ок, то спиок платежей, иначе без данных</returns>
        public static CheckParamsData GetParamsChecks(int idCash, string token)
        {
            CheckParamsData result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetParamsChecks(idCash.ToString())),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<CheckParamsData>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // This local variable named error hides the static field, so a failure here
                    // does not update Error. The body is parsed as ErrorsGetPaid, and the text of
                    // its first entry is logged and shown to the user.
                    ErrorsGetPaid error = JsonConvert.DeserializeObject<ErrorsGetPaid>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(error.Error_list[0].Error, nameof(MelviNia));
                    // This is the only method in the class that shows a message box for a
                    // non-success status as well as for an exception.
                    System.Windows.MessageBox.Show($"Сбой при получении платежей чека. " + error.Error_list[0].Error, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, nameof(MelviNia));
                System.Windows.MessageBox.Show($"Сбой при получении платежей чека.", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }

        /// <summary>
        /// Записывает результат запроса к серверу
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static Result GetResultAsync(HttpResponseMessage response)
        {
            // Runs synchronously despite its name: it blocks on ReadAsStringAsync().Result.
            // IsSuccess follows IsSuccessStatusCode, which is true for status codes 200 to 299.
            // Message holds the full response body, so callers that log res.Message write the
            // server's raw error body to the log.
            var result = new Result()
            {
                IsSuccess = response.IsSuccessStatusCode,
                Message = response.Content.ReadAsStringAsync().Result,
                StatusCode = response.StatusCode
            };
            return result;
        }

        /// <summary>
        /// данные записываем в коллекцию чеков
        /// </summary>
        /// <param name="cashCheck"></param>
        /// <param name="idCash"></param>
        /// <returns></returns>
        private static List<CashCheck> GetDataFromLocalDB(DataCashChecks cashCheck, int idCash)
        {
            // Each local-database helper opens its own ApplicationContext, so entities loaded here
            // are not tracked by the contexts of other helpers.
            ApplicationContext db = new ApplicationContext();
            List<CashCheck> cashChecks = new List<CashCheck>();
            // Server checks come first in the list, followed by the local ones. A null Data list
            // makes AddRange throw.
            cashChecks.AddRange(cashCheck.Data);
            // Load pulls every stored cheque into the context, and the filter then runs in memory
            // over Local. Local checks of all shifts are read, but only those of idCash are kept.
            db.Cheques.Load();
            foreach (Cheque item in from s in db.Cheques.Local where s.Cashshift == idCash select s)
            {
                // Fields the local row lacks are filled in. Two timestamp arguments take
                // DateTime.Now and one takes DateUpdate. The three string slots after them are
                // empty. The amount is written with a dot decimal separator, so 1234,50 under a
                // comma culture becomes 1234.50. The User is built from empty strings, 0 and a
                // period whose start and finish are both DateUpdate.
                CashCheck check = new CashCheck(item.Id, DateTime.Now.ToString(), item.DateUpdate.ToString(), DateTime.Now.ToString(), "",
                    "", "", item.Check_number, item.Amount.ToString().Replace(",", "."), item.Check_type, item.Rn_kkt, item.Fn, item.Fd, item.Fp, item.Inn,
                    new User("", 0, "", new CurrentPeriod(item.DateUpdate.ToString(), item.DateUpdate.ToString())), item.Cashshift, item.Description, item.Type_payment, item.Apartment_type);
                // ColorRow 2 is set on every row built from the local database. Afterwards both
                // the registry fields and the simple-check fields are copied, whichever kind was
                // stored.
                check.ColorRow = 2;
                check.Payment_id = item.Payment_id;
                check.Payment_type = item.Payment_type;
                check.Account_id = item.Account_id;
                check.Method = item.Method;
                check.Return_check = item.Return_check;
                cashChecks.Add(check);
            }
            return cashChecks;
        }

        /// <summary>
        /// Добавляет офлайн чек в локальную БД sqllite
        /// используется, только для чеков оплаты отправляемых по реестрам
        /// </summary>
        /// <param name="check_number">номер чека</param>
        /// <param name="amount">сумма чека</param>
        /// <param name="check_type">тип чека, возврат прихода приход</param>
        /// <param name="rn_kkt">РН ККТ</param>
        /// <param name="fn">ФН</param>
        /// <param name="fd">ФД</param>
        /// <param name="fp">ФП</param>
        /// <param name="inn">ИНН</param>
        /// <param name="cashshift">id смены</param>
        /// <param name="payment_id">id реестра</param>
        /// <param name="payment_type">1 - пей код, 2 - QR code, 3 - карта</param>
        public static void AddCheckFromLocalDB(int check_number, decimal amount, int check_type, string rn_kkt, string fn,
            string fd, string fp, string inn, long cashshift, long payment_id, long payment_type, string description,
            string type_payment, string apartment_type)
        {
            try
            {
                // The Cheque constructor receives the current time along with the fiscal fields
                // and the registry ids.
                ApplicationContext db = new ApplicationContext();
                Cheque cheque = new Cheque(check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, cashshift,
                    payment_id, payment_type, DateTime.Now, description, type_payment, apartment_type);
                db.Cheques.Add(cheque);
                // SaveChanges writes the row at once. Any failure, such as the database not
                // opening, is logged and swallowed, so the caller is not told that the local copy
                // was not kept.
                db.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "AddDataFromLocalDB");
            }
        }

        /// <summary>
        /// Добавляет чек обычного прием платежей, а также записывает платежи чека в локальную БД SQLlite
        /// </summary>
        /// <param name="check_number">номер чека</param>
        /// <param name="amount">сумма чека</param>
        /// <param name="check_type">тип чека, 0 - обычная оплата, 1 - возврат</param>
        /// <param name="rn_kkt">РН ККТ</param>
        /// <param name="fn">ФН</param>
        /// <param name="fd">ФД</param>
        /// <param name="fp">ФП</param>
        /// <param name="inn">ИНН</param>
        /// <param name="cashshift">id смены</param>
        /// <param name="account_id">id лицевого счетта</param>
        /// <param name="payments">список платежей</param>
        /// <param name="method">0 - чек оплаты, 1 - чек возврата</param>
        /// <param name="return_check">чек возврата, передается, если method = 1</param>
        public static void AddSimpleCheckFromLocalDB(int check_number, decimal amount, int check_type, string rn_kkt, string fn,
            string fd, string fp, string inn, long cashshift, long account_id, List<CashPaidShort> payments, int method,
            string return_check, string description, string type_payment, string apartment_type)
        {
            try
            {
                ApplicationContext db = new ApplicationContext();
                // payment_id and payment_type are stored as 0 here. The simple-check fields
                // account, method and return_check are set on the object afterwards.
                Cheque cheque = new Cheque(check_number, amount, check_type, rn_kkt, fn, fd, fp, inn, cashshift,
                    0, 0, DateTime.Now, description, type_payment, apartment_type);
                cheque.Account_id = account_id;
                cheque.Method = method;
                cheque.Return_check = return_check;
                db.Cheques.Add(cheque);
                // This first SaveChanges comes before the payments, because each SimplePayment
                // refers to the cheque's database Id, which is read back below.
                db.SaveChanges();
                // The row is read back by its check number and shift, and its Id becomes each
                // payment's Payments_id.
                Cheque stored = db.Cheques.Where(o => o.Check_number == check_number && o.Cashshift == cashshift).FirstOrDefault();
                if (stored != null)
                {
                    // A null payments list throws here after the cheque has already been saved,
                    // leaving a cheque with no payment rows; the exception is only logged. An
                    // empty list saves the cheque alone.
                    foreach (var item in payments)
                    {
                        SimplePayment simplePayment = new SimplePayment();
                        simplePayment.Payments_id = stored.Id;
                        simplePayment.Payment_type = item.payment_type;
                        simplePayment.Amount = item.amount;
                        simplePayment.Source = item.source_id;
                        db.SimplePayments.Add(simplePayment);
                    }
                    // All payment rows are written in one SaveChanges.
                    db.SaveChanges();
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "AddDataFromLocalDB");
            }
        }

        /// <summary>
        /// удаляет чек из локальной БД после успешной отправки
        /// используется, только для чеков оплаты отправляемых по реестрам
        /// </summary>
        /// <param name="id"></param>
        private static void DelCheckFromLocalDB(int id)
        {
            ApplicationContext db = new ApplicationContext();
            // Looks up the row by its local Id. When nothing matches, FirstOrDefault returns null
            // and the exception from Remove reaches SaveCheckByReestrNotLoad, whose catch logs it.
            Cheque cheque = db.Cheques.Where(o => o.Id == id).FirstOrDefault();
            db.Cheques.Remove(cheque);
            db.SaveChanges();
        }

        /// <summary>
        /// удаляет чек из локальной БД после успешной отправки обычного чека
        /// </summary>
        /// <param name="id"></param>
        private static void DelSimpleCheckFromLocalDB(int id)
        {
            ApplicationContext db = new ApplicationContext();
            // Payments linked through Payments_id are removed and saved first, then the cheque is
            // removed in a second SaveChanges. If the second step fails, the payments are already
            // gone while the cheque remains.
            foreach (SimplePayment item in from s in db.SimplePayments where s.Payments_id == id select s)
            {
                SimplePayment payment = db.SimplePayments.Where(o => o.Id == item.Id).FirstOrDefault();
                db.SimplePayments.Remove(payment);
            }
            db.SaveChanges();
            Cheque cheque = db.Cheques.Where(o => o.Id == id).FirstOrDefault();
            db.Cheques.Remove(cheque);
            db.SaveChanges();
        }

        /// <summary>
        /// возвращает список платежей чека из локальной БД SQLlite
        /// </summary>
        /// <param name="idCheck"></param>
        /// <returns></returns>
        private static List<CashPaidShort> GetPaymentsCheckFromLocalDB(int idCheck)
        {
            ApplicationContext db = new ApplicationContext();
            List<CashPaidShort> cashPaids = new List<CashPaidShort>();
            // Loads all stored payments, then filters them in memory by Payments_id. The stored
            // columns are mapped back to CashPaidShort's fields, which SaveCheckNotLoad
            // serializes. A resent check therefore carries payment JSON of the same shape as a
            // live one.
            db.SimplePayments.Load();
            foreach (SimplePayment item in from s in db.SimplePayments.Local where s.Payments_id == idCheck select s)
            {
                CashPaidShort payment = new CashPaidShort();
                payment.payment_type = item.Payment_type;
                payment.amount = item.Amount;
                payment.source_id = item.Source;
                cashPaids.Add(payment);
            }
            return cashPaids;
        }

        /// <summary>
        /// Распределяет введенную сумму по группам
        /// </summary>
        /// <param name="accountId"></param>
        /// <param name="sumPay"></param>
        /// <param name="token"></param>
        /// <returns>возвращает объект, содержащий правила распределения и список групп с распределенными суммами</returns>
        public static ResponseData GetPaymentDistributions(string token, long accountId, decimal sumPay)
        {
            ResponseData result = null;
            try
            {
                HttpClient client = new HttpClient
                {
                    BaseAddress = new Uri(Urls.GetPaymentDistributions(accountId,sumPay)),
                    DefaultRequestHeaders = { { "Authorization", "JWT " + token } }
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpResponseMessage response = client.GetAsync(client.BaseAddress).Result;
                var res = GetResultAsync(response);
                if (res.IsSuccess)
                {
                    result = JsonConvert.DeserializeObject<ResponseData>(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    error = JsonConvert.DeserializeObject<Errors>(response.Content.ReadAsStringAsync().Result);
                    Logger.Error(res.Message, nameof(MelviNia));
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "ListCash");
                System.Windows.MessageBox.Show($"Сбой при попытке распределить сумму. Обратитесь в службу поддержки!", "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return result;
            }
        }
    }
}
