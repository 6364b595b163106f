/*
 * Searches supplier-type records by name and alias, shows them in a paged grid and exports them to
 * Excel or text. Each search caches its result in Session["ds"], which the three navigators and
 * both exports use. The page index, page count and a Pages figure also go to session so that
 * btnSelectedRecord_Click can pick a page after searching again. On every request a per-login role
 * XML file is flattened into lbNodes, and its entries decide whether the two export buttons are
 * enabled.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.IO;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Smile.net;
using System.Xml;
using System.Drawing.Printing;


public partial class SupplierType : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblName;
    protected System.Web.UI.WebControls.TextBox txtName;
    protected System.Web.UI.WebControls.Label lblAlias;
    protected System.Web.UI.WebControls.TextBox txtAlias;
    protected System.Web.UI.WebControls.Button btnSearch;
    protected System.Web.UI.WebControls.Button btnReset;
    protected System.Web.UI.WebControls.Button btnSelectedRecord;
    protected System.Web.UI.WebControls.Button Export;
    protected System.Web.UI.WebControls.Button Text;
    protected System.Web.UI.WebControls.DataGrid grdSupplierType;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;

    Brands objSupplierType = new Brands();
    private string connectionString,Name,Alias;
    Export exp = new Export();
    /// <summary>
    /// Scratch values for the Pages figure the navigator handlers store; like all fields here they
    /// last one request.
    /// </summary>
    private int Oldds,PageCount; 
    private string Group;
    private GenClass objGen = new GenClass();
    private string strLoginId;
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Each button disables itself on click to stop a second submit. A disabled button posts no
        // value of its own, so the script then raises the postback through the event reference,
        // and the server-side Click still fires.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export , "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());


        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];

        // First load: navigators and export buttons stay hidden until a search returns rows. The
        // page size comes from Session["RowCount"]; a missing, zero or negative value turns paging
        // off.
        if (!Page.IsPostBack)
        {
            this.navigatorSetting(false);
            int rowcount = System.Convert.ToInt32(Session["RowCount"]);
            if (rowcount > 0)
            {
                grdSupplierType.AllowPaging = true;
                grdSupplierType.PageSize = rowcount;
            }
            else
            {
                grdSupplierType.AllowPaging = false;
            }
        }
        // Runs on every request, postbacks included: loads the role file named after the current
        // login from the treeimgs folder and copies its text values into lbNodes.
        XmlTextReader xTextReader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xTextReader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument xDoc = new XmlDocument();
        xDoc.Load(xTextReader);
        xTextReader.Close();
        XmlNode node = xDoc.DocumentElement;
        this.AddWithChildren(node, 1);
        // Only exact matches of these two strings enable the buttons; other entries are ignored.
        // Visibility is handled separately by navigatorSetting.
        foreach (ListItem Item in lbNodes.Items)
        {
            switch (Item.ToString())
            {
                case "CustomerClass - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "CustomerClass - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Walks the XML tree depth first and adds each node that has a Value to lbNodes in document
    /// order; element nodes have no Value. Only elements are descended into, and attributes are not
    /// child nodes, so attribute values are never added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strIndent = new string(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            string strNodeVal = xnod.Value;
            lbNodes.Items.Add(strNodeVal);
        }
        if ((xnod.NodeType == XmlNodeType.Element))
        {
            XmlNamedNodeMap attColl = xnod.Attributes;
            foreach (XmlNode xa in attColl)
            {
                string x = xa.Name.ToString();
            }
            if (xnod.HasChildNodes == true)
            {
                foreach (XmlNode xn in xnod.ChildNodes)
                {
                    AddWithChildren(xn, intLevel + 1);
                }
            }
        }
    }

    #region Web Form Designer generated code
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
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.grdSupplierType.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdSupplierType_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
    
    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        Session.Remove("SupplierClassCriteria");
        Name = txtName.Text;
        Alias = txtAlias.Text;
        Group = "SUPPLIERTYPE";
        // Searches with group SUPPLIERTYPE and always restarts at the first page, then records the
        // resulting page index and count for the later selected-record refresh.
        grdSupplierType.DataSource = objSupplierType.Search(connectionString, Name, Alias,Group);
        grdSupplierType.CurrentPageIndex = 0;
        Session["supClassPgIndex"] = 0;
        grdSupplierType.DataBind();
        Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
        Session["supClassPgCount"] = grdSupplierType.PageCount;
        // GetFilterString stores the criteria in Session["SupplierTypeCriteria"] for the Excel export.
        objGen.GetFilterString(Name,Alias,"SupplierTypeCriteria");
        btnSelectedRecord.Visible = true;

        // Navigators and export buttons appear only when the first page holds at least one row.
        if (grdSupplierType.Items.Count != 0)
        {
            this.navigatorSetting(true);
        }
        else
        {
            this.navigatorSetting(false);
        }
        // The search runs a second time, and this result is the one cached for paging and both
        // exports.
        Session["ds"] = objSupplierType.Search(connectionString, Name, Alias, Group);
    }
    private void grdSupplierType_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // Opens AddNew.aspx in a small popup for the clicked row, passing its command argument as
        // ID; the script goes straight into the response ahead of the page markup.
        String strURL = "AddNew.aspx?Group=SupplierType&ID=" + e.CommandArgument;
        String url = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + strURL + "';mywin.focus();</script>";
        Response.Write(url);
    }
    private void txtName_TextChanged(object sender, System.EventArgs e)
    {
    }
    /// <summary>
    /// The three navigator handlers are identical. Each moves to the page given by the command
    /// argument, which must be a boxed int, and rebinds from the cached Session["ds"]. It then
    /// stores the page index, the page count, the rows on this page and Pages = page count × rows
    /// on this page. Example: 3 pages showing 10 rows gives 30, and a last page holding 4 rows
    /// gives 12. Any exception is logged.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierType, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            grdSupplierType.CurrentPageIndex = (int)e.CommandArgument;
            grdSupplierType.DataSource = Session["ds"];
            grdSupplierType.DataBind();

            Session["ErrorPosition"] = "After DataBinding";
            Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
            Session["supClassPgCount"] = grdSupplierType.PageCount;
            Session["OldDataSet"] = grdSupplierType.Items.Count;
            PageCount = System.Convert.ToInt32(Session["supClassPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";

        }
        catch (Exception theException)
        {
            exp.WriteToLog("SupplierType, dgLeftNav_Command Function", theException.ToString());
        }
    }
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierType, dgCenterNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            grdSupplierType.CurrentPageIndex = (int)e.CommandArgument;
            grdSupplierType.DataSource = Session["ds"];
            grdSupplierType.DataBind();

            Session["ErrorPosition"] = "After DataBinding";
            Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
            Session["supClassPgCount"] = grdSupplierType.PageCount;
            Session["OldDataSet"] = grdSupplierType.Items.Count;
            PageCount = System.Convert.ToInt32(Session["supClassPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception theException)
        {
            exp.WriteToLog("SupplierType, dgCenterNav_Command Function", theException.ToString());
        }
    }
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierType, dgRightNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            grdSupplierType.CurrentPageIndex = (int)e.CommandArgument;
            grdSupplierType.DataSource = Session["ds"];
            grdSupplierType.DataBind();

            Session["ErrorPosition"] = "After DataBinding";
            Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
            Session["supClassPgCount"] = grdSupplierType.PageCount;
            Session["OldDataSet"] = grdSupplierType.Items.Count;
            PageCount = System.Convert.ToInt32(Session["supClassPgCount"]);
            Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;
            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception theException)
        {
            exp.WriteToLog("SupplierType, dgRightNav_Command Function", theException.ToString());
        }
    }
    /// <summary>
    /// The three navigators and both export buttons are always shown or hidden together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        this.dgCenterNav.Visible = bVal;
        this.dgLeftNav.Visible = bVal;
        this.dgRightNav.Visible = bVal;
        this.Export.Visible = bVal;
        this.Text.Visible = bVal;
    }

    /// <summary>
    /// Empties both boxes and the grid; Session["ds"] and the paging values in session are left as
    /// they were.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        grdSupplierType.DataSource = null;
        grdSupplierType.DataBind();
        this.navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        string Outputdata = "";
        string fileMainName = string.Empty;
        string str = string.Empty;
        string strjavascript = string.Empty,strFileName = string.Empty;
                

        fileMainName = (string)Session["UserName"] + "_SupplierTypeMaster_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        str = Server.MapPath(fileMainName);


        // The timestamp to the second keeps file names apart between exports. A file with the same
        // name is deleted first so that AppendText starts an empty file rather than adding to it.
        if (System.IO.File.Exists(str))
        {
            System.IO.File.Delete(str);
        }

        System.IO.StringWriter outStrWriter = new System.IO.StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(outStrWriter);

        // Content comes from the cached Session["ds"], the company name in AppSettings, a heading
        // looked up by this page's file name, and the criteria GetFilterString stored at the last
        // search.
        Outputdata = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), ((string)Session["SupplierTypeCriteria"]), "", "", (DataSet)Session["ds"],true,true);

        System.IO.StreamWriter writer = System.IO.File.AppendText(str);
        writer.WriteLine(Outputdata);
        writer.Close();

        // Session["IsExcel"] decides whether SaveAsExcel is also called on the written file.
        bool bToBrowser = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (bToBrowser)
        {
            objGen.SaveAsExcel(str);
        }
        strFileName = fileMainName;
        strjavascript = "<script language=JavaScript>window.open('" + strFileName + "','SupplierTypeMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script that opens the file is registered under the key clientScript at most once per
        // request.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strjavascript);
        }
    }

    /// <summary>
    /// Sends the cached Session["ds"] as text, a download named SupplierType.txt, and ends the
    /// response.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        String File = "SupplierType.txt";
        string pagename = "Supplier Type";
        string DefaultExtension = "text";

        Export objExport = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + File);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + DefaultExtension;
        string outputExport = "";
       outputExport = objExport.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], pagename, "", "", "", (DataSet)Session["ds"],true,true);
        
        Response.Write(outputExport);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Re-runs the search with the current box values and binds the result's subgroupmaster table.
    /// It then picks a page near the one last shown, using the page index, page count and Pages
    /// values stored by the search and navigator handlers.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "SupplierType Type, BtnSelectedRecord_Click";

            Name = txtName.Text;
            Alias = txtAlias.Text;
            Group = "SupplierType";

            Session["ErrorPosition"] = "Before Creating DataSet Object";
            DataSet Ds = objSupplierType.Search(connectionString, Name, Alias, Group);
            Session["ErrorPosition"] = "After Creating DataSet Object";
            grdSupplierType.DataSource = Ds.Tables["subgroupmaster"];
            Session["ErrorLocation"] = "After Setting DataSet To GrdCustomer DataGrid DataSource";

            Session["SessiondsSELECT"] = Ds.Tables["subgroupmaster"].Rows.Count;
            int iCurrentRecords = System.Convert.ToInt32(Session["SessiondsSELECT"]);
            int iPageIndex = System.Convert.ToInt32(Session["supClassPgIndex"]);
            int iRowCount = System.Convert.ToInt32(Session["RowCount"]);
            int iPgCount = System.Convert.ToInt32(Session["supClassPgCount"]);
            // Index of the last page in the earlier listing, so 4 pages give 3.
            int iPageCount = iPgCount - 1;
            int iCurAndRowDiff;
            // With paging off the page size is zero; the remainder is then taken as zero instead
            // of dividing by it.
            if (iRowCount == 0)
            {
                iCurAndRowDiff = 0;
            }
            else
            {
                iCurAndRowDiff = iCurrentRecords % iRowCount;
            }
            int iPagesVal = System.Convert.ToInt32(Session["Pages"]);

            // Fewer rows than one page shows page 0; if the user was not yet on the last earlier
            // page, that stored page still exists and is kept.
            if (iCurrentRecords < iRowCount)
            {
                grdSupplierType.CurrentPageIndex = 0;
                grdSupplierType.DataBind();
            }
            else if (iPageIndex < iPageCount)
            {
                grdSupplierType.CurrentPageIndex = System.Convert.ToInt32(Session["supClassPgIndex"]);
                grdSupplierType.DataBind();
            }
            else if (iCurAndRowDiff == 0)
            {
                // This branch runs when the rows now fill whole pages exactly and the user was on
                // the last page. Page 0 is kept. A row count equal to Pages keeps the page;
                // otherwise the grid steps back one. Example: page size 10, with 3 earlier pages
                // and 1 row on the last gives Pages 3. Now 20 rows leave a remainder of 0, and 20
                // is not 3, so index 2 becomes 1.
                int iPageIndx = iPageIndex - 1;
                if (iPageIndx < 0)
                {
                    grdSupplierType.CurrentPageIndex = System.Convert.ToInt32(Session["supClassPgIndex"]);
                    grdSupplierType.DataBind();
                }
                else if (iCurrentRecords == iPagesVal)
                {
                    grdSupplierType.CurrentPageIndex = iPageIndex;
                    grdSupplierType.DataBind();
                    Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
                }
                else
                {
                    grdSupplierType.CurrentPageIndex = iPageIndex - 1;
                    grdSupplierType.DataBind();
                    Session["supClassPgIndex"] = grdSupplierType.CurrentPageIndex;
                }
            }
            else
            {
                // On the last page with a part-filled page remaining, the stored index is kept.
                grdSupplierType.CurrentPageIndex = System.Convert.ToInt32(Session["supClassPgIndex"]);
                grdSupplierType.DataBind();
            }

            if (grdSupplierType.Items.Count != 0)
            {
                this.navigatorSetting(true);
            }
            else
            {
                this.navigatorSetting(false);
            }
            Session["ErrorLocation"] = "Before Setting DataSet To Session";
            // The fresh result replaces the cached set, so later paging and exports use it.
            Session["ds"] = objSupplierType.Search(connectionString, Name, Alias, Group);
            Session["ErrorLocation"] = "After Setting DataSet To Session";
        }
        catch (Exception theException)
        {
            exp.WriteToLog("SupplierType Type, BtnSelectedRecord_Click", theException.ToString());

        }
    }
}
