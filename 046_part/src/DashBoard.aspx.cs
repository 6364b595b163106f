/*
 * Shows a user's saved graph reports (format 5, with a non-empty graph type) in a grid with one
 * checkbox per row, and saves which ones appear on that user's dashboard. Page_Load queries and
 * binds the grid only on the first request. btUpdate_Click reads each checked row's report id and
 * graph type back out of the checkbox text. That text has the shape of the Reporttitle column the
 * query builds. It then validates the selection and rewrites the user's ISDASHBOARD flags inside
 * one transaction.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class DashBoard : System.Web.UI.Page
{
    DataSet oDS = new DataSet();
    AreaTree areaObj = new AreaTree();
    private string UserID;
    GenClass objGen = new GenClass();
    string strConn;
    string strCmd;
    string sRbText = "";
    string oldFavouriteId;
    OdbcConnection con;
    OdbcDataAdapter da;
    OdbcCommand objCmd;

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing session value stays null here; every query below passes it as an empty string
        // instead.
        UserID = (string)Session["UserId"];

        // These session keys only record where the page got to; nothing in this class reads them
        // back.
        Session["ErrorLocation"] = "ControlAccessRights ASPX.CS, FillDataGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn.Trim());



        lblErrorMessage.Text = "";
        // Postbacks skip the query, so the grid is not rebound from the database on update clicks.
        if (!IsPostBack)
        {

            try
            {
                con.Open();
                Session["ErrorPosition"] = "After OdbcConnection";

                // Reporttitle is built as title, space, id, space, then the graph type in
                // parentheses. btUpdate_Click relies on exactly this layout to recover the id and
                // graph type.
                strCmd = "select favouritereportusers.isdashboard,Reporttitle + ' ' + favouritereport.id + ' (' + graphtype + ')' as Reporttitle " +
                    " from favouritereport, favouritereportusers " +
                    "where favouritereportusers.favouriteid = favouritereport.id " +
                    "and favouritereportusers.userid=? " +
                    "and favouritereportusers.graphtype <> '' and favouritereport.format = 5";
                da = new OdbcDataAdapter(strCmd, con);
                da.SelectCommand.Parameters.AddWithValue("@userid", UserID ?? "");
                // A timeout of zero lets the query run with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                // The ODBC failure path below is empty, so a failed query leaves the grid unbound
                // and no message is shown.
                da.Fill(oDS, "FavouriteReport");
                da.Dispose();

                dgControl.DataSource = oDS;
                dgControl.DataBind();

                con.Close();
                oDS.Dispose();
                Session["ErrorPosition"] = "After Filling DataSet CONTROLMASTER";
            }
            catch (OdbcException)
            {
            }
            finally 
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
    }



    /// <summary>
    /// Makes the checkboxes act like a radio group: every row's box is cleared, and only the one
    /// whose ClientID matches the sender is checked again.
    /// </summary>
    public void CheckedChanged(object sender, EventArgs e)
    {
        CheckBox oRB = new CheckBox();

        oRB = (CheckBox)sender;
        sRbText = oRB.ClientID;

        foreach (DataGridItem dgi in dgControl.Items)
        {
            oRB = (CheckBox)dgi.FindControl("chkBox");
            oRB.Checked = false;
            if (sRbText == oRB.ClientID)
            {
                oRB.Checked = true;
            }
        }
    }


    protected void btUpdate_Click(object sender, EventArgs e)
    {
        int iCount = 0;
        int htmlCount = 0;

        String checkGraphType = "";

        OdbcConnection connection = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        OdbcTransaction tx = null;
        try
        {

            connection.Open();
            tx = connection.BeginTransaction();

            CheckBox rb = new CheckBox();
            // First pass only counts: iCount is every checked row, and htmlCount is the checked
            // rows whose graph type is "Table".
            foreach (DataGridItem dgi in dgControl.Items)
            {
                rb = (CheckBox)dgi.FindControl("chkBox");

                if (rb.Checked)
                {
                    // Takes the text between the last '(' and the last ')'. For "Sales
                    // ABCDEFGHIJKLMNO (Bar)", '(' is at 22 and ')' at 26, so Substring(23, 3)
                    // gives "Bar".
                    checkGraphType = rb.Text.Substring(rb.Text.LastIndexOf('(') + 1, rb.Text.LastIndexOf(')') - rb.Text.LastIndexOf('(') - 1);

                    if (checkGraphType == "Table")
                    {
                        checkGraphType = "Table";
                        htmlCount += 1;
                    }

                    iCount += 1;
                }
            }

            // With two or more Table rows nothing is written, and the transaction commits with no
            // commands run.
            if (htmlCount > 1)
            {
                lblErrorMessage.Text = "Select Only One HTML DashBoard.";
            }
            else
            {
                if (htmlCount == 0)
                {
                    // Zero checked rows also passes this check, so the reset below clears every
                    // dashboard flag for the user.
                    if (iCount <= 4)
                    {
                        // All of the user's rows are cleared first so that rows left unchecked end
                        // up '0'. The reset and the per-row updates run in one transaction, so
                        // a failure part way leaves the earlier choices in place.
                        OdbcCommand resetCmd = new OdbcCommand("UPDATE FAVOURITEREPORTUSERS SET ISDASHBOARD='0' WHERE USERID = ?", connection);
                        resetCmd.Transaction = tx;
                        resetCmd.Parameters.AddWithValue("@userid", UserID ?? "");
                        resetCmd.ExecuteNonQuery();
                        resetCmd.Dispose();
                        Session["ErrorPosition"] = "After ExecuteNonQuery";

                        foreach (DataGridItem dgi in dgControl.Items)
                        {
                            rb = (CheckBox)dgi.FindControl("chkBox");

                            if (rb.Checked)
                            {
                                strCmd = "UPDATE FAVOURITEREPORTUSERS SET ISDASHBOARD='1' WHERE FAVOURITEID=? AND USERID = ?";
                                objCmd = new OdbcCommand(strCmd, connection);
                                objCmd.Transaction = tx;
                                // Takes the 15 characters that end one space before the last '('.
                                // In "Sales ABCDEFGHIJKLMNO (Bar)" that is Substring(6, 15), the
                                // id.
                                objCmd.Parameters.AddWithValue("@favouriteid", rb.Text.Substring(rb.Text.LastIndexOf('(') - 16, 15));
                                objCmd.Parameters.AddWithValue("@userid", UserID ?? "");
                                objCmd.ExecuteNonQuery();
                                // Writes one audit entry for each row that is set, stamped with
                                // the current local time formatted as MM/dd/yyyy HH:mm:ss.
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                                objCmd.Dispose();
                            }
                        }
                    }
                    else
                    {
                        lblErrorMessage.Text = "Select Only Four DashBoard Images.";
                    }
                }
                else if (htmlCount == 1)
                {

                    OdbcCommand resetCmd = new OdbcCommand("UPDATE FAVOURITEREPORTUSERS SET ISDASHBOARD='0' WHERE USERID = ?", connection);
                    resetCmd.Transaction = tx;
                    resetCmd.Parameters.AddWithValue("@userid", UserID ?? "");
                    resetCmd.ExecuteNonQuery();
                    resetCmd.Dispose();
                    Session["ErrorPosition"] = "After ExecuteNonQuery";

                    foreach (DataGridItem dgi in dgControl.Items)
                    {
                        rb = (CheckBox)dgi.FindControl("chkBox");

                        if (rb.Checked)
                        {
                            strCmd = "UPDATE FAVOURITEREPORTUSERS SET ISDASHBOARD='1' WHERE FAVOURITEID=? AND USERID = ?";
                            objCmd = new OdbcCommand(strCmd, connection);
                            objCmd.Transaction = tx;
                            objCmd.Parameters.AddWithValue("@favouriteid", rb.Text.Substring(rb.Text.LastIndexOf('(') - 16, 15));
                            objCmd.Parameters.AddWithValue("@userid", UserID ?? "");
                            objCmd.ExecuteNonQuery();
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated FavouriteReportUsers", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                            objCmd.Dispose();

                        }
                    }
                }
               
            }
            // Reached on every path that throws no ODBC error, including the two paths that only
            // set a validation message.
            tx.Commit();
        }
        catch (OdbcException)
        {
            // tx is still null if Open or BeginTransaction threw, so there is nothing to roll back
            // in that case.
            if (tx != null)
            {
                tx.Rollback();
            }
            lblErrorMessage.Text = "Dashboard could not be updated.";
        }
        finally
        {
            // Runs after Commit or Rollback, so the connection closes only once the transaction
            // has ended.
            if (connection.State == System.Data.ConnectionState.Open)
            {
                connection.Close();
            }
        }
    }
}
