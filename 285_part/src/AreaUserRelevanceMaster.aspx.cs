/*
 * Lets a user search area-user relevance records by region, state and part of a sales rep name,
 * show them in a paged grid, open a detail popup for a row, and export the result to a spreadsheet
 * file. On first load, Page_Load reads two level names from the settings tables, keeps them in
 * ViewState, and fills both drop-downs from AreaLevelMaster. The region-change and cancel handlers
 * read those names back to rebuild the state list. btnGo_Click stores the result DataSet in
 * Session["ds"] and a criteria text in Session["AreaUserRelevanceCriteria"]. The pager handlers
 * and btnExport_Click read those Session entries, so they depend on a search having run first.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Smile.net;
using Microsoft.VisualBasic;
using System.Data.Odbc;
using System.IO;
using System.Configuration;


public partial class AreaUserRelevanceMaster : System.Web.UI.Page
{
    /// <summary>
    /// Connection string taken from appSettings; every query on this page, including those run
    /// through genObj, uses it.
    /// </summary>
    string strCon = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
    string strRegionId = string.Empty;
    string strStateId = string.Empty;
    string strUserName = string.Empty;

    string strcommandText = string.Empty;
    /// <summary>
    /// These hold LevelName values that are used as column-name stems: a value X is queried as
    /// column XID for the ID and column X for the name. Page fields start empty on each request, so
    /// they are also copied into ViewState.
    /// </summary>
    String regionToGet = string.Empty;
    String districtToGet = string.Empty;

    /// <summary>
    /// Scratch values for the pager handlers, whose product is stored in Session["Pages"].
    /// </summary>
    private int PageCount;
    private int Oldds;

    private OdbcConnection connOdbc;
    private OdbcCommand cmdOdbc;
    GenClass genObj = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Reused for each drop-down fill; each fill replaces the previous DataSet.
    /// </summary>
    DataSet ds = new DataSet();


    protected void Page_Load(object sender, System.EventArgs e)
    {
        OdbcConnection odcn = new OdbcConnection(strCon);
        if (!IsPostBack)
        {
            // The pager controls stay hidden until a search returns enough rows.
            navigatorSetting(false);

            // Number of Records Displayed per Page

            int RowPerPage = Convert.ToInt32(Session["RowCount"]);
            // Session["RowCount"] sets the page size. A missing entry converts to 0 and, like any
            // value of zero or below, turns paging off; "20" gives 20 rows per page.
            if (RowPerPage > 0)
            {
                grdControl.AllowPaging = true;
                grdControl.PageSize = RowPerPage;
            }
            else
            {
                grdControl.AllowPaging = false;
            }

            // Two-step lookup: the Settings row with id 'AreaUserRelevanceRegion' supplies a
            // sequence number, and that number picks the LevelName from AreaLevelSequence.
            strcommandText = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceRegion')";
            regionToGet = genObj.ReturnScaler(strCon, strcommandText);
            // Stored because ddlRegion_SelectedIndexChanged and btnCancle_Click run on postbacks,
            // where the field is empty again.
            ViewState["regionToGet"] = regionToGet;

            strcommandText = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceState')";
            districtToGet = genObj.ReturnScaler(strCon, strcommandText);
            ViewState["districtToGet"] = districtToGet;
            
            try
            {
                string strDistrict = genObj.getLabelName("District");
                genObj.getLabelName("State");
                
                lblRegion.Text = "Region";
                lblState.Text = "State";

                // The level name is concatenated in as a column name, so it must name real
                // columns. For example, if regionToGet is "State", the query selects StateID as ID
                // and State as Name, ordered by State.
                strcommandText = "select distinct " + regionToGet + "ID as ID," + regionToGet + " as Name  from AreaLevelMaster order by " + regionToGet + " ";
                    
                ds = genObj.FillDictionary(strCon, strcommandText);
                ddlRegion.DataSource = ds;
                ddlRegion.DataValueField = "ID";
                ddlRegion.DataTextField = "Name";
                ddlRegion.DataBind();
                // The placeholder is inserted after DataBind so that binding does not remove it.
                // The handlers treat index 0 as "no region chosen".
                ddlRegion.Items.Insert(0, " Select Region");
                ddlRegion.SelectedIndex = 0;

                strcommandText = "select distinct " + districtToGet + "ID as ID," + districtToGet + " as Name from AreaLevelMaster order by " + districtToGet + " ";
                
                ds = genObj.FillDictionary(strCon, strcommandText);
                ddlState.DataSource = ds;
                ddlState.DataValueField = "ID";
                ddlState.DataTextField = "Name";
                ddlState.DataBind();
                ddlState.Items.Insert(0, " Select State ");
                ddlState.SelectedIndex = 0;
            }
            catch (OdbcException ex)
            {
                // On an ODBC failure the user sees only a generic message and the full exception
                // goes to the log. If the region query fails, the state list is left unbound.
                lblerr.Text = "Error occured. ";
                exp.WriteToLog("AreaUserRelevance.aspx.cs:Page_Load()", ex.ToString());
            }
        }
    }
        
    protected void ddlRegion_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        try
        {
            lblerr.Text = "";
            // Both ViewState entries are written only by the first, non-postback load, so this
            // handler relies on that load having stored them in the current view state.
            districtToGet = ViewState["districtToGet"].ToString();
            String strSaID = ddlRegion.SelectedItem.Value;
            regionToGet = ViewState["regionToGet"].ToString();
            OdbcCommand cmdState = new OdbcCommand();
            // Filtered branch: the state list is limited to rows whose region ID column equals the
            // selected value. ODBC binds ? placeholders by position, so the name "RegionId" is
            // only a label.
            if (ddlRegion.SelectedIndex > 0)
            {
                strcommandText = "select distinct "+districtToGet+"ID as ID,"+districtToGet+" as Name from AreaLevelMaster "
                                +" where "+regionToGet+"ID= ? order by "+districtToGet ;
                cmdState.Parameters.AddWithValue("RegionId", strSaID);
            }
            else
            {                
                // This branch uses the "ID" column as ID, so these item values match the values
                // bound in Page_Load.
                strcommandText = "select distinct " + districtToGet + "ID as ID," + districtToGet + " as Name from AreaLevelMaster "
                                 +" order by " + districtToGet;                
            }

            strSaID = ddlRegion.SelectedItem.Value.ToString();
            cmdState.CommandText = strcommandText;
            // The adapter opens the closed connection for Fill and closes it again afterwards.
            cmdState.Connection = new OdbcConnection(strCon);
            ds = new DataSet();
            System.Data.Odbc.OdbcDataAdapter stateAdapter = new System.Data.Odbc.OdbcDataAdapter(cmdState);
            stateAdapter.Fill(ds);
            ddlState.DataSource = ds;
            ddlState.DataValueField = "ID";
            ddlState.DataTextField = "Name";
            ddlState.DataBind();
            // The placeholder is re-added and selected after every rebind, so a region change
            // clears any earlier state choice.
            ddlState.Items.Insert(0, " Select State ");
            ddlState.SelectedIndex = 0;
         
        }
         
        catch (OdbcException ex)
        {        exp.WriteToLog("AreaUserRelevanceMaster.aspx.cs:ddlRegion_SelectedIndexChanged()", ex.ToString());       

        }
    }
    protected void btnGo_Click(object sender, System.EventArgs e)
    {
        String CriteriaN = "";
        DataSet dsN = new DataSet();
        try
        {
            // Removed first because the unfiltered branch below does not write a criteria text, so
            // a later export must not pick up the one from an earlier filtered search.
            Session.Remove("AreaUserRelevanceCriteria");
            lblerr.Text = "";
            string strQueryCriteria = "";
            DataTable dt = new DataTable();
            // Reset and release the memory
            grdControl.CurrentPageIndex = 0;
            // Going back to page 0 and unbinding first keeps an old page index from pointing past
            // the end of the new result.
            grdControl.DataSource = null;
            grdControl.DataBind();
            // When no filter is set, a fixed query with no parameters runs. The join keeps only
            // relevance rows whose RegionId and StateId match an AreaLevelMaster
            // StateId/DISTRICTID pair, and it shows that row's State and DISTRICT as Region and
            // State.
            if ((ddlRegion.SelectedIndex == 0) && (txtuser.Text == "") && ddlState.SelectedIndex == 0)
            {

                #region fast load
                strcommandText = "Select distinct ID, AreaLevelMaster.State as Region, AreaLevelMaster.DISTRICT as State ,SalesRepName From AreaUserRelevance join AreaLevelMaster on AreaUserRelevance.RegionId=AreaLevelMaster.StateId and AreaUserRelevance.StateId=AreaLevelMaster.DISTRICTID order by SalesRepName";
                connOdbc = new OdbcConnection(strCon);
                System.Data.Odbc.OdbcDataAdapter a = new System.Data.Odbc.OdbcDataAdapter(strcommandText, connOdbc);
                a.Fill(dsN);
                dt = dsN.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    grdControl.DataSource = dt;
                    grdControl.DataBind();
                    // The whole DataSet is kept in Session so that BindGrid can page through it
                    // and btnExport_Click can export it without querying again.
                    Session["ds"] = dsN;
                    // ''Show export button when given the data
                    btnExport.Visible = true;
                    btnExport.Enabled = true;
                    if (grdControl.Items.Count != 0)
                    {
                        // The pager threshold is a fixed 10 rows and does not read the page size
                        // set in Page_Load: 11 rows show the pager, 10 hide it.
                        if (dt.Rows.Count > 10)
                        {
                            navigatorSetting(true);
                        }
                        else
                        {
                            navigatorSetting(false);
                        }
                    }
                    else
                    {
                        navigatorSetting(false);
                    }
                }
                else
                {
                    lblerr.Text = "Record not found.";
                    navigatorSetting(false);

                    btnExport.Enabled = false;
                    btnExport.Visible = false;

                }
                #endregion fastload
            }
            else
            {
                //' Filter with state or username
                strStateId = ddlState.SelectedItem.Value;

                strUserName = txtuser.Text.ToString();
                strcommandText = " ";
                OdbcCommand cmdSearch = new OdbcCommand();

                // The WHERE text and the parameter list grow in step, in the order region, state,
                // name, because ODBC matches each ? to the parameter at the same position.
                if (ddlRegion.SelectedIndex > 0)
                {
                    strRegionId = ddlRegion.SelectedItem.Value.ToString();
                    strQueryCriteria = " AreaUserRelevance.RegionId=? ";
                    cmdSearch.Parameters.AddWithValue("RegionId", strRegionId);


                    // CriteriaN collects readable "Label = text," fragments. Region North plus
                    // name ram gives " Region = North, Name = ram,", and the export trims the
                    // trailing comma.
                    CriteriaN = CriteriaN + " Region = " + ddlRegion.SelectedItem.Text + ",";
                }

                if (ddlState.SelectedIndex > 0)
                {
                    // Both branches add the same condition and parameter; they differ only in the
                    // " AND " joiner needed when an earlier condition exists.
                    if (strQueryCriteria != "")
                    {
                        strQueryCriteria = strQueryCriteria + " AND  AreaUserRelevance.StateId= ? ";
                        cmdSearch.Parameters.AddWithValue("StateId", strStateId);
                        CriteriaN = CriteriaN + " State = " + ddlState.SelectedItem.Text + ",";
                    }
                    else
                    {
                        strQueryCriteria = strQueryCriteria + " AreaUserRelevance.StateId= ? ";
                        cmdSearch.Parameters.AddWithValue("StateId", strStateId);
                        CriteriaN = CriteriaN + " State = " + ddlState.SelectedItem.Text + ",";
                    }
                }
                if (strUserName != "")
                {
                    if (strQueryCriteria != "")
                    {
                        strQueryCriteria = strQueryCriteria + " AND  SalesRepName like ?  ";
                        // The name is matched as a substring: "ram" is sent as "%ram%".
                        cmdSearch.Parameters.AddWithValue("SalesRepName", "%" + strUserName + "%");
                        CriteriaN = CriteriaN + " Name = " + strUserName + ",";
                    }
                    else
                    {
                        strQueryCriteria = strQueryCriteria + " SalesRepName like ? ";
                        cmdSearch.Parameters.AddWithValue("SalesRepName", "%" + strUserName + "%");
                        CriteriaN = CriteriaN + " Name = " + strUserName + ",";
                    }
                }


                strcommandText = "Select distinct ID, AreaLevelMaster.State as Region, AreaLevelMaster.DISTRICT as State ,SalesRepName From AreaUserRelevance join AreaLevelMaster on AreaUserRelevance.RegionId=AreaLevelMaster.StateId and AreaUserRelevance.StateId=AreaLevelMaster.DISTRICTID  ";

                if (strQueryCriteria.Length > 0)
                {
                    strcommandText = strcommandText + " Where " + strQueryCriteria + " ";
                }

                // Saved before the query runs, so it is kept even when no rows come back; in that
                // case the export button is hidden.
                Session["AreaUserRelevanceCriteria"] = CriteriaN;
                strcommandText = strcommandText + " Order By SalesRepName ";

                connOdbc = new OdbcConnection(strCon);
                cmdSearch.CommandText = strcommandText;
                cmdSearch.Connection = connOdbc;
                System.Data.Odbc.OdbcDataAdapter b = new System.Data.Odbc.OdbcDataAdapter(cmdSearch);
                b.Fill(dsN);
                dt = dsN.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    //''Show export button when given the data
                    btnExport.Visible = true;
                    btnExport.Enabled = true;


                    grdControl.DataSource = dt;
                    grdControl.DataBind();


                    Session["ds"] = dsN;
                    if (grdControl.Items.Count != 0)
                    {
                        if (dt.Rows.Count > 10)
                        {
                            navigatorSetting(true);
                        }
                        else
                        {
                            navigatorSetting(false);
                        }
                    }
                    else
                    {
                        navigatorSetting(false);
                    }
                }
                else
                {
                    lblerr.Text = "Record not found..";
                    navigatorSetting(false);

                    btnExport.Enabled = false;
                    btnExport.Visible = false;

                }
            }

        }
        catch (OdbcException ex)
        {
            lblerr.Text = "Error occured. ";
            exp.WriteToLog("AreaUserRelevanceMaster.aspx.cs:btnGo_Click()", ex.ToString());
        }


    }

    protected void grdControl_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
    {
        lblerr.Text = "";

        // CommandArgument must hold a numeric record ID, because Convert.ToInt32 throws
        // FormatException on other text. The ID is passed to the detail page as the Id query
        // value.
        int ID = Convert.ToInt32(e.CommandArgument);

        String url = "AreaUserRelevanceDetails.aspx?Id=" + ID;
        // The popup opens blank and then navigates, so an open window named 'insert' is reused and
        // brought to the front. Response.Write puts the script into the output ahead of the page
        // markup.
        String strWinSettings = "<Script language=javascript>mywin=window.open('','insert','status=no,width=500,height=300,left=50,top=220');mywin.location.href='" + url + "';mywin.focus();</script>";
        Response.Write(strWinSettings);
    }
    /// <summary>
    /// Shows or hides the three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    /// <summary>
    /// The cast unboxes, so CommandArgument must hold a boxed int. BindGrid then re-pages the
    /// Session DataSet, and Session["Pages"] becomes page count times rows on this page: 4 pages
    /// with 10 rows gives 40, or 12 on a last page of 3 rows.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        grdControl.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["AreaUserRelevancePgIndex"] = this.grdControl.CurrentPageIndex;
        Session["AreaUserRelevancePgCount"] = this.grdControl.PageCount;

        Session["OldDataSet"] = this.grdControl.Items.Count;

        PageCount = Convert.ToInt32(Session["AreaUserRelevancePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }
    /// <summary>
    /// Same steps and Session keys as dgLeftNav_Command.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        grdControl.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["AreaUserRelevancePgIndex"] = this.grdControl.CurrentPageIndex;
        Session["AreaUserRelevancePgCount"] = this.grdControl.PageCount;


        Session["OldDataSet"] = this.grdControl.Items.Count;

        PageCount = Convert.ToInt32(Session["AreaUserRelevancePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }
    /// <summary>
    /// Same steps and Session keys as dgLeftNav_Command.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        grdControl.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();

        Session["AreaUserRelevancePgIndex"] =this.grdControl.CurrentPageIndex;
        Session["AreaUserRelevancePgCount"] = this.grdControl.PageCount;

        Session["OldDataSet"] = this.grdControl.Items.Count;

        PageCount = Convert.ToInt32(Session["AreaUserRelevancePgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (PageCount * Oldds);
    }

    /// <summary>
    /// With paging on, the DataGrid picks the rows for CurrentPageIndex from the full DataSet, so
    /// this must run after the index is set.
    /// </summary>
    private void BindGrid()
    {
        grdControl.DataSource = Session["ds"];
        grdControl.DataBind();
    }
    /// <summary>
    /// Clears the region, user name, grid, pager and export button. The state list has to be
    /// rebuilt because its contents may still be filtered by a previous region choice.
    /// </summary>
    protected void btnCancle_Click(object sender, System.EventArgs e)
    {
        ddlRegion.SelectedIndex = 0;

        lblerr.Text = "";

        txtuser.Text = "";

        // Reset and release the memory

        grdControl.DataSource = null;
        grdControl.DataBind();
        navigatorSetting(false);
        // The state list is rebuilt unfiltered, with the "ID" column as value and the name column
        // as text, the same way as the region handler's no-region branch.
        districtToGet = ViewState["districtToGet"].ToString();
        strcommandText = "select distinct " + districtToGet + "ID as ID," + districtToGet + " as Name from AreaLevelMaster order by " + districtToGet + " ";
        ds = genObj.FillDictionary(strCon, strcommandText);
        ddlState.DataSource = ds;
        ddlState.DataValueField = "ID";
        ddlState.DataTextField = "Name";
        ddlState.DataBind();
        ddlState.Items.Insert(0, " Select State ");
        ddlState.SelectedIndex = 0;

        btnExport.Visible = false;

        btnExport.Enabled = false;

    }
    protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
    {

    }

    /// <summary>
    /// Exports the search result to an Excel file, without the last comma in the criteria text, and opens it in a new window.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnExport_Click(object sender, System.EventArgs e)
    {
        String CriteriaN = "";
        string ExcelPath = string.Empty;
        string FileName = string.Empty;
        string strScript = string.Empty;

        // The file name is the Session user name, the fixed word, and the current time formatted
        // as yyyyMMMddhhmmss, with .xls appended. hh is a 12-hour hour, and MapPath places the
        // file in the page's own folder.
        FileName = Session["UserName"] + "AreaUserRelevance" + (Convert.ToString(System.DateTime.Parse(DateAndTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";

        ExcelPath = Server.MapPath(FileName);

        // An existing file of that name is deleted so that AppendText below starts an empty file
        // instead of adding to old content.
        if (File.Exists(ExcelPath))
        {
            File.Delete(ExcelPath);
        }

        StringWriter stringWrite = new StringWriter();
        HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
        StreamWriter sw;

        String strQueryCriteria = (string)Session["AreaUserRelevanceCriteria"];
        if (!string.IsNullOrEmpty(strQueryCriteria) && strQueryCriteria.EndsWith(","))
        {
            strQueryCriteria = strQueryCriteria.Remove(strQueryCriteria.Length - 1);
        }
        // The returned text is built from the company name setting, the title, the trimmed
        // criteria and the Session DataSet, and it becomes the whole file content.
        CriteriaN = exp.Export_Master_Excel(ConfigurationManager.AppSettings["CompName"], "AreaUserRelevance", strQueryCriteria, "", "", (DataSet)Session["ds"], true, true);

        sw = File.AppendText(ExcelPath);
        sw.WriteLine(CriteriaN);
        sw.Close();

        //'[Save HTML as Excel]
        Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        // Session["IsExcel"] decides whether the written file is further processed by SaveAsExcel.
        // A missing entry throws on ToString in the line above.
        if (IsExcel)
        {
            genObj.SaveAsExcel(ExcelPath);
        }


        //' Open the excel file at client side
        strScript = "<script language=JavaScript>window.open('" + FileName + "','DistributorMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Registered once per request under the key "clientScript". It opens the file by its
        // relative name in a window named 'DistributorMaster'.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }



    }



    /// <summary>
    /// Handlers are wired before base.OnInit runs, so they are in place before the page's load
    /// events.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {

        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Attaches the select-record click handler and Page_Load as the Load handler.
    /// </summary>
    private void InitializeComponent()
    {
        btnSelectedRecord.Click += new System.EventHandler(btnSelectedRecord_Click);
        this.Load += new System.EventHandler(this.Page_Load);


    }
}
