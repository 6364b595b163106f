/*
 * Backs a popup page that adds or edits one slab of a scheme, where a slab is a lifting quantity
 * paired with its discount, free item, gift and rebate values. Each request first checks the
 * user's page access rights; the first load then fills the dropdowns and, when editing, loads the
 * slab's current values. The Save click checks the input and rejects duplicates before
 * UpdateSchemeSlabInLine inserts or updates the row inside a transaction. Field changes are then
 * written, through LogEntry, to an audit table that has one table per month. In edit mode, the old
 * values are kept in ViewState between the load and the save, so the order of audit rows must
 * match between Page_Load and the update branch.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.SessionState;

namespace pridaTia
{
    
    /// <summary>
    /// Page class for the slab popup. It implements IRequiresSessionState so that Session is
    /// available, because login id, rebate flag, item criteria and audit details are all read from
    /// session.
    /// </summary>
    public class SchemeSlab : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// User control whose Init handler calls its Redirect method before Page_Load runs.
        /// </summary>
        protected UserControl_RedirectToLogin ucId;
        /// <summary>
        /// Set on every request, postbacks included, to the schemeId query value. The save path
        /// reads the query string directly rather than this field.
        /// </summary>
        protected HiddenField hfSchemeid;
        protected Label lblSlab;
        /// <summary>
        /// Holds the slab number from the "id" query value and decides the mode. Empty means a new
        /// slab is added; non-empty means that slab is edited. It excludes the slab itself from the
        /// duplicate checks and is the slab number in the UPDATE.
        /// </summary>
        protected Label lblSlabId;
        /// <summary>
        /// Only shows the next slab number on first load. The number actually saved is computed
        /// again from max(Slab) in UpdateSchemeSlabInLine.
        /// </summary>
        protected Label lblNewslabid;
        protected Label lblDiscType;
        protected Label lblType;
        protected Label lblLiftQty;
        protected TextBox txtLiftQty;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected RegularExpressionValidator RegularExpressionValidator2;
        protected Label lblDiscount;
        protected TextBox txtDiscount;
        protected RegularExpressionValidator RegularExpressionValidator1;
        protected Label lblFreeItem;
        protected DropDownList cmbFreeItem;
        protected Label lblFreeQty;
        protected TextBox txtFreeQty;
        protected RegularExpressionValidator RegularExpressionValidator3;
        protected Label SlabName;
        protected TextBox txtSlabName;
        protected RegularExpressionValidator RegularExpressionValidator4;
        protected Label lblCashDisType;
        protected DropDownList ddlCashDisType;
        protected Label lblGift;
        protected DropDownList ddlGift;
        protected Label lblGiftQuantity;
        protected TextBox txtGiftQuantity;
        protected RegularExpressionValidator RegularExpressionValidator5;
        protected Label lblContributionPer;
        protected TextBox txtContributionPer;
        protected Label lblAdditionalBenefit;
        protected TextBox txtAdditionalBenefit;
        protected Label lblErrorMsg;
        protected Button btnAdd;
        protected Button btnDelete;
        protected Button btnCancel;
        protected HtmlForm form1;
        /// <summary>
        /// Shared helper used for label names, scalar lookups, combo data and id checks.
        /// </summary>
        private GenClass cmGen = new GenClass();
        protected GenClass GetId = new GenClass();
        Export exp = new Export();
        /// <summary>
        /// Copy of the session "AdditionalRebate" flag. It is read again in both Page_Load and
        /// btnAdd_Click, so its field default only matters before those reads.
        /// </summary>
        private string AdditionalRebate = "0";
        private string IsEditScheme = string.Empty;
        /// <summary>
        /// Set during the access check in Page_Load. Because the redirect there does not stop page
        /// processing, Page_Load and btnAdd_Click both test this flag and return early.
        /// </summary>
        private bool hasNoAccess = false;
        /// <summary>
        /// Runs on the user control's Init event, which comes before Page_Load, and hands control
        /// to its Redirect method.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Audit table with TableName, ColumnName, OldValue and NewValue columns. It is rebuilt on
        /// each request, filled with old values on the first edit load, and stored in ViewState for
        /// the update save.
        /// </summary>
        DataTable dtMasterInfo = new DataTable();
        /// <summary>
        /// Discount type taken from the "disType" query value on every load. The save path reads
        /// the query value again instead of this field.
        /// </summary>
        protected string type = "";
        protected void Page_Load(object sender, System.EventArgs e)
        {
            string conStr, controlUrl;

            try
            {
                // Separate connection used only for the access-rights check. It is closed at the
                // end of the try block.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                controlUrl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Query for page control Access
                conStr = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId";
                // Returns a row only if the user holds a rights entry for the CONTROLMASTER
                // control whose Url equals this page's path.
                conStr += " and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(conStr, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // Slashes are removed from the request path before matching. For example,
                // "/SchemeSlab.aspx" is compared as "SchemeSlab.aspx".
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = controlUrl.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = controlUrl.Replace("/", "");

                // Access is refused only when the page is registered in CONTROLMASTER and the user
                // has no rights row for it. A page with no CONTROLMASTER entry is open to
                // everyone. A registered page plus a missing rights row sends the user to
                // Menu.aspx.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    hasNoAccess = true;
                    // Redirect with false plus CompleteRequest skips the rest of the pipeline
                    // without throwing. The page code still keeps running, which is why
                    // hasNoAccess guards the rest of the load.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("SchemeSlab.aspx.cs :Page Load ", "User do not have access rights");
                }
                else
                {
                    exp.WriteToLog("SchemeSlab.aspx.cs :Page Load ", "User have access rights");
                }
                conUrl.Close();
                exp.WriteToLog("SchemeSlab.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("SchemeSlab.aspx.cs :Page Load ", ex.ToString());
            }

            if (hasNoAccess)
            {
                return;
            }

            // The query values schemeId, disType and id drive the whole page. They are read again
            // on every postback.
            string schemeId = Request.QueryString["schemeId"];
            hfSchemeid.Value = schemeId;
            type = Request.QueryString["disType"];
            string slabid = Request.QueryString["id"];
            lblSlabId.Text = slabid;

            string cateCrit = "";
            // The error label is cleared on each request, so messages only last for the response
            // that set them.
            lblErrorMsg.Text = "";

            lblFreeItem.Text = "Free " + cmGen.getLabelName("ITEM");

            // Columns are added on every request because the table field is new for each page
            // instance. The insert save path relies on these columns already existing when it adds
            // rows.
            dtMasterInfo.Columns.Add("TableName");
            dtMasterInfo.Columns.Add("ColumnName");
            dtMasterInfo.Columns.Add("OldValue");
            dtMasterInfo.Columns.Add("NewValue");
            // Dropdown contents and loaded values are filled only on the first load. On postbacks
            // they come back from the controls' own state.
            if (!this.Page.IsPostBack)
            {
                try
                {
                    // The rebate inputs are shown only when the session flag is exactly "1".
                    // btnAdd_Click enforces their rule under the same condition.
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
                    // When the EditSchemeMaster setting is "0", Save and Delete are hidden while
                    // an existing slab is opened.
                    IsEditScheme = cmGen.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select name from settings where id='EditSchemeMaster'");
                    if (Request.QueryString["id"] != "" && IsEditScheme == "0")
                    {
                       
                        btnAdd.Visible = false;
                        btnDelete.Visible = false;
                    }

                    con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                    con.Open();

                    cateCrit = "";
                    // An optional item filter from session becomes the WHERE clause of the item
                    // query. Any double quotes in it are turned into single quotes first.
                    if (Convert.ToString(Session["ItemClassificationCriteria"]) != "")
                    {
                        cateCrit = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
                    }
                    cmbFreeItem.DataSource = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "SELECT ItemId as Id, Item as Name FROM Pitem " + cateCrit + " order by name");
                    cmbFreeItem.DataTextField = "Name";
                    cmbFreeItem.DataValueField = "id";
                    cmbFreeItem.DataBind();
                    // Placeholder at index 0 reads "Select " plus the free-item label, minus its
                    // last two characters and any colons. btnAdd_Click treats index 0 as no free
                    // item and saves "0".
                    cmbFreeItem.Items.Insert(0, "Select " + lblFreeItem.Text.Substring(0, lblFreeItem.Text.Length - 2).Replace(":", ""));


                    DataSet dsGift = cmGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", "select ID,GiftName from GiftMaster order by GiftName");
                    if (dsGift.Tables.Count > 0)
                    {
                        if (dsGift.Tables[0].Rows.Count > 0)
                        {
                            // The gift list is bound only when the query returns rows. The "Select
                            // Gift" placeholder at index 0 is added either way, and index 0 maps
                            // to gift "0" on save.
                            ddlGift.DataSource = dsGift;
                            ddlGift.DataTextField = "GiftName";
                            ddlGift.DataValueField = "id";
                            ddlGift.DataBind();
                        }
                    }

                    ddlGift.Items.Insert(0, "Select Gift");

                    // The lifting UOM description of the scheme is added to the label. With no
                    // match, the plain "Lifting Quantity :" text is kept.
                    string strsqlUOMDesc = "select UOMDescription from UOMMaster where id in(select liftingUOM from SCHEMEMASTER where id= ?)";
                    // This uses the class-level conn, which is closed by the finally block
                    // below.
                    conn.Open();
                    cmd = new OdbcCommand(strsqlUOMDesc, conn);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = schemeId;
                    object countResult = cmd.ExecuteScalar();
                    string lblText = "";
                    if (countResult != null)
                    {
                        lblText = countResult.ToString();
                    }
                    if (lblText == "")
                    {
                        lblLiftQty.Text = "Lifting Quantity :";
                    }
                    else
                    {
                        lblLiftQty.Text = "Lifting Quantity(" + lblText + ") :";
                    }

                    // Same lookup for the free-quantity UOM, reusing the class-level connection
                    // opened just above.
                    strsqlUOMDesc = "select UOMDescription from UOMMaster where id in(select FreeQuantityUOM from SCHEMEMASTER where id= ?)";
                    cmd = new OdbcCommand(strsqlUOMDesc, conn);
                    cmd.Parameters.Add(new OdbcParameter("id", OdbcType.VarChar)).Value = schemeId;
                    countResult = cmd.ExecuteScalar();
                    string lblText1 = "";
                    if (countResult != null)
                    {
                        lblText1 = countResult.ToString();
                    }
                    if (lblText1 == "")
                    {
                        lblFreeQty.Text = "Free Quantity :";
                    }
                    else
                    {
                        lblFreeQty.Text = "Free Quantity(" + lblText1 + ") :";
                    }
                    // Add mode. When no slabs exist, max(Slab) returns DBNull, whose text is
                    // empty, so no new-slab number is shown. With a current max of 3, the label
                    // shows 4.
                    if (slabid == "")
                    {
                        btnAdd.Text = "Save";
                        string strsql1 = "Select max(Slab) from schemeslabs where schemeslabs.schemeid = ?";
                        OdbcCommand cmd1 = new OdbcCommand(strsql1, con);
                        cmd1.Parameters.Add(new OdbcParameter("Schemeid", OdbcType.VarChar)).Value = schemeId;

                        object maxSlab = cmd1.ExecuteScalar();
                        string slabstr = "";
                        if (maxSlab != null)
                        {
                            slabstr = maxSlab.ToString();
                        }
                        int strslab = 0;
                        if (slabstr != "")
                        {
                            strslab = Convert.ToInt32(cmd1.ExecuteScalar().ToString()) + 1;
                            lblNewslabid.Text = Convert.ToString(strslab);
                            lblNewslabid.Visible = true;

                        }
                    }
                    else
                    {
                        btnAdd.Text = "Save";
                        // Edit mode loads the slab with the same scheme and slab number, fills
                        // every input, and records each value as OldValue for the audit trail.
                        string strsql = "select LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit from SchemeSlabs where Schemeid = ? and slab = ?";

                        OdbcCommand cm = new OdbcCommand(strsql, con);
                        cm.Parameters.Add(new OdbcParameter("Schemeid", OdbcType.VarChar)).Value = schemeId;
                        cm.Parameters.Add(new OdbcParameter("slab", OdbcType.VarChar)).Value = slabid;
                        OdbcDataReader dr = cm.ExecuteReader();
                        if (dr.Read())
                        {
                            txtLiftQty.Text = dr["LiftingQuantity"].ToString();
                            cmbFreeItem.SelectedValue = dr["FreeItemId"].ToString();
                            txtFreeQty.Text = dr["FreeItemQuantity"].ToString();
                            txtDiscount.Text = dr["DiscountRate"].ToString();
                            txtSlabName.Text = dr["SlabName"].ToString();
                            ddlCashDisType.SelectedValue = dr["CashDiscountType"].ToString();
                            ddlGift.SelectedValue = dr["GiftId"].ToString();
                            txtGiftQuantity.Text = dr["GiftQuantity"].ToString();
                            txtContributionPer.Text = dr["ContributionPercentage"].ToString();
                            txtAdditionalBenefit.Text = dr["AdditionalBenefit"].ToString();
                            // Rows are added in a fixed order, from LiftingQuantity at index 0 to
                            // AdditionalBenefit at index 9. The update branch of
                            // UpdateSchemeSlabInLine writes NewValue by these same indexes, so the
                            // two lists must stay aligned.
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
                            // The old values are kept in ViewState, because the page instance and
                            // its table are gone by the time Save posts back.
                            ViewState["dtMasterInfo"] = dtMasterInfo;
                        }

                    }

                }
                catch (OdbcException ex)
                {
                    exp.WriteToLog("SchemeSlab ASPX.CS Class, Page_load Event", ex.ToString());
                }
                finally
                {
                    // Both connections used on first load are closed here, whether or not a query
                    // failed.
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
        protected void btnAdd_Click(object sender, System.EventArgs e)
        {
            // Stops the save when Page_Load, which runs earlier in the same request, has already
            // refused access.
            if (hasNoAccess)
            {
                return;
            }
            string schemeId = Request.QueryString["schemeId"];
            string crit = "";
            string free, gift;

            try
            {
                AdditionalRebate = (string)Session["AdditionalRebate"];
                con = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                con.Open();

                // In edit mode, the duplicate checks add "slab <> ?" so the slab being edited is
                // not counted as its own duplicate.
                if (lblSlabId.Text != "")
                {
                    crit = " and slab <> ?";
                }
                // Placeholder selections become "0", which is the value stored for no free item
                // and no gift.
                if (cmbFreeItem.SelectedIndex == 0)
                {
                    free = "0";
                }
                else
                {
                    free = cmbFreeItem.SelectedValue;
                }

                if (ddlGift.SelectedIndex == 0)
                {
                    gift = "0";
                }
                else
                {
                    gift = ddlGift.SelectedValue;
                }

                string strSql = "";
                // First check: does another slab of this scheme already have the same lifting
                // quantity, free item, free quantity, discount type and discount rate?
                if (lblSlabId.Text != "")
                {
                    strSql = "Select SchemeId from SchemeSlabs where liftingquantity= ? and freeitemid= ? and freeitemquantity= ? and discounttype= ? and discountrate= ? and schemeid= ? and slab <> ?";
                }
                else
                {
                    strSql = "Select SchemeId from SchemeSlabs where liftingquantity= ? and freeitemid= ? and freeitemquantity= ? and discounttype= ? and discountrate= ? and schemeid= ?";
                }

                cmdItemInsertUpdate = new OdbcCommand(strSql, con);
                cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("liftingquantity", OdbcType.VarChar)).Value = txtLiftQty.Text;
                cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("freeitemid", OdbcType.VarChar)).Value = free;
                cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("freeitemquantity", OdbcType.VarChar)).Value = txtFreeQty.Text;
                // Discount type is read from the query string, not from a page control.
                cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("discounttype", OdbcType.VarChar)).Value = Request.QueryString["disType"];
                cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("discountrate", OdbcType.VarChar)).Value = txtDiscount.Text;
                cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("schemeid", OdbcType.VarChar)).Value = schemeId;

                if (lblSlabId.Text != "")
                {
                    cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("slab", OdbcType.VarChar)).Value = lblSlabId.Text;
                }
                OdbcDataReader dr = cmdItemInsertUpdate.ExecuteReader();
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
                    // With rebates on, at least one of contribution percentage and additional
                    // benefit must be something other than blank or "0". The return still runs the
                    // finally block that closes the connection.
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
                    // Second check: only one slab per scheme may have a given lifting quantity,
                    // with the edited slab excluded in edit mode.
                    strSql = "Select SchemeId from SchemeSlabs where liftingquantity= ? and schemeid= ?" + crit;
                    cmdItemInsertUpdate = new OdbcCommand(strSql, con);
                    cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("liftingquantity", OdbcType.VarChar)).Value = txtLiftQty.Text;
                    cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("schemeid", OdbcType.VarChar)).Value = schemeId;
                    if (lblSlabId.Text != "")
                    {
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("slab", OdbcType.VarChar)).Value = lblSlabId.Text;
                    }
                    dr = cmdItemInsertUpdate.ExecuteReader();
                    if (dr.HasRows)
                    {
                        lblErrorMsg.Text = "Same Lifting Quantity Not Allowed For A Same Scheme";
                    }
                    else
                    {
                        // Inputs are passed as text. UpdateSchemeSlabInLine sets lblErrorMsg when
                        // the save fails with an ODBC error, which the next check depends on.
                        UpdateSchemeSlabInLine(ConfigurationManager.AppSettings["ConnectionString"], schemeId, txtLiftQty.Text, Request.QueryString["disType"], txtDiscount.Text.Trim(), free, txtFreeQty.Text, lblSlabId.Text, txtSlabName.Text.Trim(), ddlCashDisType.SelectedValue, gift, txtGiftQuantity.Text, txtContributionPer.Text.Trim(), txtAdditionalBenefit.Text.Trim());
                        if (lblErrorMsg.Text == "")
                        {
                        lblErrorMsg.Text = "";
                        // Refreshes the opener's slab list by clicking its button, then closes
                        // this popup. This runs only after a save attempt with no validation
                        // or save error message.
                        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('ctl11_Button2').click(); }</script>");
                        Response.Write("<script language='javascript'> {self.window.close();} </script>");
                        }
                    }
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("SchemeSlab ASPX.CS Class, btnAdd_Click Event", ex.ToString());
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

        /// <summary>
        /// Closes the popup with script only; nothing is saved.
        /// </summary>
        protected void btnCancel_Click(object sender, System.EventArgs e)
        {
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }
        /// <summary>
        /// Writes a marker audit row with a description and empty before and after values. MasterId
        /// comes from the "Id" query value, and operation type is empty.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription)
        {
            string SqlString = string.Empty;

            try
            {
                // Builds the month suffix as a four-digit year plus a two-digit month. Month 7 has
                // length 1 and becomes "07"; month 11 stays "11". Together they name the
                // SelsalixAuditLog_ table for the current month.
                string CurrentMonth = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string ObjectExistance = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + CurrentMonth + "'");

                // When that month's table is missing, the stored procedure is run to create it
                // before the insert.
                if (ObjectExistance == "0")
                {
                    SqlString = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], SqlString);
                }

                SqlString = "";
                SqlString = "insert into  SelsalixAuditLog_" + CurrentMonth + "(UserId,MasterId,ChangeDateTime,ControlName,";
                SqlString = SqlString + "ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) ";
                SqlString = SqlString + "values(?,?,?,?,?,?,?,?,?,?)";

                // Local connection that hides the class-level conn, so audit writes never touch
                // the connection or transaction used for the slab save.
                OdbcConnection conn = new OdbcConnection();
                cmd = new OdbcCommand();

                conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                conn.Open();



                cmd = new OdbcCommand(SqlString, conn);
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                cmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = Request.QueryString["Id"];
                cmd.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = DateTime.Now;
                cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = System.IO.Path.GetFileName(this.Request.Path);
                cmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
                cmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = "";
                cmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = "";
                cmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = "";
                cmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                cmd.ExecuteNonQuery();
                if (conn.State == ConnectionState.Open)

                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog((System.IO.Path.GetFileName(this.Request.Path) + ".cs, WriteToSelsalixAuditLog function"), ex.ToString());
            }
        }

        protected string strMasterId;
        /// <summary>
        /// Class-level connection opened in Page_Load for the UOM lookups. UpdateSchemeSlabInLine
        /// replaces it with a fresh connection for the save transaction.
        /// </summary>
        protected OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
        protected OdbcCommand cmd = new OdbcCommand();
        /// <summary>
        /// Inserts a new slab when slabNo is empty, otherwise updates slab slabNo of scheme mId, in
        /// one transaction. It also writes the field-level audit through LogEntry plus marker
        /// entries before and after. On an ODBC error it rolls back and sets lblErrorMsg, which
        /// keeps the popup open.
        /// </summary>
        private void UpdateSchemeSlabInLine(string ConnectionString, string mId, string liftQty, string disType, string disRate, string freeProduct, string freeQty, string slabNo, string SlabName, string CashDiscountType, string GiftId, string GiftQuantity, string ContributionPer, string AdditionalBenefit)
        {
            // Session breadcrumbs record how far the method got. They are overwritten at each
            // stage.
            this.Session["ErrorLocation"] = "SchemeSlabs.aspx.cs UpdateSchemeSlabInLine";

            Session["ErrorPosition"] = "Before Creating Objects";
            GetId = new GenClass();

            conn = new OdbcConnection();
            cmdItemInsertUpdate = new OdbcCommand();
            OdbcTransaction Tran = null;

            Session["ErrorPosition"] = "After Creating Objects";
            try
            {
                exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine ", "10");
                string strItemSql;
                string strCateValue = cmGen.getLabelName("ITEM");
                // A free-item value equal to the "Select Free ..." placeholder text, built from
                // the item label minus its last two characters, is stored as "0".
                if (freeProduct == "Select Free " + strCateValue.Substring(0, strCateValue.Length - 2))
                {
                    freeProduct = "0";
                }

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
                conn.ConnectionString = ConnectionString;
                conn.Open();
                Session["ErrorPosition"] = "After Connection Open";
                Session["ErrorPosition"] = "After BeginTransaction";
                int lngid = 0;
                exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "20");
                // The insert or update runs only when GetID returns a value above zero. Otherwise
                // no transaction starts, no error message is set, and btnAdd_Click closes the
                // popup.
                lngid = cmGen.GetID(ConnectionString, "SchemeMaster", "id", mId);
                if (lngid > 0)
                {
                    if (slabNo == "")
                    {
                        string strsql1 = "Select max(Slab) from schemeslabs where schemeslabs.schemeid= ?";
                        OdbcCommand cmd1 = new OdbcCommand(strsql1, conn);
                        cmd1.Parameters.Add(new OdbcParameter("schemeid", OdbcType.VarChar)).Value = mId;
                        int strslab = 0;
                        // With no slabs yet, max(Slab) is DBNull and its text is empty, so
                        // numbering starts at 1. With a max of 5, the new slab is 6.
                        if (cmd1.ExecuteScalar().ToString() != "")
                        {
                            strslab = Convert.ToInt32(cmd1.ExecuteScalar().ToString()) + 1;
                        }
                        else
                        {
                            strslab = 1;
                        }
                        exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "30");
                        // The marker audit entry is written on its own connection before the
                        // transaction begins, so a later rollback does not remove it.
                        WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Add");
                        Tran = conn.BeginTransaction();
                        strItemSql = "Insert Into SchemeSlabs(SchemeId,Slab,LiftingQuantity,FreeItemId,FreeItemQuantity,DiscountType,DiscountRate,SlabName,CashDiscountType,GiftId,GiftQuantity,ContributionPercentage,AdditionalBenefit) Values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                        cmdItemInsertUpdate = new OdbcCommand(strItemSql, conn, Tran);
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = mId;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("Slab", OdbcType.VarChar)).Value = strslab;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("LiftingQuantity", OdbcType.VarChar)).Value = liftQty;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("FreeItemId", OdbcType.VarChar)).Value = freeProduct;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("FreeItemQuantity", OdbcType.VarChar)).Value = freeQty;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("DiscountType", OdbcType.VarChar)).Value = disType;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("DiscountRate", OdbcType.VarChar)).Value = disRate;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("SlabName", OdbcType.VarChar)).Value = SlabName;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("CashDiscountType", OdbcType.VarChar)).Value = CashDiscountType;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("GiftId", OdbcType.VarChar)).Value = GiftId;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("GiftQuantity", OdbcType.VarChar)).Value = GiftQuantity;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("ContributionPercentage", OdbcType.VarChar)).Value = ContributionPer;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("AdditionalBenefit", OdbcType.VarChar)).Value = AdditionalBenefit;
                        cmdItemInsertUpdate.ExecuteNonQuery();
                        exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "50");
                       
                        // New-slab audit rows have empty OldValue. LogEntry therefore lists every
                        // field whose new value is non-empty after trimming.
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
                        // Audit MasterId joins scheme and slab with a colon. For example, scheme
                        // 12 and slab 6 give "12:6".
                        strMasterId = mId + ":" + strslab;
                        LogEntry(dtMasterInfo, strMasterId, "");
                        WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Add");
                        
                        Session["ErrorPosition"] = "After ExecuteNonQuery For SchemeSlab insert";
                    }
                    else
                    {
                        // The old values saved in ViewState on first load are reused so that
                        // NewValue can be set at the same row positions.
                        dtMasterInfo = (DataTable)ViewState["dtMasterInfo"];

                        WriteToSelsalixAuditLog("Logging in for Scheme Master Slab Update");

                        Tran = conn.BeginTransaction();
                        strItemSql = "UPDATE SchemeSlabs Set LiftingQuantity= ?,FreeItemId= ?,FreeItemQuantity= ?,DiscountType= ?,DiscountRate= ?,SlabName= ?,CashDiscountType = ?,GiftId = ?,GiftQuantity = ?,ContributionPercentage= ?,AdditionalBenefit= ? where SchemeId= ? and Slab= ?";
                        cmdItemInsertUpdate = new OdbcCommand(strItemSql, conn, Tran);
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("LiftingQuantity", OdbcType.VarChar)).Value = liftQty;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("FreeItemId", OdbcType.VarChar)).Value = freeProduct;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("FreeItemQuantity", OdbcType.VarChar)).Value = freeQty;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("DiscountType", OdbcType.VarChar)).Value = disType;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("DiscountRate", OdbcType.VarChar)).Value = disRate;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("SlabName", OdbcType.VarChar)).Value = SlabName;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("CashDiscountType", OdbcType.VarChar)).Value = CashDiscountType;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("GiftId", OdbcType.VarChar)).Value = GiftId;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("GiftQuantity", OdbcType.VarChar)).Value = GiftQuantity;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("ContributionPercentage", OdbcType.VarChar)).Value = ContributionPer;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("AdditionalBenefit", OdbcType.VarChar)).Value = AdditionalBenefit;
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("SchemeId", OdbcType.VarChar)).Value = mId;
                        // Slab is bound as an integer here, so slabNo must parse as a whole
                        // number; otherwise a FormatException leaves this method.
                        cmdItemInsertUpdate.Parameters.Add(new OdbcParameter("Slab", OdbcType.Int)).Value = Convert.ToInt32(slabNo);
                        cmdItemInsertUpdate.ExecuteNonQuery();
                        Session["ErrorPosition"] = "After ExecuteNonQuery For UserMaster Update";

                        // Logging Data for Keeping Update Audit Trail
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
                        // Indexes 0 to 9 above follow the row order built in Page_Load. LogEntry
                        // then records only the fields whose trimmed old and new values differ.
                        strMasterId = mId + ":" + slabNo;
                        LogEntry(dtMasterInfo, strMasterId, "");

                        WriteToSelsalixAuditLog("Logging out for Scheme Master Slab Update");
                        exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", "44");
                    }
                    // A single commit covers whichever branch ran. The audit rows above were
                    // already written on separate connections before this point.
                    Tran.Commit();
                }
            }
            catch (OdbcException ex)
            {
                if (Tran != null)
                {
                    Tran.Rollback();
                }
                exp.WriteToLog("SchemeSlabs.aspx.cs UpdateSchemeSlabInLine", ex.ToString());
                Console.WriteLine(ex.Message.ToString());
                lblErrorMsg.Text = "Slab could not be saved.";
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
        /// Builds before and after strings of changed fields from the audit table and writes them
        /// as one audit row. Each call in this page passes an empty operation type, so with a
        /// non-empty "Id" query value the update branch is taken.
        /// </summary>
        private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
        {
            string LogDataNew = string.Empty;
            string LogDataOld = string.Empty;

            try
            {
                LogDataOld = "";
                LogDataNew = "";

                int i;
                if (Request.QueryString[("Id")] != "")  //Update & Delete
                {
                    if (strOperationType.Trim() == "") //Update
                    {
                        strOperationType = "Update";
                        for (i = 0; i < MasterData.Rows.Count; i++)
                        {
                            // A field is included only if its trimmed OldValue and NewValue
                            // differ. Each entry is written as "Column:value;".
                            if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                            {
                                LogDataOld = LogDataOld + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                                LogDataNew = LogDataNew + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                            }
                        }
                        if (!string.IsNullOrEmpty(LogDataOld))
                        {
                            // Update strings get the "SchemeSlabs_U_[" prefix. For example,
                            // LiftingQuantity changing from 10 to 20 gives old
                            // "SchemeSlabs_U_[LiftingQuantity:10;" before it is closed below.
                            LogDataOld = "SchemeSlabs_U_[" + LogDataOld;
                        }
                        if (!string.IsNullOrEmpty(LogDataNew))
                        {
                            LogDataNew = "SchemeSlabs_U_[" + LogDataNew;
                        }
                    }
                    else
                    {
                        // Any non-empty operation type records only old values, under the
                        // "SchemeSlabs_D_[" prefix, and leaves the after string empty.
                        LogDataNew = "";

                        for (i = 0; i < MasterData.Rows.Count; i++)
                        {
                            if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                            {
                                LogDataOld = LogDataOld + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["OldValue"].ToString().Trim() + ";";
                            }
                        }
                        if (!string.IsNullOrEmpty(LogDataOld))
                        {
                            LogDataOld = "SchemeSlabs_D_[" + LogDataOld;
                        }
                    }
                }
                else  // Insert
                {
                    // With an empty "Id" query value the call is logged as an insert. Only new
                    // values are listed, under the "SchemeSlabs_I_[" prefix.
                    strOperationType = "Insert";
                    LogDataOld = "";

                    for (i = 0; i < MasterData.Rows.Count; i++)
                    {
                        if (MasterData.Rows[i]["OldValue"].ToString().Trim() != MasterData.Rows[i]["NewValue"].ToString().Trim())
                        {
                            LogDataNew = LogDataNew + MasterData.Rows[i]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[i]["NewValue"].ToString().Trim() + ";";
                        }
                    }
                    if (!string.IsNullOrEmpty(LogDataNew))
                    {
                        LogDataNew = "SchemeSlabs_I_[" + LogDataNew;
                    }
                }
                // The trailing semicolon is swapped for a closing bracket. For example,
                // "SchemeSlabs_U_[LiftingQuantity:10;" becomes
                // "SchemeSlabs_U_[LiftingQuantity:10]".
                if (LogDataOld.Length > 0)
                {
                    LogDataOld = LogDataOld.Substring(0, LogDataOld.Length - 1);
                    LogDataOld = LogDataOld + "]";
                }

                if (LogDataNew.Length > 0)
                {
                    LogDataNew = LogDataNew.Substring(0, LogDataNew.Length - 1);
                    LogDataNew = LogDataNew + "]";
                }
                // When no field changed, only a diagnostic line is logged and no audit row is
                // written.
                if (string.IsNullOrEmpty(LogDataOld) && string.IsNullOrEmpty(LogDataNew))
                {
                    exp.WriteToLog("SchemeSlab ASPX.CS, info", ("if Condition"));
                }
                else
                {
                    WriteToSelsalixAuditLog("", MasterId, LogDataOld, LogDataNew, strOperationType);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("SchemeSlab ASPX.CS, LogEntry function", ex.ToString());
            }
        }
        /// <summary>
        /// Writes one audit row with the given master id, operation type and before and after
        /// strings. It uses the same month-table selection and creation as the single-argument
        /// overload.
        /// </summary>
        private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
        {
            string SqlString = string.Empty;

            try
            {
                string CurrentMonth = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
                string ObjectExistance = cmGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + CurrentMonth + "'");

                if (ObjectExistance == "0")
                {
                    SqlString = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                    cmGen.ExecuteSQLQuery(ConfigurationManager.AppSettings["ConnectionString"], SqlString);
                }

                SqlString = "";
                SqlString = "insert into SelsalixAuditLog_" + CurrentMonth + "(UserId,MasterId,ChangeDateTime,ControlName,";
                SqlString = SqlString + "ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId) ";
                SqlString = SqlString + "values(?,?,?,?,?,?,?,?,?,?)";

                // Uses its own local connection, separate from the class-level conn and from the
                // save transaction.
                OdbcConnection conn = new OdbcConnection();
                cmd = new OdbcCommand();

                conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                conn.Open();



                cmd = new OdbcCommand(SqlString, conn);
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["UserId"];
                cmd.Parameters.Add(new OdbcParameter("MasterId", OdbcType.VarChar)).Value = MasterId;
                cmd.Parameters.Add(new OdbcParameter("ChangeDateTime", OdbcType.DateTime)).Value = DateTime.Now;
                cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = System.IO.Path.GetFileName(this.Request.Path);
                cmd.Parameters.Add(new OdbcParameter("ChangeDescription", OdbcType.VarChar)).Value = ChangeDescription;
                cmd.Parameters.Add(new OdbcParameter("OperationType", OdbcType.VarChar)).Value = OperationType;
                cmd.Parameters.Add(new OdbcParameter("BeforeValue", OdbcType.VarChar)).Value = OldValue;
                cmd.Parameters.Add(new OdbcParameter("AfterValue", OdbcType.VarChar)).Value = NewValue;
                cmd.Parameters.Add(new OdbcParameter("IpAddress", OdbcType.VarChar)).Value = (string)Session["IPAddress"];
                cmd.Parameters.Add(new OdbcParameter("SessionId", OdbcType.VarChar)).Value = Session.SessionID;
                cmd.ExecuteNonQuery();

                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                
                    exp.WriteToLog("CustomerDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", ex.ToString());
               

            }
        }

        /// <summary>
        /// Command shared by the duplicate checks in btnAdd_Click and the insert or update in
        /// UpdateSchemeSlabInLine. Each user assigns a new command before using it.
        /// </summary>
        protected OdbcCommand cmdItemInsertUpdate = new OdbcCommand();
        /// <summary>
        /// Read from configuration when the page is created. A missing setting converts to false,
        /// which selects the DynamicLogin.html redirect.
        /// </summary>
        protected bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Connection used by first-load queries and the save-time duplicate checks. Both handlers
        /// close it in their finally blocks.
        /// </summary>
        private OdbcConnection con;
        /// <summary>
        /// Connection and commands used only by the access-rights check in Page_Load.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;
    }
}
