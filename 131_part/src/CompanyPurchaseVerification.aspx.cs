/*
 * Shows a distributor's company purchases for a chosen month and year and lets the user mark lines
 * as verified. Page_Load fills the distributor, month and year lists once; btnGo_Click binds the
 * grid and checks the previous month for unverified rows; btnSave_Click writes the check boxes
 * back as STATUS values through one GenClass call.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Security.Cryptography;

public partial class CompanyPurchaseVerification : System.Web.UI.Page
{
    private GenClass genObj = new GenClass();
    private string Query = "";
    private string connString = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // Read on every request, postbacks included, because the click handlers need it and page
        // fields are not kept between requests.
        connString = ConfigurationSettings.AppSettings["ConnectionString"];
        lblErrorMsg.Text = "";
        if (!Page.IsPostBack)
        {
            lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");

            // Lists only distributors with sales entry settings whose area has a parent list
            // containing one of the user's mapped area ids.
            Query = "select Pdistributor.DistributorId, Distributor from Pdistributor, DistributorSalesEntrySettings where Pdistributor.DistributorID = DistributorSalesEntrySettings.DistributorID and PDistributor.AREAID in(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (string)Session["LoginId"] + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') order by Distributor";
            ddlDistributor.DataSource = genObj.FillCombo(connString, "", Query);
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataBind();
            // The prompt takes index 0, which btnGo_Click relies on to tell that no distributor is
            // chosen.
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Replace(":", ""));

            Query = "select distinct Month,MonthName,MonthNameOrder from pdate order by MonthNameOrder";
            ddlMonth.DataSource = genObj.FillCombo(connString, "", Query);
            ddlMonth.DataTextField = "MonthName";
            ddlMonth.DataValueField = "Month";
            ddlMonth.DataBind();

            // Offers only the years of the fiscal year that contains today.
            Query = "select distinct YEAR from PDate where FYear =(select distinct FYear from PDate where date = CONVERT(VARCHAR(10),GETDATE(),120)) order by year";
            ddlYear.DataSource = genObj.FillCombo(connString, "", Query);
            ddlYear.DataTextField = "YEAR";
            ddlYear.DataValueField = "YEAR";
            ddlYear.DataBind();

            // Setting a value that is not in the bound list throws, so the current month and year
            // must be present in the data.
            ddlMonth.SelectedValue = DateTime.Now.Month.ToString();
            ddlYear.SelectedValue = DateTime.Now.Year.ToString();
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        if (ddlDistributor.SelectedIndex > 0)
        {
            string distributorId = SqlLiteral(ddlDistributor.SelectedValue);
            string month = SqlLiteral(ddlMonth.SelectedValue);
            string year = SqlLiteral(ddlYear.SelectedValue);
            // Quantities are divided by BPC and rounded to two decimals, and the date becomes
            // yyyy-mm-dd text that btnSave_Click compares against VOUCHERDATE.
            Query = "SELECT STATUS, VOUCHERNUMBER, convert(varchar(10),VOUCHERDATE, 120) as VOUCHERDATE, " +
                    "PITEM.ITEMID, ITEM, CAST((PURCHASEQUANTITY/BPC) as numeric(18,2)) AS PURCHASEQUANTITY FROM COMPANYPURCHASES,PITEM WHERE DISTRIBUTORID='" + distributorId +
                    "' AND '" + month + "' = MONTH(VOUCHERDATE) AND '" + year + "' = YEAR (VOUCHERDATE) " +
                    "AND PITEM.ItemId=COMPANYPURCHASES.ITEMID ORDER BY VOUCHERDATE, VOUCHERNUMBER, ITEM";

            dgPurchases.DataSource = genObj.FillCombo(connString, "", Query);
            dgPurchases.DataBind();
            if (dgPurchases.Items.Count > 0)
            {
                btnSave.Enabled = true;
            }

            Query = "SELECT COUNT(*) FROM COMPANYPURCHASES WHERE DISTRIBUTORID='" + distributorId + "' AND STATUS = 0";
            // For month 3, DATEDIFF and DATEADD give the first of month 3, one month back gives
            // the first of month 2, and one second before the first of month 3 is the upper bound,
            // so the range covers the whole previous month.
            Query += " AND VoucherDate >= DATEADD(mm,-1,DATEADD(mm,DATEDIFF(m,0,'" + year + "-" + month + "-1'),0)) ";
            Query += " AND VoucherDate <= DATEADD(s, -1,DATEADD(mm,DATEDIFF(m,0,'" + year + "-" + month + "-1'),0)) ";
            string CanVerify = genObj.ReturnScaler(connString, Query);
            // The grid is already bound and Save enabled when this message appears.
            if (CanVerify != "0")
            {
                lblErrorMsg.Text = "Previous month verification is pending";
                return;
            }
        }
        else
        {
            lblErrorMsg.Text = "Please select " + lblDistributor.Text.Replace(":", "");
        }
    }

    protected void btnSave_Click(object sender, EventArgs e)
    {
        CheckBox cbStatus;
        Label lblVocNo, lblVocDate, lblItemID, lblQty;
        string strQueryMonth = "";
        string strQueryDate = "";

        try
        {
            foreach (DataGridItem dataitem in dgPurchases.Items)
            {
                cbStatus = (CheckBox)dataitem.FindControl("cbStatus");
                if (cbStatus.Checked)
                {
                    lblVocNo = (Label)dataitem.FindControl("lblVocNo");
                    lblVocDate = (Label)dataitem.FindControl("lblVocDate");
                    lblItemID = (Label)dataitem.FindControl("lblItemID");
                    lblQty = (Label)dataitem.FindControl("lblQty");
                    // Each checked row adds its own UPDATE, matched on distributor, voucher
                    // number, date and item.
                    strQueryDate = strQueryDate + "UPDATE COMPANYPURCHASES SET STATUS = 1 WHERE DISTRIBUTORID='" + SqlLiteral(ddlDistributor.SelectedValue) + "' AND VOUCHERNUMBER = '" + lblVocNo.Text.Replace("'", "''") + "' AND VOUCHERDATE = '" + lblVocDate.Text.Replace("'", "''") + "' AND ITEMID = '" + lblItemID.Text.Replace("'", "''") + "';";
                }
            }
            // The month reset comes first in the batch, so unchecked rows end at 0 and checked
            // rows at 1; with nothing checked only the reset runs.
            strQueryMonth = "UPDATE COMPANYPURCHASES SET STATUS = 0 WHERE DISTRIBUTORID='" + SqlLiteral(ddlDistributor.SelectedValue) + "' AND '" + SqlLiteral(ddlMonth.SelectedValue) + "' = MONTH(VOUCHERDATE) AND '" + SqlLiteral(ddlYear.SelectedValue) + "' = YEAR (VOUCHERDATE); ";
            strQueryMonth = strQueryMonth + strQueryDate;

            genObj.ExecuteSQLStmt(connString, strQueryMonth);
            btnSave.Enabled = false;
            // With the grid emptied, Go must be pressed again before more rows can be saved.
            dgPurchases.DataSource = null;
            dgPurchases.DataBind();
        }
        catch (Exception ex)
        {
            // A control missing from a grid row throws here too, and nothing after the failed call
            // runs.
            lblErrorMsg.Text = "Unable to save verification status: " + ex.Message;
        }
    }

    /// <summary>
    /// A null becomes an empty string, so the quoted literal stays well formed.
    /// </summary>
    private static string SqlLiteral(string value)
    {
        return (value ?? string.Empty).Replace("'", "''");
    }
}
