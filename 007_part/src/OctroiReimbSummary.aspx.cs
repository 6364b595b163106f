/*
 * Produces an octroi reimbursement summary filtered by distributor, brand, octroi zone, area and
 * date range, and exports it to a spreadsheet file. Page_Load looks up the user's area on every
 * request and, on first load, fills the three dropdowns through FillDropDown, each with a leading
 * placeholder item. btnGenerate_Click runs prOctroiReimbSummary, keeps the resulting DataSet in
 * the ds session entry and shows it as HTML. btnExcel_Click rebuilds that HTML from the stored
 * DataSet with the chosen criteria and writes it to a file, so it depends on an earlier generate
 * in the same session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;



public class OctroiReimbSummary : System.Web.UI.Page
{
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
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected Label Label2;
    protected TextBox txtToDate;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected TextBox txtAreaID;
    protected Button btnGenerate;
    protected Button btnExcel;
    protected Label Label1;
    protected HtmlForm Form1;

    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// One connection is shared by Page_Load and btnGenerate_Click; each closes it if open, opens
    /// it, and closes it again in finally.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    OdbcCommand cm;
    DataSet ds = new DataSet();
    String excelHtml = "";

    string strLoginId, connectionString;
    string strAreaId;
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];

        // Hidden on every request, so the export button shows only in the response of a successful
        // generate.
        btnExcel.Visible = false;
        try
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
            conn.Open();
            // The user's area is read from UserMaster on every request and becomes the default
            // area when txtAreaID is empty.
            OdbcCommand cmdArea = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            cmdArea.Parameters.AddWithValue("@id", strLoginId ?? "");
            strAreaId = (string)cmdArea.ExecuteScalar();
            conn.Close();

            if (!IsPostBack)
            {
                txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                lblBrand.Text = objGen.getLabelName("BRAND");
                lblOZ.Text = objGen.getLabelName("OCTROIZONE");

                // Distributors are limited to areas whose AreaParentId text contains one of the
                // user's mapped area ids; inactive ones show (CLOSED) after the trimmed name.
                string TableName = "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as ContactPerson FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (strLoginId ?? "").Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR";
                cmbDistributor.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], TableName, "DISTRIBUTOR");
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                // The placeholder is 'Select ' plus the label minus its last two characters, so a
                // label 'Brand :' gives 'Select Brand'. Because it is inserted as a plain string,
                // the item's value equals its text, which is how btnGenerate_Click recognises it.
                cmbDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

                string strSql = string.Empty;
                // Session ItemClassificationCriteria, when present, becomes the WHERE clause text,
                // with its double quotes turned into single quotes.
                if (Convert.ToString(Session["ItemClassificationCriteria"]) == "")
                    strSql = "SELECT DISTINCT BRANDID, BRAND FROM PITEM order by BRAND";
                else
                    strSql = "SELECT DISTINCT BRANDID, BRAND FROM PITEM WHERE " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + " order by BRAND";
                cmbBrand.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], strSql, "BRAND");
                cmbBrand.DataTextField = "BRAND";
                cmbBrand.DataValueField = "BRANDID";
                cmbBrand.DataBind();
                cmbBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

                // Zones are those of the customers returned by fnGetCustomersOnly for the login
                // id.
                String strSql1 = "select distinct octroizoneid as Id,octroizone as Name FROM pcustomer,(select customerid as CustId from fnGetCustomersOnly('" + ((string)Session["LoginId"] ?? "").Replace("'", "''") + "')) as Customers where customerId = CustId order by Name";
                cmbOZ.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], strSql1, "OCTROIZONE");
                cmbOZ.DataTextField = "Name";
                cmbOZ.DataValueField = "Id";
                cmbOZ.DataBind();
                cmbOZ.Items.Insert(0, "Select " + lblOZ.Text.Substring(0, lblOZ.Text.Length - 2));
            }
        }
        catch (Exception f)
        {
            exp.WriteToLog("OctroiReimbSummary.aspx.cs :Page_Load ", f.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }



    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string strDistributor;
        string strBrand;
        string strOZ;
        string strAreaID = txtAreaID.Text;
        string strSelDevision = string.Empty;
        try
        {
            string strarea;
            // A typed-in area id overrides the user's own area looked up in Page_Load.
            if (strAreaID != "")
                strarea = strAreaID;
            else
                strarea = strAreaId;



            // A dropdown still on its placeholder sends an empty string to the procedure instead
            // of an id.
            if (cmbDistributor.SelectedValue.ToString() == "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                strDistributor = "";
            else
                strDistributor = cmbDistributor.SelectedValue.ToString();

            if (cmbBrand.SelectedValue.ToString() == "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2))
                strBrand = "";
            else
                strBrand = cmbBrand.SelectedValue.ToString();

            if (cmbOZ.SelectedValue.ToString() == "Select " + lblOZ.Text.Substring(0, lblOZ.Text.Length - 2))
                strOZ = "";
            else
                strOZ = cmbOZ.SelectedValue.ToString();

            if (Convert.ToString(Session["SelDevision"]) == "")
                strSelDevision = string.Empty;
            else
                strSelDevision = Session["SelDevision"].ToString();
            if (conn.State == ConnectionState.Open)
                conn.Close();
            conn.Open();
            ds = new DataSet();
            // The eight ? markers are bound by position, so the Add calls must stay in this order.
            // A CommandTimeout of 0 lets the procedure run without a time limit.
            OdbcDataAdapter da = new OdbcDataAdapter("EXEC prOctroiReimbSummary ?,?,?,?,?,?,?,?", conn);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Distributor", strDistributor);
            da.SelectCommand.Parameters.AddWithValue("@Area", strarea ?? "");
            da.SelectCommand.Parameters.AddWithValue("@Brand", strBrand);
            da.SelectCommand.Parameters.AddWithValue("@OctroiZone", strOZ);
            da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
            da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
            da.SelectCommand.Parameters.AddWithValue("@SelDevision", strSelDevision);
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prOctroiReimbSummary";

            da.Fill(ds);
            // Stored for btnExcel_Click, which exports this DataSet instead of querying again. The
            // file therefore matches the last generated result even if the filters have changed
            // since.
            Session["ds"] = ds;
            excelHtml = exp.Export_OctroiReport_Excel((string)Session["CompName"], "Octroi Reimbursement Summary", "", "", "", ds, true, true, 2);
            Label1.Text = excelHtml;

            btnExcel.Visible = true;
        }
        catch (Exception f)
        {
            exp.WriteToLog("OctroiReimbSummary.aspx.cs :btnGenerate ", f.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Runs the SQL text passed as TableName and fills the result into a table named DsData. On an
    /// ODBC error it logs and returns whatever the DataSet holds. The dropdowns bind to the
    /// returned DataSet, which supplies its first table.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName, string DsData)
    {
        Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        DataSet ds = new DataSet();
        OdbcConnection objConn = new OdbcConnection(connectionString);
        try
        {
            objConn.Open();

            OdbcDataAdapter da = new OdbcDataAdapter(TableName, objConn);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, DsData);
            Session["ErrorPosition"] = "After da.Fill()";
            objConn.Close();
        }

        catch (OdbcException Ex)
        {
            exp.WriteToLog("OctroiReimbSummary.aspx.cs:In FillDropDown() Function", Ex.ToString());
        }
        finally
        {
            if (objConn.State == ConnectionState.Open)
                objConn.Close();
        }
        return ds;
    }

    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        // The area tree page gets the user's area id and the URL-encoded typed area id; the whole
        // URL is JavaScript-encoded before it goes inside the script string.
        string lurl = "ViewAreaTreeImage.aspx?parentName=DistributorMaster&Id=" + Session["UserAreaID"].ToString() + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
        String strjscr = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(lurl) + "';mywin.focus();</script>";
        // Response.Write puts the script ahead of the page markup, so the popup opens as the
        // response loads.
        Response.Write(strjscr);

    }

    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string fileName = string.Empty;
        string newLocation = string.Empty;
        string lblValue = string.Empty;

        Session["ErrorLocation"] = "Error in OctroiReimbSummary.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before btnExcel_Click()";


        try
        {
            // The session's extension, lower-cased, sets both the file suffix and the format
            // passed to AddExcelObject.
            lblValue = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // Excel  

            fileName = Session["UserName"] + "_OctroiReimbSummary_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + lblValue;
            string Desc = "";
            string AreaCrit = "";
            string Date = "";
            Date = "Date : From " + txtFromDate.Text + " To " + txtToDate.Text;
            if (txtAreaName.Text != "")
                AreaCrit = "Area : " + txtAreaName.Text;

            // Desc joins the chosen item texts with no separator and skips any dropdown left on
            // its placeholder.
            if (cmbDistributor.SelectedValue.ToString() != "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                Desc = cmbDistributor.SelectedItem.ToString();
            if (cmbBrand.SelectedValue.ToString() != "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2))
                Desc += cmbBrand.SelectedItem.ToString();
            if (cmbOZ.SelectedValue.ToString() != "Select " + lblOZ.Text.Substring(0, lblOZ.Text.Length - 2))
                Desc += cmbOZ.SelectedItem.ToString();

            string strCurrent = string.Empty;
            // Uses the DataSet saved by the last generate; the area, date and Desc lines are
            // passed as the criteria heading.
            strCurrent = exp.Export_OctroiReport_Excel((string)Session["CompName"], "Octroi Reimb Summary", AreaCrit, Date, Desc, (DataSet)Session["ds"], true, true, 2);

            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // The file goes under the page's folder, so the popup can open it by the relative file
            // name.
            newLocation = Server.MapPath(fileName);
            exp.AddExcelObject(newLocation, strCurrent, lblValue);

            String strTemp1 = "<script language=JavaScript>window.open('" + fileName + "', 'Octroi Reimb Summary','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strTemp1);
            }
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("OctroiReimbSummary.aspx.cs :btnExcel_Click()", Ex.ToString());
        }
    }
}
