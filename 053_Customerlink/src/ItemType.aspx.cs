/*
 * Code-behind for an item-type search page: the user filters by name and alias, the results fill a
 * pageable DataGrid, and the full result set can be exported to Excel or plain text. On every load
 * it reads a per-login XML role file and enables each export button only if the matching entry is
 * present. Search and navigation store page index, page count and row totals in Session, and
 * btnSelectedRecord_Click reads them back to pick a page when rebinding. Session["ds"] holds the
 * last full result and is the only data source for both exports, so a search must run before
 * exporting.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Xml;
using System.IO;
public class frmItemType : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label Label1;
    protected TextBox txtName;
    protected Label Label2;
    protected TextBox txtAlias;
    protected Button btnSearch;
    protected Button btnReset;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid grdItemType;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected ListBox lbNodes;
    protected HtmlForm Form1;
    /// <summary>
    /// Every grid bind and both export sources come from this object's Search, always with page
    /// name ITEMTYPE.
    /// </summary>
    private Brands itemType = new Brands();
    private GenClass objGen = new GenClass();
    private Export exp = new Export();
    /// <summary>
    /// Read again from app settings in each handler, because a new page instance is built per
    /// request and this field does not survive between postbacks.
    /// </summary>
    private String connectionString;
    /// <summary>
    /// Scratch values used only by the navigator handlers to compute Session["Pages"].
    /// </summary>
    private Int32 Oldds, PageCount;
    private string strLoginId;
    #region " Web Form Designer Generated Code "
    //This call is required by the Web Form Designer.
    [System.Diagnostics.DebuggerStepThrough()]
    private void InitializeComponent()
    {
        btnSearch.Click += new System.EventHandler(btnSearch_Click);
        btnReset.Click += new System.EventHandler(btnReset_Click);
        btnSelectedRecord.Click += new System.EventHandler(btnSelectedRecord_Click);
        Export.Click += new System.EventHandler(Export_Click);
        Text.Click += new System.EventHandler(Text_Click);
        grdItemType.ItemCommand += new DataGridCommandEventHandler(grdItemType_ItemCommand);
        dgLeftNav.Command += new CommandEventHandler(dgLeftNav_Command);
        dgCenterNav.Command += new CommandEventHandler(dgCenterNav_Command);
        dgRightNav.Command += new CommandEventHandler(dgRightNav_Command);
        this.Load += new System.EventHandler(Page_Load);
    }
    #endregion
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself on click, then posts back through the generated script call,
        // so the postback still happens and a second click cannot send a duplicate request.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        // Names the role-access XML file read below; it is re-read on every request, postbacks
        // included.
        strLoginId = (string)(Session["LoginId"]);
        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            // Session["RowCount"] is the grid page size; a missing value converts to 0 and turns
            // paging off. This is set only on the first load, and the grid keeps AllowPaging and
            // PageSize in view state after that.
            Int32 rc = Convert.ToInt32(Session["RowCount"]);
            if (rc > 0)
            {
                grdItemType.AllowPaging = true;
                grdItemType.PageSize = rc;
            }
            else
            {
                grdItemType.AllowPaging = false;
            }
        }
        XmlTextReader xmlreader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xmlreader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, references to external resources in the XML are not fetched while it
        // loads.
        xmlreader.XmlResolver = null;
        XmlDocument doc = new XmlDocument();
        doc.Load(xmlreader);
        xmlreader.Close();
        XmlNode docNode = doc.DocumentElement;
        // Flattens every text value in the role file into lbNodes, which the loop below then
        // checks for export permissions.
        AddWithChildren(docNode, 1);
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                // Only exact text matches enable a button. Neither button is disabled here, so
                // their starting state comes from the markup.
                case "ItemType - ExportToExcel":
                    Export.Enabled = true;
                    break;

                case "ItemType - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }
    /// <summary>
    /// Depth-first walk: a node with a non-null Value (text, for example) is added to lbNodes, and
    /// only element nodes are recursed into, child by child in document order. Attributes are not
    /// child nodes, so attribute values are never added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        XmlNode xnodWorking;
        if (xnod.Value != null)
        {
            string strValue = xnod.Value.ToString();
            lbNodes.Items.Add(strValue);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                xnodWorking = xnod.FirstChild;
                while (xnodWorking != null)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                    xnodWorking = xnodWorking.NextSibling;
                }
            }
        }
    }
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }
    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        // ErrorLocation and ErrorPosition record which handler is running and how far it got,
        // updated as each step finishes.
        Session["ErrorLocation"] = "Error in ItemType.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before ConnectionString";
        string Name = txtName.Text;
        string Alias = txtAlias.Text;
        string pageName = "ITEMTYPE";
        // Cleared so that criteria from an earlier search do not carry over into the next Excel
        // export, which reads this key.
        Session.Remove("ItemTypeCriteria");
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            // Every new search starts on the first page, and the stored index is reset to match so
            // btnSelectedRecord_Click does not restore a page from the previous result.
            grdItemType.CurrentPageIndex = 0;
            Session["ItemTypePgIndex"] = 0;
            grdItemType.DataSource = itemType.Search(connectionString, Name, Alias, pageName);
            grdItemType.DataBind();
            // Gets the key "ItemTypeCriteria", the same session key Export_Click reads as its
            // criteria text.
            objGen.GetFilterString(Name, Alias, "ItemTypeCriteria");
            Session["ErrorPosition"] = "After grdItemType.DataBind()";
        }
        catch (System.Data.Odbc.OdbcException odbcEx)
        {
            exp.WriteToLog("ItemType.aspx.cs:In btnSearch_Click() Function",odbcEx.ToString());
        }
        btnSelectedRecord.Visible = true;
        // Navigators and export buttons show only when the bound page has rows.
        if (grdItemType.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // Stores the whole unpaged result for Export_Click and Text_Click.
        Session["ds"] = itemType.Search(connectionString, Name, Alias, pageName); //Exporting All Query
    }
    private void grdItemType_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // The clicked row's CommandArgument becomes the ID passed to AddNew.aspx in the ITEMTYPE
        // group.
        string url = "AddNew.aspx?" + "Group=ITEMTYPE&" + "ID=" + e.CommandArgument;
        int Height = 175;
        int Width = 400;
        string newbrowser = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=" + Width + ",height=" + Height + ",left=270,top=220');mywin.location.href='" + url + "';mywin.focus();</script>";
        // The script is written straight into the response ahead of the page markup, so the popup
        // opens as soon as the browser reads it.
        Response.Write(newbrowser);
    }
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemType.aspx.cs:In btnReset_Click()";
        Session["ErrorPosition"] = "Before grdItemType.DataBind()";
        txtName.Text = "";
        txtAlias.Text = "";
        // Binding a null source empties the grid.
        grdItemType.DataSource = null;
        try
        {
            grdItemType.DataBind();
            Session["ErrorPosition"] = "After grdItemType.DataBind()";
        }
        catch(System.Data.Odbc.OdbcException odbcEx)
        {
            exp.WriteToLog("ItemType.aspx.cs:In btnReset_Click() Function",odbcEx.ToString());
        }
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }
    //Change the navigator button and export button visible status here
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemType.aspx.cs:In dgRightNav_Command()";
        Session["ErrorPosition"] = "Before grdItemType.DataBind()";
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // CommandArgument carries the target page index chosen on the navigator.
        grdItemType.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        // The full search runs again from the current textbox values, and the grid cuts out the
        // requested page.
        grdItemType.DataSource = itemType.Search(connectionString, txtName.Text, txtAlias.Text, "ITEMTYPE");
        try
        {
            grdItemType.DataBind();
            Session["ErrorPosition"] = "After grdItemType.DataBind()";
        }
        catch (System.Data.Odbc.OdbcException odbcEx)
        {
            exp.WriteToLog("ItemType.aspx.cs:In dgRightNav_Command() Function",odbcEx.ToString());
        }
        Session["ItemTypePgIndex"] = grdItemType.CurrentPageIndex;    // For Paging
        Session["ItemTypePgCount"] = grdItemType.PageCount;           // For Paging
        // The number of rows on the page now shown, not the total result size.
        Session["OldDataSet"] = grdItemType.Items.Count; // For Paging
        PageCount = Convert.ToInt32(Session["ItemTypePgCount"]);      // For Paging
        Oldds = Convert.ToInt32(Session["OldDataSet"]);               // For Paging
        // Pages is page count times the rows on the current page. With 3 pages and a full page of
        // 10 rows it is 30; when the bind lands on a last page of 4 rows it is 12.
        // btnSelectedRecord_Click compares this value with the current result count.
        Session["Pages"] = PageCount * Oldds;                         // For Paging
    }
    /// <summary>
    /// Same flow as dgRightNav_Command: bind the page given in CommandArgument, then record the
    /// paging state in Session.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemType.aspx.cs:In dgLeftNav_Command()";
        Session["ErrorPosition"] = "Before grdItemType.DataBind()";
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        grdItemType.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        grdItemType.DataSource = itemType.Search(connectionString, txtName.Text, txtAlias.Text, "ITEMTYPE");
        try
        {
            grdItemType.DataBind();
            Session["ErrorPosition"] = "After grdItemType.DataBind()"; 
        }
        catch (System.Data.Odbc.OdbcException odbcEx)
        {
             exp.WriteToLog("ItemType.aspx.cs:In dgLeftNav_Command() Function",odbcEx.ToString());
        }
        Session["ItemTypePgIndex"] = grdItemType.CurrentPageIndex;    // For Paging
        Session["ItemTypePgCount"] = grdItemType.PageCount;           // For Paging
        Session["OldDataSet"] = grdItemType.Items.Count; // For Paging
        PageCount = Convert.ToInt32(Session["ItemTypePgCount"]);      // For Paging
        Oldds = Convert.ToInt32(Session["OldDataSet"]);               // For Paging
        Session["Pages"] = PageCount * Oldds;                         // For Paging
    }
    /// <summary>
    /// Same flow as the other two navigator handlers.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemType.aspx.cs:In dgCenterNav_Command()";
        Session["ErrorPosition"] = "Before grdItemType.DataBind()";
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        grdItemType.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        grdItemType.DataSource = itemType.Search(connectionString, txtName.Text, txtAlias.Text, "ITEMTYPE");
        try
        {
            grdItemType.DataBind();
            Session["ErrorPosition"] = "After grdItemType.DataBind()";
        }
        catch(System.Data.Odbc.OdbcException odbcEx)
        {
            exp.WriteToLog("ItemType.aspx.cs:In dgCenterNav_Command() Function",odbcEx.ToString());
        }
        Session["ItemTypePgIndex"] = grdItemType.CurrentPageIndex;    // For Paging
        Session["ItemTypePgCount"] = grdItemType.PageCount;           // For Paging
        Session["OldDataSet"] = grdItemType.Items.Count; // For Paging
        PageCount = Convert.ToInt32(Session["ItemTypePgCount"]);      // For Paging
        Oldds = Convert.ToInt32(Session["OldDataSet"]);               // For Paging
        Session["Pages"] = PageCount * Oldds;                         // For Paging

    }
    private void Export_Click(System.Object sender, System.EventArgs e)
    {
        string data = "";
        string excel_filename = string.Empty, filePath = string.Empty, excelstr = string.Empty;
        // The file name joins the session user name, a fixed tag and a timestamp. The hh in the
        // format is the 12-hour hour.
        excel_filename = Session["UserName"] + "_ItemTypeMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        // The file is written inside the web application so the browser can open it by its
        // relative name below.
        filePath = Server.MapPath(excel_filename);
        //file exist in Server,already reported file exist then delete
        if (System.IO.File.Exists(filePath))
        {
            // Deleted first because the file is opened with AppendText, which would otherwise add
            // to an existing file of the same name.
            System.IO.File.Delete(filePath);
        }
        //to writing the result in Excel File
        System.IO.StringWriter sw = new System.IO.StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);        
        // Builds the export from the company name setting, a heading looked up from this page's
        // file name, the stored criteria, and the full result in Session["ds"].
        data = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["ItemTypeCriteria"], "", "", (DataSet)Session["ds"], true, true); 
        System.IO.StreamWriter swExcel = System.IO.File.AppendText(filePath);
        swExcel.WriteLine(data);
        swExcel.Close();
        // Session["IsExcel"] decides whether the written file also goes through SaveAsExcel.
        Boolean blnIsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
        if (blnIsExcel)
        {
            objGen.SaveAsExcel(filePath);
        }
        excelstr = "<script language=JavaScript>window.open('" + excel_filename + "','ItemTypeMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The startup script is registered under the fixed key "clientScript", so only one such
        // script is added per page.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", excelstr);
        }

    }
    private void Text_Click(object sender, System.EventArgs e)
    {
        String FileName = "ItemType.txt";
        String Header = "ITEM TYPE";
        string fileformat = "text";
        Export exp = new Export();
        // Clears any buffered output so the download holds only the exported text.
        Response.Clear();
        // Sent as an attachment, so the browser saves ItemType.txt instead of showing it.
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + fileformat;
        String data = "";
        // The data comes from Session["ds"], the full result of the last search, not just the page
        // shown.
        data = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"],Header , "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(data);
        // Ends the response here, so no page markup follows the text data.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()"); 
    }
    /// <summary>
    /// Runs the search again and chooses a page using the paging state saved in Session, so the
    /// view stays close to where the user was after the data changes.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemType.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before connectionString";
        try
        {
            connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            string Name = txtName.Text;
            string Alias = txtAlias.Text;
            string pageName = "ITEMTYPE";
            DataSet ds = itemType.Search(connectionString, Name, Alias, pageName);
            // The grid binds the table named "subgroupmaster" from the returned DataSet.
            grdItemType.DataSource = ds.Tables["subgroupmaster"];

            Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
            Int32 sessionds = Convert.ToInt32(Session["SessiondsSELECT"]);
            Int32 sessionpg = Convert.ToInt32(Session["ItemTypePgIndex"]);
            // Page size; 0 means paging is off.
            Int32 rowcount = Convert.ToInt32(Session["RowCount"]);
            // Set only by the navigator handlers; if the user never paged it converts to 0, giving
            // a last-page index of -1, and the second branch below can never match.
            Int32 sessionpgcount = Convert.ToInt32(Session["ItemTypePgCount"]);
            Int32 sessionpgcountsub = sessionpgcount - 1;
            Int32 modulo;
            if (rowcount == 0)
            {
                // Forced to 0 when there is no page size, so the modulus never divides by zero.
                modulo = 0;
            }
            else
            {
                modulo = sessionds % rowcount;
            }
            Int32 pages = Convert.ToInt32(Session["Pages"]);
            // Fewer rows than one page means only page 0 can exist.
            if (sessionds < rowcount)
            {
                grdItemType.CurrentPageIndex = 0;
                grdItemType.DataBind();
                Session["ErrorPosition"] = "After grdItemType.DataBind()";
            }
            else if (sessionpg < sessionpgcountsub)
            {
                grdItemType.CurrentPageIndex = Convert.ToInt32(Session["ItemTypePgIndex"]);
                grdItemType.DataBind();
                Session["ErrorPosition"] = "After grdItemType.DataBind()";
            }
            else if (modulo == 0)
            {
                Int32 inxminus1 = sessionpg - 1;
                // Stored index 0 has no earlier page to step back to.
                if (inxminus1 < 0)
                {
                    grdItemType.CurrentPageIndex = Convert.ToInt32(Session["ItemTypePgIndex"]);
                    grdItemType.DataBind();
                    Session["ErrorPosition"] = "After grdItemType.DataBind()";
                }
                else if (sessionds == pages)
                {
                    grdItemType.CurrentPageIndex = sessionpg;
                    grdItemType.DataBind();
                    Session["ErrorPosition"] = "After grdItemType.DataBind()";
                    Session["ItemTypePgIndex"] = grdItemType.CurrentPageIndex;
                }
                else
                {
                    grdItemType.CurrentPageIndex = sessionpg - 1;
                    grdItemType.DataBind();
                    Session["ErrorPosition"] = "After grdItemType.DataBind()";
                    Session["ItemTypePgIndex"] = grdItemType.CurrentPageIndex;
                }
            }
            else
            {
                grdItemType.CurrentPageIndex = Convert.ToInt32(Session["ItemTypePgIndex"]);
                grdItemType.DataBind();
                Session["ErrorPosition"] = "After grdItemType.DataBind()";
            }
            // Navigators and export buttons follow the rebound result, as in btnSearch_Click.
            if (grdItemType.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // Refreshes the full result that the exports read.
            Session["ds"] = itemType.Search(connectionString, Name, Alias, pageName); //Exporting All Query
        }
        catch(System.Data.Odbc.OdbcException odbcEx)
        {
            exp.WriteToLog("ItemType.aspx.cs:In btnSelectedRecord_Click() Function",odbcEx.ToString());
        }
    }
}
