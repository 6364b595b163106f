/*
 * Loads one customer-to-target link from the CUSTOMERLINK or CUSTOMERLOG table, as the query
 * string chooses, into a pop-up edit form. The form lists candidate targets and lets the user
 * relink, delete or cancel. Page_Load runs on every request, postbacks included, and refills the
 * row fields (distributor, code, dates, remark and so on) before the button handlers read them, so
 * the handlers depend on Page_Load having found the row. Page_Load also records the original
 * values in dtMasterInfo and keeps that table in ViewState, and Update_CustomerLink compares it
 * with the posted control values to build before/after strings. Updates run in one ODBC
 * transaction that first copies the current row into customerLinkHistory; the handlers then write
 * month-specific SelsalixAuditLog rows and an AddToAuditLog entry, and a script refreshes the
 * opener window and closes the pop-up.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Mail;
using System.Data.SqlClient;
using System.IO;
using System.Net.Mail;
using System.Net;

public partial class NewLink : System.Web.UI.Page
{
    /// <summary>
    /// Remark read from CustomerLinkRemark for this link; it stays empty when no remark row exists,
    /// and an empty remark is never added to dtMasterInfo.
    /// </summary>
    private string strRemark = string.Empty;
    string connectionString;

    /// <summary>
    /// Row values filled by Page_Load on every request and reused by the button handlers, so they
    /// hold data only when Page_Load found the row for UniqueID.
    /// </summary>
    string UserId;
    string strLoginId;
    string custCode;
    string custName;
    string custId;
    string liscType;
    string liscNo;
    string area;
    string distId;
    string PinCode;
    string Address;
    OdbcCommand cmd;
    OdbcDataReader dataReader;
    OdbcDataReader dataReader1;
    Addlink link = new Addlink();
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string strCustomer;
    string TableName;
    int UniqueID;
    string Party;
    string FromDate;
    string ToDate;
    string HasSales;
    string IsLinkUpdated;
    OdbcConnection con;
    /// <summary>
    /// Before/after audit strings of the form TableName_U_[...] or TableName_D_[...]; both handlers
    /// reset them to empty first.
    /// </summary>
    string strOldVal;
    string strNewVal;
    string strColumnName;
    string controlName;
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// One row per tracked field: the database column, the control that edits it, the value read at
    /// load and the value found at update time. Page_Load fills the first three columns and
    /// Update_CustomerLink fills NewValue.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    string LastEditDate = string.Empty;

    /// <summary>
    /// Settings value naming the filter kind; together with FilterControlId it picks the candidate
    /// query and builds the autocomplete context key.
    /// </summary>
    private string FilterControlName = string.Empty;
    string FilterControlId = string.Empty;
    /// <summary>
    /// Date strings passed to Update_CustomerLink; Page_Load copies them from the date text boxes,
    /// so on a postback they carry the values the user posted.
    /// </summary>
    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    string strInsertDate = string.Empty;
    /// <summary>
    /// Collect "Column:value;" pairs for changed fields during Update_CustomerLink, later wrapped
    /// into strOldVal and strNewVal.
    /// </summary>
    string strNewValue = string.Empty;
    string strOldValue = string.Empty;

    /// <summary>
    /// Runs on first load and on every postback. List binding and text box filling happen only on
    /// first load, while fields and dtMasterInfo are set up on every request so the button
    /// handlers, which run after Load, can use them.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The columns are added on each request because the page instance, and with it this table,
        // is new for every request.
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("ControlName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");

        strLoginId = (string)Session["LoginId"];
        string strLinkStatus;
        string strQuery = "";
        strQuery = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
        // ISPOSTLINKRUNNING is compared with TRUE ignoring case; when it matches, Update and
        // Delete are disabled but the record is still loaded for viewing.
        strLinkStatus = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        string strLinkFilter = string.Empty;
        if (strLinkStatus.ToUpper() == "TRUE")
        {
            btUpdate.Enabled = false;
            btDelete.Enabled = false;
            errLbl.Text = "Changing Link not allowed, PostLink is Running";
        }
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection();
        con.ConnectionString = connectionString;
        OdbcConnection con1 = new OdbcConnection();
        con1.ConnectionString = connectionString;

        // Copies the caller's page index under a second session key.
        Session["CustLinkPgIndex1"] = Session["CustLinkPgIndex"];
        // UniqueID, TableName and FilterControlId must all be in the query string. These reads sit
        // outside the try block, so a missing key ends the request with an exception instead of a
        // log entry.
        UniqueID = Convert.ToInt32(Request.QueryString["UniqueID"].ToString());
        TableName = Request.QueryString["TableName"].ToString();
        FilterControlId = Request.QueryString["FilterControlId"].ToString();
        strLinkFilter = "select Name from settings where id='LinkFilter'";
        FilterControlName = genObj.ReturnScaler(connectionString, strLinkFilter);
        // Any FilterControlId containing "Select" means no filter: it is blanked and the
        // autocomplete gets an empty context key. Otherwise the key is FilterName:Id, so a filter
        // name STATE with id 12 gives "STATE:12".
        if (FilterControlId.Contains("Select"))
        {
            FilterControlId = "";
            aceCname.ContextKey = "";
        }
        else
        {
            aceCname.ContextKey = FilterControlName + ":" + FilterControlId ;
        }
        // A separate connection for the remark, because con is busy with the open dataReader while
        // the remark is read and con1 is kept for the customer description lookup.
        OdbcConnection conPTable = new OdbcConnection();
        conPTable.ConnectionString = connectionString;
        try
        {
            con.Open();
            con1.Open();
            cmd = new OdbcCommand();
            cmd.Connection = con;
            // Both queries alias their columns to the same names (LicenceNumber as LicenceNo,
            // InsertDate as FromDate, an empty ToDate for CUSTOMERLINK), so the reads below work
            // for either table. Any other TableName leaves no command text, so ExecuteReader fails
            // and the error is only logged.
            if (TableName == "CUSTOMERLINK")
            {
                cmd.CommandText = "SELECT DistributorId, Code, Name, CUSTOMERLINK.LicenceType, CUSTOMERLINK.LicenceNo, TargetId, Area, CUSTOMERLINK.Pincode, CUSTOMERLINK.Address, CustomerLink.InsertDate as FromDate,'' as ToDate, HasSales,IsLinkUpdated,CUSTOMERLINK.UserId,CUSTOMERLINK.LastEditDate FROM CUSTOMERLINK,PCUSTOMER WHERE CUSTOMERID = TARGETID AND CUSTOMERLINK.ID = " + UniqueID + "";
            }
            else if (TableName == "CUSTOMERLOG")
            {
                cmd.CommandText = "SELECT DistributorId, Code, Name, CUSTOMERLOG.LicenceType, CUSTOMERLOG.LicenceNumber as LicenceNo, TargetId, Area, CUSTOMERLOG.Pincode, CUSTOMERLOG.Address, CUSTOMERLOG.FromDate, CUSTOMERLOG.ToDate,HasSales,IsLinkUpdated,CUSTOMERLOG.UserId,CUSTOMERLOG.LastEditDate FROM CUSTOMERLOG, PCUSTOMER WHERE CUSTOMERID = TARGETID AND CUSTOMERLOG.ID = " + UniqueID + "";
            }
            dataReader = cmd.ExecuteReader();
            // Only the first matching row is used. If none matches, no fields, controls or
            // ViewState are filled.
            if (dataReader.Read())
            {
                OdbcCommand cmdRemark = new OdbcCommand();
                conPTable.Open();
                cmdRemark.Connection = conPTable;
                cmdRemark.CommandText = "Select Remarks from CustomerLinkRemark where CustomerLinkId = " + UniqueID + "";
                dataReader1 = cmdRemark.ExecuteReader();
                if (dataReader1.Read())
                {
                    strRemark = dataReader1["Remarks"].ToString();
                }


                distId = dataReader["DistributorId"].ToString();
                custCode = dataReader["Code"].ToString();
                custName = dataReader["Name"].ToString();
                liscType = dataReader["LicenceType"].ToString();
                liscNo = dataReader["LicenceNo"].ToString();
                custId = dataReader["TargetId"].ToString();
                area = dataReader["Area"].ToString();
                PinCode = dataReader["PinCode"].ToString();
                Address = dataReader["Address"].ToString();
                FromDate = dataReader["FromDate"].ToString();
                ToDate = dataReader["ToDate"].ToString();
                HasSales = dataReader["HasSales"].ToString();
                IsLinkUpdated = dataReader["IsLinkUpdated"].ToString();
                UserId = dataReader["UserId"].ToString();
                LastEditDate = dataReader["LastEditDate"].ToString();

                // A tracked field gets a row only when its original value is non-empty, so a field
                // that starts empty is never compared or logged.
                if (!string.IsNullOrEmpty(custId))
                {
                    dtMasterInfo.Rows.Add(new object[] { "TargetId", "hdfCustomerid", custId, "" });
                }
                // CUSTOMERLINK rows have one insert date edited in txtInsertDate, while
                // CUSTOMERLOG rows have a from/to range in txtFromDate and txtToDate. The date
                // controls are shown or hidden to match.
                if (TableName == "CUSTOMERLINK")
                {
                    lblToDate.Visible = false;
                    txtToDate.Visible = false;
                    txtFromDate.Visible = false;
                    if (!string.IsNullOrEmpty(FromDate))
                    {
                        dtMasterInfo.Rows.Add(new object[] { "InsertDate", "txtInsertDate", FromDate, "" });
                    }
                }
                else if (TableName == "CUSTOMERLOG")
                {
                    lblToDate.Visible = true;
                    txtToDate.Visible = true;
                    txtFromDate.Visible = true;
                    txtInsertDate.Visible = false;
                    if (!string.IsNullOrEmpty(FromDate))
                    {
                        dtMasterInfo.Rows.Add(new object[] { "FromDate", "txtFromDate", FromDate, "" });
                    }
                    if (!string.IsNullOrEmpty(ToDate))
                    {
                        dtMasterInfo.Rows.Add(new object[] { "ToDate", "txtToDate", ToDate, "" });
                    }
                }

                if (!string.IsNullOrEmpty(strRemark))
                {
                    dtMasterInfo.Rows.Add(new object[] { "Remark", "txtRemark", strRemark, "" });
                }
                // Stored so Update_CustomerLink can read the table back after Page_Load has
                // rebuilt it on the postback.
                ViewState["dtMasterInfo"] = dtMasterInfo;

                txtCode.Text = custCode;
                txtName.Text = custName;
                txtArea.Text = area;
                txtLicenceNo.Text = liscNo;
                txtLicenceType.Text = liscType;
                txtPinCode.Text = PinCode;
                txtAddress.Text = Address;

                // These run before the first-load values below are put into the text boxes, so on
                // first load they take the controls' initial values. On a postback they hold what
                // the user posted, and these are the dates Update_CustomerLink writes.
                strInsertDate = txtInsertDate.Text;
                // From and to dates are copied only when at least one of the two boxes has text.
                if (!string.IsNullOrEmpty(txtFromDate.Text) || !string.IsNullOrEmpty(txtToDate.Text))
                {
                    strFromDate = txtFromDate.Text;
                    strToDate = txtToDate.Text;
                }

                strCustomer = genObj.getLabelName("PARTY");
                // The label name loses its last two characters before " Code :" or " Name :" is
                // appended, so a seven-character label keeps its first five. A label shorter than
                // two characters makes Substring throw.
                lblCustCode.Text = strCustomer.Substring(0, strCustomer.Length - 2) + " Code :";
                lblCustName.Text = strCustomer.Substring(0, strCustomer.Length - 2) + " Name :";
                lblSoundexCustomer.Text = strCustomer;
                lblAutoCustomer.Text = strCustomer;
                lblLicenceType.Text = genObj.getLabelName("LICENCETYPE");
                lblLicenceNo.Text = genObj.getLabelName("LICENCENO");
                lblArea.Text = genObj.getLabelName("AREA");

                // The before-text is kept in session so that the button handlers, on a later
                // request, can put it in front of their after-text for AddToAuditLog.
                Session["valuesBeforeOperation"] = "BEFORE CHANGES IN CUSTOMERLINK Record with Distributorid=" + distId + ", CustCode=" + custCode + ", CustomerName=" + custName + ", CustomerId=" + custId + ",LicenceType=" + liscType + ", Licence No=" + liscNo + ", Area=" + area + ", PinCode=" + PinCode + ", Address=" + Address + ",Remark=" + strRemark;
                // Only the first load fills the inputs and binds the candidate list; on postbacks
                // the posted values and view state keep them.
                if (!IsPostBack)
                {
                    txtInsertDate.Text = FromDate;
                    txtFromDate.Text = FromDate;
                    txtToDate.Text = ToDate;
                    txtRemark.Text = strRemark;
                    if (FilterControlId == "")
                    {
                        // With no filter, the query takes all CUSTOMERLOG entries for this
                        // distributor and code, labelled "Party - Name - FromDate - ToDate". Dates
                        // use SQL Server style 106 with spaces turned into hyphens. Targets that
                        // are any distributor's unkcustomerid are left out, and the newest ToDate
                        // comes first.
                        strLinkFilter = "select CUSTOMERLOG.TargetId as Id, pcustomer.Party + ' - ' +LTRIM(RTRIM(CUSTOMERLOG.Name)) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.fromdate, 106), ' ', '-'),'') as varchar) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.todate, 106), ' ', '-'),'') as varchar) as Details from CUSTOMERLOG,pcustomer where CUSTOMERLOG.TargetId = pcustomer.CustomerId and DistributorId ='" + EscapeSql(distId) + "' and code='" + EscapeSql(custCode) + "' and targetid not in(select unkcustomerid from PDistributor) order by ToDate desc";
                    }
                    else if (FilterControlName.ToUpper() == "STATE" || FilterControlName == "")
                    {
                        // A STATE filter, or an empty filter name, limits targets to areas whose
                        // AreaParentId contains FilterControlId anywhere, through LIKE with
                        // wildcards on both sides.
                        strLinkFilter = "select CUSTOMERLOG.TargetId as Id, pcustomer.Party + ' - ' +LTRIM(RTRIM(CUSTOMERLOG.Name)) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.fromdate, 106), ' ', '-'),'') as varchar) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.todate, 106), ' ', '-'),'') as varchar) as Details from CUSTOMERLOG,pcustomer,(select areaid from AreaParentList where AreaParentId like '%" + EscapeSql(FilterControlId) + "%') as arealist where CUSTOMERLOG.TargetId = pcustomer.CustomerId and DistributorId ='" + EscapeSql(distId) + "' and code='" + EscapeSql(custCode) + "' and pcustomer.areaid = arealist.areaid and targetid not in(select unkcustomerid from PDistributor) order by ToDate desc";
                    }
                    else
                    {
                        // Any other filter name is matched exactly against pcustomer.BranchId.
                        strLinkFilter = "select CUSTOMERLOG.TargetId as Id, pcustomer.Party + ' - ' +LTRIM(RTRIM(CUSTOMERLOG.Name)) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.fromdate, 106), ' ', '-'),'') as varchar) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.todate, 106), ' ', '-'),'') as varchar) as Details from CUSTOMERLOG,pcustomer where CUSTOMERLOG.TargetId = pcustomer.CustomerId and DistributorId ='" + EscapeSql(distId) + "' and code='" + EscapeSql(custCode) + "' and pcustomer.BranchId='" + EscapeSql(FilterControlId) + "' and targetid not in(select unkcustomerid from PDistributor) order by ToDate desc";
                    }

                    // The history list and the prSoundexCustomer matches for the customer name are
                    // merged under the same table name, so the bound list needs both results to
                    // supply Details and id columns.
                    DataSet ds = link.FillDropDown(connectionString, "CustomerMaster", strLinkFilter);
                    DataSet ds1 = link.FillDropDown(connectionString, "CustomerMaster", "exec prSoundexCustomer '" + EscapeSql(custName) + "','" + EscapeSql(FilterControlName) + "','" + EscapeSql(FilterControlId) + "'");
                    ds.Merge(ds1);
                    CheckBoxList1.DataSource = ds;
                    CheckBoxList1.DataTextField = "Details";
                    CheckBoxList1.DataValueField = "id";
                    CheckBoxList1.DataBind();
                    Session["CustId"] = custId.ToString();

                    // The hidden field keeps the current target id for Delete and for the update
                    // fallback. The text box shows that customer's party (with " (CLOSED)" when
                    // inactive), area and licence details.
                    if (custId != null && custId != "")
                    {
                        hdfCustomerid.Value = custId;
                        OdbcCommand cmd1 = new OdbcCommand();
                        cmd1.Connection = con1;
                        try
                        {
                            string strCmdText = "select CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ' ' + area + ' ' + licencetype + ' ' + licenceno  from pcustomer where customerid = ?";
                            cmd1.CommandText = strCmdText;
                            // ODBC binds ? markers by position, so the parameter name here is only
                            // a label.
                            AddTextParameter(cmd1, "@customerid", custId);
                            txtCustomerCode.Text = Convert.ToString(cmd1.ExecuteScalar());
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());
                        }
                        finally
                        {
                            // The inner finally closes con and con1 early, and the outer finally
                            // checks State again, so neither connection is closed twice.
                            if (con.State == ConnectionState.Open)
                            {
                                con.Close();
                            }
                            if (con1.State == ConnectionState.Open)
                            {
                                con1.Close();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
            if (conPTable.State == ConnectionState.Open)
            {
                conPTable.Close();
            }
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// Wires the button and Load handlers before the base Page initialisation runs.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// Cancel saves nothing and only closes the pop-up.
    /// </summary>
    private void btCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Writes a script that closes the browser window; the opener is not refreshed.
    /// </summary>
    private void Close()
    {
        String csscriptname = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(csscriptname); 
    }

    /// <summary>
    /// Takes the new target from CheckBoxList1's first selected item and falls back to the hidden
    /// field. When both are empty nothing is saved and the window stays open. distId, TableName and
    /// the other fields come from Page_Load, which already ran for this postback.
    /// </summary>
    private void btUpdate_Click(object sender, EventArgs e)
    {
        strOldVal = "";
        strNewVal = "";

        // The CustomerId query value is stored as OldTargetId by the CUSTOMERLINK update.
        string strCID = Request.QueryString["CustomerId"];

        string strppp = CheckBoxList1.SelectedValue.ToString();

        if (strppp != "")
        {
            string liscNo = txtLicenceNo.Text;
            string strTempLincenceType;
            strTempLincenceType = txtLicenceType.Text;
            // The stored name is used unless it is empty, in which case the name text box supplies
            // it.
            if (custName == "")
            {
                custName = txtName.Text;
            }
            Update_CustomerLink(distId, custCode, strppp, liscNo, strTempLincenceType, custName, PinCode, Address, connectionString, strCID, TableName, UniqueID, strLoginId,strFromDate,strToDate,strInsertDate,strRemark);

            // The after-text is appended to the session before-text and sent to AddToAuditLog with
            // the session id and user.
            valuesAfterOperation = Session["valuesBeforeOperation"] + " AFTER Distributorid=" + distId + ", CustCode=" + custCode + ", CustomerName=" + custName + ", CustomerId=" + strppp + ", LicenceType=" + liscType + ", Licence No=" + liscNo + ", Area=" + area + ", PinCode=" + PinCode + ", Address=" + Address + ", Remark=" + strRemark;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            // Clicks the opener's btnSelectedRecord so its list reloads, then closes this pop-up.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        else
        {
            // Fallback: no list item is selected, so the hidden field's target is written. Here
            // the after-text takes the name from txtCustomerCode.
            if (hdfCustomerid.Value != "")
            {
                strppp = hdfCustomerid.Value;
                string liscNo = txtLicenceNo.Text;
                string strTempLincenceType;

                strTempLincenceType = txtLicenceType.Text;
                if (custName == "")
                {
                    custName = txtName.Text;
                }
                Update_CustomerLink(distId, custCode, strppp, liscNo, strTempLincenceType, custName, PinCode, Address, connectionString, strCID, TableName, UniqueID, strLoginId,strFromDate,strToDate,strInsertDate,strRemark);
                valuesAfterOperation = Session["valuesBeforeOperation"] + " AFTER updated Record From Distributorid=" + distId + ",CustCode=" + custCode + ",CustomerName=" + txtCustomerCode.Text + ",CustomerId=" + strppp + ",LicenceType=" + liscType + ",Licence No=" + liscNo + ",Area=" + area + ",PinCode=" + PinCode + ",Address=" + Address + " ,Remark=" + strRemark;
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
    }

    /// <summary>
    /// Saves the new target in one transaction: a history copy first, then either a new
    /// customerlink row or an update of the existing CUSTOMERLINK or CUSTOMERLOG row, plus its
    /// remark. The remark written is txtRemark.Text, not the remark argument. The before/after diff
    /// is built from dtMasterInfo before any write. The diff audit row is written after commit, or
    /// an Update_Error row on an ODBC failure.
    /// </summary>
    public void Update_CustomerLink(string distId, string custCode, string custId, string licNo, string licTyp, string custName, string PinCode, string Address, string connectionString, string OldTargetId, string TableName, int UniqueID, string strLoginId,string FromDate,string ToDate, string insrtdate, string remark)
    {
       
        // "Log in" and "Log out" audit entries bracket the work, with a separate log-out text on
        // error.
        WriteToSelsalixAuditLog("Log in into " + TableName + " update.");

        dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];

        // ErrorLocation and ErrorPosition in session record the last step reached and are updated
        // as the method goes.
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Update_CustomerLink Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcTransaction odbcTrans1 = null;
        string cmdText = "";
        OdbcConnection con = null;
        OdbcCommand cmd;
        con = new OdbcConnection(connectionString);
        int Existscount = 0;
        int RemarkExistscount = 0;
        int tableCount = 0;
        try
        {
            con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            // Counts customerlink rows with this code and distributor. Zero sends the method down
            // the insert branch instead of updating UniqueID's row, whichever TableName is in use.
            cmdText = "select count(*) from customerlink where code=? and distributorid=?";
            cmd = new OdbcCommand(cmdText, con);
            AddTextParameter(cmd, "@code", custCode);
            AddTextParameter(cmd, "@distributorid", distId);
            Existscount = (int)cmd.ExecuteScalar();

            // Decides, in the update branch, whether the remark row is inserted or updated.
            cmdText = "select count(*) from customerLinkRemark where CustomerLinkId='" + UniqueID + "'";
            cmd = new OdbcCommand(cmdText, con);
            RemarkExistscount = (int)cmd.ExecuteScalar();
            cmdText = "SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'CustomerLinkRemark'";

            cmd = new OdbcCommand(cmdText, con);
            tableCount = (int)cmd.ExecuteScalar();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
            // The count queries run outside the transaction, and every write from here on shares
            // odbcTrans1.
            odbcTrans1 = con.BeginTransaction();
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";




            // First pass fills NewValue from each row's control. A hidden field gives its value
            // when it differs from OldValue. When they are equal, a RadioButtonList named
            // CheckBoxList1 supplies its selection if it has one; if that control is not a
            // RadioButtonList, NewValue stays empty. Text boxes give their text and drop-downs
            // their selected value, and rows whose control is not found keep an empty NewValue.
            for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
            {
                strColumnName = dtMasterInfo.Rows[i]["ColumnName"].ToString();
                controlName = dtMasterInfo.Rows[i]["ControlName"].ToString();
                Control c = this.FindControl(controlName);
                if (c != null)
                {
                    if (c is HiddenField)
                    {
                        HiddenField hdf = (HiddenField)c;
                        if (dtMasterInfo.Rows[i]["OldValue"].ToString() != hdf.Value)
                        {
                            dtMasterInfo.Rows[i]["NewValue"] = hdf.Value;
                        }
                        else
                        {
                            Control c1 = this.FindControl("CheckBoxList1");

                            if (c1 is RadioButtonList)
                            {
                                RadioButtonList rbt = (RadioButtonList)c1;
                                if (rbt.SelectedValue != "")
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = rbt.SelectedValue;
                                }
                                else
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = hdf.Value;
                                }
                            }
                            
                        }
                    }
                    else if (c is TextBox)
                    {
                        TextBox txt = (TextBox)c;

                        dtMasterInfo.Rows[i]["NewValue"] = txt.Text;
                    }
                    else if (c is DropDownList)
                    {
                        DropDownList ddl = (DropDownList)c;
                        dtMasterInfo.Rows[i]["NewValue"] = ddl.SelectedValue;
                    }
                   
                }
            }

            // Second pass keeps only changed fields. For example, TargetId old C1 and new C2 with
            // an unchanged Remark gives strOldValue "TargetId:C1;". After the trailing semicolon
            // is cut, strOldVal becomes "CUSTOMERLINK_U_[TargetId:C1]".
            for (int j = 0; j < dtMasterInfo.Rows.Count; j++)
            {
                string OldValue = dtMasterInfo.Rows[j]["OldValue"].ToString();
                string NewValue = dtMasterInfo.Rows[j]["NewValue"].ToString();

                if (OldValue != NewValue)
                {
                    this.strOldValue += dtMasterInfo.Rows[j]["ColumnName"].ToString() + ":" + OldValue + ";";
                    this.strNewValue += dtMasterInfo.Rows[j]["ColumnName"].ToString() + ":" + NewValue + ";";
                }
            }
            if (!string.IsNullOrEmpty(strOldValue))
            {
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                 strOldVal = TableName + "_U_[" + strOldValue+ "]";
            }
            if (!string.IsNullOrEmpty(strNewValue))
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewVal = TableName + "_U_[" + strNewValue + "]";
            }
            // Copies the row into customerLinkHistory, stamped with getdate(), before it changes,
            // so the history holds the previous target, user and dates. For CUSTOMERLINK,
            // InsertDate goes in as FromDate and ToDate is null.
            if (TableName == "CUSTOMERLINK")
            {
                cmdText = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLink',InsertDate,null,getdate() from customerlink where id= " + UniqueID +"";
            }
            else if (TableName == "CUSTOMERLOG")
            {
                cmdText = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLog',FromDate,ToDate,getdate() from customerlog where id= " + UniqueID + "";
            }

            cmd = new OdbcCommand(cmdText, con, odbcTrans1);
            cmd.ExecuteNonQuery();

            HttpContext.Current.Session["ErrorPosition"] = "After Insert customerLinkHistory";

            int Scopeid = 0;
            // Eight positional values plus a trailing null fill customerlink in its column order.
            // SCOPE_IDENTITY returns the new id, which then keys the remark row.
            if (Existscount == 0)
            {

                cmdText = "insert into customerlink values(?,?,?,?,?,?,?,?,null)SELECT SCOPE_IDENTITY()";
                cmd = new OdbcCommand(cmdText, con, odbcTrans1);
                AddTextParameter(cmd, "@distributorid", distId);
                AddTextParameter(cmd, "@code", custCode);
                AddTextParameter(cmd, "@name", custName);
                AddTextParameter(cmd, "@licencetype", licTyp);
                AddTextParameter(cmd, "@licenceno", licNo);
                AddTextParameter(cmd, "@targetid", custId);
                AddTextParameter(cmd, "@pincode", PinCode);
                AddTextParameter(cmd, "@address", Address);
                Scopeid = (int)cmd.ExecuteScalar();  
                cmdText = string.Empty;
                cmdText = "Insert into CustomerLinkRemark(CustomerLinkId,Remarks)values('" + Scopeid + "',?)";
                cmd = new OdbcCommand(cmdText, con, odbcTrans1);
                AddTextParameter(cmd, "@remarks", txtRemark.Text);
                cmd.ExecuteNonQuery();
            }
            else
            {

                // The CUSTOMERLINK update also keeps the previous target in OldTargetId and writes
                // the insert date, while the CUSTOMERLOG update writes the from/to range. Both set
                // IsLinkUpdated and stamp LastEditDate, and parameters are added in the order of
                // the ? markers.
                cmd = new OdbcCommand();
                if (TableName == "CUSTOMERLINK")
                {
                    cmdText = "update customerlink set TargetId=?,OldTargetId=?,IsLinkUpdated='true',UserId=?, InsertDate = ?, LastEditDate=getdate() where ID = " + UniqueID + "";
                    AddTextParameter(cmd, "@targetid", custId);
                    AddTextParameter(cmd, "@oldtargetid", OldTargetId);
                    AddTextParameter(cmd, "@userid", strLoginId);
                    AddTextParameter(cmd, "@insertdate", insrtdate);
                }
                else if (TableName == "CUSTOMERLOG")
                {
                    cmdText = "update customerlog set TargetId=?,IsLinkUpdated='true',UserId=?, FromDate = ?, ToDate = ?, LastEditDate=getdate() where ID = " + UniqueID + "";
                    AddTextParameter(cmd, "@targetid", custId);
                    AddTextParameter(cmd, "@userid", strLoginId);
                    AddTextParameter(cmd, "@fromdate", FromDate);
                    AddTextParameter(cmd, "@todate", ToDate);
                }
                // The command was created empty, so its text, connection and transaction are
                // attached here, after the parameters.
                cmd.CommandText = cmdText;
                cmd.Connection = con;
                cmd.Transaction = odbcTrans1;
                cmd.ExecuteNonQuery();


                // With no remark row yet for UniqueID, one is inserted; otherwise the existing one
                // is overwritten.
                if (RemarkExistscount == 0)
                {
                    cmdText = "Insert into CustomerLinkRemark(CustomerLinkId,Remarks)values('" + UniqueID + "',?)";
                    cmd = new OdbcCommand(cmdText, con, odbcTrans1);
                    AddTextParameter(cmd, "@remarks", txtRemark.Text);
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    cmdText = string.Empty;
                    cmdText = "Update CustomerLinkRemark  set Remarks = ? where " +
                    "CustomerLinkId = " + UniqueID + "";
                    cmd = new OdbcCommand(cmdText, con, odbcTrans1);
                    AddTextParameter(cmd, "@remarks", txtRemark.Text);
                    cmd.ExecuteNonQuery();
                }
            }

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            // Commits the history copy, the link write and the remark together; the audit rows
            // below are written only after this succeeds.
            odbcTrans1.Commit();
            // The diff audit row is written only when at least one tracked field changed, with
            // "distributor:code" as MasterId.
            if (!string.IsNullOrEmpty(strOldVal) || !string.IsNullOrEmpty(strNewVal))
            {
                WriteToSelsalixAuditLog("", distId + ":" + custCode, strOldVal, strNewVal, "Update");
            }
            WriteToSelsalixAuditLog("Log out for " + TableName + " update.");
        }
        catch (OdbcException odbcExceptionError)
        {
            odbcExceptionError.Message.ToString();
            exp.WriteToLog("NewLink Class, Update_CustomerLink Function", odbcExceptionError.Message.ToString());
            WriteToSelsalixAuditLog("", distId + ":" + custCode, strOldVal, strNewVal, "Update_Error");

            WriteToSelsalixAuditLog("Log out for " + TableName + " with Error.");
            odbcTrans1.Rollback();
        }
        finally
        {
            // The connection is closed whether the method commits or rolls back.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }

    }

    /// <summary>
    /// Delete runs only when the hidden field holds a target. The opener refresh-and-close script
    /// is written even when nothing was deleted.
    /// </summary>
    private void btDelete_Click(object sender, EventArgs e)
    {
        strOldVal = "";
        strNewVal = "";

        string strCID = Request.QueryString["CustomerId"];
        if (hdfCustomerid.Value != "")
        {
            string strUnkid = string.Empty;
            string strQry = string.Empty;

            // The distributor's unkcustomerid is read only for the audit pair: old TargetId is the
            // query string CustomerId and new TargetId is that unkcustomerid.
            strQry = "select unkcustomerid from pdistributor where distributorid='" + EscapeSql(distId) + "'";
            strUnkid = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQry.ToString());

            strOldVal = TableName + "_D_[TargetId:" + strCID + "]";
            strNewVal = TableName + "_D_[TargetId:" + strUnkid + "]";
            // The after-text here only notes the deletion and carries no new field values.
            valuesAfterOperation = Session["valuesBeforeOperation"] + " AFTER Deleted Record From Link ";
            WriteToSelsalixAuditLog("Log in for Customer Link Delete");
            // Order of effects: log-in entry, the delete call with the code from txtCode, the D_
            // before/after row, log-out entry, then AddToAuditLog.
            link.Delete_CustomerLink(distId, txtCode.Text, connectionString, strCID, TableName, UniqueID);
            WriteToSelsalixAuditLog("", distId + ":" + txtCode.Text, strOldVal, strNewVal, "Delete");
            WriteToSelsalixAuditLog("Log out for Customer Link Delete");
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            
        }

        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
    }
    /// <summary>
    /// Writes a free-text audit entry with empty operation, before and after values, taking
    /// MasterId from the Id query value. Failures are only written to the error log, so auditing
    /// never stops the caller.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = string.Empty;
        try
        {
            string strPeriod = "";
            string strSql1 = "";
            // Builds the period suffix: a four-digit year followed by a two-digit month, with
            // single-digit months padded so month 3 gives "03" and month 11 stays "11". The target
            // table is SelsalixAuditLog_ plus that period.
            strSql1 = "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end";
            strPeriod = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql1);

            // When this month's table is missing, prCreateMonthWiseTables is run before the
            // insert.
            string strcount = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strPeriod + "'");

            if (strcount == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }


            // The insert is built as one SQL string, so text values go through EscapeSql;
            // SessionID is inserted as it is.
            strSql = "insert into SelsalixAuditLog_" + strPeriod + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + EscapeSql((string)Session["UserId"]) +
                "','" + EscapeSql(Request.QueryString["Id"]) +
                "',getdate(),'" + EscapeSql(Path.GetFileName(Request.Path)) +
                "','" + EscapeSql(ChangeDescription) +
                "','" + "" +
                "','" + "" +
                "','" + "" +
                "','" + EscapeSql((string)Session["IPAddress"]) +
                "','" + Session.SessionID + "')";
            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);

        }
        catch (Exception exError)
        {
            exp.WriteToLog("NewLink ASPX.CS, WriteToSelsalixAuditLog function", exError.ToString());
        }
    }
    /// <summary>
    /// Same flow as the one-argument overload, but the caller supplies MasterId, the operation type
    /// and the before/after values, each passed through EscapeSql.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strSql = string.Empty;
        try
        {
            string strPeriod = "";
            string strSql1 = "";
            strSql1 = "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end";
            strPeriod = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strSql1);

            string strcount = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strPeriod + "'");

            if (strcount == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }


            strSql = "insert into SelsalixAuditLog_" + strPeriod + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + EscapeSql((string)Session["UserId"]) +
                "','" + EscapeSql(MasterId) +
                "',getdate(),'" + EscapeSql(Path.GetFileName(Request.Path)) +
                "','" + EscapeSql(ChangeDescription) +
                "','" + EscapeSql(OperationType) +
                "','" + EscapeSql(OldValue) +
                "','" + EscapeSql(NewValue) +
                "','" + EscapeSql((string)Session["IPAddress"]) +
                "','" + Session.SessionID + "')";
            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        }
        catch (Exception exError)
        {
            exp.WriteToLog("NewLink ASPX.CS, WriteToSelsalixAuditLog with Value function", exError.ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside its quoted SQL literal, so a'b becomes
    /// a''b; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    /// <summary>
    /// Adds a parameter with the given value, or an empty string for null. ODBC binds ? markers in
    /// the order parameters are added, so the call order must match the command text.
    /// </summary>
    private static void AddTextParameter(OdbcCommand command, string name, string value)
    {
        command.Parameters.AddWithValue(name, value ?? string.Empty);
    }
}
