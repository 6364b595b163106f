/*
 * Lets a user pick an area, list every item with its stored MRP for that area, enter MRPs, and
 * compute an amount for each octroi zone that can then be saved. Go loads items left-joined to
 * ItemMRP, using the area id text as StateId. The octroi button turns each row with a positive MRP
 * into a table of zone totals and keeps it in Session "dtSession". Save reads that table back to
 * rewrite ItemMRPDetails, then rewrites ItemMRP from the grid. The buttons appear in that order,
 * since Go shows the octroi button and the octroi button shows Save; the shared connection field
 * is opened and closed inside each handler.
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
using System.Data.Odbc;
using System.Globalization;

public partial class CostCard : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    Export exp = new Export();
    /// <summary>
    /// Opened and closed inside each database handler; btnGo replaces it with a new connection
    /// built from the same setting.
    /// </summary>
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cm, cmdUpdate;
    string strSql, strConn, strLoginId, strAreaId, areaViewId, strSqlQuery;
    protected void Page_Load(object sender, EventArgs e)
    {
        lblError.Text = "";
        txtAreaName.Attributes.Add("readonly", "readonly");
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        // Both buttons start hidden and are revealed step by step; later postbacks keep their
        // visibility through view state.
        if (!IsPostBack)
        {
            btnOctroiReimbursement.Visible = false;
            btnSave.Visible = false;
        }
        
    }
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // The area ids are URL-encoded into the query string, and the whole URL is then
        // JavaScript-string-encoded so it can sit inside the quoted location assignment below.
        string path = "ViewAreaTreeImage.aspx?parentName=" + "DistributorMaster" + "&" + "Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&" + "AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
        string str = "<Script language=javascript>" + "mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); " + "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(path) + "';" + "mywin.focus();" + "</script>";
        Response.Write(str);
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn);
        areaViewId = txtAreaID.Text;
        // An empty area id leaves the grid and the buttons unchanged.
        if (areaViewId.ToString() != "")
        {
            try
            {
                btnOctroiReimbursement.Visible = true;
                strSqlQuery = "select a.ItemId Id, a.Item Name, b.MRP qty from ";
                // The left join keeps items with no MRP row for this state, so their qty column
                // comes back empty; the ? is filled with the area id.
                strSqlQuery = strSqlQuery + "(select ItemId, Item from dbo.PItem where Item not like 'NEWPRODUCT_%') A left join dbo.ItemMRP B on a.ItemId = b.ItemId and b.StateId = ?";
                strSqlQuery = strSqlQuery + " order by a.Item";
                DataSet DSTemp = objGen.FillComboQuery(ConfigurationSettings.AppSettings["ConnectionString"], strSqlQuery, areaViewId);
                this.dgForecastList.DataSource = DSTemp.Tables[0];
                this.dgForecastList.DataBind();
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the octroi button has already been made visible.
                exp.WriteToLog("CostCard: btnGo_Click", ex.ToString());
            }
        }
    }

    protected void btnOctroiReimbursement_Click(object sender, EventArgs e)
    {
        btnSave.Visible = true;
        TextBox txtRate;
        Label lblItemId, lblItemName;
        string strST, strMargin;

        try
        {
            // Ordering the zones by name fixes the column order of dt; btnSave runs this same
            // query again and relies on getting the same order to map columns back to zone ids.
            strSqlQuery = "select a.OctroiZoneId, b.Name, a.Rate from dbo.OctroiZoneRate A join dbo.SUBGROUPMASTER B on a.OctroiZoneId = b.Id and GroupId = 'OCTROIZONE' order by b.Name";
            DataSet DS = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);
            DataTable dt = new DataTable();
            dt.Columns.Add("Item", typeof(string));
            dt.Columns.Add("MRP", typeof(string));

            for (int i = 0; i < DS.Tables[0].Rows.Count; i++)
            {
                DS.Tables[0].Rows[i][1].ToString();
                // Zone names become column names, so two zones with the same name make Columns.Add
                // throw and the whole calculation ends in the catch.
                dt.Columns.Add(DS.Tables[0].Rows[i][1].ToString(), typeof(string));
            }

            con.Open();

            foreach (DataGridItem GridItem in dgForecastList.Items)
            {
                lblItemId = (Label)GridItem.FindControl("lblID");
                lblItemName = (Label)GridItem.FindControl("lblName");
                txtRate = (TextBox)GridItem.FindControl("txtQTY");

                // Convert.ToInt32 throws on non-integer text such as 12.5, and that aborts every
                // row through the catch rather than skipping the one row.
                if (lblItemId.Text != "" && txtRate.Text != "" && Convert.ToInt32(txtRate.Text) > 0)
                {
                    strSql = "select bpc from dbo.PItem where ItemId = ?";
                    OdbcCommand cm = new OdbcCommand(strSql, con);
                    cm.Parameters.AddWithValue("@ItemId", lblItemId.Text);
                    // ExecuteScalar returns null when no PItem row matches, and ToString then
                    // throws into the catch.
                    string strItemMRPPC = cm.ExecuteScalar().ToString();
                    // Worked example: an MRP of 10 and a bpc of 12 give a decAmount of 120.
                    decimal decAmount = Convert.ToDecimal(txtRate.Text) * Convert.ToDecimal(strItemMRPPC.ToString());

                    strSql = "select Name from dbo.SETTINGS where Id = 'SalesTax'";
                    OdbcCommand cmST = new OdbcCommand(strSql, con);
                    strST = cmST.ExecuteScalar().ToString();
                    // The setting holds two numbers joined by '*'; the amount is divided by the
                    // first and multiplied by the second. With a sample value of 100*5, 120 / 100
                    // * 5 gives 6.
                    string[] arrST = strST.Split('*');
                    decimal dStaxAmt = (decAmount / Convert.ToDecimal(arrST[0].ToString())) * Convert.ToDecimal(arrST[1].ToString());

                    strSql = "select Name from dbo.SETTINGS where Id = 'RetailMargin'";
                    OdbcCommand cmMargin = new OdbcCommand(strSql, con);
                    strMargin = cmMargin.ExecuteScalar().ToString();
                    string[] arrMargin = strMargin.Split('*');
                    // Margin is taken on the amount less sales tax. With a sample value of 100*10,
                    // (120 - 6) / 100 * 10 = 11.4, so dMRPMinusMargin is 108.6.
                    decimal dMarginAmt = ((decAmount - dStaxAmt) / Convert.ToDecimal(arrMargin[0].ToString())) * Convert.ToDecimal(arrMargin[1].ToString());
                    decimal dMRPMinusMargin = (decAmount - dMarginAmt);

                    DataRow dr = dt.NewRow();
                    dr["Item"] = lblItemName.Text;
                    dr["MRP"] = txtRate.Text;

                    for (int i = 0; i < DS.Tables[0].Rows.Count; i++)
                    {
                        string strOctRate = DS.Tables[0].Rows[i][2].ToString();
                        double dOctRate = Convert.ToDouble(strOctRate.ToString()) / Convert.ToDouble(100);

                        // For each zone, the first term divides the amount by both setting
                        // divisors and by 1 plus the zone rate, and the second term repeats the
                        // sales-tax amount. Continuing the example with a zone rate of 4: 120 /
                        // 100 / 100 / 1.04 ≈ 0.0115, plus 6, gives about 6.0115, and Total = 108.6
                        // - 6.0115 ≈ 102.59.
                        double StaxAmt = (Convert.ToDouble(decAmount) / Convert.ToDouble(arrST[0].ToString()) / Convert.ToDouble(arrMargin[0].ToString()) / (1 + dOctRate)) + (Convert.ToDouble(decAmount) / Convert.ToDouble(arrST[0].ToString()) * Convert.ToDouble(arrST[1].ToString()));
                        double Total = Convert.ToDouble(dMRPMinusMargin) - StaxAmt;

                        // The total is stored as text with two decimals; btnSave parses it back
                        // with the invariant culture.
                        string totalString = string.Format("{0:0.00}", Total);
                        dr[DS.Tables[0].Rows[i][1].ToString()] = totalString.ToString();
                    }
                    dt.Rows.Add(dr);
                }
            }
            // The table is carried to the next postback here, so Save writes the last computed
            // values rather than recalculating from the grid.
            Session.Add("dtSession", dt);
            GridView1.DataSource = dt;
            GridView1.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("CostCard: btnOctroiReimbursement_Click()", ex.ToString());
            btnSave.Visible = false;
            // On failure Save is hidden and the old table is dropped, so an earlier calculation
            // cannot be saved after a failed one.
            Session.Remove("dtSession");
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Writes the session table's zone amounts first and then the grid MRPs. Each statement runs on
    /// its own with no transaction, so a failure partway through leaves the earlier rows written.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            // If the session holds no table, dt is null and dt.Rows throws into the catch, so
            // nothing is saved.
            DataTable dt = Session["dtSession"] as DataTable;

            for(int j = 0; j < dt.Rows.Count; j++)
            {
                string ItemID = "";
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();
                strSql = "select ItemId from dbo.PItem where Item = ?";
                OdbcCommand cmd = new OdbcCommand(strSql, con);
                cmd.Parameters.AddWithValue("@Item", dt.Rows[j][0].ToString());
                // The item id is looked up again by item name, because dt holds only names; a name
                // with no match makes ToString throw on the null result.
                ItemID = cmd.ExecuteScalar().ToString();

                // insert into ItemMRPDetails
                strSqlQuery = "select a.OctroiZoneId, b.Name, a.Rate from dbo.OctroiZoneRate A join dbo.SUBGROUPMASTER B on a.OctroiZoneId = b.Id and GroupId = 'OCTROIZONE' order by b.Name";
                DataSet DS = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSqlQuery);

                for (int i = 0; i < DS.Tables[0].Rows.Count; i++)
                {
                    string OctZoneId = DS.Tables[0].Rows[i][0].ToString(); // For OctroiZoneId
                    // Columns 0 and 1 are Item and MRP, so zone i's total sits at column i + 2,
                    // provided the zone query returns the same zones in the same order as when dt
                    // was built.
                    string TotalString = dt.Rows[j][i + 2].ToString();
                    double TotalDouble = double.Parse(TotalString, CultureInfo.InvariantCulture);
                    string Total = string.Format("{0:0.00}", TotalDouble);

                    if (con.State == ConnectionState.Open)
                    {
                        con.Close();
                    }
                    con.Open();
					if(OctZoneId != "" && ItemID != "")
					{
						// The delete also matches on the amount, so it removes only an identical
						// row before inserting it again; rows for this item and zone with other
						// amounts are left in place.
						strSqlQuery = "delete from dbo.ItemMRPDetails where ItemMRPID=? and ZoneID=? and Amount=?";
						OdbcCommand cmdDel = new OdbcCommand(strSqlQuery, con);
						cmdDel.Parameters.AddWithValue("@ItemMRPID", ItemID);
						cmdDel.Parameters.AddWithValue("@ZoneID", OctZoneId);
						cmdDel.Parameters.AddWithValue("@Amount", Total);
						cmdDel.ExecuteNonQuery();
						
						// Positional insert: the values go in as item id, zone id and amount.
						strSqlQuery = "INSERT INTO ItemMRPDetails values(?,?,?)";
						cmdUpdate = new OdbcCommand(strSqlQuery, con);
						cmdUpdate.Parameters.AddWithValue("@ItemMRPID", ItemID);
						cmdUpdate.Parameters.AddWithValue("@ZoneID", OctZoneId);
						cmdUpdate.Parameters.AddWithValue("@Amount", Total);
						cmdUpdate.ExecuteNonQuery();
					}
                }
            }


            TextBox txtRate;
            Label lblItemId, lblItemName;
            // This second pass writes the MRPs themselves, using the area id as StateId just as
            // btnGo's query did.
            foreach (DataGridItem GridItem in dgForecastList.Items)
            {
                lblItemId = (Label)GridItem.FindControl("lblID");
                lblItemName = (Label)GridItem.FindControl("lblName");
                txtRate = (TextBox)GridItem.FindControl("txtQTY");

                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                con.Open();

                if (lblItemId.Text != "" && txtRate.Text != "" && Convert.ToInt32(txtRate.Text) > 0)
                {
                    // As above, the delete matches the MRP value too, so it removes only an
                    // identical row before the insert.
                    strSqlQuery = "delete from dbo.ItemMRP where ItemID=? and StateId=? and MRP=?";
                    OdbcCommand cmddel = new OdbcCommand(strSqlQuery, con);
                    cmddel.Parameters.AddWithValue("@ItemID", lblItemId.Text);
                    cmddel.Parameters.AddWithValue("@StateId", txtAreaID.Text);
                    cmddel.Parameters.AddWithValue("@MRP", txtRate.Text);
                    cmddel.ExecuteNonQuery();

                    strSqlQuery = "INSERT INTO ItemMRP values(?,?,?)";
                    cmdUpdate = new OdbcCommand(strSqlQuery, con);
                    cmdUpdate.Parameters.AddWithValue("@ItemID", lblItemId.Text);
                    cmdUpdate.Parameters.AddWithValue("@StateId", txtAreaID.Text);
                    cmdUpdate.Parameters.AddWithValue("@MRP", txtRate.Text);
                    cmdUpdate.ExecuteNonQuery();
                }
                lblError.Visible = true;
                // The message is set on every pass, whether or not the row qualified, so it
                // appears whenever the grid has rows and nothing has thrown.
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
