using System;
using System.Web;
using System.Web.Routing;
using System.Web.Security;
using System.Web.SessionState;

namespace ASP
{
    [global::System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
    public class global_asax : System.Web.HttpApplication
    {
        void Application_Start(object sender, EventArgs e)
        {
            // Code that runs on application startup
        }

        void Application_End(object sender, EventArgs e)
        {
            //  Code that runs on application shutdown

        }

        void Application_Error(object sender, EventArgs e)
        {
            // Code that runs when an unhandled error occurs
            Exception ex  = Server.GetLastError().GetBaseException();

            // GetBaseException unwraps nested exceptions so the logged cause is the innermost
            // failure, not a wrapper the framework added. The final true is passed through
            // unchanged.
            SiteError.ProcessSiteError("An unhandled exception has occurred on the BELDAVIKScript Centralized Services website.", null, ex, Request.Url.OriginalString, true);

            // Show site error page not the halted in debugging page
            Server.ClearError();
        }


        void Session_Start(object sender, EventArgs e)
        {
            // Code that runs when a new session is started

        }

        void Session_End(object sender, EventArgs e)
        {
            // Code that runs when a session ends. 
            // Note: The Session_End event is raised only when the sessionstate mode
            // is set to InProc in the Web.config file. If session mode is set to StateServer 
            // or SQLServer, the event is not raised.

        }

        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // Throws InvalidCastException if the configured profile is not a DefaultProfile.
                // The same cast is repeated in each page class.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
    }

}
