/*
 * Adds or edits one row of SchemeSlabs, keyed by scheme id and slab number, for the scheme named
 * in the query string. On first load it fills the free-item and gift lists and puts unit names
 * into the quantity labels. When an id is given, it also loads that slab's fields and keeps their
 * old values in a column/old/new table stored in ViewState. Saving runs duplicate and input
 * checks, then UpdateSchemeSlabInLine inserts or updates the row inside a transaction and records
 * the new values in that table. LogEntry then writes a before/after row into a month-named audit
 * table, and the page clicks a control in its opener window and closes itself.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

public class SchemeSlab : System.Web.UI.Page
{
    /// <summary>
    /// Page-level connection opened in Page_Load and btnAdd_Click and closed in their finally
    /// blocks; ScalarText runs on it, so it may only be called while this connection is open.
    /// </summary>
    private OdbcConnection con;

    protected HiddenField hfSchemeid;
    protected Label lblSlab;
    protected Label lblSlabId;
    protected Label lblNewslabid;
    protected Label lblDiscType;
    protected Label lblType;
    protected Label lblLiftQty;
    protected TextBox txtLiftQty;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected Label lblDiscount;
    protected TextBox txtDiscount;
    protected Label lblFreeItem;
    protected DropDownList cmbFreeItem;
    protected Label lblFreeQty;
    protected TextBox txtFreeQty;
    protected Label SlabName;
    protected TextBox txtSlabName;
    protected Label lblCashDisType;
    protected DropDownList ddlCashDisType;
    protected Label lblGift;
    protected DropDownList ddlGift;
    protected Label lblGiftQuantity;
    protected TextBox txtGiftQuantity;
    protected Label lblContributionPer;
    protected TextBox txtContributionPer;
    protected Label lblAdditionalBenefit;
    protected TextBox txtAdditionalBenefit;
    protected Label lblErrorMsg;
    protected Button btnAdd;
    protected Button btnDelete;
    protected Button btnCancel;
    protected HtmlForm form1;
    
    private GenClass cmGen = new GenClass();
    private Export exp = new Export();
    /// <summary>
    /// Reloaded from Session["AdditionalRebate"] in both Page_Load and btnAdd_Click; only the exact
    /// string "1" shows the contribution and additional benefit fields and turns on their save
    /// check.
    /// </summary>
    private string AdditionalRebate = "0";
    /// <summary>
    /// Holds the value read from the settings row 'EditSchemeMaster' on first load; "0" hides Save
    /// and Delete when an id is present.
    /// </summary>
    string IsEditScheme = string.Empty;
    /// <summary>
    /// One row per audited column, with TableName, ColumnName, OldValue and NewValue. The update
    /// path reads the copy saved in ViewState by position, so rows 0 to 9 must stay in the field
    /// order used in Page_Load.
    /// </summary>
    private DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Key handed to LogEntry as "schemeId:slab"; for example scheme 12, slab 3 gives "12:3".
    /// </summary>
    string strMasterId = "";
    /// <summary>
    /// The query-string reads and the table columns run on every request; the list filling and
    /// field loading run only on the first load.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        
        string schemeId = Request.QueryString["schemeId"];
        hfSchemeid.Value = schemeId;
        string discType = Request.QueryString["disType"];
        string id = Request.QueryString["id"];
        // An empty slab id means add mode; btnAdd_Click and UpdateSchemeSlabInLine both branch on
        // this label's text after postback.
        lblSlabId.Text = id;
        string strSql = "";
        lblErrorMsg.Text = "";

        lblFreeItem.Text = "Free " + cmGen.getLabelName("ITEM");
        // The insert path adds rows to this fresh table during a postback, so its columns must be
        // created on every request, not only the first.
        dtMasterInfo.Columns.Add("TableName");
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");

        if (!Page.IsPostBack)
        {
            try
            {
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

                IsEditScheme = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], @"select name from settings where id='EditSchemeMaster'");
                // The test compares with the empty string, so an absent id parameter (null) also
                // passes it; with the setting "0" the page then hides Save and Delete.
                if ((Request.QueryString["id"] != "") && (IsEditScheme == "0"))
                {
                    btnAdd.Visible = false;
                    btnDelete.Visible = false;
                }

                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                strSql = "";
                // The session criteria becomes a WHERE clause for the item list, with double
                // quotes turned into single quotes; an empty value lists every item. The session
                // value must not be null, or ToString throws here.
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    strSql = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }
                cmbFreeItem.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT ItemId as Id, Item as Name FROM Pitem " + strSql + " order by name");
                cmbFreeItem.DataTextField = "Name";
                cmbFreeItem.DataValueField = "id";
                cmbFreeItem.DataBind();
                // The placeholder is the label text minus its last two characters and any colons;
                // if getLabelName returned "Item :", the label is "Free Item :" and the
                // placeholder "Select Free Item". It sits at index 0, which btnAdd_Click turns
                // into free item id "0".
                cmbFreeItem.Items.Insert(0, "Select " + lblFreeItem.Text.Substring(0, lblFreeItem.Text.Length - 2).Replace(":", ""));

                DataSet ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select ID,GiftName from GiftMaster order by GiftName");
                // The gift list is bound only when the query returns rows, but "Select Gift" is
                // inserted at index 0 in every case, so SelectedIndex 0 always means no gift.
                if(ds.Tables.Count>0 && ds.Tables[0].Rows.Count>0 )
                {
                    ddlGift.DataSource = ds;
                    ddlGift.DataTextField = "GiftName";
                    ddlGift.DataValueField = "id";
                    ddlGift.DataBind();
                }
                ddlGift.Items.Insert(0, "Select Gift");


                // ScalarText returns "" for no row or a NULL unit, which gives the plain label; a
                // unit such as "Box" gives "Lifting Quantity(Box) :".
                string LiftUOM = ScalarText("select UOMDescription from UOMMaster where id in(select liftingUOM from SCHEMEMASTER where id=?)", schemeId);
                if (LiftUOM == "")
                    lblLiftQty.Text = "Lifting Quantity :";
                else
                    lblLiftQty.Text = "Lifting Quantity(" + LiftUOM + ") :";

                string FreeUOM = ScalarText("select UOMDescription from UOMMaster where id in(select FreeQuantityUOM from SCHEMEMASTER where id=?)", schemeId);
                if (FreeUOM == "")
                    lblFreeQty.Text = "Free Quantity :";
                else
                    lblFreeQty.Text = "Free Quantity(" + FreeUOM + ") :";

                // Add mode shows MAX(Slab)+1 only as a hint; for example slabs 1 to 3 show 4. With
                // no slabs, MAX returns DBNull, whose ToString is "", so the label stays hidden.
                // UpdateSchemeSlabInLine works out the real number again at save.
                if (id == "")
                {
                    btnAdd.Text = "Save";
                    OdbcCommand cmd1 = new OdbcCommand("Select max(Slab) from schemeslabs where schemeslabs.schemeid=?", con);
                    cmd1.Parameters.AddWithValue("@schemeId", schemeId ?? "");
                    int slab = 0;
                    if (cmd1.ExecuteScalar().ToString() != "")
                    {
                        slab = Convert.ToInt32(cmd1.ExecuteScalar().ToString()) + 1;
                        lblNewslabid.Text = Convert.ToString(slab);
                        lblNewslabid.Visible = true;
                    }
                }
                else
                {
                    btnAdd.Text = "Save";
                    // Edit mode reads the one slab matching the scheme id and the slab number
                    // given as id; no matching row leaves the fields empty and the audit table
                    // unsaved.
                    strSql = "select LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit from SchemeSlabs where Schemeid = ? and slab = ?";

                    OdbcCommand cmd = new OdbcCommand(strSql, con);
                    cmd.Parameters.AddWithValue("@schemeId", schemeId ?? "");
                    cmd.Parameters.AddWithValue("@slab", id ?? "");
                    OdbcDataReader dr = cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        txtLiftQty.Text = dr["LiftingQuantity"].ToString();
                        // Each stored FreeItemId, CashDiscountType and GiftId must match an item
                        // in its list, since assigning a SelectedValue that is absent from a bound
                        // list throws.
                        cmbFreeItem.SelectedValue = dr["FreeItemId"].ToString();
                        txtFreeQty.Text = dr["FreeItemQuantity"].ToString();
                        txtDiscount.Text = dr["DiscountRate"].ToString();
                        txtSlabName.Text = dr["SlabName"].ToString();
                        ddlCashDisType.SelectedValue = dr["CashDiscountType"].ToString();
                        ddlGift.SelectedValue = dr["GiftId"].ToString();
                        txtGiftQuantity.Text = dr["GiftQuantity"].ToString();
                        txtContributionPer.Text = dr["ContributionPercentage"].ToString();
                        txtAdditionalBenefit.Text = dr["AdditionalBenefit"].ToString();

                        // The ten old values go in a fixed order that UpdateSchemeSlabInLine
                        // indexes by position: 0 is LiftingQuantity and 9 is AdditionalBenefit.
                        // NewValue stays empty until save, and ViewState carries the table to the
                        // postback.
                        dtMasterInfo.Rows.Add("SchemeMaster", "LiftingQuantity", dr["LiftingQuantity"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "FreeItemId", dr["FreeItemId"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "FreeItemQuantity", dr["FreeItemQuantity"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "DiscountRate", dr["DiscountRate"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "SlabName", dr["SlabName"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "CashDiscountType", dr["CashDiscountType"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "GiftId", dr["GiftId"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "GiftQuantity", dr["GiftQuantity"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "ContributionPercentage", dr["ContributionPercentage"].ToString(), "");
                        dtMasterInfo.Rows.Add("SchemeMaster", "AdditionalBenefit", dr["AdditionalBenefit"].ToString(), "");
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                    }
                }
            }
            catch (OdbcException Ex)
            {
                // Only ODBC errors are caught and logged here; any other exception leaves the
                // method after the finally block closes the connection.
                exp.WriteToLog("SchemeSlab ASPX.CS Class, Page_load Event", Ex.ToString());
            }
            finally
            {
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    }
    /// <summary>
    /// Checks run in a fixed order, and the first failure shows its message and stops: exact
    /// duplicate, free quantity without an item, gift quantity without a gift, the
    /// additional-rebate fields, then a repeated lifting quantity. Only then does it save.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        string schemeId = Request.QueryString["schemeId"];
        string strSql = "";
        string itemId = "";
        string giftId = "";

        try
        {
            AdditionalRebate = (string)Session["AdditionalRebate"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.Open();
            // In edit mode " and slab <> ?" keeps the slab being edited out of both duplicate
            // queries. Its parameter is always added last, to fill the final placeholder.
            if (lblSlabId.Text != "")
            {
                strSql = " and slab <> ?";
            }
            // Index 0 is the placeholder, so "no free item" and "no gift" are both stored as id
            // "0".
            if (cmbFreeItem.SelectedIndex == 0) { itemId = "0"; }
            else { itemId = cmbFreeItem.SelectedValue; }

            if (ddlGift.SelectedIndex == 0) { giftId = "0"; }
            else { giftId = ddlGift.SelectedValue; }

            //Duplication Check
          
            OdbcCommand cmd = new OdbcCommand("Select SchemeId from SchemeSlabs where liftingquantity=? and freeitemid=? and freeitemquantity=? and discounttype=? and discountrate=? and schemeid=?" + strSql, con);
            // ODBC binds ? placeholders by position, not by the given names, so these calls must
            // stay in the order of the SQL columns.
            cmd.Parameters.AddWithValue("@liftQty", txtLiftQty.Text);
            cmd.Parameters.AddWithValue("@freeItemId", itemId);
            cmd.Parameters.AddWithValue("@freeQty", txtFreeQty.Text);
            // The discount type comes from the query string, not from a form field, and a missing
            // one is compared as "".
            cmd.Parameters.AddWithValue("@disType", Request.QueryString["disType"] ?? "");
            cmd.Parameters.AddWithValue("@disRate", txtDiscount.Text);
            cmd.Parameters.AddWithValue("@schemeId", schemeId ?? "");
            if (lblSlabId.Text != "")
            {
                cmd.Parameters.AddWithValue("@slab", lblSlabId.Text);
            }
            OdbcDataReader dr = cmd.ExecuteReader();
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
                // With additional rebate on, the save is blocked only when both fields are blank
                // or "0"; filling either one is enough. The return still runs the finally block.
                if (AdditionalRebate == "1")
                {
                    if (txtContributionPer.Text.Trim() == "0" || txtContributionPer.Text.Trim() == "")
                    {
                        if (txtAdditionalBenefit.Text.Trim() == "0" || txtAdditionalBenefit.Text.Trim() == "")
                        {
                            lblErrorMsg.Text = "Please select Contribution Percentage and Additional Benefit.";
                            return;
                        }
                    }
                }

                // strSql still holds the " and slab <> ?" suffix, or nothing in add mode, so this
                // lifting-quantity check uses the same exclusion as the first check.
                strSql = "Select SchemeId from SchemeSlabs where liftingquantity=? and schemeid=?" + strSql;
                cmd = new OdbcCommand(strSql, con);
                cmd.Parameters.AddWithValue("@liftQty", txtLiftQty.Text);
                cmd.Parameters.AddWithValue("@schemeId", schemeId ?? "");
                if (lblSlabId.Text != "")
                {
                    cmd.Parameters.AddWithValue("@slab", lblSlabId.Text);
                }
                dr = cmd.ExecuteReader();
                if (dr.HasRows)
                {
                    lblErrorMsg.Text = "Same Lifting Quantity Not Allowed For A Same Scheme";
                }
                else
                {
                    // The slab id label is passed as slabNo, so an empty label inserts and
                    // anything else updates. An ODBC error there is rolled back, rethrown and
                    // logged by the catch below, and the popup stays open.
                    UpdateSchemeSlabInLine(ConfigurationSettings.AppSettings["ConnectionString"], schemeId, txtLiftQty.Text, Request.QueryString["disType"], txtDiscount.Text.Trim(), itemId, txtFreeQty.Text, lblSlabId.Text, txtSlabName.Text.Trim(), ddlCashDisType.SelectedValue, giftId, txtGiftQuantity.Text, txtContributionPer.Text.Trim(), txtAdditionalBenefit.Text.Trim());
                    lblErrorMsg.Text = "";
                    // On success, the script clicks a control in the opener window by its client
                    // id, then closes this popup.
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('ctl14_Button2').click(); }</script>");
                    Response.Write("<script language='javascript'> {self.window.close();} </script>");
                }
            }

           
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("SchemeSlab ASPX.CS Class, btnAdd_Click Event", Ex.ToString());
        }
        catch (FormatException)
        {
            lblErrorMsg.Text = "Please enter valid numeric values";
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without saving or touching the opener.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Runs a query with a single scheme-id parameter on the open page connection and returns ""
    /// when there is no row or the value is NULL, so callers only test for "".
    /// </summary>
    private string ScalarText(string sql, string schemeId)
    {
        OdbcCommand cmd = new OdbcCommand(sql, con);
        cmd.Parameters.AddWithValue("@schemeId", schemeId ?? "");
        object result = cmd.ExecuteScalar();
        return (result == null || result == DBNull.Value) ? "" : result.ToString();
    }

    /// <summary>
    /// Opens its own connection and disposes it through using, so audit writes are not part of the
    /// slab transaction and a rollback does not undo them. Values bind in order as p0, p1 and so
    /// on, with null sent as "".
    /// </summary>
    private void ExecuteWithParameters(string strSql, params string[] values)
    {
        using (OdbcConnection logCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
        {
            logCon.Open();
            using (OdbcCommand cmd = new OdbcCommand(strSql, logCon))
            {
                for (int i = 0; i < values.Length; i++)
                {
                    cmd.Parameters.AddWithValue("@p" + i, values[i] ?? "");
                }
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Writes a plain audit line with blank master id, operation and before/after values. Errors
    /// are logged and swallowed, so a failure here never stops the slab save.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string strSql = string.Empty;
        try
        {
            // Log table calculate for current month
            string strMonthYear = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            // Check existance of table each month
            string strTableCount = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strMonthYear + "'");

            // Create new table for current month
            if (strTableCount == "0")
            {
                // When no table for this month exists, the procedure is called with the base name
                // to create it before the insert.
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";

                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }
            // Insert values into table
            strSql = "insert into SelsalixAuditLog_" + strMonthYear + "(UserId,MasterId,ChangeDateTime," +
                     "ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                     "values(?,'',getdate(),?,?,'','','',?,?)";
            // Session values are cast to string, so UserId and IPAddress must be strings or null;
            // ChangeDescription fills the only text column besides the user, page and session
            // fields.
            ExecuteWithParameters(strSql, (string)Session["UserId"], Path.GetFileName(Request.Path), ChangeDescription,
                     (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception Ex)
        {
            exp.WriteToLog(Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", Ex.ToString());
        }
    }

    /// <summary>
    /// Inserts or updates one slab inside an ODBC transaction, then fills the audit table and calls
    /// LogEntry. The Session ErrorLocation and ErrorPosition values record the last step reached.
    /// The local cmGen shadows the field.
    /// </summary>
    private void UpdateSchemeSlabInLine(string ConnectionString, string mId, string liftQty, string disType, string disRate, string freeProduct, string freeQty, string slabNo, string SlabName, string CashDiscountType, string GiftId, string GiftQuantity, string ContributionPer, string AdditionalBenefit)
    {
        Session["ErrorLocation"] = "SchemeSlabs.aspx.cs UpdateSchemeSlabInLine";
        Session["ErrorPosition"] = "Before Creating Objects";

        GenClass cmGen = new GenClass();
        OdbcConnection Conn = new OdbcConnection();
        OdbcCommand Cmd = new OdbcCommand();
        OdbcTransaction TRAN = null;
        Session["ErrorPosition"] = "After Creating Objects";
        try
        {
            exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine ", "10");
            string strSql;
            string freeItemlabel = cmGen.getLabelName("ITEM");
            // A free product equal to the placeholder text "Select Free " plus the label minus its
            // last two characters is stored as "0".
            if (freeProduct == "Select Free " + freeItemlabel.Substring(0, freeItemlabel.Length - 2))
            {
                freeProduct = "0";
            }

            Conn.ConnectionString = ConnectionString;
            Conn.Open();
            Session["ErrorPosition"] = "After Connection Open";

            TRAN = Conn.BeginTransaction();
            Cmd.Connection = Conn;
            Cmd.Transaction = TRAN;
            Session["ErrorPosition"] = "After BeginTransaction";
            int MainId = 0;

            exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "20");
            // Writes happen only when GetID returns a value above zero for mId in SchemeMaster;
            // otherwise the transaction commits with no change.
            MainId = cmGen.GetID(ConnectionString, "SchemeMaster", "id", mId);
            if (MainId > 0)
            {
                if (slabNo == "")
                {
                    // The next slab number is read inside the transaction: MAX+1, or 1 when the
                    // scheme has no slabs yet, so existing slabs 1 to 3 give 4.
                    OdbcCommand cmd = new OdbcCommand("Select max(Slab) from schemeslabs where schemeslabs.schemeid=?", Conn);
                    cmd.Connection = Conn;
                    cmd.Transaction = TRAN;
                    cmd.Parameters.AddWithValue("@schemeId", mId ?? "");


                    int Slab = 0;
                    if (cmd.ExecuteScalar().ToString() != "")
                    {
                        Slab = Convert.ToInt32(cmd.ExecuteScalar().ToString()) + 1;
                    }
                    else
                    {
                        Slab = 1;
                    }

                    exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "30");

                    // The "in" and "out" audit lines bracket the write but use separate
                    // connections, so they are kept even if the insert later rolls back.
                    WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Add");

                    strSql = "Insert Into SchemeSlabs(SchemeId,Slab,LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit) Values (?,?,?,?,?,?,?,?,?,?,?,?,?)";

                    // Cmd is bound to the transaction, and its thirteen parameters follow the
                    // column order of the insert.
                    Cmd.CommandText = strSql;
                    Cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                    Cmd.Parameters.AddWithValue("@Slab", Slab);
                    Cmd.Parameters.AddWithValue("@LiftingQuantity", liftQty);
                    Cmd.Parameters.AddWithValue("@FreeItemId", freeProduct);
                    Cmd.Parameters.AddWithValue("@FreeItemQuantity", freeQty);
                    Cmd.Parameters.AddWithValue("@DiscountType", disType ?? "");
                    Cmd.Parameters.AddWithValue("@DiscountRate", disRate);
                    Cmd.Parameters.AddWithValue("@SlabName", SlabName);
                    Cmd.Parameters.AddWithValue("@CashDiscountType", CashDiscountType);
                    Cmd.Parameters.AddWithValue("@GiftId", GiftId);
                    Cmd.Parameters.AddWithValue("@GiftQuantity", GiftQuantity);
                    Cmd.Parameters.AddWithValue("@ContributionPercentage", ContributionPer);
                    Cmd.Parameters.AddWithValue("@AdditionalBenefit", AdditionalBenefit);
                    Cmd.ExecuteNonQuery();

                    exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "50");
                    // Old values are empty and new values are set, so LogEntry lists every field
                    // that is not blank as inserted.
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

                    strMasterId = mId + ":" + Slab;
                    LogEntry(dtMasterInfo, strMasterId, "");

                    WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Add");

                    Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeSlab insert";
                }
                else
                {
                    // The update path reuses the table saved in ViewState on first load, so it
                    // relies on the edit-mode load having found the row and added all ten entries.
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Update");

                    strSql = "UPDATE SchemeSlabs Set LiftingQuantity= ?,FreeItemId=?,FreeItemQuantity=?" +
                             ",DiscountType=?,DiscountRate=?,SlabName=?,CashDiscountType = ?" +
                             ",GiftId = ?,GiftQuantity = ?,ContributionPercentage= ?,AdditionalBenefit= ? where SchemeId=? and Slab=?";

                    Cmd.CommandText = strSql;
                    Cmd.Parameters.AddWithValue("@LiftingQuantity", liftQty);
                    Cmd.Parameters.AddWithValue("@FreeItemId", freeProduct);
                    Cmd.Parameters.AddWithValue("@FreeItemQuantity", freeQty);
                    Cmd.Parameters.AddWithValue("@DiscountType", disType ?? "");
                    Cmd.Parameters.AddWithValue("@DiscountRate", disRate);
                    Cmd.Parameters.AddWithValue("@SlabName", SlabName);
                    Cmd.Parameters.AddWithValue("@CashDiscountType", CashDiscountType);
                    Cmd.Parameters.AddWithValue("@GiftId", GiftId);
                    Cmd.Parameters.AddWithValue("@GiftQuantity", GiftQuantity);
                    Cmd.Parameters.AddWithValue("@ContributionPercentage", ContributionPer);
                    Cmd.Parameters.AddWithValue("@AdditionalBenefit", AdditionalBenefit);
                    Cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                    // A non-numeric slabNo throws FormatException here; it is not an
                    // OdbcException, so it skips this method's rollback and reaches btnAdd_Click's
                    // numeric-value message.
                    Cmd.Parameters.AddWithValue("@Slab", Convert.ToInt32(slabNo));
                    Cmd.ExecuteNonQuery();

                    Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";

                    // New values are set by position, matching the order used when the old values
                    // were loaded.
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
                    LogEntry(dtMasterInfo, strMasterId, "");
                    WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Update");

                    exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "44");
                }
            }
            // Commits after either branch; an ODBC error rolls back when a transaction exists, is
            // logged, and is rethrown to btnAdd_Click.
            TRAN.Commit();
        }
        catch (OdbcException Ex)
        {
            if(TRAN != null)
            {
                TRAN.Rollback();
            }
            exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", Ex.ToString());
            Console.WriteLine(Ex.Message.ToString());
            throw;
        }
        finally
        {
            if(Conn.State == ConnectionState.Open)
            {
                Conn.Close();
            }
        }
    }

    /// <summary>
    /// For each row whose trimmed old and new values differ, builds "Column:value;" lists, adds a
    /// SchemeSlabs_U_[, _D_[ or _I_[ prefix, swaps the final ";" for "]", and writes one audit row.
    /// For example, LiftingQuantity going from 10 to 20 gives before
    /// "SchemeSlabs_U_[LiftingQuantity:10]" and after "SchemeSlabs_U_[LiftingQuantity:20]".
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        try
        {

            strOldValue = "";
            strNewValue = "";

            int i;
            // Query-string keys are case-insensitive, so this reads the same id as Page_Load. A
            // non-empty or absent id takes the update or delete branch, and an empty id takes the
            // insert branch.
            if (Request.QueryString["Id"] != "")
            {
                // Callers here pass "", which selects the update format; a non-empty operation
                // type selects the delete format, which records only old values.
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }

                    }
                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "SchemeSlabs_U_[" + strOldValue;
                    }
                    if (!string.IsNullOrEmpty(strNewValue))
                    {
                        strNewValue = "SchemeSlabs_U_[" + strNewValue;
                    }
                }
                else
                {
                    strNewValue = "";
                    for (i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            strOldValue = strOldValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                        }

                    }
                    if (!string.IsNullOrEmpty(strOldValue))
                    {
                        strOldValue = "SchemeSlabs_D_[" + strOldValue;
                    }
                }
            }
            else
            {
                strOperationType = "Insert";
                strOldValue = "";
                for (i = 0; i < MasterData.Rows.Count; i++)
                {
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        strNewValue = strNewValue + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                    }

                }
                if (!string.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = "SchemeSlabs_I_[" + strNewValue;
                }
            }
            // Drops the trailing ";" before closing the bracket, so "Col:1;" becomes "Col:1]".
            if (strOldValue.Length > 0)
            {
                strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
                strOldValue += "]";
            }
            if (strNewValue.Length > 0)
            {
                strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
                strNewValue += "]";
            }

            // Nothing is written when no field changed; saving an unchanged slab leaves no audit
            // row.
            if (!string.IsNullOrEmpty(strOldValue) || !string.IsNullOrEmpty(strNewValue))
            {
                WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);

            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", Ex.ToString());
        }

    }
    /// <summary>
    /// Writes a full audit row with master id, operation type and before/after strings; the nine
    /// values bind in the order of the insert's placeholders, and errors are logged and swallowed.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string strSql = string.Empty;
        try
        {
            // Log table calculate for current month
            string strMonthYear = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");

            // Check existance of table each month
            string strTableCount = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strMonthYear + "'");

            // Create new table for current month
            if (strTableCount == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";

                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            // Insert values into table
            strSql = "insert into SelsalixAuditLog_" + strMonthYear + "(UserId,MasterId,ChangeDateTime," +
                     "ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) " +
                     "values(?,?,getdate(),?,?,?,?,?,?,?)";
            ExecuteWithParameters(strSql, (string)Session["UserId"], MasterId, Path.GetFileName(Request.Path), ChangeDescription,
                     OperationType, OldValue, NewValue, (string)Session["IPAddress"], Session.SessionID);
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", Ex.ToString());
        }
    }
}
