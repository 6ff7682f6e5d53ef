/*
 * Adds a read-only Client property to the address lookup interface, giving callers its HttpClient.
 */
using BlazorApp4.Models.AddressLookup;
using Refit;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Policy;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    public partial interface IAddressLookup
    {
        HttpClient Client { get; }

    }
}
