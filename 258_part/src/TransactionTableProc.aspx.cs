/*
 * Runs an invoice inquiry. The user's filters are turned into a SQL criteria string, which is
 * passed to the prInvoiceInquery stored procedure over ODBC, and the results are shown in a paged
 * grid. The search stores the result DataSet and a readable summary of the filters in Session. The
 * export handler later reads both of these, so a search must run before an export. Every handler
 * logs exceptions through Export.WriteToLog instead of showing them to the user.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.IO;
using System.Data.Odbc;

public partial class TransactionTableProc : System.Web.UI.Page
{
    /// <summary>
    /// The page creates these fields fresh on each request, so strCriteria and strCriteriaToDisplay
    /// start empty on every search postback.
    /// </summary>
    Export exp = new Export();
    GenClass objGenClass = new GenClass();
    string strCriteria=string.Empty;
    string strQuery = string.Empty;
    string connectionString = string.Empty;
    string strFranchise = string.Empty;
    DataSet dsInvoiceDetails = new DataSet();
    string strCriteriaToDisplay = string.Empty;
    string strUserId = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        lblErrormsg.Text = "";
        strUserId = (string)Session["UserId"] ;
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        if (!Page.IsPostBack)
        {
            // These Session markers name the current step, for error handling outside this page.
            Session["ErrorLocation"] = "Error in ItemMaster.aspx.cs:";
            Session["ErrorPosition"] = "Before binding dropdownlists";
            ddlFranchise.DataSource = objGenClass.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct DIVISIONID,DIVISION from pitem where DIVISIONID is not null and  DIVISIONID !='' order by DIVISION");
            ddlFranchise.DataTextField = "DIVISION";
            ddlFranchise.DataValueField = "DIVISIONID";
            ddlFranchise.DataBind();
            Session["ErrorPosition"] = "After binding ddlBrand";                                  
            // The placeholder takes index 0, so SelectedIndex > 0 in btnSearch_Click means a real
            // division was chosen.
            ddlFranchise.Items.Insert(0, "All Franchise");
            lblCustERPCode.Text = objGenClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName from REPORTCONTROLMASTER where ControlId= 'ERPCODE'");
        }
    }

    /// <summary>
    /// Doubles single quotes so a value can sit inside a SQL string literal. A null value becomes
    /// an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? string.Empty : value.Replace("'", "''");
    }

    protected void btnSearch_Click(object sender, EventArgs e)
    {
        // Clears the grid first, so results from an earlier search are not left on screen after a
        // validation error or a failure.
        dgInvoiceDetails.DataSource = null;
        dgInvoiceDetails.DataBind();
        lblErrormsg.Text = "";
        try
        {
            // The distributor filter needs both the visible dealer name and the hidden id. The id
            // drives the query, and the name shown in the summary is read back from pdistributor.
            if (txtDealerName.Text != "" && hdfDistributorid.Value != "")
            {
                // The criteria text ends up inside the quoted second argument of the exec
                // statement, so its own literal quotes are written as '' and the value is escaped
                // twice. For example, O'Brien becomes O''''Brien here, the exec literal turns it
                // back into O''Brien, and that is a valid literal when the procedure uses the
                // criteria.
                strCriteria = strCriteria + "  SALES.DISTRIBUTORID=''" + EscapeSql(EscapeSql(hdfDistributorid.Value)) + "'' and ";
                strCriteriaToDisplay = strCriteriaToDisplay + "DEALERNAME=" + objGenClass.ReturnScaler(connectionString, "select Distinct DISTRIBUTOR from pdistributor where DistributorId='" + EscapeSql(hdfDistributorid.Value) + "'") + ", ";
            }            
            if (ddlFranchise.SelectedIndex > 0)
            {

                strCriteria = strCriteria + "  PITEM.DIVISIONID =''" + EscapeSql(EscapeSql(ddlFranchise.SelectedValue)) + "'' and ";
                strCriteriaToDisplay = strCriteriaToDisplay + "FRANCHISE="+objGenClass.ReturnScaler(connectionString, "SELECT Distinct DIVISION FROM PITEM WHERE DIVISIONID='" + EscapeSql(ddlFranchise.SelectedValue)+"'")+", ";
            }
            // Convert.ToDateTime throws on unparseable text, and the catch below logs it. When
            // From is after To, the message set here stops the query. The dealer and franchise
            // clauses already added are simply discarded.
            if (txtFromDate.Text != "" && txtToDate.Text != "" && Convert.ToDateTime(txtFromDate.Text) > Convert.ToDateTime(txtToDate.Text))
            {
                lblErrormsg.Text = "From date should be less than todate";
            }
            if (lblErrormsg.Text == "")
            {
                if (txtFromDate.Text != "")
                {
                    strCriteria = strCriteria + "  VOUCHERDATE>=''" + EscapeSql(EscapeSql(txtFromDate.Text)) + "'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + "  INVOICE FROMDATE >=" + txtFromDate.Text + ", ";
                }
                if (txtToDate.Text != "")
                {
                    strCriteria = strCriteria + "  VOUCHERDATE<=''" + EscapeSql(EscapeSql(txtToDate.Text)) + "'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + "  INVOICE TODATE<=" + txtToDate.Text + ", ";
                }
                if (txtInvoice.Text != "")
                {
                    // Invoice, item, customer and ERP code filters are substring matches, using %
                    // on both sides of the value.
                    strCriteria = strCriteria + "   VOUCHERNUMBER LIKE ''%" + EscapeSql(EscapeSql(txtInvoice.Text)) + "%'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + "  INVOICE NUMBER=" + txtInvoice.Text + ", ";
                }
                if (txtItemCode.Text != "")
                {
                    strCriteria = strCriteria + "  ITEMALIAS LIKE ''%" + EscapeSql(EscapeSql(txtItemCode.Text)) + "%'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + "  ITEMALIAS LIKE=" + txtItemCode.Text + ", ";
                }
                if (txtCustCode.Text != "")
                {
                    strCriteria = strCriteria + "   CUSTOMERLINK.Name like ''%" + EscapeSql(EscapeSql(txtCustCode.Text)) + "%'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + " Customer Alias like=" + txtCustCode.Text + ", ";
                }
                if (txtCustERPCode.Text != "")
                {
                    strCriteria = strCriteria + "   Pcustomer.ERPCODE like ''%" + EscapeSql(EscapeSql(txtCustERPCode.Text)) + "%'' and ";
                    strCriteriaToDisplay = strCriteriaToDisplay + " Customer ERPCODE like=" + txtCustERPCode.Text + ", ";
                }
                
                // Every clause ends in "and ", so a non-empty criteria string is longer than 4
                // characters. Cutting the last 4 characters removes the trailing "and ". Cutting
                // the last 2 from the display text removes its trailing ", ".
                if (strCriteria.Trim().Length > 4)
                {
                    Session["CriteriaToDisplay"] = strCriteriaToDisplay.Substring(0, strCriteriaToDisplay.Length - 2);
                    // Stores the criteria with a leading " and " so it can be appended to an
                    // existing WHERE clause.
                    Session["Criteria"] = " and " + strCriteria.Substring(0, strCriteria.Length - 4);

                    // The third argument is always '0' in this page.
                    strQuery = "exec prInvoiceInquery '" + EscapeSql(strUserId) + "',' and " + strCriteria.Substring(0, strCriteria.Length - 4) + "','0'";
                }
                else
                {
                    // With no filters, an empty criteria string is passed, and only the user id
                    // limits the results.
                    strQuery = "exec prInvoiceInquery '" + EscapeSql(strUserId) + "','','0'" ;
                }
                OdbcDataAdapter da = new OdbcDataAdapter(strQuery, connectionString);
                // A timeout of 0 lets the procedure run without a time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(dsInvoiceDetails);
                if (dsInvoiceDetails.Tables[0].Rows.Count > 0)
                {
                    dgInvoiceDetails.DataSource = dsInvoiceDetails;
                    dgInvoiceDetails.CurrentPageIndex = 0;
                    dgInvoiceDetails.DataBind();
                    // The export handler reads this cached DataSet, so it exports exactly what was
                    // last shown.
                    Session["dsInvoiceDetails"] = dsInvoiceDetails;
                    
                }
                else
                {
                    lblErrormsg.Text = "Data not found";
                }
            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog("btnSearch_Click: Transaction.aspx.cs", exc.ToString());
        }
    }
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
        string strFileContents = "";
        string filename = string.Empty;
        string fileNameWithPath = string.Empty;
        string urlScript = string.Empty;
        try
        {
            // The file name combines the user name with a timestamp down to the second. This keeps
            // one user's exports from overwriting each other.
            filename = (string)Session["UserName"] + "_InvoiceInquery_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";

            // The file is written next to the page, so the bare file name in the script below
            // serves as a relative URL to it.
            fileNameWithPath = Server.MapPath(filename);
            if (System.IO.File.Exists(fileNameWithPath))
            {
                // AppendText would add to an existing file, so any file with the same name is
                // deleted first.
                System.IO.File.Delete(fileNameWithPath);
            }
            StringWriter stw = new StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);
            DataSet dsExport = new DataSet();
            dsExport = (DataSet)Session["dsInvoiceDetails"];
            strFileContents = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], objGenClass.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1).Replace("Master", "Report"), (string)Session["CriteriaToDisplay"], "", "", dsExport,true,true);
            StreamWriter strW = System.IO.File.AppendText(fileNameWithPath);
            strW.WriteLine(strFileContents);
            strW.Close();
            // The IsExcel Session flag decides whether the written file is also passed to
            // SaveAsExcel. If the key is missing, ToString throws, and the catch logs it.
            bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel == true)
            {
                objGenClass.SaveAsExcel(fileNameWithPath);
            }
            
            urlScript = "<script language=JavaScript>window.open('" + filename + "','InvoiceInquery','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" makes the popup script register at most once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", urlScript);

        }
        catch (Exception exc)
        {
            exp.WriteToLog("btnExportToExcel_Click: Transaction.aspx.cs", exc.ToString());
        }
    }
}
