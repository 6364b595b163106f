/*
 * Searches the subgroupmaster rows whose GroupId is BRANCH by name and alias, shows them in a
 * paged grid, and exports the result as an Excel-style file or a text download. Page_Load reads
 * the login and area ids from session, sets grid paging from Session["RowCount"] on the first
 * request, and enables the export buttons when the per-user role XML lists the matching entries. A
 * search caches its DataSet in Session["ds"], which the three navigators rebind when paging and
 * both exports read. The navigators also save the page index and page count in session, and
 * btnSelectedRecord_Click uses them after re-querying to keep the user on a page that still
 * exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Configuration;
using Excel = Microsoft.Office.Interop.Excel;
using System.Xml;


/// <summary>
/// Summary description for Branch.
/// </summary>
public class frmBranch : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected Label lblName;
    protected TextBox txtName;
    protected Label lblAlias;
    protected TextBox txtAlias;
    protected Button btnSearch;
    protected Button btnReset;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid grdBranch;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    /// <summary>
    /// branch supplies the Search used by btnSelectedRecord_Click; exp writes error logs and builds
    /// the Excel markup; cmGen builds the filter text and page heading and converts the saved file.
    /// </summary>
    Branch branch = new Branch();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    protected void Page_Load(object sender, System.EventArgs e)
    {
        //Put user code to initialize the page here
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        // Fields do not survive between requests, so these session values are read again on every
        // request, including postbacks.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        // Paging is configured only on the first request and kept in view state afterwards.
        if (this.Page.IsPostBack == false)
        {
            this.navigatorSetting(false);
            int iRowCount;
            // A missing RowCount converts to 0 and turns paging off; for example, RowCount 20
            // shows 20 rows per page.
            iRowCount = Convert.ToInt32(Session["RowCount"]);
            if (iRowCount > 0)
            {
                this.grdBranch.AllowPaging = true;
                this.grdBranch.PageSize = iRowCount;
            }
            else
            {
                this.grdBranch.AllowPaging = false;
            }

        }

        // The file is chosen per login id, so login "abc" reads treeimgs\abcRoleAccess.XML; this
        // runs on postbacks as well.
        XmlTextReader r = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));

        r.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(r);
        r.Close();
        XmlNode xnod = doc.DocumentElement;
        this.AddWithChildren(xnod, 1);

        // Each listed node text is compared exactly, so an export button is enabled only by these
        // two strings.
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
    /// Walks the XML depth first, adding to lbNodes the Value of each node that has one; elements
    /// have a null Value, so only their text content ends up in the list.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        string strPad = new String(' ', 2 * intLevel);
        string strValue = xnod.Value;
        if (strValue != null)
        {
            lbNodes.Items.Add(strValue);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap mapAttr = xnod.Attributes;
            foreach (XmlNode xnodAttr in mapAttr)
            {
            }
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnod2 = xnod.FirstChild; xnod2 != null; xnod2 = xnod2.NextSibling)
                {
                    this.AddWithChildren(xnod2, intLevel + 1);
                }
            }
        }


    }
    /// <summary>
    /// InitializeComponent must run before base.OnInit so the Page_Load handler is attached before
    /// the Load event fires.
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
    /// <summary>
    /// PageCount and Oldds are recomputed from session in each navigator handler; conn and da are
    /// reused by Search1.
    /// </summary>
    private int PageCount;
    private int Oldds;
    string connectionString;
    string strLoginId;
    string strAreaId;
    private OdbcConnection conn;
    private OdbcCommand cmd;
    private OdbcDataReader rdr;
    private OdbcDataAdapter da;
    private void btnSearch_Click(object sender, System.EventArgs e)
    {
        // These session entries record how far the handler got, for error reporting.
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before binding of the Branch DataGrid()";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // The previous search's criteria are dropped before the filter text is rebuilt under
            // the same key that Export_Click reads.
            Session.Remove("BranchCriteria");
            // Resetting to page 0 keeps a new, possibly shorter result set from opening on a page
            // beyond its end.
            grdBranch.CurrentPageIndex = 0;
            DataSet ds = Search1(connectionString, txtName.Text.Trim(), txtAlias.Text.Trim(), strAreaId);
            grdBranch.DataSource = ds;
            grdBranch.DataBind();
            cmGen.GetFilterString(txtName.Text.Trim(), txtAlias.Text.Trim(), "BranchCriteria");
            btnSelectedRecord.Visible = true;
            Session["ErrorPosition"] = "After binding of the Branch DataGrid()";
            // Navigators and export buttons appear only when the bound page has rows.
            if (grdBranch.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);

            // The cached DataSet is what paging and both exports use, so they show this search
            // until the next one.
            Session["ds"] = ds;//Session Added
        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("Branch btnSearch_Click Function", odbcEx.ToString());
        }
    }
    /// <summary>
    /// Clears the inputs and grid and hides every result-dependent control; Session["ds"] is left
    /// as it was.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtName.Text = "";
        txtAlias.Text = "";
        grdBranch.DataSource = null;
        grdBranch.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;



    }
    /// <summary>
    /// Shows or hides the three navigators and both export buttons together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    /// <summary>
    /// Changes page by rebinding the cached Session["ds"] without querying again, using the command
    /// argument as the page index. Session["Pages"] becomes page count times the rows on the
    /// current page; for example, 3 pages with 1 row on the last page gives 3 there, and 30 on a
    /// full page of 10.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        grdBranch.CurrentPageIndex = (int)e.CommandArgument;
        grdBranch.DataSource = Session["ds"];
        grdBranch.DataBind();
        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;
        PageCount = Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as dgLeftNav_Command, so btnSelectedRecord_Click sees the same session values
    /// whichever navigator was used.
    /// </summary>
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        grdBranch.CurrentPageIndex = (int)e.CommandArgument;
        grdBranch.DataSource = Session["ds"];
        grdBranch.DataBind();
        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;
        PageCount = Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as the other two navigator handlers.
    /// </summary>
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        grdBranch.CurrentPageIndex = (int)e.CommandArgument;
        grdBranch.DataSource = Session["ds"];
        grdBranch.DataBind();
        Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
        Session["BranchPgCount"] = grdBranch.PageCount;
        Session["OldDataSet"] = grdBranch.Items.Count;
        PageCount = Convert.ToInt32(Session["BranchPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Writes a script that opens AddNew.aspx in a small popup for the clicked row, passing
    /// Group=BRANCH and the row's command argument as ID.
    /// </summary>
    private void grdBranch_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {

        string path = "AddNew.aspx?Group=BRANCH&ID=" + e.CommandArgument;
        string s = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + path + "';mywin.focus();</script>";
        Response.Write(s);

    }
    private void Export_Click(object sender, System.EventArgs e)
    {
        string gMessage = "";
        string strFname = string.Empty;
        string strPath = string.Empty;
        string con = string.Empty;
        // The file name joins the session user name, "_BranchMaster_" and the current time
        // formatted to the second, and the file is placed next to the page through MapPath.
        strFname = (string)Session["UserName"] + "_BranchMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strPath = Server.MapPath(strFname);
        // File.AppendText would add to an existing file, so any file of the same name is deleted
        // first.
        if (File.Exists(strPath)) { File.Delete(strPath); }
        System.IO.StringWriter tw = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter hw = new HtmlTextWriter(tw);

        // Builds the export from the company name, this page's heading, the saved search criteria
        // and the cached result set.
        gMessage = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["BranchCriteria"], "", "", (DataSet)Session["ds"], true, true);
        StreamWriter w = File.AppendText(strPath);
        w.WriteLine(gMessage); w.Close();

        // Session["IsExcel"] must be set, because ToString is called on it before conversion.
        bool bIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (bIsExcel == true)
        {
            cmGen.SaveAsExcel(strPath);
        }

        con = "<script language=JavaScript>window.open('" + strFname + "','BranchMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script that opens the saved file in a new window is registered only once per request
        // under the key "clientScript".
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", con);
        }
    }
    /// <summary>
    /// Builds a parameterised query on the name and alias filters, fills the "subgroupmaster" table
    /// and returns the DataSet, which is empty or partial when an OdbcException is logged.
    /// </summary>
    public DataSet Search1(string connectionString, string Name, string Alias, string strAreaId)
    {
        DataSet oDS = new DataSet();
        try
        {
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Brands Class, Search Function";
            string strSelect = "select distinct Id,Name,Alias from subgroupmaster where GroupId='BRANCH'";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before If Condition";
            List<string> likeValues = new List<string>();
            // The & operators evaluate both sides, and the five cases below are mutually
            // exclusive, so at most one filter shape is added.
            if (Name.Contains("%") & Alias == "")
            {
                strSelect = strSelect + "and ( subgroupmaster.Name like ?)";
                likeValues.Add(Name);
            }
            // A name without % matches anywhere: "del" becomes "%del%".
            if (Name.Contains("%") == false & Alias == "" & Name != "")
            {
                strSelect = strSelect + "and ( subgroupmaster.Name like ?)";
                likeValues.Add("%" + Name + "%");
            }
            // An alias containing % is used as the user's own pattern, unchanged.
            if (Name == "" & Alias.Contains("%"))
            {
                strSelect = strSelect + " and ( Alias like ?)";
                likeValues.Add(Alias);
            }
            if (Alias.Contains("%") == false & Name == "" & Alias != "")
            {
                strSelect = strSelect + " and ( Alias like ?)";
                likeValues.Add("%" + Alias + "%");
            }
            // Both patterns are kept as typed only when both contain %; otherwise both are
            // wrapped, so Name "de%" with Alias "x" becomes "%de%%" and "%x%".
            if (Name != "" & Alias != "")
            {
                if (Name.Contains("%") == true & Alias.Contains("%") == true)
                {
                    strSelect = strSelect + "and ( subgroupmaster.Name like ?)";
                    likeValues.Add(Name);
                    strSelect = strSelect + " and ( Alias like ?)";
                    likeValues.Add(Alias);
                }
                else
                {
                    strSelect = strSelect + "and ( subgroupmaster.Name like ?";
                    likeValues.Add("%" + Name + "%");
                    strSelect = strSelect + " and Alias like ?)";
                    likeValues.Add("%" + Alias + "%");
                }
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After If Function";
            strSelect = strSelect + " ORDER BY subgroupmaster.Name";
            conn = new OdbcConnection(connectionString);
            conn.Open();
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            da = new OdbcDataAdapter(strSelect, conn);
            // A timeout of 0 lets the query run without a time limit.
            da.SelectCommand.CommandTimeout = 0;
            // ODBC parameters are positional, so values must be added in the same order as the ?
            // placeholders were appended above.
            foreach (string likeValue in likeValues)
            {
                da.SelectCommand.Parameters.AddWithValue("?", likeValue);
            }
            da.Fill(oDS, "subgroupmaster");
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For SubGroupMaster";
        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("Branch Class, Search Function", odbcEx.ToString());
        }
        finally
        {
            // The connection is closed whether the fill succeeded or failed.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return oDS;
    }
    /// <summary>
    /// Sends the text export of the cached result set as a BranchMaster.txt attachment, replacing
    /// the page output; Response.End stops the rest of the page from rendering.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string fileName = "BranchMaster.txt";
        string strPageHeader = "Branch Master";
        string sType = "text";

        Export export = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + sType;
        string Message = "";
        Message = export.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strPageHeader, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(Message);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }
    /// <summary>
    /// Re-runs the search through branch.Search and chooses a page index from the saved paging
    /// state, keeping the user near the page they were on.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in Branch.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before binding of the Branch DataGrid()";
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            DataSet ds = branch.Search(connectionString, txtName.Text.Trim(), txtAlias.Text.Trim(), strAreaId);
            grdBranch.DataSource = ds;
            // myds is the new row count, o the saved page index, p the rows per page, q the saved
            // page count and myq its last index.
            Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;
            int myds = Convert.ToInt32(Session["SessiondsSELECT"]);
            int o = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
            int p = Convert.ToInt32(Session["RowCount"]);
            int q = Convert.ToInt32(Session["BranchPgCount"]);
            int myq = q - 1;
            int modvalue;
            // With no page size the remainder is set to 0 rather than dividing by zero.
            if (p == 0)
            {
                modvalue = 0;
            }
            else
            {
                modvalue = myds % p;
            }

            int page = Convert.ToInt32(Session["Pages"]);
            // Fewer rows than one page means only page 0 exists.
            if (myds < p)
            {
                grdBranch.CurrentPageIndex = 0;
                grdBranch.DataBind();
            }
            else if (o < myq)
            {
                grdBranch.CurrentPageIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                grdBranch.DataBind();
            }
            else if (modvalue == 0)
            {
                int y = o - 1;
                // On page 0 there is no earlier page to step back to.
                if (y < 0)
                {
                    grdBranch.CurrentPageIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                    grdBranch.DataBind();
                }
                else if (myds == page)
                {
                    grdBranch.CurrentPageIndex = o;
                    grdBranch.DataBind();
                    Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
                }
                else
                {
                    grdBranch.CurrentPageIndex = o - 1;
                    grdBranch.DataBind();
                    Session["BranchCurrentPgIndex"] = grdBranch.CurrentPageIndex;
                }
            }
            else
            {
                grdBranch.CurrentPageIndex = Convert.ToInt32(Session["BranchCurrentPgIndex"]);
                grdBranch.DataBind();
            }

            if (grdBranch.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);

            // A second query stores its result under "dsBranch"; Session["ds"], which paging and
            // exports read, is not updated here.
            Session["dsBranch"] = branch.Search(connectionString, txtName.Text.Trim(), txtAlias.Text.Trim(), strAreaId);
        }
        catch (OdbcException odbcEx)
        {
            exp.WriteToLog("Branch btnSelectedRecord_Click Function", odbcEx.ToString());
        }
    }
    /// <summary>
    /// Has no body, so selecting a grid row does nothing here.
    /// </summary>
    private void grdBranch_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Has no body and is not attached in InitializeComponent.
    /// </summary>
    protected void btnSearch_Click1(object sender, EventArgs e)
    {

    }
}
