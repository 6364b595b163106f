/*
 * Searches customer groups by code and alias, shows them in a pageable grid, and lets the user
 * export the last result to Excel or text. On each request the page reads a per-login role-access
 * XML file, flattens its text into the list lbNodes, and enables whichever export buttons that
 * text names. Search stores the result DataSet in Session["ds"] and passes the
 * "CustomerGroupCriteria" key for the filter text. Both exports read those entries, so a search
 * has to run first. The pager handlers record the page index, page count and rows in Session, so
 * btnSelectedRecord_Click can rebind to a page that still exists after rows change.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Xml;

public partial class CustomerGroup : System.Web.UI.Page
{



    /// <summary>
    /// Runs the customer group query for Search and btnSelectedRecord_Click.
    /// </summary>
    Brands brands = new Brands();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    String connectionString;
    /// <summary>
    /// Scratch values only: a new page object is made for each request, so they hold nothing
    /// between postbacks, and the lasting copies live in Session.
    /// </summary>
    int Oldds, PageCount;
    string strLoginId;

    /// <summary>
    /// Runs on every request. It disables the four buttons on click to stop double submits, sets
    /// grid paging only on the first load, and then re-reads role access so the export buttons are
    /// enabled on postbacks too. The postback reference appended after "this.disabled=true;" sends
    /// the postback itself, because a button disabled in its own onclick would not submit.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        //Reset and Search Button to Diable after pressed via javascript
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        this.Export.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(btReset, "").ToString());
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            navigatorsetting(false);
            // Convert.ToInt32 gives 0 for a missing RowCount, so a missing or zero value turns
            // paging off, while 15 pages the rows by 15.
            int iPageSize = Convert.ToInt32(Session["RowCount"]);
            if (iPageSize > 0)
            {
                dgCustomerGroup.AllowPaging = true;
                dgCustomerGroup.PageSize = iPageSize;
            }
            else
            {
                dgCustomerGroup.AllowPaging = false;
            }
        }

        XmlDocument xmlDoc = new XmlDocument();
        // The file name is the login id followed by RoleAccess.XML under treeimgs, so login "abc"
        // reads treeimgs\abcRoleAccess.XML. A missing file throws.
        XmlTextReader tr = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        tr.WhitespaceHandling = WhitespaceHandling.None;
        // A null resolver stops the reader from fetching external DTDs or entities.
        tr.XmlResolver = null;
        xmlDoc.Load(tr);
        tr.Close();

        XmlNode xmlRoot = xmlDoc.DocumentElement;
        AddWithChildren(xmlRoot, 1);
        //role access
        foreach (ListItem lbNode in lbNodes.Items)
        {

            // ListItem.ToString returns the item text, and the match is exact and case-sensitive,
            // so only node text equal to one of these strings enables a button. Nothing here
            // disables one.
            switch (lbNode.ToString())
            {
                case "CustomerGroup - ExportToExcel":
                    this.Export.Enabled = true;
                    break;
                case "CustomerGroup - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }

    #region Role access
    /// <summary>
    /// Walks the tree depth-first in document order and adds every node whose Value is non-null.
    /// Elements have a null Value, so it is the text, CDATA and comment nodes inside them that end
    /// up in lbNodes. Only element nodes are descended into.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            // Handle child nodes
            if (xnod.HasChildNodes)
            {
                for (XmlNode child = xnod.FirstChild; child != null; child = child.NextSibling) AddWithChildren(child, intLevel + 1);
            }
        }
    }

    #endregion

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent runs before base.OnInit, so the handlers, Page_Load included, are
    /// attached before the Load event fires.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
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
        this.dgCustomerGroup.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgCustomerGroup_ItemCommand);
        this.dgCustomerGroup.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgCustomerGroup_PageIndexChanged);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// The "Add" command opens AddNew.aspx in a small popup, passing CUSTOMERGROUP as the group and
    /// the row's CommandArgument as ID. The script is written straight into the response, ahead of
    /// the page markup.
    /// </summary>
    private void dgCustomerGroup_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Add")
        {
            string url, str;
            url = "AddNew.aspx?Group=CUSTOMERGROUP&ID=" + e.CommandArgument;
            str = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');" +
                "mywin.location.href='" + url + "';mywin.focus();</script>";
            Response.Write(str);
        }
    }

    /// <summary>
    /// Shows or hides the three pagers and both export buttons together, so the exports are offered
    /// only while the grid has rows.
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
        // A new search drops the old filter text and starts at page 0. It also resets the stored
        // index that btnSelectedRecord_Click reads.
        Session.Remove("CustomerGroupCriteria");
        dgCustomerGroup.CurrentPageIndex = 0;
        Session["CustGroupPgIndex"] = 0;
        Search();
        //changed for select all
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Queries again on every call, including each page change, and binds the subgroupmaster table.
    /// Callers set CurrentPageIndex first.
    /// </summary>
    public void Search()
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        DataSet ds;
        string code = txtCustomerGroup.Text;
        string Alias = txtAlias.Text;
        string Group = "CUSTOMERGROUP";
        ds = brands.Search(connectionString, code, Alias, Group);
        dgCustomerGroup.DataSource = ds.Tables["subgroupmaster"];


        dgCustomerGroup.DataBind();
        // Passes the session key name that Export_Click later reads the filter text from.
        objGen.GetFilterString(code, Alias, "CustomerGroupCriteria");

        if (dgCustomerGroup.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        // Keeps the whole DataSet, not just the visible page, so the exports cover every row of
        // the last search.
        Session["ds"] = ds;

    }

    /// <summary>
    /// The DataGrid does not change pages by itself; setting the index and rebinding through Search
    /// does.
    /// </summary>
    private void dgCustomerGroup_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        dgCustomerGroup.CurrentPageIndex = e.NewPageIndex;
        Search();
    }

    /// <summary>
    /// Clears the filters and the grid and hides the pagers, exports and btnSelectedRecord. The
    /// Session entries from the last search stay.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtAlias.Text = "";
        txtCustomerGroup.Text = "";
        dgCustomerGroup.DataSource = null;
        dgCustomerGroup.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;

    }

    /// <summary>
    /// After moving to the requested page, this saves the page index, the page count, the rows
    /// shown on this page, and Session["Pages"] as count times rows. With page size 10 and 3 pages,
    /// a last page holding 4 rows gives Pages = 3 × 4 = 12, while a full last page gives 30.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgCustomerGroup.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        Search();
        //changed for select all
        Session["CustGroupPgIndex"] = dgCustomerGroup.CurrentPageIndex;
        Session["CustGroupPgCount"] = dgCustomerGroup.PageCount;
        Session["OldDataSet"] = dgCustomerGroup.Items.Count;
        PageCount = Convert.ToInt32(Session["CustGroupPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same bookkeeping as DataGridNavigator1_Command, for the second pager.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgCustomerGroup.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        Search();
        //changed for select all
        Session["CustGroupPgIndex"] = dgCustomerGroup.CurrentPageIndex;
        Session["CustGroupPgCount"] = dgCustomerGroup.PageCount;
        Session["OldDataSet"] = dgCustomerGroup.Items.Count;
        PageCount = Convert.ToInt32(Session["CustGroupPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same bookkeeping as DataGridNavigator1_Command, for the third pager.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgCustomerGroup.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);
        Search();
        //changed for select all
        Session["CustGroupPgIndex"] = dgCustomerGroup.CurrentPageIndex;
        Session["CustGroupPgCount"] = dgCustomerGroup.PageCount;
        Session["OldDataSet"] = dgCustomerGroup.Items.Count;
        PageCount = Convert.ToInt32(Session["CustGroupPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Writes the export to a new .xls file in the application folder, named after the user and a
    /// timestamp. It converts the file when IsExcel is set and then opens it in a new window
    /// through a startup script.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        string filename, header, footer;
        string ticks;

        string CloseCtrl = "";

        filename = (string)Session["UserName"] + "_CustomerGroupMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        header = objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1);



        string path = Server.MapPath(filename);
        // Deleting first matters because AppendText would otherwise add to an existing file.
        if (System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
        }
        System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter oHtmlTextWriter = new System.Web.UI.HtmlTextWriter(oStringWriter);

        // Uses the DataSet and filter text that the last search left in Session.
        ticks = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], header, (string)Session["CustomerGroupCriteria"],
            "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter writer = System.IO.File.AppendText(path);
        writer.WriteLine(ticks);
        writer.Close();

        // Session["IsExcel"] must hold text that parses as a bool; a missing value throws here.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
        {
            objGen.SaveAsExcel(path);
        }


        CloseCtrl = "<script language=JavaScript>window.open('" + filename + "','CustomerGroup','" +
                                "width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The "clientScript" key keeps the popup script to one registration per response.
        if (!this.Page.ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", CloseCtrl);
        }
    }

    /// <summary>
    /// Streams the last search result as a text attachment instead of a file on disk. Response.End
    /// stops the page there, so no page markup follows the text.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string filename = "CustomerGroup.txt";
        string header = "Customer Group";
        string exportType1 = "text";

        Export exp = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + filename);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + exportType1;

        string ticks;
        ticks = "";
        ticks = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], header, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(ticks);

        Response.End();

        this.Export.Attributes.Add("onclick", "self.close()");

    }

    /// <summary>
    /// Reruns the search with the current filters and picks a page that still exists after rows
    /// were added or removed.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        DataSet ds;
        string code = txtCustomerGroup.Text;
        string Alias = txtAlias.Text;
        string Group = "CUSTOMERGROUP";
        ds = brands.Search(connectionString, code, Alias, Group);
        dgCustomerGroup.DataSource = ds.Tables["subgroupmaster"];

        Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
        int currecordcount = Convert.ToInt32(Session["SessiondsSELECT"]);
        int pageindex = Convert.ToInt32(Session["CustGroupPgIndex"]);
        int pagesize = Convert.ToInt32(Session["RowCount"]);
        int pgcounts = Convert.ToInt32(Session["CustGroupPgCount"]);
        // Index of the last page as it was when a pager was last used.
        int pagecount = pgcounts - 1;
        int remainder;

        if (pagesize == 0)
        {
            remainder = 0;
        }
        else
        {
            remainder = currecordcount % pagesize;
        }
        int pages = Convert.ToInt32(Session["Pages"]);
        // Fewer rows than one page go to page 0, and a page before the last stays where it is. On
        // the last page with a non-zero remainder the page also stays, so only an exact multiple
        // of the page size reaches the adjusting branch.
        if (currecordcount < pagesize)
        {
            dgCustomerGroup.CurrentPageIndex = 0;
            dgCustomerGroup.DataBind();
        }
        else if (pageindex < pagecount)
        {
            dgCustomerGroup.CurrentPageIndex = Convert.ToInt32(Session["CustGroupPgIndex"]);
            dgCustomerGroup.DataBind();
        }
        else if (remainder == 0)
        {
            int previouspage = pageindex - 1;
            if (previouspage < 0)
            {
                dgCustomerGroup.CurrentPageIndex = Convert.ToInt32(Session["CustGroupPgIndex"]);
                dgCustomerGroup.DataBind();
            }
            else
            {
                // Take page size 10, where the last page (index 2) held 1 row, so Pages = 3 × 1 =
                // 3. After that row is deleted, 20 rows remain with remainder 0, and 20 ≠ 3, so
                // the grid moves back to index 1, the new last page.
                if (currecordcount == pages)
                {
                    dgCustomerGroup.CurrentPageIndex = pageindex;
                    dgCustomerGroup.DataBind();
                    Session["CustGroupPgIndex"] = dgCustomerGroup.CurrentPageIndex;
                }
                else
                {
                    dgCustomerGroup.CurrentPageIndex = pageindex - 1;
                    dgCustomerGroup.DataBind();
                    Session["CustGroupPgIndex"] = dgCustomerGroup.CurrentPageIndex;
                }
            }
        }
        else
        {
            dgCustomerGroup.CurrentPageIndex = Convert.ToInt32(Session["CustGroupPgIndex"]);
            dgCustomerGroup.DataBind();
        }

        if (dgCustomerGroup.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        // Refreshes the DataSet that the exports read.
        Session["ds"] = ds;
    }

}
