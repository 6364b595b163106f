/*
 * Adds or edits one slab row of a scheme in the SchemeSlabs table, using schemeId, disType and id
 * from the query string, where an empty id means a new slab. Page_Load fills the free-item and
 * gift lists and labels the quantities with their units. When editing, it also loads the slab and
 * keeps its column values as old values in ViewState. btnAdd_Click checks the form for duplicates
 * and missing selections, then calls UpdateSchemeSlabInLine, which inserts or updates inside an
 * ODBC transaction. That method fills in the new values and hands them to LogEntry, which builds
 * before/after strings and writes them into a month-suffixed audit table; after a save the page
 * clicks a control in its opener window and closes itself.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Configuration;

public partial class SchemeSlab : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper used for scalar queries, list filling, label names and ID lookups;
    /// UpdateSchemeSlabInLine creates its own local instance instead.
    /// </summary>
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Writes exception text and other entries to the application log; every catch block in the
    /// page reports through it.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Holds the Session flag "AdditionalRebate"; only the value "1" shows the contribution and
    /// additional-benefit fields and makes them required on save. Each handler reads it from
    /// Session again, because page fields do not survive between requests.
    /// </summary>
    string AdditionalRebate = "0";
    /// <summary>
    /// Value of the EditSchemeMaster setting; "0" hides Add and Delete when an existing slab is
    /// opened.
    /// </summary>
    string IsEditScheme = string.Empty;
    /// <summary>
    /// Each handler assigns a new connection here, then opens and closes it within that handler.
    /// </summary>
    OdbcConnection con;
    #region selsalixCall
    /// <summary>
    /// Audit table of TableName, ColumnName, OldValue and NewValue rows, one row per slab column.
    /// Each request gets a new page instance, so the table starts without columns and Page_Load
    /// adds them before any handler fills rows.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    /// <summary>
    /// Audit key made of the scheme id, a colon and the slab number; for example, scheme 12, slab 4
    /// gives "12:4".
    /// </summary>
    string strMasterId = "";
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        // The scheme id goes into a hidden field, but later handlers read it from the query string
        // again.
        string strSchemeId = Request.QueryString["schemeId"];
        hfSchemeid.Value = strSchemeId;
        String strDisType = Request.QueryString["disType"];

        string strId = Request.QueryString["id"];
        // The slab label carries the edit id into postbacks; btnAdd_Click and
        // UpdateSchemeSlabInLine treat an empty label as a new slab.
        lblSlabId.Text = strId;
        string strItemClassificationQuery = "";
        lblErrorMsg.Text = "";

        lblFreeItem.Text = "Free " + cmGen.getLabelName("ITEM");

        dtMasterInfo.Columns.Add("TableName");
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");

        if (!Page.IsPostBack)
        {
            try
            {
                AdditionalRebate = (((string)Session["AdditionalRebate"]));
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
                // The setting comes back as text, so the test below compares against the string
                // "0".
                IsEditScheme = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select name from settings where id='EditSchemeMaster'");
                // Both tests compare text: only an id of exactly "" counts as new, and only a
                // setting of exactly "0" hides the buttons.
                if (Request.QueryString["id"] != "" && IsEditScheme == "0") { btnAdd.Visible = false; btnDelete.Visible = false; }
                con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                con.Open();
                strItemClassificationQuery = "";
                // The session value is a ready-made condition. Its double quotes become single
                // quotes before it is appended as a WHERE clause to the item query.
                if (Session["ItemClassificationCriteria"].ToString() != "")
                {
                    strItemClassificationQuery = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                }

                cmbFreeItem.DataSource = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT ItemId as Id, Item as Name FROM Pitem " + strItemClassificationQuery + " order by name");
                cmbFreeItem.DataTextField = "Name";
                cmbFreeItem.DataValueField = "id";
                cmbFreeItem.DataBind();
                // The placeholder goes in at index 0, with its own text as its value. The text
                // drops the label's last two characters and any colon: a label reading "Free
                // Product :" gives "Select Free Product". btnAdd_Click treats index 0 as no free
                // item.
                cmbFreeItem.Items.Insert(0, "Select " + this.lblFreeItem.Text.Substring(0, this.lblFreeItem.Text.Length - 2).Replace(":", ""));
                
                // The gift list is bound only when the query returns rows, but the placeholder is
                // inserted either way, so index 0 always means no gift.
                DataSet dsGift = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select ID,GiftName from GiftMaster order by GiftName");
                if(dsGift.Tables.Count>0 && dsGift.Tables[0].Rows.Count>0)
                {
                    ddlGift.DataSource = dsGift;
                    ddlGift.DataTextField = "GiftName";
                    ddlGift.DataValueField = "id";
                    ddlGift.DataBind();
                }
                ddlGift.Items.Insert(0, "Select Gift");
                // The scheme id is embedded in the SQL literal with its single quotes doubled. If
                // the scheme has no lifting unit description, the label shows no unit.
                string strLiftUOM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select UOMDescription from UOMMaster where id in(select liftingUOM from SCHEMEMASTER where id='" + (strSchemeId ?? "").Replace("'", "''") + "')");
                if (strLiftUOM == "")
                {
                    lblLiftQty.Text = "Lifting Quantity :";
                }
                else
                {
                    lblLiftQty.Text = "Lifting Quantity(" + strLiftUOM + ") :";
                }

                // Same lookup for the free-quantity unit; a description "Box" gives "Free
                // Quantity(Box) :".
                string strFREEUOM = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select UOMDescription from UOMMaster where id in(select FreeQuantityUOM from SCHEMEMASTER where id='" + (strSchemeId ?? "").Replace("'", "''") + "')");
                if (strFREEUOM == "")
                {
                    lblFreeQty.Text = "Free Quantity :";
                }
                else
                {
                    lblFreeQty.Text = "Free Quantity(" + strFREEUOM + ") :";
                }

                if (strId == "")
                {
                    btnAdd.Text = "Save";
                }
                else
                {
                    btnAdd.Text = "Save";
                }
                // Editing loads the slab by scheme and slab number. ODBC binds parameters by
                // position, so they must be added in the order of the ? marks.
                if (strId != "")
                {
                    string strSql = "select LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit from SchemeSlabs where Schemeid = ? and slab = ?";
                    OdbcCommand ocmd = new OdbcCommand(strSql, con);
                    ocmd.Parameters.AddWithValue("@SchemeId", strSchemeId ?? "");
                    ocmd.Parameters.AddWithValue("@Slab", strId ?? "");
                    OdbcDataReader strreader;
                    strreader = ocmd.ExecuteReader();
                    if (strreader.Read())
                    {
                        txtLiftQty.Text = strreader["LiftingQuantity"].ToString();
                        cmbFreeItem.SelectedValue = strreader["FreeItemId"].ToString();
                        txtFreeQty.Text = strreader["FreeItemQuantity"].ToString();
                        txtDiscount.Text = strreader["DiscountRate"].ToString();
                        txtSlabName.Text = strreader["SlabName"].ToString();
                        ddlCashDisType.SelectedValue = strreader["CashDiscountType"].ToString();

                        ddlGift.SelectedValue = strreader["GiftId"].ToString();
                        txtGiftQuantity.Text = strreader["GiftQuantity"].ToString();
                        txtContributionPer.Text = strreader["ContributionPercentage"].ToString();
                        txtAdditionalBenefit.Text = strreader["AdditionalBenefit"].ToString();

                        // The ten old-value rows are added in a fixed order.
                        // UpdateSchemeSlabInLine later writes NewValue into Rows[0] to Rows[9] by
                        // position, so both orders must stay in step.
                        dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "LiftingQuantity", strreader["LiftingQuantity"].ToString(), "" });
                        dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "FreeItemId", strreader["FreeItemId"].ToString(), "" });
                        dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "FreeItemQuantity", strreader["FreeItemQuantity"].ToString(), "" });
                        dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "DiscountRate", strreader["DiscountRate"].ToString(), "" });
                        dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "SlabName", strreader["SlabName"].ToString(), "" });
                        dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "CashDiscountType", strreader["CashDiscountType"].ToString(), "" });
                        dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "GiftId", strreader["GiftId"].ToString(), "" });
                        dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "GiftQuantity", strreader["GiftQuantity"].ToString(), "" });
                        dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "ContributionPercentage", strreader["ContributionPercentage"].ToString(), "" });
                        dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "AdditionalBenefit", strreader["AdditionalBenefit"].ToString(), "" });

                        // Stored in ViewState so the table survives until the save postback, where
                        // the update path reads it back.
                        ViewState["dtMasterInfo"] = dtMasterInfo;
                    }

                }
                else
                {
                    // A new slab previews its number as the current maximum plus one; a maximum of
                    // 3 shows 4.
                    OdbcCommand cmd = new OdbcCommand("Select max(Slab) from schemeslabs where schemeslabs.schemeid=?", con);
                    cmd.Parameters.AddWithValue("@SchemeId", strSchemeId ?? "");
                    int intslab = 0;
                    // With no slabs yet, MAX returns NULL, which arrives as DBNull and turns into
                    // "", so the label stays hidden; the insert path then uses 1.
                    if (cmd.ExecuteScalar().ToString() != "")
                    {
                        intslab = Convert.ToInt32(cmd.ExecuteScalar().ToString()) + 1;
                        lblNewslabid.Text = Convert.ToString(intslab);
                        lblNewslabid.Visible = true;
                    }
                }
            }
            catch (OdbcException ex)
            {
                // Only ODBC errors are caught and logged; the page still renders with whatever was
                // filled before the error.
                exp.WriteToLog("SchemeSlab ASPX.CS Class, Page_load Event", ex.ToString());
            }
            finally
            {
                // Closes the connection whether or not loading succeeded.
                if (con.State == ConnectionState.Open) { con.Close(); }
            }
        }
    }

    /// <summary>
    /// Checks the form and saves the slab. The checks run in order: identical slab, free quantity
    /// without a free item, gift quantity without a gift, missing rebate fields, and repeated
    /// lifting quantity. The first failure sets lblErrorMsg and nothing is saved. On success it
    /// saves through UpdateSchemeSlabInLine and writes script that notifies the opener and closes
    /// the window.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        string strSchemeId = Request.QueryString["schemeId"];
        string strItemId = "";
        string strCondForUpdate = "";
        string strFreeItemid = "";
        string strGiftId = "";
        try
        {
            AdditionalRebate = (((string)Session["AdditionalRebate"]));
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.Open();
            if (lblSlabId.Text != "")
            {
                // When editing, the slab itself is left out of the duplicate searches, so saving
                // unchanged values does not match its own row.
                strCondForUpdate = " and slab <> ?";
            }
            // Index 0 is the placeholder, stored as id "0".
            if (cmbFreeItem.SelectedIndex == 0)
            {
                strFreeItemid = "0";
            }
            else
            {
                strFreeItemid = cmbFreeItem.SelectedValue;
            }
            if (ddlGift.SelectedIndex == 0)
            {
                strGiftId = "0";
            }
            else
            {
                strGiftId = ddlGift.SelectedValue;
            }

            // Tests for a duplicate of the full combination of lifting quantity, free item, free
            // quantity, discount type, rate and scheme. The optional slab parameter is added last
            // to match the appended " and slab <> ?".
            OdbcCommand cmd1 = new OdbcCommand("Select SchemeId from SchemeSlabs where liftingquantity=? and freeitemid=? and freeitemquantity=? and discounttype=? and discountrate=? and schemeid=?" + strCondForUpdate + "", con);
            cmd1.Parameters.AddWithValue("@LiftingQuantity", txtLiftQty.Text);
            cmd1.Parameters.AddWithValue("@FreeItemId", strFreeItemid);
            cmd1.Parameters.AddWithValue("@FreeItemQuantity", txtFreeQty.Text);
            // The discount type comes from the query string, not from a form field.
            cmd1.Parameters.AddWithValue("@DiscountType", Request.QueryString["disType"] ?? "");
            cmd1.Parameters.AddWithValue("@DiscountRate", txtDiscount.Text);
            cmd1.Parameters.AddWithValue("@SchemeId", strSchemeId ?? "");
            if (lblSlabId.Text != "") { cmd1.Parameters.AddWithValue("@Slab", lblSlabId.Text); }
            OdbcDataReader reader = cmd1.ExecuteReader();
            // Any returned row means another slab in this scheme already has these values.
            if (reader.HasRows)
            {
                lblErrorMsg.Text = "Slab With This Data Is Already Exist";
            }
            else
            {
                // Convert.ToDecimal throws on non-numeric text. That is not an OdbcException, so
                // the separate FormatException catch below handles it.
                if (txtFreeQty.Text.Trim() != "" && Convert.ToDecimal(txtFreeQty.Text) > 0 && cmbFreeItem.SelectedIndex == 0)
                {
                    // Reached when the free quantity is positive but the placeholder is still
                    // selected; for example, quantity 5 with no item is refused.
                    lblErrorMsg.Text = "Please select " + this.lblFreeItem.Text.Substring(0, this.lblFreeItem.Text.Length - 2);
                }
                else if (txtGiftQuantity.Text.Trim() != "" && Convert.ToDecimal(txtGiftQuantity.Text) > 0 && ddlGift.SelectedIndex == 0)
                {
                    // Same rule for gifts: a positive gift quantity needs a gift other than the
                    // placeholder.
                    lblErrorMsg.Text = "Please select Gift";
                }
                else
                {
                    if (AdditionalRebate == "1")
                    {
                        // The texts are compared, not parsed. Saving is refused only when both
                        // contribution and benefit are blank or exactly "0"; a contribution of 5
                        // with a blank benefit passes.
                        if (txtContributionPer.Text.Trim() == "0" || txtContributionPer.Text.Trim() == "")
                        {
                            if (txtAdditionalBenefit.Text.Trim() == "0" || txtAdditionalBenefit.Text.Trim() == "")
                            {
                                lblErrorMsg.Text = "Please select Contribution Percentage and Additional Benefit.";
                                return;
                            }
                        }
                    }

                    // Second rule: a lifting quantity may occur only once per scheme, again
                    // leaving out the slab being edited.
                    cmd1 = new OdbcCommand("Select SchemeId from SchemeSlabs where liftingquantity=? and schemeid=?" + strCondForUpdate + "", con);
                    cmd1.Parameters.AddWithValue("@LiftingQuantity", txtLiftQty.Text);
                    cmd1.Parameters.AddWithValue("@SchemeId", strSchemeId ?? "");
                    if (lblSlabId.Text != "") { cmd1.Parameters.AddWithValue("@Slab", lblSlabId.Text); }
                    reader = cmd1.ExecuteReader();
                    if (reader.HasRows)
                    {
                        lblErrorMsg.Text = "Same Lifting Quantity Not Allowed For A Same Scheme";
                    }
                    else
                    {
                        // The slab label decides the path inside: empty inserts a new slab,
                        // anything else updates that slab number.
                        UpdateSchemeSlabInLine(ConfigurationSettings.AppSettings["ConnectionString"], strSchemeId, txtLiftQty.Text, Request.QueryString["disType"], txtDiscount.Text.Trim(), strFreeItemid, txtFreeQty.Text, lblSlabId.Text, txtSlabName.Text.Trim(), ddlCashDisType.SelectedValue, strGiftId, txtGiftQuantity.Text, txtContributionPer.Text.Trim(), txtAdditionalBenefit.Text.Trim());
                        lblErrorMsg.Text = "";
                        // Runs in the browser: clicks the element with id ctl14_Button2 in the
                        // opener window, then closes this window. If the save throws, the catch
                        // blocks skip both scripts.
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('ctl14_Button2').click(); }</script>");
                        Response.Write("<script language='javascript'> {self.window.close();} </script>");
                    }

                }
            }
        }
        catch (OdbcException ex)
        {
            // ODBC errors, including those UpdateSchemeSlabInLine rethrows after its rollback, are
            // only logged; no message is shown and the window stays open.
            exp.WriteToLog("SchemeSlab ASPX.CS Class, btnAdd_Click Event", ex.ToString());
        }
        catch (FormatException ex)
        {
            // Catches conversion failures from the quantity checks and from the slab-number
            // conversion inside UpdateSchemeSlabInLine.
            lblErrorMsg.Text = "Please enter valid numeric values";
            exp.WriteToLog("SchemeSlab ASPX.CS Class, btnAdd_Click Event", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open) { con.Close(); }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the window without saving.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    /// <summary>
    /// Writes an audit entry that holds only a description; it brackets each insert or update. The
    /// table name ends in a four-digit year and two-digit month. If that month's table is missing,
    /// prCreateMonthWiseTables is run first, and errors are logged, not rethrown.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        string sqlQuery = string.Empty;
        try
        {
            // Builds the month suffix in SQL: a one-digit month is padded, so month 5 gives '05'
            // while month 11 stays '11', and the result follows the year.
            string yearMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string LogTableStatus = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearMonth + "'");
            if (LogTableStatus == "0")
            {
                sqlQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sqlQuery);
            }
            // Values are embedded as literals with single quotes doubled; this overload leaves
            // MasterId, operation type and before/after values empty.
            sqlQuery = "insert into SelsalixAuditLog_" + yearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + ((string)Session["UserId"] ?? "").Replace("'", "''") + "','',getdate(),'" + (System.IO.Path.GetFileName(Request.Path) ?? "").Replace("'", "''") + "','" + ChangeDescription.Replace("'", "''") + "','','','','" + ((string)Session["IPAddress"] ?? "").Replace("'", "''") + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sqlQuery);
        }
        catch (Exception ex)
        {
            exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", ex.ToString());
        }
    }

    /// <summary>
    /// Inserts or updates one SchemeSlabs row inside a transaction, then fills the audit table and
    /// calls LogEntry. An empty slabNo inserts with the next slab number; otherwise the row with
    /// that number is updated. ODBC errors are rolled back, logged and rethrown to the caller.
    /// </summary>
    private void UpdateSchemeSlabInLine(string ConnectionString, String mId, String liftQty, String disType, string disRate, String freeProduct, String freeQty, String slabNo, string SlabName, string CashDiscountType, string GiftId , string GiftQuantity,string ContributionPer, string AdditionalBenefit)
    {
        // These Session keys record how far the method got and are overwritten at each stage.
        HttpContext.Current.Session["ErrorLocation"] = "SchemeSlabs.aspx.cs UpdateSchemeSlabInLine";
        HttpContext.Current.Session["ErrorPosition"] = "Before Creating Objects";
        // A local GenClass hides the page field inside this method.
        GenClass cmGen = new GenClass();
        OdbcConnection con = new OdbcConnection();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction tr = null;
        HttpContext.Current.Session["ErrorPosition"] = "After Creating Objects";
        string Sql;
        try
        {
            
            exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine ", "10");
            string strFreeItemLabel = cmGen.getLabelName("ITEM");
            // Treats the placeholder text as no free item, stored as id "0"; btnAdd_Click already
            // passes "0" for index 0.
            if (freeProduct == "Select Free " + strFreeItemLabel.Substring(0, strFreeItemLabel.Length - 2))
            {
                freeProduct = "0";
            }
            con.ConnectionString = ConnectionString;
            con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After Connection Open";
            // The insert or update runs in one transaction opened here, and cmd carries it.
            tr = con.BeginTransaction();
            cmd.Connection = con;
            cmd.Transaction = tr;
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            int intOrder = 0;

            exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "20");
            // The write happens only when GetID returns a positive value for this scheme id;
            // otherwise nothing is written and the empty transaction is still committed.
            intOrder = cmGen.GetID(ConnectionString, "SchemeMaster", "id", mId);

            if (intOrder > 0)
            {
                if (slabNo == "")
                {
                    // While a transaction is open on the connection, an ODBC command must be given
                    // that transaction before it runs, hence the assignment below.
                    OdbcCommand cmd1 = new OdbcCommand("Select max(Slab) from schemeslabs where schemeslabs.schemeid=?", con);
                    cmd1.Parameters.AddWithValue("@SchemeId", mId ?? "");
                    cmd1.Connection = con;
                    cmd1.Transaction = tr;
                    int intslab = 0;

                    // MAX over no rows is NULL and reads as "", so a scheme's first slab gets
                    // number 1; otherwise a maximum of 3 gives 4.
                    if (cmd1.ExecuteScalar().ToString() != "")
                    {
                        intslab = Convert.ToInt32(cmd1.ExecuteScalar().ToString()) + 1;
                    }
                    else
                    {
                        intslab = 1;
                    }

                    exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "30");
                    #region selsalixCall
                    WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Add");
                    #endregion selsalixCall
                    // Thirteen positional parameters, added in the order of the column list.
                    Sql = "Insert Into SchemeSlabs(SchemeId,Slab,LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit) Values (?,?,?,?,?,?,?,?,?,?,?,?,?)";
                    cmd.CommandText = Sql;
                    cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                    cmd.Parameters.AddWithValue("@Slab", intslab);
                    cmd.Parameters.AddWithValue("@LiftingQuantity", liftQty ?? "");
                    cmd.Parameters.AddWithValue("@FreeItemId", freeProduct ?? "");
                    cmd.Parameters.AddWithValue("@FreeItemQuantity", freeQty ?? "");
                    cmd.Parameters.AddWithValue("@DiscountType", disType ?? "");
                    cmd.Parameters.AddWithValue("@DiscountRate", disRate ?? "");
                    cmd.Parameters.AddWithValue("@SlabName", SlabName ?? "");
                    cmd.Parameters.AddWithValue("@CashDiscountType", CashDiscountType ?? "");
                    cmd.Parameters.AddWithValue("@GiftId", GiftId ?? "");
                    cmd.Parameters.AddWithValue("@GiftQuantity", GiftQuantity ?? "");
                    cmd.Parameters.AddWithValue("@ContributionPercentage", ContributionPer ?? "");
                    cmd.Parameters.AddWithValue("@AdditionalBenefit", AdditionalBenefit ?? "");
                    cmd.ExecuteNonQuery();
                    exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "50");
                    #region selsalixCall
                    // On insert the old values are empty, so LogEntry records each column whose
                    // new value is not blank.
                    dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "LiftingQuantity", "", liftQty });
                    dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "FreeItemId", "", freeProduct });
                    dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "FreeItemQuantity", "", freeQty });
                    dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "DiscountRate", "", disRate });
                    dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "SlabName", "", SlabName });
                    dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "CashDiscountType", "", CashDiscountType });
                    dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "GiftId", "", GiftId });
                    dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "GiftQuantity", "", GiftQuantity });
                    dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "ContributionPercentage", "", ContributionPer });
                    dtMasterInfo.Rows.Add(new object[] { "SchemeMaster", "AdditionalBenefit", "", AdditionalBenefit });
                    // Audit key of scheme and new slab, for example "12:4".
                    strMasterId = mId + ":" + intslab;
                    LogEntry(dtMasterInfo, strMasterId, "");
                    WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Add");
                    #endregion selsalixCall
                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeSlab insert";

                }
                else
                {
                    // Restores the old-value table that Page_Load saved on first load; Rows[0] to
                    // Rows[9] are the columns in the order Page_Load added them.
                    dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];
                    #region selsalixCall
                    WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Update");
                    #endregion selsalixCall
                    // Positional parameters follow the SET list first, then the WHERE keys: scheme
                    // id, then slab.
                    Sql = "UPDATE SchemeSlabs Set LiftingQuantity= ?,FreeItemId=?,FreeItemQuantity=?,DiscountType=?,DiscountRate=?,SlabName=?,CashDiscountType = ?,GiftId = ?,GiftQuantity = ?,ContributionPercentage= ?,AdditionalBenefit= ? where SchemeId=? and Slab=?";
                    cmd.CommandText = Sql;
                    cmd.Parameters.AddWithValue("@LiftingQuantity", liftQty ?? "");
                    cmd.Parameters.AddWithValue("@FreeItemId", freeProduct ?? "");
                    cmd.Parameters.AddWithValue("@FreeItemQuantity", freeQty ?? "");
                    cmd.Parameters.AddWithValue("@DiscountType", disType ?? "");
                    cmd.Parameters.AddWithValue("@DiscountRate", disRate ?? "");
                    cmd.Parameters.AddWithValue("@SlabName", SlabName ?? "");
                    cmd.Parameters.AddWithValue("@CashDiscountType", CashDiscountType ?? "");
                    cmd.Parameters.AddWithValue("@GiftId", GiftId ?? "");
                    cmd.Parameters.AddWithValue("@GiftQuantity", GiftQuantity ?? "");
                    cmd.Parameters.AddWithValue("@ContributionPercentage", ContributionPer ?? "");
                    cmd.Parameters.AddWithValue("@AdditionalBenefit", AdditionalBenefit ?? "");
                    cmd.Parameters.AddWithValue("@SchemeId", mId ?? "");
                    // The slab is bound as an integer; non-numeric text throws FormatException,
                    // which is not caught here.
                    cmd.Parameters.AddWithValue("@Slab", Convert.ToInt32(slabNo));
                    cmd.ExecuteNonQuery();
                    HttpContext.Current.Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";
                    #region selsalixCall
                    // Row positions follow Page_Load's order: 0 is lifting quantity, up to 9 for
                    // additional benefit.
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
                    #endregion selsalixCall
                    exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "44");
                }

            }
            // Commit is reached on both paths and also when GetID found nothing.
            tr.Commit();
        }
        catch (OdbcException ex)
        {
            // tr is still null if the error came before BeginTransaction, for example during Open.
            if (tr != null) { tr.Rollback(); }
            exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", ex.ToString());
            Console.WriteLine(ex.Message.ToString());
            // Rethrown so btnAdd_Click skips the closing scripts.
            throw;
        }
        finally
        {
            // Closes the connection on every exit from the method.
            if (con.State == ConnectionState.Open) { con.Close(); }
        }
    }
    #region selsalixCall
    /// <summary>
    /// Turns the old/new value table into before and after strings and writes them with an
    /// operation type. Only rows whose trimmed old and new values differ are included. An Id other
    /// than "" gives Update, or Delete when an operation type is passed in; an Id of "" gives
    /// Insert.
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        string strOldValue = string.Empty;
        string strNewValue = string.Empty;
        try
        {
            strOldValue = "";
            strNewValue = "";
            // ASP.NET query-string lookups ignore case, so this reads the same value Page_Load
            // read as "id".
            if (Request.QueryString["Id"] != "")
            {
                if (strOperationType.Trim() == "")
                {
                    strOperationType = "Update";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        // Example: old LiftingQuantity 10 and new 20, other columns unchanged,
                        // give before "SchemeSlabs_U_[LiftingQuantity:10;" and after
                        // "SchemeSlabs_U_[LiftingQuantity:20;", closed off below.
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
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
                    // With an operation type given, only old values are recorded, under the delete
                    // prefix.
                    strNewValue = "";
                    for (int i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            strOldValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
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
                for (int i = 0; i < MasterData.Rows.Count; i++)
                {
                    // Insert rows have empty old values, so any non-blank new value is recorded.
                    if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                    {
                        strNewValue += MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                    }
                }
                if (!string.IsNullOrEmpty(strNewValue))
                {
                    strNewValue = "SchemeSlabs_I_[" + strNewValue;
                }
            }
            // Replaces the trailing ";" with "]", so "SchemeSlabs_U_[LiftingQuantity:10;" becomes
            // "SchemeSlabs_U_[LiftingQuantity:10]".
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

            // When nothing changed, no audit row is written.
            if (!string.IsNullOrEmpty(strOldValue) || !string.IsNullOrEmpty(strNewValue))
            {
                WriteToSelsalixAuditLog("", MasterId, strOldValue, strNewValue, strOperationType);
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown.
            exp.WriteToLog("CustomerDetails ASPX.CS, LogEntry function", ex.ToString());
        }
    }
    /// <summary>
    /// Same monthly audit insert as the description-only overload, but with the master key,
    /// operation type and before/after strings filled in. Each text value has its single quotes
    /// doubled before being embedded.
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        string sqlQuery = string.Empty;
        try
        {
            string yearMonth = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string LogTableStatus = cmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + yearMonth + "'");
            if (LogTableStatus == "0")
            {
                sqlQuery = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sqlQuery);
            }
            sqlQuery = "insert into SelsalixAuditLog_" + yearMonth + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) values('" + ((string)Session["UserId"] ?? "").Replace("'", "''") + "','" + (MasterId ?? "").Replace("'", "''") + "',getdate(),'" + (System.IO.Path.GetFileName(Request.Path) ?? "").Replace("'", "''") + "','" + (ChangeDescription ?? "").Replace("'", "''") + "','" + (OperationType ?? "").Replace("'", "''") + "','" + (OldValue ?? "").Replace("'", "''") + "','" + (NewValue ?? "").Replace("'", "''") + "','" + ((string)Session["IPAddress"] ?? "").Replace("'", "''") + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], sqlQuery);
        }
        catch (Exception ex)
        {
            // Errors are logged and not rethrown, so a failed audit write leaves the saved slab as
            // it is.
            exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
        }
    }
    #endregion selsalixCall

}
