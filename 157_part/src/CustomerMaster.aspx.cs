/*
 * Runs a customer-master search page: it checks the logged-in user's type, binds filter dropdowns,
 * turns the chosen filters into a where-clause fragment and runs it through a stored procedure.
 * The result DataSet is kept in session under "ds" and "dtCustomers", so paging, export and
 * refresh handlers rebind from session instead of querying again. Export to Excel or text depends
 * on entries in a per-user role XML file, which is read on every load. Session values such as
 * "RowCount", "CustMasterPgIndex", "CustMasterPgCount" and "Pages" carry paging state between
 * postbacks, and the refresh handler uses them to choose which page to show again.
 */
using System;
using System.Data.Odbc;
using System.Configuration;
using System.Data;
using System.Xml;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
public partial class CustomerMaster : System.Web.UI.Page
{
    /// <summary>
    /// Row count of the current grid page, saved by the nav command handlers so that it can be
    /// multiplied into Session["Pages"].
    /// </summary>
    int Oldds;
    /// <summary>
    /// Page count copied from Session["CustMasterPgCount"] by the nav command handlers.
    /// </summary>
    int PageCount;
    OdbcCommand cm;
    private GenClass cmGen = new GenClass();
    private CustomerClass cmCust = new CustomerClass();
    /// <summary>
    /// One connection built from the "ConnectionString" app setting; Page_Load opens and closes it
    /// around the user-type lookup.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    String strLoginId;
    String strAreaId;
    String strCustomer;
    int Colno;
    /// <summary>
    /// Readable filter summary built by GetWhereClause, shown in exports as "Label = value" pairs.
    /// </summary>
    string Criteria = "";
    /// <summary>
    /// User type read from usermaster in Page_Load; it stays empty when no row matches, which
    /// counts as having no rights.
    /// </summary>
    string type = string.Empty;

    /// <summary>
    /// Doubles single quotes so a value can sit inside one SQL string literal, for example O'Neil
    /// becomes O''Neil.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Quadruples single quotes for values placed inside the where-clause text, which is itself
    /// passed as a quoted literal in the exec statement; the outer literal turns '''' back into '',
    /// so the value inside the argument is still escaped once.
    /// </summary>
    private static string EscapeNestedSql(string value)
    {
        return value == null ? null : value.Replace("'", "''''");
    }

    /// <summary>
    /// Walks the control tree depth-first and disables every input control it knows. TextBox and
    /// Button are tested in separate ifs, and the else-if chain starts at LinkButton. The recursive
    /// call runs for every control, so children inside panels and containers are reached too.
    /// </summary>
    public void DisableForm(ControlCollection ctrls)
    {

        foreach (Control c in ctrls)
        {
            if (c is TextBox) ((TextBox)c).Enabled = false;
            if (c is Button) ((Button)c).Enabled = false;
            if (c is LinkButton) ((LinkButton)c).Enabled = false;
            else if (c is DropDownList) ((DropDownList)c).Enabled = false;
            else if (c is CheckBox) ((CheckBox)c).Enabled = false;
            else if (c is RadioButton) ((RadioButton)c).Enabled = false;
            else if (c is HtmlInputButton) ((HtmlInputButton)c).Disabled = true;
            else if (c is HtmlInputText) ((HtmlInputText)c).Disabled = true;
            else if (c is HtmlSelect) ((HtmlSelect)c).Disabled = true;
            else if (c is HtmlInputCheckBox) ((HtmlInputCheckBox)c).Disabled = true;
            else if (c is HtmlInputRadioButton) ((HtmlInputRadioButton)c).Disabled = true;
            DisableForm(c.Controls);
        }
    }

    private void Page_Load(object sender, System.EventArgs e)
    {
        // Read again below; a missing session value becomes an empty string in the parameter, so
        // the lookup finds no row.
        strLoginId = (String)Session["LoginId"];

        con.Open();
        cm = new OdbcCommand("select type from usermaster where id = ?", con);
        cm.Parameters.AddWithValue("@id", strLoginId ?? "");
        // A null scalar means no usermaster row, so type keeps its empty default.
        if (cm.ExecuteScalar() != null)
        {
            type = cm.ExecuteScalar().ToString();
        }
        con.Close();

        // Only types "0", "1" and "6" may edit. Any other value, including empty, disables the
        // whole page and hides the add-new link. This happens on every request, postbacks
        // included.
        if (type != "0" && type != "1" && type != "6")
        {
            lblErrorMsg.Text = "you have no rights to change the customer master.";
            DisableForm(this.Page.Controls);
            AddNewIds.Style.Add("display", "none");
        }
        else
        {
            AddNewIds.Style.Add("display", "block");
        }

        // Each button disables itself on the client and then posts back through
        // GetPostBackEventReference. Because a disabled button is not submitted, a plain submit
        // would be lost, so the explicit postback reference keeps the click working.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());        
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        // The area name is filled by the area-tree popup, not typed, so it is made read-only.
        txtAreaName.Attributes.Add("readonly", "readonly");


        strLoginId = (String)Session["LoginId"];
        strAreaId = (String)Session["UserAreaID"];
        // Labels, dropdowns and grid paging are set up only on the first load; on later postbacks
        // they come back from view state.
        if (!Page.IsPostBack)
        {
            lblBranch.Text = cmGen.getLabelName("BRANCH");
            lblCustomerClass.Text = cmGen.getLabelName("CUSTOMERCLASS");
            lblCustomerClass2.Text = cmGen.getLabelName("CUSTOMERCLASS2");
            lblFirmName.Text = cmGen.getLabelName("FIRMNAME");
            lblOctroiZone.Text = cmGen.getLabelName("OCTROIZONE");
            lblCustomerGroup.Text = cmGen.getLabelName("CUSTOMERGROUP");
            lblLicenceNo.Text = cmGen.getLabelName("LICENCENO");
            lblLicenceType.Text = cmGen.getLabelName("LICENCETYPE");
            strCustomer = cmGen.getLabelName("PARTY");
            fillCombo();
            navigatorSetting(false);
            // Session "RowCount" is the page size; 0 or a missing value turns paging off, so the
            // whole result appears on one page.
            int c = Convert.ToInt32(Session["RowCount"]);
            if (c > 0)
            {
                dgCustomer.AllowPaging = true;
                dgCustomer.PageSize = c;
            }
            else
            {
                dgCustomer.AllowPaging = false;
            }
        }
        // The role file is named after the login id and lives under treeimgs; its text nodes are
        // flattened into lbNodes and matched by exact string.
        XmlTextReader xtr = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        xtr.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument doc = new XmlDocument();
        doc.Load(xtr);
        xtr.Close();
        XmlNode docNode = doc.DocumentElement;
        AddWithChildren(docNode, 1);
        // This runs after DisableForm, so a matching entry enables the export buttons again even
        // when the rights check disabled them.
        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {

                case "Customer - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Customer - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
        // An expiry in the past together with no-cache keeps the browser from showing a stale copy
        // of this page on back or refresh.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }
    /// <summary>
    /// Adds each node's Value to lbNodes, then recurses into element children with intLevel + 1.
    /// Elements have a null Value, so only text-like nodes add list items; for example
    /// &lt;a&gt;Customer - ExportToExcel&lt;/a&gt; adds one item.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strIndent = new string(' ', 2 * intLevel);
        String str = xnod.Value;
        if (str != null)
        {
            str = str.ToString();
            lbNodes.Items.Add(str);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap intAttributeCount = xnod.Attributes;
            foreach (XmlNode xnodLoopVariable in intAttributeCount)
            {
                XmlNode xnodAttribute = xnodLoopVariable;

            }
            if (xnod.HasChildNodes)
            {
                for (XmlNode xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                {
                    AddWithChildren(xn, (intLevel + 1));
                }
            }
        }
    }
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    /// <summary>
    /// Binds each filter dropdown to distinct values and inserts a prompt at index 0.
    /// GetWhereClause treats index 0 as "no filter". The prompt is the label text minus its last
    /// two characters, so "Branch :" gives "Select Branch"; a label shorter than two characters
    /// would make Substring throw.
    /// </summary>
    private void fillCombo()
    {

        ddlOctroiZone.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"],
               "SELECT DISTINCT OCTROIZONE AS NAME, OCTROIZONEID AS ID FROM PCustomer ORDER BY NAME");
        ddlOctroiZone.DataTextField = "Name";
        ddlOctroiZone.DataValueField = "id";
        ddlOctroiZone.DataBind();
        ddlOctroiZone.Items.Insert(0, "Select " + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2));

        // Branches are limited to areas whose AreaParentId contains one of the user's mapped area
        // ids, matched by LIKE on substring.
        ddlBranch.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"],
            "select distinct Branch as Name,BranchId as id from PCUSTOMER where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY NAME");
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "id";
        ddlBranch.DataBind();
        ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

        ddlCustClass.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"],
            "select distinct CustomerClass as Name,CustomerClassId as id from PCUSTOMER ORDER BY NAME");
        ddlCustClass.DataTextField = "Name";
        ddlCustClass.DataValueField = "id";
        ddlCustClass.DataBind();
        ddlCustClass.Items.Insert(0, "Select " + lblCustomerClass.Text.Substring(0, lblCustomerClass.Text.Length - 2));

        ddlCustClass2.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"],
            "select distinct CustomerClass2 as Name,CustomerClass2Id as id from PCUSTOMER ORDER BY NAME");
        ddlCustClass2.DataTextField = "Name";
        ddlCustClass2.DataValueField = "id";
        ddlCustClass2.DataBind();
        ddlCustClass2.Items.Insert(0, "Select " + lblCustomerClass2.Text.Substring(0, lblCustomerClass2.Text.Length - 2));

        ddlLicType.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"],
            "select distinct licencetype as Name,licencetypeid as id from PCUSTOMER ORDER BY NAME");
        ddlLicType.DataTextField = "Name";
        ddlLicType.DataValueField = "id";
        ddlLicType.DataBind();
        ddlLicType.Items.Insert(0, "Select " + lblLicenceType.Text.Substring(0, lblLicenceType.Text.Length - 2));

        ddlFirmList.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"],
         "select distinct Name,id from GroupFirmMaster ORDER BY NAME");
        ddlFirmList.DataTextField = "Name";
        ddlFirmList.DataValueField = "id";
        ddlFirmList.DataBind();
        ddlFirmList.Items.Insert(0, "Select " + lblFirmName.Text.Substring(0, lblFirmName.Text.Length - 2));


    }

    /// <summary>
    /// Builds a chain of " and ..." conditions, one for each filter that is set, and also rebuilds
    /// Criteria. The old session summary is removed first, so a search with no filters leaves no
    /// stale text for the export. Quotes are written as '' because the result is embedded in a
    /// quoted exec argument.
    /// </summary>
    string GetWhereClause()
    {
        string myWhereClause = "";
        Session.Remove("CriteriaCustMaster");
        Criteria = "";

        if (ddlBranch.SelectedIndex != 0)
        {
            // With BranchId B1 this appends " and branchid =''B1'' ".
            myWhereClause = myWhereClause + " and branchid =''" + EscapeNestedSql(ddlBranch.SelectedValue) + "'' ";
            Criteria = Criteria + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2) + " = " + ddlBranch.SelectedItem.Text + ",";
        }

        // The area filter needs both the hidden id and the displayed name, and matches by
        // substring on AreaParentId.
        if ((txtAreaID.Text != "") && (txtAreaName.Text != ""))
        {
            myWhereClause = myWhereClause + " and AreaParentId like (''%" + EscapeNestedSql(txtAreaID.Text) + "%'')";
            Criteria = Criteria + "Area = " + txtAreaName.Text + ",";
        }

        if (ddlCustClass.SelectedIndex != 0)
        {
            myWhereClause = myWhereClause + " and customerclassid =''" + EscapeNestedSql(ddlCustClass.SelectedValue) + "''";
            Criteria = Criteria + lblCustomerClass.Text.Substring(0, lblCustomerClass.Text.Length - 2) + " = " + ddlCustClass.SelectedItem.Text + ",";
        }

        if (ddlCustClass2.SelectedIndex != 0)
        {
            myWhereClause = myWhereClause + " and customerclass2id =''" + EscapeNestedSql(ddlCustClass2.SelectedValue) + "''";
            Criteria = Criteria + lblCustomerClass2.Text.Substring(0, lblCustomerClass2.Text.Length - 2) + " = " +
                       ddlCustClass2.SelectedItem.Text + ",";
        }

        // The group filter uses the id in the hidden field; typed text alone, without an id, adds
        // nothing.
        if (txtCustomerGroup.Text.Trim() != "" && hdfCustomerid.Value.ToString() != "")
        {
            myWhereClause = myWhereClause + " and CUSTOMERGROUPID =''" + EscapeNestedSql(hdfCustomerid.Value.ToString()) + "''";
            Criteria = Criteria + lblCustomerGroup.Text.Substring(0, lblCustomerGroup.Text.Length - 2) + " = " +
                        txtCustomerGroup.Text + ",";
        }

        if (ddlLicType.SelectedIndex != 0)
        {
            myWhereClause = myWhereClause + " and LICENCETYPEID =''" + EscapeNestedSql(ddlLicType.SelectedValue) + "'' ";
            Criteria = Criteria + lblLicenceType.Text.Substring(0, lblLicenceType.Text.Length - 2) + " = " +
                       ddlLicType.SelectedItem.Text + ",";
        }

        if (ddlOctroiZone.SelectedIndex != 0)
        {
            myWhereClause = myWhereClause + " and OCTROIZONEID =''" + EscapeNestedSql(ddlOctroiZone.SelectedValue) + "'' ";
            Criteria = Criteria + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2) + " = " +
                      ddlOctroiZone.SelectedItem.Text + ",";
        }

        if (ddlFirmList.SelectedIndex != 0)
        {
            myWhereClause = myWhereClause + " and groupfirmid =''" + EscapeNestedSql(ddlFirmList.SelectedValue) + "''" + "";
            Criteria = Criteria + lblFirmName.Text.Substring(0, lblFirmName.Text.Length - 2) + " = " +
                      ddlFirmList.SelectedItem.Text + ",";
        }

        if (txtLicenceNo.Text != "")
        {
            myWhereClause = myWhereClause + " and LicenceNo=''" + EscapeNestedSql(txtLicenceNo.Text) + "''";
            Criteria = Criteria + lblLicenceNo.Text.Substring(0, lblLicenceNo.Text.Length - 2) + " = "
                         + txtLicenceNo.Text + ",";
        }

        if (txtSelsalixId.Text != "")
        {
            // Ids are padded to 15 characters with zeros, so "123" is matched as
            // "000000000000123".
            myWhereClause = myWhereClause + " and CustomerId=''" + EscapeNestedSql(txtSelsalixId.Text.PadLeft(15, '0')) + "''";
            Criteria = Criteria + lblSelsalixId.Text.Substring(0, lblSelsalixId.Text.Length - 2) + " = "
                         + txtSelsalixId.Text + ",";
        }

        if (Criteria != "")
        {
            // The trailing comma is dropped: "Branch = X,Area = Y," is stored as "Branch = X,Area
            // = Y".
            Session["CriteriaCustMaster"] = Criteria.Substring(0, Criteria.Length - 1);
        }        
        return myWhereClause;
    }

    /// <summary>
    /// Runs a fresh search, resets the grid to page 0 and stores the result in session for the
    /// paging and export handlers.
    /// </summary>
    private void btnGo_Click(object sender, System.EventArgs e)
    {
        DataSet dsCust = new DataSet();
        Session["Branch"] = ddlBranch.SelectedValue;
        string whclause = GetWhereClause();
        string quickSearch = "";
        if (txtName.Text != "")
        {
            quickSearch = " and NAME Like ''%" + EscapeNestedSql(txtName.Text) + "%''";
            // Criteria is appended here after GetWhereClause has already stored it in session, so
            // the name filter is not part of the session summary.
            Criteria = Criteria + "Name Like " + txtName.Text + ",";

        }
        // With user U1 and one branch filter the command reads exec prFetchCustomerMaster'U1','
        // and branchid =''B1'' ',''. Both fragments travel as string arguments.
        whclause = "exec prFetchCustomerMaster'" + EscapeSql((String)Session["UserId"]) + "','" + whclause + "','" + quickSearch + "'";
        dgCustomer.PageIndex = 0;
        dsCust = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], whclause);
        dgCustomer.DataSource = dsCust;
        dgCustomer.DataBind();
        Session["dtCustomers"] = dsCust;

        // The pager images and export buttons appear only when the current page has rows.
        if (dgCustomer.Rows.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        Session["ds"] = dgCustomer.DataSource;
        Export.Visible = true;
        Text.Visible = true;
        btnSelectedRecord.Visible = true;
        // The first and last pager links show page numbers instead of symbols; the grid is bound
        // again so that the new text takes effect.
        dgCustomer.PagerSettings.FirstPageText = "1";
        dgCustomer.PagerSettings.LastPageText = dgCustomer.PageCount.ToString();
        dgCustomer.DataBind();
    }

    /// <summary>
    /// Rebinds from Session["ds"], which the search handlers set, and always shows the pager
    /// buttons.
    /// </summary>
    private void BindGrid()
    {
        dgCustomer.DataSource = (DataSet)Session["ds"];
        dgCustomer.DataBind();
        navigatorSetting(true);
    }

    private void dgCustomer_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        dgCustomer.PageIndex = e.NewPageIndex;
        BindGrid();
    }
    /// <summary>
    /// A SelectedIndex of -1 clears the selection, so each dropdown falls back to its first item,
    /// the "Select ..." prompt that GetWhereClause reads as no filter.
    /// </summary>
    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtLicenceNo.Text = "";
        txtName.Text = "";
        ddlBranch.SelectedIndex = -1;
        ddlCustClass.SelectedIndex = -1;
        ddlLicType.SelectedIndex = -1;
        ddlOctroiZone.SelectedIndex = -1;
        ddlFirmList.SelectedIndex = -1;
        dgCustomer.DataSource = null;
        dgCustomer.DataBind();
        navigatorSetting(false);
        btnSelectedRecord.Visible = false;
        txtAreaName.Text = "";
        txtAreaID.Text = "";
        txtSelsalixId.Text = "";
    }
    /// <summary>
    /// The three nav handlers are identical. Each moves to the page in the command argument,
    /// rebinds, and records the page index, the page count and the row count of the shown page.
    /// Session["Pages"] is page count times shown rows: 3 pages with 10 rows shown gives 30, while
    /// the last page of 25 rows at size 10 shows 5 and gives 15.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgCustomer.PageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
        Session["CustMasterPgCount"] = dgCustomer.PageCount;
        Session["OldDataSet"] = dgCustomer.Rows.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgCustomer.PageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
        Session["CustMasterPgCount"] = dgCustomer.PageCount;
        Session["OldDataSet"] = dgCustomer.Rows.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgCustomer.PageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
        Session["CustMasterPgCount"] = dgCustomer.PageCount;
        Session["OldDataSet"] = dgCustomer.Rows.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Shows or hides the two export buttons and the four pager images together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        Export.Visible = bVal;
        Text.Visible = bVal;
        firstBtnImg.Visible = bVal;
        PrevBtnImg.Visible = bVal;
        nextBtnImg.Visible = bVal;
        lastBtnImg.Visible = bVal;
    }

    private void Export_Click(object sender, System.EventArgs e)
    {
        Export objExport = new Export();
        string HTtext = "";
        string filename = string.Empty;
        string Filepath = string.Empty;
        string myscript = string.Empty;
        // The name combines the session user name, the fixed text and a timestamp such as
        // 2024Jan05093012 in the format yyyyMMMddhhmmss; hh is a 12-hour clock, so morning and
        // evening times can give the same name.
        filename = Session["UserName"] + "_CustomerMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        Filepath = Server.MapPath(filename);
        // AppendText adds to an existing file, so any old file with this name is deleted first to
        // avoid stacked output.
        if (System.IO.File.Exists(Filepath))
        {
            System.IO.File.Delete(Filepath);
        }
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        HTtext = objExport.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1),
                    (string)Session["CriteriaCustMaster"], "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter sw = System.IO.File.AppendText(Filepath);
        sw.WriteLine(HTtext);
        sw.Close();
        // Session "IsExcel" must be set, because ToString on a missing value throws; when it is
        // true the written file is passed to SaveAsExcel.
        Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (IsExcel == true)
        {
            cmGen.SaveAsExcel(Filepath);
        }
        myscript = "<script language=JavaScript>window.open('" + filename + "','CustomerMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // The script that opens the file is registered under one key, so only one popup script is
        // added per response.
        if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", myscript);
        }
        // Rebinding keeps the grid visible after the export postback.
        BindGrid();
    }

    private void Text_Click(object sender, System.EventArgs e)
    {
        string fileName = "CustomerMaster.txt";
        string Heading = "Customer Master";
        string FileFormat = "text";
        Export objExport = new Export();
        // Clears the page output and sends the text export as a file download; Response.End stops
        // the request once the text is written.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + fileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + FileFormat;
        string HTtext = "";
        HTtext = objExport.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], Heading, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(HTtext);
        Response.End();

        Export.Attributes.Add("onclick", "self.close()");
        BindGrid();
    }

    /// <summary>
    /// Re-runs the current search and then tries to show the same page again. Oldds is the row
    /// count of the previous refresh, read before Session["SessiondsSELECT"] is overwritten with
    /// the new count. The locals Oldds and PageCount hide the fields of the same name, so the
    /// fields stay unchanged here.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        string whclause = GetWhereClause();
        string quickSearch = "";
        if (txtName.Text != "")
        {
            quickSearch = " and NAME Like ''%" + EscapeNestedSql(txtName.Text) + "%''";
            Criteria = Criteria + "Name Like " + txtName.Text + ",";
        }
        int Oldds, IntRowPerPage, IntRowTemp, PageCount, pgcnt, IntPages;
        int PageIndex, LastPageIndex;

        DataSet ds1;

        Oldds = Convert.ToInt32(Session["SessiondsSELECT"]);
        PageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
        IntRowPerPage = Convert.ToInt32(Session["RowCount"]);
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);  
        LastPageIndex =PageCount-1;

        whclause = "exec prFetchCustomerMaster '" + EscapeSql((String)Session["UserId"]) + "','" + whclause + "','" + quickSearch + "'";
        ds1 = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], whclause);
        dgCustomer.DataSource = ds1;
        dgCustomer.DataBind();
        Session["dtCustomers"] = ds1;
        Session["SessiondsSELECT"] = ds1.Tables[0].Rows.Count;

        // calculate the temp value by using the no.of records/records per page 
        //  to get the fractional page 
        if (IntRowPerPage == 0)
        {
            IntRowTemp = 0;
        }
        else
        {
            // The remainder shows whether the old result ended on a partial page: 25 rows at 10
            // per page gives 5, while 30 gives 0.
            IntRowTemp = Oldds % IntRowPerPage;
        }

        IntPages = Convert.ToInt32(Session["Pages"]);

        // A result smaller than one page goes to page 0; a page before the last keeps its saved
        // index.
        if (Oldds < IntRowPerPage)
        {
            dgCustomer.PageIndex = 0;
            dgCustomer.DataBind();
        }
        else if (PageIndex < LastPageIndex)
        {
            dgCustomer.PageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
            dgCustomer.DataBind();
        }
        else if (IntRowTemp == 0)
        {
            pgcnt = PageIndex - 1;
            // On page 0 there is no earlier page to step back to, so the saved index is kept.
            if (pgcnt < 0)
            {
                dgCustomer.PageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]); ;
                dgCustomer.DataBind();
            }
            else if (Oldds == IntPages)
            {
                dgCustomer.PageIndex = PageIndex;
                dgCustomer.DataBind();
                Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
            }
            else
            {
                dgCustomer.PageIndex = PageIndex - 1;
                dgCustomer.DataBind();
                Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
            }
        }
        else
        {
            dgCustomer.PageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
            dgCustomer.DataBind();
        }

        if (dgCustomer.Rows.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // The new result replaces Session["ds"], so later paging and exports use the refreshed
        // data.
        Session["ds"] = ds1;
        Export.Visible = true;
        Text.Visible = true;
    }

    /// <summary>
    /// Opens the area-tree popup for this page. The ids are URL-encoded, and the whole URL is
    /// JavaScript-string-encoded because it sits inside a quoted script literal. Session
    /// "UserAreaID" must exist, because ToString on null throws.
    /// </summary>
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        string url = "ViewAreaTreeImage.aspx?parentName=CustomerMaster&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) +  "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
        string script = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=500,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';mywin.focus();</script>";
        Response.Write(script);
    }
    /// <summary>
    /// Columns 1 and 2 carry the ids used for the details link; they are hidden in the header and
    /// in every data row, so only the visible columns show.
    /// </summary>
    protected void dgCustomer_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if ((e.Row.RowType == DataControlRowType.Header))
        {
            e.Row.Cells[1].Visible = false;
            e.Row.Cells[2].Visible = false;
        }
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            HyperLink hlink = new HyperLink();

            String CID = e.Row.Cells[1].Text;
            String UID = e.Row.Cells[2].Text;
            // Each row opens CustomerDetails in a fixed-size popup, using the id from column 1 and
            // the UID from column 2.
            hlink.Attributes.Add("onclick", "window.open('CustomerDetails.aspx?ID=" + CID + " &UID=" + UID + "','OpenPop','width=1020,height=500,left=0,top=0,resizable=no,scrollbars=no');");
            hlink.NavigateUrl = "#";
            // The link copies the column 3 text. Once a cell has child controls it renders them
            // instead of its Text, so the value appears once, as a link.
            hlink.Text = e.Row.Cells[3].Text;
            e.Row.Cells[3].Controls.Add(hlink);
            e.Row.Cells[1].Visible = false;
            e.Row.Cells[2].Visible = false;
        }
    }
    /// <summary>
    /// Rebinds from Session["dtCustomers"], which the searches set together with "ds"; negative
    /// indexes are ignored, and without a stored result the grid is not bound.
    /// </summary>
    protected void dgCustomer_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        if (e.NewPageIndex >= 0)
        {
            dgCustomer.PageIndex = e.NewPageIndex;
            DataSet ds1 = new DataSet();
            if (Session["dtCustomers"] != null)
            {
                ds1 = (DataSet)Session["dtCustomers"];
                dgCustomer.DataSource = ds1;
                dgCustomer.DataBind();
            }
        }
    }

    /// <summary>
    /// Toggles only the four pager images and leaves the export buttons as they are.
    /// </summary>
    private void PagerSetting(bool val)
    {
        firstBtnImg.Visible = val;
        PrevBtnImg.Visible = val;
        nextBtnImg.Visible = val;
        lastBtnImg.Visible = val;
    }
    protected void firstBtnImg_Click(object sender, ImageClickEventArgs e)
    {
        int val = 0 ;
        dgCustomer.PageIndex = val;
        BindGrid();
    }
    /// <summary>
    /// The bound check stops the last page from advancing: with PageCount 3 and index 2, val is 3
    /// and nothing happens.
    /// </summary>
    protected void nextBtnImg_Click(object sender, ImageClickEventArgs e)
    {
        int val = dgCustomer.PageIndex + 1;
        if ((val != -1) && (val < dgCustomer.PageCount))
        {
            dgCustomer.PageIndex = val;
            BindGrid();
        }
    }
    protected void lastBtnImg_Click(object sender, ImageClickEventArgs e)
    {
        // With no pages PageCount is 0, so val is -1 and the rebind is skipped.
        int val = dgCustomer.PageCount - 1;
        if ((val != -1) && (val < dgCustomer.PageCount))
        {
            dgCustomer.PageIndex = val;
            BindGrid();
        }
    }
    protected void PrevBtnImg_Click(object sender, ImageClickEventArgs e)
    {
        // On page 0 val becomes -1 and the handler does nothing.
        int val = dgCustomer.PageIndex - 1;
        if ((val != -1) && (val < dgCustomer.PageCount))
        {
            dgCustomer.PageIndex = val;
            BindGrid();
        }
    }

}
