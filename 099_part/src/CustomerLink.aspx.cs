/*
 * Lets a user look up customer link records by state or branch, distributor, link type, a
 * has-sales flag and two codes, runs the prCustomerLink stored procedure over ODBC, and shows the
 * rows in a paged grid. On first load, Page_Load builds label texts from configured names and
 * fills the distributor and state or branch lists. On every request it reads a per-login XML file
 * to decide which export buttons are enabled. FillGrid stores its result in session as "ds" (the
 * DataSet) and "dsCustomerLink" (its first table), and the pager and export handlers read those
 * entries back, so a search has to run first. Each filter change calls SetContextKey, which clears
 * the grid and rebuilds the autocomplete context key.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;

public partial class CustomerLink : System.Web.UI.Page
{
    /// <summary>
    /// customerLink supplies the area id and distributor lists; objGen supplies label names,
    /// single-value lookups and combo data sets.
    /// </summary>
    Linking customerLink = new Linking();
    GenClass objGen = new GenClass();

    /// <summary>
    /// Holds the distributor data set while the list is bound; it is disposed once binding is done.
    /// </summary>
    private DataSet ds = null;
    private string strCustomerName;
    /// <summary>
    /// Oldds and PageCount are set only by the pager handlers, where they give the value stored in
    /// Session["Pages"].
    /// </summary>
    private int Oldds;
    private int PageCount;
    /// <summary>
    /// Recomputed on every request in Page_Load, because btReset_Click also uses it on postbacks.
    /// </summary>
    private string AreaId = "";
    private string strQuery = string.Empty;
    string strLoginId;
    string UserId;

    /// <summary>
    /// A new DataSet is made for each request, so after FillGrid its Tables[0] holds only that
    /// query's rows.
    /// </summary>
    DataSet dsCustomerLink = new DataSet();
    string strProcedureQuery = string.Empty;
    /// <summary>
    /// Used only by FillGrid's data adapter, which opens and closes the connection around Fill.
    /// </summary>
    OdbcConnection odbcconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();

    DataView dataView;
    /// <summary>
    /// Filled by splitting hdfCustomerid on '_': element 0 is the customer code, and element 1,
    /// when present, may be "LOG".
    /// </summary>
    string[] strCustomerID;


    private void Page_Load(object sender, EventArgs e)
    {
        // Each button disables itself when clicked and then posts back through its own postback
        // reference, so a second click can't submit again while the first request runs.
        btSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btSearch, "").ToString());
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, "").ToString());
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, "").ToString());
        btReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btReset, "").ToString());

        // The login id names the role access XML file read on every request; the user id limits
        // area and distributor queries to that user.
        strLoginId = (string)Session["LoginId"];

        string conStr = ConfigurationSettings.AppSettings["ConnectionString"];
        UserId = (string)Session["UserId"];
        AreaId = customerLink.GetAreaId(conStr, UserId);

        if (!Page.IsPostBack)
        {
            
            lblErrorMsg.Text = "";
            lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
            strCustomerName = objGen.getLabelName("PARTY");
            // Every label built from a configured name drops that name's last two characters, so a
            // name of "Customer :" becomes "Customer". A configured name shorter than two
            // characters makes Substring throw.
            TextBoxWatermarkExtender1.WatermarkText = "Enter " + strCustomerName.Substring(0, strCustomerName.Length - 2) + " Name";
            rbnType.Items[0].Text = "New " + strCustomerName.Substring(0, strCustomerName.Length - 2);
            rbnType.Items[1].Text = "Linked " + strCustomerName.Substring(0, strCustomerName.Length - 2);
            lblCustomers.Text = strCustomerName;
            // Removes any colon left after the trim, then adds its own " Code:" suffix.
            lblCCode.Text = strCustomerName.Substring(0, strCustomerName.Length - 2).Replace(":", "") + " Code:";
            dgCustomerLink.Columns[3].HeaderText = strCustomerName.Substring(0, strCustomerName.Length - 2);
            dgCustomerLink.Columns[1].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
            navigatorsetting(false);
            
            // The entry inserted at index 0 means no distributor filter. Items.Insert with a
            // string gives the item a value equal to its text, and FillGrid relies on that when it
            // compares SelectedValue with the same "All ..." text.
            ds = customerLink.FillDistributor(conStr, "DistributorMaster", AreaId, "distributordetails", "distributorid", UserId);
            cmbDistributor.DataSource = ds.Tables["DistributorMaster"];
            cmbDistributor.DataTextField = "ContactPerson";
            cmbDistributor.DataValueField = "Id";
            cmbDistributor.DataBind();
            cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
            ds.Dispose();

            // The level name found through the pdistributorstate setting is used as a column-name
            // prefix. For example, "State" selects StateID and State from AreaLevelMaster.
            strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
            string strStateText = objGen.ReturnScaler(conStr, strQuery);
            // When the level name is empty, ddlState is left unbound, and every "SelectedIndex >
            // 0" test on it fails later.
            if (strStateText == "")
            {
                lblErrorMsg.Text = "Required settings are blank.";
            }
            else
            {
                strQuery = "select Name from settings where id='LinkFilter'";
                string strStateYes = objGen.ReturnScaler(conStr, strQuery);

                // A LinkFilter that is empty or "STATE" filters by area level; any other value
                // switches to branch filtering on pdistributor. FillGrid and
                // ddlState_SelectedIndexChanged make the same choice, so all three places must
                // agree.
                if (strStateYes == "" || strStateYes == "STATE")
                {
                    lblState.Text = strStateText + " : ";
                    strQuery = "select distinct " + strStateText + "ID as ID," + strStateText + " as NAME from AreaLevelMaster where " + strStateText + "ID is not null order by " + strStateText + "";
                    DataSet ds = objGen.FillCombo(conStr, "State", strQuery);
                    ddlState.DataSource = ds;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    // The placeholder at index 0 is why the rest of the page treats SelectedIndex
                    // > 0 as a real choice.
                    ddlState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select " + strStateText + ""));
                }
                else
                {
                    lblState.Text = "Branch : ";
                    strQuery = "select distinct branchid as Id,branch as Name from pdistributor order by Branch";
                    DataSet ds = objGen.FillCombo(conStr, "Branch", strQuery);
                    ddlState.DataSource = ds;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    ddlState.Items.Insert(0, new System.Web.UI.WebControls.ListItem("Select Branch"));
                }
            }
            // Runs after the lists are bound, so the autocomplete key starts from the default
            // selections.
            SetContextKey();

            // A missing RowCount converts to 0, which turns paging off; a positive value becomes
            // the grid's page size.
            int intRow = Convert.ToInt32(Session["RowCount"]);
            if (intRow > 0)
            {
                dgCustomerLink.AllowPaging = true;
                dgCustomerLink.PageSize = intRow;
            }
            else
            {
                dgCustomerLink.AllowPaging = false;
            }
        }

        // Runs on every request, postbacks included. The file path is treeimgs\ plus the login id
        // plus RoleAccess.XML, and a missing file makes the load throw.
        XmlTextReader textReader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + strLoginId + "RoleAccess.XML"));
        textReader.WhitespaceHandling = WhitespaceHandling.None;
        XmlDocument xmldoc = new XmlDocument();
        xmldoc.Load(textReader);
        textReader.Close();
        XmlNode xmlnod = xmldoc.DocumentElement;

        // lbNodes gets the text values from the role file. Only two exact strings enable the Excel
        // and text export buttons, and this code never disables them.
        AddWithChildren(xmlnod, 1);

        foreach (ListItem li in lbNodes.Items)
        {
            switch (li.ToString())
            {
                case "Retailer Link - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Retailer Link - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Walks the tree depth first and adds to lbNodes, in document order, each node whose Value
    /// isn't null, such as text nodes. Elements have a null Value and are only descended into. The
    /// attribute loop adds nothing, so attribute values never reach the list.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strSpace = new string(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            string strValue = xnod.Value;
            lbNodes.Items.Add(strValue);
        }
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attrColl = xnod.Attributes;
            foreach (XmlNode xnodAttr in attrColl)
            {
            }
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodNode = xnod.FirstChild; xnodNode != null; xnodNode = xnodNode.NextSibling)
                {
                    AddWithChildren(xnodNode, intLevel + 1);
                }
            }
        }
    }

   
    #region Web Form Designer generated code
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
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btReset.Click += new System.EventHandler(this.btReset_Click);
        this.cmbDistributor.SelectedIndexChanged += new System.EventHandler(this.cmbDistributor_SelectedIndexChanged);
        this.cmbCustomer.SelectedIndexChanged += new System.EventHandler(this.cmbCustomer_SelectedIndexChanged);
        this.cmbOption.SelectedIndexChanged += new System.EventHandler(this.cmbOption_SelectedIndexChanged);
        this.btnSelectedRecord.Click += new System.EventHandler(this.btnSelectedRecord_Click);
        this.dgCustomerLink.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dgCustomerLink_ItemCommand);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    private void cmbCustomer_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Shows or hides all three pager controls and all three export buttons together, based on
    /// whether the grid has rows.
    /// </summary>
    public void navigatorsetting(Boolean Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
        Export.Visible = Value;
        Text.Visible = Value;
        BtnExportToCsv.Visible = Value;
    }

    /// <summary>
    /// Sets the stored page index to 0 before FillGrid, so a new search always opens on the first
    /// page.
    /// </summary>
    private void btSearch_Click(object sender, System.EventArgs e)
    {
        Session["CustLinkPgIndex"] = 0;
        dgCustomerLink.DataSource = null;
        dgCustomerLink.DataBind();

        lblErrorMsg.Text = "";
        dgCustomerLink.CurrentPageIndex = 0;
        Export.Visible = true;
        Text.Visible = true;
        BtnExportToCsv.Visible = true;
        FillGrid();
            if (dgCustomerLink.Items.Count > 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
        // The selected-record button becomes visible after any search, even one that returns no
        // rows.
        btnSelectedRecord.Visible = true;
    }

    /// <summary>
    /// Builds the ten procedure parameters from the current filters, runs prCustomerLink, caches
    /// the result in session, and binds the grid at the stored page index.
    /// </summary>
    private void FillGrid()
    {
        string conStr = ConfigurationSettings.AppSettings["ConnectionString"];
        string strField = "";
        string strStateText = "";

        int intRType = 0;
        int intHSales = 0;
        int intCustomerAvail = 0;
        string strDistri = string.Empty;
        string strState = string.Empty;
        string strCode = string.Empty;
        string strCCode = string.Empty;
        string strType = string.Empty;

        // The state column name is sent only when a state or branch is chosen and LinkFilter is in
        // state mode. In branch mode StateField stays "" while State still carries the branch id,
        // so choosing branch "B1" sends "" and "B1".
        if (ddlState.SelectedIndex > 0)
        {
            strField = "select Name from settings where id='LinkFilter'";
            string strStateYes = objGen.ReturnScaler(conStr, strField);

            if (strStateYes == "" || strStateYes == "STATE")
            {
                strField = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                strStateText = objGen.ReturnScaler(conStr, strField);
            }
        }
        if (!String.IsNullOrEmpty(strStateText))
        {
            // For example, the level name "State" becomes "StateId", the column name passed as
            // @StateField.
            strStateText = strStateText + "Id";
        }
        else
        {
            strStateText = "";
        }

        if (ddlState.SelectedIndex > 0)
        {
            strState = ddlState.SelectedValue;
        }
        else
        {
            strState = "";
        }

        strCode = txtCode.Text;
        // With the "All ..." entry selected, SelectedValue equals that text, so the distributor
        // parameter is sent as "".
        if (cmbDistributor.SelectedValue != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
        {
            strDistri = cmbDistributor.SelectedValue;
        }
        else
        {
            strDistri = "";
        }

        // A value of "Linked" gives type 0 and "New" gives 1; any other value keeps the default of
        // 0.
        if (Convert.ToString(rbnType.SelectedValue) == "Linked")
        {
            intRType = 0;
        }

        if (Convert.ToString(rbnType.SelectedValue) == "New")
        {
            intRType = 1;
        }

        if (chkHasSales.Checked)
        {
            intHSales = 1;
        }
        // Clearing the hidden id when the code box is empty stops an earlier autocomplete pick
        // from still filtering the search.
        if (txtCustomerCode.Text.Trim() == "")
        {
            hdfCustomerid.Value = "";
        }
        // For example, "C001_LOG" gives code "C001" and type "LOG", while "C001" gives only the
        // code. Splitting an empty value gives one empty element, so the array is never empty.
        strCustomerID = hdfCustomerid.Value.ToString().Split('_');

        if (txtCustomerCode.Text != "" && hdfCustomerid.Value.ToString() != "")
        {
            strCCode = strCustomerID[0];
        }

        if (strCustomerID.Length > 1)
        {
            if (strCustomerID[1] == "LOG")
            {
                strType = strCustomerID[1];
            }

        }

             // The part count is 1 for an empty or single value and 2 for a value such as
             // "C001_LOG".
             intCustomerAvail = strCustomerID.Length;
          // ODBC binds the ? markers by position, not by name, so the AddWithValue calls below
          // must stay in the procedure's parameter order.
          strProcedureQuery = "EXEC prCustomerLink ?,?,?,?,?,?,?,?,?,?";

        OdbcDataAdapter da = new OdbcDataAdapter(strProcedureQuery, odbcconn);
        // A timeout of 0 lets the procedure run with no time limit.
        da.SelectCommand.CommandTimeout = 0;
        da.SelectCommand.Parameters.AddWithValue("@UserId", UserId ?? "");
        da.SelectCommand.Parameters.AddWithValue("@StateField", strStateText);
        da.SelectCommand.Parameters.AddWithValue("@State", strState ?? "");
        da.SelectCommand.Parameters.AddWithValue("@Distributor", strDistri ?? "");
        da.SelectCommand.Parameters.AddWithValue("@Type", intRType.ToString());
        da.SelectCommand.Parameters.AddWithValue("@HasSales", intHSales.ToString());
        da.SelectCommand.Parameters.AddWithValue("@Code", strCode ?? "");
        da.SelectCommand.Parameters.AddWithValue("@CustomerCode", strCCode ?? "");
        da.SelectCommand.Parameters.AddWithValue("@CustomerType", strType ?? "");
        da.SelectCommand.Parameters.AddWithValue("@CustomerAvail", intCustomerAvail.ToString());
        da.Fill(dsCustomerLink);

        // The exports read the whole DataSet from "ds", and the pager handlers rebind from the
        // table stored under "dsCustomerLink".
        Session["ds"] = dsCustomerLink;

        int TotalRow = dsCustomerLink.Tables[0].Rows.Count;
        int intPgIndex = 0;
        // The stored index is 0 after a search or an option change; otherwise it is the last page
        // chosen in a pager.
        if (Session["CustLinkPgIndex"] != null)
        {
            intPgIndex = int.Parse(Session["CustLinkPgIndex"].ToString());
        }

        // A stored page index beyond the last page of the new result is moved to the last page.
        // For example, 20 rows with a page size of 10 and index 2 shows index 1.
        int intLastPage = TotalRow > 0 ? (TotalRow - 1) / dgCustomerLink.PageSize : 0;
        if (intPgIndex > intLastPage)
        {
            dgCustomerLink.CurrentPageIndex = intLastPage;
        }
        else
        {
            dgCustomerLink.CurrentPageIndex = intPgIndex;
        }

        Session["dsCustomerLink"] = dsCustomerLink.Tables[0];
        dgCustomerLink.DataSource = dsCustomerLink.Tables[0];
        dgCustomerLink.DataBind();
    }

    private void dgCustomerLink_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        // Opens NewLink.aspx in a popup, filled from the clicked row. Each value is URL-encoded
        // for the query string, and the whole URL is JavaScript-string-encoded because it sits
        // inside a quoted script literal.
        if (e.CommandName == "Edit")
        {
            string distributorID = "";
            // When the list has items and "All ..." is selected, the distributor id sent is that
            // "All ..." text. Only an empty list gives "".
            if (cmbDistributor.SelectedIndex != -1)
            {
                distributorID = cmbDistributor.SelectedValue;
            }
            LinkButton lb = (LinkButton)e.Item.FindControl("Linkbutton1");

            String Dcode1 = lb.Text;
            // The cell indexes follow the grid's column order, so moving columns in the markup
            // changes which values are sent.
            String Dname1 = e.Item.Cells[2].Text;
            String customerId = lb.CommandArgument;
            String Area = e.Item.Cells[3].Text;
            String LicenceType = e.Item.Cells[4].Text;
            String LicenceNo = e.Item.Cells[5].Text;

            string strAlert = "NewLink.aspx?DistributorId=" + HttpUtility.UrlEncode(distributorID) + "&CustomerCode=" + HttpUtility.UrlEncode(Dcode1) + "&CustomerName=" + HttpUtility.UrlEncode(Dname1) + "&LicenceType=" + HttpUtility.UrlEncode(LicenceType) + "&LicenceNo=" + HttpUtility.UrlEncode(LicenceNo) + "&CustomerId=" + HttpUtility.UrlEncode(customerId) + "&Area=" + HttpUtility.UrlEncode(Area);
            string sb = "<Script language=javascript>mywin=window.open('','insert','status=no,scrollbars=1,width=830,height=400,location=center,top=125');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strAlert) + "';mywin.focus();</script>";
            // Response.Write places the script ahead of the page markup, and the browser runs it
            // as it reads the response.
            Response.Write(sb);
        }
    }
    /// <summary>
    /// Puts the filters back to their defaults and hides the grid, pagers and buttons. The session
    /// entries "ds", "dsCustomerLink" and "CustLinkPgIndex" keep their values.
    /// </summary>
    private void btReset_Click(object sender, System.EventArgs e)
    {
        string conStr = ConfigurationSettings.AppSettings["ConnectionString"];
        cmbDistributor.SelectedIndex = 0;
        ds = customerLink.FillDistributor(conStr, "CustomerMaster", AreaId, "customerdetails", "customerid", UserId);
        txtCode.Text = "";
        // Setting SelectedValue throws if no item has the value "New".
        rbnType.SelectedValue = "New";
        cmbOption.SelectedIndex = 0;
        cmbOption.Enabled = true;
        dgCustomerLink.DataSource = null;
        dgCustomerLink.DataBind();
        txtCustomerCode.Text = "";
        navigatorsetting(false);
        btnSelectedRecord.Visible = false;
        chkHasSales.Checked = false;
        lblErrorMsg.Text = "";
    }

    /// <summary>
    /// CommandArgument carries the target page index as an int. The index is stored so that
    /// btnSelectedRecord can come back to this page, and the grid is rebound from the cached table
    /// without running the procedure again.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgCustomerLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["CustLinkPgIndex"] = dgCustomerLink.CurrentPageIndex;
        BindGrid();
        Session["CustLinkPgCount"] = dgCustomerLink.PageCount;
        Session["OldDataSet"] = dgCustomerLink.Items.Count;
        PageCount = Convert.ToInt32(Session["CustLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the rows shown on the current page. For example, 3 pages
        // with 10 rows shown gives 30, and 3 pages with 4 rows shown on the last page gives 12.
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Works the same way as the other two pager handlers, so paging gives the same result
    /// whichever pager is used.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgCustomerLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["CustLinkPgIndex"] = dgCustomerLink.CurrentPageIndex;
        BindGrid();
        Session["CustLinkPgCount"] = dgCustomerLink.PageCount;
        Session["OldDataSet"] = dgCustomerLink.Items.Count;
        PageCount = Convert.ToInt32(Session["CustLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Works the same way as the other two pager handlers; all three store the same session keys.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgCustomerLink.CurrentPageIndex = (int)e.CommandArgument;
        Session["CustLinkPgIndex"] = dgCustomerLink.CurrentPageIndex;
        BindGrid();
        Session["CustLinkPgCount"] = dgCustomerLink.PageCount;
        Session["OldDataSet"] = dgCustomerLink.Items.Count;
        PageCount = Convert.ToInt32(Session["CustLinkPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Runs the procedure again with the current filters. FillGrid then sets the page index from
    /// session, moved back to the last page if the new result is shorter.
    /// </summary>
    private void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {
        dgCustomerLink.CurrentPageIndex = Convert.ToInt32(Session["CustLinkPgIndex"]);
        FillGrid();
        if (dgCustomerLink.Items.Count > 0)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
    }

    /// <summary>
    /// Only resets the stored page index, so the next FillGrid starts at page 0.
    /// </summary>
    private void cmbOption_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        Session["CustLinkPgIndex"] = 0;
    }
    /// <summary>
    /// Writes the export text for the last search into a file under the application root, converts
    /// it to a workbook when IsExcel is set, and opens the file in a new browser window.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
   {
      
      Export export = new Export();
      String strExcelCreation = "";
      string strTxtFileName = string.Empty;
      string path = string.Empty;
      string strClientFileName = string.Empty;
      // The file name is the session user name, the customer label, "Link_" and a timestamp.
      // Parsing Now's string form drops fractions of a second, and "hh" is the 12-hour clock.
      strTxtFileName = (string)Session["UserName"] + "_" + lblCustomers.Text.Substring(0, lblCustomers.Text.Length - 2).Replace(":", "") + "Link_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
      path = Server.MapPath(strTxtFileName);
      string strFilter = string.Empty;

      // strFilter is a readable summary of the active filters, built from the label texts and
      // passed to the export header.
      if (ddlState.SelectedIndex > 0)
      {
          strFilter = lblState.Text + " " + ddlState.SelectedItem.Text + " ";
      }

      if (cmbDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
      {
          strFilter = strFilter + lblDistributor.Text + " " + cmbDistributor.SelectedItem.ToString() + ", ";
      }

      strFilter = strFilter + " Search For :" + rbnType.SelectedItem.Text + ", ";

      if (txtCustomerCode.Text.Trim() != string.Empty)
      {
          strFilter = strFilter + lblCustomers.Text + " " + txtCustomerCode.Text.Trim() + ", ";
      }
      if (txtCode.Text.Trim() != string.Empty)
      {
          strFilter = strFilter + lblCCode.Text + " " + txtCode.Text.Trim() + ", ";
      }

      if (chkHasSales.Checked)
      {
          strFilter += " Has Sales : True";
      }
      else
      {
          strFilter += " Has Sales : False";
      }


      // The file is deleted first because File.AppendText would otherwise add to an earlier export
      // with the same name.
      if (File.Exists(path))
      {
         File.Delete(path);
      }

      StringWriter sw = new StringWriter();
      HtmlTextWriter hw = new HtmlTextWriter(sw);

      // Uses the DataSet that the last FillGrid left in session, not a new query.
      strExcelCreation = export.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],lblCustomers.Text.Substring(0, lblCustomers.Text.Length - 2) + " Link", "", "", strFilter, (DataSet)Session["ds"], true,true);

      StreamWriter objWriter = File.AppendText(path);
      objWriter.WriteLine(strExcelCreation);
      objWriter.Close();
      
      // Session["IsExcel"] must be set before this line, or ToString throws on null.
      bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

      if (IsExcel)
      {
          SaveAsExcel(path);
      }
      string ScriptText = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(strTxtFileName) + "','CustomerLink','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The "clientScript" key means the open-window script is registered only once per
        // response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(GetType(), "clientScript", ScriptText);
        }
   }
   
   /// <summary>
   /// Opens the written file in Excel and saves it again at the same path in the xlWorkbookNormal
   /// format. Any error is written to the log and swallowed, so the caller still opens the file as
   /// it was written.
   /// </summary>
   public void SaveAsExcel(string strFilePath)
   {
       try
       {
           Excel.Application excelApp = new Excel.ApplicationClass();
           excelApp.SheetsInNewWorkbook = 1;
           Excel.Workbook workbook = excelApp.Workbooks.Open(strFilePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
           // Turning alerts off stops Excel from asking whether to overwrite the existing file
           // during SaveAs.
           excelApp.DisplayAlerts = false;
           exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", " Before Excel Saving");
           workbook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Missing.Value, Missing.Value, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
           exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", " After Excel Saving");
           excelApp.DisplayAlerts = true;
           workbook.Close(true, strFilePath, Missing.Value);
           excelApp.Workbooks.Close();
           excelApp.Quit();
           // Releasing both COM references after Quit lets the Excel process end once the runtime
           // drops them.
           System.Runtime.InteropServices.Marshal.ReleaseComObject(workbook);
           System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
           excelApp = null;
       }
       catch (Exception e)
       {
           exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + e.StackTrace.ToString());
           exp.WriteToLog(" CustomerLink.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + e.Message.ToString());
       }

   }
   /// <summary>
   /// Sends the text export as the attachment CustomerLink.txt. Response.End stops the request
   /// there, so page markup is not added to the file.
   /// </summary>
   protected void Text_Click(object sender, EventArgs e)
   {
       String strFname = "CustomerLink.txt";
       String strDocSource = "Customer Link";
       String strType = "text";
       string Export_data = "";
       Export export = new Export();

       Response.Clear();
       Response.AddHeader("content-disposition", "attachment;filename="
           + strFname);
       Response.Charset = "";

       Response.ContentType = "application/vnd." + strType;


       // Uses the same session DataSet as the Excel export, with an empty filter description.
       Export_data = export.Export_To_Text(ConfigurationSettings.AppSettings["CompName"],strDocSource, "", "", "", (DataSet)Session["ds"], true, true);
       Response.Write(Export_data);
       Response.End();

       Export.Attributes.Add("onclick", "self.close()");
   }
   protected void cmbDistributor_SelectedIndexChanged(object sender, EventArgs e)
   {
       SetContextKey();
   }
   /// <summary>
   /// Index 1 is the second radio item. Selecting it clears and disables the has-sales box, so that
   /// filter can't apply while the item is chosen.
   /// </summary>
   protected void rbnType_SelectedIndexChanged(object sender, EventArgs e)
   {
       if (rbnType.SelectedIndex == 1)
       {
           chkHasSales.Enabled = false;
           chkHasSales.Checked = false;
       }
       else
       {
           chkHasSales.Enabled = true;
       }
       SetContextKey();
   }
   /// <summary>
   /// Rebinds from the table cached by FillGrid. If that entry is gone, the grid binds to null and
   /// shows no rows.
   /// </summary>
   private void BindGrid()
   {
       DataTable dtCustomerLink = new DataTable();
       dtCustomerLink = (DataTable)Session["dsCustomerLink"];
       dgCustomerLink.DataSource = dtCustomerLink;
       dgCustomerLink.DataBind();
   }
   protected void chkHasSales_CheckedChanged(object sender, EventArgs e)
   {
       SetContextKey();
   }
   /// <summary>
   /// Rebuilds the distributor list for the chosen state or branch, limited to the user's areas,
   /// and adds " (Closed)" to inactive distributors. An area matches when its AreaParentId contains
   /// a mapped UserAreaId anywhere in the text, so "12" matches "3,12,40".
   /// </summary>
   protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
   {
       string strQuery1 = string.Empty;
       strQuery1 = "select distributorid,case when isactive=1 then distributor else distributor + ' (Closed)' end as distributor from pdistributor ";
       // Single quotes are doubled because these values are placed inside quoted SQL literals.
       string strUserId = (UserId ?? "").Replace("'", "''");
       string strStateId = (ddlState.SelectedValue ?? "").Replace("'", "''");

       if (ddlState.SelectedIndex > 0)
       {
           strQuery = "select Name from settings where id='LinkFilter'";
           string strStateYes = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

           if (strStateYes == "" || strStateYes == "STATE")
           {
               strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
               string strStateText = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

               // When the level name lookup is empty, no WHERE clause is added and distributors
               // from every area are listed.
               if (strStateText != "")
               {
                   strQuery1 = strQuery1 + ""+" where pdistributor."+ strStateText + "ID = '" + strStateId + "'  and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strUserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
               }
           }
           else
           {
               strQuery1 = strQuery1 + " where pdistributor.BranchID = '" + strStateId + "' and pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strUserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%'))";
           }
       }
       else
       {
                 strQuery1 = strQuery1 + " where pdistributor.areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strUserId + "' ) as usermultiarea where AreaParentId like ('%' + usermultiarea.UserAreaId + '%')) ";

       }
       strQuery1 = strQuery1 + " order by distributor";
       DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Distributor", strQuery1);
       cmbDistributor.DataSource = ds;
       cmbDistributor.DataTextField = "distributor";
       cmbDistributor.DataValueField = "distributorId";
       cmbDistributor.DataBind();
       // The "All ..." entry is added back after rebinding, so FillGrid's text comparison still
       // finds it at index 0.
       cmbDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
       SetContextKey();
   }

   /// <summary>
   /// Clears the grid and sets the autocomplete key to five comma-separated fields: type,
   /// has-sales, code, state and distributor. Empty fields still keep their commas, so nothing
   /// selected gives "New,False,,,", and state "5" with distributor "D7" gives "New,False,,5,D7".
   /// The reader of the key depends on field position.
   /// </summary>
   private void SetContextKey()
   {
       dgCustomerLink.DataSource = null;
       dgCustomerLink.DataBind();
       string strContextKey = Convert.ToString(rbnType.SelectedValue) + "," + Convert.ToString(chkHasSales.Checked) + "," + Convert.ToString(txtCode.Text);
       if (ddlState.SelectedIndex > 0)
       {
           strContextKey = strContextKey + "," + Convert.ToString(ddlState.SelectedValue); 
       }
       else
       {
           strContextKey = strContextKey + ",";
       }

       if (cmbDistributor.SelectedIndex > 0)
       {
           strContextKey = strContextKey + "," + Convert.ToString(cmbDistributor.SelectedValue);
       }
       else
       {
           strContextKey = strContextKey + ",";
       }
       aceCname.ContextKey = strContextKey;
   }

   /// <summary>
   /// Sends the cached result as a CSV attachment. The session error entries record which step was
   /// reached. Only ODBC errors are caught and logged; any other exception leaves this handler.
   /// </summary>
   protected void BtnExportToCsv_Click(object sender, EventArgs e)
   {
       Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :" + "Error in Exporting to Excel on BtnExportToCsv_Click";
       Session["ErrorPosition"] = "Before calling Export()";
       try
       {
           Response.Clear();
           Session["ErrorPosition"] = "After calling Export()";
           // The timestamp part is built the same way as in the Excel export, but this file name
           // keeps any colon in the label.
           String strFname = (string)Session["UserName"] + "_" + lblCustomers.Text.Substring(0, lblCustomers.Text.Length - 2) + "Link_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";

           Response.AddHeader("content-disposition", "attachment;filename="
               + strFname);

           Response.Charset = "";
           Response.ContentType = "application/vnd.text";

           Session["ErrorPosition"] = "Before calling createTextFile()";
           string stringWrite = "";
           stringWrite = createTextFile((string)Session["CompName"], "Customer Link");
           Session["ErrorPosition"] = "After calling createTextFile()";
           Response.Write(stringWrite);
           Response.End();
       }
       catch (OdbcException oex)
       {
           exp.WriteToLog("btnDisplay_Click()", oex.ToString());
       }

   }
   /// <summary>
   /// Builds CSV text from the session DataSet. The first line holds each column's string form in
   /// double quotes, and each data row follows with its values quoted, DBNull written as "", commas
   /// between fields and "\n" after each line.
   /// </summary>
   private string createTextFile(string CName, string ReportTitle)
   {
       Session["ErrorLocation"] = "Error in CustomerLink.aspx.cs :" + "Error in creating Text File";
       Session["ErrorPosition"] = "Before callingStored Proceedure";
       StringBuilder sbText = null;
       try
       {
           sbText = new StringBuilder();

           // A missing "ds" entry throws a null reference here. That is not an ODBC error, so this
           // method's catch doesn't handle it.
           DataSet ds = (DataSet)Session["ds"];
           Session["ErrorPosition"] = "After callingStored Proceedure";


           int TotCols = ds.Tables[0].Columns.Count;

           int flag = 1;

           //Exporting Headings
           int i;
           for (i = 0; i < ds.Tables[0].Columns.Count; i++)
           {
               sbText.Append("\"" + ds.Tables[0].Columns[i] + "\"");

               if (i < (ds.Tables[0].Columns.Count - 1))
               {
                   sbText.Append(",");
               }
           }
           sbText.Append("\n");


           // Every row in the table is written, in table order.
           foreach (DataRow row in ds.Tables[0].Rows)
           {
               if (flag == 0)
               {
                   Session["ErrorPosition"] = "if condition when flag is 0";
                   flag = 1;
               }
               else
               {

                   int j;
                   for (j = 0; j < TotCols; j++)
                   {
                       if (!Convert.IsDBNull(row[j]))
                       {
                           Session["ErrorPosition"] = "Else part : Before Append";
                           sbText.Append("\"" + row[j].ToString() + "\"");
                           String st = row[j].ToString();
                           Session["ErrorPosition"] = "Else part : Before Append";
                       }
                       else
                       {
                           sbText.Append("\"" + "\"");
                       }
                       if (j < TotCols - 1)
                       {
                           sbText.Append(",");
                       }
                   }
                   sbText.Append("\n");
               }
           }
       }
       catch (OdbcException oex)
       {
           exp.WriteToLog("btnDisplay_Click()", oex.ToString());
       }
       // After an ODBC error the text built up to that point is still returned, which may be only
       // part of the file.
       return sbText.ToString();
   }
}
