/*
 * Lets a user link a distributor's supplier code to a supplier record, change that link or remove
 * it, from a popup window opened by another page. Page_Load reads the link being edited from the
 * query string into fields, blocks edits while a settings flag says post-linking is running, and
 * fills the supplier drop-down on first load. btUpdate_Click takes the target supplier from a
 * hidden field or the drop-down, calls Update, writes an audit entry that joins the session-held
 * "before" text with the new values, then clicks a button on the opener page and closes the popup.
 * Update saves the link row, moves matching unlinked purchases into purchases, and then stamps
 * purchases with the supplier id.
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
using System.Data.Odbc;
using System.Drawing.Printing;

public partial class NewSuppLink : System.Web.UI.Page
{
    Addlink link = new Addlink();
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// These fields are set in Page_Load on every request, postbacks included, so the button
    /// handlers depend on Page_Load having filled them first.
    /// </summary>
    string distId;
    private string TableName = string.Empty;
    private string suppCode;
    private string suppName;
    private string liscType;
    private string liscNo;
    private string suppId;
    private string area;
    private string strLoginId = string.Empty;
    private string valuesBeforeOperation = string.Empty;
    private string valuesAfterOperation = string.Empty;
    string connectionString;
    /// <summary>
    /// Row id in SupplierLink or the log table; Update uses it only in its TableName branches.
    /// </summary>
    int UniqueID;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strLoginId = Convert.ToString(Session["LoginId"]);
            string ds;
            string typMaster = "";
            typMaster = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";
            ds = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], typMaster);
            string strSql = string.Empty;
            // When the flag reads TRUE in any letter case, Update and Delete are disabled and the
            // method returns before the query string is parsed, so none of the link fields are set
            // on this request.
            if (Convert.ToString(ds.ToUpper()) == "TRUE")
            {
                btUpdate.Enabled = false;
                btDelete.Enabled = false;
                errLbl.Text = "Changing Link not allowed, PostLink is Running";
                return;
            }
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // Convert.ToInt32 throws on a missing or non-numeric UniqueID; the catch below logs
            // it, and the drop-down is left unfilled.
            UniqueID = Convert.ToInt32(Request.QueryString["UniqueID"].ToString());
            TableName = Request.QueryString["TableName"].ToString();
            distId = Request.QueryString["DistributorId"];
            // Every "ZZZZZ" in the supplier code becomes "&", so "AZZZZZB" turns into "A&B".
            suppCode = (Request.QueryString["SupplierCode"]).Replace("ZZZZZ", "&");
            suppName = Request.QueryString["SupplierName"];
            liscType = Request.QueryString["LicenceType"];
            liscNo = Request.QueryString["LicenceNo"];
            suppId = Request.QueryString["SupplierId"];
            area = Request.QueryString["Area"];  
            // Rebuilt on each request; btUpdate_Click puts this text in front of the after values
            // in the audit entry.
            Session["valuesBeforeOperation"]="BEFORE CHANGES IN SUPPLIERLINK Record with Distributorid=" + distId + ", Code=" + suppCode + ", SupplierName=" + suppName + ", SupplierId=" + suppId;                     

            // Only on first load, so postbacks keep the user's edits and drop-down choice.
            if (!IsPostBack)
            {
                txtCode.Text = suppCode;
                txtName.Text = suppName;
                txtArea.Text = area;
                txtLicenceNo.Text = liscNo;
                txtLicenceType.Text = liscType;
                strSql = "Select suppliermaster.id,usermaster.name as Details from SupplierMaster,usermaster where usermaster.id=suppliermaster.userid order by usermaster.name";
                DataSet objds = link.FillDropDown(connectionString, "SupplierMaster", strSql);
                cmbSupplierName.DataSource = objds.Tables["SupplierMaster"];
                cmbSupplierName.DataTextField = "Details";
                cmbSupplierName.DataValueField = "id";
                cmbSupplierName.DataBind();
                // Placeholder at index 0; the button handlers treat SelectedIndex 0 as "no
                // supplier chosen".
                cmbSupplierName.Items.Insert(0, "Select Supplier");
                if (suppId != null && suppId != "")
                {
                    cmbSupplierName.SelectedValue = suppId;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewSuppLink ASPX.CS, Page_Load event", ex.ToString());
        }
    }

    protected void btCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void Close()
    {
        string strJScript;
        strJScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strJScript);
    }
    protected void btUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            // Holds the SupplierId query value, the supplier linked before this change, and goes
            // to Update as OldTargetId; it is separate from the distId field.
            string distID = Request.QueryString["SupplierId"];
            // The hidden field takes priority over the drop-down; if neither gives a supplier,
            // nothing is updated but the opener is still refreshed and the popup closed.
            if (hdfSupplierid.Value != "")
            {
                string suppId = hdfSupplierid.Value;
                string licNo = txtLicenceNo.Text;
                string licType = txtLicenceType.Text;
                // suppName comes from the query string, so it is replaced by the text box only
                // when it is empty; a null value is not equal to "" and stays null.
                if (suppName == "")
                {
                    suppName = txtName.Text;
                }
                Update(distId, suppCode, suppId, suppName, licNo, licType, connectionString, distID);

                // This branch records txtSupplier.Text as the name, while the drop-down branch
                // records suppName.
                valuesAfterOperation = Session["valuesBeforeOperation"] + " AFTER updated Record From Distributorid=" + distId + ",Code=" + suppCode + ",SupplierName=" + txtSupplier.Text + ",SupplierId=" + suppId;
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));


            }
            else if (cmbSupplierName.SelectedIndex != 0)
            {
                string suppId = cmbSupplierName.SelectedValue;
                string licNo = txtLicenceNo.Text;
                string licType = txtLicenceType.Text;
                if (suppName == "")
                {
                    suppName = txtName.Text;
                }
                Update(distId, suppCode, suppId, suppName, licNo, licType, connectionString, distID);

                valuesAfterOperation = Session["valuesBeforeOperation"] + " AFTER Distributorid=" + distId + ", Code=" + suppCode + ", SupplierName=" + suppName + ", SupplierId=" + suppId;
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));



            }
            // Clicks btnSelectedRecord on the opener page so it reloads, then closes this window.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewSuppLink ASPX.CS, btUpdate_Click event", ex.ToString());
        }
    }

    /// <summary>
    /// Adds one positional "?" parameter per value, in order; ODBC binds by position, so the order
    /// must match the placeholders in the SQL, and a null value is sent as an empty string.
    /// </summary>
    private static void AddParameters(OdbcCommand command, params object[] values)
    {
        foreach (object value in values)
        {
            command.Parameters.AddWithValue("?", value ?? string.Empty);
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a SQL literal, for example O'Neil becomes
    /// O''Neil; null becomes an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return (value ?? string.Empty).Replace("'", "''");
    }

    /// <summary>
    /// Works in three phases. First, in one transaction, it inserts the link row or retargets it.
    /// Second, in another transaction, it moves linkable unlinked purchases. Third, without a
    /// transaction, it sets supplierid on purchases.
    /// </summary>
    public void Update(string distId, string suppCode, string suppId, string suppName, string licNo, string licTyp, string connectionString, string OldTargetId)
    {
        string strSql = "";
        strSql = "select count(*) from supplierlink where code=? and distributorid=?";
        OdbcTransaction transaction = null;
        OdbcCommand dCmd;
        OdbcConnection dConn;
        int cnt;
        dConn = new OdbcConnection(connectionString);
        try
        {
            OdbcConnection dCon;
            OdbcDataAdapter dAdapter;
            DataSet dsSup;
            string suppCode_Link, compName_Link, availability, str;
            string priVno, priVdate, priIno, priVtype;
            object[] sqlParams;

            // These session entries record the last step reached, so a logged failure can be
            // traced to a point in this method.
            Context.Session["ErrorLocation"] = "AddLink Class, Update Function";
            Context.Session["ErrorPosition"] = "Before OdbcConnection";
            dConn.Open();
            Context.Session["ErrorPosition"] = "After OdbcConnection";
            transaction = dConn.BeginTransaction(IsolationLevel.ReadUncommitted);
            Context.Session["ErrorPosition"] = "After BeginTransaction";
            dCmd = new OdbcCommand(strSql, dConn, transaction);
            AddParameters(dCmd, suppCode, distId);
            // The cast requires the driver to return count(*) as Int32.
            cnt = (int)dCmd.ExecuteScalar();
            Context.Session["ErrorPosition"] = "After ExecuteScalar";
            try
            {                
                    // No existing link for this code and distributor, so a new row is inserted
                    // with both dates taken from the server clock.
                    if (cnt == 0)
                    {
                        strSql = "Insert into Supplierlink (code,distributorid,name,InsertedDate,LastEditDate,targetid) values(?,?,?,GetDate(),GetDate(),?)";
                        sqlParams = new object[] { suppCode, distId, suppName, suppId };
                    }
                    else
                    {
                        strSql = "update supplierlink set TargetId=? where code =? and distributorid=?";
                        sqlParams = new object[] { suppId, suppCode, distId };

                        // For SUPPLIERLINK in any case, the row named by UniqueID is updated
                        // instead; it also keeps the previous target in OldTargetId, marks the
                        // link as updated and records the login id. Exact-case SUPPLIERLOG updates
                        // the customerlog row with that id, and any other TableName keeps the
                        // code-and-distributor update.
                        if (TableName.ToUpper() == "SUPPLIERLINK")
                        {
                            strSql = "update SUPPLIERLINK set TargetId=?,OldTargetId=?,IsLinkUpdated='true',UserId=?, LastEditDate=getdate() where ID = " + UniqueID + "";
                            sqlParams = new object[] { suppId, OldTargetId, strLoginId };
                        }
                        else if (TableName == "SUPPLIERLOG")
                        {
                            strSql = "update customerlog set TargetId=?,IsLinkUpdated='true',UserId=?,  LastEditDate=getdate() where ID = " + UniqueID + "";
                            sqlParams = new object[] { suppId, strLoginId };
                        }
                    }
                    dCmd = new OdbcCommand(strSql, dConn, transaction);
                    AddParameters(dCmd, sqlParams);
                    dCmd.ExecuteNonQuery();
                    Context.Session["ErrorPosition"] = "After ExecuteScalar For Insert SupplierLink";
                    transaction.Commit();
                
            }
            catch (OdbcException e)
            {
                exp.WriteToLog("NewSuppLink.aspx.cs, Update Function", e.Message.ToString());
                transaction.Rollback();
            }
            // A fresh transaction on the same connection, so all purchase inserts and deletes
            // commit or roll back together.
            transaction = dConn.BeginTransaction(IsolationLevel.ReadUncommitted);
            // A second connection used only to read unlinked purchases outside the transaction.
            dCon = new OdbcConnection(connectionString);
            dCon.Open();
            Context.Session["ErrorPosition"] = "After OdbcConnection Conn1";
            strSql = "select * from unlinkedpurchases where distributorid=? and supplierCode=?";
            dAdapter = new OdbcDataAdapter(strSql, dCon);
            AddParameters(dAdapter.SelectCommand, distId, suppCode);
            dsSup = new DataSet();
            // A timeout of 0 means the read has no time limit.
            dAdapter.SelectCommand.CommandTimeout = 0;
            dAdapter.Fill(dsSup, "UnlinkedPurchases");
            Context.Session["ErrorPosition"] = "After Filling DataSet For UnlinkedPurchases";
            foreach (System.Data.DataRow dr in dsSup.Tables["UnlinkedPurchases"].Rows)
            {
                suppCode_Link = dr[3].ToString();
                compName_Link = dr[4].ToString();
                availability = link.fnCheckAvailability(connectionString, "SupplierLink", distId, suppCode_Link, compName_Link);
                // An empty result means no link matches this row, so it stays in
                // unlinkedpurchases.
                if (availability != "")
                {
                    // The first 15 characters become the item number. If the result is longer than
                    // 15, characters 15 through 29 become the voucher number; otherwise the first
                    // 15 are reused, so a 15-character result gives the same value for both.
                    priIno = availability.Substring(0, 15);
                    if (availability.Length > 15)
                    {
                        priVno = availability.Substring(15, 15);
                    }
                    else
                    {
                        priVno = availability.Substring(0, 15);
                    }
                    priVtype = dr[2].ToString();
                    priVdate = link.Change(dr[2].ToString());
                    str = link.Change(dr[8].ToString());
                    Context.Session["ErrorPosition"] = "Before Insert Purchases";
                    // The eleven values are positional and must follow the column order of
                    // purchases.
                    strSql = "insert into purchases values(?,?,?,?,?,?,?,?,?,?,?)";
                    dCmd = new OdbcCommand(strSql, dConn, transaction);
                    AddParameters(dCmd, dr[0].ToString(), dr[1].ToString(), priVdate, priIno, priVno, dr[5].ToString(), dr[6].ToString(), dr[7].ToString(), str, suppCode_Link, compName_Link);
                    dCmd.ExecuteNonQuery();
                    Context.Session["ErrorPosition"] = "After Insert Purchases";
                    // Removes the moved row by matching ten of its columns, using the same
                    // converted voucher and bill dates that were inserted.
                    strSql = "delete unlinkedpurchases where distributorid=? and voucherNumber=? and VoucherDate=? and SupplierCode=? and ItemCode=? and PurchaseQuantity=? and FreeQuantity=? and BillNumber=? and BillDate=? and BottlePerCase=?";
                    dCmd = new OdbcCommand(strSql, dConn, transaction);
                    AddParameters(dCmd, dr[0].ToString(), dr[1].ToString(), priVdate, dr[3].ToString(), dr[4].ToString(), dr[5].ToString(), dr[6].ToString(), dr[7].ToString(), str, dr[9].ToString());
                    dCmd.ExecuteNonQuery();
                    Context.Session["ErrorPosition"] = "After Delete unlinkedpurchases";
                }
            }
            transaction.Commit();
        }
        catch (OdbcException e)
        {
            // Non-ODBC exceptions are not caught here and reach the caller's catch. If Open
            // failed, transaction is still null, so Rollback throws and the inner catch absorbs
            // it.
            exp.WriteToLog("NewSuppLink Class, Update Function", e.Message.ToString());
            string output;
            output = e.Message.ToString();
            try
            {
                transaction.Rollback();
            }
            catch (Exception ee)
            {
                Context.Session["ErrorPosition"] = "Try Catch RolBack";
                exp.WriteToLog("AddLink Class, Update Function", e.Message.ToString());
                output = ee.Message.ToString();
            }
        }
        finally
        { if (dConn.State == ConnectionState.Open) { dConn.Close(); } }

        try
        {
            // Built as literal text with quotes escaped, rather than as parameters, because it is
            // passed to link.FindCode as a string.
            strSql = "select count(*) from purchases where suppliercode='" + EscapeSql(suppCode) + "' and distributorid ='" + EscapeSql(distId) + "'";
            cnt = link.FindCode(connectionString, strSql);
            if(cnt!=0)
            {
                Context.Session["ErrorPosition"] = "Before ExecuteNonQuery Insert For Purchases";
                // Runs without a transaction and sets supplierid on every purchase with this code
                // and distributor, including rows just moved.
                strSql = "update purchases set supplierid=? where suppliercode=? and distributorid =?";
                dConn.Open();
                dCmd = new OdbcCommand(strSql, dConn);
                AddParameters(dCmd, suppId, suppCode, distId);
                dCmd.ExecuteNonQuery();
                Context.Session["ErrorPosition"] = "After ExecuteNonQuery Insert For Purchases";
            }
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("AddLink Class, Update Function", e.Message.ToString());
        }
        finally
        { if (dConn.State == ConnectionState.Open) { dConn.Close(); } }
    }

    protected void btDelete_Click(object sender, EventArgs e)
    {
        try
        {
            // Deletes by the code in the text box only when a supplier is selected; the popup
            // closes and the opener reloads either way.
            if (cmbSupplierName.SelectedIndex != 0)
            {
                link.Delete(connectionString, distId, txtCode.Text);
            }
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NewSuppLink ASPX.CS, btDelete_Click event", ex.ToString());
        }
    }
    protected override void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        // Handlers are attached by InitializeComponent before base.OnInit runs.
        base.OnInit(e);
    }
    
    private void InitializeComponent()
    {    
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    protected void btUpdate_Click1(object sender, EventArgs e)
    {

    }
}
