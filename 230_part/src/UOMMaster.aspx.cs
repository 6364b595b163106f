/*
 * Code-behind for a page that searches the UOMMaster table by description, shows the rows in a
 * pageable grid and exports the last result to Excel or to a text download. Every request reads a
 * per-login XML rights file to decide whether the two export buttons are enabled. Search stores
 * its DataSet in Session["ds"], which both exports read. The navigator handlers record the page
 * index, page count and a row product in session, and btnSelectedRecord_Click reads them back to
 * choose a page. Fields don't survive postbacks, so state that must last between requests goes
 * through Session.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;
using System.Drawing.Imaging;

public partial class UOMMaster : System.Web.UI.Page
{
   
    #region Class Level Variables
    /// <summary>
    /// Instances are recreated on every request; Oldds, PageCount and ds only hold values within
    /// one postback, and their lasting copies live in Session.
    /// </summary>
    Brands brands= new Brands();
    Export exp=new Export();
    GenClass objGen = new GenClass();
    String connectionString;
    int Oldds;
    int PageCount;
    DataSet ds;
    string strLoginId;
    #endregion

    #region Page Load
    protected void  Page_Load(object sender, System.EventArgs e)
        {
       
       // A button disabled on click no longer submits the form, so the postback reference is
       // appended to still post back while blocking a second click.
       btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
       this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, "").ToString());
       Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());

       btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

       // The login ID picks the rights file read below, so a session without it leads to a file
       // name that starts with "RoleAccess".
       strLoginId = (string)Session["LoginId"];

        if(!IsPostBack)
        {
        navigatorsetting(false);
        // Convert.ToInt32 turns a missing session value into 0, which turns paging off; any
        // positive count becomes the page size.
        int Rows = System.Convert.ToInt32(Session["RowCount"]);
        if (Rows > 0)
        {
            dgUOM.AllowPaging = true;
            dgUOM.PageSize = Rows;

        }
        else
        {
            dgUOM.AllowPaging = false;
        }
        }

        #region User Rights
        // The rights file is read on every request, postbacks included, so the export buttons get
        // their Enabled state on each load.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs" + "\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();

        XmlNode tnode = doc.DocumentElement;

        AddWithChildren(tnode, 1);

        // Each collected text value is matched exactly against the two right names; this code only
        // ever sets Enabled to true, never to false.
        foreach (ListItem lbNode in lbNodes.Items)
        {
            switch (lbNode.ToString())
            {

                case "UOM - ExportToExcel":

                    Export.Enabled = true;
                    break;

                case "UOM - ExportToText":

                    Text.Enabled = true;
                    break;


            }
        }

        #endregion

        }
    #endregion

    #region Function for User Rights
    /// <summary>
    /// Walks the XML tree depth first and adds every node with a non-null Value to lbNodes; element
    /// nodes have a null Value, so text content is what gets collected.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }

        // Look for nodes of type XmlNodeType.Element.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            // Add all child nodes.
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodChild = xnod.FirstChild; xnodChild != null; xnodChild = xnodChild.NextSibling)
                {
                    AddWithChildren(xnodChild, intLevel + 1);
                }

            }
        }
    }
    #endregion

    #region Init Method
  protected override void OnInit(EventArgs e)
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
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    #region Navigator Setting
      /// <summary>
      /// Shows or hides the three navigators and both export buttons together, so exports are only
      /// offered while the grid has rows.
      /// </summary>
      public void navigatorsetting(bool Value)
        {
            DataGridNavigator1.Visible = Value;
            DataGridNavigator2.Visible = Value;
            DataGridNavigator3.Visible = Value;
            Export.Visible = Value;
            Text.Visible = Value;
        }
      #endregion

    #region Events
    private void btSearch_Click(object sender, System.EventArgs e)
    {
      // Resets to the first page so a new search can't leave the grid on a page index past the end
      // of a smaller result.
      dgUOM.CurrentPageIndex = 0;
      Search();
      btnSelectedRecord.Visible = true;
    }

    #region Function to Search
   /// <summary>
   /// Builds a query against UOMMaster, filtered with LIKE '%text%' on UOMDescription when the box
   /// isn't empty, binds the grid and saves the DataSet in Session["ds"] for the exports.
   /// </summary>
   public void Search()
    {
      Session.Remove("BrandCriteria");
        try
        {    connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            DataSet dsBrand;
            string strFngtr = "Select * from UOMMaster ";
            if (txtUOMName .Text !="")
                strFngtr = strFngtr + " Where UOMDescription like " + "'%" + txtUOMName.Text.Replace("'", "''") + "%'";
            dsBrand = objGen.FillCombo(connectionString, "", strFngtr);
            dgUOM.DataSource = dsBrand.Tables[0];
            dgUOM.DataBind();
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";
            if (dgUOM.Items.Count != 0)
            {
                navigatorsetting(true);

            }
            else
            {
                navigatorsetting(false);
            }
 
        Session["ds"]=dsBrand ;
        }
        catch(System.Data.Odbc.OdbcException OdbcErr)
        {
             exp.WriteToLog("Brand Search Function",OdbcErr.ToString());

        }
    }
    #endregion

    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtUOMName.Text = "";
        dgUOM.DataSource = null;
        dgUOM.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;

    }

    
    #region User Defined Function
   /// <summary>
   /// The three navigator handlers are identical: move to the requested page, search again, then
   /// save the page index, page count and the row count of the shown page.
   /// </summary>
   private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
       
        dgUOM.CurrentPageIndex=(int)e.CommandArgument;
        Search ();
        Session["BrandPgIndex"]=dgUOM.CurrentPageIndex;
        Session["BrandPgCount"]=dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;
        PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        // Pages is page count times rows on the current page; with 3 pages and 10 rows shown, it
        // is 30, which btnSelectedRecord_Click compares with its record count.
        Session["Pages"] = PageCount * Oldds;

    }
    #endregion
    #region User Defined Function
   private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        dgUOM.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;
        PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    #endregion
    #region User Defined Function
   private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        dgUOM.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;
        Session["BrandPgCount"] = dgUOM.PageCount;
        Session["OldDataSet"] = dgUOM.Items.Count;
        PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    #endregion

    #region Export_Click
   private void Export_Click(object sender, System.EventArgs e)
    {

        HttpContext.Current.Session["ErrorLocation"] = "Error in UOMMaster.aspx.cs:In Export_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Export to excel UOMMaster.aspx";
        string HTMLstr = "";
        
        string FileName =string.Empty;
        string NewFileNamewithOutPath =string.Empty ;

        string NewFileName =string.Empty ;
        string strScript=string.Empty ;


        // The file name joins the session user name with a timestamp, and the file is written next
        // to the page so the browser can open it by relative name.
        FileName = (string)Session["UserName"] + "_UOMMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";


        NewFileName = Server.MapPath(FileName);
        if (File.Exists(NewFileName))
        {
            // An existing file is deleted first because AppendText would otherwise add to its end.
            File.Delete(NewFileName);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
       
        HTMLstr = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],
          objGen.getPageHeading(Path.GetFileName(Request.Path), 1),(string)Session["BrandCriteria"], "", "", (DataSet)Session["ds"], true, true);
                           

        // The HTML returned by Export_Master_Excel is written into the .xls file; SaveAsExcel is
        // then called on that file only when the IsExcel session flag is true.
        StreamWriter sw = File.AppendText(NewFileName);
        sw.WriteLine(HTMLstr);
        sw.Close();

        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel)
        {
            objGen.SaveAsExcel(NewFileName);
        }

        NewFileNamewithOutPath = FileName;
        strScript = "<script language=JavaScript>window.open('" + NewFileNamewithOutPath + "','UOMMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The key check stops a second registration of the popup script in the same request.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }

    }
#endregion

    #region Export To Text
    private void Text_Click(object sender, System.EventArgs e)
    {
       
        string FileName ="UOMMaster.txt";
        string header = "UOMMaster";
        
        string exporttype = "text";
        Export ExpObj = new Export();
       // Clearing the response drops any buffered page output so the download holds only the
       // exported text.
       Response .Clear ();
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + exporttype;
        string stringWrite = "";

       stringWrite= ExpObj.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], header, "", "", "", (DataSet)Session["ds"],true,true);
       
        Response.Write(stringWrite);
        // Response.End stops page processing here, so no page markup follows the exported text.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion

    #region FillSearchCriteria(sender,e)
    /// <summary>
    /// Runs an exact-match query on UOMDescription, unlike the LIKE used by Search, then picks a
    /// page from the session values saved by the navigator handlers before binding.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
		Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSelectedRecord_Click()";
		Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
		try
		{
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        String strFngtr = "Select * from UOMMaster ";
        if (txtUOMName.Text != "")
            strFngtr = strFngtr + " Where UOMDescription =" + "'" + txtUOMName.Text.Replace("'", "''") + "'";
        ds = objGen.FillCombo(connectionString, "", strFngtr);

        dgUOM.DataSource = ds.Tables[0];
        Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;  

		}
		catch(System.Data.Odbc.OdbcException OdbcErr)
		{
			exp.WriteToLog ("btnSelectedRecord_Click() Function",OdbcErr.ToString()); 

		}
        int SelectedRecords = Convert.ToInt32(Session["SessiondsSELECT"]);
        int PageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
        int RowCount = Convert.ToInt32(Session["RowCount"]);
        int BrandPgCount = Convert.ToInt32(Session["BrandPgCount"]);
        // TotalPages is the index of the last page of the earlier paging, because page indexes
        // start at 0.
        int TotalPages = BrandPgCount-1;
        int RemainingDataSet;
        if (RowCount == 0)
        { RemainingDataSet = 0; }
        else
        { RemainingDataSet = SelectedRecords % RowCount; }
        int Pages = Convert.ToInt32(Session["Pages"]);
        // Fewer records than one page size always shows page 0; with RowCount 0, 25 records is not
        // fewer than 0, so later branches decide.
        if (SelectedRecords < RowCount)
        {
            dgUOM.CurrentPageIndex = 0;
            dgUOM.DataBind();
        }
        else if (PageIndex < TotalPages)
        {
            dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgUOM.DataBind();
        }
        else if (RemainingDataSet == 0)
        {
            // With RowCount 10, 20 records and saved index 2, LeftRecords is 1; if Pages from the
            // last navigation was 30, which isn't 20, the grid goes back to index 1, now the last
            // page.
            int LeftRecords = PageIndex - 1;
            if (LeftRecords < 0)
            {
                dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                dgUOM.DataBind();
            }
            else if (SelectedRecords == Pages )
            {
                dgUOM.CurrentPageIndex = PageIndex;
                dgUOM.DataBind();
                Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;

            }
            else
            {
                dgUOM.CurrentPageIndex = PageIndex-1;
                dgUOM.DataBind();
                Session["BrandPgIndex"] = dgUOM.CurrentPageIndex;

            }    
        }
        else
        {
            dgUOM.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgUOM.DataBind();
        }
        if (dgUOM.Items.Count != 0)
        {
            navigatorsetting(true);

        }
        else
        {
            navigatorsetting(false);
        }



        // Replaces the DataSet used by both exports with this exact-match result.
        Session["ds"]=ds;
    }
  #endregion
    #endregion

}
