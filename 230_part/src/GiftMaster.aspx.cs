/*
 * Searches gift names in the GIFTMASTER table over ODBC and shows the matches in a paged grid.
 * Search is the single query path: the search button, the three pager controls and the
 * selected-record button all call it, and it stores the filled DataSet in Session["ds"], which
 * both exports and the selected-record handler read back. The pager handlers also record the page
 * index, page count and row figures in session, and the selected-record handler uses those figures
 * to pick which page to show. On every request, Page_Load enables the two export buttons if the
 * per-login role XML grants them.
 */
using System;
using Smile.net;
using System.Xml;

public partial class GiftMaster : System.Web.UI.Page
{
    Brands brands = new Brands();

    private GenClass objGen = new GenClass();
    Export exp = new Export();
    private string strConn;
    /// <summary>
    /// Oldds and PageCount are set only by the pager handlers, and only to compute
    /// Session["Pages"].
    /// </summary>
    private int Oldds;
    private int PageCount;
    private string strLoginId;

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // The script disables the button to block a second click. A disabled button no longer
        // submits itself, so the postback is fired explicitly through GetPostBackEventReference.
        // The same pattern is applied to the next three buttons.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, ""));

        this.Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.Export, ""));

        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, ""));

        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, ""));
        

        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        // The login id comes from session and is used below to build the role file name.
        strLoginId = (string)(Session["LoginId"]);
        if (this.IsPostBack == false)
        {
            navigatorsetting(false);
            // A missing Session["RowCount"] converts to 0, which turns paging off. Any positive
            // value becomes the grid's page size.
            int pagecount = System.Convert.ToInt32(Session["RowCount"]);
            if (pagecount > 0)
            {
                dgGiftMaster.AllowPaging = true;
                dgGiftMaster.PageSize = pagecount;
            }
            else
            {
                dgGiftMaster.AllowPaging = false;
            }
        }

        // The role file is read on every request, postbacks included, from
        // "treeimgs\<LoginId>RoleAccess.XML". Setting XmlResolver to null stops external resources
        // from being resolved while it loads.
        XmlTextReader xtr = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xtr.WhitespaceHandling = WhitespaceHandling.None;
        xtr.XmlResolver = null;

        XmlDocument xd = new XmlDocument();
        xd.Load(xtr);
        xtr.Close();

        XmlNode xnod = xd.DocumentElement;
        AddWithChildren(xnod, 1);
        foreach (System.Web.UI.WebControls.ListItem item in lbNodes.Items)
        {
            // Items are matched by exact text, so only these two strings enable the Excel and text
            // exports.
            switch (item.ToString())
            {
                case ("GiftMaster - ExportToExcel"):
                    this.Export.Enabled = true;
                    break;
                case ("GiftMaster - ExportToText"):
                    Text.Enabled = true;
                    break;
            }
        }
    }


    /// <summary>
    /// Walks the XML tree depth-first and adds every node that has a Value to lbNodes. Element
    /// nodes have a null Value, so only their text-bearing children are added. Attributes are not
    /// child nodes and are never visited.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string child;
        child = xnod.Value;
        if (child != null)
        {
            lbNodes.Items.Add(child);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            // Check for Child Elements
            if (xnod.HasChildNodes)
                for (XmlNode xndChild = xnod.FirstChild; xndChild != null; xndChild = xndChild.NextSibling)
                {
                    AddWithChildren(xndChild, intLevel + 1);
                }
        }
    }

    /// <summary>
    /// The three pager controls and both export buttons are shown or hidden together, so export is
    /// only offered while the grid has rows.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        dgLeftNav.Visible = Value;
        dgCenterNav.Visible = Value;
        dgRightNav.Visible = Value;
        this.Export.Visible = Value;
        Text.Visible = Value;
    }

    private void btSearch_Click(object sender, System.EventArgs e)
    {
        // The grid returns to page 0 before the new query, so a result with fewer pages never
        // opens on an out-of-range index.
        dgGiftMaster.CurrentPageIndex = 0;
        Session["DivPgIndex"] = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// The query depends on txtName. An empty box lists every gift. Text that contains % is used as
    /// the LIKE pattern as typed. Any other text gets % appended for a prefix match, so "Pen"
    /// becomes "Pen%" and matches both "Pen" and "Pencil". The grid binds at its current
    /// CurrentPageIndex, which callers set first.
    /// </summary>
    public void Search()
    {
        Session.Remove("GiftMasterCriteria");
        string strsql = "";
        string strFilter = null;
        if (txtName.Text == "")
        {
            strsql = "SELECT ID, GIFTNAME FROM GIFTMASTER ORDER by GIFTNAME";
        }
        else if (txtName.Text.Contains("%"))
        {
            // ODBC parameters are positional: the value added below fills the ? placeholder, and
            // the "@GIFTNAME" name is only a label.
            strsql = "SELECT ID, GIFTNAME FROM GIFTMASTER WHERE GIFTNAME LIKE ? ORDER by GIFTNAME";
            strFilter = txtName.Text;
        }
        else
        {
            strsql = "SELECT ID, GIFTNAME FROM GIFTMASTER WHERE GIFTNAME LIKE ? ORDER by GIFTNAME";
            strFilter = txtName.Text + "%";
        }

        System.Data.Odbc.OdbcConnection myConnection;
        myConnection = new System.Data.Odbc.OdbcConnection(strConn);
        try
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            System.Data.Odbc.OdbcDataAdapter da = new System.Data.Odbc.OdbcDataAdapter(strsql, myConnection);
            if (strFilter != null)
            {
                da.SelectCommand.Parameters.AddWithValue("@GIFTNAME", strFilter);
            }
            myConnection.Open();

            // A CommandTimeout of 0 removes the time limit on the query.
            da.SelectCommand.CommandTimeout = 0;

            da.Fill(ds);
            dgGiftMaster.DataSource = ds;
            // With paging on, the grid binds only the rows of the current page, so Items.Count
            // below is that page's row count, not the total.
            dgGiftMaster.DataBind();

            objGen.GetFilterString(txtName.Text, "", "GiftMasterCriteria");

            // The full result set is cached here for the exports and for btnSelectedRecord_Click.
            Session["ds"] = ds;
            if (dgGiftMaster.Items.Count != 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog("GiftMaster.aspx.cs:In btnSearch_Click Function", exc.ToString());
        }
        finally
        {
            // The connection is closed only if Open succeeded.
            if (myConnection.State == System.Data.ConnectionState.Open)
            {
                myConnection.Close();
            }
        }

    }


    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        dgGiftMaster.DataSource = null;
        dgGiftMaster.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }

    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int, or this cast throws. Search then rebinds the grid
        // at the chosen page.
        dgGiftMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["DivPgIndex"] = this.dgGiftMaster.CurrentPageIndex;
        Session["DivPgCount"] = this.dgGiftMaster.PageCount;
        Session["OldDataSet"] = this.dgGiftMaster.Items.Count;
        PageCount = Convert.ToInt32(Session["DivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the rows on the current page. Three pages with 10 rows on
        // the current one gives 30; on a last page of 4 rows it gives 12.
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same steps as dgLeftNav_Command.
        dgGiftMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["DivPgIndex"] = this.dgGiftMaster.CurrentPageIndex;
        Session["DivPgCount"] = this.dgGiftMaster.PageCount;
        Session["OldDataSet"] = this.dgGiftMaster.Items.Count;
        PageCount = Convert.ToInt32(Session["DivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same steps as dgLeftNav_Command.
        dgGiftMaster.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["DivPgIndex"] = this.dgGiftMaster.CurrentPageIndex;
        Session["DivPgCount"] = this.dgGiftMaster.PageCount;
        Session["OldDataSet"] = this.dgGiftMaster.Items.Count;
        PageCount = Convert.ToInt32(Session["DivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        Export exp = new Export();
        string strScript = "";
        string tmpFileName = string.Empty;
        string printFileName = string.Empty;
        String NewFile;


        // The file name joins the user name, "GiftMaster" and a timestamp of the form
        // yyyyMMMddhhmmss. MMM is the month abbreviation and hh is a 12-hour clock.
        tmpFileName = (string)(Session["UserName"]) + "GiftMaster" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        NewFile = Server.MapPath(tmpFileName);
        // Delete the file if it exists.
        if (System.IO.File.Exists(NewFile))
        {
            // Any existing file with this name is deleted, so AppendText below starts an empty
            // file.
            System.IO.File.Delete(NewFile);
        }

        strScript = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["DivisionCriteria"], "", "", (System.Data.DataSet)Session["ds"], true, true);
        

        System.IO.StreamWriter oWriter = System.IO.File.AppendText(NewFile);
        oWriter.WriteLine(strScript);
        oWriter.Close();

        // Session["IsExcel"] must be set, because ToString on a missing entry throws.
        bool blnExcelofficefound = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (blnExcelofficefound == true)
            objGen.SaveAsExcel(NewFile);

        // The generated file is opened in a new browser window through its relative name. The
        // script is registered only once per response.
        printFileName = "<script language=JavaScript>window.open('" + tmpFileName + "','GiftMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", printFileName);
        }

    }

    private void Text_Click(object sender, System.EventArgs e)
    {

        string fileName = "GiftMaster.txt";
        string printHeading = "GiftMaster";
        string Type;
        Type = "text";
        Export exp = new Export();

        Response.Clear();
        // The text export goes out as a file attachment in this response instead of a rendered
        // page.
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + Type;
        string strScript = "";
        strScript = exp.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], printHeading, "", "", "", (System.Data.DataSet)Session["ds"], true, true);

        Response.Write(strScript);
        // Response.End stops the rest of the page from running after the text is written.
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");

    }

    string connectionString;

    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        #region"Save Selected Record Index"

        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        // Search runs first at the grid's current page index, refreshing the grid and
        // Session["ds"].
        Search();
        System.Data.DataSet dsRecord = (System.Data.DataSet)Session["ds"];
        this.dgGiftMaster.DataSource = dsRecord.Tables[0];
        Session["SessiondsSELECT"] = dsRecord.Tables[0].Rows.Count;
        int dsCount = Convert.ToInt32(Session["SessiondsSELECT"]);
        int DivPgIndex = Convert.ToInt32(Session["DivPgIndex"]);
        int Rowcount = Convert.ToInt32(Session["RowCount"]);
        int DivPgCount = Convert.ToInt32(Session["DivPgCount"]);
        int NewPageCount = DivPgCount - 1;
        int LstpgRcount;
        if (Rowcount == 0)
        {
            LstpgRcount = 0;
        }
        else
        {
            // LstpgRcount is the row count of a partial last page. With 25 rows and a page size of
            // 10 it is 5; with 30 rows it is 0. The Rowcount check above avoids a modulo by zero.
            LstpgRcount = dsCount % Rowcount;
        }

        int pages = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than one page means there is a single page, so index 0 is used.
        if (dsCount < Rowcount)
        {
            this.dgGiftMaster.CurrentPageIndex = 0;
            this.dgGiftMaster.DataBind();
        }
        else
        {
            // Any page before the last one recorded by the pager is shown again unchanged.
            if (DivPgIndex < NewPageCount)
            {
                this.dgGiftMaster.CurrentPageIndex = Convert.ToInt32(Session["DivPgIndex"]);
                this.dgGiftMaster.DataBind();
            }
            else if (LstpgRcount == 0)
            {
                int NewDivPgIndex = DivPgIndex - 1;
                if (NewDivPgIndex < 0)
                {
                    this.dgGiftMaster.CurrentPageIndex = Convert.ToInt32(Session["DivPgIndex"]);
                    this.dgGiftMaster.DataBind();
                }
                else
                {
                    // Pages equal to the record count means the last page is still full, so the
                    // index stays. Example: 3 pages of 10 give Pages 30, and 30 records keep index
                    // 2. If the count drops to 20, the old last page no longer exists and the
                    // index moves back to 1.
                    if (dsCount == pages)
                    {
                        this.dgGiftMaster.CurrentPageIndex = DivPgIndex;
                        this.dgGiftMaster.DataBind();
                        Session["DivPgIndex"] = this.dgGiftMaster.CurrentPageIndex;
                    }
                    else
                    {
                        this.dgGiftMaster.CurrentPageIndex = DivPgIndex - 1;
                        this.dgGiftMaster.DataBind();
                        Session["DivPgIndex"] = this.dgGiftMaster.CurrentPageIndex;
                    }

                }
            }
            else
            {
                this.dgGiftMaster.CurrentPageIndex = Convert.ToInt32(Session["DivPgIndex"]);
                this.dgGiftMaster.DataBind();
            }
        }
        if (dgGiftMaster.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // The full result set is stored back so later exports use it.
        Session["ds"] = dsRecord;
        #endregion
    }

    #region Web Form Designer generated code
    /// <summary>
    /// The event handlers are wired before base.OnInit runs.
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
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
    }
    #endregion

}
