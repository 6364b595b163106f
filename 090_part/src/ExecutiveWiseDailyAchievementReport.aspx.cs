/*
 * Builds the executive-wise daily achievement report page. On first load it fills a UOM list,
 * preselecting the configured default, and an executive list drawn from the logged-in user's
 * children. On Generate it runs a stored procedure with those choices and passes the result set to
 * an Excel export. It then streams a file with that same name, taken from the configured report
 * folder, as a download. strQuery is a scratch field that each step overwrites before use.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.Data;


public partial class ExecutiveWiseDailyAchievementReport : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Fields are rebuilt on every request, so values such as strSalesman set during the first load
    /// are empty again on postback.
    /// </summary>
    string strQuery = string.Empty;
    string strDefaultUOM = string.Empty;
    private string _letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    string strSalesman = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!IsPostBack)
            {
                strSalesman = genObj.getLabelName("SALESMAN");
                lblUsers.Text = strSalesman;

                strDefaultUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");

                strQuery = "select ID,UOMDescription as Name from UOMMaster";
                DataSet ods = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", strQuery);
                if (ods.Tables.Count > 0)
                {
                    ddlUOM.DataSource = ods;
                    ddlUOM.DataTextField = "Name";
                    ddlUOM.DataValueField = "ID";
                    ddlUOM.DataBind();
                    // The placeholder is inserted after binding so it sits at index 0, which
                    // btnGenerate_Click reads as "no UOM chosen" through SelectedIndex > 0.
                    ddlUOM.Items.Insert(0, "Select UOM");
                    if (strDefaultUOM != "")
                    {
                        ddlUOM.SelectedValue = strDefaultUOM;

                    }
                    else
                    {
                        ddlUOM.SelectedValue = "0";
                    }
                }

                strQuery = "SELECT USERCODE,USERNAME from fnGetUserChildren('" + (string)Session["LoginId"] + "') order by USERNAME";
                DataSet dsGrid = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Users", strQuery);

                ddlExecutive.DataSource = dsGrid;
                ddlExecutive.DataTextField = "USERNAME";
                ddlExecutive.DataValueField = "USERCODE";
                ddlExecutive.DataBind();
                // Drops the last two characters of the label text, so an 8-character label keeps
                // its first 6; a label shorter than two characters makes Substring throw.
                ddlExecutive.Items.Insert(0, "Select " + strSalesman.Substring(0, strSalesman.Length - 2));

            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ExecutiveWiseDailyAchievementReport.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string strFilePath = string.Empty;
        string strFullPath = string.Empty;
        string extension = string.Empty;
        try
        {

            lblErrorMsg.Text = string.Empty;
            // The login id comes first, followed by two empty string arguments; the UOM id and
            // executive code are appended below, giving for example exec ... 'id','','',3,'' when
            // UOM 3 is chosen and no executive is chosen.
            strQuery = "exec prExecutiveWiseDailyAchievementReport  '" + (string)Session["LoginId"] + "','',''";
            if (ddlUOM.SelectedIndex > 0)
            {
                int uomId;
                // A non-numeric selected value falls back to 0, so the procedure always receives
                // an integer literal.
                strQuery = strQuery + "," + (int.TryParse(ddlUOM.SelectedValue, out uomId) ? uomId.ToString() : "0");
            }
            else
            {
                // Setting the message is what stops generation: the block guarded by the
                // empty-message check below is skipped.
                lblErrorMsg.Text = "Please select UOM.";
                strQuery = strQuery + ",0";
            }
            if (ddlExecutive.SelectedIndex > 0)
            {
                // Single quotes are doubled so the code stays inside its SQL string literal.
                strQuery = strQuery + ",'" + ddlExecutive.SelectedValue.Replace("'", "''") + "'";
            }
            else
            {
                // An empty code is passed when the placeholder is still selected.
                strQuery = strQuery + ",''";
            }

            if (lblErrorMsg.Text == string.Empty)
            {
                DataSet ds = new DataSet();
                ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Result", strQuery);

                strQuery = "select name from settings where id='REPORTPATH'";

                string p_strFilePath = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                // The name is made of the user name, the report name and a timestamp made of year,
                // abbreviated month name, day, 12-hour hour, minutes and seconds, with an .xls
                // suffix.
                strFilePath = (string)Session["UserName"] + "_ExecutiveWiseDailyAchievementReport_" + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

                CLImport.TestMailImport ZA = new CLImport.TestMailImport();
                ZA.ExportPivoteExcelExecutiveWiseDailyAchievement("", strFilePath, "", "", "", ds, true, true);
                // The same relative name given to the export is joined to REPORTPATH, so the file
                // streamed below is the one named in that call.
                strFullPath = p_strFilePath + strFilePath;

                HttpResponse response = HttpContext.Current.Response;
                response.ClearContent();
                response.Clear();
                response.ContentType = "application/xls";
                // The download name in the header is the generated file name without the folder.
                response.AddHeader("Content-Disposition", "attachment; filename=" + strFilePath + ";");
                // WriteFile, not TransmitFile: under Mono TransmitFile reads the length of the Windows-style path (REPORTPATH 'Reports\\') without mapping it.
                response.WriteFile(strFullPath);
                response.Flush();
                // Ending the response keeps the page's own markup from being appended after the
                // file bytes.
                Response.End();

            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ExecutiveWiseDailyAchievementReport.aspx.cs:In btnGenerate_Click() Function", ex.ToString());
        }
    }

    protected void btnReset_Click(object sender, EventArgs e)
    {
        try
        {
            ddlExecutive.SelectedIndex = 0;
            // Both lists fall back to their index-0 placeholders.
            ddlUOM.SelectedIndex = 0;
            lblErrorMsg.Text = string.Empty;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ExecutiveWiseDailyAchievementReport.aspx.cs:In btnReset_Click() Function", ex.ToString());
        }
    }
}
