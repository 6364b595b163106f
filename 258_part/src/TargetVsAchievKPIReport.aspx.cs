/*
 * Renders a target-versus-achievement report as an HTML table and offers it as a spreadsheet file
 * or a text download. Page_Load reads the login and area ids from the session and fills the filter
 * drop-downs on first load. On every request it flattens a per-user role XML file into lbNodes and
 * enables the export buttons whose permission names appear there. Filter changes call GetTarget,
 * which narrows the target drop-down. btnGenerate_Click runs the stored procedure, cleans tagged
 * column names and cell values, renders the table into Label4 and stores the DataSet in
 * Session["ds"]. Paging and both exports read that DataSet, so they depend on a prior generate.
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
using System.Xml;

public partial class TargetVsAchievKPIReport : System.Web.UI.Page
{
    #region FormControls
    /// <summary>
    /// Shared helper used throughout: ReturnScaler supplies single lookup values, FillCombo
    /// supplies drop-down data and getPageHeading supplies the report heading.
    /// </summary>
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Page-level connection, opened only on first load in Page_Load and closed in its finally
    /// block; the report itself runs on its own connection in btnGenerate_Click.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    CustomerClass cmCust = new CustomerClass();
    Report rpt = new Report();
    /// <summary>
    /// Text summary of the chosen filters, appended to by GetTarget; page fields are rebuilt on
    /// each request, so it only ever holds the current request's text.
    /// </summary>
    String Criteria = "";
    Export exp = new Export();
    string strQuery = "";
    /// <summary>
    /// SQL list fragment read from settings on first load and spliced into the classification
    /// query's NOT IN clause by fillCombo.
    /// </summary>
    string strGrpAppNotIn = "";
    OdbcCommand cm;
    string strConn;
    /// <summary>
    /// Scratch values the navigation handlers use to compute Session["Pages"].
    /// </summary>
    int Oldds, PageCount;
    string strLoginId, strLoginAreaId;
    string strUOM = "";
    /// <summary>
    /// Inline style strings loaded from the session by fetchExcelCss, each already wrapped in
    /// double quotes so they can follow "style=" directly.
    /// </summary>
    string excelHeader, excelTitle, excelTD, excelTotal, excelMainHeader, excelTable;
    string colGroup;


    #endregion
    /// <summary>
    /// Runs on every request; only the first load fills the combos, but the role-based button
    /// enabling and the no-cache headers are applied on postbacks too.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Read on every request because page fields do not survive postbacks; both ids are
            // later passed to the stored procedure, with null sent as an empty string.
            strLoginId = (string)Session["LoginId"];
            
            strLoginAreaId = (string)Session["UserAreaID"];
            lblMsg.Text = "";
            // On postbacks the drop-downs keep their items and selections from view state, and
            // rebinding them here would discard the user's choices.
            if (!Page.IsPostBack)
            {

                // Must run before fillCombo, because fillCombo builds its classification query
                // from strGrpAppNotIn.
                strQuery = "Select id from settings where name='GroupApplicabilityNotIn'";
                strGrpAppNotIn = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                
                fillCombo();
                // Export buttons and grid navigators stay hidden until a report has been
                // generated.
                navigatorSetting(false);

                con.Open();
               
            }
            // Each login id has its own role file under treeimgs, named <loginId>RoleAccess.XML.
            string strFilePath = Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML");
            XmlTextReader reader = new XmlTextReader(strFilePath);
            // Whitespace-only nodes are skipped so they never become list entries, and a null
            // XmlResolver keeps external DTDs and entities from being fetched while loading.
            reader.WhitespaceHandling = WhitespaceHandling.None;
            reader.XmlResolver = null;
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            reader.Close();

            // Select the root element.
            XmlNode root = doc.DocumentElement;

            // Add the element and all its children to the list.
            AddWithChildren(root, 1);
            // Each list entry is compared with exact permission strings. A match only sets
            // Enabled; visibility is still controlled by navigatorSetting and the generate and
            // reset handlers.
            foreach (ListItem strItemName in lbNodes.Items)
            {
                switch (strItemName.ToString())
                {
                    case ("Target - ExportToExcel"):
                        {
                            Export.Enabled = true;
                            break;
                        }
                    case ("Target - ExportToText"):
                        {
                            Text.Enabled = true;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            // An expiry in the past plus no-cache makes the browser fetch the page again instead
            // of showing a stale report from its cache.
            Response.Buffer = true; 
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d); 
            Response.Expires = 0; 
            Response.CacheControl= "no-cache";
        }
        catch (OdbcException Ex)
        {
            // Only ODBC errors are logged and swallowed here; other exceptions, such as a missing
            // role file, leave Page_Load.
            exp.WriteToLog("TargetMaster.aspx.cs :Page_Load()", Ex.ToString());
        }
        finally
        {
            // Runs whether or not this request opened the connection, so the page-level connection
            // is never left open.
            if (con.State == ConnectionState.Open) { con.Close(); }
        }
    }


    /// <summary>
    /// Pre-order, depth-first walk. Element nodes have a null Value, so only text-bearing nodes are
    /// added. For example, &lt;Menu&gt;&lt;Item&gt;Target - ExportToExcel&lt;/Item&gt;&lt;/Menu&gt;
    /// adds the single entry "Target - ExportToExcel".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {

        // Add the value of the node to the list.
        if (xnod.Value != null)
        {
            string strNodeValue = xnod.Value;
            lbNodes.Items.Add(strNodeValue);
        }
        // Recursively add the children of the element.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                // Children are visited through the sibling chain in document order, each one level
                // deeper.
                for (XmlNode subnode = xnod.FirstChild; subnode != null; subnode = subnode.NextSibling)
                    AddWithChildren(subnode, intLevel + 1);
            }
        }

    }
    /// <summary>
    /// fill values in Combobox and Listbox
    /// </summary>
    private void fillCombo()
    {
        
        // Fixed ids tie each row to a control: 1 for DISTRIBUTOR, 2 for SALESMAN and 3 for PARTY,
        // with display names from REPORTCONTROLMASTER sorted by name. The combo is disabled at
        // index 0, so GetTarget never applies a TargetOf filter.
        ddlTargetOf.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select 1 as id,controlname as name from REPORTCONTROLMASTER where controlid='DISTRIBUTOR' union select 2 as id,controlname as name from REPORTCONTROLMASTER where controlid='SALESMAN' union select 3 as id,controlname as name from REPORTCONTROLMASTER where controlid='PARTY' order by name");
        ddlTargetOf.DataTextField = "Name";
        ddlTargetOf.DataValueField = "id";
        ddlTargetOf.DataBind();
        ddlTargetOf.SelectedIndex = 0;
        ddlTargetOf.Enabled = false;

        // Group ids applicable to items serve as both value and display text, and DISTINCT removes
        // the duplicates the join produces.
        strQuery="SELECT distinct SUBGROUPMASTER.GroupId as Id, SUBGROUPMASTER.GroupId as Name FROM SUBGROUPMASTER, GROUPAPPLICABILITY where Applicable = 'item' and  SUBGROUPMASTER.GroupId= GROUPAPPLICABILITY.GroupId";
        if (strGrpAppNotIn != "")
        {
            // The settings value is inserted verbatim inside the parentheses, so it must already
            // be a valid SQL list, for example quoted ids separated by commas.
            strQuery += " and GROUPAPPLICABILITY.GroupId not in (" + strGrpAppNotIn + ")";
        }
        strQuery += " order by name";
        ddlClassification.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",  strQuery);
        ddlClassification.DataTextField = "Name";
        ddlClassification.DataValueField = "id";
        ddlClassification.DataBind();
        // "Total" at index 0 is the no-filter choice; GetTarget skips the classification clause
        // whenever index 0 is selected.
        ddlClassification.Items.Insert(0, "Total");
        

        ddlUOM.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Id as Id, UOMDescription as Name FROM UOMMASTER order by name");
        ddlUOM.DataTextField = "Name";
        ddlUOM.DataValueField = "id";
        ddlUOM.DataBind();
        // Index 0 is a placeholder here too, and GetTarget treats it as no UOM filter.
        ddlUOM.Items.Insert(0, "Select UOM");

        ddlTargetType.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT Id as Id, Name as Name FROM SUBGROUPMASTER WHERE GROUPID='TARGETTYPE' order by name");
        ddlTargetType.DataTextField = "Name";
        ddlTargetType.DataValueField = "id";
        ddlTargetType.DataBind();
        ddlTargetType.Items.Insert(0, "Select TargetType");

        
        // The initial target list holds only targets with TargetOf '1' that have detail rows;
        // GetTarget later replaces it with a filtered list.
        ddlTargetName.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT distinct TargetMaster.Id as ID,TargetMaster.Name FROM TargetMaster, TargetDetails where targetMaster.id=TargetDetails.TargetMasterId and targetof='1' group by TargetMaster.Id,TargetMaster.Name order by name ");
        ddlTargetName.DataTextField = "Name";
        ddlTargetName.DataValueField = "id";
        ddlTargetName.DataBind();
        ddlTargetName.Items.Insert(0, "Select Target");
    }

    /// <summary>
    /// Builds one " and ..." clause per filled-in filter and rebinds the target drop-down. For
    /// example, UOM id 5 and target type 7 give "...where
    /// targetMaster.id=TargetDetails.TargetMasterId and TargetMaster.UOM = '5' and
    /// TargetMaster.TargetType = '7' group by ...".
    /// </summary>
    private void GetTarget()
    {
        String strSQLQuery = "";

        if (txtFromDt.Text != "")
        {
            // Doubling single quotes keeps the typed text inside its SQL literal; the date text is
            // passed as typed, and the database parses it.
            strSQLQuery = strSQLQuery + " and TargetDetails.FromDate>='" + txtFromDt.Text.Replace("'", "''") + "' ";
            Criteria = Criteria + txtFromDt.Text + " Between FromDate and ToDate,";
        }
        if (txtToDt.Text != "")
        {
            strSQLQuery = strSQLQuery + " and TargetDetails.ToDate<='" + txtToDt.Text.Replace("'", "''") + "' ";
            Criteria = Criteria + txtFromDt.Text + " Between FromDate and ToDate,";
        }

        // Index 0 of each drop-down is a placeholder entry, so only a real selection adds a
        // clause.
        if (ddlDistributionLevel.SelectedIndex != 0)
        {
            strSQLQuery = strSQLQuery + " and TargetMaster.DistributionLevel = '" + ddlDistributionLevel.SelectedValue.Replace("'", "''") + "'";
            Criteria = Criteria + "DistributionLevel type = " + ddlDistributionLevel.SelectedItem.Text + ",";
        }
        if (ddlTargetOf.SelectedIndex != 0)
        {
            strSQLQuery = strSQLQuery + " and TargetMaster.TargetOf = '" + ddlTargetOf.SelectedValue.Replace("'", "''") + "' ";
            Criteria = Criteria + "TargetOf type = " + ddlTargetOf.SelectedItem.Text + ",";
        }
        if (ddlUOM.SelectedIndex != 0)
        {
            strSQLQuery = strSQLQuery + " and TargetMaster.UOM = '" + ddlUOM.SelectedValue.Replace("'", "''") + "' ";
            Criteria = Criteria + "TargetOf type = " + ddlUOM.SelectedItem.Text + ",";
        }
        if (ddlClassification.SelectedIndex != 0)
        {
            strSQLQuery = strSQLQuery + " and TargetMaster.Classification = '" + ddlClassification.SelectedValue.Replace("'", "''") + "' ";
            Criteria = Criteria + "TargetOf type = " + ddlClassification.SelectedItem.Text + ",";
        }
        if (ddlTargetType.SelectedIndex != 0)
        {
            strSQLQuery = strSQLQuery + " and TargetMaster.TargetType = '" + ddlTargetType.SelectedValue.Replace("'", "''") + "' ";
            Criteria = Criteria + "TargetOf type = " + ddlTargetType.SelectedItem.Text + ",";
        }
        
        // Each collected clause starts with " and", which lets them follow the join condition
        // directly.
        strSQLQuery = "SELECT distinct TargetMaster.Id as ID,TargetMaster.Name FROM TargetMaster, TargetDetails where targetMaster.id=TargetDetails.TargetMasterId " + strSQLQuery ;
        strSQLQuery += "  group by TargetMaster.Id,TargetMaster.Name order by name ";
        ddlTargetName.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "",strSQLQuery );
        ddlTargetName.DataTextField = "Name";
        ddlTargetName.DataValueField = "id";
        ddlTargetName.DataBind();
        // DataBind replaced every item, so the placeholder is re-added and any earlier target
        // selection is lost.
        ddlTargetName.Items.Insert(0, "Select Target");
    }
    /// <summary>
    /// method Bind Grid.
    /// </summary>
    private void BindGrid()
    {
        // The grid always binds to the DataSet stored by the last generate; before any generate,
        // Session["ds"] is null.
        dgReportGrid.DataSource = (DataSet)Session["ds"];
        dgReportGrid.DataBind();

    }

    /// <summary>
    /// method Header Settings
    /// </summary>
    /// <param name="bVal"></param>
    private void navigatorSetting(bool bVal)
    {
        // Shows or hides the three grid navigators and both export buttons together.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }
    /// <summary>
    /// export data to text
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Text_Click(object sender, EventArgs e)
    {
        // Streams the last generated DataSet as a text attachment with a fixed file name.
        string strPath = "TargetVsAchievementKPI.txt";
        string ReportTitle="Target Vs Achievement";
        string strExten = "text";
        Export objExport = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strPath);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strExten;
        string szContents = "";
        szContents = objExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"],
                                   ReportTitle,
                                   "",
                                   "",
                                   "",
                                   (DataSet)Session["ds"], true, true);
        Response.Write(szContents);
        // Ends the response so only the exported text reaches the browser, not the page markup.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// export to excel
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Export_Click(object sender, EventArgs e)
    {
        string fileName = string.Empty;
        string strAbsoFile = string.Empty;
        string strExe = string.Empty;

        Session["ErrorLocation"] = "Error in TargetVsAchievKPIReport.aspx.cs :Export_Click()";
        Session["ErrorPosition"] = "Before Export_Click()";
        try
        {
            // Uses the DataSet saved by btnGenerate_Click, together with the UOM text and criteria
            // stored in the session at the same time.
            DataSet dsExport = (DataSet)Session["ds"];
            Export objExport = new Export();

            // The extension comes from the session in lower case. The file name is the user name,
            // "_TargetVsAchievementKPI_" and a timestamp in yyyyMMMddhhmmss format (abbreviated
            // month, 12-hour clock), followed by that extension.
            strExe = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            fileName = (string)Session["UserName"] + "_TargetVsAchievementKPI_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExe;

            string szExcelContents = string.Empty;

            // Produces the same HTML markup that btnGenerate_Click puts on screen.
            szExcelContents = Export_Master_Excel_TargetVsAchievement(ConfigurationSettings.AppSettings["CompName"],
                                                 cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0),
                                                 (string)Session["TargetMasterCriteria"],
                                                 "Target : " + ddlTargetName.SelectedItem.ToString(),
                                                 "Output In: " + (string)Session["strUOM"],
                                                 dsExport, true, true);


            Session["ErrorPosition"] = "After calling Export_Click()";
            // The file is written into the page's folder, then opened in a new browser window by a
            // startup script. The IsStartupScriptRegistered check registers that script only once
            // per request.
            strAbsoFile = Server.MapPath(fileName);
            objExport.AddExcelObject(strAbsoFile, szExcelContents, strExe);
            string strOpenWindow = "<script language=JavaScript>window.open('" + fileName + "','TargetVsAchievementKPI','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strOpenWindow);
            }

            Export.Visible = true;
            Text.Visible = true;

        }
        catch (Exception Ex)
        {
            // Any failure is logged and swallowed, so no file opens and the user gets no message.
            exp.WriteToLog("TargetVsAchievKPIReport.aspx.cs :Export_Click()", Ex.ToString());
        }

    }

    
    /// <summary>
    /// navigation in grid 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        // CommandArgument must be a boxed int holding the target page index. Session["Pages"]
        // becomes page count times the rows shown on this page; for example, 5 pages with 20 rows
        // shown gives 100.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SchMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["SchMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// navigation in grid 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        // Same paging logic as dgRightNav_Command.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SchMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["SchMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// navigation in grid
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        // Same paging logic as dgRightNav_Command.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SchMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["SchMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["SchMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// reset panel values
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        // Resets every filter to its placeholder, but the target list keeps whatever GetTarget
        // last bound.
        ddlTargetName.SelectedIndex = 0;
        txtAreaID.Text = "";
        txtFromDt.Text = "";
        txtToDt.Text = "";
        ddlDistributionLevel.SelectedIndex = 0;
        ddlTargetOf.SelectedIndex = 0;
        ddlClassification.SelectedIndex = 0;
        ddlUOM.SelectedIndex = 0;
        ddlTargetType.SelectedIndex = 0;
        // Binding a null source empties the grid.
        dgReportGrid.DataSource = null;
        dgReportGrid.DataBind();

        navigatorSetting(false);
        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;
    }


    /// <summary>
    /// view selected report
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // Runs the report on its own connection, independent of the page-level one.
        string strCon = ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection cn = new OdbcConnection(strCon);
        cn.Open();
        OdbcCommand cmd = new OdbcCommand();
        DataSet ds = new DataSet();
        string strSql = "";


        // ODBC binds '?' markers by position, not by name, so the parameters must stay in this
        // order: login, area, target, then row/column choice.
        strSql = "  exec prTargetVsAchivement_RetailKPI ?,?,?,?";
        cmd.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
        cmd.Parameters.AddWithValue("@AreaId", strLoginAreaId ?? "");
        cmd.Parameters.AddWithValue("@TargetId", ddlTargetName.SelectedValue.ToString());
        cmd.Parameters.AddWithValue("@RowCol", rdoRowCol.SelectedValue.ToString());
        
        cmd.Connection = cn;
        cmd.CommandText = strSql;
        // A timeout of 0 lets the stored procedure run without a time limit.
        cmd.CommandTimeout = 0;
        OdbcDataAdapter da = new OdbcDataAdapter();
        da.SelectCommand = cmd;

        string GeneratedOn;
        GeneratedOn = DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
        // The generation time is recorded before the query runs.
        Session["GeneratedOnDateTime"] = GeneratedOn;
        da.Fill(ds);

        int iCols, iRows;
        int iHeaderRow;
        iCols = 0; iRows = 0; iHeaderRow = 0;
        if (ds.Tables.Count > 0)
        {
            iCols = ds.Tables[0].Columns.Count;
            iRows = ds.Tables[0].Rows.Count;
            string strName;
            // Renames each result column. First it looks up a display name in Reportcontrolmaster.
            // The tag-stripping branches below work from the original name, so when they apply
            // their result replaces that display name.
            for (int iLoop = 0; iLoop < iCols; iLoop++)
            {
                strName = ds.Tables[0].Columns[iLoop].ColumnName.ToString();
                int iBStart = 0; int iBEnd = 0;


                OdbcCommand cmdTemp = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", cn);
                cmdTemp.Parameters.AddWithValue("@controlid", strName);
                string strTempVar = (string)cmdTemp.ExecuteScalar();
                if (strTempVar != null)
                {
                    ds.Tables[0].Columns[iLoop].ColumnName = strTempVar;
                }


                // A leading brace tag is removed from the name, for example "{X}Qty" becomes
                // "Qty". Replace removes every occurrence of that same tag.
                if (strName.StartsWith("{"))
                {
                    string strBracketVal="";
                    iBEnd = strName.IndexOf("}");
                    iBStart = strName.IndexOf("{");
                    strBracketVal = strName.Substring(iBStart, iBEnd + 1 - iBStart);
                    strName = strName.Replace(strBracketVal, "");
                    ds.Tables[0].Columns[iLoop].ColumnName = strName;
                }
                if ((strName.IndexOf(":{") > 0) && (strName.LastIndexOf(":") == 0))
                {

                    iBStart = strName.IndexOf(":");
                    string strrVar = strName.Substring((iBStart + 1));
                    strName = strrVar;

                    strrVar = strName.Replace(strName.Substring(strName.IndexOf(":{") + 1, 4), "");
                    strName = strrVar;


                    ds.Tables[0].Columns[iLoop].ColumnName = strrVar;

                }
                else if (strName.IndexOf(":{") >= 0)
                {
                    String strBrackets = "";

                    while (strName.IndexOf(":{") >= 0)
                    {
                        iBEnd = strName.IndexOf("}");
                        iBStart = strName.IndexOf(":{");
                        strBrackets = strName.Substring(iBStart, iBEnd + 1 - iBStart);
                        strName = strName.Replace(strBrackets, "-");

                        if (strName.IndexOf("-") == 0)
                        {
                            iBStart = strName.IndexOf("-");
                            strBrackets = strName.Substring(iBStart + 1);
                            strName = strBrackets;
                        }
                    }
                    ds.Tables[0].Columns[iLoop].ColumnName = strName;
                }
            }

        }
        Session["ErrorPosition"] = "Before AcceptChanges()";

        // Any cell containing "{" keeps only the text after its first "}", so "{3}North" becomes
        // "North" and any text before the brace is also lost.
        for (int iRLoop = 0; iRLoop < iRows; iRLoop++)
        {
            for (int iCLoop = 0; iCLoop < iCols; iCLoop++)
            {

                string strCellVal = ds.Tables[0].Rows[iRLoop].ItemArray.GetValue(iCLoop).ToString();

                if (strCellVal.IndexOf("{") >= 0)
                {
                    int iEnd = strCellVal.IndexOf("}");
                    string strTempVal = strCellVal.Substring(iEnd + 1);

                    strCellVal = strTempVal;
                    ds.Tables[0].Rows[iRLoop][iCLoop] = strCellVal;
                }
                // iHeaderRow is 0, so this checks the first column of each row. An empty value
                // writes "UNKNOWN" into a column that must be named CHALAN; otherwise the DataRow
                // indexer throws.
                if (Convert.ToString(ds.Tables[0].Rows[iRLoop].ItemArray.GetValue(iHeaderRow)) == "")
                {
                    string Chln = "UNKNOWN";
                    DataRow d = ds.Tables[0].Rows[iRLoop];
                    d["CHALAN"] = Chln;
                    d.AcceptChanges();
                    ds.Tables[0].Rows[iRLoop].ItemArray.SetValue(Chln, 3);
                    ds.Tables[0].AcceptChanges();
                }
            }
        }
        // Marks the edited names and values as unchanged rows.
        if (ds.Tables.Count > 0) { ds.Tables[0].AcceptChanges(); }
        
        // Looks up the UOM description of the chosen target; it appears in the "Output In:" line
        // of both the screen and the file export.
        strQuery = "select uomdescription from uommaster where id in ( select uom from targetmaster where id='" + ddlTargetName.SelectedValue.ToString().Replace("'", "''") +  "')";
        strUOM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"],strQuery);
        // The renderer reads Session["rowCol"] to decide whether to draw the grouped header row,
        // so it must be set before the call below.
        Session["rowCol"] = rdoRowCol.SelectedValue.ToString();
        Session["strUOM"] = strUOM;
        // The report is shown as raw HTML table markup in a label, not through dgReportGrid.
        Label4.Text = Export_Master_Excel_TargetVsAchievement(ConfigurationSettings.AppSettings["CompName"],
                                                 cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0),
                                                 (string)Session["TargetMasterCriteria"],
                                                 "Target : " + ddlTargetName.SelectedItem.ToString() ,
                                                 "Output In: " + strUOM,
                                                 ds, true, true);
        // Saved for the text and spreadsheet exports and for grid paging.
        Session["ds"] = ds;

        Export.Visible = true;
        Text.Visible = true;
        cn.Close();
    }
    #region Excel Export
  
    /// <summary>
    /// internal variables initialise
    /// </summary>
    private void fetchExcelCss()
    {
        // String concatenation turns a missing session value into "\"\"". A value such as
        // font-weight:bold becomes "\"font-weight:bold\"", ready for style=.
        excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }


    /// <summary>
    /// generate report in excel
    /// </summary>
    /// <param name="CName"></param>
    /// <param name="ReportTitle"></param>
    /// <param name="Control"></param>
    /// <param name="WC"></param>
    /// <param name="Criteria"></param>
    /// <param name="oDS"></param>
    /// <param name="isColumnHeader"></param>
    /// <param name="isSrno"></param>
    /// <returns></returns>
    public String Export_Master_Excel_TargetVsAchievement(String CName, String ReportTitle, String Control, String WC, String Criteria, DataSet oDS, Boolean isColumnHeader, Boolean isSrno)
    {
        // The style fields must be loaded first, because every row appended below uses them.
        fetchExcelCss();
        System.Text.StringBuilder objStrBuild = null;
        CName = "";
        System.Web.HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
        System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
        try
        {
            objStrBuild = new System.Text.StringBuilder();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // Opens an outer table and a nested title table whose cells span as many columns as
            // the first DataTable has. All titles pass through HtmlEncode.
            objStrBuild.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString()  + ">" + HttpUtility.HtmlEncode(ReportTitle));
            for (int iLoop = 0; iLoop < oDS.Tables.Count; iLoop++)
            {
                int iCols = oDS.Tables[iLoop].Columns.Count;
                if (isColumnHeader == true)
                {
                    objStrBuild.Append("</TD></tr>");
                    objStrBuild.Append("<tr><TD colspan=" + iCols + " style=" + excelMainHeader.ToString() + ">" + HttpUtility.HtmlEncode(Control));
                    objStrBuild.Append("</TD></tr>");
                    objStrBuild.Append("<tr><TD colspan=" + iCols + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(WC));
                    objStrBuild.Append("</TD></tr>");
                    objStrBuild.Append("<tr><TD colspan=" + iCols + " style=" + excelTitle.ToString() + ">" + HttpUtility.HtmlEncode(Criteria));
                    objStrBuild.Append("</TD></tr></table>");

                    objStrBuild.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                    // Row/column choice "0" adds a grouped header row. The first three columns
                    // share one blank cell. From column 3 on, each name containing ':' starts a
                    // three-column group labelled with the text before the ':', or with the
                    // current month and year when that text is "__". The j += 2 step plus the loop
                    // increment jumps to the next group, so columns 3 to 5 get one cell and column
                    // 6 is checked next. Three fixed 3-wide cells close the row.
                    if ((string)Session["rowCol"] == "0")
                    {
                        objStrBuild.Append("<tr style=" + excelHeader.ToString() + ">");

                        objStrBuild.Append("<td colspan='3'>" + " " + "</td>");

                        for (int j = 3; j <= oDS.Tables[iLoop].Columns.Count - 1; j++)
                        {
                            string strColName;
                            strColName = oDS.Tables[iLoop].Columns[j].ColumnName.ToString();
                            if (strColName.Contains(":"))
                            {
                                if ((strColName.Substring(0, strColName.IndexOf(':'))) == "__")
                                {
                                    objStrBuild.Append("<td colspan='3'>" + " " + DateTime.Now.Date.ToString("MMM-yyyy") + " " + "</td>");
                                }
                                else
                                {
                                    objStrBuild.Append("<td colspan='3'>" + " " + HttpUtility.HtmlEncode(strColName.Substring(0, strColName.IndexOf(':')) + " ") + "</td>");
                                }
                                j = j + 2;
                            }
                        }

                        objStrBuild.Append("<td colspan='3'>" + " " + "Active Outlets"+"-Nos" + " " + "</td>");
                        objStrBuild.Append("<td colspan='3'>" + " " + "Bill Productivtiy"+"-Nos" + " " + "</td>");
                        objStrBuild.Append("<td colspan='3'>" + " " + "LPPC" + ""+ "(TLSD)" + " " + "</td>");

                        objStrBuild.Append("</tr>");
                    }
                    objStrBuild.Append("<tr style=" + excelHeader.ToString() + ">");
                    // One header cell per column. The conditions test strColName, which may be
                    // trimmed at '~', but each label is built from the untrimmed name in sBCol.
                    for (int j = 0; j <= oDS.Tables[iLoop].Columns.Count - 1; j++)
                    {
                        string strColName;
                        strColName = oDS.Tables[iLoop].Columns[j].ColumnName.ToString();
                        int iCrol = 0;
                        CLImport.TestMailImport tmImport = new CLImport.TestMailImport();
                        // This holds whenever the name has no '-'. In that case, if colGroup names
                        // a brand or item grouping, a name like "X~Name" is shortened to "Name".
                        if (!strColName.Contains("-") || !(strColName.Contains("-")))
                        {
                            if (colGroup != null)
                            {
                                if ((colGroup.Contains("BRAND") || (colGroup.Contains("BRANDALIAS") || (colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM")))))
                                {
                                    if (strColName.Contains("~"))
                                    {
                                        iCrol = strColName.IndexOf("~");
                                        string strrVar = strColName.Substring(iCrol + 1);
                                        strColName = strrVar;
                                    }
                                }
                            }
                        }

                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {
                                string sBCol;
                                sBCol = oDS.Tables[iLoop].Columns[j].ColumnName.ToString();

                                // A single '-' keeps the whole name, unless the name has a ':', in
                                // which case the label starts three characters past the last ':'.
                                // With several '-', the label starts three characters past the
                                // last '-': "Jan-Sales-(%Ach)" gives "Ach)", then ')' becomes a
                                // space.
                                if (sBCol.IndexOf("-") >= 0)
                                {
                                    if (strColName.IndexOf('-') == strColName.LastIndexOf('-'))
                                    {
                                        if (strColName.Contains(":"))
                                        {
                                            objStrBuild.Append("<td>" + " " + HttpUtility.HtmlEncode(sBCol.Substring(sBCol.LastIndexOf(':') + 3).Replace(')', ' ')) + " " + "</td>");
                                        }
                                        else
                                        {
                                            objStrBuild.Append("<td>" + " " + HttpUtility.HtmlEncode(sBCol) + " " + "</td>");
                                        }
                                    }
                                    else
                                    {
                                        objStrBuild.Append("<td>" + " " + HttpUtility.HtmlEncode(sBCol.Substring(sBCol.LastIndexOf('-') + 3).Replace(')', ' ')) + " " + "</td>");
                                    }

                                }
                                else if (strColName.Contains(":"))
                                {
                                    objStrBuild.Append("<td>" + " " + HttpUtility.HtmlEncode(sBCol.Substring(sBCol.LastIndexOf(':') + 3).Replace(')', ' ')) + " " + "</td>");
                                }
                                else
                                {

                                    objStrBuild.Append("<td>" + " " + HttpUtility.HtmlEncode(sBCol) + " " + "</td>");
                                }
                            }
                        }
                    }
                    objStrBuild.Append("</tr>");
                }

                // Both callers in this class pass isSrno and isColumnHeader as true, so the first
                // branch below formats their cells. A row counts as a total row when column 1
                // reads SUBTOTAL or GRANDTOTAL, which requires the table to have at least two
                // columns.
                for (int iRLoop = 0; iRLoop <= oDS.Tables[iLoop].Rows.Count - 1; iRLoop++)
                {
                    bool isColTotal = false;
                    objStrBuild.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int iCLoop = 0; iCLoop <= oDS.Tables[iLoop].Columns.Count - 1; iCLoop++)
                    {

                        if (isColTotal != true)
                        {
                            bool IsNum = IsNumeric(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString());
                            string strSubTotVal = "";

                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                string strSubTotCol = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                if ((strSubTotCol == null) || (strSubTotCol == ""))
                                {
                                    strSubTotVal = "";
                                }
                                else
                                {
                                    strSubTotVal = oDS.Tables[iLoop].Rows[iRLoop][strSubTotCol].ToString();
                                }
                            }
                            string strFirstCol = oDS.Tables[iLoop].Rows[iRLoop][1].ToString();
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {

                                    if (strSubTotVal == "SUBTOTAL" || strFirstCol == "SUBTOTAL" || strFirstCol == "GRANDTOTAL")
                                    {
                                        // In total rows, whole numbers have the two-decimal number
                                        // format removed from the style, and text has its
                                        // alignment switched from right to left.
                                        if (IsNum == true)
                                        {
                                            if (oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().Contains("."))
                                            {
                                                objStrBuild.Append("<td style=" + excelTotal.ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                objStrBuild.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            objStrBuild.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                                        }
                                    }
                                    else if (IsNum == true)
                                    {
                                        if (oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().Contains("."))
                                        {
                                            objStrBuild.Append("<td " + ">" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                                        }
                                        else
                                        {
                                            objStrBuild.Append("<td " + ">" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().IndexOf(":") >= 0)
                                    {

                                        // A text value whose first ':' is at index 14 or 15 is
                                        // shown whole. Other values show the part after the first
                                        // ':' only when they contain ":{".
                                        if ((oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().IndexOf(":") != 14) && (oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().IndexOf(":") != 15))
                                        {
                                            if (!(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().Contains(":{")))
                                            {
                                                objStrBuild.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                objStrBuild.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().Substring(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().IndexOf(":") + 1)) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            objStrBuild.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().IndexOf("(") >= 0)
                                    {

                                        // For text containing "(", the part after the first "(" is
                                        // shown with ')' turned into spaces, so "North (N1)"
                                        // becomes "N1 ".
                                        objStrBuild.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().Substring(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString().IndexOf("(") + 1).Replace(')', ' ')) + "</td>");
                                    }
                                    else
                                    {
                                        objStrBuild.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                                    }
                                }
                            }
                            // Applies only when isColumnHeader is false. A cell reading GRANDTOTAL
                            // or AVAILABILITY sets isColTotal, and every later cell in that row is
                            // then skipped.
                            if (isSrno == true && isColumnHeader == false && oDS.Tables[iLoop].Columns[iCLoop].ColumnName != "GRANDTOTAL")
                            {
                                string strColGroup = oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString();

                                if (strColGroup == "GRANDTOTAL" || strColGroup == "AVAILABILITY")
                                {
                                    isColTotal = true;
                                }
                                else
                                {
                                    objStrBuild.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                                }
                            }

                            // With isSrno false, the SL column is left out of each row.
                            if (isSrno == false && isColumnHeader == true && oDS.Tables[iLoop].Columns[iCLoop].ColumnName != "SL")
                            {
                                objStrBuild.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                            }
                            if (isSrno == false && isColumnHeader == false && oDS.Tables[iLoop].Columns[iCLoop].ColumnName != "SL" && oDS.Tables[iLoop].Columns[iCLoop].ColumnName != "GRANDTOTAL")
                            {
                                string strColGroup = oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString();
                                if (strColGroup == "GRANDTOTAL" || strColGroup == "AVAILABILITY")
                                {
                                    isColTotal = true;
                                }
                                else
                                {
                                    objStrBuild.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[iLoop].Rows[iRLoop][iCLoop].ToString()) + "</td>");
                                }
                            }

                        }
                    }
                    objStrBuild.Append("</tr>");
                }
            }
            objStrBuild.Append("</table>");

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
        }
        catch (OdbcException)
        {
        }
        return (objStrBuild.ToString());
    }
    #endregion


    /// <summary>
    /// Tries an integer parse, then a double parse, both in the current culture. "12" and "12.5"
    /// count as numeric; an empty string and "abc" do not.
    /// </summary>
    private bool IsNumeric(String NDays)
    {
        bool bIsNum;
        int result;

        // Try parsing in the current culture
        bIsNum = int.TryParse(NDays, out result);

        if (!bIsNum)
        {
            //do a double float check
            double diresult;
            bIsNum = double.TryParse(NDays, out diresult);
        }
        return (bIsNum);

    }
    /// <summary>
    /// Each filter-change handler below reruns GetTarget, which rebuilds the target list from all
    /// current filters, not only the one that changed.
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
}
