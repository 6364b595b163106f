/*
 * Builds a target-versus-achievement report page. On the first request it fills the filter
 * dropdowns and the state checklist from the database. On every request it reads the user's
 * role-access XML to enable the export buttons. The user loads targets into a checklist through
 * GetTarget, picks some, and then either the generate or the direct-export handler calls
 * GenerateReportData. That method runs a stored procedure, cleans the column names and cell
 * values, and the result is rendered as an HTML table by Export_Master_Excel_TargetVsAchievement.
 * Session and ViewState keys carry state between postbacks: "data" holds the report DataSet,
 * "rowCol" the layout, and "TargetName" and "strStateNameList" the header texts.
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
using System.IO;
using System.Collections;
using System.Data.Odbc;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Excel = Microsoft.Office.Interop.Excel;

public partial class TargetVsAchievementReport : System.Web.UI.Page
{
    /// <summary>
    /// Session identity is read on every request. One-time setup (labels, settings, combos) runs
    /// only on the first GET. The role-access XML is re-read on every postback, so the export
    /// buttons are enabled again each time the page is processed.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strLoginId = (string)Session["LoginId"];
            strLoginAreaId = (string)Session["UserAreaID"];
            lblMsg.Text = "";
            if (!Page.IsPostBack)
            {
                string strLabelNameDistributor = cmGen.getLabelName("DISTRIBUTOR");
                // Drops the last two characters of the configured label and appends " Status:".
                // For example, "Dealer :" becomes "Dealer" and then "Dealer Status:". The label
                // needs at least two characters, because Substring throws on a shorter string.
                strLabelNameDistributor = (strLabelNameDistributor.Substring(0, strLabelNameDistributor.Length - 2)) + " Status:";
                lblDistributorStatus.Text = strLabelNameDistributor;

                // This setting must be read before fillCombo runs, because fillCombo pastes its
                // value into a NOT IN clause when it is non-empty.
                strQuery = "Select name from settings where Id='GroupApplicabilityNotIn'";
                strGrpAppNotIn = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                strQuery = "Select name from settings where Id='TargetVisibilityHierachyWise'";
                strTargetVisibilityHierachyWise = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

                // A missing setting (empty string) and "1" both turn the cumulative-target box on;
                // any other stored value turns it off.
                if (strTargetVisibilityHierachyWise == "" || strTargetVisibilityHierachyWise == "1")
                {
                    chkCummulativeTarget.Checked = true;
                }
                else
                {
                    chkCummulativeTarget.Checked = false;
                }
                // fillCombo depends on strGrpAppNotIn having been loaded above and on
                // Session["LoginId"] for the executive list.
                fillCombo();
                // The grid navigation and the export buttons stay hidden until a report has been
                // generated.
                navigatorSetting(false);
                // The page-level connection opened here is closed in the finally block below, so
                // it never outlives this request.
                con.Open();
            }
            // The file is resolved under the site's treeimgs folder as "<LoginId>RoleAccess.XML".
            // Only OdbcException is caught below, so a missing file or malformed XML propagates
            // out of Page_Load.
            System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + (string)Session["LoginId"] + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external DTDs and entities referenced by the XML are not fetched
            // while the document loads.
            reader.XmlResolver = null;
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(reader);
            reader.Close();

            XmlNode xNode;
            xNode = doc.DocumentElement;

            // Flattens every node value in the role tree into lbNodes. The loop below then matches
            // the exact item text against the two export permissions.
            AddWithChildren(xNode, 1);
            foreach (ListItem li in lbNodes.Items)
            {
                switch (li.ToString())
                {
                    case "Target - ExportToExcel":
                        Export.Enabled = true;
                        break;
                    case "Target - ExportToText":
                        this.Text.Enabled = true;
                        break;
                    default:
                        break;
                }
            }
            // Together these headers make the browser treat the page as already expired and
            // uncacheable, so going back shows freshly rendered filters instead of a cached copy.
            Response.Buffer = true;
            Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("TargetMaster.aspx.cs :Page_Load()", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    #region TreeView Settings

    /// <summary>
    /// Depth-first, document-order walk. Each child node whose Value is non-null (text, CDATA,
    /// comments; elements themselves have a null Value) is appended to lbNodes. Recursion descends
    /// only into element nodes, with intLevel growing by one per depth. Attributes are not child
    /// nodes, so their values are never added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {

        string Str;
        Str = new string(' ', intLevel * 2);
        if (xnod.Value != null)
        {

            Str = xnod.Value;
            lbNodes.Items.Add(Str);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode cNode = xnod.FirstChild; cNode != null; cNode = cNode.NextSibling)
                {
                    AddWithChildren(cNode, intLevel + 1);
                }
            }
        }
    }
    #endregion

    GenClass cmGen = new GenClass();
    /// <summary>
    /// Page-level connection used only by Page_Load. The other methods open their own connections
    /// from the same configuration key.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
    CustomerClass cmCust = new CustomerClass();
    Report rpt = new Report();
    string Criteria = "";
    Export exp = new Export();

    /// <summary>
    /// Shared scratch buffer for SQL text. fillCombo overwrites it repeatedly, so its value is
    /// meaningful only immediately after each assignment.
    /// </summary>
    private String strQuery = "";
    string strConn;

    /// <summary>
    /// Raw comma-separated list read from settings and inserted as-is into a NOT IN clause. It must
    /// already be valid SQL list syntax, such as quoted group IDs.
    /// </summary>
    string strGrpAppNotIn = "";
    /// <summary>
    /// Overwritten once per selected target, so after a selection loop it holds the UOM of the last
    /// checked target. That value is what the "Output In:" header shows.
    /// </summary>
    string strUOM = "";
    /// <summary>
    /// USERMASTER type of the logged-in user, assigned in fillCombo. A value of "2" selects the
    /// executive-hierarchy branches here and in btnGenerate_Click.
    /// </summary>
    string userType = string.Empty;
    string strTargetVisibilityHierachyWise = string.Empty;

    /// <summary>
    /// Each combo is data-bound first and then given a placeholder at index 0. This is why the rest
    /// of the page treats SelectedIndex 0 as "no filter chosen" and sends "0" or an empty string
    /// instead of a value.
    /// </summary>
    private void fillCombo()
    {
        // The union tags the three target kinds with the fixed ids 1, 2 and 3. Id 2 (salesman)
        // later selects a separate stored procedure. Items are sorted by display name, so list
        // position does not follow the id.
        ddlTargetOf.DataSource = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' union select 2 as id,controlname as name from REPORTCONTROLMASTER where controlid='SALESMAN' union select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name");
        ddlTargetOf.DataTextField = "Name";
        ddlTargetOf.DataValueField = "id";
        ddlTargetOf.DataBind();
        ddlTargetOf.Items.Insert(0, "Select TargetOf");

        strQuery = "SELECT distinct SUBGROUPMASTER.GroupId as Id, SUBGROUPMASTER.GroupId as Name FROM SUBGROUPMASTER, GROUPAPPLICABILITY where Applicable = 'item' and  SUBGROUPMASTER.GroupId= GROUPAPPLICABILITY.GroupId";

        // The exclusion clause is added only when the setting is non-empty; otherwise every
        // item-applicable group is listed.
        if (strGrpAppNotIn != "")
        {
            strQuery += " and GROUPAPPLICABILITY.GroupId not in (" + strGrpAppNotIn + ")";
        }
        strQuery += " order by name";

        ddlClassification.DataSource = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
        ddlClassification.DataTextField = "Name";
        ddlClassification.DataValueField = "id";
        ddlClassification.DataBind();
        // "Total" sits at index 0, so choosing it makes GetTarget send classification "0".
        ddlClassification.Items.Insert(0, "Total");

        ddlUOM.DataSource = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "SELECT Id as Id, UOMDescription as Name FROM UOMMASTER order by name");
        ddlUOM.DataTextField = "Name";
        ddlUOM.DataValueField = "id";
        ddlUOM.DataBind();
        ddlUOM.Items.Insert(0, "Select UOM");

        ddlTargetType.DataSource = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "SELECT Id as Id, Name as Name FROM SUBGROUPMASTER WHERE GROUPID='TARGETTYPE' order by name");
        ddlTargetType.DataTextField = "Name";
        ddlTargetType.DataValueField = "id";
        ddlTargetType.DataBind();
        ddlTargetType.Items.Insert(0, "Select TargetType");


        strQuery = " select type from USERMASTER where id='" + (string)Session["LoginId"] + "'";
        userType = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

        // A type "2" user sees only type-2 users returned by fnGetUserChildren for their own
        // login. Any other user sees puser entries whose area's parent list contains their area
        // id.
        if (userType == "2")
        {

            lblUsers.Visible = true;
            ddlExecutive.Visible = true;

            strQuery = "select Id as Id,Name from UserMaster where Type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "')) ORDER BY NAME";

            ddlExecutive.DataSource = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
            ddlExecutive.DataTextField = "Name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select Executive");
        }

        else
        {

            lblUsers.Visible = true;
            ddlExecutive.Visible = true;

            // The LIKE uses '%id%', so this is a substring match on AreaParentId. It matches any
            // parent list that contains the session area id anywhere in its text.
            strQuery = "select UserId as Id,Name from puser where AREAID IN(SELECT AreaId FROM AreaParentList where AreaParentId like('%" + (string)Session["UserAreaID"] + "%')) order by name";

            ddlExecutive.DataSource = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", strQuery);
            ddlExecutive.DataTextField = "Name";
            ddlExecutive.DataValueField = "id";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select Executive");
        }



        // The state level's display name is read indirectly: settings gives a sequence number, and
        // AreaLevelSequence gives the level name for it.
        strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
        string stateName = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
        lblState.Text = stateName + " : ";


        // The level name doubles as a column prefix. If the name were "Zone", the query would
        // select ZoneID as ID and Zone as NAME from AreaLevelMaster, skipping rows with a null
        // ZoneID.
        strQuery = "select distinct " + stateName + "ID as ID," + stateName + " as NAME from AreaLevelMaster where " + stateName + "ID is not null order by " + stateName;

        DataSet dsState = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "State", strQuery);


        chkState.DataSource = dsState;
        chkState.DataTextField = "NAME";
        chkState.DataValueField = "ID";
        chkState.DataBind();
        // The state DataSet is kept in ViewState so btnReset_Click can rebind the checklist, which
        // clears all checks, without another database call.
        ViewState["dsState"] = dsState;
    }

    /// <summary>
    /// Collects the filter controls, substitutes "0" (or an empty string for dates and executive)
    /// for anything left at its placeholder, and runs prTargetVsAchievementTargetLoad. The returned
    /// targets are bound into chkTargetName for the user to tick.
    /// </summary>
    private void GetTarget()
    {
        string fromDate = string.Empty;
        string toDate = string.Empty;
        string distributionLevel = "0";
        string targetOf = "0";
        string uom = "0";
        string classification = "0";
        string targetType = "0";
        string strQry = string.Empty;
        strConn = ConfigurationManager.AppSettings["ConnectionString"];
        OdbcConnection cnn = new OdbcConnection(strConn);
        // The connection is opened before the try block, so a failure to connect is not caught or
        // logged by this method.
        cnn.Open();
        OdbcCommand cmd = new OdbcCommand();
        DataSet ds = new DataSet();
        lblMsg.Text = "";
        string targetNames = string.Empty;

        // Empty date boxes are sent as empty strings, not as "0" like the dropdown filters.
        if (txtFromDt.Text != "")
        {
            fromDate = txtFromDt.Text;
        }
        if (txtToDt.Text != "")
        {
            toDate = txtToDt.Text;
        }

        if (ddlDistributionLevel.SelectedIndex != 0)
        {
            distributionLevel = ddlDistributionLevel.SelectedValue;
        }
        if (ddlTargetOf.SelectedIndex != 0)
        {
            targetOf = ddlTargetOf.SelectedValue;
        }

        if (ddlUOM.SelectedIndex != 0)
        {
            uom = ddlUOM.SelectedValue;
        }

        if (ddlClassification.SelectedIndex != 0)
        {
            classification = ddlClassification.SelectedValue;
        }

        if (ddlTargetType.SelectedIndex != 0)
        {
            targetType = ddlTargetType.SelectedValue;
        }
        
        try
        {
            if (ddlExecutive.SelectedIndex == 0)
            {
                targetNames = "";
            }
            else
            {
                targetNames = ddlExecutive.SelectedValue;
            }
            
            // ODBC binds parameters by position to the ? markers. The names passed to AddWithValue
            // are ignored, so the ten calls below must stay in the procedure's parameter order.
            strQry = " exec prTargetVsAchievementTargetLoad ?,?,?,?,?,?,?,?,?,?";
            exp.WriteToLog("Procedure Exec ", strQry);
            cmd.Connection = cnn;
            cmd.CommandText = strQry;
            cmd.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            cmd.Parameters.AddWithValue("@FromDate", fromDate);
            cmd.Parameters.AddWithValue("@ToDate", toDate);
            cmd.Parameters.AddWithValue("@DistributionLevel", distributionLevel);
            cmd.Parameters.AddWithValue("@TargetOf", targetOf);
            cmd.Parameters.AddWithValue("@UOM", uom);
            cmd.Parameters.AddWithValue("@Classification", classification);
            cmd.Parameters.AddWithValue("@TargetType", targetType);
            cmd.Parameters.AddWithValue("@TargetNames", targetNames);
            // Unlike the dropdowns above, the executive filter is sent as its raw selected value
            // even when its first item is selected.
            cmd.Parameters.AddWithValue("@ExecutiveFilter", ddlExecutiveFilter.SelectedValue);
            // A timeout of zero makes the command wait without limit for the procedure to finish.
            cmd.CommandTimeout = 0;
            OdbcDataAdapter adapter = new OdbcDataAdapter();
            adapter.SelectCommand = cmd;

            DateTime timeBeforExec = System.DateTime.Now;
            string timeBeforExec1 = System.DateTime.Now.ToString("T");
            // Stored in the form dd-MMM-yyyy HH:mm:ss (24-hour clock) for use elsewhere as the
            // report's generation time.
            Session["GeneratedOnDateTime"] = System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

            adapter.Fill(ds);

            DateTime timeAfterExec = System.DateTime.Now;
            TimeSpan timeDiff = System.DateTime.Now.TimeOfDay - timeBeforExec.TimeOfDay;

            // Targets are bound only when the first table has rows. Otherwise a message is shown
            // and chkTargetName keeps whatever items it already had.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                chkTargetName.DataSource = ds;
                chkTargetName.DataTextField = "Name";
                chkTargetName.DataValueField = "id";
                chkTargetName.DataBind();
            }
            else
            {
                lblMsg.Text = "Traget data not found.";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("TargetMaster.aspx.cs :GetTarget()", ex.ToString());
        }
        finally
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
        }
    }

    /// <summary>
    /// DataGrid paging needs the data source to be supplied again on every page change, so the grid
    /// is rebound from the DataSet cached in Session["data"]. It is null if no report has been
    /// generated in this session.
    /// </summary>
    private void BindGrid()
    {
        DataSet ds = (DataSet)Session["data"];
      
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
    }

    /// <summary>
    /// One switch for all three navigators and both export buttons, so they always appear or
    /// disappear together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;


    }

    /*Export To Text*/
    protected void Text_Click(object sender, System.EventArgs e)
    {
        string Header = "Target Vs Achievement";
        string FileName = "TargetVsAchievement.txt";
        string ContentType = "text";
        Export oExport = new Export();
        Response.Clear();
        // The attachment disposition makes the browser download the response as
        // TargetVsAchievement.txt instead of rendering it. The content type becomes
        // "application/vnd.text".
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName + "");
        Response.Charset = "";
        Response.ContentType = "application/vnd." + ContentType + "";
        string strContents = "";

        // Uses the DataSet cached by the last successful generate, so it exports whatever report
        // was produced most recently in this session.
        strContents = oExport.Export_To_Text(ConfigurationManager.AppSettings["CompName"], Header, "", "", "", (DataSet)Session["data"], true, true);
        Response.Write(strContents);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /*Export To Excel*/
    protected void Export_Click(object sender, System.EventArgs e)
    {
        string excelFileName = string.Empty;
        string filePath = string.Empty;

        Session["ErrorLocation"] = "Error in TargetVsAchievementReport.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        string strDateFormatType = string.Empty;
        string targetNames = string.Empty;
        string stateList = string.Empty;
        string download = string.Empty;

        try
        {
            strDateFormatType = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
            DataSet ds = (DataSet)Session["data"];
            string strContents = "";

            targetNames = (string)ViewState["TargetName"];
            stateList = (string)ViewState["strStateNameList"];

            // The name is the session UserName, the word TargetVsAchievement, and a timestamp in
            // yyyyMMMddhhmmss form, with ".xls" appended. The hour uses the 12-hour "hh" pattern.
            excelFileName = (string)Session["UserName"] + "_" + "TargetVsAchievement" + "_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string parentFolder = Server.MapPath("~/ManualExcelsheet");

            filePath = Path.Combine(parentFolder, excelFileName);
            download = "ManualExcelsheet/" + excelFileName;

            // Removing any same-named file first means AppendText below starts from an empty file
            // instead of adding to an older export.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            StringWriter objStringWriter = new System.IO.StringWriter();
            HtmlTextWriter objHtmlTextWriter = new HtmlTextWriter(objStringWriter);

            // The title rows rendered are, in order: the page heading, the session criteria,
            // "Target : " plus the names saved in ViewState, and the state line. CName is blanked
            // inside the renderer.
            strContents = Export_Master_Excel_TargetVsAchievement(ConfigurationManager.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0),
                   (string)Session["TargetMasterCriteria"], "Target : " + targetNames, lblState.Text + " " + stateList, lblDistributorStatus.Text + " " + ddlDistributorStatus.SelectedItem.Text, "", ds, true, true);

            StreamWriter objStreamWriter = System.IO.File.AppendText(filePath);
            objStreamWriter.WriteLine(strContents);
            objStreamWriter.Close();

            string strWinOpen = @"<script language=JavaScript>window.open('" + download + @"','TargetVsAchievement','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered under the key "clientScript" and only if not already
            // registered, so at most one popup is emitted per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strWinOpen);
            }

            Export.Visible = true;
            Text.Visible = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TargetVsAchievementReport.aspx.cs :Export_Click()", ex.ToString());
        }
    }

    /*Right Nevigation*/
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        this.dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["SchMasterPgIndex"] = this.dgReportGrid.CurrentPageIndex;
        Session["SchMasterPgCount"] = this.dgReportGrid.PageCount;
        Session["OldDataSet"] = this.dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }

    /*Center Nevigation*/
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        this.dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SchMasterPgIndex"] = this.dgReportGrid.CurrentPageIndex;
        Session["SchMasterPgCount"] = this.dgReportGrid.PageCount;
        Session["OldDataSet"] = this.dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /*Left Nevigation*/
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        this.dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SchMasterPgIndex"] = this.dgReportGrid.CurrentPageIndex;
        Session["SchMasterPgCount"] = this.dgReportGrid.PageCount;
        Session["OldDataSet"] = this.dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Scratch values for the navigator handlers. They are copied from session only so their
    /// product can be written back as Session["Pages"].
    /// </summary>
    int PageCount = 0;
    int Oldds = 0;

    /// <summary>
    /// Set from session at the start of every Page_Load. The stored-procedure calls pass an empty
    /// string when the session value is null.
    /// </summary>
    private string strLoginId = "";
    private string strLoginAreaId = "";

    /*Reset*/
    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        //If Reset button pressed
        txtAreaID.Text = "";
        txtFromDt.Text = "";
        txtToDt.Text = "";
        ddlDistributionLevel.SelectedIndex = 0;
        ddlTargetOf.SelectedIndex = 0;
        ddlClassification.SelectedIndex = 0;
        ddlUOM.SelectedIndex = 0;
        ddlTargetType.SelectedIndex = 0;       

        //Data grid initialize
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        //Printing Nevigation
        navigatorSetting(false);
        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;

        lblError.Text = "";
        // Rebinding from the cached DataSet recreates the checklist items, which drops all checked
        // states without querying the database.
        DataSet dsState = (DataSet)ViewState["dsState"];
        chkState.DataSource = dsState;
        chkState.DataTextField = "NAME";
        chkState.DataValueField = "ID";
        chkState.DataBind();

        ddlExecutive.SelectedIndex=0;
        ddlExecutiveFilter.SelectedIndex = 0;

        chkCummulativeTarget.Checked = false;
        Label4.Text = string.Empty;
        chkTargetName.Items.Clear();
    }

    /*Generate Report*/
    protected void btnGenerate_Click(object sender, System.EventArgs e)
    {
        string strSelectedTargets = string.Empty;
        string targetIds = string.Empty;
        string state = string.Empty;
        string targetNames = string.Empty;
        string targetNamesWithUOM = string.Empty;
        string stateList = string.Empty;
        string excelFileName = string.Empty;
        string filePath = string.Empty;

        OdbcConnection cnn;
        OdbcCommand cmd = new OdbcCommand();
        string strConnection = ConfigurationManager.AppSettings["ConnectionString"];
        cnn = new OdbcConnection(strConnection);
        DataSet ds = new DataSet();   
        
        lblError.Text = "";

        try
        {
            // Each checked target costs one database round trip for its UOM. For targets A in kg
            // and B in box, the names become "A(kg),B(box)" and strUOM ends as "box".
            foreach (ListItem li in chkTargetName.Items)
            {
                if (li.Selected)
                {
                    strSelectedTargets = strSelectedTargets + li.Value + ",";
                    strUOM = GetTargetUOM(li.Value);

                    targetNamesWithUOM = targetNamesWithUOM + li.Text + "(" + strUOM + "),";

                }
            }

            // The trailing comma is trimmed only when something was selected; with no selection
            // both strings stay empty.
            if (strSelectedTargets.Trim().Length > 0)
            {
                strSelectedTargets = strSelectedTargets.TrimEnd(',');
                targetNamesWithUOM = targetNamesWithUOM.TrimEnd(',');
            }
                           

            if (ddlTargetOf.SelectedIndex > 0)
            {
                if (strSelectedTargets.Trim().Length > 0)
                {
                    // If the selected targets have differing OutputColumns, GenerateReportData
                    // returns a DataSet with no tables. The renderer then fails on Tables[0], and
                    // the catch below logs the failure while the mismatch message already set in
                    // lblError stays visible.
                    ds = GenerateReportData();


                    // Both branches end with Label4 visible and lvOffices hidden. They differ only
                    // in whether Session["data"] is stored before or after rendering.
                    if(userType=="2") // for salesman case
                    {

                        Label4.Text = String.Empty;
                        Label4.Visible = false;
                        lvOffices.Visible = true;                                             
                        Session["data"] = ds;
                        Label4.Text = String.Empty;
                        Label4.Visible = true;
                        lvOffices.Visible = false;
                        // The UOM line goes into the renderer's ActiveDistributor argument. The
                        // state and distributor-status texts go into its Criteria and StateList
                        // arguments, in that positional order.
                        Label4.Text = Export_Master_Excel_TargetVsAchievement(ConfigurationManager.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0),
                                (string)Session["TargetMasterCriteria"], "Target : " + targetNamesWithUOM, lblState.Text + " " + stateList, lblDistributorStatus.Text + " " + ddlDistributorStatus.SelectedItem.Text, "Output In: " + strUOM, ds, true, true);
                    }
                    else
                    {
                        Label4.Text = String.Empty;
                        Label4.Visible = true;
                        lvOffices.Visible = false;
                        Label4.Text = Export_Master_Excel_TargetVsAchievement(ConfigurationManager.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0),
                                (string)Session["TargetMasterCriteria"], "Target : " + targetNamesWithUOM, lblState.Text + " " + stateList, lblDistributorStatus.Text + " " + ddlDistributorStatus.SelectedItem.Text, "Output In: " + strUOM, ds, true, true);
                        Session["data"] = ds;
                    }
                    
                    // Saved so a later Export_Click can rebuild the "Target :" header line without
                    // recomputing UOMs.
                    ViewState["TargetName"] = targetNamesWithUOM;

                    Export.Visible = true;
                    Text.Visible = true;
                }
                else
                {
                    // A target-of choice exists but no target is ticked, so any earlier output and
                    // both navigation and export are cleared.
                    lblError.Text = "Please select Target.";
                    dgReportGrid.DataSource = null;
                    dgReportGrid.DataBind();
                    //Printing Nevigation
                    navigatorSetting(false);
                    Export.Visible = false;
                    Label4.Text = "";

                }
            }
            else
            {
                lblError.Text = "Please select Target Of.";
                dgReportGrid.DataSource = null;
                dgReportGrid.DataBind();
                //Printing Nevigation
                navigatorSetting(false);
                Export.Visible = false;
                Label4.Text = "";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TargetVsAchievementReport.aspx.cs :btnGenerate_Click()", ex.ToString());
        }
    }


    /// <summary>
    /// Gathers the executive, target and state selections, checks that all chosen targets share one
    /// OutputColumns layout, and runs the matching stored procedure. It then rewrites brace-coded
    /// column names and cell values in the first table and logs timing to the report log. On
    /// validation failure or exception it returns a DataSet that may have no tables.
    /// </summary>
    public DataSet GenerateReportData()
    {
        DataSet ds = new DataSet();

        string strConnection;
        strConnection = ConfigurationManager.AppSettings["ConnectionString"];
        OdbcConnection cnn = new OdbcConnection(strConnection);
        cnn.Open();
        OdbcCommand cmd = new OdbcCommand();


        String strQry = "";
        String emp = "";
        string targetIds = string.Empty;
        string state = string.Empty;
        string targetNamesWithUOM = string.Empty;
        string stateList =string.Empty;
        lblError.Text = "";
        string mainFilter = string.Empty;

        try
        {
            // An empty executive value means no executive restriction is passed to the procedure.
            if (ddlExecutive.SelectedIndex == 0)
            {
                emp = "";
            }
            else
            {
                emp = ddlExecutive.SelectedValue;
            }

            foreach (ListItem li in chkTargetName.Items)
            {
                if (li.Selected)
                {
                    targetIds = targetIds + li.Value + ",";
                    strUOM = GetTargetUOM(li.Value);
                    targetNamesWithUOM = targetNamesWithUOM + li.Text + "(" + strUOM + "),";
                }

            }
            // State ids are quoted and joined into one string parameter. Ticking ids 10 and 12
            // gives "'10','12'" with display names "A,B". With nothing ticked, state stays empty
            // and the display text becomes "All".
            foreach (ListItem li in chkState.Items)
            {
                if (li.Selected)
                {
                    state = state + "'" + li.Value + "',";
                    stateList = stateList + li.Text + ",";
                }

            }
            if (state.Trim().Length > 0)
            {
                state = state.TrimEnd(',');
                stateList = stateList.TrimEnd(',');
            }
            else
            {
                stateList = "All";
            }
            string strCummulativeTarget;
            if (chkCummulativeTarget.Checked)
            {
                strCummulativeTarget = "1";
            }
            else
            {
                strCummulativeTarget = "0";
            }
            mainFilter = ddlExecutiveFilter.SelectedValue;
            // Saved for Export_Click, which needs the same state text on a later postback.
            ViewState["strStateNameList"] = stateList;
            if (ddlTargetOf.SelectedIndex > 0)
            {
                if (targetIds.Trim().Length > 0)
                {
                    targetIds = targetIds.TrimEnd(',');
                    targetNamesWithUOM = targetNamesWithUOM.TrimEnd(',');


                    OdbcCommand cmdCheck = new OdbcCommand();
                    cmdCheck.Connection = cnn;
                    // AddListParameters adds one positional parameter per id. For targetIds "5,7"
                    // the text becomes "... where Id in(?,?)" with two bound values.
                    cmdCheck.CommandText = "select distinct OutputColumns from TargetMaster where Id in(" + AddListParameters(cmdCheck, targetIds) + ")";

                    DataSet dsColumn = new DataSet();
                    OdbcDataAdapter checkAdapter = new OdbcDataAdapter(cmdCheck);
                    checkAdapter.Fill(dsColumn);

                    if (dsColumn.Tables.Count > 0)
                    {
                        // More than one distinct OutputColumns value means the targets produce
                        // different column layouts. The report is refused, and ds is returned
                        // without tables.
                        if(dsColumn.Tables[0].Rows.Count > 1)
                        {
                            lblError.Text ="Found mismatch in Output Columns for selected Targets.It must be same.";
                            dgReportGrid.DataSource = null;
                            dgReportGrid.DataBind();
                            //Printing Nevigation
                            navigatorSetting(false);
                            Export.Visible = false;
                            Label4.Text = "";
                        }
                        else
                        {
                            OdbcCommand cmdTargetOf = new OdbcCommand();
                            cmdTargetOf.Connection = cnn;
                            cmdTargetOf.CommandText = "select TargetOf from targetmaster where id in (" + AddListParameters(cmdTargetOf, targetIds) + ")";
                            string outputColumns = Convert.ToString(cmdTargetOf.ExecuteScalar());

                            // An rdoSales value of 0 selects the sales procedures, which take nine
                            // parameters; any other value selects the order-booked procedure,
                            // which takes seven. The value must parse as an unsigned integer.
                            bool isSales = Convert.ToUInt32(rdoSales.SelectedValue.ToString()) == 0;
                            if (isSales)
                            {
                                // "2" is the salesman id assigned in fillCombo's union query, so
                                // this choice follows that fixed numbering and not the display
                                // order.
                                if (ddlTargetOf.SelectedValue == "2")  // for Salesman,as separate sp. has been created
                                {
                                    // SET QUOTED_IDENTIFIER OFF is sent in the same batch as the
                                    // exec, so it applies to this call.
                                    strQry = "SET QUOTED_IDENTIFIER OFF exec prTargetVsAchievementReportExecutiveWise ?,?,?,?,?,?,?,?,?";
                                }
                                else
                                {
                                    strQry = "SET QUOTED_IDENTIFIER OFF exec prTargetVsAchievement ?,?,?,?,?,?,?,?,?";
                                }
                            }
                            else
                            {
                                strQry = "SET QUOTED_IDENTIFIER OFF exec prTargetVsAchievementOrderBooked ?,?,?,?,?,?,?";
                            }
                            exp.WriteToLog("Procedure Exec ", strQry);
                            cmd.Connection = cnn;
                            cmd.CommandText = strQry;
                            // Positional binding again: the seven common parameters come first.
                            // The two sales-only ones are appended last, so their count matches
                            // the nine or seven markers chosen above.
                            cmd.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                            cmd.Parameters.AddWithValue("@LoginAreaId", strLoginAreaId ?? string.Empty);
                            cmd.Parameters.AddWithValue("@TargetIds", targetIds);
                            // The layout flag goes to the procedure and is also cached in
                            // Session["rowCol"], where the renderer checks for "0" to add a
                            // grouped header row.
                            cmd.Parameters.AddWithValue("@RowCol", Convert.ToInt32(rdoRowCol.SelectedValue.ToString()));
                            cmd.Parameters.AddWithValue("@Executive", emp);
                            cmd.Parameters.AddWithValue("@State", state);
                            cmd.Parameters.AddWithValue("@DistributorStatus", ddlDistributorStatus.SelectedValue);
                            if (isSales)
                            {
                                cmd.Parameters.AddWithValue("@CummulativeTarget", strCummulativeTarget);
                                cmd.Parameters.AddWithValue("@MainFilter", mainFilter);
                            }
                            cmd.CommandTimeout = 0;
                            OdbcDataAdapter adapter = new OdbcDataAdapter();
                            adapter.SelectCommand = cmd;

                            DateTime timeBeforExec = System.DateTime.Now;
                            string timeBeforExec1 = System.DateTime.Now.ToString("T");
                            Session["GeneratedOnDateTime"] = System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");

                            adapter.Fill(ds);

                            DateTime timeAfterExec = System.DateTime.Now;
                            // The elapsed time is computed as the difference of two times of day
                            // and logged below as hours:minutes:seconds.
                            TimeSpan timeDiff = System.DateTime.Now.TimeOfDay - timeBeforExec.TimeOfDay;

                            int icolumns = 0;
                            int irows = 0;
                            int iIndex = 0;

                            #region Name Preparation
                            if (ds.Tables.Count > 0)
                            {
                                icolumns = ds.Tables[0].Columns.Count;
                                irows = ds.Tables[0].Rows.Count;
                                string newColname = "";
                                for (int i = 0; i < icolumns; i++)
                                {
                                    // Each column is first renamed to the ReportControlMaster
                                    // caption whose controlid equals its raw name, which costs one
                                    // query per column. The brace rule below works on the raw
                                    // name, so for a name starting with "{" it replaces that
                                    // caption.
                                    newColname = ds.Tables[0].Columns[i].ColumnName.ToString();
                                    int startIdx = 0; int endIdx = 0; 
                                   
                                    OdbcCommand cmdColName = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", cnn);
                                    cmdColName.Parameters.AddWithValue("@controlid", newColname);
                                    string sbrand = (string)cmdColName.ExecuteScalar();
                                    if (sbrand != null)
                                    {
                                        ds.Tables[0].Columns[i].ColumnName = sbrand;
                                    }

                                    // Removes the first {...} segment. For example, "{01}BRANCH"
                                    // has startIdx 0 and endIdx 3, so "{01}" is cut and the column
                                    // becomes "BRANCH".
                                    if (newColname.StartsWith("{"))
                                    {
                                        string strStart = "";
                                        endIdx = newColname.IndexOf("}");
                                        startIdx = newColname.IndexOf("{");
                                        strStart = newColname.Substring(startIdx, endIdx + 1 - startIdx);
                                        newColname = newColname.Replace(strStart, "");
                                        ds.Tables[0].Columns[i].ColumnName = newColname;
                                    }

                                    #region commonPart
                                    if (newColname.IndexOf(":{") > 0 && newColname.LastIndexOf(":") == 0)
                                    {
                                        endIdx = newColname.IndexOf(":");
                                        string strStart = newColname.Substring(endIdx + 1);
                                        newColname = strStart;

                                        newColname = newColname.Replace(newColname.Substring(newColname.IndexOf(":{") + 1, 4), "");
                                        ds.Tables[0].Columns[i].ColumnName = newColname;
                                    }
                                    else if (newColname.IndexOf(":{") >= 0)
                                    {
                                        string strStart = "";
                                        while (newColname.IndexOf(":{") >= 0)
                                        {
                                            endIdx = newColname.IndexOf("}");
                                            startIdx = newColname.IndexOf(":{");
                                            strStart = newColname.Substring(startIdx, endIdx + 1 - startIdx);
                                            newColname = newColname.Replace(strStart, "-");

                                            if (newColname.IndexOf("-") == 0)
                                            {
                                                endIdx = newColname.IndexOf("-");
                                                strStart = newColname.Substring(endIdx + 1);
                                                newColname = strStart;
                                            }
                                        }
                                        ds.Tables[0].Columns[i].ColumnName = newColname;
                                    }
                                    #endregion

                                }
                            }
                            #endregion


                            Session["ErrorPosition"] = "Before AcceptChanges()";


                            // Cell values get the same brace treatment: anything containing "{"
                            // keeps only the text after the first "}", so "{3}North" is stored as
                            // "North".
                            for (int iRow = 0; iRow < irows; iRow++)
                            {
                                for (int j = 0; j < icolumns; j++)
                                {
                                    string brand = ds.Tables[0].Rows[iRow].ItemArray.GetValue(j).ToString();
                                    if (brand.IndexOf("{") >= 0)
                                    {
                                        int endIdx = brand.IndexOf("}");
                                        string strStart = brand.Substring(endIdx + 1);
                                        brand = strStart;
                                        ds.Tables[0].Rows[iRow][j] = brand;
                                    }
                                    // iIndex stays 0, so this tests the first column of the row.
                                    // When that value is empty, the row's CHALAN column is set to
                                    // "UNKNOWN", which requires the result set to have a CHALAN
                                    // column.
                                    if (Convert.ToString(ds.Tables[0].Rows[iRow].ItemArray.GetValue(iIndex)) == "")
                                    {
                                        brand = "UNKNOWN";
                                        DataRow dr = ds.Tables[0].Rows[iRow];
                                        dr["CHALAN"] = brand;

                                        dr.AcceptChanges();
                                        ds.Tables[0].Rows[iRow].ItemArray.SetValue(brand, 3);
                                        ds.Tables[0].AcceptChanges();
                                    }

                                }
                            }

                            if (ds.Tables.Count > 0)
                            {
                                // Commits all edits so the cached DataSet reports no pending
                                // changes when it is later rebound or exported.
                                ds.Tables[0].AcceptChanges();
                            }
                            Session["rowCol"] = rdoRowCol.SelectedValue.ToString();

                            Session["strUOM"] = "";
                            ViewState["TargetName"] = targetNamesWithUOM;
                            // Appends one CSV-style line with quoted fields: report name, user,
                            // time, an empty field, state text, distributor status, UOM, the three
                            // clock readings, the duration, and the procedure text. Duration parts
                            // are not zero-padded, so two minutes five seconds is written "0:2:5".
                            exp.WriteToReportLog("\"Target Vs Achievement Report\",\"" + (string)Session["UserName"] + "\",\"" +
                                DateTime.Now + "\",\"" + "" + "\",\"" + lblState.Text + " " + stateList + "\",\"" + lblDistributorStatus.Text + " " + ddlDistributorStatus.SelectedItem.Text + "\",\"" +
                                "Output In: " + strUOM + "\",\"" + timeBeforExec1 + "\",\"" + timeAfterExec.ToString("T") + "\",\"" + System.DateTime.Now.ToString("T") + "\",\"" + timeDiff.Hours + ":" + timeDiff.Minutes + ":" + timeDiff.Seconds + "\",\"" + strQry + "\"");

                            cnn.Close();
                        }
                    }
                }
                else
                {
                    lblError.Text ="Please select Target.";
                    dgReportGrid.DataSource = null;
                    dgReportGrid.DataBind();
                    //Printing Nevigation
                    navigatorSetting(false);
                    Export.Visible = false;
                    Label4.Text = "";
                }
            }
            else
            {
                lblError.Text = "Please select Target Of.";
                dgReportGrid.DataSource = null;
                dgReportGrid.DataBind();
                //Printing Nevigation
                navigatorSetting(false);
                Export.Visible = false;
                Label4.Text = "";
            }
            // Every validation path also reaches this return. Callers must check the table count,
            // because a refused selection yields an empty DataSet.
            return ds;
        }
        catch (Exception ex)
        {
            // After an exception the method falls through to the final return, handing back
            // whatever ds held at that point, possibly partly renamed.
            exp.WriteToLog("TargetVsAchievementReport.aspx.cs :GenerateReportData()", ex.ToString());
        }
        finally
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
        }
        return ds;             
    }


    /// <summary>
    /// Wraps each session style string in double quotes so it can be concatenated directly after
    /// "style=". A missing session value concatenates as empty, giving style="".
    /// </summary>
    private void fetchExcelCss()
    {

        excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }

    string excelHeader = "";
    string excelTitle = "";
    string excelTD = "";
    string excelTotal = "";
    string excelMainHeader = "";

    string excelTable = "";
    /// <summary>
    /// When this text mentions BRAND, BRANDALIAS, ITEMALIAS or ITEM, the renderer strips column
    /// names up to "~" before testing them.
    /// </summary>
    string colGroup = "";

    /// <summary>
    /// Produces an HTML fragment that Excel can open as .xls. A title block spans the first table's
    /// column count and holds ReportTitle, Control, WC and Criteria. It is followed by one bordered
    /// table holding, for every DataTable: an optional grouped header row, a column-label row, and
    /// the data rows. Only OdbcException is swallowed; other errors reach the caller.
    /// </summary>
    public string Export_Master_Excel_TargetVsAchievement(string CName, string ReportTitle, string Control, string WC, string Criteria, string StateList, string ActiveDistributor, DataSet oDS, bool isColumnHeader, bool isSrno
       )
    {         
        fetchExcelCss();
        System.Text.StringBuilder strBuilder = null;
        CName = "";
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {

            StringWriter objStringWriter = new System.IO.StringWriter();
            HtmlTextWriter objHtmlTextWriter = new HtmlTextWriter(objStringWriter);
            strBuilder = new System.Text.StringBuilder();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            // The colspan uses the first table's column count, so the title rows stretch across
            // the report's full width in Excel.
            strBuilder.Append("<table style=" + excelTable.ToString() + "><table>" +
                              "<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "");

            Int32 cnt = oDS.Tables[0].Columns.Count;

            strBuilder.Append("</TD></tr>");
            strBuilder.Append("<tr><TD colspan=" + cnt + " style=" + excelMainHeader.ToString() + ">" + Control + "");
            strBuilder.Append("</TD></tr>");
            strBuilder.Append("<tr><TD colspan=" + cnt + " style=" + excelTitle.ToString() + ">" + WC + "");
            strBuilder.Append("</TD></tr>");
 
            strBuilder.Append("<tr><TD colspan=" + cnt + " style=" + excelTitle.ToString() + ">" + Criteria + "");
            strBuilder.Append("</TD></tr></table>"); 

            strBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"5\">");

            int upperLimit = oDS.Tables.Count;

            for (int index = 0; index < upperLimit; index++)
            {
                if (isColumnHeader)
                {
                    // The grouped header row appears only for layout "0". ParentId, isExpanded and
                    // indentationLevel are hidden. A column containing both "-" and ":" opens a
                    // group labelled with its text before the first ':'. A column without "-" gets
                    // an empty cell.
                    if (((string)Session["rowCol"]) == "0")
                    {
                        strBuilder.Append("<tr style=" + excelHeader.ToString() + ">");

                        for (Int32 ival = 0; ival <=(oDS.Tables[index].Columns.Count - 1); ival++)
                        {
                            String colNames = oDS.Tables[index].Columns[ival].ColumnName.ToString();
                            
                            if (colNames == "ParentId" || colNames == "isExpanded" || colNames == "indentationLevel")
                            {
                               
                            }
                            else if (colNames.Contains("-"))
                            {
                                if (colNames.Contains(":"))
                                {
                                    // Sales mode assumes six columns per group, and the
                                    // order-booked mode assumes three. ival jumps past the rest of
                                    // the group, so six consecutive "Jan:..." columns collapse
                                    // into one "Jan" cell with colspan 6. A prefix of "__" is
                                    // shown as the current month in MMM-yyyy form.
                                    if (Convert.ToInt32(rdoSales.SelectedValue.ToString()) == 0)
                                    {
                                        if (colNames.Substring(0, colNames.IndexOf(':')) == "__")
                                        {

                                            strBuilder.Append("<td colspan='6'> " + DateTime.Now.Date.ToString("MMM-yyyy") + " </td>");
                                        }
                                        else
                                        {
                                            strBuilder.Append("<td colspan='6'> " + colNames.Substring(0, colNames.IndexOf(':')) + " </td>");
                                        }

                                        ival = ival + 5;
                                    }
                                    else
                                    {
                                        if (colNames.Substring(0, colNames.IndexOf(':')) == "__")
                                        {

                                            strBuilder.Append("<td colspan='3'> " + DateTime.Now.Date.ToString("MMM-yyyy") + " </td>");
                                        }
                                        else
                                        {
                                            strBuilder.Append("<td colspan='3'> " + colNames.Substring(0, colNames.IndexOf(':')) + " </td>");
                                        }
                                        ival = ival + 2;
                                    }
                                }
                            }
                            else
                            {
                                strBuilder.Append("<td></td>");
                            }
                        }

                        strBuilder.Append("</tr>");
                    }

                    // Column-label row. Labels are emitted only when isSrno and isColumnHeader are
                    // both true, which every call in this class passes.
                    strBuilder.Append("<tr style=" + excelHeader.ToString() + ">");

                    for (Int32 ival = 0; ival <= (oDS.Tables[index].Columns.Count - 1); ival++)
                    {
                        Int32 startIdx = 0;


                        String colNames = oDS.Tables[index].Columns[ival].ColumnName.ToString();
                        if (colNames == "ParentId" || colNames == "isExpanded" || colNames == "indentationLevel")
                        {
                           
                        }
                        else
                        {
                        if (colNames.Contains("-") == false)
                        {
                            if (colGroup != null)
                            {
                                
                                if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))
                                {
                                    if (colNames.Contains("~"))
                                    {
                                        startIdx = colNames.IndexOf("~");
                                        string strStart = colNames.Substring(startIdx + 1);
                                        colNames = strStart;
                                    }
                                 }
                            }

                        }


                        if (isSrno)
                        {

                            if (isColumnHeader)
                            {
                                String col = oDS.Tables[index].Columns[ival].ColumnName.ToString();

                                // With more than one "-", the label is the text from three
                                // characters after the last dash, with ')' turned into a space.
                                // For example, "X-Y- (Target)" yields "Target ". With a single
                                // dash, the name is kept unless it has a colon, in which case the
                                // same cut is applied after the last ':'.
                                if (col.IndexOf("-") >= 0)
                                {

                                    if (colNames.IndexOf('-') == colNames.LastIndexOf('-'))
                                    {
                                        if (colNames.Contains(":"))
                                        {
                                            strBuilder.Append("<td> " + col.Substring(col.LastIndexOf(':') + 3).Replace(')', ' ') + " </td>");
                                        }
                                        else
                                        {
                                            strBuilder.Append("<td> " + col + " </td>");
                                        }
                                    }
                                    else
                                    {
                                        strBuilder.Append("<td> " + col.Substring(col.LastIndexOf('-') + 3).Replace(')', ' ') + " </td>");
                                    }
                                }
                                else
                                {

                                    if (colNames.Contains(":"))
                                    {
                                        strBuilder.Append("<td> " + col.Substring(col.LastIndexOf(':') + 3).Replace(')', ' ') + " </td>");
                                    }
                                    else
                                    {
                                        strBuilder.Append("<td> " + col + " </td>");
                                    }
                                }



                            }

                        }
                        }
                    }

                    strBuilder.Append("</tr>");
                }

                Int32 k, j;
                // Data rows. grandTotalRow is set only by the branches that run when a flag is
                // false. Once set, the remaining cells of that row are skipped.
                for (k = 0; k <= oDS.Tables[index].Rows.Count - 1; k++)
                {
                    bool grandTotalRow = false;

                    strBuilder.Append("<tr style = " + excelTD.ToString() + ">");

                    for (j = 0; j <= oDS.Tables[index].Columns.Count - 1; j++)
                    {
                        if (!grandTotalRow)
                        {
                        Boolean IsDoubleVal = IsNumeric(oDS.Tables[index].Rows[k][j].ToString());
                        string ifSubTotal = ""; 
                        // For titles containing "SALES SUMMARY", the column named in
                        // Session["SalesSubTotal"] also marks subtotal rows. That column must
                        // exist in the table whenever the session value is non-empty.
                        if (ReportTitle.Contains("SALES SUMMARY"))
                        {
                                ifSubTotal = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                if (ifSubTotal == null || ifSubTotal == "")
                                { ifSubTotal = ""; }
                                else { ifSubTotal = oDS.Tables[index].Rows[k][ifSubTotal].ToString(); }
                        }
                            // The second column identifies total rows, so every table rendered
                            // here needs at least two columns.
                            string tableBreaker = oDS.Tables[index].Rows[k][1].ToString(); // for indentifing grandtotal

                        if (isSrno)
                        {
                            if (isColumnHeader)
                            {
                                // Total rows use the total style. Numeric values without a decimal
                                // point have "mso-number-format:0\.00;" removed so integers are
                                // not forced to two decimals. Non-numeric total cells have "right"
                                // replaced by "left" in the style, so labels are left-aligned.
                                if (ifSubTotal == "SUBTOTAL" || tableBreaker == "SUBTOTAL" || tableBreaker == "GRANDTOTAL")
                                {
                                    if (IsDoubleVal)
                                    {
                                            if (oDS.Tables[index].Rows[k][j].ToString().Contains("."))
                                        {
                                            strBuilder.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            strBuilder.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        strBuilder.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                    }
                                }
                                    else if (IsDoubleVal)
                                {
                                        string columnName = oDS.Tables[index].Columns[j].ColumnName.ToString();
                                    if (!(columnName == "ParentId" || columnName == "isExpanded" || columnName == "indentationLevel"))
                                    {
                                if (oDS.Tables[index].Rows[k][j].ToString().Contains("."))
                                {
                                            strBuilder.Append("<td >" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                }
                                else
                                {
                                            strBuilder.Append("<td >" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                }
                                }
                                }
                                    else if (oDS.Tables[index].Rows[k][j].ToString().IndexOf(":") >= 0)
                                {

                                        // Values whose first colon falls at index 14 or 15 are
                                        // written unchanged. Other values containing ":{" keep
                                        // only the text after their first colon.
                                        if (oDS.Tables[index].Rows[k][j].ToString().IndexOf(":") != 14 && oDS.Tables[index].Rows[k][j].ToString().IndexOf(":") != 15)
                                    {
                                        if (!(oDS.Tables[index].Rows[k][j].ToString().Contains(":{")))
                                        {
                                                strBuilder.Append("<td align=left>" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                        }

                                        else
                                        {
                                                strBuilder.Append("<td align=left>" + oDS.Tables[index].Rows[k][j].ToString().Substring(oDS.Tables[index].Rows[k][j].ToString().IndexOf(":") + 1) + "</td>");
                                        }

                                    }
                                    else
                                    {
                                            strBuilder.Append("<td align=left>" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                    }



                                }
                                    else if (oDS.Tables[index].Rows[k][j].ToString().IndexOf("(") >= 0 && oDS.Tables[index].Columns[j].ColumnName.ToUpper() == "TYPE")
                                {

                                        strBuilder.Append("<td align=left>" + oDS.Tables[index].Rows[k][j].ToString().Substring(oDS.Tables[index].Rows[k][j].ToString().IndexOf("(") + 1).Replace(')', ' ') + "</td>");
                                }
                                else
                                {
                                        string columnName = oDS.Tables[index].Columns[j].ColumnName.ToString();
                                        if (!(columnName == "ParentId" || columnName == "isExpanded" || columnName == "indentationLevel"))
                                        {
                                              strBuilder.Append("<td align=left>" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                        }
                                }
                            }
                        }

                        // This runs only when isColumnHeader is false. A GRANDTOTAL or
                        // AVAILABILITY value stops the rest of the row; other values are written
                        // plain, except in a column named GRANDTOTAL.
                        if (isSrno)
                                if (!isColumnHeader && (oDS.Tables[index].Columns[j].ColumnName != "GRANDTOTAL"))
                                    {
                                    string rowVal=oDS.Tables[index].Rows[k][j].ToString();
                                    if (rowVal == "GRANDTOTAL" || rowVal== "AVAILABILITY")
                                    {
                                        grandTotalRow = true;
                                    }
                                    else
                                {
                                            strBuilder.Append("<td >" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                    }
                                }
                        // With serial numbers off, an SL column is left out of the data cells,
                        // mirroring the GRANDTOTAL and AVAILABILITY handling above.
                        if (isSrno == false)
                        {
                                if (isColumnHeader && oDS.Tables[index].Columns[j].ColumnName != "SL")
                                {
                                        strBuilder.Append("<td >" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                }
                        }


                        if (isSrno == false)
                        {
                                if (!isColumnHeader && (oDS.Tables[index].Columns[j].ColumnName != "SL" && oDS.Tables[index].Columns[j].ColumnName != "GRANDTOTAL"))
                            {
                                string rowVal=oDS.Tables[index].Rows[k][j].ToString();
                                if (rowVal == "GRANDTOTAL" || rowVal== "AVAILABILITY")
                                {
                                    grandTotalRow = true;
                                }
                                else
                                {
                                    strBuilder.Append("<td >" + oDS.Tables[index].Rows[k][j].ToString() + "</td>");
                                }
                            }
                        }

        }
                    
                    
                    }
                    strBuilder.Append("</tr>");
                }
            }
            strBuilder.Append("</table>");


            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";

        }
        catch (OdbcException)
        {
        }

        // On a swallowed OdbcException, whatever markup was built before the failure is returned
        // without closing tags.
        return strBuilder.ToString();
    }



    /// <summary>
    /// Tries Int32 first and then Double, both under the current culture's default parsing rules.
    /// "12", "12.50" and thousands-grouped "1,234" count as numeric; an empty string does not.
    /// </summary>
    bool IsNumeric(string NDays)
    {

        bool IsValid;
        Int32 intRet;
        IsValid = Int32.TryParse(NDays, out intRet);
        if (!IsValid)
        {
            Double dblVal;
            IsValid = Double.TryParse(NDays, out dblVal);
        }
        return IsValid;
    }

    /// <summary>
    /// Adds one positional parameter per comma-separated value and returns the matching marker
    /// list. "5,7,9" adds three parameters and returns "?,?,?". Names continue from the command's
    /// existing parameter count, so they stay distinct. Values are not trimmed, and an empty input
    /// still adds one empty parameter.
    /// </summary>
    private string AddListParameters(OdbcCommand command, string commaSeparatedValues)
    {
        string[] values = commaSeparatedValues.Split(',');
        string[] markers = new string[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            command.Parameters.AddWithValue("@p" + command.Parameters.Count, values[i]);
            markers[i] = "?";
        }
        return string.Join(",", markers);
    }

    /// <summary>
    /// Opens a dedicated connection, which the using block disposes, and returns the description of
    /// the target's UOM. A target with no UOM row gives an empty string, because Convert.ToString
    /// turns null or DBNull into "".
    /// </summary>
    private string GetTargetUOM(string targetId)
    {
        using (OdbcConnection uomConnection = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
        {
            OdbcCommand uomCommand = new OdbcCommand("select uomdescription from uommaster where id in ( select uom from targetmaster where id=?)", uomConnection);
            uomCommand.Parameters.AddWithValue("@id", targetId);
            uomConnection.Open();
            return Convert.ToString(uomCommand.ExecuteScalar());
        }


    }


    //////////** For Expandable Report **////////////////////
    private void BindData(DataSet dataSet)
    {
        string filter = "[ParentId] is null";
        DataRow[] inputRows = dataSet.Tables[0].Select(filter);
        List<DataRow> outputRows = new List<DataRow>();

        BuildDataSetRecursive(inputRows, ref outputRows, 0);

        lvOffices.DataSource = outputRows;
        lvOffices.DataBind();
    }


    /// <summary>
    /// Writes each row's depth into indentationLevel before adding it, so roots get 0, their
    /// children 1, and grandchildren 2. Children are looked up in Session["data"], not in the
    /// DataSet passed to BindData. A ParentId cycle among expanded rows would recurse without end.
    /// </summary>
    private void BuildDataSetRecursive(DataRow[] inputRows, ref List<DataRow> outputRows, int indentationLevel)
    {
        DataSet ds = (DataSet)Session["data"];

        // Iterate over each row in the input.
        foreach (DataRow row in inputRows)
        {
            row["indentationLevel"] = indentationLevel;
            DataRow[] childRows;
            // Add row to the output and then get its children.
            outputRows.Add(row);

            if (Convert.ToBoolean(row["isExpanded"]) == true)
            {
                childRows = ds.Tables[0].Select("ParentId = '" + row["UserId"] + "'");
                if (childRows.Length > 0)
                {
                    BuildDataSetRecursive(childRows, ref outputRows, indentationLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// Runs once per bound list item. It wires the expand link to the row's UserId and indents by
    /// two non-breaking-space pairs per level, so level 2 gets four. It then fills the value
    /// labels.
    /// </summary>
    private void InitialiseOfficeRow(ListViewDataItem item)
    {
        DataRow row = (DataRow)item.DataItem;

        // The salesman caption is queried again for every item and then used as a column name, so
        // the data must contain a column with exactly that caption.
        string strLabelNameSalesman = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select controlname from Reportcontrolmaster where controlid='SALESMAN'");
      

        LinkButton lnkExpandCollapse = (LinkButton)item.FindControl("lnkExpandCollapse");

        lnkExpandCollapse.CommandArgument = Convert.ToString(row["UserId"]);

        if (Convert.ToBoolean(row["isExpanded"]) == true)
        {
            lnkExpandCollapse.Text = "-";
        }

        if (Convert.ToInt32(row["indentationLevel"]) > 0)
        {
            Literal litIndent = (Literal)item.FindControl("litIndent");
            litIndent.Text = string.Concat(ArrayList.Repeat("&nbsp;&nbsp;", Convert.ToInt32(row["indentationLevel"])).ToArray());
        }
        Label lblUser = (Label)item.FindControl("lblUser");
        lblUser.Text = Convert.ToString(row[strLabelNameSalesman]);

        // Each enum name is lower-cased to find the column and used as-is for the label ID, so
        // PerGrowth reads column "pergrowth" into lblPerGrowth. DataColumnCollection.Contains
        // ignores case. A single missing column hides both branch cells.
        string[] columns = Enum.GetNames(typeof(TargetColumn));
        string columnName = null;
        Label lblControl = null;
        for (int i = 0; i < columns.Length; i++)
        {
            columnName = string.Format("{0}", columns[i].ToLower());

            lblControl = (Label)item.FindControl(string.Format("lbl{0}", columns[i]));

            if (row.Table.Columns.Contains(columnName))
            {

                lblControl.Text = Convert.ToString(row[columnName]);
                lblControl.Visible = true;
            }
            else
            {

                item.FindControl("tdBranchData").Visible = false;
                lvOffices.FindControl("tdBranch").Visible = false;
            }
        }
    }

    /// <summary>
    /// The member names double as data column names and as label-control suffixes, so renaming a
    /// member changes both lookups.
    /// </summary>
    public enum TargetColumn
    {
        BRANCH,
        TARGET,
        ACHIEVED,
        VARIANCE,
        LYMTD,
        PerGrowth

    }

    /// <summary>
    /// Expanding changes only the clicked row. Collapsing recursively collapses every descendant,
    /// so a later expand shows just one level again.
    /// </summary>
    private void SetExpandState(DataRow row, bool state, string UserId)
    {
        //Set the node to be expanded
        row["isExpanded"] = state;

        DataSet ds = (DataSet)Session["data"];


        // Recursive call if there are any children.
        if (!state)
        {
            DataRow[] childRows = ds.Tables[0].Select("ParentId = '" + UserId + "'");
            foreach (DataRow childRow in childRows)
            {
                SetExpandState(childRow, state, childRow["UserId"].ToString());
            }
        }


    }
    /// <summary>
    /// Toggles the clicked user's isExpanded flag in the cached DataSet, updates the link text, and
    /// rebuilds the visible tree. If no row matches the UserId, selectedUser is null and the toggle
    /// throws.
    /// </summary>
    protected void expandCollapse_Click(object sender, EventArgs e)
    {
        LinkButton lnkExpandCollapse = (LinkButton)sender;

        string UserId = lnkExpandCollapse.CommandArgument;

        DataSet ds = (DataSet)Session["data"];

        // Step 1: Get rows equal to the UserId key
        var selectedUsers = ds.Tables[0].Select("UserId = '" + UserId + "'");

        // Step 2: Since its guaranteed to we have only one row for a given UserId, we can
        // directly do the FirstOrDefault.
        DataRow selectedUser = selectedUsers.FirstOrDefault();


        //Recursively set the expand state 
        SetExpandState(selectedUser, !Convert.ToBoolean(selectedUser["isExpanded"]), UserId);
        ds.AcceptChanges();


        //To switch between + and -
        if (Convert.ToBoolean(selectedUser["isExpanded"]) == true)
        {
            lnkExpandCollapse.Text = "-";
        }
        else
        {
            lnkExpandCollapse.Text = "+";
        }

        BindData(ds);
    }


    /// <summary>
    /// Only data items are initialised. Empty-data, insert and other item types carry no DataRow.
    /// </summary>
    protected void lvOffices_ItemDataBound(object sender, ListViewItemEventArgs e)
    {
        if (e.Item is ListViewDataItem)
        {
            InitialiseOfficeRow((ListViewDataItem)e.Item);
        }
    }

    /// <summary>
    /// Runs a fixed stored-procedure call with literal arguments. ODBC errors are swallowed,
    /// leaving the returned DataSet empty. The session breadcrumbs record how far the call got.
    /// </summary>
    public DataSet FillCombo()
    {
        DataSet ds = new DataSet();
        string connectionString = ConfigurationManager.AppSettings["ConnectionString"];
        OdbcConnection oconnection = new OdbcConnection(connectionString);
      
        try
        {
            Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            Session["ErrorPosition"] = "Before OdbcConnection";
            oconnection.Open();
            Session["ErrorPosition"] = "After OdbcConnection";
            string sql = "exec prTargetVsAchievement_New4SalesmanTarget '000000000000001','000000000000001',16,0";
            OdbcDataAdapter dap = new OdbcDataAdapter(sql, oconnection);
            dap.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
            dap.Fill(ds);
            Session["ErrorPosition"] = "After Filling DataSet";
            oconnection.Close();
        }
        catch (OdbcException)
        {
        }
        finally
        {

            if (oconnection.State == ConnectionState.Open)
            {
                oconnection.Close();
            }
        }

        return ds;
    }

    protected void btnFetchTarget_Click(object sender, EventArgs e)
    {
        GetTarget();
    }

    /// <summary>
    /// Same selection checks as btnGenerate_Click, but the report goes straight to an .xls file and
    /// a popup instead of Label4. The grid and export buttons are cleared first. A null
    /// Session["IsExcel"] throws before any work, and the catch logs it.
    /// </summary>
    protected void btnDirectExport_Click(object sender, EventArgs e)
    {
       
        string strSelectedTargets = string.Empty;
        string targetIds = string.Empty;
        string state = string.Empty;
        string targetNames = string.Empty;
        string targetNamesWithUOM = string.Empty;
        string stateList =string.Empty;
        string excelFileName = string.Empty;
        string filePath = string.Empty;
        string download = string.Empty;

        OdbcConnection cnn;
        OdbcCommand cmd = new OdbcCommand();
        string strConnection = ConfigurationManager.AppSettings["ConnectionString"];
        cnn = new OdbcConnection(strConnection);
        DataSet ds = new DataSet();   
        
        bool blnisExcel;
        lblError.Text = "";
        string strDateFormatType = string.Empty;
        try
        {
            dgReportGrid.DataSource = null;
            dgReportGrid.DataBind();
            navigatorSetting(false);
            Export.Visible = false;
            Label4.Text = "";
            blnisExcel = Convert.ToBoolean(Session["IsExcel"].ToString());


            foreach (ListItem li in chkTargetName.Items)
            {
                if (li.Selected)
                {
                    strSelectedTargets = strSelectedTargets + li.Value + ",";
                    strUOM = GetTargetUOM(li.Value);

                    targetNamesWithUOM = targetNamesWithUOM + li.Text + "(" + strUOM + "),";

                }
            }

            if (strSelectedTargets.Trim().Length > 0)
            {
                strSelectedTargets = strSelectedTargets.TrimEnd(',');
                targetNamesWithUOM = targetNamesWithUOM.TrimEnd(',');
            }



            if (ddlTargetOf.SelectedIndex > 0)
            {
                if (strSelectedTargets.Trim().Length > 0)
                {
                    ds = GenerateReportData();
                    ViewState["TargetName"] = targetNamesWithUOM;

                    // A refused target selection comes back without tables and lands here,
                    // replacing the mismatch text with the blank-result message. A table with zero
                    // rows still passes and produces a headers-only file.
                    if (ds != null && ds.Tables.Count > 0)
                    {

                        strDateFormatType = (cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'"));
                        string strContents = "";

                        string parentFolder = Server.MapPath("~/ManualExcelsheet");
                        targetNames = (string)ViewState["TargetName"];
                        stateList = (string)ViewState["strStateNameList"];

                        excelFileName = (string)Session["UserName"] + "_" + "TargetVsAchievement" + "_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                        filePath = Path.Combine(parentFolder, excelFileName);
                        download = "ManualExcelsheet/" + excelFileName;

                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                    
                        StringWriter objStringWriter = new System.IO.StringWriter();
                        HtmlTextWriter objHtmlTextWriter = new HtmlTextWriter(objStringWriter);

                        strContents = Export_Master_Excel_TargetVsAchievement(ConfigurationManager.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0),
                               (string)Session["TargetMasterCriteria"], "Target : " + targetNames, lblState.Text + " " + stateList, lblDistributorStatus.Text + " " + ddlDistributorStatus.SelectedItem.Text, "", ds, true, true);

                        StreamWriter objStreamWriter = System.IO.File.AppendText(filePath);
                        objStreamWriter.WriteLine(strContents);
                        objStreamWriter.Close();

                        string strWinOpen = @"<script language=JavaScript>window.open('" + download + @"','TargetVsAchievement','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                        {
                            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strWinOpen);
                        }
                    }
                    else
                    {
                        lblError.Text = "Blank result from selection.Please select different criteria.";                        
                    }

                }
                else
                {
                    lblError.Text = "Please select Target.";
                }
            }
            else
            {
                lblError.Text = "Please select Target Of.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TargetVsAchievementReport.aspx.cs :btnDirectExport_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// Builds an .xlsx-style workbook through Excel interop on the server. Non-empty header texts
    /// go into A1:A5 with each row merged across the data width. Column names go in row 6 (bold,
    /// orange, bordered) and data starts at row 7. The finally block saves to filePath and quits
    /// Excel.
    /// </summary>
    private void GenerateExcelUsingExcelObject(DataTable dtExportData, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        int rowsCount = 0;
        int colCount = 0;
        int serverRows = 1;
        DataTable dtData = dtExportData;
        Session["ErrorLocation"] = "Excelgeneration";
        
        exp.WriteToLog("TargetVsAchievementReport.aspx.cs: GenerateExcelUsingExcelObject() Method", "Dataset to Datatable");
        Excel.Application xlApp = null;
        Excel.Workbook xlWorkBook = null;
        Excel.Worksheet xlWorkSheet = null;
        string path = string.Empty;
        try
        {
            #region creating excel file
            object misValue = System.Reflection.Missing.Value;
            xlApp = new Excel.ApplicationClass();
            xlApp.DisplayAlerts = false;
            xlApp.SheetsInNewWorkbook = 1;
            xlWorkBook = xlApp.Workbooks.Add(misValue);
            xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[1];
            path = filePath;
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            string downloadlink = fileName;
            fetchExcelCss();

            #region Preparing Header Texts
            String[] arrExcelHeaders = new String[] {CName, ReportTitle,("Generated on "+ System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss")), Control, WC, Criteria};
            string[,] HeaderData = new string[arrExcelHeaders.Length + 1, 1];

            // Export Column Values in Sheet //
            object[,] arrRowValues = new object[dtData.Rows.Count + 1, dtData.Columns.Count];

            string[,] arrColumnNames = new string[1, dtData.Columns.Count];

            // Non-empty texts are packed upward. "Generated on" is always present, and since the
            // target range is only A1:A5, a sixth non-empty text is not written.
            foreach (string strHeaderText in arrExcelHeaders)
            {
                if (!string.IsNullOrEmpty(strHeaderText))
                {
                    HeaderData[rowsCount, colCount] = strHeaderText;
                    rowsCount += 1;
                }
            }
            #endregion

            #region preparing data for column and donwloads
            arrColumnNames = GetColumnNameData(arrColumnNames, dtData);
            arrRowValues = GetRowsData(arrRowValues, dtData);
            #endregion


            #region header style preparaton
            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[5, 1])).Value2 = HeaderData;
            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[5, 1])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[5, 1])).Font.Bold = true;

            xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[1, dtData.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[2, 1], xlWorkSheet.Cells[2, dtData.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[3, 1], xlWorkSheet.Cells[3, dtData.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[4, 1], xlWorkSheet.Cells[4, dtData.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[5, 1], xlWorkSheet.Cells[5, dtData.Columns.Count]).Merge(Type.Missing);

            // serverRows starts at 1, so names land on row 6 and, after the increment below, data
            // on row 7.
            serverRows = serverRows + 5;
            xlWorkSheet.get_Range(xlWorkSheet.Cells[serverRows, 1], xlWorkSheet.Cells[serverRows, dtData.Columns.Count]).Value2 = arrColumnNames;
            xlWorkSheet.get_Range(xlWorkSheet.Cells[serverRows, 1], xlWorkSheet.Cells[serverRows, dtData.Columns.Count]).Font.Bold = true;
            xlWorkSheet.get_Range(xlWorkSheet.Cells[serverRows, 1], xlWorkSheet.Cells[serverRows, dtData.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Orange);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[serverRows, 1], xlWorkSheet.Cells[serverRows, dtData.Columns.Count]).Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

            serverRows = serverRows + 1;
            // The range spans Rows.Count+1 sheet rows to match arrRowValues, whose last row stays
            // null. Ten data rows fill rows 7 to 16, and row 17 is blank. The border range below
            // stops at row 16.
            xlWorkSheet.get_Range(xlWorkSheet.Cells[serverRows, 1], xlWorkSheet.Cells[dtData.Rows.Count + serverRows, dtData.Columns.Count]).Value2 = arrRowValues;

            xlWorkSheet.get_Range(xlWorkSheet.Cells[serverRows, 1], xlWorkSheet.Cells[dtData.Rows.Count + serverRows, dtData.Columns.Count]).EntireColumn.AutoFit();
            xlWorkSheet.get_Range(xlWorkSheet.Cells[serverRows, 1], xlWorkSheet.Cells[dtData.Rows.Count + (serverRows - 1), dtData.Columns.Count]).Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            #endregion

            exp.WriteToLog("TargetVsAchievementReport.aspx.cs: GenerateExcelUsingExcelObject() Method - After Excel Creation", DateTime.Now.ToString());

            string strWinOpen = @"<script language=JavaScript>window.open('" + downloadlink + @"','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strWinOpen);
            }
            exp.WriteToLog("TargetVsAchievementReport.aspx.cs: GenerateExcelUsingExcelObject() Method", "Excel downloaded successfully");
            #endregion

        }
        catch (Exception ex)
        {
            exp.WriteToLog("TargetVsAchievementReport.aspx.cs: GenerateExcelUsingExcelObject() Method - Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // Close with true saves the workbook to path, the file deleted earlier if it existed.
            // The three COM objects are then released so the Excel process can exit.
            xlWorkBook.Close(true, path, Type.Missing);
            xlApp.Workbooks.Close();
            xlApp.DisplayAlerts = true;
            xlApp.Quit();
            releaseObject(xlApp);
            releaseObject(xlWorkBook);
            releaseObject(xlWorkSheet);
        }
    }

    /// <summary>
    /// Drops the runtime-callable wrapper's COM reference. Failures are ignored, and GC.Collect
    /// runs to finalize any remaining wrappers.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception)
        {
        }
        finally
        {
            GC.Collect();
        }
    }

    /// <summary>
    /// Converts each cell for Excel. Numbers containing "." are rounded to three decimals
    /// ("12.34567" becomes 12.346), and other numbers become doubles. Text carrying the "ZZZZZ:"
    /// marker loses it and is trimmed ("ZZZZZ:North " becomes "North"). Other text is trimmed, and
    /// empty cells become "". Any exception is logged and yields null.
    /// </summary>
    private object[,] GetRowsData(object[,] arrRowValues, DataTable dtData)
    {
        int Row_Index = 0;
        double n;
        string cellValue = string.Empty;
        try
        {
            foreach (DataRow dr in dtData.Rows)
            {
                int colIndex = 0;
                foreach (DataColumn column in dtData.Columns)
                {
                    cellValue = Convert.ToString(dr[column.ColumnName]);
                    if (!string.IsNullOrEmpty(cellValue) && double.TryParse(cellValue, out n))
                    {
                        if (cellValue.Contains("."))
                        {
                            double valueofNumber = Convert.ToDouble(cellValue, System.Globalization.CultureInfo.CurrentCulture);
                            arrRowValues[Row_Index, colIndex] = Math.Round(valueofNumber, 3);
                        }
                        else
                        {
                            arrRowValues[Row_Index, colIndex] = Convert.ToDouble(cellValue);
                        }

                    }
                    else if (cellValue.Contains("ZZZZZ:"))
                    {
                        arrRowValues[Row_Index, colIndex] = cellValue.Replace("ZZZZZ:", "").Trim();


                    }
                    else if (!string.IsNullOrEmpty(cellValue))
                        arrRowValues[Row_Index, colIndex] = cellValue.Trim();
                    else
                        arrRowValues[Row_Index, colIndex] = string.Empty;
                    colIndex++;
                }
                Row_Index++;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TargetVsAchievementReport.aspx.cs :GetRowsData()", ex.StackTrace.ToString());
            exp.WriteToLog("TargetVsAchievementReport.aspx.cs :GetRowsData()", ex.Message.ToString());
            arrRowValues = null;
        }
        return arrRowValues;
    }

    /// <summary>
    /// Copies the column names into row 0 of the array in column order, ready for a single Value2
    /// assignment to the header row.
    /// </summary>
    private string[,] GetColumnNameData(string[,] arrColumnNames, DataTable dtData)
    {
        int Col_Index = 0;
        try
        {
            foreach (DataColumn dc in dtData.Columns)
            {
                arrColumnNames[0, Col_Index] = dtData.Columns[Col_Index].ColumnName;
                Col_Index++;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("TargetVsAchievementReport.aspx.cs :GetColumnNameData()", ex.StackTrace.ToString());
            exp.WriteToLog("TargetVsAchievementReport.aspx.cs :GetColumnNameData()", ex.Message.ToString());
        }
        return arrColumnNames;
    }
}
