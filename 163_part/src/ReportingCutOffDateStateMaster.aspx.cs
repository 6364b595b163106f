/*
 * Lets a user search distributors in the areas mapped to their login, see each one's reporting
 * cut-off date or "Date Not Set", and set a new cut-off date for the rows they check. Page_Load
 * reads the login from Session. On the first request it also fills the branch and group dropdowns
 * and stores the state-level area name and id in Session. On every request it reads a per-login
 * role XML file that enables the export buttons. fillDataGrid turns the filters into a SQL
 * fragment and stores it in Session["whereClause"], and it stores the result in Session["ds"];
 * paging, both exports and btnSelectedRecord_Click all reuse these. btnUpdate_Click walks the
 * checked grid rows and archives and replaces or inserts cut-off rows. It lists rejected rows in
 * an error grid and then calls fillDataGrid again.
 */
using System;
using System.Data;
using System.Web;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Xml;
using parmaster;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Data.OleDb;

public partial class ReportingCutOffDateStateMaster : System.Web.UI.Page
{
    /// <summary>
    /// Used to write error logs and to build the Excel and text exports from Session["ds"].
    /// </summary>
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// query is reused by both Page_Load lookups; strAreaLevelName and strAreaLevelId are filled
    /// only on the first request and copied into Session.
    /// </summary>
    string query = string.Empty; string strAreaLevelName = string.Empty; string strAreaLevelId = string.Empty;
    /// <summary>
    /// fillDataGrid rebuilds this as a readable filter list, each entry ending in a comma, e.g.
    /// "Group = X,Name Like ab,".
    /// </summary>
    string Criteria = "";
    AreaTree areaObj = new AreaTree();
    string valuesBeforeOperation = "";
    /// <summary>
    /// Set in btnUpdate_Click to the text written to the audit log after a delete.
    /// </summary>
    string valuesAfterOperation = "";

    /// <summary>
    /// ODBC connection string. Page_Load reads it again on every request because page fields do not
    /// survive between requests.
    /// </summary>
    private string strConn;
    /// <summary>
    /// PageCount and Oldds only hold Session values briefly in the navigation handlers while
    /// Session["Pages"] is worked out.
    /// </summary>
    private int PageCount;
    private int Oldds;
    private string strLoginId;
    private string strAreaId;
    /// <summary>
    /// Area id taken from txtAreaID in fillDataGrid and copied to Session["areaViewId"].
    /// </summary>
    private string areaViewId;

    private OdbcConnection conn;
    /// <summary>
    /// Created in Page_Load. btnUpdate_Click declares its own local conn1, which hides this field
    /// inside that method.
    /// </summary>
    private OdbcConnection conn1;

    /// <summary>
    /// Doubles every single quote so a value can sit inside a '...' SQL literal, e.g. O'Neil
    /// becomes O''Neil; null is returned as null, which string concatenation then treats as empty.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself in the browser and then posts back through
        // GetPostBackEventReference. A disabled button does not submit on its own, so the explicit
        // postback call is what still sends the click, while a second click is blocked.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        // The area name cannot be typed; the area id that fillDataGrid filters on comes from
        // txtAreaID.
        txtAreaName.Attributes.Add("readonly", "readonly");

        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        conn1 = new OdbcConnection(strConn);

        // Both values are null if the session has no entries; null login text becomes empty in the
        // later string concatenations.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        int k = Convert.ToInt32(Session["RowCount"]);

        // Filled only on the first request, so a postback does not rebind the lists and lose the
        // user's current selection.
        if (!IsPostBack)
        {
            fillCombo();

            using (SqlConnection objSqlConnection = new SqlConnection(ConfigurationSettings.AppSettings["SQLConnectionString"]))
            {
                objSqlConnection.Open();
                // The settings row with id 'pdistributorstate' supplies a sequence number, and the
                // matching levelname is read from arealevelsequence. If no row exists,
                // ExecuteScalar returns null and Convert.ToString turns it into "".
                query = "select levelname from arealevelsequence where SeqNo = (select name from settings where id ='pdistributorstate')";
                using (SqlCommand cmd = new SqlCommand(query, objSqlConnection))
                {
                    cmd.CommandType = CommandType.Text;
                    strAreaLevelName = Convert.ToString(cmd.ExecuteScalar());
                    Session["strAreaLevelName"] = strAreaLevelName;
                }

                // The level name becomes part of the column name. If it were State, this reads
                // StateID from the distributor row of this user; an empty name gives the column
                // "ID".
                query = "select " + strAreaLevelName + "ID from pdistributor where userid=@userid";

                using (SqlCommand cmd = new SqlCommand(query, objSqlConnection))
                {
                    cmd.CommandType = CommandType.Text;
                    // The ?? "" keeps a real value on the parameter when the session holds no
                    // login.
                    cmd.Parameters.AddWithValue("@userid", strLoginId ?? "");
                    strAreaLevelId = Convert.ToString(cmd.ExecuteScalar());
                    Session["strAreaLevelId"] = strAreaLevelId;
                }

                objSqlConnection.Close();
            }
        }

        // Show Hide the Navigation and Export To Excel button for particular id
        XmlTextReader xtr; xtr = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // Whitespace-only text nodes are skipped, so they never reach AddWithChildren as blank
        // list items.
        xtr.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();

        // The file treeimgs\<login>RoleAccess.XML must exist and be well-formed; otherwise Load
        // throws and the page does not finish loading. This runs on every request, postbacks
        // included.
        doc.Load(xtr);
        // The reader can be closed at once because the XmlDocument already holds the whole
        // content.
        xtr.Close();
        XmlNode root = doc.DocumentElement;

        // Walks the whole tree from the root and adds each node's text value to lbNodes.
        AddWithChildren(root,1);

        // A button is enabled only when some list item's text matches its string exactly, case
        // included; otherwise the button keeps whatever Enabled state it already has.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case ("Group Firm Master - ExportToExcel"):
                    Export.Enabled = true;
                    break;
                case ("Group Firm Master - ExportToText"):
                    Text.Enabled = true;
                    break;
                default: break;
            }
        }
    }

    #region FillCombo
    /// <summary>
    /// Both lists show distinct values from distributors whose area counts as lying under an area
    /// mapped to the login. An AreaParentList row qualifies when its AreaParentId contains the
    /// user's UserAreaId anywhere as a substring (LIKE '%id%').
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in DistributorMaster.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before delete FillDropDown";

        try
        {
            ddlBranch.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",
                 "select distinct branchid as id,branch as name from pdistributor where areaid in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by name");
            ddlBranch.DataTextField = "Name";
            ddlBranch.DataValueField = "id";
            ddlBranch.DataBind();
            // The placeholder goes in at index 0 after binding, and fillDataGrid treats index 0 as
            // "no branch filter". Its text is the label with its last two characters cut off, e.g.
            // "Branch :" gives "Select Branch".
            ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

            ddlDistributorGroup.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",
                 "select distinct DistributorGroupId as id,DistributorGroup as name from pdistributor where areaid in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') and DISTRIBUTORGROUP is not null order by name");
            ddlDistributorGroup.DataTextField = "Name";
            ddlDistributorGroup.DataValueField = "id";
            ddlDistributorGroup.DataBind();
            // Items.Insert with a string sets both text and value to "Select Group". fillDataGrid
            // compares SelectedValue with this exact string, so the two must stay identical.
            ddlDistributorGroup.Items.Insert(0, "Select Group");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistributorMaster.aspx.cs :fillCombo()", ex.ToString());
        }
    }

    #endregion

    // Add the node values to the list box

    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Elements have a null Value, so only text-bearing nodes such as text and CDATA add an
        // item. Attributes are never visited, because only child nodes are walked.
        if (xnod.Value != null)
        {
            String nodeValue = xnod.Value;
            lbNodes.Items.Add(nodeValue);
        }
        // Only element nodes are searched for children; the children are visited in document
        // order.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    #region Fill_Data

    /// <summary>
    /// Builds the search query from the filters, binds the result to the grid and stores it for
    /// paging and export. It is called both by btnSearch_Click and at the end of btnUpdate_Click.
    /// </summary>
    private void fillDataGrid()
    {
        // Removed first, so an earlier search's value does not remain if the query fails before
        // GetFilterString runs.
        Session.Remove("GroupFirmCriteria");
        // The select-all box is reset because the rebound rows start from their own checkbox
        // state.
        chkAll.Visible = true;
        chkAll.Checked = false;

        areaViewId = "";

        Criteria = "";

        areaViewId = txtAreaID.Text;
        Session["areaViewId"] = areaViewId;

        string strWhere = "";


        // Each active filter adds its own " and pdistributor.DistributorId in (...)" fragment, so
        // the filters combine with AND. For example, a branch plus the name "ab" yields a branch
        // subquery followed by " and pdistributor.Distributor Like '%ab%'".
        if (ddlBranch.SelectedIndex != 0)
        {
            strWhere = " and pdistributor.DistributorId in (select DistributorId from pdistributor where branchid ='" + EscapeSql(ddlBranch.SelectedValue) + "') ";
            Criteria = Criteria + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2) + " = " + ddlBranch.SelectedItem.Text + ",";
        }

        // "Select Group" is the placeholder value inserted by fillCombo.
        if (ddlDistributorGroup.SelectedValue != "Select Group")
        {
            strWhere = strWhere + " and pdistributor.DistributorId in (select DistributorId from pdistributor where distributorgroupid ='" + EscapeSql(ddlDistributorGroup.SelectedValue) + "') ";
            Criteria = Criteria + "Group = " + ddlDistributorGroup.SelectedItem.Text + ",";
        }
        Session["ErrorPosition"] = "Before Select Area";

        // Keeps distributors whose area's AreaParentId contains the chosen area id as a substring.
        if (areaViewId != "")
        {
            strWhere = strWhere + " and pdistributor.DistributorId in (select DistributorId from pdistributor where areaid in (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + EscapeSql(areaViewId) + "%'))) ";
            Criteria = Criteria + "Area = " + txtAreaName.Text + ",";
        }
        if (txtName.Text != "")
        {
            strWhere = strWhere + " and pdistributor.Distributor Like '%" + EscapeSql(txtName.Text) + "%'";
            Criteria = Criteria + "Name Like " + txtName.Text + ",";
        }

        if (txtAlias.Text != "")
        {
            strWhere = strWhere + " and pdistributor.DistributorAlias Like '%" + EscapeSql(txtAlias.Text) + "%'";
            Criteria = Criteria + "Alias Like " + txtAlias.Text + ",";
        }

        // Stored so that btnSelectedRecord_Click can rebuild the same filter on a later request.
        Session["whereClause"] = strWhere;
        string strQuery = "";
        // With a name given, the first SELECT adds the Distributor LIKE condition directly, as
        // well as through strWhere; the second part gets it through strWhere only. Either way,
        // both parts are filtered by name.
        if (txtName.Text == "")
        {
            // The first part lists distributors that have a ReportingCutOffDate row; the comma
            // join with its WHERE condition acts as an inner join. Style 106 gives "dd mon yyyy"
            // and the REPLACE turns the spaces into hyphens, giving dd-mon-yyyy. Selected is
            // 'true'.
            strQuery = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,'true' as Selected " +
                    " FROM ReportingCutOffDate, pdistributor " +
                    " where ReportingCutOffDate.DistributorId= pdistributor.DistributorId"
                    + " and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') " + strWhere;

            // The second part lists distributors with no ReportingCutOffDate row as 'Date Not
            // Set', with Selected 'false', under the same area and strWhere filters.
            // ORDER BY sorts the whole union. btnUpdate_Click looks for this same 'Date Not Set'
            // text.
            strQuery += " union " +
                    "select distributorid,distributor,'Date Not Set' as CutOffDate,'false' as Selected from pdistributor where distributorid not in (select distributorid from ReportingCutOffDate) and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') " + strWhere + " ORDER by Distributor";
        }
        else
        {
            strQuery = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,'true' as Selected" +
                    " FROM ReportingCutOffDate, pdistributor " +
                    " where ReportingCutOffDate.DistributorId= pdistributor.DistributorId"
                    + " and AreaId in (SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') and Distributor LIKE '%" + EscapeSql(txtName.Text) + "%' " + strWhere;
            strQuery += " union " +
"select distributorid,distributor,'Date Not Set' as CutOffDate,'false' as Selected from pdistributor where distributorid not in (select distributorid from ReportingCutOffDate) and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') " + strWhere + " ORDER by Distributor ";

        }
        // A fresh connection is used for each search and closed in the finally block.
        OdbcConnection dbConnection = new OdbcConnection(strConn);
        try
        {

            DataSet ds = new DataSet();
            OdbcDataAdapter adapter = new OdbcDataAdapter(strQuery, dbConnection);
            dbConnection.Open();
            // A CommandTimeout of 0 lets the query run without a time limit.
            adapter.SelectCommand.CommandTimeout = 0;
            adapter.Fill(ds);
            // Binding a DataSet shows its first table, which holds the union result.
            dgReportingCutOffDate.DataSource = ds; dgReportingCutOffDate.DataBind();

            objGen.GetFilterString(txtName.Text, "", "GroupFirmCriteria");

            // Session["ds"] is the source for BindGrid, Export_Click and Text_Click. If the query
            // throws, this line is skipped and the previous result stays in Session.
            Session["ds"] = ds;

        }
        catch (Exception ex)
        {

            // Every exception is logged and swallowed, so the grid keeps whatever it showed
            // before.
            exp.WriteToLog("ReportingCutOffDateMaster.aspx.cs:In btnSearch_Click Function", ex.ToString());
        }

        finally
        {
            if (dbConnection.State == ConnectionState.Open)
            {
                dbConnection.Close();
            }
        }

    }

    protected void btnSearch_Click(Object sender, EventArgs e)
    {
        // The error grid from an earlier update is cleared after the new search.
        fillDataGrid();
        dgReportingCutOffDateError.DataSource = null;
        dgReportingCutOffDateError.DataBind();
    }

    protected void btnReset_Click(Object sender, EventArgs e)
    {
        // Only the name box is cleared; the dropdowns, alias and area keep their values for the
        // next search.
        txtName.Text = "";

        dgReportingCutOffDate.DataSource = null; dgReportingCutOffDate.DataBind();
        dgReportingCutOffDateError.DataSource = null;
        dgReportingCutOffDateError.DataBind();
        // Hides the Excel and text export buttons until they are shown again.
        navigatorSetting(false);   // Navigator Related.
    }

    #endregion

    /// <summary>
    /// Re-runs the stored search with lastEditdate in place of Selected and replaces Session["ds"].
    /// It sets the grid's DataSource without calling DataBind, so the new rows appear only when
    /// something later binds the grid, such as BindGrid on a page change.
    /// </summary>
    protected void btnSelectedRecord_Click(Object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before binding of grdItemClass";

        string TempSQLWhereClause;
        // Null if no search has been run in this session; concatenation then treats it as empty,
        // leaving only the area restriction of the login.
        TempSQLWhereClause = ((string)Session["whereClause"]);

        string strQuery = "";
        if (txtName.Text == "")
        {
            strQuery = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,REPLACE(CONVERT(NVARCHAR,ReportingCutOffDate.lastEditdate, 106), ' ', '-') as lastEditdate " +
                    " FROM ReportingCutOffDate, pdistributor " +
                    " where ReportingCutOffDate.DistributorId= pdistributor.DistributorId"
                    + " and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')  " + TempSQLWhereClause;


            // Distributors without a cut-off row get an empty lastEditdate so that both parts of
            // the union have the same columns.
            strQuery += " union " +
"select distributorid,distributor,'Date Not Set' as CutOffDate,'' as lastEditdate from pdistributor where distributorid not in (select distributorid from ReportingCutOffDate) and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') " + TempSQLWhereClause + " ORDER by Distributor";

        }
        else
        {
            strQuery = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,REPLACE(CONVERT(NVARCHAR,ReportingCutOffDate.lastEditdate, 106), ' ', '-') as lastEditdate" +
                    " FROM ReportingCutOffDate, pdistributor " +
                    " where ReportingCutOffDate.DistributorId= pdistributor.DistributorId"
                    + " and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') and Distributor LIKE '%" + EscapeSql(txtName.Text) + "%' " + TempSQLWhereClause;
            strQuery += " union " +
"select distributorid,distributor,'Date Not Set' as CutOffDate,'' as lastEditdate from pdistributor  where distributorid not in (select distributorid from ReportingCutOffDate) and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strLoginId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') " + TempSQLWhereClause + " ORDER by Distributor ";

        }

        // This local GenClass hides the field of the same name within this method.
        GenClass objGen = new GenClass();
        try
        {
            DataSet ds = objGen.FillCombo(strConn, "", strQuery);

            dgReportingCutOffDate.DataSource = ds.Tables[0];
            Session["ds"] = ds;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ReportingCutOffDateMaster.aspx.cs:In btnSelectedRecord_Click Function", ex.ToString());
        }

    }

    #region Pagination
    // Navigator

    private void navigatorSetting(bool bVal)
    {
        // Shows or hides both export buttons together.
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    /// <summary>
    /// CommandArgument must hold a boxed int page index. The grid is rebound from Session["ds"]
    /// rather than re-queried, so the pages reflect the last search. Session["Pages"] is the page
    /// count times the rows on the current page, e.g. 4 pages and 10 rows give 40.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        dgReportingCutOffDate.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
        Session["FavReportPgCount"] = dgReportingCutOffDate.PageCount;

        Session["OldDataSet"] = dgReportingCutOffDate.Items.Count;
        PageCount = Convert.ToInt32(Session["FavReportMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Works the same way as the left navigator: it sets the page, rebinds from Session and stores
    /// the page index, the page count and Pages = count × rows shown.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        dgReportingCutOffDate.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
        Session["FavReportPgCount"] = dgReportingCutOffDate.PageCount;

        Session["OldDataSet"] = dgReportingCutOffDate.Items.Count;
        PageCount = Convert.ToInt32(Session["FavReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Works the same way as the centre navigator, with the page index coming from the clicked
    /// command.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        dgReportingCutOffDate.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
        Session["FavReportPgCount"] = dgReportingCutOffDate.PageCount;

        Session["OldDataSet"] = dgReportingCutOffDate.Items.Count;
        PageCount = Convert.ToInt32(Session["FavReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }

    /// <summary>
    /// If Session["ds"] is missing, the cast gives null and the grid binds to nothing.
    /// </summary>
    private void BindGrid()
    {
        dgReportingCutOffDate.DataSource = (DataSet)Session["ds"]; dgReportingCutOffDate.DataBind();
    }


    /// <summary>
    /// Writes the export of Session["ds"] to a fixed .xls file in the application folder and opens
    /// it in a new browser window through a startup script.
    /// </summary>
    protected void Export_Click(object sender, System.EventArgs e)
    {

        string strModuleName = "ReportingCutOffDateMaster";
        string strFilterCriteria = "";

        string attachment = string.Empty;
        string path = string.Empty;

        path = Server.MapPath("ReportingCutOffDateMaster.xls");
        // The old file is deleted first because AppendText would otherwise add to its existing
        // content.
        if (File.Exists(path))
            File.Delete(path);

        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // The filter text comes from Session["GroupFirmCriteria"], which fillDataGrid sets through
        // GetFilterString.
        strFilterCriteria = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strModuleName, (string)Session["GroupFirmCriteria"], "", "", (DataSet)Session["ds"], true, true);

        StreamWriter SW;
        SW = File.AppendText(path);

        SW.WriteLine(strFilterCriteria);
        SW.Close();

        // Session["IsExcel"] must be present and hold "True" or "False"; otherwise ToString or
        // ToBoolean throws.
        bool IsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());

        if (IsExcel)
            objGen.SaveAsExcel(path);

        string strScript = "<script language=JavaScript>window.open('ReportingCutOffDateMaster.xls','ReportingCutOffDateMaster','width=1010,height=710,top=0,left=0"
                    + ",toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script is registered only once per key, so one request cannot add a second copy of
        // the window.open call.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }
    }

    /// <summary>
    /// Streams the text export of Session["ds"] straight back as a .txt download instead of writing
    /// a file on the server.
    /// </summary>
    protected void Text_Click(object sender, EventArgs e)
    {

        string attachment = "ReportingCutOffDateMaster.txt";
        string strModuleName = "ReportingCutOffDateMaster";
        string strType = "text";
        Export export = new Export();

        // Clears the content of the response in the output 
        // stream excluding the headers. 
        Response.Clear();

        // adds the header to the response. 
        // Response.AddHeader(<header name>, <header value>) 
        Response.AddHeader("content-disposition", "attachment;filename=" + attachment);

        // Gets or sets the HTTP Character set of the output stream 
        Response.Charset = "";

        // Gets or sets the HTTP MIME type  
        // of the output stream. 
        Response.ContentType = "application/vnd." + strType;

        string final = "";

        // No filter criteria are passed here, unlike in Export_Click, so the text output carries
        // none.
        final = export.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strModuleName, "", "", "", (DataSet)Session["ds"], true, true);

        Response.Write(final);
        // Response.End stops the request here, so only the export text reaches the browser.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // Session["UserAreaID"] must be set, or ToString throws. Both values are URL-encoded
        // before they go into the query string.
        string strPath = "ViewAreaTreeImage.aspx?parentName=ReportingCutOffDateStateMaster&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
        // The whole URL is JavaScript-string-encoded because it is placed inside a quoted script
        // literal.
        string strScript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strPath) + "';mywin.focus();</script>";
        Response.Write(strScript);
    }

    #endregion

    /// <summary>
    /// Grid Items holds only the rows of the page currently shown, so select-all checks or clears
    /// just that page.
    /// </summary>
    protected void chkAll_CheckedChanged(object sender, EventArgs e)
    {
        if (chkAll.Checked)
        {
            foreach (DataGridItem di in dgReportingCutOffDate.Items)
            {
                CheckBox chkBox = (CheckBox)di.FindControl("chkbox");
                chkBox.Checked = true;
            }
        }
        if (!chkAll.Checked)
        {
            foreach (DataGridItem di in dgReportingCutOffDate.Items)
            {
                CheckBox chkBox = (CheckBox)di.FindControl("chkbox");
                chkBox.Checked = false;
            }
        }
    }

    /// <summary>
    /// For each checked row, a row with a stored date gets a new date only if it falls strictly
    /// between the stored date and today. The old row is then copied to the history table, deleted
    /// and inserted again with the new date. A row showing "Date Not Set" simply gets an insert.
    /// Rejected rows go to the error grid, and the main grid is refreshed.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        OdbcConnection Dbconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        try
        {
            string strAuditLogText;

            string updateStat;

            OdbcConnection conn1 = new OdbcConnection();
            // The new local connection is immediately replaced by Dbconn, so every command runs on
            // Dbconn, which the finally block closes.
            conn1 = Dbconn;
            OdbcCommand myCommand;
            DataTable dt = new DataTable();
            dt.Columns.Add("Distributor");
            dt.Columns.Add("Cut Off Date Not Set");
            lblErrorMsg.Text = "";
            // One connection stays open for the whole loop over the rows.
            conn1.Open();
            foreach (DataGridItem di in dgReportingCutOffDate.Items)
            {
                CheckBox chkBox = (CheckBox)di.FindControl("chkbox");
                Label lblCutOffDate = (Label)di.FindControl("lblCutOffDate");
                Label lblDistributorID = (Label)di.FindControl("lblDistributorID");

                if (chkBox.Checked)
                {
                    // "Date Not Set" is the text that fillDataGrid's union places in CutOffDate
                    // for distributors that have no row.
                    if (lblCutOffDate.Text != "Date Not Set")
                    {
                        DateTime COD = new DateTime();
                        // The stored date is read fresh from the database instead of being taken
                        // from the label. If ReturnScaler yields "", the row is skipped without
                        // any message.
                        updateStat = "select CutOffDate from  ReportingCutOffDate where distributorid ='" + EscapeSql(lblDistributorID.Text) + "'";
                        string COD1 = objGen.ReturnScaler(strConn, updateStat);

                        if (COD1 != "")
                        {
                            // DateTime.Parse follows the current culture; a FormatException here
                            // or from txtRCOD is not caught by the OdbcException handler.
                            COD = DateTime.Parse(COD1);

                            DateTime COD2 = new DateTime();
                            COD2 = DateTime.Parse(txtRCOD.Text);
                            // Both bounds are strict. If the stored date is 5 days ago, a new date
                            // 2 days ago passes, while today's date, 5 days ago or 6 days ago
                            // fails.
                            if (COD2 < DateTime.Today.Date && COD2 > COD)
                            {
                                // Copies the current row with getdate() appended, so the history
                                // table's columns must match ReportingCutOffDate's columns
                                // followed by one date column.
                                strAuditLogText = "Insert into ReportingCutOffDateHistory select *,getdate() from ReportingCutOffDate where distributorid=?";

                                valuesAfterOperation = "Insert into ReportingCutOffDateHistory after delete With DistributorId" + lblDistributorID.Text;

                                myCommand = new OdbcCommand(strAuditLogText, conn1);
                                // ODBC binds ? markers by position, so only the order of
                                // AddWithValue calls matters; the parameter names are ignored.
                                myCommand.Parameters.AddWithValue("@distributorid", lblDistributorID.Text);

                                myCommand.ExecuteNonQuery();
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                                // Each statement runs on its own. If a later one throws, the
                                // earlier ones stay applied, and the handler logs the error and
                                // ends the loop.
                                strAuditLogText = "DELETE ReportingCutOffDate WHERE distributorid = ?";
                                valuesAfterOperation = "After Deleted Record From ReportingCutOffDate With DistributorId" + lblDistributorID.Text;

                                myCommand = new OdbcCommand(strAuditLogText, conn1);
                                myCommand.Parameters.AddWithValue("@distributorid", lblDistributorID.Text);
                                myCommand.ExecuteNonQuery();
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                                // Values are taken in table column order: distributor id, cut-off
                                // date, user id, then getdate().
                                strAuditLogText = "INSERT INTO ReportingCutOffDate values(?,?,?,getdate())";
                                myCommand = new OdbcCommand(strAuditLogText, conn1);
                                myCommand.Parameters.AddWithValue("@distributorid", lblDistributorID.Text);
                                // The date goes in as text, so the database converts txtRCOD.Text
                                // itself.
                                myCommand.Parameters.AddWithValue("@cutoffdate", txtRCOD.Text);
                                myCommand.Parameters.AddWithValue("@userid", (string)Session["UserId"] ?? "");
                                myCommand.ExecuteNonQuery();
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                                lblSuccessMsg.Text = "Insert Succesfull";
                                lblSuccessMsg.ForeColor = System.Drawing.Color.Green;
                            }
                            else
                            {
                                // Uses the checkbox's text as the distributor name and the stored
                                // date in the current culture's format.
                                dt.Rows.Add(chkBox.Text, COD.ToString());
                                // Each failing row overwrites this message, so only the last
                                // rejected row's stored date is shown.
                                lblErrorMsg.Text = "Cut Off Date must be less than today and greater than previous CutOffDate " + COD.ToString("dd/MMM/yyyy");
                                lblErrorMsg.ForeColor = System.Drawing.Color.Red;
                            }


                        }
                    }
                    else
                    {
                        // No date check applies to rows without a stored date; any text in txtRCOD
                        // is inserted as given.
                        strAuditLogText = "INSERT INTO ReportingCutOffDate values(?,?,?,getdate())";
                        myCommand = new OdbcCommand(strAuditLogText, conn1);
                        myCommand.Parameters.AddWithValue("@distributorid", lblDistributorID.Text);
                        myCommand.Parameters.AddWithValue("@cutoffdate", txtRCOD.Text);
                        myCommand.Parameters.AddWithValue("@userid", (string)Session["UserId"] ?? "");
                        myCommand.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into ReportingCutOffDate ", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                        lblSuccessMsg.Text = "Insert Succesfull";
                        lblSuccessMsg.ForeColor = System.Drawing.Color.Green;
                    }
                }
            }
            // The error grid is bound even when dt is empty, which clears any earlier errors.
            dgReportingCutOffDateError.DataSource = dt;
            dgReportingCutOffDateError.DataBind();
            // Re-running the search shows the new dates and resets every checkbox.
            fillDataGrid();
        }

        catch (OdbcException ex)
        {
            // The error is logged and swallowed, which also skips the error grid binding and the
            // refresh.
            exp.WriteToLog("ReportingCutOffDate ASPX.CS, IterateGrid Function", ex.ToString());
        }
        finally
        {
            if (Dbconn.State == ConnectionState.Open)
            {
                Dbconn.Close();
            }
        }
    }
}
