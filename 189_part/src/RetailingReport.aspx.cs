/*
 * Retailing report page over ODBC. Every load reads the user's AreaId. The first load also sets
 * both date boxes to today and fills the distributor list limited to the user's mapped areas, the
 * segment and licence-type lists from SUBGROUPMASTER, and the UOM list. Generate turns the
 * selections into seven positional parameters for prRetailingReport. It caches the result in
 * Session["ds"], renders it as a table into Label1 and reveals the Excel button. Database errors
 * go to exp.WriteToLog instead of the user.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class RetailingReport : System.Web.UI.Page
{
    private Export exp = new Export();
    private GenClass objGen = new GenClass();
    /// <summary>
    /// One connection is shared by the handlers, and each one closes it if open before reopening
    /// it.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
    DataSet ds = new DataSet();
    OdbcCommand cm;
    string strLoginId;
    string connectionString;
    string strAreaId;
    string abc = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        // Hidden on every load and shown again only when btnGenerate_Click succeeds in the same
        // request.
        btnExcel.Visible = false;
        try
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();

            OdbcCommand cmd = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            cmd.Parameters.AddWithValue("@id", strLoginId ?? "");
            // The as cast yields null when the scalar is not a string, such as DBNull or a number.
            strAreaId = cmd.ExecuteScalar() as string;

            conn.Close();
            if (!IsPostBack)
            {
                txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");

                // Lists distributors whose area's AreaParentId contains one of the user's mapped
                // area ids as a substring. Inactive ones get " (CLOSED)" appended, and single
                // quotes in the login id are doubled.
                string qrydistributor = "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as ContactPerson FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR";
                cmbDistributor.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], qrydistributor, "DISTRIBUTOR");
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                // The placeholder is inserted after binding and its value equals its text, which
                // btnGenerate_Click compares against.
                cmbDistributor.Items.Insert(0, "Select Distributor");

                string qrysegment = "select Id, Name from dbo.SUBGROUPMASTER where GroupId = 'DIVISION' order by Name";
                cmbSegment.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], qrysegment, "SEGMENT");
                cmbSegment.DataTextField = "Name";
                cmbSegment.DataValueField = "Id";
                cmbSegment.DataBind();
                cmbSegment.Items.Insert(0, "Select Segment");

                string qrylictype = "select Id, Name from dbo.SUBGROUPMASTER where GroupId = 'LICENCETYPE' order by Name";
                cmbLicType.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], qrylictype, "LICTYPE");
                cmbLicType.DataTextField = "Name";
                cmbLicType.DataValueField = "Id";
                cmbLicType.DataBind();
                cmbLicType.Items.Insert(0, "Select Licence Type");

                string selstrRptUOM = "select ID,UOMDescription from UOMMaster";
                DataSet dsRptUOM = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", selstrRptUOM);
                if (dsRptUOM.Tables.Count > 0)
                {
                    cmbRptUOM.DataSource = dsRptUOM;
                    cmbRptUOM.DataTextField = "UOMDescription";
                    cmbRptUOM.DataValueField = "ID";
                    cmbRptUOM.DataBind();
                    // Adds a "ReportingUnit" entry with value "0" and selects it as the default
                    // unit.
                    cmbRptUOM.Items.Add(new ListItem("ReportingUnit", "0"));
                    cmbRptUOM.SelectedValue = "0";
                }
            }
        }
        catch (Exception e1)
        {
            exp.WriteToLog("RetailingReport.aspx.cs:In Page_Load ", e1.ToString());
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
    /// Despite its name, TableName carries the full SQL text, and DsData names the table inside the
    /// returned DataSet. On an ODBC error the error is logged and the DataSet comes back without
    /// that table.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName, string DsData)
    {
        // These session keys record how far the method got before a failure.
        Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        DataSet dataSetObject = new DataSet();

        OdbcConnection objCon = new OdbcConnection(connectionString);
        try
        {
            objCon.Open();
            string SqlCmd = TableName;
            OdbcDataAdapter dataAdapterObject = new OdbcDataAdapter(SqlCmd, objCon);
            // A CommandTimeout of 0 means the query waits with no time limit.
            dataAdapterObject.SelectCommand.CommandTimeout = 0;
            dataAdapterObject.Fill(dataSetObject, DsData);
            Session["ErrorPosition"] = "After da.Fill()";
            objCon.Close();
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("RetailingReport.aspx.cs:In FillDropDown() Function", oe.ToString());
        }
        finally
        {
            if (objCon.State == ConnectionState.Open)
            {
                objCon.Close();
            }
        }
        return dataSetObject;
    }

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            string distid = "";
            // Each placeholder selection becomes an empty string before being passed to the
            // procedure.
            if (cmbDistributor.SelectedValue.ToString() == "Select Distributor")
            {
                distid = "";
            }
            else
            {
                distid = cmbDistributor.SelectedValue.ToString();
            }
            string segid = "";
            if (cmbSegment.SelectedValue.ToString() == "Select Segment")
            {
                segid = "";
            }
            else
            {
                segid = cmbSegment.SelectedValue.ToString();
            }
            string liccid = "";
            if (cmbLicType.SelectedValue.ToString() == "Select Licence Type")
            {
                liccid = "";
            }
            else
            {
                liccid = cmbLicType.SelectedValue.ToString();
            }
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            ds = new DataSet();
            // Parameters bind to the ? markers by position, so the order of the AddWithValue calls
            // must match the procedure's order.
            OdbcDataAdapter da = new OdbcDataAdapter("EXEC prRetailingReport ?,?,?,?,?,?,?", conn);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@DistributorId", distid);
            da.SelectCommand.Parameters.AddWithValue("@SegmentId", segid);
            da.SelectCommand.Parameters.AddWithValue("@LicenceTypeId", liccid);
            da.SelectCommand.Parameters.AddWithValue("@RptUOM", cmbRptUOM.SelectedValue.ToString());
            // The dates are passed as the raw text in the boxes, formatted as dd-MMM-yyyy on first
            // load.
            da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
            da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prRetailingReport";
            da.Fill(ds);

            Session["ds"] = ds;
            // The table title uses Session["CompName"] rather than the app setting.
            abc = exp.Export_Master_Excel((string)Session["CompName"], "Retailing Report", "", "", "", ds, true, true);
            Label1.Text = abc;
 
            btnExcel.Visible = true;
        }
        catch (OdbcException oe)
        {
            exp.WriteToLog("RetailingReport.aspx.cs:In btnGenerate ", oe.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
}
