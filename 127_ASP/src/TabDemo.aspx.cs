/*
 * Declares the controls of a page holding a toolkit script manager and a tab container with two
 * tab panels. Its load handler does nothing.
 */
using AjaxControlToolkit;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class TabDemo : System.Web.UI.Page
{
    #region Controls
    protected HtmlHead Head1;
    protected ToolkitScriptManager ToolkitScriptManager1;
    protected AjaxControlToolkit.TabPanel TabPanel1;
    protected AjaxControlToolkit.TabPanel TabPanel2;
    protected TabContainer TabContainer1;
    protected HtmlForm form1;
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
