/*
 * Searches asset vendor records by name and alias prefix over ODBC, shows them in a paged grid and
 * exports the last result as a spreadsheet or text file. Search and btnSelectedRecord_Click both
 * call SearchData, bind dgVendor and store the DataSet in Session["VendorDS"], which the export
 * handlers read back. The three navigator controls set the page index, rerun Search and save the
 * page index, page count and row figures in session. btnSelectedRecord_Click reads those figures
 * to choose which page to show after searching again. The page size comes from
 * Session["VendorRowCount"] on first load, and a value of zero or less turns paging off.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Xml;
using Smile.net;

public partial class AssetVendorMaster : System.Web.UI.Page
{
    #region Variables
    GenClass genClass = new GenClass();
    private Export export = new Export();
    string strRecordId = string.Empty;

    string strConnectionString;
    /// <summary>
    /// Scratch values used only by the navigator handlers to compute Session["VendorPages"].
    /// </summary>
    int intOldNumber, intPageCount;    
    /// <summary>
    /// Filled by btnSelectedRecord_Click and stored as the export data set at its end.
    /// </summary>
    DataSet dSet;
    private string strLoginId;
    #endregion

    #region Page_Events

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Each of the three buttons disables itself in the browser and then posts back through the
        // generated postback reference, so a second click cannot submit again before the response
        // arrives.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        strLoginId = (string)Session["LoginId"];

        if (!IsPostBack)
        {
          

           

            NavigatorSetting(false);
            // Convert.ToInt32 turns a missing session value into 0, which takes the else branch
            // and turns paging off.
            int i = Convert.ToInt32(Session["VendorRowCount"]);

            if (i > 0)
            {
                dgVendor.AllowPaging = true;
                dgVendor.PageSize = i;
            }
            else
                dgVendor.AllowPaging = false;
        }
    }

    public void NavigatorSetting(bool Value)
    {
        // All three navigators are always shown or hidden together.
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    /// <summary>
    /// Walks an XML tree depth first and adds each node's non-null Value to lbNodes. Element nodes
    /// have a null Value, so only their text and other value-carrying children appear.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strSpaces = new string(' ', 2 * intLevel);

        string str = xnod.Value;

        if (str != null)
        {
            lbNodes.Items.Add(str);
        }

        // Only element nodes have a non-null Attributes collection, so the recursion descends
        // through elements and stops at text nodes.
        if (xnod.NodeType == XmlNodeType.Element && xnod.Attributes != null)
        {
            if (xnod.HasChildNodes)
            {
                // This node has children
                XmlNode xnodWorking;

                for (xnodWorking = xnod.FirstChild;
                    xnodWorking != null;
                    xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }
    #endregion
    
    #region Web_Events

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);  
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // A new search can return fewer pages than the current index, and DataGrid rejects a
        // CurrentPageIndex past the last page when binding, so the search starts at page 0.
        dgVendor.CurrentPageIndex = 0;
        Search();
        btnSelectedRecord.Visible = true;



    }

    #region Private_Methods
    public void Search()
    {

        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In Search()";
        Session["ErrorPosition"] = "Before the function dgVendor.DataBind()";

        // Cleared before anything can fail, so a search that throws before GetFilterString runs
        // leaves no criteria from an earlier search for the export heading.
        Session.Remove("VendorCriteria");
        try
        {
            strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet dcust;

            string strName = txtVendorName.Text;
            string strAliase = txtVendorAlias.Text;
            dcust = SearchData(strConnectionString, strName, strAliase);

            // SearchData logs its own errors and returns a DataSet that may have no
            // "AssetVendorMaster" table, in which case the grid is bound to null and shows no
            // rows.
            dgVendor.DataSource = dcust.Tables["AssetVendorMaster"];
            dgVendor.DataBind();

            genClass.GetFilterString(strName, strAliase, "VendorCriteria");
            Session["ErrorPosition"] = "After the function dgVendor.DataBind()";

            // The navigators are shown only when the bound page has at least one row.
            if (dgVendor.Items.Count != 0)
            {
                NavigatorSetting(true);
            }
            else

                NavigatorSetting(false);
            // Kept in session so Export_Click, Text_Click and later postbacks use this exact
            // result.
            Session["VendorDS"] = dcust;
        }
        catch (OdbcException ex)
        {

            export.WriteToLog("Brand Search Function", ex.ToString());
        }


    }
    #endregion
     
 
    #region Methods_Used

    /// <summary>
    /// Builds the SELECT with an optional LIKE clause for each non-empty filter and fills the
    /// "AssetVendorMaster" table. ODBC binds "?" placeholders by position, so the parameter names
    /// are ignored and parameters must be added in the same order as the clauses. Any exception is
    /// logged and the DataSet is returned as it stands, possibly with no table.
    /// </summary>
    private DataSet SearchData(string strConnectionString, string Name, string Alias)
    {
         OdbcConnection cndbObject = null;
        OdbcDataAdapter cndbAdapter;
        DataSet dsBrand = new DataSet();

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
            // "WHERE ID IS NOT NULL" gives a base condition, so each optional filter can be
            // appended starting with "And".
            string strQuery = "SELECT ID,VENDORNAME,VENDORALIAS FROM ASSETVENDORMASTER WHERE ID IS NOT NULL ";
            HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";

            if (!string.IsNullOrEmpty(Name))
            {
                strQuery = strQuery + "And VENDORNAME like ? ";
            }

           

            if (!string.IsNullOrEmpty(Alias))
            {
                strQuery = strQuery + "And VENDORALIAS like ? ";
            }

            HttpContext.Current.Session["ErrorPosition"] = "After If Function";

            // The leading space keeps ORDER BY apart from the last appended clause.
            strQuery = strQuery + " ORDER BY VENDORNAME";

            cndbObject = new OdbcConnection(strConnectionString);
            cndbObject.Open();

            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

            cndbAdapter = new OdbcDataAdapter(strQuery, cndbObject);
            // Same tests as the clauses above, so placeholders and parameters stay aligned: with
            // only an alias given, one "?" and one parameter exist.
            if (!string.IsNullOrEmpty(Name))
            {
                // The trailing "%" makes this a prefix match: "Ac" becomes "Ac%" and matches
                // "Acme" but not "BigAc".
                cndbAdapter.SelectCommand.Parameters.AddWithValue("@VendorName", Name + "%");
            }
            if (!string.IsNullOrEmpty(Alias))
            {
                cndbAdapter.SelectCommand.Parameters.AddWithValue("@VendorAlias", Alias + "%");
            }
            // A timeout of 0 lets the query run without a time limit.
            cndbAdapter.SelectCommand.CommandTimeout = 0;
            cndbAdapter.Fill(dsBrand, "AssetVendorMaster");

            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
        }
        catch (Exception ex)
        {
            export.WriteToLog("Brands Class, Search Function", ex.ToString());
        }
        finally
        {
            // The connection is closed here whether or not the fill succeeded.
            if (cndbObject.State == ConnectionState.Open)
            {
                cndbObject.Close();
            }
        }

        return dsBrand;
    }
    #endregion
 
    #region Event_Handlers

    /// <summary>
    /// For the "Add" command, writes a script that opens a small popup and points it at
    /// AssetVendorInfo.aspx with the row's command argument as ID. Response.Write places the script
    /// ahead of the page markup.
    /// </summary>
    private void dgVendor_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Add")
        {
            string strAdd = "AssetVendorInfo.aspx?ID=" + e.CommandArgument;
            string strScriptAdd = "<Script language=javascript>mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + strAdd + "';mywin.focus();</script>";
            Response.Write(strScriptAdd);
        }
        
    }
   

    /// <summary>
    /// Clears both filters, empties the grid and hides the navigators and the selected-record
    /// button. Session values from earlier searches are left unchanged.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtVendorAlias.Text = "";
        txtVendorName.Text = "";

        dgVendor.DataSource = null;
        dgVendor.DataBind();
        NavigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

   

    /// <summary>
    /// The three navigator handlers are identical. CommandArgument must be a boxed int, or the cast
    /// throws. VendorPages is the page count times the number of rows on the page just shown: 3
    /// pages with 10 rows gives 30, and the same 3 pages landing on a last page of 4 rows gives 12.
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
        Session["VendorPages"] = intPageCount * intOldNumber;

    }
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgVendor.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
        Session["VendorPgCount"] = dgVendor.PageCount;
        Session["VendorOldDataSet"] = dgVendor.Items.Count;
        intPageCount = Convert.ToInt32(Session["VendorPgCount"]);
        intOldNumber = Convert.ToInt32(Session["VendorOldDataSet"]);
        Session["VendorPages"] = intPageCount * intOldNumber;
    }
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgVendor.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
        Session["VendorPgCount"] = dgVendor.PageCount;
        Session["VendorOldDataSet"] = dgVendor.Items.Count;
        intPageCount = Convert.ToInt32(Session["VendorPgCount"]);
        intOldNumber = Convert.ToInt32(Session["VendorOldDataSet"]);
        Session["VendorPages"] = intPageCount * intOldNumber;
    }
    /// <summary>
    /// Writes the exported vendor data to a timestamped file beside the page, optionally converts
    /// it, and opens it in a new window.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {

        HttpContext.Current.Session["ErrorLocation"] = "Error in AssetVendorMaster.aspx.cs:In Export_Click()";

        HttpContext.Current.Session["ErrorPosition"] = "Before Opening ExportForm.aspx";

        string path = "";
        string strXlFile = string.Empty;
        string strXPath = string.Empty;
        string strScript = string.Empty;

        // Formatting and reparsing the current time drops the fractional seconds. The file name
        // joins the user name, the page name and a "yyyyMMMddhhmmss" stamp.
        strXlFile = ((string)Session["UserName"]) + "_AssetVendorMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strXPath = Server.MapPath(strXlFile);

        if (System.IO.File.Exists(strXPath))
        {
            System.IO.File.Delete(strXPath);
        }

        System.IO.StringWriter tw = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(tw);
          
        // Despite its name, path holds the exported content, built from the company name, page
        // heading, saved criteria and the DataSet from Session["VendorDS"].
        path = export.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], genClass.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["VendorCriteria"], "", "", (DataSet)Session["VendorDS"], true, true);

        // AppendText creates the file. Any file with this name was deleted above, so the file
        // holds only this export.
        System.IO.StreamWriter PrintText = System.IO.File.AppendText(strXPath);
        PrintText.WriteLine(path);
        PrintText.Close();

        bool chkIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

        if(chkIsExcel)
            genClass.SaveAsExcel(strXPath);        

        strScript = "<script language=JavaScript>window.open('" + strXlFile + "','AssetVendorMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The fixed key stops the opening script from being registered twice in one response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);


    }
    /// <summary>
    /// Streams the saved vendor data to the browser as an attachment named AssetVendorMaster.txt.
    /// Response.End stops the page so that no page markup follows the text.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        #region Declaration
        string title = "AssetVendorMaster.txt";
        string pageTitle = "AssetVendorMaster";
        string ext = "text";
        Export export = new Export();

        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + title);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + ext;
        #endregion

        #region Implementation
        string path = "";
        path = export.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], pageTitle, "", "", "", (DataSet)Session["VendorDS"], true, true);
        Response.Write(path);
      #endregion

        Response.End();
    }


    /// <summary>
    /// Searches again with the current filters and then tries to keep the user on the page they
    /// last navigated to, using the figures the navigator handlers saved in session.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";

        try
        {


            strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            var strName = txtVendorName.Text;
            string strAliase = txtVendorAlias.Text;
            dSet = SearchData(strConnectionString, strName, strAliase);

            dgVendor.DataSource = dSet.Tables["AssetVendorMaster"];

            // Row count of the new result, or 0 when the search produced no table.
            Session["VendorSessiondsSELECT"] = dSet.Tables.Count > 0 ? dSet.Tables[0].Rows.Count : 0;



        }
        catch (OdbcException ex)
        {

            export.WriteToLog("btnSelectedRecord_Click() Function", ex.ToString());


        }

        // Missing session values convert to 0 here.
        int NoOfRows = Convert.ToInt32(Session["VendorSessiondsSELECT"]);
        int pageno = Convert.ToInt32(Session["VendorPgIndex"]);
        int RowCount = Convert.ToInt32(Session["VendorRowCount"]);
        int PageCount = Convert.ToInt32(Session["VendorPgCount"]);
        int PageCount2 = PageCount - 1;
        int ChkNoOfRows;

        // ChkNoOfRows is 0 when the last page is exactly full. The RowCount test avoids a division
        // by zero when paging is off.
        if (RowCount == 0)
            ChkNoOfRows = 0;
        else
            ChkNoOfRows = NoOfRows % RowCount;

        // A saved page index past the end of this result moves to its last page.
        if (RowCount > 0 && NoOfRows > 0 && pageno > (NoOfRows - 1) / RowCount)
        {
            // With 25 rows and 10 per page the last index is (25-1)/10 = 2, so a saved index of 4
            // becomes 2.
            pageno = (NoOfRows - 1) / RowCount;
            Session["VendorPgIndex"] = pageno;
        }

        int pageno1 = Convert.ToInt32(Session["VendorPages"]);

        // Fewer rows than one page means a single page, so index 0 is used.
        if (NoOfRows < RowCount)
        {
            dgVendor.CurrentPageIndex = 0;
            dgVendor.DataBind();
        }
        else if (pageno < PageCount2)
        {
            // The saved index lies before the previously last page, so it is used as is.
            dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
            dgVendor.DataBind();
        }
        else if (ChkNoOfRows == 0)
        {

            // Reached when the last page is full and the saved index is at or past the previously
            // last page. A saved index of 0 gives -1 here and is kept.
            int ScrollCount = pageno - 1;

            if (ScrollCount < 0)
            {
                dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
                dgVendor.DataBind();
            }


            else if (NoOfRows == pageno1)
            {

                // The row count equals the saved page count times the rows on the last navigated
                // page, so the saved index is kept.
                dgVendor.CurrentPageIndex = pageno;

                dgVendor.DataBind();
                Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
            }
            else
            {


                // Otherwise the page before the saved index is shown and saved as the new index.
                dgVendor.CurrentPageIndex = pageno - 1;
                dgVendor.DataBind();
                Session["VendorPgIndex"] = dgVendor.CurrentPageIndex;
            }

        }
        else
        {

            // The last page is partly filled, so the saved index, already clamped above, is used.
            dgVendor.CurrentPageIndex = Convert.ToInt32(Session["VendorPgIndex"]);
            dgVendor.DataBind();

        }


        if (dgVendor.Items.Count != 0)
        {
            NavigatorSetting(true);
        }
        else


            NavigatorSetting(false);


        // Replaces the export data set with this result.
        Session["VendorDS"] = dSet;

    }

   
    #endregion
}
