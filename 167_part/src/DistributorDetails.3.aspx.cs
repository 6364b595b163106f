/*
 * Drives a distributor edit popup that adds, updates or deletes a distributor and its linked rows,
 * and fills the page's lookup dropdowns. Saving first checks through ODBC queries that the alias
 * and ERP code are not already used, then calls UpdateMaster between audit log entries and stores
 * extra client details taken from Session. Deleting asks a SQL Server function whether the
 * distributor is still referenced, then removes dependent rows inside one ODBC transaction. Both
 * handlers treat an empty errLabel as success: only then do they write script that clicks the
 * opener's btnSelectedRecord and closes the popup. The handlers share the page fields con, strSql,
 * valuesAfterOperation and uid, along with Session keys such as valuesBeforeOperation.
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
using System.Data.SqlClient;
using System.Xml;

public partial class DistributorDetails : System.Web.UI.Page
{
    /// <summary>
    /// Walks an XML subtree depth first and adds to lbNodes the Value of each node that has one,
    /// such as text or comment nodes; element nodes have a null Value, so they add nothing
    /// themselves. For example, with &lt;a&gt;&lt;b&gt;x&lt;/b&gt;&lt;/a&gt; and a call on a at
    /// level 0, b is visited at level 1 and its text node at level 2, so only "x" is added.
    /// </summary>
    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        // Two spaces per depth level, so level 3 gives six spaces.
        String StrToTab = new String(' ', 2 * intLevel); //approach to create Tab
        if (xnod.Value != null)
        {
            string strNodeValue = xnod.Value;
            strNodeValue = strNodeValue;
            lbNodes.Items.Add(strNodeValue);
        }
        // Only element nodes are descended into, so a call on an XmlDocument node adds nothing;
        // the walk has to start at an element such as the document element.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap attrs = xnod.Attributes;
            foreach (XmlNode attr in attrs)
            {
            }
            if (xnod.HasChildNodes)
            {
                XmlNode xnodWorking;
                // Visits the children in document order through FirstChild and NextSibling,
                // passing each one a level one deeper than its parent.
                for (xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// Wires up the event handlers before base.OnInit, so Page_Load is already attached when the
    /// Load event fires later in the page lifecycle.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }
    #region Web Form Designer generated code
    private void InitializeComponent()
    {
        this.btnAddBranch.Click += new System.EventHandler(this.btnAddBranch_Click);
        this.btnAddArea.Click += new System.EventHandler(this.btnAddArea_Click);
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Saves the distributor. It checks alias and ERP code uniqueness, calls UpdateMaster, writes
    /// before and after audit entries, and on success stores extra client details from Session. It
    /// closes the popup only when errLabel ends up empty.
    /// </summary>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        // Stays "0" in add mode; it is replaced by the query string Id when an existing record is
        // being edited.
        string strLoginID = "0";
        string strLogin;
        string strPassword;
        bool bintransfer;
        string strSql;

        bool success = true;
        string strLabelName = string.Empty;

        try
        {
            strLabelName = dmGen.getLabelName("DISTRIBUTOR");
            lblErrorMsg.Text = "";
            errLabel.Text = "";
            lblUpdateMessage.Text = "";
            // A blank login falls back to uid; the result is used only in the after-update audit
            // text.
            if (txtLogin.Text == "")
                strLogin = uid;
            else
                strLogin = txtLogin.Text.Trim();
            if (txtPassword.Text == "")
                strPassword = uid;
            else
                strPassword = txtPassword.Text.Trim();
            // flag '0' means a new distributor and '1' means an existing one. Later steps choose
            // between an insert and an update, and between the matching log texts, from this
            // value.
            char flag = '0';
            if (Request.QueryString["Id"] != "")
            {
                flag = '1';
                strLoginID = Request.QueryString["Id"];
            }

            bintransfer = chkTransfer.Checked;
            // The radio list sets at most one of UPC and UFV: index 1 sets UPC, index 2 sets UFV,
            // and index 0 or no selection (-1) leaves both false.
            if (rbtlUPC.SelectedIndex == 1)
                UPC = true;
            else
                UPC = false;
            if (rbtlUPC.SelectedIndex == 2)
                UFV = true;
            else
                UFV = false;
            if (chkActive.Checked)
                IsActive = true;
            else
                IsActive = false;
            if (chkIsValidated.Checked)
                IsValidated = true;
            else
                IsValidated = false;
            // Keeps the validation start date already shown on the page; when the label is empty
            // it uses today, formatted as a two-digit day, an abbreviated month name and a
            // four-digit year.
            if (lblFromDt.Text.Length > 0)
                strValidatedFromDate = lblFromDt.Text;
            else
            {
                strValidatedFromDate = DateTime.Now.ToString("dd-MMM-yyyy");
            }
            // Alias must be unique in DISTRIBUTORMASTER. In edit mode the row being edited is
            // excluded, so saving a distributor with its own alias unchanged does not count as a
            // clash.
            if (flag == '0')
                strSql = "SELECT ID FROM DISTRIBUTORMASTER WHERE ALIAS='" + EscapeSql(txtAlias.Text.Trim()) + "'";
            else
                strSql = "SELECT ID FROM DISTRIBUTORMASTER WHERE ALIAS='" + EscapeSql(txtAlias.Text.Trim()) + "' and id <> '" + EscapeSql(strLoginID) + "'";
            OdbcDataReader rd = dmGen.SearchRecord(strConn, strSql);
            // ERP code must be unique among USERMASTER rows of type '3'. In edit mode the subquery
            // excludes the user linked to this distributor.
            if (flag == '0')
                strSql = "SELECT ID FROM USERMASTER WHERE ERPCODE='" + EscapeSql(txtERPCode.Text.Trim()) + "' and type = '3'";
            else
                strSql = "SELECT ID FROM USERMASTER WHERE ERPCODE='" + EscapeSql(txtERPCode.Text.Trim()) + "' and type = '3' and id <> (select userid from DISTRIBUTORMASTER where id='" + EscapeSql(strLoginID) + "')";
            OdbcDataReader rd1 = dmGen.SearchRecord(strConn, strSql);
            // HasRows is read before the readers are closed; both readers are closed before any
            // branch runs.
            bool aliasExists = rd.HasRows;
            bool erpExists = rd1.HasRows;
            rd.Close();
            rd1.Close();
            // The alias is checked first, so when both values clash only the alias message is
            // shown. Either message leaves errLabel non-empty, which keeps the popup open.
            if (aliasExists)
                errLabel.Text = "Alias Already Exist";
            else if (erpExists)
                errLabel.Text = "ERPCode Already Exist";
            else
            {
                // Both Session values are cast directly. A missing flagIsDiffImport makes the
                // unboxing cast throw, and the catch below shows that message in errLabel.
                string strAreaId = (string)Session["AreaViewId"];
                bool flagIsDiffImport = (bool)Session["flagIsDiffImport"];

                // Records the before-state snapshot from Session before any write happens, so the
                // log holds the values that existed prior to UpdateMaster.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                    (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                if (flag == '0')
                    WriteToSelsalixAuditLog("Logging in for Distributor Add");
                else
                    WriteToSelsalixAuditLog("Logging in for Distributor Update");
                // The bool result of UpdateMaster decides which of the logging and message
                // branches below runs.
                success = UpdateMaster();
                // Builds the after-state text from the form fields; the password is written as
                // asterisks instead of its value.
                valuesAfterOperation = "After Update In DistributorDetails with Name=" + txtName.Text + ",Address=" + txtAddress.Text + ",Pin=" + txtPin.Text.Trim() + ",Phone=" + txtPhone.Text.Trim() +
            ",Fax=" + txtFax.Text.Trim() + ",LoginId=" + strLogin + ",Password=" + "******" + ",Email=" + txtEmail.Text.Trim() + ",Contact Person=" + txtContactPerson.Text.Trim() +
            ",Alias=" + txtAlias.Text.Trim() + ",ERPCode=" + txtERPCode.Text.Trim() + ",ERPCode=" + IsActive + ",UPCFromTextFile=" + UPC + ",UnitFromVolume=" + UFV + ",StockNorm=" + txtStockNorm.Text
               + ",ReportingERPCode=" + txtDealerReportingErpCode.Text;

                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                    Session.SessionID, (string)Session["UserId"],
                    valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                // On failure errLabel is set, so the finally block leaves the popup open with the
                // error visible.
                if (success == true)
                {
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                         Session.SessionID, (string)Session["UserId"],
                         valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    if (flag == '0')
                        WriteToSelsalixAuditLog("Logging out for Distributor Add");
                    else
                        WriteToSelsalixAuditLog("Logging out for Distributor Update");
                }
                else
                {
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
                        Session.SessionID, (string)Session["UserId"],
                        "Error while inset/update of Distributor master", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    if (flag == '0')
                    {
                        WriteToSelsalixAuditLog("Logging out for Distributor Add with Exception.");
                        // Drops the last two characters of the label name; for example,
                        // "Distributor :" (13 characters) becomes "Distributor". A label name
                        // shorter than two characters makes Substring throw, which the catch turns
                        // into the error text.
                        errLabel.Text = "Error while Adding " + strLabelName.Substring(0, strLabelName.Length - 2) + ".";
                    }
                    else
                    {
                        WriteToSelsalixAuditLog("Logging out for Distributor Update with Exception.");
                        errLabel.Text = "Error while Updating " + strLabelName.Substring(0, strLabelName.Length - 2) + ".";
                    }
                }

                // Checking for successful addition of Distributor
                if (flag == '0')
                {
                    if (success)
                    {
                        lblUpdateMessage.Text = strLabelName.Substring(0, strLabelName.Length - 2) + " Added Succesfully.";
                        // Even on a successful add, errLabel receives a prompt. Because it is then
                        // non-empty, the finally block does not close the window, and the file
                        // type and alert panels made visible here stay on screen.
                        errLabel.Text = "Fill "+ strLabelName.Substring(0, strLabelName.Length - 2)+" File Type Settings And Alert Details";
                        /***This is to pop-up Distributor File Type Setting Panel after addition of Distributor***/
                        pnlDistAddInfo.Visible = true;
                        pnlDistFileTypeSettings.Visible = true;
                        btnAlertDetails.Enabled = true;
                    }

                }

                // The additional client information is saved only when Session holds a non-empty
                // ClientId. In add mode it is always inserted; in edit mode an existing row is
                // updated, and otherwise a new row is inserted.
                if (Session["ClientId"] != null && (string)Session["ClientId"] != "")
                {
                    if (flag == '0')
                    {
                        // A positional insert with six values, the fourth left empty, so the
                        // values must follow the column order of DistributorAdditionalInformation.
                        this.strSql = "Insert Into DistributorAdditionalInformation Values('" + EscapeSql((string)Session["DistributorId"]) + "','" + EscapeSql((string)Session["ClientId"]) + "','" + EscapeSql((string)Session["WarehouseID"]) + "','','" + EscapeSql((string)Session["LogID"]) + "','" + EscapeSql((string)Session["Pass"]) + "')";

                    }
                    else
                    {
                        // con is opened only on this path; the finally block closes it if it is
                        // still open when an exception occurs.
                        con.Open();
                        OdbcCommand cmd = new OdbcCommand("select Distributorid from DistributorAdditionalInformation where distributorid='" + EscapeSql((string)Session["DistributorId"]) + "'", con);
                        // ExecuteScalar returns null when no row matches, and that null selects
                        // the insert branch below.
                        string strdistId = (string)cmd.ExecuteScalar();
                        if (strdistId != null && strdistId != "")
                        {
                            this.strSql = "update dbo.DistributorAdditionalInformation set ClientID = '" + EscapeSql((string)Session["ClientId"]) + "', WarehouseId='" + EscapeSql((string)Session["WarehouseID"]) + "', UserID = '" + EscapeSql((string)Session["LogID"]) + "', Password='" + EscapeSql((string)Session["Pass"]) + "' where DistributorId ='" + EscapeSql((string)Session["DistributorId"]) + "'";

                        }
                        else
                        {
                            this.strSql = "Insert Into DistributorAdditionalInformation Values('" + EscapeSql((string)Session["DistributorId"]) + "','" + EscapeSql((string)Session["ClientId"]) + "','" + EscapeSql((string)Session["WarehouseID"]) + "','','" + EscapeSql((string)Session["LogID"]) + "','" + EscapeSql((string)Session["Pass"]) + "')";
                        }
                        con.Close();
                    }


                    // Runs the statement held in the strSql field, set by whichever branch above
                    // ran, through dmGen's own connection rather than con.
                    dmGen.ExecuteSQLStmt(ConfigurationSettings.AppSettings["ConnectionString"], this.strSql);
                }
            }
            // The before snapshot is removed from Session once the save path completes, including
            // when the alias or ERP check fails. An exception skips this line because it sits
            // inside the try.
            Session.Remove("valuesBeforeOperation");
        }
        catch (Exception exp)
        {
            // Shows any exception message. The non-empty label also stops the finally block from
            // closing the popup.
            errLabel.Text = exp.Message;
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
                con.Close();
            // An empty errLabel is the success signal: the opener's btnSelectedRecord is clicked
            // so it can refresh, and then this window closes.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    /// <summary>
    /// Closes the popup without saving and drops the before-state snapshot held in Session.
    /// </summary>
    private void btnCancel_Click(object sender, System.EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.close();} </script>");
        Session.Remove("valuesBeforeOperation");
    }

    /// <summary>
    /// Binds the branch, distributor group and distributor type dropdowns and puts a placeholder
    /// item at index 0 of each, so the real entries start at index 1.
    /// </summary>
    private void fillCombo()
    {
        //Fill up Branch Combo Box
        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before fillCombo()";

        try
        {
            // Branches offered are those used by users in areas whose AreaParentId contains, as a
            // substring, any area mapped to strLoginId. The union adds branches that no pcustomer
            // row references; the union also removes duplicate rows.
            ddlBranch.DataSource = dmGen.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SubGroupMaster where groupID='BRANCH' and id in(select distinct branchid from usermaster where areaid in (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + EscapeSql(strLoginId) + "') as a where AreaParentId like ('%' + a.UserAreaId + '%'))) union SELECT * FROM SUBGROUPMASTER where id not in (select distinct branchid from pcustomer   where branchid is not null) and groupid='branch'  order by name");
            ddlBranch.DataTextField = "Name";//NAME field will be shown in combobox
            ddlBranch.DataValueField = "id";//Associated with each item which is an ID from Database
            ddlBranch.DataBind();
            // The placeholder text is the branch label minus its last two characters; for example,
            // "Branch :" becomes "Select Branch". A label shorter than two characters throws
            // ArgumentOutOfRangeException, which the OdbcException handler below does not catch.
            ddlBranch.Items.Insert(0, "Select " + lblBranch.Text.Substring(0, lblBranch.Text.Length - 2));

            //Fill up Distributor Group ComboBox
            ddlDistributorGroup.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select id,name from SubGroupMaster where groupID='DistributorGroup' order by name");
            ddlDistributorGroup.DataTextField = "Name";
            ddlDistributorGroup.DataValueField = "id";
            ddlDistributorGroup.DataBind();
            ddlDistributorGroup.Items.Insert(0, "Select Group");

            //Fill up Distributor Type ComboBox
            ddlDistributorType.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select id,name from SubGroupMaster where groupID='DistributorType' order by name");
            ddlDistributorType.DataTextField = "Name";
            ddlDistributorType.DataValueField = "id";
            ddlDistributorType.DataBind();
            ddlDistributorType.Items.Insert(0, "Select Distributor Type");
        }
        catch (OdbcException ex)
        {
            // Only ODBC failures are logged here; the page then shows whatever dropdowns were
            // bound before the failure.
            exp.WriteToLog("DistilleryDetails.aspx.cs :fillCombo()", ex.ToString());
        }
    }

    /// <summary>
    /// Deletes the distributor named by the query string Id. SQL Server reads run on sqlConn, while
    /// the deletes run on an ODBC connection inside one transaction. The transaction commits only
    /// after every delete succeeds and is rolled back on an OdbcException.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in DistributorDetails.aspx.cs :fillCombo()";
        Session["ErrorPosition"] = "Before OdbcConnection()";
        // Two connections are used: conn carries the transaction for every DELETE, while sqlConn
        // handles the reference check and the lookups that feed the loops. Those reads are not
        // part of the transaction.
        OdbcConnection conn = new OdbcConnection();
        SqlConnection sqlConn = new SqlConnection(strSqlConn);
        try
        {
            OdbcCommand oCmd = new OdbcCommand();
            OdbcTransaction tran = null;
            errLabel.Text = "";
            lblUpdateMessage.Text = "";
            try
            {
                string strSql;
                conn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                conn.Open();
                tran = conn.BeginTransaction();
                oCmd.Connection = conn;
                oCmd.Transaction = tran;
                sqlConn.Open();
                // The function returns a value for the distributor; a result of 1 blocks the
                // delete because the distributor is still referenced elsewhere.
                SqlCommand command = new SqlCommand("select dbo.DELETEDISTRIBUTORRECORD('" + EscapeSql(Request.QueryString["Id"]) + "')", sqlConn);
                SqlDataReader dr = command.ExecuteReader();
                // Starts at 1, so when the function returns no row the delete is refused; if
                // several rows come back, the last one wins.
                int Temp=1;
                while (dr.Read())
                {
                    Temp = int.Parse(dr[0].ToString());
                }
                sqlConn.Close();
                if (Temp == 1)
                {
                    errLabel.Text = "Distributor Already Exist in Other Tables.";
                }
                else
                {
                    WriteToSelsalixAuditLog("Logging in for Distributor Delete");

                    // A CommandTimeout of 0 lets the lookup run without a time limit.
                    SqlCommand command1 = new SqlCommand("select UnkCustomerId, UnkItemId from DISTRIBUTORMASTER where id = '" + EscapeSql(Request.QueryString["Id"]) + "'", sqlConn);
                    command1.CommandTimeout = 0;
                    sqlConn.Open();
                    SqlDataReader dr1 = command1.ExecuteReader();
                    // For each pair of UnkCustomerId and UnkItemId, the loop removes the linked
                    // user, alert details, customer, item, pcustomer, pitem and pitemmaster rows.
                    // The USERMASTER and UserAlertDetails deletes find the user through
                    // customermaster, so they must run before the CUSTOMERMaster row is deleted.
                    while (dr1.Read())
                    {

                        //Delete from CustomerMaster
                        Session["ErrorPosition"] = "Before DELETE Query for UserMaster";
                        // Each delete is bracketed by two audit entries: the before snapshot from
                        // Session, then a text naming the table.
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        // Every DELETE reuses oCmd, which is bound to conn and tran, so each one
                        // is part of the single transaction.
                        strSql = "DELETE FROM USERMASTER WHERE Id= (select UserId from customermaster where id='" + EscapeSql(dr1["UnkCustomerId"].ToString()) + "')";
                        valuesAfterOperation = "After Deleted Record From UserMaster with Id" + uid;
                        oCmd.CommandText = strSql;
                        oCmd.ExecuteNonQuery();
                        //Delete record from UserAlertDetails
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        Session["ErrorPosition"] = "Before DELETE Query for UserAlertDetails";
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        strSql = "DELETE FROM UserAlertDetails WHERE UserId= (select UserId from customermaster where id='" + EscapeSql(dr1["UnkCustomerId"].ToString()) + "')";
                        valuesAfterOperation = "After Deleted Record From UserAlertDetails with UserId" + uid;
                        oCmd.CommandText = strSql;
                        oCmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        Session["ErrorPosition"] = "Before DELETE Query for CUSTOMERMaster";

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        strSql = "DELETE FROM CUSTOMERMaster WHERE Id='" + EscapeSql(dr1["UnkCustomerId"].ToString()) + "'";
                        valuesAfterOperation = "After Deleted Record From CUSTOMERMaster with Id" + uid;
                        oCmd.CommandText = strSql;
                        oCmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        //Delete from ITEMMaster
                        Session["ErrorPosition"] = "Before DELETE Query for ITEMMaster";
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
       Session.SessionID, (string)Session["UserId"],
       (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        strSql = "DELETE FROM ITEMMaster WHERE Id='" + EscapeSql(dr1["UnkItemId"].ToString()) + "'";
                        valuesAfterOperation = "After Deleted Record From ITEMMaster with Id" + uid;
                        oCmd.CommandText = strSql;
                        oCmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        //Delete from PCUSTOMER
                        Session["ErrorPosition"] = "Before DELETE Query for PCUSTOMER";
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        strSql = "DELETE FROM PCUSTOMER WHERE CustomerId='" + EscapeSql(dr1["UnkCustomerId"].ToString()) + "'";
                        valuesAfterOperation = "After Deleted Record From PCUSTOMER with Id" + uid;
                        oCmd.CommandText = strSql;
                        oCmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        //Delete from PITEM
                        Session["ErrorPosition"] = "Before DELETE Query for PITEM";
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        strSql = "DELETE FROM PITEM WHERE ItemId='" + EscapeSql(dr1["UnkItemId"].ToString()) + "'";
                        valuesAfterOperation = "After Deleted Record From PITEM with Id" + uid;
                        oCmd.CommandText = strSql;
                        oCmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        //Delete from PITEMMASTER
                        Session["ErrorPosition"] = "Before DELETE Query for PITEMMASTER";
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
      Session.SessionID, (string)Session["UserId"],
      (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        strSql = "DELETE FROM PITEMMASTER WHERE ItemId='" + EscapeSql(dr1["UnkItemId"].ToString()) + "'";
                        valuesAfterOperation = "After Deleted Record From PITEMMASTER with Id" + uid;
                        oCmd.CommandText = strSql;
                        oCmd.ExecuteNonQuery();
                        //Add this to Audit Log
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    }
                    sqlConn.Close();

                    SqlCommand command2 = new SqlCommand("select UserId,ID from DistributorSalesRepresentativeMaster where DistributorID = '" + EscapeSql(Request.QueryString["Id"]) + "'", sqlConn);
                    command2.CommandTimeout = 0;
                    sqlConn.Open();
                    SqlDataReader dr2 = command2.ExecuteReader();
                    // For each sales representative of the distributor, the loop removes the rep's
                    // user row, the rep's customer mappings keyed by the rep ID, and then the
                    // representative master rows for the distributor.
                    while (dr2.Read())
                    {

                        Session["ErrorPosition"] = "Before DELETE Query for USERMASTER";
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        strSql = "DELETE FROM USERMASTER WHERE ID='" + EscapeSql(dr2["UserId"].ToString()) + "'";
                        valuesAfterOperation = "After Deleted Record From USERMASTER with Id" + uid;
                        oCmd.CommandText = strSql;
                        oCmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        Session["ErrorPosition"] = "Before DELETE Query for DistributorSalesRepresentativeCustomerMapping";
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        strSql = "DELETE FROM DistributorSalesRepresentativeCustomerMapping WHERE DistributorSalesRepresentativeMasterID='" + EscapeSql(dr2["ID"].ToString()) + "'";
                        valuesAfterOperation = "After Deleted Record From DistributorSalesRepresentativeCustomerMapping with Id" + uid;
                        oCmd.CommandText = strSql;
                        oCmd.ExecuteNonQuery();

                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        Session["ErrorPosition"] = "Before DELETE Query for DistributorSalesRepresentativeMaster";
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        strSql = "DELETE FROM DistributorSalesRepresentativeMaster WHERE DistributorID='" + EscapeSql(Request.QueryString["Id"]) + "'";
                        valuesAfterOperation = "After Deleted Record From DistributorSalesRepresentativeMaster with Id" + uid;
                        oCmd.CommandText = strSql;
                        oCmd.ExecuteNonQuery();
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    }

                    //Delete from PDISTRIBUTOR
                    strSql = "DELETE FROM PDISTRIBUTOR WHERE DISTRIBUTORID= '" + EscapeSql(Request.QueryString["Id"]) + "'";
                    oCmd.CommandText = strSql;
                    oCmd.ExecuteNonQuery();
                    Session["ErrorPosition"] = "Before DELETE Query for DistributorDetails";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    strSql = "DELETE FROM DistributorDetails WHERE DistributorId='" + EscapeSql(Request.QueryString["Id"]) + "'";
                    valuesAfterOperation = "After Deleted Record From DistributorDetails with DistributorId" + Request.QueryString["Id"];
                    oCmd.CommandText = strSql;
                    oCmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    Session["ErrorPosition"] = "Before DELETE Query for DistributorMaster";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    strSql = "DELETE FROM DistributorMaster WHERE Id='" + EscapeSql(Request.QueryString["Id"]) + "'";
                    valuesAfterOperation = "After Deleted Record From DistributorMaster with DistributorId" + Request.QueryString["Id"];
                    oCmd.CommandText = strSql;
                    oCmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    Session["ErrorPosition"] = "Before DELETE Query for UserMaster";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // Removes the user row identified by the page field uid rather than by the
                    // query string Id.
                    strSql = "DELETE FROM UserMaster WHERE Id='" + EscapeSql(uid) + "'";
                    valuesAfterOperation = "After Deleted Record From UserMaster with Id" + uid;
                    oCmd.CommandText = strSql;
                    oCmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    Session["ErrorPosition"] = "Before DELETE Query for DISTRIBUTORSITEMMASTER";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    strSql = "DELETE FROM DISTRIBUTORSITEMMASTER WHERE DISTRIBUTORID='" + EscapeSql(Request.QueryString["Id"]) + "'";
                    valuesAfterOperation = "After Deleted Record From DISTRIBUTORSITEMMASTER with Id" + Request.QueryString["Id"];
                    oCmd.CommandText = strSql;
                    oCmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    Session["ErrorPosition"] = "Before DELETE Query for DISTRIBUTORSCUSTOMERMASTER";
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    strSql = "DELETE FROM DISTRIBUTORSCUSTOMERMASTER WHERE DISTRIBUTORID='" + EscapeSql(Request.QueryString["Id"]) + "'";
                    valuesAfterOperation = "After Deleted Record From DISTRIBUTORSCUSTOMERMASTER with Id" + Request.QueryString["Id"];
                    oCmd.CommandText = strSql;
                    oCmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"],
        Session.SessionID, (string)Session["UserId"],
        valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                    // Commits only after every delete above has run; any OdbcException before this
                    // point jumps to the rollback.
                    tran.Commit();
                    //Save to the audit log
                    dtMasterInfo = (DataTable)this.ViewState["dtMasterInfo"];
                    // The master data logged here comes from ViewState, so it must have been
                    // stored before this postback.
                    SelsalixAuditLogEntry(dtMasterInfo, Request.QueryString["Id"], "Delete");
                    WriteToSelsalixAuditLog("Logging out for Distributor Delete");
                }


                dr.Close();
                sqlConn.Close();
            }
            catch (OdbcException exp)
            {
                // tran is null only when the failure happens before BeginTransaction, so there is
                // nothing to roll back in that case.
                if (tran != null)
                    tran.Rollback();
                WriteToSelsalixAuditLog("Logging out for Distributor Delete With Exception");

                // The message is written both into the response and into errLabel, which keeps the
                // popup open below.
                Response.Write("Can't Delete Record !" + exp.Message.ToString());
                errLabel.Text = "Can't Delete Record !" + exp.Message.ToString();
            }
            finally
            {
                conn.Close();
                // The before snapshot is dropped whether or not the delete succeeded.
                Session.Remove("valuesBeforeOperation");
            }
            // Same success rule as in the update handler: a blocked or failed delete leaves
            // errLabel set, so the window stays open with the message shown.
            if (errLabel.Text == "")
                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("DistilleryDetails.aspx.cs :fillCombo()", ex.ToString());
        }
        finally
        {
            // Closes conn if it is still open after an exception that escaped the inner block.
            if (conn.State == System.Data.ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Writes script that opens a 400 by 200 status-less window and points it at the given URL.
    /// contents is placed inside a JavaScript string literal as it is.
    /// </summary>
    private void GetScript(string contents)
    {
        string strWebString = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,width=400,height=200,left=280,top=220');mywin.location.href='" + contents + "';mywin.focus();</script>";
        Response.Write(strWebString);
    }

    private void btnAddBranch_Click(object sender, System.EventArgs e)
    {
        // The ID parameter is left empty, so AddNew.aspx is opened for a new BRANCH entry.
        string strCreate = "AddNew.aspx?Group=BRANCH&ID=";
        GetScript(strCreate);
    }

    // Doubles single quotes so a value can be placed inside a quoted SQL literal
    private static string EscapeSql(string value)
    {
        // A null input returns null, and string concatenation then renders it as empty text, so
        // the SQL literal becomes ''.
        if (value == null)
            return null;
        // Each single quote becomes two, so it's becomes it''s and stays inside the quoted
        // literal.
        return value.Replace("'", "''");
    }
}
