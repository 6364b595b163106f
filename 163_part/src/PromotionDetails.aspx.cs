/*
 * Edits the promotion for one item link in a popup. On first load it reads the link's distributor
 * and product code by the query-string ID, then looks up an existing PromotionMaster row: if found
 * the page is in update mode and its detail rows are loaded, otherwise it is in insert mode with
 * the dates defaulted to the current month. Detail rows are added, edited and deleted only in a
 * DataTable held in Session, and every handler reads that table back and redraws the grid through
 * BindGrid. The final save writes the master and all detail rows inside one ODBC transaction. On
 * success it makes the opener window click its btSearch button and then closes itself. The state
 * shared between requests is the Session keys insertFlag, MaxId and dtPromotionDetails and the
 * ViewState keys Code and DistributorId.
 */
using System;
using System.Data.Odbc;
using System.Configuration;
using System.Data;
using System.Web.UI.WebControls;

public partial class PromotionDetails : System.Web.UI.Page
{
    private Export exp = new Export();
    private GenClass genObj = new GenClass();
    /// <summary>
    /// These fields start empty on every request. LinkID and distributor are re-read in Page_Load,
    /// and btnSave_Click restores code and distributorId from ViewState.
    /// </summary>
    private string code = string.Empty, LinkID = string.Empty, distributorId = string.Empty, distributor = string.Empty, ItemRCMName = string.Empty;
    private string query = string.Empty;
    /// <summary>
    /// btnSave_Click overwrites this from Session["insertFlag"], so the default of true here is not
    /// what decides the save mode.
    /// </summary>
    private bool insertFlag = true; 
    private DataSet dsPromotionMaster = new DataSet();
    /// <summary>
    /// The schema is built only on the first load. Postback handlers replace this field with the
    /// table stored in Session.
    /// </summary>
    private DataTable dtPromotionDetails = new DataTable();
    /// <summary>
    /// Holds the PromotionMaster ID, which btnSave_Click writes both to the master row and as the
    /// PromotionId of every detail row.
    /// </summary>
    private int MaxId;

    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs on every request outside the try, so a missing ID query value or a missing
        // ItemClassificationCriteria session entry throws here and is not logged.
        LinkID = Request.QueryString["ID"].ToString();
        distributor = Request.QueryString["Distributor"];
        aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();
        try
        {
            if (!Page.IsPostBack)
            {
                ItemRCMName = genObj.getLabelName("ITEM");
                // The last two characters of the label are cut off, so a label of "ItemXY" gives
                // "Item Code:". A label shorter than two characters throws
                // ArgumentOutOfRangeException, which the OdbcException handler does not catch.
                lblICode.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Code:";
                lblDetailsItem.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";

                #region Data Table

                // Rows have no database key until they are saved, so this auto-numbered ID (1, 2,
                // 3, ...) is the key that the Delete and Update handlers select on. Rows merged in
                // from the database have no ID column, so they take the next auto values.
                DataColumn dtColumn = new DataColumn("ID", typeof(Int32));
                dtColumn.AutoIncrement = true;
                dtColumn.AutoIncrementSeed = 1;
                dtColumn.AutoIncrementStep = 1;
                dtPromotionDetails.Columns.Add(dtColumn);
                dtPromotionDetails.Columns.Add("PromotionId", typeof(System.Int32));
                // This column has no type given, so it is a string column.
                dtPromotionDetails.Columns.Add("TargetID");    // for target item id                
                dtPromotionDetails.Columns.Add("ItemName");
                dtPromotionDetails.Columns.Add("Ratio", typeof(System.Int32));
                dtPromotionDetails.Columns.Add("ReverseFromSale", typeof(System.Boolean));
                dtPromotionDetails.Columns.Add("AddtoSales", typeof(System.Boolean));
                dtPromotionDetails.Columns.Add("ReverseFromPurchase", typeof(System.Boolean));
                dtPromotionDetails.Columns.Add("AddtoPurchase", typeof(System.Boolean));
                dtPromotionDetails.Columns.Add("ReverseFromAdjustment", typeof(System.Boolean));
                dtPromotionDetails.Columns.Add("AddtoAdjustment", typeof(System.Boolean));
                #endregion Data Table

                // Single quotes are doubled so that the value stays inside the SQL string literal.
                query = "select DistributorId,Code from itemlink where ID='" + LinkID.Replace("'", "''") + "'";
                DataSet dsDistributorId = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                // A non-null DataSet is assumed to have at least one table. Only the first row is
                // read.
                if (dsDistributorId != null && dsDistributorId.Tables[0].Rows.Count > 0)
                {
                    distributorId = dsDistributorId.Tables[0].Rows[0][0].ToString();
                    code = dsDistributorId.Tables[0].Rows[0][1].ToString();
                    lblDistributorValue.Text = Server.HtmlEncode(distributor);
                    lblICodeValue.Text = Server.HtmlEncode(code);
                    // ViewState carries these two values to btnSave_Click, because the fields are
                    // empty again on the postback.
                    ViewState["Code"] = code;
                    ViewState["DistributorId"] = distributorId;

                    // Only the first matching master row is used, so one promotion is handled per
                    // distributor and product code.
                    query = "select * from PromotionMaster where distributorid='" + distributorId.Replace("'", "''") + "' and DistProductCode ='" + code.Replace("'", "''") + "'";
                    dsPromotionMaster = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    if (dsPromotionMaster != null && dsPromotionMaster.Tables[0].Rows.Count > 0)
                    {
                        //Update Premotion
                        Session["insertFlag"] = false;
                        // This is stored as a string, and btnSave_Click converts it back with
                        // Convert.ToInt32 for the update path.
                        Session["MaxId"] = dsPromotionMaster.Tables[0].Rows[0]["ID"].ToString();
                        // The stored value is parsed to a DateTime and shown as dd-MMM-yyyy, the
                        // same text format that btnSave_Click later parses and writes back.
                        txtFromDt.Text = Convert.ToDateTime(dsPromotionMaster.Tables[0].Rows[0]["FromDate"].ToString()).ToString("dd-MMM-yyyy");
                        txtToDt.Text = Convert.ToDateTime(dsPromotionMaster.Tables[0].Rows[0]["ToDate"].ToString()).ToString("dd-MMM-yyyy");

                        txtPromotionID.Text = dsPromotionMaster.Tables[0].Rows[0]["Id"].ToString();

                        // This is an inner join with pitem to get the item name, so a detail row
                        // whose TargetID has no pitem row is not loaded. An update save deletes
                        // all details and inserts only the loaded rows.
                        query = "select PromotionId,TargetID,Item as ItemName,Ratio,ReverseFromSale,AddtoSales,ReverseFromPurchase,AddtoPurchase,ReverseFromAdjustment,AddtoAdjustment " +
                            "from promotiondetails,pitem where promotiondetails.TargetID = pitem.ItemId and PromotionId ='" + txtPromotionID.Text.Replace("'", "''") + "'";
                        DataSet dsPromotinDetails = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                        if (dsPromotinDetails != null && dsPromotinDetails.Tables[0].Rows.Count > 0)
                        {
                            // Merge with MissingSchemaAction.Ignore keeps the prepared schema,
                            // including the auto-numbered ID, and drops any extra source columns.
                            dtPromotionDetails.Merge(dsPromotinDetails.Tables[0], true, MissingSchemaAction.Ignore);
                        }

                        // The table must be in Session before BindGrid, because BindGrid reads it
                        // from there and not from the field.
                        Session["dtPromotionDetails"] = dtPromotionDetails;
                        BindGrid();
                    }
                    else
                    {
                        //Add Promotion
                        Session["insertFlag"] = true;
                        Session["dtPromotionDetails"] = dtPromotionDetails;

                        txtPromotionID.Text = "";
                        DateTime now1 = System.DateTime.Today;
                        //First day of current month
                        DateTime startDate2 = now1.AddDays(1 - now1.Day);
                        //Last day of current month
                        DateTime endDate2 = startDate2.AddMonths(1).AddSeconds(-1);

                        txtFromDt.Text = startDate2.ToString("dd-MMM-yyyy");
                        txtToDt.Text = endDate2.ToString("dd-MMM-yyyy");

                    }
                }
                else
                {
                    // Neither insertFlag nor dtPromotionDetails is put into Session on this path,
                    // so later handlers depend on whatever Session already holds.
                    lblErrorMsg.Text = "Data not found while loading page.";
                }

            }
        }
        catch (OdbcException odbcException)
        {
            exp.WriteToLog("PromotionMaster.aspx.cs:In Page_Load() Function", odbcException.ToString());
            lblErrorMsg.Text = "Error While Loading Data.";
        }
    }

    #region Event for Promotion Details

    #region Buttons
    /// <summary>
    /// Paging only changes the page index and redraws from the Session table.
    /// </summary>
    protected void dgPromotionDetails_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        dgPromotionDetails.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }
    #endregion End for Buttons


    #region Page Controls Events

    #region DataGrid

    /// <summary>
    /// Rebinds from Session. Save is enabled only while the table exists and has at least one row,
    /// so an empty promotion cannot be submitted from the grid.
    /// </summary>
    private void BindGrid()
    {
        dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];

        dgPromotionDetails.DataSource = dtPromotionDetails;
        dgPromotionDetails.DataBind();
        btnSave.Enabled = true;
        if (dtPromotionDetails == null || dtPromotionDetails.Rows.Count == 0)
        {
            btnSave.Enabled = false;
        }
    }

    protected void dgPromotionDetails_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        switch (e.CommandName)
        {
            case "Delete":
                {
                    dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
                    // Cell 1 holds the auto-numbered ID. If no row matches, deletedRows[0] throws.
                    DataRow[] deletedRows = dtPromotionDetails.Select("ID='" + e.Item.Cells[1].Text + "'");
                    dtPromotionDetails.Rows.Remove(deletedRows[0]);
                    // AcceptChanges removes the pending change state. The table is never written
                    // to the database here, only by btnSave_Click.
                    dtPromotionDetails.AcceptChanges();

                    Session["dtPromotionDetails"] = dtPromotionDetails;
                    BindGrid();
                    break;
                }
            case "Update":
                {
                    // The edit mode travels in the button's text: btSaveDetails_Click takes the
                    // update branch when it reads "Update".
                    btSaveDetails.Text = "Update";

                    // The cell positions follow the grid's column order: 1 is ID, 3 is TargetID, 4
                    // is the item name, 5 is Ratio and 6 to 11 are the six flags.
                    txtPromotionDetailsID.Text = e.Item.Cells[1].Text;
                    hdfItemid.Value = e.Item.Cells[3].Text;
                    txtItemCode.Text = e.Item.Cells[4].Text;
                    txtRatio.Text = e.Item.Cells[5].Text;
                    // The flag cells contain the text "True" or "False", which bool.Parse accepts.
                    // Any other text throws.
                    chkReverseFromSales.Checked = bool.Parse(e.Item.Cells[6].Text);
                    chkAddToSale.Checked = bool.Parse(e.Item.Cells[7].Text) ;
                    chkReverseFromPur.Checked = bool.Parse(e.Item.Cells[8].Text);
                    chkAddToPur.Checked = bool.Parse(e.Item.Cells[9].Text); 
                    chkReverseFromAdj.Checked = bool.Parse(e.Item.Cells[10].Text);
                    chkAddToAdj.Checked = bool.Parse(e.Item.Cells[11].Text);
                    break;
                }
        }
    }
    #endregion DataGrid

    #region Details

    /// <summary>
    /// Adds a row or edits the selected one in the Session table, depending on the button's text,
    /// then redraws the grid and resets the form.
    /// </summary>
    protected void btSaveDetails_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        try
        {
            if (hdfItemid.Value == string.Empty || txtRatio.Text == string.Empty)
            {
                lblErrorMsg.Text = "Please " + TextBoxWatermarkExtender1.WatermarkText + " and Ratio.";
                return;
            }
            // A non-numeric ratio makes Convert.ToInt32 throw FormatException, which the
            // OdbcException handler does not catch. A ratio of 0 or less is rejected, so "0" shows
            // the message.
            if (Convert.ToInt32(txtRatio.Text) < 1)
            {
                lblErrorMsg.Text = "Ratio Must be greater than zero";
                return;
            }

            dtPromotionDetails = (DataTable)Session["dtPromotionDetails"];
            if (btSaveDetails.Text == "Add")
            {
                DataRow dRow = dtPromotionDetails.NewRow();
                // 0 is a placeholder. The saved PromotionId comes from MaxId in btnSave_Click.
                dRow["PromotionId"] = 0;
                dRow["TargetID"] = hdfItemid.Value;
                dRow["ItemName"] = txtItemCode.Text;
                dRow["Ratio"] = Convert.ToInt32(txtRatio.Text);
                dRow["ReverseFromSale"] = chkReverseFromSales.Checked;
                dRow["AddtoSales"] = chkAddToSale.Checked;
                dRow["ReverseFromPurchase"] = chkReverseFromPur.Checked;
                dRow["AddtoPurchase"] = chkAddToPur.Checked;
                dRow["ReverseFromAdjustment"] = chkReverseFromAdj.Checked;
                dRow["AddtoAdjustment"] = chkAddToAdj.Checked;
                dtPromotionDetails.Rows.Add(dRow);
            }
            else if (btSaveDetails.Text == "Update")
            {
                // The ID was copied into txtPromotionDetailsID by the Update grid command. If no
                // row matches, updatedRows[0] throws.
                DataRow[] updatedRows = dtPromotionDetails.Select("ID='" + txtPromotionDetailsID.Text + "'");
                updatedRows[0]["PromotionId"] = 0;
                updatedRows[0]["TargetID"] = hdfItemid.Value;
                updatedRows[0]["ItemName"] = txtItemCode.Text;
                // The text is assigned to an Int32 column, so the DataTable converts it. The check
                // above has already required a whole number of at least 1.
                updatedRows[0]["Ratio"] = txtRatio.Text;
                updatedRows[0]["ReverseFromSale"] = chkReverseFromSales.Checked;
                updatedRows[0]["AddtoSales"] = chkAddToSale.Checked;
                updatedRows[0]["ReverseFromPurchase"] = chkReverseFromPur.Checked;
                updatedRows[0]["AddtoPurchase"] = chkAddToPur.Checked;
                updatedRows[0]["ReverseFromAdjustment"] = chkReverseFromAdj.Checked;
                updatedRows[0]["AddtoAdjustment"] = chkAddToAdj.Checked;
                dtPromotionDetails.AcceptChanges(); 
            }

            Session["dtPromotionDetails"] = dtPromotionDetails;
            BindGrid();
            // Puts the form back into Add mode, so the next click adds a row instead of editing
            // again.
            ClearData();
        }
        catch (OdbcException odbcException)
        {
            exp.WriteToLog("PromotionDetails.aspx.cs:In btSaveDetails_Click() Function", odbcException.ToString());
            lblErrorMsg.Text = "Error While Adding/Updating Promotional details.";
        }

    }

    /// <summary>
    /// Resets the entry form and switches btSaveDetails back to "Add" mode. It also clears
    /// lblErrorMsg, so any error from the same click is lost.
    /// </summary>
    private void ClearData()
    {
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
    protected void btnCancelDetails_Click(object sender, EventArgs e)
    {
        ClearData();
    } 
    #endregion Details

    #endregion End Page Controls Events
    #endregion End for Promotion Details
    #region Final Save and Cancel

    /// <summary>
    /// Writes the Session table to the database, using insert or update mode as decided on first
    /// load. Success is signalled by lblErrorMsg still being empty when the finally block runs.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);
        code = (string)ViewState["Code"];
        distributorId = (string)ViewState["DistributorId"];
        distributor = Request.QueryString["Distributor"];
        lblErrorMsg.Text = string.Empty;
        OdbcTransaction SqlTran = null;
        // The connection is only opened inside the try blocks, so the early date checks return
        // without touching the database.
        OdbcConnection cnn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand myCommand = new OdbcCommand();

        if (txtFromDt.Text.Trim() == string.Empty || txtToDt.Text.Trim() == string.Empty)
        {
            lblErrorMsg.Text = "Please select From Date and To Date.";
            return;
        }
        // Both texts are parsed as dates. Equal dates pass, so a one-day promotion is allowed.
        if (Convert.ToDateTime(txtFromDt.Text.Trim()) > Convert.ToDateTime(txtToDt.Text.Trim()))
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
                // The returned value becomes the new master ID and the PromotionId of every detail
                // row inserted below.
                MaxId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query,false);

                cnn.Open();
                myCommand.Connection = cnn;
                // The master row and all detail rows share this transaction, so an ODBC error
                // rolls back the whole promotion.
                SqlTran = cnn.BeginTransaction();

                // This is a positional insert, so the values must match the PromotionMaster column
                // order: ID, distributor, code, from date, to date. The dates are sent as the
                // entered text.
                query = "Insert into PromotionMaster values(" + MaxId + ",'" + distributorId.Replace("'", "''") + "','" + code.Replace("'", "''") + "','" + txtFromDt.Text.Replace("'", "''") + "','" + txtToDt.Text.Replace("'", "''") + "')";
                myCommand.Transaction = SqlTran;
                myCommand.CommandText = query;
                // A CommandTimeout of 0 means no time limit for the command.
                myCommand.CommandTimeout = 0;
                myCommand.ExecuteNonQuery();

                for (int i = 0; i < dtPromotionDetails.Rows.Count; i++)
                {
                    // Each row becomes one positional insert: PromotionId, TargetID, Ratio, then
                    // the six flags. The flags are written as the text "True" or "False".
                    query = "Insert into promotiondetails values(" + MaxId + ",'" + dtPromotionDetails.Rows[i]["TargetID"].ToString().Replace("'", "''") + "','"
                        + dtPromotionDetails.Rows[i]["Ratio"].ToString() + "','" + dtPromotionDetails.Rows[i]["ReverseFromSale"].ToString() + "','"
                        + dtPromotionDetails.Rows[i]["AddtoSales"].ToString() + "','" + dtPromotionDetails.Rows[i]["ReverseFromPurchase"].ToString() + "','"
                        + dtPromotionDetails.Rows[i]["AddtoPurchase"].ToString() + "','" + dtPromotionDetails.Rows[i]["ReverseFromAdjustment"].ToString() + "','"
                        + dtPromotionDetails.Rows[i]["AddtoAdjustment"].ToString() + "')";
                    myCommand.Transaction = SqlTran;
                    myCommand.CommandText = query;
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();
                }
                SqlTran.Commit();
                cnn.Close();
            }
            catch (OdbcException odbcException)
            {
                // SqlTran is still null if the failure came before BeginTransaction, for example
                // when Open fails, and then there is nothing to roll back.
                if (SqlTran != null)
                {
                    SqlTran.Rollback();
                }
                exp.WriteToLog("PromotionDetails.aspx.cs:In btnSave_Click() Function:Insert ", odbcException.ToString());
                lblErrorMsg.Text = "Error While Inserting Data.";
            }
            finally
            {
                // An empty error label is taken as success. The scripts refresh the opener's
                // search by clicking its btSearch button and then close this popup.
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
                // This is the ID saved in Session when an existing promotion was loaded.
                MaxId = Convert.ToInt32(Session["MaxId"]);
                cnn.Open();
                myCommand.Connection = cnn;
                SqlTran = cnn.BeginTransaction();

                // Only the dates of the master row change. The distributor and code stay as they
                // are.
                query = "update PromotionMaster set FromDate ='" + txtFromDt.Text.Replace("'", "''") + "',ToDate ='" + txtToDt.Text.Replace("'", "''") + "' where ID = " + MaxId;
                myCommand.Transaction = SqlTran;
                myCommand.CommandText = query;
                myCommand.CommandTimeout = 0;
                myCommand.ExecuteNonQuery();

                // The details are replaced as a whole: all stored rows are deleted and the grid's
                // rows are inserted again. A row removed from the grid therefore disappears from
                // the database, and an empty table would leave no details.
                query = "delete promotiondetails where PromotionId = " + MaxId;
                myCommand.Transaction = SqlTran;
                myCommand.CommandText = query;
                myCommand.CommandTimeout = 0;
                myCommand.ExecuteNonQuery();

                for (int i = 0; i < dtPromotionDetails.Rows.Count; i++)
                {
                    query = "Insert into promotiondetails values(" + MaxId + ",'" + dtPromotionDetails.Rows[i]["TargetID"].ToString().Replace("'", "''") + "','"
                        + dtPromotionDetails.Rows[i]["Ratio"].ToString() + "','" + dtPromotionDetails.Rows[i]["ReverseFromSale"].ToString() + "','"
                        + dtPromotionDetails.Rows[i]["AddtoSales"].ToString() + "','" + dtPromotionDetails.Rows[i]["ReverseFromPurchase"].ToString() + "','"
                        + dtPromotionDetails.Rows[i]["AddtoPurchase"].ToString() + "','" + dtPromotionDetails.Rows[i]["ReverseFromAdjustment"].ToString() + "','"
                        + dtPromotionDetails.Rows[i]["AddtoAdjustment"].ToString() + "')";
                    myCommand.Transaction = SqlTran;
                    myCommand.CommandText = query;
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();
                }
                SqlTran.Commit();
                cnn.Close();
            }
            catch (OdbcException odbcException)
            {
                if (SqlTran != null)
                {
                    SqlTran.Rollback();
                }
                exp.WriteToLog("PromotionDetails.aspx.cs:In btnSave_Click() Function:Update ", odbcException.ToString());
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
    /// Only writes a script that closes the browser window. Nothing is saved and Session is not
    /// cleared.
    /// </summary>
    private void Close()
    {
        String sScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(sScript);
    }
    #endregion End Final Save and Cancel
}
