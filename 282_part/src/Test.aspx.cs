/*
 * Runs a report query and shows its rows in a paged DataGrid, with export and favourite actions.
 * On the first request the page reads the SQL text and report labels from session, using keys
 * partly built from the ID query value. It fills a DataSet over ODBC, renames some columns, fills
 * blank CHALAN cells and binds the grid. The DataSet is kept in Session[Id], so postbacks (exports
 * and navigator paging) reuse it without running the query again. Export handlers pass that data
 * and the checkbox choices to an Export helper, then either stream the result as an attachment or
 * write it to a server file opened in a new window.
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
using System.Data.Odbc;
using System.IO;
using System.Drawing;
/// <summary>
/// Implementing IRequiresSessionState gives the page read and write access to session state, which
/// every handler here depends on.
/// </summary>
public class Test : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected System.Web.UI.WebControls.Label lblReportTitle;
    protected System.Web.UI.WebControls.Label lblControl;
    protected System.Web.UI.WebControls.Label lblRptCriteria;
    protected System.Web.UI.WebControls.CheckBox chkSrNo;
    protected System.Web.UI.WebControls.CheckBox chkColHead;
    protected System.Web.UI.WebControls.DropDownList cmbFormat;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Button btnDSExport;
    protected System.Web.UI.WebControls.Button btnText;
    protected System.Web.UI.WebControls.DataGrid dgReportGrid;
    /// <summary>
    /// Navigator controls whose Command events set the grid page and rebind it from the stored
    /// DataSet.
    /// </summary>
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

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
    /// The fv fields hold the labelled filter and heading strings passed to the favourites page;
    /// they are rebuilt on each use because page fields do not survive a postback.
    /// </summary>
    string fvControl = "";
    string ControlId = "";
    string fvClause = "";
    /// <summary>
    /// Value of the ID query parameter; it is appended to most session keys, so report windows with
    /// different IDs keep separate data.
    /// </summary>
    string Id = "";
  
    /// <summary>
    /// Filled only on the first request; on postbacks it stays empty unless a navigator handler
    /// reloads it from Session[Id].
    /// </summary>
    DataSet oDS = new DataSet();
    DataTable dt = new DataTable();
    System.Collections.ArrayList headers = new System.Collections.ArrayList();
    string CompName;
    string isProgressLoad = "No";
    Export exp = new Export();
    int sessColNo;
    /// <summary>
    /// Column and row counts of the result, set on the first load and read by
    /// dgReportGrid_ItemDataBound to find the last column and row.
    /// </summary>
    int Colno = 0, rowNo = 0;
    /// <summary>
    /// Number of leading row-group columns, read from Session["rowGroupCnt"]; cells from this index
    /// onward are right-aligned when bound.
    /// </summary>
    int s ;
    /// <summary>
    /// Index of the CHALAN column, or 0 when the result has no such column.
    /// </summary>
    int cindex;
    string strCmd = "";
    /// <summary>
    /// Requires an ID query parameter: calling ToString on a missing value throws before any other
    /// work happens.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        Id = Request.QueryString["ID"].ToString();
        CompName = (string)Session["CompName"];
        // Read on every request, postbacks included, so btnDSExport_Click and btnText_Click can
        // see which report is open.
        ControlId = Convert.ToString(Session["ControlId" + Id]);
        
        if (!this.Page.IsPostBack)
        {
            cmbFormat.Visible = true;
            // Index 1 is the branch of btnExcel_Click that writes an .xls file on the server and
            // opens it in a popup.
            cmbFormat.SelectedIndex = 1;
            chkSrNo.Visible = true;
            chkColHead.Visible = true;
            CompName = (string)Session["CompName"];
            // Each of these session entries must be present, because calling ToString on a missing
            // entry throws.
            lblReportTitle.Text = Session["ReportTitle"].ToString() + " " + Session["wClause"].ToString();
            lblRptCriteria.Text = Session["Criteria"].ToString();
           
            lblControl.Text = Session["ControlHead"].ToString(); // Set Header For Report
            ControlId = Session["ControlId"+Id].ToString(); // Control Id For Report
            // Builds a labelled string such as "ROW:a COL:b WHERE:c ORDER:d HAVING:e DATA:f
            // INVTP:g" from the per-ID session filter values.
            fvClause = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp" + Id].ToString() + " WHERE:" + Session["fvWhere" + Id].ToString() + " ORDER:" + Session["fvOrderby" + Id].ToString() + " HAVING:" + Session["fvHClause" + Id].ToString() + " DATA:" + Session["fvData" + Id].ToString() + " INVTP:" + Session["fvInvTp" + Id].ToString();// fv variables are for the save as a favourites
            fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + lblRptCriteria.Text; // fv variables are for the save as a favourites
            Colno = 0;
            rowNo = 0;
            string strConnString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection myConnection = new OdbcConnection(strConnString);
            OdbcCommand myCommand = new OdbcCommand();
            OdbcDataAdapter myAdapter;

            // These breadcrumbs in session record how far loading got, for use by the error page.
            Session["ErrorLocation"] = "Error in ReportShow.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before OdbcDataAdapter()";
           
           

            try
            {
                try
                {
                    myConnection.Open();
                    {
                        // The whole SQL statement comes from session and is run exactly as stored.
                        strCmd = (string)Session["strSql"];
                        myCommand.Connection = myConnection;
                        myCommand.CommandText = strCmd;
                        // A timeout of 0 makes the command wait with no time limit for long report
                        // queries.
                        myCommand.CommandTimeout = 0;
                        myAdapter = new OdbcDataAdapter();

                        myAdapter.SelectCommand = myCommand;
                        myAdapter.Fill(oDS);
                        // The unboxing cast needs an int stored under rowGroupCnt; any other type,
                        // or no entry, throws.
                        s = (int)Session["rowGroupCnt"];
                        Colno = oDS.Tables[0].Columns.Count;
                        rowNo = oDS.Tables[0].Rows.Count;
                        string header = "";
                        for (int j = 0; j < Colno; j++)
                        {
                            header = oDS.Tables[0].Columns[j].ColumnName.ToString();
                            // Only for these four column-grouping values, a column header like
                            // "12~NAME" becomes "NAME": the text after the first tilde is kept,
                            // and the DataTable column is renamed as well.
                            if (Session["fvcolGrp" + Id].ToString() == "BRANDALIAS,ITEM" || Session["fvcolGrp" + Id].ToString() == "BRANDALIAS,ITEMALIAS" || Session["fvcolGrp" + Id].ToString() == "BRAND,ITEM" || Session["fvcolGrp" + Id].ToString() == "BRAND,ITEMALIAS")
                            {
                                int ndx = 0;
                                if (header.Contains("~"))
                                {
                                    ndx = header.IndexOf("~");
                                    string NewHeader = header.Substring(ndx + 1);
                                    header = NewHeader;
                                    oDS.Tables[0].Columns[j].ColumnName = NewHeader;
                                    oDS.Tables[0].AcceptChanges();
                                }
                            }
                            // If several column names match, the last match wins; the index is
                            // used below to read each row's CHALAN value.
                            if (header == "CHALAN")
                            {
                                cindex = j;
                            }
                        }

                        Session["ErrorPosition"] = "Before AcceptChanges()";

                        for (int i = 0; i < rowNo; i++)
                        {
                            // Convert.ToString turns DBNull into "", so both null and empty CHALAN
                            // values become "UNKNOWN" in the DataTable.
                            if (oDS.Tables[0].Columns.Contains("CHALAN") && Convert.ToString(oDS.Tables[0].Rows[i].ItemArray.GetValue(cindex)) == "")
                            {
                                string strChalan = "UNKNOWN";
                                DataRow _updDr = oDS.Tables[0].Rows[i];
                                _updDr["CHALAN"] = strChalan;
                                _updDr.AcceptChanges();
                                oDS.Tables[0].Rows[i].ItemArray.SetValue(strChalan, 3);
                                oDS.Tables[0].AcceptChanges();
                            }
                        }
                        // A missing RowCount converts to 0, which turns paging off and shows every
                        // row on one page.
                        int rCount = Convert.ToInt32(Session["RowCount"]);

                        if (rCount > 0)
                        {
                            dgReportGrid.AllowPaging = true;
                            dgReportGrid.PageSize = rCount;
                        }
                        else
                        {
                            dgReportGrid.AllowPaging = false;
                        }

                        Session["ColNo"] = Colno;
                        // Exports and navigator handlers read this DataSet back from Session[Id],
                        // so it must be stored before any postback can use it.
                        Session[Id] = oDS;
                        Session["GraphDSet"] = oDS;
                        dgReportGrid.DataSource = oDS;
                        dgReportGrid.DataBind();
                        string session1 = "dgRG"+Id;
                        // The bound grid control is also kept in session under "dgRG" plus the ID.
                        Session[session1] = dgReportGrid;
                    }
                }
                catch (OdbcException oExc)
                {
                    // Logs the ODBC error and stores its message, then sends the browser to the
                    // error page; the finally block still closes the connection.
                    exp.WriteToLog(" ReportShow.aspx.cs :Generate()", oExc.Message.ToString());
                    Session["ErrorMessage"] = oExc.Message.ToString();
                    Response.Redirect("ErrorMessage.aspx");
                }
                finally
                {
                    // Closes the connection after success, after a handled failure and during the
                    // redirect.
                    myConnection.Close();
                }
            }
            catch (OdbcException closeExc)
            {
                // The outer catch handles only an OdbcException that escapes the inner block, such
                // as one raised while closing.
                exp.WriteToLog("  ReportShow.aspx.cs :btnExcel_Click()", closeExc.ToString());
            }
        }
    }
    /// <summary>
    /// Clears the internet cache folder of the account running the server process, not the browser
    /// user's cache.
    /// </summary>
    private void ClearInternetCacheFolder()
    {
        ClearFolder(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache)));
    }

    /// <summary>
    /// Recursive: it deletes every file that is not read-only, then descends into subfolders; the
    /// folders themselves remain. An ArgumentException is written into the response, and other IO
    /// or permission errors propagate.
    /// </summary>
    private void ClearFolder(DirectoryInfo directoryInfo)
    {
        try
        {
            FileInfo[] files = directoryInfo.GetFiles();

            foreach (FileInfo file in files)
            {
                if (!file.IsReadOnly)
                {
                    file.Delete();
                }
            }

            DirectoryInfo[] subDirectories = directoryInfo.GetDirectories();

            foreach (DirectoryInfo subDirectory in subDirectories)
            {
                ClearFolder(subDirectory);
            }
        }
        catch (ArgumentException argEx)
        {
            Response.Write(argEx.Message);
        }
    }
    #region Web Form Designer generated code
    /// <summary>
    /// Event wiring runs before base.OnInit, so the Load handler is attached before the Load event
    /// fires.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.lnkBtnFavoutrite.Click += new System.EventHandler(this.lnkBtnFavoutrite_Click);
        this.cmbFormat.SelectedIndexChanged += new System.EventHandler(this.cmbFormat_SelectedIndexChanged);
        this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
        this.btnDSExport.Click += new System.EventHandler(this.btnDSExport_Click);
        this.btnText.Click += new System.EventHandler(this.btnText_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Opens a popup to AddFavouriteReport.aspx with the report id, title, filter string and
    /// headings in its query string.
    /// </summary>
    private void lnkBtnFavoutrite_Click(object sender, System.EventArgs e)
    {
        ControlId = Session["ControlId" + Id].ToString();
        string fvClaus = "";
        fvClaus = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp" + Id].ToString() + " WHERE:" + Session["fvWhere" + Id].ToString() + " ORDER:" + Session["fvOrderby" + Id].ToString() + " HAVING:" + Session["fvHClause" + Id].ToString() + " DATA:" + Session["fvData" + Id].ToString() + " INVTP:" + Session["fvInvTp" + Id].ToString();// fv variables are for the save as a favourites
        // Double quotes become single quotes, because the selection value is placed between single
        // quotes in the route below.
        fvClause = fvClaus.Replace("\"", "'");
        fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + lblRptCriteria.Text; // fv variables are for the save as a favourites
        String Script = "";
        string Route = "";
        string selection = Session["selection" + Id].ToString();
        Route = "AddFavouriteReport.aspx?ControlId=" + HttpUtility.UrlEncode(ControlId) + "&RptTitle=" + lblReportTitle.Text + "&selection='" + fvClause + "'&ReportHead=" + fvControl+ "&ID=" + HttpUtility.UrlEncode(Id);
        // JavaScriptStringEncode escapes the route so it can sit inside the double-quoted script
        // string; the script is written straight into the response.
        Script = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + HttpUtility.JavaScriptStringEncode(Route) + "\";mywin.focus();</script>";
        Response.Write(Script);
    }

    /// <summary>
    /// Writes the export markup to a uniquely named file under the page's folder, then registers a
    /// script that opens that file in a new window.
    /// </summary>
    private void btnDSExport_Click(object sender, System.EventArgs e)
    {
        string strFilePath = "";
        string fName = "";
        // For a ControlId outside 501 to 505, fName stays empty and the saved file is named only
        // by the GUID prefix, as in "<guid>_".
        if (ControlId == "501")// Sales_Analysis
        {
            fName = "Sales_Analysis.xls";
        }
        else if (ControlId == "502")// Purchase Analysis
        {
            fName = "Purchase_Analysis.xls";
        }
        else if (ControlId == "503")// Stock_Analysis 
        {
            fName = "Stock_Analysis.xls";
        }
        else if (ControlId == "504")// StockSales_Analysis
        {
            fName = "Stock_Sales_Analysis.xls";
        }
        else if (ControlId == "505")// TargetVsAchivement
        {
            fName = "TargetVsAchivement.xls";
        }

        int sessColNo = (int)Session["ColNo"];
        string session1 = "dgRG" + Id;
        DataSet oDSExcel = (DataSet)Session[Id];
        DataTable dataTable = oDSExcel.Tables[0];

       
        string url = "";

        strFilePath = "";

        // The "N" format gives 32 hex digits with no hyphens, so each click makes a new file name,
        // for example "<32 hex>_Sales_Analysis.xls".
        fName = Guid.NewGuid().ToString("N") + "_" + fName;
        strFilePath = Server.MapPath(fName);

        StringWriter sWriter = new StringWriter();
        HtmlTextWriter Htw = new HtmlTextWriter(sWriter);

        url = exp.Export_Master_Excel(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, oDSExcel, chkColHead.Checked, chkSrNo.Checked);

        string msg3 = "";

        // AppendText creates the file when it does not exist; since the name is new, the file
        // holds just this export.
        StreamWriter FileWriter = File.AppendText(strFilePath);

        FileWriter.WriteLine(url);
        FileWriter.Close();

        msg3 = "<script language=JavaScript>window.open('" + fName + "','" + fName + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The key check means the popup script is registered at most once per page render.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", msg3);
        }
    }

    private void btnexpfromgrd_Click(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// Streams the report as a text attachment; Response.End stops the page so no page HTML is
    /// added after the export text.
    /// </summary>
    private void btnText_Click(object sender, System.EventArgs e)
    {
        string FileName = ""; 
        if (ControlId == "501")// Sales_Analysis
        {
            FileName = "Sales_Analysis.txt";
        }
        else if (ControlId == "502")// Purchase Analysis
        {
            FileName = "Purchase_Analysis.txt";
        }
        else if (ControlId == "503")// Stock_Analysis 
        {
            FileName = "Stock_Analysis.txt";
        }
        else if (ControlId == "504")// StockSales_Analysis
        {
            FileName = "Stock_Sales_Analysis.txt";
        }
        else if (ControlId == "505")// TargetVsAchivement
        {
            FileName = "TargetVsAchivement.txt";
        }

        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd.text";
        string url = "";


        // Uses the DataSet stored in Session[Id] on first load, not the empty oDS field of this
        // postback.
        url = exp.Export_To_Text(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, (DataSet)Session[Id], chkColHead.Checked, chkSrNo.Checked);

        Response.Write(url);

        Response.End();
    }

    /// <summary>
    /// Export type follows cmbFormat: 0 streams HTML, 1 writes an .xls file to the server and opens
    /// it, 2 streams CSV and 3 streams text. Any other index does nothing.
    /// </summary>
    private void btnExcel_Click(object sender, System.EventArgs e)
    {
        string FileName = "";
        // Reads the report id straight from session, which throws if the entry is missing.
        if (Session["ControlId" + Id].ToString() == "501")// Sales_Analysis
        {
            FileName = "Sales_Analysis";
        }
        else if (Session["ControlId" + Id].ToString() == "502")// Purchase Analysis
        {
            FileName = "Purchase_Analysis";
        }
        else if (Session["ControlId" + Id].ToString() == "503")// Stock_Analysis 
        {
            FileName = "Stock_Analysis";
        }
        else if (Session["ControlId" + Id].ToString() == "504")// StockSales_Analysis
        {
            FileName = "Stock_Sales_Analysis";
        }
        else if (Session["ControlId" + Id].ToString() == "505")// TargetVsAchivement
        {
            FileName = "TargetVsAchivement";
        }
        string url;
        if (cmbFormat.SelectedIndex == 0)
        {
           

            sessColNo = (int)Session["ColNo"];
            string session1 = "dgRG"+Id;
            DataSet oDSExcel = (DataSet)Session[Id];
            DataTable dataTable = oDSExcel.Tables[0];

            
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + FileName + ".html");
            Response.Charset = "";
            Response.ContentType = "application/html";
            url = "";


            url = exp.Export_Master_Excel(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, oDSExcel, chkColHead.Checked, chkSrNo.Checked);
            Response.Write(url);

            Response.End();

        }
        else if (cmbFormat.SelectedIndex == 1)
        {

            sessColNo = (int)Session["ColNo"];
            string session1 = "dgRG"+Id;
            DataSet oDSExcel = (DataSet)Session[Id];
            DataTable dataTable = oDSExcel.Tables[0];
            string strFilePath = "";
            // Builds a name like "Stock_Analysis_<32 hex>.xls"; an unknown ControlId gives "_<32
            // hex>.xls".
            string fName = FileName + "_" + Guid.NewGuid().ToString("N") + ".xls";
            strFilePath = Server.MapPath(fName);

            StringWriter sWriter = new StringWriter();
            HtmlTextWriter Htw = new HtmlTextWriter(sWriter);

            url = exp.Export_Master_Excel(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, oDSExcel, chkColHead.Checked, chkSrNo.Checked);



            string msg3 = "";
            StreamWriter FileWriter = File.AppendText(strFilePath);

            FileWriter.WriteLine(url);
            FileWriter.Close();

            // Neither the base name nor an "N" GUID contains a dot, so cutting at the first '.'
            // and adding ".xls" gives fName again.
            msg3 = "<script language=JavaScript>window.open('" + fName.Substring(0, fName.IndexOf('.')) + ".xls','" + fName.Substring(0, fName.IndexOf('.')) + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", msg3);
            }
        }
        else if (cmbFormat.SelectedIndex == 2)
        {

            sessColNo = (int)Session["ColNo"];
            string session1 = "dgRG" + Id;
            DataSet oDSExcel = (DataSet)Session[Id];
            DataTable dataTable = oDSExcel.Tables[0];


            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + FileName + ".csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.csv";
            url = "";


            // CSV export takes the first DataTable, while the other formats receive the whole
            // DataSet.
            url = exp.Export_to_CSV(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, dataTable, chkColHead.Checked, chkSrNo.Checked);
            Response.Write(url);

            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 3)
        {
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + FileName + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            url = "";
            url = exp.Export_To_Text(CompName, lblReportTitle.Text, lblControl.Text,"",lblRptCriteria.Text, (DataSet)Session[Id], chkColHead.Checked, chkSrNo.Checked);

            Response.Write(url);

            Response.End();
        }
    }

    /// <summary>
    /// Counts items passed to dgReportGrid_ItemDataBound; it starts at 0 on each request.
    /// </summary>
    int currRow;
    private void cmbFormat_SelectedIndexChanged(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// Styles each bound item. Cells are scanned left to right until the first empty cell text; the
    /// item counted at rowNo + 1 and the last column are bolded. For example, with rowNo = 5 the
    /// sixth item bound is bold.
    /// </summary>
    protected void dgReportGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        e.Item.Cells[0].Font.Name = "Verdana";
        e.Item.Cells[0].Font.Size = 10;
        e.Item.Cells[0].HorizontalAlign = HorizontalAlign.Right;
        currRow++;
        for (int i = 0; i < Colno; i++)
        {
            String a = e.Item.Cells[i].Text;
            // Keeps the text of the last cell scanned, which decides the alignment step below.
            Session["tempdata"] = a;
            if (e.Item.Cells[i].Text != "")
            {
                if (currRow == rowNo + 1 || i == Colno - 1)
                {

                    e.Item.Cells[i].Font.Name = "Verdana";
                    e.Item.Cells[i].Font.Size = 10;
                    e.Item.Cells[i].Font.Bold = true;
                }
                if (headers.Contains(i) && currRow != rowNo + 1)
                {


                    e.Item.Cells[i].Font.Name = "Verdana";
                    e.Item.Cells[i].Font.Size = 10;
                    e.Item.Cells[i].Font.Italic = true;
                }
                else
                {
                    e.Item.Cells[i].Font.Name = "Verdana";
                    e.Item.Cells[i].Font.Size = 10;

                }
            }
            else
            {

                // Later cells of this item keep the default font once an empty cell is reached.
                break;
            }
        }

        // If the last scanned cell had text, the value cells from s onward are right-aligned, for
        // example cells 2 to 5 when s = 2 and Colno = 6.
        string Fval = Session["tempdata"].ToString();
        if (Fval != "")
        {
            for (int D = s; D < Colno; D++)
            {
                e.Item.Cells[D].HorizontalAlign = HorizontalAlign.Right;
            }
        }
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
    /// The CommandArgument must be a boxed int page index. The DataSet is reloaded from session and
    /// Colno is refreshed, so ItemDataBound scans every column during the rebind.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        this.dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        this.oDS = (DataSet)this.Session[Id];
        this.Colno = this.oDS.Tables[0].Columns.Count;
        this.Session["ColNo"] = Colno;
        this.dgReportGrid.DataSource = this.oDS;
        this.dgReportGrid.DataBind();
    }
    /// <summary>
    /// Same paging steps as dgLeftNav_Command, for the centre navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        this.dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        this.oDS = (DataSet)this.Session[Id];
        this.Colno = this.oDS.Tables[0].Columns.Count;
        this.Session["ColNo"] = Colno;
        this.dgReportGrid.DataSource = this.oDS;
        this.dgReportGrid.DataBind();
    }
    /// <summary>
    /// Same paging steps as dgLeftNav_Command, for the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        this.dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        this.oDS = (DataSet)this.Session[Id];
        this.Colno = this.oDS.Tables[0].Columns.Count;
        this.Session["ColNo"] = Colno;
        this.dgReportGrid.DataSource = this.oDS;
        this.dgReportGrid.DataBind();
    }

    protected void dgReportGrid_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
}
