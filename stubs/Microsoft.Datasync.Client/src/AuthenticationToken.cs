// Stand-in for the type of the Datasync client library (not served here) that the export add-on
// uses: the token of a signed-in user as the sign-in service hands it on.
using System;

namespace Microsoft.Datasync.Client
{
    public class AuthenticationToken
    {
        public string DisplayName { get; set; }

        public DateTimeOffset ExpiresOn { get; set; }

        public string Token { get; set; }

        public string UserId { get; set; }
    }
}
