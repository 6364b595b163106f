/*
 * Runs a report page that fetches its filter choices and report rows from a claims web API as JSON
 * and shows them in a paged grid. On first load, BindSchemes fills the scheme list. Picking a
 * scheme calls BindBeneficiary to fill the beneficiary list. The Go button posts the chosen
 * filters, binds the returned table and keeps it in Session["dtTargetOnAIDReport"]. Paging and
 * export later read that session table instead of calling the API again, so they only have data
 * after a successful Go.
 */
using AjaxControlToolkit;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ASP
{
    public partial class TargetOnAIDReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        private GenClass objGen = new GenClass();
        Export export = new Export();
        ProClaimzAPI proClaimzAPI = new ProClaimzAPI();

        /// <summary>
        /// Base address of the API; each handler appends its endpoint path to this field. The
        /// appended path stays for the rest of the request, and each handler appends only once.
        /// </summary>
        string strAPIUrl = ConfigurationSettings.AppSettings["ProClaimzApiUrl"];

        /// <summary>
        /// Shape of one control description returned by GetControlForTargetOnAIDReport; this page
        /// reads only ValueExpr and DefaultValues.
        /// </summary>
        public class ProclaimzDTO
        {
            public string TableName { get; set; }
            public string LabelName { get; set; }
            public string DataType { get; set; }
            public JArray DefaultValues { get; set; }
            public string DisplayExpr { get; set; }
            public string ValueExpr { get; set; }
            public string DataValues { get; set; }
            public JArray Validations { get; set; }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first GET fills the scheme list; on postbacks the list is restored from
            // view state, so the user's selection survives.
            if (!this.Page.IsPostBack)
            {
                BindSchemes();
            }
        }

        /// <summary>
        /// Builds the scheme list from the control description whose ValueExpr is "SchemeId". A
        /// protocol error with a response still leaves both lists with their placeholder items.
        /// Other web failures leave the lists unfilled, and any non-web failure is only logged.
        /// </summary>
        protected void BindSchemes()
        {
            DataTable dtSchemes = new DataTable();
            List<ProclaimzDTO> result = new List<ProclaimzDTO>();

            try
            {
                strAPIUrl = strAPIUrl + "ClaimReport/GetControlForTargetOnAIDReport";

                try
                {
                    string jsonResponse = proClaimzAPI.GetJSON(strAPIUrl, "");

                    result = JsonConvert.DeserializeObject<List<ProclaimzDTO>>(jsonResponse);

                    // If no description has ValueExpr "SchemeId", FirstOrDefault yields null
                    // rather than throwing.
                    JArray schemeIds = result.Where(l => l.ValueExpr == "SchemeId").Select(l => l.DefaultValues).FirstOrDefault();

                    // The JArray is serialized back to text so Json.NET can turn the list of
                    // objects into a DataTable, whose column names come from the JSON property
                    // names.
                    string jsonResult = JsonConvert.SerializeObject(schemeIds);
                    dtSchemes = JsonConvert.DeserializeObject<DataTable>(jsonResult);

                    ddlScheme.DataSource = dtSchemes;
                    ddlScheme.DataTextField = "SchemeName";
                    ddlScheme.DataValueField = "SchemeId";
                    ddlScheme.DataBind();
                    // The placeholder sits at index 0, so every handler treats SelectedIndex > 0
                    // as a real choice.
                    ddlScheme.Items.Insert(0, "Select Scheme");
                    ddlBeneficiary.Items.Insert(0, "Select Beneficiary");
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        HttpWebResponse response = ex.Response as HttpWebResponse;
                        if (response != null)
                        {
                            ddlScheme.Items.Insert(0, "Select Scheme");
                            ddlBeneficiary.Items.Insert(0, "Select Beneficiary");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("TargetOnAIDReport: BindSchemes()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }

        /// <summary>
        /// Reloads beneficiaries for the chosen scheme, or resets the beneficiary list to just its
        /// placeholder when the placeholder scheme is chosen again.
        /// </summary>
        protected void ddlScheme_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (ddlScheme.SelectedIndex > 0)
                {
                    // Convert.ToInt32 throws if the value is not numeric; the outer catch logs
                    // this and leaves the beneficiary list unchanged.
                    int schemeId = Convert.ToInt32(ddlScheme.SelectedValue);
                    BindBeneficiary(schemeId);
                }
                else
                {
                    ddlBeneficiary.Items.Clear();
                    ddlBeneficiary.Items.Insert(0, "Select Beneficiary");
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("TargetOnAIDReport: ddlScheme_SelectedIndexChanged()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }

        /// <summary>
        /// Fetches the beneficiaries of one scheme, for example GetBeneficiaryForScheme/7 for
        /// scheme 7, and rebinds the list with the placeholder first.
        /// </summary>
        protected void BindBeneficiary(int schemeId)
        {
            DataTable dtBeneficiary = new DataTable();

            try
            {
                strAPIUrl = strAPIUrl + "ClaimReport/GetBeneficiaryForScheme/" + schemeId;

                try
                {
                    string jsonResponse = proClaimzAPI.GetJSON(strAPIUrl, "");

                    dtBeneficiary = JsonConvert.DeserializeObject<DataTable>(jsonResponse);

                    ddlBeneficiary.DataSource = dtBeneficiary;
                    ddlBeneficiary.DataTextField = "BeneficiaryName";
                    ddlBeneficiary.DataValueField = "BeneficiaryId";
                    // DataBind replaces the old items, so the placeholder is inserted again after
                    // each bind.
                    ddlBeneficiary.DataBind();
                    ddlBeneficiary.Items.Insert(0, "Select Beneficiary");
                }
                catch (WebException ex)
                {
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        HttpWebResponse response = ex.Response as HttpWebResponse;
                        if (response != null)
                        {
                            ddlBeneficiary.Items.Clear();
                            ddlBeneficiary.Items.Insert(0, "Select Beneficiary");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("TargetOnAIDReport: BindBeneficiary()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }

        /// <summary>
        /// Posts the filter values to the report endpoint, stores the returned table in session for
        /// paging and export, and shows "Data not found" when no rows come back or the API answers
        /// 404.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            try
            {
                export.WriteToLog("TargetOnAIDReport: btnGo_Click()", "Go button clicked");

                string SchemeName = string.Empty;
                string Beneficiary = string.Empty;
                string[] htemp = new string[0];
                string[] htemp2 = new string[0];

                DataTable dtClaimDetails = new DataTable();

                // Sends the selected item's display text, not its value, under the SchemeId key,
                // wrapped in a one-element array. With no selection it sends an empty array.
                if (ddlScheme.SelectedIndex > 0)
                {
                    SchemeName = ddlScheme.SelectedItem.ToString();
                    htemp = new string[] { SchemeName };
                }

                if (ddlBeneficiary.SelectedIndex > 0)
                {
                    Beneficiary = ddlBeneficiary.SelectedValue;
                    htemp2 = new string[] { Beneficiary };
                }

                // Dates are sent as the raw text of the boxes; they are not parsed or checked
                // here.
                string fromDate = txtFromDate.Text;
                string toDate = txtToDate.Text;
                bool includeChild = chkIncludeChild.Checked;

                var parameter = new Dictionary<string, object>();
                parameter.Add("SchemeId", htemp);
                parameter.Add("BeneficiaryId", htemp2);
                parameter.Add("FromDate", fromDate);
                parameter.Add("ToDate", toDate);
                parameter.Add("IsChild", includeChild);

                // For example, scheme "A", no beneficiary, empty dates and the box unchecked
                // serialize as
                // {"SchemeId":["A"],"BeneficiaryId":[],"FromDate":"","ToDate":"","IsChild":false}.
                string JsonParam = JsonConvert.SerializeObject(parameter);
                export.WriteToLog("TargetOnAIDReport: btnGo_Click(): JSON body: ", JsonParam);

                strAPIUrl = strAPIUrl + "ClaimReport/TargetOnAIDReport";
                export.WriteToLog("TargetOnAIDReport: btnGo_Click(): API URL: ", strAPIUrl);

                try
                {
                    string jsonResponse = proClaimzAPI.PostJSON(strAPIUrl, JsonParam);
                    export.WriteToLog("TargetOnAIDReport: btnGo_Click(): JSON Response: ", jsonResponse);

                    dtClaimDetails = JsonConvert.DeserializeObject<DataTable>(jsonResponse);
                    // The session copy is what paging and export use, so it must be set before or
                    // together with the grid bind.
                    Session["dtTargetOnAIDReport"] = dtClaimDetails;
                    dgTargetOnAID.DataSource = dtClaimDetails;
                    dgTargetOnAID.DataBind();

                    if (dtClaimDetails == null || dtClaimDetails.Rows.Count == 0)
                    {
                        lblMessage.InnerText = "Data not found";
                        lblMessage.Visible = true;
                    }
                    else
                    {
                        lblMessage.InnerText = "";
                        lblMessage.Visible = false;
                    }
                }
                catch (WebException ex)
                {
                    export.WriteToLog("TargetOnAIDReport: btnGo_Click(): Get API responsne", ex.ToString());
                    // Only an HTTP error with a response can be told apart as 404. Timeouts,
                    // connection failures and other status codes all show the generic message.
                    if (ex.Status == WebExceptionStatus.ProtocolError)
                    {
                        HttpWebResponse response = ex.Response as HttpWebResponse;
                        if (response != null)
                        {
                            if (response.StatusCode == HttpStatusCode.NotFound)
                            {
                                lblMessage.InnerText = "Data not found";
                                lblMessage.Visible = true;
                            }
                            else
                            {
                                lblMessage.InnerText = "Error occurred.";
                                lblMessage.Visible = true;
                            }
                        }
                    }
                    else
                    {
                        lblMessage.InnerText = "Error occurred.";
                        lblMessage.Visible = true;
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("TargetOnAIDReport: btnGo_Click()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }

        /// <summary>
        /// A GridView bound in code has no data on postback, so each page change must set PageIndex
        /// and then rebind from the session table. If the session holds nothing, only the index
        /// changes.
        /// </summary>
        protected void dgTargetOnAID_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
        {
            dgTargetOnAID.PageIndex = e.NewPageIndex;

            DataTable dtClaimDetails = new DataTable();

            if (Session["dtTargetOnAIDReport"] != null)
            {
                dtClaimDetails = (DataTable)Session["dtTargetOnAIDReport"];
                dgTargetOnAID.DataSource = dtClaimDetails;
                dgTargetOnAID.DataBind();
            }
        }

        /// <summary>
        /// Puts both lists back on their placeholders and drops the stored table, so later paging
        /// or export finds nothing. Beneficiary items, dates and the checkbox are left as they are.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            if (ddlScheme.Items.Count > 0)
                ddlScheme.SelectedIndex = 0;
            if (ddlBeneficiary.Items.Count > 0)
                ddlBeneficiary.SelectedIndex = 0;

            lblMessage.InnerText = string.Empty;
            dgTargetOnAID.DataSource = null;
            dgTargetOnAID.DataBind();
            Session["dtTargetOnAIDReport"] = null;
        }

        /// <summary>
        /// Writes the session table as an HTML table into a .xls file in the application folder,
        /// then registers a startup script that opens that file in a new browser window.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            GenClass objGen = new GenClass();

            try
            {
                DataTable dt = (DataTable)Session["dtTargetOnAIDReport"];

                if (dt != null)
                {
                    string grdHTML = ConvertDataTableToHTML(dt);

                    // MMM gives the abbreviated month name and hh is the 12-hour clock. The user
                    // name prefix keeps users apart, and the seconds-level stamp separates
                    // repeated exports.
                    string ssIDFileName = (string)Session["UserName"] + "_TargetOnAIDReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                    string localstrFileName = Server.MapPath(ssIDFileName);

                    // File.AppendText adds to an existing file, so any file with the same name is
                    // deleted first to avoid doubling the table.
                    if (File.Exists(localstrFileName))
                    {
                        File.Delete(localstrFileName);
                    }

                    System.IO.StringWriter tw = new System.IO.StringWriter();
                    HtmlTextWriter hw = new HtmlTextWriter(tw);
                    StreamWriter sWriter = File.AppendText(localstrFileName);
                    sWriter.WriteLine(grdHTML);
                    sWriter.Close();

                    // Session["IsExcel"] must be set. If it is null, ToString throws and the outer
                    // catch logs it, after the file has already been written.
                    bool isExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
                    if (isExcel == true)
                    {
                        objGen.SaveAsExcel(localstrFileName);
                    }

                    string sMyScript;

                    sMyScript = "<script language=JavaScript>window.open('" + ssIDFileName + "','TargetOnAIDReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                    // The script is registered under a fixed key, so only one window-open script
                    // is emitted per response.
                    if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                    {
                        ClientScript.RegisterStartupScript(GetType(), "clientScript", sMyScript);
                    }
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("TargetOnAIDReport: btnExport_Click()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }
        }

        /// <summary>
        /// Emits one header row of column names and then one row per data row, HTML-encoding every
        /// value. For example, 2 columns and 3 rows produce 4 tr elements of 2 cells each. If an
        /// exception occurs partway, the partial markup built so far is still returned.
        /// </summary>
        public string ConvertDataTableToHTML(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
                sb.Append("<tr>");

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + WebUtility.HtmlEncode(dt.Columns[j].ColumnName) + "</td>");
                }

                sb.Append("</tr>");

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    sb.Append("<tr>");
                    for (int k = 0; k < dt.Columns.Count; k++)
                    {
                        // ToString on DBNull gives an empty string, so null values become empty
                        // cells.
                        sb.Append("<td>" + WebUtility.HtmlEncode(dt.Rows[i][k].ToString()) + "</td>");
                    }
                    sb.Append("</tr>");
                }

                sb.Append("</table>");
            }
            catch (Exception ex)
            {
                export.WriteToLog("TargetOnAIDReport: ConvertDataTableToHTML()", ex.InnerException != null ? ex.InnerException.Message : ex.Message);
            }

            return sb.ToString();
        }
    }
}
