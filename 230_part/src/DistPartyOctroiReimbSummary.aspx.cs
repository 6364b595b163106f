/*
 * Filters octroi reimbursement figures by distributor, party, brand, octroi zone, area and date
 * range, and runs the prDistPartyOctroiReimbSummary procedure over ODBC. The result is shown, and
 * downloaded, as markup built by Export.Export_OctroiReport_Excel. Page_Load runs on every request
 * and first looks up the user's AreaId into strAreaId, which btnGenerate_Click uses when no area
 * is typed; on first load it also fills the three drop-downs through FillDropDown.
 * btnGenerate_Click keeps its DataSet in Session["ds"] and btnExcel_Click reads that stored set
 * back, so Generate must run before Excel. Each drop-down starts with a "Select …" placeholder
 * that the handlers recognise by comparing its text.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;

public partial class DistPartyOctroiReimbSummary : System.Web.UI.Page
{
    Export exp = new Export();
    /// <summary>
    /// Page_Load and btnGenerate_Click share this connection. Each opens and closes it within its
    /// own call.
    /// </summary>
    private OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    private DataSet ds = new DataSet();
    /// <summary>
    /// Holds the last markup string returned by Export_OctroiReport_Excel.
    /// </summary>
    String abc = "";
    GenClass objGen = new GenClass();
	string strLoginId;
	string connectionString;
    string strAreaId;

    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];


        // Hidden on every request. Only a successful generate in the same request shows it again,
        // so any other postback hides it.
        btnExcel.Visible = false;
        try
        {
            // Closing first means the Open below never fails on an already open connection.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            OdbcCommand lCmd = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            lCmd.Parameters.AddWithValue("@LoginId", strLoginId ?? "");

            // ExecuteScalar returns null when no user row matches, which leaves strAreaId null. A
            // database NULL comes back as DBNull, the cast throws, and the catch below then skips
            // the first-load setup.
            strAreaId = (string)lCmd.ExecuteScalar();
            conn.Close();

            if (!IsPostBack)
            {
                txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                lblCustomer.Text = objGen.getLabelName("PARTY");
                // Substring drops the last two characters of the label text. For a label "Party
                // :", the watermark becomes "Enter Party Name". A label shorter than two
                // characters would throw.
                twmName.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, lblCustomer.Text.Length - 2) + " Name";
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                lblBrand.Text = objGen.getLabelName("BRAND");
                lblOZ.Text = objGen.getLabelName("OCTROIZONE");

                // Lists distributors whose area is in an AreaParentList row whose AreaParentId
                // contains one of the user's mapped area ids as a substring. Inactive distributors
                // get " (CLOSED)" added to the name. The login id is embedded as a SQL literal
                // with its single quotes doubled.
                string DistBindValue = "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as ContactPerson FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY DISTRIBUTOR";

                cmbDistributor.DataSource = FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], DistBindValue, "DISTRIBUTOR");
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                // The placeholder is inserted as a plain string, so its Value equals its Text.
                // btnGenerate_Click and btnExcel_Click detect "nothing chosen" by rebuilding this
                // same text from the label, so the label and this expression must stay in step.
                cmbDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

                string BrandBindValue = string.Empty;
                // Session["ItemClassificationCriteria"] must exist, since ToString on null throws.
                // Its text becomes the WHERE clause as it stands, with double quotes turned into
                // single quotes; an empty value lists every brand.
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    BrandBindValue = "SELECT DISTINCT BRANDID, BRAND FROM PITEM order by BRAND";
                }
                else
                {
                    BrandBindValue = "SELECT DISTINCT BRANDID, BRAND FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " order by BRAND";
                }

                cmbBrand.DataSource = FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], BrandBindValue, "BRAND");
                cmbBrand.DataTextField = "BRAND";
                cmbBrand.DataValueField = "BRANDID";
                cmbBrand.DataBind();
                cmbBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

				// Lists the distinct octroi zones of the customers returned by
				// fnGetCustomersOfUser for the logged-in user.
				string OZBindValue = "select distinct octroizoneid as Id,octroizone as Name " +
                "FROM pcustomer,(select customerid as CustId from fnGetCustomersOfUser('" + ((string)Session["LoginId"] ?? "").Replace("'", "''") + "')) as Customers where customerId = CustId order by Name";

                cmbOZ.DataSource = FillDropDown(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], OZBindValue, "OCTROIZONE");
                cmbOZ.DataTextField = "Name";
                cmbOZ.DataValueField = "Id";
                cmbOZ.DataBind();
                cmbOZ.Items.Insert(0, "Select " + lblOZ.Text.Substring(0, lblOZ.Text.Length - 2));
            }
        }
        catch (Exception ex)
        {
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
            string strDistId, strCustomerId, lAreaId, strBrandId, strOZId;
            string strText = txtAreaID.Text;
            string strLevelId = string.Empty;
            // A typed area id takes priority. Otherwise the area looked up in Page_Load for this
            // same request is used.
            if (strText != "")
            {
                lAreaId = strText;
            }
            else
            {
                lAreaId = strAreaId;
            }
            if (cmbDistributor.SelectedValue.ToString() == "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                strDistId = "";
            }
            else
            {
                strDistId = cmbDistributor.SelectedValue.ToString();
            }
            // The customer id comes from the hidden field only while the name box has text.
            // Clearing the name drops the customer filter even if the hidden field still holds an
            // id.
            if (txtCustomerName.Text.Trim() == string.Empty)
            {
                strCustomerId = string.Empty;
            }
            else
            {
                strCustomerId = hdfCustomerid.Value;
            }
            if (cmbBrand.SelectedValue.ToString() == "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2))
            {
                strBrandId = "";
            }
            else
            {
                strBrandId = cmbBrand.SelectedValue.ToString();
            }
            if (cmbOZ.SelectedValue.ToString() == "Select " + lblOZ.Text.Substring(0, lblOZ.Text.Length - 2))
            {
                strOZId = "";
            }
            else
            {
                strOZId = cmbOZ.SelectedValue.ToString();
            }
            // Session["SelDevision"] must be set, or ToString throws and the whole generate is
            // skipped through the catch.
            if (Session["SelDevision"].ToString() == "")
            {
                strLevelId = string.Empty;
            }
            else
            {
                strLevelId = Session["SelDevision"].ToString();
            }
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            ds = new DataSet();
            // ODBC binds the nine ? markers by position, not by name, so the Add calls below must
            // follow the procedure's parameter order.
            OdbcDataAdapter lAdap = new OdbcDataAdapter("EXEC prDistPartyOctroiReimbSummary ?,?,?,?,?,?,?,?,?", conn);
            lAdap.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            lAdap.SelectCommand.Parameters.AddWithValue("@DistId", strDistId ?? "");
            lAdap.SelectCommand.Parameters.AddWithValue("@CustomerId", strCustomerId ?? "");
            lAdap.SelectCommand.Parameters.AddWithValue("@AreaId", lAreaId ?? "");
            lAdap.SelectCommand.Parameters.AddWithValue("@BrandId", strBrandId ?? "");
            lAdap.SelectCommand.Parameters.AddWithValue("@OZId", strOZId ?? "");
            lAdap.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
            lAdap.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
            lAdap.SelectCommand.Parameters.AddWithValue("@LevelId", strLevelId ?? "");
            // A timeout of 0 places no time limit on the procedure.
            lAdap.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC DistPartyOctroiReimbSummary";
            lAdap.Fill(ds);
            // Saved so btnExcel_Click can rebuild the export without running the procedure again.
            Session["ds"] = ds;
            // The on-page copy is built with empty area, date and filter lines. The Excel button
            // is shown only after this succeeds.
            abc = exp.Export_OctroiReport_Excel((string)Session["CompName"], "Distributor, Party wise Octroi Reimbursement Summary", "", "", "", ds, true, true, 4);
            Label1.Text = abc;
            btnExcel.Visible = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistPartyOctroiReimbSummary.aspx.cs : btnGenerate_Click ", ex.ToString());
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
    /// Runs the query text carried in TableName on a connection of its own and fills one table
    /// named DsData. Only OdbcException is caught and logged, giving back an empty set; any other
    /// exception reaches the caller's catch.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName, string DsData)
    {
        // These Session values record where a failure happened.
        Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";

        DataSet lDataSet = new DataSet();
        try
        {
            OdbcConnection lOcbcconn = new OdbcConnection(connectionString);
            lOcbcconn.Open();
            String lQuery = TableName;
            OdbcDataAdapter lDA = new OdbcDataAdapter(lQuery, lOcbcconn);
            lDA.SelectCommand.CommandTimeout = 0;
            lDA.Fill(lDataSet, DsData);
            Session["ErrorPosition"] = "After da.Fill()";
            lOcbcconn.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaSequence.aspx.cs:In FillDropDown() Function", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
        return lDataSet;
    }

    /// <summary>
    /// Opens ViewAreaTreeImage.aspx in a named popup, passing the user's area and the typed area
    /// id, each URL-encoded. The whole URL is then JavaScript-string-encoded before it goes into
    /// the script. Session["UserAreaID"] must be set, and nothing here catches the error if it is
    /// not.
    /// </summary>
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        String strAreaParentName = "DistributorMaster";
        String UserAreaId = Session["UserAreaID"].ToString();
        string strUrl = "ViewAreaTreeImage.aspx?parentName=" + HttpUtility.UrlEncode(strAreaParentName) + "&Id=" + HttpUtility.UrlEncode(UserAreaId) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
        String strpopUrl = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strUrl) + "';mywin.focus();</script>";
        // Response.Write places the script ahead of the page's rendered markup.
        Response.Write(strpopUrl);
    }
    /// <summary>
    /// Sends the stored DataSet as an .xls attachment, with header lines built from the current
    /// filter controls. The rows come from the last Generate, so filters changed since then appear
    /// in the header but not in the data.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        // The file name is the user name, the report name and a yyyyMMMddhhmmss timestamp in which
        // hh is a 12-hour clock.
        string strattachment = (string)Session["UserName"] + "_DistPartyOctroiReimbSummary_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
        string strPartyName = "";
        string strTextDateRange = "";
        string strTextArea = "";
        strTextDateRange = "Date : From " + txtFromDate.Text + " To " + txtToDate.Text;
        if (txtAreaName.Text != "")
        {
            strTextArea = "Area : " + txtAreaName.Text;
        }
        if (cmbDistributor.SelectedValue.ToString() != "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
        {
            strPartyName = "Distributor : " + cmbDistributor.SelectedItem.ToString();
        }
        if (txtCustomerName.Text.Trim() != string.Empty)
        {
            // Chosen filters are joined on one line. With a distributor D and a brand B chosen,
            // the line reads "Distributor : D Brand : B".
            strPartyName = strPartyName + " Party : " + txtCustomerName.Text.Trim();
        }
        if (cmbBrand.SelectedValue.ToString() != "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2))
        {
            strPartyName = strPartyName + " Brand : " + cmbBrand.SelectedItem.ToString();
        }
        if (cmbOZ.SelectedValue.ToString() != "Select " + lblOZ.Text.Substring(0, lblOZ.Text.Length - 2))
        {
            strPartyName = strPartyName + " Octroi Zone : " + cmbOZ.SelectedItem.ToString();
        }

        // Clear discards any output buffered so far. Response.End after the write stops the rest
        // of the page from rendering, so the download holds only the export markup.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strattachment);
        Response.Charset = "";
        Response.ContentType = "application/ms-excel";

        abc = exp.Export_OctroiReport_Excel((string)Session["CompName"], "Distributor Party Octroi Reimb Summary", strTextArea, strTextDateRange, strPartyName, (DataSet)Session["ds"], true, true, 4);

        Response.Write(abc);
        Response.End();
    }
}
