/*
 * Shows every 'OCTROIZONE' row from SUBGROUPMASTER in a grid, each with its rate from
 * OctroiZoneRate, and writes the edited rates back. The left join keeps zones that have no rate
 * row, so their rate comes back empty. Saving runs inside one ODBC transaction: each grid row's
 * existing rate is deleted, and a new rate is inserted only when a positive integer was entered,
 * so a blank or zero entry clears that zone's rate. Any exception rolls back every row, is logged,
 * and shows a failure message.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class OctroiZoneRate : System.Web.UI.Page
{
    string strConn, strSqlQuery, ForecastTypeId;
    string strSql, itemid, brandid;
    string FirstMonth, strError, GetAllItemInForecast;
    AreaTree auditTrail = new AreaTree();
    GenClass objGen = new GenClass();
    OdbcConnection con;
    OdbcCommand cmdUpdate;
    Export exp = new Export();

    protected void Page_Load(object sender, EventArgs e)
    {
        // The connection is built on every request, postbacks included, because btnUpdate_Click
        // opens this same field.
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn);

        lblError.Text = "";
        if (!IsPostBack)
        {
            try
            {
                btnUpdate.Visible = true;

                strSqlQuery = "select a.Id, a.Name, b.Rate as qty from " +
                              "(select Id, Name from dbo.SUBGROUPMASTER where GroupId = 'OCTROIZONE') " +
                              "A left join dbo.OctroiZoneRate B on a.Id = b.OctroiZoneID";
                strSqlQuery += " order by Name";

                DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                dgForecastList.DataSource = ds.Tables[0];
                dgForecastList.DataBind();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OctroiZoneRate: Page_Load", ex.ToString());
            }
        }
    }

    /// <summary>
    /// Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Hara becomes
    /// O''Hara; null is returned unchanged.
    /// </summary>
    static string SqlText(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        lblError.Text = "";
        OdbcTransaction tran = null;
        try
        {
            con.Open();
            tran = con.BeginTransaction();
            // The delete runs before the value check, so every listed zone loses its old rate even
            // when nothing new is inserted for it.
            foreach (DataGridItem dg in dgForecastList.Items)
            {
                Label lblID = (Label)dg.FindControl("lblID");
                TextBox txt = (TextBox)dg.FindControl("txtQTY");
                strSqlQuery = "delete from OctroiZoneRate where OctroiZoneID='" + SqlText(lblID.Text) + "' ";
                OdbcCommand cmddelete = new OdbcCommand(strSqlQuery, con, tran);
                cmddelete.ExecuteNonQuery();

                // The empty-text test short-circuits before Convert.ToInt32; text such as "1.5" or
                // "abc" throws, which rolls back the whole save, while "0" just leaves the zone
                // without a rate.
                if (lblID.Text != "" && txt.Text != "" && Convert.ToInt32(txt.Text) > 0)
                {
                    strSqlQuery = "INSERT INTO OctroiZoneRate values('" + SqlText(lblID.Text) + "','" + SqlText(txt.Text) + "')";
                    cmdUpdate = new OdbcCommand(strSqlQuery, con, tran);
                    cmdUpdate.ExecuteNonQuery();
                    lblError.Visible = true;
                    // Set only when at least one insert ran, so a save that only clears rates
                    // shows no message.
                    lblError.Text = " OctroiZone Rate Updated Successfully.";
                }
            }
            tran.Commit();
        }
        catch (Exception ex)
        {
            // tran is still null if Open or BeginTransaction failed; Connection is null once the
            // transaction has already completed, so Rollback is skipped in both cases.
            if (tran != null && tran.Connection != null)
            {
                tran.Rollback();
            }
            exp.WriteToLog("OctroiZoneRate: btnUpdate_Click()", ex.ToString());
            lblError.Visible = true;
            lblError.Text = " OctroiZone Rate could not be updated.";
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
}
