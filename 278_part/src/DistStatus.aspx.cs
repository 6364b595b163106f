/*
 * Shows a distributor status report in a data grid, filling it from the prDistributorStatus stored
 * procedure over ODBC, and exports the same rows as an Excel file or a text download. On the first
 * request the page either replays a stored recent report's parameters, when the DisplayRecent
 * query value is present, or runs the procedure for the session user and records it as a recent
 * report. The filled DataSet is kept in Session["IndentReport"]. Paging, cell alignment and both
 * exports read it from there, so each of them needs a prior load to have stored it.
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
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using iTextSharp.text.html.simpleparser;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Interop.Excel;


public partial class DistStatus : System.Web.UI.Page
{
    /// <summary>
    /// Page fields are rebuilt on every request, so this set is filled only by the current request;
    /// postbacks rebind from the session copy instead.
    /// </summary>
    private DataSet ds = new DataSet();
    /// <summary>
    /// Set by the navigation handlers from session values; holds the item count of the page just
    /// shown.
    /// </summary>
    protected int Oldds;
    protected int PageCount;
    Export exp = new Export();
    GenClass objGen = new GenClass();
    string CompName;
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Paging is set up on every request, but data is fetched only on the first one.
    /// Convert.ToInt32 of a missing RowCount gives 0, which turns paging off.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        CompName = (string)Session["CompName"];

        int pageSize = System.Convert.ToInt32(Session["RowCount"]);
        if (pageSize > 0)
        {
            dgDistributorStatus.AllowPaging = true;
            dgDistributorStatus.PageSize = pageSize;
        }
        else
        {
            dgDistributorStatus.AllowPaging = false;
        }

        if (!Page.IsPostBack)
        {
            Session["ErrorLocation"] = "Error in DistStatus.aspx.cs :btnDisplay_Click()";
            Session["ErrorPosition"] = "Before OdbcConnection";
            OdbcConnection cnn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

            try
            {
                cnn.Open();
                OdbcDataAdapter da = new OdbcDataAdapter();


                // Replay path: the presence of DisplayRecent, not its value, picks this branch
                // over the fresh run below.
                if (Request.QueryString["DisplayRecent"] != null)
                {
                    if (Request.QueryString["DisplayRecent"].ToString() != "")
                    {
                        // Only the text after the last underscore is the lookup key, so
                        // "prDistributorStatus_42" gives "42". With no underscore, LastIndexOf
                        // returns -1 and the whole value is used.
                        OdbcDataReader drRecent = objGen.SearchRecentRecord(ConfigurationManager.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                        // When several rows come back, the last one decides the label and the
                        // adapter. When none do, the adapter keeps no SelectCommand and the method
                        // returns further down.
                        while (drRecent.Read())
                        {
                            lblDateMessage.Text = drRecent["criteria"].ToString();
                            lblDateMessage.ForeColor = System.Drawing.Color.Green;
                            string strPara = drRecent["parameter"].ToString();
                            // The stored parameter text is appended verbatim as the procedure's
                            // argument list.
                            da = new OdbcDataAdapter("EXEC prDistributorStatus " + strPara + "", cnn);
                        }
                    }
                }
                else
                {

                    Session["ProcedureName"] = "prDistributorStatus";
                    // ToString on a missing SubMenu throws a NullReferenceException, which the
                    // OdbcException handler below does not catch.
                    string SubMenu = Session["SubMenu"].ToString();

                    // Quoted user id, for example '7', handed to InsertRecentReport together with
                    // the readable criteria text.
                    execStmt = "'" + Session["UserId"] + "'";
                    execStmtCriteria = " USER:" +Session["UserName"];

                    objGen.InsertRecentReport(ConfigurationManager.AppSettings["ConnectionString"], System.Convert.ToString(Session["UserId"]), System.DateTime.Now.ToString(), objGen.getPageHeading((System.IO.Path.GetFileName(Request.Path)), 1), "0", Session["ProcedureName"] + "_" + SubMenu, execStmt, execStmtCriteria.ToString(), "");
                    // ODBC binds "?" markers by position, so the order of added parameters matters
                    // and the "@UserId" name is not used for matching.
                    da = new OdbcDataAdapter("EXEC prDistributorStatus ?", cnn);
                    da.SelectCommand.Parameters.AddWithValue("@UserId", System.Convert.ToString(Session["UserId"]));
                }
                Session["ErrorPosition"] = "After EXEC prDistributorStatus";
                // Reached with no command only on the replay path when no recent record was read.
                if (da.SelectCommand == null)
                    return;
                // A timeout of 0 lets the procedure run without limit.
                da.SelectCommand.CommandTimeout = 0;

                da.Fill(ds);
                Session["IndentReport"] = ds;
                // Read back by btnExcel_Click.
                Session["ColNo"] = ds.Tables[0].Columns.Count;
                dgDistributorStatus.DataSource = ds;
                dgDistributorStatus.DataBind();


            }
            catch (OdbcException OdbcEx)
            {
                exp.WriteToLog("DistStatus.aspx.cs :btnDisplay_Click()", OdbcEx.ToString());
            }
            finally
            {
                // The connection was opened explicitly above, so Fill leaves it open and it must
                // be closed here.
                if (cnn.State == System.Data.ConnectionState.Open)
                    cnn.Close();
            }


        }
    }

    /// <summary>
    /// Runs the procedure with no argument, unlike the first load. The connection is left closed,
    /// so Fill opens and closes it itself, and the session copy is replaced.
    /// </summary>
    protected void btnDisplay_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in DistStatus.aspx.cs :btnDisplay_Click()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcConnection cnn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);

        try
        {

            OdbcDataAdapter da = new OdbcDataAdapter("EXEC prDistributorStatus", cnn);
            Session["ErrorPosition"] = "After EXEC prDistributorStatus";

            da.Fill(ds);
            Session["IndentReport"] = ds;
            Session["ColNo"] = ds.Tables[0].Columns.Count;
            dgDistributorStatus.DataSource = ds;
            dgDistributorStatus.DataBind();

        }

        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog("DistStatus.aspx.cs :btnDisplay_Click()", OdbcEx.ToString());
        }
        finally
        {
            if (cnn.State == System.Data.ConnectionState.Open)
                cnn.Close();
        }


    }
 
   
    
    /// <summary>
    /// Writes the export text to a file under the application folder, optionally converts it
    /// through Excel, then registers a script that opens the file in a new browser window.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string Excelcol = String.Empty;
        string SaveLocation = String.Empty;
        Session["ErrorLocation"] = "Error in DistStatus.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {

            // The unboxing cast throws if no load has stored ColNo yet.
            int ColNo = (int)Session["ColNo"];
            
            Export exp = new Export();
            // The name joins user name and time in the format yyyyMMMddhhmmss (month abbreviation,
            // 12-hour clock).
            string tmpFileName = Session["UserName"] + "_DistributorStatus_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string Title = "Distributor Status";
            string strPrint = "";
            SaveLocation = Server.MapPath(tmpFileName);
            // AppendText would add to an existing file of the same name, so any earlier file is
            // removed first.
            if (System.IO.File.Exists(SaveLocation))
            {
                System.IO.File.Delete(SaveLocation);
            }

            StringWriter stw = new StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);
            
            // The company name comes from application settings here, while the text export uses
            // the session value.
            strPrint = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], Title, "", "", "", (DataSet)Session["IndentReport"], true, true);
            StreamWriter w = File.AppendText(SaveLocation);
            w.WriteLine(strPrint);
            w.Close();

            // Session["IsExcel"] must be set; ToString on null throws.
            bool IsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel)
                SaveAsExcel(SaveLocation);

            string clientscript = "<script language=JavaScript>window.open('" + tmpFileName + "','DistributorStatus','width=1010,height=710,top=0" + ",left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key keeps the window-opening script from being registered twice in one
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", clientscript);
            }


        }
        
        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog("DistStatus.aspx.cs :btnExcel_Click()", OdbcEx.ToString());
        }


    }
    /// <summary>
    /// Opens the written file in Excel through COM interop and saves it over itself in the
    /// xlWorkbookNormal format. Failures are logged and not rethrown, so the caller goes on to open
    /// whatever file is on disk.
    /// </summary>
    public void SaveAsExcel(String strFilePath)
    {
        Excel.Application m_objExcel = null;
        Excel.Workbook m_objBooks = null;
        try
        {
            m_objExcel = new Excel.Application();
            m_objExcel.SheetsInNewWorkbook = 1;
            m_objBooks = (Excel.Workbook)m_objExcel.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            // Alerts are off during SaveAs so that overwriting the same path raises no prompt.
            m_objExcel.DisplayAlerts = false;
            exp.WriteToLog(" DistStatus.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            m_objBooks.SaveAs(strFilePath, XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            exp.WriteToLog(" DistStatus.aspx.cs :SaveAsExcel()", " After Excel Saving");
            m_objExcel.DisplayAlerts = true;
            m_objBooks.Close(true, strFilePath, Type.Missing);
            m_objExcel.Workbooks.Close();
            m_objExcel.Quit();
            // COM references are released so the Excel process can exit. The variables are then
            // set to null so the finally block does not quit or release them a second time.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_objBooks);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(m_objExcel);

            m_objBooks = null;
            m_objExcel = null;
        }

        catch (Exception ex)
        {
            exp.WriteToLog(" DistStatus.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            exp.WriteToLog(" DistStatus.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
        finally
        {
            // Cleanup after a failure: it releases whatever was created before the exception.
            if (m_objBooks != null && System.Runtime.InteropServices.Marshal.IsComObject(m_objBooks))
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_objBooks);
            if (m_objExcel != null)
            {
                m_objExcel.DisplayAlerts = false;
                m_objExcel.Quit();
                if (System.Runtime.InteropServices.Marshal.IsComObject(m_objExcel))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_objExcel);
            }
        }

    }
   
  
    /// <summary>
    /// Streams the text export straight to the browser as an attachment instead of saving a file.
    /// </summary>
    protected void btnText_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in DistStatus.aspx.cs :btnText_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {

            Export exp = new Export();
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + Session["UserName"] + "_DistributorStatus_"+ Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) +".txt");
             
            Response.Charset = "";
            Response.ContentType = "application/vnd.text";
            Session["ErrorPosition"] = "Before Export_To_Text()";
            string strwrite = "";
            strwrite = exp.Export_To_Text(CompName, "Distributor Status", "", "", "", (DataSet)Session["IndentReport"], true, true);
            Response.Write(strwrite);
            // Response.End stops the request by throwing ThreadAbortException, which the
            // OdbcException handler does not intercept.
            Response.End();
        }

        catch (OdbcException OdbcEx)
        {
            exp.WriteToLog("DistStatus.aspx.cs :btnText_Click()", OdbcEx.ToString());
        }


    }
    
    /// <summary>
    /// Rebinds from the session copy, because the page's DataSet is not refilled on postback.
    /// </summary>
    protected void BindGrid()
    {
        dgDistributorStatus.DataSource = (DataSet)Session["IndentReport"];
        dgDistributorStatus.DataBind();
    }

    /// <summary>
    /// Moves the grid to the page in CommandArgument, which must box an int for the cast to
    /// succeed, then records paging state in the session.
    /// </summary>
    protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        dgDistributorStatus.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["PgIndex"] = dgDistributorStatus.CurrentPageIndex;
        Session["PgCount"] = dgDistributorStatus.PageCount;
        Session["OldDataSet"] = dgDistributorStatus.Items.Count;
        PageCount = System.Convert.ToInt32(Session["PgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        // Page count times the items on the shown page. For example, 5 pages with 10 rows gives
        // 50, but a 3-row last page gives 15.
        Session["Pages"] = (PageCount * Oldds);

    }

    /// <summary>
    /// Same page-move and session bookkeeping as the left navigation handler.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        dgDistributorStatus.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["PgIndex"] = dgDistributorStatus.CurrentPageIndex;
        Session["PgCount"] = dgDistributorStatus.PageCount;
        Session["OldDataSet"] = dgDistributorStatus.Items.Count;
        PageCount = System.Convert.ToInt32(Session["PgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    /// <summary>
    /// Same page-move and session bookkeeping as the left navigation handler.
    /// </summary>
    protected void dgRightNav_Command(Object sender, CommandEventArgs e)
    {
        dgDistributorStatus.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["PgIndex"] = dgDistributorStatus.CurrentPageIndex;
        Session["PgCount"] = dgDistributorStatus.PageCount;
        Session["OldDataSet"] = dgDistributorStatus.Items.Count;
        PageCount = System.Convert.ToInt32(Session["PgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }
    #region Web Form Designer generated code
    /// <summary>
    /// Handlers are attached before base.OnInit so they are in place when the page raises its
    /// events.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnDisplay.Click += new System.EventHandler(this.btnDisplay_Click);
        this.btnExcel.Click += new System.EventHandler(this.btnExcel_Click);
        this.btnText.Click += new System.EventHandler(this.btnText_Click);
        this.dgDistributorStatus.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dgDistributorStatus_ItemDataBound);
        this.dgDistributorStatus.SelectedIndexChanged += new System.EventHandler(this.dgDistributorStatus_SelectedIndexChanged);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    protected void dgDistributorStatus_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Right-aligns cell 4 onward for each bound item, header and footer included, using the column
    /// count of the session table. A 7-column table aligns cells 4, 5 and 6, which assumes the grid
    /// has one cell per table column.
    /// </summary>
    protected void dgDistributorStatus_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        DataSet SourceDS = (DataSet)Session["IndentReport"];
        for (int i = 4; i < SourceDS.Tables[0].Columns.Count; i++)
        {
            e.Item.Cells[i].HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right;
        }
    }

    protected void GridView1_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Builds a key from the user id and the current time, stores session entries under it, and
    /// writes a script that opens AddFavouriteReport.aspx with that key as ID.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        string strSql = "";

        String cnt;
        string strlink = "";
        string strUrl, strclientscript;
        System.DateTime d = System.DateTime.Now;
        System.DateTime currentTime = System.DateTime.Parse(d.ToString());
        // The key suffix uses the same yyyyMMMddhhmmss format as the export file names.
        cnt = System.Convert.ToString(currentTime.ToString("yyyyMMMddhhmmss"));
        strUrl = Session["UserId"] + cnt;
        Session["fvrowGrp" + strUrl] = "";
        strlink = ""; strSql = "WISE: CRITERIA:";
        Session["strSql"] = "";
        Session["selection" + strUrl] = "LOGINID:" + Session["UserId"];
        // The selection argument is an empty quoted string and ReportHead is the fixed criteria
        // prefix.
        strclientscript = "AddFavouriteReport.aspx?ControlId=" + "506" + "&RptTitle=Distributor Status" + "&selection='" + strlink + "'" + "&ReportHead=" + strSql + "&ID=" + strUrl + "";
        String strman = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=500,left=200,top=200\");" + "mywin.location.href=\"" + strclientscript.ToString() + "\";" + "mywin.focus();</script>";

        // Written straight into the response, so the script comes before the page's rendered
        // markup.
        Response.Write(strman);
    }
}
