/*
 * Shows the schemes returned by the ProClaimzAPI dashboard endpoint in a grid, with a checkbox on
 * each row, and writes the selection back. On the first request the GET response is read as a
 * ProclaimzDTO. Its DefaultValues array is turned into a DataTable and bound to
 * dgProClaimzSchemes. The master checkbox copies its state to every row. The Update button posts
 * each row's scheme id and checked state to the update endpoint. Both calls build their address
 * from the configured strAPIUrl.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


public partial class SchemeDashboard : System.Web.UI.Page
{

    #region Class Variables
    /// <summary>
    /// declaring class objects and variables 
    /// </summary>
    string strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
    ProClaimzAPI proClaimzAPI = new ProClaimzAPI();
    DataSet oDS = new DataSet();
    Export exp = new Export();
    GenClass objGen = new GenClass();
    string strAPIUrl = System.Configuration.ConfigurationSettings.AppSettings["ProClaimzApiUrl"];
    #endregion

    #region Page Events
    /// <summary>
    /// Binds the dashboard schemes on the first load of the page
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Binding only on the first request keeps the user's ticks across postbacks, and the
        // update handler reads the rows the grid kept from that first bind.
        if (!Page.IsPostBack)
        {
            btnUpdate.Enabled = true;
            BindProclaimzSchemes();
        }
    }

    override protected void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }

    #endregion

    #region WebControl Events
    protected void BindProclaimzSchemes()
    {
        DataTable dtProclaimzSchemes = new DataTable();
        string strResponse = string.Empty;
        // The relative path is appended directly, so the configured ProClaimzApiUrl must already
        // end with a slash.
        string strUrl = strAPIUrl + "Scheme/GetSchemesForDashboard";
        strResponse = proClaimzAPI.GetJSON(strUrl, "");
        // On an empty response the grid stays unbound and the master checkbox keeps its markup
        // visibility.
        if (!string.IsNullOrEmpty(strResponse))
        {
            ProClaimzAPI.ProclaimzDTO proclaimz = JsonConvert.DeserializeObject<ProClaimzAPI.ProclaimzDTO>(strResponse);
            JArray objResult = proclaimz.DefaultValues;
            // Json.NET builds the table's columns from the properties of the array's objects, and
            // the grid template then looks for a chkbox and a schemeId control in each row.
            dtProclaimzSchemes = JsonConvert.DeserializeObject<System.Data.DataTable>(objResult.ToString());
            dgProClaimzSchemes.DataSource = dtProclaimzSchemes;
            dgProClaimzSchemes.DataBind();
            chkAllProclaimzSchemes.Visible = true;
        }
    }
    protected void chkAllProclaimzSchemes_CheckedChanged(object sender, EventArgs e)
    {
        
        // Every grid row must contain a CheckBox with id chkbox, because its Checked property is
        // set without a null check.
        if (chkAllProclaimzSchemes.Checked)
        {
            foreach (DataGridItem dgItem in dgProClaimzSchemes.Items)
            {
                CheckBox chkAll;
                chkAll = (CheckBox)dgItem.FindControl("chkbox");
                chkAll.Checked = true;
            }
        }

        if (!chkAllProclaimzSchemes.Checked)
        {
            foreach (DataGridItem dgItem in dgProClaimzSchemes.Items)
            {
                CheckBox chkAll;
                chkAll = (CheckBox)dgItem.FindControl("chkbox");
                chkAll.Checked = false;
            }
        }
    }
    
    #endregion

    private void btnUpdate_Click(object sender, EventArgs e)
    {
        string strResponse = string.Empty;
        string strUrl = string.Empty;
        string strJSONData = string.Empty;
 
        // All rows are sent, not only ticked ones, so unticking a scheme is also saved; for three
        // rows with only the second ticked, the body lists false, true, false.
        List<ProClaimzAPI.SchemeDashboardDetails> schemes = new List<ProClaimzAPI.SchemeDashboardDetails>();
        foreach (DataGridItem dgItem in dgProClaimzSchemes.Items)
        {
            CheckBox chkSelectedSchemes;
            Label  lblSchemeId;
            chkSelectedSchemes = (CheckBox)dgItem.FindControl("chkbox");
            lblSchemeId = (Label) dgItem.FindControl("schemeId");
            schemes.Add(new ProClaimzAPI.SchemeDashboardDetails{SchemeId = lblSchemeId.Text, IsDashboardScheme = chkSelectedSchemes.Checked});
        }
        strJSONData = JsonConvert.SerializeObject(schemes);
        strUrl = strAPIUrl + "Scheme/UpdateDashboardSchemes";
        strResponse = proClaimzAPI.PostJSON(strUrl, strJSONData);
        // Any non-empty response counts as success; its content is not inspected, and on failure
        // the success label keeps its earlier text.
        if (!string.IsNullOrEmpty(strResponse))
        {
            lblSuccessMsg.Text = "Records updated successfully.";
            lblErrorMsg.Text = string.Empty;
        }
        else
        {
            lblErrorMsg.Text = "Records updation failed";
        }
    }
}
