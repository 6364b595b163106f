/*
 * Searches generic sub-group records for the group id in the query string, shows them in a paged
 * grid and exports the stored result to a file or a text download. Page_Load reads GroupId and the
 * session login id on every request. On the first request it also saves the group id in session,
 * hides the navigators and sets the grid page size from Session["RowCount"]. Search binds the
 * result of Brands.Search and keeps it in Session["ds"], which the export handlers read, so a
 * search has to run before an export. Each navigator command sets the page index, reruns Search
 * and writes page figures to session; btnSelectedRecord_Click reads those figures back to choose
 * which page to show after Brands.SearchBrand.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Data.Odbc;
using System.IO;

public class GenericSubgroupmaster : System.Web.UI.Page
{    
    //Declaration
    Brands brands = new Brands();
    Export export = new Export();
    /// <summary>
    /// Filled from the "ConnectionString" app setting each time Search or btnSelectedRecord_Click
    /// runs.
    /// </summary>
    string strConnectionString;
    /// <summary>
    /// Set only by the navigator handlers; their product is saved as Session["Pages"] for
    /// btnSelectedRecord_Click.
    /// </summary>
    int Oldds, PageCount;
    /// <summary>
    /// Reread from the query string on every request, including postbacks, and used in searches,
    /// popup URLs and export file names.
    /// </summary>
    string strGroupId = string.Empty;
    GenClass genClass = new GenClass();
    /// <summary>
    /// Set only by btnSelectedRecord_Click; Search declares a local ds that hides this field.
    /// </summary>
    DataSet ds;
    /// <summary>
    /// Passed to Brands.SearchBrand as the last argument.
    /// </summary>
    string strLoginId;

    protected HtmlHead Head1;
    protected Label lblGSubName;
    protected TextBox txtGSubName;
    protected Label lblGSubAlias;
    protected TextBox txtBrandAlias;
    protected Button btGSubSearch;
    protected Button btGSubReset;
    protected Button btnSelectedRecord;
    protected DataGrid dgGenericSubGroup;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected ListBox lbNodes;
    protected HtmlForm form1;

    protected void Page_Load(object sender, System.EventArgs e)
    {  
        // The button is disabled in the browser to stop a second click, and the postback reference
        // is appended so the form still posts after the button is disabled.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
        btGSubReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btGSubReset, "").ToString());
        
        //To Get the Value From URL
        strGroupId = Request.QueryString["GroupId"];
        // For Super User
        strLoginId = (String)Session["LoginId"];

        //Check the Status of Page
        if (!IsPostBack)
        {
            // Saved only on the first request; later requests keep using the query string value.
            Session["GroupId"] = strGroupId;            
            //Disable Navigator Bottom Area
            NavigatorSetting(false);                       
            //Assign the constant values
            int iRowCount = Convert.ToInt32(Session["RowCount"]);
           
            // Session["RowCount"] sets the page size, e.g. 10 gives pages of 10 rows; a missing
            // entry converts to 0, and then paging is turned off and every row shows on one page.
            if (iRowCount > 0)
            {
                dgGenericSubGroup.AllowPaging = true;
                dgGenericSubGroup.PageSize = iRowCount;
            }
            else
            {
                dgGenericSubGroup.AllowPaging = false;
            }
        }
    }

    #region Functions

    #region NavigatorSetting

    //Toggle the Enabling /Disabling of Navigator Bottom Area
    public void NavigatorSetting(bool Value)
    {       
        // All three navigators are always shown or hidden together.
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }

    #endregion NavigatorSetting

    #region AddWithChildren
    //Used to Read the Options from XMl File.
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        System.Xml.XmlNode xchild;
        // Element nodes have a null Value, so only nodes such as text, CDATA or comments add an
        // entry to lbNodes.
        string oValue = xnod.Value;
        if (oValue != null)
        {
            oValue = oValue;
            lbNodes.Items.Add(oValue);
        }
        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {           
            XmlAttributeCollection xatts = xnod.Attributes;
            foreach (XmlNode xatt in xatts)
            {
            }
            if (xnod.HasChildNodes)
            {
                // Walks the children in document order and recurses depth-first; recursion only
                // continues through element nodes.
                for (xchild = xnod.FirstChild; xchild != null; xchild = xchild.NextSibling)
                {
                    AddWithChildren(xchild, intLevel + 1);
                }
            }
        }
    }
    #endregion AddWithChildren

    //Replaces characters that are not allowed in a file name
    private static string ToFileNamePart(string value)
    {
        // A null part yields an empty string, so concatenated names still build.
        if (value == null)
        {
            return string.Empty;
        }
        // Each character that is invalid in a file name, including path separators, becomes '_',
        // e.g. "a/b" gives "a_b", so the result cannot point into another folder.
        foreach (char c in Path.GetInvalidFileNameChars())
        {
            value = value.Replace(c, '_');
        }
        return value;
    }

    #endregion Functions

    #region Events

    #region Device Code

    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        // InitializeComponent runs before base.OnInit so the Click, Command and Load handlers are
        // attached before those events can fire.
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btGSubSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btGSubReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    #endregion

    #region Search
    //Triggered by Search Button
    private void btSearch_Click(object sender, System.EventArgs e)
    {       
        // A new search starts on the first page; the old index could be out of range for the new
        // result.
        dgGenericSubGroup.CurrentPageIndex = 0;
        Search();
        // The selected-record button appears only after a search; reset hides it again.
        btnSelectedRecord.Visible = true;      
    }

    //Function Used to Generic Sub Group based on the Given Criteria
    public void Search()
    {       
        // The two error strings record where the request is; ErrorPosition moves on after a
        // successful bind.
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In Search()";
        Session["ErrorPosition"] = "Before the function dgBrand.DataBind()";

        //Removes the BrandCriteria Stored in Session.
        Session.Remove("BrandCriteria");

        // Only OdbcException is caught; on that path Session["ds"] and the navigators keep their
        // previous state.
        try
        {
            //Get Connection String                    
            strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet ds;

            //Get the Parameter values
            string strGroup = txtGSubName.Text;
            string aliastxt = txtBrandAlias.Text;
            string strGroupId1 = strGroupId;
            //Store the Result of search Into Dataset
            ds = brands.Search(strConnectionString, strGroup, aliastxt, strGroupId1);
            //Bind the Output to Datagrid
            dgGenericSubGroup.DataSource = (ds.Tables["subgroupmaster"]);
            dgGenericSubGroup.DataBind();
            //Getting values of Criteria into "BrandCriteria"
            genClass.GetFilterString(strGroup, aliastxt, "BrandCriteria");
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";            
            
            // Navigators appear only when the current page has at least one row.
            if (dgGenericSubGroup.Items.Count != 0)
            {
                NavigatorSetting(true);
            }
            else
            {
                NavigatorSetting(false);
            }
            // Kept for Export_Click and Text_Click, which export this DataSet instead of querying
            // again.
            Session["ds"] = ds;
        }
        catch (OdbcException ex)
        {
            export.WriteToLog("Brand Search Function", ex.ToString());
        }
    }
    #endregion
   
    //Function to add 
    private void dgBrand_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Add")
        {
            // Both values are URL-encoded so characters such as '&' cannot break the query string,
            // e.g. "A&B" becomes "A%26B".
            string strExec = "AddNew.aspx?Group=" + HttpUtility.UrlEncode(strGroupId) + "&ID=" + HttpUtility.UrlEncode(Convert.ToString(e.CommandArgument));
            // The URL is JavaScript-encoded so quotes in it stay inside the single-quoted literal;
            // Response.Write puts the script ahead of the page markup.
            string strScript = "<Script language=javascript>" + "mywin=window.open('','','status=no,scrollbars=1,width=400,height=175,left=270,top=220');" + "mywin.location.href=" + "'" + HttpUtility.JavaScriptStringEncode(strExec) + "'" + ";mywin.focus();</script>";

            Response.Write(strScript);
        }
    }

    //Triggered by Reset Button
    private void btReset_Click(object sender, System.EventArgs e)
    {
        // Reset clears the filters, grid and navigators but leaves Session["ds"], so an export
        // afterwards still uses the last result.
        txtBrandAlias.Text = "";
        txtGSubName.Text = "";
        dgGenericSubGroup.DataSource = null;
        dgGenericSubGroup.DataBind();
        NavigatorSetting(false);
        btnSelectedRecord.Visible = false;     
    }

    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // CommandArgument must be a boxed int page index. It is set before Search so that DataBind
        // shows that page.
        dgGenericSubGroup.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        // These session values describe the page just shown and are read back by
        // btnSelectedRecord_Click.
        Session["BrandPgIndex"] = dgGenericSubGroup.CurrentPageIndex;
        Session["BrandPgCount"] = dgGenericSubGroup.PageCount;
        Session["OldDataSet"] = dgGenericSubGroup.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the rows on the current page, e.g. 3 pages with 10 rows on
        // page 1 gives 30; on a last page of 7 rows it gives 21.
        Session["Pages"] = PageCount * Oldds;
    }

    //Description	:	Change the Index of Page and Navigate to the Selected Page.
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same steps as DataGridNavigator1_Command, for the second navigator.
        dgGenericSubGroup.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgGenericSubGroup.CurrentPageIndex;
        Session["BrandPgCount"] = dgGenericSubGroup.PageCount;
        Session["OldDataSet"] = dgGenericSubGroup.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
       
    }

    //Description	:	Change the Index of Page and Navigate to the Selected Page.
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same steps as DataGridNavigator1_Command, for the third navigator.
        dgGenericSubGroup.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgGenericSubGroup.CurrentPageIndex;
        Session["BrandPgCount"] = dgGenericSubGroup.PageCount;
        Session["OldDataSet"] = dgGenericSubGroup.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    // Export To Excel
    private void Export_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In Export_Click()";
        Session["ErrorPosition"] = "Before Opening ExportForm.aspx";                   

        //Saving DataSet Into Local Variable               
        string strData = "";
        string pth = string.Empty;
        string strscript = string.Empty;
       
        bool Isexcel;
        // The name combines user name, group id and a timestamp; ToFileNamePart removes
        // separators, so MapPath resolves it inside the page's own folder.
        pth = ToFileNamePart(Session["UserName"] + "_" + strGroupId + "Master_" + DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss") + ".xls");
        String strFile1 = Server.MapPath(pth);  
      
        // Any file already at that path is deleted first, because File.AppendText would otherwise
        // add to its content.
        if (System.IO.File.Exists(strFile1))
        {
            System.IO.File.Delete(strFile1);
        }

        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite); 

        string filterType = string.Empty; ;
        // The criteria and DataSet come from session and are the ones left by the last Search or
        // selected-record call.
        strData = export.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], genClass.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["BrandCriteria"], filterType, "", (DataSet)Session["ds"], true, true);
        StreamWriter sw = File.AppendText(strFile1);
        sw.WriteLine(strData);
        sw.Close();

        // Session["IsExcel"] must be present and hold "True" or "False"; a missing entry throws at
        // ToString().
        Isexcel = Convert.ToBoolean(Session["IsExcel"].ToString());

          if (Isexcel == true)
          {
              // The conversion runs only after the text content has been written and the file
              // closed.
              genClass.SaveAsExcel(strFile1);
          }

        // The generated file opens in a new window named after the group id; both strings are
        // JavaScript-encoded for the quoted literals.
        strscript = "<script language=JavaScript>" +
                "window.open('" + HttpUtility.JavaScriptStringEncode(pth) + "','" + HttpUtility.JavaScriptStringEncode(strGroupId) + "'," +
                "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes," +
                "location=center,resizable=yes,status=yes');</script>";
        // The script is registered once per request under the key "clientScript"; a second
        // registration is skipped.
        if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strscript);
    }

    // Export To Excel
    private void Text_Click(object sender, System.EventArgs e)
    {
        //Local Variable
        String strPath = ToFileNamePart(strGroupId) + ".txt";
        String strSheetName1 = strGroupId;
        String fileExtension = "text";
        Export NVExp = new Export();

        //Clears the Buffer        
        Response.Clear();
        // The download is named after the group id plus ".txt", with invalid file name characters
        // replaced.
        Response.AddHeader("content-disposition", "attachment;filename=" + strPath);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + fileExtension;

        //Saving DataSet Into Local Variable
        string strData = "";
        // Exports the DataSet from the last search; Response.End then stops the page so no page
        // markup follows the text.
        strData = NVExp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strSheetName1, "", "", "", (DataSet)Session["ds"], true, true);

        //Converting Text to Excel Format
        Response.Write(strData);

        //Writes the results and ends
        Response.End();
    }

    //Adds Selected Record to the Existing List in the Database
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        // Reruns the search through SearchBrand and then picks a page from the figures saved by
        // the navigator handlers.
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";

        try
        {
            //Get Connection String			
            strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            //Get the Values
            string strBrandName = txtGSubName.Text;
            string strAlias = txtBrandAlias.Text;
            string strGroup = strGroupId;
            //Store the Result of Search into Dataset
            ds = brands.SearchBrand(strConnectionString, strBrandName, strAlias, strGroup, strLoginId);
            //Bind the Output to Datagrid
            dgGenericSubGroup.DataSource = (ds.Tables["subgroupmaster"]);
            // Stores the row count of the first table; if SearchBrand throws, the previous count
            // stays in session and the ds field stays null.
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        }

        catch (OdbcException ex)
        {
            export.WriteToLog("btnSelectedRecord_Click() Function", ex.ToString());
        }

        int Sds = Convert.ToInt32(Session["SessiondsSELECT"]);
        int BrandPgIndex = Convert.ToInt32(Session["BrandPgIndex"]);
        int recPerPage = Convert.ToInt32(Session["RowCount"]);
        int BrandPgCount = Convert.ToInt32(Session["BrandPgCount"]);
        // Pagesnew is the index of the last page, e.g. 3 pages gives 2; res is the row count left
        // over after full pages.
        int Pagesnew = BrandPgCount - 1;
        int index = BrandPgIndex;
        int res;
        if (recPerPage == 0)
        {
            // Guards the modulo against a page size of 0, which would otherwise divide by zero.
            res = 0;
        }
        else
        {
            res = Sds % recPerPage;
        }
      
        int Pages = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than one page, e.g. 8 rows at 10 per page, always fit on page 0.
        if (Sds < recPerPage)
        {

            dgGenericSubGroup.CurrentPageIndex = 0;
            dgGenericSubGroup.DataBind();
        }

        else if (index < Pagesnew)
        {

            // The saved page lies before the last page, so it still exists and is kept.
            dgGenericSubGroup.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgGenericSubGroup.DataBind();
        }

        else if (res == 0)
        {
            // Reached on the last page when the rows fill whole pages, e.g. 20 rows at 10 per
            // page.
            int val;
            val = index - 1;
            // A saved index of 0 has no earlier page to step back to.
            if (val < 0)
            {
                dgGenericSubGroup.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                dgGenericSubGroup.DataBind();
            }
            else
            {
                // Pages came from the last navigation. If the new count still equals it, e.g. 30
                // rows on index 2 of 3 pages of 10, the page is kept. If the count is now 20, page
                // 2 no longer exists and index 1 is shown.
                if (Sds == Pages)
                {
                    dgGenericSubGroup.CurrentPageIndex = index;
                    dgGenericSubGroup.DataBind();
                    Session["BrandPgIndex"] = dgGenericSubGroup.CurrentPageIndex;
                }
                else
                {
                    dgGenericSubGroup.CurrentPageIndex = index - 1;
                    dgGenericSubGroup.DataBind();
                    Session["BrandPgIndex"] = dgGenericSubGroup.CurrentPageIndex;
                }
            }
        }

        else
        {
            // The last page still holds the leftover rows, so the saved index is kept.
            dgGenericSubGroup.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgGenericSubGroup.DataBind();
        }
        // Navigators show only when the chosen page has rows.
        if (dgGenericSubGroup.Items.Count != 0)
        {
            NavigatorSetting(true);
        }
        else
        {
            NavigatorSetting(false);
        }
        // Replaces the stored result, so later exports use the SearchBrand rows; after a caught
        // error this stores null.
        Session["ds"] = ds;       
    }

    #endregion Events
   }
