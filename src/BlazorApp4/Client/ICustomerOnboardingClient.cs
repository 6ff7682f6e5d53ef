using BlazorApp4.Client.Utilities;
using BlazorApp4.Models;
using Refit;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    public interface ICustomerOnboardingClient
    {
        HttpClient Client { get; }
        [Get("/api/customeronboarding/sites/halo/{customerId}")]
        Task<List<Site>> GetSites(int customerId);

        [Get("/api/customeronboarding/mappingtypes")]
        Task<List<MappingType>> GetMappingTypes();

        /// <summary>
        /// siteId may be null; Refit then writes an empty value into that path segment.
        /// </summary>
        [Get("/api/customeronboarding/mappings/halo/{customerId}/site/{siteId}")]
        Task<List<Mapping>> GetMappings(int customerId, int? siteId);

        [Get("/api/customeronboarding/assets/halo/{customerId}")]
        Task<List<Asset>> GetAssets(int customerId);

        [Get("/api/customeronboarding/assets/halo/unknown")]
        Task<List<Asset>> GetUnknownAssets();

        [Get("/api/customeronboarding/assets/halo/summary/{customerId}")]
        Task<CustomerInfo> GetCustomerInfo(int customerId);

        [Get("/api/customeronboarding/qbench/servicecatalogue/halo/{customerId}")]
        Task<List<ServiceCatalogue>> GetServiceCatalogue(int customerId);

        [Get("/api/customeronboarding/sites/lookup/{postCode}")]
        Task<List<Site>> LookupPostcode(string postCode);

        /// <summary>
        /// Mapping and site payloads are sent as already serialized strings, so callers must
        /// serialize the model before calling. The ApiResponse wrapper does not throw on an error
        /// status; check it instead.
        /// </summary>
        [Post("/api/customeronboarding/mapping")]
        Task<ApiResponse<string>> AddMapping([AliasAs("mappingtoadd")] string mappingToCreate);

        [Put("/api/customeronboarding/mapping")]
        Task<ApiResponse<string>> UpdateMapping([AliasAs("mappingtoupdate")] string mappingToUpdate);

        [Delete("/api/customeronboarding/mapping/{id}")]
        Task<ApiResponse<string>> DeleteMapping([AliasAs("mappingtodelete")] string mappingToDelete);

        [Post("/api/customeronboarding/halo/site/{siteToAdd}")]
        Task<ApiResponse<string>> CreateSite([AliasAs("site")] string siteToAdd);

    }
}
