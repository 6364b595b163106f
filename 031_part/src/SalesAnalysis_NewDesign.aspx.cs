/*
 * Renders a report page whose menu tiles and report queries come from the MENU_MASTER tables,
 * limited to rows the logged-in user has access rights for. Every request rebuilds the tile
 * buttons in CreateDynamicButton. A tile click reads that tile's FORM_URL as SQL text, puts the
 * login id into one argument, runs it, and strips brace and colon prefixes from column names and
 * cell values. The resulting DataSet and the rewritten SQL go into Session["ds"] and
 * Session["url"]; date-range generation, paging and Excel export all read them, so generation
 * depends on a tile having been clicked earlier in the session. Before it runs the query,
 * date-range generation stores a WHERE clause through ODBC under a timestamp key and writes that
 * key into the query.
 */
using System;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data;
using AjaxControlToolkit;
using Smile.net;
using CLReportsWeb;
using System.Data.Odbc;
using System.Drawing;

public class SalesAnalysis_NewDesign : System.Web.UI.Page
{
    protected Label lblPanelHeader;
    protected Panel panelButton;
    protected HtmlGenericControl inner;
    protected Panel UserReg;
    protected AccordionPane AccordionPane1;
    protected Accordion UserAccordion;
    protected Label Label1;
    protected Label lblFromDate;
    protected Label lblToDate;
    protected Button btnGenerate;
    protected Button btnExcel;
    protected Button btnDayPlus;
    protected Button btnMonthPlus;
    protected Button btnYearPlus;
    protected Button Button1;
    protected Button Button2;
    protected Button Button3;
    protected TextBox txtFromDay;
    protected TextBox txtFromMonth;
    protected TextBox txtFromYear;
    protected TextBox txtToDay;
    protected TextBox txtToMonth;
    protected TextBox txtToYear;
    protected Button btnDayMinus;
    protected Button btnMonthMinus;
    protected Button btnYearMinus;
    protected Button Button4;
    protected Button Button5;
    protected Button Button6;
    protected Panel panelDashboard;
    protected Panel Panel5;
    protected AccordionPane AccordionPane6;
    protected Accordion UserAccordion4;
    protected HtmlTableCell ReportCell;
    protected Label lblReportTitle;
    protected DataGrid dgReportGrid;
    protected HtmlGenericControl report;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;

    DataTable dt = new DataTable();
    /// <summary>
    /// Scratch table for menu rows; CreateDynamicButton and the tile click both fill it and clear
    /// its rows after use, so it holds nothing between steps.
    /// </summary>
    DataTable dt1 = new DataTable();
    /// <summary>
    /// Child menus of the current MenuId for this user; its row count decides whether the tiles are
    /// those children or the menu item itself.
    /// </summary>
    DataTable dt2 = new DataTable();
    SqlDataAdapter myAdapter;
    /// <summary>
    /// Created fresh in Page_Load from the SqlConnectionString app setting; each query method
    /// closes and reopens it before filling, and OnUnload closes it at the end of the request.
    /// </summary>
    SqlConnection conn;
    /// <summary>
    /// Typed access to the current request's profile and application instance.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }

    /// <summary>
    /// Static, so one counter is shared by every instance of this page in the application;
    /// CreateDynamicButton increments it on each call.
    /// </summary>
    static int global;
    /// <summary>
    /// Export helper used to build the Excel file and to log ODBC errors during export.
    /// </summary>
    Export exp = new Export();
    string strLoginId = "";
    /// <summary>
    /// Set by the navigator handlers from the session copies of page count and item count.
    /// </summary>
    int Oldds, PageCount;
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        conn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"].ToString());
        // MenuId and Menu must be in the query string; ToString on a missing value throws
        // NullReferenceException. MenuId is kept in session so later handlers rebuild the same
        // tiles.
        Session["MasterMenu"] = Request.QueryString["MenuId"].ToString();
        lblPanelHeader.Text = HttpUtility.HtmlEncode(Request.QueryString["Menu"].ToString());

        // Runs on every request, postbacks included, because the tile buttons are created in code
        // and must exist again before ASP.NET can raise their Click event.
        CreateDynamicButton(Session["MasterMenu"].ToString());

        if (!IsPostBack)
        {
            // Navigators stay hidden until a report has been bound.
            navigatorSetting(false);
        }
        // AppendLine puts each word on its own line of the button caption.
        btnExcel.Text = new StringBuilder().AppendLine("Export").AppendLine("To").AppendLine("Excel").ToString();
        btnExcel.Style.Add("background-color", "rgb(182,211,129)");
    }

    /// <summary>
    /// Closes the connection after the page is done, because the query methods leave it open after
    /// Fill.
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
    /// Reads MenuId from the query string and builds one styled button per menu row the user may
    /// see, sizing the scrolling container to fit them.
    /// </summary>
    void CreateDynamicButton(string menuid)
    {
        string Query = Request.QueryString["MenuId"].ToString();
        SqlCommand myCommand = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND MAIN_MENU_ID = @MenuId", conn);
        myCommand.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
        myCommand.Parameters.AddWithValue("@MenuId", Query);
        myCommand.CommandTimeout = 30;

        SqlDataAdapter myAdapter = new SqlDataAdapter();
        myAdapter.SelectCommand = myCommand;
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();

        myAdapter.Fill(dt2);
        SqlCommand myCommand1=null;

        // No child rows means the menu id is a leaf, so the second query loads that single item as
        // the only tile; otherwise it loads every active child the user has rights to.
        if (dt2.Rows.Count == 0)
        {
            myCommand1 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE, MENU_MASTER.MENU_ID,MENU_TEXT, FORM_URL, FORM_COLOR,TILE_SIZE FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND MENU_MASTER.MENU_ID = @MenuId", conn);
        }
        else
        {
            myCommand1 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE,MENU_MASTER.MENU_ID, MENU_TEXT, FORM_URL, FORM_COLOR,TILE_SIZE FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND MAIN_MENU_ID = @MenuId", conn);
        }
        myCommand1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
        myCommand1.Parameters.AddWithValue("@MenuId", Query);
        myCommand1.CommandTimeout = 30;

       SqlDataAdapter myAdapter1 = new SqlDataAdapter();
        myAdapter1.SelectCommand = myCommand1;
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        // Cleared before Fill so rows from an earlier use do not mix in.
        dt1.Rows.Clear();

        myAdapter1.Fill(dt1);

        global++;
        panelButton.Controls.Clear();
        int width = 0;
        inner.Style["width"] = width.ToString() + "px";
        for (int i = 0; i < dt1.Rows.Count; i++)
        {
            string strBtnName = dt1.Rows[i]["FORM_IMAGE"].ToString();
            string strbtnId = dt1.Rows[i]["MENU_ID"].ToString();
            string strSplitColor = dt1.Rows[i]["FORM_COLOR"].ToString();
            // FORM_COLOR is read as "r,g,b" and TILE_SIZE as "height,width"; int.Parse throws
            // FormatException on a non-number, and fewer parts throw IndexOutOfRangeException.
            string[] spColor = strSplitColor.Split(',');
            String strTilesize = dt1.Rows[i]["TILE_SIZE"].ToString();
            string[] tileSize = strTilesize.Split(',');
            Button btn = new Button();
            // DynamicButton_Click123 takes everything after the first hyphen of this ID as the
            // menu id to look up.
            btn.ID = "Btn-" + strbtnId.ToString();
            btn.Height = int.Parse(tileSize[0]);
            btn.Width = int.Parse(tileSize[1]);
            btn.Text = dt1.Rows[i]["MENU_TEXT"].ToString();
            btn.CssClass = "button";
            // Each colour part must be 0 to 255, or Color.FromArgb throws ArgumentException.
            btn.BackColor = Color.FromArgb(int.Parse(spColor[0]), int.Parse(spColor[1]), int.Parse(spColor[2]));
            btn.Attributes.Add("onMouseOver", "this.className='hooverbutton'");
            btn.Attributes.Add("onMouseOut", "this.className='static'");
            // The handler is attached again on every rebuild, which is what lets a postback from
            // this tile reach DynamicButton_Click123.
            btn.Click += new System.EventHandler(DynamicButton_Click123);
            panelButton.Controls.Add(btn);
            // Each tile adds its width plus 30 pixels; tile widths 150 and 200 give 180 + 230 =
            // 410px for the inner container.
            width = width + (int.Parse(tileSize[1].ToString()) + 30);
        }
        inner.Style["width"] = width.ToString() + "px";
        dt1.Rows.Clear();

    }

    /// <summary>
    /// Looks up the clicked tile's menu item; when its FORM_URL is a query rather than this page's
    /// own name, runs it, cleans the result and binds it to the grid.
    /// </summary>
    private void DynamicButton_Click123(object sender, EventArgs e)
    {
        // Tiles are removed here and rebuilt at the end by CreateDynamicButton.
        panelButton.Controls.Clear();
        Button newButton = sender as Button;
        SqlCommand myCommand1=null;
        if (dt2.Rows.Count == 0)
        {
            myCommand1 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE, MENU_TEXT, FORM_URL,FORM_COLOR FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND MENU_MASTER.MENU_ID = @MenuId", conn);
        }
        else
        {
            myCommand1 = new SqlCommand("SELECT FORM_NAME, FORM_IMAGE, MENU_TEXT, FORM_URL,FORM_COLOR FROM MENU_MASTER, MENU_MASTER_ACCESSRIGHTS WHERE ISACTIVE = 1 AND MENU_MASTER.MENU_ID = MENU_MASTER_ACCESSRIGHTS.ControlId AND MENU_MASTER_ACCESSRIGHTS.UserId=@UserId AND MENU_MASTER.MENU_ID = @MenuId", conn);
        }
        myCommand1.Parameters.AddWithValue("@UserId", Session["LoginId"].ToString());
        // A button ID of "Btn-42" yields menu id "42".
        myCommand1.Parameters.AddWithValue("@MenuId", newButton.ID.ToString().Substring(newButton.ID.ToString().IndexOf('-') + 1));

        myCommand1.CommandTimeout = 30;

        SqlDataAdapter myAdapter1 = new SqlDataAdapter();
        myAdapter1.SelectCommand = myCommand1;
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
        conn.Open();
        dt1.Rows.Clear();

        myAdapter1.Fill(dt1);

        // Rows[0] throws IndexOutOfRangeException if the query returns nothing for the clicked id,
        // for example when the user no longer has rights to it.
        lblReportTitle.Text = dt1.Rows[0]["MENU_TEXT"].ToString();
        string strSplitColor1 = dt1.Rows[0]["FORM_COLOR"].ToString();
        string[] spColor1 = strSplitColor1.Split(',');
        string sql = dt1.Rows[0]["FORM_URL"].ToString();
        // A FORM_URL equal to this page's name means the tile has no query, so only the tiles and
        // navigators are refreshed.
        if (sql != "SalesAnalysis_NewDesign.aspx")
        {
            string[] strSplit;
            // FORM_URL holds SQL with quoted, comma-separated arguments; splitting on "'," gives
            // pieces after the first that start with a quote, so strSplit[6] is the text after the
            // sixth "'," and at least seven pieces are needed. String.Replace swaps every
            // occurrence of that text, not only that argument.
            strSplit = sql.Split(new[] { "'," }, StringSplitOptions.None);
            DataSet myDataSet = new DataSet();
            SqlDataAdapter myCommand;
            DateTime result = System.DateTime.Now;
            string currentSystemDate = Convert.ToString(System.DateTime.Parse(result.ToString()).ToString("yyyyMMMddhhmmss"));
            sql = sql.Replace(strSplit[6], "'" + strLoginId);
            myDataSet = new DataSet();
            myCommand = new SqlDataAdapter(sql, conn);
            // 0 means the command waits with no time limit.
            myCommand.SelectCommand.CommandTimeout = 0;
            // This login-rewritten query is what btnGenerate_Click later reuses.
            Session["url"] = sql;
            myCommand.Fill(myDataSet);
            for (int j = 0; j <= myDataSet.Tables[0].Columns.Count - 1; j++)
            {
                // A "}" after the first character keeps the text after it, so "{1}Amount" becomes
                // "Amount"; otherwise a ":" anywhere keeps the text after it, so "Sales:Qty"
                // becomes "Qty".
                if (myDataSet.Tables[0].Columns[j].ToString().IndexOf("}") > 0)
                {
                    myDataSet.Tables[0].Columns[j].ColumnName = myDataSet.Tables[0].Columns[j].ToString().Substring(myDataSet.Tables[0].Columns[j].ToString().IndexOf("}") + 1);
                }
                else if (myDataSet.Tables[0].Columns[j].ToString().IndexOf(":") >= 0)
                {
                    myDataSet.Tables[0].Columns[j].ColumnName = myDataSet.Tables[0].Columns[j].ToString().Substring(myDataSet.Tables[0].Columns[j].ToString().IndexOf(":") + 1);
                }
                myDataSet.Tables[0].AcceptChanges();
            }
            int colCount = myDataSet.Tables[0].Columns.Count;
            int rowCount = myDataSet.Tables[0].Rows.Count;
            for (int rowCnt = 0; rowCnt < rowCount; rowCnt++)
            {
                for (int colCnt = 0; colCnt < colCount; colCnt++)
                {
                    // A cell holding "{" keeps only the text after the first "}", so "{b}123"
                    // becomes "123"; with no "}" IndexOf gives -1 and Substring(0) keeps the whole
                    // value.
                    string rowval = myDataSet.Tables[0].Rows[rowCnt].ItemArray.GetValue(colCnt).ToString();
                    if (rowval.IndexOf("{") >= 0)
                    {
                        int positionExist;
                        positionExist = rowval.IndexOf("}");
                        string remainingString;
                        remainingString = rowval.Substring(positionExist + 1);
                        rowval = remainingString;
                        myDataSet.Tables[0].Rows[rowCnt][colCnt] = rowval;
                    }
                }
            }

            myDataSet.Tables[0].AcceptChanges();
            // The cleaned DataSet is cached so paging and Excel export work without querying
            // again.
            Session["ds"] = myDataSet;
            dgReportGrid.CurrentPageIndex = 0;
            dgReportGrid.DataSource = myDataSet;
            dgReportGrid.DataBind();
        }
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
    /// Runs the tile's stored query again for the entered date range, then rebinds the grid from
    /// the first page.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // The text boxes must hold numbers forming a real date; otherwise Convert.ToInt32 throws
        // FormatException or the DateTime constructor throws ArgumentOutOfRangeException.
        DateTime dtFrom = new DateTime(Convert.ToInt32(txtFromYear.Text), Convert.ToInt32(txtFromMonth.Text), Convert.ToInt32(txtFromDay.Text));
        DateTime dtTo = new DateTime(Convert.ToInt32(txtToYear.Text), Convert.ToInt32(txtToMonth.Text), Convert.ToInt32(txtToDay.Text));
        // Session["url"] is set only by a tile click; without it ToString throws
        // NullReferenceException.
        string sql = Session["url"].ToString();
        string[] strSplit;
        strSplit = sql.Split(new[] { "'," }, StringSplitOptions.None);

        DateTime result = System.DateTime.Now;
        DateTime dt_ = System.DateTime.Parse(result.ToString());
        string currentSystemDate;
        // The key is Session["UserId"] followed by the time as four-digit year, abbreviated month
        // name, day, 12-hour hour, minutes and seconds, so two clicks by one user in the same
        // second give the same key.
        currentSystemDate = Convert.ToString(dt_.ToString("yyyyMMMddhhmmss"));
        string strValue = (string)Session["UserId"] + currentSystemDate;
        // Stores the VoucherDate range, with dates as dd/MMM/yyyy inside double quotes, in
        // STOREDPROCEDUREWHERECLAUSE under that key before the query runs.
        InsertTimeStamp(ConfigurationSettings.AppSettings["ConnectionString"], strValue, "WHERE VoucherDate>=\"" + dtFrom.ToString("dd/MMM/yyyy") + "\" and VoucherDate<= \"" + dtTo.ToString("dd/MMM/yyyy") + "\"");
        // strSplit[2] is the text after the second "',"; replacing it with a quote and the key
        // puts the key into that argument.
        sql = sql.Replace(strSplit[2], "'" + strValue);
        sql = sql.Replace(strSplit[6], "'" + strLoginId);
        DataSet myDataSet = new DataSet();
        SqlDataAdapter myCommand = new SqlDataAdapter(sql, conn);
        myCommand.SelectCommand.CommandTimeout = 0;
        myCommand.Fill(myDataSet);
        {
            for (int j = 0; j <= myDataSet.Tables[0].Columns.Count - 1; j++)
            {
                if (myDataSet.Tables[0].Columns[j].ToString().IndexOf("}") > 0)
                {
                    myDataSet.Tables[0].Columns[j].ColumnName = myDataSet.Tables[0].Columns[j].ToString().Substring(myDataSet.Tables[0].Columns[j].ToString().IndexOf("}") + 1);
                }
                else if (myDataSet.Tables[0].Columns[j].ToString().IndexOf(":") >= 0)
                {
                    myDataSet.Tables[0].Columns[j].ColumnName = myDataSet.Tables[0].Columns[j].ToString().Substring(myDataSet.Tables[0].Columns[j].ToString().IndexOf(":") + 1);
                }
                myDataSet.Tables[0].AcceptChanges();
            }
            int colCount = myDataSet.Tables[0].Columns.Count;
            {
                int rowCount = myDataSet.Tables[0].Rows.Count;
                {
                    for (int rowCnt = 0; rowCnt < rowCount; rowCnt++)
                    {
                        for (int colCnt = 0; colCnt < colCount; colCnt++)
                        {
                            string rowval = myDataSet.Tables[0].Rows[rowCnt].ItemArray.GetValue(colCnt).ToString();
                            if (rowval.IndexOf("{") >= 0)
                            {
                                int positionExist;
                                positionExist = rowval.IndexOf("}");
                                string remainingString;
                                remainingString = rowval.Substring(positionExist + 1);
                                rowval = remainingString;
                                myDataSet.Tables[0].Rows[rowCnt][colCnt] = rowval;
                            }
                        }
                    }

                    myDataSet.Tables[0].AcceptChanges();
                    Session["ds"] = myDataSet;
                    dgReportGrid.CurrentPageIndex = 0;
                    dgReportGrid.DataSource = myDataSet;
                    dgReportGrid.DataBind();
                    navigatorSetting(true);
                    // Tiles are rebuilt after binding so the panel matches the current menu again.
                    CreateDynamicButton(Session["MasterMenu"].ToString());
                    dt1.Rows.Clear();
                    navigatorSetting(true);
                }
            }
        }

    }

    /// <summary>
    /// Rebinds the grid from the cached DataSet without any database query; a DataGrid shows a new
    /// CurrentPageIndex only after DataBind.
    /// </summary>
    private void BindGrid()
    {
        {
            dgReportGrid.DataSource = (DataSet)Session["ds"];
            dgReportGrid.DataBind();
        }
    }

    /// <summary>
    /// Shows or hides all three page navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;

    }

    /// <summary>
    /// Writes the cached report to a file under the site and opens it in a popup window through a
    /// startup script.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {

        string strFileName = string.Empty;
        string FileName = string.Empty;
        string fileExt = string.Empty;
        Session["ErrorLocation"] = "Error in SalesAnalysis_NewDesign.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before btnExcel_Click()";
        try
        {
            // The extension comes from the session and is lower-cased; with no value
            // Convert.ToString gives an empty string and the name ends in a bare dot.
            fileExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            strFileName = Session["UserName"] + "_" + lblReportTitle.Text + "_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + fileExt;

            string strHTMLContent;
            strHTMLContent = string.Empty;

            // Builds the export content from the cached DataSet, company name, title and
            // Session["rptCriteria"]; AddExcelObject then receives that content with the mapped
            // server path and extension.
            strHTMLContent = exp.Export_Master_Excel((string)Session["CompName"], lblReportTitle.Text, "", "", (string)Session["rptCriteria"], (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling Export()";
            FileName = Server.MapPath(strFileName);
            exp.AddExcelObject(FileName, strHTMLContent, fileExt);
            string strScript;
            // File name and title are JavaScript-encoded before they go into the script, and the
            // popup opens the file by the same relative name that Server.MapPath resolved.
            strScript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(strFileName) + "', '" + HttpUtility.JavaScriptStringEncode(lblReportTitle.Text) + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registering under a fixed key adds the popup script at most once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }

        }
        catch (OdbcException err)
        {
            // Only OdbcException is caught and logged here; any other exception leaves the
            // handler.
            exp.WriteToLog("  SalesAnalysis_NewDesign.aspx.cs :btnExcel_Click()", err.ToString());
        }
    }
    /// <summary>
    /// Inserts one (Id, WhereClause) row through ODBC inside a transaction, updating
    /// Session["ErrorPosition"] as each step completes.
    /// </summary>
    public void InsertTimeStamp(string ConnectionString, string Id, string WhereClause)
    {
        HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, InsertTimeStamp Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection myConn = new OdbcConnection();
        OdbcCommand insCommand = new OdbcCommand();
        OdbcTransaction myTrans = null;
        try
        {
            myConn.ConnectionString = ConnectionString;
            myConn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            myTrans = myConn.BeginTransaction();
            insCommand.Connection = myConn;
            insCommand.Transaction = myTrans;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            // ODBC parameters are positional, so the two AddWithValue calls must stay in Id,
            // WhereClause order to match the table's column order.
            string strInsCommandText = "Insert Into STOREDPROCEDUREWHERECLAUSE Values(?, ?)";
            insCommand.CommandText = strInsCommandText;
            insCommand.Parameters.AddWithValue("?", Id);
            insCommand.Parameters.AddWithValue("?", WhereClause.Trim());
            insCommand.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            myTrans.Commit();

        }
        catch (OdbcException err)
        {
            // An OdbcException is rolled back and written only to the console, so the caller goes
            // on to run its report even when the insert failed.
            if (myTrans != null)
            {
                myTrans.Rollback();
            }
            Console.WriteLine(err.Message.ToString());

        }
        finally
        {
            // Closes the connection whether the insert committed, rolled back or threw.
            myConn.Close();
        }
    }

    /// <summary>
    /// The page index arrives boxed in CommandArgument, and the cast throws InvalidCastException if
    /// it is not an int. Session["Pages"] is page count times the rows on the current page: 5 pages
    /// with 20 rows gives 100, and a last page of 7 rows gives 35.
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
    /// Same paging steps as the left navigator, for the centre control.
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
    /// Same paging steps as the left navigator, for the right control.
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
