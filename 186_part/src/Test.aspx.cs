/*
 * Shows a report whose SQL text, titles and grouping settings are already in session, and offers
 * exports of the result. On the first request it runs the SQL through ODBC, rewrites column names
 * and cell values, saves the DataSet in session under the query-string ID, writes report and audit
 * logs, and binds a paged DataGrid. Postbacks don't query again: the navigator handlers and export
 * buttons read the DataSet back from Session[Id]. Exports either stream HTML, CSV or text as a
 * download, or write a file on the server and open it in a new window. Excel files come from Excel
 * COM interop, either by re-saving an HTML file as a workbook or by filling ranges of a new
 * workbook, and each COM object is quit and released in a finally block.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Drawing;
using System.Collections.Specialized;
using Smile.net;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Excel = Microsoft.Office.Interop.Excel;

/// <summary>
/// IRequiresSessionState gives this handler read and write session access. Every step here depends
/// on it, because the report inputs, the result DataSet and the bound grid are all kept in session.
/// </summary>
public class Test : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{

    public Test()
    {
    }
    #region Variable Declaration

    /// <summary>
    /// fvControl and fvClause are rebuilt from session on first load and in the favourite handler.
    /// They hold the report's row and column groups, filters, ordering and criteria as labelled
    /// text.
    /// </summary>
    string fvControl = "";
    string ControlId = "";
    string fvClause = "";
    /// <summary>
    /// Id is taken from the "ID" query string and is appended to most session keys (ControlId,
    /// fvrowGrp, selection, the DataSet itself). This lets each report instance in one session read
    /// only its own entries.
    /// </summary>
    string Id = "";
    /// <summary>
    /// oDS is filled only on the first request. The navigator handlers replace it with the DataSet
    /// stored in Session[Id].
    /// </summary>
    DataSet oDS = new DataSet();
    DataTable dt = new DataTable();
    ArrayList headers = new ArrayList();
    private String CompName;
    private int sessColNo;
    /// <summary>
    /// Colno and rowNo are the result's column and row counts. Page fields are re-created on every
    /// request: on postbacks the navigator handlers reload Colno from the session DataSet, while
    /// rowNo keeps its default of 0.
    /// </summary>
    private int Colno;           //to store Column No
    private int rowNo;           //to store Row no
    /// <summary>
    /// s holds Session["rowGroupCnt"], the number of leading row-group columns. Grid formatting
    /// right-aligns every column from this index onward.
    /// </summary>
    private int s;
    private int cindex;
    string isProgressLoad = "No";
    /// <summary>
    /// currRow counts ItemDataBound calls in the current request. It is compared with rowNo + 1 to
    /// choose which item is made bold.
    /// </summary>
    private int currRow;
    Export exp = new Export();
    string strCmd = "";
    AreaTree areaObj = new AreaTree();
    GenClass objGen = new GenClass();
    string strDynHideCols = "";
    #endregion

    protected System.Web.UI.WebControls.Label lblReportTitle;
    protected System.Web.UI.WebControls.LinkButton lnkBtnFavoutrite;
    protected System.Web.UI.WebControls.Label lblControl;
    protected System.Web.UI.WebControls.Label lblWC;
    protected System.Web.UI.WebControls.Label lblRptCriteria;
    protected System.Web.UI.WebControls.CheckBox chkSrNo;
    protected System.Web.UI.WebControls.CheckBox chkColHead;
    protected System.Web.UI.WebControls.DropDownList cmbFormat;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.Button btnDSExport;
    protected System.Web.UI.WebControls.Button btnText;
    protected System.Web.UI.WebControls.DataGrid dgReportGrid;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    /// <summary>
    /// Runs the query and prepares the grid on the first request only. The try block closes the
    /// connection in every case and marks the response as not cacheable.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        string sessionId = Session.SessionID;
        // The ID query-string value is required. Without it the indexer returns null and ToString
        // throws before any other work is done.
        Id = Request.QueryString["ID"].ToString();
        if (Session["strDynHideCol"] != null)
            strDynHideCols = (String)Session["strDynHideCol"];
        else
             strDynHideCols = "";

        // Index 0 is left empty so that a month number from 1 to 12 can be used directly as the
        // index.
        string[] arrMonth = new string[13];
        arrMonth[1] = "JAN";
        arrMonth[2] = "FEB";
        arrMonth[3] = "MAR";
        arrMonth[4] = "APR";
        arrMonth[5] = "MAY";
        arrMonth[6] = "JUN";
        arrMonth[7] = "JUL";
        arrMonth[8] = "AUG";
        arrMonth[9] = "SEP";
        arrMonth[10] = "OCT";
        arrMonth[11] = "NOV";
        arrMonth[12] = "DEC";
        if (!Page.IsPostBack)
        {
            cmbFormat.Visible = true;
            // Index 1 selects the server-side Excel file branch in btnExcel_Click, so that branch
            // is the default export.
            cmbFormat.SelectedIndex = 1;
            chkSrNo.Visible = true;
            chkColHead.Visible = true;

            CompName = (String)Session["CompName"];

            lblReportTitle.Text = (String)Session["ReportTitle"] + " "+ (String)Session["wClause"];
            lblWC.Text = (String)Session["rptWC"];
            lblRptCriteria.Text = (String)Session["Criteria"];
            lblControl.Text = (String)Session["ControlHead"];
            ControlId = (String)Session["ControlId" + Id];
            // Each of these session keys must exist. A missing one makes ToString throw here,
            // which is outside the try block, so the error does not reach the ErrorMessage.aspx
            // transfer.
            fvClause = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp" + Id].ToString() + " WHERE:" + Session["fvWhere" + Id].ToString() + " ORDER:" + Session["fvOrderby" + Id].ToString() + " HAVING:" + Session["fvHClause" + Id].ToString() + " DATA:" + Session["fvData" + Id].ToString() + " INVTP:" + Session["fvInvTp" + Id].ToString();
            fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + (String)Session["Criteria"];

            Colno = 0;
            rowNo = 0;

            string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            OdbcConnection myConnection = new OdbcConnection(connectionString);
            OdbcCommand myCommand = new OdbcCommand();

            // These session entries record the code location for error reporting. ErrorPosition is
            // updated again just before the cell-cleanup loop.
            Session["ErrorLocation"] = "Error in ReportShow.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before OdbcDataAdapter()";
            try
            {
                myConnection.Open();

                strCmd = (String)Session["strSql"];

                myCommand.Connection = myConnection;
               
                myCommand.CommandText = strCmd;
                // In ADO.NET a timeout of 0 means no limit, so long report queries are never
                // cancelled by the command itself.
                myCommand.CommandTimeout = 0;

                OdbcDataAdapter cmdSql = new OdbcDataAdapter();
                cmdSql.SelectCommand = myCommand;

                // The start values feed the elapsed time and the start-time field of the report
                // log line built further down.
                DateTime tStart = DateTime.Now;
                string sTime = DateTime.Now.ToString("T");
                
                Session["GeneratedOnDateTime"] = System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"); 
                cmdSql.Fill(oDS);

                DateTime eTime = DateTime.Now;
                TimeSpan tTime = DateTime.Now.TimeOfDay - tStart.TimeOfDay;

                // This is an unboxing cast: Session["rowGroupCnt"] must hold an int, otherwise it
                // throws.
                s = (int)Session["rowGroupCnt"];

                if (oDS.Tables.Count > 0)
                {
                    Colno = oDS.Tables[0].Columns.Count;
                    rowNo = oDS.Tables[0].Rows.Count;
                    #region TableName with extra Colums and rename column - START
                    // coll maps each column's original name to its index as a string. The
                    // control-name lookup below uses it to find an existing column that already
                    // has the name about to be assigned.
                    NameValueCollection coll = new NameValueCollection();

                    int coldup = -1;
                    for (int i = 0; i < Colno; i++)
                    {

                        coll.Add(oDS.Tables[0].Columns[i].ColumnName.ToString(), i.ToString());
                        
                    }

                    String strColName = "";
                    for (int j = 0; j < Colno; j++)
                    {
                        strColName = oDS.Tables[0].Columns[j].ColumnName.ToString();
                        // A "_zz" suffix is removed before the lookup, so "Qty_zz" is looked up as
                        // "Qty".
                        if (strColName.EndsWith("_zz"))
                        {
                            strColName = strColName.Substring(0, strColName.Length-3);
                        }
                        

                        #region AreaRenaming
                        // Added on 11/07/2014 for removing controlid from the columnnames
                        int closebrace = 0;
                        int openbrace = 0;
                        string tempstring1 = "";
                        // One parameterised scalar query runs per column on the connection opened
                        // above. It treats the column name as a control ID and returns the
                        // matching control name, or null when there is no row.
                        OdbcCommand cmdControl = new OdbcCommand("select controlname from Reportcontrolmaster where controlid=?", myConnection);
                        cmdControl.Parameters.AddWithValue("@controlid", strColName);
                        string strConName = (String)cmdControl.ExecuteScalar();

                        if (strConName != null)
                        {
                            // coll.Get returns null when no column has that name, and
                            // Convert.ToInt32(null) gives 0, which skips the suffix step. Example:
                            // for columns "Qty", "Region", "12", where ID 12 maps to "Region",
                            // column 1 becomes "Region_zz" and column 2 becomes "Region".
                            coldup = Convert.ToInt32(coll.Get(strConName));
                            if (coldup > 0)
                            {
                                // DataTable column names must be unique, so the column already
                                // using the control name is renamed before column j takes that
                                // name.
                                oDS.Tables[0].Columns[coldup].ColumnName = oDS.Tables[0].Columns[coldup].ColumnName + "_zz";
                            }
                            coll.Remove(strColName);//Remove old entry from collection after assigning new name
                            oDS.Tables[0].Columns[j].ColumnName = strConName;
                        }
                        // Added on 11/07/2014 for removing controlid from the columnnames

                        if (strColName.StartsWith("{"))
                        {
                            // A name that starts with "{" loses its first brace group. For
                            // example, "{12}Amount" becomes "Amount".
                            String SupExtraCol = "";
                            closebrace = strColName.IndexOf("}");
                            openbrace = strColName.IndexOf("{");

                            SupExtraCol = strColName.Substring(openbrace, closebrace + 1 - openbrace);
                            strColName = strColName.Replace(SupExtraCol, "");
                            oDS.Tables[0].Columns[j].ColumnName = strColName;
                        }


                        if (strColName.IndexOf(":{") > 0 && strColName.LastIndexOf(":") == 0)
                        {
                            closebrace = strColName.IndexOf(":");
                            tempstring1 = strColName.Substring(closebrace+1);
                            strColName = tempstring1;
                            tempstring1 = strColName.Replace(strColName.Substring(strColName.IndexOf(":{") + 1, 4), "");
                            strColName= tempstring1;
                            oDS.Tables[0].Columns[j].ColumnName = tempstring1;
                        }
                        else if (strColName.IndexOf(":{") >= 0)
                        {

                            // Each ":{...}" group is replaced with "-", and a resulting leading
                            // dash is cut off. For example, "Area:{12}North" becomes "Area-North",
                            // and ":{12}North" becomes "-North" and then "North".
                            while (strColName.IndexOf(":{") >= 0)
                            {
                                closebrace = strColName.IndexOf("}");
                                openbrace = strColName.IndexOf(":{");
                                // Substracts opening brace from closebrace to get length 
                                tempstring1 = strColName.Substring(openbrace, closebrace + 1 - openbrace);
                                strColName = strColName.Replace(tempstring1, "-");//Remove Text displayed in brackets
                                if (strColName.IndexOf("-") == 0)
                                {
                                    closebrace = strColName.IndexOf("-");
                                    tempstring1 = strColName.Substring(closebrace + 1);
                                    strColName = tempstring1;
                                }

                              
                            }

                            // Replace removes every remaining colon in one pass. The loop then
                            // ends because IndexOf returns -1.
                            while (strColName.IndexOf(":") >= 0)
                            {
                                tempstring1 = strColName.Substring(strColName.IndexOf(":"), 1);
                                tempstring1 = strColName.Replace(tempstring1, "");
                            
                             strColName = tempstring1;
                               
                            }

                            oDS.Tables[0].Columns[j].ColumnName = strColName;
                        }
                        else if (strColName.IndexOf(":") >= 0)
                        {
                            String tempstring = "";
                            // For names with plain colons, every colon becomes a dash and a
                            // leading dash is removed. For example, "Zone:East" becomes
                            // "Zone-East", and ":East" becomes "East".
                            while (strColName.IndexOf(":") >= 0)
                            {

                                tempstring = strColName.Substring(strColName.IndexOf(":"), 1);
                                tempstring = strColName.Replace(tempstring, "-");
                               
                                strColName = tempstring;

                            }
                            if (strColName.IndexOf("-") == 0)
                            {
                                closebrace = strColName.IndexOf("-");
                                tempstring = strColName.Substring(closebrace + 1);
                                strColName = tempstring;
                            }
                            oDS.Tables[0].Columns[j].ColumnName = tempstring;
                            
                        }

                        #endregion

                    }

                #endregion TableName with extra Colums and rename column
                }

                Session["ErrorPosition"] = "Before AcceptChanges()";

                String strBlank = "";
                // Walks every cell of the first table. rowNo and Colno were taken before the
                // renaming, which does not change the counts.
                for (int z = 0; z < rowNo; z++)
                {
                    for (int y = 0; y < Colno; y++)
                    {
                        strBlank = oDS.Tables[0].Rows[z].ItemArray.GetValue(y).ToString();
                        // A cell value containing "{" keeps only the text after the first "}". For
                        // example, "{5}Delhi" becomes "Delhi". If there is no "}", IndexOf gives
                        // -1, Substring(0) returns the whole value, and the cell is rewritten
                        // unchanged.
                        if (strBlank.IndexOf("{") >= 0)
                        {
                            int closebrace = strBlank.IndexOf("}");
                            string tempstring = strBlank.Substring(closebrace + 1);
                            strBlank = tempstring;
                            oDS.Tables[0].Rows[z][y] = strBlank;
                        }


                        // When a CHALAN column exists, an empty value in that row becomes
                        // "UNKNOWN". Because the check runs inside the column loop, it repeats for
                        // each column, but after the first pass it no longer matches.
                        if (oDS.Tables[0].Columns.Contains("CHALAN") && Convert.ToString(oDS.Tables[0].Rows[z]["CHALAN"]) == "")
                        {
                            String strNewBlank = "UNKNOWN";
                            DataRow dRow = oDS.Tables[0].Rows[z];
                            dRow["CHALAN"] = strNewBlank;
                            dRow.AcceptChanges();
                            oDS.Tables[0].Rows[z].ItemArray.SetValue(strNewBlank, 3);
                            oDS.Tables[0].AcceptChanges();

                        }

                    }
                }

                if (oDS.Tables.Count > 0)
                {
                    // Commits the rewritten cell values so the table holds no pending changes
                    // before it is bound and stored.
                    oDS.Tables[0].AcceptChanges();
                }

                int rowcount = Convert.ToInt32(Session["RowCount"]);
                // Session["RowCount"] sets the page size. For example, with 50 and 120 result rows
                // the grid shows pages of 50, 50 and 20. A value of 0 or less shows all rows on
                // one page.
                if (rowcount > 0)
                {
                    dgReportGrid.AllowPaging = true;
                    dgReportGrid.PageSize = rowcount;
                }
                else
                {
                    dgReportGrid.AllowPaging = false;
                }

                String temp = Session["wClause"].ToString().Replace(',', ' ');

                // Appends one line of quoted, comma-separated fields: title, user, current time,
                // row and column groups, where clause, criteria, start time, fill end time,
                // current time, elapsed h:m:s and the SQL text. A value containing a quote breaks
                // the field boundaries.
                exp.WriteToReportLog("\"" + (String)Session["ReportTitle"] + "\",\"" + (String)Session["UserName"] + "\",\"" + DateTime.Now + "\",\"" + (String)Session["fvrowGrp" + Id] + "\",\"" + (String)Session["fvcolGrp" + Id] + "\",\"" + (String)Session["wClause"] + "\",\"" + (String)Session["Criteria"] + "\",\"" + sTime + "\",\"" + eTime.ToString("T") + "\",\"" + DateTime.Now.ToString("T") + "\",\"" + tTime.Hours + ":" + tTime.Minutes + ":" + tTime.Seconds + "\",\"" + (String)Session["strSql"] + "\"");

                // Session["ColNo"] is read back by the export handlers as an unboxed int.
                Session["ColNo"] = oDS.Tables[0].Columns.Count;
                Colno = oDS.Tables[0].Columns.Count;


                // Session[Id] is where postbacks get the data. The export buttons and navigator
                // handlers all read the DataSet from here.
                Session[Id] = oDS;
                // This second reference uses a fixed key, so the latest report run in the session
                // replaces it whatever its ID.
                Session["GraphDSet"] = oDS;
                dgReportGrid.DataSource = oDS;
                dgReportGrid.DataBind();

                fvClause = "";
                fvClause = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp" + Id].ToString() + " WHERE:" + Session["fvWhere" + Id].ToString() + " ORDER:" + Session["fvOrderby" + Id].ToString() + " HAVING:" + Session["fvHClause" + Id].ToString() + " DATA:" + Session["fvData" + Id].ToString() + " INVTP:" + Session["fvInvTp" + Id].ToString();
                // Double quotes become single quotes, so fvClause can be placed inside a
                // double-quoted string.
                fvClause = fvClause.Replace('\"', '\'');
                fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + (String)Session["Criteria"];


                String strselection = Session["selection" + Id].ToString();

                string strDgName = "dgRG" + Id;
                // The bound grid control itself is stored under "dgRG" plus the ID.
                Session[strDgName] = dgReportGrid;

                // Records the user, session, title, groups and where clause in the audit log, with
                // a month-first 12-hour timestamp.
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], sessionId, ((string)Session["UserId"]), lblReportTitle.Text + " Row: " + Session["fvrowGrp" + Id].ToString() + " Column: " + Session["fvcolGrp" + Id].ToString() + " WhereClause: " + Session["fvWhere" + Id].ToString(), System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            }
            catch (OdbcException oe)
            {
                // On an ODBC failure the same audit entry is written with " WITH ERROR" appended.
                // The message is then logged and passed to ErrorMessage.aspx through
                // Session["ErrorMessage"].
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], sessionId, ((string)Session["UserId"]), lblReportTitle.Text + " Row: " + Session["fvrowGrp" + Id].ToString() + " Column: " + Session["fvcolGrp" + Id].ToString() + " WhereClause: " + Session["fvWhere" + Id].ToString() + " WITH ERROR", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                exp.WriteToLog(" ReportShow.aspx.cs :Generate()", oe.Message.ToString());

                Session["ErrorMessage"] = oe.Message.ToString();
                Server.Transfer("ErrorMessage.aspx");
            }
            finally
            {

                // This runs on success and on the error path, so the connection opened above is
                // closed whether or not Fill or the rename lookups threw.
                myConnection.Close();
                Response.Buffer = true;
                // A past expiry date, Expires = 0 and "no-cache" make the browser request the
                // report again instead of showing a stored copy.
                Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1d);
                Response.Expires = 0;
                Response.CacheControl = "no-cache";
                
            }

        }
    }




    /// <summary>
    /// Empties the Internet cache folder of the account the process runs under.
    /// </summary>
    private void ClearInternetCacheFolder()
    {
        ClearFolder(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache)));
    }

    /// <summary>
    /// Deletes all files and subfolders from a specific folder
    /// </summary>
    /// <param name="directoryInfo"></param>
    private void ClearFolder(DirectoryInfo directoryInfo)

    {
        try
        {
            // Read-only files are skipped. The recursion deletes other files at every depth, but
            // the folders themselves stay. Only ArgumentException is caught and written to the
            // response; IO and permission errors propagate to the caller.
            foreach (FileInfo file in directoryInfo.GetFiles())
            {
                if (!file.IsReadOnly)
                {
                    file.Delete();
                }
            }
            foreach (DirectoryInfo subFolder in directoryInfo.GetDirectories())
            {
                ClearFolder(subFolder);
            }
        }
        catch (ArgumentException e)
        {
             Response.Write(e.Message);
        }
    }

    /// <summary>
    /// InitializeComponent attaches the click and Load handlers before base.OnInit. They must be
    /// attached before the page raises the events they handle.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
        this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
        this.btnDSExport.Click += new System.EventHandler(this.btnDSExport_Click);
        this.btnText.Click += new System.EventHandler(this.btnText_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }



    /// <summary>
    /// Opens AddFavouriteReport.aspx in a popup window by writing a script directly into the
    /// response.
    /// </summary>
    private void lnkBtnFavoutrite_Click(object sender, System.EventArgs e)
    {
        ControlId = Session["ControlId" + Id].ToString();
        fvClause = "";
        fvClause = "ROW:" + Session["fvrowGrp" + Id].ToString() + " COL:" + Session["fvcolGrp" + Id].ToString() + " WHERE:" + Session["fvWhere" + Id].ToString() + " ORDER:" + Session["fvOrderby" + Id].ToString() + " HAVING:" + Session["fvHClause" + Id].ToString()+ " DATA:" + Session["fvData" + Id].ToString() + " INVTP:" + Session["fvInvTp" + Id].ToString();
        fvClause = fvClause.Replace('\"', '\'');
        fvControl = "WISE:" + lblControl.Text + " CRITERIA:" + (String)Session["Criteria"];
        string selection = Session["selection" + Id].ToString();
        // The query string carries the control ID, report title and ID. The selection and
        // ReportHead values are sent as a pair of single quotes. The title is concatenated without
        // URL encoding.
        string strQueryString = "AddFavouriteReport.aspx?ControlId=" + ControlId + "&RptTitle=" + lblReportTitle.Text +"&selection='" + "'&ReportHead='" + "'&ID=" + Id;
        string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + strQueryString + "\";mywin.focus();</script>";
        Response.Write(strScript);
    }

    private void btnDSExport_Click(object sender, System.EventArgs e)
    {
        ControlId = (String)Session["ControlId" + Id];
        CompName = (String)Session["CompName"];
        string strFileName = "";
        // Control IDs 501 to 505 each map to a fixed file name. Any other ID leaves strFileName
        // empty.
        if (ControlId == "501")
        {
            strFileName = "Sales_Analysis.xls";
        }
        if (ControlId == "502")
        {
            strFileName = "Purchase_Analysis.xls";
        }
        if (ControlId == "503")
        {
            strFileName = "Stock_Analysis.xls";
        }
        if (ControlId == "504")
        {
            strFileName = "Stock_Sales_Analysis.xls";
        }
        if (ControlId == "505")
        {
            strFileName = "TargetVsAchivement.xls";
        }
        int sessionColNo = (int)Session["ColNo"];

        string strDgName = "dgRG" + Id;
        

        DataSet dsData = (DataSet)Session[Id];
        DataTable dtData = dsData.Tables[0];

        string strHTML = string.Empty;

        strHTML = Server.MapPath(strFileName);

        // The old file is deleted first because File.AppendText adds to an existing file. Without
        // this, the new export would be appended after the previous one.
        if (File.Exists(strHTML))
        {
            File.Delete(strHTML);
        }

        StringWriter tw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(tw);
        string strHeader = "";

        // Export_Master_Excel returns the whole export as one string, built from the session
        // DataSet, the labels and the two checkbox options.
        strHeader = exp.Export_Master_Excel(CompName, lblReportTitle.Text, lblControl.Text, (String)Session["rptWC"], (String)Session["Criteria"], dsData, chkColHead.Checked, chkSrNo.Checked);

        StreamWriter sw = File.AppendText(strHTML);
        sw.WriteLine(strHeader);


        sw.Close();

        //excel save start
        bool IsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
        // Session["IsExcel"] must parse as a boolean. When it is true, the HTML file is converted
        // to a workbook at the same path before the browser opens it.
        if (IsExcel == true)
        {
            objGen.SaveAsExcel(strHTML);
        }
        //excel save end

        string strScript;
        strScript = "<script language=JavaScript>window.open('" + strFileName + "','" + strFileName + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // Only one startup script is registered under the "clientScript" key per response, so a
        // second registration in the same request would be skipped.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }

    }


    private void btnText_Click(object sender, System.EventArgs e)
    {
        ControlId = (String)Session["ControlId" + Id];
        CompName = (String)Session["CompName"];
        string strFileName = "";
        if (ControlId == "501")
        {
            strFileName = "Sales_Analysis.txt";
        }
        if (ControlId == "502")
        {
            strFileName = "Purchase_Analysis.txt";
        }
        if (ControlId == "503")
        {
            strFileName = "Stock_Analysis.txt";
        }
        if (ControlId == "504")
        {
            strFileName = "Stock_Sales_Analysis.txt";
        }
        if (ControlId == "505")
        {
            strFileName = "TargetVsAchivement.txt";
        }
        // Replaces the page output with a text attachment. Response.End stops the request after
        // the write, so the page itself is not rendered.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd.text";

        string sw = "";

        sw = exp.Export_To_Text(CompName, lblReportTitle.Text, lblControl.Text, (String)Session["rptWC"], (String)Session["Criteria"], (DataSet)Session[Id],chkColHead.Checked,chkSrNo.Checked);

        Response.Write(sw);
        Response.End();

    }


    /// <summary>
    /// Builds a file name from the user, the report type and the time, then exports in the format
    /// chosen in cmbFormat.
    /// </summary>
    private void btnExcel_Click(object sender, System.EventArgs e)
    {
        string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        OdbcConnection myConnection = new OdbcConnection(connectionString);
        OdbcCommand myCommand = new OdbcCommand();

        myConnection.Open();
        // The company name for the export header comes from the settings table, not from
        // Session["CompName"].
        OdbcCommand cmdSettingsName = new OdbcCommand("select Name from settings where Id='COMPANYNAME'", myConnection);
        string strSettingsName = (string)cmdSettingsName.ExecuteScalar();

        myConnection.Close();

        String strFileNamenew = "";
        // The name is the user name, a report label and a timestamp with year, abbreviated month,
        // day, 12-hour hour, minutes and seconds. If the control ID is not in this list, the name
        // stays empty, and the download is called just ".html", ".csv" and so on.
        if (Session["ControlId" + Id].ToString() == "501")
        {
            strFileNamenew = (String)Session["UserName"] + "_SalesAnalysis_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));

        }
        else if (Session["ControlId" + Id].ToString() == "502")
        {
            strFileNamenew = (String)Session["UserName"] + "_PurchaseAnalysis_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "503")
        {
            strFileNamenew = (String)Session["UserName"] + "_StockAnalysis_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "504")
        {
            strFileNamenew = (String)Session["UserName"] + "_StockAndSalesReport_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "505")
        {
            strFileNamenew = (String)Session["UserName"] + "_TargetVsAchivement_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "525")
        {
            strFileNamenew = (String)Session["UserName"] + "_InvoiceCount_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "578")
        {
            strFileNamenew = (String)Session["UserName"] + "_WODAnalysis_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        else if (Session["ControlId" + Id].ToString() == "588")
        {
            strFileNamenew = (String)Session["UserName"] + "_OrderFullfilment_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        }
        // Index 0 streams HTML, 1 writes an Excel file on the server, 2 streams CSV and 3 streams
        // text. Any other index does nothing.
        if (cmbFormat.SelectedIndex == 0)
        {
            int sessionColNo = (int)Session["ColNo"];

            string strDgName = "dgRG" + Id;

            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileNamenew + ".html");
            Response.Charset = "";
            Response.ContentType = "application/html";

            string strgWord = "";

            DataSet dsData = (DataSet)Session[Id];
            DataTable dtData = dsData.Tables[0];

            // The HTML-format export is the same markup used for the file branch below, sent
            // directly as the attachment body.
            strgWord = exp.Export_Master_Excel(strSettingsName, lblReportTitle.Text, lblControl.Text, (String)Session["rptWC"], (String)Session["Criteria"], dsData, chkColHead.Checked, chkSrNo.Checked);

            Response.Write(strgWord);
            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 1)
        {

             string strgWord = "";

            DataSet dsData = (DataSet)Session[Id];
            string strFileName = string.Empty;

            //File_Name
            //Default Excel extension was xls
             strFileName = strFileNamenew + ".xls";
             // The FileExtension setting replaces the default "xls". An empty or null result keeps
             // "<name>.xls".
             string strFileExtension = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
             exp.WriteToLog(" Test.aspx.cs :btnExcel_Click()", "strFileExtension value should be xls or xlsx  ---- "+ strFileExtension);

            if (!string.IsNullOrEmpty(strFileExtension))
            {
              strFileName = strFileNamenew + "." + strFileExtension;   
            }

            string strHTML = string.Empty;
            // MapPath resolves the bare file name against the page's folder. That folder is also
            // where the window.open URL below points.
            strHTML = Server.MapPath(strFileName);

            if (File.Exists(strHTML))
            {
                File.Delete(strHTML);
            }

            //File_Name

            bool IsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
            // Only control ID 501 with IsExcel true builds the workbook cell by cell. It returns
            // early because that method registers its own script to open the file.
            if (Session["ControlId" + Id].ToString() == "501")
            {
                if (IsExcel == true)
                {
                    exp.WriteToLog(" Test.aspx.cs :btnExcel_Click()", "Session[ControlId + Id]  ---- " + Session["ControlId" + Id].ToString());
                    GenerateExcelUsingExcelObject(dsData, strFileName, strSettingsName, lblReportTitle.Text, lblControl.Text, (String)Session["rptWC"], (String)Session["Criteria"],  chkColHead.Checked, chkSrNo.Checked);
                    return;
                }
            }

            StringWriter tw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(tw);
            strgWord = exp.Export_Master_Excel(strSettingsName, lblReportTitle.Text, lblControl.Text, (String)Session["rptWC"], (String)Session["Criteria"], dsData, chkColHead.Checked, chkSrNo.Checked);

            //Excel save start

            StreamWriter sw = File.AppendText(strHTML);
            // The HTML export is written to the server file. When IsExcel is true, SaveAsExcel
            // then rewrites that file in place as a workbook.
            sw.WriteLine(strgWord);


            sw.Close();

           
            if (IsExcel == true)
            {
                SaveAsExcel(strHTML);
            }
            //Excel save end

            string strScript;
            // Opens the saved file in a window named "SupplierMaster". Its relative URL matches
            // the page folder used by MapPath.
            strScript = "<script language=JavaScript>window.open('" + strFileName + "','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        else if (cmbFormat.SelectedIndex == 2)
        {
            // CSV export takes the DataTable directly instead of the DataSet.
            int sessionColNo = (int)Session["ColNo"];
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileNamenew + ".csv");
            Response.Charset = "";
            Response.ContentType = "application/vnd.csv";

            string sw = "";

            DataSet dsData = (DataSet)Session[Id];
            DataTable dtData = dsData.Tables[0];

            sw = exp.Export_to_CSV(strSettingsName, lblReportTitle.Text, lblControl.Text, (String)Session["rptWC"], (String)Session["Criteria"], dtData,chkColHead.Checked,chkSrNo.Checked);

            Response.Write(sw);
            Response.End();
        }
        else if (cmbFormat.SelectedIndex == 3)
        {
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strFileNamenew + ".txt");
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";

            string sw = "";

            sw = exp.Export_To_Text( strSettingsName,lblReportTitle.Text, lblControl.Text, (String)Session["rptWC"], (String)Session["Criteria"], (DataSet)Session[Id],chkColHead.Checked,chkSrNo.Checked);

            Response.Write(sw);
            Response.End();
        }
    }

    /// <summary>
    /// Sets the font for each grid item. Columns after the row-group columns are right-aligned when
    /// the last cell checked is not empty.
    /// </summary>
    protected void dgReportGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
    {

        e.Item.Cells[0].Font.Name = "Verdana";
        e.Item.Cells[0].Font.Size = 8;
        e.Item.Cells[0].HorizontalAlign = HorizontalAlign.Left;

        currRow = currRow + 1;
        string tempdata = "";
        for (int j = 0; j < Colno; j++)
        {
            tempdata = e.Item.Cells[j].Text;
            Session["tempdata"] = tempdata;
                // Stops at the first empty cell. That leaves Session["tempdata"] empty, so the
                // right-alignment step below is skipped for this item.
                if(!(e.Item.Cells[j].Text!=""))
                    break;
                 // The last column is always bold. Every column is bold on the item where currRow
                 // reaches rowNo + 1.
                 if (currRow == rowNo + 1 || j == Colno - 1)
                 {
                     e.Item.Cells[j].Font.Name = "Verdana";
                     e.Item.Cells[j].Font.Size = 8;
                     e.Item.Cells[j].Font.Bold = true;
                 }

                 // Columns whose index is in headers are italicised, except on the rowNo + 1 item.
                 // All others only get the Verdana 8 font.
                 if (headers.Contains(j) &&  currRow != rowNo + 1 )
                 {
                     e.Item.Cells[j].Font.Name = "Verdana";
                     e.Item.Cells[j].Font.Size = 8;
                     e.Item.Cells[j].Font.Italic = true;
                 }
                 else
                 {
                     e.Item.Cells[j].Font.Name = "Verdana";
                     e.Item.Cells[j].Font.Size = 8;
                 }

        }

        // Session["tempdata"] holds the last cell text the loop looked at. For example, with
        // rowGroupCnt 2 and 5 columns, columns 2, 3 and 4 are right-aligned.
        string celldata = Session["tempdata"].ToString();
        s = (int)Session["rowGroupCnt"];
        if (celldata != "")
        {
            for (int j = s; j < Colno; j++)
            {
                e.Item.Cells[j].HorizontalAlign = HorizontalAlign.Right;
            }
        }

        
   }


    /// <summary>
    /// Shows or hides all three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Each navigator rebinds the session DataSet at the page index from the command argument.
    /// Colno is refreshed so ItemDataBound formats the right number of columns on this request.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session[Id];
        Colno = oDS.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }



    /// <summary>
    /// On the first request, buffering is turned off and a wait image is flushed before base.OnLoad
    /// raises Load. This lets the browser show it while Page_Load runs the query. The script shows
    /// #body and hides #msg once the document is ready.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        if (!IsPostBack)
        {
            Response.Buffer = false;
            Response.Write("<div id='msg' style='top: 150px;POSITION: absolute; left: 400px; text-align: center'><img id='Image1' src='./images/wait.gif' /></div><div id='body' style='display:none;'></div><script type='text/javascript'>$(document).ready(function() { $('#body').show(); $('#msg').hide();});</script>");
            
            Response.Flush();

        }
        base.OnLoad(e);
    }

    /// <summary>
    /// On the first request, buffered output is cleared before the page renders. Content already
    /// flushed by OnLoad has been sent and is not affected.
    /// </summary>
    protected override void Render(HtmlTextWriter writer)
    {
        if (!IsPostBack)
        {
            Response.Clear();
            Response.ClearContent();

            
        }

        base.Render(writer);
    }

    /// <summary>
    /// Opens the HTML file at strFilePath in Excel and saves it back to the same path in workbook
    /// format. Extra diagnostics are logged when the IsExcelErrorDebug setting is "true".
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        string strException = "";
        try
        {

            string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            OdbcConnection myConnection = new OdbcConnection(connectionString);

            myConnection.Open();

            OdbcCommand cmdIsExcelErrorDebug = new OdbcCommand("select name from settings where id='IsExcelErrorDebug'", myConnection);
            try
            {
                // If the setting row is missing, ExecuteScalar returns null and ToString throws.
                // The outer catch logs it, and no Excel conversion takes place.
                strException = cmdIsExcelErrorDebug.ExecuteScalar().ToString();
            }
            finally
            {
                myConnection.Close();
            }
            // The comparison ignores case, so "True" and "TRUE" both turn on the debug log. In
            // debug mode the HTML size and the number of running Excel processes are recorded
            // before the save.
            if (strException.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog(" Test.aspx.cs :SaveAsExcel()", "Method Start ");
                

                if (File.Exists(strFilePath))
                {
                    FileInfo myFile = new FileInfo(strFilePath);

                    WriteToExcelErrorLog(strFilePath, "HTML File Size : ---- " + myFile.Length.ToString());

                }

                Process[] xlProcesses = System.Diagnostics.Process.GetProcessesByName("Excel");
                int xlCount = (int)xlProcesses.Length;
                WriteToExcelErrorLog(" No. of Excel Processes already exist : ---- ", xlCount.ToString());
            }

            // A new Excel instance is started for each call and must be quit and released on every
            // path. This is why the rest of the work is inside try/finally.
            Excel.Application appApplciation = new Excel.ApplicationClass();
            Excel.Workbook wbWorkBook = null;
            try
            {

            if (strException.ToUpper().Equals("TRUE") && appApplciation != null)
            {
                WriteToExcelErrorLog("SaveAsExcel()", "Excel Object created ");
            }
            appApplciation.SheetsInNewWorkbook = 1;
            // Type.Missing fills each optional Workbooks.Open argument, so Excel uses its
            // defaults.
            wbWorkBook = (Excel.Workbook)appApplciation.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // With alerts off, the SaveAs below overwrites the same path without a prompt. The
            // call saves in xlWorkbookNormal format and resolves conflicts with local session
            // changes.
            appApplciation.DisplayAlerts = false;

            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", " Before Excel Saving");

            ((Excel._Workbook)wbWorkBook).SaveAs((object)strFilePath, (object)Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, (object)false, (object)false, Excel.XlSaveAsAccessMode.xlNoChange, (object)Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);


            if (strException.ToUpper().Equals("TRUE") && appApplciation != null)
            {
                WriteToExcelErrorLog(strFilePath, "File saved with Excel Object ");
                FileInfo myFile = new FileInfo(strFilePath);
                WriteToExcelErrorLog("Excel File Size : ---- ", myFile.Length.ToString());
            }

            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", " After Excel Saving");
            appApplciation.DisplayAlerts = true;

                ((Excel._Workbook)wbWorkBook).Close(true, strFilePath, Missing.Value);

            ((Excel._Application)appApplciation).Workbooks.Close();
            ((Excel._Application)appApplciation).Quit();


            // After Quit, both COM objects are released so the Excel process can exit.
            Marshal.ReleaseComObject(wbWorkBook);

            Marshal.ReleaseComObject(appApplciation);

            // Setting this to null tells the finally block that cleanup is done, so it does not
            // close or release a second time.
            appApplciation = null;
            }
            finally
            {
                // This is reached with a live object only if something above threw. The workbook
                // is then closed without saving, Excel is quit, and COM errors from that are
                // ignored so both objects still get released.
                if (appApplciation != null)
                {
                    try
                    {
                        if (wbWorkBook != null)
                        {
                            ((Excel._Workbook)wbWorkBook).Close(false, Type.Missing, Type.Missing);
                        }
                        ((Excel._Application)appApplciation).Quit();
                    }
                    catch (COMException)
                    {
                    }
                    if (wbWorkBook != null)
                    {
                        releaseObject(wbWorkBook);
                    }
                    releaseObject(appApplciation);
                }
            }

            // Logs the Excel process count again after saving. Comparing it with the earlier count
            // shows whether an instance stayed running.
            if (strException.ToUpper().Equals("TRUE"))
            {
                Process[] xlProcesses = System.Diagnostics.Process.GetProcessesByName("Excel");
                int xlCount = (int)xlProcesses.Length;
                WriteToExcelErrorLog(" No. of Excel Processes after saving excel: ---- ", xlCount.ToString());

                WriteToExcelErrorLog(" Test.aspx.cs :SaveAsExcel()", "Method End ");
            }
         }
        

        catch (COMException cExcel)
        {
            // COM failures and other exceptions are both logged with the file path, the message
            // and the stack trace. Neither is rethrown, so the caller carries on with the HTML
            // file left in place.
            if (strException.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog("Excel File Exception : ---- ", cExcel.Message.ToString());
            }
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + cExcel.StackTrace.ToString());
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel() COMException ", strFilePath + " ---- " + cExcel.Message.ToString());

        }
        catch (Exception Excel)
        {
            if (strException.ToUpper().Equals("TRUE"))
            {
                WriteToExcelErrorLog("Excel File Exception : ---- ", Excel.Message.ToString());
            }
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + Excel.StackTrace.ToString());
            exp.WriteToLog(" Test.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + Excel.Message.ToString());
        }

    }


    /// <summary>
    /// Appends a block to a daily file under IMPORTPATH\Log, named ExcelErrorLog_ followed by the
    /// date as yyyyMMdd. Any failure, including a missing setting or folder, is caught and dropped,
    /// so logging never interrupts the caller.
    /// </summary>
    public void WriteToExcelErrorLog(string FunctionName, string message)
    {
        string strSName = "";
        string strUsrName = "";

        try
        {
            string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

            OdbcConnection myConnection = new OdbcConnection(connectionString);

            myConnection.Open();

            OdbcCommand cmdRPath = new OdbcCommand("select name from settings where id='REPORTPATH'", myConnection);
            string reppath = cmdRPath.ExecuteScalar().ToString();

            OdbcCommand cmdIPath = new OdbcCommand("select name from settings where id='IMPORTPATH'", myConnection);
            string impPath = cmdIPath.ExecuteScalar().ToString();


            // The Log folder must already exist. File.Create does not create directories, so a
            // missing folder ends up in the catch.
            impPath = impPath + "\\" + "Log\\";

            string strErrorLogFile = "ExcelErrorLog_" + DateTime.Now.Date.ToString("yyyyMMdd") + ".txt";
            
            // The file is created and closed first. The StreamWriter below then opens it in append
            // mode.
            if (!File.Exists(impPath + strErrorLogFile))
            {
                FileStream fs = File.Create(impPath + strErrorLogFile);
                fs.Close();
            }
            TextWriter tw = new StreamWriter((impPath + strErrorLogFile), true);
            tw.WriteLine(" ");
            tw.WriteLine(" ------------------------------------------- ");
            tw.WriteLine(" ");
            tw.WriteLine(DateTime.Now);
            // Both strings start as empty and never become null. The first format is therefore
            // always used, which gives " ###  ### <function> ### <message>".
            if (strSName != null && strUsrName != null)
            {
                tw.WriteLine(strSName + " ### " + strUsrName + " ### " + FunctionName + " ### " + message);
            }
            else
            {
                tw.WriteLine(FunctionName + " ### " + message);
            }
            tw.Close();

        }
        catch (Exception ex)
        {
            string myerror = ex.Message;
        }
    }

    /// <summary>
    /// Builds a new one-sheet workbook with six header lines in A1:A6, an optional column-name row
    /// 7 and data from row 8. It registers a script to open the file, and the finally block saves
    /// it to ManualExcelsheet.
    /// </summary>
    public void GenerateExcelUsingExcelObject(DataSet ds, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno)
    {

        int FillCounter = 0;
        int i;
        int r = 0;
        int k = 0;
        int rowCnt = 0;

        double Num;

        string errorValue = string.Empty;

        DataTable dtData = ds.Tables[0];
        exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "Export To Excel Start Using ExcelObject dtData.row.count  ---- " + dtData.Rows.Count .ToString());

        Excel.Application appApplication = null;
        Excel.Workbook wbWorkBook = null;
        Excel.Worksheet wbSheet = null;

        object misValue = System.Reflection.Missing.Value;
        exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "Application and Workbook Worksheet class iniallise with null ---- " );
        // The Excel instance is created before the try block. If this or Workbooks.Add throws, the
        // finally block does not run for these objects.
        appApplication = new Excel.ApplicationClass();
        appApplication.SheetsInNewWorkbook = 1;
        exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "appApplication of Application class created and assign appApplication.SheetsInNewWorkbook = 1; ---- ");
        wbWorkBook = appApplication.Workbooks.Add(misValue);
        wbSheet = (Excel.Worksheet)wbWorkBook.Worksheets.get_Item(1);
        exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "wbWorkBook and wbSheet of Application class created ---- ");

        string strfolder = Server.MapPath("~/ManualExcelsheet");

        string strFilePath = System.IO.Path.Combine(strfolder, fileName);
        string strFileName = "ManualExcelsheet/" + fileName;

        exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "FileName---- " + strFileName + " and strFilePath --" + strFilePath);

        try
        {

            // The six header lines are the company name, title, generation time, control heading,
            // where clause and criteria.
            string[] ReportCriteria = { CName,ReportTitle,"Generated on "+System.DateTime.Now.ToString(),Control, WC,Criteria };

            // The array has seven rows but only six are filled. It is written to A1:A6, so the
            // extra null row is never used.
            string[,] ArrReportHeader = new string[ReportCriteria.Length + 1, 1];
            // One row more than the table is allocated so the array size matches the range written
            // from row 8. For example, 10 rows by 4 columns goes into A8:D18, and the last array
            // row stays null, so row 18 stays empty.
            object[,] dtdataArray = new object[dtData.Rows.Count + 1, dtData.Columns.Count];
            string[,] dtColumndataArray = new string[1, dtData.Columns.Count];

            int headerRow = 0;
            int headerColumn = 0;

            for (int column = 0; column < ReportCriteria.Length; column++)
            {
                string myColumn = ReportCriteria[column].ToString();
                ArrReportHeader[headerRow, headerColumn] = myColumn;
                headerRow++;
            }

            // r becomes headerRow + 2, so r - headerRow - 2 below is always 0, the single row of
            // dtColumndataArray.
            r = headerRow + 2;


            exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "Before ForEach Loop datatable dtData row count" + dtData.Rows.Count);
            //Convert Datatable to Excel format by Reading each cell value one by one
            foreach (DataRow row in dtData.Rows)
            {
                k = 0;
                i = 0;

                FillCounter = FillCounter + 1;
                foreach (DataColumn col in dtData.Columns)
                {
                    // Column names are collected only on the first data row. With an empty table,
                    // row 7 is written with nulls.
                    if (FillCounter == 1)
                    {
                        dtColumndataArray[r - headerRow - 2, k] = dtData.Columns[k].ColumnName;
                        k = k + 1;
                    }

                    if (row[col] != null && !String.IsNullOrEmpty(row[col].ToString()))
                    {
                        errorValue = row[col].ToString();
                        // Values that parse as finite numbers are stored as numbers so Excel
                        // treats them as numeric. A value with a "." is rounded to 3 decimals, so
                        // "12.3456" becomes 12.346, and "42" becomes the double 42.
                        if (Double.TryParse(errorValue, out Num) && !Double.IsNaN(Num) && !Double.IsInfinity(Num))
                        {
                            if (errorValue.Contains("."))
                            {
                                dtdataArray[rowCnt, i] = System.Math.Round(Convert.ToDecimal(errorValue), 3);
                            }
                            else
                            {
                                dtdataArray[rowCnt, i] = Convert.ToDouble(errorValue);
                            }
                        }
                        else
                        {
                            // Non-numeric values are written as trimmed text.
                            dtdataArray[rowCnt, i] = errorValue.ToString().Trim(); ;
                        }
                    }
                    else
                    {
                        // Null and empty values become empty strings, so every cell in the data
                        // area is set.
                        dtdataArray[rowCnt, i] = "";
                    }
                    i = i + 1;


                }


                rowCnt = rowCnt + 1;
            }

            exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "After ForEach Loop datatable dtData row count" + dtData.Rows.Count);

            // The six-row header column is written in one range assignment and coloured chocolate.
            wbSheet.get_Range("A1", wbSheet.get_Range(wbSheet.Cells[1, 1], wbSheet.Cells[6, 1])).Value2 = ArrReportHeader;
            wbSheet.get_Range("A1", wbSheet.get_Range(wbSheet.Cells[1, 1], wbSheet.Cells[6, 1])).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Chocolate);

            if (isColumnHeader == true)
            {
                // The column-name row is written only when the column-header checkbox is ticked.
                // It spans columns 1 to Columns.Count, with bold text and a light cyan fill.
                wbSheet.get_Range(wbSheet.Cells[7, 1], wbSheet.Cells[7, dtData.Columns.Count]).Value2 = dtColumndataArray;
                wbSheet.get_Range(wbSheet.Cells[7, 1], wbSheet.Cells[7, dtData.Columns.Count]).Font.Bold = true;
                wbSheet.get_Range(wbSheet.Cells[7, 1], wbSheet.Cells[7, dtData.Columns.Count]).Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightCyan);
            }

            // The whole data array is assigned in one COM call instead of one call per cell.
            wbSheet.get_Range(wbSheet.Cells[8, 1], wbSheet.Cells[dtData.Rows.Count + 8, dtData.Columns.Count]).Value2 = dtdataArray;
            exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "After Data array assign to wbSheet");

            exp.WriteToLog(" Test.aspx.cs :GenerateExcelUsingExcelObject", "Before Download file from folder filename--" + strFileName.ToString());
            string strScript;
            
            // The browser runs this script after the response, which is sent only after the
            // finally block has saved the file.
            strScript = "<script language=JavaScript>window.open('" + strFileName + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }

             exp.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            // Logs the data row count reached and the last cell value read, which points to the
            // value that failed conversion.
            exp.WriteToLog("GenerateExcelUsingExcelObject()", "row number-"+ rowCnt + " Error in Value-"+ errorValue );
            exp.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // Close(true, path) saves the workbook to ManualExcelsheet on every path, including
            // after an error. Excel is then quit and each COM object released.
            wbWorkBook.Close(true, strFilePath, Missing.Value);

            appApplication.Workbooks.Close();
            appApplication.Quit();

       
            releaseObject(appApplication);
            releaseObject(wbWorkBook);
            releaseObject(wbSheet);
        }
    }

    /// <summary>
    /// Matches strings made only of optional leading minus signs followed by digits, commas and
    /// dots. For example, "-1,234.5" matches, while "1e5" and "" do not.
    /// </summary>
    public bool IsNumber(string strValue)
    {
        if (System.Text.RegularExpressions.Regex.Match(strValue, @"^-*[0-9,\.]+$").Success)
        {

            return true;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// Releases one COM reference and ignores any release error. GC.Collect runs on every call to
    /// finalise remaining runtime callable wrappers.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {

            Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception ex)
        {
        }
        finally
        {
            GC.Collect();
        }
    }

    /// <summary>
    /// Gives the page a typed view of the current profile.
    /// </summary>
    new protected DefaultProfile Profile
    {
        get { return ((DefaultProfile)(this.Context.Profile)); }
    }
    /// <summary>
    /// Gives the page a typed view of the current application instance.
    /// </summary>
    new protected ASP.global_asax ApplicationInstance
    {
        get { return ((ASP.global_asax)(this.Context.ApplicationInstance)); }
    }
}
