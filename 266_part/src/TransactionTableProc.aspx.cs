/*
 * Looks up invoices through the prInvoiceInquery stored procedure, shows them in a grid and
 * exports the last result. The first load fills the franchise list from distinct item divisions.
 * The search handler turns each filled filter into an SQL condition, joins them with "and" and
 * passes them as one string argument. It also saves the result set and a readable criteria summary
 * in session. The export handler reads both back, so it needs an earlier successful search in the
 * same session.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.IO;

public partial class TransactionTableProc : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass objGenClass = new GenClass();
    /// <summary>
    /// Each condition in strCriteria ends in " and " and each part of the summary ends in ", ";
    /// both start empty on every request.
    /// </summary>
    string strCriteria = string.Empty;
    string strQuery = string.Empty;
    string connectionString = string.Empty;
    string strFranchise = string.Empty;
    DataSet dsInvoiceDetails = new DataSet();
    string strCriteriaToDisplay = string.Empty;
    string strUserId = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        lblErrormsg.Text = "";
        strUserId = (string)Session["UserId"];
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        if (!this.Page.IsPostBack)
        {
            Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:";
            Session["ErrorPosition"] = "Before binding dropdownlists";
            ddlFranchise.DataSource = objGenClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct DIVISIONID,DIVISION from pitem where DIVISIONID is not null and  DIVISIONID !='' order by DIVISION");
            ddlFranchise.DataTextField = "DIVISION";
            ddlFranchise.DataValueField = "DIVISIONID";
            ddlFranchise.DataBind();

            Session["ErrorPosition"] = "After binding ddlBrand";

            // Index 0, All Franchise, means no franchise filter, because the search requires
            // SelectedIndex > 0.
            ddlFranchise.Items.Insert(0, "All Franchise");
            lblCustERPCode.Text = objGenClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName from REPORTCONTROLMASTER where ControlId= 'ERPCODE'");
        }
    }
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        dgInvoiceDetails.DataSource = null;
        dgInvoiceDetails.DataBind();
        lblErrormsg.Text = "";
        try
        {
            // A typed dealer name alone is ignored; the id chosen into the hidden field is also
            // required.
            if (txtDealerName.Text != "" && hdfDistributorid.Value != "")
            {
                // Inner quotes are quadrupled because the criteria sit inside the quoted exec
                // argument: O'Neil becomes ''O''''Neil'' here and reaches the procedure as
                // 'O''Neil'.
                strCriteria = strCriteria + "  SALES.DISTRIBUTORID=''" + hdfDistributorid.Value.Replace("'", "''''") + "'' and ";
                strCriteriaToDisplay = strCriteriaToDisplay + "DEALERNAME=" + objGenClass.ReturnScaler(connectionString, "select Distinct DISTRIBUTOR from pdistributor where DistributorId='" + hdfDistributorid.Value.Replace("'", "''") + "'") + ", ";
            }
            if (ddlFranchise.SelectedIndex > 0)
            {
                strCriteria = strCriteria + "  PITEM.DIVISIONID =''" + ddlFranchise.SelectedValue.Replace("'", "''''") + "'' and ";
                strCriteriaToDisplay = strCriteriaToDisplay + "FRANCHISE=" + objGenClass.ReturnScaler(connectionString, "SELECT Distinct DIVISION FROM PITEM WHERE DIVISIONID='" + ddlFranchise.SelectedValue.Replace("'", "''") + "'") + ", ";
            }
            if (txtFromDate.Text != "" && txtToDate.Text != "")
            {
                // Text that does not parse as a date throws here; the catch below only logs it,
                // and the grid stays empty.
                if (Convert.ToDateTime(txtFromDate.Text) > Convert.ToDateTime(txtToDate.Text))
                {
                    lblErrormsg.Text = "From date should be less than todate";
                }
            }
            // A reversed date range sets the message, which skips the whole search.
            if (lblErrormsg.Text == "")
            {
                if (txtFromDate.Text != "")
                {
                    strCriteria = strCriteria + "  VOUCHERDATE>=''" + txtFromDate.Text.Replace("'", "''''") + "'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + "  INVOICE FROMDATE >=" + txtFromDate.Text + ", ";
                }
                if (txtToDate.Text != "")
                {
                    strCriteria = strCriteria + "  VOUCHERDATE<=''" + txtToDate.Text.Replace("'", "''''") + "'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + "  INVOICE TODATE<=" + txtToDate.Text + ", ";
                }
                if (txtInvoice.Text != "")
                {
                    strCriteria = strCriteria + "   VOUCHERNUMBER LIKE ''%" + txtInvoice.Text.Replace("'", "''''") + "%'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + "  INVOICE NUMBER=" + txtInvoice.Text + ", ";
                }
                if (txtItemCode.Text != "")
                {
                    strCriteria = strCriteria + "  ITEMALIAS LIKE ''%" + txtItemCode.Text.Replace("'", "''''") + "%'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + "  ITEMALIAS LIKE=" + txtItemCode.Text + ", ";
                }
                if (txtCustCode.Text != "")
                {
                    strCriteria = strCriteria + "   CUSTOMERLINK.Name like ''%" + txtCustCode.Text.Replace("'", "''''") + "%'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + " Customer Alias like=" + txtCustCode.Text + ", ";
                }
                if (txtCustERPCode.Text != "")
                {
                    strCriteria = strCriteria + "   Pcustomer.ERPCODE like ''%" + txtCustERPCode.Text.Replace("'", "''''") + "%'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + " Customer ERPCODE like=" + txtCustERPCode.Text + ", ";
                }
                // A trimmed length over 4 means at least one condition exists. Cutting the last
                // four characters removes "and ", so "  VOUCHERDATE>=''x'' and " now ends in "''
                // ".
                if (strCriteria.Trim().Length > 4)
                {
                    Session["CriteriaToDisplay"] = strCriteriaToDisplay.Substring(0, strCriteriaToDisplay.Length - 2);
                    Session["Criteria"] = " and " + strCriteria.Substring(0, strCriteria.Length - 4);
                    strQuery = "exec prInvoiceInquery '" + (strUserId ?? "").Replace("'", "''") + "',' and " + strCriteria.Substring(0, strCriteria.Length - 4) + "','0'";
                }
                else
                {
                    strQuery = "exec prInvoiceInquery '" + (strUserId ?? "").Replace("'", "''") + "','','0'";
                }
                OdbcDataAdapter da = new OdbcDataAdapter(strQuery, connectionString);
                // A timeout of 0 lets the procedure run with no command time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(dsInvoiceDetails);
                if (dsInvoiceDetails.Tables[0].Rows.Count > 0)
                {
                    dgInvoiceDetails.DataSource = dsInvoiceDetails;
                    dgInvoiceDetails.CurrentPageIndex = 0;
                    dgInvoiceDetails.DataBind();
                    // Session is updated only when rows are found, so an empty search leaves the
                    // previous result available for export.
                    Session["dsInvoiceDetails"] = dsInvoiceDetails;

                }
                else
                {
                    lblErrormsg.Text = "Data not found";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("btnSearch_Click: Transaction.aspx.cs", ex.ToString());
        }
    }
    /// <summary>
    /// The franchise choice and the customer ERP code box keep their values, and the session result
    /// stays available.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtDealerName.Text = "";
        hdfDistributorid.Value = "";
        txtFromDate.Text = "";
        txtToDate.Text = "";
        txtInvoice.Text = "";
        txtItemCode.Text = "";
        txtCustCode.Text = "";
        dgInvoiceDetails.DataSource = null;
        dgInvoiceDetails.CurrentPageIndex = 0;
        dgInvoiceDetails.DataBind();
    }
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string strExcelContents = "";

        string strName = string.Empty;
        string strPath = string.Empty;
        string strPopUp = string.Empty;

        try
        {
            // The name joins the session user name, "_InvoiceInquery_" and the current time as
            // yyyyMMMddhhmmss with a 12-hour hour, and ends in .xls. MapPath places it beside this
            // page.
            strName = (string)Session["UserName"] + "_InvoiceInquery_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strPath = Server.MapPath(strName);

            // The old file is deleted first because AppendText would add to its end.
            if (File.Exists(strPath))
            {
                File.Delete(strPath);
            }

            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);
            DataSet dsMenu = new DataSet();
            dsMenu = (DataSet)Session["dsInvoiceDetails"];
            strExcelContents = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], objGenClass.getPageHeading(Path.GetFileName(Request.Path), 1).Replace("Master", "Report"), (string)Session["CriteriaToDisplay"], "", "", dsMenu, true, true);

            StreamWriter writer = File.AppendText(strPath);
            writer.WriteLine(strExcelContents);
            writer.Close();

            // A missing IsExcel value throws here and is only logged, so no popup opens.
            bool blsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

            if (blsExcel)
            {
                objGenClass.SaveAsExcel(strPath);
            }

            // The popup opens the file by the same relative name that MapPath resolved beside this
            // page.
            strPopUp = "<script language=JavaScript>window.open('" + strName + "','InvoiceInquery','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strPopUp);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("btnExportToExcel_Click: Transaction.aspx.cs", ex.ToString());
        }
    }
}
