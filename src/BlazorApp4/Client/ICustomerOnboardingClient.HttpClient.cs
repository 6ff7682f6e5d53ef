/*
 * Gives callers of the customer onboarding client the HttpClient behind it, as IAddressLookup
 * does.
 */
using BlazorApp4.Models;
using Refit;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BlazorApp4.Client
{
    public partial interface ICustomerOnboardingClient
    {
        HttpClient Client { get; }

    }
}
