/*
 * Tests login, token storage and token renewal against the test server. The renewal test stores an
 * access token that ends in five minutes beside a valid refresh token, which drives
 * WebTokensWorker.CheckAndUpdateToken down its renewal path.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Expert.Kassa.Util;
using Xunit;

namespace Expert.Kassa.Tests
{
    public class ServerTests : ServerFixture
    {
        [Fact]
        public void LoginStoresTokenAndLoginAndWrongPasswordGivesServerMessage()
        {
            Token token = MelviNia.Autorisation("kassir", "kassir");
            XMLWorker.WriteToken(token);
            RegistrWorker registrWorker = new RegistrWorker();
            registrWorker.SaveLogin("kassir");

            // Both tokens are read back by login, and the login is remembered as the last one
            // used.
            Assert.Equal(token.Access, XMLWorker.ReadToken("kassir"));
            Assert.Equal(token.Refresh, XMLWorker.ReadRefreshToken("kassir"));
            Assert.Contains("kassir", registrWorker.GetUsedLogins());
            Assert.Equal("kassir", registrWorker.LastLoginRegValue);

            // A wrong password gives null, and the server's message is put in MelviNia.Error.
            Assert.Null(MelviNia.Autorisation("kassir", "wrong"));
            Assert.Equal("Неверный логин или пароль.", MelviNia.Error.Error_list[0]);
        }

        [Fact]
        public void TokenNearExpiryIsRenewedThroughRefresh()
        {
            Token token = MelviNia.Autorisation("ivanova", "12345");
            // The token carries only an expiry, five minutes ahead, which is close enough to be
            // renewed.
            string nearExpiry = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(expires: DateTime.UtcNow.AddMinutes(5)));
            XMLWorker.WriteToken(new Token { ID = token.ID, User = token.User, Access = nearExpiry, Refresh = token.Refresh });
            ApplicationState.SetValue("currentUser", "ivanova");

            // West of UTC local time lags behind the token's UTC expiry
            Environment.SetEnvironmentVariable("TZ", "America/New_York");
            // Clearing the cached zone makes the TZ change take effect; the finally block undoes
            // both so later tests see the usual zone.
            TimeZoneInfo.ClearCachedData();
            string access;
            try
            {
                access = WebTokensWorker.CheckAndUpdateToken(nearExpiry, token.Refresh);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", null);
                TimeZoneInfo.ClearCachedData();
            }

            // Renewal gave a new access token and stored it for ivanova, the refresh token was
            // replaced too, and the server accepts the new access token.
            Assert.NotEqual(nearExpiry, access);
            Assert.Equal(access, XMLWorker.ReadToken("ivanova"));
            Assert.NotEqual(token.Refresh, XMLWorker.ReadRefreshToken("ivanova"));
            Assert.NotNull(ServerFixture.Send(HttpMethod.Get, "cashbox/cashboxes", access)["data"]);
        }
    }
}
