/*
 * Code-behind for the default page. It asks for session state, gives typed access to the profile
 * and the application instance, and has an empty load handler.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.Web;
using System.Web.Caching;
using System.Web.DynamicData;
using System.Web.DynamicData.ModelProviders;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.Adapters;
using System.Web.UI.DataVisualization.Charting;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


public class _Default : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected System.Web.Profile.DefaultProfile Profile {
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    /// The cast throws InvalidCastException if the running application is not a global_asax
    /// instance.
    /// </summary>
    protected ASP.global_asax ApplicationInstance {
        get {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    /// <summary>
    /// Nothing runs on load, so the page shows only what its markup declares.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e) {
    }
}
