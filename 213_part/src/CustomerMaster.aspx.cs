/*
 * Searches customer records through a set of filter controls, shows them in a paged grid, and
 * exports the current result to a spreadsheet file or a text download. Page_Load looks up the
 * session login's user type and disables the form for types other than "0", "1" and "6". It then
 * enables the export buttons when the per-login role XML file lists them. The search handlers
 * build a filter fragment with GetWhereClause and pass it to prFetchCustomerMaster, then copy
 * fixed and configured columns into a new DataSet kept in session under "ds" and "dtCustomers".
 * Paging and export handlers rebind from that session copy instead of querying again, and page
 * position travels between requests in session keys such as "CustMasterPgIndex".
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Xml.Linq;
using System.Data.Odbc;



public partial class CustomerMaster : System.Web.UI.Page
{
    //Implemented Paging.....

    #region --Declarations--

    GenClass cmGen = new GenClass();
    CustomerClass cmCust = new CustomerClass();
    /// <summary>
    /// Opened and closed only inside Page_Load for the user-type lookup; every other query goes
    /// through the helper classes using the same connection string.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Set by the navigation command handlers only so that their product can be stored as
    /// Session["Pages"] for btnSelectedRecord_Click.
    /// </summary>
    int Oldds, PageCount;

    /// <summary>
    /// Grid cell positions: CustomerID is 1, ERPCode is 2 and Route is 3. They are used in
    /// dgCustomer_RowDataBound, so reordering the grid's columns means updating these values.
    /// </summary>
    enum Colno { CustomerID = 1, ERPCode, Route }

    /// <summary>
    /// Criteria collects a readable filter summary such as "Branch = X,"; type holds the user type
    /// read in Page_Load and stays empty when no usermaster row matches.
    /// </summary>
    string Criteria = "", type = string.Empty;
    OdbcCommand cm;
    string strLoginId, strAreaId, strCustomer;
    #endregion


    /// <summary>
    /// Walks the control tree depth first. Web controls are switched off with Enabled = false,
    /// while HTML controls, which have no Enabled property, get Disabled = true.
    /// </summary>
    public void DisableForm(ControlCollection ctrls)
        {
            foreach (Control ctrl in ctrls)
            {
                if (ctrl is TextBox)
                    ((TextBox)ctrl).Enabled = false;

                if (ctrl is Button)
                    ((Button)ctrl).Enabled = false;

                if (ctrl is LinkButton)
                    ((LinkButton)ctrl).Enabled = false;

                else if (ctrl is DropDownList)
                    ((DropDownList)ctrl).Enabled = false;

                else if (ctrl is CheckBox)
                    ((CheckBox)ctrl).Enabled = false;

                else if (ctrl is RadioButton)
                    ((RadioButton)ctrl).Enabled = false;

                else if (ctrl is HtmlInputButton)
                    ((HtmlInputButton)ctrl).Disabled = true;

                else if (ctrl is HtmlInputText)
                    ((HtmlInputText)ctrl).Disabled = true;

                else if (ctrl is HtmlSelect)
                    ((HtmlSelect)ctrl).Disabled = true;

                else if (ctrl is HtmlInputCheckBox)
                    ((HtmlInputCheckBox)ctrl).Disabled = true;

                else if (ctrl is HtmlInputRadioButton)
                    ((HtmlInputRadioButton)ctrl).Disabled = true;

                // The recursion reaches inputs nested inside containers such as the form and
                // panels, which a flat loop over the page's top-level controls would miss.
                DisableForm(ctrl.Controls);

            }

        }

    private static string EscapeLiteral(string value)
    {
        // Doubles each single quote so the value stays inside one quoted SQL literal, e.g. O'Neil
        // becomes O''Neil; null is returned unchanged.
        return value == null ? value : value.Replace("'", "''");
    }

    private static string EscapeNestedLiteral(string value)
    {
        // Quadruples each quote for values placed in a literal that itself sits inside the quoted
        // argument of the exec statement. O'Neil becomes O''''Neil, which reads as O''Neil after
        // the outer argument is parsed and as O'Neil in the inner literal.
        return value == null ? value : value.Replace("'", "''''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        con.Open();
        cm = new OdbcCommand("select type from usermaster where id = ?", con);
        // A missing login is sent as DBNull, which matches no row under normal SQL NULL
        // comparison, so type stays empty and the user is treated as restricted.
        cm.Parameters.AddWithValue("@id", (object)strLoginId ?? DBNull.Value);
        // The first call checks that a row exists; the query then runs a second time to read the
        // value.
        if (cm.ExecuteScalar() != null)
        {
            type = cm.ExecuteScalar().ToString();
        }
        con.Close();

        // This check runs on every request, postbacks included, so restricted users get the
        // message, a disabled form and a hidden AddNewIds each time.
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

        // A disabled submit button does not post the form, so the script disables the button
        // against repeated clicks and then starts the postback itself through the generated
        // reference.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" +
                                 ClientScript.GetPostBackEventReference(btnGo, "").ToString());

        Export.Attributes.Add("onclick", "this.disabled=true;" +
                                 ClientScript.GetPostBackEventReference(Export, "").ToString());

        Text.Attributes.Add("onclick", "this.disabled=true;" +
                                 ClientScript.GetPostBackEventReference(Text, "").ToString());

        btnReset.Attributes.Add("onclick", "this.disabled=true;" +
                              ClientScript.GetPostBackEventReference(btnReset, "").ToString());

        // The area name cannot be typed into on the client; GetWhereClause applies the area filter
        // only when both this box and txtAreaID are non-empty.
        txtAreaName.Attributes.Add("readonly", "readonly");

        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        if (!Page.IsPostBack)
        {
            //........Caption Settings..............
            lblBranch.Text = cmGen.getLabelName("BRANCH");
            // Captions must be set before fillCombo runs, because each dropdown's "Select ..."
            // prompt is cut from the matching caption text.
            lblCustomerClass.Text = cmGen.getLabelName("CUSTOMERCLASS");
            lblCustomerClass2.Text = cmGen.getLabelName("CUSTOMERCLASS2");
            lblFirmName.Text = cmGen.getLabelName("FIRMNAME");
            lblOctroiZone.Text = cmGen.getLabelName("OCTROIZONE");
            lblCustomerGroup.Text = cmGen.getLabelName("CUSTOMERGROUP");
            lblLicenceNo.Text = cmGen.getLabelName("LICENCENO");
            lblLicenceType.Text = cmGen.getLabelName("LICENCETYPE");
            strCustomer = cmGen.getLabelName("PARTY");
            //........Caption Settings..............

            fillCombo();
            // Export and pager buttons stay hidden until a search returns rows.
            navigatorSetting(false); //Default setting

            // Convert.ToInt32 turns a missing session value into 0, which switches paging off; any
            // positive value becomes the page size.
            int gridPageCount = Convert.ToInt32(Session["RowCount"]);

            if (gridPageCount > 0)
            {
                dgCustomer.AllowPaging = true;
                dgCustomer.PageSize = gridPageCount;
            }
            else
            {
                dgCustomer.AllowPaging = false;
            }
        }
        XmlDocument doc = new XmlDocument();
        // Role entries come from treeimgs\<login>RoleAccess.XML under the application. A missing
        // file makes the load throw, and a null resolver keeps the reader from fetching external
        // resources the file refers to.
        XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        reader.WhitespaceHandling = WhitespaceHandling.None;
        reader.XmlResolver = null;
        doc.Load(reader);
        reader.Close();
        XmlNode root = doc.DocumentElement;
        // Flattens every text value in the role file into lbNodes, then looks for the two export
        // entries. ListItem.ToString returns the item's text.
        AddWithChildren(root, 1);
        foreach (ListItem strsearch in lbNodes.Items)
        {
            switch (strsearch.ToString())
            {
                case "Customer - ExportToExcel":
                    // This runs after DisableForm, so a matching role entry re-enables the export
                    // buttons even for a restricted user type.
                    Export.Enabled = true;
                    break;
                case "Customer - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }

        Response.Buffer = true;
        // An expiry date in the past together with no-cache makes the browser fetch the page again
        // rather than show a stored copy after a postback.
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    /// <summary>
    /// Depth-first walk over the role document. Element nodes have a null Value, so only
    /// text-bearing nodes add items; for example, &lt;a&gt;&lt;b&gt;X&lt;/b&gt;&lt;/a&gt; adds just
    /// "X".
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode node = xnod.FirstChild; node != null; node = node.NextSibling)
                {
                    AddWithChildren(node, intLevel + 1);
                }
            }
        }
    }

    #region --Web Form Designer generated code--

    /// <summary>
    /// Handlers are attached before base.OnInit, so they are in place when the page raises Load and
    /// the postback events.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);

    }

    /// <summary>
    /// Wires the search, reset, export and selected-record buttons and Page_Load; the grid and
    /// image-button handlers are not attached here.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Text.Click += new System.EventHandler(this.Text_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region --Methods--

    /// <summary>
    /// Each list is bound to distinct values and then gets a prompt inserted at index 0.
    /// GetWhereClause reads index 0 as "no filter". Each prompt drops the caption's last two
    /// characters, so "Branch :" yields "Select Branch", and a caption shorter than two characters
    /// would throw.
    /// </summary>
    private void fillCombo()
    {
        ddlOctroiZone.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT DISTINCT OCTROIZONE AS NAME, OCTROIZONEID AS ID FROM PCustomer ORDER BY NAME");
        ddlOctroiZone.DataTextField = "Name";
        ddlOctroiZone.DataValueField = "id";
        ddlOctroiZone.DataBind();
        ddlOctroiZone.Items.Insert(0, "Select " + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2));

        // Lists only the branches of customers whose area's AreaParentId contains one of the area
        // IDs mapped to the login; the login is escaped because it is concatenated into the text.
        ddlBranch.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct Branch as Name,BranchId as id from PCUSTOMER where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeLiteral(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY NAME");
        ddlBranch.DataTextField = "Name";
        ddlBranch.DataValueField = "id";
        ddlBranch.DataBind();
        ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

        ddlCustClass.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerClass as Name,CustomerClassId as id from PCUSTOMER ORDER BY NAME");
        ddlCustClass.DataTextField = "Name";
        ddlCustClass.DataValueField = "id";
        ddlCustClass.DataBind();
        ddlCustClass.Items.Insert(0, "Select " + lblCustomerClass.Text.Substring(0, lblCustomerClass.Text.Length - 2));

        ddlCustClass2.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct CustomerClass2 as Name,CustomerClass2Id as id from PCUSTOMER ORDER BY NAME");
        ddlCustClass2.DataTextField = "Name";
        ddlCustClass2.DataValueField = "id";
        ddlCustClass2.DataBind();
        ddlCustClass2.Items.Insert(0, "Select " + lblCustomerClass2.Text.Substring(0, lblCustomerClass2.Text.Length - 2));

        ddlLicType.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct licencetype as Name,licencetypeid as id from PCUSTOMER ORDER BY NAME");
        ddlLicType.DataTextField = "Name";
        ddlLicType.DataValueField = "id";
        ddlLicType.DataBind();
        ddlLicType.Items.Insert(0, "Select " + lblLicenceType.Text.Substring(0, lblLicenceType.Text.Length - 2));

        ddlFirmList.DataSource = cmGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], "select distinct Name,id from GroupFirmMaster ORDER BY NAME");
        ddlFirmList.DataTextField = "Name";
        ddlFirmList.DataValueField = "id";
        ddlFirmList.DataBind();
        ddlFirmList.Items.Insert(0, "Select " + lblFirmName.Text.Substring(0, lblFirmName.Text.Length - 2));

    }

    #region --GetWhereClause--

    /// <summary>
    /// Returns a string of " and ..." conditions with doubled quotes, ready to be embedded in a
    /// quoted exec argument. As a side effect it rebuilds Criteria and stores the summary in
    /// Session["CriteriaCustMaster"].
    /// </summary>
    private string GetWhereClause()
    {
        // Removing the old summary first means a search with no filters leaves no stale criteria
        // for the export heading.
        Session.Remove("CriteriaCustMaster");
        string x_whereClause = "";
        Criteria = "";

        if (ddlBranch.SelectedIndex != 0)
        {
            // Compares against the selected value, which fillCombo binds to BranchId, while the
            // summary shows the visible branch name.
            x_whereClause = " and branch =''" + EscapeNestedLiteral(ddlBranch.SelectedValue) + "'' ";
            Criteria = Criteria + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2) + " = " + ddlBranch.SelectedItem.Text + ",";
        }

        if (txtAreaID.Text != "" && txtAreaName.Text != "")
        {
            // Containment match: the customer's area qualifies when its AreaParentId string
            // contains the chosen area ID anywhere.
            x_whereClause = x_whereClause + " and AreaParentId like (''%" + EscapeNestedLiteral(txtAreaID.Text) + "%'')";
            Criteria = Criteria + "Area = " + txtAreaName.Text + ",";
        }

        if (ddlCustClass.SelectedIndex != 0)
        {
            x_whereClause = x_whereClause + " and customerclass =''" + EscapeNestedLiteral(ddlCustClass.SelectedValue) + "''";
            Criteria = Criteria + lblCustomerClass.Text.Substring(0, lblCustomerClass.Text.Length - 2) + " = " + ddlCustClass.SelectedItem.Text + ",";
        }
        if (ddlCustClass2.SelectedIndex != 0)
        {
            x_whereClause = x_whereClause + " and customerclass2 =''" + EscapeNestedLiteral(ddlCustClass2.SelectedValue) + "''";
            Criteria = Criteria + lblCustomerClass2.Text.Substring(0, lblCustomerClass2.Text.Length - 2) + " = " + ddlCustClass2.SelectedItem.Text + ",";
        }

        // The group filter uses the hidden ID, and applies only when the group text box is also
        // filled.
        if (txtCustomerGroup.Text.Trim() != "" && hdfCustomerid.Value.ToString() != "")
        {
            x_whereClause = x_whereClause + " and CUSTOMERGROUP =''" + EscapeNestedLiteral(hdfCustomerid.Value.ToString()) + "''";
            Criteria = Criteria + lblCustomerGroup.Text.Substring(0, lblCustomerGroup.Text.Length - 2) + " = " + txtCustomerGroup.Text + ",";
        }

        if (ddlLicType.SelectedIndex != 0)
        {
            x_whereClause = x_whereClause + " and LICENCETYPE =''" + EscapeNestedLiteral(ddlLicType.SelectedValue) + "'' ";
            Criteria = Criteria + lblLicenceType.Text.Substring(0, lblLicenceType.Text.Length - 2) + " = " + ddlLicType.SelectedItem.Text + ",";
        }

        if (ddlOctroiZone.SelectedIndex != 0)
        {
            x_whereClause = x_whereClause + " and OCTROIZONE =''" + EscapeNestedLiteral(ddlOctroiZone.SelectedValue) + "'' ";
            Criteria = Criteria + lblOctroiZone.Text.Substring(0, lblOctroiZone.Text.Length - 2) + " = " + ddlOctroiZone.SelectedItem.Text + ",";
        }

        if (ddlFirmList.SelectedIndex != 0)
        {
            x_whereClause = x_whereClause + " and groupfirmid =''" + EscapeNestedLiteral(ddlFirmList.SelectedValue) + "''";
            Criteria = Criteria + lblFirmName.Text.Substring(0, lblFirmName.Text.Length - 2) + " = " + ddlFirmList.SelectedItem.Text + ",";
        }

        if (txtLicenceNo.Text != "")
        {
            x_whereClause = x_whereClause + " and LicenceNo=''" + EscapeNestedLiteral(txtLicenceNo.Text) + "''";
            Criteria = Criteria + lblLicenceNo.Text.Substring(0, lblLicenceNo.Text.Length - 2) + " = " + txtLicenceNo.Text + ",";
        }

        if (txtSelsalixId.Text != "")
        {
            // IDs are left-padded with zeros to 15 characters, so "123" becomes "000000000000123"
            // before the comparison.
            x_whereClause = x_whereClause + " and CustomerId=''" + EscapeNestedLiteral(txtSelsalixId.Text.PadLeft(15, '0')) + "''";
            Criteria = Criteria + lblSelsalixId.Text.Substring(0, lblSelsalixId.Text.Length - 2) + " = " + (txtSelsalixId.Text) + ",";
        }

        if (Criteria != "")
        {
            // Drops the trailing comma, e.g. "Branch = North,Area = East," is stored as "Branch =
            // North,Area = East".
            Session["CriteriaCustMaster"] = Criteria.Substring(0, Criteria.Length - 1);
        }

        return x_whereClause;
    }

    #endregion

    #region --Events--

    private void btnGo_Click(object sender, System.EventArgs e)
    {
        DataSet dsNew = new DataSet();
        Session["Branch"] = ddlBranch.SelectedValue;
        // The name filter is added to Criteria after GetWhereClause has already saved the session
        // summary, so it does not appear in the stored criteria.
        string whereClause = GetWhereClause();

        string StrVar = "";
        if (txtName.Text != "")
        {
            StrVar = " and NAME Like ''%" + EscapeNestedLiteral(txtName.Text) + "%''";
            Criteria = Criteria + "Name Like " + txtName.Text + ",";
        }

        // Builds the call with three quoted arguments: user ID, filter fragment and name fragment.
        // For branch B1 and name Ram it reads: exec prFetchCustomerMaster'U1',' and branch =''B1''
        // ',' and NAME Like ''%Ram%'''.
        whereClause = "exec prFetchCustomerMaster'" + EscapeLiteral((string)Session["UserId"]) + "','" + whereClause + "','" + StrVar + "'";

        // A new search always starts on the first page.
        dgCustomer.PageIndex = 0;

        dsNew = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
        DataSet dsnewCol = new DataSet();
        DataTable dt = new DataTable();
        // Fixed columns come first, renamed from the result set: ContactPerson becomes "Contact
        // Person" and Telephone becomes "Phone".
        dt.Columns.Add("ID");
        dt.Columns.Add("UID");
        dt.Columns.Add("Name");
        dt.Columns.Add("Contact Person");
        dt.Columns.Add("Pin");
        dt.Columns.Add("Phone");
        dt.Columns.Add("ERPCode");
        dt.Columns.Add("LastEditDate");

        // The setting holds a comma-separated list of extra result columns. Names are used exactly
        // as split, without trimming, and each must exist in the procedure's result or the copy
        // below throws.
        String strFields = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where ID='RetailerMasterGridColumn'");
        if (strFields != "")
        {
            string[] GridFields = null;
            GridFields = strFields.Split(',');
            DataRow dr = null;
            for (int i = 0; i < GridFields.Length; i++)
            {
                // DataColumnCollection.Add throws if a configured name repeats a fixed column
                // name, compared without regard to case.
                dt.Columns.Add(GridFields[i]);
            }

            dsnewCol.Tables.Add(dt);
            foreach (DataRow row in dsNew.Tables[0].Rows)
            {
                dr = dsnewCol.Tables[0].NewRow();
                dr["ID"] = row["ID"];
                dr["UID"] = row["UID"];
                dr["Name"] = row["Name"];
                dr["Contact Person"] = row["ContactPerson"];
                dr["Pin"] = row["Pin"];
                dr["Phone"] = row["Telephone"];
                dr["ERPCode"] = row["ERPCode"];
                dr["LastEditDate"] = row["LastEditDate"];
                for (int j = 0; j < GridFields.Length; j++)
                {
                    String field = GridFields[j];
                    dr[field] = row[field];
                }
                dsnewCol.Tables[0].Rows.Add(dr);
            }
            dgCustomer.DataSource = dsnewCol;
            dgCustomer.DataBind();
            // The same DataSet is kept under two keys: "dtCustomers" feeds
            // dgCustomer_PageIndexChanging and "ds" feeds BindGrid and the exports.
            Session["dtCustomers"] = dsnewCol;
        }
        else
        {
            dsnewCol.Tables.Add(dt);
            DataRow dr = null;
            foreach (DataRow row in dsNew.Tables[0].Rows)
            {
                dr = dsnewCol.Tables[0].NewRow();
                dr["ID"] = row["ID"];
                dr["UID"] = row["UID"];
                dr["Name"] = row["Name"];
                dr["Contact Person"] = row["ContactPerson"];
                dr["Pin"] = row["Pin"];
                dr["Phone"] = row["Telephone"];
                dr["ERPCode"] = row["ERPCode"];
                dr["LastEditDate"] = row["LastEditDate"];
                dsnewCol.Tables[0].Rows.Add(dr);
            }
            dgCustomer.DataSource = dsnewCol;
            dgCustomer.DataBind();
            Session["dtCustomers"] = dsnewCol;
        }

        // Rows.Count is the number of rows on the page just bound, so the navigator shows whenever
        // the result is not empty.
        if (dgCustomer.Rows.Count != 0)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }

        Session["ds"] = dgCustomer.DataSource;
        // These lines show the export buttons even when the result is empty, overriding the
        // navigatorSetting(false) call just above.
        Export.Visible = true;
        Text.Visible = true;
        btnSelectedRecord.Visible = true;
        dgCustomer.PagerSettings.FirstPageText = "1";
        // The last-page link is labelled with the page count computed by the bind just made, e.g.
        // "3" for 25 rows at a page size of 10.
        dgCustomer.PagerSettings.LastPageText = dgCustomer.PageCount.ToString();
        dgCustomer.DataBind();
    }

    /// <summary>
    /// Rebinds from the session copy without querying again. If the session holds nothing, the grid
    /// binds to null and renders empty, yet the navigator is still shown.
    /// </summary>
    private void BindGrid() //For Resuable PageIndexChang, ItemCommand events
    {
        dgCustomer.DataSource = (DataSet)Session["ds"];
        dgCustomer.DataBind();
        navigatorSetting(true);
    }

    private void dgCustomer_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
        // The new index must be set before BindGrid so the bind renders that page.
        dgCustomer.PageIndex = e.NewPageIndex;
        BindGrid();
    }

    private void btnReset_Click(object sender, System.EventArgs e)
    {
        txtLicenceNo.Text = "";
        txtName.Text = "";
        // Clearing the selection makes each list fall back to its first item, the prompt at index
        // 0, which GetWhereClause treats as no filter.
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
        txtSelsalixId.Text="";
    }

    private void dgLeftNav_Command(Object sender, CommandEventArgs e)
    {
        // CommandArgument must hold a boxed int; a string argument would fail the cast. The three
        // navigation handlers are identical.
        dgCustomer.PageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
        Session["CustMasterPgCount"] = dgCustomer.PageCount;
        Session["OldDataSet"] = dgCustomer.Rows.Count;
        PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Multiplies the page count by the row count of the page just shown. For 4 pages showing
        // 10 rows this gives 40; on a last page of 5 rows it gives 20. btnSelectedRecord_Click
        // compares this value with the previous row count.
        Session["Pages"] = PageCount * Oldds;
    }

    private void dgCenterNav_Command(Object sender, CommandEventArgs e)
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

    private void dgRightNav_Command(Object sender, CommandEventArgs e)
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
    /// Toggles the export buttons together with the four pager images; PagerSetting below toggles
    /// only the pager images.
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

    private void Export_Click(object sender, EventArgs e)
    {
        Export exp = new Export();
        String Data = "";
        string attachment = string.Empty;
        string path = string.Empty;
        string code = string.Empty;
        // The file name joins the session user name with a timestamp in yyyyMMMddhhmmss form. The
        // hour uses the 12-hour hh pattern, so a morning and an evening export at the same clock
        // time share a name.
        attachment = (String)Session["UserName"] + "_CustomerMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        // The file is written under the page's own folder, so the client script below can open it
        // by its relative name.
        path = Server.MapPath(attachment);
        // Deleting first matters because AppendText would otherwise add to an existing file with
        // the same name.
        if (System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
        }
        // The export uses the last result stored in Session["ds"] and the criteria summary from
        // the most recent GetWhereClause call.
        Data = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], cmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1),(string)Session["CriteriaCustMaster"], "", "", (DataSet)Session["ds"], true, true);

        System.IO.StreamWriter outfile = System.IO.File.AppendText(path);
        outfile.WriteLine(Data);
        outfile.Close();
        // Session["IsExcel"] must be set; ToString on a missing value throws before the file can
        // be converted.
        bool isConvert = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isConvert)
        {
            cmGen.SaveAsExcel(path);
        }
        code = "<script language=JavaScript>" + "window.open('" + attachment + "','CustomerMaster'" + ",'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "</script>";
        // The script is registered only once per response under the key "clientScript"; it opens
        // the written file in a new window when the page loads.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", code);
        }
        // Rebinding from session keeps the grid filled on the page returned after the export.
        BindGrid();
    }

    private void Text_Click(object sender, EventArgs e)
    {
        string attachment = "CustomerMaster.txt";
        string title = "Customer Master";
        string form = "text";
        Export exp = new Export();
        Response.Clear();
        // The header makes the browser save the response as CustomerMaster.txt instead of
        // displaying it.
        Response.AddHeader("content-disposition", "attachment;filename=" + attachment);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + form;
        string Data = "";
        Data = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], title, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(Data);
        // Response.End ends the request, so the lines after it do not take effect in this
        // response.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
        BindGrid();
    }

    /// <summary>
    /// Runs the search again with the current filters and tries to keep the user on the page they
    /// were viewing, using row and page figures saved by earlier requests.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        string whereClause = GetWhereClause();
        string StrVar = "";
        if (txtName.Text != "")
        {
            StrVar = " and NAME Like ''%" + EscapeNestedLiteral(txtName.Text) + "%''";
            Criteria = Criteria + "Name Like " + txtName.Text + ",";
        }
        // These values come from earlier requests: the previous result's row count, the saved page
        // index and count, and the page size. All of them read as 0 when absent.
        int dsCount = Convert.ToInt32(Session["SessiondsSELECT"]);
        int myPageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
        int Rowscount = Convert.ToInt32(Session["RowCount"]);
        int pagecount = Convert.ToInt32(Session["CustMasterPgCount"]);
        int mypagecount = pagecount - 1;

        whereClause = "exec prFetchCustomerMaster '" + EscapeLiteral((string)Session["UserId"]) + "','" + whereClause + "','" + StrVar + "'";
        int RemainingPages;

        DataSet dsNew = cmCust.Search(ConfigurationSettings.AppSettings["ConnectionString"], whereClause);
        DataSet dsnewCol = new DataSet();
        DataTable dt = new DataTable();
        dt.Columns.Add("ID");
        dt.Columns.Add("UID");
        dt.Columns.Add("Name");
        dt.Columns.Add("Contact Person");
        dt.Columns.Add("Pin");
        dt.Columns.Add("Phone");
        dt.Columns.Add("ERPCode");
        dt.Columns.Add("LastEditDate");

        String strFields = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from settings where ID='RetailerMasterGridColumn'");
        if (strFields != "")
        {
            string[] GridFields = null;
            GridFields = strFields.Split(',');
            DataRow dr = null;
            for (int i = 0; i < GridFields.Length; i++)
            {
                dt.Columns.Add(GridFields[i]);
            }

            dsnewCol.Tables.Add(dt);
            foreach (DataRow row in dsNew.Tables[0].Rows)
            {
                dr = dsnewCol.Tables[0].NewRow();
                dr["ID"] = row["ID"];
                dr["UID"] = row["UID"];
                dr["Name"] = row["Name"];
                dr["Contact Person"] = row["ContactPerson"];
                dr["Pin"] = row["Pin"];
                dr["Phone"] = row["Telephone"];
                dr["ERPCode"] = row["ERPCode"];
                dr["LastEditDate"] = row["LastEditDate"];
                for (int j = 0; j < GridFields.Length; j++)
                {
                    String field = GridFields[j];
                    dr[field] = row[field];
                }
                dsnewCol.Tables[0].Rows.Add(dr);
            }
            dgCustomer.DataSource = dsnewCol;
            dgCustomer.DataBind();
            Session["dtCustomers"] = dsnewCol;
        }
        else
        {
            dsnewCol.Tables.Add(dt);
            DataRow dr = null;
            foreach (DataRow row in dsNew.Tables[0].Rows)
            {
                dr = dsnewCol.Tables[0].NewRow();
                dr["ID"] = row["ID"];
                dr["UID"] = row["UID"];
                dr["Name"] = row["Name"];
                dr["Contact Person"] = row["ContactPerson"];
                dr["Pin"] = row["Pin"];
                dr["Phone"] = row["Telephone"];
                dr["ERPCode"] = row["ERPCode"];
                dr["LastEditDate"] = row["LastEditDate"];
                dsnewCol.Tables[0].Rows.Add(dr);
            }
            dgCustomer.DataSource = dsnewCol;
            dgCustomer.DataBind();
            Session["dtCustomers"] = dsnewCol;
        }

        // Saves the new row count for the next call; the page decision below still uses the
        // previous count.
        Session["SessiondsSELECT"] = dsnewCol.Tables[0].Rows.Count;

        if (Rowscount == 0)
        {
            RemainingPages = 0;
        }
        else
        {
            // Rows on a partial last page of the previous result; 0 means the previous count
            // filled whole pages, e.g. 30 rows at 10 per page.
            RemainingPages = dsCount % Rowscount;
        }
        int TotalPages = Convert.ToInt32(Session["Pages"]);

        // A previous result smaller than one page, including the first call when the count is 0,
        // goes to page 0. A saved page before the last is kept as it is.
        if (dsCount < Rowscount)
        {
            dgCustomer.PageIndex = 0;
            dgCustomer.DataBind();
        }
        else if (myPageIndex < mypagecount)
        {
            dgCustomer.PageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
            dgCustomer.DataBind();
        }
        else if (RemainingPages == 0)
        {
            // When the previous result filled whole pages exactly, page 0 stays put. Otherwise the
            // saved page is kept if the previous count equals Session["Pages"], and in all other
            // cases the grid steps back one page. For example, 30 rows at 10 per page on page 2
            // with Pages = 30 stays on page 2.
            int CondTrue = myPageIndex - 1;
            if (CondTrue < 0)
            {
                dgCustomer.PageIndex = Convert.ToInt32(Session["CustMasterPgIndex"]);
                dgCustomer.DataBind();
            }
            else if (dsCount == TotalPages)
            {
                dgCustomer.PageIndex = myPageIndex;
                dgCustomer.DataBind();
                Session["CustMasterPgIndex"] = dgCustomer.PageIndex;
            }
            else
            {
                dgCustomer.PageIndex = myPageIndex - 1;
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
        // The new result replaces the session copy, so later paging and exports use it.
        Session["ds"] = dsnewCol;
        Export.Visible = true;
        Text.Visible = true;
    }
    #endregion

    #region --To View the AreaID--

    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // Both IDs are URL-encoded; a missing UserAreaID makes ToString throw.
        string strURL = "ViewAreaTreeImage.aspx?parentName=CustomerMaster&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);

        // The URL is encoded for JavaScript because it is placed inside a quoted script string. A
        // blank window is opened first and then pointed at the tree page.
        String sScript = "<Script language=javascript>" +
                      "mywin=window.open('','ViewAreaTreeImage'" +
                      ",'status=no,width=500,height=610,left=230,top=80');" +
                      " mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strURL) + "';" +
                      "mywin.focus();" +
                      "</script>";

        // Response.Write puts the script into the output ahead of the page markup.
        Response.Write(sScript);
    }

    protected void dgCustomer_RowDataBound(Object sender, GridViewRowEventArgs e)
    {

        // The header cells at the CustomerID and ERPCode positions are hidden, so the header
        // columns line up with the data rows hidden below.
        if (e.Row.RowType == DataControlRowType.Header)
        {
            //header row
            e.Row.Cells[(int)Colno.CustomerID].Visible = false;
            e.Row.Cells[(int)Colno.ERPCode].Visible = false;
        }

        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            HyperLink hpLink = new HyperLink();
            // Both cell texts are read before those cells are hidden; they become the ID and UID
            // query values of the details popup.
            string empid = e.Row.Cells[(int)Colno.CustomerID].Text;
            string empid2 = e.Row.Cells[(int)Colno.ERPCode].Text;
            hpLink.Attributes.Add("onclick", "window.open('CustomerDetails.aspx?ID=" + empid+ " &UID=" + empid2+
                   "','OpenPop','width=1020,height=500,left=0,top=0,resizable=no,scrollbars=no');");
            hpLink.NavigateUrl = "#";
            hpLink.Text = e.Row.Cells[(int)Colno.Route].Text;
            // Once the cell has a child control it renders the link instead of its Text, so the
            // Route text shows as a link that opens the popup, while "#" keeps the page from
            // navigating.
            e.Row.Cells[(int)Colno.Route].Controls.Add(hpLink);

          e.Row.Cells[(int)Colno.CustomerID].Visible = false;
          e.Row.Cells[(int)Colno.ERPCode].Visible = false;
        }

    }
    #endregion

    #region --Methods--New Event For Navigation--

    protected void dgCustomer_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // Negative indexes are ignored. If the session has no result, the index changes but the
        // grid is not rebound.
        if (e.NewPageIndex >= 0)
        {
            dgCustomer.PageIndex = e.NewPageIndex;
            DataSet objSubject = new DataSet();
            if (Session["dtCustomers"] != null)
            {
                objSubject = (DataSet)Session["dtCustomers"];
                dgCustomer.DataSource = objSubject;
                dgCustomer.DataBind();
            }

        }

    }

    private void PagerSetting(Boolean val)
    {
        firstBtnImg.Visible = val;
        PrevBtnImg.Visible = val;
        nextBtnImg.Visible = val;
        lastBtnImg.Visible = val;
    }

    protected void firstBtnImg_Click(object sender, ImageClickEventArgs e)
    {
        int x_pageNumber = 0;
        dgCustomer.PageIndex = x_pageNumber;
        BindGrid();
    }

    protected void nextBtnImg_Click(object sender, ImageClickEventArgs e)
    {
        int x_pageNumber = dgCustomer.PageIndex + 1;
        // The -1 check stops "previous" at page 0; the upper bound keeps "next" from going past
        // the last page.
        if (x_pageNumber != -1 && x_pageNumber < dgCustomer.PageCount)
        {
            dgCustomer.PageIndex = x_pageNumber;
            BindGrid();
        }
    }

    protected void lastBtnImg_Click(object sender, ImageClickEventArgs e)
    {
        // With no pages PageCount is 0, so the target is -1 and the guard skips the bind.
        int x_pageNumber = dgCustomer.PageCount - 1;
        if (x_pageNumber != -1 && x_pageNumber < dgCustomer.PageCount)
        {
            dgCustomer.PageIndex = x_pageNumber;
            BindGrid();
        }
    }

    protected void PrevBtnImg_Click(object sender, ImageClickEventArgs e)
    {
        // From page 0 the target is -1, which the guard rejects, leaving the grid where it is.
        int x_pageNumber = dgCustomer.PageIndex - 1;
        if (x_pageNumber != -1 && x_pageNumber < dgCustomer.PageCount)
        {
            dgCustomer.PageIndex = x_pageNumber;
            BindGrid();
        }
    }
    #endregion
    #endregion
}
