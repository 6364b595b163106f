/*
 * Runs the SQL text stored in session under "strSql" over ODBC on the first load of the page and
 * fills a DataSet. It then trims some column names, fills blank CHALAN cells, binds the result to
 * a grid and stores the DataSet in session under the query-string ID. Postbacks do not rerun the
 * query. The export buttons and navigator commands read that DataSet back from Session[Id] and
 * pass it to the Export helper, which produces HTML, Excel, CSV or text output. A non-postback
 * load for the same ID must therefore come first, because these handlers read those session
 * entries directly. Grid formatting in the item-bound handler relies on Colno, rowNo and s being
 * set before binding.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.IO;
using Smile.net;

public partial class Test : System.Web.UI.Page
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
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    /// <summary>
    /// Holds "WISE:&lt;control head&gt; CRITERIA:&lt;criteria&gt;". Fields start fresh on every
    /// request, so it is rebuilt in Page_Load and again in the favourite click handler.
    /// </summary>
    string fvControl = "";
    string ControlId = "";
    /// <summary>
    /// Holds the seven per-ID session settings, joined with the labels ROW, COL, WHERE, ORDER,
    /// HAVING, DATA and INVTP.
    /// </summary>
    string fvClause = "";
    /// <summary>
    /// The ID query parameter, read on every request. It is added to session keys such as
    /// "ControlId", "fvcolGrp" and "dgRG", and used alone as the key of the stored DataSet, which
    /// keeps entries for different IDs apart.
    /// </summary>
    string Id = "";
    string CompName;
    /// <summary>
    /// Filled by the query in Page_Load, or reloaded from Session[Id] by the navigator handlers
    /// before rebinding.
    /// </summary>
    DataSet oDS = new DataSet();
    DataTable dt = new DataTable();
    /// <summary>
    /// ItemDataBound reads this list: a column index it contains gets italic text on every row
    /// except item number rowNo + 1.
    /// </summary>
    ArrayList headers = new ArrayList();
    string isProgressLoad = "No";

    /// <summary>
    /// Shared helper used both for log writing and for every export format built below.
    /// </summary>
    Export exp = new Export();

    int sessColNo;
    /// <summary>
    /// Column count of the result table. It is the upper bound of the cell loops in ItemDataBound,
    /// so it must be set before DataBind.
    /// </summary>
    int Colno;
    /// <summary>
    /// Row count of the result table. ItemDataBound compares the running item count with rowNo + 1
    /// to pick the item that gets bold text.
    /// </summary>
    int rowNo;
    /// <summary>
    /// s comes from the session value "rowGroupCnt". Columns from index s to the end are
    /// right-aligned in bound items.
    /// </summary>
    int s, cindex;
    /// <summary>
    /// Counts the items ItemDataBound has handled in this request. It starts at 0 because each
    /// request builds a new page instance.
    /// </summary>
    int currRow;
    void Page_Load(System.Object sender, System.EventArgs e)
    {
        // The ID parameter is required on every request, including postbacks, because every
        // handler builds session keys from it.
        Id = Request.QueryString["ID"].ToString();
        CompName = (string)Session["CompName"];

        if (!Page.IsPostBack)
        {
            cmbFormat.Visible = true;
            // Index 1 is the branch that btnExcel_Click treats as "write an .xls file on the
            // server and open it".
            cmbFormat.SelectedIndex = 1;
            chkSrNo.Visible = true;
            chkColHead.Visible = true;

            lblReportTitle.Text = Session["ReportTitle"].ToString() + " " + Session["wClause"].ToString();


            lblRptCriteria.Text = Session["Criteria"].ToString();
            lblControl.Text = Session["ControlHead"].ToString();
            ControlId = Session["ControlId" + Id].ToString();
            // Every one of these seven per-ID session entries must exist, since ToString is called
            // on each of them.
            fvClause = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp" + Id].ToString() + " WHERE:" + Session["fvWhere" + Id].ToString() + " ORDER:" + Session["fvOrderby" + Id].ToString() + " HAVING:" + Session["fvHClause" + Id].ToString() + " DATA:" + Session["fvData" + Id].ToString() + " INVTP:" + Session["fvInvTp" + Id].ToString();
            fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + lblRptCriteria.Text;
            Colno = 0;
            rowNo = 0;

            string sqlConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            OdbcConnection objConnection = new OdbcConnection(sqlConnectionString);
            OdbcCommand objCmd = new OdbcCommand();
            // These two entries record in session how far loading got. The position is updated
            // again before the CHALAN step.
            Session["ErrorLocation"] = "Error in ReportShow.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before OdbcDataAdapter()";
            try
            {
                try
                {

                    objConnection.Open();
                    strCmd = (string)Session["strSql"];

                    objCmd.Connection = objConnection;
                    objCmd.CommandText = strCmd;
                    // An ADO.NET timeout of 0 means no time limit, so a long report query is never
                    // cut off by the command.
                    objCmd.CommandTimeout = 0;

                    OdbcDataAdapter objAdapter = new OdbcDataAdapter();
                    objAdapter.SelectCommand = objCmd;
                    objAdapter.Fill(oDS);
                    // The session value must be a boxed int, or this cast throws.
                    s = (int)Session["rowGroupCnt"];
                    Colno = oDS.Tables[0].Columns.Count;
                    rowNo = oDS.Tables[0].Rows.Count;

                    string ColName = "";
                    for (int j = 0; j < Colno; j++)
                    {
                        ColName = oDS.Tables[0].Columns[j].ColumnName.ToString();
                        // Names are trimmed only when the column grouping is one of these four
                        // exact strings. A name containing "~" keeps only the text after the first
                        // "~"; for example "A~ITEM1" becomes "ITEM1".
                        if ((Session["fvcolGrp" + Id].ToString() == "BRANDALIAS,ITEM") || (Session["fvcolGrp" + Id].ToString() == "BRANDALIAS,ITEMALIAS") || (Session["fvcolGrp" + Id].ToString() == "BRAND,ITEM") || (Session["fvcolGrp" + Id].ToString() == "BRAND,ITEMALIAS"))
                        {
                            int find = 0;
                            if (ColName.Contains("~"))
                            {
                                find = ColName.IndexOf("~");
                                string ccolname = ColName.Substring(find + 1);
                                ColName = ccolname;
                                oDS.Tables[0].Columns[j].ColumnName = ccolname;
                                oDS.Tables[0].AcceptChanges();
                            }
                        }
                        // cindex is set only when the name checked here is "CHALAN", so it keeps
                        // its default of 0 when no column has that name.
                        if (ColName == "CHALAN")
                        {
                            cindex = j;
                        }

                    }


                    Session["ErrorPosition"] = "Before AcceptChanges()";

                    // The loop condition also checks that a CHALAN column exists, so without one
                    // no row is touched and cindex is never used.
                    for (int k = 0; k < rowNo && oDS.Tables[0].Columns.Contains("CHALAN"); k++)
                    {
                        // Convert.ToString returns an empty string for DBNull, so both null and
                        // empty CHALAN cells are replaced with "UNKNOWN".
                        if ((Convert.ToString(oDS.Tables[0].Rows[k].ItemArray.GetValue(cindex)) == ""))
                        {
                            string text = "UNKNOWN";
                            DataRow row = oDS.Tables[0].Rows[k];
                            row["CHALAN"] = text;
                            // Committing the edit leaves the row marked Unchanged.
                            row.AcceptChanges();
                            oDS.Tables[0].Rows[k].ItemArray.SetValue(text, 3);
                            oDS.Tables[0].AcceptChanges();

                        }
                    }
                    // Convert.ToInt32 of a missing (null) session value gives 0, which turns
                    // paging off. A value of 50 shows 50 rows per page.
                    int paginCont = Convert.ToInt32(Session["RowCount"]);
                    if (paginCont > 0)
                    {

                        dgReportGrid.AllowPaging = true;
                        dgReportGrid.PageSize = paginCont;
                    }
                    else
                    {
                        dgReportGrid.AllowPaging = false;
                    }
                    // Session[Id] and "GraphDSet" refer to the same DataSet object. "ColNo" and
                    // Session[Id] are what the export and navigator handlers read back later.
                    Session["ColNo"] = Colno;
                    Session[Id] = oDS;
                    Session["GraphDSet"] = oDS;
                    dgReportGrid.DataSource = oDS;
                    dgReportGrid.DataBind();
                    string sessval = "";
                    sessval = "dgRG" + Id;
                    Session[sessval] = dgReportGrid;
                }
                catch (OdbcException odbcExp)
                {
                    exp.WriteToLog(" ReportShow.aspx.cs :Generate()", odbcExp.Message.ToString());
                    Session["ErrorMessage"] = odbcExp.Message.ToString();
                    Response.Redirect("ErrorMessage.aspx");
                }
                finally
                {
                    objConnection.Close();
                }
            }
            catch (OdbcException closeExp)
            {
                exp.WriteToLog("  ReportShow.aspx.cs :btnExcel_Click()", closeExp.ToString());
            }

        }

    }

    private void ClearInternetCacheFolder()
    {
        // Empties the Internet cache folder of the account the process runs under, using the
        // recursive ClearFolder below.
        ClearFolder(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache)));
    }

    /// <summary>
    /// Clears the folder.
    /// </summary>
    /// <param name="directoryInfo">The folder to clear.</param>
    private void ClearFolder(DirectoryInfo directoryInfo)
    {
        try
        {
            // Read-only files are skipped. Directories are never removed themselves; each one is
            // only emptied of deletable files, depth first.
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                if (!fileInfo.IsReadOnly)
                {
                    fileInfo.Delete();
                }
            }

            foreach (DirectoryInfo childInfo in directoryInfo.GetDirectories())
            {
                ClearFolder(childInfo);
            }
        }
        catch (ArgumentException aExp)
        {
            Response.Write(aExp.Message);
        }

    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs before base.OnInit, so the handlers, including Page_Load on
        // Load, are attached before the Load event fires.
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
    /// Fields are empty on a postback, so ControlId and the clause are rebuilt from session here
    /// rather than reused from Page_Load.
    /// </summary>
    private void lnkBtnFavoutrite_Click(object sender, System.EventArgs e)
    {
        ControlId = Session["ControlId" + Id].ToString();
        string clause = "";
        clause = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp" + Id].ToString() + " WHERE:" + Session["fvWhere" + Id].ToString() + " ORDER:" + Session["fvOrderby" + Id].ToString() + " HAVING:" + Session["fvHClause" + Id].ToString() + " DATA:" + Session["fvData" + Id].ToString() + " INVTP:" + Session["fvInvTp" + Id].ToString();
        // Double quotes are turned into single quotes before the clause is URL-encoded and placed
        // in the script below.
        fvClause = clause.Replace("\"", "'");
        fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + lblRptCriteria.Text;
        String selection = "";
        selection = Session["selection" + Id].ToString();
        // The selection value is wrapped in literal single quotes around its encoded text. The
        // other values are only URL-encoded.
        String url = "AddFavouriteReport.aspx?ControlId=" + HttpUtility.UrlEncode(ControlId) + "&RptTitle=" + HttpUtility.UrlEncode(lblReportTitle.Text) + "&selection='" + HttpUtility.UrlEncode(fvClause) + "'&ReportHead=" + HttpUtility.UrlEncode(fvControl) + "&ID=" + HttpUtility.UrlEncode(Id);
        // The URL is JavaScript-string-encoded because it is placed inside a double-quoted script
        // string. The script opens a 650 by 500 popup at AddFavouriteReport.aspx.
        String str = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=100\");mywin.location.href=\"" + HttpUtility.JavaScriptStringEncode(url) + "\";mywin.focus();</script>";
        Response.Write(str);
    }
    private void btnDSExport_Click(object sender, System.EventArgs e)
    {
        ControlId = Session["ControlId" + Id].ToString();
        string fName = "";
        // Control IDs 501 to 505 choose the file name. Any other ID leaves fName empty.
        if (ControlId == "501")
        {
            fName = "Sales_Analysis.xls";
        }
        else if (ControlId == "502")
        {
            fName = "Purchase_Analysis.xls";
        }
        else if (ControlId == "503")
        {
            fName = "Stock_Analysis.xls";
        }
        else if (ControlId == "504")
        {
            fName = "Stock_Sales_Analysis.xls";
        }
        else if (ControlId == "505")
        {
            fName = "TargetVsAchivement.xls";
        }

        int sessColNo = (int)Session["ColNo"];
        string strSession = "dgRG" + Id;
        DataSet oDS = (DataSet)Session[Id];
        DataTable dt = oDS.Tables[0];

        string killProcess = "";
        string strFilePath = string.Empty;

        // An existing file is deleted first because File.AppendText would otherwise add the new
        // export after the old content.
        strFilePath = Server.MapPath(fName);
        if (File.Exists(strFilePath))
            File.Delete(strFilePath);
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // The returned markup is written as-is into the .xls file. Export_Master_Excel receives
        // the company name, the three labels, the DataSet and the two checkbox choices.
        killProcess = exp.Export_Master_Excel(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, oDS, chkColHead.Checked, chkSrNo.Checked);

        System.IO.StreamWriter SW;
        SW = File.AppendText(strFilePath);
        SW.WriteLine(killProcess);

        SW.Close();
        // The window is named after the file. The registration key "clientScript" stops the script
        // from being added twice in one response.
        string strScript = "<script language=JavaScript>window.open('" + fName + "','" + fName + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);

        }
    }

    private void btnexpfromgrd_Click(object sender, System.EventArgs e)
    {
    }
    private void btnText_Click(object sender, System.EventArgs e)
    {
        // The text file name follows the same 501 to 505 mapping. It uses the ControlId field, not
        // a fresh session read.
        string fName = "";
        if (ControlId == "501")
        {
            fName = "Sales_Analysis.txt";
        }
        else if (ControlId == "502")
        {
            fName = "Purchase_Analysis.txt";
        }
        else if (ControlId == "503")
        {
            fName = "Stock_Analysis.txt";
        }
        else if (ControlId == "504")
        {
            fName = "Stock_Sales_Analysis.txt";
        }
        else if (ControlId == "505")
        {
            fName = "TargetVsAchivement.txt";
        }

        // Clearing the response and setting the attachment header turns this postback into a file
        // download rather than a page.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fName);
        Response.Charset = "";
        Response.ContentType = "application/vnd.text";
        string stOutput = "";
        stOutput = exp.Export_To_Text(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, (DataSet)Session[Id], chkColHead.Checked, chkSrNo.Checked);

        Response.Write(stOutput);
        // Response.End ends the request, so nothing of the page is rendered after the text output.
        Response.End();


    }

    private void btnExcel_Click(object sender, System.EventArgs e)
    {
        string fName = "";
        // The base name comes from the same 501 to 505 mapping. The extension is added by
        // whichever format branch runs.
        if (Session["ControlId" + Id].ToString() == "501")
        {
            fName = "Sales_Analysis";
        }
        else if (Session["ControlId" + Id].ToString() == "502")
        {
            fName = "Purchase_Analysis";
        }
        else if (Session["ControlId" + Id].ToString() == "503")
        {
            fName = "Stock_Analysis";
        }
        else if (Session["ControlId" + Id].ToString() == "504")
        {
            fName = "Stock_Sales_Analysis";
        }
        else if (Session["ControlId" + Id].ToString() == "505")
        {
            fName = "TargetVsAchivement";
        }

        // The format list index chooses the output: 0 sends HTML, 1 saves an .xls file on the
        // server and opens it, 2 sends CSV, and 3 sends text. Any other index produces nothing.
        if (cmbFormat.SelectedIndex == 0)
        {
            int sessColNo = (int)Session["ColNo"];
            Response.Clear();
            // The HTML download carries the same Export_Master_Excel markup as the .xls branch,
            // only under a .html name.
            Response.AddHeader("content-disposition", "attachment;filename=" + fName + ".html");
            Response.Charset = "";
            Response.ContentType = "application/html";

            string stOutput = "";
            string strSession = "dgRG" + Id;
            DataSet oDS = (DataSet)Session[Id];
            DataTable dt = oDS.Tables[0];
            stOutput = exp.Export_Master_Excel(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, oDS, chkColHead.Checked, chkSrNo.Checked);
            Response.Write(stOutput);
            Response.End();
            return;
        }
        if (cmbFormat.SelectedIndex == 1)
        {

            int sessColNo = (int)Session["ColNo"];
            string strSession = "dgRG" + Id;
            DataSet oDS = (DataSet)Session[Id];
            DataTable dt = oDS.Tables[0];
            string killProcess = "";
            string strFilePath = string.Empty;

            string xlsName = fName + ".xls";
            strFilePath = Server.MapPath(xlsName);
            // As in btnDSExport_Click, an old file is deleted so AppendText does not add to it.
            if (File.Exists(strFilePath))
                File.Delete(strFilePath);
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            killProcess = exp.Export_Master_Excel(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, oDS, chkColHead.Checked, chkSrNo.Checked);

            System.IO.StreamWriter SW;
            SW = File.AppendText(strFilePath);
            SW.WriteLine(killProcess);

            SW.Close();
            // The part before the first '.' gives back fName; for example "Sales_Analysis.xls"
            // gives "Sales_Analysis", and ".xls" is then added again for the URL.
            string strScript = "<script language=JavaScript>window.open('" + xlsName.Substring(0, xlsName.IndexOf('.')) + ".xls','" + xlsName.Substring(0, xlsName.IndexOf('.')) + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);

            }
            return;
        }
        else if (cmbFormat.SelectedIndex == 2)
        {
            int sessColNo = (int)Session["ColNo"];

            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + fName + ".csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.csv";

            string output = "";
            string strSession = "dgRG" + Id;
            DataSet oDS = (DataSet)Session[Id];
            DataTable dt = oDS.Tables[0];

            // CSV export receives the DataTable rather than the DataSet.
            output = exp.Export_to_CSV(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, dt, chkColHead.Checked, chkSrNo.Checked);
            Response.Write(output);
            Response.End();
            return;
        }
        else if (cmbFormat.SelectedIndex == 3)
        {

            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + fName + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            string stOutput = "";
            // Same text export as btnText_Click, but the file name here comes from the
            // session-based mapping above.
            stOutput = exp.Export_To_Text(CompName, lblReportTitle.Text, lblControl.Text, "", lblRptCriteria.Text, (DataSet)Session[Id], chkColHead.Checked, chkSrNo.Checked);

            Response.Write(stOutput);
            Response.End();
        }
    }

    private void cmbFormat_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }

    protected void dgReportGrid_ItemDataBound(System.Object sender, DataGridItemEventArgs e)
    {
        // Cell 0 of every bound item is right-aligned in Verdana 10.
        e.Item.Cells[0].Font.Name = "Verdana";
        e.Item.Cells[0].Font.Size = 10;
        e.Item.Cells[0].HorizontalAlign = HorizontalAlign.Right;
        // Counting starts at 1 for the first item. With rowNo = 3, the fourth item handled has all
        // its cells made bold.
        currRow = currRow + 1;
        string temp = "";
        int i;
        for (i = 0; i < Colno; i++)
        {

            temp = e.Item.Cells[i].Text;
            Session["tempdata"] = temp;

            // The loop stops at the first empty cell, so later cells in that item keep their
            // default font.
            if (e.Item.Cells[i].Text == "")
                break;

            // The last column (i == Colno - 1) is bold on every item, in addition to the whole of
            // item rowNo + 1.
            if ((currRow == (rowNo + 1) || i == Colno - 1))
            {
                e.Item.Cells[i].Font.Name = "Verdana";
                e.Item.Cells[i].Font.Size = 10; ;
                e.Item.Cells[i].Font.Bold = true;
            }
            if (headers.Contains(i) && currRow != (rowNo + 1))
            {
                e.Item.Cells[i].Font.Name = "Verdana";
                e.Item.Cells[i].Font.Size = 10; ;
                e.Item.Cells[i].Font.Italic = true;
                // continue skips the plain font lines below, which would only set the same name
                // and size again.
                continue;
            }
            e.Item.Cells[i].Font.Name = "Verdana";
            e.Item.Cells[i].Font.Size = 10;

        }

        // "tempdata" holds the text of the last cell the loop looked at. Only when it is non-empty
        // are the data columns right-aligned; for example s = 2 and Colno = 5 right-aligns cells
        // 2, 3 and 4.
        string row_no = Session["tempdata"].ToString();
        if (row_no != "")
        {
            for (int j = s; j < Colno; j++)
            {
                e.Item.Cells[j].HorizontalAlign = HorizontalAlign.Right;
            }
        }
    }
    private void navigatorSetting(bool bVal)
    {
        // Shows or hides all three navigators together.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must be a boxed int page index. The stored DataSet is rebound instead of
        // rerunning the query.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        // Colno is reset so ItemDataBound loops over the real columns. rowNo and s are not
        // reloaded, so on this rebind they stay 0: the first item is made bold and right alignment
        // starts at column 0.
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same page change and rebind as the left navigator, driven by the centre navigator's
        // command.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // Same page change and rebind as the left navigator, driven by the right navigator's
        // command.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }
    protected void dgReportGrid_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Holds the SQL text that Page_Load reads from the session value "strSql" and runs.
    /// </summary>
    string strCmd = "";
}
