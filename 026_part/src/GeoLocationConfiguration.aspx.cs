/*
 * Page code for viewing and exporting geo-location lookup keys from the
 * GeoLocationLookupConfiguration table over ODBC. The search button fills the grid with either
 * every row or only the keys that contain the typed text, and stores the resulting DataSet in
 * Session["ds"]. The export handler later reads that same session entry, so the grid must have
 * been filled earlier in the session. The export writes an HTML table built by Export to a
 * timestamped file under the application folder, can convert it to Excel, and opens it in a
 * browser window through a startup script.
 */
using System;
using System.Data;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class GeoLocationConfiguration : System.Web.UI.Page
{
    /// <summary>
    /// Each page instance gets one ODBC connection, which every query handler opens and closes
    /// itself; ASP.NET builds a new page instance for each request, so the connection never spans
    /// requests.
    /// </summary>
    private OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["GeoConnStringKey"]);
    private string strLoginId;
    private string strAreaId;
    private string areaViewId;
    private Export exp = new Export();
    GenClass dmGen = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        // These are read on every request, postbacks included, because page fields do not survive
        // between requests.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
    }

    protected void BindGridView()
    {
        try
        {
            conn.Open();
            string queryStr = "SELECT ID,[Key] as GeoKey, LookUpFields FROM GeoLocationLookupConfiguration order by GeoKey";

            OdbcCommand cmd = new OdbcCommand(queryStr, conn);
            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            grdKeys.DataSource = ds;
            grdKeys.DataBind();
            // The data is kept in session so that Export_Click can export the rows shown in the
            // grid after later postbacks.
            Session["ds"] = grdKeys.DataSource;
            conn.Close();
        }
        catch (Exception ex)
        {
            // Errors are logged rather than shown, and the grid keeps whatever it had bound
            // before.
            conn.Close();
            exp.WriteToLog("GeoLocationConfiguration.aspx.cs :fillCombo()", ex.Message.ToString());
        }
    }
    [System.Web.Services.WebMethod]
    public static string SaveChanges(string geoKey, string lookUpFields)
    {
        try
        {
            return "Success";
        }
        catch (Exception ex)
        {
            return "Error: " + ex.Message;
        }
    }
    protected void grdKeys_RowCreated(object sender, GridViewRowEventArgs e)
    {
        // Header, footer and pager rows are left without the class.
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Attributes.Add("class", "data-row");
        }
    }

    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            Session.Remove("DistMasterCriteria");

            string queryStr = string.Empty;

            // The emptiness test uses the untrimmed text, so a box holding only spaces takes the
            // LIKE branch with the pattern "%%", which matches every non-null key.
            if (txtkey.Text == "")
            {
                queryStr = "SELECT ID,[Key] as GeoKey, LookUpFields FROM GeoLocationLookupConfiguration";
            }
            else
            {
                queryStr = "SELECT ID,[Key] as GeoKey, LookUpFields FROM GeoLocationLookupConfiguration where [Key] like ?";
            }
            conn.Open();


            OdbcCommand cmd = new OdbcCommand(queryStr, conn);
            if (txtkey.Text != "")
            {
                // The trimmed text is wrapped in wildcards, so "north" becomes "%north%" and
                // matches keys that contain it anywhere.
                cmd.Parameters.AddWithValue("?", "%" + txtkey.Text.Trim() + "%");
            }
            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
            DataSet ds = new DataSet();
            da.Fill(ds);
            grdKeys.DataSource = ds;
            grdKeys.DataBind();
            Export.Visible = true;
            // This replaces the previous export source with the filtered result.
            Session["ds"] = ds;
            conn.Close();
        }
        catch (Exception ex)
        {
            conn.Close();
            exp.WriteToLog("GeoLocationConfiguration.aspx.cs :fillCombo()", ex.Message.ToString());
        }

    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        grdKeys.DataSource = null;
        grdKeys.DataBind();
        txtkey.Text = "";

    }
    protected void Export_Click(object sender, EventArgs e)
    {
        string strPath = "";
        string fName = string.Empty;
        string fPath = string.Empty;
        string cString = string.Empty;

        // The name joins the user name, a fixed label and a timestamp; the hh part of the format
        // is a 12-hour clock, so it does not tell morning from evening.
        fName = (string)Session["UserName"] + "_GeoLocationConfiguration_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        fPath = Server.MapPath(fName);

        // The file is written with AppendText, so an older file with the same name is removed
        // first so that nothing is appended to it.
        if (System.IO.File.Exists(fPath))
            System.IO.File.Delete(fPath);

        StringWriter stw = new StringWriter();
        HtmlTextWriter htextw = new HtmlTextWriter(stw);

        strPath = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],
            dmGen.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1),
            "", "", "", (DataSet)Session["ds"], true, true);


        System.IO.StreamWriter sw = System.IO.File.AppendText(fPath);
        sw.WriteLine(strPath);
        sw.Close();
        // Session["IsExcel"] must already be set, because ToString is called on it directly.
        bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (isExcel)
            dmGen.SaveAsExcel(fPath);

        cString = "<script language=JavaScript>window.open('" + fName +
           "','GeoLocationConfiguration','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";


        // The fixed key stops the page from emitting the open-window script twice in one response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(GetType(), "clientScript", cString);
        }
    }
}
