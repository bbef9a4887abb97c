using System;
using System.Configuration;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Expert.Kassa.Tests
{
    /// <summary>
    /// Starts the cash-box server stand-in at the test App.config's urlApi and reads its state.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public static readonly string UrlApi = ConfigurationManager.AppSettings["urlApi"];

        private readonly CashboxServer.Server server = new CashboxServer.Server(UrlApi, "data.json");

        public ServerFixture()
        {
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
        }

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
    }
}
