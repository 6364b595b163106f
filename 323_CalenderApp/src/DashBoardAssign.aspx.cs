/*
 * Lists the signed-in user's dashboard reports as checkboxes and lets the user delete the checked
 * ones or close the popup window. Page_Load reads the connection string and the session UserId on
 * every request. On the first request it fills chkDashboard from a join of the report and
 * report-user tables. btnDelete_Click relies on strConn and UserId having been set by Page_Load
 * earlier in the same request.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using RalvevoGenClass;

public partial class DashBoardAssign : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    string UserId;
    String strConn;
    DataTable dt = new DataTable();
    OdbcConnection conn;
    protected void Page_Load(object sender, EventArgs e)
    {

        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        OdbcConnection VConn = new OdbcConnection(strConn.Trim());
        UserId = (string)Session["UserId"];
        
        if (!IsPostBack)
        {
            string sqlstmt = "select FAVOURITEREPORT.id,FAVOURITEREPORT.ReportTitle from FAVOURITEREPORT,FAVOURITEREPORTUSERS " +
                                   "where FAVOURITEREPORT.id=FAVOURITEREPORTUSERS.FavouriteId and FAVOURITEREPORTUSERS.UserId=? and FAVOURITEREPORT.Format=5 " +
                                    "and isdashboard='true'";
          
            OdbcCommand cmd = new OdbcCommand(sqlstmt, VConn);
            // The query uses a positional ODBC marker, so the parameter name is ignored. A missing
            // session UserId is sent as an empty string instead of null.
            cmd.Parameters.AddWithValue("@UserId", UserId ?? "");
            OdbcDataAdapter da = new OdbcDataAdapter();
            da.SelectCommand = cmd;
            if (VConn.State == System.Data.ConnectionState.Open)
            {
                VConn.Close();
            }
            VConn.Open();
            try
            {
                da.Fill(dt);
            }
            finally
            {
                VConn.Close();
            }
            // Each row becomes one checkbox whose text is the report title and whose value is the
            // report id, which btnDelete_Click uses as the key for both deletes.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                ListItem li = new ListItem();
                li.Text = dt.Rows[i]["ReportTitle"].ToString();
                li.Value = dt.Rows[i]["id"].ToString();
                chkDashboard.Items.Add(li);
            }
        }
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {
        bool flag = false;
        conn = new OdbcConnection(strConn);
        conn.Open();
        // The connection is opened before validation, so this finally block must close it even
        // when the method returns early because nothing is checked.
        try
        {
        foreach (ListItem li in chkDashboard.Items)
        {
            if (li.Selected)
            {
                flag = true;

            }
        }
        if (!flag)
        {
            lblError.Text = "Select atleast one dashboard to delete, as only 5 dashboard allowed";
            return;
        }
        foreach (ListItem li in chkDashboard.Items)
        {
            if (li.Selected)
            {
                string strDel;
                OdbcCommand objDel;
                // For each checked item, the user's link row is deleted before the report row with
                // the same id. Parameters bind by position, so FavouriteId and UserId must be
                // added in the marker order.
                strDel = "DELETE FROM FavouriteReportUsers WHERE FavouriteId =? and UserId=?";
                objDel = new OdbcCommand(strDel, conn);
                objDel.Parameters.AddWithValue("@FavouriteId", li.Value ?? "");
                objDel.Parameters.AddWithValue("@UserId", UserId ?? "");
                objDel.ExecuteNonQuery();

                strDel = "DELETE FROM FavouriteReport WHERE Id =?";
                objDel = new OdbcCommand(strDel, conn);
                objDel.Parameters.AddWithValue("@Id", li.Value ?? "");
                objDel.ExecuteNonQuery();
            }
        }
        // The popup closes only after every delete has run without an exception.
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
