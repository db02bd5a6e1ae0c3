// Stand-in for the Windows sign-in that IIS does for the site, which can't be had here: an HTTP
// module that asks for HTTP Basic credentials and makes the request's user the WindowsIdentity of
// the Unix account they name. The password is not checked; an unknown account is asked again.
using System;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;

namespace WindowsSignIn
{
    public class WindowsSignInModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) => Authenticate(application);
        }

        public void Dispose()
        {
        }

        private static void Authenticate(HttpApplication application)
        {
            HttpContext context = application.Context;
            string header = context.Request.Headers["Authorization"];
            if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                var identity = new WindowsIdentity(credentials.Split(':')[0]);
                if (identity.Name != "")
                {
                    context.User = Thread.CurrentPrincipal = new WindowsPrincipal(identity);
                    return;
                }
            }

            context.Response.StatusCode = 401;
            context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"BELDAVIKScript Centralized Services\"");
            application.CompleteRequest();
        }
    }
}
