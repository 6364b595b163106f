        /*
         * Shows a performance evaluation report for a date range in a paged grid and exports it as
         * an HTML, Excel, CSV or text file. Page_Load creates the connection on every request, and
         * btSearch_Click opens it. btSearch_Click checks the dates, runs the stored procedure,
         * caches the DataSet in Session["PerformanceEvaluationReport"] and binds page 0. The three
         * navigator handlers rebind from that cache at a new page index, and btReset_Click clears
         * it. btnExcel_Click writes the cached data to a file under the page's folder and
         * registers a script that opens the file in a new window.
         */
        using System;
        using System.Configuration;
        using System.Data;
        using System.IO;
        using System.Web;
        using System.Web.Security;
        using System.Web.UI;
        using System.Web.UI.HtmlControls;
        using System.Web.UI.WebControls;
        using System.Web.UI.WebControls.WebParts;
        using System.Data.Odbc;
        using System.Web.Configuration;

        public partial class EvaluationReport : System.Web.UI.Page
        {
            private Export exp = new Export();
            private GenClass genObj = new GenClass();
            String strQuery = String.Empty;
            String execStmt = String.Empty;
            String execStmtCriteria = String.Empty;
            /// <summary>
            /// Created in Page_Load on every request and opened only by btSearch_Click.
            /// </summary>
            OdbcConnection odbcConn;
            DataSet dsResult = new DataSet();
            DataSet ds = new DataSet();
            /// <summary>
            /// Column count of the first result table, copied to Session["ColNo"] by the navigator
            /// handlers.
            /// </summary>
            int Colno;
            protected void Page_Load(object sender, EventArgs e)
            {
                try
                {
                    String connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                    // The connection is built here but not opened. btSearch_Click opens it and its
                    // finally closes it.
                    odbcConn = new OdbcConnection(connectionString);

                    if (!IsPostBack)
                    {
                        // Export stays disabled until a search succeeds.
                        btnExcel.Enabled = false;
                        dgCenterNav.Visible = false;
                        lblSalesman.Text = genObj.getLabelName("SALESMAN");
                        txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                        txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("EvaluationReport.aspx.cs:In Page_Load() Function", ex.ToString());
                }
            }
            protected void btSearch_Click(object sender, EventArgs e)
            {
                lblErrorMsg.Text = "";
                OdbcDataAdapter objAdapter = new OdbcDataAdapter();
                try
                {
                    // Both dates must be filled before they are parsed.
                    if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
                    {
                        // Convert.ToDateTime throws on text it cannot parse. The catch logs it and
                        // shows an error message. Equal dates are allowed.
                        if ((Convert.ToDateTime(txtFromDate.Text)) <= (Convert.ToDateTime(txtToDate.Text.Trim())))
                        {
                            // A quoted argument list kept in a field. The query below receives the
                            // same values through parameters.
                            execStmt = "'" + Session["UserId"] + "','" + txtFromDate.Text + "','" + txtToDate.Text + "',''";
                            execStmtCriteria = "From Date:" + txtFromDate.Text + " To Date:" + txtToDate.Text;

                            odbcConn.Open();
                            dsResult = new DataSet();
                            // The three ? markers bind in the order added. The fourth argument is
                            // a literal empty string.
                            objAdapter = new OdbcDataAdapter("EXEC prPerformanceEvaluationReport ?,?,?,''", odbcConn);
                            // Convert.ToString turns a missing UserId into an empty string instead
                            // of throwing.
                            objAdapter.SelectCommand.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
                            objAdapter.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text ?? "");
                            objAdapter.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text ?? "");
                            objAdapter.SelectCommand.CommandTimeout = 0;
                            objAdapter.Fill(dsResult);

                            // The navigator handlers and the export read this cached copy.
                            Session["PerformanceEvaluationReport"] = dsResult;
                            btnExcel.Enabled = true;

                            // A DataGrid throws when its page index lies beyond the new data's
                            // page count, so each search starts again at page 0.
                            dgReport.CurrentPageIndex = 0;
                            dgReport.DataSource = dsResult;
                            dgReport.DataBind();

                            // The navigators are shown only when rows came back. An empty result
                            // leaves them as the previous request set them.
                            if (dgReport.Items.Count > 0)
                            {
                                navigatorSetting(true);
                            }
                        }
                        else
                        {
                            lblErrorMsg.Text = "From Date Must be less than To Date.";
                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = "Please select From and To Date.";
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("EvaluationReport.aspx.cs:In btSearch_Click() Function", ex.ToString());
                    // On any failure the grid is emptied and export and the navigators are turned
                    // off, so stale data is not exported.
                    lblErrorMsg.Text = "Error while fetching data. Please check the dates.";
                    btnExcel.Enabled = false;
                    dgReport.DataSource = null;
                    dgReport.DataBind();
                    navigatorSetting(false);
                }
                finally
                {
                    if (odbcConn.State == ConnectionState.Open)
                        odbcConn.Close();
                }
            }
            protected void btReset_Click(object sender, EventArgs e)
            {
                Session["PerformanceEvaluationReport"] = null;
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                dgReport.DataSource = null;
                dgReport.DataBind();
                navigatorSetting(false);
            }
            /// <summary>
            /// The criteria line comes from ViewState["ReportCriteria"] and is null when nothing
            /// stored it.
            /// </summary>
            protected void btnExcel_Click(object sender, EventArgs e)
            {
                try
                {
                    string criteria = string.Empty;
                    criteria = (string)ViewState["ReportCriteria"];
                    string strReportName = string.Empty;
                    string strFileName = string.Empty;
                    string strFileType = string.Empty;
                    string strpath = string.Empty;
                    string dateValue = string.Empty;

                    // Format index 0 is html, 1 is xls, 2 is csv and 3 is txt. Any other index
                    // leaves the extension empty.
                    if (cmbFormat.SelectedIndex == 0) { strFileType = "html"; }
                    else if (cmbFormat.SelectedIndex == 1) { strFileType = "xls"; }
                    else if (cmbFormat.SelectedIndex == 2) { strFileType = "csv"; }
                    else if (cmbFormat.SelectedIndex == 3) { strFileType = "txt"; }

                    // The stamp uses a 12-hour hour, so the file name looks the same in the
                    // morning and the evening.
                    strFileName = (string)Session["UserName"] + "_PerformanceEvaluationReport_" + (Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + "." + strFileType;
                    strReportName = "Performance Evaluation Report";

                    string excelHtml = String.Empty;
                    // The file sits beside the page. An old copy is deleted first because the HTML
                    // branch appends to the file.
                    strpath = Server.MapPath(strFileName);
                    if (System.IO.File.Exists(strpath))
                    {
                        System.IO.File.Delete(strpath);
                    }
                    // Both html and xls write the same HTML text. The xls file is converted by
                    // SaveAsExcel only when Session["IsExcel"] parses as true.
                    if (cmbFormat.SelectedIndex == 0 || cmbFormat.SelectedIndex == 1)
                    {
                        StringWriter stwriter = new StringWriter();
                        HtmlTextWriter htmlWriter = new HtmlTextWriter(stwriter);
                        string strCompanyName = (string)Session["CompName"];

                        excelHtml = exp.Export_Master_Excel(strCompanyName, strReportName, "", "", criteria, (DataSet)Session["PerformanceEvaluationReport"], true, true);
                        System.IO.StreamWriter objstrmWriter = System.IO.File.AppendText(strpath);
                        objstrmWriter.WriteLine(excelHtml);
                        objstrmWriter.Close();

                        if (cmbFormat.SelectedIndex == 1)
                        {
                            // Convert.ToBoolean accepts only "True" or "False" in any case. Other
                            // text throws FormatException, which the catch reports.
                            bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                            if (isExcel)
                            {
                                genObj.SaveAsExcel(strpath);
                            }
                        }
                    }
                    else if (cmbFormat.SelectedIndex == 2)
                    {
                        // The file has the report name on the first line. Each table then gets a
                        // line of bare column names and one line per row with every value in
                        // double quotes.
                        ds = (DataSet)Session["PerformanceEvaluationReport"];
                        System.IO.StreamWriter writer = new StreamWriter(strpath, false);
                        String content = string.Empty;

                        content = strReportName;
                        writer.Write(content);
                        writer.Write(writer.NewLine);

                        for (int x = 0; x < ds.Tables.Count; x++)
                        {
                            content = string.Empty;
                            for (int i = 0; i < ds.Tables[x].Columns.Count; i++)
                            {
                                content += ds.Tables[x].Columns[i].ColumnName + ",";
                            }
                            // Drops the trailing comma. The check fails only for a table with no
                            // columns.
                            if (content.Length > 0)
                            {
                                content = content.Substring(0, content.Length - 1);
                                writer.Write(content);
                                writer.Write(writer.NewLine);
                            }
                            foreach (DataRow row in ds.Tables[x].Rows)
                            {
                                content = string.Empty;
                                for (int i = 0; i < ds.Tables[x].Columns.Count; i++)
                                {
                                    // A row with values 5 and "Ram" is written as "5","Ram".
                                    content += "\"" + row[i].ToString() + "\",";
                                }
                                if (content.Length > 0)
                                {
                                    content = content.Substring(0, content.Length - 1);
                                    writer.Write(content);
                                    writer.Write(writer.NewLine);
                                }
                            }
                        }
                        writer.Close();
                    }
                    else if (cmbFormat.SelectedIndex == 3)
                    {
                        // Writes fixed-width columns: the title, a blank line, then for each table
                        // a header line and one line per row.
                        ds = (DataSet)Session["PerformanceEvaluationReport"];
                        System.IO.StreamWriter writer = new StreamWriter(strpath, false);
                        String content = string.Empty;

                        content = strReportName;
                        writer.Write(content);
                        writer.Write(writer.NewLine);
                        writer.Write(writer.NewLine);

                        for (int x = 0; x < ds.Tables.Count; x++)
                        {
                            DataTable dt = ds.Tables[x];
                            // Each column's width is the longest of its name and its non-null
                            // values. A column "Name" whose longest value is "Ramesh" gets width
                            // 6.
                            int[] ma = new int[dt.Columns.Count];

                            for (int j = 0; j < dt.Columns.Count; j++)
                            {
                                ma[j] = dt.Columns[j].ColumnName.Length;
                                foreach (DataRow row in dt.Rows)
                                {
                                    if (!(row.IsNull(j)))
                                    {
                                        int iValueLength = row[j].ToString().Length;
                                        if (iValueLength > ma[j])
                                        {
                                            ma[j] = iValueLength;
                                        }
                                    }
                                }
                            }

                            for (int j = 0; j < dt.Columns.Count; j++)
                            {
                                // Each cell is padded to the width plus two. In the "Name" example
                                // every cell takes 8 characters.
                                writer.Write(dt.Columns[j].ColumnName.PadRight(ma[j] + 2));
                            }
                            writer.WriteLine();

                            foreach (DataRow row in dt.Rows)
                            {
                                for (int j = 0; j < dt.Columns.Count; j++)
                                {
                                    if (!(row.IsNull(j)))
                                    {
                                        writer.Write(row[j].ToString().PadRight(ma[j] + 2));
                                    }
                                    else
                                    {
                                        // Nulls are written as blanks of the full width so later
                                        // columns stay aligned.
                                        writer.Write(new string(' ', ma[j] + 2));
                                    }
                                }
                                writer.WriteLine();
                            }
                        }
                        writer.Close();
                    }
                    // The relative file name resolves against the page's URL, which matches the
                    // folder Server.MapPath wrote to.
                    String strScrpt = "<script language=JavaScript>window.open('" + strFileName + "','PerformanceEvaluationReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    // Registers the popup script at most once per response.
                    if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScrpt);
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("EvaluationReport.aspx.cs:In btnExcel_Click ", ex.ToString());
                    lblErrorMsg.Text = "Error while Exporting data.";
                }
            }
            /// <summary>
            /// Shows or hides the three navigators together.
            /// </summary>
            private void navigatorSetting(Boolean bVal)
            {
                dgCenterNav.Visible = bVal;
                dgLeftNav.Visible = bVal;
                dgRightNav.Visible = bVal;
            }
            /// <summary>
            /// The command argument is unboxed as int, so it must carry an int page index. The
            /// cached DataSet is needed too: after btReset_Click it is null and reading its tables
            /// throws.
            /// </summary>
            protected void dgLeftNav_Command(object sender, CommandEventArgs e)
            {
                dgReport.CurrentPageIndex = ((int)(e.CommandArgument)); ds = (DataSet)Session["PerformanceEvaluationReport"]; Colno = ds.Tables[0].Columns.Count; Session["ColNo"] = Colno;
                dgReport.DataSource = ds;
                dgReport.DataBind();
            }
            /// <summary>
            /// Same steps as dgLeftNav_Command, rebinding from the cached DataSet at the given
            /// page.
            /// </summary>
            protected void dgCenterNav_Command(object sender, CommandEventArgs e)
            {
                dgReport.CurrentPageIndex = ((int)(e.CommandArgument)); ds = (DataSet)Session["PerformanceEvaluationReport"]; Colno = ds.Tables[0].Columns.Count; Session["ColNo"] = Colno;
                dgReport.DataSource = ds;
                dgReport.DataBind();
            }
            /// <summary>
            /// Same steps again, for the right-hand navigator.
            /// </summary>
            protected void dgRightNav_Command(object sender, CommandEventArgs e)
            {
                dgReport.CurrentPageIndex = ((int)(e.CommandArgument)); ds = (DataSet)Session["PerformanceEvaluationReport"]; Colno = ds.Tables[0].Columns.Count; Session["ColNo"] = Colno;
                dgReport.DataSource = ds;
                dgReport.DataBind();
            }
        }
