/*
 * Runs a popup page that links a customer to one or more divisions and a salesman in the
 * customerdivisionsalesman table, and that edits or removes such links. Page_Load fills the
 * customer, division and salesman lists on the first request, and Session["Option"] decides
 * whether the page adds links or edits an existing one. btAdd_Click builds the division list and
 * then either inserts rows or updates them, copying old rows into customerdivisionsalesman_log
 * first. When a clash is found, btAdd_Click writes a confirm script that posts txtVal back.
 * Page_Load then calls Update or close, and Session carries the ids between the two requests.
 * Changes are recorded through AreaTree.AddToAuditLog and a month-wise audit table.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
public partial class AddCustDivSalesman : System.Web.UI.Page
{
    /// <summary>
    /// Read from the ConnectionString app setting on every request in Page_Load, and used by every
    /// query on the page.
    /// </summary>
    string connectionString;
    string query;
    /// <summary>
    /// CustomerId, DivisionId and SalesmanId describe the link being edited. They come from the
    /// query string, or from Session on the confirm post-back. An empty CustomerId means a new link
    /// is being added.
    /// </summary>
    string CustomerId;
    string DivisionId;
    string SalesmanId;
    /// <summary>
    /// Copied from Session["Option"]. The value "Linked" puts the page in edit mode, and any other
    /// value puts it in add mode.
    /// </summary>
    string Option;
    OdbcDataReader reader;
    string strAreaId;
    /// <summary>
    /// Customer id that is written as MasterId in the audit rows.
    /// </summary>
    string strMasterId = "";
    string strLoginId;
    string strSelDivision;
    /// <summary>
    /// strNewValue and strOldValue hold the bracketed audit text built by btAdd_Click,
    /// btDelete_Click and LogEntry before it is passed to WriteToSelsalixAuditLog.
    /// </summary>
    string strNewValue;
    string strOldValue;
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Holds one row per audited column: row 0 is DivisionId and row 1 is UserId. OldValue is the
    /// incoming id, and btAdd_Click fills NewValue by row index, so the order of rows matters.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    protected Label lblDisplay;
    protected Label lblCustomer;
    protected DropDownList cmbCustomer;
    protected Label lblDivision;
    protected CheckBox chkAll;
    protected Label lblSalesman;
    protected DropDownList cmbSalesman;
    protected ListBox lbDivision;
    protected Button btAdd;
    protected Button btDelete;
    protected Button btCancel;
    protected Label lblErrorMsg;
    protected Label lblInsertMessage;
    protected HtmlForm FrmCustDiv;
    #region "UserDefined Methods"

    /// <summary>
    /// Doubles every single quote so the value can sit inside a single-quoted SQL literal. For
    /// example, O'Neil becomes O''Neil, and null stays null.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Runs on every request. Session["Option"] must already be set, because a missing value makes
    /// ToString throw.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        // txtVal is posted only by the hidden form in the confirm script that btAdd_Click writes.
        // An ordinary postback leaves val null.
        string[] val = Request.Form.GetValues("txtVal");
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        Option = Session["Option"].ToString();
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        // The page object is new on each request, so the columns are added again every time.
        dtMasterInfo.Columns.Add("TableName");
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");
        // This is the confirm post-back. The ids come from the Session values that btAdd_Click
        // stored just before writing the script.
        if (val != null)
        {
            CustomerId = (string)Session["CustomerId"];
            DivisionId = (string)Session["DivisionId"];
            SalesmanId = SqlText((string)Session["SalesmanId"]);
            this.lblCustomer.Text = cmGen.getLabelName("PARTY");
            this.lblDivision.Text = cmGen.getLabelName("DIVISION");
            this.lblSalesman.Text = cmGen.getLabelName("SALESMAN");

            // "1" means the user accepted the overwrite. Any other value (the script sends "0")
            // closes the window without changes.
            if (val[0] == "1")
                Update();
            else
                close();
        }
        else
        {
            // On a normal request, and on every ordinary postback, the ids are read from the query
            // string again. So CustomerId is an id here even if it was replaced by a name on the
            // first request.
            CustomerId = SqlText(Request.QueryString["CustomerId"]);
            DivisionId = SqlText(Request.QueryString["DivisionId"]);
            SalesmanId = SqlText(Request.QueryString["SalesmanId"]);
            this.lblCustomer.Text = cmGen.getLabelName("PARTY");
            this.lblDivision.Text = cmGen.getLabelName("DIVISION");
            this.lblSalesman.Text = cmGen.getLabelName("SALESMAN");
        }

        // Records the incoming division and salesman as old values, so LogEntry can later compare
        // them with the new selection.
        dtMasterInfo.Rows.Add("CustomerDivisionSalesman", "DivisionId", DivisionId, "");
        dtMasterInfo.Rows.Add("CustomerDivisionSalesman", "UserId", SalesmanId, "");

        // The lists are bound only on the first request. Postbacks keep their items and selections
        // through view state.
        if (!IsPostBack)
        {
            // ErrorLocation and ErrorPosition are Session breadcrumbs. They are updated before
            // each step to mark how far the code got.
            Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In GetItems()";
            Session["ErrorPosition"] = "Before Select Query";
            try
            {
                // Lists only customers in an area whose AreaParentId contains one of the login's
                // mapped areas, and only customers with no CustomerDivisionSalesman row yet.
                // Inactive customers get the suffix " (CLOSED)". The item text joins party, area,
                // licence type and licence number.
                query = "select customerid as id,CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ', ' + AREA + ', ' + LICENCETYPE + ', ' + isnull(LICENCENO,'') as ContactPerson " +
                        "from pcustomer where areaid in(" +
                        "SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "' ) as usermultiarea " +
                        "where AreaParentId like '%' + usermultiarea.UserAreaId + '%') and customerid not in (Select CustomerId from CustomerDivisionSalesman) order by ContactPerson";
                this.cmbCustomer.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "customermaster");
                this.cmbCustomer.DataTextField = "contactperson";
                this.cmbCustomer.DataValueField = "id";
                this.cmbCustomer.DataBind();

                Session["ErrorPosition"] = "Before Select Query for DIVISION";
                // The classification criteria are turned into a WHERE clause, with double quotes
                // changed to single quotes. An empty criteria string lists every division in
                // Pitem.
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    strSelDivision = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }
                query = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem  " + strSelDivision + " order by name";
                this.lbDivision.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "subgroupmaster");
                this.lbDivision.DataTextField = "Name";
                this.lbDivision.DataValueField = "id";
                this.lbDivision.DataBind();
                // The first division starts selected, so this line needs at least one division
                // row.
                this.lbDivision.Items[0].Selected = true;

                Session["ErrorPosition"] = "Before Select Query for SALESMAN dropdownlist";
                // Salesmen are usermaster rows of type '2' whose id is among the users returned by
                // fnGetUserChildren for the login.
                query = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "'))order by name";
                this.cmbSalesman.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "subgroupmaster");
                this.cmbSalesman.DataTextField = "Name";
                this.cmbSalesman.DataValueField = "id";
                this.cmbSalesman.DataBind();

                // In Linked mode, the chosen link is shown as read-only text and Delete is
                // offered. Otherwise, the customer is fixed and disabled, and a salesman must be
                // picked.
                if (Option == "Linked")
                {
                    if (CustomerId != "")
                    {
                        cmbCustomer.SelectedValue = CustomerId;
                        lbDivision.SelectedValue = DivisionId;
                        cmbSalesman.SelectedValue = SalesmanId;

                        lblCustomer.Visible = false;
                        lblSalesman.Visible = true;
                        cmbSalesman.Visible = true;

                        Session["ErrorPosition"] = "Before OdbcConnection";
                        OdbcConnection con = new OdbcConnection(connectionString);
                        con.Open();
                        // Looks up the customer name only for the display line. The result of
                        // reader.Read is not checked.
                        query = "select CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end as name from pcustomer where customerid = '" + CustomerId + "'";
                        OdbcCommand cmd = new OdbcCommand(query, con);
                        reader = cmd.ExecuteReader();
                        reader.Read();

                        Session["ErrorPosition"] = "After SELECT Query";
                        // From here on, CustomerId holds the customer's name rather than its id,
                        // but only for the rest of this first request.
                        CustomerId = reader["Name"].ToString();
                        reader.Close();
                        con.Close();
                        lblDisplay.Text = lblCustomer.Text + ":  " + CustomerId + "  " + lblSalesman.Text + ":  " + cmbSalesman.SelectedItem.Text;
                        cmbCustomer.Visible = false;
                        btDelete.Visible = true;
                    }
                }
                else
                {
                    if (CustomerId != "")
                    {
                        cmbCustomer.SelectedValue = CustomerId;
                        btDelete.Visible = false;
                        lblCustomer.Enabled = false;
                        cmbCustomer.Enabled = false;
                        lblDisplay.Text = lblCustomer.Text + ":  " + cmbCustomer.SelectedItem.Text;
                        // Adds a prompt item at index 0, using the salesman label minus its last
                        // two characters. btAdd_Click's SelectedIndex != 0 test treats this item
                        // as "nothing chosen".
                        cmbSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));
                    }
                }
            }
            catch (OdbcException x)
            {
                exp.WriteToLog("AddCustDivSalesman.aspx.cs:Page_Load()", x.ToString());
                return;
            }
        }
    }

    /// <summary>
    /// Handlers are wired before base.OnInit, so the Load event reaches Page_Load.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.cmbSalesman.SelectedIndexChanged += new System.EventHandler(this.cmbSalesman_SelectedIndexChanged);
        this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    /// <summary>
    /// DivId holds the divisions to write, and DivId1 holds the selected divisions for IN (...)
    /// checks. Both are quoted and comma-terminated: selecting D1 and D2 gives 'D1','D2', and
    /// trimming the last character gives 'D1','D2'.
    /// </summary>
    private void btAdd_Click(object sender, System.EventArgs e)
    {
        string query;
        string DivId = "";
        string strDivisionId = "";
        string DivId1 = "";
        string strParentIdList;
        int count;
        lblInsertMessage.Text = "";
        lblErrorMsg.Text = "";
        Option = Session["Option"].ToString();
        Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In GetItems()";
        Session["ErrorPosition"] = "Before Select Query";
        try
        {
            // With chkAll checked, every Id in SUBGROUPMASTER group 'Division' is concatenated
            // with FOR XML PATH and cut at 4000 characters. With no rows, the scalar text is empty
            // and DivId stays "".
            if (chkAll.Checked)
            {
                OdbcConnection con1 = new OdbcConnection(connectionString);
                con1.Open();
                OdbcCommand cmd = new OdbcCommand("select SUBSTRING((SELECT '''' + Id + ''',' FROM 	dbo.SUBGROUPMASTER where GroupId = 'Division' FOR XML PATH('')),0,4000)");
                cmd.Connection = con1;
                // ExecuteScalar runs twice: once to test for an empty result and once to take the
                // value.
                if (cmd.ExecuteScalar().ToString() != "")
                {
                    DivId = cmd.ExecuteScalar().ToString();
                }
                con1.Close();
            }
            else
            {
                foreach (ListItem lt in lbDivision.Items)
                {
                    if (lt.Selected == true)
                    {
                        DivId += "'" + lt.Value + "'" + ",";
                    }

                }
            }

            // DivId1 always comes from the list selection, even when chkAll is checked, so the
            // duplicate checks look only at selected divisions.
            foreach (ListItem lt in lbDivision.Items)
            {
                if (lt.Selected == true)
                {
                    DivId1 += "'" + SqlText(lt.Value) + "'" + ",";
                }

            }
            // Linked mode. First fetches the salesman's parent chain from fnGetUserParent as a
            // comma-terminated list, which is stored with each row.
            if (Option == "Linked")
            {
                OdbcConnection con = new OdbcConnection(connectionString);
                con.Open();
                OdbcCommand cmd = new OdbcCommand("select SUBSTRING((SELECT UserCode + ',' FROM 	dbo.fnGetUserParent('" + SqlText(cmbSalesman.SelectedValue) + "') FOR XML PATH('')),0,4000)");
                cmd.Connection = con;

                strParentIdList = "";
                if (cmd.ExecuteScalar().ToString() != "")
                {
                    strParentIdList = cmd.ExecuteScalar().ToString();

                }
                con.Close();
                // An empty CustomerId means a new link. Rows are inserted only when the chosen
                // customer has no row for any selected division.
                if (CustomerId == "")
                {
                    // At least one division must be selected, since an empty DivId1 gives
                    // Substring a negative length.
                    query = "select count(*) from customerdivisionsalesman where customerid='" + SqlText(cmbCustomer.SelectedValue) + "' and divisionid in(" + DivId1.Substring(0, DivId1.Length - 1) + ")";
                    count = Customerdivsalesman.GetCount(connectionString, query);
                    if (count == 0)
                    {
                        Session["ErrorPosition"] = "Before Insert  Query";

                        // Quotes are removed and the list is split on commas. "'D1','D2'," becomes
                        // D1, D2 and a final empty item, which the p != "" test skips.
                        DivId = DivId.Replace("'", "");

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into customerdivision salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        foreach (string p in DivId.Split(','))
                        {
                            if (p.ToString() != "")
                            {

                                // The INSERT has no column list, so the values must follow the
                                // table's column order: customer, division, salesman id, parent
                                // list, salesman name, start date.
                                query = "insert into customerdivisionsalesman values('" + SqlText(cmbCustomer.SelectedValue) + "','" + p.ToString() + "','" + SqlText(cmbSalesman.SelectedValue) + "','" + SqlText(strParentIdList) + "','" + SqlText(cmbSalesman.SelectedItem.Text) + "',getdate())";
                                Customerdivsalesman.Update(connectionString, query);
                            }
                        }

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into customerdivision salesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        lblInsertMessage.Text = "Insert Succesfull";

                        string strDivisionId1 = "";
                        string parentid = "";
                        if (!string.IsNullOrEmpty(DivId))
                        {
                            // Trailing commas are dropped only for the audit text. For example,
                            // "D1,D2," becomes "D1,D2".
                            strDivisionId1 = DivId.Substring(0, DivId.Length - 1);
                        }
                        if (!string.IsNullOrEmpty(strParentIdList))
                        {
                            parentid = strParentIdList.Substring(0, strParentIdList.Length - 1);
                        }
                        // Concatenating SelectedItem uses ListItem.ToString, which gives the
                        // item's text.
                        this.strNewValue = "CustomerDivisionSalesman_I_[DivisionId:" + strDivisionId1 + ";UserId:" + cmbSalesman.SelectedValue + ";ParentIdList:" + parentid + ";Salesman:" + cmbSalesman.SelectedItem + ";FromDate:" + System.DateTime.Now + "]";
                        strMasterId = cmbCustomer.SelectedValue;
                        this.WriteToSelsalixAuditLog("Logging in for Customer Division Salesman Add");
                        this.WriteToSelsalixAuditLog("", strMasterId, "", strNewValue, "Insert");
                        this.WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Add");
                    }

                }
                else//for update
                {
                    // Edit of an existing link. CustomerId, DivisionId and SalesmanId are the
                    // original values taken from the query string.
                    string divid = "";
                    WriteToSelsalixAuditLog("Logging in for Customer Division Salesman  Update");
                    Session["ErrorPosition"] = "Before Update Query";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updations In Customerdivisionsalesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // Counts rows that already pair this customer and any selected division with
                    // the chosen salesman. Only a zero count lets the edit go ahead without
                    // asking.
                    query = "select count(*) from customerdivisionsalesman where customerid='" + CustomerId + "' and divisionid in(" + DivId1.Substring(0, DivId1.Length - 1) + ") and userid='" + SqlText(cmbSalesman.SelectedValue) + "'";
                    count = Customerdivsalesman.GetCount(connectionString, query);
                    if (count == 0)
                    {
                        // When chkAll is checked, nothing is changed here, and the confirm path
                        // below is taken instead.
                        if (chkAll.Checked == false)
                        {

                            // If both the division and the salesman changed, the original row is
                            // copied to the log and then moved to the new division and salesman.
                            // The WHERE clause uses the original ids, so only the first differing
                            // division finds the row. With an original of D1/S1 and a selection of
                            // D2 and D3 with S2, D2 updates the row and D3 matches nothing.
                            foreach (string s in DivId.Split(','))
                            {
                                divid = s.Replace("'", "").ToString();

                                if (divid.ToString() != DivisionId && cmbSalesman.SelectedValue != SalesmanId)
                                {
                                    if (divid.ToString() != "")
                                    {
                                        query = "insert into customerdivisionsalesman_log select *,getdate() from  customerdivisionsalesman where customerid='" + CustomerId + "' and divisionid='" + DivisionId + "' and userid='" + SalesmanId + "'";
                                        Customerdivsalesman.Update(connectionString, query);
                                        query = "update customerdivisionsalesman set divisionid='" + divid.ToString() + "',userid='" + SqlText(cmbSalesman.SelectedValue) + "',ParentIdList = '" + SqlText(strParentIdList) + "',Salesman= '" + SqlText(cmbSalesman.SelectedItem.Text) + "',fromdate=getdate() where customerid='" + CustomerId + "' and divisionid='" + DivisionId + "' and userid='" + SalesmanId + "'";
                                        Customerdivsalesman.Update(connectionString, query);
                                        lblInsertMessage.Text = "Update Succesfull";

                                    }
                                    Session["ErrorPosition"] = "After Update Query1";
                                }
                            }

                            // If only the division changed, the row keeps its salesman and moves
                            // to the new division. If only the salesman changed, every row for
                            // this customer and division gets the new salesman and parent list.
                            foreach (string s in DivId.Split(','))
                            {
                                divid = s.Replace("'", "").ToString();
                                if (divid.ToString() != DivisionId && cmbSalesman.SelectedValue == SalesmanId)
                                {
                                    if (divid.ToString() != "")
                                    {
                                        query = "insert into customerdivisionsalesman_log select *,getdate() from customerdivisionsalesman where customerid ='" + CustomerId + "' and userid='" + SqlText(cmbSalesman.SelectedValue) + "' and divisionid='" + DivisionId + "'";
                                        Customerdivsalesman.Update(connectionString, query);
                                        query = "update customerdivisionsalesman set divisionid='" + divid.ToString() + "',fromdate=getdate() where customerid ='" + CustomerId + "' and userid='" + SqlText(cmbSalesman.SelectedValue) + "' and divisionid='" + DivisionId + "'";
                                        Customerdivsalesman.Update(connectionString, query);
                                        lblInsertMessage.Text = "Update Succesfull";

                                    }
                                    Session["ErrorPosition"] = "After Update Query2";
                                }
                                else if (cmbSalesman.SelectedValue != SalesmanId && divid.ToString() == DivisionId)
                                {
                                    if (divid.ToString() != "")
                                    {
                                        query = "insert into  customerdivisionsalesman_log select *,getdate() from customerdivisionsalesman where customerid ='" + CustomerId + "'and divisionid='" + divid.ToString() + "'";
                                        Customerdivsalesman.Update(connectionString, query);
                                        query = "update customerdivisionsalesman set userid= '" + SqlText(cmbSalesman.SelectedValue) + "',ParentIdList = '" + SqlText(strParentIdList) + "',Salesman= '" + SqlText(cmbSalesman.SelectedItem.Text) + "',fromdate=getdate() where customerid ='" + CustomerId + "'and divisionid='" + divid.ToString() + "'";
                                        Customerdivsalesman.Update(connectionString, query);
                                        lblInsertMessage.Text = "Update Succesfull";
                                    }
                                    Session["ErrorPosition"] = "After Update Query3";
                                }

                            }

                            if (!string.IsNullOrEmpty(DivId))
                            {
                                strDivisionId = DivId.Replace("'", "").ToString();
                                strDivisionId = strDivisionId.Substring(0, strDivisionId.Length - 1);
                            }

                            // Supplies the new values that LogEntry compares against the original
                            // ids in rows 0 and 1.
                            dtMasterInfo.Rows[0]["NewValue"] = strDivisionId;
                            dtMasterInfo.Rows[1]["NewValue"] = cmbSalesman.SelectedValue.ToString();

                            this.areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                                Session.SessionID, (string)Session["UserId"],
                                "Updated Customerdivisionsalesman", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        }
                        else
                        {
                            // Writes a form named FrmCustDiv with a hidden txtVal field, and a
                            // confirm prompt that posts 1 or 0 back. The Session values let
                            // Page_Load and Update finish the change on that next request.
                            // SalesmanId holds the newly chosen salesman.
                            string strScript = "<FORM NAME='FrmCustDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmCustDiv.txtVal.value='1';FrmCustDiv.submit()}else{FrmCustDiv.txtVal.value='0';FrmCustDiv.submit()}</script>";
                            Response.Write(strScript);
                            Session["CustomerId"] = CustomerId;
                            Session["DivisionId"] = DivisionId;
                            Session["SalesmanId"] = cmbSalesman.SelectedValue;
                            Session["Salesman"] = cmbSalesman.SelectedItem.Text;
                            if (chkAll.Checked)
                            {
                                Session["Divisionid1"] = DivId.ToString();
                            }
                            else
                            {
                                Session["Divisionid1"] = DivId.ToString();
                            }
                            if (!string.IsNullOrEmpty(DivId))
                            {
                                strDivisionId = DivId.Replace("'", "").ToString();
                                strDivisionId = strDivisionId.Substring(0, strDivisionId.Length - 1);
                            }

                            dtMasterInfo.Rows[0]["NewValue"] = strDivisionId;
                            dtMasterInfo.Rows[1]["NewValue"] = cmbSalesman.SelectedValue.ToString();
                        }
                    }
                    else
                    {
                        // Same confirm path as above, used when the chosen salesman already holds
                        // one of the selected divisions.
                        string strScript = "<FORM NAME='FrmCustDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmCustDiv.txtVal.value='1';FrmCustDiv.submit()}else{FrmCustDiv.txtVal.value='0';FrmCustDiv.submit()}</script>";
                        Response.Write(strScript);
                        Session["CustomerId"] = CustomerId;
                        Session["DivisionId"] = DivisionId;
                        Session["SalesmanId"] = cmbSalesman.SelectedValue;
                        Session["Salesman"] = cmbSalesman.SelectedItem.Text;
                        if (chkAll.Checked)
                        {
                            Session["Divisionid1"] = DivId.ToString();
                        }
                        else
                        {
                            Session["Divisionid1"] = DivId.ToString();
                        }
                        if (!string.IsNullOrEmpty(DivId))
                        {
                            strDivisionId = DivId.Replace("'", "").ToString();
                            strDivisionId = strDivisionId.Substring(0, strDivisionId.Length - 1);
                        }

                        dtMasterInfo.Rows[0]["NewValue"] = strDivisionId;
                        dtMasterInfo.Rows[1]["NewValue"] = cmbSalesman.SelectedValue.ToString();
                    }

                    // LogEntry runs on every edit path, including those still waiting for
                    // confirmation, and writes nothing when no value differs.
                    strMasterId = CustomerId;
                    LogEntry(dtMasterInfo, strMasterId, "Update");
                    WriteToSelsalixAuditLog("Logging in for Customer Division Salesman  Update");
                }
            }
            else if (cmbSalesman.SelectedIndex != 0 && lbDivision.SelectedIndex != -1)
            {
                Session["ErrorPosition"] = "Before Select Query";
                query = "select count(*) from customerdivisionsalesman where customerid='" + SqlText(cmbCustomer.SelectedValue) + "' and divisionid in(" + DivId1.Substring(0, DivId1.Length - 1) + ")";
                count = Customerdivsalesman.GetCount(connectionString, query);
                if (count == 0)
                {

                    WriteToSelsalixAuditLog("Logging in for Customer Division Salesman Add");

                    // The parent chain is fetched only after the duplicate check passes, so no
                    // connection is opened when rows already exist.
                    OdbcConnection conn = new OdbcConnection(connectionString);
                    conn.Open();
                    OdbcCommand cmd = new OdbcCommand("select SUBSTRING((SELECT UserCode + ',' FROM 	dbo.fnGetUserParent('" + SqlText(cmbSalesman.SelectedValue) + "') FOR XML PATH('')),0,4000)");
                    cmd.Connection = conn;

                    strParentIdList = "";
                    if (cmd.ExecuteScalar().ToString() != "")
                    {
                        strParentIdList = cmd.ExecuteScalar().ToString();

                    }
                    conn.Close();
                    DivId = DivId.Replace("'", "");
                    foreach (string s in DivId.Split(','))
                    {
                        if (s.ToString() != "")
                        {
                            query = "insert into customerdivisionsalesman values('" + SqlText(cmbCustomer.SelectedValue) + "','" + s.ToString() + "','" + SqlText(cmbSalesman.SelectedValue) + "','" + SqlText(strParentIdList) + "','" + SqlText(cmbSalesman.SelectedItem.Text) + "',getdate())";
                            Customerdivsalesman.Update(connectionString, query);

                            lblInsertMessage.Text = "Insert Succesfull";
                        }


                    }

                    // Unlike the Linked branch, this audit text keeps the trailing commas of the
                    // division and parent lists.
                    this.strNewValue = "CustomerDivisionSalesman_I_[DivisionId:" + DivId.ToString() + ";UserId:" + cmbSalesman.SelectedValue + ";ParentIdList:" + strParentIdList + ";Salesman:" + cmbSalesman.SelectedItem + ";FromDate:" + System.DateTime.Now + "]";
                    strMasterId = cmbCustomer.SelectedValue;
                    this.WriteToSelsalixAuditLog("Logging in for Customer Division Salesman Add");
                    this.WriteToSelsalixAuditLog("", strMasterId, "", strNewValue, "Insert");
                    this.WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Add");
                }
            }
            else
            {
                // Label text loses its last two characters before being used in the message.
                lblErrorMsg.Text = "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " and " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2);
            }

        }
        catch (OdbcException t)
        {
            lblInsertMessage.Text = "";
            if (CustomerId == "")
            {
                this.WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Add with Exception");
                lblErrorMsg.Text = "Error while Insering";
            }
            else
            {
                this.WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Update with Exception");
                lblErrorMsg.Text = "Error while Updating";
            }
            exp.WriteToLog("AddCustDivSalesman.aspx.cs:btAdd_Click()", t.ToString());
        }

    }

    /// <summary>
    /// Finishes a confirmed overwrite. Uses CustomerId, the chosen salesman and the division list
    /// stored in Session by btAdd_Click. Then refreshes the opener by clicking its
    /// btnSelectedRecord button and closes the popup.
    /// </summary>
    public void Update()
    {
        Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before delete Query";
        try
        {
            OdbcConnection con = new OdbcConnection(connectionString);
            con.Open();
            // The parent chain is taken for the salesman saved in Session, which is the newly
            // chosen one.
            OdbcCommand cmd = new OdbcCommand("select SUBSTRING((SELECT UserCode + ',' FROM 	dbo.fnGetUserParent('" + SqlText((string)Session["SalesmanId"]) + "') FOR XML PATH('')),0,4000)");
            cmd.Connection = con;

            string strParentIdList = "";
            if (cmd.ExecuteScalar().ToString() != "")
            {
                strParentIdList = cmd.ExecuteScalar().ToString();

            }
            con.Close();

            // Session keys are matched without regard to case, so this reads the value btAdd_Click
            // stored as Divisionid1. The value must be present, or Replace throws.
            string strDivisionId = (string)Session["DivisionId1"];
            strDivisionId = strDivisionId.Replace("'", "");
            #region "F"
            // Each matching row is copied to customerdivisionsalesman_log before it is deleted.
            // Reversing the two statements would leave nothing to copy.
            foreach (string s in strDivisionId.Split(','))
            {
                if (s.ToString() != "")
                {
                    query = "insert into  customerdivisionsalesman_log  select *,getdate() from customerdivisionsalesman where customerid='" + CustomerId + "' and divisionid='" + s.ToString() + "' and userid='" + SalesmanId + "'";
                    Customerdivsalesman.Update(connectionString, query);
                    query = "delete customerdivisionsalesman where customerid='" + CustomerId + "' and divisionid='" + s.ToString() + "' and userid='" + SalesmanId + "'";
                    Customerdivsalesman.Update(connectionString, query);
                }

            }

            // Then every remaining row for the customer and each division is logged and removed,
            // so each pair has no row before the insert.
            foreach (string s in strDivisionId.Split(','))
            {
                if (s.ToString() != "")
                {
                    query = "insert into  customerdivisionsalesman_log  select *,getdate() from customerdivisionsalesman where customerid='" + CustomerId + "' and divisionid='" + s.ToString() + "'";
                    Customerdivsalesman.Update(connectionString, query);
                    query = "delete customerdivisionsalesman where customerid='" + CustomerId + "' and divisionid='" + s.ToString() + "'";
                    Customerdivsalesman.Update(connectionString, query);
                }

            }
            #endregion
            Session["ErrorPosition"] = "Before insert Query";
            // Inserts one fresh row per division, using the same column order as btAdd_Click's
            // INSERT.
            foreach (string s in strDivisionId.Split(','))
            {
                if (s.ToString() != "")
                {
                    query = "insert into customerdivisionsalesman values('" + CustomerId + "','" + s.ToString() + "','" + SqlText((string)Session["SalesmanId"]) + "','" + SqlText(strParentIdList) + "','" + SqlText((string)Session["Salesman"]) + "',getdate())";
                    Customerdivsalesman.Update(connectionString, query);
                }

            }
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        catch (OdbcException x)
        {
            exp.WriteToLog("AddCustDivSalesman.aspx.cs:Update()", x.ToString());
        }

    }
    /// <summary>
    /// Drops the ids carried for the confirm step and closes the popup, without refreshing the
    /// opener.
    /// </summary>
    public void close()
    {
        Session["CustomerId"] = null;
        Session["DivisionId"] = null;
        Session["SalesmanId"] = null;
        Session["Divisionid1"] = null;
        String strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }

    /// <summary>
    /// Deletes the link rows for this customer and the original salesman in each chosen division,
    /// records a Delete audit row, then refreshes the opener and closes.
    /// </summary>
    private void btDelete_Click(object sender, System.EventArgs e)
    {
        string strDivisionId = "";
        strOldValue = "";
        // get the Selected Divisoions
        if (chkAll.Checked)
        {
            OdbcConnection con1 = new OdbcConnection(connectionString);
            con1.Open();
            // This query returns ids without quotes, while the list branch adds quotes. The
            // Replace below makes both forms "D1,D2,".
            OdbcCommand cmd = new OdbcCommand("select SUBSTRING((SELECT Id + ',' FROM 	dbo.SUBGROUPMASTER where GroupId = 'Division' FOR XML PATH('')),0,4000)");
            cmd.Connection = con1;
            if (cmd.ExecuteScalar().ToString() != "")
            {
                strDivisionId = cmd.ExecuteScalar().ToString();
            }
            con1.Close();
        }
        else
        {
            foreach (ListItem lt in lbDivision.Items)
            {
                if (lt.Selected == true)
                {
                    strDivisionId += "'" + lt.Value + "'" + ",";
                }

            }
        }
        Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In delete()";
        Session["ErrorPosition"] = "Before delete Query";
        try
        {
            strDivisionId = strDivisionId.Replace("'", "");
            foreach (string s in strDivisionId.Split(','))
            {
                if (s.ToString() != "")
                {
                    // Rows are deleted directly, without first being copied to
                    // customerdivisionsalesman_log as Update does.
                    query = "delete customerdivisionsalesman where customerid='" + CustomerId + "' and divisionid='" + s.ToString() + "' and userid ='" + SalesmanId + "'";
                    Customerdivsalesman.Update(connectionString, query);
                }
            }
            if (!string.IsNullOrEmpty(strDivisionId))
            {
                strDivisionId = strDivisionId.Substring(0, strDivisionId.Length - 1);
            }
            #region "ErrorMsg"
            this.strOldValue = "CustomerDivisionSalesman_D_[Divisionid:" + strDivisionId.ToString() + ";userid:" + SalesmanId + "]";
            this.WriteToSelsalixAuditLog("", CustomerId, strOldValue, "", "Delete");
            #endregion
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        catch (OdbcException x)
        {
            exp.WriteToLog("AddCustDivSalesman.aspx.cs:Delete()", x.ToString());
        }
    }

    private void cmbSalesman_SelectedIndexChanged(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// Only refreshes the opener and closes the popup. No data or Session values change.
    /// </summary>
    private void btCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

    }

    /// <summary>
    /// Selects every division when checked. When unchecked, it clears the selection and reselects
    /// the first item, which is the same state Page_Load sets, so the list must not be empty.
    /// </summary>
    protected void chkAll_CheckedChanged(object sender, EventArgs e)
    {
        if (chkAll.Checked == true)
        {
            foreach (ListItem lt in lbDivision.Items)
            {
                lt.Selected = true;
            }
        }
        else if (chkAll.Checked == false)
        {
            foreach (ListItem lt in lbDivision.Items)
            {
                lt.Selected = false;
            }
            lbDivision.Items[0].Selected = true;
        }

    }

    /// <summary>
    /// For each row whose trimmed OldValue and NewValue differ, appends "Column:value;" to both
    /// texts. Then it adds a prefix and turns the last ';' into ']'. With old values D1 and S1 and
    /// new values D2 and S1, it gives CustomerDivisionSalesman_U_[DivisionId:D1] and
    /// CustomerDivisionSalesman_U_[DivisionId:D2]. If nothing differs, no audit row is written.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        strOldValue = "";
        strNewValue = "";
        for (int i = 0; i < MasterData.Rows.Count; i++)
        {
            if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
            {
                this.strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                this.strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
            }
        }
        if (!string.IsNullOrEmpty(strOldValue))
        {
            this.strOldValue = "CustomerDivisionSalesman_U_[" + this.strOldValue;
        }
        if (!string.IsNullOrEmpty(strNewValue))
        {
            this.strNewValue = "CustomerDivisionSalesman_U_[" + this.strNewValue;
        }

        if (this.strOldValue.Length > 0)
        {
            this.strOldValue = this.strOldValue.Substring(0, this.strOldValue.Length - 1);
            this.strOldValue = this.strOldValue + "]";
        }
        if (this.strNewValue.Length > 0)
        {
            this.strNewValue = this.strNewValue.Substring(0, this.strNewValue.Length - 1);
            this.strNewValue = this.strNewValue + "]";
        }
        if (string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
        {
            return;
        }
        this.WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
    }
    /// <summary>
    /// Writes an audit row that carries only a description. MasterId, OperationType and the before
    /// and after values are left empty, and ControlName is the page's file name.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string Query = string.Empty;
        try
        {
            //Getting the Year Month part added to the SelsalixAudiLog Table
            string YearMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            //Checking if the Monthwise SelsalixAuditLog TableExistsornot
            string strTableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YearMonth + "'");

            // The month's table is created through prCreateMonthWiseTables only when the count
            // comes back as 0.
            if (strTableExists == "0")
            {
                Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            }

            Query = "insert into SelsalixAuditLog_" + YearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                    "values('" + (string)Session["UserId"] + "','" +
                    "" + "'" + "," +
                    "getdate()" + ",'" +
                    SqlText(System.IO.Path.GetFileName(Request.Path)) + "','" +
                    ChangeDescription + "','" +
                    "" + "'" + ",'" +
                    "" + "'" + ",'" +
                    "" + "'" + ",'" +
                    (string)Session["IPAddress"] + "','" +
                    Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        }
        catch (Exception Ex)
        {
            // Failures are logged and not rethrown, so an audit error never stops the calling
            // action.
            exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", Ex.ToString());
        }
    }
    /// <summary>
    /// Writes an audit row for a data change. It uses the same month-wise table and creation rule
    /// as the other overload, and fills MasterId, OperationType and the escaped before and after
    /// texts.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string Query = string.Empty;
        try
        {
            //Getting the Year Month part added to the SelsalixAudiLog Table
            string YearMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            //Checking if the Monthwise SelsalixAuditLog TableExistsornot
            string strTableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + YearMonth + "'");

            if (strTableExists == "0")
            {
                Query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            }

            Query = "insert into SelsalixAuditLog_" + YearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                    "values('" + (string)Session["UserId"] + "','" +
                    SqlText(MasterId) + "'" + ",getdate()" + ",'" +
                    System.IO.Path.GetFileName(Request.Path) + "','" +
                    ChangeDescription + "','" +
                    OperationType + "','" +
                    SqlText(OldValue) + "','" +
                    SqlText(NewValue) + "','" +
                    (string)Session["IPAddress"] + "','" +
                    Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", Ex.ToString());
        }
    }
    #endregion
}
