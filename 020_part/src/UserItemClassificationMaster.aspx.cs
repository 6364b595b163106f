/*
 * Lists the item classifications assigned to users and exports that list to Excel. Page_Load fills
 * the user dropdown from fnGetUserChildren for the session user and the classification-type
 * dropdown from groups applicable to ITEM. When a USERITEMCLASSIFICATION setting exists, it fixes
 * the type and loads that type's values at once. Search builds the query from the chosen user and
 * value and stores the result in ViewState["UserItemClassification"], and btSearch_Click binds it.
 * The navigator handlers and Export_Click reuse that ViewState copy, so they show the last search
 * rather than the current dropdown choices.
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
using System.Data.SqlClient;

public partial class UserItemClassificationMaster : System.Web.UI.Page
{
    /// <summary>
    /// Helper used for writing to the log and for building the Excel text. Export.Enabled in
    /// btSearch_Click refers to the page's Export control, not to this field.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string strQuery = string.Empty;
    /// <summary>
    /// Holds the DataSet restored from ViewState by the navigator handlers. Page fields are rebuilt
    /// on each request, so nothing in it survives between postbacks.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Column count of the result being paged, copied into Session["ColNo"] by each navigator
    /// handler.
    /// </summary>
    int Colno;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                // Single quotes in the session user id are doubled so the value stays inside the
                // SQL string literal. Only users whose USERMASTER type is 0, 1, 2 or 6 are listed.
                strQuery = "SELECT distinct USERNAME AS Name,USERCODE as Id FROM dbo.fnGetUserChildren('" + Session["UserId"].ToString().Replace("'", "''") + "') WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by Name";
                DataSet dsUsers = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",strQuery);
                ddlUsers.DataSource = dsUsers;
                ddlUsers.DataTextField = "Name";
                ddlUsers.DataValueField = "Id";
                ddlUsers.DataBind();
                ddlUsers.Items.Insert(0,"Select User");

                // Only groups applicable to ITEM qualify, minus the listed ones, so the dropdown
                // offers only classification types.
                strQuery = "select ControlName,ControlId from REPORTCONTROLMASTER where controlid in(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in('ITEM','DISTRIBUTOR','BRANCH','DISTRIBUTORGROUP','UOM','DEALERCODE','ITEMALIAS')) order by ControlName";
                DataSet dsClassification = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlClassification.DataSource = dsClassification;
                ddlClassification.DataTextField = "ControlName";
                ddlClassification.DataValueField = "ControlId";
                ddlClassification.DataBind();
                ddlClassification.Items.Insert(0, "Select Classification");

                strQuery = "SELECT Name FROM SETTINGS WHERE (Id = 'USERITEMCLASSIFICATION')";
                string classificationKey = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                ViewState["UserItemClassificationKey"] = classificationKey;
                // A non-empty setting fixes the type: it is preselected, its values are loaded by
                // calling the change handler directly with null arguments (which the handler never
                // reads), and the dropdown is disabled. If the key is not among the loaded
                // ControlId values, setting SelectedValue throws and the catch below reports a
                // load error.
                if (classificationKey != "")
                {
                    ddlClassification.SelectedValue = classificationKey;
                    ddlClassification_SelectedIndexChanged(null, null);
                    ddlClassification.Enabled = false;
                }
               
                // The navigators stay hidden until a search returns rows.
                navigatorSetting(false);
            }


           
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassificationMaster.aspx.cs:In Page_Load() Function", ex.ToString());
            lblErrorMsg.Text = "Error While Loading Data.";
        }
    }

    /// <summary>
    /// Starts at page 0 so an earlier page index cannot point past the end of the new result.
    /// Export is enabled even for an empty result, while the navigators appear only when rows were
    /// bound.
    /// </summary>
    protected void btSearch_Click(object sender, EventArgs e)
    {
        DataSet dsSearch = Search();
        if (dsSearch != null)
        {
            dgUserItemClassification.CurrentPageIndex = 0;
            dgUserItemClassification.DataSource = dsSearch;
            dgUserItemClassification.DataBind();
            
            
            if (dgUserItemClassification.Items.Count > 0)
            {
                navigatorSetting(true);
            }
            Export.Enabled = true;
        }
    }

    /// <summary>
    /// The value list is empty when no type is chosen, so its index is reset only when it has
    /// items. ddlClassification is left unchanged, which keeps a type fixed by the setting in
    /// place.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        ddlUsers.SelectedIndex = 0;
        if (ddlClassificationValue.Items.Count > 0)
            ddlClassificationValue.SelectedIndex = 0;
        lblErrorMsg.Text = "";
        dgUserItemClassification.DataSource = null;
        dgUserItemClassification.DataBind();
        navigatorSetting(false);
    }

    /// <summary>
    /// Sends the last search result held in ViewState as an Excel attachment. selectedFilter
    /// describes the current dropdown choices for the report header, and these can differ from the
    /// filters that search used.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        string filename = string.Empty; string filepath = string.Empty; string srcfile = string.Empty;
        Session["ErrorLocation"] = "Error in UserItemClassificationMaster.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        try
        {
            // The name joins the session user name, the fixed text and a timestamp; a user U gives
            // U_UserItemClassificationMaster_ followed by the yyyyMMMddhhmmss stamp and .xls.
            filename = Session["UserName"] + "_UserItemClassificationMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string selectedFilter = string.Empty; 


            if (ddlUsers.SelectedIndex > 0)
            {
                selectedFilter = selectedFilter + " User =" + ddlUsers.SelectedItem.Text;
            }
            if (ddlClassificationValue.SelectedIndex > 0)
            {
                selectedFilter = selectedFilter + " Classification =" + ddlClassificationValue.SelectedItem.Text;
            }


           
           

            // Clearing the response sends only the generated workbook text, and Response.End stops
            // the rest of the page from rendering.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + filename);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";

                string result = exp.Export_Master_Excel((string)Session["CompName"], "User Item Classification Master", "", "", selectedFilter, (DataSet)ViewState["UserItemClassification"], true, true);

            Response.Write(result);
            Response.End();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassificationMaster.aspx.cs:In Export_Click ", ex.ToString());
        }        
    }
    /// <summary>
    /// Column names come from the selected ControlId: for a value X, the query reads columns [XID]
    /// and [X] from PITEM. Doubling ']' keeps the value inside the bracketed identifier. Rows with
    /// an empty or null id are dropped, and distinct removes repeats.
    /// </summary>
    protected void ddlClassification_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (ddlClassification.SelectedIndex > 0)
            {
                string selectedValue = ddlClassification.SelectedValue.Replace("]", "]]");
                lblClassificationValue.Text = ddlClassification.SelectedItem.Text;
                strQuery = "select distinct [" + selectedValue + "ID] as Id,[" + selectedValue + "] as Name from PITEM where [" + selectedValue + "ID] <> '' and [" + selectedValue + "ID] is not null order by Name";
                DataSet dsClassificationValue = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlClassificationValue.DataSource = dsClassificationValue;
                ddlClassificationValue.DataTextField = "Name";
                ddlClassificationValue.DataValueField = "Id";
                ddlClassificationValue.DataBind();
                ddlClassificationValue.Items.Insert(0, "Select Classification");
            }
            else
            {
                // With the prompt selected, the value list is emptied, so Search then applies no
                // classification filter.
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
    void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// CommandArgument must be the target page index as an int. The handler rebinds from ViewState
    /// without querying again, and dgCenterNav_Command and dgRightNav_Command work the same way.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgUserItemClassification.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)ViewState["UserItemClassification"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgUserItemClassification.DataSource = ds;
        dgUserItemClassification.DataBind();
    }
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgUserItemClassification.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)ViewState["UserItemClassification"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgUserItemClassification.DataSource = ds;
        dgUserItemClassification.DataBind();
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgUserItemClassification.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)ViewState["UserItemClassification"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgUserItemClassification.DataSource = ds;
        dgUserItemClassification.DataBind();
    }
    /// <summary>
    /// Joins each assignment to a user of type 0, 1, 2 or 6, that user's type and area names, the
    /// classification name and its value. Each filter is added only when its dropdown is past the
    /// prompt item.
    /// </summary>
    DataSet Search()
    {
        DataSet dsSearch = new DataSet();
       
        try
        {

            strQuery = "select UserItemClassification.ID,UserMaster.Name UserName,UserType.UserName as [User Type],EmailId,AreaSUB.Name As [User Area],ControlName as Classification,ClassificationSUB.Name as ClassificationValue  ";
            strQuery += " from UserItemClassification,SUBGROUPMASTER as ClassificationSUB,SUBGROUPMASTER as AreaSUB,REPORTCONTROLMASTER,(select Id,Name,EmailId,AreaID from Usermaster where type in(1, 2, 6,0)) as UserMaster,UserType ";
            strQuery += " Where UserItemClassification.UserId = UserMaster.Id and UserItemClassification.GroupId = ClassificationSUB.GroupId and ClassificationSUB.id = ClassificationId and AreaSUB.id = UserMaster.AreaId  ";
            strQuery += " and REPORTCONTROLMASTER.ControlId = UserItemClassification.GroupId and UserType.Id= Type ";
           
            if (ddlUsers.SelectedIndex > 0)
            {
                strQuery = strQuery + " and UserItemClassification.UserId ='" + ddlUsers.SelectedValue.Replace("'", "''") + "'";
            }
            if (ddlClassificationValue.SelectedIndex > 0)
            {
                strQuery = strQuery + " and UserItemClassification.ClassificationId ='" + ddlClassificationValue.SelectedValue.Replace("'", "''") + "'";
            }
            
            strQuery = strQuery + " Order by UserMaster.Name,ClassificationSUB.Name";
            
            dsSearch = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            if (dsSearch != null)
            {
                // Kept in ViewState so the navigator and export handlers can reuse it across
                // postbacks; a DataSet is serializable, so it can be stored there.
                ViewState["UserItemClassification"] = dsSearch;
            }
            else
            {
                lblErrorMsg.Text = "Error While Fetching Query data.";
            }
            // On an exception, the DataSet created at the top is returned unless FillCombo had
            // already replaced it, so btSearch_Click gets a non-null value and binds an empty
            // grid.
            return dsSearch;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassification.aspx.cs:In Search Function", ex.ToString());
            lblErrorMsg.Text = "Error While Fetching data.";
        }
        return dsSearch;
    }
    /// <summary>
    /// Changing either filter clears the grid, so the shown rows never belong to an earlier choice.
    /// </summary>
    protected void ddlClassificationValue_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgUserItemClassification.DataSource = null;
        dgUserItemClassification.DataBind();
    }
    protected void ddlUsers_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgUserItemClassification.DataSource = null;
        dgUserItemClassification.DataBind();
    }
}
