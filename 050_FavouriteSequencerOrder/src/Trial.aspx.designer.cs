// Control fields of the page's markup (TriggerTrial).
public partial class TriggerTrial {
    protected global::System.Web.UI.WebControls.Label uiPageTime;
    protected global::System.Web.UI.WebControls.Label uiTime;
    protected global::System.Web.UI.UpdatePanel update;
    protected global::System.Web.UI.WebControls.Button uiAsynch;
    protected global::System.Web.UI.WebControls.Button uiPostback;
    protected global::System.Web.UI.WebControls.Button uiInternalButton;
}
