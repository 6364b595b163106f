/*
 * Shows every module in a grid with yes/no radio buttons for the logged-in user and saves the
 * modules marked yes as that user's sign-off rows. Page_Load creates the shared SqlConnection on
 * every request and binds the grid only on the first load. btnUpdate_Click replaces all of the
 * user's rows in a single command.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

public partial class TSMSignOff : System.Web.UI.Page
{
    GenClass cmGen = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Login id from the session, used as the TSMID key in both the query and the update.
    /// </summary>
    string strLoginId;
    string strConn;

    /// <summary>
    /// Shared by both methods, each of which opens and closes it within its own call.
    /// </summary>
    SqlConnection sqlCon;
    SqlDataAdapter sqlDataAdapter;
    SqlCommand sqlCmd;

    StringBuilder strTable;

    protected void Page_Load(object sender, EventArgs e)
    {
        sqlCon = new System.Data.SqlClient.SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        strLoginId = ((string)(Session["LoginId"]));
        if (!Page.IsPostBack)
        {
            RadioListDisplay();
        }
    }

    /// <summary>
    /// Binds every MODULE row. Because of the left join, moduleid is null where this TSM has no sign-off row
    /// for it.
    /// </summary>
    private void RadioListDisplay()
    {
        try
        {
            try
            {
                DataSet ds = new DataSet();
                sqlCon.Open();
                string strSQL = "";
                strSQL = "SELECT SUBGROUPMASTER.Id, moduleid, NAME FROM SUBGROUPMASTER LEFT JOIN TSMSIGNOFF ON SUBGROUPMASTER.Id = TSMSignOff.ModuleId AND TSMSIGNOFF.TSMID = @TsmId WHERE GROUPID='MODULE'";
                sqlDataAdapter = new SqlDataAdapter(strSQL, sqlCon);
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@TsmId", strLoginId ?? string.Empty);
                // A CommandTimeout of zero means the query waits with no time limit.
                sqlDataAdapter.SelectCommand.CommandTimeout = 0;
                sqlDataAdapter.Fill(ds, "SUBGROUPMASTER");
                sqlDataAdapter.Dispose();
                dgModuleList.DataSource = ds.Tables["SUBGROUPMASTER"];
                dgModuleList.DataBind();
            }
            catch (SqlException ex)
            {
                exp.WriteToLog("TSMSignOff.aspx.cs :RadioListDisplay ", ex.ToString());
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
    /// <summary>
    /// Builds one batch that deletes all of this user's rows and then inserts a row for each grid
    /// line marked yes. If no line is marked yes, only the delete runs and the user ends up with no
    /// sign-off rows.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        RadioButton objRadioBtn;
        Label moduleLabel;
        sqlCmd = new SqlCommand();
        sqlCmd.Parameters.AddWithValue("@TSMID", strLoginId ?? string.Empty);
        int moduleIndex = 0;
        string DelQuery = "DELETE FROM TSMSIGNOFF WHERE TSMID = @TSMID; ";

        foreach (DataGridItem dataGridItem in dgModuleList.Items)
        {
            // The label text is the module id that gets stored for a "yes" row.
            moduleLabel = (Label)dataGridItem.FindControl("lblModuleID");
            objRadioBtn = (RadioButton)dataGridItem.FindControl("rdBtnYes");
            RadioButton objRadioBtn1 = (RadioButton)dataGridItem.FindControl("rdBtnNo");
            if (objRadioBtn.Checked)
            {
                // Numbered names such as @ModuleId0 and @ModuleId1 give each insert its own
                // parameter within the single command.
                string moduleParameter = "@ModuleId" + moduleIndex++;
                // The INSERT has no column list, so it relies on the table's column order being
                // the TSM id followed by the module id.
                DelQuery += "INSERT INTO TSMSIGNOFF VALUES (@TSMID," + moduleParameter + "); ";
                sqlCmd.Parameters.AddWithValue(moduleParameter, moduleLabel.Text);
            }
        }

        try
        {
            sqlCon.Open();
            sqlCmd.CommandText = DelQuery;
            sqlCmd.Connection = sqlCon;
            sqlCmd.ExecuteNonQuery();
        }
        catch (SqlException ex)
        {
            exp.WriteToLog("TSMSignOff.aspx.cs :btnUpdate_Click ", ex.ToString());
            // On a database error the user sees an alert, and the error is written to the log
            // above.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SaveFailed", "alert('The changes could not be saved. Please try again.');", true);
        }
        finally
        {
            sqlCmd.Dispose();
            sqlCon.Close();
        }
    }
}
