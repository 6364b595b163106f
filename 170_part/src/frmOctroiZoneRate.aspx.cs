/*
 * Lists every OCTROIZONE entry of SUBGROUPMASTER with its rate from OctroiZoneRate in an editable
 * grid. The left join makes zones without a rate show an empty quantity. btnUpdate_Click saves all
 * rows in one ODBC transaction: it deletes each zone's rate and inserts a new one only when the
 * quantity is a positive integer, so a blank or zero entry clears the rate. Any exception rolls
 * back every row and shows a failure message.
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
using BrameTro;
using System.Data.Odbc;

public partial class OctroiZoneRate : System.Web.UI.Page
{
    private Export exp=new Export();
    private AreaTree auditTrail = new AreaTree();
    GenClass objGen = new GenClass();

    String strConn;//To store the connectionstring 
    String strSqlQuery;//To store the query string

    String ForecastTypeId;
    String strSql;

    String itemid;
    String brandid;
    String FirstMonth;
    String strError;
    String GetAllItemInForecast;

    OdbcConnection con;
    OdbcCommand cmdUpdate;

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        // A new connection object is created on each request, and only btnUpdate_Click opens it.
        con = new OdbcConnection(strConn);
        lblError.Text = "";

        // The grid is filled only on first load; on postback it comes back from view state with
        // the typed quantities, which the update reads.
        if (!IsPostBack)
        {
            try
            {
                btnUpdate.Visible = true;

                strSqlQuery = "select a.Id, a.Name, b.Rate as qty from ";
                strSqlQuery = strSqlQuery + "(select Id, Name from dbo.SUBGROUPMASTER where GroupId = 'OCTROIZONE') A left join dbo.OctroiZoneRate B on a.Id = b.OctroiZoneID";
                strSqlQuery = strSqlQuery + " order by Name";

                DataSet MyDs = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                dgForecastList.DataSource = MyDs.Tables[0];
                dgForecastList.DataBind();

            }
            catch (Exception excep)
            {
                exp.WriteToLog("OctroiZoneRate: Page_Load", excep.ToString());
            }
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        lblError.Text = "";
        OdbcTransaction tran = null;

        try
        {
            con.Open();
            tran = con.BeginTransaction();

            foreach (DataGridItem dgitem in dgForecastList.Items)
            {
                // Each grid item must contain controls with IDs lblID and txtQTY; if one is
                // missing, FindControl returns null, the Text access throws and the whole update
                // rolls back.
                Label lblID = (Label)dgitem.FindControl("lblID");
                TextBox txtQty = (TextBox)dgitem.FindControl("txtQTY");

                strSqlQuery = "delete from OctroiZoneRate where OctroiZoneID=? ";

                OdbcCommand cmd = new OdbcCommand(strSqlQuery, con, tran);
                cmd.Parameters.AddWithValue("@OctroiZoneID", lblID.Text);

                // The old rate is deleted for every row, whether or not a new one follows, so the
                // insert below replaces the rate rather than adding a second row.
                cmd.ExecuteNonQuery();

                // Convert.ToInt32 throws on non-numeric text. The catch then ends the loop and
                // rolls the whole update back, this row's delete and the rows already written too.
                if (lblID.Text != "" && txtQty.Text != "" && Convert.ToInt32(txtQty.Text) > 0)
                {
                    strSqlQuery = "INSERT INTO OctroiZoneRate values(?,?)";
                    cmdUpdate = new OdbcCommand(strSqlQuery, con, tran);
                    cmdUpdate.Parameters.AddWithValue("@OctroiZoneID", lblID.Text);
                    cmdUpdate.Parameters.AddWithValue("@Rate", txtQty.Text);
                    cmdUpdate.ExecuteNonQuery();

                    lblError.Visible = true;
                    // The success text is set once per inserted row; if no row has a positive
                    // quantity, the commit still runs but the label stays empty.
                    lblError.Text = " OctroiZone Rate Updated Successfully.";
                }
            }
            tran.Commit();
        }
        catch (Exception excep)
        {
            // Rollback runs only if BeginTransaction was reached; a failure in Open leaves tran
            // null.
            if (tran != null && tran.Connection != null)
            {
                tran.Rollback();
            }
            exp.WriteToLog("OctroiZoneRate: btnUpdate_Click()", excep.ToString());
            lblError.Visible = true;
            lblError.Text = " OctroiZone Rate could not be updated.";
        }
        finally
        {
            // Closes the connection whether the update committed or rolled back.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
        
    }
}
