/*
 * Shows the current login's module sign-offs and saves changes to them. Page_Load builds a
 * connection on every request, reads the login id from session, and fills the grid only on the
 * first request. On a postback, btnUpdate_Click reads the radio buttons in the grid and sends one
 * batched command. That command deletes all of this login's TSMSIGNOFF rows, then inserts one row
 * for each grid item whose Yes button is checked.
 */
using System;
using System.Web;
using System.Data;
using System.Web.SessionState;
using System.Text;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections;
using System.Web.Security;
using System.Net.Mail;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class TSMSignOff : System.Web.UI.Page, IRequiresSessionState
{
    #region "Variable Declaration"
    GenClass cmGen = new GenClass();
    Export exp = new Export();
    String strLoginId, strConn;
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    SqlConnection sqlCon;
    SqlDataAdapter sqlDataAdapter;
    SqlCommand sqlCmd;
    protected System.Web.UI.WebControls.DataGrid dgModuleList;
    protected System.Web.UI.WebControls.Button btnUpdate;
    protected System.Web.UI.HtmlControls.HtmlForm Form1;
    StringBuilder strTable;
    #endregion "Variable Declaration Section Ends"

    #region Page_Load and Page_Unload Function
    protected void Page_Load(object sender, EventArgs e)
    {
        #region "SqlConnection Setting" 
        // The connection is created here but opened and closed only inside each handler, so both
        // handlers depend on Page_Load having run first.
        sqlCon = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        #endregion

        // If no login id is in session, the queries below pass an empty string instead of null.
        strLoginId = (string)Session["LoginId"];
        // The grid is bound only on the first request. On a postback, rebinding here would reset
        // the radio buttons before btnUpdate_Click reads them.
        if (Page.IsPostBack == false)
        {
            RadioListDisplay();
        }
    }
    #endregion

    private void RadioListDisplay()
    {
        try
        {
            try
            {
                try
                {
                    DataSet dsModuleList = new DataSet();
                    sqlCon.Open();
                    string sqlGetModuleList = "";
                    // The left join lists every module in the MODULE group, even ones this manager has
                    // not signed off, with moduleid null for those.
                    sqlGetModuleList = "SELECT SUBGROUPMASTER.Id, moduleid, NAME FROM SUBGROUPMASTER LEFT JOIN TSMSIGNOFF ON SUBGROUPMASTER.Id = TSMSignOff.ModuleId AND TSMSIGNOFF.TSMID = @TsmId WHERE GROUPID='MODULE'";
                    sqlDataAdapter = new SqlDataAdapter(sqlGetModuleList, sqlCon);
                    sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@TsmId", strLoginId ?? "");
                    // A timeout of zero lets the query run with no time limit.
                    sqlDataAdapter.SelectCommand.CommandTimeout = 0;
                    sqlDataAdapter.Fill(dsModuleList,"SUBGROUPMASTER");
                    sqlDataAdapter.Dispose();
                    dgModuleList.DataSource = dsModuleList.Tables["SUBGROUPMASTER"];
                    dgModuleList.DataBind();
                }
                catch (SqlException sqle)
                {
                    exp.WriteToLog("TSMSignOff.aspx.cs :RadioListDisplay ",sqle.ToString());
                }
            }
            finally
            {
                sqlDataAdapter.Dispose();
                sqlCon.Close();
            }
        }
        catch (SqlException)
        {
        }
    }


    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        RadioButton rdBtnYes, rdBtnNo;
        Label lblmoduleid;
        // Deleting every row for this login first means a module whose Yes button is unchecked
        // loses its sign-off once the command runs.
        string strSQLinsert = "DELETE FROM TSMSIGNOFF WHERE TSMID = @TsmId; ";
        ArrayList moduleIds = new ArrayList();

        foreach (DataGridItem drow in dgModuleList.Items)
        {
            lblmoduleid = (Label)drow.FindControl("lblModuleID");
            rdBtnYes = (RadioButton)drow.FindControl("rdBtnYes");
            rdBtnNo = (RadioButton)drow.FindControl("rdBtnNo");
            if (rdBtnYes.Checked)
            {
                // The parameter suffix comes from the list count before the Add. For example, Yes
                // checked on the first and third items produces @ModuleId0 and @ModuleId1,
                // matching the indexes bound in the loop below.
                strSQLinsert = strSQLinsert + "INSERT INTO TSMSIGNOFF VALUES (@TsmId, @ModuleId" + moduleIds.Count + "); ";
                moduleIds.Add(lblmoduleid.Text);
            }
            
        }

        try
        {
            sqlCon.Open();
            sqlCmd = new SqlCommand(strSQLinsert, sqlCon);
            sqlCmd.Parameters.AddWithValue("@TsmId", strLoginId ?? "");
            for (int i = 0; i < moduleIds.Count; i++)
            {
                // Module ids are bound as the label's text.
                sqlCmd.Parameters.AddWithValue("@ModuleId" + i, moduleIds[i]);
            }
            sqlCmd.ExecuteNonQuery();
        }
        catch (SqlException sqle)
        {
            exp.WriteToLog("TSMSignOff.aspx.cs :btnUpdate_Click ", sqle.ToString());
            // Only a failure shows the user a message; a successful save shows none.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SaveFailed", "alert('The changes could not be saved. Please try again.');", true);
        }
        finally
        {
            sqlCmd.Dispose();
            sqlCon.Close();
        }
    }
}
