/*
 * Lets a user pick a scheme and a date range, fetch an area-wise championship report from a web
 * API as JSON, page through it in a grid, and export it as an HTML table saved under an .xls name.
 * On first load, BindSchemes fills the scheme list from the API's control metadata. btnGo_Click
 * posts the filters and keeps the returned table in Session["dtChampionshipReport"]. Paging and
 * export read that table back, and btnClear_Click empties it. Most handlers log exceptions through
 * Export.WriteToLog instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Net;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ionic.Zip;
using System.IO;
using System.Text;

public partial class ChampionshipReport : System.Web.UI.Page
{
    Export export = new Export();
    /// <summary>
    /// The page object is created per request, so this field is read from configuration each time.
    /// An endpoint appended in one handler therefore does not carry over to the next request.
    /// </summary>
    string strAPIUrl = System.Configuration.ConfigurationSettings.AppSettings["ProClaimzApiUrl"];
    ProClaimzAPI proClaimzAPI = new ProClaimzAPI();

    #region PAGE VARIABLE AND METHODS
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            BindSchemes();
        }
    }
    #endregion

    #region Dropdown
    protected void BindSchemes()
    {

        DataTable lDataTable = new DataTable();
        List<ProclaimzDTO> lProClaimzJcp = new List<ProclaimzDTO>();
        try
        {
            // Nothing is inserted between the base and the path, so the configured base must
            // already end with whatever separator the path needs.
            strAPIUrl = strAPIUrl + "ClaimReport/GetControlForChampionshipReport";

            try
            {
                var response = proClaimzAPI.GetJSON(strAPIUrl, "");
                lProClaimzJcp = JsonConvert.DeserializeObject<List<ProclaimzDTO>>(response);
                // The metadata is a list of control descriptions. The entry whose ValueExpr is
                // "SchemeId" carries the scheme options as a JSON array in DefaultValues.
                // FirstOrDefault yields null when no entry matches.
                var lResult = lProClaimzJcp.Where(l => l.ValueExpr == "SchemeId").Select(l => l.DefaultValues).FirstOrDefault();
                // The JArray is turned back into JSON text so Json.NET can read it as a DataTable,
                // with one column per property of the array's objects. The binding below expects
                // columns named Name and SchemeId.
                var result = JsonConvert.SerializeObject(lResult);
                lDataTable = JsonConvert.DeserializeObject<DataTable>(result);
                ddlScheme.DataSource = lDataTable;
                ddlScheme.DataTextField = "Name";
                ddlScheme.DataValueField = "SchemeId";
                ddlScheme.DataBind();
                // The placeholder is inserted after DataBind, so binding does not wipe it and it
                // sits at index 0. btnGo_Click treats index 0 as no scheme chosen.
                ddlScheme.Items.Insert(0, "Select Scheme");
            }
            catch (WebException wex)
            {
                // The placeholder is added only for an HTTP error status that came with a response
                // object. Other web failures, such as a failed connection, leave the list empty,
                // and this catch does not log them.
                if (wex.Status == WebExceptionStatus.ProtocolError)
                {
                    var errorResponse = wex.Response as HttpWebResponse;
                    if (errorResponse != null)
                    {
                        ddlScheme.Items.Insert(0, "Select Scheme");
                    }
                }
            }

        }
        catch (Exception ex)
        {
            export.WriteToLog("ChampionshipReport: BindSchemes()", (ex.InnerException ?? ex).Message);
        }
    }
    #endregion
    /// <summary>
    /// Posts the filters to the report endpoint and binds the table that comes back. The dates are
    /// sent exactly as typed, with no parsing or checking here.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            export.WriteToLog("ChampionshipReport: btnGo_Click()", "Go button clicked");
            string lSchemeId = string.Empty;

            string lFromDate = txtFromDate.Text;
            string lToDate = txtToDate.Text;
            DataTable lDataTable = new DataTable();

            if (ddlScheme.SelectedIndex > 0)
            {
                // ListItem.ToString returns the item's Text, so the shown scheme name goes into
                // lSchemeId, not the DataValueField value.
                lSchemeId = ddlScheme.SelectedItem.ToString();
            }

            var data = new Dictionary<string, object>();
            // SchemeId is sent as a one-element array. With the form cleared, the body serializes
            // as {"SchemeId":[""],"FromDate":"","ToDate":""}, an array holding one empty string
            // rather than an empty array.
            var lschemeName = new[] { lSchemeId };
            data.Add("SchemeId", lschemeName);
            data.Add("FromDate", lFromDate);
            data.Add("ToDate", lToDate);
            string jsonBody = JsonConvert.SerializeObject(data);

            export.WriteToLog("ChampionshipReport: btnGo_Click(): JSON body: ", jsonBody);

            strAPIUrl = strAPIUrl + "ClaimReport/AreaWiseChampionshipReport";
            export.WriteToLog("ChampionshipReport: btnGo_Click(): API URL: ", strAPIUrl);

            try
            {
                var response = proClaimzAPI.PostJSON(strAPIUrl, jsonBody);
                export.WriteToLog("ChampionshipReport: btnGo_Click(): JSON Response: ", response);

                lDataTable = JsonConvert.DeserializeObject<DataTable>(response);
                // The table is cached even when it is empty, so paging and export reuse these rows
                // without calling the API again.
                Session["dtChampionshipReport"] = lDataTable;
                dgChampionship.DataSource = lDataTable;
                dgChampionship.DataBind();

                // The null test covers a response body of "null", which Json.NET turns into a null
                // table.
                if (lDataTable == null || lDataTable.Rows.Count == 0)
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
            catch (WebException wex)
            {
                export.WriteToLog("ChampionshipReport: btnGo_Click(): Get API responsne", (wex.InnerException ?? wex).ToString());
                if (wex.Status == WebExceptionStatus.ProtocolError)
                {
                    var errorResponse = wex.Response as HttpWebResponse;
                    if (errorResponse != null)
                    {
                        // A 404 from the API is shown as an empty result. Any other HTTP status,
                        // or a failure with no HTTP response, is shown as an error.
                        if (errorResponse.StatusCode == HttpStatusCode.NotFound)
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
            // Only exceptions outside the API call reach here. They are logged, and the message
            // label keeps whatever it already showed.
            export.WriteToLog("ChampionshipReport: btnGo_Click()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Rebinds the cached table at the new page index. If the cache is empty, the index still
    /// changes but the grid is not rebound, so it shows no rows.
    /// </summary>
    protected void dgChampionship_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        dgChampionship.PageIndex = e.NewPageIndex;
        DataTable lData = new DataTable();
        if (Session["dtChampionshipReport"] != null)
        {
            lData = (DataTable)Session["dtChampionshipReport"];
            dgChampionship.DataSource = lData;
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
        // With the cache cleared, btnExport_Click does nothing until Go is clicked again.
        Session["dtChampionshipReport"] = null;
    }

    #region EXPORT TO EXCEL

    /// <summary>
    /// Writes the cached table as HTML to a file next to the page and opens that file in a browser
    /// popup. If there is no cached table, nothing happens.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        GenClass lGenClass = new GenClass();
        try
        {
            DataTable lData = (DataTable)Session["dtChampionshipReport"];

            if (lData != null)
            {
                string lHTML = ConvertDataTableToHTML(lData);
                // The name is the Session user name, the report name and a timestamp in
                // yyyyMMMddhhmmss form. MMM is the abbreviated month name and hh is a 12-hour
                // clock, so the same user exporting at the same minute and second twelve hours
                // apart on one day gets the same name.
                string lFileName = (string)Session["UserName"] + "_ChampionshipReport_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                // MapPath resolves the bare name against the current page's folder, so the
                // window.open call below can reach the file by that same relative name.
                string lFile = Server.MapPath(lFileName);
                if (System.IO.File.Exists(lFile))
                {
                    // Deleting first matters because AppendText would otherwise add to an older
                    // file of the same name. This way the file holds only this export.
                    System.IO.File.Delete(lFile);
                }
                StringWriter lStringWriter = new StringWriter();
                HtmlTextWriter lHTMLWriter = new HtmlTextWriter(lStringWriter);
                StreamWriter lSaveFileStream = File.AppendText(lFile);
                lSaveFileStream.WriteLine(lHTML);
                lSaveFileStream.Close();

                // Session["IsExcel"] must be set. A missing value throws on ToString, which is
                // logged by the catch below, and then no popup script is registered.
                Boolean lIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (lIsExcel == true)
                {
                    lGenClass.SaveAsExcel(lFile);
                }

                string lScript = "<script language=JavaScript>window.open('" + lFileName + "','ChampionshipReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

                // The fixed key "clientScript" stops the popup script from being registered twice
                // in one response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", lScript);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("ChampionshipReport: btnExport_Click()", (ex.InnerException ?? ex).Message);
        }
    }

    /// <summary>
    /// Builds one HTML table: a bold header row with the column names, then one row per data row
    /// holding each value's ToString. DBNull values become empty cells. For example, 2 columns and
    /// 3 rows give 4 tr elements with 2 td each. Text is inserted as it stands, and on an exception
    /// the partial markup built so far is returned.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        StringBuilder lstrBuilder = new StringBuilder();
        try
        {
            lstrBuilder.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            lstrBuilder.Append("<tr>");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                lstrBuilder.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>");
            }
            lstrBuilder.Append("</tr>");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                lstrBuilder.Append("<tr>");
                for (int k = 0; k < dt.Columns.Count; k++)
                {
                    lstrBuilder.Append("<td>" + dt.Rows[i][k].ToString() + "</td>");
                }
                lstrBuilder.Append("</tr>");
            }
            lstrBuilder.Append("</table>");

        }
        catch (Exception ex)
        {
            export.WriteToLog("ChampionshipReport: ConvertDataTableToHTML()", (ex.InnerException ?? ex).Message);
        }
        return lstrBuilder.ToString();
    }
    #endregion

    #region GENERIC CLASS
    /// <summary>
    /// Shape of each control description returned by GetControlForChampionshipReport. This page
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
    #endregion
}
