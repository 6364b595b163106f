/*
 * Lists schemes fetched from the ProClaimz web API and lets the user choose which appear on the
 * dashboard. On first load, BindProclaimzSchemes GETs the scheme list, converts its DefaultValues
 * array into a DataTable and binds it to dgProClaimzSchemes. The select-all checkbox sets or
 * clears the "chkbox" checkbox in each grid row. btnUpdate_Click then posts every row's scheme id
 * and checkbox state back to the API as a JSON list.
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
using System.Data.Odbc;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlClient;

/// <summary>
/// Description: This Page is used to select the schemes shown on the dashboard
/// </summary>

public partial class SchemeDashboard : System.Web.UI.Page
{
    /// <summary>
    /// Performs the GET and POST calls to the API and returns each response body as a string.
    /// </summary>
    ProClaimzAPI proClaimzAPI = new ProClaimzAPI();
    DataSet oDS = new DataSet();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Endpoint paths are appended by plain concatenation, so the configured base URL must end with
    /// a "/".
    /// </summary>
    string strAPIUrl = ConfigurationSettings.AppSettings["ProClaimzApiUrl"];
    string strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];


    #region Page Load Method
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!this.Page.IsPostBack)
        {
            btnUpdate.Enabled = true;
            BindProclaimzSchemes();
        }
    }
    #endregion

    #region Web Form Designer generated code

    /// <summary>
    /// This method 'OnInit' is used to initialize control events
    /// </summary>
    /// <param name="e">Eventargs</param>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    #endregion

    #region MethodInitializeComponent

    /// <summary>
    /// This method 'InitializeComponent' is used to initialize Control events
    /// </summary>
    private void InitializeComponent()
    {
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    #region Bind Scheme Names

    protected void BindProclaimzSchemes()
    {
        DataTable oDTSchemeTypes = new DataTable();
        string response = string.Empty;
        string apiUrl = strAPIUrl + "Scheme/GetSchemesForDashboard";
        
        response = proClaimzAPI.GetJSON(apiUrl, "");
        // An empty response leaves the grid unbound and the select-all checkbox at its markup
        // default.
        if (!string.IsNullOrEmpty(response))
        {
            ProClaimzAPI.ProclaimzDTO objJsonResponseData = JsonConvert.DeserializeObject<ProClaimzAPI.ProclaimzDTO>(response);
            JArray jArr = objJsonResponseData.DefaultValues;
            // The DataTable columns come from the JSON property names; the grid's templates read
            // the "chkbox" and "schemeId" controls in each row.
            oDTSchemeTypes = JsonConvert.DeserializeObject<DataTable>(jArr.ToString());

            dgProClaimzSchemes.DataSource = oDTSchemeTypes;
            dgProClaimzSchemes.DataBind();
            chkAllProclaimzSchemes.Visible = true;
        }
    }

    /// <summary>
    /// Exactly one of the two branches runs, setting each row's checkbox to match the select-all
    /// state; the cast assumes every row contains "chkbox".
    /// </summary>
    protected void chkAllProclaimzSchemes_CheckedChanged(object sender, EventArgs e)
    { 
        if(chkAllProclaimzSchemes.Checked)
        {
            foreach (DataGridItem listItem in dgProClaimzSchemes.Items)
            {
                CheckBox cb = (CheckBox)listItem.FindControl("chkbox");
                cb.Checked = true;
            }
        }
        if(!chkAllProclaimzSchemes.Checked)
        {
            foreach (DataGridItem listItem in dgProClaimzSchemes.Items)
            {
                CheckBox cb = (CheckBox)listItem.FindControl("chkbox");
                cb.Checked = false;
            }
        }
    }
    #endregion

    #region Submit Method
    /// <summary>
    /// This event method is used to update the schemes shown on the dashboard
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">EventArgs</param>
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
        string response = string.Empty;
        string apiUrl = string.Empty;
        string postData = string.Empty;

        List<ProClaimzAPI.SchemeDashboardDetails> objSchemeDashboardList = new List<ProClaimzAPI.SchemeDashboardDetails>();

        // Every row is sent whether checked or not, so clearing a checkbox tells the API to remove
        // that scheme from the dashboard.
        foreach (DataGridItem item in dgProClaimzSchemes.Items)
        {
            CheckBox chkBox = (CheckBox)item.FindControl("chkbox");
            Label schemeId = (Label)item.FindControl("schemeId");

            // For example, a checked row whose label reads S1 becomes
            // {"SchemeId":"S1","IsDashboardScheme":true} in the posted array.
            objSchemeDashboardList.Add(new ProClaimzAPI.SchemeDashboardDetails { SchemeId = schemeId.Text, IsDashboardScheme = chkBox.Checked });
        }
        postData = JsonConvert.SerializeObject(objSchemeDashboardList);
        apiUrl = strAPIUrl + "Scheme/UpdateDashboardSchemes";
        response = proClaimzAPI.PostJSON(apiUrl, postData);
        // Any non-empty response body counts as success; its content is not inspected.
        if (!string.IsNullOrEmpty(response))
        {
            lblSuccessMsg.Text = "Records updated successfully.";
            lblErrorMsg.Text = string.Empty;
        }
        else
        {
            lblErrorMsg.Text = "Records updation failed";
        }
    }
    #endregion
}
