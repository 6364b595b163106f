/*
 * Serves a sales-analysis report page. Page_Load first checks access: a page whose URL is
 * registered in CONTROLMASTER but has no CONTROLACCESSRIGHTS row for the logged-in user is
 * redirected to Menu.aspx. Otherwise it fills the filter, grouping, date-type and unit controls
 * from SETTINGS and master tables. On the first request it also seeds session state that later
 * postbacks read: the grouped-criteria table, the filter list, the sorted group view and the
 * load-procedure command text. When a saved favourite is being edited, it restores that
 * favourite's criteria and runs report generation at once.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Security.Cryptography;
using seldaVel;



namespace seldaVel
{
    public partial class WODAnalysis : System.Web.UI.Page 
    {

        #region declatarions
        string query;
        /// <summary>
        /// Holds the filter-criteria rows loaded on first request; its table is also put in
        /// Session["dtCra"].
        /// </summary>
        DataSet dsCriteria;
        OdbcDataAdapter daCriteria;
        OdbcConnection con;
        OdbcConnection con1;

        DataTable dtCr;
        string colGroup;
        string rowGroup;

        DataSet dtset;
        OdbcCommand cm;
        /// <summary>
        /// Month number read from the FIRSTMONTH setting on every request; int.Parse throws if the
        /// setting is not numeric.
        /// </summary>
        int FirstMonth;

        OdbcCommand cmd1;
        int Colno, rowNo;
        OdbcDataReader rdr;
        string strQuery,UserId,strLoginId;
        DateTime t;
        DateTime t1;
        string excelHtml;
        Boolean IsDirectExport;
        /// <summary>
        /// Overwritten from ddlSalesfor on every load, so the default of 1 only lasts until
        /// Page_Load runs.
        /// </summary>
        int SalesFor = 1;

        /// <summary>
        /// Becomes true only when Session["EditSalesFav"] parses as true, which switches first-load
        /// handling to restoring and running a saved favourite.
        /// </summary>
        Boolean flagFav = false;

        OdbcConnection conUrl;
        OdbcCommand cmdUrl;

        #endregion


        /// <summary>
        /// Runs during the Init stage, which ASP.NET raises before Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
            
        }

        /// <summary>
        /// Doubles each single quote so the value cannot end the quoted SQL literal it is placed
        /// in, e.g. a'b becomes a''b; null gives an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Set only on the denied path, just before Page_Load returns.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Two guarded blocks: the first checks page access, the second builds the selection
        /// controls. A refusal in the first redirects and returns before the second block.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection();
                conUrl.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                // FilePath has no query string; removing every slash turns a path like
                // /app/WODAnalysis.aspx into appWODAnalysis.aspx, which is the form matched
                // against CONTROLMASTER.Url.
                String url = HttpContext.Current.Request.FilePath;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                query = "";
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

                // Denies access only when the page is registered (cmdUrl finds an Id) and the user
                // has no rights row for it; a page missing from CONTROLMASTER stays open to
                // everyone.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false skips the thread abort, and CompleteRequest ends the pipeline
                    // after the handler. The return below skips the rest of Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("WODAnalysis.aspx.cs :Page Load ","");
            
            }
            catch (Exception ex)
            {
                // Any failure during the access check, such as a missing connection or session
                // value, sends the user to a login page, chosen by whether Okta login is in use.
                if (this._IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("WODAnalysis.aspx.cs :Page Load ", ex.ToString());
               
            }

            try
            {
                // The favourite id is read only when the edit flag exists, so both session keys
                // are expected to be set together.
                if (Session["EditSalesFav"] != null)
                {
                    flagFav = System.Convert.ToBoolean(Session["EditSalesFav"].ToString());
                    strFavId = Session["FavId"].ToString();
                }
                this.Page.Header.DataBind();



                // A disabled button does not post back by itself, so the script disables it to
                // block a second click and then posts back explicitly.
                btnExportExcel.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExportExcel, ""));

                txtAreaName.Attributes.Add("readonly", "readonly");

                string lblFromDtValue = "", lblToDtValue = "";
                strLoginId = (String)Session["LoginId"];
                con = new OdbcConnection();
                con.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                con1 = new OdbcConnection();
                con1.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                con.Open();
                t = System.DateTime.Today;
                UserId = (string)Session["UserId"];
                // These year bounds, 1-Jan to 31-Dec of the current year, are only written to the
                // log; the visible date labels are set further down from the current month.
                t1 = new DateTime(t.Year, 1, 1);
                lblFromDtValue = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                lblToDtValue = "31-Dec-" + t1.Year;

                exp.WriteToLog("FromDate", lblFromDtValue);
                exp.WriteToLog("ToDate", lblToDtValue);

                Session["ErrorLocation"] = "Error in WODAnalysis.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before select query for SUBGROUPMASTER";

                // Convert.ToInt32 throws if the selected value is not numeric.
                SalesFor = Convert.ToInt32(ddlSalesfor.SelectedValue);
                lblDateMessage.Text = "";

                if (con.State == ConnectionState.Closed)
                {
                    con.Open();
                }
                cmd1 = new OdbcCommand("select name from settings where id='FIRSTMONTH'", con);
                FirstMonth = int.Parse(cmd1.ExecuteScalar().ToString());

                aceValue.ContextKey = "";


                #region if page loaded first time
                if (!Page.IsPostBack)
                {

                    string includeValidationFlag = "";
                    includeValidationFlag = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IncludeValidationFlag'");
                    // Boolean.Parse accepts only true or false, in any letter case; any other
                    // setting value throws.
                    chkIncludeDateValidation.Checked = Boolean.Parse(includeValidationFlag);

                    string active="";
                    active = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'ACTIVEFLAG'");
                    // An empty ACTIVEFLAG setting falls back to the item whose value is "1".
                    if (active == "")
                    {
                        
                        ddlActive.SelectedValue = "1";
                    }
                    else
                    {
                        ddlActive.SelectedValue = active;
                    }


                    #region
                    Session["SalesSubTotal"] = "";
                    txtAreaName.Visible = false;
                    MyLnkButton.Visible = false;
                    // Starts from day 1 of the current month; adding one month and subtracting one
                    // day lands on that month's last day, so a 30-day month gives a To label
                    // beginning with 30.
                    t1 = System.DateTime.SpecifyKind(new System.DateTime(t.Year, t.Month, 1, 0, 0, 0), DateTimeKind.Unspecified);
                    lblFromDt.Text = t1.Day + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;
                    t1 = t1.AddMonths(1);
                    t1 = t1.AddDays(-1);
                    lblToDt.Text = DateTime.DaysInMonth(t1.Year, t1.Month) + "-" + rpt.getMonthInWords(t1.Month) + "-" + t1.Year;



                    query = "";
                    // Builds the load-procedure call as text with each session value escaped, and
                    // stores it in session; it is not executed here and is written to the report
                    // log below.
                    query = "Exec [prSalesanalysisLoad] '" + EscapeSqlLiteral(strLoginId) + "','" + EscapeSqlLiteral(Session["UserAreaID"].ToString()) + "','" + EscapeSqlLiteral(Session["SelDevision"].ToString()) + "','',0";
                    Session["prSalesanalysisLoad"] = query;
                    Session["ErrorPosition"] = "Total Record For table ";


                    dtSpExecutionEndTime = System.DateTime.Now;
                    TimeSpan diff = dtSpExecutionEndTime - dtSpExecutionStartTime;

                    // Writes one comma-separated record with every field wrapped in double quotes,
                    // ending with the elapsed time as hours:minutes:seconds and the command text.
                    exp.WriteToReportLog("\"" + (string)Session["ReportTitle"] + "\",\"" + (string)Session["UserName"] + "\",\"" + System.DateTime.Now + "\",\"" +
                    string.Empty + "\",\"" + string.Empty + "\",\"" + (string)Session["wClause"] + "\",\"" + (string)Session["Criteria"] + "\",\"" +
                    dtSpExecutionStartTime.ToString("T") + "\",\"" + dtSpExecutionEndTime.ToString("T") + "\",\"" + System.DateTime.Now.ToString("T") + "\",\"" + diff.Hours + ":" + diff.Minutes + ":" + diff.Seconds + "\",\"" + query + "\"");

                    #endregion
                    LoadCompanyCriteria();
                    
                    
                    Session["ErrorPosition"] = "Total Record For table ";
                    #region DDLWodDateType
                    string[] str = null;
                    OdbcCommand cmd = new OdbcCommand("select Name from SETTINGS where Id= 'ConsiderReportDate'", con);
                    string WODReportDate = cmd.ExecuteScalar().ToString();
                    // The setting is a comma-separated list; each entry becomes an item whose
                    // value is its position, so "A,B" gives items valued "0" and "1".
                    str = WODReportDate.ToString().Split(',');
                    
                    
                    for (int i = 0; i < str.Length; i++)
                    {
                        ddlInvTP.Items.Add(new ListItem(str[i], i.ToString()));
                    }
                    #endregion

                    #region lstGroup,Select Filter
                    query = "";
                    // The same five control ids are kept out of both the grouping list and the
                    // filter list.
                    query = "select ControlName,Parameter from reportcontrolmaster where IsApplicable='1' and ControlId not in('SALESVALUE','UOM','DPARTY','PARTY','CUSTID') order by controlname";


                    ds = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "Category", query);

                    // Clears any sorted view left in session by an earlier page before the new one
                    // is stored.
                    Session.Remove("GroupID");
                    DataView dv = new DataView();
                    dv = ds.Tables["Category"].DefaultView;
                    dv.Sort = "ControlName";
                    
                    Session["GroupID"] = dv;
                    lstGroup.DataSource = dv;
                    lstGroup.DataTextField = "ControlName";
                    lstGroup.DataValueField = "Parameter";
                    lstGroup.DataBind();
                    Session["ErrorPosition"] = "Before select query on SUBGROUPMASTER for myGroup";


                    query = "";
                    query = "select ControlName,ControlId from reportcontrolmaster where isCriteria='1' and ControlId not in('SALESVALUE','UOM','DPARTY','PARTY','CUSTID') order by controlname";

                    dsCriteria = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "Criteria", query);
                    dtCr = dsCriteria.Tables["Criteria"];
                    Session["dtCra"] = dtCr;
                    ddlCriteria.DataSource = dtCr;
                    ddlCriteria.DataTextField = "ControlName";
                    ddlCriteria.DataValueField = "ControlId";
                    ddlCriteria.DataBind();
                    // Added after binding, so "Select Filter" sits at index 0 with the same text
                    // and value.
                    ddlCriteria.Items.Insert(0, "Select Filter");
                    Session["ErrorPosition"] = "After select query  for ITEMMASTER";
                    #endregion

                    #region grplist

                    dtset = new DataSet();
                    dataTable = dtset.Tables.Add("GroupList");
                    dataTable.Columns.Add("GroupId", typeof(string));
                    dataTable.Columns.Add("Name", typeof(string));
                    dataTable.Columns.Add("ID", typeof(string));
                    // Name is the primary key, so adding a second row with the same Name raises a
                    // constraint error instead of creating a duplicate criterion.
                    dataTable.PrimaryKey = new DataColumn[]{dataTable.Columns["Name"]};
                    // The table is kept in session so that later postbacks add to the same
                    // criteria list.
                    Session["grpList"] = dataTable;
                    #endregion
                    if (con.State == ConnectionState.Closed)
                    {
                        con.Open();
                    }
                    query = "";
                    query = "select AreaId from UserReportingArea where userid= ?";
                    OdbcCommand comm = new OdbcCommand(query, con);
                    comm.Parameters.Add(new OdbcParameter("userid", OdbcType.NVarChar)).Value = UserId;


                    // ExecuteScalar returns only the first column of the first row, so a user with
                    // several reporting areas gets just one of them.
                    string areaid = (string)comm.ExecuteScalar();

                    if (areaid != null)
                    {
                        query = "";
                        query = "SELECT NAME FROM SUBGROUPMASTER WHERE ID= ?";

                        OdbcCommand areacmd = new OdbcCommand(query, con);
                        areacmd.Parameters.Add(new OdbcParameter("ID", OdbcType.VarChar)).Value = areaid;
                        object subNam = areacmd.ExecuteScalar();
                        if (subNam != null && subNam != DBNull.Value)
                        {
                            string subName = subNam.ToString();
                            Session["ReportingArea"] = subName;
                            Session["ReportingAreaID"] = areaid;
                            // The "AREA:  " prefix with two spaces must be identical in the list
                            // item and in the Name column of the criteria table, so the two stay
                            // in step.
                            lstCriteria.Items.Add("AREA:  " + subName);
                            #region
                            dataTable = (DataTable)Session["grpList"];
                            DataRow row = dataTable.NewRow();
                            row["GroupID"] = "AREA";
                            row["Name"] = "AREA:  " + subName;
                            row["ID"] = areaid;
                            dataTable.Rows.Add(row);
                            Session["grpList"] = dataTable;
                            #endregion

                        }
                    }



                    string value = genObj.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                    query = "";
                    query = "select ID,UOMDescription from UOMMaster";

                    DataSet dt = genObj.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "UOMMaster", query);
                    if (dt.Tables.Count > 0)
                    {
                        ddlValueQty.DataSource = dt;
                        ddlValueQty.DataTextField = "UOMDescription";
                        ddlValueQty.DataValueField = "ID";
                        ddlValueQty.DataBind();
                        // Appended after binding, so "ReportingUnit" with value "0" is always the
                        // last choice and is the default when DefaultUOM is empty.
                        ddlValueQty.Items.Add(new ListItem("ReportingUnit", "0"));
                        if (value != "")
                        {
                            ddlValueQty.SelectedValue = value;
                        }
                        else
                        {
                            ddlValueQty.SelectedValue = "0";
                        }
                        PanelOutputIn.Visible = true;
                    }



                    // Only on the first request: restores the saved criteria when a favourite id
                    // is present and then generates the report at once, with the same sender and
                    // event arguments.
                    if (flagFav)
                    {
                        if (strFavId != "")
                        {
                            FillSalesControlsFromFavCriteria(strFavId);
                        }

                        btnGenrate_Click(sender, e);
                        btnSaveFavCriteria.Visible = true;
                    }

                }
                #endregion
                Session["ErrorPosition"] = "Before OdbcCommand()";


                #region IsExcelCriteria

                // Read on every request, so the Excel upload controls follow the setting on
                // postbacks too; an empty value hides them.
                string isExcelVal = objGen.ReturnScaler(ConfigurationManager.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'IsExcelCriteria'");
                if (isExcelVal == "")
                {
                    fuBrowseExcel.Visible = false;
                    btnUploadCriteria.Visible = false;
                }
                else
                {
                    // bool.Parse throws for anything other than true or false; that exception is
                    // not an OdbcException, so the catch below does not handle it.
                    if (bool.Parse(isExcelVal.ToLower()))
                    {
                        fuBrowseExcel.Visible = true;
                        btnUploadCriteria.Visible = true;
                    }

                    else
                    {
                        fuBrowseExcel.Visible = false;
                        btnUploadCriteria.Visible = false;
                    }
                }


                #endregion

            #region
        }
            catch (OdbcException ex)
            {

                // Only ODBC errors are caught and logged here; other exceptions leave Page_Load
                // after the finally block runs.
                exp.WriteToLog("WODAnalysis.aspx.cs :Page_Load()", ex.ToString());
            }
            finally
            {
                // Both connections are closed whether the block finished or failed, and only when
                // they are still open.
                if (con.State == ConnectionState.Open)
                {
                    con.Close();
                }
                if (con1.State == ConnectionState.Open)
                {
                    con1.Close();
                }

            }
            #endregion
        }
    }
}
