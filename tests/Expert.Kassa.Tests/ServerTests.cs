using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Expert.Kassa.Util;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Expert.Kassa.Tests
{
    public class ServerTests : IClassFixture<ServerFixture>
    {
        private static readonly Dictionary<string, string> paramCheck = new Dictionary<string, string>
        {
            { "Номер чека", "7" }, { "РН_ККТ", "0000000001234567" }, { "ФН", "9999000001234567" }, { "ФД", "12" }, { "ФП", "3141592653" }, { "ИНН", "7701000001" }
        };

        [Fact]
        public void LoginStoresTokenAndLoginAndWrongPasswordGivesServerMessage()
        {
            Token token = MelviNia.Autorisation("kassir", "kassir");
            XMLWorker.WriteToken(token);
            RegistrWorker registrWorker = new RegistrWorker();
            registrWorker.SaveLogin("kassir");

            Assert.Equal(token.Access, XMLWorker.ReadToken("kassir"));
            Assert.Equal(token.Refresh, XMLWorker.ReadRefreshToken("kassir"));
            Assert.Contains("kassir", registrWorker.GetUsedLogins());
            Assert.Equal("kassir", registrWorker.LastLoginRegValue);

            Assert.Null(MelviNia.Autorisation("kassir", "wrong"));
            Assert.Equal("Неверный логин или пароль.", MelviNia.Error.Error_list[0]);
        }

        [Fact]
        public void TokenNearExpiryIsRenewedThroughRefresh()
        {
            Token token = MelviNia.Autorisation("ivanova", "12345");
            string nearExpiry = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(expires: DateTime.UtcNow.AddMinutes(5)));
            XMLWorker.WriteToken(new Token { ID = token.ID, User = token.User, Access = nearExpiry, Refresh = token.Refresh });
            ApplicationState.SetValue("currentUser", "ivanova");

            string access = WebTokensWorker.CheckAndUpdateToken(nearExpiry, token.Refresh);

            Assert.NotEqual(nearExpiry, access);
            Assert.Equal(access, XMLWorker.ReadToken("ivanova"));
            Assert.NotEqual(token.Refresh, XMLWorker.ReadRefreshToken("ivanova"));
            Assert.NotNull(ServerFixture.Send(HttpMethod.Get, "cashbox/cashboxes", access)["data"]);
        }

        [Fact]
        public void SaleCheckAndItsRefundReachTheShift()
        {
            string token = MelviNia.Autorisation("kassir", "kassir").Access;
            long shift = (long)ServerFixture.Send(HttpMethod.Post, "cashbox/shifts", token, new { cashbox = 1, shift = "1" })["data"]["id"];
            List<CashPaidShort> payments = new List<CashPaidShort>
            {
                new CashPaidShort { payment_type = 1, amount = 100.50m, source_id = -1, source_type = -1 },
                new CashPaidShort { payment_type = 3, amount = 20m, source_id = -1, source_type = 1 }
            };

            MelviNia.SaveCheck(101, shift, payments, 120.50m, paramCheck, token, false, 0);
            MelviNia.SaveCheck(101, shift, payments.Select(p => new CashPaidShort { payment_type = p.payment_type, amount = -p.amount, source_id = p.source_id, source_type = p.source_type }).ToList(),
                120.50m, paramCheck, token, true, 1, "1");

            JArray checks = (JArray)ServerFixture.Send(HttpMethod.Get, "cashbox/checks?shift=" + shift, token)["data"];
            Assert.Equal(2, checks.Count);
            Assert.Equal(1, (int)checks[0]["check_type"]);
            Assert.Equal(120.50m, (decimal)checks[0]["amount"]);
            Assert.Equal(new[] { 100.50m, 20m }, checks[0]["payments"].Select(p => (decimal)p["amount"]));
            Assert.Equal(2, (int)checks[1]["check_type"]);
            Assert.Equal(-120.50m, (decimal)checks[1]["amount"]);
            Assert.Equal("1", (string)checks[1]["return_check"]);
        }

        [Fact]
        public void RegistryCheckMarksPaymentAndCancelClearsIt()
        {
            string token = MelviNia.Autorisation("kassir", "kassir").Access;
            long shift = (long)ServerFixture.Send(HttpMethod.Post, "cashbox/shifts", token, new { cashbox = 2, shift = "1" })["data"]["id"];
            Func<IEnumerable<long>> checkedInShift = () => ServerFixture.Send(HttpMethod.Get, "cashbox/registrs/1/payments?with_check=1&shift=" + shift, token)["data"].Select(p => (long)p["id"]);

            MelviNia.SaveCheckByReestr(shift, 1001, 1, 1200m, paramCheck, token, false, false);
            Assert.Equal(new long[] { 1001 }, checkedInShift());

            MelviNia.SaveCheckByReestr(shift, 1001, 1, 1200m, paramCheck, token, false, true);
            Assert.Empty(checkedInShift());
            JToken cancel = ServerFixture.Send(HttpMethod.Get, "cashbox/checks?shift=" + shift, token)["data"].Last;
            Assert.Equal(3, (int)cancel["check_type"]);
            Assert.Equal(1001, (long)cancel["payment_id"]);
        }
    }
}
