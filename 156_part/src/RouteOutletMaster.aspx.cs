/*
 * Lists route-to-outlet assignments (route name plus an outlet description) in a paged grid,
 * filtered by route name, with Excel and text exports. Page_Load makes each action button disable
 * itself on click, sets the page size from Session["RowCount"], and enables each export button
 * only when the login's RoleAccess XML lists its permission text. The last search result is kept
 * in Session["ds"], which both exports read, so a search must come before an export. The grid
 * navigators record page index and count in the session, and btnSelectedRecord_Click uses these
 * values to choose a page after it reloads the data.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Xml;
using System.Data.SqlClient;
using System.Data.OleDb;
using Excel;
using System.Data.Common;
using System.Xml.Serialization;

public partial class RouteOutletMaster : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Brands brands = new Brands();
    Export exp = new Export();
    private string Query, connectionString;
    /// <summary>
    /// Oldds and PageCount hold the item count of the current page and the page count, read back
    /// from the session by the navigator handlers.
    /// </summary>
    private int Oldds, PageCount;
    /// <summary>
    /// Filled by btnSelectedRecord_Click and stored in Session["ds"]; Search uses its own local
    /// copy instead.
    /// </summary>
    private DataSet ds;
    private string strLoginId;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Each button disables itself on the client and then posts back through the generated
        // reference; without that call a disabled button would not submit.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        strLoginId = (string)Session["LoginId"];
        if (!this.Page.IsPostBack)
        {
            navigatorsetting(false);
            // A missing or zero RowCount turns paging off, so every row shows on one page.
            int RowCount = System.Convert.ToInt32(Session["RowCount"]);
            if (RowCount > 0)
            {
                dgRouteMaster.AllowPaging = true;
                dgRouteMaster.PageSize = RowCount;
            }
            else
            {
                dgRouteMaster.AllowPaging = false;
            }
        }
        // The file is read on every request, postbacks included; if it is missing, Load throws.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML")); reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument xDoc = new XmlDocument();
        xDoc.Load(reader); reader.Close();
        XmlNode node = xDoc.DocumentElement;
        AddWithChildren(node, 1);
        foreach (ListItem li in lbNodes.Items)
        {
            // ListItem.ToString returns the item text, which must match a permission label
            // exactly. This code only turns the two export buttons on; it never turns them off.
            switch (li.ToString())
            {
                case "Route Outlet - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Route Outlet - ExportToText":
                    Text.Enabled = true;
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Walks the XML tree depth-first from xnod and adds every node whose Value is not null to
    /// lbNodes. Element nodes have a null Value, so only their text content ends up in the list, in
    /// document order.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string str = new string(' ', 2 * intLevel);
        XmlNode XNode;
        string nodeValue = xnod.Value;
        if (nodeValue != null)
        {
            lbNodes.Items.Add(nodeValue);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attColl = xnod.Attributes;
            foreach (object value in attColl)
            {
                XmlNode stra = (XmlNode)value;
            }
            if (xnod.HasChildNodes)
            {
                for (XNode = xnod.FirstChild; XNode != null; XNode = XNode.NextSibling)
                {
                    AddWithChildren(XNode, intLevel + 1);
                }
            }
        }
    }
    protected void btSearch_Click(object sender, EventArgs e)
    {
        // A new filter can return fewer pages, so the grid restarts at page 0.
        dgRouteMaster.CurrentPageIndex = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }
    public void Search()
    {
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet ds;
            // The name filter is added as an extra condition on the PCustomer join, which for an
            // inner join narrows the rows the same way a WHERE clause would. Under SQL Server's
            // default null handling, a NULL in any of the four joined columns makes Party NULL.
            string str = "select RouteOutletMaster.RouteId Id, RouteMaster.Name, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party " +
                         "from RouteOutletMaster join RouteMaster on RouteOutletMaster.RouteId = RouteMaster.Id " +
                         "join PCustomer on PCustomer.CustomerId = OutletId ";
            if (txtName.Text != "")
                str = str + " and RouteMaster.Name like '%" + txtName.Text.Replace("'", "''") + "%' ";
            str = str + " order by RouteMaster.Name";
            ds = genObj.FillCombo(connectionString, "", str);
            dgRouteMaster.DataSource = ds.Tables[0];
            dgRouteMaster.DataBind();
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";
            if (dgRouteMaster.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
            // Only ODBC exceptions are caught and logged; others propagate to the caller.
            Session["ds"] = ds;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("Route Search Function", Ex.ToString());
        }
    }
    /// <summary>
    /// Clears the filter and the grid, and hides the navigators and export buttons, which Search
    /// shows again.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        txtName.Text = "";
        dgRouteMaster.DataSource = null;
        dgRouteMaster.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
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
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.DataGridNavigator2.Command += new CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
    /// <summary>
    /// Shows or hides the three navigators and both export buttons together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        Export.Visible = Value;
        Text.Visible = Value;
    }

    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // CommandArgument must be a boxed int, or the cast throws.
        dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = this.dgRouteMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgRouteMaster.PageCount;
        Session["OldDataSet"] = dgRouteMaster.Items.Count;
        PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the row count of the current page: 3 pages with 10 rows
        // shown gives 30, and on a last page of 4 rows it gives 12. btnSelectedRecord_Click
        // compares this value with the total row count.
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = this.dgRouteMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgRouteMaster.PageCount;
        Session["OldDataSet"] = dgRouteMaster.Items.Count;
        PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["BrandPgIndex"] = this.dgRouteMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgRouteMaster.PageCount;
        Session["OldDataSet"] = dgRouteMaster.Items.Count;
        PageCount = System.Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    protected void Export_Click(object sender, EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in RouteOutletMaster.aspx.cs:In Export_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Export to excel RouteOutletMaster.aspx";
        string str = "";
        String UserName;
        String FileName;
        String ResponseFile;
        String ScriptName;
        UserName = (string)Session["UserName"];
        // The name joins the user name with a timestamp such as "2024Jan05031522". The file is
        // written under the application root through Server.MapPath.
        FileName = UserName + "_RouteOutletMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        ResponseFile = Server.MapPath(FileName);
        // Delete the Excel if it already exists.
        if (File.Exists(ResponseFile))
        {
            // If file found, delete it    
            File.Delete(ResponseFile);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        // Builds the export from the dataset saved by the last Search or selected-record reload.
        str = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], genObj.getPageHeading(Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);
        StreamWriter FromStream;
        FromStream = File.AppendText(ResponseFile);
        FromStream.WriteLine(str);
        FromStream.Close();
        /***Create xls file***/
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (IsExcel == true)
        {
            genObj.SaveAsExcel(ResponseFile);
        }
        /***End of Create xls file***/
        ScriptName = "<script language=JavaScript>window.open('" + FileName + "','RouteOutletMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The startup script is registered once per request under the key "clientScript"; it opens
        // the file by its relative name in a popup.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", ScriptName);
        }
    }
    protected void Text_Click(object sender, EventArgs e)
    {
        String FileName;
        FileName = "RouteOutletMaster.txt";
        string strMasterName = "RouteOutletMaster";
        String ContentType = "text";
        Export objExport = new Export();
        System.Web.HttpContext.Current.Response.Clear();
        System.Web.HttpContext.Current.Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        System.Web.HttpContext.Current.Response.Charset = "";
        // The content type becomes "application/vnd.text"; the attachment header makes the browser
        // download RouteOutletMaster.txt.
        System.Web.HttpContext.Current.Response.ContentType = "application/vnd." + ContentType;

        string strToText = "";
        strToText = objExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strMasterName, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strToText);
        // Response.End ends the request after the text is written, so the page markup is not
        // rendered.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");

    }
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
        string str;
        try
        {
            // Runs the same query as Search against the current filter and saves the row count in
            // the session for the page choice below.
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            str = "select RouteOutletMaster.RouteId Id, RouteMaster.Name, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party " +
                          "from RouteOutletMaster join RouteMaster on RouteOutletMaster.RouteId = RouteMaster.Id " +
                          "join PCustomer on PCustomer.CustomerId = OutletId ";
            if (txtName.Text != "")
                str = str + " and RouteMaster.Name like '%" + txtName.Text.Replace("'", "''") + "%' ";
            str = str + " order by RouteMaster.Name";
            ds = genObj.FillCombo(connectionString, "", str);
            dgRouteMaster.DataSource = ds.Tables[0];
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("btnSelectedRecord_Click() Function", Ex.ToString());
        }
        int SessiondsSELECT = Convert.ToInt32(Session["SessiondsSELECT"]);
        int BrandPgIndex = Convert.ToInt32(Session["BrandPgIndex"]);
        int RowCount = Convert.ToInt32(Session["RowCount"]);
        int BrandPgCount = Convert.ToInt32(Session["BrandPgCount"]);
        int RestPgCnt = BrandPgCount - 1;
        int ResultCount;
        // ResultCount is the number of rows on a partial last page; zero means the rows fill the
        // pages exactly (or paging is off).
        if (RowCount == 0)
        {
            ResultCount = 0;
        }
        else
        {
            ResultCount = SessiondsSELECT % RowCount;
        }
        int Pages = Convert.ToInt32(Session["Pages"]);
        // Fewer rows than one page goes to page 0, and an index before the last page is kept. For
        // example, with 10 rows per page, 3 pages and index 2: 30 rows give 30 % 10 = 0 and Pages
        // = 30, so index 2 is kept. With 20 rows, Pages 30 no longer matches, so the grid steps
        // back to index 1.
        if (SessiondsSELECT < RowCount)
        {
            this.dgRouteMaster.CurrentPageIndex = 0;
            this.dgRouteMaster.DataBind();
        }
        else if (BrandPgIndex < RestPgCnt)
        {
            this.dgRouteMaster.CurrentPageIndex = System.Convert.ToInt32(Session["BrandPgIndex"]);
            this.dgRouteMaster.DataBind();
        }
        else if (ResultCount == 0)
        {
            int pgIndex;
            pgIndex = BrandPgIndex - 1;
            if (pgIndex < 0)
            {
                this.dgRouteMaster.CurrentPageIndex = System.Convert.ToInt32(Session["BrandPgIndex"]);
                this.dgRouteMaster.DataBind();
            }
            else if (SessiondsSELECT == Pages)
            {
                this.dgRouteMaster.CurrentPageIndex = BrandPgIndex;
                this.dgRouteMaster.DataBind();
                Session["BrandPgIndex"] = this.dgRouteMaster.CurrentPageIndex;
            }
            else
            {
                this.dgRouteMaster.CurrentPageIndex = BrandPgIndex - 1;
                this.dgRouteMaster.DataBind();
                Session["BrandPgIndex"] = this.dgRouteMaster.CurrentPageIndex;
            }
        }
        else
        {
            this.dgRouteMaster.CurrentPageIndex = System.Convert.ToInt32(Session["BrandPgIndex"]);
            this.dgRouteMaster.DataBind();
        }
        if (dgRouteMaster.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // Replaces the dataset the exports read with this reload's result.
        Session["ds"] = ds;
    }
}
