// Stand-in for AjaxControlToolkit's TextBoxWatermarkExtender, which no registry here serves: it
// shows WatermarkText in its target text box while the box is empty (the HTML placeholder).
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class TextBoxWatermarkExtender : Control
    {
        public string TargetControlID { get; set; }

        public string WatermarkText { get; set; }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            var target = NamingContainer.FindControl(TargetControlID) as WebControl;
            if (target != null) target.Attributes["placeholder"] = WatermarkText;
        }
    }
}
