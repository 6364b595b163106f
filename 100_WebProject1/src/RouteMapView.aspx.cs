/*
 * Shows a list of executives for the logged-in user and, for a chosen executive and date, runs a
 * route-map stored procedure and turns its rows into a JSON string. Page_Load fills ddlExecutive
 * and txtToday only on the first request, so the user's choices are kept across postbacks.
 * ConvertDataTabletoString later reads those two controls, so it depends on that binding having
 * run. The executive label text comes from GenClass.getLabelName.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Web.Script.Serialization;

public partial class RouteMapView : System.Web.UI.Page
{
    GenClass genClass = new GenClass();

    string strLoginId;
    SqlDataAdapter sqlDAdapter;
    DataSet dSet;
    SqlConnection sqlConn;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Built on every request but used only on the first load, where the adapter opens and
        // closes it during Fill.
        sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);

        if (!IsPostBack)
        {
            // The format gives day, abbreviated month name and four-digit year; the same text is
            // later sent unchanged as @Date.
            txtToday.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
            dSet = new DataSet();
            strLoginId = (string)Session["LoginId"];
            lblExecutive.Text = genClass.getLabelName("SALESMAN");
           
           sqlDAdapter = new SqlDataAdapter("SELECT USERCODE,USERNAME from fnGetUserChildren(@LoginId) order by USERNAME", sqlConn);
            // Falls back to an empty string when the session has no LoginId, so the parameter
            // always carries a value.
            sqlDAdapter.SelectCommand.Parameters.AddWithValue("@LoginId", (object)strLoginId ?? string.Empty);
            // A timeout of 0 makes the command wait with no time limit.
            sqlDAdapter.SelectCommand.CommandTimeout = 0;
            sqlDAdapter.Fill(dSet);
            ddlExecutive.DataSource = dSet;
            ddlExecutive.DataTextField = "USERNAME";
            ddlExecutive.DataValueField = "USERCODE";
            ddlExecutive.DataBind();

            // Evaluates any data-binding expressions in the page head, which a normal page render
            // does not do.
            Page.Header.DataBind();
        }
    }

    /// <summary>
    /// Returns the procedure's rows as JSON: each row becomes a dictionary keyed by column name,
    /// and JavaScriptSerializer writes the list as an array of objects. For example, two rows with
    /// columns A and B give [{"A":..,"B":..},{"A":..,"B":..}]. No rows gives "[]". Exceptions are
    /// not caught: they pass to the caller after the command is disposed and the using block closes
    /// the connection.
    /// </summary>
    public string ConvertDataTabletoString()
    {
        string sCon = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string strResult = string.Empty;
        DataTable dtDetails = new DataTable();
        using (SqlConnection cn = new SqlConnection(sCon))
        {
            SqlCommand cmd = new SqlCommand("EXEC prRouteMapView @UserCode, @Date", cn);
            cmd.Parameters.AddWithValue("@UserCode", ddlExecutive.SelectedValue.ToString());
            // The date goes as text taken straight from the text box, so SQL Server does the
            // conversion.
            cmd.Parameters.AddWithValue("@Date", txtToday.Text);
            try
            {
                cn.Open();
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                da.Fill(dtDetails);
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
                Dictionary<string, object> row;
                foreach (DataRow dr in dtDetails.Rows)
                {
                    row = new Dictionary<string, object>();
                    foreach (DataColumn col in dtDetails.Columns)
                    {
                        row.Add(col.ColumnName, dr[col]);
                    }
                    rows.Add(row);
                }
                strResult = serializer.Serialize(rows);
            }
            finally { if (cmd != null) ((IDisposable)cmd).Dispose(); }
        }
        return strResult;
    }

    protected void btnView_Click(object sender, EventArgs e)
    {
        ConvertDataTabletoString();
    }
}
