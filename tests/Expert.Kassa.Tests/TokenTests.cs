/*
 * Checks that an access token with an hour left is returned unchanged; no server is started here
 * and the refresh token "unknown" could not renew anything. The assembly attribute runs every test
 * one at a time, because the tests share the journal files, the stored token and one server
 * address.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using Expert.Kassa.Services;
using Expert.Kassa.Types;
using Expert.Kassa.Util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Expert.Kassa.Tests
{
    public class TokenTests
    {
        [Fact]
        public void TokenFarFromExpiryIsKeptWithoutServerCall()
        {
            string access = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(expires: DateTime.UtcNow.AddHours(1)));
            XMLWorker.WriteToken(new Token { ID = 1, User = "kassir", Access = access, Refresh = "unknown" });
            ApplicationState.SetValue("currentUser", "kassir");

            Assert.Equal(access, WebTokensWorker.CheckAndUpdateToken(access, "unknown"));
        }
    }
}
