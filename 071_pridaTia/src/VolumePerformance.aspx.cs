/*
 * Serves a report page where a user picks a state or branch, then one or more distributors, and
 * sees a volume performance table that can also be saved as an Excel file. Page_Load checks the
 * user's rights to this page against CONTROLMASTER and CONTROLACCESSRIGHTS. On failure it sets
 * isAccessDenied and redirects; otherwise, on the first request, it fills the state or branch list
 * according to the LinkFilter setting. Changing that list refills the distributor box, and Go runs
 * a stored procedure and renders its DataSet as HTML through Export_Master_Report. Go also keeps
 * the DataSet and criteria in ViewState so the export handler can render the same data again with
 * title rows. Session keys that end in a timestamp carry the control id and selection on to the
 * favourites popup.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Text;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Common;

namespace pridaTia
{
    /// <summary>
    /// Each request gets a new instance, so every field below starts from its initializer; only
    /// ViewState and Session carry values from one postback to the next.
    /// </summary>
    public class VolumePerformance : System.Web.UI.Page
    {
        #region "Generic / Format Controls"
        #region "Page Controls"

        protected UserControl_RedirectToLogin ucId;
        protected Label lblState;
        protected DropDownList ddlState;
        protected Label lblDistributor;
        protected ListBox lstDistributor;
        protected Button btnGo;
        protected Button btReset;
        protected ImageButton ImageButton1;
        protected Label lblErrorMsg;
        protected LinkButton lnkBtnFavoutrite;
        protected Label lblTable;
        protected HtmlForm frmVolumePerformance;

        #endregion

        #region "Variable Declaration"

        /// <summary>
        /// Helper objects used below for the scalar lookups, list filling, Excel saving and log
        /// writing.
        /// </summary>
        GenClass genClass = new GenClass();
        Export export = new Export();

        /// <summary>
        /// strQuery is reused as scratch text for each query. strLoginId is set from Session in
        /// Page_Load and read by the event handlers, which run later in the same request.
        /// </summary>
        string strQuery = string.Empty;
        string strLoginId = string.Empty;
        /// <summary>
        /// Holds text like Distributor : A,B. Go builds it and round-trips it through ViewState so
        /// the export can print it in the title rows.
        /// </summary>
        string strCriteria = string.Empty;

        /// <summary>
        /// Export_Master_Report overwrites this with each cell value it reads, so after a render it
        /// holds the last one visited; being protected, the page markup can read it.
        /// </summary>
        protected string strTotalColor = string.Empty;
        /// <summary>
        /// Read while the page object is constructed. A missing key gives false, because
        /// Convert.ToBoolean of a null string is false; any text other than true or false throws
        /// FormatException.
        /// </summary>
        protected bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        #endregion

        #region "Session"
        /// <summary>
        ///  Session is used for accessing Session Variables.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // The cast throws InvalidCastException if the context holds a profile of another
                // type.
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;

            }
        }
        /// <summary>
        ///  ApplicationInstance is used for accessing HttpApplication Variables.
        /// </summary>
        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                // The cast throws InvalidCastException if the running application instance is of
                // another type.
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }

        #endregion

        #region "User Control"
        /// <summary>
        ///  Get event when Initialize the User control.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ucId_Init(object sender, EventArgs e)
        {
            // Runs during the control's Init, which comes before Page_Load, so whatever Redirect
            // does happens ahead of the rights check.
            ucId.Redirect();
        }

        #endregion

        #region "Page Load Event"
        /// <summary>
        /// Set only in Page_Load's denied branch. Every event handler returns at once when it is
        /// true, because control events still run after Page_Load even once the redirect is queued.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        ///-------------------------------------------------------------------------------
        /// Page_Load event is used to allow all necessary variables and               </br>
        /// wraps up initialization events throughout the page life cycle.     
        ///-------------------------------------------------------------------------------
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Holds the request's virtual path, e.g. /app/VolumePerformance.aspx. With every slash
            // removed this becomes appVolumePerformance.aspx, the form used in both Url lookups.
            string strNextPage;
            //Function to check user rights to page access
            try
            {
                // Kept in the conUrl field; the denied branch and the normal path each close it
                // before moving on.
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                strNextPage = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                    conUrl.Open();

                // Returns a row only when the Session user has a CONTROLACCESSRIGHTS entry for the
                // first CONTROLMASTER row whose Url matches this page. ODBC binds the ? markers by
                // position, so the two parameters must be added in this order.
                strQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strNextPage.Replace("/", "");

                // A separate lookup that tells whether this page is registered in CONTROLMASTER at
                // all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strNextPage.Replace("/", "");
                // Access is allowed if the user has a rights row or if the page has no
                // CONTROLMASTER entry; only a registered page with no rights row for this user is
                // refused.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    export.WriteToLog("VolumePerformance.aspx.cs :Page Load ", "User have acces rights of DashBoardGraph.aspx.");
                }
                else
                {
                    export.WriteToLog("VolumePerformance.aspx.cs :Page Load ", "User do not have acces rights of DashBoardGraph.aspx.");
                    // Passing false and then calling CompleteRequest ends the request without
                    // aborting the thread. The return below skips the rest of Page_Load.
                    Response.Redirect("Menu.aspx", false);

                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }

                conUrl.Close();
            }
            catch (System.Exception ex)
            {
                // Any exception during the check, such as the connection failing to open, sends
                // the user to the login page chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                export.WriteToLog("VolumePerformance.aspx.cs :Page Load ", ex.ToString());
            }

            string strCon = ConfigurationManager.AppSettings["ConnectionString"];
            strLoginId = (string)Session["LoginId"];

            // The lists are filled only on the first request; on postbacks ddlState keeps its
            // items through ViewState.
            if (!this.Page.IsPostBack)
            {
                // Finds the column base name for the state level: the settings row
                // pdistributorstate gives a SeqNo, and AreaLevelSequence maps that SeqNo to a
                // LevelName.
                strQuery = "select LevelName from AreaLevelSequence where SeqNo =(select Name from settings where id='pdistributorstate')";
                string StateNAme = genClass.ReturnScaler(strCon, strQuery);
                // When this lookup gives an empty string, the page is left with an empty list and
                // only a log entry.
                if (StateNAme == "")
                {
                    export.WriteToLog("VolumePerformance.aspx.cs :Page Load ", "Required settings are blank.");
                    return;
                }

                strQuery = "select Name from settings where id='LinkFilter'";
                string LinkFilter = genClass.ReturnScaler(strCon, strQuery);

                // An empty LinkFilter or the value STATE lists states; any other value lists
                // branches instead.
                if ((LinkFilter == "") || (LinkFilter == "STATE"))
                {
                    lblState.Text = StateNAme + " : ";

                    // The level name becomes part of the column names. For StateNAme = State the
                    // query reads SELECT DISTINCT StateID AS ID, State AS NAME FROM
                    // AreaLevelMaster WHERE StateID IS NOT NULL ORDER BY State.
                    strQuery = string.Format("SELECT DISTINCT {0}ID AS ID, {0} AS NAME "
                                           + "FROM AreaLevelMaster WHERE {0}ID IS NOT NULL "
                                           + "ORDER BY {0}", StateNAme);

                    dsState = genClass.FillCombo(strCon, "State", strQuery);
                    ddlState.DataSource = dsState;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    // The prompt item is inserted at index 0 after DataBind, so SelectedIndex 0
                    // means nothing is chosen. ddlState_SelectedIndexChanged and btReset_Click
                    // both rely on this.
                    ddlState.Items.Insert(0, new ListItem("Select " + StateNAme));
                }
                else
                {
                    lblState.Text = "Branch : ";

                    // Branch mode takes the distinct branch ids and names found on distributors,
                    // not rows from AreaLevelMaster.
                    strQuery = "select distinct branchid as Id,branch as Name"
                             + " from pdistributor"
                             + " order by Branch";

                    dsState = genClass.FillCombo(strCon, "Branch", strQuery);
                    ddlState.DataSource = dsState;
                    ddlState.DataTextField = "NAME";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    ddlState.Items.Insert(0, new ListItem("Select Branch"));
                }
            }
        }
        #endregion
        #endregion

        #region "Master Editor Code Begins"
        #region "Page Specific Events"
        #region "State Selected Index Changed Events"
        /// <summary>
        /// Rebuilds the distributor list for the chosen state or branch, limited to distributors in
        /// areas mapped to the logged-in user. It reads LinkFilter and the level name again on each
        /// change, because the values from the first request are not kept.
        /// </summary>
        protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            using (OdbcConnection cnn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {
                cnn.Open();

                // Inactive distributors stay in the list with (Closed) added to the name, so
                // isactive 0 and name North Depot shows as North Depot (Closed).
                string query = "SELECT distributorid, " +
                               "CASE WHEN isactive=1 THEN distributor " +
                               "ELSE distributor + ' (Closed)' " +
                               "END AS distributor " +
                               "FROM pdistributor";

                // Parameters are collected in the same order as the ? markers they fill, because
                // ODBC binds by position, not by name.
                List<OdbcParameter> parameters = new List<OdbcParameter>();

                // Index 0 is the prompt item, so only a real selection adds the state or branch
                // filter.
                if (ddlState.SelectedIndex > 0)
                {
                    strQuery = "SELECT Name FROM settings WHERE id='LinkFilter'";
                    string LinkFilter = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                    if (string.IsNullOrEmpty(LinkFilter) || LinkFilter == "STATE")
                    {
                        strQuery = "SELECT LevelName FROM AreaLevelSequence WHERE SeqNo = (SELECT Name FROM settings WHERE id='pdistributorstate')";
                        string StateName = genClass.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

                        // If the level name is empty, no WHERE clause is added and no parameters
                        // are bound, so the query returns every distributor.
                        if (!string.IsNullOrEmpty(StateName))
                        {
                            // The column name is built from the level name, e.g. State gives
                            // pdistributor.StateID. The area test keeps a distributor when its
                            // AreaParentId contains any of the user's UserAreaId values as text,
                            // through LIKE '%id%'.
                            query += " WHERE pdistributor." + StateName + "ID = ? " +
                                     "AND pdistributor.areaid IN (SELECT AreaId FROM AreaParentList, " +
                                                                "(SELECT UserAreaId FROM UserAreaMapping WHERE UserId = ?) AS usermultiarea " +
                                                                "WHERE AreaParentId LIKE ('%' + usermultiarea.UserAreaId + '%'))";

                            parameters.Add(new OdbcParameter("@StateId", OdbcType.VarChar) { Value = ddlState.SelectedValue });
                            parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar) { Value = strLoginId });
                        }
                    }
                    else
                    {
                        query += " WHERE pdistributor.BranchID = ? " +
                                 "AND pdistributor.areaid IN (SELECT AreaId FROM AreaParentList, " +
                                                            "(SELECT UserAreaId FROM UserAreaMapping WHERE UserId = ?) AS usermultiarea " +
                                                            "WHERE AreaParentId LIKE ('%' + usermultiarea.UserAreaId + '%'))";

                        parameters.Add(new OdbcParameter("@BranchId", OdbcType.VarChar) { Value = ddlState.SelectedValue });
                        parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar) { Value = strLoginId });
                    }
                }
                else
                {
                    // With the prompt item selected, only the user's area restriction applies.
                    query += " WHERE pdistributor.areaid IN (SELECT AreaId FROM AreaParentList, " +
                             "(SELECT UserAreaId FROM UserAreaMapping WHERE UserId = ?) AS usermultiarea " +
                             "WHERE AreaParentId LIKE ('%' + usermultiarea.UserAreaId + '%'))";

                    parameters.Add(new OdbcParameter("@UserId", OdbcType.VarChar) { Value = strLoginId });
                }

                query += " ORDER BY distributor";

                // The command is also stored in the cmd field; the using block disposes it once
                // the list is bound.
                using (cmd = new OdbcCommand(query, cnn))
                {
                    cmd.Parameters.AddRange(parameters.ToArray());

                    using (OdbcDataAdapter objAdapter1 = new OdbcDataAdapter(cmd))
                    {
                        DataSet oDS = new DataSet();
                        objAdapter1.Fill(oDS);

                        // The list shows the possibly suffixed name and posts back the distributor
                        // id as each item's value.
                        lstDistributor.DataSource = oDS;
                        lstDistributor.DataTextField = "distributor";
                        lstDistributor.DataValueField = "distributorid";
                        lstDistributor.DataBind();
                    }
                }
            }
        }
        #endregion
        #region "Button Events"
        #region "btnGp_Click  Event"
        /// <summary>
        ///  btnGp_Click Event is used for Call MarketShare
        ///  Manipulation functions Chart Generation 
        /// </summary>
        /// <param name="e"></param>
        /// <param name="sender"></param>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            lblErrorMsg.Text = string.Empty;
            // One pass over lstDistributor builds three forms of the selection. For values 10 and
            // 12 with texts A and B, they end as 10,12 for the session, '10','12' for the
            // procedure and A,B for the criteria text.
            string strDistributorID = string.Empty;
            string strDistributor = string.Empty;
            string strDistributorValue = string.Empty;
            bool blDistributor = true;

            // The data adapter opens and closes this connection itself during Fill.
            OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            try
            {
                //-- To fetch state selected value according to selection of selected index change value
                foreach (ListItem item in lstDistributor.Items)
                {
                    if (item.Selected == true)
                    {
                        strDistributorValue = strDistributorValue + item.Value + ",";
                        strDistributorID = strDistributorID + "'" + item.Value + "',";
                        strDistributor = strDistributor + item.Text + ",";
                    }
                }

                // Trimming the trailing comma needs at least one selected item; with none,
                // blDistributor turns false and the user sees the select message.
                if (strDistributorID.Length > 0)
                {
                    strDistributorID = strDistributorID.Substring(0, strDistributorID.Length - 1);
                    strDistributor = strDistributor.Substring(0, strDistributor.Length - 1);
                    strDistributorValue = strDistributorValue.Substring(0, strDistributorValue.Length - 1);
                    strCriteria = "Distributor : " + strDistributor;
                }
                else
                {
                    blDistributor = false;
                }



                if (blDistributor)
                {
                    // Wraps the quoted list in double quotes, so '10','12' is passed to the
                    // procedure as "'10','12'".
                    strDistributorID = "\"" + strDistributorID + "\"";

                    // ODBC call escape syntax; the two ? markers bind in the order LoginId, then
                    // DistributorIds.
                    using (cmd = new OdbcCommand("{call prMarketVolumePerformance(?, ?)}", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.Add(new OdbcParameter("@LoginId", OdbcType.VarChar)).Value = strLoginId;
                        cmd.Parameters.Add(new OdbcParameter("@DistributorIds", OdbcType.VarChar)).Value = strDistributorID;

                        // Increase the command timeout for larger queries
                        cmd.CommandTimeout = 0;
                        // Fill runs with a CommandTimeout of 0, which ADO.NET treats as no limit,
                        // so a slow procedure holds the request until it returns.
                        using (OdbcDataAdapter objAdapter = new OdbcDataAdapter(cmd))
                        {
                            dsMarketShare = new DataSet();
                            objAdapter.Fill(dsMarketShare);
                        }
                    }

                    // The message appears only when the procedure returns no result set. A result
                    // set with no rows leaves both lblTable and lblErrorMsg empty.
                    if (dsMarketShare.Tables.Count > 0)
                    {
                        if (dsMarketShare.Tables[0].Rows.Count > 0)
                        {
                            string strTable;
                            // IsHeader is still false here, so the on-screen table has no title
                            // rows and the three title arguments do not appear in it.
                            strTable = Export_Master_Report("Wall Bay Report", "Wall Bay Report", "Wall Bay Report", "", "", dsMarketShare, true, true);
                            lblTable.Text = strTable;

                            // The DataSet is serialized into ViewState so that
                            // btnExportToExcel_Click, on a later postback, can render the same
                            // data without calling the procedure again.
                            ViewState["dsVolumePerformance"] = dsMarketShare;
                            ViewState["strCriteria"] = strCriteria;

                            string strDate;
                            // The timestamp text is a four-digit year, an abbreviated month name,
                            // the day, the 12-hour hour, minutes and seconds, with no AM/PM
                            // marker.
                            strDate = Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                            // The key suffix joins Session UserId with that text;
                            // lnkBtnFavoutrite_Click finds these entries again through Session
                            // dtTimeStamp.
                            dtTimeStamp = Session["UserId"] + strDate;
                            Session["dtTimeStamp"] = dtTimeStamp;
                            Session["ControlId" + dtTimeStamp] = "580";
                            Session["fvrowGrp" + dtTimeStamp] = "";
                            Session["selection" + dtTimeStamp] = "DISTRIBUTORID :" + strDistributorValue;

                        }
                    }
                    else
                    {
                        lblErrorMsg.Text = "Data not found";
                    }
                }
                else
                {
                    lblErrorMsg.Text = "Please select Distributor";
                }
            }
            catch (Exception ex)
            {

                // Errors, including a failure in the procedure, are only logged; the page then
                // renders with whatever labels were set before the throw.
                export.WriteToLog("VolumePerformance.aspx.cs:In btnGo_Click() Function", (ex.InnerException ?? ex).Message.ToString());
            }
        }

        #endregion

        #region "btnExportToExcel_Click  Event"
        /// <summary>
        ///  btnExportToExcel_Click Event is used for Export current
        ///  Market Share data to excel
        /// </summary>
        /// <param name="e"></param>
        /// <param name="sender"></param>
        protected void btnExportToExcel_Click(object sender, ImageClickEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            try
            {

                // Rebuilds the report from ViewState rather than from the database, so it exports
                // what the last Go on this page showed.
                strFileName = string.Empty;
                ReportTitle = string.Empty;
                strExtension = string.Empty;

                contentType = string.Empty;

                DataSet dsMarketShare = null;

                strExtension = "xls";
                contentType = "application/xls";

                // This is null when Go has not stored data on this page or Reset has cleared it;
                // rendering then fails and the catch below only writes a log entry.
                dsMarketShare = (DataSet)ViewState["dsVolumePerformance"];
                strCriteria = (string)ViewState["strCriteria"];

                // For a UserName of u1, the file name becomes u1_VolumePerformanceReport_ followed
                // by the timestamp text and .xls.
                this.strFileName = Session["UserName"] + "_" + "VolumePerformanceReport" + "_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExtension;

                ReportTitle = "Volume Performance Report";

                string strAbsolutePath;
                strAbsolutePath = string.Empty;

                // MapPath resolves the bare file name against the folder of the current request,
                // so the file lands beside this page and the script below can open it by the same
                // relative name.
                strAbsolutePath = Server.MapPath(strFileName);

                // Any file with the same name is removed first, because AppendText would otherwise
                // add the new report to its end.
                if (File.Exists(strAbsolutePath))
                {
                    File.Delete(strAbsolutePath);
                }


                // Turns on the title rows (report title, generation time and criteria) that the
                // on-screen render leaves out.
                IsHeader = true;
                string strReportData;
                strReportData = Export_Master_Report("Volume Performance Report", "Volume Performance Report", "Volume Performance Report", "", strCriteria, dsMarketShare, true, true);

                StreamWriter strWriter = File.AppendText(strAbsolutePath);
                strWriter.WriteLine(strReportData);
                strWriter.Close();

                // Session IsExcel must hold the text true or false. If it is missing, ToString
                // throws and the export stops in the catch, with the file already written.
                bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

                if (IsExcel)
                {
                    genClass.SaveAsExcel(strAbsolutePath);
                }

                string strScript;

                // Opens the written file by its relative name in a new window named
                // VolumePerformanceReport.
                strScript = "<script language=JavaScript>" +
                            "window.open('" + strFileName + "','VolumePerformanceReport'," +
                            "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" +
                            "</script>";

                // The key clientScript makes sure the script is registered only once per response.
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
                }

            }
            catch (Exception ex)
            {
                export.WriteToLog("VolumePerformance.aspx.cs:In btnExportToExcel_Click() Function", (ex.InnerException ?? ex).Message.ToString());
            }
        }

        #endregion

        /// <summary>
        /// Renders every table of oDS as one HTML string, with a two-row header built from the
        /// first table's column names. The IsHeader field decides whether title rows come first.
        /// Cell text is HTML-encoded, and plain repeated values are merged with rowspan. Errors are
        /// logged, and the text built up to that point is returned.
        /// </summary>
        public string Export_Master_Report(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            // Fetch the '_' count coloumn to merge
            ArrayList arrleft = new ArrayList();
            ArrayList arrright = new ArrayList();
            soldcnt = 0;
            foccnt = 0;
            StringBuilder strBuilder = null;
            CName = "";
            // Session ErrorLocation and ErrorPosition are updated as rendering moves on, so they
            // name the last stage reached.
            HttpContext.Current.Session["ErrorLocation"] = "VolumePerformance , Export_Master_WallBayReport Function";
            HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";
            // Stored Previous Header text
            string beforeChar = "";

            // These merge and rowspan fields belong to the page object, so they are reset at the
            // start of each call.
            mergeColumnStartIndex = 0;
            mergeColumnEndIndex = 0;
            isMergingIncomplete = false;
            string nextChar = String.Empty;
            int mergeCellCheckCount = 0;
            int mergeCellExecuted = 0;
            intRowSpanCount = 1;
            intRowSpanCounter = 1;

            try
            {
                // For columns whose names contain _, this collects the distinct prefixes before
                // the first _ in arrleft and the distinct full names in arrright.
                for (int j = 0; j <= oDS.Tables[0].Columns.Count - 1; j++)
                {
                    string colSpanCheck = oDS.Tables[0].Columns[j].ColumnName.ToString();

                    if (colSpanCheck.Contains("_") == true)
                    {
                        bool flgr = true, flgl = true;
                        string leftSub = FirstString(colSpanCheck);
                        string rightSub = colSpanCheck;
                        if (arrleft.Count > 0)
                        {

                            for (int i = 0; i < arrleft.Count; i++)
                            {
                                string value = (string)arrleft[i];
                                if (value == leftSub)
                                {
                                    flgl = false;
                                }

                            }
                            if (flgl)
                            {
                                arrleft.Add(leftSub);
                            }
                        }
                        else if (arrleft.Count == 0)
                        {
                            arrleft.Add(leftSub);
                        }
                        if (arrright.Count > 0)
                        {

                            for (int i = 0; i < arrright.Count; i++)
                            {
                                string value = (string)arrright[i];
                                if (value == rightSub)
                                {
                                    flgr = false;
                                }

                            }
                            if (flgr)
                            {
                                arrright.Add(rightSub);
                            }
                        }
                        else if (arrright.Count == 0)
                        {
                            arrright.Add(rightSub);
                        }

                    }

                }

                strBuilder = new StringBuilder();

                if (oDS.Tables.Count > 0)
                {
                    soldcnt = 0;
                    foccnt = 0;
                    HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";


                    // Title rows use a colspan equal to the first table's column count, so they
                    // stretch across the data; the criteria text is HTML-encoded but the title is
                    // not.
                    if (IsHeader)
                    {
                        strBuilder.Append("<table class='table'><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'>" + ReportTitle);
                        strBuilder.Append("</TD></tr>");
                        strBuilder.Append("<tr><td colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> Generated on " + DateTime.Now.ToString());
                        strBuilder.Append("</td></tr>");
                        strBuilder.Append("<tr><td colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> " + HttpUtility.HtmlEncode(Criteria));
                        strBuilder.Append("</td></tr>");
                    }

                    // Every table in oDS gets data rows, but the header is always built from the
                    // columns of Tables[0].
                    for (int i = 0; i < oDS.Tables.Count; i++)
                    {
                        int ncols = oDS.Tables[i].Columns.Count;

                        if (isColumnHeader)
                        {

                            if (IsHeader)
                            {
                                strBuilder.Append("<tr><TD colspan=" + ncols + ">" + WC + "</tr>");
                            }

                            strBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            strBuilder.Append(
                                "<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;" +
                                "font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;" +
                                "'>");
                            for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                            {
                                CName = oDS.Tables[0].Columns[j].ColumnName.ToString().Trim();

                                // A column without _ spans both header rows; columns with _ are
                                // grouped under a shared prefix cell.
                                if (CName.IndexOf("_") == -1)
                                {
                                    strBuilder.Append("<td rowspan = 2>" + HttpUtility.HtmlEncode(CName) + "</td>  ");
                                }
                                else
                                {
                                    // For the last column nextChar is _, whose empty prefix never
                                    // equals a real prefix, so any open group closes there.
                                    if (j < oDS.Tables[0].Columns.Count - 1)
                                        nextChar = oDS.Tables[0].Columns[j + 1].ColumnName.ToString().Trim();
                                    else
                                        nextChar = "_";

                                    // The first "_" column of a run starts a group and records its
                                    // prefix in beforeChar. Every column adds to the count, and the
                                    // group ends where the next column's prefix differs or it has no "_".
                                    if (mergeCellCheckCount == 0)
                                    {
                                        mergeColumnStartIndex = j;

                                        if (CName.IndexOf("_") > 0)
                                            beforeChar = CName.Substring(0, CName.IndexOf("_"));

                                        isMergingIncomplete = true;
                                    }
                                    // Example with columns Name, Q1_Vol, Q1_Val, Q2_Vol. Name gets
                                    // rowspan 2. Q1_Vol starts a group labeled Q1, and the next
                                    // prefix matches, so the count is 1. Q1_Val sees Q2 next and
                                    // closes the group as colspan 2, Q1. Q2_Vol starts a new group
                                    // and, being last, closes it as colspan 1, Q2.
                                    if (nextChar.IndexOf("_") == -1 || nextChar.Substring(0, nextChar.IndexOf("_")) != beforeChar)
                                    {
                                        mergeCellExecuted = 1;
                                        mergeCellCheckCount++;
                                    }
                                    else
                                    {
                                        mergeCellCheckCount++;
                                    }

                                    if (mergeCellExecuted == 1)
                                    {
                                        mergeColumnEndIndex = j;

                                        strBuilder.Append("<td align=\"center\" colspan = " + mergeCellCheckCount + "> "
                                            + HttpUtility.HtmlEncode(beforeChar) + "</td>  ");
                                        mergeCellCheckCount = 0;
                                        mergeCellExecuted = 0;
                                        isMergingIncomplete = false;
                                    }
                                }

                            }
                            strBuilder.Append("</tr>");

                            strBuilder.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;" +
                                                        "color: black;background-color: white;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;" +
                                                        "'>");
                            // The second header row has one cell per grouped column holding the
                            // text after the first _, which gives Vol, Val, Vol for the example
                            // above. Columns without _ are covered by their rowspan 2 cells.
                            for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                            {
                                CName = oDS.Tables[0].Columns[j].ColumnName.ToString().Trim();

                                if (CName.IndexOf("_") > 0)
                                {
                                    strBuilder.Append("<td> " + HttpUtility.HtmlEncode(CName.Substring(CName.IndexOf("_") + 1)) + "</td>  ");
                                }
                            }
                            strBuilder.Append("</tr>");


                        }

                        // Data rows: once flag turns true in a row, the remaining cells of that
                        // row are skipped.
                        for (int r = 0; r <= oDS.Tables[i].Rows.Count - 1; r++)
                        {
                            bool flag = false;
                            strBuilder.Append("<tr class='TableCell'>");
                            for (int c = 0; c <= oDS.Tables[i].Columns.Count - 1; c++)
                            {
                                if (flag == false)
                                {
                                    strTotalColor = oDS.Tables[i].Rows[r][c].ToString();


                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // For values with a colon, the full value is shown if
                                            // the first colon sits at position 14 or 15, or if the
                                            // value has no :{. Otherwise the text after the first
                                            // colon is shown, e.g. ab:{x gives {x.
                                            if (oDS.Tables[i].Rows[r][c].ToString().IndexOf(":") >= 0)
                                            {
                                                if (oDS.Tables[i].Rows[r][c].ToString().IndexOf(":") != 14 && oDS.Tables[i].Rows[r][c].ToString().IndexOf(":") != 15)
                                                {
                                                    if (oDS.Tables[i].Rows[r][c].ToString().Contains(":{") == false)
                                                    {
                                                        strBuilder.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[r][c].ToString()) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        strBuilder.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[r][c].ToString().Substring(oDS.Tables[i].Rows[r][c].ToString().IndexOf(":") + 1)) + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    strBuilder.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[r][c].ToString()) + "</td>");
                                                }
                                            }
                                            else if (oDS.Tables[i].Rows[r][c].ToString().IndexOf("}") >= 0)
                                            {
                                                // A value with no colon but a } shows the text after
                                                // the first }, e.g. {k}42 gives 42.
                                                strBuilder.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[r][c].ToString().Substring(oDS.Tables[i].Rows[r][c].ToString().IndexOf("}") + 1)) + "</td>");
                                            }
                                            else
                                            {
                                                // Plain values are merged downward. For a column c
                                                // above 0, following rows that match both column 1
                                                // and column c are counted, and the count rises only
                                                // on the table's first row or where column 1 differs
                                                // from the row above.
                                                intRowSpanCounter = 1;
                                                while (r < oDS.Tables[i].Rows.Count - 1 && oDS.Tables[i].Rows.Count > r + intRowSpanCounter && c > 0 && oDS.Tables[i].Rows[r][1].ToString() == oDS.Tables[i].Rows[r + intRowSpanCounter][1].ToString() && oDS.Tables[i].Rows[r][c].ToString() == oDS.Tables[i].Rows[r + intRowSpanCounter][c].ToString())
                                                {
                                                    if (r == 0)
                                                    {
                                                        intRowSpanCount = intRowSpanCount + 1;
                                                    }
                                                    else if (r > 0 && oDS.Tables[i].Rows[r][1].ToString() != oDS.Tables[i].Rows[r - 1][1].ToString())
                                                    {
                                                        intRowSpanCount = intRowSpanCount + 1;
                                                    }
                                                    intRowSpanCounter++;
                                                }

                                                // A cell that repeats the row above in both column 1
                                                // and its own column is left out, because the
                                                // rowspan above covers it. Example: column 1 holds
                                                // X, X, Y and column 2 holds 5 in all three rows;
                                                // row 0 gets a rowspan 2 cell, row 1 is skipped and
                                                // row 2 is a plain cell.
                                                if (!(r > 0 && c > 0 && oDS.Tables[i].Rows[r][1].ToString() == oDS.Tables[i].Rows[r - 1][1].ToString() && oDS.Tables[i].Rows[r][c].ToString() == oDS.Tables[i].Rows[r - 1][c].ToString()))
                                                {
                                                    if (c > 0 && intRowSpanCount > 1)
                                                    {
                                                        strBuilder.Append("<td align=left rowspan= \"" + intRowSpanCount + "\" >" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[r][c].ToString()) + "</td>");
                                                        // Resetting here makes the next merged cell count
                                                        // from 1 again.
                                                        intRowSpanCount = 1;
                                                        intRowSpanCounter = 1;
                                                    }
                                                    else
                                                    {
                                                        strBuilder.Append("<td align=left>" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[r][c].ToString()) + "</td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // With isSrno and isColumnHeader both true, as both callers in
                                    // this page pass, only the block above writes cells. Without
                                    // column headers, a GRANDTOTAL column is left out, and a cell
                                    // whose value is GRANDTOTAL or AVAILABILITY ends the row.
                                    if (isSrno)
                                    {
                                        if (!isColumnHeader)
                                        {
                                            if (oDS.Tables[i].Columns[c].ColumnName != "GRANDTOTAL")
                                            {
                                                string strHidField = oDS.Tables[i].Rows[r][c].ToString();

                                                if (strHidField == "GRANDTOTAL" || strHidField == "AVAILABILITY")
                                                {

                                                    flag = true;
                                                }
                                                else
                                                {
                                                    strBuilder.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[r][c].ToString()) + "</td>");
                                                }
                                            }
                                        }
                                    }


                                    // With isSrno false, a column named SL is left out of the row.
                                    if (!isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            if (oDS.Tables[i].Columns[c].ColumnName != "SL")
                                            {
                                                strBuilder.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[r][c].ToString()) + "</td>");
                                            }
                                        }
                                    }



                                    if (!isSrno)
                                    {

                                        if (!isColumnHeader)
                                        {
                                            if (oDS.Tables[i].Columns[c].ColumnName != "SL")
                                            {
                                                if (oDS.Tables[i].Columns[c].ColumnName != "GRANDTOTAL")
                                                {
                                                    string strHfield = oDS.Tables[i].Rows[r][c].ToString();

                                                    if (strHfield == "GRANDTOTAL" || strHfield == "AVAILABILITY")
                                                    {

                                                        flag = true;
                                                    }
                                                    else
                                                    {
                                                        strBuilder.Append("<td >" + HttpUtility.HtmlEncode(oDS.Tables[i].Rows[r][c].ToString()) + "</td>");
                                                    }
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                            strBuilder.Append("</tr>");
                        }

                    }
                    strBuilder.Append("</table>");
                    HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                }
            }
            catch (Exception ex)
            {

                export.WriteToLog("VolumePerformance.aspx.cs:In Export_Master_Report() Function", (ex.InnerException ?? ex).Message.ToString());
            }
            // Returns the text built up to this point, so an exception partway through gives a
            // shortened table.
            return strBuilder.ToString();
        }
        /// <summary>
        /// Returns the text before the first _, e.g. Q1_Vol gives Q1; a name with no _, or one
        /// starting with _, gives an empty string.
        /// </summary>
        public static string FirstString(string name)
        {
            int index = name.IndexOf("_");
            if (index > 0)
            {
                return name.Substring(0, index);
            }
            return "";
        }



        #endregion
        #endregion


        #region "Common Events"

        #region "Reset Button Click event"

        protected void btReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            lblErrorMsg.Text = string.Empty;

            // Index 0 is the prompt item. Clearing the two ViewState entries below makes a later
            // export find no data.
            ddlState.SelectedIndex = 0;
            lstDistributor.Items.Clear();
            lblTable.Text = string.Empty;

            ViewState["strCriteria"] = null;
            ViewState["dsVolumePerformance"] = null;

        }

        #endregion

        #region "lnkBtnFavorite_Click   Event"
        /// <summary>
        /// lnkBtnFavourite_Click Open pop up for Delete Link in left navigation bar.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lnkBtnFavoutrite_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Reads the timestamp suffix that btnGo_Click saved. Before any Go in this session it
            // is null, and the lookup key becomes just ControlId.
            dtTimeStamp = (string)Session["dtTimeStamp"];
            string strControlid = (string)Session["ControlId" + dtTimeStamp];
            string strToday = "";
            string heading = "Market Share Performance Report";
            string rptTitle = "";
            string strWindowAttr = "";
            // The title is the heading followed by the same timestamp format used in btnGo_Click.
            strToday = heading + System.Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
            rptTitle = strToday;
            strWindowAttr = "<Script language=javascript>mywin=window.open(\"\",\"_blank\",\"status=no,scrollbars=1,width=650,height=565,left=200,top=50\");mywin.location.href=\"AddFavouriteReport.aspx?ControlId=" + strControlid + "&RptTitle=" + rptTitle + " &selection=''&ReportHead=''&ID=" + dtTimeStamp + "\";mywin.focus();</script>";

            // Response.Write puts the script ahead of the page's rendered markup. The script opens
            // AddFavouriteReport.aspx in a popup, passing the control id, title and timestamp id
            // in the query string.
            Response.Write(strWindowAttr);
        }
        #endregion

        #endregion
        #endregion

        #region "Variable Declaration"

        /// <summary>
        /// Bound to ddlState only on the first request and not kept across postbacks.
        /// </summary>
        DataSet dsState;
        /// <summary>
        /// btnGo_Click replaces this on each run; the export handler reads its own copy back from
        /// ViewState.
        /// </summary>
        DataSet dsMarketShare = new DataSet();

        protected int soldcnt;
        protected int foccnt;
        /// <summary>
        /// Indexes of the first and last column of the header group most recently started and
        /// closed.
        /// </summary>
        protected int mergeColumnStartIndex;
        protected int mergeColumnEndIndex;

        /// <summary>
        /// False by default on each request; only the export handler sets it, just before
        /// rendering.
        /// </summary>
        protected bool IsHeader;

        protected bool isMergingIncomplete;
        /// <summary>
        /// The rowspan size for the cell being written and the look-ahead offset used while
        /// counting; Export_Master_Report resets both to 1 at the start of each render.
        /// </summary>
        protected int intRowSpanCount;
        protected int intRowSpanCounter;

        protected string strFileName;
        protected string ReportTitle;
        protected string contentType = string.Empty;
        protected string strExtension;
        /// <summary>
        /// Session key suffix built in btnGo_Click and read back from Session in
        /// lnkBtnFavoutrite_Click.
        /// </summary>
        protected string dtTimeStamp;

        /// <summary>
        /// Connection and commands for the rights check in Page_Load; cmd is reused by the
        /// distributor list and report queries.
        /// </summary>
        protected OdbcConnection conUrl;
        protected OdbcCommand cmdUrl;
        protected OdbcCommand cm;
        protected OdbcCommand cmd;
        protected OdbcCommand insertCommand;
        #endregion



    }
}
