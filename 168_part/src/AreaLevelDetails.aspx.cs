/*
 * Popup page that either adds an area level or sends a new sequence number back to the opener. On
 * first load the dispFlag query value chooses the mode: if it is absent the page edits and shows
 * only the sequence number, and if it is present the page adds a level. Update writes nothing to
 * the database; it reloads AreaLevelListing in the opener with the old and new order. Add New
 * checks AreaLevelSequence for a clashing name or number, then inserts through Add with audit-log
 * entries before and after. Session ErrorLocation and ErrorPosition are updated as each step
 * passes.
 */
using System;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
/// <summary>
/// Page to Add/Edit Individual Area Level Details
/// </summary>
public partial class AreaLevelDetails : System.Web.UI.Page
{
    /// <summary>
    /// These fields hold per-request state only. Each request builds a new page instance, so values
    /// such as oldDispOrder are not carried across postbacks.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();
    OdbcConnection con;
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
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
    /// The page load event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaLevelDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"]="Before ConnectionString";
        
        try
        {
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            Session["ErrorPosition"] = "Before ConnectionString";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaLevelDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }
        
        // Read on every request, including postbacks.
        levelId = Request.QueryString["LevelId"];
        dispFlag = Request.QueryString["dispFlag"];
        if (!Page.IsPostBack)
        {
            if ((dispFlag == "") || (dispFlag == null))
            {
                lblName.Visible = false;
                txtLevelName.Visible = false;
                txtSeqNo.Text = Request.QueryString["DispOrder"];
                // int.Parse throws if DispOrder is missing or not numeric, and nothing in this
                // method catches it.
                oldDispOrder = int.Parse(txtSeqNo.Text);
                btnAddNew.Enabled = false;
                RequiredFieldValidator2.Visible = false;
            }
            else
            {
                
                // Add mode starts with an empty sequence number and Update disabled, the reverse
                // of edit mode.
                txtSeqNo.Text = "";
                btnUpdate.Enabled = false;
            }
            
        }

    }
    /// <summary>
    /// On Project Level Update Button Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSequenceDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before updateSql";
        
        try
        {
            
            // Read again from the query string because the value set in Page_Load does not survive
            // the postback.
            oldDispOrder = int.Parse(Request.QueryString["DispOrder"].ToString());
            
            // A non-numeric entry makes int.Parse throw FormatException, which the OdbcException
            // catch below does not handle.
            newDispOrder = int.Parse(txtSeqNo.Text);
            levelId = Request.QueryString["LevelId"];
            // The two orders are ints, so they are written as digits. levelId is URL-encoded and
            // its single quotes become %27, so it stays inside the single-quoted script string.
            Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelListing.aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&levelId=" + HttpUtility.UrlEncode(levelId ?? "").Replace("'", "%27") + "'; }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaLevelDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
    }
    /// <summary>
    /// On Project Level Cancel Button Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Reloads the listing without order parameters, then closes the popup.
        Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelListing.aspx?Reload=100'; }</script>");
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    /// <summary>
    /// On Item Level Listing To Add New Button Click
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnAddNew_Click(object sender, EventArgs e)
    {
        // ODBC binds the ? markers by position, so the two parameters below must stay in this
        // order; their @ names play no part in binding.
        selectQuery = "select * from AreaLevelSequence where LevelName=? OR SeqNo=?";
        conn = new OdbcConnection(strConn);
        conn.Open();
        Session["ErrorPosition"] = "After OdbcConnection";
        cmd = new OdbcCommand(selectQuery, conn);
        cmd.Parameters.AddWithValue("@LevelName", txtLevelName.Text);
        cmd.Parameters.AddWithValue("@SeqNo", txtSeqNo.Text);
        rdr = cmd.ExecuteReader();
        // A sequence number of "0" skips the clash check, so 0 with an existing name is still
        // added. Any other number is blocked if any row matches either value.
        if((txtSeqNo.Text != "0") && (rdr.HasRows))
        {
            lblErrorMsg.Text = "Entered LevelName or SeqNo already exists in the list";
            lblErrorMsg.Visible = true;
        }
        else
        {
            lblErrorMsg.Text = "";
            lblErrorMsg.Visible = false;
            // The reader and connection are closed before Add opens its own connections.
            rdr.Close();
            conn.Close();
            // The new LevelId is genObj's GetNextID result for the LevelId column, passed through
            // FillZero with width 10.
            levelId = genObj.FillZero(genObj.GetNextID(strConn, "AreaLevelSequence", "LevelId"), 10);
            try
            {
                
                Session["ErrorPosition"] = "Before Add()";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Before Inserting Into AreaLevelSequence", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // Add logs and rethrows ODBC errors into the catch below, so on failure the second
                // audit entry and the popup close are skipped.
                Add(ConfigurationSettings.AppSettings["ConnectionString"], levelId, txtLevelName.Text.Trim(), txtSeqNo.Text.Trim());
                Session["ErrorPosition"] = "After Add()";
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID.ToString(), (string)Session["UserId"], "Added Into AreaLevelSequence", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                // lblErrorMsg was cleared above, so this is true whenever Add returns normally.
                if (lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.location = 'AreaLevelListing.aspx?Reload=100'; }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("AreaLevelDetails.aspx.cs:btnAddNew_Click()", ex.ToString());
            }

        }
        // Also reached on the clash branch, where the reader is still open; closing the connection
        // ends the reader as well.
        if (conn.State == System.Data.ConnectionState.Open)
        {
            conn.Close();
        }
        
    }
    /// <summary>
    /// To Add Area Level Details
    /// </summary>
    /// <param name="ConnectionString"></param>
    /// <param name="levelId"></param>
    /// <param name="levelName"></param>
    /// <param name="seqNo"></param>
    protected void Add(string ConnectionString, string levelId, string levelName, string seqNo)
    {
        // If a level named AREA exists, the new level takes AREA's current seqno and AREA moves to
        // the entered number. For example, AREA at 5 with an entered 3 leaves AREA at 3 and
        // inserts the new level at 5. Without AREA, the new level gets the entered number.
        query = string.Empty;
        try
        {
            Session["ErrorLocation"] = "Error in AreaLevelDetails.aspx.cs:In Add()";
            Session["ErrorPosition"] = "Before insert query";
            conn = new OdbcConnection(ConnectionString);
            con = new OdbcConnection(ConnectionString);
            con.Open();
            conn.Open();
            // rdr stays open on conn, so the lookup, update and insert below run on the second
            // connection, con.
            query = "select seqno from arealevelsequence where levelname='AREA'";
            cmd = new OdbcCommand(query, conn);
            rdr = cmd.ExecuteReader();
            if (rdr.HasRows)
            {
                query = "select seqno from arealevelsequence where levelname='AREA'";
                cmd = new OdbcCommand(query, con);
                string seqNo2 = cmd.ExecuteScalar().ToString();
                query = "update AreaLevelSequence set seqno=? where levelname='AREA'";
                cmdUpdate = new OdbcCommand(query, con);
                cmdUpdate.Parameters.AddWithValue("@SeqNo", seqNo);
                cmdUpdate.ExecuteNonQuery();
                // values(?,?,?) relies on the table's column order being LevelId, LevelName,
                // SeqNo.
                query = "insert into AreaLevelSequence values(?,?,?)";
                Session["ErrorPosition"] = "After OdbcConnection";
                
                cmdAdd = new OdbcCommand(query, con);
                cmdAdd.Parameters.AddWithValue("@LevelId", levelId);
                cmdAdd.Parameters.AddWithValue("@LevelName", levelName);
                cmdAdd.Parameters.AddWithValue("@SeqNo", seqNo2);
                
                cmdAdd.ExecuteNonQuery();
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
        catch (OdbcException ex)
        {
            // Logged here and rethrown, so btnAddNew_Click logs the same error again.
            exp.WriteToLog("AreaLevelDetails.aspx.cs:Add()", ex.ToString());
            throw;
        }
        finally
        {
            // cmd here is whichever command was assigned last, whether in this method or earlier
            // in the request.
            cmd.Dispose();
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
}
