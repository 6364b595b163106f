/*
 * Searches customer class records by name and alias, shows them in a paged grid, and exports them
 * as an Excel or text file. On first load Page_Load sets paging from Session["RowCount"]; on every
 * request it reads the user's role XML to enable the export buttons. Search and the navigator
 * buttons share the result through Session["ds"] and store the page index, page count and a
 * page-size product in session. btnSelectedRecord_Click re-runs the search and uses those values
 * to pick the page to show when the row count has changed. Both exports read Session["ds"], so a
 * search must run first.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Smile.net;
using System.Xml;

public partial class frmCustomerClass : System.Web.UI.Page
{
    private string connectionString;
    private string Name;
    private string Alias;
    /// <summary>
    /// Oldds and PageCount are only scratch copies used to compute Session["Pages"].
    /// </summary>
    private int Oldds;
    private int PageCount;
    private string Group;

    /// <summary>
    /// This Brands instance is used with the group "CUSTOMERCLASS" to search this page's records.
    /// </summary>
    Brands customerClass = new Brands();
    Export exp = new Export();

    GenClass objGen = new GenClass();
    string strLoginId;

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Each button is disabled in the browser when clicked, then posts back through the
        // reference ASP.NET generates. A disabled button does not submit itself, so without that
        // reference its server event would not fire.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        strLoginId = (string)Session["LoginId"];
        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            // A RowCount of 0, or none at all, turns paging off and shows every row; any other
            // value becomes the page size.
            int rowcount = Convert.ToInt32(Session["RowCount"]);
            if (rowcount > 0)
            {
                grdCustomerClass.AllowPaging = true;
                grdCustomerClass.PageSize = rowcount;
            }
            else
                grdCustomerClass.AllowPaging = false;
        }

        // Read on every request, postbacks included, because the export buttons are enabled again
        // each time. The file name is the login id followed by RoleAccess.XML, under treeimgs.
        System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xmlReader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, external DTDs and entities named in the file are not fetched.
        xmlReader.XmlResolver = null;
        System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
        xDoc.Load(xmlReader);
        xmlReader.Close();
        XmlNode xNode;

        xNode = xDoc.DocumentElement;

        // Flattens every text value in the document into lbNodes, starting at the root element.
        AddWithChildren(xNode, 1);

        // Each entry must equal one of these two texts exactly. Nothing here disables the buttons,
        // so a match only ever turns one on.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case "CustomerClass - ExportToExcel": Export.Enabled = true; break;
                case "CustomerClass - ExportToText": Text.Enabled = true; break;

            }

        }

    }
    /// <summary>
    /// Walks the tree depth first and adds the Value of each non-element node it reaches, such as
    /// text or a comment. Elements have no Value and are only descended into, so
    /// &lt;a&gt;&lt;b&gt;X&lt;/b&gt;&lt;c&gt;Y&lt;/c&gt;&lt;/a&gt; adds X, then Y.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            string sValue = xnod.Value;
            lbNodes.Items.Add(sValue);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode x = xnod.FirstChild; x != null; x = x.NextSibling)
                {
                    AddWithChildren(x, intLevel + 1);
                }
            }
        }

    }

    /// <summary>
    /// Page_Load and every button, grid and navigator handler run only because InitializeComponent
    /// attaches them here.
    /// </summary>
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
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.txtName.TextChanged += new System.EventHandler(this.txtName_TextChanged);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.grdCustomerClass.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdCustomerClass_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }

    /// <summary>
    /// Starts a new search on page 0 and saves the page index and count that
    /// btnSelectedRecord_Click later reads.
    /// </summary>
    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        //Search the data according to the name and alias
        Session.Remove("CustomerClassCriteria");
        Name = txtName.Text;
        Alias = txtAlias.Text;
        Group = "CUSTOMERCLASS";
        grdCustomerClass.DataSource = customerClass.Search(connectionString, Name, Alias, Group);
        grdCustomerClass.CurrentPageIndex = 0;
        grdCustomerClass.DataBind(); //Binds the datagrid with dataset
        Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
        Session["CustClassPgCount"] = grdCustomerClass.PageCount;
        // The session key passed here is the same one Export_Click reads for its criteria line,
        // and it was removed at the start of this handler.
        objGen.GetFilterString(Name, Alias, "CustomerClassCriteria");
        btnSelectedRecord.Visible = true;

        // The navigators and export buttons are shown only when the current page has rows.
        if (grdCustomerClass.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

        // Search runs a second time to fill Session["ds"]. The navigators and exports bind from
        // this copy, not from the grid.
        Session["ds"] = customerClass.Search(connectionString, Name, Alias, Group); //Session["ds"] stores the dataset
    }

    /// <summary>
    /// Any grid command opens AddNew.aspx in a small popup for that row's CommandArgument. The
    /// script is written straight into the response, ahead of the page markup.
    /// </summary>
    private void grdCustomerClass_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        string strURL = "AddNew.aspx?Group=CUSTOMERCLASS" + "&ID=" + e.CommandArgument;
        string strScript = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');" + "mywin.location.href='" + strURL + "';mywin.focus();</script>";
        Response.Write(strScript);
    }

    private void txtName_TextChanged(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// The three navigator handlers share the same steps. Each rebinds Session["ds"] at the page
    /// carried in CommandArgument, which must be a boxed int or the cast throws and is logged.
    /// Session["Pages"] is the page count times the rows on the page shown: 3 pages viewing a full
    /// page of 10 gives 30, but viewing a last page of 4 gives 12.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerClass, dgLeftNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            grdCustomerClass.CurrentPageIndex = (int)e.CommandArgument;
            grdCustomerClass.DataSource = Session["ds"];
            grdCustomerClass.DataBind();

            Session["ErrorPosition"] = "After DataBinding";
            Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
            Session["CustClassPgCount"] = grdCustomerClass.PageCount;
            Session["OldDataSet"] = grdCustomerClass.Items.Count;

            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;

            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerClass, dgLeftNav_Command Function", ex.ToString());
        }
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command; only the session error labels differ.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerClass, dgCenterNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            grdCustomerClass.CurrentPageIndex = (int)e.CommandArgument;
            grdCustomerClass.DataSource = Session["ds"];
            grdCustomerClass.DataBind();

            Session["ErrorPosition"] = "After DataBinding";
            Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
            Session["CustClassPgCount"] = grdCustomerClass.PageCount;
            Session["OldDataSet"] = grdCustomerClass.Items.Count;

            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;

            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerClass, dgCenterNav_Command Function", ex.ToString());
        }
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command; only the session error labels differ.
    /// </summary>
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerClass, dgRightNav_Command Function";
            Session["ErrorPosition"] = "Before DataBinding";

            grdCustomerClass.CurrentPageIndex = (int)e.CommandArgument;
            grdCustomerClass.DataSource = Session["ds"];
            grdCustomerClass.DataBind();

            Session["ErrorPosition"] = "After DataBinding";
            Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
            Session["CustClassPgCount"] = grdCustomerClass.PageCount;
            Session["OldDataSet"] = grdCustomerClass.Items.Count;

            PageCount = Convert.ToInt32(Session["CustClassPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = PageCount * Oldds;

            Session["ErrorPosition"] = "After Storing To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerClass, dgRightNav_Command Function", ex.ToString());
        }
    }

    /// <summary>
    /// Shows or hides the three navigators and both export buttons together.
    /// </summary>
    private void navigatorSetting(Boolean bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    /// <summary>
    /// Clears the inputs and the grid. Session["ds"] and the stored page values are kept, so they
    /// still describe the last search.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        grdCustomerClass.DataSource = null;
        grdCustomerClass.DataBind();//Binds the datagrid with null dataset
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    /// <summary>
    /// Writes the HTML returned by Export_Master_Excel to a timestamped .xls file beside the page,
    /// converts it when IsExcel is set, and opens it in a popup.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        string strHTML = "";
        string excelFile = string.Empty;
        string usrLocation = string.Empty;
        string strScript = string.Empty;
        excelFile = (string)Session["UserName"] + "_" + "CustomerClassMaster" + "_" + Convert.ToString(DateTime.Parse((DateTime.Now).ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        usrLocation = Server.MapPath(excelFile);
        // Deleted first because AppendText would otherwise add to an existing file of the same
        // name.
        if (File.Exists(usrLocation))
        {
            File.Delete(usrLocation);
        }
        StringWriter stw = new StringWriter();
        HtmlTextWriter htextw = new HtmlTextWriter(stw);
        strHTML = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["CustomerClassCriteria"], "", "", (DataSet)Session["ds"], true, true);
        StreamWriter sw = System.IO.File.AppendText(usrLocation);
        sw.WriteLine(strHTML);
        sw.Close();

        // Session["IsExcel"] must hold text Convert.ToBoolean accepts, such as "True" or "false".
        // A missing value throws at ToString, and nothing in this handler catches it.
        bool iSExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
        if (iSExcel)
        {
            // SaveAsExcel gets the same path, so the popup opens whatever that path holds
            // afterwards.
            objGen.SaveAsExcel(usrLocation);
        }
        

        strScript = "<script language=JavaScript>window.open('" + excelFile + "','CustomerClassMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }
    }

    /// <summary>
    /// Sends the text export as a file download in the current response instead of rendering the
    /// page.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string fileName = "CustomerClass.txt";
        string title = "Customer Class";
        string ext = "text"; //txt
        Export exp = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + ext;
        string strExcelText = "";
        strExcelText = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], title, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strExcelText);
        // Response.End stops processing of the request here, after the text has been written.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Re-runs the search with the current text boxes and chooses the page to show. It uses the
    /// page index, page count and Session["Pages"] left by the last search or navigation.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "CustomerClass Class, BtnSelectedRecord_Click";
            Name = txtName.Text;
            Alias = txtAlias.Text;
            Group = "CUSTOMERCLASS";

            Session["ErrorPosition"] = "Before Creating DataSet Object";
            DataSet ds = customerClass.Search(connectionString, Name, Alias, Group);

            Session["ErrorPosition"] = "After Creating DataSet Object";
            // The returned DataSet must contain a table named subgroupmaster, or reading Rows
            // below throws and the error is logged.
            grdCustomerClass.DataSource = ds.Tables["subgroupmaster"];

            Session["ErrorLocation"] = "After Setting DataSet To GrdCustomer DataGrid DataSource";

            Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
            int ROWCOUNTNEW = Convert.ToInt32(Session["SessiondsSELECT"]);
            int INDEX = Convert.ToInt32(Session["CustClassPgIndex"]);
            int ROWCOUNTCONFIG = Convert.ToInt32(Session["RowCount"]);
            int PAGECOUNT = Convert.ToInt32(Session["CustClassPgCount"]);


            // LESSPGCOUNT is the last page index under the old page count.
            int LESSPGCOUNT = PAGECOUNT - 1;
            // ROWCOUNTREMAIN is the row count modulo the page size. A value of 0 means the last
            // page is exactly full; paging off also gives 0.
            int ROWCOUNTREMAIN;
            if (ROWCOUNTCONFIG == 0)
                ROWCOUNTREMAIN = 0;
            else
                ROWCOUNTREMAIN = ROWCOUNTNEW % ROWCOUNTCONFIG;
            // Clamps a stored page index that no longer exists. 25 rows at 10 per page give a last
            // index of (25-1)/10 = 2, so a stored 4 becomes 2. With 0 rows, (0-1)/10 truncates to
            // 0.
            if (ROWCOUNTCONFIG > 0 && INDEX > (ROWCOUNTNEW - 1) / ROWCOUNTCONFIG)
            {
                INDEX = Math.Max(0, (ROWCOUNTNEW - 1) / ROWCOUNTCONFIG);
                Session["CustClassPgIndex"] = INDEX;
            }
            int PAGES = Convert.ToInt32(Session["Pages"]);

            // Fewer rows than fit on one page means page 0 is shown.
            if (ROWCOUNTNEW < ROWCOUNTCONFIG)
            {
                grdCustomerClass.CurrentPageIndex = 0;
                grdCustomerClass.DataBind();
            }
            else
            {
                // When the stored index is before the old last page, it is kept.
                if (INDEX < LESSPGCOUNT)
                {
                    grdCustomerClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);

                    grdCustomerClass.DataBind();
                }
                else if (ROWCOUNTREMAIN == 0)
                {
                    // This is the old last page with a row count that is an exact multiple of the
                    // page size. Example: 2 pages of 10, viewing page 1 with 5 rows, stored Pages
                    // = 10; with 20 rows now, 20 != 10, so page 0 is shown. Had page 1 held 10
                    // rows, Pages would be 20 and page 1 would stay.
                    int REMAIN = INDEX - 1;
                    // At index 0 there is no earlier page to step back to, so the stored index is
                    // kept.
                    if (REMAIN < 0)
                    {
                        grdCustomerClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                        grdCustomerClass.DataBind();
                    }
                    else
                    {
                        if (ROWCOUNTNEW == PAGES)
                        {
                            grdCustomerClass.CurrentPageIndex = INDEX;
                            grdCustomerClass.DataBind();
                            Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
                        }
                        else
                        {
                            grdCustomerClass.CurrentPageIndex = INDEX - 1;
                            grdCustomerClass.DataBind();
                            Session["CustClassPgIndex"] = grdCustomerClass.CurrentPageIndex;
                        }
                    }
                }
                else
                {
                    // The last page is partly filled, so the stored index is kept.
                    grdCustomerClass.CurrentPageIndex = Convert.ToInt32(Session["CustClassPgIndex"]);
                    grdCustomerClass.DataBind();
                }

            }

            // The navigators and export buttons are shown only when the chosen page has rows.
            if (grdCustomerClass.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            Session["ErrorLocation"] = "Before Setting DataSet To Session";
            // Refreshed so that the navigators and exports use the same rows as the grid.
            Session["ds"] = customerClass.Search(connectionString, Name, Alias, Group);
            Session["ErrorLocation"] = "After Setting DataSet To Session";
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CustomerClass Class, BtnSelectedRecord_Click", ex.ToString());
        }
    }     
}
