/*
 * Shows one customer link record in a popup and lets the user relink it to another customer, or
 * delete it. The record comes from CUSTOMERLINK or CUSTOMERLOG, as chosen by the TableName query
 * value, and UniqueID gives its row id. Page_Load runs on every request, postbacks included,
 * before the button handlers. It reloads the record into the page fields and rebuilds dtMasterInfo
 * with the loaded values, and the handlers read those fields. Update_CustomerLink reads
 * dtMasterInfo back from ViewState and compares it with the posted controls. It then writes a
 * history row, the link change and the remark in one transaction, and writes the month-named audit
 * tables after the commit. After an update or delete, a script clicks the opener's
 * btnSelectedRecord and closes the popup.
 */
using ASP;
using System;
using System.Configuration;  // For ConfigurationSettings
using System.Data;           // For DataTable, DataRow, DataSet
using System.Data.Odbc;      // For OdbcConnection, OdbcCommand, OdbcDataReader, OdbcException
using System.IO;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using System.Web.UI.HtmlControls;
using System.Data;

public class NewLink : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    string connectionString;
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
    string strCustomer;
    string TableName;
    string Party;
    string FromDate;
    string ToDate;
    string HasSales;
    string IsLinkUpdated;
    string strColumnName;
    string controlName;
    string UserId;
    string LastEditDate;
    string strOldVal;
    string strNewVal;
    OdbcCommand cmd;
    OdbcDataReader dataReader,dataReader1;

    /// <summary>
    /// Row id of the edited record, parsed from the UniqueID query value in Page_Load and embedded
    /// directly into SQL text.
    /// </summary>
    int UniqueID;
    OdbcConnection con;

    protected Label errLbl;
    protected Label lblCustCode;
    protected ScriptManager ScriptManager1;
    protected Label txtCode;
    protected Label lblCustName;
    protected Label txtName;
    protected Label lblLicenceType;
    protected Label txtLicenceType;
    protected Label lblLicenceNo;
    protected Label txtLicenceNo;
    protected Label lblArea;
    protected Label txtArea;
    protected Label lblPin;
    protected Label txtPinCode;
    protected Label lblAddress;
    protected Label txtAddress;
    protected Label lblFromDate;
    protected TextBox txtFromDate;
    protected CalendarExtender CalendarExtender1;
    protected TextBox txtInsertDate;
    protected CalendarExtender CalendarExtender3;
    protected Label lblToDate;
    protected TextBox txtToDate;
    protected CalendarExtender CalendarExtender2;
    protected Label lblAutoCustomer;
    protected TextBox txtCustomerCode;
    protected AutoCompleteExtender aceCname;
    protected TextBoxWatermarkExtender TextBoxWatermarkExtender2;
    protected HiddenField hdfCustomerid;
    protected Label lblRemark;
    protected TextBox txtRemark;
    protected Label lblSoundexCustomer;
    protected RadioButtonList CheckBoxList1;
    protected Button btUpdate;
    protected Button btDelete;
    protected Button btCancel;
    protected HtmlForm Form1;

    /// <summary>
    /// Remark as read from CustomerLinkRemark at load; the database writes use txtRemark.Text
    /// instead, and this value only feeds the audit text.
    /// </summary>
    string strRemark = string.Empty;

    Addlink link=new Addlink();
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();


    /// <summary>
    /// One row per tracked field: database column, ID of the control holding it, value at load, and
    /// value at update. Page_Load saves it to ViewState and Update_CustomerLink reads it back.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// FilterControlName is the filter kind read from the LinkFilter setting; FilterControlId is
    /// the filter value passed in the query string.
    /// </summary>
    string FilterControlName = string.Empty;
    string FilterControlId = string.Empty;

    /// <summary>
    /// Posted date values captured in Page_Load and passed to Update_CustomerLink; they stay empty
    /// unless a postback carried text in the matching boxes.
    /// </summary>
    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    string strInsertDate = string.Empty;

    /// <summary>
    /// Accumulate "Column:value;" pairs for changed fields during Update_CustomerLink; a new page
    /// instance per request starts them empty.
    /// </summary>
    string strNewValue = string.Empty;
    string strOldValue = string.Empty;
    private void Page_Load(object sender, System.EventArgs e)
    {
        
        // The columns are added on every request, because the page object and its fields are
        // recreated for each postback.
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("ControlName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");

        strLoginId = (System.String)Session["LoginId"];
        string strFlag;
        string sql = "";
        // While the ISPOSTLINKRUNNING setting reads TRUE, both editing buttons are disabled, but
        // the record is still loaded and shown below.
        sql = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
        strFlag = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sql);
        string userId = string.Empty;
        if (strFlag.ToUpper() == "TRUE")
        {
            btUpdate.Enabled = false;
            btDelete.Enabled = false;
            errLbl.Text = "Changing Link not allowed, PostLink is Running";
        }

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection();
        con.ConnectionString= connectionString;
        OdbcConnection conPcustomer = new OdbcConnection();
        conPcustomer.ConnectionString = connectionString;
        Session["CustLinkPgIndex1"] = Session["CustLinkPgIndex"];
        // These query values are read before the try block, so a missing or non-numeric value is
        // not caught and logged by the handler below.
        UniqueID = Convert.ToInt32(Request.QueryString["UniqueID"].ToString());
        TableName = Request.QueryString["TableName"].ToString();
        FilterControlId = Request.QueryString["FilterControlId"].ToString();
        userId = "select Name from settings where id='LinkFilter'";
        FilterControlName = genObj.ReturnScaler(connectionString, userId);
        // A filter value containing "Select" counts as no filter: it is cleared and the
        // autocomplete gets an empty context key.
        if (FilterControlId.Contains("Select"))
        {
            FilterControlId = "";
            aceCname.ContextKey = "";
        }
        else
        {
            // The context key joins kind and value with a colon, e.g. kind "STATE" with id "12"
            // gives "STATE:12".
            aceCname.ContextKey = FilterControlName + ":" + FilterControlId;
        }

        OdbcConnection conCustomerLink = new OdbcConnection();
        conCustomerLink.ConnectionString = connectionString;

        try
        {
            con.Open();
            conPcustomer.Open();
            cmd = new OdbcCommand();
            cmd.Connection = con;
            // Both queries alias their columns to the same names, such as LicenceNumber as
            // LicenceNo, so one set of reader lookups serves either table.
            if (TableName == "CUSTOMERLINK")
            {
                cmd.CommandText = "SELECT DistributorId, Code, Name, CUSTOMERLINK.LicenceType, CUSTOMERLINK.LicenceNo, TargetId, Area, CUSTOMERLINK.Pincode, CUSTOMERLINK.Address, CustomerLink.InsertDate as FromDate,'' as ToDate, HasSales,IsLinkUpdated,CUSTOMERLINK.UserId,CUSTOMERLINK.LastEditDate FROM CUSTOMERLINK,PCUSTOMER WHERE CUSTOMERID = TARGETID AND CUSTOMERLINK.ID = " + UniqueID;
            }
            else if (TableName == "CUSTOMERLOG")
            {
                cmd.CommandText = "SELECT DistributorId, Code, Name, CUSTOMERLOG.LicenceType, CUSTOMERLOG.LicenceNumber as LicenceNo, TargetId, Area, CUSTOMERLOG.Pincode, CUSTOMERLOG.Address, CUSTOMERLOG.FromDate, CUSTOMERLOG.ToDate,HasSales,IsLinkUpdated,CUSTOMERLOG.UserId,CUSTOMERLOG.LastEditDate FROM CUSTOMERLOG, PCUSTOMER WHERE CUSTOMERID = TARGETID AND CUSTOMERLOG.ID = " + UniqueID;
            }

            dataReader = cmd.ExecuteReader();
            // Only the first matching row is used; when none matches, the controls stay empty and
            // no dtMasterInfo is saved to ViewState.
            if (dataReader.Read())
            {
                // The remark is read on a third connection, conCustomerLink, while dataReader is
                // still open on con.
                OdbcCommand cmdRemark = new OdbcCommand();
                conCustomerLink.Open();
                cmdRemark.Connection = conCustomerLink;
                cmdRemark.CommandText = "Select Remarks from CustomerLinkRemark where CustomerLinkId = " + UniqueID;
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

                // A field gets a tracking row only if it had a value at load, so a field that was
                // empty then is never compared or audited on update.
                if(custId!= "")
                {
                    dtMasterInfo.Rows.Add("TargetId", "hdfCustomerid", custId, "");
                }

                // CUSTOMERLINK records edit a single insert date in txtInsertDate; CUSTOMERLOG
                // records edit a from/to range and hide txtInsertDate.
                if (TableName == "CUSTOMERLINK")
                {
                    lblToDate.Visible = false;
                    txtToDate.Visible = false;
                  
                    txtFromDate.Visible = false;
                    if (FromDate != "")
                    {
                        dtMasterInfo.Rows.Add("InsertDate", "txtInsertDate", FromDate, "");
                    }


                }
                else if (TableName == "CUSTOMERLOG")
                {
                    lblToDate.Visible = true;
                    txtToDate.Visible = true;

                    txtFromDate.Visible = true;
                    txtInsertDate.Visible = false;
                    if (FromDate != "")
                    {
                        dtMasterInfo.Rows.Add("FromDate", "txtFromDate", FromDate, "");
                    }
                    if(ToDate != "")
                    {
                        dtMasterInfo.Rows.Add("ToDate", "txtToDate", ToDate, "");
                    }
                }

                if(strRemark != "")
                {
                    dtMasterInfo.Rows.Add("Remark", "txtRemark", strRemark,"");
                }

                // Saved on every load, including postbacks, so the stored old values always
                // reflect the database at the latest request.
                ViewState["dtMasterInfo"] = dtMasterInfo;

                txtCode.Text = custCode;
                txtName.Text = custName;
                txtArea.Text = area;
                txtLicenceNo.Text = liscNo;
                txtLicenceType.Text = liscType;
                txtPinCode.Text = PinCode;
                txtAddress.Text = Address;
                // On a postback this holds the posted text, because posted data is loaded before
                // Load; on the first request it is still empty, since txtInsertDate is filled only
                // later.
                strInsertDate = txtInsertDate.Text;
                // The range is copied only when at least one box has text; otherwise both keep
                // string.Empty.
                if (txtFromDate.Text != "" || txtToDate.Text != "")
                {
                    strFromDate = txtFromDate.Text;
                    strToDate = txtToDate.Text;
                }
                
                strCustomer = genObj.getLabelName("PARTY");
                // Drops the last two characters of the configured label before appending the
                // suffix: a label "Party :" becomes "Party Code :". A label shorter than two
                // characters throws, and the outer catch logs it.
                lblCustCode.Text = strCustomer.Substring(0, strCustomer.Length - 2) + " Code :";
                lblCustName.Text = strCustomer.Substring(0, strCustomer.Length - 2) + " Name :";
                lblSoundexCustomer.Text = strCustomer;
                lblAutoCustomer.Text = strCustomer;

                
                lblLicenceType.Text = genObj.getLabelName("LICENCETYPE");
                lblLicenceNo.Text = genObj.getLabelName("LICENCENO");
                lblArea.Text = genObj.getLabelName("AREA");

                // A snapshot of the loaded values, rewritten on each load; the update and delete
                // handlers prefix it to their audit text.
                Session["valuesBeforeOperation"] = "BEFORE CHANGES IN CUSTOMERLINK Record with Distributorid=" + distId + ", CustCode=" + custCode + ", CustomerName=" + custName + ", CustomerId=" + custId + ",LicenceType=" + liscType + ", Licence No=" + liscNo + ", Area=" + area + ", PinCode=" + PinCode + ", Address=" + Address +",Remark=" + strRemark;

                // Initial values and the candidate list are set only on the first request, so the
                // user's edits and selection survive postbacks through view state.
                if (!IsPostBack)
                {
                    txtInsertDate.Text = FromDate;
                    txtFromDate.Text = FromDate;
                    txtToDate.Text = ToDate;
                    txtRemark.Text = strRemark;

                    
                    // Three candidate queries differ only in filtering: none, an area subtree via
                    // AreaParentList for STATE or an unnamed kind, or a branch match. Each
                    // excludes distributors' unkcustomerid and lists the latest ToDate first.
                    if (FilterControlId == "")
                    {
                        // Details joins party, name and both dates in style 106, with spaces
                        // turned into dashes (dd-Mon-yyyy); a null date becomes an empty piece.
                        userId = "select CUSTOMERLOG.TargetId as Id, pcustomer.Party + ' - ' +LTRIM(RTRIM(CUSTOMERLOG.Name)) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.fromdate, 106), ' ', '-'),'') as varchar) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.todate, 106), ' ', '-'),'') as varchar) as Details from CUSTOMERLOG,pcustomer where CUSTOMERLOG.TargetId = pcustomer.CustomerId and DistributorId ='" + SqlText(distId) + "' and code='" + SqlText(custCode) + "' and targetid not in(select unkcustomerid from PDistributor) order by ToDate desc";
                    }
                    else if (FilterControlName.ToUpper() == "STATE" || FilterControlName == "")
                    {
                        userId = "select CUSTOMERLOG.TargetId as Id, pcustomer.Party + ' - ' +LTRIM(RTRIM(CUSTOMERLOG.Name)) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.fromdate, 106), ' ', '-'),'') as varchar) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.todate, 106), ' ', '-'),'') as varchar) as Details from CUSTOMERLOG,pcustomer,(select areaid from AreaParentList where AreaParentId like '%" + SqlText(FilterControlId) + "%') as arealist where CUSTOMERLOG.TargetId = pcustomer.CustomerId and DistributorId ='" + SqlText(distId) + "' and code='" + SqlText(custCode) + "' and pcustomer.areaid = arealist.areaid and targetid not in(select unkcustomerid from PDistributor) order by ToDate desc";
                    }
                    else
                    {
                        userId = "select CUSTOMERLOG.TargetId as Id, pcustomer.Party + ' - ' +LTRIM(RTRIM(CUSTOMERLOG.Name)) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.fromdate, 106), ' ', '-'),'') as varchar) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.todate, 106), ' ', '-'),'') as varchar) as Details from CUSTOMERLOG,pcustomer where CUSTOMERLOG.TargetId = pcustomer.CustomerId and DistributorId ='" + SqlText(distId) + "' and code='" + SqlText(custCode) + "' and pcustomer.BranchId='" + SqlText(FilterControlId) + "' and targetid not in(select unkcustomerid from PDistributor) order by ToDate desc";
                    }
                    DataSet dsCheckBoxList = link.FillDropDown(connectionString, "CustomerMaster", userId);
                    // Adds name-similarity matches from prSoundexCustomer, with the same filter,
                    // to the history-based candidates.
                    DataSet dsCheckBoxList1 = link.FillDropDown(connectionString, "CustomerMaster", "exec prSoundexCustomer '"+ SqlText(custName) +"','"+ SqlText(FilterControlName) + "','" + SqlText(FilterControlId) + "'");
                    dsCheckBoxList.Merge(dsCheckBoxList1);
                    // The list binds Details as text and id as value, so every merged source must
                    // return those two columns; the column lookup ignores case, so "Id" matches.
                    CheckBoxList1.DataSource = dsCheckBoxList;
                    CheckBoxList1.DataTextField = "Details";
                    CheckBoxList1.DataValueField = "id";
                    CheckBoxList1.DataBind();
                    Session["CustId"] = custId;
                    if (custId != null && custId != "")
                    {
                        // Set only on the first request; on later postbacks the hidden field keeps
                        // its posted value, which Update_CustomerLink compares with the loaded
                        // TargetId.
                        hdfCustomerid.Value = custId;
                       
                        OdbcCommand conCustName = new OdbcCommand();
                        conCustName.Connection = conPcustomer;

                        try
                        {
                            // Closed customers (isActive = 0) get a " (CLOSED)" suffix. Any other
                            // isActive yields NULL, and Convert.ToString turns the returned DBNull
                            // into "".
                            string sqlstr = "select CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ' ' + area + ' ' + licencetype + ' ' + licenceno " + " from pcustomer where customerid = ?";
                            conCustName.CommandText = sqlstr;
                            AddParameter(conCustName, custId);
                            txtCustomerCode.Text = Convert.ToString(conCustName.ExecuteScalar());
                        }
                        catch (System.Exception ex)
                        {
                            exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());

                        }
                        finally
                        {
                            // Both connections are closed here and again checked in the outer
                            // finally; the state checks prevent a second Close on an already
                            // closed connection.
                            if (con.State == ConnectionState.Open)
                            {
                                con.Close();
                            }
                            if (conPcustomer.State == ConnectionState.Open)
                            {
                                conPcustomer.Close();
                            }
                        }
                    }
                }
                
            }
        }
        catch (System.Exception ex)
        {
            exp.WriteToLog("NewLink.aspx.cs, Page_load Event", ex.ToString());

        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (conPcustomer.State == ConnectionState.Open)
            {
                conPcustomer.Close();
            }
            if (conCustomerLink.State == ConnectionState.Open)
            {
                conCustomerLink.Close();
            }
        }
    }

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent runs before base.OnInit so the button and Load handlers are attached
    /// before the later page events fire.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    /// <summary>
    /// Typed accessors that cast the context's profile and application objects to the site's
    /// generated types.
    /// </summary>
    new protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)this.Context.Profile;
        }
    }
    new protected global_asax ApplicationInstance
    {
        get
        {
            return (global_asax)this.Context.ApplicationInstance;
        }

    }
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
      
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    private void btCancel_Click(object sender, System.EventArgs e)
    {        
        // The Cancel postback renders a script that closes the popup without touching the data or
        // the opener.
        Close();
    }
    private void Close()
    {

        // Response.Write during event handling puts the script ahead of the rendered page, so the
        // window closes as soon as the response loads.
        String script = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(script);

    }

    /// <summary>
    /// A radio-list selection wins over the hidden field: that path returns early. With neither
    /// set, nothing is written and no close script is sent, so the popup stays open.
    /// </summary>
    private void btUpdate_Click(object sender, System.EventArgs e)
    {
        strOldVal = "";
        strNewVal = "";
        // The current TargetId from the opener's query string becomes OldTargetId in the
        // CUSTOMERLINK update.
        string targetId = Request.QueryString["CustomerId"];
        string custId;
        string licNo, licTyp;

        if (CheckBoxList1.SelectedValue.ToString() != "")
        {
            custId = CheckBoxList1.SelectedValue.ToString();
            licNo = txtLicenceNo.Text;
            licTyp = txtLicenceType.Text;
            // custName, distId, custCode and the dates were set by Page_Load on this postback;
            // Load always runs before the click handler.
            if (custName == "")
            {
                custName = txtName.Text;
            }
            Update_CustomerLink(distId, custCode, custId, licNo, licTyp, custName,PinCode,Address, connectionString, targetId, TableName, UniqueID, strLoginId, strFromDate, strToDate, strInsertDate, strRemark);
            // The audit text records the loaded licence values and the database remark, not the
            // posted ones.
            this.valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER Distributorid=" + distId + ", CustCode=" + custCode + ", CustomerName=" + custName + ", CustomerId=" + custId +", LicenceType=" + liscType + ", Licence No=" + liscNo + ", Area=" + area + ", PinCode=" + PinCode + ", Address=" + Address + ", Remark="+ strRemark;
            this.areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            return;
        }
        if (hdfCustomerid.Value != "")
        {
            custId = hdfCustomerid.Value;
            licNo = txtLicenceNo.Text;
            licTyp = txtLicenceType.Text;
            if (custName == "")
            {
                custName = txtName.Text;
            }

            Update_CustomerLink(distId, custCode, custId, licNo, licTyp, custName, PinCode, Address, connectionString, targetId, TableName, UniqueID, strLoginId, strFromDate, strToDate, strInsertDate, strRemark);
            // This branch audits the txtCustomerCode text as CustomerName, while the radio branch
            // audits the loaded name.
            this.valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER updated Record From " + "Distributorid=" + distId + ",CustCode=" + custCode + ",CustomerName=" + txtCustomerCode.Text + ",CustomerId=" + custId + ",LicenceType=" + liscType + ",Licence No=" + liscNo + ",Area=" + area + ",PinCode=" + PinCode + ",Address=" + Address + " ,Remark="+ strRemark;
            this.areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
    }

    public void Update_CustomerLink(string distId, string custCode, string custId, string licNo, string licTyp, string custName, string PinCode, string Address, string connectionString, string OldTargetId, string TableName, int UniqueID, string strLoginId, string FromDate, string ToDate, string insrtdate, string remark)
    {
        // Audit writes catch their own errors, so a failure there never stops the update.
        WriteToSelsalixAuditLog("Log in into " + TableName + " update.");
        dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Update_CustomerLink Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        OdbcTransaction tran = null;
        string sqlCommand = "";
        OdbcConnection conn = null;
        OdbcCommand cmd;
        int rowCount = 0;
        int rowCount1 = 0;
        conn = new OdbcConnection(connectionString);
        try
        {
            conn.Open();
          
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";
            // A count of 0 makes the method insert a new customerlink row instead of updating the
            // one at UniqueID; the remark count picks insert or update for CustomerLinkRemark the
            // same way.
            sqlCommand = "select count(*) from customerlink where code=? and distributorid=?";
            cmd = new OdbcCommand(sqlCommand, conn);
            AddParameter(cmd, custCode);
            AddParameter(cmd, distId);
            rowCount = (int)cmd.ExecuteScalar();

            sqlCommand = "select count(*) from customerLinkRemark where CustomerLinkId='" + UniqueID + "'";
            cmd = new OdbcCommand(sqlCommand, conn);
            rowCount1 = (int)cmd.ExecuteScalar();

            sqlCommand = "SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'CustomerLinkRemark'";
            cmd = new OdbcCommand(sqlCommand, conn);
            int tableExistCount = (int)cmd.ExecuteScalar();
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
            // The counts above run outside the transaction; only the history, link and remark
            // writes below are committed or rolled back together.
            tran = conn.BeginTransaction();
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            // Fills NewValue from each tracked control found by ID. A control that is not found
            // leaves NewValue "", which then differs from any stored old value.
            for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
            {
                strColumnName = dtMasterInfo.Rows[i]["ColumnName"].ToString();
                controlName = dtMasterInfo.Rows[i]["ControlName"].ToString();
                Control ctl = this.FindControl(controlName);
                if (ctl != null)
                {
                    // For the customer field, a changed hidden value wins. If it is unchanged, a
                    // radio selection is used if there is one, and otherwise the unchanged value
                    // is kept, so the field reports no change.
                    if (ctl is HiddenField)
                    {
                        HiddenField HidField = (HiddenField)ctl;
                        if (dtMasterInfo.Rows[i]["OldValue"].ToString() != HidField.Value)
                        {
                            dtMasterInfo.Rows[i]["NewValue"] = HidField.Value;
                        }
                        else
                        {
                            Control ctlist = this.FindControl("CheckBoxList1");
                            if (ctlist is RadioButtonList)
                            {
                                RadioButtonList list1 = (RadioButtonList)ctlist;

                                if(!string.IsNullOrEmpty(list1.SelectedValue))
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = list1.SelectedValue;

                                }
                                else
                                {
                                    dtMasterInfo.Rows[i]["NewValue"] = HidField.Value;
                                }
                            }
                        }
                        
                    }
                    else if (ctl is TextBox)
                    {
                        TextBox txt = (TextBox)ctl;
                        dtMasterInfo.Rows[i]["NewValue"] = txt.Text;
                    }
                    else if (ctl is DropDownList)
                    {
                        DropDownList ddl = (DropDownList)ctl;
                        dtMasterInfo.Rows[i]["NewValue"] = ddl.SelectedValue;
                    }
                }
            }
            // Builds the change lists from rows whose values differ, e.g. TargetId 101 to 205 and
            // Remark "a" to "b" give "TargetId:101;Remark:a;" and "TargetId:205;Remark:b;".
            for (int j = 0; j < dtMasterInfo.Rows.Count; j++)
            {
                string oldValue = dtMasterInfo.Rows[j]["OldValue"].ToString();
                string newValue = dtMasterInfo.Rows[j]["NewValue"].ToString();
                if (oldValue != newValue)
                {
                    this.strOldValue = this.strOldValue + dtMasterInfo.Rows[j]["ColumnName"].ToString() + ":" + oldValue + ";";
                    this.strNewValue = this.strNewValue + dtMasterInfo.Rows[j]["ColumnName"].ToString() + ":" + newValue + ";";
                }
            }
            if (strOldValue != "")
            {
                // Trims the final semicolon and wraps the list, giving
                // "CUSTOMERLINK_U_[TargetId:101;Remark:a]" for the example above.
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                strOldVal = TableName + "_U_[" + strOldValue + "]";
            }
            if (strNewValue != "")
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewVal = TableName + "_U_[" + strNewValue + "]";
            }
            // The current row is copied into customerLinkHistory before it changes; CUSTOMERLINK
            // rows store InsertDate as FromDate and a null ToDate.
            if (TableName == "CUSTOMERLINK")
            {
                sqlCommand = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLink',InsertDate,null,getdate()" +
                    " from customerlink where id= " + UniqueID;
            }
            else if (TableName == "CUSTOMERLOG")
            {
                sqlCommand = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLog',FromDate,ToDate,getdate()" +
                    " from customerlog where id= " + UniqueID;
            }


            cmd = new OdbcCommand(sqlCommand, conn, tran);

            cmd.ExecuteNonQuery();
            HttpContext.Current.Session["ErrorPosition"] = "After Insert customerLinkHistory";
            int identity = 0;
            if (rowCount == 0)
            {
                //Insert link data into customerlink
                sqlCommand = "insert into customerlink values(?,?,?,?,?,?,?,?,null)SELECT SCOPE_IDENTITY()";
                cmd = new OdbcCommand(sqlCommand, conn, tran);
                // ODBC binds "?" markers by position, so the AddParameter calls must follow the
                // column order of customerlink.
                AddParameter(cmd, distId);
                AddParameter(cmd, custCode);
                AddParameter(cmd, custName);
                AddParameter(cmd, licTyp);
                AddParameter(cmd, licNo);
                AddParameter(cmd, custId);
                AddParameter(cmd, PinCode);
                AddParameter(cmd, Address);
                identity = Convert.ToInt32(cmd.ExecuteScalar());

                sqlCommand = string.Empty;
                sqlCommand = "Insert into CustomerLinkRemark(CustomerLinkId,Remarks)values('"+identity+"',?)";
                cmd = new OdbcCommand(sqlCommand, conn, tran);
                AddParameter(cmd, txtRemark.Text);
                cmd.ExecuteNonQuery();
            }
            else
            {
                // Update link data into customerlink
                if (TableName == "CUSTOMERLINK")
                {
                    sqlCommand = "update customerlink set TargetId=?,OldTargetId=?,IsLinkUpdated='true',UserId=?, InsertDate = ?, LastEditDate=getdate() where ID = " + UniqueID;
                }
                else if (TableName == "CUSTOMERLOG")
                {
                    sqlCommand = "update customerlog set TargetId=?,IsLinkUpdated='true',UserId=?, FromDate = ?, ToDate = ?, LastEditDate=getdate() where ID = " + UniqueID;
                }

                // The parameters below must match the order of "?" in the chosen UPDATE: target,
                // old target (CUSTOMERLINK only), user, then the date or dates.
                cmd = new OdbcCommand(sqlCommand, conn, tran);
                if (TableName == "CUSTOMERLINK")
                {
                    AddParameter(cmd, custId);
                    AddParameter(cmd, OldTargetId);
                    AddParameter(cmd, strLoginId);
                    AddParameter(cmd, insrtdate);
                }
                else if (TableName == "CUSTOMERLOG")
                {
                    AddParameter(cmd, custId);
                    AddParameter(cmd, strLoginId);
                    AddParameter(cmd, FromDate);
                    AddParameter(cmd, ToDate);
                }

                cmd.ExecuteNonQuery();

                if (rowCount1 == 0)
                {
                    // The remark is written from txtRemark.Text, not from the remark argument, so
                    // the posted text is what gets stored.
                    sqlCommand = "Insert into CustomerLinkRemark(CustomerLinkId,Remarks)values('" + UniqueID + "',?)";
                    cmd = new OdbcCommand(sqlCommand, conn, tran);
                    AddParameter(cmd, txtRemark.Text);

                    cmd.ExecuteNonQuery();
                }
                else
                {
                    sqlCommand = string.Empty;
                    sqlCommand = "Update CustomerLinkRemark  set Remarks = ? where CustomerLinkId = "+UniqueID;
                    cmd = new OdbcCommand(sqlCommand, conn, tran);
                    AddParameter(cmd, txtRemark.Text);

                    cmd.ExecuteNonQuery();
                }
            }
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            // Audit entries are written only after the commit, so a failing audit cannot undo
            // committed data.
            tran.Commit();
            if (!string.IsNullOrEmpty(strOldVal) || !string.IsNullOrEmpty(strNewVal))
            {
                WriteToSelsalixAuditLog("", distId + ":" + custCode, strOldVal, strNewVal, "Update");
            }
            WriteToSelsalixAuditLog("Log out for " + TableName + " update.");

        }
        catch (OdbcException ex)
        {
            ex.Message.ToString();

            exp.WriteToLog("NewLink Class, Update_CustomerLink Function", ex.Message.ToString());

            WriteToSelsalixAuditLog("", distId + ":" + custCode, strOldVal, strNewVal, "Update_Error");
            WriteToSelsalixAuditLog("Log out for " + TableName + " with Error.");

            // Only OdbcException is caught here: it is logged, rolled back when the transaction was
            // begun, and passed on, so the caller writes no success entry and keeps the popup open.
            // Any other exception skips the rollback and reaches the caller. The connection is
            // closed in finally either way.
            if (tran != null)
            {
                tran.Rollback();
            }
            throw;
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Deletion needs a customer in the hidden field; the close script below is written either way,
    /// so the popup also closes when nothing was deleted.
    /// </summary>
    private void btDelete_Click(object sender, System.EventArgs e)
    {
        strOldVal = "";
        strNewVal = "";
        string targetId = Request.QueryString["CustomerId"];
        if(hdfCustomerid.Value!="")
        {
            string pdistTargetId = string.Empty;
            string distIdSql = string.Empty;
            // The distributor's unkcustomerid is fetched only so the audit can show it as the
            // after value of TargetId.
            distIdSql = "select unkcustomerid from pdistributor where distributorid='" + SqlText(distId) + "'";
            pdistTargetId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], distIdSql);
            WriteToSelsalixAuditLog("Log in for Customer Link Delete");
            // Addlink.Delete_CustomerLink does the database work; the audit entries that follow
            // are written whatever it changed.
            link.Delete_CustomerLink(distId, txtCode.Text, connectionString, targetId, TableName, UniqueID);
            strOldVal = TableName +"_D_[TargetId:" + targetId+"]";
            strNewVal = TableName + "_D_[TargetId:" + pdistTargetId + "]";
            WriteToSelsalixAuditLog("", distId + ":" + txtCode.Text, strOldVal, strNewVal, "Delete");
            WriteToSelsalixAuditLog("Log out for Customer Link Delete");
            this.valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER Deleted Record From Link ";
            this.areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        }

        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
    }

    /// <summary>
    /// Writes a plain note (operation type, before and after left empty), with MasterId taken from
    /// the Id query value.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string sql = string.Empty;
        try
        {
            // Builds the month suffix from the server clock: the four-digit year followed by a
            // two-digit month, with month 3 padded to "03" and month 11 kept as "11".
            string year = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string Existyear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + year + "'");
            // A missing month table is created by prCreateMonthWiseTables before the first insert
            // of that month.
            if (Existyear == "0")
            {
                sql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sql);
            }
            sql = "insert into SelsalixAuditLog_" + year + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlText((string)Session["UserId"]) + "','" + SqlText(Request.QueryString["Id"]) + "',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','','','','" + SqlText((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sql);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewLink ASPX.CS, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Same month-table logic as the note overload, but it records an operation type and the before
    /// and after values passed in.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string sql = string.Empty;
        try
        {
            string year = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            string Existyear = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + year + "'");
            if (Existyear == "0")
            {
                sql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sql);
            }
            sql = "insert into SelsalixAuditLog_" + year + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + SqlText((string)Session["UserId"]) + "','" + SqlText(MasterId) + "',getdate(),'" + SqlText(Path.GetFileName(Request.Path)) + "','" + SqlText(ChangeDescription) + "','" + SqlText(OperationType) + "','" + SqlText(OldValue) + "','" + SqlText(NewValue) + "','" + SqlText((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sql);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewLink ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a SQL literal, e.g. a'b becomes a''b; null
    /// is returned as is and concatenates as an empty string.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Adds a positional parameter (ODBC ignores the "?" name); null becomes an empty string, so
    /// DBNull is never sent.
    /// </summary>
    private static void AddParameter(OdbcCommand command, string value)
    {
        command.Parameters.AddWithValue("?", value ?? string.Empty);
    }

}
