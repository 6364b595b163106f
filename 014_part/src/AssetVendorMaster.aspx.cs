/*
 * Searches asset vendor records by vendor-name and alias prefixes over ODBC and shows them in a
 * paged DataGrid. Search calls SearchData, binds the grid and caches the DataSet in
 * Session["VendorDS"]. The criteria text goes to Session["VendorCriteria"]. The Excel and text
 * exports read those session values, so a search has to run before either export produces rows.
 * Paging state is kept in session keys such as VendorPgIndex, VendorPgCount, VendorOldDataSet and
 * VendorPages. btnSelectedRecord_Click re-runs the query and uses those values, with the page size
 * in VendorRowCount, to pick a page index that still exists.
 */
#region NAMESPACE . . .
using System;
using System.Data;
using System.Xml;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Data.Odbc;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
#endregion
public partial class AssetVendorMaster : System.Web.UI.Page
{
    /// <summary>
    /// Writes exceptions to the log and builds the Excel and text export content.
    /// </summary>
    private Export export = new Export();
    string strRecordId = string.Empty;

    #region  WEB CONTROLS . . .
    protected Label lblVendorName;
    protected TextBox txtVendorName;
    protected Label lblVendorAlias;
    protected TextBox txtVendorAlias;
    /// <summary>
    /// Stores the search criteria text in session, supplies the page heading for the export, and
    /// converts the written file when Session["IsExcel"] is true.
    /// </summary>
    private GenClass genClass = new GenClass();
    protected Button btSearch;
    protected Button btReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected DataGrid dgVendor;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    /// <summary>
    /// The three navigators share one paging routine: each takes a page index from its command
    /// argument and re-runs the search.
    /// </summary>
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    #endregion

    #region DECLARATION
    string strConnectionString;
    /// <summary>
    /// Per-request scratch values; the navigator handlers refill them from session before
    /// multiplying them into VendorPages.
    /// </summary>
    int intOldNumber;
    int intPageCount;
    /// <summary>
    /// Set by btnSelectedRecord_Click and cached as VendorDS; Search declares a local of the same
    /// name that hides this field.
    /// </summary>
    DataSet dSet;
    string strLoginId;
    #endregion
    #region Page Load Event

    protected void Page_Load(Object sender, EventArgs e)
    {
        // The button disables itself on click and then posts back through the generated postback
        // reference. A disabled submit button would not post on its own, so the explicit call is
        // what still sends the request while blocking a second click.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" 
        + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());

        btSearch.Attributes.Add("onclick", "this.disabled=true;"  
        + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        
        btReset.Attributes.Add("onclick", "this.disabled=true;" 
        + ClientScript.GetPostBackEventReference(btReset, "").ToString());

        strLoginId = (String)Session["LoginId"];
        if (!IsPostBack)
        {
            // Navigators stay hidden until a search returns rows.
            NavigatorSetting(false);
            // A missing session value converts to 0, which turns paging off; for example, 10 gives
            // pages of 10 rows.
            int intPgRowcount = Convert.ToInt32(Session["VendorRowCount"]);
            if (intPgRowcount > 0)
            {
                dgVendor.AllowPaging = true;
                dgVendor.PageSize = intPgRowcount;
            }
            else
            {
                dgVendor.AllowPaging = false;
            }
        }
    }
    #endregion

    #region PagerSetting
    /// <summary>
    /// Shows or hides all three navigators together so they never disagree.
    /// </summary>
    public void NavigatorSetting(bool Value)
    {
        this.DataGridNavigator1.Visible = Value;
        this.DataGridNavigator2.Visible = Value;
        this.DataGridNavigator3.Visible = Value;
    }
    #endregion
    #region XML Tree
    /// <summary>
    /// Walks the XML tree depth-first and adds each node's non-null Value to lbNodes. Element nodes
    /// have a null Value, so only their descendants' values, such as text, appear. Recursion
    /// descends only through elements. intLevel is passed down incremented but does not change the
    /// output.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        string str = xnod.Value;
        if (str != null)
        {
            lbNodes.Items.Add(str);
        }
        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                XmlNode xchildnod;
                for (xchildnod = xnod.FirstChild;
                xchildnod != null;
                xchildnod = xchildnod.NextSibling)
                {
                    AddWithChildren(xchildnod, intLevel + 1);
                }
            }
        }
    }
    #endregion
    #region Web Form Designer generated code

    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs first so the event handlers are attached before the base class
        // raises Init and Load.
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.

    /// </summary>

    private void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new EventHandler(this.btnSelectedRecord_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    #region Search Function
    #region btSearch Event

    private void btSearch_Click(object sender, System.EventArgs e)
    {


        // A new search starts on the first page, so an index left from an earlier, longer result
        // cannot exceed the new page count.
        dgVendor.CurrentPageIndex = 0;
        Search();
        // Snapshot read later by btnSelectedRecord_Click.
        Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
        Session["VendorPgCount"] = dgVendor.PageCount;
        Session["VendorOldDataSet"] = dgVendor.Items.Count;
        // Items.Count is the number of rows on the current page, so 3 pages showing 10 rows stores
        // 30.
        Session["VendorPages"] = dgVendor.PageCount * dgVendor.Items.Count;
        btnSelectedRecord.Visible = true;
    }
    #endregion

    #region Search
    /// <summary>
    /// Reads both text boxes, queries through SearchData, binds the grid, then records the criteria
    /// and the DataSet in session for the exports.
    /// </summary>
    public void Search()
    {
        Session["ErrorLocation"] =
        "Error in Branch.aspx.cs:In Search()";
        Session["ErrorPosition"] =
        "Before the function dgVendor.DataBind()";
        // If the search throws before GetFilterString runs, no criteria from an earlier search
        // remain for the export.
        Session.Remove("VendorCriteria");
        try
        {
            strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet dSet; 
            string strName = txtVendorName.Text;
            string strAlias = txtVendorAlias.Text;
            
            dSet = SearchData(strConnectionString, strName, strAlias);

            // The table name matches the one SearchData passes to Fill.
            dgVendor.DataSource = dSet.Tables["AssetVendorMaster"];
            dgVendor.DataBind();
            // The export reads the criteria back from Session["VendorCriteria"].
            genClass.GetFilterString(strName, strAlias,"VendorCriteria");
            Session["ErrorPosition"] = "After the function dgVendor.DataBind()";
            // Navigators are shown only when the current page has rows.
            if (dgVendor.Items.Count != 0)
            {
                NavigatorSetting(true);
            }
            else
            {
                NavigatorSetting(false);
            }
            Session["VendorDS"] = dSet;
        }
        catch (OdbcException odbcException)
        {
            export.WriteToLog("Brand Search Function", odbcException.ToString());
        }

    }
    #endregion

    #region SearchData

    /// <summary>
    /// Builds the vendor query with optional filters and fills a DataSet. Each filter is a prefix
    /// match: "Ac" becomes "Ac%". With both inputs empty, it returns every row with a non-null ID,
    /// ordered by name. Any exception is logged and swallowed, and the DataSet is returned as far
    /// as it was filled.
    /// </summary>
    private DataSet SearchData(string strConnectionString, string Name, string Alias)
        
    {
       

        OdbcConnection odbcConnection = null;
        DataSet dSet1 = new DataSet();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] =
            "Brands Class, Search Function";
            // The always-true base condition lets each optional clause start with "And".
            string strSelectCmd = "SELECT ID,VENDORNAME,VENDORALIAS FROM ASSETVENDORMASTER WHERE ID IS NOT NULL ";
            HttpContext.Current.Session["ErrorPosition"] =
            "Before If Condition";
            if (!string.IsNullOrEmpty(Name))
            {
                // ODBC uses positional ? markers, so the parameters added below must follow the
                // same order as these clauses.
                strSelectCmd = strSelectCmd + "And VENDORNAME like ? ";
            }

            if (!string.IsNullOrEmpty(Alias))
            {
                strSelectCmd = strSelectCmd + "And VENDORALIAS like ? ";
            }
            
            HttpContext.Current.Session["ErrorPosition"] =
            "After If Function";

            strSelectCmd = strSelectCmd + " ORDER BY VENDORNAME";
           
            odbcConnection = new OdbcConnection(strConnectionString);
            odbcConnection.Open();

            HttpContext.Current.Session["ErrorPosition"] =
            "After Connection Open";
            OdbcDataAdapter DataAdapter = new OdbcDataAdapter(strSelectCmd, odbcConnection);
            // A CommandTimeout of 0 lets the query run with no time limit.
            DataAdapter.SelectCommand.CommandTimeout = 0;
            // The same tests as above keep the parameter order aligned with the markers; the
            // parameter names are not used for binding.
            if (!string.IsNullOrEmpty(Name))
            {
                DataAdapter.SelectCommand.Parameters.AddWithValue("@VendorName", Name + "%");
            }
            if (!string.IsNullOrEmpty(Alias))
            {
                DataAdapter.SelectCommand.Parameters.AddWithValue("@VendorAlias", Alias + "%");
            }
            // Creates the table named "AssetVendorMaster" that Search and btnSelectedRecord_Click
            // read by name.
            DataAdapter.Fill(dSet1, "AssetVendorMaster");
            HttpContext.Current.Session["ErrorPosition"] =
            "After Filling DataSet For SubGroupMaster";
        }
        catch (Exception ex)
        {
            export.WriteToLog("Brands Class, Search Function", ex.ToString());
        }
        finally
        {
            // Closes the connection only if it reached the Open state.
            if (odbcConnection.State == ConnectionState.Open)
            {
                odbcConnection.Close();
            }
        }

        return dSet1;
    }

    #endregion
    #endregion

    #region dgVendor_ItemCommand Event

        /// <summary>
        /// For the "Add" command, writes a script into the response that opens a small popup window
        /// and navigates it to AssetVendorInfo.aspx, passing the row's command argument as ID.
        /// </summary>
        private void dgVendor_ItemCommand(Object source, DataGridCommandEventArgs e)
        {
         if (e.CommandName == "Add")
         {
            string str1="AssetVendorInfo.aspx?ID="+e.CommandArgument;
            string str2="<Script language=javascript>"+"mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='"+str1+"';mywin.focus();</script>";
            Response.Write (str2);				
         }
         }

    #endregion
    #region btReset Event

        /// <summary>
        /// Clears the inputs, the grid, the navigators and the selected-record button. The cached
        /// session DataSet and the paging values are left as they were.
        /// </summary>
        private void btReset_Click(Object sender, System.EventArgs e)
        {
            txtVendorAlias.Text = "";
            txtVendorName.Text = "";
            dgVendor.DataSource = null;
            dgVendor.DataBind();
            NavigatorSetting(false);
            btnSelectedRecord.Visible = false;
        }

    #endregion
    #region Pagination

        /// <summary>
        /// The command argument is cast straight to int, so it must be a boxed int page index. The
        /// search is re-run for the new page, and the session paging values are then refreshed.
        /// </summary>
        private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgVendor.CurrentPageIndex = (int)e.CommandArgument;
            Search();
            Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
            Session["VendorPgCount"] = dgVendor.PageCount;
            Session["VendorOldDataSet"] = dgVendor.Items.Count;
            intPageCount = Convert.ToInt32(Session["VendorPgCount"]);
            intOldNumber = Convert.ToInt32(Session["VendorOldDataSet"]);
            // VendorPages becomes page count times rows on this page; for example, 4 pages × 10
            // rows gives 40.
            int intPages = intPageCount * intOldNumber;
            Session["VendorPages"] = intPages;
        }



        /// <summary>
        /// Same steps as DataGridNavigator1_Command.
        /// </summary>
        private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgVendor.CurrentPageIndex = (int)e.CommandArgument;
            Search();
            Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
            Session["VendorPgCount"] = dgVendor.PageCount;
            Session["VendorOldDataSet"] = dgVendor.Items.Count;
            intPageCount = Convert.ToInt32(Session["VendorPgCount"]);
            intOldNumber = Convert.ToInt32(Session["VendorOldDataSet"]);
            int intPages = intPageCount * intOldNumber;
            Session["VendorPages"] = intPages;
        }

        /// <summary>
        /// Same steps as DataGridNavigator1_Command.
        /// </summary>
        private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            dgVendor.CurrentPageIndex = (int)e.CommandArgument;
            Search();
            Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
            Session["VendorPgCount"] = dgVendor.PageCount;
            Session["VendorOldDataSet"] = dgVendor.Items.Count;
            intPageCount = Convert.ToInt32(Session["VendorPgCount"]);
            intOldNumber = Convert.ToInt32(Session["VendorOldDataSet"]);
            int intPages = intPageCount * intOldNumber;
            Session["VendorPages"] = intPages;
        }
#endregion
#region Export

        /// <summary>
        /// Writes the cached VendorDS and VendorCriteria through Export_Master_Excel to a per-user,
        /// timestamped .xls file under the page folder. It then opens that file in a new window
        /// through a startup script. Session["IsExcel"] must be set, because ToString is called on
        /// it directly.
        /// </summary>
        private void Export_Click(object sender, System.EventArgs e)
        {
            HttpContext.Current.Session["ErrorLocation"] = "Error in AssetVendorMaster.aspx.cs:In Export_Click()";
            HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";
            string strHeader = "";
            string strExcelFileName = string.Empty;
            string strPhysicalPath = string.Empty;
            string strScript = string.Empty;
            // The format gives year, abbreviated month name, day, 12-hour hour, minutes and
            // seconds, with no AM/PM marker.
            strExcelFileName = (string)Session["UserName"] + "_" + "AssetVendorMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

            strPhysicalPath = Server.MapPath(strExcelFileName);
            // An existing file of the same name is deleted first because the content is appended
            // below.
            if (System.IO.File.Exists(strPhysicalPath))
            {
                System.IO.File.Delete(strPhysicalPath);
            }
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            strHeader = export.Export_Master_Excel(((string)ConfigurationSettings.AppSettings["CompName"]), (genClass.getPageHeading(Path.GetFileName(this.Request.Path), 1)), ((string)Session["VendorCriteria"]), "", "", ((DataSet)Session["VendorDS"]), true, true);
            System.IO.StreamWriter tw = System.IO.File.AppendText(strPhysicalPath);
            tw.WriteLine(strHeader);
            tw.Close();

            bool boolRenameXlsToXls = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (boolRenameXlsToXls)
            {
                genClass.SaveAsExcel(strPhysicalPath);
            }

            strScript = "<script language=JavaScript>" +
            "window.open('" + strExcelFileName + "','AssetVendorMaster','width=1010,height=710,top=0,left=0," +
            "toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key registers the script only once per response.
            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        #endregion
        #region Text

        /// <summary>
        /// Streams the text export of VendorDS as an attachment. Response.End stops the rest of the
        /// page from being rendered into the download.
        /// </summary>
        private void Text_Click(object sender, System.EventArgs e)
        {
            string strfilename = "AssetVendorMaster.txt";
            string strTableName = "AssetVendorMaster";

            Export export = new Export();

            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + strfilename);
            Response.Charset = "";
            string fileExtension = "text";

            Response.ContentType = "application/vnd." + fileExtension;
            string strTemp = "";
            strTemp = export.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strTableName, "", "", "", ((DataSet)Session["VendorDS"]), true, true);
            Response.Write(strTemp);
            Response.End();
        }
        #endregion
        #region btnSelectedRecord_Click Event

        /// <summary>
        /// Re-runs the query and rebinds the grid on a page index that still fits the new row
        /// count. It uses the snapshot saved by the search and navigator handlers.
        /// </summary>
        private void btnSelectedRecord_Click(Object sender, System.EventArgs e)
        {
            Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
            Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
            string strName;
            string strAlias;
           

            try
            {
                strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                strName = txtVendorName.Text;
                strAlias = txtVendorAlias.Text;
                dSet = SearchData(strConnectionString, strName, strAlias);

                dgVendor.DataSource = dSet.Tables["AssetVendorMaster"];
                // If the query throws an ODBC error, this total keeps its value from an earlier
                // call.
                Session["VendorSessiondsSELECT"] = dSet.Tables[0].Rows.Count;
            }
            catch (OdbcException odbcException)
            {
                export.WriteToLog("btnSelectedRecord_Click() Function", odbcException.ToString());
            }
            // Total rows, stored index, page size, stored page count and stored VendorPages, in
            // that order.
            int intPgCount = Convert.ToInt32(Session["VendorSessiondsSELECT"]);
            int intPgIndex = Convert.ToInt32(Session["VendorPgIndex"]);
            int intPages = Convert.ToInt32(Session["VendorRowCount"]);
            int intPgsCount = Convert.ToInt32(Session["VendorPgCount"]);
            // Index of the last page as of the snapshot.
            int newPageIndex = intPgsCount - 1;
            int intMadulus;
            // Guards the modulo below against division by zero when paging is off.
            if (intPages == 0)
            {
                intMadulus = 0;
            }
            else
            {
                intMadulus = intPgCount % intPages;
            }
            int Pagetotal = Convert.ToInt32(Session["VendorPages"]);
            // Fewer rows than one page: only page 0 exists.
            if (intPgCount < intPages)
            {
                dgVendor.CurrentPageIndex = 0;
                dgVendor.DataBind();
            }
            else if (intPgIndex < newPageIndex)
            {
                dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
                dgVendor.DataBind();
            }

            else if (intMadulus == 0)
            {
                int first = intPgIndex - 1;
                if (first < 0)
                {
                    dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
                    dgVendor.DataBind();
                }
                else
                {
                    // With page size 10, VendorPages 30 and index 2, 20 rows now means the last
                    // page is gone, so the index drops to 1. With 30 rows, the index stays at 2.
                    if (intPgCount == Pagetotal)
                    {
                        dgVendor.CurrentPageIndex = intPgIndex;
                        dgVendor.DataBind();
                        Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
                    }
                    else
                    {
                        dgVendor.CurrentPageIndex = intPgIndex - 1;
                        dgVendor.DataBind();
                        Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
                    }
                }
            }
            else
            {
                // Rows remain on a partial last page, so the stored index is kept.
                dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
                dgVendor.DataBind();
            }
            if (dgVendor.Items.Count != 0)
            {
                NavigatorSetting(true);
            }
            else
            {
                NavigatorSetting(false);
            }
            // Replaces the cached DataSet so the exports use this query's result.
            Session["VendorDS"] = dSet;
        }

        #endregion
}
