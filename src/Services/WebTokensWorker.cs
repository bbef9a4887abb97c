/*
 * Returns an access token for the user named by ApplicationState's currentUser. When fewer than
 * ten minutes of validity remain, it first refreshes the token through MelviNia.UpdateToken and
 * saves the new pair to tokens.xml.
 */
using Expert.Kassa.Types;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Windows;
using Expert.Kassa.Util;

namespace Expert.Kassa.Services
{
    public static class WebTokensWorker
    {
        private static TimeSpan lastMinTimeToken = new TimeSpan(0, 10, 0);

        public static string CheckAndUpdateToken(string token, string refresh)
        {

            JwtSecurityToken jwt = new JwtSecurityToken(token);
            // ValidTo is in UTC, so it is compared with the current UTC time.
            DateTime dt = jwt.ValidTo;
            DateTime dtNow = DateTime.UtcNow;
            // An already expired token gives a negative span, so it is refreshed too.
            if (dt - dtNow < lastMinTimeToken)
            {
               XMLWorker.ReWriteToken(MelviNia.UpdateToken(refresh));
            }
            // The token is read back from the file, so the refresh shows here only if the new
            // token's user equals currentUser.
            return XMLWorker.ReadToken(ApplicationState.GetValue<string>("currentUser"));
        }

        //Проверка и обновление токена
        public static string CheckToken()
        {
            try
            {
                string token = XMLWorker.ReadToken(ApplicationState.GetValue<string>("currentUser"));
                string refresh = XMLWorker.ReadRefreshToken(ApplicationState.GetValue<string>("currentUser"));

                return WebTokensWorker.CheckAndUpdateToken(token, refresh);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, "LoginForm");
                System.Windows.MessageBox.Show("Сбой при получении токена.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Any failure, such as an empty or malformed token that JwtSecurityToken cannot
                // parse, is logged and shown to the user, and then an empty string is returned.
                return String.Empty;
            }
        }
    }
}
