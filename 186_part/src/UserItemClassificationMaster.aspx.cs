/*
 * Lists which item classification values are assigned to which users and exports that list to
 * Excel. On first load it fills the user list from dbo.fnGetUserChildren for the session user and
 * the classification list from REPORTCONTROLMASTER groups applicable to ITEM. When the
 * USERITEMCLASSIFICATION setting names a classification, that choice is fixed and its values
 * loaded. Search binds a filtered join over UserItemClassification and its lookup tables to the
 * grid and keeps the DataSet in ViewState under UserItemClassification. Paging and export both
 * read that ViewState copy, so they follow the last search rather than the current dropdowns.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class UserItemClassificationMaster : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string strQuery = string.Empty;
    DataSet ds = new DataSet();

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                // Single quotes in the session user id are doubled so it stays inside the SQL
                // string literal, e.g. ab'c becomes ab''c; only users of USERMASTER types 1, 2, 6
                // and 0 are listed.
                strQuery = "SELECT distinct USERNAME AS Name,USERCODE as Id FROM dbo.fnGetUserChildren('" + Session["UserId"].ToString().Replace("'", "''") + "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by Name";
                DataSet dsUsers = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlUsers.DataSource = dsUsers;
                ddlUsers.DataTextField = "Name";
                ddlUsers.DataValueField = "Id";
                ddlUsers.DataBind();
                // This prompt at index 0 is what the SelectedIndex > 0 checks elsewhere treat as
                // no user chosen.
                ddlUsers.Items.Insert(0, "Select User");

                // Only controls whose group is applicable to ITEM appear, minus the listed fixed
                // groups; ControlId becomes the value that names PITEM columns in
                // ddlClassification_SelectedIndexChanged.
                strQuery = "select ControlName,ControlId from REPORTCONTROLMASTER where controlid in(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in('ITEM','DISTRIBUTOR','BRANCH','DISTRIBUTORGROUP','UOM','DEALERCODE','ITEMALIAS')) order by ControlName";
                DataSet dsClsf = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlClassification.DataSource = dsClsf;
                ddlClassification.DataTextField = "ControlName";
                ddlClassification.DataValueField = "ControlId";
                ddlClassification.DataBind();
                ddlClassification.Items.Insert(0, "Select Classification");

                //------Setting
                strQuery = "SELECT Name FROM SETTINGS WHERE (Id = 'USERITEMCLASSIFICATION')";
                string strValue = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                ViewState["UserItemClassificationKey"] = strValue;
                // An empty setting leaves the classification free to choose; a non-empty one must
                // match a ControlId in the list, has its values loaded by calling the change
                // handler directly, and is then locked.
                if (strValue != "")
                {
                    ddlClassification.SelectedValue = strValue;
                    ddlClassification_SelectedIndexChanged(null, null);
                    ddlClassification.Enabled = false;
                }
                // The navigation controls stay hidden until a search returns rows.
                navigatorSetting(false);               
            }
        }
        catch (Exception ex)
        {
            // Any failure here, such as a missing UserId in session, is logged and shown as a load
            // error, and the page still renders with whatever was bound before it.
            exp.WriteToLog("UserItemClassificationMaster.aspx.cs:In Page_Load() Function", ex.ToString());
            lblErrorMsg.Text = "Error While Loading Data.";
        }
    }

    protected void btSearch_Click(object sender, EventArgs e)
    {
        DataSet ds = Search();
        if (ds != null)
        {
            // Paging restarts at the first page because the new result may have fewer pages than
            // the previous one.
            dgUserItemClassification.CurrentPageIndex = 0;
            dgUserItemClassification.DataSource = ds;
            dgUserItemClassification.DataBind();

            // Navigation appears only when rows came back, but export is enabled for any non-null
            // result.
            if (dgUserItemClassification.Items.Count > 0)
            {
                navigatorSetting(true);
            }
            Export.Enabled = true;
        }
    }
    protected void btReset_Click(object sender, EventArgs e)
    {
        ddlUsers.SelectedIndex = 0;       
        // The value list is empty until a classification is chosen, and setting index 0 on an
        // empty list would throw, so it is reset only when it has items.
        if (ddlClassificationValue.Items.Count > 0)
            ddlClassificationValue.SelectedIndex = 0;
        lblErrorMsg.Text = "";
        dgUserItemClassification.DataSource = null;
        dgUserItemClassification.DataBind();
        navigatorSetting(false);               
    }

    protected void Export_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        string strCriteria = string.Empty;
        string strQry = string.Empty;
        Session["ErrorLocation"] = "Error in UserItemClassificationMaster.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        try
        {
            // The pattern yyyyMMMddhhmmss gives year, abbreviated month name, day, 12-hour hour,
            // minutes and seconds, so two exports by one user in the same second share a name.
            strFileName = Session["UserName"] + "_UserItemClassificationMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

            String strCri = String.Empty;

            // Criteria text comes from the chosen items' display text, e.g. " User =X
            // Classification =Y", and only labels the export; the rows come from the last search
            // in ViewState.
            if (ddlUsers.SelectedIndex > 0)
            {
                strCri = strCri + " User =" + ddlUsers.SelectedItem.Text;
            }
            if (ddlClassificationValue.SelectedIndex > 0)
            {
                strCri = strCri + " Classification =" + ddlClassificationValue.SelectedItem.Text;
            }
            // Clears buffered page output so the response holds only the Excel markup written
            // below.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";

            string strValue = exp.Export_Master_Excel((string)Session["CompName"], "User Item Classification Master", "", "", strCri, (DataSet)ViewState["UserItemClassification"], true, true);

            Response.Write(strValue);
            // Response.End stops the request by raising ThreadAbortException, which the catch
            // below also receives and logs.
            Response.End();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassificationMaster.aspx.cs:In Export_Click ", ex.ToString());
        }
    }
    protected void ddlClassification_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (ddlClassification.SelectedIndex > 0)
            {
                //Get Selected classification Item
                string strSelClassification = ddlClassification.SelectedValue.Replace("]", "]]");
                lblClassificationValue.Text = ddlClassification.SelectedItem.Text;

                // For a selected value X, the query reads [XID] as Id and [X] as Name from PITEM
                // and skips empty or null ids; e.g. ControlId BRAND reads [BRANDID] and [BRAND].
                strQuery = "select distinct [" + strSelClassification + "ID] as Id,[" + strSelClassification + "] as Name from PITEM where [" + strSelClassification + "ID] <> '' and [" + strSelClassification + "ID] is not null order by Name";
                DataSet dsClassificationValue = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlClassificationValue.DataSource = dsClassificationValue;
                ddlClassificationValue.DataTextField = "Name";
                ddlClassificationValue.DataValueField = "Id";
                ddlClassificationValue.DataBind();
                ddlClassificationValue.Items.Insert(0, "Select Classification");
            }
            else
            {               
                // Index 0 is the prompt, so choosing it clears the value list instead of querying.
                ddlClassificationValue.DataSource = null;
                ddlClassificationValue.DataBind();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassification.aspx.cs:In ddlClassification_SelectedIndexChanged Function", ex.ToString());
            lblErrorMsg.Text = "Error While Loading Classification data.";
        }
    }
    private void navigatorSetting(Boolean bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    int Colno;
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must hold the target page index as a boxed Int32, or the cast throws;
        // the center and right handlers below work the same way.
        dgUserItemClassification.CurrentPageIndex = (Int32)e.CommandArgument;
        // The rows come from the last search stored in ViewState rather than a new query.
        ds = (DataSet)ViewState["UserItemClassification"];
        // The column count of the stored result is kept in session under ColNo.
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgUserItemClassification.DataSource = ds;
        dgUserItemClassification.DataBind();
    }
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgUserItemClassification.CurrentPageIndex = (Int32)e.CommandArgument;
        ds = (DataSet)ViewState["UserItemClassification"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgUserItemClassification.DataSource = ds;
        dgUserItemClassification.DataBind();
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgUserItemClassification.CurrentPageIndex = (Int32)e.CommandArgument;
        ds = (DataSet)ViewState["UserItemClassification"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgUserItemClassification.DataSource = ds;
        dgUserItemClassification.DataBind();
    }

    private DataSet Search()
    {
        DataSet ds = new DataSet();
        try
        {
            // Implicit inner joins link each assignment to its user (types 1, 2, 6 and 0 only),
            // user type, user area, classification control and classification value, so rows
            // missing any partner are dropped.
            strQuery = "select UserItemClassification.ID,UserMaster.Name UserName,UserType.UserName as [User Type],EmailId,AreaSUB.Name As [User Area],ControlName as Classification,ClassificationSUB.Name as ClassificationValue  ";
            strQuery = strQuery + " from UserItemClassification,SUBGROUPMASTER as ClassificationSUB,SUBGROUPMASTER as AreaSUB,REPORTCONTROLMASTER,(select Id,Name,EmailId,AreaID from Usermaster where type in(1, 2, 6,0)) as UserMaster,UserType ";
            strQuery = strQuery + " Where UserItemClassification.UserId = UserMaster.Id and UserItemClassification.GroupId = ClassificationSUB.GroupId and ClassificationSUB.id = ClassificationId and AreaSUB.id = UserMaster.AreaId  ";
            strQuery = strQuery + " and REPORTCONTROLMASTER.ControlId = UserItemClassification.GroupId and UserType.Id= Type ";
            // Each filter applies only when its dropdown is past the prompt at index 0, and its
            // value has single quotes doubled.
            if (ddlUsers.SelectedIndex > 0)
            {
                strQuery = strQuery + " and UserItemClassification.UserId ='" + ddlUsers.SelectedValue.Replace("'", "''") + "'";
            }           
            if (ddlClassificationValue.SelectedIndex > 0)
            {
                strQuery = strQuery + " and UserItemClassification.ClassificationId ='" + ddlClassificationValue.SelectedValue.Replace("'", "''") + "'";
            }
            strQuery = strQuery + " Order by UserMaster.Name,ClassificationSUB.Name";
            ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            // A non-null result replaces the ViewState copy used by paging and export; a null one
            // keeps the previous copy.
            if (ds != null)
            {
                ViewState["UserItemClassification"] = ds;
            }
            else
            {
                lblErrorMsg.Text = "Error While Fetching Query data.";
            }

            return ds;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassification.aspx.cs:In Search Function", ex.ToString());
            lblErrorMsg.Text = "Error While Fetching data.";
        }
        // After an exception, ds is returned as it was when the error occurred, so a failed fill
        // gives the empty DataSet created above, which the caller still binds.
        return ds;
    }
    protected void ddlClassificationValue_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Clearing the grid on a new value keeps results that no longer match the filters off
        // screen; ViewState still holds the last search for export.
        dgUserItemClassification.DataSource = null;
        dgUserItemClassification.DataBind();
    }
    protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Same clearing as for a new classification value, applied when the user changes.
        dgUserItemClassification.DataSource = null;
        dgUserItemClassification.DataBind();
    }
}
