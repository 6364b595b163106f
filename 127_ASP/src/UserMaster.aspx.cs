/*
 * Searches client records by name and shows them in a paged grid. The result DataSet is kept in
 * Session["ds"] so the three pager controls and the exports can rebind without querying again. On
 * every request Page_Load also reads an XML file named after the login id and lists the node
 * values in lbNodes. The pager handlers record the page index, page count and item count in
 * session. btnSelectedRecord_Click reruns the search and uses those values to choose the page to
 * show, stepping back one page when the last page no longer has rows. Clicking a grid item writes
 * a script that opens ClientDetails.aspx for that id.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

public partial class ClientMaster : System.Web.UI.Page 
{
    GenClass umGen = new GenClass();
    UserClass umUser = new UserClass();
    Brands brands = new Brands();
    Export exp = new Export();

    string strAreaId=string.Empty;
    string mv_Id;
    string Criteria = string.Empty;
        
    string connectionString;
    int Oldds, PageCount;
    DataSet ds;
    string strLoginId;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Disables the button in the browser and then posts back through the generated postback
        // reference, so the click still reaches the server while a second click is blocked.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + btnGo.Page.ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + btnReset.Page.ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        int rowcount;
        if (!IsPostBack)
        {
            navigatorSetting(false);
            // A page size of zero or a missing setting turns paging off.
            rowcount = Convert.ToInt32(Session["RowCount"]);
            if (rowcount > 0)
            {
                dgUser.AllowPaging = true;
                dgUser.PageSize = rowcount;
            }
            else
            {
                dgUser.AllowPaging = false;
            }
        
        }
        // The file path comes from the login id. It is read on every request, not only the first,
        // and lbNodes is filled again each time.
        XmlTextReader xtrdSource = new XmlTextReader(Context.Server.MapPath(("treeimgs\\" + strLoginId + "RoleAccess.XML")));
        xtrdSource.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, references to external resources in the file are not fetched.
        xtrdSource.XmlResolver = null;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(xtrdSource);
        xtrdSource.Close();
        XmlNode NodeSource = xmlDoc.DocumentElement;
        AddWithChildren(NodeSource, 1);

        // An expiry in the past plus no-cache makes the browser fetch the page again instead of
        // showing a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }
    /// <summary>
    /// Walks the tree depth-first. Element nodes have a null Value and are only descended into,
    /// while text-like nodes add their Value to lbNodes.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        switch (xnod.Value)
        {
            case null:
                break;
            default:
                lbNodes.Items.Add(xnod.Value); break;
        }
        // Attributes are not child nodes, so their values are never listed.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode child = xnod.FirstChild; child != null; child = child.NextSibling)
                {
                    AddWithChildren(child, intLevel + 1);
                }
            }
        }
    }  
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
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.dgUser.ItemCommand += new DataGridCommandEventHandler(this.dgUser_ItemCommand);
        this.dgLeftNav.Command += new CommandEventHandler(dgLeftNav_Command);
        this.dgCenterNav.Command += new CommandEventHandler(dgCenterNav_Command);
        this.dgRightNav.Command += new CommandEventHandler(dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);        
	}

    private void txtLicenceNo_TextChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Runs a new search: a LIKE match on the name, with single quotes doubled, or all clients when
    /// the box is empty.
    /// </summary>
    public void btnGo_Click(object sender, EventArgs e)
    {
        Session.Remove("ClientMasterCriteria");
        string strCriteria = "";
        Criteria = "";


        if (txtName.Text != "")
        {
            strCriteria = "select ClientId,Client,cast(InsertedDate as date) as InsertedDate from clientmaster where Client Like '%" + txtName.Text.Replace("'", "''") + "%'";
        }

        else
        {
            strCriteria = "select ClientId,Client,cast(InsertedDate as date) as InsertedDate from clientmaster";
        }
        // Goes back to the first page because the old index may be past the end of the new result,
        // which a DataGrid rejects at binding.
        dgUser.CurrentPageIndex = 0;
        dgUser.DataSource = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"], strCriteria);

        dgUser.DataBind();
        btnSelectedRecord.Visible = true;

        if (dgUser.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

        // BindGrid casts this back to DataSet, so the pager handlers rely on Search returning a
        // DataSet.
        Session["ds"] = dgUser.DataSource;
        if (Criteria != "")
        {
            Session["ClientMasterCriteria"] = Criteria.Substring(0, Criteria.Length - 1);

        }
        
    }
    /// <summary>
    /// Rebinds from the session copy, so paging needs no new query.
    /// </summary>
    private void BindGrid()
    {
        dgUser.DataSource = (DataSet)Session["ds"];
        dgUser.DataBind();
    }
    /// <summary>
    /// CommandArgument must be a boxed int, or the cast throws. Session["Pages"] is the page count
    /// times the items on the current page, so 3 pages with 10 items shown gives 30.
    /// btnSelectedRecord_Click compares the row count with it.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["ClientMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["ClientMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;

        PageCount = Convert.ToInt32(Session["ClientMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same page-change and session bookkeeping as dgLeftNav_Command.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["ClientMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["ClientMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;

        PageCount = Convert.ToInt32(Session["ClientMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
   
    /// <summary>
    /// Same page-change and session bookkeeping as dgLeftNav_Command.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
       
        dgUser.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["ClientMasterPgIndex"] = dgUser.CurrentPageIndex;
        Session["ClientMasterPgCount"] = dgUser.PageCount;
        Session["OldDataSet"] = dgUser.Items.Count;

        PageCount = Convert.ToInt32(Session["ClientMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Clears the search box and the grid, and hides the pager and the selected-record button.
    /// </summary>
    private void btnReset_Click(object sender, EventArgs e)
    {
        txtName.Text = "";
        dgUser.DataSource = null;
        dgUser.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }
    /// <summary>
    /// The script is written straight into the response, so it comes before the page markup and
    /// opens a small window on the details page for the clicked id.
    /// </summary>
    private void dgUser_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        mv_Id = (string)e.CommandArgument;

        string link = "ClientDetails.aspx?id=" + mv_Id;
        string strScript = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=400,height=250,left=270,location=center,top=220');mywin.location.href='" + link + "';mywin.focus();</script>";
        Response.Write((strScript));
    }
 
    private void Export_Click(object sender, System.EventArgs e)
    {

        Export exp = new Export();
        string DisplayText = "";
        string Criteria = string.Empty;
        string text;
        text = umGen.getPageHeading(Path.GetFileName(Request.Path), 1);
        // The timestamp uses a 12-hour hour, so an existing file with the same name is deleted
        // first to stop AppendText adding to it.
        string strFileName = (string)Session["UserName"] + "_UserMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls"; 
        string strPath = Server.MapPath(strFileName);
        if (File.Exists(strPath))
        {
            File.Delete(strPath);
        }
        StringWriter sw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);
        DataSet oDS1 = (DataSet)Session["ds"];
        DisplayText = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], text, (string)Session["UserMasterCriteria"], "", "", (DataSet)Session["ds"], true, true);
        StreamWriter oStreamWriter = File.AppendText(strPath);
        oStreamWriter.WriteLine(DisplayText);
        oStreamWriter.Close();
        // Throws if IsExcel is not in session. When it is true, the HTML file is also passed to
        // SaveAsExcel.
        bool _isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (_isExcel == true)
        {
            umGen.SaveAsExcel(strPath);
        }
        string strScript = "<script language=JavaScript>window.open('" + strFileName + "','UserMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }
    }
    /// <summary>
    /// Sends the text export as a download attachment. Response.End stops the request so no page
    /// markup follows.
    /// </summary>
    private void Text_Click(object sender, System.EventArgs e)
    {
        string strFileName = "UserMaster.txt";
        string text = "User Master";
        string Type = "text";

        Export exp = new Export();

        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + Type;

        string DisplayText = "";
        DisplayText = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], text, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(DisplayText);
        Response.End();
    }

    /// <summary>
    /// Reruns the search and picks a page from the values stored by the pager handlers. The last
    /// page index comes from the page count stored before this new query.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {

        string Criteria = "";       



        if (txtName.Text != "")
        {
            Criteria = Criteria + " where Client Like '%" + txtName.Text.Replace("'", "''") + "%'";
        }

        Criteria = "select ClientId,Client,cast(InsertedDate as date) as InsertedDate from clientmaster" + Criteria;



        DataSet gvDataSetNew = umUser.Search(ConfigurationSettings.AppSettings["ConnectionString"],Criteria);
        dgUser.DataSource = gvDataSetNew;
        Session["SessiondsSELECT"] = gvDataSetNew.Tables[0].Rows.Count;

        int Sessionds = Convert.ToInt32(Session["SessiondsSELECT"]); //No of rows in dataset

        int PgIndex = Convert.ToInt32(Session["ClientMasterPgIndex"]);//Page Index
        int RowCount = Convert.ToInt32(Session["RowCount"]);//No of rows in one page
        int PgCount = Convert.ToInt32(Session["ClientMasterPgCount"]);

        int LastIndex = PgCount - 1; //Last Page Index

        int remainder;


        // Avoids dividing by zero when paging is off.
        if (RowCount == 0)
        {
            remainder = 0;
        }
        else
        {
            remainder = Sessionds % RowCount;
        }

        int Pages = Convert.ToInt32(Session["Pages"]);

        // Fewer rows than one page: show the first page.
        if (Sessionds < RowCount)
        {
            dgUser.CurrentPageIndex = 0;
            dgUser.DataBind();
        }
        else if (PgIndex < LastIndex) //For Non-Last Page
        {
            dgUser.CurrentPageIndex = Convert.ToInt32(Session["ClientMasterPgIndex"]);
            dgUser.DataBind();
        }
        else if (remainder == 0)//For Last-Page
        {

            // Example with 10 rows per page, 3 stored pages, stored index 2 and 20 rows now. The
            // remainder is 0, so PgIndex1 is 1. If the last stored page held 1 item, Pages is 3.
            // Since 20 is not 3, the grid steps back to index 1.
            int PgIndex1 = PgIndex - 1;  //After Delete Record
            //Check Records in Before Page not empty.
            if (PgIndex1 < 0)
            {
                dgUser.CurrentPageIndex = Convert.ToInt32(Session["ClientMasterPgIndex"]);
                dgUser.DataBind();
            }
            else if (Sessionds == Pages)
            {
                dgUser.CurrentPageIndex = PgIndex;
                dgUser.DataBind();
                Session["ClientMasterPgIndex"] = dgUser.CurrentPageIndex;
            }
            else
            {
                dgUser.CurrentPageIndex = PgIndex - 1;
                dgUser.DataBind();
                Session["ClientMasterPgIndex"] = dgUser.CurrentPageIndex;
            }
        }
        else
        {
            dgUser.CurrentPageIndex = Convert.ToInt32(Session["ClientMasterPgIndex"]);
            dgUser.DataBind();
        }

        if (dgUser.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

        //Set The Data Set In Session
        Session["ds"] = dgUser.DataSource;
    }

}
