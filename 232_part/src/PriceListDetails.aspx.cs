/*
 * Edits one price list and its item rates in a popup window opened from a list page. On every
 * request Page_Load reads a comma-separated list of extra rate names from the settings table and
 * builds one labelled text box per name inside PanelRate. On first load it adds any missing rate
 * columns to PriceListDetails and loads the existing rows into session DataTables: working rows,
 * deleted rows and a change log. Add, update and delete in the grid change only those session
 * tables. btnSave_Click then writes the master row and rewrites every detail row in one ODBC
 * transaction, logs audit entries, and on success refreshes the opener and closes the window.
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
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Defines page parameters and methods for Price List Details page.
/// </summary>
public partial class PriceListDetails : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Holds the label returned by getLabelName("ITEM"); wherever it is shown, its last two
    /// characters are dropped before " Name" is appended.
    /// </summary>
    private string ItemRCMName = string.Empty;
    private string query = string.Empty;
    private int MaxId;
    /// <summary>
    /// In the insert path these are set from GetIntID over MAX queries and used as the new master
    /// row's ID and Sequence; in the update path MaxId comes from Session["MaxId"].
    /// </summary>
    private int MaxSequence;
    /// <summary>
    /// Copied from Session["insertFlag"] by the handlers; true when Page_Load found no detail rows
    /// for this ID, which makes btnSave_Click insert a new master instead of updating one.
    /// </summary>
    bool insertFlag = true;
    /// <summary>
    /// Read from the query string "ID" on every request; wherever it is placed inside quoted SQL
    /// text, single quotes are doubled first.
    /// </summary>
    string PriceListID = string.Empty;
    /// <summary>
    /// Read back from Session["dtPriceListDetailsOriginal"] and searched by ID to get a row's
    /// earlier values for the change log.
    /// </summary>
    DataTable dtPriceListDetailsOriginal = new DataTable();
    DataTable dtPriceListDetails = new DataTable();
    /// <summary>
    /// Rows removed in edit mode, kept so that btnSave_Click can run the transaction-table
    /// procedure for each removed item after the save.
    /// </summary>
    DataTable dtPriceListDetailsDelete = new DataTable();
    /// <summary>
    /// Change log with columns PriceListID, OldValue, NewValue and Action ("Add", "Update" or
    /// "Delete"); btnSave_Click turns each row into one audit entry.
    /// </summary>
    DataTable dtPriceListDetailsChanges = new DataTable();
    DataSet dsPriceList = new DataSet();
    /// <summary>
    /// Audit strings in the form "Name:value,Name:value." built for comparison and logging.
    /// </summary>
    string oldValue = string.Empty;
    string newValue = string.Empty;
    /// <summary>
    /// Set only in btnSave_Click, and only when rate names are configured; the detail insert loop
    /// treats null as "no extra rate columns".
    /// </summary>
    private string[] arrInserCol;
    private string[] arrPriceListRate;
    /// <summary>
    /// Comma-separated rate names from the settings row with id 'PriceListRate'; null or empty
    /// means no extra rate columns, text boxes or grid columns.
    /// </summary>
    private string strPriceListRateName = string.Empty;
    private string strColumnName = string.Empty;
    private OdbcCommand cmd;
    /// <summary>
    /// One connection shared by all direct commands; each Open is paired with a Close before the
    /// next Open, because opening an already open OdbcConnection throws.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    /// <summary>
    /// Invokes price list item details from master window.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Only OdbcException is caught and logged here; other exceptions, such as a missing query
        // string or session value, are not handled in this method.
        try
        {
            PriceListID = Request.QueryString["ID"].ToString();
            // Passes the session value ItemClassificationCriteria as the context key of aceCname.
            aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();
            int count = 0;
            // ExecuteScalar returns null when no settings row matches, and the IsNullOrEmpty
            // checks below treat that the same as an empty setting.
            query = "select name from settings where id='PriceListRate'";
            conn.Open();
            cmd = new OdbcCommand(query, conn);
            cmd.CommandTimeout = 0;
            strPriceListRateName = (string)cmd.ExecuteScalar();
            conn.Close();
            // The rate text boxes are created on every request, postbacks included, so that the
            // handlers can find them with FindControl("txt_" + name) and their posted text is
            // loaded back into them.
            if (!string.IsNullOrEmpty(strPriceListRateName))
            {
                PanelRate.Visible = true;
                TextBox newTextBox;
                HtmlTable tblPricelist = new HtmlTable();
                // For a setting of "Retail,Bulk" this makes two rows: labels lbl0 and lbl1 reading
                // "Retail : " and "Bulk : ", and text boxes txt_Retail and txt_Bulk.
                arrPriceListRate = strPriceListRateName.Split(',');
                for (int i = 0; i < arrPriceListRate.Length; i++)
                {
                    HtmlTableRow tableRows = new HtmlTableRow();
                    tableRows.EnableViewState = true;
                    tableRows.Attributes.Add("runat", "server");

                    System.Web.UI.HtmlControls.HtmlTableCell labelcell = new System.Web.UI.HtmlControls.HtmlTableCell();
                    labelcell.Width = "436px";
                    labelcell.Align = "Left";
                    Label lblPricelist = new Label();
                    lblPricelist.ID = "lbl" + i.ToString();
                    lblPricelist.Text = arrPriceListRate[i].ToString() + " : ";
                    lblPricelist.CssClass = "tblLabel";
                    lblPricelist.EnableViewState = true;
                    lblPricelist.Attributes.Add("runat", "server");
                    labelcell.Controls.Add(lblPricelist);
                    tableRows.Cells.Add(labelcell);
                    HtmlTableCell textBoxcell = new HtmlTableCell();
                    newTextBox = new TextBox();
                    // The text box ID is built from the rate name itself; ClearData,
                    // btSaveDetails_Click and the grid Update command look boxes up by this same
                    // pattern.
                    newTextBox.ID = "txt_" + arrPriceListRate[i].ToString();
                    newTextBox.CssClass = "txtbox";
                    newTextBox.Width = 150;
                    newTextBox.EnableViewState = true;
                    newTextBox.Attributes.Add("runat", "server");
                    newTextBox.Text = "";
                    textBoxcell.Controls.Add(newTextBox);
                    tableRows.Cells.Add(textBoxcell);
                    tblPricelist.Rows.Add(tableRows);
                }
                PanelRate.Controls.Add(tblPricelist);
            }
            if (!Page.IsPostBack)
            {
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    // Starts from every configured name and removes each one that already exists
                    // as a column, leaving only the names that still need a column.
                    var InsertCol = new List<string>(arrPriceListRate);
                    int count1 = InsertCol.Count;
                    for (int i = 0; i < count1; i++)
                    {
                        // Looks up a column with exactly this name in table PriceListDetails
                        // through INFORMATION_SCHEMA; no row gives a null result, so the name
                        // stays in the list.
                        query = "SELECT Top 1 COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE[TABLE_NAME] = 'PriceListDetails' AND[COLUMN_NAME] = '" + arrPriceListRate[i].ToString() + "'";
                        conn.Open();
                        cmd = new OdbcCommand(query, conn);
                        cmd.CommandTimeout = 0;
                        strColumnName = (string)cmd.ExecuteScalar();
                        if (!string.IsNullOrEmpty(strColumnName))
                        {
                            // Case-insensitive match, so a column whose name differs only in case
                            // still counts as present and is not added again.
                            if (arrPriceListRate[i].ToString().ToUpper() == strColumnName.ToUpper())
                            {
                                InsertCol.Remove(arrPriceListRate[i]);
                            }
                        }
                        conn.Close();
                    }
                    // Example: names "A,B" where only A exists as a column leave ["B"], and the
                    // loop below runs a single ALTER TABLE adding B.
                    arrPriceListRate = InsertCol.ToArray();
                    if (arrPriceListRate.Length > 0)
                    {
                        for (int i = 0; i < arrPriceListRate.Length; i++)
                        {
                            // Every missing rate name becomes a numeric(18,2) column of
                            // PriceListDetails, so later selects and inserts can name it directly.
                            query = "ALTER TABLE PriceListDetails ADD " + arrPriceListRate[i].ToString() + " numeric(18,2)";
                            conn.Open();
                            cmd = new OdbcCommand(query, conn);
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                            conn.Close();
                        }
                    }
                }
                lblMessage.Text = string.Empty;
                // Defaults before the lookup; both session values are overwritten below depending
                // on whether rows were found.
                Session["insertFlag"] = false;
                Session["MaxId"] = PriceListID;
                ItemRCMName = genObj.getLabelName("ITEM");
                // The label must have at least two characters or Substring throws; a label of
                // length n shows its first n-2 characters followed by " Name".
                lblDetailsItem.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";

                // The in-memory ID numbers rows 1, 2, 3 and so on; the grid's Update and Delete
                // commands and the duplicate check identify rows by it, since rows added in the
                // session have no database key.
                DataColumn col;
                col = new DataColumn("ID", typeof(Int32));
                col.AutoIncrement = true;
                col.AutoIncrementSeed = 1;
                col.AutoIncrementStep = 1;
                dtPriceListDetails.Columns.Add(col);
                dtPriceListDetails.Columns.Add("PriceListID", typeof(Int32));
                dtPriceListDetails.Columns.Add("PriceListDescription");
                dtPriceListDetails.Columns.Add("ItemID");
                dtPriceListDetails.Columns.Add("ItemName");
                dtPriceListDetails.Columns.Add("RatePerUnit", typeof(decimal));

                // One decimal column per rate name, named exactly as in the setting, so rows can
                // be filled by name from the text boxes.
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    arrPriceListRate = strPriceListRateName.Split(',');
                    for (int i = 0; i < arrPriceListRate.Length; i++)
                    {
                        dtPriceListDetails.Columns.Add(arrPriceListRate[i], typeof(decimal));
                    }
                }
                // Same columns as the working table, except the auto-increment ID.
                dtPriceListDetailsDelete.Columns.Add("PriceListID", typeof(Int32));
                dtPriceListDetailsDelete.Columns.Add("PriceListDescription");
                dtPriceListDetailsDelete.Columns.Add("ItemID");
                dtPriceListDetailsDelete.Columns.Add("ItemName");
                dtPriceListDetailsDelete.Columns.Add("RatePerUnit", typeof(decimal));
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    arrPriceListRate = strPriceListRateName.Split(',');
                    for (int i = 0; i < arrPriceListRate.Length; i++)
                    {
                        dtPriceListDetailsDelete.Columns.Add(arrPriceListRate[i], typeof(decimal));
                    }
                }
                // Stored on first load so that later postbacks can append deleted rows to the same
                // table.
                Session["dtPriceListDetailsDelete"] = dtPriceListDetailsDelete;
                dtPriceListDetailsChanges.Columns.Add("PriceListID", typeof(Int32));
                dtPriceListDetailsChanges.Columns.Add("OldValue");
                dtPriceListDetailsChanges.Columns.Add("NewValue");
                dtPriceListDetailsChanges.Columns.Add("Action");
                Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;
                // With rates configured, the select also returns each rate column from
                // PriceListDetails.
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    string PrcieRate = string.Empty;
                    arrPriceListRate = strPriceListRateName.Split(',');
                    for (int i = 0; i < arrPriceListRate.Length; i++)
                    {
                        // For names "A,B" this builds "PriceListDetails.A,PriceListDetails.B," and
                        // the trailing comma is cut off on the next line.
                        PrcieRate = PrcieRate + "PriceListDetails." + arrPriceListRate[i] + ",";
                    }
                    PrcieRate = PrcieRate.Remove(PrcieRate.Length - 1, 1);
                    string strPriceList = "select PriceListMaster.ID as PriceListID,PriceListMaster.PriceListDescription,PriceListMaster.Applicability," +
                                            "PriceListDetails.ItemID,Pitem.Item + '(' + Pitem.ItemAlias + ')' as ItemName,PriceListDetails.RatePerUnit," + PrcieRate;

                    // Joins master, details and pitem through the WHERE clause, so a detail whose
                    // ItemID has no pitem row is not loaded.
                    query = strPriceList + " from PriceListMaster,PriceListDetails,pitem where PriceListMaster.ID = PriceListDetails.PriceListID and " +
                            "PriceListDetails.ItemID = pitem.ItemID and PriceListMaster.ID ='" + PriceListID.Replace("'", "''") + "'";
                }
                else
                {
                    query = "select PriceListMaster.ID as PriceListID,PriceListMaster.PriceListDescription,PriceListMaster.Applicability," +
                            "PriceListDetails.ItemID,Pitem.Item + '(' + Pitem.ItemAlias + ')' as ItemName,PriceListDetails.RatePerUnit" +
                            " from PriceListMaster,PriceListDetails,pitem where PriceListMaster.ID = PriceListDetails.PriceListID and " +
                            "PriceListDetails.ItemID = pitem.ItemID and PriceListMaster.ID ='" + PriceListID.Replace("'", "''") + "'";
                }
                // FillCombo is given the connection string and the query; its first table is read
                // as the result.
                dsPriceList = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                // Rows found means an existing list being edited; no rows means a new list, and
                // Save will insert a master row.
                if (dsPriceList != null && dsPriceList.Tables[0].Rows.Count > 0)
                {
                    Session["insertFlag"] = false;
                    Session["MaxId"] = dsPriceList.Tables[0].Rows[0]["PriceListID"].ToString();
                    txtDescription.Text = dsPriceList.Tables[0].Rows[0]["PriceListDescription"].ToString();
                    ddlApplicability.SelectedValue = dsPriceList.Tables[0].Rows[0]["Applicability"].ToString();
                    // MissingSchemaAction.Ignore drops Applicability, which the working table
                    // lacks, and each merged row gets the next auto-increment ID, so three loaded
                    // rows become IDs 1, 2 and 3.
                    dtPriceListDetails.Merge(dsPriceList.Tables[0], true, MissingSchemaAction.Ignore);
                    Session["dtPriceListDetails"] = dtPriceListDetails;
                    // Both session keys are given the same table object that was just merged.
                    Session["dtPriceListDetailsOriginal"] = dtPriceListDetails;
                    oldValue = "PriceListDescription:" + dsPriceList.Tables[0].Rows[0]["PriceListDescription"].ToString() +
                               ",Applicability:" + dsPriceList.Tables[0].Rows[0]["Applicability"].ToString() + ".";
                    // Kept in ViewState so the update path of btnSave_Click logs a master change
                    // only when description or applicability differ from this text.
                    ViewState["PriceListMasterOldValue"] = oldValue;
                    BindGrid();

                    query = "select count(*) from AreaPriceList where PriceListID = '" + PriceListID.Replace("'", "''") + "'";
                    // The transaction-update button is shown only when at least one AreaPriceList
                    // row refers to this price list.
                    count = Convert.ToInt32(genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query));
                    if (count > 0)
                    {
                        btnUpdateTransaction.Visible = true;
                    }
                }
                else
                {
                    // New list: the working table starts empty and the transaction-update button
                    // is hidden.
                    Session["insertFlag"] = true;
                    Session["dtPriceListDetails"] = dtPriceListDetails;
                    txtDescription.Text = "";
                    btnUpdateTransaction.Visible = false;
                }
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In Page_Load() Function", ex.ToString());
            lblErrorMsg.Text = "Error While Loading Data.";
        }
    }

    /// <summary>
    /// Save data into datatable based on price list item details.
    /// </summary>
    protected void btSaveDetails_Click(object sender, EventArgs e)
    {
        // Adds or updates one row in the session table only; the button's text chooses the mode,
        // "Add" after ClearData and "Update" after the grid's Update command.
        lblErrorMsg.Text = string.Empty;
        try
        {
            dtPriceListDetails = ((DataTable)Session["dtPriceListDetails"]);
            dtPriceListDetailsChanges = ((DataTable)Session["dtPriceListDetailsChanges"]);
            dtPriceListDetailsOriginal = ((DataTable)Session["dtPriceListDetailsOriginal"]);
            DataRow[] rows;
            if (btSaveDetails.Text == "Update")
            {
                // In Update mode the edited row is excluded by ID, so keeping the same item on row
                // 2 is allowed, while choosing an item already used by another row is rejected.
                rows = dtPriceListDetails.Select("ItemID='" + hdfItemid.Value.Replace("'", "''") + "' AND ID <> '" + txtPriceListDetailsID.Text.Replace("'", "''") + "'");
            }
            else
            {
                rows = dtPriceListDetails.Select("ItemID='" + hdfItemid.Value.Replace("'", "''") + "' ");
            }
            // Checks run in this order and stop at the first failure: description, then item and
            // rate, then a positive rate, then a duplicate item.
            if (txtDescription.Text.Trim() == string.Empty)
            {
                lblErrorMsg.Text = "Please Enter Description.";
            }
            else if (hdfItemid.Value == string.Empty || txtRatePerUnit.Text == string.Empty && string.IsNullOrEmpty(strPriceListRateName))
            {
                lblErrorMsg.Text = "Please " + TextBoxWatermarkExtender1.WatermarkText + " and Rate Per Unit.";
            }
            else if (!string.IsNullOrEmpty(txtRatePerUnit.Text) && Convert.ToDouble(txtRatePerUnit.Text) <= 0 && string.IsNullOrEmpty(strPriceListRateName))
            {
                lblErrorMsg.Text = "Rate Per Unit Must be greater than zero";
            }
            else if (rows.Length > 0)
            {
                lblErrorMsg.Text = txtItemCode.Text + " Already Exists in below list.";
            }
            else
            {
                if (btSaveDetails.Text == "Add")
                {
                    // The new row receives its ID from the auto-increment column.
                    DataRow dr = dtPriceListDetails.NewRow();
                    // The real price list ID is not known in memory; btnSave_Click supplies it
                    // when the rows are written.
                    dr["PriceListID"] = 0;
                    dr["PriceListDescription"] = txtDescription.Text; ;
                    dr["ItemID"] = hdfItemid.Value;
                    dr["ItemName"] = txtItemCode.Text;
                    dr["RatePerUnit"] = Convert.ToDecimal(txtRatePerUnit.Text);
                    if (!string.IsNullOrEmpty(strPriceListRateName))
                    {
                        string[] PriceIRate = strPriceListRateName.Split(',');
                        for (int i = 0; i < PriceIRate.Length; i++)
                        {
                            // Finds a text box built in Page_Load; an empty box stores 0, while
                            // non-numeric text throws FormatException before the row is added to
                            // the table.
                            TextBox txt = (TextBox)PanelRate.FindControl("txt_" + PriceIRate[i]);
                            string stats = txt.Text;
                            if (!string.IsNullOrEmpty(stats))
                            {
                                dr[PriceIRate[i]] = Convert.ToDouble(stats);
                            }
                            else
                            {
                                dr[PriceIRate[i]] = 0;
                            }
                        }
                    }
                    dtPriceListDetails.Rows.Add(dr);
                    // The Add entry has an empty OldValue and lists only the base fields and Rate
                    // Per Unit, without the extra rates.
                    dtPriceListDetailsChanges.Rows.Add(new object[] { 0, "", "PriceListDescription:" + txtDescription.Text +
                                                                              ",ItemID:" + hdfItemid.Value + ",ItemName:" + txtItemCode.Text + ",Rate Per Unit:" +
                                                                               txtRatePerUnit.Text + "." ,"Add" });
                }
                else if (btSaveDetails.Text == "Update")
                {
                    // The edited row comes from the working table and its earlier values from the
                    // original table, both looked up by the ID kept in txtPriceListDetailsID.
                    DataRow[] drUpdate = dtPriceListDetails.Select("ID='" + txtPriceListDetailsID.Text.Replace("'", "''") + "'");
                    DataRow[] drOriginal = dtPriceListDetailsOriginal.Select("ID='" + txtPriceListDetailsID.Text.Replace("'", "''") + "'");
                    if (drOriginal != null && drOriginal.Length > 0)
                    {
                        // With rates configured, the old text lists every rate name and its value
                        // and leaves out Rate Per Unit and the closing period; without rates, it
                        // ends with Rate Per Unit and a period.
                        if (!string.IsNullOrEmpty(strPriceListRateName))
                        {
                            oldValue = "PriceListDescription:" + drOriginal[0]["PriceListDescription"] + ",ItemID:" +
                                drOriginal[0]["ItemID"] + ",ItemName:" + drOriginal[0]["ItemName"];
                            string[] PriceIRate = strPriceListRateName.Split(',');
                            for (int i = 0; i < PriceIRate.Length; i++)
                            {
                                oldValue = oldValue + "," + PriceIRate[i].ToString() + ":" + drOriginal[0][PriceIRate[i].ToString()].ToString();
                            }
                        }
                        else
                        {
                            oldValue = "PriceListDescription:" + drOriginal[0]["PriceListDescription"] + ",ItemID:" +
                                drOriginal[0]["ItemID"] + ",ItemName:" + drOriginal[0]["ItemName"] + ",Rate Per Unit:" +
                                drOriginal[0]["RatePerUnit"] + ".";
                        }
                    }
                    else
                    {
                        // A row with no entry in the original table, such as one added earlier in
                        // this session, gets an empty old value.
                        oldValue = "";
                    }
                    // The row is changed in place; the grid's Update command must have filled
                    // txtPriceListDetailsID with an existing ID for drUpdate[0] to be present.
                    drUpdate[0]["PriceListID"] = 0;
                    drUpdate[0]["PriceListDescription"] = txtDescription.Text; ;
                    drUpdate[0]["ItemID"] = hdfItemid.Value;
                    drUpdate[0]["ItemName"] = txtItemCode.Text;
                    drUpdate[0]["RatePerUnit"] = Convert.ToDecimal(txtRatePerUnit.Text);
                    if (!string.IsNullOrEmpty(strPriceListRateName))
                    {
                        string[] PriceIRate = strPriceListRateName.Split(',');
                        for (int i = 0; i < PriceIRate.Length; i++)
                        {
                            TextBox txt = (TextBox)PanelRate.FindControl("txt_" + PriceIRate[i]);
                            string stats = txt.Text;
                            if (!string.IsNullOrEmpty(stats))
                            {
                                drUpdate[0][PriceIRate[i]] = Convert.ToDouble(stats);
                            }
                            else
                            {
                                drUpdate[0][PriceIRate[i]] = 0;
                            }
                        }
                    }
                    // AcceptChanges only marks the in-memory rows as unchanged; nothing is written
                    // to the database until btnSave_Click.
                    dtPriceListDetails.AcceptChanges();
                    newValue = "PriceListDescription:" + txtDescription.Text + ",ItemID:"
                               + hdfItemid.Value + ",ItemName:" + txtItemCode.Text + ",Rate Per Unit:" + txtRatePerUnit.Text + ".";
                    // An Update entry is added only when the old and new texts differ; the new
                    // text lists just the base fields and Rate Per Unit.
                    if (oldValue != newValue)
                    {
                        dtPriceListDetailsChanges.Rows.Add(new object[] { 0, oldValue, newValue, "Update" });
                    }
                }
                // The changed tables go back into session before the grid is rebound and the
                // inputs are reset to Add mode.
                Session["dtPriceListDetails"] = dtPriceListDetails;
                Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;
                BindGrid();
                ClearData();
            }
        }
        catch (FormatException)
        {
            lblErrorMsg.Text = "Please Enter Valid Numeric Rates.";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In btSaveDetails_Click() Function", ex.ToString());
            lblErrorMsg.Text = "Error While Adding/Updating Price List details.";
        }
    }

    /// <summary>
    /// Clears all controls in this page.
    /// </summary>
    protected void btnCancelDetails_Click(object sender, EventArgs e)
    {
        // Resets the input fields and the button mode only; rows already changed in the session
        // tables stay as they are.
        ClearData();
    }

    /// <summary>
    /// Binds datagrid based on command name.
    /// </summary>
    protected void dgPriceListDetails_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // In insert mode nothing exists in the database yet, so deletions are not recorded in the
        // delete table or the change log.
        dtPriceListDetails = ((DataTable)Session["dtPriceListDetails"]);
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);
        // Pager clicks are ignored here; dgPriceListDetails_PageIndexChanged changes the page.
        if (e.Item.ItemType == ListItemType.Pager)
        {
            return;
        }
        // The row's in-memory ID is read from grid cell 1 and used to find the matching working
        // row.
        DataRow[] drrow = dtPriceListDetails.Select("ID='" + e.Item.Cells[1].Text.Replace("'", "''") + "'");

        if (e.CommandName == "Delete")
        {
            dtPriceListDetails = ((DataTable)Session["dtPriceListDetails"]);
            dtPriceListDetailsOriginal = ((DataTable)Session["dtPriceListDetailsOriginal"]);
            dtPriceListDetailsDelete = ((DataTable)Session["dtPriceListDetailsDelete"]);
            dtPriceListDetailsChanges = ((DataTable)Session["dtPriceListDetailsChanges"]);
            // In edit mode the removed row is queued for the transaction-table procedure and
            // logged, using its values from the original table.
            if (!insertFlag)
            {
                DataRow[] rows = dtPriceListDetailsOriginal.Select("ID='" + e.Item.Cells[1].Text.Replace("'", "''") + "'");
                if (rows != null && rows.Length > 0)
                {
                    // With rates configured, the old text lists Rate Per Unit and then each rate
                    // name with its value.
                    if (!string.IsNullOrEmpty(strPriceListRateName))
                    {
                        oldValue = "PriceListDescription:" + rows[0]["PriceListDescription"] + ",ItemID:" +
                                    rows[0]["ItemID"] + ",ItemName:" + rows[0]["ItemName"] + ",Rate Per Unit:" +
                                    rows[0]["RatePerUnit"];
                        arrPriceListRate = strPriceListRateName.Split(',');
                        for (int i = 0; i < arrPriceListRate.Length; i++)
                        {
                            oldValue = oldValue + "," + arrPriceListRate[i].ToString() + ":" + rows[0][arrPriceListRate[i].ToString()].ToString();
                        }
                        // Only the base columns are filled; the rate columns of the delete row
                        // stay empty.
                        dtPriceListDetailsDelete.Rows.Add(Convert.ToInt32(rows[0]["PriceListID"].ToString()), rows[0]["PriceListDescription"],
                        rows[0]["ItemID"], rows[0]["ItemName"], rows[0]["RatePerUnit"]);
                        dtPriceListDetailsChanges.Rows.Add(new object[] { 0, oldValue, "", "Delete" });
                    }
                    else
                    {
                        oldValue = "PriceListDescription:" + rows[0]["PriceListDescription"] + ",ItemID:" +
                                    rows[0]["ItemID"] + ",ItemName:" + rows[0]["ItemName"] + ",Rate Per Unit:" +
                                    rows[0]["RatePerUnit"] + ".";
                        // This branch, with no extra rate columns, also queues the row for the
                        // transaction update and adds a Delete audit entry.
                        dtPriceListDetailsDelete.Rows.Add(Convert.ToInt32(rows[0]["PriceListID"].ToString()), rows[0]["PriceListDescription"],
                        rows[0]["ItemID"], rows[0]["ItemName"], Convert.ToDecimal(rows[0]["RatePerUnit"]));
                        dtPriceListDetailsChanges.Rows.Add(new object[] { 0, oldValue, "", "Delete" });
                    }
                }

            }
            // The row is removed from the working table whether or not it was recorded as a
            // deletion.
            dtPriceListDetails.Rows.Remove(drrow[0]);
            dtPriceListDetails.AcceptChanges();
            Session["dtPriceListDetails"] = dtPriceListDetails;
            Session["dtPriceListDetailsDelete"] = dtPriceListDetailsDelete;
            Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;
            BindGrid();
        }
        else if (e.CommandName == "Update")
        {
            // Loads the selected row into the input fields and switches the button to Update;
            // btSaveDetails_Click applies the edit.
            btSaveDetails.Text = "Update";
            txtPriceListDetailsID.Text = e.Item.Cells[1].Text;
            // Cells 3, 4 and 5 supply the item ID, item name and Rate Per Unit shown in that grid
            // row.
            hdfItemid.Value = e.Item.Cells[3].Text;
            txtItemCode.Text = e.Item.Cells[4].Text;
            txtRatePerUnit.Text = e.Item.Cells[5].Text;
            if (!string.IsNullOrEmpty(strPriceListRateName))
            {
                arrPriceListRate = strPriceListRateName.Split(',');
                for (int i = 0; i < arrPriceListRate.Length; i++)
                {
                    // Each rate text box is filled from the first matching row; the break stops
                    // after one row.
                    TextBox txt = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[i]);
                    foreach (DataRow dr in drrow)
                    {
                        string stats = (dr[arrPriceListRate[i].ToString()]).ToString();
                        txt.Text = stats.ToString();
                        break;
                    }
                }
            }
            BindGrid();
        }
    }

    /// <summary>
    /// Raises the PageIndexChanged event when the current page index is changed in price list details grid.
    /// </summary>
    protected void dgPriceListDetails_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        // Only the page index changes; BindGrid reloads the rows from session.
        dgPriceListDetails.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }

    /// <summary>
    /// Saves price list details information in database using ADO.NET and rollback if an exception occurs in the database.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        // True inserts a new master row with new IDs; false updates the master whose ID is in
        // Session["MaxId"].
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);
        
            // The rate names are read again here; arrInserCol is set only when the setting is
            // non-empty, so it stays null otherwise.
            query = "select name from settings where id='PriceListRate'";
            conn.Open();
            cmd = new OdbcCommand(query, conn);
            cmd.CommandTimeout = 0;
            strPriceListRateName = (string)cmd.ExecuteScalar();
            conn.Close();
        if (!string.IsNullOrEmpty(strPriceListRateName))
        {
            arrInserCol = strPriceListRateName.Split(',');
        }
        lblErrorMsg.Text = string.Empty;
        OdbcTransaction myTrans = null;
        cmd = new OdbcCommand();
        // Counts lists with the same description, excluding this one when an ID was passed, so
        // keeping the current name on list 5 is not a duplicate.
        query = "select count(*) from PriceListMaster where PriceListDescription ='" + txtDescription.Text.Replace("'", "''") + "' ";
        if (PriceListID != "")
        {
            query = query + " and Id <> '" + PriceListID.Replace("'", "''") + "'";
        }
        // An empty result skips the numeric duplicate check.
        string dupVal = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);
        // Both checks return before any transaction starts, so nothing is written when they fail.
        if (txtDescription.Text.Trim() == string.Empty)
        {
            lblErrorMsg.Text = "Please Enter Description.";
            return;
        }
        else if (dupVal != "" && Convert.ToInt32(dupVal) > 0)
        {
            lblErrorMsg.Text = "Description Already Exists.";
            return;
        }

        if (insertFlag)
        {
            try
            {
                dtPriceListDetails = ((DataTable)Session["dtPriceListDetails"]);
                dtPriceListDetailsChanges = ((DataTable)Session["dtPriceListDetailsChanges"]);
                //Getting Max ID from the table and assigning the value to the variable
                query = "select MAX(ID) from PriceListMaster";
                // The new master's ID and sequence come from GetIntID over MAX queries, run before
                // the transaction begins and outside it.
                MaxId = genObj.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query, false);
                query = "select MAX(Sequence) ID from PriceListMaster";
                MaxSequence = genObj.GetIntID(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query, false);
                conn.Open();
                cmd.Connection = conn;
                myTrans = conn.BeginTransaction();
                // ODBC binds ? markers by position, so parameters must be added in column order:
                // description first, then applicability; their names are not used for matching.
                query = "Insert into PriceListMaster values(" + MaxId + ",?,?," + MaxSequence + ")";
                cmd.Transaction = myTrans;
                cmd.CommandText = query;
                cmd.CommandTimeout = 0;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@PriceListDescription", txtDescription.Text.Trim());
                cmd.Parameters.AddWithValue("@Applicability", ddlApplicability.SelectedValue);
                cmd.ExecuteNonQuery();
                // This audit call runs before the commit and is given only the connection string,
                // not myTrans.
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                                    "Price List Master Insert - PriceListId:" + MaxId + ",PriceListDescription : " +
                                    txtDescription.Text.Trim() + ",Applicability: " + ddlApplicability.SelectedValue + ",Sequence : " + MaxSequence + " ",
                                    System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                // One INSERT per working row, each tagged with the new MaxId.
                for (int j = 0; j < dtPriceListDetails.Rows.Count; j++)
                {
                    query = "Insert into PriceListDetails(PriceListID,ItemID,RatePerUnit,";
                    string inserValue = " values(" + MaxId + ",?,?";
                    // arrInserCol is set only when rates are configured. Without rates the
                    // column list is closed after RatePerUnit.
                    if (arrInserCol == null)
                    {
                        // Without rates the trailing comma is replaced, giving "Insert into
                        // PriceListDetails(PriceListID,ItemID,RatePerUnit) values(7,?,?)" for
                        // MaxId 7.
                        query = query.Remove(query.Length - 1, 1) + ")" + inserValue + ")";
                    }
                    else if (arrInserCol.Length > 0)
                    {
                        // With rates "A,B" the query becomes "...RatePerUnit,A,B)
                        // values(7,?,?,1.50,NULL)"; rate values are written as text and an empty
                        // value becomes NULL.
                        query = query + strPriceListRateName + ")";
                        for (int i = 0; i < arrInserCol.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(dtPriceListDetails.Rows[j][arrInserCol[i].ToString()].ToString()))
                            {
                                inserValue = inserValue + "," + dtPriceListDetails.Rows[j][arrInserCol[i].ToString()].ToString() + "";
                            }
                            else
                            {
                                inserValue = inserValue + ",NULL";
                            }
                        }
                        query = query + inserValue + ")";
                    }
                    cmd.Transaction = myTrans;
                    cmd.CommandText = query;
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.Clear();
                    // These two parameters fill the two ? markers for ItemID and RatePerUnit, in
                    // that order.
                    cmd.Parameters.AddWithValue("@ItemID", dtPriceListDetails.Rows[j]["ItemID"].ToString());
                    cmd.Parameters.AddWithValue("@RatePerUnit", dtPriceListDetails.Rows[j]["RatePerUnit"].ToString());
                    cmd.ExecuteNonQuery();
                }
                // All inserts commit together; the change-log audit entries below are written only
                // after the commit succeeds.
                myTrans.Commit();
                conn.Close();
                for (int i = 0; i < dtPriceListDetailsChanges.Rows.Count; i++)
                {

                    // Insert-mode entries log only the action and new value, since nothing existed
                    // before.
                    newValue = dtPriceListDetailsChanges.Rows[i]["Action"].ToString() + ",New value:" + dtPriceListDetailsChanges.Rows[i]["NewValue"].ToString();
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                        "Price List Details Insert For PriceListId : " + MaxId + " - " + newValue, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
            }
            catch (OdbcException ex)
            {
                // Any ODBC error from the master or detail inserts undoes the whole transaction.
                if (myTrans != null)
                {
                    myTrans.Rollback();
                }
                exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Insert ", ex.ToString());
                lblErrorMsg.Text = "Error While Inserting Data.";
            }
            finally
            {
                // An empty error label means success, so the script clicks the opener's btSearch
                // to refresh it and closes this window; after an error the window stays open to
                // show the message.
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
                dtPriceListDetailsDelete = ((DataTable)Session["dtPriceListDetailsDelete"]);
                dtPriceListDetails = ((DataTable)Session["dtPriceListDetails"]);
                dtPriceListDetailsChanges = ((DataTable)Session["dtPriceListDetailsChanges"]);
                // Set in Page_Load from the loaded rows' PriceListID.
                MaxId = Convert.ToInt32(Session["MaxId"]);
                conn.Open();
                cmd.Connection = conn;
                myTrans = conn.BeginTransaction();
                query = "update PriceListMaster set PriceListDescription = ?,Applicability = ? where ID = " + MaxId;
                cmd.Transaction = myTrans;
                cmd.CommandText = query;
                cmd.CommandTimeout = 0;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@PriceListDescription", txtDescription.Text);
                cmd.Parameters.AddWithValue("@Applicability", ddlApplicability.SelectedValue);
                cmd.ExecuteNonQuery();
                newValue = "PriceListDescription:" + txtDescription.Text + ",Applicability:" + ddlApplicability.SelectedValue + ".";
                oldValue = (string)ViewState["PriceListMasterOldValue"];
                // The master change is audited only when description or applicability differ from
                // the ViewState snapshot taken at load.
                if (newValue != oldValue)
                {
                    newValue = "Old value:" + oldValue + ",New value:" + newValue;
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                        "Price List Details Update For PriceListId : " + MaxId + " - " + newValue, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                // Every detail row of this list is deleted and the working table is reinserted, so
                // within the transaction the database ends up matching the session rows exactly.
                query = "delete PriceListDetails where PriceListID = " + MaxId;
                cmd.Transaction = myTrans;
                cmd.CommandText = query;
                cmd.CommandTimeout = 0;
                cmd.Parameters.Clear();
                cmd.ExecuteNonQuery();
                for (int j = 0; j < dtPriceListDetails.Rows.Count; j++)
                {
                    query = "Insert into PriceListDetails(PriceListID,ItemID,RatePerUnit,";
                    string inserValue = " values(" + MaxId + ",?,?";
                    // The INSERT is built the same way as in the insert path above.
                    if (arrInserCol == null)
                    {
                        query = query.Remove(query.Length - 1, 1) + ")" + inserValue + ")";
                    }
                    else if (arrInserCol.Length > 0)
                    {
                        query = query + strPriceListRateName + ")";
                        for (int i = 0; i < arrInserCol.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(dtPriceListDetails.Rows[j][arrInserCol[i].ToString()].ToString()))
                            {
                                inserValue = inserValue + "," + dtPriceListDetails.Rows[j][arrInserCol[i].ToString()].ToString() + "";
                            }
                            else
                            {
                                inserValue = inserValue + ",NULL";
                            }
                        }
                        query = query + inserValue + ")";
                    }
                    cmd.Transaction = myTrans;
                    cmd.CommandText = query;
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@ItemID", dtPriceListDetails.Rows[j]["ItemID"].ToString());
                    cmd.Parameters.AddWithValue("@RatePerUnit", dtPriceListDetails.Rows[j]["RatePerUnit"].ToString());
                    cmd.ExecuteNonQuery();
                }
                myTrans.Commit();
                conn.Close();
                // Update-mode entries log the action with both old and new values.
                for (int i = 0; i < dtPriceListDetailsChanges.Rows.Count; i++)
                {
                    newValue = dtPriceListDetailsChanges.Rows[i]["Action"].ToString() + ",Old value:" + dtPriceListDetailsChanges.Rows[i]["OldValue"].ToString() +
                                ",New value:" + dtPriceListDetailsChanges.Rows[i]["NewValue"].ToString();
                    areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                        "Price List Details Update For PriceListId : " + MaxId + " - " + newValue, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                // Runs after the commit, outside the transaction, once for each item removed in
                // this session.
                if (dtPriceListDetailsDelete.Rows.Count > 0)
                {
                    lblMessage.Text = string.Empty;
                    for (int i = 0; i < dtPriceListDetailsDelete.Rows.Count; i++)
                    {
                        // Procedure arguments are passed as quoted strings: '2', '0' and the
                        // removed item's ID.
                        query = "exec prUpdateTransactionTableForPriceList '2','0','" + dtPriceListDetailsDelete.Rows[i]["ItemID"].ToString().Replace("'", "''") + "'";
                        DataSet ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                        // A first result cell of "0" is treated as failure and logged with the
                        // query text.
                        if (ds != null && ds.Tables[0].Rows[0][0].ToString() == "0")
                        {
                            exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list Update for deleted item "
                            + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + ",transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
                            // The first failure starts the message with the item label; later
                            // failures add their item names after commas. A non-empty message also
                            // keeps the window open in the finally block.
                            if (lblErrorMsg.Text == string.Empty)
                            {
                                ItemRCMName = genObj.getLabelName("ITEM");
                                lblErrorMsg.Text = "Error While Updating Transaction table for " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name " +
                                    dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + " ";
                            }
                            else
                            {
                                lblErrorMsg.Text = lblErrorMsg.Text + "," + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + " ";
                            }
                        }
                        else
                        {
                            // Each successful call sets this text again, so it can appear next to
                            // errors reported for other items.
                            lblMessage.Text = "Transaction tables updated successfully.";
                        }
                    }
                }
            }
            catch (OdbcException ex)
            {
                // Undoes the master update and detail rewrite when an ODBC error occurs.
                if (myTrans != null)
                {
                    myTrans.Rollback();
                }
                exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Update ", ex.ToString());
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

    /// <summary>
    /// Cancel price list details window.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Writes a window.close() script; unsaved session changes are left as they are.
        Close();
    }

    /// <summary>
    /// Binds grid with session datatable.
    /// </summary>
    private void BindGrid()
    {
        // Binds whatever is in session, so callers must store their changes there first.
        dtPriceListDetails = ((DataTable)Session["dtPriceListDetails"]);
        if (!string.IsNullOrEmpty(strPriceListRateName))
        {
            // One bound column per rate name, with the name as both header and data field, is
            // added on each call.
            arrPriceListRate = strPriceListRateName.Split(',');
            for (int i = 0; i < arrPriceListRate.Length; i++)
            {
                var myCol = new BoundColumn();
                myCol.HeaderText = arrPriceListRate[i];
                myCol.DataField = arrPriceListRate[i];
                dgPriceListDetails.Columns.Add(myCol);
            }
        }
        dgPriceListDetails.DataSource = dtPriceListDetails;
        dgPriceListDetails.DataBind();
        
        btnSave.Enabled = true;
        // Save stays enabled only while the working table has at least one row.
        if (dtPriceListDetails.Rows.Count == 0 || dtPriceListDetails == null)
        {
            btnSave.Enabled = false;
        }
    }

    /// <summary>
    /// Clears all controls in this page.
    /// </summary>
    private void ClearData()
    {
        // Resetting the text to "Add" returns btSaveDetails_Click to add mode.
        btSaveDetails.Text = "Add";
        txtPriceListDetailsID.Text = string.Empty;
        hdfItemid.Value = string.Empty;
        txtItemCode.Text = string.Empty;
        txtRatePerUnit.Text = string.Empty;
        lblErrorMsg.Text = string.Empty;
        if (!string.IsNullOrEmpty(strPriceListRateName))
        {
            arrPriceListRate = strPriceListRateName.Split(',');
            for (int i = 0; i < arrPriceListRate.Length; i++)
            {
                // Relies on Page_Load having built a text box for every configured rate name on
                // this request.
                TextBox txt = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[i]);
                txt.Text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Closes the window.
    /// </summary>
    private void Close()
    {
        // Closes the popup by writing a script into the response.
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }

    /// <summary>
    /// Runs prUpdateTransactionTableForPriceList with '1' and this list's ID; a first result cell
    /// of "0" is logged and reported as an error, and any other result shows success and adds an
    /// audit entry.
    /// </summary>
    protected void btnUpdateTransaction_Click(object sender, EventArgs e)
    {
        lblMessage.Text = string.Empty;
        query = "exec prUpdateTransactionTableForPriceList '1','" + PriceListID.Replace("'", "''") + "',''";
        DataSet ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        if (ds != null && ds.Tables[0].Rows[0][0].ToString() == "0")
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In btnUpdateTransaction_Click Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list Update,transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
            lblErrorMsg.Text = "Error While Updating Transaction table.";
        }
        else
        {
            lblMessage.Text = "Transaction tables updated successfully.";
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                        "Price List Details - Updated transaction table for PriceListID : " + Request.QueryString["ID"].ToString() + ".",
                        System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        }
    }
}
