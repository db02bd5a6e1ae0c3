using System.Web;
using System.Web.UI;
using System.Web.UI.Adapters;

public class SessionPageStateAdapter : PageAdapter
{
    // Override the PageStatePersister to store view state in Session state.
    public override PageStatePersister GetStatePersister()
    {
        // View state lives in Session instead of the page, so pages depend on a live session.
        return new SessionPageStatePersister(Page);
    }
}
