/*
 * Builds a report page for octroi reimbursement summarised by distributor and party, with date,
 * area, distributor, party, brand and octroi-zone filters. On every request, Page_Load looks up
 * the signed-in user's area; on the first request it also fills the filter drop-downs through
 * FillDropDown. btnGenerate_Click runs a stored procedure, keeps the result in Session["ds"] and
 * shows it as HTML. btnExcel_Click later sends that stored DataSet back as an .xls download.
 * Generate must therefore run before Excel within the same session.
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
using System.Data.Odbc;

public partial class DistPartyOctroiReimbSummary : System.Web.UI.Page
{
    OdbcCommand cm;
    Export exp = new Export();
    string strLoginId;
    string connectionString;
    GenClass objGen = new GenClass();
    string strAreaId;
    /// <summary>
    /// Shared by Page_Load and btnGenerate_Click, which both close it if it is open, reopen it, and
    /// close it again in their finally blocks.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    DataSet ds = new DataSet();
    string excelHtml = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        // Page_Load runs before any click handler on a postback, so the area it stores here is
        // ready for btnGenerate_Click as the default area.
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];

        // The Excel button is hidden again on every request. Only a successful Generate in the
        // same request shows it.
        btnExcel.Visible = false;

        try
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            OdbcCommand cmdAreaId = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            // ODBC binds "?" placeholders by position, so the parameter name has no effect. A
            // missing login becomes an empty string rather than null.
            cmdAreaId.Parameters.AddWithValue("@id", strLoginId ?? string.Empty);
            strAreaId = (string)cmdAreaId.ExecuteScalar();
            conn.Close();
            if (!IsPostBack)
            {
                // Both dates default to today in dd-MMM-yyyy form, which is also the text sent to
                // the stored procedure and shown in the Excel header.
                txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                

                lblCustomer.Text = objGen.getLabelName("PARTY");
                // Drops the last two characters of the configured label, so a label such as "Party
                // :" gives the watermark "Enter Party Name".
                twmName.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name";

                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                lblBrand.Text = objGen.getLabelName("BRAND");
                lblOZ.Text = objGen.getLabelName("OCTROIZONE");

                // Lists distributors in the areas under any area mapped to the user, matched by
                // substring on AreaParentList.AreaParentId. Inactive distributors are kept but get
                // " (CLOSED)" appended to their name.
                String strSSQL = "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 " +
                                 "then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as ContactPerson " +
                                 "FROM PDISTRIBUTOR WHERE AREAID IN " +
                                 "(SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ?) as a " +
                                 "where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY DISTRIBUTOR";
                cmbDistributor.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], strSSQL, "DISTRIBUTOR", strLoginId);
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "id"; //DISTRIBUTORID
                cmbDistributor.DataBind();
                // Items.Insert with a string makes the text the value as well, so the handlers
                // detect "nothing chosen" by comparing SelectedValue with this same text.
                cmbDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                
                string strBrand = string.Empty;
                // An empty classification criterion lists all brands; otherwise the criterion,
                // with double quotes turned into single quotes, becomes the WHERE clause.
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    strBrand = "SELECT DISTINCT BRANDID, BRAND FROM PITEM order by BRAND";
                }
                else
                {
                    strBrand = "SELECT DISTINCT BRANDID, BRAND FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " order by BRAND";
                }
                cmbBrand.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], strBrand, "BRAND");
                cmbBrand.DataTextField = "BRAND";
                cmbBrand.DataValueField = "BRANDID";
                cmbBrand.DataBind();
                cmbBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

                // Octroi zones come only from customers returned by fnGetCustomersOfUser for the
                // login, each zone listed once.
                String strSSQL1 = "select distinct octroizoneid as Id,octroizone as Name " +
                                  "FROM pcustomer,(select customerid as CustId from fnGetCustomersOfUser(?)) as Customers " +
                                  "where customerId = CustId order by Name";

                cmbOZ.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], strSSQL1, "OCTROIZONE", (string)Session["LoginId"]);
                cmbOZ.DataTextField = "Name";
                cmbOZ.DataValueField = "Id";
                cmbOZ.DataBind();
                cmbOZ.Items.Insert(0, "Select " + lblOZ.Text.Substring(0, lblOZ.Text.Length - 2));

            }
            
        }
        catch (Exception ex)
        {
            // Any failure, including one in a drop-down fill, is only logged, so the page still
            // renders with whatever was bound.
            exp.WriteToLog("DistPartyOctroiReimbSummary.aspx.cs : Page_Load ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            String distributor;
            String customer;
            string txtaerid = txtAreaID.Text;
            string strDevision = string.Empty;
            string area;           
            String brand;
            String ozone;

            // An area picked in the area text box overrides the user's own area taken from
            // UserMaster.
            if (txtaerid != "")
            {
                area = txtaerid;
            }
            else
            {
                area = strAreaId;
            }

            // The placeholder item's value equals its text, so a match means no distributor filter
            // and an empty string is sent.
            if (cmbDistributor.SelectedValue.ToString() == "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                distributor = "";
            }
            else
            {
                distributor = cmbDistributor.SelectedValue.ToString();
            }

            // The hidden field holds the chosen party's id, but it counts only while the name box
            // has text; clearing the name drops the party filter even if the hidden value remains.
            if (txtCustomerName.Text.Trim() == string.Empty)
            {
                customer = string.Empty;
            }
            else
            {
                customer = hdfCustomerid.Value;
            }

            if (cmbBrand.SelectedValue.ToString() == "Select " + lblBrand.Text.Substring(0,lblBrand.Text.Length-2))
            {
                brand = "";
            }
            else
            {
                brand = cmbBrand.SelectedValue.ToString();
            }

            if (cmbOZ.SelectedValue.ToString() == "Select " + lblOZ.Text.Substring(0, lblOZ.Text.Length - 2))
            {
                ozone = "";
            }
            else
            {
                ozone = cmbOZ.SelectedValue.ToString();
            }

            if (Session["SelDevision"].ToString() == "")
            {
                strDevision = string.Empty;
            }
            else
            {
                strDevision = Session["SelDevision"].ToString();
            }
            
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();

            ds = new DataSet();

            // The nine values are bound by position, so the AddWithValue calls below must stay in
            // the procedure's parameter order.
            OdbcDataAdapter da = new OdbcDataAdapter("EXEC prDistPartyOctroiReimbSummary ?,?,?,?,?,?,?,?,?", conn);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@Distributor", distributor ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@Customer", customer ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@Area", area ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@Brand", brand ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@OctroiZone", ozone ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text ?? string.Empty);
            da.SelectCommand.Parameters.AddWithValue("@Devision", strDevision ?? string.Empty);
            
            // A timeout of 0 lets the procedure run without a time limit.
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC DistPartyOctroiReimbSummary";
            da.Fill(ds);

            // Kept in session so btnExcel_Click can export the same rows on a later request
            // without running the procedure again.
            Session["ds"] = ds;

            // The same exporter output is shown on the page with empty filter lines; the download
            // version fills those lines in.
            excelHtml = exp.Export_OctroiReport_Excel((string)Session["CompName"], "Distributor, Party wise Octroi Reimbursement Summary", "", "", "", ds, true, true, 4);
            Label1.Text = excelHtml;
            btnExcel.Visible = true;
            
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistPartyOctroiReimbSummary.aspx.cs : btnGenerate_Click ", ex.ToString());
            // On failure the previous report is cleared and the Excel button stays hidden.
            Label1.Text = string.Empty;

        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }

	/// <summary>
	/// Public entry for queries without placeholders; it passes an empty parameter array to the
	/// private overload.
	/// </summary>
	public DataSet FillDropDown(String connectionString, String TableName, String DsData)
    {
        return FillDropDown(connectionString, TableName, DsData, new string[0]);
    }

    private DataSet FillDropDown(String connectionString, String TableName, String DsData, params string[] parameters)
    {

        Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In FillDropDown()";

        Session["ErrorPosition"] = "Before OdbcConnection";

        DataSet ds = new DataSet();

        OdbcConnection conn = null;

        try
        {

            conn = new OdbcConnection(connectionString);

            conn.Open();


            OdbcDataAdapter da = new OdbcDataAdapter(TableName, conn) {SelectCommand = {CommandTimeout = 0}};

            for (int i = 0; i < parameters.Length; i++)
            {
                // Null arguments become empty strings, matching how the rest of the page sends
                // missing values.
                da.SelectCommand.Parameters.AddWithValue("@p" + i, parameters[i] ?? string.Empty);
            }

            da.Fill(ds, DsData);

            Session["ErrorPosition"] = "After da.Fill()";

            conn.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaSequence.aspx.cs:In FillDropDown() Function", ex.ToString());
        }
        finally
        {
            if (conn != null && conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }

        return ds;

    }

    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // Both ids are URL-encoded before being placed in the query string of the area-tree page.
        String srchstring = "ViewAreaTreeImage.aspx?parentName=DistributorMaster&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
        // The URL is escaped again for JavaScript because it sits inside a single-quoted string
        // literal in the script.
        String srchstring1 = "<Script language=javascript>" +
       "mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); " +
        "mywin.location.href='" + HttpUtility.JavaScriptStringEncode(srchstring) + "';" +
        "mywin.focus();</script>";

        // The script is written straight into the response ahead of the page markup, and the
        // browser runs it as the page loads.
        Response.Write(srchstring1);

    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        
        // The file name is the user name, the report name and the current time in yyyyMMMddhhmmss
        // form, where hh is the 12-hour hour. The "Convert" and "Parse" round trip keeps the same
        // value.
        String strLoginName = (string)Session["UserName"] + "_DistPartyOctroiReimbSummary_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

        string strDistributor = "";
        string strFilter = "";
        string Areafilter = "";

        strFilter = "Date : From " + txtFromDate.Text + " To " + txtToDate.Text;

        // Each filter line is added only when that filter is set, using the displayed item text
        // rather than the id.
        if (txtAreaName.Text!="")
        {
            Areafilter = "Area : " + txtAreaName.Text;
        }
        if (cmbDistributor.SelectedValue.ToString() != "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
        {
            strDistributor = "Distributor : " + cmbDistributor.SelectedItem.ToString();
        }
        if (txtCustomerName.Text.Trim() != string.Empty)
        {
            // Party, brand and zone are appended to the same line as the distributor, each with a
            // leading space.
            strDistributor = strDistributor + " Party : " + txtCustomerName.Text.Trim();
        }
        if (cmbBrand.SelectedValue.ToString() != "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2))
        {
            strDistributor = strDistributor + " Brand : " + cmbBrand.SelectedItem.ToString();
        }
        if (cmbOZ.SelectedValue.ToString() != "Select " + lblOZ.Text.Substring(0, lblOZ.Text.Length - 2))
        {
            strDistributor = strDistributor + " Octroi Zone : " + cmbOZ.SelectedItem.ToString();
        }
        

        // Clearing the response and setting an attachment header with the Excel content type makes
        // the browser download the exporter's HTML as an .xls file.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strLoginName);
        Response.Charset = "";
        Response.ContentType = "application/ms-excel";
        excelHtml = exp.Export_OctroiReport_Excel((string)Session["CompName"], "Distributor Party Octroi Reimb Summary", Areafilter, strFilter, strDistributor,
            (DataSet)Session["ds"], true, true, 4);
        Response.Write(excelHtml);
        // Ends the request here so that no page markup is appended after the spreadsheet content.
        Response.End();
    }
}
