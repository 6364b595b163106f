/*
 * Builds the distributor product contribution report. The first load fills the year list from the
 * earliest pdate year up to the current year, and fills the branch list from the branches of the
 * signed-in user's child users; picking a branch then fills the distributor check list. Generate
 * runs prDistributorProductContributionReport with the selected distributors, month and year,
 * binds the result to the grid and keeps the data set and a criteria line in session for the
 * navigators and the spreadsheet export. A DisplayRecent query value replays a saved run:
 * Page_Load loads its stored parameters into fields, calls btnGenerate_Click directly, then clears
 * them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;
using System.Web.UI;


using AjaxControlToolkit;

public partial class _DistributorProductContributionReport : System.Web.UI.Page
{
	//Db Declaration
    string strConn;
    OdbcConnection con;
    OdbcCommand cmd;
    OdbcDataReader dr;
    OdbcDataAdapter adpt;
    //Class object creation
    Export exp = new Export();
    GenClass objGen = new  GenClass();
    //Declarations
    DataSet ds;
    DataSet oDS = new DataSet();
    string abc;
    string Id = "";
    ArrayList headers = new ArrayList();
	string Query;
	int Colno,s,rowNo,currRow;
	
	int Oldds;
	int PageCount;
    /// <summary>
    /// Non-empty only while a saved report is being replayed; btnGenerate_Click then skips the
    /// input checks and uses these values instead of the controls.
    /// </summary>
    string RecentReportParameter = "";
    string strDistListId = "";

    protected void Page_Load(object sender, EventArgs e)
    {
        strConn = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
        con = new OdbcConnection(strConn);

        chkAllDistributor.Attributes["onclick"] = "checkDist();";
		lblErrorMsg.Text="";
		if (!this.Page.IsPostBack)
        {
            lblBranch.Text = objGen.getLabelName("BRANCH");
            lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
            // Drops the last two characters of the label text, so a label of "Dealers:" gives "All
            // Dealer". A label shorter than two characters makes Substring throw.
            chkAllDistributor.Text = "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2);
            navigatorSetting(false);
			try
			{
				con.Open();
				cmd = new OdbcCommand();
				cmd.Connection=con;
				cmd.CommandText = "Select min(date) from pdate";
				// If pdate has no rows, ExecuteScalar returns DBNull and this cast throws. The
				// catch below logs it and leaves both lists unfilled.
				DateTime startDate = (DateTime) cmd.ExecuteScalar();
				int startyear = startDate.Year;
				int endyear = DateTime.Now.Year;
				// The prompt sits at index 0, which is why btnGenerate_Click treats SelectedIndex
				// <= 0 as no selection.
				ddlYear.Items.Add("Select Year");				
				// Newest year first, counting down to the earliest year found in pdate.
				for(int i = endyear; i >= startyear; i--)
				{
					ddlYear.Items.Add(Convert.ToString(i));
				}
				ListItem li;
				ddlBranch.Items.Add("Select Branch");
				cmd.CommandText = "select distinct Branchid,subgroupmaster.name from usermaster,subgroupmaster where usermaster.id in (select usercode from fngetuserchildren(?)) and groupid = 'Branch' and usermaster.Branchid = subgroupmaster.id";
				// ODBC binds ? markers by position, so only the order of added parameters matters,
				// not the name.
				cmd.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
				dr =  cmd.ExecuteReader();
				while(dr.Read())
				{
					li = new ListItem();
					li.Value = dr[0].ToString();
					li.Text = dr[1].ToString();
					ddlBranch.Items.Add(li);
				}
				Colno = 0;
				rowNo = 0;		
                //-----------RecentReport Start-----------//
                if (Request.QueryString["DisplayRecent"] != null)
                {
                    if (Request.QueryString["DisplayRecent"].ToString() != "")
                    {

                        // The recent-report key is the text after the last underscore of
                        // DisplayRecent, e.g. "x_17" gives "17".
                        OdbcDataReader objRecentReportData = objGen.SearchRecentRecord(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                        while (objRecentReportData.Read())
                        {
                            lblRecentCriteria.Text = objRecentReportData["criteria"].ToString();
                            RecentReportParameter = objRecentReportData["parameter"].ToString();
                            // The stored parameter has the shape "month,year_'d1','d2'," built at
                            // DisplayRep below. The part after the last underscore becomes the
                            // distributor list, and "month,year" stays in RecentReportParameter.
                            // If several rows come back, the last one wins.
                            strDistListId = RecentReportParameter.Substring(RecentReportParameter.LastIndexOf('_') + 1);
                            RecentReportParameter = RecentReportParameter.Substring(0, RecentReportParameter.LastIndexOf('_'));
                        }
                        // Runs while RecentReportParameter is set, so the year, month and branch
                        // checks in the handler are bypassed.
                        btnGenerate_Click(sender, e);

                    }                   
                    // Cleared so later handlers in the same request see a normal, non-replay
                    // state.
                    RecentReportParameter = "";
                }
                //-------------RecentReport END-------------//
            }//try ends here
			catch(Exception ex)
			{
				exp.WriteToLog("DistributorProductContributionReport: Page_Load()",ex.ToString());
			}
			finally
			{
				// Closes in finally so a failed query or replay does not leave the connection
				// open.
				if(con.State == ConnectionState.Open)
				{
					con.Close();
				}
			}
        }
    }

    protected void ddlBranch_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlBranch.SelectedIndex != 0)
        {
            // The branch value is embedded in the text with apostrophes doubled to keep the SQL
            // string literal intact.
            Query = "select DistributorId,Distributor from Pdistributor where branchid = '" + ddlBranch.SelectedValue.ToString().Replace("'", "''") + "'" + " order by Distributor";
            chkDistributor.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            chkDistributor.DataTextField = "Distributor";
            chkDistributor.DataValueField = "DistributorId";
            chkDistributor.DataBind();
            chkAllDistributor.Visible = true;
            lblDistributor.Visible = true;
        }
    }
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string DisplayRep="";
        string DisplayRepForRecent = "";
        // The checks apply only to a normal run; a replay has no dropdown selections to test.
        if (RecentReportParameter == "" && ddlYear.SelectedIndex  <= 0)
        {
            lblErrorMsg.Text = "Please select YEAR";
            return;
        }
        else if (RecentReportParameter == "" && ddlMonth.SelectedIndex  <= 0)
        {
            lblErrorMsg.Text = "Please select Month";
            return;
        }
        else if (RecentReportParameter == "" && ddlBranch.SelectedIndex  <= 0)
        {
            lblErrorMsg.Text = "Please select Branch";
            return;
        }
        else
        {   
            string distName="";
            string strDist = "";
            // Builds a quoted, comma-terminated list: checking d1 and d2 gives "'d1','d2',", and
            // the names go to distName the same way.
            for (int i = 0; i < chkDistributor.Items.Count; i++)
            {
                if (chkDistributor.Items[i].Selected)
                {
                    strDist += "'"+ chkDistributor.Items[i].Value + "'" + ",";
                    distName += chkDistributor.Items[i].Text + ","; 
                }
            }
            
            if(strDist != "" || RecentReportParameter != "")
            {
                strConn  = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
		        con = new OdbcConnection(strConn);

                string DistSelecteditem = "";
                ArrayList reportParamValues = new ArrayList();
                if (RecentReportParameter != "")
                {
                    // Replay path. Parameter order is the distributor list first, then each value
                    // of "month,year". Splitting gives two values, so placeholders becomes "?,?,"
                    // and the final "?" makes three markers for three values.
                    string placeholders = "";
                    reportParamValues.Add(strDistListId);
                    foreach (string recentValue in RecentReportParameter.Split(','))
                    {
                        placeholders += "?,";
                        reportParamValues.Add(recentValue.Trim());
                    }
                    DistSelecteditem = "SET QUOTED_IDENTIFIER OFF EXEC [prDistributorProductContributionReport] " + placeholders + "?";
                }
                else
                {
                    lblRecentCriteria.Text = "";
                    // This string is what InsertRecentReport stores and what a later replay splits
                    // at its last underscore.
                    DisplayRep = ddlMonth.SelectedValue + "," + ddlYear.SelectedValue + "_" + strDist;
                    DisplayRepForRecent = "DISTRIBUTOR:" + distName + ", MONTH:" + ddlMonth.SelectedItem.ToString() + ", YEAR:" + ddlYear.SelectedItem.ToString();

                    // Removes the trailing comma, so "'d1','d2'," becomes "'d1','d2'" before it is
                    // passed as one parameter.
                    strDist = strDist.Substring(0, strDist.Length - 1);
                    Session["ProcedureName"] = "VW_DIST_LINK_CUSTOMER";
                    // Session SubMenu must be set; ToString on a missing value throws, and nothing
                    // in this handler catches it.
                    string SubMenu = Session["SubMenu"].ToString();

                    objGen.InsertRecentReport(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString(), ((string)Session["UserId"]), DateTime.Now.ToString(), objGen.getPageHeading(Path.GetFileName(Request.Path), 0), 0.ToString(), ((string)Session["ProcedureName"] + "_" + SubMenu), DisplayRep, DisplayRepForRecent, "");

                    // Same procedure and the same parameter order as the replay: distributor list,
                    // month, year.
                    DistSelecteditem = "SET QUOTED_IDENTIFIER OFF EXEC [prDistributorProductContributionReport] ?,?,?";
                    reportParamValues.Add(strDist);
                    reportParamValues.Add(ddlMonth.SelectedValue);
                    reportParamValues.Add(ddlYear.SelectedValue);
                }
		        adpt = new OdbcDataAdapter(DistSelecteditem, con);					
                for (int p = 0; p < reportParamValues.Count; p++)
                {
                    // Names are generated only to make each parameter distinct; the ? markers are
                    // filled by position.
                    adpt.SelectCommand.Parameters.AddWithValue("@p" + p, reportParamValues[p]);
                }
                
                ds = new DataSet();
                // A timeout of 0 lets the procedure run without a time limit.
                adpt.SelectCommand.CommandTimeout = 0;
		        adpt.Fill(ds);
		        dgReportGrid.DataSource = ds;
		        dgReportGrid.DataBind();
		        // The navigators rebind from this copy and the export reads it, so neither queries
		        // the database again.
		        Session["ds"] = dgReportGrid.DataSource;
                // Built from the dropdown texts and used as the criteria line of the spreadsheet
                // export.
                Session["rptCriteria"] = "Branch : " + ddlBranch.SelectedItem.Text +" Month : " + ddlMonth.SelectedItem.Text + " Year : " + ddlYear.SelectedItem.Text;
                btnExcel.Enabled = true;
            }
		    else
		    {
			    lblErrorMsg.Text="Please select atleast one Distributor";	
		    }
		
       }      
    }
    
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string strAttachment = string.Empty;
        string strpath = string.Empty;
        string fileExtension = string.Empty;
        
        Session["ErrorLocation"] = "Error in DistributorProductContributionReport.aspx.cs :Error in Exporting to Excel on btnExcel_Click";
        Session["ErrorPosition"] = "Before calling btnExcel_Click()";
        try
        {
            //For Excel File
            fileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // The file name combines user name, report name and a yyyyMMMddhhmmss stamp with a
            // 12-hour clock, plus the extension kept in session.
            strAttachment = Session["UserName"] + "_DistributorProductDistributionReport_" + Convert.ToString((DateTime.Parse(DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + fileExtension;
            string strexport = String.Empty;
            strexport = exp.Export_Master_Excel((string)Session["CompName"], "Distributor Product Distribution Report", "", "", (string)Session["rptCriteria"], (DataSet)Session["ds"], true, true);
           
            Session["ErrorPosition"] = "After calling btnExcel_Click()";

            // The file is written beside this page, so the relative name in the script below opens
            // it.
            strpath = Server.MapPath(strAttachment);
            exp.AddExcelObject(strpath, strexport, fileExtension);

            // To Open the Excel File
            string script = "<script language=JavaScript>window.open('" + strAttachment + "','Distributor Product Distribution Report','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Registering under a fixed key means only one open-window script is emitted per
            // response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
        }
        catch (OdbcException objExp)
        {
            exp.WriteToLog("btnExcel_Click()", objExp.ToString());
        }
    }
    
    #region Data Grid Paging, Sorting,FILTERING,SUMMING

    //Bind to Grid
    private void BindGrid()
    {
        // Rebinds from the session copy; the grid holds no data between requests.
        dgReportGrid.DataSource = (DataSet)Session["ds"];
        dgReportGrid.DataBind();
    }

    private void navigatorSetting(bool bVal)   //function to hide items in data grid
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    private void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // All three navigator handlers do the same work: set the page, rebind and store paging
        // state. Pages is the page count times the rows on the current page, e.g. 5 pages with 20
        // rows gives 100, but on a last page of 7 rows it gives 35.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["DistMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    private void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["DistMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    private void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["DistMasterPgIndex"] = dgReportGrid.CurrentPageIndex;
        Session["DistMasterPgCount"] = dgReportGrid.PageCount;
        Session["OldDataSet"] = dgReportGrid.Items.Count;
        PageCount = Convert.ToInt32(Session["DistMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    protected void dgReportGrid_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
       
    }
    #region Web Form Designer generated code
    /// <summary>
    /// Handlers are attached before base.OnInit so they exist when the control events fire.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }
		
    /// <summary>
    /// Hooks the three navigator commands to their handlers.
    /// </summary>
    private void InitializeComponent()
    {    
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
       
    }
    #endregion

    #endregion

   
}
