/*
 * Builds a year-to-date availability report page: the first load fills an executive list from the
 * user's hierarchy and, when a DisplayRecent query value is given, reloads a saved criteria row
 * and regenerates that report at once. btnGenerate_Click runs the prYTDAvailability procedure
 * either from the saved parameter string, split by ParseQuotedList, or from the dropdowns, in
 * which case it first records the parameters as a recent report so they can be replayed later. The
 * result set is kept in Session["ds"] and rendered to HTML by Export_To_Excel, both on screen and,
 * through btnExportExcel_Click, into a file opened in a popup. ddlUser_SelectedIndexChanged
 * refills the brand and customer-class lists for the chosen executive.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;

public partial class YTDAvailability : System.Web.UI.Page
    {
        // declare the objects used in this page.
        DataSet oDS = new DataSet();
        /// <summary>
        /// Holds the procedure result; btnGenerate_Click replaces it on each run and also stores it
        /// in session for the export request.
        /// </summary>
        DataSet ds = new DataSet();
        string excelHtml = "";
        Report Move = new Report();
        Report rpt = new Report();
        GenClass genObj = new GenClass();
        Export exp = new Export();
        GenClass cmGen = new GenClass();
        CLImport.TestMailImport clImport = new CLImport.TestMailImport();
        Target smTarget = new Target();
        Linking supplierLink = new Linking();
        public string colGroup = "";

        //variable declaration
        string tempString = "", execStmt = "", execStmtCriteria = "";
        /// <summary>
        /// Set only while Page_Load replays a DisplayRecent record; the page object is created per
        /// request, so on ordinary postbacks it is empty and btnGenerate_Click takes the dropdown
        /// branch.
        /// </summary>
        string RecentReportParameter = "";
        /// <summary>
        /// Opened in Page_Load for the settings lookup and closed in its finally; btnGenerate_Click
        /// reuses it, and DataAdapter.Fill opens a closed connection itself and closes it again
        /// afterwards.
        /// </summary>
        OdbcConnection conn;
        string connectionString;
        string UserId;
        /// <summary>
        /// Read from the SelDevision session entry; it may be null, which
        /// ddlUser_SelectedIndexChanged does not treat as empty.
        /// </summary>
        string strSelDivision;
        DateTime t;
        int FirstMonth;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                //Added to prevent the same page being submitted twice, once the submit button is clicked.
                btnGenerate.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGenerate, ""));
                // Disabling a button in the browser stops it from submitting itself, so each
                // script fires the postback explicitly through GetPostBackEventReference after
                // disabling.
                btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, ""));

                //get the current date into a variable t
                t = DateTime.Today;
                strSelDivision = (String)(Session["SelDevision"]);

                //get the database connection string from web.config
                connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
                UserId = (string)(Session["UserId"]);
                conn.Open();

                OdbcCommand cmd = new OdbcCommand("select name from settings where id='FIRSTMONTH'", conn);
                // If no settings row has id FIRSTMONTH, ExecuteScalar returns null and ToString
                // throws; the catch below logs that, and the rest of the first-load setup is
                // skipped.
                FirstMonth = int.Parse(cmd.ExecuteScalar().ToString());

                if (!Page.IsPostBack)
                {
                    lblExec.Text = genObj.getLabelName("SALESMAN");
                    lblBrand.Text = genObj.getLabelName("BRAND");
                    lblCustClass.Text = genObj.getLabelName("CUSTOMERCLASS");

                    // Executives are the users returned by fngetuserchildren for the logged-in
                    // user, restricted to types 1 and 2; ODBC binds '?' placeholders by position,
                    // so the parameter name is only a label.
                    OdbcDataAdapter da = new OdbcDataAdapter("select upper(NAME) as Name,Id  from UserMaster where id in(select usercode from fngetuserchildren(?)) and type in(1,2) order by Name", conn);
                    da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                    // A timeout of 0 lets the query run with no time limit.
                    da.SelectCommand.CommandTimeout = 0;
                    da.Fill(ds);
                    ddlUser.DataSource = ds;
                    ddlUser.DataTextField = "Name";
                    ddlUser.DataValueField = "Id";
                    ddlUser.DataBind();
                    // Index 0 is a prompt; btnGenerate_Click compares against its text, and the
                    // SelectedIndex > 0 checks treat it as no selection.
                    ddlUser.Items.Insert(0, "Select Executive");

                    if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        OdbcDataReader rdr;
                        // The record key is the text after the last underscore of DisplayRecent,
                        // so "abc_17" gives "17"; with no underscore, LastIndexOf returns -1 and
                        // the whole value is used.
                        rdr = genObj.SearchRecentRecord((System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]), Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                        try
                        {
                            // If several rows come back, the last row's criteria and parameter
                            // win; with none, RecentReportParameter stays empty and the replay
                            // runs nothing.
                            while (rdr.Read())
                            {
                                lblRecentCriteria.Text = rdr["criteria"].ToString();
                                RecentReportParameter = rdr["parameter"].ToString();
                            }
                        }
                        finally
                        {
                            rdr.Close();
                        }
                        // Runs the report while conn is still open; the handler's finally closes
                        // conn, so the finally below then finds it already closed.
                        btnGenerate_Click(sender, e);
                    }
                }
            }
            catch (Exception er)
            {
                // The error is only logged; the page still renders with whatever controls were
                // filled before the failure.
                exp.WriteToLog("YTDAvailability.aspx.cs :Page_Load ", er.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Chooses one of three paths: replay the saved parameter string, build parameters from the
        /// dropdowns, or show an error when no executive is chosen. Only a non-empty sqlStr leads
        /// to a query, and only OdbcException is caught, so any other exception leaves the method
        /// after the finally closes conn.
        /// </summary>
        protected void btnGenerate_Click(System.Object sender, System.EventArgs e)
        {
            lblErrorMessage.Text = "";
            try
            {
                string sqlStr = "";
                ds = new DataSet();
                OdbcDataAdapter da = new OdbcDataAdapter();
                if (RecentReportParameter != "")
                {
                    // The saved string is split back into values with one '?' per value, so
                    // "'u','d','','','True'" yields five values and "EXEC prYTDAvailability
                    // ?,?,?,?,?". If parsing fails, sqlStr stays empty and nothing is run or
                    // reported.
                    string[] values = ParseQuotedList(RecentReportParameter);
                    if (values != null && values.Length > 0)
                    {
                        StringBuilder placeholders = new StringBuilder();
                        for (int p = 0; p < values.Length; p++)
                        {
                            placeholders.Append(p == 0 ? "?" : ",?");
                        }
                        sqlStr = "EXEC prYTDAvailability " + placeholders.ToString();
                        da = new OdbcDataAdapter(sqlStr, conn);
                        for (int p = 0; p < values.Length; p++)
                        {
                            da.SelectCommand.Parameters.AddWithValue("@p" + p, values[p]);
                        }
                    }
                }
                else if (ddlUser.SelectedItem.ToString() != "Select Executive")
                {
                    string brand = "", customerClass = "";

                    if (ddlUser.SelectedIndex > 0)
                    {
                        // The chosen executive replaces the session user id for this request only;
                        // it is the first procedure parameter.
                        UserId = ddlUser.SelectedValue.ToString();
                        // execStmtCriteria is the readable summary saved with the recent report,
                        // such as " EXECUTIVE:name, BRAND:x, PREVIOUSYEAR:True".
                        execStmtCriteria = execStmtCriteria + " EXECUTIVE:" + ddlUser.SelectedItem.ToString();
                    }
                    if (ddlBrand.SelectedIndex > 0)
                    {
                        brand = ddlBrand.SelectedValue.ToString();
                        execStmtCriteria = execStmtCriteria + ", BRAND:" + ddlBrand.SelectedItem.ToString();
                    }
                    if (ddlCustClass.SelectedIndex > 0)
                    {
                        customerClass = ddlCustClass.SelectedValue.ToString();
                        execStmtCriteria = execStmtCriteria + ", CUSTOMERCLASS:" + ddlCustClass.SelectedItem.ToString();
                    }
                    lblRecentCriteria.Text = "";
                    // execStmt is the quoted, comma-separated form that ParseQuotedList reads back
                    // on replay. Each value is wrapped in single quotes with embedded quotes
                    // doubled, the checkbox appears as True or False, and an unselected brand or
                    // customer class goes in as an empty string.
                    execStmt = "'" + SqlQuote(UserId) + "','" + SqlQuote(strSelDivision) + "','" + SqlQuote(brand) + "','" + SqlQuote(customerClass) + "','" + chkPrvYear.Checked + "'";
                    execStmtCriteria = execStmtCriteria + ", PREVIOUSYEAR:" + chkPrvYear.Checked;
                    Session["ProcedureName"] = "prYTDAvailability";
                    string subMenu = (Session["SubMenu"]).ToString();
                    // Saves the run under the procedure name joined to the SubMenu session value,
                    // with the replay string and the readable criteria; a missing SubMenu entry
                    // throws on ToString before the report runs.
                    genObj.InsertRecentReport((System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]), ((string)(Session["UserId"])), DateTime.Now.ToString(), (genObj.getPageHeading(Path.GetFileName(Request.Path), 0)), "0", (Session["ProcedureName"] + "_" + subMenu), execStmt, execStmtCriteria, "");
                    // The five parameters follow the same order as execStmt, so a later replay
                    // passes identical values to the procedure.
                    sqlStr = "EXEC prYTDAvailability ?,?,?,?,?";
                    da = new OdbcDataAdapter(sqlStr, conn);
                    da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
                    da.SelectCommand.Parameters.AddWithValue("@Division", strSelDivision ?? "");
                    da.SelectCommand.Parameters.AddWithValue("@Brand", brand);
                    da.SelectCommand.Parameters.AddWithValue("@CustomerClass", customerClass);
                    da.SelectCommand.Parameters.AddWithValue("@PreviousYear", chkPrvYear.Checked.ToString());
                }
                else
                {
                    lblErrorMessage.Text = "Please select valid Executive.";
                }
                if (sqlStr != "")
                {
                    da.SelectCommand.CommandTimeout = 0;
                    Session["ErrorPosition"] = "After EXEC prYTDAvailability";
                    da.Fill(ds);
                    // Kept in session because btnExportExcel_Click runs on a later request and
                    // renders from this copy.
                    Session["ds"] = ds;
                    // Uses the layout with headers and isSrno; the company name argument is
                    // discarded inside, and the HTML goes straight into Label1.
                    excelHtml = Export_To_Excel((string)Session["CompName"], "", "", "", "", ds, true, true);
                    Label1.Text = excelHtml;
                    btnExportExcel.Enabled = true;
                }
            }
            catch (OdbcException er)
            {
                exp.WriteToLog("YTDAvailability.aspx.cs :btnDisplay_Click()", er.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Builds an HTML string: a title block whose four rows hold ReportTitle, Control, WC and
        /// Criteria across the first table's column count, then each result table with an optional
        /// header row and one row per data row. isColumnHeader and isSrno choose which columns
        /// appear and how cells are formatted. Cell values are HTML-encoded; header names and title
        /// arguments are written as given.
        /// </summary>
        public string Export_To_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {

            StringBuilder dispStr = null;
            CName = "";
            HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {

                StringWriter sw = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(sw);
                dispStr = new StringBuilder();
                // Needs at least one result table; Tables[0] throws otherwise, and that exception
                // is not an OdbcException.
                int ColSpan = oDS.Tables[0].Columns.Count;
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                dispStr.Append("<table>");
                dispStr.Append("<table><tr align=center><TD align=center colspan=" + ColSpan + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"Navy\" size=\"2\">" + ReportTitle + "</FONT>");
                dispStr.Append("</TD></tr>");
                dispStr.Append("<tr><TD align=center colspan=" + ColSpan + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"#191E55\" size=\"2\">" + Control + "</FONT>");
                dispStr.Append("</TD></tr>");
                dispStr.Append("<tr><TD align=center colspan=" + ColSpan + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"#191E55\" size=\"2\">" + WC + "</FONT>");
                dispStr.Append("</TD></tr>");
                dispStr.Append("<tr><TD align=center colspan=" + ColSpan + "> <FONT face=\"Verdana, Arial, Helvetica, sans-serif\" color=\"#191E55\" size=\"2\">" + Criteria + "</FONT>");
                dispStr.Append("</TD></tr></table>");

                // Tables are written from the last one to the first.
                for (int iCntTbl = (oDS.Tables.Count - 1); iCntTbl > -1; iCntTbl--)
                {
                    //Print column heading
                    if (isColumnHeader == true)
                    {
                        dispStr.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style=\"font-family: Verdana, Arial, Helvetica, sans-serif;\" >");
                        dispStr.Append("<tr style=\"color:#FFF;background-color:#03668D;font-weight:bold;text-align:left;font-size: 10px;\">");

                        for (int i = 0; i < oDS.Tables[iCntTbl].Columns.Count; i++)
                        {
                            string tablecolName = oDS.Tables[iCntTbl].Columns[i].ColumnName.ToString();
                            int iPos = 0;
                            if (!tablecolName.Contains("-"))
                            {
                                if (colGroup != null)
                                {
                                    if (colGroup.Contains("BRAND") || colGroup.Contains("BRANDALIAS") || colGroup.Contains("ITEMALIAS") || colGroup.Contains("ITEM"))

                                    {
                                        if (tablecolName.Contains("~"))
                                        {
                                            iPos = tablecolName.IndexOf("~");
                                            string aliasStr = tablecolName.Substring(iPos + 1);
                                            tablecolName = aliasStr;
                                        }


                                    }
                                }
                            }
                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    var tblColName = oDS.Tables[iCntTbl].Columns[i].ColumnName.ToString();
                                    // With isSrno, a column name containing ':' is shown from
                                    // after the first '}' if there is one, otherwise from after
                                    // the first ':'. For example, "2:SALES" shows "SALES" and
                                    // "2:a}QTY" shows "QTY"; names without ':' are shown whole.
                                    if (tblColName.IndexOf(":") >= 0)
                                    {
                                        if (tblColName.IndexOf("}") >= 0)
                                        {
                                            dispStr.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + tblColName.Substring(tblColName.IndexOf("}") + 1) + " </td>");
                                        }
                                        else
                                        {
                                            dispStr.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + tblColName.Substring(tblColName.IndexOf(":") + 1) + " </td>");
                                        }
                                    }
                                    else
                                    {
                                        dispStr.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + tblColName.ToString() + " </td>");
                                    }
                                }
                            }
                            if (isSrno == false)
                            {
                                if (isColumnHeader == true)
                                {
                                    // Without isSrno, a column named SL gets no header cell, which
                                    // matches the row code that also leaves SL out.
                                    if (oDS.Tables[iCntTbl].Columns[i].ColumnName != "SL")
                                    {
                                        dispStr.Append("<td width ='30px' style=\"font-family:Verdana, Arial, Helvetica, sans-serif;font-size:10pt;align=right;\"> " + oDS.Tables[iCntTbl].Columns[i].ColumnName.ToString() + " </td>");
                                    }
                                }

                            }
                        }
                        dispStr.Append("</tr>");
                    }
                    //print row value
                    for (int j = 0; j < oDS.Tables[iCntTbl].Rows.Count; j++)
                    {
                        // Once set, the remaining cells of this row are skipped; only the branches
                        // for isColumnHeader false set it.
                        bool valueContains = false;
                        dispStr.Append("<tr align=right style=\"background-color:#FFF;font-size:8pt;\">");
                        for (int i = 0; i < oDS.Tables[iCntTbl].Columns.Count; i++)
                        {
                            if (!(valueContains))
                            {
                                // Numeric text is right-aligned and other text left-aligned in the
                                // isSrno layout.
                                bool blnIsNumeric = IsNumeric(oDS.Tables[iCntTbl].Rows[j][i].ToString());
                                // The second column's value marks total rows, so each table needs
                                // at least two columns; it is read for every cell but is the same
                                // across the row.
                                string bgcolorTyp = oDS.Tables[iCntTbl].Rows[j][1].ToString();
                                if (isSrno)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        // Subtotal and grand-total rows are shaded, bold and
                                        // white, and their values are shown whole with no colon or
                                        // brace trimming.
                                        if (bgcolorTyp == "SUBTOTAL" || bgcolorTyp == "GRANDTOTAL")
                                        {
                                            if (blnIsNumeric)
                                            {
                                                dispStr.Append("<td align=right bgcolor='#78A1AB'><font color='white'><b>" + HttpUtility.HtmlEncode(oDS.Tables[iCntTbl].Rows[j][i].ToString()) + "</b></font></td>");
                                            }
                                            else
                                            {
                                                dispStr.Append("<td align=left  bgcolor='#78A1AB'><font color='white'><b>" + HttpUtility.HtmlEncode(oDS.Tables[iCntTbl].Rows[j][i].ToString()) + "</b></font></td>");
                                            }
                                        }
                                        else
                                        {
                                            if (blnIsNumeric)
                                            {
                                                dispStr.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[iCntTbl].Rows[j][i].ToString()) + "</td>");
                                            }
                                            else
                                            {
                                                if (oDS.Tables[iCntTbl].Rows[j][i].ToString().IndexOf(":") >= 0)
                                                {
                                                    // A text cell with a ':' shows only what follows the
                                                    // first colon, so "5:North" becomes "North"; when
                                                    // that colon sits at index 14 or 15, the whole value
                                                    // is kept.
                                                    if (oDS.Tables[iCntTbl].Rows[j][i].ToString().IndexOf(":") != 14 && oDS.Tables[iCntTbl].Rows[j][i].ToString().IndexOf(":") != 15)
                                                    {
                                                        dispStr.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iCntTbl].Rows[j][i].ToString().Substring(oDS.Tables[iCntTbl].Rows[j][i].ToString().IndexOf(":") + 1)) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        dispStr.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iCntTbl].Rows[j][i].ToString()) + "</td>");
                                                    }

                                                }
                                                else if (oDS.Tables[iCntTbl].Rows[j][i].ToString().IndexOf("}") >= 0)
                                                {
                                                    dispStr.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iCntTbl].Rows[j][i].ToString().Substring(oDS.Tables[iCntTbl].Rows[j][i].ToString().IndexOf("}") + 1)) + "</td>");
                                                }
                                                else
                                                {
                                                    dispStr.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[iCntTbl].Rows[j][i].ToString()) + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }
                                if (isSrno)
                                {
                                    // In the isSrno layout without headers, the GRANDTOTAL column
                                    // is left out, and a cell reading GRANDTOTAL or AVAILABILITY
                                    // ends the row there without being printed.
                                    if (isColumnHeader == false && oDS.Tables[iCntTbl].Columns[i].ColumnName != "GRANDTOTAL")
                                    {
                                        string valueColumn = oDS.Tables[iCntTbl].Rows[j][i].ToString();
                                        if (valueColumn == "GRANDTOTAL" || valueColumn == "AVAILABILITY")
                                        {
                                            valueContains = true;
                                        }
                                        else
                                        {
                                            dispStr.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[iCntTbl].Rows[j][i].ToString()) + "</td>");
                                        }
                                    }
                                }
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        // Without isSrno but with headers, every column except SL
                                        // is printed as is, right-aligned.
                                        if (oDS.Tables[iCntTbl].Columns[i].ColumnName != "SL")
                                            dispStr.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[iCntTbl].Rows[j][i].ToString()) + "</td>");
                                    }
                                }
                                if (isSrno == false)
                                {

                                    if (isColumnHeader == false)
                                    {
                                        // Without isSrno or headers, both SL and GRANDTOTAL
                                        // columns are dropped and the same end-of-row rule
                                        // applies.
                                        if (oDS.Tables[iCntTbl].Columns[i].ColumnName != "SL" && oDS.Tables[iCntTbl].Columns[i].ColumnName != "GRANDTOTAL")
                                        {
                                            string valueColumn = oDS.Tables[iCntTbl].Rows[j][i].ToString();
                                            if (valueColumn == "GRANDTOTAL" || valueColumn == "AVAILABILITY")
                                            {
                                                valueContains = true;
                                            }
                                            else
                                            {
                                                dispStr.Append("<td align=right>" + HttpUtility.HtmlEncode(oDS.Tables[iCntTbl].Rows[j][i].ToString()) + "</td>");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        dispStr.Append("</tr>");
                    }
                }
                dispStr.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
            catch (OdbcException er)
            {
                exp.WriteToLog("Export_Master_Excel Function", er.ToString());
            }
            // After a caught OdbcException, the HTML built up to that point is returned.
            return dispStr.ToString();
        }

        /// <summary>
        /// Writes the last generated report to a file named after the login and opens it in a popup
        /// window. It relies on Session["ds"] from an earlier btnGenerate_Click in this session.
        /// </summary>
        protected void btnExportExcel_Click(System.Object sender, System.EventArgs e)
        {
            string strPath = string.Empty;
            string strFullPath = string.Empty;
            string strExtn = string.Empty;
            Session["ErrorLocation"] = "Error in YTDAvailability.aspx.cs :btnExportExcel_Click";
            Session["ErrorPosition"] = "Before calling btnExportExcel_Click";
            try
            {
                strExtn = System.Convert.ToString(Session["ExcelFileExtension"]).ToLower();
                // Name is login id, "_YTDAvailability_", a timestamp in yyyyMMMddhhmmss form (MMM
                // is the short month name, hh a 12-hour clock) and the lower-cased extension from
                // session.
                strPath = Session["LoginId"] + "_YTDAvailability_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExtn;

                tempString = "";
                if (ddlUser.SelectedIndex > 0)
                {
                    // Each part of the subtitle starts with ", " and pairs a label with its
                    // selection; without a chosen executive, the session user name is shown
                    // instead.
                    tempString = tempString + ", " + lblExec.Text + " " + ddlUser.SelectedItem.ToString();
                }
                else
                {
                    tempString = tempString + ", " + lblExec.Text + " " + Session["UserName"];
                }
                if (ddlBrand.SelectedIndex > 0)
                {
                    tempString = tempString + ", " + lblBrand.Text + " " + ddlBrand.SelectedItem.ToString();
                }
                if (ddlCustClass.SelectedIndex > 0)
                {
                    tempString = tempString + ", " + lblCustClass.Text + " " + ddlCustClass.SelectedItem.ToString();
                }


                string strTempVoice = string.Empty;

                // Renders with the fixed title "YTD Availability " and the built subtitle in the
                // Control row; both are placed into the HTML unencoded.
                strTempVoice = Export_To_Excel((string)Session["CompName"], "YTD Availability ", tempString, "", "", (DataSet)Session["ds"], true, true);

                Session["ErrorPosition"] = "After calling btnExcel_Click()";

                // MapPath resolves the bare file name against the current request's folder, so the
                // file lands where the popup's relative URL points.
                strFullPath = Server.MapPath(strPath);

                // exp.AddExcelObject receives the full path, the HTML and the extension.
                exp.AddExcelObject(strFullPath, strTempVoice, strExtn);

                string strPopupWin = "<script language=JavaScript>window.open('" + strPath + "', 'YTD Availability','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The popup script is registered once per request under the key clientScript.
                if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strPopupWin);
                }
            }
            catch (OdbcException er)
            {
                exp.WriteToLog("btnExportExcel_Click()", er.ToString());
            }
        }

        /// <summary>
        /// Returns true when the text parses as an Int32 or, failing that, as a Double with the
        /// current culture's number format. "12" and "12.5" are numeric, while "" and "N/A" are
        /// not.
        /// </summary>
        private bool IsNumeric(string NDays)
        {
            bool IsTrue;
            int n;
            IsTrue = Int32.TryParse(NDays, out n);
            if (!IsTrue)
            {
                double num;
                IsTrue = Double.TryParse(NDays, out num);
            }
            return IsTrue;
        }

        private static string SqlQuote(string value)
        {
            // Doubles each single quote and turns null into "", so O'Brien becomes O''Brien inside
            // a quoted SQL literal.
            return (value ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Reverses the execStmt format: it reads a comma-separated list of single-quoted items,
        /// where '' inside an item stands for one quote. For example, "'O''Brien', 'x'" gives
        /// ["O'Brien", "x"]. Any malformed input returns null, and empty input gives an empty
        /// array.
        /// </summary>
        private static string[] ParseQuotedList(string value)
        {
            System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
            string s = (value ?? "").Trim();
            int i = 0;
            while (i < s.Length)
            {
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                // Every item must begin with a quote after optional whitespace; bare text returns
                // null.
                if (i >= s.Length || s[i] != '\'') return null;
                StringBuilder item = new StringBuilder();
                i++;
                while (true)
                {
                    // Reaching the end inside an open quote means the item was never closed, so
                    // the whole parse fails.
                    if (i >= s.Length) return null;
                    if (s[i] == '\'')
                    {
                        // Two quotes in a row add one literal quote and continue; a single quote
                        // closes the item.
                        if (i + 1 < s.Length && s[i + 1] == '\'') { item.Append('\''); i += 2; }
                        else { i++; break; }
                    }
                    else { item.Append(s[i]); i++; }
                }
                items.Add(item.ToString());
                while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                if (i < s.Length)
                {
                    // Only a comma may follow an item. A trailing comma is accepted, because the
                    // loop then ends with the items read so far.
                    if (s[i] != ',') return null;
                    i++;
                }
            }
            return items.ToArray();
        }

        /// <summary>
        /// Refills the customer-class and brand lists for the selected executive, or for the
        /// session user when the prompt is selected. Each list gets a leading "All ..." item at
        /// index 0, which btnGenerate_Click sends to the procedure as an empty filter. Each adapter
        /// opens and closes its own connection from the connection string.
        /// </summary>
        protected void ddlUser_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strSql = "";
            string strUser = "";

            if (ddlUser.SelectedIndex > 0)
            {
                strUser = ddlUser.SelectedValue.ToString();
            }
            else
            {
                strUser = (string)Session["UserId"];
            }
            // Customer classes come from customers whose PARENTIDLIST contains the user id
            // anywhere as a substring (CHARINDEX > 0).
            strSql = "select distinct customerclassid, customerclass from pcustomer where customerid in (select distinct customerid from customerdivisionsalesman where charindex(?,CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) order by customerclass";
            DataTable dtCustClass = new DataTable();
            using (OdbcDataAdapter daCustClass = new OdbcDataAdapter(strSql, System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                daCustClass.SelectCommand.Parameters.AddWithValue("@User", strUser ?? "");
                daCustClass.Fill(dtCustClass);
            }
            ddlCustClass.DataSource = dtCustClass;
            ddlCustClass.DataTextField = "customerclass";
            ddlCustClass.DataValueField = "customerclassid";
            ddlCustClass.DataBind();
            ddlCustClass.Items.Insert(0, "All CustomerClass");

            // Only an empty division skips the item type filter; a null division takes the second
            // query and binds "" as the item type.
            if (strSelDivision == "")
                strSql = "select distinct brandid, brand from pitem where divisionid in (select distinct divisionid from customerdivisionsalesman where charindex(?,CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) order by brand";
            else
                strSql = "select distinct brandid, brand from pitem where divisionid in (select distinct divisionid from customerdivisionsalesman where charindex(?,CUSTOMERDIVISIONSALESMAN.PARENTIDLIST) > 0) and itemtypeid = ? order by brand";
            DataTable dtBrand = new DataTable();
            using (OdbcDataAdapter daBrand = new OdbcDataAdapter(strSql, System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]))
            {
                daBrand.SelectCommand.Parameters.AddWithValue("@User", strUser ?? "");
                // The division is bound only when the query has a second placeholder, keeping the
                // parameter count equal to the '?' count.
                if (strSelDivision != "")
                    daBrand.SelectCommand.Parameters.AddWithValue("@Division", strSelDivision ?? "");
                daBrand.Fill(dtBrand);
            }
            ddlBrand.DataSource = dtBrand;
            ddlBrand.DataTextField = "brand";
            ddlBrand.DataValueField = "brandid";
            ddlBrand.DataBind();
            ddlBrand.Items.Insert(0, "All Brand");
        }
    }
