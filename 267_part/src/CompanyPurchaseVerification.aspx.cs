/*
 * Lets a user mark a distributor's company purchases for one month as verified. On first load it
 * fills the distributor, month and year lists, and the month and year default to today.
 * btnGo_Click lists that month's purchase rows in the grid and warns when the previous month still
 * has unverified rows. btnSave_Click sends one SQL batch that first resets the month's STATUS to 0
 * and then sets STATUS to 1 for each ticked row. The handlers share the reused Query field and
 * depend on the dropdown selections surviving postbacks.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebChart;

public partial class CompanyPurchaseVerification : System.Web.UI.Page
{
    private GenClass genObj = new GenClass();
    private string Query = "";
    private string connString = "";

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, so O'Neil
    /// becomes O''Neil; a null value becomes an empty string instead of throwing.
    /// </summary>
    private static string SqlSafe(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        connString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        lblErrorMsg.Text = "";

        if (!this.Page.IsPostBack)
        {
            lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");

            // Keeps only distributors with a DistributorSalesEntrySettings row whose area is
            // listed in AreaParentList with an AreaParentId that contains, as a substring, an area
            // mapped to the session's LoginId.
            Query = "select Pdistributor.DistributorId, Distributor from Pdistributor, DistributorSalesEntrySettings where Pdistributor.DistributorID = DistributorSalesEntrySettings.DistributorID and PDistributor.AREAID in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + SqlSafe((string)Session["LoginId"]) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%')) order by Distributor";
            
            ddlDistributor.DataSource = genObj.FillCombo(connString, "", Query);
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataBind();
            // The prompt at index 0 is why btnGo_Click treats SelectedIndex 0 as no distributor
            // chosen.
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Replace(":", ""));
            Query = "select distinct Month,MonthName,MonthNameOrder from pdate order by MonthNameOrder";
            ddlMonth.DataSource = genObj.FillCombo(connString, "", Query);
            ddlMonth.DataTextField = "MonthName";
            ddlMonth.DataValueField = "Month";
            ddlMonth.DataBind();

            // Offers only the years that belong to the fiscal year of today's date in PDate.
            Query = "select distinct YEAR from PDate where FYear =(select distinct FYear from PDate where date = CONVERT(VARCHAR(10),GETDATE(),120)) order by year";

            ddlYear.DataSource = genObj.FillCombo(connString, "", Query);
            ddlYear.DataTextField = "YEAR";
            ddlYear.DataValueField = "YEAR";
            ddlYear.DataBind();
            // Preselects today's month and year by matching their text against the list values, so
            // March must match a value of "3".
            ddlMonth.SelectedValue = System.DateTime.Now.Month.ToString();
            ddlYear.SelectedValue = System.DateTime.Now.Year.ToString();
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        if (ddlDistributor.SelectedIndex > 0)
        {
            // Quantity is PURCHASEQUANTITY divided by BPC and cast to two decimals, so 240 and 12
            // give 20.00; rows are ordered by voucher date, then number, then item.
            Query = "SELECT STATUS, VOUCHERNUMBER, convert(varchar(10),VOUCHERDATE, 120) as VOUCHERDATE, PITEM.ITEMID, ITEM, CAST((PURCHASEQUANTITY/BPC) as numeric(18,2)) AS PURCHASEQUANTITY FROM COMPANYPURCHASES,PITEM WHERE DISTRIBUTORID='" + SqlSafe(ddlDistributor.SelectedValue) + "' AND '" + SqlSafe(ddlMonth.SelectedValue) + "' = MONTH(VOUCHERDATE) AND '" + SqlSafe(ddlYear.SelectedValue) + "' = YEAR (VOUCHERDATE) AND PITEM.ItemId=COMPANYPURCHASES.ITEMID ORDER BY VOUCHERDATE, VOUCHERNUMBER, ITEM";
            dgPurchases.DataSource = genObj.FillCombo(connString, "", Query);
            dgPurchases.DataBind();       
            
            // Save becomes usable only after Go returns rows; a successful save disables it again.
            if (dgPurchases.Items.Count > 0)
            {
                btnSave.Enabled = true;
            }            

            // Counts this distributor's STATUS 0 rows in the calendar month before the selected
            // one, from its first instant to one second before the selected month starts; month 1
            // of year Y covers December of Y-1.
            Query = "SELECT COUNT(*) FROM COMPANYPURCHASES WHERE DISTRIBUTORID='" + SqlSafe(ddlDistributor.SelectedValue) + "' AND STATUS = 0";
            Query = Query + " AND VoucherDate >= DATEADD(mm,-1,DATEADD(mm,DATEDIFF(m,0,'" + SqlSafe(ddlYear.SelectedValue) + "-" + SqlSafe(ddlMonth.SelectedValue) + "-1'),0)) ";
            Query = Query + " AND VoucherDate <= DATEADD(s, -1,DATEADD(mm,DATEDIFF(m,0,'" + SqlSafe(ddlYear.SelectedValue) + "-" + SqlSafe(ddlMonth.SelectedValue) + "-1'),0)) ";

            string result = genObj.ReturnScaler(connString, Query);

            // The warning is only shown, and the grid and Save still work.
            if(result!="0")
            {
                lblErrorMsg.Text = "Previous month verification is pending";
            }
        }
        else
        {
            lblErrorMsg.Text = "Please select " + lblDistributor.Text.Replace(":", "");
        }        
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        CheckBox chk;
        Label VocNo, VocDate, ItemID, Quantity;  
        string StrSql = "", Updquery = "";

        try
        {
            // Adds one UPDATE per ticked row, keyed by distributor, voucher number, voucher date
            // text and item id, all read back from the row's labels.
            foreach (DataGridItem dgItem in dgPurchases.Items)
            {
                chk = ((CheckBox)dgItem.FindControl("cbStatus"));
                if (chk.Checked == true)
                {
                    VocNo = ((Label)dgItem.FindControl("lblVocNo"));
                    VocDate = ((Label)dgItem.FindControl("lblVocDate"));
                    ItemID = ((Label)dgItem.FindControl("lblItemID"));
                    Quantity = ((Label)dgItem.FindControl("lblQty"));

                    StrSql = StrSql + "UPDATE COMPANYPURCHASES SET STATUS = 1 WHERE DISTRIBUTORID='" + SqlSafe(ddlDistributor.SelectedValue) + "' AND VOUCHERNUMBER = '" + SqlSafe(VocNo.Text) + "' AND VOUCHERDATE = '" + SqlSafe(VocDate.Text) + "' AND ITEMID = '" + SqlSafe(ItemID.Text) + "';";
                }                
            }

            // The month reset comes first so that, after the batch, only the ticked rows hold 1
            // and unticking a row undoes an earlier verification; putting the reset last would
            // wipe every tick.
            Updquery = "UPDATE COMPANYPURCHASES SET STATUS = 0 WHERE DISTRIBUTORID='" + SqlSafe(ddlDistributor.SelectedValue) + "' AND '" + SqlSafe(ddlMonth.SelectedValue) + "' = MONTH(VOUCHERDATE) AND '" + SqlSafe(ddlYear.SelectedValue) + "' = YEAR (VOUCHERDATE); ";
            Updquery = Updquery + StrSql;

            genObj.ExecuteSQLStmt(connString, Updquery);
            // The grid is cleared and Save disabled, so Go must run again before the next save.
            btnSave.Enabled = false;
            dgPurchases.DataSource = null;
            dgPurchases.DataBind();
        }
        catch (Exception ex)
        {
            // If the batch throws, the lines that clear the grid are skipped, so the rows stay on
            // screen with the error text.
            lblErrorMsg.Text = "Unable to save verification status: " + ex.Message;
        }
    }
}
