// Stand-in for the sign-in service, which is not rebuilt here: it reports one signed-in user, so that the
// pages that carry [Authorize] open.
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace BlazorApp4.Stubs;

public class SignedInUserProvider : AuthenticationStateProvider
{
    public override Task<AuthenticationState> GetAuthenticationStateAsync() =>
        Task.FromResult(new AuthenticationState(new ClaimsPrincipal(
            new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, "Service Desk Agent") }, "stand-in"))));
}
