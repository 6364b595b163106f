/*
 * Shows distributor sales details: the first load fills the distributor list with active
 * distributors in the user's mapped areas, btnImport runs prSalesDetails for the choice and binds
 * the grid, and the export button writes that same result to an .xls file and opens it in a new
 * window. Import must run before export, because the export reads the DataSet and the criteria
 * text that import stores in Session.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data;
using System.Configuration;
using System.IO;

public partial class SalesDetailsRemarksReport : System.Web.UI.Page
{
    GenClass dtGen = new GenClass();
    Export exp = new Export();
    DataTable dtErrorList = new DataTable();
    string strLoginId;
    string strQuery;
    OdbcConnection conn;
    /// <summary>
    /// Attached to Load by InitializeComponent during OnInit rather than by name.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        Session["ErrorLocation"] = "Error in ImportOneDistributor.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before binding of the ddlDistributor dropdownlist";
        try
        {
            conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            if (!Page.IsPostBack)
            {              
                lblDistributor.Text = "Select " + dtGen.getLabelName("DISTRIBUTOR");
                conn.Open();
                string strUserAreaID = (string)Session["UserAreaID"];                
                // A distributor qualifies when its area has a parent-list row whose AreaParentId
                // contains any of the user's mapped area ids as text, via LIKE '%' + id + '%'.
                strQuery = "SELECT DISTRIBUTORID as ID, DISTRIBUTOR as NAME FROM PDISTRIBUTOR WHERE AREAID IN " +
                            " (SELECT AREAID FROM AREAPARENTLIST,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea " +
                            " where AreaParentId like '%' + usermultiarea.UserAreaId + '%') AND ISACTIVE = 1 ORDER BY DISTRIBUTOR ";
                OdbcDataAdapter da = new OdbcDataAdapter(strQuery, conn);
                // A missing LoginId is sent as DBNull, which matches no user, so the list then
                // holds only its placeholder.
                da.SelectCommand.Parameters.AddWithValue("@UserId", Session["LoginId"] ?? DBNull.Value);
                DataSet ds = new DataSet();
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds, "DISTRIBUTORMASTER");
                conn.Close();
                ddlDistributor.DataSource = ds;
                ddlDistributor.DataTextField = "Name";
                ddlDistributor.DataValueField = "ID";
                ddlDistributor.DataBind();
                Session["ErrorPosition"] = "After binding of the ddlDistributor dropdownlist";
                // The placeholder is the label text with its last two characters removed, e.g.
                // "Select Dealer :" gives "Select Dealer"; btnImport_Click compares against the
                // same trimmed text.
                ddlDistributor.Items.Insert(0, lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString());
                ddlDistributor.Visible = true;
                lblDistributor.Visible = true;
            }
        }
        catch (OdbcException oErr)
        {
            // Only ODBC errors are logged here; the finally still closes the connection whatever
            // happens.
            exp.WriteToLog("SalesDetailsRemarksReport.aspx.cs:In Page_Load Function", oErr.ToString());

        }
        finally
        {
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
        }
    }
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }
    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
    /// <summary>
    /// Method for copying the rows of a table into the error list
    /// </summary>
    /// <param name="dtData">table whose rows are added</param>
    private void CopyToDatatable(DataTable dtData)
    {
        if (dtErrorList.Rows.Count == 0)
        {
            // The first table is adopted by reference; later tables are appended row by row
            // through ItemArray, so they need the same column layout.
            dtErrorList = dtData;
        }
        else
        {
            foreach (DataRow row in dtData.Rows)
            {
                dtErrorList.Rows.Add(row.ItemArray);
            }
        }
    }
    protected void btnImport_Click(object sender, EventArgs e)
    {
        try {
            DataTable dtData=new DataTable();
        string strSql = string.Empty;
        string strDistributorId = string.Empty;
        // With the placeholder chosen, the distributor id stays empty and DistMasterCriteria keeps
        // whatever an earlier run stored.
        if (ddlDistributor.SelectedValue.ToString() == lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2).ToString())
        {
            strSql = "exec prSalesDetails ?";
        }
        else
        {
            strSql = "exec prSalesDetails ?";
            strDistributorId = ddlDistributor.SelectedValue.ToString();
            Session["DistMasterCriteria"] = "Distributor : " + ddlDistributor.SelectedItem.ToString();
        }
        // conn is the unopened connection made in this request's Page_Load; Fill opens and closes
        // it itself.
        OdbcDataAdapter dAct = new OdbcDataAdapter(strSql, conn);
        dAct.SelectCommand.Parameters.AddWithValue("@DistributorId", strDistributorId);
        DataSet ds = new DataSet();
        dAct.SelectCommand.CommandTimeout = 0;
        dAct.Fill(ds);
        // Saved for btnExportToExcel_Click, which runs on a later postback.
        Session["ds"] = ds;
        dgRemarks.DataSource = ds;
        dgRemarks.DataBind();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDetailsRemarksReport.aspx.cs:In btnImport_Click Function", ex.ToString());
        }
    }
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string strContent = "";
        string strPath = string.Empty;
        string scriptstring = string.Empty;
        string strFilename = string.Empty;
       
         // The name joins the user name with a timestamp in 12-hour form (hh), and any file of the
         // same name is replaced.
         strFilename = (string)Session["UserName"] + "_SalesAdditionalDetails_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
         strPath = Server.MapPath(strFilename);
         if (File.Exists(strPath))
         {
             File.Delete(strPath);
         }
         StringWriter oStringWriter = new StringWriter();
         HtmlTextWriter oHtmlTextWriter = new HtmlTextWriter(oStringWriter);
         strContent = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], dtGen.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["DistMasterCriteria"], "", "", (DataSet)Session["ds"], true, true);
         StreamWriter sw = File.AppendText(strPath);           
         sw.WriteLine(strContent);
         sw.Close();
         // There is no try here, so a missing IsExcel session value throws out of the handler.
         Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
         if (IsExcel)
         {
             dtGen.SaveAsExcel(strPath);
         }
         // Opens the file by its relative name; the script is registered only once per page under
         // the "clientScript" key.
         scriptstring = "<script language=JavaScript>window.open('" + strFilename + "','SalesAdditionalDetails','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
         if (!ClientScript.IsStartupScriptRegistered("clientScript"))
         {
             ClientScript.RegisterStartupScript(this.GetType(), "clientScript", scriptstring);
         }
    }
}
