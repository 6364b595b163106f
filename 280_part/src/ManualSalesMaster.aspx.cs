/*
 * Lists manual sales records between two dates in a paged grid and offers Excel and text export
 * through a popup window. On first load, Page_Load sets the range to the previous calendar month.
 * btnGo_Click queries the view, binds from page 0 and stores the result in Session["ds"]. The
 * three navigators change the page, rebind from Session["ds"] and save the page index, page count
 * and a row figure in session. btnSelectedRecord_Click reruns the query and uses those saved
 * values to pick a page that still exists after rows were added or removed.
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
using Smile.net;

public partial class ManualSalesMaster : System.Web.UI.Page
{
    ManualSalesClass manualSales = new ManualSalesClass();
    Report monthNames = new Report();

    /// <summary>
    /// Scratch values the navigator handlers use to compute Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    /// <summary>
    /// Values for the default date range; they only live for one request.
    /// </summary>
    int Remain, daysInMonth, currentDay, currentMonth, currentYear;

   
    private void Page_Load(object sender, EventArgs e)
    {
        // Put user code to initialize the page here
        if (!this.Page.IsPostBack)
        {
            currentDay = System.DateTime.Today.Day;
            // AddMonths(-1).Month + 1 makes currentMonth - 1 the previous month's number, with the
            // year taken from that month: in January this gives 13 - 1 = 12 with last year, and in
            // March it gives 2 with this year.
            currentMonth = System.DateTime.Today.AddMonths(-1).Month + 1;
            currentYear = System.DateTime.Today.AddMonths(-1).Year;
            // A year divisible by 4 gives February 29 days below, e.g. a previous month of
            // February in a year with remainder 0.
            Remain = currentYear % 4;
            string currentMonthName;
            currentMonthName = monthNames.getMonthInWords(currentMonth-1);
            if ((Remain == 0) && (currentMonth-1 == 2))
            {
                daysInMonth = 29;
            }
            if ((Remain != 0) && (currentMonth-1 == 2))
            {
                daysInMonth = 28;
            }
            // Sets the previous month's length; exactly one of the four checks matches, since
            // currentMonth - 1 always lies between 1 and 12.
            if (((currentMonth-1 == 1) || (currentMonth-1 == 3) || (currentMonth-1 == 5) ||
                (currentMonth-1 == 7) || (currentMonth-1 == 8) || (currentMonth-1 == 10) ||
                (currentMonth-1 == 12)))
            {
                daysInMonth = 31;
            }
            if (((currentMonth-1 == 4) || (currentMonth-1 == 6) || (currentMonth-1 == 9) ||
                (currentMonth-1 == 11)))
            {
                daysInMonth = 30;
            }

            // The range runs from the first through the last day of the previous month, using the
            // month name from getMonthInWords.
            txtFromDate.Text = "1-" + currentMonthName + "-" + currentYear;

            txtToDate.Text = daysInMonth + "-" + currentMonthName + "-" + currentYear;

        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent attaches every handler, including Page_Load on the Load event,
        // before base.OnInit runs.
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgSales.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgSales_ItemDataBound);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btnGo_Click(object sender, System.EventArgs e)
    {
        Session["FromDate"] = txtFromDate.Text;
        Session["ToDate"] = txtToDate.Text;
        string strSql = "";
        
        // VoucherDate is compared against the two text boxes with single quotes doubled; style 106
        // formats the date shown in the grid.
        strSql = "SELECT Id, DistributorName, VoucherNumber, convert(varchar, VoucherDate,106) As VoucherDate ,CustomerName,ItemName,SaleQuantity FROM vw_ManualSales Where VoucherDate between '" + txtFromDate.Text.Trim().Replace("'", "''") + "' And '" + txtToDate.Text.Trim().Replace("'", "''") + "' order by Id";



        // Back to the first page, since the new result may have fewer pages than the page shown
        // before.
        dgSales.CurrentPageIndex = 0;
        dgSales.DataSource = manualSales.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

        dgSales.DataBind();
        // Navigators are shown only when the bound page has at least one item.
        if (dgSales.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // The stored copy is what BindGrid and the navigator handlers page through.
        Session["ds"] = manualSales.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        // The export and refresh buttons appear only after a search.
        Export.Visible = true;
        Text.Visible = true;
        btnSelectedRecord.Visible = true;
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        string strfile = "ManualSalesMaster.xls";
        string strrptname = "Manual Sales Master";
        string constype = "ms-excel";
        string strpage, astring;

        strpage = "ExportForm.aspx?filename=" + strfile + "&ReportHead=" + strrptname + "&ConType=" + constype;
        // Opens a small window named "san" and points it at ExportForm.aspx with the file name,
        // heading and content type in the query string; the script is written ahead of the page
        // markup.
        astring = "<Script language=javascript>mywin=window.open(\"\",\"san\",\"status=no,width=200,height=100,left=300,top=300\");mywin.location.href=\"" + strpage + "\";mywin.focus();</script>";
        Response.Write(astring);
    }

    private void Text_Click(object sender, System.EventArgs e)
    {
        // Same as Export_Click, but asks for a .txt file with the text content type.
        string strfile = "ManualSalesMaster.txt";
        string strrptname = "Manual Sales Master";
        string constype = "text";
        string strpage, astring;

        strpage = "ExportForm.aspx?filename=" + strfile + "&ReportHead=" + strrptname + "&ConType=" + constype;
        astring = "<Script language=javascript>mywin=window.open(\"\",\"san\",\"status=no,width=200,height=100,left=300,top=300\");mywin.location.href=\"" + strpage + "\";mywin.focus();</script>";
        Response.Write(astring);
    }

    /// <summary>
    /// Reruns the current date-range query and tries to keep the user near the page they were on,
    /// clamping the saved page to the new last page.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        int k;
        string strSql = "";
        strSql = "SELECT Id, DistributorName, VoucherNumber, VoucherDate,CustomerName,ItemName,SaleQuantity FROM vw_ManualSales Where VoucherDate between '" + txtFromDate.Text.Trim().Replace("'", "''") + "' And '" + txtToDate.Text.Trim().Replace("'", "''") + "' order by Id";
        DataSet ds = manualSales.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

        dgSales.DataSource = ds;
        

        Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        int RowCount1 = Convert.ToInt32(Session["SessiondsSELECT"]);
        int savedPageIndex = Convert.ToInt32(Session["SalesMasterPgIndex"]);
        int RowCount = Convert.ToInt32(Session["RowCount"]);
        int PgCount = Convert.ToInt32(Session["SalesMasterPgCount"]);
        // PC is the index of the last page, as saved by the navigators.
        int PC = PgCount - 1;

        if (RowCount != 0)
        {
            // k is zero when the new row count is an exact multiple of Session["RowCount"]; a zero
            // or missing RowCount also gives k = 0.
            k = RowCount1 % RowCount;
        }
        else
        {
            k = 0;
        }

        int Temp_PrevPage = Convert.ToInt32(Session["Pages"]);
        // Index of the last page for the new row count: with PageSize 10 and 25 rows, (25 + 9) /
        // 10 - 1 = 2; with 0 rows it is held at 0.
        int LastPage = Math.Max((RowCount1 + dgSales.PageSize - 1) / dgSales.PageSize - 1, 0);


        // With fewer rows than Session["RowCount"], paging starts again at page 0.
        if (RowCount1 < RowCount)
        {
            dgSales.CurrentPageIndex = 0;
            dgSales.DataBind();
        }
        else
        {
            // The saved page was before the saved last page, so it is kept unless the new data has
            // fewer pages.
            if (savedPageIndex < PC)
            {
                dgSales.CurrentPageIndex = Math.Min(savedPageIndex, LastPage);
                dgSales.DataBind();
                Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;

            }
            else
            {
                // The saved page was the last one and the row count divides evenly.
                if (k == 0)
                {
                    int New_PGcount = savedPageIndex - 1;
                    // A saved index of 0 has no earlier page, so it is kept.
                    if (New_PGcount < 0)
                    {
                        dgSales.CurrentPageIndex = Convert.ToInt32(Session["SalesMasterPgIndex"]);
                        dgSales.DataBind();

                    }
                    else
                    {
                        // Session["Pages"] is page count times the items on the last viewed page,
                        // e.g. 3 pages with 5 items shown gives 15. When the new row count equals
                        // it, the saved page is kept; otherwise the grid steps back one page,
                        // clamped to the new last page.
                        if (RowCount1 == Temp_PrevPage)
                        {
                            dgSales.CurrentPageIndex = Math.Min(savedPageIndex, LastPage);
                            dgSales.DataBind();

                            Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;

                        }
                        else
                        {
                            dgSales.CurrentPageIndex = Math.Min(savedPageIndex - 1, LastPage);
                            dgSales.DataBind();

                            Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;

                        }

                    }

                }
                else
                {
                    // With k nonzero, the saved page is kept, clamped to the new last page.
                    dgSales.CurrentPageIndex = Math.Min(savedPageIndex, LastPage);
                    dgSales.DataBind();

                }
            }


        }
        if (dgSales.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        Session["ds"] = manualSales.Search(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        Export.Visible = true;
        Text.Visible = true;
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Rebinds from the DataSet stored by the last search, so paging does not rerun the query.
    /// </summary>
    private void BindGrid()
    {
        dgSales.DataSource = (DataSet)Session["ds"];
        dgSales.DataBind();
    }

    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Clears the range and the grid and hides the buttons that need a search result; Session["ds"]
    /// is left as it was.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtFromDate.Text = "";
        txtToDate.Text = "";
        dgSales.DataSource = null;
        dgSales.DataBind();


        Export.Visible = false;
        Text.Visible = false;
        btnSelectedRecord.Visible = false;

    }

    /// <summary>
    /// Shows the page index carried in the command argument, then records the index, page count,
    /// item count and their product for btnSelectedRecord_Click. The left and right navigators
    /// below do the same.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgSales.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();

        //***** For PageIndex Problem *****//
        Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;
        Session["SalesMasterPgCount"] = dgSales.PageCount;
        Session["OldDataSet"] = dgSales.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // E.g. 4 pages with 10 items on the shown page stores 40.
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgSales.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();

        //***** For PageIndex Problem *****//
        Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;
        Session["SalesMasterPgCount"] = dgSales.PageCount;
        Session["OldDataSet"] = dgSales.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgSales.CurrentPageIndex = (int)e.CommandArgument;

        BindGrid();

        //***** For PageIndex Problem *****//
        Session["SalesMasterPgIndex"] = dgSales.CurrentPageIndex;
        Session["SalesMasterPgCount"] = dgSales.PageCount;
        Session["OldDataSet"] = dgSales.Items.Count;
        PageCount = Convert.ToInt32(Session["SalesMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgSales_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
    }

}
