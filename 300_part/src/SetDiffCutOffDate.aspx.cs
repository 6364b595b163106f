/*
 * Lets a user clear the diff cut-off date of one distributor, after checking that the user may
 * open this page. Page_Load looks up the page's URL in CONTROLMASTER and the user's rights in
 * CONTROLACCESSRIGHTS, and if the page is registered but the user has no right it redirects to
 * Menu.aspx and sets isAccessDenied, which every event handler checks before doing anything. On
 * the first load it fills the branch and distributor lists, limited to areas matching the
 * session's UserAreaID. Choosing a branch narrows the distributor list, and Update sets
 * diffcutoffdate to null in DistributorFileTypeSettings for the chosen distributor.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public partial class SetDiffCutOffDate : System.Web.UI.Page
{
    GenClass genClass = new GenClass();
    Export export = new Export();
    String strLoginId = String.Empty, strUserAreaId = String.Empty;
    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Used only by btnUpdate_Click; the access check in Page_Load opens its own connection in
    /// conUrl.
    /// </summary>
    OdbcConnection odbcConn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    /// <summary>
    /// Picks which login page Page_Load's catch block redirects to.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
    private OdbcConnection conUrl;
    private OdbcCommand cm;
    private OdbcCommand cmdUrl;

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null is returned as null.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }
    /// <summary>
    /// Set only when Page_Load redirects for missing rights; the handlers below return early when
    /// it is true.
    /// </summary>
    private bool isAccessDenied;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            conUrl = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            // The request path with every slash removed is matched against CONTROLMASTER.Url, e.g.
            // /SetDiffCutOffDate.aspx becomes SetDiffCutOffDate.aspx.
            string substr = System.Web.HttpContext.Current.Request.FilePath;

            if (conUrl.State == System.Data.ConnectionState.Closed)
            {
                conUrl.Open();
            }
            String strSql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and " +
           " UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strSql, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = substr.Replace("/", "");
            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = substr.Replace("/", "");
            // No row means the user holds no right to this control; access is refused only if the
            // URL itself is registered, so an unregistered page stays open to everyone.
            if (cm.ExecuteScalar() == null)
            {
                if (cmdUrl.ExecuteScalar() != null)
                {
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    // Returning here skips filling the lists below.
                    return;
                }
            }
            conUrl.Close();
            exp.WriteToLog("SetDiffCutOffDate.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            if (IsOktaLogin == true)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("SetDiffCutOffDate.aspx.cs :Page Load ", ex.ToString());
        }
        strLoginId = (String)Session["LoginId"];
        strUserAreaId = (String)Session["UserAreaID"];
        if (!this.Page.IsPostBack)
        {
            // AreaParentId is matched with LIKE '%id%', so any parent id containing the user's
            // area id as a substring qualifies.
            ddlBranch.DataSource = genClass.FillCombo(connectionString, "", "select distinct branchid as Id,branch as Name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + SqlEscape(strUserAreaId) + "%')) order by Branch");
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // The placeholder has an empty value and sits at index 0, which getDistributor treats
            // as no branch chosen.
            ListItem li = new ListItem("Select Branch", "");
            ddlBranch.Items.Insert(0, li);

            // This list gets no placeholder, so the first distributor is selected by default and
            // Update acts on it unless the user picks another.
            ddlDistributor.DataSource = genClass.FillCombo(connectionString, "", "select distributorid as id,distributor + ' (' + Erpcode + ')' as name from PDistributor where IsActive=1 and AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + SqlEscape(strUserAreaId) + "%')) order by name ASC");
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
        }            
    }
    protected void ddlBranch_SelectedValueChange(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        getDistributor();
    }

    protected void getDistributor()
    {
        lblMessage.Text = "";
        String strSql = String.Empty;
        String strOrderBy = String.Empty;
        try
        {
            // Despite its name, strOrderBy holds the WHERE clause; for branch B1 it becomes where
            // IsActive=1 and PDistributor.BranchId ='B1', and the area filter is then appended
            // with and.
            if (ddlBranch.SelectedIndex != 0)
            {
                strOrderBy = strOrderBy + " where IsActive=1 and PDistributor.BranchId ='" + SqlEscape(ddlBranch.SelectedValue) + "'";
            }
            if (strOrderBy != "")
            {
                strSql = "select distinct distributorid as id,distributor+ ' (' + Erpcode + ')' as name from PDistributor" + strOrderBy +
                    " and AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + SqlEscape(strUserAreaId) + "%')) order by name ASC";
            }
            else
            {
                // With no branch chosen, every active distributor in the user's areas is listed,
                // as on the first load.
                strSql = "select distinct distributorid as id,distributor+ ' (' + Erpcode + ')' as name from PDistributor where IsActive=1 and AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + SqlEscape(strUserAreaId) + "%')) order by name ASC";
            }
            ddlDistributor.DataSource = genClass.FillCombo(connectionString, "", strSql);
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "id";
            ddlDistributor.DataBind();
        }
        catch (Exception exp)
        {
            // Logs the inner exception's message when there is one, otherwise the outer message;
            // the list keeps its previous items.
            export.WriteToLog("SetDiffCutOffDate: getDistributor()", exp.InnerException != null ? exp.InnerException.Message : exp.Message);
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        lblMessage.Text = "";
        String strSql = string.Empty;
        String strCode = string.Empty;
        strCode = ddlDistributor.SelectedValue.ToString();
        OdbcCommand Cmd = null;
        try
        {
            // Closing first keeps Open from throwing if the connection was left open.
            if (odbcConn.State == ConnectionState.Open)
            {
                odbcConn.Close();
            }
            odbcConn.Open();
            // An empty selection runs no update and shows no message.
            if (!string.IsNullOrEmpty(strCode))
            {
                strSql = "update DistributorFileTypeSettings set diffcutoffdate= null where distributorid=?";
                Cmd = new OdbcCommand(strSql, odbcConn);
                Cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = strCode;
                // A timeout of zero lets the update run with no time limit.
                Cmd.CommandTimeout = 0;
                Cmd.ExecuteNonQuery();
                lblMessage.Text = "Updated DiffCutOffDate = NULL successfully.";
                lblMessage.Style.Add("color", "green");
            }
            if (odbcConn.State == ConnectionState.Open)//Am Closing all open connections 
            {
                odbcConn.Close();
            }
        }
        catch (Exception exp)
        {
            // No colour is set here, unlike the success message.
            lblMessage.Text = "Error occurred while updating DiffCutOffDate.";
            export.WriteToLog("SetDiffCutOffDate: btnUpdate_Click()", exp.Message);
        }
        finally
        {
            // Runs on success and failure, so the connection is closed even when the update
            // throws.
            if (odbcConn.State == ConnectionState.Open)//Am Closing all open connections 
            {
                odbcConn.Close();
            }
        }
    }

    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // Clears any earlier success or error text once a different distributor is picked.
        lblMessage.Text = "";
    }
}
