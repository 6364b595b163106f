/*
 * Lists which item classification values are assigned to which users, with filters by user and by
 * classification value, grid paging and a spreadsheet download. The first load fills the user list
 * from the session user's child users and the classification list from item-applicable groups.
 * Picking a classification then loads its values from the item table. A search runs the joined
 * query and keeps the result in view state, and both paging and export read that copy instead of
 * querying again. A configured setting can fix the classification and lock its list.
 */
using System;
using System.Web;
using System.Data;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.Odbc;
using System.Data.OleDb;


public partial class UserItemClassificationMaster : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string strQuery = string.Empty;
    /// <summary>
    /// Rebound from view state by each navigation handler; it starts as a fresh instance on each
    /// request.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Column count of the current result, copied into Session ColNo on each page change.
    /// </summary>
    int Colno;

    #region "Page Events"
    /// <summary>
    /// All the work is done only on the first request; list contents persist across postbacks. Any
    /// failure is logged and shows a generic message, leaving the lists filled only as far as the
    /// load got.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                // The session user id has its quotes doubled before it goes into the literal, and
                // only users whose type is one of the listed codes are offered.
                strQuery = "SELECT distinct USERNAME AS Name,USERCODE as Id FROM dbo.fnGetUserChildren('" + Session["UserId"].ToString().Replace("'", "''") + "') ";  
                strQuery += "WHERE (USERCODE IN (SELECT Id FROM USERMASTER WHERE (Type IN (1, 2, 6,0)))) order by Name";



                DataSet DS = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlUsers.DataSource = DS;
                ddlUsers.DataTextField = "Name";
                ddlUsers.DataValueField = "Id";
                ddlUsers.DataBind();
                ddlUsers.Items.Insert(0, "Select User");

                strQuery = @"select ControlName,ControlId from REPORTCONTROLMASTER where controlid in(select GroupId from GroupApplicability where Applicable = 'ITEM' and GroupId not in('ITEM','DISTRIBUTOR','BRANCH','DISTRIBUTORGROUP','UOM','DEALERCODE','ITEMALIAS')) order by ControlName";

                DataSet dsClassification = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlClassification.DataSource = dsClassification;
                ddlClassification.DataTextField = "ControlName";
                ddlClassification.DataValueField = "ControlId";
                ddlClassification.DataBind();
                ddlClassification.Items.Insert(0, "Select Classification");

                //Getting Key from Settings
                strQuery = "SELECT Name FROM SETTINGS WHERE (Id = 'USERITEMCLASSIFICATION')";
                // When the SETTINGS row gives a group id, that classification is selected, its
                // values are loaded by calling the change handler directly, and the list is
                // disabled so the user cannot switch it.
                string strKey = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                ViewState["UserItemClassificationKey"] = strKey;

                if (strKey != "")
                {
                    // An id that is not in the list makes this assignment throw, which lands in
                    // the catch below.
                    ddlClassification.SelectedValue = strKey;
                    ddlClassification_SelectedIndexChanged(null, null);
                    ddlClassification.Enabled = false;
                }

                // Navigation stays hidden until a search returns rows.
                navigatorSetting(false);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassificationMaster.aspx.cs:In Page_Load() Function", ex.ToString());
            lblErrorMsg.Text = "Error While Loading Data.";
        }
    }
    #endregion

    #region "User Defined Functions"

    /// <summary>
    /// Runs the search and shows its first page. The index is reset to 0 because the new result may
    /// have fewer pages than the one shown before. The navigation controls appear only when the
    /// grid has rows, and the export button is enabled after any non-null result.
    /// </summary>
    protected void btSearch_Click(object sender, EventArgs e)
    {
        DataSet dsSelUserItemClassification = Search();


        if (dsSelUserItemClassification != null)
        {
            dgUserItemClassification.CurrentPageIndex = 0;
            dgUserItemClassification.DataSource = dsSelUserItemClassification;
            dgUserItemClassification.DataBind();
            if (dgUserItemClassification.Items.Count > 0)
            {
                navigatorSetting(true);
            }

            Export.Enabled = true;
        }
    }

    /// <summary>
    /// Clears both filters to their placeholders, the message and the grid. The classification list
    /// itself is left alone, so a locked classification stays selected.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        ddlUsers.SelectedIndex = 0;
        ddlClassificationValue.SelectedIndex = 0;
        lblErrorMsg.Text = "";
       
        dgUserItemClassification.DataSource = null;
        dgUserItemClassification.DataBind();

        navigatorSetting(false);
    }

    /// <summary>
    /// Sends the last search result kept in view state as a spreadsheet attachment. The criteria
    /// line lists only the filters that are off their placeholder, e.g. " User =X Classification
    /// =Y".
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        string Filename = string.Empty;
        string ExportString = string.Empty;

        Session["ErrorLocation"] = "Error in UserItemClassificationMaster.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";

        try
        {
            Filename = Session["UserName"] + "_UserItemClassificationMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string AreaCriteria = string.Empty;
            if (ddlUsers.SelectedIndex > 0)
            {
                AreaCriteria += " User =" + ddlUsers.SelectedItem.Text;
            }
            if (ddlClassificationValue.SelectedIndex > 0)
            {
                AreaCriteria += " Classification =" + ddlClassificationValue.SelectedItem.Text;


            }

            // The buffered page output is cleared, and Response.End stops the request after the
            // write, so the browser receives only the spreadsheet.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + Filename);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";
            ExportString = exp.Export_Master_Excel((string)Session["CompName"], "User Item Classification Master", "", "", AreaCriteria, (DataSet)ViewState["UserItemClassification"], true, true);
            Response.Write(ExportString);

            Response.End();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassificationMaster.aspx.cs:In Export_Click ", ex.ToString());
        }
    }

    /// <summary>
    /// Loads the values of the chosen classification from the item table, whose columns are named
    /// after the group id. For group COLOR the query reads [COLORID] as Id and [COLOR] as Name, and
    /// drops empty or null ids. Choosing the placeholder empties the value list without adding a
    /// placeholder of its own.
    /// </summary>
    protected void ddlClassification_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (ddlClassification.SelectedIndex > 0)
            {
                string strGroupID = ddlClassification.SelectedValue;
                lblClassificationValue.Text = ddlClassification.SelectedItem.Text;

                string idColumn = QuoteIdentifier(strGroupID + "ID");
                string nameColumn = QuoteIdentifier(strGroupID);

                strQuery = @"select distinct " + idColumn + " as Id," + nameColumn + " as Name from PITEM where " + idColumn + " <> '' and " + idColumn + " is not null order by Name";

                DataSet DS = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlClassificationValue.DataSource = DS;
                ddlClassificationValue.DataTextField = "Name";
                ddlClassificationValue.DataValueField = "Id";
                ddlClassificationValue.DataBind();
                ddlClassificationValue.Items.Insert(0, "Select Classification");
            }
            else
            {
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

    #endregion

    /// <summary>
    /// Wraps a name in square brackets and doubles any closing bracket inside it, e.g. a]b becomes
    /// [a]]b].
    /// </summary>
    private static string QuoteIdentifier(string name)
    {
        return "[" + name.Replace("]", "]]") + "]";
    }

    #region "DataGrid Navigation"

    /// <summary>
    /// Shows or hides all three grid navigation controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// CommandArgument carries the target page index. The grid is rebound to the result stored by
    /// Search, so paging needs an earlier search in this page's view state; the other two
    /// navigation handlers repeat these steps.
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




    #endregion

 #region "Search"
    /// <summary>
    /// Joins each assignment to its user, user type, user area, classification name and value.
    /// Users are limited to the same type codes as the user list. Each filter is added only when
    /// its list is off the placeholder, and the selected ids have their quotes doubled.
    /// </summary>
    private DataSet Search()
    {
        DataSet dsSIM = new DataSet();
      
        try
        {
                        strQuery = "select UserItemClassification.ID,UserMaster.Name UserName,UserType.UserName as [User Type],EmailId,AreaSUB.Name As [User Area],ControlName as Classification,ClassificationSUB.Name as ClassificationValue  ";
                            
                        strQuery += " from UserItemClassification,SUBGROUPMASTER as ClassificationSUB,SUBGROUPMASTER as AreaSUB,REPORTCONTROLMASTER,";
            strQuery += "(select Id,Name,EmailId,AreaID from Usermaster where type in(1, 2, 6,0)) as UserMaster,UserType ";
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

            strQuery += " Order by UserMaster.Name,ClassificationSUB.Name";

            dsSIM = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);

            // Only a non-null result replaces the view state copy that paging and export use.
            if (dsSIM != null)
            {
                ViewState["UserItemClassification"] = dsSIM;
            }
            else
            {
                //show error message
                lblErrorMsg.Text = "Error While Fetching Query data.";
            }

            return dsSIM;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("UserItemClassification.aspx.cs:In Search Function", ex.ToString());
            lblErrorMsg.Text = "Error While Fetching data.";
        }
        // On an exception, the empty DataSet created at the start is returned rather than null.
        return dsSIM;
    }

    #endregion


    /// <summary>
    /// Changing either filter clears the grid so it never shows rows that do not match the current
    /// filters; the view state copy stays until the next search.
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
