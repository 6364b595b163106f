/*
 * Lists user-to-item-classification assignments with optional filters on user and on
 * classification value, and exports the listing to Excel. The first load fills the user and
 * classification lists. When a USERITEMCLASSIFICATION setting exists, it fixes the classification
 * to that setting and loads its values. Search builds a joined query, adds each selected filter as
 * a positional ODBC parameter and caches the result in ViewState["UserItemClassification"]. The
 * three navigator commands and the export read that cached DataSet, so they depend on a prior
 * search.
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
    int Colno;
    DataSet ds = new DataSet();
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The lists are filled only on the first request. On postbacks they keep their items
            // and selections through view state.
            if (!this.Page.IsPostBack)
            {
                // Offers the users returned by fnGetUserChildren for the logged-in user id,
                // limited to user types 1, 2, 6 and 0. A missing Session["UserId"] throws, and the
                // catch block shows the loading error.
                strQuery = "SELECT distinct USERNAME AS Name,USERCODE as Id FROM dbo.fnGetUserChildren('" + Session["UserId"].ToString() + "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by Name";
                DataSet dsUserType = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlUsers.DataSource = dsUserType;
                ddlUsers.DataTextField = "Name";
                ddlUsers.DataValueField = "Id";
                ddlUsers.DataBind();

                // "Select User" at index 0 means no user filter in Search and Export_Click.
                ddlUsers.Items.Insert(0, "Select User");

                // Offers the report controls whose group applies to ITEM, except for the listed
                // structural groups.
                strQuery = "select ControlName,ControlId from REPORTCONTROLMASTER where controlid in(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in('ITEM','DISTRIBUTOR','BRANCH','DISTRIBUTORGROUP','UOM','DEALERCODE','ITEMALIAS')) order by ControlName";
                DataSet dsClassification = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);


              
                ddlClassification.DataSource = dsClassification;
                ddlClassification.DataTextField = "ControlName";
                ddlClassification.DataValueField = "ControlId";
                ddlClassification.DataBind();
                ddlClassification.Items.Insert(0, "Select Classification");

                strQuery = "SELECT Name FROM SETTINGS WHERE (Id = 'USERITEMCLASSIFICATION')";
                string UserItemClassificationKey = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                ViewState["UserItemClassificationKey"] = UserItemClassificationKey;
                // When the setting names a classification, it is selected and the change handler
                // is called directly to load its values. The list is then disabled so the
                // classification stays fixed. If the key is not in the list, the SelectedValue
                // setter throws and the catch block shows the error.
                if (UserItemClassificationKey != "")
                {
                    ddlClassification.SelectedValue = Convert.ToString(UserItemClassificationKey);
                    ddlClassification_SelectedIndexChanged(null, null);
                    ddlClassification.Enabled = false;
                }


                // Navigation stays hidden until a search returns rows.
                navigatorSetting(false);
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("UserItemClassificationMaster.aspx.cs:In Page_Load() Function", Ex.ToString());
            lblErrorMsg.Text = "Error While Loading Data.";
        }
    }
    protected void btSearch_Click(object sender, EventArgs e)
    {
        DataSet dsSearch = Search();
        if (dsSearch != null)
        {
            // Starts each new result on its first page.
            dgUserItemClassification.CurrentPageIndex = 0;
            dgUserItemClassification.DataSource = dsSearch;
            dgUserItemClassification.DataBind();
            if (dgUserItemClassification.Items.Count > 0)
            {
                // Navigation is shown only when the bound grid has at least one item.
                navigatorSetting(true);
            }
            Export.Enabled = true;
        }
    }
    protected void btReset_Click(object sender, EventArgs e)
    {
        ddlUsers.SelectedIndex = 0;
        ddlClassificationValue.SelectedIndex = 0;
        lblErrorMsg.Text = "";
        dgUserItemClassification.DataSource = null;
        dgUserItemClassification.DataBind();
        navigatorSetting(false);
    }
    protected void Export_Click(object sender, EventArgs e)
    {
        string fileName = string.Empty;
        string strSearch = string.Empty;
        string title1 = string.Empty;



        // Records where an error occurred in session values for use outside this handler.
        Session["ErrorLocation"] = "Error in UserItemClassificationMaster.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";

        try
        {

            fileName = (string)Session["UserName"] + "_UserItemClassificationMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

            // Describes the active filters in the export header, for example " User =A
            // Classification =B" when both filters are set.
            string strHeaderText = string.Empty;
            if (ddlUsers.SelectedIndex > 0)
            {
                strHeaderText = strHeaderText + " User =" + ddlUsers.SelectedItem.Text;
            }
            if (ddlClassificationValue.SelectedIndex > 0)
            {
                strHeaderText = strHeaderText + " Classification =" + ddlClassificationValue.SelectedItem.Text;
            }

            // Clears any buffered page output so the response carries only the attachment.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";

            string stringWrite = "";

            // Exports the DataSet cached by the last Search, not the current grid page. The two
            // true flags are passed through to Export_Master_Excel.
            stringWrite = exp.Export_Master_Excel((string)Session["CompName"], "User Item Classification Master", "", "", strHeaderText, (DataSet)ViewState["UserItemClassification"], true, true);


            Response.Write(stringWrite);
            // Ends the request right after the file content, so no page markup follows it.
            Response.End();

        }
        catch (Exception Ex)
        {

            exp.WriteToLog("UserItemClassificationMaster.aspx.cs:In Export_Click ", Ex.ToString());


        }
    }
    protected void ddlClassification_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Index 0 is the "Select Classification" placeholder, so it clears the value list
            // instead of querying.
            if (ddlClassification.SelectedIndex > 0)
            {
                string ClassificationName = ddlClassification.SelectedValue;
                lblClassificationValue.Text = ddlClassification.SelectedItem.Text;
                // The classification id is used as a column name in PITEM, with a matching column
                // that adds "ID". Any ']' is doubled to keep the bracketed name intact. For
                // example, Brand gives [Brand] and [BrandID].
                string ClassificationColumn = "[" + ClassificationName.Replace("]", "]]") + "]";
                string ClassificationIdColumn = "[" + ClassificationName.Replace("]", "]]") + "ID]";
                // Lists each distinct non-empty classification id in PITEM with its name, sorted
                // by name.
                strQuery = "select distinct " + ClassificationIdColumn + " as Id," + ClassificationColumn + " as Name from PITEM where " + ClassificationIdColumn + " <> '' and " + ClassificationIdColumn + " is not null order by Name";
                DataSet dsClassification = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

                ddlClassificationValue.DataSource = dsClassification;
                ddlClassificationValue.DataTextField = "Name";
                ddlClassificationValue.DataValueField = "Id";
                ddlClassificationValue.DataBind();
                // The placeholder at index 0 means no classification-value filter in Search.
                ddlClassificationValue.Items.Insert(0, "Select Classification");
            }
            else
            {
                ddlClassificationValue.DataSource = null;
                ddlClassificationValue.DataBind();
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("UserItemClassification.aspx.cs:In ddlClassification_SelectedIndexChanged Function", Ex.ToString());
            lblErrorMsg.Text = "Error While Loading Classification data.";
        }
    }
    /// <summary>
    /// Shows or hides the three navigator controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {

        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        // CommandArgument carries the target page index. The cached ViewState result is rebound at
        // that page without querying again.
        dgUserItemClassification.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        ds = (DataSet)ViewState["UserItemClassification"];
        Colno = ds.Tables[0].Columns.Count;
        // The column count of the cached result is stored in Session["ColNo"] for use outside this
        // handler.
        Session["ColNo"] = Colno;
        dgUserItemClassification.DataSource = ds;
        dgUserItemClassification.DataBind();

    }
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        dgUserItemClassification.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        ds = (DataSet)ViewState["UserItemClassification"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgUserItemClassification.DataSource = ds;
        dgUserItemClassification.DataBind();

    }
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        dgUserItemClassification.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        ds = (DataSet)ViewState["UserItemClassification"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgUserItemClassification.DataSource = ds;
        dgUserItemClassification.DataBind();

    }
    private DataSet Search()
    {
        DataSet dsQuery = new DataSet();
        try
        {
            // The command is created before its connection so that parameters can be added while
            // the query text is built.
            OdbcCommand cmd = new OdbcCommand();
            strQuery = "select UserItemClassification.ID,UserMaster.Name UserName,UserType.UserName as [User Type],EmailId,AreaSUB.Name As [User Area],ControlName as Classification,ClassificationSUB.Name as ClassificationValue  ";
            // The inner Usermaster select applies the same user-type filter (1, 2, 6, 0) as the
            // user list. The comma joins are tied together by the WHERE conditions that follow.
            strQuery += " from UserItemClassification,SUBGROUPMASTER as ClassificationSUB,SUBGROUPMASTER as AreaSUB,REPORTCONTROLMASTER,(select Id,Name,EmailId,AreaID from Usermaster where type in(1, 2, 6,0)) as UserMaster,UserType ";
            strQuery += " Where UserItemClassification.UserId = UserMaster.Id and UserItemClassification.GroupId = ClassificationSUB.GroupId and ClassificationSUB.id = ClassificationId and AreaSUB.id = UserMaster.AreaId  ";
            strQuery += " and REPORTCONTROLMASTER.ControlId = UserItemClassification.GroupId and UserType.Id= Type ";
            // ODBC binds '?' markers by position, so the user parameter has to be added before the
            // classification parameter to match the order of the markers in the text.
            if (ddlUsers.SelectedIndex > 0 )
            {
                strQuery = strQuery + " and UserItemClassification.UserId = ?";
                cmd.Parameters.AddWithValue("@UserId", ddlUsers.SelectedValue);
            }
            if ( ddlClassificationValue.SelectedIndex > 0)
            {
                strQuery = strQuery + " and UserItemClassification.ClassificationId = ?";
                cmd.Parameters.AddWithValue("@ClassificationId", ddlClassificationValue.SelectedValue);
            }
            strQuery += " Order by UserMaster.Name,ClassificationSUB.Name";

            // Fill opens and closes the connection itself, and the using block disposes it
            // afterwards.
            using (OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                cmd.Connection = conn;
                cmd.CommandText = strQuery;
                OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                da.Fill(dsQuery);
            }

            if (dsQuery != null)
            {
                // Caching the result in ViewState lets paging and export reuse it without querying
                // again.
                ViewState["UserItemClassification"] = dsQuery;
            }
            else
            {
                lblErrorMsg.Text = "Error While Fetching Query data.";
            }
            return dsQuery;
        }
        catch (Exception Ex)
        {
            // On failure the error is logged and shown, and the empty or partly filled DataSet is
            // returned and still bound by btSearch_Click.
            exp.WriteToLog("UserItemClassification.aspx.cs:In Search Function", Ex.ToString());
            lblErrorMsg.Text = "Error While Fetching data.";
        }
        return dsQuery;
    }
    protected void ddlClassificationValue_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Changing a filter clears the grid so it does not show results for the previous filter.
        dgUserItemClassification.DataSource = null;
        dgUserItemClassification.DataBind();
    }
    protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgUserItemClassification.DataSource = null;
        dgUserItemClassification.DataBind();
    }
}
