/*
 * Displays a championship report page that loads a scheme list from a remote claims API on first
 * load, posts the chosen scheme and date range back to the API, and shows the returned rows in a
 * paged grid. The API base address comes from app settings, and each handler appends its own
 * endpoint path to the strAPIUrl field. The returned table is kept in Session under
 * "dtChampionshipReport". Paging reads that entry to rebind the grid, and export reads it to write
 * an HTML table to an .xls file that a startup script opens in a popup. Clearing the form empties
 * the entry, so export then does nothing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Excel = Microsoft.Office.Interop.Excel;

public partial class ChampionshipReport : System.Web.UI.Page
{
    Export export = new Export();
    /// <summary>
    /// Base API address; a new page object serves each request, so the endpoint suffix a handler
    /// appends affects only that request.
    /// </summary>
    string strAPIUrl = System.Configuration.ConfigurationSettings.AppSettings["ProClaimzApiUrl"];
    ProClaimzAPI proClaimzAPI = new ProClaimzAPI();

    #region Events
    protected void Page_Load(object sender, EventArgs e)
    {
        // Binding only on the first load lets view state keep the list and the user's choice
        // across postbacks; rebinding here would reset the selection.
        if (!Page.IsPostBack)
        {
            BindSchemes();
        }
    }

    #endregion

    #region Methods
    //Bind Schemes master
    protected void BindSchemes()
    {
        DataTable dt = new DataTable();
        List<ProclaimzDTO> proclaimzValues = new List<ProclaimzDTO>();
        try
        {
            strAPIUrl += "ClaimReport/GetControlForChampionshipReport";

            try
            {
                string value = proClaimzAPI.GetJSON(strAPIUrl, "");
                proclaimzValues = JsonConvert.DeserializeObject<List<ProclaimzDTO>>(value);
                // Takes the DefaultValues array of the first control whose ValueExpr is
                // "SchemeId"; FirstOrDefault gives null when none matches.
                var defaultValueJarrSchemeId = proclaimzValues.Where(l => l.ValueExpr == "SchemeId").Select(l => l.DefaultValues).FirstOrDefault();
                // The JArray is turned back into text so Json.NET can build a DataTable from it;
                // its objects need Name and SchemeId fields for the binding below.
                string defaultValueSchemeId = JsonConvert.SerializeObject(defaultValueJarrSchemeId);
                dt = JsonConvert.DeserializeObject<DataTable>(defaultValueSchemeId);

                ddlScheme.DataSource = dt;
                ddlScheme.DataTextField = "Name";
                ddlScheme.DataValueField = "SchemeId";
                ddlScheme.DataBind();
                // The placeholder sits at index 0, which is why btnGo_Click treats SelectedIndex 0
                // as no scheme chosen.
                ddlScheme.Items.Insert(0, "Select Scheme");
            }
            catch (System.Net.WebException wex)
            {
                // Interpret the response
                if (wex.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    // On an HTTP error status that carries a response, only the placeholder is
                    // shown; other web failures reach the outer catch and are just logged.
                    System.Net.HttpWebResponse response = wex.Response as System.Net.HttpWebResponse;
                    if (response != null)
                    {
                        ddlScheme.Items.Insert(0, "Select Scheme");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the inner exception's message when there is one, otherwise the exception's own,
            // and lets the page render.
            export.WriteToLog("ChampionshipReport: BindSchemes()", (ex.InnerException ?? ex).Message);
        }
    }
    //Generate Claim Report
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            export.WriteToLog("ChampionshipReport: btnGo_Click()", "Go button clicked");
            string strSchemeId = string.Empty;
            string strTeamIds = string.Empty;
            string FromDate = txtFromDate.Text;
            string ToDate = txtToDate.Text;
            DataTable dt = new DataTable();
            // Index 0 is the placeholder, so with no real choice SchemeId is sent as an array
            // holding one empty string.
            if (ddlScheme.SelectedIndex > 0)
            {
                strSchemeId = ddlScheme.SelectedItem.ToString();
            }
            // Request body is {SchemeId:[...], FromDate, ToDate}, with the dates passed as typed
            // in the text boxes.
            Dictionary<string, object> object_body = new Dictionary<string, object>();
            object_body.Add("SchemeId", new[] { strSchemeId });

            object_body.Add("FromDate", FromDate);
            object_body.Add("ToDate", ToDate);
            string object_JSON = JsonConvert.SerializeObject(object_body);
            export.WriteToLog("ChampionshipReport: btnGo_Click(): JSON body: ", object_JSON);
            strAPIUrl += "ClaimReport/AreaWiseChampionshipReport";
            export.WriteToLog("ChampionshipReport: btnGo_Click(): API URL: ", strAPIUrl);
            try
            {
                string response = proClaimzAPI.PostJSON(strAPIUrl, object_JSON);
                export.WriteToLog("ChampionshipReport: btnGo_Click(): JSON Response: ", response);
                dt = JsonConvert.DeserializeObject<DataTable>(response);
                // Stored before the empty check so paging and export work on exactly what the grid
                // shows, including an empty table.
                Session["dtChampionshipReport"] = dt;
                dgChampionship.DataSource = dt;
                dgChampionship.DataBind();
                if (dt == null || dt.Rows.Count == 0)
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
            catch (System.Net.WebException wex)
            {
                export.WriteToLog("ChampionshipReport: btnGo_Click(): Get API responsne", (wex.InnerException ?? wex).ToString());
                // Interpret the response
                if (wex.Status == System.Net.WebExceptionStatus.ProtocolError)
                {
                    System.Net.HttpWebResponse response = wex.Response as System.Net.HttpWebResponse;
                    if (response != null)
                    {
                        // A 404 from the API is reported to the user as no data rather than as an
                        // error.
                        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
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
                    // Failures without an HTTP status, such as connection errors, show the generic
                    // message.
                    lblMessage.InnerText = "Error occurred.";
                    lblMessage.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ChampionshipReport: btnGo_Click()", (ex.InnerException ?? ex).Message);
        }
    }
    protected void dgChampionship_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // GridView keeps no DataSource across postbacks, so the new page index is applied and the
        // table saved by btnGo_Click is rebound; with no saved report the grid stays unbound.
        dgChampionship.PageIndex = e.NewPageIndex;
        DataTable dt = new DataTable();

        if (Session["dtChampionshipReport"] != null)
        {
            dt = (DataTable)Session["dtChampionshipReport"];
            dgChampionship.DataSource = dt;
            dgChampionship.DataBind();
        }
    }
    protected void btnClear_Click(object sender, EventArgs e)
    {
        ddlScheme.SelectedIndex = 0;
        txtFromDate.Text = string.Empty;
        txtToDate.Text = string.Empty;
        lblMessage.InnerText = string.Empty;
        dgChampionship.DataSource = null;
        dgChampionship.DataBind();
        // Clearing the entry makes btnExport_Click skip its work until a new report is run.
        Session["dtChampionshipReport"] = null;
    }
    protected void btnExport_Click(object sender, EventArgs e)
    {
        GenClass cls = new GenClass();
        try
        {
            DataTable dt = (DataTable)Session["dtChampionshipReport"];

            if (dt != null)
            {
                string strHTMLContent = ConvertDataTableToHTML(dt);

                // User name plus a timestamp separates files per user and moment; MapPath places
                // the file beside the page so the relative name in the popup script points to it.
                string FileName = (String)(Session["UserName"]) + "_ChampionshipReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                string FilePath = Server.MapPath(FileName);
                // File.AppendText would add to an existing file, so a same-named file is removed
                // first.
                if (System.IO.File.Exists(FilePath))
                {
                    System.IO.File.Delete(FilePath);
                }

                System.IO.StringWriter oStringWriter = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter oHtmlTextWriter = new System.Web.UI.HtmlTextWriter(oStringWriter);

                StreamWriter sw = System.IO.File.AppendText(FilePath);
                sw.WriteLine(strHTMLContent);
                sw.Close();

                // Session["IsExcel"] must be set; a missing value throws on ToString and is logged
                // by the catch below. When true, GenClass.SaveAsExcel is handed the written file
                // path.
                bool ISEXCEL = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (ISEXCEL)
                {
                    cls.SaveAsExcel(FilePath);
                }
                // The popup opens the file by its relative name; the fixed key lets the script be
                // registered at most once per request.
                String strScript1 = "<script language=JavaScript>window.open('" + FileName + "','ChampionshipReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript1);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ChampionshipReport: btnExport_Click()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Builds a bordered HTML table with one header row of column names and one row per data row,
    /// each cell taken from ToString. If anything throws, the error is logged and whatever markup
    /// was built so far is returned.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        System.Text.StringBuilder htmlBuilder = new System.Text.StringBuilder();
        try
        {
            htmlBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            htmlBuilder.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                htmlBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>");
            }
            htmlBuilder.Append("</tr>");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                htmlBuilder.Append("<tr>");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    htmlBuilder.Append("<td>" + dt.Rows[i][j].ToString() + "</td>");
                }
                htmlBuilder.Append("</tr>");
            }
            htmlBuilder.Append("</table>");
        }
        catch (Exception ex)
        {
            export.WriteToLog("ChampionshipReport: ConvertDataTableToHTML()", (ex.InnerException ?? ex).Message);
        }
        return htmlBuilder.ToString();
    }
    #endregion

    #region Properties
    /// <summary>
    /// Typed accessors over the current context's profile and application instance.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }
    #endregion

    /// <summary>
    /// Shape of each control description returned by GetControlForChampionshipReport; this page
    /// reads only ValueExpr and DefaultValues.
    /// </summary>
    public class ProclaimzDTO
    {
        public string TableName { get; set; }
        public string LabelName { get; set; }
        public string DataType { get; set; }
        public Newtonsoft.Json.Linq.JArray DefaultValues { get; set; }
        public string DisplayExpr { get; set; }
        public string ValueExpr { get; set; }
        public string DataValues { get; set; }
        public Newtonsoft.Json.Linq.JArray Validations { get; set; }
    }
}
