/*
 * Lets a user pick a client (when the IsMultiClient setting is on), a tracker table and a
 * classification group, then shows that group's subgroups in a list box, lets the user reorder
 * them and saves the order. The choices cascade: ddlClient fills ddlApplicableFor and
 * ddlClassification, ddlApplicableFor refills ddlClassification, and ddlClassification fills
 * lstClassification. That list comes either from a saved order in ClassificationSequence or,
 * alphabetically, from SUBGROUPMASTER. Saving goes through UpdateFinal, which rewrites the
 * ClassificationSequence rows and then calls UpdatePostedTable to write an ordered text value into
 * sequence columns of the posted tables, all in one ODBC transaction. State that must survive
 * postbacks lives in the controls and in ViewState["isMultiClient"]; the excluded-group settings
 * are read again on every request.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class ClientwiseClassificationSequence : System.Web.UI.Page
{
    /// <summary>
    /// Read once per page instance, though Page_Load and the handlers mostly read the same
    /// "ConnectionString" key from AppSettings again directly.
    /// </summary>
    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// objGen supplies ReturnScaler and ExecuteSQL for single statements outside the save
    /// transaction; ExecuteSQL returns a DataSet, and binding a DataSet to a list control uses its
    /// first table.
    /// </summary>
    GenClass objGen = new GenClass();
    /// <summary>
    /// Move only serves the up and down buttons, which reorder lstClassification in place.
    /// </summary>
    Report Move = new Report();
    /// <summary>
    /// exp.WriteToLog receives a location text and an exception message from the catch blocks here.
    /// </summary>
    Export exp = new Export();
    string strGetReturnValue = string.Empty;
    /// <summary>
    /// A page object lives for one request only, so this field starts false on every postback; each
    /// handler reloads it from ViewState["isMultiClient"] before using it.
    /// </summary>
    bool isMultiClient;
    /// <summary>
    /// Shared scratch text for built SQL; UpdatePostedTable's error log writes whatever it holds at
    /// the time of failure.
    /// </summary>
    string strQuery = string.Empty;
    /// <summary>
    /// Each of these three settings is spliced raw inside "not in( ... )", so its Name must already
    /// be valid contents for an SQL IN list; an empty value means no exclusion.
    /// </summary>
    string strNotApplicableItemGroup = string.Empty;
    string strNotApplicableCustomerGroup = string.Empty;
    string strNotApplicableDistributorGroup = string.Empty;
    DataTable dtReturn = new DataTable();

    /// <summary>
    /// Protected control fields are wired by ASP.NET to the page's controls with the same IDs.
    /// </summary>
    protected Label lblName;
    protected DropDownList ddlClient;
    protected HtmlTableRow trMultiClientRow;
    protected Label Label1;
    protected DropDownList ddlApplicableFor;
    protected Label lblClassification;
    protected DropDownList ddlClassification;
    protected Label lblAreaList;
    protected ListBox lstClassification;
    protected Button btnRowsUP;
    protected Button btnRowDown;
    protected Label LblArrengeAt;
    protected TextBox txtArrengeAT;
    protected HtmlTableRow UpdateOrderByIndex;
    protected Label lblSuccess;
    protected Button btnUpdate;
    protected Button btnUpdateOrder;
    protected Button btnReset;
    protected Label lblErrorMessage;
    protected HtmlForm form1;
    
    protected void Page_Load(object sender, EventArgs e)
    {
        
        // These settings are read on every request, postbacks included, because the selection
        // handlers build filters from the fields and fields do not survive between requests.
        strQuery = "select Name from settings  where ID='NotApplicableItemGroup'";
        strNotApplicableItemGroup = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        strQuery = "select Name from settings  where ID='NotApplicableCustomerGroup'";
        strNotApplicableCustomerGroup = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);

        strQuery = "select Name from settings  where ID='NotApplicableDistributorGroup'";
        strNotApplicableDistributorGroup = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        if (!IsPostBack)
        {
            

            try
            {

                // The position entry row starts hidden; btnUpdateOrder_Click shows it and
                // UpdateFinal hides it again.
                UpdateOrderByIndex.Visible = false;
                // False is stored first so every handler reads false when the IsMultiClient
                // setting is empty; text that is not a boolean makes Convert.ToBoolean throw,
                // which jumps to the catch and skips the rest of this setup.
                ViewState["isMultiClient"] = false;
                strGetReturnValue = objGen.ReturnScaler(strConnectionString, "Select Name from Settings where ID='IsMultiClient'");
                if (!string.IsNullOrEmpty(strGetReturnValue))
                {
                    isMultiClient = Convert.ToBoolean(strGetReturnValue);
                    ViewState["isMultiClient"] = isMultiClient;
                }
                if (isMultiClient)
                {
                    // In multi-client mode ddlApplicableFor holds only its placeholder until a
                    // client is chosen and ddlClient_SelectedIndexChanged fills it.
                    trMultiClientRow.Visible = true;

                    strQuery = " select distinct ClientID as ID , Client as Name  from ClientMAster  where ClientID<>'' ";
                    ddlClient.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    
                    ddlClient.DataTextField = "Name";
                    ddlClient.DataValueField = "ID";
                    ddlClient.DataBind();
                    // Index 0 is a placeholder; the handlers treat SelectedIndex 0 as no client
                    // chosen.
                    ddlClient.Items.Insert(0, "Select Client ");
                    ddlApplicableFor.Items.Clear();
                    ddlApplicableFor.Items.Insert(0, "Select Applicable For");
                }
                else
                {
                    trMultiClientRow.Visible = false;
                }

                // ResetAll selects index 0 of this dropdown, so the placeholder must exist there.
                ddlClassification.Items.Insert(0, "Select Classification ");
            }
            catch (Exception ex)
            {
                exp.WriteToLog("in  ClientwiseClassificationSequence.aspx  if(!IsPostBack)() event ", ex.Message);
            }
        }

    }

    protected void btnAddNewRecord_Click(object sender, EventArgs e)
    {
        

    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {

        try
        {
            // Every exit of this method shows one message: success, save error, empty list or
            // missing client.
            bool bIsSuccess = false;
            lblErrorMessage.Text = "";
            lblSuccess.Text = "";
            bool bIsAllowedtoUpdate = true;
            // A real client is required in multi-client mode because UpdateFinal deletes and
            // inserts ClassificationSequence rows by the selected client ID.
            isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);

            if (isMultiClient)
            {
                if (ddlClient.SelectedIndex != 0)
                {
                    bIsAllowedtoUpdate = true;

                }
                else
                {
                    bIsAllowedtoUpdate = false;

                }
            }
            else
            {
                bIsAllowedtoUpdate = true;
            }

            if (bIsAllowedtoUpdate)
            {
                // An empty list is refused because UpdateFinal only sends its DELETE together with
                // the first INSERT, so with no items nothing would be cleared.
                if (lstClassification.Items.Count > 0)
                {
                    // UpdateFinal has already rolled back and logged when it returns false; the
                    // cause is only in the log.
                    bIsSuccess = UpdateFinal();
                    if (bIsSuccess)
                    {
                        lblSuccess.ForeColor = System.Drawing.Color.Green;
                        lblSuccess.Text = "Records updated successFully ";
                    }
                    else
                    {
                        lblErrorMessage.Text = "Error while updating records,please check log.";
                    }
                }
                else
                {
                    lblErrorMessage.Text = "Please select Classification";
                }
            }
            else
            {
                lblErrorMessage.Text = "Please select Client";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("in  ClientwiseClassificationSequence.aspx  btnUpdate_Click() event ", ex.Message);
        }


    }
    public void btnReset_Click(object sender, EventArgs e)
    {
        


        // Reset only changes what the page shows; saved sequences and posted columns stay as they
        // are.
        ResetAll();
    }

    protected void ddlClient_SelectedIndexChanged(object sender, EventArgs e)
    {

        try
        {
            // The client ID is escaped because it is spliced into quoted literals in both queries
            // below.
            string ClientID = EscapeSql(ddlClient.SelectedItem.Value);

            // ddlApplicableFor lists each distinct tracker table name for this client, with the
            // name as both text and value.
            strQuery = "select distinct TableName as Id,TableName as Name from tracker where clientid='" + ClientID +
                       "' order by TableName";

            ddlApplicableFor.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            ddlApplicableFor.DataTextField = "Name";
            ddlApplicableFor.DataValueField = "Name";
            ddlApplicableFor.DataBind();
            ddlApplicableFor.Items.Insert(0, "Select Applicable For ");
            // Any list loaded before belongs to the previous client, so it is cleared.
            lstClassification.Items.Clear();

            lblErrorMessage.Text = "";
            lblSuccess.Text = "";

            isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);
           
            // Offered classifications are the columns of this client's trackers whose name equals
            // a SubgroupMaster group ID, minus the excluded item and customer groups; the
            // distributor exclusion is applied only once a table is chosen in ddlApplicableFor.
            strQuery = @"select  distinct TrackerColumns.ColumnName as Name from TrackerColumns,subgroupmaster
                     where TrackerID in(select ID from Tracker where ClientID='" + ClientID + @"') and  TrackerColumns.ColumnName=subgroupmaster.GroupId ";

            if (!string.IsNullOrEmpty(strNotApplicableItemGroup))
            {
                strQuery = strQuery + " and subgroupmaster.GroupID not in( " + strNotApplicableItemGroup + ")";
            }
            if (!string.IsNullOrEmpty(strNotApplicableCustomerGroup))
            {
                strQuery = strQuery + " and  subgroupmaster.GroupID not in( " + strNotApplicableCustomerGroup + ")";
            }

            // Rebinding drops the earlier classification choice, so the user has to pick one
            // again.
            ddlClassification.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
            ddlClassification.DataTextField = "Name";
            ddlClassification.DataValueField = "Name";
            ddlClassification.DataBind();
            ddlClassification.Items.Insert(0, "Select Classification ");
        }
        catch (Exception ex)
        {

            exp.WriteToLog("in  ClientwiseClassificationSequence.aspx  ddlClient_SelectedIndexChanged() event ", ex.Message);
        }


    }

    protected void ddlApplicableFor_SelectedIndexChanged(object sender, EventArgs e)
    {

        // The previous classification's items no longer apply once the table changes.
        lstClassification.Items.Clear();
        strQuery = string.Empty;
        String clientid = string.Empty;
        // clientid stays empty with no client selected; only the multi-client query below uses it.
        if (ddlClient.SelectedIndex > 0)
        {
            clientid = ddlClient.SelectedItem.Value;
        }
        // ToString on a ListItem gives its text; for the data-bound items text and value are the
        // same table name.
        string TableName = ddlApplicableFor.SelectedItem.ToString();

        isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);
        // In single-client mode only the table names pcustomer, pitem and pdistributor (any case)
        // map to GroupApplicability's CUSTOMER, ITEM and DISTRIBUTOR groups; any other name leaves
        // strQuery empty. The += and = forms act alike because strQuery was just reset.
        if (!isMultiClient)
        {
            if (TableName.ToLower() == "pcustomer")
            {
                strQuery += @" select  distinct  SubgroupMaster.GroupId as Name from SubgroupMaster where GroupId in(select Distinct GroupID from GroupApplicability 
                                       where Applicable ='CUSTOMER' )";
            }
            if (TableName.ToLower() == "pitem")
            {
                strQuery = @"select  distinct  SubgroupMaster.GroupId as Name  from SubgroupMaster where GroupId in(select Distinct GroupID from GroupApplicability 
                               where Applicable ='ITEM' )";
            }
            if (TableName.ToLower() == "pdistributor")
            {
                strQuery += @"select  distinct  SubgroupMaster.GroupId as Name from SubgroupMaster where GroupId in(select Distinct GroupID from GroupApplicability
                                        where Applicable ='DISTRIBUTOR')";
            }
        }
        else if (isMultiClient)
        {
            // Multi-client mode narrows the ddlClient_SelectedIndexChanged query to one table:
            // this client's tracker columns for the chosen table that match a SubgroupMaster group
            // ID.
            strQuery = @"select  distinct TrackerColumns.ColumnName as Name from TrackerColumns,subgroupmaster,tracker 
                                        where TrackerID=Tracker.Id and  ClientID='" + EscapeSql(clientid) +
                       @"' and  TrackerColumns.ColumnName=subgroupmaster.GroupId and tracker.tablename='" +
                       EscapeSql(TableName) + "' ";
        }

        // Only the exclusion list that matches the chosen table is appended; for example choosing
        // PItem appends the item list. Both query forms have SubgroupMaster in their FROM, so the
        // subgroupmaster.GroupID filter is valid for either.
        if (TableName.ToLower() == "pitem" && (!string.IsNullOrEmpty(strNotApplicableItemGroup)))
        {
            strQuery = strQuery + " and subgroupmaster.GroupID not in( " + strNotApplicableItemGroup + ")";
        }
        if (TableName.ToLower() == "pcustomer" && (!string.IsNullOrEmpty(strNotApplicableCustomerGroup)))
        {
            strQuery = strQuery + " and  subgroupmaster.GroupID not in( " + strNotApplicableCustomerGroup + ")";
        }
        if (TableName.ToLower() == "pdistributor" && (!string.IsNullOrEmpty(strNotApplicableDistributorGroup)))
        {
            strQuery = strQuery + " and subgroupmaster.GroupID not in( " + strNotApplicableDistributorGroup + ")";
        }
        ddlClassification.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
        ddlClassification.DataTextField = "Name";
        ddlClassification.DataValueField = "Name";
        ddlClassification.DataBind();
        ddlClassification.Items.Insert(0, "Select Classification ");

    }
    protected void ddlClassification_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The position entry belongs to the previous list, so it stays hidden until
            // btnUpdateOrder is clicked again.
            UpdateOrderByIndex.Visible = false;
            DataSet dtRecord = new DataSet();
            lstClassification.Items.Clear();
            lblErrorMessage.Text = "";
            lblSuccess.Text = "";
            bool bIsAllowedtoProceed = true;
            int iCount = 0;

            isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);
            if (isMultiClient)
            {
                // Without a client in multi-client mode nothing is loaded and the message below is
                // shown instead.
                if (ddlClient.SelectedIndex == 0)
                {

                    bIsAllowedtoProceed = false;
                }
            }
            if (bIsAllowedtoProceed)
            {
                // This value is the classification's group ID, the filter for
                // ClassificationSequence.Classification and for SUBGROUPMASTER.GroupID.
                string TableName = EscapeSql(ddlClassification.SelectedItem.Value);
                // The count decides the source of the list: any saved row for this classification
                // and client (or with a null client in single-client mode) means a saved order
                // exists.
                strQuery = "select count(*) from ClassificationSequence " +
                                   " where Classification='" + TableName + "'";
                if (isMultiClient)
                {
                    if (ddlClient.SelectedIndex > 0)
                    {
                        strQuery = strQuery + " and  ClientID='" + EscapeSql(ddlClient.SelectedItem.Value) + "'";


                    }
                }
                else
                {
                    // Single-client rows are stored with a null ClientID, matching the insert in
                    // UpdateFinal.
                    strQuery += " and ClientID is null ";

                }
                // A separate connection runs just this one scalar query and is closed after it.
                OdbcConnection TOdbcConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                TOdbcConnection.Open();
                OdbcCommand cmd = new OdbcCommand(strQuery, TOdbcConnection);
                object countResult = cmd.ExecuteScalar();

                // A null or DBNull result leaves iCount at 0, which selects the alphabetical list.
                if (countResult != null && countResult != DBNull.Value)
                {
                    iCount = Convert.ToInt32(countResult.ToString());
                }

                cmd.Dispose();
                TOdbcConnection.Close();



                if (iCount > 0)
                {
                    // Saved order: subgroup names joined on ClassificationID and sorted by
                    // Sequence, so the list shows what UpdateFinal last stored.
                    strQuery = @"select SUBGROUPMASTER.name as name ,ClassificationSequence.ClassificationID  as id from ClassificationSequence,SUBGROUPMASTER  
                         where ClassificationSequence.ClassificationID=SUBGROUPMASTER.ID and ClassificationSequence.Classification='" + TableName + "' ";

                    if (isMultiClient)
                    {
                        if (ddlClient.SelectedIndex > 0)
                        {
                            strQuery = strQuery + " and ClassificationSequence.ClientID='" + EscapeSql(ddlClient.SelectedItem.Value) + "'";


                        }
                    }
                    else
                    {
                        strQuery += " and ClientID is null ";

                    }
                    strQuery += " order by Sequence";
                }
                else
                {
                    // No saved order: every subgroup of the group in name order, as a starting
                    // order the user can rearrange.
                    strQuery = "select ID,Name from SUBGROUPMASTER where GroupID='" + TableName + "' order by Name ";
                }
                dtRecord = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // In both cases the list values are SUBGROUPMASTER IDs, which UpdateFinal stores
                // as ClassificationID.
                if (dtRecord.Tables.Count > 0)
                {
                    lstClassification.DataSource = dtRecord.Tables[0];

                    lstClassification.DataTextField = "Name";
                    lstClassification.DataValueField = "ID";
                    lstClassification.DataBind();

                    // Moving an item to a typed position needs at least two items, so
                    // btnUpdateOrder is enabled only then.
                    if (lstClassification.Items.Count > 1)

                    {
                        btnUpdateOrder.Enabled = true;

                    }
                    else
                    {
                        btnUpdateOrder.Enabled = false;
                    }
                }

            }
            else
            {
                lblErrorMessage.Text = "Please select Value for Client ";
            }


        }
        catch (Exception ex)
        {

            exp.WriteToLog("in  ClientwiseClassificationSequence.aspx ddlClassification_SelectedIndexChanged() event ", ex.Message);
        }



    }
    protected void btnRowDown_Click(object sender, EventArgs e)
    {

        // The down button passes false and the up button passes true; nothing in these two
        // handlers writes to the database, as the order is stored only by btnUpdate or btnGo.
        Move.reorderList(lstClassification, false);
    }
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {

        Move.reorderList(lstClassification, true);
    }
    protected void btnUpdateOrder_Click(object sender, EventArgs e)
    {
        // Reveals the row with txtArrengeAT and clears messages from earlier actions.
        UpdateOrderByIndex.Visible = true;
        lblErrorMessage.Text = "";
        lblSuccess.Text = "";

    }
    /// <summary>
    /// Moves the selected list item to the 1-based position typed in txtArrengeAT and saves the new
    /// order at once through UpdateFinal.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {

        int iEnterinTxttoarrenge;
        // The text must parse as an int; the parsed value is the target position counted from 1.
        if (txtArrengeAT.Text.Length > 0 && int.TryParse(txtArrengeAT.Text, out iEnterinTxttoarrenge))
        {
            lblErrorMessage.Text = "";
            lblSuccess.Text = "";
            isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);

            // Read before the placeholder is inserted below, so this index is still 0-based.
            int iSelectedToarrenge = lstClassification.SelectedIndex;
            int iTotalCount = lstClassification.Items.Count;

            DataTable dt = new DataTable();
            dt.Columns.Add("ID", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.AcceptChanges();
            if (lstClassification.SelectedIndex >= 0)
            {
                lblErrorMessage.Text = "";
                lblSuccess.Text = "";

                // A blank placeholder at index 0 makes list indexes equal 1-based positions, and
                // the selected index is shifted by one on the next line to match.
                lstClassification.Items.Insert(0, new ListItem("", ""));
                iSelectedToarrenge = iSelectedToarrenge + 1; // When Select zero Item at zero Index 
                iTotalCount = lstClassification.Items.Count;
                // Valid targets run from 1 to the number of real items; iTotalCount now counts the
                // placeholder too, so "less than iTotalCount" means at most the real item count.
                if (Convert.ToInt32(txtArrengeAT.Text) > 0)
                {
                    if (Convert.ToInt32(txtArrengeAT.Text) < iTotalCount)
                    {
                        // Example: items A,B,C,D with B selected and 4 typed become
                        // [blank,A,B,C,D] with iSelectedToarrenge 2; the loop writes A, skips B's
                        // slot, writes C, then at slot 4 writes D and B, giving A,C,D,B. Moving D
                        // to 1 writes D and A at slot 1, then B and C, and skips slot 4: D,A,B,C.
                        for (int iCounter = 1; iCounter < lstClassification.Items.Count; iCounter++)
                        {
                            // Skips the placeholder and the selected item's original slot, unless that
                            // slot is also the target, so each real item is written exactly once.
                            if (lstClassification.Items[iCounter].Value != "" && ((iCounter) != (iSelectedToarrenge) || iCounter == iEnterinTxttoarrenge))
                            {
                                // The plain copy covers every slot that is not the target, and
                                // also the target when it is the selected item's own slot, which
                                // leaves the order unchanged.
                                if (iCounter != iEnterinTxttoarrenge || iCounter == iSelectedToarrenge)
                                {
                                    DataRow drnewReportRow;
                                    drnewReportRow = dt.NewRow();
                                    drnewReportRow["ID"] = lstClassification.Items[iCounter].Value;
                                    drnewReportRow["Name"] = lstClassification.Items[iCounter].Text;
                                    dt.Rows.Add(drnewReportRow);
                                    dt.AcceptChanges();

                                }
                                else if (iCounter > iSelectedToarrenge)
                                {
                                    // Moving down: the item at the target slot is written first
                                    // and the moved item after it, so the moved item ends up at
                                    // the target position.
                                    DataRow drnewReportRow;
                                    drnewReportRow = dt.NewRow();
                                    drnewReportRow["ID"] = lstClassification.Items[iCounter].Value;
                                    drnewReportRow["Name"] = lstClassification.Items[iCounter].Text;
                                    dt.Rows.Add(drnewReportRow);
                                    dt.AcceptChanges();

                                    DataRow drnewReportRow1;
                                    drnewReportRow1 = dt.NewRow();
                                    drnewReportRow1["ID"] = lstClassification.Items[iSelectedToarrenge].Value;
                                    drnewReportRow1["Name"] = lstClassification.Items[iSelectedToarrenge].Text;
                                    dt.Rows.Add(drnewReportRow1);
                                    dt.AcceptChanges();

                                }
                                else
                                {
                                    // Moving up: the moved item is written before the item at the
                                    // target slot, pushing that item and the ones after it down by
                                    // one.
                                    DataRow drnewReportRow1;
                                    drnewReportRow1 = dt.NewRow();
                                    drnewReportRow1["ID"] = lstClassification.Items[iSelectedToarrenge].Value;
                                    drnewReportRow1["Name"] = lstClassification.Items[iSelectedToarrenge].Text;
                                    dt.Rows.Add(drnewReportRow1);
                                    dt.AcceptChanges();

                                    DataRow drnewReportRow;
                                    drnewReportRow = dt.NewRow();
                                    drnewReportRow["ID"] = lstClassification.Items[iCounter].Value;
                                    drnewReportRow["Name"] = lstClassification.Items[iCounter].Text;
                                    dt.Rows.Add(drnewReportRow);
                                    dt.AcceptChanges();

                                }

                            }

                        }

                        // Rebinding from dt drops the placeholder, since dt holds only real items
                        // in their new order.
                        lstClassification.DataSource = dt;
                        lstClassification.DataTextField = "Name";
                        lstClassification.DataValueField = "ID";
                        lstClassification.DataBind();

                      

                        bool bisSuccess = false;

                        lblErrorMessage.Text = "";
                        lblSuccess.Text = "";

                        // Unlike the up and down buttons, this path saves immediately.
                        bisSuccess = UpdateFinal();

                        if (bisSuccess)
                        {
                            lblSuccess.ForeColor = System.Drawing.Color.Green;
                    lblSuccess.Text = "Records updated successFully ";
                        }
                        else
                        {
                    lblErrorMessage.Text = "Records not get Updated Please Check log file ";
                         }


                    }
                    else
                    {
                        // The number shown counts the placeholder, so it is one more than the
                        // highest accepted position.
                        lblErrorMessage.Text = "Please Enter value less than :" + iTotalCount + " ";
                    }

                }
                else
                {
                    // Zero or a negative number ends up here.
                    lblErrorMessage.Text = "Please Enter integer value in textBox";

                }

            }
            else
            {
                lblErrorMessage.Text = "Please Select ListBox Item to Update Order ";
            }

        }
        else
        {

            lblErrorMessage.Text = "Please Enter integer value in textBox";
        }

    }

    /// <summary>
    /// Puts the dropdowns back on their placeholders and clears the list and messages; the client
    /// dropdown is reset only in multi-client mode, the only mode where its row is shown.
    /// </summary>
    public void ResetAll()
    {
        ddlApplicableFor.SelectedIndex = 0;
        UpdateOrderByIndex.Visible = false;

        isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);

        if (isMultiClient)
        {
            ddlClient.SelectedIndex = 0;

        }
        
        ddlClassification.SelectedIndex = 0;
        
        lstClassification.Items.Clear();
        lblErrorMessage.Text = "";
        lblSuccess.Text = "";
    }
    /// <summary>
    /// Replaces the saved order for the selected classification with the list box order and
    /// refreshes the posted table columns, all on one connection and transaction; returns false
    /// after rolling back on any failure.
    /// </summary>
    public bool UpdateFinal()
    {
        bool bIsSuccess = true;
        string ClassificationId = "";
        string Delstrquery = "";
        string strClientIDSelected = null;
        string TableName = string.Empty;

        UpdateOrderByIndex.Visible = false;
        lblErrorMessage.Text = "";
        lblSuccess.Text = "";

        isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);

        // The classification's group ID, stored as ClassificationSequence.Classification.
        ClassificationId = ddlClassification.SelectedItem.Value;

        // Old rows for this classification and client are deleted before the inserts, so the table
        // then holds only the new order.
        Delstrquery = "Delete from ClassificationSequence where Classification='" + EscapeSql(ClassificationId) + "'";

        if (isMultiClient)
        {
            Delstrquery = Delstrquery + " and  ClientID='" + EscapeSql(ddlClient.SelectedItem.Value) + "'";

        }
        else
        {
            Delstrquery += " and  ClientID is null";
        }
        OdbcConnection ODBCconn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        ODBCconn.Open();
        // The delete, every insert and every UpdatePostedTable statement run under this
        // transaction, so the rollbacks below cover all of them.
        OdbcTransaction trans = ODBCconn.BeginTransaction();

        OdbcCommand CmdCommand = new OdbcCommand();

        try
        {
            // Sequence numbers follow list order from 1, so three items get 1, 2 and 3.
            int sequenceCounter = 1;
            foreach (ListItem lstitem in lstClassification.Items)
            {
                if (isMultiClient)
                {
                    // With no client selected strClientIDSelected stays null, and the
                    // concatenation writes it as an empty string between the quotes.
                    if (ddlClient.SelectedIndex > 0)
                    {
                        strClientIDSelected = ddlClient.SelectedItem.Value;

                    }

                    strQuery = "Insert into ClassificationSequence(ClientID,Classification,ClassificationID,Sequence)" +
                                        "values('" + EscapeSql(strClientIDSelected) + "','" + EscapeSql(ClassificationId) + "','" + EscapeSql(lstitem.Value) +
                                        "','" + sequenceCounter + "')";
                }
                else
                {
                    strQuery = "Insert into ClassificationSequence(ClientID,Classification,ClassificationID,Sequence)" +
                                        "values(null,'" + EscapeSql(ClassificationId) + "','" + EscapeSql(lstitem.Value) +
                                        "','" + sequenceCounter + "')";

                }
                // The DELETE is sent as one batch with the first INSERT, so it runs only when the
                // list has at least one item.
                if (sequenceCounter == 1)
                {
                    CmdCommand.CommandText = Delstrquery + ";" + strQuery;
                }
                else
                {

                    CmdCommand.CommandText = strQuery;
                }
                CmdCommand.Connection = ODBCconn;
                CmdCommand.Transaction = trans;
               
                CmdCommand.ExecuteNonQuery();
                sequenceCounter++;
            }

            // The ApplicableFor text names the tracker table whose posted data gets the sequence
            // columns.
            TableName = ddlApplicableFor.SelectedItem.ToString();
            bool bisUpdated = false;

            // Multi-client mode passes the chosen table and client, and UpdatePostedTable resolves
            // the real posted table names from them.
            if (isMultiClient)
            {
                CmdCommand.Connection = ODBCconn;
                CmdCommand.Transaction = trans;

                bisUpdated = UpdatePostedTable(TableName, ClassificationId, strClientIDSelected, isMultiClient, CmdCommand);
                if (!bisUpdated)
                {
                    bIsSuccess = false;
                    trans.Rollback();
                }

            }

            else
            {
                // Single-client mode refreshes only PCUSTOMER, PITEM or PDISTRIBUTOR, passing ""
                // so UpdatePostedTable filters on a null ClientID; for any other table only the
                // ClassificationSequence rows change.
                if (TableName.ToUpper() == "PCUSTOMER")
                {
                    CmdCommand.Connection = ODBCconn;
                    CmdCommand.Transaction = trans;
                    bisUpdated = UpdatePostedTable("PCUSTOMER", ClassificationId, "", isMultiClient, CmdCommand);
                    if (!bisUpdated)
                    {
                        bIsSuccess = false;
                        trans.Rollback();
                    }

                }
                else if (TableName.ToUpper() == "PITEM")
                {
                    CmdCommand.Connection = ODBCconn;
                    CmdCommand.Transaction = trans;
                    bisUpdated = UpdatePostedTable("PITEM", ClassificationId, "", isMultiClient, CmdCommand);
                    if (!bisUpdated)
                    {
                        bIsSuccess = false;
                        trans.Rollback();
                    }
                }
                if (TableName.ToUpper() == "PDISTRIBUTOR")
                {
                    CmdCommand.Connection = ODBCconn;
                    CmdCommand.Transaction = trans;
                    bisUpdated = UpdatePostedTable("PDISTRIBUTOR", ClassificationId, "", isMultiClient, CmdCommand);
                    if (!bisUpdated)
                    {
                        bIsSuccess = false;
                        trans.Rollback();
                    }
                }


            }
        }
        catch (Exception ex)
        {
            // The return still passes through finally, which skips Commit because bIsSuccess is
            // false and then closes the connection.
            bIsSuccess = false;
            trans.Rollback();
            exp.WriteToLog("in  ClientwiseClassificationSequence.aspx  btnUpdate_Click() event Transaction get Rolled Back ",
                                            ex.Message);
            return bIsSuccess;
        }
        finally
        {
            // Commit happens only when no branch has rolled back already.
            if (bIsSuccess)
            {
                trans.Commit();
            }
            ODBCconn.Close();
        }
        return bIsSuccess;
    }

    /// <summary>
    /// For each posted table, adds varchar(100) columns named with the classification plus SEQUENCE
    /// and plus ALIASSEQUENCE when they are missing, then fills both with the ordered text value on
    /// each row whose classification-plus-ID column matches a saved ClassificationID. Runs on the
    /// caller's command and transaction and returns false, after logging, on any exception.
    /// </summary>
    public bool UpdatePostedTable(string strTablename, string strClassificationSelected, string strClientIDSelected, bool isMultiClient, OdbcCommand odbcCmd)
    {
        bool bisReturn = false;
        odbcCmd.CommandText = "";
        string strPostedTableName = string.Empty;
        string strPostedTableName1 = string.Empty;
        string strClassificationSelectedSelectStr = string.Empty;
        string stralterTablByclass = string.Empty;
        string strUpdateClassificationSEQuenceStr = string.Empty;
        int iCount = 0;
        try
        {
            // iCount becomes the digit count of the largest numeric ID in the master table picked
            // by name, checked in the order ITEM, CUSTOMER, DISTRIBUTOR; a largest ID of 987 gives
            // 3, and no match leaves 0. An empty result from ReturnScaler makes Convert.ToInt32
            // throw, so the catch returns false.
            if (strTablename.ToUpper().Contains("ITEM"))
            {
                iCount = Convert.ToInt32(ReturnScaler(" select len(max(cast(id as int))) from  ItemMaster ", odbcCmd));
            }
            else if (strTablename.ToUpper().Contains("CUSTOMER"))
            {
                iCount = Convert.ToInt32(ReturnScaler(" select len(max(cast(id as int))) from  CustomerMaster ", odbcCmd));
            }
            else if (strTablename.ToUpper().Contains("DISTRIBUTOR"))
            {
                iCount = Convert.ToInt32(ReturnScaler(" select len(max(cast(id as int))) from  DistributorMaster ", odbcCmd));

            }
            


            if (isMultiClient)
            {


                // The CASE yields either TableName + '_' + ClientAlias or that name plus a comma
                // and TableName + 'Competition_' + ClientAlias; the split below handles both
                // forms.
                strQuery = " select case when tracker.TableName='" + EscapeSql(strTablename) + "' then tracker.TableName+'_'+ClientMaster.ClientAlias " +
                                  " else tracker.TableName+'_'+ClientMaster.ClientAlias+','+tracker.TableName+'Competition'+'_'+ClientMaster.ClientAlias end " +
                                  " as 'PostedTableName' , tracker.ID as 'TrackerID' ,";

                strQuery += " 'Tracker_'+cast(tracker.ID as varchar) as 'TrackerTableName' from  tracker,ClientMaster ";
                strQuery += " where ClientMaster.ClientId=tracker.ClientId ";


                strQuery += " and ClientMaster.ClientId='" + EscapeSql(strClientIDSelected) + "' and Tracker.TableName='" + EscapeSql(strTablename) +
                            "'";


                odbcCmd.CommandText = strQuery;

                OdbcDataReader dr = odbcCmd.ExecuteReader();
                // Only the last row's first column is kept, and with no matching row strTablename
                // becomes empty.
                while (dr.Read())
                {
                    strPostedTableName = dr[0].ToString();
                    strPostedTableName1 = dr[1].ToString();
                    strPostedTableName1 = dr[2].ToString();

                }

                dr.Close();

                strTablename = strPostedTableName;

            }
            bisReturn = true;
            int iColumnCounter = 0;
            // Names are processed one table at a time, so "A,B" updates A and then B with the same
            // statements.
            string[] strTablenameArray = strTablename.Split(',');
            foreach (string strInputTablename in strTablenameArray)
            {
                strTablename = strInputTablename;
                // The column is looked up in INFORMATION_SCHEMA so the ALTER runs only on the
                // first save for this classification and table.
                strClassificationSelectedSelectStr = "SELECT count(*)  FROM  INFORMATION_SCHEMA.COLUMNS  WHERE  " +
                                            " TABLE_NAME = '" + EscapeSql(strTablename) + "'   AND COLUMN_NAME ='" + EscapeSql(strClassificationSelected) + "SEQUENCE' ";

                iColumnCounter = Convert.ToInt32(ReturnScaler(strClassificationSelectedSelectStr, odbcCmd));




                if (iColumnCounter == 0)
                {
                    stralterTablByclass = " Alter Table " + QuoteIdentifier(strTablename) + " Add  " + QuoteIdentifier(strClassificationSelected +
                    "SEQUENCE") + " varchar(100)";
                    odbcCmd.CommandText = stralterTablByclass;

                    odbcCmd.ExecuteNonQuery();

                }

                // UPDATE ... FROM joins the posted table to subquery A on its
                // classification-plus-ID column, so only rows whose ID is in the saved sequence
                // change; other rows keep their old value.
                strUpdateClassificationSEQuenceStr = " UPDATE " + QuoteIdentifier(strTablename) + " SET " + QuoteIdentifier(strClassificationSelected
                                    + "SEQUENCE") + " = A.UpdateColumnVal  FROM " + QuoteIdentifier(strTablename) + ",\t";

                strUpdateClassificationSEQuenceStr += "(  Select distinct ClassificationSequence.ClassificationID ,";

                // Builds each posted value as '{' + zero-padded sequence + '}' + subgroup name, so
                // a plain text sort on the column follows the saved order. The pad width is
                // iCount, the digit count of the largest master ID, widened to the digit count of
                // the item count when that is larger. For example, with a largest ID
                // of 12345, iCount is 5: sequence 7 is left-padded with zeros to '00007', so the value is
                // '{00007}Name'. Sequence 12 gives '{00012}Name'.
                int iPadWidth = Math.Max(iCount, lstClassification.Items.Count.ToString().Length);
                strUpdateClassificationSEQuenceStr = strUpdateClassificationSEQuenceStr + "'{' +   RIGHT(REPLICATE('0', " + iPadWidth + ") + cast(ClassificationSequence.SEQUENCE  as varchar), " + iPadWidth + ") +'}'+SubgroupMaster.Name as UpdateColumnVal, ";
                strUpdateClassificationSEQuenceStr += " ClassificationSequence.Classification from ClassificationSequence,SubgroupMaster,GroupApplicability ";
                strUpdateClassificationSEQuenceStr += "  where SubgroupMaster.GroupID=ClassificationSequence.Classification ";
                strUpdateClassificationSEQuenceStr += "  and SubgroupMaster.ID=ClassificationSequence.ClassificationID ";

                strUpdateClassificationSEQuenceStr = strUpdateClassificationSEQuenceStr + "  and ClassificationSequence.Classification='" + EscapeSql(strClassificationSelected) + "' ";

                // Single-client callers pass "", which selects the null-ClientID rows written by
                // UpdateFinal.
                if (strClientIDSelected != "")
                {
                    strUpdateClassificationSEQuenceStr = strUpdateClassificationSEQuenceStr + " and ClassificationSequence.ClientID='" + EscapeSql(strClientIDSelected) + "' ";
                }
                else
                {
                    strUpdateClassificationSEQuenceStr += "  and ClassificationSequence.ClientID is null";


                }



                strUpdateClassificationSEQuenceStr = strUpdateClassificationSEQuenceStr + "  ) as A   WHERE " + QuoteIdentifier(strTablename) + "." + QuoteIdentifier(strClassificationSelected + "ID") + "=A.ClassificationID ";
                odbcCmd.CommandText = strUpdateClassificationSEQuenceStr;
                odbcCmd.ExecuteNonQuery();


                // The same existence check and UPDATE are repeated for the ALIASSEQUENCE column by
                // text replacement, so both columns end up with identical values.
                strClassificationSelectedSelectStr = strClassificationSelectedSelectStr.Replace(strClassificationSelected + "SEQUENCE", strClassificationSelected + "ALIASSEQUENCE");
                iColumnCounter = Convert.ToInt32(ReturnScaler(strClassificationSelectedSelectStr, odbcCmd));

                if (iColumnCounter == 0)
                {
                    // The ALTER text is built for the current table in this pass.
                    stralterTablByclass = " Alter Table " + QuoteIdentifier(strTablename) + " Add  " + QuoteIdentifier(strClassificationSelected + "ALIASSEQUENCE") + " varchar(100)";
                    odbcCmd.CommandText = stralterTablByclass;
                    odbcCmd.ExecuteNonQuery();
                }
                // Replacing the bracketed SEQUENCE identifier changes only the SET target; the
                // subquery's ClassificationSequence.SEQUENCE is not bracketed and the WHERE uses
                // the ID column, so neither is touched.
                strUpdateClassificationSEQuenceStr = strUpdateClassificationSEQuenceStr.Replace(QuoteIdentifier(strClassificationSelected + "SEQUENCE"), QuoteIdentifier(strClassificationSelected + "ALIASSEQUENCE"));
                odbcCmd.CommandText = strUpdateClassificationSEQuenceStr;

                odbcCmd.ExecuteNonQuery();
            }
        }

        catch (Exception ex)
        {
            // The logged strQuery holds the tracker lookup in multi-client mode and otherwise the
            // last INSERT built in UpdateFinal.
            bisReturn = false;
            exp.WriteToLog("in  ClientwiseClassificationSequence.aspx  UpdatePostedTable() ", ex.Message + " ErrorQuery" + strQuery);
            return bisReturn;
        }
        bisReturn = true;
        return bisReturn;
    }

    /// <summary>
    /// Runs a scalar query on the given command, so it shares that command's connection and
    /// transaction, and returns the result as text, or "" for null, DBNull or an ODBC error.
    /// </summary>
    public string ReturnScaler(String Query, OdbcCommand cmd)
    {
        string strReturn = "";

        try
        {
            cmd.CommandText = Query;
            // A timeout of 0 lets the query wait without any limit.
            cmd.CommandTimeout = 0;

            object countResult = cmd.ExecuteScalar();

            if (countResult != null && countResult != DBNull.Value)
            {
                strReturn = countResult.ToString();
            }
        }

        catch (OdbcException e)
        {
            // Only OdbcException is caught here; any other exception goes on to the caller.
            exp.WriteToLog("GenClass Class, ReturnScaler Function", e.ToString());
            return strReturn;
        }

        return strReturn;
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a '...' SQL literal, so ab'c becomes ab''c;
    /// null stays null, which string concatenation then writes as nothing.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Wraps a name in square brackets and doubles any ']' inside it, so a]b becomes [a]]b]; null
    /// gives [].
    /// </summary>
    private static string QuoteIdentifier(string name)
    {
        return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
    }
}
