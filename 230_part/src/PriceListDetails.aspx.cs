/*
 * Edits one price list, chosen by the ID query string, along with its item rate rows and attached
 * documents. Page_Load reads a comma-separated list of extra rate names from the settings table
 * and builds one textbox per name on every request. On the first load it also adds any missing
 * rate columns to PriceListDetails and loads the existing rows into a DataTable kept in Session.
 * The grid's add, update and delete actions change only that Session table and log change texts in
 * two more Session tables. btnSave_Click then inserts or updates the master row and rewrites every
 * detail row in one ODBC transaction, after which it writes audit entries. Documents are saved as
 * files named with a price list ID prefix in a folder under the configured import path, and their
 * names are kept as a comma-separated string in the master row.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Configuration;

public partial class PriceListDetails : System.Web.UI.Page
{
    /// <summary>
    /// Used only to write exception text and procedure failures to the log.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    /// <summary>
    /// On insert this holds the ID that GetIntID returns for the new master row, and on update it
    /// is read from Session["MaxId"]; SaveFilesToFolder also uses it as the file prefix when
    /// PriceListID is empty.
    /// </summary>
    private int MaxId;
    private int MaxSequence;
    /// <summary>
    /// Set only in btnSave_Click; it stays null when no rate names are configured, and that selects
    /// the insert text without extra rate columns.
    /// </summary>
    private string[] arrInserCol;
    /// <summary>
    /// Rebuilt from strPriceListRateName before each use, because on the first load it is briefly
    /// narrowed to the rate names that have no table column yet.
    /// </summary>
    private string[] arrPriceListRate;
    AreaTree areaObj = new AreaTree();
    private string ItemRCMName = string.Empty;
    string query = string.Empty;
    /// <summary>
    /// Mirrors Session["insertFlag"]: true means the first load found no detail rows for the ID, so
    /// saving inserts a new master instead of updating.
    /// </summary>
    bool insertFlag = true;
    /// <summary>
    /// Taken from the query string on every request and used, with quotes doubled, in every lookup
    /// and as the prefix of stored document file names.
    /// </summary>
    string PriceListID = string.Empty;
    DataTable dtPriceListDetailsOriginal = new DataTable();
    DataTable dtPriceListDetails = new DataTable();
    DataTable dtPriceListDetailsDelete = new DataTable();
    DataTable dtPriceListDetailsChanges = new DataTable();
    DataSet dsPriceList = new DataSet();
    /// <summary>
    /// One connection per page instance; each use below opens it, runs a command and closes it,
    /// except the save transactions, which keep it open across several commands.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    string oldValue = string.Empty;
    string newValue = string.Empty;
    /// <summary>
    /// Comma-separated rate names from settings, reloaded in Page_Load on every request, so event
    /// handlers that run after Page_Load can rely on it.
    /// </summary>
    string strPriceListRateName = string.Empty;
    private string strColumnName = string.Empty;
    /// <summary>
    /// Shared command object; each block replaces or reconfigures it before executing.
    /// </summary>
    private OdbcCommand cmd;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The document links and rate textboxes are dynamic controls, so they are rebuilt here
            // on every request, postbacks included, so that their posted values and click events
            // can be restored.
            PriceListID = Request.QueryString["ID"].ToString();
            CreateControlsForFiles();
            aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();
            //Check for Price List Rate Exists or not,if exits the it dynamically creates Controls in Panel
            int i = 0;
            // The settings row's Name holds the rate names, e.g. "Retail,Wholesale"; when no row
            // exists ExecuteScalar returns null, which the checks below treat like an empty list.
            query = "select name from settings where id='PriceListRate'";
            conn.Open();
            cmd = new OdbcCommand(query, conn);
            cmd.CommandTimeout = 0;
            strPriceListRateName = (string)cmd.ExecuteScalar();
            conn.Close();
            lblMessage.Text = "";
            // With no rate names the panel stays hidden and only RatePerUnit is edited.
            if (!string.IsNullOrEmpty(strPriceListRateName))
            {
                PanelRate.Visible = true;
                arrPriceListRate = strPriceListRateName.Split(',');
                TextBox txtboxPriceListRate;
                HtmlTable htmlTable = new HtmlTable();
                HtmlTableRow tableRow;
                HtmlTableCell tableCell;

                // Each rate name gets a label such as "Retail : " and a textbox with ID
                // "txt_Retail"; save, edit and clear all find the boxes again by that "txt_" plus
                // name pattern.
                for (int column = 0; column < arrPriceListRate.Length; column++)
                {
                    tableRow = new HtmlTableRow();
                    tableRow.EnableViewState = true;
                    tableRow.Attributes.Add("runat", "server");
                    HtmlTableCell cell = new HtmlTableCell();
                    cell.Width = "138px";
                    cell.Align = "Left";
                    Label lbl = new Label();
                    lbl.ID = "lbl" + column.ToString();
                    lbl.Text = arrPriceListRate[column].ToString() + " : ";
                    lbl.CssClass = "tblLabel";
                    lbl.EnableViewState = true;
                    lbl.Attributes.Add("runat", "server");
                    cell.Controls.Add(lbl);
                    tableRow.Cells.Add(cell);
                    tableCell = new HtmlTableCell();
                    txtboxPriceListRate = new TextBox();                   
                    txtboxPriceListRate.ID = "txt_" + arrPriceListRate[column].ToString();
                    txtboxPriceListRate.CssClass = "txtbox";
                    txtboxPriceListRate.Width = 150;
                    txtboxPriceListRate.EnableViewState = true;
                    txtboxPriceListRate.Attributes.Add("runat", "server");
                    txtboxPriceListRate.Text = "";
                    tableCell.Controls.Add(txtboxPriceListRate);
                    tableRow.Cells.Add(tableCell);
                    htmlTable.Rows.Add(tableRow);
                }
                PanelRate.Controls.Add(htmlTable);
            }
            // Schema sync, Session setup and data loading happen only on the first request;
            // postbacks reuse the Session tables.
            if (!this.Page.IsPostBack)
            {
                //Code to add the new price list rate if there is any new Rate updated in settings table.
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    // Working copy: each name that already exists as a column is removed from it,
                    // so only names that still need a column remain.
                    List<string> arryList = new List<string>(arrPriceListRate);
                    int itemCount = arryList.Count();

                    for (int index = 0; index < itemCount; index++)
                    {
                        query = "SELECT Top 1 COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE" +
                              "[TABLE_NAME] = 'PriceListDetails' AND" +
                              "[COLUMN_NAME] = ?";

                        conn.Open();
                        cmd = new OdbcCommand(query, conn);
                        cmd.CommandTimeout = 0;
                        cmd.Parameters.AddWithValue("@COLUMN_NAME", arrPriceListRate[index].ToString());
                        // Returns the column name if PriceListDetails has a column with that name,
                        // otherwise null.
                        strColumnName = (string)cmd.ExecuteScalar();
                        if (!string.IsNullOrEmpty(strColumnName))
                        {
                            // The comparison ignores case, so a setting "retail" matches an
                            // existing column "Retail".
                            if (arrPriceListRate[index].ToString().ToUpper() == strColumnName.ToUpper())
                            {
                                arryList.Remove(arrPriceListRate[index]);
                            }
                        }
                        conn.Close();
                    }

                    // Example: settings "Retail,Wholesale" with only a Retail column present leave
                    // ["Wholesale"], so the loop below adds one column.
                    arrPriceListRate = arryList.ToArray();

                    if (arrPriceListRate.Length > 0)
                    {
                        for (int index = 0; index < arrPriceListRate.Length; index++)
                        {
                            // Each new rate name becomes a numeric(18,2) column on
                            // PriceListDetails.
                            query = "ALTER TABLE PriceListDetails ADD " + arrPriceListRate[index].ToString() + " numeric(18,2)";
                            conn.Open();
                            cmd = new OdbcCommand(query, conn);
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                            conn.Close();
                        }
                    }
                }
                lblMessage.Text = string.Empty;
                // Defaults before the lookup; both values are overwritten below depending on
                // whether rows are found.
                Session["insertFlag"] = false;
                Session["MaxId"] = PriceListID;
                ItemRCMName = genObj.getLabelName("ITEM");
                // The label returned for "ITEM" loses its last two characters before " Name" is
                // added; a label shorter than two characters would make Substring throw.
                lblDetailsItem.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                // Local key that exists only in the DataTable; the grid shows it in cell 1, and
                // the update and delete paths find rows with Select("ID=...").
                dtPriceListDetails.Columns.Add(new DataColumn("ID", typeof(int)) { AutoIncrement = true, AutoIncrementSeed = 1, AutoIncrementStep = 1 });
                dtPriceListDetails.Columns.Add("PriceListID", typeof(int));
                dtPriceListDetails.Columns.Add("PriceListDescription");
                dtPriceListDetails.Columns.Add("ItemID");
                dtPriceListDetails.Columns.Add("ItemName");
                // Item rates are decimals; extra rate columns are added with the same type so
                // their values can be written back as numbers.
                dtPriceListDetails.Columns.Add("RatePerUnit", typeof(decimal));
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    arrPriceListRate = strPriceListRateName.Split(',');
                    for (int column = 0; column < arrPriceListRate.Length; column++)
                    {
                        dtPriceListDetails.Columns.Add(arrPriceListRate[column], typeof(decimal));
                    }
                }
                // Deleted rows are copied here so that, after the save, the transaction tables can
                // be updated for each removed ItemID; it has no local ID column.
                dtPriceListDetailsDelete.Columns.Add("PriceListID", typeof(int));
                dtPriceListDetailsDelete.Columns.Add("PriceListDescription");
                dtPriceListDetailsDelete.Columns.Add("ItemID");
                dtPriceListDetailsDelete.Columns.Add("ItemName");
                dtPriceListDetailsDelete.Columns.Add("RatePerUnit", typeof(decimal));
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    arrPriceListRate = strPriceListRateName.Split(',');
                    for (int column = 0; column < arrPriceListRate.Length; column++)
                    {
                        dtPriceListDetailsDelete.Columns.Add(arrPriceListRate[column], typeof(decimal));
                    }
                }
                Session["dtPriceListDetailsDelete"] = dtPriceListDetailsDelete;
                // Change log rows: a placeholder PriceListID of 0, the old and new text, and the
                // action word Add, Update or Delete, replayed into the audit log after a save.
                dtPriceListDetailsChanges.Columns.Add("PriceListID", typeof(int));
                dtPriceListDetailsChanges.Columns.Add("OldValue");
                dtPriceListDetailsChanges.Columns.Add("NewValue");
                dtPriceListDetailsChanges.Columns.Add("Action");
                Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    string temp = string.Empty;
                    arrPriceListRate = strPriceListRateName.Split(',');
                    for (int rate = 0; rate < arrPriceListRate.Length; rate++)
                    {
                        // Builds a select list like
                        // "PriceListDetails.Retail,PriceListDetails.Wholesale," and then drops the
                        // trailing comma.
                        temp = temp + "PriceListDetails." + arrPriceListRate[rate] + ",";
                    }
                    temp = temp.Remove(temp.Length - 1, 1);
                    string priceListDetailsQry = "select PriceListMaster.ID as PriceListID,PriceListMaster.PriceListDescription,PriceListMaster.Applicability,PriceListDetails.ItemID,"
                                                + "Pitem.Item + '(' + Pitem.ItemAlias + ')' as ItemName,PriceListDetails.RatePerUnit,"
                                                + temp;
                    // The WHERE clause joins master, details and items, so only prices that have
                    // detail rows return anything.
                    query = priceListDetailsQry
                            + " from PriceListMaster,PriceListDetails,pitem where PriceListMaster.ID = PriceListDetails.PriceListID and PriceListDetails.ItemID = pitem.ItemID "
                                + "and PriceListMaster.ID ='" + PriceListID.Replace("'", "''") + "'";
                }
                else
                {
                    query = "select PriceListMaster.ID as PriceListID,PriceListMaster.PriceListDescription,PriceListMaster.Applicability,PriceListDetails.ItemID,"
                            + "Pitem.Item + '(' + Pitem.ItemAlias + ')' as ItemName,PriceListDetails.RatePerUnit"
                            + " from PriceListMaster,PriceListDetails,pitem where PriceListMaster.ID = PriceListDetails.PriceListID and PriceListDetails.ItemID = pitem.ItemID "
                            + "and PriceListMaster.ID ='" + PriceListID.Replace("'", "''") + "'";
                }
                dsPriceList = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                // The master fields are read from the first row; every row of the result carries
                // the same master values.
                if (dsPriceList != null && dsPriceList.Tables[0].Rows.Count > 0)
                {
                    Session["insertFlag"] = false;
                    // The update branch of btnSave_Click later uses this as the ID to update.
                    Session["MaxId"] = dsPriceList.Tables[0].Rows[0]["PriceListID"].ToString();
                    txtDescription.Text = dsPriceList.Tables[0].Rows[0]["PriceListDescription"].ToString();
                    ddlApplicability.SelectedValue = dsPriceList.Tables[0].Rows[0]["Applicability"].ToString();   

                    // Columns in the result that the local table lacks, such as Applicability, are
                    // dropped because of MissingSchemaAction.Ignore.
                    dtPriceListDetails.Merge(dsPriceList.Tables[0], true, MissingSchemaAction.Ignore);
                    Session["dtPriceListDetails"] = dtPriceListDetails;

                    // The update and delete paths read this key to build the old-value text for
                    // the audit log.
                    Session["dtPriceListDetailsOriginal"] = dtPriceListDetails;
                    // For example "PriceListDescription:Summer,Applicability:All."; kept in
                    // ViewState so that the save can tell whether the master fields changed.
                    oldValue = "PriceListDescription:" + dsPriceList.Tables[0].Rows[0]["PriceListDescription"].ToString()
                        + ",Applicability:" + dsPriceList.Tables[0].Rows[0]["Applicability"].ToString() + ".";
                    this.ViewState["PriceListMasterOldValue"] = oldValue;

                    BindGrid();
                    // The button that updates transaction tables appears only when at least one
                    // area is linked to this price list.
                    query = "select count(*) from AreaPriceList where PriceListID = '" + PriceListID.Replace("'", "''") + "'";
                    i = Convert.ToInt32(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query));
                    if (i > 0) 
                    {
                        btnUpdateTransaction.Visible = true;
                    }
                }
                else
                {
                    // No rows were found, so the page works in insert mode and starts from the
                    // empty typed table.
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
    /// Validates the entry form and then adds or updates one row in the Session table and logs a
    /// change row; nothing is written to the database until btnSave_Click runs.
    /// </summary>
    protected void btSaveDetails_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;

        try
        {
            dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
            dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];
            dtPriceListDetailsOriginal = (DataTable)Session["dtPriceListDetailsOriginal"];
            DataRow[] dataRowExists;
            // In update mode the edited row is excluded by its local ID, so saving the same item
            // again does not count as a duplicate.
            if (btSaveDetails.Text == "Update")
            {
                dataRowExists = dtPriceListDetails.Select("ItemID='" + hdfItemid.Value + "' AND ID <> '" + txtPriceListDetailsID.Text + "'");
            }
            else
            {
                dataRowExists = dtPriceListDetails.Select("ItemID='" + hdfItemid.Value + "' ");
            }

            if (txtDescription.Text.Trim() == string.Empty)
            {
                lblErrorMsg.Text = "Please Enter Description.";
            }
            else if (hdfItemid.Value == string.Empty || (txtRatePerUnit.Text == string.Empty && string.IsNullOrEmpty(strPriceListRateName)))
            {
                lblErrorMsg.Text = "Please " + TextBoxWatermarkExtender1.WatermarkText + " and Rate Per Unit.";
            }
            else if (!string.IsNullOrEmpty(txtRatePerUnit.Text) && Convert.ToDouble(txtRatePerUnit.Text) <= 0 && string.IsNullOrEmpty(strPriceListRateName))
            {
                lblErrorMsg.Text = "Rate Per Unit Must be greater than zero";
            }
            else if (dataRowExists.Length > 0)
            {
                lblErrorMsg.Text = txtItemCode.Text + " Already Exists in below list.";
            }
            else
            {
                if (btSaveDetails.Text == "Add")
                {
                    DataRow dataRowNew = dtPriceListDetails.NewRow();
                    // Placeholder; the real price list ID is supplied when btnSave_Click writes
                    // the rows.
                    dataRowNew["PriceListID"] = 0;
                    dataRowNew["PriceListDescription"] = txtDescription.Text;
                    dataRowNew["ItemID"] = hdfItemid.Value;
                    dataRowNew["ItemName"] = txtItemCode.Text;
                    // A blank rate is stored as 0.
                    dataRowNew["RatePerUnit"] = txtRatePerUnit.Text == string.Empty ? 0m : Convert.ToDecimal(txtRatePerUnit.Text);
                    if (!string.IsNullOrEmpty(strPriceListRateName))
                    {
                        arrPriceListRate = strPriceListRateName.Split(',');
                        for (int column = 0; column < arrPriceListRate.Length; column++)
                        {
                            // Finds the textbox that Page_Load recreated on this request; a blank
                            // box stores 0, and "12.5" stores 12.5 in the decimal column.
                            TextBox txtPriceListRate = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[column]);
                            string txtValue = txtPriceListRate.Text;
                            if (!string.IsNullOrEmpty(txtValue))
                            {
                                dataRowNew[arrPriceListRate[column]] = Convert.ToDouble(txtValue);
                            }
                            else {
                                dataRowNew[arrPriceListRate[column]] = 0;
                            }
                        }
                    }
                    dtPriceListDetails.Rows.Add(dataRowNew);
                    // The change text for an add holds only the description, item and Rate Per
                    // Unit, not the extra rate columns.
                    dtPriceListDetailsChanges.Rows.Add(0, "", "PriceListDescription:" + txtDescription.Text + ",ItemID:" + hdfItemid.Value + ",ItemName:" + txtItemCode.Text + ",Rate Per Unit:" + txtRatePerUnit.Text + ".", "Add");
                }
                else if (btSaveDetails.Text == "Update")
                {
                    // txtPriceListDetailsID holds the local ID copied from the grid when editing
                    // began.
                    DataRow[] dataRowUpdate = dtPriceListDetails.Select("ID='" + txtPriceListDetailsID.Text + "'");
                    DataRow[] dataRowForOldValues = dtPriceListDetailsOriginal == null ? null : dtPriceListDetailsOriginal.Select("ID='" + txtPriceListDetailsID.Text + "'");
                    if (dataRowForOldValues != null && dataRowForOldValues.Length > 0)
                    {
                        if (!string.IsNullOrEmpty(strPriceListRateName))
                        {
                            // With rate names the old text lists every rate column, e.g.
                            // ",Retail:10.00,Wholesale:".
                            oldValue = "PriceListDescription:" + dataRowForOldValues[0]["PriceListDescription"] + ",ItemID:" + dataRowForOldValues[0]["ItemID"] + ",ItemName:" + dataRowForOldValues[0]["ItemName"];
                            arrPriceListRate = strPriceListRateName.Split(',');
                            for (int column = 0; column < arrPriceListRate.Length; column++)
                            {
                                oldValue = oldValue + "," + arrPriceListRate[column].ToString() + ":" + dataRowForOldValues[0][arrPriceListRate[column].ToString()].ToString();
                            }
                        }
                        else
                        {
                            oldValue = "PriceListDescription:" + dataRowForOldValues[0]["PriceListDescription"] + ",ItemID:" + dataRowForOldValues[0]["ItemID"] + ",ItemName:" + dataRowForOldValues[0]["ItemName"] + ",Rate Per Unit:" + dataRowForOldValues[0]["RatePerUnit"] + ".";
                        }
                    }
                    else
                    {
                        // A row with no original copy, such as one added in this session, has no
                        // old text.
                        oldValue = "";
                    }
                    dataRowUpdate[0]["PriceListID"] = 0;
                    dataRowUpdate[0]["PriceListDescription"] = txtDescription.Text;
                    dataRowUpdate[0]["ItemID"] = hdfItemid.Value;
                    dataRowUpdate[0]["ItemName"] = txtItemCode.Text;
                    dataRowUpdate[0]["RatePerUnit"] = txtRatePerUnit.Text == string.Empty ? 0m : Convert.ToDecimal(txtRatePerUnit.Text);
                    if (!string.IsNullOrEmpty(strPriceListRateName))
                    {
                        arrPriceListRate = strPriceListRateName.Split(',');
                        for (int column = 0; column < arrPriceListRate.Length; column++)
                        {
                            TextBox txtPriceListRate = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[column]);
                            string txtValue = txtPriceListRate.Text;
                            if (!string.IsNullOrEmpty(txtValue))
                            {
                                dataRowUpdate[0][arrPriceListRate[column]] = Convert.ToDouble(txtValue);
                            }
                            else
                            {
                                dataRowUpdate[0][arrPriceListRate[column]] = 0;
                            }
                        }
                    }
                    // This only marks the in-memory rows as unchanged; the database is untouched.
                    dtPriceListDetails.AcceptChanges();
                    newValue = "PriceListDescription:" + txtDescription.Text + ",ItemID:" + hdfItemid.Value + ",ItemName:" + txtItemCode.Text + ",Rate Per Unit:" + txtRatePerUnit.Text + ".";
                    // A change row is logged only when the old and new text differ.
                    if (oldValue != newValue)
                    {
                        dtPriceListDetailsChanges.Rows.Add(0, oldValue, newValue, "Update");
                    }
                }
                Session["dtPriceListDetails"] = dtPriceListDetails;
                Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;
                BindGrid();
                // Resets the form to Add mode once the table has been stored and the grid rebound.
                ClearData();
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In btSaveDetails_Click() Function", ex.ToString());
            lblErrorMsg.Text = "Error While Adding/Updating Price List details.";
        }
    }

    protected void btnCancelDetails_Click(object sender, EventArgs e)
    {
        ClearData();
    }

    /// <summary>
    /// Handles the grid's Delete and Update commands; cells 1, 3, 4 and 5 are expected to hold the
    /// local ID, ItemID, item name and RatePerUnit in the grid's column layout.
    /// </summary>
    protected void dgPriceListDetails_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);
        // Pager clicks carry no row and are ignored.
        if (e.Item.ItemType == ListItemType.Pager)
        {
            return;
        }
        DataRow[] dataRowSelect = dtPriceListDetails.Select("ID='" + e.Item.Cells[1].Text + "'");
        if (e.CommandName == "Delete")
        {
            dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
            dtPriceListDetailsOriginal = (DataTable)Session["dtPriceListDetailsOriginal"];
            dtPriceListDetailsDelete = (DataTable)Session["dtPriceListDetailsDelete"];
            dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];
            // For a new price list nothing is stored yet, so a delete only drops the row; for an
            // existing one the original row is also recorded for the audit log and the
            // transaction-table update.
            if (!insertFlag)
            {
                DataRow[] dataRowForOldValues = dtPriceListDetailsOriginal.Select("ID='" + e.Item.Cells[1].Text + "'");
                if (dataRowForOldValues != null && dataRowForOldValues.Length > 0)
                {
                    if (!string.IsNullOrEmpty(strPriceListRateName))
                    {
                        oldValue = "PriceListDescription:" + dataRowForOldValues[0]["PriceListDescription"] + ",ItemID:" + dataRowForOldValues[0]["ItemID"] + ",ItemName:"
                            + dataRowForOldValues[0]["ItemName"] + ",Rate Per Unit:" + dataRowForOldValues[0]["RatePerUnit"];
                        arrPriceListRate = strPriceListRateName.Split(',');

                        for (int column = 0; column < arrPriceListRate.Length; column++)
                        {
                            oldValue = oldValue + "," + arrPriceListRate[column].ToString() + ":" + dataRowForOldValues[0][arrPriceListRate[column].ToString()].ToString();
                        }
                    }
                    else
                    {
                        oldValue = "PriceListDescription:" + dataRowForOldValues[0]["PriceListDescription"] + ",ItemID:" + dataRowForOldValues[0]["ItemID"] + ",ItemName:"
                            + dataRowForOldValues[0]["ItemName"] + ",Rate Per Unit:" + dataRowForOldValues[0]["RatePerUnit"] + ".";
                    }
                    // Five values fill PriceListID through RatePerUnit; any extra rate columns in
                    // the delete table stay null.
                    dtPriceListDetailsDelete.Rows.Add(
                    Convert.ToInt32(dataRowForOldValues[0]["PriceListID"].ToString()),
                    dataRowForOldValues[0]["PriceListDescription"],
                    dataRowForOldValues[0]["ItemID"],
                    dataRowForOldValues[0]["ItemName"],
                    dataRowForOldValues[0]["RatePerUnit"]);
                    dtPriceListDetailsChanges.Rows.Add(0, oldValue, "", "Delete");
                }
            }
            // Removing the row from the Session table is what removes it from the database,
            // because the save deletes all detail rows and reinserts this table.
            dtPriceListDetails.Rows.Remove(dataRowSelect[0]);
            dtPriceListDetails.AcceptChanges();
            Session["dtPriceListDetails"] = dtPriceListDetails;
            Session["dtPriceListDetailsDelete"] = dtPriceListDetailsDelete;
            Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;
            BindGrid();
        }
        else if (e.CommandName == "Update")
        {
            // Puts the form into update mode and fills it from the grid cells; the save handler
            // then validates the form against this local ID.
            btSaveDetails.Text = "Update";
            txtPriceListDetailsID.Text = e.Item.Cells[1].Text;
            hdfItemid.Value = e.Item.Cells[3].Text;
            txtItemCode.Text = e.Item.Cells[4].Text;
            txtRatePerUnit.Text = e.Item.Cells[5].Text;
            
            if (!string.IsNullOrEmpty(strPriceListRateName))
            {
                arrPriceListRate = strPriceListRateName.Split(',');
                for (int column = 0; column < arrPriceListRate.Length; column++)
                {
                    TextBox txtPriceListRate = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[column]);
                    // Only the first matching row is read, because of the break.
                    foreach (DataRow dataRow in dataRowSelect)
                    {
                        string retriveColumnValue = dataRow[arrPriceListRate[column].ToString()].ToString();
                        txtPriceListRate.Text = retriveColumnValue.ToString();
                        break;
                    }
                }
            }
            BindGrid();
        }
    }

    protected void dgPriceListDetails_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        // Paging only changes the page index; the data comes again from the Session table.
        this.dgPriceListDetails.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }

    /// <summary>
    /// Writes everything to the database: an insert path for a new price list and a
    /// delete-and-reinsert path for an existing one, each in one ODBC transaction with audit
    /// entries written afterwards.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);

        //Get the Price Rate Names from settings table based on the delimilator ','
        query = "select name from settings where id='PriceListRate'";
        conn.Open();
        cmd = new OdbcCommand(query, conn);
        cmd.CommandTimeout = 0;
        // Read again here to decide which columns the detail inserts list; arrInserCol stays null
        // when no rate names are configured.
        strPriceListRateName = (string)cmd.ExecuteScalar();
        conn.Close();

        if (!string.IsNullOrEmpty(strPriceListRateName))
        {
            arrInserCol = strPriceListRateName.Split(',');
        }

        lblErrorMsg.Text = string.Empty;
        OdbcTransaction cartrans1 = null;
        cmd = new OdbcCommand();
        // Checks that the description is unique, leaving out the current list when editing.
        query = "select count(*) from PriceListMaster where PriceListDescription ='" + txtDescription.Text.Replace("'", "''") + "' ";
        if (PriceListID != "")
        {
            query = query + " and Id <>'" + PriceListID.Replace("'", "''") + "'";
        }
        // An empty result from ReturnScaler skips the duplicate check.
        string strCnt = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
        if (txtDescription.Text.Trim() == string.Empty)
        {
            lblErrorMsg.Text = "Please Enter Description.";
            return;
        }
        else if (strCnt != "" && Convert.ToInt32(strCnt) > 0)
        {
            lblErrorMsg.Text = "Description Already Exists.";
            return;
        }
        if (insertFlag)
        {
            try
            {
                dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
                dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];
                // The values GetIntID returns for these MAX queries become the new master row's ID
                // and Sequence; both are read before the transaction starts.
                query = "select MAX(ID) from PriceListMaster";
                MaxId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query, false);
                query = "select MAX(Sequence) ID from PriceListMaster";
                MaxSequence = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query, false);
                conn.Open();
                cmd.Connection = conn;
                cartrans1 = conn.BeginTransaction();
                // ODBC binds "?" parameters by position, so the AddWithValue calls must stay in
                // this order: description, applicability, supporting documents, remarks; their
                // names are only labels.
                query = "Insert into PriceListMaster values("
                    + MaxId + ",?,?,"
                    + MaxSequence + ",?,?)";
                cmd.Transaction = cartrans1;
                cmd.CommandText = query;
                cmd.CommandTimeout = 0;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@PriceListDescription", txtDescription.Text.Trim());
                cmd.Parameters.AddWithValue("@Applicability", ddlApplicability.SelectedValue);
                cmd.Parameters.AddWithValue("@SupportingDocuments", hdnFiles.Value);
                cmd.Parameters.AddWithValue("@Remarks", txtRemarks.Text);
                cmd.ExecuteNonQuery();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"],
                        "Price List Master Insert - PriceListId:" + MaxId + ",PriceListDescription : " + txtDescription.Text.Trim() + ",Applicability: " + ddlApplicability.SelectedValue +",Sequence : "
                 + MaxSequence +" ,SupportingDocument :"+hdnFiles.Value, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                // Files are saved only when upload names were posted; SaveFilesToFolder uses MaxId
                // as the file prefix when PriceListID is empty.
                if (hdnFiles.Value != "")
                {
                    SaveFilesToFolder();
                    hdnFiles.Value = "";
                }

                // One insert per Session row; e.g. with rates "Retail,Wholesale", ID 7, Retail 10
                // and Wholesale empty, the text is "Insert into
                // PriceListDetails(PriceListID,ItemID,RatePerUnit,Retail,Wholesale)
                // values(7,?,?,10,NULL)".
                for (int row = 0; row < dtPriceListDetails.Rows.Count; row++)
                {
                    query = "Insert into PriceListDetails(PriceListID,ItemID,RatePerUnit,";
                    string values = " values(" + MaxId + ",?,?";
                    if (arrInserCol == null)
                    {
                        // With no rate names the trailing comma is trimmed, giving
                        // "...(PriceListID,ItemID,RatePerUnit) values(7,?,?)".
                        query = query.TrimEnd(',') + ")" + values + ")";
                    }
                    else if (arrInserCol.Length > 0)
                    {
                        query = query + strPriceListRateName + ")";
                        for (int col = 0; col < arrInserCol.Length; col++)
                        {
                            // Rate values are written into the SQL text as their ToString form,
                            // and an empty cell becomes NULL.
                            if (!string.IsNullOrEmpty(dtPriceListDetails.Rows[row][arrInserCol[col].ToString()].ToString()))
                            {
                                values = values + "," + dtPriceListDetails.Rows[row][arrInserCol[col].ToString()].ToString();
                            }
                            else
                            {
                                values = values + ",NULL";
                            }
                        }
                        query = query + values + ")";
                    }

                    cmd.Transaction = cartrans1;
                    cmd.CommandText = query;
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.Clear();
                    // ItemID and RatePerUnit are bound as strings, in the order of the two "?"
                    // marks.
                    cmd.Parameters.AddWithValue("@ItemID", dtPriceListDetails.Rows[row]["ItemID"].ToString());
                    cmd.Parameters.AddWithValue("@RatePerUnit", dtPriceListDetails.Rows[row]["RatePerUnit"].ToString());
                    cmd.ExecuteNonQuery();
                }
                // The master and all detail inserts commit together; the audit entries for each
                // logged change are written only after the commit.
                cartrans1.Commit();
                conn.Close();

                for (int index = 0; index < dtPriceListDetailsChanges.Rows.Count; index++)
                {
                    newValue = dtPriceListDetailsChanges.Rows[index]["Action"] + ",New value:" + dtPriceListDetailsChanges.Rows[index]["NewValue"];
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Insert For PriceListId : " + MaxId + " - " + newValue, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
            }
            catch (OdbcException ex)
            {
                if (cartrans1 != null)
                {
                    // On ODBC failure the whole transaction, master row included, is rolled back.
                    cartrans1.Rollback();
                }
                exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Insert ", ex.ToString());
                lblErrorMsg.Text = "Error While Inserting Data.";
            }
            finally
            {
                // Only when no error text was set does the script refresh the opener's search (by
                // clicking its btSearch) and close this popup.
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
                dtPriceListDetailsDelete = (DataTable)Session["dtPriceListDetailsDelete"];
                dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
                dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];
                // Read before the transaction opens: the newly uploaded names plus the names
                // already stored.
                string FilesDocsInDb = getfiles();
                MaxId = Convert.ToInt32(Session["MaxId"]);
                conn.Open();
                cmd.Connection = conn;
                cartrans1 = conn.BeginTransaction();
                // MaxId is an int, so it is written straight into the WHERE clause.
                query = "update PriceListMaster set PriceListDescription =?,Applicability = ?,SupportingDocuments =?,Remarks=? where ID = " + MaxId;
                cmd.Transaction = cartrans1;
                cmd.CommandText = query;
                cmd.CommandTimeout = 0;
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@PriceListDescription", txtDescription.Text);
                cmd.Parameters.AddWithValue("@Applicability", ddlApplicability.SelectedValue);
                cmd.Parameters.AddWithValue("@SupportingDocuments", FilesDocsInDb);
                cmd.Parameters.AddWithValue("@Remarks", txtRemarks.Text);
                cmd.ExecuteNonQuery();
                newValue = "PriceListDescription:" + txtDescription.Text + ",Applicability:" + ddlApplicability.SelectedValue + ".";
                oldValue = (string)this.ViewState["PriceListMasterOldValue"];

                if (hdnFiles.Value != "")
                {
                    SaveFilesToFolder();
                    hdnFiles.Value = "";
                }

                // The master change is audited only when the description or applicability text
                // differs from what was loaded.
                if (newValue != oldValue)
                {
                    newValue = "Old value:" + oldValue + ",New value:" + newValue;
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Update For PriceListId : " + MaxId + " - " + newValue, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }

                // All detail rows for the list are deleted and then reinserted from the Session
                // table, so that table alone decides the final set of rows.
                query = "delete PriceListDetails where PriceListID = " + MaxId;
                cmd.Transaction = cartrans1;
                cmd.CommandText = query;
                cmd.CommandTimeout = 0;
                cmd.Parameters.Clear();
                cmd.ExecuteNonQuery();

                // Same insert text as the insert path, now using the existing list's ID.
                for (int row = 0; row < dtPriceListDetails.Rows.Count; row++)
                {
                    query = "Insert into PriceListDetails(PriceListID,ItemID,RatePerUnit,";
                    string values = " values(" + MaxId + ",?,?";
                    if (arrInserCol == null)
                    {
                        query = query.TrimEnd(',') + ")" + values + ")";
                    }
                    else if (arrInserCol.Length > 0)
                    {
                        query = query + strPriceListRateName + ")";
                        for (int col = 0; col < arrInserCol.Length; col++)
                        {
                            if (!string.IsNullOrEmpty(dtPriceListDetails.Rows[row][arrInserCol[col].ToString()].ToString()))
                            {
                                values = values + "," + dtPriceListDetails.Rows[row][arrInserCol[col].ToString()].ToString();
                            }
                            else
                            {
                                values = values + ",NULL";
                            }
                        }
                        query = query + values + ")";
                    }

                    cmd.Transaction = cartrans1;
                    cmd.CommandText = query;
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@ItemID", dtPriceListDetails.Rows[row]["ItemID"].ToString());
                    cmd.Parameters.AddWithValue("@RatePerUnit", dtPriceListDetails.Rows[row]["RatePerUnit"].ToString());
                    cmd.ExecuteNonQuery();
                }
                cartrans1.Commit();
                conn.Close();
                for (int index = 0; index < dtPriceListDetailsChanges.Rows.Count; index++)
                {
                    newValue = dtPriceListDetailsChanges.Rows[index]["Action"] + ",Old value:" + dtPriceListDetailsChanges.Rows[index]["OldValue"] + ",New value:" + dtPriceListDetailsChanges.Rows[index]["NewValue"];
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Update For PriceListId : " + MaxId + " - " + newValue, System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }

                // After the commit, the procedure runs once per deleted ItemID; a first cell of
                // "0" means it failed, and the error label collects the item names, e.g. "... Name
                // A ,B ".
                if (dtPriceListDetailsDelete.Rows.Count > 0)
                {
                    lblMessage.Text = string.Empty;
                    for (int row = 0; row < dtPriceListDetailsDelete.Rows.Count; row++)
                    {
                        query = "exec prUpdateTransactionTableForPriceList '2','0','" + dtPriceListDetailsDelete.Rows[row]["ItemID"].ToString().Replace("'", "''") + "'";
                        DataSet ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                        if (ds != null && ds.Tables[0].Rows[0][0].ToString() == "0")
                        {
                            exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list Update for deleted item " + dtPriceListDetailsDelete.Rows[row]["ItemName"] + ",transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
                            ItemRCMName = genObj.getLabelName("ITEM");
                            if (lblErrorMsg.Text == string.Empty)
                            {
                                lblErrorMsg.Text = "Error While Updating Transaction table for " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name " + dtPriceListDetailsDelete.Rows[row]["ItemName"] + " ";
                            }
                            else
                            {
                                lblErrorMsg.Text = lblErrorMsg.Text + "," + dtPriceListDetailsDelete.Rows[row]["ItemName"] + " ";
                            }
                        }
                        else
                        {
                            // Success is reported for each item that did not fail.
                            lblMessage.Text = "Transaction tables updated successfully.";
                        }
                    }
                }
            }
            catch (OdbcException ex)
            {
                if (cartrans1 != null)
                {
                    cartrans1.Rollback();
                }
                exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Update ", ex.ToString());
                lblErrorMsg.Text = "Error While Updating Data.";
            }
            finally
            {
                // Marked attachments are moved away only when the save and every procedure call
                // left no error; any error also keeps the popup open.
                if (lblErrorMsg.Text == "")
                {
                    Delete();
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
    /// Rebinds the grid from the Session table; one BoundColumn per rate name is appended after the
    /// markup columns, so the cell positions read by ItemCommand do not change.
    /// </summary>
    private void BindGrid()
    {
        dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
        if (!string.IsNullOrEmpty(strPriceListRateName))
        {
            arrPriceListRate = strPriceListRateName.Split(',');
            for (int column = 0; column < arrPriceListRate.Length; column++)
            {
                BoundColumn boundColumn = new BoundColumn();
                boundColumn.HeaderText = arrPriceListRate[column];
                boundColumn.DataField = arrPriceListRate[column];
                dgPriceListDetails.Columns.Add(boundColumn);
            }
        }
        dgPriceListDetails.DataSource = dtPriceListDetails;
        dgPriceListDetails.DataBind();
        btnSave.Enabled = true;
        // Save is enabled only while the Session table has at least one row.
        if (dtPriceListDetails == null || dtPriceListDetails.Rows.Count == 0)
        {
            btnSave.Enabled = false;
        }
    }

    /// <summary>
    /// Returns the entry form to Add mode and empties every field, the dynamic rate textboxes
    /// included.
    /// </summary>
    private void ClearData()
    {
        btSaveDetails.Text = "Add";
        txtPriceListDetailsID.Text = string.Empty;
        hdfItemid.Value = string.Empty;
        txtItemCode.Text = string.Empty;
        txtRatePerUnit.Text = string.Empty;
        lblErrorMsg.Text = string.Empty;

        if (!string.IsNullOrEmpty(strPriceListRateName))
        {
            arrPriceListRate = strPriceListRateName.Split(',');
            for (int column = 0; column < arrPriceListRate.Length; column++)
            {
                TextBox txtPriceListRate = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[column]);
                txtPriceListRate.Text = string.Empty;
            }
        }
    }

    private void Close()
    {
        // Written into the response so the browser closes the popup window.
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }

    /// <summary>
    /// Runs the transaction-table procedure for the whole list (mode '1', this ID, no item); a
    /// first cell of "0" means failure, otherwise success is shown and audited.
    /// </summary>
    protected void btnUpdateTransaction_Click(object sender, EventArgs e)
    {
        lblMessage.Text = string.Empty;
        query = "exec prUpdateTransactionTableForPriceList '1','" + PriceListID.Replace("'", "''") + "',''";
        DataSet ds_updateTran = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        if (ds_updateTran != null && ds_updateTran.Tables[0].Rows[0][0].ToString() == "0")
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In btnUpdateTransaction_Click Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list Update,transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
            lblErrorMsg.Text = "Error While Updating Transaction table.";
            return;
        }
        lblMessage.Text = "Transaction tables updated successfully.";
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details - Updated transaction table for PriceListID : "+Request.QueryString["ID"].ToString()+".", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
    }
    #region Attachments 
    /// <summary>
    /// Builds the SupportingDocuments value for an update by putting the new upload names in front
    /// of the stored ones; e.g. stored "a.pdf,b.pdf" and hdnFiles "c.pdf" give "c.pdf,a.pdf,b.pdf".
    /// </summary>
    protected string getfiles()
    {
        string fileDocumentsTable = string.Empty;
        string sql = string.Empty;
        string newFileName = string.Empty;

        Session["ErrorLocation"] = "PurchaseOrderSchemeDetails.aspx.cs, getFiles()";

        DataSet ds = new DataSet();
        sql = string.Format("SELECT SupportingDocuments from PriceListMaster Where Id ='{0}'", PriceListID.Replace("'", "''"));
        Session["ErrorPosition"] = "Before executing query";
        ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], sql);
        // Expects the master row to exist, since it reads Rows[0] directly.
        string existedFiles = Convert.ToString(ds.Tables[0].Rows[0]["SupportingDocuments"]);
        string[] strArr = existedFiles.Split(',');
        for (int i = 0; i < strArr.Count(); i++)
        {
            newFileName = newFileName + strArr[i] + ",";
        }
        if (hdnFiles.Value != "")
        {
            fileDocumentsTable = hdnFiles.Value + "," + newFileName.Substring(0, newFileName.Length - 1);
        }
        else
        {
            fileDocumentsTable = newFileName.Substring(0, newFileName.Length - 1);
        }
        return fileDocumentsTable;
    }
    /// <summary>
    /// Saves each name listed in hdnFiles under import path + "PriceListDocuments\" as
    /// "&lt;ID&gt;_&lt;name&gt;", e.g. ID 12 and "a.pdf" give "12_a.pdf"; a file with the same name
    /// is deleted first, so a new upload replaces it.
    /// </summary>
    protected void SaveFilesToFolder()
    {
        string fileDocuments = hdnFiles.Value;

        string existingFolderPath = GetImportPath();
        
        existingFolderPath = existingFolderPath + "PriceListDocuments\\";
        bool file_Exist = false;
        // The documents folder is created on first use.
        if (!System.IO.Directory.Exists(existingFolderPath))
        {
            System.IO.Directory.CreateDirectory(existingFolderPath);
        }
        if (PriceListID == "")
        {
            PriceListID = MaxId.ToString();
        }
        string[] strArr;
        strArr = fileDocuments.Split(',');
        if (fileUpload.HasFiles || fileDocuments != "")
        {
            
            for (int i = 0; i < strArr.Length; i++)
            {
                // Path.GetFileName keeps only the file name, so a client path like "C:\docs\a.pdf"
                // becomes "a.pdf".
                string filename = PriceListID + "_" + Path.GetFileName(strArr[i]);
                string newPath = existingFolderPath + filename;

                string[] allfiles = Directory.GetFiles(existingFolderPath);
                foreach (string files in allfiles)
                {
                    string file1 = Path.GetFileName(files);
                    if (file1 == filename)
                    {
                        File.Delete(files);
                        file_Exist = false;
                    }
                    else
                    {
                        file_Exist = false;
                    }
                }
                if (!file_Exist)
                {
                    FileInfo ObjFile = new FileInfo(newPath);
                    // The posted file whose prefixed name matches is saved; if none matches,
                    // fileUpload.SaveAs is used instead.
                    var postedFile = fileUpload.PostedFiles.FirstOrDefault(f => PriceListID + "_" + Path.GetFileName(f.FileName) == filename);
                    if (postedFile != null)
                        postedFile.SaveAs(newPath);
                    else
                        fileUpload.SaveAs(newPath);
                }
                else
                    lblErrorMsg.Text = "Files Already Exist";
            }
        }
        else
            lblErrorMsg.Text = "Please Choose Files To Upload";
    }

    /// <summary>
    /// Shows the stored document names as pairs of link buttons, a download link
    /// "linkbtnDownload{i}" and a delete link "linkButtonDelete{i}"; the shared index is what pairs
    /// them in the delete handler.
    /// </summary>
    protected void CreateControlsForFiles()
    {
        string existedFiles = string.Empty;

        Session["ErrorLocation"] = "EditTracker.aspx.cs, GetTrackerFilePath()";
        query = string.Format("Select SupportingDocuments from  PriceListMaster Where ID='{0}' ", PriceListID.Replace("'", "''"));
        Session["ErrorPosition"] = "Before executing query";
        existedFiles = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
        // An empty stored list adds no links.
        if (existedFiles != "")
        {
            string[] strArr;
            strArr = existedFiles.Split(',');
            for (int i = 0; i < strArr.Length; i++)
            {
                LinkButton mylink = new LinkButton();
                mylink.ID = "linkbtnDownload" + i;
                mylink.Text = strArr[i];
                mylink.Attributes.Add("runat", "server");
                mylink.Style.Add("margin-left", "15px");
                // Because Page_Load rebuilds these links on every request, the handlers are
                // attached again before postback events are raised.
                mylink.Click += new EventHandler(this.LinkbtnDownload_Click);
                FilesDiv.Controls.Add(mylink);
                LinkButton LinkButtonDelete = new LinkButton();
                LinkButtonDelete.ID = "linkButtonDelete" + i;
                LinkButtonDelete.Text = "<img src='delete.png' height='14' width='14'></img><br>";
                LinkButtonDelete.Attributes.Add("runat", "server");
                LinkButtonDelete.Click += new EventHandler(this.LinkButtonDelete_Click);
                FilesDiv.Controls.Add(LinkButtonDelete);
            }
        }
    }
    /// <summary>
    /// Marks a document for removal on the page only: the index suffix of the clicked ID finds its
    /// download link, e.g. "linkButtonDelete2" gives "linkbtnDownload2"; both are hidden and the
    /// name goes into hdfExistedFiles for Delete() to handle after a successful update.
    /// </summary>
    private void LinkButtonDelete_Click(object sender, EventArgs e)
    {
        LinkButton clickedImageButton = (LinkButton)sender;
        string lb = clickedImageButton.ID;
        string length = lb.Substring("linkButtonDelete".Length);
        LinkButton hotLink = (LinkButton)FilesDiv.FindControl("linkbtnDownload" + length);
        hotLink.Visible = false;
        clickedImageButton.Visible = false;
        if (hdfExistedFiles.Value == "")
        {
            hdfExistedFiles.Value = hdfExistedFiles.Value + hotLink.Text;
        }
        else
        {
            hdfExistedFiles.Value = hdfExistedFiles.Value + "," + hotLink.Text;
        }
    }
    /// <summary>
    /// Streams "&lt;ID&gt;_&lt;link text&gt;" from the documents folder as an attachment under its
    /// plain name; Response.End stops the rest of the page.
    /// </summary>
    private void LinkbtnDownload_Click(object sender, EventArgs e)
    {
       
        LinkButton clickedImageButton = (LinkButton)sender;
        string filename = clickedImageButton.CommandArgument;
        string selectedFileName = PriceListID + "_" + clickedImageButton.Text;
        string path = GetImportPath();
        path = path + "PriceListDocuments\\";
        string newPath = path + selectedFileName;
        FileInfo ObjFile = new FileInfo(newPath);
        Response.Clear();
        Response.ContentType = "application/octet-stream";
        Response.AddHeader("Content-Disposition", "attachment; filename=" + clickedImageButton.Text);
        Response.WriteFile(newPath);
        Response.End();
    }

    /// <summary>
    /// For each name in hdfExistedFiles whose file exists, moves the file out of PriceListDocuments
    /// into the import path root as "&lt;ID&gt;_deleted" + day, month and year digits + name, and
    /// then removes the name from the stored list.
    /// </summary>
    protected void Delete()
    {
        
        string selectedFiles = string.Empty;
        selectedFiles = hdfExistedFiles.Value;
        string[] strArr;
        strArr = selectedFiles.Split(',');
        for (int i = 0; i < strArr.Length; i++)
        {
            string existingFolderPath = GetImportPath();
            string exisfilename = existingFolderPath + "PriceListDocuments\\" + PriceListID + "_" + Path.GetFileName(strArr[i]);
            FileInfo ObjFile = new FileInfo(exisfilename);
            if (ObjFile.Exists)
            {
                string fName = Path.GetFileName(strArr[i]);
                string destinationFilename = existingFolderPath + PriceListID + "_deleted" + System.DateTime.Now.ToString("ddMMyyyy") + fName;
                ObjFile.MoveTo(destinationFilename);
                DeleteFile(fName);
            }
        }
    }
    /// <summary>
    /// Rewrites SupportingDocuments without the given name; every kept name is followed by a comma,
    /// e.g. "a.pdf,b.pdf" minus "a.pdf" gives "b.pdf,".
    /// </summary>
    protected void DeleteFile(string FileName)
    {
        try
        {
            string strnew = string.Empty;
            Session["ErrorLocation"] = "EditTracker.aspx.cs, GetTrackerFilePath()";
            DataSet ds = new DataSet();
            query = string.Format("SELECT  SupportingDocuments from PriceListMaster Where Id ='{0}'", PriceListID.Replace("'", "''"));
            Session["ErrorPosition"] = "Before executing query";
            ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
            string strRes = Convert.ToString(ds.Tables[0].Rows[0]["SupportingDocuments"]);
            string[] strDbArr = strRes.Split(',');
            for (int i = 0; i < strDbArr.Length; i++)
            {
                if (strDbArr[i] != FileName)
                {
                    strnew = strnew + strDbArr[i]+",";
                }
            }
            if (strnew != null)
            {
                query = string.Format("UPDATE PriceListMaster SET [SupportingDocuments]='" + strnew.Replace("'", "''") + "'Where Id='{0}' ", PriceListID.Replace("'", "''"));
                Session["ErrorPosition"] = "Before executing query";
                genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:DeleteFile()", ex.ToString());
        }
    }

    /// <summary>
    /// Reads the import folder from settings; callers append "PriceListDocuments\" directly, so the
    /// stored value must end with a path separator. On ODBC failure it returns an empty string and
    /// sets the error label.
    /// </summary>
    protected string GetImportPath()
    {
        string xmlPath = string.Empty;
        try
        {
            Session["ErrorLocation"] = "PriceListDetails.aspx.cs, GetTrackerFilePath()";
            query = string.Format("SELECT Name from SETTINGS Where Id ='IMPORTPATH'", new object[0]);
            Session["ErrorPosition"] = "Before executing query";
            xmlPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Update ", ex.ToString());
            lblErrorMsg.Text = "Error While Getting Path.";
        }
        return xmlPath;
    }
    #endregion
}
