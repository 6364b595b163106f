/*
 * Relinks a distributor's supplier code to a supplier from the master list, then moves that
 * distributor's pending unlinked purchases into purchases. Page_Load first checks the
 * ISPOSTLINKRUNNING setting and, when it is TRUE, disables update and delete and stops. Otherwise
 * it takes the link fields from the query string, or reloads them from SupplierLink or SupplierLOG
 * when a UniqueID is given, saves a "before" audit text in session and, on the first request,
 * fills the text boxes and the supplier drop-down. The update handler picks the new supplier from
 * a hidden field or the drop-down, calls Update and writes an audit entry; delete calls the link
 * helper. Because the fields are rebuilt in every Page_Load, the click handlers rely on Page_Load
 * having run earlier in the same request.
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
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class NewSuppLink : System.Web.UI.Page
{
   
    Export Exp = new Export();
    GenClass genObj = new GenClass();
    /// <summary>
    /// Set only when a UniqueID is passed; Update uses it to choose which table to change, and when
    /// it matches neither SUPPLIERLINK nor SUPPLIERLOG the existing-link branch runs the count
    /// query again, so nothing is changed.
    /// </summary>
    string TableName = string.Empty;

    string strLoginId = string.Empty;

    string valuesBeforeOperation = string.Empty;
    /// <summary>
    /// Built in btUpdate_Click by appending the new values to the session's "before" text, then
    /// written to the audit log.
    /// </summary>
    string valuesAfterOperation = string.Empty;

    /// <summary>
    /// Per-request state: filled from the query string, then overwritten by the database row when a
    /// UniqueID is given, and read by the click handlers later in the same request.
    /// </summary>
    string distId;
    string suppCode;
    string suppName;
    string liscType;
    string liscNo;
    string suppId;
    string area;
    string connectionString;
    /// <summary>
    /// Stays 0 when no UniqueID is passed; it is concatenated into the ID condition of the reload
    /// queries and of the update statements.
    /// </summary>
    int UniqueID;
    /// <summary>
    /// Used only to read the existing link row in Page_Load; Update opens its own connections.
    /// </summary>
    OdbcConnection con;
    Addlink link = new Addlink();
    AreaTree areaObj = new AreaTree();

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            con = new OdbcConnection();
            con.ConnectionString = connectionString;
           

            strLoginId = (string)(Session["LoginId"]);

            #region
            string objvalue;
            string strsql = "";
            strsql = "select name from dbo.Settings where id='ISPOSTLINKRUNNING'";

            objvalue = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strsql);
            string strmsg = string.Empty;
            // Compared after ToUpper, so "true" in any letter case blocks changes.
            if (objvalue.ToUpper() == "TRUE")
            {

                btUpdate.Enabled = false;
                btDelete.Enabled = false;
                errLbl.Text = "Changing Link not allowed, PostLink is Running";
                // Returning here also skips filling the fields and the drop-down, so while the
                // flag is set the page shows only the message.
                return;
            }
            #endregion

            distId = Request.QueryString["DistributorId"];
            suppCode = Request.QueryString["SupplierCode"];
            suppName = Request.QueryString["SupplierName"];
            liscType = Request.QueryString["LicenceType"];
            liscNo = Request.QueryString["LicenceNo"];
            suppId = Request.QueryString["SupplierId"];
            area = Request.QueryString["Area"];
            aceCname.ContextKey = "";             


            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            // When UniqueID is present, the values read from the query string above are replaced
            // by the stored row.
            if (Request.QueryString["UniqueID"] != null && !string.IsNullOrEmpty(Request.QueryString["UniqueID"].ToString()))
            {
                UniqueID = Convert.ToInt32(Request.QueryString["UniqueID"].ToString());
                TableName = Request.QueryString["TableName"].ToString();
                
                con.Open();
                OdbcCommand cmd = new OdbcCommand();
                OdbcDataReader dr = null;
                cmd.Connection = con;

                // SupplierLink rows have no end date, so ToDate is selected as a null; SupplierLOG
                // stores the licence number as LicenceNumber, hence the different column name read
                // below.
                if (TableName.ToUpper()== "SUPPLIERLINK")
                {
                    cmd.CommandText = "SELECT pdistributor.DistributorId, SupplierLink.Code, SupplierLink.Name, SupplierLink.LicenceType, SupplierLink.LicenceNo, SupplierLink.TargetId, PSupplier.Area, PSupplier.AREAID,SupplierLink.Pincode, SupplierLink.Address,InsertDate as FromDate, cast(Null as varchar(20)) as ToDate, HasSales,IsLinkUpdated,SupplierLink.UserId,SupplierLink.LastEditDate FROM  pSupplier, SupplierLink, pdistributor WHERE pSupplier.Supplierid=SupplierLink.targetid and SupplierLink.distributorid=pdistributor.distributorid and SupplierLink.ID = " + UniqueID;
                   

                    dr = cmd.ExecuteReader();

                    // If no row matches, the query-string values remain in use.
                    if (dr.Read())
                    {
                        distId = dr["DistributorId"].ToString();
                        suppCode = dr["Code"].ToString();
                        suppName = dr["Name"].ToString();
                        liscType = dr["LicenceType"].ToString();
                        liscNo = dr["LicenceNo"].ToString();
                        suppId = dr["TargetId"].ToString();
                        area = dr["Area"].ToString();

                    }
                }
                else
                {
                    cmd.CommandText = "SELECT pdistributor.DistributorId, SupplierLOG.Code, SupplierLOG.Name, SupplierLOG.LicenceType, SupplierLOG.LicenceNumber, SupplierLOG.TargetId, PSupplier.Area, PSupplier.AREAID,SupplierLOG.Pincode, SupplierLOG.Address,FromDate, ToDate, HasSales,IsLinkUpdated,SupplierLOG.UserId,SupplierLOG.LastEditDate FROM  pSupplier, SupplierLOG, pdistributor WHERE pSupplier.Supplierid=SupplierLOG.targetid and SupplierLOG.distributorid=pdistributor.distributorid and SupplierLOG.ID = " + UniqueID;                    

                    dr = cmd.ExecuteReader();

                    if (dr.Read())
                    {
                        distId = dr["DistributorId"].ToString();
                        suppCode = dr["Code"].ToString();
                        suppName = dr["Name"].ToString();
                        liscType = dr["LicenceType"].ToString();
                        liscNo = dr["LicenceNumber"].ToString();
                        suppId = dr["TargetId"].ToString();
                        area = dr["Area"].ToString();
                    }
                }


            }

            // Recomputed on every request, including postbacks, so btUpdate_Click can prefix it to
            // the after-values in the audit entry.
            Session["valuesBeforeOperation"] = "BEFORE CHANGES IN SUPPLIERLINK Record with Distributorid=" + distId + ", Code=" + suppCode + ", SupplierName=" + suppName + ", SupplierId=" + suppId;


            if (!IsPostBack)
            {



                txtCode.Text = suppCode;
                txtName.Text = suppName;

                txtArea.Text = area;
                txtLicenceNo.Text = liscNo;
                txtLicenceType.Text = liscType;
                string sSql = string.Empty;

                // The drop-down lists supplier master ids, showing the linked user's name as the
                // text.
                sSql = "Select suppliermaster.id,usermaster.name as Details from SupplierMaster,usermaster where usermaster.id=suppliermaster.userid order by usermaster.name";
                
                DataSet dsRet = link.FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "SupplierMaster", sSql);                

                cmbSupplierName.DataSource = dsRet.Tables["SupplierMaster"];
                cmbSupplierName.DataTextField = "Details";
                cmbSupplierName.DataValueField = "id";
                cmbSupplierName.DataBind();
                // The placeholder takes index 0, which both click handlers treat as no supplier
                // chosen.
                cmbSupplierName.Items.Insert(0, "Select Supplier");

                if (suppId != null && suppId != "")
                {
                    // Setting SelectedValue throws if suppId is not among the listed ids; the
                    // catch below then logs it.
                    cmbSupplierName.SelectedValue = suppId;                
                }               
            }

        }
        catch (Exception ex)
        {
             Exp.WriteToLog("NewSuppLink ASPX.CS, Page_Load event", ex.ToString());
        }
    }

    private void btCancel_Click(object sender, System.EventArgs e)
    {
        Close();
    }

    private void Close()
    {
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }

    /// <summary>
    /// The hidden field takes precedence over the drop-down; if the hidden field is empty and the
    /// drop-down still shows the placeholder, nothing is updated, yet the opener is still refreshed
    /// and the popup closed.
    /// </summary>
    private void btUpdate_Click(object sender, System.EventArgs e)
    {

        try
        {
          
            // The supplier id from the query string is the target before this change; Update
            // records it as OldTargetId when the row is in SupplierLink.
            string oldSuppId = Request.QueryString["SupplierId"];

            if (hdfSupplierid.Value != "")
            {
                suppId = hdfSupplierid.Value;

                liscNo = txtLicenceNo.Text;
                liscType = txtLicenceType.Text;
                // Falls back to the name typed in the form only when no name came from the query
                // string or the stored row.
                if (suppName == "")
                {
                    suppName = txtName.Text;
                }

                Update(distId, suppCode, suppId, suppName, liscNo, liscType, connectionString, oldSuppId);

                // This branch records txtSupplier.Text as the supplier name, while the drop-down
                // branch records suppName.
                valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER updated Record From Distributorid=" + distId + ",Code=" + suppCode + ",SupplierName=" + txtSupplier.Text + ",SupplierId=" + suppId;
                // The timestamp is formatted down to milliseconds, e.g. 2000-01-31 14:05:09.123.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, Convert.ToString(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")));
               

            }
            else if (cmbSupplierName.SelectedIndex != 0)
            {
                suppId = cmbSupplierName.SelectedValue;

                liscNo = txtLicenceNo.Text;
                liscType = txtLicenceType.Text;
                if (suppName == "")
                {
                    suppName = txtName.Text;
                }

                Update(distId, suppCode, suppId, suppName, liscNo, liscType, connectionString, oldSuppId);
                valuesAfterOperation = (string)Session["valuesBeforeOperation"] + " AFTER Distributorid=" + distId + ", Code=" + suppCode + ", SupplierName=" + suppName + ", SupplierId=" + suppId;
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, Convert.ToString(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")));
            }

            // Runs after either branch, or after neither: it clicks the opener's btnSelectedRecord
            // to reload its list, then closes this window.
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");

        }
        catch (Exception ex)
        {
             Exp.WriteToLog("NewSuppLink ASPX.CS, btUpdate_Click event", ex.ToString());
        }

    }

    /// <summary>
    /// Placeholders are positional, so values must follow the order of the ? markers; each value is
    /// passed as a string.
    /// </summary>
    private static void AddParameters(OdbcCommand cmd, params object[] values)
    {
        foreach (object value in values)
        {
            cmd.Parameters.AddWithValue("@p" + cmd.Parameters.Count, Convert.ToString(value));
        }
    }

    /// <summary>
    /// Works in three phases. First, inside one transaction, it counts supplierlink rows for the
    /// code and distributor and inserts a new link if there are none, or otherwise updates the row
    /// given by UniqueID. Next, in a second transaction, it copies each resolvable unlinked
    /// purchase into purchases and deletes its unlinked row. Last, after the connection is closed
    /// and reopened, it points existing purchases for that supplier code at the new supplier id,
    /// without a transaction.
    /// </summary>
    public void Update(string distId, string suppCode, string suppId, string suppName, string licNo, string licTyp, string connectionString, string OldTargetId)
    {
        string name="";
        OdbcTransaction odbctrans = null;
        OdbcCommand odbccmd;

        string strCheck = "select count(*) from supplierlink where code=? and distributorid=?";
        object[] parameters = new object[] { suppCode, distId };

        int retVal;

        OdbcConnection conn = null;
        conn = new OdbcConnection(connectionString);
        try
        {

            // These session entries record how far the method got, so a logged failure can be
            // matched to its last completed step.
            HttpContext.Current.Session["ErrorLocation"] = "AddLink Class, Update Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            odbctrans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";

            odbccmd = new OdbcCommand(strCheck, conn, odbctrans);
            AddParameters(odbccmd, parameters);
            // A count of 0 means the distributor has no link for this code yet, so an insert is
            // built; any other count leads to an update of the row given by UniqueID.
            retVal = Convert.ToInt32(odbccmd.ExecuteScalar());
            HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar";


            // A database error here rolls back only the link change; the method still goes on to
            // move the unlinked purchases.
            try
            {
                if (retVal == 0)
                {
                    strCheck = "Insert into Supplierlink (code,distributorid,name,InsertedDate,LastEditDate,targetid) values(?,?,?,GetDate(),GetDate(),?)";
                    parameters = new object[] { suppCode, distId, suppName, suppId };
                }
                else
                {
                    if (TableName.ToUpper() == "SUPPLIERLINK")
                    {
                        // OldTargetId keeps the supplier the link pointed to before, and
                        // IsLinkUpdated marks the row as changed by this screen.
                        strCheck = "update SUPPLIERLINK set TargetId=?,OldTargetId=?,IsLinkUpdated='true',UserId=?, LastEditDate=getdate() where ID = " + UniqueID;
                        parameters = new object[] { suppId, OldTargetId, strLoginId };
                    }
                    else if (TableName.ToUpper() == "SUPPLIERLOG")
                    {
                        strCheck = "update SUPPLIERLOG set TargetId=?,IsLinkUpdated='true',UserId=?, LastEditDate=getdate() where ID = " + UniqueID;
                        parameters = new object[] { suppId, strLoginId };
                    }
                }

                odbccmd = new OdbcCommand(strCheck, conn, odbctrans);
                AddParameters(odbccmd, parameters);
                odbccmd.ExecuteNonQuery();

                HttpContext.Current.Session["ErrorPosition"] = "After ExecuteScalar For Insert SupplierLink";
                odbctrans.Commit();


            }
            catch (OdbcException ex)
            {
                Exp.WriteToLog("NewSuppLink.aspx.cs, Update Function", ex.Message.ToString());
                odbctrans.Rollback();
            }

            // The second transaction reuses the same open connection and starts whether the first
            // one committed or rolled back.
            odbctrans = conn.BeginTransaction(IsolationLevel.ReadUncommitted);

            // Unlinked purchases are read on a separate connection, outside the transaction that
            // inserts and deletes them.
            OdbcConnection conn1 = new OdbcConnection(connectionString);
            conn1.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection Conn1";
            strCheck = "select * from unlinkedpurchases where distributorid=? and supplierCode=?";
            OdbcDataAdapter odbcdAdapetr = new OdbcDataAdapter(strCheck, conn1);
            AddParameters(odbcdAdapetr.SelectCommand, distId, suppCode);
            DataSet ds = new DataSet();
            odbcdAdapetr.SelectCommand.CommandTimeout = 0;
            odbcdAdapetr.Fill(ds, "UnlinkedPurchases");

            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet For UnlinkedPurchases";
            // Columns are used by position; from the delete below they are distributor id, voucher
            // number, voucher date, supplier code, item code, purchase quantity, free quantity,
            // bill number, bill date and bottles per case (0 to 9).
            foreach (DataRow dr in ds.Tables["UnlinkedPurchases"].Rows)
            {
                
                // After the loop, name still holds the supplier code of the last unlinked row, and
                // the final phase uses it; with no rows it stays empty.
                name = dr[3].ToString();

                string targetName = dr[4].ToString();

                // A non-empty result is treated as fixed-width: the first 15 characters are the
                // product id and, when the result is longer, characters 15 to 29 are the stock
                // value; a 15-character result supplies both values from the same text.
                string fnCheck = link.fnCheckAvailability(connectionString, "SupplierLink", distId, name, targetName);
                if (fnCheck != "")
                {
                    string prdId = fnCheck.Substring(0, 15);
                    string pstock;
                    if (fnCheck.Length > 15)
                    {
                        pstock = fnCheck.Substring(15, 15);
                    }
                    else
                    {
                        pstock = fnCheck.Substring(0, 15);
                    }
                    // Both dates pass through link.Change before use, so the delete below matches
                    // on the same converted values that were inserted.
                    string VDate = link.Change(dr[2].ToString());
                    string BillDate = link.Change(dr[8].ToString());

                    HttpContext.Current.Session["ErrorPosition"] = "Before Insert Purchases";
                    
                    // Without a column list, the eleven values must follow the column order of the
                    // purchases table.
                    strCheck = "insert into purchases values(?,?,?,?,?,?,?,?,?,?,?)";
                    odbccmd = new OdbcCommand(strCheck, conn, odbctrans);
                    AddParameters(odbccmd, dr[0].ToString(), dr[1].ToString(), VDate, prdId, pstock, dr[5].ToString(), dr[6].ToString(), dr[7].ToString(), BillDate, name, targetName);
                    odbccmd.ExecuteNonQuery();
                    HttpContext.Current.Session["ErrorPosition"] = "After Insert Purchases";

                    // Matching on all ten columns removes only the row just copied, together with
                    // any exact duplicates of it.
                    strCheck = "delete unlinkedpurchases where distributorid=? and voucherNumber=? and VoucherDate=? and SupplierCode=? and ItemCode=? and PurchaseQuantity=? and FreeQuantity=? and BillNumber=? and BillDate=? and BottlePerCase=?";
                    odbccmd = new OdbcCommand(strCheck, conn, odbctrans);
                    AddParameters(odbccmd, dr[0].ToString(), dr[1].ToString(), VDate, dr[3].ToString(), dr[4].ToString(), dr[5].ToString(), dr[6].ToString(), dr[7].ToString(), BillDate, dr[9].ToString());
                    odbccmd.ExecuteNonQuery();
                    HttpContext.Current.Session["ErrorPosition"] = "After Delete unlinkedpurchases";
                }

            }
           
            // All copied purchases and their deletions are committed together.
            odbctrans.Commit();

        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are caught here; a failing rollback is logged rather than thrown.
            Exp.WriteToLog("NewSuppLink Class, Update Function", ex.Message.ToString());
            try
            {
                odbctrans.Rollback();
            }
            catch (Exception rollerr)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Try Catch RolBack";
                Exp.WriteToLog("AddLink Class, Update Function", ex.Message.ToString());

            }            
        }
        finally
        {
            // Closing here lets the final phase reopen the same connection object without a
            // transaction.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

              try
              {
                  // Runs outside any transaction: when purchases exist for the supplier code kept
                  // in name and this distributor, they are all given the new supplier id.
                  strCheck = "select count(*) from purchases where suppliercode=? and distributorid =?";
                  conn.Open();
                  odbccmd = new OdbcCommand(strCheck, conn);
                  AddParameters(odbccmd, name, distId);
                  retVal = Convert.ToInt32(odbccmd.ExecuteScalar());

                  if (retVal != 0)
                  {
                      HttpContext.Current.Session["ErrorPosition"] = "Before ExecuteNonQuery Insert For Purchases";

                      strCheck = "update purchases set supplierid=? where suppliercode=? and distributorid =?";
                      odbccmd = new OdbcCommand(strCheck, conn);
                      AddParameters(odbccmd, suppId, name, distId);
                      odbccmd.ExecuteNonQuery();

                      HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery Insert For Purchases";
                  }
              }
              catch (OdbcException ex)
              {
                  Exp.WriteToLog("AddLink Class, Update Function", ex.Message.ToString());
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
    /// Calls the link helper's Delete only when a real supplier is selected, using the code shown
    /// in txtCode; the opener is refreshed and the popup closed either way.
    /// </summary>
    private void btDelete_Click(object sender, System.EventArgs e)
    {

        try
        {

                if (cmbSupplierName.SelectedIndex != 0)
                {
                    link.Delete(connectionString, distId, txtCode.Text);
                }

                Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
        catch (Exception ex)
        {
             Exp.WriteToLog("NewSuppLink ASPX.CS, btDelete_Click event", ex.ToString());
        }

    }

    /// <summary>
    /// The handlers are private and attached in InitializeComponent, so they must be wired here
    /// before base.OnInit runs and the page lifecycle continues.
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
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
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
