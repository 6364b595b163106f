/*
 * Builds an order booking report filtered by executive, customer, route, distributor, city,
 * collection type and date range, runs prOrderBookingReport through ODBC, and shows the result in
 * dgOrderBooked. On first load it fills the filter dropdowns from queries scoped to the logged-in
 * user. That user's ID comes from the session, or, when userid and password are both in the query
 * string, from a usermaster lookup done on every request. The report DataSet is cached in
 * Session["OrderBooked"], and Export_Click writes that cached copy to an .xls file and opens it in
 * a new window. SetContextKey hands the chosen executive (or the login) and route to the customer
 * autocomplete, and disables Export until the report is viewed again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using System.IO;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
 
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class SelrarenOrderBooked : System.Web.UI.Page
{
    string UserId = string.Empty;

    GenClass genClass = new GenClass();
    DataSet ds = new DataSet();
    Export exp = new Export();

    string userid = string.Empty;
    string usertype = string.Empty;
    string userarea = string.Empty;
    string username = string.Empty;
    string strManagerName = string.Empty;
    /// <summary>
    /// Filled on first load and on an executive change; every other request starts with it empty.
    /// </summary>
    string strUseAreaID = string.Empty;

    string strText = "";
    string strCityLevel = string.Empty;
    GenClass objGen = new GenClass();

    /// <summary>
    /// Set anew on each request, either by IsAuthorizedUser or from Session["LoginId"]. Every
    /// user-scoped query below depends on it.
    /// </summary>
    string strLoginId;
    SqlDataAdapter sqlDAdapter;
    DataSet dSet;
    SqlConnection sqlConn;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Created per request. The SqlDataAdapter Fill calls open and close it themselves.
        sqlConn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"]);
        Session["UType"] = null;
        Session["USession"] = null;
        // The distributor label comes from reportcontrolMaster. When nothing is found, the label
        // keeps its markup text.
        strText = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName from reportcontrolMaster where ControlId='DISTRIBUTOR'");
        if (!string.IsNullOrEmpty(strText))
        {
            lblDistributor.Text = strText + ":";

        }
        // A query-string login needs both keys; otherwise the session login is used.
        if (Request.QueryString.AllKeys.Contains("password") && Request.QueryString.AllKeys.Contains("userid"))
        {
            IsAuthorizedUser();

        }
        else
        {

            strLoginId = (string)Session["LoginId"];
        }
        if (!IsPostBack)
         { 

            // Finds the name of the area level configured as the city level. That name serves as
            // both column name and prompt text.
            string strSQl = "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'CitySequence' and settings.name=AreaLevelsequence.seqno";
            string crtyname = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSQl);

            // Example: a level name of City gives select distinct CityId as Id,City as Name from
            // arealevelmaster where City<>'' order by City.
            strSQl = "select distinct  " + crtyname + "Id as Id," + crtyname + " as Name from arealevelmaster where " + crtyname + "<>''";
            strSQl += " order by " + crtyname;
            ddlCity.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSQl);
            ddlCity.DataTextField = "Name";
            ddlCity.DataValueField = "ID";
            ddlCity.DataBind();
            ddlCity.Items.Insert(0, "Select " + crtyname);

            // Area of the logged-in user, used to limit distributors to areas under it.
            strUseAreaID = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + strLoginId + "'");
            // Dates default to the first day of the current month through today, in dd-MMM-yyyy
            // form.
            txtFrmDate.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            dSet = new DataSet();

            lblExecutive.Text = genClass.getLabelName("SALESMAN");
            lblRoute.Text = genClass.getLabelName("ROUTE");
            lblCustomer.Text = genClass.getLabelName("PARTY");

            // The watermark prompt uses the customer label minus its last two characters.
            TextBoxWatermarkExtender1.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name (Minimum 3 character)";
            
            // Executives are the users returned by fnGetUserChildren for this login.
            // CommandTimeout 0 means the query has no time limit.
            sqlDAdapter = new SqlDataAdapter("SELECT USERCODE,USERNAME from fnGetUserChildren('" + strLoginId + "') order by USERNAME", sqlConn);
            sqlDAdapter.SelectCommand.CommandTimeout = 0;
            sqlDAdapter.Fill(dSet);
            ddlExecutive.DataSource = dSet;
            ddlExecutive.DataTextField = "USERNAME";
            ddlExecutive.DataValueField = "USERCODE";
            ddlExecutive.DataBind();
            ddlExecutive.Items.Insert(0, "Select Executive");

            // Keeps distributors whose area has a parent ID in AreaParentList containing the
            // user's area ID. The % on both sides matches it anywhere in that value.
            ddlDistributor.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strUseAreaID + "%')) order by distributor ASC ");
            ddlDistributor.DataTextField = "Name";
            ddlDistributor.DataValueField = "ID";
            ddlDistributor.DataBind();
            // Drops the label's last character, which is the ":" added above when the text came
            // from reportcontrolMaster.
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 1));

            DataSet ds = new DataSet();
            // Routes come only from customers returned by fnGetCustomersOnly for this login, and
            // blank route names are skipped.
            sqlDAdapter = new SqlDataAdapter("select distinct RouteName,RouteID from PCustomer where customerid in (select distinct customerid from fnGetCustomersOnly('" + strLoginId + "')) and RouteName <> '' order by RouteName", sqlConn);
            sqlDAdapter.SelectCommand.CommandTimeout = 0;
            sqlDAdapter.Fill(ds);
            ddlRoute.DataSource = ds;
            ddlRoute.DataTextField = "RouteName";
            ddlRoute.DataValueField = "RouteID";
            ddlRoute.DataBind();
            ddlRoute.Items.Insert(0, "Select Route");

            SetContextKey();

        }

    }


    /// <summary>
    /// Looks up usermaster by login and the MD5 hash of the query-string password, using positional
    /// ODBC parameters. A match sets strLoginId, username, usertype and userarea; with several rows
    /// the last one wins, and with none strLoginId stays unset. Exceptions are logged and not
    /// rethrown.
    /// </summary>
    private void IsAuthorizedUser()
    {
        try
        {
            exp.WriteToLog("IsAuthorizedUser", "Start IsAuthorizedUser code");
            string connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
            string query = string.Empty;
            DataSet ds = new DataSet();
            if (Request.QueryString.AllKeys.Contains("userid") && Request.QueryString.AllKeys.Contains("password"))
            {
                query = "select id, Name, type, Areaid from usermaster where Login=? and password=?";
                System.Data.Odbc.OdbcConnection connection = new System.Data.Odbc.OdbcConnection(connectionString);
                System.Data.Odbc.OdbcDataAdapter adapter = new System.Data.Odbc.OdbcDataAdapter(query, connection);
                adapter.SelectCommand.Parameters.AddWithValue("@Login", Request.QueryString["userid"].ToString());
                adapter.SelectCommand.Parameters.AddWithValue("@password", PasswordPolicyCL.PasswordPolicyHelper.MD5Hash(Request.QueryString["password"].ToString()));
                adapter.Fill(ds);

                if (ds != null)
                {
                    for (int i = 0; i <= ds.Tables[0].Rows.Count - 1; i++)
                    {
                        strLoginId = ds.Tables[0].Rows[i]["id"].ToString();
                        this.username = ds.Tables[0].Rows[i]["Name"].ToString();
                        this.usertype = ds.Tables[0].Rows[i]["type"].ToString();
                        this.userarea = ds.Tables[0].Rows[i]["Areaid"].ToString();
                    }
                }
            }
            exp.WriteToLog("IsAuthorizedUser", "End IsAuthorizedUser code");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportUserAchivementPoints.aspx.cs :IsAuthorizedUser()", ex.ToString());
        }
    }



    protected void btnView_Click(object sender, EventArgs e)
    {
        try
        {
            // Builds an Exec call with one slot per procedure argument, in fixed order: executive,
            // customer, from date, to date, route, distributor, city, CSV flag, collection type. A
            // chosen filter gets "?" and its value is appended to paramValues; an unset one gets a
            // literal ''. Values must be appended in the same order as their placeholders.
            string strSQLComm = string.Empty;
            strSQLComm = "Exec prOrderBookingReport ";
            List<string> paramValues = new List<string>();
            lblErrorMsg.Text = "";
            if (ddlExecutive.SelectedIndex > 0)
            {
                strSQLComm = strSQLComm + "?,";
                paramValues.Add(ddlExecutive.SelectedValue);

            }
            else
            {
                strSQLComm = strSQLComm + "'',";
            }
            if (txtCustomerCode.Text != "" && hdfCustomerid.Value.ToString() != "")
            {
                strSQLComm = strSQLComm + "?,";
                paramValues.Add(hdfCustomerid.Value);

            }
            else
            {
                strSQLComm = strSQLComm + "'',";
            }
            // Dates always go in as parameters. Example: with only an executive and a collection
            // type chosen and CSV off, the text becomes Exec prOrderBookingReport
            // ?,'',?,?,'','','','0',? with four values.
            strSQLComm = strSQLComm + "?,?,";
            paramValues.Add(txtFrmDate.Text);
            paramValues.Add(txtToDate.Text);

            if (ddlRoute.SelectedIndex > 0)
            {
                strSQLComm = strSQLComm + "?,";
                paramValues.Add(ddlRoute.SelectedValue);
            }
            else
            {
                strSQLComm = strSQLComm + "'',";
            }
            if (ddlDistributor.SelectedIndex > 0)
            {
                strSQLComm = strSQLComm + "?,";
                paramValues.Add(ddlDistributor.SelectedValue);
            }
            else
            {
                strSQLComm = strSQLComm + "'',";
            }
            if (ddlCity.SelectedIndex> 0)
            {
                strSQLComm = strSQLComm + "?,";
                paramValues.Add(ddlCity.SelectedValue);
            }
            else
            {
                strSQLComm = strSQLComm + "'',";
            }
            if (chkIsCSV.Checked)
            {
                // The CSV flag is sent as the literal '1' or '0', never as a parameter.
                strSQLComm = strSQLComm + "'" + 1 + "',";
            }
            else
            {
                strSQLComm = strSQLComm + "'0',";
            }
            if (ddlCollectionType.SelectedIndex > 0)
            {
                strSQLComm = strSQLComm + "?";
                paramValues.Add(ddlCollectionType.SelectedValue);

                // Collection type index 3 is the single-date mode set up in
                // ddlCollectionType_SelectedIndexChanged, and it needs a from date.
                if (ddlCollectionType.SelectedIndex == 3)
                {
                    if (string.IsNullOrEmpty(txtFrmDate.Text))
                    {
                        lblErrorMsg.Text = "Please Select Date";
                        return;
                    }
                }
            }
            else
            {
                strSQLComm = strSQLComm + "''";
                // Without a collection type the report does not run; the return discards the text
                // built so far.
                lblErrorMsg.Text = "Please Select Collection Type For Report";
                return;
            }
            strSQLComm = strSQLComm.TrimEnd(new char[] { ',' });
            System.Data.Odbc.OdbcConnection connection = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            System.Data.Odbc.OdbcDataAdapter mySqlAdapter = new System.Data.Odbc.OdbcDataAdapter(strSQLComm, connection);
            for (int i = 0; i < paramValues.Count; i++)
            {
                // The names @p0, @p1 and so on are only labels; the order in which values are
                // added decides which "?" each one fills.
                mySqlAdapter.SelectCommand.Parameters.AddWithValue("@p" + i, paramValues[i]);
            }
            mySqlAdapter.SelectCommand.CommandTimeout = 0;
            mySqlAdapter.Fill(ds);
            // Cached for Export_Click, which exports this copy instead of running the query again.
            Session["OrderBooked"] = ds;
            dgOrderBooked.DataSource = ds;
            dgOrderBooked.DataBind();
            // Export is enabled only after a successful view; SetContextKey disables it again.
            this.Export.Enabled = true;
        }
        catch (System.Data.Odbc.OdbcException odbcEx)
        {
            // Only ODBC errors are caught here; other exceptions propagate.
            exp.WriteToLog("DistributorStatus.aspx.cs :btnDisplay_Click()", odbcEx.ToString());
        }
    }

    /// <summary>
    /// Builds the autocomplete context key from the chosen executive's code, or the login ID when
    /// none is chosen, then a comma, then the route ID if a route is chosen. Example: executive E01
    /// and route R5 give "E01,R5"; with no selections it is the login ID and a trailing comma. It
    /// also empties the grid and disables Export.
    /// </summary>
    private void SetContextKey()
    {
        dgOrderBooked.DataSource = null;
        dgOrderBooked.DataBind();
        string contXtkEY = string.Empty;
        if (ddlExecutive.SelectedIndex > 0)
        {
            contXtkEY = contXtkEY + Convert.ToString(ddlExecutive.SelectedValue) + ",";
        }
        else
        {
            contXtkEY = contXtkEY + strLoginId + ",";
        }

        if (ddlRoute.SelectedIndex > 0)
        {
            contXtkEY = contXtkEY + Convert.ToString(ddlRoute.SelectedValue);

        }
        aceCname.ContextKey = contXtkEY;
        Export.Enabled = false;
    }

    protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
    {
        SetContextKey();
        // Reloads distributors for the chosen executive's area. Quotes in the value are doubled so
        // it fits inside the SQL literal.
        strUseAreaID = strUseAreaID = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select AreaId from UserMaster where id='" + ddlExecutive.SelectedValue.Replace("'", "''") + "'");
        ddlDistributor.DataSource = objGen.ExecuteSQL(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select distributorid as id,distributor as name from PDistributor where AREAID IN (SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strUseAreaID + "%')) order by distributor ASC ");
        ddlDistributor.DataTextField = "Name";
        ddlDistributor.DataValueField = "ID";
        ddlDistributor.DataBind();
        ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 1));
    }

    protected void ddlRoute_SelectedIndexChanged(object sender, EventArgs e)
    {
        SetContextKey(); 
    }



    /// <summary>
    /// Writes the cached report as HTML to an .xls file. The file name is the session user name,
    /// then "_SelrarenOrderBooked_", then a yyyyMMMddhhmmss timestamp.
    /// </summary>
    protected void Export_Click(object sender, EventArgs e)
    {
        Export exp = new Export();

        string strTableHTML = string.Empty;
        string strExportLink = string.Empty;
        string exportPath = string.Empty;
        try
        {
            string head1 = string.Empty;
            string head2 = string.Empty;
            string User = (string)Session["UserName"];
            string filename = "_SelrarenOrderBooked_";
            DateTime serverTime = System.DateTime.Now;
            DateTime now = DateTime.Parse(serverTime.ToString());
            head1 = User + filename + Convert.ToString(now.ToString("yyyyMMMddhhmmss")) + ".xls";
            // Server.MapPath resolves the bare name against the current page's folder, and
            // window.open below loads the same relative name, so both refer to one file.
            exportPath = Server.MapPath(head1);
            // An existing file with this name is deleted first, because AppendText would otherwise
            // add to it.
            if (System.IO.File.Exists(exportPath))
            {
                System.IO.File.Delete(exportPath);
            }
            StringWriter sWriter = new StringWriter();
            HtmlTextWriter hWriter = new HtmlTextWriter(sWriter);
            string strH1 = "Generated for " + ddlExecutive.SelectedItem + ", Generated On " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss");
            string strh2 = "Period: " + txtFrmDate.Text + " to " + txtToDate.Text;
            if (hdfCustomerid.Value != "")
            {
                head2 = lblCustomer.Text + " " + txtCustomerCode.Text;
            }
            if (ddlRoute.SelectedIndex > 0)
            {
                head2 = head2 + " Route:" + ddlRoute.SelectedItem;
            }
            strTableHTML = exp.Export_Master_Excel(
                    System.Configuration.ConfigurationSettings.AppSettings["CompName"],
                    genClass.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1),
                    strH1,
                    strh2,
                    head2,
                    (DataSet)Session["OrderBooked"],
                    true,
                    true);
            StreamWriter strmWriter = System.IO.File.AppendText(exportPath);
            strmWriter.WriteLine(strTableHTML);
            strmWriter.Close();

            // Session["IsExcel"] decides whether SaveAsExcel converts the written file. A missing
            // value throws and ends in the catch below.
            bool isExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (isExcel)
            {
                genClass.SaveAsExcel(exportPath);
            }

            strExportLink = "<script language=JavaScript>"
                + "window.open('" + head1 + "','UserMaster','width=1010,height=710,top=0,left=0,"
                + "toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');"
                + "</script>";
            // The startup script runs when the page reloads in the browser and opens the file; the
            // key check registers it at most once per request.
            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strExportLink);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelrarenOrderBooked.aspx.cs :Export_Click()", ex.ToString());
        }
    }

    protected void btnReset_Click(object sender, EventArgs e)
    {
        try
        {
            // Puts the filters and dates back to their first-load state and empties the grid.
            // Index 0 of each dropdown is the inserted prompt.
            ddlExecutive.SelectedIndex = 0;
            ddlRoute.SelectedIndex = 0;
            ddlDistributor.SelectedIndex = 0;
            ddlCity.SelectedIndex = 0;
            
            txtFrmDate.Text = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).ToString("dd-MMM-yyyy");
            txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
            txtCustomerCode.Text = string.Empty;
            aceCname.ContextKey = string.Empty;
            dgOrderBooked.DataSource = null;
            dgOrderBooked.DataBind();

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelrarenOrderBooked.aspx.cs :btnReset_Click()", ex.ToString());
        }
    }
    protected void ddlCollectionType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Index 3 is single-date mode. To Date is disabled, the from label reads "Date:", and
        // btnView_Click then requires the from date.
        if (ddlCollectionType.SelectedIndex == 3)
        {
            txtToDate.Enabled = false;
            lblFromDate.Text = "Date:";
        }
        else
        {
            txtToDate.Enabled = true;
            lblFromDate.Text = " From Date :";
        }
    }
    /// <summary>
    /// Page method callable from client script. If the ID contains an underscore anywhere, its
    /// first character is removed; for example, "_123" becomes "123". It returns the relative
    /// ImageGallary.aspx URL with that ID as OrderId, logging both the ID and the URL.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static string  ShowImage(string  strNewPartyId)
    {
        Export objExport = new Export();

        if (strNewPartyId.Contains("_"))
        {
            strNewPartyId = strNewPartyId.Remove(0, 1);
        }
        objExport.WriteToLog(" SelrarenOrderBooked.aspx.cs :ShowImage(),  ID=" + strNewPartyId + " ", "ShowImage  ");
        string sContent = "ImageGallary.aspx?OrderId=" + strNewPartyId;
        objExport.WriteToLog(" SelrarenOrderBooked.aspx.cs :ShowImage(),  Content =" + sContent + " ", "ShowImage  ");
        return sContent;
    }
    
}
