using Microsoft.AspNetCore.Authorization;

namespace Authentication
{
    // Using that attribute will trigger for that specific middleware instead of default
    public class BasicAuthenticationAttribute : AuthorizeAttribute
    {
        public BasicAuthenticationAttribute()
        {
            // The policy name must match a policy registered with authorization, or requests fail
            // at runtime.
            Policy = "BasicAuthentication";
        }
    }
}
