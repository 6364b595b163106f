/*
 * Builds the "inventory position in terms of days and reorder level" report and exports it to a
 * spreadsheet file. Page_Load reads the user, item-classification id and classification criteria
 * from the session on every request. On the first request it also sets today's date, looks up the
 * user's own distributor id into the session and fills the distributor and division lists.
 * Changing the distributor narrows the division list to that distributor. Go runs a stored
 * procedure with the current filters, stores the DataSet in Session["ds"] and renders it. Export
 * writes that stored DataSet to a file with a caption built again from the current selections.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Configuration;
using System.Xml.Serialization;
using System.Xml.Schema;
using KeyValuePair;
using Microsoft.VisualBasic;
using System.Data.SqlClient;

public partial class JALTELIOInventoryReorder : System.Web.UI.Page
{
    #region "Variable Declaration And Assignment"

    /// <summary>
    /// GenClass supplies the label texts and the list data. The Report instance turns a month
    /// number into words for the date box.
    /// </summary>
    GenClass dmGen = new GenClass();
    Export exp = new Export();
    Report rpt = new Report();

    private DataSet ds = new DataSet();
    string connectionString = string.Empty;
    string distributorName = string.Empty;
    string excelHtml = string.Empty;
    DateTime datetime;

    /// <summary>
    /// These fields start empty on every request because a new page object serves each postback.
    /// Page_Load fills the session-based ones again before any handler runs.
    /// </summary>
    string itemClassificationId = string.Empty;
    string appendQuery = string.Empty;
    string strUserId = string.Empty;
    string strAreaId = string.Empty;
    string query = string.Empty;
    string distributorId = string.Empty;
    string divisionId = string.Empty;
    string itemClassificationCriteria = string.Empty;

    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string connectionStringOne = ConfigurationSettings.AppSettings["SqlConnectionString"];

        strUserId = (string)(Session["UserId"]);
        strAreaId = (string)(Session["UserAreaID"]);
        // "SelDevision" is read exactly as spelled; this value goes to the procedure as the item
        // classification id.
        itemClassificationId = (string)(Session["SelDevision"]);
        itemClassificationCriteria = (string)(Session["ItemClassificationCriteria"]);

        if (!Page.IsPostBack)
        {

            // Each placeholder is this label text without its last two characters, and the
            // handlers compare the selected text against that same string.
            lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");

            datetime = System.DateTime.Today;
            // The day has no leading zero, so the 5th gives "5-" followed by the month word and
            // the year.
            txtDate.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;

            if (String.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                // Double quotes in the stored criteria become single quotes so they work as SQL
                // literals. The whole criteria string is then appended after " and " to the
                // division query.
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }

            query = string.Empty;
            // This query passes UserId as a named SqlClient parameter. strUserId.ToString() throws
            // if the session has no UserId.
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";

            using (SqlConnection conn = new SqlConnection(connectionStringOne))
            {
                conn.Open();

                using (SqlCommand cmd = new SqlCommand(query, conn))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    // When no row matches, ExecuteScalar returns null and Convert.ToString turns
                    // it into "", so Session["DistributorId"] holds an empty string.
                    distributorId = Convert.ToString(cmd.ExecuteScalar());
                    Session["DistributorId"] = distributorId.ToString();
                }

                conn.Close();
            }

            query = string.Empty;
            // The query keeps distributors that have at least one validated division and an AREAID
            // among the areas matched for the user. DISTINCT removes the duplicates that come from
            // one row per division.
            query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, " +
                    "dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId" +
                    " and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList," +
                    "(select userareaid from UserAreaMapping where UserId ='" + SqlQuote(strUserId) + "') as usermultiarea " +
                    "where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";

            ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataBind();
            // Insert(string) uses the placeholder text as both the item's text and its value.
            ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());

            query = string.Empty;
            // On first load the division list is filtered only by the classification criteria, not
            // by a distributor.
            query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification " +
                    "where PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";

            ddlDivision.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDivision.DataValueField = "Id";
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataBind();
            ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());
        }

    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        StringBuilder strBuilder = new StringBuilder();

        // If the distributor and the date are set but no division is chosen, the caption reads
        // "Distributor : A and Date : 5-...". With all three set it reads "Distributor : A and
        // Segment : B, Date : ...".
        if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
        {
            distributorName = "";
        }
        else
        {
            // distributorName holds the distributor's id value, not its display text.
            distributorName = ddlDistributor.SelectedValue.ToString();
            strBuilder.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " and ");
        }

        if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
        {
            divisionId = "";
        }
        else
        {
            divisionId = ddlDivision.SelectedValue.ToString();
            strBuilder.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
        }

        if (txtDate.Text != "")
        {
            strBuilder.Append("Date : " + txtDate.Text);
        }

        this.ds = new DataSet();

        // The adapter gets a connection string, so it builds and manages its own connection. The
        // five ? markers bind by position, in the order added below.
        OdbcDataAdapter da = new OdbcDataAdapter("EXEC prJALTELIOInventoryReorder ?,?,?,?,?", connectionString);
        da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? "");
        da.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? "");
        da.SelectCommand.Parameters.AddWithValue("@Distributor", distributorName ?? "");
        da.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionId ?? "");
        da.SelectCommand.Parameters.AddWithValue("@Date", txtDate.Text ?? "");

        // A timeout of zero lets the procedure run with no time limit.
        da.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After EXEC prJALTELIOInventoryReorder";
        da.Fill(ds);
        // Export reads the DataSet back under this key, which the depot stock page also writes.
        // Export uses whichever report was last stored in the session.
        Session["ds"] = ds;

        excelHtml = exp.Export_Master_Excel((string)Session["CompName"], "Inventory Position in terms of days & Reorder Level",
                                            strBuilder.ToString(), "", "", ds, true, true);

        Label1.Text = excelHtml;

    }

    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Any exception in this block is dropped without logging, and both lists keep their
        // previous contents.
        try
        {
            // Rebuilt here because fields set in Page_Load's first-load branch do not survive the
            // postback.
            if (String.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }

            // Choosing the placeholder rebinds the distributor list and resets it to the
            // placeholder; the division list stays as it was.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                query = string.Empty;
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, " +
                        "dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId" +
                        " and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList," +
                        "(select userareaid from UserAreaMapping where UserId ='" + SqlQuote(strUserId) + "') as usermultiarea " +
                        "where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";

                ddlDistributor.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());

            }
            else
            {
                query = string.Empty;
                // Restricts divisions to those linked to the selected distributor, with the id
                // quoted as a string literal.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification " +
                        "where DistributorDivisionVerification.DistributorId = '" + SqlQuote(ddlDistributor.SelectedValue.ToString()) + "' and PItem.DivisionId = DistributorDivisionVerification.DivisionId " +
                        appendQuery + " order by Name";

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

    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string ExFileName = string.Empty;
        string PhysicalPath = string.Empty;
        string strExt = string.Empty;
        Session["ErrorLocation"] = "Error in JALTELIOInventryReorder.aspx.cs :Error in Exporting to Excel on btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click()";

        try
        {
            strExt = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // This page names the file from Session["LoginId"]; the depot stock page uses UserName
            // instead.
            ExFileName = (string)Session["LoginId"] + "_Inventory_Position_in_terms_of_days_and_Reorder_Level_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExt;

            StringBuilder strBuilder = new StringBuilder();

            // The caption follows the current selections, which can differ from the filters used
            // to build the stored DataSet if the lists changed after Go.
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                strBuilder.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " and ");
            }

            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
            {
                divisionId = "";
            }
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                strBuilder.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }

            if (txtDate.Text != "")
            {
                strBuilder.Append("Date : " + txtDate.Text);
            }

            String Query_Result = String.Empty;

            // The rows come from Session["ds"], so the report must have been generated earlier in
            // this session.
            Query_Result = exp.Export_Master_Excel((string)Session["CompName"], "Inventory Position in terms of days & Reorder Level",
                                                    strBuilder.ToString(), "", "", (DataSet)Session["ds"], true, true);

            Session["ErrorPosition"] = "After calling btnExportExcel_Click()";
            // The bare file name resolves to the page's folder, which matches the relative URL the
            // popup opens.
            PhysicalPath = Server.MapPath(ExFileName);
            exp.AddExcelObject(PhysicalPath, Query_Result, strExt);
            ;
            string strScript = "<script language=JavaScript>window.open('" + ExFileName + "', 'Inventory Position in terms of days & Reorder Level','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // The fixed key allows at most one popup script in each response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (OdbcException odbcEx)
        {
            // Only ODBC errors are logged; any other exception goes up to the page.
            exp.WriteToLog("btnExportExcel_Click()", odbcEx.ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a SQL string literal; null is returned
    /// as null.
    /// </summary>
    private static string SqlQuote(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
}
