/*
 * Searches distributor-type records and shows them in a paged grid, gating the two export buttons
 * by the user's role-access XML. Each search calls brands.Search with the two text boxes and the
 * fixed key "DISTRIBUTORTYPE". It binds the "subgroupmaster" table to the grid and caches the
 * whole DataSet in Session["ds"], which both exports read, so a search must run before exporting.
 * The navigator handlers store the page index, page count and row count in session.
 * btnSelectedRecord_Click later reads those values to choose a page after re-querying.
 */
using System;
using System.IO;
using System.Configuration;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;

public partial class DistributorType : System.Web.UI.Page
{
    private Brands brands = new Brands();
    private Export exp = new Export();
    private GenClass objGen = new GenClass();
       
    private string connectionString;
    /// <summary>
    /// Oldds and PageCount hold the current page's row count and the page count, read back from
    /// session only to compute Session["Pages"].
    /// </summary>
    private int Oldds;
    private int PageCount;
    private string strLoginId;
    private void Page_Load(object sender, System.EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        if (!IsPostBack)
        {
            navigatorsetting(false);
            // Session["RowCount"] is the page size. A missing value converts to 0, and 0 or less
            // turns paging off so every row shows on one page.
            int intpage = Convert.ToInt32(Session["RowCount"]);
            if (intpage > 0)
            {
                dgDistributorType.AllowPaging = true;
                dgDistributorType.PageSize = intpage;
            }
            else
            {
                dgDistributorType.AllowPaging = false;
            }
        }

        // This runs on every request, postbacks included, and reads the per-user file named after
        // the login id under treeimgs.
        XmlTextReader reader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;

        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        reader.Close();

        XmlNode ThisNode = doc.DocumentElement;

        // Starts the depth-first walk at level 1 from the root element, filling lbNodes before the
        // permission check below.
        AddWithChildren(ThisNode, 1);


        // Matching is on the exact item text. Only these two entries switch buttons on, and
        // nothing here switches them off.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case "DistributorType - ExportToExcel":
                    this.Export.Enabled = true;
                    break;
                case "DistributorType - ExportToText":
                    this.Text.Enabled = true;
                    break;


            }
        }




    }

    /// <summary>
    /// Walks the XML tree in document order and adds every node that has a non-null Value to
    /// lbNodes. Element nodes have a null Value and attributes are not added, so only text-like
    /// content lands in the list. For example, &lt;r&gt;&lt;p&gt;X&lt;/p&gt;&lt;/r&gt; adds just
    /// "X".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string sIndent = new string(' ', 2 * intLevel);
        XmlNode xnodWorking;
        string Nodevalue = xnod.Value;
        if (Nodevalue != null)
        {
            Nodevalue = Nodevalue;
            lbNodes.Items.Add(Nodevalue);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap mapAttributes = xnod.Attributes;
            foreach (XmlNode xnodAttribute in mapAttributes)
            {
            }
            if (xnod.HasChildNodes)
            {
                xnodWorking = xnod.FirstChild;
                // Visits children through FirstChild and NextSibling, recursing one level deeper
                // for each child.
                while (xnodWorking != null)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                    xnodWorking = xnodWorking.NextSibling;
                }
            }
        }
    }

    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        // InitializeComponent runs before base.OnInit, so the Load and click handlers are attached
        // before those events fire.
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
        this.dgDistributorType.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgDistributorGroup_ItemCommand);
        this.dgDistributorType.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.dgDISTRIBUTORGROUP_PageIndexChanged);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Only the "Add" command does anything. It writes an inline script that opens a small AddNew
    /// popup for this group, passing the row's CommandArgument as the ID.
    /// </summary>
    private void dgDistributorGroup_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Add")
        {
            string s = "AddNew.aspx?Group=DISTRIBUTORTYPE&ID=" + e.CommandArgument;
            string clientScript1;
            clientScript1 = "<Script language=javascript>";
            clientScript1 = clientScript1 + "mywin=window.open('','AddNew','status=no,scrollbars=1,width=400,height=175,left=270,top=220');";
            clientScript1 = clientScript1 + "mywin.location.href='" + s + "';";
            clientScript1 = clientScript1 + "mywin.focus();";
            clientScript1 = clientScript1 + "</script>";
            Response.Write(clientScript1);
        }
    }


    /// <summary>
    /// Navigators and both export buttons are always shown or hidden together.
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
        // Resets to the first page because a new filter can return fewer pages than the old index.
        // DataGrid rejects an out-of-range CurrentPageIndex when it binds.
        dgDistributorType.CurrentPageIndex = 0;
        Search();
        this.btnSelectedRecord.Visible = true;
    }
    /// <summary>
    /// Re-queries the database on every call, including page changes, instead of reusing the cached
    /// DataSet.
    /// </summary>
    public void Search()
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string sWhere1 = txtDistributorType.Text;
        string sWhere2 = txtAlias.Text;
        string sWhere3 = "DISTRIBUTORTYPE";
        DataSet sds = brands.Search(connectionString, sWhere1, sWhere2, sWhere3);
        dgDistributorType.DataSource = sds.Tables["subgroupmaster"];
        dgDistributorType.DataBind();
        // Items.Count counts only rows on the current page, so any non-empty page shows the
        // navigators.
        if (dgDistributorType.Items.Count != 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
        // This is overwritten on each search and is the data both export handlers write out.
        Session["ds"] = sds;
    }
    private void dgDISTRIBUTORGROUP_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        dgDistributorType.CurrentPageIndex = e.NewPageIndex;
        Search();
    }

    private void btReset_Click(object sender, System.EventArgs e)
    {
        txtAlias.Text = "";
        txtDistributorType.Text = "";
        // Binding null empties the grid without a query.
        dgDistributorType.DataSource = null;
        dgDistributorType.DataBind();
        navigatorsetting(false);
        this.btnSelectedRecord.Visible = false;
    }
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // CommandArgument must be a boxed int or the cast throws. The index is set before Search
        // so the bind uses it.
        dgDistributorType.CurrentPageIndex = (int)e.CommandArgument;
        Search();

        Session["DistTypePgIndex"] = dgDistributorType.CurrentPageIndex;
        Session["DistTypePgCount"] = dgDistributorType.PageCount;
        Session["OldDataSet"] = dgDistributorType.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTypePgCount"]);

        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is page count times rows on the shown page. With 3 pages of 10 it is 30 on a full
        // page, but 12 if the shown last page holds 4 rows.
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Does the same as navigator 1, so btnSelectedRecord_Click sees the same session keys
        // whichever navigator was used.
        dgDistributorType.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["DistTypePgIndex"] = dgDistributorType.CurrentPageIndex;
        Session["DistTypePgCount"] = dgDistributorType.PageCount;
        Session["OldDataSet"] = dgDistributorType.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Does the same as navigator 1.
        dgDistributorType.CurrentPageIndex = (int)e.CommandArgument;
        Search();
        Session["DistTypePgIndex"] = dgDistributorType.CurrentPageIndex;
        Session["DistTypePgCount"] = dgDistributorType.PageCount;
        Session["OldDataSet"] = dgDistributorType.Items.Count;
        PageCount = Convert.ToInt32(Session["DistTypePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        string popUp, strTable = "";
        string fil = string.Empty;
        string path = string.Empty;
        string script = string.Empty;
        // The file name combines the session user name with a timestamp formatted as
        // yyyyMMMddhhmmss and is resolved relative to this page.
        fil = (string)Session["UserName"] + "_DistributorGroupMaster_" + Convert.ToString(System.DateTime.Parse((System.DateTime.Now).ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        path = Server.MapPath(fil);
        // Deletes any existing file first because File.AppendText would otherwise append to it.
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        System.IO.StringWriter stwritter = new System.IO.StringWriter();
        HtmlTextWriter htmlWritter = new HtmlTextWriter(stwritter);
        // Builds the export text from the cached Session["ds"] and the page heading looked up by
        // this page's file name.
        strTable = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGen.getPageHeading(Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["ds"], true, true);

        StreamWriter objWriter = File.AppendText(path);
        objWriter.WriteLine(strTable);
        objWriter.Close();
        // Session["IsExcel"] must hold a bool string. A missing value makes ToString throw, and
        // text that is not a bool makes Convert.ToBoolean throw.
        bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel == true)
        {
            objGen.SaveAsExcel(path);
        }
        popUp = "<script language=JavaScript>window.open('" + fil + "','DistributorGroupMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The fixed key means the popup script is registered at most once per request.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {

            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popUp);
        }

    }
    private void Text_Click(object sender, System.EventArgs e)
    {


        string FileName = "DISTRIBUTORTYPE.txt";
        string Header = "Distributor Type";

        string moduleName = "text";
        Export objReport = new Export();
        // Clears buffered page output and sends the text as an attachment named
        // DISTRIBUTORTYPE.txt.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + moduleName;

        string text = "";
        text = objReport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], Header, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(text);

        // Response.End stops page processing here, so nothing after the written text is rendered.
        Response.End();
        this.Export.Attributes.Add("onclick", "self.close()");
    }

    /// <summary>
    /// Re-runs the current search and picks a page index from the session values that the
    /// navigators stored.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string sWhere1 = txtDistributorType.Text;
        string sWhere2 = txtAlias.Text;
        string sWhere3 = "DISTRIBUTORTYPE";
        DataSet sds = brands.Search(connectionString, sWhere1, sWhere2, sWhere3);
        dgDistributorType.DataSource = sds.Tables["subgroupmaster"];

        Session["SessiondsSELECT"] = sds.Tables["subgroupmaster"].Rows.Count;
        int SesdsCount = Convert.ToInt32(Session["SessiondsSELECT"]);
        int CurrentIndex = Convert.ToInt32(Session["DistTypePgIndex"]);
        int rowsCount = Convert.ToInt32(Session["RowCount"]);
        int PagCount = Convert.ToInt32(Session["DistTypePgCount"]);
        int CompPagCount = PagCount - 1;
        int remainder;
        // A page size of 0 forces remainder to 0 so the modulo below never divides by zero.
        if (rowsCount == 0)
        {
            rowsCount = 0;
            remainder = 0;
        }
        else
            remainder = SesdsCount % rowsCount;

        int Pages = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than a page means a single page, so index 0 is used.
        if (SesdsCount < rowsCount)
        {
            dgDistributorType.CurrentPageIndex = 0;
            dgDistributorType.DataBind();
        }
        else
            if (CurrentIndex < CompPagCount)
        {
            dgDistributorType.CurrentPageIndex = Convert.ToInt32(Session["DistTypePgIndex"]);
            dgDistributorType.DataBind();
        }
        else
                if (remainder == 0)
        {
            int compCurrIndexZero = CurrentIndex - 1;
            if (compCurrIndexZero < 0)
            {
                dgDistributorType.CurrentPageIndex = Convert.ToInt32(Session["DistTypePgIndex"]);
                dgDistributorType.DataBind();
            }
            else
                    if (SesdsCount == Pages)
            {
                dgDistributorType.CurrentPageIndex = CurrentIndex;
                dgDistributorType.DataBind();
                Session["DistTypePgIndex"] = dgDistributorType.CurrentPageIndex;
            }
            else
            {
                dgDistributorType.CurrentPageIndex = CurrentIndex - 1;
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
        // Replaces the cached DataSet so exports reflect this re-query.
        Session["ds"] = sds;
    }
    protected void btSearch_Click1(object sender, EventArgs e)
    {

    }
}
