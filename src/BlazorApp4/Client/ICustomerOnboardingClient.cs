/*
 * Refit client for customer onboarding. GETs read sites, mapping types, mappings, assets, customer
 * details and the service catalogue, and most of them are keyed by customerId. A postcode lookup
 * also returns sites. POSTs create sites and add, update or delete mappings. Each write takes its
 * payload as an already built string body and returns Refit's ApiResponse. That way an error
 * status comes back to the caller to inspect instead of being thrown as an exception.
 */
using BlazorApp4.Models;
using Refit;

namespace BlazorApp4.Client
{
    public partial interface ICustomerOnboardingClient
    {
        [Get("/CustomerOnboarding/GetSites?CustomerId={customerId}")]
        Task<List<Site>> GetSites(int customerId);

        [Get("/CustomerOnboarding/GetMappingTypes")]
        Task<List<MappingType>> GetMappingTypes();

        /// <summary>
        /// Both ids fill the query template; siteId is nullable, while customerId is not.
        /// </summary>
        [Get("/CustomerOnboarding/GetMappings?CustomerId={customerId}&SiteId={siteId}")]
        Task<List<Mapping>> GetMappings(int customerId, int? siteId);

        [Get("/CustomerOnboarding/GetAssets?CustomerId={customerId}")]
        Task<List<Asset>> GetAssets(int customerId);

        /// <summary>
        /// Unlike GetAssets, this call takes no customer id.
        /// </summary>
        [Get("/CustomerOnboarding/GetUnknownAssets")]
        Task<List<Asset>> GetUnknownAssets();

        [Get("/CustomerOnboarding/GetCustomerInfo?CustomerId={customerId}")]
        Task<CustomerInfo> GetCustomerInfo(int customerId);

        [Get("/CustomerOnboarding/GetServiceCatalogue?CustomerId={customerId}")]
        Task<List<ServiceCatalogue>> GetServiceCatalogue(int customerId);

        [Get("/CustomerOnboarding/LookupPostcode?Postcode={postCode}")]
        Task<List<Site>> LookupPostcode(string postCode);

        [Post("/CustomerOnboarding/AddMapping")]
        [Headers("Accept: application/json")]
        Task<ApiResponse<string>> AddMapping([Body] string mappingToCreate);

        [Post("/CustomerOnboarding/UpdateMapping")]
        [Headers("Accept: application/json")]
        Task<ApiResponse<string>> UpdateMapping([Body] string mappingToUpdate);

        [Post("/CustomerOnboarding/DeleteMapping")]
        [Headers("Accept: application/json")]
        Task<ApiResponse<string>> DeleteMapping([Body] string mappingToDelete);

        [Post("/CustomerOnboarding/CreateSite")]
        [Headers("Accept: application/json")]
        Task<ApiResponse<string>> CreateSite([Body] string siteToAdd);
    }
}
