public partial class FavouriteSequence {
    
    /// <summary>
    /// Head1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    
    /// <summary>
    /// Label1 control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Label Label1;
    
    /// <summary>
    /// lbFavouriteSequence control.
    /// </summary>
    protected global::System.Web.UI.WebControls.ListBox lbFavouriteSequence;
    
    /// <summary>
    /// btnRowsUP control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button btnRowsUP;
    
    /// <summary>
    /// btnRowDown control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button btnRowDown;
    
    /// <summary>
    /// btAdd control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button btAdd;
    
    /// <summary>
    /// btnUpdateDisp control.
    /// </summary>
    protected global::System.Web.UI.WebControls.Button btnUpdateDisp;
    
    /// <summary>
    /// Form1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
}
