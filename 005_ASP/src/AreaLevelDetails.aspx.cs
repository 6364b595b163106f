/*
 * Runs a popup dialog that either adds a new area level or passes a changed sequence number back
 * to the listing page in the opening window. Page_Load reads the connection string and query
 * values on every request and, on first load, picks the mode: with no dispFlag it edits the
 * existing DispOrder, otherwise it clears the sequence box for a new entry. In edit mode
 * btnUpdate_Click hands the old and new order to AreaLevelListing.aspx through the opener's URL
 * and writes nothing itself; in add mode btnAddNew_Click checks for duplicates and calls Add,
 * which writes to AreaLevelSequence.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


public partial class AreaLevelDetails : System.Web.UI.Page
{
    #region DECLARATIONS
    OdbcConnection conn = new OdbcConnection();
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    #endregion

    #region EVENTHANDLERS

    /// <summary>
    /// Page fields are rebuilt on every request, so a value set in Page_Load such as oldDispOrder
    /// does not carry into a later postback; the handlers read it again from the query string or
    /// the controls.
    /// </summary>
    OdbcConnection con;
    OdbcCommand cmd;
    OdbcCommand cmdAdd;
    OdbcCommand cmdUpdate;
    OdbcDataReader rdr;
    string strConn;
    string levelId;
    string updateSql;
    string dispFlag;
    string selectQuery;
    string query;
    string itemId;
    string strsql;
    int oldDispOrder;
    int newDispOrder;

    /// <summary>
    /// Runs before the button handlers on every request, postbacks included, so strConn is set by
    /// the time btnAddNew_Click uses it; the mode setup below runs only on first load.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // ErrorLocation and ErrorPosition are kept in session as a note of the step last reached;
        // later methods overwrite them as they go.
        Session["ErrorLocation"] = "Error in AreaLevelDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before ConnectionString";
        try
        {
            strConn = System.Configuration.ConfigurationSettings.AppSettings["connectionstring"];
            Session["ErrorPosition"] = "Before ConnectionString";
        }
        catch (OdbcException errobj)
        {
            exp.WriteToLog("AreaLevelDetails.aspx.cs:In Page_Load() Function", errobj.ToString());
        }
        levelId = Request.QueryString["LevelId"];
        dispFlag = Request.QueryString["dispFlag"];
        if (!Page.IsPostBack)
        {
            // An empty or missing dispFlag selects edit mode: only the sequence number may change,
            // so the name field, its label, the Add button and RequiredFieldValidator2 are taken
            // out of play.
            if (dispFlag == "" || dispFlag == null)
            {
                lblName.Visible = false;
                txtLevelName.Visible = false;
                txtSeqNo.Text = Request.QueryString["DispOrder"];
                // DispOrder must be a whole number here; int.Parse throws otherwise.
                oldDispOrder = int.Parse(txtSeqNo.Text);                
                btnAddNew.Enabled = false;
                RequiredFieldValidator2.Visible = false;
                return;
            }
            else
            {
                // Add mode: the sequence box starts blank and Update is disabled.
                txtSeqNo.Text = "";
                btnUpdate.Enabled = false;
            }


        }
    }


    /// <summary>
    /// Makes no database change: it parses the original DispOrder from the query string and the new
    /// value from the text box, points the opener at AreaLevelListing.aspx with both orders and the
    /// level id so that page does the reordering, and closes this dialog. A non-numeric or
    /// out-of-range number is caught as FormatException or OverflowException and logged, and the
    /// dialog stays open because no script was written.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSequenceDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before updateSql";
        try {
            oldDispOrder = int.Parse(Request.QueryString["DispOrder"].ToString());
            newDispOrder = int.Parse(txtSeqNo.Text);
            levelId = Request.QueryString["LevelId"];

            // levelId is URL-encoded for the query string and then JavaScript-encoded because it
            // sits inside a single-quoted script literal; the two ints need neither.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelListing.aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&levelId=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(levelId)) + "'; }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        
        }
        catch (OdbcException errobj)
        {
            exp.WriteToLog("AreaLevelDetails.aspx.cs:In btnUpdate_Click() Function", errobj.ToString());
        }
        catch (FormatException errobj)
        {
            exp.WriteToLog("AreaLevelDetails.aspx.cs:In btnUpdate_Click() Function", errobj.ToString());
        }
        catch (OverflowException errobj)
        {
            exp.WriteToLog("AreaLevelDetails.aspx.cs:In btnUpdate_Click() Function", errobj.ToString());
        }
        }
    

    protected void btnCancel_Click(object sender, EventArgs e)
    {

        // Reloads the listing without any reorder values and closes the dialog.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelListing.aspx?Reload=100'; }</script>");
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    /// <summary>
    /// Rejects the entry when a row already has the same LevelName or SeqNo, except that a sequence
    /// number of exactly "0" skips the check, so several levels may share 0. Otherwise it takes a
    /// new id from GetNextID passed through FillZero with 10, writes audit entries around Add, and
    /// closes the dialog only if Add left no error.
    /// </summary>
    protected void btnAddNew_Click(object sender, EventArgs e)
    {
        selectQuery = "select * from AreaLevelSequence where LevelName=? OR SeqNo=?";
        conn = new OdbcConnection(strConn);
        conn.Open();
        Session["ErrorPosition"] = "After OdbcConnection";
        cmd = new OdbcCommand(selectQuery, conn);
        // ODBC placeholders are positional: the values bind to the two ? marks in the order added,
        // whatever names are given.
        cmd.Parameters.AddWithValue("@LevelName", txtLevelName.Text);
        cmd.Parameters.AddWithValue("@SeqNo", txtSeqNo.Text);
        rdr = cmd.ExecuteReader();

        if ((txtSeqNo.Text != "0") && (rdr.HasRows))
        {
            lblErrorMsg.Text = "Entered LevelName or SeqNo already exists in the list";
            lblErrorMsg.Visible = true;
        }
        else
        {
            // The reader and connection are closed before Add opens its own connections.
            rdr.Close();
            conn.Close();
            lblErrorMsg.Text = "";
            lblErrorMsg.Visible = false;
            levelId = genObj.FillZero(genObj.GetNextID(strConn, "AreaLevelSequence",
                            "LevelId"), 10);
            try
            {
                Session["ErrorPosition"] = "Before Add()";
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting Into AreaLevelSequence", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                Add(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], levelId, txtLevelName.Text.Trim(), txtSeqNo.Text.Trim());
                Session["ErrorPosition"] = "After Add()";
                areaObj.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Added Into AreaLevelSequence", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                // lblErrorMsg was cleared above and Add sets it on failure, so only on success the
                // dialog reloads the listing and closes.
                if (lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelListing.aspx?Reload=100'; }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                }
            }
            catch (OdbcException errobj)
            {
                exp.WriteToLog("AreaLevelDetails.aspx.cs:btnAddNew_Click()", errobj.ToString());
                
            }
            
        }
        // In the duplicate branch the connection is still open here, so it is closed now.
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
    }

    /// <summary>
    /// When a row named 'AREA' exists, the new level takes AREA's current sequence number and AREA
    /// moves to the entered one; for example, with AREA at 3 and 5 entered, AREA becomes 5 and the
    /// new level gets 3. With no AREA row the new level is inserted with the entered number and no
    /// transaction. A failure is logged and reported through lblErrorMsg, which btnAddNew_Click
    /// checks.
    /// </summary>
    protected void Add(string ConnectionString, string levelId, string levelName, string seqNo)
    {

    query = string.Empty;
    OdbcTransaction tx = null;

        try
        {
            Session["ErrorLocation"] = "Error in AreaLevelDetails.aspx.cs:In Add()";
            Session["ErrorPosition"] = "Before insert query";
            conn = new OdbcConnection(ConnectionString);
            con = new OdbcConnection(ConnectionString);
            // The reader opened on conn stays open until the finally block, so every later command
            // runs on the second connection, con.
            con.Open();
            conn.Open();            
            query = "select seqno from arealevelsequence where levelname='AREA'";
            cmd = new OdbcCommand(query, conn);
            rdr = cmd.ExecuteReader();
            if (rdr.HasRows == true)
            {
                query = "select seqno from arealevelsequence where levelname='AREA'";
                cmd = new OdbcCommand(query, con);
                string areaLevelId = cmd.ExecuteScalar().ToString();

                // The update and the insert share tx, so AREA's move and the new row are committed
                // together or not at all.
                tx = con.BeginTransaction();
                query = "update AreaLevelSequence set seqno=? where levelname='AREA'";
                cmdUpdate = new OdbcCommand(query, con);
                cmdUpdate.Transaction = tx;
                cmdUpdate.Parameters.AddWithValue("@SeqNo", seqNo);
                cmdUpdate.ExecuteNonQuery();
                // The insert gives no column list, so the values must follow the table's column
                // order: id, name, sequence number.
                query = "insert into AreaLevelSequence values(?,?,?)";

                Session["ErrorPosition"] = "After OdbcConnection";
                cmdAdd = new OdbcCommand(query, con);
                cmdAdd.Transaction = tx;
                cmdAdd.Parameters.AddWithValue("@LevelId", levelId);
                cmdAdd.Parameters.AddWithValue("@LevelName", levelName);
                cmdAdd.Parameters.AddWithValue("@SeqNo", areaLevelId);
                cmdAdd.ExecuteNonQuery();
                tx.Commit();
            }
            else
            {
                query = "insert into AreaLevelSequence values(?,?,?)";

                Session["ErrorPosition"] = "After OdbcConnection";
                cmd = new OdbcCommand(query, con);
                cmd.Parameters.AddWithValue("@LevelId", levelId);
                cmd.Parameters.AddWithValue("@LevelName", levelName);
                cmd.Parameters.AddWithValue("@SeqNo", seqNo);
                cmd.ExecuteNonQuery();
            }

            Session["ErrorPosition"] = "After ExecuteNonQuery";
        }
        catch (OdbcException errobj)
        {
            exp.WriteToLog("AreaLevelDetails.aspx.cs:Add()", errobj.ToString());
            // Rollback runs only when a transaction was begun and is still tied to a connection; a
            // failure before BeginTransaction skips it.
            if (tx != null && tx.Connection != null)
            {
                tx.Rollback();
            }
            lblErrorMsg.Text = "Unable to add the level";
            lblErrorMsg.Visible = true;
        }
        finally
        {
            // Both connections are closed whether the insert succeeded or failed.
            cmd.Dispose();
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    #endregion
}
