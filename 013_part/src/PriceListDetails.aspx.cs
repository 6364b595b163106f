/*
 * Edits one price list: a master record (description, applicability, remarks, supporting
 * documents) and its item rows, each with a base rate and optional extra rate columns named in a
 * comma-separated setting. Page_Load reads that setting on every request and builds one textbox
 * per extra rate. On first load it adds any missing rate columns to PriceListDetails, shapes the
 * in-memory tables and loads existing rows into Session. Grid commands and btSaveDetails_Click
 * change only the Session tables. btnSave_Click then writes master and details in one ODBC
 * transaction, logs audit entries, stores uploaded files as "<PriceListID>_<name>" under the
 * import path, refreshes the opener's search and closes the window.
 */
using AjaxControlToolkit;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


public partial class PriceListDetails : System.Web.UI.Page
{
    /// <summary>
    /// Helper whose WriteToLog records exceptions and procedure failures for every handler on this
    /// page.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Data helper used for labels, scalar queries, dataset queries and ID lookups; its results are
    /// read as strings or DataSets here.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Used only for AddToAuditLog, which is passed the connection string, not the open
    /// transaction.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Label text from getLabelName("ITEM"); its last two characters are cut off wherever it is
    /// shown, so it must be at least two characters long.
    /// </summary>
    string ItemRCMName = string.Empty;
    string query = string.Empty;
    /// <summary>
    /// Read from Session["insertFlag"]: true means the ID had no loaded rows and Save inserts a new
    /// master, false means Save updates the existing one.
    /// </summary>
    private bool insertFlag = true;
    /// <summary>
    /// Taken from the query string and blanked by Page_Load unless it is an optional minus sign
    /// followed by digits; it is then placed straight into SQL text and file names.
    /// </summary>
    string PriceListID = string.Empty;
    /// <summary>
    /// Snapshot of the rows as loaded, kept in Session; Update and Delete read old values from it
    /// for the change log.
    /// </summary>
    DataTable dtPriceListDetailsOriginal = new DataTable();
    /// <summary>
    /// Working set of item rows for the whole edit session; it is reloaded from Session at the
    /// start of each handler and written back after every change.
    /// </summary>
    DataTable dtPriceListDetails = new DataTable();
    /// <summary>
    /// Rows removed from a list that already existed; after a successful update each of their
    /// ItemIDs is passed to the transaction-update procedure.
    /// </summary>
    DataTable dtPriceListDetailsDelete = new DataTable();
    /// <summary>
    /// Change log with columns PriceListID, OldValue, NewValue and Action; its rows become audit
    /// entries only after the database commit.
    /// </summary>
    DataTable dtPriceListDetailsChanges = new DataTable();
    DataSet dsPriceList = new DataSet();
    /// <summary>
    /// Old and new values are built as "Field:value,Field:value." strings, and an audit or change
    /// row is written only when the two strings differ.
    /// </summary>
    string oldValue = string.Empty;
    string newValue = string.Empty;
    /// <summary>
    /// On insert this comes from GetIntID over MAX(ID); on update it comes from Session["MaxId"],
    /// which Page_Load set to the loaded list's ID.
    /// </summary>
    private int MaxId;
    private int MaxSequence;
    /// <summary>
    /// Comma-separated rate names from the settings row 'PriceListRate'. Each name is used as a
    /// PriceListDetails column, a DataTable column, a grid column and a textbox ID
    /// "txt_&lt;name&gt;"; empty means only RatePerUnit is used.
    /// </summary>
    string strPriceListRateName = string.Empty;
    string strColumnName = string.Empty;
    /// <summary>
    /// Set only in btnSave_Click; stays null when the setting is empty, and the insert loops use
    /// that to choose the column list without extra rates.
    /// </summary>
    string[] arrInserCol;
    string[] arrPriceListRate;
    string remarkField = string.Empty;
    /// <summary>
    /// One command object reused by the page; each use sets its text, timeout and, inside Save, its
    /// transaction.
    /// </summary>
    OdbcCommand cmd = null;

    /// <summary>
    /// Shared connection that each block opens and closes around its own commands, so it is never
    /// left open between steps.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Values such as "15" or "-3" pass the check below; "15a" or "1;2" are replaced by an
            // empty string, which later code treats as a new list.
            PriceListID = Request.QueryString["ID"].ToString();
            if (!Regex.IsMatch(PriceListID, "^-?[0-9]*$"))
            {
                PriceListID = "";
            }

            // The remarks typed by the user are captured here, before GetRemarkField below
            // overwrites the textbox with the stored value; btnSave_Click writes this captured
            // text.
            remarkField = txtRemarks.Text;
            // Passes the session's item classification criteria to the extender's context key on
            // every request.
            aceCname.ContextKey = Convert.ToString(Session["ItemClassificationCriteria"]);

            // The rate setting is read on every request, including postbacks, because the dynamic
            // textboxes and later handlers all depend on it.
            query = "select name from settings where id='PriceListRate'";

            conn.Open();
            cmd = new OdbcCommand(query, conn);
            cmd.CommandTimeout = 0;
            strPriceListRateName = (string)cmd.ExecuteScalar();
            conn.Close();


            lblMessage.Text = "";

            // Only an existing list has stored remarks and files; the download and delete links
            // must be rebuilt on every request so their Click handlers fire on postback.
            if (PriceListID != "")
            {
                CreateControlsForFiles();
                GetRemarkField();
            }

            // The rate textboxes are recreated on every request with the same IDs, so posted
            // values come back and FindControl("txt_" + name) finds them in the click handlers.
            if (!string.IsNullOrEmpty(strPriceListRateName))
            {
                PanelRate.Visible = true;
                arrPriceListRate = strPriceListRateName.Split(',');


                TextBox tb;
                HtmlTable tbl = new HtmlTable();
                {
                    HtmlTableRow mainRow;
                    HtmlTableCell hrCell;
                    // One row per rate name: a label "lbl<i>" showing "<name> : " and a textbox
                    // "txt_<name>". For the setting "MRP,DealerRate" this gives txt_MRP and
                    // txt_DealerRate.
                    for (int i = 0; i < arrPriceListRate.Length; i++)
                    {
                        mainRow = new HtmlTableRow();
                        mainRow.EnableViewState = true;
                        mainRow.Attributes.Add("runat", "server");
                        HtmlTableCell D1cell1 = new HtmlTableCell();
                        D1cell1.Width = "138px";
                        D1cell1.Align = "Left";
                        Label lbl = new Label();
                        lbl.ID = "lbl" + i.ToString();
                        lbl.Text = arrPriceListRate[i].ToString() + " : ";
                        lbl.CssClass = "tblLabel";
                        lbl.EnableViewState = true;
                        lbl.Attributes.Add("runat", "server");
                        D1cell1.Controls.Add(lbl);
                        mainRow.Cells.Add(D1cell1);
                        hrCell = new HtmlTableCell();
                        tb = new TextBox();
                        tb.ID = "txt_" + arrPriceListRate[i].ToString();
                        tb.CssClass = "txtbox";
                        tb.Width = 150;
                        tb.EnableViewState = true;
                        tb.Attributes.Add("runat", "server");
                        tb.Text = "";
                        hrCell.Controls.Add(tb);

                        mainRow.Cells.Add(hrCell);



                        tbl.Rows.Add(mainRow);
                    }
                }
                PanelRate.Controls.Add(tbl);
            }
            // The first load prepares the schema and the Session tables; postbacks rely on what
            // this block stored in Session.
            if (!IsPostBack)
            {
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    // The names are copied into a list so that names which already exist as
                    // columns can be removed while the original array is still being iterated.
                    List<string> myList = new List<string>(arrPriceListRate);
                    int iCount1 = myList.Count;



                    // Each rate name is looked up in INFORMATION_SCHEMA and compared
                    // case-insensitively. With "MRP,DealerRate" where only MRP already exists,
                    // DealerRate is the only name left for the ALTER below.
                    for (int i = 0; i < iCount1; i++)
                    {
                        query = "SELECT Top 1 COLUMN_NAME FROM INFORMATION_SCHEMA.COLUMNS WHERE" +
                        "[TABLE_NAME] = 'PriceListDetails' AND" +
                        "[COLUMN_NAME] = ?";

                        conn.Open();
                        cmd = new OdbcCommand(query, conn);
                        cmd.Parameters.AddWithValue("@ColumnName", arrPriceListRate[i].ToString());
                        cmd.CommandTimeout = 0;
                        strColumnName = (string)cmd.ExecuteScalar();
                        if (!string.IsNullOrEmpty(strColumnName))
                        {

                            if (arrPriceListRate[i].ToString().ToUpper() == strColumnName.ToUpper())
                            {

                                myList.Remove(arrPriceListRate[i]);
                            }
                        }
                        conn.Close();

                    }
                    arrPriceListRate = myList.ToArray();

                    // Each missing rate name becomes a numeric(18,2) column, so the later SELECT
                    // and INSERT statements that name these columns can run.
                    if (arrPriceListRate.Length > 0)
                    {
                        for (int j = 0; j < arrPriceListRate.Length; j++)
                        {
                            query = "ALTER TABLE PriceListDetails ADD " + arrPriceListRate[j].ToString() + " numeric(18,2)";

                            conn.Open();
                            cmd = new OdbcCommand(query, conn);
                            cmd.CommandTimeout = 0;
                            cmd.ExecuteNonQuery();
                            conn.Close();
                        }

                    }

                }


                lblMessage.Text = string.Empty;
                // Defaults before the lookup: edit mode with the ID from the query string. Both
                // are overwritten below depending on whether rows are found.
                Session["insertFlag"] = false;
                Session["MaxId"] = PriceListID;
                ItemRCMName = genObj.getLabelName("ITEM");
                // The label minus its last two characters, plus " Name", becomes the item caption
                // and the watermark; validation messages reuse the watermark text.
                lblDetailsItem.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name"; ;
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name"; ;
                // ID is a local auto-increment key (1, 2, 3...) that is not selected from the
                // database. Grid commands and Update find rows by it, and it is read from the
                // grid's second cell.
                DataColumn workCol = dtPriceListDetails.Columns.Add("ID", typeof(int));
                workCol.AutoIncrement = true;
                workCol.AutoIncrementSeed = 1;
                workCol.AutoIncrementStep = 1;


                // PriceListID is 0 for new rows until Save assigns the real ID. Extra rate columns
                // are added after RatePerUnit in setting order.
                dtPriceListDetails.Columns.Add("PriceListID", typeof(int));
                dtPriceListDetails.Columns.Add("PriceListDescription");
                dtPriceListDetails.Columns.Add("ItemID");
                dtPriceListDetails.Columns.Add("ItemName");
                dtPriceListDetails.Columns.Add("RatePerUnit", typeof(decimal));
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    arrPriceListRate = strPriceListRateName.Split(',');
                    for (int k = 0; k < arrPriceListRate.Length; k++)
                    {
                        dtPriceListDetails.Columns.Add(arrPriceListRate[k].ToString(), typeof(decimal));
                    }

                }


                // The deleted-rows table has the same columns without the local ID and starts
                // empty for each new edit session.
                dtPriceListDetailsDelete.Columns.Add("PriceListID", typeof(int));
                dtPriceListDetailsDelete.Columns.Add("PriceListDescription");
                dtPriceListDetailsDelete.Columns.Add("ItemID");
                dtPriceListDetailsDelete.Columns.Add("ItemName");
                dtPriceListDetailsDelete.Columns.Add("RatePerUnit", typeof(decimal));
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    arrPriceListRate = strPriceListRateName.Split(',');
                    for (int q = 0; q < arrPriceListRate.Length; q++)
                    {

                        dtPriceListDetailsDelete.Columns.Add(arrPriceListRate[q].ToString(), typeof(decimal));
                    }
                }
                Session["dtPriceListDetailsDelete"] = dtPriceListDetailsDelete;


                dtPriceListDetailsChanges.Columns.Add("PriceListID", typeof(int));
                dtPriceListDetailsChanges.Columns.Add("OldValue");
                dtPriceListDetailsChanges.Columns.Add("NewValue");
                dtPriceListDetailsChanges.Columns.Add("Action");
                Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;



                // Builds the extra select list "PriceListDetails.MRP,PriceListDetails.DealerRate"
                // by appending each name with a comma and then removing the final comma.
                if (!string.IsNullOrEmpty(strPriceListRateName))
                {
                    string strPriceList = string.Empty;
                    arrPriceListRate = strPriceListRateName.Split(',');
                    for (int PLName = 0; PLName < arrPriceListRate.Length; PLName++)
                    {
                        strPriceList = strPriceList + "PriceListDetails." + arrPriceListRate[PLName] + ",";
                    }
                    strPriceList = strPriceList.Remove(strPriceList.Length - 1, 1);

                    query = "select PriceListMaster.ID as PriceListID,PriceListMaster.PriceListDescription,PriceListMaster.Applicability,PriceListDetails.ItemID,Pitem.Item + '(' + Pitem.ItemAlias + ')' as ItemName,PriceListDetails.RatePerUnit," + strPriceList + " from PriceListMaster,PriceListDetails,pitem where PriceListMaster.ID = PriceListDetails.PriceListID and PriceListDetails.ItemID = pitem.ItemID and PriceListMaster.ID ='" + PriceListID + "'";

                }
                else
                {
                    query = "select PriceListMaster.ID as PriceListID,PriceListMaster.PriceListDescription,PriceListMaster.Applicability,PriceListDetails.ItemID,Pitem.Item + '(' + Pitem.ItemAlias + ')' as ItemName,PriceListDetails.RatePerUnit from PriceListMaster,PriceListDetails,pitem where PriceListMaster.ID = PriceListDetails.PriceListID and PriceListDetails.ItemID = pitem.ItemID and PriceListMaster.ID ='" + PriceListID + "'";
                }
                // The query joins master, details and item tables, so only lists that have at
                // least one detail row return anything here.
                dsPriceList = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);


                // Rows found means edit mode: the master fields are filled from the first row and
                // all rows are merged into the local table.
                if (dsPriceList != null && dsPriceList.Tables[0].Rows.Count > 0)
                {
                    Session["insertFlag"] = false;
                    Session["MaxId"] = dsPriceList.Tables[0].Rows[0]["PriceListID"].ToString();
                    txtDescription.Text = dsPriceList.Tables[0].Rows[0]["PriceListDescription"].ToString();
                    ddlApplicability.SelectedValue = dsPriceList.Tables[0].Rows[0]["Applicability"].ToString();
                    // MissingSchemaAction.Ignore drops result columns the local table lacks, such
                    // as Applicability, which is kept only in the dropdown.
                    dtPriceListDetails.Merge(dsPriceList.Tables[0], true, MissingSchemaAction.Ignore);
                    Session["dtPriceListDetails"] = dtPriceListDetails;
                    Session["dtPriceListDetailsOriginal"] = dtPriceListDetails;
                    // The master's old description and applicability are kept in ViewState so
                    // btnSave_Click can log a change only when they differ.
                    oldValue = "PriceListDescription:" + dsPriceList.Tables[0].Rows[0]["PriceListDescription"].ToString() + ",Applicability:" + dsPriceList.Tables[0].Rows[0]["Applicability"].ToString( )+ ".";
                    ViewState["PriceListMasterOldValue"] = oldValue;
                    BindGrid();

                    // The transaction-update button is shown only when AreaPriceList refers to
                    // this price list.
                    query = "select count(*) from AreaPriceList where PriceListID = '" + PriceListID + "'";
                    int cnt = Convert.ToInt32(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query));

                    if (cnt > 0)
                    {
                        btnUpdateTransaction.Visible = true;
                    }
                }
                else
                {
                    // With no rows found, Save will insert a new master with a new ID.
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

    protected void btSaveDetails_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        bool IsValidTextBox = false;
        double dRateValue;
        try
        {
            // Page fields are rebuilt on each request, so the working, change and original tables
            // are read back from Session first.
            dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
            dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];
            dtPriceListDetailsOriginal = (DataTable)Session["dtPriceListDetailsOriginal"];

            DataRow[] dr;
            // Duplicate check on ItemID. In Update mode the edited row is excluded: editing row ID
            // 4 for item 17 selects ItemID='17' AND ID <> '4', so saving the row unchanged does
            // not count as a duplicate.
            if (btSaveDetails.Text == "Update")
            {
                dr = dtPriceListDetails.Select("ItemID='" + hdfItemid.Value + "' AND ID <> '" + txtPriceListDetailsID.Text + "'");
            }
            else
            {
                dr = dtPriceListDetails.Select("ItemID='" + hdfItemid.Value + "' ");
            }


            // Checks run in order and only the first failure is shown. Most branches rebind the
            // grid because the page rebuilds it only through BindGrid.
            if (txtDescription.Text.Trim() == string.Empty)
            {
                lblErrorMsg.Text = "Please Enter Description.";
                BindGrid();
            }
            else if (hdfItemid.Value == string.Empty || (txtRatePerUnit.Text == string.Empty && string.IsNullOrEmpty(strPriceListRateName)))
            {
                lblErrorMsg.Text = "Please " + TextBoxWatermarkExtender1.WatermarkText + " and Rate Per Unit.";
                BindGrid();
            }
            else if (txtRatePerUnit.Text == string.Empty)
            {
                lblErrorMsg.Text = "Please " + TextBoxWatermarkExtender1.WatermarkText + " and Rate Per Unit.";
            }
            else if (!string.IsNullOrEmpty(txtRatePerUnit.Text) && (!double.TryParse(txtRatePerUnit.Text, out dRateValue) || dRateValue <= 0 && string.IsNullOrEmpty(strPriceListRateName)))
            {
                lblErrorMsg.Text = "Rate Per Unit Must be greater than zero ";
                BindGrid();
            }
            else if (!string.IsNullOrEmpty(txtRatePerUnit.Text) && txtRatePerUnit.Text.Length >= 10)
            {
                lblErrorMsg.Text = "Rate Per Unit Must be greater than zero and Minimum 10 numbers allowed";
                BindGrid();
                txtRatePerUnit.Focus();

            }
            else if (dr.Length > 0)
            {
                lblErrorMsg.Text = txtItemCode.Text + " Already Exists in below list.";
                BindGrid();
            }
            else
            {
                // The button text is the mode switch: the grid's Update command sets it to
                // "Update" and ClearData sets it back to "Add".
                if (btSaveDetails.Text == "Add")
                {
                    DataRow toInsertRow = dtPriceListDetails.NewRow();
                    // 0 stands for the PriceListID here; Save always writes MaxId into each
                    // inserted row instead.
                    toInsertRow["PriceListID"] = 0;
                    toInsertRow["PriceListDescription"] = txtDescription.Text;
                    toInsertRow["ItemID"] = hdfItemid.Value;
                    toInsertRow["ItemName"] = txtItemCode.Text;
                    toInsertRow["RatePerUnit"] = Convert.ToDecimal(txtRatePerUnit.Text);

                    if (!string.IsNullOrEmpty(strPriceListRateName))
                    {
                        string[] arrCol = strPriceListRateName.Split(',');
                        // Each extra rate textbox is checked in setting order. An empty value is
                        // stored as 0, and the first invalid one stops the loop, gets focus and
                        // sets IsValidTextBox.
                        for (int CName = 0; CName < arrCol.Length; CName++)
                        {
                            TextBox strNew = (TextBox)PanelRate.FindControl("txt_" + arrCol[CName]);
                            string strColumn = strNew.Text;
                            if ((IsFormValidator(strColumn, arrCol[CName])))
                            {
                                if (!string.IsNullOrEmpty(strColumn))
                                {
                                    toInsertRow[arrCol[CName]] = Convert.ToDouble(strColumn);
                                }
                                else
                                {
                                    toInsertRow[arrCol[CName]] = 0;
                                }
                            }
                            else
                            {
                                strNew.Focus();
                                IsValidTextBox = true;
                                break;
                            }

                        }
                    }


                    // IsValidTextBox is true only when an extra rate failed; in that case the row
                    // is neither added nor logged.
                    if (IsValidTextBox == false)
                    {
                        dtPriceListDetails.Rows.Add(toInsertRow);
                        // Add entries have no old value; only the base fields go into the
                        // new-value text.
                        dtPriceListDetailsChanges.Rows.Add(0, "", "PriceListDescription:" + txtDescription.Text + ",ItemID:" + hdfItemid.Value + ",ItemName:" + txtItemCode.Text + ",Rate Per Unit:" + txtRatePerUnit.Text+ ".", "Add");
                    }
                }
                else if (btSaveDetails.Text == "Update")
                {
                    // Rows are found by the local ID in both the working table and the loaded
                    // snapshot; a row added in this session has no snapshot, so its old value is
                    // empty.
                    DataRow[] drUpdate = dtPriceListDetails.Select("ID='" + txtPriceListDetailsID.Text + "'");
                    DataRow[] drOldUpdate = dtPriceListDetailsOriginal.Select("ID='" + txtPriceListDetailsID.Text + "'");

                    if (drOldUpdate != null && drOldUpdate.Length > 0)
                    {
                        // With extra rates the old text lists description, item and each extra
                        // rate; without them it lists the base rate. The new text at 447 always
                        // lists the base rate.
                        if (!string.IsNullOrEmpty(strPriceListRateName))
                        {
                            oldValue = "PriceListDescription:" + drOldUpdate[0]["PriceListDescription"] + ",ItemID:" + drOldUpdate[0]["ItemID"] + ",ItemName:" + drOldUpdate[0]["ItemName"];
                            string[] arrCol = strPriceListRateName.Split(',');
                            for (int Olddata = 0; Olddata < arrCol.Length; Olddata++)
                            {
                                oldValue = oldValue + "," + arrCol[Olddata].ToString() + ":" + drOldUpdate[0][arrCol[Olddata].ToString()].ToString();
                            }

                        }
                        else
                        {
                            oldValue = "PriceListDescription:" + drOldUpdate[0]["PriceListDescription"] + ",ItemID:" + drOldUpdate[0]["ItemID"] + ",ItemName:" + drOldUpdate[0]["ItemName"] + ",Rate Per Unit:" + drOldUpdate[0]["RatePerUnit"]+ ".";
                        }
                        
                    }
                    else
                    {
                        oldValue = "";
                    }


                    // These base fields are set on the row before the extra rates below are
                    // checked.
                    drUpdate[0]["PriceListID"] = 0;
                    drUpdate[0]["PriceListDescription"] = txtDescription.Text;
                    drUpdate[0]["ItemID"] = hdfItemid.Value;
                    drUpdate[0]["ItemName"] = txtItemCode.Text;
                    drUpdate[0]["RatePerUnit"] = Convert.ToDecimal(txtRatePerUnit.Text);

                    if (!string.IsNullOrEmpty(strPriceListRateName))
                    {
                        string[] arrCol = strPriceListRateName.Split(',');
                        for (int CName = 0; CName < arrCol.Length; CName++)
                        {
                            TextBox strNew1 = (TextBox)PanelRate.FindControl("txt_" + arrCol[CName]);
                            string strColumn1 = strNew1.Text;
                            if ((IsFormValidator(strColumn1, arrCol[CName])))
                            {

                                if (!string.IsNullOrEmpty(strColumn1))
                                {
                                    drUpdate[0][arrCol[CName]] = Convert.ToDouble(strColumn1);
                                }
                                else
                                {
                                    drUpdate[0][arrCol[CName]] = 0;
                                }
                            }
                            else
                            {
                                strNew1.Focus();
                                IsValidTextBox = true;
                                break;
                            }

                        }
                    }
                    if (IsValidTextBox == false)
                    {
                        // AcceptChanges commits the in-memory edit; the database is only written
                        // by btnSave_Click.
                        dtPriceListDetails.AcceptChanges();
                        newValue = "PriceListDescription:" + txtDescription.Text + ",ItemID:" + hdfItemid.Value + ",ItemName:" + txtItemCode.Text + ",Rate Per Unit:" + txtRatePerUnit.Text + ".";
                        // A change row is logged only when the old and new strings differ.
                        if (oldValue != newValue)
                        {
                            dtPriceListDetailsChanges.Rows.Add(0, oldValue, newValue, "Update");
                        }
                    }

                }

                // Both tables are stored back even when an extra rate failed, so the Session keeps
                // whatever was already written to the row.
                Session["dtPriceListDetails"] = dtPriceListDetails;
                Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;

                // The form is cleared and the mode reset to Add only when every extra rate passed
                // validation.
                if (IsValidTextBox == false)
                {
                    hdnFiles.Value = "";
                    ClearData();
                }

                BindGrid();
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In btSaveDetails_Click() Function", ex.ToString());
            lblErrorMsg.Text = "Error While Adding/Updating Price List details.";
        }
    }

    /// <summary>
    /// Returns true for an empty string or a number with up to two decimals: "12", "12." and
    /// "12.50" pass; ".5", "-3" and "1.234" fail. On failure it also sets lblErrorMsg as a side
    /// effect.
    /// </summary>
    protected bool IsFormValidator(string strcontrolvalue, string fieldname)
    {
        bool blnvalidstatus = false;
        Regex regName = new Regex(@"^([0-9]+(\.[0-9]{0,2})?)?$");
        if (regName.IsMatch(strcontrolvalue) == false)
        {
            lblErrorMsg.Text = "Please Enter only numeric values in " + fieldname + " field";
        }
        else if (strcontrolvalue.Length >= 18)
        {
            lblErrorMsg.Text = "Does Not Allow more than 18 numbers  in " + fieldname + " field";
        }
        else
        {
            blnvalidstatus = true;
        }

        return blnvalidstatus;

    }
    /// <summary>
    /// Discards the current edit, resets to Add mode and redraws the grid.
    /// </summary>
    protected void btnCancelDetails_Click(object sender, EventArgs e)
    {
        ClearData();
        BindGrid();
    }

    /// <summary>
    /// Handles grid row commands. Cell positions are fixed by the grid's column order: 1 is the
    /// local ID, 3 is ItemID, 4 is the item name and 5 is the base rate.
    /// </summary>
    protected void dgPriceListDetails_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);
        // Pager items carry no row data, so they are ignored.
        if (e.Item.ItemType == ListItemType.Pager)
        {
            return;
        }
        DataRow[] foundRows = dtPriceListDetails.Select("ID='" + e.Item.Cells[1].Text + "'");

        if (e.CommandName == "Delete")
        {
            dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
            dtPriceListDetailsOriginal = (DataTable)Session["dtPriceListDetailsOriginal"];
            dtPriceListDetailsDelete = (DataTable)Session["dtPriceListDetailsDelete"];
            dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];

            // For a list that already exists, each deleted row that was loaded from the database
            // is recorded for the audit and for the transaction-update procedure; rows added
            // during this session are just removed.
            if (!insertFlag)
            {
                DataRow[] drOld = dtPriceListDetailsOriginal.Select("ID='" + e.Item.Cells[1].Text + "'");
                if (drOld != null && drOld.Length > 0)
                {
                    if (!string.IsNullOrEmpty(strPriceListRateName))
                    {
                        oldValue = "PriceListDescription:" + drOld[0]["PriceListDescription"] + ",ItemID:" + drOld[0]["ItemID"] + ",ItemName:" + drOld[0]["ItemName"] + ",Rate Per Unit:" + drOld[0]["RatePerUnit"];
                        arrPriceListRate = strPriceListRateName.Split(',');
                        for (int DeletePriceList = 0; DeletePriceList < arrPriceListRate.Length; DeletePriceList++)
                        {
                            oldValue = oldValue + "," + arrPriceListRate[DeletePriceList].ToString() + ":" + drOld[0][arrPriceListRate[DeletePriceList].ToString()].ToString();
                        }
                        // Only the five base values are passed; any extra rate columns in the
                        // deleted-rows table are left empty.
                        dtPriceListDetailsDelete.Rows.Add(Convert.ToInt32(drOld[0]["PriceListID"].ToString()), drOld[0]["PriceListDescription"], drOld[0]["ItemID"], drOld[0]["ItemName"], Convert.ToDecimal(drOld[0]["RatePerUnit"]));
                        dtPriceListDetailsChanges.Rows.Add(0, oldValue, "", "Delete");
                    }



                    else
                    {
                        oldValue = "PriceListDescription:" + drOld[0]["PriceListDescription"] + ",ItemID:" + drOld[0]["ItemID"] + ",ItemName:" + drOld[0]["ItemName"] + ",Rate Per Unit:" + drOld[0]["RatePerUnit"]+ ".";
                        dtPriceListDetailsDelete.Rows.Add(Convert.ToInt32(drOld[0]["PriceListID"].ToString()), drOld[0]["PriceListDescription"], drOld[0]["ItemID"], drOld[0]["ItemName"], Convert.ToDecimal(drOld[0]["RatePerUnit"]));
                        dtPriceListDetailsChanges.Rows.Add(0, oldValue, "", "Delete");
                    }
                }
            }
            // The row is removed from the working table in both modes; the database change happens
            // only when Save deletes and reinserts all detail rows.
            dtPriceListDetails.Rows.Remove(foundRows[0]);
            dtPriceListDetails.AcceptChanges();
            Session["dtPriceListDetails"] = dtPriceListDetails;
            Session["dtPriceListDetailsDelete"] = dtPriceListDetailsDelete;
            Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;
            BindGrid();
        }

        else if (e.CommandName == "Update")
        {
            // Switches the detail form into Update mode and fills it from the clicked row's cells,
            // so btSaveDetails_Click edits that row by its local ID.
            btSaveDetails.Text = "Update";
            txtPriceListDetailsID.Text = e.Item.Cells[1].Text;
            hdfItemid.Value = e.Item.Cells[3].Text;
            txtItemCode.Text = e.Item.Cells[4].Text;
            txtRatePerUnit.Text = e.Item.Cells[5].Text;

            if (!string.IsNullOrEmpty(strPriceListRateName))
            {
                arrPriceListRate = strPriceListRateName.Split(',');
                for (int DisplayValue = 0; DisplayValue < arrPriceListRate.Length; DisplayValue++)
                {
                    TextBox rtxt = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[DisplayValue]);
                    // Only the first matching row is used; the break leaves the loop after one
                    // value.
                    foreach (DataRow dr in foundRows)
                    {
                        string rttvalue = dr[arrPriceListRate[DisplayValue].ToString()].ToString();
                        rtxt.Text = rttvalue.ToString();
                        break;
                    }
                }
            }
            BindGrid();
        }
    }

    /// <summary>
    /// Rebinding is needed because the grid's data source is not kept between requests.
    /// </summary>
    protected void dgPriceListDetails_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        dgPriceListDetails.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {

        // Decides between inserting a new master and updating the loaded one; the value comes from
        // Page_Load on the first request.
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);
        query = "select name from settings where id='PriceListRate'";

        conn.Open();
        cmd = new OdbcCommand(query, conn);
        cmd.CommandTimeout = 0;
        strPriceListRateName = (string)cmd.ExecuteScalar();
        conn.Close();
        // arrInserCol stays null when no rate names are set, and the insert loops below then use
        // the three-column form.
        if (!string.IsNullOrEmpty(strPriceListRateName))
        {
            arrInserCol = strPriceListRateName.Split(',');
        }

        lblErrorMsg.Text = string.Empty;
        OdbcTransaction transaction = null;
        cmd = new OdbcCommand();

        // Counts other lists with the same description; for an existing list its own row is
        // excluded by ID. A result above zero stops the save.
        query = "select count(*) from PriceListMaster where PriceListDescription ='" + txtDescription.Text.Replace("'", "''") + "' ";
        if (PriceListID != "")
        {
            query = query + " and Id <>" + PriceListID;
        }
        string result = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

        // The empty-description check runs after the duplicate query, but either failure returns
        // before any write.
        if (txtDescription.Text.Trim() == string.Empty)
        {
            lblErrorMsg.Text = "Please Enter Description.";
            return;
        }

        if (result != "" && Convert.ToInt32(result) > 0)
        {
            lblErrorMsg.Text = "Description Already Exists.";
            return;
        }

        if (insertFlag)
        {
            try
            {
                // Only the Session tables are written; the grid and form fields are not read here.
                dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
                dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];
                query = "select MAX(ID) from PriceListMaster";
                // The new ID and sequence come from GetIntID over MAX queries made before the
                // transaction begins.
                MaxId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query, false);
                query = "select MAX(Sequence) ID from PriceListMaster";
                MaxSequence = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query, false);

                conn.Open();
                cmd.Connection = conn;
                transaction = conn.BeginTransaction();
                // The master values are positional: ID, description, applicability, sequence, file
                // names from hdnFiles and remarks, with single quotes doubled in the text values.
                query = "Insert into PriceListMaster values(" + MaxId + ",'" + txtDescription.Text.Trim().Replace("'", "''") + "','" + ddlApplicability.SelectedValue.Replace("'", "''") + "'," + MaxSequence + ",'" + hdnFiles.Value.Replace("'", "''") + "','" + txtRemarks.Text.Replace("'", "''") + "')";
                cmd.Transaction = transaction;
                cmd.CommandText = query;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();
                // The audit entry is written with its own connection string while the insert is
                // still uncommitted.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Master Insert - PriceListId:" + MaxId + ",PriceListDescription : " + txtDescription.Text.Trim() + ",Applicability: " + ddlApplicability.SelectedValue + ",Sequence : " + MaxSequence + " ,SupportingDocument :" + hdnFiles.Value, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));


                // One insert per working row. With the setting "MRP,DealerRate" a row becomes
                // Insert into PriceListDetails(PriceListID,ItemID,RatePerUnit,MRP,DealerRate)
                // values(12,'17','45.00',10.00,NULL), where an empty extra value becomes NULL.
                for (int i = 0; i < dtPriceListDetails.Rows.Count; i++)
                {
                    query = "Insert into PriceListDetails(PriceListID,ItemID,RatePerUnit,";
                    string strcolvalue2 = " values(" + MaxId + ",'" + dtPriceListDetails.Rows[i]["ItemID"].ToString().Replace("'", "''") + "','" + dtPriceListDetails.Rows[i]["RatePerUnit"].ToString() + "'";
                    if (arrInserCol == null)
                    {
                        query = "Insert into PriceListDetails(PriceListID,ItemID,RatePerUnit)" + strcolvalue2 + ")";
                    }
                    else if (arrInserCol.Length > 0)
                    {
                        query = query + strPriceListRateName + ")";
                        for (int PriceListDetailsValue = 0; PriceListDetailsValue < arrInserCol.Length; PriceListDetailsValue++)
                        {
                            if (!string.IsNullOrEmpty(dtPriceListDetails.Rows[i][arrInserCol[PriceListDetailsValue].ToString()].ToString()))
                            {
                                strcolvalue2 = strcolvalue2 + "," + dtPriceListDetails.Rows[i][arrInserCol[PriceListDetailsValue].ToString()].ToString();
                            }
                            else
                            {
                                strcolvalue2 = strcolvalue2 + ",NULL";
                            }

                        }
                        query = query + strcolvalue2 + ")";
                    }
                    cmd.Transaction = transaction;
                    cmd.CommandText = query;
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                }
                // The master and all detail inserts are committed together; an ODBC error in any
                // of them rolls back the whole list.
                transaction.Commit();
                conn.Close();

                // Each change-log row becomes one audit entry, and only after the commit succeeds.
                for (int i = 0; i < dtPriceListDetailsChanges.Rows.Count; i++)
                {
                    newValue = dtPriceListDetailsChanges.Rows[i]["Action"].ToString() + ",New value:" + dtPriceListDetailsChanges.Rows[i]["NewValue"].ToString();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Insert For PriceListId : " + MaxId + " - " + newValue, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
            }
            catch (OdbcException ex)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Insert ", ex.ToString());
                lblErrorMsg.Text = "Error While Inserting Data.";
            }
            finally
            {
                // An empty error label is the success signal. Files are then saved using MaxId,
                // because PriceListID is empty for a new list, and scripts refresh the opener's
                // search and close this window.
                if (lblErrorMsg.Text == "")
                {
                    if (hdnFiles.Value != "")
                    {
                        SaveFilesToFolder();
                        hdnFiles.Value = "";
                    }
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

                // The new file names from hdnFiles are put in front of the stored list, so the
                // master row keeps both.
                string lbl = getfiles();


                MaxId = Convert.ToInt32(Session["MaxId"]);
                conn.Open();
                cmd.Connection = conn;
                transaction = conn.BeginTransaction();
                // remarkField holds the remarks posted with this request, read in Page_Load before
                // the stored value replaced the textbox text.
                query = "update PriceListMaster set PriceListDescription ='" + txtDescription.Text.Replace("'", "''") + "',Applicability = '" + ddlApplicability.SelectedValue.Replace("'", "''") + "',SupportingDocuments ='"+lbl.Replace("'", "''")+"',Remarks='"+remarkField.Replace("'", "''")+"' where ID = " + MaxId;
                cmd.Transaction = transaction;
                cmd.CommandText = query;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();



                newValue = "PriceListDescription:" + txtDescription.Text + ",Applicability:" + ddlApplicability.SelectedValue + ".";
                // The old value was stored in ViewState on first load, in the same
                // "PriceListDescription:...,Applicability:..." format as the new value.
                oldValue = (string)ViewState["PriceListMasterOldValue"];

                // Uploaded files are written to disk here, before the transaction commits.
                if (hdnFiles.Value != "")
                {
                    SaveFilesToFolder();
                    hdnFiles.Value = "";
                }


                if (newValue != oldValue)
                {
                    newValue = "Old value:" + oldValue + ",New value:" + newValue;
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Update For PriceListId : " + MaxId + " - " + newValue, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }

                // Detail rows are replaced wholesale: every stored row for the list is deleted and
                // the working table is reinserted, so the Session table holds the complete result.
                query = "delete PriceListDetails where PriceListID = " + MaxId;
                cmd.Transaction = transaction;
                cmd.CommandText = query;
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();

                for (int i = 0; i < dtPriceListDetails.Rows.Count; i++)
                {
                    query = "Insert into PriceListDetails(PriceListID,ItemID,RatePerUnit,";
                    string strcolvalue2 = " values(" + MaxId + ",'" + dtPriceListDetails.Rows[i]["ItemID"].ToString().Replace("'", "''") + "','" + dtPriceListDetails.Rows[i]["RatePerUnit"].ToString() + "'";
                    if (arrInserCol == null)
                    {
                        query = "Insert into PriceListDetails(PriceListID,ItemID,RatePerUnit)" + strcolvalue2 + ")";
                    }
                    else if (arrInserCol.Length > 0)
                    {
                        query = query + strPriceListRateName + ")";
                        for (int PriceListDetailsValue = 0; PriceListDetailsValue < arrInserCol.Length; PriceListDetailsValue++)
                        {
                            if (!string.IsNullOrEmpty(dtPriceListDetails.Rows[i][arrInserCol[PriceListDetailsValue].ToString()].ToString()))
                            {
                                strcolvalue2 = strcolvalue2 + "," + dtPriceListDetails.Rows[i][arrInserCol[PriceListDetailsValue].ToString()].ToString();
                            }
                            else
                            {
                                strcolvalue2 = strcolvalue2 + ",NULL";
                            }

                        }
                        query = query + strcolvalue2 + ")";
                    }
                    cmd.Transaction = transaction;
                    cmd.CommandText = query;
                    cmd.CommandTimeout = 0;
                    cmd.ExecuteNonQuery();
                }
                transaction.Commit();
                conn.Close();

                // Audit entries for the row-level changes are written after the commit, with
                // action, old value and new value in one string.
                for (int i = 0; i < dtPriceListDetailsChanges.Rows.Count; i++)
                {
                    newValue = dtPriceListDetailsChanges.Rows[i]["Action"].ToString() + ",Old value:" + dtPriceListDetailsChanges.Rows[i]["OldValue"].ToString() + ",New value:" + dtPriceListDetailsChanges.Rows[i]["NewValue"].ToString();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Update For PriceListId : " + MaxId + " - " + newValue, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                // Each deleted item is passed to the procedure with mode '2'. A first result cell
                // of "0" means failure, and the item names are gathered into one message such as
                // "Error While Updating Transaction table for Item Name A ,B ".
                if (dtPriceListDetailsDelete.Rows.Count > 0)
                {
                    lblMessage.Text = string.Empty;
                    for (int i = 0; i < dtPriceListDetailsDelete.Rows.Count; i++)
                    {
                        query = "exec prUpdateTransactionTableForPriceList '2','0','" + dtPriceListDetailsDelete.Rows[i]["ItemID"].ToString().Replace("'", "''") + "'";
                        DataSet dsTemp = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                        // Any recorded failure leaves lblErrorMsg non-empty, so the finally block
                        // skips file removal and keeps the window open to show it.
                        if (dsTemp != null && dsTemp.Tables[0].Rows[0][0].ToString() == "0")
                        {
                            exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list Update for deleted item " + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + ",transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
                            if (lblErrorMsg.Text == string.Empty)
                            {
                                ItemRCMName = genObj.getLabelName("ITEM");
                                lblErrorMsg.Text = "Error While Updating Transaction table for " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name " + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + " ";
                            }
                            else
                            {
                                lblErrorMsg.Text = lblErrorMsg.Text + "," + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + " ";
                            }
                        }
                        else
                        {
                            lblMessage.Text = "Transaction tables updated successfully.";
                        }
                    }
                }
            }


            catch (OdbcException ex)
            {
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Update ", ex.ToString());
                lblErrorMsg.Text = "Error While Updating Data.";
            }
            finally
            {
                // Files marked for removal are moved only after a save with no errors; then the
                // opener's search is refreshed and this window closes.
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
        // Writes a window.close script into the response without saving anything.
        Close();
    }

    /// <summary>
    /// Binds the Session table to the grid and adds one bound column per extra rate name each time
    /// it runs. Save is disabled while the table has no rows.
    /// </summary>
    private void BindGrid()
    {
        dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
        if (!string.IsNullOrEmpty(strPriceListRateName))
        {
            arrPriceListRate = strPriceListRateName.Split(',');
            for (int i = 0; i < arrPriceListRate.Length; i++)
            {


                BoundColumn bc = new BoundColumn();
                bc.HeaderText = arrPriceListRate[i];
                bc.DataField = arrPriceListRate[i];
                dgPriceListDetails.Columns.Add(bc);

            }
        }
        dgPriceListDetails.DataSource = dtPriceListDetails;
        dgPriceListDetails.DataBind();

        btnSave.Enabled = true;
        if (dtPriceListDetails.Rows.Count == 0 || dtPriceListDetails == null)
        {
            btnSave.Enabled = false;
        }
    }

    /// <summary>
    /// Returns the detail form to Add mode and empties the base fields, the error label and every
    /// extra rate textbox.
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
            for (int ClearData = 0; ClearData < arrPriceListRate.Length; ClearData++)
            {
                TextBox ClearValue = (TextBox)PanelRate.FindControl("txt_" + arrPriceListRate[ClearData]);
                ClearValue.Text = string.Empty;

            }
        }
    }

    private void Close()
    {
        // The script is written straight into the response output.
        string strScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(strScript);
    }

    /// <summary>
    /// Calls the procedure in mode '1' for the whole price list. A first result cell of "0" means
    /// it failed; anything else is reported as success and audited.
    /// </summary>
    protected void btnUpdateTransaction_Click(object sender, EventArgs e)
    {
        lblMessage.Text = string.Empty;
        query = "exec prUpdateTransactionTableForPriceList '1','" + PriceListID + "',''";
        DataSet dsPriceList = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
        if (dsPriceList != null && dsPriceList.Tables[0].Rows[0][0].ToString() == "0")
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In btnUpdateTransaction_Click Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list Update,transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
            lblErrorMsg.Text = "Error While Updating Transaction table.";
            return;
        }
        else
        {
            lblMessage.Text = "Transaction tables updated successfully.";
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details - Updated transaction table for PriceListID : " + Request.QueryString["ID"].ToString() + ".", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        }
    }
    /// <summary>
    /// Returns the stored SupportingDocuments list with any new names from hdnFiles in front. With
    /// stored "a.pdf,b.doc" and hdnFiles "c.xls" the result is "c.xls,a.pdf,b.doc". It needs the
    /// master row to exist.
    /// </summary>
    protected string getfiles()
    {
        string displayValue = string.Empty;
        string selectQuery = string.Empty;
        string TotalFiles = string.Empty;
        Session["ErrorLocation"] = "PurchaseOrderSchemeDetails.aspx.cs, getFiles()";
        DataSet ds = new DataSet();


        selectQuery = string.Format("SELECT SupportingDocuments from PriceListMaster Where Id ={0}", PriceListID);
        Session["ErrorPosition"] = "Before executing query";
        ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], selectQuery);
        string fileNames = Convert.ToString(ds.Tables[0].Rows[0]["SupportingDocuments"]);
        // Splitting and rejoining with a comma then cutting the last character gives back the
        // stored list; an empty stored value gives an empty string.
        string[] values = fileNames.Split(',');
        for (int i = 0; i < values.Count(); i++)
        {
            TotalFiles += values[i] + ",";
        }
        if (hdnFiles.Value != "")
        {
            displayValue = hdnFiles.Value + "," + TotalFiles.Substring(0, TotalFiles.Length - 1);

        }
        else
        {
            displayValue = TotalFiles.Substring(0, TotalFiles.Length - 1);
        }
        return displayValue;
    }
    
    
    //SAVE FILES INTO FOLDER
    protected void SaveFilesToFolder()

    {

        // hdnFiles holds the comma-separated names of the files chosen for upload; each is stored
        // as "<PriceListID>_<name>" in the PriceListDocuments folder under the import path.
        string filenames = hdnFiles.Value;
        string importPath = GetImportPath();
        string files = string.Empty;
      

        importPath = importPath + "PriceListDocuments\\";
        bool Chk = false;

        if (!Directory.Exists(importPath))
        {
           

            Directory.CreateDirectory(importPath);
        }
        // For a new list PriceListID is empty, so the ID just assigned by Save is used for the
        // file prefix.
        if (PriceListID == "")
        {
            PriceListID = MaxId.ToString();
        }
        string[] arrFile = filenames.Split(',');

        if ((fileUpload.HasFile) ||(filenames != ""))
        {

            for (int i = 0; i < arrFile.Length; i++)
            {
                

                string generatedFileName = PriceListID + "_" + arrFile[i];

                string findpath = importPath + generatedFileName;
                // Names that would resolve outside the documents folder, such as ones containing
                // "..\\", are skipped.
                if (!IsPathInsideFolder(importPath, findpath))
                {
                    continue;
                }
                // A file that already has the generated name is deleted first, so a new upload
                // with the same name replaces it.
                string[] directories = Directory.GetFiles(importPath);
                foreach (string filename in directories)
                {
                   

                    string temppathfilename = Path.GetFileName(filename);
                    if (temppathfilename == generatedFileName)
                    {
                        System.IO.File.Delete(filename);
                        Chk = false;
                    }
                    else
                    {
                        Chk = false;
                    }
                }
                if (Chk == false)
                {
                    
                    FileInfo fl = new FileInfo(findpath);

                    // The posted file whose name matches the listed name is chosen; if none
                    // matches, the first posted file is used.
                    HttpPostedFile postedFile = fileUpload.PostedFiles.FirstOrDefault(p => Path.GetFileName(p.FileName) == arrFile[i]) ?? fileUpload.PostedFile;
                    if (postedFile != null)
                    {
                        postedFile.SaveAs(findpath);
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Files Already Exist";
                }
            }

        }
    }  
    /// <summary>
    /// Writes the current remarks to the master row in its own statement, outside any transaction,
    /// and logs any exception instead of rethrowing it.
    /// </summary>
    protected void SaveUpdatedData()
    {
        try
        {
            Session["ErrorLocation"] = "PriceListDetails.aspx.cs, SaveUpdatedData()";

            query = string.Format("UPDATE PriceListMaster SET [Remarks]='" + remarkField.Replace("'", "''") + "' Where Id={0} ", PriceListID);
            Session["ErrorPosition"] = "Before executing query";
            genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:SaveUpdatedData()", ex.ToString());
        }
    }

    /// <summary>
    /// hdfExistedFiles lists names the user marked for removal, each followed by a comma, so the
    /// last character is cut before splitting.
    /// </summary>
    protected void Delete()
    {
        string displayValue = string.Empty;
        if (hdfExistedFiles.Value != "")
        {
            displayValue = hdfExistedFiles.Value.Substring(0, hdfExistedFiles.Value.Length - 1);

            string[] arrFile = displayValue.Split(',');
            for (int i = 0; i < arrFile.Length; i++)
            {
                string importPath = GetImportPath();
                string generatedFileName = importPath + "PriceListDocuments\\" + PriceListID + "_" + arrFile[i];
                // Only paths inside the documents folder are handled; for a file that exists, its
                // name is removed from the master's list and the file is renamed, not deleted.
                if (!IsPathInsideFolder(importPath + "PriceListDocuments\\", generatedFileName))
                {
                    continue;
                }
                FileInfo fi = new FileInfo(generatedFileName);

                if (fi.Exists)
                {
                    string filePathName = Path.GetFileName(arrFile[i]);
                    DeleteFile(filePathName);
                    // The new name keeps the ID prefix, then "deleted", the current date as
                    // ddMMyyyy, then the original name, so the file stays in the folder but no
                    // longer matches the download name.
                    string currPath = importPath + "PriceListDocuments\\" + PriceListID + "_" + "deleted" + DateTime.Now.ToString("ddMMyyyy") + filePathName;
                    fi.MoveTo(currPath);

                }

            }
        }
    }

    /// <summary>
    /// Rebuilds the master's SupportingDocuments without the given name and writes it back;
    /// exceptions are logged and swallowed.
    /// </summary>
    protected void DeleteFile(string FileName)
    {
        try
        {
            string displayValue = string.Empty;
            Session["ErrorLocation"] = "PriceListDetails.aspx.cs, DeleteFile()";

            DataSet ds = new DataSet();
            query = string.Format("SELECT  SupportingDocuments from PriceListMaster Where Id ={0}", PriceListID);
            Session["ErrorPosition"] = "Before executing query";
            ds = genObj.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], query);
            string fileNames = Convert.ToString(ds.Tables[0].Rows[0]["SupportingDocuments"]);
            string[] values = fileNames.Split(',');
            // Names are matched exactly. Removing "a.pdf" from "a.pdf,b.doc" gives "b.doc,", and
            // the trim below turns that into "b.doc".
            for (int i = 0; i < values.Count(); i++)
            {
                if (values[i] != FileName)
                {
                    displayValue = displayValue + values[i] + ",";
                }
            }
            if (displayValue != null)
            {
                // Math.Max keeps the length at zero or more, so removing the only file leaves an
                // empty list instead of throwing.
                displayValue = displayValue.Substring(0, Math.Max(displayValue.Length - 1, 0));
                query = string.Format("UPDATE PriceListMaster SET [SupportingDocuments]='" + displayValue.Replace("'", "''") + "'Where Id={0} ", PriceListID);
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
    /// Both paths are made absolute before comparing. The root gets a trailing separator so
    /// "C:\\docs" does not match "C:\\docs2\\x", the match ignores case, and the folder itself is
    /// rejected by the length check.
    /// </summary>
    private static bool IsPathInsideFolder(string folder, string path)
    {
        // An empty folder is treated as the current directory.
        string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            root += Path.DirectorySeparatorChar;
        }
        string full = Path.GetFullPath(path);
        return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && full.Length > root.Length;
    }

    /// <summary>
    /// Returns the 'IMPORTPATH' setting, or an empty string after an ODBC error. Callers append
    /// "PriceListDocuments\\" directly, so the stored path needs its own trailing separator.
    /// </summary>
    protected string GetImportPath()
    {
        string strImportPath = string.Empty;
        try
        {
            Session["ErrorLocation"] = "PriceListDetails.aspx.cs, GetImportPath()";

            query = string.Format("SELECT Name from SETTINGS Where Id ='IMPORTPATH'");
            Session["ErrorPosition"] = "Before executing query";
            strImportPath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Update ", ex.ToString());
            lblErrorMsg.Text = "Error While Getting Path.";
        }
        return strImportPath;
    }


    /// <summary>
    /// Loads the stored remarks into the textbox; Page_Load calls it after capturing the posted
    /// remarks.
    /// </summary>
    protected void GetRemarkField()
    {
        string remarks = string.Empty;
        Session["ErrorLocation"] = "PriceListDetails.aspx.cs, GetRemarkField()";
        query = string.Format("Select Remarks from  PriceListMaster Where ID={0} ", PriceListID);
        Session["ErrorPosition"] = "Before executing query";
        remarks = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
        txtRemarks.Text = remarks;
    }
    /// <summary>
    /// For each stored file name it adds a download link "linkbtnDownload&lt;i&gt;" and a delete
    /// link "linkButtonDelete&lt;i&gt;" to FilesDiv. They share the index i, which the delete
    /// handler uses to find the matching download link.
    /// </summary>
    protected void CreateControlsForFiles()
    {
        string fileNames = string.Empty;
        Session["ErrorLocation"] = "PriceListDetails.aspx.cs, CreateControlsForFiles()";
        query = string.Format("Select SupportingDocuments from  PriceListMaster Where ID={0} ", PriceListID);
        Session["ErrorPosition"] = "Before executing query";
        fileNames = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);

        if (fileNames != "")
        {
            string[] files = fileNames.Split(',');

            for (int i = 0; i < files.Length; i++)
            {
                LinkButton chkbox = new LinkButton();
                chkbox.ID = "linkbtnDownload" + i.ToString();
                chkbox.Text = files[i].ToString();
                chkbox.Attributes.Add("runat", "server");
                chkbox.Style.Add("margin-left", "15px");
                chkbox.Click += LinkbtnDownload_Click;

                FilesDiv.Controls.Add(chkbox);

                LinkButton delete = new LinkButton();
                delete.ID = "linkButtonDelete" + i.ToString();
                delete.Text = "<img src='delete.png' height='14' width='14'></img><br>";
                delete.Attributes.Add("runat", "server");
                delete.Click += LinkButtonDelete_Click;
                FilesDiv.Controls.Add(delete);
            }
        }
    }

    /// <summary>
    /// The last character of the sender's ID is taken as the index, so "linkButtonDelete3" finds
    /// "linkbtnDownload3".
    /// </summary>
    private void LinkButtonDelete_Click(object sender, EventArgs e)
    {
        LinkButton chk = (LinkButton)sender;
        string attachment = chk.ID;
        string Temp = attachment.Substring(attachment.Length - 1);
        var checkbox = (LinkButton)FilesDiv.FindControl("linkbtnDownload" + Temp);
        // The pair is only hidden and the name queued in hdfExistedFiles with a trailing comma;
        // the file moves only when Delete runs after a successful save.
        checkbox.Visible = false;
        chk.Visible = false;
        if (hdfExistedFiles.Value == "")
        {
            hdfExistedFiles.Value += checkbox.Text + ",";
        }
        else
        {
            hdfExistedFiles.Value += checkbox.Text + ",";
        }
        BindGrid();
    }

    /// <summary>
    /// Streams the stored file "&lt;PriceListID&gt;_&lt;name&gt;" back as an attachment. The header
    /// uses the plain name shown on the link, without the ID prefix.
    /// </summary>
    private void LinkbtnDownload_Click(object sender, EventArgs e)
    {
        LinkButton chk = (LinkButton)sender;
        string fileName = chk.CommandArgument;
        string generatedFileName = PriceListID + "_" + chk.Text;
        string importPath = GetImportPath();

        importPath = importPath + "PriceListDocuments\\";
        string findpath = importPath + generatedFileName;
        // Names that would resolve outside the documents folder are not served.
        if (!IsPathInsideFolder(importPath, findpath))
        {
            return;
        }
        FileInfo fileName1 = new FileInfo(findpath);
        Response.Clear();
        Response.ContentType = "application/octet-stream";
        Response.AddHeader("Content-Disposition", "attachment; filename=" + chk.Text);
        Response.WriteFile(findpath);
        Response.End();
        BindGrid();
    }

}
