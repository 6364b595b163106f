/*
 * Lists the area levels in their stored sequence, lets the user reorder them, and writes the new
 * order back to the AreaLevelSequence table. On first load, Page_Load binds the list through
 * fillCombo and FillDropDown and can apply one move described by the oldDispOrder, newDispOrder
 * and levelId query values. The up and down buttons move items through Move.reorderList and enable
 * the save button. btAdd_Click then stores positions 1..n as SeqNo, with an audit entry before and
 * after each row, and rebinds the list. The other two buttons open AreaLevelDetails.aspx in a
 * popup, either for the selected level or in add mode.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class AreaLevelListing : System.Web.UI.Page
{
    GenClass getItems = new GenClass();
    Report Move = new Report();
    string buttonClick = "";
    OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    /// <summary>
    /// Rebuilt on every request in Page_Load. btAdd_Click logs it as the audit text before each row
    /// update.
    /// </summary>
    string valuesBeforeOperation = "";
    string valuesAfterOperation = "";
    AreaTree areaObj = new AreaTree();
    private int maxCount;
    private int firstAdd;
    string strConn;
    string strsql;
    private string DispOrder;
    private string levelId;
    string dispFlag = "";
    OdbcDataReader rdr;
    OdbcCommand cmd;
    /// <summary>
    /// Set only when a query-string move is applied. On postbacks it is null, so the audit text
    /// ends right after "Item".
    /// </summary>
    string oldItem;
    string strArea = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaLevelListing.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before call to fillCombo()";
        strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
        // The labels below keep all but the last two characters of this text, so "Abcdefg" gives
        // "Abcde Level Sequence". Text shorter than two characters makes Substring throw, and that
        // happens outside the try.
        strArea = getItems.getLabelName("AREA");

        lblTitle.Text = strArea.Substring(0, (strArea.Length - 2)) + " Level Sequence";
        lblArea.Text = strArea.Substring(0, (strArea.Length - 2)) + " Levels";
        // Save stays off unless a move is applied on this request.
        btAdd.Enabled = false;
        try
        {
            if (!Page.IsPostBack)
            {
                fillCombo();
                string strOldDispOrder = Request.QueryString["oldDispOrder"];
                string strNewDispOrder = Request.QueryString["newDispOrder"];
                string strLevelId = Request.QueryString["levelId"];
                if (strNewDispOrder != null)
                {
                    // The new position is 1-based; a value below 1, above the item count, or
                    // non-numeric gives this message.
                    int newOrder;
                    if (!int.TryParse(strNewDispOrder, out newOrder) || newOrder < 1 || newOrder > lbAreaLevel.Items.Count)
                    {

                        lblErrorMsg.Text = "Display order should not greater than the number of Area level Sequences";
                    }
                    else
                    {
                        // Item text has the form "Name (SeqNo)" from the fillCombo query, so
                        // removing from the last space strips " (n)". For example, "District (3)"
                        // becomes "District". This index is parsed without a check, so a missing
                        // or non-numeric oldDispOrder throws, and the OdbcException handler does
                        // not catch it.
                        string oldItem1 = lbAreaLevel.Items[int.Parse(strOldDispOrder) - 1].Text.Remove(lbAreaLevel.Items[int.Parse(strOldDispOrder) - 1].Text.LastIndexOf(' '));
                        // The moved entry is relabelled with its new position and takes the
                        // levelId passed in the query string as its value.
                        ListItem li = new ListItem(oldItem1 + " (" + strNewDispOrder + ")", strLevelId);
                        oldItem = lbAreaLevel.Items[int.Parse(strNewDispOrder) - 1].Text.Remove(lbAreaLevel.Items[int.Parse(strNewDispOrder) - 1].Text.LastIndexOf(' '));
                        ListItem oldLi = new ListItem(oldItem + " (" + strOldDispOrder + ")", strLevelId);
                        // Moving down inserts one past the new position and then removes the old
                        // index, which has not shifted because the insert is at a later position,
                        // so the item settles at the new position; moving up removes
                        // first so the insert index is not shifted by the item being moved. Equal
                        // positions change nothing.
                        if ((int.Parse(strOldDispOrder) - int.Parse(strNewDispOrder)) < 0)
                        {
                            // Example with A(1), B(2), C(3), old 1 and new 3: inserting at index 3
                            // gives A, B, C, A', and removing index 0 leaves B, C, A'.
                            lbAreaLevel.Items.Insert(int.Parse(strNewDispOrder), li);
                            lbAreaLevel.Items.RemoveAt(int.Parse(strOldDispOrder) - 1);
                        }
                        else if ((int.Parse(strOldDispOrder) - int.Parse(strNewDispOrder)) > 0)
                        {
                            // Example with old 3 and new 1: removing index 2 leaves A, B, and
                            // inserting at index 0 gives C', A, B.
                            lbAreaLevel.Items.RemoveAt(int.Parse(strOldDispOrder) - 1);
                            lbAreaLevel.Items.Insert(int.Parse(strNewDispOrder) - 1, li);
                        }
                        btAdd.Enabled = true;
                    }
                }
                Session["ErrorPosition"] = "After call to fillCombo()";
                lbAreaLevel.SelectedIndex = 0;
            }
            valuesBeforeOperation = "Before Changes in Area Level Sequence Record with Item" + oldItem;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaLevelListing.aspx.cs:In Page_Load() Function", ex.ToString());
        }

    }
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in AreaLevelListing.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding lbAreaLevel";
        try
        {
            // The display text is "LevelName (SeqNo)", and COUNTRY rows are left out. Rows whose
            // SeqNo is 0 sort after all numbered rows because they are mapped to 9999, with ties
            // broken by name.
            lbAreaLevel.DataSource = FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT LevelName + ' ' + '(' +CAST(SeqNo AS varchar)+ ')' AS LevelName,LevelId, SeqNo from AreaLevelSequence where LevelName <> 'COUNTRY' order by case when SeqNo = 0 then 9999 else SeqNo end, LevelName");
            lbAreaLevel.DataTextField = "LevelName";
            lbAreaLevel.DataValueField = "Levelid";
            lbAreaLevel.DataBind();
            Session["ErrorPosition"] = "After binding lbAreaLevel";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In fillCombo() Function", ex.ToString());
        }
    }
    /// <summary>
    /// The second argument is a complete SQL statement, and it also becomes the name of the filled
    /// table. A CommandTimeout of 0 means the query waits without limit. On an ODBC error, the
    /// failure is logged and the DataSet comes back empty.
    /// </summary>
    public DataSet FillDropDown(String connectionString, string TableName)
    {
        Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        DataSet ds = new DataSet();
        try
        {
            OdbcConnection connection = new OdbcConnection(connectionString);
            connection.Open();
            OdbcDataAdapter da = new OdbcDataAdapter(TableName, connection) { SelectCommand = { CommandTimeout = 0 } };
            da.Fill(ds, TableName);
            Session["ErrorPosition"] = "After da.Fill()";
            connection.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In FillDropDown() Function", ex.ToString());
        }
        return ds;
    }

    /// <summary>
    /// Moves the selection up (true) or down (false in the next handler), enables saving, and
    /// records the direction under the session key sessbuttonClick.
    /// </summary>
    protected void btnRowsUP_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbAreaLevel, true);
        buttonClick = "Up";
        Session["sessbuttonClick"] = buttonClick;
    }

    protected void btnRowDown_Click(object sender, EventArgs e)
    {
        btAdd.Enabled = true;
        Move.reorderList(lbAreaLevel, false);
        buttonClick = "Down";
        Session["sessbuttonClick"] = buttonClick;

    }

    /// <summary>
    /// Walks the list in its current order and gives each row the SeqNo equal to its 1-based
    /// position. For example, "B (2)", "A (1)" gives B SeqNo 1 and A SeqNo 2. Rows are matched on
    /// the item value, which is the level id. Each update opens and closes its own connection, sits
    /// outside any transaction, and is wrapped by an audit entry before and after.
    /// </summary>
    protected void btAdd_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaLevelListing.aspx.cs:In btAdd_Click()";
        Session["ErrorPosition"] = "Before Updation in AreaLevelSequence Table";
        maxCount = 0;
        maxCount = getItems.GetNextID(strConn, "AreaLevelSequence", "SeqNo");
        firstAdd = maxCount + 1;
        int strDispOrder;
        strDispOrder = 1;
        for (int i = 0; i < lbAreaLevel.Items.Count; i++)
        {
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesBeforeOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            string strLevelName = lbAreaLevel.Items[i].Text.Remove(lbAreaLevel.Items[i].Text.LastIndexOf(' '));
            strsql = "Update AreaLevelSequence set SeqNo=? where levelid =?";
            valuesAfterOperation = "After Updated Record From AreaLevelSequence with SeqNo " + strDispOrder + " And Name=" + lbAreaLevel.Items[i].Text;

            conn = new OdbcConnection(strConn);
            conn.Open();

            cmd = new OdbcCommand(strsql, conn);
            // ODBC binds the ? placeholders by position, so these must be added as SeqNo and then
            // levelid; the parameter names are not used for binding.
            cmd.Parameters.AddWithValue("@SeqNo", strDispOrder.ToString());
            cmd.Parameters.AddWithValue("@levelid", lbAreaLevel.Items[i].Value);
            cmd.ExecuteNonQuery();
            conn.Close();
            areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            strDispOrder++;
        }
        try
        {
            // Rebinding reloads from the table, so the labels show the SeqNo values just written.
            fillCombo();

        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ItemSequence.aspx.cs:In btAdd_Click() Function", ex.ToString());
        }
        lbAreaLevel.SelectedIndex = 0;
    }
    protected void btnUpdateDisp_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSequence.aspx.cs:In btnUpdateDisp_Click()";
        Session["ErrorPosition"] = "Before Select Query";
        // An item must be selected; with a SelectedIndex of -1 nothing is done.
        if (lbAreaLevel.SelectedIndex < 0)
        {
            return;
        }
        // Strips the " (n)" suffix so the level can be looked up by its bare name.
        string strselectedItem = lbAreaLevel.Items[lbAreaLevel.SelectedIndex].Text.Remove(lbAreaLevel.Items[lbAreaLevel.SelectedIndex].Text.LastIndexOf(' '));
        try
        {
            strsql = "select levelid,Seqno from AreaLevelSequence where levelname =?";
            conn = new OdbcConnection(strConn);
            conn.Open();

            cmd = new OdbcCommand(strsql, conn);
            cmd.Parameters.AddWithValue("@levelname", strselectedItem);
            rdr = cmd.ExecuteReader();
            Session["ErrorPosition"] = "After cmd.ExecuteReader()";
            // If several rows share the name, the last row read wins. If no row matches, levelId
            // and DispOrder stay null and the URL carries empty values.
            while (rdr.Read())
            {
                levelId = rdr["levelid"].ToString();
                DispOrder = rdr["Seqno"].ToString();
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaLevelListing.aspx.cs:In btnUpdateDisp_Click() Function", ex.ToString());
        }
        finally
        {
            if (rdr != null)
            {
                rdr.Close();
            }
            conn.Close();
        }
        string sbURL;
        sbURL = "AreaLevelDetails.aspx?DispOrder=" + DispOrder + "&levelId=" + levelId;
        string scriptString;
        // The script is written into the response ahead of the page markup. It opens a named popup
        // window and then points it at the details URL.
        scriptString = "<Script language=javascript>mywin=window.open('','AddDisplayOrder','status=no,scrollbars=0,width=400,height=150,location=centre,top=200,left=200');mywin.location.href='" + sbURL + "';mywin.focus();</script>";
        Response.Write(scriptString);
    }

    protected void btnAddLevel_Click(object sender, EventArgs e)
    {
        dispFlag = "AddLevel";
        string sbURL;
        // dispFlag=AddLevel tells the details page to add a level instead of editing one.
        sbURL = "AreaLevelDetails.aspx?dispFlag=" + dispFlag;
        string scriptString;
        scriptString = "<Script language=javascript>mywin=window.open('','AddSeqNo','status=no,scrollbars=0,width=400,height=150,location=centre,top=200,left=200');mywin.location.href='" + sbURL + "';mywin.focus();</script>";
        Response.Write(scriptString);
    }
    protected void lbAreaLevel_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
}
