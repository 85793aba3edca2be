/*
 * Contract for checking a basic-authentication header value under a given header name and scheme,
 * producing an ASP.NET Core authentication result.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;

namespace Authentication
{
    public interface IBasicAuthenticator
    {
        public Task<AuthenticateResult> AuthenticateAsync(string header, string authHeaderName, string scheme);
    }
}
