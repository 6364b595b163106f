/*
 * Builds a sales-analysis page that lists the caller's permitted menu entries as tile buttons and
 * shows the result of the SQL text stored in a clicked tile's FORM_URL column in a paged grid. On
 * every request, CreateDynamicButton reads menu rights from SQL Server and rebuilds the tiles. A
 * tile click runs the stored query, cleans column names and cell text, and keeps both the
 * rewritten query text and the resulting DataSet in session. Generate reruns that cached query
 * after writing a date-range row through ODBC. Paging and Excel export reuse the cached DataSet
 * without querying again.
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
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Text;
using Smile.net;
using System.Drawing;

public partial class SalesAnalysis_NewDesign : System.Web.UI.Page
{
    /// <summary>
    /// Tables filled by the menu queries. They are instance fields, so each request starts with
    /// empty tables.
    /// </summary>
    private DataTable dt = new DataTable();
    /// <summary>
    /// Scratch table for the second menu query and the tile-click lookup. It is cleared before and
    /// after each use so one query's rows never mix with the next. Clear keeps the column
    /// definitions.
    /// </summary>
    private DataTable dt1 = new DataTable();
    /// <summary>
    /// Child entries of the current menu. Only whether it has zero rows matters. A second
    /// CreateDynamicButton call in the same request appends the rows again, which leaves that test
    /// unchanged.
    /// </summary>
    private DataTable dt2 = new DataTable();
    protected System.Web.UI.WebControls.Label lblPanelHeader;
    protected System.Web.UI.WebControls.Panel panelButton;
    protected System.Web.UI.HtmlControls.HtmlGenericControl inner;
    protected System.Web.UI.WebControls.Panel UserReg;
    protected AjaxControlToolkit.AccordionPane AccordionPane1;
    protected AjaxControlToolkit.Accordion UserAccordion;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label lblFromDate;
    protected System.Web.UI.WebControls.Label lblToDate;
    protected System.Web.UI.WebControls.Button btnGenerate;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Button btnDayPlus;
    protected System.Web.UI.WebControls.Button btnMonthPlus;
    protected System.Web.UI.WebControls.Button btnYearPlus;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.WebControls.Button Button2;
    protected System.Web.UI.WebControls.Button Button3;
    protected System.Web.UI.WebControls.TextBox txtFromDay;
    protected System.Web.UI.WebControls.TextBox txtFromMonth;
    protected System.Web.UI.WebControls.TextBox txtFromYear;
    protected System.Web.UI.WebControls.TextBox txtToDay;
    protected System.Web.UI.WebControls.TextBox txtToMonth;
    protected System.Web.UI.WebControls.TextBox txtToYear;
    protected System.Web.UI.WebControls.Button btnDayMinus;
    protected System.Web.UI.WebControls.Button btnMonthMinus;
    protected System.Web.UI.WebControls.Button btnYearMinus;
    protected System.Web.UI.WebControls.Button Button4;
    protected System.Web.UI.WebControls.Button Button5;
    protected System.Web.UI.WebControls.Button Button6;
    protected System.Web.UI.WebControls.Panel panelDashboard;
    protected System.Web.UI.WebControls.Panel Panel5;
    protected AjaxControlToolkit.AccordionPane AccordionPane6;
    protected AjaxControlToolkit.Accordion UserAccordion4;
    protected System.Web.UI.HtmlControls.HtmlTableCell Td12;
    protected System.Web.UI.WebControls.Label lblReportTitle;
    protected System.Web.UI.WebControls.DataGrid dgReportGrid;
    protected System.Web.UI.HtmlControls.HtmlGenericControl report;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    Export exp = new Export();
    string strLoginId = "";
    private SqlDataAdapter myAdapter;
    private SqlConnection conn;
    /// <summary>
    /// Static, so a single counter is shared by every request and user in the application;
    /// CreateDynamicButton increments it on each call.
    /// </summary>
    private static int global = 0;

    /// <summary>
    /// Copies of the paging values that the navigator handlers read back from session.
    /// </summary>
    int Oldds;
    int PageCount;
    /// <summary>
    /// Runs on every request, postbacks included. The tiles must be recreated each time so that
    /// ASP.NET can find the clicked dynamic button and raise DynamicButton_Click123. The query
    /// string must carry MenuId and Menu, and the session must carry LoginId; otherwise the
    /// ToString calls throw NullReferenceException.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        // Only the connection object is created here; each query method opens it and closes it
        // again.
        conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        Session["MasterMenu"] = Request.QueryString["MenuId"].ToString();
        // The menu caption comes straight from the query string, so it is HTML-encoded before it
        // goes into the label.
        lblPanelHeader.Text = HttpUtility.HtmlEncode(Request.QueryString["Menu"].ToString());

        CreateDynamicButton(Session["MasterMenu"].ToString());
        if (!IsPostBack)
        {
            // The navigators stay hidden on first load until some handler binds a report.
            navigatorSetting(false);
        }
        StringBuilder strbuder = new StringBuilder();

        // AppendLine places a line break after each word of the button caption.
        strbuder.AppendLine("Export");
        strbuder.AppendLine("To");
        strbuder.AppendLine("Excel");
        btnExcel.Text = strbuder.ToString();
        btnExcel.Style.Add("background-color", "rgb(182,211,129)");
    }

    /// <summary>
    /// DynamicButton_Click123 opens conn and does not close it itself, so the connection is closed
    /// here at the end of the page lifecycle.
    /// </summary>
    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
        if (conn != null)
        {
            conn.Close();
        }
    }

    /// <summary>
    /// Picks which menu entries to show, then renders them. The first query looks for permitted
    /// children (MAIN_MENU_ID equal to the query-string MenuId). If there are none, MenuId is
    /// treated as a single entry and selected by MENU_ID; otherwise all permitted children are
    /// selected.
    /// </summary>
    private void CreateDynamicButton(string menuid)
    {
        string MasterMenuId = Request.QueryString["MenuId"].ToString();

        SqlCommand cmd11 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND MAIN_MENU_ID = @MenuId", conn);
        cmd11.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
        cmd11.Parameters.AddWithValue("@MenuId", MasterMenuId);
        cmd11.CommandTimeout = 30;

        SqlDataAdapter da1111 = new SqlDataAdapter();
        da1111.SelectCommand = cmd11;

        // SqlConnection.Open throws InvalidOperationException on an already open connection, so
        // any open state is closed first.
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }

        conn.Open();
        try
        {
            da1111.Fill(dt2);
        }
        finally
        {
            conn.Close();
        }
        SqlCommand cmd111 = null;
        // Both queries return the same seven columns. Only the filter differs, so the tile loop
        // below works for either shape.
        if (dt2.Rows.Count == 0)
        {
            cmd111 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE, MENU_MASTER.MENU_ID,MENU_TEXT, FORM_URL, FORM_COLOR,TILE_SIZE FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND MENU_MASTER.MENU_ID = @MenuId", conn);
        }
        else
        {
            cmd111 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE,MENU_MASTER.MENU_ID, MENU_TEXT, FORM_URL, FORM_COLOR,TILE_SIZE FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND MAIN_MENU_ID = @MenuId", conn);
        }
        cmd111.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
        cmd111.Parameters.AddWithValue("@MenuId", MasterMenuId);
        cmd111.CommandTimeout = 30;

        SqlDataAdapter da111 = new SqlDataAdapter();
        da111.SelectCommand = cmd111;

        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }

        conn.Open();
        dt1.Rows.Clear();
        try
        {
            da111.Fill(dt1);
        }
        finally
        {
            conn.Close();
        }
        global++;
        // Callers run this again later in the same request, so clearing first keeps a second set
        // of buttons with the same IDs out of the panel.
        panelButton.Controls.Clear();

        int TableWidth = 0;
        inner.Style["width"] = TableWidth.ToString() + "px";
        // FORM_COLOR must be at least three comma-separated integers (red, green, blue) and
        // TILE_SIZE at least two (height, width). A non-numeric part throws FormatException, a
        // missing part throws IndexOutOfRangeException, and a colour part outside 0–255 throws
        // ArgumentException in Color.FromArgb.
        for (int count = 0; count < dt1.Rows.Count; count++)
        {
            string formImage = dt1.Rows[count]["FORM_IMAGE"].ToString();
            string Id = dt1.Rows[count]["MENU_ID"].ToString();
            string FormColor = dt1.Rows[count]["FORM_COLOR"].ToString();
            string[] NewColor = FormColor.Split(',');
            string TileSize = dt1.Rows[count]["TILE_SIZE"].ToString();
            string[] NewTile = TileSize.Split(',');
            Button btn = new Button();

            // The "Btn-" prefix is stripped again in DynamicButton_Click123, which takes the text
            // after the first '-'. For example, MENU_ID 42 gives "Btn-42", which gives back "42".
            btn.ID = "Btn-" + Id.ToString();
            btn.Height = int.Parse(NewTile[0]);
            btn.Width = int.Parse(NewTile[1]);
            btn.Text = dt1.Rows[count]["MENU_TEXT"].ToString();
            btn.CssClass = "button";
            btn.BackColor = System.Drawing.Color.FromArgb(int.Parse(NewColor[0]), int.Parse(NewColor[1]), int.Parse(NewColor[2]));

            btn.Attributes.Add("onMouseOver", "this.className='hooverbutton'");
            btn.Attributes.Add("onMouseOut", "this.className='static'");

            btn.Click += DynamicButton_Click123;

            panelButton.Controls.Add(btn);
            // Each tile adds its width plus a 30px gap. Tiles 250 and 150 wide give 250+30+150+30
            // = 460px for the container.
            TableWidth = TableWidth + int.Parse(NewTile[1].ToString()) + 30;
        }
        inner.Style["width"] = TableWidth.ToString() + "px";

        dt1.Rows.Clear();

    }

    /// <summary>
    /// Click handler for a tile, raised after Page_Load, so dt2 is already filled. Both branches
    /// build the same command. The menu id comes from the button ID, and only permitted entries are
    /// returned.
    /// </summary>
    private void DynamicButton_Click123(object sender, EventArgs e)
    {
        panelButton.Controls.Clear();

        Button dynamicButton = sender as Button;
        SqlCommand cmd3 = null;
        if (dt2.Rows.Count == 0)
        {
            cmd3 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE, MENU_TEXT, FORM_URL,FORM_COLOR FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND MENU_MASTER.MENU_ID = @MenuId", conn);
            cmd3.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            cmd3.Parameters.AddWithValue("@MenuId", dynamicButton.ID.ToString().Substring(dynamicButton.ID.ToString().IndexOf('-') + 1));
        }
        else
        {
            cmd3 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE, MENU_TEXT, FORM_URL,FORM_COLOR FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND MENU_MASTER.MENU_ID = @MenuId", conn);
            cmd3.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
            cmd3.Parameters.AddWithValue("@MenuId", dynamicButton.ID.ToString().Substring(dynamicButton.ID.ToString().IndexOf('-') + 1));

        }
        cmd3.CommandTimeout = 30;

        SqlDataAdapter da = new SqlDataAdapter();
        da.SelectCommand = cmd3;

        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        // The connection is opened here and left open; OnUnload closes it.
        conn.Open();
        dt1.Rows.Clear();
        da.Fill(dt1);
        // Rows[0] throws if the user has no access row for this id.
        lblReportTitle.Text = dt1.Rows[0]["MENU_TEXT"].ToString();
        string getFormColor = dt1.Rows[0]["FORM_COLOR"].ToString();
        string[] veryColor = getFormColor.Split(',');
        string strURL = dt1.Rows[0]["FORM_URL"].ToString();
        // An entry whose FORM_URL names this page itself runs no report query; it only rebuilds
        // the tiles.
        if (strURL != "SalesAnalysis_NewDesign.aspx")
        {

            // FORM_URL holds SQL text. It is split on the two characters "'," and needs at least
            // seven segments, or SPRes[6] throws. Replace swaps every occurrence of the seventh
            // segment's text, wherever it appears, for a quote plus the login id with its single
            // quotes doubled. For example, a segment "'old" becomes "'jdoe".
            string[] SPRes = strURL.Split(new string[] { "'," }, StringSplitOptions.None);
            DateTime currentTime = System.DateTime.Now;
            string strSPS1 = Convert.ToString(DateTime.Parse(currentTime.ToString()).ToString("yyyyMMMddhhmmss"));
            strURL = strURL.Replace(SPRes[6], "'" + (strLoginId ?? "").Replace("'", "''"));

            DataSet ds1 = new DataSet();
            SqlDataAdapter myAdapter = new SqlDataAdapter(strURL, conn);

            // A CommandTimeout of 0 means ADO.NET waits without limit.
            myAdapter.SelectCommand.CommandTimeout = 0;
            // The rewritten text is what btnGenerate_Click later reads, so Generate depends on a
            // tile having been clicked in this session.
            Session["url"] = strURL;
            myAdapter.Fill(ds1);

            // Header cleanup. A '}' after position 0 keeps the text after the first '}'; otherwise
            // any ':' keeps the text after the first ':'. For example, "{x}Amount" becomes
            // "Amount" and "Sales:Qty" becomes "Qty". Two headers reducing to the same name throw
            // DuplicateNameException.
            for (int i = 0; i <= ds1.Tables[0].Columns.Count - 1; i++)
            {
                if (ds1.Tables[0].Columns[i].ToString().IndexOf("}") > 0)
                {
                    ds1.Tables[0].Columns[i].ColumnName = ds1.Tables[0].Columns[i].ToString().Substring(ds1.Tables[0].Columns[i].ToString().IndexOf("}") + 1);
                }
                else if (ds1.Tables[0].Columns[i].ToString().IndexOf(":") >= 0)
                {
                    ds1.Tables[0].Columns[i].ColumnName = ds1.Tables[0].Columns[i].ToString().Substring(ds1.Tables[0].Columns[i].ToString().IndexOf(":") + 1);
                }
                ds1.Tables[0].AcceptChanges();

            }
            int iCalculator = ds1.Tables[0].Columns.Count;
            System.Int32 dscount = ds1.Tables[0].Rows.Count;
            // Cell cleanup. Any value containing '{' is cut to the text after the first '}'. With
            // no '}', IndexOf returns -1, Substring(0) keeps the whole string, and the value is
            // written back unchanged.
            for (int k = 0; k < dscount; k++)
            {
                for (int iCounter = 0; iCounter < iCalculator; iCounter++)
                {
                    var OriginalValue = ds1.Tables[0].Rows[k].ItemArray.GetValue(iCounter).ToString();
                    if (OriginalValue.IndexOf("{") >= 0)
                    {
                        int location = OriginalValue.IndexOf("}");
                        string result = OriginalValue.Substring(location + 1);
                        OriginalValue = result;
                        ds1.Tables[0].Rows[k][iCounter] = OriginalValue;
                    }
                }
            }
            ds1.Tables[0].AcceptChanges();
            // This DataSet is what the navigators page through and what Excel export writes.
            Session["ds"] = ds1;
            // The new result always starts on its first page.
            dgReportGrid.CurrentPageIndex = 0;
            dgReportGrid.DataSource = ds1;
            dgReportGrid.DataBind();
        }

        // The panel was cleared at the start of this handler, so the tiles are rebuilt.
        CreateDynamicButton(Session["MasterMenu"].ToString());
        dt1.Rows.Clear();
        btnGenerate.Enabled = true;
        navigatorSetting(true);
    }

    protected void btnHome_Click(object sender, EventArgs e)
    {
    }

    protected void Button7_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// The six text boxes must hold integers forming a real date. Non-numeric text throws
    /// FormatException, and an impossible day or month throws ArgumentOutOfRangeException.
    /// Session["url"] must already hold a tile's query.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        DateTime FromDate = new DateTime(Convert.ToInt32(txtFromYear.Text), Convert.ToInt32(txtFromMonth.Text), Convert.ToInt32(txtFromDay.Text));
        DateTime ToDate = new DateTime(Convert.ToInt32(txtToYear.Text), Convert.ToInt32(txtToMonth.Text), Convert.ToInt32(txtToDay.Text));
        string url = Session["url"].ToString();
        string[] SPRes = url.Split(new string[] { "'," }, StringSplitOptions.None);
        DateTime currentTime = System.DateTime.Now;
        // The key is Session["UserId"] plus a timestamp. Its "hh" is a 12-hour clock, so morning
        // and afternoon hours give the same digits, and two runs by one user within the same
        // second produce the same key.
        string strSPS = Convert.ToString(DateTime.Parse(currentTime.ToString()).ToString("yyyyMMMddhhmmss"));
        string strSPS1 = (string)Session["UserId"] + strSPS;
        // A row with the key and a VoucherDate range is written first, using the separate
        // "ConnectionString" setting. The dates are formatted as dd/MMM/yyyy inside double quotes.
        // InsertTimeStamp swallows ODBC errors, so the query below runs even if this insert
        // failed.
        InsertTimeStamp(ConfigurationSettings.AppSettings["ConnectionString"], strSPS1, "WHERE VoucherDate>=\"" + FromDate.ToString("dd/MMM/yyyy") + "\" and VoucherDate<= \"" + ToDate.ToString("dd/MMM/yyyy") + "\"");
        // The split is taken from the already rewritten session text. Its third segment is
        // replaced by a quote plus the key, and its seventh by the login id, in the same way as in
        // DynamicButton_Click123.
        url = url.Replace(SPRes[2], "'" + strSPS1.Replace("'", "''"));
        url = url.Replace(SPRes[6], "'" + (strLoginId ?? "").Replace("'", "''"));

        DataSet ds1 = new DataSet();
        SqlDataAdapter myAdapter = new SqlDataAdapter(url, conn);

        myAdapter.SelectCommand.CommandTimeout = 0;
        myAdapter.Fill(ds1);

        int iCalculator = ds1.Tables[0].Columns.Count;
        System.Int32 dscount = ds1.Tables[0].Rows.Count;
        // Same header and cell cleanup as the tile handler. Renaming changes no counts, so the
        // recomputed iCalculator and dscount equal the earlier values.
        for (int j = 0; j <= ds1.Tables[0].Columns.Count - 1; j++)
        {
            if (ds1.Tables[0].Columns[j].ToString().IndexOf("}") > 0)
            {
                ds1.Tables[0].Columns[j].ColumnName = ds1.Tables[0].Columns[j].ToString().Substring(ds1.Tables[0].Columns[j].ToString().IndexOf("}") + 1);
            }
            else if (ds1.Tables[0].Columns[j].ToString().IndexOf(":") >= 0)
            {
                ds1.Tables[0].Columns[j].ColumnName = ds1.Tables[0].Columns[j].ToString().Substring(ds1.Tables[0].Columns[j].ToString().IndexOf(":") + 1);
            }
            ds1.Tables[0].AcceptChanges();

        }
        iCalculator = ds1.Tables[0].Columns.Count;
        dscount = ds1.Tables[0].Rows.Count;
        for (int k = 0; k < dscount; k++)
        {
            for (int iCounter = 0; iCounter < iCalculator; iCounter++)
            {
                var OriginalValue = ds1.Tables[0].Rows[k].ItemArray.GetValue(iCounter).ToString();
                if (OriginalValue.IndexOf("{") >= 0)
                {
                    int location = OriginalValue.IndexOf("}");
                    string result = OriginalValue.Substring(location + 1);
                    OriginalValue = result;
                    ds1.Tables[0].Rows[k][iCounter] = OriginalValue;
                }
            }
        }
        ds1.Tables[0].AcceptChanges();

        Session["ds"] = ds1;
        dgReportGrid.CurrentPageIndex = 0;
        dgReportGrid.DataSource = ds1;
        dgReportGrid.DataBind();
        navigatorSetting(true);
        // CreateDynamicButton clears the panel before adding tiles, so rebuilding after
        // Page_Load's call does not duplicate them.
        CreateDynamicButton(Session["MasterMenu"].ToString());
        dt1.Rows.Clear();
        navigatorSetting(true);
     }

    /// <summary>
    /// Rebinds the cached session DataSet at the grid's current page index without querying again.
    /// </summary>
    private void BindGrid()
    {
        dgReportGrid.DataSource = (DataSet)Session["ds"];
        dgReportGrid.DataBind();
    }

    /// <summary>
    /// Shows or hides all three navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Writes the cached report to a file named UserName_Title_timestamp.extension, with the
    /// extension taken lower-cased from session. The path is resolved relative to the page, and a
    /// startup script opens the file in a popup. The script key "clientScript" is registered only
    /// once per request. The ErrorLocation and ErrorPosition session entries record how far the
    /// method got. Only OdbcException is caught and logged; any other exception propagates.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string strFileRPath = string.Empty;
        string strFilePath = string.Empty;
        string strTemp = string.Empty;
        Session["ErrorLocation"] = "Error in SalesAnalysis_NewDesign.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before btnExcel_Click()";
        try
        {
            strTemp = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            strFileRPath = (string)Session["UserName"] + "_" + lblReportTitle.Text + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strTemp;

            string FileName;

            FileName = exp.Export_Master_Excel((string)Session["CompName"], lblReportTitle.Text, "", "", (string)Session["rptCriteria"], (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling Export()";
            strFilePath = Server.MapPath(strFileRPath);
            exp.AddExcelObject(strFilePath, FileName, strTemp);
            string strPath3 = "<script language=JavaScript>window.open('" + strFileRPath + "', '" + lblReportTitle.Text + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strPath3);

            }
        }
        catch (OdbcException odbcEX)
        {
            exp.WriteToLog("  SalesAnalysis_NewDesign.aspx.cs :btnExcel_Click()", odbcEX.ToString());
        }

    }

    /// <summary>
    /// Inserts one (Id, WhereClause) row inside an ODBC transaction. The "?" placeholders are
    /// positional, so the parameter order, not the names, decides which value fills each one. On
    /// OdbcException the transaction is rolled back if it began, the message goes to the console,
    /// and nothing is rethrown, so callers carry on. If Open fails, objTrans is still null and no
    /// rollback is tried. The connection is closed in every case.
    /// </summary>
    public void InsertTimeStamp(string ConnectionString, string Id, string WhereClause)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, InsertTimeStamp Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection objConn = new OdbcConnection();
        OdbcCommand objCommand = new OdbcCommand();
        OdbcTransaction objTrans = null;

        try
        {
            objConn.ConnectionString = ConnectionString;
            objConn.Open();

            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            objTrans = objConn.BeginTransaction();

            objCommand.Connection = objConn;
            objCommand.Transaction = objTrans;

            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            String strInsertStatement;
            strInsertStatement = "Insert Into STOREDPROCEDUREWHERECLAUSE Values(?, ?)";
            objCommand.CommandText = strInsertStatement;
            objCommand.Parameters.AddWithValue("@Id", (object)Id ?? DBNull.Value);
            objCommand.Parameters.AddWithValue("@WhereClause", WhereClause.Trim());
            objCommand.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            objTrans.Commit();
        }
        catch (OdbcException odbcEX)
        {
            if (objTrans != null)
            {
                objTrans.Rollback();
            }

            Console.WriteLine(odbcEX.Message.ToString());
        }
        finally
        {
            objConn.Close();
        }
    }

    /// <summary>
    /// CommandArgument must be a boxed int page index, or the cast throws. After rebinding, the
    /// handler stores the page index, the page count, and the row count of the page shown.
    /// Session["Pages"] is pages times rows on the current page: 5 pages with 20 rows shown gives
    /// 100, while a short last page of 7 rows gives 35.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command for the centre navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command for the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
}
