/*
 * Edits one slab of a scheme in a page that runs as a child window. The query string supplies
 * schemeId, disType and id, where id is the slab number and an empty id means a new slab. On first
 * load, Page_Load fills the free-item and gift lists, adds unit descriptions from SCHEMEMASTER to
 * the quantity labels, and then does one of two things: for a new slab it shows the next slab
 * number, and for an existing slab it loads the saved values and records them as old values in
 * dtMasterInfo, which is kept in ViewState. btnAdd_Click rejects duplicate or incomplete input and
 * then calls UpdateSchemeSlabInLine, which inserts or updates the SchemeSlabs row inside a
 * transaction. That method fills in the new values of dtMasterInfo and passes them to LogEntry,
 * which turns the changed columns into before/after strings for a month-named audit table; each
 * overload of WriteToSelsalixAuditLog writes that table on its own connection.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
public partial class SchemeSlab : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper for label names, scalar queries, combo datasets, ID lookups and plain SQL
    /// execution; its results are read as strings, such as "0", or as DataSets.
    /// </summary>
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Logger used both for caught exceptions and for the numbered progress markers ("10", "20",
    /// "30", "50", "44") in UpdateSchemeSlabInLine.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Read from Session on first load and again on save; only the value "1" shows the contribution
    /// and additional-benefit fields and makes them required on save.
    /// </summary>
    string AdditionalRebate = "0";
    /// <summary>
    /// Filled from the settings row with id EditSchemeMaster; the value "0" together with a slab id
    /// hides the Add and Delete buttons.
    /// </summary>
    string IsEditScheme = String.Empty;

    /// <summary>
    /// Audit table with TableName, ColumnName, OldValue and NewValue. Because the page object is
    /// new on every request, the columns are added again in each Page_Load. Its rows hold the ten
    /// slab columns in a fixed order, and the update path addresses them by index 0 to 9.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Key written to the audit log in the form "schemeId:slab", set just before LogEntry is
    /// called.
    /// </summary>
    string strMasterId = "";
    /// <summary>
    /// Opened in Page_Load and btnAdd_Click for the slab queries and closed in each method's
    /// finally block.
    /// </summary>
    private OdbcConnection con;
    /// <summary>
    /// Used only for the two unit-of-measure lookups in Page_Load; the audit and update methods
    /// declare their own local conn, which hides this field.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cmd = new OdbcCommand();
    protected void Page_Load(object sender, EventArgs e)
    {
        // The query string is read on every request, so the scheme id still reaches hfSchemeid and
        // btnAdd_Click after a postback.
        string schemeId = Request.QueryString["schemeId"];
        hfSchemeid.Value = schemeId;
        string disType = Request.QueryString["disType"];
        string slabId = Request.QueryString["id"];
        // btnAdd_Click decides between insert and update from this label text, not from the query
        // string, so the label must keep the id across postbacks.
        lblSlabId.Text = slabId;
        string qry = "";
        lblErrorMsg.Text = "";
        lblFreeItem.Text = "Free " + cmGen.getLabelName("ITEM");
        // The columns must exist before any row is added, both by this method on first load and by
        // UpdateSchemeSlabInLine on an insert postback.
        dtMasterInfo.Columns.Add("TableName");
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");
        // Lists, labels and loaded values are filled only on the first request; after a postback
        // the controls keep their state through ViewState.
        if (!this.Page.IsPostBack)
        {
            try
            {
                // A missing session entry casts to null, which is not "1", so the optional fields
                // stay hidden.
                AdditionalRebate = (string)Session["AdditionalRebate"];
                if (AdditionalRebate == "1")
                {
                    lblContributionPer.Visible = true;
                    txtContributionPer.Visible = true;
                    lblAdditionalBenefit.Visible = true;
                    txtAdditionalBenefit.Visible = true;
                }
                else
                {
                    lblContributionPer.Visible = false;
                    txtContributionPer.Visible = false;
                    lblAdditionalBenefit.Visible = false;
                    txtAdditionalBenefit.Visible = false;
                }

                IsEditScheme = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='EditSchemeMaster'");
                // When a slab id is given and the setting is "0", the page opens an existing slab
                // without the Add and Delete buttons.
                if (Request.QueryString["id"] != "" && IsEditScheme == "0")
                {
                    btnAdd.Visible = false;
                    btnDelete.Visible = false;

                }

                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                qry = "";
                // The session criterion becomes a WHERE clause for the item list, with double
                // quotes turned into single quotes so that string literals suit SQL; an empty
                // criterion lists all items.
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    qry = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }
                cmbFreeItem.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT ItemId as Id, Item as Name FROM Pitem " + qry + " order by name");
                cmbFreeItem.DataTextField = "Name";
                cmbFreeItem.DataValueField = "id";
                cmbFreeItem.DataBind();

                // The placeholder goes at index 0, and btnAdd_Click treats index 0 as "no free
                // item". For a label ending in two characters such as " :", "Free Product :" is
                // cut to "Free Product" and the item becomes "Select Free Product", the same text
                // UpdateSchemeSlabInLine compares against.
                cmbFreeItem.Items.Insert(0, "Select " + lblFreeItem.Text.Substring(0, lblFreeItem.Text.Length - 2).Replace(":", ""));
                // Gifts are bound only when the query returns rows. The "Select Gift" placeholder
                // is inserted either way, so index 0 is always the placeholder and an empty gift
                // table leaves only that entry.
                DataSet ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select ID,GiftName from GiftMaster order by GiftName");
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        ddlGift.DataSource = ds;
                        ddlGift.DataTextField = "GiftName";
                        ddlGift.DataValueField = "id";
                        ddlGift.DataBind();
                    }
                }
                ddlGift.Items.Insert(0, "Select Gift");
               
                // ODBC binds "?" placeholders by position, so the parameter name does not matter,
                // only the order in which parameters are added.
                string _Qry = "select UOMDescription from UOMMaster where id in(select liftingUOM from SCHEMEMASTER where id= ?)";
                conn.Open();
                cmd = new OdbcCommand(_Qry, conn);
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value =schemeId;
                // ExecuteScalar gives null when no row matches and DBNull for a null column; both
                // end up as an empty string, which leaves the plain label without units.
                object obj = cmd.ExecuteScalar();
                string _qty = "";
                if (obj != null)
                {
                    _qty = obj.ToString();
                }
                if (_qty == "")
                {
                    // With no unit the label is "Lifting Quantity :"; with a unit such as "Box" it
                    // becomes "Lifting Quantity(Box) :".
                    lblLiftQty.Text = "Lifting Quantity :";
                }
                else
                {
                    lblLiftQty.Text = "Lifting Quantity(" + _qty + ") :";
                }
                _Qry = "select UOMDescription from UOMMaster where id in(select FreeQuantityUOM from SCHEMEMASTER where id= ?)";
                cmd = new OdbcCommand(_Qry, conn);
                cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = schemeId;
                obj = cmd.ExecuteScalar();
                string _freeQty = "";
                if (obj != null)
                {
                    _freeQty = obj.ToString();
                }
                if (_freeQty == "")
                {
                    lblFreeQty.Text = "Free Quantity :";
                }
                else
                {
                    lblFreeQty.Text = "Free Quantity(" + _freeQty + ") :";
                }

                // New slab: the shown number is the current maximum slab plus one, so a maximum of
                // 3 shows 4. With no slabs yet, MAX returns DBNull, which becomes "", and the
                // label stays hidden; the number actually saved is computed again inside
                // UpdateSchemeSlabInLine.
                if (slabId == "")
                {
                    btnAdd.Text = "Save";
                    string slabQry = "Select max(Slab) from schemeslabs where schemeslabs.schemeid = ?";
                    OdbcCommand slabComm = new OdbcCommand(slabQry, con);
                    slabComm.Parameters.Add(new OdbcParameter("Schemeid", OdbcType.VarChar)).Value = schemeId;                   
                    object objVal = slabComm.ExecuteScalar();
                    string slabVal = "";
                    if (objVal != null)
                    {
                        slabVal = objVal.ToString();
                    }
                    int slabNo = 0;
                    if (slabVal != "")
                    {
                        // The scalar query runs a second time here; its value is converted to an
                        // integer and incremented.
                        slabNo = Convert.ToInt32(slabComm.ExecuteScalar().ToString()) + 1;
                        lblNewslabid.Text = Convert.ToString(slabNo);
                        lblNewslabid.Visible = true;
                    }
                }
                else
                {
                    // Existing slab: the stored row is copied into the form, and each column is
                    // also recorded as an old value for the audit.
                    btnAdd.Text = "Save";
                    string slabQry = "select LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit from SchemeSlabs where Schemeid = ? and slab = ?";
                    OdbcCommand slabComm = new OdbcCommand(slabQry, con);
                    slabComm.Parameters.Add(new OdbcParameter("Schemeid", OdbcType.VarChar)).Value = schemeId;
                    slabComm.Parameters.Add(new OdbcParameter("slab", OdbcType.VarChar)).Value = slabId;
                    OdbcDataReader slabread = slabComm.ExecuteReader();
                    // A missing row leaves the form empty and ViewState without dtMasterInfo.
                    if (slabread.HasRows == true && slabread.Read())
                    {

                        txtLiftQty.Text = slabread["LiftingQuantity"].ToString();
                        cmbFreeItem.SelectedValue = slabread["FreeItemId"].ToString();
                        txtFreeQty.Text = slabread["FreeItemQuantity"].ToString();
                        txtDiscount.Text = slabread["DiscountRate"].ToString();
                        txtSlabName.Text = slabread["SlabName"].ToString();
                        ddlCashDisType.SelectedValue = slabread["CashDiscountType"].ToString();
                        ddlGift.SelectedValue = slabread["GiftId"].ToString();
                        txtGiftQuantity.Text = slabread["GiftQuantity"].ToString();
                        txtContributionPer.Text = slabread["ContributionPercentage"].ToString();
                        txtAdditionalBenefit.Text = slabread["AdditionalBenefit"].ToString();


                        // These ten rows set the index order (0 LiftingQuantity through 9
                        // AdditionalBenefit) that UpdateSchemeSlabInLine relies on when it writes
                        // NewValue by position, so any change here must be mirrored there.
                        dtMasterInfo.Rows.Add("SchemeMaster", "LiftingQuantity", slabread["LiftingQuantity"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "FreeItemId", slabread["FreeItemId"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "FreeItemQuantity", slabread["FreeItemQuantity"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "DiscountRate", slabread["DiscountRate"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "SlabName", slabread["SlabName"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "CashDiscountType", slabread["CashDiscountType"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "GiftId", slabread["GiftId"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "GiftQuantity", slabread["GiftQuantity"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "ContributionPercentage", slabread["ContributionPercentage"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "AdditionalBenefit", slabread["AdditionalBenefit"].ToString(), "");
                        // ViewState carries the old values to the save postback, where the update
                        // path reads them back.
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                    }
                }

            }
            catch (OdbcException ex1)
            {
                exp.WriteToLog("SchemeSlab ASPX.CS Class, Page_load Event", ex1.ToString());
            }
            finally
            {
                // Both connections are closed only if they reached the Open state, so a failure
                // before either Open needs no extra cleanup for that connection.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
    }
    /// <summary>
    /// Validates the form against the existing slabs of the same scheme and saves only when every
    /// check passes; each failed check sets lblErrorMsg and leaves the window open.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        string schemeId = Request.QueryString["schemeId"];
        string slabqry = "";
        string freeId = "";
        string giftId = "";
        try
        {
            AdditionalRebate = (string)Session["AdditionalRebate"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.Open();
            // When editing, this fragment excludes the slab being edited from the duplicate
            // checks, so a slab does not match against its own saved row.
            if (lblSlabId.Text != "")
            {
                slabqry = " and slab <> ?";
            }
            // A placeholder selection is stored as "0" for both the free item and the gift.
            if (cmbFreeItem.SelectedIndex == 0)
            {
                freeId = "0";
            }
            else
            {
                freeId = cmbFreeItem.SelectedValue;
            }
            if (ddlGift.SelectedIndex == 0)
            {
                giftId = "0";
            }
            else
            {
                giftId =  ddlGift.SelectedValue;
            }
            string qry = "";
            if (lblSlabId.Text != "")
            {
                // First check: a slab in the same scheme with the same lifting quantity, free
                // item, free quantity, discount type and rate counts as a duplicate.
                qry = "Select SchemeId from SchemeSlabs where liftingquantity= ? and freeitemid= ? and freeitemquantity= ? and discounttype= ? and discountrate= ? and schemeid= ? and slab <> ?";
            }
            else
            {
                qry = "Select SchemeId from SchemeSlabs where liftingquantity= ? and freeitemid= ? and freeitemquantity= ? and discounttype= ? and discountrate= ? and schemeid= ?";
            }
            OdbcCommand MyCmd = new OdbcCommand(qry, con);
            MyCmd.Parameters.Add(new OdbcParameter("liftingquantity", OdbcType.VarChar)).Value = txtLiftQty.Text;
            MyCmd.Parameters.Add(new OdbcParameter("freeitemid", OdbcType.VarChar)).Value = freeId;
            MyCmd.Parameters.Add(new OdbcParameter("freeitemquantity", OdbcType.VarChar)).Value = txtFreeQty.Text;
            // The discount type comes from the query string, not from any form control, so it
            // stays fixed for the whole page.
            MyCmd.Parameters.Add(new OdbcParameter("discounttype", OdbcType.VarChar)).Value = Request.QueryString["disType"];
            MyCmd.Parameters.Add(new OdbcParameter("discountrate", OdbcType.VarChar)).Value = txtDiscount.Text;
            MyCmd.Parameters.Add(new OdbcParameter("schemeid", OdbcType.VarChar)).Value = schemeId;
            // The slab parameter is added last because its "?" is the last placeholder in the
            // editing query.
            if (lblSlabId.Text != "")
            {
                MyCmd.Parameters.Add(new OdbcParameter("slab", OdbcType.VarChar)).Value = lblSlabId.Text;
            }
            OdbcDataReader dr = MyCmd.ExecuteReader();
            if (dr.HasRows)
            {
                lblErrorMsg.Text = "Slab With This Data Is Already Exist";
            }
            else if (txtFreeQty.Text.Trim() != "" && Convert.ToDecimal(txtFreeQty.Text) > 0 && cmbFreeItem.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Please select " + lblFreeItem.Text.Substring(0, lblFreeItem.Text.Length - 2);
            }
            else if (txtGiftQuantity.Text.Trim() != "" && Convert.ToDecimal(txtGiftQuantity.Text) > 0 && ddlGift.SelectedIndex == 0)
            {
                lblErrorMsg.Text = "Please select Gift";
            }
            else
            {
                // With additional rebate on, the save is refused only when both contribution and
                // additional benefit are blank or "0". For example, contribution "5" with a blank
                // benefit passes.
                if (AdditionalRebate == "1")
                {
                    if (txtContributionPer.Text.Trim() == "0" || txtContributionPer.Text.Trim() == "")
                    {
                        if (txtAdditionalBenefit.Text.Trim() == "0" || txtAdditionalBenefit.Text.Trim() == "")
                        {
                            lblErrorMsg.Text = "Please select Contribution Percentage and Additional Benefit.";
                            // Returning here still runs the finally block, which closes con.
                            return;
                        }
                    }
                }
                // Second check: the lifting quantity alone must be unique within the scheme, even
                // when the other slab values differ.
                qry = "Select SchemeId from SchemeSlabs where liftingquantity= ? and schemeid= ?" + slabqry;
                MyCmd = new OdbcCommand(qry, con);
                MyCmd.Parameters.Add(new OdbcParameter("liftingquantity", OdbcType.VarChar)).Value = txtLiftQty.Text;
                MyCmd.Parameters.Add(new OdbcParameter("schemeid", OdbcType.VarChar)).Value = schemeId;
                if (lblSlabId.Text != "")
                {
                    MyCmd.Parameters.Add(new OdbcParameter("slab", OdbcType.VarChar)).Value = lblSlabId.Text;
                }
                dr = MyCmd.ExecuteReader();
                if (dr.HasRows)
                {
                    lblErrorMsg.Text = "Same Lifting Quantity Not Allowed For A Same Scheme";
                }
                else
                {
                    // An empty lblSlabId makes UpdateSchemeSlabInLine insert a new slab; a
                    // non-empty one makes it update that slab.
                    UpdateSchemeSlabInLine(ConfigurationSettings.AppSettings["ConnectionString"], schemeId, txtLiftQty.Text, Request.QueryString["disType"], txtDiscount.Text.Trim(), freeId, txtFreeQty.Text, lblSlabId.Text, txtSlabName.Text.Trim(), ddlCashDisType.SelectedValue, giftId, txtGiftQuantity.Text, txtContributionPer.Text.Trim(), txtAdditionalBenefit.Text.Trim());
                    lblErrorMsg.Text = "";
                    // The scripts written to the response click the element with id ctl14_Button2
                    // in the window that opened this page and then close this window.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('ctl14_Button2').click(); }</script>");
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");
                }
            }
        }
        catch (OdbcException ex1)
        {
            exp.WriteToLog("SchemeSlab ASPX.CS Class, btnAdd_Click Event", ex1.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Closes the child window by writing a script to the response, without saving anything.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    #region Write_To_Selsalix_AuditLog
    /// <summary>
    /// Writes a marker row that holds only a description, with empty operation type and
    /// before/after values; UpdateSchemeSlabInLine calls it before and after each insert or update.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        String _query = string.Empty;
        try
        {
            // The SQL builds a table suffix from the year followed by a two-digit month: month 3
            // becomes LEFT('0'+'3', 2) = "03", and month 11 stays "11".
            String _currentMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then " +
                                                                                                             "CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            String _isTableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + _currentMonth + "'");

            // A count of "0" means this month's table does not exist yet, so the stored procedure
            // is asked to create it before the insert.
            if (_isTableExists == "0")
            {
                _query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], _query);
            }

            _query = "insert into  SelsalixAuditLog_" + _currentMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                     "values(?,?,?,?,?,?,?,?,?,?)";

            OdbcConnection conn = new OdbcConnection();
            OdbcCommand Cmd = new OdbcCommand();

            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            Cmd = new OdbcCommand(_query, conn);
            Cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["UserId"];
            // MasterId here is the query-string Id, which is empty when a new slab is being added.
            Cmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
            // This parameter receives the current date and time.
            Cmd.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = DateTime.Now;
            Cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = System.IO.Path.GetFileName(Request.Path);
            Cmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
            Cmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = "";
            Cmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = "";
            Cmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = "";
            Cmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (String)Session["IPAddress"];
            Cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;

            // The insert runs on its own connection and not inside any transaction of the caller.
            Cmd.ExecuteNonQuery();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }
    #endregion

    /// <summary>
    /// Inserts or updates one SchemeSlabs row inside a single ODBC transaction and then logs the
    /// change; an empty slabNo means insert. Nothing is written when GetID does not return a
    /// positive value for the scheme id.
    /// </summary>
    private void UpdateSchemeSlabInLine(string ConnectionString, string mId, string liftQty, string disType, string disRate, string freeProduct, string freeQty, string slabNo, string SlabName, string CashDiscountType, string GiftId, string GiftQuantity, string ContributionPer, string AdditionalBenefit)
    {
        // write error details to Session for Client side Logging
        HttpContext.Current.Session["ErrorLocation"] = "SchemeSlabs.aspx.cs UpdateSchemeSlabInLine";
        // Each step overwrites ErrorPosition, so after a failure the session holds the last
        // position reached.
        HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";

        GenClass _cmGenLocal = new GenClass();
        OdbcConnection conn = new OdbcConnection();
        OdbcCommand Cmd = new OdbcCommand();
        OdbcTransaction transaction = null;
        HttpContext.Current.Session["ErrorPosition"] = "After Creating Objects";
        try
        {
            exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine ", "10");
            String StrSql;            
            string itemlbl = cmGen.getLabelName("ITEM");
            #region Initialization And Connection Open
            // Turns the free-item placeholder text into "0" in case the text itself arrives as the
            // value; for a label "Product :" it matches "Select Free Product".
            if (freeProduct == "Select Free " + itemlbl.Substring(0, itemlbl.Length - 2))
                freeProduct = "0";
            conn.ConnectionString = ConnectionString;
            conn.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";


            // Once the transaction starts, every command on this connection needs its Transaction
            // property set, which is why each command below assigns it before it runs.
            transaction = conn.BeginTransaction();

            Cmd.Connection = conn;
            Cmd.Transaction = transaction;

            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            #endregion Initialization And Connection Open

            int iUser = 0;

            exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "20");

            // The scheme must resolve to a positive value from GetID; otherwise both branches are
            // skipped and the commit runs with no changes.
            iUser = cmGen.GetID(ConnectionString, "SchemeMaster", "id", mId);

            #region Insert Or Update To Master
            if (iUser > 0)
            {
                if (slabNo == "")
                {
                    string slabQry = "Select max(Slab) from schemeslabs where schemeslabs.schemeid= ?";
                    OdbcCommand slabComm = new OdbcCommand(slabQry, conn);
                    slabComm.Parameters.Add(new OdbcParameter("schemeid", OdbcType.VarChar)).Value = mId;
                    // The MAX query reads inside the same transaction as the insert that follows.
                    slabComm.Transaction = transaction;
                    int slabNumber = 0;
                    // MAX over no rows gives DBNull, which becomes "", so the first slab is 1;
                    // otherwise the maximum is read again and incremented, so a maximum of 2 gives
                    // 3.
                    if (slabComm.ExecuteScalar().ToString() != "")
                    {
                        slabNumber = Convert.ToInt32(slabComm.ExecuteScalar().ToString()) + 1;
                    }
                    else
                    {
                        slabNumber = 1;
                    }
                    exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "30");
                    // The audit markers go through a separate connection, so they are written even
                    // if this transaction later rolls back.
                    WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Add");
                    StrSql = "Insert Into SchemeSlabs(SchemeId,Slab,LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit) Values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                    Cmd = new OdbcCommand(StrSql, conn);
                    Cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = mId;
                    Cmd.Parameters.Add(new OdbcParameter("Slab", OdbcType.VarChar)).Value = slabNumber;
                    Cmd.Parameters.Add(new OdbcParameter("LiftingQuantity", OdbcType.VarChar)).Value = liftQty;
                    Cmd.Parameters.Add(new OdbcParameter("FreeItemId", OdbcType.VarChar)).Value = freeProduct;
                    Cmd.Parameters.Add(new OdbcParameter("FreeItemQuantity", OdbcType.VarChar)).Value = freeQty;
                    Cmd.Parameters.Add(new OdbcParameter("DiscountType", OdbcType.VarChar)).Value = disType;
                    Cmd.Parameters.Add(new OdbcParameter("DiscountRate", OdbcType.VarChar)).Value = disRate;
                    Cmd.Parameters.Add(new OdbcParameter("SlabName", OdbcType.VarChar)).Value = SlabName;
                    Cmd.Parameters.Add(new OdbcParameter("CashDiscountType", OdbcType.VarChar)).Value = CashDiscountType;
                    Cmd.Parameters.Add(new OdbcParameter("GiftId", OdbcType.VarChar)).Value = GiftId;
                    Cmd.Parameters.Add(new OdbcParameter("GiftQuantity", OdbcType.VarChar)).Value = GiftQuantity;
                    Cmd.Parameters.Add(new OdbcParameter("ContributionPercentage", OdbcType.VarChar)).Value = ContributionPer;
                    Cmd.Parameters.Add(new OdbcParameter("AdditionalBenefit", OdbcType.VarChar)).Value = AdditionalBenefit;
                    Cmd.Transaction = transaction;
                    Cmd.ExecuteNonQuery();


                    exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "50");

                    #region Initialize For Audit Trail

                    // On an insert postback the table has columns but no rows, so these are its
                    // only rows: old value empty, new value the saved one.
                    dtMasterInfo.Rows.Add("SchemeMaster", "LiftingQuantity", "", liftQty);
                    dtMasterInfo.Rows.Add("SchemeMaster", "FreeItemId", "", freeProduct);
                    dtMasterInfo.Rows.Add("SchemeMaster", "FreeItemQuantity", "", freeQty);
                    dtMasterInfo.Rows.Add("SchemeMaster", "DiscountRate", "", disRate);
                    dtMasterInfo.Rows.Add("SchemeMaster", "SlabName", "", SlabName);
                    dtMasterInfo.Rows.Add("SchemeMaster", "CashDiscountType", "", CashDiscountType);
                    dtMasterInfo.Rows.Add("SchemeMaster", "GiftId", "", GiftId);
                    dtMasterInfo.Rows.Add("SchemeMaster", "GiftQuantity", "", GiftQuantity);
                    dtMasterInfo.Rows.Add("SchemeMaster", "ContributionPercentage", "", ContributionPer);
                    dtMasterInfo.Rows.Add("SchemeMaster", "AdditionalBenefit", "", AdditionalBenefit);
                    // For example, scheme "12" with slab 4 gives the key "12:4".
                    strMasterId = mId + ":" + slabNumber;
                    // The empty operation type lets LogEntry choose the operation, which it does
                    // from the query-string Id.
                    LogEntry(dtMasterInfo, strMasterId, "");//Audit Trail
                    WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Add");
                    #endregion

                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeSlab insert";
                }
                else
                {
                    // The per-request table is replaced by the copy saved in ViewState on first
                    // load, whose rows already hold the old values.
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Update");
                    StrSql = "UPDATE SchemeSlabs Set LiftingQuantity= ?,FreeItemId= ?,FreeItemQuantity= ?,DiscountType= ?,DiscountRate= ?,SlabName= ?,CashDiscountType = ?,GiftId = ?,GiftQuantity = ?,ContributionPercentage= ?,AdditionalBenefit= ? where SchemeId= ? and Slab= ?";


                    Cmd = new OdbcCommand(StrSql, conn);
                    Cmd.Parameters.Add(new OdbcParameter("LiftingQuantity", OdbcType.VarChar)).Value = liftQty;
                    Cmd.Parameters.Add(new OdbcParameter("FreeItemId", OdbcType.VarChar)).Value = freeProduct;
                    Cmd.Parameters.Add(new OdbcParameter("FreeItemQuantity", OdbcType.VarChar)).Value = freeQty;
                    Cmd.Parameters.Add(new OdbcParameter("DiscountType", OdbcType.VarChar)).Value = disType;
                    Cmd.Parameters.Add(new OdbcParameter("DiscountRate", OdbcType.VarChar)).Value = disRate;
                    Cmd.Parameters.Add(new OdbcParameter("SlabName", OdbcType.VarChar)).Value = SlabName;
                    Cmd.Parameters.Add(new OdbcParameter("CashDiscountType", OdbcType.VarChar)).Value = CashDiscountType;
                    Cmd.Parameters.Add(new OdbcParameter("GiftId", OdbcType.VarChar)).Value = GiftId;
                    Cmd.Parameters.Add(new OdbcParameter("GiftQuantity", OdbcType.VarChar)).Value = GiftQuantity;
                    Cmd.Parameters.Add(new OdbcParameter("ContributionPercentage", OdbcType.VarChar)).Value = ContributionPer;
                    Cmd.Parameters.Add(new OdbcParameter("AdditionalBenefit", OdbcType.VarChar)).Value = AdditionalBenefit;
                    Cmd.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = mId;
                    // The slab number is sent as an integer here, so slabNo must parse as an
                    // Int32.
                    Cmd.Parameters.Add(new OdbcParameter("Slab", OdbcType.Int)).Value = Convert.ToInt32(slabNo);
                    Cmd.Transaction = transaction;
                    Cmd.ExecuteNonQuery();
                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";

                    #region Initialize For Audit Trail

                    // Positions 0 to 9 match the row order added in Page_Load; an update only logs
                    // properly when the ViewState copy holds all ten rows.
                    dtMasterInfo.Rows[0]["NewValue"] = liftQty;
                    dtMasterInfo.Rows[1]["NewValue"] = freeProduct;
                    dtMasterInfo.Rows[2]["NewValue"] = freeQty;
                    dtMasterInfo.Rows[3]["NewValue"] = disRate;
                    dtMasterInfo.Rows[4]["NewValue"] = SlabName;
                    dtMasterInfo.Rows[5]["NewValue"] = CashDiscountType;
                    dtMasterInfo.Rows[6]["NewValue"] = GiftId;
                    dtMasterInfo.Rows[7]["NewValue"] = GiftQuantity;
                    dtMasterInfo.Rows[8]["NewValue"] = ContributionPer;
                    dtMasterInfo.Rows[9]["NewValue"] = AdditionalBenefit;
                    strMasterId = mId + ":" + slabNo;
                    LogEntry(dtMasterInfo, strMasterId, "");//Audit Trail
                    WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Update");
                    #endregion
                    exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "44");
                }
            }
            #endregion Insert Or Update To Master

            // Attempt to commit the transaction.
            transaction.Commit();
        }

        catch (OdbcException ex)
        {
            // Attempt to roll back the transaction.
            if (transaction != null)
                transaction.Rollback();
            // The exception is logged and not rethrown, so btnAdd_Click goes on to close the
            // window even after a rollback.
            exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", ex.ToString());
            Console.WriteLine(ex.Message.ToString());
        }
        finally
        {
            // The connection is closed on every path, after either commit or rollback.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    /// <summary>
    /// Builds before/after strings from the rows whose trimmed old and new values differ, then
    /// writes one audit row. A non-empty query-string Id with an empty operation type means Update,
    /// a non-empty type means the delete branch, and an empty Id means Insert.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        String OperationType = string.Empty;
        String OldValue = string.Empty;
        String NewValue = string.Empty;
        try
        {
            OldValue = "";
            NewValue = "";
            // The operation is chosen from the query-string Id, not from the branch the caller
            // took.
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        // Only changed columns are listed. For example, LiftingQuantity changing
                        // from "100" to "150" adds "LiftingQuantity:100;" to the old string and
                        // "LiftingQuantity:150;" to the new one.
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            OldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            NewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }

                    if (!string.IsNullOrEmpty(OldValue))
                    {
                        // The prefix is added only when at least one column changed, so an
                        // unchanged save produces empty strings.
                        OldValue = "SchemeSlabs_U_[" + OldValue;
                    }

                    if (!string.IsNullOrEmpty(NewValue))
                    {
                        NewValue = "SchemeSlabs_U_[" + NewValue;
                    }

                }
                else //for Delete
                {
                    // The delete branch records only the old values; NewValue stays empty.
                    NewValue = "";

                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            OldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                        }
                    }

                    if (!string.IsNullOrEmpty(OldValue))
                    {
                        OldValue = "SchemeSlabs_D_[" + OldValue;
                    }
                }
            }
            else
            {
                strOperationType = "Insert";
                OldValue = "";

                // Against an empty old value, every non-blank new value counts as changed, so
                // blank fields are left out of insert logs.
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        NewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                    }
                }

                if (!string.IsNullOrEmpty(NewValue))
                {
                    NewValue = "SchemeSlabs_I_[" + NewValue;
                }
            }

            // The last ";" is replaced with "]": "SchemeSlabs_U_[LiftingQuantity:100;" becomes
            // "SchemeSlabs_U_[LiftingQuantity:100]".
            if (OldValue.Length > 0)
            {
                OldValue = OldValue.Substring(0, OldValue.Length - 1);
                OldValue += "]";
            }

            if (NewValue.Length > 0)
            {
                NewValue = NewValue.Substring(0, NewValue.Length - 1);
                NewValue += "]";
            }

            // No audit row is written when nothing changed.
            if (!string.IsNullOrEmpty(OldValue) || !string.IsNullOrEmpty(NewValue))
            {
                WriteToSelsalixAuditLog("", MasterId, OldValue, NewValue, strOperationType);
            }


        }
        catch (Exception ex)
        {
            // Any exception, including one from a missing column in the table passed in, is logged
            // and swallowed.
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }

    /// <summary>
    /// Like the one-argument overload, this uses the same month-named table and creates it when
    /// missing, but it also records the key, the operation and the before/after strings from
    /// LogEntry.
    /// </summary>
    private void WriteToSelsalixAuditLog(String ChangeDescription, String MasterId, String OldValue, String NewValue, String OperationType)
    {
        String _query = string.Empty;
        try
        {
            String _currentMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then " +
                                                                                                             "CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            String _isTableExists = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + _currentMonth + "'");

            if (_isTableExists == "0")
            {
                _query = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], _query);
            }

            _query = "insert into SelsalixAuditLog_" + _currentMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                     "values(?,?,?,?,?,?,?,?,?,?)";

            OdbcConnection conn = new OdbcConnection();
            OdbcCommand Cmd = new OdbcCommand();
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            conn.Open();
            Cmd = new OdbcCommand(_query, conn);
            Cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["UserId"];
            // The key comes from the caller, such as "12:4", rather than from the query string.
            Cmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = MasterId;
            Cmd.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = DateTime.Now;
            Cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = System.IO.Path.GetFileName(Request.Path);
            Cmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
            Cmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = OperationType;
            Cmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = OldValue;
            Cmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = NewValue;
            Cmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (String)Session["IPAddress"];
            Cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;

            // The insert runs on its own connection, outside the caller's transaction.
            Cmd.ExecuteNonQuery();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        catch (Exception ex)
        {
            // Audit failures are logged and swallowed, so LogEntry and the save flow continue.
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }

}
