/*
 * Edits one price list, meaning its description, its applicability and a grid of item rates, in a
 * pop-up window. On the first request the page reads the list's ID from the query string. It
 * builds three in-memory tables in Session: the working rows, the rows removed from the list, and
 * a change log. It also keeps a copy of the rows as first loaded. Grid and entry-form postbacks
 * change only these Session tables. The Save button then writes everything to the database in one
 * ODBC transaction, writes audit entries, refreshes the opener's search and closes the window.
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

public partial class PriceListDetails : System.Web.UI.Page
{
    /// <summary>
    /// Helpers used below for error logging (WriteToLog), database reads (getLabelName, FillCombo,
    /// ReturnScaler, GetIntID) and audit entries (AddToAuditLog).
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    String ItemRCMName = String.Empty;
    string query = String.Empty;
    /// <summary>
    /// Fields are rebuilt on every request, so handlers reread this from Session["insertFlag"].
    /// True means no saved rows were found for the ID, so Save inserts a new master instead of
    /// updating one.
    /// </summary>
    bool insertFlag = true;
    string PriceListID = String.Empty;
    /// <summary>
    /// Each request starts with empty tables. Handlers replace them with the Session copies, and
    /// only the first request defines their columns.
    /// </summary>
    DataTable dtPriceListDetailsOriginal = new DataTable();
    DataTable dtPriceListDetails = new DataTable();
    DataTable dtPriceListDetailsDelete = new DataTable();
    DataTable dtPriceListDetailsChanges = new DataTable();
    DataSet dsPriceList = new DataSet();
    string oldValue = String.Empty;
    string newValue = String.Empty;

    /// <summary>
    /// In the insert path these come from GetIntID and become the new master's ID and Sequence. In
    /// the update path MaxId is the loaded price list's ID from Session.
    /// </summary>
    private int MaxId,MaxSequence;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The page needs an ID query value and the ItemClassificationCriteria session entry.
            // Without either, ToString throws before any handling, because the catch below only
            // takes OdbcException.
            PriceListID = Request.QueryString["ID"].ToString();
            aceCname.ContextKey = Session["ItemClassificationCriteria"].ToString();
            int count = 0;

            // All setup runs only on the first request; every later postback depends on the
            // Session tables stored here.
            if (!Page.IsPostBack)
            {

                
                lblMessage.Text = String.Empty;
                Session["insertFlag"] = false;
                // The query-string ID is the default for MaxId; it is replaced below by the loaded
                // row's PriceListID when rows exist.
                Session["MaxId"] = PriceListID;
                ItemRCMName = genObj.getLabelName("ITEM");
                // The label drops its last two characters before " Name" is added; for example, a
                // 7-character label keeps its first 5. A label shorter than two characters makes
                // Substring throw.
                lblDetailsItem.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                TextBoxWatermarkExtender1.WatermarkText = "Enter " + ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";

                // The auto-increment ID is a local row key (1, 2, 3 and so on), not a database
                // column. The grid shows it in Cells[1], and update and delete find rows by it.
                // Rows merged in below get IDs in load order, so the copy kept as the original
                // shares the same IDs.
                DataColumn ID = new DataColumn("ID", typeof(int));
                ID.AutoIncrement = true;
                ID.AutoIncrementSeed = 1;
                ID.AutoIncrementStep = 1;
                dtPriceListDetails.Columns.Add(ID);
                dtPriceListDetails.Columns.Add("PriceListID", typeof(int));
                dtPriceListDetails.Columns.Add("PriceListDescription");
                dtPriceListDetails.Columns.Add("ItemID");
                dtPriceListDetails.Columns.Add("ItemName");
                dtPriceListDetails.Columns.Add("RatePerUnit", typeof(decimal));

                // Collects rows removed from a saved list so Save can run the transaction-table
                // procedure for each removed item. It has no local ID column.
                dtPriceListDetailsDelete.Columns.Add("PriceListID", typeof(int));
                dtPriceListDetailsDelete.Columns.Add("PriceListDescription");
                dtPriceListDetailsDelete.Columns.Add("ItemID");
                dtPriceListDetailsDelete.Columns.Add("ItemName");
                dtPriceListDetailsDelete.Columns.Add("RatePerUnit", typeof(decimal));
                Session["dtPriceListDetailsDelete"] = dtPriceListDetailsDelete;

                // Audit trail of in-memory edits, replayed into the audit log only after a
                // successful commit. The code always writes 0 as its PriceListID.
                dtPriceListDetailsChanges.Columns.Add("PriceListID", typeof(int));
                dtPriceListDetailsChanges.Columns.Add("OldValue");
                dtPriceListDetailsChanges.Columns.Add("NewValue");
                dtPriceListDetailsChanges.Columns.Add("Action");
                Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;

                // Joins master, details and items for this one list. The item name is built as
                // Item(ItemAlias), and apostrophes in the ID are doubled.
                query = "select PriceListMaster.ID as PriceListID,PriceListMaster.PriceListDescription,PriceListMaster.Applicability,PriceListDetails.ItemID,Pitem.Item + '(' + Pitem.ItemAlias + ')' as ItemName,PriceListDetails.RatePerUnit from PriceListMaster,PriceListDetails,pitem where PriceListMaster.ID = PriceListDetails.PriceListID and PriceListDetails.ItemID = pitem.ItemID and PriceListMaster.ID ='" + PriceListID.Replace("'", "''") + "'"; 

                dsPriceList = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], String.Empty, query);
                // Finding rows puts the page in edit mode; finding none puts it in insert mode. A
                // non-null DataSet is assumed to have a Tables[0].
                if (dsPriceList != null && dsPriceList.Tables[0].Rows.Count > 0)
                {
                    Session["insertFlag"] = false;
                    Session["MaxId"] = dsPriceList.Tables[0].Rows[0]["PriceListID"].ToString();
                    txtDescription.Text = dsPriceList.Tables[0].Rows[0]["PriceListDescription"].ToString();
                    ddlApplicability.SelectedValue = dsPriceList.Tables[0].Rows[0]["Applicability"].ToString();
                    // MissingSchemaAction.Ignore drops source columns the working table lacks,
                    // such as Applicability. The ID column, absent from the source, is filled by
                    // auto-increment.
                    dtPriceListDetails.Merge(dsPriceList.Tables[0], true, MissingSchemaAction.Ignore);
                    Session["dtPriceListDetails"] = dtPriceListDetails;
                    // The original snapshot is stored as a separate copy of the working list, so
                    // later edits to the working list do not show up when the snapshot is read
                    // back; the audit "old value" therefore reflects the row as first loaded.
                    Session["dtPriceListDetailsOriginal"] = dtPriceListDetails.Copy();
                    // The stored string looks like "PriceListDescription:Retail,Applicability:1.".
                    // Save compares it text-for-text with the current values to decide whether to
                    // write a master update audit entry.
                    oldValue = "PriceListDescription:" + dsPriceList.Tables[0].Rows[0]["PriceListDescription"].ToString() + ",Applicability:" + dsPriceList.Tables[0].Rows[0]["Applicability"].ToString() + ".";
                    ViewState["PriceListMasterOldValue"] = oldValue; 
                    BindGrid();
                    // The transaction-update button appears only when AreaPriceList already
                    // references this price list.
                    query = "select count(*) from AreaPriceList where PriceListID = '" + PriceListID.Replace("'", "''") + "'";
                    count = Convert.ToInt32(genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query));
                    if (count > 0)
                    {
                        btnUpdateTransaction.Visible = true;
                    }
                }
                else
                {
                    // In insert mode no original copy is stored; the working table starts empty,
                    // and BindGrid is not called, so Save stays in its designer state until a row
                    // is added.
                    Session["insertFlag"] = true;
                    Session["dtPriceListDetails"] = dtPriceListDetails;
                    txtDescription.Text = "";
                    btnUpdateTransaction.Visible = false;
                }

            }
        }
        catch (OdbcException odbcExp)
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In Page_Load() Function", odbcExp.ToString());
            lblErrorMsg.Text = "Error While Loading Data.";
        }
    }

    protected void btSaveDetails_Click(object sender, EventArgs e)
    {
        lblErrorMsg.Text = string.Empty;
        try
        {
            dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
            dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];
            dtPriceListDetailsOriginal = (DataTable)Session["dtPriceListDetailsOriginal"];

            DataRow[] dtRow;
            // When editing, the row being edited is excluded from the duplicate-item search. For
            // example, editing row 3 to item 17 while row 5 already holds item 17 returns one row
            // and shows the "Already Exists" message.
            if (btSaveDetails.Text == "Update")
            {
                dtRow = dtPriceListDetails.Select("ItemID='" + hdfItemid.Value + "' AND ID <> '" + txtPriceListDetailsID.Text + "'");
            }
            else
            {
                dtRow = dtPriceListDetails.Select("ItemID='" + hdfItemid.Value + "' ");
            }

            if (txtDescription.Text.Trim() == String.Empty)
            {
                lblErrorMsg.Text = "Please Enter Description.";
            }
            else if (hdfItemid.Value == string.Empty || txtRatePerUnit.Text == string.Empty)
            {
                lblErrorMsg.Text = "Please " + TextBoxWatermarkExtender1.WatermarkText + " and Rate Per Unit.";
            }
            else if (Convert.ToDouble(txtRatePerUnit.Text) <= 0)
            {
                lblErrorMsg.Text = "Rate Per Unit Must be greater than zero";
            }
            else if (dtRow.Length > 0)
            {
                lblErrorMsg.Text = txtItemCode.Text + " Already Exists in below list.";
            }
            else
            {
                if (btSaveDetails.Text == "Add")
                {
                    DataRow dr;
                    dr = dtPriceListDetails.NewRow();
                    // This value is not used when saving; Save writes MaxId as the PriceListID of
                    // every detail row.
                    dr["PriceListID"] = 0;
                    dr["PriceListDescription"] = txtDescription.Text;
                    dr["ItemID"] = hdfItemid.Value;
                    dr["ItemName"] = txtItemCode.Text;
                    dr["RatePerUnit"] = Convert.ToDecimal(txtRatePerUnit.Text);
                    // Adding the row assigns it the next auto-increment ID, which later edit and
                    // delete commands use to find it.
                    dtPriceListDetails.Rows.Add(dr);
                    // An Add entry carries no old value. It is kept even if the row is deleted
                    // again before saving, because delete logs only rows that exist in the
                    // original copy.
                    dtPriceListDetailsChanges.Rows.Add(0, "", "PriceListDescription:" + txtDescription.Text + ",ItemID:" + hdfItemid.Value + ",ItemName:" + txtItemCode.Text + ",Rate Per Unit:" + txtRatePerUnit.Text + ".", "Add");
                }
                else if (btSaveDetails.Text == "Update")
                {
                    // The working row is found by its local ID. The original copy gives the values
                    // as first loaded, so rows added during this session have no original and get
                    // an empty old value.
                    DataRow[] dtArray = dtPriceListDetails.Select("ID='" + txtPriceListDetailsID.Text + "'");
                    DataRow[] dtOrgArray = dtPriceListDetailsOriginal.Select("ID='" + txtPriceListDetailsID.Text + "'");
                    if (dtOrgArray != null && dtOrgArray.Length > 0)
                    {
                        oldValue = "PriceListDescription:" + dtOrgArray[0]["PriceListDescription"] + ",ItemID:" + dtOrgArray[0]["ItemID"] + ",ItemName:" + dtOrgArray[0]["ItemName"] + ",Rate Per Unit:" + dtOrgArray[0]["RatePerUnit"] + ".";
                    }
                    else
                    {
                        oldValue = "";
                    }
                    dtArray[0]["PriceListID"] = 0;
                    dtArray[0]["PriceListDescription"] = txtDescription.Text;
                    dtArray[0]["ItemID"] = hdfItemid.Value;
                    dtArray[0]["ItemName"] = txtItemCode.Text;
                    dtArray[0]["RatePerUnit"] = Convert.ToDecimal(txtRatePerUnit.Text);
                    // AcceptChanges only settles row states in memory; nothing reaches the
                    // database until Save.
                    dtPriceListDetails.AcceptChanges();
                    newValue = "PriceListDescription:" + txtDescription.Text + ",ItemID:" + hdfItemid.Value + ",ItemName:" + txtItemCode.Text + ",Rate Per Unit:" + txtRatePerUnit.Text + ".";
                    // The comparison is plain text. If a stored rate prints as 12.50 and the user
                    // enters 12.5, the strings differ and an Update entry is logged even though
                    // the amount is the same.
                    if (oldValue != newValue)
                    {
                        dtPriceListDetailsChanges.Rows.Add(0, oldValue, newValue, "Update");
                    }
                }
                Session["dtPriceListDetails"] = dtPriceListDetails;
                Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;
                // Rebinding reads the table back from Session, so the Session writes above must
                // come first.
                BindGrid();
                ClearData();
            }
        }
        catch (OdbcException odbcExp)
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In btSaveDetails_Click() Function", odbcExp.ToString());
            lblErrorMsg.Text = "Error While Adding/Updating Price List details.";
        }
    }

    protected void btnCancelDetails_Click(object sender, EventArgs e)
    {
        // Only the entry form is reset to Add mode; edits already made to the Session tables
        // remain.
        ClearData();
    }
    protected void dgPriceListDetails_ItemCommand(object source, DataGridCommandEventArgs e)
    {
        // The flag is read from Session because this field resets on every request.
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);
        if (e.CommandName == "Delete")
        {
            dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
            dtPriceListDetailsOriginal = (DataTable)Session["dtPriceListDetailsOriginal"];
            dtPriceListDetailsDelete = (DataTable)Session["dtPriceListDetailsDelete"];
            dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];
            // Cells[1] holds the local ID, so the grid's column order must keep it in that
            // position.
            DataRow[] dtArray = dtPriceListDetails.Select("ID='" + e.Item.Cells[1].Text + "'");
            // For a saved list, a row that exists in the original copy is queued for the
            // transaction-table procedure and logged as a Delete. A row added in this session is
            // simply removed.
            if (!insertFlag)
            {
                DataRow[] dtOrigArray = dtPriceListDetailsOriginal.Select("ID='" + e.Item.Cells[1].Text + "'");
                if (dtOrigArray != null && dtOrigArray.Length > 0)
                {
                    oldValue = "PriceListDescription:" + dtOrigArray[0]["PriceListDescription"] + ",ItemID:" + dtOrigArray[0]["ItemID"] + ",ItemName:" + dtOrigArray[0]["ItemName"] + ",Rate Per Unit:" + dtOrigArray[0]["RatePerUnit"] + ".";
                    dtPriceListDetailsDelete.Rows.Add(Convert.ToInt32(dtOrigArray[0]["PriceListID"].ToString()), dtOrigArray[0]["PriceListDescription"], dtOrigArray[0]["ItemID"], dtOrigArray[0]["ItemName"], Convert.ToDecimal(dtOrigArray[0]["RatePerUnit"]));
                    dtPriceListDetailsChanges.Rows.Add(0, oldValue, "", "Delete");
                }
            }
            dtPriceListDetails.Rows.Remove(dtArray[0]);
            dtPriceListDetails.AcceptChanges();
            Session["dtPriceListDetails"] = dtPriceListDetails;
            Session["dtPriceListDetailsDelete"] = dtPriceListDetailsDelete;
            Session["dtPriceListDetailsChanges"] = dtPriceListDetailsChanges;
            BindGrid();
        }
        else if (e.CommandName == "Update")
        {

            // Switching the button to "Update" makes the next btSaveDetails click edit this row.
            // The cell indices 1, 3, 4 and 5 must match the ID, ItemID, ItemName and RatePerUnit
            // columns.
            btSaveDetails.Text = "Update";
            txtPriceListDetailsID.Text = e.Item.Cells[1].Text;
            hdfItemid.Value = e.Item.Cells[3].Text;
            txtItemCode.Text = e.Item.Cells[4].Text;
            txtRatePerUnit.Text = e.Item.Cells[5].Text;
        }
    }


    protected void dgPriceListDetails_PageIndexChanged(Object source, DataGridPageChangedEventArgs e)
    {
        dgPriceListDetails.CurrentPageIndex = e.NewPageIndex;
        // Paging rebinds from Session, so pending unsaved edits stay visible on every page.
        BindGrid();
    }

    protected void btnSave_Click(object sender, EventArgs e)
    { 
        insertFlag = Convert.ToBoolean(Session["insertFlag"]);
        lblErrorMsg.Text = string.Empty;               
        OdbcTransaction myTrans = null;
        OdbcConnection myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        OdbcCommand myCommand = new OdbcCommand();
        // The description must be unique among price lists. When an ID is present, that list's own
        // row is excluded, so keeping an existing list's description is allowed. The count runs
        // before the empty-description check.
        query = "select count(*) from PriceListMaster where PriceListDescription ='" + txtDescription.Text.Replace("'", "''") + "' ";
        if (PriceListID != "")
        {
            query = query + " and Id <> '" + PriceListID.Replace("'", "''") + "'";
        }
        string exist = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
        if (txtDescription.Text.Trim() == String.Empty)
        {
            lblErrorMsg.Text = "Please Enter Description.";
        }
        else if (exist != "" && Convert.ToInt32(exist) > 0)
        {
            lblErrorMsg.Text = "Description Already Exists.";
        }        
        else if (insertFlag)
        {            
            try
            {   
                dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
                dtPriceListDetailsChanges = (DataTable)Session["dtPriceListDetailsChanges"];

                // Both values are read before the transaction opens, and the GetIntID results are
                // written directly as the new master's ID and Sequence.
                query = "select MAX(ID) from PriceListMaster";
                MaxId = genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query,false);
                query = "select MAX(Sequence) ID from PriceListMaster";
                MaxSequence =genObj.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], query,false);
                myConnection.Open();
                myCommand.Connection = myConnection;
                myTrans = myConnection.BeginTransaction();
                // ODBC binds ? markers by position, not by name, so the AddWithValue order (ID,
                // description, applicability, sequence) must match the table's column order.
                query = "Insert into PriceListMaster values(?,?,?,?)";
                myCommand.Transaction = myTrans;
                myCommand.CommandText = query;
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("@ID", MaxId);
                myCommand.Parameters.AddWithValue("@PriceListDescription", txtDescription.Text.Trim());
                myCommand.Parameters.AddWithValue("@Applicability", ddlApplicability.SelectedValue);
                myCommand.Parameters.AddWithValue("@Sequence", MaxSequence);
                // A CommandTimeout of zero means the command waits with no time limit.
                myCommand.CommandTimeout = 0;
                myCommand.ExecuteNonQuery();

                // This master audit entry is requested before the details are inserted and the
                // transaction commits, while the detail entries below are written only after
                // Commit.
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Master Insert - PriceListId:" + MaxId + ",PriceListDescription : " + txtDescription.Text.Trim() + ",Applicability: " + ddlApplicability.SelectedValue + ",Sequence : " + MaxSequence + " ", System.DateTime.Now.ToString(@"MM/dd/yyyy HH:mm:ss"));

                // Every working row becomes a detail row under the new MaxId; the PriceListID
                // column held in the rows is not used.
                for (int i = 0; i < dtPriceListDetails.Rows.Count; i++)
                {
                    query = "Insert into PriceListDetails values(?,?,?)";
                    myCommand.Transaction = myTrans;
                    myCommand.CommandText = query;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("@PriceListID", MaxId);
                    myCommand.Parameters.AddWithValue("@ItemID", dtPriceListDetails.Rows[i]["ItemID"].ToString());
                    myCommand.Parameters.AddWithValue("@RatePerUnit", dtPriceListDetails.Rows[i]["RatePerUnit"]);
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();
                }

                // The master and all detail inserts commit together; an ODBC error before this
                // point rolls all of them back in the catch below.
                myTrans.Commit();
                myConnection.Close();

                // In insert mode each logged change is written with its action and new value only,
                // one audit entry per change row.
                for (int j = 0; j < dtPriceListDetailsChanges.Rows.Count; j++)
                {
                    newValue = dtPriceListDetailsChanges.Rows[j]["Action"].ToString() + ",New value:" + dtPriceListDetailsChanges.Rows[j]["NewValue"].ToString();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Insert For PriceListId : " + MaxId + " - " + newValue, System.DateTime.Now.ToString(@"MM/dd/yyyy HH:mm:ss"));
                }
            }
            catch (OdbcException odbcExp)
            {
                if (myTrans != null)
                {
                    myTrans.Rollback();
                }
                exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Insert ", odbcExp.ToString());                
                lblErrorMsg.Text = "Error While Inserting Data.";
            }
            finally
            {
                // Success is judged only by an empty error label, which is cleared at the start of
                // this handler. The scripts click btSearch in the opener window and then close
                // this window.
                if (lblErrorMsg.Text == "")
                {                    
                    Response.Write("<script language='javascript' type='text/javascript'> " +
                    "{window.opener.document.getElementById('btSearch').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> " +
                        "{ self.window.close(); }</script>");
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
                // MaxId is the ID stored on first load; it comes from the loaded rows, which were
                // selected by the query-string ID.
                MaxId = Convert.ToInt32(Session["MaxId"]);
                myConnection.Open();
                myCommand.Connection = myConnection;
                myTrans = myConnection.BeginTransaction();
                query = "update PriceListMaster set PriceListDescription = ?,Applicability = ? where ID = ?";
                myCommand.Transaction = myTrans;
                myCommand.CommandText = query;
                myCommand.Parameters.Clear();
                myCommand.Parameters.AddWithValue("@PriceListDescription", txtDescription.Text);
                myCommand.Parameters.AddWithValue("@Applicability", ddlApplicability.SelectedValue);
                myCommand.Parameters.AddWithValue("@ID", MaxId);
                myCommand.CommandTimeout = 0;
                myCommand.ExecuteNonQuery();
                // The master audit entry is written only when the description or applicability
                // text differs from the ViewState copy taken on first load.
                newValue = "PriceListDescription:" + txtDescription.Text + ",Applicability:" + ddlApplicability.SelectedValue + ".";
                oldValue = (string)ViewState["PriceListMasterOldValue"];
                if (newValue != oldValue)
                {
                    newValue = "Old value:"+oldValue+",New value:"+newValue;
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Update For PriceListId : " + MaxId + " - " + newValue , System.DateTime.Now.ToString(@"MM/dd/yyyy HH:mm:ss"));

                }
                // Details are replaced rather than updated. All rows for the list are deleted and
                // the whole working table is reinserted in the same transaction, so removed rows
                // disappear, edited rows take their new values, and a failure rolls everything
                // back.
                query = "delete PriceListDetails where PriceListID = " + MaxId;
                myCommand.Transaction = myTrans;
                myCommand.CommandText = query;
                myCommand.Parameters.Clear();
                myCommand.CommandTimeout = 0;
                myCommand.ExecuteNonQuery();

                for (int i = 0; i < dtPriceListDetails.Rows.Count; i++)
                {
                    query = "Insert into PriceListDetails values(?,?,?)";
                    myCommand.Transaction = myTrans;
                    myCommand.CommandText = query;
                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("@PriceListID", MaxId);
                    myCommand.Parameters.AddWithValue("@ItemID", dtPriceListDetails.Rows[i]["ItemID"].ToString());
                    myCommand.Parameters.AddWithValue("@RatePerUnit", dtPriceListDetails.Rows[i]["RatePerUnit"]);
                    myCommand.CommandTimeout = 0;
                    myCommand.ExecuteNonQuery();

                }
                
                myTrans.Commit();
                myConnection.Close();

                // Change rows are written after the commit in the order they were recorded, each
                // with its action, old value and new value.
                for (int j = 0; j < dtPriceListDetailsChanges.Rows.Count; j++)
                {
                    newValue = dtPriceListDetailsChanges.Rows[j]["Action"].ToString() + ",Old value:" + dtPriceListDetailsChanges.Rows[j]["OldValue"].ToString() + ",New value:" + dtPriceListDetailsChanges.Rows[j]["NewValue"].ToString();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details Update For PriceListId : " + MaxId + " - " + newValue, System.DateTime.Now.ToString(@"MM/dd/yyyy HH:mm:ss"));
                }
                // Each removed item goes through the stored procedure after the commit, outside
                // the transaction. A failure here does not undo the save, but the resulting error
                // text keeps the window open.
                if (dtPriceListDetailsDelete.Rows.Count > 0)
                {
                    lblMessage.Text = string.Empty;
                    for (int i = 0; i < dtPriceListDetailsDelete.Rows.Count; i++)
                    {
                        query = "exec prUpdateTransactionTableForPriceList '2','0','" + dtPriceListDetailsDelete.Rows[i]["ItemID"].ToString().Replace("'", "''") + "'";
                        DataSet dsTransact = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], String.Empty, query);
                        // A first cell of "0" counts as failure, and the code assumes the result
                        // has at least one row. Failures build one message; for example, items A
                        // and B failing gives "Error While Updating Transaction table for <label>
                        // A ,B ".
                        if (dsTransact != null && dsTransact.Tables[0].Rows[0][0].ToString() == "0")
                        {
                            exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list Update for deleted item " + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + ",transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
                            if (lblErrorMsg.Text == string.Empty)
                            {
                                lblErrorMsg.Text = "Error While Updating Transaction table for " + lblDetailsItem.Text + " " + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + " ";
                            }
                            else
                            {
                                lblErrorMsg.Text = lblErrorMsg.Text + "," + dtPriceListDetailsDelete.Rows[i]["ItemName"].ToString() + " ";
                            }
                        }
                        else
                        {
                            // This text is set again after each successful item, even when other
                            // items in the loop failed.
                            lblMessage.Text = "Transaction tables updated successfully.";
                        }
                    }
                }
                
            }
            catch (OdbcException odbcExp)
            {
                if (myTrans != null)
                {
                    myTrans.Rollback();
                }
                exp.WriteToLog("PriceListDetails.aspx.cs:In btnSave_Click() Function:Update ", odbcExp.ToString());

                lblErrorMsg.Text = "Error While Updating Data.";
            }
            finally
            {
                if (lblErrorMsg.Text== "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> " +
                    "{window.opener.document.getElementById('btSearch').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> " +
                        "{ self.window.close(); }</script>");
                }
            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // The window closes without saving; the Session tables are left as they are.
        Close();
    }

    private void BindGrid()
    {
        dtPriceListDetails = (DataTable)Session["dtPriceListDetails"];
        dgPriceListDetails.DataSource = dtPriceListDetails;
        dgPriceListDetails.DataBind();

        // Save is enabled only while the working table has rows, so a list with no items cannot be
        // saved through this button.
        btnSave.Enabled = true;

        if (dtPriceListDetails == null || dtPriceListDetails.Rows.Count == 0)
        {
            btnSave.Enabled = false;
        }
    }

    private void ClearData()
    {
        // Resetting the button text to "Add" makes the next btSaveDetails click insert a new row
        // rather than edit one.
        btSaveDetails.Text = "Add";
        txtPriceListDetailsID.Text = string.Empty;
        hdfItemid.Value = string.Empty;
        txtItemCode.Text = string.Empty;
        txtRatePerUnit.Text = string.Empty;
        lblErrorMsg.Text = String.Empty;
    }

    private void Close()
    {
        // Response.Write places the script ahead of the rendered page, so the browser closes the
        // window as the response loads.
        string closeScript = "<SCRIPT language=javascript>window.close();</SCRIPT>";
        Response.Write(closeScript);
    }


    protected void btnUpdateTransaction_Click(object sender, EventArgs e)
    {
        lblMessage.Text = string.Empty;
        // Mode '1' runs the procedure for the whole price list with an empty item argument, unlike
        // the per-item mode '2' call made after a save.
        query = "exec prUpdateTransactionTableForPriceList '1','" + PriceListID.Replace("'", "''") + "',''";
        DataSet dsTransact = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], String.Empty, query);
        // As with the per-item call, a first cell of "0" means the procedure failed; the audit
        // entry is written only on success and uses the query-string ID.
        if (dsTransact != null && dsTransact.Tables[0].Rows[0][0].ToString() == "0")
        {
            exp.WriteToLog("PriceListDetails.aspx.cs:In btnUpdateTransaction_Click Function:Update ", "Error in procedure prUpdateTransactionTableForPriceList while price list Update,transaction aborted.Query :" + query + ".Please check ERRORLOG table for more details.");
            lblErrorMsg.Text = "Error While Updating Transaction table.";
        }
        else
        {
            lblMessage.Text = "Transaction tables updated successfully.";
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Details - Updated transaction table for PriceListID : " + Request.QueryString["ID"].ToString() + ".", System.DateTime.Now.ToString(@"MM/dd/yyyy HH:mm:ss"));
            
        }

    }
}
