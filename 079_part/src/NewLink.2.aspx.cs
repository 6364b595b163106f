using System;
using System.Data.Odbc;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Common;
using System.Web.Configuration;


public partial class NewLink : System.Web.UI.Page
{
    string strRemark = string.Empty;
    Addlink link = new Addlink();
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();
    DataTable dtMasterInfo = new DataTable();
    string FilterControlName = String.Empty;
    string FilterControlId = String.Empty;
    string strFromDate = String.Empty;
    string strToDate = String.Empty;
    string strInsertDate = String.Empty;
    string strNewValue = String.Empty;
    string strOldValue = String.Empty;
    string loginUserName = String.Empty;
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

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
    OdbcDataReader dataReader;
    OdbcDataReader dataReader1;
    int UniqueID;
    OdbcConnection con;
    OdbcConnection conUrl;
    OdbcCommand cm;
    OdbcCommand cmdUrl;

    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    private void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            // Any failure in the access check, including a missing session login, sends the user
            // back to the login page chosen by the IsOktaLogin setting.
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            string urlName = HttpContext.Current.Request.Url.AbsolutePath;
            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }
            string strcmd = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
            cm = new OdbcCommand(strcmd, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // The URL is matched with every slash removed, so "/Online/NewLink.aspx" is looked up
            // as "OnlineNewLink.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = urlName.Replace("/", "");

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = urlName.Replace("/", "");
            // Redirects only when the page is registered in CONTROLMASTER and the user has no
            // access row for it. A page with no CONTROLMASTER entry is open to every logged-in
            // user.
            if ((cm.ExecuteScalar() == null) && (cmdUrl.ExecuteScalar() != null))
            {
                Response.Redirect("Menu.aspx", false);
                // Response.Redirect with false does not end the request. CompleteRequest skips the
                // remaining pipeline, but the rest of Page_Load still runs for this request.
                this.Context.ApplicationInstance.CompleteRequest();
            }
            conUrl.Close();
            exp.WriteToLog("CustomerLink.aspx.cs :Page Load ", "");
        }
        catch(Exception er)
        {
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");
            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("CustomerLink.aspx.cs :Page Load ", er.ToString());
        }

        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("ControlName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");

        strLoginId = (string)Session["LoginId"];

        string IsMasterPostLinkRunning;
        string sqlIsMasterPostLinkRunning = @"select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
        IsMasterPostLinkRunning = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], sqlIsMasterPostLinkRunning);
        string sql = string.Empty;
        // While the post-link job reports TRUE, Update and Delete are disabled so the link cannot
        // change during that run. The page still loads for viewing.
        if (IsMasterPostLinkRunning.ToUpper() == "TRUE")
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

        // Copies the caller's grid page index into a second key, so the opener can restore its
        // page after this popup closes.
        Session["CustLinkPgIndex1"] = Session["CustLinkPgIndex"];

        try
        {
            // UniqueID is the row id in CUSTOMERLINK or CUSTOMERLOG, depending on TableName. A
            // non-numeric value stops the load with a message.
            UniqueID = Convert.ToInt32(Request.QueryString["UniqueID"].ToString());
        }
        catch (FormatException fomat)
        {
            errLbl.Text = "ERPCODE and ItemCode are mismatched.";
            return;
        }

        TableName = Request.QueryString["TableName"].ToString();

        FilterControlId = Request.QueryString["FilterControlId"].ToString();
        sql = "select Name from settings where id='LinkFilter'";
        FilterControlName = genObj.ReturnScaler(connectionString, sql);
        // A filter id containing "Select" is the dropdown's placeholder, so no filter is sent to
        // the autocomplete.
        if (FilterControlId.Contains("Select"))
        {
            FilterControlId = "";
            aceCname.ContextKey = "";
        }
        else
        {
            // The autocomplete context key has the form "FilterName:FilterId", for example
            // "STATE:12".
            aceCname.ContextKey = FilterControlName + ":" + FilterControlId;
        }

        try
        {
            con.Open();
            string strQuery = "SELECT name FROM USERMASTER WHERE id = ?";
            using (OdbcCommand cmd = new OdbcCommand(strQuery, con))
            {
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = strLoginId;
                Object result = cmd.ExecuteScalar();
                if (result != null)
                {
                    loginUserName = result.ToString();
                }
            }
            con.Close();
        }
        catch (Exception er)
        {
            exp.WriteToLog("NewLink.aspx.cs, Page_load Event", er.ToString());
        }

        using (OdbcConnection con2 = new OdbcConnection())
        {
            con2.ConnectionString = connectionString;
            try
            {
                con.Open();
                con1.Open();
                cmd = new OdbcCommand();
                cmd.Connection = con;

                string strcheckdata = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'CustomerLink_BulkUpdate'");
                // Convert.ToBoolean accepts only "true" or "false", in any case. Any other setting
                // value throws, and the outer catch below logs it.
                bool IsLinkBulkUpdate = Convert.ToBoolean(strcheckdata);

                if (IsLinkBulkUpdate)
                {
                    #region "BULK UPDATE CUSTOMER LINK"
                    // In bulk mode the record is always read from CUSTOMERLINK with its real
                    // FromDate and ToDate, whatever TableName says.
                    cmd.CommandText = "SELECT DistributorId, Code, Name, CUSTOMERLINK.LicenceType, CUSTOMERLINK.LicenceNo, TargetId, Area, CUSTOMERLINK.Pincode, CUSTOMERLINK.Address, FromDate, ToDate, HasSales,IsLinkUpdated,CUSTOMERLINK.UserId,CUSTOMERLINK.LastEditDate FROM CUSTOMERLINK,PCUSTOMER WHERE CUSTOMERID = TARGETID AND CUSTOMERLINK.ID = ?";
                    cmd.Parameters.Add(new OdbcParameter("CUSTOMERLINK.ID", OdbcType.Numeric)).Value = UniqueID;
                    #endregion
                }                
                else if (TableName == "CUSTOMERLINK")
                {
                    // CUSTOMERLINK has no to-date, so ToDate is returned as an empty string and
                    // InsertDate stands in as FromDate.
                    cmd.CommandText = "SELECT DistributorId, Code, Name, CUSTOMERLINK.LicenceType, CUSTOMERLINK.LicenceNo, TargetId, Area, CUSTOMERLINK.Pincode, CUSTOMERLINK.Address, CustomerLink.InsertDate as FromDate,'' as ToDate, HasSales,IsLinkUpdated,CUSTOMERLINK.UserId,CUSTOMERLINK.LastEditDate FROM CUSTOMERLINK,PCUSTOMER WHERE CUSTOMERID = TARGETID AND CUSTOMERLINK.ID = ?";
                    cmd.Parameters.Add(new OdbcParameter("CUSTOMERLINK.ID", OdbcType.Numeric)).Value = UniqueID;
                }
                else if (TableName == "CUSTOMERLOG")
                {
                    // CUSTOMERLOG names the column LicenceNumber. The alias keeps the reader field
                    // name LicenceNo the same for all three queries.
                    cmd.CommandText = "SELECT DistributorId, Code, Name, CUSTOMERLOG.LicenceType, CUSTOMERLOG.LicenceNumber as LicenceNo, TargetId, Area, CUSTOMERLOG.Pincode, CUSTOMERLOG.Address, CUSTOMERLOG.FromDate, CUSTOMERLOG.ToDate,HasSales,IsLinkUpdated,CUSTOMERLOG.UserId,CUSTOMERLOG.LastEditDate FROM CUSTOMERLOG, PCUSTOMER WHERE CUSTOMERID = TARGETID AND CUSTOMERLOG.ID = ?";
                    cmd.Parameters.Add(new OdbcParameter("CUSTOMERLOG.ID", OdbcType.Numeric)).Value = UniqueID;
                }



                dataReader = cmd.ExecuteReader();
                if (dataReader.Read())
                {
                    OdbcCommand cmdSelect = new OdbcCommand();
                    con2.Open();
                    cmdSelect.Connection = con2;
                    cmdSelect.CommandText = "Select Remarks from CustomerLinkRemark where CustomerLinkId = ?";
                    cmdSelect.Parameters.Add(new OdbcParameter("CustomerLinkId", OdbcType.Numeric)).Value = UniqueID;
                    // At most one remark is read per link id. If several rows exist, the first one
                    // returned wins.
                    dataReader1 = cmdSelect.ExecuteReader();
                    if (dataReader1.Read())
                    {
                        strRemark = (string)dataReader1["Remarks"].ToString();
                    }
                    distId = (string)dataReader["DistributorId"].ToString();
                    custCode = (string)dataReader["Code"].ToString();
                    custName = (string)dataReader["Name"].ToString();
                    liscType = (string)dataReader["LicenceType"].ToString();
                    liscNo = (string)dataReader["LicenceNo"].ToString();
                    custId = (string)dataReader["TargetId"].ToString();
                    area = (string)dataReader["Area"].ToString();
                    PinCode = (string)dataReader["PinCode"].ToString();
                    Address = (string)dataReader["Address"].ToString();
                    FromDate = (string)dataReader["FromDate"].ToString();
                    ToDate = (string)dataReader["ToDate"].ToString();
                    HasSales = (string)dataReader["HasSales"].ToString();
                    IsLinkUpdated = (string)dataReader["IsLinkUpdated"].ToString();
                    UserId = (string)dataReader["UserId"].ToString();
                    LastEditDate = (string)dataReader["LastEditDate"].ToString();


                    // dtMasterInfo records the original value of each tracked field, together with
                    // the control that edits it. Only non-empty originals get a row.
                    // Update_CustomerLink later fills NewValue from those controls and logs only
                    // the fields that differ.
                    if (!string.IsNullOrEmpty(custId))
                    {
                        dtMasterInfo.Rows.Add("TargetId", "hdfCustomerid", custId, "");
                    }

                    if (TableName == "CUSTOMERLINK")
                    {
                        lblToDate.Visible = false;
                        txtToDate.Visible = false;
                        txtFromDate.Visible = false;
                        if (!string.IsNullOrEmpty(FromDate))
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
                        if (!string.IsNullOrEmpty(FromDate))
                        {
                            dtMasterInfo.Rows.Add("FromDate", "txtFromDate", FromDate, "");
                        }

                        if (!string.IsNullOrEmpty(ToDate))
                        {
                            dtMasterInfo.Rows.Add("ToDate", "txtToDate", ToDate, "");
                        }
                    }

                    if (!string.IsNullOrEmpty(strRemark))
                    {
                        dtMasterInfo.Rows.Add("Remark", "txtRemark", strRemark, "");
                    }
                    // Kept in ViewState because the page object is rebuilt on every request.
                    // Update_CustomerLink reads these original values back on the postback.
                    this.ViewState["dtMasterInfo"] = dtMasterInfo;

                    txtCode.Text = custCode;
                    txtName.Text = custName;
                    txtArea.Text = area;
                    txtLicenceNo.Text = liscNo;
                    txtLicenceType.Text = liscType;
                    txtPinCode.Text = PinCode;
                    txtAddress.Text = Address;                    
                    // On the first load this is read before txtInsertDate is filled, so it holds
                    // the posted text only on postbacks.
                    strInsertDate = txtInsertDate.Text;
                    if (!string.IsNullOrEmpty(txtFromDate.Text) || !string.IsNullOrEmpty(txtToDate.Text))
                    {
                        strFromDate = txtFromDate.Text;
                        // An empty to-date defaults to today, formatted yyyy-MM-dd.
                        strToDate = txtToDate.Text == "" ? DateTime.Now.ToString("yyyy-MM-dd") : txtToDate.Text;
                    }
                    strCustomer = genObj.getLabelName("PARTY");
                    // Drops the last two characters of the PARTY label. For example, "Customer :"
                    // becomes "Customer", which then gets " Code :" appended. A label shorter than
                    // two characters would throw here.
                    lblCustCode.Text = strCustomer.Substring(0, strCustomer.Length - 2) + " Code :";
                    lblCustName.Text = strCustomer.Substring(0, strCustomer.Length - 2) + " Name :";
                    lblSoundexCustomer.Text = strCustomer;                    
                    lblAutoCustomer.Text = strCustomer;
                    lblLicenceType.Text = genObj.getLabelName("LICENCETYPE");
                    lblLicenceNo.Text = genObj.getLabelName("LICENCENO");
                    lblArea.Text = genObj.getLabelName("AREA");

                    // Rewritten on every load, including postbacks, so the "before" text always
                    // reflects the record as it was read in this request.
                    Session["valuesBeforeOperation"] = "BEFORE CHANGES IN CUSTOMERLINK Record with Distributorid=" + distId + ", CustCode=" + custCode + ", CustomerName=" + custName + ", CustomerId=" + custId
                        + ",LicenceType=" + liscType + ", Licence No=" + liscNo + ", Area=" + area + ", PinCode=" + PinCode + ", Address=" + Address + ",Remark=" + strRemark;
                    // Controls and the candidate list are filled only on the first load. On
                    // postback they keep the user's edits and selection.
                    if (!IsPostBack)
                    {
                        txtInsertDate.Text = FromDate;
                        txtFromDate.Text = FromDate;
                        txtToDate.Text = ToDate;
                        txtRemark.Text = strRemark;
                        if (FilterControlId == "")
                        {
                            // Candidate list without a filter. It shows earlier CUSTOMERLOG
                            // targets for the same distributor and code, newest to-date first.
                            // Style 106 dates have their spaces turned into hyphens, giving a
                            // "dd-Mon-yyyy" style. Each distributor's unknown customer is
                            // excluded.
                            sql = "select CUSTOMERLOG.TargetId as Id, pcustomer.Party + ' - ' +LTRIM(RTRIM(CUSTOMERLOG.Name)) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.fromdate, 106), ' ', '-'),'') as varchar) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.todate, 106), ' ', '-'),'') as varchar) as Details from CUSTOMERLOG,pcustomer where CUSTOMERLOG.TargetId = pcustomer.CustomerId and DistributorId ='" + EscapeSql(distId) + "' and code='" + EscapeSql(custCode) + "' and targetid not in(select unkcustomerid from PDistributor) order by ToDate desc";
                        }
                        else if (FilterControlName.ToUpper() == "STATE" || FilterControlName == "")
                        {
                            // A STATE filter, or an empty filter name, matches by area ancestry.
                            // LIKE with % on both sides is a substring match on AreaParentId, so
                            // an id like 1 also matches 10 or 21.
                            sql = "select CUSTOMERLOG.TargetId as Id, pcustomer.Party + ' - ' +LTRIM(RTRIM(CUSTOMERLOG.Name)) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.fromdate, 106), ' ', '-'),'') as varchar) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.todate, 106), ' ', '-'),'') as varchar) as Details from CUSTOMERLOG,pcustomer,(select areaid from AreaParentList where AreaParentId like '%" + EscapeSql(FilterControlId) + "%') as arealist where CUSTOMERLOG.TargetId = pcustomer.CustomerId and DistributorId ='" + EscapeSql(distId) + "' and code='" + EscapeSql(custCode) + "' and pcustomer.areaid = arealist.areaid and targetid not in(select unkcustomerid from PDistributor) order by ToDate desc";
                        }
                        else
                        {
                            // Any other filter name is treated as a branch id and matched exactly
                            // on pcustomer.BranchId.
                            sql = "select CUSTOMERLOG.TargetId as Id, pcustomer.Party + ' - ' +LTRIM(RTRIM(CUSTOMERLOG.Name)) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.fromdate, 106), ' ', '-'),'') as varchar) + ' - ' +  cast(isnull(REPLACE(CONVERT(VARCHAR(11), CUSTOMERLOG.todate, 106), ' ', '-'),'') as varchar) as Details from CUSTOMERLOG,pcustomer where CUSTOMERLOG.TargetId = pcustomer.CustomerId and DistributorId ='" + EscapeSql(distId) + "' and code='" + EscapeSql(custCode) + "' and pcustomer.BranchId='" + EscapeSql(FilterControlId) + "' and targetid not in(select unkcustomerid from PDistributor) order by ToDate desc";
                        }

                        DataSet WithLabel = link.FillDropDown(connectionString, "CustomerMaster", sql);
                        // The sound-alike search takes the customer name plus the filter name and
                        // id, so its suggestions honour the same filter.
                        DataSet WithoutLabel = link.FillDropDown(connectionString, "CustomerMaster", "exec prSoundexCustomer '" + EscapeSql(custName) + "','" + EscapeSql(FilterControlName) + "','" + EscapeSql(FilterControlId) + "'");

                        // Merge appends the soundex rows to the history rows in the same table.
                        // Both queries must return Id and Details columns for the binding below.
                        WithLabel.Merge(WithoutLabel);

                        CheckBoxList1.DataSource = WithLabel;
                        CheckBoxList1.DataTextField = "Details";
                        CheckBoxList1.DataValueField = "id";
                        CheckBoxList1.DataBind();

                        Session["CustId"] = custId;


                        #region " Selected  Value in ListCheckBox"

                        // Shows the currently linked master customer as text and keeps its id in
                        // hdfCustomerid. Update falls back to that id when nothing is ticked in
                        // the list.
                        if (custId != null && custId != "")
                        {
                            hdfCustomerid.Value = custId;
                            OdbcCommand cmd1 = new OdbcCommand();
                            cmd1.Connection = con1;
                            try
                            {
                                string strTableName;
                                // A closed customer (isActive = 0) is labelled "(CLOSED)". Any
                                // other isActive value makes the CASE null, and the whole text
                                // becomes empty.
                                strTableName = "select CASE WHEN isActive = 1 then RTRIM(PARTY) when isActive = 0 then RTRIM(PARTY) + ' (CLOSED)' end + ' ' + area + ' ' + licencetype + ' ' + licenceno  from pcustomer where customerid = ?";
                                cmd1.CommandText = strTableName;
                                cmd1.Parameters.Add(new OdbcParameter("CustomerLinkId", OdbcType.VarChar)).Value = custId;
                                txtCustomerCode.Text = Convert.ToString(cmd1.ExecuteScalar());
                            }
                            catch (Exception er)
                            {
                                exp.WriteToLog("NewLink.aspx.cs, Page_load Event", er.ToString());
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
                            }

                        }



                        #endregion
                    }
                }
            }
            catch (Exception er)
            {
                exp.WriteToLog("NewLink.aspx.cs, Page_load Event", er.ToString());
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

                if (con2.State == ConnectionState.Open)
                {
                    con2.Close();
                }
            }
        }
    }

    
    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    protected override void OnInit(EventArgs e)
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
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion


    private void btCancel_Click(object sender, System.EventArgs e)
    {
        Close();
    }
    private void Close()
    {
        string sscript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(sscript);
    }

    private void btUpdate_Click(object sender, System.EventArgs e)
    {
        strOldVal = "";
        strNewVal = "";

        string PageName = Request.QueryString["PageName"];
        string OldTargetid = Request.QueryString["CustomerId"];

        // SelectedValue is the first selected item, or "" when none is selected.
        string custId = CheckBoxList1.SelectedValue.ToString();
        string licNo;
        string licTyp;

        if (custId != "")
        {
            licNo = txtLicenceNo.Text;
            licTyp = txtLicenceType.Text;
            // custName is only filled during Page_Load when the record row was found. Otherwise it
            // falls back to the posted name text.
            if (custName == "")
                custName = txtName.Text;


            Update_CustomerLink(distId, custCode, custId, licNo, licTyp, custName, PinCode, Address, connectionString, OldTargetid, TableName, UniqueID, strLoginId, strInsertDate, strFromDate, strToDate, strRemark);
            valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER Distributorid=" + distId + ", CustCode=" + custCode + ", CustomerName=" + custName + ", CustomerId=" + custId + ", LicenceType=" + liscType
                + ", Licence No=" + liscNo + ", Area=" + area + ", PinCode=" + PinCode + ", Address=" + Address + ", Remark=" + strRemark;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // The button to click on the opener depends on the calling page: btnGo for
            // DistMasterMapping.aspx, btnSelectedRecord otherwise. The opener then refreshes, and
            // this popup closes itself.
            if (PageName == "DistMasterMapping.aspx")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
            }
            else
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
        else if (hdfCustomerid.Value != "")
        {
            custId = hdfCustomerid.Value;
            licNo = txtLicenceNo.Text;
            licTyp = txtLicenceType.Text;
            if (custName == "")
                custName = txtName.Text;


            Update_CustomerLink(distId, custCode, custId, licNo, licTyp, custName, PinCode, Address, connectionString, OldTargetid, TableName, UniqueID, strLoginId, strFromDate, strToDate, strInsertDate, strRemark);
            valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER updated Record From Distributorid=" + distId + ",CustCode=" + custCode + ",CustomerName=" + txtCustomerCode.Text + ",CustomerId=" + custId + ",LicenceType=" + liscType
                + ",Licence No=" + liscNo + ",Area=" + area + ",PinCode=" + PinCode + ",Address=" + Address+ " ,Remark=" +strRemark;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            if (PageName == "DistMasterMapping.aspx")
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
            }
            else
            {
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
            }
        }
    }  

    public void Update_CustomerLink(string distId, string custCode, string custId, string licNo, string licTyp, string custName, string PinCode, string Address, string connectionString, string OldTargetId, string TableName, int UniqueID, string strLoginId, string FromDate, string ToDate, string insrtdate, string remark)
    {
        WriteToSelsalixAuditLog("Log in into " + TableName + " update.");

        // dtMasterInfo is a fresh empty table in this request, so the original values are taken
        // from ViewState.
        dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
        // New Tracking Code
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Update_CustomerLink Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

        OdbcTransaction objTrans = null;
        string strQuery = "";
        OdbcConnection objConn = null;
        OdbcCommand objCmd = null;
        int strCheckData = 0;
        int cnt = 0;

        objConn = new OdbcConnection(connectionString);
        string strTargetparty = string.Empty;

        DataTable shareData = (DataTable)Session["SharedDataTable"];
        string strSp_Desc = string.Empty;

        string pageName = Request.QueryString["PageName"]; 

        try
        {
            objConn.Open();

            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Open";


            // Party name of the new target. It is written to the mapping request as its name when
            // called from DistMasterMapping.aspx.
            strQuery = "select party from PCustomer where CustomerId=?";
            OdbcCommand objSelecTparty = new OdbcCommand(strQuery, objConn);
            objSelecTparty.Parameters.Add(new OdbcParameter("CustomerId", OdbcType.VarChar)).Value = custId;
            strTargetparty = objSelecTparty.ExecuteScalar().ToString();

            if (TableName == "CUSTOMERLINK")
            {
                
                // Counts link rows for this distributor and code. Zero means there is nothing to
                // update, and only an error message is set further down.
                strQuery = "select count(*) from customerlink where code=? and distributorid=?";
                objCmd = new OdbcCommand(strQuery, objConn);
                objCmd.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = custCode;
                objCmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                // The cast to int assumes the driver returns count(*) as an Int32.
                strCheckData = (int)objCmd.ExecuteScalar();
            }
            if (TableName == "CUSTOMERLOG")
            {
                
                strQuery = "select count(*) from customerlog where code=? and distributorid=?";
                objCmd = new OdbcCommand(strQuery, objConn);
                objCmd.Parameters.Add(new OdbcParameter("code", OdbcType.VarChar)).Value = custCode;
                objCmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distId;
                strCheckData = (int)objCmd.ExecuteScalar();
            }

            #region  CHECK IF ALREADY DATA PRESENT FOR THAT CUSTOMER
            // Decides between inserting and updating the remark row further down.
            strQuery = "select count(*) from customerLinkRemark where CustomerLinkId=?";
            objCmd = new OdbcCommand(strQuery, objConn);
            objCmd.Parameters.Add(new OdbcParameter("CustomerLinkId", OdbcType.VarChar)).Value = UniqueID;
            cnt = (int)objCmd.ExecuteScalar();

            strQuery = "SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'CustomerLinkRemark'";
            objCmd = new OdbcCommand(strQuery, objConn);
            int DataPresent = (int)objCmd.ExecuteScalar();
            #endregion

            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";
            // The reads above run outside the transaction. Only the history insert, the link
            // update and the remark write share objTrans.
            objTrans = objConn.BeginTransaction();
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

            // Fills NewValue from each tracked control's current posted value. Controls that are
            // not found, or not of a listed type, keep an empty NewValue.
            for (int k = 0; k < dtMasterInfo.Rows.Count; k++)
            {
                strColumnName = dtMasterInfo.Rows[k]["ColumnName"].ToString();
                controlName = dtMasterInfo.Rows[k]["ControlName"].ToString();
                Control ctrname = this.FindControl(controlName);
                if (ctrname != null)
                {
                    if (ctrname is System.Web.UI.WebControls.HiddenField)
                    {
                        HiddenField hdnCustomerValue = (HiddenField)ctrname;
                        // The hidden field holds the old target until client script changes it. If
                        // it is unchanged and CheckBoxList1 is a RadioButtonList, the radio
                        // selection is used, and the hidden value only when nothing is selected.
                        if (dtMasterInfo.Rows[k]["OldValue"].ToString() != hdnCustomerValue.Value)
                        {
                            dtMasterInfo.Rows[k]["NewValue"] = hdnCustomerValue.Value;
                        }
                        else
                        {
                            Control ch = this.FindControl("CheckBoxList1");
                            if (ch is System.Web.UI.WebControls.RadioButtonList)
                            {
                                RadioButtonList custRadioBtnListValue = (RadioButtonList)ch;
                                if (!string.IsNullOrEmpty(custRadioBtnListValue.SelectedValue))
                                {
                                    dtMasterInfo.Rows[k]["NewValue"] = custRadioBtnListValue.SelectedValue;
                                }
                                else
                                {
                                    dtMasterInfo.Rows[k]["NewValue"] = hdnCustomerValue.Value;
                                }
                            }
                        }
                    }
                    else if (ctrname is System.Web.UI.WebControls.TextBox)
                    {
                        TextBox txtCustomerValue = (TextBox)ctrname;
                        dtMasterInfo.Rows[k]["NewValue"] = txtCustomerValue.Text;
                    }
                    else if (ctrname is System.Web.UI.WebControls.DropDownList)
                    {
                        DropDownList ddlCustomerValue = (DropDownList)ctrname;
                        dtMasterInfo.Rows[k]["NewValue"] = ddlCustomerValue.SelectedValue;
                    }
                }
            }

            // Builds "Column:Old;..." and "Column:New;..." strings from the changed rows only. For
            // example, TargetId 12→15 with Remark unchanged gives old "TargetId:12" and new
            // "TargetId:15".
            for (int i = 0; i < dtMasterInfo.Rows.Count; i++)
            {
                var Oldval = dtMasterInfo.Rows[i]["OldValue"].ToString();
                var Newval = dtMasterInfo.Rows[i]["NewValue"].ToString();
                if (Oldval != Newval)
                {
                    strOldValue += dtMasterInfo.Rows[i]["ColumnName"].ToString() + ":" + Oldval + ";";
                    strNewValue += dtMasterInfo.Rows[i]["ColumnName"].ToString() + ":" + Newval + ";";
                }
            }
            if (!string.IsNullOrEmpty(strOldValue))
            {
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                // Trailing ';' removed, then wrapped as, for example,
                // "CUSTOMERLINK_U_[TargetId:12;Remark:a]". These are the before and after values
                // in the audit table.
                strOldVal = TableName + "_U_[" + strOldValue + "]";
            }
            if (!string.IsNullOrEmpty(strNewValue))
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewVal = TableName + "_U_[" + strNewValue + "]";
            }


            if (TableName == "CUSTOMERLINK")
            {
                // Copies the current row into customerLinkHistory before it is changed, inside the
                // same transaction, so a rollback also removes the history row.
                strQuery = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLink',InsertedDate,null,getdate() from customerlink where id= ?";
                objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                objCmd.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = UniqueID;
                objCmd.ExecuteNonQuery();
            }
            else if (TableName == "CUSTOMERLOG")
            {
                strQuery = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLog',FromDate,ToDate,getdate() from customerlog where id= ?";
                objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                objCmd.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = UniqueID;
                objCmd.ExecuteNonQuery();
            }
            HttpContext.Current.Session["ErrorPosition"] = "After Insert customerLinkHistory";

            // No link row for this distributor and code. The page shows the distributor's name
            // with the code, and no link or remark is written.
            if (strCheckData == 0)
            {
                strQuery = string.Empty;
                strQuery = "select Distributor from PDistributor where Distributorid= ?";
                objCmd = new OdbcCommand(strQuery, objConn);
                objCmd.Parameters.Add(new OdbcParameter("Distributorid", OdbcType.Int)).Value = distId;
                string distname = Convert.ToString(objCmd.ExecuteScalar());

                objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                objCmd.ExecuteNonQuery();
                errLbl.Text = "Record not found in retailer link table of Distributor = '" + distname + "' and Code = '" + custCode + "'";
            }
            else
            {



                #region "BULK UPDATE CUSTOMER LINK"
                string strcheckdata = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'CustomerLink_BulkUpdate'");
                bool IsLinkBulkUpdate = Convert.ToBoolean(strcheckdata);
                // UniqueID and TableName are re-read from the query string here, overriding the
                // values passed in.
                UniqueID = Convert.ToInt32(Request.QueryString["UniqueID"].ToString());
                TableName = Request.QueryString["TableName"].ToString();
                exp.WriteToLog("Value of strItemLinkBulkUpdate:", IsLinkBulkUpdate.ToString());

                if (IsLinkBulkUpdate)
                {
                    string strLoginSystemIP = HttpContext.Current.Request.UserHostAddress;
                    exp.WriteToLog("System IP:", strLoginSystemIP);

                    try
                    {
                        DataTable resultDt = new DataTable();
                        resultDt.Columns.Add("DistributorId", typeof(string));
                        resultDt.Columns.Add("Code", typeof(string));
                        resultDt.Columns.Add("TargetId", typeof(string));
                        resultDt.Columns.Add("GroupId", typeof(string));
                        resultDt.Columns.Add("SubGroupId", typeof(string));
                        // A structured parameter built from a DataTable is mapped by column
                        // position. The column order and types must match
                        // dbo.table_IMP_BulkUpdate_CustomerLink.
                        resultDt.Columns.Add("UniqueId", typeof(decimal));
                        resultDt.Columns.Add("TableName", typeof(string));
                        resultDt.Columns.Add("FromDate", typeof(string));
                        resultDt.Columns.Add("ToDate", typeof(string));
                        resultDt.Columns.Add("Remark", typeof(string));
                        resultDt.Columns.Add("IsDelete", typeof(string));

                        DataRow resultRow = resultDt.NewRow();
                        resultRow["DistributorId"] = distId;
                        resultRow["Code"] = custCode;
                        resultRow["TargetId"] = custId;
                        resultRow["GroupId"] = string.Empty;
                        resultRow["SubGroupId"] = string.Empty;
                        resultRow["UniqueId"] = UniqueID;
                        resultRow["TableName"] = TableName;
                        resultRow["FromDate"] = FromDate;
                        resultRow["ToDate"] = ToDate;
                        resultRow["Remark"] = strRemark;
                        // "0" marks a re-link; Delete_CustomerLink sends "1" for an unlink.
                        resultRow["IsDelete"] = "0";

                        resultDt.Rows.Add(resultRow);
                        resultDt.AcceptChanges();

                        string SQLConnectionString = System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"];

                        // The procedure runs on its own SqlClient connection, outside objTrans. It
                        // commits on its own, and a later rollback does not undo it.
                        using (SqlConnection conn = new SqlConnection(SQLConnectionString))
                        {
                            conn.Open();
                            using (SqlCommand cmdData = new SqlCommand("[dbo].[PrIMP_BulkUpdate_CustomerLink]", conn))
                            {
                                cmdData.CommandType = CommandType.StoredProcedure;
                                // Up to 300 seconds, since the procedure may rework more than the
                                // single row sent.
                                cmdData.CommandTimeout = 300;

                                SqlParameter param = new SqlParameter();
                                param.ParameterName = "@Data";
                                param.SqlDbType = SqlDbType.Structured;
                                param.TypeName = "dbo.table_IMP_BulkUpdate_CustomerLink";
                                param.Value = resultDt;
                                cmdData.Parameters.Add(param);
                                cmdData.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar, 15)).Value = (string)Session["LoginId"];
                                cmdData.Parameters.Add(new SqlParameter("@UpdatedThrough", SqlDbType.VarChar, 30)).Value = "CustomerLink";
                                cmdData.Parameters.Add(new SqlParameter("@SystemIP", SqlDbType.VarChar, 50)).Value = strLoginSystemIP;
                                cmdData.ExecuteNonQuery();
                                exp.WriteToLog("Parameter added for @Data", resultDt.Rows.Count.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("", ex.ToString());
                    }

                    #endregion
                }
                else {

                    // Calls from DistMasterMapping.aspx always update customerlink by id, whatever
                    // TableName is.
                    if (TableName == "CUSTOMERLINK" || pageName == "DistMasterMapping.aspx")
                    {
                        strQuery = "update customerlink set TargetId=?,OldTargetId=?,IsLinkUpdated=?,UserId=?, InsertDate =? ,LastEditDate=getdate() where ID = ?";
                        objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                        objCmd.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = custId;
                        objCmd.Parameters.Add(new OdbcParameter("OldTargetId", OdbcType.VarChar)).Value = OldTargetId;
                        objCmd.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = true;
                        objCmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                        // insrtdate goes in as a DateTime parameter. An empty or unparseable
                        // string fails here, and the whole transaction rolls back.
                        objCmd.Parameters.Add(new OdbcParameter("InsertDate", OdbcType.DateTime)).Value = insrtdate;
                        objCmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Numeric)).Value = UniqueID;
                        objCmd.ExecuteNonQuery();


                        if (pageName == "DistMasterMapping.aspx")
                        {
                            strSp_Desc = loginUserName + "|" + strLoginId;
                            int id = Convert.ToInt32(Request.QueryString["Id"].ToString());
                            strQuery = "UPDATE DistMasterMappingRequestCustomer SET SelsalixCode = ?, SelsalixName = ?, EditedBy = ?, LastEditDatetime = GETDATE(), status = 1 WHERE id = ?";

                            // Uses the page's connection, not objTrans, so the mapping request's
                            // status = 1 is committed separately from the link update.
                            using (OdbcCommand cmd = new OdbcCommand(strQuery, con))
                            {
                                cmd.Parameters.Add(new OdbcParameter("SelsalixCode", OdbcType.VarChar)).Value = custId;
                                cmd.Parameters.Add(new OdbcParameter("SelsalixName", OdbcType.VarChar)).Value = strTargetparty;
                                cmd.Parameters.Add(new OdbcParameter("EditedBy", OdbcType.VarChar)).Value = strSp_Desc;
                                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = id;
                                con.Open();
                                cmd.ExecuteNonQuery();
                                con.Close();
                            }
                        }
                        
                    }
                    else if (TableName == "CUSTOMERLOG")
                    {
                        // Both dates must parse under the server's current culture.
                        // Convert.ToDateTime throws FormatException on an empty to-date.
                        DateTime FromdateDate = Convert.ToDateTime(FromDate);
                        DateTime Todate = Convert.ToDateTime(ToDate);

                        strQuery = "update customerlog set TargetId=?,IsLinkUpdated='true',UserId=?, FromDate = ?, ToDate = ?, LastEditDate=getdate() where ID = ?";
                        objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                        objCmd.Parameters.Add(new OdbcParameter("TargetId", OdbcType.VarChar)).Value = custId;
                        objCmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = strLoginId;
                        objCmd.Parameters.Add(new OdbcParameter("FromDate", OdbcType.DateTime)).Value = FromdateDate;
                        objCmd.Parameters.Add(new OdbcParameter("ToDate", OdbcType.DateTime)).Value = Todate;
                        objCmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Int)).Value = UniqueID;
                        objCmd.ExecuteNonQuery();


                        if (pageName == "DistMasterMapping.aspx")
                        {
                            strSp_Desc = loginUserName + "|" + strLoginId;
                            int id = Convert.ToInt32(Request.QueryString["Id"].ToString());
                            strQuery = "UPDATE DistMasterMappingRequestCustomer SET SelsalixCode = ?, SelsalixName = ?, EditedBy = ?, LastEditDatetime = GETDATE(), status = 1 WHERE id = ?";

                            using (OdbcCommand cmd = new OdbcCommand(strQuery, con))
                            {
                                cmd.Parameters.Add(new OdbcParameter("SelsalixCode", OdbcType.VarChar)).Value = custId;
                                cmd.Parameters.Add(new OdbcParameter("SelsalixName", OdbcType.VarChar)).Value = strTargetparty;
                                cmd.Parameters.Add(new OdbcParameter("EditedBy", OdbcType.VarChar)).Value = strSp_Desc;
                                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = id;
                                con.Open();
                                cmd.ExecuteNonQuery();
                                con.Close();
                            }
                        }
                    }
                }


                // One remark row per link id: inserted the first time, then overwritten. The
                // posted remark text is written even when unchanged.
                if (cnt == 0)
                {
                    strQuery = "Insert into CustomerLinkRemark(CustomerLinkId,Remarks)values(?,?)";
                    objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                    objCmd.Parameters.Add(new OdbcParameter("CustomerLinkId", OdbcType.Numeric)).Value = UniqueID;
                    objCmd.Parameters.Add(new OdbcParameter("Remarks", OdbcType.VarChar)).Value = txtRemark.Text;
                    objCmd.ExecuteNonQuery();
                }
                else
                {
                    strQuery = string.Empty;
                    strQuery = "Update CustomerLinkRemark  set Remarks = ? where CustomerLinkId = ?";
                    objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                    objCmd.Parameters.Add(new OdbcParameter("Remarks", OdbcType.VarChar)).Value = txtRemark.Text;
                    objCmd.Parameters.Add(new OdbcParameter("CustomerLinkId", OdbcType.Numeric)).Value = UniqueID;
                    objCmd.ExecuteNonQuery();
                }
            }
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery";
            // The commit covers the history, link and remark writes made with objTrans.
            objTrans.Commit();

            // The change audit row is written only when at least one tracked field differs.
            if (!string.IsNullOrEmpty(strOldVal) || !string.IsNullOrEmpty(strNewVal))
            {
                WriteToSelsalixAuditLog("", distId + ":" + custCode, strOldVal, strNewVal, "Update");
            }
            WriteToSelsalixAuditLog("Log out for " + TableName + " update.");
        }
        catch (OdbcException er)
        {
            // The audit writes below use their own connections, so they stay even though the
            // transaction is then rolled back. Errors other than OdbcException are not caught
            // here.
            er.Message.ToString();			
            exp.WriteToLog("NewLink Class, Update_CustomerLink Function", er.Message.ToString());
            WriteToSelsalixAuditLog("", distId + ":" + custCode, strOldVal, strNewVal, "Update_Error");
            WriteToSelsalixAuditLog("Log out for " + TableName + " with Error.");
            if (objTrans != null)
            {
                objTrans.Rollback();
            }
        }
        finally
        {
            if (objConn.State == ConnectionState.Open)
            {
                objConn.Close();
            }
        }
    }

    private void btDelete_Click(object sender, System.EventArgs e)
    {
        strOldVal = "";
        strNewVal = "";

        string custId = Request.QueryString["CustomerId"];
        string pageName = Request.QueryString["PageName"];
        if (hdfCustomerid.Value != "")
        {
            string UnkCustomerId = string.Empty;
            string strcheckdata = string.Empty;
            // Delete re-points the link to the distributor's unknown customer. Its id is logged as
            // the after-value.
            strcheckdata = "select unkcustomerid from pdistributor where distributorid='" + EscapeSql(distId) + "'";
            UnkCustomerId = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strcheckdata);

            WriteToSelsalixAuditLog("Log in for Customer Link Delete");
            Delete_CustomerLink(distId, txtCode.Text, connectionString, custId, TableName, UniqueID);
            // Delete audit values look like "CUSTOMERLINK_D_[TargetId:12]" before and
            // "CUSTOMERLINK_D_[TargetId:99]" after.
            strOldVal = TableName + "_D_[TargetId:" + custId + "]";
            strNewVal = TableName + "_D_[TargetId:" + UnkCustomerId + "]";
            WriteToSelsalixAuditLog("", distId + ":" + txtCode.Text, strOldVal, strNewVal, "Delete");
            WriteToSelsalixAuditLog("Log out for Customer Link Delete");

            // Session valuesBeforeOperation was refreshed by this request's Page_Load, so it
            // describes the record just before the delete.
            valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER Deleted Record From Link ";
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

        }
        if (pageName == "DistMasterMapping.aspx")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnGo').click();self.window.close();} </script>");
        }
        else
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
    }


    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strQuery = string.Empty;
        try
        {
            // Builds the monthly table suffix as four-digit year then two-digit month. For
            // example, month 3 becomes "03".
            string strlogdate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strlogdatecnt = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strlogdate + "'");
            // If this month's audit table does not exist yet, the procedure creates the month-wise
            // tables before the insert.
            if (strlogdatecnt == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            // Values are quoted into the SQL text, so each one goes through EscapeSql. The session
            // id is not escaped.
            strQuery = "insert into SelsalixAuditLog_" + strlogdate + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(Request.QueryString["Id"]) + "',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','','','','" + EscapeSql((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        }
        catch (Exception er)
        {
            exp.WriteToLog("NewLink ASPX.CS, WriteToSelsalixAuditLog function", er.ToString());
        }
    }

    /// <summary>
    /// Detailed audit row with MasterId, operation type and before/after values. Failures are
    /// logged and never stop the calling update.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strQuery = string.Empty;
        try
        {
            string strlogdate = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strlogdatecnt = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strlogdate + "'");
            if (strlogdatecnt == "0")
            {
                strQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            }
            strQuery = "insert into SelsalixAuditLog_" + strlogdate + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + EscapeSql((string)Session["UserId"]) + "','" + EscapeSql(MasterId) + "',getdate(),'" + EscapeSql(System.IO.Path.GetFileName(Request.Path)) + "','" + EscapeSql(ChangeDescription) + "','" + EscapeSql(OperationType) + "','" + EscapeSql(OldValue) + "','" + EscapeSql(NewValue) + "','" + EscapeSql((string)Session["IPAddress"]) + "','" + Session.SessionID + "')";
            genObj.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        }
        catch (Exception er)
        {
            exp.WriteToLog("NewLink ASPX.CS, WriteToSelsalixAuditLog with Value function", er.ToString());
        }
    }

    public void Delete_CustomerLink(string distId, string custCode, string connectionString, string OldTargetId, string TableName, int UniqueID)
    {
        string strQuery = "";
        OdbcCommand objCmd = null;

        #region New Tracking Code

        // Marks progress for error tracking, like the update path.
        HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Delete_CustomerLink Function";
        HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
        #endregion

        OdbcConnection objConn = new OdbcConnection(connectionString);
        OdbcTransaction objTrans = null;
        string pageName = Request.QueryString["PageName"];

        try
        {
            objConn.Open();
            // The transaction starts before the history insert, so the snapshot and the unlink
            // commit or roll back together.
            objTrans = objConn.BeginTransaction();
            if (TableName == "CUSTOMERLINK")
            {
                strQuery = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLink',InsertedDate,null,getdate() from customerlink where id= ?";
                objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                objCmd.Parameters.Add(new OdbcParameter("id", OdbcType.Numeric)).Value = UniqueID;
                objCmd.ExecuteNonQuery();
            }
            else if (TableName == "CUSTOMERLOG")
            {
                strQuery = "insert into customerLinkHistory ([LinkTableId],[TargetId],[UserId],[LastEditDate],[TableName],[FromDate],[ToDate],[InsertDate]) select id,targetid,USERid,lasteditdate,'CustomerLog',FromDate,ToDate,getdate() from customerlog where id= ?";
                objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                objCmd.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = UniqueID;
                objCmd.ExecuteNonQuery();
            }
            HttpContext.Current.Session["ErrorPosition"] = "After Insert customerLinkHistory";

            #region "BULK UPDATE CUSTOMER LINK"
            // The Settings row read here, ItemLink_BulkUpdate, decides whether delete goes through
            // the bulk procedure.
            string strcheckdata = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT Name FROM Settings WHERE Id = 'ItemLink_BulkUpdate'");
            bool IsLinkBulkUpdate = Convert.ToBoolean(strcheckdata);
            exp.WriteToLog("Value of strItemLinkBulkUpdate:", IsLinkBulkUpdate.ToString());
            if (IsLinkBulkUpdate)
            {
                string strLoginSystemIP = HttpContext.Current.Request.UserHostAddress;
                exp.WriteToLog("System IP:", strLoginSystemIP);

                try
                {
                    DataTable resultDt = new DataTable();
                    resultDt.Columns.Add("DistributorId", typeof(string));
                    resultDt.Columns.Add("Code", typeof(string));
                    resultDt.Columns.Add("TargetId", typeof(string));
                    resultDt.Columns.Add("GroupId", typeof(string));
                    resultDt.Columns.Add("SubGroupId", typeof(string));
                    resultDt.Columns.Add("UniqueId", typeof(decimal));
                    resultDt.Columns.Add("TableName", typeof(string));
                    resultDt.Columns.Add("FromDate", typeof(string));
                    resultDt.Columns.Add("ToDate", typeof(string));
                    resultDt.Columns.Add("Remark", typeof(string));
                    resultDt.Columns.Add("IsDelete", typeof(string));

                    DataRow resultRow = resultDt.NewRow();
                    resultRow["DistributorId"] = distId;
                    resultRow["Code"] = custCode;
                    resultRow["TargetId"] = custId;
                    resultRow["GroupId"] = string.Empty;
                    resultRow["SubGroupId"] = string.Empty;
                    resultRow["UniqueId"] = UniqueID;
                    resultRow["TableName"] = TableName;
                    // FromDate, ToDate and strRemark are the page fields read during this
                    // request's Page_Load.
                    resultRow["FromDate"] = FromDate;
                    resultRow["ToDate"] = ToDate;
                    resultRow["Remark"] = strRemark;
                    resultRow["IsDelete"] = "1";

                    resultDt.Rows.Add(resultRow);
                    resultDt.AcceptChanges();

                    string SQLConnectionString = System.Configuration.ConfigurationManager.AppSettings["SqlConnectionString"];

                    using (SqlConnection conn = new SqlConnection(SQLConnectionString))
                    {
                        conn.Open();
                        using (SqlCommand cmdData = new SqlCommand("[dbo].[PrIMP_BulkUpdate_CustomerLink]", conn))
                        {
                            cmdData.CommandType = CommandType.StoredProcedure;
                            cmdData.CommandTimeout = 300;

                            SqlParameter param = new SqlParameter();
                            param.ParameterName = "@Data";
                            param.SqlDbType = SqlDbType.Structured;
                            param.TypeName = "dbo.table_IMP_BulkUpdate_CustomerLink";
                            param.Value = resultDt;
                            cmdData.Parameters.Add(param);
                            cmdData.Parameters.Add(new SqlParameter("@UserId", SqlDbType.VarChar, 15)).Value = (string)Session["LoginId"];
                            cmdData.Parameters.Add(new SqlParameter("@UpdatedThrough", SqlDbType.VarChar, 30)).Value = "CustomerLink";
                            cmdData.Parameters.Add(new SqlParameter("@SystemIP", SqlDbType.VarChar, 50)).Value = strLoginSystemIP;
                            cmdData.ExecuteNonQuery();
                            exp.WriteToLog("Parameter added for @Data", resultDt.Rows.Count.ToString());
                        }
                    }
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("",ex.ToString());                   
                }
            }
            #endregion
            else {
                if (TableName == "CUSTOMERLINK")
                {
                    // targetid takes the distributor's unkcustomerid through the join. The
                    // previous target is kept in OldTargetId.
                    strQuery = "update customerlink set targetid = unkcustomerid, OldTargetId =?,IsLinkUpdated=? from pdistributor,customerlink where pdistributor.distributorid = customerlink.distributorid and customerlink.id= ?";
                    objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                    objCmd.Parameters.Add(new OdbcParameter("OldTargetId", OdbcType.VarChar)).Value = OldTargetId;
                    objCmd.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = "true";
                    objCmd.Parameters.Add(new OdbcParameter("customerlink.id", OdbcType.Numeric)).Value = UniqueID;
                    objCmd.ExecuteNonQuery();

                    if (pageName == "DistMasterMapping.aspx")
                    {
                        int id = Convert.ToInt32(Request.QueryString["Id"].ToString());
                        // Clears the mapping request and sets its status back to 0. This runs on
                        // the page connection, outside objTrans.
                        strQuery = "UPDATE DistMasterMappingRequestCustomer SET SelsalixCode = '', SelsalixName = '', EditedBy = '', LastEditDatetime = GETDATE(), status = 0 WHERE id = ?";

                        using (OdbcCommand cmd = new OdbcCommand(strQuery, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = id;
                            con.Open();
                            cmd.ExecuteNonQuery();
                            con.Close();
                        }
                    }
                }
                else if (TableName == "CUSTOMERLOG")
                {
                    // CUSTOMERLOG has no OldTargetId column update here; only the target and the
                    // flag change.
                    strQuery = "update customerlog set targetid =unkcustomerid,IsLinkUpdated=? from pdistributor,customerlog where pdistributor.distributorid = customerlog.distributorid and customerlog.id= ?";
                    objCmd = new OdbcCommand(strQuery, objConn, objTrans);
                    objCmd.Parameters.Add(new OdbcParameter("IsLinkUpdated", OdbcType.Bit)).Value = "true";
                    objCmd.Parameters.Add(new OdbcParameter("customerlog.id", OdbcType.Int)).Value = UniqueID;
                    objCmd.ExecuteNonQuery();

                    if (pageName == "DistMasterMapping.aspx")
                    {
                        int id = Convert.ToInt32(Request.QueryString["Id"].ToString());
                        strQuery = "UPDATE DistMasterMappingRequestCustomer SET SelsalixCode = '', SelsalixName = '', EditedBy = '', LastEditDatetime = GETDATE(), status = 0 WHERE id = ?";

                        using (OdbcCommand cmd = new OdbcCommand(strQuery, con))
                        {
                            cmd.Parameters.Add(new OdbcParameter("id", OdbcType.Int)).Value = id;
                            con.Open();
                            cmd.ExecuteNonQuery();
                            con.Close();
                        }
                    }
                }
            }
            
            objTrans.Commit();
            objConn.Close();

            #region New Tracking Code
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For Delete Sales";
            #endregion
        }
        catch (OdbcException er)
        {
            // Only OdbcException triggers the rollback. Other exceptions propagate with the
            // transaction still open until the connection closes.
            objTrans.Rollback();

            exp.WriteToLog("AddLink Class, Delete_CustomerLink Function", er.ToString());

        }
        finally
        {
            if (objConn.State == ConnectionState.Open)
            {
                objConn.Close();
            }
        }
    }

    private static string EscapeSql(string value)
    {
        // Doubles single quotes for literals inside '...'. For example, it's becomes it''s. A null
        // input stays null.
        return value == null ? null : value.Replace("'", "''");
    }
}
