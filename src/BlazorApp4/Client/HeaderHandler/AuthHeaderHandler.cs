/*
 * A delegating handler that adds an X-Aspire-HMAC header to every outgoing request, then passes
 * the request on to the inner handler.
 */
namespace BlazorApp4.Client.HeaderHandler
{
    public class AuthHeaderHandler : DelegatingHandler
    {

        public AuthHeaderHandler()
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.Add("X-Aspire-HMAC", "Test");
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }


    }
}
