// Stand-in for the cash-box server, which can't be had here: an HttpListener server that answers
// every call of shared API.md from its own state. The state starts from data.json (users, one
// organisation, places, streets, houses, accounts with debts, extra services, cash boxes with
// register settings, registries of payments dated days_ago before the start) and lives in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CashboxServer
{
    public class Server : IDisposable
    {
        private static readonly TimeSpan AccessLifetime = TimeSpan.FromMinutes(30);
        private static readonly string[] PaymentTypeNames = { "", "Оплата ЖКУ", "Пени", "Судебные расходы", "Прочее" };

        private readonly HttpListener listener = new HttpListener();
        private readonly string basePath;
        private readonly object locker = new object();
        private readonly JObject data;
        private readonly JArray shifts = new JArray();
        private readonly JArray checks = new JArray();
        private readonly Dictionary<string, Tuple<JToken, DateTime>> accessTokens = new Dictionary<string, Tuple<JToken, DateTime>>();
        private readonly Dictionary<string, JToken> refreshTokens = new Dictionary<string, JToken>();

        public Server(string prefix, string dataFile)
        {
            listener.Prefixes.Add(prefix);
            basePath = new Uri(prefix).AbsolutePath;
            data = JObject.Parse(File.ReadAllText(dataFile));
            foreach (JToken registry in data["registries"])
            {
                registry["date"] = DateTime.Today.AddDays(-(int)registry["days_ago"]);
            }
        }

        public void Start()
        {
            listener.Start();
            Thread thread = new Thread(Listen) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status;
            JToken reply;
            try
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (locker)
                {
                    status = Handle(context.Request, body == "" ? new JObject() : JToken.Parse(body), out reply);
                }
            }
            catch (Exception ex)
            {
                status = 500;
                reply = Errors(ex.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private int Handle(HttpListenerRequest request, JToken body, out JToken reply)
        {
            string route = request.HttpMethod + " " + request.Url.AbsolutePath.Substring(basePath.Length).Trim('/');
            // The client sends UTF-8 escapes; QueryString would decode them with the machine's code page on Windows.
            NameValueCollection parameters = HttpUtility.ParseQueryString(request.Url.Query, Encoding.UTF8);
            Func<string, string> query = name => parameters[name] ?? "";
            Match m;

            if (route == "POST api/login")
            {
                JToken user = data["users"].FirstOrDefault(u => (string)u["username"] == (string)body["username"] && (string)u["password"] == (string)body["password"]);
                return user == null ? Reply(400, Errors("Неверный логин или пароль."), out reply) : Reply(200, IssueTokens(user), out reply);
            }
            if (route == "POST api/refresh")
            {
                string refresh = (string)body["refresh"] ?? "";
                if (!refreshTokens.TryGetValue(refresh, out JToken user))
                {
                    return Reply(401, Errors("Токен обновления недействителен."), out reply);
                }
                refreshTokens.Remove(refresh);
                return Reply(200, IssueTokens(user), out reply);
            }

            string authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("JWT ") || !accessTokens.TryGetValue(authorization.Substring(4), out Tuple<JToken, DateTime> access) || access.Item2 <= DateTime.UtcNow)
            {
                return Reply(401, Errors("Требуется действующий токен доступа."), out reply);
            }

            if (route == "GET cashbox/cashboxes")
            {
                return Data(new JArray(data["cashboxes"].Select(Cashbox)), out reply);
            }
            if ((m = Regex.Match(route, @"^GET cashbox/cashboxes/(\d+)$")).Success)
            {
                JToken cashbox = ById(data["cashboxes"], m.Groups[1].Value);
                return cashbox == null ? Reply(404, Errors("Касса не найдена."), out reply) : Data(Cashbox(cashbox), out reply);
            }
            if ((m = Regex.Match(route, @"^(GET|POST|PUT) cashbox/cashboxes/(\d+)/settings$")).Success)
            {
                return Settings(m.Groups[1].Value, ById(data["cashboxes"], m.Groups[2].Value), body, out reply);
            }
            if (route == "GET cashbox/shifts")
            {
                DateTime from = Day(query("start_date_gte")), to = Day(query("start_date_lte"));
                return Data(new JArray(shifts.Where(s => ((DateTime)s["start_date"]).Date >= from && ((DateTime)s["start_date"]).Date <= to).Select(Shift)), out reply);
            }
            if (route == "POST cashbox/shifts")
            {
                JToken cashbox = ById(data["cashboxes"], (string)body["cashbox"]);
                if (cashbox == null || cashbox["opened_shift"]?.Type == JTokenType.Integer)
                {
                    return Reply(400, new JObject { ["error_list"] = new JObject { ["cashbox"] = new JArray(cashbox == null ? "Касса не найдена." : "В кассе уже открыта смена.") } }, out reply);
                }
                JObject shift = new JObject { ["id"] = shifts.Count + 1, ["cashbox"] = cashbox["id"], ["shift"] = int.Parse((string)body["shift"]), ["start_date"] = DateTime.Now, ["finish_date"] = null };
                shifts.Add(shift);
                cashbox["opened_shift"] = shift["id"];
                return Reply(201, new JObject { ["data"] = Shift(shift) }, out reply);
            }
            if ((m = Regex.Match(route, @"^PUT cashbox/shifts/(\d+)$")).Success)
            {
                JToken shift = ById(shifts, m.Groups[1].Value);
                if (shift == null)
                {
                    return Reply(404, Errors("Смена не найдена."), out reply);
                }
                shift["finish_date"] = DateTime.Now;
                ById(data["cashboxes"], (string)shift["cashbox"])["opened_shift"] = null;
                return Data(Shift(shift), out reply);
            }
            if (route == "GET cashbox/checks")
            {
                return Data(new JArray(checks.Where(c => (string)c["cashshift"] == query("shift"))), out reply);
            }
            if (route == "POST cashbox/check-payments" || route == "POST cashbox/checks")
            {
                return SaveCheck(body, route == "POST cashbox/checks", out reply);
            }
            if ((m = Regex.Match(route, @"^GET cashbox/checks/(\d+)/extra-detail$")).Success)
            {
                JToken check = ById(checks, m.Groups[1].Value);
                if (check == null)
                {
                    return Reply(404, new JObject { ["error_list"] = new JArray(new JObject { ["error"] = "Чек не найден." }) }, out reply);
                }
                JToken account = ById(data["accounts"], (string)check["account_id"]);
                // A check posted from a registry has one line: its registry payment, printed non-cash (method 1)
                JToken payment = ById(RegistryPayments(), (string)check["payment_id"]);
                JArray payments = payment != null
                    ? new JArray(Payment((int)payment["payment_type"], (int?)payment["service"] ?? 0, 0, (decimal)check["amount"], ById(data["accounts"], (string)payment["account"]), 1))
                    : new JArray(check["payments"].Select(p => Payment((int)p["payment_type"], (int)p["source_id"], (int)p["source_type"], (decimal)p["amount"], account, check["method"])));
                return Reply(200, new JObject { ["data"] = new JObject { ["amount"] = check["amount"], ["payments"] = payments }, ["shift"] = new JObject { ["id"] = check["cashshift"] } }, out reply);
            }
            if (route == "GET cashbox/registrs")
            {
                DateTime from = Day(query("from_date")), to = Day(query("to_date"));
                IEnumerable<JToken> registries = data["registries"].Where(r => (string)r["service_type"] == query("service_type") && (DateTime)r["date"] >= from && (DateTime)r["date"] <= to
                    && r["payments"].Any(p => query("with_check") == "1" ? (string)p["checked_shift"] == query("shift") : p["checked_shift"] == null || p["checked_shift"].Type == JTokenType.Null));
                return Data(new JArray(registries.Select(r => new JObject { ["id"] = r["id"], ["name"] = r["name"], ["date"] = r["date"], ["count"] = r["payments"].Count(), ["sum"] = r["payments"].Sum(p => (decimal)p["amount"]) })), out reply);
            }
            if ((m = Regex.Match(route, @"^GET cashbox/payments/([\d,]+)$")).Success)
            {
                string[] ids = m.Groups[1].Value.Split(',');
                IEnumerable<JToken> payments = data["registries"].Where(r => ids.Contains((string)r["id"])).SelectMany(r => r["payments"]).Where(p => p["checked_shift"] == null || p["checked_shift"].Type == JTokenType.Null);
                return Data(new JArray(payments.Select(RegistryPayment)), out reply);
            }
            if ((m = Regex.Match(route, @"^GET cashbox/registrs/(\d+)/payments$")).Success)
            {
                JToken registry = ById(data["registries"], m.Groups[1].Value);
                if (registry == null)
                {
                    return Reply(404, Errors("Реестр не найден."), out reply);
                }
                IEnumerable<JToken> payments = registry["payments"].Where(p => query("with_check") != "1" || (string)p["checked_shift"] == query("shift"));
                return Data(new JArray(payments.Select(RegistryPayment)), out reply);
            }
            if (route == "GET cashbox/places")
            {
                return Data(data["places"], out reply);
            }
            if (route == "GET cashbox/streets")
            {
                return Data(new JArray(data["streets"].Where(s => (string)s["place"] == query("place"))), out reply);
            }
            if (route == "GET cashbox/houses")
            {
                return Data(new JArray(data["houses"].Where(h => (string)h["street"] == query("street"))), out reply);
            }
            if (route == "GET cashbox/accounts")
            {
                return Data(new JArray(Accounts(query).Select(Account)), out reply);
            }
            if ((m = Regex.Match(route, @"^GET cashbox/accounts/(\d+)/current-state$")).Success)
            {
                JToken account = ById(data["accounts"], m.Groups[1].Value);
                if (account == null)
                {
                    return Reply(404, Errors("Лицевой счет не найден."), out reply);
                }
                JObject state = new JObject();
                foreach (string debt in new[] { "balance", "penalty", "duty_debt", "legal_debt" })
                {
                    state[debt] = account[debt];
                }
                state["itog"] = state.Values().Sum(v => (decimal)v);
                return Data(state, out reply);
            }
            if (route == "GET cashbox/extra-services")
            {
                return Data(data["extra_services"], out reply);
            }
            if ((m = Regex.Match(route, @"^GET billing/api/v2/billing/payment-distributions-for-cash-registers/account/(\d+)$")).Success)
            {
                decimal amount = decimal.Parse(query("amount").Replace(',', '.'), CultureInfo.InvariantCulture);
                return Data(Distribute(amount), out reply);
            }
            return Reply(404, Errors("Нет такого адреса: " + route), out reply);
        }

        private JObject IssueTokens(JToken user)
        {
            DateTime expires = DateTime.UtcNow.Add(AccessLifetime);
            string access = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
                claims: new[] { new Claim("user", (string)user["username"]), new Claim("jti", Guid.NewGuid().ToString()) }, expires: expires));
            string refresh = Guid.NewGuid().ToString("N");
            accessTokens[access] = Tuple.Create(user, expires);
            refreshTokens[refresh] = user;
            return new JObject { ["id"] = user["id"], ["user"] = user["username"], ["access"] = access, ["refresh"] = refresh };
        }

        private int Settings(string method, JToken cashbox, JToken body, out JToken reply)
        {
            if (cashbox == null)
            {
                return Reply(404, Errors("Касса не найдена."), out reply);
            }
            bool exists = cashbox["setting"].Type == JTokenType.Object;
            if (method == "GET")
            {
                return exists ? Data(Setting(cashbox), out reply) : Reply(404, Errors("У кассы нет настроек ККМ."), out reply);
            }
            if (method == "POST" && exists)
            {
                return Reply(400, new JObject { ["error_list"] = new JObject { ["cashbox"] = new JArray("Настройки этой кассы уже есть.") } }, out reply);
            }
            if (method == "PUT" && !exists)
            {
                return Reply(404, Errors("У кассы нет настроек ККМ."), out reply);
            }
            cashbox["setting"] = new JObject
            {
                ["type_kkm"] = body["type_kkm"],
                ["model_kkm"] = body["deviceName"],
                ["port_speed"] = body["baud"],
                ["port_number"] = body["com"],
                ["delay_save_payment"] = body["waiteBefore"],
                ["delay_get_check"] = body["waiteGetProp"],
                ["check_size_string"] = body["wrapWidth"],
                ["print_org_name"] = body["printOrgName"],
                ["print_check"] = body["test_mode"],
                ["email_for_check"] = body["email"],
                ["serial_number"] = body["number_fr"],
                ["driver_atol_gt_10"] = body["driver_10"]
            };
            return Reply(method == "POST" ? 201 : 200, new JObject { ["data"] = Setting(cashbox) }, out reply);
        }

        private int SaveCheck(JToken body, bool byRegistry, out JToken reply)
        {
            JToken shift = ById(shifts, (string)body["cashshift"]);
            if (shift == null)
            {
                return Reply(400, Errors("Смена не найдена."), out reply);
            }
            JObject check = new JObject { ["id"] = checks.Count + 1, ["created_at"] = DateTime.Now };
            foreach (string field in new[] { "check_number", "amount", "check_type", "cashshift", "rn_kkt", "fn", "fd", "fp", "inn", "account_id", "method", "return_check", "description" })
            {
                check[field] = body[field];
            }
            check["payment_id"] = body["payment_id"] ?? 0;
            check["payment_type"] = body["payment_type"] ?? 0;
            check["payments"] = body["payments"] ?? new JArray();
            JToken account;
            if (byRegistry)
            {
                JToken payment = ById(RegistryPayments(), (string)body["payment_id"]);
                if (payment == null)
                {
                    return Reply(400, Errors("Платеж реестра не найден."), out reply);
                }
                payment["checked_shift"] = (int)body["check_type"] == 2 ? null : shift["id"];
                account = ById(data["accounts"], (string)payment["account"]);
            }
            else
            {
                account = ById(data["accounts"], (string)body["account_id"]);
                if (account == null)
                {
                    return Reply(400, Errors("Лицевой счет не найден."), out reply);
                }
                foreach (JToken line in check["payments"])
                {
                    string debt = DebtOf((int)line["payment_type"], (int)line["source_type"]);
                    if (debt != null)
                    {
                        account[debt] = (decimal)account[debt] - (decimal)line["amount"];
                    }
                }
            }
            check["account_code"] = account["code"];
            check["payer_address"] = Address(account);
            checks.Add(check);
            return Reply(201, new JObject { ["data"] = check }, out reply);
        }

        private static string DebtOf(int paymentType, int sourceType)
        {
            switch (paymentType)
            {
                case 1: return "balance";
                case 2: return "penalty";
                case 3: return sourceType == 1 ? "duty_debt" : sourceType == 2 ? "legal_debt" : null;
                default: return null;
            }
        }

        private IEnumerable<JToken> Accounts(Func<string, string> query)
        {
            IEnumerable<JToken> accounts = data["accounts"];
            if (query("house") != "")
                accounts = accounts.Where(a => (string)a["house"] == query("house"));
            if (query("apartment_number") != "")
                accounts = accounts.Where(a => (string)a["apartment_number"] == query("apartment_number"));
            if (query("code") != "")
                accounts = accounts.Where(a => ((string)a["code"]).Contains(query("code")));
            if (query("service_type") != "")
                accounts = accounts.Where(a => (string)a["service_type"] == query("service_type"));
            if (query("payer_name") != "")
                accounts = accounts.Where(a => ((string)a["payer"]).IndexOf(query("payer_name"), StringComparison.OrdinalIgnoreCase) >= 0);
            if (query("registr_name") != "")
                accounts = accounts.Where(a => data["registries"].Any(r => ((string)r["name"]).IndexOf(query("registr_name"), StringComparison.OrdinalIgnoreCase) >= 0
                    && r["payments"].Any(p => (string)p["account"] == (string)a["id"])));
            return accounts.Take(query("limit") == "" ? int.MaxValue : int.Parse(query("limit")));
        }

        /// <summary> Делит сумму по услугам пропорционально их долям, остаток копеек - на последнюю </summary>
        private JArray Distribute(decimal amount)
        {
            JArray services = (JArray)data["services"];
            decimal shares = services.Sum(s => (decimal)s["share"]), rest = amount;
            JArray lines = new JArray();
            for (int i = 0; i < services.Count; i++)
            {
                decimal part = i == services.Count - 1 ? rest : Math.Round(amount * (decimal)services[i]["share"] / shares, 2);
                rest -= part;
                lines.Add(new JObject { ["service_name"] = services[i]["service_name"], ["amount"] = part, ["wat"] = services[i]["wat"] });
            }
            return lines;
        }

        private JObject Cashbox(JToken cashbox)
        {
            return new JObject
            {
                ["id"] = cashbox["id"],
                ["name"] = cashbox["name"],
                ["org"] = data["org"]["id"],
                ["opened_shift"] = cashbox["opened_shift"] ?? JValue.CreateNull(),
                ["setting"] = cashbox["setting"].Type == JTokenType.Object ? (JToken)Setting(cashbox) : JValue.CreateNull()
            };
        }

        private static JObject Setting(JToken cashbox)
        {
            JObject setting = (JObject)cashbox["setting"].DeepClone();
            setting["cashbox"] = cashbox["id"];
            return setting;
        }

        private JObject Shift(JToken shift)
        {
            JObject result = (JObject)shift.DeepClone();
            result["cashbox"] = Cashbox(ById(data["cashboxes"], (string)shift["cashbox"]));
            return result;
        }

        private JObject Account(JToken account)
        {
            return new JObject
            {
                ["id"] = account["id"],
                ["code"] = account["code"],
                ["org_name"] = data["org"]["name"],
                ["address"] = Address(account),
                ["service_type"] = account["service_type"],
                ["payer"] = account["payer"]
            };
        }

        private string Address(JToken account)
        {
            JToken house = ById(data["houses"], (string)account["house"]);
            JToken street = ById(data["streets"], (string)house["street"]);
            JToken place = ById(data["places"], (string)street["place"]);
            return string.Format("{0}, {1}, {2}, кв. {3}", place["name"], street["name"], house["name"], account["apartment_number"]);
        }

        private JObject RegistryPayment(JToken payment)
        {
            JObject result = Payment((int)payment["payment_type"], (int?)payment["service"] ?? 0, 0, (decimal)payment["amount"],
                ById(data["accounts"], (string)payment["account"]), 0);
            result["id"] = payment["id"];
            return result;
        }

        /// <summary> Платеж: тип, услуга (для типа 3 - гос. пошлина или юр. услуги, для типа 4 - прочая услуга), сумма, лицевой счет </summary>
        private JObject Payment(int paymentType, int sourceId, int sourceType, decimal amount, JToken account, JToken method)
        {
            JObject service = new JObject { ["id"] = "0", ["name"] = PaymentTypeNames[paymentType] };
            if (paymentType == 3)
            {
                service = new JObject { ["id"] = sourceType.ToString(), ["name"] = sourceType == 1 ? "Гос. пошлина" : "Юр. услуги" };
            }
            if (paymentType == 4)
            {
                service = new JObject { ["id"] = sourceId.ToString(), ["name"] = ById(data["extra_services"], sourceId.ToString())?["name"] };
            }
            return new JObject
            {
                ["amount"] = amount,
                ["payment_type"] = new JObject { ["id"] = paymentType, ["name"] = PaymentTypeNames[paymentType] },
                ["service"] = service,
                ["account"] = new JObject { ["id"] = account["id"], ["code"] = account["code"], ["email"] = account["email"] },
                ["org"] = data["org"]["name"],
                ["method"] = method
            };
        }

        private IEnumerable<JToken> RegistryPayments()
        {
            return data["registries"].SelectMany(r => r["payments"]);
        }

        private static JToken ById(IEnumerable<JToken> list, string id)
        {
            return list.FirstOrDefault(item => (string)item["id"] == id);
        }

        private static DateTime Day(string text)
        {
            return DateTime.ParseExact(text, "dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        private static JObject Errors(string text)
        {
            return new JObject { ["error_list"] = new JArray(text) };
        }

        private static int Data(JToken value, out JToken reply)
        {
            return Reply(200, new JObject { ["data"] = value }, out reply);
        }

        private static int Reply(int status, JToken value, out JToken reply)
        {
            reply = value;
            return status;
        }
    }
}
