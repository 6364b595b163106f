/*
 * Loads and saves the per-item percentage split of one brand for a distributor, financial year and
 * month, all taken from the query string. On first load, one UNION query lists every item of the
 * brand: items with no stored row show rates of 0, and items with a stored row show their saved
 * brand and item rates. The grid and the brand text box are filled from that result. On save, the
 * brand percentage and each row's percentage are checked. When the positive item rates sum to
 * exactly 100, one batched command deletes the brand's old rows and inserts the new ones inside a
 * transaction.
 */
#region "Namespace Referrals"

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Sql;
using System.Data.SqlClient;

#endregion

public partial class DistributorProductContributionDetails : System.Web.UI.Page
{
    #region "Attributes"

    GenClass objGenClass = new GenClass();
    string strAreaId = "", sqlQuery = "", connectionString = "", SqlConnectionString = "",
        strLoginId = "";

    SqlConnection sqlConn; 
    DataSet dSet;

    string BrandId, DistId, FYear, Month;

    string strBrand, strItem;

    #endregion

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal; null passes
    /// through as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // These four keys pick the contribution set to show and save; the same fields are reused
        // by btnSave_Click on postback.
        BrandId = Request.QueryString["BId"];
        DistId = Request.QueryString["DId"];        
        FYear = Request.QueryString["FYear"];
        Month = Request.QueryString["Month"];

        strLoginId = (string) Session["LoginId"];
        strAreaId = (string) Session["UserAreaID"];

        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        try
        {
            if (!IsPostBack)
            {
                #region "Lables"

                // Substring(0, Length - 2) drops the last two characters, e.g. "Brand :" becomes
                // "Brand". A label shorter than two characters throws, and the catch below reports
                // it.
                strBrand = objGenClass.getLabelName("BRAND");
                strItem = objGenClass.getLabelName("ITEM");

                lblBrand.Text = strBrand.Substring(0, strBrand.Length - 2) + " Contribution :";

                dgItemList.Columns[0].HeaderText = strItem.Substring(0, strItem.Length - 2) + " Name :";

                #endregion

                dSet = new DataSet();

                // The first half returns the brand's items that have no stored row, with zero
                // rates. The second half returns the stored rows with their rates. Together they
                // give one grid row per item, so zero-rate items that were never inserted still
                // reappear for editing.
                sqlQuery = "SELECT ItemId,UPPER(ITEM) AS ITEM, 0 AS BRANDRATE, 0 AS ITEMRATE FROM PItem WHERE ItemId NOT IN(SELECT ITEMID FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION where DISTRIBUTORID = '" + EscapeSql(DistId) + "' AND BRANDID='" + EscapeSql(BrandId) + "' AND FINANCIALYEAR='" + EscapeSql(FYear) + "' AND MONTH='" + EscapeSql(Month) + "')";
                sqlQuery += " AND BRANDID='" + EscapeSql(BrandId) + "' UNION SELECT PItem.ITEMID, ITEM, BRANDRATE, ";
                sqlQuery += " ITEMRATE FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION, PItem WHERE PItem.ItemId = DISTRIBUTOR_PRODUCT_CONTRIBUTION.ITEMID AND ";
                sqlQuery += " DISTRIBUTORID = '" + EscapeSql(DistId) + "' AND BRANDID='" + EscapeSql(BrandId) + "' AND FINANCIALYEAR='" + EscapeSql(FYear) + "' AND MONTH='" + EscapeSql(Month) + "' ORDER BY ITEM";

                dSet = new DataSet();

                dSet = objGenClass.ExecuteSQL(connectionString, sqlQuery);

                // The grid's DataKeys come from this binding, and btnSave_Click reads them by row
                // index.
                dgItemList.DataSource = dSet.Tables[0];
                dgItemList.DataBind();

                // Column 2 is BRANDRATE. The last row with a non-"0" value sets the text box; if
                // every row is 0, the box keeps its markup value.
                foreach (DataRow dr in dSet.Tables[0].Rows)
                {
                    if (dr[2].ToString() != "0")
                    {
                        txtBrandPer.Text = dr[2].ToString();
                    }
                }

            }
        }
        catch (Exception)
        {
            lblErrorMsg.Text = "Unable to load details. Please try again.";
        }

        // Runs on every request, postbacks included and even after a load error, so the browser
        // never serves this page from cache.
        Response.Buffer = true;
        Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
        Response.Expires = 0;
        Response.CacheControl = "no-cache";

    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        decimal TotalPercent = 0, OutVal;
        int ctr = 0;
        string ItemId = "";
        
        SqlTransaction sqlTr = null;
        SqlCommand sqlCommand = null;
        List<SqlParameter> itemParameters = new List<SqlParameter>();

        bool ConvRes = false;

        try
        {

            sqlConn = new SqlConnection(SqlConnectionString);

            // The check uses the invariant culture, so "12.5" is accepted and "12,5" is not read
            // as twelve and a half.
            ConvRes = decimal.TryParse(txtBrandPer.Text, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out OutVal);
            if (!ConvRes)
            {
                lblErrorMsg.Text = "Enter Numeric Value Only For Brand.";                
            }
            else if (decimal.Parse(txtBrandPer.Text) > 100)
            {
                lblErrorMsg.Text = "Brand Contribution should not be greater than 100.";                
            }
            else
            {
                // The whole save is one batch. The DELETE clears every existing row for this
                // distributor, month and year whose item belongs to the brand, and the INSERTs
                // appended below rebuild them.
                sqlQuery = "DELETE FROM DISTRIBUTOR_PRODUCT_CONTRIBUTION WHERE DISTRIBUTORID = @DistId AND MONTH=@Month AND FINANCIALYEAR=@FYear AND ITEMID IN (SELECT ITEMID FROM PITEM WHERE BRANDID=@BrandId); ";

                foreach (DataGridItem dgItemRecord in this.dgItemList.Items)
                {
                    TextBox ItemName = (TextBox)dgItemRecord.FindControl("txtItemRate");
                    // ctr advances once per grid item, so DataKeys[ctr] stays in step with the row
                    // being read.
                    ItemId = dgItemList.DataKeys[ctr].ToString();

                    ConvRes = decimal.TryParse(ItemName.Text, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out OutVal);
                    if (!ConvRes)
                    {
                        lblErrorMsg.Text = "Enter Numeric Value Only.";                        
                        // Leaving with ConvRes false keeps this message from being overwritten by
                        // the sum-of-100 message below.
                        break;
                    }
                    else if (decimal.Parse(ItemName.Text) > 0)
                    {
                        // Parameter names carry the row counter (e.g. @ItemId0, @ItemId3) so that
                        // each INSERT in the single batch has its own values. Rows with a rate of
                        // 0 or less get no INSERT.
                        sqlQuery += "INSERT INTO DISTRIBUTOR_PRODUCT_CONTRIBUTION VALUES (@DistId,@ItemId" + ctr + ",@Year" + ctr + ",@FYear,@Month,@BrandRate,@ItemRate" + ctr + ",'P'); ";
                        itemParameters.Add(new SqlParameter("@ItemId" + ctr, ItemId));
                        // The year column stores the first four characters of FYear; a FYear
                        // shorter than four characters throws and is reported by the catch.
                        itemParameters.Add(new SqlParameter("@Year" + ctr, FYear.Substring(0, 4)));
                        itemParameters.Add(new SqlParameter("@ItemRate" + ctr, decimal.Parse(ItemName.Text)));
                        TotalPercent += decimal.Parse(ItemName.Text);
                    }

                    ctr += 1;
                }

                // Example: rates 40, 35 and 25 total 100 and are saved; 40 and 35 total 75 and
                // only this message is shown, with nothing written.
                if ((TotalPercent != 100) && (ConvRes != false))
                {
                    lblErrorMsg.Text = "The total sum of percentage should be 100.";                    
                }
                else if (TotalPercent == 100)
                {
                    #region "INSERT DETAILS"

                    sqlConn.Open();
                    sqlTr = sqlConn.BeginTransaction();

                    // The DELETE and all the INSERTs run in one call under one transaction, so
                    // either the whole new split is stored or, on failure, the rollback below
                    // leaves the old rows.
                    sqlCommand = new SqlCommand(sqlQuery, sqlConn, sqlTr);
                    sqlCommand.Parameters.AddWithValue("@DistId", DistId ?? "");
                    sqlCommand.Parameters.AddWithValue("@Month", Month ?? "");
                    sqlCommand.Parameters.AddWithValue("@FYear", FYear ?? "");
                    sqlCommand.Parameters.AddWithValue("@BrandId", BrandId ?? "");
                    sqlCommand.Parameters.AddWithValue("@BrandRate", txtBrandPer.Text);
                    sqlCommand.Parameters.AddRange(itemParameters.ToArray());
                    sqlCommand.ExecuteNonQuery();
                   
                    sqlTr.Commit();
                    sqlConn.Close();

                    // After a successful commit, the response closes the browser window that hosts
                    // this page.
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

                    #endregion
                }

            }
        }
        catch (Exception ex)
        {
            // sqlTr is set only once BeginTransaction has run, so validation failures reach here
            // with nothing to roll back.
            if (sqlTr != null)
            {
                sqlTr.Rollback();
            }
            lblErrorMsg.Text = "Unable to save details. Please try again.";
        }
        finally
        {
            // Closes the connection when an exception struck after Open but before the explicit
            // Close.
            if (sqlConn.State == ConnectionState.Open)
            {
                sqlConn.Close();
            }
        }
    }
}
