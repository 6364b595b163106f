/*
 * Lists purchase-order schemes from an HTTP API whose base address comes from the POPortalApiUrl
 * setting. btnGo_Click builds a query string from the filled filter fields, fetches JSON with
 * GetJSON, deserializes it into a DataTable and binds it to the schemeDistributors grid. It picks
 * the page from index and count values kept in the session. The three navigation handlers set the
 * page, rebind from Session["ds"] through BindGrid, and store the page index, page count and a row
 * estimate that btnGo_Click reads on its next search. GetJSON and PostJson return an empty string
 * when a request fails.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.Odbc;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net;
using System.Text;

public partial class PurchaseOrderSchemeListing : System.Web.UI.Page
{
    Export exp = new Export();

    string strLoginId;
    int Oldds;
    int PageCount;
    GenClass dmGen = new GenClass();
    DistributorClass dmDistributor = new DistributorClass();
    bool result;

    OdbcConnection con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    string schemeListingUrl = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        lblErrorMessage.Text = "";
        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            
            // Convert.ToInt32 turns a missing RowCount (null) into 0, which turns paging off.
            int Rows = Convert.ToInt32(Session["RowCount"]);
            if (Rows > 0)
            {
                schemeDistributors.AllowPaging = true;
                schemeDistributors.PageSize = Rows;
            }
            else
            {
                schemeDistributors.AllowPaging = false;
            }
        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        string SchemeName = txtSchemeName.Text;
        string FromDate = cboFromDate.Text;
        string ToDate = cboToDate.Text;
        DataTable ds = new DataTable();
        // The serialized filters are only written to the log; the request below is a GET that
        // carries them in the query string.
        Dictionary<string, object> pairs = new Dictionary<string, object>();
        pairs.Add("SchemeName", SchemeName);
        pairs.Add("FromDate", FromDate);
        pairs.Add("ToDate", ToDate);
        string json = JsonConvert.SerializeObject(pairs);
        exp.WriteToLog("ChampionshipReport: btnGo_Click(): JSON body: ", json);
        string schemeListingUrl = ConfigurationSettings.AppSettings["POPortalApiUrl"];
        schemeListingUrl += "Scheme/GetPOSchemeListing";
        // Only the first matching case applies: a name and a from-date without a to-date send just
        // the name. Only the scheme name is URL-encoded.
        if (txtSchemeName.Text != "" && cboFromDate.Text != "" && cboToDate.Text != "")
        {
            schemeListingUrl = schemeListingUrl + "?SchemeName=" + HttpUtility.UrlEncode(txtSchemeName.Text) + "&FromDate=" + cboFromDate.Text + "&ToDate=" + cboToDate.Text + "";
        }
        else if (txtSchemeName.Text != "")
        {
            schemeListingUrl = schemeListingUrl + "?SchemeName=" + HttpUtility.UrlEncode(txtSchemeName.Text) + "";
        }
        else if (cboFromDate.Text != "" && cboToDate.Text != "")
        {
            schemeListingUrl = schemeListingUrl + "?FromDate=" + cboFromDate.Text + "&ToDate=" + cboToDate.Text + "";
        }
        else if (cboFromDate.Text != "")
        {
            schemeListingUrl = schemeListingUrl + "?FromDate=" + cboFromDate.Text + "";
        }
        else if (cboToDate.Text != "")
        {
            schemeListingUrl = schemeListingUrl + "?ToDate=" + cboToDate.Text + "";
        }
        exp.WriteToLog("PurchaseOrderSchemeListing: btnGo_Click(): API URL: ", schemeListingUrl);
        try
        {
            // GetJSON returns "" when the call fails. A null table, or one with no rows, shows
            // "Data not found" and hides navigation.
            string rashi = GetJSON(schemeListingUrl);
            exp.WriteToLog("PurchaseOrderSchemeListing: btnGo_Click(): JSON Response: ", rashi);
            ds = JsonConvert.DeserializeObject<DataTable>(rashi);
            schemeDistributors.DataSource = ds; 
            Session["dtPurchaseOrderSchemeListing"] = ds;
            if (ds == null || ds.Rows.Count == 0)
            {
                lblErrorMessage.Text = "Data not found";
                lblErrorMessage.Visible = true;
                schemeDistributors.CurrentPageIndex = 0;
                schemeDistributors.DataBind();
                navigatorSetting(false);
            }
            else
            {
                // The stored page index is clamped to the last valid index, (n - 1) / Rows. For
                // example, 25 rows at 10 per page allow index 2, so a stored index 5 becomes 2.
                Session["SessiondsSELECT"] = ds.Rows.Count;
                int dsintra = Convert.ToInt32(Session["SessiondsSELECT"]);
                int dsi = Convert.ToInt32(Session["DistMasterPgIndex"]);
                int Rows = Convert.ToInt32(Session["RowCount"]);
                if (Rows > 0 && dsi > (dsintra - 1) / Rows)
                {
                    dsi = (dsintra - 1) / Rows;
                    Session["DistMasterPgIndex"] = dsi;
                }
                // Newpage is one less than the page count saved by the last navigation; with no
                // navigation yet, the count is 0 and Newpage is -1.
                int Pgcount = Convert.ToInt32(Session["DistMasterPgCount"]);
                int Newpage = (Pgcount - 1);
                int divd;
                if (Rows == 0)
                {
                    divd = 0;
                }
                else
                {
                    divd = dsintra % Rows;
                }
                int pages = (Convert.ToInt32(Session["Pages"]));
                // Fewer rows than one page always shows page 0.
                if (dsintra < Rows)
                {
                    schemeDistributors.CurrentPageIndex = 0;
                    schemeDistributors.DataBind();
                }
                else if (dsi < Newpage)
                {
                    schemeDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                    schemeDistributors.DataBind();
                }
                else if (divd == 0)
                {
                    int diff = dsi - 1;
                    if (diff < 0)
                    {
                        schemeDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                        schemeDistributors.DataBind();
                    }
                    else if (dsintra == pages)
                    {
                        schemeDistributors.CurrentPageIndex = dsi;
                        schemeDistributors.DataBind();
                        Session["DistMasterPgIndex"] = schemeDistributors.CurrentPageIndex;
                    }
                    else
                    {
                        schemeDistributors.CurrentPageIndex = (dsi - 1);
                        schemeDistributors.DataBind();
                        Session["DistMasterPgIndex"] = schemeDistributors.CurrentPageIndex;
                    }
                }
                else
                {
                    schemeDistributors.CurrentPageIndex = Convert.ToInt32(Session["DistMasterPgIndex"]);
                    schemeDistributors.DataBind();
                }
                // Items.Count counts only the rows on the current page.
                if (schemeDistributors.Items.Count != 0)
                {
                    navigatorSetting(true);
                }
                else
                {
                    navigatorSetting(false);
                }
                lblErrorMessage.Text = "";
                lblErrorMessage.Visible = false;
                // Session["ds"] is the table BindGrid rebinds on each navigation.
                Session["ds"] = ds;
                btnGo.Enabled = true;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeListing: btnGo_Click(): API URL: ", ex.ToString());
        }
    }
    /// <summary>
    /// Rebinds the grid from the table saved by the last successful search; an exception is logged
    /// and not rethrown.
    /// </summary>
    private void BindGrid()
    {
        try
        {
            DataTable ds = (DataTable)Session["ds"];
            schemeDistributors.DataSource = ds;
            schemeDistributors.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeListing: BindGrid(): ", ex.ToString());
            
        }
    }
    /// <summary>
    /// Clears the filters and the grid and hides navigation; the session paging values and
    /// Session["ds"] are left as they are.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtSchemeName.Text = "";
        cboFromDate.Text = "";
        cboToDate.Text = "";
        schemeDistributors.DataSource = null;
        schemeDistributors.DataBind();
        navigatorSetting(false);
        lblErrorMessage.Text = "";
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;

    }

    /// <summary>
    /// CommandArgument must hold a boxed int page index; a string would make the cast throw. After
    /// rebinding, the handler saves the page index, page count and row count of the shown page.
    /// Pages is the count times the rows on this page: 3 pages with 10 rows shown give 30, while a
    /// last page of 5 rows gives 15.
    /// </summary>
    protected void dgLeftNav_Command1(object sender, CommandEventArgs e)
    {
        schemeDistributors.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistMasterPgIndex"] = schemeDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = schemeDistributors.PageCount;
        Session["OldDataSet"] = schemeDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }
    /// <summary>
    /// Same steps as dgLeftNav_Command1; a change to the saved values has to be made in all three
    /// handlers.
    /// </summary>
    protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
    {
        schemeDistributors.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistMasterPgIndex"] = schemeDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = schemeDistributors.PageCount;
        Session["OldDataSet"] = schemeDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as dgLeftNav_Command1.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        schemeDistributors.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["DistMasterPgIndex"] = schemeDistributors.CurrentPageIndex;
        Session["DistMasterPgCount"] = schemeDistributors.PageCount;
        Session["OldDataSet"] = schemeDistributors.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Sends json as an ASCII-encoded POST body and returns the response text, or "" on any
    /// failure. ContentLength uses the string length, which matches the byte count because ASCII
    /// writes one byte per character. The body is written only when json is not empty.
    /// </summary>
    public string PostJson(string completeAPIUrl, string json)
    {
        string parsedContent = string.Empty;

        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(completeAPIUrl);
            request.Referer = completeAPIUrl;
            request.ContentType = "application/json";
            request.Method = "POST"; //POST,GET

            request.KeepAlive = true;
            request.ContentLength = json.Length;
            if (!string.IsNullOrEmpty(json))
            {
                using (Stream stream = request.GetRequestStream())
                {
                    using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII))
                    {
                        writer.Write(json);
                    }
                }
            }
            try
            {
                WebResponse response = request.GetResponse();
                using (Stream stream = response.GetResponseStream() ?? Stream.Null)
                using (StreamReader readStream = new StreamReader(stream))
                {
                    parsedContent = readStream.ReadToEnd();
                }

            }
            catch (WebException ex)
            {
                // HTTP error statuses are logged only when a response object exists; other
                // WebException statuses return "" with no log entry.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var resp = ex.Response as HttpWebResponse;
                    if (resp != null)
                    {
                        exp.WriteToLog("PurchaseOrderSchemeListingAPI.aspx.cs:Postjson()", ex.ToString());
                    }
                }
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeListingAPI.aspx.cs:PostJson()", ex.ToString());
        }

        return parsedContent;

    }
    /// <summary>
    /// Performs a GET and returns the body as text. Any WebException, including an HTTP error
    /// status, is dropped and "" is returned; other exceptions are logged.
    /// </summary>
    public string GetJSON(string completeAPIUrl)
    {
        string parsedContent = string.Empty;

        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(completeAPIUrl);
            request.Referer = completeAPIUrl;
            request.ContentType = "application/json";
            request.Method = "GET"; //POST,GET
            request.KeepAlive = true;
            try
            {
                WebResponse response = request.GetResponse();
                // A null response stream is read as empty through Stream.Null.
                using (Stream stream = response.GetResponseStream() ?? Stream.Null)
                using (StreamReader readStream = new StreamReader(stream))
                {
                    parsedContent = readStream.ReadToEnd();
                }

            }
            catch (WebException)
            {
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("PurchaseOrderSchemeListing.aspx.cs:GetJSON()", ex.ToString());
        }

        return parsedContent;

    }
}
