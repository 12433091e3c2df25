/*
 * Turns a Basic Authorization header into the request's principal when LoginUser accepts it, and
 * adds a Basic challenge to any 401 response. Requests with missing or bad credentials go on
 * without a principal, so refusing them falls to later stages.
 */
using Dorrabex.QMagic.WebApi.Helpers;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

namespace Dorrabex.QMagic.WebApi.Infrastructure
{
    /// <summary>
    /// Reads HTTP Basic credentials and, when LoginUser finds the user, sets the request's
    /// principal so that [Authorize] lets the call through.
    /// </summary>
    public class BasicAuthenticationHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var header = request.Headers.Authorization;
            if (header != null && header.Scheme == "Basic" && header.Parameter != null)
            {
                string decoded;
                try
                {
                    decoded = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter));
                }
                catch (FormatException)
                {
                    // Bad base64 becomes an empty string, which splits into one part and so skips
                    // the login.
                    decoded = "";
                }
                // Only the first colon splits: "clerk:a:b" gives user clerk and password a:b, so
                // passwords may contain colons.
                string[] credentials = decoded.Split(new[] { ':' }, 2);
                // A failed login is read as a returned user whose UserID is 0.
                if (credentials.Length == 2 && new QMagicDataService().LoginUser(credentials[0], credentials[1]).UserID != 0)
                {
                    var principal = new GenericPrincipal(new GenericIdentity(credentials[0], "Basic"), null);
                    request.GetRequestContext().Principal = principal;
                    // The principal is set in three places, so code that reads the user from the
                    // request, the thread or HttpContext sees the same identity.
                    Thread.CurrentPrincipal = principal;
                    if (HttpContext.Current != null)
                    {
                        HttpContext.Current.User = principal;
                    }
                }
            }
            var response = await base.SendAsync(request, cancellationToken);
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                response.Headers.WwwAuthenticate.Add(new AuthenticationHeaderValue("Basic", "realm=\"QMagic\""));
            }
            return response;
        }
    }
}
