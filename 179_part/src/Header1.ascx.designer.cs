public partial class Header1 {
    protected global::skmMenu.Menu Menu2;
    protected global::skmMenu.Menu Menu3;
    protected global::skmMenu.Menu Menu4;
    protected global::skmMenu.Menu Menu5;
    protected global::System.Web.UI.WebControls.LinkButton lnk;
}
