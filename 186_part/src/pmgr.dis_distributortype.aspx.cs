/*
 * Searches distributor type master records by name and alias. Results come from Brands.Search with
 * type "DISTRIBUTORTYPE", and the "subgroupmaster" table is bound to a grid whose page size comes
 * from Session["RowCount"]. The DataSet is kept in Session["ds"] for the Excel and text exports.
 * On every request the page reads a per-login XML role file, flattens its text into lbNodes, and
 * enables an export button only when its matching entry appears. The navigator handlers rerun the
 * search and store page index, page count and a row-based total in session, and
 * btnSelectedRecord_Click uses these to choose which page to show after a fresh search.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

public partial class DistributorType : System.Web.UI.Page
{
    private Brands brands = new Brands();
    private Export exp = new Export();
    GenClass objGen = new GenClass();
    private string connectionString;
    /// <summary>
    /// Scratch values used only to compute Session["Pages"] in the navigator handlers.
    /// </summary>
    int Oldds;
    int PageCount;
    string strLoginId;
    private void Page_Load(object sender, System.EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        
        if (!IsPostBack)
        {
            navigatorsetting(false);
            // A missing or zero Session["RowCount"] turns paging off, so every row shows on one
            // page.
            int ipageCnt = Convert.ToInt32(Session["RowCount"]);
            if (ipageCnt > 0)
            {
                dgDistributorType.AllowPaging = true;
                dgDistributorType.PageSize = ipageCnt;
            }
            else
            {
                dgDistributorType.AllowPaging = false;
            }
        }
        #region Grid permission

        // The role file is treeimgs\<login>RoleAccess.XML under the site root, read on every
        // request including postbacks; a missing file makes Load throw.
        System.Xml.XmlTextReader textReader = new System.Xml.XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        textReader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
        // With no resolver, external DTDs and entities referenced by the file are not fetched.
        textReader.XmlResolver = null;
        System.Xml.XmlDocument xdnav = new System.Xml.XmlDocument();
        xdnav.Load(textReader);
        textReader.Close();
        System.Xml.XmlNode xnav = xdnav.DocumentElement;
        AddWithChildren(xnav, 1);

        // Each entry is compared as exact text, so the buttons stay in their markup state unless
        // the role file holds exactly these strings.
        foreach (System.Web.UI.WebControls.ListItem lb in lbNodes.Items)
        {
            switch (lb.ToString())
            {

                case "DistributorType - ExportToExcel":
                    {
                        Export.Enabled = true;
                        break;
                    }
                case "DistributorType - ExportToText":
                    {
                        Text.Enabled = true;
                        break;
                    }
            }
        }
        #endregion


    }
    #region Access rights from XML
    /// <summary>
    /// Walks the tree depth-first and adds each node's non-null Value to lbNodes; element nodes
    /// have a null Value, so only their text, comment or CDATA content is listed.
    /// </summary>
    private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
    {
        String strIndent = new string(' ', 2 * intLevel);
        string strNode = xnod.Value;
        if (strNode != null)
        {
            lbNodes.Items.Add(strNode);
        }
        if (xnod.NodeType == System.Xml.XmlNodeType.Element)
        {
            System.Xml.XmlNamedNodeMap map = xnod.Attributes;
            foreach (System.Xml.XmlNode nod in map)
            {
                System.Xml.XmlNode attr = (System.Xml.XmlNode)nod;
            }
            if (xnod.HasChildNodes)
            {
                for (System.Xml.XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);

                }
            }
        }
    }
    #endregion

    #region  Web Form Designer generated code
    /// <summary>
    /// Handlers are attached before base.OnInit so they are in place for the rest of the page
    /// lifecycle.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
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
        this.dgDistributorType.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDistributorGroup_ItemCommand);
        this.dgDistributorType.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgDISTRIBUTORGROUP_PageIndexChanged);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion
    /// <summary>
    /// The "Add" command opens AddNew.aspx in a popup for the DISTRIBUTORTYPE group, passing the
    /// row's command argument as ID.
    /// </summary>
    private void dgDistributorGroup_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Add")
        {
            String strB;
            String href;
            href = "AddNew.aspx?Group=DISTRIBUTORTYPE&ID=" + e.CommandArgument;
            strB = "<Script language=javascript>mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');mywin.location.href='" + href + "';mywin.focus();</script>";
            Response.Write(strB);
        }
    }
    /// <summary>
    /// The three navigators and both export buttons are shown or hidden together.
    /// </summary>
    public void navigatorsetting(Boolean Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        Export.Visible = Value;
        this.Text.Visible = Value;
    }

    /// <summary>
    /// Starting at page 0 keeps an old page index from exceeding the new result's page count; the
    /// index and count are saved for btnSelectedRecord_Click.
    /// </summary>
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        dgDistributorType.CurrentPageIndex = 0;
        Search();
        Session["DistTypePgIndex"] = dgDistributorType.CurrentPageIndex;
        Session["DistTypePgCount"] = dgDistributorType.PageCount;
        btnSelectedRecord.Visible = true;
    }
    /// <summary>
    /// Reads the filter boxes on each call, so paging reruns the query with whatever text the boxes
    /// hold at that moment.
    /// </summary>
    public void Search()
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string name = txtDistributorType.Text;
        string alias = txtAlias.Text;
        string type = "DISTRIBUTORTYPE";
        DataSet ds = brands.Search(connectionString, name, alias, type);
        dgDistributorType.DataSource = ds.Tables["subgroupmaster"];
        dgDistributorType.DataBind();
        if (dgDistributorType.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // Replaces the DataSet that both exports read.
        Session["ds"] = ds;
    }

    /// <summary>
    /// Reruns the full search for the new page instead of reusing Session["ds"].
    /// </summary>
    private void dgDISTRIBUTORGROUP_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        dgDistributorType.CurrentPageIndex = e.NewPageIndex;
        Search();
    }
    /// <summary>
    /// Clears the filters and grid and hides the navigators, exports and the selected-record
    /// button.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtAlias.Text = "";
        txtDistributorType.Text = "";
        dgDistributorType.DataSource = null;
        dgDistributorType.DataBind();
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
    }
    /// <summary>
    /// Also stores Session["Pages"] as page count times rows on the current page: three pages with
    /// ten rows shown give 30, and the last page holding four rows gives 12.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        dgDistributorType.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["DistTypePgIndex"] = dgDistributorType.CurrentPageIndex;
        Session["DistTypePgCount"] = dgDistributorType.PageCount;
        Session["OldDataSet"] = dgDistributorType.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;


    }

    /// <summary>
    /// Same paging and session bookkeeping as DataGridNavigator1_Command.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgDistributorType.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["DistTypePgIndex"] = dgDistributorType.CurrentPageIndex;
        Session["DistTypePgCount"] = dgDistributorType.PageCount;
        Session["OldDataSet"] = dgDistributorType.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same paging and session bookkeeping as DataGridNavigator1_Command.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgDistributorType.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["DistTypePgIndex"] = dgDistributorType.CurrentPageIndex;
        Session["DistTypePgCount"] = dgDistributorType.PageCount;
        Session["OldDataSet"] = dgDistributorType.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Writes Session["ds"] to a timestamped .xls file titled from the page heading, optionally
    /// converts it with SaveAsExcel, and opens it in a popup.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        string strExport1 = "";
        string fileName = string.Empty;
        string linkScript = string.Empty;
        string strdownload = string.Empty;
        fileName = (string)Session["UserName"] + "_DistributorGroupMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        strdownload = Server.MapPath(fileName);
        // Deleting first makes AppendText below start a fresh file rather than extend an old one.
        if (System.IO.File.Exists(strdownload))
        {
            System.IO.File.Delete(strdownload);
        }
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        strExport1 = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);
        System.IO.StreamWriter sw;
        sw = System.IO.File.AppendText(strdownload);
        sw.WriteLine(strExport1);
        sw.Close();
        Boolean ViewExcelCriteria;
        ViewExcelCriteria = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (ViewExcelCriteria == true)
        {
            objGen.SaveAsExcel(strdownload);
        }
        linkScript = "<script language=JavaScript>window.open('" + fileName + "','DistributorGroupMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", linkScript);
        }
    }

    /// <summary>
    /// Sends the cached DataSet as a text attachment named DISTRIBUTORTYPE.txt.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string FileName = "DISTRIBUTORTYPE.txt";
        string strHead = "Distributor Type";
        string type = "text";
        Export Drug = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + type;
        string strExport;
        strExport = Drug.Export_To_Text(System.Configuration.ConfigurationSettings.AppSettings["CompName"], strHead, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strExport);
        // Response.End stops the request here, so only the text export reaches the client.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }
    /// <summary>
    /// Reruns the search and chooses a page from the stored index, page count, Session["RowCount"]
    /// and Session["Pages"] so the grid does not point at a page that no longer exists.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string name = txtDistributorType.Text;
        string alias = txtAlias.Text;
        string type = "DISTRIBUTORTYPE";
        DataSet ds = brands.Search(connectionString, name, alias, type);


        dgDistributorType.DataSource = ds.Tables["subgroupmaster"];


        Session["SessiondsSELECT"] = ds.Tables["subgroupmaster"].Rows.Count;

        int ikk = Convert.ToInt32(Session["SessiondsSELECT"]);

        int ipgIndex = Convert.ToInt32(Session["DistTypePgIndex"]);
        int ipgSize = Convert.ToInt32(Session["RowCount"]);
        int ipgCount = Convert.ToInt32(Session["DistTypePgCount"]);
        int ipgCountSelect = ipgCount - 1;

        int i;
        if (ipgSize == 0)
        {
            i = 0;
        }
        else
        {
            // Zero means the rows fill whole pages exactly; a zero page size is forced to zero
            // here to avoid dividing by zero.
            i = ikk % ipgSize;
        }

        // Set only by the navigator handlers, so it is zero or an earlier value if no navigator
        // was used.
        int iRev = Convert.ToInt32(Session["Pages"]);

        // All rows fit on one page, so the first page is shown.
        if (ikk < ipgSize)
        {

            dgDistributorType.CurrentPageIndex = 0;

            dgDistributorType.DataBind();
        }
        else if (ipgIndex < ipgCountSelect)
        {
            dgDistributorType.CurrentPageIndex = Convert.ToInt32(Session["DistTypePgIndex"]);

            dgDistributorType.DataBind();
        }
        else if (i == 0)
        {
            int ichk1 = ipgIndex - 1;

            if (ichk1 < 0)
            {
                dgDistributorType.CurrentPageIndex = Convert.ToInt32(Session["DistTypePgIndex"]);

                dgDistributorType.DataBind();

            }
            else if (ikk == iRev)
            {
                dgDistributorType.CurrentPageIndex = (ipgIndex);
                dgDistributorType.DataBind();
                Session["DistTypePgIndex"] = dgDistributorType.CurrentPageIndex;
            }
            else
            {
                dgDistributorType.CurrentPageIndex = (ipgIndex - 1);
                dgDistributorType.DataBind();
                Session["DistTypePgIndex"] = dgDistributorType.CurrentPageIndex;
            }
        }
        else
        {
            dgDistributorType.CurrentPageIndex = Convert.ToInt32(Session["DistTypePgIndex"]);

            dgDistributorType.DataBind();
        }

        if (dgDistributorType.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }

        Session["ds"] = ds;
    }
    protected void btSearch_Click1(object sender, EventArgs e)
    {

    }
}
