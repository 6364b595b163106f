/*
 * Draws a route map page for one sales executive on one date. Every request reads a maps API key
 * from the SETTINGS table and adds the maps script tag to a placeholder. The first request fills
 * the executive list from fnGetUserChildren for the logged-in user and sets the date to today. The
 * view button calls the route procedure, which returns two result sets. The second set fills the
 * productive, unproductive, activity and total labels, and the first is turned into a JSON array
 * of row objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;
using System.Configuration;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

public partial class RouteMapView : System.Web.UI.Page
{
    /// <summary>
    /// strLoginId is read from session only on the first request, so on postbacks it stays null.
    /// </summary>
    private string strLoginId;
    /// <summary>
    /// sqlDAdapter is replaced with a new adapter for each query that uses it.
    /// </summary>
    private SqlDataAdapter sqlDAdapter;
    private DataSet dSet;
    private SqlConnection sqlConn;

    protected void Page_Load(object sender, EventArgs e)
    {
        // This runs before the postback check. The script tag is a control added in code, and such
        // controls are not kept between requests, so it has to be added again each time.
        GenerateApiKey();
        // This connection is used only by the adapter below, and Fill opens and closes it by
        // itself.
        sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        
        if (!IsPostBack)
        {
            txtToday.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            dSet = new DataSet();
            strLoginId = (string)Session["LoginId"];
            lblExecutive.Text = genClass.getLabelName("SALESMAN");
            // The login id is sent as a parameter, and a missing session value is sent as an empty
            // string rather than null.
            sqlDAdapter = new SqlDataAdapter("SELECT USERCODE,USERNAME from fnGetUserChildren(@LoginId) order by USERNAME", sqlConn);
            sqlDAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            // A CommandTimeout of 0 means ADO.NET waits with no time limit.
            sqlDAdapter.SelectCommand.CommandTimeout = 0;
            sqlDAdapter.Fill(dSet);
            ddlExecutive.DataSource = dSet;
            ddlExecutive.DataTextField = "USERNAME";
            ddlExecutive.DataValueField = "USERCODE";
            ddlExecutive.DataBind();
            // This evaluates any data-binding expressions that the page header contains.
            Page.Header.DataBind();
        }
    }

    /// <summary>
    /// Returns the visit rows as a JSON string and fills the count labels along the way. It returns
    /// an empty string when no query runs.
    /// </summary>
    public string ConvertDataTabletoString()
    {
        // Despite its name, strGoogleApiKey holds the SqlConnectionString setting and is used only
        // as the connection string.
        var strGoogleApiKey = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Initialize variables
        string dataTable = string.Empty;
        DataTable dtVisits = new DataTable();
        DataTable dtCount = new DataTable();

        using (SqlConnection con = new SqlConnection(strGoogleApiKey))
        {

               // The query runs only when the selected index is above 0, so with the first list
               // item selected nothing is queried and "" is returned.
               if (ddlExecutive.SelectedIndex > 0)
                {
                    using (SqlCommand cmd = new SqlCommand("EXEC prRouteMapView @Executive, @Date", con))
                    {
                        cmd.Parameters.AddWithValue("@Executive", ddlExecutive.SelectedValue.ToString());
                        // The date goes to the procedure as text in the box's dd-MMM-yyyy form, so
                        // SQL Server converts it.
                        cmd.Parameters.AddWithValue("@Date", txtToday.Text);
                        try
                        {
                            con.Open();

                            // Fill the SqlDataAdapter with the result of the SP
                            sqlDAdapter = new SqlDataAdapter(cmd);
                            sqlDAdapter.SelectCommand.CommandTimeout = 0;
                            
                            DataSet dsVisits = new DataSet();
                            sqlDAdapter.Fill(dsVisits);

                            // Assign the DataTables
                            dtVisits = dsVisits.Tables[0];
                            // The procedure must return at least two result sets. If it returns
                            // fewer, Tables[1] throws, and this method's try has no catch.
                            dtCount = dsVisits.Tables[1];

                            // Assign data to labels
                            if (dtCount.Rows.Count > 0)
                            {
                            // Each label is set only when the count set has a row; otherwise it
                            // keeps its earlier text. All four values come from row 0.
                            lblProductive.Text = dtCount.Rows[0]["ProductiveCalls"].ToString();
                        }
                            if (dtCount.Rows.Count > 0)
                            {
                                lblUnproductive.Text = dtCount.Rows[0]["UnProductiveCalls"].ToString();
                            }
                            if (dtCount.Rows.Count > 0)
                            {
                                lblActivity.Text = dtCount.Rows[0]["Activity"].ToString();
                            }
                            if (dtCount.Rows.Count > 0)
                            {
                                lblTotal.Text = dtCount.Rows[0]["TotalCalls"].ToString();
                            }

                            // Serialize DataTable to JSON using JavaScriptSerializer
                            var serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
                            // Each row becomes a map from column name to value. For example,
                            // columns A and B with one row (1, "x") serialize to
                            // [{"A":1,"B":"x"}].
                            var rows = new List<Dictionary<string, object>>();
                            foreach (DataRow dr in dtVisits.Rows)
                            {
                                var row = new Dictionary<string, object>();
                                foreach (DataColumn col in dtVisits.Columns)
                                {
                                    row.Add(col.ColumnName, dr[col]);
                                }
                                rows.Add(row);
                            }
                            dataTable = serializer.Serialize(rows);
                        }
                        finally
                        {
                            cmd?.Dispose();
                        }
                    }

                }
            }

        return dataTable;
    }

    /// <summary>
    /// This is called for its effect on the count labels and the returned string is not stored.
    /// </summary>
    protected void btnView_Click(object sender, EventArgs e)
    {
        ConvertDataTabletoString();
    }


    /// <summary>
    /// This field is also used by Page_Load through getLabelName.
    /// </summary>
    private GenClass genClass = new GenClass();

    /// <summary>
    /// Fetches the Google Maps API key from the SETTINGS table and adds the Maps script tag to the page.
    /// </summary>
    public string GenerateApiKey()
    {
        // If SETTINGS has no matching row, apiKey stays empty and the script tag is still added,
        // with an empty key.
        string apiKey = "";
        // This replaces the connection that Page_Load created earlier in the same request.
        sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        try
        {
            sqlConn.Open();

            // SQL query to fetch Google API key from database
            string query = "select Name from SETTINGS where id = 'GoogleAPIKey'";
            SqlCommand cmd = new SqlCommand(query, sqlConn);

            // Execute the query
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                // Check if there are rows returned
                if (reader.Read())
                {
                    // Retrieve the API key from the "Name" column
                    apiKey = reader["Name"].ToString();
                }
            }

            // Create the script tag with the Google API key
            string scriptTag = "<script type=\"text/javascript\" src=\"https://maps.googleapis.com/maps/api/js?key=" + apiKey + "&sensor=false\"></script>";

            // Add the script tag to the page
            scriptPlaceholder.Controls.Add(new LiteralControl(scriptTag));

            // Close the database connection
            sqlConn.Close();
        }
        catch (Exception ex)
        {
            // Handle exceptions
            Console.WriteLine("Error retrieving API key: " + ex.Message);
        }

        // Any exception is swallowed after being written to the console. The caller then gets
        // whatever key had been read, which may be empty, and the script tag may be missing.
        return apiKey;
    }
}

internal class HtmlDocument
{
    internal object Controls;
    internal object DocumentNode;
}
