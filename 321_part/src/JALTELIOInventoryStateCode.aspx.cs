/*
 * Builds an "Inventory Per State by Code" report page. On every request Page_Load reads the user,
 * area and item-classification values from session. On the first request only, it also fills the
 * distributor and division dropdowns, each headed by a placeholder item, and sets the date box to
 * today. btnGo_Click turns the current selections into parameters for a stored procedure, renders
 * the result as HTML into Label2 and keeps the DataSet in Session["ds"]. btnExportExcel_Click
 * writes that same stored DataSet to a file, so a Go click must come first in the session.
 * Exceptions are logged through exp.WriteToLog and not rethrown.
 */
using System;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Net.Mail;

public partial class JALTELIOInventoryStateCode : System.Web.UI.Page
{
    #region class level declarations
    /// <summary>
    /// Helper used for both the label captions and the dropdown data sources.
    /// </summary>
    GenClass dmGen = new GenClass();
    Report rpt = new Report();
    /// <summary>
    /// ODBC connection string used by the dropdown queries and the report procedure, set again on
    /// every Page_Load because fields start empty for each request.
    /// </summary>
    string connectionString = "";
    string strUserId = string.Empty;
    string strAreaId = string.Empty;
    string query = string.Empty;
    /// <summary>
    /// appendQuery holds the extra " and ..." filter for the division query; distributorId is the
    /// current user's own distributor looked up in Page_Load.
    /// </summary>
    string distributorId = string.Empty, divisionId = string.Empty, appendQuery = string.Empty;
    Export exp = new Export();
    /// <summary>
    /// Replaced on each Go click and also stored in Session["ds"] for the export handler.
    /// </summary>
    DataSet ds = new DataSet();
    string distributorName = string.Empty, excelHtml = string.Empty, chkRadio = string.Empty;
    string itemClassificationId = string.Empty, itemClassificationCriteria = string.Empty;
    OdbcConnection conn = new OdbcConnection();
    DateTime datetime;
    #endregion

    #region page load event
    /// <summary>
    /// Event		: Page_Load Event
    /// Created On	: 15/2/2014
    /// Description	: It contains code for assigning the label text and combo box values
    /// </summary>	
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Two settings are used: the ODBC string for reports and dropdowns, and a separate
            // SqlClient string only for the distributor lookup below.
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

            /// fetch UserId, AreaId, SelDevision from session
            strUserId = (string)Session["UserId"];
            // A session value that is not a string makes these casts throw, and the catch below
            // then logs the error and skips the dropdown setup.
            strAreaId = (string)Session["UserAreaID"];
            itemClassificationId = (string)Session["SelDevision"];
            itemClassificationCriteria = (string)Session["ItemClassificationCriteria"];

            // Dropdowns are built only on the first request; on postbacks their items come back
            // from view state, and the change handler rebuilds them when needed.
            if (this.Page.IsPostBack == false)
            {
                lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");
                datetime = System.DateTime.Today;
                // Produces day, month word and year joined by dashes, with no leading zero on the
                // day; for example day 5 yields "5-" + getMonthInWords(month) + "-" + year.
                string start = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;
                txtDate.Text = start;                
                
                /// Threeway drilled down query for item classificaiton
                if (string.IsNullOrEmpty(itemClassificationCriteria))
                {
                    appendQuery = "";
                }
                else
                {
                    // Double quotes in the stored criteria become single quotes so they read as
                    // SQL string literals, and the leading " and " attaches the criteria to the
                    // division query's WHERE clause.
                    appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'");
                }

                /// fetch DistributorId based on userid from PDistributor table
                query = string.Empty;
                // The lookup is parameterized. When no row matches, ExecuteScalar returns null and
                // Convert.ToString gives an empty string, which is what goes into
                // Session["DistributorId"].
                query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
                using (SqlConnection con = new SqlConnection(SqlConnectionString))
                {
                    con.Open();
                    using (SqlCommand com = new SqlCommand(query, con))
                    {
                        com.CommandType = CommandType.Text;
                        com.Parameters.AddWithValue("@UserId", strUserId.ToString());
                        distributorId = Convert.ToString(com.ExecuteScalar());
                        Session["DistributorId"] = distributorId.ToString();
                    }
                    con.Close();
                }
                
                query = string.Empty;
                // Lists validated distributors whose AREAID is under any area mapped to the user,
                // where "under" means the mapped UserAreaId occurs anywhere inside AreaParentId.
                // The user id passes through SqlText before being quoted.
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, " +
                "dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and " +
                    "DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlText(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                
                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                // The placeholder is the label text minus its last two characters; for a
                // 20-character label it is the first 18. The handlers compare against this same
                // expression to detect "nothing selected".
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());

                query = string.Empty;
                // Before any distributor is chosen, divisions are not limited by distributor, only
                // by the optional classification filter.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, " +
                        "dbo.DistributorDivisionVerification where PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + 
                        " order by Name";

                ddlDivision.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("JALTELIOInventoryStateCode : Page_Load ", err.ToString());
        }
    }
    #endregion

    #region button go click event
    /// <summary>
    /// Event		: btnGo_Click Event
    /// Created On	: 15/2/2014
    /// Description	: It contains code for display records into table
    /// </summary>	
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            StringBuilder sbDisplayVal = new StringBuilder();
            ///Select condition is Distributor
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
                distributorName = "";
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                // The caption is built piece by piece, for example "Distributor : X , Segment : Y
                // and Date : D", and each part is left out when that filter is not set.
                sbDisplayVal.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " , ");
            }

            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
                divisionId = "";
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                sbDisplayVal.Append("Segment : " + ddlDivision.SelectedItem.ToString() + " and ");
            }

            if (txtDate.Text != "")
            {
                sbDisplayVal.Append("Date : " + txtDate.Text);
            }

            ds = new DataSet();
            // ODBC uses positional "?" markers, so the five AddWithValue calls must stay in the
            // same order as the procedure's arguments; the parameter names do not bind anything. A
            // CommandTimeout of 0 removes the time limit.
            using (OdbcDataAdapter dAdapt = new OdbcDataAdapter("EXEC prJALTELIOInventoryStateCode ?, ?, ?, ?, ?", connectionString))
            {
                dAdapt.SelectCommand.CommandTimeout = 0;
                // Leaves a session marker showing how far the request got before any failure in
                // the fill.
                Session["ErrorPosition"] = "After EXEC prJALTELIOInventoryStateCode";
                dAdapt.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? string.Empty);
                dAdapt.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? string.Empty);
                dAdapt.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorName);
                dAdapt.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionId);
                dAdapt.SelectCommand.Parameters.AddWithValue("@Date", txtDate.Text);
                dAdapt.Fill(ds);
                // Kept so the export handler can reuse these rows without running the procedure
                // again.
                Session["ds"] = ds;
                // The export helper returns HTML, which is shown directly in Label2 here and
                // written to a file in the export handler.
                excelHtml = exp.Export_TO_Excel_InventoryStateCode((string)Session["CompName"], "Inventory Per State by Code", sbDisplayVal.ToString(), "", "", ds, true, true);
                Label2.Text = excelHtml;
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("JALTELIOInventoryStateCode : btnGo_Click ", err.ToString());
        }
    }
    #endregion

    /// <summary>
    /// Event		: ddlDistributor_SelectedIndexChanged Event
    /// Created On	: 15/2/2014
    /// Description	: It contains code to fill ddlDivision
    /// </summary>	
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // appendQuery must be rebuilt here because Page_Load sets it only on the first request,
        // and on a postback the field starts empty.
        try
        {
            /// Threeway drilled down query for item classificaiton
            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'");
            }

            // When the placeholder is chosen again, the distributor list is rebound, which leaves
            // the placeholder selected and the division list as it was. Otherwise, the division
            // list is narrowed to divisions verified for the chosen distributor.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                query = string.Empty;
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, " +
                    "dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and " +
                    "DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlText(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());
            }
            else
            {
                query = string.Empty;
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, " +
                    "dbo.DistributorDivisionVerification where DistributorDivisionVerification.DistributorId = '" + SqlText(ddlDistributor.SelectedValue.ToString()) +
                    "' and PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
                
                ddlDivision.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Event       :   btnExportExcel_Click event
    /// Created On  :   15/2/2014
    /// Description :   This event is used to export into Excel    
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strExcelName = string.Empty, gencsvPath = string.Empty, excelextn = string.Empty;
        try
        {
            /// fetch the excel file extension that is configured
            excelextn = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            /// Set the file name of the excel and csv files
            strExcelName = Convert.ToString(Session["LoginId"]) + "_Inventory_Per_State_by_Code_"
                + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + excelextn;

            // The caption logic repeats btnGo_Click's, but the rows come from Session["ds"] saved
            // by the last Go click and are not queried again, so the caption reflects the current
            // selections.
            StringBuilder sbDisplayVal = new StringBuilder();
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
                distributorName = "";
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                sbDisplayVal.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " , ");
            }

            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
                divisionId = "";
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                sbDisplayVal.Append("Segment : " + ddlDivision.SelectedItem.ToString() + " and ");
            }

            if (txtDate.Text != "")
            {
                sbDisplayVal.Append("Date : " + txtDate.Text);
            }

            string excelHtml = string.Empty;
            // If Go has not run in this session, Session["ds"] is null and that null is what gets
            // passed to the export helper.
            excelHtml = exp.Export_TO_Excel_InventoryStateCode((string)Session["CompName"], "Inventory Per State by Code", sbDisplayVal.ToString(), "", "", (DataSet)Session["ds"], true, true);

            ///To generate excel
            gencsvPath = Server.MapPath(strExcelName);
            // The file name is relative, so Server.MapPath places the file beside this page. The
            // configured extension is used both in the name and as the format argument.
            exp.AddExcelObject(gencsvPath, excelHtml, excelextn);

            ///To Open Excel
            string fpath = "<script language=JavaScript>window.open('" + strExcelName + "','Inventory Per State by Code','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes," +
                          "location=center,resizable=yes,status=yes');</script>";
            // The "clientScript" key lets only one startup script be registered per response. The
            // relative file name lets the browser open the file that was just written.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fpath);
            }
        }
        catch (Exception err)
        {
            exp.WriteToLog("JALTELIOInventoryStateCode : btnExportExcel_Click ", err.ToString());
        }
    }

    /// <summary>
    /// Escapes a value for use inside a quoted SQL literal
    /// </summary>
    private string SqlText(string value)
    {
        // A null becomes an empty string, and each single quote is doubled, so O'Neil becomes
        // O''Neil inside a quoted literal.
        return value == null ? string.Empty : value.Replace("'", "''");
    }
}
