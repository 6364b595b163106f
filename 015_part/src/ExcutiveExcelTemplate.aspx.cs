/*
 * Code-behind for a page listing sales executives: each request reads the login from session and
 * sets the label text from genClass.getLabelName("SALESMAN"), and the first request fills the
 * executive dropdown with type-2 users returned by fnGetUserChildren for that login, ordered by
 * name.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class ExecutiveExcelTemplate : System.Web.UI.Page
{
    GenClass genClass = new GenClass();
    Export export = new Export();
    #region FormLoad
    string strLoginId=string.Empty;
    string strUserAreaId = string.Empty;
    string strCriteria=string.Empty;
    /// <summary>
    /// Read from app settings when the page instance is created, once per request.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];
        lblExecutive.Text = genClass.getLabelName("SALESMAN"); 
        if (!Page.IsPostBack)
        {
             ddlExecutive.DataSource =genClass.FillCombo(connectionString, "",
                                                        "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + EscapeSqlValue(strLoginId) + "'))order by name" );
             ddlExecutive.DataTextField = "Name";
             ddlExecutive.DataValueField = "id";
             ddlExecutive.DataBind();

             // The placeholder reuses the label text set above and has an empty value, so leaving
             // it chosen posts an empty string.
             ListItem item = new ListItem("Select " + lblExecutive.Text, "");
             ddlExecutive.Items.Insert(0, item);
        }
    }

    private static string EscapeSqlValue(string value)
    {
        // Doubles single quotes for use inside a quoted SQL literal, e.g. a'b becomes a''b; null
        // stays null.
        return value == null ? null : value.Replace("'", "''");
    }
    #endregion
    #region GenerateExcel
    protected void btnExcel_Click(object sender, EventArgs e)
        {
           
        }
     #endregion
}
