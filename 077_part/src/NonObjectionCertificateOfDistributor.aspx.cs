/*
 * Runs a page where claim rows per business unit are entered by a channel partner (mode 1),
 * completed with CN, deduction and pending amounts by a claim coordinator (mode 2) or an approver
 * (mode 3, chosen from ddlDistributor), or shown read-only for export (mode 4). Page_Load decrypts
 * the query-string key into ERPCode, mode, pending date and master ids and keeps them in ViewState
 * for the postback handlers. Most queries share con1, which is opened on demand and closed in each
 * finally block. btnSubmit_Click writes rows and per-business totals in one transaction, then
 * sends mail and, in mode 1, exports or undoes the write.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System.Linq;
using NonObjectionCertificateCL;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Security.Cryptography;
using AjaxControlToolkit;
using System.Data.Odbc;
using CLImport;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

public partial class NonObjectionCertificateOfDistributor : System.Web.UI.Page
{
    /// <summary>
    /// Same setting as con1's connection string. It is handed to GenClass.ReturnScaler for settings
    /// lookups during export and to NonObjectionCertificate for the submission mails.
    /// </summary>
    string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    OdbcConnection con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["techConnectionString"]);
    /// <summary>
    /// Shared by nearly every method. Each one opens it when it is closed and closes it in its
    /// finally block, so after calling another method here a caller cannot assume it is still open.
    /// This is why btnSubmit_Click reopens it after ValidateGridView.
    /// </summary>
    OdbcConnection con1 = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Every catch block logs through exp.WriteToLog, and btnSubmit_Click also logs each SQL text
    /// it runs. The log is the only trace of the failures that the page itself swallows.
    /// </summary>
    Export exp = new Export();
    GenClass genClass = new GenClass();
    OdbcDataAdapter da = new OdbcDataAdapter();
    /// <summary>
    /// FetchData fills this with a placeholder row at index 0 followed by the tracker rows, and
    /// GetTrackerData then reads it. A new page instance is built for each request, so this table
    /// is empty again on every postback unless FetchData runs in that request.
    /// </summary>
    DataTable dt = new DataTable();
    /// <summary>
    /// Rebuilt on each GetNOCQuarter call; it holds the fixed four-row quarter lookup.
    /// </summary>
    DataTable dtNocQTR = new DataTable();
    /// <summary>
    /// Scratch tables that GetGridData, GetGridDataMonth, GetGridDataCurrentYear and
    /// GetGridDataType refill for every grid row that is bound.
    /// </summary>
    DataTable dtgridtrackerdata = new DataTable();
    DataTable dtgridmonth = new DataTable();
    DataTable dtgridyear = new DataTable();
    DataTable dtgridtype = new DataTable();
    /// <summary>
    /// Last SQL text built by FetchData and the dropdown loaders; each call overwrites it.
    /// </summary>
    String strCmd;
    /// <summary>
    /// strerpcode holds the encrypted key from the query string until Page_Load replaces it with
    /// the first decrypted field.
    /// </summary>
    string strQuerystringvalue = string.Empty, strerpcode;
    public delegate void MyCustomEvent(object sender, EventArgs e);
    string strtype = string.Empty;
    string strNocPendingDate = string.Empty;
    string query = string.Empty;
    /// <summary>
    /// BindData fills this with the saved detail rows of modes 2 to 4. dgvNoc_RowDataBound1 reads
    /// it by grid row index, so it must be filled before the grid is bound in the same request.
    /// </summary>
    DataTable dtdetails = new DataTable();
    /// <summary>
    /// Working values of the amount handlers. txtAmountnoc_TextChanged and
    /// txtDeductionAmount_TextChanged reset them before use.
    /// </summary>
    double dblDistAmt = 0, dblApproveAmt = 0, dblDeductionAmt = 0, dblPendingAmt = 0;
    string IsDistributorReplyNOC = string.Empty;
    string IsApproverReplyNOC = string.Empty;
    string strLoginId = string.Empty;
    /// <summary>
    /// Quarter label computed in Page_Load, such as 'Jun-' followed by the year. It is kept in
    /// ViewState and compared with NOC_Qtr in the master queries, so master rows must carry the
    /// same 'Mon-yyyy' text.
    /// </summary>
    string strNOCQtr = string.Empty;
    /// <summary>
    /// Comma-separated NonObjectionCertificateMaster ids. Modes 2 to 4 take them from the key; mode
    /// 3 builds them with String_Agg in ddlDistributor_SelectedIndexChanged.
    /// </summary>
    string strUniqueIds = string.Empty;
    private bool isExp;
    /// <summary>
    /// Text of the form QtrNo-Year-QtrMonthNo, for example '3-&lt;year&gt;-1,2,3'. Readers split it
    /// on '-' and use part 0 as the last month number of the NOC quarter and part 1 as its year.
    /// </summary>
    string strNOCMonthYear = string.Empty;
    /// <summary>
    /// Setting value read by checkLinkExpiry; only the form 'Days,N' is acted on.
    /// </summary>
    string strNOCExpiryLinkAge = string.Empty;
    /// <summary>
    /// Quoted style strings that fetchExcelCss fills from Session.
    /// </summary>
    string excelHeader = string.Empty;
    string excelTitle = string.Empty;
    string excelTD = string.Empty;
    string excelTotal = string.Empty;
    string excelMainHeader = string.Empty;
    string excelTable = string.Empty;

    /// <summary>
    /// On first load, decides the mode from the query-string key, blocks expired or already
    /// answered links, and binds the grid and header labels for the chosen mode. On postbacks it
    /// only re-attaches the button scripts and reads the login id, leaving the rest to the event
    /// handlers.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // A disabled button is not posted back. The script therefore disables the button
            // against double clicks and then raises the postback itself through
            // GetPostBackEventReference, which still fires the server Click event.
            btnSubmit.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSubmit, "").ToString());
            btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnClear, "").ToString());
            btnAddnewrow.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddnewrow, "").ToString());
            // The login id is read on every request because the mode 3 queries filter RCM_ID by it
            // and the mails carry it as LoginId.
            if (Session["LoginId"] != null)
            {
                strLoginId = (string)Session["LoginId"];
            }
            if (!IsPostBack)
            {
                // Yields the label of the quarter before the current one. In any month from April
                // to June DATEPART gives 2; minus 1 gives 1, so the text is 'Mar-' plus this year.
                // In January to March the result is 0 and the label becomes 'Dec-' plus last year.
                // The '0' branch cannot be reached because DATEPART returns 1 to 4.
                query = "Select Case when DATEPART(QUARTER, GETDATE()) - 1 = 0 then 'Dec-' + cast((DATEPART(year, GETDATE()) - 1) as varchar) when DATEPART(QUARTER, GETDATE()) - 1 = 1 then 'Mar-' + cast(DATEPART(year, GETDATE()) as varchar) when DATEPART(QUARTER, GETDATE()) - 1 = 2 then 'Jun-' + cast(DATEPART(year, GETDATE()) as varchar) when DATEPART(QUARTER, GETDATE()) - 1 = 3 then 'Sep-' + cast(DATEPART(year, GETDATE()) as varchar) else '0' end";
                con1.Open();
                OdbcCommand cmd = new OdbcCommand(query, con1);
                cmd.CommandTimeout = 0;
                // Each ExecuteScalar call runs the query again, so the condition and the
                // assignment execute it three times; the stored value comes from the last run.
                if (cmd.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd.ExecuteScalar().ToString()))
                {
                    strNOCQtr = cmd.ExecuteScalar().ToString();
                }
                con1.Close();
                // Kept in ViewState because strNOCQtr is a field rebuilt on each request, while
                // btnSubmit_Click, ValidateGridView and ddlDistributor_SelectedIndexChanged filter
                // on the same quarter.
                ViewState["strNOCQtr"] = strNOCQtr;
                if (Request.QueryString["Key"] != null && Request.QueryString["Key"] != string.Empty)
                {
                    strerpcode = Request.QueryString["Key"].ToString();
                }
                if (!string.IsNullOrEmpty(strerpcode))
                {
                    // Decrypt returns an empty string when the key cannot be decrypted. Splitting
                    // that gives no entries, so reading field 0 throws and Page_Load's catch logs
                    // it, leaving the page in its markup state. A key that is not Base64 throws
                    // FormatException here and ends the same way.
                    strQuerystringvalue = Decrypt(strerpcode, true);
                    // The decrypted key is pipe-separated: field 0 is the ERPCode, 1 the mode, 2
                    // the pending date in ddMMMyyyy form and, for modes 2 to 4, 3 the master id
                    // list. RemoveEmptyEntries drops empty fields, so a blank field shifts the
                    // later ones left.
                    string[] strkeyvalue = strQuerystringvalue.Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    strerpcode = strkeyvalue[0].ToString();
                    strtype = strkeyvalue[1].ToString();
                    strNocPendingDate = strkeyvalue[2].ToString();
                    ViewState["strtype"] = strtype;
                    // Only modes 2 to 4 read the fourth field; in mode 1 it is ignored.
                    if (strtype == "2" || strtype == "3" || strtype == "4")
                    {
                        strUniqueIds = strkeyvalue[3].ToString();
                    }

                    // An expired link hides every input and returns before any mode is processed,
                    // so no grid is bound and nothing can be submitted.
                    isExp = checkLinkExpiry(strNocPendingDate);
                    if (isExp)
                    {
                        lblNameofChannelPartner.Visible = false;
                        lblECCCode.Visible = false;
                        lblRegion.Visible = false;
                        lblNameofBM.Visible = false;
                        lblNameOfRCM.Visible = false;
                        lblNameofASM.Visible = false;
                        lblNOCqtr.Visible = false;
                        btnSubmit.Visible = false;
                        btnClear.Visible = false;
                        btnAddnewrow.Visible = false;
                        chkInformation.Visible = false;
                        chkWRTInformation.Visible = false;
                        lnkTerms.Visible = false;
                        lblErrorNOCStatus.Text = "Due to the expiration of its validity, any changes or updates made to the link will not be recorded.";
                        return;
                    }

                    // Counts the distinct values of IsDistributorReplyNOC among rows still at 0.
                    // The result is 1 while any business row of this send date and quarter awaits
                    // the partner, and 0 once all are answered or when no row matches at all.
                    query = "select Count(Distinct IsDistributorReplyNOC) from NonObjectionCertificateMaster where ERPCode=? and format(NOC_SendDatetime,'ddMMMyyyy')=? and NOC_Qtr = ? and IsDistributorReplyNOC = 0 ";
                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    OdbcCommand cmd1 = new OdbcCommand(query, con1);
                    // The ODBC provider binds parameters by position to each ?, so the names given
                    // to AddWithValue are ignored and the order of the Add calls must follow the
                    // placeholders.
                    cmd1.Parameters.AddWithValue("ERPCode", strerpcode);
                    cmd1.Parameters.AddWithValue("NocPendingDate", strNocPendingDate);
                    cmd1.Parameters.AddWithValue("NOCQtr", strNOCQtr);
                    cmd1.CommandTimeout = 0;
                    if (cmd1.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd1.ExecuteScalar().ToString()))
                    {
                        IsDistributorReplyNOC = cmd1.ExecuteScalar().ToString();
                    }
                    con1.Close();
                }
                // Mode 1 with a count of 0 means no row is left to answer, so the form is hidden
                // and the page stops with the submitted message.
                if (!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 1 && !string.IsNullOrEmpty(IsDistributorReplyNOC) && Convert.ToInt32(IsDistributorReplyNOC) == 0)
                {
                    lblNameofChannelPartner.Visible = false;
                    lblECCCode.Visible = false;
                    lblRegion.Visible = false;
                    lblNameofBM.Visible = false;
                    lblNameOfRCM.Visible = false;
                    lblNameofASM.Visible = false;
                    lblNOCqtr.Visible = false;
                    btnSubmit.Visible = false;
                    btnClear.Visible = false;
                    btnAddnewrow.Visible = false;
                    chkInformation.Visible = false;
                    chkWRTInformation.Visible = false;
                    lnkTerms.Visible = false;
                    lblErrorNOCStatus.Text = "NOC already submitted.";

                    return;
                }
                con1.Close();

                // With no key there is no mode, and the page becomes a picker. ddlDistributor
                // lists the partners waiting for this login's approval, and choosing one in
                // ddlDistributor_SelectedIndexChanged switches the page to mode 3.
                if ((string.IsNullOrEmpty(strtype)))
                {
                    ddlDistributor.Visible = true;
                    // A partner is listed only when its rows have been answered by the partner and
                    // by the claim coordinator but not by the approver, the partner's reply time
                    // is already past, and RCM_ID matches the logged-in user for the current NOC
                    // quarter.
                    query = "select distinct ERPCode as ID,Distributor as NAME from NonObjectionCertificateMaster where IsDistributorReplyNOC = 1 and IsClaimCoordinatorReplyNOC = 1 and IsApproverReplyNOC = 0 and NOC_SendDateTimeByDistributor < getdate() and RCM_ID = ? and NOC_Qtr = ? order by Distributor";
                    DataSet ds = new DataSet();
                    using (OdbcDataAdapter daDist = new OdbcDataAdapter(query, con1))
                    {
                        daDist.SelectCommand.Parameters.AddWithValue("RCM_ID", strLoginId);
                        daDist.SelectCommand.Parameters.AddWithValue("NOCQtr", strNOCQtr);
                        daDist.Fill(ds, "NocDist");
                    }
                    ddlDistributor.DataSource = ds;
                    ddlDistributor.DataTextField = "NAME";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    // The prompt is inserted at index 0 after binding, so
                    // ddlDistributor_SelectedIndexChanged treats SelectedIndex 0 as no choice.
                    ddlDistributor.Items.Insert(0, new ListItem("Select Channel Partner"));
                    lblNameofChannelPartner.Visible = false;
                    lblECCCode.Visible = false;
                    lblRegion.Visible = false;
                    lblNameofBM.Visible = false;
                    lblNameOfRCM.Visible = false;
                    lblNameofASM.Visible = false;
                    lblNOCqtr.Visible = false;
                    btnSubmit.Visible = false;
                    btnClear.Visible = false;
                    btnAddnewrow.Visible = false;
                    chkInformation.Visible = false;
                    chkWRTInformation.Visible = false;
                    lnkTerms.Visible = false;
                }
                // Mode 4 is a read-only view. The saved responses are rendered as an HTML table in
                // lblReport and kept in Session for btnExport_Click, while the editable grid is
                // hidden.
                if (!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 4)
                {
                    dgvNoc.Visible = false;
                    btnExport.Visible = true;
                    ViewState["strtype"] = strtype;
                    ViewState["strerpcode"] = strerpcode;
                    ViewState["strNocPendingDate"] = strNocPendingDate;
                    ViewState["strUniqueIds"] = strUniqueIds;
                    // The table goes to Session because btnExport_Click runs on a later postback
                    // and exports from that copy.
                    DataTable dt3 = GetResponseDataOfDist(strUniqueIds);
                    if (dt3 != null && dt3.Rows.Count > 0)
                    {
                        Session["dtResponseDataOfDist"] = dt3;
                        string strReport = ConvertDataTableToHTMLReport(dt3);
                        lblReport.Text = strReport;
                    }
                    else
                    {
                        lblerror.Text = "Record not found.";
                        lblerror.Visible = true;
                    }
                    // FetchData fills the dt field that GetTrackerData reads for the header
                    // labels, so the two calls must stay in this order. FetchData reads
                    // ViewState['strerpcode'], set just above, rather than its argument.
                    FetchData(strerpcode);
                    GetTrackerData(dt);
                    btnAddnewrow.Visible = false;
                    dgvNoc.Enabled = false;
                    btnSubmit.Visible = false;
                    btnClear.Visible = false;
                    btnAddnewrow.Visible = false;
                    // Hides grid columns 0, 1 and 12 by position, so reordering the grid's columns
                    // in markup changes which ones disappear.
                    dgvNoc.Columns[0].Visible = false;
                    dgvNoc.Columns[1].Visible = false;
                    dgvNoc.Columns[12].Visible = false;
                    chkWRTInformation.Visible = false;
                    chkInformation.Visible = false;
                    lnkTerms.Enabled = false;
                    lnkTerms.Text = "";
                }
                // Mode 1 is the partner's entry form: FetchData binds one placeholder row and
                // GetTrackerData fills the partner, region and manager labels.
                if ((!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 1))
                {
                    ViewState["strtype"] = strtype;
                    ViewState["strerpcode"] = strerpcode;
                    ViewState["strNocPendingDate"] = strNocPendingDate;
                    FetchData(strerpcode);
                    GetTrackerData(dt);
                    // The submit button is enabled only if a checkbox is already checked when the
                    // page first loads; after that the CheckedChanged handlers set it.
                    if (!chkWRTInformation.Checked && !chkInformation.Checked)
                    {
                        btnSubmit.Enabled = false;
                    }
                    else
                    {
                        btnSubmit.Enabled = true;
                    }
                }
                if ((!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 2))
                {
                    // Counts rows of the linked ids that the partner has answered and the
                    // coordinator has not; 0 means the coordinator has already replied to all of
                    // them. The id list passes through GetSafeIdList, so only numeric entries
                    // reach the in (...) clause.
                    query = "select count(*) from NonObjectionCertificateMaster where IsDistributorReplyNOC = 1 and NOC_SendDateTimeByDistributor < getdate() and IsClaimCoordinatorReplyNOC = 0 and Id in (" + GetSafeIdList(strUniqueIds) + ") and ERPCode=? ";
                    con1.Open();
                    OdbcCommand cmd1 = new OdbcCommand(query, con1);
                    cmd1.Parameters.AddWithValue("ERPCode", strerpcode);
                    cmd1.CommandTimeout = 0;
                    if (cmd1.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd1.ExecuteScalar().ToString()))
                    {
                        IsApproverReplyNOC = cmd1.ExecuteScalar().ToString();
                    }
                    con1.Close();
                    // With nothing left for the coordinator, the inputs are hidden and the status
                    // message shown, but the method does not return. The lines after the if/else
                    // still hide the checkboxes and the terms link.
                    if (!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 2 && !string.IsNullOrEmpty(IsApproverReplyNOC) && Convert.ToInt32(IsApproverReplyNOC) == 0)
                    {
                        lblNameofChannelPartner.Visible = false;
                        lblECCCode.Visible = false;
                        lblRegion.Visible = false;
                        lblNameofBM.Visible = false;
                        lblNameOfRCM.Visible = false;
                        lblNameofASM.Visible = false;
                        lblNOCqtr.Visible = false;
                        btnSubmit.Visible = false;
                        btnClear.Visible = false;
                        btnAddnewrow.Visible = false;
                        lblErrorNOCStatus.Text = "NOC already approved by Claim Coordinator.";
                    }
                    else
                    {
                        ViewState["strtype"] = strtype;
                        ViewState["strerpcode"] = strerpcode;
                        ViewState["strNocPendingDate"] = strNocPendingDate;
                        ViewState["strUniqueIds"] = strUniqueIds;
                        string CCID = string.Empty;
                        // The coordinator id of the first pending row is kept in ViewState so that
                        // btnSubmit_Click can send the mode 2 mail with it as LoginId.
                        query = "select top 1 CC_ID from NonObjectionCertificateMaster where IsDistributorReplyNOC = 1 and NOC_SendDateTimeByDistributor < getdate() and IsClaimCoordinatorReplyNOC = 0 and Id in (" + GetSafeIdList(strUniqueIds) + ") and ERPCode=? ";
                        con1.Open();
                        cmd1 = new OdbcCommand(query, con1);
                        cmd1.Parameters.AddWithValue("ERPCode", strerpcode);
                        cmd1.CommandTimeout = 0;
                        if (cmd1.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd1.ExecuteScalar().ToString()))
                        {
                            CCID = cmd1.ExecuteScalar().ToString();
                        }
                        con1.Close();
                        ViewState["CCID"] = CCID;
                        FetchData(strerpcode);
                        GetTrackerData(dt);
                        // BindData rebinds the grid with the saved detail rows ordered by detail
                        // ID, replacing the placeholder row that FetchData bound. btnSubmit_Click
                        // later relies on that order to pair grid rows with detail ids.
                        BindData(strtype, strUniqueIds);
                        btnAddnewrow.Visible = false;
                        dgvNoc.Columns[0].Visible = false;
                        dgvNoc.Columns[1].Visible = false;
                    }

                    chkWRTInformation.Visible = false;
                    chkInformation.Visible = false;
                    lnkTerms.Enabled = false;
                    lnkTerms.Text = "";

                }


            }

        }
        catch (Exception ex)
        {
            // Any failure during first load, including an unreadable key, is only logged. The page
            // then renders with whatever controls were set before the exception.
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs Page_Load event", ex.ToString());
        }
        finally
        {
            // The finally block also runs for the early returns above, so con1 is closed on every
            // exit.
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Returns true when the pending date in the link is older than the allowed age. Every failure,
    /// including a setting without a number after the comma or a date not in ddMMMyyyy form, is
    /// logged and treated as not expired.
    /// </summary>
    private bool checkLinkExpiry(string strNocPendingDate)
    {
        bool isExp = false;
        try
        {
            string query = "select name from settings where id='NOCExpireLinkAge'";
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            OdbcCommand cmd1 = new OdbcCommand(query, con1);
            cmd1.CommandTimeout = 0;
            if (cmd1.ExecuteScalar() != null)
            {
                strNOCExpiryLinkAge = cmd1.ExecuteScalar().ToString();
            }
            con1.Close();

            // The setting is expected as 'Days,N'. An empty or differently labelled value skips
            // the age test, so the link never expires.
            string[] expAge = strNOCExpiryLinkAge.Split(',');
            int NDays = 0;
            if (expAge[0] == "Days")
            {
                NDays = Convert.ToInt32(expAge[1]);

                // The pending date must use English month abbreviations in ddMMMyyyy form, the
                // same text the master queries produce with format(NOC_SendDatetime,'ddMMMyyyy').
                DateTime pStartDate = DateTime.ParseExact(strNocPendingDate, "ddMMMyyyy", CultureInfo.InvariantCulture);
                TimeSpan ts = DateTime.Now - pStartDate;
                // With 'Days,7' and a pending date ten days ago, TotalDays is about 10, which
                // exceeds 7, so the link is expired. Fractional days count, so seven days and a
                // few hours is already expired.
                if (ts.TotalDays > NDays)
                {
                    isExp = true;
                }
            }


        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs checkLinkExpiry", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
        return isExp;
    }
    /// <summary>
    /// Loads the saved detail rows of the given master ids, each joined to its master row with the
    /// same business, under the column captions used by the mode 4 report and export. A failed
    /// query is logged and the empty table is returned.
    /// </summary>
    private DataTable GetResponseDataOfDist(string strUniqueIds)
    {
        DataTable dt = new System.Data.DataTable();
        string query = string.Empty;

        try
        {
            // Rows not yet answered by the partner or the approver show today's date in the
            // submission and reply columns. When GetSafeIdList leaves no numeric id the clause
            // becomes in (), which the database rejects, and the catch returns the empty table.
            query = "select case when ISNULL(NOC_SendDateTimeByDistributor,'') = '' then Format(GETDATE(),'dd-MMM-yyyy') else Format(NOC_SendDateTimeByDistributor,'dd-MMM-yyyy') end as [Date of NOC Submission] , NonObjectionCertificateDetails.Business as [Business Unit],ClaimStatus as [Claim Status],ClaimMonth as [Claim Month],ClaimYear as [Claim Year],ClaimType as [Claim Type],Party as [Name of the end customer],ClaimAmount as [Amount],DistributorRemarks as [Remarks],ClaimAging as [Claim ageing],Case when IsNull(IsApproverReplyNOC,0) = 0 then Format(GETDATE(),'dd-MMM-yyyy') else Format([DateOfReply],'dd-MMM-yyyy') end as [Date of Reply],CNNO as [CN NO],Format(CNDate,'dd-MMM-yyyy') as[CN Date],ApprovedClaimAmount as [CN amount], DeductionClaimAmount as [Deduction Amount],PendingClaimAmount as Pending,ApproverRemarks as [Remarks by BD] from [dbo].[NonObjectionCertificateDetails] inner join  [dbo].[NonObjectionCertificateMaster] on NonObjectionCertificateDetails.NOCMasterId=NonObjectionCertificateMaster.Id where NOCMasterId in (" + GetSafeIdList(strUniqueIds) + ") and NonObjectionCertificateDetails.Business= NonObjectionCertificateMaster.Business";
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            OdbcDataAdapter ada = new OdbcDataAdapter(query, con1);
            ada.Fill(dt);
            return dt;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs: GetResponseDataOfDist()", ex.ToString());
            return dt;
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }

    /// <summary>
    /// Turns the Base64 key back into text using TripleDES in ECB mode with PKCS7 padding, keyed by
    /// the 'SecurityKey' setting. Only CryptographicException is caught, so a key that is not valid
    /// Base64 throws FormatException to the caller.
    /// </summary>
    public string Decrypt(string cipherString, bool useHashing)
    {
        try
        {
            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            System.Configuration.AppSettingsReader settingsReader = new AppSettingsReader();
            string key = (string)settingsReader.GetValue("SecurityKey", typeof(string));

            if (useHashing)
            {
                //if hashing was used get the hash code with regards to your key
                MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
                // MD5 gives a 16-byte hash, a length TripleDES accepts as a key. Without hashing,
                // the UTF-8 bytes of the setting must already be 16 or 24 bytes long; otherwise
                // the Key assignment throws and is caught like a decryption failure.
                keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
                //release any resource held by the MD5CryptoServiceProvider

                hashmd5.Clear();
            }
            else
            {
                //if hashing was not implemented get the byte code of the key
                keyArray = UTF8Encoding.UTF8.GetBytes(key);
            }

            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
            //set the secret key for the tripleDES algorithm
            tdes.Key = keyArray;
            //mode of operation. there are other 4 modes.
            //We choose ECB(Electronic code Book)

            tdes.Mode = CipherMode.ECB;
            //padding mode(if any extra byte added)
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            // TransformFinalBlock also strips the PKCS7 padding. It throws CryptographicException
            // when the key or ciphertext does not fit, and the catch turns that into an empty
            // result.
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            //Release resources held by TripleDes Encryptor                
            tdes.Clear();
            //return the Clear decrypted TEXT
            string DecryptedString = UTF8Encoding.UTF8.GetString(resultArray);
            return DecryptedString;
        }
        catch (CryptographicException ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs FetchData", ex.ToString());
            return string.Empty;
        }
    }
    /// <summary>
    /// Builds the grid's working table for the ERPCode in ViewState: the fixed claim columns first,
    /// then the Tracker_10 rows, then a placeholder row at index 0. The grid is bound to the
    /// placeholder alone, while the full table goes to ViewState and Session.
    /// </summary>
    private DataTable FetchData(string strerpcode)
    {
        try
        {
            // The argument is replaced by the ViewState value, so callers must store
            // ViewState['strerpcode'] before calling.
            strerpcode = ViewState["strerpcode"].ToString();
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
            con1.Open();
            OdbcCommand cmd = new OdbcCommand();
            cmd = new OdbcCommand();
            strCmd = "select * from [Tracker_10] where isnull(IsDelete,0)=0 and [ECC code]=?";
            cmd.CommandText = strCmd;
            cmd.Parameters.Add(new OdbcParameter("ECC code", OdbcType.VarChar)).Value = strerpcode;
            cmd.Connection = con1;
            da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;
            DataColumn Id = dt.Columns.Add("Id", typeof(int));
            Id.AutoIncrement = true;
            Id.AutoIncrementSeed = 1;//set the initial value
            Id.AutoIncrementStep = 1;//set the step for next 

            dt.Columns.Add("Claim status");
            dt.Columns.Add("Claim Month");
            dt.Columns.Add("Claim Type");
            dt.Columns.Add("Claim Year");

            dt.Columns.Add("Name of the End customer");
            dt.Columns.Add("Amount");
            dt.Columns.Add("Remarks");
            dt.Columns.Add("Claim ageing");
            dt.Columns.Add("Quality of noc");
            // Date of reply and Date of NOC Submission default to today's date as dd-MMM-yyyy
            // text, so every new row, including the placeholder, shows the current date.
            dt.Columns.Add("Date of reply").DefaultValue = DateTime.Now.ToString("dd-MMM-yyyy");
            dt.Columns.Add("CN No");
            dt.Columns.Add("CN date");
            dt.Columns.Add("CN amount");
            dt.Columns.Add("Deduction amount");
            dt.Columns.Add("Pending");
            dt.Columns.Add("Remarks by BD");
            dt.Columns.Add("Date of NOC Submission").DefaultValue = DateTime.Now.ToString("dd-MMM-yyyy");
            // Fill adds any Tracker_10 columns not declared above, such as Business unit, which
            // the placeholder row below needs. Tracker rows marked as deleted are skipped by the
            // IsDelete filter.
            da.Fill(dt);

            // The placeholder is inserted at index 0, so the tracker rows start at index 1; that
            // is why GetTrackerData reads row 1. Its prompt texts are what RowDataBound selects in
            // the first grid row.
            DataRow dr = dt.NewRow();
            dt.Rows.InsertAt(dr, 0);
            dr["Business unit"] = "--Select Business--";
            dr["Claim status"] = "--Select Claim status--";
            dr["Claim Month"] = "--Select Claim Month--";
            dr["Claim Type"] = "--Select Claim Type--";
            dr["Claim Year"] = "--Select Claim Year--";
            // Session['data'] holds the same table object as ViewState['dt'], so within this
            // request a change to one shows in the other.
            ViewState["dt"] = dt;
            Session["data"] = dt;
            DataTable dt1 = new DataTable();
            // The grid gets a clone holding only the placeholder, so a partner starts with one
            // empty claim row, while the tracker rows stay in ViewState['dt'].
            dt1 = dt.Clone();
            dt1.ImportRow(dt.Rows[0]);
            dgvNoc.DataSource = dt1;
            dgvNoc.DataBind();
            return dt;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs FetchData", ex.ToString());
            return dt;
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Fills the header labels from the first tracker row and the ASM, BM and RCM labels from all
    /// tracker rows, then works out the NOC quarter label. An empty table leaves the labels
    /// unchanged.
    /// </summary>
    private void GetTrackerData(DataTable dt)
    {
        string ceasm = string.Empty;
        string cebm = string.Empty;
        string cercm = string.Empty;
        try
        {
            if (dt != null && dt.Rows.Count > 0)
            {
                // Row 1 is the first tracker row because FetchData put the placeholder at index 0.
                // A table holding only the placeholder makes this throw, and the catch leaves the
                // labels as they were.
                object ns1 = dt.Rows[1]["Name of the RDS"];
                if (ns1 != null && ns1 != DBNull.Value && !string.IsNullOrEmpty(ns1.ToString()))
                {
                    lblNamechannelPartner.Text = ns1.ToString();
                }
                lblECC.Text = dt.Rows[1]["Ecc Code"].ToString();
                lblReg.Text = dt.Rows[1]["Region"].ToString();
                lblNocStat.Text = "Pending";

                // Starts at 1 to skip the placeholder; blank and null manager names are left out.
                for (int i = 1; i < dt.Rows.Count; i++)
                {
                    object ns2 = dt.Rows[i]["ASM"];
                    if (ns2 != null && ns2 != DBNull.Value && !string.IsNullOrEmpty(ns2.ToString()))
                    {
                        ceasm = ceasm + ns2 + ",";
                    }
                    object ns3 = dt.Rows[i]["BM"];
                    if (ns3 != null && ns3 != DBNull.Value && !string.IsNullOrEmpty(ns3.ToString()))
                    {
                        cebm = cebm + ns3 + ",";
                    }
                    object ns4 = dt.Rows[i]["RCM"];
                    if (ns4 != null && ns4 != DBNull.Value && !string.IsNullOrEmpty(ns4.ToString()))
                    {
                        cercm = cercm + ns4 + ",";
                    }
                }
                // Names are lowercased and deduplicated. For ASM values 'A', 'a' and 'B', the text
                // 'A,a,B,' loses its trailing comma, is lowercased to 'a,a,b' and becomes 'a,b'.
                if (!string.IsNullOrEmpty(ceasm) && ceasm.Length > 1)
                {
                    ceasm = ceasm.Remove(ceasm.Length - 1);
                    List<string> elements = ceasm.ToLower().Split(',').Distinct().ToList();
                    ceasm = String.Join(",", elements);
                }
                if (!string.IsNullOrEmpty(cebm) && cebm.Length > 1)
                {
                    cebm = cebm.Remove(cebm.Length - 1);
                    List<string> elementsbm = cebm.ToLower().Split(',').Distinct().ToList();
                    cebm = String.Join(",", elementsbm);
                }
                if (!string.IsNullOrEmpty(cercm) && cercm.Length > 1)
                {
                    cercm = cercm.Remove(cercm.Length - 1);
                    List<string> elementsrcm = cercm.ToLower().Split(',').Distinct().ToList();
                    cercm = String.Join(",", elementsrcm);
                }
                lblNameASM.Text = ceasm;
                lblNameBM.Text = cebm;
                lblNameRCm.Text = cercm;
                DataTable dtnoc = new DataTable();
                dtnoc = GetNOCQuarter();
                DateTime CurDate = DateTime.Now;
                // The month is formatted with the current culture, so the tests below match only
                // when it gives English three-letter abbreviations such as 'OCT'. Otherwise no
                // branch runs, and the quarter label, Session value and ViewState value stay
                // unset.
                string curMonth = CurDate.ToString("MMM").ToUpper();
                int curYear = System.DateTime.Now.Year;
                // Each branch picks the quarter before the current one. In October to December the
                // SEP row is used with this year, giving lblNOC 'SEP-<year>', Session value
                // '9-<year>-7,8,9' and ViewState 'JUL,AUG,SEP'.
                if (dtnoc.Rows[0]["Qtr"].ToString().Contains(curMonth))
                {
                    lblNOC.Text = dtnoc.Rows[3]["Name"].ToString() + "-" + curYear;
                    Session["NOCMonthYear"] = dtnoc.Rows[3]["QtrNo"].ToString() + "-" + curYear + "-" + dtnoc.Rows[3]["QtrMonthNo"].ToString();
                    // ViewState keeps the three month abbreviations of the NOC quarter, which
                    // btnSubmit_Click matches against the first letters of each claim month.
                    ViewState["NOCQtrMonth"] = dtnoc.Rows[3]["Qtr"].ToString();
                }
                else if (dtnoc.Rows[1]["Qtr"].ToString().Contains(curMonth))
                {
                    // Only this branch subtracts a year, because the quarter before January to
                    // March ends in December of the previous year, as in '12-<last
                    // year>-10,11,12'.
                    lblNOC.Text = dtnoc.Rows[0]["Name"].ToString() + "-" + (curYear - 1);
                    Session["NOCMonthYear"] = dtnoc.Rows[0]["QtrNo"].ToString() + "-" + (curYear - 1) + "-" + dtnoc.Rows[0]["QtrMonthNo"].ToString();
                    ViewState["NOCQtrMonth"] = dtnoc.Rows[0]["Qtr"].ToString();
                }
                else if (dtnoc.Rows[2]["Qtr"].ToString().Contains(curMonth))
                {
                    lblNOC.Text = dtnoc.Rows[1]["Name"].ToString() + "-" + curYear;
                    Session["NOCMonthYear"] = dtnoc.Rows[1]["QtrNo"].ToString() + "-" + curYear + "-" + dtnoc.Rows[1]["QtrMonthNo"].ToString();
                    ViewState["NOCQtrMonth"] = dtnoc.Rows[1]["Qtr"].ToString();
                }
                else if (dtnoc.Rows[3]["Qtr"].ToString().Contains(curMonth))
                {
                    lblNOC.Text = dtnoc.Rows[2]["Name"].ToString() + "-" + curYear;
                    Session["NOCMonthYear"] = dtnoc.Rows[2]["QtrNo"].ToString() + "-" + curYear + "-" + dtnoc.Rows[2]["QtrMonthNo"].ToString();
                    ViewState["NOCQtrMonth"] = dtnoc.Rows[2]["Qtr"].ToString();
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs GetTrackerData", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }

    }
    /// <summary>
    /// Returns the fixed quarter table. Name is the quarter's last month, Qtr its three month
    /// abbreviations, QtrNo the last month number and QtrMonthNo the month numbers.
    /// </summary>
    private DataTable GetNOCQuarter()
    {

        dtNocQTR = new DataTable();
        try
        {
            dtNocQTR.Columns.Add("Name");
            dtNocQTR.Columns.Add("ID");
            dtNocQTR.Columns.Add("Qtr");
            dtNocQTR.Columns.Add("QtrNo");
            dtNocQTR.Columns.Add("QtrMonthNo");

            // Row order matters: GetTrackerData and getNocMonthYearData take rows 0 to 3 by
            // position, with the October to December quarter first.
            dtNocQTR.Rows.Add("DEC", "Q1", "OCT,NOV,DEC", "12", "10,11,12");
            dtNocQTR.Rows.Add("MAR", "Q2", "JAN,FEB,MAR", "3", "1,2,3");
            dtNocQTR.Rows.Add("JUN", "Q3", "APR,MAY,JUN", "6", "4,5,6");
            dtNocQTR.Rows.Add("SEP", "Q4", "JUL,AUG,SEP", "9", "7,8,9");
            return dtNocQTR;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs: GetNOCQuarter()", ex.ToString());
            return dtNocQTR;
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Returns the quarters as comma lists of month numbers with their full month names.
    /// RowDataBound uses the ID column to age a claim by its month.
    /// </summary>
    private DataTable GetNOCQuarterFullMonths()
    {
        DataTable dt1 = new DataTable();
        try
        {
            dt1.Columns.Add("ID");
            dt1.Columns.Add("Name");
            dt1.Rows.Add("1,2,3", "January,February,March");
            dt1.Rows.Add("4,5,6", "April,May,June");
            dt1.Rows.Add("7,8,9", "July,August,September");
            dt1.Rows.Add("10,11,12", "October,November,December");
            return dt1;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs: GetNOCQuarterFullMonths()", ex.ToString());
            return dt1;
        }
    }
    /// <summary>
    /// Binds each grid row's dropdowns and fills the footer totals. Mode 1 rows take their
    /// selections from ViewState['dt'] at the same index as the grid row, so that table must be
    /// replaced before every DataBind. Modes 2 to 4 take their selections from dtdetails and lock
    /// the row.
    /// </summary>
    protected void dgvNoc_RowDataBound1(object sender, GridViewRowEventArgs e)
    {
        try
        {
            // Reads the mode from ViewState, so the mode must be stored before any DataBind of
            // dgvNoc. A missing key makes ToString throw, and the catch skips the setup of that
            // row.
            string strlogintypeId = ViewState["strtype"].ToString();
            DataTable dtSalesServceDetails = ViewState["dt"] as DataTable;
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                TextBox txtRemarks = e.Row.FindControl("txtRemarks") as TextBox;
                TextBox reasonsdec = e.Row.FindControl("txtRemarksReasonfordeduction") as TextBox;
                Int32 intRowind = Convert.ToInt32(txtRemarks.Attributes["RowIndex"]);
                if ((Convert.ToInt32(strlogintypeId) == 1))
                {
                    var ddlBusiness = e.Row.FindControl("ddlBusinessvalues") as DropDownList;
                    ddlBusiness.DataSource = GetGridData();
                    ddlBusiness.DataTextField = "Business unit";
                    ddlBusiness.DataValueField = "Business unit";
                    ddlBusiness.DataBind();
                    ddlBusiness.Items.Insert(0, new ListItem("--Select Business--"));
                    // The grid row and the ViewState['dt'] row with the same index must describe
                    // the same claim, since the selections are taken by index.
                    ddlBusiness.SelectedValue = dtSalesServceDetails.Rows[e.Row.RowIndex]["Business unit"].ToString();

                    var ddlclaimstatus = e.Row.FindControl("ddlClaimStatus") as DropDownList;
                    ddlclaimstatus.SelectedValue = dtSalesServceDetails.Rows[e.Row.RowIndex]["Claim status"].ToString();


                    var ddlclaimtype = e.Row.FindControl("ddlClaimtype") as DropDownList;
                    ddlclaimtype.DataSource = GetGridDataType();
                    ddlclaimtype.DataTextField = "Claim Type";
                    ddlclaimtype.DataValueField = "Claim Type";
                    ddlclaimtype.DataBind();
                    ddlclaimtype.Items.Insert(0, new ListItem("--Select Claim Type--"));
                    ddlclaimtype.SelectedValue = dtSalesServceDetails.Rows[e.Row.RowIndex]["Claim Type"].ToString();

                    var ddlclaimmonth = e.Row.FindControl("ddlClaimMonth") as DropDownList;
                    ddlclaimmonth.DataSource = GetGridDataMonth();
                    ddlclaimmonth.DataTextField = "Claim Month";
                    // In mode 1 the month list's value is the month number from PDate, with 0 for
                    // the prompt that GetGridDataMonth adds. ViewState['dt'] and the month
                    // handlers therefore work with numbers.
                    ddlclaimmonth.DataValueField = "Month";
                    ddlclaimmonth.DataBind();
                    ddlclaimmonth.SelectedValue = dtSalesServceDetails.Rows[e.Row.RowIndex]["Claim Month"].ToString();

                    var dlclaimyear = e.Row.FindControl("ddlClaimYear") as DropDownList;
                    dlclaimyear.DataSource = GetGridDataCurrentYear();
                    dlclaimyear.DataTextField = "Claim Year";
                    dlclaimyear.DataValueField = "Claim Year";
                    dlclaimyear.DataBind();
                    dlclaimyear.SelectedValue = dtSalesServceDetails.Rows[e.Row.RowIndex]["Claim Year"].ToString();
                    TextBox enabnopro = (TextBox)e.Row.FindControl("txtNameofEndcustomer");

                    // For claim type SEC the end-customer box is disabled;
                    // ddlClaimtype_SelectedIndexChanged applies the same rule when the type
                    // changes.
                    if (ddlclaimtype.SelectedIndex > 0 && ddlclaimtype.SelectedItem.Text.ToString().ToUpper() == "SEC")
                    {
                        enabnopro.Enabled = false;
                    }
                    else
                    { enabnopro.Enabled = true; }

                    TextBox txtclaimaging = e.Row.FindControl("txtClaimAging") as TextBox;
                    string selclaimmonth = ddlclaimmonth.SelectedValue;
                    // Ageing is found by substring tests of the selected month number against each
                    // quarter's list, and the last matching test wins. Month 5 matches only
                    // '4,5,6' and gives Previous Quarter, and 11 gives Current Quarter. Months 1
                    // and 2 also occur inside '10,11,12' and so end as Current Quarter, as does
                    // the prompt value 0.
                    DataTable dt1 = GetNOCQuarterFullMonths();
                    string quater1 = dt1.Rows[0]["ID"].ToString();
                    string quater2 = dt1.Rows[1]["ID"].ToString();
                    string quater3 = dt1.Rows[2]["ID"].ToString();
                    string quater4 = dt1.Rows[3]["ID"].ToString();
                    if (quater1.Contains(selclaimmonth))
                    { txtclaimaging.Text = "Previous Quarter"; }
                    if (quater2.Contains(selclaimmonth))
                    { txtclaimaging.Text = "Previous Quarter"; }
                    if (quater3.Contains(selclaimmonth))
                    { txtclaimaging.Text = "Previous Quarter"; }
                    if (quater4.Contains(selclaimmonth))
                    { txtclaimaging.Text = "Current Quarter"; }
                    // Quality follows ageing directly: Previous Quarter gives Bad NOC and Current
                    // Quarter gives Good NOC.
                    TextBox txtqualityofnoc = e.Row.FindControl("txtQualityofNoc") as TextBox;
                    if (txtclaimaging.Text == "Previous Quarter")
                    { txtqualityofnoc.Text = "Bad NOC"; }
                    if (txtclaimaging.Text == "Current Quarter")
                    { txtqualityofnoc.Text = "Good NOC"; }

                    ddlBusiness.Width = Unit.Pixel(150);
                    ddlclaimstatus.Width = Unit.Pixel(200);
                    ddlclaimtype.Width = Unit.Pixel(150);
                    ddlclaimmonth.Width = Unit.Pixel(150);
                    dlclaimyear.Width = Unit.Pixel(150);

                    // Columns 11 to 19 are hidden by position whenever a mode 1 row is bound, so
                    // their order in markup matters.
                    dgvNoc.Columns[11].Visible = false;
                    dgvNoc.Columns[12].Visible = false;
                    dgvNoc.Columns[13].Visible = false;
                    dgvNoc.Columns[14].Visible = false;
                    dgvNoc.Columns[15].Visible = false;
                    dgvNoc.Columns[16].Visible = false;
                    dgvNoc.Columns[17].Visible = false;
                    dgvNoc.Columns[18].Visible = false;
                    dgvNoc.Columns[19].Visible = false;

                }
                else if (dtdetails.Rows.Count > 0)
                {
                    var ddlBusiness = e.Row.FindControl("ddlBusinessvalues") as DropDownList;
                    ddlBusiness.DataSource = GetGridData();
                    ddlBusiness.DataTextField = "Business unit";
                    ddlBusiness.DataValueField = "Business unit";
                    ddlBusiness.DataBind();
                    ddlBusiness.SelectedValue = dtdetails.Rows[e.Row.RowIndex]["Business unit"].ToString();

                    var ddlclaimstatus = e.Row.FindControl("ddlClaimStatus") as DropDownList;
                    ddlclaimstatus.SelectedValue = dtdetails.Rows[e.Row.RowIndex]["Claim status"].ToString();


                    var ddlclaimtype = e.Row.FindControl("ddlClaimtype") as DropDownList;
                    ddlclaimtype.DataSource = GetGridDataType();
                    ddlclaimtype.DataTextField = "Claim Type";
                    ddlclaimtype.DataValueField = "Claim Type";
                    ddlclaimtype.DataBind();
                    ddlclaimtype.Items.Insert(0, new ListItem("--Select Claim Type--"));
                    ddlclaimtype.SelectedValue = dtdetails.Rows[e.Row.RowIndex]["Claim Type"].ToString();

                    var ddlclaimmonth = e.Row.FindControl("ddlClaimMonth") as DropDownList;
                    ddlclaimmonth.DataSource = GetGridDataMonth();
                    ddlclaimmonth.DataTextField = "Claim Month";
                    ddlclaimmonth.DataValueField = "Claim Month";
                    ddlclaimmonth.DataBind();
                    ddlclaimmonth.Items.Insert(0, new ListItem("--Select Claim Month--"));
                    ddlclaimmonth.SelectedValue = dtdetails.Rows[e.Row.RowIndex]["Claim Month"].ToString();

                    var dlclaimyear = e.Row.FindControl("ddlClaimYear") as DropDownList;
                    dlclaimyear.DataSource = GetGridDataCurrentYear();
                    dlclaimyear.DataTextField = "Claim Year";
                    dlclaimyear.DataValueField = "Claim Year";
                    dlclaimyear.DataBind();
                    dlclaimyear.Items.Insert(0, new ListItem("--Select Claim Year--"));
                    dlclaimyear.SelectedValue = dtdetails.Rows[e.Row.RowIndex]["Claim Year"].ToString();

                    TextBox txtpending = e.Row.FindControl("txtPending") as TextBox;
                    txtpending.Enabled = false;

                    ddlBusiness.Width = Unit.Pixel(150);
                    ddlclaimstatus.Width = Unit.Pixel(200);
                    ddlclaimtype.Width = Unit.Pixel(150);
                    ddlclaimmonth.Width = Unit.Pixel(150);
                    dlclaimyear.Width = Unit.Pixel(150);
                    // Cells 1 to 13 are disabled so the partner's entries cannot be changed; cells
                    // from 14 on are left as they are.
                    e.Row.Cells[1].Enabled = false;
                    e.Row.Cells[2].Enabled = false;
                    e.Row.Cells[3].Enabled = false;
                    e.Row.Cells[4].Enabled = false;
                    e.Row.Cells[5].Enabled = false;
                    e.Row.Cells[6].Enabled = false;
                    e.Row.Cells[7].Enabled = false;
                    e.Row.Cells[8].Enabled = false;
                    e.Row.Cells[9].Enabled = false;
                    e.Row.Cells[10].Enabled = false;
                    e.Row.Cells[11].Enabled = false;
                    e.Row.Cells[12].Enabled = false;
                    e.Row.Cells[13].Enabled = false;
                    // A row whose status is at index 2 also has cells 14 to 19 disabled, leaving
                    // nothing to enter for it.
                    if (ddlclaimstatus.SelectedIndex == 2)
                    {
                        e.Row.Cells[11].Enabled = false;
                        e.Row.Cells[12].Enabled = false;
                        e.Row.Cells[13].Enabled = false;
                        e.Row.Cells[14].Enabled = false;
                        e.Row.Cells[15].Enabled = false;
                        e.Row.Cells[16].Enabled = false;
                        e.Row.Cells[17].Enabled = false;
                        e.Row.Cells[18].Enabled = false;
                        e.Row.Cells[19].Enabled = false;
                    }
                }
            }

            // The footer totals are recomputed from the stored tables, not from the text boxes, so
            // any rebinding resets them to the stored amounts.
            if (e.Row.RowType == DataControlRowType.Footer)
            {
                var tot_amount = 0.0M;
                if ((Convert.ToInt32(strlogintypeId) == 1))
                {

                    // Mode 1 sums Amount over ViewState['dt'], skipping blanks: rows of 200, 300
                    // and a blank show 500. Text that is not a number makes Convert.ToDecimal
                    // throw, and the catch leaves the total unset.
                    for (int i = 0; i < dtSalesServceDetails.Rows.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(dtSalesServceDetails.Rows[i]["Amount"].ToString()))
                        {
                            tot_amount = tot_amount + Convert.ToDecimal(dtSalesServceDetails.Rows[i]["Amount"]);
                        }
                    }
                    Label lblTotAmount = (Label)e.Row.FindControl("lbltotalAmount");
                    lblTotAmount.Text = tot_amount.ToString();
                }
                if (!string.IsNullOrEmpty(strlogintypeId))
                {
                    // Modes 2 to 4 show four totals. dtdetails is filled only in requests that
                    // call BindData, so in other rebinds these totals are 0.
                    if ((Convert.ToInt32(strlogintypeId) == 2) || (Convert.ToInt32(strlogintypeId) == 3) || (Convert.ToInt32(strlogintypeId) == 4))
                    {
                        tot_amount = 0.0M;
                        for (int i = 0; i < dtdetails.Rows.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(dtdetails.Rows[i]["Amount"].ToString()))
                            {
                                tot_amount = tot_amount + Convert.ToDecimal(dtdetails.Rows[i]["Amount"]);
                            }
                        }
                        Label lbltotamount = (Label)e.Row.FindControl("lbltotalAmount");
                        lbltotamount.Text = tot_amount.ToString();
                        var tot_amount_noc = 0.0M; var tot_amount_noc_def = 0.0M; var tot_amount_noc_penny = 0.0M;
                        for (int i = 0; i < dtdetails.Rows.Count; i++)
                        {
                            // DataRow indexers return DBNull.Value rather than null, so only the
                            // DBNull test matters: database nulls count as 0 in the CN, deduction
                            // and pending totals.
                            if (dtdetails.Rows[i]["CN amount"] != null)
                            {
                                tot_amount_noc = tot_amount_noc + (dtdetails.Rows[i]["CN amount"] == DBNull.Value ? 0.0M : Convert.ToDecimal(dtdetails.Rows[i]["CN amount"]));
                            }
                            if (dtdetails.Rows[i]["Deduction amount"] != null)
                            {
                                tot_amount_noc_def = tot_amount_noc_def + (dtdetails.Rows[i]["Deduction amount"] == DBNull.Value ? 0.0M : Convert.ToDecimal(dtdetails.Rows[i]["Deduction amount"]));
                            }
                            if (dtdetails.Rows[i]["Pending"] != null)
                            {
                                tot_amount_noc_penny = tot_amount_noc_penny + (dtdetails.Rows[i]["Pending"] == DBNull.Value ? 0.0M : Convert.ToDecimal(dtdetails.Rows[i]["Pending"]));
                            }
                        }
                        Label lbltotamountnoc = (Label)e.Row.FindControl("lbltotalAmountnoc");
                        lbltotamountnoc.Text = tot_amount_noc.ToString();
                        Label lbltotdeductionamount = (Label)e.Row.FindControl("lbltotalDeductionAmount");
                        lbltotdeductionamount.Text = tot_amount_noc_def.ToString();
                        Label lbltotamountnoc_penny = (Label)e.Row.FindControl("lbltotalPending");
                        lbltotamountnoc_penny.Text = tot_amount_noc_penny.ToString();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs dgvNoc_RowDataBound1", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Returns the distinct business units in Tracker_10 for the ERPCode in ViewState, used as each
    /// row's business list. The query pads the other columns with nulls.
    /// </summary>
    private DataTable GetGridData()
    {
        try
        {
            con1.Open();
            OdbcCommand cmd = new OdbcCommand();
            strCmd = "select DISTINCT [Business unit] ,null as [Claim status],null as [Claim Type] ,null as [Claim Month], null as [Claim Year] ,null as [Name of the End customer], null as [Amount], null as [Remarks],null as [Claim ageing],null as [Quality of noc],null as [Date of reply], null as [CN No],null as [CN date], null as [CN amount], null as [Deduction amount], null as [Pending] ,null as [Remarks by BD] from Tracker_10 where isnull(IsDelete,0)=0 and [ECC code]=?";
            cmd.CommandText = strCmd;
            cmd.Parameters.Add(new OdbcParameter("ECC code", OdbcType.VarChar)).Value = ViewState["strerpcode"];
            cmd.Connection = con1;
            da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;

            dtgridtrackerdata = new DataTable();

            da.Fill(dtgridtrackerdata);
            // ToTable(true, ...) keeps only Business unit and removes duplicate units.
            DataTable distinctcol = dtgridtrackerdata.DefaultView.ToTable(true, "Business unit");



            return distinctcol;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs GetGridData", ex.ToString());
            // On failure the unfiltered table is returned, which may be empty; the dropdown then
            // holds only the prompt that the caller adds.
            return dtgridtrackerdata;

        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Same pattern as GetGridData, but returns the partner's distinct claim types.
    /// </summary>
    private DataTable GetGridDataType()
    {
        try
        {
            con1.Open();
            OdbcCommand cmd = new OdbcCommand();
            strCmd = "select DISTINCT null as [Business unit] ,null as [Claim status],[Claim Type] ,null as [Claim Month], null as [Claim Year] ,null as [Name of the End customer], null as [Amount], null as [Remarks],null as [Claim ageing],null as [Quality of noc],null as [Date of reply], null as [CN No],null as [CN date], null as [CN amount], null as [Deduction amount], null as [Pending] ,null as [Remarks by BD] from Tracker_10 where isnull(IsDelete,0)=0 and [ECC code]=?";
            cmd.CommandText = strCmd;
            cmd.Parameters.Add(new OdbcParameter("ECC code", OdbcType.VarChar)).Value = ViewState["strerpcode"];
            cmd.Connection = con1;
            da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;

            dtgridtype = new DataTable();

            da.Fill(dtgridtype);
            DataTable distinctcol = dtgridtype.DefaultView.ToTable(true, "Claim Type");


            return distinctcol;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs GetGridData", ex.ToString());
            return dtgridtype;

        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Returns the month list with a prompt row valued 0 first, then each month from PDate ordered
    /// by month number.
    /// </summary>
    private DataTable GetGridDataMonth()
    {
        try
        {
            dtgridmonth = new DataTable();
            con1.Open();
            OdbcCommand cmd = new OdbcCommand();
            // The union puts '--Select Claim Month--' with value 0 ahead of the months, and the
            // outer order by keeps it first because its Month is 0.
            strCmd = "select * from (select '--Select Claim Month--' as [Claim Month], 0 as Month union SELECT DISTINCT FULLMONTHNAME as [Claim Month],Month FROM PDate ) as MonYear order by Month";
            cmd.CommandText = strCmd;
            cmd.Connection = con1;
            da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;
            dtgridmonth.Columns.Add("Claim Month");
            da.Fill(dtgridmonth);

            return dtgridmonth;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs GetGridDataMonth", ex.ToString());
            return dtgridmonth;

        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Returns a three-row year list: the prompt with order 0, the current year with order 1 and
    /// the previous year with order 2.
    /// </summary>
    private DataTable GetGridDataCurrentYear()
    {
        try
        {
            dtgridyear = new DataTable();
            con1.Open();
            OdbcCommand cmd = new OdbcCommand();
            cmd = new OdbcCommand();
            // DATENAME gives the year as text. Subtracting 1 turns it into a number, so the
            // previous year is cast back to varchar to match the other rows.
            strCmd = "Select * from (select '--Select Claim year--' as [Claim Year] , 0 as Year union SELECT DATENAME (YEAR, GETDATE()) AS [Claim Year],1 as Year union SELECT cast (DATENAME (YEAR, GETDATE())-1 as varchar) AS [Claim Year],2 as year) as ClYear order by Year";
            cmd.CommandText = strCmd;
            cmd.Connection = con1;
            da = new OdbcDataAdapter(cmd);
            da.SelectCommand.CommandTimeout = 0;
            dtgridyear.Columns.Add("Claim Year");
            da.Fill(dtgridyear);
            return dtgridyear;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs GetGridDataCurrentYear", ex.ToString());
            return dtgridyear;

        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Stops one business unit from having both a no-claims row and a claims row. It then enables
    /// or clears the claim cells of every row according to that row's status, taking off the footer
    /// total the amount of any row set to the status at index 2.
    /// </summary>
    protected void ddlClaimStatus_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddlOut = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddlOut.NamingContainer;
            DropDownList ddlrowbusiness = (DropDownList)row.FindControl("ddlBusinessvalues");
            string rowid = ddlrowbusiness.SelectedItem.Text;
            // FindControl called on a cell searches the row's naming container, so the cell index
            // used here does not limit the search.
            DropDownList ddl1 = row.Cells[1].FindControl("ddlBusinessvalues") as DropDownList;

            string ddloutvalue = ddlOut.SelectedItem.Text;
            DropDownList ddlclaimstatus = (DropDownList)row.Cells[2].FindControl("ddlClaimStatus");
            DropDownList ddlclaimmonth = (DropDownList)row.Cells[3].FindControl("ddlClaimMonth");
            DropDownList dlclaimyear = (DropDownList)row.Cells[4].FindControl("ddlClaimYear");
            DropDownList ddclaimtype = (DropDownList)row.Cells[5].FindControl("ddlClaimtype");
            TextBox txtclaimname = (TextBox)row.Cells[6].FindControl("txtNameofEndcustomer");
            TextBox txtclaimamount = (TextBox)row.Cells[7].FindControl("txtAmount");
            TextBox txtclaimremark = (TextBox)row.Cells[8].FindControl("txtRemarks");
            foreach (GridViewRow gr in dgvNoc.Rows)
            {
                if (gr != row)
                {
                    string rb = ((gr.Cells[0].FindControl("ddlBusinessvalues") as DropDownList).SelectedItem.Text);
                    string scs = ((gr.Cells[1].FindControl("ddlClaimStatus") as DropDownList).SelectedItem.Text);
                    // If another row with the same business already states 'I do not have pending
                    // claims', this row is blocked: its business and status selections are
                    // cleared, and the handler returns before the enable loop.
                    if (rb == rowid && scs == "I do not have pending claims")
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Business unit already selected!');", true);
                        // Setting SelectedIndex to -1 clears the selection, so the list shows its
                        // first item, the prompt, again.
                        ddl1.SelectedIndex = -1;
                        ddlOut.SelectedIndex = -1;
                        return;
                    }
                    // Choosing no pending claims for a business that already has a claims row
                    // clears this row's fields and takes its amount off the footer total.
                    if (rb == rowid && ddloutvalue == "I do not have pending claims" && scs == "I have pending claims")
                    {

                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Business unit already selected I have pending claims!');", true);
                        ddl1.SelectedIndex = -1;
                        ddlclaimstatus.SelectedIndex = -1;
                        ddlclaimmonth.SelectedIndex = -1;
                        dlclaimyear.SelectedIndex = -1;
                        ddclaimtype.SelectedIndex = -1;
                        txtclaimname.Text = "";
                        if (txtclaimamount.Text == "")
                        {
                            txtclaimamount.Text = "0";
                        }
                        var dclaimamount1 = 0.0;
                        dclaimamount1 = Convert.ToDouble(txtclaimamount.Text);

                        Label lbltotclaimamount = (Label)dgvNoc.FooterRow.FindControl("lbltotalAmount");
                        if (string.IsNullOrEmpty(lbltotclaimamount.Text) && dclaimamount1 == 0.0)
                        {
                            lbltotclaimamount.Text = "0";
                        }
                        if ((Convert.ToDouble(lbltotclaimamount.Text) - dclaimamount1) <= 0)
                        {
                            lbltotclaimamount.Text = "0";
                        }
                        else
                        {
                            lbltotclaimamount.Text = (Convert.ToDouble(lbltotclaimamount.Text) - dclaimamount1).ToString();
                        }
                        txtclaimamount.Text = "";
                        txtclaimremark.Text = "";
                    }
                }
            }

            // Every row is re-evaluated, not just the changed one. Index 1 opens cells 3 to 10;
            // index 2 closes them and clears the claim fields.
            foreach (GridViewRow gr in dgvNoc.Rows)
            {
                DropDownList ddlrowclaimstatus = gr.FindControl("ddlClaimStatus") as DropDownList;
                DropDownList ddlrowclaimmonth = gr.FindControl("ddlClaimMonth") as DropDownList;
                DropDownList ddlrowclaim = gr.FindControl("ddlClaimYear") as DropDownList;
                DropDownList ddlrowclaimtype = gr.FindControl("ddlClaimtype") as DropDownList;
                TextBox txtrowendname = gr.FindControl("txtNameofEndcustomer") as TextBox;
                TextBox txtrowerclaimamount = gr.FindControl("txtAmount") as TextBox;
                TextBox txtrowclaimremkarks = gr.FindControl("txtRemarks") as TextBox;


                if (ddlrowclaimstatus.SelectedIndex == 1)
                {
                    gr.Cells[3].Enabled = true;
                    gr.Cells[4].Enabled = true;
                    gr.Cells[5].Enabled = true;
                    gr.Cells[6].Enabled = true;
                    gr.Cells[7].Enabled = true;
                    gr.Cells[8].Enabled = true;
                    gr.Cells[9].Enabled = true;
                    gr.Cells[10].Enabled = true;
                }
                else if (ddlrowclaimstatus.SelectedIndex == 2)
                {
                    gr.Cells[3].Enabled = false;
                    gr.Cells[4].Enabled = false;
                    gr.Cells[5].Enabled = false;
                    gr.Cells[6].Enabled = false;
                    gr.Cells[7].Enabled = false;
                    gr.Cells[8].Enabled = false;
                    gr.Cells[9].Enabled = false;
                    gr.Cells[10].Enabled = false;

                    ddlrowclaimmonth.SelectedIndex = -1;
                    ddlrowclaim.SelectedIndex = -1;
                    ddlrowclaimtype.SelectedIndex = -1;
                    txtrowendname.Enabled = true;
                    txtrowendname.Text = "";
                    txtrowclaimremkarks.Text = "";
                    if (txtrowerclaimamount.Text == "")
                    {
                        txtrowerclaimamount.Text = "0";
                    }
                    // A row's amount is taken off the footer only once. After the first pass its
                    // box is empty, so later passes turn it into '0' and subtract nothing.
                    var dclaimamount = 0.0;
                    dclaimamount = Convert.ToDouble(txtrowerclaimamount.Text);

                    Label lbltotclaimamount = (Label)dgvNoc.FooterRow.FindControl("lbltotalAmount");
                    if (string.IsNullOrEmpty(lbltotclaimamount.Text) && dclaimamount == 0.0)
                    {
                        lbltotclaimamount.Text = "0";
                    }
                    if ((Convert.ToDouble(lbltotclaimamount.Text) - dclaimamount) <= 0)
                    {
                        lbltotclaimamount.Text = "0";
                    }
                    else
                    {
                        lbltotclaimamount.Text = (Convert.ToDouble(lbltotclaimamount.Text) - dclaimamount).ToString();
                    }
                    txtrowerclaimamount.Text = "";

                }
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs ddlClaimStatus_SelectedIndexChanged", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Normalises every amount box, then puts their sum in the footer and moves focus to the
    /// remarks of the edited row. A non-numeric amount raises an alert and stops the update.
    /// </summary>
    protected void txtAmount_TextChanged(object sender, EventArgs e)
    {
        bool isNumeric = false;
        string val = string.Empty;
        try
        {
            GridViewRow row = ((sender as TextBox).NamingContainer) as GridViewRow;
            TextBox txtClaimRemarks = row.FindControl("txtRemarks") as TextBox;
            Double dtotclaimamount = 0;
            foreach (GridViewRow gr in dgvNoc.Rows)
            {
                isNumeric = false;
                val = string.Empty;
                TextBox txtclaimamount = (TextBox)gr.FindControl("txtAmount");
                if (txtclaimamount != null && !string.IsNullOrEmpty(txtclaimamount.Text))
                {
                    txtclaimamount.Text = txtclaimamount.Text.Trim();
                    val = txtclaimamount.Text;
                    // Accepts text that parses as a double and holds at most one decimal point.
                    isNumeric = double.TryParse(val, out _) && (val.Count(c => c == '.') <= 1);
                    if (isNumeric)
                    {
                        // Rewrites the box in double's own format, so '0100.50' becomes '100.5'.
                        txtclaimamount.Text = Convert.ToDouble(val).ToString();
                    }
                    else
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Warning: Amount column contains a non-numeric value.');", true);
                        break;
                    }
                }
                else
                {
                    // An empty box is set to '0' so the sum below always has a number.
                    txtclaimamount.Text = "0";
                }

                var dclaimamount = Convert.ToDouble(txtclaimamount.Text.Trim());
                dtotclaimamount = dtotclaimamount + dclaimamount;
            }
            // isNumeric describes only the last row examined. A non-numeric row breaks out with it
            // false, and a blank last row also leaves it false, so in either case the footer keeps
            // its previous total.
            if (!isNumeric)
            {
                return;
            }
            Label lbltotamount = (Label)dgvNoc.FooterRow.FindControl("lbltotalAmount");
            if (lbltotamount != null)
            {
                lbltotamount.Text = dtotclaimamount.ToString();
            }
            // Focus moves to the remarks box of the row whose amount changed.
            txtClaimRemarks.Focus();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs txtAmount_TextChanged", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }

    }
    /// <summary>
    /// Checks the edited row's CN amount against its claim, then recomputes pending for every row
    /// that has claims and writes the CN, deduction and pending totals to the footer.
    /// </summary>
    protected void txtAmountnoc_TextChanged(object sender, EventArgs e)
    {
        string strClaimStatus = string.Empty;
        dblDistAmt = 0; dblApproveAmt = 0; dblDeductionAmt = 0; dblPendingAmt = 0;
        try
        {
            GridViewRow row = ((sender as TextBox).NamingContainer) as GridViewRow;
            TextBox txtApproverdAmt = (TextBox)row.FindControl("txtAmount");
            TextBox txtamountnoc = (TextBox)row.FindControl("txtAmountnoc");
            TextBox txtDeductionAmt = row.FindControl("txtDeductionAmount") as TextBox;
            // The claim amount is read only when a CN amount is present; otherwise it stays 0. Any
            // positive deduction with an empty CN then fails the check below, and the CN box is
            // set to 0.
            if (!string.IsNullOrEmpty(txtamountnoc.Text))
            {
                dblApproveAmt = Convert.ToDouble(txtamountnoc.Text.Trim());
                dblDistAmt = Convert.ToDouble(txtApproverdAmt.Text.Trim());
            }

            if (!string.IsNullOrEmpty(txtDeductionAmt.Text))
            {
                dblDeductionAmt = Convert.ToDouble(txtDeductionAmt.Text.Trim());
            }
            // CN plus deduction must lie between 0 and the claimed amount. With a claim of 1000,
            // CN 700 and deduction 400, the sum of 1100 is too high, so CN is reset to 0 and focus
            // returns to it.
            if ((dblApproveAmt + dblDeductionAmt) < 0 || (dblApproveAmt + dblDeductionAmt) > dblDistAmt)
            {
                dblApproveAmt = 0;
                txtamountnoc.Text = dblApproveAmt.ToString();
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Sum of CN amount and Deduction amount is more than distributor claim amount');", true);
                txtamountnoc.Focus();
            }
            else
            {
                txtDeductionAmt.Focus();
            }

            Double dApprovedAmount = 0;
            Double dDeductionAmount = 0;
            Double dPendingAmount = 0;
            foreach (GridViewRow gr in dgvNoc.Rows)
            {
                strClaimStatus = ((DropDownList)gr.FindControl("ddlClaimStatus")).SelectedItem.Text;
                // Rows stating 'I do not have pending claims' are left out of every total here.
                if (!strClaimStatus.Equals("I do not have pending claims"))
                {
                    txtamountnoc = (TextBox)gr.FindControl("txtAmountnoc");
                    if (txtamountnoc != null && !string.IsNullOrEmpty(txtamountnoc.Text))
                    {
                        txtamountnoc.Text = txtamountnoc.Text.Trim();
                    }
                    if (txtamountnoc.Text == "")
                    {
                        txtamountnoc.Text = "0";
                    }
                    dblApproveAmt = Convert.ToDouble(txtamountnoc.Text);
                    dApprovedAmount = dApprovedAmount + Convert.ToDouble(txtamountnoc.Text);

                    var txtApproverAmt = (TextBox)gr.FindControl("txtAmount");
                    dblDistAmt = Convert.ToDouble(txtApproverAmt.Text);
                    var txtDeduct_Amt = (gr.FindControl("txtDeductionAmount") as TextBox);

                    // A blank deduction box is filled with the deduction read from the edited row,
                    // not with zero, and that value then counts in this row's pending amount.
                    if (string.IsNullOrEmpty(txtDeduct_Amt.Text))
                    {
                        txtDeduct_Amt.Text = dblDeductionAmt.ToString();
                    }
                    dDeductionAmount = dDeductionAmount + Convert.ToDouble(txtDeduct_Amt.Text);
                    // Pending is claim minus CN minus deduction: a claim of 1000 with CN 600 and
                    // deduction 100 leaves 300.
                    dblPendingAmt = dblDistAmt - (dblApproveAmt + Convert.ToDouble(txtDeduct_Amt.Text));
                    var pendingamount = (gr.FindControl("txtPending") as TextBox);
                    pendingamount.Text = dblPendingAmt.ToString();
                    dPendingAmount = dPendingAmount + dblPendingAmt;
                }
            }
            // The footer labels are searched by id and skipped when they are missing.
            Label lbltotamount = (Label)dgvNoc.FooterRow.FindControl("lbltotalAmountnoc");
            if (lbltotamount != null)
            {
                lbltotamount.Text = dApprovedAmount.ToString();
            }

            Label lblDeduction = (Label)dgvNoc.FooterRow.FindControl("lbltotalDeductionAmount");
            if (lblDeduction != null)
            {
                lblDeduction.Text = dDeductionAmount.ToString();
            }
            Label lblPending = (Label)dgvNoc.FooterRow.FindControl("lbltotalPending");
            if (lblPending != null)
            {
                lblPending.Text = dPendingAmount.ToString();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs txtAmountnoc_TextChanged", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }

    }
    /// <summary>
    /// Recomputes deductions and pending for every row with claims. A row whose deduction would
    /// make pending negative has its deduction reset to 0, with an alert.
    /// </summary>
    protected void txtDeductionAmount_TextChanged(object sender, EventArgs e)
    {
        string strClaimStatus = string.Empty;
        try
        {
            //identify row index
            GridViewRow row = ((sender as TextBox).NamingContainer) as GridViewRow;
            TextBox txtPending = row.FindControl("txtPending") as TextBox;
            txtPending.Focus();
            Double dDeductionAmount = 0;
            Double dPendingAmount = 0;
            foreach (GridViewRow gr in dgvNoc.Rows)
            {
                // The shared working values are reset for each row so that none carries over from
                // the previous row.
                dblDistAmt = 0; dblApproveAmt = 0; dblDeductionAmt = 0; dblPendingAmt = 0;
                strClaimStatus = ((DropDownList)gr.FindControl("ddlClaimStatus")).SelectedItem.Text;
                if (!strClaimStatus.Equals("I do not have pending claims"))
                {
                    var txtClaimAmt = (TextBox)gr.FindControl("txtAmount");
                    dblDistAmt = Convert.ToDouble(txtClaimAmt.Text);
                    var txtApproverAmt = (TextBox)gr.FindControl("txtAmountnoc");
                    if (txtApproverAmt.Text == "")
                    {
                        txtApproverAmt.Text = "0";
                    }
                    dblApproveAmt = Convert.ToDouble(txtApproverAmt.Text);
                    var txtDeduct_Amt = (TextBox)gr.FindControl("txtDeductionAmount");
                    if (txtDeduct_Amt.Text == "")
                    {
                        txtDeduct_Amt.Text = "0";
                    }
                    dDeductionAmount = dDeductionAmount + Convert.ToDouble(txtDeduct_Amt.Text);
                    var pendingamount = (TextBox)gr.FindControl("txtPending");
                    // For a claim of 1000 with CN 800 and deduction 300, pending would be -100.
                    // The deduction is taken back out of the running total, set to 0, and pending
                    // is recomputed as 200.
                    dblPendingAmt = dblDistAmt - (dblApproveAmt + Convert.ToDouble(txtDeduct_Amt.Text));
                    if (dblPendingAmt < 0)
                    {
                        dDeductionAmount = dDeductionAmount - Convert.ToDouble(txtDeduct_Amt.Text);
                        txtDeduct_Amt.Text = "0";
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Sum of CN amount and Deduction amount is more than distributor claim amount');", true);
                        dblPendingAmt = dblDistAmt - (dblApproveAmt + Convert.ToDouble(txtDeduct_Amt.Text));
                        txtDeduct_Amt.Focus();
                    }
                    pendingamount.Text = dblPendingAmt.ToString();
                    dPendingAmount = dPendingAmount + dblPendingAmt;
                }
            }

            Label lblDeduction = (Label)dgvNoc.FooterRow.FindControl("lbltotalDeductionAmount");
            if (lblDeduction != null)
            {
                lblDeduction.Text = dDeductionAmount.ToString();
            }
            Label lblPending = (Label)dgvNoc.FooterRow.FindControl("lbltotalPending");
            if (lblPending != null)
            {
                lblPending.Text = dPendingAmount.ToString();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs txtDeductionAmount_TextChanged", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Sums the pending boxes of all rows into the footer, writing '0' into blank ones, and moves
    /// focus to the edited row's deduction remarks.
    /// </summary>
    protected void txtPending_TextChanged(object sender, EventArgs e)
    {
        try
        {
            //identify row index
            GridViewRow row = ((sender as TextBox).NamingContainer) as GridViewRow;
            TextBox txtReason_Deduction = row.FindControl("txtRemarksReasonfordeduction") as TextBox;

            Double dblPendingAmt = 0;
            foreach (GridViewRow gr in dgvNoc.Rows)
            {
                TextBox TxtPendingAmount = (TextBox)gr.FindControl("txtPending");

                if (TxtPendingAmount.Text == "")
                {
                    TxtPendingAmount.Text = "0";
                }
                // Unlike the other amount handlers, this sum also includes rows that state no
                // pending claims.
                dblPendingAmt = dblPendingAmt + Convert.ToDouble(TxtPendingAmount.Text);

            }

            Label lblPending = (Label)dgvNoc.FooterRow.FindControl("lbltotalPending");
            if (lblPending != null)
            {
                lblPending.Text = dblPendingAmt.ToString();
            }
            txtReason_Deduction.Focus();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs txtDeductionAmount_TextChanged", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Resets the form for the current mode. Mode 1 rebinds the single placeholder row, mode 2
    /// empties the coordinator's fields, and the other modes change nothing.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        // Both ViewState reads happen before the try, so a missing key throws out of the handler
        // without being logged.
        string type = ViewState["strtype"].ToString();
        string strerpcode = ViewState["strerpcode"].ToString();
        try
        {
            if ((!string.IsNullOrEmpty(type)) && (Convert.ToInt32(type) == 1))
            {
                // On a postback the dt field is still empty, so GetTrackerData changes no label
                // here and the header keeps its posted values. FetchData then rebinds the
                // placeholder row.
                GetTrackerData(dt);
                FetchData(strerpcode);

                chkInformation.Checked = false;
                chkWRTInformation.Checked = false;
                lblerror.Text = "";
            }
            if ((!string.IsNullOrEmpty(type)) && (Convert.ToInt32(type) == 2))
            {
                foreach (GridViewRow gr in dgvNoc.Rows)
                {
                    ((TextBox)gr.FindControl("txtClaimAging")).Text = "";
                    ((TextBox)gr.FindControl("txtQualityofNoc")).Text = "";
                    ((TextBox)gr.FindControl("txtCNNo")).Text = "";
                    ((TextBox)gr.FindControl("txtCNdate")).Text = "";
                    ((TextBox)gr.FindControl("txtAmountnoc")).Text = "";
                    ((TextBox)gr.FindControl("txtDeductionAmount")).Text = "";
                    ((TextBox)gr.FindControl("txtPending")).Text = "";
                    ((TextBox)gr.FindControl("txtRemarksReasonfordeduction")).Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnClear_Click", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Saves the grid in one transaction. Mode 1 inserts a detail row per grid row and stamps each
    /// business's master row with its total. Modes 2 and 3 update the saved details in order and
    /// store per-business CN, deduction and pending totals. After commit it sends the mail for the
    /// mode; in mode 1 it then exports the rows or, if the mail fails, undoes the write.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        // The button is also disabled on the server, so it stays off in the rendered page. If
        // validation fails, this method does not enable it again.
        btnSubmit.Enabled = false;
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction inscomponent = null;
        Boolean IsMailSent = false;
        string strUniqueID = string.Empty;
        string strerpcode = ViewState["strerpcode"].ToString();
        string strNocPendingDate = ViewState["strNocPendingDate"].ToString();
        Int32 type1 = Convert.ToInt32(ViewState["strtype"]);
        string bussiness = string.Empty;
        string claimstatus = string.Empty;
        string qualityofnoc = string.Empty;
        // The quarter months and quarter label come from ViewState. In mode 1 a missing
        // NOCQtrMonth makes Contains throw inside the transaction, which is then rolled back.
        string NOCQtrMonth = ViewState["NOCQtrMonth"] as string;
        DataTable Dt = new DataTable();
        strNOCQtr = ViewState["strNOCQtr"] as string;
        try
        {
            con1.Open();
            // ValidateGridView closes con1 in its finally block, so the connection is reopened
            // before the transaction starts.
            bool isValidate = ValidateGridView(strerpcode);
            GridViewRow footer = dgvNoc.FooterRow;
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            if (isValidate == true)
            {
                // Every command from here to the commit is created with this transaction; a
                // command on con1 without it would be refused while the transaction is open.
                inscomponent = con1.BeginTransaction();
                if (type1 == 1)
                {
                    // This is implemented to fetch the NOC Month and Year
                    if (Session["NOCMonthYear"] != null && !string.IsNullOrEmpty(Session["NOCMonthYear"].ToString()))
                    {
                        // The Session value set by GetTrackerData is preferred;
                        // getNocMonthYearData recomputes the same text from today's date when it
                        // is missing.
                        strNOCMonthYear = Session["NOCMonthYear"].ToString();
                    }
                    else
                    {
                        strNOCMonthYear = getNocMonthYearData();
                    }
                    // This branch runs only when the footer's RowIndex is 0. It sets lblerror and
                    // writes nothing, so the transaction commits with no changes and Dt stays
                    // empty.
                    if (footer.RowIndex == 0)
                    {
                        foreach (GridViewRow gr in dgvNoc.Rows)
                        {
                            string strdsirdstatus = string.Empty;
                            strdsirdstatus = ((DropDownList)footer.FindControl("ddlClaimStatus")).SelectedItem.Text;
                            if (!strdsirdstatus.Equals("I do not have pending claims"))
                            {
                                var ddlrowclaimyear = (DropDownList)gr.FindControl("ddlClaimyear");
                                var ddlrowclaimMonth = (DropDownList)gr.FindControl("ddlClaimMonth");
                                var rowclaimyear = Convert.ToInt32(ddlrowclaimyear.SelectedValue);
                                var rowQtr = Math.Ceiling((double)rowclaimyear / 3);
                                var CurYear = System.DateTime.Now.Year;
                                var Qtr = Math.Ceiling((double)(CurYear) / 3);


                                DateTime CurDate = DateTime.Now;
                                var curMonth = CurDate.Month;
                                var curYear = CurDate.ToString("yyyy");


                                // Part 0 of strNOCMonthYear is the quarter's last month number and
                                // part 1 its year, so '9-<year>-7,8,9' yields 9 and that year.
                                curMonth = Convert.ToInt32(strNOCMonthYear.Split('-')[0].ToString());
                                curYear = strNOCMonthYear.Split('-')[1].ToString();
                                if (((Convert.ToInt32(ddlrowclaimMonth.SelectedValue) > curMonth)) && (rowclaimyear >= Convert.ToInt32(curYear)))
                                {
                                    lblerror.Text = "Claim month is prior to the NOC Quarter";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Each grid row becomes one detail row, linked to the master row of its
                        // business for this partner, send date and quarter.
                        foreach (GridViewRow gr in dgvNoc.Rows)
                        {
                            var ddlrowclaimyear = (DropDownList)gr.FindControl("ddlClaimyear");
                            var ddlrowclaimMonth = (DropDownList)gr.FindControl("ddlClaimMonth");
                            string rowclaimyear1 = Convert.ToString(ddlrowclaimyear.SelectedValue);
                            string rowid = ((DropDownList)gr.FindControl("ddlBusinessvalues")).SelectedItem.Text;
                            // This comma list of business texts is only tested for length later;
                            // the totals themselves are keyed by the dropdown's value.
                            bussiness = bussiness + rowid + ",";

                            string selClaimSts = ((DropDownList)gr.FindControl("ddlClaimStatus")).SelectedItem.Text;
                            string txtroweclaimmonth = ((DropDownList)gr.FindControl("ddlClaimMonth")).SelectedItem.Text;
                            string txtroweclaimyear = ((DropDownList)gr.FindControl("ddlClaimyear")).SelectedItem.Text;
                            string txtroweclaimtype = ((DropDownList)gr.FindControl("ddlClaimtype")).SelectedItem.Text;
                            string txtroweclaimendcust = ((TextBox)gr.FindControl("txtNameofEndcustomer")).Text;
                            string txtroweclaimamount = ((TextBox)gr.FindControl("txtAmount")).Text;
                            string txtroweclaimremarks = ((TextBox)gr.FindControl("txtRemarks")).Text;

                            // The claim month text is cut to its first three letters in capitals,
                            // so 'November' gives 'NOV' to compare with the abbreviations in
                            // NOCQtrMonth. Text shorter than three characters makes Substring
                            // throw and rolls back the transaction.
                            string chkmonth = txtroweclaimmonth.ToUpper();
                            chkmonth = chkmonth.Substring(0, 3);
                            string curYear1 = strNOCMonthYear.Split('-')[1].ToString();

                            if (!string.IsNullOrEmpty(txtroweclaimendcust))
                            {
                                txtroweclaimendcust = txtroweclaimendcust.Trim();
                            }
                            if (!string.IsNullOrEmpty(txtroweclaimamount))
                            {
                                txtroweclaimamount = txtroweclaimamount.Trim();
                            }
                            if (!string.IsNullOrEmpty(txtroweclaimremarks))
                            {
                                txtroweclaimremarks = txtroweclaimremarks.Trim();
                            }

                            // A claim is Current Quarter only when its month is in the NOC quarter
                            // and its year equals the quarter's year. With NOCQtrMonth
                            // 'OCT,NOV,DEC' and year Y, November of Y qualifies; November of the
                            // year before and September of Y do not.
                            if ((NOCQtrMonth.Contains(chkmonth)) && (rowclaimyear1 == curYear1))
                            {
                                claimstatus = "Current Quarter";
                            }
                            else
                            {
                                claimstatus = "Previous Quarter";
                            }
                            if (claimstatus == "Previous Quarter")
                            {
                                qualityofnoc = "Bad NOC";
                            }
                            if (claimstatus == "Current Quarter")
                            {
                                qualityofnoc = "Good NOC";
                            }
                            // Finds the master row of this business. ExecuteScalar returns null
                            // when there is none, and Convert.ToInt32 turns that into 0, so the
                            // detail is then linked to id 0.
                            query = "SELECT ID FROM NonObjectionCertificateMaster WHERE ERPCode=? and format(NOC_SendDatetime,'ddMMMyyyy')=? and Business=? and NOC_Qtr = ?";
                            cmd = new OdbcCommand(query, con1, inscomponent);
                            cmd.Parameters.AddWithValue("ERPCode", strerpcode);
                            cmd.Parameters.AddWithValue("NocPendingDate", strNocPendingDate);
                            cmd.Parameters.AddWithValue("Business", rowid);
                            // A null quarter text is sent as an empty string, so the parameter
                            // always has a value.
                            cmd.Parameters.AddWithValue("NOCQtr", strNOCQtr ?? string.Empty);
                            int lastinsrdsid = Convert.ToInt32(cmd.ExecuteScalar());
                            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - ddlclaimstatus.SelectedIndex == 2, query - " + query);
                            // The ids collected here are the ones reset and deleted if the mail
                            // fails after commit.
                            strUniqueID = strUniqueID + lastinsrdsid + ",";
                            var ddlclaimstatus = (DropDownList)gr.FindControl("ddlClaimStatus");
                            // Assigning the item's text to SelectedValue selects the item whose
                            // value equals that text, so the index test below depends on the
                            // status items having matching text and value.
                            ddlclaimstatus.SelectedValue = selClaimSts;
                            if (String.IsNullOrEmpty(txtroweclaimamount))
                            {
                                txtroweclaimamount = "0";
                            }
                            if (ddlclaimstatus.SelectedIndex == 2)
                            {
                                // A row at status index 2 stores claim year 0, an empty customer
                                // and remarks, and the fixed ageing Current Quarter and Good NOC.
                                // GetRowsData and ConvertDataTableToHTML later show that year 0 as
                                // blank.
                                query = "insert into NonObjectionCertificateDetails(NOCMasterId,Business,ClaimStatus,ClaimMonth,ClaimYear,ClaimType,Party,ClaimAmount,DistributorRemarks,ERPCode,ClaimAging,QualityOfNOC) values(?,?,?,?,0,?,'',?,'',?,'Current Quarter','Good NOC')";
                                exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - ddlclaimstatus.SelectedIndex == 2, query - " + query);
                                cmd = new OdbcCommand(query, con1, inscomponent);
                                cmd.Parameters.AddWithValue("NOCMasterId", lastinsrdsid);
                                cmd.Parameters.AddWithValue("Business", rowid);
                                cmd.Parameters.AddWithValue("ClaimStatus", selClaimSts);
                                cmd.Parameters.AddWithValue("ClaimMonth", txtroweclaimmonth);
                                cmd.Parameters.AddWithValue("ClaimType", txtroweclaimtype);
                                cmd.Parameters.AddWithValue("ClaimAmount", txtroweclaimamount);
                                cmd.Parameters.AddWithValue("ERPCode", strerpcode);
                                cmd.ExecuteNonQuery();
                            }
                            else
                            {
                                // Pending starts equal to the claimed amount; the coordinator and
                                // approver later replace it.
                                query = "insert into NonObjectionCertificateDetails(NOCMasterId,Business,ClaimStatus,ClaimMonth,ClaimYear,ClaimType,Party,ClaimAmount,DistributorRemarks,ERPCode,ClaimAging,QualityOfNOC,PendingClaimAmount) values(?,?,?,?,?,?,?,?,?,?,?,?,?)";
                                exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query - " + query);
                                cmd = new OdbcCommand(query, con1, inscomponent);
                                cmd.Parameters.AddWithValue("NOCMasterId", lastinsrdsid);
                                cmd.Parameters.AddWithValue("Business", rowid);
                                cmd.Parameters.AddWithValue("ClaimStatus", selClaimSts);
                                cmd.Parameters.AddWithValue("ClaimMonth", txtroweclaimmonth);
                                cmd.Parameters.AddWithValue("ClaimYear", txtroweclaimyear);
                                cmd.Parameters.AddWithValue("ClaimType", txtroweclaimtype);
                                cmd.Parameters.AddWithValue("Party", txtroweclaimendcust);
                                cmd.Parameters.AddWithValue("ClaimAmount", txtroweclaimamount);
                                cmd.Parameters.AddWithValue("DistributorRemarks", txtroweclaimremarks);
                                cmd.Parameters.AddWithValue("ERPCode", strerpcode);
                                cmd.Parameters.AddWithValue("ClaimAging", claimstatus);
                                cmd.Parameters.AddWithValue("QualityOfNOC", qualityofnoc);
                                cmd.Parameters.AddWithValue("PendingClaimAmount", txtroweclaimamount);
                                cmd.ExecuteNonQuery();
                            }
                        }
                        // A table of business and amount per grid row feeds the per-business
                        // totals.
                        DataTable dtupdamt = new DataTable();
                        dtupdamt.Columns.Add("Business unit");
                        dtupdamt.Columns.Add("Amount");
                        foreach (GridViewRow gr in dgvNoc.Rows)
                        {
                            var ddlbussiness = ((DropDownList)gr.FindControl("ddlBusinessvalues")).SelectedValue;
                            var txtamount = ((TextBox)gr.FindControl("txtAmount")).Text;
                            DataRow dr = dtupdamt.NewRow();
                            dr["Business unit"] = ddlbussiness;
                            dr["Amount"] = txtamount;
                            dtupdamt.Rows.Add(dr);
                        }
                        DataView view = dtupdamt.DefaultView;
                        // ToTable(true, ...) gives the distinct business values in the order they
                        // first appear.
                        DataTable results = view.ToTable(true, "Business unit");

                        if (bussiness.Length > 0)
                        {
                            string[] bussinesss = new string[results.Rows.Count];
                            for (int i = 0; i < results.Rows.Count; i++)
                            {
                                DataRow dr = results.Rows[i];
                                var value = dr["Business unit"].ToString();
                                bussinesss[i] = value;
                            }

                            // Amounts are totalled per business unit: rows of A 100, A 50 and B 20
                            // give A 150 and B 20. Each row's Amount is then replaced by its
                            // business total.
                            Dictionary<string, Double> rowStatusCountDict = new Dictionary<string, Double>();
                            Double CounBUSel = 0;

                            foreach (var row in dtupdamt.Rows)
                            {
                                var key = ((DataRow)row)["Business unit"].ToString();
                                CounBUSel = 0;
                                if (!string.IsNullOrEmpty(((DataRow)row)["Amount"].ToString()))
                                {
                                    CounBUSel = Convert.ToDouble(((DataRow)row)["Amount"]);
                                }
                                if (rowStatusCountDict.ContainsKey(key))
                                {
                                    rowStatusCountDict[key] += CounBUSel;
                                }
                                else
                                {
                                    rowStatusCountDict.Add(key, CounBUSel);
                                }
                            }

                            foreach (var row in dtupdamt.Rows)
                            {
                                var key = ((DataRow)row)["Business unit"].ToString();
                                if (rowStatusCountDict.ContainsKey(key))
                                {
                                    ((DataRow)row)["Amount"] = rowStatusCountDict[key];
                                }
                            }

                            // AcceptChanges only marks the in-memory rows as unchanged; it writes
                            // nothing to the database.
                            dtupdamt.AcceptChanges();
                            // For each distinct business, the master row is updated once per grid
                            // row of that business, always with the same total, and marked as
                            // answered by the partner with the current time.
                            for (int i = 0; i < bussinesss.Length; i++)
                            {
                                for (int j = 0; j < dtupdamt.Rows.Count; j++)
                                {
                                    if (dtupdamt.Rows[j]["Business unit"].ToString() == bussinesss[i])
                                    {
                                        // The master row is chosen by ERPCode, the link's send
                                        // date, business and quarter, the same keys used to find
                                        // its id above.
                                        query = "UPDATE NonObjectionCertificateMaster set Amount=?, NOC_SendDateTimeByDistributor=GETDATE(),IsDistributorReplyNOC = 1 WHERE ERPCode= ? and format(NOC_SendDatetime,'ddMMMyyyy')=? and Business=? and NOC_Qtr = ? ";
                                        exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query - " + query);
                                        cmd = new OdbcCommand(query, con1, inscomponent);
                                        cmd.Parameters.AddWithValue("Amount", dtupdamt.Rows[j]["Amount"].ToString());
                                        cmd.Parameters.AddWithValue("ERPCode", strerpcode);
                                        cmd.Parameters.AddWithValue("NocPendingDate", strNocPendingDate);
                                        cmd.Parameters.AddWithValue("Business", bussinesss[i]);
                                        cmd.Parameters.AddWithValue("NOCQtr", strNOCQtr ?? string.Empty);
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                            }
                        }
                        // After a submission the whole form is hidden and a green success text is
                        // shown; the text is replaced by an error text if the mail fails.
                        lblNameofChannelPartner.Visible = false;
                        lblNamechannelPartner.Visible = false;
                        lblECCCode.Visible = false;
                        lblECC.Visible = false;
                        lblRegion.Visible = false;
                        lblReg.Visible = false;
                        lblNameofBM.Visible = false;
                        lblNameBM.Visible = false;
                        lblNameOfRCM.Visible = false;
                        lblNameRCm.Visible = false;
                        lblNameofASM.Visible = false;
                        lblNameASM.Visible = false;
                        lblNOCqtr.Visible = false;
                        lblNOC.Visible = false;
                        btnSubmit.Visible = false;
                        btnAddnewrow.Visible = false;
                        btnClear.Visible = false;
                        dgvNoc.Visible = false;
                        lblErrorNOCStatus.Text = "NOC Submitted successfully by channel partner.";
                        lblErrorNOCStatus.ForeColor = Color.LimeGreen;
                        chkWRTInformation.Visible = false;
                        chkInformation.Visible = false;
                        lnkTerms.Visible = false;

                        query = string.Empty;
                        // Reads back the rows just written, inside the uncommitted transaction, so
                        // the export after the mail holds the partner's submission with its send
                        // date.
                        query = "select  Format(ncm.NOC_SendDateTimeByDistributor,'dd-MMM-yyyy') as [Date of NOC submission], ncd.Business as [Business unit], ncd.ClaimStatus as [Claim Status],ncd.ClaimMonth as [Claim month],ncd.ClaimYear as [Claim year],ncd.ClaimType as [Claim type],ncd.Party as [Name of end customer],ncd.ClaimAmount as [Amount],ncd.DistributorRemarks as [Remarks] from NonObjectionCertificateMaster ncm,NonObjectionCertificateDetails ncd where ncm.Id = ncd.NOCMasterId and ncm.ERPCode=? and format(NOC_SendDatetime,'ddMMMyyyy')=? and NOC_Qtr = ?";
                        Dt = new DataTable();
                        exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query for exportto excel - " + query);
                        using (OdbcDataAdapter da1 = new OdbcDataAdapter(query, con1))
                        {
                            da1.SelectCommand.Parameters.AddWithValue("ERPCode", strerpcode);
                            da1.SelectCommand.Parameters.AddWithValue("NocPendingDate", strNocPendingDate);
                            da1.SelectCommand.Parameters.AddWithValue("NOCQtr", strNOCQtr ?? string.Empty);
                            // The adapter's select command is given the transaction too, so it can
                            // run on con1 while the transaction is open and sees the uncommitted
                            // inserts.
                            da1.SelectCommand.Transaction = inscomponent;
                            da1.SelectCommand.CommandTimeout = 0;
                            da1.Fill(Dt);
                            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - Data fetched successfully. - " + query);
                        }
                    }
                }
                else
                {
                    // Modes 2 and 3 update the detail rows the partner already saved instead of
                    // inserting new ones.
                    strUniqueIds = ViewState["strUniqueIds"].ToString();
                    Int64 rdsdtailsid = 0;
                    int gridrowindex = 0;
                    // Detail ids are read in ID order, the same order BindData used to fill the
                    // grid, so grid row n is paired with the nth detail id.
                    query = "SELECT ID FROM NonObjectionCertificateDetails WHERE NOCMasterID in (" + GetSafeIdList(strUniqueIds) + ") ORDER BY ID ";

                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    cmd = new OdbcCommand(query, con1, inscomponent);
                    OdbcDataAdapter da1 = new OdbcDataAdapter(cmd);
                    DataTable dtNOCDetailsIds = new DataTable();
                    da1.Fill(dtNOCDetailsIds);
                    foreach (GridViewRow gr in dgvNoc.Rows)
                    {
                        // If there are more grid rows than detail ids, the last id found is reused
                        // for the extra rows.
                        if (gridrowindex < dtNOCDetailsIds.Rows.Count)
                        { rdsdtailsid = Convert.ToInt32(dtNOCDetailsIds.Rows[gridrowindex]["Id"]); }
                        string curbussiness = ((DropDownList)gr.FindControl("ddlBusinessvalues")).SelectedItem.Text;
                        bussiness = bussiness + curbussiness + ",";
                        string dsirdstatus = ((DropDownList)gr.FindControl("ddlClaimStatus")).SelectedItem.Text;
                        string dateofreply = ((TextBox)gr.FindControl("txtDateOfReply")).Text;
                        string cnno = ((TextBox)gr.FindControl("txtCNNo")).Text;
                        string cndate = ((TextBox)gr.FindControl("txtCNdate")).Text;
                        string cnamount = ((TextBox)gr.FindControl("txtAmountnoc")).Text;
                        string dednamount = ((TextBox)gr.FindControl("txtDeductionAmount")).Text;
                        string demamount = ((TextBox)gr.FindControl("txtPending")).Text;
                        string billremarks = ((TextBox)gr.FindControl("txtRemarksReasonfordeduction")).Text;

                        if (!string.IsNullOrEmpty(cnamount))
                        {
                            cnamount = cnamount.Trim();
                        }
                        if (!string.IsNullOrEmpty(dednamount))
                        {
                            dednamount = dednamount.Trim();
                        }
                        if (!string.IsNullOrEmpty(demamount))
                        {
                            demamount = demamount.Trim();
                        }
                        if (!string.IsNullOrEmpty(billremarks))
                        {
                            billremarks = billremarks.Trim();
                        }
                        if (string.IsNullOrEmpty(cnamount))
                        {
                            cnamount = "0";
                        }
                        if (string.IsNullOrEmpty(dednamount))
                        {
                            dednamount = "0";
                        }
                        if (string.IsNullOrEmpty(demamount))
                        {
                            demamount = "0";
                        }

                        if (!string.IsNullOrEmpty(cndate))
                        {
                            // Dates typed in the grid are parsed with the current culture and sent
                            // as 'yyyy-MM-dd HH:mm:ss' text. An unparsable date throws and rolls
                            // back the transaction.
                            DateTime CNDate = DateTime.Parse(cndate);
                            cndate = CNDate.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        if (!string.IsNullOrEmpty(dateofreply))
                        {
                            DateTime datereply = DateTime.Parse(dateofreply);
                            dateofreply = datereply.ToString("yyyy-MM-dd HH:mm:ss");
                        }

                        var ddlclaimstatus = (DropDownList)gr.FindControl("ddlClaimStatus");
                        // As in the partner branch, the status is reselected by its text before
                        // its index is tested.
                        ddlclaimstatus.SelectedValue = dsirdstatus;
                        if (ddlclaimstatus.SelectedIndex == 2)
                        {
                            cmd = new OdbcCommand();
                            // For a row at status index 2 the CN number, CN date and approver
                            // remarks are cleared, and only the reply date and amounts are saved.
                            query = "UPDATE NonObjectionCertificateDetails set DateOfReply=?, CNNO='',CNDate= null,ApprovedClaimAmount=?,DeductionClaimAmount=?,PendingClaimAmount=?,ApproverRemarks='' WHERE Id=" + rdsdtailsid + "";
                            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query - " + query);
                            cmd = new OdbcCommand(query, con1, inscomponent);
                            cmd.Parameters.AddWithValue("DateOfReply", dateofreply);
                            cmd.Parameters.AddWithValue("ApprovedClaimAmount", cnamount);
                            cmd.Parameters.AddWithValue("DeductionClaimAmount", dednamount);
                            cmd.Parameters.AddWithValue("PendingClaimAmount", demamount);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            cmd = new OdbcCommand();
                            query = "UPDATE NonObjectionCertificateDetails set DateOfReply=?,CNNO=?,";
                            // CNDate becomes null or a placeholder depending on whether a date was
                            // entered. The CNDate parameter is added only in the second case,
                            // which keeps the number of parameters equal to the number of ?
                            // markers.
                            if (string.IsNullOrEmpty(cndate))
                            {
                                query = query + " CNDate = null,ApprovedClaimAmount=?,DeductionClaimAmount=?,PendingClaimAmount=?,ApproverRemarks=? WHERE Id=" + rdsdtailsid + "";
                            }
                            else
                            {
                                query = query + " CNDate = ?,ApprovedClaimAmount=?,DeductionClaimAmount=?,PendingClaimAmount=?,ApproverRemarks=? WHERE Id=" + rdsdtailsid + "";
                            }
                            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query - " + query);
                            cmd = new OdbcCommand(query, con1, inscomponent);
                            cmd.Parameters.AddWithValue("DateOfReply", dateofreply);
                            cmd.Parameters.AddWithValue("CNNO", cnno);
                            if (!string.IsNullOrEmpty(cndate))
                            {
                                cmd.Parameters.AddWithValue("CNDate", cndate);
                            }
                            cmd.Parameters.AddWithValue("ApprovedClaimAmount", cnamount);
                            cmd.Parameters.AddWithValue("DeductionClaimAmount", dednamount);
                            cmd.Parameters.AddWithValue("PendingClaimAmount", demamount);
                            cmd.Parameters.AddWithValue("ApproverRemarks", billremarks);
                            cmd.ExecuteNonQuery();
                        }
                        // The row counter advances once per grid row, which keeps the row-to-id
                        // pairing.
                        gridrowindex += 1;
                    }

                    // CN, deduction and pending amounts are summed per business unit the same way
                    // as the partner's amounts, then written to the master rows.
                    DataTable dtupdamt = new DataTable();
                    dtupdamt.Columns.Add("Business unit");
                    dtupdamt.Columns.Add("CN amount");
                    dtupdamt.Columns.Add("Deduction amount");
                    dtupdamt.Columns.Add("Pending");
                    foreach (GridViewRow gr in dgvNoc.Rows)
                    {
                        var ddlbussiness = ((DropDownList)gr.FindControl("ddlBusinessvalues")).SelectedValue;
                        var txtcnamount = ((TextBox)gr.FindControl("txtAmountnoc")).Text;
                        var txtdeductionamount = ((TextBox)gr.FindControl("txtDeductionAmount")).Text;
                        var txtpending = ((TextBox)gr.FindControl("txtPending")).Text;
                        DataRow dr = dtupdamt.NewRow();
                        dr["Business unit"] = ddlbussiness;
                        dr["CN amount"] = txtcnamount;
                        dr["Deduction amount"] = txtdeductionamount;
                        dr["Pending"] = txtpending;
                        dtupdamt.Rows.Add(dr);
                    }
                    DataView view = dtupdamt.DefaultView;
                    DataTable results = view.ToTable(true, "Business unit");
                    if (bussiness.Length > 0)
                    {
                        string[] bussinesss = new string[results.Rows.Count];
                        for (int i = 0; i < results.Rows.Count; i++)
                        {
                            DataRow dr = results.Rows[i];
                            var value = dr["Business unit"].ToString();
                            bussinesss[i] = value;
                        }
                        Dictionary<string, double> rowCNStatusCountDict = new Dictionary<string, double>();
                        Dictionary<string, double> rowDedStatusCountDict = new Dictionary<string, double>();
                        Dictionary<string, double> rowPenddStatusCountDict = new Dictionary<string, double>();
                        double CounBUSel = 0.0;
                        double CounDedSel = 0.0;
                        double CounPendSel = 0.0;

                        foreach (var row in dtupdamt.Rows)
                        {
                            var key = ((DataRow)row)["Business unit"].ToString();
                            CounBUSel = 0.0;
                            CounDedSel = 0.0;
                            CounPendSel = 0.0;
                            if (!string.IsNullOrEmpty(((DataRow)row)["CN amount"].ToString()))
                            {
                                CounBUSel = Convert.ToDouble(((DataRow)row)["CN amount"]);
                            }
                            if (!string.IsNullOrEmpty(((DataRow)row)["Deduction amount"].ToString()))
                            {
                                CounDedSel = Convert.ToDouble(((DataRow)row)["Deduction amount"]);
                            }
                            if (!string.IsNullOrEmpty(((DataRow)row)["Pending"].ToString()))
                            {
                                CounPendSel = Convert.ToDouble(((DataRow)row)["Pending"]);
                            }
                            if (rowCNStatusCountDict.ContainsKey(key))
                            {
                                rowCNStatusCountDict[key] += CounBUSel;
                            }
                            else
                            {
                                rowCNStatusCountDict.Add(key, CounBUSel);
                            }
                            if (rowDedStatusCountDict.ContainsKey(key))
                            {
                                rowDedStatusCountDict[key] += CounDedSel;
                            }
                            else
                            {
                                rowDedStatusCountDict.Add(key, CounDedSel);
                            }
                            if (rowPenddStatusCountDict.ContainsKey(key))
                            {
                                rowPenddStatusCountDict[key] += CounPendSel;
                            }
                            else
                            {
                                rowPenddStatusCountDict.Add(key, CounPendSel);
                            }
                        }

                        foreach (var row in dtupdamt.Rows)
                        {
                            var key = ((DataRow)row)["Business unit"].ToString();
                            if (rowCNStatusCountDict.ContainsKey(key))
                            {
                                ((DataRow)row)["CN amount"] = rowCNStatusCountDict[key];
                            }
                            if (rowDedStatusCountDict.ContainsKey(key))
                            {
                                ((DataRow)row)["Deduction amount"] = rowDedStatusCountDict[key];
                            }
                            if (rowPenddStatusCountDict.ContainsKey(key))
                            {
                                ((DataRow)row)["Pending"] = rowPenddStatusCountDict[key];
                            }
                        }

                        dtupdamt.AcceptChanges();
                        for (int i = 0; i < bussinesss.Length; i++)
                        {
                            for (int j = 0; j < dtupdamt.Rows.Count; j++)
                            {
                                if (dtupdamt.Rows[j]["Business unit"].ToString() == bussinesss[i])
                                {
                                    cmd = new OdbcCommand();
                                    query = "UPDATE NonObjectionCertificateMaster set ApprovedAmount=?,DeductionAmount=?,PendingAmount=? ";
                                    // Mode 2 marks the coordinator's reply and filters on the
                                    // link's send date. Mode 3 marks the approver's reply and
                                    // matches only by partner, business and quarter; mode 3 comes
                                    // from ddlDistributor, which stores no pending date.
                                    if (type1 == 2)
                                    {
                                        query = query + ",NOC_ReplyDateTimeByClaimCoordinator=GETDATE(),IsClaimCoordinatorReplyNOC=1 "
                                            + " WHERE IsDistributorReplyNOC = 1 and ERPCode=? and format(NOC_SendDatetime,'ddMMMyyyy')=? and Business=? and NOC_Qtr = ? ";
                                    }
                                    else if (type1 == 3)
                                    {
                                        query = query + ",ApproverReplyDatetime=GETDATE(),IsApproverReplyNOC=1 "
                                            + " WHERE IsDistributorReplyNOC = 1 and ERPCode=? and Business=? and NOC_Qtr = ? ";
                                    }
                                    exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query - " + query);
                                    cmd = new OdbcCommand(query, con1, inscomponent);
                                    cmd.Parameters.AddWithValue("ApprovedAmount", dtupdamt.Rows[j]["CN amount"].ToString());
                                    cmd.Parameters.AddWithValue("DeductionAmount", dtupdamt.Rows[j]["Deduction amount"].ToString());
                                    cmd.Parameters.AddWithValue("PendingAmount", dtupdamt.Rows[j]["Pending"].ToString());
                                    // The parameters must follow the same branch as the query
                                    // text, since each branch has a different set of ? markers.
                                    if (type1 == 2)
                                    {
                                        cmd.Parameters.AddWithValue("ERPCode", strerpcode);
                                        cmd.Parameters.AddWithValue("NocPendingDate", strNocPendingDate);
                                        cmd.Parameters.AddWithValue("Business", bussinesss[i]);
                                        cmd.Parameters.AddWithValue("NOCQtr", strNOCQtr ?? string.Empty);
                                    }
                                    else if (type1 == 3)
                                    {
                                        cmd.Parameters.AddWithValue("ERPCode", strerpcode);
                                        cmd.Parameters.AddWithValue("Business", bussinesss[i]);
                                        cmd.Parameters.AddWithValue("NOCQtr", strNOCQtr ?? string.Empty);
                                    }
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    lblNameofChannelPartner.Visible = false;
                    lblNamechannelPartner.Visible = false;
                    lblECCCode.Visible = false;
                    lblECC.Visible = false;
                    lblRegion.Visible = false;
                    lblReg.Visible = false;
                    lblNameofBM.Visible = false;
                    lblNameBM.Visible = false;
                    lblNameOfRCM.Visible = false;
                    lblNameRCm.Visible = false;
                    lblNameofASM.Visible = false;
                    lblNameASM.Visible = false;
                    lblNOCqtr.Visible = false;
                    lblNOC.Visible = false;
                    btnSubmit.Visible = false;
                    btnClear.Visible = false;
                    btnAddnewrow.Visible = false;
                    dgvNoc.Visible = false;
                    lblErrorNOCStatus.Text = "NOC approved successfully by approver";
                    lblErrorNOCStatus.ForeColor = Color.LimeGreen;
                }
                exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - before commit transaction - " + query);
                // Clearing the reference after Commit keeps the catch below from calling Rollback
                // on a committed transaction if the mail or the export fails.
                inscomponent.Commit();
                inscomponent = null;
                exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - after commit transaction - " + query);
                // The connection is closed before the mail call; the mode 3 count below reopens
                // it.
                if (con1.State == ConnectionState.Open)
                {
                    con1.Close();
                    exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - after close con1 connection - " + query);
                }
                // The mail is sent after commit, so its failure cannot roll back the saved data.
                // ResponseType 2, 3 and 4 are used for the partner, coordinator and approver
                // submissions.
                if (type1 == 1)
                {
                    ReplyJSON rjobj = new ReplyJSON();
                    rjobj.ERPCode = strerpcode;
                    rjobj.ResponseType = 2;
                    rjobj.LoginId = strLoginId;
                    // NonObjectionCertificate gets the ConnectionString setting and the partner's
                    // ERPCode; its return value decides between export and undo.
                    NonObjectionCertificate noc = new NonObjectionCertificateCL.NonObjectionCertificate(connectionString);
                    exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - Called NonObjectionCertificate dll - ");

                    IsMailSent = noc.SendMailOnNOCSubmission(rjobj);

                    exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - Value of  - " + IsMailSent + "");
                }
                else if (type1 == 2)
                {
                    // The mode 2 mail carries the coordinator id saved by Page_Load instead of the
                    // session login.
                    strLoginId = ViewState["CCID"] as string;
                    ReplyJSON rjobj = new ReplyJSON();
                    rjobj.ERPCode = strerpcode;
                    rjobj.ResponseType = 3;
                    rjobj.LoginId = strLoginId;
                    NonObjectionCertificate noc = new NonObjectionCertificateCL.NonObjectionCertificate(connectionString);
                    IsMailSent = noc.SendMailOnNOCSubmission(rjobj);
                }
                else if (type1 == 3)
                {
                    query = string.Empty;
                    // The approver mail goes out only when no master row of this partner and
                    // quarter still awaits the approver.
                    query = "Select Count(*) from NonObjectionCertificateMaster where ERPCode = ? and IsDistributorReplyNOC = 1 and IsApproverReplyNOC = 0 and NOC_Qtr = ? ";
                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    cmd = new OdbcCommand(query, con1);
                    cmd.Parameters.AddWithValue("ERPCode", strerpcode);
                    cmd.Parameters.AddWithValue("NOCQtr", strNOCQtr ?? string.Empty);
                    cmd.CommandTimeout = 0;
                    int retval = -1;
                    retval = Convert.ToInt32(cmd.ExecuteScalar());
                    if (retval == 0)
                    {
                        ReplyJSON rjobj = new ReplyJSON();
                        rjobj.ERPCode = strerpcode;
                        rjobj.ResponseType = 4;
                        rjobj.LoginId = strLoginId;
                        NonObjectionCertificate noc = new NonObjectionCertificateCL.NonObjectionCertificate(connectionString);
                        IsMailSent = noc.SendMailOnNOCSubmission(rjobj);
                    }
                }

                // Only a mode 1 submission gets the export after a sent mail and the undo after a
                // failed one. A failed mail in modes 2 and 3 leaves the saved replies in place.
                if (IsMailSent)
                {
                    if (type1 == 1)
                    {
                        // The export uses the table read inside the transaction and the header
                        // label texts, which still hold their values although the labels are
                        // hidden.
                        ExportToExcelDistData(Dt, lblNamechannelPartner.Text, lblECC.Text, lblReg.Text, lblNameASM.Text, lblNameBM.Text, lblNameRCm.Text, lblNOC.Text);
                    }
                }
                else if (type1 == 1)
                {
                    // Removes the trailing comma of the collected ids. When the per-row loop did
                    // not run the list is empty, Remove(-1) throws and the catch logs it.
                    strUniqueID = strUniqueID.Remove((strUniqueID.Length - 1));
                    // Undoes the partner's submission outside the committed transaction: the
                    // master rows go back to unanswered with amount 0, and their detail rows are
                    // deleted below.
                    query = "UPDATE NonObjectionCertificateMaster set Amount='0', NOC_SendDateTimeByDistributor=NULL,IsDistributorReplyNOC = 0 WHERE Id in (" + strUniqueID + ") and ERPCode= ?";
                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "If Pending mail xml not created Info - query - " + query);
                    cmd = new OdbcCommand(query, con1);
                    cmd.Parameters.AddWithValue("ERPCode", strerpcode);
                    cmd.ExecuteNonQuery();

                    query = "Delete from NonObjectionCertificateDetails WHERE NOCMasterId in (" + strUniqueID + ") and ERPCode= ? ";
                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "If Pending mail xml not created Info - query - " + query);
                    cmd = new OdbcCommand(query, con1);
                    cmd.Parameters.AddWithValue("ERPCode", strerpcode);
                    cmd.ExecuteNonQuery();

                    // The error text replaces the success text shown earlier.
                    lblErrorNOCStatus.Text = "An error occurred while saving data.";
                    lblErrorNOCStatus.ForeColor = Color.Red;
                }
            }
        }
        catch (Exception ex)
        {
            // Rollback runs only when the failure happened before Commit; after Commit the
            // reference is null.
            if (inscomponent != null)
            {
                exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Goes in rollback section");
                inscomponent.Rollback();
            }
            // The SQL text built last is logged with the error, which points to the step that
            // failed.
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Error in query - query - " + query);



            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }

    /// <summary>
    /// Writes the submitted rows to a file under ManualExcelsheet and opens it in a new browser
    /// window, using Excel automation for xlsx and an HTML table otherwise. The seven texts are the
    /// header label values passed by btnSubmit_Click.
    /// </summary>
    private void ExportToExcelDistData(DataTable dtExportData, string text1, string text2, string text3, string text4, string text5, string text6, string text7)
    {
        Boolean isExcel = false;
        string strFileName = string.Empty;
        string strFilePath = string.Empty;
        string strFileExtension = string.Empty;
        string strDatasetMsg = string.Empty;
        string strFileNameOn = string.Empty;
        string queastring = string.Empty;

        try
        {
            // The criteria line lists only the non-empty header values, each after a comma except
            // the first.
            if (!string.IsNullOrEmpty(text1))
            {
                queastring = queastring + "Name of Channel Partner : " + text1;
            }
            if (!string.IsNullOrEmpty(text2))
            {
                queastring = queastring + ", ECC code : " + text2;
            }
            if (!string.IsNullOrEmpty(text3))
            {
                queastring = queastring + ", Region : " + text3;
            }
            if (!string.IsNullOrEmpty(text4))
            {
                queastring = queastring + ", Name of ASM : " + text4;
            }
            if (!string.IsNullOrEmpty(text5))
            {
                queastring = queastring + ", Name of BM : " + text5;
            }
            if (!string.IsNullOrEmpty(text6))
            {
                queastring = queastring + ", Name of RCM : " + text6;
            }
            if (!string.IsNullOrEmpty(text7))
            {
                queastring = queastring + ", NOC QTR : " + text7;
            }
            // The file name is the partner name, a fixed middle part and the current time
            // formatted as yyyyMMMddhhmmss, with hours in 12-hour form.
            strFileName = text1 + "_NoObjectionCertificate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            strFilePath = strFileName + ".xls";
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            // USEEXCELOBJECT must hold text that Convert.ToBoolean accepts, such as 'true' or
            // 'false'. Any other value throws FormatException, which the OdbcException catch below
            // does not handle, so it reaches the caller.
            OdbcCommand cmd1 = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", con1);
            cmd1.CommandTimeout = 0;
            if (cmd1.ExecuteScalar() != null)
            {
                var efv = cmd1.ExecuteScalar();
                isExcel = Convert.ToBoolean(efv);
                ViewState["IsExcel"] = (efv).ToString();
            }
            con1.Close();
            string CName = "NO OBJECTION CERTIFICATE";
            // The FileExtension setting replaces the default '.xls'. The Excel object path is
            // taken only for 'xlsx' with USEEXCELOBJECT true.
            strFileExtension = genClass.ReturnScaler(connectionString, "select Name from Settings where id='FileExtension'");
            if (!string.IsNullOrEmpty(strFileExtension))
            {
                strFilePath = strFileName + "." + strFileExtension;
            }
            string startpath = Server.MapPath("~/ManualExcelsheet");
            strFileNameOn = Path.Combine(startpath, strFilePath);
            // An existing file of the same name is removed, so the AppendText below starts from an
            // empty file.
            if (File.Exists(strFileNameOn))
            {
                File.Delete(strFileNameOn);
            }

            // Relative URL for the browser, while strFileNameOn is the server path that is written
            // to.
            string strFileNameOn1 = "ManualExcelsheet/" + strFilePath;
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            exp.WriteToLog("Info - NonObjectionCertificateOfDistributor.aspx.cs :btnExport_Click()", "Value of IsExcel = " + isExcel);
            // The company name setting becomes the first title line of the file.
            string sCompanyName = genClass.ReturnScaler(connectionString, "select Name from Settings where id='COMPANYNAME'");

            if (!string.IsNullOrEmpty(strFileExtension) && strFileExtension.ToLower() == "xlsx" && isExcel != false)
            {
                GenerateExcelUsingExcelObject(dtExportData, strFileNameOn, strFileNameOn1,
                   sCompanyName, CName, "", "", queastring, true, true, string.Empty);
            }
            else
            {
                // This is for .xls extension/
                StringWriter sw = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(sw);
                //create excelData using datatable
                strDatasetMsg = ConvertDataTableToHTML(dtExportData, CName, sCompanyName, queastring);
                //Create excelFile and write all data in it
                StreamWriter excelDoc = File.AppendText(strFileNameOn);
                // The HTML table is the whole file body; Excel opens such a file as a worksheet.
                excelDoc.WriteLine(strDatasetMsg);
                excelDoc.Close();
                // This is used to save the created excel as xlsx ( Xcel format) 
                if (isExcel)
                {
                    // With USEEXCELOBJECT true, SaveAsExcel opens the HTML file in Excel and saves
                    // it as a workbook under the same path.
                    SaveAsExcel(strFileNameOn);
                    exp.WriteToLog("Info - NonObjectionCertificateOfDistributor.aspx.cs :btnExcel_Click()", "After Save as excel -" + strFileNameOn);
                }

                //Navigate to client path
                string sScript = "<script language=JavaScript>window.open('" + strFileNameOn1 + "','NOCSummaryReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // The key 'clientScript' is registered once per response, so a second export in
                // the same request opens no second window.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sScript);
                }
            }
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught here; file and conversion errors go to the caller.
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :ExportToExcelDistData()", ex.ToString());
        }
    }

    /// <summary>
    /// Generates an excel using the Microsoft Excel Object
    /// </summary>
    /// <param name="dtExportData">Datatable containing actual data</param>
    /// <param name="filePath">Complete path of the file to be created</param>
    /// <param name="fileName">Name of the file to be created</param>
    /// <param name="CName">Name of the Company</param>
    /// <param name="ReportTitle">Name of the Report.</param>
    /// <param name="Control">Name of the Control parameters</param>
    /// <param name="WC">Name of the Selection criteria parameters</param>
    /// <param name="Criteria">Complete Selection criteria</param>
    /// <param name="isColumnHeader">Should you want ColumnHeaders or not</param>
    /// <param name="isSrno">Should you want SnO or not</param>
    /// <returns>If Excel object generated, then excel will be open on the user screen</returns>
    private void GenerateExcelUsingExcelObject(DataTable dtExportData,
       string filePath, string fileName,
       string CName, string ReportTitle, string Control,
       string WC, string Criteria, bool isColumnHeader,
       bool isSrno, string strDateFormatType)
    {
        // Fills a new single-sheet workbook with the criteria block in rows 1 to 5, the column
        // captions in row 6 and the data from row 7. It saves the workbook to filePath in the
        // finally block and queues a script that opens fileName.
        int iRowCnt = 0;
        int iColCnt = 0;

        int iStartRow = 1;

        iStartRow = 1;
        DataTable dtExport = dtExportData;
        exp.WriteToLog("", "Dataset to Datatable");
        Excel.Application xlApp = null;
        Excel.Workbook xlWorkBook = null;
        Excel.Worksheet xlWorkSheet = null;
        object misValue = System.Reflection.Missing.Value;

        // Excel is started before the try, so a failure to create it or its workbook escapes this
        // method without the cleanup in finally.
        xlApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
        // Alerts are off so that Close can overwrite the file at filePath without a prompt.
        xlApp.DisplayAlerts = false;
        // New workbooks get one sheet, the only one that is filled.
        xlApp.SheetsInNewWorkbook = 1;
        xlWorkBook = xlApp.Workbooks.Add(misValue);
        xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.get_Item(1);


        #region CreateFile

        string newFile = filePath;

        // An existing file is removed first, so the save in finally writes a new one.
        if (File.Exists(newFile))
        {
            File.Delete(newFile);
        }

        string path = fileName;

        try
        {
            fetchExcelCss();
            string rgx = null;
            // Six criteria entries; empty ones are skipped without taking a row, so later entries
            // move up.
            String[] strCriteriaSplt = new string[] {CName, ReportTitle,
            "Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"),Control,WC,Criteria};

            // The arrays are built in memory and each is assigned to its range in a single call,
            // rather than cell by cell.
            string[,] criteriaArray = new string[strCriteriaSplt.Length + 1, 1];
            object[,] DataArray = new object[dtExport.Rows.Count + 1, dtExport.Columns.Count];
            string[,] ColumnHeaderArray = new string[1, dtExport.Columns.Count];
            iRowCnt = 0;
            int iColcount = 0;
            for (int i = 0; i < strCriteriaSplt.Length; i++)
            {
                string strLen = strCriteriaSplt[i];

                if (!string.IsNullOrEmpty(strLen))
                {
                    if (strLen.Length > 2)
                    {
                        // Entries longer than two characters contribute only the text between the
                        // first <b> and the last </b>; an entry without those tags leaves its row
                        // blank but still uses it. Shorter entries are copied as they are.
                        rgx = @"(?<=<b>)(.*)(?=</b>)";
                        foreach (Match match in Regex.Matches(strLen, rgx, RegexOptions.Singleline | RegexOptions.IgnoreCase))
                        {
                            if (match.ToString().Trim() != "")
                                criteriaArray[iRowCnt, iColcount] = match.ToString();
                        }
                        iRowCnt += 1;
                    }
                    else
                    {
                        criteriaArray[iRowCnt, iColcount] = strCriteriaSplt[i];
                        iRowCnt += 1;
                    }
                }
            }

            ColumnHeaderArray = GetColumnNameData(ColumnHeaderArray, dtExport);
            DataArray = GetRowsData(DataArray, dtExport);
            // The criteria go into column A of rows 1 to 6 and are set bold in black.
            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[strCriteriaSplt.Length, 1])).Value2 = criteriaArray;

            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[strCriteriaSplt.Length, 1])).Font.Color = ColorTranslator.ToOle(Color.Black);
            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[strCriteriaSplt.Length, 1])).Font.Bold = true;

            // Rows 1 to 5 are merged across the data's width so the criteria text spans the table.
            xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[1, dtExport.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[2, 1], xlWorkSheet.Cells[2, dtExport.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[3, 1], xlWorkSheet.Cells[3, dtExport.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[4, 1], xlWorkSheet.Cells[4, dtExport.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[5, 1], xlWorkSheet.Cells[5, dtExport.Columns.Count]).Merge(Type.Missing);

            // The captions start in row 6, so the sixth criteria cell written to A6 above is
            // overwritten by the first column caption.
            iStartRow = 6;
            #region Column Header

            xlWorkSheet.get_Range(xlWorkSheet.Cells[iStartRow, 1], xlWorkSheet.Cells[iStartRow, dtExport.Columns.Count]).Value2 = ColumnHeaderArray;
            xlWorkSheet.get_Range(xlWorkSheet.Cells[iStartRow, 1], xlWorkSheet.Cells[iStartRow, dtExport.Columns.Count]).Font.Bold = true;
            xlWorkSheet.get_Range(xlWorkSheet.Cells[iStartRow, 1], xlWorkSheet.Cells[iStartRow, dtExport.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.Orange);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[iStartRow, 1], xlWorkSheet.Cells[iStartRow, dtExport.Columns.Count]).Borders.Color = ColorTranslator.ToOle(Color.Black);

            iStartRow += 1;
            #endregion

            #region Data
            // DataArray has one row more than the data, so the written range ends one empty row
            // below the last data row, while the borders stop at the last data row. With 3 data
            // rows, values go to rows 7 to 10 and borders to rows 7 to 9.
            xlWorkSheet.get_Range(xlWorkSheet.Cells[iStartRow, 1], xlWorkSheet.Cells[dtExport.Rows.Count + iStartRow, dtExport.Columns.Count]).Value2 = DataArray;
            xlWorkSheet.get_Range(xlWorkSheet.Cells[iStartRow, 1], xlWorkSheet.Cells[dtExport.Rows.Count + iStartRow, dtExport.Columns.Count]).EntireColumn.AutoFit();
            xlWorkSheet.get_Range(xlWorkSheet.Cells[iStartRow, 1], xlWorkSheet.Cells[dtExport.Rows.Count + (iStartRow - 1), dtExport.Columns.Count]).Borders.Color = ColorTranslator.ToOle(Color.Black);
            exp.WriteToLog("After Excel Creation", System.DateTime.Now.ToString());
            #endregion
            // Opens the relative file URL in a named browser window once the page loads.
            string sScript = "<script language=JavaScript>window.open('" + fileName + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sScript);
            }
            exp.WriteToLog("", "Excel downloaded successfully");

        }
        catch (Exception ex)
        {
            exp.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally
        {
            // Close(true, newFile) saves the workbook to filePath, so the file exists even when
            // filling the sheet failed part way. The COM objects are released afterwards.
            xlWorkBook.Close(true, newFile, Type.Missing);
            xlApp.Workbooks.Close();
            xlApp.DisplayAlerts = true;
            xlApp.Quit();
            releaseObject(xlApp);
            releaseObject(xlWorkBook);
            releaseObject(xlWorkSheet);
        }
        #endregion
    }

    /// <summary>
    /// Creates an excel object [Microsoft Excel Object] to write data columnwise. 
    /// </summary>
    /// <param name="arrRowValues"> Object array that contains records row wise</param>
    /// <param name="dtData">Datatable that contains actual data</param>
    /// <returns>Returns an object array</returns>
    private object[,] GetRowsData(object[,] arrRowValues, DataTable dtData)
    {
        // Copies each table cell into the array in row and column order, turning numbers into
        // doubles so Excel stores them as numbers. On error it logs and returns null.
        int iRowCnt = 0;
        try
        {
            string strVal = string.Empty;
            foreach (DataRow row in dtData.Rows)
            {
                int iColCnt = 0;
                foreach (DataColumn dc in dtData.Columns)
                {
                    strVal = row[dc].ToString();

                    if (!string.IsNullOrEmpty(strVal))
                    {
                        // Prompt texts saved from unselected dropdowns, and the year 0 of
                        // no-claims rows, become blank cells. The claim type test compares the
                        // value as stored, so only the all-capital prompt is blanked.
                        if ((dc.ColumnName.ToUpper() == "CLAIM MONTH") && (strVal.ToUpper() == "--SELECT CLAIM MONTH--"))
                        {
                            strVal = string.Empty;
                        }

                        if ((dc.ColumnName.ToUpper() == "CLAIM YEAR") && (strVal == "0"))
                        {
                            strVal = string.Empty;
                        }
                        if ((dc.ColumnName.ToUpper() == "CLAIM TYPE") && (strVal == "--SELECT CLAIM TYPE--"))
                        {
                            strVal = string.Empty;
                        }
                    }


                    double outRes;
                    // Numbers with a decimal point are rounded to three places, so 12.34567
                    // becomes 12.346; whole numbers are stored as doubles, so '250' becomes 250.
                    if (!string.IsNullOrEmpty(strVal) && double.TryParse(strVal, out outRes))
                    {
                        if (strVal.Contains("."))
                            arrRowValues[iRowCnt, iColCnt] = Math.Round(Convert.ToDouble(strVal, CultureInfo.CurrentCulture), 3);
                        else
                            arrRowValues[iRowCnt, iColCnt] = Convert.ToDouble(strVal);
                    }
                    else if (strVal.Contains("ZZZZZ:"))
                    {
                        // Values carrying the 'ZZZZZ:' marker are written as text without it, even
                        // when the rest looks numeric.
                        arrRowValues[iRowCnt, iColCnt] = strVal.Replace("ZZZZZ:", "").Trim();
                    }

                    else if (!string.IsNullOrEmpty(strVal))
                    {
                        arrRowValues[iRowCnt, iColCnt] = strVal.Trim();
                    }
                    else
                    {
                        arrRowValues[iRowCnt, iColCnt] = string.Empty;
                    }
                    iColCnt += 1;
                }

                iRowCnt += 1;

            }
            return arrRowValues;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :GetRowsData()", ex.StackTrace.ToString());
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :GetRowsData()", ex.Message.ToString());
            return null;
        }
    }


    /// <summary>
    /// Creates an excel object [Microsoft Excel Object] to write Columnheader names
    /// </summary>
    /// <param name="arrColumnNames"> Object array that contains Column headers</param>
    /// <param name="dtData">Datatable that contains actual data</param>
    /// <returns>Returns an object array</returns>
    private string[,] GetColumnNameData(string[,] arrColumnNames, DataTable dtData)
    {
        // Copies the column names into the single header row; the array must already have one slot
        // per column.
        int iColCnt = 0;
        try
        {
            foreach (Object column in dtData.Columns)
            {
                DataColumn dc = (DataColumn)column;
                arrColumnNames[0, iColCnt] = dtData.Columns[iColCnt].ColumnName;
                iColCnt += 1;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :GetColumnNameData()", ex.StackTrace.ToString());
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :GetColumnNameData()", ex.Message.ToString());
        }
        return arrColumnNames;


    }
    //// This method is used to fetch the EXCEL.CSS content
    private void fetchExcelCss()
    {
        // Reads six style strings from Session and wraps each in double quotes; a missing key
        // gives a pair of empty quotes.
        excelHeader = "\"" + (String)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (String)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (String)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (String)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (String)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (String)HttpContext.Current.Session["excelTable"] + "\"";
    }
    /// <summary>
    /// This method is used to check if the string is numeric
    /// </summary>
    /// <param name="NDays"></param>
    /// <returns></returns>
    private bool IsNumeric(string NDays)
    {
        // True when the text parses as an int or, failing that, as a double under the current
        // culture, so both '7' and '7.5' pass.
        bool result;
        int myInt;
        result = int.TryParse(NDays, out myInt);
        if (!result)
        {
            double myDouble;
            result = double.TryParse(NDays, out myDouble);
        }
        return result;
    }
    /// <summary>
    /// Release the Excel object
    /// </summary>
    /// <param name="exbook">Excelobject</param>
    private void releaseObject(object exbook)
    {
        try
        {
            // Releasing the runtime wrapper lets the Excel process exit once no references remain.
            // Errors are ignored, and GC.Collect runs in every case to finalise leftover wrappers.
            Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception)
        {
        }
        finally
        {
            GC.Collect();
        }
    }

    /// <summary>
    /// Opens the HTML file written by the caller in a separate Excel instance and saves it over
    /// itself in the xlWorkbookNormal format, so the same file name then holds a native workbook.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        try
        {
            Excel.Application excelApp = new Excel.ApplicationClass();
            excelApp.SheetsInNewWorkbook = 1;
            Excel.Workbook excelWorkbook = excelApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            excelApp.DisplayAlerts = false;
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            // DisplayAlerts is off during SaveAs so Excel does not stop on overwrite or format
            // prompts.
            excelWorkbook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal,
                Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange,
                Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing);
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :SaveAsExcel()", " After Excel Saving");
            excelApp.DisplayAlerts = true;
            // Close(true, path) saves once more to the same path before Excel quits.
            excelWorkbook.Close(true, strFilePath, Type.Missing);
            excelApp.Workbooks.Close();


            excelApp.Quit();

            // The workbook and application are released only when no step above throws; the catch
            // only logs.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelWorkbook);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
            excelApp = null;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());

        }

    }

    /// <summary>
    /// Builds the HTML table that serves as the .xls file: title rows for company, report and time,
    /// a criteria row, a header row and one row per data row.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportName, string companyName, string Criteria)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();
        string tblContent = string.Empty;
        string colHeader = string.Empty;
        String criteria = string.Empty;
        Int32 i = 0;
        criteria = Criteria;
        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        strHTMLBuilder.Append("<tr><b>" + companyName + "</b></tr>");
        strHTMLBuilder.Append("<tr><b>" + reportName + "<b></tr>");
        // The generation time comes from the server clock.
        strHTMLBuilder.Append("<tr><b>" + " Generated on " + System.DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss") + "<b></tr>");
        strHTMLBuilder.Append("<tr>" + criteria + " </tr>");


        strHTMLBuilder.Append("<tr>");


        for (Int32 j = i; j < dt.Columns.Count; j++)
        {
            colHeader = dt.Columns[j].ColumnName;
            // Removes a brace part from a column name. The count passed is the closing brace's
            // index plus one, which equals the span only when the name starts with '{':
            // '{1}Amount' loses three characters and becomes 'Amount'.
            if (colHeader.Contains("{") && colHeader.Contains("}"))
            {
                colHeader = colHeader.Remove(colHeader.IndexOf('{'), colHeader.IndexOf('}') + 1);
            }
            strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + colHeader + "</td>");
        }





        strHTMLBuilder.Append("</tr>");

        for (Int32 j = 0; j < dt.Rows.Count; j++)
        {


            strHTMLBuilder.Append("<tr>");

            for (Int32 k = 0; k < dt.Columns.Count; k++)
            {
                tblContent = dt.Rows[j][k].ToString();
                if (!string.IsNullOrEmpty(tblContent))
                {
                    // As in GetRowsData, prompt texts and year 0 become empty cells.
                    if ((dt.Columns[k].ColumnName.ToUpper() == "CLAIM MONTH") && (tblContent.ToUpper() == "--SELECT CLAIM MONTH--"))
                    {
                        tblContent = string.Empty;
                    }

                    if ((dt.Columns[k].ColumnName.ToUpper() == "CLAIM YEAR") && (tblContent == "0"))
                    {
                        tblContent = string.Empty;
                    }
                    if ((dt.Columns[k].ColumnName.ToUpper() == "CLAIM TYPE") && (tblContent == "--SELECT CLAIM TYPE--"))
                    {
                        tblContent = string.Empty;
                    }
                }

                DateTime outRes;
                // A value that parses as a date is written with a trailing space, and 'ZZZZZ:' is
                // removed from marked values.
                if (!string.IsNullOrEmpty(tblContent) && DateTime.TryParse(tblContent.Trim(), out outRes))
                {
                    strHTMLBuilder.Append("<td>" + tblContent + " </td>");
                }
                else if (dt.Rows[j][k].ToString().Contains("ZZZZZ:"))
                {
                    strHTMLBuilder.Append("<td>" + tblContent.Replace("ZZZZZ:", "") + "</td>");


                }
                else
                {
                    strHTMLBuilder.Append("<td>" + tblContent + "</td>");
                }
            }
            strHTMLBuilder.Append("</tr>");
        }

        strHTMLBuilder.Append("</table>");


        return strHTMLBuilder.ToString();


    }
    /// <summary>
    /// Loads the saved detail rows for the given master ids into dtdetails and binds the grid to
    /// them; dgvNoc_RowDataBound1 reads dtdetails by row index during that bind.
    /// </summary>
    private DataTable BindData(string type, string uniqueId)
    {
        string strNocPendingDate = ViewState["strNocPendingDate"].ToString();
        string strerpcode = ViewState["strerpcode"].ToString();
        try
        {
            // Besides the detail columns, the query returns null columns named after tracker
            // fields such as ECC Code and RCM. Unanswered rows show today's date for submission
            // and reply.
            query = "select case when ISNULL(NOC_SendDateTimeByDistributor,'') = '' then Format(GETDATE(),'dd-MMM-yyyy') else Format(NOC_SendDateTimeByDistributor,'dd-MMM-yyyy') end as [Date of NOC Submission] , NonObjectionCertificateDetails.Business as [Business Unit],ClaimStatus as [Claim Status],ClaimMonth as [Claim Month],ClaimYear as [Claim Year],ClaimType as [Claim Type],Party as [Name of the end customer],ClaimAmount as [Amount],DistributorRemarks as [Remarks],ClaimAging as [Claim ageing],QualityOfNOC as [Quality Of NOC] ,Case when IsNull(IsApproverReplyNOC,0) = 0 then Format(GETDATE(),'dd-MMM-yyyy') else Format([DateOfReply],'dd-MMM-yyyy') end as [Date of Reply],CNNO as [CN NO],Format(CNDate,'dd-MMM-yyyy') as[CN Date],ApprovedClaimAmount as [CN amount], DeductionClaimAmount as [Deduction Amount],PendingClaimAmount as Pending,ApproverRemarks as [Remarks by BD],null as ID ,null as [ECC Code] ,null as [BDI JDE Code] ,null as [Name of the RDS], null as [Region],null as [Registered Email Id of CP], null as [Claim Coordinator],null as [sales corrdinator],null as ASM,null as BM,null as RSM, null as NSM,null as RCM, null as [Claim coordinator email id],null as [sales coordinator email id], null as [ASM email id], null as [RSM email id], null as [NSM email id],null as [RCM email id], null as CREATIONDATE,null as LASTEDITEDDATE,null as INSERTEDDATE,null as ISDelete from [dbo].[NonObjectionCertificateDetails] inner join  [dbo].[NonObjectionCertificateMaster] on NonObjectionCertificateDetails.NOCMasterId=NonObjectionCertificateMaster.Id where NOCMasterId in (" + GetSafeIdList(uniqueId) + ") and NonObjectionCertificateDetails.Business= NonObjectionCertificateMaster.Business";
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            // btnSubmit_Click relies on this detail ID order when it pairs grid rows with detail
            // ids.
            query += " order by NonObjectionCertificateDetails.ID";
            OdbcDataAdapter ada = new OdbcDataAdapter(query, con1);
            // Fill appends to dtdetails, so a second BindData call in the same request would
            // double the rows.
            ada.Fill(dtdetails);
            dgvNoc.DataSource = dtdetails;
            dgvNoc.DataBind();
            return dtdetails;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs BindData", ex.ToString());
            return dtdetails;
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Validates the current rows, copies them from the controls into a new table, appends a
    /// placeholder row and rebinds, so typed values survive the rebind.
    /// </summary>
    protected void btnAddnewrow_Click(object sender, EventArgs e)
    {
        try
        {
            // An empty ERPCode skips the business-unit coverage check in ValidateGridView, so rows
            // can be added before every unit is entered.
            bool isValidate = ValidateGridView(string.Empty);
            if (isValidate == true)
            {
                DataTable dtsdss = new DataTable();
                // The same column set is built in dgvNoc_RowDeleting, so the tables of both
                // handlers bind the same way.
                dtsdss.Columns.Add("Date of NOC Submission").DefaultValue = DateTime.Now.ToString("dd-MMM-yyyy");
                dtsdss.Columns.Add("Business unit");
                dtsdss.Columns.Add("Claim status");
                dtsdss.Columns.Add("Claim Month");
                dtsdss.Columns.Add("Claim year");
                dtsdss.Columns.Add("Claim type");
                dtsdss.Columns.Add("Name of the end customer");
                dtsdss.Columns.Add("Amount");
                dtsdss.Columns.Add("Remarks");
                dtsdss.Columns.Add("Claim ageing");
                dtsdss.Columns.Add("Quality of noc");
                dtsdss.Columns.Add("Date of reply");
                dtsdss.Columns.Add("CN No");
                dtsdss.Columns.Add("CN date");
                dtsdss.Columns.Add("CN amount");
                dtsdss.Columns.Add("Deduction amount");
                dtsdss.Columns.Add("Pending");
                dtsdss.Columns.Add("Remarks by BD");

                for (int i = 0; i < dgvNoc.Rows.Count; i++)
                {
                    DataRow dr = dtsdss.NewRow();
                    dr["Date of NOC Submission"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtDateofNOCSubmission")).Text;
                    dr["Business unit"] = ((DropDownList)dgvNoc.Rows[i].FindControl("ddlBusinessvalues")).SelectedItem.Text;
                    dr["Claim status"] = ((DropDownList)dgvNoc.Rows[i].FindControl("ddlClaimStatus")).SelectedItem.Text;
                    // The month is copied by value, that is its number, because RowDataBound
                    // selects the month by value; the other lists are copied by text.
                    dr["Claim month"] = ((DropDownList)dgvNoc.Rows[i].FindControl("ddlClaimMonth")).SelectedValue;
                    dr["Claim year"] = ((DropDownList)dgvNoc.Rows[i].FindControl("ddlClaimyear")).SelectedItem.Text;
                    dr["Claim type"] = ((DropDownList)dgvNoc.Rows[i].FindControl("ddlClaimtype")).SelectedItem.Text;
                    dr["Name of the end customer"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtNameofEndcustomer")).Text;
                    dr["Amount"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtAmount")).Text;
                    dr["Remarks"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtRemarks")).Text;
                    dr["Claim ageing"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtClaimAging")).Text;
                    dr["Quality of noc"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtQualityofNoc")).Text;
                    dr["Date of reply"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtDateOfReply")).Text;
                    dr["CN No"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtCNNo")).Text;
                    dr["CN date"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtCNdate")).Text;
                    dr["CN amount"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtAmountnoc")).Text;
                    dr["Deduction amount"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtDeductionAmount")).Text;
                    dr["Pending"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtPending")).Text;
                    dr["Remarks by BD"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtRemarksReasonfordeduction")).Text;
                    dtsdss.Rows.Add(dr);
                }

                DataRow drnew = dtsdss.NewRow();
                drnew["Date of NOC Submission"] = DateTime.Now.ToString("dd-MMM-yyyy");
                drnew["Business unit"] = "--Select Business--";
                drnew["Claim status"] = "--Select Claim status--";
                drnew["Claim month"] = "--Select Claim month--";
                drnew["Claim year"] = "--Select Claim year--";
                drnew["Claim type"] = "--Select Claim type";
                drnew["Name of the end customer"] = "";
                drnew["Amount"] = "";
                drnew["Remarks"] = "";
                drnew["Claim ageing"] = "";
                drnew["Quality of noc"] = "--Select Quality of noc--";
                drnew["Date of reply"] = "";
                drnew["CN No"] = "";
                drnew["CN date"] = "";
                drnew["CN amount"] = "";
                drnew["Deduction amount"] = "";
                drnew["Pending"] = "";
                drnew["Remarks by BD"] = "";
                dtsdss.Rows.Add(drnew);
                // ViewState['dt'] is replaced before DataBind because RowDataBound reads the
                // selections and the footer total from it.
                ViewState["dt"] = dtsdss;
                dgvNoc.DataSource = dtsdss;
                dgvNoc.DataBind();
                // Rebinding creates new row controls, so the amount handlers are called for each
                // row to recompute every footer total, and the claim cells are enabled or disabled
                // again according to status.
                foreach (GridViewRow gr in dgvNoc.Rows)
                {
                    TextBox txtclaimamount = (TextBox)gr.FindControl("txtAmount");
                    txtAmount_TextChanged(txtclaimamount, EventArgs.Empty);
                    TextBox txtamountnoc = (TextBox)gr.FindControl("txtAmountnoc");
                    txtAmountnoc_TextChanged(txtamountnoc, EventArgs.Empty);
                    TextBox txtDeductionAmt = gr.FindControl("txtDeductionAmount") as TextBox;
                    txtDeductionAmount_TextChanged(txtDeductionAmt, EventArgs.Empty);
                    TextBox txtpending = gr.FindControl("txtPending") as TextBox;
                    txtPending_TextChanged(txtpending, EventArgs.Empty);
                    DropDownList ddlrowclaimstatus = gr.FindControl("ddlClaimStatus") as DropDownList;

                    if (ddlrowclaimstatus.SelectedIndex == 1)
                    {
                        gr.Cells[3].Enabled = true;
                        gr.Cells[4].Enabled = true;
                        gr.Cells[5].Enabled = true;
                        gr.Cells[6].Enabled = true;
                        gr.Cells[7].Enabled = true;
                        gr.Cells[8].Enabled = true;
                        gr.Cells[9].Enabled = true;
                        gr.Cells[10].Enabled = true;
                    }
                    else if (ddlrowclaimstatus.SelectedIndex == 2)
                    {
                        gr.Cells[3].Enabled = false;
                        gr.Cells[4].Enabled = false;
                        gr.Cells[5].Enabled = false;
                        gr.Cells[6].Enabled = false;
                        gr.Cells[7].Enabled = false;
                        gr.Cells[8].Enabled = false;
                        gr.Cells[9].Enabled = false;
                        gr.Cells[10].Enabled = false;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnAddnewrow_Click", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Refuses a claim year that puts the row's month after the NOC quarter, resetting the year to
    /// its prompt.
    /// </summary>
    protected void ddlClaimyear_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The sender is the year list; the month number comes from the month list of the same
            // row.
            DropDownList ddlclaimmonth = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddlclaimmonth.NamingContainer;

            DropDownList ddlclaimyear = (DropDownList)((DropDownList)sender).NamingContainer.FindControl("ddlClaimMonth");
            var strmonth = Convert.ToInt32(ddlclaimyear.SelectedValue);
            var rowQtr = Math.Ceiling((double)strmonth / 3);
            var CurQtr = Math.Ceiling((double)System.DateTime.Now.Month / 3);
            DateTime dtCurdate = System.DateTime.Now;
            string curMonth = dtCurdate.ToString("MMM").ToUpper();
            var CurYear = System.DateTime.Now.Year;

            var curMonth1 = dtCurdate.Month;
            var curYear1 = dtCurdate.ToString("yyyy");
            // This is implemented to fetch the NOC Month and Year

            if (Session["NOCMonthYear"] != null && !string.IsNullOrEmpty(Session["NOCMonthYear"].ToString()))
            {
                strNOCMonthYear = Session["NOCMonthYear"].ToString();
            }
            else
            {
                strNOCMonthYear = getNocMonthYearData();
            }
            curMonth1 = Convert.ToInt32(strNOCMonthYear.Split('-')[0].ToString());
            curYear1 = strNOCMonthYear.Split('-')[1].ToString();
            // A claim later than the NOC quarter is refused. With '9-<Y>-7,8,9', month 10 with
            // year Y fails, since 10 > 9 and Y is not before Y, and month 10 of the previous year
            // passes. The year prompt's value is not a number, so choosing it throws into the
            // catch and no check runs.
            if ((Convert.ToInt32(((DropDownList)sender).SelectedValue) >= Convert.ToInt32(curYear1)) && strmonth > curMonth1)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Claim month is prior to the NOC Quarter');", true);
                ((DropDownList)sender).SelectedIndex = 0;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs ddlClaimyear_SelectedIndexChanged", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// This is implemented to get the NOC Month and Year data
    /// </summary>
    /// <returns></returns>
    private string getNocMonthYearData()
    {
        // Builds the same QtrNo-Year-QtrMonthNo text as GetTrackerData from today's month. When no
        // row matches it returns an empty string, and the callers' Convert.ToInt32 of part 0 then
        // throws into their catch.
        string retStr = string.Empty;
        DateTime dtCurdate = System.DateTime.Now;
        string curMonth = dtCurdate.ToString("MMM").ToUpper();
        var curYear = System.DateTime.Now.Year;

        DataTable dtnoc = GetNOCQuarter();
        try
        {
            if (dtnoc.Rows[0]["Qtr"].ToString().Contains(curMonth))
            {
                retStr = dtnoc.Rows[3]["QtrNo"].ToString() + "-" + curYear + "-" + dtnoc.Rows[3]["QtrMonthNo"].ToString();
            }
            else if (dtnoc.Rows[1]["Qtr"].ToString().Contains(curMonth))
            {
                retStr = dtnoc.Rows[0]["QtrNo"].ToString() + "-" + (curYear - 1) + "-" + dtnoc.Rows[0]["QtrMonthNo"].ToString();
            }
            else if (dtnoc.Rows[2]["Qtr"].ToString().Contains(curMonth))
            {
                retStr = dtnoc.Rows[1]["QtrNo"].ToString() + "-" + curYear + "-" + dtnoc.Rows[1]["QtrMonthNo"].ToString();
            }
            else if (dtnoc.Rows[3]["Qtr"].ToString().Contains(curMonth))
            {
                retStr = dtnoc.Rows[2]["QtrNo"].ToString() + "-" + curYear + "-" + dtnoc.Rows[2]["QtrMonthNo"].ToString();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs getNocMonthYearData()", ex.ToString());
        }

        return retStr;
    }
    /// <summary>
    /// Checks a newly chosen month against the NOC quarter, but only once the row's year is chosen;
    /// until then any month is accepted, and the year handler checks it later.
    /// </summary>
    protected void ddlClaimMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        int rowyear = 0;
        //description: This is implemented to validate the function of selecting pending claim month and year
        strNOCMonthYear = string.Empty;

        try
        {
            DropDownList ddlclaimmonth = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddlclaimmonth.NamingContainer;
            DropDownList ddlclaimyear = (DropDownList)((DropDownList)sender).NamingContainer.FindControl("ddlClaimyear");

            if (ddlclaimyear.SelectedIndex > 0)
            {
                rowyear = Convert.ToInt32(ddlclaimyear.SelectedValue);
                var rowQtr1 = Math.Ceiling((double)rowyear / 3);
                var CurQtr1 = Math.Ceiling((double)System.DateTime.Now.Year / 3);
            }

            DateTime myDate = System.DateTime.Now;
            var curMonth1 = myDate.Month;
            var curYear1 = myDate.ToString("yyyy");

            // This is implemented to fetch the NOC Month and Year
            if (ddlclaimyear.SelectedIndex > 0)
            {
                if (Session["NOCMonthYear"] != null && !string.IsNullOrEmpty(Session["NOCMonthYear"].ToString()))
                {
                    strNOCMonthYear = Session["NOCMonthYear"].ToString();
                }
                else
                {
                    strNOCMonthYear = getNocMonthYearData();
                }
                curMonth1 = Convert.ToInt32(strNOCMonthYear.Split('-')[0].ToString());
                curYear1 = strNOCMonthYear.Split('-')[1].ToString();

                // Same rule as the year handler, seen from the month: with quarter '9-<Y>-...',
                // month 11 with year Y is refused and reset to the prompt.
                if (((Convert.ToInt32(((DropDownList)sender).SelectedValue) > curMonth1)) && (rowyear >= Convert.ToInt32(curYear1)))
                {

                    ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Claim month is prior to the NOC Quarter');", true);
                    ((DropDownList)sender).SelectedIndex = 0;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs ddlClaimMonth_SelectedIndexChanged", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Refuses a business unit that another row already reports as having no pending claims; this
    /// row's own status is not considered.
    /// </summary>
    protected void ddlBusinessvalues_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // This is implemented to validate the function of selecting pending claim month and year
            DropDownList ddlOut = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddlOut.NamingContainer;
            string rowid = ddlOut.SelectedItem.Text;
            //To fetch SelectClaimStatus
            DropDownList ddl1 = row.Cells[1].FindControl("ddlClaimStatus") as DropDownList;//SELECT CLAIM STATUS
            string vals = ddl1.SelectedItem.Text;

            // Only other rows are compared, and only their business and status texts.
            foreach (GridViewRow gr in dgvNoc.Rows)
            {
                if (gr != row)
                {
                    string rb = ((gr.Cells[0].FindControl("ddlBusinessvalues") as DropDownList).SelectedItem.Text);
                    string scs = ((gr.Cells[1].FindControl("ddlClaimStatus") as DropDownList).SelectedItem.Text);
                    if (rb == rowid && scs == "I do not have pending claims")
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('You have already selected I do not have pending claims!');", true);
                        ddlOut.SelectedIndex = -1;
                        // Clearing the selection brings back the prompt, which ValidateGridView
                        // later rejects.
                        return;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs ddlBusinessvalues_SelectedIndexChanged", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Checks the grid before a row is added or the form submitted, stopping at the first invalid
    /// row and showing one alert for the failure found. In mode 1 a non-empty ERPCode also requires
    /// rows for every business unit the partner has in Tracker_10.
    /// </summary>
    protected bool ValidateGridView(string ErpCode)
    {
        string itemCategory = string.Empty;
        string itembung = string.Empty;
        Int32 itemBungIndex = -1;
        String bussioperated = string.Empty;
        Boolean isValid = true;
        Boolean ismoooperatedErr = false;
        Boolean isValiddropdowns = true;
        Int32 strlogintypeId = 0;

        try
        {
            // A missing ViewState['strtype'] makes ToString throw, and the method returns false
            // from its catch.
            if (!string.IsNullOrEmpty(ViewState["strtype"].ToString()))
            {
                strlogintypeId = Convert.ToInt32(ViewState["strtype"]);
            }

            foreach (GridViewRow gr in dgvNoc.Rows)
            {
                var rowEnable = gr.Enabled;
                bool isok = true;
                isValiddropdowns = true;
                itemCategory = ((DropDownList)gr.FindControl("ddlClaimStatus")).SelectedItem.Text;
                itembung = ((DropDownList)gr.FindControl("ddlBusinessvalues")).SelectedItem.Text;
                if (strlogintypeId == 1)
                {
                    itemBungIndex = ((DropDownList)gr.FindControl("ddlBusinessvalues")).SelectedIndex;
                    // A row whose business is still the prompt at index 0 ends validation at once
                    // with the business-unit alert.
                    if (itemBungIndex <= 0)
                    {
                        isok = false;
                        isValid = false;
                        isValiddropdowns = false;
                        break;
                    }
                    bussioperated = bussioperated + itembung + ",";

                    // A row with any disabled cell, such as one set to no pending claims, still
                    // counts for business coverage, but its claim fields are not checked.
                    foreach (TableCell UnitCell in gr.Cells)
                    {
                        if (UnitCell.Enabled == false)
                        {
                            rowEnable = false;
                            break;
                        }
                    }

                    if (rowEnable == false)
                    {
                        continue;
                    }

                    string txtroweclaimmonth = ((DropDownList)gr.FindControl("ddlClaimMonth")).SelectedItem.Text;
                    string txtroweclaimyear = ((DropDownList)gr.FindControl("ddlClaimyear")).SelectedItem.Text;
                    string txtroweclaimtype = ((DropDownList)gr.FindControl("ddlClaimtype")).SelectedItem.Text;
                    string txtroweclaimendcust = ((TextBox)gr.FindControl("txtNameofEndcustomer")).Text;
                    string txtroweclaimamount = ((TextBox)gr.FindControl("txtAmount")).Text;

                    if (!string.IsNullOrEmpty(txtroweclaimendcust))
                    {
                        txtroweclaimendcust = txtroweclaimendcust.Trim();
                    }
                    if (!string.IsNullOrEmpty(txtroweclaimamount))
                    {
                        txtroweclaimamount = txtroweclaimamount.Trim();
                    }
                    // Claim type SRA needs an end customer.
                    if ((txtroweclaimtype == "SRA") && (string.IsNullOrEmpty(txtroweclaimendcust)))
                    { isok = false; }

                    if (string.IsNullOrEmpty(itembung) || string.IsNullOrEmpty(itemCategory) || string.IsNullOrEmpty(txtroweclaimmonth) || string.IsNullOrEmpty(txtroweclaimyear) ||
                        string.IsNullOrEmpty(txtroweclaimtype) || string.IsNullOrEmpty(txtroweclaimamount))
                    {
                        isok = false;
                    }

                    // Prompt texts count as missing values. The comparisons ignore case, so the
                    // year list's '--Select Claim year--' prompt matches too.
                    if (itembung.Equals("--Select Business--", StringComparison.OrdinalIgnoreCase))
                    {
                        isok = false;
                    }
                    if (itemCategory.Equals("--Select Claim status--", StringComparison.OrdinalIgnoreCase))
                    {
                        isok = false;
                    }
                    if (txtroweclaimmonth.Equals("--Select Claim Month--", StringComparison.OrdinalIgnoreCase))
                    {
                        isok = false;
                    }
                    if (txtroweclaimyear.Equals("--Select Claim Year--", StringComparison.OrdinalIgnoreCase))
                    {
                        isok = false;
                    }
                    if (txtroweclaimtype.Equals("--Select Claim Type--", StringComparison.OrdinalIgnoreCase))
                    {
                        isok = false;
                    }
                }
                if (strlogintypeId == 2 || strlogintypeId == 3)
                {
                    // Rows with no pending claims need no CN details.
                    if (itemCategory.Equals("I do not have pending claims"))
                    {
                        continue;
                    }

                    string txtromcnno = ((TextBox)gr.FindControl("txtCNNo")).Text;
                    string txtromcndate = ((TextBox)gr.FindControl("txtCNdate")).Text;
                    string txtromcnamount = ((TextBox)gr.FindControl("txtAmountnoc")).Text;
                    string txtromdeductamount = ((TextBox)gr.FindControl("txtDeductionAmount")).Text;
                    string txtrompendamount = ((TextBox)gr.FindControl("txtPending")).Text;
                    // A CN number needs a CN date, and the CN, deduction and pending amounts must
                    // all be filled in, even if only with 0.
                    if (!string.IsNullOrEmpty(txtromcnno) && string.IsNullOrEmpty(txtromcndate))
                    {
                        isok = false;
                    }
                    if (string.IsNullOrEmpty(txtromcnamount) || string.IsNullOrEmpty(txtromdeductamount) || string.IsNullOrEmpty(txtrompendamount))
                    {
                        isok = false;
                    }
                    string txtromreasondeduct = ((TextBox)gr.FindControl("txtRemarksReasonfordeduction")).Text;
                    if (!string.IsNullOrEmpty(txtromdeductamount) && Convert.ToDouble(txtromdeductamount) > 0 && string.IsNullOrEmpty(txtromreasondeduct))
                    {
                        ismoooperatedErr = true;
                        isok = false;
                    }
                }

                if (isok == false)
                {
                    isValid = false;
                    break;
                }
            }
            // Only one alert is registered. For modes 2 and 3 the remark message comes first, then
            // the business message, then the general one.
            if (isValid == false)
            {
                if (strlogintypeId == 2 || strlogintypeId == 3)
                {
                    if (ismoooperatedErr == true)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Please update remarks column as there is deduction');", true);
                    }
                    else if (!isValiddropdowns)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Please select business unit value');", true);
                    }
                    else { ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Please enter all required fields');", true); }
                }
                else
                {
                    if (!isValiddropdowns)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Please select business unit value');", true);
                    }
                    else { ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Please enter all required fields');", true); }
                }

            }
            else
            {
                lblerror.Text = "";
                if (!string.IsNullOrEmpty(ErpCode) && strlogintypeId == 1)
                {
                    Int32 noofbunit = 0; Int32 noofbunitntr = 0;
                    strNOCQtr = (string)ViewState["strNOCQtr"];
                    query = string.Empty;
                    // Compares the number of distinct business units in Tracker_10 with the
                    // distinct units in the grid, ignoring case. A partner with three units who
                    // entered rows for only two gets the alert, and validation fails.
                    query = "Select Count(Distinct [Business unit]) FROM Tracker_10 WHERE [ECC code] = ? and isnull(IsDelete,0)=0 ";
                    if (con1.State == ConnectionState.Open)
                    {
                        con1.Close();
                    }
                    con1.Open();
                    OdbcCommand cmd = new OdbcCommand(query, con1);
                    cmd.Parameters.AddWithValue("ECCCode", ErpCode);
                    if (cmd.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd.ExecuteScalar().ToString()))
                    {
                        noofbunit = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                    con1.Close();

                    // The trailing comma is removed, then the names are lowercased and
                    // deduplicated before counting.
                    bussioperated = bussioperated.Remove((bussioperated.Length - 1));
                    List<string> elements = bussioperated.ToLower().Split(',').Distinct().ToList();
                    bussioperated = String.Join(",", elements);
                    if (!string.IsNullOrEmpty(bussioperated) && bussioperated != "--Select Business--" && elements.Count > 0)
                    {
                        noofbunitntr = elements.Count;
                    }
                    // A count of 0 on either side skips the comparison.
                    if (noofbunit != 0 && noofbunitntr != 0 && noofbunit != noofbunitntr)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Entries against all operating business unit not submitted');", true);
                        isValid = false;
                    }
                }
            }
            return isValid;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs ValidateGridView()", ex.ToString());
            return false;
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// When the row's status is at index 2, opens its claim cells again and clears its status and
    /// business, so the row can be entered afresh.
    /// </summary>
    protected void dgvNoc_RowEditing(object sender, GridViewEditEventArgs e)
    {
        try
        {
            GridViewRow row = dgvNoc.Rows[e.NewEditIndex];
            DropDownList ddlrowclaimstatus = (DropDownList)row.FindControl("ddlClaimStatus");
            DropDownList ddlrowbusinessvalues = (DropDownList)row.FindControl("ddlBusinessvalues");
            if (ddlrowclaimstatus.SelectedIndex == 2)
            {
                row.Cells[3].Enabled = true;
                row.Cells[4].Enabled = true;
                row.Cells[5].Enabled = true;
                row.Cells[6].Enabled = true;
                row.Cells[7].Enabled = true;
                row.Cells[8].Enabled = true;
                row.Cells[9].Enabled = true;
                row.Cells[10].Enabled = true;
                ddlrowclaimstatus.SelectedIndex = -1;
                ddlrowbusinessvalues.SelectedIndex = -1;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs dgvNoc_RowEditing()", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Rebuilds the rows from the current controls, drops the deleted one and rebinds. When nothing
    /// is left, a single placeholder row is bound so the grid always keeps a row.
    /// </summary>
    protected void dgvNoc_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        try
        {
            DataTable dt1 = new DataTable();
            dt1.Columns.Add("Date of NOC Submission");
            dt1.Columns.Add("Business unit");
            dt1.Columns.Add("Claim status");
            dt1.Columns.Add("Claim Month");
            dt1.Columns.Add("Claim year");
            dt1.Columns.Add("Claim type");
            dt1.Columns.Add("Name of the end customer");
            dt1.Columns.Add("Amount");
            dt1.Columns.Add("Remarks");
            dt1.Columns.Add("Claim ageing");
            dt1.Columns.Add("Quality of noc");
            dt1.Columns.Add("Date of reply");
            dt1.Columns.Add("CN No");
            dt1.Columns.Add("CN date");
            dt1.Columns.Add("CN amount");
            dt1.Columns.Add("Deduction amount");
            dt1.Columns.Add("Pending");
            dt1.Columns.Add("Remarks by BD");

            // Values come from the controls rather than from ViewState['dt'], so unsaved edits in
            // the remaining rows are kept.
            for (int i = 0; i < dgvNoc.Rows.Count; i++)
            {
                DataRow dr = dt1.NewRow();
                dr["Date of NOC Submission"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtDateofNOCSubmission")).Text;
                dr["Business unit"] = ((DropDownList)dgvNoc.Rows[i].FindControl("ddlBusinessvalues")).SelectedItem.Text;
                dr["Claim status"] = ((DropDownList)dgvNoc.Rows[i].FindControl("ddlClaimStatus")).SelectedItem.Text;
                dr["Claim month"] = ((DropDownList)dgvNoc.Rows[i].FindControl("ddlClaimMonth")).SelectedValue;
                dr["Claim year"] = ((DropDownList)dgvNoc.Rows[i].FindControl("ddlClaimyear")).SelectedItem.Text;
                dr["Claim type"] = ((DropDownList)dgvNoc.Rows[i].FindControl("ddlClaimtype")).SelectedItem.Text;
                dr["Name of the end customer"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtNameofEndcustomer")).Text;
                dr["Amount"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtAmount")).Text;
                dr["Remarks"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtRemarks")).Text;
                dr["Claim ageing"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtClaimAging")).Text;
                dr["Quality of noc"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtQualityofNoc")).Text;
                dr["Date of reply"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtDateOfReply")).Text;
                dr["CN No"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtCNNo")).Text;
                dr["CN date"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtCNdate")).Text;
                dr["CN amount"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtAmountnoc")).Text;
                dr["Deduction amount"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtDeductionAmount")).Text;
                dr["Pending"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtPending")).Text;
                dr["Remarks by BD"] = ((TextBox)dgvNoc.Rows[i].FindControl("txtRemarksReasonfordeduction")).Text;
                dt1.Rows.Add(dr);
            }
            // e.RowIndex is the grid row index, which equals the table index because the table was
            // built row by row from the grid.
            dt1.Rows.RemoveAt(e.RowIndex); //here to remove the particular row
            dt1.AcceptChanges();

            if (dt1 != null && dt1.Rows.Count == 0)
            {
                dt1 = new DataTable();
                dt1.Columns.Add("Date of NOC Submission").DefaultValue = DateTime.Now.ToString("dd-MMM-yyyy");
                dt1.Columns.Add("Business unit");
                dt1.Columns.Add("Claim status");
                dt1.Columns.Add("Claim Month");
                dt1.Columns.Add("Claim year");
                dt1.Columns.Add("Claim type");
                dt1.Columns.Add("Name of the end customer");
                dt1.Columns.Add("Amount");
                dt1.Columns.Add("Remarks");
                dt1.Columns.Add("Claim ageing");
                dt1.Columns.Add("Quality of noc");
                dt1.Columns.Add("Date of reply");
                dt1.Columns.Add("CN No");
                dt1.Columns.Add("CN date");
                dt1.Columns.Add("CN amount");
                dt1.Columns.Add("Deduction amount");
                dt1.Columns.Add("Pending");
                dt1.Columns.Add("Remarks by BD");

                DataRow drnew = dt1.NewRow();
                drnew["Date of NOC Submission"] = DateTime.Now.ToString("dd-MMM-yyyy");
                drnew["Business unit"] = "--Select Business--";
                drnew["Claim status"] = "--Select Claim status--";
                drnew["Claim month"] = "--Select Claim month--";
                drnew["Claim year"] = "--Select Claim year--";
                drnew["Claim type"] = "--Select Claim type";
                drnew["Name of the end customer"] = "";
                drnew["Amount"] = "";
                drnew["Remarks"] = "";
                drnew["Claim ageing"] = "";
                drnew["Quality of noc"] = "--Select Quality of noc--";
                drnew["Date of reply"] = "";
                drnew["CN No"] = "";
                drnew["CN date"] = "";
                drnew["CN amount"] = "";
                drnew["Deduction amount"] = "";
                drnew["Pending"] = "";
                drnew["Remarks by BD"] = "";
                dt1.Rows.Add(drnew);
                // ViewState['dt'] is set before DataBind, so in mode 1 RowDataBound selects from
                // it and recomputes the footer total from the remaining amounts.
                ViewState["dt"] = dt1;
                dgvNoc.DataSource = dt1;
                dgvNoc.DataBind();
            }
            else
            {
                ViewState["dt"] = dt1;
                dgvNoc.DataSource = dt1;
                dgvNoc.DataBind();
            }
            // Per-cell enabling is applied again by status after the rebind, and rows at index 2
            // have their claim fields cleared.
            foreach (GridViewRow gr in dgvNoc.Rows)
            {
                DropDownList ddlrowclaimstatus = gr.FindControl("ddlClaimStatus") as DropDownList;
                DropDownList ddlrowclaimmonth = gr.FindControl("ddlClaimMonth") as DropDownList;
                DropDownList ddlrowclaimyear = gr.FindControl("ddlClaimYear") as DropDownList;
                DropDownList ddlrowclaimtype = gr.FindControl("ddlClaimtype") as DropDownList;
                TextBox txtrowendname = gr.FindControl("txtNameofEndcustomer") as TextBox;
                TextBox txtrowerclaimamount = gr.FindControl("txtAmount") as TextBox;
                TextBox txtrowclaimremkarks = gr.FindControl("txtRemarks") as TextBox;

                if (ddlrowclaimstatus.SelectedIndex == 1)
                {
                    gr.Cells[3].Enabled = true;
                    gr.Cells[4].Enabled = true;
                    gr.Cells[5].Enabled = true;
                    gr.Cells[6].Enabled = true;
                    gr.Cells[7].Enabled = true;
                    gr.Cells[8].Enabled = true;
                    gr.Cells[9].Enabled = true;
                    gr.Cells[10].Enabled = true;
                }
                else if (ddlrowclaimstatus.SelectedIndex == 2)
                {
                    gr.Cells[3].Enabled = false;
                    gr.Cells[4].Enabled = false;
                    gr.Cells[5].Enabled = false;
                    gr.Cells[6].Enabled = false;
                    gr.Cells[7].Enabled = false;
                    gr.Cells[8].Enabled = false;
                    gr.Cells[9].Enabled = false;
                    gr.Cells[10].Enabled = false;
                    ddlrowclaimmonth.SelectedIndex = -1;
                    ddlrowclaimyear.SelectedIndex = -1;
                    ddlrowclaimtype.SelectedIndex = -1;
                    txtrowendname.Text = "";
                    txtrowerclaimamount.Text = "";
                    txtrowclaimremkarks.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs dgvNoc_RowDeleting()", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// SEC claims take no end customer, so the box is disabled; any other type, or the prompt,
    /// enables it. A disabled box keeps its text.
    /// </summary>
    protected void ddlClaimtype_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddlclaimmonth = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddlclaimmonth.NamingContainer;
            TextBox enabnopro = (TextBox)((DropDownList)sender).NamingContainer.FindControl("txtNameofEndcustomer");
            if (ddlclaimmonth.SelectedIndex > 0 && ddlclaimmonth.SelectedItem.Text.ToString().ToUpper() == "SEC")
            {
                enabnopro.Enabled = false;
            }
            else
            { enabnopro.Enabled = true; }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs dgvNoc_RowDeleting()", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Either checkbox alone sets the submit button, so the one toggled last decides: unchecking
    /// one disables submit even while the other is checked.
    /// </summary>
    protected void chkWRTInformation_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (chkWRTInformation.Checked == true)
            {
                btnSubmit.Enabled = true;
            }
            else
            {
                btnSubmit.Enabled = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs chkWRTInformation_CheckedChanged()", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Same rule as chkWRTInformation_CheckedChanged, applied to the second checkbox.
    /// </summary>
    protected void chkInformation_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (chkInformation.Checked == true)
            {
                btnSubmit.Enabled = true;
            }
            else
            {
                btnSubmit.Enabled = false;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs chkInformation_CheckedChanged()", ex.ToString());
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }
    /// <summary>
    /// Switches the picker page to mode 3 for the chosen partner. It checks that rows still await
    /// the approver, stores the mode and ERPCode in ViewState, binds the header labels and then the
    /// saved details of all pending master rows.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (ddlDistributor.SelectedIndex > 0)
            {
                strNOCQtr = this.ViewState["strNOCQtr"].ToString();
                strerpcode = ddlDistributor.SelectedValue.ToString();
                // Mode 3 is set in code rather than read from a key, and the pending date stored
                // below is empty because no key was decrypted on this request.
                strtype = "3";
                // Counts this partner's master rows for the quarter that the partner has answered
                // and the approver has not, for the logged-in RCM_ID.
                query = "select count(*) from NonObjectionCertificateMaster where IsDistributorReplyNOC = 1 and NOC_SendDateTimeByDistributor < getdate() and IsApproverReplyNOC = 0 and RCM_ID = ? and ERPCode=? and NOC_Qtr = ?  ";
                con1.Open();
                OdbcCommand cmd1 = new OdbcCommand(query, con1);
                cmd1.Parameters.AddWithValue("RCM_ID", strLoginId);
                cmd1.Parameters.AddWithValue("ERPCode", strerpcode);
                cmd1.Parameters.AddWithValue("NOCQtr", strNOCQtr);
                cmd1.CommandTimeout = 0;
                if (cmd1.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd1.ExecuteScalar().ToString()))
                {
                    IsApproverReplyNOC = cmd1.ExecuteScalar().ToString();
                }
                con1.Close();
                // A count of 0 means the approver has answered everything for this partner, so the
                // form is hidden.
                if (!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 3 && !string.IsNullOrEmpty(IsApproverReplyNOC) && Convert.ToInt32(IsApproverReplyNOC) == 0)
                {
                    lblNameofChannelPartner.Visible = false;
                    lblECCCode.Visible = false;
                    lblRegion.Visible = false;
                    lblNameofBM.Visible = false;
                    lblNameOfRCM.Visible = false;
                    lblNameofASM.Visible = false;
                    lblNOCqtr.Visible = false;
                    btnSubmit.Visible = false;
                    btnClear.Visible = false;
                    btnAddnewrow.Visible = false;
                    lblErrorNOCStatus.Text = "NOC already approved by approver.";
                    return;
                }
                lblNameofChannelPartner.Visible = true;
                lblECCCode.Visible = true;
                lblRegion.Visible = true;
                lblNameofBM.Visible = true;
                lblNameOfRCM.Visible = true;
                lblNameofASM.Visible = true;
                lblNOCqtr.Visible = true;
                btnSubmit.Visible = true;
                btnClear.Visible = true;
                btnAddnewrow.Visible = false;
                // ViewState is written before FetchData because FetchData and RowDataBound read
                // the mode and ERPCode from it.
                ViewState["strtype"] = strtype;
                ViewState["strerpcode"] = strerpcode;
                ViewState["strNocPendingDate"] = strNocPendingDate;
                FetchData(strerpcode);
                GetTrackerData(dt);

                if (Convert.ToInt32(strtype) == 3)
                {
                    // String_Agg joins the pending master ids into one comma list, which BindData
                    // and btnSubmit_Click use as the id list.
                    query = "select String_Agg(Id, ',') as UniqueId from NonObjectionCertificateMaster where IsDistributorReplyNOC = 1 and NOC_SendDateTimeByDistributor < getdate() and IsApproverReplyNOC = 0 and RCM_ID = ? and ERPCode=? and NOC_Qtr = ?  ";
                    con1.Open();
                    cmd1 = new OdbcCommand(query, con1);
                    cmd1.Parameters.AddWithValue("RCM_ID", strLoginId);
                    cmd1.Parameters.AddWithValue("ERPCode", strerpcode);
                    cmd1.Parameters.AddWithValue("NOCQtr", strNOCQtr);
                    cmd1.CommandTimeout = 0;
                    if (cmd1.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd1.ExecuteScalar().ToString()))
                    {
                        strUniqueIds = cmd1.ExecuteScalar().ToString();
                    }
                    con1.Close();
                    ViewState["strUniqueIds"] = strUniqueIds;
                    // BindData replaces the placeholder row bound by FetchData with the saved
                    // details.
                    BindData(strtype, strUniqueIds);
                    ddlDistributor.Visible = false;
                    btnAddnewrow.Visible = false;
                    dgvNoc.Columns[0].Visible = false;
                    dgvNoc.Columns[1].Visible = false;
                    chkWRTInformation.Visible = false;
                    chkInformation.Visible = false;
                    lnkTerms.Enabled = false;
                    lnkTerms.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs page, ddlDistributor_SelectedIndexChanged Event", ex.Message);
        }
    }
    /// <summary>
    /// Exports the mode 4 report table that Page_Load kept in Session, in the same way as
    /// ExportToExcelDistData; without that Session value an empty table is exported.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        DataSet ds = new DataSet();
        DataTable table2 = new DataTable();
        if (Session["dtResponseDataOfDist"] != null)
        {
            table2 = (DataTable)Session["dtResponseDataOfDist"];
            ds.Tables.Add(table2.Copy());
        }
        Session["ErrorLocation"] = "Error in NOCSummaryReport.aspx.cs :btnExport_Click()";
        Session["ErrorPosition"] = "Before Export()";

        Boolean isExcel = false;
        string strFileName = string.Empty;
        string strFilePath = string.Empty;
        string strFileExtension = string.Empty;
        string strDatasetMsg = string.Empty;
        string strFileNameOn = string.Empty;
        string queastring = string.Empty;

        try
        {
            if (!string.IsNullOrEmpty(lblNamechannelPartner.Text))
            {
                queastring = queastring + "Name of Channel Partner : " + lblNamechannelPartner.Text;
            }
            if (!string.IsNullOrEmpty(lblECC.Text))
            {
                queastring = queastring + ", ECC code : " + lblECC.Text;
            }
            if (!string.IsNullOrEmpty(lblReg.Text))
            {
                queastring = queastring + ", Region : " + lblReg.Text;
            }
            if (!string.IsNullOrEmpty(lblNameASM.Text))
            {
                queastring = queastring + ", Name of ASM : " + lblNameASM.Text;
            }
            if (!string.IsNullOrEmpty(lblNameBM.Text))
            {
                queastring = queastring + ", Name of BM : " + lblNameBM.Text;
            }
            if (!string.IsNullOrEmpty(lblNameRCm.Text))
            {
                queastring = queastring + ", Name of RCM : " + lblNameRCm.Text;
            }
            if (!string.IsNullOrEmpty(lblNOC.Text))
            {
                queastring = queastring + ", NOC QTR : " + lblNOC.Text;
            }
            // The file name and criteria come from the header labels, which keep their values
            // across the postback.
            strFileName = lblNamechannelPartner.Text.ToString() + "_NoObjectionCertificate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            strFilePath = strFileName + ".xls";
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            OdbcCommand cmd1 = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", con1);
            cmd1.CommandTimeout = 0;
            if (cmd1.ExecuteScalar() != null)
            {
                var efv = cmd1.ExecuteScalar();
                isExcel = Convert.ToBoolean(efv);
                ViewState["IsExcel"] = (efv).ToString();
            }
            con1.Close();
            string CName = "NO OBJECTION CERTIFICATE";
            strFileExtension = genClass.ReturnScaler(connectionString, "select Name from Settings where id='FileExtension'");
            if (!string.IsNullOrEmpty(strFileExtension))
            {
                strFilePath = strFileName + "." + strFileExtension;
            }
            string startpath = Server.MapPath("~/ManualExcelsheet");
            strFileNameOn = Path.Combine(startpath, strFilePath);
            if (File.Exists(strFileNameOn))
            {
                File.Delete(strFileNameOn);
            }

            string strFileNameOn1 = "ManualExcelsheet/" + strFilePath;
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            exp.WriteToLog("Info - NonObjectionCertificateOfDistributor.aspx.cs :btnExport_Click()", "Value of IsExcel = " + isExcel);
            string sCompanyName = genClass.ReturnScaler(connectionString, "select Name from Settings where id='COMPANYNAME'");

            // Same file path and format choice as in ExportToExcelDistData.
            if (!string.IsNullOrEmpty(strFileExtension) && strFileExtension.ToLower() == "xlsx" && isExcel != false)
            {
                GenerateExcelUsingExcelObject(table2, strFileNameOn, strFileNameOn1,
                   sCompanyName, CName, "", "", queastring, true, true, string.Empty);
            }
            else
            {
                // This is for .xls extension/
                StringWriter sw = new StringWriter();
                HtmlTextWriter hw = new HtmlTextWriter(sw);
                //create excelData using datatable
                strDatasetMsg = ConvertDataTableToHTML(table2, CName, sCompanyName, queastring);
                //Create excelFile and write all data in it
                StreamWriter excelDoc = File.AppendText(strFileNameOn);
                excelDoc.WriteLine(strDatasetMsg);
                excelDoc.Close();
                // This is used to save the created excel as xlsx ( Xcel format) 
                if (isExcel)
                {
                    SaveAsExcel(strFileNameOn);
                    exp.WriteToLog("Info - NonObjectionCertificateOfDistributor.aspx.cs :btnExcel_Click()", "After Save as excel -" + strFileNameOn);
                }

                //Navigate to client path
                string sScript = "<script language=JavaScript>window.open('" + strFileNameOn1 + "','NOCSummaryReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", sScript);
                }
            }
        }
        catch (OdbcException ex)
        {
            // Only OdbcException is caught; file errors and other failures leave the handler.
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :btnExcel_Click()", ex.ToString());
        }
    }
    /// <summary>
    /// This is used to generate HTML table for claims data
    /// </summary>
    /// <param name="dt">Datatable</param>
    /// <returns>Returns an HTML Table containing actual data</returns>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        // Builds the on-page report table for mode 4 with CSS classes for the header and the
        // cells. Numbers are right-aligned and written as they are; all other values are
        // HTML-encoded and left-aligned.
        StringBuilder strHTMLBuilder = new StringBuilder();
        string tblContent = string.Empty;
        string colHeader = string.Empty;

        strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");


        strHTMLBuilder.Append("<tr class=\"TableHeaderOfNOC\">");
        for (Int32 j = 0; j < dt.Columns.Count; j++)
        {
            colHeader = dt.Columns[j].ColumnName;
            if (colHeader.Contains("{") && colHeader.Contains("}"))
            {
                // Uses the same brace removal as ConvertDataTableToHTML.
                colHeader = colHeader.Remove(colHeader.IndexOf('{'), colHeader.IndexOf('}') + 1);
            }

            strHTMLBuilder.Append("<td>" + colHeader + "</td>");
        }
        strHTMLBuilder.Append("</tr>");

        for (Int32 j = 0; j < dt.Rows.Count; j++)
        {


            strHTMLBuilder.Append("<tr  class=\"TableCell\">");

            for (Int32 k = 0; k < dt.Columns.Count; k++)
            {
                tblContent = dt.Rows[j][k].ToString();

                double outRes;
                if (!string.IsNullOrEmpty(tblContent) && double.TryParse(tblContent, out outRes))
                {
                    strHTMLBuilder.Append("<td style=\"text-align:right\">" + tblContent + "</td>");
                }
                else
                {
                    strHTMLBuilder.Append("<td style=\"text-align:left\">" + HttpUtility.HtmlEncode(tblContent) + " </td>");
                }
            }
            strHTMLBuilder.Append("</tr>");
        }

        strHTMLBuilder.Append("</table>");


        return strHTMLBuilder.ToString();


    }
    /// <summary>
    /// Keeps only the numeric ids of a comma separated id list
    /// </summary>
    /// <param name="ids">Comma separated ids</param>
    /// <returns>Comma separated numeric ids</returns>
    private string GetSafeIdList(string ids)
    {
        // A null or empty list gives an empty string, which callers place inside in (), a clause
        // the database rejects.
        if (string.IsNullOrEmpty(ids))
        {
            return string.Empty;
        }
        // ' 12, x,7 ,,' becomes '12,7': entries are trimmed, and any that does not parse as a long
        // is dropped, including empty ones.
        return string.Join(",", ids.Split(',').Select(id => id.Trim()).Where(id => long.TryParse(id, out _)));
    }
}
