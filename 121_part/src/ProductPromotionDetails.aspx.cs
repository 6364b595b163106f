/*
 * Runs a popup page for editing one item's promotion for one distributor: a header with a date
 * range, plus a list of target items with ratios and six flags. The first GET resolves the item
 * and distributor from the query string and loads any existing promotion. The detail rows are kept
 * as a DataTable in Session between postbacks, and the grid edits only that copy. The insert or
 * update mode and the existing promotion ID are stored in Session; the item code and distributor
 * ID are stored in ViewState. btnSave_Click reads all of these back, writes them to the database
 * over ODBC, then refreshes the opener window and closes the popup.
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
using System.Xml.Linq;
using System.Data.Odbc;

public partial class ProductPromotionDetails : System.Web.UI.Page
{
    /// <summary>
    /// Logger used by every catch block here, including the one in FillCombo.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    /// <summary>
    /// Item key from the query string; on postbacks it is read back from ViewState["Code"] because
    /// fields do not survive between requests.
    /// </summary>
    string code = string.Empty;
    string LinkID = string.Empty;
    /// <summary>
    /// Resolved from the distributor name on first load and carried across postbacks in
    /// ViewState["DistributorId"].
    /// </summary>
    string distributorId = string.Empty;
    string distributor = string.Empty;
    string ItemRCMName = string.Empty;
    string query = string.Empty;
    /// <summary>
    /// Per-request copy of Session["insertFlag"]: true means no PromotionMaster row existed for
    /// this item and distributor when the page was first loaded.
    /// </summary>
    bool insertFlag = true;

    DataSet dsPromotionMaster = new DataSet();
    /// <summary>
    /// Working table of detail rows; the real copy between requests is
    /// Session["dtPromotionDetails"], and each handler reloads it from there before use.
    /// </summary>
    DataTable dtPromotionDetails = new DataTable();
    int MaxId;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on every request, postbacks included. A missing "ID" parameter or a missing
        // "ItemClassificationCriteria" session value throws NullReferenceException here, outside
        // the try, so it is not handled by the OdbcException catch.
        LinkID = Request.QueryString["ID"].ToString();
        distributor = Request.QueryString["Distributor"];
        aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();
        try
        {
            if (!this.Page.IsPostBack)
            {
                ItemRCMName = genObj.getLabelName("ITEM");
                // Drops the last two characters of the configured label, so a 7-character label
                // keeps its first 5. A label shorter than two characters makes Substring throw.
                lblICode.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Code:";
                lblDetailsItem.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                // Local auto-increment key numbered 1, 2, 3… per table instance. The grid shows it
                // in cell 1, and delete and update find their row by it. It is separate from any
                // database ID.
                dtPromotionDetails.Columns.Add(new DataColumn("ID", typeof(Int32)) { AutoIncrement = true, AutoIncrementSeed = 1, AutoIncrementStep = 1 });
                dtPromotionDetails.Columns.Add("PromotionId", typeof(Int32));
                dtPromotionDetails.Columns.Add("TargetID");
                dtPromotionDetails.Columns.Add("ItemName");
                dtPromotionDetails.Columns.Add("Ratio", typeof(decimal));
                dtPromotionDetails.Columns.Add("ReverseFromSale", typeof(bool));
                dtPromotionDetails.Columns.Add("AddtoSales", typeof(bool));
                dtPromotionDetails.Columns.Add("ReverseFromPurchase", typeof(bool));
                dtPromotionDetails.Columns.Add("AddtoPurchase", typeof(bool));
                dtPromotionDetails.Columns.Add("ReverseFromAdjustment", typeof(bool));
                dtPromotionDetails.Columns.Add("AddtoAdjustment", typeof(bool));
                // Checks that the item exists and gets its display value for lblICodeValue.
                query = "select Item from PItem where ItemId= ?";
                OdbcCommand cmd = new OdbcCommand(query);
                cmd.Connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = LinkID;
                // An empty table name makes FillCombo fill the default table, so the result is
                // read as Tables[0].
                DataSet ds = FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", cmd);
                // Maps the distributor name from the query string to its ID; the page continues
                // only if both lookups return a row.
                query = "select distributorId from PDistributor where distributor= ?";
                cmd = new OdbcCommand(query);
                cmd.Connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                cmd.Parameters.Add(new OdbcParameter("ItemId", OdbcType.VarChar)).Value = distributor;
                DataSet ds1 = FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", cmd);
                if ((ds != null && ds.Tables[0].Rows.Count > 0) && (ds1 != null && ds1.Tables[0].Rows.Count > 0))
                {
                    distributorId = ds1.Tables[0].Rows[0][0].ToString();
                    code = LinkID;
                    lblDistributorValue.Text = distributor;
                    lblICodeValue.Text = ds.Tables[0].Rows[0][0].ToString();
                    this.ViewState["Code"] = code;
                    this.ViewState["DistributorId"] = distributorId;
                    // Looks for an existing promotion header for this distributor and item; the
                    // result decides between update mode and insert mode.
                    query = "select * from PromotionMaster where distributorid= ? and DistProductCode = ?";
                    cmd = new OdbcCommand(query);
                    cmd.Connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                    cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = distributorId;
                    cmd.Parameters.Add(new OdbcParameter("DistProductCode", OdbcType.VarChar)).Value = code;
                    dsPromotionMaster = FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", cmd);
                    if (dsPromotionMaster != null && dsPromotionMaster.Tables[0].Rows.Count > 0)
                    {
                        // Update mode: the header's ID is stored in Session["MaxId"] so
                        // btnSave_Click can update that row and replace its details.
                        Session["insertFlag"] = false;
                        Session["MaxId"] = dsPromotionMaster.Tables[0].Rows[0]["ID"].ToString();
                        // The dates are round-tripped through strings and shown as day-month-year
                        // text, which btnSave_Click parses back with Convert.ToDateTime.
                        txtFromDt.Text = Convert.ToDateTime(dsPromotionMaster.Tables[0].Rows[0]["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                        txtToDt.Text = Convert.ToDateTime(dsPromotionMaster.Tables[0].Rows[0]["ToDate"].ToString()).ToString("dd-MMM-yyyy");
                        txtPromotionID.Text = dsPromotionMaster.Tables[0].Rows[0]["Id"].ToString();
                        // Joins to pitem only to fetch the item name for the grid. A detail whose
                        // TargetID has no pitem row is not returned, so it is not shown.
                        query = "select PromotionId,TargetID,Item as ItemName,Ratio,ReverseFromSale,AddtoSales,ReverseFromPurchase,AddtoPurchase,ReverseFromAdjustment,AddtoAdjustment from promotiondetails,pitem where promotiondetails.TargetID = pitem.ItemId and PromotionId = ?";
                        cmd = new OdbcCommand(query);
                        cmd.Connection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                        cmd.Parameters.Add(new OdbcParameter("PromotionId", OdbcType.VarChar)).Value = txtPromotionID.Text;
                        DataSet dsPromotionDetails = FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", cmd);
                        if (dsPromotionDetails != null && dsPromotionDetails.Tables[0].Rows.Count > 0)
                        {
                            // The query has no ID column, so each merged row gets a fresh
                            // auto-increment ID. Any source column that is not in the local schema
                            // is dropped by MissingSchemaAction.Ignore.
                            dtPromotionDetails.Merge(dsPromotionDetails.Tables[0], true, MissingSchemaAction.Ignore);
                        }
                        Session["dtPromotionDetails"] = dtPromotionDetails;
                        BindGrid();
                    }
                    else
                    {
                        // Insert mode: starts with an empty detail table and a blank promotion ID.
                        Session["insertFlag"] = true;
                        Session["dtPromotionDetails"] = dtPromotionDetails;
                        txtPromotionID.Text = "";
                        DateTime currentDate = DateTime.Today;
                        // Moves back to day 1 of the current month. On day 17, for example,
                        // AddDays(-16) gives day 1.
                        DateTime firstDayOfMonth = currentDate.AddDays(1 - currentDate.Day);
                        // Adding one month to day 1 and subtracting one second gives the last day
                        // of this month at 23:59:59. The display format keeps only the day, so
                        // txtToDt shows the month's last day.
                        DateTime lastDayOfMonth = firstDayOfMonth.AddMonths(1).AddSeconds(-1);
                        txtFromDt.Text = firstDayOfMonth.ToString("dd-MMM-yyyy");
                        txtToDt.Text = lastDayOfMonth.ToString("dd-MMM-yyyy");
                    }
                }
                else
                {
                    // Also reached when FillCombo returns a DataSet with an empty first table.
                    lblErrorMsg.Text = "Data not found while loading page.";
                }
            }
        }
        catch (OdbcException excep)
        {
            exp.WriteToLog("PromotionMaster.aspx.cs:In Page_Load() Function", excep.ToString());
            lblErrorMsg.Text = "Error While Loading Data.";
        }
    }

    protected void dgPromotionDetails_PageIndexChanged(Object source, DataGridPageChangedEventArgs e)
    {
        // Paging only re-renders the session table; nothing is reloaded from the database.
        dgPromotionDetails.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }

    private void BindGrid()
    {
        // The grid always binds to the session copy, so every edit handler must store its table
        // back to Session before calling this.
        dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
        dgPromotionDetails.DataSource = dtPromotionDetails;
        dgPromotionDetails.DataBind();
        btnSave.Enabled = true;
        // Save is disabled when the table is missing or empty, so a promotion header is never
        // saved from this grid without detail rows.
        if (dtPromotionDetails == null || dtPromotionDetails.Rows.Count == 0)
        {
            btnSave.Enabled = false;
        }
    }

    protected void dgPromotionDetails_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        if (e.CommandName == "Delete")
        {
            dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
            // Cell 1 holds the local auto-increment ID. The first match is removed, and
            // AcceptChanges drops the row for good, so it will not be counted again later.
            DataRow[] foundRows = dtPromotionDetails.Select("ID='" + e.Item.Cells[1].Text + "'");
            dtPromotionDetails.Rows.Remove(foundRows[0]);
            dtPromotionDetails.AcceptChanges();
            Session["dtPromotionDetails"] = dtPromotionDetails;
            BindGrid();
        }
        else if (e.CommandName == "Update")
        {
            // Changing the button caption is what switches btSaveDetails_Click from its add branch
            // to its update branch.
            btSaveDetails.Text = "Update";
            // Keeps the local row ID in a text box so that btSaveDetails_Click can find the same
            // row again.
            txtPromotionDetailsID.Text = e.Item.Cells[1].Text;
            hdfItemid.Value = e.Item.Cells[3].Text;
            txtItemCode.Text = e.Item.Cells[4].Text;
            txtRatio.Text = e.Item.Cells[5].Text;

            // The cell texts come from bound boolean columns, so they render as "True" or "False".
            // Any other text makes Boolean.Parse throw FormatException, which is not caught here.
            chkReverseFromSales.Checked = Boolean.Parse(e.Item.Cells[6].Text);
            chkAddToSale.Checked = Boolean.Parse(e.Item.Cells[7].Text);
            chkReverseFromPur.Checked = Boolean.Parse(e.Item.Cells[8].Text);
            chkAddToPur.Checked = Boolean.Parse(e.Item.Cells[9].Text);
            chkReverseFromAdj.Checked = Boolean.Parse(e.Item.Cells[10].Text);
            chkAddToAdj.Checked = Boolean.Parse(e.Item.Cells[11].Text);
        }
    }

    protected void btSaveDetails_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        try
        {
            // hdfItemid is set when the user picks an item; typed text alone, without a picked
            // item ID, fails this check.
            if (hdfItemid.Value == string.Empty || txtRatio.Text == string.Empty)
            {
                lblErrorMsg.Text = "Please " + TextBoxWatermarkExtender1.WatermarkText + " and Ratio.";
            }
            else if (Convert.ToDecimal(txtRatio.Text) < 1)
            {
                lblErrorMsg.Text = "Ratio Must be greater than zero and decimal";
            }
            else
            {
                dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
                if (btSaveDetails.Text == "Add")
                {
                    DataRow dr;
                    dr = dtPromotionDetails.NewRow();
                    // PromotionId 0 is a placeholder. btnSave_Click writes the real header ID into
                    // every detail row and ignores this column.
                    dr["PromotionId"] = 0;
                    dr["TargetID"] = hdfItemid.Value;
                    dr["ItemName"] = txtItemCode.Text;
                    dr["Ratio"] = Convert.ToDecimal(txtRatio.Text);
                    dr["ReverseFromSale"] = chkReverseFromSales.Checked;
                    dr["AddtoSales"] = chkAddToSale.Checked;
                    dr["ReverseFromPurchase"] = chkReverseFromPur.Checked;
                    dr["AddtoPurchase"] = chkAddToPur.Checked;
                    dr["ReverseFromAdjustment"] = chkReverseFromAdj.Checked;
                    dr["AddtoAdjustment"] = chkAddToAdj.Checked;
                    // Adding the row to the table assigns the next auto-increment ID, which is the
                    // value the grid later shows in cell 1.
                    dtPromotionDetails.Rows.Add(dr);
                }
                else if (btSaveDetails.Text == "Update")
                {
                    DataRow[] foundRows;
                    // Finds the row being edited by the local ID stored when the user clicked
                    // Update in the grid.
                    foundRows = dtPromotionDetails.Select("ID='" + txtPromotionDetailsID.Text + "'");
                    foundRows[0]["PromotionId"] = 0;
                    foundRows[0]["TargetID"] = hdfItemid.Value;
                    foundRows[0]["ItemName"] = txtItemCode.Text;
                    // The text is assigned straight to the decimal column, and the DataTable
                    // converts it when the value is stored.
                    foundRows[0]["Ratio"] = txtRatio.Text;
                    foundRows[0]["ReverseFromSale"] = chkReverseFromSales.Checked;
                    foundRows[0]["AddtoSales"] = chkAddToSale.Checked;
                    foundRows[0]["ReverseFromPurchase"] = chkReverseFromPur.Checked;
                    foundRows[0]["AddtoPurchase"] = chkAddToPur.Checked;
                    foundRows[0]["ReverseFromAdjustment"] = chkReverseFromAdj.Checked;
                    foundRows[0]["AddtoAdjustment"] = chkAddToAdj.Checked;
                    dtPromotionDetails.AcceptChanges();
                }
                Session["dtPromotionDetails"] = dtPromotionDetails;
                BindGrid();
                // Resets the entry controls, including the button caption back to "Add", so the
                // next save adds a new row.
                ClearData();
            }
        }
        catch (OdbcException excep)
        {
            exp.WriteToLog("PromotionDetails.aspx.cs:In btSaveDetails_Click() Function", excep.ToString());
            lblErrorMsg.Text = "Error While Adding/Updating Promotional details.";
        }
    }

    private void ClearData()
    {
        // Returning the caption to "Add" is what puts btSaveDetails_Click back into its add
        // branch.
        btSaveDetails.Text = "Add";
        txtPromotionDetailsID.Text = string.Empty;
        hdfItemid.Value = string.Empty;
        txtItemCode.Text = string.Empty;
        txtRatio.Text = string.Empty;
        chkReverseFromSales.Checked = false;
        chkAddToSale.Checked = false;
        chkReverseFromPur.Checked = false;
        chkAddToPur.Checked = false;
        chkReverseFromAdj.Checked = false;
        chkAddToAdj.Checked = false;
        lblErrorMsg.Text = string.Empty;
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        // A missing session value converts to false, which sends the save down the update branch.
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);
        code = (string)this.ViewState["Code"];
        distributorId = (string)this.ViewState["DistributorId"];
        // Read again from the query string here; only the ID and code from ViewState are used in
        // the SQL below.
        distributor = Request.QueryString["Distributor"];
        lblErrorMsg.Text = string.Empty;
        OdbcTransaction AccTrans = null;
        OdbcConnection DBConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand DBCommand = new OdbcCommand();
        // These checks return before any database work, and no closing script is written, so the
        // popup stays open and shows the message.
        if (txtFromDt.Text.Trim() == string.Empty || txtToDt.Text.Trim() == string.Empty)
        {
            lblErrorMsg.Text = "Please select From Date and To Date.";
            return;
        }
        else if (Convert.ToDateTime(txtFromDt.Text.Trim()) > Convert.ToDateTime(txtToDt.Text.Trim()))
        {
            lblErrorMsg.Text = "To Date must be greater than or equal to From date.";
            return;
        }
        if (insertFlag)
        {
            try
            {
                dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
                query = "select MAX(ID) from PromotionMaster";
                // The same value is used as the new master ID and as PromotionId on every detail
                // row.
                MaxId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query, false);
                DBConnection.Open();
                DBCommand.Connection = DBConnection;
                AccTrans = DBConnection.BeginTransaction();
                // The header row is committed on its own before any detail row is written.
                query = "Insert into PromotionMaster(ID,DistributorId,DistProductCode,FromDate,ToDate,IsDistributorPromotion) values(?,?,?,?,?,?)";
                DBCommand.Parameters.Add(new OdbcParameter("ID", OdbcType.Int)).Value = MaxId;
                DBCommand.Parameters.Add(new OdbcParameter("DistributorId", OdbcType.VarChar)).Value = distributorId;
                DBCommand.Parameters.Add(new OdbcParameter("DistProductCode", OdbcType.VarChar)).Value = code;
                DBCommand.Parameters.Add(new OdbcParameter("FromDate", OdbcType.DateTime)).Value = txtFromDt.Text;
                DBCommand.Parameters.Add(new OdbcParameter("ToDate", OdbcType.DateTime)).Value = txtToDt.Text;
                DBCommand.Parameters.Add(new OdbcParameter("IsDistributorPromotion", OdbcType.Bit)).Value = 0;
                DBCommand.Transaction = AccTrans;
                DBCommand.CommandText = query;
                DBCommand.CommandTimeout = 0;
                DBCommand.ExecuteNonQuery();
                AccTrans.Commit();
                // Each detail row is inserted and committed in a fresh transaction. If row i
                // fails, the rollback undoes only that row; the header and rows 0 to i-1 are
                // already committed.
                for (int i = 0; i < dtPromotionDetails.Rows.Count; i++)
                {
                    DBCommand = new OdbcCommand();
                    DBCommand.Connection = DBConnection;
                    AccTrans = DBConnection.BeginTransaction();
                    query = "Insert into promotiondetails(PromotionId,TargetID,Ratio,ReverseFromSale,AddtoSales,ReverseFromPurchase,AddtoPurchase,ReverseFromAdjustment,AddtoAdjustment) values(?,?,?,?,?,?,?,?,?)";
                    DBCommand.Parameters.Add(new OdbcParameter("PromotionId", OdbcType.Int)).Value = MaxId;
                    DBCommand.Parameters.Add(new OdbcParameter("TargetID", OdbcType.VarChar)).Value = dtPromotionDetails.Rows[i]["TargetID"].ToString();
                    // The ratio and the flags are passed as their string forms, for example "1.5"
                    // and "True", and are converted to the declared ODBC types when the command
                    // runs.
                    DBCommand.Parameters.Add(new OdbcParameter("Ratio", OdbcType.Decimal)).Value = dtPromotionDetails.Rows[i]["Ratio"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("ReverseFromSale", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["ReverseFromSale"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("AddtoSales", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["AddtoSales"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("ReverseFromPurchase", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["ReverseFromPurchase"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("AddtoPurchase", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["AddtoPurchase"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("ReverseFromAdjustment", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["ReverseFromAdjustment"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("AddtoAdjustment", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["AddtoAdjustment"].ToString();
                    DBCommand.Transaction = AccTrans;
                    DBCommand.CommandText = query;
                    DBCommand.CommandTimeout = 0;
                    DBCommand.ExecuteNonQuery();
                    AccTrans.Commit();
                }
                DBConnection.Close();
            }
            catch (OdbcException excep)
            {
                if (AccTrans != null)
                { AccTrans.Rollback(); }
                exp.WriteToLog("PromotionDetails.aspx.cs:In btnSave_Click() Function:Insert ", excep.ToString());
                lblErrorMsg.Text = "Error While Inserting Data.";
            }
            finally
            {
                // The label is cleared at the start of this method, so it is empty here only if no
                // error was reported. In that case the page clicks the opener's search button to
                // refresh its list, then closes itself.
                if (lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }
        else
        {
            try
            {
                dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
                // The header ID stored by Page_Load when it found an existing promotion.
                MaxId = Convert.ToInt32(Session["MaxId"]);
                DBCommand = new OdbcCommand();
                DBConnection.Open();
                DBCommand.Connection = DBConnection;
                AccTrans = DBConnection.BeginTransaction();
                // The header date update runs in its own transaction and is committed before the
                // details are replaced.
                query = "update PromotionMaster set FromDate = ?,ToDate =? where ID = ?";
                DBCommand.Parameters.Add(new OdbcParameter("FromDate", OdbcType.DateTime)).Value = txtFromDt.Text;
                DBCommand.Parameters.Add(new OdbcParameter("ToDate", OdbcType.DateTime)).Value = txtToDt.Text;
                DBCommand.Parameters.Add(new OdbcParameter("ID", OdbcType.Int)).Value = MaxId;
                DBCommand.Transaction = AccTrans;
                DBCommand.CommandText = query;
                DBCommand.CommandTimeout = 0;
                DBCommand.ExecuteNonQuery();
                AccTrans.Commit();
                DBConnection.Close();

                DBCommand = new OdbcCommand();
                DBConnection.Open();
                DBCommand.Connection = DBConnection;
                AccTrans = DBConnection.BeginTransaction();
                // Replaces all detail rows: the old rows are deleted and every row in the session
                // table is inserted again, all under one transaction that commits after the loop.
                // A failure rolls back both the delete and the inserts.
                query = "delete promotiondetails where PromotionId = ?";
                DBCommand.Parameters.Add(new OdbcParameter("PromotionId", OdbcType.Int)).Value = MaxId;
                DBCommand.Transaction = AccTrans;
                DBCommand.CommandText = query;
                DBCommand.CommandTimeout = 0;
                DBCommand.ExecuteNonQuery();
                for (int i = 0; i < dtPromotionDetails.Rows.Count; i++)
                {
                    // A new command object is made for each row so that the previous row's
                    // parameters do not build up; each command is bound to the shared transaction.
                    DBCommand = new OdbcCommand();
                    DBCommand.Connection = DBConnection;
                    query = "Insert into promotiondetails(PromotionId,TargetID,Ratio,ReverseFromSale,AddtoSales,ReverseFromPurchase,AddtoPurchase,ReverseFromAdjustment,AddtoAdjustment) values(?,?,?,?,?,?,?,?,?)";
                    DBCommand.Parameters.Add(new OdbcParameter("PromotionId", OdbcType.Int)).Value = MaxId;
                    DBCommand.Parameters.Add(new OdbcParameter("TargetID", OdbcType.VarChar)).Value = dtPromotionDetails.Rows[i]["TargetID"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("Ratio", OdbcType.Decimal)).Value = dtPromotionDetails.Rows[i]["Ratio"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("ReverseFromSale", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["ReverseFromSale"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("AddtoSales", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["AddtoSales"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("ReverseFromPurchase", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["ReverseFromPurchase"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("AddtoPurchase", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["AddtoPurchase"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("ReverseFromAdjustment", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["ReverseFromAdjustment"].ToString();
                    DBCommand.Parameters.Add(new OdbcParameter("AddtoAdjustment", OdbcType.Bit)).Value = dtPromotionDetails.Rows[i]["AddtoAdjustment"].ToString();
                    DBCommand.Transaction = AccTrans;
                    DBCommand.CommandText = query;
                    DBCommand.CommandTimeout = 0;
                    DBCommand.ExecuteNonQuery();
                }
                // A single commit for the delete and every insert together.
                AccTrans.Commit();
                DBConnection.Close();
            }
            catch (OdbcException excep)
            {
                if (AccTrans != null)
                { AccTrans.Rollback(); }
                exp.WriteToLog("PromotionDetails.aspx.cs:In btnSave_Click() Function:Update ", excep.ToString());
                lblErrorMsg.Text = "Error While Updating Data.";
            }
            finally
            {
                if (lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btSearch').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Writes a script that closes the browser window; the page still renders the rest of its
    /// output normally.
    /// </summary>
    private void Close()
    {
        String sValue = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(sValue);
    }

    protected void btnCancelDetails_Click(object sender, EventArgs e)
    {
        ClearData();
    }

    /// <summary>
    /// Runs a prepared ODBC SELECT and returns its rows in a new DataSet. An empty tableName gives
    /// the default table, so callers read Tables[0].
    /// </summary>
    public DataSet FillCombo(string connectionString, string tableName, OdbcCommand odbcCommand)
    {
        DataSet dataSetObject = new DataSet();
        OdbcConnection connectionObject = new OdbcConnection(connectionString);
        try
        {
            // Session["ErrorLocation"] and Session["ErrorPosition"] act as progress markers: after
            // a failure, ErrorPosition holds the last step that was reached.
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            // Opens a separate connection built from connectionString. The adapter below runs the
            // command on the command's own connection, which Fill opens and closes itself if it is
            // closed.
            connectionObject.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            OdbcDataAdapter da = new OdbcDataAdapter(odbcCommand);
            da.SelectCommand.CommandTimeout = 0;
            if (tableName == "")
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                da.Fill(dataSetObject);
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                da.Fill(dataSetObject, tableName);
            }
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            connectionObject.Close();
        }
        catch (OdbcException excep)
        {
            // On an ODBC error the failure is logged and the DataSet is returned as filled so far.
            // If it has no tables, a caller reading Tables[0] gets IndexOutOfRangeException.
            exp.WriteToLog("GenClass Class, FillCombo Function", excep.ToString());
        }
        finally
        {
            // Runs on both the success and error paths, so the connection opened above is closed
            // after an exception too.
            if (connectionObject.State == System.Data.ConnectionState.Open)
            {
                connectionObject.Close();
            }
        }
        return dataSetObject;
    }
}
