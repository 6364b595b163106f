/*
 * Lets a distributor user attach hospital, surgeon, sales representative, surgery date, remark and
 * batch numbers to sales vouchers, either in a grid or through an Excel workbook that is exported
 * and later uploaded. Page_Load resolves the distributor and its area level into the session, then
 * binds the grid with BindData (vouchers without details) or BindExistingData (vouchers that
 * already have them). Save and update walk the grid rows and write SALESADDITIONALDETAILS and
 * SALESADDITIONALBATCHDETAILS, taking batch rows from Session["batchDetailsdt"]; an update logs,
 * deletes and re-inserts. Export fills a protected workbook with hidden lookup lists, VLOOKUP
 * formulas and an MD5 marker. Import reads the workbook back over OLE DB, checks the marker,
 * splits voucher rows from item rows and sends them to stored procedures. Session keys
 * DistributorId and strAreaLevelName are set on the first load and read by later postbacks.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Configuration;
using OleDbExcel; // the OLE DB Excel providers' stand-in (stubs/OleDbExcel): Mono's System.Data.OleDb is not implemented
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

public partial class SalesAdditionalDetails : System.Web.UI.Page
{
    const string _letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    /// <summary>
    /// Helper used for FillCombo when the lookup DataSets are built, and for SaveAsExcel before an
    /// uploaded workbook is read.
    /// </summary>
    GenClass dmGen = new GenClass();
    Linking link = new Linking();
    /// <summary>
    /// Used to write failures of the Excel import to the log.
    /// </summary>
    Export exp = new Export();
    SqlConnection con = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"]);
    /// <summary>
    /// Shared SQL text buffer; every query method resets it and rebuilds it, so its value only
    /// means something within one method call.
    /// </summary>
    string query = string.Empty;
    string strUserId = string.Empty;
    string strAreaId = string.Empty;
    string distributorId = string.Empty;
    /// <summary>
    /// The four hospital settings are read on each request. Each group value is used as a
    /// column-name prefix and each subgroup value as the body of an IN list, so a group value G
    /// with subgroup list 3,7 produces the condition Gid in (3,7). If either value of a pair is
    /// empty, that filter is turned off.
    /// </summary>
    string HospitalCustGroupId = string.Empty;
    string HospitalCustSubgroupId = string.Empty;
    string HospitalItemGroupId = string.Empty;
    string HospitalItemSubgroupId = string.Empty;
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Level name and id of the distributor's area, resolved on the first load;
    /// GetSalesRepresentive also overwrites strAreaLevelId.
    /// </summary>
    string strAreaLevelName = string.Empty;
    string strAreaLevelId = string.Empty;    
    #region PageEvents

    protected void Page_Load(object sender, System.EventArgs e)
    {
        string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string strSqlConnection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        // The session values are cast, so a missing entry yields null rather than an exception.
        strUserId = (String)Session["UserId"];
        strAreaId = (String)Session["UserAreaID"];
        // Settings are loaded before the postback check so that click handlers, which run after
        // Page_Load, see the same filters as the first load did.
        HospitalCustGroupId = getSettings("HOSPITALCUSTOMERGROUPID");
        HospitalCustSubgroupId = getSettings("HOSPITALCUSTOMERSUBGROUPID");
        HospitalItemGroupId = getSettings("HOSPITALITEMGROUPID");
        HospitalItemSubgroupId = getSettings("HOSPITALITEMSUBGROUPID");
        // Button visibility follows the checkbox on every request; a click handler that runs
        // afterwards may switch it again.
        if (chkExistingrecord.Checked == true)
        {
            btnSaveAdditionalDetails.Visible = false;
            btnUpdateRecord.Visible = true;
        }
        else
        {
            btnUpdateRecord.Visible = false;
            btnSaveAdditionalDetails.Visible = true;
        }

        // Lookup data and the first grid binding are built only on the first request; postbacks
        // rely on values already held in session and view state.
        if (!Page.IsPostBack)
        {
            try
            {
                query = string.Empty;
                // ExecuteScalar gives null when the user has no distributor row, and
                // Convert.ToString turns that null into an empty string, which is what gets stored
                // in session.
                query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
                using (SqlConnection cnn = new SqlConnection(strSqlConnection))
                {
                    cnn.Open();
                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                        distributorId = Convert.ToString(cmd.ExecuteScalar());
                        Session["DistributorId"] = distributorId.ToString();
                    }

                    // The settings row pdistributorstate holds a sequence number; the level name
                    // found for it names the area column used by the next query.
                    query = "select levelname from arealevelsequence where SeqNo = (select name from settings where id ='pdistributorstate')";
                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = CommandType.Text;
                        strAreaLevelName = Convert.ToString(cmd.ExecuteScalar());
                        Session["strAreaLevelName"] = strAreaLevelName;
                    }

                    // The level name is concatenated into the column name, so a level name L
                    // selects column LID. The name is also kept in session because
                    // BindExistingData runs on later postbacks.
                    query = "select " + strAreaLevelName + "ID from pdistributor where userid=@UserId";
                    using (SqlCommand cmd = new SqlCommand(query, cnn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@UserId", strUserId);
                        strAreaLevelId = Convert.ToString(cmd.ExecuteScalar());
                        Session["strAreaLevelId"] = strAreaLevelId;
                    }
                    cnn.Close();
                }
                // The lookup sets are built only while none of the three session entries exists.
                // As a result they are queried once per session, not on each first load.
                if(Session["dsSurgeon"] == null && Session["dsSalesRep"] == null && Session["dsHospital"] == null)
                {
                    query = string.Empty;
                    // areaparentid is matched as a substring, so every type 2 user whose area has
                    // the distributor's level id anywhere in its parent list is included.
                    query = "select Id,Name from usermaster where type='2' and areaid in (select areaid from areaparentlist where areaparentid like '%" + strAreaLevelId + "%') Order by Name";
                    DataSet dsSalesRepName = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsSalesRep"] = dsSalesRepName;

                    query = string.Empty;
                    // The hospital list shows party and ERP code joined by a hyphen. The settings
                    // filter narrows it to the hospital group when both settings are set.
                    query = "select customerid as ID, party+'-'+ERPCode as party from pcustomer  ";
                    if (HospitalCustGroupId != "" && HospitalCustSubgroupId != "")
                    {
                        query += " where " + HospitalCustGroupId + "id in (" + HospitalCustSubgroupId + ") ";
                    }
                    query += " order by party";
                    DataSet dsHospitalName = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    Session["dsHospital"] = dsHospitalName;
                }

                // The fetch limit starts at 10 on every first load; BindData falls back to the
                // same value when the box is emptied.
                txtNoOfRecordtoFetch.Text = "10";
                // On the first request the checkbox still has its markup default. In
                // existing-record mode a voucher number is required before anything is bound.
                if (chkExistingrecord.Checked == true)
                {
                    if (!string.IsNullOrEmpty(txtVoucherNumber.Text))
                    {
                        BindExistingData();
                    }
                    else
                    {
                        errLabel.ForeColor = Color.Red;
                        errLabel.Text = "Data does not exists.";
                    }
                }
                else
                {
                    BindData();
                }
            }
            catch (Exception)
            {

            }
        }
    }

    /// <summary>
    /// Runs a text command built by one of the query methods. It attaches a new connection from
    /// SqlConnectionString to the caller's command, opens it and fills a single DataTable. The
    /// command text and parameters come entirely from the caller.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        String strConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlConnection con = new SqlConnection(strConnString);
        SqlDataAdapter sda = new SqlDataAdapter();
        cmd.CommandType = CommandType.Text;
        cmd.Connection = con;
        con.Open();
        sda.SelectCommand = cmd;
        sda.Fill(dt);
        return dt;
    }

    #endregion

    /// <summary>
    /// Shows up to N sales lines of the session distributor for which distributor id plus voucher
    /// number has no row in SALESADDITIONALDETAILS. The lines are restricted to the login's mapped
    /// areas, to hospital items, and to the optional date and voucher filters. The detail columns
    /// come back as NULL so the same grid templates bind in both modes.
    /// </summary>
    private void BindData()
    {
        try
        {
            string noOfRecordsToFetch;
            // A blank box means 10. A non-numeric value makes Convert.ToInt32 throw further down;
            // the exception is swallowed and the grid stays empty.
            if (string.IsNullOrEmpty(txtNoOfRecordtoFetch.Text))
            {
                noOfRecordsToFetch = "10";
            }
            else
            {
                noOfRecordsToFetch = txtNoOfRecordtoFetch.Text;
            }
            // The grid is cleared first, so a failure later on leaves it empty instead of showing
            // the previous result.
            gdv.DataSource = null;
            gdv.DataBind();
            if (!string.IsNullOrEmpty(txtNoOfRecordtoFetch.Text))
            {
                int itemsPageCount = Convert.ToInt32(txtNoOfRecordtoFetch.Text);
            }

            DataTable dt = new DataTable();
            String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

            errLabel.Text = string.Empty;
            query = string.Empty;
            // TOP takes a parameter, so the limit is never spliced into the text, and the limit
            // counts distinct rows.
            query = "select distinct top(@Top) ";
            // Style 106 gives the form dd mon yyyy; replacing its spaces with slashes yields
            // dd/mon/yyyy for display.
            query += "sales.distributorId as ID,PCustomer.CustomerId, sales.VoucherNumber,replace(convert(NVARCHAR, voucherdate, 106), ' ', '/') as voucherdate, CUSTOMERLINK.code, customerlink.Name ";
            if (HospitalCustGroupId != "" && HospitalCustSubgroupId != "")
            {
                // Customers outside the hospital group get an empty CustomerName instead of their
                // party name.
                query += ", case when pcustomer." + HospitalCustGroupId + "id in (" + HospitalCustSubgroupId + ") then party else '' end as CustomerName ";
            }
            else
            {
                query += ", party as CustomerName ";
            }
            // The exclusion compares the concatenation DistributorId+VoucherNumber, so a voucher
            // drops out of this list as soon as any detail row exists for it. The area filter
            // keeps customers whose area has, in its parent list, any area mapped to the login in
            // UserAreaMapping.
            query += " ,NULL as HospitalId, NULL as SurgeonName,NULL as  SurgeonId,NULL as  SalesRepId,NULL as  SalesRepName,NULL as  Remark,NULL as  DateOfSurgery from sales, pcustomer, customerLink " +
                    " where  customerlink.code=sales.customercode and customerlink.TargetId=sales.customerid  and CUSTOMERLINK.TargetId=pcustomer.customerid and sales.distributorid=@DistributorId and pcustomer.customerid=sales.customerid " +
                    "and SALES.DistributorId+SALES.VoucherNumber not in (select DistributorId+VoucherNumber from dbo.SALESADDITIONALDETAILS)  " +
                    "and areaid in (select areaid from areaparentlist,(select userareaid from UserAreaMapping where UserId =@LoginId" +
                    ") as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ";
            // When both item settings are set, only vouchers that contain at least one item of the
            // hospital item group remain.
            if (HospitalItemGroupId != "" && HospitalItemSubgroupId != "")
            {
                query += " and sales.itemid in (select itemid from pitem where " + HospitalItemGroupId + "id in (" + HospitalItemSubgroupId + ")) ";
            }

            // Both dates must be given for the range to apply. The parameters are sent as text,
            // and SQL Server converts them when comparing them with voucherdate.
            if (txtFromDt.Text != "" && txtToDt.Text != "")
            {
                query += " and sales.voucherdate>=@FromDate and sales.voucherdate<=@ToDate ";
            }

            // This is a substring match, so the input 12 also finds vouchers such as 112 and 1203.
            if (txtVoucherNumber.Text != "")
            {
                query += " and sales.voucherNumber like '%' + @VoucherNumber + '%'";
            }

            query += " order by sales.VoucherNumber,replace(convert(NVARCHAR, voucherdate, 106), ' ', '/'),CUSTOMERLINK.code, customerlink.Name";
            SqlCommand cmd = new SqlCommand(query);
            cmd.CommandTimeout = 0;
            // Every parameter is added even when its clause was not appended; SqlClient sends a
            // parameter that the text does not reference without raising an error.
            cmd.Parameters.AddWithValue("@Top", Convert.ToInt32(noOfRecordsToFetch));
            cmd.Parameters.AddWithValue("@DistributorId", Convert.ToString(Session["DistributorId"]));
            cmd.Parameters.AddWithValue("@LoginId", Convert.ToString(Session["LoginId"]));
            cmd.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
            cmd.Parameters.AddWithValue("@ToDate", txtToDt.Text);
            cmd.Parameters.AddWithValue("@VoucherNumber", txtVoucherNumber.Text);
            dt = GetData(cmd);
            // The bound table is also stored in Session["dt"].
            Session["dt"] = dt;
            gdv.DataSource = dt;
            gdv.DataBind();

            // The row count is taken after binding, so an empty result shows the message.
            if (gdv.Rows.Count == 0)
            {
                errLabel.ForeColor = Color.Red;
                errLabel.Text = "Data does not exists.";
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Lists vouchers that already have additional details, joining each detail row to its hospital
    /// customer, surgeon and sales representative names; no TOP limit applies. Because these are
    /// inner joins, a detail row whose surgeon or sales rep id has no master row is not shown.
    /// </summary>
    private void BindExistingData()
    {
        try
        {
            gdv.DataSource = null;
            gdv.DataBind();
            DataTable dt = new DataTable();
            String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

            errLabel.Text = string.Empty;
            query = string.Empty;

            query = "select distinct sales.distributorId as ID,PCustomer.CustomerId, sales.VoucherNumber,replace(convert(NVARCHAR, voucherdate, 106), ' ', '/') as voucherdate, CUSTOMERLINK.code, customerlink.Name ";
            if (HospitalCustGroupId != "" && HospitalCustSubgroupId != "")
            {
                query += ", case when pcustomer." + HospitalCustGroupId + "id in (" + HospitalCustSubgroupId + ") then party else '' end as CustomerName ";
            }
            else
            {
                query += ", party as CustomerName ";
            }
            // DateOfSurgery uses the same dd/mon/yyyy form as voucherdate.
            query += " ,SALESADDITIONALDETAILS.HospitalId,SURGEONMASTER.SurgeonName,SALESADDITIONALDETAILS.SurgeonId,SALESADDITIONALDETAILS.SalesRepId,usermaster.Name as SalesRepName,SALESADDITIONALDETAILS.Remark,replace(convert(NVARCHAR, SALESADDITIONALDETAILS.DateOfSurgery, 106), ' ', '/') as DateOfSurgery  ";

             query += " from sales, pcustomer, customerLink ,SALESADDITIONALDETAILS ,surgeonmaster,usermaster " +
                    " where  SALESADDITIONALDETAILS.VoucherNumber=Sales.VoucherNumber and SALESADDITIONALDETAILS.DistributorId=Sales.DistributorId and usermaster.Id=SALESADDITIONALDETAILS.SalesRepId and customerlink.code=sales.customercode " +
                       "and customerlink.distributorid=sales.distributorid  and sales.distributorid=@DistributorId and  SALESADDITIONALDETAILS.HospitalId=PCustomer.CustomerId " +
                       "and SALES.DistributorId+SALES.VoucherNumber in (select DistributorId+VoucherNumber from dbo.SALESADDITIONALDETAILS) ";

            // Session strAreaLevelName is set on the first load. When it is empty or missing, the
            // area restriction is dropped entirely.
            if ((string)Session["strAreaLevelName"] != "" && (string)Session["strAreaLevelName"] != null)
            {
                // Restricts hospitals to areas that share the current user's distributor id at the
                // configured level; for level L, AreaLevelMaster.LID is compared with
                // pdistributor.Lid.
                query += " and pcustomer.areaid in (select areaid from AreaLevelMaster where " + Session["strAreaLevelName"].ToString() + "ID=(select " + Session["strAreaLevelName"].ToString() + "id from pdistributor where userid=@UserId))";
            }

            if (HospitalItemGroupId != "" && HospitalItemSubgroupId != "")
            {
                query += " and sales.itemid in (select itemid from pitem where " + HospitalItemGroupId + "id in (" + HospitalItemSubgroupId + ")) ";
            }

            if (txtFromDt.Text != "" && txtToDt.Text != "")
            {
                // The surgeon join condition is also appended at the end of the query, so it holds
                // whether or not a date range is given.
                query += " and sales.voucherdate>=@FromDate and sales.voucherdate<=@ToDate and SURGEONMASTER.id=SALESADDITIONALDETAILS.SurgeonId ";
            }

            if (txtVoucherNumber.Text != "")
            {
                // This is an exact voucher match, unlike the substring match used for new records;
                // Page_Load and btnGenerate_Click only call this method with a voucher number
                // filled in.
                query += " and SALESADDITIONALDETAILS.voucherNumber = @VoucherNumber";
            }
            query += " and SURGEONMASTER.id=SALESADDITIONALDETAILS.SurgeonId order by sales.VoucherNumber,replace(convert(NVARCHAR, voucherdate, 106), ' ', '/'),CUSTOMERLINK.code, customerlink.Name";
            SqlCommand cmd = new SqlCommand(query);
            cmd.CommandTimeout = 0;
            cmd.Parameters.AddWithValue("@DistributorId", Convert.ToString(Session["DistributorId"]));
            // @UserId is the session user id, and it feeds the area-level subquery.
            cmd.Parameters.AddWithValue("@UserId", strUserId ?? string.Empty);
            cmd.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
            cmd.Parameters.AddWithValue("@ToDate", txtToDt.Text);
            cmd.Parameters.AddWithValue("@VoucherNumber", txtVoucherNumber.Text);
            dt = GetData(cmd);
            Session["dt"] = dt;
            gdv.DataSource = dt;
            gdv.DataBind();

            if (gdv.Rows.Count == 0)
            {
                errLabel.ForeColor = Color.Red;
                errLabel.Text = "Data does not exists.";
            }
        }
        catch (Exception)
        {

        }
    }

    protected void gdv_PageIndexChanging1(object sender, GridViewPageEventArgs e)
    {
    }

    /// <summary>
    /// Resets the filters and leaves existing-record mode. The rebinding that follows a save,
    /// update or import therefore shows only vouchers that still lack details.
    /// </summary>
    public void clearAll()
    {
        txtFromDt.Text = "";
        txtToDt.Text = "";
        txtVoucherNumber.Text = "";
        chkExistingrecord.Checked = false;
    }

    /// <summary>
    /// Reads one Name value from the Settings table over ODBC, using the ConnectionString setting.
    /// ODBC parameters are positional, so the name given to AddWithValue is ignored and the trimmed
    /// id fills the single question mark. An OdbcException leaves the result as an empty string.
    /// </summary>
    public string getSettings(string Id)
    {
        string strSettingName = string.Empty;
        string strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection cnGetSettings = null;
        OdbcCommand cmd = null;
        OdbcDataReader drGetSettings = null;
        try
        {
            cnGetSettings = new OdbcConnection(strConn);
            cnGetSettings.Open();
            string strQuery = "Select Name From Settings Where Id = ?";
            cmd = new OdbcCommand(strQuery, cnGetSettings);
            cmd.Parameters.AddWithValue("@Id", Id.Trim());
            drGetSettings = cmd.ExecuteReader();
            drGetSettings.Read();
            strSettingName = drGetSettings["Name"].ToString();
        }
        catch (OdbcException)
        {
        }
        finally
        {
            // The connection and the command are released in finally on both the success and the
            // exception path.
            cnGetSettings.Close();
            cmd.Dispose();
        }
        return strSettingName;
    }

    /// <summary>
    /// Rebinds according to the mode. Existing-record mode needs a voucher number; without one it
    /// only switches the buttons back to save mode and does not rebind. New-record mode always runs
    /// BindData.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        if (chkExistingrecord.Checked == true)
        {
            if (!string.IsNullOrEmpty(txtVoucherNumber.Text))
            {
                BindExistingData();
            }
            else
            {
                btnUpdateRecord.Visible = false;
                btnSaveAdditionalDetails.Visible = true;
            }
        }
        else
        {
            BindData();
            btnUpdateRecord.Visible = false;
            btnSaveAdditionalDetails.Visible = true;
        }
    }

    protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
    {
    }

    /// <summary>
    /// For each grid row, a detail row is saved only when hospital, surgeon, voucher, customer
    /// code, sales rep and surgery date are all filled. The session batch table must also hold at
    /// least one batch row for that voucher. Batch rows are written first, then the detail row.
    /// </summary>
    protected void btnSaveAdditionalDetails_Click(object sender, EventArgs e)
    {
        try
        {
            string distributorId = string.Empty;
            DataTable dt = new DataTable();
            bool batchDetailsAvilability = false;
            int count = 0;
            String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            for (int i = 0; i < gdv.Rows.Count; i++)
            {
                // The control ids come from the grid's item templates; FindControl returns null
                // for an id a template does not contain.
                HiddenField hdfCustomerid = (HiddenField)gdv.Rows[i].FindControl("hdfCustomerid");
                HiddenField hdfSurgeonId = (HiddenField)gdv.Rows[i].FindControl("hdfSurgeonId");
                HiddenField hdfSalesRepId = (HiddenField)gdv.Rows[i].FindControl("hdfSalesRepId");
                Label lblVoucherNumber = (Label)gdv.Rows[i].FindControl("lblVoucherNumber");
                Label lblCustomerCode = (Label)gdv.Rows[i].FindControl("lblCustomerCode");
                Label lblName = (Label)gdv.Rows[i].FindControl("lblName");
                TextBox txtSurgeryDate = (TextBox)gdv.Rows[i].FindControl("txtSurgeryDate");
                TextBox txtRemark = (TextBox)gdv.Rows[i].FindControl("txtRemark");

                string strHospitalId = hdfCustomerid.Value;
                string strSurgeonId = hdfSurgeonId.Value;
                string strVoucherNumber = lblVoucherNumber.Text;
                string strcustomercode = lblCustomerCode.Text;
                string name = lblName.Text;
                string strSalesRepId = hdfSalesRepId.Value;
                string strSurgeryDate = txtSurgeryDate.Text.Trim();
                string strRemark = txtRemark.Text.Trim();
                // The distributor id comes from the session, not from the grid row.
                string distId = (string)Session["DistributorId"];

                if (!string.IsNullOrEmpty(strHospitalId) && !string.IsNullOrEmpty(strSurgeonId) && !string.IsNullOrEmpty(strVoucherNumber) && !string.IsNullOrEmpty(strcustomercode)  && !string.IsNullOrEmpty(strSalesRepId) && !string.IsNullOrEmpty(strSurgeryDate))
                {
                    if (Session["batchDetailsdt"] != null)
                    {
                        dt = (DataTable)Session["batchDetailsdt"];
                        // Existing batch rows for the voucher are deleted before the insert, so
                        // repeating a save does not duplicate them.
                        DeleteBatchDetailsData(distId, strVoucherNumber);
                        // Single quotes are doubled because the voucher number is embedded in a
                        // DataTable filter expression; a voucher O'1 becomes
                        // [VoucherNumber]='O''1'.
                        var rows = dt.Select("[VoucherNumber]='" + strVoucherNumber.Replace("'", "''") + "'");

                        foreach (DataRow dr in rows)
                        {
                            InsertBatchDetailsData(distId, strVoucherNumber, dr["Code"].ToString(), dr["BatchNumber"].ToString());
                            batchDetailsAvilability = true;
                        }
                    }
                    // The flag is reset after use, so every row needs batch rows of its own. A row
                    // without them gets the required-fields message and no detail row.
                    if (batchDetailsAvilability == true)
                    {
                        InsertData(distId, strVoucherNumber, strHospitalId, strSurgeonId, strSalesRepId, strRemark, strSurgeryDate);
                        batchDetailsAvilability = false;
                        count++;
                    }
                    else
                    {
                        errLabel.ForeColor = Color.Red;
                        errLabel.Text = "All fields are required except remark...";
                    }
                }
                else
                {
                    errLabel.ForeColor = Color.Red;
                    errLabel.Text = "All fields are required except remark...";
                }
            }
            // clearAll unchecks existing-record mode, so btnGenerate_Click runs BindData, and the
            // vouchers just saved no longer appear because they now have detail rows.
            clearAll();
            btnGenerate_Click(sender, e);
            // This final message replaces any per-row message; it is green when at least one row
            // was saved.
            if (count > 0)
            {
                errLabel.ForeColor = Color.Green;
                errLabel.Text = "Record Save Successfully.";
            }
            else
            {
                errLabel.ForeColor = Color.Red;
                errLabel.Text = "All fields are required except remark...";
            }
        }
        catch (Exception)
        {

        }
        // This sits outside the try, so the session batch table is dropped after every save
        // attempt, whether or not an exception was caught.
        Session["batchDetailsdt"] = null;
    }

    /// <summary>
    /// Rewrites the details of each valid grid row. Batch rows are replaced only when the session
    /// batch table has a row for the voucher. The current detail row is then copied to the log,
    /// deleted, and inserted again with the grid values.
    /// </summary>
    protected void btnUpdateRecord_Click(object sender, EventArgs e)
    {
        try
        {
            string strMsg = string.Empty;
            DataTable dt = new DataTable();
            String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            for (int i = 0; i < gdv.Rows.Count; i++)
            {
                HiddenField hdfCustomerid = (HiddenField)gdv.Rows[i].FindControl("hdfCustomerid");
                HiddenField hdfSurgeonId = (HiddenField)gdv.Rows[i].FindControl("hdfSurgeonId");
                HiddenField hdfSalesRepId = (HiddenField)gdv.Rows[i].FindControl("hdfSalesRepId");
                Label lblVoucherNumber = (Label)gdv.Rows[i].FindControl("lblVoucherNumber");
                Label lblCustomerCode = (Label)gdv.Rows[i].FindControl("lblCustomerCode");
                Label lblName = (Label)gdv.Rows[i].FindControl("lblName");
                DropDownList ddlSalesRepName = (DropDownList)gdv.Rows[i].FindControl("ddlSalesRepName");
                TextBox txtSurgeryDate = (TextBox)gdv.Rows[i].FindControl("txtSurgeryDate");
                TextBox txtRemark = (TextBox)gdv.Rows[i].FindControl("txtRemark");

                string strHospitalId = hdfCustomerid.Value;
                string strSurgeonId = hdfSurgeonId.Value;
                string voucherNo = lblVoucherNumber.Text;
                string strcustomercode = lblCustomerCode.Text;
                string name = lblName.Text;
                string strSalesRepId = hdfSalesRepId.Value;
                string strSurgeryDate = txtSurgeryDate.Text.Trim();
                string strRemark = txtRemark.Text.Trim();
                string distId = (string)Session["DistributorId"];

                if (!string.IsNullOrEmpty(strHospitalId) && !string.IsNullOrEmpty(strSurgeonId) && !string.IsNullOrEmpty(voucherNo) && !string.IsNullOrEmpty(strcustomercode)  && !string.IsNullOrEmpty(strSalesRepId) && !string.IsNullOrEmpty(strSurgeryDate))
                {
                    if(Session["batchDetailsdt"] != null)
                    {
                        dt = (DataTable)Session["batchDetailsdt"];
                        DataRow[] dr = dt.Select();
                        // The first column of the session batch table is compared with the voucher
                        // number; the Select that follows uses the VoucherNumber column by name.
                        if (dr.Any(m => m.ItemArray[0].ToString() == voucherNo))
                        {
                            DeleteBatchDetailsData(distId, voucherNo);
                            var rows = dt.Select("[VoucherNumber]='" + voucherNo.Replace("'", "''") + "'");
                            foreach (DataRow drb in rows)
                            {
                                InsertBatchDetailsData(distId, voucherNo, drb["Code"].ToString(), drb["BatchNumber"].ToString());                                
                            }
                        }
                    }
                    // The order matters: the log copies the existing SALESADDITIONALDETAILS row,
                    // so it must run before DeleteData removes that row. InsertData then writes
                    // the new values.
                    InsertLogData(distId, voucherNo, strHospitalId, strSurgeonId, strSalesRepId, strRemark, (String)Session["UserId"], DateTime.Now, strSurgeryDate);
                    DeleteData(distId, voucherNo, strHospitalId, strSurgeonId, strSalesRepId);
                    InsertData(distId, voucherNo, strHospitalId, strSurgeonId, strSalesRepId, strRemark, strSurgeryDate);
                    errLabel.ForeColor = Color.Green;
                    // The message is only recorded here and shown after the rebind below, so a
                    // single updated row is enough for the success message.
                    strMsg = "Record Updated Successfully.";
                }
                else
                {
                    errLabel.ForeColor = Color.Red;
                    errLabel.Text = "All fields are required except remark...";
                }
            }
            
            // Unlike save, this rebinds new-record mode directly with BindData after clearAll.
            clearAll();
            BindData();
            btnUpdateRecord.Visible = false;
            btnSaveAdditionalDetails.Visible = true;
            if (!string.IsNullOrEmpty(strMsg))
            {
                errLabel.ForeColor = Color.Green;
                errLabel.Text = strMsg;
            }
            // This sits inside the try, so the batch table stays in session if an exception is
            // thrown above.
            Session["batchDetailsdt"] = null;
        }
        catch (Exception)
        {

        }
    }
    
    /// <summary>
    /// Inserts without a column list, so the parameter order must match the column order of
    /// SALESADDITIONALDETAILS: distributor, voucher, hospital, surgeon, sales rep, remark, surgery
    /// date. Null arguments become empty strings, because SqlClient treats a parameter whose Value
    /// is null as not supplied.
    /// </summary>
    private void InsertData(String strDistId, String VoucherNumber, String HospitalId, String SurgeonId, string SalesRepId, String strRemark, String SurgeryDate)
    {
        String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        String Query = "Insert into SALESADDITIONALDETAILS values(@DistId,@VoucherNumber,@HospitalId,@SurgeonId,@SalesRepId,@Remark,@SurgeryDate)";
        using (SqlConnection SqlCon = new SqlConnection(strSqlConnString))
        {
            SqlCon.Open();
            using (SqlCommand cmd = new SqlCommand(Query, SqlCon))
            {
                cmd.Parameters.AddWithValue("@DistId", strDistId ?? string.Empty);
                cmd.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? string.Empty);
                cmd.Parameters.AddWithValue("@HospitalId", HospitalId ?? string.Empty);
                cmd.Parameters.AddWithValue("@SurgeonId", SurgeonId ?? string.Empty);
                cmd.Parameters.AddWithValue("@SalesRepId", SalesRepId ?? string.Empty);
                cmd.Parameters.AddWithValue("@Remark", strRemark ?? string.Empty);
                cmd.Parameters.AddWithValue("@SurgeryDate", SurgeryDate ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Copies every SALESADDITIONALDETAILS row of the voucher into SALESADDITIONALDETAILSLOG with
    /// two extra trailing values: the session user id and the given time. The log table must
    /// therefore have the detail columns followed by those two. Nothing is logged when no detail
    /// row exists yet.
    /// </summary>
    private void InsertLogData(String strDistId, String VoucherNumber, String HospitalId, String SurgeonId, string SalesRepId, String strRemark, string UserId, DateTime DateTimeStamp, string SurgeryDate)
    {
        String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        String Query = "Insert into SALESADDITIONALDETAILSLOG select *,@UserId,@DateTimeStamp from SALESADDITIONALDETAILS " +
                       "where distributorid=@DistId and voucherNumber=@VoucherNumber";
        using (SqlConnection SqlCon = new SqlConnection(strSqlConnString))
        {
            SqlCon.Open();
            using (SqlCommand cmd = new SqlCommand(Query, SqlCon))
            {
                cmd.Parameters.AddWithValue("@UserId", (String)Session["UserId"] ?? string.Empty);
                // The time is sent as text in the current culture's format.
                cmd.Parameters.AddWithValue("@DateTimeStamp", DateTimeStamp.ToString());
                cmd.Parameters.AddWithValue("@DistId", strDistId ?? string.Empty);
                cmd.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Removes every detail row that matches the distributor and the voucher; no other value takes
    /// part in the condition.
    /// </summary>
    private void DeleteData(string strDistId, string VoucherNumber, string HospitalId, string SurgeonId, string SalesRepId)
    {
        String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        string deleteQuery = "DELETE dbo.SALESADDITIONALDETAILS where DistributorId = @DistId";
        deleteQuery = deleteQuery + " and VoucherNumber = @VoucherNumber ";
        using (SqlConnection cnn = new SqlConnection(strSqlConnString))
        {
            cnn.Open();
            using (SqlCommand cmd = new SqlCommand(deleteQuery, cnn))
            {
                cmd.Parameters.AddWithValue("@DistId", strDistId ?? string.Empty);
                cmd.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Inserts one batch row in column order distributor, voucher, item code, batch number. Any
    /// exception is swallowed here, so one failing row does not stop the caller's loop, and the
    /// caller is not told.
    /// </summary>
    private void InsertBatchDetailsData(String strDistId, String VoucherNumber, string code, string batchNo)
    {
        try
        {
        String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        String Query = "Insert into SALESADDITIONALBATCHDETAILS values(@DistId,@VoucherNumber,@Code,@BatchNo)";
        using (SqlConnection SqlCon = new SqlConnection(strSqlConnString))
        {
            SqlCon.Open();
            using (SqlCommand cmd = new SqlCommand(Query, SqlCon))
            {
                cmd.Parameters.AddWithValue("@DistId", strDistId ?? string.Empty);
                cmd.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? string.Empty);
                cmd.Parameters.AddWithValue("@Code", code ?? string.Empty);
                cmd.Parameters.AddWithValue("@BatchNo", batchNo ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
        }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Removes all batch rows of the voucher for the distributor; the save and update handlers call
    /// it before inserting a fresh set.
    /// </summary>
    private void DeleteBatchDetailsData(String strDistId, String VoucherNumber)
    {
        String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        string deleteQuery = "DELETE dbo.SALESADDITIONALBATCHDETAILS where DistributorId = @DistId and VoucherNumber=@VoucherNumber";
        deleteQuery = deleteQuery + " and VoucherNumber = @VoucherNumber ";
        using (SqlConnection SqlCon = new SqlConnection(strSqlConnString))
        {
            SqlCon.Open();
            using (SqlCommand cmd = new SqlCommand(deleteQuery, SqlCon))
            {
                cmd.Parameters.AddWithValue("@DistId", strDistId ?? string.Empty);
                cmd.Parameters.AddWithValue("@VoucherNumber", VoucherNumber ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Returns the MD5 of the input as 32 lowercase hex characters. The export writes this value
    /// into cell S1 and the import compares it, so both sides must hash the same text.
    /// Encoding.Default follows the server's code page.
    /// </summary>
    public string getMd5Hash(string input)
    {
        // Create a new instance of the MD5CryptoServiceProvider object.  
        MD5 md5Hasher = MD5.Create();
        // Convert the input string to a byte array and compute the hash. 
        Byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input)); 
           
        // Create a new Stringbuilder to collect the bytes 
        // and create a string.  
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data  
        // and format each one as a hexadecimal string.  
        for (int i = 0; i < data.Length; i++)
        {
            // x2 pads each byte to two lowercase hex digits, so byte 10 gives 0a and the 16 hash
            // bytes give 32 characters.
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.  
        return sBuilder.ToString();
    }

    /// <summary>
    /// Builds the export workbook through Excel automation, saves it under
    /// SalesAdditionalDetailsSheet and records its name in view state. When GetData finds no rows,
    /// it returns false without creating a file or setting a message.
    /// </summary>
    public bool CreateSalesAdditionalDetailsExcel()
    {
        bool IsExcelCreated = false;
        int count = 0;
        String strConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlDataReader reader;
        string md5Hash, strMsg;
        DataTable dt = new DataTable();
        DataTable PrevYearDt = new DataTable();        
        // Uses the same selection as BindData plus the distributor ERP code, so the sheet holds
        // the vouchers the grid would show for new records.
        dt = GetData();
        strMsg = string.Empty;
        if (dt.Rows.Count > 0)
        {
            // Excel must be installed where the page runs. The finally block below closes the
            // workbook and quits the application on every path once this object exists.
            Excel.Application ExcelApp = new Excel.ApplicationClass();
            // Each new workbook gets one sheet, so ActiveSheet below is that sheet.
            ExcelApp.SheetsInNewWorkbook = 1;
            Excel.Workbook workBook = ExcelApp.Workbooks.Add(Type.Missing);            
            Excel.Worksheet workSheet = null;
            Excel.Range range = null;

            // The file name carries a timestamp to the second; the hh specifier is the 12-hour
            // clock.
            string strFileName = "SalesAdditionalDetails_" + DateTime.Now.ToString("ddMMyyhhmmss") + ".xls";
            ViewState["DownLoadFileName"] = strFileName;

            bool exists = System.IO.Directory.Exists(Server.MapPath("SalesAdditionalDetailsSheet\\"));
            if (!exists)
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("SalesAdditionalDetailsSheet\\"));
            }

            string filePath = Server.MapPath("SalesAdditionalDetailsSheet\\" + strFileName);

            // The marker depends only on the user id, so an uploaded file is accepted only for the
            // same user who exported it.
            md5Hash = getMd5Hash("SalesAdditionalDetils_" + strUserId);
            try
            {
                if (workSheet != null)
                {
                    workSheet = (Excel.Worksheet)workBook.Worksheets.Add(Missing.Value, workSheet, Missing.Value, Missing.Value);
                }
                else
                {
                    workSheet = (Excel.Worksheet)workBook.ActiveSheet;
                }

                workSheet.Name = "SalesAddtionalDetails";

                // Header row layout: A, I, L, O, X and Y hold hidden ids. G, J and M are dropdowns
                // whose lookups fill H/I, K/L and N/O. Q, R and W are the editable inputs, and T
                // to V describe the sale line. The import reads these columns by zero-based
                // position, from A as 0 to Y as 24.
                range = workSheet.get_Range("A1", "A1");
                range.Value2 = "DistributorID";
                range.Columns.Hidden = true;


                range = workSheet.get_Range("B1", "B1");
                range.Value2 = "ERP Code";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 10;

                range = workSheet.get_Range("C1", "C1");
                range.Value2 = "Voucher Number";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 20;

                range = workSheet.get_Range("D1", "D1");
                range.Value2 = "Voucher Date";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 20;

                range = workSheet.get_Range("E1", "E1");
                range.Value2 = "Party Code";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 20;

                range = workSheet.get_Range("F1", "F1");
                range.Value2 = "Party Name";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 60;

                range = workSheet.get_Range("G1", "G1");
                range.Value2 = "Code | Name";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 60;

                range = workSheet.get_Range("H1", "H1");
                range.Value2 = "Hospital Name";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 70;

                range = workSheet.get_Range("I1", "I1");
                range.Value2 = "HospitalID";
                range.Columns.Hidden = true;

                range = workSheet.get_Range("J1", "J1");
                range.Value2 = "Code | Name";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 60;

                range = workSheet.get_Range("K1", "K1");
                range.Value2 = "Surgeon Name";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 70;

                range = workSheet.get_Range("L1", "L1");
                range.Value2 = "SurgeonID";
                range.Columns.Hidden = true;

                range = workSheet.get_Range("M1", "M1");
                range.Value2 = "Code | Name";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 40;

                range = workSheet.get_Range("N1", "N1");
                range.Value2 = "Sales Representative";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 40;

                range = workSheet.get_Range("O1", "O1");
                range.Value2 = "SalesRepID";
                range.Columns.Hidden = true;

                range = workSheet.get_Range("P1", "P1");
                range.ColumnWidth = 30;
                range.Value2 = "Batch No";
                range.Font.Bold = true;

                // Column P is hidden below its header.
                range = workSheet.get_Range("P2", "P" + workSheet.Rows.Count);
                range.Columns.Hidden = true;

                range = workSheet.get_Range("Q1", "Q1");
                range.ColumnWidth = 12;
                range.Value2 = "Surgery Date";
                range.Font.Bold = true;

                // Surgery date cells are unlocked so they stay editable after protection. They are
                // formatted mm/dd/yyyy and limited to the given range by a stop-style date
                // validation.
                range = workSheet.get_Range("Q2", "Q" + workSheet.Rows.Count);
                range.Locked = false;
                workSheet.get_Range("Q2", "Q" + workSheet.Rows.Count).NumberFormat = "mm/dd/yyyy";
                range.Validation.Add(Excel.XlDVType.xlValidateDate, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween,
                    Convert.ToDateTime("01-Jan-1999"), Convert.ToDateTime("31-Dec-2099"));
                range.Validation.ErrorTitle = "Date Value";
                range.Validation.ErrorMessage = "Enter Date in dd-MM-yyyy format";
                range.Validation.ShowError = true;

                range = workSheet.get_Range("R1", "R1");
                range.ColumnWidth = 30;
                range.Value2 = "Remark";
                range.Font.Bold = true;

                // Remark cells are unlocked. Every cell left locked becomes read-only when the
                // sheet is protected at the end.
                range = workSheet.get_Range("R2", "R" + workSheet.Rows.Count);
                range.Locked = false;

                range = workSheet.get_Range("S1", "S1");
                // The marker sits in hidden cell S1. The import reads it as row 0, column 18,
                // because the file is read without a header row.
                range.Value2 = md5Hash;
                range.EntireColumn.Hidden = true;

                range = workSheet.get_Range("T1", "T1");
                range.Value2 = "Item Code";
                range.Font.Bold = true;
                range.EntireColumn.Hidden = true;

                range = workSheet.get_Range("U1", "U1");
                range.Value2 = "Item Name";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 70;

                range = workSheet.get_Range("V1", "V1");
                range.Value2 = "Sale Quantity";
                range.Font.Bold = true;
                range.EntireColumn.ColumnWidth = 10;

                range = workSheet.get_Range("W1", "W1");
                range.Value2 = "Batch No";
                range.Font.Bold = true;

                // Batch numbers are typed into W; the import takes W as the batch number of the
                // item whose code is in T on the same row.
                range = workSheet.get_Range("W2", "W" + workSheet.Rows.Count);
                range.EntireColumn.ColumnWidth = 40;
                range.Locked = false;

                range = workSheet.get_Range("X1", "X1");
                range.Value2 = "Voucher No";
                range.Font.Bold = true;
                range.Columns.Hidden = true;

                range = workSheet.get_Range("Y1", "Y1");
                range.Value2 = "Distributorid";
                range.Font.Bold = true;
                range.Columns.Hidden = true;

                #region Hospital

                // Counters for the hidden lookup blocks. Every list starts at row 1. HoscountCnt,
                // surgeonIDName and salesRepIDName end one past the last filled row, and they
                // bound the VLOOKUP ranges.
                int rwCnt = 1;
                int HoscountCnt = 1;
                int HospEname = 1;
                int HospIDname = 1;
                int surgeonIDName = 1;
                int salesRepIDName = 1;
                int i = 0;
                string strCell = "";
                string strCell1 = "";
                string strCell2 = "";
                string strCell3 = "";

                // Hospitals fill DA with the dropdown text (party name or ERP code), DB with the
                // display name and DC with the customer id stored as text, one sheet row per
                // reader row.
                reader = GetHospitalname();
                while (reader.Read())
                {
                    // --This HIDE cell is used to make a validation   
                    i = i + 1;
                    strCell = "DA" + rwCnt++;
                    range = workSheet.get_Range(strCell, strCell);
                    range.Value2 = reader["Code"].ToString();
                    strCell3 = "DB" + HospIDname++;
                    range = workSheet.get_Range(strCell3, strCell3);
                    range.Value2 = reader["Name"].ToString();
                    strCell3 = "DC" + HospEname++;
                    range = workSheet.get_Range(strCell3, strCell3);
                    range.NumberFormat = "@";
                    range.Value2 = reader["id"].ToString();
                    HoscountCnt++;
                }
                // This is the list source for the dropdown; with 40 hospital rows it is
                // =$DA$1:$DA$40.
                strCell3 = "=$DA$1:$DA$" + i;

                range = workSheet.get_Range("DA1", "DA" + workSheet.Rows.Count);
                range.Columns.Hidden = true;

                // The hospital dropdown in G runs from row 2 down. It is unlocked and uses a stop
                // alert, so only values from the DA list are accepted.
                range = workSheet.get_Range("G2", "G" + workSheet.Rows.Count);
                range.Locked = false;
                range.Validation.Add(Excel.XlDVType.xlValidateList, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween,
                    strCell3, "");

                range = workSheet.get_Range("DB1", "DB" + workSheet.Rows.Count);
                range.Columns.Hidden = true;

                range = workSheet.get_Range("DC1", "DC" + workSheet.Rows.Count);
                range.Columns.Hidden = true;

                // The surgeon lookup goes into DE (text), DF (name) and DG (id). The counters
                // restart at 1, and surgeonIDName ends at the row count plus one.
                reader = GetSurgonname();
                strCell3 = "";
                strCell = "";
                strCell1 = "";
                strCell2 = "";
                i = 0;
                rwCnt = 1;
                HospEname = 1;
                HospIDname = 1;
                surgeonIDName = 1;
                while (reader.Read())
                {
                    // --This HIDE cell is used to make a validation 
                    i = i + 1;
                    strCell = "DE" + rwCnt++;
                    range = workSheet.get_Range(strCell, strCell);
                    range.Value2 = reader["Code"].ToString();
                    strCell1 = "DF" + HospEname++;
                    range = workSheet.get_Range(strCell1, strCell1);
                    range.Value2 = reader["Name"].ToString();
                    strCell2 = "DG" + HospIDname++;
                    range = workSheet.get_Range(strCell2, strCell2);
                    range.Value2 = reader["Id"].ToString();
                    surgeonIDName++;
                }
                strCell3 = "=$DE$1:$DE$" + i;

                range = workSheet.get_Range("DE1", "DE" + workSheet.Rows.Count);
                range.Columns.Hidden = true;

                range = workSheet.get_Range("J2", "J" + workSheet.Rows.Count);
                range.Locked = false;
                range.Validation.Add(Excel.XlDVType.xlValidateList, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween,
                    strCell3, "");

                range = workSheet.get_Range("DF1", "DF" + workSheet.Rows.Count);
                range.Columns.Hidden = true;

                range = workSheet.get_Range("DG1", "DG" + workSheet.Rows.Count);
                range.Columns.Hidden = true;
                // Sales representative lookup: DI holds the name shown in the M dropdown and DJ
                // holds the id as text. salesRepIDName still holds its initial 1 here and ends at
                // the row count plus one.
                reader = GetSalesRepresentive();
                strCell3 = "";
                strCell = "";
                strCell1 = "";
                i = 0;
                rwCnt = 1;
                HospEname = 1;
                HospIDname = 1;
                while (reader.Read())
                {
                    // --This HIDE cell is used to make a validation 
                    i = i + 1;
                    strCell = "DI" + rwCnt++;
                    range = workSheet.get_Range(strCell, strCell);
                    range.Value2 = reader["Name"].ToString();
                    strCell1 = "DJ" + HospEname++;
                    range = workSheet.get_Range(strCell1, strCell1);
                    range.NumberFormat = "@";
                    range.Value2 = reader["Id"].ToString();
                    salesRepIDName++;
                }
                strCell3 = "=$DI$1:$DI$" + i;

                range = workSheet.get_Range("DI1", "DI" + workSheet.Rows.Count);
                range.Columns.Hidden = true;

                range = workSheet.get_Range("M2", "M" + workSheet.Rows.Count);
                range.Locked = false;
                range.Validation.Add(Excel.XlDVType.xlValidateList, Excel.XlDVAlertStyle.xlValidAlertStop, Excel.XlFormatConditionOperator.xlBetween,
                    strCell3, "");

                range = workSheet.get_Range("DJ1", "DJ" + workSheet.Rows.Count);
                range.Columns.Hidden = true;

                #endregion

                // Data rows start at row 2, under the headers.
                string strFormula1 = "";
                string strCell5 = "";
                int rowCount = 2;
                foreach (DataRow PrvYr in dt.Rows)
                {
                    strCell5 = "A" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    range.NumberFormat = "@";
                    range.Value2 = PrvYr["ID"].ToString();
                    range.Columns.Hidden = true;

                    strCell5 = "B" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    range.Value2 = PrvYr["ERPCode"].ToString();

                    strCell5 = "C" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    range.Value2 = PrvYr["VoucherNumber"].ToString();

                    strCell5 = "D" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    range.Value2 = PrvYr["voucherdate"].ToString();

                    strCell5 = "E" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    range.Value2 = PrvYr["code"].ToString();

                    strCell5 = "F" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    range.Value2 = PrvYr["Name"].ToString();

                    strCell5 = "H" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    // H shows the hospital name by looking up the code chosen in G exactly in
                    // DA:DB. With 40 hospitals HoscountCnt is 41, so the range is DA1:DB41.
                    strFormula1 = "=VLOOKUP(G" + rowCount.ToString() + ",DA1:DB" + HoscountCnt + ",2,FALSE)";
                    range.Value2 = strFormula1;

                    strCell5 = "I" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    strFormula1 = "=VLOOKUP(G" + rowCount.ToString() + ",DA1:DC" + HoscountCnt + ",3,FALSE)";
                    range.Value2 = strFormula1;
                    range.Columns.Hidden = true;

                    strCell5 = "K" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    // K and L repeat the lookup for the surgeon chosen in J, against DE:DG; L
                    // holds the id imported as column 11.
                    strFormula1 = "=VLOOKUP(J" + rowCount.ToString() + ",DE1:DF" + surgeonIDName + ",2,FALSE)";
                    range.Value2 = strFormula1;

                    strCell5 = "L" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    strFormula1 = "=VLOOKUP(J" + rowCount.ToString() + ",DE1:DG" + surgeonIDName + ",3,FALSE)";
                    range.Value2 = strFormula1;
                    range.Columns.Hidden = true;

                    strCell5 = "N" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    // Column 1 of DI:DJ is the name itself, so N echoes the choice made in M. O
                    // returns the id that the import reads as column 14.
                    strFormula1 = "=VLOOKUP(M" + rowCount.ToString() + ",DI1:DJ" + salesRepIDName + ",1,FALSE)";
                    range.Value2 = strFormula1;

                    strCell5 = "O" + rowCount.ToString();
                    range = workSheet.get_Range(strCell5, strCell5);
                    strFormula1 = "=VLOOKUP(M" + rowCount.ToString() + ",DI1:DJ" + salesRepIDName + ",2,FALSE)";
                    range.Value2 = strFormula1;
                    range.Columns.Hidden = true;

                    //for addition detail
                    DataTable dtIC = GetItemCodeData(PrvYr["VoucherNumber"].ToString(), PrvYr["ID"].ToString());
                    if (dtIC != null)
                    {
                        int k = 1;
                        foreach (DataRow PrvYrIC in dtIC.Rows)
                        {
                            strCell5 = "T" + rowCount.ToString();
                            range = workSheet.get_Range(strCell5, strCell5);
                            range.Value2 = PrvYrIC["Code"].ToString();

                            strCell5 = "U" + rowCount.ToString();
                            range = workSheet.get_Range(strCell5, strCell5);
                            range.Value2 = PrvYrIC["Name"].ToString();

                            strCell5 = "V" + rowCount.ToString();
                            range = workSheet.get_Range(strCell5, strCell5);
                            range.Value2 = PrvYrIC["SaleQuantity"].ToString();

                            // X and Y repeat the voucher and the distributor on every line row;
                            // the import treats an empty Y as the end of the data.
                            strCell5 = "X" + rowCount.ToString();
                            range = workSheet.get_Range(strCell5, strCell5);
                            range.Value2 = PrvYr["VoucherNumber"].ToString();
                            range.Columns.Hidden = true;

                            strCell5 = "Y" + rowCount.ToString();
                            range = workSheet.get_Range(strCell5, strCell5);
                            range.NumberFormat = "@";
                            range.Value2 = PrvYr["ID"].ToString();
                            range.Columns.Hidden = true;

                            // Continuation rows have their dropdown, date and remark cells emptied
                            // and locked, so a voucher's details are entered once, on its first
                            // line.
                            if (k > 1)
                            {
                                strCell5 = "G" + rowCount.ToString();
                                range = workSheet.get_Range(strCell5, strCell5);
                                range.Value2 = "";
                                range.Locked = true;

                                strCell5 = "J" + rowCount.ToString();
                                range = workSheet.get_Range(strCell5, strCell5);
                                range.Value2 = "";
                                range.Locked = true;

                                strCell5 = "M" + rowCount.ToString();
                                range = workSheet.get_Range(strCell5, strCell5);
                                range.Value2 = "";
                                range.Locked = true;

                                strCell5 = "Q" + rowCount.ToString();
                                range = workSheet.get_Range(strCell5, strCell5);
                                range.Value2 = "";
                                range.Locked = true;

                                strCell5 = "R" + rowCount.ToString();
                                range = workSheet.get_Range(strCell5, strCell5);
                                range.Value2 = "";
                                range.Locked = true;
                            }
                            k = k + 1;
                            rowCount = rowCount + 1;
                        }
                    }
                    else
                    {
                        rowCount = rowCount + 1;
                    }
                }
                // Protects the sheet with the XlsPassword setting. From here on only cells marked
                // unlocked (G, J, M, Q, R and W below the header) accept input.
                workSheet.Protect(System.Configuration.ConfigurationSettings.AppSettings["XlsPassword"], true, true, true, Type.Missing, false, false, false, false, false, false, false, false, false, false, false);
                workSheet.Activate();

                IsExcelCreated = true;
            }
            catch (Exception)
            {
                // Any automation failure sets this message; the finally block still saves the
                // workbook to filePath.
                strMsg = "Error while Creating Excel Sheet.";
                IsExcelCreated = false;
            }
            finally
            {
                // Closing with SaveChanges true writes the file to filePath, where SaveFile later
                // reads it for the download.
                workBook.Close(true, filePath, Type.Missing);
                ExcelApp.Workbooks.Close();
                ExcelApp.Quit();
            }
            if (IsExcelCreated)
            {
                errLabel.Text = "Excel Sheet created Succesfully.";
                // SaveFile reads the file name from ViewState FileName.
                ViewState["FileName"] = strFileName;
            }
            else
            {
                errLabel.Text = strMsg;
            }
        }
        return IsExcelCreated;
    }

    /// <summary>
    /// Fetches the rows for the export: the BindData selection plus pdistributor.ERPCode and an
    /// extra BatchNo column. On any failure it returns an empty table, and the export then does
    /// nothing.
    /// </summary>
    public DataTable GetData()
    {
        DataTable dt = new DataTable();
        try
        {
            // Uses the same default of 10 as the grid.
            string noOfRecordsToFetch = txtNoOfRecordtoFetch.Text;

            if (string.IsNullOrEmpty(noOfRecordsToFetch))
            {
                noOfRecordsToFetch = "10";
            }
                String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

            errLabel.Text = string.Empty;
            query = string.Empty;
            query = "select distinct top(@Top) sales.distributorId as ID,PCustomer.CustomerId,pdistributor.ERPCode, sales.VoucherNumber,replace(convert(NVARCHAR, voucherdate, 106), ' ', '/') as voucherdate, CUSTOMERLINK.code, customerlink.Name ";
            if (HospitalCustGroupId != "" && HospitalCustSubgroupId != "")
            {
                query += ", case when pcustomer." + HospitalCustGroupId + "id in (" + HospitalCustSubgroupId + ") then party else '' end as CustomerName ";
            }
            else
            {
                query += ", party as CustomerName ";
            }
            // The pdistributor join supplies ERPCode, and here the area filter is applied to
            // pcustomer.areaid.
            query += " ,NULL as HospitalId, NULL as SurgeonName,NULL as  SurgeonId,NULL as  SalesRepId,NULL as  Remark, NULL as  BatchNo,NULL as  DateOfSurgery from sales, pcustomer, customerLink,Pdistributor " +
                    " where  customerlink.code=sales.customercode and customerlink.TargetId=sales.customerid  and CUSTOMERLINK.TargetId=pcustomer.customerid and Pdistributor.DistributorId=sales.distributorId and sales.distributorid=@DistributorId and pcustomer.customerid=sales.customerid " +
                    "and SALES.DistributorId+SALES.VoucherNumber not in (select DistributorId+VoucherNumber from dbo.SALESADDITIONALDETAILS)  " +
                    "and pcustomer.areaid in (select areaid from areaparentlist,(select userareaid from UserAreaMapping where UserId =@LoginId" +
                    ") as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ";

            if (HospitalItemGroupId != "" && HospitalItemSubgroupId != "")
            {
                query += " and sales.itemid in (select itemid from pitem where " + HospitalItemGroupId + "id in (" + HospitalItemSubgroupId + ")) ";
            }

            if (txtFromDt.Text != "" && txtToDt.Text != "")
            {
                query += " and sales.voucherdate>=@FromDate and sales.voucherdate<=@ToDate ";
            }

            if (txtVoucherNumber.Text != "")
            {
                query += " and sales.voucherNumber like '%' + @VoucherNumber + '%'";
            }
            query += " order by sales.VoucherNumber,replace(convert(NVARCHAR, voucherdate, 106), ' ', '/'),CUSTOMERLINK.code, customerlink.Name";

            SqlCommand cmd = new SqlCommand(query);
            cmd.CommandTimeout = 0;
            cmd.Parameters.AddWithValue("@Top", Convert.ToInt32(noOfRecordsToFetch));
            cmd.Parameters.AddWithValue("@DistributorId", Convert.ToString(Session["DistributorId"]));
            cmd.Parameters.AddWithValue("@LoginId", Convert.ToString(Session["LoginId"]));
            cmd.Parameters.AddWithValue("@FromDate", txtFromDt.Text);
            cmd.Parameters.AddWithValue("@ToDate", txtToDt.Text);
            cmd.Parameters.AddWithValue("@VoucherNumber", txtVoucherNumber.Text);
            dt = GetData(cmd);
            return dt;
        }
        catch (Exception)
        {

        }
        return dt;
    }

    /// <summary>
    /// Returns an open reader of hospital customers for the workbook lookup. The hospital settings
    /// are read here through SqlClient, not from the page fields.
    /// </summary>
    public SqlDataReader GetHospitalname()
    {
        string strConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        string strLoginID = (string)Session["LoginId"];
        string strUserAreaID = (String)Session["UserAreaID"];
        string strLevelName = string.Empty;
        SqlConnection cnn = new SqlConnection(strConnString.Trim());
        cnn.Open();

        string hospCustGroupId = string.Empty;
        string hospCustSubgroupId = string.Empty;
        string strQuery = "Select Name From Settings Where Id = 'HOSPITALCUSTOMERGROUPID'";
        using (SqlCommand cmd = new SqlCommand(strQuery, cnn))
        {
            cmd.CommandType = CommandType.Text;
            hospCustGroupId = Convert.ToString(cmd.ExecuteScalar());
        }

        strQuery = "Select Name From Settings Where Id = 'HOSPITALCUSTOMERSUBGROUPID'";
        using (SqlCommand cmd = new SqlCommand(strQuery, cnn))
        {
            cmd.CommandType = CommandType.Text;
            hospCustSubgroupId = Convert.ToString(cmd.ExecuteScalar());
        }

        strQuery = "select levelname from arealevelsequence where SeqNo = (select name from settings where id ='pdistributorstate')";
        using (SqlCommand cmd = new SqlCommand(strQuery, cnn))
        {
            cmd.CommandType = CommandType.Text;
            strLevelName = Convert.ToString(cmd.ExecuteScalar());
        }
        // The two halves differ only in Code: one uses the party name and the other the ERP code.
        // Each hospital therefore appears twice with the same Name and id, and either text can be
        // picked in the dropdown. UNION drops rows that are identical in all three columns. When
        // isActive is neither 0 nor 1, Name is NULL.
        string QueryString = "SELECT CASE WHEN isActive = 1 then RTRIM(PARTY)+' - '+ERPCode when isActive = 0 then RTRIM(PARTY) +' - '+ERPCode end as Name,PARTY  as Code,customerid as id FROM pcustomer where areaid in (select areaid from AreaLevelMaster where " + strLevelName + "ID=(select " + strLevelName + "id from pdistributor where userid=@LoginId)) ";

        string QueryString1 = "SELECT CASE WHEN isActive = 1 then RTRIM(PARTY)+' - '+ERPCode when isActive = 0 then RTRIM(PARTY) +' - '+ERPCode end as Name,ERPCode as Code,customerid as id FROM pcustomer where areaid in (select areaid from AreaLevelMaster where " + strLevelName + "ID=(select " + strLevelName + "id from pdistributor where userid=@LoginId)) ";
        // When both hospital settings are set, both halves are limited to the hospital group.
        if (hospCustGroupId != "" && hospCustSubgroupId != "")
        {
            QueryString += " and " + hospCustGroupId + "id in (" + hospCustSubgroupId + ")";
            QueryString1 += " and " + hospCustGroupId + "id in (" + hospCustSubgroupId + ")";
        }
        QueryString += " union " + QueryString1 + " ORDER BY Name"; 
        using (SqlCommand cmd = new SqlCommand(QueryString, cnn))
        {
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@LoginId", strLoginID ?? string.Empty);
            // The reader is returned while still open. The using block disposes only the command;
            // with CloseConnection, the connection closes when the caller closes the reader.
            SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            return reader;
        }
    }

    /// <summary>
    /// Returns surgeons in the distributor's area level, each listed twice like the hospitals: once
    /// with the surgeon name as Code and once with the ERP code. No ORDER BY is applied.
    /// </summary>
    public SqlDataReader GetSurgonname()
    {
        string strConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        string strLoginID = (string)Session["LoginId"];
        string strUserAreaID = (string)Session["UserAreaID"];
        string strLevelName = string.Empty;
        SqlConnection cnn = new SqlConnection(strConnString.Trim());
        string strLastModificationDate = string.Empty;
        string strQuery = string.Empty;
        string str3 = string.Empty;
        cnn.Open();
        strQuery = "select levelname from arealevelsequence where SeqNo = (select name from settings where id ='pdistributorstate')";
        using (SqlCommand cmd = new SqlCommand(strQuery, cnn))
        {
            cmd.CommandType = CommandType.Text;
            strLevelName = Convert.ToString(cmd.ExecuteScalar());
        }
        string QueryString = "select distinct Id, SurgeonName + '-' + ERPCode as Name, SurgeonName as Code from dbo.SURGEONMASTER where  areaid in (select areaid from AreaLevelMaster where " + strLevelName + "ID=(select " + strLevelName + "id from pdistributor where userid=@LoginId))";
        string QueryString1 = "select distinct Id, SurgeonName + '-' + ERPCode as Name, ERPCode as Code from dbo.SURGEONMASTER where  areaid in (select areaid from AreaLevelMaster where " + strLevelName + "ID=(select " + strLevelName + "id from pdistributor where userid=@LoginId))";

        QueryString += " union " + QueryString1;
        using (SqlCommand cmd = new SqlCommand(QueryString, cnn))
        {
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@LoginId", strLoginID ?? string.Empty);
            SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            return reader;
        }
    }

    /// <summary>
    /// Returns sales representatives of type 2 under the distributor's area level id, ordered by
    /// name. It recomputes the level id and stores it in the strAreaLevelId field.
    /// </summary>
    public SqlDataReader GetSalesRepresentive()
    {
        String strSqlConnString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string strLoginID = (string)Session["LoginId"];
        string strUserAreaID = (string)Session["UserAreaID"];
        string strLevelName = string.Empty;
        SqlConnection cnn = new SqlConnection(strSqlConnString.Trim());
        string strLastModificationDate = string.Empty;
        string strQuery = string.Empty;
        string str3 = string.Empty;
        cnn.Open();

        strQuery = "select levelname from arealevelsequence where SeqNo = (select name from settings where id ='pdistributorstate')";
        using (SqlCommand cmd = new SqlCommand(strQuery, cnn))
        {
            cmd.CommandType = CommandType.Text;
            strLevelName = Convert.ToString(cmd.ExecuteScalar());
        }

        strQuery = "select " + strLevelName + "ID from pdistributor where userid=@UserId";
        using (SqlCommand cmd = new SqlCommand(strQuery, cnn))
        {
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@UserId", strUserId ?? string.Empty);
            strAreaLevelId = Convert.ToString(cmd.ExecuteScalar());
        }

        // The level id is passed as a parameter and wrapped in % so it matches anywhere in
        // areaparentid.
        strQuery = "select Id,Name from usermaster where type='2' and areaid in (select areaid from areaparentlist where areaparentid like '%' + @AreaLevelId + '%') Order by Name";
        using (SqlCommand cmd = new SqlCommand(strQuery, cnn))
        {
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.AddWithValue("@AreaLevelId", strAreaLevelId ?? string.Empty);
            SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
            return reader;
        }
    }

    /// <summary>
    /// Returns the sale lines of one voucher, with item code, name, quantity and any batch number
    /// already saved for that item; the export uses them to fill the line rows. Each call also
    /// clears errLabel.
    /// </summary>
    public DataTable GetItemCodeData(string voucherNo, string distributorID)
    {
        DataTable dt = new DataTable();
        try
        {
            string noOfRecordsToFetch = txtNoOfRecordtoFetch.Text;

            if (string.IsNullOrEmpty(noOfRecordsToFetch))
            {
                noOfRecordsToFetch = "10";
            }
            String strSqlConnString = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

            errLabel.Text = string.Empty;
            query = string.Empty;
            // The batch details join matches on item code, so an item saved earlier shows its
            // batch number.
            query = "select distinct sales.DistributorId,sales.VoucherNumber,sales.CustomerId,sales.ItemId,sales.SaleQuantity,itemlink.Name,itemlink.Code, BatchNumber " +
                        "from sales left outer join itemlink on itemlink.code=sales.itemcode and sales.DistributorId=itemlink.DistributorId left join SALESADDITIONALBATCHDETAILS on SALESADDITIONALBATCHDETAILS.DistributorId=sales.distributorid and SALESADDITIONALBATCHDETAILS.VoucherNumber=sales.VoucherNumber and SALESADDITIONALBATCHDETAILS.ItemCode=SALES.ItemCode " +
                        "where sales.vouchernumber=@VoucherNo and sales.distributorid=@DistributorID and itemlink.distributorid=@DistributorID";
            
            SqlCommand cmd = new SqlCommand(query);
            cmd.CommandTimeout = 0;
            cmd.Parameters.AddWithValue("@VoucherNo", voucherNo ?? string.Empty);
            cmd.Parameters.AddWithValue("@DistributorID", distributorID ?? string.Empty);
            dt = GetData(cmd);
            return dt;
        }
        catch (Exception)
        {

        }
        return dt;
    }

    /// <summary>
    /// On success SaveFile sends the file and ends the response, so nothing else runs in this
    /// request.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        bool IsExcelCreated = CreateSalesAdditionalDetailsExcel();
        if (IsExcelCreated)
        {
            errLabel.Text = "Excel Sheet created Succesfully.";
            errLabel.ForeColor = Color.Green;
            SaveFile();
        }
    }

    /// <summary>
    /// Loads every sheet of a saved workbook into a DataSet, one DataTable per sheet, after
    /// dmGen.SaveAsExcel has been called on the same path. Errors are logged and then rethrown to
    /// the caller.
    /// </summary>
    private DataSet ReadExcelToTable(string path)
    {
        string strExtension = string.Empty;
        DataSet tableResult = null;
        dmGen.SaveAsExcel(path);
        try
        {
            strExtension = System.IO.Path.GetExtension(path);
            string strConnectionString = string.Empty;
            if (strExtension == ".xlsx")
            {
                // HDR=NO keeps the header row as data row 0 and names the columns by position;
                // IMEX=1 reads mixed-type columns as text.
                strConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0;" + "Data Source=" + path + ";Extended Properties='Excel 8.0;HDR=NO;IMEX=1';";
            }
            else if (strExtension == ".xls")
            {
                strConnectionString = "Provider=Microsoft.JET.OLEDB.4.0;" + "Data Source=" + path + ";Extended Properties='Excel 8.0;HDR=NO;IMEX=1';";
            }
            using (OleDbConnection conn = new OleDbConnection(strConnectionString))
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.Open();
                DataTable dtSheet;
                string sheetName;
                int i;
                DataSet ds = new DataSet();
                // The restriction array selects objects of type Table, which lists the sheets of
                // the workbook.
                dtSheet = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
                for (i = 0; i < dtSheet.Rows.Count; i++)
                {
                    sheetName = dtSheet.Rows[i]["TABLE_NAME"].ToString();
                    String Sql = string.Format("SELECT * FROM [{0}]", sheetName);
                    OleDbDataAdapter MyCommand = new OleDbDataAdapter(Sql, strConnectionString);
                    // Fill(DataSet) writes into a table named Table. Renaming it right after each
                    // fill makes the next sheet create a new table at index i.
                    MyCommand.Fill(ds);
                    ds.Tables[i].TableName = "SalesAddtionalDetails" + i.ToString();
                }
                tableResult = ds;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesAdditionalDetails page, ReadExcelToTable function", ex.Message);
            // throw without an argument rethrows the original exception with its stack after
            // logging.
            throw;
        }
        return tableResult;
    }

    /// <summary>
    /// Imports a workbook produced by the export. It saves the upload under
    /// SalesAdditionalDetailsSheet, reads it, checks the S1 marker against the current user's hash
    /// and hands the first sheet to SeprateDataTable. It then returns the grid to new-record mode.
    /// </summary>
    protected void btnImportExcel_Click1(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(FileUpload1.PostedFile.FileName))
        {
            string strFilename = System.IO.Path.GetFileName(FileUpload1.PostedFile.FileName);
            // The extension check is case-sensitive, so .XLS is rejected.
            if (System.IO.Path.GetExtension(strFilename) != ".xls" && System.IO.Path.GetExtension(strFilename) != ".xlsx")
            {
                errLabel.Text = "File is not valid .";
                errLabel.ForeColor = Color.Red;
                return;
            }
            bool IsExcelImported;
            // A file with the same name already in the folder is overwritten.
            string ServerPath = Server.MapPath("SalesAdditionalDetailsSheet") + "\\" + strFilename;
            FileUpload1.PostedFile.SaveAs(ServerPath);
            DataSet Ds = new DataSet();
            DateTime mindt, maraxdt;
            mindt = maraxdt = System.DateTime.Now;
            // Reading the file and looking up the marker happen outside the try, so their
            // exceptions are not caught by this handler.
            Ds = ReadExcelToTable(ServerPath);
            int RecordCount = Ds.Tables[0].Rows.Count;
            // Row 0 is the header row because of HDR=NO, and column 18 is S, where the export
            // wrote the marker.
            string strFirstRowMd5 = Ds.Tables[0].Rows[0][18].ToString();
            string md5NewFile = getMd5Hash("SalesAdditionalDetils_" + strUserId);
            try
            {
                if (strFirstRowMd5 == md5NewFile)
                {
                    // The success message depends on the value returned through SeprateDataTable
                    // from SaveSalesAddtionalData.
                    IsExcelImported = SeprateDataTable(Ds.Tables[0]);

                    clearAll();
                    BindData();
                    btnUpdateRecord.Visible = false;
                    btnSaveAdditionalDetails.Visible = true;                    

                    if (IsExcelImported == true)
                    {
                        errLabel.Text = "Excel Sheet Imported Succesfully.";
                        errLabel.ForeColor = Color.Green;
                    }
                }
                else
                {
                    errLabel.Text = "File is not valid .";
                    errLabel.ForeColor = Color.Red;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SalesAdditionalDetails page, btnImportExcel_Click1 method", ex.Message);
            }
        }
        else
        {
            errLabel.Text = "Select file to import .";
            errLabel.ForeColor = Color.Red;
        }
    }

    /// <summary>
    /// Sends the imported data to stored procedures in three passes, each call on its own
    /// connection. Every detail row goes through prSalesAddtionalDetails, then every batch row with
    /// a batch number through prInsertSalesAddtionalBatchDetails, then
    /// prFinalSalesAddtionalDetailsData runs once per detail row. The distributor id comes from the
    /// session, not from the sheet.
    /// </summary>
    public bool SaveSalesAddtionalData(DataTable dtSaleAdditionalData, DataTable dtBatchNoData)
    {
        try
        {
            string strConn = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            string sessionDistId = Convert.ToString(Session["DistributorId"]);

            int SaleAdditionaltotalCount = dtSaleAdditionalData.Rows.Count;
            int Batchtotalount = dtBatchNoData.Rows.Count;

            for (int row = 0; row < SaleAdditionaltotalCount; row++)
            {
                using (SqlConnection con = new SqlConnection(strConn))
                {
                    using (SqlCommand com = new SqlCommand("prSalesAddtionalDetails", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@UserID", strUserId);
                        com.Parameters.AddWithValue("@DISTID", sessionDistId);
                        com.Parameters.AddWithValue("@VOUCHERNO", dtSaleAdditionalData.Rows[row]["VoucherNumber"].ToString());
                        com.Parameters.AddWithValue("@HOSPITALID", dtSaleAdditionalData.Rows[row]["HospitalId"].ToString());
                        com.Parameters.AddWithValue("@SURGEONID", dtSaleAdditionalData.Rows[row]["SurgeonID"].ToString());
                        com.Parameters.AddWithValue("@SALESREPID", dtSaleAdditionalData.Rows[row]["SalesRepId"].ToString());
                        com.Parameters.AddWithValue("@REMARK", dtSaleAdditionalData.Rows[row]["Remark"].ToString());
                        com.Parameters.AddWithValue("@DATE", dtSaleAdditionalData.Rows[row]["SurgeryDate"].ToString());
                        con.Open();
                        com.ExecuteNonQuery();
                    }
                }
            }

            for (int row = 0; row < Batchtotalount; row++)
            {
                // Rows with an empty batch number are skipped.
                if (!string.IsNullOrEmpty(dtBatchNoData.Rows[row]["BatchNo"].ToString()))
                {
                    using (SqlConnection con = new SqlConnection(strConn))
                    {
                        using (SqlCommand com = new SqlCommand("prInsertSalesAddtionalBatchDetails", con))
                        {
                            com.CommandType = CommandType.StoredProcedure;
                            com.Parameters.AddWithValue("@DISTID", sessionDistId);
                            com.Parameters.AddWithValue("@VOUCHERNO", dtBatchNoData.Rows[row]["VoucherNumber"].ToString());
                            com.Parameters.AddWithValue("@ITEMCODE", dtBatchNoData.Rows[row]["ItemCode"].ToString());
                            com.Parameters.AddWithValue("@BATCHNO", dtBatchNoData.Rows[row]["BatchNo"].ToString());
                            con.Open();
                            com.ExecuteNonQuery();
                        }
                    }
                }
            }

            // The final procedure runs only after all detail rows and batch rows have been sent.
            for (int row = 0; row < SaleAdditionaltotalCount; row++)
            {
                using (SqlConnection con = new SqlConnection(strConn))
                {
                    using (SqlCommand com = new SqlCommand("prFinalSalesAddtionalDetailsData", con))
                    {
                        com.CommandType = CommandType.StoredProcedure;
                        com.Parameters.AddWithValue("@DISTID", sessionDistId);
                        com.Parameters.AddWithValue("@VOUCHERNO", dtSaleAdditionalData.Rows[row]["VoucherNumber"].ToString());
                        con.Open();
                        com.ExecuteNonQuery();
                    }
                }
            }
        }
        catch (Exception)
        {

        }
        
        return true;
    }

    /// <summary>
    /// Splits the first sheet into voucher detail rows and batch rows, and saves them when at least
    /// one voucher row is complete. A row carrying all required header values (distributor,
    /// voucher, hospital, surgeon, sales rep, surgery date and remark) is a voucher's first line.
    /// Any other data row is a continuation line that only adds batch data.
    /// </summary>
    public bool SeprateDataTable(DataTable dtData)
    {
        bool IsExcelImported = false;
        int rowcount=0;
        string strMsg = string.Empty;

        int totalRecCount1 = dtData.Rows.Count;

        DataTable dtSaleAdditionalData = new DataTable();
        dtSaleAdditionalData.Columns.Add("DistributorID");
        dtSaleAdditionalData.Columns.Add("VoucherNumber");
        dtSaleAdditionalData.Columns.Add("HospitalId");
        dtSaleAdditionalData.Columns.Add("SurgeonID");
        dtSaleAdditionalData.Columns.Add("SalesRepId");
        dtSaleAdditionalData.Columns.Add("Remark");
        dtSaleAdditionalData.Columns.Add("SurgeryDate");

        DataTable dtAllBatchNoData = new DataTable();
        dtAllBatchNoData.Columns.Add("DistributorID");
        dtAllBatchNoData.Columns.Add("VoucherNumber");
        dtAllBatchNoData.Columns.Add("ItemCode");
        dtAllBatchNoData.Columns.Add("BatchNo");

        DataTable dtBatchNoData = new DataTable();
        dtBatchNoData.Columns.Add("DistributorID");
        dtBatchNoData.Columns.Add("VoucherNumber");
        dtBatchNoData.Columns.Add("ItemCode");
        dtBatchNoData.Columns.Add("BatchNo");

        string strHospitalId = string.Empty;
        string HospitalErpcode = string.Empty;
        string VoucherDate = string.Empty;
        string Hospital = string.Empty;
        string VoucherNumber = string.Empty;
        string SurgeonId = string.Empty;
        string SurgeonErpCode = string.Empty;
        string SurgeonName = string.Empty;
        string SalesRepId = string.Empty;
        string ItemCode = string.Empty;
        string SalesRepName = string.Empty;
        string SurgeryDate = string.Empty;
        string Remark = string.Empty;
        string BatchNo = string.Empty;
        string DistributorId = string.Empty;
        string ItemName = string.Empty;
        string Quantity = string.Empty;

        try
        {
            // Starts at 1 to skip the header row, which was read as data.
            for (int i = 1; i < totalRecCount1; i++)
            {
                // An empty Y (the distributor on line rows) ends the loop by lowering its bound to
                // the current index.
                if (string.IsNullOrEmpty(dtData.Rows[i][24].ToString()))
                {
                    totalRecCount1 = i;
                }
                else
                {
                    if (!string.IsNullOrEmpty(dtData.Rows[i][0].ToString()) && !string.IsNullOrEmpty(dtData.Rows[i][2].ToString()) && !string.IsNullOrEmpty(dtData.Rows[i][8].ToString()) && !string.IsNullOrEmpty(dtData.Rows[i][11].ToString()) && !string.IsNullOrEmpty(dtData.Rows[i][14].ToString()) && !string.IsNullOrEmpty(dtData.Rows[i][17].ToString()) && !string.IsNullOrEmpty(dtData.Rows[i][16].ToString()))
                    {
                        DistributorId = dtData.Rows[i][0].ToString();
                        VoucherNumber = dtData.Rows[i][2].ToString();
                        strHospitalId = dtData.Rows[i][8].ToString();
                        SurgeonId = dtData.Rows[i][11].ToString();
                        SalesRepId = dtData.Rows[i][14].ToString();
                        // SurgeryDate and Remark are named the other way round from the columns
                        // they read. The Add call below swaps them back, so the table's
                        // SurgeryDate column gets Q and its Remark column gets R.
                        SurgeryDate = dtData.Rows[i][17].ToString();
                        Remark = dtData.Rows[i][16].ToString();
                        // The line values are named crosswise in the same way: BatchNo reads T
                        // (item code), ItemCode reads W (batch), ItemName reads X (voucher) and
                        // Quantity reads Y (distributor).
                        BatchNo = dtData.Rows[i][19].ToString();
                        ItemCode = dtData.Rows[i][22].ToString();
                        ItemName = dtData.Rows[i][23].ToString();
                        Quantity = dtData.Rows[i][24].ToString();
                        dtSaleAdditionalData.Rows.Add(DistributorId, VoucherNumber, strHospitalId, SurgeonId, SalesRepId, SurgeryDate, Remark);
                        // The values are added by position, so the batch table receives Y as
                        // DistributorID, X as VoucherNumber, T as ItemCode and W as BatchNo.
                        dtAllBatchNoData.Rows.Add(Quantity, ItemName, BatchNo, ItemCode);
                        rowcount++;
                    }
                    else
                    {
                        BatchNo = dtData.Rows[i][19].ToString();
                        ItemCode = dtData.Rows[i][22].ToString();
                        ItemName = dtData.Rows[i][23].ToString();
                        Quantity = dtData.Rows[i][24].ToString();
                        dtAllBatchNoData.Rows.Add(Quantity, ItemName, BatchNo, ItemCode);
                    } 
                }
            }
        }
        catch (Exception)
        {

        }        

        // Nothing is saved unless at least one complete voucher row was found.
        if (rowcount > 0)
        {
            for (int i = 0; i < dtAllBatchNoData.Rows.Count; i++)
            {
                // Only lines with a batch number typed in W are passed on.
                if (!string.IsNullOrEmpty(dtAllBatchNoData.Rows[i]["BatchNo"].ToString()))
                {
                    dtBatchNoData.Rows.Add(dtAllBatchNoData.Rows[i]["DistributorID"].ToString(), dtAllBatchNoData.Rows[i]["VoucherNumber"].ToString(), dtAllBatchNoData.Rows[i]["ItemCode"].ToString(), dtAllBatchNoData.Rows[i]["BatchNo"].ToString());
                }
            }
            IsExcelImported = SaveSalesAddtionalData(dtSaleAdditionalData, dtBatchNoData);
        }
        else
        {
            IsExcelImported = false;
        }

        return IsExcelImported;
    }

    /// <summary>
    /// Streams the saved workbook named in ViewState FileName as an attachment; Response.End stops
    /// the page after the flush.
    /// </summary>
    private void SaveFile()
    {
        string strFileName = (string)ViewState["FileName"];
        string filePath = Server.MapPath("SalesAdditionalDetailsSheet\\" + strFileName);
        System.Web.HttpResponse response = System.Web.HttpContext.Current.Response;
        response.ClearContent();
        response.Clear();
        response.ContentType = "application/xls";
        response.AddHeader("Content-Disposition", "attachment; filename=" + strFileName + ";");
        response.TransmitFile(filePath);
        response.Flush();
        Response.End();
    }
}
