/*
 * Shows a scheme impact report for a month range fetched from a web API. Page_Load fills the month
 * and year lists from the database on first load. btnGo_Click posts the range as JSON, reads the
 * JSON reply into a DataTable, keeps that in Session and binds it to the grid. Paging and export
 * both read the Session table, so they reflect the last Go whose reply was parsed, and
 * btnClear_Click removes it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;

public class SchemeImpactReport : System.Web.UI.Page
{
    private GenClass objGen = new GenClass();
    private Export export = new Export();
    ProClaimzAPI proClaimzAPI = new ProClaimzAPI();

    /// <summary>
    /// As an instance field it starts from the configured base on each request, and btnGo_Click
    /// appends the route directly, so the base must end with a slash.
    /// </summary>
    string strAPIUrl = ConfigurationSettings.AppSettings["ProClaimzApiUrl"];

    protected global::System.Web.UI.WebControls.DropDownList ddlFromMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlFromYear;
    protected global::System.Web.UI.WebControls.DropDownList ddlToMonth;
    protected global::System.Web.UI.WebControls.DropDownList ddlToYear;
    protected global::System.Web.UI.WebControls.CheckBox chkIncludeChild;
    protected global::System.Web.UI.WebControls.Button btnGo;
    protected global::System.Web.UI.WebControls.Button btnClear;
    protected global::System.Web.UI.WebControls.ImageButton btnExport;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lblMessage;
    protected global::System.Web.UI.WebControls.GridView dgSchemeImpactReport;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The lists are bound only on first load, so postbacks rely on them keeping their items
        // between requests.
        if (!Page.IsPostBack)
        {
            BindMonth();
            BindYear();
        }
    }

    private void BindMonth()
    {
        try
        {
            export.WriteToLog("DashboardGraphDrillDown: BindMonth()", "Start BindMonth()");
            string strQuery = string.Empty;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();

            // Month is the value and MonthName the text; btnGo_Click builds dates from the text,
            // so MonthName must be something Convert.ToDateTime can parse in the current culture.
            strQuery = "select distinct Month,MonthName from pdate order by Month";
            ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            // A result without tables throws here, and the catch only logs it, leaving both lists
            // unbound.
            dt = ds.Tables[0];
            ddlFromMonth.DataSource = dt;
            ddlFromMonth.DataTextField = "MonthName";
            ddlFromMonth.DataValueField = "Month";
            ddlFromMonth.DataBind();
            ddlToMonth.DataSource = dt;
            ddlToMonth.DataTextField = "MonthName";
            ddlToMonth.DataValueField = "Month";
            ddlToMonth.DataBind();

            export.WriteToLog("DashboardGraphDrillDown: BindMonth()", "End BindMonth()");
        }
        catch (Exception excep)
        {
            export.WriteToLog("DashboardGraphDrillDown: BindMonth()", (excep.InnerException ?? excep).Message);
        }
    }

    private void BindYear()
    {
        try
        {
            export.WriteToLog("DashboardGraphDrillDown: BindYear()", "Start BindYear()");
            string strQuery = string.Empty;
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            // Years come newest first, so index 0, the choice btnClear_Click restores, is the
            // latest year.
            strQuery = "select distinct invoiceyear from postedTransaction order by invoiceyear desc";
            ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            dt = ds.Tables[0];
            ddlFromYear.DataSource = dt;
            ddlFromYear.DataTextField = "invoiceyear";
            ddlFromYear.DataValueField = "invoiceyear";
            ddlFromYear.DataBind();
            ddlToYear.DataSource = dt;
            ddlToYear.DataTextField = "invoiceyear";
            ddlToYear.DataValueField = "invoiceyear";
            ddlToYear.DataBind();

            export.WriteToLog("DashboardGraphDrillDown: BindYear()", "End BindYear()");
        }
        catch (Exception excep)
        {
            export.WriteToLog("DashboardGraphDrillDown: BindYear()", (excep.InnerException ?? excep).Message);
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {

        try
        {
            export.WriteToLog("SchemeImpactReport: btnGo_Click()", "Go button clicked");
            DataTable schemeimpactreport = new DataTable();

            // The month's display text, not its Month value, goes into the date string as
            // 01-MonthName-year.
            string FrmMonth = ddlFromMonth.SelectedItem.ToString();
            string FrmYear = ddlFromYear.SelectedValue;
            string ToMonth = ddlToMonth.SelectedItem.ToString();
            string ToYear = ddlToYear.SelectedValue;
            string FrmMnYear = "01-" + FrmMonth + "-" + FrmYear;
            string ToMnYear = "01-" + ToMonth + "-" + ToYear;
            DateTime D = Convert.ToDateTime(ToMnYear);
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // ToMonthYear moves to the last day of the To month through DaysInMonth (28 to 31),
            // while FromMonthYear is sent as the raw 01-MonthName-year text; nothing checks that
            // From precedes To.
            DateTime dt = new DateTime(D.Year,D.Month, DateTime.DaysInMonth(D.Year, D.Month));
            dic.Add("FromMonthYear", FrmMnYear);
            dic.Add("ToMonthYear", dt.ToString("dd-MMM-yyyy"));

            // The body is a JSON object with the keys FromMonthYear and ToMonthYear.
            string jsonbbody = JsonConvert.SerializeObject(dic);
            export.WriteToLog("SchemeImpactReport: btnGo_Click(): JSON body: ", jsonbbody);

            strAPIUrl += "SchemeReport/SchemeImpactAnalysisReport";
            export.WriteToLog("SchemeImpactReport: btnGo_Click(): API URL: ", strAPIUrl);
            try
            {

                string strResponse = proClaimzAPI.PostJSON(strAPIUrl, jsonbbody);
                export.WriteToLog("SchemeImpactReport: btnGo_Click(): JSON Response: ", strResponse);

                // The reply must be JSON that Newtonsoft can read as a DataTable, i.e. an array of
                // objects; a null literal yields null, which the check below reports as no data.
                // Session keeps the table for paging and export.
                schemeimpactreport = JsonConvert.DeserializeObject<DataTable>(strResponse);
                Session["dtSchemeImpactReport"] = schemeimpactreport;
                dgSchemeImpactReport.DataSource = schemeimpactreport;
                dgSchemeImpactReport.DataBind();
               
                if (schemeimpactreport == null || schemeimpactreport.Rows.Count == 0)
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
            catch(WebException webEx)
            {
                export.WriteToLog("SchemeImpactReport: btnGo_Click(): Get API responsne", webEx.ToString());
                // A 404 reply means no data, and any other HTTP status or WebException status
                // shows a generic error; the Session table and grid keep the previous result.
                if (webEx.Status == WebExceptionStatus.ProtocolError)
                {
                    HttpWebResponse response = webEx.Response as HttpWebResponse;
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
        catch (System.Exception ex)
        {
            // Other failures, such as a date that will not parse or a reply that is not a table,
            // are only logged, and the message stays as it was.
            export.WriteToLog("SchemeImpactReport: btnGo_Click()", (ex.InnerException ?? ex).Message);
        }
    }

    protected void dgSchemeImpactReport_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
    {
        // The grid keeps no data source between requests, so it rebinds from the Session table;
        // with none stored, only the page index changes.
        dgSchemeImpactReport.PageIndex = e.NewPageIndex;
        DataTable schemeimpactreport = new DataTable();
        if (Session["dtSchemeImpactReport"] != null)
        {
            schemeimpactreport = (DataTable)Session["dtSchemeImpactReport"];
            dgSchemeImpactReport.DataSource = schemeimpactreport;
            dgSchemeImpactReport.DataBind();
        }
    }

    protected void btnClear_Click(object sender, EventArgs e)
    {
        // Resets to the first month and the latest year, clears the grid and drops the Session
        // table, so Export then does nothing.
        ddlFromMonth.SelectedIndex = 0;
        ddlFromYear.SelectedIndex = 0;
        ddlToMonth.SelectedIndex = 0;
        ddlToYear.SelectedIndex = 0;
        lblMessage.InnerText = string.Empty;
        dgSchemeImpactReport.DataSource = null;
        dgSchemeImpactReport.DataBind();
        Session["dtSchemeImpactReport"] = null;
    }

    protected void btnExport_Click(object sender, EventArgs e)
    {

        GenClass genclass = new GenClass();
        try
        {
            // An empty but non-null table still exports its header row.
            DataTable schemeimpactreport = (DataTable)Session["dtSchemeImpactReport"];
            if (schemeimpactreport != null)
            {
                string strArchive = ConvertDataTableToHTML(schemeimpactreport);
                string strFile = Session["UserName"] + "_SchemeImpactReport_" + Convert.ToString(System.DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + "xls";
                string filePath = string.Empty;
                filePath = Server.MapPath(strFile);
                // An old file with this UserName-and-timestamp name is deleted first because
                // File.AppendText would otherwise add to it.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);

                }
                StringWriter sWriter = new StringWriter();
                HtmlTextWriter htw = new HtmlTextWriter(sWriter);
                StreamWriter streamWriter;
                streamWriter = File.AppendText(filePath);
                streamWriter.WriteLine(strArchive);
                streamWriter.Close();
                // A missing IsExcel session value throws here; the file is already written, but
                // the catch only logs and no window opens.
                bool status = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (status)
                {
                    genclass.SaveAsExcel(filePath);
                }
                string strScript = "<script language=JavaScript>window.open('" + strFile + "','SchemeImpactReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                // Registered once per response under the key clientScript, the script opens the
                // file by the same relative name.
                if ((!ClientScript.IsStartupScriptRegistered("clientScript")))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }
            }
        }
        catch (System.Exception ex)
        {
            export.WriteToLog("SchemeImpactReport: btnExport_Click()", (ex.InnerException ?? ex).Message);
        }

    }
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder strHTMLBuilder = new StringBuilder();
        try
        {
            // Writes one header row of encoded column names, then one row per data row with each
            // value's ToString encoded, so a DBNull shows as an empty cell.
            strHTMLBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            strHTMLBuilder.Append("<tr>");
            //Adding Header Row
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                strHTMLBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(dt.Columns[i].ColumnName) + "</td>");
            }
            strHTMLBuilder.Append("</tr>");

            //Adding DataRow
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strHTMLBuilder.Append("<tr>");

                //Adding DataColumn
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    strHTMLBuilder.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>");
                }
                strHTMLBuilder.Append("</tr>");
            }
            //Table end.
            strHTMLBuilder.Append("</table>");
        }
        catch (System.Exception ex)
        {
            // On failure, the partial HTML built so far is returned.
            export.WriteToLog("SchemeImpactReport: ConvertDataTableToHTML()", (ex.InnerException ?? ex).Message);
        }
        return strHTMLBuilder.ToString();
    }

}
