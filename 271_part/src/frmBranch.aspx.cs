/*
 * Serves a branch search page over subgroupmaster rows with GroupId BRANCH, with paging, Excel and
 * text export, and an edit popup. On every request, Page_Load makes each action button disable
 * itself on click before posting back. It then loads the user's role-access XML into lbNodes and
 * enables the export buttons whose entries appear there. A search runs Search1, binds grdBranch
 * and stores the result in Session["ds"], which the three navigator handlers and both exports
 * read. btnSelectedRecord re-runs the search and uses the page index, page count and row total
 * kept in session to choose which page to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Configuration;
using System.Xml;
using System.Resources;

using System.Data;
using System.Data.Odbc;

using Smile.net;

public partial class frmBranch : System.Web.UI.Page
{
    #region Local Variable Declaration
    /// <summary>
    /// Used only by btnSelectedRecord_Click; the main search uses this page's own Search1.
    /// </summary>
    private Branch branch = new Branch();
    private Export exp = new Export();
    GenClass cmGen = new GenClass();
    string connectionString;
    /// <summary>
    /// Scratch copies of the session page count and rows-on-page values, used to compute
    /// Session["Pages"] in the navigator handlers.
    /// </summary>
    int PageCount;
    int Oldds;
    /// <summary>
    /// Both are read from session in Page_Load on every request, and strAreaId is passed to both
    /// search methods.
    /// </summary>
    string strLoginId;
    string strAreaId;
    /// <summary>
    /// conn and da are created in Search1, whose finally block closes the connection.
    /// </summary>
    OdbcConnection conn;
    OdbcCommand cmd;
    OdbcDataReader rdr;
    OdbcDataAdapter da;
    #endregion


    #region Life Cycle Events

    //----------------------------------------
    // Page_Load
    //----------------------------------------
    // Purpose: to load the page and populate the dropdown a
    // Parameters:  The object sending the event, and the Events
    // Returns:  None
    //-----------------------------------------
    private void Page_Load(object sender, System.EventArgs e)
    {

        // A disabled submit button is not posted by the browser, so the script disables the button
        // and then posts back explicitly through the generated reference; this still raises the
        // Click event and blocks double clicks.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" +
            ClientScript.GetPostBackEventReference(btnSearch, "").ToString());

        Export.Attributes.Add("onclick", "this.disabled=true;" +
            ClientScript.GetPostBackEventReference(Export, "").ToString());

        Text.Attributes.Add("onclick", "this.disabled=true;" +
            ClientScript.GetPostBackEventReference(Text, "").ToString());

        btnReset.Attributes.Add("onclick", "this.disabled=true;" +
            ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        // Read before the IsPostBack check because the handlers and the access-file path need them
        // on postbacks too.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        if (!Page.IsPostBack)
        {
            navigatorSetting(false);

            // Convert.ToInt32 on a missing session value gives 0, which turns paging off; a
            // RowCount of 25 gives 25 rows per page.
            int iRowCount = System.Convert.ToInt32(Session["RowCount"]);
            if (iRowCount > 0)
            {
                grdBranch.AllowPaging = true;
                grdBranch.PageSize = iRowCount;
            }
            else
            {
                grdBranch.AllowPaging = false;
            }
        }

        // Load the XML file access file for a user
        XmlTextReader  reader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        // Without this, whitespace between elements would become nodes with non-null values and
        // appear as blank entries in lbNodes.
        reader.WhitespaceHandling = WhitespaceHandling.None;
        // A null resolver stops external resources referenced by the file from being fetched.
        reader.XmlResolver = null;

        XmlDocument  root = new XmlDocument ();
        // The file name is the login id plus RoleAccess.XML, so login abc reads
        // treeimgs\abcRoleAccess.XML; the reader is closed once the document is loaded.
        root.Load(reader);
        reader.Close();

        // Point to the root of the file
        XmlNode  node = root.DocumentElement;
        // Add all the items in access file to the Listbox
        AddWithChildren(node, 1);

        //Enable/Disable Menus
        foreach (ListItem li in lbNodes.Items)
        {
            // ListItem.ToString returns the item text, which must match these strings exactly; an
            // entry enables the matching export button, and other entries are ignored.
            switch (li.ToString())
            {
                case "Branch - ExportToExcel":
                    this.Export.Enabled = true;
                    break;
                case "Branch - ExportToText":
                    this.Text.Enabled = true;
                    break;
                default:
                    break;
            }

        }
    }

    /// <summary>
    /// Walks the tree depth-first from the node it is given and adds every visited node whose Value
    /// is non-null to lbNodes; element nodes have a null Value, so &lt;Menu&gt;Branch -
    /// ExportToExcel&lt;/Menu&gt; adds only the text Branch - ExportToExcel.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        XmlNode  child;

        string tab = new string(' ', 2 * intLevel);
        string strNodeText = xnod.Value;
        switch (strNodeText)
        {
            case null:
                break;
            default:
                strNodeText = strNodeText;
                lbNodes.Items.Add(strNodeText);
                break;
        }

        // Recursion continues only through element nodes, so text and other leaf nodes end the
        // walk on their branch.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attribs = xnod.Attributes;
            for (int i = 0; i < attribs.Count; i++)
            {
                XmlNode  attrib = attribs.Item(i);
            }
            if (xnod.HasChildNodes ==  true )
            {
                for (child = xnod.FirstChild; child != null; child = child.NextSibling)
                    AddWithChildren(child, intLevel + 1);
            }
        }
    }


    #endregion
    #region Web Form Designer generated code

    //----------------------------------------
    // OnInit
    //----------------------------------------
    // Purpose: Raises the Init event to initialize the Web Forms page
    // Parameters: EventArgs object
    // Returns: none
    //-----------------------------------------
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // Handlers, including the Load handler for Page_Load, are attached before the base Init is
        // raised, so they are in place for the rest of the page life cycle.
        base.OnInit(e);
    }


    //------------------------------------
    // InitializeComponent
    //------------------------------------
    // Purpose: to initialize the component
    // Parameters: None
    // Returns: Nothing
    //-------------------------------------

    //this is the Event Dispatch Table (EDT)
    //provide mapping from a given object to Event Handler
    private void InitializeComponent()
    {

        this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.grdBranch.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grdBranch_ItemCommand);
        this.grdBranch.SelectedIndexChanged += new System.EventHandler(this.grdBranch_SelectedIndexChanged);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
    #region Event Handlers

    //---------------------------
    // btnSearch_Click Event
    //---------------------------
    // Purpose: On Search Button Click event search the branch details and bind to the data grid
    // Parameters: The object sending the event, and the EventArgs
    // Returns: None
    //---------------------------

    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        // These session strings record how far the handler got; ErrorPosition is overwritten after
        // binding.
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before binding of the Branch DataGrid()";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

            // Old filter text is dropped so the export header cannot show criteria from an earlier
            // search.
            Session.Remove("BranchCriteria");
            
            // A new result set can have fewer pages, so paging restarts at the first page and the
            // stored index is reset to match.
            grdBranch.CurrentPageIndex = 0;
            Session["BranchCurrentPgIndex"] = 0;

            // Search1 returns an empty DataSet when the query fails with an OdbcException, so
            // binding still runs.
            DataSet ds = Search1(connectionString,txtName.Text.Trim(),txtAlias.Text.Trim(), strAreaId);

            grdBranch.DataSource = ds;

            grdBranch.DataBind();  // Binding the datagrid with Data Set

            //Store the filter condition to sesion for exporting to Excel\Text
            cmGen.GetFilterString(txtName.Text.Trim(), txtAlias.Text.Trim(), "BranchCriteria");
            // Shown after each search so the current page can later be refreshed against the same
            // criteria.
            btnSelectedRecord.Visible = true;

            Session["ErrorPosition"] = "After binding of the Branch DataGrid()";
            // The navigator and export buttons appear only when the bound page has rows; the
            // DataSet is then stored in Session["ds"] for paging and export.
            if (grdBranch.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // Adding the Data Set to session variable for Pagination
            Session["ds"] = ds;
        }

        catch (OdbcException ex)
        {
            // Only ODBC failures are logged here; other exceptions leave the handler.
            exp.WriteToLog("Branch btnSearch_Click Function", ex.ToString());
        }
    }

    //---------------------------------------
    // btnReset_Click
    //---------------------------------------
    // Purpose: On Reset Button Click event reset the controls to default value
    // Parameters: The object sending the event, and the EventArgs
    // Returns:  None
    //----------------------------------------
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        //Reset ALL the Text Box and the combo box in the search page to default(Blank) values.
        txtName.Text = "";
        txtAlias.Text = "";
        // Binding a null source empties the grid.
        grdBranch.DataSource = null;
        grdBranch.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }

    //---------------------------------------
    // navigatorSetting
    //---------------------------------------
    // Purpose: to set visibility of control
    // Parameters: bool
    // Returns:  None
    //----------------------------------------

    private void navigatorSetting(bool bVal)
    {
        // The three navigators and both export buttons are always shown or hidden together.
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }
    //-----------------------END-----------------------------


    //---------------------------------------
    // dgLeftNav_Command
    //---------------------------------------
    // Purpose: Active Left Navigator for rec
    // Parameters: The object sending the event, and the CommandEventArgs
    // Returns:  None
    //----------------------------------------
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // The command argument is the target page index; the grid rebinds from the DataSet cached
        // by the last search.
        grdBranch.CurrentPageIndex = System.Convert.ToInt32(e.CommandArgument);
        grdBranch.DataSource = Session["ds"];

        grdBranch.DataBind();

        //Navigator properties
        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;

        PageCount = System.Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);

        // Pages is the page count times the rows on the page just shown, so 3 pages with 10 rows
        // shown gives 30, while the last page with 4 rows gives 12; btnSelectedRecord_Click
        // compares this value with a fresh row count.
        Session["Pages"] = PageCount * Oldds;
    }
    //-----------------------END-----------------------------

    //---------------------------------------
    // dgCenterNav_Command
    //---------------------------------------
    // Purpose: Active Center Navigator for rec
    // Parameters: The object sending the event, and the CommandEventArgs
    // Returns:  None
    //----------------------------------------
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same steps as dgLeftNav_Command, so the three navigators leave the same session state.
        grdBranch.CurrentPageIndex = System.Convert.ToInt32(e.CommandArgument);
        grdBranch.DataSource = Session["ds"];

        grdBranch.DataBind();

        //Navigator properties
        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;

        PageCount = System.Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = PageCount * Oldds;
    }
    //-----------------------END-----------------------------

    //---------------------------------------
    // dgRightNav_Command
    //---------------------------------------
    // Purpose: Active Right Navigator for rec
    // Parameters: The object sending the event, and the CommandEventArgs
    // Returns:  None
    //----------------------------------------
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same steps as dgLeftNav_Command.
        grdBranch.CurrentPageIndex = System.Convert.ToInt32(e.CommandArgument);
        grdBranch.DataSource = Session["ds"];

        grdBranch.DataBind();

        //Navigator properties
        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;

        PageCount = System.Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);

        Session["Pages"] = PageCount * Oldds;

    }
    //-----------------------END-----------------------------

    //---------------------------------------
    // grdBranch_ItemCommand
    //---------------------------------------
    // Purpose: clicking on Edit(Link button) for a item
    // Parameters: The object sending the event, and the CommandEventArgs
    // Returns:  None
    //----------------------------------------
    private void grdBranch_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        string popupcommand;
        // The item's command argument becomes the ID, so 7 gives AddNew.aspx?Group=BRANCH&ID=7.
        popupcommand = "AddNew.aspx?Group=" + "BRANCH" + "&" + "ID=" + e.CommandArgument;
        string clientscript;
        clientscript = "<Script language=javascript>" + "mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');" + "mywin.location.href='" + popupcommand + "';" + "mywin.focus();";
        clientscript = clientscript + "</script>";
        // Response.Write during the handler puts the script ahead of the rendered page markup, so
        // the popup opens as the page loads.
        Response.Write(clientscript);
    }
    //-----------------------END-----------------------------

    //---------------------------------------
    // Export_Click
    //---------------------------------------
    // Purpose: exporting the search result to excel
    // Parameters: The object sending the event, and the EventArgs
    // Returns:  None
    //----------------------------------------
    private void Export_Click(object sender, System.EventArgs e)
    {
        string strHeaderText = "";
        string fileName = string.Empty;
        string serverPath = string.Empty;
        string openScript = string.Empty;

        // The name joins the user name, BranchMaster and the current time in yyyyMMMddhhmmss form,
        // and the file is placed next to the page.
        fileName = (Session["UserName"] + "_" + "BranchMaster" + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls");
        serverPath = Server.MapPath(fileName);

        // An existing file with the same name is removed so AppendText below starts with an empty
        // file.
        if (File.Exists(serverPath))
        {
            File.Delete(serverPath);
        }

        StringWriter sw = new StringWriter();
        HtmlTextWriter htw = new HtmlTextWriter(sw);

        // The header is built from the company name setting, this page's heading, the saved filter
        // text and the DataSet cached by the last search.
        strHeaderText = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(Path.GetFileName(Request.Path),1), (string)Session["BranchCriteria"], "", "", ((DataSet)Session["ds"]), true, true);
        // AppendText creates the file because it was removed above.
        StreamWriter SW = File.AppendText(serverPath);
        SW.WriteLine(strHeaderText);
        SW.Close();


        // Convert.ToBoolean accepts the strings True and False.
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

        if (IsExcel == true)
        {
            // The save step runs only when the session flag is true; otherwise the written text
            // stays as is.
            cmGen.SaveAsExcel(serverPath);
        }

        // The file name is relative, so the browser opens it from the page's own folder, where
        // MapPath saved it.
        openScript = "<script language=JavaScript>window.open('" + fileName + "','BranchMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // Place the Script directly on the Client Side
        if (this.ClientScript.IsStartupScriptRegistered("clientScript") == false)
            this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", openScript);
   }
    //----------------Export------------------
    //---------------------------------------
    // Search1
    //---------------------------------------
    // Purpose: searching the branches based on the search criteria
    // Parameters:
    // Returns:  DataSet 
    //----------------------------------------
    public DataSet Search1(string connectionString, string Name, string Alias, string strAreaId)
    {

        // Created before the try, so a failed query still returns an empty DataSet instead of
        // null.
        DataSet ds = new DataSet();

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
           
            // Every search is limited to BRANCH rows; clauses below are appended to this base
            // text.
            string SqlStr = "select distinct Id,Name,Alias from subgroupmaster where GroupId='BRANCH'";
            List<string> likeValues = new List<string>();

            HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";

            // A value containing % is used as its own LIKE pattern, e.g. Del% matches names
            // starting with Del; a value without % is wrapped as %Del% for a contains match, and
            // an empty value adds no clause.
            if ((Name.Contains("%")) && (Alias == ""))
            {
                SqlStr = SqlStr + "and ( subgroupmaster.Name like ?)";
                likeValues.Add(Name);
            }

            if ((Name.Contains("%") == false) && (Alias == "") && (Name != ""))
            {
                SqlStr = SqlStr + "and ( subgroupmaster.Name like ?)";
                likeValues.Add("%" + Name + "%");
            }

            // The same rules apply to Alias when Name is empty; with both fields empty no clause
            // is added and all branch rows are returned.
            if ((Name == "") && (Alias.Contains("%")))
            {
                SqlStr = SqlStr + " and ( Alias like ?)";
                likeValues.Add(Alias);
            }

            if ((Alias.Contains("%") == false) && (Name == "") && (Alias != ""))
            {
                SqlStr = SqlStr + " and ( Alias like ?)";
                likeValues.Add("%" + Alias + "%");
            }

            // When both fields are filled, they are used as written only if both contain %;
            // otherwise both are wrapped, so Del% with N gives %Del%% and %N%.
            if ((Name != "") && (Alias != ""))
            {
                if ((Name.Contains("%")) && (Alias.Contains("%")))
                {
                    SqlStr = SqlStr + "and ( subgroupmaster.Name like ?)";
                    likeValues.Add(Name);
                    SqlStr = SqlStr + " and ( Alias like ?)";
                    likeValues.Add(Alias);
                }
                else
                {
                    SqlStr = SqlStr + "and ( subgroupmaster.Name like ?";
                    likeValues.Add("%" + Name + "%");
                    SqlStr = SqlStr + " and Alias like ?)";
                    likeValues.Add("%" + Alias + "%");
                }
            }

            HttpContext.Current.Session["ErrorPosition"] = "After If Function";

            // Results are always sorted by branch name.
            SqlStr = SqlStr + " ORDER BY subgroupmaster.Name";

            conn = new OdbcConnection(connectionString);
            conn.Open();


            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";

            da = new OdbcDataAdapter(SqlStr, conn);
            // ODBC binds ? markers by position, not by name, so parameters must be added in the
            // same order the clauses were appended.
            foreach (string likeValue in likeValues)
            {
                da.SelectCommand.Parameters.AddWithValue("?", likeValue);
            }
            // A timeout of 0 makes the command wait without limit.
            da.SelectCommand.CommandTimeout = 0;
            // Fill opens nothing here because the connection is already open, so the finally block
            // below is what closes it.
            da.Fill(ds, "subgroupmaster");
            
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Branch Class, Search Function", ex.ToString());
        }

        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        return ds;

    }
    //----------------Search1------------------


    //---------------------------------------
    // Text_Click
    //---------------------------------------
    // Purpose: exporting the search result to Text
    // Parameters: The object sending the event, and the EventArgs
    // Returns:  None
    //----------------------------------------
    private void Text_Click(object sender, System.EventArgs e)
    {
       
        string FileName;
        string Title;
        string Extension;

        // The text export uses a fixed file name, and the content-disposition header makes the
        // browser download it as an attachment.
        FileName = "BranchMaster" + ".txt";
        Title = "Branch Master";
        Extension = "text";
        Export ws = new Export();

        Response.Clear();

        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";

        Response.ContentType = "application/vnd." + Extension;

        string strExport = "";


        //To Get as a string
        strExport = ws.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], Title, "", "", "", ((DataSet)Session["ds"]), true, true);

        //To Set into Response Stream
        Response.Write(strExport);

        // Ending the response stops the page markup from being appended to the downloaded text.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }
    //-----------------Text------------------



    //---------------------------------------
    // btnSelectedRecord_Click Event
    //---------------------------------------
    // Purpose: On Selected Record Button Click event search the branch details and bind to the data grid on the current page
    // Parameters: The object sending the event, and the EventArgs
    // Returns: None
    //---------------------------------------
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        // These error-location strings are the same as in btnSearch_Click.
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before binding of the Branch DataGrid()";

        try
        {
         

            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        
            // Uses Branch.Search rather than Search1, with the same criteria and area id.
            DataSet ds = branch.Search(connectionString,txtName.Text.Trim(),txtAlias.Text.Trim(), strAreaId);
            
            grdBranch.DataSource = ds;

            // The fresh row count is stored and read back along with the paging state saved by the
            // search and navigator handlers; missing values convert to 0.
            Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;

            int iRecCount = Convert.ToInt32(Session["SessiondsSELECT"]);  //total no of data in ds
            int pgIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
            int iRowCount = Convert.ToInt32(Session["RowCount"]);
            int pgCnt = Convert.ToInt32(Session["BranchPgCount"]);
           
            // Index of the last page in the previous result.
            int prevPgIndex = pgCnt-1;
         
            int remainder;
            // RowCount 0 means paging is off, and this guard avoids a division by zero in the
            // modulus.
            if (iRowCount == 0)
                remainder = 0;
            else
                remainder = iRecCount % iRowCount; //to get the modulas value
            
            

            // Pages figure stored by the last navigator command, compared below with the fresh row
            // count.
            int OldRecCount = Convert.ToInt32(Session["Pages"]);

            // Fewer rows than a page holds fit on one page, so the first page is shown.
            if (iRecCount < iRowCount)
            {
                grdBranch.CurrentPageIndex = 0;
                grdBranch.DataBind();
            }
            else
            {
                // If the user was before the last page, that page still exists and is shown again.
                if (pgIndex < prevPgIndex)
                {
                    grdBranch.CurrentPageIndex =
                    Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                    grdBranch.DataBind();
                }
                else
                {
                    // On the last page with a row count that divides evenly, a deleted row may
                    // have emptied that page: with 10 rows per page, 20 rows and stored index 2,
                    // the index steps back to 1.
                    if (remainder == 0)
                    {
                        int tmpPgCount = pgIndex - 1;
                        // On the first page there is no earlier page to step back to.
                        if (tmpPgCount < 0)
                        {
                            grdBranch.CurrentPageIndex =
                            Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                            grdBranch.DataBind();
                        }
                        else
                        {
                            // If the row count equals the stored Pages figure, e.g. 2 full pages
                            // of 10 against 20 rows, the current page is still full and is kept.
                            if (iRecCount == OldRecCount)
                            {
                                grdBranch.CurrentPageIndex = pgIndex;
                                grdBranch.DataBind();
                                Session["BranchCurrentPgIndex"] =
                                                    grdBranch.CurrentPageIndex;
                            }
                            else
                            {
                                // Otherwise the last page is treated as emptied and the previous
                                // page is shown; the new index is saved for the next refresh.
                                grdBranch.CurrentPageIndex = pgIndex - 1;
                                grdBranch.DataBind();
                                Session["BranchCurrentPgIndex"] =
                                                grdBranch.CurrentPageIndex;
                            }

                        }
                    }
                    else
                    {
                        // A non-zero remainder means the last page still has rows, so the stored
                        // index stays valid.
                        grdBranch.CurrentPageIndex =
                        Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                        grdBranch.DataBind();
                    }
                }
            } //Else Condition Recount
            // As in btnSearch_Click, the navigator and export buttons follow whether the bound
            // page has rows.
            if (grdBranch.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            // Stored under both keys so paging and both exports use the refreshed data.
            Session["dsBranch"] = ds;
            Session["ds"] = Session["dsBranch"];

        }
            

        catch (OdbcException ex)
        {
            exp.WriteToLog("Branch btnSelectedRecord_Click Function", ex.ToString());
        }
    }
    //-----------------END OF FUNCTION-----------------------------

    //---------------------------------------
    // grdBranch_SelectedIndexChanged
    //---------------------------------------
    // Purpose: Grid Item selected Event
    // Parameters: The object sending the event, and the EventArgs
    // Returns:  None
    //----------------------------------------
    private void grdBranch_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }
    protected void btnSearch_Click1(object sender, EventArgs e)
    {

    }
    #endregion
}
