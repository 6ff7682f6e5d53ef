using BlazorApp4.Models.CPQ;
using Refit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    public interface ICPQClient
    {
        /// <summary>
        /// Ids here are Guids, unlike the integer ticket and project ids used by the other clients.
        /// </summary>
        [Get("/cpq/quotes/{QuoteId}")]
        Task<Quote> GetQuote(Guid QuoteId);

        [Get("/cpq/product-catalogue/flat")]
        Task<List<FlatProductTree>> GetProductCatalogue();

        [Get("/cpq/customer-entitlements/account/{AccountId}")]
        Task<List<EntitlementModel>> GetEntitlements(Guid AccountId);
    }
}
