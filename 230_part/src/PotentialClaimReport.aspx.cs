/*
 * Produces a potential-claim report by running prSelsalixPotentialClaim, writing the result to a
 * server file (.xls or .csv) and opening that file in a popup window. The first load fills the
 * state, year and month lists; btnGetSPR_Click then lists scheme name prefixes, and picking one
 * fills the scheme checkbox list used by btnPotential_Click. Each live run is logged with
 * InsertRecentReport as a quoted argument string. When the page is opened with DisplayRecent, that
 * stored string is read back, parsed by ParseStoredParameters and replayed. The handlers share one
 * OdbcConnection per request, each opening it and closing it in finally, and the latest result is
 * kept in Session["dsReport"] for the paging handlers.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.Odbc;

public partial class PotentialClaimReport : System.Web.UI.Page
{
    String strLoginId = String.Empty;
    string strConn = String.Empty;
    GenClass cmGen = new GenClass();
    DataSet dsResult = new DataSet();
    Export exp = new Export();
    DataSet oDS = new DataSet();
    string execStmt = String.Empty;
    string execStmtCriteria = String.Empty;
    string RecentReportParameter = String.Empty;
    string strQuery = String.Empty;
    /// <summary>
    /// Created in Page_Load on every request but opened only inside the handlers that query.
    /// </summary>
    OdbcConnection odbcConn = null;
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        odbcConn = new OdbcConnection(strConn);
        strLoginId = (string)Session["LoginId"];
        try
        {
            if (!this.Page.IsPostBack)
            {
                // The settings row 'pdistributorstate' gives a sequence number, and the level name
                // at that number becomes a column-name prefix. For a level named X, the next query
                // reads XID and X from AreaLevelMaster.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string strState = cmGen.ReturnScaler(strConn, strQuery);
                // With the setting blank, the state list stays empty and only the message is
                // shown.
                if (strState == "")
                {
                    lblErrorMsg.Text = "Required settings are blank.";
                }
                else
                {
                    lblState.Text = strState + " : ";
                    strQuery = "select distinct "+ strState + "ID as ID,"+strState+" as NAME from AreaLevelMaster where " + strState + "ID is not null order by "+strState;
                    DataSet oStateDs = cmGen.FillCombo(strConn, "Satte", strQuery);

                    ddlState.DataSource = oStateDs;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                }
                navigatorSetting(false);

                strQuery = "select distinct Year from pdate order by Year";

                ddlYear.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlYear.DataTextField = "Year";
                ddlYear.DataValueField = "Year";
                ddlYear.DataBind();
                // The year value must match a Year row in pdate. The month below uses the unpadded
                // month number, for example "3" for March.
                ddlYear.SelectedValue = DateTime.Now.Year.ToString();

                strQuery = "select distinct month,monthname,monthnameorder from pdate order by monthnameorder";
                ddlMonth.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
                ddlMonth.DataTextField = "monthname";
                ddlMonth.DataValueField = "month";
                ddlMonth.DataBind();
                ddlMonth.SelectedValue = DateTime.Now.Month.ToString();

                // Only the text after the last underscore is used as the record key, so "abc_42"
                // looks up "42". If several rows come back, the last one's criteria and parameter
                // win.
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    OdbcDataReader ReportRd = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    while (ReportRd.Read())
                    {
                        lblRecentCriteria.Text = ReportRd["criteria"].ToString();
                        RecentReportParameter = ReportRd["parameter"].ToString();
                    }
                    ReportRd.Close();
                    // Called directly rather than by a click; RecentReportParameter is now set, so
                    // the handler replays the stored arguments and needs no scheme checked.
                    btnPotential_Click(sender, e);
                }
                
            }
        }
        catch (Exception ex)
        {
            // Errors are only logged, so the user sees a page that may be partly filled.
            exp.WriteToLog("PotentialClaimReport.aspx.cs :Page_Load()", ex.ToString());

        }
    }
    /// <summary>
    /// Splits a saved argument string back into its values. Each value must be quoted with ' or ",
    /// values are separated by commas or whitespace, and a doubled quote of the same kind stands
    /// for one literal quote. For example, 'ab''c', "x" gives ab'c and x. An unquoted token or a
    /// missing closing quote throws FormatException, and an empty string gives an empty array.
    /// </summary>
    private static string[] ParseStoredParameters(string parameter)
    {
        var values = new System.Collections.Generic.List<string>();
        int i = 0;
        while (i < parameter.Length)
        {
            char c = parameter[i];
            if (char.IsWhiteSpace(c) || c == ',') { i++; continue; }
            if (c != '\'' && c != '"')
                throw new FormatException("Unexpected report parameter format.");
            var sb = new System.Text.StringBuilder();
            i++;
            while (true)
            {
                if (i >= parameter.Length)
                    throw new FormatException("Unexpected report parameter format.");
                if (parameter[i] == c)
                {
                    // A doubled quote is one literal character; a single one closes the value.
                    if (i + 1 < parameter.Length && parameter[i + 1] == c) { sb.Append(c); i += 2; continue; }
                    i++;
                    break;
                }
                sb.Append(parameter[i]);
                i++;
            }
            values.Add(sb.ToString());
        }
        return values.ToArray();
    }

    private static OdbcDataAdapter CreateStoredAdapter(string prefix, string parameter, OdbcConnection conn)
    {
        string[] values = ParseStoredParameters(parameter);
        OdbcDataAdapter adapter = new OdbcDataAdapter(prefix + string.Join(", ", values.Select(v => "?")), conn);
        for (int i = 0; i < values.Length; i++)
        {
            adapter.SelectCommand.Parameters.AddWithValue("@p" + i, values[i]);
        }
        return adapter;
    }

    /// <summary>
    /// The first of the month plus one month minus one day gives, for example, 29 Feb 2024 for any
    /// date in February 2024.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        var firstDayOfMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
        return firstDayOfMonth.AddMonths(1).AddDays(-1);
    }
    protected void btnPotential_Click(object sender, EventArgs e)
    {
        string strSummary = "";
        string strScheme = "";
        lblErrorMsg.Text = string.Empty;
        try
        {
            // The summary flag chooses both the procedure's third argument and the base name of
            // the export file.
            if (chkSummary.Checked)
            {
                strSummary = "1";
                Session["strCSVName"] = "SelsalixPotentialClaimSummary";
            }
            else
            {
                strSummary = "0";
                Session["strCSVName"] = "SelsalixPotentialClaim";
            }
            foreach (ListItem chkitem in chkScheme.Items)
            {
                if (chkitem.Selected)
                {
                    // Each checked value is single-quoted with its inner quotes doubled, and the
                    // trailing comma is removed below. For example, A and B'C become 'A','B''C'.
                    strScheme = strScheme + "'" + chkitem.Value.Replace("'", "''") + "',";
                }
            }
            if (strScheme.Length > 0)
            {
                strScheme = strScheme.Substring(0, strScheme.Length - 1);
            }
            // A scheme must be checked unless a recent report is being replayed.
            if (strScheme.Length > 0 || RecentReportParameter != "")
            {
                // SelectedItem.ToString() returns the month's display text, so fDate looks like
                // 01-March-2024 and DateTime.Parse reads it under the current culture. tDate
                // becomes 2024-03-31 for that month.
                string fDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
                DateTime ddateParameter = LastDayOfMonthFromDateTime(DateTime.Parse(fDate.ToString()));
                string tDate = ddateParameter.ToString("yyyy-MM-dd");

                OdbcDataAdapter oda = new OdbcDataAdapter();
                odbcConn.Open();
                // RecentReportParameter is set only during the first load in Page_Load, so a
                // postback click always takes the live branch.
                if (RecentReportParameter != "")
                {
                    // The replay uses the stored arguments as saved and ignores the current
                    // control selections.
                    oda = CreateStoredAdapter("SET QUOTED_IDENTIFIER OFF EXEC [prSelsalixPotentialClaim] ", RecentReportParameter, odbcConn);
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    // This text is what gets stored for a later replay, so every value must stay
                    // parseable by ParseStoredParameters. The scheme list already contains single
                    // quotes, so it is wrapped in double quotes with any inner double quotes
                    // doubled.
                    execStmt = "'" + (strLoginId ?? "").Replace("'", "''") + "', '" + ddlState.SelectedValue.Replace("'", "''") + "','" + strSummary + "','" + fDate.Replace("'", "''") + "','" + tDate + "','0',\"" + strScheme.Replace("\"", "\"\"") + "\"";
                    execStmtCriteria = "STATE:" + ddlState.SelectedItem.Text;

                    Session["ProcedureName"] = "prSelsalixPotentialClaim";
                    // A missing SubMenu throws here, and the catch below only logs the error.
                    string strSubMenu = Session["SubMenu"].ToString();
                    cmGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + strSubMenu, execStmt, execStmtCriteria, "");

                    // The live run binds the same values as parameters. The sixth argument is
                    // fixed at '0' here, while the CSV export passes '1'.
                    oda = new OdbcDataAdapter("SET QUOTED_IDENTIFIER OFF EXEC prSelsalixPotentialClaim ?, ?, ?, ?, ?, '0', ?", odbcConn);
                    oda.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                    oda.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue);
                    oda.SelectCommand.Parameters.AddWithValue("@Summary", strSummary);
                    oda.SelectCommand.Parameters.AddWithValue("@FromDate", fDate);
                    oda.SelectCommand.Parameters.AddWithValue("@ToDate", tDate);
                    oda.SelectCommand.Parameters.AddWithValue("@Scheme", strScheme);
                }
                dgReportGrid.CurrentPageIndex = 0;
                // A timeout of 0 means the command waits with no time limit.
                oda.SelectCommand.CommandTimeout = 0;
                oda.Fill(dsResult);
                Session["dsReport"] = dsResult;

                string strHeader = "";
                string strFileName = string.Empty;
                string strInclPath = string.Empty;
                string strWindow = string.Empty;
                // The name combines the user, the report base name and a timestamp, and MapPath
                // places the file in the page's folder so the popup can open it by a relative
                // name.
                strFileName = (string)Session["UserName"] + "_" + (string)Session["strCSVName"] + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                strInclPath = Server.MapPath(strFileName);
                // Any existing file is removed first, because AppendText would otherwise add to
                // it.
                if (File.Exists(strInclPath))
                {
                    File.Delete(strInclPath);
                }

                // The two calls differ only in the "Summary" caption argument.
                if (strSummary == "1")
                { strHeader = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), (string)Session["DistMasterCriteria"], "Summary", "", dsResult, true, true); }
                else
                { strHeader = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), (string)Session["DistMasterCriteria"], "", "", dsResult, true, true); }

                StreamWriter wrData = File.AppendText(strInclPath);
                wrData.WriteLine(strHeader);
                wrData.Close();
                // Session["IsExcel"] must hold "True" or "False"; a missing value throws and is
                // logged by the catch below.
                bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (isExcel == true)
                {
                    cmGen.SaveAsExcel(strInclPath);
                }
                strWindow = "<script language=JavaScript>window.open('" + strFileName + "','PotentialClaim','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The fixed key lets the popup script be registered only once per response.
                if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strWindow);
                }

            }
            else
            {
                lblErrorMsg.Text = "Please select scheme.";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PotentialClaimReport.aspx.cs :btnPotential_Click()", ex.ToString());
        }
        finally
        {
            if (odbcConn.State == ConnectionState.Open)
                odbcConn.Close();
        }
    }
    /// <summary>
    /// Builds the same procedure call as btnPotential_Click but writes comma-separated text. It
    /// passes '1' and an empty scheme list, so no scheme needs to be checked.
    /// </summary>
    protected void btnCSV_Click(object sender, EventArgs e)
    {
        String strValue = "";
        String strFile = String.Empty;
        String strPath = String.Empty;
        string strWindow = String.Empty;
        string strSummary = "";
        try
        {
            if (chkSummary.Checked)
            {
                strSummary = "1";
                Session["strCSVName"] = "SelsalixPotentialClaimSummary";
            }
            else
            {
                strSummary = "0";
                Session["strCSVName"] = "SelsalixPotentialClaim";
            }
            string fDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            DateTime ddateParameter = LastDayOfMonthFromDateTime(DateTime.Parse(fDate.ToString()));
            string tDate = ddateParameter.ToString("yyyy-MM-dd");

            OdbcDataAdapter oda = new OdbcDataAdapter();
            odbcConn.Open();
            if (RecentReportParameter != "")
            {
                oda = CreateStoredAdapter("EXEC [prSelsalixPotentialClaim] ", RecentReportParameter, odbcConn);
            }
            else
            {
                lblRecentCriteria.Text = "";
                // Saved for replay with an empty final value, so it parses into seven values just
                // like the Excel path.
                execStmt = "'" + (strLoginId ?? "").Replace("'", "''") + "', '" + ddlState.SelectedValue.Replace("'", "''") + "','" + strSummary + "','" + fDate.Replace("'", "''") + "','" + tDate + "','1',''";
                execStmtCriteria = "STATE:" + ddlState.SelectedItem.Text;

                Session["ProcedureName"] = "prSelsalixPotentialClaim";
                string strSubMenu = Session["SubMenu"].ToString();
                cmGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + strSubMenu, execStmt, execStmtCriteria, "");

                oda = new OdbcDataAdapter("EXEC prSelsalixPotentialClaim ?, ?, ?, ?, ?, '1', ''", odbcConn);
                oda.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
                oda.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue);
                oda.SelectCommand.Parameters.AddWithValue("@Summary", strSummary);
                oda.SelectCommand.Parameters.AddWithValue("@FromDate", fDate);
                oda.SelectCommand.Parameters.AddWithValue("@ToDate", tDate);
            }
            dgReportGrid.CurrentPageIndex = 0;
            oda.SelectCommand.CommandTimeout = 0;
            oda.Fill(dsResult);
            Session["dsReport"] = dsResult;

            strFile = (string)Session["UserName"] + "_" + (string)Session["strCSVName"] + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            strPath = Server.MapPath(strFile);
            // The append flag is false, so a file with the same name is overwritten.
            StreamWriter wrData = new StreamWriter(strPath, false);
            // Reads back the set stored just above; only its first table is exported.
            DataSet oDS = (DataSet)Session["dsReport"];
            strValue = "";
            for (int I = 0; I < oDS.Tables[0].Columns.Count; I++)
            {
                // The header row is the column names joined by commas.
                strValue = strValue + oDS.Tables[0].Columns[I].ColumnName + ",";
            }
            if (strValue.Length > 0)
            {
                strValue = strValue.Substring(0, strValue.Length - 1);
                wrData.Write(strValue);
                wrData.Write(wrData.NewLine);
            }
            foreach (DataRow dr in oDS.Tables[0].Rows)
            {
                strValue = "";
                for (int I = 0; I < oDS.Tables[0].Columns.Count; I++)
                {
                    // Each value is wrapped in double quotes. For example, a row holding A and 5
                    // is written as "A","5".
                    strValue = strValue + "\"" + dr[I].ToString() + "\",";
                }
                if (strValue.Length > 0)
                {
                    strValue = strValue.Substring(0, strValue.Length - 1);
                    wrData.Write(strValue);
                    wrData.Write(wrData.NewLine);
                }
            }
            wrData.Close();
            
            strWindow = "<script language=JavaScript>window.open('" + strFile + "','PotentialClaimReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strWindow);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PotentialClaimReport.aspx.cs :btnCSV_Click()", ex.ToString());
        }
    }

    #region "Grid Binding And Navigations"
    private void navigatorSetting(Boolean bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// The three pager handlers are identical: each sets the page and rebinds the DataGrid to the
    /// first table of the stored result.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }
    #endregion

    /// <summary>
    /// Fills the scheme checkboxes with schemes whose name part before ';' equals the chosen SPR.
    /// The schemes must belong to the state's areas, end within the chosen month, and be neither
    /// validated nor group schemes. Only OdbcException is caught, so a date parse error propagates.
    /// </summary>
    protected void ddlSPR_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            lblErrorMsg.Text = "";
            // Clears rows left from an earlier fill on this request's DataSet.
            oDS.Clear();
            odbcConn.Open();
            OdbcDataAdapter cmd;

            String FromDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            DateTime dMonthEndDate = LastDayOfMonthFromDateTime(DateTime.Parse(FromDate.ToString()));
            string ToDate = dMonthEndDate.ToString("yyyy-MM-dd");

            string QryClaimScheme = "";
            // SUBSTRING starting at 0 with length charindex returns the text before ';'. For
            // "ABC;2", charindex is 4, so the result is "ABC". The markers bind in order: state,
            // from date, to date, SPR.
            QryClaimScheme = "Select SCHEMEMASTER.ID,SCHEMEMASTER.Name from SCHEMEMASTER,(select Areaid from dbo.AreaParentList where AreaParentId like ('%' + ? + '%')) as Area where SchemeArea like '%' + Area.Areaid + '%' and ToDate >= ? and ToDate <= ? and case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end = ? and ValidatedOn is null and isnull(groupscheme,'false') <> 1";
            cmd = new OdbcDataAdapter(QryClaimScheme, odbcConn);
            cmd.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue);
            cmd.SelectCommand.Parameters.AddWithValue("@FromDate", FromDate);
            cmd.SelectCommand.Parameters.AddWithValue("@ToDate", ToDate);
            cmd.SelectCommand.Parameters.AddWithValue("@SPR", ddlSPR.SelectedValue);
            cmd.SelectCommand.CommandTimeout = 0;
            cmd.Fill(oDS, "SCHEMEMASTER");
            cmd.Dispose();
            oDS.AcceptChanges();
            odbcConn.Close();
            Session["ErrorPosition"] = "After Checking CheckBox In SchemeRevert Page";

            chkScheme.DataSource = oDS.Tables["SCHEMEMASTER"];
            chkScheme.DataTextField = "Name";
            chkScheme.DataValueField = "Id";
            chkScheme.DataBind();
            // Shows the select-all box unchecked, so it matches the freshly bound list in which
            // nothing is selected.
            chkAllScheme.Visible = true;
            chkAllScheme.Checked = false;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PotentialClaimReport ASPX.CS, ddlSPR_SelectedIndexChanged Function", ex.ToString());
        }
        finally
        {
            if (odbcConn.State == ConnectionState.Open)
                odbcConn.Close();
        }
    }

    /// <summary>
    /// Reveals the SPR list, the scheme list and the report button. It then lists distinct scheme
    /// name prefixes for the state and month, using the same filters as
    /// ddlSPR_SelectedIndexChanged.
    /// </summary>
    protected void btnGetSPR_Click(object sender, EventArgs e)
    {
        ddlSPR.Visible = true;
        chkScheme.Visible = true;
        btnPotential.Visible = true;
        lblErrorMsg.Text = "";

        // The date is parsed outside the try block, so a parse failure here is not caught by this
        // handler.
        String FromDate = "01-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
        DateTime dMonthEndDate = LastDayOfMonthFromDateTime(DateTime.Parse(FromDate.ToString()));
        string ToDate = dMonthEndDate.ToString("yyyy-MM-dd");

        lblErrorMsg.Text = "";
        chkScheme.Items.Clear();
        chkAllScheme.Checked = false;
        try
        {
            odbcConn.Open();
            strQuery = "SELECT distinct case when charindex(';',Schememaster.Name) > 0 then SUBSTRING(Schememaster.Name,0,charindex(';',Schememaster.Name)) else Schememaster.Name end as Name FROM SCHEMEMASTER,(select Areaid from dbo.AreaParentList where AreaParentId like ('%' + ? + '%')) as Area where SchemeArea like '%' + Area.Areaid + '%' and ToDate >= ? and ToDate <= ? and ValidatedOn is Null and isnull(groupscheme,'false') <> 1 order by name";
            DataSet Ds = new DataSet();
            OdbcDataAdapter oda = new OdbcDataAdapter(strQuery, odbcConn);
            oda.SelectCommand.Parameters.AddWithValue("@State", ddlState.SelectedValue);
            oda.SelectCommand.Parameters.AddWithValue("@FromDate", FromDate);
            oda.SelectCommand.Parameters.AddWithValue("@ToDate", ToDate);
            oda.SelectCommand.CommandTimeout = 0;
            oda.Fill(Ds);
            ddlSPR.DataSource = Ds;
            ddlSPR.DataTextField = "Name";
            // Text and value are both the prefix, so the selected value can be compared directly
            // with the prefix expression in ddlSPR_SelectedIndexChanged.
            ddlSPR.DataValueField = "Name";
            ddlSPR.DataBind();
            ddlSPR.Items.Insert(0, "Select SPR");
            odbcConn.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PotentialClaimReport ASPX.CS, btnGetSPR_Click Function", ex.ToString());
        }
        finally
        {
            if (odbcConn.State == ConnectionState.Open)
                odbcConn.Close();
        }
    }
    /// <summary>
    /// Copies the select-all state to every scheme item, checking or clearing them all.
    /// </summary>
    protected void chkAllScheme_CheckedChanged(object sender, EventArgs e)
    {
        bool Select;
        Select = chkAllScheme.Checked;
        foreach (ListItem chkitem in chkScheme.Items)
        {
            chkitem.Selected = Select;
        }

    }
}
