/*
 * An ASP.NET page for setting per-state item MRPs and the octroi zone amounts derived from them.
 * The steps run in order across postbacks, and each step's button only appears once the step
 * before it has run. Go loads the items and any MRP already stored for the chosen area into
 * dgForecastList. The reimbursement button reads the entered MRPs, computes one amount per octroi
 * zone, shows the table in GridView1 and keeps it in Session "dtSession". Save writes that session
 * table to ItemMRPDetails and the grid's MRPs to ItemMRP. A failure in any handler is logged
 * through Export.WriteToLog rather than shown to the user.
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

public partial class CostCard : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    OdbcCommand cm;
    OdbcCommand cmdUpdate;
    string strSql;
    string strConn;
    string strLoginId;
    string strAreaId;
    string areaViewId;
    string strSqlQuery;
    Export exp = new Export();

    /// <summary>
    /// Built with the page instance on each request, so every handler starts with a closed
    /// connection that the handlers open and close themselves.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    protected void Page_Load(object sender, EventArgs e)
    {
        // Cleared on every request so a save message only shows on the postback that produced it.
        lblError.Text = "";
        txtAreaName.Attributes.Add("readonly", "readonly");
        strLoginId = (string)(Session["LoginId"]);
        strAreaId = (string)(Session["UserAreaID"]);

        // Hiding both buttons on first load forces the Go, reimbursement, save order.
        if (!IsPostBack)
        {
            btnOctroiReimbursement.Visible = false;
            btnSave.Visible = false;

        }
    }

    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        string strURL;
        // Both query values are URL-encoded, and the whole URL is then JavaScript-encoded below,
        // because it sits inside a quoted script string.
        strURL = ("ViewAreaTreeImage.aspx?parentName=DistributorMaster&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text));
        string strSc;
        strSc = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strURL) + "';mywin.focus();</script>";
        // Written straight into the response, so the popup opens when the browser renders the
        // returned page.
        Response.Write(strSc);
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn);
        areaViewId = txtAreaID.Text;
        // With no area id nothing is queried and the grid keeps its old contents.
        if (areaViewId.ToString() != "")
        {
            try
            {
                btnOctroiReimbursement.Visible = true;

                strSqlQuery = "select a.ItemId Id, a.Item Name, b.MRP qty from ";
                // The left join keeps items with no MRP for this state, with a null qty. In LIKE,
                // '_' matches any single character, so any name of "NEWPRODUCT" plus at least one
                // more character is excluded.
                strSqlQuery += "(select ItemId, Item from dbo.PItem where Item not like 'NEWPRODUCT_%') A left join dbo.ItemMRP B on a.ItemId = b.ItemId and b.StateId = ?";
                strSqlQuery += " order by a.Item";

                // areaViewId is passed along with the query, whose single ? is the StateId filter.
                DataSet ds1 = objGen.FillComboQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery, areaViewId);
                dgForecastList.DataSource = ds1.Tables[0];
                dgForecastList.DataBind();

            }
            catch (Exception ex)
            {
                exp.WriteToLog("CostCard: btnGo_Click", ex.ToString());
            }
        }
    }
    protected void btnOctroiReimbursement_Click(object sender, EventArgs e)
    {


        btnSave.Visible = true;

        TextBox txt;
        Label lbl;
        Label lblName;
        string BaseRate = "";
        string SalesTax = "";
        string RM = "";

        try
        {
            // The zones are ordered by name. btnSave runs the same query and reads the columns by
            // position, so both orderings must stay the same.
            strSqlQuery = "select a.OctroiZoneId, b.Name, a.Rate from dbo.OctroiZoneRate A join dbo.SUBGROUPMASTER B on a.OctroiZoneId = b.Id and GroupId = 'OCTROIZONE' order by b.Name";
            DataSet ds1 = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);

            DataTable dtReimbursement = new DataTable();
            dtReimbursement.Columns.Add("Item", typeof(string));
            dtReimbursement.Columns.Add("MRP", typeof(string));
            for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
            {
                string OctroiZone = ds1.Tables[0].Rows[i][1].ToString();
                // Each zone name becomes a column after Item and MRP. DataTable throws on a
                // duplicate column name, so two zones with the same name end the handler in the
                // catch.
                dtReimbursement.Columns.Add(ds1.Tables[0].Rows[i][1].ToString(), typeof(string));
            }
            con.Open();
            foreach (DataGridItem dgi in dgForecastList.Items)
            {

                lbl = (Label)dgi.FindControl("lblID");
                lblName = (Label)dgi.FindControl("lblName");
                txt = (TextBox)dgi.FindControl("txtQTY");
                if (lbl.Text != "" && txt.Text != "")
                {
                    // A non-integer entry throws here, and the catch then hides Save. Values of
                    // zero or less are skipped.
                    if (Convert.ToInt32(txt.Text) > 0)
                    {
                        strSql = "select bpc from dbo.PItem where ItemId = ?";
                        OdbcCommand cmd1 = new OdbcCommand(strSql, con);
                        cmd1.Parameters.AddWithValue("@ItemId", lbl.Text);
                        BaseRate = cmd1.ExecuteScalar().ToString();
                        // Worked example: an MRP of 2 with bpc 50 gives 100.
                        decimal baseRateCalc = Convert.ToDecimal(txt.Text) * Convert.ToDecimal(BaseRate.ToString());


                        //Calculation for Sales Tax

                        strSql = "select Name from dbo.SETTINGS where Id = 'SalesTax'";
                        OdbcCommand cmd2 = new OdbcCommand(strSql, con);
                        SalesTax = cmd2.ExecuteScalar().ToString();
                        string[] arrSalesTax = SalesTax.Split('*');
                        // The setting's Name holds two numbers separated by '*'. For "10*2", 100 /
                        // 10 * 2 = 20.
                        decimal SalesTaxCalc = (baseRateCalc / Convert.ToDecimal(arrSalesTax[0].ToString())) * Convert.ToDecimal(arrSalesTax[1].ToString());

                        //Calculation for Retail Margin

                        strSql = "select Name from dbo.SETTINGS where Id = 'RetailMargin'";
                        OdbcCommand cmd3 = new OdbcCommand(strSql, con);
                        RM = cmd3.ExecuteScalar().ToString();
                        string[] arrRetailMargin = RM.Split('*');
                        decimal CT = (baseRateCalc - SalesTaxCalc);
                        // Margin is taken on the amount after tax. For "5*1", (100 - 20) / 5 * 1 =
                        // 16, so rrWithouttaxRM is 84.
                        decimal RMCalc = (CT / Convert.ToDecimal(arrRetailMargin[0].ToString())) * Convert.ToDecimal(arrRetailMargin[1].ToString());

                        //Calculation for RR without RM and tax
                        decimal rrWithouttaxRM = baseRateCalc - RMCalc;


                        DataRow dr = dtReimbursement.NewRow();
                        dr["Item"] = lblName.Text;
                        dr["MRP"] = txt.Text;

                        for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                        {
                            string Rate = ds1.Tables[0].Rows[i][2].ToString();
                            // The zone rate is a percentage, so 5 becomes 0.05.
                            double r = Convert.ToDouble(Rate.ToString()) / Convert.ToDouble(100);
                            double c = Convert.ToDouble(baseRateCalc) / Convert.ToDouble(arrSalesTax[0].ToString());
                            double a = Convert.ToDouble(c) / Convert.ToDouble(arrRetailMargin[0].ToString());
                            double b = 1 + r;
                            // d is the same value as SalesTaxCalc, recomputed here as a double.
                            double d = Convert.ToDouble(baseRateCalc) / Convert.ToDouble(arrSalesTax[0].ToString()) * Convert.ToDouble(arrSalesTax[1].ToString());

                            // Continuing the example with rate 5: a = 100/10/5 = 2, and a/b =
                            // 2/1.05 ≈ 1.905. 84 - (1.905 + 20) ≈ 62.095, which is stored as
                            // "62.10".
                            double octroiCalc = Convert.ToDouble(rrWithouttaxRM) - ((a / b) + d);
                            string octroiCalc1 = string.Format("{0:0.00}", octroiCalc);

                            dr[ds1.Tables[0].Rows[i][1].ToString()] = octroiCalc1.ToString();
                        }
                        dtReimbursement.Rows.Add(dr);


                    }
                }
            }
            // Kept in session because Save runs on a later postback and needs these computed
            // amounts.
            this.Session.Add("dtSession", dtReimbursement);
            GridView1.DataSource = dtReimbursement;
            GridView1.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CostCard: btnOctroiReimbursement_Click()", ex.ToString());
            // Save stays hidden after a failure, so a partial table is not saved through this
            // path.
            btnSave.Visible = false;
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }


    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {


            TextBox txt;
            Label lbl;
            Label lblName;
            // Save reads whatever this session entry holds, so the reimbursement step must have
            // run earlier in the same session.
            DataTable dtReimbursement = Session["dtSession"] as DataTable;


            for (int j = 0; j < dtReimbursement.Rows.Count; j++)
            {
                string ItemId = "";
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }


                con.Open();
                // The item is found again by its display name. If no row matches, ExecuteScalar
                // returns null, ToString throws, and the catch ends the save.
                strSql = "select ItemId from dbo.PItem where Item = ?";
                OdbcCommand cmd1 = new OdbcCommand(strSql, con);
                cmd1.Parameters.AddWithValue("@Item", dtReimbursement.Rows[j][0].ToString());
                ItemId = cmd1.ExecuteScalar().ToString();

                strSqlQuery = "select a.OctroiZoneId, b.Name, a.Rate from dbo.OctroiZoneRate A join dbo.SUBGROUPMASTER B on a.OctroiZoneId = b.Id and GroupId = 'OCTROIZONE' order by b.Name";
                DataSet ds1 = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
                for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                {
                    string OctroiZone = ds1.Tables[0].Rows[i][0].ToString();
                    // Offset by 2 to skip the Item and MRP columns. Zone row i matches column i+2
                    // only because both queries order by b.Name.
                    string decValue = dtReimbursement.Rows[j][i + 2].ToString();
                    // Values are parsed and reformatted to two decimals before Convert.ToDecimal
                    // turns them into the stored amount.
                    double decValue1 = double.Parse(decValue, System.Globalization.CultureInfo.InvariantCulture);
                    string decValue2 = string.Format("{0:0.00}", decValue1);
                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                    con.Open();

                    if (OctroiZone != "" && ItemId != "")
                    {
                        // Deleting before inserting replaces any existing amount for this item and
                        // zone instead of adding a duplicate row.
                        strSqlQuery = "delete from dbo.ItemMRPDetails where ItemMRPID=? and ZoneID=?";
                        OdbcCommand cmd = new OdbcCommand(strSqlQuery, con);
                        cmd.Parameters.AddWithValue("@ItemMRPID", ItemId);
                        cmd.Parameters.AddWithValue("@ZoneID", OctroiZone);
                        cmd.ExecuteNonQuery();
                        // No column list is given, so the values go in the table's column order:
                        // item, zone, amount. Nothing wraps these writes in a transaction, so rows
                        // written before an exception stay written.
                        strSqlQuery = "INSERT INTO ItemMRPDetails values(?,?,?)";
                        cmdUpdate = new OdbcCommand(strSqlQuery, con);
                        cmdUpdate.Parameters.AddWithValue("@ItemMRPID", ItemId);
                        cmdUpdate.Parameters.AddWithValue("@ZoneID", OctroiZone);
                        cmdUpdate.Parameters.AddWithValue("@Amount", Convert.ToDecimal(decValue2));
                        cmdUpdate.ExecuteNonQuery();


                    }
                }
            }


            // This second pass takes the MRPs from the grid's current text boxes, not from the
            // session table.
            foreach (DataGridItem dgi in dgForecastList.Items)
            {

                lbl = (Label)dgi.FindControl("lblID");
                lblName = (Label)dgi.FindControl("lblName");
                txt = (TextBox)dgi.FindControl("txtQTY");

                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }

                con.Open();
                if (lbl.Text != "" && txt.Text != "")
                {
                    // The same filter as the reimbursement step, so the same items get their
                    // ItemMRP row replaced.
                    if (Convert.ToInt32(txt.Text) > 0)
                    {
                        strSqlQuery = "delete from dbo.ItemMRP where ItemID=? and StateId=?";
                        OdbcCommand cmd = new OdbcCommand(strSqlQuery, con);
                        cmd.Parameters.AddWithValue("@ItemID", lbl.Text);
                        // The state is taken from the area id currently in the text box.
                        cmd.Parameters.AddWithValue("@StateId", txtAreaID.Text);
                        cmd.ExecuteNonQuery();
                        strSqlQuery = "INSERT INTO ItemMRP values(?,?,?)";
                        cmdUpdate = new OdbcCommand(strSqlQuery, con);
                        cmdUpdate.Parameters.AddWithValue("@ItemID", lbl.Text);
                        cmdUpdate.Parameters.AddWithValue("@StateId", txtAreaID.Text);
                        cmdUpdate.Parameters.AddWithValue("@MRP", Convert.ToInt32(txt.Text));
                        cmdUpdate.ExecuteNonQuery();

                    }
                }
                lblError.Visible = true;
                // Set inside the loop, so the message appears only when the grid has at least one
                // row.
                lblError.Text = " OctroiZone Rate Updated Successfully.";
            }


        }
        catch (Exception ex)
        {
            exp.WriteToLog("CostCard.aspx.cs :btnSave ", ex.ToString());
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
