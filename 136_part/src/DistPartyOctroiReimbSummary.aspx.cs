/*
 * Builds a filtered summary report of distributor- and party-wise octroi reimbursement and offers
 * it as an Excel download. Page_Load runs on every request and looks up the login's AreaId into
 * the strAreaId field. On the first load only, it fills the distributor, brand and octroi-zone
 * lists, each with a "Select …" placeholder at index 0. btnGenerate_Click turns each placeholder
 * or blank filter into an empty string and runs the stored procedure. It caches the result in
 * Session["ds"] and shows the rendered HTML in Label1. btnExcel_Click then streams that cached
 * DataSet as an attachment.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;


			public partial class DistPartyOctroiReimbSummary : System.Web.UI.Page
			{
   
    private Export exp = new Export();
    private GenClass objGen = new GenClass();
    /// <summary>
    /// Page_Load and btnGenerate_Click share this connection, and each closes it before reopening.
    /// FillDropDown opens its own connection instead.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    DataSet ds = new DataSet();
    /// <summary>
    /// Holds the HTML returned by Export_OctroiReport_Excel, for display or download.
    /// </summary>
    string abc = "";
   
    OdbcCommand cm;
    string strLoginId;
    string connectionString;
    /// <summary>
    /// Set on every request by Page_Load, so btnGenerate_Click can use it as its fallback area.
    /// </summary>
    string strAreaId;
    protected void Page_Load( object sender, EventArgs e )
    {
        connectionString = ConfigurationSettings.AppSettings[ "ConnectionString" ];
        // If the session has no LoginId this is null, and the lookup below is sent an empty
        // string.
        strLoginId = (string)Session[ "LoginId" ];
        // Hidden on every request. Only a successful Generate shows it again, so any other
        // postback hides it.
        btnExcel.Visible = false;
        
        try
        {

            // Opening an already open OdbcConnection throws InvalidOperationException, so it is
            // closed first.
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            OdbcCommand cmd = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            cmd.Parameters.AddWithValue("@id", strLoginId ?? "");
            // A DBNull result fails the string cast and jumps to the catch, which skips the list
            // filling below.
            strAreaId = (string)cmd.ExecuteScalar();
            conn.Close();

            // The lists keep their items through view state, so they are filled only on the first
            // load.
            if( !IsPostBack )
            {
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                lblCustomer.Text= objGen.getLabelName("PARTY");
                // Drops the label's last two characters. With a label "Parties:" the watermark
                // reads "Enter Partie Name". A label shorter than two characters makes Substring
                // throw.
                twmName.WatermarkText = "Enter " + lblCustomer.Text.Substring(0, (lblCustomer.Text.Length - 2)) + " Name";
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                lblBrand.Text = objGen.getLabelName("BRAND");
                lblOZ.Text = objGen.getLabelName("OCTROIZONE");

                // Lists distributors whose area has an AreaParentId containing any area mapped to
                // the user. Inactive ones get " (CLOSED)" appended.
                String strTableName = "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as ContactPerson FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + strLoginId + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY DISTRIBUTOR";
                String strData = "DISTRIBUTOR";
                cmbDistributor.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], strTableName, strData);
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                // Items.Insert(int, string) sets the text and the value to the same string. That
                // is why btnGenerate_Click and btnExcel_Click compare SelectedValue against this
                // rebuilt text.
                cmbDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)) + "");

                // Session["ItemClassificationCriteria"] must be set, since ToString on null
                // throws. A non-empty value becomes the WHERE clause, with double quotes turned
                // into single quotes.
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    strTableName = "SELECT DISTINCT BRANDID, BRAND FROM PITEM order by BRAND";
                }
                else
                {
                    strTableName = "SELECT DISTINCT BRANDID, BRAND FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " order by BRAND";
                }
                strData = "BRAND";
                cmbBrand.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], strTableName, strData);
                cmbBrand.DataTextField = "BRAND";
                cmbBrand.DataValueField = "BRANDID";
                cmbBrand.DataBind();
                cmbBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, (lblBrand.Text.Length - 2)) + "");

                // Octroi zones are taken from the customers that fnGetCustomersOfUser returns for
                // this login.
                String strTableName1 = "select distinct octroizoneid as Id,octroizone as Name FROM pcustomer,(select customerid as CustId from fnGetCustomersOfUser('" + (string)Session["LoginId"] + "')) as Customers where customerId = CustId order by Name";
                String strData1 = "OCTROIZONE";
                cmbOZ.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], strTableName1, strData1);
                cmbOZ.DataTextField = "Name";
                cmbOZ.DataValueField = "Id";
                cmbOZ.DataBind();
                cmbOZ.Items.Insert(0, "Select " + lblOZ.Text.Substring(0, (lblOZ.Text.Length - 2)) + "");
            }
        }
        catch( Exception ex )
        {
            // Any failure is only logged, and the page still renders with whatever was already
            // bound.
            exp.WriteToLog( "DistPartyOctroiReimbSummary.aspx.cs : Page_Load ", ex.ToString() );
        }
        finally
        {
            if( conn.State == ConnectionState.Open )
                conn.Close();
        }
    }
    protected void btnGenerate_Click( object sender, EventArgs e )
    {
        try
        {
            String strDistributor, strCustomer, strBrand, strOZ, strUserAreaID;
            String strAreaId = txtAreaID.Text;
            String divisionName = string.Empty;
            // A non-empty txtAreaID overrides the area looked up for the login.
            if (strAreaId != "") { strUserAreaID = strAreaId; }
            else { strUserAreaID = this.strAreaId; }

            // The placeholder maps to an empty string. Otherwise the selected DISTRIBUTORID is
            // passed.
            if (cmbDistributor.SelectedValue.ToString() == "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)) + "") { strDistributor = ""; }
            else { strDistributor = cmbDistributor.SelectedValue.ToString(); }

            // The party id comes from the hidden field only while the name box has text. Clearing
            // the box drops the filter even if the hidden field still holds an id.
            if (txtCustomerName.Text.Trim() == string.Empty) { strCustomer = string.Empty; }
            else { strCustomer = hdfCustomerid.Value; }

            if (cmbBrand.SelectedValue.ToString() == "Select " + lblBrand.Text.Substring(0, (lblBrand.Text.Length - 2)) + "") { strBrand = ""; }
            else { strBrand = cmbBrand.SelectedValue.ToString(); }

            if (cmbOZ.SelectedValue.ToString() == "Select " + lblOZ.Text.Substring(0, (lblOZ.Text.Length - 2)) + "") { strOZ = ""; }
            else { strOZ = cmbOZ.SelectedValue.ToString(); }

            // Session["SelDevision"] must not be null, or ToString throws and the catch logs it.
            if ((Session["SelDevision"]).ToString() == "") { divisionName = string.Empty; }
            else { divisionName = (Session["SelDevision"]).ToString(); }

            if (conn.State == ConnectionState.Open) { conn.Close(); }
            conn.Open();

            ds = new DataSet();
            // ODBC binds the ? markers by the order parameters are added and ignores their names.
            // The nine AddWithValue calls below must therefore stay in this order.
            OdbcDataAdapter da = new OdbcDataAdapter("EXEC prDistPartyOctroiReimbSummary ?,?,?,?,?,?,?,?,?", conn);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Distributor", strDistributor ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Customer", strCustomer ?? "");
            da.SelectCommand.Parameters.AddWithValue("@AreaId", strUserAreaID ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Brand", strBrand ?? "");
            da.SelectCommand.Parameters.AddWithValue("@OctroiZone", strOZ ?? "");
            da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text ?? "");
            da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Division", divisionName ?? "");
            // A timeout of 0 waits for the procedure without limit.
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC DistPartyOctroiReimbSummary";
            da.Fill(ds);
            // btnExcel_Click reads this DataSet later instead of querying again.
            Session["ds"] = ds;

            // The area, date and filter heading lines are left empty for the on-screen view.
            abc = exp.Export_OctroiReport_Excel( (String)Session[ "CompName" ], "Distributor, Party wise Octroi Reimbursement Summary", "", "", "", ds, true,true,4 );
            Label1.Text = abc;
            // Reached only when the query and the render both succeed.
            btnExcel.Visible = true;
        }
        catch( Exception ex )
        {
            exp.WriteToLog( "DistPartyOctroiReimbSummary.aspx.cs : btnGenerate_Click ", ex.ToString() );
        }
        finally
        {

            if (conn.State == ConnectionState.Open)
                conn.Close();

        }
    }
    /// <summary>
    /// Runs the given SQL text on a fresh connection and fills a table named by DsData. On an
    /// OdbcException it returns the empty DataSet. Other exception types reach the caller's catch.
    /// </summary>
    public DataSet FillDropDown( string connectionString, string TableName, string DsData )
    {
        // Session breadcrumbs record how far the call got.
        Session[ "ErrorLocation" ] = "Error in AreaSequence.aspx.cs:In FillDropDown()";
        Session[ "ErrorPosition" ] = "Before OdbcConnection";

        DataSet myDS = new DataSet();
        OdbcConnection odbcConn = new OdbcConnection( connectionString );
        try
        {
            odbcConn.Open();
            String strSQL = TableName;
            OdbcDataAdapter odbcDa = new OdbcDataAdapter( strSQL, odbcConn );
            odbcDa.SelectCommand.CommandTimeout = 0;
            odbcDa.Fill( myDS, DsData );
            Session[ "ErrorPosition" ] = "After da.Fill()";
            odbcConn.Close();
        }
        catch( OdbcException ex )
        {
            exp.WriteToLog( "AreaSequence.aspx.cs:In FillDropDown() Function", ex.ToString() );
        }
        finally
        {
            // This closes and releases odbcConn opened above.
            if( odbcConn.State == ConnectionState.Open )
                odbcConn.Close();
            // Dispose runs even when Open failed, so no connection is left behind.
            odbcConn.Dispose();
        }
        return myDS;
    }

    /// <summary>
    /// Opens the area tree in a popup window. Session["UserAreaID"] must be set, or ToString
    /// throws.
    /// </summary>
    protected void MyLnkButton_Click( object sender, EventArgs e )
    {
        String pageURL = "ViewAreaTreeImage.aspx?parentName=DistributorMaster&Id=" + HttpUtility.UrlEncode( Session[ "UserAreaID" ].ToString() ) + "&AreaId=" + HttpUtility.UrlEncode( txtAreaID.Text );
        // The URL parts are URL-encoded, then the whole URL is JavaScript-string-encoded before it
        // goes inside the quoted location.href.
        String myscript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(pageURL) + "';mywin.focus();</script>";
        Response.Write( myscript );
    }
    /// <summary>
    /// Uses the DataSet cached by the last Generate but reads the dates and filters from the
    /// current controls. If they changed since then, the headings no longer match the data.
    /// </summary>
    protected void btnExcel_Click( object sender, EventArgs e )
        {
            String strCompanyName, fileName, dateValue, tpValue, arv;
            strCompanyName = (String)Session["CompName"];
            // The stamp is year, three-letter month, day, 12-hour hour, minutes and seconds.
            fileName = (String)Session["UserName"] + "_DistPartyOctroiReimbSummary_" + (Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";
            tpValue = "";
            arv = "";
            dateValue = "Date : From " + txtFromDate.Text + " To " + txtToDate.Text + "";

            if (txtAreaName.Text != "") { arv = "Area : " + txtAreaName.Text; }
            // tpValue starts with the distributor and each later part adds a leading space. With
            // only a brand chosen the line is " Brand : X".
            if (cmbDistributor.SelectedValue.ToString() != "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length - 2)) + "") {tpValue = "Distributor : " + cmbDistributor.SelectedItem.ToString(); }
            if (txtCustomerName.Text.Trim() != string.Empty) { tpValue = tpValue+ " Party : " + txtCustomerName.Text.Trim(); }
            if (cmbBrand.SelectedValue.ToString() != "Select " + lblBrand.Text.Substring(0, (lblBrand.Text.Length - 2)) + "") { tpValue = tpValue + " Brand : " + cmbBrand.SelectedItem.ToString();}
            if (cmbOZ.SelectedValue.ToString() != "Select " + lblOZ.Text.Substring(0, (lblOZ.Text.Length - 2)) + "") { tpValue = tpValue + " Octroi Zone : " + cmbOZ.SelectedItem.ToString(); }
            
            // Clears buffered page output so the attachment holds only the exported HTML.
            // Response.End then stops the rest of the page from rendering.
            Response.Clear();
            Response.AddHeader( "content-disposition", "attachment;filename=" + fileName );
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";
            abc = exp.Export_OctroiReport_Excel(strCompanyName, "Distributor Party Octroi Reimb Summary", arv, dateValue, tpValue, (DataSet)Session["ds"], true, true, 4);
            Response.Write(abc);
            Response.End();

        }
}
