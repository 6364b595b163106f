/*
 * Searches branch rows of subgroupmaster by name and alias and shows them in a DataGrid paged by
 * custom left, center and right navigators. It also exports the current results to an Excel-style
 * file or to a text download. On each request it reads the user's role XML file, and an export
 * button is enabled when its entry appears there. A search stores its DataSet in Session["ds"],
 * which the navigator handlers and both exports read back, so a search has to run before paging or
 * exporting has data. The navigators save page index, page count and row counts in session, and
 * btnSelectedRecord_Click uses them after a new query to pick the page to show.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using Smile.net;
using System.Xml;
using System.IO;

public partial class frmBranch : System.Web.UI.Page
{
    #region "Local Variables"
    string connectionString;
    /// <summary>
    /// PageCount and Oldds are filled only in the navigator handlers, to compute Session["Pages"].
    /// </summary>
    int PageCount = 0, Oldds = 0;
    string strLoginId;
    string strAreaId;
    Branch branch = new Branch();
    /// <summary>
    /// conn and da are opened, used and closed by Search1 within one call.
    /// </summary>
    OdbcConnection conn;
    OdbcCommand cmd;
    OdbcDataReader rdr;
    OdbcDataAdapter da;
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    #endregion
    #region "Page events"
    private void Page_Load(object sender, System.EventArgs e)
    {
        // Each button is disabled in the browser as soon as it is clicked, then posts back through
        // the generated postback script. A second click therefore cannot send another request
        // before the page returns. A disabled button is not submitted with the form, so the
        // explicit postback reference is what tells the server which button fired.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        if (!Page.IsPostBack)

        {
            navigatorSetting(false);

            // Session["RowCount"] is the grid's page size. A missing or zero value converts to 0
            // and turns paging off, so all rows show on one page.
            int i = System.Convert.ToInt32(Session["RowCount"]);

            if (i > 0)
            {
                grdBranch.AllowPaging = true;
                grdBranch.PageSize = i;
            }
            else
            {
                grdBranch.AllowPaging = false;
            }

        }
        // Read the proper XMLFile into an XmlDocument MD object
        XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // Setting the resolver to null stops the reader from loading external resources, such as a
        // DTD, named in the role file. The path is built from the login id, so each user's file is
        // treeimgs\<LoginId>RoleAccess.XML. It is read on every request, postbacks included.
        reader.XmlResolver = null;
        // Ignore whitespace between elements
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // Create an XmlDocument from the text file
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();
        XmlNode root = doc.DocumentElement;
        // The walk puts node texts into lbNodes, and the switch below compares them exactly. An
        // entry such as "Branch - ExportToExcel" must therefore appear as text content in the XML
        // for its button to be enabled.
        this.AddWithChildren(root, 1);
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "Branch - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Branch - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Depth-first recursive walk: a node's own Value is added before its children. Element nodes
    /// add nothing themselves, because their Value is null, while text, CDATA and comment nodes
    /// have a value and are added. Attributes are not reached, because they are not child nodes.
    /// intLevel grows by one per depth but does not change what is added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strText = xnod.Value;
        //Add the node in a list box
        if (strText != null)
        {
            lbNodes.Items.Add(strText);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            // Handle the Element node here
            if (xnod.HasChildNodes)
            {
                // Only element nodes are descended into; their children are visited in document
                // order through NextSibling.
                for (XmlNode xn2 = xnod.FirstChild; xn2 != null; xn2 = xn2.NextSibling)
                {
                    AddWithChildren(xn2, intLevel + 1);
                }
            }
        }
    }
    #endregion
    #region Web Form Designer generated code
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
        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.grdBranch.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdBranch_ItemCommand);
        this.grdBranch.SelectedIndexChanged += new System.EventHandler(this.grdBranch_SelectedIndexChanged);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    #region "Action methods"
    /// <summary>
    /// btnSearch_Click event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnSearch_Click(object sender, EventArgs e)
    {
        #region "Error location and position"
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before binding of the Branch DataGrid()";
        #endregion
        // Only OdbcException is caught and logged; any other exception from the search or binding
        // leaves this handler.
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The old filter text is dropped and paging restarts at page 0. A page index kept from
            // an earlier result could be past the last page of the new one, and DataGrid rejects
            // an index out of range when binding.
            Session.Remove("BranchCriteria");
            grdBranch.CurrentPageIndex = 0;
            DataSet ds = Search1(connectionString, txtName.Text.Trim(), txtAlias.Text.Trim(), strAreaId);
            grdBranch.DataSource = ds;
            grdBranch.DataBind();
            // GetFilterString gets the session key "BranchCriteria", and Export_Click later reads
            // Session["BranchCriteria"] as the criteria text of the Excel export.
            cmGen.GetFilterString(txtName.Text.Trim(), txtAlias.Text.Trim(), "BranchCriteria");
            btnSelectedRecord.Visible = true;

            #region "Error location and position"
            Session["ErrorPosition"] = "After binding of the Branch DataGrid()";
            #endregion

            // The navigators and export buttons are shown only when the bound page has rows.
            if (grdBranch.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // Session["ds"] is the data that the navigator handlers and both exports bind or
            // write.
            Session["ds"] = ds;
        }
        catch (OdbcException E)
        {
            exp.WriteToLog("Branch btnSearch_Click Function", E.ToString());
        }
    }
    /// <summary>
    /// btnReset_Click event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnReset_Click(object sender, EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        grdBranch.DataSource = null;
        grdBranch.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }
    /// <summary>
    /// Navigator Setting Visible Method
    /// </summary>
    /// <param name="bVal"></param>
    private void navigatorSetting(bool bVal)
    {
        // The three navigators and both export buttons are shown or hidden together, so the
        // exports are hidden whenever the grid has nothing to page.
        this.dgCenterNav.Visible = bVal;
        this.dgLeftNav.Visible = bVal;
        this.dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }
    /// <summary>
    /// dgLeftNav Command event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // The cast needs CommandArgument to hold a boxed int; a string argument would throw
        // InvalidCastException. The grid is bound again from Session["ds"] without a new query, so
        // paging shows the rows of the last search.
        this.grdBranch.CurrentPageIndex = (int)e.CommandArgument;
        this.grdBranch.DataSource = Session["ds"];
        grdBranch.DataBind();
        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;
        PageCount = Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Session["Pages"] is the page count times the rows on the shown page. Three pages with 10
        // rows on the shown page give 30. If the shown page is a last page holding 4 rows, the
        // result is 12. btnSelectedRecord_Click compares a fresh row count with this value.
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// dgCenterNav Command event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same steps as the left navigator; the three handlers differ only in which control raised
        // the command.
        this.grdBranch.CurrentPageIndex = (int)e.CommandArgument;
        this.grdBranch.DataSource = Session["ds"];
        grdBranch.DataBind();
        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;
        PageCount = Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }


    /// <summary>
    /// dgRightNav Command event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // Same steps as the left navigator, so every navigator leaves the same paging values in
        // session.
        this.grdBranch.CurrentPageIndex = (int)e.CommandArgument;
        this.grdBranch.DataSource = Session["ds"];
        grdBranch.DataBind();
        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;
        PageCount = Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion
    #region "Grid events"
    /// <summary>
    /// grdBranch_ItemCommand event
    /// </summary>
    /// <param name="source"></param>
    /// <param name="e"></param>
    private void grdBranch_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // The clicked row's CommandArgument becomes the ID in the query string of AddNew.aspx,
        // with Group fixed to BRANCH.
        String finloc = "AddNew.aspx?Group=BRANCH&ID=" + e.CommandArgument;//in the page it will take location of page

        // The script opens or reuses a window named AddNew, points it at that page and focuses it.
        // Response.Write emits it ahead of the page's normal markup.
        String ss = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');" + "mywin.location.href='" + finloc + "';mywin.focus();" + "</script>";
        Response.Write(ss);
    }
    #endregion
    #region "Export actions"
    /// <summary>
    /// Export_Click event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Export_Click(object sender, EventArgs e)
    {
        string str = "";
        string File = string.Empty;
        string strFilePath = string.Empty;
        string str1 = string.Empty;
        // The name joins the user name, "BranchMaster" and a yyyyMMMddhhmmss timestamp. hh is the
        // 12-hour clock with no AM/PM marker, so an export twelve hours later on the same day at
        // the same minute and second gets the same name. That is one case where the delete below
        // removes an earlier file.
        File = (string)(Session["UserName"]) + "_" + "BranchMaster" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss") + ".xls");
        // MapPath resolves the bare name relative to this page's folder, which is also why the
        // bare name works as the URL opened later.
        strFilePath = Server.MapPath(File);
        //Check existence of the file..if exist Deleting the file...
        if (System.IO.File.Exists(strFilePath))
        {
            System.IO.File.Delete(strFilePath);
        }

        // The export combines the company name from configuration, a page heading looked up by
        // this page's file name, the filter text under BranchCriteria and the DataSet of the last
        // search.
        str = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], (cmGen.getPageHeading(Path.GetFileName(Request.Path), 1)), (string)(Session["BranchCriteria"]), "", "", (DataSet)(Session["ds"]), true, true);

        //Creating the temporary file...
        System.IO.StreamWriter write = System.IO.File.AppendText(strFilePath);
        write.WriteLine(str);
        write.Close();
        //Converting the Excel file into Excel Format File
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        // Session["IsExcel"] decides whether SaveAsExcel converts the written file; the name keeps
        // its .xls extension either way.
        if (IsExcel)
        {
            cmGen.SaveAsExcel(strFilePath);
        }
        str1 = "<script language=JavaScript>window.open('" + File + "','BranchMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script is registered at most once per request under the key "clientScript". It opens
        // the file in a window named BranchMaster when the page loads.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", str1);

        }
    }
    #endregion
    #region "Search"
    /// <summary>
    /// Search function which brings all the criterias for report
    /// </summary>
    /// <param name="connectionString"></param>
    /// <param name="Name"></param>
    /// <param name="Alias"></param>
    /// <param name="strAreaId"></param>
    /// <returns></returns>
    public DataSet Search1(string connectionString, string Name, string Alias, string strAreaId)
    {
        DataSet dsSearch = new DataSet();
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
            //Branch Master
            string strBranch = "select distinct Id,Name,Alias from subgroupmaster where GroupId='BRANCH'";
            ArrayList parameters = new ArrayList();
            HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";
            // A value containing % is used as typed; any other non-empty value is wrapped as
            // %value%. When both are given, both are used as typed only if both contain %;
            // otherwise both are wrapped. Name "Ea%" with no alias gives "Ea%". Name "East" with
            // alias "E%" gives "%East%" and "%E%%". With both empty, no filter is added and every
            // branch is listed.
            if ((Name.Contains("%")) & (Alias == ""))
            {
                strBranch = strBranch + "and ( subgroupmaster.Name like ?)";
                parameters.Add(Name);
            }
            if ((Name.Contains("%") == false) & (Alias == "") & (Name != ""))
            {
                strBranch = strBranch + "and ( subgroupmaster.Name like ?)";
                parameters.Add("%" + Name + "%");
            }
            if ((Name == "") & (Alias.Contains("%")))
            {
                strBranch = strBranch + " and ( Alias like ?)";
                parameters.Add(Alias);
            }
            if ((Alias.Contains("%") == false) & (Name == "") & (Alias != ""))
            {
                strBranch = strBranch + " and ( Alias like ?)";
                parameters.Add("%" + Alias + "%");
            }
            if ((Name != "") & (Alias != ""))
            {
                if ((Name.Contains("%")) & (Alias.Contains("%")))
                {
                    strBranch = strBranch + "and ( subgroupmaster.Name like ?)";
                    strBranch = strBranch + " and ( Alias like ?)";
                    parameters.Add(Name);
                    parameters.Add(Alias);
                }
                else
                {
                    strBranch = strBranch + "and ( subgroupmaster.Name like ?";
                    strBranch = strBranch + " and Alias like ?)";
                    parameters.Add("%" + Name + "%");
                    parameters.Add("%" + Alias + "%");
                }
            }
            HttpContext.Current.Session["ErrorPosition"] = "After If Function";

            strBranch += " ORDER BY subgroupmaster.Name";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            da = new OdbcDataAdapter(strBranch, conn);
            // ODBC binds ? placeholders by position, not by name, so values must be added in the
            // order their placeholders appear. Every branch above adds Name before Alias, matching
            // the text it appends.
            foreach (string value in parameters)
            {
                da.SelectCommand.Parameters.AddWithValue("?", value);
            }
            // A timeout of 0 lets the query run without limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(dsSearch, "subgroupmaster");
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
        }
        catch (OdbcException ex)
        {
            // After an ODBC error the caller still gets a DataSet, holding whatever Fill had
            // loaded, possibly no table at all.
            exp.WriteToLog("Branch Class, Search Function", ex.ToString());
        }
        finally
        {
            // The connection is closed whether Fill succeeds or throws.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return (dsSearch);
    }
    #endregion
    #region "Text files actions"
    /// <summary>
    /// Text_Click event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Text_Click(object sender, EventArgs e)
    {
        /* Create objects of Export type*/

        string File = "BranchMaster" + ".txt";
        string pagehead = "Branch Master";
        string filetype = "text";
                
        Export ex = new Export();
        // Clearing the response drops any buffered output, so the download holds only the export
        // text.
        Response.Clear();
        // The attachment disposition makes the browser save the text as BranchMaster.txt. The
        // content type built below is "application/vnd.text".
        Response.AddHeader("content-disposition", "attachment;" + "filename=" + File);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + filetype;
        string stringWrite = "";        
        stringWrite = ex.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], pagehead, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(stringWrite);
        // Response.End stops the request here, so no page markup is added to the downloaded file.
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");
    }
    #endregion

    #region Select
    /// <summary>
    /// btnSelectedRecord_Click event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        #region "Error location and position"
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before binding of the Branch DataGrid()";
        #endregion
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The search runs again through the Branch class. Its result must hold a table named
            // "subgroupmaster", or the Rows lookup below finds no table and throws.
            DataSet ds = branch.Search(connectionString, txtName.Text.Trim(), txtAlias.Text.Trim(), strAreaId);
            grdBranch.DataSource = ds;
           
            Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
            // oldTotalRecord holds the row count of this new query; the other values come from the
            // paging state saved by the navigator handlers.
            int oldTotalRecord = Convert.ToInt32(Session["SessiondsSELECT"]);
            int CurrPg = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
            int MaxRow = Convert.ToInt32(Session["RowCount"]);
            int PgCount = Convert.ToInt32(Session["BranchPgCount"]);
            int lastPgid = PgCount - 1;
            int cr;
            // A page size of 0 means paging is off, so cr is set to 0 instead of dividing by zero.
            // Otherwise cr is the number of rows on a partial last page.
            if (MaxRow == 0)
            {
                cr = 0;
            }
            else
            {
                cr = oldTotalRecord % MaxRow;
            }
            int totaloldrecord = Convert.ToInt32(Session["Pages"]);

            // With fewer rows than one page, page 0 is shown. Otherwise a page before the last
            // saved page is kept. On the last saved page the index is kept unless the rows fill
            // whole pages and differ from Session["Pages"].
            if (oldTotalRecord < MaxRow)
            {
                grdBranch.CurrentPageIndex = 0;
                grdBranch.DataBind();
            }
            else
            {
                if (CurrPg < lastPgid)
                {
                    grdBranch.CurrentPageIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                    grdBranch.DataBind();
                }
                else
                {
                    // With 10 rows per page and three saved pages where the third held 10 rows,
                    // Session["Pages"] is 30. A new count of 30 keeps page 2. A count of 20 moves
                    // to page 1, since page 2 would be empty. A count of 25 gives cr 5 and keeps
                    // page 2.
                    if (cr == 0)
                    {
                        int last = CurrPg - 1;
                        if (last < 0)
                        {
                            grdBranch.CurrentPageIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                            grdBranch.DataBind();
                        }
                        else
                        {
                            if (oldTotalRecord == totaloldrecord)
                            {
                                grdBranch.CurrentPageIndex = CurrPg;
                                grdBranch.DataBind();
                                Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
                            }
                            else
                            {
                                grdBranch.CurrentPageIndex = CurrPg - 1;
                                grdBranch.DataBind();
                                Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
                            }
                        }
                    }
                    else
                    {
                        grdBranch.CurrentPageIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                        grdBranch.DataBind();
                    }
                }
            }

            if (grdBranch.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }

            // A second Search call stores a separate result in Session["dsBranch"].
            Session["dsBranch"] = branch.Search(connectionString, txtName.Text.Trim(), txtAlias.Text.Trim(), strAreaId);
        }
        catch (OdbcException E)
        {
            exp.WriteToLog("Branch btnSelectedRecord_Click Function", E.ToString());
        }
    }
    #endregion

    private void grdBranch_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void btnSearch_Click1(object sender, EventArgs e)
    {

    }
}
