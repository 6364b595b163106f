/*
 * Shows one rate per octroi zone in an editable grid and saves the edited rates. On first load it
 * lists every subgroup whose GroupId is 'OCTROIZONE', left-joined to OctroiZoneRate so zones
 * without a rate still appear with an empty qty. On update it walks the grid rows over one
 * connection, deleting each zone's stored rate and inserting the typed rate only when it is a
 * positive whole number.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class OctroiZoneRate : System.Web.UI.Page
{
    Export exp = new Export();
    AreaTree auditTrail = new AreaTree();
    GenClass objGen = new GenClass();

    String strConn;
    String strSqlQuery;
    String ForecastTypeId, strSql;
    string itemid,brandid;
    string FirstMonth;

    string strError;
    string GetAllItemInForecast;
    /// <summary>
    /// Created in Page_Load on every request, which runs before btnUpdate_Click on a postback, so
    /// the click handler can open it.
    /// </summary>
    OdbcConnection con;
    OdbcCommand cmdUpdate;

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn);
        lblError.Text = "";
        // The grid is bound only on first load, and btnUpdate_Click does not rebind it after
        // saving.
        if (!(IsPostBack))
        {
            try
            {
                btnUpdate.Visible = true;

                strSqlQuery = "select a.Id, a.Name, b.Rate as qty from ";
                strSqlQuery += "(select Id, Name from dbo.SUBGROUPMASTER where GroupId = 'OCTROIZONE') A left join dbo.OctroiZoneRate B on a.Id = b.OctroiZoneID";
                strSqlQuery += " order by Name";


                DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                dgForecastList.DataSource = ds.Tables[0];
                dgForecastList.DataBind();
            }
            catch (Exception Ex)
            {
                exp.WriteToLog("OctroiZoneRate: Page_Load", Ex.ToString());
            }
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        lblError.Text = "";
        String strQuery;
        try
        {
            con.Open();
            foreach (DataGridItem gridItem in dgForecastList.Items)
            {
                Label lbl = (Label)gridItem.FindControl("lblID");
                TextBox txt = (TextBox)gridItem.FindControl("txtQTY");

                // The old rate is deleted for every row, so a blank or zero rate leaves the zone
                // with no stored rate; for example, "0" deletes the row and skips the insert.
                strQuery = "delete from OctroiZoneRate where OctroiZoneID=? ";
                OdbcCommand cmdDelete = new OdbcCommand(strQuery, con);
                cmdDelete.Parameters.AddWithValue("@OctroiZoneID", lbl.Text);
                cmdDelete.ExecuteNonQuery();

                // A non-numeric rate makes Convert.ToInt32 throw. The catch below logs it, rows
                // already handled keep their changes, and later rows are not processed.
                if ((lbl.Text != "") && (txt.Text != "") && (Convert.ToInt32(txt.Text) > 0))
                {
                    strQuery = "INSERT INTO OctroiZoneRate values(?,?)";
                    cmdUpdate = new OdbcCommand(strQuery, con);
                    cmdUpdate.Parameters.AddWithValue("@OctroiZoneID", lbl.Text);
                    cmdUpdate.Parameters.AddWithValue("@Rate", txt.Text);
                    cmdUpdate.ExecuteNonQuery();
                    // This text appears only if at least one row is inserted, because the handler
                    // clears it at the start.
                    lblError.Visible = true;
                    lblError.Text = " OctroiZone Rate Updated Successfully.";
                }
            }
                
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("OctroiZoneRate: btnUpdate_Click()", Ex.ToString());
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
