/*
 * Shows the current user's dashboard favourite reports in a list box, lets the user reorder them
 * and saves the new order. Page_Load binds the list through fillCombo and FillDropDown on first
 * load. It can also apply one move given by the oldDispOrder, newDispOrder and itemId query
 * values. The Up and Down buttons move the selected entry, and btAdd_Click writes positions 1..n
 * back to favouritereportusers in list order and rebinds. btnUpdateDisp_Click looks up the
 * selected entry's stored order and opens ItemSequenceDetails.aspx in a popup.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Net.NetworkInformation;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

public partial class DashboardSequence : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    int maxCount;
    int firstAdd;
    Report Move = new Report();
    string buttonClick = "";
    /// <summary>
    /// Working values shared by the handlers; the page object lives for one request, so these start
    /// empty on every postback.
    /// </summary>
    string strConn, strsql, DispOrder, itemId;
    OdbcDataReader rdr;
    OdbcConnection conn = new OdbcConnection();
    OdbcCommand cmd;
    Export exp = new Export();
    /// <summary>
    /// oldItem is set only when Page_Load applies a query-string move.
    /// </summary>
    string oldItem, strItem;
    string valuesBeforeOperation ="";
    string valuesAfterOperation="";
    string UserId = "";
    AreaTree areaObj = new AreaTree();

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // A button disabled in the browser would not post itself, so the script disables it and
        // then starts the postback through the generated postback call, keeping a second click
        // from submitting twice.
        btnUpdateDisp.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btnUpdateDisp, "").ToString());
        btAdd.Attributes.Add("onclick", "this.disabled=true;" + this.ClientScript.GetPostBackEventReference(this.btAdd, "").ToString());
        Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before call to fillCombo()";
        strConn = ConfigurationSettings.AppSettings["connectionstring"];
        // Read before the try block, so a session with no LoginId throws here instead of being
        // logged.
        UserId = Session["LoginId"].ToString();
        // Re-disabled on every request; the move branch below and the Up and Down handlers, which
        // run after Page_Load, turn it back on, so Save is only available right after a move.
        btAdd.Enabled = false;
        try
        {
            if (!this.Page.IsPostBack)
            {
                fillCombo();
                string itemOldPos = Request.QueryString["oldDispOrder"];
                string itemNewPos = Request.QueryString["newDispOrder"];
                string itemId = Request.QueryString["itemId"];
                // Both positions are 1-based list positions; int.Parse throws FormatException on
                // non-numeric text, which the OdbcException handler does not catch.
                if (itemNewPos != null)
                {
                    if (int.Parse(itemNewPos) > lbDashboardSequence.Items.Count || int.Parse(itemNewPos) < 1
                        || itemOldPos == null || int.Parse(itemOldPos) < 1 || int.Parse(itemOldPos) > lbDashboardSequence.Items.Count)
                    {
                        lblErrorMsg.Text = "Display order should not greater than the number of Item level Sequences";
                    }
                    else
                    {
                        // Entry texts end in " (n)" from the query, so cutting at the last space
                        // leaves the bare title; the new entry gets the requested position as its
                        // number and the itemId query value as its value.
                        string itemName = lbDashboardSequence.Items[int.Parse(itemOldPos) - 1].Text.Remove(lbDashboardSequence.Items[int.Parse(itemOldPos) - 1].Text.LastIndexOf(' '));
                        System.Web.UI.WebControls.ListItem li = new System.Web.UI.WebControls.ListItem(itemName + " (" + itemNewPos + ")", itemId);
                        oldItem = lbDashboardSequence.Items[int.Parse(itemNewPos) - 1].Text.Remove(lbDashboardSequence.Items[int.Parse(itemNewPos) - 1].Text.LastIndexOf(' '));
                        System.Web.UI.WebControls.ListItem li2 = new System.Web.UI.WebControls.ListItem(oldItem + " (" + itemOldPos + ")", itemId);
                        // Example with five entries, old 2 and new 4: inserting at index 4 puts
                        // the copy after the fourth entry, then removing index 1 shifts it to
                        // index 3, the fourth position. Moving up, old 4 and new 2, removes index
                        // 3 first and inserts at index 1. Equal positions change nothing but still
                        // enable Save.
                        if ((int.Parse(itemOldPos) - int.Parse(itemNewPos)) < 0)
                        {
                            lbDashboardSequence.Items.Insert(int.Parse(itemNewPos), li);
                            lbDashboardSequence.Items.RemoveAt(int.Parse(itemOldPos) - 1);
                        }
                        else if ((int.Parse(itemOldPos) - int.Parse(itemNewPos)) > 0)
                        {
                            lbDashboardSequence.Items.RemoveAt(int.Parse(itemOldPos) - 1);
                            lbDashboardSequence.Items.Insert(int.Parse(itemNewPos) - 1, li);
                        }
                        btAdd.Enabled = true;
                    }
                }
                Session["ErrorPosition"] = "After call to fillCombo()";
                lbDashboardSequence.SelectedIndex = 0;
            }
            // oldItem is null unless a move was applied, which leaves only the fixed prefix.
            valuesBeforeOperation = "Item Sequence with Selected Item" + oldItem; 
        }
        catch (OdbcException oleExc)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In Page_Load() Function", oleExc.ToString());
        }

    }

    /// <summary>
    /// Rebinds the list from the database: each entry's text is the report title followed by its
    /// display order in parentheses, and its value is the favourite report id. ODBC failures inside
    /// FillDropDown are logged there, and it still returns its data set.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding lbItemSequence";
        try
        {
            // ODBC matches parameters by the position of the ? markers, not by name, so the one
            // user id passed on fills the userid condition.
            lbDashboardSequence.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], "select ID, reporttitle + ' ' + '(' +CAST(DisplayOrder AS varchar)+ ')' AS Name,"
                                            + " DisplayOrder from favouritereport, favouritereportusers where favouritereport.id=favouritereportusers.favouriteid and favouritereportusers.isdashboard = 1 and favouritereportusers.userid=? order by DisplayOrder", UserId);
            lbDashboardSequence.DataTextField = "Name";
            lbDashboardSequence.DataValueField = "id";
            lbDashboardSequence.DataBind();
            Session["ErrorPosition"] = "After binding lbItemSequence";
        }
        catch (OdbcException oleExc)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In fillCombo() Function", oleExc.ToString());
        }
    }
    //Create a function which returns a dataset
    public DataSet FillDropDown(string connectionString, string TableName)
    {
        // Passing null adds no parameter, so the query text must contain no ? markers.
        return FillDropDown(connectionString, TableName, null);
    }

    /// <summary>
    /// Runs the query text on a new connection and fills a DataSet whose table is named after that
    /// text; the list box binds to its first table. On an ODBC error the exception is logged and
    /// the data set is returned as it stands, possibly with no table.
    /// </summary>
    private DataSet FillDropDown(string connectionString, string TableName, string userId)
    {
        Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        DataSet ds = new DataSet();
        OdbcConnection cn = new OdbcConnection(connectionString);
        try
        {
            cn.Open();
            OdbcDataAdapter da = new OdbcDataAdapter(TableName, cn);
            // A timeout of 0 lets the query wait without limit.
            da.SelectCommand.CommandTimeout = 0;
            if (userId != null)
            {
                da.SelectCommand.Parameters.AddWithValue("@userid", userId);
            }
            da.Fill(ds, TableName);
            Session["ErrorPosition"] = "After da.Fill()";
            cn.Close();
        }
        catch (OdbcException oleExc)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In FillDropDown() Function", oleExc.ToString());
        }
        finally
        {
            // Closes the connection when Open succeeded but Fill failed; the Close inside the try
            // covers the normal path.
            if (cn.State == ConnectionState.Open)
            {
                cn.Close();
            }
        }
        return ds;
    }

    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        // Moves the selected entry up through Report.reorderList; nothing is written to the
        // database until Save is clicked.
        Move.reorderList(lbDashboardSequence, true);
        buttonClick = "Up";
        // The direction is kept in session so it survives the next postback.
        Session["sessbuttonClick"] = buttonClick;
    }
    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbDashboardSequence, false);
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;
    }
    /// <summary>
    /// Saves the order shown: the entry at index i gets DisplayOrder i+1 for this user, so entries
    /// A, B, C become 1, 2, 3. Each row is its own UPDATE on one open connection with no
    /// transaction, so rows updated before an ODBC error keep their new order, the error is logged
    /// and the list is not rebound.
    /// </summary>
    protected void btAdd_Click(object sender, EventArgs e)
    {
        try
        {
            Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In btAdd_Click()";
            Session["ErrorPosition"] = "Before Updation in itemmaster Table";
            maxCount = 0;
            maxCount = objGen.GetNextID(strConn, "Itemmaster", "DisplayOrder");
            firstAdd = maxCount + 1;
            string strCurRow = (string)Session["sessbuttonClick"];
            int k = 1;
            conn = new OdbcConnection(strConn);
            conn.Open();
            for (int i = 0; i < lbDashboardSequence.Items.Count; i++)
            {
                string itmname = lbDashboardSequence.Items[i].Text.Remove(lbDashboardSequence.Items[i].Text.LastIndexOf(' '));
                // Parameters must be added in the order of the ? markers: display order, favourite
                // id, user id.
                strsql = "Update favouritereportusers set Displayorder=? where favouriteid =? and userid=?";
                cmd = new OdbcCommand(strsql, conn);
                cmd.Parameters.AddWithValue("@Displayorder", k.ToString());
                cmd.Parameters.AddWithValue("@favouriteid", lbDashboardSequence.Items[i].Value);
                cmd.Parameters.AddWithValue("@userid", UserId);
                cmd.ExecuteNonQuery();
                k++;
            }
            // The audit entry takes the user from Session["UserId"], a different key from the
            // LoginId used for the updates, with a month/day/year timestamp.
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Changed Item Sequence", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            // Rebinding refreshes the " (n)" suffixes to the saved numbers.
            fillCombo();
            lbDashboardSequence.SelectedIndex = 0;
        }
        catch (OdbcException oleExc)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:btnAdd() Function", oleExc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    /// <summary>
    /// Looks up the selected entry's stored display order and id for this user, then writes a
    /// script that opens ItemSequenceDetails.aspx in a 500 by 300 popup with both values in the
    /// query string.
    /// </summary>
    protected void btnUpdateDisp_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In btnUpdateDisp_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        // This runs outside the try block, so text with no space throws here; a list with no
        // selection does nothing.
        if (lbDashboardSequence.SelectedIndex < 0)
        {
            return;
        }
        String itmnm = lbDashboardSequence.Items[lbDashboardSequence.SelectedIndex].Text.Remove(lbDashboardSequence.Items[lbDashboardSequence.SelectedIndex].Text.LastIndexOf(' '));
        try
        {
            strsql = "select favouriteid as Id,Displayorder from favouritereportusers where favouriteid =? and userid=?";
            conn = new OdbcConnection(strConn);
            conn.Open();
            cmd = new OdbcCommand(strsql, conn);
            cmd.Parameters.AddWithValue("@favouriteid", lbDashboardSequence.Items[lbDashboardSequence.SelectedIndex].Value);
            cmd.Parameters.AddWithValue("@userid", UserId);
            rdr = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After cmd.ExecuteReader()";
            // If several rows match, the last row's values are kept; if none match or the query
            // fails, itemId and DispOrder stay null and the URL carries empty values.
            while (rdr.Read())
            {
                itemId = rdr["id"].ToString();
                DispOrder = rdr["DisplayOrder"].ToString();
            }
        }
        catch (OdbcException oleExc)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In btnUpdateDisp_Click() Function", oleExc.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        string strPath = "ItemSequenceDetails.aspx?DispOrder=" + DispOrder + "&itemId=" + itemId;
        string strScript = "<Script language=javascript>mywin=window.open('','AddDisplayOrder','status=no,scrollbars=0,width=500,height=300,location=centre,top=200');" + "mywin.location.href='" + strPath + "';mywin.focus();</script>";
        // Response.Write sends the script ahead of the rendered page markup.
        Response.Write(strScript);
    }
    private void reArrange()
    {
    }
}
