/*
 * Builds a retailing report from filter lists and a date range. Every request looks up the login's
 * AreaId, and the first load fills the distributor, segment, licence type and unit lists. Generate
 * runs prRetailingReport with the chosen filters and stores the DataSet in Session["ds"]. It then
 * shows Export_Master_Excel markup in Label1 and reveals btnExcel. The shared conn field is opened
 * for each step and closed again in a finally block.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

public partial class RetailingReport : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// One connection per page instance, reopened by Page_Load and btnGenerate_Click in turn.
    /// </summary>
    OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    DataSet ds = new DataSet();
    OdbcCommand cm;
    string strLoginId, connectionString, strAreaId;
    string excelHtml = "";

    #region PageLoad
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        // Hidden on every request, so it stays visible only after a Generate that succeeds in the
        // same request.
        btnExcel.Visible = false;
        try
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            OdbcCommand CmdArea = new OdbcCommand("select AreaId from UserMaster where id=?", conn);
            // ODBC binds "?" markers by position, so the parameter name has no effect. A null
            // login id is sent as "".
            CmdArea.Parameters.AddWithValue("@id", strLoginId ?? "");
            // ExecuteScalar gives null when no user row matches, and a DBNull AreaId is taken as
            // null too.
            strAreaId = CmdArea.ExecuteScalar() as string;
            conn.Close();
            if (!IsPostBack)
            {
                // Both dates default to today as dd-MMM-yyyy text, and that text goes to the
                // procedure unchanged.
                txtFromDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = DateTime.Now.ToString("dd-MMM-yyyy");
                // Lists distributors whose area appears among parent areas that LIKE-match one of
                // the login's mapped areas. Single quotes in the login id are doubled. Inactive
                // distributors get " (CLOSED)" added, and an isActive other than 0 or 1 gives a
                // null name.
                string spDist = "SELECT DISTRIBUTORID AS ID,CASE WHEN isActive = 1 then DISTRIBUTOR when isActive = 0 then RTRIM(DISTRIBUTOR) + ' (CLOSED)' end as ContactPerson FROM PDISTRIBUTOR WHERE AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + Convert.ToString(Session["LoginId"]).Replace("'", "''") + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ORDER BY DISTRIBUTOR";
                cmbDistributor.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], spDist, "DISTRIBUTOR");
                cmbDistributor.DataTextField = "ContactPerson";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                // The placeholder's value equals its text, and btnGenerate_Click turns that text
                // into "" to mean no filter.
                cmbDistributor.Items.Insert(0, "Select Distributor");
                //SegmentTypes
                string spSegment = "select Id, Name from dbo.SUBGROUPMASTER where GroupId = 'DIVISION' order by Name";
                cmbSegment.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], spSegment, "SEGMENT");
                cmbSegment.DataTextField = "Name";
                cmbSegment.DataValueField = "Id";
                cmbSegment.DataBind();
                cmbSegment.Items.Insert(0, "Select Segment");

                //LicenceType
                string spLicType = "select Id, Name from dbo.SUBGROUPMASTER where GroupId = 'LICENCETYPE' order by Name";
                cmbLicType.DataSource = FillDropDown(ConfigurationSettings.AppSettings["ConnectionString"], spLicType, "LICTYPE");
                cmbLicType.DataTextField = "Name";
                cmbLicType.DataValueField = "Id";
                cmbLicType.DataBind();
                cmbLicType.Items.Insert(0, "Select Licence Type");

                string strSQL = "select ID,UOMDescription from UOMMaster";
                DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", strSQL);
                if (ds.Tables.Count > 0)
                {
                    cmbRptUOM.DataSource = ds;
                    cmbRptUOM.DataTextField = "UOMDescription";
                    cmbRptUOM.DataValueField = "ID";
                    cmbRptUOM.DataBind();
                    // Added only when FillCombo returned a table. Value "0" is selected by
                    // default.
                    cmbRptUOM.Items.Add(new ListItem("ReportingUnit", "0"));
                    cmbRptUOM.SelectedValue = "0";
                }
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("RetailingReport.aspx.cs:In Page_Load ", ex.ToString());
        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    #endregion

    #region Populate Combos
    /// <summary>
    /// Runs the SQL text passed as TableName and fills it into a table named DsData. A
    /// CommandTimeout of 0 means no time limit. On OdbcException the error is logged and the
    /// DataSet is returned with whatever was filled, possibly no tables.
    /// </summary>
    public DataSet FillDropDown(string connectionString, string TableName, string DsData)
    {
        Session["ErrorLocation"] = "Error in AreaSequence.aspx.cs:In FillDropDown()";
        Session["ErrorPosition"] = "Before OdbcConnection";
        DataSet ds = new DataSet();
        OdbcConnection myConnection = new OdbcConnection(connectionString);
        try
        {
            myConnection.Open();
            OdbcDataAdapter da = new OdbcDataAdapter(TableName, myConnection);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds, DsData);
            Session["ErrorPosition"] = "After da.Fill()";
            myConnection.Close();
        }
        catch (OdbcException err)
        {
            exp.WriteToLog("RetailingReport.aspx.cs:In FillDropDown() Function", err.ToString());
        }
        finally
        {
            if (myConnection.State == ConnectionState.Open)
            {
                myConnection.Close();
            }
        }
        return ds;
    }
    #endregion

    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            string strDistId;
            // Each placeholder choice becomes "" for the procedure.
            if (cmbDistributor.SelectedValue.ToString() == "Select Distributor")
            {
                strDistId = "";
            }
            else
            {
                strDistId = cmbDistributor.SelectedValue.ToString();
            }

            string strSegment;
            if (cmbSegment.SelectedValue.ToString() == "Select Segment")
            {
                strSegment = "";
            }
            else
            {
                strSegment = cmbSegment.SelectedValue.ToString();
            }

            string strLicType;
            if (cmbLicType.SelectedValue.ToString() == "Select Licence Type")
            {
                strLicType = "";
            }
            else
            {
                strLicType = cmbLicType.SelectedValue.ToString();
            }

            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();

            ds = new DataSet();
            // The seven "?" markers are bound in the order the parameters are added below, so that
            // order has to match the procedure's parameter order.
            OdbcDataAdapter da = new OdbcDataAdapter("EXEC prRetailingReport ?,?,?,?,?,?,?", conn);
            da.SelectCommand.Parameters.AddWithValue("@LoginId", strLoginId ?? "");
            da.SelectCommand.Parameters.AddWithValue("@DistId", strDistId);
            da.SelectCommand.Parameters.AddWithValue("@Segment", strSegment);
            da.SelectCommand.Parameters.AddWithValue("@LicType", strLicType);
            // Value "0" is the "ReportingUnit" item added in Page_Load.
            da.SelectCommand.Parameters.AddWithValue("@UOM", cmbRptUOM.SelectedValue.ToString());
            da.SelectCommand.Parameters.AddWithValue("@FromDate", txtFromDate.Text);
            da.SelectCommand.Parameters.AddWithValue("@ToDate", txtToDate.Text);
            da.SelectCommand.CommandTimeout = 0;
            Session["ErrorPosition"] = "After EXEC prRetailingReport";
            da.Fill(ds);
            // Stored for later use by the export step. Label1 gets the same data as rendered
            // markup.
            Session["ds"] = ds;
            excelHtml = exp.Export_Master_Excel((string)Session["CompName"], "Retailing Report", "", "", "", ds, true, true);
            Label1.Text = excelHtml;
            btnExcel.Visible = true;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("RetailingReport.aspx.cs:In btnGenerate ", ex.ToString());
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
