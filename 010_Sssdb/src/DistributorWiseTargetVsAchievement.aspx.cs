/*
 * Runs a distributor-wise target-versus-achievement report page and renders the result either as
 * an HTML table string or as an expandable user hierarchy. Page_Load reads the login from session.
 * On the first request it fills the filter lists and hides the navigation and export controls. On
 * every request it reads the user's role XML to decide which export buttons are enabled. Filter
 * changes call GetTarget, which rebuilds the target checkbox list through positional ODBC
 * parameters. btnGenerate_Click runs the stored procedure and cleans column names and cell text.
 * It then stores the DataSet in Session["ds"], and in Session["data"] for the hierarchy, so
 * Export_Click, Text_Click and the pager handlers only have data after a Generate.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using CLImport;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Smile.net;

public partial class DistributorWiseTargetVsAchievementReport : System.Web.UI.Page
{
    /// <summary>
    /// Helper object used for scalar lookups, filling list controls and converting the exported
    /// file via SaveAsExcel.
    /// </summary>
    GenClass cmGen = new GenClass();
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cm;
    CustomerClass cmcust = new CustomerClass();
    Report rpt = new Report();
    /// <summary>
    /// Filter description that GetTarget appends to, one "label = value," fragment per active
    /// filter; the page instance is rebuilt each request, so it starts empty every time.
    /// </summary>
    string Criteria = string.Empty;
    Export exp = new Export();
    String strConn;
    string strQuery = string.Empty;
    string strGrpAppNotIn = string.Empty;
    string strUOM = string.Empty;
    /// <summary>
    /// Rows shown on the current grid page, copied from Session["OldDataSet"] by the pager
    /// handlers.
    /// </summary>
    int Oldds;
    /// <summary>
    /// Grid page count, read back from Session["SchMasterPgCount"] by the pager handlers and
    /// multiplied by Oldds.
    /// </summary>
    int PageCount;
    /// <summary>
    /// USERMASTER type of the login, set in fillCombo; only the value "6" shows the executive
    /// picker.
    /// </summary>
    string userType = string.Empty;
    /// <summary>
    /// Login id and its area id come from session on every request, because page fields do not
    /// survive postbacks; btnGenerate passes both to the stored procedure.
    /// </summary>
    string strLoginId;
    string strLoginAreaId;

    /// <summary>
    /// Inline CSS for the exported HTML table, loaded by fetchExcelCss; each string already carries
    /// its own double quotes so it can follow "style=" directly.
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;
    string colGroup;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            // These are read before the IsPostBack check so fillCombo and every later handler see
            // the current login.
            strLoginId = (string)Session["LoginId"];
            strLoginAreaId = (string)Session["UserAreaId"];
            if (!Page.IsPostBack)
            {
                // The excluded-group list must be loaded before fillCombo, which splices
                // strGrpAppNotIn into the classification query.
                strQuery = "Select id from settings where name='GroupApplicabilityNotIn'";
                strGrpAppNotIn = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                fillCombo();
                // Grid navigation and export buttons stay hidden until a report has been
                // generated.
                navigatorSetting(false);
                con.Open();

            }

            // The role file is read on every request, postbacks included, so export buttons are
            // re-enabled each time. If the file is missing or malformed, the exception jumps to
            // the catch and the button and cache-header steps below are skipped.
            XmlTextReader reader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
            reader.WhitespaceHandling = WhitespaceHandling.None;
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // while loading.
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();

            XmlNode xnod = doc.DocumentElement;
            // Flattens every text value in the role file into lbNodes, which the loop below scans
            // by exact text.
            AddWithChildren(xnod, 1);

            // Only an exact text match enables a button; nodes with any other text are ignored.
            foreach (ListItem item in lbNodes.Items)
            {
                switch (item.ToString())
                {
                    case "Target - ExportToExcel":
                        Export.Enabled = true;
                        break;

                    case "Target - ExportToText":
                        Text.Enabled = true;
                        break;
                }
            }

            // An expiry date in the past, zero expiry and no-cache together make the browser
            // refetch the page instead of showing a cached report.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
            
            }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorWiseTargetVsAchievement.aspx.cs :Page_Load()", ex.ToString());
        }

        finally
        {
            // Closes the shared connection opened on the first request, whether or not loading
            // succeeded.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Depth-first walk that adds the Value of every node that has one to lbNodes. Element nodes
    /// have a null Value, so only their text, comment and similar child nodes are listed. For
    /// example, &lt;Menu&gt;&lt;Item&gt;Target - ExportToExcel&lt;/Item&gt;&lt;/Menu&gt; adds the
    /// single entry "Target - ExportToExcel".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string node = new string(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            node = xnod.Value;
            lbNodes.Items.Add(node);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap att = xnod.Attributes;
            foreach (XmlNode node2 in att)
            {
            }

            // Children are visited in document order through FirstChild and NextSibling, so
            // lbNodes keeps the file's order.
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodChild = xnod.FirstChild; xnodChild != null; xnodChild = xnodChild.NextSibling)
                {
                    AddWithChildren(xnodChild, intLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// Binds every filter list and the target list, and decides whether the executive picker is
    /// shown. An exception stops at the first failing list, leaves the lists after it unbound, and
    /// is only logged.
    /// </summary>
    private void fillCombo()
    {
        try
        {
            // Every row here gets id 1, the same TargetOf value the target queries filter on with
            // "targetof=1".
            ddlTargetOf.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' order by name");
            ddlTargetOf.DataTextField = "Name";
            ddlTargetOf.DataValueField = "id";
            ddlTargetOf.DataBind();


            // Lists item-applicable group ids, using the id as both value and text. When the
            // settings value is non-empty it is inserted raw into NOT IN, so it must already be a
            // valid comma-separated SQL list.
            strQuery = "SELECT distinct SUBGROUPMASTER.GroupId as Id, SUBGROUPMASTER.GroupId as Name FROM SUBGROUPMASTER, GROUPAPPLICABILITY where Applicable = 'item' and  SUBGROUPMASTER.GroupId= GROUPAPPLICABILITY.GroupId";
            if (strGrpAppNotIn != "")
            {
                strQuery = strQuery + " and GROUPAPPLICABILITY.GroupId not in (" + strGrpAppNotIn + ")";
            }
            strQuery = strQuery + " order by name";
            ddlClassification.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlClassification.DataTextField = "Name";
            ddlClassification.DataValueField = "id";
            ddlClassification.DataBind();
            // The "Total" entry at index 0 means no classification filter, because GetTarget only
            // filters when SelectedIndex is not 0.
            ddlClassification.Items.Insert(0, "Total");

            ddlUOM.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Id as Id, UOMDescription as Name FROM UOMMASTER order by name");
            ddlUOM.DataTextField = "Name";
            ddlUOM.DataValueField = "id";
            ddlUOM.DataBind();
            // The placeholder occupies index 0, so choosing it leaves UOM unfiltered in GetTarget.
            ddlUOM.Items.Insert(0, "Select UOM");

            ddlTargetType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Id as Id, Name as Name FROM SUBGROUPMASTER WHERE GROUPID='TARGETTYPE' order by name");
            ddlTargetType.DataTextField = "Name";
            ddlTargetType.DataValueField = "id";
            ddlTargetType.DataBind();
            // Same placeholder rule as UOM: index 0 means no target type filter.
            ddlTargetType.Items.Insert(0, "Select TargetType");

            // Initial unfiltered target list. The UNION adds a synthetic "Total" entry with value
            // 0, sorted by name among the real targets.
            chkTargetName.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT distinct TargetMaster.Id as ID,TargetMaster.Name FROM TargetMaster, TargetDetails where targetMaster.id=TargetDetails.TargetMasterId and targetof=1 group by TargetMaster.Id,TargetMaster.Name union select 0,'Total' order by name ");
            chkTargetName.DataTextField = "Name";
            chkTargetName.DataValueField = "id";
            chkTargetName.DataBind();

            strQuery = " select type from USERMASTER where id='" + strLoginId + "'";
            userType = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            // Only user type "6" may report on behalf of another user. For every other type the
            // picker stays hidden and btnGenerate falls back to the login id.
            if (userType == "6")
            {
                lblUsers.Visible = true;
                ddlExecutive.Visible = true;
                // Selects users whose area lies under one of the login's mapped areas and whose
                // parent is outside those areas. This gives the top-level users of the login's
                // area subtree. AreaParentId LIKE '%area%' matches any parent path containing the
                // mapped area id.
                strQuery = "select UserId as Id,Name from puser where userid in(select userid from ORGANIZATIONTREE where userid in(select UserId from PUSER where Areaid in(select areaid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + strLoginId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')) and ParentId not in(select UserId from PUSER where Areaid in(select areaid from AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + strLoginId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%'))) order by name";

                ddlExecutive.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlExecutive.DataTextField = "Name";
                ddlExecutive.DataValueField = "id";
                ddlExecutive.DataBind();
                // Index 0 means "no executive chosen", which btnGenerate treats as reporting for
                // the login itself.
                ddlExecutive.Items.Insert(0, "Select Executive");
            }
            else
            {
                lblUsers.Visible = false;
                ddlExecutive.Visible = false;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorWiseTargetVsAchievement.aspx.cs :FillCombo()", ex.ToString());
        }
    }

    /// <summary>
    /// Rebuilds the target checkbox list from the current filter values; every filter change
    /// handler calls it. Errors are logged and leave the previous list in place.
    /// </summary>
    private void GetTarget()
    {
        try
        {
            // Each active filter appends one "?" placeholder and pushes its value to condValues in
            // the same order. ODBC binds by position, so both lists must stay aligned. For
            // example, a From date plus a UOM gives " and TargetDetails.FromDate >= ?  and
            // TargetMaster.UOM = ? " with values [fromDate, uomId].
            string strCond = "";
            List<string> condValues = new List<string>();
            if (txtFromDt.Text != "")
            {
                strCond = strCond + " and TargetDetails.FromDate >= ? ";
                condValues.Add(txtFromDt.Text);
                Criteria = Criteria + txtFromDt.Text + "Between FromDate and ToDate,";
            }
            if (txtToDt.Text != "")
            {
                strCond = strCond + " and TargetDetails.ToDate<= ? ";
                condValues.Add(txtToDt.Text);
                Criteria = Criteria + txtToDt.Text + " Between FromDate and ToDate,";
            }
            // SelectedIndex 0 is the placeholder or "Total" entry, so that filter is skipped
            // entirely.
            if (ddlDistributionLevel.SelectedIndex != 0)
            {
                strCond = strCond + " and TargetMaster.DistributionLevel= ? ";
                condValues.Add(ddlDistributionLevel.SelectedValue);
                Criteria = Criteria + "DistributionLevel type = " + ddlDistributionLevel.SelectedItem.Text + ",";
            }
            if (ddlTargetOf.SelectedIndex != 0)
            {
                strCond = strCond + " and TargetMaster.TargetOf = ? ";
                condValues.Add(ddlTargetOf.SelectedValue);
                Criteria = Criteria + "TargetOf type = " + ddlTargetOf.SelectedItem.Text + ",";
            }
            if (ddlUOM.SelectedIndex != 0)
            {
                strCond = strCond + " and TargetMaster.UOM = ? ";
                condValues.Add(ddlUOM.SelectedValue);
                Criteria = Criteria + "TargetOf type = " + ddlUOM.SelectedItem.Text + ",";
            }
            if (ddlClassification.SelectedIndex != 0)
            {
                strCond = strCond + " and TargetMaster.Classification = ? ";
                condValues.Add(ddlClassification.SelectedValue);
                Criteria = Criteria + "TargetOf type = " + ddlClassification.SelectedItem.Text + ",";
            }
            if (ddlTargetType.SelectedIndex != 0)
            {
                strCond = strCond + " and TargetMaster.TargetType = ? ";
                condValues.Add(ddlTargetType.SelectedValue);
                Criteria = Criteria + "TargetOf type = " + ddlTargetType.SelectedItem.Text + ",";
            }

            // The conditions must sit before GROUP BY. The UNIONed "Total" row with id 0 is not
            // filtered, so it always appears in the rebuilt list.
            strQuery = "SELECT distinct TargetMaster.Id as ID,TargetMaster.Name FROM TargetMaster, TargetDetails where targetMaster.id=TargetDetails.TargetMasterId and targetof=1" + strCond;
            strQuery = strQuery + "  group by TargetMaster.Id,TargetMaster.Name  union select 0,'Total' order by name ";

            chkTargetName.DataSource = FillWithParameters(strQuery, condValues);
            chkTargetName.DataTextField = "Name";
            chkTargetName.DataValueField = "id";
            chkTargetName.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorWiseTargetVsAchievement.aspx.cs :GetTarget()", ex.ToString());
        }
    }

    /// <summary>
    /// Runs a query whose "?" placeholders are filled from values in list order, and returns the
    /// filled DataSet. The adapter opens and closes the connection itself, and any exception
    /// propagates to the caller's catch.
    /// </summary>
    private DataSet FillWithParameters(string query, IList<string> values)
    {
        DataSet dsResult = new DataSet();
        using (OdbcConnection connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand command = new OdbcCommand(query, connection))
        {
            foreach (string value in values)
            {
                command.Parameters.AddWithValue("?", value);
            }
            new OdbcDataAdapter(command).Fill(dsResult);
        }
        return dsResult;
    }

    /// <summary>
    /// Runs a positional-parameter query and returns its first column of the first row as a string.
    /// No row or a DBNull comes back as an empty string, which btnGenerate uses to fall back to a
    /// default UOM.
    /// </summary>
    private string ScalarWithParameters(string query, IList<string> values)
    {
        using (OdbcConnection connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        using (OdbcCommand command = new OdbcCommand(query, connection))
        {
            foreach (string value in values)
            {
                command.Parameters.AddWithValue("?", value);
            }
            // ExecuteScalar needs an open connection, unlike the adapter Fill in
            // FillWithParameters.
            connection.Open();
            return Convert.ToString(command.ExecuteScalar());
        }
    }

    /// <summary>
    /// Rebinds the grid from the DataSet that the last Generate stored in Session["ds"]; callers
    /// set CurrentPageIndex first.
    /// </summary>
    private void BindGrid()
    {
        dgReportGrid.DataSource = (DataSet)Session["ds"];
        dgReportGrid.DataBind();
    }


    /// <summary>
    /// Shows or hides the three grid navigators and both export buttons together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    protected void Text_Click(object sender, EventArgs e)
    {
        try
        {
            // Text export of the last generated DataSet, sent as a file download instead of the
            // page.
            string Name = "TargetVsAchievement.txt";
            string Header = "Target Vs Achievement";
            string file = "text";
            Export oExport = new Export();

            // Clearing the buffer drops the page markup so only the exported text is sent; the
            // attachment header makes the browser save it under Name.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + Name);
            Response.Charset = "";
            Response.ContentType = "application/vnd." + file;

            // Reads Session["ds"] from the last Generate and formats it with a column header and
            // serial numbers.
            string stOutput = oExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], Header, "", "", "", (DataSet)Session["ds"], true, true);
            Response.Write(stOutput);
            // Ends the response right after the text, so nothing of the page follows it in the
            // download.
            Response.End();
            Export.Attributes.Add("onclick", "self.close()");
        }
        catch (Exception ex)
        {
            {
                exp.WriteToLog("DistributorWiseTargetVsAchievement.aspx.cs :Text_Click()", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Writes the report as HTML-table text into an .xls file in the application folder, optionally
    /// converts it, and opens it in a new browser window. All failures are logged instead of shown.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        string name = string.Empty;
        string exportFile = string.Empty;
        // Diagnostic markers kept in session for error reporting elsewhere.
        Session["ErrorLocation"] = "Error in DistributorWiseTargetVsAchievement.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        String targetName = string.Empty;
        try
        {
            DataSet ds = (DataSet)Session["ds"];
            String strSpecialColumns = string.Empty;
            Export oExport = new Export();
            // Target names with UOMs, saved in ViewState by btnGenerate_Click.
            targetName = (string)(ViewState["TargetName"]);
            // File name is user name + report name + a timestamp formatted yyyyMMMddhhmmss, which
            // keeps one user's exports apart.
            name = (string)Session["UserName"] + "_DistributorWiseTargetVsAchievement_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            exportFile = Server.MapPath(name);
            // Any existing file of the same name is deleted because AppendText would otherwise add
            // to its old content.
            if (System.IO.File.Exists(exportFile))
            {
                System.IO.File.Delete(exportFile);
            }

            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new
            System.Web.UI.HtmlTextWriter(stringWrite);

            // Uses the same builder as the on-page view. Here the fourth title row gets "Target :
            // " plus the stored names, and the last title row is left empty.
            string stOutput = Export_Master_Excel_TargetVsAchievement(ConfigurationSettings.AppSettings["CompName"], "Distributor Wise Target Vs Achievement Report", (string)(Session["TargetMasterCriteria"]), "Target : " + targetName, "", ds, true, true);
            StreamWriter objstream = System.IO.File.AppendText(exportFile);
            objstream.WriteLine(stOutput);
            objstream.Close();
            // Session["IsExcel"] must be set; a missing value throws in ToString and the export
            // ends in the catch.
            bool isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (isexcel == true)
            {
                cmGen.SaveAsExcel(exportFile);
            }

            // The startup script opens the generated file by its relative name; the key check
            // registers it at most once per response.
            string script = "<script language=JavaScript>window.open('" + name + "','DistributorWiseTargetVsAchievement','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
            Export.Visible = true;
            Text.Visible = true;
        }

        catch (Exception ex)
        {
            {
                exp.WriteToLog("DistributorWiseTargetVsAchievement.aspx.cs :Export_Click()", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Pager handler: CommandArgument holds the page index to show. After rebinding it records page
    /// index, page count and rows on the page in session.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        BindGrid();
        Session["SchMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["SchMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = (dgReportGrid.Items.Count);

        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Session["Pages"] is page count times rows on the current page, e.g. 4 pages with 10 rows
        // shown gives 40.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same paging steps as dgRightNav_Command.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        BindGrid();
        Session["SchMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["SchMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = (dgReportGrid.Items.Count);

        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Pager handler that writes dgReportGrid.PageCount into Session["SchMasterPgIndex"] and does
    /// not update Session["SchMasterPgCount"], so PageCount below comes from the value stored
    /// earlier.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        BindGrid();
        Session["SchMasterPgIndex"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = (dgReportGrid.Items.Count);

        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Returns the filters, grid, messages and export controls to their first-load state. The
    /// target list keeps its items but loses its checks, and the executive picker is not touched.
    /// </summary>
    protected void btnReset_Click(object sender, System.EventArgs e)
    {
        txtAreaID.Text = "";
        txtFromDt.Text = "";
        txtToDt.Text = "";
        ddlDistributionLevel.SelectedIndex = 0;
        ddlTargetOf.SelectedIndex = 0;
        ddlClassification.SelectedIndex = 0;
        ddlUOM.SelectedIndex = 0;
        ddlTargetType.SelectedIndex = 0;

        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();
        navigatorSetting(false);
        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;
        lblError.Text = "";
        Label4.Text = "";
        chkTargetName.ClearSelection();
    }


    /// <summary>
    /// Builds the report for the checked targets. It checks their output layouts agree, runs the
    /// stored procedure, renames columns and cleans cells. It then shows the result as a hierarchy
    /// or as an HTML table, and stores it for export and paging.
    /// </summary>
    protected void btnGenerate_Click(object sender, System.EventArgs e)
    {
        OdbcConnection conn = null;
        try
        {
            string strUser = string.Empty;
            string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            conn = new OdbcConnection(connectionString);
            conn.Open();
            OdbcCommand cmd = new OdbcCommand();
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            string strTgtOf = string.Empty;
            string TargetId = string.Empty;
            string TargetUOM = string.Empty;
            List<string> targetIds = new List<string>();
            lblError.Text = "";

            // The report runs for the chosen executive only when the picker is visible and
            // something other than the placeholder is selected; otherwise it runs for the login.
            if (this.ddlExecutive.Visible == true)
            {
                if (this.ddlExecutive.SelectedIndex == 0)
                {
                    strUser = strLoginId;
                }
                else
                {
                    strUser = this.ddlExecutive.SelectedValue;
                }
            }
            else
            {
                strUser = strLoginId;
            }


            // For each checked target, collects its id and looks up its UOM description. Example:
            // "North" (id 5, UOM KG) and "Total" (id 0, no UOM row) give TargetId "5,0" and
            // TargetUOM "North(KG),Total(CASES)". strUOM is left holding the last checked target's
            // UOM.
            foreach (ListItem item in this.chkTargetName.Items)
            {

                if (item.Selected)
                {
                    TargetId = TargetId + item.Value + ',';
                    targetIds.Add(item.Value);
                    strQuery = "select uomdescription from uommaster where id in ( select uom from targetmaster where id=?)";

                    strUOM = ScalarWithParameters(strQuery, new List<string> { item.Value });
                    // A target without a UOM row, such as the synthetic "Total" with id 0, is
                    // labelled CASES.
                    if (string.IsNullOrEmpty(strUOM) == true)
                    {
                        strUOM = "CASES";
                    }

                    TargetUOM = TargetUOM + item.Text + '(' + strUOM + "),";
                }
            }


            {
                // An empty TargetId means no target was checked, which leads to the "Please select
                // Target." branch.
                if (TargetId.Trim().Length > 0)
                {
                    TargetId = TargetId.TrimEnd(',');
                    TargetUOM = TargetUOM.TrimEnd(',');

                    // One placeholder per selected id, e.g. three ids give "?,?,?", so each id
                    // binds as its own parameter.
                    string idPlaceholders = string.Join(",", targetIds.Select(id => "?"));
                    strQuery = "select distinct OutputColumns from TargetMaster where Id in(" + idPlaceholders + ")";
                    DataSet dsCount = FillWithParameters(strQuery, targetIds);

                    if (dsCount.Tables.Count > 0)
                    {
                        // More than one distinct OutputColumns value means the selected targets
                        // return different column layouts, so the run stops before calling the
                        // procedure.
                        if (dsCount.Tables[0].Rows.Count > 1)
                        {
                            lblError.Text = "Found mismatch in Output Columns for selected Targets.It must be same.";
                            dgReportGrid.DataSource = null;
                            dgReportGrid.DataBind();
                            navigatorSetting(false);
                            Export.Visible = false;
                            Label4.Text = "";

                            return;
                        }

                        // Only the first row's TargetOf is used; it later chooses between the
                        // hierarchy view ("2") and the HTML table.
                        strTgtOf = ScalarWithParameters("select TargetOf from targetmaster where id in (" + idPlaceholders + ")", targetIds);
                        // The procedure receives all target ids as one comma-separated string. The
                        // seven "?" bind in the order added below, so the AddWithValue calls must
                        // keep this order. QUOTED_IDENTIFIER is switched off in the same batch
                        // before the exec.
                        strQuery = " set quoted_identifier off exec prDistributorWiseTargetVsAchievement ?,?,?,?,?,?,?";
                        cmd.Connection = conn;
                        cmd.CommandText = strQuery;
                        cmd.Parameters.AddWithValue("?", strLoginId);
                        cmd.Parameters.AddWithValue("?", strLoginAreaId);
                        cmd.Parameters.AddWithValue("?", TargetId);
                        // The row/column choice is passed to the procedure and is also kept in
                        // Session["rowCol"] for the export header layout.
                        cmd.Parameters.AddWithValue("?", rdoRowCol.SelectedValue);
                        cmd.Parameters.AddWithValue("?", strUser);
                        cmd.Parameters.AddWithValue("?", txtFromDt.Text);
                        cmd.Parameters.AddWithValue("?", txtToDt.Text);
                        // A timeout of 0 lets the procedure run without a time limit.
                        cmd.CommandTimeout = 0;
                        OdbcDataAdapter da = new OdbcDataAdapter();
                        da.SelectCommand = cmd;
                        DateTime timeFrom = System.DateTime.Now;

                        DateTime timeTo = System.DateTime.Now;
                        timeTo.ToString("T");
                        // Generation time kept in session for display elsewhere.
                        Session["GeneratedOnDateTime"] = System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
                        da.Fill(ds);

                        timeTo = System.DateTime.Now;

                        TimeSpan QueryLoadTime = System.DateTime.Now.TimeOfDay - timeFrom.TimeOfDay;

                        int columnCount = 0;
                        int rowCount = 0;
                        int k = 0;
                        if (ds.Tables.Count > 0)
                        {
                            columnCount = ds.Tables[0].Columns.Count;
                            rowCount = ds.Tables[0].Rows.Count;
                            // Renames each column for display. A column whose original name is a
                            // Reportcontrolmaster controlid takes that control's name.
                            for (int i = 0; i < columnCount; i++)
                            {
                                string strColumnName = ds.Tables[0].Columns[i].ColumnName.ToString();
                                OdbcCommand cmdColName = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", conn);
                                // The parameter name is ignored by ODBC; the value binds to the
                                // single "?" by position.
                                cmdColName.Parameters.AddWithValue("@controlid", strColumnName);
                                string colName =(string) cmdColName.ExecuteScalar();
                                if (colName != null)
                                    ds.Tables[0].Columns[i].ColumnName = colName;
                                // A name starting with "{" loses its first "{...}" block, e.g.
                                // "{A}Sales" becomes "Sales". The test uses the original name, so
                                // this replaces any lookup rename above.
                                if (strColumnName.StartsWith("{"))
                                {
                                    int j = strColumnName.IndexOf("}");
                                    int openBraceIndex = strColumnName.IndexOf("{");
                                    string subStr = strColumnName.Substring(openBraceIndex, j + 1 - openBraceIndex);
                                    strColumnName = strColumnName.Replace(subStr, "");
                                    ds.Tables[0].Columns[i].ColumnName = strColumnName;
                                }


                                if ((strColumnName.IndexOf(":{") > 0) && strColumnName.LastIndexOf(":") == 0)
                                {
                                    int indexColon = strColumnName.IndexOf(":");
                                    string subCol = strColumnName.Substring(indexColon + 1);

                                    strColumnName = subCol;
                                    subCol = strColumnName.Replace(strColumnName.Substring(strColumnName.IndexOf(":{") + 1, 4), "");
                                    ds.Tables[0].Columns[i].ColumnName = subCol;
                                }
                                else
                                        if (strColumnName.IndexOf(":{") >= 0)
                                {
                                    // Each ":{...}" block, up to the first "}", becomes "-", and a
                                    // resulting leading "-" is dropped. For example,
                                    // "Jan:{T1}Target" becomes "Jan-Target", and ":{T1}Target"
                                    // becomes "Target".
                                    while (strColumnName.IndexOf(":{") >= 0)
                                    {

                                        int j = strColumnName.IndexOf("}");
                                        int openBraceIndex = strColumnName.IndexOf(":{");
                                        string subStr = strColumnName.Substring(openBraceIndex, j + 1 - openBraceIndex);
                                        strColumnName = strColumnName.Replace(subStr, "-");
                                        if (strColumnName.IndexOf("-") == 0)
                                        {
                                            j = strColumnName.IndexOf("-");
                                            subStr = strColumnName.Substring(j + 1);
                                            strColumnName = subStr;

                                        }
                                    }
                                    ds.Tables[0].Columns[i].ColumnName = strColumnName;
                                }
                            }
                        }

                        // Cleans every cell in place. Text containing "_grandtotal" in any case
                        // keeps only what follows the first underscore, e.g. "X_GRANDTOTAL"
                        // becomes "GRANDTOTAL". Text containing "{" then keeps only what follows
                        // the first "}", e.g. "{7}North" becomes "North".
                        for (int i = 0; i < rowCount; i++)
                        {
                            for (int j = 0; j < columnCount; j++)
                            {
                                string data = ds.Tables[0].Rows[i].ItemArray.GetValue(j).ToString();
                                if (data.ToLower().Contains("_grandtotal"))
                                {
                                    data = data.Substring(data.IndexOf('_') + 1);
                                    ds.Tables[0].Rows[i][j] = data;
                                }
                                if (data.IndexOf("{") >= 0)
                                {
                                    int l = data.IndexOf("}");
                                    string subData = data.Substring(l + 1);
                                    data = subData;
                                    ds.Tables[0].Rows[i][j] = data;
                                }
                                // When the row's first column is empty, its CHALAN column is set
                                // to "UNKNOWN". The result must then have a CHALAN column;
                                // otherwise the exception ends the run and is only logged.
                                if (Convert.ToString(ds.Tables[0].Rows[i].ItemArray.GetValue(k)) == "")
                                {
                                    string id = "UNKNOWN";
                                    DataRow row;
                                    row = ds.Tables[0].Rows[i];
                                    row["CHALAN"] = id;
                                    row.AcceptChanges();
                                    ds.Tables[0].Rows[i].ItemArray.SetValue(id, 3);
                                    ds.Tables[0].AcceptChanges();
                                }
                            }
                        }

                        if (ds.Tables.Count > 0)
                        {
                            ds.Tables[0].AcceptChanges();
                        }

                        // The export header reads this value; "0" adds the extra grouped header
                        // row.
                        Session["rowCol"] = rdoRowCol.SelectedValue;
                        Session["strUOM"] = "";
                        // TargetOf "2" shows the expandable user hierarchy, which needs ParentId,
                        // UserId, isExpanded and indentationLevel columns and reads its rows back
                        // from Session["data"]. Any other value renders the HTML table into
                        // Label4.
                        if (strTgtOf == "2")
                        {
                            Label4.Text = String.Empty;
                            Label4.Visible = false;
                            lvOffices.Visible = true;
                            Session["data"] = ds;
                            BindData(ds);
                        }
                        else
                        {
                            Label4.Text = String.Empty;
                            Label4.Visible = true;
                            lvOffices.Visible = false;
                            // The on-page table shows the targets with UOMs on its fourth title
                            // row and "Output In:" with the last checked target's UOM on its last
                            // title row.
                            Label4.Text = Export_Master_Excel_TargetVsAchievement(ConfigurationSettings.AppSettings["CompName"], "Distributor Wise Target Vs Achievement Report", (string)(Session["TargetMasterCriteria"]), "Target : " + TargetUOM, "Output In: " + strUOM, ds, true, true);
                        }

                        // Stored for the text and Excel exports and for grid paging.
                        Session["ds"] = ds;

                        // Export_Click reads these target names back for its title row.
                        this.ViewState["TargetName"] = TargetUOM;
                        Export.Visible = true;
                        Text.Visible = true;

                        conn.Close();

                        return;
                    }


                }
                else
                {
                    // Reached when no target was checked; clears any earlier result and hides the
                    // export controls.
                    lblError.Text = "Please select Target.";
                    dgReportGrid.DataSource = null;
                    dgReportGrid.DataBind();
                    navigatorSetting(false);
                    Export.Visible = false;
                    Label4.Text = "";
                }
            }
        }

        catch (Exception ex)
        {

            exp.WriteToLog("DistributorWiseTargetVsAchievement.aspx.cs :Generate_Click()", ex.ToString());
        }
        finally
        {
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }

    /// <summary>
    /// Loads the export table styles from session and wraps each in double quotes. A missing
    /// session value becomes an empty quoted style.
    /// </summary>
    private void fetchExcelCss()
    {
        this.excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        this.excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        this.excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        this.excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        this.excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        this.excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }

    #region Export Master Excel Function
    /// <summary>
    /// Builds an HTML table string that the page shows directly and the export saves as .xls. Four
    /// title rows span all columns (title, Control, WC, Criteria), followed by header rows and one
    /// row per data row. The columns UserId, ParentId, isExpanded and indentationLevel are left out
    /// of headers and ordinary cells. On an exception it logs and returns whatever was built so
    /// far.
    /// </summary>
    public string Export_Master_Excel_TargetVsAchievement(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        this.fetchExcelCss();
        StringBuilder sbText = null;
        HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new
            System.Web.UI.HtmlTextWriter(stringWrite);

            sbText = new StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            // Title cells span the first table's column count, so oDS must contain at least one
            // table.
            sbText.Append("<table style=" + this.excelTable + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + this.excelMainHeader + ">" + ReportTitle);
            int colSpan = oDS.Tables[0].Columns.Count;
            sbText.Append("</TD></tr>");
            sbText.Append("<tr><TD colspan=" + colSpan + " style=" + this.excelMainHeader + ">" + Control);
            sbText.Append("</TD></tr>");
            sbText.Append("<tr><TD colspan=" + colSpan + " style=" + this.excelTitle + ">" + WC);
            sbText.Append("</TD></tr>");
            sbText.Append("<tr><TD colspan=" + colSpan + " style=" + this.excelTitle + ">" + Criteria);
            sbText.Append("</TD></tr></table>");

            sbText.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"5\">");

            for (int tabCount = 0; tabCount < oDS.Tables.Count; tabCount++)
            {
                colSpan = oDS.Tables[tabCount].Columns.Count;
                if (isColumnHeader == true)
                {
                    // Row/column mode "0" adds a grouping row above the headers. A column name
                    // holding both "-" and ":" gets a cell spanning 5 columns with the text before
                    // ":", and the next 4 columns are skipped. A name starting "__:" shows the
                    // current month and year instead. A name without "-" gets an empty cell.
                    if ((string)Session["rowCol"] == "0")
                    {
                        sbText.Append("<tr style=" + this.excelHeader + ">");
                        for (int k = 0; k <= oDS.Tables[tabCount].Columns.Count - 1; k++)
                        {
                            String colname = oDS.Tables[tabCount].Columns[k].ColumnName.ToString();
                            if (!(colname == "UserId" || colname == "ParentId" || colname == "isExpanded" || colname == "indentationLevel"))
                            {
                                if (colname.Contains('-') == true)
                                {
                                    if (colname.Contains(':') == true)
                                    {
                                        if (colname.Substring(0, colname.IndexOf(':')) == "__")
                                        sbText.Append("<td colspan='5'> " + DateTime.Now.Date.ToString("MMM-yyyy") + " </td>");
                                        else
                                        sbText.Append("<td colspan='5'> " + colname.Substring(0, colname.IndexOf(':')) + " </td>");
                                        // Together with the loop increment this moves 5 columns
                                        // on, matching the colspan of 5.
                                        k += 4;
                                    }
                                }
                                else
                                    sbText.Append("<td></td>");
                            }
                        }
                        sbText.Append("</tr>");
                    }

                    sbText.Append("<tr style=" + this.excelHeader + ">");
                    for (int k = 0; k <= oDS.Tables[tabCount].Columns.Count - 1; k++)
                    {
                        String colname = oDS.Tables[tabCount].Columns[k].ColumnName.ToString();
                        if (!(colname == "UserId" || colname == "ParentId" || colname == "isExpanded" || colname == "indentationLevel"))
                        {

                            CLImport.TestMailImport objSecurity = new CLImport.TestMailImport();

                            // When colGroup mentions BRAND, BRANDALIAS, ITEMALIAS or ITEM, the
                            // text up to and including the first "~" is dropped from colname. That
                            // trimmed name is then used in the dash and colon tests below.
                            string strColGroup = colGroup;
                            if (!(colname.Contains('-') == true && colname.Contains('-') == true))
                            {
                                if ((strColGroup = colGroup) != null)
                                {
                                    if (strColGroup.Contains("BRAND") || strColGroup.Contains("BRANDALIAS") ||
                                   strColGroup.Contains("ITEMALIAS") || strColGroup.Contains("ITEM"))
                                    {
                                        if (colname.Contains("~"))
                                        {
                                            int ind = colname.IndexOf("~");
                                            string subStr;
                                            subStr = colname.Substring(ind + 1);
                                            colname = subStr;
                                        }
                                    }

                                }
                            }
                            // Header text comes from the untrimmed name. A name with one "-" and a
                            // ":", or with no "-" and a ":", shows the part 3 characters after the
                            // last ":" with ")" turned into a space, e.g. "NORTH: (TARGET)"
                            // becomes "TARGET ". A name with several "-" uses the same offset
                            // after the last "-". Other names show as they are.
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    String strColHeader;
                                    strColHeader = oDS.Tables[tabCount].Columns[k].ColumnName.ToString();
                                    if (strColHeader.IndexOf("-") >= 0)
                                    {
                                        if (colname.IndexOf('-') == colname.LastIndexOf('-'))
                                        {
                                            if (colname.Contains(':') == true)
                                            {

                                                sbText.Append("<td> " + strColHeader.Substring(strColHeader.LastIndexOf(':') + 3).Replace(')', ' ') + " </td>");
                                            }
                                            else
                                            {
                                                sbText.Append("<td> " + strColHeader + " </td>");
                                            }
                                        }
                                        else

                                            sbText.Append("<td> " + strColHeader.Substring(strColHeader.LastIndexOf('-') + 3).Replace(')', ' ') + " </td>");
                                    }
                                    else
                                        if (colname.Contains(':') == true)
                                    {
                                        sbText.Append("<td> " + strColHeader.Substring(strColHeader.LastIndexOf(':') + 3).Replace(')', ' ') + " </td>");
                                    }

                                    else
                                        sbText.Append("<td> " + strColHeader + " </td>");
                                }
                            }
                        }
                    }
                    sbText.Append("</tr>");
                }

                // Both callers in this class pass true for isColumnHeader and isSrno, so only the
                // block gated on both being true writes cells here; isFooter then stays false.
                for (int k = 0; k <= oDS.Tables[tabCount].Rows.Count - 1; k++)
                {
                    bool isFooter = false;
                    sbText.Append("<tr style = " + this.excelTD + ">");
                    for (int l = 0; l <= oDS.Tables[tabCount].Columns.Count - 1; l++)
                    {
                        if (!isFooter)
                        {
                            bool isNumericValue;
                            isNumericValue = this.IsNumeric(oDS.Tables[tabCount].Rows[k][l].ToString());

                            string salesSubTotal = "";

                            // Only reports titled with "SALES SUMMARY" look up a subtotal column
                            // named by Session["SalesSubTotal"]; this page's title doesn't, so
                            // salesSubTotal stays empty.
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                string subTotalIndex = (string)HttpContext.Current.Session["SalesSubTotal"];
                                if (subTotalIndex == null || subTotalIndex == "")
                                {
                                    salesSubTotal = "";
                                }
                                else
                                {
                                    salesSubTotal = oDS.Tables[tabCount].Rows[k][subTotalIndex].ToString();
                                }
                            }
                            #region Output Columns Code
                            string strCol1stColVal;
                            // The second column marks total rows, so every table needs at least
                            // two columns.
                            strCol1stColVal = oDS.Tables[tabCount].Rows[k][1].ToString();
                            if (isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    // Total rows use the total style. Whole numbers have the
                                    // two-decimal number format removed from the style, so 120
                                    // does not show as 120.00. Text cells have right alignment
                                    // swapped for left.
                                    if (salesSubTotal == "SUBTOTAL" || strCol1stColVal == "SUBTOTAL" || strCol1stColVal == "GRANDTOTAL")
                                    {
                                        if (isNumericValue)
                                        {
                                            if (oDS.Tables[tabCount].Rows[k][l].ToString().Contains('.'))
                                            {
                                                sbText.Append("<td style=" + this.excelTotal + ">" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sbText.Append("<td style=" + this.excelTotal.Replace("mso-number-format:0\\.00;", "") + ">" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {

                                            sbText.Append("<td style=" + this.excelTotal.Replace("right", "left") + ">" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                        }
                                    }
                                    else if (isNumericValue)
                                    {
                                        string strVal = oDS.Tables[tabCount].Rows[k][l].ToString();
                                        String strColum = oDS.Tables[tabCount].Columns[l].ColumnName.ToString();
                                        if (!(strColum == "UserId" || strColum == "ParentId" || strColum == "isExpanded" || strColum == "indentationLevel"))
                                        {
                                            if (oDS.Tables[tabCount].Rows[k][l].ToString().Contains('.'))
                                            {
                                                sbText.Append("<td >" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sbText.Append("<td >" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                            }
                                        }
                                    }
                                    else
                                        if (oDS.Tables[tabCount].Rows[k][l].ToString().IndexOf(":") >= 0)
                                    {
                                        if (oDS.Tables[tabCount].Rows[k][l].ToString().IndexOf(":") != 14
                                            && oDS.Tables[tabCount].Rows[k][l].ToString().IndexOf(":") != 15)
                                        {
                                            if (!oDS.Tables[tabCount].Rows[k][l].ToString().Contains(":{"))
                                            {
                                                sbText.Append("<td align=left>" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sbText.Append("<td align=left>" + oDS.Tables[tabCount].Rows[k][l].ToString().Substring(oDS.Tables[tabCount].Rows[k][l].ToString().IndexOf(":") + 1) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            sbText.Append("<td align=left>" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                        }
                                    }
                                    else
                                        if (oDS.Tables[tabCount].Rows[k][l].ToString().IndexOf("(") >= 0)
                                    {
                                        sbText.Append("<td align=left>" + oDS.Tables[tabCount].Rows[k][l].ToString().Substring(oDS.Tables[tabCount].Rows[k][l].ToString().IndexOf("(") + 1).Replace(')', ' ') + "</td>");
                                    }
                                    else
                                    {
                                        String strColum = oDS.Tables[tabCount].Columns[l].ColumnName.ToString();
                                        if (!(strColum == "UserId" || strColum == "ParentId" || strColum == "isExpanded" || strColum == "indentationLevel"))
                                        {
                                            sbText.Append("<td align=left>" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                        }
                                    }
                                }
                            }

                            if (isSrno && !isColumnHeader && oDS.Tables[tabCount].Columns[l].ColumnName != "GRANDTOTAL")
                            {
                                string dstStrData;
                                dstStrData = oDS.Tables[tabCount].Rows[k][l].ToString();
                                if (dstStrData == "GRANDTOTAL" || dstStrData == "AVAILABILITY")
                                    isFooter = true;
                                else
                                {
                                    sbText.Append("<td >" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                }
                            }

                            if (!isSrno)
                            {
                                if (isColumnHeader)
                                {
                                    if (oDS.Tables[tabCount].Columns[l].ColumnName != "SL")
                                        sbText.Append("<td >" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                }
                            }

                            // not 2 col, not column header, not SL and other
                            if (!isSrno && !isColumnHeader && oDS.Tables[tabCount].Columns[l].ColumnName != "SL" && oDS.Tables[tabCount].Columns[l].ColumnName != "GRANDTOTAL")
                            {

                                string dstStrData;
                                dstStrData = oDS.Tables[tabCount].Rows[k][l].ToString();
                                if (dstStrData == "GRANDTOTAL" || dstStrData == "AVAILABILITY")
                                    isFooter = true;
                                else
                                {
                                    sbText.Append("<td >" + oDS.Tables[tabCount].Rows[k][l].ToString() + "</td>");
                                }
                            }
                            #endregion
                        }
                    }
                    sbText.Append("</tr>");

                }
            }

            sbText.Append("</table>");
            HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (Exception ex)
        {

            exp.WriteToLog("DistributorWiseTargetVsAchievement.aspx.cs :Export_Master_Excel_TargetVsAchievement()", ex.ToString());
        }

        return (sbText.ToString());
    }
    #endregion

    /// <summary>
    /// Returns true when the text parses as an int or, failing that, as a double in the current
    /// culture: "12" and "12.5" are numeric, "" and "abc" are not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        int parsedInt;
        bool result = int.TryParse(NDays, out parsedInt);
        if (!result)
        {
            double parsedDouble;
            result = double.TryParse(NDays, out parsedDouble);
        }
        return result;
    }

    /// <summary>
    /// Each name maps to a label "lbl" + name and a data column named by the lowercased name, e.g.
    /// PerGrowth gives lblPerGrowth and column "pergrowth". The numeric values are not used.
    /// </summary>
    public enum TargetColumn
    {
        BRANCH = 0,
        TARGET = 1,
        ACHIEVED = 2,
        VARIANCE = 3,
        LYMTD = 4,
        PerGrowth = 5

    }
    /// <summary>
    /// Each filter change rebuilds the target list so it only offers targets matching the current
    /// filters.
    /// </summary>
    protected void ddlClassification_SelectedIndexChanged(object sender, EventArgs e)
    {
        GetTarget();
    }
    protected void ddlDistributionLevel_SelectedIndexChanged(object sender, EventArgs e)
    {
        GetTarget();
    }
    protected void ddlTargetOf_SelectedIndexChanged(object sender, EventArgs e)
    {
        GetTarget();
    }
    protected void ddlTargetType_SelectedIndexChanged(object sender, EventArgs e)
    {
        GetTarget();
    }
    protected void ddlUOM_SelectedIndexChanged(object sender, EventArgs e)
    {
        GetTarget();
    }
    protected void txtFromDt_TextChanged(object sender, EventArgs e)
    {
        GetTarget();
    }
    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {
        GetTarget();
    }

    /// <summary>
    /// Lists the hierarchy for the ListView. It starts from rows with a null ParentId and adds
    /// visible descendants in display order.
    /// </summary>
    private void BindData(DataSet dataSet)
    {
        List<DataRow> usersList = new List<DataRow>();
        string expr = "[ParentId] is null";
        DataRow[] rows = dataSet.Tables[0].Select(expr);
        List<DataRow> orderedRows = new List<DataRow>();
        BuildDataSetRecursive(rows, ref orderedRows, 0);
        lvOffices.DataSource = orderedRows;
        lvOffices.DataBind();
    }


    /// <summary>
    /// Pre-order walk. Each row is stamped with its depth and added, then, if expanded, its
    /// children (rows whose ParentId equals its UserId) are added one level deeper. For example,
    /// expanded root A with collapsed child B and child C gives A(0), B(1), C(1). Children come
    /// from Session["data"], so that must hold the same DataSet passed to BindData.
    /// </summary>
    private void BuildDataSetRecursive(IEnumerable<DataRow> inputRows, ref List<DataRow> outputRows, int indentationLevel)
    {
        DataSet dataSet = ((DataSet)(Session["data"]));
        foreach (var row in inputRows)
        {
            row["indentationLevel"] = indentationLevel;
            outputRows.Add(row);

            if (Convert.ToBoolean(row["isExpanded"]))
            {
                var users = dataSet.Tables[0].Select("ParentId = '" + row["UserId"] + "'");

                if (users.Length > 0)
                {
                    IEnumerable<DataRow> users2 = new List<DataRow>(users.Cast<DataRow>());
                    BuildDataSetRecursive(users2, ref outputRows, indentationLevel + 1);
                }
            }
        }
    }
    /// <summary>
    /// Fills one ListView row: the expand button argument, the indentation, the user name and one
    /// label per TargetColumn name. The display-name query runs once for every bound row.
    /// </summary>
    private void InitialiseOfficeRow(ListViewDataItem item)
    {
        DataRow row = (DataRow)item.DataItem;
        string strUserLabel = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select controlname from Reportcontrolmaster where controlid='SALESMAN'");

        LinkButton btn = (LinkButton)item.FindControl("lnkExpandCollapse");
        // The UserId stored here is what expandCollapse_Click uses to find the row again.
        btn.CommandArgument = Convert.ToString(row["UserId"]);
        if (Convert.ToBoolean(row["isExpanded"]))
        {
            // Only expanded rows set "-" here; collapsed rows keep the button text from the item
            // template.
            btn.Text = "-";
        }

        Literal literal;

        if (Convert.ToInt32(row["indentationLevel"]) > 0)
        {
            literal = (Literal)item.FindControl("litIndent");
            // Two non-breaking spaces per level, e.g. level 2 gives four.
            literal.Text = string.Concat(ArrayList.Repeat("&nbsp;&nbsp;", Convert.ToInt32(row["indentationLevel"])).ToArray());
        }

        Label Usr;
        Usr = (Label)item.FindControl("lblUser");
        // Reads the column named after the SALESMAN control's display name, the name a SALESMAN
        // column from the procedure gets in the generate step's renaming.
        Usr.Text = Convert.ToString(row[strUserLabel]);
        
        
        string[] names = Enum.GetNames(typeof(TargetColumn));
        for (int count = 0; count < names.Length; count++)
        {
            string colexpected = string.Format("{0}", names[count].ToLower());
            Label lbl = ((Label)item.FindControl(string.Format("lbl{0}", names[count])));
            // A missing column hides this row's branch cell and the list-level branch cell; this
            // happens for any TargetColumn name missing from the result.
            if (row.Table.Columns.Contains(colexpected))
            {

                lbl.Text = Convert.ToString(row[colexpected]);
                lbl.Visible = true;

            }
            else
            {
                item.FindControl("tdBranchData").Visible = false;
                lvOffices.FindControl("tdBranch").Visible = false;
            }
        }
    }

    /// <summary>
    /// Sets a row's expanded flag. Collapsing also collapses every descendant recursively, so a
    /// later expand shows only direct children. Expanding changes only the given row.
    /// </summary>
    private void SetExpandState(DataRow row, bool state, string UserId)
    {
        row["isExpanded"] = state;
        DataSet dataSet = ((DataSet)(Session["data"]));
        if (!state)
        {
            DataRow[] users;

            users = dataSet.Tables[0].Select("ParentId = '" + UserId + "'");
            foreach (var user in users)
            {
                SetExpandState(user, state, user["UserId"].ToString());
            }

        }
    }

    /// <summary>
    /// Toggles the clicked user's row in the session DataSet, updates the button text and rebinds
    /// the whole list from that DataSet.
    /// </summary>
    protected void expandCollapse_Click(object sender, EventArgs e)
    {
        LinkButton btn = (LinkButton)sender;
        string officeId = btn.CommandArgument;
        DataSet dataSet = ((DataSet)(Session["data"]));
        
        // The user id from the button is quoted into the filter; FirstOrDefault returns null when
        // no row matches.
        var row = dataSet.Tables[0]
            .Select("UserId = '" + officeId + "'")
            .FirstOrDefault();

        SetExpandState(row, !Convert.ToBoolean(row["isExpanded"]), officeId);
        dataSet.AcceptChanges();
        btn.Text = Convert.ToBoolean(row["isExpanded"]) ? "-" : "+";

        BindData(dataSet);
    }


    protected void lvOffices_ItemDataBound(object sender, ListViewItemEventArgs e)
    {
        // Only data items are initialised; other ListView item kinds have no DataRow behind them.
        if (e.Item is ListViewDataItem)
        {
            InitialiseOfficeRow((ListViewDataItem)e.Item);
        }
    }
    /// <summary>
    /// Runs a fixed stored procedure call with no command timeout and returns its DataSet. An
    /// OdbcException is swallowed, so failure yields an empty DataSet; other exceptions propagate
    /// after the finally closes the connection.
    /// </summary>
    public DataSet FillCombo()
    {
        DataSet dsResult = new DataSet();
        OdbcConnection Conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        String strQuery = "exec prTargetVsAchievement_New4SalesmanTarget '000000000000001','000000000000001',16,0";
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            Conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            OdbcDataAdapter cmdList = new OdbcDataAdapter(strQuery, Conn);
            cmdList.SelectCommand.CommandTimeout = 0;
            HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
            cmdList.Fill(dsResult);
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            Conn.Close();
        }
        catch (OdbcException)
        {
        }
        finally
        {
            if (Conn.State == System.Data.ConnectionState.Open)
            {
                Conn.Close();
            }
        }
        return dsResult;
    }
}
