/*
 * Builds a distributor octroi reimbursement summary report and exports it to a spreadsheet file.
 * Every request looks up the user's AreaId from UserMaster. On the first load only, it sets both
 * date boxes to today and fills the distributor, brand and octroi zone lists through FillDropDown,
 * each led by a "Select ..." prompt item. btnGenerate_Click turns the selections into parameters
 * for prDistOctroiReimbSummary, renders the result into Label1 and keeps the DataSet in
 * Session["ds"]. btnExcel_Click reads that session DataSet back, so Generate must have run earlier
 * in the session before an export has data.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using AjaxControlToolkit;
using System.Data.SqlClient;



public class DistOctroiReimbSummary : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass objGen = new GenClass();


    OdbcCommand cm;
    /// <summary>
    /// Shared by Page_Load and btnGenerate_Click; each closes it if it is already open, then
    /// reopens it, and closes it again in its finally block.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    DataSet ds = new DataSet();
    string strLoginId;
    string connectionString;
    /// <summary>
    /// Set on every request, postbacks included, so btnGenerate_Click can fall back to it when
    /// txtAreaID is empty.
    /// </summary>
    string strAreaId;
    String excelHtml = "";

    protected HtmlHead Head1;
    protected ScriptManager ScriptManager1;
    protected Label lblDistributor;
    protected DropDownList cmbDistributor;
    protected LinkButton MyLnkButton;
    protected TextBox txtAreaName;
    protected Label lblBrand;
    protected DropDownList cmbBrand;
    protected Label lblOZ;
    protected DropDownList cmbOZ;
    protected Label lblFromDate;
    protected TextBox txtFromDate;
    protected CalendarExtender CalendarExtender1;
    protected Label Label2;
    protected TextBox txtToDate;
    protected CalendarExtender CalendarExtender2;
    protected TextBox txtAreaID;
    protected Button btnGenerate;
    protected Button btnExcel;
    protected Label Label1;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        
        strLoginId = (string)Session["LoginId"];
        // Hidden on every request; only a successful btnGenerate_Click shows it again, so any
        // other postback hides the Excel button until Generate runs.
        btnExcel.Visible = false;

        try
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            OdbcCommand cm = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            cm.Parameters.AddWithValue("@id", strLoginId ?? "");
            // If no UserMaster row matches, ExecuteScalar returns null and strAreaId stays null.
            strAreaId = (string)cm.ExecuteScalar();
            conn.Close();
            // Lists and dates are filled only on the first load, so postbacks keep the user's
            // selections in view state.
            if (!IsPostBack)
            {
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");

                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                lblBrand.Text = objGen.getLabelName("BRAND");
                lblOZ.Text = objGen.getLabelName("OCTROIZONE");

                // Limits distributors to areas whose AreaParentId contains, as a LIKE substring,
                // one of the user's mapped area ids; inactive ones get " (CLOSED)" appended, and
                // single quotes in the login id are doubled inside the literal.
                string q = "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as ContactPerson FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') as a where AreaParentId like ('%' + a.UserAreaId + '%')) ORDER BY DISTRIBUTOR";
                cmbDistributor.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], q, "DISTRIBUTOR");
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                // The prompt drops the last two characters of the label, e.g. a 13-character label
                // "Distributor :" keeps its first 11 and gives "Select Distributor". Text and
                // value are the same, and the handlers rebuild this string to detect "nothing
                // selected".
                cmbDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length) - 2));

                string sqry;
                // An empty criteria lists every brand; otherwise the session text, with double
                // quotes turned into single quotes, becomes the WHERE clause.
                if (Session["ItemClassificationCriteria"].ToString() == "")
                {
                    sqry = "SELECT DISTINCT BRANDID, BRAND FROM PITEM order by BRAND";
                }
                else
                {
                    sqry = "SELECT DISTINCT BRANDID, BRAND FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " order by BRAND";
                }

                cmbBrand.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], sqry, "BRAND");
                cmbBrand.DataTextField = "BRAND";
                cmbBrand.DataValueField = "BRANDID";
                cmbBrand.DataBind();
                cmbBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, (lblBrand.Text.Length) - 2));
                

                // Octroi zones come only from customers returned by fnGetCustomersOnly for this
                // login.
                string oz = "select distinct octroizoneid as Id,octroizone as Name FROM pcustomer,(select customerid as CustId from fnGetCustomersOnly('" + ((String)Session["LoginId"] ?? "").Replace("'", "''") + "')) as Customers where customerId = CustId order by Name";
                cmbOZ.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], oz, "OCTROIZONE");
                cmbOZ.DataTextField = "Name";
                cmbOZ.DataValueField = "Id";
                cmbOZ.DataBind();
                cmbOZ.Items.Insert(0, "Select " + lblOZ.Text.Substring(0, (lblOZ.Text.Length) - 2));
            }

        }
        catch (Exception er)
        {
            // Errors are logged and not rethrown, so the page still renders with whatever lists
            // were filled before the failure.
            exp.WriteToLog("DistOctroiReimbSummary.aspx.cs :Page_Load ", er.ToString());
        }
        finally
        {
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }


    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {

            string strDistributorID;
            string strAreaIDs;
            string CmbBrand;
            string CmbOZ;
            string strAreaID = txtAreaID.Text;
            string strDevision=string.Empty;

            // A non-empty area text box overrides the user's own area found in Page_Load.
            if (strAreaID != "")
            {
                strAreaIDs = strAreaID;
            }
            else
            {
                strAreaIDs = strAreaId; 
            }

            // When the prompt item is selected, an empty string is passed for the distributor;
            // brand and octroi zone below follow the same rule.
            if (cmbDistributor.SelectedValue.ToString() == "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length)-2))
            {
                strDistributorID = "";
            }
            else
            {
                strDistributorID = cmbDistributor.SelectedValue.ToString();
            }

            if (cmbBrand.SelectedValue.ToString() == "Select " + lblBrand.Text.Substring(0, (lblBrand.Text.Length) - 2))
            {
                CmbBrand = "";
            }
            else
            {
                CmbBrand = cmbBrand.SelectedValue.ToString();
            }

            if (cmbOZ.SelectedValue.ToString() == "Select " + lblOZ.Text.Substring(0, (lblOZ.Text.Length) - 2))
            {
                CmbOZ = "";
            }
            else
            {
                CmbOZ = cmbOZ.SelectedValue.ToString();
            }
            // The division comes from the session rather than from a control on this page.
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
            

            // ODBC binds the eight "?" markers by position, so the order of the AddWithValue
            // calls, not their names, decides which value fills which procedure argument.
            OdbcDataAdapter da = new OdbcDataAdapter("EXEC prDistOctroiReimbSummary ?,?,?,?,?,?,?,?", conn);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorID ?? "");
            da.SelectCommand.Parameters.AddWithValue("@AreaIds", strAreaIDs ?? "");
            da.SelectCommand.Parameters.AddWithValue("@BrandId", CmbBrand ?? "");
            da.SelectCommand.Parameters.AddWithValue("@OctroiZoneId", CmbOZ ?? "");
            da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text ?? "");
            da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Devision", strDevision ?? "");
            // A timeout of 0 makes the command wait without limit.
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prDistOctroiReimbSummary";
            da.Fill(ds);
            // Kept in the session so btnExcel_Click can export without running the procedure
            // again.
            Session["ds"] = ds;
            // The rendered HTML is shown directly in Label1. The export repeats this call with the
            // header text filled in.
            excelHtml = exp.Export_OctroiReport_Excel((String)Session["CompName"], "Octroi Reimbursement Summary", "", "", "", ds, true, true, 3);
            Label1.Text = excelHtml;
            btnExcel.Visible = true;


        }
        catch (Exception ex)
        {
            exp.WriteToLog("DistOctroiReimbSummary.aspx.cs : btnGenerate_Click ", ex.ToString());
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
    /// Runs the text in TableName as the SQL command on its own connection and fills a table named
    /// DsData in a new DataSet. On an OdbcException it logs and returns the empty DataSet, so the
    /// bound list gets no rows. Other exceptions reach the caller's catch.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName, string DsData)
    {
        // These session markers are written before and after the fill, so after a failure they
        // show how far it got.
        Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";

        DataSet ds = new DataSet();

        OdbcConnection odbcCnn = new OdbcConnection(connectionString);
        try
        {
            odbcCnn.Open();

            OdbcDataAdapter da = new OdbcDataAdapter(TableName, odbcCnn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, DsData);

            Session["ErrorPosition"] = "After da.Fill()";

            odbcCnn.Close();
        }
        catch (OdbcException e)
        {
            exp.WriteToLog("DistOctroiReimbSummary.aspx.cs:In FillDropDown() Function", e.ToString());
        }
        finally
        {
            if (odbcCnn.State == ConnectionState.Open)
            {
                odbcCnn.Close();
            }
        }
        return ds;
    }
    /// <summary>
    /// Writes a script that opens a popup with the area tree page, passing the session UserAreaID
    /// and the current area id URL-encoded. JavaScriptStringEncode keeps the URL inside the quoted
    /// script string.
    /// </summary>
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        String strParentName = "ViewAreaTreeImage.aspx?parentName=DistributorMaster&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text) + "";
        String fpage = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strParentName) + "';mywin.focus();</script>";
        // Response.Write puts the script ahead of the page's own markup.
        Response.Write(fpage);
    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string strPath = string.Empty;
        string Val = string.Empty;
        string FileExtn = string.Empty;

        Session["ErrorLocation"] = "Error in DistOctroiRembSummary.aspx.cs :Error in Exporting to Excel on btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click()";

        try
        {
            // The extension comes from the session, lowercased, and is used both in the file name
            // and by AddExcelObject.
            FileExtn = System.Convert.ToString(Session["ExcelFileExtension"]).ToLower();

            // The name joins UserName, the report name and the current time in "yyyyMMMddhhmmss"
            // format, followed by the session extension.
            Val = Session["UserName"] + "_" + "DistOctroiReimbSummary" + "_" + System.Convert.ToString((DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + FileExtn;
            string strFilter = "";
            string strTimeFilter = "";
            string strAreaDetails = "";

            strTimeFilter = "Date : From " + txtFromDate.Text + " To " + txtToDate.Text;

            if (txtAreaName.Text != "")
            {
                strAreaDetails = "Area : " + txtAreaName.Text;
            }

            // The display texts of the selected distributor, brand and octroi zone are appended
            // one after another into a single filter line for the report header.
            if (cmbDistributor.SelectedValue.ToString() != "Select " + lblDistributor.Text.Substring(0, (lblDistributor.Text.Length) - 2))
            {
                strFilter = cmbDistributor.SelectedItem.ToString();
            }

            if (cmbBrand.SelectedValue.ToString() != "Select " + lblBrand.Text.Substring(0, (lblBrand.Text.Length) - 2))
            {
                strFilter += cmbBrand.SelectedItem.ToString();
            }
            if (cmbOZ.SelectedValue.ToString() != "Select " + lblOZ.Text.Substring(0, (lblOZ.Text.Length) - 2))
            {
                strFilter += cmbOZ.SelectedItem.ToString();
            }

            
            string excelFileHtml = string.Empty;
            // Uses the DataSet saved by the last btnGenerate_Click. The area, date and filter
            // lines fill the header arguments that Generate left empty.
            excelFileHtml = exp.Export_OctroiReport_Excel((String)Session["CompName"], "Distributor Octroi Reimb Summary", strAreaDetails, strTimeFilter, strFilter, (DataSet)Session["ds"], true, true, 3);

            Session["ErrorPosition"] = "After calling btnExcel_Click()";

            // MapPath resolves the bare file name relative to this page, so the file is written
            // beside it and the same relative name works as the URL in window.open.
            strPath = Server.MapPath(Val);

            exp.AddExcelObject(strPath,excelFileHtml, FileExtn);

            String fpage = "<script language=JavaScript>window.open('" + Val + "','" + "Distributor Octroi Reimb Summary" + "','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered only once per request under the key "clientScript".
            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", fpage);
            }
        }
        catch (OdbcException eu)
        {
            // Only OdbcException is caught here; any other exception goes to the caller.
            exp.WriteToLog("btnExcel_Click()", eu.ToString());
        }
    }

}
