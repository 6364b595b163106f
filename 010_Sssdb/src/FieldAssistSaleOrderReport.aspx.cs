/*
 * Builds a sale-order report page. The first load fills a distributor list limited to the
 * signed-in user's area and presets the dates to the current month. Go runs a stored procedure
 * with the chosen filters and keeps the result in session, so grid paging and export reuse it
 * without querying again. Export writes the first result table as HTML into a server file named
 * for the user, can save it as Excel, and opens it in a new browser window.
 */
using System;
using System.Web.UI;
using System.Data;

public partial class FieldAssistSaleOrderReport : System.Web.UI.Page
{
    #region "Variables / Instances"

    private Export exp = new Export();
    private GenClass genClass = new GenClass();
    /// <summary>
    /// Scratch buffer for SQL text; each handler overwrites it before use.
    /// </summary>
    private string query = string.Empty;
    /// <summary>
    /// Read when the page object is created; a missing "ConnectionString" app setting makes
    /// ToString throw before any handler runs.
    /// </summary>
    private string ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();

    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil; null stays null, which string concatenation then writes as nothing.
    /// </summary>
    private static string SqlEscape(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            var UserId = Session["UserId"].ToString(); //Get userId
            // Runs only on the first request; postbacks skip it so the user's selections are not
            // overwritten.
            if (!IsPostBack)
            {
                // Load cmb Distributors
                query = "select AreaId from Usermaster where Id='" + SqlEscape(UserId) + "'";
                string areaid = genClass.ReturnScaler(ConnectionString, query);
                // Keeps distributors whose area has a parent list containing the user's AreaId
                // anywhere as a substring (LIKE with wildcards on both sides), sorted by name.
                query = "select distributorid as id,distributor as name from PDistributor where " +
                        "AREAID IN (SELECT " +
                            "AreaId " +
                            "FROM AreaParentList where " +
                            "AreaParentId like ('%" + SqlEscape(areaid) + "%')) order by distributor";
                DataSet res = genClass.FillCombo(ConnectionString, "PDistributor", query);
                if (res.Tables.Count > 0)
                {
                    cmbDistributor.DataSource = res;
                    cmbDistributor.DataTextField = "Name";
                    cmbDistributor.DataValueField = "Id";
                    cmbDistributor.DataBind();
                }
                // Inserted after binding so the prompt sits at index 0; btnGo_Click treats index 0
                // as no distributor chosen.
                cmbDistributor.Items.Insert(0, "Select Distributor");

                // Load from and to date
                DateTime today = DateTime.Now;

                //This is the FromDate for the first day of the current month
                DateTime fromDate = new DateTime(today.Year, today.Month, 1);

                //This is the ToDate for the last day of the current month
                DateTime toDate = fromDate.AddMonths(1).AddDays(-1);

                // For any day in December this gives 1 December to 31 December: AddMonths rolls
                // into January of the next year and AddDays(-1) steps back.
                CalendarExtenderFrom.SelectedDate = fromDate;
                CalendarExtenderTo.SelectedDate = toDate;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("FieldAssistSaleOrderReport.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }
    protected void btnGo_Click(object sender, EventArgs e)                              // Go button click event
    {
        var DistributorId = string.Empty;
        var FromDate = string.Empty;
        var ToDate = string.Empty;
        var MonthWiseReport = false;
        // Sits outside the try, so a session without UserId throws here without being logged.
        var UserId = Session["UserId"].ToString(); //Get userId

        try
        {
            FromDate = txtFromDate.Text;
            ToDate = txtToDate.Text;
            MonthWiseReport = MonthWiseReportId.Checked;

            // With only the prompt selected, DistributorId stays empty and is sent as ''.
            if (cmbDistributor.SelectedIndex > 0)
            {
                DistributorId = cmbDistributor.SelectedValue;
            }

            // Arguments are positional: user, distributor, from date, to date, and the month-wise
            // flag, which a bool concatenates as True or False. Date text goes in exactly as
            // typed.
            query = " exec [prFieldAssistSaleOrderReport] '"
                                + SqlEscape(UserId) + "','"
                                + SqlEscape(DistributorId) + "','"
                                + SqlEscape(FromDate) + "','"
                                + SqlEscape(ToDate) + "','"
                                + MonthWiseReport + "'";

            DataSet dsSaleOrder = genClass.ExecuteSQL(ConnectionString, query);

            // Both branches bind the grid so an empty result clears earlier rows; only the message
            // differs.
            if (dsSaleOrder.Tables[0].Rows.Count > 0)
            {
                gvSaleOrderReport.DataSource = dsSaleOrder;
                gvSaleOrderReport.DataBind();
                NoRecord.Text = "";
            }
            else
            {
                gvSaleOrderReport.DataSource = dsSaleOrder;
                gvSaleOrderReport.DataBind();
                NoRecord.Text = "No Record found";
            }
            // Stored even when empty; paging and export read this key back.
            Session["dsSale&Order"] = dsSaleOrder;

            // Parses the typed text back into the calendars; unparseable text throws here and is
            // logged below, after the grid is already bound.
            CalendarExtenderFrom.SelectedDate = Convert.ToDateTime(FromDate);
            CalendarExtenderTo.SelectedDate = Convert.ToDateTime(ToDate);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("FieldAssistSaleOrderReport.aspx.cs:InbtnGo_Click() Function", ex.ToString());
        }
    }
    /// <summary>
    /// Resets to the last seven days rather than the current month used on first load, and clears
    /// the grid without removing the session result, so Export still writes the previous search.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)                                                           // Reset Button Click Event
    {
        CalendarExtenderFrom.SelectedDate = DateTime.Today.AddDays(-7);
        CalendarExtenderTo.SelectedDate = DateTime.Today;
        cmbDistributor.SelectedValue = null;
        gvSaleOrderReport.DataSource = null;
        gvSaleOrderReport.DataBind();
        NoRecord.Text = "";
    }
    /// <summary>
    /// Pages over the session copy of the last search; if no search has run, the index changes but
    /// the grid is not rebound.
    /// </summary>
    protected void gvSaleOrderReport_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
    {
        gvSaleOrderReport.PageIndex = e.NewPageIndex;

        DataSet dtSaleOrders = new DataSet();

        if (Session["dsSale&Order"] != null)
        {
            dtSaleOrders = (DataSet)Session["dsSale&Order"];

            gvSaleOrderReport.DataSource = dtSaleOrders;

            gvSaleOrderReport.DataBind();
        }
    }
    /// <summary>
    /// Does nothing until Go has stored a result in this session; Session["IsExcel"] must also be
    /// set, or its ToString throws.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        GenClass objGenclass = new GenClass();
        DataSet dt = (DataSet)Session["dsSale&Order"];
        var Filename = string.Empty;

        if (dt != null)
        {
            string ExpHtml = ConvertDataTableToHTML(dt.Tables[0]);                // convert data table to html for export

            Filename = "FieldAssistSaleOrders";                                  // get Filename
            string FilePath = string.Empty;
            string path = string.Empty;
            string Script = string.Empty;

            // Name is UserName_FieldAssistSaleOrders_ plus year, short month name, day and a
            // 12-hour time to the second, with an .xls extension, resolved by MapPath relative to
            // this page.
            FilePath = Session["UserName"] + "_" + Filename + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls"; // set File Name
            path = Server.MapPath(FilePath);
            // AppendText would otherwise add to an older file of the same name, so it is removed
            // first.
            if (System.IO.File.Exists(path))
            {
                System.IO.File.Delete(path);
            }

            System.IO.StringWriter sw = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(sw);

            System.IO.StreamWriter objStreamWriter = System.IO.File.AppendText(path);
            objStreamWriter.WriteLine(ExpHtml);
            objStreamWriter.Close();

            bool IsSaveExcel = Convert.ToBoolean(Session["IsExcel"].ToString());              // Get the Accessibitlity from Session
            if (IsSaveExcel)
            {
                objGenclass.SaveAsExcel(path);                                                // Save file as excel
            }
            // The browser opens the relative file path; the window name is fixed, so repeated
            // exports reuse one window.
            Script = "<script language=JavaScript>window.open('" + FilePath + "','" + Filename + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            
            // Registers the script at most once per request under this key.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))                      // for opening excel at client side
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", Script);
            }
        }
    }

    /// <summary>
    /// Writes a header row of column names, then each row's cells in column order via ToString, so
    /// DBNull shows as an empty cell; a table with no rows yields only the header.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        string html = "<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">";          //start table  
        //add header row  
        html += "<tr>";
        for (int i = 0; i < dt.Columns.Count; i++)
            html += "<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[i].ColumnName + "</td>";
        html += "</tr>";
        //add rows  
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            html += "<tr>";
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                html += "<td>" + dt.Rows[i][j].ToString() + "</td>";
            }
            html += "</tr>";
        }
        html += "</table>";         //close table  

        return html;
    }

    #endregion
}
