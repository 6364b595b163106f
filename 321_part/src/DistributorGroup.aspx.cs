/*
 * Searches distributor groups by name and alias through brands.Search with the DISTRIBUTORGROUP
 * category, and shows the "subgroupmaster" table in a pageable grid. The page size comes from
 * Session["RowCount"]. Page_Load flattens a per-login role-access XML file into lbNodes and
 * enables the export buttons whose entries appear there. Every page change re-runs the search. The
 * navigator handlers save the page index, page count and a row product in session, and
 * btnSelectedRecord_Click uses them to choose a page after re-querying. The last result is cached
 * in Session["ds"] for the Excel and text exports.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;

public partial class DistributorGroup : System.Web.UI.Page
{
    String connectionString;
    /// <summary>
    /// Used only as temporaries in the navigator handlers.
    /// </summary>
    private int Oldds;
    private int PageCount;
    Brands brands = new Brands();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    string strLoginId;

    private void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        int newDataSet;
        if (!IsPostBack)
        {
            navigatorsetting(false);
            // A missing or zero RowCount converts to 0, which turns paging off; any positive value
            // becomes the page size.
            newDataSet = Convert.ToInt32(Session["RowCount"]);
            if (newDataSet > 0)
            {
                dgDistributorGroup.AllowPaging = true;
                dgDistributorGroup.PageSize = newDataSet;
            }
            else
            {
                dgDistributorGroup.AllowPaging = false;
            }
        }
        XmlTextReader reader;
        // The file name is built from the login id under treeimgs. Setting XmlResolver to null
        // stops external entities and DTDs from being resolved while loading.
        reader = new XmlTextReader(Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(reader);
        reader.Close();
        XmlNode xRoot = doc.DocumentElement;                     // Set XmlNode and call AddWithChildren Fun
        AddWithChildren(xRoot, 1);
        // ListItem.ToString returns the item text, so the match is on the exact strings below.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case "DistributorGroup - ExportToExcel":

                    this.Export.Enabled = true;

                    break;
                case "DistributorGroup - ExportToText":

                    this.Text.Enabled = true;

                    break;
            }
        }
    }
    /// <summary>
    /// Depth-first walk that adds the Value of every node that has one. Element nodes have a null
    /// Value, so it is their text children that land in lbNodes. For example,
    /// &lt;x&gt;DistributorGroup - ExportToExcel&lt;/x&gt; adds that string. Attributes are not
    /// added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string indent = new string(' ', 2 * intLevel);
        string name = xnod.Value;
        if (name != null)
        {
            this.lbNodes.Items.Add(name);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap mapAttrs = xnod.Attributes;
            foreach (XmlNode xatt in mapAttrs)
            {
            }
            if (xnod.HasChildNodes)
                for (XmlNode xsub = xnod.FirstChild; xsub != null; xsub = xsub.NextSibling)
                    AddWithChildren(xsub, intLevel + 1);
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        // Handlers are attached before base.OnInit, so the Load handler is registered before the
        // Load event fires.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgDistributorGroup.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDistributorGroup_ItemCommand);
        this.dgDistributorGroup.PageIndexChanged += new DataGridPageChangedEventHandler(dgDISTRIBUTORGROUP_PageIndexChanged);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    private void dgDistributorGroup_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // Only the "Add" command is handled. It opens AddNew.aspx in a popup with the row's
        // CommandArgument as ID.
        if (e.CommandName == "Add")
        {
            string sbURL;
            sbURL = "AddNew.aspx?Group=DISTRIBUTORGROUP&ID=" + e.CommandArgument;
            string scriptString;
            scriptString = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + sbURL + "';mywin.focus();</script>";
            Response.Write(scriptString);
        }
    }
    public void navigatorsetting(bool Value)
    {
        // The navigators and both export buttons are always shown or hidden together.
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        this.Export.Visible = Value;
        this.Text.Visible = Value;
    }
    #endregion

    private void btSearch_Click(object sender, System.EventArgs e)
    {

        // A new search starts at the first page, since the new filter may give fewer pages.
        dgDistributorGroup.CurrentPageIndex = 0;
        Search();
        btnSelectedRecord.Visible = true;
    }
    /// <summary>
    /// Queries the database again on every call, using whatever is in the text boxes right now.
    /// This includes paging calls, so text edited without pressing Search still applies.
    /// </summary>
    public void Search()
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        string DistributorGroup;
        string Alias;
        string newCatg;

        DistributorGroup = txtDistributorGroup.Text;
        Alias = txtAlias.Text;
        newCatg = "DISTRIBUTORGROUP";

        DataSet ds;

        ds = brands.Search(connectionString, DistributorGroup, Alias, newCatg);

        dgDistributorGroup.DataSource = ds.Tables["subgroupmaster"];
        dgDistributorGroup.DataBind();
        if (dgDistributorGroup.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        // The export handlers read this cached DataSet instead of querying again.
        Session["ds"] = ds;

    }
    private void dgDISTRIBUTORGROUP_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        dgDistributorGroup.CurrentPageIndex = e.NewPageIndex;
        this.Search();
    }

    private void btReset_Click(object sender, System.EventArgs e)
    {

        txtAlias.Text = "";
        txtDistributorGroup.Text = "";
        dgDistributorGroup.DataSource = null;
        dgDistributorGroup.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // CommandArgument must be a boxed Int32, or the cast throws. Pages is the page count times
        // the rows shown on this page. For example, 3 pages showing 10 rows gives 30, and the last
        // page showing 4 rows gives 12.
        dgDistributorGroup.CurrentPageIndex = ((Int32)e.CommandArgument);
        this.Search();
        Session["DistGroupPgIndex"] = dgDistributorGroup.CurrentPageIndex;
        Session["DistGroupPgCount"] = dgDistributorGroup.PageCount;
        Session["OldDataSet"] = dgDistributorGroup.Items.Count;
        PageCount = Convert.ToInt32(Session["DistGroupPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same sequence as DataGridNavigator1_Command.
        dgDistributorGroup.CurrentPageIndex = ((Int32)e.CommandArgument);
        this.Search();
        Session["DistGroupPgIndex"] = dgDistributorGroup.CurrentPageIndex;
        Session["DistGroupPgCount"] = dgDistributorGroup.PageCount;
        Session["OldDataSet"] = dgDistributorGroup.Items.Count;
        PageCount = Convert.ToInt32(Session["DistGroupPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same sequence as DataGridNavigator1_Command.
        dgDistributorGroup.CurrentPageIndex = ((Int32)e.CommandArgument);
        this.Search();
        Session["DistGroupPgIndex"] = dgDistributorGroup.CurrentPageIndex;
        Session["DistGroupPgCount"] = dgDistributorGroup.PageCount;
        Session["OldDataSet"] = dgDistributorGroup.Items.Count;
        PageCount = Convert.ToInt32(Session["DistGroupPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        DataSet ds;
        ds = (DataSet)Session["ds"];
        string strData = "";
        String exc = string.Empty;
        String comp = string.Empty;
        // The name joins the user name and a timestamp in which hh is the 12-hour hour. The file
        // is written in the temp folder, and any file already there with that name is deleted
        // first.
        exc = (string)Session["UserName"] + "_DistributorGroupMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        comp = Path.Combine(Path.GetTempPath(), exc);
        if (File.Exists(comp))
        {
            File.Delete(comp);
        }
        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        strData = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), "", "", "", ds, true, true);
        StreamWriter w1 = File.AppendText(comp);
        w1.WriteLine(@strData);
        w1.Close();
        // Session["IsExcel"] must be present; if it is true, the written file is converted in
        // place before it is sent.
        bool strExport = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (strExport)
        {
            objGen.SaveAsExcel(comp);
        }
        // The bytes are read into memory so the temp file can be deleted before the download is
        // written. Response.End then ends the request.
        byte[] fileData = File.ReadAllBytes(comp);
        File.Delete(comp);
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + exc);
        Response.Charset = "";
        Response.ContentType = "application/vnd.ms-excel";
        Response.BinaryWrite(fileData);
        Response.End();
    }


    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFName = "DISTRIBUTORGROUP.txt";
        string fileformat = "Distributor Group";
        string strExt = "text";
        Export exp = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strExt;
        string strData = "";
        // Builds the text export from the cached Session["ds"] and sends it as the
        // DISTRIBUTORGROUP.txt attachment.
        strData = exp.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], fileformat, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strData);
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Re-runs the search, then picks a page so the grid stays near the page last chosen with a
    /// navigator, even if the result shrank.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];

        string DistributorGroup;
        string Alias;
        string newCatg;

        DistributorGroup = txtDistributorGroup.Text;
        Alias = txtAlias.Text;
        newCatg = "DISTRIBUTORGROUP";

        DataSet ds;

        ds = brands.Search(connectionString, DistributorGroup, Alias, newCatg);

        dgDistributorGroup.DataSource = ds.Tables["subgroupmaster"];

        Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;

        int ssSelect = Convert.ToInt32(Session["SessiondsSELECT"]);

        //Index of the currant page index
        int PgeInd = Convert.ToInt32(Session["DistGroupPgIndex"]);
        //No of row of the particular record display 
        int newDS = Convert.ToInt32(Session["RowCount"]);
        //Total PageCount or No of pages to display the DataSet
        int PgeCnt = Convert.ToInt32(Session["DistGroupPgCount"]);

        //Decreasing of the page b'z PageIndex starts from 0 and If he PageCount is 
        //2 than PageIndex = 0, 1 so we decreas the count of the page
        int Pgs = PgeCnt - 1;

        //This division shows the number of row index that are in the last page of the selected page
        //b'z which page is currantly display on web page
        int s;
        if (newDS == 0)
        {
            s = 0;
        }
        else
        {
            // Example: RowCount 10 and 25 rows give s = 5.
            s = ssSelect % newDS;
        }
        int P = Convert.ToInt32(Session["Pages"]);
        //If Selecterecords are lees than fix reacord in the row of page than the first index wil 
        //display
        if (ssSelect < newDS)
        {
            dgDistributorGroup.CurrentPageIndex = 0;
            dgDistributorGroup.DataBind();
        }
        //if index of the current page is less than twice than these records will display 
        //and else only when indexing is eual of currant page index is decreased by one
        else if (PgeInd < Pgs)
        {
            dgDistributorGroup.CurrentPageIndex = Convert.ToInt32(Session["DistGroupPgIndex"]);
            dgDistributorGroup.DataBind();
        }
        else if (s == 0)
        {
            int pd = PgeInd - 1;
            if (pd < 0)
            {
                dgDistributorGroup.CurrentPageIndex = Convert.ToInt32(Session["DistGroupPgIndex"]);
                dgDistributorGroup.DataBind();
            }
            else
            {
                if (ssSelect == P)
                {
                    dgDistributorGroup.CurrentPageIndex = PgeInd;
                    dgDistributorGroup.DataBind();
                    Session["DistGroupPgIndex"] = dgDistributorGroup.CurrentPageIndex;

                }
                else
                {
                    dgDistributorGroup.CurrentPageIndex = PgeInd - 1;
                    dgDistributorGroup.DataBind();
                    Session["DistGroupPgIndex"] = dgDistributorGroup.CurrentPageIndex;
                }
            }
        }
        else
        {
            dgDistributorGroup.CurrentPageIndex = Convert.ToInt32(Session["DistGroupPgIndex"]);
            dgDistributorGroup.DataBind();
        }
        // The navigators and exports are shown only when the chosen page has rows.
        if (dgDistributorGroup.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        // Refreshes the cache so exports match the re-queried result.
        Session["ds"] = ds;
    }

    protected void btSearch_Click1(object sender, EventArgs e)
    {

    }
}
