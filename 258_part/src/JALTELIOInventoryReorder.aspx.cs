/*
 * Produces an inventory reorder report that can be filtered by distributor, division and date. On
 * first load it reads the user and classification values from session, stores the user's
 * distributor id in Session["DistributorId"], and fills the distributor and division drop-downs
 * from queries scoped to the user's areas. Picking a distributor narrows the division list to that
 * distributor. Picking the placeholder instead rebinds the distributor list. The Go button runs a
 * stored procedure through ODBC, keeps the resulting DataSet in Session["ds"] and shows the
 * exported text in Label1. The export button reuses that stored DataSet, writes a file under the
 * site and opens it in a popup.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;

public partial class JALTELIOInventoryReorder : System.Web.UI.Page
{
    private GenClass dmGen = new GenClass();
    private Export exp = new Export();
    private Report rpt = new Report();
    private DataSet ds = new DataSet();
    /// <summary>
    /// Page objects are created anew for each request, so these fields hold values only for the
    /// current request and must be refilled before use.
    /// </summary>
    private string connectionString = String.Empty;
    private string distributorName = String.Empty;
    /// <summary>
    /// Holds the text returned by Export_Master_Excel, which is shown in Label1.
    /// </summary>
    private string abc = String.Empty;
    private string itemClassificationId = String.Empty;
    /// <summary>
    /// Extra WHERE-clause text taken from Session["ItemClassificationCriteria"]; it is empty when
    /// that session value is missing.
    /// </summary>
    private string appendQuery = String.Empty;
    private string strUserId = String.Empty;
    private string strAreaId = String.Empty;
    private string query = String.Empty;
    private string distributorId = String.Empty;
    private string divisionId = String.Empty;
    private string itemClassificationCriteria = String.Empty;

    DateTime datetime =new DateTime();

    /// <summary>
    /// Runs on every request, so the session-derived fields are set before any click handler reads
    /// them; the lookups and list binding happen only on the first load.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        //to get connection string 
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        string connectionStringSql = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];

        // To get session objects
        strUserId = (string) Session["UserId"];
        strAreaId = (string) Session["UserAreaID"];
        itemClassificationId = (string) Session["SelDevision"];
        itemClassificationCriteria = (string) Session["ItemClassificationCriteria"];


        if (!(Page.IsPostBack))
        {
            //to set the labels
            lblDistributor.Text = "Select " + dmGen.getLabelName("DISTRIBUTOR");
            lblDivision.Text = "Select " + dmGen.getLabelName("DIVISION");

            //to set current date in textbox
            datetime = System.DateTime.Today;
            // Day and year are written as plain numbers and the month comes from getMonthInWords,
            // so day 7 renders as "7" and not "07".
            txtDate.Text = datetime.Day + "-" + rpt.getMonthInWords(datetime.Month) + "-" + datetime.Year;

            //to set the appending query
            if (String.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                // Stored double quotes become single quotes so the criteria can hold SQL string
                // literals, and the leading " and " lets it follow an existing WHERE condition.
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }


            //to set the distributor Id session
            query = String.Empty;
            // Runs against SqlConnectionString, a different setting from the ODBC ConnectionString
            // used for the lists and the report.
            query = "select DistributorId from dbo.PDistributor where UserId = @UserId";
            using (SqlConnection con = new SqlConnection(connectionStringSql))
            {
                con.Open();
                using (SqlCommand cmd = new SqlCommand(query, con))
                {
                    cmd.CommandType = CommandType.Text;
                    // Session["UserId"] must be set here, because ToString on a null value throws.
                    cmd.Parameters.AddWithValue("@UserId", strUserId.ToString());
                    // Convert.ToString turns a missing row (null) or a NULL column into an empty
                    // string, so the session then holds "".
                    distributorId = Convert.ToString(cmd.ExecuteScalar());
                    Session["DistributorId"] = distributorId.ToString();
                }
                con.Close();
            }


            //to bind distibutors
            query = String.Empty;
            // Lists distributors that have a validated division row and whose area falls under one
            // of the user's mapped areas, matched by substring LIKE on AreaParentId; DISTINCT
            // removes the repeat rows that the join gives per division.
            query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSqlValue(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
            ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDistributor.DataValueField = "DistributorId";
            ddlDistributor.DataTextField = "Distributor";
            ddlDistributor.DataBind();
            // The placeholder is the label text minus its last two characters. The handlers
            // recompute the same expression to detect it, so the label text and this trimming must
            // stay in step. The label always starts with "Select ", so it is long enough to trim.
            ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());


            //to bind divisions
            query = String.Empty;
            // On first load the divisions are not limited to a distributor; only appendQuery
            // narrows them.
            query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";
            ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlDivision.DataValueField = "Id";
            ddlDivision.DataTextField = "Name";
            ddlDivision.DataBind();
            ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' literal; for example a'b
    /// becomes a''b. Null is returned as null, which concatenation turns into no text.
    /// </summary>
    private static string EscapeSqlValue(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Turns placeholder selections into empty strings, which act as "no filter". It builds a
    /// readable caption, runs the report procedure and stores the result for the export button.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // With all three filters set, the caption reads "Distributor : N and Segment : S, Date :
        // D".
        StringBuilder criteria = new StringBuilder();
        // To check the distributor criteria
        if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
        {
            distributorName = "";
        }
        else
        {
            // The procedure receives the selected id value, not the display text.
            distributorName = ddlDistributor.SelectedValue.ToString();
            criteria.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " and ");
        }

        // To check the Division Criteria
        if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
        {
            divisionId = "";
        }
        else
        {
            divisionId = ddlDivision.SelectedValue.ToString();
            criteria.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
        }




        if (txtDate.Text != "")
        {
            criteria.Append("Date : " + txtDate.Text);
        }

        ds = new DataSet();

        //to get query string for the result
        OdbcDataAdapter da4 = new OdbcDataAdapter("EXEC prJALTELIOInventoryReorder ?, ?, ?, ?, ?", connectionString);
        // Nulls become "" so every marker receives a value.
        da4.SelectCommand.Parameters.AddWithValue("@UserId", strUserId ?? "");
        da4.SelectCommand.Parameters.AddWithValue("@ItemClassificationId", itemClassificationId ?? "");
        da4.SelectCommand.Parameters.AddWithValue("@Distributor", distributorName ?? "");
        da4.SelectCommand.Parameters.AddWithValue("@DivisionId", divisionId ?? "");
        da4.SelectCommand.Parameters.AddWithValue("@Date", txtDate.Text ?? "");
        // A timeout of 0 makes the command wait without limit.
        da4.SelectCommand.CommandTimeout = 0;
        Session["ErrorPosition"] = "After EXEC prJALTELIOInventoryReorder";
        // Fill opens and closes the connection itself.
        da4.Fill(ds);

        //to store dataset in session
        Session["ds"] = ds;

        //to export the dataset and get link to save excel
        abc = exp.Export_Master_Excel(((string) Session["CompName"]), "Inventory Position in terms of days & Reorder Level", criteria.ToString(), "", "", ds, true, true);
        Label1.Text = abc;
    }

    /// <summary>
    /// Page_Load sets appendQuery only on the first load, so it is rebuilt here before the division
    /// query uses it.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            //to initialize the selected division
            if (String.IsNullOrEmpty(itemClassificationCriteria))
            {
                appendQuery = "";
            }
            else
            {
                appendQuery = " and " + itemClassificationCriteria.Replace("\"", "'").ToString();
            }

            //to set the divisons
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                query = String.Empty;
                // Placeholder chosen: the distributor list is rebound and the division list is
                // left as it was.
                query = "select distinct PDistributor.DistributorId, Distributor from dbo.PDistributor, dbo.DistributorDivisionVerification where PDistributor.DistributorId = DistributorDivisionVerification.DistributorId and DistributorDivisionVerification.IsValidated = 'true' and AREAID in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSqlValue(strUserId) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";

                ddlDistributor.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDistributor.DataValueField = "DistributorId";
                ddlDistributor.DataTextField = "Distributor";
                ddlDistributor.DataBind();
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());
            }

            else
            {
                query = String.Empty;
                // Limits the divisions to those verified for the selected distributor id, which is
                // quoted through EscapeSqlValue.
                query = "select distinct PItem.DivisionId as Id, DIVISION as Name from dbo.PItem, dbo.DistributorDivisionVerification where DistributorDivisionVerification.DistributorId = '" + EscapeSqlValue(ddlDistributor.SelectedValue.ToString()) + "' and PItem.DivisionId = DistributorDivisionVerification.DivisionId " + appendQuery + " order by Name";

                ddlDivision.DataSource = dmGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataBind();
                ddlDivision.Items.Insert(0, lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString());
            }
        }
        catch (Exception ex)
        {

        }
    }
    /// <summary>
    /// Builds a file name from the login id, a fixed title and a timestamp. It exports the DataSet
    /// kept by the Go button, writes the file to the server and opens it in a new browser window.
    /// </summary>
    protected void btnExportExcel_Click(object sender, EventArgs e)
    {
        string filename = String.Empty;
        string strPath = String.Empty;
        string fileExtension = string.Empty;
        Session["ErrorLocation"] = "Error in JALTELIOInventryReorder.aspx.cs :Error in Exporting to Excel on btnExportExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExportExcel_Click()";

        try
        {
            // To get file extension, file name 
            fileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // Parsing the text of Now drops the fraction of a second. "hh" is a 12-hour hour
            // without an AM/PM marker, and "MMM" is the abbreviated month name.
            filename = (string)Session["LoginId"] + "_Inventory_Position_in_terms_of_days_and_Reorder_Level_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "."+ fileExtension;



            // The caption comes from the current selections, while the data comes from the last Go
            // run stored in session.
            StringBuilder criteria = new StringBuilder();
            // To check the distributor criteria
            if (ddlDistributor.SelectedItem.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
            {
                distributorName = "";
            }
            else
            {
                distributorName = ddlDistributor.SelectedValue.ToString();
                criteria.Append("Distributor : " + ddlDistributor.SelectedItem.ToString() + " and ");
            }

            // To check the Division Criteria
            if (ddlDivision.SelectedItem.ToString() == lblDivision.Text.Substring(0, lblDivision.Text.Length - 2).ToString())
            {
                divisionId = "";
            }
            else
            {
                divisionId = ddlDivision.SelectedValue.ToString();
                criteria.Append("Segment : " + ddlDivision.SelectedItem.ToString() + ", ");
            }




            if (txtDate.Text != "")
            {
                criteria.Append("Date : " + txtDate.Text);
            }



            string abc = String.Empty;
            // If Go has not run in this session, the value read from Session["ds"] is null.
            abc = exp.Export_Master_Excel(((string)Session["CompName"]), "Inventory Position in terms of days & Reorder Level", criteria.ToString(), "", "", (DataSet)Session["ds"], true, true);
            Session["ErrorPosition"] = "After calling btnExportExcel_Click()";
            // The bare file name maps relative to the page's folder, and the popup opens the same
            // relative name, so both refer to the same file.
            strPath = Server.MapPath(filename);

            exp.AddExcelObject(strPath, abc, fileExtension); //To write Excel file in server
            string popupScript = "<script language=JavaScript>window.open('" + filename + "', 'Inventory Position in terms of days & Reorder Level','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" ensures the popup script is added only once per response.
            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", popupScript);
            }
        }

        catch (OdbcException odbcException)
        {
            exp.WriteToLog("btnExportExcel_Click()", odbcException.ToString());
        }
    }
}
