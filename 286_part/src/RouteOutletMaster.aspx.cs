/*
 * Lists route-to-outlet links, with a route name and a combined party description, in a paged grid
 * filtered by route name, and exports the result to Excel or text. The grid is filled from a SQL
 * query built here and run through GenClass.FillCombo, and the DataSet is kept in Session["ds"]
 * for both exports. Export buttons are enabled only when the per-login role XML holds the Route
 * Outlet permission strings. Paging state is saved under the same Brand-prefixed session keys that
 * the Brand page uses, so both pages read and write one shared set of values.
 */
using System;
using System.Xml;
using System.IO;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ASP;

public partial class RouteOutletMaster : System.Web.UI.Page
{
    /// <summary>
    /// All fields are rebuilt on every request; paging state and the last result survive only
    /// through Session.
    /// </summary>
    GenClass genObj = new GenClass();
    Brands brands = new Brands();
    Export exp = new Export();
    private string Query;
    string connectionString;
    string strLoginId;
    int Oldds;
    int PageCount;
    DataSet ds;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Disabling a button in its onclick stops its own submit, so an explicit postback
        // reference still raises the server Click while blocking repeat clicks.
        btnSelectedRecord.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSelectedRecord, "").ToString());
        this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());
        strLoginId = (string)Session["LoginId"];
        if (!Page.IsPostBack)
        {
            navigatorsetting(false);
            // A missing or zero RowCount turns paging off; a positive value is used as the page
            // size.
            int iRowcount = Convert.ToInt32(Session["RowCount"]);
            if (iRowcount > 0)
            {
                dgRouteMaster.AllowPaging = true;
                dgRouteMaster.PageSize = iRowcount;
            }
            else
            {
                dgRouteMaster.AllowPaging = false;
            }
        }

        // Read and Load the xml file into DataGrid Tree Control Items list
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // The role file is reloaded on every request; skipping whitespace keeps formatting text
        // out of lbNodes.
        reader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        XmlNode node = doc.DocumentElement;
        AddWithChildren(node, 1);

        // Any matching item enables a button; this code never disables either of them.
        foreach (ListItem itm in lbNodes.Items)
        {
            if (itm.ToString() == "Route Outlet - ExportToExcel")
            {
                this.Export.Enabled = true;
            }
            if (itm.ToString() == "Route Outlet - ExportToText")
            {
                Text.Enabled = true;
            }
        }
    }
    /// <summary>
    /// Recursively adds each node with a non-null Value to lbNodes in document order. Element nodes
    /// have a null Value, and only element nodes are descended into.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strPreSpace = new string(' ', 2 * intLevel);

        if (xnod.Value != null)
        {
            //The following statement will add the options to a list box control
            lbNodes.Items.Add(xnod.Value);
        }
        // Add subordinate nodes
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap xnnm = xnod.Attributes;

            foreach (XmlNode node in xnnm)
            {
            }
            //Add child nodes
            if (xnod.HasChildNodes)
            {
                for (XmlNode xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                {
                    AddWithChildren(xn, intLevel + 1);
                }
            }
        }
    }

    #region Search Button Click
    protected void btSearch_Click(object sender, System.EventArgs e)
    {
        // Only the grid index is reset here; Session["BrandPgIndex"] keeps its value until a pager
        // command or btnSelectedRecord_Click changes it.
        dgRouteMaster.CurrentPageIndex = 0;//Reset to the first
        Search();
        btnSelectedRecord.Visible = true;

    }
    //End Of btSearch_Click

    #endregion

    #region Search Function
    public void Search()
    {

        try
        {
            // One query serves both the search and btnSelectedRecord_Click, so the two must stay
            // in step.
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
           
            //Create an object
            DataSet dsItems;

            //call the function in the database library
            Query = "select RouteOutletMaster.RouteId Id, RouteMaster.Name, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party from RouteOutletMaster join RouteMaster on RouteOutletMaster.RouteId = RouteMaster.Id join PCustomer on PCustomer.CustomerId = OutletId ";
            if (txtName.Text != "")
            {
                // The name filter is added to the last join condition, so as an inner join it
                // drops rows whose route name does not match. Doubling single quotes keeps the
                // text inside the SQL string literal.
                Query = Query + " and RouteMaster.Name like '%" + txtName.Text.Replace("'", "''") + "%' ";
            }
            // Ordering by route name keeps page contents stable between requests, which the saved
            // page index relies on.
            Query = Query + " order by RouteMaster.Name";

            // The result's first table feeds the grid, whatever its name.
            dsItems = genObj.FillCombo(connectionString, "", Query);
            dgRouteMaster.DataSource = dsItems.Tables[0];
            dgRouteMaster.DataBind();
            
            Session["ErrorPosition"] = "After the function dgBrand.DataBind()";

            // The pagers and both export buttons are shown only when the bound page has rows.
            if (dgRouteMaster.Items.Count != 0) navigatorsetting(true);
            else navigatorsetting(false);

            //Session the Dataset - ds
            Session["ds"] = dsItems;
        }
        catch (System.Data.Odbc.OdbcException odbcex)
        {
            // Only ODBC errors are caught. Session["ds"] is left as before, so exports keep the
            // previous result.
            exp.WriteToLog("Route Search Function", odbcex.ToString());
        }
    }
    #endregion

   
   
    #region Reset Button Click
    /// <summary>
    /// Binding a null source empties the grid, and hiding the navigators hides the export buttons
    /// with it.
    /// </summary>
    protected void btReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";      
        dgRouteMaster.DataSource = null;
        dgRouteMaster.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    //End Of btReset_Click
    #endregion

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
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    #endregion

    #region Navigatorsetting

    /// <summary>
    /// Toggles all three pagers and both export buttons as one group.
    /// </summary>
    public void navigatorsetting(Boolean Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        this.Export.Visible = Value;
        this.Text.Visible = Value;
    }

    #endregion

    #region DataGridNavigator
    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        // The target page index comes from the pager's command argument. After the search rebinds,
        // the index, page count and row count of this page are saved under the shared
        // Brand-prefixed keys.
        dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgRouteMaster.PageCount;
        Session["OldDataSet"] = dgRouteMaster.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the rows on the current page. For example, 4 pages with 25
        // rows gives 100, which btnSelectedRecord_Click compares with a fresh total.
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Identical steps for the second pager, so each pager leaves the same session state.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgRouteMaster.PageCount;
        Session["OldDataSet"] = dgRouteMaster.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Identical steps for the third pager.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgRouteMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
        Session["BrandPgCount"] = dgRouteMaster.PageCount;
        Session["OldDataSet"] = dgRouteMaster.Items.Count;

        PageCount = Convert.ToInt32(Session["BrandPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    #endregion

    #region Export Click
    /// <summary>
    /// Writes the Excel export to a time-stamped file named after the user, then opens it in a new
    /// window. Unlike the Brand page, no filter criteria are passed for the heading.
    /// </summary>
    protected void Export_Click(object sender, System.EventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in RouteOutletMaster.aspx.cs:In Export_Click()";
        HttpContext.Current.Session["ErrorPosition"] = "Before Export to excel RouteOutletMaster.aspx";

        string fullstring = "";
        string fullname = string.Empty;
        string strDateStamp = string.Empty;
        string startupscript = string.Empty;

        /*Create A Folder Path in server*/
        fullname = (string)Session["UserName"] + "_RouteOutletMaster_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        // The bare name maps into the current page's folder, which matches the relative URL opened
        // below.
        startupscript = Server.MapPath(fullname);
        // The old file is deleted because AppendText adds to existing content. The 12-hour hh in
        // the stamp lets times twelve hours apart share a name.
        if (File.Exists(startupscript)) File.Delete(startupscript);

        StringWriter stw = new StringWriter();
        HtmlTextWriter htextw = new HtmlTextWriter(stw);

        /*Use Commas inside the export function to split the records in the text format for excel. Otherwise to remove the commas use it as **/
        fullstring = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],
                    genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), "", "", "", (System.Data.DataSet)Session["ds"], true, true);

        // The file is closed before SaveAsExcel receives its path.
        StreamWriter sw = File.AppendText(startupscript);
        sw.WriteLine(fullstring);
        sw.Close();

        // Session["IsExcel"] must hold a value that parses as a Boolean; a missing entry throws on
        // ToString.
        bool bIsExptoExcel = Convert.ToBoolean(Session["IsExcel"].ToString());        
        if (bIsExptoExcel) { genObj.SaveAsExcel(startupscript); }

        startupscript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(fullname) + "','RouteOutletMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The fixed key lets only one startup script be registered per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", startupscript);

        }
    }//End of Export_Click
    #endregion

    #region Text Click
    /// <summary>
    /// Streams the last result as RouteOutletMaster.txt. The response is cleared first and ended
    /// afterwards, so no page markup surrounds the text.
    /// </summary>
    protected void Text_Click(object sender, System.EventArgs e)
    {
        string attachment = "RouteOutletMaster.txt";
        string path = "RouteOutletMaster";
        string type = "text";
        Export ETxt = new Export();

        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + attachment);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + type;
        string txtstring = "";
        txtstring = ETxt.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], path, "", "", "", (System.Data.DataSet)Session["ds"], true, true);
        Response.Write(txtstring);
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion   

    /// <summary>
    /// Reruns the search query and picks a page to show from the paging state saved by the pager
    /// handlers.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        Session["ErrorPosition"] = "In the function btnSelectedRecord_Click()";
        // A logged ODBC failure does not return, so the page choice below uses the row count
        // stored by an earlier request, and ds stays null.
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            Query = "select RouteOutletMaster.RouteId Id, RouteMaster.Name, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party from RouteOutletMaster join RouteMaster on RouteOutletMaster.RouteId = RouteMaster.Id join PCustomer on PCustomer.CustomerId = OutletId ";
            if (txtName.Text != "")
            {
                Query = Query + " and RouteMaster.Name like '%" + txtName.Text.Replace("'", "''") + "%' ";
            }
            Query = Query + " order by RouteMaster.Name";

            ds = genObj.FillCombo(connectionString, "", Query);
            dgRouteMaster.DataSource = ds.Tables[0];
            // The total row count is saved before the grid is bound.
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
        }
        catch (System.Data.Odbc.OdbcException odbcex)
        {
            exp.WriteToLog("btnSelectedRecord_Click() Function", odbcex.ToString());
        }

        int DsSelect = Convert.ToInt32(Session["SessiondsSELECT"]);
        int varPgIndex = Convert.ToInt32(Session["BrandPgIndex"]);
        int RowperPage = Convert.ToInt32(Session["RowCount"]);
        int varPgCnt = Convert.ToInt32(Session["BrandPgCount"]);
        int varPgCnt1 = varPgCnt - 1;
        int intRowsReminder;
        // A zero page size means paging is off, so the remainder is forced to 0 instead of
        // dividing by zero.
        if (RowperPage == 0) intRowsReminder = 0;
        else intRowsReminder = DsSelect % RowperPage;
        int Pages = Convert.ToInt32(Session["Pages"]);

        // A total smaller than one page leaves only page 0.
        if (DsSelect < RowperPage)
        {
            dgRouteMaster.CurrentPageIndex = 0;
            dgRouteMaster.DataBind();
        }
        else if (varPgIndex < varPgCnt1)
        {
            dgRouteMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgRouteMaster.DataBind();
        }
        else if (intRowsReminder == 0)
        {
            // This branch handles the last page when the total fills whole pages exactly; an index
            // of 0 has no earlier page to fall back to.
            int varPgdCnt1 = varPgIndex - 1;
            if (varPgdCnt1 < 0)
            {
                dgRouteMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
                dgRouteMaster.DataBind();
            }
            else if (DsSelect == Pages)
            {
                dgRouteMaster.CurrentPageIndex = varPgIndex;
                dgRouteMaster.DataBind();
                Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;
            }
            else
            {
                // When the total differs from the saved Pages product, the last page is treated as
                // gone and the index steps back one. For example, Pages = 30 at index 2 with 10
                // rows per page and a new total of 20 gives index 1.
                dgRouteMaster.CurrentPageIndex = varPgIndex - 1;
                dgRouteMaster.DataBind();
                Session["BrandPgIndex"] = dgRouteMaster.CurrentPageIndex;

            }
        }
        else
        {
            dgRouteMaster.CurrentPageIndex = Convert.ToInt32(Session["BrandPgIndex"]);
            dgRouteMaster.DataBind();
        }
        if (dgRouteMaster.Items.Count != 0) navigatorsetting(true);
        else navigatorsetting(false);
        // Exports now read this result, or null if the query failed.
        Session["ds"] = ds;
    }

}
