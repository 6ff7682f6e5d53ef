using BlazorApp4.Client.HeaderHandler;
using Refit;

namespace BlazorApp4.Client
{
    /// <summary>
    /// Builds Refit clients for the workflow webhooks.
    /// </summary>
    public class n8nClient
    {
        /// <summary>
        /// The WebhookUrl setting, read at start; when set, it is used in place of each caller's url.
        /// </summary>
        public static string? WebhookUrl { get; set; }

        /// <summary>
        /// The WebhookUrl setting when it is set, else the caller's url.
        /// </summary>
        public static string BaseUrl(string url) => string.IsNullOrWhiteSpace(WebhookUrl) ? url : WebhookUrl;

        /// <summary>
        /// Each call creates a new HttpClient; the HMAC header is added only when a value is given.
        /// </summary>
        public static T GetClient<T>(string url = "https://api-dev.example/webhook/", string? hmac = null)
        {

            var httpClient = RestService.CreateHttpClient(BaseUrl(url), new RefitSettings() { });
            if (!string.IsNullOrWhiteSpace(hmac))
            {
                httpClient.DefaultRequestHeaders.Add("X-Aspire-HMAC", hmac);
            }
            return RestService.For<T>(httpClient);
        }

    }
}
