/*
 * Lets a user pick an entry from the PostedTableScript table and run the script stored with it
 * against the ODBC database. On the first load, the dropdown is filled and the rows are cached in
 * ViewState. Choosing PDATE shows date boxes, prefilled from the current Pdate range. The button
 * finds the cached script for the chosen name, puts the dates into it for PDATE, runs it, logs the
 * result and reports it in the label.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Sql;
using System.Data.Odbc;
using System.Linq;
using System.Web.Profile;
using System.Drawing;
public partial class PostedTableCreation :System.Web.UI.Page
{
    OdbcConnection con;
    OdbcCommand cmd;
    string strConn = ConfigurationSettings.AppSettings["connectionstring"];
    DataTable dt = new DataTable();
    GenClass genObj = new GenClass();
    Export exp = new Export();

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            DataSet ds = new DataSet();
            // The generated ID column orders rows by TableName; only TableName and script are read
            // later.
            ds = genObj.FillCombo(strConn, "", "Select   ROW_NUMBER()   OVER (ORDER BY TableName) AS ID,TableName,script from PostedTableScript");
            ddlTableName.DataSource = ds.Tables[0];
            ddlTableName.DataTextField = "TableName";
            ddlTableName.DataValueField = "TableName";
            ddlTableName.DataBind();
            // The placeholder takes index 0, so the button treats any index above zero as a real
            // choice.
            ddlTableName.Items.Insert(0, "Select Table ");
            // Caching the rows lets the button find each script on postback without querying
            // again.
            ViewState["PostedTableScript"] = ds.Tables[0];
        }
    }
    protected void ddlTableName_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlTableName.SelectedItem.Text.ToUpper() == "PDATE")
        {
            displayTd.Attributes.Add("style", "display:normal");
            DataSet ds = new DataSet();
            ds = genObj.FillCombo(strConn, "",
              "select " +
              " FORMAT ( min(date), 'dd-MMM-yyyy', 'en-US' ) as FromDate " +
              ",FORMAT ( max(date), 'dd-MMM-yyyy', 'en-US' ) as ToDate " +
              " from Pdate");
            // An aggregate query with no GROUP BY returns exactly one row, so Rows[0] exists even
            // when Pdate is empty; the values are then blank.
            txtFromDt.Text = ds.Tables[0].Rows[0]["FromDate"].ToString();
            txtToDt.Text = ds.Tables[0].Rows[0]["ToDate"].ToString();
        }
        else
        {
            displayTd.Attributes.Add("style", "display:none");
        }
        lblErrortMessage.Text = "";

    }
    protected void txtFromDt_TextChanged(object sender, EventArgs e)
    {

    }
    protected void txtToDt_TextChanged(object sender, EventArgs e)
    {
        
    }
    protected void btnCreateTable_Click(object sender, EventArgs e)
    {
        int index = ddlTableName.SelectedIndex;
        string tableName = string.Empty;
        string ddlText = string.Empty;
        string parameterOne = string.Empty;
        string contentPublishDate = string.Empty;
        string parameterTwo = string.Empty;
        string tableCreationScript = string.Empty;
        con = new OdbcConnection(strConn);
        try
        {
            if (index > 0)
            {
                dt = (DataTable)ViewState["PostedTableScript"];
                foreach (DataRow dr in dt.Rows)
                {
                    tableName = dr["TableName"].ToString();
                    ddlText = ddlTableName.SelectedItem.Text;
                    if (tableName.Equals(ddlText))
                    {
                        tableCreationScript = dr["Script"].ToString();
                        // Only PDATE scripts are altered; other scripts run as stored even if they
                        // contain '@'.
                        if (tableCreationScript.Contains('@') && ddlText.ToUpper() == "PDATE")
                        {
                            int pos = tableCreationScript.IndexOf('@');
                            parameterOne = txtFromDt.Text.Replace("'", "''");
                            parameterOne = "'" + parameterOne + "'";
                            contentPublishDate = "'" + txtToDt.Text.Replace("'", "''") + "'";
                            parameterTwo = parameterOne + ',' + contentPublishDate;
                            // Everything from the first '@' on is dropped and replaced with the
                            // two quoted dates. For example, "exec P @a,@b" with the boxes holding
                            // X and Y becomes "exec P 'X','Y'".
                            tableCreationScript = tableCreationScript.Substring(0, pos);
                            tableCreationScript = tableCreationScript + parameterTwo;
                        }
                        using (OdbcCommand cmd = new OdbcCommand(tableCreationScript, con))
                        {
                            // CommandTimeout 0 lets a long rebuild run with no time limit.
                            cmd.CommandType = CommandType.StoredProcedure;
                            cmd.CommandTimeout = 0;
                            con.Open();
                            cmd.ExecuteNonQuery();
                            // This runs after ExecuteNonQuery and needs Session["UserID"]; if
                            // reading it throws, the catch shows the error text even though the
                            // script already ran.
                            exp.WriteToLog("PostedTableCreation.aspx.cs :In btnCreateTable_Click  befor ExecuteNonQuery ", " " + ddlText + " Table Recreated  by " + Session["UserID"].ToString() + " ");
                            lblErrortMessage.Text = ddlText + " Table Recreated ";
                            lblErrortMessage.ForeColor = Color.Green;
                        }

                    }
                }
            }
            else
            {
                lblErrortMessage.Text = "Please select Table Name";
            }
        }
        catch (Exception ex)
        {
            // The color is left unchanged, so it keeps whatever a view-state-enabled label last
            // set.
            lblErrortMessage.Text = "Error while creating table";
            exp.WriteToLog("PostedTableCreation.aspx.cs :btnCreateTable_Click ", ex.ToString());
        }
        finally
        {
            // Closing in finally releases the connection on success, failure or when nothing was
            // opened.
            con.Close();
        }
    }
}
