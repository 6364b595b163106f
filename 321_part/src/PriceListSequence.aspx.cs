/*
 * Lets a user reorder price lists shown in a list box, where each item's text is the description
 * followed by its sequence in parentheses and its value is the PriceListMaster Id. Reorders come
 * from the up and down buttons, or from the oldDispOrder and newDispOrder query-string values on a
 * first load. Each reorder is appended to a change table kept in
 * Session["dtPriceListSequenceChanges"]. btAdd_Click writes the list box order back as Sequence
 * 1..n, writes one audit entry per recorded change, clears the table and reloads the list.
 * btnUpdateDisp_Click opens a popup for the selected item's order, and btnUpdatePriceList_Click
 * runs a stored procedure and reports its outcome.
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
using System.Data.SqlClient;
public partial class PriceListSequence : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    /// <summary>
    /// Report instance whose reorderList shifts the selected list box item up or down.
    /// </summary>
    Report Move = new Report();
    string buttonClick = "";       
    OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    int maxCount, firstAdd;
    string strConn, strsql, DispOrder, itemId;
    OdbcDataReader rdr;
    OdbcCommand cmd;
    string oldItem, strItem;
    string valuesBeforeOperation = "";
    AreaTree areaObj = new AreaTree();
    string oldValue = string.Empty;
    string newValue = string.Empty;
    /// <summary>
    /// Holds a per-request reference to the change table; handlers reload it from session before
    /// adding rows and store it back afterwards.
    /// </summary>
    DataTable dtPriceListSequenceChanges = new DataTable();
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // Each button disables itself in the browser before posting back, so a second click cannot
        // submit the same action again while the first is in progress.
        btnUpdateDisp.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnUpdateDisp, "").ToString());   
        btAdd.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btAdd, "").ToString());   
        Session["ErrorLocation"] = "Error in PriceListSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before call to fillCombo()";
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        
        // Saving stays disabled on every request until a reorder in that same request enables it.
        btAdd.Enabled = false;
        try
        {
            if (!this.Page.IsPostBack)
            {
                strItem = objGen.getLabelName("PriceList");
                // The label text drops the last two characters of the configured label name and
                // adds a space.
                lblItemList.Text = strItem.Substring(0, strItem.Length - 2) + " ";
          
                fillCombo();
                string oldDispOrder = Request.QueryString["oldDispOrder"];
                string newDispOrder = Request.QueryString["newDispOrder"];
                string Itemid = Request.QueryString["itemId"];
                
                // A fresh change table with OldValue, NewValue and Action columns is created only
                // when no reorder arrives in the query string; otherwise the table already in
                // session is extended.
                if (newDispOrder == null)
                {
                    dtPriceListSequenceChanges.Columns.Add("OldValue");
                    dtPriceListSequenceChanges.Columns.Add("NewValue");
                    dtPriceListSequenceChanges.Columns.Add("Action");
                    Session["dtPriceListSequenceChanges"] = dtPriceListSequenceChanges;
                }
                if (newDispOrder != null)
                {
                    // newDispOrder is 1-based, so any value above the item count is rejected with
                    // a message and the list stays as loaded.
                    if (int.Parse(newDispOrder) > lbPriceListSequence.Items.Count)
                    {
                        lblErrorMsg.Text = "Display order should not greater than the number of Item level Sequences";
                    }
                    else
                    {
                        dtPriceListSequenceChanges = (DataTable)Session["dtPriceListSequenceChanges"];
                        // Removing from the last space drops the trailing " (n)" suffix, so
                        // "Retail (3)" becomes "Retail". Text without a space makes LastIndexOf
                        // return -1, and Remove then throws.
                        string unit = lbPriceListSequence.Items[int.Parse(oldDispOrder) - 1].Text.Remove(lbPriceListSequence.Items[int.Parse(oldDispOrder) - 1].Text.LastIndexOf(' '));
                        // The moved item gets the new number in its text and the itemId from the
                        // query string as its value.
                        ListItem Oldlisrtitem = new ListItem(unit + " (" + newDispOrder + ")", Itemid);
                        oldItem = lbPriceListSequence.Items[int.Parse(newDispOrder) - 1].Text.Remove(lbPriceListSequence.Items[int.Parse(newDispOrder) - 1].Text.LastIndexOf(' '));
                        newValue = unit + " (" + newDispOrder + ")";
                        oldValue = unit + " (" + oldDispOrder + ")";
                        ListItem Newlisrtitem = new ListItem(oldItem + " (" + oldDispOrder + ")", Itemid);
                        // When moving down, the insert goes at index newDispOrder before the old
                        // slot is removed. For example, with old 2 and new 4, it inserts at index
                        // 4 and removes index 1, so the item ends at index 3, which is position 4.
                        if ((int.Parse(oldDispOrder) - int.Parse(newDispOrder)) < 0)
                        {
                            lbPriceListSequence.Items.Insert(int.Parse(newDispOrder), Oldlisrtitem);
                            lbPriceListSequence.Items.RemoveAt(int.Parse(oldDispOrder) - 1);
                        }
                        else if ((int.Parse(oldDispOrder) - int.Parse(newDispOrder)) > 0)
                        {
                            // When moving up, the old slot is removed first and the insert goes at
                            // newDispOrder - 1. For example, with old 4 and new 2, it removes
                            // index 3 and inserts at index 1.
                            lbPriceListSequence.Items.RemoveAt(int.Parse(oldDispOrder) - 1);
                            lbPriceListSequence.Items.Insert(int.Parse(newDispOrder) - 1, Oldlisrtitem);
                        }
                        // When the old and new orders are equal, no item moves, but saving is
                        // still enabled and a change row is still logged. Other items keep their
                        // old numbers in their text until btAdd_Click reloads the list.
                        btAdd.Enabled = true;  
                        dtPriceListSequenceChanges.Rows.Add(oldValue, newValue, "Update");
                        Session["dtPriceListSequenceChanges"] = dtPriceListSequenceChanges;
                    }
                }
                Session["ErrorPosition"] = "After call to fillCombo()";
                // The first item is selected by default so the up, down and popup buttons have a
                // selection to work on.
                lbPriceListSequence.SelectedIndex = 0;
            }
            valuesBeforeOperation = "PriceListSequence with Selected Item" + oldItem;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("PriceListSequence.aspx.cs:In Page_Load() Function", Ex.ToString());
        }
    }
    private void fillCombo()
    {
        try
        {
            // Sequence 0 is sorted as 9999, so unsequenced price lists fall after numbered ones,
            // with ties ordered by description. Name yields text such as "Retail (3)".
            lbPriceListSequence.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "Select PriceListDescription + ' ' + '(' +CAST(sequence AS varchar)+ ')' AS Name,Id, Sequence DisplayOrder from PriceListMaster order by case when Sequence = 0 then 9999 else Sequence end, PriceListDescription");
            lbPriceListSequence.DataTextField = "Name";
            lbPriceListSequence.DataValueField = "id";
            lbPriceListSequence.DataBind();
            Session["ErrorPosition"] = "After binding lbPriceListSequence";
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("PriceListSequence.aspx.cs:In fillCombo() Function", Ex.ToString());
        }

    }
    /// <summary>
    /// Runs the SQL passed as the second argument and fills a table named by that same text. On an
    /// OdbcException, the error is logged and an empty DataSet is returned.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName)
    {
        DataSet ds = new DataSet();

        OdbcConnection conn = new OdbcConnection(connectionString);
        try
        {
            conn.Open();
            OdbcDataAdapter da = new OdbcDataAdapter(TableName, conn);
            // A command timeout of 0 makes the adapter wait with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, TableName);
            Session["ErrorPosition"] = "After da.Fill()";
            conn.Close();
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("PriceListSequence.aspx.cs:In FillDropDown() Function", Ex.ToString());
        }
        finally
        {
            // Closes the connection when Fill throws before the close inside the try block is
            // reached.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return ds;
        
    }
    /// <summary>
    /// Records the item's text before the move, shifts the item with reorderList, then reselects it
    /// by value because its index has changed.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true; 
        dtPriceListSequenceChanges = (DataTable)Session["dtPriceListSequenceChanges"];
        string tempValue = lbPriceListSequence.SelectedValue;
        oldValue = lbPriceListSequence.SelectedItem.Text;
        Move.reorderList(lbPriceListSequence, true);
        lbPriceListSequence.SelectedValue = tempValue;
        // Only the logged value is renumbered; the list box text keeps the old number. For
        // example, "Retail (3)" moved to index 1 logs "Retail (2)" but still shows "(3)".
        newValue = lbPriceListSequence.SelectedItem.Text.Substring(0, lbPriceListSequence.SelectedItem.Text.LastIndexOf(' '));
        newValue = newValue + " (" + (lbPriceListSequence.SelectedIndex + 1) + ")";
        dtPriceListSequenceChanges.Rows.Add(oldValue, newValue, "Update");
       
        buttonClick = "Up";
        Session["sessbuttonClick"] = buttonClick;
        Session["dtPriceListSequenceChanges"] = dtPriceListSequenceChanges;
    }
    /// <summary>
    /// Mirrors btnRowsUP_Click, with reorderList told to move the item down.
    /// </summary>
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        dtPriceListSequenceChanges = (DataTable)Session["dtPriceListSequenceChanges"];
        string tempValue = lbPriceListSequence.SelectedValue;
        oldValue = lbPriceListSequence.SelectedItem.Text;
        Move.reorderList(lbPriceListSequence, false);
        lbPriceListSequence.SelectedValue = tempValue;
        newValue = lbPriceListSequence.SelectedItem.Text.Substring(0, lbPriceListSequence.SelectedItem.Text.LastIndexOf(' '));
        newValue = newValue + " (" + (lbPriceListSequence.SelectedIndex + 1) + ")";
        dtPriceListSequenceChanges.Rows.Add(oldValue, newValue, "Update");
       
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;
        Session["dtPriceListSequenceChanges"] = dtPriceListSequenceChanges;
    }
    /// <summary>
    /// Persists the list box order by giving every item's Id a Sequence equal to its 1-based
    /// position, so the first item gets 1 and the second gets 2.
    /// </summary>
    protected void btAdd_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in PriceListSequence.aspx.cs:In btAdd_Click()";
            Session["ErrorPosition"] = "Before Updation in PriceListMaster Table";
            maxCount = 0;
            maxCount = objGen.GetNextID(strConn, "PriceListMaster", "Sequence");
            firstAdd = maxCount + 1;           
            buttonClick = (string)Session["sessbuttonClick"];
            int sequence = 1;
            conn = new OdbcConnection(strConn);
            conn.Open();
            dtPriceListSequenceChanges = (DataTable)Session["dtPriceListSequenceChanges"];
            for (int i = 0; i < lbPriceListSequence.Items.Count; i++)
            {
                string Unit = lbPriceListSequence.Items[i].Text.Remove(lbPriceListSequence.Items[i].Text.LastIndexOf(' '));
                // ODBC binds ? markers by position, so the Sequence parameter must be added before
                // the Id parameter.
                strsql = "Update PriceListMaster set Sequence = ? where id = ?";
                cmd = new OdbcCommand(strsql, conn);
                cmd.Parameters.AddWithValue("@Sequence", sequence.ToString());
                cmd.Parameters.AddWithValue("@Id", lbPriceListSequence.Items[i].Value);
                cmd.ExecuteNonQuery();
                sequence = sequence + 1;
            }
            // Writes one audit entry per recorded change, in recording order, formatted as
            // "Update,Old value:...,New value:...".
            for (int i = 0; i < dtPriceListSequenceChanges.Rows.Count; i++)
            {
                newValue = dtPriceListSequenceChanges.Rows[i]["Action"].ToString() + ",Old value:" + dtPriceListSequenceChanges.Rows[i]["OldValue"].ToString() + ",New value:" + dtPriceListSequenceChanges.Rows[i]["NewValue"].ToString();
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Sequence Update - " + newValue, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
            // Clearing the table after the audit write keeps the same changes from being logged
            // again on the next save.
            dtPriceListSequenceChanges.Rows.Clear();
            Session["dtPriceListSequenceChanges"] = dtPriceListSequenceChanges;
            // Reloading from the database refreshes every item's suffix to its saved sequence.
            fillCombo();
                lbPriceListSequence.SelectedIndex = 0;
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("PriceListSequence.aspx.cs:btnAdd() Function", Ex.ToString());
        }
        finally
        {
            // Closes the connection whether the updates finished or an OdbcException stopped them
            // partway through the list.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Looks up the selected price list's Id and stored Sequence by its description, then writes a
    /// script that opens PriceListSequenceDetails.aspx in a popup with both values in the query
    /// string.
    /// </summary>
    protected void btnUpdateDisp_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in PriceListSequence.aspx.cs:In btnUpdateDisp_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        // If nothing is selected, SelectedIndex is -1 and nothing is done.
        if (lbPriceListSequence.SelectedIndex < 0)
        {
            return;
        }
        // Stripping the " (n)" suffix leaves the description that is used as the lookup key.
        string lstitemValue = lbPriceListSequence.Items[lbPriceListSequence.SelectedIndex].Text.Remove(lbPriceListSequence.Items[lbPriceListSequence.SelectedIndex].Text.LastIndexOf(' '));
        try
        {
            strsql = "select Id, Sequence Displayorder from PriceListMaster where PriceListDescription = ?";
            conn = new OdbcConnection(strConn);
            conn.Open();
            cmd = new OdbcCommand(strsql, conn);
            cmd.Parameters.AddWithValue("@PriceListDescription", lstitemValue);
            rdr = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After cmd.ExecuteReader()";
            // If several rows share the description, the last one read wins. With no rows, itemId
            // and DispOrder stay null and the URL carries empty values.
            while (rdr.Read())
            {
                itemId = rdr["id"].ToString();
                DispOrder = rdr["DisplayOrder"].ToString();
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("PriceListSequence.aspx.cs:In btnUpdateDisp_Click() Function", Ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        string PopUpWindow = "PriceListSequenceDetails.aspx?DispOrder=" + DispOrder + "&itemId=" + itemId;
        string PopupScript = "<Script language=javascript>" +
       "mywin=window.open('','AddDisplayOrder','status=no,scrollbars=0,width=500,height=300,location=centre,top=200');" +
       "mywin.location.href='" + PopUpWindow + "';mywin.focus();" + "</script>";
        // The script is written straight into the response, so it runs when the browser loads the
        // returned page.
        Response.Write(PopupScript);

    }
    /// <summary>
    /// Runs prUpdateTransactionTableForPriceList through objGen.FillCombo and reads the first cell
    /// of the first row as a status, where "0" means the procedure failed.
    /// </summary>
    protected void btnUpdatePriceList_Click(object sender, EventArgs e)
    {
        string strSQlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlConnection objSqlConnection = new SqlConnection(strSQlConn); 
        try
        {            
            // Both labels are cleared so that only this run's outcome is shown.
            lblMessage.Text = "";
            errLbl.Text = "";
            
            DataSet dsResult = new DataSet();
            dsResult = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "EXEC prUpdateTransactionTableForPriceList");
            
            // A result with no table or no row throws here and ends in the catch block, which sets
            // errLbl instead of lblMessage.
            if (dsResult != null && dsResult.Tables[0].Rows[0][0].ToString() == "0")
            {
                exp.WriteToLog("PriceListSequence.aspx.cs:In btnUpdatePriceList_Click()", "Error in procedure prUpdateTransactionTableForPriceList,transaction aborted.Please check ERRORLOG table for more details.");
                lblMessage.Text = "Error While Updating Transaction table.";
            }
            else
            {               
                lblMessage.Text = "Update Price List Completed Succesfully.";
                // The audit entry is written only when the status is not "0".
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Sequence - Updated transaction table.", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
        }
        catch (Exception Ex)
        {
            errLbl.Text = "Error while Update Price List";
            exp.WriteToLog("PriceListSequence:In btnUpdatePriceList_Click Function.Please check ERRORLOG table for more details." , Ex.ToString());
        }

    }

}
