/*
 * Lists the current user's dashboard reports (Format 5 and marked as dashboards) as check boxes
 * and lets the user remove the ticked ones. Page_Load fills the list on first load and sets
 * strConn and UserId on every request, which btnDelete_Click relies on. Deleting removes the
 * user's link to each report, and removes the report itself once no other user links to it. Both
 * buttons then close the browser window through a script.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data;

public partial class DashBoardAssign : System.Web.UI.Page
{
    string UserId, strConn;
    OdbcConnection conn;

    GenClass objGen = new GenClass();

    DataTable dt = new DataTable();

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection Con1 = new OdbcConnection(strConn.Trim());
        // UserId is null when the session lacks it; the queries then bind an empty string in its
        // place.
        UserId = (string)Session["UserId"];

        if (!IsPostBack)
        {
            string Query = "select FAVOURITEREPORT.id,FAVOURITEREPORT.ReportTitle from FAVOURITEREPORT,FAVOURITEREPORTUSERS where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=? and FAVOURITEREPORT.Format=5 and isdashboard='true'";

            OdbcCommand Cmd1 = new OdbcCommand(Query, Con1);
            Cmd1.Parameters.AddWithValue("@UserId", UserId ?? string.Empty);
            OdbcDataAdapter reader = new OdbcDataAdapter();
            reader.SelectCommand = Cmd1;
            if (Con1.State == ConnectionState.Open)
                Con1.Close();

            // Fill opens the closed connection and closes it again, also when it throws.
            reader.Fill(dt);

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                ListItem chks = new ListItem();
                chks.Text = dt.Rows[i]["ReportTitle"].ToString();

                chks.Value = dt.Rows[i]["id"].ToString();

                chkDashboard.Items.Add(chks);

            }
        }
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {
        bool CheckValue = false;
        conn = new OdbcConnection(strConn);
        conn.Open();

        try
        {
        // The first pass only checks that something is ticked; with nothing ticked an error shows,
        // and the early return still closes the connection through finally.
        foreach (ListItem item in chkDashboard.Items)
        {
            if (item.Selected)
            {
                CheckValue = true;
            }
        }
        if (!CheckValue)
        {
            lblError.Text = "Select atleast one dashboard to delete, as only 5 dashboard allowed";

            return;
        }

        foreach (ListItem item in chkDashboard.Items)
        {
            if (item.Selected)
            {
                string strQuery = "DELETE FROM FavouriteReportUsers WHERE FavouriteId =? and UserId=?";
                OdbcCommand objCmd = new OdbcCommand(strQuery, conn);
                objCmd.Parameters.AddWithValue("@FavouriteId", item.Value);
                objCmd.Parameters.AddWithValue("@UserId", UserId ?? string.Empty);
                int removedLinks = objCmd.ExecuteNonQuery();

                // The report row is deleted only when this user's link existed and no other user's
                // link to it remains, so a report shared with others is kept.
                if (removedLinks > 0)
                {
                    strQuery = "DELETE FROM FavouriteReport WHERE Id =? and not exists (select 1 from FavouriteReportUsers where FavouriteReportUsers.FavouriteId=?)";
                    objCmd = new OdbcCommand(strQuery, conn);
                    objCmd.Parameters.AddWithValue("@Id", item.Value);
                    objCmd.Parameters.AddWithValue("@FavouriteId", item.Value);
                    objCmd.ExecuteNonQuery();
                }
            }
        }

        // The window closes only after every ticked item is processed; an exception skips this and
        // leaves the window open.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }
        finally
        {
            conn.Close();
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
}
