/*
 * Lets a user pick a state or a branch, lists the distributors there that the logged-in user's
 * area mapping allows, and runs a stored procedure for the chosen distributors to show a report as
 * an HTML table. Page_Load fills the first dropdown, ddlState_SelectedIndexChanged fills the
 * distributor list, and btnGo_Click runs the procedure and keeps the DataSet and criteria text in
 * ViewState. btnExportToExcel_Click reads those back and writes them to a file that opens in a new
 * window. Export_Master_Report builds the HTML for both screen and file, and the IsHeader field
 * decides whether title rows are added. btnGo_Click also stores a timestamp key in Session, which
 * lnkBtnFavoutrite_Click reads to open the favourites page.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using System.Configuration;
using System.Security;

public class MarketSharePerformance : System.Web.UI.Page
{
    protected Label lblState;
    protected DropDownList ddlState;
    protected Label lblDistributor;
    protected ListBox lstDistributor;
    protected Button btnGo;
    protected Button btReset;
    protected ImageButton ImageButton1;
    protected Label lblErrorMsg;
    protected LinkButton lnkBtnFavoutrite;
    protected Label lblTable;
    protected HtmlForm frmMarketSharePerformance;

    private GenClass genClass = new GenClass();
    private Export export = new Export();
    /// <summary>
    /// Scratch SQL text, overwritten by each handler that runs a query.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Set from Session on every Page_Load, so the event handlers that run later in the same
    /// request see the current login id.
    /// </summary>
    string strLoginId = string.Empty;
    /// <summary>
    /// Built by btnGo_Click and carried to the export through ViewState, because page fields are
    /// reset on each request.
    /// </summary>
    string strCriteria = string.Empty;
    string dtTimeStamp = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {

        string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // Read on every request, postbacks included, because fields of a new page instance start
        // empty.
        strLoginId = (string)Session["LoginId"];

        // The dropdown is filled only on the first request; on postbacks view state restores its
        // items and selection.
        if (!Page.IsPostBack)
        {
            // The level name is looked up through the sequence number stored in the settings row
            // 'pdistributorstate', and is then used both as a column name and as a column-name
            // prefix.
            strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
            string levelStr = genClass.ReturnScaler(connectionString, strQuery);
            // With no level configured, the page stays up with an empty dropdown.
            if (levelStr == "")
            {
                return;
            }
            strQuery = "select Name from settings where id='LinkFilter'";
            string linkFilter = genClass.ReturnScaler(connectionString, strQuery);
            // An empty value or "STATE" filters by area level; any other value switches the
            // dropdown to branches from pdistributor.
            if (linkFilter == "" || linkFilter == "STATE")
            {
                lblState.Text = levelStr + " : ";
                // The level name is put straight into the SQL as identifiers. For example, "State"
                // gives select distinct StateID as ID, State as NAME ... where StateID is not null
                // order by State.
                strQuery = "select distinct " + levelStr + "ID as ID," + levelStr + " as NAME from AreaLevelMaster where " + levelStr + "ID is not null order by " + levelStr + "";
                DataSet ds = genClass.FillCombo(connectionString, "State", strQuery);
                ddlState.DataSource = ds;
                ddlState.DataTextField = "NAME";
                ddlState.DataValueField = "ID";
                ddlState.DataBind();
                // The placeholder sits at index 0; ddlState_SelectedIndexChanged treats index 0 as
                // no state filter.
                ddlState.Items.Insert(0, new ListItem("Select " + levelStr));
            }
            else
            {
                lblState.Text = "Branch : ";
                // Branch mode takes its ids and names from pdistributor, not from AreaLevelMaster.
                strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                DataSet dsBranch = genClass.FillCombo(connectionString, "Branch", strQuery);
                ddlState.DataSource = dsBranch;
                ddlState.DataTextField = "NAME";
                ddlState.DataValueField = "ID";
                ddlState.DataBind();
                ddlState.Items.Insert(0, new ListItem("Select Branch"));
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so that the value can sit inside a quoted SQL literal, for example
    /// O'Neil becomes O''Neil; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        if (value == null)
            return string.Empty;
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Rebuilds the distributor list each time the state changes, and reads LinkFilter again
    /// because the value from Page_Load is not kept between requests.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            string strDistributorQuery = string.Empty;
            // Inactive distributors get a " (Closed)" suffix, so an inactive "Acme" is shown as
            // "Acme (Closed)".
            strDistributorQuery = "select distributorid,case when isactive=1 then distributor else distributor + ' (Closed)' end as distributor from pdistributor ";
            // Index 0 is the placeholder, so this case adds only the user-area restriction further
            // down.
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string linkFilter = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                if (linkFilter == "" || linkFilter == "STATE")
                {
                    strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                    string strState = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    // If no level name is configured, no WHERE clause is added, and every
                    // distributor is listed.
                    if (strState != "")
                    {
                        // Keeps distributors in the chosen state whose areaid appears in
                        // AreaParentList rows whose AreaParentId contains, as a substring through
                        // LIKE '%id%', any UserAreaId mapped to the login id.
                        strDistributorQuery = strDistributorQuery + " where pdistributor." + strState + "ID = '" + EscapeSql(ddlState.SelectedValue) + "'  and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                    }
                }
                else
                {
                    // Same area restriction as the state branch, but matched on BranchID.
                    strDistributorQuery = strDistributorQuery + " where pdistributor.BranchID = '" + EscapeSql(ddlState.SelectedValue) + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
                }

            }
            else
            {
                strDistributorQuery = strDistributorQuery + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";
            }
            strDistributorQuery = strDistributorQuery + " order by distributor";

            // The list's text is the display name, including any "(Closed)" suffix, and its value
            // is distributorid; btnGo_Click reads both.
            DataSet ds = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strDistributorQuery);
            lstDistributor.DataSource = ds;
            lstDistributor.DataTextField = "distributor";
            lstDistributor.DataValueField = "distributorId";
            lstDistributor.DataBind();
        }
        catch (Exception Ex)
        {
            // On failure the list keeps its previous items and the user gets no message; the inner
            // exception's message is logged when there is one.
            export.WriteToLog("MarketSharePerformance.aspx.cs:In ddlState_SelectedIndexChanged() Function", Ex.InnerException != null ? Ex.InnerException.Message : Ex.Message);
        }

    }

    protected void btnGo_Click(object sender, EventArgs e)
    {

        // Clears any message left from an earlier run before the new result is decided.
        lblErrorMsg.Text = string.Empty;


        string strDistributor = string.Empty;
        string strDistributorName = string.Empty;
        string strDistributorId = string.Empty;
        Boolean flag = true;
        // The connection is not opened here; OdbcDataAdapter.Fill opens a closed connection for
        // the call and closes it again.
        OdbcConnection mycon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

        try
        {

            // Builds three comma lists from the selected items. For selected values D1 and D2
            // named A and B, they become "D1,D2", "'D1','D2'" and "A,B" once the trailing commas
            // are cut.
            foreach (ListItem lstItem in lstDistributor.Items)
            {
                if (lstItem.Selected)
                {
                    strDistributorId = strDistributorId + lstItem.Value + ",";
                    strDistributor = strDistributor + "'" + EscapeSql(lstItem.Value) + "',";
                    strDistributorName = strDistributorName + lstItem.Text + ",";
                }

            }

            // Any selection leaves a trailing comma on each list, so one character is cut from
            // each; with no selection, flag stops the query.
            if (strDistributor.Length > 0)
            {
                strDistributor = strDistributor.Substring(0, strDistributor.Length - 1);
                strDistributorName = strDistributorName.Substring(0, strDistributorName.Length - 1);
                strDistributorId = strDistributorId.Substring(0, strDistributorId.Length - 1);
                strCriteria = "Distributor : " + strDistributorName;
            }

            else
            { flag = false; }

            if (flag)
            {
                // ODBC binds the ? markers by position, so the two parameters must be added in
                // this order and their names do not matter. With QUOTED_IDENTIFIER OFF,
                // double-quoted text is read as string literals for the rest of the batch.
                strQuery = "set quoted_identifier off exec prMarketSharePerformance ?,?";
                DataSet ds = new DataSet();
                OdbcDataAdapter da = new OdbcDataAdapter(strQuery, mycon);
                da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
                // All the distributors travel as one string of quoted, comma-separated ids, such
                // as 'D1','D2'.
                da.SelectCommand.Parameters.AddWithValue("@Distributor", strDistributor);
                // A timeout of 0 lets the procedure run without a time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // IsHeader is still false on this request, so only the header and data
                        // rows are built and the title arguments do not appear.
                        string strTable = Export_Master_Report("Wall Bay Report", "Wall Bay Report", "Wall Bay Report", "", "", ds, true, true);
                        lblTable.Text = strTable;
                        // The DataSet round-trips in ViewState so that the export can rebuild the
                        // table without running the procedure again.
                        ViewState["dsMarketShare"] = ds;
                        ViewState["strCriteria"] = strCriteria;
                        // The key is UserId followed by the current time as year, three-letter
                        // month, day, 12-hour hour, minutes and seconds. Because hh is 12-hour, a
                        // morning and an evening run at the same clock reading give the same key.
                        dtTimeStamp = Convert.ToString((((string)Session["UserId"]) + (DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))));
                        Session["dtTimeStamp"] = dtTimeStamp;
                        // These Session entries are suffixed with the key so that each run keeps
                        // its own values; lnkBtnFavoutrite_Click reads ControlId back as the menu
                        // id.
                        Session["ControlId" + dtTimeStamp] = "579";
                        Session["fvrowGrp" + dtTimeStamp] = "";
                        Session["selection" + dtTimeStamp] = "DISTRIBUTORID :" + strDistributorId;
                    }
                    else
                    {
                        lblErrorMsg.Text = "Data not found";
                        // An empty result also clears the table from an earlier run.
                        lblTable.Text = string.Empty;
                    }

                }

                else
                {
                    // When no table comes back, the earlier table is left on screen.
                    lblErrorMsg.Text = "Data not found";
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select Distributor";
            }

        }
        catch (Exception Ex)
        {
            export.WriteToLog("MarketSharePerformance.aspx.cs:In btnGo_Click() Function", Ex.InnerException != null ? Ex.InnerException.Message : Ex.Message);
        }

    }

    protected void btnExportToExcel_Click(object sender, ImageClickEventArgs e)
    {

        try
        {
            string path = string.Empty;
            string temp = string.Empty;
            string ext = string.Empty;
            string Path1 = string.Empty;
            string oldExt = string.Empty;
            string saveAsType = string.Empty;
            DataSet ds = null;
            ext = "xls";

            // Both values come from the last successful btnGo_Click; before it, or after
            // btReset_Click, they are null.
            ds = (DataSet)this.ViewState["dsMarketShare"];
            strCriteria = (string)this.ViewState["strCriteria"];

            // The file name is UserName, "_MarketSharePerformanceReport_", a timestamp in the same
            // format as btnGo_Click's key, and ".xls"; Server.MapPath resolves it against the
            // current page's folder.
            path = (string)Session["UserName"] + "_MarketSharePerformanceReport_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + "." + ext;

            string strPath = string.Empty;
            strPath = Server.MapPath(path);
            // Deletes any file of the same name, so that AppendText below starts from an empty
            // file.
            if (File.Exists(strPath))
            {
                File.Delete(strPath);
            }
            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            // Turns on the title, "Generated on" and criteria rows, which the on-screen table in
            // btnGo_Click leaves out.
            IsHeader = true;
            string strTable = Export_Master_Report("Market Share Performance Report", "Market Share Performance Report", "Market Share Performance Report", "", strCriteria, ds, true, true);

            StreamWriter sw = File.AppendText(strPath);
            sw.WriteLine(strTable);
            sw.Close();
            // Session["IsExcel"] must be set; if it is missing, ToString throws and the catch
            // below logs the error after the HTML file has already been written.
            Boolean boolexcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (boolexcel == true)
            {
                genClass.SaveAsExcel(strPath);
            }

            // The popup opens the written file by the same relative path that was mapped above.
            string popupScript = "<script language=JavaScript>window.open('" + path + "','MarketSharePerformanceReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered once per request under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
            }
        }
        catch (Exception Ex)
        {
            export.WriteToLog("MarketSharePerformance.aspx.cs:In btnExportToExcel_Click() Function", Ex.InnerException != null ? Ex.InnerException.Message : Ex.Message);
        }

    }

    /// <summary>
    /// False on every new request; btnExportToExcel_Click sets it to true just before building the
    /// export, and Export_Master_Report reads it to add the extra header rows.
    /// </summary>
    private bool IsHeader = false;

    /// <summary>
    /// Renders every table of oDS as HTML. A column name containing "_" is split at the first
    /// underscore: the part before it becomes a group header spanning adjacent columns with the
    /// same prefix, and the part after it becomes the second-row label. Columns without "_" span
    /// both header rows. Both calls in this page pass true for isColumnHeader and isSrno.
    /// </summary>
    public string Export_Master_Report(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList TopRow = new ArrayList();
        ArrayList BottomRow = new ArrayList();
        StringBuilder sb = null;
        // CName is reused as the scratch variable for column names, so the value passed in is
        // discarded.
        CName = "";
        // ErrorLocation and ErrorPosition in Session record how far the method got.
        Session["ErrorLocation"] = "MarketSharePerformance , Export_Master_WallBayReport Function";
        Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";
        string prevName = "";
        string nextName = string.Empty;
        // N counts the columns in the current header group and groupEnd marks its last column;
        // counter and rowOffset track how many rows a data cell spans.
        int N = 0;
        int groupEnd = 0;
        int counter = 1;
        int rowOffset = 1;
        try
        {
            // Collects the distinct prefixes and full names of the underscore columns in
            // first-seen order. For columns Name, Q1_Sales, Q1_Share and Q2_Sales, TopRow is [Q1,
            // Q2] and BottomRow is [Q1_Sales, Q1_Share, Q2_Sales].
            for (int col = 0; col <= oDS.Tables[0].Columns.Count - 1; col++)
            {
                string colName = oDS.Tables[0].Columns[col].ColumnName.ToString();
                if (colName.Contains("_"))
                {
                    Boolean flagFirst = true;
                    Boolean flagTwo = true;
                    string strTopName, strBottomName;
                    // FirstString returns "" when the underscore is the first character.
                    strTopName = FirstString(colName);
                    strBottomName = colName;

                    if (TopRow.Count > 0)
                    {
                        for (int j = 0; j < TopRow.Count; j++)
                        {
                            string strTemp = (string)TopRow[j];
                            if (strTemp == strTopName)
                                flagFirst = false;
                        }

                        if (flagFirst == true)
                            TopRow.Add(strTopName);
                    }
                    else
                        if (TopRow.Count == 0)
                            TopRow.Add(strTopName);

                    if (BottomRow.Count > 0)
                    {
                        for (int j = 0; j < BottomRow.Count; j++)
                        {
                            string strTemp = (string)BottomRow[j];
                            if (strTemp == strBottomName)
                                flagTwo = false;
                        }

                        if (flagTwo == true)
                            BottomRow.Add(strBottomName);
                    }
                    else
                        if (BottomRow.Count == 0)
                            BottomRow.Add(strBottomName);
                }
            }

            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            sb = new StringBuilder();

            if (oDS.Tables.Count > 0)
            {

                Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                if (IsHeader)
                {
                    // colspan spans all columns of the first table, so each title row stretches
                    // across the report.
                    sb.Append("<table class='table'><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'>" + ReportTitle + "</TD></tr>");
                    sb.Append("<tr><td colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> Generated on " + DateTime.Now.ToString() + "</td></tr>");
                    sb.Append("<tr><td colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> " + Criteria + "</td></tr>");
                }
                // The header rows are built from the first table's columns even while a later
                // table is being rendered.
                for (int z = 0; z < oDS.Tables.Count; z++)
                {
                    int intColSpan = oDS.Tables[z].Columns.Count;

                    if (isColumnHeader == true)
                    {
                        if (IsHeader)
                        {
                            sb.Append("<tr><TD colspan=" + intColSpan + ">" + WC + "</tr>");
                        }

                        //table headers 
                        sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                        // Trace for Name, Q1_Sales, Q1_Share, Q2_Sales, Q2_Share: Name gives a
                        // rowspan-2 cell. Q1_Sales sets prevName to Q1 and N to 1. Q1_Share sees
                        // that the next prefix is Q2, so it writes Q1 with colspan 2 and resets.
                        // Q2 is then closed the same way at the last column.
                        for (int k = 0; k < oDS.Tables[0].Columns.Count; k++)
                        {
                            CName = oDS.Tables[0].Columns[k].ColumnName.ToString().Trim();
                            if (CName.IndexOf("_") == -1)
                            {
                                sb.Append("<td rowspan = 2>" + CName + "</td>  ");
                            }
                            else
                            {
                                if (k < oDS.Tables[0].Columns.Count - 1)
                                {
                                    nextName = oDS.Tables[0].Columns[k + 1].ColumnName.ToString().Trim();
                                }
                                else
                                {
                                    // "_" has an empty prefix, which never equals a non-empty
                                    // prevName, so a group running to the last column is closed
                                    // there.
                                    nextName = "_";
                                }

                                if (N == 0)
                                {
                                    if (CName.IndexOf("_") > 0)
                                    {
                                        prevName = CName.Substring(0, CName.IndexOf("_"));
                                    }
                                    N = N + 1;
                                }
                                else if (nextName.IndexOf("_") == -1 || nextName.Substring(0, nextName.IndexOf("_")) != prevName)
                                {
                                    groupEnd = 1;
                                    N = N + 1;
                                }
                                else { N = N + 1; }

                                if (groupEnd == 1)
                                {
                                    sb.Append("<td align=\"center\" colspan = " + N + "> " + prevName + "</td>  ");
                                    N = 0;
                                    groupEnd = 0;
                                }
                            }
                        }
                        sb.Append("</tr>");

                        sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;color: black;background-color: white;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;background-color: #F7F9FB'>");
                        // Second header row: for Q1_Sales it writes "Sales", the text after the
                        // first underscore. Columns without "_" get nothing here because their
                        // first-row cell already spans two rows.
                        for (int k = 0; k < oDS.Tables[0].Columns.Count; k++)
                        {
                            CName = oDS.Tables[0].Columns[k].ColumnName.ToString().Trim();
                            if (CName.IndexOf("_") > 0)
                            {
                                sb.Append("<td> " + CName.Substring(CName.IndexOf("_") + 1) + "</td>  ");
                            }
                        }
                        sb.Append("</tr>");

                        //table headers
                    }

                    for (int i = 0; i <= oDS.Tables[z].Rows.Count - 1; i++)
                    {
                        // LFlag becomes true at a GRANDTOTAL or AVAILABILITY cell in the modes
                        // without column headers, and the rest of that row is then skipped.
                        Boolean LFlag = false;
                        sb.Append("<tr class='TableCell'>");
                        for (int j = 0; j <= oDS.Tables[z].Columns.Count - 1; j++)
                        {
                            if (LFlag == false)
                            {
                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        // If the text contains ":", it is HTML-encoded unless it
                                        // contains ":{", in which case only the text after the
                                        // first colon is written. When the colon is at index 14 or
                                        // 15, the raw text is written.
                                        if (oDS.Tables[z].Rows[i][j].ToString().IndexOf(":") >= 0)
                                        {
                                            if (oDS.Tables[z].Rows[i][j].ToString().IndexOf(":") != 14 && oDS.Tables[z].Rows[i][j].ToString().IndexOf(":") != 15)
                                            {
                                                if (!oDS.Tables[z].Rows[i][j].ToString().Contains(":{"))
                                                {
                                                    sb.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[z].Rows[i][j].ToString()) + "</td>");
                                                }

                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[z].Rows[i][j].ToString().Substring(oDS.Tables[z].Rows[i][j].ToString().IndexOf(":") + 1) + "</td>");

                                                }

                                            }
                                            else
                                                sb.Append("<td align=left>" + oDS.Tables[z].Rows[i][j].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            // Text without a colon but with "}" is written from
                                            // after the first "}".
                                            if (oDS.Tables[z].Rows[i][j].ToString().IndexOf("}") >= 0)
                                            {
                                                sb.Append("<td align=left>" + oDS.Tables[z].Rows[i][j].ToString().Substring(oDS.Tables[z].Rows[i][j].ToString().IndexOf("}") + 1) + "</td>");
                                            }
                                            else
                                            {
                                                // Merges repeated values down a column j > 0 while
                                                // rows keep the same value in column 1. For column-1
                                                // values A, A, B and column j values x, x, y, row 0
                                                // gets rowspan 2, row 1's cell is skipped, and row 2
                                                // gets a plain cell.
                                                while (i < oDS.Tables[z].Rows.Count - 1 && oDS.Tables[z].Rows.Count > i + rowOffset && j > 0 && oDS.Tables[z].Rows[i][1].ToString() == oDS.Tables[z].Rows[i + rowOffset][1].ToString() && oDS.Tables[z].Rows[i][j].ToString() == oDS.Tables[z].Rows[i + rowOffset][j].ToString())
                                                {
                                                    if (i == 0)
                                                        counter = counter + 1;
                                                    else if (i > 0 && oDS.Tables[z].Rows[i][1].ToString() != oDS.Tables[z].Rows[i - 1][1].ToString())
                                                        counter = counter + 1;

                                                    rowOffset = rowOffset + 1;
                                                }

                                                // A cell equal to the one above it, with the same
                                                // column-1 value, is skipped because the rowspan
                                                // written for an earlier row already covers it.
                                                if (!(i > 0 && j > 0 && oDS.Tables[z].Rows[i][1].ToString() == oDS.Tables[z].Rows[i - 1][1].ToString() && oDS.Tables[z].Rows[i][j].ToString() == oDS.Tables[z].Rows[i - 1][j].ToString()))
                                                {
                                                    if (j > 0 && counter > 1)
                                                    {
                                                        sb.Append("<td align=left rowspan= \"" + counter + "\" >" + oDS.Tables[z].Rows[i][j].ToString() + "</td>");
                                                        // counter and rowOffset are reset after each spanned
                                                        // cell so that the next run of rows starts counting
                                                        // again from 1.
                                                        counter = 1;
                                                        rowOffset = 1;
                                                    }
                                                    else
                                                        sb.Append("<td align=left>" + oDS.Tables[z].Rows[i][j].ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }

                                // Used when no column header is written: the GRANDTOTAL column is
                                // left out, and a cell reading GRANDTOTAL or AVAILABILITY ends the
                                // row.
                                if (isSrno == true && isColumnHeader == false && oDS.Tables[z].Columns[j].ColumnName != "GRANDTOTAL")
                                {

                                    string cellText = oDS.Tables[z].Rows[i][j].ToString();
                                    if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                                        LFlag = true;
                                    else
                                        sb.Append("<td >" + oDS.Tables[z].Rows[i][j].ToString() + "</td>");
                                }

                                // Both modes without the serial number leave out the SL column.
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true && oDS.Tables[z].Columns[j].ColumnName != "SL")
                                        sb.Append("<td >" + oDS.Tables[z].Rows[i][j].ToString() + "</td>");
                                }
                                if (isSrno == false && isColumnHeader == false && oDS.Tables[z].Columns[j].ColumnName != "SL" && oDS.Tables[z].Columns[j].ColumnName != "GRANDTOTAL")
                                {

                                    string cellText = oDS.Tables[z].Rows[i][j].ToString();
                                    if (cellText == "GRANDTOTAL" || cellText == "AVAILABILITY")
                                        LFlag = true;
                                    else
                                        sb.Append("<td >" + oDS.Tables[z].Rows[i][j].ToString() + "</td>");
                                }
                            }
                        }
                        sb.Append("</tr>");
                    }
                }
                sb.Append("</table>");
                Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("MarketSharePerformance.aspx.cs:In Export_Master_Report() Function", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
        }
        return sb.ToString();
    }


    /// <summary>
    /// Returns the text before the first underscore, for example "Q1" for "Q1_Sales"; it returns ""
    /// when there is no underscore or the underscore is at index 0.
    /// </summary>
    public static string FirstString(string name)
    {
        int length = name.Length;
        int position = name.IndexOf("_");
        if (position > 0)
            return name.Substring(0, position);
        else
            return "";
    }

    protected void btReset_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        // Selects the placeholder again and empties the distributor list, so a new state has to be
        // chosen before distributors reappear.
        ddlState.SelectedIndex = 0;
        lstDistributor.Items.Clear();
        lblTable.Text = string.Empty;

        // Clearing these means that an export after a reset has no DataSet to render.
        ViewState["strCriteria"] = null;
        ViewState["dsMarketShare"] = null;

    }

    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        // The timestamp key saved by btnGo_Click finds that run's ControlId, which is "579" after
        // a successful run.
        dtTimeStamp = (string)Session["dtTimeStamp"];
        string MenuId = (string)Session["ControlId" + dtTimeStamp];
        string strReportName = "Market Share Performance Report" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")));
        // selection and ReportHead are each passed as two single-quote characters, and ID carries
        // the timestamp key so that the favourites page can reach the same Session entries.
        string strTempWindow = "AddFavouriteReport.aspx?ControlId=" + MenuId + "&RptTitle=" + strReportName + " &selection=''" + "&ReportHead=''" + "&ID=" + dtTimeStamp;
        String popUp = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + strTempWindow + "\";mywin.focus();</script>";
        // Response.Write puts the script ahead of the page markup in the response.
        Response.Write(popUp);
    }
}
