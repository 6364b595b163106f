/*
 * Builds a depletion report page that runs the stored procedure prDepletionReport over ODBC and
 * shows the result in a paged grid. On first load it sets both date boxes to today, fills seven
 * filter list boxes for the chosen sales-data mode and, when a DisplayRecent query value is given,
 * replays a saved parameter string. btnGo_Click checks the dates, has BindFilters append the seven
 * filter arguments to strExecuteStmt, records the call as a recent report, runs the procedure and
 * binds the grid. The result set and a timestamp key go into Session, where the navigator, CSV and
 * favourite handlers read them back on later postbacks.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Data.Odbc;
using Smile.net;

public partial class DepletionReport : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper: looks up and inserts recent reports, gives the page heading, and runs the
    /// list queries that return DataSets.
    /// </summary>
    GenClass cmGen = new GenClass();
    /// <summary>
    /// Filled once per btnGo_Click, then kept in Session["dsReport"] so paging and CSV export can
    /// reuse it without running the procedure again.
    /// </summary>
    DataSet dataSet = new DataSet();
    Export exp = new Export();
    /// <summary>
    /// Receives the session copy of the report in the three navigator handlers before the grid is
    /// rebound.
    /// </summary>
    DataSet oDS = new DataSet();
    /// <summary>
    /// Argument list for prDepletionReport without the EXEC prefix; it is saved as the
    /// recent-report parameter so a replay can append it to the same procedure name.
    /// </summary>
    string execStmt = "";
    string execStmtCriteria = "";
    /// <summary>
    /// Set only by Page_Load when a recent report is replayed. When non-empty, btnGo_Click runs the
    /// procedure with this text as it is and skips the controls. Fields start afresh on each
    /// request, so a normal Go click sees an empty value.
    /// </summary>
    string RecentReportParameter = "";
    string strLoginId;
    string strConn;
    string strUserAreaId;
    /// <summary>
    /// UserId followed by a run timestamp. It is the suffix of the session keys that
    /// lnkBtnFavoutrite_Click finds again through Session["dtTimeStamp"].
    /// </summary>
    string dtTimeStamp = string.Empty;
    /// <summary>
    /// Readable summary of the run's inputs, stored under the "selection" session key for the
    /// favourite dialog.
    /// </summary>
    string strFavouriteReportCriteria = string.Empty;
    /// <summary>
    /// Seven comma-separated filter arguments built by BindFilters with no trailing comma, so the
    /// whole text can close the EXEC argument list. It starts empty on each request and is filled
    /// once per click.
    /// </summary>
    string strExecuteStmt = string.Empty;
    /// <summary>
    /// Created in Page_Load on every request and opened and closed only inside btnGo_Click.
    /// </summary>
    OdbcConnection odbcConn;
    protected void Page_Load(object sender, EventArgs e)
    {

        // This runs on postbacks too, because event handlers such as btnGo_Click run after
        // Page_Load and need the connection and the session values.
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        odbcConn = new OdbcConnection(strConn);
        // A missing session key casts to null, and a null concatenates as an empty string in the
        // criteria and EXEC text later.
        strLoginId = (string)Session["LoginId"];
        strUserAreaId = (string)Session["UserAreaID"];

        try
        {
            if (!Page.IsPostBack)
            {
                // The navigators stay hidden until a run returns at least one grid row.
                navigatorSetting(false);
                // Sets day, abbreviated month and four-digit year. btnGo_Click parses this text
                // back with Convert.ToDateTime under the current culture.
                txtFromDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");
                txtToDate.Text = System.DateTime.Now.ToString("dd-MMM-yyyy");

                // The recent-report id is the text after the last underscore. For "abc_12",
                // LastIndexOf gives 3 and Substring(4) yields "12". With no underscore,
                // LastIndexOf returns -1, so the whole value is used.
                if (Request.QueryString["DisplayRecent"] != null && Request.QueryString["DisplayRecent"].ToString() != "")
                {

                    OdbcDataReader Dr = null;
                    Dr = cmGen.SearchRecentRecord(ConfigurationSettings.AppSettings["ConnectionString"], Request.QueryString["DisplayRecent"].ToString().Substring(Request.QueryString["DisplayRecent"].ToString().LastIndexOf('_') + 1));
                    // If the lookup returns several rows, the last one wins. If it returns none,
                    // RecentReportParameter stays empty and the Go path builds arguments from the
                    // controls instead.
                    while (Dr.Read())
                    {
                        lblRecentCriteria.Text = Dr["criteria"].ToString();
                        RecentReportParameter = (Dr["parameter"].ToString());
                    }
                    Dr.Close();

                    // Runs before FillCombo, so the lists are still empty here. With no saved
                    // parameter, BindFilters sees zero selections against ViewState counts that
                    // Convert.ToInt32 turns into 0, so 0 equals 0 and every filter becomes null.
                    btnGo_Click(sender, e);

                }


                // Lists are loaded only on the first request. On postbacks the items and
                // selections come back from view state, and so do the stored item counts that
                // BindFilters compares against.
                FillCombo();
                // Adds a client onchange handler so the browser calls GetDistributor when the
                // sales-data mode changes.
                ddlSalesfor.Attributes.Add("onchange", "GetDistributor();");
          
            }
        }
        catch (Exception Ex)
        {
            // The failure is only logged, and the page renders with whatever state was set before
            // the exception.
            exp.WriteToLog("SelsalixDepletionReport.aspx.cs :Page_Load()", Ex.ToString());
        }
    }
    /// <summary>
    /// Runs the report: validates the dates, picks either the replayed parameter or freshly built
    /// arguments, fills the grid, then publishes the result and its keys to Session for paging, CSV
    /// export and favourites.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            // This adapter is only a placeholder; each branch replaces it with one that carries a
            // select command before SelectCommand is used.
            OdbcDataAdapter da = new OdbcDataAdapter();
            // Opened before validation, so the finally block closes it whichever branch returns.
            odbcConn.Open();

            if (txtFromDate.Text.Trim() != "" && txtToDate.Text.Trim() != "")
            {
                // Equal dates pass this check. Text that cannot be parsed makes Convert.ToDateTime
                // throw, which is caught below and shown as the generic error.
                if (Convert.ToDateTime(txtFromDate.Text) <= Convert.ToDateTime(txtToDate.Text.Trim()))
                {
                    if (RecentReportParameter != "")
                    {
                        // The saved argument text is appended as it is, so it must have the same
                        // argument order that the Go path produces.
                        da = new OdbcDataAdapter("EXEC [prDepletionReport] " + RecentReportParameter, odbcConn);
                    }
                    else
                    {
                        // Must run before execStmt and sqlSelectCmd are built, because both end
                        // with the strExecuteStmt that BindFilters fills.
                        BindFilters();
                        // Booleans render as "True" or "False", so a run with promotions included
                        // reads "IncludePromotion:True".
                        strFavouriteReportCriteria = "UserId:" + strLoginId + " AreaId:" + strUserAreaId + " FromDate:" +
                            txtFromDate.Text + " ToDate:" + txtToDate.Text + " IncludePromotion:" + (chkIncludePromotion.Checked) +
                             " SalesDataFor:" + ddlSalesfor.SelectedValue + " IncludeInvoiceDetails:" + 
                             (chkIncludeInvoiceDetails.Checked); 

                        // Clears the replay caption, since this run comes from the controls.
                        lblRecentCriteria.Text = "";

                        // Argument order: login id, area id, from date, to date, promotion flag,
                        // sales-data mode, invoice flag, then the seven filters. Doubling single
                        // quotes keeps a value such as O'Brien inside its quoted literal as
                        // O''Brien.
                        execStmt = "'" + strLoginId + "', '" + txtAreaID.Text.Replace("'", "''") + "','" + txtFromDate.Text.Replace("'", "''") + "','" +
                        txtToDate.Text.Replace("'", "''") + "','" + (chkIncludePromotion.Checked) + "','" + ddlSalesfor.SelectedValue.Replace("'", "''") + "','" + (chkIncludeInvoiceDetails.Checked) + "',"
                            + strExecuteStmt; 

                        // store recent report
                        execStmtCriteria = "";
                        Session["ProcedureName"] = "prDepletionReport";
                        // ToString on a missing SubMenu entry throws a NullReferenceException.
                        // That lands in the catch, so no report is shown.
                        string strSubMenu = Session["SubMenu"].ToString();
                        // The recent report is recorded before the query runs, so it is saved even
                        // if the procedure later fails.
                        cmGen.InsertRecentReport(ConfigurationSettings.AppSettings["ConnectionString"], (string)Session["UserId"], System.DateTime.Now.ToString(), cmGen.getPageHeading(Path.GetFileName(Request.Path), 0), "0", (string)Session["ProcedureName"] + "_" + strSubMenu, execStmt, execStmtCriteria, "");


                        // Same arguments as execStmt with EXEC and the procedure name in front.
                        // The two must stay in step, because a replay runs execStmt against this
                        // same procedure.
                        string sqlSelectCmd = "EXEC prDepletionReport '" + strLoginId + "', '"
                            + txtAreaID.Text.Replace("'", "''") + "','" + txtFromDate.Text.Replace("'", "''") + "','" +
                        txtToDate.Text.Replace("'", "''") + "','" + (chkIncludePromotion.Checked) + "','" + ddlSalesfor.SelectedValue.Replace("'", "''") + "','" + (chkIncludeInvoiceDetails.Checked) + "',"
                            + strExecuteStmt;


                        da = new OdbcDataAdapter(sqlSelectCmd, odbcConn);


                    }
                    // A timeout of 0 lets the command wait without limit for a long-running
                    // procedure.
                    da.SelectCommand.CommandTimeout = 0;
                    // The connection is already open, so Fill leaves it open, and the finally
                    // block closes it.
                    da.Fill(dataSet);
                    dgReportGrid.DataSource = dataSet;
                    dgReportGrid.DataBind();

                    // The format gives year, abbreviated month, day, 12-hour hour, minutes and
                    // seconds with no separators. Parsing DateTime.Now's string first only drops
                    // sub-second precision.
                    string strTimeStamp = Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                    // Keys built from this suffix let several runs in one session keep separate
                    // control id, row group and selection entries.
                    dtTimeStamp = (string)Session["UserId"] + strTimeStamp;
                    Session["dtTimeStamp"] = dtTimeStamp;
                    //Control Id for Depltion Report is 587
                    Session["ControlId" + dtTimeStamp] = "587";
                    // An empty row-group value is stored under the same suffix as the control id.
                    Session["fvrowGrp" + dtTimeStamp] = "";


                    Session["selection" + dtTimeStamp] = strFavouriteReportCriteria;
                    // The navigators are turned on only when the bound grid has items; otherwise
                    // they keep the visibility they already had.
                    if (dgReportGrid.Items.Count > 0)
                    {
                        navigatorSetting(true);
                    }

                    // The whole result set lives in session state until the next run replaces it.
                    Session["dsReport"] = dataSet;
                    Session["strCSVName"] = "SelsalixDepletion";
                    // CSV export and the favourite link are enabled only after a fill has
                    // succeeded.
                    btnCSV.Enabled = true;
                    lnkBtnFavoutrite.Visible = true;
                }
                else
                {
                    lblErrorMsg.Text = "From Date Must be less than To Date.";
                }
            }
            else
            {
                lblErrorMsg.Text = "Please select From and To Date.";
            }
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("SelsalixDepletionReport.aspx.cs :btnGo_Click()", Ex.ToString());
            lblErrorMsg.Text = "Error while generating report";
        }
        finally
        {
            // Closes the connection after success, validation messages and exceptions alike.
            if (odbcConn.State == System.Data.ConnectionState.Open)
            {
                odbcConn.Close();
            }
        }
    }
    /// <summary>
    /// Appends one argument per list to strExecuteStmt in fixed order: flavour, customer class,
    /// customer class 2, division, brand, customer segment, distributor. Each list's selected
    /// values are joined with commas and quoted. For example, selecting values 4, 7 and 9 out of
    /// ten items appends '4,7,9',. SQL null is sent instead when the selection count equals one of
    /// the three stored item counts, or when nothing is selected.
    /// </summary>
    private void BindFilters()
    {
        string strFlavorIds = string.Empty;
        string strCustClassIds = string.Empty;
        string strCustclass2Ids = string.Empty;
        string strDivisionIds = string.Empty;
        string strBrandIds = string.Empty;
        string strCustSegIds = string.Empty;
        string strDistributorIds = string.Empty;
        // Reset to zero before each list, so every count covers only that list's selections.
        int intSelectedCnt = 0;
        try
        {
            /***********************************Prepare flavors  Id**********************************/
            foreach (ListItem item in lstFlavour.Items)
            {
                if (item.Selected)
                {
                    strFlavorIds = strFlavorIds + item.Value + ",";
                    intSelectedCnt++;
                }
            }

            // Counts stored by FillCombo for each sales-data mode. A key never set gives null, and
            // Convert.ToInt32 turns that into 0.
            int iCntFlvr = Convert.ToInt32(this.ViewState["cntOwnFlvr"]);
            int iCntCompFlvr = Convert.ToInt32(this.ViewState["cntOwnCompFlvr"]);
            int iCompEqCntFlvr = Convert.ToInt32(this.ViewState["cntCompFlvr"]);

            // The count is checked against all three stored totals, whichever mode set them. Zero
            // selections equals an unset total of 0 and so also yields null.
            if (intSelectedCnt == iCntFlvr)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCntCompFlvr)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCompEqCntFlvr)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }

            else if (strFlavorIds.Length > 0)
            {
                // Drops the trailing comma: "4,7,9," becomes "4,7,9".
                strFlavorIds = strFlavorIds.Substring(0, strFlavorIds.Length - 1);
                strExecuteStmt = strExecuteStmt + "'" + strFlavorIds + "'" + ",";
            }
            else
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }


            /*******************************Prepare Cust class Id*************************************/

            intSelectedCnt = 0;
            // Same steps as the flavour block, for customer class and its three stored counts.
            foreach (ListItem item in lstCustmrClass.Items)
            {

                if (item.Selected)
                {
                    strCustClassIds = strCustClassIds + item.Value + ",";

                    intSelectedCnt++;
                }
            }

            int iCntCustCls = Convert.ToInt32(this.ViewState["cntOwnCustmrCls"]);
            int iCntCompCustCls = Convert.ToInt32(this.ViewState["cntOwnCompCustCls"]);
            int iCompEqCntCustCls = Convert.ToInt32(this.ViewState["cntCompCustmrCls"]);

            if (intSelectedCnt == iCntCustCls)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCntCompCustCls)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCompEqCntCustCls)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }

            else if (strCustClassIds.Length > 0)
            {
                strCustClassIds = strCustClassIds.Substring(0, strCustClassIds.Length - 1);
                strExecuteStmt = strExecuteStmt + "'" + strCustClassIds + "'" + ",";
            }
            else
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }



            /*******************************Prepare Cust Class2  Id**********************************/

            intSelectedCnt = 0;
            // Same steps again for the second customer class list.
            foreach (ListItem item in lstCustmrClass2.Items)
            {
                if (item.Selected)
                {
                    strCustclass2Ids = strCustclass2Ids + item.Value + ",";
                    intSelectedCnt++;
                }
            }

            int iCntCustCls2 = Convert.ToInt32(this.ViewState["cntOwnCustmrCls2"]);
            int iCntCompCustCls2 = Convert.ToInt32(this.ViewState["cntOwnCompCustCls2"]);
            int iCompEqCntCustCls2 = Convert.ToInt32(this.ViewState["cntCompCustmrCls2"]);

            if (intSelectedCnt == iCntCustCls2)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCntCompCustCls2)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCompEqCntCustCls2)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (strCustclass2Ids.Length > 0)
            {
                strCustclass2Ids = strCustclass2Ids.Substring(0, strCustclass2Ids.Length - 1);
                strExecuteStmt = strExecuteStmt + "'" + strCustclass2Ids + "'" + ",";
            }
            else
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }


            /*******************************Prepare  Division Id**********************************/
            intSelectedCnt = 0;
            // Same steps for divisions.
            foreach (ListItem item in lstDivision.Items)
            {
                if (item.Selected)
                {

                    strDivisionIds = strDivisionIds + item.Value + ",";
                    intSelectedCnt++;
                }
            }

            int iCntDivission = Convert.ToInt32(this.ViewState["cntOwnDivision"]);
            int iCntCompDivission = Convert.ToInt32(this.ViewState["cntOwnCompDivision"]);
            int iCompEqCntDivission = Convert.ToInt32(this.ViewState["cntCompDivision"]);

            if (intSelectedCnt == iCntDivission)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCntCompDivission)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCompEqCntDivission)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (strDivisionIds.Length > 0)
            {
                strDivisionIds = strDivisionIds.Substring(0, strDivisionIds.Length - 1);
                strExecuteStmt = strExecuteStmt + "'" + strDivisionIds + "'" + ",";
            }
            else
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }


            /*******************************Prepare  Brand  Id**********************************/
            intSelectedCnt = 0;
            // Same steps for brands.
            foreach (ListItem item in lstBrand.Items)
            {
                if (item.Selected)
                {
                    strBrandIds = strBrandIds + item.Value + ",";
                    intSelectedCnt++;
                }
            }

            int iCntBrand = Convert.ToInt32(this.ViewState["cntOwnBrand"]);
            int iCntCompBrand = Convert.ToInt32(this.ViewState["cntOwnCompBrand"]);
            int iCompEqCntBrand = Convert.ToInt32(this.ViewState["cntCompBrand"]);

            if (intSelectedCnt == iCntBrand)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCntCompBrand)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCompEqCntBrand)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }

            else if (strBrandIds.Length > 0)
            {
                strBrandIds = strBrandIds.Substring(0, strBrandIds.Length - 1);
                strExecuteStmt = strExecuteStmt + "'" + strBrandIds + "'" + ",";
            }
            else
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }


            /*******************************Prepare  Customer Segment **********************************/

            intSelectedCnt = 0;
            // Same steps for customer segments.
            foreach (ListItem item in lstCustSeg.Items)
            {
                if (item.Selected)
                {
                    strCustSegIds = strCustSegIds + item.Value + ",";
                    intSelectedCnt++;
                }
            }

            int iCntCustSeg = Convert.ToInt32(this.ViewState["cntOwnCustSeg"]);
            int iCntCompCustSeg = Convert.ToInt32(this.ViewState["cntOwnCompCustSeg"]);
            int iCompEqCntCustSeg = Convert.ToInt32(this.ViewState["cntCompCustSeg"]);

            if (intSelectedCnt == iCntCustSeg)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCntCompCustSeg)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (intSelectedCnt == iCompEqCntCustSeg)
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }
            else if (strCustSegIds.Length > 0)
            {
                strCustSegIds = strCustSegIds.Substring(0, strCustSegIds.Length - 1);
                strExecuteStmt = strExecuteStmt + "'" + strCustSegIds + "'" + ",";
            }
            else
            {
                strExecuteStmt = strExecuteStmt + "null" + ",";
            }


            /*******************************Prepare  Distributor Id**********************************/

            intSelectedCnt = 0;
            // The distributor list's count may also have been overwritten by
            // btnLoadDistributor_Click, which stores the filtered row count under
            // cntCompDistributor.
            foreach (ListItem item in lstDistributor.Items)
            {
                if (item.Selected)
                {
                    strDistributorIds = strDistributorIds + item.Value + ",";
                    intSelectedCnt++;
                }
            }

            int iCntDistributor = Convert.ToInt32(this.ViewState["cntOwnDistributor"]);
            int iCntCompDistributor = Convert.ToInt32(this.ViewState["cntOwnCompDistributor"]);
            int iCompEqCntDistributor = Convert.ToInt32(this.ViewState["cntCompDistributor"]);

            if (intSelectedCnt == iCntDistributor)
            {
                // This is the last argument, so no comma follows. That keeps strExecuteStmt valid
                // as the end of the EXEC argument list.
                strExecuteStmt = strExecuteStmt + "null";
            }
            else if (intSelectedCnt == iCntCompDistributor)
            {
                strExecuteStmt = strExecuteStmt + "null";
            }
            else if (intSelectedCnt == iCompEqCntDistributor)
            {
                strExecuteStmt = strExecuteStmt + "null";
            }
            else if (strDistributorIds.Length > 0)
            {
                strDistributorIds = strDistributorIds.Substring(0, strDistributorIds.Length - 1);
                strExecuteStmt = strExecuteStmt + "'" + strDistributorIds + "'";
            }
            else
            {
                strExecuteStmt = strExecuteStmt + "null";
            }


        }
        catch (Exception Ex)
        {
            // The caller gets no signal of this failure and goes on with whatever text
            // strExecuteStmt holds at this point.
            exp.WriteToLog("DepletionReport.aspx.cs :BindFilters()", Ex.ToString());
            lblErrorMsg.Text = "Error while generating report";
        }
    }

    /// <summary>
    /// Rebinds all seven lists for the sales-data mode: "1" uses item tables without competition,
    /// "2" unions PItem with PItemCompetition for item-based lists, and "3" uses PItemCompetition
    /// alone. Each mode stores its row counts under its own ViewState key family (cntOwn*,
    /// cntOwnComp*, cntComp*). Any other selected value leaves the lists and counts untouched.
    /// </summary>
    private void FillCombo()
    {
        string strSql = string.Empty;
        string strWhereClause = string.Empty;
        DataSet ds = new DataSet();
        try
        {



            // Mode "1" reads flavours, divisions and brands from PItem only.
            if (ddlSalesfor.SelectedValue == "1")
            {

                /**********************************For Flavour list boxes*******************************/



                strSql = "select distinct Flavour, cast(FLAVOURID as int) as FLAVOURID  from PItem";

                // The second argument is empty here, while btnLoadDistributor_Click passes
                // "PDistributor".
                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstFlavour.DataSource = ds;
                lstFlavour.DataTextField = "Flavour";
                lstFlavour.DataValueField = "FLAVOURID";
                lstFlavour.DataBind();
                // The row count equals the number of bound items, so selecting every item later
                // matches this total in BindFilters.
                int r = ds.Tables[0].Rows.Count;
                ViewState["cntOwnFlvr"] = r;


                /**********************************End of For Flavour list boxes*******************************/


                /**********************************For Customer class1 list boxes*******************************/


                strSql = "select distinct CUSTOMERCLASS,cast(CustomerClassId as int) as CustomerClassId from PCustomer";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstCustmrClass.DataSource = ds;
                lstCustmrClass.DataTextField = "CUSTOMERCLASS";
                lstCustmrClass.DataValueField = "CustomerClassId";
                lstCustmrClass.DataBind();
                int s = ds.Tables[0].Rows.Count;
                ViewState["cntOwnCustmrCls"] = s;


                /**********************************End of For Customer class1 list boxes*******************************/

                /**********************************For Customer class2 list boxes*******************************/



                strSql = "select distinct CUSTOMERCLASS2,cast(CustomerClass2Id as int) as CustomerClass2Id from PCustomer";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                lstCustmrClass2.DataSource = ds;
                lstCustmrClass2.DataTextField = "CUSTOMERCLASS2";
                lstCustmrClass2.DataValueField = "CustomerClass2Id";
                lstCustmrClass2.DataBind();
                int x = ds.Tables[0].Rows.Count;
                ViewState["cntOwnCustmrCls2"] = x;



                /**********************************End of For Customer class2 list boxes*******************************/
                /**********************************For Division list boxes*******************************/



                strSql = "select distinct Division,cast(DivisionId as int) as DivisionId from PItem  where Division is not null";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstDivision.DataSource = ds;
                lstDivision.DataTextField = "Division";
                lstDivision.DataValueField = "DivisionId";
                lstDivision.DataBind();
                int y = ds.Tables[0].Rows.Count;
                ViewState["cntOwnDivision"] = y;


                /**********************************End of For Division list boxes*******************************/

                /**********************************For Brand list boxes*******************************/


                strSql = "select distinct Brand,cast(BrandId as int) as BrandId from PItem";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstBrand.DataSource = ds;
                lstBrand.DataTextField = "Brand";
                lstBrand.DataValueField = "BrandId";
                lstBrand.DataBind();
                int z = ds.Tables[0].Rows.Count;
                ViewState["cntOwnBrand"] = z;



                /**********************************End of For Brand list boxes*******************************/

                /**********************************For Customer Segment list boxes*******************************/



                strSql = "select distinct CustomerSegment,cast(CustomerSegmentId as int) as CustomerSegmentId from PCustomer";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstCustSeg.DataSource = ds;
                lstCustSeg.DataTextField = "CustomerSegment";
                lstCustSeg.DataValueField = "CustomerSegmentId";
                lstCustSeg.DataBind();
                int aa = ds.Tables[0].Rows.Count;
                ViewState["cntOwnCustSeg"] = aa;

                /**********************************End of For Customer Segment list boxes*******************************/

                /**********************************For Distributor list boxes*******************************/

                strSql = "select distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstDistributor.DataSource = ds;
                lstDistributor.DataTextField = "Distributor";
                lstDistributor.DataValueField = "DistributorId";
                lstDistributor.DataBind();
                int bb = ds.Tables[0].Rows.Count;
                ViewState["cntOwnDistributor"] = bb;
                /**********************************End of For Distributor list boxes*******************************/

            }
            else if (ddlSalesfor.SelectedValue == "2")
            {

                /**********************************For Flavour list boxes*******************************/

                strSql = "select distinct Flavour,cast(PItem.FLAVOURID as int) as FLAVOURID from PItem " +
                       "union select distinct Flavour, cast(PItemCompetition.FLAVOURID as int) as FLAVOURID from PItemCompetition ";
                // UNION removes rows that are identical in both tables. The same flavour and id
                // appear once, but the same id with a different name appears twice, which raises
                // the stored count.
                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstFlavour.DataSource = ds;
                lstFlavour.DataTextField = "Flavour";
                lstFlavour.DataValueField = "FLAVOURID";
                lstFlavour.DataBind();
                int t = ds.Tables[0].Rows.Count;
                //cntOwnCompFlvr is for Own and Competition Flavor
                ViewState["cntOwnCompFlvr"] = t;

                /**********************************End of For Flavour list boxes*******************************/


                /**********************************For Customer class1 list boxes*******************************/



                strSql = "select distinct CUSTOMERCLASS,cast(CustomerClassId as int) as CustomerClassId from PCustomer";

                // Customer class, class 2, segment and distributor queries are the same in every
                // mode; only the ViewState key differs.
                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstCustmrClass.DataSource = ds;
                lstCustmrClass.DataTextField = "CUSTOMERCLASS";
                lstCustmrClass.DataValueField = "CustomerClassId";
                lstCustmrClass.DataBind();

                int u = ds.Tables[0].Rows.Count;
                //cntOwnCompCustCls is for Own and Competition Custmr Class1
                ViewState["cntOwnCompCustCls"] = u;

                /**********************************End of For Customer class1 list boxes*******************************/

                /**********************************For Customer class2 list boxes*******************************/


                strSql = "select distinct CUSTOMERCLASS2,cast(CustomerClass2Id as int) as CustomerClass2Id from PCustomer";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                lstCustmrClass2.DataSource = ds;
                lstCustmrClass2.DataTextField = "CUSTOMERCLASS2";
                lstCustmrClass2.DataValueField = "CustomerClass2Id";
                lstCustmrClass2.DataBind();
                int v = ds.Tables[0].Rows.Count;
                //cntOwnCompCustCls2 is for Own and Competition Custmr Class2
                ViewState["cntOwnCompCustCls2"] = v;



                /**********************************End of For Customer class2 list boxes*******************************/
                /**********************************For Division list boxes*******************************/



                strSql = "select distinct Division,cast(DivisionId as int) as DivisionId from PItem where  Division is not null " +
                    "union select distinct Division, cast(DivisionId as int) as DivisionId from PItemCompetition  where  Division is not null";

                // The null-division filter is applied to both sides of the union.
                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstDivision.DataSource = ds;
                lstDivision.DataTextField = "Division";
                lstDivision.DataValueField = "DivisionId";
                lstDivision.DataBind();
                int q = ds.Tables[0].Rows.Count;
                ViewState["cntOwnCompDivision"] = q;

                /**********************************End of For Division list boxes*******************************/

                /**********************************For Brand list boxes*******************************/

                strSql = "select distinct Brand,cast(BrandId as int) as BrandId from PItem " +
                        "union select distinct Brand,cast(BrandId as int) as BrandId from PItemCompetition ";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstBrand.DataSource = ds;
                lstBrand.DataTextField = "Brand";
                lstBrand.DataValueField = "BrandId";
                lstBrand.DataBind();
                int o = ds.Tables[0].Rows.Count;
                ViewState["cntOwnCompBrand"] = o;


                /**********************************End of For Brand list boxes*******************************/

                /**********************************For Customer Segment list boxes ShipTo*******************************/
                strSql = "select distinct CustomerSegment,cast(CustomerSegmentId as int) as CustomerSegmentId from PCustomer";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstCustSeg.DataSource = ds;
                lstCustSeg.DataTextField = "CustomerSegment";
                lstCustSeg.DataValueField = "CustomerSegmentId";
                lstCustSeg.DataBind();
                int m = ds.Tables[0].Rows.Count;
                ViewState["cntOwnCompCustSeg"] = m;

                /**********************************End of For Customer Segment list boxes*******************************/
                /**********************************For Distributor list boxes*******************************/

                strSql = "select distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstDistributor.DataSource = ds;
                lstDistributor.DataTextField = "Distributor";
                lstDistributor.DataValueField = "DistributorId";
                lstDistributor.DataBind();
                int n = ds.Tables[0].Rows.Count;
                ViewState["cntOwnCompDistributor"] = n;
                /**********************************End of For Distributor list boxes*******************************/


            }
            else if (ddlSalesfor.SelectedValue == "3")
            {


                /**********************************For Flavour list boxes*******************************/


                strSql = "select distinct Flavour,cast(PItemCompetition.FLAVOURID as int) as FLAVOURID from PItemCompetition";


                // Mode "3" reads flavours, divisions and brands from PItemCompetition only.
                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstFlavour.DataSource = ds;
                lstFlavour.DataTextField = "Flavour";
                lstFlavour.DataValueField = "FLAVOURID";
                lstFlavour.DataBind();
                int p = ds.Tables[0].Rows.Count;
                //cntCompFlvr is for Competition Flavor
                ViewState["cntCompFlvr"] = p;


                /**********************************End of For Flavour list boxes*******************************/


                /**********************************For Customer class1 list boxes*******************************/

                strSql = "select distinct CUSTOMERCLASS,cast(CustomerClassId as int) as CustomerClassId from PCustomer";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstCustmrClass.DataSource = ds;
                lstCustmrClass.DataTextField = "CUSTOMERCLASS";
                lstCustmrClass.DataValueField = "CustomerClassId";
                lstCustmrClass.DataBind();

                int l = ds.Tables[0].Rows.Count;
                //cntCompCustmrCls is for Competition Custmr Class1
                ViewState["cntCompCustmrCls"] = l;

                /**********************************End of For Customer class1 list boxes*******************************/

                /**********************************For Customer class2 list boxes*******************************/



                strSql = "select distinct CUSTOMERCLASS2,cast(CustomerClass2Id as int) as CustomerClass2Id from PCustomer";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);
                lstCustmrClass2.DataSource = ds;
                lstCustmrClass2.DataTextField = "CUSTOMERCLASS2";
                lstCustmrClass2.DataValueField = "CustomerClass2Id";
                lstCustmrClass2.DataBind();
                int k = ds.Tables[0].Rows.Count;
                //cntCompCustmrCls2 is for Competition Custmr Class2
                ViewState["cntCompCustmrCls2"] = k;



                /**********************************End of For Customer class2 list boxes*******************************/
                /**********************************For Division list boxes*******************************/



                strSql = "select distinct Division,cast(DivisionId as int) as DivisionId from PItemCompetition where Division is not null";

                // Only competition divisions with a non-null name are listed and counted.
                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstDivision.DataSource = ds;
                lstDivision.DataTextField = "Division";
                lstDivision.DataValueField = "DivisionId";
                lstDivision.DataBind();
                int j = ds.Tables[0].Rows.Count;
                ViewState["cntCompDivision"] = j;

                /**********************************End of For Division list boxes*******************************/

                /**********************************For Brand list boxes*******************************/

                strSql = "select distinct Brand,cast(BrandId as int) as BrandId from PItemCompetition";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstBrand.DataSource = ds;
                lstBrand.DataTextField = "Brand";
                lstBrand.DataValueField = "BrandId";
                lstBrand.DataBind();
                int i = ds.Tables[0].Rows.Count;
                ViewState["cntCompBrand"] = i;


                /**********************************End of For Brand list boxes*******************************/

                /**********************************For Customer Segment list boxes ShipTo*******************************/
                strSql = "select distinct CustomerSegment,cast(CustomerSegmentId as int) as CustomerSegmentId from PCustomer";
                // The segment list comes from PCustomer in this mode as well.
                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstCustSeg.DataSource = ds;
                lstCustSeg.DataTextField = "CustomerSegment";
                lstCustSeg.DataValueField = "CustomerSegmentId";
                lstCustSeg.DataBind();
                int h = ds.Tables[0].Rows.Count;
                ViewState["cntCompCustSeg"] = h;

                /**********************************End of For Customer Segment list boxes*******************************/
                /**********************************For Distributor list boxes*******************************/

                strSql = "select distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor ";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strSql);

                lstDistributor.DataSource = ds;
                lstDistributor.DataTextField = "Distributor";
                lstDistributor.DataValueField = "DistributorId";
                lstDistributor.DataBind();
                int g = ds.Tables[0].Rows.Count;
                ViewState["cntCompDistributor"] = g;
                /**********************************End of For Distributor list boxes*******************************/

            }

        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DepletionReport.aspx.cs :FillCombo()", Ex.ToString());
            lblErrorMsg.Text = "Error while generating report";
        }
    }
    /// <summary>
    /// Shows or hides the three grid navigators together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Rebinds the page from the session copy without running the procedure again. The direct (int)
    /// cast requires CommandArgument to hold a boxed int; any other type throws
    /// InvalidCastException, which is not caught here.
    /// </summary>
    protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();

    }
    /// <summary>
    /// Same paging from the session copy for the centre navigator.
    /// </summary>
    protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }
    /// <summary>
    /// Same paging from the session copy for the right navigator.
    /// </summary>
    protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgReportGrid.DataSource = oDS;
        dgReportGrid.DataBind();
    }

    /// <summary>
    /// Writes the session report to a CSV file beside the page and opens it in a new browser
    /// window. The header line holds the column names without quotes. Each data row wraps every
    /// value in double quotes, so a row of A and 5 becomes "A","5".
    /// </summary>
    protected void btnCSV_Click(object sender, EventArgs e)
    {
        string strLine = "";
        string strFileName = string.Empty;
        string strFilePathName = string.Empty;
        string strMessage = string.Empty;
        try
        {
            // The name is UserName, the CSV name set by btnGo_Click and a second-resolution
            // timestamp, so clicks by one user in different seconds give different files.
            strFileName = (string)Session["UserName"] + "_" + (string)Session["strCSVName"] + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".csv";
            // MapPath resolves the bare file name against the current request's folder, so the
            // file is written where the page lives and can be opened by relative URL.
            strFilePathName = Server.MapPath(strFileName);
            // The false flag overwrites a file that already has the same name.
            StreamWriter sw = new StreamWriter(strFilePathName, false);
            // filling header line
            DataSet dsReport = (DataSet)Session["dsReport"];

            strLine = "";
            // Builds "col1,col2,...," and then drops the trailing comma below.
            for (int i = 0; i < dsReport.Tables[0].Columns.Count; i++)
            {
                strLine = strLine + dsReport.Tables[0].Columns[i].ColumnName + ",";
            }
            // Length is zero only when the table has no columns, and then no header line is
            // written.
            if (strLine.Length > 0)
            {
                strLine = strLine.Substring(0, strLine.Length - 1);
                sw.Write(strLine);
                sw.Write(sw.NewLine);
            }

            foreach (DataRow dr in dsReport.Tables[0].Rows)
            {
                strLine = "";
                for (int i = 0; i < dsReport.Tables[0].Columns.Count; i++)
                {
                    strLine = strLine + "\"" + dr[i].ToString() + "\",";
                }
                if (strLine.Length > 0)
                {
                    strLine = strLine.Substring(0, strLine.Length - 1);

                    sw.Write(strLine);
                    sw.Write(sw.NewLine);
                }
            }
            sw.Close();

            strMessage = "<script language=JavaScript>window.open('" + strFileName + "','DepletionReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // Prevents registering the same startup script twice within one request.
            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strMessage);
            }

        }
        catch (Exception Ex)
        {
            exp.WriteToLog("SelsalixDepletionReport.aspx.cs :btnCSV_Click()", Ex.ToString());
            lblErrorMsg.Text = "Error while exporting report";
        }
    }

    /// <summary>
    /// Opens AddFavouriteReport.aspx in a new window for the last run. The Session["dtTimeStamp"]
    /// key set by btnGo_Click locates the stored control id. The title is "Depletion Report_"
    /// followed by the current timestamp.
    /// </summary>
    protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
    {
        dtTimeStamp = (string)Session["dtTimeStamp"];
        string strControlId = (string)Session["ControlId" + dtTimeStamp];
        string strRptTitle = string.Empty;
        string strTitle = "Depletion Report_";
        strRptTitle = strTitle + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
        string strUrl = "AddFavouriteReport.aspx?ControlId=" + strControlId + "&RptTitle=" + strRptTitle + " &selection=''&ReportHead=''&ID=" + dtTimeStamp;
        string strScript = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"" + strUrl + "\";mywin.focus();</script>";
        // Response.Write emits the script during the postback event, ahead of the page's rendered
        // markup.
        Response.Write(strScript);
    }

    /// <summary>
    /// Reloads the lists for the new sales-data mode. DataBind replaces the items, so earlier
    /// selections are lost, and the mode's ViewState counts are set.
    /// </summary>
    protected void ddlSalesfor_SelectedIndexChanged(object sender, EventArgs e)
    {
        FillCombo();
     
        // The true flag wraps the call in script tags; "alert" is only the registration key.
        ClientScript.RegisterStartupScript(this.GetType(), "alert", "GetDistributor();", true);
    }

    /// <summary>
    /// Reloads the distributor list for the chosen area. When the area name is blank, it loads all
    /// distributors.
    /// </summary>
    protected void btnLoadDistributor_Click(object sender, EventArgs e)
    {
        string strAreaName = txtAreaName.Text;
        string strAreaID = txtAreaID.Text;
        string strSql = string.Empty;
        DataSet ds = new DataSet();
        try
        {
            // The test uses the area name, but the filter uses the area id.
            if (strAreaName != "")
            {
                // The LIKE pattern matches any AreaParentId that contains the id text, so id 12
                // also matches 112 and 120.
                strSql = "select distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor where areaid in " +
                         "(SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + strAreaID.Replace("'", "''") + "%'))";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "PDistributor", strSql);

                if (ds.Tables[0].Rows.Count > 0)
                {
                    lstDistributor.DataSource = ds;
                    lstDistributor.DataTextField = "Distributor";
                    lstDistributor.DataValueField = "DistributorId";
                    lstDistributor.DataBind();
                    int aa = ds.Tables[0].Rows.Count;
                    // The count is stored under the mode "3" key whatever the current mode is.
                    // BindFilters checks all three keys, so selecting every listed distributor
                    // sends null.
                    ViewState["cntCompDistributor"] = aa;
                }
                else
                {
                    // Binding an empty string clears the list. The stored count keeps its previous
                    // value.
                    lstDistributor.DataSource = "";
                    lstDistributor.DataBind();
                }

            }

            else
            {
                strSql = "select distinct Distributor,cast(DistributorId as int) as DistributorId from PDistributor";

                ds = cmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "PDistributor", strSql);

                // With zero rows, this branch leaves the list as it was.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    lstDistributor.DataSource = ds;
                    lstDistributor.DataTextField = "Distributor";
                    lstDistributor.DataValueField = "DistributorId";
                    lstDistributor.DataBind();
                    int aa = ds.Tables[0].Rows.Count;
                    ViewState["cntCompDistributor"] = aa;
                }
            }

           
        }
        catch (Exception Ex)
        {
            exp.WriteToLog("DepletionReport.aspx.cs :btnLoadDistributor_Click()", Ex.ToString());
            lblErrorMsg.Text = "Error while generating report";
        }

    }
}
