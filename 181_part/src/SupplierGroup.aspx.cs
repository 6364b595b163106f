/*
 * Searches supplier groups by name and alias and shows the matches in a paged grid with Excel and
 * text exports. Search sends the two text boxes and the fixed type SUPPLIERGROUP to Brands.Search
 * and binds the subgroupmaster table. It also stores the DataSet in Session["ds"], which both
 * exports read, so a search must run before either export. Page_Load enables each export button
 * only when the user's role XML contains its entry. The navigator handlers save the page index,
 * page count and rows shown in session, and btnSelectedRecord_Click uses these to choose a page
 * after it queries again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using System.Xml;

public partial class SupplierGroup : System.Web.UI.Page
{
    /// <summary>
    /// Set from configuration at the start of Search and btnSelectedRecord_Click before each query.
    /// </summary>
    string connectionString;
    /// <summary>
    /// Oldds and PageCount hold the session values the navigator handlers multiply into
    /// Session["Pages"].
    /// </summary>
    int Oldds;
    int PageCount;
    string strLoginId;

    Brands brands = new Brands();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself in the browser and then posts back through the generated
        // reference, so it can't be clicked again while the request runs.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

        // The login id also forms the name of the role XML file read below.
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            navigatorsetting(false);
            // A missing RowCount converts to 0 and turns paging off; a value of 25 gives pages of
            // 25 rows.
            int rowCount = System.Convert.ToInt32(Session["RowCount"]);

            if (rowCount > 0)
            {
                dgSupplierGroup.AllowPaging = true;
                dgSupplierGroup.PageSize = rowCount;
            }
            else
            {
                dgSupplierGroup.AllowPaging = false;
            }
        }

        // The per-user file treeimgs\<LoginId>RoleAccess.XML is read on every request, postbacks
        // included; with XmlResolver set to null, external resources it refers to are not
        // resolved.
        XmlTextReader objXmlTextReader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));
        objXmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
        objXmlTextReader.XmlResolver = null;
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.Load(objXmlTextReader);
        objXmlTextReader.Close();
        XmlNode xnod = xmldoc.DocumentElement;
        AddWithChildren(xnod, 1);

        // A button is enabled only when a list entry matches its text exactly; otherwise it keeps
        // the state set in the markup.
        foreach (ListItem lstItem in lbNodes.Items)
        {
            switch (lstItem.ToString())
            {
                case ("SupplierGroup - ExportToExcel"):
                    Export.Enabled = true;
                    break;
                case ("SupplierGroup - ExportToText"):
                    Text.Enabled = true;
                    break;
              
                default:
                    break;
            }
          
        }
    }
    /// <summary>
    /// Walks the XML tree depth first, in document order, and adds every node whose Value is not
    /// null to lbNodes. Element nodes have a null Value, so the list receives the text-bearing
    /// child nodes, such as text and CDATA. Attributes are not recursed into. intLevel grows by one
    /// per level of nesting.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strSpaces = new string(' ', 2 * intLevel);
        XmlNode xnodWorking;

        string strResPr = "";
        strResPr = xnod.Value;
        if (strResPr != null)
        {
            strResPr = strResPr.ToString();
            lbNodes.Items.Add(strResPr);
        }
        // Only elements are descended into; children are visited from FirstChild through
        // NextSibling, which keeps their document order.
        if (xnod.NodeType == XmlNodeType.Element)
        {


            XmlNamedNodeMap objXmlNodeMap = xnod.Attributes;

            foreach (XmlNode xnodt in objXmlNodeMap)
            {
            }

            if (xnod.HasChildNodes)
            {
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }


        }
    }
    #region Web Form Designer generated code
    /// <summary>
    /// Handlers are wired in InitializeComponent before base.OnInit, so they are attached before
    /// the page's later events fire.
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
        this.Export.Click +=new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgSupplierGroup.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgSupplierGroup_ItemCommand);
        this.dgSupplierGroup.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgSupplierGroup_PageIndexChanged);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    private void dgSupplierGroup_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Add")
        {
            // The row's CommandArgument becomes the ID query value, and the popup's script is
            // written straight to the response output.
            string AddNew = "AddNew.aspx?Group=SUPPLIERGROUP&ID=" + e.CommandArgument;
            string strScript = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + AddNew + "';mywin.focus();</script>";
            Response.Write(strScript);

        }
    }
    /// <summary>
    /// Shows or hides all three navigators and both export buttons together; they stay hidden until
    /// a search returns at least one row.
    /// </summary>
    public void navigatorsetting(bool Value)
    {

        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        Export.Visible = Value;
        Text.Visible = Value;             
    }

    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // A new search drops the saved filter text and restarts at the first page, both in the
        // grid and in the saved index.
        Session.Remove("SupplierGroupCriteria");
        dgSupplierGroup.CurrentPageIndex = 0;
        Session["SupGroupPgIndex"] = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// The query runs again on every call, including each page change, and grid paging then shows
    /// the slice for CurrentPageIndex.
    /// </summary>
    public void Search()
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        string strSupplierGroup = txtSupplierGroup.Text;
        string strAlias = txtAlias.Text;
        string strExhibitionType = "SUPPLIERGROUP";

        DataSet oDS = brands.Search(connectionString, strSupplierGroup, strAlias, strExhibitionType);
        // The returned DataSet must contain a table named subgroupmaster.
        dgSupplierGroup.DataSource = oDS.Tables["subgroupmaster"];

        dgSupplierGroup.DataBind();
        // The key passed here is the session entry that Export_Click reads as the filter text for
        // the Excel heading.
        objGen.GetFilterString(strSupplierGroup, strAlias, "SupplierGroupCriteria");
        if (dgSupplierGroup.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        // Replaced on every search; both export handlers read this DataSet.
        Session["ds"] = oDS;

    }
    private void dgSupplierGroup_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        // The new index is set before Search so that its DataBind shows the requested page.
        dgSupplierGroup.CurrentPageIndex=e.NewPageIndex;
        Search();
    }
    private void btReset_Click(object sender, System.EventArgs e)
    {

        txtAlias.Text = "";
        txtSupplierGroup.Text = "";
        dgSupplierGroup.DataSource = null;
        dgSupplierGroup.DataBind();
        
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
      
    }

    /// <summary>
    /// CommandArgument must be a boxed int page index. Session["Pages"] is the page count times the
    /// rows on the page just shown: for 4 pages of 25 rows, a full page gives 100, and a last page
    /// of 7 rows gives 28.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgSupplierGroup.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["SupGroupPgIndex"] = dgSupplierGroup.CurrentPageIndex;
        Session["SupGroupPgCount"] = dgSupplierGroup.PageCount;
        Session["OldDataSet"] = dgSupplierGroup.Items.Count;
        PageCount = Convert.ToInt32(Session["SupGroupPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command for the second navigator.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgSupplierGroup.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["SupGroupPgIndex"] = dgSupplierGroup.CurrentPageIndex;
        Session["SupGroupPgCount"] = dgSupplierGroup.PageCount;
        Session["OldDataSet"] = dgSupplierGroup.Items.Count;
        PageCount = Convert.ToInt32(Session["SupGroupPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as DataGridNavigator1_Command for the third navigator.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgSupplierGroup.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["SupGroupPgIndex"] = dgSupplierGroup.CurrentPageIndex;
        Session["SupGroupPgCount"] = dgSupplierGroup.PageCount;
        Session["OldDataSet"] = dgSupplierGroup.Items.Count;
        PageCount = Convert.ToInt32(Session["SupGroupPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void Export_Click(object sender, System.EventArgs e)
    {
        string	strExcel = "";
        string strFolderName = string.Empty;
        string strFilePath = string.Empty;
        string strScript = string.Empty;
        // The file name joins the user name, a fixed label and a timestamp, and MapPath places the
        // file beside the page.
        strFolderName = (string)Session["UserName"] + "_" + "SupplierGroupMaster" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
     
        strFilePath = Server.MapPath(strFolderName);
   
        // An existing file of the same name is deleted first, so AppendText starts from an empty
        // file.
        if (System.IO.File.Exists(strFilePath))
        { System.IO.File.Delete(strFilePath); }

        StringWriter stw = new StringWriter();
        HtmlTextWriter htextw = new HtmlTextWriter(stw);
        //Write Excel Content in file
        strExcel = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["SupplierGroupCriteria"], "", "", (DataSet)Session["ds"], true, true);
        StreamWriter	objStreamWriter= System.IO.File.AppendText(strFilePath);
        objStreamWriter.WriteLine(strExcel);
        objStreamWriter.Close();
        // Session["IsExcel"] must hold a value that parses as a Boolean.
        bool isExcelFormat = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcelFormat)
        {
            objGen.SaveAsExcel(strFilePath);
        }
        strScript = "<script language=JavaScript>" + "window.open " + "('" + strFolderName + "','SupplierGroup','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "</script>";
        // The startup script is registered once under the key clientScript; it opens the written
        // file by its relative name in a new window.
        if(!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }

    }
    private void Text_Click(object sender, System.EventArgs e)
    {
        string ExportFileName = "SupplierGroup.txt";
        string ReportName = "Customer Group";
        string Type = "text";
        Export ExpObj = new Export();
        // The text export is sent as an attachment in place of the page, and Response.End ends the
        // request once it is written.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + ExportFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + Type;
        string browser = "";
        browser = ExpObj.Export_To_Text(System.Configuration.ConfigurationManager.AppSettings["CompName"] , ReportName, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(browser);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {

        // Queries again with the current text boxes, then picks a page from the index, page count
        // and Pages values saved by the navigator handlers.
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string strSupplierGroup = txtSupplierGroup.Text;
        string strAlias = txtAlias.Text;
        string strExhibitionType = "SUPPLIERGROUP";

        DataSet oDS = brands.Search(connectionString, strSupplierGroup, strAlias, strExhibitionType);
        dgSupplierGroup.DataSource = oDS.Tables["subgroupmaster"];
        // The row count goes through session and is read back at once as dsSelect.
        Session["SessiondsSELECT"] = oDS.Tables["subgroupmaster"].Rows.Count;

        int dsSelect = Convert.ToInt32(Session["SessiondsSELECT"]);
        int IndexSG = Convert.ToInt32(Session["SupGroupPgIndex"]);
        int RowPerPageSG = Convert.ToInt32(Session["RowCount"]);

        int PageCount = Convert.ToInt32(Session["SupGroupPgCount"]);
        // lastrecord is the zero-based index of the last page seen when navigating.
        int lastrecord = PageCount - 1;
        int mod;
        // A page size of 0 means paging is off, and mod is forced to 0 so the modulo never divides
        // by zero.
        if (RowPerPageSG == 0)
        {
            mod = 0;
        }
        else
        {
            mod = dsSelect % RowPerPageSG;
        }
        int pages = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than one page go to page 0, and a saved index before the last page is kept.
        if (dsSelect < RowPerPageSG)
        {
            dgSupplierGroup.CurrentPageIndex = 0;
            dgSupplierGroup.DataBind();
        }
        else if (IndexSG < lastrecord)
        {
            dgSupplierGroup.CurrentPageIndex = Convert.ToInt32(Session["SupGroupPgIndex"]);
            dgSupplierGroup.DataBind();
        }
        else if (mod == 0)
        {
            int a = IndexSG - 1;
            // An index of 0 cannot move back, so it is kept.
            if (a < 0)
            {
                dgSupplierGroup.CurrentPageIndex = Convert.ToInt32(Session["SupGroupPgIndex"]);
                dgSupplierGroup.DataBind();
            }
            else if (dsSelect == pages)
            {
                dgSupplierGroup.CurrentPageIndex = IndexSG;

                dgSupplierGroup.DataBind();
                Session["SupGroupPgIndex"] = dgSupplierGroup.CurrentPageIndex;
            }
            else
            {
                dgSupplierGroup.CurrentPageIndex = IndexSG - 1;
                dgSupplierGroup.DataBind();
                Session["SupGroupPgIndex"] = dgSupplierGroup.CurrentPageIndex;
            }

        }
        else
        {
            // Totals that don't fill the last page keep the saved index.
            dgSupplierGroup.CurrentPageIndex = Convert.ToInt32(Session["SupGroupPgIndex"]);
            dgSupplierGroup.DataBind();
        }
        if (dgSupplierGroup.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        // Stored for the exports, just as Search stores it.
        Session["ds"] = oDS;
    }
}
