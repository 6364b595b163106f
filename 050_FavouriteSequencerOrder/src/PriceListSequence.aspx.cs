/*
 * Lets a user reorder price lists in a list box, records each move, and writes the final order
 * back to PriceListMaster. The list is filled from PriceListMaster. Each entry shows "Description
 * (sequence)" as its text and the row Id as its value. The up and down buttons, or the order
 * numbers passed back in the query string, move entries and add rows to a change table kept in
 * Session. Saving sets Sequence to 1..n in the list's current order, writes one audit entry per
 * recorded change, then clears the table and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI; 
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.Odbc;
using System.Data.SqlClient;

using Excel = Microsoft.Office.Interop.Excel;

using System.Data;
 

public partial class PriceListSequence : System.Web.UI.Page
{
    /// <summary>
    /// The field values last only for the current request; the change table and the last button
    /// direction are carried between postbacks in Session.
    /// </summary>
    int maxCount,firstAdd;
    string strConn;
    string strsql,DispOrder,itemId;
    OdbcDataReader rdr;
    OdbcCommand cmd;
    GenClass objGen = new GenClass();
    string oldItem;
    String strItem;
    Report Move= new Report();
    String buttonClick = "";
    OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    String valuesBeforeOperation = "";
    string oldValue = string.Empty;
    string newValue = string.Empty;
    AreaTree areaObj = new AreaTree();
    DataTable dtPriceListSequenceChanges = new DataTable();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Each button is disabled in the browser as soon as it is clicked and then posted back by
        // script, so a second click cannot submit again.
        btnUpdateDisp.Attributes.Add("onclick", "this.disabled=true;" + GetPostBackEventReference(btnUpdateDisp));
        btAdd.Attributes.Add("onclick", "this.disabled=true;" + GetPostBackEventReference(btAdd));
        Session["ErrorLocation"] = "Error in PriceListSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before call to fillCombo()";
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        // Save stays disabled on every load until a move in this request enables it.
        btAdd.Enabled = false;       
        try
        {
            // If the page is navigated for the first time
            if (!this.Page.IsPostBack)
            {
                strItem = objGen.getLabelName("PriceList");
                // The label text drops the last two characters of the configured name and adds a
                // space.
                lblItemList.Text = strItem.Substring(0, strItem.Length - 2)+" ";
                fillCombo();
                String oldDispOrder = Request.QueryString["oldDispOrder"];
                String newDispOrder = Request.QueryString["newDispOrder"];
                String itemId = Request.QueryString["itemId"];
                // Without a newDispOrder in the query string this is a fresh visit, so an empty
                // change table is started in Session; otherwise the existing one is kept.
                if (newDispOrder == null)
                {
                    dtPriceListSequenceChanges.Columns.Add("OldValue");
                    dtPriceListSequenceChanges.Columns.Add("NewValue");
                    dtPriceListSequenceChanges.Columns.Add("Action");
                    Session["dtPriceListSequenceChanges"] = dtPriceListSequenceChanges;
                }
                if (newDispOrder != null)
                {
                    // Positions are 1-based, so a position above the item count cannot be placed.
                    if (int.Parse(newDispOrder) > lbPriceListSequence.Items.Count)
                    {
                        lblErrorMsg.Text = "Display order should not greater than the number of Item level Sequences";
                    }
                    else
                    {
                        dtPriceListSequenceChanges = (DataTable)Session["dtPriceListSequenceChanges"];
                        // LastIndexOf(' ') finds the space before the "(n)" suffix, so Remove
                        // keeps only the description.
                        string oldDispstring = lbPriceListSequence.Items[(int.Parse(oldDispOrder) - 1)].Text.Remove(lbPriceListSequence.Items[int.Parse(oldDispOrder) - 1].Text.LastIndexOf(' '));
                        ListItem newItem = new ListItem(oldDispstring + " (" + newDispOrder + ")", itemId);

                        oldItem = lbPriceListSequence.Items[(int.Parse(newDispOrder) - 1)].Text.Remove(lbPriceListSequence.Items[int.Parse(newDispOrder) - 1].Text.LastIndexOf(' '));
                        newValue = oldDispstring + " (" + newDispOrder + ")";
                        oldValue = oldDispstring + " (" + oldDispOrder + ")";
                        ListItem oldItemValue = new ListItem(oldItem + " (" + oldDispOrder + ")", itemId);
                        // Moving down, for example from 2 to 4, inserts at index 4 (after the
                        // current fourth item) and then removes index 1. The entries shift up, and
                        // the moved item ends at index 3, which is position 4. Moving up, for
                        // example from 4 to 2, removes index 3 and then inserts at index 1. Equal
                        // positions change nothing but are still logged.
                        if ((int.Parse(oldDispOrder) - int.Parse(newDispOrder)) < 0)
                        {
                            lbPriceListSequence.Items.Insert((int.Parse(newDispOrder)), newItem);
                            lbPriceListSequence.Items.RemoveAt(int.Parse(oldDispOrder) - 1);
                        }
                        else if ((int.Parse(oldDispOrder) - int.Parse(newDispOrder)) > 0)
                        {
                            lbPriceListSequence.Items.RemoveAt(int.Parse(oldDispOrder) - 1);
                            lbPriceListSequence.Items.Insert(int.Parse(newDispOrder) - 1, newItem);
                        }
                        btAdd.Enabled = true;


                        // Each move adds an "Update" row with the old and new "description
                        // (position)" text; these rows become audit entries on save.
                        dtPriceListSequenceChanges.Rows.Add(oldValue, newValue, "Update");
                        Session["dtPriceListSequenceChanges"] = dtPriceListSequenceChanges;
                    }
                }
                Session["ErrorPosition"] = "After call to fillCombo()";
                lbPriceListSequence.SelectedIndex = 0;
            }
            valuesBeforeOperation = "PriceListSequence with Selected Item" + oldItem;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListSequence.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }
    /// <summary>
    /// Binds the list box to the Name text and Id value. Rows with Sequence 0 sort last (as 9999),
    /// and ties sort by description.
    /// </summary>
    private void fillCombo()
    {
        try
        {
            lbPriceListSequence.DataSource = FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Select PriceListDescription + ' ' + '(' +CAST(sequence AS varchar)+ ')' AS Name,Id, Sequence DisplayOrder from PriceListMaster order by case when Sequence = 0 then 9999 else Sequence end, PriceListDescription");
            lbPriceListSequence.DataTextField = "Name";
            lbPriceListSequence.DataValueField = "id";
            lbPriceListSequence.DataBind();
            Session["ErrorPosition"] = "After binding lbPriceListSequence";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListSequence.aspx.cs:In fillCombo() Function", ex.ToString());
        }
    }
    /// <summary>
    /// The second argument is the SQL text and is also used as the name of the filled table. If an
    /// ODBC error occurs, it is logged and an empty or partly filled DataSet is returned.
    /// </summary>
    public DataSet FillDropDown(string connectionString, String TableName)
    {
        DataSet oDs = new DataSet();
        OdbcConnection oConn = new OdbcConnection(connectionString);
        try
        {
            oConn.Open();
            String strSql = TableName;
            OdbcDataAdapter da = new OdbcDataAdapter(strSql, oConn);
            // A timeout of 0 lets the query run without a time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(oDs, TableName);
            Session["ErrorPosition"] = "After da.Fill()";
            oConn.Close();

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListSequence.aspx.cs:In FillDropDown() Function", ex.ToString());
        }

        finally
        {
            if (oConn.State == ConnectionState.Open)
            {
                oConn.Close();
            }

        }
        return oDs;
    }
    /// <summary>
    /// Notes the selected item's text before Move.reorderList runs with true. It then selects the
    /// same Id again, so the text and index below refer to the moved item.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        dtPriceListSequenceChanges = (DataTable)Session["dtPriceListSequenceChanges"];
        String selVal=lbPriceListSequence.SelectedValue;
        oldValue = lbPriceListSequence.SelectedItem.Text;
        Move.reorderList(lbPriceListSequence, true);
        lbPriceListSequence.SelectedValue = selVal;

        // The new value pairs the description with the item's new 1-based position. For example,
        // "Retail (3)" at index 1 is logged as "Retail (2)". The displayed text keeps the old
        // number until the list is saved and reloaded.
        newValue = lbPriceListSequence.SelectedItem.Text.Substring(0, lbPriceListSequence.SelectedItem.Text.LastIndexOf(' ')) + " (" + (lbPriceListSequence.SelectedIndex + 1) + ")";
        dtPriceListSequenceChanges.Rows.Add(oldValue, newValue, "Update");

        buttonClick = "Up";
        Session["sessbuttonClick"] = buttonClick;
        Session["dtPriceListSequenceChanges"] = dtPriceListSequenceChanges;
    }
    /// <summary>
    /// Same as the up handler but passes false to reorderList and stores "Down".
    /// </summary>
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        dtPriceListSequenceChanges = (DataTable)Session["dtPriceListSequenceChanges"];
        String selVal = lbPriceListSequence.SelectedValue;
        oldValue = lbPriceListSequence.SelectedItem.Text;
        Move.reorderList(lbPriceListSequence, false);
        lbPriceListSequence.SelectedValue = selVal;

        newValue = lbPriceListSequence.SelectedItem.Text.Substring(0, lbPriceListSequence.SelectedItem.Text.LastIndexOf(' ')) + " (" + (lbPriceListSequence.SelectedIndex + 1) + ")";
        dtPriceListSequenceChanges.Rows.Add(oldValue, newValue, "Update");

        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;
        Session["dtPriceListSequenceChanges"] = dtPriceListSequenceChanges;
    }
    protected void btAdd_Click(object sender, EventArgs e)
    {        
        try
        {
            Session["ErrorLocation"] = "Error in PriceListSequence.aspx.cs:In btAdd_Click()";
            Session["ErrorPosition"] = "Before Updation in PriceListMaster Table";
            maxCount = 0;
            maxCount = objGen.GetNextID(strConn, "PriceListMaster", "Sequence");
            firstAdd = maxCount + 1;
            string buttonflag = (string)Session["sessbuttonClick"];
            int Counter = 1;
            conn = new OdbcConnection(strConn);
            conn.Open();
            dtPriceListSequenceChanges = (DataTable)Session["dtPriceListSequenceChanges"];
            // Renumbers every entry from 1 in displayed order, keyed by its Id. The stored
            // sequences therefore match the list no matter which moves were made.
            for (int i = 0; i < lbPriceListSequence.Items.Count; i++)
            {
                string prodname = lbPriceListSequence.Items[i].Text.Remove(lbPriceListSequence.Items[i].Text.LastIndexOf(' '));
                strsql = "Update PriceListMaster set Sequence = ? where id = ?";
                cmd = new OdbcCommand(strsql, conn);
                cmd.Parameters.AddWithValue("@Sequence", Counter.ToString());
                cmd.Parameters.AddWithValue("@Id", lbPriceListSequence.Items[i].Value);
                cmd.ExecuteNonQuery();
                Counter = Counter + 1;
            }
            // Writes one audit entry per recorded change, formatted as "Update,Old value:...,New
            // value:...".
            for (int i = 0; i < dtPriceListSequenceChanges.Rows.Count; i++)
            {
                newValue = dtPriceListSequenceChanges.Rows[i]["Action"].ToString() + ",Old value:" + dtPriceListSequenceChanges.Rows[i]["OldValue"].ToString() + ",New value:" + dtPriceListSequenceChanges.Rows[i]["NewValue"].ToString();
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Sequence Update - " + newValue, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
            // After saving, the change table is emptied and the list is reloaded with the new
            // sequence numbers.
            dtPriceListSequenceChanges.Clear();
            Session["dtPriceListSequenceChanges"] = dtPriceListSequenceChanges;
            fillCombo();
            lbPriceListSequence.SelectedIndex = 0;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListSequence.aspx.cs:btnAdd() Function", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
        
    }
    /// <summary>
    /// Looks up the selected price list's Id and sequence by its description, then opens
    /// PriceListSequenceDetails.aspx in a popup with both values.
    /// </summary>
    protected void btnUpdateDisp_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in PriceListSequence.aspx.cs:In btnUpdateDisp_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        string strItem=lbPriceListSequence.Items[lbPriceListSequence.SelectedIndex].Text;
        string itemname = strItem.Remove(strItem.LastIndexOf(' '));
		 try {
                strsql = "select Id, Sequence Displayorder from PriceListMaster where PriceListDescription = ?";

                conn = new OdbcConnection(strConn);
                conn.Open();
                cmd = new OdbcCommand(strsql, conn);
                cmd.Parameters.AddWithValue("@PriceListDescription", itemname);
                rdr = cmd.ExecuteReader();
                Session["ErrorPosition"] = "After cmd.ExecuteReader()";
                // If more than one row shares the description, the values from the last row read
                // are used.
                while (rdr.Read())
                {
                    itemId = rdr["id"].ToString();
                    DispOrder = rdr["DisplayOrder"].ToString();
                }
            }
        catch (OdbcException ex)
        {
            exp.WriteToLog("PriceListSequence.aspx.cs:In btnUpdateDisp_Click() Function", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open) { conn.Close(); }
        }
        string url = "PriceListSequenceDetails.aspx?DispOrder=" + DispOrder + "&itemId=" + itemId;
        // The script is written straight into the response and opens or reuses a window named
        // AddDisplayOrder, which then loads the details URL.
        string js = "<Script language=javascript>mywin=window.open('','AddDisplayOrder','status=no,scrollbars=0,width=500,height=300,location=centre,top=200');mywin.location.href='" + url + "';mywin.focus();</script>";
        Response.Write(js);
    }
    protected void btnUpdatePriceList_Click(object sender, EventArgs e)
    {
        string connectionFlag = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlConnection sqlConn = new SqlConnection(connectionFlag);
        try
        {
            lblMessage.Text = "";
            errLbl.Text = "";
            // Runs the stored procedure through FillCombo; a first cell of "0" in its result is
            // treated as failure.
            DataSet dsFill = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "EXEC prUpdateTransactionTableForPriceList");
            if ((dsFill != null) && (dsFill.Tables[0].Rows[0][0].ToString() == "0"))
            {
                exp.WriteToLog("PriceListSequence.aspx.cs:In btnUpdatePriceList_Click()", "Error in procedure prUpdateTransactionTableForPriceList,transaction aborted.Please check ERRORLOG table for more details.");
                lblMessage.Text = "Error While Updating Transaction table.";
            }
            else
            {
                lblMessage.Text = "Update Price List Completed Succesfully.";
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Price List Sequence - Updated transaction table.", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            }
        }
        catch (Exception ex)
        {
            errLbl.Text = "Error while Update Price List";
            exp.WriteToLog("PriceListSequence:In btnUpdatePriceList_Click Function.Please check ERRORLOG table for more details.", ex.ToString());
        }
    }

}
