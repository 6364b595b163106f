/*
 * Manages the links between a customer, one or more divisions and a salesman in the
 * customerdivisionsalesman table from a popup page. Page_Load takes the ids from the query string
 * on a normal request, or from session when the overwrite-confirm form posts back a txtVal value,
 * which then sends control to Update or close. btAdd_Click inserts one row per chosen division, or
 * in "Linked" mode edits existing rows; when matching rows already exist it writes a confirm form
 * and parks the ids in session for Update to use. Changes are copied to
 * customerdivisionsalesman_log before updates and deletes, and audit rows go to month-named
 * SelsalixAuditLog tables, with dtMasterInfo carrying old and new values into LogEntry.
 * GetCustName serves the customer autocomplete.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Sql;
using System.Collections.Generic;
using System.IO;
using System.Data.Odbc;
using System.Data.SqlClient;
using Newtonsoft.Json;

public partial class AddCustDivSalesman : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region Variable Declaration

    /// <summary>
    /// CustomerId, DivisionId and SalesmanId hold the link being edited; Page_Load sets them on
    /// every request, from the query string or from session, and the button handlers use them as
    /// the original key of the row.
    /// </summary>
    string connectionString = string.Empty, strMasterId = "", query, CustomerId, DivisionId;
    string SalesmanId, strAreaId, strLoginId, strSelDivision = string.Empty, Option = string.Empty;
    string strNewValue = string.Empty, strOldValue = string.Empty;
    /// <summary>
    /// Only Page_Load uses this reader, to fetch the customer name for display.
    /// </summary>
    OdbcDataReader reader;
    CustomerDivSalesman Customerdivsalesman = new CustomerDivSalesman();
    Export exp = new Export();
    AreaTree areaObj = new AreaTree();
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Before/after table with one row per tracked column: row 0 is DivisionId and row 1 is UserId,
    /// filled in Page_Load with the incoming values as OldValue, completed with NewValue by
    /// btAdd_Click and compared by LogEntry.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    string strCustomerName = string.Empty;

    #endregion

    #region Page Events

    /// <summary>
    /// Chooses between the confirm-postback route and the normal route, then binds the lists and
    /// fills in the customer details on the first request only.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
        // txtVal is posted only by the hidden form that btAdd_Click writes for the overwrite
        // confirm, so it is null on a normal request and on ordinary postbacks.
        string[] strFormValues = Request.Form.GetValues("txtVal");
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        // Session must already hold Option; a missing entry makes ToString throw before anything
        // else runs.
        Option = Session["Option"].ToString();

        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        // Column order matters because the Rows.Add calls below pass their values by position.
        dtMasterInfo.Columns.Add("TableName");
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");
        if (strFormValues != null)
        {
            // On the confirm postback the ids come from session, where btAdd_Click stored them
            // just before writing the confirm form.
            CustomerId = (string)Session["CustomerId"];
            DivisionId = (string)Session["DivisionId"];
            SalesmanId = (string)Session["SalesmanId"];
            lblCustomer.Text = cmGen.getLabelName("PARTY");
            lblDivision.Text = cmGen.getLabelName("DIVISION");
            lblSalesman.Text = cmGen.getLabelName("SALESMAN");
            // The confirm script posts "1" when the user accepts the overwrite; any other value
            // clears the session ids and closes the window.
            if (strFormValues[0] == "1")
            {
                Update();
            }
            else
            {
                close();
            }
        }
        else
        {
            CustomerId = Request.QueryString["CustomerId"];
            DivisionId = Request.QueryString["DivisionId"];
            SalesmanId = Request.QueryString["SalesmanId"];
            lblCustomer.Text = cmGen.getLabelName("PARTY");
            lblDivision.Text = cmGen.getLabelName("DIVISION");
            lblSalesman.Text = cmGen.getLabelName("SALESMAN");
        }

        // These rows are added again on each request, with the incoming ids as OldValue and an
        // empty NewValue, so the indexes 0 and 1 used later in btAdd_Click always point at
        // DivisionId and UserId.
        dtMasterInfo.Rows.Add("CustomerDivisionSalesman", "DivisionId", DivisionId, "");
        dtMasterInfo.Rows.Add("CustomerDivisionSalesman", "UserId", SalesmanId, "");

        if (!IsPostBack)
        {
            // The ErrorLocation and ErrorPosition session entries are progress markers, updated
            // before each step so an error can be tied to the last step reached.
            Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In GetItems()";
            Session["ErrorPosition"] = "Before Select Query";
            try
            {
                query = "select customerid as id,CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ', ' + AREA + ', ' + LICENCETYPE + ', ' + isnull(LICENCENO,'') as ContactPerson from pcustomer where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') and customerid not in (Select CustomerId from CustomerDivisionSalesman) order by ContactPerson";

                Session["ErrorPosition"] = "Before Select Query for DIVISION";

                // A non-empty ItemClassificationCriteria becomes a WHERE clause, with double
                // quotes turned into single quotes; for example a criteria of DIVISIONID = "D1"
                // gives " where DIVISIONID = 'D1'". The session entry must exist, or ToString
                // throws.
                if(Session["ItemClassificationCriteria"].ToString()!="")
                {
                    strSelDivision=" where " + Session["ItemClassificationCriteria"].ToString().Replace("\"","'");
                }

                query = "SELECT distinct DIVISIONID as Id, DIVISION as Name FROM Pitem  " + strSelDivision + " order by name";

                // Both lists are bound with the Name column as text and the id column as value, so
                // SelectedValue is a division or user id.
                lbDivision.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "subgroupmaster");
                lbDivision.DataTextField = "Name";
                lbDivision.DataValueField = "id";
                lbDivision.DataBind();
                // The first division is preselected; an empty result makes Items[0] throw, and the
                // exception is not an OdbcException, so it is not caught below.
                lbDivision.Items[0].Selected = true;

                Session["ErrorPosition"] = "Before Select Query for SALESMAN dropdownlist";
                // Offers only users of type '2' whose id is returned by fnGetUserChildren for the
                // logged-in user.
                query = "select name,id from usermaster where type='2' and id in (select usercode from fnGetUserChildren ('" + strLoginId + "'))order by name";
                cmbSalesman.DataSource = Customerdivsalesman.FillDropDown(connectionString, query, "subgroupmaster");
                cmbSalesman.DataTextField = "Name";
                cmbSalesman.DataValueField = "id";
                cmbSalesman.DataBind();

                // The CASE adds " (CLOSED)" to the party name when isActive is 0, matching the
                // text used in the customer lists.
                if (!string.IsNullOrEmpty(CustomerId))
                {
                    Session["ErrorPosition"] = "Before OdbcConnection";
                    OdbcConnection cnTemp = new OdbcConnection(connectionString);
                    cnTemp.Open();
                    string strSql = "select CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end as name from pcustomer where customerid = ?";
                    OdbcCommand oCmd = new OdbcCommand(strSql, cnTemp);
                    oCmd.Parameters.AddWithValue("@CustomerId", CustomerId);
                    reader = oCmd.ExecuteReader();
                    reader.Read();
                    Session["ErrorPosition"] = "After SELECT Query";
                    strCustomerName = reader["Name"].ToString();
                    reader.Close();
                    cnTemp.Close();
                }
                // Linked mode edits an existing link: the customer, division and salesman are
                // preselected, the customer box is hidden and Delete is shown.
                if (Option == "Linked")
                {
                    if (CustomerId != "")
                    {
                        txt_customer.Text = strCustomerName;
                        hdfCustomerid.Value = CustomerId;
                        lbDivision.SelectedValue = DivisionId;
                        cmbSalesman.SelectedValue = SalesmanId;
                        lblCustomer.Visible = false;
                        lblSalesman.Visible = true;
                        cmbSalesman.Visible = true;
                        // Builds the summary line from the label texts, the customer name and the
                        // salesman preselected just above.
                        lblDisplay.Text = lblCustomer.Text + ":  " + strCustomerName + "  " + lblSalesman.Text + ":  " + cmbSalesman.SelectedItem.Text;
                        txt_customer.Visible = false;
                        btDelete.Visible = true;
                    }
                }
                else
                {
                    // In the other mode the customer is fixed and shown by name, the Delete button
                    // is hidden and a salesman must be picked.
                    if (CustomerId != "")
                    {
                        txt_customer.Text = CustomerId;
                        hdfCustomerid.Value = CustomerId;
                        btDelete.Visible = false;
                        lblCustomer.Enabled = false;
                        txt_customer.Enabled = false;

                        lblDisplay.Text = lblCustomer.Text + ":  " + strCustomerName;

                        // Adds a placeholder at index 0, which btAdd_Click rejects by checking
                        // SelectedIndex; the label loses its last two characters, so a label such
                        // as "Salesman :" yields "Select Salesman". A label shorter than two
                        // characters makes Substring throw.
                        cmbSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));
                    }
                }
            }
            catch (OdbcException oErr)
            {

                exp.WriteToLog("AddCustDivSalesman.aspx.cs:Page_Load()", oErr.ToString());
            }
        }

        // The autocomplete extender sends this context key with each request it makes to
        // GetCustName.
        CustAutoCompleteExtender1.ContextKey = "AddCustDivSalesman";
    }
    /// <summary>
    /// InitializeComponent attaches all handlers, Page_Load included, before the base Init runs, so
    /// they are in place for the Load and postback events.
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
    #endregion
    #region ButtonEvents
    /// <summary>
    /// Saves the chosen divisions and salesman. Outside Linked mode it inserts new rows; in Linked
    /// mode it inserts for a new customer, updates rows when no matching row exists, or otherwise
    /// asks the user to confirm an overwrite, which Update then carries out.
    /// </summary>
    private void btAdd_Click(object sender, System.EventArgs e)
    {
        // strSelectedItem collects division ids as a quoted, comma-terminated list such as
        // 'D1','D2', and later code strips the quotes and splits on the commas.
        string strQuery = "", strItemId = "", strSelectedItem = "", strParentId = "", strDivision = "";
        List<string> lstDivision = new List<string>();
        int intCount = 0;

        lblInsertMessage.Text = "";
        lblErrorMsg.Text = "";
        Option = Session["Option"].ToString();
        Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In GetItems()";
        Session["ErrorPosition"] = "Before Select Query";
        try
        {
            // Get the selected Item from the ListBox
            if (chkAll.Checked)
            {
                // With "all" checked, the division ids come from SUBGROUPMASTER instead of the
                // list box; FOR XML PATH('') joins the quoted ids into one string, and SUBSTRING
                // starting at 0 keeps at most 3999 characters.
                OdbcConnection cnItem = new OdbcConnection(connectionString);
                cnItem.Open();
                OdbcCommand cmdItem = new OdbcCommand("select SUBSTRING((SELECT '''' + Id + ''',' FROM 	dbo.SUBGROUPMASTER where GroupId = 'Division' FOR XML PATH('')),0,4000)");
                cmdItem.Connection = cnItem;
                // A NULL result comes back as DBNull, whose ToString is empty, so strSelectedItem
                // stays empty when no division rows exist.
                if (cmdItem.ExecuteScalar().ToString() != "")
                {
                    strSelectedItem = cmdItem.ExecuteScalar().ToString();
                }
                cnItem.Close();
            }

            else
            {
                foreach (ListItem li in lbDivision.Items)
                {
                    if (li.Selected)
                    {
                        strSelectedItem = strSelectedItem + "'" + li.Value + "',";
                    }
                }
            }

            // lstDivision always comes from the list box, even when "all" is checked, and feeds
            // the parameterised existence checks; chkAll_CheckedChanged selects every item, which
            // keeps it in line with the checked state.
            foreach (ListItem li in lbDivision.Items)
            {
                if (li.Selected)
                {
                    strDivision = strDivision + "'" + li.Value + "',";
                    lstDivision.Add(li.Value);
                }
            }

            if (Option == "Linked")
            {
                //Get Sales Person Parent List
                OdbcConnection cnCmd = new OdbcConnection(connectionString);
                cnCmd.Open();
                // Returns the salesman's parent user codes, each followed by a comma, for example
                // "U1,U2,", and this string is stored as ParentIdList.
                OdbcCommand cmdCmd = new OdbcCommand("select SUBSTRING((SELECT UserCode + ',' FROM 	dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)");
                cmdCmd.Parameters.AddWithValue("@SalesmanId", cmbSalesman.SelectedValue);
                cmdCmd.Connection = cnCmd;
                string strParLst = "";
                if (cmdCmd.ExecuteScalar().ToString() != "")
                {
                    strParLst = cmdCmd.ExecuteScalar().ToString();
                }
                cnCmd.Close();

                // An empty CustomerId means the page was opened without a customer, so the
                // customer chosen through the autocomplete (hdfCustomerid) is linked as a new
                // record.
                if (CustomerId == "")
                {
                    // InPlaceholders adds one marker per division, and the values follow the same
                    // order: customer first, then each division, for example two divisions give
                    // "divisionid in(?,?)".
                    strQuery = "select count(*) from customerdivisionsalesman where customerid=? and divisionid in(" + InPlaceholders(lstDivision.Count) + ")";
                    intCount = GetOdbcCount(strQuery, new[] { hdfCustomerid.Value }.Concat(lstDivision).ToArray());
                    // Nothing is inserted if any of the chosen divisions is already linked to this
                    // customer.
                    if (intCount == 0)
                    {
                        Session["ErrorPosition"] = "Before Insert  Query";
                        // Removing the quotes leaves "D1,D2,"; the trailing comma makes Split
                        // return a final empty element, which the check below skips.
                        strSelectedItem = strSelectedItem.Replace("'", "");

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into customerdivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        foreach (string strSelectedValue in strSelectedItem.Split(','))
                        {
                            if (strSelectedValue.ToString() != "")
                            {
                                // The values are positional against the table's columns: customer,
                                // division, salesman id, parent list, salesman text, then the
                                // current time.
                                strQuery = "insert into customerdivisionsalesman values(?,?,?,?,?,getdate())";
                                ExecuteOdbcNonQuery(strQuery, hdfCustomerid.Value, strSelectedValue.ToString(), cmbSalesman.SelectedValue, strParLst, Convert.ToString(cmbSalesman.SelectedItem));

                            }

                        }
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Record Inserted Into customerdivision salesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        lblInsertMessage.Text = "Insert Succesfull";

                        strItemId = "";
                        string strParent = "";
                        if (!string.IsNullOrEmpty(strSelectedItem))
                        {
                            // Drops the trailing comma for the audit text, so "D1,D2," becomes
                            // "D1,D2"; the same is done for the parent list.
                            strItemId = strSelectedItem.Substring(0, strSelectedItem.Length - 1);
                        }

                        if (!string.IsNullOrEmpty(strParLst))
                        {
                            strParent = strParLst.Substring(0, strParLst.Length - 1);
                        }
                        strNewValue = "CustomerDivisionSalesman_I_[" + "DivisionId:" + strItemId + ";UserId:" + cmbSalesman.SelectedValue + ";ParentIdList:" + strParent + ";Salesman:" + cmbSalesman.SelectedItem + ";FromDate:" + DateTime.Now + "]";
                        strMasterId = hdfCustomerid.Value;

                        // The login and logout entries bracket the detail row in the audit table.
                        WriteToSelsalixAuditLog("Logging in for Customer Division Salesman Add");
                        WriteToSelsalixAuditLog("", strMasterId, "", strNewValue, "Insert");
                        WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Add");
                    }
                }
                else
                {
                    string strItemValue = "";
                    // From here on CustomerId is taken from the hidden field, so the updates and
                    // the session values below use the customer shown on the page.
                    CustomerId = hdfCustomerid.Value;
                    WriteToSelsalixAuditLog("Logging in for Customer Division Salesman  Update");
                    Session["ErrorPosition"] = "Before Update Query";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updations In Customerdivisionsalesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // Counts rows that already link this customer, any chosen division and the
                    // chosen salesman; zero means the edit can go straight through.
                    strQuery = "select count(*) from customerdivisionsalesman where customerid=? and divisionid in(" + InPlaceholders(lstDivision.Count) + ") and userid=?";
                    intCount = GetOdbcCount(strQuery, new[] { CustomerId }.Concat(lstDivision).Concat(new[] { cmbSalesman.SelectedValue }).ToArray());
                    if (intCount == 0)
                    {
                        // With "all" checked this branch is skipped and the confirm form is
                        // written instead, so all-division edits always pass through Update.
                        if (!chkAll.Checked)
                        {
                            // Handles divisions where both the division and the salesman differ
                            // from the original link; the old row is copied to the log table
                            // before the update that rekeys it.
                            foreach (string strSelectedValue in strSelectedItem.Split(','))
                            {
                                strItemValue = strSelectedValue.Replace("'", "").ToString();
                                if (strItemValue.ToString() != DivisionId && cmbSalesman.SelectedValue != SalesmanId)
                                {
                                    if (strItemValue.ToString() != "")
                                    {
                                        strQuery = "insert into customerdivisionsalesman_log select *,getdate() from  customerdivisionsalesman where customerid=? and divisionid=? and userid=?";
                                        ExecuteOdbcNonQuery(strQuery, CustomerId, DivisionId, SalesmanId);
                                        strQuery = "update customerdivisionsalesman set divisionid=?,userid=?,ParentIdList = ?,Salesman= ?,fromdate=getdate() where customerid=? and divisionid=? and userid=?";

                                        ExecuteOdbcNonQuery(strQuery, strItemValue.ToString(), cmbSalesman.SelectedValue, strParLst, Convert.ToString(cmbSalesman.SelectedItem), CustomerId, DivisionId, SalesmanId);
                                        lblInsertMessage.Text = "Update Succesfull";
                                    }
                                    Session["ErrorPosition"] = "After Update Query1";
                                }
                            }
                            // Handles the two single-change cases: the division moves while the
                            // salesman stays the same, or the salesman changes on the original
                            // division, which reassigns every row of that customer and division.
                            foreach (string strSelectedValue in strSelectedItem.Split(','))
                            {
                                strItemValue = strSelectedValue.Replace("'", "").ToString();
                                if (strItemValue.ToString() != DivisionId && cmbSalesman.SelectedValue == SalesmanId)
                                {
                                    if (strItemValue.ToString() != "")
                                    {
                                        strQuery = "insert into customerdivisionsalesman_log select *,getdate() from customerdivisionsalesman where customerid =? and userid=? and divisionid=?";
                                        ExecuteOdbcNonQuery(strQuery, CustomerId, cmbSalesman.SelectedValue, DivisionId);
                                        strQuery = "update customerdivisionsalesman set divisionid=?,fromdate=getdate() where customerid =? and userid=? and divisionid=?";
                                        ExecuteOdbcNonQuery(strQuery, strItemValue.ToString(), CustomerId, cmbSalesman.SelectedValue, DivisionId);
                                        lblInsertMessage.Text = "Update Succesfull";
                                    }
                                    Session["ErrorPosition"] = "After Update Query2";
                                }
                                else if (cmbSalesman.SelectedValue != SalesmanId && strItemValue.ToString() == DivisionId)
                                {
                                    if (strItemValue.ToString() != "")
                                    {
                                        strQuery = "insert into  customerdivisionsalesman_log select *,getdate() from customerdivisionsalesman where customerid =? and divisionid=?";
                                        ExecuteOdbcNonQuery(strQuery, CustomerId, strItemValue.ToString());
                                        strQuery = "update customerdivisionsalesman set userid= ?,ParentIdList = ?,Salesman= ?,fromdate=getdate() where customerid =? and divisionid=?";
                                        ExecuteOdbcNonQuery(strQuery, cmbSalesman.SelectedValue, strParLst, Convert.ToString(cmbSalesman.SelectedItem), CustomerId, strItemValue.ToString());
                                        lblInsertMessage.Text = "Update Succesfull";
                                    }
                                    Session["ErrorPosition"] = "After Update Query3";
                                }
                            }

                            // The audit NewValue is the unquoted division list without its
                            // trailing comma, compared with the original DivisionId in LogEntry.
                            if (!string.IsNullOrEmpty(strSelectedItem))
                            {
                                strDivision = strSelectedItem.Replace("'", "").ToString();
                                strDivision = strDivision.Substring(0, strDivision.Length - 1);
                            }

                            dtMasterInfo.Rows[0]["NewValue"] = strDivision;
                            dtMasterInfo.Rows[1]["NewValue"] = cmbSalesman.SelectedValue.ToString();

                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated Customerdivisionsalesman", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        }
                        else
                        {
                            // Writes a hidden form and a confirm script; the user's choice posts
                            // txtVal back as "1" or "0", and Page_Load then calls Update or close
                            // with the session values stored below.
                            string strScript = "<FORM NAME='FrmCustDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmCustDiv.txtVal.value='1';FrmCustDiv.submit()}else{FrmCustDiv.txtVal.value='0';FrmCustDiv.submit()}</script>";
                            Response.Write(strScript);
                            Session["CustomerId"] = CustomerId;
                            Session["DivisionId"] = DivisionId;
                            Session["SalesmanId"] = cmbSalesman.SelectedValue;
                            Session["Salesman"] = cmbSalesman.SelectedItem.Text;

                            if (chkAll.Checked)
                            {
                                // Both branches store the same quoted list; Update strips the
                                // quotes and splits it.
                                Session["Divisionid1"] = strSelectedItem.ToString();
                            }
                            else
                            {
                                Session["Divisionid1"] = strSelectedItem.ToString();
                            }

                            if (!string.IsNullOrEmpty(strSelectedItem))
                            {
                                strDivision = strSelectedItem.Replace("'", "").ToString();
                                strDivision = strDivision.Substring(0, strDivision.Length - 1);
                            }
                            dtMasterInfo.Rows[0]["NewValue"] = strDivision;
                            dtMasterInfo.Rows[1]["NewValue"] = cmbSalesman.SelectedValue.ToString();
                        }
                    }
                    else
                    {
                        string strScript = "<FORM NAME='FrmCustDiv' method='post'><INPUT TYPE='hidden' NAME='txtVal'></FORM><Script language=javascript> mywin=window.confirm('Overwrite Existing Data');if(mywin){FrmCustDiv.txtVal.value='1';FrmCustDiv.submit()}else{FrmCustDiv.txtVal.value='0';FrmCustDiv.submit()}</script>";
                        Response.Write(strScript);
                        Session["CustomerId"] = CustomerId;
                        Session["DivisionId"] = DivisionId;
                        Session["SalesmanId"] = cmbSalesman.SelectedValue;
                        Session["Salesman"] = cmbSalesman.SelectedItem.Text;
                        if (chkAll.Checked)
                        {
                            Session["Divisionid1"] = strSelectedItem.ToString();
                        }
                        else
                        {
                            Session["Divisionid1"] = strSelectedItem.ToString();
                        }

                        if (!string.IsNullOrEmpty(strSelectedItem))
                        {
                            strDivision = strSelectedItem.Replace("'", "").ToString();
                            strDivision = strDivision.Substring(0, strDivision.Length - 1);
                        }
                        dtMasterInfo.Rows[0]["NewValue"] = strDivision;
                        dtMasterInfo.Rows[1]["NewValue"] = cmbSalesman.SelectedValue.ToString();

                    }

                    // LogEntry runs after each of the three outcomes above and writes only the
                    // columns whose value changed.
                    strMasterId = CustomerId;
                    LogEntry(dtMasterInfo, strMasterId, "Update");

                    WriteToSelsalixAuditLog("Logging in for Customer Division Salesman  Update");
                }
            }

            //select Salesman Within division If Salesman as no relation with the Division
            else
            {
                // Index 0 is the placeholder added in Page_Load, so a real salesman must be chosen
                // before anything is inserted.
                if (cmbSalesman.SelectedIndex != 0 && lbDivision.Rows != 0)
                {              
                        
                    Session["ErrorPosition"] = "Before Select Query";
                    strQuery = "select count(*) from customerdivisionsalesman where customerid=? and divisionid in(" + InPlaceholders(lstDivision.Count) + ")";
                    intCount = GetOdbcCount(strQuery, new[] { hdfCustomerid.Value }.Concat(lstDivision).ToArray());
                    // When any chosen division is already linked to this customer, nothing is
                    // inserted and no message is shown.
                    if (intCount == 0)
                    {
                        WriteToSelsalixAuditLog("Logging in for Customer Division Salesman Add");

                        OdbcConnection cnCmd = new OdbcConnection(connectionString);
                        cnCmd.Open();
                        OdbcCommand cmdCmd = new OdbcCommand("select SUBSTRING((SELECT UserCode + ',' FROM 	dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)");
                        cmdCmd.Parameters.AddWithValue("@SalesmanId", cmbSalesman.SelectedValue);
                        cmdCmd.Connection = cnCmd;
                        string strParLst = "";
                        if (cmdCmd.ExecuteScalar().ToString() != "")
                        {
                            strParLst = cmdCmd.ExecuteScalar().ToString();
                        }
                        cnCmd.Close();
                        strSelectedItem = strSelectedItem.Replace("'", "");
                        foreach (string strSelectedValue in strSelectedItem.Split(','))
                        {
                            if (strSelectedValue.ToString() != "")
                            {
                                strQuery = "insert into customerdivisionsalesman values(?,?,?,?,?,getdate())";
                                ExecuteOdbcNonQuery(strQuery, hdfCustomerid.Value, strSelectedValue.ToString(), cmbSalesman.SelectedValue, strParLst, Convert.ToString(cmbSalesman.SelectedItem));

                                lblInsertMessage.Text = "Insert Succesfull";
                            }
                        }
                        // Here strSelectedItem has lost its quotes but keeps its trailing comma,
                        // so the audit text reads like "DivisionId:D1,D2,".
                        strNewValue = "CustomerDivisionSalesman_I_[DivisionId:" + strSelectedItem.ToString() + ";UserId:" + cmbSalesman.SelectedValue + ";ParentIdList:" + strParLst + ";Salesman:" + cmbSalesman.SelectedItem + ";FromDate:" + DateTime.Now + "]";
                        strMasterId = hdfCustomerid.Value;

                        WriteToSelsalixAuditLog("Logging in for Customer Division Salesman Add");
                        WriteToSelsalixAuditLog("", strMasterId, "", strNewValue, "Insert");
                        WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Add");

                    }
                }
                else
                {
                    // Builds the prompt from the two labels, each without its last two characters,
                    // as in the placeholder text.
                    lblErrorMsg.Text = "Select " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " and " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2);
                }
            }
        }
        catch (OdbcException oErr)
        {
            lblInsertMessage.Text = "";
            if (CustomerId == "")
            {
                WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Add with Exception");
                lblErrorMsg.Text = "Error while Insering";
            }
            else
            {
                WriteToSelsalixAuditLog("Logging out for Customer Division Salesman Update with Exception");
                lblErrorMsg.Text = "Error while Updating";
            }
            exp.WriteToLog("AddCustDivSalesman.aspx.cs:btAdd_Click()", oErr.ToString());
        }
    }
    #endregion
    #region Function
    /// <summary>
    /// Carries out a confirmed overwrite using values stored in session by btAdd_Click. Three
    /// passes over the division list: log and delete the original salesman's rows, log and delete
    /// any remaining rows for each division, then insert one row per division for the chosen
    /// salesman. It ends by refreshing the opener and closing the popup.
    /// </summary>
    public void Update()
    {
        Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before delete Query";
        try
        {
            OdbcConnection cnCmd = new OdbcConnection(connectionString);
            cnCmd.Open();
            OdbcCommand cmdCmd = new OdbcCommand("select SUBSTRING((SELECT UserCode + ',' FROM 	dbo.fnGetUserParent(?) FOR XML PATH('')),0,4000)");
            // A missing session value is sent as an empty string, so the parent list then comes
            // back empty.
            cmdCmd.Parameters.AddWithValue("@SalesmanId", (string)Session["SalesmanId"] ?? "");
            cmdCmd.Connection = cnCmd;
            string strParLst = "";
            if (cmdCmd.ExecuteScalar().ToString() != "")
            {
                strParLst = cmdCmd.ExecuteScalar().ToString();
            }
            cnCmd.Close();

            // The session value is the quoted list, such as 'D1','D2',, and must be present or
            // Replace throws.
            string strDiv = (string)Session["DivisionId1"];
            strDiv = strDiv.Replace("'", "");
            foreach (string strItem in strDiv.Split(','))
            {
                if (strItem.ToString() != "")
                {
                    query = "insert into  customerdivisionsalesman_log  select *,getdate() from customerdivisionsalesman where customerid=? and divisionid=? and userid=?";
                    ExecuteOdbcNonQuery(query, CustomerId, strItem.ToString(), SalesmanId);
                    query = "delete customerdivisionsalesman where customerid=? and divisionid=? and userid=?";
                    ExecuteOdbcNonQuery(query, CustomerId, strItem.ToString(), SalesmanId);
                }
            }

            // This pass clears rows left by other salesmen, so after the insert pass the session
            // salesman is the only one linked to each listed division.
            foreach (string strItem in strDiv.Split(','))
            {
                if (strItem.ToString() != "")
                {
                    query = "insert into  customerdivisionsalesman_log  select *,getdate() from customerdivisionsalesman where customerid=? and divisionid=?";
                    ExecuteOdbcNonQuery(query, CustomerId, strItem.ToString());
                    query = "delete customerdivisionsalesman where customerid=? and divisionid=?";
                    ExecuteOdbcNonQuery(query, CustomerId, strItem.ToString());
                }
            }
            Session["ErrorPosition"] = "Before insert Query";
            foreach (string strItem in strDiv.Split(','))
            {
                if (strItem.ToString() != "")
                {
                    query = "insert into customerdivisionsalesman values(?,?,?,?,?,getdate())";
                    ExecuteOdbcNonQuery(query, CustomerId, strItem.ToString(), (string)Session["SalesmanId"], strParLst, (string)Session["Salesman"]);
                }
            }

            // Clicks btnSelectedRecord on the opener page so it reloads its records, then closes
            // this popup.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");

        }
        catch (OdbcException oErr)
        {
            exp.WriteToLog("AddCustDivSalesman.aspx.cs:Update()", oErr.ToString());
        }
    }
    /// <summary>
    /// Runs when the user declines the overwrite: it clears the ids stored for the confirm round
    /// trip and closes the window.
    /// </summary>
    public void close()
    {
        Session["CustomerId"] = null;
        Session["DivisionId"] = null;
        Session["SalesmanId"] = null;
        Session["Divisionid1"] = null;
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }
    #endregion
    #region Button Events

    /// <summary>
    /// Deletes the rows for the chosen divisions that link the page's customer to the original
    /// SalesmanId, then writes one audit row.
    /// </summary>
    private void btDelete_Click(object sender, System.EventArgs e)
    {
        string strSelectedItem = "";
        strOldValue = "";
        if (chkAll.Checked)
        {
            OdbcConnection cnItem = new OdbcConnection(connectionString);
            cnItem.Open();
            // Unlike btAdd_Click, this query returns the ids without quotes, for example "D1,D2,";
            // the Replace below leaves it unchanged.
            OdbcCommand cmdItem = new OdbcCommand("select SUBSTRING((SELECT Id + ',' FROM 	dbo.SUBGROUPMASTER where GroupId = 'Division' FOR XML PATH('')),0,4000)");
            cmdItem.Connection = cnItem;
            if (cmdItem.ExecuteScalar().ToString() != "")
            {
                strSelectedItem = cmdItem.ExecuteScalar().ToString();
            }
            cnItem.Close();
        }

        else
        {
            foreach (ListItem li in lbDivision.Items)
            {
                if (li.Selected)
                {
                    strSelectedItem = strSelectedItem + "'" + li.Value + "',";
                }
            }
        }
        Session["ErrorLocation"] = "Error in AddCustDivSalesman.aspx.cs:In delete()";
        Session["ErrorPosition"] = "Before delete Query";
        try
        {
            strSelectedItem = strSelectedItem.Replace("'", "");

            foreach (string strSelectedValue in strSelectedItem.Split(','))
            {
                if (strSelectedValue.ToString() != "")
                {
                    query = "delete customerdivisionsalesman where customerid=? and divisionid=? and userid =?";
                    ExecuteOdbcNonQuery(query, CustomerId, strSelectedValue.ToString(), SalesmanId);

                }
            }
            if (!string.IsNullOrEmpty(strSelectedItem))
            {
                // The trailing comma is dropped so the audit text reads like "Divisionid:D1,D2".
                strSelectedItem = strSelectedItem.Substring(0, strSelectedItem.Length - 1);
            }
            strOldValue = "CustomerDivisionSalesman_D_[" + "Divisionid:" + strSelectedItem.ToString() + ";" + "userid:" + SalesmanId + "]";
            WriteToSelsalixAuditLog("", CustomerId, strOldValue, "", "Delete");
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        catch (OdbcException oErr)
        {

            exp.WriteToLog("AddCustDivSalesman.aspx.cs:Delete()", oErr.ToString());
        }

    }
    #endregion

    private void cmbSalesman_SelectedIndexChanged(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// The first script makes the opener reload its records and the second closes the popup.
    /// </summary>
    private void btCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
        Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
    }
    /// <summary>
    /// Keeps the list box in step with the "all" box; unchecking it reselects the first item, which
    /// throws if the list is empty.
    /// </summary>
    protected void chkAll_CheckedChanged(object sender, System.EventArgs e)
    {
        if (chkAll.Checked)
        {
            foreach (ListItem li in lbDivision.Items)
            {
                li.Selected = true;
            }
        }
        else if (chkAll.Checked == false)
        {
            foreach (ListItem li in lbDivision.Items)
            {
                li.Selected = false;
            }
            lbDivision.Items[0].Selected = true;
        }
    }

    /// <summary>
    /// Builds before and after audit text from only the rows whose trimmed old and new values
    /// differ. For example OldValue "D1" and NewValue "D2,D3" on DivisionId, with UserId unchanged,
    /// give "CustomerDivisionSalesman_U_[DivisionId:D1]" and
    /// "CustomerDivisionSalesman_U_[DivisionId:D2,D3]".
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        strOldValue = "";
        strNewValue = "";

        for (int i = 0; i < MasterData.Rows.Count; i++)
        {
            if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
            {
                strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
            }
        }
        if (!string.IsNullOrEmpty(strOldValue))
        {
            strOldValue = "CustomerDivisionSalesman_U_[" + strOldValue;
        }
        if (!string.IsNullOrEmpty(strNewValue))
        {
            strNewValue = "CustomerDivisionSalesman_U_[" + strNewValue;
        }


        // Replaces the final semicolon with the closing bracket.
        if (strOldValue.Length > 0)
        {
            strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
            strOldValue = strOldValue + "]";
        }
        if (strNewValue.Length > 0)
        {
            strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
            strNewValue = strNewValue + "]";
        }
        // Nothing is written when no column changed.
        if (string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
        {
            return;
        }

        WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
    }

    /// <summary>
    /// Opens a new connection for each call and disposes it afterwards, returning the number of
    /// affected rows; values bind to the ? markers in the order given.
    /// </summary>
    private int ExecuteOdbcNonQuery(string strSql, params string[] values)
    {
        using (OdbcConnection cn = new OdbcConnection(connectionString))
        using (OdbcCommand cmd = CreateOdbcCommand(strSql, cn, values))
        {
            cn.Open();
            return cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// count(*) returns a single row, and its value is converted to int.
    /// </summary>
    private int GetOdbcCount(string strSql, params string[] values)
    {
        using (OdbcConnection cn = new OdbcConnection(connectionString))
        using (OdbcCommand cmd = CreateOdbcCommand(strSql, cn, values))
        {
            cn.Open();
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
    }

    /// <summary>
    /// ODBC binds parameters by position, so the "?" name is only a placeholder, and a null value
    /// is sent as an empty string.
    /// </summary>
    private static OdbcCommand CreateOdbcCommand(string strSql, OdbcConnection cn, string[] values)
    {
        OdbcCommand cmd = new OdbcCommand(strSql, cn);
        foreach (string value in values)
        {
            cmd.Parameters.AddWithValue("?", value ?? "");
        }
        return cmd;
    }

    private static string InPlaceholders(int count)
    {
        // Gives one marker per value, for example 3 becomes "?,?,?" and 0 becomes an empty string.
        return string.Join(",", Enumerable.Repeat("?", count));
    }

    /// <summary>
    /// Writes an audit row that carries only a description, such as the login and logout markers.
    /// Any exception is logged and swallowed, so a failed audit write does not stop the calling
    /// operation.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = string.Empty;
        try
        {
            // Builds the current year and month as six characters, with the month padded to two
            // digits, so month 3 becomes "03" and month 11 stays "11"; this suffix picks the
            // month's audit table.
            string strCurrentMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strCurrentTable = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strCurrentMonth + "'");
            // When that month's table does not exist yet, prCreateMonthWiseTables is called to
            // create it before the insert.
            if (strCurrentTable == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }
            strSql = "insert into SelsalixAuditLog_" + strCurrentMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(" +
                    "?,'',getdate(),?,?,'','','',?,?)";
            // The control name is the page's file name from the request path.
            ExecuteOdbcNonQuery(strSql, (string)Session["UserId"], Path.GetFileName(Request.Path), ChangeDescription, (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception ex)
        {
            exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Writes a full audit row with the master id, operation type and before and after text; it
    /// uses the same month table lookup and creation as the short overload, and also swallows its
    /// errors after logging them.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strSql = string.Empty;
        try
        {
            string strCurrentMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strCurrentTable = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strCurrentMonth + "'");
            if (strCurrentTable == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }
            strSql = "insert into SelsalixAuditLog_" + strCurrentMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values(" +
                        "?,?,getdate(),?,?,?,?,?,?,?)";
            ExecuteOdbcNonQuery(strSql, (string)Session["UserId"], MasterId, Path.GetFileName(Request.Path), ChangeDescription, OperationType, OldValue, NewValue, (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Serves the autocomplete: it returns customers in the logged-in user's mapped areas whose
    /// party name contains the typed text, each as a JSON-style string with the display text in
    /// First and the customer id in Second.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public string[] GetCustName(string prefixText, string contextKey)
    {
        string strCon = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string strLoginUser = (string)HttpContext.Current.Session["LoginId"];
        System.Data.DataTable dtCust = new DataTable();

        List<string> items = new List<string>();
        using (SqlConnection con = new SqlConnection(strCon.Trim()))
        {
            try
            {
                con.Open();
                string strSql = "select CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ', ' + AREA + ', ' + LICENCETYPE + ', ' + isnull(LICENCENO,'') as First,customerid as Second from pcustomer where areaid in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = @LoginId ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')  and party like @prefixText ORDER BY party";
                SqlCommand cmd = new SqlCommand(strSql.Trim(), con);
                cmd.Parameters.AddWithValue("@LoginId", strLoginUser ?? "");
                // The text is wrapped in % on both sides for a contains match; the 50-character
                // parameter size cuts off longer input.
                cmd.Parameters.Add("@prefixText", SqlDbType.VarChar, 50).Value = "%" + prefixText.Trim() + "%";
                // A timeout of 0 lets the query run with no time limit.
                cmd.CommandTimeout = 0;

                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                sda.Fill(dtCust);

                if (dtCust.Rows.Count > 0)
                {
                    var rows = dtCust.AsEnumerable().Select(r => dtCust.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => r[c]));
                    JsonConvert.SerializeObject(rows, Newtonsoft.Json.Formatting.Indented);
                    foreach (DataRow dr in dtCust.Rows)
                    {
                        items.Add(AutoCompleteItem(dr["First"].ToString(), dr["Second"].ToString()));
                    }
                }
                else
                {
                    // An empty result still returns one item, with id "0", so the list shows a "no
                    // data" entry.
                    items.Add(AutoCompleteItem("---no data found---", "0"));
                }
            }
            catch (Exception ex)
            {
                // On an error the exception is logged, and whatever items were collected up to
                // that point are returned.
                exp.WriteToLog("AddCustDivSalesman.aspx.cs:GetCustName()", ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        return items.ToArray();
    }

    /// <summary>
    /// Builds one item such as {"First":"A \"B\"","Second":"7"}: double quotes in the value are
    /// escaped, and the doubled braces become literal braces through string.Format.
    /// </summary>
    private string AutoCompleteItem(string value, string id)
    {

        return string.Format(@"{{""First"":""" + value.Replace("\"", "\\\"") + @""",""Second"":""" + id + @"""}}");

    }


}
