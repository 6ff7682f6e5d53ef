/*
 * Refit client that looks up addresses for a postcode passed as a query value.
 */
using BlazorApp4.Models.AddressLookup;
using Refit;

namespace BlazorApp4.Client
{
    public partial interface IAddressLookup
    {
        [Get("/Connectivity/AddressLookup")]
        Task<List<VirtualOneAddress>> AddressLookupVirtualOne(string PostCode);

    }
}
