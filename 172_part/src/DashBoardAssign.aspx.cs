/*
 * Shows the current user's favourite reports with Format 5 that are flagged as dashboards in a
 * checkbox list. The delete button removes the checked ones, and both buttons then write a script
 * that closes the window. The user id and connection string are set in `Page_Load`, which runs
 * before either button handler on a postback.
 */
using System;
using System.Linq;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
public partial class DashBoardAssign : System.Web.UI.Page
{
    private string UserId;
    private string strConn;
    private OdbcConnection conn;
    GenClass objGen = new GenClass();
    /// <summary>
    /// Filled only on the first load; on postbacks the checkbox items come back from view state
    /// instead.
    /// </summary>
    DataTable dt = new DataTable();
    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection metaConn = new OdbcConnection(strConn.Trim());
        UserId = (string)Session["UserId"];
        if (!IsPostBack)
        {
            // ODBC binds `?` placeholders by position, so the single parameter added next fills it
            // whatever its name.
            string sq = "select FAVOURITEREPORT.id,FAVOURITEREPORT.ReportTitle from FAVOURITEREPORT,FAVOURITEREPORTUSERS where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=? and FAVOURITEREPORT.Format=5 and isdashboard='true'";
            OdbcCommand cms = new OdbcCommand(sq, metaConn);
            cms.Parameters.AddWithValue("@UserId", UserId ?? string.Empty);
            OdbcDataAdapter da = new OdbcDataAdapter();
            da.SelectCommand = cms;
            if (metaConn.State == ConnectionState.Open)
            {
                metaConn.Close();
            }
            metaConn.Open();
            try
            {
                da.Fill(dt);
            }
            finally
            {
                metaConn.Close();
            }
            for (int a = 0; a < dt.Rows.Count; a++)
            {
                ListItem l1 = new ListItem();
                l1.Text = dt.Rows[a]["ReportTitle"].ToString();
                l1.Value = dt.Rows[a]["id"].ToString();
                chkDashboard.Items.Add(l1);
            }
        }
    }
    /// <summary>
    /// Needs at least one checked item; otherwise it shows a message and returns, with the finally
    /// block still closing the connection and the window left open.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        bool soo = false;
        conn = new OdbcConnection(strConn);
        conn.Open();
        try
        {
        foreach (ListItem li in chkDashboard.Items)
        {
            if (li.Selected)
            {
                soo = true;
            }
        }
        if (!soo)
        {
            lblError.Text = "Select atleast one dashboard to delete, as only 5 dashboard allowed";
            return;
        }
        foreach (ListItem li in chkDashboard.Items)
        {
            if (li.Selected)
            {
                // For each checked id the user's link row is deleted first, then the favourite
                // report row itself; both commands share one open connection.
                string sql = "DELETE FROM FavouriteReportUsers WHERE FavouriteId =? and UserId=?";
                OdbcCommand cmd = new OdbcCommand(sql, conn);
                cmd.Parameters.AddWithValue("@FavouriteId", li.Value);
                cmd.Parameters.AddWithValue("@UserId", UserId ?? string.Empty);
                cmd.ExecuteNonQuery();
                sql = "DELETE FROM FavouriteReport WHERE Id =?";
                cmd = new OdbcCommand(sql, conn);
                cmd.Parameters.AddWithValue("@Id", li.Value);
                cmd.ExecuteNonQuery();
            }
        }
        }
        finally
        {
            conn.Close();
        }
        // Reached only after the deletes finish; the written script then closes the popup.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");

    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
