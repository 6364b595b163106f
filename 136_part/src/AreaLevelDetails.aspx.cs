/*
 * Serves a pop-up for adding or editing an area level in AreaLevelSequence, with the mode chosen
 * by the dispFlag query value: an empty or missing flag means edit, and anything else means add.
 * An edit does not touch the database here. btnUpdate_Click passes the old and new sequence
 * numbers and the level id back to the opener page AreaLevelListing.aspx in its URL, then closes
 * the window. An add first checks for a clashing name or number, then Add inserts the row, with
 * audit entries written before and after. The fields conn, rdr and cmd are shared: btnAddNew_Click
 * leaves its reader open on conn, and Add closes both before opening its own connections.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class AreaLevelDetails : System.Web.UI.Page
{
    /// <summary>
    /// Shared by btnAddNew_Click, which opens it for the clash check, and Add, which closes and
    /// replaces it; con is a second connection that Add uses while a reader still holds conn.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();
    OdbcConnection con;
    OdbcCommand cmd;
    OdbcCommand cmdAdd;
    OdbcCommand cmdUpdate;
    OdbcDataReader rdr;
    Export exp = new Export();
    GenClass genObj = new GenClass();
    AreaTree areaObj = new AreaTree();
    string strConn;
    string levelId;
    string updateSql;
    string dispFlag;
    string selectQuery;
    string query;
    string itemId;
    string strsql;
    /// <summary>
    /// Page fields last for one request only, so the oldDispOrder set in Page_Load on first load is
    /// gone by the postback, and btnUpdate_Click reads DispOrder from the query string again.
    /// </summary>
    int oldDispOrder;
    int newDispOrder;

    protected void Page_Load(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in AreaLevelDetails.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before ConnectionString";
        try
        {
            // Read on every request, postbacks included, because the add handler needs it to open
            // its connection.
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            Session["ErrorPosition"] = "Before ConnectionString";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaLevelDetails.aspx.cs:In Page_Load() Function", ex.ToString());
        }

        levelId = Request.QueryString["LevelId"];
        dispFlag = Request.QueryString["dispFlag"];

        // Only the first load sets up the mode; on postbacks the controls keep their state through
        // view state.
        if (!IsPostBack)
        {
            //if dispFlag is null or empty === edit case
            if (dispFlag == "" || dispFlag == null)
            {
                // Edit mode: the name can't be changed, the current position is prefilled from
                // DispOrder, and adding is disabled while RequiredFieldValidator2 is hidden.
                lblName.Visible = false;
                txtLevelName.Visible = false;
                txtSeqNo.Text = Request.QueryString["DispOrder"];
                oldDispOrder = int.Parse(txtSeqNo.Text);
                btnAddNew.Enabled = false;
                RequiredFieldValidator2.Visible = false;
            }
            //otherwise add case
            else
            {
                txtSeqNo.Text = "";
                btnUpdate.Enabled = false;
            }
        }
    }
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemSequenceDetails.aspx.cs:In btnUpdate_Click()";
        Session["ErrorPosition"] = "Before updateSql";
        try
        {
            // passing old,new and level id to parent page to update the corresponding record
            oldDispOrder = int.Parse(Request.QueryString["DispOrder"].ToString());
            newDispOrder = int.Parse(txtSeqNo.Text);
            levelId = Request.QueryString["LevelId"];
            // Only the two parsed integers and the level id go into the URL; the id is URL-encoded
            // and then escaped for the single-quoted JavaScript string it sits in. Sending the
            // opener to the listing with Reload=100 leaves the reordering to that page, and this
            // window then closes itself.
            Response.Write("<script language='javascript' type='text/javascript'> " +
               "{window.opener.location = 'AreaLevelListing.aspx?Reload=100&oldDispOrder=" + oldDispOrder + "&newDispOrder=" + newDispOrder + "&levelId=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(levelId)) + "'; }</script>");
            Response.Write("<script language='javascript' type='text/javascript'> " +
                "{ self.close(); }</script>");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaLevelDetails.aspx.cs:In btnUpdate_Click() Function", ex.ToString());
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Cancel still reloads the opener with Reload=100, but without order values, and then
        // closes the pop-up.
        Response.Write("<script language='javascript' type='text/javascript'> " +
                   "{window.opener.location = 'AreaLevelListing.aspx?Reload=100'; }</script>");
        Response.Write("<script language='javascript'> " +
                        "{self.window.close();} </script>");
    }

    // For Adding New Item
    protected void btnAddNew_Click(object sender, EventArgs e)
    {
        // One query finds a clash on either the name or the number, and a match on either one
        // blocks the add.
        selectQuery = "select * from AreaLevelSequence where LevelName=? OR SeqNo=?";
        conn = new OdbcConnection(strConn);
        conn.Open();
        Session["ErrorPosition"] = "After OdbcConnection";
        cmd = new OdbcCommand(selectQuery, conn);
        cmd.Parameters.AddWithValue("@LevelName", txtLevelName.Text);
        cmd.Parameters.AddWithValue("@SeqNo", txtSeqNo.Text);
        rdr = cmd.ExecuteReader();
        // A sequence number of exactly "0" skips the clash check, name included, so several levels
        // may share 0; for any other number, a returned row shows the error and nothing is
        // inserted.
        if (txtSeqNo.Text != "0" && rdr.HasRows)
        {
            lblErrorMsg.Text = "Entered LevelName or SeqNo already exists in the list";
            lblErrorMsg.Visible = true;
        }
        else
        {
            lblErrorMsg.Text = "";
            lblErrorMsg.Visible = false;
            // The new id is the GenClass.GetNextID value for the LevelId column, passed through
            // FillZero with 10.
            levelId = genObj.FillZero(genObj.GetNextID(strConn, "AreaLevelSequence", "LevelId"), 10);
            // If Add throws, the exception is logged by the catch below, the second audit entry is
            // not written and the window stays open.
            try
            {
                Session["ErrorPosition"] = "Before Add()";
                // Adding into AuditTrail
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), "Before Inserting Into AreaLevelSequence", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                // Call to Add() function to add the new level into the database
                Add(ConfigurationSettings.AppSettings["ConnectionString"], levelId, txtLevelName.Text.Trim(), txtSeqNo.Text.Trim());
                Session["ErrorPosition"] = "After Add()";

                // Adding into AuditTrail
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)(Session["UserId"]), "Added Into AreaLevelSequence", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                // parent page is reloaded with the new record 
                if (lblErrorMsg.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> " +
                "{window.opener.location = 'AreaLevelListing.aspx?Reload=100'; }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> " +
                        "{ self.close(); }</script>");
                }
            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("AreaLevelDetails.aspx.cs:btnAddNew_Click()", ex.ToString());
            }
        }
        // In the clash case the reader is still open on conn, and closing the connection ends it;
        // after a successful Add, conn is already closed.
        if (conn.State == ConnectionState.Open)
        {
            conn.Close();
        }
    }
    //to add new Level 
    protected void Add(string ConnectionString, string levelId, string levelName, string seqNo)
    {
        query = String.Empty;
        try
        {
            Session["ErrorLocation"] = "Error in AreaLevelDetails.aspx.cs:In Add()";
            Session["ErrorPosition"] = "Before insert query";
            // The reader from btnAddNew_Click still holds conn, so the reader and the connection
            // are closed before fresh connections are opened.
            if (rdr != null && !rdr.IsClosed)
            {
                rdr.Close();
            }
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            // conn carries the reader over the AREA row, which stays open, so the scalar read, the
            // update and the insert all run on con.
            conn = new OdbcConnection(ConnectionString);
            con = new OdbcConnection(ConnectionString);
            con.Open();
            conn.Open();
            query = "select seqno from arealevelsequence where levelname='AREA'";
            cmd = new OdbcCommand(query, conn);
            rdr = cmd.ExecuteReader();
            // When an AREA level exists, the new level takes AREA's current number and AREA moves
            // to the entered one; for example, AREA at 5 with an entered 3 leaves AREA at 3 and
            // the new level at 5.
            if (rdr.HasRows)
            {
                query = "select seqno from arealevelsequence where levelname='AREA'";
                cmd = new OdbcCommand(query, con);
                // Read before the update so that AREA's old number can go to the new row.
                string Areaseq = cmd.ExecuteScalar().ToString();
                query = "update AreaLevelSequence set seqno=? where levelname='AREA'";
                cmdUpdate = new OdbcCommand(query, con);
                cmdUpdate.Parameters.AddWithValue("@SeqNo", seqNo);
                cmdUpdate.ExecuteNonQuery();
                // Values are positional, so the table's columns must be LevelId, LevelName and
                // SeqNo, in that order.
                query = "insert into AreaLevelSequence values(?,?,?)";
                Session["ErrorPosition"] = "After OdbcConnection";
                cmdAdd = new OdbcCommand(query, con);
                cmdAdd.Parameters.AddWithValue("@LevelId", levelId);
                cmdAdd.Parameters.AddWithValue("@LevelName", levelName);
                cmdAdd.Parameters.AddWithValue("@SeqNo", Areaseq);
                cmdAdd.ExecuteNonQuery();
            }
            else
            {
                // Without an AREA row, the entered number is stored as given.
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
            exp.WriteToLog("AreaLevelDetails.aspx.cs:Add()", ex.ToString());
            // Rethrown so that btnAddNew_Click skips its second audit entry and does not close the
            // window.
            throw;
        }
        finally
        {
            // cmd is whichever command was created last in the branch taken.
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
}
