/*
 * Refit client for CPQ data that fetches a quote, the product catalogue and an account's
 * entitlements, each through a bodiless POST.
 */
using BlazorApp4.Models.CPQ;
using Refit;

namespace BlazorApp4.Client
{
    public interface ICPQClient
    {
        [Post("/CPQ/TestQuoteData/?QuoteId={QuoteId}")]
        Task<Quote> GetQuote(System.Guid QuoteId);

        [Post("/CPQ/ProductCatalogue")]
        Task<List<FlatProductTree>> GetProductCatalogue();

        [Post("/CPQ/Entitlements/?AccountId={AccountId}")]
        Task<List<EntitlementModel>> GetEntitlements(Guid AccountId);

    }
}
