/*
 * Lists suppliers that match branch, area, name and alias filters, and offers paging, a details
 * popup and Excel or text export. On every request, Page_Load reads the login's role XML file,
 * flattens its node values into lbNodes and enables the exports whose permission strings appear
 * there. A Go search builds the SQL, caches the result in Session["ds"] and keeps readable
 * criteria in Session["CriteriaSuppMaster"]. The navigator handlers rebind from that cache and
 * record page index, count and size in session. btnSelectedRecord_Click reruns the query and uses
 * those values to choose which page to show.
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
using System.Data.Odbc;
using System.Xml;
//'Desc: Page to Add/Modify/View a Supplier  
public partial class SupplierMaster : System.Web.UI.Page
{
    GenClass  smGen =new GenClass();
    SupplierClass   smSupplier =new SupplierClass();
    /// <summary>
    /// Comma-separated "field = value" text built by btnGo_Click for the export header.
    /// </summary>
    string Criteria = "" ;
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Id of the supplier row last clicked in the grid.
    /// </summary>
    private string mv_Id; 
    /// <summary>
    /// Scratch values copied back from session by the navigator handlers to compute
    /// Session["Pages"].
    /// </summary>
    int Oldds=0 ,PageCount=0;
    OdbcCommand cm;
    string strLoginId;

    private void Page_Load(object sender, EventArgs e)
    {
        // Each button is disabled in the browser as it is clicked, which stops a double submit.
        // The explicit postback call is needed because a disabled button does not submit the form
        // by itself.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());
        // The user can't type an area name. Both searches use txtAreaID only when this box is
        // non-empty.
        txtAreaName.Attributes.Add("readonly", "readonly");
        strLoginId = (string)Session["LoginId"];
        if (!Page.IsPostBack)
        {
            
            lblBranch.Text = smGen.getLabelName("BRANCH");
            fillCombo();
            navigatorSetting(false);
            // A missing RowCount converts to 0, which turns paging off, so the grid shows every
            // row.
            int iCnt = Convert.ToInt32(Session["RowCount"]);
            if (iCnt > 0)
            {
                dgSupplier.AllowPaging = true;
                dgSupplier.PageSize = iCnt;
            }
            else
            {
                dgSupplier.AllowPaging = false;
            }
        }
        //<---Reading Xml Starts
        XmlTextReader xmlReader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xmlReader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(xmlReader);
        xmlReader.Close();
        // iterate throughthe child nodes recursively
        XmlNode xnod = xmlDoc.DocumentElement;
        AddWithChildren(xnod, 1);

        // Only these two exact node strings are acted on; any other text in the role file leaves
        // the buttons as the markup set them.
        foreach (ListItem item in lbNodes.Items)
        {
            switch (item.ToString())
            {
                case "Supplier - ExportToExcel":
                    {
                        Export.Enabled = true;
                    }
                    break;
                case ("Supplier - ExportToText"):
                    {
                        Text.Enabled = true;
                    }
                    break;

            }
        }
        //--->Reading Xml Ends
        Response.Buffer = true;
        // An expiry in the past together with no-cache makes the browser fetch the page again
        // rather than show a stored copy.
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Walks the XML tree depth-first and adds every node that has a non-null Value to lbNodes.
    /// Element nodes have a null Value, so their text, CDATA and comment children are what get
    /// added. Only elements are descended into, and attributes are not added.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        String spaces = new string(' ', (intLevel * 2));       
        

        String strText = xnod.Value;

        if (strText != null)
        {
            //add the items to the listbox
            lbNodes.Items.Add(strText);
        }


        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap myAttributes = xnod.Attributes;

            foreach (XmlNode Attr in myAttributes)
            {
            }

            // If the element has child nodes, recursively call this procedure.
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodWorking = xnod.FirstChild;
                    xnodWorking != null;
                    xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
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
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.dgSupplier.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgSupplier_ItemCommand);
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void fillCombo()
    {
        ddlBranch.DataSource = smGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRANCH' ORDER BY Name");
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "id";
        ddlBranch.DataBind();
        // Inserts a prompt at index 0, built from the label minus its last two characters: "Branch
        // :" gives "Select Branch". Index 0 therefore means "no branch" in both searches. A label
        // shorter than two characters makes Substring throw.
        ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0,lblBranch.Text.Length-2)); 
    }
    #region "ButtonEvents"
    protected void btnGo_Click(object sender, System.EventArgs e)
    {
        // Clears the old criteria so that a search with no filters exports no stale header text.
        Session.Remove("CriteriaSuppMaster");
        string areaId = "";
        Criteria = "";
        if (txtAreaName.Text.Trim() != "")
        {
            areaId = txtAreaID.Text;
        }
        string sSelect="";

        // Branch is an exact match on the selected subgroup id. The label is trimmed the same way
        // as in fillCombo for the criteria text.
        if (ddlBranch.SelectedIndex != 0)
        {
            sSelect = " and SUPPLIERId in (select SUPPLIERId from SUPPLIERdetails where subgroupid ='" + ddlBranch.SelectedValue.Replace("'", "''") + "' and groupid='BRANCH') ";
            Criteria = Criteria + lblBranch.Text.Substring(0,lblBranch.Text.Length-2) + " = " + ddlBranch.SelectedItem.Text + ",";
        }
        if (areaId != "")
        {
            // Picks suppliers linked to any area whose AreaParentid contains the chosen area id as
            // a substring, so areas below it in the hierarchy are included.
            sSelect = sSelect + " and SUPPLIERId in (select SUPPLIERId from SUPPLIERdetails where subgroupid in (SELECT Areaid FROM AreaParentList where AreaParentid like '%" + areaId.Replace("'", "''") + "%') and groupid='AREA')";
            Criteria = Criteria + "Area = " + txtAreaName.Text + ",";
        }
        if (txtName.Text != "")
        {
            // Name and alias match as prefixes only: "Ab" finds "Abc" but not "Cab".
            sSelect = sSelect + " and UserMaster.Name Like '" + txtName.Text.Replace("'", "''") + "%'";
            Criteria = Criteria + "Name Like " + txtName.Text + ",";
        }
        if (txtAlias.Text != "")
        {
            sSelect = sSelect + " and SUPPLIERMASTER.ALIAS Like '" +txtAlias.Text.Replace("'", "''") + "%'";      
            Criteria = Criteria + "Alias Like " + txtAlias.Text + ",";
        }

        // DISTINCT is needed because joining SUPPLIERDETAILS gives one row per detail row. Closed
        // suppliers get " (CLOSED)" added to the name. Each filter fragment starts with " and", so
        // it joins straight onto the base WHERE clause.
        sSelect = "SELECT DISTINCT SUPPLIERMASTER.Id, CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + ' (CLOSED)' end as NAME, USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, SUPPLIERMASTER.ContactPerson " +
                " FROM USERMASTER,SUPPLIERDETAILS,SUPPLIERMASTER Where USERMASTER.Id = SUPPLIERMASTER.UserId and  SUPPLIERMASTER.Id = SUPPLIERDETAILS.SUPPLIERId " + sSelect ;
        
        dgSupplier.CurrentPageIndex = 0;
        // A new result starts on page 0, and the session index is reset to match, for
        // btnSelectedRecord_Click.
        Session["SupplierMasterPgIndex"] = 0;
        Session["ds"] = smSupplier.Search(ConfigurationSettings.AppSettings["ConnectionString"], sSelect);
        dgSupplier.DataSource = (DataSet)Session["ds"];
        dgSupplier.DataBind();
        if (Criteria != "")
        {
            // Drops the trailing comma: "Name Like Ab,Alias Like X," is stored as "Name Like
            // Ab,Alias Like X".
            Session["CriteriaSuppMaster"] = Criteria.Substring(0, Criteria.Length - 1); 
        }
        // navigatorSetting below can hide Export and Text again when there are no rows;
        // btnSelectedRecord stays visible either way.
        Export.Visible = true;
        Text.Visible = true;
        btnSelectedRecord.Visible = true;
        if (dgSupplier.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);           
        }
    }

    /// <summary>
    /// Rebinds the cached result without querying, keeping the grid's current page index.
    /// </summary>
    private void BindGrid()
    {
        dgSupplier.DataSource = (DataSet)Session["ds"];
        dgSupplier.DataBind();

    }
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtAlias.Text = "";
        txtName.Text = "";
        txtAreaID.Text = "";
        txtAreaName.Text = "";
        // Setting -1 clears the selection, so the list falls back to the first item, the "Select"
        // prompt.
        ddlBranch.SelectedIndex = -1;
        dgSupplier.DataSource = null;
        dgSupplier.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
    }
    #endregion

    #region "NavigatorEvents"
    /// <summary>
    /// The three navigator handlers are identical. CommandArgument must be a boxed int page index.
    /// After binding they store the index, the page count and the rows on the shown page. Pages is
    /// count times shown rows: with 25 rows and a page size of 10, it is 3×10=30 on page 0 but
    /// 3×5=15 on the last page. btnSelectedRecord_Click compares this with the new total.
    /// </summary>
    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgSupplier.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SupplierMasterPgIndex"] = dgSupplier.CurrentPageIndex;
        Session["SupplierMasterPgCount"] = dgSupplier.PageCount;
        Session["OldDataSet"] = dgSupplier.Items.Count;
        PageCount = Convert.ToInt32(Session["SupplierMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgSupplier.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["SupplierMasterPgIndex"] = dgSupplier.CurrentPageIndex;
        Session["SupplierMasterPgCount"] = dgSupplier.PageCount;
        Session["OldDataSet"] = dgSupplier.Items.Count;
        PageCount = Convert.ToInt32(Session["SupplierMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {

        dgSupplier.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["SupplierMasterPgIndex"] = dgSupplier.CurrentPageIndex;
        Session["SupplierMasterPgCount"] = dgSupplier.PageCount;
        Session["OldDataSet"] = dgSupplier.Items.Count;
        PageCount = Convert.ToInt32(Session["SupplierMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        // The export buttons follow the navigator, so they are hidden whenever the grid is empty.
        Export.Visible = bVal;
        Text.Visible = bVal;
    }
    #endregion

    private void dgSupplier_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // The command argument is expected to be the supplier id as a string. The script is
        // written straight into the response, ahead of the page markup, and opens the details page
        // in a popup.
        mv_Id = (string)e.CommandArgument;
        string url = "SupplierDetails.aspx?id=" + mv_Id;
        string sScript = "<Script language=javascript>mywin=window.open('','insert','status=no,location=center,scrollbars=1,width=650,height=450,left=125,top=220');mywin.location.href='" + url + "';mywin.focus();</script>";
        Response.Write(sScript);
      }

    #region "ExportEvents"
    private void Export_Click(object sender, EventArgs e)
    {
        Export exp = new Export();
        string sHeading = "Supplier Master";
        string sBranchCols = "";
        string sFile = System.String.Empty;

        // Every request writes the same file in the application folder, deleting it first so that
        // AppendText starts from an empty file.
        sFile = Server.MapPath("SupplierMaster.xls");
        if (System.IO.File.Exists(sFile))
        {
            System.IO.File.Delete(sFile);
        }
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // Uses the criteria from the last Go search and the cached rows, so the export matches the
        // grid rather than the current filter boxes.
        sBranchCols = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], sHeading, (string)Session["CriteriaSuppMaster"], "", "", (DataSet)Session["ds"],true,true);

        System.IO.StreamWriter myFile = System.IO.File.AppendText(sFile);
        myFile.WriteLine(sBranchCols);
        myFile.Close();

        // If Session["IsExcel"] is missing, ToString throws. If it is true, the written text is
        // converted by SaveAsExcel before the browser opens it.
        bool bVslTypCss = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (bVslTypCss)
        {
            smGen.SaveAsExcel(sFile);
        }

        string sScript = "<script language=JavaScript>window.open('SupplierMaster.xls','SupplierMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Registered under a fixed key, so the popup script is added at most once per response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sScript);
        }

    }
    private void Text_Click(object sender, System.EventArgs e)
    {

        // The text export is sent as a download in this response, and Response.End stops the
        // request after the write.
        string fileName = "SupplierMaster.txt";

        string heading = "Supplier Master";
        string Type = "text";
        Export exp = new Export();
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + Type;

        string stringWrite = "";

        stringWrite = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], heading, "", "", "", (DataSet)Session["ds"],true,true);
        Response.Write(stringWrite);
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");

    }
    #endregion
    /// <summary>
    /// Reruns the supplier query with the current branch, area and name filters (not alias) and
    /// tries to keep the user on the page they were viewing, after rows may have been added or
    /// removed.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        string areaId = "";
        if (txtAreaName.Text.Trim() != "")
        {
            areaId = txtAreaID.Text;
        }
        string sSelect = "";

        if (ddlBranch.SelectedIndex != 0)
        {
            sSelect = " and SUPPLIERId in (select SUPPLIERId from SUPPLIERdetails where subgroupid ='" + ddlBranch.SelectedValue.Replace("'", "''") + "' and groupid='BRANCH') ";
        }
        if (areaId != "")
        {
            sSelect = sSelect + " and SUPPLIERId in (select SUPPLIERId from SUPPLIERdetails where subgroupid in (SELECT Areaid FROM AreaParentList where AreaParentid like '%" + areaId.Replace("'", "''") + "%') and groupid='AREA') ";
        }
        if (txtName.Text != "")
        {
            sSelect = sSelect + " and UserMaster.Name Like '" + txtName.Text.Replace("'", "''") + "%'";
        }

        sSelect = "SELECT DISTINCT SUPPLIERMASTER.Id, CASE WHEN isActive = 1 then USERMASTER.Name when isActive = 0 then usermaster.Name + ' (CLOSED)' end as NAME, USERMASTER.Pin, USERMASTER.Telephone, USERMASTER.Login, USERMASTER.EmailId, SUPPLIERMASTER.ContactPerson " +
               " FROM USERMASTER,SUPPLIERDETAILS,SUPPLIERMASTER Where USERMASTER.Id = SUPPLIERMASTER.UserId and  SUPPLIERMASTER.Id = SUPPLIERDETAILS.SUPPLIERId" + sSelect ;
        
        DataSet dsSupplier;
        dsSupplier = smSupplier.Search(ConfigurationSettings.AppSettings["ConnectionString"], sSelect);
        dgSupplier.DataSource = dsSupplier;
        //----------------Navigation------------------------
        int Total; int index; int pagesize; int pagecnt; int lastindex;
        int lrems; int page;
        Session["SessiondsSELECT"] = dsSupplier.Tables[0].Rows.Count;
        Total = Convert.ToInt32(Session["SessiondsSELECT"]);
        index = Convert.ToInt32(Session["SupplierMasterPgIndex"]);
        pagesize = Convert.ToInt32(Session["RowCount"]);
        pagecnt = Convert.ToInt32(Session["SupplierMasterPgCount"]);
        lastindex = pagecnt - 1;
        if (pagesize == 0)
        { lrems = 0; }
        else
        {
            lrems = Total % pagesize;
        }

        page = Convert.ToInt32(Session["Pages"]);
        // Fewer rows than one page means only page 0 exists.
        if (Total   < pagesize)
        {
            dgSupplier.CurrentPageIndex = 0;
            dgSupplier.DataBind();
        }
        else
            if (index < lastindex)
            {
                dgSupplier.CurrentPageIndex = Convert.ToInt32(Session["SupplierMasterPgIndex"]);
                dgSupplier.DataBind();
            }
            else
                if (lrems == 0)
                {

                    int decpgindex = index - 1;
                    if (decpgindex < 0)
                    {
                        dgSupplier.CurrentPageIndex = Convert.ToInt32(Session["SupplierMasterPgIndex"]);
                        dgSupplier.DataBind();
                    }
                    else if (Total == page)
                    {
                        dgSupplier.CurrentPageIndex = index;
                        dgSupplier.DataBind();
                        Session["SupplierMasterPgIndex"] = dgSupplier.CurrentPageIndex;
                    }
                    else
                    {
                        dgSupplier.CurrentPageIndex = index - 1;
                        dgSupplier.DataBind();
                        Session["SupplierMasterPgIndex"] = dgSupplier.CurrentPageIndex;
                    }

                }
                else
                {
                    dgSupplier.CurrentPageIndex = Convert.ToInt32(Session["SupplierMasterPgIndex"]);
                    dgSupplier.DataBind();
                }
        //-----------------------Naviagtion------------------
        if (dgSupplier.Items.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // Replaces the cache with the refreshed rows so that later paging and exports use them.
        Session["ds"] = dgSupplier.DataSource;
    }
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // The area id is URL-encoded, and its apostrophes are also changed to %27 because
        // UrlEncode leaves them as they are and the URL sits inside a single-quoted script string.
        // A missing Session["UserAreaID"] makes ToString throw.
        string url = "ViewAreaTreeImage.aspx?parentName=SupplierMaster&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text).Replace("'", "%27");
        string sScript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,location=center,top=80'); mywin.location.href='" + url + "';mywin.focus();</script>";
        Response.Write(sScript);
      
    } 
}
