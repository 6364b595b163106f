/*
 * Shows a month-on-month ABC comparison report, with filters for distributor, division and date.
 * The first load fills two dropdown lists from the database, each with a prompt item at index 0.
 * Choosing that prompt means "no filter". Changing the distributor refills the division list with
 * only that distributor's divisions, or refills the distributor list when the prompt is picked. Go
 * runs a stored procedure through ODBC, renders the result as HTML and keeps the DataSet in
 * session. Export Excel writes that saved DataSet to a file under the site and opens it in a
 * popup, so it reflects the last Go.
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
using System.Text;

using System.Data.Odbc;
using System.Data.SqlClient;


public partial class JNJABCDealerStatus : System.Web.UI.Page
{
    GenClass dmGen = new GenClass();
    Report rpt = new Report();

    string connectionString = "";
    string strUserId = string.Empty;
    string strAreaId = string.Empty;
    string query = string.Empty;
    string distributorId = string.Empty;
    string divisionId = string.Empty;
    string appendQuery = string.Empty;
    DateTime datetime;
    Export exp = new Export();
    DataSet ds = new DataSet();
    string distributorName = string.Empty;
    string excelHtml = string.Empty;
    string chkRadio = string.Empty;
    string itemClassificationId = string.Empty;
    string itemClassificationCriteria = string.Empty;
    /// <summary>
    /// Shared field that getSettings replaces with a new connection on each call.
    /// </summary>
    OdbcConnection conn = new OdbcConnection();

    /// <summary>
    /// Doubles single quotes so a value can be placed inside a quoted SQL literal; null passes
    /// through unchanged.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            string SqlConnectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

            strUserId = (string)Session["UserId"];
            strAreaId = (string)Session["UserAreaID"];

            // The classification id is passed to the stored procedure, and the criteria text
            // becomes an extra filter on the division queries.
            itemClassificationId = (string)Session["SelDevision"];
            itemClassificationCriteria = (string)Session["ItemClassificationCriteria"];

            if (!this.Page.IsPostBack)
            {
                lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
                lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");

                // If getSettings returns an empty string, this conversion throws and the catch
                // below logs it, so the date and both lists stay unfilled.
                Int32 firstMonth = Convert.ToInt32(getSettings("FIRSTMONTH"));

                datetime = DateTime.Today;
                // Day, month text from rpt.getMonthInWords and year, joined by hyphens. This is
                // the default date passed to the report.
                txtFromDate.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;

                if (string.IsNullOrEmpty(itemClassificationCriteria))
                {
                    appendQuery = "";
                }
                else
                {
                    // Double quotes in the stored criteria are turned into single quotes, and the
                    // text is joined to the division query's WHERE clause with " and ".
                    appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
                }

                #region "Fetch DistributorId"

                query = string.Empty;

                // Parameterized lookup of the distributor tied to the logged-in user.
                // Convert.ToString turns a null or DBNull result into an empty string.
                query = "select DistributorId from dbo.PDistributor where UserId = @UserId";

                using (SqlConnection cn = new SqlConnection(SqlConnectionString))
                {
                    cn.Open();

                    using (SqlCommand cmd = new SqlCommand(query, cn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                        distributorId = Convert.ToString(cmd.ExecuteScalar());
                        // Other pages can read this session value.
                        Session["DistributorId"] = distributorId.ToString();
                    }
                    // Close objects
                    cn.Close();
                }

                #endregion

                #region "Fetch Distributor"

                query = string.Empty;

                // Lists validated distributors whose AREAID belongs to an area whose AreaParentId
                // contains, by LIKE '%id%', any area mapped to the user.
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' "; 
                query += "and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strUserId) + "') as usermultiarea where AreaParentId like ";
                query += " '%' + usermultiarea.UserAreaId + '%') order by Distributor";

                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                // The prompt is the label without its last two characters. Every handler compares
                // SelectedItem with this same string to detect "no distributor chosen".
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());

                #endregion

                #region "Fetch Division"

                query = string.Empty;

                // With no distributor chosen, lists every division that has a verification row,
                // narrowed by the classification criteria.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";

                ddlDivision.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());

                #endregion
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("JNJABCDealerStatus : Page_Load ", ex.ToString());
        }
    }

    /// <summary>
    /// Returns the Name column of the Settings row with the given Id, or an empty string when an
    /// OdbcException is raised. Other exceptions still propagate after the finally block runs.
    /// </summary>
    public string getSettings(string Id)
    {
        string strName = string.Empty;
        string _myConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];

        OdbcCommand myCommand = null;
        OdbcDataReader myReader = null;

        try
        {
            conn = new OdbcConnection(_myConnectionString);
            conn.Open();

            // ODBC binds parameters by position to each "?", so the name given to AddWithValue is
            // not used for matching.
            string Query = "Select Name From Settings " +
                            "Where Id = ?";

            myCommand = new OdbcCommand(Query, conn);
            myCommand.Parameters.AddWithValue("@Id", Id.Trim());
            myReader = myCommand.ExecuteReader();

            // Only the first row is read.
            myReader.Read();
            strName = myReader["Name"].ToString();
        }
        catch (OdbcException ex)
        {
        }
        finally
        {
            // The finally block runs whether or not the query succeeded.
            conn.Close();
            myCommand.Dispose();
        }

        return strName;
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {

        try
        {
            StringBuilder resultBuilder = new StringBuilder();

            // The prompt item maps to an empty filter value. A real choice adds "Distributor :
            // name and " to the caption shown above the report.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                resultBuilder.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " and ");
            }

            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
            {
                divisionId = "";
            }
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                resultBuilder.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }
            // Example caption with every filter set: "Distributor : A and Segment : B,  Date : "
            // followed by the date text.
            if (txtFromDate.Text != "")
            {
                resultBuilder.Append(" Date : " + txtFromDate.Text);
            }
            ds = new DataSet();

            // The five "?" placeholders are filled in the order the parameters are added: user,
            // classification, distributor, division, date. Reordering these lines changes which
            // value each argument receives.
            OdbcDataAdapter adapter = new OdbcDataAdapter("EXEC prJALTELIOMonthCompareABC ?,?,?,?,?", connectionString);
            adapter.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? "");
            adapter.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? "");
            adapter.SelectCommand.Parameters.AddWithValue("@DistributorId", distributorName ?? "");
            adapter.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionId ?? "");
            adapter.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text ?? "");
            // A timeout of 0 lets the procedure run without a time limit.
            adapter.SelectCommand.CommandTimeout = 0;

            Session["ErrorPosition"] = "After EXEC prJALTELIODealerStatus";
            adapter.Fill(ds);


            // btnExportExcel_Click reuses this result instead of running the procedure again.
            Session["ds"] = ds;

            // The returned HTML is placed into Label2 so the report appears on the page.
            excelHtml = exp.Export_To_Excel_ABCMonthCompare((string)Session["CompName"], "Month on month comp. ABC", resultBuilder.ToString(), "", "", ds,true,true);
            Label2.Text = excelHtml;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("JNJABCDealerStatus : btnGo_Click ", ex.ToString());
        }
    }
    /// <summary>
    /// Runs again on each postback, because appendQuery and query are instance fields that are not
    /// kept between requests.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (string.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }
            // Choosing the prompt rebinds the full distributor list, which puts the selection back
            // on the prompt item.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                #region "Fetch Distributor"

                query = string.Empty;
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' ";
                query += "and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql(strUserId) + "') as usermultiarea where AreaParentId like ";
                query += " '%' + usermultiarea.UserAreaId + '%') order by Distributor";
                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());

                #endregion


            }
            else
            {


                #region "Fetch Division"

                query = string.Empty;

                // Restricts the division list to the chosen distributor. Rebinding clears any
                // earlier division choice and restores the prompt at index 0.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where DistributorDivisionVerification.DistributorId = '" + EscapeSql(ddlDistributor.SelectedValue.ToString()) + "' and PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
                ddlDivision.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());

                #endregion
            }
        }
        catch (Exception ex)
        {

        }
    }
    /// <summary>
    /// Builds the same caption as btnGo_Click, exports the DataSet saved in session to a file, and
    /// opens that file in a popup window.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string strFileName = string.Empty;
        string strPath = string.Empty;
        string strFileExt = string.Empty;
        Session["ErrorLocation"] = "Error in JNJABCDealersStatus.aspx.cs :Error in Exporting to Excel on btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click()";

        try
        {

            // The session extension becomes the file suffix and is also passed to
            // exp.AddExcelObject; it is lowercased first.
            strFileExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The name is the login id plus a fixed title, plus a timestamp in yyyyMMMddhhmmss
            // form (four-digit year, short month name, day, 12-hour hour, minutes, seconds), plus
            // the extension.
            strFileName = ((string)Session["LoginId"] + "_Month_on_month_comp_ABC_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExt);

            StringBuilder resultBuilder = new StringBuilder();

            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                resultBuilder.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " and ");
            }

            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
            {
                divisionId = "";
            }
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                resultBuilder.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }
            if (txtFromDate.Text != "")
            {
                resultBuilder.Append(" Date : " + txtFromDate.Text);
            }

            string sTemp = string.Empty;

            // Uses the DataSet from the most recent Go, not the current dropdown values, so
            // changed filters alter only the caption until Go is pressed again.
            sTemp = exp.Export_To_Excel_ABCMonthCompare((string)Session["CompName"], "Month on month comp. ABC", resultBuilder.ToString(), "", "", (DataSet)Session["ds"], true, true);

            Session["ErrorPosition"] = "After calling btnExportExcel_Click()";

            // MapPath resolves the bare file name against the current request's folder, which is
            // also where the popup's relative URL points.
            strPath = Server.MapPath(strFileName);

            exp.AddExcelObject(strPath, sTemp, strFileExt);

            string popupScript = "<script language=JavaScript>window.open('" + strFileName + "', 'Month on month comp. ABC','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The key check keeps the popup script from being registered twice in one response.
            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("btnExportExcel_Click()", ex.ToString());
        }
    }
}
