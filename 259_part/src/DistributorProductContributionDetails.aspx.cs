/*
 * Shows and saves how a distributor's contribution for one brand, financial year and month is
 * split across that brand's items. Page_Load takes the brand, distributor, year and month from the
 * query string on every request. On the first request it fills a grid with every item of the
 * brand: items without a saved row show zero, items with a saved row show their saved rates.
 * btnSave_Click checks the entered percentages. When the item rates add up to exactly 100, it
 * replaces the brand's saved rows in one SQL transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web.UI.WebControls;

public partial class DistributorProductContributionDetails :System.Web.UI.Page
{
    GenClass objGenClass = new GenClass();
    SqlConnection sqlConn;
    DataSet dSet;
    /// <summary>
    /// These are set in Page_Load on every request, before any click handler runs, so btnSave_Click
    /// works with the same identifiers the grid was loaded for.
    /// </summary>
    string BrandId, DistId, FYear, Month, strBrand, strItem, strAreaId = "", sqlQuery = "";
    string connectionString = "", SqlConnectionString = "";
    string strLoginId = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        BrandId = Request.QueryString["BId"];
        DistId =  Request.QueryString["DId"];
        FYear = Request.QueryString["FYear"];

        Month = Request.QueryString["Month"];
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        try
        {
            if (!IsPostBack)
            {
                strBrand = objGenClass.getLabelName("BRAND");
                strItem = objGenClass.getLabelName("ITEM");

                // The configured caption loses its last two characters before the suffix is added,
                // so it must be at least two characters long or Substring throws.
                lblBrand.Text = strBrand.Substring(0, strBrand.Length - 2) + " Contribution :";
                dgItemList.Columns[0].HeaderText = strItem.Substring(0, strItem.Length - 2) + " Name :";

                dSet = new DataSet();
                // The first SELECT returns the brand's items that have no saved contribution, with
                // zero rates. The UNION adds the saved rows with their stored brand and item
                // rates, and the result is sorted by item name.
                sqlQuery = "SELECT ItemId,UPPER(ITEM) AS ITEM, 0 AS BRANDRATE, 0 AS ITEMRATE FROM PItem WHERE " +
                            "ItemId NOT IN(SELECT ITEMID FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION where DISTRIBUTORID = ?" +
                            " AND BRANDID=? AND FINANCIALYEAR=? AND MONTH=?)";
                sqlQuery = sqlQuery + " AND BRANDID=? " +
                            "UNION SELECT PItem.ITEMID, ITEM, BRANDRATE, ";
                sqlQuery += " ITEMRATE FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION, PItem WHERE PItem.ItemId = " +
                                "DISTRIBUTOR_PRODUCT_CONTRIBUTION.ITEMID AND " + 
                                " DISTRIBUTORID = ? AND BRANDID=?" +
                                " AND FINANCIALYEAR=? AND MONTH=? ORDER BY ITEM";

                dSet = new DataSet();
                using (OdbcDataAdapter adapter = new OdbcDataAdapter(sqlQuery, connectionString))
                {
                    // OdbcCommand binds the "?" placeholders by position and ignores parameter
                    // names, so this array must follow the order of the nine placeholders: four in
                    // the subquery, one outer BRANDID, then four in the second SELECT.
                    string[] values = new string[] { DistId, BrandId, FYear, Month, BrandId, DistId, BrandId, FYear, Month };
                    for (int p = 0; p < values.Length; p++)
                    {
                        adapter.SelectCommand.Parameters.AddWithValue("@p" + p, values[p] ?? "");
                    }
                    adapter.Fill(dSet);
                }
                dgItemList.DataSource = dSet.Tables[0];
                dgItemList.DataBind();

                // BRANDRATE is column 2. The text box ends up with the brand rate of the last row
                // whose value is not "0", and stays as it was if every row is zero.
                foreach (DataRow dRow in dSet.Tables[0].Rows)
                {
                    if (dRow[2].ToString() != "0")
                    {
                        txtBrandPer.Text = dRow[2].ToString();
                    }
                }
            }
        }
        catch (Exception Ex)
        {
            lblErrorMsg.Text = "Unable to load the contribution details.";
            
        }
        // These headers are set on every request, including postbacks, so the browser re-fetches
        // the page instead of showing a cached copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1D);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        decimal decPer = 0, result;
        int i = 0;
        string strProdID = "";
        SqlTransaction transaction = null;
        SqlCommand cmd = null;
        bool boolChk = false;
        List<SqlParameter> parameters = new List<SqlParameter>();
                
        try
        {
            sqlConn = new SqlConnection(SqlConnectionString);

            // The brand percentage is checked first. It must parse as a number and be at most 100,
            // otherwise the handler stops before building any SQL.
            boolChk = Decimal.TryParse(txtBrandPer.Text, System.Globalization.NumberStyles.Any,
                                        System.Globalization.NumberFormatInfo.InvariantInfo, out result);

            if (!boolChk)
            {
                lblErrorMsg.Text = "Enter Numeric Value Only For Brand.";
                return;
            }
            if (Decimal.Parse(txtBrandPer.Text) > 100)
            {
                lblErrorMsg.Text = "Brand Contribution should not be greater than 100.";
                return;
            }

            // The batch starts by deleting every saved row for this distributor, month and year
            // whose item belongs to the brand. The inserts are then appended to the same string,
            // so saving a brand replaces its rows and does not add to them.
            sqlQuery = "DELETE FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION WHERE DISTRIBUTORID = @DistId AND MONTH=@Month " +
                        " AND FINANCIALYEAR=@FYear AND ITEMID IN (SELECT ITEMID FROM PITEM WHERE BRANDID=@BrandId); ";
            parameters.Add(new SqlParameter("@DistId", DistId ?? ""));
            parameters.Add(new SqlParameter("@Month", Month ?? ""));
            parameters.Add(new SqlParameter("@FYear", FYear ?? ""));
            parameters.Add(new SqlParameter("@BrandId", BrandId ?? ""));
            parameters.Add(new SqlParameter("@BrandPer", txtBrandPer.Text));

            // Grid row i corresponds to DataKeys[i], so i must go up once per row, including rows
            // whose rate is zero and are skipped.
            foreach (DataGridItem dgItem in dgItemList.Items)
            {
                TextBox txtRate = (TextBox)dgItem.FindControl("txtItemRate");

                strProdID = dgItemList.DataKeys[i].ToString();

                boolChk = Decimal.TryParse(txtRate.Text, System.Globalization.NumberStyles.Any,
                                        System.Globalization.NumberFormatInfo.InvariantInfo, out result);

                if (!boolChk)
                {
                    lblErrorMsg.Text = "Enter Numeric Value Only.";
                    // A non-numeric rate stops the loop with boolChk false, which skips the "sum
                    // must be 100" message below.
                    break;
                }
                if (Decimal.Parse(txtRate.Text) > 0)
                {
                    // Each insert gets parameter names ending in the row index, such as @ItemId3,
                    // so that many inserts can share one command. @DistId, @FYear, @Month and
                    // @BrandPer are added once and reused by every insert.
                    sqlQuery += "INSERT INTO DISTRIBUTOR_PRODUCT_CONTRIBUTION VALUES (@DistId,@ItemId" + i + ",@Year" + i +
                                    ",@FYear,@Month,@BrandPer,@ItemRate" + i + ",'P'); ";
                    parameters.Add(new SqlParameter("@ItemId" + i, strProdID));
                    // @Year takes the first four characters of FYear, so FYear must be at least
                    // four characters long.
                    parameters.Add(new SqlParameter("@Year" + i, FYear.Substring(0, 4)));
                    parameters.Add(new SqlParameter("@ItemRate" + i, Decimal.Parse(txtRate.Text)));

                    decPer = decPer + Decimal.Parse(txtRate.Text);
                }
                i += 1;
            }

            // Only rates above zero are added up. For example, rates 60, 40 and 0 give two inserts
            // and a total of 100, so the save goes ahead; 60 and 30 give 90 and are rejected.
            if (decPer != 100 && boolChk != false)
            {
                lblErrorMsg.Text = "The total sum of percentage should be 100.";
                return;
            }
            // The delete and all the inserts run as one command inside one transaction, so they
            // are committed together. After the commit, a script is written that closes the
            // browser window.
            if (decPer == 100)
            {
                sqlConn.Open();
                transaction = sqlConn.BeginTransaction();
                cmd = new SqlCommand(sqlQuery, sqlConn, transaction);
                cmd.Parameters.AddRange(parameters.ToArray());
                cmd.ExecuteNonQuery();
                transaction.Commit();
                sqlConn.Close();
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
        catch (Exception Exec)
        {
            // The rollback runs only when the transaction was started, which means the failure
            // happened while executing or committing.
            if (transaction != null)
                transaction.Rollback();
            lblErrorMsg.Text = "Unable to save the contribution details.";
        }
        finally
        {
            if (sqlConn.State == System.Data.ConnectionState.Open)
                sqlConn.Close();
        }
    }
}
