/*
 * Report page listing customer links for the distributors the user selects. Page_Load opens a
 * shared ODBC connection on every request; on first load it lists active distributors in the
 * user's mapped areas, and if DisplayRecent is given it loads a saved run and calls btnGo_Click
 * straight away. btnGo_Click builds a parameterised IN query over the chosen or saved IDs, binds
 * the result, and keeps the DataSet in session. btnExcel_Click exports that session copy, and the
 * three navigator handlers page the grid from it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Microsoft.Win32;
using System.Data.OleDb;
using System.Data.Odbc;
using Smile.net;
using System.IO;


public partial class DistributorCustomerLinkReport : System.Web.UI.Page
{
    private GenClass cmGen = new GenClass();
    private DataSet ds = new DataSet();
    private Export exp = new Export();
    private string strLoginId;
    private string strConn;
    /// <summary>
    /// Saved list of quoted IDs, non-empty only while Page_Load replays a recent report; it makes
    /// btnGo_Click use the saved IDs instead of the checkboxes.
    /// </summary>
    private string RecentReportParameter = "";
    SqlConnection sqlCon;
    /// <summary>
    /// Opened in Page_Load on each request, used by CreateLinkAdapter, and closed in btnGo_Click's
    /// finally.
    /// </summary>
    OdbcConnection conn;
    /// <summary>
    /// Scratch copies of session values, used only by the navigator handlers.
    /// </summary>
    int Oldds;
    int PageCount;

    protected void Page_Load(object sender, EventArgs e)
    {
        sqlCon = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        conn.Open();

        strLoginId = ((string)Session["LoginId"]);
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];

        // Client-side select-all: the header checkbox sets every row checkbox in grdDistributor.
        chkAllDistributor.Attributes["onclick"] = "checkAllBoxes(grdDistributor,'chkAllDistributor','chkboxDistributor');";


        if (!(Page.IsPostBack))
        {
            navigatorSetting(false);

            DataSet UDsET = new DataSet();
            // A distributor is listed when its area's AreaParentId contains, as a substring, any
            // area ID mapped to the user; the single ? takes the login ID.
            string sqlDistributors = "select Distributorid, Distributor from pdistributor where areaid in ( select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = ? ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%') and IsActive=1";

            OdbcDataAdapter UDA = new OdbcDataAdapter(sqlDistributors, conn);
            // A CommandTimeout of 0 means the query waits with no time limit.
            UDA.SelectCommand.CommandTimeout = 0;
            UDA.SelectCommand.Parameters.AddWithValue("@UserId", (string)Session["LoginId"] ?? "");
            UDA.Fill(UDsET);
            grdDistributor.DataSource = UDsET;
            grdDistributor.DataBind();

            if (Request.QueryString["DisplayRecent"] != null)
            {
                if (Request.QueryString["DisplayRecent"].ToString() != "")
                {
                    // The key is the text after the last underscore, so "X_Y_42" gives "42"; if
                    // several rows come back, the last one's criteria and parameter are kept.
                    OdbcDataReader OdbcReader = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    while (OdbcReader.Read())
                    {
                        lblRecentCriteria.Text = OdbcReader["criteria"].ToString();
                        RecentReportParameter = OdbcReader["parameter"].ToString();
                    }
                    // Runs before RecentReportParameter is reset below, so btnGo_Click sees the
                    // saved IDs.
                    btnGo_Click(sender, e);
                }
                RecentReportParameter = "";
            }
        } // IsPostBack
    }
    protected void btnGo_Click(object sender, System.EventArgs e)
    {
        try
        {
            string strRange = "";
            string txtRange = "";
            string inParam1 = "";
            string strCriteria1 = "";
            List<string> distributorIds = new List<string>();


            // For codes A and B checked, strRange becomes "'A','B'," with quotes doubled inside
            // codes, distributorIds gets the raw A and B, and txtRange collects the quoted
            // checkbox texts.
            foreach (GridViewRow gvw in grdDistributor.Rows)
            {
                CheckBox cbxChkbox = (CheckBox)gvw.FindControl("chkboxDistributor");
                TextBox lblCode = (TextBox)gvw.FindControl("txtDistributor");
                if (cbxChkbox.Checked == true)
                {
                    strRange = strRange + "'" + lblCode.Text.Replace("'", "''") + "',";
                    distributorIds.Add(lblCode.Text);
                    txtRange = txtRange + "'" + cbxChkbox.Text + "',";
                }
            }
            Session["strDistributor"] = strRange;
            Session["strDistributorNames"] = txtRange;

            OdbcDataAdapter da = new OdbcDataAdapter();
            if (RecentReportParameter != "")
            {
                // SplitValueList turns the saved quoted list back into raw IDs for the parameters.
                da = CreateLinkAdapter(SplitValueList(RecentReportParameter));
            }
            else
            {
                lblRecentCriteria.Text = "";

                // Drops the trailing comma; with no row checked, Substring(0, -1) throws and the
                // empty catch ends the click with the grid unchanged.
                inParam1 = strRange.Substring(0, strRange.Length - 1);
                strCriteria1 = txtRange.Substring(0, txtRange.Length - 1).Replace("'", string.Empty);


                Session["ProcedureName"] = "VW_DIST_LINK_CUSTOMER";
                string ProceureWithSubMenu = Session["SubMenu"].ToString();
                // Saves this run as a recent report, keyed by procedure name plus submenu;
                // inParam1 is the text SplitValueList later parses.
                cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(),
                               cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", Session["ProcedureName"] + "_" + ProceureWithSubMenu, inParam1, strCriteria1, "");

                da = CreateLinkAdapter(distributorIds);
            }

            da.SelectCommand.CommandTimeout = 0;

            // ds is a fresh field on each request, so the fill starts from an empty DataSet.
            da.Fill(ds);

            dgDistCustLink.DataSource = ds;
            dgDistCustLink.DataBind();
            // BindGrid and btnExcel_Click read this session copy on later postbacks.
            Session["ds"] = dgDistCustLink.DataSource;
            btnExcel.Enabled = true;
            navigatorSetting(true);
        }
        catch (System.Exception)
        {
        }
        finally
        {
            // Closes the connection that Page_Load opened on this request.
            if (conn.State == ConnectionState.Open)
            { conn.Close(); }
        }
    }

    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        string exportExcelFileName = string.Empty;
        string exportStoragePath = string.Empty;
        string excelFileExtension = string.Empty;
        string url = "";

        Session["ErrorLocation"] = "Error in DepletionVolumeCases.aspx.cs :btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click";

        try
        {

            excelFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The name is built from the user name, the report name, a yyyyMMMddhhmmss timestamp
            // with a month abbreviation, and the extension from session.
            exportExcelFileName = ((String)Session["UserName"] + "_DistributorCustomerLinkReport_" +
                Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + excelFileExtension);

            string strHeader2 = "Distributor Customer Link Report";
            string strFooter = string.Empty;

            // A replayed report gets no "For:" line; otherwise the line lists the selected names
            // with the trailing comma removed.
            if (lblRecentCriteria.Text != "")
            {
                strFooter = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strHeader2,
                                                  (string)Session["UserName"], "", "", (DataSet)Session["ds"], true, true);
            }
            else
                strFooter = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], strHeader2,
                              (string)Session["UserName"], "For: " + (Session["strDistributorNames"]).ToString().Substring(0, ((Session["strDistributorNames"]).ToString().Length) - 1), "", (DataSet)Session["ds"], true, true);



           

            Session["ErrorPosition"] = "After calling Button2_Click()";

            // The file is saved next to the page via MapPath and opened by its relative name.
            exportStoragePath = Server.MapPath(exportExcelFileName);
            exp.AddExcelObject(exportStoragePath, strFooter, excelFileExtension);
            url = exportExcelFileName;
            String strScript = "<script language=JavaScript>window.open('" + url + "','DistributorCustomerLinkReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";


            // Registered once per request under the key "clientScript".
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (OdbcException D1)
        {
            exp.WriteToLog("DistributorCustomerLinkReport.aspx.cs :btnExcel_Click()", D1.ToString());
        }
    }

    /// <summary>
    /// Creates one ? per ID and binds the IDs in the same order, because ODBC parameters are
    /// positional; three IDs give "in(?,?,?)".
    /// </summary>
    private OdbcDataAdapter CreateLinkAdapter(List<string> distributorIds)
    {
        string[] placeholders = new string[distributorIds.Count];
        for (int i = 0; i < placeholders.Length; i++)
        {
            placeholders[i] = "?";
        }
        OdbcCommand cmd = new OdbcCommand(@"
select * from [VW_DIST_LINK_CUSTOMER] 
where distributorid in(" + string.Join(",", placeholders) + @")
order by Alias,Name
", conn);
        for (int i = 0; i < distributorIds.Count; i++)
        {
            cmd.Parameters.AddWithValue("@DistributorId" + i, distributorIds[i] ?? "");
        }
        return new OdbcDataAdapter(cmd);
    }

    /// <summary>
    /// Parses a comma list of single-quoted values: a doubled quote inside quotes becomes one
    /// quote, and whitespace outside quotes is dropped, so "'A', 'O''B'" gives A and O'B; an empty
    /// string gives one empty entry.
    /// </summary>
    private static List<string> SplitValueList(string list)
    {
        List<string> values = new List<string>();
        StringBuilder current = new StringBuilder();
        bool inQuotes = false;
        for (int i = 0; i < list.Length; i++)
        {
            char c = list[i];
            if (inQuotes)
            {
                if (c == '\'')
                {
                    if (i + 1 < list.Length && list[i + 1] == '\'') { current.Append('\''); i++; }
                    else inQuotes = false;
                }
                else current.Append(c);
            }
            else if (c == '\'') inQuotes = true;
            else if (c == ',') { values.Add(current.ToString()); current.Length = 0; }
            else if (!char.IsWhiteSpace(c)) current.Append(c);
        }
        values.Add(current.ToString());
        return values;
    }

    /// <summary>
    /// Rebinds from the session copy, so paging needs no new query.
    /// </summary>
    private void BindGrid()
    {
        dgDistCustLink.DataSource = ((DataSet)Session["ds"]);
        dgDistCustLink.DataBind();
    }

    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Sets the page from CommandArgument, which must be a boxed int, rebinds, and stores the page
    /// index, page count, row count on the current page and their product; 5 pages with 20 rows on
    /// the current page store 100.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgDistCustLink.CurrentPageIndex = ((int)e.CommandArgument);
        BindGrid();

        Session["DistMasterPgIndex"] = dgDistCustLink.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistCustLink.PageCount;
        Session["OldDataSet"] = dgDistCustLink.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgDistCustLink.CurrentPageIndex = ((int)e.CommandArgument);
        BindGrid();

        Session["DistMasterPgIndex"] = dgDistCustLink.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistCustLink.PageCount;
        Session["OldDataSet"] = dgDistCustLink.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as dgLeftNav_Command.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgDistCustLink.CurrentPageIndex = ((int)e.CommandArgument);
        BindGrid();


        Session["DistMasterPgIndex"] = dgDistCustLink.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgDistCustLink.PageCount;
        Session["OldDataSet"] = dgDistCustLink.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }


    #region Web Form Designer generated code
    /// <summary>
    /// Only the three navigator Command events are subscribed through InitializeComponent.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);


    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.dgLeftNav.Command += new CommandEventHandler(dgLeftNav_Command);
        this.dgCenterNav.Command += new CommandEventHandler(dgCenterNav_Command);
        this.dgRightNav.Command += new CommandEventHandler(dgRightNav_Command);
    }

    #endregion
}
