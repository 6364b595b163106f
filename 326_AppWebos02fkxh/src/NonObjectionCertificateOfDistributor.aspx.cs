/*
 * Runs a no-objection certificate claim page in four modes chosen by a type decrypted from the Key
 * query string: 1 distributor entry, 2 coordinator review, 3 approver review after picking a
 * distributor when no key is given, 4 report with export. Page_Load checks link age and reply
 * flags and binds the grid from Tracker_10 or NonObjectionCertificateDetails, and row and field
 * handlers keep dropdowns, locked cells and footer totals in step. btnSubmit_Click validates,
 * writes details and master rows in one transaction, then calls SendMailOnNOCSubmission. ViewState
 * and Session carry the mode, ERP code, ids and quarter across postbacks, set on first load or
 * distributor selection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using SolsaVan;
using System.Drawing;
using System.Text;
using System.IO;

using System.Net.Mail;
using System.Web.UI.WebControls;
using System.Web.UI;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.Reflection;
using NonObjectionCertificateCL;
using System.Linq;
public partial class NonObjectionCertificateOfDistributor : System.Web.UI.Page
{
    /// <summary>
    /// Read from the same ConnectionString setting as con1; it is what genClass.FillCombo and the
    /// NonObjectionCertificate constructor receive.
    /// </summary>
    private string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["techConnectionString"]);
    /// <summary>
    /// The one connection every query in this page goes through. Each method opens it when its
    /// State is Closed and closes it in finally, so after any helper call it is usually closed
    /// again; that is why callers such as btnSubmit_Click and ValidateGridView re-check State
    /// before running the next command.
    /// </summary>
    OdbcConnection con1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    Export exp = new Export();
    GenClass genClass = new GenClass();
    /// <summary>
    /// Shared adapter: FetchData and the GetGridData helpers each replace SelectCommand before
    /// calling Fill, so one helper must finish its Fill before the next reuses the adapter.
    /// </summary>
    OdbcDataAdapter da = new OdbcDataAdapter();
    /// <summary>
    /// Tracker rows for one ERP code, built by FetchData with a placeholder row at index 0. A page
    /// instance serves one request, so this table starts empty on every postback and only has rows
    /// once FetchData has run in that request.
    /// </summary>
    System.Data.DataTable dt = new System.Data.DataTable();
    /// <summary>
    /// Quarter lookup built by GetNOCQuarter; GetTrackerData reads its four rows by position, so
    /// their order Q1 to Q4 matters.
    /// </summary>
    DataTable dtNocQTR = new DataTable();
    string strCmd;
    DataTable dtgridtrackerdata = new DataTable();
    DataTable dtgridmonth = new DataTable();
    DataTable dtgridyear = new DataTable();
    DataTable dtgridtype = new DataTable();
    /// <summary>
    /// strerpcode first holds the encrypted Key value and is then overwritten with the ERP code
    /// taken from the decrypted text; strQuerystringvalue holds that decrypted text.
    /// </summary>
    string strerpcode, strQuerystringvalue = string.Empty;
    /// <summary>
    /// strtype is the mode code ("1" to "4") and strNocPendingDate the NOC send date in ddMMMyyyy
    /// form, both taken from the decrypted key; strNocPendingDate stays empty on the approver path
    /// that has no key.
    /// </summary>
    string strtype = string.Empty, strNocPendingDate = string.Empty;
    string query = string.Empty;
    /// <summary>
    /// Details rows loaded by BindData. dgvNoc_RowDataBound1 reads it by grid row index outside
    /// type 1, so it has to be filled before the grid is bound in the same request.
    /// </summary>
    DataTable dtdetails = new DataTable();

    /// <summary>
    /// Scratch amounts used by txtAmountnoc_TextChanged and txtDeductionAmount_TextChanged while
    /// they recompute pending values row by row.
    /// </summary>
    double dblDistAmt, dblApproveAmt, dblDeductionAmt, dblPendingAmt;
    bool isExp;
    /// <summary>
    /// Scalar query results kept as text; Page_Load and ddlDistributor_SelectedIndexChanged convert
    /// them with Convert.ToInt32 and treat 0 as nothing left to answer.
    /// </summary>
    string IsDistributorReplyNOC = string.Empty;
    string IsApproverReplyNOC = string.Empty;

    string strLoginId = string.Empty;
    /// <summary>
    /// Previous-quarter label such as "Mar-Y", computed on first load and copied to
    /// Session["strNOCQtr"] so later postbacks reuse it in every NOC_Qtr filter.
    /// </summary>
    string strNOCQtr = string.Empty;
    /// <summary>
    /// Comma-separated NonObjectionCertificateMaster Ids; they always pass through FormatIdList
    /// before being placed in an IN list.
    /// </summary>
    string strUniqueIds = string.Empty;

    /// <summary>
    /// Copied from Session["NOCMonthYear"] in the form QtrNo-Year-QtrMonthNo, e.g. "3-Y-1,2,3" for
    /// the quarter ending in March of year Y; split on '-' the first part is the quarter's last
    /// month number and the second its year.
    /// </summary>
    string strNOCMonthYear = string.Empty;
    /// <summary>
    /// Raw text of the NOCExpireLinkAge setting, read as "Days,N" by checkLinkExpiry.
    /// </summary>
    string strNOCExpiryLinkAge = string.Empty;

    /// <summary>
    /// Style strings set by fetchExcelCss from Session, each wrapped in double quotes.
    /// </summary>
    string excelHeader = string.Empty;
    string excelTitle = string.Empty;
    string excelTD = string.Empty;
    string excelTotal = string.Empty;
    string excelMainHeader = string.Empty;
    string excelTable = string.Empty;
    public delegate void MyCustomEvent(object sender, EventArgs e);


    /// <summary>
    /// On first load decides the mode and stops early, with a status message and hidden controls,
    /// when the link has expired or the NOC was already handled; on postbacks it only re-arms the
    /// buttons and reads the login id, leaving all other state to ViewState and Session. Any
    /// exception is handed to exp.WriteToLog and the page renders with whatever had been set before
    /// it.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Disables the button in the browser and then posts back by script; disabling alone
            // would stop the browser from sending the click, so the explicit postback reference
            // keeps the server event while blocking a second click. The next two lines do the same
            // for Clear and Add row.
            btnSubmit.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSubmit, "").ToString());
            btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnClear, "").ToString());
            btnAddnewrow.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnAddnewrow, "").ToString());
            // Null when the session holds no login; this value becomes RCM_ID in the approver
            // queries.
            strLoginId = (string)Session["LoginId"];

            if (!IsPostBack)
            {
                // Builds the label of the quarter before today's. DATEPART(QUARTER) minus 1 picks
                // the branch: a date in May is quarter 2, giving 1 and so "Mar-" plus this year; a
                // date in February is quarter 1, giving 0 and so "Dec-" plus last year.
                query = "Select Case when DATEPART(QUARTER, GETDATE()) - 1 = 0 " +
                "then 'Dec-' + cast((DATEPART(year, GETDATE()) - 1) as varchar) " +
                "when DATEPART(QUARTER, GETDATE()) - 1 = 1 " +
                "then 'Mar-' + cast(DATEPART(year, GETDATE()) as varchar) " +
                "when DATEPART(QUARTER, GETDATE()) - 1 = 2 " +
                "then 'Jun-' + cast(DATEPART(year, GETDATE()) as varchar) " +
                "when DATEPART(QUARTER, GETDATE()) - 1 = 3 " +
                "then 'Sep-' + cast(DATEPART(year, GETDATE()) as varchar) ";
                query += "else '0' end";
                con1.Open();
                OdbcCommand cmd = new OdbcCommand(query, con1);
                cmd.CommandTimeout = 0;
                // Each ExecuteScalar call runs the query again; the value is kept only when it is
                // non-null and not empty, otherwise strNOCQtr stays empty.
                if (cmd.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd.ExecuteScalar().ToString()))
                {
                    strNOCQtr = cmd.ExecuteScalar().ToString();
                }
                con1.Close();
                // Stored so the submit, validation and distributor handlers use the quarter
                // computed on first load instead of recomputing it.
                Session["strNOCQtr"] = strNOCQtr;

                // Without a Key the code below falls through to the approver branch, because
                // strtype stays empty.
                if (Request.QueryString["Key"] != null && Request.QueryString["Key"] != string.Empty)
                {
                    strerpcode = Request.QueryString["Key"];
                }

                if (!string.IsNullOrEmpty(strerpcode))
                {
                    // Decrypt returns an empty string on failure; Split then yields no parts,
                    // keyParts[0] throws, and the outer catch logs it with the page left in its
                    // default state.
                    strQuerystringvalue = Decrypt(strerpcode, true);
                    char[] delimiterChars = { '|' };
                    // The decrypted text is pipe-separated: ERP code, type, send date, and for
                    // types 2 to 4 a comma list of master Ids. RemoveEmptyEntries drops empty
                    // segments, so an empty middle segment shifts the later positions.
                    string[] keyParts = strQuerystringvalue.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    strerpcode = keyParts[0].ToString();
                    strtype = keyParts[1].ToString();
                    strNocPendingDate = keyParts[2].ToString();
                    ViewState["strtype"] = strtype;
                    // Only these types carry the fourth part; for type 1 keyParts[3] is never
                    // read.
                    if (strtype == "2" || strtype == "3" || strtype == "4")
                    {
                        strUniqueIds = keyParts[3].ToString();
                    }

                    // Checked before any reply status, so an expired link shows the expiry message
                    // whatever the type.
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
                    // Counts the distinct IsDistributorReplyNOC values among rows still at 0 for
                    // this ERP code, send date and quarter, giving 1 when any business unit is
                    // unanswered and 0 when none is, including when no row matches at all. The
                    // send date is compared as ddMMMyyyy text, so the key's date must use exactly
                    // that form.
                    query = "select Count(Distinct IsDistributorReplyNOC) from NonObjectionCertificateMaster where ERPCode=? and format(NOC_SendDatetime,'ddMMMyyyy')=? and NOC_Qtr = ? and IsDistributorReplyNOC = 0 ";
                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    OdbcCommand cmd1 = new OdbcCommand(query, con1);
                    cmd1.CommandTimeout = 0;
                    // ODBC parameters are positional: the names given to AddWithValue are ignored
                    // and the order must follow the ? markers in the query.
                    cmd1.Parameters.AddWithValue("ERPCode", strerpcode);
                    cmd1.Parameters.AddWithValue("NOC_SendDatetime", strNocPendingDate);
                    cmd1.Parameters.AddWithValue("NOC_Qtr", strNOCQtr);
                    if (cmd1.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd1.ExecuteScalar().ToString()))
                    {
                        IsDistributorReplyNOC = cmd1.ExecuteScalar().ToString();
                    }
                    con1.Close();
                }
                // Type 1 with a count of 0 means every row for this send date already has
                // IsDistributorReplyNOC set, so the distributor only sees "NOC already
                // submitted.".
                if (!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 1)
                {
                    if (!string.IsNullOrEmpty(IsDistributorReplyNOC) && Convert.ToInt32(IsDistributorReplyNOC) == 0)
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
                }
                con1.Close();
                // No key means approver mode: the list holds distributors whose rows carry
                // distributor and coordinator replies but no approver reply, sent before now, for
                // this login's RCM_ID and the current quarter. The login id is placed in the SQL
                // text unquoted, so it has to be a number for the query to run.
                if (string.IsNullOrEmpty(strtype))
                {
                    ddlDistributor.Visible = true;
                    query = "select distinct ERPCode as ID,Distributor as NAME from NonObjectionCertificateMaster where IsDistributorReplyNOC = 1 and IsClaimCoordinatorReplyNOC = 1 and IsApproverReplyNOC = 0 and NOC_SendDateTimeByDistributor < getdate() and RCM_ID = " + strLoginId + " and NOC_Qtr = '" + strNOCQtr + "' order by Distributor";
                    System.Data.DataSet dsData = genClass.FillCombo(connectionString, "NocDist", query);
                    ddlDistributor.DataSource = dsData;
                    ddlDistributor.DataTextField = "NAME";
                    ddlDistributor.DataValueField = "ID";
                    ddlDistributor.DataBind();
                    // Placeholder at index 0; ddlDistributor_SelectedIndexChanged does nothing
                    // while index 0 is selected.
                    ddlDistributor.Items.Insert(0, new ListItem("Select Channel Partner"));

                    // Header labels and form controls stay hidden until a distributor is chosen.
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

                // Type 4 is a report: the grid is hidden and the response table is rendered as
                // HTML into lblReport, and the same table goes to Session for btnExport_Click.
                if (!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 4)
                {
                    dgvNoc.Visible = false;
                    btnExport.Visible = true;
                    ViewState["strtype"] = strtype;
                    ViewState["strerpcode"] = strerpcode;
                    ViewState["strNocPendingDate"] = strNocPendingDate;
                    ViewState["strUniqueIds"] = strUniqueIds;
                    DataTable dtData = GetResponseDataOfDist(strUniqueIds);
                    // The single & evaluates both sides, so a null table would throw here;
                    // GetResponseDataOfDist always returns a table, empty on error, which leads to
                    // "Record not found.".
                    if (dtData != null & dtData.Rows.Count > 0)
                    {
                        Session["dtResponseDataOfDist"] = dtData;
                        string sHTML = ConvertDataTableToHTMLReport(dtData);
                        lblReport.Text = sHTML;
                    }
                    else
                    {
                        lblerror.Text = "Record not found.";
                        lblerror.Visible = true;
                    }
                    // Still run so that the header labels (channel partner, ECC code, region, ASM,
                    // BM, RCM, quarter) are filled for the report and for the export criteria.
                    FetchData(strerpcode);
                    GetTrackerData(dt);
                    btnAddnewrow.Visible = false;
                    dgvNoc.Enabled = false;
                    btnSubmit.Visible = false;
                    btnClear.Visible = false;
                    btnAddnewrow.Visible = false;
                    dgvNoc.Columns[0].Visible = false;
                    dgvNoc.Columns[1].Visible = false;
                    dgvNoc.Columns[12].Visible = false;
                    chkWRTInformation.Visible = false;
                    chkInformation.Visible = false;
                    lnkTerms.Enabled = false;
                    lnkTerms.Text = "";
                }
                // Type 1 is distributor entry: the grid starts with the single placeholder row
                // from FetchData. Both terms checkboxes are unchecked on first load, so Submit
                // starts disabled until one of their CheckedChanged handlers turns it on.
                if (!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 1)
                {
                    ViewState["strtype"] = strtype;
                    ViewState["strerpcode"] = strerpcode;
                    ViewState["strNocPendingDate"] = strNocPendingDate;
                    FetchData(strerpcode);
                    GetTrackerData(dt);
                    if (!chkWRTInformation.Checked && !chkInformation.Checked)
                    {
                        btnSubmit.Enabled = false;
                    }
                    else
                    {
                        btnSubmit.Enabled = true;
                    }
                }

                // Type 2 is the claim coordinator: counts the given master rows the distributor
                // has answered, before now, that still lack a coordinator reply; 0 means all are
                // handled. FormatIdList throws FormatException on a non-numeric id, which the
                // outer catch logs.
                if (!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 2)
                {
                    query = "select count(*) from NonObjectionCertificateMaster where IsDistributorReplyNOC = 1 and NOC_SendDateTimeByDistributor < getdate() and IsClaimCoordinatorReplyNOC = 0 and Id in (" + FormatIdList(strUniqueIds) + ") and ERPCode=? ";
                    con1.Open();
                    OdbcCommand cmd1 = new OdbcCommand(query, con1);
                    cmd1.CommandTimeout = 0;
                    cmd1.Parameters.AddWithValue("ERPCode", strerpcode);
                    if (cmd1.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd1.ExecuteScalar().ToString()))
                    {
                        IsApproverReplyNOC = cmd1.ExecuteScalar().ToString();
                    }
                    con1.Close();

                    if (!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 2)
                    {
                        if (!string.IsNullOrEmpty(IsApproverReplyNOC) && Convert.ToInt32(IsApproverReplyNOC) == 0)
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
                            FetchData(strerpcode);
                            GetTrackerData(dt);
                            // BindData replaces FetchData's placeholder row with the saved details
                            // rows; FetchData still had to run for ViewState["dt"] and for the
                            // header labels.
                            BindData(strtype, strUniqueIds);
                            btnAddnewrow.Visible = false;
                            dgvNoc.Columns[0].Visible = false;
                            dgvNoc.Columns[1].Visible = false;
                        }
                    }
                    // The terms checkboxes belong to the distributor, so they are hidden for the
                    // coordinator in both outcomes.
                    chkWRTInformation.Visible = false;
                    chkInformation.Visible = false;
                    lnkTerms.Enabled = false;
                    lnkTerms.Text = "";
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs Page_Load event", ex.ToString());
        }
        finally
        {

            // Helpers close con1 themselves; this covers an exception thrown while a command in
            // Page_Load held it open.
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
    }

    /// <summary>
    /// Reads NOCExpireLinkAge from settings; only the form "Days,N" is handled and any other text
    /// leaves the link valid. With "Days,7" and a send date 10 days back, TotalDays is about 10,
    /// above 7, so the link has expired. A missing setting leaves the text empty, cs[0] is "" and
    /// the result is false; a parse error is logged and also gives false.
    /// </summary>
    private bool checkLinkExpiry(string strNocPendingDate)
    {
        bool isExp = false;
        try
        {
            string strsettingQuery = "select name from settings where id='NOCExpireLinkAge'";
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            OdbcCommand cmd1 = new OdbcCommand(strsettingQuery, con1);
            cmd1.CommandTimeout = 0;
            if (cmd1.ExecuteScalar() != null)
            {
                strNOCExpiryLinkAge = cmd1.ExecuteScalar().ToString();
            }
            con1.Close();
            string[] cs = strNOCExpiryLinkAge.Split(',');
            int noOfDays = 0;
            if (cs[0] == "Days")
            {
                noOfDays = Convert.ToInt32(cs[1]);
                // ParseExact with the invariant culture needs the exact ddMMMyyyy form with an
                // English month abbreviation; the parsed time is midnight, so the hours elapsed on
                // the current day add a fraction to TotalDays.
                DateTime ParseDateTime = DateTime.ParseExact(strNocPendingDate, "ddMMMyyyy", System.Globalization.CultureInfo.InvariantCulture);
                TimeSpan ts = DateTime.Now - ParseDateTime;
                if (ts.TotalDays > noOfDays)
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
    /// Loads the details of the given master Ids under report column names for type 4. The join
    /// also requires the details Business to equal the master Business, so a details row filed
    /// under another unit's master is left out. Where the distributor has not sent yet, or the
    /// approver has not replied, the date columns show today's date instead. On error it logs and
    /// returns the empty table.
    /// </summary>
    private System.Data.DataTable GetResponseDataOfDist(string strUniqueIds)
    {
        DataTable dtDataTable = new DataTable();
        string Query = string.Empty;
        try
        {
            Query = "select case when ISNULL(NOC_SendDateTimeByDistributor,'') = '' then Format(GETDATE(),'dd-MMM-yyyy') else Format(NOC_SendDateTimeByDistributor,'dd-MMM-yyyy') end as [Date of NOC Submission] , NonObjectionCertificateDetails.Business as [Business Unit],ClaimStatus as [Claim Status],ClaimMonth as [Claim Month],ClaimYear as [Claim Year],ClaimType as [Claim Type],Party as [Name of the end customer],ClaimAmount as [Amount],DistributorRemarks as [Remarks],ClaimAging as [Claim ageing],Case when IsNull(IsApproverReplyNOC,0) = 0 then Format(GETDATE(),'dd-MMM-yyyy') else Format([DateOfReply],'dd-MMM-yyyy') end as [Date of Reply],CNNO as [CN NO],Format(CNDate,'dd-MMM-yyyy') as[CN Date],ApprovedClaimAmount as [CN amount], DeductionClaimAmount as [Deduction Amount],PendingClaimAmount as Pending,ApproverRemarks as [Remarks by BD] from [dbo].[NonObjectionCertificateDetails] inner join  [dbo].[NonObjectionCertificateMaster] on NonObjectionCertificateDetails.NOCMasterId=NonObjectionCertificateMaster.Id where NOCMasterId in (" + FormatIdList(strUniqueIds) + ") and NonObjectionCertificateDetails.Business= NonObjectionCertificateMaster.Business";
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter(Query, con1);
            odbcDataAdapter.Fill(dtDataTable);
            return dtDataTable;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs: GetResponseDataOfDist()", ex.ToString());
            return dtDataTable;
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
    /// Parses each comma-separated id as a long with the invariant culture and joins them back, so
    /// only integers reach the IN lists: " 12, 7,30" becomes "12,7,30". Null or empty input splits
    /// into one empty item and long.Parse throws FormatException, as it does for any non-numeric or
    /// empty item such as one after a trailing comma.
    /// </summary>
    private static string FormatIdList(string ids)
    {
        return string.Join(",", (ids ?? string.Empty).Split(',').Select(s => long.Parse(s.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture)));
    }
    /// <summary>
    /// Base64-decodes the text and decrypts it with Triple DES in ECB mode with PKCS7 padding, then
    /// reads the bytes as UTF-8. With useHashing the key is the 16-byte MD5 digest of the
    /// SecurityKey setting; otherwise the setting's UTF-8 bytes are used as they are and must have
    /// a valid Triple DES key length. Any error is logged under the FetchData label and an empty
    /// string returned.
    /// </summary>
    public string Decrypt(String cipherString, bool useHashing)
    {
        try
        {
            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);

            AppSettingsReader settingsReader = new AppSettingsReader();
            string key = (string)settingsReader.GetValue("SecurityKey", typeof(string));
            if (useHashing)
            {
                System.Security.Cryptography.MD5CryptoServiceProvider hashmd5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                hashmd5.Clear();
            }
            else
                keyArray = System.Text.Encoding.UTF8.GetBytes(key);

            System.Security.Cryptography.TripleDESCryptoServiceProvider tdes = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = System.Security.Cryptography.CipherMode.ECB;
            tdes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

            System.Security.Cryptography.ICryptoTransform cTransform = tdes.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            string decryptedString = System.Text.Encoding.UTF8.GetString(resultArray);
            return decryptedString;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs FetchData", ex.ToString());
            return string.Empty;
        }
    }
    /// <summary>
    /// Loads the non-deleted Tracker_10 rows for the ERP code into dt, puts a placeholder row
    /// first, stores dt in ViewState and Session, and binds the grid to just that placeholder. The
    /// parameter is overwritten from ViewState["strerpcode"], so callers must store the ERP code
    /// there first. Columns are declared before Fill so rows carry the grid's names and defaults;
    /// Fill adds any further tracker columns. Returns dt, partly filled on error.
    /// </summary>
    private System.Data.DataTable FetchData(string strerpcode)
    {
        try
        {
            strerpcode = ViewState["strerpcode"].ToString();
            // Closed and reopened so the command starts on a freshly opened connection whatever
            // state an earlier step left.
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
            da.SelectCommand = cmd;
            da.SelectCommand.CommandTimeout = 0;
            DataColumn Id = dt.Columns.Add("Id", typeof(Int32));
            Id.AutoIncrement = true;
            Id.AutoIncrementSeed = 1;
            Id.AutoIncrementStep = 1;
            dt.Columns.Add("Claim status");
            dt.Columns.Add("Claim Month");
            dt.Columns.Add("Claim Type");
            dt.Columns.Add("Claim Year");
            dt.Columns.Add("Name of the End customer");
            dt.Columns.Add("Amount");
            dt.Columns.Add("Remarks");
            dt.Columns.Add("Claim ageing");
            dt.Columns.Add("Quality of noc");
            // Rows that get no value for this column from the query take today's date as
            // dd-MMM-yyyy text when they are created.
            dt.Columns.Add("Date of reply").DefaultValue = System.DateTime.Now.ToString("dd-MMM-yyyy");
            dt.Columns.Add("CN No");
            dt.Columns.Add("CN date");
            dt.Columns.Add("CN amount");
            dt.Columns.Add("Deduction amount");
            dt.Columns.Add("Pending");
            dt.Columns.Add("Remarks by BD");
            dt.Columns.Add("Date of NOC Submission").DefaultValue = System.DateTime.Now.ToString("dd-MMM-yyyy");
            da.Fill(dt);

            // The placeholder is created after Fill and inserted at index 0, so GetTrackerData
            // reads real data from row 1 and dgvNoc_RowDataBound1 maps grid row 0 to this row.
            // "Business unit" is not declared above, so the query has to supply it or the first
            // assignment throws.
            DataRow row = dt.NewRow();
            dt.Rows.InsertAt(row, 0);
            row["Business unit"] = "--Select Business--";
            row["Claim status"] = "--Select Claim status--";
            row["Claim Month"] = "--Select Claim Month--";
            row["Claim Type"] = "--Select Claim Type--";
            row["Claim Year"] = "--Select Claim Year--";

            //Store DataTable in ViewState and Session Object
            ViewState["dt"] = dt;
            // Kept in both stores: ViewState feeds dgvNoc_RowDataBound1 on later binds, Session
            // holds the same table under "data".
            Session["data"] = dt;
            System.Data.DataTable dtDataSource = new DataTable();
            // Clone copies only the schema; importing row 0 leaves the grid with one blank entry
            // row while dt keeps all tracker rows.
            dtDataSource = dt.Clone();
            dtDataSource.ImportRow(dt.Rows[0]);
            dgvNoc.DataSource = dtDataSource;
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
    /// Fills the header labels from the tracker rows and works out the NOC quarter label plus the
    /// Session keys NOCMonthYear and NOCQtrMonth used by the submit and claim month/year checks. It
    /// needs at least two rows, the placeholder and one tracker row; with fewer, Rows[1] throws,
    /// the error is logged, and neither labels nor Session keys are set.
    /// </summary>
    private void GetTrackerData(System.Data.DataTable dt)
    {
        string ASMLIST = string.Empty;
        string BMLIST = string.Empty;
        string RCMLIST = string.Empty;

        try
        {
            // Row 1 is the first real tracker row; row 0 is FetchData's placeholder.
            lblNamechannelPartner.Text = dt.Rows[1]["Name of the RDS"].ToString();
            lblECC.Text = dt.Rows[1]["Ecc Code"].ToString();
            lblReg.Text = dt.Rows[1]["Region"].ToString();
            lblNocStat.Text = "Pending";
            // Collects the ASM, BM and RCM names of every tracker row, each followed by a comma;
            // the last comma is cut just below.
            for (int i = 1; i < dt.Rows.Count; i++)
            {
                ASMLIST = ASMLIST + dt.Rows[i]["ASM"].ToString() + ",";
                BMLIST = BMLIST + dt.Rows[i]["BM"].ToString() + ",";
                RCMLIST = RCMLIST + dt.Rows[i]["RCM"].ToString() + ",";
            }
            ASMLIST = ASMLIST.Remove(ASMLIST.Length - 1);
            BMLIST = BMLIST.Remove(BMLIST.Length - 1);
            RCMLIST = RCMLIST.Remove(RCMLIST.Length - 1);

            // Lower-cases and then drops duplicates, so "Xa,XA,Yb" becomes "xa,yb"; names keep the
            // order of their first appearance.
            string strings = ASMLIST.ToLower();
            List<string> uniqueStrings = strings.Split(',').Distinct().ToList();
            ASMLIST = string.Join(",", uniqueStrings);
            string stringsBM = BMLIST.ToLower();
            uniqueStrings = stringsBM.Split(',').Distinct().ToList();
            BMLIST = string.Join(",", uniqueStrings);
            string stringsRCm = RCMLIST.ToLower();
            uniqueStrings = stringsRCm.Split(',').Distinct().ToList();
            RCMLIST = string.Join(",", uniqueStrings);

            lblNameASM.Text = ASMLIST;
            lblNameBM.Text = BMLIST;
            lblNameRCm.Text = RCMLIST;

            // Picks the quarter before the current one: the row whose Qtr list holds this month
            // decides, and the row before it is used. In May row 1 (APR,MAY,JUN) matches, so
            // lblNOC is "MAR-Y", NOCMonthYear "3-Y-1,2,3" and NOCQtrMonth "JAN,FEB,MAR". In
            // January row 0 matches and the December row is used with year Y-1.
            DataTable dataTable = GetNOCQuarter();
            var currentDate = DateTime.Now;
            // "MMM" follows the current culture, while the Qtr lists hold English abbreviations; a
            // match needs the culture to produce those same abbreviations.
            var currentMonth = currentDate.ToString("MMM").ToUpper();
            var currentYear = DateTime.Now.Year;

            if (dataTable.Rows[0]["Qtr"].ToString().Contains(currentMonth))
            {
                lblNOC.Text = dataTable.Rows[3]["Name"].ToString() + "-" + (currentYear - 1);
                Session["NOCMonthYear"] = dataTable.Rows[3]["QtrNo"].ToString() + "-" + (currentYear - 1) + "-" + dataTable.Rows[3]["QtrMonthNo"].ToString();
                Session["NOCQtrMonth"] = dataTable.Rows[3]["Qtr"].ToString();
            }
            else if (dataTable.Rows[1]["Qtr"].ToString().Contains(currentMonth))
            {
                lblNOC.Text = dataTable.Rows[0]["Name"].ToString() + "-" + (currentYear);
                Session["NOCMonthYear"] = dataTable.Rows[0]["QtrNo"].ToString() + "-" + (currentYear) + "-" + dataTable.Rows[0]["QtrMonthNo"].ToString();
                Session["NOCQtrMonth"] = dataTable.Rows[0]["Qtr"].ToString();
            }
            else if (dataTable.Rows[2]["Qtr"].ToString().Contains(currentMonth))
            {
                lblNOC.Text = dataTable.Rows[1]["Name"].ToString() + "-" + (currentYear);
                Session["NOCMonthYear"] = dataTable.Rows[1]["QtrNo"].ToString() + "-" + (currentYear) + "-" + dataTable.Rows[1]["QtrMonthNo"].ToString();
                Session["NOCQtrMonth"] = dataTable.Rows[1]["Qtr"].ToString();
            }
            else if (dataTable.Rows[3]["Qtr"].ToString().Contains(currentMonth))
            {
                lblNOC.Text = dataTable.Rows[2]["Name"].ToString() + "-" + (currentYear);
                Session["NOCMonthYear"] = dataTable.Rows[2]["QtrNo"].ToString() + "-" + (currentYear) + "-" + dataTable.Rows[2]["QtrMonthNo"].ToString();
                Session["NOCQtrMonth"] = dataTable.Rows[2]["Qtr"].ToString();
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
    private System.Data.DataTable GetNOCQuarter()
    {
        try
        {
            // Adds columns to the dtNocQTR field; adding an existing column name throws, so this
            // can run only once per page instance.
            dtNocQTR.Columns.Add("Name");
            dtNocQTR.Columns.Add("ID");
            dtNocQTR.Columns.Add("Qtr");
            dtNocQTR.Columns.Add("QtrNo");
            dtNocQTR.Columns.Add("QtrMonthNo");

            // Each row: label, quarter id, month abbreviations, last month number and month
            // numbers; GetTrackerData reads them by row position, Q1 first.
            dtNocQTR.Rows.Add("MAR", "Q1", "JAN,FEB,MAR", "3", "1,2,3");
            dtNocQTR.Rows.Add("JUN", "Q2", "APR,MAY,JUN", "6", "4,5,6");
            dtNocQTR.Rows.Add("SEP", "Q3", "JUL,AUG,SEP", "9", "7,8,9");
            dtNocQTR.Rows.Add("DEC", "Q4", "OCT,NOV,DEC", "12", "10,11,12");
            return dtNocQTR;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs GetNOCQuarter", ex.ToString());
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
    private DataTable GetNOCQuarterFullMonths()
    {
        try
        {
            // Same quarters keyed by their month number lists ("1,2,3" to "10,11,12") with full
            // month names; a new table is built on every call.
            DataTable dtNocQTRFullMonths = new DataTable();
            dtNocQTRFullMonths.Columns.Add("ID");
            dtNocQTRFullMonths.Columns.Add("Name");
            dtNocQTRFullMonths.Rows.Add("1,2,3", "January,February,March");
            dtNocQTRFullMonths.Rows.Add("4,5,6", "April,May,June");
            dtNocQTRFullMonths.Rows.Add("7,8,9", "July,August,September");
            dtNocQTRFullMonths.Rows.Add("10,11,12", "October,November,December");
            return dtNocQTRFullMonths;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs GetNOCQuarter", ex.ToString());
            return dtNocQTR;
        }
    }

    protected void dgvNoc_RowDataBound1(Object sender, GridViewRowEventArgs e)
    {
        try
        {
            Object dataItem = e.Row.DataItem;
            // Read on every row; without a stored type this throws and the exception is logged,
            // leaving the row unfilled.
            string doReply = ViewState["strtype"].ToString();
            DataTable myDt = ViewState["dt"] as DataTable;
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                string datformated = string.Empty;

                TextBox txtRemarks = e.Row.FindControl("txtRemarks") as TextBox;
                TextBox txtRemarksReason = e.Row.FindControl("txtRemarksReasonfordeduction") as TextBox;
                int rowIndex = Convert.ToInt32(txtRemarks.Attributes["RowIndex"]);

                if (Convert.ToInt32(doReply) == 1)
                {
                    // Business units come from Tracker_10 for the current ERP code, with the
                    // placeholder inserted first so the placeholder row of dt can be selected.
                    DropDownList ddlbus = e.Row.FindControl("ddlBusinessvalues") as DropDownList;
                    ddlbus.DataSource = GetGridData();
                    ddlbus.DataTextField = "Business unit";
                    ddlbus.DataValueField = "Business unit";
                    ddlbus.DataBind();
                    ddlbus.Items.Insert(0, new ListItem("--Select Business--"));
                    ddlbus.SelectedValue = myDt.Rows[e.Row.RowIndex]["Business unit"].ToString();

                    DropDownList ddlstatus = e.Row.FindControl("ddlClaimStatus") as DropDownList;
                    ddlstatus.SelectedValue = myDt.Rows[e.Row.RowIndex]["Claim status"].ToString();

                    DropDownList ddltype = e.Row.FindControl("ddlClaimtype") as DropDownList;
                    ddltype.DataSource = GetGridDataType();
                    ddltype.DataTextField = "Claim Type";
                    ddltype.DataValueField = "Claim Type";
                    ddltype.DataBind();
                    ddltype.Items.Insert(0, new ListItem("--Select Claim Type--"));
                    ddltype.SelectedValue = myDt.Rows[e.Row.RowIndex]["Claim Type"].ToString();

                    DropDownList ddlmonth = e.Row.FindControl("ddlClaimMonth") as DropDownList;
                    ddlmonth.DataSource = GetGridDataMonth();
                    ddlmonth.DataTextField = "Claim Month";
                    // Values are month numbers (0 for the placeholder) while the text is the full
                    // month name; the claim month checks and btnAddnewrow_Click work with the
                    // number.
                    ddlmonth.DataValueField = "Month";
                    ddlmonth.DataBind();
                    ddlmonth.SelectedValue = myDt.Rows[e.Row.RowIndex]["Claim Month"].ToString();

                    DropDownList ddlyear = e.Row.FindControl("ddlClaimYear") as DropDownList;
                    ddlyear.DataSource = GetGridDataCurrentYear();
                    ddlyear.DataTextField = "Claim Year";
                    ddlyear.DataValueField = "Claim Year";
                    ddlyear.DataBind();
                    ddlyear.SelectedValue = myDt.Rows[e.Row.RowIndex]["Claim Year"].ToString();
                    
                    TextBox endCustomer = (TextBox)e.Row.FindControl("txtNameofEndcustomer");
                    // Claim type SEC disables the end customer field;
                    // ddlClaimtype_SelectedIndexChanged applies the same rule when the user
                    // changes the type.
                    if (ddltype.SelectedIndex > 0 && ddltype.SelectedItem.Text.ToString().ToUpper() == "SEC")
                    {
                        endCustomer.Enabled = false;
                    }
                    else
                    {
                        endCustomer.Enabled = true;
                    }
                    TextBox claimage = e.Row.FindControl("txtClaimAging") as TextBox;

                    // Claim ageing is set by testing which month list from GetNOCQuarterFullMonths
                    // contains the selected month value as text; the tests run in order and a
                    // later match overwrites an earlier one.
                    string nocFirstqtrmonth = ddlmonth.SelectedValue;
                    DataTable dataTable = GetNOCQuarterFullMonths();
                    string ID1Months = dataTable.Rows[0]["ID"].ToString();
                    string ID2Months = dataTable.Rows[1]["ID"].ToString();
                    string ID3Months = dataTable.Rows[2]["ID"].ToString();
                    string ID4Months = dataTable.Rows[3]["ID"].ToString();
                    if (ID1Months.Contains(nocFirstqtrmonth))
                    {
                        claimage.Text = "Previous Quarter";
                    }
                    if (ID2Months.Contains(nocFirstqtrmonth))
                    {
                        claimage.Text = "Previous Quarter";
                    }
                    if (ID3Months.Contains(nocFirstqtrmonth))
                    {
                        claimage.Text = "Previous Quarter";
                    }
                    if (ID4Months.Contains(nocFirstqtrmonth))
                    {
                        claimage.Text = "Current Quarter";
                    }
                    TextBox txtQualityOfNoc = e.Row.FindControl("txtQualityofNoc") as TextBox;
                    // NOC quality follows the ageing: Previous Quarter gives Bad NOC and Current
                    // Quarter gives Good NOC; btnSubmit_Click works out both again itself before
                    // saving.
                    if (claimage.Text == "Previous Quarter")
                    {
                        txtQualityOfNoc.Text = "Bad NOC";
                    }
                    if (claimage.Text == "Current Quarter")
                    {
                        txtQualityOfNoc.Text = "Good NOC";
                    }

                    ddlbus.Width = Unit.Pixel(150);
                    ddlstatus.Width = Unit.Pixel(200);
                    ddltype.Width = Unit.Pixel(150);
                    ddlmonth.Width = Unit.Pixel(150);
                    ddlyear.Width = Unit.Pixel(150);
                    // Type 1 hides grid columns 11 to 19, leaving the distributor only the entry
                    // columns.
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
                    // Outside type 1 the values come from dtdetails, which BindData fills before
                    // binding; if it is empty, because BindData did not run in this request,
                    // nothing is set for the row.
                    DropDownList ddlbus = e.Row.FindControl("ddlBusinessvalues") as DropDownList;
                    ddlbus.DataSource = GetGridData();
                    ddlbus.DataTextField = "Business unit";
                    ddlbus.DataValueField = "Business unit";
                    ddlbus.DataBind();
                    ddlbus.SelectedValue = dtdetails.Rows[e.Row.RowIndex]["Business unit"].ToString();

                    DropDownList ddlstatus = e.Row.FindControl("ddlClaimStatus") as DropDownList;
                    ddlstatus.SelectedValue = dtdetails.Rows[e.Row.RowIndex]["Claim status"].ToString();

                    DropDownList ddltype = e.Row.FindControl("ddlClaimtype") as DropDownList;
                    ddltype.DataSource = GetGridDataType();
                    ddltype.DataTextField = "Claim Type";
                    ddltype.DataValueField = "Claim Type";
                    ddltype.DataBind();
                    ddltype.Items.Insert(0, new ListItem("--Select Claim Type--"));
                    ddltype.SelectedValue = dtdetails.Rows[e.Row.RowIndex]["Claim Type"].ToString();

                    DropDownList ddlmonth = e.Row.FindControl("ddlClaimMonth") as DropDownList;
                    ddlmonth.DataSource = GetGridDataMonth();
                    ddlmonth.DataTextField = "Claim Month";
                    ddlmonth.DataValueField = "Claim Month";
                    ddlmonth.DataBind();
                    ddlmonth.Items.Insert(0, new ListItem("--Select Claim Month--"));
                    ddlmonth.SelectedValue = dtdetails.Rows[e.Row.RowIndex]["Claim Month"].ToString();

                    DropDownList ddlyear = e.Row.FindControl("ddlClaimYear") as DropDownList;
                    ddlyear.DataSource = GetGridDataCurrentYear();
                    ddlyear.DataTextField = "Claim Year";
                    ddlyear.DataValueField = "Claim Year";
                    ddlyear.DataBind();
                    ddlyear.Items.Insert(0, new ListItem("--Select Claim Year--"));
                    ddlyear.SelectedValue = dtdetails.Rows[e.Row.RowIndex]["Claim Year"].ToString();

                    // Pending is computed by the amount handlers, so its box is not editable.
                    TextBox txtPending = e.Row.FindControl("txtPending") as TextBox;
                    txtPending.Enabled = false;
                    ddlbus.Width = Unit.Pixel(150);
                    ddlstatus.Width = Unit.Pixel(200);
                    ddltype.Width = Unit.Pixel(150);
                    ddlmonth.Width = Unit.Pixel(150);
                    ddlyear.Width = Unit.Pixel(150);
                    // Cells 1 to 13 hold the distributor's entries and the earlier columns, and
                    // are read-only for the coordinator and approver.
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
                    // Status index 2 also locks cells 14 to 19, so such a row takes no CN,
                    // deduction or pending entry.
                    if (ddlstatus.SelectedIndex == 2)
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
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                // Footer totals: type 1 sums Amount over ViewState["dt"], skipping blanks such as
                // the placeholder row; types 2 to 4 sum Amount, CN amount, Deduction amount and
                // Pending over dtdetails, counting DBNull as 0. Non-numeric text in any of these
                // throws and the error is logged.
                Decimal decAmount = 0;
                if (Convert.ToInt32(doReply) == 1)
                {
                    for (int i = 0; i < myDt.Rows.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(myDt.Rows[i]["Amount"].ToString()))
                        {
                            decAmount += Convert.ToDecimal(myDt.Rows[i]["Amount"]);
                        }
                    }
                    Label lblTotalAmount = (Label)e.Row.FindControl("lbltotalAmount");
                    lblTotalAmount.Text = decAmount.ToString();
                }
                if (!string.IsNullOrEmpty(doReply))
                {
                    if (Convert.ToInt32(doReply) == 2 || Convert.ToInt32(doReply) == 3 || Convert.ToInt32(doReply) == 4)
                    {
                        decAmount = 0;
                        for (int i = 0; i < dtdetails.Rows.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(dtdetails.Rows[i]["Amount"].ToString()))
                            {
                                decAmount += Convert.ToDecimal(dtdetails.Rows[i]["Amount"]);
                            }
                        }
                        Label lblTotalAmount = (Label)e.Row.FindControl("lbltotalAmount");
                        lblTotalAmount.Text = decAmount.ToString();
                        decimal decAmountNOC = 0;
                        decimal decDeductionAmount = 0;
                        decimal decTotalPending = 0;
                        for (int i = 0; i < dtdetails.Rows.Count; i++)
                        {
                            if (dtdetails.Rows[i]["CN amount"] != null) { decAmountNOC += dtdetails.Rows[i]["CN amount"] == DBNull.Value ? 0 : Convert.ToDecimal(dtdetails.Rows[i]["CN amount"]); }
                            if (dtdetails.Rows[i]["Deduction amount"] != null) { decDeductionAmount += dtdetails.Rows[i]["Deduction amount"] == DBNull.Value ? 0 : Convert.ToDecimal(dtdetails.Rows[i]["Deduction amount"]); }
                            if (dtdetails.Rows[i]["Pending"] != null) { decTotalPending += dtdetails.Rows[i]["Pending"] == DBNull.Value ? 0 : Convert.ToDecimal(dtdetails.Rows[i]["Pending"]); }
                        }
                        Label lblTotalAmountNoc = (Label)e.Row.FindControl("lbltotalAmountnoc");
                        lblTotalAmountNoc.Text = decAmountNOC.ToString();
                        Label lblTotaldecDeductionAmount = (Label)e.Row.FindControl("lbltotalDeductionAmount");
                        lblTotaldecDeductionAmount.Text = decDeductionAmount.ToString();
                        Label lblTotalPending = (Label)e.Row.FindControl("lbltotalPending");
                        lblTotalPending.Text = decTotalPending.ToString();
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
    /// Returns the distinct business units of the non-deleted Tracker_10 rows for
    /// ViewState["strerpcode"]. The query lists every grid column as null, but ToTable(true,
    /// "Business unit") keeps only the distinct unit column. On error the unfiltered table is
    /// returned.
    /// </summary>
    private System.Data.DataTable GetGridData()
    {
        try
        {
            con1.Open();
            OdbcCommand cmd = new OdbcCommand();
            strCmd = "select DISTINCT [Business unit] ,null as [Claim status],null as [Claim Type] ,null as [Claim Month], null as [Claim Year] ,null as [Name of the End customer], null as [Amount], null as [Remarks],null as [Claim ageing],null as [Quality of noc],null as [Date of reply], null as [CN No],null as [CN date], null as [CN amount], null as [Deduction amount], null as [Pending] ,null as [Remarks by BD] from Tracker_10 where isnull(IsDelete,0)=0 and [ECC code]=?";
            cmd.CommandText = strCmd;
            cmd.Parameters.Add(new OdbcParameter("ECC code", OdbcType.VarChar)).Value = ViewState["strerpcode"];
            cmd.Connection = con1;
            da.SelectCommand = cmd;
            da.SelectCommand.CommandTimeout = 0;
            dtgridtrackerdata = new DataTable();
            da.Fill(dtgridtrackerdata);
            DataView dataView = dtgridtrackerdata.DefaultView;
            // ToTable with distinct set keeps one row per unit, in order of first appearance.
            DataTable distinctCurves = dataView.ToTable(true, "Business unit");
            return distinctCurves;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs GetGridData", ex.ToString());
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
    private System.Data.DataTable GetGridDataType()
    {
        try
        {
            con1.Open();
            OdbcCommand cmd = new OdbcCommand();
            // Same as GetGridData but for the distinct Claim Type values.
            strCmd = "select DISTINCT null as [Business unit] ,null as [Claim status],[Claim Type] ,null as [Claim Month], null as [Claim Year] ,null as [Name of the End customer], null as [Amount], null as [Remarks],null as [Claim ageing],null as [Quality of noc],null as [Date of reply], null as [CN No],null as [CN date], null as [CN amount], null as [Deduction amount], null as [Pending] ,null as [Remarks by BD] from Tracker_10 where isnull(IsDelete,0)=0 and [ECC code]=?";
            cmd.CommandText = strCmd;
            cmd.Parameters.Add(new OdbcParameter("ECC code", OdbcType.VarChar)).Value = ViewState["strerpcode"];
            cmd.Connection = con1;
            da.SelectCommand = cmd;
            da.SelectCommand.CommandTimeout = 0;
            dtgridtype = new DataTable();
            da.Fill(dtgridtype);
            DataView dataView = dtgridtype.DefaultView;
            DataTable distinctCurves = dataView.ToTable(true, "Claim Type");
            return distinctCurves;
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

    private System.Data.DataTable GetGridDataMonth()
    {
        try
        {
            dtgridmonth = new DataTable();
            con1.Open();
            OdbcCommand cmd = new OdbcCommand();
            // Returns the month list: a placeholder with Month 0 united with each distinct
            // FULLMONTHNAME and Month from PDate, ordered by Month so the placeholder comes first.
            // "Claim Month" is declared before Fill, and Fill adds the Month column that the
            // dropdown uses as its value.
            strCmd = "select * from (select '--Select Claim Month--' as [Claim Month], 0 as Month union SELECT DISTINCT FULLMONTHNAME as [Claim Month],Month FROM PDate ) as MonYear order by Month";
            cmd.CommandText = strCmd;
            cmd.Connection = con1;
            da.SelectCommand = cmd;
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
    private System.Data.DataTable GetGridDataCurrentYear()
    {
        try
        {
            dtgridyear = new DataTable();
            con1.Open();
            OdbcCommand cmd = new OdbcCommand();
            cmd = new OdbcCommand();
            // Three rows ordered by the helper column Year: placeholder (0), current year (1) and
            // previous year (2). The year name is text, converted to a number for the subtraction
            // and cast back, so for current year Y the list reads placeholder, Y, Y-1.
            strCmd = "Select * from (select '--Select Claim year--' as [Claim Year] , 0 as Year union SELECT DATENAME (YEAR, GETDATE()) AS [Claim Year],1 as Year union SELECT cast (DATENAME (YEAR, GETDATE())-1 as varchar) AS [Claim Year],2 as year) as ClYear order by Year";
            cmd.CommandText = strCmd;
            cmd.Connection = con1;
            da.SelectCommand = cmd;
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
    protected void ddlClaimStatus_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddlClaimStatus = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddlClaimStatus.NamingContainer;
            DropDownList ddlbusinessvalues = (DropDownList)row.FindControl("ddlBusinessvalues");
            string busvalue = ddlbusinessvalues.SelectedItem.Text;
            // The cell indexes do not limit these lookups: a TableCell is not a naming container,
            // so FindControl searches the whole grid row.
            DropDownList ddlBusiness = (row.Cells[1].FindControl("ddlBusinessvalues")) as DropDownList;
            string status = ddlClaimStatus.SelectedItem.Text;
            DropDownList ddlSt = (row.Cells[2].FindControl("ddlClaimStatus")) as DropDownList;
            DropDownList ddlmonth = (row.Cells[3].FindControl("ddlClaimMonth")) as DropDownList;
            DropDownList ddlyear = (row.Cells[4].FindControl("ddlClaimYear")) as DropDownList;
            DropDownList ddltype = (row.Cells[5].FindControl("ddlClaimtype")) as DropDownList;
            TextBox txtEndc = (row.Cells[6].FindControl("txtNameofEndcustomer")) as TextBox;
            TextBox txtAmount = (row.Cells[7].FindControl("txtAmount")) as TextBox;
            TextBox txtremarks = (row.Cells[8].FindControl("txtRemarks")) as TextBox;

            foreach (GridViewRow gvrow in dgvNoc.Rows)
            {
                // The changed row is skipped so it is only compared with the other rows.
                if (gvrow != row)
                {
                    string arowvalue = ((DropDownList)(gvrow.Cells[0].FindControl("ddlBusinessvalues"))).SelectedItem.Text;
                    string aStatus = ((DropDownList)(gvrow.Cells[1].FindControl("ddlClaimStatus"))).SelectedItem.Text;
                    // Another row of the same unit already claims nothing pending, so this row may
                    // not add a second entry for that unit.
                    if (arowvalue == busvalue && aStatus == "I do not have pending claims")
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Business unit already selected!');", true);
                        // SelectedIndex -1 clears the selection.
                        ddlBusiness.SelectedIndex = -1;
                        ddlClaimStatus.SelectedIndex = -1;
                        return;
                    }
                    else if (arowvalue == busvalue && status == "I do not have pending claims" && aStatus == "I have pending claims")
                    {
                        // This row now claims nothing pending while another row of the unit has
                        // claims: its month, year, type, customer, amount and remarks are cleared.
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Business unit already selected I have pending claims!');", true);
                        ddlBusiness.SelectedIndex = -1;
                        ddlSt.SelectedIndex = -1;
                        ddlmonth.SelectedIndex = -1;
                        ddlyear.SelectedIndex = -1;
                        ddltype.SelectedIndex = -1;
                        txtEndc.Text = "";
                        if (txtAmount.Text == "")
                        {
                            txtAmount.Text = "0";
                        }
                        // Takes this row's amount off the footer total, never below zero: a total
                        // of 500 with an amount of 200 gives 300, an amount of 600 gives 0. A
                        // blank amount counts as 0.
                        double amount = 0;
                        amount = Convert.ToDouble(txtAmount.Text);
                        Label lblTotalAmount = (Label)this.dgvNoc.FooterRow.FindControl("lbltotalAmount");
                        // An empty total with a zero amount is set to "0" so the Convert below can
                        // parse it.
                        if (string.IsNullOrEmpty(lblTotalAmount.Text) && amount == 0)
                        {
                            lblTotalAmount.Text = "0";
                        }
                        if ((Convert.ToDouble(lblTotalAmount.Text) - amount) <= 0)
                        {
                            lblTotalAmount.Text = "0";
                        }
                        else
                        {
                            lblTotalAmount.Text = (Convert.ToDouble(lblTotalAmount.Text) - amount).ToString();
                        }
                        txtAmount.Text = "";
                        txtremarks.Text = "";
                    }
                }
            }

            // Second pass applies each row's status to its cells, including rows this change did
            // not touch.
            foreach (GridViewRow gvrow in dgvNoc.Rows)
            {
                DropDownList ddlStatus = (gvrow.FindControl("ddlClaimStatus") as DropDownList);

                DropDownList BusinessvaluesSel = (DropDownList)gvrow.FindControl("ddlBusinessvalues");

                DropDownList ddlClaimMonth = (gvrow.FindControl("ddlClaimMonth") as DropDownList);
                DropDownList ddlClaimYear = (gvrow.FindControl("ddlClaimYear") as DropDownList);
                DropDownList ddlClaimtype = (gvrow.FindControl("ddlClaimtype") as DropDownList);
                TextBox txtNameofEndcustomer = (gvrow.FindControl("txtNameofEndcustomer") as TextBox);
                TextBox txtAmt = (gvrow.FindControl("txtAmount") as TextBox);
                TextBox txtRmk = (gvrow.FindControl("txtRemarks") as TextBox);
                // Index 1 opens cells 3 to 10 for entry; index 2 locks them, clears month, year,
                // type, customer and remarks, and removes the row's amount from the footer total
                // the same way as above.
                if (ddlStatus.SelectedIndex == 1)
                {
                    gvrow.Cells[3].Enabled = true;
                    gvrow.Cells[4].Enabled = true;
                    gvrow.Cells[5].Enabled = true;
                    gvrow.Cells[6].Enabled = true;
                    gvrow.Cells[7].Enabled = true;
                    gvrow.Cells[8].Enabled = true;
                    gvrow.Cells[9].Enabled = true;
                    gvrow.Cells[10].Enabled = true;
                }
                else if (ddlStatus.SelectedIndex == 2)
                {
                    gvrow.Cells[3].Enabled = false;
                    gvrow.Cells[4].Enabled = false;
                    gvrow.Cells[5].Enabled = false;
                    gvrow.Cells[6].Enabled = false;
                    gvrow.Cells[7].Enabled = false;
                    gvrow.Cells[8].Enabled = false;
                    gvrow.Cells[9].Enabled = false;
                    gvrow.Cells[10].Enabled = false;
                    ddlClaimMonth.SelectedIndex = -1;
                    ddlClaimYear.SelectedIndex = -1;
                    ddlClaimtype.SelectedIndex = -1;
                    txtNameofEndcustomer.Enabled = true;
                    txtNameofEndcustomer.Text = "";
                    txtRmk.Text = "";
                    if (txtAmt.Text == "")
                    {
                        txtAmt.Text = "0";
                    }
                    double amount = 0;
                    amount = Convert.ToDouble(txtAmt.Text);
                    Label lblTotalAmount = (Label)this.dgvNoc.FooterRow.FindControl("lbltotalAmount");
                    if (string.IsNullOrEmpty(lblTotalAmount.Text) && amount == 0)
                    {
                        lblTotalAmount.Text = "0";
                    }
                    if ((Convert.ToDouble(lblTotalAmount.Text) - amount) <= 0)
                    {
                        lblTotalAmount.Text = "0";
                    }
                    else
                    {
                        lblTotalAmount.Text = (Convert.ToDouble(lblTotalAmount.Text) - amount).ToString();
                    }
                    txtAmt.Text = "";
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
    /// Recomputes the footer total from every row's amount and moves focus to the edited row's
    /// remarks. Blank amounts are written back as "0"; a non-numeric amount throws, is logged, and
    /// the total keeps its old text. Rows of 100, blank and 50 give 150.
    /// </summary>
    protected void txtAmount_TextChanged(Object sender, EventArgs e)
    {
        try
        {
            GridViewRow tbCtrl = ((Control)sender).NamingContainer as GridViewRow;
            TextBox remarks = tbCtrl.FindControl("txtRemarks") as TextBox;
            double sum = 0;
            foreach (GridViewRow gvrow in dgvNoc.Rows)
            {
                TextBox txtAmount = (TextBox)gvrow.FindControl("txtAmount");
                if (txtAmount.Text == "")
                {
                    txtAmount.Text = "0";
                }
                double amount = Convert.ToDouble(txtAmount.Text);
                sum = sum + amount;
            }
            Label lblTotalAmount = (Label)this.dgvNoc.FooterRow.FindControl("lbltotalAmount");
            if (lblTotalAmount != null)
            {
                lblTotalAmount.Text = sum.ToString();
            }
            remarks.Focus();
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
    protected void txtAmountnoc_TextChanged(Object sender, EventArgs e)
    {
        string aStatus = string.Empty;
        // The scratch fields are reset once here; the loop below reuses them for each row.
        dblDistAmt = 0; dblApproveAmt = 0; dblDeductionAmt = 0; dblPendingAmt = 0;
        try
        {
            GridViewRow gv = ((Control)sender).NamingContainer as GridViewRow;
            TextBox distAmt = (TextBox)gv.FindControl("txtAmount");
            TextBox AmountNOC = (TextBox)gv.FindControl("txtAmountnoc");
            TextBox txtDeductionAmt = (gv.FindControl("txtDeductionAmount") as TextBox);

            if (!string.IsNullOrEmpty(AmountNOC.Text))
            {
                dblApproveAmt = Convert.ToDouble(AmountNOC.Text);
                dblDistAmt = Convert.ToDouble(distAmt.Text);
            }
            if (!string.IsNullOrEmpty(txtDeductionAmt.Text))
            {
                dblDeductionAmt = Convert.ToDouble(txtDeductionAmt.Text);
            }
            // Example: amount 1000, deduction 100 and CN 950 give 1050, above 1000, so CN is set
            // to 0 and focus stays on it; CN 600 passes and focus moves to the deduction box.
            if (((dblApproveAmt + dblDeductionAmt) < 0) || ((dblApproveAmt + dblDeductionAmt) > dblDistAmt))
            {
                dblApproveAmt = 0;
                AmountNOC.Text = dblApproveAmt.ToString();
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Sum of CN amount and Deduction amount is more than distributor claim amount');", true);
                AmountNOC.Focus();
            }
            else
            {
                txtDeductionAmt.Focus();
            }
            double sum = 0, deductionSum = 0, pendingSum = 0;
            foreach (GridViewRow gvrow in dgvNoc.Rows)
            {
                aStatus = ((DropDownList)(gvrow.FindControl("ddlClaimStatus"))).SelectedItem.Text;
                if (!aStatus.Equals("I do not have pending claims"))
                {
                    AmountNOC = (TextBox)gvrow.FindControl("txtAmountnoc");
                    if (AmountNOC.Text == "")
                    {
                        AmountNOC.Text = "0";
                    }
                    dblApproveAmt = Convert.ToDouble(AmountNOC.Text);
                    sum = sum + Convert.ToDouble(AmountNOC.Text);

                    distAmt = (TextBox)gvrow.FindControl("txtAmount");
                    dblDistAmt = Convert.ToDouble(distAmt.Text);

                    txtDeductionAmt = (gvrow.FindControl("txtDeductionAmount") as TextBox);
                    if (string.IsNullOrEmpty(txtDeductionAmt.Text))
                    {
                        txtDeductionAmt.Text = dblDeductionAmt.ToString();
                    }
                    deductionSum += Convert.ToDouble(txtDeductionAmt.Text);

                    // Pending = amount - (CN + deduction): 1000 - (600 + 100) = 300.
                    dblPendingAmt = dblDistAmt - (dblApproveAmt + Convert.ToDouble(txtDeductionAmt.Text));
                    TextBox txtPending = (gvrow.FindControl("txtPending") as TextBox);
                    txtPending.Text = dblPendingAmt.ToString();
                    pendingSum += dblPendingAmt;
                }
            }
            Label lblTotalAmountnoc = (Label)this.dgvNoc.FooterRow.FindControl("lbltotalAmountnoc");
            if (lblTotalAmountnoc != null)
            {
                lblTotalAmountnoc.Text = sum.ToString();
            }

            Label lblTotalDeductionAmount = (Label)this.dgvNoc.FooterRow.FindControl("lbltotalDeductionAmount");
            if (lblTotalDeductionAmount != null)
            {
                lblTotalDeductionAmount.Text = deductionSum.ToString();
            }

            Label lblTotalPending = (Label)this.dgvNoc.FooterRow.FindControl("lbltotalPending");
            if (lblTotalPending != null)
            {
                lblTotalPending.Text = pendingSum.ToString();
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
    /// Recomputes pending for every row after a deduction change, plus the deduction and pending
    /// totals. A row whose pending would go negative has its deduction reset to 0, taken back out
    /// of the running sum, and an alert shown. Example: amount 1000, CN 800, deduction 300 gives
    /// -100, so the deduction becomes 0 and pending 200. Blank CN and deduction boxes are written
    /// back as "0".
    /// </summary>
    protected void txtDeductionAmount_TextChanged(Object sender, EventArgs e)
    {
        string aStatus = string.Empty;
        try
        {
            GridViewRow currentRow = ((Control)sender).NamingContainer as GridViewRow;
            TextBox pending = (currentRow.FindControl("txtPending") as TextBox);
            // Focus is set first so that a reset further down can move it to the deduction box
            // instead.
            pending.Focus();

            double deductionSum = 0; double pendingSum = 0;
            foreach (GridViewRow gvrow in dgvNoc.Rows)
            {
                // The scratch amounts are cleared per row so a skipped row leaves no values
                // behind.
                dblDistAmt = 0; dblApproveAmt = 0; dblDeductionAmt = 0; dblPendingAmt = 0;
                aStatus = ((DropDownList)(gvrow.FindControl("ddlClaimStatus"))).SelectedItem.Text;
                if (!aStatus.Equals("I do not have pending claims"))
                {
                    TextBox DistAmt = (TextBox)gvrow.FindControl("txtAmount");
                    dblDistAmt = Convert.ToDouble(DistAmt.Text);
                    TextBox AmountNOC = (TextBox)gvrow.FindControl("txtAmountnoc");
                    if (AmountNOC.Text == "")
                    {
                        AmountNOC.Text = "0";
                    }
                    dblApproveAmt = Convert.ToDouble(AmountNOC.Text);
                    TextBox txtDeductionAmt = (TextBox)gvrow.FindControl("txtDeductionAmount");
                    if (txtDeductionAmt.Text == "")
                    {
                        txtDeductionAmt.Text = "0";
                    }
                    deductionSum += Convert.ToDouble(txtDeductionAmt.Text);

                    TextBox txtPending = (gvrow.FindControl("txtPending") as TextBox);
                    dblPendingAmt = dblDistAmt - (dblApproveAmt + Convert.ToDouble(txtDeductionAmt.Text));
                    if (dblPendingAmt < 0)
                    {
                        deductionSum -= Convert.ToDouble(txtDeductionAmt.Text);
                        txtDeductionAmt.Text = "0";
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Sum of CN amount and Deduction amount is more than distributor claim amount');", true);
                        dblPendingAmt = dblDistAmt - (dblApproveAmt + Convert.ToDouble(txtDeductionAmt.Text));
                        txtDeductionAmt.Focus();
                    }
                    txtPending.Text = dblPendingAmt.ToString();
                    pendingSum += dblPendingAmt;
                }
            }

            Label lblTotalDeductionAmount = (Label)this.dgvNoc.FooterRow.FindControl("lbltotalDeductionAmount");
            if (lblTotalDeductionAmount != null)
            {
                lblTotalDeductionAmount.Text = deductionSum.ToString();
            }

            Label lblTotalPending = (Label)this.dgvNoc.FooterRow.FindControl("lbltotalPending");
            if (lblTotalPending != null)
            {
                lblTotalPending.Text = pendingSum.ToString();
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
    /// Sums every row's pending box into the footer, writing "0" into blanks, and moves focus to
    /// the edited row's remarks for deduction.
    /// </summary>
    protected void txtPending_TextChanged(Object sender, EventArgs e)
    {
        try
        {
            GridViewRow gv = ((Control)sender).NamingContainer as GridViewRow;
            TextBox remarksreasonfordecuction = gv.FindControl("txtRemarksReasonfordeduction") as TextBox;
            double sum = 0;
            foreach (GridViewRow gvrow in dgvNoc.Rows)
            {
                TextBox txtPending = (TextBox)gvrow.FindControl("txtPending");
                if (txtPending.Text == "")
                {
                    txtPending.Text = "0";
                }
                sum = sum + (Convert.ToDouble(txtPending.Text));
            }
            Label lblTotalPending = (Label)this.dgvNoc.FooterRow.FindControl("lbltotalPending");
            if (lblTotalPending != null)
            {
                lblTotalPending.Text = sum.ToString();
            }
            remarksreasonfordecuction.Focus();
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
    /// Type 1 reloads the tracker, rebinds the single placeholder row and unchecks both terms
    /// boxes. Type 2 blanks the coordinator's boxes in every row and keeps the distributor's
    /// entries. Other types change nothing.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        try
        {
            string stype = ViewState["strtype"].ToString();
            string strRCMErpCode = ViewState["strerpcode"].ToString();
            if (!string.IsNullOrEmpty(stype) && Convert.ToInt32(stype) == 1)
            {
                GetTrackerData(dt);
                FetchData(strRCMErpCode);
                chkInformation.Checked = false;
                chkWRTInformation.Checked = false;
                lblerror.Text = "";
            }
            if (!string.IsNullOrEmpty(stype) && Convert.ToInt32(stype) == 2)
            {
                foreach (GridViewRow gvrow in dgvNoc.Rows)
                {
                    TextBox ClaimAging = ((TextBox)gvrow.FindControl("txtClaimAging"));
                    ClaimAging.Text = "";

                    TextBox QualityofNoc = ((TextBox)gvrow.FindControl("txtQualityofNoc"));
                    QualityofNoc.Text = "";

                    TextBox txtCNNo = ((TextBox)gvrow.FindControl("txtCNNo"));
                    txtCNNo.Text = "";

                    TextBox txtCNdate = ((TextBox)gvrow.FindControl("txtCNdate"));
                    txtCNdate.Text = "";

                    TextBox txtAmountnoc = ((TextBox)gvrow.FindControl("txtAmountnoc"));
                    txtAmountnoc.Text = "";

                    TextBox txtDeductionAmount = ((TextBox)gvrow.FindControl("txtDeductionAmount"));
                    txtDeductionAmount.Text = "";

                    TextBox txtPending = ((TextBox)gvrow.FindControl("txtPending"));
                    txtPending.Text = "";

                    TextBox txtRemarks = ((TextBox)gvrow.FindControl("txtRemarksReasonfordeduction"));
                    txtRemarks.Text = "";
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
    /// Saves the grid for the current type. After ValidateGridView passes, one transaction covers
    /// the writes: type 1 inserts a details row per grid row and updates each unit's master row
    /// with its total and reply flag; types 2 and 3 update the details rows and the master totals
    /// and reply flags. After commit it calls SendMailOnNOCSubmission; for type 1 a true result
    /// exports the submission and a false one resets the master rows and deletes the new details.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction trans = null;
        bool cnStatus = false;
        string ids = string.Empty;
        // Read before the try, so a missing ViewState or Session value raises out of the handler
        // instead of being logged; the first load or the distributor selection must have set them.
        string strRCMErpCode = ViewState["strerpcode"].ToString();
        string strNocPendingDate = ViewState["strNocPendingDate"].ToString();
        int doReply = Convert.ToInt32(ViewState["strtype"]);
        string business = string.Empty;
        string NOCquarter = string.Empty;
        string qualityofnoc = string.Empty;
        string strNOCQtrMonth = Session["NOCQtrMonth"].ToString();
        DataTable dtMail = new DataTable();
        strNOCQtr = Session["strNOCQtr"].ToString();
        try
        {
            // Progress markers kept in Session for error reporting.
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            con1.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            HttpContext.Current.Session["ErrorPosition"] = "After BeginTransaction";
            // ValidateGridView closes con1 in its finally, so the connection is reopened before
            // the transaction starts.
            bool validate = ValidateGridView(strRCMErpCode);
            GridViewRow row = dgvNoc.FooterRow;
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            if (validate)
            {
                // Every command below while the transaction is open passes trans; ODBC refuses to
                // run a command without it on a connection that has a pending local transaction.
                trans = con1.BeginTransaction();
                if (doReply == 1)
                {
                    strNOCMonthYear = Session["NOCMonthYear"].ToString();
                }
                // This branch only compares claim months with the NOC quarter and sets lblerror;
                // it writes nothing, and the transaction is still committed below. It is taken
                // only when the footer row's RowIndex is 0.
                if (doReply == 1 && row.RowIndex == 0)
                {
                    foreach (GridViewRow gvrow in dgvNoc.Rows)
                    {
                        string astatus = string.Empty;
                        astatus = ((DropDownList)(row.FindControl("ddlClaimStatus"))).SelectedItem.Text;
                        if (!astatus.Equals("I do not have pending claims"))
                        {
                            DropDownList ddlclmyear = (DropDownList)gvrow.FindControl("ddlClaimyear");
                            DropDownList ddlclmmonth = (DropDownList)gvrow.FindControl("ddlClaimMonth");
                            int curryear = Convert.ToInt32(ddlclmyear.SelectedValue);
                            var qotrClaim = Math.Ceiling(curryear / (double)3);
                            var qotrNowis = DateTime.Now.Year;
                            var qotrNowStart = Math.Ceiling(qotrNowis / (double)3);
                            var currentDate = DateTime.Now;
                            var currentQuarterNumber = currentDate.Month;
                            var curryearMth = currentDate.ToString("yyyy");
                            int noc = Convert.ToInt32(strNOCMonthYear.Split('-')[0].ToString());
                            string noc1 = strNOCMonthYear.Split('-')[1].ToString();
                            if (Convert.ToInt32(ddlclmmonth.SelectedValue) > noc && curryear >= Convert.ToInt32(noc1))
                            {
                                lblerror.Text = "Claim month is prior to the NOC Quarter";
                            }
                        }
                    }
                }
                else if (doReply == 1)
                {
                    // Type 1 save: each grid row becomes one details row tied to the master row of
                    // its business unit.
                    foreach (GridViewRow gvrow in dgvNoc.Rows)
                    {
                        DropDownList ddlclmyear = (DropDownList)gvrow.FindControl("ddlClaimyear");
                        DropDownList ddlclmmonth = (DropDownList)gvrow.FindControl("ddlClaimMonth");
                        string year = Convert.ToString(ddlclmyear.SelectedValue);
                        string business1 = ((DropDownList)(gvrow.FindControl("ddlBusinessvalues"))).SelectedItem.Text;
                        business = business + business1 + ",";
                        string status = ((DropDownList)(gvrow.FindControl("ddlClaimStatus"))).SelectedItem.Text;
                        string month = ((DropDownList)(gvrow.FindControl("ddlClaimMonth"))).SelectedItem.Text;
                        string yearnew = ((DropDownList)(gvrow.FindControl("ddlClaimyear"))).SelectedItem.Text;
                        string type = ((DropDownList)(gvrow.FindControl("ddlClaimtype"))).SelectedItem.Text;
                        string eCustomer = ((TextBox)(gvrow.FindControl("txtNameofEndcustomer"))).Text;
                        string amount = ((TextBox)(gvrow.FindControl("txtAmount"))).Text;
                        string remarks = ((TextBox)(gvrow.FindControl("txtRemarks"))).Text;

                        // First three letters of the month name, upper-cased: "February" becomes
                        // "FEB"; the text needs at least three characters.
                        string forSelectedClaimMonth = month.ToUpper();
                        forSelectedClaimMonth = forSelectedClaimMonth.Substring(0, 3);

                        //Checking for Previous Quarter or Current Quarter Start
                        string nocYear = strNOCMonthYear.Split('-')[1].ToString();
                        // Current quarter only when that abbreviation is in NOCQtrMonth and the
                        // claim year equals the NOC year: with "JAN,FEB,MAR" and year Y, February
                        // of Y is Current Quarter and Good NOC, while December of Y-1 or February
                        // of Y-1 is Previous Quarter and Bad NOC.
                        if (strNOCQtrMonth.Contains(forSelectedClaimMonth) && year == nocYear)
                        {
                            NOCquarter = "Current Quarter";
                        }
                        else
                        {
                            NOCquarter = "Previous Quarter";
                        }
                        if (NOCquarter == "Previous Quarter")
                        {
                            qualityofnoc = "Bad NOC";
                        }
                        if (NOCquarter == "Current Quarter")
                        {
                            qualityofnoc = "Good NOC";
                        }
                        //Checking for Previous Quarter or Current Quarter End

                        query = "SELECT ID FROM NonObjectionCertificateMaster WHERE ERPCode=? and format(NOC_SendDatetime,'ddMMMyyyy')=? and Business=? and NOC_Qtr = ?";
                        //  Nocmaster id

                        cmd = new OdbcCommand(query, con1, trans);
                        cmd.Parameters.AddWithValue("ERPCode", strRCMErpCode);
                        cmd.Parameters.AddWithValue("NOC_SendDatetime", strNocPendingDate);
                        cmd.Parameters.AddWithValue("Business", business1);
                        cmd.Parameters.AddWithValue("NOC_Qtr", strNOCQtr);

                        // Master Id for this ERP code, send date, unit and quarter; a missing row
                        // yields null, which Convert.ToInt32 turns into 0.
                        int NOCmasterid = Convert.ToInt32(cmd.ExecuteScalar());

                        // Collected as "12,7," for the reset after a failed mail; the trailing
                        // comma is cut there.
                        ids = ids + NOCmasterid + ",";
                        DropDownList ddlclmstatus = (DropDownList)gvrow.FindControl("ddlClaimStatus");

                        ddlclmstatus.SelectedValue = status;

                        if (string.IsNullOrEmpty(amount))
                        {
                            amount = "0";
                        }
                        // Index 2 rows store claim year 0, an empty party and remarks, and fixed
                        // Current Quarter and Good NOC; the export helpers later blank a claim
                        // year of "0".
                        if (ddlclmstatus.SelectedIndex == 2)
                        {
                            query = "insert into NonObjectionCertificateDetails(NOCMasterId,Business,ClaimStatus,ClaimMonth,ClaimYear,ClaimType,Party,ClaimAmount,DistributorRemarks,ERPCode,ClaimAging,QualityOfNOC) values(?,?,?,?,0,?,'',?,'',?,'Current Quarter','Good NOC')";
                            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - ddlclaimstatus.SelectedIndex == 2, query - " + query);
                            cmd = new OdbcCommand(query, con1, trans);
                            cmd.Parameters.AddWithValue("NOCMasterId", NOCmasterid);
                            cmd.Parameters.AddWithValue("Business", business1);
                            cmd.Parameters.AddWithValue("ClaimStatus", status);
                            cmd.Parameters.AddWithValue("ClaimMonth", month);
                            cmd.Parameters.AddWithValue("ClaimType", type);
                            cmd.Parameters.AddWithValue("ClaimAmount", amount);
                            cmd.Parameters.AddWithValue("ERPCode", strRCMErpCode);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // PendingClaimAmount starts equal to the claim amount; the
                            // coordinator's CN and deduction later reduce it.
                            query = "insert into NonObjectionCertificateDetails(NOCMasterId,Business,ClaimStatus,ClaimMonth,ClaimYear,ClaimType,Party,ClaimAmount,DistributorRemarks,ERPCode,ClaimAging,QualityOfNOC,PendingClaimAmount) values(?,?,?,?,?,?,?,?,?,?,?,?,?)";
                            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query - " + query);
                            cmd = new OdbcCommand(query, con1, trans);
                            cmd.Parameters.AddWithValue("NOCMasterId", NOCmasterid);
                            cmd.Parameters.AddWithValue("Business", business1);
                            cmd.Parameters.AddWithValue("ClaimStatus", status);
                            cmd.Parameters.AddWithValue("ClaimMonth", month);
                            cmd.Parameters.AddWithValue("ClaimYear", yearnew);
                            cmd.Parameters.AddWithValue("ClaimType", type);
                            cmd.Parameters.AddWithValue("Party", eCustomer);
                            cmd.Parameters.AddWithValue("ClaimAmount", amount);
                            cmd.Parameters.AddWithValue("DistributorRemarks", remarks);
                            cmd.Parameters.AddWithValue("ERPCode", strRCMErpCode);
                            cmd.Parameters.AddWithValue("ClaimAging", NOCquarter);
                            cmd.Parameters.AddWithValue("QualityOfNOC", qualityofnoc);
                            cmd.Parameters.AddWithValue("PendingClaimAmount", amount);
                            cmd.ExecuteNonQuery();
                        }

                    }
                    // Per-unit totals for the master rows. Rows A 100, A 50 and B 20 give A 150
                    // and B 20, and every A row in dtAmount is then rewritten to 150.
                    DataTable dtAmount = new DataTable();
                    dtAmount.Columns.Add("Business unit");
                    dtAmount.Columns.Add("Amount");
                    foreach (GridViewRow gvrow in dgvNoc.Rows)
                    {
                        string BusinessValue = ((DropDownList)(gvrow.FindControl("ddlBusinessvalues"))).SelectedValue;
                        string amount = ((TextBox)(gvrow.FindControl("txtAmount"))).Text;
                        DataRow drAmount = dtAmount.NewRow();
                        drAmount["Business unit"] = BusinessValue;
                        drAmount["Amount"] = amount;
                        dtAmount.Rows.Add(drAmount);
                    }
                    // ToTable with distinct set keeps each business unit once, in order of first
                    // appearance.
                    DataView view = new DataView(dtAmount);
                    System.Data.DataTable distinctValues = view.ToTable(true, "Business unit");
                    if (business.Length > 0)
                    {
                        string[] forDistincUniqueBusinessValues = new string[distinctValues.Rows.Count];
                        for (int index = 0; index < distinctValues.Rows.Count; index++)
                        {
                            DataRow dr = distinctValues.Rows[index];
                            string businessunitValue = dr["Business unit"].ToString();
                            forDistincUniqueBusinessValues[index] = businessunitValue;
                        }
                        Dictionary<string, double> dictAmount = new Dictionary<string, double>();
                        double amountValue = 0;
                        foreach (var row1 in dtAmount.Rows)
                        {
                            amountValue = 0;
                            DataRow dr = (DataRow)row1;
                            string value = dr["Business unit"].ToString();
                            if (!string.IsNullOrEmpty(dr["Amount"].ToString()))
                            {
                                amountValue = Convert.ToDouble(dr["Amount"]);
                            }

                            // Check if the response already has an entry
                            if (dictAmount.ContainsKey(value))
                            {
                                // A repeated unit adds to its running total; a new unit starts
                                // with its own amount, blank counting as 0.
                                dictAmount[value] += amountValue;
                            }
                            else
                            {
                                dictAmount.Add(value, amountValue);
                            }
                        }

                        // Write Summation values To Data Table
                        foreach (DataRow innerRow in dtAmount.Rows)
                        {
                            // Replaces each row's own amount with its unit's total; AcceptChanges
                            // then settles these edits in the table.
                            string value = innerRow["Business unit"].ToString();
                            string valueAmount = string.Empty;
                            if (dictAmount.ContainsKey(value))
                            {
                                innerRow["Amount"] = dictAmount[value];
                            }
                        }
                        dtAmount.AcceptChanges();

                        // Runs the update once per grid row of each unit, each time with the same
                        // total, so a unit with two rows is updated twice with 150. It also stamps
                        // NOC_SendDateTimeByDistributor and sets IsDistributorReplyNOC, which
                        // Page_Load checks on the next visit.
                        for (int i = 0; i < forDistincUniqueBusinessValues.Length; i++)
                        {
                            for (int j = 0; j < dtAmount.Rows.Count; j++)
                            {
                                if (dtAmount.Rows[j]["Business unit"].ToString() == forDistincUniqueBusinessValues[i])
                                {
                                    query = "UPDATE NonObjectionCertificateMaster set Amount=?, NOC_SendDateTimeByDistributor=GETDATE(),IsDistributorReplyNOC = 1 WHERE ERPCode= ? and format(NOC_SendDatetime,'ddMMMyyyy')=? and Business=? and NOC_Qtr = ? ";
                                    exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query - " + query);
                                    cmd = new OdbcCommand(query, con1, trans);
                                    cmd.Parameters.AddWithValue("Amount", dtAmount.Rows[j]["Amount"]);
                                    cmd.Parameters.AddWithValue("ERPCode", strRCMErpCode);
                                    cmd.Parameters.AddWithValue("NOC_SendDatetime", strNocPendingDate);
                                    cmd.Parameters.AddWithValue("Business", forDistincUniqueBusinessValues[i]);
                                    cmd.Parameters.AddWithValue("NOC_Qtr", strNOCQtr);
                                    cmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    // After a successful save the whole entry form is hidden and only the status
                    // message remains.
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
                    // Reads the saved rows for this ERP code, send date and quarter back inside
                    // the transaction, for the Excel export after a successful mail.
                    query = "select  Format(ncm.NOC_SendDateTimeByDistributor,'dd-MMM-yyyy') as [Date of NOC submission], ncd.Business as [Business unit], ncd.ClaimStatus as [Claim Status],ncd.ClaimMonth as [Claim month],ncd.ClaimYear as [Claim year],ncd.ClaimType as [Claim type],ncd.Party as [Name of end customer],ncd.ClaimAmount as [Amount],ncd.DistributorRemarks as [Remarks] from NonObjectionCertificateMaster ncm,NonObjectionCertificateDetails ncd where ncm.Id = ncd.NOCMasterId and ncm.ERPCode=? and format(NOC_SendDatetime,'ddMMMyyyy')=? and NOC_Qtr = ?";
                    dtMail = new DataTable();
                    cmd = new OdbcCommand(query, con1, trans);
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("ERPCode", strRCMErpCode);
                    cmd.Parameters.AddWithValue("NOC_SendDatetime", strNocPendingDate);
                    cmd.Parameters.AddWithValue("NOC_Qtr", strNOCQtr);
                    OdbcDataAdapter odbcda = new OdbcDataAdapter(cmd);
                    odbcda.Fill(dtMail);
                }
                else
                {
                    // Types 2 and 3: details Ids in Id order are paired with grid rows by
                    // position, which holds because BindData binds the grid in the same details Id
                    // order. If there are fewer Ids than rows, later rows reuse the last Id.
                    strUniqueIds = ViewState["strUniqueIds"].ToString();
                    int aID = 0;
                    int i = 0;
                    query = "SELECT ID FROM NonObjectionCertificateDetails WHERE NOCMasterID in (" + FormatIdList(strUniqueIds) + ") ORDER BY ID ";
                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    cmd = new OdbcCommand(query, con1, trans);
                    OdbcDataAdapter NOCData = new OdbcDataAdapter(cmd);
                    DataTable dtNOCData = new DataTable();
                    NOCData.Fill(dtNOCData);

                    foreach (GridViewRow gvrow in dgvNoc.Rows)
                    {
                        if (i < dtNOCData.Rows.Count)
                        {
                            aID = Convert.ToInt32(dtNOCData.Rows[i]["Id"]);
                        }
                        string business1 = ((DropDownList)(gvrow.FindControl("ddlBusinessvalues"))).SelectedItem.Text;
                        business = business + business1 + ",";
                        string status = ((DropDownList)(gvrow.FindControl("ddlClaimStatus"))).SelectedItem.Text;
                        // Reply and CN dates are the grid's text, e.g. dd-MMM-yyyy as produced by
                        // BindData, until parsed below.
                        string dateofreply = ((TextBox)(gvrow.FindControl("txtDateOfReply"))).Text;
                        string cnNo = ((TextBox)(gvrow.FindControl("txtCNNo"))).Text;
                        string cndate = ((TextBox)(gvrow.FindControl("txtCNdate"))).Text;
                        string AmountNOC = ((TextBox)(gvrow.FindControl("txtAmountnoc"))).Text;
                        string txtDeductionAmt = ((TextBox)(gvrow.FindControl("txtDeductionAmount"))).Text;
                        string Amtpending = ((TextBox)(gvrow.FindControl("txtPending"))).Text;
                        string txtremarksReason = ((TextBox)(gvrow.FindControl("txtRemarksReasonfordeduction"))).Text;
                        // Blank amounts are saved as "0".
                        if (string.IsNullOrEmpty(AmountNOC))
                        {
                            AmountNOC = "0";
                        }
                        if (string.IsNullOrEmpty(txtDeductionAmt))
                        {
                            txtDeductionAmt = "0";
                        }
                        if (string.IsNullOrEmpty(Amtpending))
                        {
                            Amtpending = "0";
                        }

                        // DateTime.Parse uses the server's culture; the value is then sent as
                        // yyyy-MM-dd HH:mm:ss text.
                        if (cndate.Length > 0)
                        {
                            DateTime dateCN = DateTime.Parse(cndate);
                            cndate = dateCN.ToString("yyyy-MM-dd HH:mm:ss");
                        }
                        if (dateofreply.Length > 0)
                        {
                            DateTime dateReply = DateTime.Parse(dateofreply);
                            dateofreply = dateReply.ToString("yyyy-MM-dd HH:mm:ss");
                        }

                        DropDownList ddlclmstatus = (DropDownList)gvrow.FindControl("ddlClaimStatus");
                        ddlclmstatus.SelectedValue = status;

                        // Index 2 rows keep no CN number, date or remarks; only the reply date and
                        // the three amounts are saved.
                        if (ddlclmstatus.SelectedIndex == 2)
                        {
                            cmd = new OdbcCommand();
                            query = "UPDATE NonObjectionCertificateDetails set DateOfReply=?, CNNO='',CNDate= null,ApprovedClaimAmount=?,DeductionClaimAmount=?,PendingClaimAmount=?,ApproverRemarks='' WHERE Id=?";
                            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query - " + query);
                            cmd = new OdbcCommand(query, con1, trans);
                            cmd.Parameters.AddWithValue("DateOfReply", dateofreply);
                            cmd.Parameters.AddWithValue("ApprovedClaimAmount", AmountNOC);
                            cmd.Parameters.AddWithValue("DeductionClaimAmount", txtDeductionAmt);
                            cmd.Parameters.AddWithValue("PendingClaimAmount", Amtpending);
                            cmd.Parameters.AddWithValue("Id", aID);
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            cmd = new OdbcCommand();
                            query = "UPDATE NonObjectionCertificateDetails set DateOfReply=?,CNNO=?,";
                            // CNDate is either the SQL literal null or a ? marker, and the CNDate
                            // parameter is added only in the second case, keeping the positional
                            // parameters in line with the markers.
                            if (string.IsNullOrEmpty(cndate))
                            {
                                query = query + " CNDate = null,ApprovedClaimAmount=?,DeductionClaimAmount=?,PendingClaimAmount=?,ApproverRemarks=? WHERE Id=?";
                            }
                            else
                            {
                                query = query + " CNDate = ?,ApprovedClaimAmount=?,DeductionClaimAmount=?,PendingClaimAmount=?,ApproverRemarks=? WHERE Id=?";
                            }

                            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query - " + query);
                            cmd = new OdbcCommand(query, con1, trans);
                            cmd.Parameters.AddWithValue("DateOfReply", dateofreply);
                            cmd.Parameters.AddWithValue("CNNO", cnNo);
                            if (!string.IsNullOrEmpty(cndate))
                            {
                                cmd.Parameters.AddWithValue("CNDate", cndate);
                            }
                            cmd.Parameters.AddWithValue("ApprovedClaimAmount", AmountNOC);
                            cmd.Parameters.AddWithValue("DeductionClaimAmount", txtDeductionAmt);
                            cmd.Parameters.AddWithValue("PendingClaimAmount", Amtpending);
                            cmd.Parameters.AddWithValue("ApproverRemarks", txtremarksReason);
                            cmd.Parameters.AddWithValue("Id", aID);
                            cmd.ExecuteNonQuery();
                        }
                        i++;
                    }

                    string tamountNOC = ((Label)(row.FindControl("lbltotalAmountnoc"))).Text;
                    string tdeducationAmt = ((Label)(row.FindControl("lbltotalDeductionAmount"))).Text;
                    string tPending = ((Label)(row.FindControl("lbltotalPending"))).Text;

                    // Per-unit sums of CN, deduction and pending, built the same way as the type 1
                    // totals: each row of a unit ends up carrying its unit's totals, and the
                    // master update runs once per such row.
                    DataTable dtAmount = new DataTable();
                    dtAmount.Columns.Add("Business unit");
                    dtAmount.Columns.Add("CN amount");
                    dtAmount.Columns.Add("Deduction amount");
                    dtAmount.Columns.Add("Pending");
                    foreach (GridViewRow gvrow in dgvNoc.Rows)
                    {
                        string BusinessValue = ((DropDownList)(gvrow.FindControl("ddlBusinessvalues"))).SelectedValue;
                        string amountnoc = ((TextBox)(gvrow.FindControl("txtAmountnoc"))).Text;
                        string deductionamt = ((TextBox)(gvrow.FindControl("txtDeductionAmount"))).Text;
                        string pendingamt = ((TextBox)(gvrow.FindControl("txtPending"))).Text;
                        DataRow drAmount = dtAmount.NewRow();
                        drAmount["Business unit"] = BusinessValue;
                        drAmount["CN amount"] = amountnoc;
                        drAmount["Deduction amount"] = deductionamt;
                        drAmount["Pending"] = pendingamt;
                        dtAmount.Rows.Add(drAmount);
                    }
                    DataView view = new DataView(dtAmount);
                    System.Data.DataTable distinctValues = view.ToTable(true, "Business unit");
                    if (business.Length > 0)
                    {
                        string[] forDistincUniqueBusinessValues = new string[distinctValues.Rows.Count];
                        for (int index = 0; index < distinctValues.Rows.Count; index++)
                        {
                            DataRow dr = distinctValues.Rows[index];
                            string businessunitValue = dr["Business unit"].ToString();
                            forDistincUniqueBusinessValues[index] = businessunitValue;
                        }
                        Dictionary<string, double> dictAmountnoc = new Dictionary<string, double>();
                        Dictionary<string, double> dictDeductionAmt = new Dictionary<string, double>();
                        Dictionary<string, double> dictTPending = new Dictionary<string, double>();
                        double amountnocValue = 0;
                        double deductionAmtValue = 0;
                        double pendingAmtValue = 0;
                        foreach (var row1 in dtAmount.Rows)
                        {
                            DataRow dr = (DataRow)row1;
                            string value = dr["Business unit"].ToString();
                            amountnocValue = 0;
                            deductionAmtValue = 0;
                            pendingAmtValue = 0;
                            if (!string.IsNullOrEmpty(dr["CN amount"].ToString()))
                            {
                                amountnocValue = Convert.ToDouble(dr["CN amount"]);
                            }
                            if (!string.IsNullOrEmpty(dr["Deduction amount"].ToString()))
                            {
                                deductionAmtValue = Convert.ToDouble(dr["Deduction amount"]);
                            }
                            if (!string.IsNullOrEmpty(dr["Pending"].ToString()))
                            {
                                pendingAmtValue = Convert.ToDouble(dr["Pending"]);
                            }
                            // For Approved Amount
                            if (dictAmountnoc.ContainsKey(value))
                            {
                                dictAmountnoc[value] += amountnocValue;
                            }
                            else
                            {
                                dictAmountnoc.Add(value, amountnocValue);
                            }
                            // For Deduction Amount
                            if (dictDeductionAmt.ContainsKey(value))
                            {
                                dictDeductionAmt[value] += deductionAmtValue;
                            }
                            else
                            {
                                dictDeductionAmt.Add(value, deductionAmtValue);
                            }
                            // For Pending Amount
                            if (dictTPending.ContainsKey(value))
                            {
                                dictTPending[value] += pendingAmtValue;
                            }
                            else
                            {
                                dictTPending.Add(value, pendingAmtValue);
                            }
                        }

                        // Write Summation values To Data Table
                        foreach (DataRow innerRow in dtAmount.Rows)
                        {
                            // Each row takes its unit's three totals before the update loop reads
                            // them.
                            string value = innerRow["Business unit"].ToString();
                            if (dictAmountnoc.ContainsKey(value))
                            {
                                innerRow["CN amount"] = dictAmountnoc[value];
                            }
                            if (dictDeductionAmt.ContainsKey(value))
                            {
                                innerRow["Deduction amount"] = dictDeductionAmt[value];
                            }
                            if (dictTPending.ContainsKey(value))
                            {
                                innerRow["Pending"] = dictTPending[value];
                            }
                        }
                        dtAmount.AcceptChanges();

                        for (int i1 = 0; i1 < forDistincUniqueBusinessValues.Length; i1++)
                        {
                            for (int j1 = 0; j1 < dtAmount.Rows.Count; j1++)
                            {
                                if (dtAmount.Rows[j1]["Business unit"].ToString() == forDistincUniqueBusinessValues[i1])
                                {
                                    cmd = new OdbcCommand();
                                    // Type 2 stamps the coordinator reply and matches the send
                                    // date; type 3 stamps the approver reply and matches only ERP
                                    // code, unit and quarter, so the approver path from
                                    // ddlDistributor_SelectedIndexChanged, which has no send date,
                                    // still reaches its rows. Both require IsDistributorReplyNOC =
                                    // 1.
                                    query = "UPDATE NonObjectionCertificateMaster set ApprovedAmount=?,DeductionAmount=?,PendingAmount=? ";
                                    if (doReply == 2)
                                    {
                                        query = query + ",NOC_ReplyDateTimeByClaimCoordinator=GETDATE(),IsClaimCoordinatorReplyNOC=1 ";
                                        query = query + " WHERE IsDistributorReplyNOC = 1 and ERPCode=? and format(NOC_SendDatetime,'ddMMMyyyy')=? and Business=? and NOC_Qtr = ? ";
                                    }
                                    else if (doReply == 3)
                                    {
                                        query = query + ",ApproverReplyDatetime=GETDATE(),IsApproverReplyNOC=1 ";
                                        query = query + " WHERE IsDistributorReplyNOC = 1 and ERPCode=? and Business=? and NOC_Qtr = ? ";
                                    }
                                    exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "Info - query - " + query);
                                    cmd = new OdbcCommand(query, con1, trans);
                                    cmd.Parameters.AddWithValue("ApprovedAmount", dtAmount.Rows[j1]["CN amount"]);
                                    cmd.Parameters.AddWithValue("DeductionAmount", dtAmount.Rows[j1]["Deduction amount"]);
                                    cmd.Parameters.AddWithValue("PendingAmount", dtAmount.Rows[j1]["Pending"]);
                                    if (doReply == 2)
                                    {
                                        cmd.Parameters.AddWithValue("ERPCode", strRCMErpCode);
                                        cmd.Parameters.AddWithValue("NOC_SendDatetime", strNocPendingDate);
                                        cmd.Parameters.AddWithValue("Business", forDistincUniqueBusinessValues[i1]);
                                        cmd.Parameters.AddWithValue("NOC_Qtr", strNOCQtr);
                                    }
                                    else if (doReply == 3)
                                    {
                                        cmd.Parameters.AddWithValue("ERPCode", strRCMErpCode);
                                        cmd.Parameters.AddWithValue("Business", forDistincUniqueBusinessValues[i1]);
                                        cmd.Parameters.AddWithValue("NOC_Qtr", strNOCQtr);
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
                
                // Committed before mailing; trans is cleared so the catch below never calls
                // Rollback on a finished transaction if mailing or export fails.
                trans.Commit();
                trans = null;
                if (con1.State == ConnectionState.Open)
                {
                    con1.Close();
                }

                // ResponseType is 2 for type 1, 3 for type 2 and 4 for type 3.
                if (doReply == 1)
                {
                    ReplyJSON Json = new ReplyJSON();
                    Json.ERPCode = strRCMErpCode;
                    Json.ResponseType = 2;
                    NonObjectionCertificate cn = new NonObjectionCertificate(connectionString);
                    cnStatus = cn.SendMailOnNOCSubmission(Json);
                }
                else if (doReply == 2)
                {
                    ReplyJSON Json = new ReplyJSON();
                    Json.ERPCode = strRCMErpCode;
                    Json.ResponseType = 3;
                    NonObjectionCertificate cn = new NonObjectionCertificate(connectionString);
                    cnStatus = cn.SendMailOnNOCSubmission(Json);
                }
                else if (doReply == 3)
                {
                    query = string.Empty;
                    // Type 3 mails only when no master row for this ERP code and quarter still
                    // waits for the approver after a distributor reply, that is once the last
                    // business unit has been approved.
                    query = "Select Count(*) from NonObjectionCertificateMaster where ERPCode = ? and IsDistributorReplyNOC = 1 and IsApproverReplyNOC = 0 and NOC_Qtr = ? ";
                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    cmd = new OdbcCommand(query, con1);
                    cmd.CommandTimeout = 0;
                    cmd.Parameters.AddWithValue("ERPCode", strRCMErpCode);
                    cmd.Parameters.AddWithValue("NOC_Qtr", strNOCQtr);
                    int cntNonObj = -1;
                    // Runs outside the transaction, which is already committed.
                    cntNonObj = Convert.ToInt32(cmd.ExecuteScalar());
                    if (cntNonObj == 0)
                    {
                        ReplyJSON Json = new ReplyJSON();
                        Json.ERPCode = strRCMErpCode;
                        Json.ResponseType = 4;
                        NonObjectionCertificate cn = new NonObjectionCertificate(connectionString);
                        cnStatus = cn.SendMailOnNOCSubmission(Json);
                    }
                }

                if (cnStatus)
                {
                    // Export follows only a true result from the mail call, and only for type 1.
                    if (doReply == 1)
                    {
                        //Processing Export to Excel for Distributor
                        ExportToExcelDistData(dtMail, lblNamechannelPartner.Text, lblECC.Text, lblReg.Text, lblNameASM.Text, lblNameBM.Text, lblNameRCm.Text, lblNOC.Text);
                    }
                }
                else if (doReply == 1)
                {
                    // Mail returned false for a type 1 submission: outside the committed
                    // transaction the master rows are reset to amount 0 and unsent, and their
                    // details deleted, so the distributor can submit again. Example: ids "12,7,"
                    // becomes "12,7".
                    ids = ids.Remove(ids.Length - 1);
                    query = "UPDATE NonObjectionCertificateMaster set Amount='0', NOC_SendDateTimeByDistributor=NULL,IsDistributorReplyNOC = 0 WHERE Id in (" + ids + ") and ERPCode= ?";
                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "If Pending mail xml not created Info - query - " + query);
                    cmd = new OdbcCommand(query, con1);
                    cmd.Parameters.AddWithValue("ERPCode", strRCMErpCode);
                    cmd.ExecuteNonQuery();

                    query = "Delete from NonObjectionCertificateDetails WHERE NOCMasterId in (" + ids + ") and ERPCode= ? ";
                    if (con1.State == ConnectionState.Closed)
                    {
                        con1.Open();
                    }
                    exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs btnSubmit_Click", "If Pending mail xml not created Info - query - " + query);
                    cmd = new OdbcCommand(query, con1);
                    cmd.Parameters.AddWithValue("ERPCode", strRCMErpCode);
                    cmd.ExecuteNonQuery();

                    // The status label reports failure after the reset; the form was already
                    // hidden by the save branch.
                    lblErrorNOCStatus.Text = "An error occurred while saving data.";
                    lblErrorNOCStatus.ForeColor = Color.Red;
                }
            }
        }
        catch (Exception ex)
        {
            // trans is non-null only between BeginTransaction and Commit, so a rollback happens
            // only for failures inside the transaction.
            if (trans != null)
            {
                trans.Rollback();
            }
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
    /// Exports the submitted rows to a file under ~/ManualExcelsheet and opens it in a new browser
    /// window. With FileExtension xlsx and USEEXCELOBJECT true the file is built through Excel
    /// interop; otherwise an HTML table is written and, when USEEXCELOBJECT is true, resaved as a
    /// workbook through Excel. Only OdbcException is caught here; other errors reach the catch in
    /// btnSubmit_Click after the commit.
    /// </summary>
    private void ExportToExcelDistData(DataTable dtExportData, string text1, string text2, string text3, string text4, string text5, string text6, string text7)
    {
        Session["ErrorLocation"] = "Error in NonObjectionCertificateOfDistributor.aspx.cs :ExportToExcelDistData()";
        Session["ErrorPosition"] = "Before Export()";
        bool IsExcel = false;
        string strFolderPath = string.Empty;
        string strCompanyName = string.Empty;
        string strTitle = string.Empty;
        string strFileName = string.Empty;
        string strFileExtension = string.Empty;
        string strExportFilePath = string.Empty;
        string strCriteria = string.Empty;
        string strFinal = string.Empty;
        string filName = string.Empty;
        try   //for writing the header
        {
            // Each non-blank label adds one part; with every label set the text reads "Name of
            // Channel Partner : ..., ECC code : ..., ..." and so on. If the first label is blank
            // the text starts with ", ".
            if (!string.IsNullOrEmpty(text1))
            {
                strCriteria = strCriteria + "Name of Channel Partner : " + text1;
            }
            if (!string.IsNullOrEmpty(text2))
            {
                strCriteria = strCriteria + ", ECC code : " + text2;
            }
            if (!string.IsNullOrEmpty(text3))
            {
                strCriteria = strCriteria + ", Region : " + text3;
            }
            if (!string.IsNullOrEmpty(text4))
            {
                strCriteria = strCriteria + ", Name of ASM : " + text4;
            }
            if (!string.IsNullOrEmpty(text5))
            {
                strCriteria = strCriteria + ", Name of BM : " + text5;
            }
            if (!string.IsNullOrEmpty(text6))
            {
                strCriteria = strCriteria + ", Name of RCM : " + text6;
            }
            if (!string.IsNullOrEmpty(text7))
            {
                strCriteria = strCriteria + ", NOC QTR : " + text7;
            }

            // File name: channel partner name, a fixed middle part and a yyyyMMMddhhmmss timestamp
            // on a 12-hour clock. Printing and reparsing DateTime.Now drops fractions of a second.
            strTitle = text1 + "_NoObjectionCertificate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            strFileName = strTitle + ".xls";
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            OdbcCommand myCommand = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", con1);
            myCommand.CommandTimeout = 0;
            // Convert.ToBoolean needs text such as "True" or "False"; other text throws
            // FormatException, which this method does not catch.
            if (myCommand.ExecuteScalar() != null)
            {
                object excelSetting = myCommand.ExecuteScalar();
                IsExcel = Convert.ToBoolean(excelSetting);
                Session["IsExcel"] = excelSetting.ToString();
            }
            con1.Close();

            string strDisplayTitle = "NO OBJECTION CERTIFICATE";

            // The FileExtension setting replaces the default .xls when it is set.
            strFileExtension = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
            if (!string.IsNullOrEmpty(strFileExtension))
            {
                strFileName = strTitle + "." + strFileExtension;
            }

            // Files go to the site's ManualExcelsheet folder and are opened through the matching
            // relative URL below.
            strFolderPath = Server.MapPath("~/ManualExcelsheet");
            strExportFilePath = System.IO.Path.Combine(strFolderPath, strFileName);

            // An existing file of the same name is removed first, since the HTML path appends to
            // the file.
            if (File.Exists(strExportFilePath))
            {
                File.Delete(strExportFilePath);
            }

            filName = "ManualExcelsheet/" + strFileName;
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            exp.WriteToLog("Info - NonObjectionCertificateOfDistributor.aspx.cs :btnExport_Click()", "Value of IsExcel = " + IsExcel);
            // The company name becomes the first header line in both export forms.
            strCompanyName = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");
            if (!string.IsNullOrEmpty(strFileExtension) && strFileExtension.ToLower() == "xlsx" && IsExcel != false)
            {
                GenerateExcelUsingExcelObject(dtExportData, strExportFilePath, filName, strCompanyName, strDisplayTitle, string.Empty, string.Empty, strCriteria, true, true, string.Empty);
            }
            else
            {
                StringWriter sw = new StringWriter();
                HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);

                strFinal = ConvertDataTableToHTML(dtExportData, strDisplayTitle, strCompanyName, strCriteria);
                // AppendText creates the file again, since the old one was deleted above.
                StreamWriter convertor = System.IO.File.AppendText(strExportFilePath);
                convertor.WriteLine(strFinal);
                convertor.Close();

                //Opening the Excel file using the Nwriter object

                if (IsExcel)
                {
                    SaveAsExcel(strExportFilePath);
                    exp.WriteToLog("Info - NonObjectionCertificateOfDistributor.aspx.cs :btnExcel_Click()", "After Save as excel -" + strExportFilePath);
                }
                // Registered under the key clientScript, so only the first script with that key in
                // a request is emitted.
                string print = "<script language=JavaScript>window.open('" + filName + "','NOCSummaryReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", print);
                }
            }
        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :ExportToExcelDistData()", exc.ToString());
        }
    }

    /// <summary>
    /// Builds a one-sheet workbook through Excel interop: non-blank header texts in A1 to A5, bold
    /// and each row merged across the data width; column names in row 6, bold, orange and bordered;
    /// data from row 7. The workbook is saved to filePath when closed in finally, so it is saved
    /// even after an error inside try, and Excel is then quit and its COM objects released. An
    /// error while starting Excel, before the try, is not caught here.
    /// </summary>
    private void GenerateExcelUsingExcelObject(DataTable dtExportData, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
    {
        int i = 0;
        int j = 0;
        int rowIndex = 1;
        DataTable dt = dtExportData;
        exp.WriteToLog("", "Dataset to Datatable");
        Excel.Application xlApp = null;
        Excel.Workbook xlWorkBook = null;
        Excel.Worksheet xlWorkSheet = null;
        object misValue = System.Reflection.Missing.Value;

        // Alerts are off so deleting, overwriting and closing raise no dialogs on the server.
        xlApp = new Excel.Application();
        xlApp.DisplayAlerts = false;
        xlApp.SheetsInNewWorkbook = 1;
        xlWorkBook = xlApp.Workbooks.Add(misValue);
        xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets.get_Item(1);

        string savePath = filePath;
        if (File.Exists(savePath))
        {
            File.Delete(savePath);
        }
        // openPath is the relative URL opened in the browser; savePath is the physical path.
        string openPath = fileName;
        try  //for writing the header
        {
            fetchExcelCss();
            string formulae = string.Empty;
            // Up to six header texts; blanks are skipped, so with Control and WC empty the four
            // texts fill A1 to A4. strListHeaders has room for seven rows, and only the first five
            // land in A1:A5.
            string[] strListControlTexts = { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };
            string[,] strListHeaders = new string[strListControlTexts.Length + 1, 1];
            // One row more than the data; the extra row stays empty and is why the data range
            // below ends at row Rows.Count + rowIndex.
            object[,] arrRowValues = new object[dt.Rows.Count + 1, dt.Columns.Count];
            string[,] arrColumnNames = new string[1, dt.Columns.Count];
            for (int k = 0; k < strListControlTexts.Length; k++)
            {
                string strControlText = strListControlTexts[k];
                if (!string.IsNullOrEmpty(strControlText))
                {
                    strListHeaders[i, j] = strControlText;
                    i++;
                }
            }
            // Both arrays are prepared before anything is written to the sheet.
            arrColumnNames = GetColumnNameData(arrColumnNames, dt);   // write all the columns names into the excel
            arrRowValues = GetRowsData(arrRowValues, dt);             // write all the rows data into the excel

            // Write the multiple headers into excel
            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[5, 1])).Value2 = strListHeaders;
            // Format the header

            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[5, 1])).Font.Color = ColorTranslator.ToOle(Color.Black);
            xlWorkSheet.get_Range("A1", xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[5, 1])).Font.Bold = true;

            // Merge each headers row  columns 
            xlWorkSheet.get_Range(xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[1, dt.Columns.Count]).Merge(Type.Missing);
            // Header rows 2 to 5 are merged across the data width in the same way as row 1.
            xlWorkSheet.get_Range(xlWorkSheet.Cells[2, 1], xlWorkSheet.Cells[2, dt.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[3, 1], xlWorkSheet.Cells[3, dt.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[4, 1], xlWorkSheet.Cells[4, dt.Columns.Count]).Merge(Type.Missing);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[5, 1], xlWorkSheet.Cells[5, dt.Columns.Count]).Merge(Type.Missing);

            // Count how many rows have been written to. 
            rowIndex = 6;

            // Write the Columns names into excel .              
            xlWorkSheet.get_Range(xlWorkSheet.Cells[rowIndex, 1], xlWorkSheet.Cells[rowIndex, dt.Columns.Count]).Value2 = arrColumnNames;

            // Format the Columns

            xlWorkSheet.get_Range(xlWorkSheet.Cells[rowIndex, 1], xlWorkSheet.Cells[rowIndex, dt.Columns.Count]).Font.Bold = true;
            // ColorTranslator.ToOle converts the color to the integer form Excel expects.
            xlWorkSheet.get_Range(xlWorkSheet.Cells[rowIndex, 1], xlWorkSheet.Cells[rowIndex, dt.Columns.Count]).Interior.Color = ColorTranslator.ToOle(Color.Orange);
            xlWorkSheet.get_Range(xlWorkSheet.Cells[rowIndex, 1], xlWorkSheet.Cells[rowIndex, dt.Columns.Count]).Borders.Color = ColorTranslator.ToOle(Color.Black);

            // Loop through each row and read row wise. 
            rowIndex++;
            // Write the row data values into excel 
            xlWorkSheet.get_Range(xlWorkSheet.Cells[rowIndex, 1], xlWorkSheet.Cells[dt.Rows.Count + rowIndex, dt.Columns.Count]).Value2 = arrRowValues;

            // Format the row values
            xlWorkSheet.get_Range(xlWorkSheet.Cells[rowIndex, 1], xlWorkSheet.Cells[dt.Rows.Count + rowIndex, dt.Columns.Count]).EntireColumn.AutoFit();
            // Borders stop one row earlier, at the last data row, leaving the empty extra row
            // without borders. Example: 3 data rows fill rows 7 to 9, the value range covers 7 to
            // 10, and the borders cover 7 to 9.
            xlWorkSheet.get_Range(xlWorkSheet.Cells[rowIndex, 1], xlWorkSheet.Cells[dt.Rows.Count + (rowIndex - 1), dt.Columns.Count]).Borders.Color = ColorTranslator.ToOle(Color.Black);
            exp.WriteToLog("After Excel Creation", DateTime.Now.ToString());

            // Write the excel sheet as .xl extension
            string print = "<script language=JavaScript>window.open('" + openPath + "','ManualExcelsheet','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", print);
            }
            exp.WriteToLog("", "Excel downloaded successfully");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("Excel downloaded failed", ex.ToString());
        }
        finally
        {
            xlWorkBook.Close(true, savePath, misValue);
            xlApp.Workbooks.Close();
            xlApp.DisplayAlerts = true;
            xlApp.Quit();
            releaseObject(xlApp);
            releaseObject(xlWorkBook);
            releaseObject(xlWorkSheet);
        }
    }
    /// <summary>
    /// Copies the table into the array Excel receives, row by row and column by column. Placeholder
    /// text in Claim Month and Claim Type and a Claim Year of "0" become empty; numeric text
    /// becomes a double; a "ZZZZZ:" marker is stripped; other text is trimmed and blanks become
    /// empty strings. Returns null on error.
    /// </summary>
    private object[,] GetRowsData(object[,] arrRowValues, DataTable dtData)
    {
        int rowIndex = 0;  //column index
        double validateDouble;
        try
        {
            foreach (DataRow rowData in dtData.Rows) // Rows
            {
                string value = string.Empty;

                int columnIndex = 0;
                foreach (DataColumn cell in dtData.Columns)   // columns
                {
                    value = rowData[cell].ToString();
                    if (!string.IsNullOrEmpty(value) && cell.ColumnName.ToUpper() == "CLAIM MONTH" && value.ToUpper() == "--SELECT CLAIM MONTH--")
                    {
                        value = string.Empty;
                    }
                    // A claim year of "0" is what the index 2 insert in btnSubmit_Click stores, so
                    // it is shown as blank.
                    if (!string.IsNullOrEmpty(value) && cell.ColumnName.ToUpper() == "CLAIM YEAR" && value == "0")
                    {
                        value = string.Empty;
                    }
                    if (!string.IsNullOrEmpty(value) && cell.ColumnName.ToUpper() == "CLAIM TYPE" && value == "--SELECT CLAIM TYPE--")
                    {
                        value = string.Empty;
                    }
                    // Numeric text is stored as a number so Excel treats it as one; with a dot it
                    // is rounded to 3 decimals, so "12.34567" becomes 12.346.
                    if (!string.IsNullOrEmpty(value) && double.TryParse(value, out validateDouble))
                    {
                        if (value.Contains("."))
                        {
                            // TryParse and this Convert use the current culture, which also
                            // decides what counts as the decimal separator.
                            arrRowValues[rowIndex, columnIndex] = Math.Round(Convert.ToDouble(value, System.Globalization.CultureInfo.CurrentCulture), 3);
                        }
                        else
                        {
                            arrRowValues[rowIndex, columnIndex] = Convert.ToDouble(value);
                        }

                    }
                    else if ((value.Contains("ZZZZZ:")))
                    {
                        arrRowValues[rowIndex, columnIndex] = value.Replace("ZZZZZ:", "").Trim();
                    }
                    else if (!string.IsNullOrEmpty(value))
                    {
                        arrRowValues[rowIndex, columnIndex] = value.Trim();
                    }
                    else
                    {
                        arrRowValues[rowIndex, columnIndex] = string.Empty;
                    }
                    columnIndex++;
                }
                rowIndex++;
            }
            return arrRowValues;
        }
        catch (Exception exc)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :GetRowsData()", exc.StackTrace.ToString());
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :GetRowsData()", exc.Message.ToString());
            return null;
        }
    }
    /// <summary>
    /// Writes the column names into row 0 of the array in table order; an error is logged and the
    /// array returned as far as it was filled.
    /// </summary>
    private string[,] GetColumnNameData(string[,] arrColumnNames, DataTable dtData)
    {
        int columnIndex = 0;
        try
        {
            foreach (DataColumn cell in dtData.Columns) // columns
            {
                arrColumnNames[0, columnIndex] = dtData.Columns[columnIndex].ColumnName;   // write all column names to string values
                columnIndex++;
            }
        }
        catch (Exception exc)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :GetColumnNameData()", exc.StackTrace.ToString());
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :GetColumnNameData()", exc.Message.ToString());
        }
        return arrColumnNames;
    }
    /// <summary>
    /// Copies six style strings from Session into the fields, each wrapped in double quotes; a
    /// missing key yields just two quote marks.
    /// </summary>
    private void fetchExcelCss()
    {
        excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
    }

    /// <summary>
    /// True when the text parses as an Int32 or, failing that, as a Double in the current culture:
    /// "42" and "4.2" pass, "abc" and empty text do not.
    /// </summary>
    private bool IsNumeric(string NDays)
    {
        bool isTrue = false;

        int number;
        isTrue = Int32.TryParse(NDays, out number);
        if (!isTrue)
        {
            Double number2;
            isTrue = Double.TryParse(NDays, out number2);
        }

        return isTrue;
    }
    /// <summary>
    /// Releases the COM reference and forces a garbage collection; errors are ignored. Setting the
    /// parameter to null only clears the local copy.
    /// </summary>
    private void releaseObject(object exbook)
    {
        try
        {
            Marshal.ReleaseComObject(exbook);
            exbook = null;
        }
        catch (Exception ex)
        {
        }
        finally
        {
            GC.Collect();
        }
    }

    /// <summary>
    /// Opens the file just written, which holds an HTML table, in Excel and saves it over the same
    /// path in the binary workbook format (xlWorkbookNormal), with alerts off so the overwrite does
    /// not prompt. Excel is closed and its COM objects released on success; errors are logged.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        try
        {
            Excel.Application excelApp = new Excel.Application();
            excelApp.SheetsInNewWorkbook = 1;
            Excel.Workbook oBook = excelApp.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            excelApp.DisplayAlerts = false;
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :SaveAsExcel()", " Before Excel Saving");
            oBook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :SaveAsExcel()", " After Excel Saving");
            excelApp.DisplayAlerts = true;
            oBook.Close(true, strFilePath, Type.Missing);
            excelApp.Workbooks.Close();
            excelApp.Quit();
            System.Runtime.InteropServices.Marshal.ReleaseComObject(oBook);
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
    /// Builds the HTML table for the non-interop export: company name, report title, generation
    /// time and criteria as lead rows, then a styled header row and one row per data row.
    /// Placeholder month and type text and a claim year of "0" are blanked and a "ZZZZZ:" marker
    /// stripped, matching GetRowsData.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt, string reportName, string companyName, string Criteria)
    {
        System.Text.StringBuilder html = new System.Text.StringBuilder();
        string strValue = string.Empty;
        string columnName = string.Empty;
        string strCriteria = string.Empty;
        int skipColumns = 0;
        strCriteria = Criteria;
        html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        //adding company name here
        html.Append("<tr><b>" + companyName + "</b></tr>");
        //adding report title here
        html.Append("<tr><b>" + reportName + "<b></tr>");
        // The timestamp uses a 24-hour clock, unlike the file name.
        html.Append("<tr><b> Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss") + "<b></tr>");
        //adding selected criteria
        html.Append("<tr>" + strCriteria + " </tr>");
        // Add Datatable column names as table headers 

        //adding header row
        html.Append("<tr>");
        for (int i = skipColumns; i < dt.Columns.Count; i++)
        {
            columnName = dt.Columns[i].ColumnName;
            // Removes a brace tag from column names: for "{a}Name" IndexOf('{') is 0 and
            // IndexOf('}') is 2, so Remove(0, 3) leaves "Name".
            if (columnName.Contains("{") && columnName.Contains("}"))
            {
                columnName = columnName.Remove(columnName.IndexOf('{'), columnName.IndexOf('}') + 1);
            }
            html.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + columnName + "</td>");
        }      

        DateTime validateDate;
        html.Append("</tr>");
        //Concatenating the Table
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            html.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strValue = dt.Rows[i][j].ToString();
                if (!string.IsNullOrEmpty(strValue) && dt.Columns[j].ColumnName.ToUpper() == "CLAIM MONTH" && strValue.ToUpper() == "--SELECT CLAIM MONTH--")
                {
                    strValue = string.Empty;
                }
                if (!string.IsNullOrEmpty(strValue) &&  dt.Columns[j].ColumnName.ToUpper() == "CLAIM YEAR" && strValue == "0")
                {
                    strValue = string.Empty;
                }
                if (!string.IsNullOrEmpty(strValue) && dt.Columns[j].ColumnName.ToUpper() == "CLAIM TYPE" && strValue == "--SELECT CLAIM TYPE--")
                {
                    strValue = string.Empty;
                }
                // Text that parses as a date gets a trailing space inside its cell; other values
                // are written as they are.
                if (!string.IsNullOrEmpty(strValue) && DateTime.TryParse(strValue.Trim(), out validateDate))
                {
                    html.Append("<td>" + strValue + " </td>");
                }
                else if ((dt.Rows[i][j].ToString().Contains("ZZZZZ:")))
                {
                    html.Append("<td>" + strValue.Replace("ZZZZZ:", "") + "</td>");
                }
                else
                {
                    html.Append("<td>" + strValue + "</td>");
                }
            }
            html.Append("</tr>");
        }
        html.Append("</table>");
        return html.ToString();
    }
    /// <summary>
    /// Loads the saved details for the given master Ids, ordered by details Id, into dtdetails and
    /// binds the grid to it. dtdetails is filled before DataBind because dgvNoc_RowDataBound1 reads
    /// it row by row during the bind. The trailing null columns give the result the same tracker
    /// column names the grid also receives from FetchData. On error it logs and returns what was
    /// loaded.
    /// </summary>
    private DataTable BindData(string type, string uniqueId)
    {
        string strNocPendingDate = ViewState["strNocPendingDate"].ToString();
        string strerpcode = ViewState["strerpcode"].ToString();

        try
        {
            query = "select case when ISNULL(NOC_SendDateTimeByDistributor,'') = '' then Format(GETDATE(),'dd-MMM-yyyy') else Format(NOC_SendDateTimeByDistributor,'dd-MMM-yyyy') end as [Date of NOC Submission] , NonObjectionCertificateDetails.Business as [Business Unit],ClaimStatus as [Claim Status],ClaimMonth as [Claim Month],ClaimYear as [Claim Year],ClaimType as [Claim Type],Party as [Name of the end customer],ClaimAmount as [Amount],DistributorRemarks as [Remarks],ClaimAging as [Claim ageing],QualityOfNOC as [Quality Of NOC] ,Case when IsNull(IsApproverReplyNOC,0) = 0 then Format(GETDATE(),'dd-MMM-yyyy') else Format([DateOfReply],'dd-MMM-yyyy') end as [Date of Reply],CNNO as [CN NO],Format(CNDate,'dd-MMM-yyyy') as[CN Date],ApprovedClaimAmount as [CN amount], DeductionClaimAmount as [Deduction Amount],PendingClaimAmount as Pending,ApproverRemarks as [Remarks by BD],null as ID ,null as [ECC Code] ,null as [BDI JDE Code] ,null as [Name of the RDS], null as [Region],null as [Registered Email Id of CP], null as [Claim Coordinator],null as [sales corrdinator],null as ASM,null as BM,null as RSM, null as NSM,null as RCM, null as [Claim coordinator email id],null as [sales coordinator email id], null as [ASM email id], null as [RSM email id], null as [NSM email id],null as [RCM email id], null as CREATIONDATE,null as LASTEDITEDDATE,null as INSERTEDDATE,null as ISDelete from [dbo].[NonObjectionCertificateDetails] inner join  [dbo].[NonObjectionCertificateMaster] on NonObjectionCertificateDetails.NOCMasterId=NonObjectionCertificateMaster.Id where NOCMasterId in (" + FormatIdList(uniqueId) + ") and NonObjectionCertificateDetails.Business= NonObjectionCertificateMaster.Business";

            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            // This Id order is what btnSubmit_Click relies on to pair grid rows with details Ids.
            query += " order by NonObjectionCertificateDetails.ID";
            OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter(query, con1);
            odbcDataAdapter.Fill(dtdetails);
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
    /// Adds an entry row after validating the current ones. The grid is copied back into a new
    /// table from its controls, a placeholder row appended, the table stored in ViewState and
    /// bound, and each row's amount handlers then called to redo the footer totals, with each row's
    /// cells enabled or locked from its status. ValidateGridView gets an empty ERP code here, so
    /// the all-business-units check is skipped.
    /// </summary>
    protected void btnAddnewrow_Click(object sender, EventArgs e)
    {
        try
        {
            bool validate = ValidateGridView(string.Empty);
            if (validate)
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                dt.Columns.Add("Date of NOC Submission").DefaultValue = System.DateTime.Now.ToString("dd-MMM-yyyy");
                dt.Columns.Add("Business unit");
                dt.Columns.Add("Claim status");
                dt.Columns.Add("Claim Month");
                // These names differ in case from those read in dgvNoc_RowDataBound1 ("Claim
                // Year", "Claim Type"); DataTable column lookup ignores case when only one column
                // matches, so they still resolve.
                dt.Columns.Add("Claim year");
                dt.Columns.Add("Claim type");
                dt.Columns.Add("Name of the end customer");
                dt.Columns.Add("Amount");
                dt.Columns.Add("Remarks");
                dt.Columns.Add("Claim ageing");
                dt.Columns.Add("Quality of noc");
                dt.Columns.Add("Date of reply");
                dt.Columns.Add("CN No");
                dt.Columns.Add("CN date");
                dt.Columns.Add("CN amount");
                dt.Columns.Add("Deduction amount");
                dt.Columns.Add("Pending");
                dt.Columns.Add("Remarks by BD");
                for (int i = 0; i < dgvNoc.Rows.Count; i++)
                {
                    DataRow dr = dt.NewRow();
                    dr["Date of NOC Submission"] = (dgvNoc.Rows[i].FindControl("txtDateofNOCSubmission") as TextBox).Text;
                    dr["Business unit"] = (dgvNoc.Rows[i].FindControl("ddlBusinessvalues") as DropDownList).SelectedItem.Text;
                    dr["Claim status"] = (dgvNoc.Rows[i].FindControl("ddlClaimStatus") as DropDownList).SelectedItem.Text;
                    // Stores the month value, a number, rather than its text so that binding can
                    // select it again in ddlClaimMonth, whose values are month numbers.
                    dr["Claim month"] = (dgvNoc.Rows[i].FindControl("ddlClaimMonth") as DropDownList).SelectedValue;
                    dr["Claim year"] = (dgvNoc.Rows[i].FindControl("ddlClaimyear") as DropDownList).SelectedItem.Text;
                    dr["Claim type"] = (dgvNoc.Rows[i].FindControl("ddlClaimtype") as DropDownList).SelectedItem.Text;
                    dr["Name of the end customer"] = (dgvNoc.Rows[i].FindControl("txtNameofEndcustomer") as TextBox).Text;
                    dr["Amount"] = (dgvNoc.Rows[i].FindControl("txtAmount") as TextBox).Text;
                    dr["Remarks"] = (dgvNoc.Rows[i].FindControl("txtRemarks") as TextBox).Text;
                    dr["Claim ageing"] = (dgvNoc.Rows[i].FindControl("txtClaimAging") as TextBox).Text;
                    dr["Quality of noc"] = (dgvNoc.Rows[i].FindControl("txtQualityofNoc") as TextBox).Text;
                    dr["Date of reply"] = (dgvNoc.Rows[i].FindControl("txtDateOfReply") as TextBox).Text;
                    dr["CN No"] = (dgvNoc.Rows[i].FindControl("txtCNNo") as TextBox).Text;
                    dr["CN date"] = (dgvNoc.Rows[i].FindControl("txtCNdate") as TextBox).Text;
                    dr["CN amount"] = (dgvNoc.Rows[i].FindControl("txtAmountnoc") as TextBox).Text;
                    dr["Deduction amount"] = (dgvNoc.Rows[i].FindControl("txtDeductionAmount") as TextBox).Text;
                    dr["Pending"] = (dgvNoc.Rows[i].FindControl("txtPending") as TextBox).Text;
                    dr["Remarks by BD"] = (dgvNoc.Rows[i].FindControl("txtRemarksReasonfordeduction") as TextBox).Text;
                    dt.Rows.Add(dr);
                }

                DataRow drcurrentrow = dt.NewRow();
                drcurrentrow["Date of NOC Submission"] = System.DateTime.Now.ToString("dd-MMM-yyyy");
                drcurrentrow["Business unit"] = "--Select Business--";
                drcurrentrow["Claim status"] = "--Select Claim status--";
                drcurrentrow["Claim month"] = "--Select Claim month--";
                drcurrentrow["Claim year"] = "--Select Claim year--";
                drcurrentrow["Claim type"] = "--Select Claim type";
                drcurrentrow["Name of the end customer"] = "";
                drcurrentrow["Amount"] = "";
                drcurrentrow["Remarks"] = "";
                drcurrentrow["Claim ageing"] = "";
                drcurrentrow["Quality of noc"] = "--Select Quality of noc--";
                drcurrentrow["Date of reply"] = "";
                drcurrentrow["CN No"] = "";
                drcurrentrow["CN date"] = "";
                drcurrentrow["CN amount"] = "";
                drcurrentrow["Deduction amount"] = "";
                drcurrentrow["Pending"] = "";
                drcurrentrow["Remarks by BD"] = "";
                dt.Rows.Add(drcurrentrow);

                // Saved before DataBind because dgvNoc_RowDataBound1 selects each row's values
                // from ViewState["dt"] by index.
                ViewState["dt"] = dt;
                dgvNoc.DataSource = dt;
                dgvNoc.DataBind();
                foreach (GridViewRow gvrow in dgvNoc.Rows)
                {
                    // Calling the handlers directly recomputes the amount, CN, deduction and
                    // pending totals for the rebuilt grid; each sums over all rows, so calling
                    // them per row repeats the same totals.
                    TextBox textBox = (TextBox)gvrow.FindControl("txtAmount");
                    txtAmount_TextChanged(textBox, new EventArgs());
                    TextBox AmountNOC = (TextBox)gvrow.FindControl("txtAmountnoc");
                    txtAmountnoc_TextChanged(AmountNOC, new EventArgs());
                    TextBox txtDeductionAmount = (TextBox)gvrow.FindControl("txtDeductionAmount");
                    txtDeductionAmount_TextChanged(txtDeductionAmount, new EventArgs());
                    TextBox txtPending = (TextBox)gvrow.FindControl("txtPending");
                    txtPending_TextChanged(txtPending, new EventArgs());
                    DropDownList ddlStatus = (gvrow.FindControl("ddlClaimStatus") as DropDownList);
                    DropDownList ddlbus = (DropDownList)gvrow.FindControl("ddlBusinessvalues");
                    if (ddlStatus.SelectedIndex == 1)
                    {
                        gvrow.Cells[3].Enabled = true;
                        gvrow.Cells[4].Enabled = true;
                        gvrow.Cells[5].Enabled = true;
                        gvrow.Cells[6].Enabled = true;
                        gvrow.Cells[7].Enabled = true;
                        gvrow.Cells[8].Enabled = true;
                        gvrow.Cells[9].Enabled = true;
                        gvrow.Cells[10].Enabled = true;
                    }
                    else if (ddlStatus.SelectedIndex == 2)
                    {
                        gvrow.Cells[3].Enabled = false;
                        gvrow.Cells[4].Enabled = false;
                        gvrow.Cells[5].Enabled = false;
                        gvrow.Cells[6].Enabled = false;
                        gvrow.Cells[7].Enabled = false;
                        gvrow.Cells[8].Enabled = false;
                        gvrow.Cells[9].Enabled = false;
                        gvrow.Cells[10].Enabled = false;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs txtRemarks_TextChanged", ex.ToString());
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
    /// Rejects a claim month and year that fall after the NOC quarter. NOCMonthYear supplies the
    /// quarter's last month and its year: with "3-Y-1,2,3", month 5 with year Y gives 5 &gt; 3 and
    /// Y &gt;= Y, so an alert is shown and the year reset to its placeholder; month 5 with year Y-1
    /// passes. The placeholder month, value 0, always passes.
    /// </summary>
    protected void ddlClaimyear_SelectedIndexChanged(Object sender, EventArgs e)
    {
        try
        {
            DropDownList ddlClaimyear = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddlClaimyear.NamingContainer;
            DropDownList ddlmonth = (DropDownList)((DropDownList)sender).NamingContainer.FindControl("ddlClaimMonth");
            int selectedMonth = Convert.ToInt32(ddlmonth.SelectedValue);
            var qotrClaim = Math.Ceiling(selectedMonth / (double)3);
            var qotrNowis = DateTime.Now.Month;
            var qotrNowStart = Math.Ceiling(DateTime.Now.Year / (double)3);
            var currentDate = DateTime.Now;
            var currentQuarterCaption = currentDate.ToString("MMM").ToUpper();
            var currentQuarterNumber = currentDate.Year;
            var currentQuarterMonth = currentDate.Month;
            var curryearMth = currentDate.ToString("yyyy");
            strNOCMonthYear = Session["NOCMonthYear"].ToString();
            int noc = Convert.ToInt32(strNOCMonthYear.Split('-')[0].ToString());
            string noc1 = strNOCMonthYear.Split('-')[1].ToString();

            // A year placeholder that is not a number makes Convert.ToInt32 throw, and the error
            // is logged without an alert.
            if ((Convert.ToInt32(ddlmonth.SelectedValue) > (noc) && Convert.ToInt32(ddlClaimyear.SelectedValue) >= Convert.ToInt32(noc1)))
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Claim month is prior to the NOC Quarter');", true);
                ddlClaimyear.SelectedIndex = 0;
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
    /// Same check as ddlClaimyear_SelectedIndexChanged, run only once a year is chosen (index above
    /// 0); a rejected month is reset to its placeholder.
    /// </summary>
    protected void ddlClaimMonth_SelectedIndexChanged(Object sender, EventArgs e)
    {
        strNOCMonthYear = string.Empty;
        int selectedYear = 0;
        try
        {
            DropDownList ddlClaimMonth = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddlClaimMonth.NamingContainer;
            DropDownList ddlyear = (DropDownList)((DropDownList)sender).NamingContainer.FindControl("ddlClaimyear");
            if (ddlyear.SelectedIndex > 0)
            {
                selectedYear = Convert.ToInt32(ddlyear.SelectedValue);
                var qotrClaim = Math.Ceiling(selectedYear / (double)3);
                var qotrNowis = DateTime.Now.Year;
                var qotrNowStart = Math.Ceiling(qotrNowis / (double)3);
            }
            var currentDate = DateTime.Now;
            var currentQuarterNumber = currentDate.Year;
            int currentQuarterMonth = currentDate.Month;
            var curryearMth = currentDate.ToString("yyyy");

            if (ddlyear.SelectedIndex > 0)
            {
                strNOCMonthYear = Session["NOCMonthYear"].ToString();
                int noc = Convert.ToInt32(strNOCMonthYear.Split('-')[0].ToString());
                string noc1 = strNOCMonthYear.Split('-')[1].ToString();

                if ((Convert.ToInt32(ddlClaimMonth.SelectedValue) > noc && selectedYear >= Convert.ToInt32(noc1)))
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Claim month is prior to the NOC Quarter');", true);
                    ddlClaimMonth.SelectedIndex = 0;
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
    protected void ddlBusinessvalues_SelectedIndexChanged(Object sender, EventArgs e)
    {
        try
        {
            DropDownList ddlbusinessvalues = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddlbusinessvalues.NamingContainer;
            string busvalue = ddlbusinessvalues.SelectedItem.Text;
            DropDownList ddlClaimStatus = (row.Cells[1].FindControl("ddlClaimStatus")) as DropDownList;
            string status = ddlClaimStatus.SelectedItem.Text;
            foreach (GridViewRow gvrow in dgvNoc.Rows)
            {
                if (gvrow != row)
                {
                    string arowvalue = ((DropDownList)(gvrow.Cells[0].FindControl("ddlBusinessvalues"))).SelectedItem.Text;
                    string aStatus = ((DropDownList)(gvrow.Cells[1].FindControl("ddlClaimStatus"))).SelectedItem.Text;
                    if (arowvalue == busvalue && aStatus == "I do not have pending claims")
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('You have already selected I do not have pending claims!');", true);
                        ddlbusinessvalues.SelectedIndex = -1;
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
    /// Returns true when every grid row passes the checks for the current type, showing one alert
    /// otherwise. Type 1 needs a business unit, and for rows without a disabled cell also status,
    /// month, year, type and amount, none at its placeholder, plus an end customer for type SRA.
    /// Types 2 and 3 skip no-pending rows and need CN, deduction and pending, a CN date with a CN
    /// number, and remarks when the deduction is above 0.
    /// </summary>
    protected bool ValidateGridView(string ErpCode)
    {
        string Business = string.Empty;
        string Claimstatus = string.Empty;
        int selrow = -1; ;
        string strBusiness = string.Empty;
        bool validate = true;
        bool notDeducted = false;
        bool boolBusinessUnit = true;
        int doReply = 0;
        try
        {
            #region Validation
            if (!string.IsNullOrEmpty(ViewState["strtype"].ToString()))
            {
                doReply = Convert.ToInt32(ViewState["strtype"]);
            }
            foreach (GridViewRow row in dgvNoc.Rows)
            {
                bool cellEnable = row.Enabled;
                bool rowValid = true;
                boolBusinessUnit = true;
                #region DropDown Validation
                // Business holds the claim status text and Claimstatus the business unit text; the
                // checks below use them that way.
                Business = ((DropDownList)(row.FindControl("ddlClaimStatus"))).SelectedItem.Text;
                Claimstatus = ((DropDownList)(row.FindControl("ddlBusinessvalues"))).SelectedItem.Text;
                if (doReply == 1)
                {
                    selrow = ((DropDownList)(row.FindControl("ddlBusinessvalues"))).SelectedIndex;
                    // A missing business unit stops the loop at once and selects the business unit
                    // alert.
                    if (selrow <= 0)
                    {
                        rowValid = false;
                        validate = false;
                        boolBusinessUnit = false;
                        break;
                    }
                    else
                    {
                        strBusiness = strBusiness + Claimstatus + ",";
                       
                    }
                    #endregion DropDown Validation

                    #region  value Disabled

                    // A row with any disabled cell skips the field checks, which is how status
                    // index 2 rows, with cells 3 to 10 locked, pass with empty fields.
                    foreach (TableCell cell in row.Cells)
                    {
                        if (!cell.Enabled)
                        {
                            cellEnable = false;
                            break;
                        }
                    }
                    if (!cellEnable)
                    {
                        continue;
                    }
                    #endregion value Disabled

                    #region  textBox Validation
                    string Month = ((DropDownList)(row.FindControl("ddlClaimMonth"))).SelectedItem.Text;
                    string Year = ((DropDownList)(row.FindControl("ddlClaimyear"))).SelectedItem.Text;
                    string txtumber = ((DropDownList)(row.FindControl("ddlClaimtype"))).SelectedItem.Text;
                    string Endcustomr = ((TextBox)(row.FindControl("txtNameofEndcustomer"))).Text;
                    string Amount = ((TextBox)(row.FindControl("txtAmount"))).Text;

                    if (txtumber == "SRA" && string.IsNullOrEmpty(Endcustomr))
                    {
                        rowValid = false;
                    }
                    if (string.IsNullOrEmpty(Claimstatus) || string.IsNullOrEmpty(Business) || string.IsNullOrEmpty(Month) || string.IsNullOrEmpty(Year) || string.IsNullOrEmpty(txtumber) || string.IsNullOrEmpty(Amount))
                    {
                        rowValid = false;
                    }
                    // && binds tighter than ||, so each placeholder test is its own pair and any
                    // one field still at its placeholder fails the row; only the year test ignores
                    // case.
                    if (!string.IsNullOrEmpty(Claimstatus) && Claimstatus == "--Select Business--" || !string.IsNullOrEmpty(Business) && Business == "--Select Claim status--" || !string.IsNullOrEmpty(Month) && Month == "--Select Claim Month--" || !string.IsNullOrEmpty(Year) && Year.Equals("--Select Claim Year--", StringComparison.OrdinalIgnoreCase) || !string.IsNullOrEmpty(txtumber) && txtumber == "--Select Claim Type--")
                    {
                        rowValid = false;
                    }
                    #endregion textBox Validation
                }
                if (doReply == 2 || doReply == 3)
                {
                    if (Business.Equals("I do not have pending claims"))
                    {
                        continue;
                    }
                    else
                    {
                        string CNumber = ((TextBox)(row.FindControl("txtCNNo"))).Text;
                        string CNDate = ((TextBox)(row.FindControl("txtCNdate"))).Text;
                        string AmtNOC = ((TextBox)(row.FindControl("txtAmountnoc"))).Text;
                        string txtDeductionAmount = ((TextBox)(row.FindControl("txtDeductionAmount"))).Text;
                        string txtPendingamount = ((TextBox)(row.FindControl("txtPending"))).Text;
                        if (!string.IsNullOrEmpty(CNumber))
                        {
                            if (string.IsNullOrEmpty(CNDate))
                            {
                                rowValid = false;
                            }
                        }
                        if (string.IsNullOrEmpty(AmtNOC) || string.IsNullOrEmpty(txtDeductionAmount) || string.IsNullOrEmpty(txtPendingamount))
                        {
                            rowValid = false;
                        }
                        string Remarks = ((TextBox)(row.FindControl("txtRemarksReasonfordeduction"))).Text;
                        if (!string.IsNullOrEmpty(txtDeductionAmount) && Convert.ToDouble(txtDeductionAmount) > 0 && string.IsNullOrEmpty(Remarks))
                        {
                            notDeducted = true;
                            rowValid = false;
                        }
                    }
                }
                if (!rowValid)
                {
                    validate = false;
                    break;
                }
            }

            // One alert per failure, in this priority: deduction remarks, then business unit, then
            // the generic required-fields message.
            if (!validate)
            {
                if ((doReply == 2 || doReply == 3) && notDeducted)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Please update remarks column as there is deduction');", true);
                }
                else if (!boolBusinessUnit)
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Please select business unit value');", true);
                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Please enter all required fields');", true);
                }
            }
            else
            {
                lblerror.Text = "";
                // With an ERP code and type 1, the selected units must cover every unit that
                // Tracker_10 lists for it.
                if (!string.IsNullOrEmpty(ErpCode) && doReply == 1)
                {
                    int cntBusTot = 0;
                    int cntBusReply = 0;
                    strNOCQtr = Session["strNOCQtr"].ToString();
                    query = string.Empty;
                    query = "Select Count(Distinct [Business unit]) FROM Tracker_10 WHERE [ECC code] = ? and isnull(IsDelete,0)=0 ";
                    if (con1.State == ConnectionState.Open)
                    {
                        con1.Close();
                    }
                    con1.Open();
                    OdbcCommand cmd = new OdbcCommand(query, con1);
                    cmd.Parameters.AddWithValue("ECC code", ErpCode);
                    if (cmd.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd.ExecuteScalar().ToString()))
                    {
                        cntBusTot = Convert.ToInt32(cmd.ExecuteScalar());
                    }
                    con1.Close();

                    // Every type 1 row that passed added its unit and a comma, so the text is
                    // non-empty whenever the grid has rows; with no rows Remove(-1) throws and the
                    // result is false.
                    strBusiness = strBusiness.Remove(strBusiness.Length - 1);
                    string businessNames = strBusiness.ToLower();
                    List<string> myList = businessNames.Split(',').Distinct().ToList();
                    strBusiness = string.Join(",", myList);
                    // Units are compared lower-cased and without duplicates: rows "A", "a" and "B"
                    // give 2 units; if the tracker lists 3, the missing-units alert is shown and
                    // validation fails. A zero on either side skips the comparison.
                    if (!string.IsNullOrEmpty(strBusiness) && strBusiness != "--Select Business--" && myList.Count > 0)
                    {
                        cntBusReply = myList.Count;
                    }

                    if (cntBusTot != 0 && cntBusReply != 0 && cntBusTot != cntBusReply)
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "alert", "showAlert('Entries against all operating business unit not submitted');", true);
                        validate = false;
                    }
                }
            }
            #endregion Validation
        }
        catch (Exception ex)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs ValidateGridView()", ex.ToString());
            validate = false;
        }
        finally
        {
            if (con1.State == ConnectionState.Open)
            {
                con1.Close();
            }
        }
        return validate;
    }
    /// <summary>
    /// When the row entering edit mode has status index 2, its cells 3 to 10 are reopened and its
    /// status and business unit cleared, so it can be filled as a pending-claims row.
    /// </summary>
    protected void dgvNoc_RowEditing(object sender, GridViewEditEventArgs e)
    {
        try
        {
            GridViewRow row = dgvNoc.Rows[e.NewEditIndex];
            DropDownList ddlstatus = ((DropDownList)row.FindControl("ddlClaimStatus"));

            if (ddlstatus.SelectedIndex == 2)
            {
                row.Cells[3].Enabled = true;
                row.Cells[4].Enabled = true;
                row.Cells[5].Enabled = true;
                row.Cells[6].Enabled = true;
                row.Cells[7].Enabled = true;
                row.Cells[8].Enabled = true;
                row.Cells[9].Enabled = true;
                row.Cells[10].Enabled = true;
                ddlstatus.SelectedIndex = -1;
                DropDownList ddlbus = ((DropDownList)row.FindControl("ddlBusinessvalues"));
                ddlbus.SelectedIndex = -1;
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
    /// Rebuilds the table from the grid's controls, removes the deleted row by index and rebinds.
    /// When no rows remain a single placeholder row is added so the grid still offers an entry row.
    /// Afterwards each row's cells follow its status, and index 2 rows have month, year, type,
    /// customer, amount and remarks cleared.
    /// </summary>
    protected void dgvNoc_RowDeleting(Object sender, GridViewDeleteEventArgs e)
    {
        try
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("Date of NOC Submission");
            dt.Columns.Add("Business unit");
            dt.Columns.Add("Claim status");
            dt.Columns.Add("Claim Month");
            dt.Columns.Add("Claim year");
            dt.Columns.Add("Claim type");
            dt.Columns.Add("Name of the end customer");
            dt.Columns.Add("Amount");
            dt.Columns.Add("Remarks");
            dt.Columns.Add("Claim ageing");
            dt.Columns.Add("Quality of noc");
            dt.Columns.Add("Date of reply");
            dt.Columns.Add("CN No");
            dt.Columns.Add("CN date");
            dt.Columns.Add("CN amount");
            dt.Columns.Add("Deduction amount");
            dt.Columns.Add("Pending");
            dt.Columns.Add("Remarks by BD");
            for (int i = 0; i < dgvNoc.Rows.Count; i++)
            {
                DataRow dr = dt.NewRow();
                dr["Date of NOC Submission"] = (dgvNoc.Rows[i].FindControl("txtDateofNOCSubmission") as TextBox).Text;
                dr["Business unit"] = (dgvNoc.Rows[i].FindControl("ddlBusinessvalues") as DropDownList).SelectedItem.Text;
                dr["Claim status"] = (dgvNoc.Rows[i].FindControl("ddlClaimStatus") as DropDownList).SelectedItem.Text;
                dr["Claim month"] = (dgvNoc.Rows[i].FindControl("ddlClaimMonth") as DropDownList).SelectedValue;
                dr["Claim year"] = (dgvNoc.Rows[i].FindControl("ddlClaimyear") as DropDownList).SelectedItem.Text;
                dr["Claim type"] = (dgvNoc.Rows[i].FindControl("ddlClaimtype") as DropDownList).SelectedItem.Text;
                dr["Name of the end customer"] = (dgvNoc.Rows[i].FindControl("txtNameofEndcustomer") as TextBox).Text;
                dr["Amount"] = (dgvNoc.Rows[i].FindControl("txtAmount") as TextBox).Text;
                dr["Remarks"] = (dgvNoc.Rows[i].FindControl("txtRemarks") as TextBox).Text;
                dr["Claim ageing"] = (dgvNoc.Rows[i].FindControl("txtClaimAging") as TextBox).Text;
                dr["Quality of noc"] = (dgvNoc.Rows[i].FindControl("txtQualityofNoc") as TextBox).Text;
                dr["Date of reply"] = (dgvNoc.Rows[i].FindControl("txtDateOfReply") as TextBox).Text;
                dr["CN No"] = (dgvNoc.Rows[i].FindControl("txtCNNo") as TextBox).Text;
                dr["CN date"] = (dgvNoc.Rows[i].FindControl("txtCNdate") as TextBox).Text;
                dr["CN amount"] = (dgvNoc.Rows[i].FindControl("txtAmountnoc") as TextBox).Text;
                dr["Deduction amount"] = (dgvNoc.Rows[i].FindControl("txtDeductionAmount") as TextBox).Text;
                dr["Pending"] = (dgvNoc.Rows[i].FindControl("txtPending") as TextBox).Text;
                dr["Remarks by BD"] = (dgvNoc.Rows[i].FindControl("txtRemarksReasonfordeduction") as TextBox).Text;
                dt.Rows.Add(dr);
            }

            // e.RowIndex is the grid row's position, which matches the table row because the table
            // was built from the grid in order.
            dt.Rows.RemoveAt(e.RowIndex);
            dt.AcceptChanges();
            // dt is never null here; only the row count decides.
            if (dt != null && dt.Rows.Count == 0)
            {
                dt = new DataTable();
                dt.Columns.Add("Date of NOC Submission").DefaultValue = System.DateTime.Now.ToString("dd-MMM-yyyy");
                dt.Columns.Add("Business unit");
                dt.Columns.Add("Claim status");
                dt.Columns.Add("Claim Month");
                dt.Columns.Add("Claim year");
                dt.Columns.Add("Claim type");
                dt.Columns.Add("Name of the end customer");
                dt.Columns.Add("Amount");
                dt.Columns.Add("Remarks");
                dt.Columns.Add("Claim ageing");
                dt.Columns.Add("Quality of noc");
                dt.Columns.Add("Date of reply");
                dt.Columns.Add("CN No");
                dt.Columns.Add("CN date");
                dt.Columns.Add("CN amount");
                dt.Columns.Add("Deduction amount");
                dt.Columns.Add("Pending");
                dt.Columns.Add("Remarks by BD");


                DataRow drcurrentrow = dt.NewRow();
                drcurrentrow["Date of NOC Submission"] = System.DateTime.Now.ToString("dd-MMM-yyyy");
                drcurrentrow["Business unit"] = "--Select Business--";
                drcurrentrow["Claim status"] = "--Select Claim status--";
                drcurrentrow["Claim month"] = "--Select Claim month--";
                drcurrentrow["Claim year"] = "--Select Claim year--";
                drcurrentrow["Claim type"] = "--Select Claim type";
                drcurrentrow["Name of the end customer"] = "";
                drcurrentrow["Amount"] = "";
                drcurrentrow["Remarks"] = "";
                drcurrentrow["Claim ageing"] = "";
                drcurrentrow["Quality of noc"] = "--Select Quality of noc--";
                drcurrentrow["Date of reply"] = "";
                drcurrentrow["CN No"] = "";
                drcurrentrow["CN date"] = "";
                drcurrentrow["CN amount"] = "";
                drcurrentrow["Deduction amount"] = "";
                drcurrentrow["Pending"] = "";
                drcurrentrow["Remarks by BD"] = "";
                dt.Rows.Add(drcurrentrow);

                // Saved before DataBind for the same reason as in btnAddnewrow_Click:
                // dgvNoc_RowDataBound1 reads ViewState["dt"] by row index.
                ViewState["dt"] = dt;
                dgvNoc.DataSource = dt;
                dgvNoc.DataBind();
            }
            else
            {
                ViewState["dt"] = dt;
                dgvNoc.DataSource = dt;
                dgvNoc.DataBind();
            }
            foreach (GridViewRow gvrow in dgvNoc.Rows)
            {
                DropDownList ddlStatus = (gvrow.FindControl("ddlClaimStatus") as DropDownList);
                DropDownList ddlbus1 = (DropDownList)gvrow.FindControl("ddlBusinessvalues");

                DropDownList ddlClaimMonth = (gvrow.FindControl("ddlClaimMonth") as DropDownList);
                DropDownList ddlClaimYear = (gvrow.FindControl("ddlClaimYear") as DropDownList);
                DropDownList ddlClaimtype = (gvrow.FindControl("ddlClaimtype") as DropDownList);
                TextBox txtNameofEndcustomer = (gvrow.FindControl("txtNameofEndcustomer") as TextBox);
                TextBox txtAmt = (gvrow.FindControl("txtAmount") as TextBox);
                TextBox txtRmk = (gvrow.FindControl("txtRemarks") as TextBox);
                if (ddlStatus.SelectedIndex == 1)
                {
                    gvrow.Cells[3].Enabled = true;
                    gvrow.Cells[4].Enabled = true;
                    gvrow.Cells[5].Enabled = true;
                    gvrow.Cells[6].Enabled = true;
                    gvrow.Cells[7].Enabled = true;
                    gvrow.Cells[8].Enabled = true;
                    gvrow.Cells[9].Enabled = true;
                    gvrow.Cells[10].Enabled = true;
                }
                else if (ddlStatus.SelectedIndex == 2)
                {
                    gvrow.Cells[3].Enabled = false;
                    gvrow.Cells[4].Enabled = false;
                    gvrow.Cells[5].Enabled = false;
                    gvrow.Cells[6].Enabled = false;
                    gvrow.Cells[7].Enabled = false;
                    gvrow.Cells[8].Enabled = false;
                    gvrow.Cells[9].Enabled = false;
                    gvrow.Cells[10].Enabled = false;

                    ddlClaimMonth.SelectedIndex = -1;
                    ddlClaimYear.SelectedIndex = -1;
                    ddlClaimtype.SelectedIndex = -1;
                    txtNameofEndcustomer.Text = "";
                    txtAmt.Text = "";
                    txtRmk.Text = "";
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
    protected void ddlClaimtype_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddlclaimtype = (DropDownList)sender;
            GridViewRow row = (GridViewRow)ddlclaimtype.NamingContainer;
            TextBox txtNameofEndcustomer = (ddlclaimtype.NamingContainer.FindControl("txtNameofEndcustomer") as TextBox);
            // SEC disables the end customer box; any other choice, including the placeholder,
            // enables it.
            if (ddlclaimtype.SelectedIndex > 0 && ddlclaimtype.SelectedItem.Text.ToString().ToUpper() == "SEC")
            {
                txtNameofEndcustomer.Enabled = false;
            }
            else
            {
                txtNameofEndcustomer.Enabled = true;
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
    protected void chkWRTInformation_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // Each terms checkbox sets Submit on its own, so the box changed last decides; on
            // first load Page_Load disables Submit when neither is checked.
            if (chkWRTInformation.Checked)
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
    protected void chkInformation_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // Mirror of chkWRTInformation_CheckedChanged for the other terms checkbox.
            if (chkInformation.Checked)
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
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Approver mode after a distributor is picked: the type becomes "3" and the count
            // checks that rows still wait for this RCM's approval in the current quarter; a count
            // of 0 shows "NOC already approved by approver.". Otherwise the header is shown, the
            // mode stored in ViewState, the tracker loaded and the pending master Ids bound.
            // ViewState["strNocPendingDate"] gets an empty string here, which the type 3 update in
            // btnSubmit_Click does not use.
            if (ddlDistributor.SelectedIndex > 0)
            {
                query = string.Empty;
                strNOCQtr = Session["strNOCQtr"].ToString();
                strerpcode = ddlDistributor.SelectedValue.ToString();
                strtype = "3";
                // Filters by the login's RCM_ID, the chosen ERP code and the quarter from Session;
                // parameters bind in that order.
                query = "select count(*) from NonObjectionCertificateMaster where IsDistributorReplyNOC = 1 and NOC_SendDateTimeByDistributor < getdate() and IsApproverReplyNOC = 0 and RCM_ID = ? and ERPCode=? and NOC_Qtr = ?  ";
                con1.Open();
                OdbcCommand cmd1 = new OdbcCommand(query, con1);
                cmd1.CommandTimeout = 0;
                cmd1.Parameters.AddWithValue("RCM_ID", strLoginId);
                cmd1.Parameters.AddWithValue("ERPCode", strerpcode);
                cmd1.Parameters.AddWithValue("NOC_Qtr", strNOCQtr);
                if (cmd1.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd1.ExecuteScalar().ToString()))
                {
                    IsApproverReplyNOC = cmd1.ExecuteScalar().ToString();
                }
                con1.Close();

                if (!string.IsNullOrEmpty(strtype) && Convert.ToInt32(strtype) == 3)
                {
                    if (!string.IsNullOrEmpty(IsApproverReplyNOC) && Convert.ToInt32(IsApproverReplyNOC) == 0)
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
                // Stored so the later Submit, Clear and row handlers run in approver mode for this
                // distributor.
                ViewState["strtype"] = strtype;
                ViewState["strerpcode"] = strerpcode;
                ViewState["strNocPendingDate"] = strNocPendingDate;
                FetchData(strerpcode);
                GetTrackerData(dt);
                if (Convert.ToInt32(strtype) == 3)
                {
                    // STRING_AGG joins the matching Ids into one text such as "12,7", which
                    // FormatIdList parses in BindData; with no match the result is null and
                    // strUniqueIds stays empty.
                    query = "select String_Agg(Id, ',') as UniqueId from NonObjectionCertificateMaster where IsDistributorReplyNOC = 1 and NOC_SendDateTimeByDistributor < getdate() and IsApproverReplyNOC = 0 and RCM_ID = ? and ERPCode=? and NOC_Qtr = ?  ";
                    con1.Open();
                    cmd1 = new OdbcCommand(query, con1);
                    cmd1.CommandTimeout = 0;
                    cmd1.Parameters.AddWithValue("RCM_ID", strLoginId);
                    cmd1.Parameters.AddWithValue("ERPCode", strerpcode);
                    cmd1.Parameters.AddWithValue("NOC_Qtr", strNOCQtr);
                    if (cmd1.ExecuteScalar() != null && !string.IsNullOrEmpty(cmd1.ExecuteScalar().ToString()))
                    {
                        strUniqueIds = cmd1.ExecuteScalar().ToString();
                    }
                    con1.Close();
                    ViewState["strUniqueIds"] = strUniqueIds;
                    BindData(strtype, strUniqueIds);

                    // The distributor list is hidden once a distributor is loaded; choosing
                    // another means loading the page again.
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
    /// Exports the type 4 report held in Session["dtResponseDataOfDist"]; without it an empty table
    /// is exported. The steps match ExportToExcelDistData: criteria from the header labels, file
    /// name, USEEXCELOBJECT and FileExtension settings, then either Excel interop or an HTML table,
    /// resaved as a workbook when USEEXCELOBJECT is true, and a script that opens the file.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        DataSet dsExport = new DataSet();
        DataTable dtExportData = new DataTable();
        //Header Export
        if (Session["dtResponseDataOfDist"] != null)
        {
            // Page_Load stores this table on the first type 4 load, so the export shows the data
            // as loaded then.
            dtExportData = (DataTable)Session["dtResponseDataOfDist"];
            dsExport.Tables.Add(dtExportData.Copy());
        }
        Session["ErrorLocation"] = "Error in NOCSummaryReport.aspx.cs :btnExport_Click()";
        Session["ErrorPosition"] = "Before Export()";
        bool IsExcel = false;
        string strTitle = string.Empty;
        string strFullTitle = string.Empty;
        string strCompanyName = string.Empty;
        string strFileName = string.Empty;
        string strFileExtension = string.Empty;
        string strExportFilePath = string.Empty;
        string strFolderPath = string.Empty;
        string strFinal = string.Empty;
        string filName = string.Empty;
        string strCriteria = string.Empty;
        try   //for writing the header
        {
            if (!string.IsNullOrEmpty(lblNamechannelPartner.Text))
            {
                strCriteria = strCriteria + "Name of Channel Partner : " + lblNamechannelPartner.Text;
            }
            if (!string.IsNullOrEmpty(lblECC.Text))
            {
                strCriteria = strCriteria + ", ECC code : " + lblECC.Text;
            }
            if (!string.IsNullOrEmpty(lblReg.Text))
            {
                strCriteria = strCriteria + ", Region : " + lblReg.Text;
            }
            if (!string.IsNullOrEmpty(lblNameASM.Text))
            {
                strCriteria = strCriteria + ", Name of ASM : " + lblNameASM.Text;
            }
            if (!string.IsNullOrEmpty(lblNameBM.Text))
            {
                strCriteria = strCriteria + ", Name of BM : " + lblNameBM.Text;
            }
            if (!string.IsNullOrEmpty(lblNameRCm.Text))
            {
                strCriteria = strCriteria + ", Name of RCM : " + lblNameRCm.Text;
            }
            if (!string.IsNullOrEmpty(lblNOC.Text))
            {
                strCriteria = strCriteria + ", NOC QTR : " + lblNOC.Text;
            }
            // Same naming as ExportToExcelDistData, with the channel partner label as the name
            // part.
            strTitle = lblNamechannelPartner.Text.ToString() + "_NoObjectionCertificate_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            strFileName = strTitle + ".xls";
            if (con1.State == ConnectionState.Closed)
            {
                con1.Open();
            }
            OdbcCommand myCommand = new OdbcCommand("select name from settings where id='USEEXCELOBJECT'", con1);
            myCommand.CommandTimeout = 0;
            if (myCommand.ExecuteScalar() != null)
            {
                object excelSetting = myCommand.ExecuteScalar();
                IsExcel = Convert.ToBoolean(excelSetting);
                Session["IsExcel"] = excelSetting.ToString();
            }
            con1.Close();

            string strDisplayTitle = "NO OBJECTION CERTIFICATE";

            strFileExtension = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
            if (!string.IsNullOrEmpty(strFileExtension))
            {
                strFileName = strTitle + "." + strFileExtension;
            }

            strFolderPath = Server.MapPath("~/ManualExcelsheet");
            strExportFilePath = System.IO.Path.Combine(strFolderPath, strFileName);

            if (File.Exists(strExportFilePath))
            {
                File.Delete(strExportFilePath);
            }

            filName = "ManualExcelsheet/" + strFileName;

            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
            exp.WriteToLog("Info - NonObjectionCertificateOfDistributor.aspx.cs :btnExport_Click()", "Value of IsExcel = " + IsExcel);
            strCompanyName = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");

            // Interop is used only for xlsx with USEEXCELOBJECT true; every other setting takes
            // the HTML path.
            if (!string.IsNullOrEmpty(strFileExtension) && strFileExtension.ToLower() == "xlsx" && IsExcel != false)
            {
                GenerateExcelUsingExcelObject(dtExportData, strExportFilePath, filName, strCompanyName, strDisplayTitle, string.Empty, string.Empty, strCriteria, true, true, string.Empty);
            }
            else
            {
                StringWriter sw = new StringWriter();
                HtmlTextWriter htmlWriter = new HtmlTextWriter(sw);

                strFinal = ConvertDataTableToHTML(dtExportData, strDisplayTitle, strCompanyName, strCriteria);
                StreamWriter convertor = System.IO.File.AppendText(strExportFilePath);
                convertor.WriteLine(strFinal);
                convertor.Close();

                //Opening the Excel file using the object

                if (IsExcel)
                {
                    SaveAsExcel(strExportFilePath);
                    exp.WriteToLog("Info - NonObjectionCertificateOfDistributor.aspx.cs :btnExcel_Click()", "After Save as excel -" + strExportFilePath);
                }
                string print = "<script language=JavaScript>window.open('" + filName + "','NOCSummaryReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", print);
                }
            }
        }
        catch (OdbcException exc)
        {
            exp.WriteToLog("NonObjectionCertificateOfDistributor.aspx.cs :btnExcel_Click()", exc.ToString());
        }
    }
    /// <summary>
    /// Renders the report table shown on the page for type 4: a header row of column names, with
    /// brace tags removed as in ConvertDataTableToHTML, and one row per data row.
    /// </summary>
    public string ConvertDataTableToHTMLReport(DataTable dt)
    {
        System.Text.StringBuilder html = new System.Text.StringBuilder();
        string strValue = string.Empty;
        string columnName = string.Empty;
        html.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
        //adding header row
        html.Append("<tr class=\"TableHeaderOfNOC\">");
        // Add Datatable column names as table headers 
        for(int i = 0; i < dt.Columns.Count; i++)
        {
            columnName = dt.Columns[i].ColumnName;
            if(columnName.Contains("}") && columnName.Contains("{"))
            {
                columnName = columnName.Remove(columnName.IndexOf('{'), columnName.IndexOf('}') + 1);
            }
            html.Append("<td>" + columnName + "</td>");
        }  
       
        html.Append("</tr>");
        double validatedouble;
        //Concatenating the Table
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            html.Append("<tr  class=\"TableCell\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strValue = dt.Rows[i][j].ToString();
                // double.TryParse with the current culture decides the alignment, so text like
                // "1,000" also counts as numeric and is right-aligned as it is.
                if (!string.IsNullOrEmpty(strValue) && double.TryParse(strValue, out validatedouble))
                {
                    html.Append("<td style=\"text-align:right\">" + strValue + "</td>");
                }
                else 
                {
                    // Non-numeric values are HTML-encoded, so names and remarks appear as text in
                    // lblReport instead of being read as markup.
                    html.Append("<td style=\"text-align:left\">" + HttpUtility.HtmlEncode(strValue) + " </td>");
                }
            }
            html.Append("</tr>");
        }
        html.Append("</table>");
        return html.ToString();
    }
}
