/*
 * Lets a user arrange the subgroups of one classification into an order, saves that order as
 * numbered rows in ClassificationSequence, and writes it into sequence columns of the posted
 * tables. In multi-client mode the user first picks a client, which fills the applicable-for and
 * classification lists; otherwise the classification list follows the chosen applicable-for table
 * alone. Choosing a classification loads its saved order into the list box, or the subgroups
 * sorted by name when no order is saved. The up/down buttons or a typed target position then
 * rearrange the list. UpdateFinal replaces the saved rows and then calls UpdatePostedTable on the
 * same command and transaction, so a failure in either step rolls both back. The multi-client flag
 * is kept in ViewState and read again by the handlers that need it, while the exclusion settings
 * are reloaded on every request.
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
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Drawing;

/// <summary>
/// ASP.NET assigns the protected control fields below by matching their names to control IDs in the
/// page markup, so renaming one requires the same change in the markup.
/// </summary>
public class ClientwiseClassificationSequence : System.Web.UI.Page
{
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

    /// <summary>
    /// Read once per page instance and used by ExecuteQuery; other queries in this class read the
    /// same app setting again directly.
    /// </summary>
    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Helpers from other classes: objGen runs the settings and client queries, Move supplies
    /// reorderList for the up/down buttons, and exp writes errors to the log.
    /// </summary>
    GenClass objGen = new GenClass();
    Report Move = new Report();
    Export exp = new Export();

    string strGetReturnValue = String.Empty;
    /// <summary>
    /// Shared scratch query text reused by several methods; UpdatePostedTable logs its current
    /// value on failure, so the logged text is whatever query was assigned last.
    /// </summary>
    string strQuery = String.Empty;

    /// <summary>
    /// Exclusion lists read from the settings table on every request; when non-empty, each is
    /// pasted as-is between the parentheses of a NOT IN filter on subgroupmaster.GroupID, so the
    /// setting must hold a list SQL accepts there.
    /// </summary>
    string strNotApplicableItemGroup = String.Empty;            
    string strNotApplicableCustomerGroup = String.Empty;        
    string strNotApplicableDistributorGroup = String.Empty;
    DataTable dtReturn = new DataTable();

    /// <summary>
    /// Not kept between requests; handlers restore it from ViewState before branching on it.
    /// </summary>
    bool isMultiClient;

    /// <summary>
    /// The exclusion settings load before the postback check because control event handlers run
    /// after Page_Load on the same request, and the fields start empty on every request. The setup
    /// for the first visit then decides whether the client row is shown.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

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
                UpdateOrderByIndex.Visible = false;
                // Stored as false first, so later reads find a value even when the IsMultiClient
                // setting is missing or empty.
                ViewState["isMultiClient"] = false;

                strGetReturnValue = objGen.ReturnScaler(strConnectionString, "Select Name from Settings where ID='IsMultiClient'");
                if (!string.IsNullOrEmpty(strGetReturnValue))
                {
                    // Convert.ToBoolean accepts only True or False in any letter case; other text
                    // throws, which jumps to the catch and skips the rest of this block, including
                    // the classification prompt.
                    isMultiClient = Convert.ToBoolean(strGetReturnValue);
                    ViewState["isMultiClient"] = isMultiClient;
                }

                if (isMultiClient)
                {
                    trMultiClientRow.Visible = true;
                    // Rows with an empty ClientID are left out, so every listed client has an ID
                    // to filter trackers on.
                    strQuery = " select distinct ClientID as ID , Client as Name  from ClientMAster  where ClientID<>'' ";
                    ddlClient.DataSource = objGen.ExecuteSQL(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    ddlClient.DataTextField = "Name";
                    ddlClient.DataValueField = "ID";
                    ddlClient.DataBind();
                    // The prompt at index 0 means no client is chosen; btnUpdate_Click and
                    // ddlClassification_SelectedIndexChanged test SelectedIndex against 0, and
                    // ResetAll selects it again.
                    ddlClient.Items.Insert(0, "Select Client ");

                    // In multi-client mode the applicable-for list holds only its prompt until
                    // ddlClient_SelectedIndexChanged fills it for a client.
                    ddlApplicableFor.Items.Clear();
                    ddlApplicableFor.Items.Insert(0, "Select Applicable For");
                }
                else
                {
                    trMultiClientRow.Visible = false;                
                }

                // The classification dropdown also keeps a prompt at index 0, which ResetAll
                // selects again.
                ddlClassification.Items.Insert(0, "Select Classification ");

            }
            catch (Exception ex)
            {
                exp.WriteToLog("in  ClientwiseClassificationSequence.aspx  if(!IsPostBack)() event ", ex.Message);

            }

        }
        
    }         //End Page Load
        
    protected void btnAddNewRecord_Click(object sender, EventArgs e)
    {
      
        
    }  //End btnAddNewRecord_Click

    /// <summary>
    /// Saves the current list order. In multi-client mode a client other than the prompt is
    /// required, and an empty list box is reported as a missing classification. Exceptions are only
    /// written to the log, so the labels stay cleared in that case.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            bool isUpdateSusscessfull = false;
            lblErrorMessage.Text = "";
            lblSuccess.Text = "";
            
            bool isValidated = true;
            
            // The field is reset on each request, so the flag is read back from ViewState here.
            isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);
            
            if (isMultiClient)
            {
                if (ddlClient.SelectedIndex != 0)
                {
                    isValidated = true;
                }
                else
                {
                    isValidated = false;
                }
            }
            else 
            {
                isValidated = true;
            }

            if (isValidated)
            {
                if (lstClassification.Items.Count > 0)
                 {
                     // UpdateFinal writes the sequence rows and the posted-table columns in one
                     // transaction and returns false after rolling back.
                     isUpdateSusscessfull = UpdateFinal();
                     if (isUpdateSusscessfull) {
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
    }       //End btnUpdate_Click
        
    public void btnReset_Click(object sender, EventArgs e)
    {
        ResetAll();

    }       //End btnReset_Click

    /// <summary>
    /// Refills the applicable-for and classification dropdowns for the chosen client and empties
    /// the list box, so no subgroups from an earlier client remain. Both queries bind the client ID
    /// to their single ? placeholder. Choosing the prompt item passes the prompt text as the client
    /// ID, because Items.Insert with a string gives the item the same text and value.
    /// </summary>
    protected void ddlClient_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            string strClientIDSelected = ddlClient.SelectedItem.Value;

            // Each table name serves as both text and value, and
            // ddlApplicableFor_SelectedIndexChanged compares that text with pitem, pcustomer and
            // pdistributor.
            strQuery = "select distinct TableName as Id,TableName as Name from tracker where clientid=? order by TableName";
            ddlApplicableFor.DataSource = ExecuteQuery(strQuery, strClientIDSelected);
            ddlApplicableFor.DataTextField = "Name";
            ddlApplicableFor.DataValueField = "Name";
            ddlApplicableFor.DataBind();

            ddlApplicableFor.Items.Insert(0, "Select Applicable For ");

            lstClassification.Items.Clear();
            lblErrorMessage.Text = "";
            lblSuccess.Text = "";

            isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);
            // Lists the column names of any of the client's trackers that are also subgroup group
            // IDs. Only the item and customer exclusions are applied here; the distributor
            // exclusion is applied once pdistributor is chosen as the applicable-for table.
            strQuery = "select  distinct TrackerColumns.ColumnName as Name from TrackerColumns,subgroupmaster\r\n" +
                     "where TrackerID in(select ID from Tracker where ClientID=?) and  TrackerColumns.ColumnName=subgroupmaster.GroupId ";

            if (!string.IsNullOrEmpty(strNotApplicableItemGroup))
            {
                strQuery = strQuery + " and subgroupmaster.GroupID not in( " + strNotApplicableItemGroup + ")";
            }
            if (!string.IsNullOrEmpty(strNotApplicableCustomerGroup))
            {
                strQuery = strQuery + " and  subgroupmaster.GroupID not in( " + strNotApplicableCustomerGroup + ")";
            }

            ddlClassification.DataSource = ExecuteQuery(strQuery, strClientIDSelected);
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
    /// <summary>
    /// Rebuilds the classification dropdown for the chosen table. Without multi-client, groups come
    /// from GroupApplicability rows marked CUSTOMER, ITEM or DISTRIBUTOR, picked by the table name.
    /// With multi-client, they are the tracker columns of the chosen client and table that match a
    /// subgroup group ID. The exclusion list matching the table is then appended in both modes.
    /// </summary>
    protected void ddlApplicableFor_SelectedIndexChanged(object sender, EventArgs e)
    {
        lstClassification.Items.Clear();
        strQuery = string.Empty; 
        string strClientIDSelected = string.Empty;
        
        if (ddlClient.SelectedIndex > 0)
        {            
            strClientIDSelected = ddlClient.SelectedItem.Value;
        }
        // ListItem.ToString returns the item text, which for data-bound items is the table name;
        // the comparisons below lower-case it, so PItem and pitem both match.
        string strTablenameSelected = ddlApplicableFor.SelectedItem.ToString();

        isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);
        if (!isMultiClient)
        {
            if (strTablenameSelected.ToLower() == "pcustomer")
            {
                // strQuery was emptied above, so += here gives the same text as plain assignment.
                strQuery += " select  distinct  SubgroupMaster.GroupId as Name from SubgroupMaster where GroupId in(select Distinct GroupID from GroupApplicability \r\n" +
                                       " where Applicable ='CUSTOMER' )";
            }
            if (strTablenameSelected.ToLower() == "pitem")
            {
                strQuery = "select  distinct  SubgroupMaster.GroupId as Name  from SubgroupMaster where GroupId in(select Distinct GroupID from GroupApplicability \r\n" +
                               " where Applicable ='ITEM' )";
            }
            if (strTablenameSelected.ToLower() == "pdistributor")
            {
                strQuery += "select  distinct  SubgroupMaster.GroupId as Name from SubgroupMaster where GroupId in(select Distinct GroupID from GroupApplicability\r\n" +
                                        " where Applicable ='DISTRIBUTOR')";
            }
        }
        else if (isMultiClient)
        {
            // The placeholders bind in order, client ID first and table name second, matching the
            // ExecuteQuery call below; an empty client ID is passed when only the prompt is
            // selected.
            strQuery = "select  distinct TrackerColumns.ColumnName as Name from TrackerColumns,subgroupmaster,tracker \r\n" +
                                        " where TrackerID=Tracker.Id and  ClientID=? and  TrackerColumns.ColumnName=subgroupmaster.GroupId and tracker.tablename=? ";
        }

        // These filters append to whichever query was built above; the appended clause names
        // subgroupmaster, which every query form includes in its FROM list.
        if (strTablenameSelected.ToLower() == "pitem" && !string.IsNullOrEmpty(strNotApplicableItemGroup))
        {
            strQuery = strQuery + " and subgroupmaster.GroupID not in( " + strNotApplicableItemGroup + ")";
        }

        if (strTablenameSelected.ToLower() == "pcustomer" && !string.IsNullOrEmpty(strNotApplicableCustomerGroup))
        {
            strQuery = strQuery + " and  subgroupmaster.GroupID not in( " + strNotApplicableCustomerGroup + ")";
        }

        if (strTablenameSelected.ToLower() == "pdistributor" && !string.IsNullOrEmpty(strNotApplicableDistributorGroup))
          {
              strQuery = strQuery + " and subgroupmaster.GroupID not in( " + strNotApplicableDistributorGroup + ")";
          }

        // The single-client queries have no placeholders, so no values are bound.
        if (isMultiClient)
        {
            ddlClassification.DataSource = ExecuteQuery(strQuery, strClientIDSelected, strTablenameSelected);
        }
        else
        {
            ddlClassification.DataSource = ExecuteQuery(strQuery);
        }
        ddlClassification.DataTextField = "Name";
        ddlClassification.DataValueField = "Name";
        ddlClassification.DataBind();
        ddlClassification.Items.Insert(0, "Select Classification ");

    }        
    /// <summary>
    /// Loads the subgroups of the chosen classification into the list box. When
    /// ClassificationSequence already holds rows for this classification and client scope, they
    /// come back in saved Sequence order; otherwise all SUBGROUPMASTER rows of that group ID come
    /// back sorted by name. List item values are subgroup IDs, which UpdateFinal stores as
    /// ClassificationID. The reorder row is hidden because the list it refers to is replaced.
    /// </summary>
    protected void ddlClassification_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        try
        {
            UpdateOrderByIndex.Visible = false;            
            lstClassification.Items.Clear();
            lblErrorMessage.Text = "";
            lblSuccess.Text = "";

            bool isValidated = true;
            int iCount = 0;

            isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);
            // In multi-client mode nothing is looked up until a real client is chosen, so the
            // SelectedIndex > 0 checks further down always pass when they are reached in that
            // mode.
            if (isMultiClient && ddlClient.SelectedIndex == 0)
            {
                isValidated = false;
            }
            if (isValidated)
            {
                string strClassificationSelected = ddlClassification.SelectedItem.Value;

                // Client scope is a client ID in multi-client mode and NULL ClientID rows
                // otherwise; the load query below and UpdateFinal use the same split.
                strQuery = "select count(*) from ClassificationSequence  where Classification=?";
                if (isMultiClient)
                {
                    if (ddlClient.SelectedIndex > 0)
                    {
                        strQuery = strQuery + " and  ClientID=?";
                    }
                }
                else
                {
                    strQuery = strQuery + " and ClientID is null ";
                }

                // The parameters are added in the same order as the ? marks in the count query.
                OdbcConnection cnn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                cnn.Open();
                OdbcCommand cmd = new OdbcCommand(strQuery, cnn);
                cmd.Parameters.AddWithValue("@Classification", strClassificationSelected);
                if (isMultiClient && ddlClient.SelectedIndex > 0)
                {
                    cmd.Parameters.AddWithValue("@ClientID", ddlClient.SelectedItem.Value);
                }
                // A NULL or missing result leaves iCount at 0, which selects the alphabetical
                // fallback.
                object objGetReturnValue = cmd.ExecuteScalar();
                if (objGetReturnValue != null && objGetReturnValue != DBNull.Value)
                {
                    iCount = Convert.ToInt32(objGetReturnValue.ToString());
                }
                cmd.Dispose();
                cnn.Close();

                // Defaults to the classification alone, which fits both the single-client sequence
                // query and the fallback query, each of which has one placeholder.
                string[] queryValues = new string[] { strClassificationSelected };
                if (iCount > 0)
                {
                    // actual sequence
                    strQuery = "select SUBGROUPMASTER.name as name ,ClassificationSequence.ClassificationID  as id from ClassificationSequence,SUBGROUPMASTER  \r\n" +
                         "where ClassificationSequence.ClassificationID=SUBGROUPMASTER.ID and ClassificationSequence.Classification=? ";
                    if (isMultiClient)
                    {
                        if (ddlClient.SelectedIndex > 0)
                        {
                            strQuery = strQuery + " and ClassificationSequence.ClientID=?";
                            // In multi-client mode the client ID becomes the second value,
                            // matching the ClientID placeholder appended after the classification
                            // one.
                            queryValues = new string[] { strClassificationSelected, ddlClient.SelectedItem.Value };
                        }
                    }
                    else
                    {
                        strQuery = strQuery + " and ClientID is null ";
                    }
                    strQuery = strQuery + " order by Sequence";
                }
                else
                {
                    // Used when nothing is saved yet: subgroups whose GroupID equals the
                    // classification, sorted by name, so a first save numbers them alphabetically
                    // unless they are reordered.
                    strQuery = "select ID,Name from SUBGROUPMASTER where GroupID=? order by Name ";
                }

                DataSet dsReturn = ExecuteQuery(strQuery, queryValues);
                if (dsReturn.Tables.Count > 0)
                {
                    
                    lstClassification.DataSource = dsReturn.Tables[0];
                    lstClassification.DataTextField = "Name";
                    lstClassification.DataValueField = "ID";
                    lstClassification.DataBind();
                    // Reordering by position needs at least two items, so the button that opens
                    // the position row is disabled for zero or one item.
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
    }       // End ddlClassification_SelectedIndexChanged
    
    /// <summary>
    /// Rearranges the list box on the page only; neither move handler calls UpdateFinal, so the
    /// order is saved only when btnUpdate_Click or btnGo_Click runs it.
    /// </summary>
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstClassification, false);
    }
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        Move.reorderList(lstClassification, true);
    }

    /// <summary>
    /// Only reveals the row holding the position text box. btnGo_Click does the move and the save,
    /// and UpdateFinal, ResetAll and a new classification choice hide the row again.
    /// </summary>
    protected void btnUpdateOrder_Click(object sender, EventArgs e)
    {
        UpdateOrderByIndex.Visible = true;        
        lblErrorMessage.Text = "";
        lblSuccess.Text = "";
    }     //End btnUpdateOrder_Click
       
    /// <summary>
    /// Moves the selected list item to the 1-based position typed in txtArrengeAT, rebuilds the
    /// list in the new order and saves it at once through UpdateFinal. Empty text, non-integer text
    /// and values below 1 all get the same message; a value above the item count gets its own
    /// message.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        if (txtArrengeAT.Text.Length > 0)
        {
            lblErrorMessage.Text = "";
            lblSuccess.Text = "";
            isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);

            int tempSelectedIndex = lstClassification.SelectedIndex;
            int iNoOfItemsInList = lstClassification.Items.Count;
            int destination;
            if (!int.TryParse(txtArrengeAT.Text, out destination))
            {
                lblErrorMessage.Text = "Please Enter integer value in textBox";
                return;
            }

            DataTable outputTable = new DataTable();
            outputTable.Columns.Add("ID", typeof(string));
            outputTable.Columns.Add("Name", typeof(string));
            outputTable.AcceptChanges();

            if (lstClassification.SelectedIndex >= 0)
            {
                lblErrorMessage.Text = "";
                lblSuccess.Text = "";
                // A blank placeholder at index 0 makes list indexes match the 1-based position the
                // user typed, so the selected index is shifted by one to keep pointing at the same
                // item; the placeholder is never copied into the rebuilt list.
                lstClassification.Items.Insert(0, new ListItem("", ""));
                tempSelectedIndex++;

                // The count now includes the placeholder, so with four real items the accepted
                // positions are 1 to 4.
                iNoOfItemsInList = lstClassification.Items.Count;
                if (Convert.ToInt32(txtArrengeAT.Text) > 0)
                {
                    if (Convert.ToInt32(txtArrengeAT.Text) < iNoOfItemsInList)
                    {
                        // Copies the items in order, skipping the placeholder and the selected
                        // item; at the destination index it emits the destination item and the
                        // selected item together. Example: with A,B,C,D and B selected (index 2)
                        // moved to 4, A and C are copied, B is skipped, and at index 4 D is
                        // followed by B, giving A,C,D,B. Selecting D (index 4) and entering 1
                        // gives D,A,B,C.
                        for (int i = 1; i < lstClassification.Items.Count; i++)
                        {
                            // The selected item passes this test only when it is also the
                            // destination, which is the case where nothing moves.
                            if (lstClassification.Items[i].Value != "" && (i != tempSelectedIndex || i == destination))
                            {
                                // True for ordinary items and for the no-move case; the branches
                                // below handle the destination item when the selected item comes
                                // from another position.
                                if (i != destination || i == tempSelectedIndex)
                                {
                                    DataRow dr = outputTable.NewRow();
                                    dr["ID"] = lstClassification.Items[i].Value;
                                    dr["Name"] = lstClassification.Items[i].Text;
                                    outputTable.Rows.Add(dr);
                                    outputTable.AcceptChanges();
                                }
                                else if (i > tempSelectedIndex)
                                {
                                    // Moving down: the destination item goes first, so the
                                    // selected item lands at the destination position.
                                    DataRow dr1 = outputTable.NewRow();
                                    dr1["ID"] = lstClassification.Items[i].Value;
                                    dr1["Name"] = lstClassification.Items[i].Text;
                                    outputTable.Rows.Add(dr1);
                                    outputTable.AcceptChanges();

                                    DataRow dr2 = outputTable.NewRow();
                                    dr2["ID"] = lstClassification.Items[tempSelectedIndex].Value;
                                    dr2["Name"] = lstClassification.Items[tempSelectedIndex].Text;
                                    outputTable.Rows.Add(dr2);
                                    outputTable.AcceptChanges();
                                }
                                else
                                {
                                    // Moving up: the selected item takes the destination position
                                    // and pushes the item that was there one place down.
                                    DataRow dr1 = outputTable.NewRow();
                                    dr1["ID"] = lstClassification.Items[tempSelectedIndex].Value;
                                    dr1["Name"] = lstClassification.Items[tempSelectedIndex].Text;
                                    outputTable.Rows.Add(dr1);
                                    outputTable.AcceptChanges();

                                    DataRow dr2 = outputTable.NewRow();
                                    dr2["ID"] = lstClassification.Items[i].Value;
                                    dr2["Name"] = lstClassification.Items[i].Text;
                                    outputTable.Rows.Add(dr2);
                                    outputTable.AcceptChanges();
                                }

                            }
                        }


                        // Rebinding replaces every list item, including the placeholder, before
                        // UpdateFinal reads the list.
                        lstClassification.DataSource = outputTable;
                        lstClassification.DataTextField = "Name";
                        lstClassification.DataValueField = "ID";
                        lstClassification.DataBind();

                        bool iSUpdated = false;
                        lblErrorMessage.Text = "";
                        lblSuccess.Text = "";
                        // The new order is written immediately, unlike the order from the up/down
                        // buttons.
                        iSUpdated = UpdateFinal();
                        if (iSUpdated)
                        {
                            lblSuccess.ForeColor = Color.Green;
                            lblSuccess.Text = "Records updated successFully ";
                        }
                        else
                        {
                            lblErrorMessage.Text = "Records not get Updated Please Check log file ";
                        }
                    }
                    else
                    {
                        lblErrorMessage.Text = "Please Enter value less than :" + iNoOfItemsInList + " ";
                    }
                }
                else
                {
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
    }       //End btnGo_Click

    /// <summary>
    /// Returns the dropdowns to their prompt items, empties the list box and clears the messages.
    /// The client dropdown is reset only in multi-client mode.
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
    /// Replaces the saved order of the selected classification with the list box order, numbering
    /// the items from 1, then updates the posted tables, all on one command in one ODBC
    /// transaction. It returns true when no step failed; on failure it rolls back and returns
    /// false. The delete travels with the first insert, so an empty list leaves the old rows in
    /// place, which is why callers check for items first.
    /// </summary>
    public bool UpdateFinal()
    {
        bool sFlag = true;
        
        string strClassificationSelected = "";
        string strDeleteQuery = "";
        // Stays null unless a client is selected in multi-client mode; the insert then binds an
        // empty string in its place.
        string strClientID = null;
        string strTablenameSelected = string.Empty;
        UpdateOrderByIndex.Visible = false;
        lblErrorMessage.Text = "";
        lblSuccess.Text = "";

        isMultiClient = Convert.ToBoolean(ViewState["isMultiClient"]);
        strClassificationSelected = ddlClassification.SelectedItem.Value;

        // The delete uses the same client scope as the load queries: the selected client ID, or
        // NULL ClientID rows in single-client mode.
        strDeleteQuery = "Delete from ClassificationSequence where Classification=?";
        if (isMultiClient)
        {
            strDeleteQuery = strDeleteQuery + " and  ClientID=?";
        }
        else
        {
            strDeleteQuery = strDeleteQuery + " and  ClientID is null";
        }

        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        conn.Open();
        // Every statement below, including the ALTER TABLE and UPDATE statements in
        // UpdatePostedTable, runs on mycmd inside this transaction.
        OdbcTransaction myTrans = conn.BeginTransaction();
        OdbcCommand mycmd = new OdbcCommand();
        mycmd.Transaction = myTrans;
        
        try
        {
            int sequence = 1;
            
            foreach (ListItem lItem in lstClassification.Items)
            {
                // ODBC binds ? placeholders by position, so the parameters are rebuilt for every
                // row in exactly the order of the placeholders in CommandText.
                mycmd.Parameters.Clear();
                if (isMultiClient)
                {
                    if (ddlClient.SelectedIndex > 0)
                    {
                        strClientID = ddlClient.SelectedItem.Value;
                    }
                    strQuery = "Insert into ClassificationSequence(ClientID,Classification,ClassificationID,Sequence)" +
                                       "values(?,?,?,?)";

                }
                else
                {
                    strQuery = "Insert into ClassificationSequence(ClientID,Classification,ClassificationID,Sequence)" +
                                       "values(null,?,?,?)";

                }
                // The delete is sent in one batch with the first insert, and its parameters come
                // before the insert's. In multi-client mode that first batch binds six values (two
                // for the delete, four for the insert); in single-client mode it binds four (one
                // and three), since ClientID is a literal null there.
                if (sequence == 1)
                {
                   mycmd.CommandText = strDeleteQuery + ";" + strQuery;
                   mycmd.Parameters.AddWithValue("@DeleteClassification", strClassificationSelected);
                   if (isMultiClient)
                   {
                       mycmd.Parameters.AddWithValue("@DeleteClientID", ddlClient.SelectedItem.Value);
                   }
                }
                else
                {
                    mycmd.CommandText = strQuery;
                }
                if (isMultiClient)
                {
                    mycmd.Parameters.AddWithValue("@ClientID", strClientID ?? "");
                }
                mycmd.Parameters.AddWithValue("@Classification", strClassificationSelected);
                mycmd.Parameters.AddWithValue("@ClassificationID", lItem.Value);
                // Sequence numbers run 1, 2, 3 in list order and are bound as strings.
                mycmd.Parameters.AddWithValue("@Sequence", sequence.ToString());
                mycmd.Connection = conn;
                mycmd.Transaction = myTrans;
                mycmd.ExecuteNonQuery();
                sequence++;
            }
            // Cleared so the first query in UpdatePostedTable, which has no placeholders, runs
            // without leftover values.
            mycmd.Parameters.Clear();

            // The applicable-for text decides which posted tables get the sequence columns.
            strTablenameSelected = ddlApplicableFor.SelectedItem.ToString();
            bool isTablePopulate = false;
                        
            if (isMultiClient)
            {
                mycmd.Connection = conn;
                mycmd.Transaction = myTrans;
                // In multi-client mode the chosen table name is passed unchanged and turned into
                // client-specific posted table names inside UpdatePostedTable.
                isTablePopulate = UpdatePostedTable(strTablenameSelected, strClassificationSelected, strClientID, isMultiClient, mycmd);
                if (!isTablePopulate)
                {
                    sFlag = false;
                    myTrans.Rollback();
                }
            }
            else
            {
                // Single-client mode passes an empty client ID, which makes UpdatePostedTable
                // match ClientID IS NULL rows. Any table name other than these three leaves the
                // posted tables untouched, and the transaction commits with only the sequence
                // rows.
                if (strTablenameSelected.ToUpper() == "PCUSTOMER")
                {
                    mycmd.Connection = conn;
                    mycmd.Transaction = myTrans;
                    isTablePopulate = UpdatePostedTable("PCUSTOMER", strClassificationSelected, "", isMultiClient, mycmd);
                    if (!isTablePopulate)
                    {
                        sFlag = false;
                        myTrans.Rollback();
                    }
                }
                else if (strTablenameSelected.ToUpper() == "PITEM")
                {
                    mycmd.Connection = conn;
                    mycmd.Transaction = myTrans;
                    isTablePopulate = UpdatePostedTable("PITEM", strClassificationSelected, "", isMultiClient, mycmd);
                    if (!isTablePopulate)
                    {
                        sFlag = false;
                        myTrans.Rollback();
                    }
                }

                if (strTablenameSelected.ToUpper() == "PDISTRIBUTOR")
                {
                    mycmd.Connection = conn;
                    mycmd.Transaction = myTrans;
                    isTablePopulate = UpdatePostedTable("PDISTRIBUTOR", strClassificationSelected, "", isMultiClient, mycmd);
                    if (!isTablePopulate)
                    {
                        sFlag = false;
                        myTrans.Rollback();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The rollback happens here, and the early return still passes through finally, which
            // skips Commit because sFlag is false and then closes the connection.
            sFlag = false;
            myTrans.Rollback();
            exp.WriteToLog("in  ClientwiseClassificationSequence.aspx  btnUpdate_Click() event Transaction get Rolled Back ", ex.Message);
            return sFlag;
        }
        finally
        {        
            // Commit happens only when no step failed; the failure paths have already rolled back.
            if (sFlag)
            {
                myTrans.Commit();
            }
            conn.Close();
        }
        return sFlag;
        
    }   // End UpdateFinal()

    /// <summary>
    /// For each target table, ensures that {classification}SEQUENCE and
    /// {classification}ALIASSEQUENCE varchar(100) columns exist, then fills both with '{' +
    /// zero-padded sequence + '}' + subgroup name for rows whose {classification}ID column matches
    /// a saved ClassificationID. Example: for classification BRAND it sets [BRANDSEQUENCE] and
    /// [BRANDALIASSEQUENCE], joined on [BRANDID]. It uses only the command passed in, so it runs
    /// inside the caller's transaction. On any exception it logs and returns false, leaving the
    /// rollback to the caller.
    /// </summary>
    public bool UpdatePostedTable(string strTablename, string strClassificationSelected, string strClientIDSelected,bool isMultiClient, System.Data.Odbc.OdbcCommand odbcCmd)
    {
        bool sFlag = false;
        odbcCmd.CommandText = "";
        string strTableToBeUpdate = string.Empty; string strTrackerID = string.Empty; string strTrackerTableName = string.Empty;

        string strCheckInsert = string.Empty; string strInsert = string.Empty; string strUpdate = String.Empty;
        Int32 iRowLen = 0;
    
        try
        {
            // The pad width starts as the digit count of the largest numeric ID in the master
            // table that matches the table name, e.g. 4 when that ID is 1250. An empty master
            // table gives an empty string here, which Convert.ToInt32 rejects, so the method then
            // returns false.
            if (strTablename.ToUpper().Contains("ITEM"))
            {
                iRowLen = Convert.ToInt32(ReturnScaler(" select len(max(cast(id as int))) from  ItemMaster ",odbcCmd)); // length of the last item id
            }
            else if (strTablename.ToUpper().Contains("CUSTOMER"))
            {
                iRowLen = Convert.ToInt32(ReturnScaler(" select len(max(cast(id as int))) from  CustomerMaster ", odbcCmd)); // length of the last customer id
            }
            else if (strTablename.ToUpper().Contains("DISTRIBUTOR"))
            {
                iRowLen = Convert.ToInt32(ReturnScaler(" select len(max(cast(id as int))) from  DistributorMaster ",odbcCmd)); // length of the last distributor id
            }

            // In multi-client mode the chosen tracker table name is turned into posted table names
            // joined with the client alias, such as TableName_Alias; the CASE expression can yield
            // several names separated by commas.
            if (isMultiClient)
            {
                strQuery = " select case when tracker.TableName=? then tracker.TableName+'_'+ClientMaster.ClientAlias else tracker.TableName+'_'+ClientMaster.ClientAlias+','+tracker.TableName+'Competition'+'_'+ClientMaster.ClientAlias end as 'PostedTableName' , tracker.ID as 'TrackerID' ," +
                            " 'Tracker_'+cast(tracker.ID as varchar) as 'TrackerTableName' ";    
                strQuery = strQuery + "from  tracker,ClientMaster ";
                strQuery = strQuery + " where ClientMaster.ClientId=tracker.ClientId "; 
                strQuery = strQuery + " and ClientMaster.ClientId=? and Tracker.TableName=?";

                odbcCmd.CommandText = strQuery;
                // The values follow the three placeholders in order: the CASE comparison, the
                // client ID, then the table name.
                SetParameters(odbcCmd, strTablename, strClientIDSelected, strTablename);
                System.Data.Odbc.OdbcDataReader rdrReturn = odbcCmd.ExecuteReader();
                // When several trackers match, the values from the last row read are kept.
                while (rdrReturn.Read())
                {
                    strTableToBeUpdate = rdrReturn[0].ToString();
                    strTrackerID = rdrReturn[1].ToString();
                    strTrackerTableName = rdrReturn[2].ToString();

                }
                // The reader is closed before the same command is reused on this connection, and
                // the parameters are cleared next.
                rdrReturn.Close();
                SetParameters(odbcCmd);
                strTablename = strTableToBeUpdate;
            }


            sFlag = true;
            
            int iValueExist = 0;

            // Each comma-separated name is processed in its own pass; a single name gives one
            // pass.
            string[] tableNames = strTablename.Split(',');

            foreach (string strtable in tableNames)
            {
                strTablename = strtable;

                // Column existence is checked through INFORMATION_SCHEMA by table and column name,
                // so the ALTER TABLE runs only when a classification is first used for that table.
                strCheckInsert = "SELECT count(*)  FROM  INFORMATION_SCHEMA.COLUMNS  WHERE  TABLE_NAME = ?" +
                                    "   AND COLUMN_NAME = ? ";

                // Parameters must be set before ReturnScaler, which only replaces CommandText, and
                // cleared afterwards so the ALTER TABLE runs with none.
                SetParameters(odbcCmd, strTablename, strClassificationSelected + "SEQUENCE");
                iValueExist = Convert.ToInt32(ReturnScaler(strCheckInsert, odbcCmd));
                SetParameters(odbcCmd);
                if (iValueExist == 0)
                {
                    // Identifiers cannot be bound as parameters, so table and column names are
                    // bracket-quoted through QuoteName instead.
                    strInsert = " Alter Table " + QuoteName(strTablename) + " Add  " + QuoteName(strClassificationSelected + "SEQUENCE") + " varchar(100)";

                    odbcCmd.CommandText = strInsert;
                    odbcCmd.ExecuteNonQuery();
                }

                // The derived table A holds one formatted label per saved subgroup in this
                // classification and client scope; the outer UPDATE joins it to the posted table
                // on the {classification}ID column.
                strUpdate = " UPDATE " + QuoteName(strTablename) + " SET " + QuoteName(strClassificationSelected + "SEQUENCE") + " = A.UpdateColumnVal  FROM " + QuoteName(strTablename) + ",\t";
                strUpdate = strUpdate + "(  Select distinct ClassificationSequence.ClassificationID ,";
                // The pad width is iRowLen, widened to the digit count of the item count when that
                // is larger. Example: sequence 7 with iRowLen 4 is left-padded with zeros to
                // '0007', so the label is "{0007}Name".
                int iPadWidth = Math.Max(iRowLen, lstClassification.Items.Count.ToString().Length);
                // RIGHT(REPLICATE('0', width) + sequence, width) left-pads with zeros; with width
                // 2, sequence 12 stays '12' and sequence 3 becomes '03'.
                strUpdate = strUpdate + "'{' +   RIGHT(REPLICATE('0', " + iPadWidth + ") + cast(ClassificationSequence.SEQUENCE  as varchar), " +
                    iPadWidth + ") +'}'+SubgroupMaster.Name as UpdateColumnVal, ";
                
                strUpdate = strUpdate + " ClassificationSequence.Classification from ClassificationSequence,SubgroupMaster,GroupApplicability ";
                strUpdate = strUpdate + "  where SubgroupMaster.GroupID=ClassificationSequence.Classification ";
                strUpdate = strUpdate + "  and SubgroupMaster.ID=ClassificationSequence.ClassificationID ";
                strUpdate = strUpdate + "  and ClassificationSequence.Classification=? ";

                string[] updateValues;
                // An empty client ID selects rows with NULL ClientID, which is how single-client
                // mode saves them; any other value is bound as a second parameter.
                if (strClientIDSelected != "")
                {
                    strUpdate = strUpdate + " and ClassificationSequence.ClientID=? ";
                    updateValues = new string[] { strClassificationSelected, strClientIDSelected };
                }
                else
                {
                    strUpdate = strUpdate + "  and ClassificationSequence.ClientID is null";
                    updateValues = new string[] { strClassificationSelected };
                }

                strUpdate = strUpdate + "  ) as A   WHERE " + QuoteName(strTablename) + "." + QuoteName(strClassificationSelected + "ID") + "=A.ClassificationID ";
               
                // updateValues is used again for the ALIASSEQUENCE pass, because the rewritten
                // statement keeps the same placeholders.
                SetParameters(odbcCmd, updateValues);
                odbcCmd.CommandText = strUpdate;
                odbcCmd.ExecuteNonQuery();

                SetParameters(odbcCmd, strTablename, strClassificationSelected + "ALIASSEQUENCE");
                iValueExist = Convert.ToInt32(ReturnScaler(strCheckInsert, odbcCmd));
                SetParameters(odbcCmd);
                if (iValueExist == 0)
                {
                    strInsert = " Alter Table " + QuoteName(strTablename) + " Add  " + QuoteName(strClassificationSelected + "ALIASSEQUENCE") + " varchar(100)";

                    odbcCmd.CommandText = strInsert;
                    odbcCmd.ExecuteNonQuery();
                }
                // The bracketed SEQUENCE column name appears as the SET target, so this replace
                // points the same UPDATE at the alias column without changing its FROM or WHERE
                // parts.
                strUpdate = strUpdate.Replace(QuoteName(strClassificationSelected + "SEQUENCE"), QuoteName(strClassificationSelected + "ALIASSEQUENCE"));

                SetParameters(odbcCmd, updateValues);
                odbcCmd.CommandText = strUpdate;
                odbcCmd.ExecuteNonQuery();
                SetParameters(odbcCmd);
            }


        }
        catch (Exception ex)
        {
            sFlag = false;
            exp.WriteToLog("in  ClientwiseClassificationSequence.aspx  UpdatePostedTable() ", ex.Message + " ErrorQuery" + strQuery);
            return sFlag;
        }
        sFlag = true;
        return sFlag;
    }
    /// <summary>
    /// Runs Query on the given command with whatever parameters it already holds and returns the
    /// first column of the first row as text. No row, NULL, or an OdbcException (which is logged)
    /// gives an empty string; any other exception type reaches the caller.
    /// </summary>
    public String ReturnScaler(string Query, System.Data.Odbc.OdbcCommand cmd)
    {
        var strReturnValue = "";
        try
        {

            cmd.CommandText = Query;
            // A timeout of 0 lets the command wait without limit.
            cmd.CommandTimeout = 0;
            object objGetReturnValue = cmd.ExecuteScalar();
            if (objGetReturnValue != null && objGetReturnValue != DBNull.Value)
            {
                strReturnValue = objGetReturnValue.ToString();
            }

        }
        catch (System.Data.Odbc.OdbcException Ex)
        {
            exp.WriteToLog("GenClass Class, ReturnScaler Function", Ex.ToString());
            return strReturnValue;
        }
        return strReturnValue;

    }       // end ReturnScaler()

    /// <summary>
    /// Runs a query on its own connection, outside any transaction, binding values to the ?
    /// placeholders in order. Fill opens and closes the connection itself, and the using blocks
    /// dispose of the connection, command and adapter afterwards.
    /// </summary>
    private DataSet ExecuteQuery(string strSql, params string[] values)
    {
        DataSet dsResult = new DataSet();
        using (OdbcConnection cnn = new OdbcConnection(strConnectionString))
        using (OdbcCommand cmd = new OdbcCommand(strSql, cnn))
        using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
        {
            SetParameters(cmd, values);
            da.Fill(dsResult);
        }
        return dsResult;
    }

    private static void SetParameters(OdbcCommand cmd, params string[] values)
    {
        cmd.Parameters.Clear();
        for (int i = 0; i < values.Length; i++)
        {
            cmd.Parameters.AddWithValue("@p" + i, values[i]);
        }
    }

    /// <summary>
    /// Wraps a name in square brackets and doubles any closing bracket inside it, so a]b becomes
    /// [a]]b].
    /// </summary>
    private static string QuoteName(string name)
    {
        return "[" + name.Replace("]", "]]") + "]";
    }

}
