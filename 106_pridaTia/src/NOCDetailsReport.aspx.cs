/*
 * Serves a report page that filters tracker records by region, business unit, commercial owner and
 * distributor, shows the result as an HTML table, and exports it to a spreadsheet file. Page_Load
 * first checks the user's rights to this page's URL. On first load it then fills the year, quarter
 * and claim dropdowns and the cascading list boxes from one stored procedure call, keeping the
 * result sets in session. The selection handlers rebuild dependent lists with parameterised ODBC
 * queries whose placeholder count follows the number of selected ids, optionally limited to the
 * login id through a column name read from session. btnGo_Click runs the report and stores its
 * DataSet and a criteria text in session; btnExport_Click reads both back to write either an Excel
 * interop workbook or an HTML file, which is then opened in the browser through a startup script.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.Odbc;
using Excel = Microsoft.Office.Interop.Excel;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Drawing;

namespace pridaTia
{
    public partial class NOCDetailsReport : System.Web.UI.Page
    {
        #region GlobalDeclaration
        /// <summary>
        /// Both export and exp are Export instances; in this class they are used for WriteToLog
        /// calls.
        /// </summary>
        Export export = new Export();
        GenClass genClass = new GenClass();
        /// <summary>
        /// Read from the ConnectionString app setting; the first-load stored procedure call uses
        /// it, while other methods read the same setting again when they build their own
        /// connections.
        /// </summary>
        string strConnetionString = ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// Shared by every query builder and fetch method. Each builder overwrites it and returns
        /// it, so the value logged in a catch block is the last query that was built.
        /// </summary>
        string strQuery = string.Empty;
        string strLoginId = string.Empty;
        /// <summary>
        /// The excel* style strings are filled by fetchExcelCss from session values. Each is
        /// wrapped in double quotes so it can be pasted directly after "style=" in generated HTML.
        /// </summary>
        string excelHeader = string.Empty;
        string excelTitle = string.Empty;
        string excelTD = string.Empty;
        string excelTotal = string.Empty;
        string excelMainHeader = string.Empty;
        string excelTable = string.Empty;
        /// <summary>
        /// User-scope column name taken from GetColumnNameData; every query method refreshes it
        /// before building SQL.
        /// </summary>
        string strColName = string.Empty;
        /// <summary>
        /// Holds the mode-1 result of prNOCDetailsReport. It is stored in session so that later
        /// postbacks can check how many result sets the first load returned.
        /// </summary>
        DataSet dsNOCDetailDropDownData = new DataSet();
        DataTable dtRegion = new DataTable();
        DataTable dtBusiness = new DataTable();
        DataTable dtDistributor = new DataTable();
        DataTable dtColumn = new DataTable();
        DataTable dtRCM = new DataTable();
        /// <summary>
        /// Chooses which login page Page_Load's catch block redirects to. A missing setting reads
        /// as null, and Convert.ToBoolean turns a null string into false.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        Export exp = new Export();
        /// <summary>
        /// FirstMonth and currentDateTime are set only on first load, where they decide which two
        /// years the FYear list offers.
        /// </summary>
        int FirstMonth;
        DateTime currentDateTime;
        /// <summary>
        /// Created anew in every Page_Load and reused by the list-refresh methods, which open it
        /// when it is closed and close it after filling. cm and cmdUrl serve only the access check.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        OdbcCommand cm;
        #endregion GlobalDeclaration

        #region PageEvents
        /// <summary>
        /// Runs when the ucId control initialises, which happens before Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }
        /// <summary>
        /// Set when the access check redirects away. Every postback handler in this class returns
        /// at once when it is set, because Redirect with endResponse false does not stop the page
        /// lifecycle or the event handlers.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Runs in two stages: an access check against CONTROLMASTER and CONTROLACCESSRIGHTS, then
        /// page setup. Setup is done only on the first request; on postbacks the controls keep
        /// their state from view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                string strurl = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                   conUrl.Open();
                }

                // Returns a row only when the user holds a rights entry for the control whose Url
                // matches this page. The subquery picks the first matching CONTROLMASTER Id.
                string Where = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(Where, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                // The page key is the request path with every "/" removed. For example,
                // "/NOCDetailsReport.aspx" becomes "NOCDetailsReport.aspx", which is then compared
                // with CONTROLMASTER.Url.
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strurl.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strurl.Replace("/", "");

                // The user is sent away only when there is no rights row and the page is
                // registered in CONTROLMASTER. When the page has no CONTROLMASTER entry at all,
                // both scalars are null and loading continues.
                if (cm.ExecuteScalar() == null)
                {
                    if ((cmdUrl.ExecuteScalar() != null))
                    {
                        // Redirect with false plus CompleteRequest ends the request without a
                        // thread abort. Setting isAccessDenied makes the event handlers that still
                        // run do nothing, and return skips the setup stage below.
                        Response.Redirect("Menu.aspx", false);
                        HttpContext.Current.ApplicationInstance.CompleteRequest();
                        isAccessDenied = true;
                        conUrl.Close();
                        return;
                    }
                }
                conUrl.Close();

                exp.WriteToLog("NOCDetailsReport.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception raised during the access check sends the user to a login page;
                // IsOktaLogin chooses which one.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");

                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("NOCDetailsReport.aspx.cs :Page Load ", ex.ToString());
            }
            try
            {
                strLoginId = (string)Session["LoginId"];

                // Each onclick disables the button and then fires its postback through
                // GetPostBackEventReference, so the button cannot be clicked again until the page
                // comes back.
                btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
                btnExport.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnExport, "").ToString());
                btnClear.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnClear, "").ToString());
                lblErrorMsg.Text = string.Empty;
                lblErrorMsg.Visible = false;

                // Controls are populated only on first load. Postbacks rely on view state, so the
                // user's selections are not overwritten.
                if (!Page.IsPostBack)
                {
                    currentDateTime = DateTime.Today;
                    FirstMonth = 1;
                    DataTable dtYear = new DataTable();
                    DataColumn dtCol = new DataColumn("Year", typeof(int));
                    dtYear.Columns.Add(dtCol);
                    dtCol = new DataColumn("FYear", typeof(string));
                    dtYear.Columns.Add(dtCol);
                    dtYear.AcceptChanges();

                    DataRow dtRow = dtYear.NewRow();
                    // The two year rows depend on where today falls against FirstMonth. In the
                    // else branch, for a current year Y, the rows are Y-1 with text "Y-1-Y" and Y
                    // with text "Y-(Y+1)".
                    if (currentDateTime.Month < FirstMonth)
                    {
                        dtRow[0] = currentDateTime.Year - 2;
                        dtRow[1] = currentDateTime.Year - 2 + "-" + (currentDateTime.Year - 1);
                        dtYear.Rows.Add(dtRow);

                        dtRow = dtYear.NewRow();
                        dtRow[0] = currentDateTime.Year - 1;
                        dtRow[1] = currentDateTime.Year - 1 + "-" + currentDateTime.Year;
                        dtYear.Rows.Add(dtRow);
                    }
                    else
                    {
                        dtRow[0] = currentDateTime.Year - 1;
                        dtRow[1] = currentDateTime.Year - 1 + "-" + currentDateTime.Year;
                        dtYear.Rows.Add(dtRow);

                        dtRow = dtYear.NewRow();
                        dtRow[0] = currentDateTime.Year;
                        dtRow[1] = currentDateTime.Year + "-" + (currentDateTime.Year + 1);
                        dtYear.Rows.Add(dtRow);
                    }
                    dtYear.AcceptChanges();

                    DataSet dsFyear = new DataSet();
                    dsFyear.Tables.Add(dtYear);
                    dsFyear.AcceptChanges();

                    ddlFyear.DataSource = dsFyear;
                    // Year is bound as both text and value, so the list shows the plain starting
                    // year and the FYear range column is not displayed.
                    ddlFyear.DataTextField = "Year";
                    ddlFyear.DataValueField = "Year";
                    ddlFyear.DataBind();
                    ddlFyear.Items.Insert(0, new ListItem("Select FYear"));

                    // Index 0 is the "Select FYear" prompt inserted above, so index 2 is the
                    // second year row. In the else branch of the year logic that row is the
                    // current year.
                    ddlFyear.SelectedIndex = 2;

                    string strCurrentMonth = string.Empty;
                    // "MMM" gives the abbreviated month name of the current culture, uppercased so
                    // it can match the Qtr lists such as "APR,MAY,JUN". Under a culture whose
                    // abbreviations differ from these, no row matches and the prompt stays
                    // selected.
                    strCurrentMonth = DateTime.Now.ToString("MMM").ToUpper();

                    DataTable dtPeriod = GetNOCQuarter();
                    DataSet dsScheme = new DataSet();
                    dsScheme.Tables.Add(dtPeriod);
                    dsScheme.AcceptChanges();

                    ddlPeriod.DataSource = dsScheme;
                    ddlPeriod.DataTextField = "Name";
                    ddlPeriod.DataValueField = "Id";
                    ddlPeriod.DataBind();
                    ddlPeriod.Items.Insert(0, new ListItem("Select Qtr"));

                    // Quarter row i maps to SelectedIndex i+1 because the prompt sits at index 0.
                    // For example, "MAY" is found in row 1 ("APR,MAY,JUN"), so index 2 selects
                    // "APR-JUN".
                    if (dtPeriod.Rows[0]["Qtr"].ToString().Contains(strCurrentMonth))
                    {
                        ddlPeriod.SelectedIndex = 1;
                    }
                    else if (dtPeriod.Rows[1]["Qtr"].ToString().Contains(strCurrentMonth))
                    {
                        ddlPeriod.SelectedIndex = 2;
                    }
                    else if (dtPeriod.Rows[2]["Qtr"].ToString().Contains(strCurrentMonth))
                    {
                        ddlPeriod.SelectedIndex = 3;
                    }
                    else if (dtPeriod.Rows[3]["Qtr"].ToString().Contains(strCurrentMonth))
                    {
                        ddlPeriod.SelectedIndex = 4;
                    }
                    else
                    {
                        ddlPeriod.SelectedIndex = 0;
                    }

                    // Mode-1 call: all filters are empty and the last argument is 1. The result
                    // sets are read by position below as region, business, distributor, column
                    // name and, optionally, RCM.
                    using (OdbcConnection conn = new OdbcConnection(strConnetionString))
                    {
                        strQuery = "exec prNOCDetailsReport ?,?,?,?,?,?,?,?,?";
                        OdbcCommand cmd = new OdbcCommand(strQuery, conn);
                        cmd.Parameters.AddWithValue("?", strLoginId);
                        cmd.Parameters.AddWithValue("?", "");
                        cmd.Parameters.AddWithValue("?", "");
                        cmd.Parameters.AddWithValue("?", "");
                        cmd.Parameters.AddWithValue("?", "");
                        cmd.Parameters.AddWithValue("?", "");
                        cmd.Parameters.AddWithValue("?", "");
                        cmd.Parameters.AddWithValue("?", "");
                        cmd.Parameters.AddWithValue("?", 1);
                        conn.Open();
                        OdbcDataAdapter adpt = new OdbcDataAdapter(cmd);
                        adpt.Fill(dsNOCDetailDropDownData);
                    }
                    export.WriteToLog("NOCSummaryReport.aspx page, btnGo_Click function Info strQuery - ", strQuery);
                    // Stored in session before the row check, so lstBusiness_SelectedIndexChanged
                    // can read Tables.Count even when the region table is empty.
                    Session["dsNOCDetailDropDownData"] = dsNOCDetailDropDownData;

                    // The lists and the column name are bound only when the region result has
                    // rows. Tables 1 to 3 are read by index, so at least four result sets are
                    // expected in that case.
                    if (dsNOCDetailDropDownData.Tables[0].Rows.Count > 0)
                    {
                        dtRegion = dsNOCDetailDropDownData.Tables[0]; // Region
                        dtBusiness = dsNOCDetailDropDownData.Tables[1]; // Business
                        dtDistributor = dsNOCDetailDropDownData.Tables[2]; // Distributor.
                        dtColumn = dsNOCDetailDropDownData.Tables[3]; // Column Name

                        // This session table is what every query builder reads through
                        // GetColumnNameData to add the per-user filter.
                        Session["dtColName"] = dtColumn;

                        getRegion(dtRegion);
                        getBusiness(dtBusiness);
                        getRDS(dtDistributor);

                        // The fifth result set is optional. Without it the RCM list stays unbound,
                        // and lstBusiness_SelectedIndexChanged skips refreshing it.
                        if (dsNOCDetailDropDownData.Tables.Count > 4)
                        {
                            dtRCM = dsNOCDetailDropDownData.Tables[4]; // RCM
                            getRCM(dtRCM);
                        }
                    }


                    //Claim Status
                    DataTable dtClaimStatus = new DataTable();
                    // For claim status, Id holds the long sentence and Name the short label.
                    // btnGo_Click sends the Id (SelectedValue) to the procedure and shows the
                    // label in the criteria text.
                    dtClaimStatus.Columns.Add("Id", typeof(String));
                    dtClaimStatus.Columns.Add("Name", typeof(String));

                    dtClaimStatus.Rows.Add("I have pending claims", "Pending");
                    dtClaimStatus.Rows.Add("I do not have pending claims", "No Pending");

                    dtClaimStatus.AcceptChanges();
                    DataSet dsClaimStatus = new DataSet();
                    dsClaimStatus.Tables.Add(dtClaimStatus);
                    dsClaimStatus.AcceptChanges();

                    ddlClaimStatus.DataSource = dsClaimStatus;
                    ddlClaimStatus.DataTextField = "Name";
                    ddlClaimStatus.DataValueField = "Id";
                    ddlClaimStatus.DataBind();
                    ddlClaimStatus.Items.Insert(0, new ListItem("Select claim status"));

                    //Claim Ageing
                    DataTable dtClaimAgeing = new DataTable();
                    // For claim ageing, Id and Name are identical; btnGo_Click sends the item text
                    // to the procedure.
                    dtClaimAgeing.Columns.Add("Id", typeof(String));
                    dtClaimAgeing.Columns.Add("Name", typeof(String));

                    dtClaimAgeing.Rows.Add("Current Quarter", "Current Quarter");
                    dtClaimAgeing.Rows.Add("Previous Quarter", "Previous Quarter");


                    dtClaimAgeing.AcceptChanges();
                    DataSet dsClaimAgeing = new DataSet();
                    dsClaimAgeing.Tables.Add(dtClaimAgeing);
                    dsClaimAgeing.AcceptChanges();

                    ddlClaimAgeing.DataSource = dsClaimAgeing;
                    ddlClaimAgeing.DataTextField = "Name";
                    ddlClaimAgeing.DataValueField = "Id";
                    ddlClaimAgeing.DataBind();
                    ddlClaimAgeing.Items.Insert(0, new ListItem("Select claim ageing"));
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The page still renders with whatever controls were
                // bound before the failure.
                export.WriteToLog("NOCDetailsReport.aspx.cs page, Page_Load event", ex.Message);
            }
        }
        /// <summary>
        /// Builds the distributor query for getRDS(string). For ids "R1,R2" with a user column set,
        /// the result is "... Region in (?,? ) and &lt;col&gt; = ?  order by [Name of the RDS]".
        /// </summary>
        public string gerRDSQuery(string strRegionIds)
        {
            strColName = GetColumnNameData();
            if (string.IsNullOrEmpty(strRegionIds))
            {
                strQuery = "select Distinct [ECC code] as Id, [Name of the RDS] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0";
            }
            else
            {
                // One placeholder is added per element after splitting on commas. The caller must
                // add exactly that many parameters, in the same order.
                string[] arrId = strRegionIds.Split(',');

                strQuery = "select Distinct [ECC code] as Id, [Name of the RDS] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0 and Region in (";
                for (int i = 0; i < arrId.Length; i++)
                {
                    strQuery += "?,";
                }
                // TrimEnd drops the comma left by the last "?," before the list is closed.
                strQuery = strQuery.TrimEnd(',');
                strQuery += " )";
            }

            // The user filter comes after the IN list, so its parameter (the login id) must be
            // added last.
            if (!string.IsNullOrEmpty(strColName))
            {
                strQuery += " and " + strColName + " = ? ";
            }

            strQuery += " order by [Name of the RDS] ";

            return strQuery;
        }
        /// <summary>
        /// Manual Fyear & period
        /// </summary>
        DataTable GetNOCQuarter()
        {
            DataTable dtQuarter = new DataTable();
            try
            {
                dtQuarter.Columns.Add("Name");
                dtQuarter.Columns.Add("ID");
                dtQuarter.Columns.Add("QtrNo");
                dtQuarter.Columns.Add("Qtr");
                dtQuarter.Columns.Add("QtrMonthNo");
                dtQuarter.Rows.Add("JAN-MAR", "MAR", "Q1", "JAN,FEB,MAR", "1,2,3");
                dtQuarter.Rows.Add("APR-JUN", "JUN", "Q2", "APR,MAY,JUN", "4,5,6");
                dtQuarter.Rows.Add("JUL-SEP", "SEP", "Q3", "JUL,AUG,SEP", "7,8,9");
                dtQuarter.Rows.Add("OCT-DEC", "DEC", "Q4", "OCT,NOV,DEC", "10,11,12");
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCSummaryReport.aspx.cs GetNOCQuarter", ex.ToString());
            }
            return dtQuarter;
        }
        /// <summary>
        /// Joins the selected region values with commas, then refreshes the business and
        /// distributor lists for those regions. The joined string is kept in ViewState for the
        /// business handler.
        /// </summary>
        protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strRegionIds = string.Empty;
            try
            {

                foreach (ListItem itm in lstRegion.Items)
                {
                    if (itm.Selected)
                    {
                        strRegionIds = strRegionIds + itm.Value + ",";
                    }
                }

                if (!string.IsNullOrEmpty(strRegionIds))
                {
                    // Drops the trailing comma. When nothing is selected the string stays empty,
                    // and both lists reload without a region filter.
                    strRegionIds = strRegionIds.Substring(0, strRegionIds.Length - 1);
                }
                getBusiness(strRegionIds);
                getRDS(strRegionIds);

                // lstBusiness_SelectedIndexChanged reads this value to combine the region
                // selection with the business selection when it rebuilds distributors.
                ViewState["Region"] = strRegionIds;
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs page, ddlRegion_SelectedIndexChanged event", ex.Message);
            }
        }
        protected void getRegion(DataTable Region)
        {
            lstRegion.DataSource = Region;
            lstRegion.DataValueField = "Id";
            lstRegion.DataTextField = "Name";
            lstRegion.DataBind();
        }
        /// <summary>
        /// Builds the business-unit query with the same shape as gerRDSQuery: an optional Region IN
        /// list, an optional user filter, then ordering by [Business unit].
        /// </summary>
        public string GetBusinessQuery(string strRegionIds)
        {
            strColName = GetColumnNameData();
            if (string.IsNullOrEmpty(strRegionIds))
            {
                strQuery = "select Distinct [Business unit] as Id, [Business unit] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0";
            }
            else
            {
                strQuery = "select Distinct [Business unit] as Id, [Business unit] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0 and Region in (";
                string[] arrId = strRegionIds.Split(',');

                for (int i = 0; i < arrId.Length; i++)
                {
                    strQuery += "?,";
                }
                strQuery = strQuery.TrimEnd(',');
                strQuery += " )";
            }

            if (!string.IsNullOrEmpty(strColName))
            {
                strQuery += " and " + strColName + " = ?";
            }

            strQuery += " order by [Business unit] ";

            return strQuery;
        }
        /// <summary>
        /// Runs the GetBusinessQuery SQL on conUrl and rebinds lstBusiness. Parameters are added in
        /// placeholder order: region ids first, then the login id.
        /// </summary>
        protected void getBusiness(string strRegionIds)
        {
            try
            {
                strColName = GetColumnNameData();
                strQuery = GetBusinessQuery(strRegionIds);

                OdbcCommand cmd = new OdbcCommand();
                cmd.CommandText = strQuery;
                cmd.Connection = conUrl;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                if (!string.IsNullOrEmpty(strRegionIds))
                {
                    string[] arrId = strRegionIds.Split(',');
                    for (int i = 0; i < arrId.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("?", arrId[i]);
                    }
                }
                // The login id is bound under the same condition the builder uses to append "<col>
                // = ?", which keeps the placeholder and parameter counts equal.
                if (!string.IsNullOrEmpty(strColName))
                {
                    cmd.Parameters.AddWithValue("?", strLoginId);
                }

                DataSet ds = new DataSet();
                using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                {
                    da.Fill(ds);
                }

                if (conUrl.State == ConnectionState.Open)
                {
                    conUrl.Close();
                }
                lstBusiness.DataSource = ds;
                lstBusiness.DataValueField = "Id";
                lstBusiness.DataTextField = "Name";
                lstBusiness.DataBind();
            }
            catch (Exception exq)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs page, getBusiness method with string input type strQuery-" + strQuery, exq.Message);
            }
        }
        /// <summary>
        /// Used on first load to bind the business table returned by the stored procedure directly.
        /// </summary>
        private void getBusiness(DataTable dtBusiness)
        {
            try
            {
                lstBusiness.DataSource = dtBusiness;
                lstBusiness.DataValueField = "Id";
                lstBusiness.DataTextField = "Name";
                lstBusiness.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs page, getBusiness method with Datatable input type", ex.Message);
            }
        }
        /// <summary>
        /// Refreshes the RCM list (when the first load returned one) and the distributor list from
        /// the selected business units, combined with any region selection remembered in ViewState.
        /// </summary>
        protected void lstBusiness_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strBusinessIds = string.Empty;
            string strRegionIds = string.Empty;
            try
            {
                // The session copy from the first load is needed here. If the session has been
                // lost, the cast yields null, the Tables access throws, and the catch logs the
                // error.
                dsNOCDetailDropDownData = (DataSet)Session["dsNOCDetailDropDownData"];

                foreach (ListItem itm in lstBusiness.Items)
                {
                    if (itm.Selected)
                    {
                        strBusinessIds = strBusinessIds + itm.Value + ",";
                    }
                }

                if (!string.IsNullOrEmpty(strBusinessIds))
                {
                    strBusinessIds = strBusinessIds.Substring(0, strBusinessIds.Length - 1);
                }
                // The RCM list is refreshed only when the first load returned a fifth result set.
                if (dsNOCDetailDropDownData.Tables.Count > 4)
                {
                    getRCM(strBusinessIds);
                }
                // Both branches call the same overload; the first passes the remembered regions
                // and the second passes an empty string.
                if (ViewState["Region"] != null && !string.IsNullOrEmpty(ViewState["Region"].ToString()))
                {
                    strRegionIds = ViewState["Region"].ToString();
                    getRDS(strRegionIds, strBusinessIds);
                }
                else
                {
                    getRDS(strRegionIds, strBusinessIds);
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs page, lstBusiness_SelectedIndexChanged event", ex.Message);
            }
        }
        /// <summary>
        /// Has three cases: business units only; business units and regions (business placeholders
        /// first); or neither filter. For business "B1,B2" and region "R1" the IN part is
        /// "[Business unit] in (?,?) and Region in (?)". Regions given without any business fall
        /// into the third case.
        /// </summary>
        public string getRDSQury(string strRegion, string strBusiness)
        {
            strColName = GetColumnNameData();
            if ((string.IsNullOrEmpty(strRegion)) && !string.IsNullOrEmpty(strBusiness))
            {
                string[] arrRCMId = strBusiness.Split(',');

                strQuery = "select Distinct [ECC code] as Id, [Name of the RDS] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0 and [Business unit] in (";
                for (int i = 0; i < arrRCMId.Length; i++)
                {
                    strQuery += "?,";
                }
                strQuery = strQuery.TrimEnd(',');
                strQuery += ")";
            }
            else if (!string.IsNullOrEmpty(strRegion) && !string.IsNullOrEmpty(strBusiness))
            {
                string[] arrRCMId = strBusiness.Split(',');
                string[] arrRegionId = strRegion.Split(',');

                strQuery = "select Distinct [ECC code] as Id, [Name of the RDS] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0 and [Business unit] in (";
                for (int i = 0; i < arrRCMId.Length; i++)
                {
                    strQuery += "?,";
                }
                strQuery = strQuery.TrimEnd(',');
                strQuery += ") and Region in (";

                for (int i = 0; i < arrRegionId.Length; i++)
                {
                    strQuery += "?,";
                }
                strQuery = strQuery.TrimEnd(',');
                strQuery += ")";
            }
            else
            {
                // Also covers the case where both inputs are empty. The user filter is then
                // appended right after the IsDelete condition.
                strQuery = "select Distinct [ECC code] as Id, [Name of the RDS] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0 ";
            }

            if (!string.IsNullOrEmpty(strColName))
            {
                strQuery += " and " + strColName + " = ?";
            }

            strQuery += " order by [Name of the RDS] ";

            return strQuery;
        }
        /// <summary>
        /// Used on first load to bind the distributor table returned by the stored procedure.
        /// </summary>
        private void getRDS(DataTable dtDistributor)
        {
            try
            {
                lstDistributor.DataSource = dtDistributor;
                lstDistributor.DataValueField = "Id";
                lstDistributor.DataTextField = "Name";
                lstDistributor.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs page, getRDS method with Datatable input type", ex.Message);
            }
        }
        /// <summary>
        /// Runs gerRDSQuery's SQL and rebinds lstDistributor. Region ids are bound first, then the
        /// login id. The finally block closes conUrl whether or not the fill succeeds.
        /// </summary>
        private void getRDS(string strRegionIds)
        {
            try
            {
                strColName = GetColumnNameData();
                strQuery = gerRDSQuery(strRegionIds);
                OdbcCommand cmd = new OdbcCommand();
                cmd.CommandText = strQuery;
                cmd.Connection = conUrl;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                if (!string.IsNullOrEmpty(strRegionIds))
                {
                    string[] arrId = strRegionIds.Split(',');
                    for (int i = 0; i < arrId.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("?", arrId[i]);
                    }
                }

                if (!string.IsNullOrEmpty(strColName))
                {
                    cmd.Parameters.AddWithValue("?", strLoginId);
                }

                DataSet ds = new DataSet();
                using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                {
                    da.Fill(ds);
                }

                lstDistributor.DataSource = ds;
                lstDistributor.DataValueField = "Id";
                lstDistributor.DataTextField = "Name";
                lstDistributor.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs page, getRDS method strQuery" + strQuery, ex.Message);
            }
            finally
            {
                if (conUrl.State == ConnectionState.Open)
                {
                    conUrl.Close();
                }
            }
        }
        /// <summary>
        /// Runs getRDSQury's SQL. Parameters follow the same case split as the builder, with
        /// business ids added before region ids so they line up with the placeholders. conUrl is
        /// closed in finally.
        /// </summary>
        private void getRDS(string strRegion, string strBusiness)
        {
            try
            {
                strColName = GetColumnNameData();
                strQuery = getRDSQury(strRegion, strBusiness);

                OdbcCommand cmd = new OdbcCommand();
                cmd.CommandText = strQuery;
                cmd.Connection = conUrl;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                if ((string.IsNullOrEmpty(strRegion)) && !string.IsNullOrEmpty(strBusiness))
                {
                    string[] arrBusinessId = strBusiness.Split(',');

                    for (int i = 0; i < arrBusinessId.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("?", arrBusinessId[i]);
                    }
                }
                else if (!string.IsNullOrEmpty(strRegion) && !string.IsNullOrEmpty(strBusiness))
                {
                    string[] arrBusinessId = strBusiness.Split(',');
                    string[] arrRegionId = strRegion.Split(',');

                    for (int i = 0; i < arrBusinessId.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("?", arrBusinessId[i]);
                    }

                    for (int i = 0; i < arrRegionId.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("?", arrRegionId[i]);
                    }
                }

                if (!string.IsNullOrEmpty(strColName))
                {
                    cmd.Parameters.AddWithValue("?", strLoginId);
                }

                DataSet ds = new DataSet();
                using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                {
                    da.Fill(ds);
                }

                lstDistributor.DataSource = ds;
                lstDistributor.DataValueField = "Id";
                lstDistributor.DataTextField = "Name";
                lstDistributor.DataBind();
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs page, getRDS method", ex.Message);
            }
            finally
            {
                if (conUrl.State == ConnectionState.Open)
                {
                    conUrl.Close();
                }
            }
        }
        /// <summary>
        /// Used on first load to bind the fifth result set when the procedure returns it.
        /// </summary>
        private void getRCM(DataTable dtRCM)
        {
            try
            {
                lstRCM.DataSource = dtRCM;
                lstRCM.DataValueField = "Id";
                lstRCM.DataTextField = "Name";
                lstRCM.DataBind();
            }
            catch (Exception exq)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs page, getRCM Method with datatable input type", exq.Message);
            }
        }
        /// <summary>
        /// Runs getRCMQuery's SQL for the selected business units: business ids first, then the
        /// login id. It then rebinds lstRCM.
        /// </summary>
        private void getRCM(string strBusiness)
        {
            try
            {
                strColName = GetColumnNameData();
                strQuery = getRCMQuery(strBusiness);
                OdbcCommand cmd = new OdbcCommand();
                cmd.CommandText = strQuery;
                cmd.Connection = conUrl;

                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                if (!string.IsNullOrEmpty(strBusiness))
                {
                    string[] arrId = strBusiness.Split(',');
                    for (int i = 0; i < arrId.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("?", arrId[i]);
                    }
                }

                if (!string.IsNullOrEmpty(strColName))
                {
                    cmd.Parameters.AddWithValue("?", strLoginId);
                }
                DataSet ds = new DataSet();
                using (OdbcDataAdapter da = new OdbcDataAdapter(cmd))
                {
                    da.Fill(ds);
                }

                if (conUrl.State == ConnectionState.Open)
                {
                    conUrl.Close();
                }
                lstRCM.DataSource = ds;
                lstRCM.DataValueField = "Id";
                lstRCM.DataTextField = "Name";
                lstRCM.DataBind();
            }
            catch (Exception exq)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs page, getRCM Method", exq.Message);
            }
        }
        /// <summary>
        /// Builds the commercial-owner query: an optional [Business unit] IN list, then the
        /// optional user filter, ordered by [RCM].
        /// </summary>
        public string getRCMQuery(string strBusiness)
        {
            strColName = GetColumnNameData();
            if (string.IsNullOrEmpty(strBusiness))
            {
                strQuery = "select Distinct [RCM ID] as Id, [RCM] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0";
            }
            else
            {
                strQuery = "select Distinct [RCM ID] as Id, [RCM] as Name from Tracker_10 where ISNULL(IsDelete,0) = 0 and [Business unit] in (";
                string[] arrId = strBusiness.Split(',');
                for (int i = 0; i < arrId.Length; i++)
                {
                    strQuery += "?,";
                }
                strQuery = strQuery.TrimEnd(',');
                strQuery += ")";
            }

            if (!string.IsNullOrEmpty(strColName))
            {
                strQuery += " and " + strColName + " = ?";
            }

            strQuery += " order by [RCM] ";

            return strQuery;
        }
        /// <summary>
        /// Collects every filter, builds a readable criteria string, runs the mode-2 procedure
        /// call, and renders the rows as HTML. The DataSet and the criteria are saved in session
        /// for btnExport_Click.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strRegionIds = string.Empty;
            string strBusinessIds = string.Empty;
            string strRCMIds = string.Empty;
            string strRDSId = string.Empty;
            string strClmAging = string.Empty;
            string strClmSts = string.Empty;
            string period = string.Empty;
            DataSet dsNocDetailLst = new DataSet();
            string strCriteria = string.Empty;
            string strTEMP = string.Empty;

            lblReport.Text = "";
            OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
            try
            {
                bool isProcess = true;
                lblErrorMsg.Visible = false;
                // Both dropdowns must have a choice other than the prompt at index 0. Otherwise
                // the message is shown and no query runs.
                if (ddlFyear.SelectedIndex <= 0 || ddlPeriod.SelectedIndex <= 0)
                {
                    lblErrorMsg.Text = "Please select fyear";
                    lblErrorMsg.Visible = true;
                    isProcess = false;
                }
                if (isProcess)
                {
                    lblErrorMsg.Text = string.Empty;
                    strTEMP = string.Empty;
                    // Example: regions A and B selected, with no business or owner chosen, gives
                    // "Region:[A,B], Business unit:All, Commercial owner:All". FYear and Period
                    // parts are then appended after commas.
                    strCriteria = "Region:";
                    foreach (ListItem itm in lstRegion.Items)
                    {
                        if (itm.Selected)
                        {
                            strRegionIds = strRegionIds + itm.Value + ",";
                            strTEMP = strTEMP + itm.Text + ",";
                        }
                    }
                    if (strRegionIds.Length > 0)
                    {
                        strRegionIds = strRegionIds.Substring(0, strRegionIds.Length - 1);
                        strTEMP = strTEMP.Substring(0, strTEMP.Length - 1);
                        strCriteria = strCriteria + "[" + strTEMP + "],";
                    } else { strCriteria += "All,"; }

                    strTEMP = string.Empty;
                    strCriteria += " Business unit:";
                    foreach (ListItem itm in lstBusiness.Items)
                    {
                        if (itm.Selected)
                        {
                            strBusinessIds = strBusinessIds + itm.Value + ",";
                            strTEMP = strTEMP + itm.Text + ",";
                        }
                    }
                    if (strBusinessIds.Length > 0)
                    {
                        strBusinessIds = strBusinessIds.Substring(0, strBusinessIds.Length - 1);
                        strTEMP = strTEMP.Substring(0, strTEMP.Length - 1);
                        strCriteria = strCriteria + "[" + strTEMP + "],";
                    } else { strCriteria += "All,"; }

                    strTEMP = string.Empty;
                    strCriteria += " Commercial owner:";
                    foreach (ListItem itm in lstRCM.Items)
                    {
                        if (itm.Selected)
                        {
                            strRCMIds = strRCMIds + itm.Value + ",";
                            strTEMP = strTEMP + itm.Text + ",";
                        }
                    }
                    if (strRCMIds.Length > 0)
                    {
                        strRCMIds = strRCMIds.Substring(0, strRCMIds.Length - 1);
                        strTEMP = strTEMP.Substring(0, strTEMP.Length - 1);
                        strCriteria = strCriteria + "[" + strTEMP + "],";
                    } else { strCriteria += "All"; }
                    // Distributor ids are sent to the procedure but are not added to the criteria
                    // text.
                    foreach (ListItem itm in lstDistributor.Items)
                    {
                        if (itm.Selected)
                        {
                            strRDSId = strRDSId + itm.Value + ",";
                        }
                    }
                    if (strRDSId.Length > 0)
                    {
                        strRDSId = strRDSId.Substring(0, strRDSId.Length - 1);
                    }

                    // Claim ageing passes the item text, while claim status below passes
                    // SelectedValue, which is the long sentence from Page_Load.
                    if (ddlClaimAgeing.SelectedIndex > 0)
                    {
                        strClmAging = ddlClaimAgeing.SelectedItem.ToString();
                        strCriteria = strCriteria + ",Claim Ageing : " + ddlClaimAgeing.SelectedItem.ToString();
                    }

                    if (ddlClaimStatus.SelectedIndex > 0)
                    {
                        strClmSts = ddlClaimStatus.SelectedValue.ToString();
                        strCriteria = strCriteria + ",Claim Status : " + ddlClaimStatus.SelectedItem.ToString();
                    }

                    if (ddlFyear.SelectedIndex > 0)
                    {
                        strCriteria = strCriteria + ",FYear : " + ddlFyear.SelectedItem.ToString();
                    }

                    if (ddlPeriod.SelectedIndex > 0)
                    {
                        strCriteria = strCriteria + ", Period : " + ddlPeriod.SelectedItem.ToString();
                    }

                    // The period is the quarter's end month plus the year. For example, "APR-JUN"
                    // with year Y gives "JUN-Y".
                    string strPrd = ddlPeriod.SelectedItem.ToString();
                    period = strPrd.Split('-')[1] + "-" + ddlFyear.SelectedItem.ToString();


                    SqlConnection conn2 = new SqlConnection(ConfigurationManager.AppSettings["SqlConnectionString"]);
                    using (OdbcConnection conNocDetailLst = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]))
                    {
                        // Mode 2 of the same procedure returns the report rows, and the ids are
                        // passed as comma-joined strings.
                        strQuery = "exec prNOCDetailsReport ?,?,?,?,?,?,?,?,?";
                        OdbcCommand cmd = new OdbcCommand(strQuery, conn);
                        cmd.Parameters.AddWithValue("?", strLoginId);
                        cmd.Parameters.AddWithValue("?", strRegionIds);
                        cmd.Parameters.AddWithValue("?", strBusinessIds);
                        cmd.Parameters.AddWithValue("?", strRCMIds);
                        cmd.Parameters.AddWithValue("?", period);
                        cmd.Parameters.AddWithValue("?", strRDSId);
                        cmd.Parameters.AddWithValue("?", strClmAging);
                        cmd.Parameters.AddWithValue("?", strClmSts);
                        cmd.Parameters.AddWithValue("?", 2);

                        conNocDetailLst.Open();

                        //Execute Adapter
                        OdbcDataAdapter adpt = new OdbcDataAdapter(cmd);
                        // Filling DSet
                        adpt.SelectCommand.CommandTimeout = 0;
                        // CommandTimeout 0, set just above, removes the time limit. The rows go
                        // into a table named "Data", which is Tables[0].
                        adpt.Fill(dsNocDetailLst, "Data");
                        export.WriteToLog("NOCDetailsReport.aspx page, btnGo_Click function Info strQuery - ", strQuery);
                    }
                    // Stored even when there are no rows, so a later export reads whatever the
                    // last run produced.
                    Session["dsNOCDetailsReport"] = dsNocDetailLst;
                    if (dsNocDetailLst.Tables[0].Rows.Count > 0)
                    {
                        // Besides building the markup, this call records the flagged row indexes
                        // in ViewState for the Excel export.
                        string strHTML = ConvertDataTableToHTMLReport(dsNocDetailLst.Tables[0]);
                        lblReport.Text = strHTML;
                    }
                    else
                    {
                        lblErrorMsg.Text = "Record not found.";
                        lblErrorMsg.Visible = true;
                    }

                    // Kept for export, where it becomes a header line in both the HTML file and
                    // the workbook.
                    Session["NOCDetailsReportCriteria"] = strCriteria;
                }
            }
            catch (Exception exq)
            {
                export.WriteToLog("NOCDetailsReport.aspx page, btnGo_Click function", exq.Message);
            }
        }
        /// <summary>
        /// Resets the filters and the result. FYear returns to index 2 as on first load, but the
        /// period goes to the prompt instead of the current quarter.
        /// </summary>
        protected void btnClear_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            lstRegion.ClearSelection();
            lstBusiness.ClearSelection();
            lstRCM.ClearSelection();
            lstDistributor.ClearSelection();
            ddlClaimAgeing.SelectedIndex = 0;
            ddlClaimStatus.SelectedIndex = 0;
            Session["dsNOCDetailsReport"] = null;
            lblErrorMsg.Text = string.Empty;
            lblReport.Text = string.Empty;
            ddlFyear.SelectedIndex = 2;
            ddlPeriod.SelectedIndex = 0;

            Session["NOCDetailsReportCriteria"] = null;

            // Clears the flagged rows so a later export does not colour rows taken from an earlier
            // result.
            ViewState["lstRowNo"] = null;
        }
        /// <summary>
        /// Writes the last result from session to a file under ManualExcelsheet, then makes the
        /// browser open it. The Excel interop route is used only for xlsx with IsExcel true;
        /// otherwise an HTML table is written and, when IsExcel is true, converted by Excel.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet dsExport = (DataSet)Session["dsNOCDetailsReport"];
            Session["ErrorLocation"] = "Error in NOCDetailsReport.aspx.cs :btnExport_Click()";
            Session["ErrorPosition"] = "Before Export()";
            bool isExport = false;
            string strFilename = string.Empty;
            string filePathName = string.Empty;
            string strFileExtension = string.Empty;
            string strExcelPath = string.Empty;
            string strActualFilename = string.Empty;
            string _Criteria = string.Empty;

            try
            {

                _Criteria = (string)Session["NOCDetailsReportCriteria"];

                // The name is UserName + "_NOCDetails_" + a stamp in yyyyMMMddhhmmss. "hh" is a
                // 12-hour clock, so morning and evening exports at the same clock time produce the
                // same stamp.
                strFilename = (string)Session["UserName"] + "_NOCDetails_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"));
                strActualFilename = strFilename + ".xls";
                // Session["IsExcel"] must be set here. This handler's catch takes only
                // OdbcException, so other exceptions leave the method.
                isExport = Convert.ToBoolean(Session["IsExcel"].ToString());
                string CompanyName = "NOC Details";

                // A FileExtension entry in the Settings table replaces the default ".xls"; an
                // empty result keeps ".xls".
                strFileExtension = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='FileExtension'");
                if (!string.IsNullOrEmpty(strFileExtension))
                {
                    strActualFilename = strFilename + "." + strFileExtension;
                }

                string strFilePath = Server.MapPath("~/ManualExcelsheet");
                filePathName = Path.Combine(strFilePath, strActualFilename);
                // An existing file of the same name is deleted so the AppendText call below starts
                // from an empty file.
                if (File.Exists(filePathName))
                {
                    File.Delete(filePathName);
                }
                // A relative URL for the same file, used in window.open.
                strExcelPath = "ManualExcelsheet/" + strActualFilename;
                export.WriteToLog("NOCDetailsReport.aspx.cs :btnExport_Click()", "strFileExtension value should be xls or xlsx  ---- " + strFileExtension);
                export.WriteToLog("Info - NOCDetailsReport.aspx.cs :btnExport_Click()", "Value of IsExcel = " + isExport);
                string strCName = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select Name from Settings where id='COMPANYNAME'");


                if (!string.IsNullOrEmpty(strFileExtension) && strFileExtension.ToLower() == "xlsx" && isExport != false)
                {
                    GenerateExcelUsingExcelObject((DataSet)Session["dsNOCDetailsReport"], filePathName, strExcelPath, strCName, CompanyName, "", "", _Criteria, true, true, string.Empty);
                }
                else
                {
                    // The HTML is written as the file body under the spreadsheet extension.
                    // SaveAsExcel then rewrites it in place as a real workbook when IsExcel is
                    // true.
                    string strHTML = ConvertDataTableToHTML(dsExport.Tables[0], CompanyName, strCName);
                    StreamWriter writer = File.AppendText(filePathName);
                    //Write this to file in tag
                    writer.WriteLine(strHTML);
                    writer.Close();
                    if (isExport != false)
                    {
                        SaveAsExcel(filePathName);
                        export.WriteToLog("Info - NOCDetailsReport.aspx.cs :btnExcel_Click()", "After Save as excel -" + filePathName);
                    }

                    // Opens the file in a window named NOCSummaryReport. The key "clientScript" is
                    // registered at most once per request, and GenerateExcelUsingExcelObject uses
                    // the same key.
                    string strChkmsg = "<script language=JavaScript>" +
                        "window.open('" + strExcelPath + "','NOCSummaryReport'," +
                        "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "</script>";
                    if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
                    {
                        ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strChkmsg);
                    }
                }

            }
            catch (OdbcException ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs :btnExcel_Click()", ex.ToString());
            }
        }

        /// <summary>
        /// Writes the first table of ds to a workbook at filePath. Rows 1–5 hold the non-empty
        /// header values merged across the data width, row 6 holds the column names, and data
        /// starts at row 7. fileName is the URL opened in the browser afterwards.
        /// </summary>
        public void GenerateExcelUsingExcelObject(DataSet ds, string filePath, string fileName, string CName, string ReportTitle, string Control, string WC, string Criteria, bool isColumnHeader, bool isSrno, string strDateFormatType)
        {
            DataTable dt = ds.Tables[0];
            export.WriteToLog("", "Dataset to Datatable");
            int exportIndex = 0;
            Excel.Application xlexcel = null;
            Excel.Workbook xlWorkBook = null;
            Excel.Worksheet xlWorkSheet = null;
            object misValue = System.Reflection.Missing.Value;
            // A new Excel instance is started on each call. DisplayAlerts is off so that saving
            // over a file at Close does not prompt.
            xlexcel = new Excel.Application();
            xlexcel.DisplayAlerts = false; // Hide alert messages
            xlexcel.SheetsInNewWorkbook = 1; // Change the number of sheets in the new workbook
            xlWorkBook = xlexcel.Workbooks.Add(misValue);
            xlWorkSheet = (Excel.Worksheet)xlWorkBook.Worksheets[1]; // First Active WorkSheet

            string fileFullPath = filePath;
            if (File.Exists(fileFullPath))
            {
                File.Delete(fileFullPath);
            }
            string completeFileUrl = fileName;

            try
            {
                fetchExcelCss();
                // The header values may be empty. Only the non-empty ones are copied, in order, to
                // the top of arrCriteriaValues.
                string[] strHeaderValues = new string[] { CName, ReportTitle, "Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss"), Control, WC, Criteria };


                // The array has one column and seven rows. Only the first five are placed on the
                // sheet by range criteriaRange.
                string[,] arrCriteriaValues = new string[strHeaderValues.Length + 1, 1];

                // The array has one more row than the table, and dataRange spans the same count,
                // so the last written sheet row is blank.
                object[,] arrRowValues = new object[dt.Rows.Count + 1, dt.Columns.Count];

                string[,] arrColumnNames = new string[1, dt.Columns.Count];
                int k = 0;
                int m = 0;
                // From btnExport_Click, Control and WC are empty. So company, title, generation
                // time and criteria fill rows 1–4 and row 5 stays empty.
                for (int l = 0; l < strHeaderValues.Length; l++)
                {
                    string strHeaderValue = strHeaderValues[l];

                    if (!string.IsNullOrEmpty(strHeaderValue))
                    {
                        arrCriteriaValues[k, m] = strHeaderValue;
                        k++;
                    }
                }

                arrColumnNames = GetColumnNameData(arrColumnNames, dt);
                arrRowValues = GetRowsData(arrRowValues, dt);

                Excel.Range criteriaRange = xlWorkSheet.Range["A1", xlWorkSheet.Range[xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[5, 1]]]; // No of Header Value
                criteriaRange.Value2 = arrCriteriaValues;
                criteriaRange.Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                criteriaRange.Font.Bold = true;

                // Rows 1–5 are each merged across as many columns as the data has, so each header
                // line spans the table.
                Excel.Range headerRow1 = xlWorkSheet.Range[xlWorkSheet.Cells[1, 1], xlWorkSheet.Cells[1, dt.Columns.Count]];
                headerRow1.Merge(Type.Missing);
                Excel.Range headerRow2 = xlWorkSheet.Range[xlWorkSheet.Cells[2, 1], xlWorkSheet.Cells[2, dt.Columns.Count]];
                headerRow2.Merge(Type.Missing);
                Excel.Range headerRow3 = xlWorkSheet.Range[xlWorkSheet.Cells[3, 1], xlWorkSheet.Cells[3, dt.Columns.Count]];
                headerRow3.Merge(Type.Missing);
                Excel.Range headerRow4 = xlWorkSheet.Range[xlWorkSheet.Cells[4, 1], xlWorkSheet.Cells[4, dt.Columns.Count]];
                headerRow4.Merge(Type.Missing);
                Excel.Range headerRow5 = xlWorkSheet.Range[xlWorkSheet.Cells[5, 1], xlWorkSheet.Cells[5, dt.Columns.Count]];
                headerRow5.Merge(Type.Missing);
                exportIndex = 6;
                Excel.Range columnHeaderRange = xlWorkSheet.Range[xlWorkSheet.Cells[exportIndex, 1], xlWorkSheet.Cells[exportIndex, dt.Columns.Count]];
                columnHeaderRange.Value2 = arrColumnNames;
                columnHeaderRange.Font.Bold = true;
                columnHeaderRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Orange);
                columnHeaderRange.Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                exportIndex++;
                // For 10 data rows, data is written to rows 7 through 17, and row 17 comes from
                // the extra empty array row.
                Excel.Range dataRange = xlWorkSheet.Range[xlWorkSheet.Cells[exportIndex, 1], xlWorkSheet.Cells[dt.Rows.Count + exportIndex, dt.Columns.Count]];
                dataRange.Value2 = arrRowValues;
                Excel.Range autoFitRange = xlWorkSheet.Range[xlWorkSheet.Cells[exportIndex, 1], xlWorkSheet.Cells[dt.Rows.Count + exportIndex, dt.Columns.Count]];
                autoFitRange.EntireColumn.AutoFit();
                System.Drawing.ColorConverter converter = new System.Drawing.ColorConverter();
                // Rows.Count + 6 is the last data row, which is row 16 for 10 rows. That row is
                // filled blue, matching the grand-total styling of the last row in the HTML
                // report.
                Excel.Range totalRowRange = xlWorkSheet.Range[xlWorkSheet.Cells[dt.Rows.Count + (exportIndex - 1), 1], xlWorkSheet.Cells[dt.Rows.Count + (exportIndex - 1), dt.Columns.Count]];
                totalRowRange.Interior.Color = System.Drawing.ColorTranslator.ToOle((System.Drawing.Color)converter.ConvertFromString("#1974D2"));
                // Borders cover only the real data rows, 7 through Rows.Count + 6.
                Excel.Range borderRange = xlWorkSheet.Range[xlWorkSheet.Cells[exportIndex, 1], xlWorkSheet.Cells[dt.Rows.Count + (exportIndex - 1), dt.Columns.Count]];
                borderRange.Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

                List<int> lstRowNo = new List<int>();

                // These indexes come from ConvertDataTableToHTMLReport and survive in ViewState
                // until the export postback. Index 0 maps to sheet row 7, which is why 7 is added.
                if (this.ViewState["lstRowNo"] != null)
                {
                    lstRowNo = (List<int>)this.ViewState["lstRowNo"];
                }
                foreach (int rowno in lstRowNo)
                {
                    xlWorkSheet.get_Range(xlWorkSheet.Cells[rowno + 7, 1], xlWorkSheet.Cells[rowno + 7, dt.Columns.Count]).Font.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red);
                }

                export.WriteToLog("After Excel Creation", DateTime.Now.ToString());

                string strChkmsg = "<script language=JavaScript>" +
                    "window.open('" + fileName + "','" + "ManualExcelsheet" + "'," +
                    "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "</script>";
                if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strChkmsg);
                }

                export.WriteToLog("", "Excel downloaded successfully");
            }
            catch (Exception ex)
            {
                export.WriteToLog("Excel downloaded failed", ex.ToString());
            }
            finally
            {
                // Runs even when the try block failed part way. It saves the workbook to
                // fileFullPath, closes and quits Excel, then releases the COM objects.
                xlWorkBook.Close(true, fileFullPath, System.Type.Missing);
                xlexcel.Workbooks.Close(); // Close all Excel Windows
                xlexcel.DisplayAlerts = true; // Show alert message
                xlexcel.Quit(); // Close Excel Application

                releaseObject(xlexcel);
                releaseObject(xlWorkBook);
                releaseObject(xlWorkSheet);
            }
        }
        /// <summary>
        /// Copies the table into the 2-D array passed to Value2. Numeric text becomes a double so
        /// Excel stores numbers, and everything else is written as trimmed text.
        /// </summary>
        private Object[,] GetRowsData(Object[,] arrRowValues, DataTable dtData)
        {
            int rowIndex = 0;
            double dobValue;
            string cellValue = string.Empty;
            try
            {
                foreach (DataRow rowData in dtData.Rows)
                {
                    int colIndex = 0;

                    foreach (DataColumn col in dtData.Columns)
                    {
                        cellValue = rowData[col].ToString();

                        // "12.34567" has a dot and is rounded to 12.346. "42" becomes 42.0. Empty
                        // cells skip parsing and end up as string.Empty.
                        if (!string.IsNullOrEmpty(cellValue) && double.TryParse(cellValue, out dobValue) == true)
                        {
                            if (cellValue.Contains("."))
                            {
                                arrRowValues[rowIndex, colIndex] = Math.Round(Convert.ToDouble(cellValue.ToString(), System.Globalization.CultureInfo.CurrentCulture), 3);
                            }
                            else
                            {
                                arrRowValues[rowIndex, colIndex] = Convert.ToDouble(cellValue.ToString());
                            }
                        }
                        else
                        {
                            // The "ZZZZZ:" marker is removed before the text is trimmed, so only
                            // the text after it reaches the sheet.
                            if (cellValue != null && cellValue.Contains("ZZZZZ:"))
                            {
                                arrRowValues[rowIndex, colIndex] = cellValue.Replace("ZZZZZ:", "").Trim();
                            }
                            else if (!string.IsNullOrEmpty(cellValue))
                            {
                                arrRowValues[rowIndex, colIndex] = cellValue.Trim();
                            }
                            else
                            {
                                arrRowValues[rowIndex, colIndex] = string.Empty;
                            }
                        }
                        colIndex++;
                    }
                    rowIndex++;
                }
                return arrRowValues;
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs :GetRowsData()", ex.StackTrace.ToString());
                export.WriteToLog("NOCDetailsReport.aspx.cs :GetRowsData()", ex.Message.ToString());
                // Returning null makes the dataRange.Value2 assignment write nothing useful. The outer
                // catch then only logs the failure.
                return null;
            }
        }
        /// <summary>
        /// Returns the first cell of the session column-name table and also refreshes the dtColumn
        /// field. An empty result, from a missing table or one with no rows, means the query
        /// builders add no user filter.
        /// </summary>
        private string GetColumnNameData()
        {
            string strColumnName = string.Empty;
            try
            {
                if (Session["dtColName"] != null)
                {
                    dtColumn = (DataTable)Session["dtColName"];
                    if (dtColumn != null && dtColumn.Rows.Count > 0)
                    {
                        strColumnName = dtColumn.Rows[0][0].ToString();
                    }
                }

                return strColumnName;
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs page, GetColumnNameData method ", ex.Message);
                return string.Empty;
            }
        }
        /// <summary>
        /// Fills row 0 of the array with the column names in table order; the array must have at
        /// least as many columns as the table.
        /// </summary>
        private string[,] GetColumnNameData(string[,] arrColumnNames, DataTable dtData)
        {
            int columnIndex = 0;
            try
            {
                foreach (System.Data.DataColumn col in dtData.Columns)
                {
                    arrColumnNames[0, columnIndex] = dtData.Columns[columnIndex].ColumnName;
                    columnIndex++;
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs :GetColumnNameData()", ex.StackTrace.ToString());
                export.WriteToLog("NOCDetailsReport.aspx.cs :GetColumnNameData()", ex.Message.ToString());
            }
            return arrColumnNames;

        }
        /// <summary>
        /// A missing session value concatenates as empty, so the field becomes two quote
        /// characters, an empty quoted attribute.
        /// </summary>
        private void fetchExcelCss()
        {
            excelHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelHeader"] + "\"";
            excelTitle = "\"" + (string)System.Web.HttpContext.Current.Session["excelTitle"] + "\"";
            excelTD = "\"" + (string)System.Web.HttpContext.Current.Session["excelTD"] + "\"";
            excelTotal = "\"" + (string)System.Web.HttpContext.Current.Session["excelTotal"] + "\"";
            excelMainHeader = "\"" + (string)System.Web.HttpContext.Current.Session["excelMainHeader"] + "\"";
            excelTable = "\"" + (string)System.Web.HttpContext.Current.Session["excelTable"] + "\"";
        }
        /// <summary>
        /// Tries int first, then double. For example, "7" and "7.5" both return true, and "abc"
        /// returns false.
        /// </summary>
        private static bool IsNumeric(string NDays)
        {
            bool flag = int.TryParse(NDays, out _);
            if (!flag)
            {
                double dobValue;
                flag = double.TryParse(NDays, out dobValue);
            }
            return flag;
        }
        /// <summary>
        /// Builds an HTML table for every table in oDS. Header lines come only before the first
        /// table, and a spacer table goes before the second. isSrno decides whether an "SL" column
        /// is kept, and isColumnHeader decides whether header rows and total-row styling are
        /// produced.
        /// </summary>
        public string Export_Master_Excel(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
        {
            fetchExcelCss();
            StringBuilder sb = null;
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "Export Class, Export To Text Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, Begin";
            try
            {
                sb = new StringBuilder();
                if (oDS.Tables.Count > 0)
                {
                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                    // Opens the outer table with the company row, spanning as many columns as the
                    // first table has.
                    sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + "> Company Name:-" + CName + "</TD></tr>");
                    for (int j = 0; j < oDS.Tables.Count; j++)
                    {
                        int colCount = oDS.Tables[j].Columns.Count;
                        if (isColumnHeader)
                        {
                            if (j == 0)
                            {
                                sb.Append("<tr><TD colspan=" + colCount + " style=" + excelMainHeader.ToString() + ">" + ReportTitle + "</TD></tr>");
                                sb.Append("<tr><TD colspan=" + colCount + " style=" + excelMainHeader.ToString() + "> Generated on " + DateTime.Now.ToString() + "</TD></tr>");
                                sb.Append("<tr><TD colspan=" + colCount + " style=" + excelMainHeader.ToString() + ">" + Control + "</TD></tr>");
                                sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + WC + "</TD></tr>");
                                sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + Criteria + "</TD></tr>");
                                sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + "> </TD></tr></table>");
                            }

                            if (j == 1)
                            {
                                sb.Append("<table style=" + excelTable.ToString() + ">");
                                sb.Append("<tr><TD colspan=" + colCount + " style=" + excelTitle.ToString() + ">" + string.Empty + "</TD></tr></table>");
                            }

                            // Each table gets its own bordered table and header row. When isSrno
                            // is false, the "SL" column name is left out.
                            sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                            sb.Append("<tr style=" + excelHeader.ToString() + ">");
                            for (int i = 0; i <= oDS.Tables[j].Columns.Count - 1; i++)
                            {
                                if (isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        string str = oDS.Tables[j].Columns[i].ColumnName.ToString();

                                        sb.Append("<td> " + str.ToString() + " </td>");
                                    }
                                }
                                if (!isSrno)
                                {
                                    if (isColumnHeader)
                                    {
                                        if (oDS.Tables[j].Columns[i].ColumnName != "SL")
                                        {
                                            sb.Append("<td> " + oDS.Tables[j].Columns[i].ColumnName.ToString() + " </td>");
                                        }
                                    }
                                }
                            }
                            sb.Append("</tr>");
                        }
                        for (int x = 0; x <= oDS.Tables[j].Rows.Count - 1; x++)
                        {
                            // includeRow starts false for each row. Once a cell equal to
                            // GRANDTOTAL or AVAILABILITY is met (only in the no-header modes), the
                            // remaining cells of that row are skipped, while cells already
                            // appended stay.
                            bool includeRow = false;
                            sb.Append("<tr style = " + excelTD.ToString() + ">");
                            for (int y = 0; y <= oDS.Tables[j].Columns.Count - 1; y++)
                            {
                                if (!includeRow)
                                {
                                    bool isnumber = IsNumeric(oDS.Tables[j].Rows[x][y].ToString());

                                    string str_val2 = "";

                                    // For sales summary titles, the session value SalesSubTotal
                                    // names a column whose value "SUBTOTAL" marks a subtotal row.
                                    if (ReportTitle.Contains("SALES SUMMARY"))
                                    {
                                        String colname2 = (string)System.Web.HttpContext.Current.Session["SalesSubTotal"];
                                        if (colname2 == null || colname2 == "")
                                        { str_val2 = ""; }
                                        else { str_val2 = oDS.Tables[j].Rows[x][colname2].ToString(); }
                                    }

                                    String str_val = oDS.Tables[j].Rows[x][y].ToString();
                                    if (isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            // Total rows use the excelTotal style. Numbers without
                                            // a dot drop the "0.00" number format so they display
                                            // as integers, and non-numbers swap "right" for "left"
                                            // to align left.
                                            if (str_val2 == "SUBTOTAL" || str_val == "SUBTOTAL" || str_val == "GRANDTOTAL")
                                            {
                                                if (isnumber)
                                                {
                                                    if (oDS.Tables[j].Rows[x][y].ToString().Contains("."))
                                                    {
                                                        sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[j].Rows[x][y].ToString() + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[j].Rows[x][y].ToString() + "</td>");
                                                    }
                                                }
                                                else
                                                {
                                                    sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[j].Rows[x][y].ToString() + "</td>");
                                                }
                                            }
                                            else if (isnumber)
                                            {
                                                sb.Append("<td >" + oDS.Tables[j].Rows[x][y].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                // When the text contains a colon, only the part
                                                // after the first colon is shown, unless that colon
                                                // sits at index 14 or 15, in which case the text is
                                                // kept whole. For example, "Code:ABC" shows "ABC".
                                                if (oDS.Tables[j].Rows[x][y].ToString().IndexOf(":") >= 0)
                                                {
                                                    if (oDS.Tables[j].Rows[x][y].ToString().IndexOf(":") != 14 && oDS.Tables[j].Rows[x][y].ToString().IndexOf(":") != 15)
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[j].Rows[x][y].ToString().Substring(oDS.Tables[j].Rows[x][y].ToString().IndexOf(":") + 1) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td align=left>" + oDS.Tables[j].Rows[x][y].ToString() + "</td>");
                                                    }
                                                }
                                                else if (oDS.Tables[j].Rows[x][y].ToString().StartsWith("}"))
                                                {
                                                    // A leading "}" is removed; "}Name" is shown as
                                                    // "Name".
                                                    sb.Append("<td align=left>" + oDS.Tables[j].Rows[x][y].ToString().Substring(oDS.Tables[j].Rows[x][y].ToString().IndexOf("}") + 1) + "</td>");
                                                }
                                                else
                                                {
                                                    sb.Append("<td align=left>" + oDS.Tables[j].Rows[x][y].ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }
                                    // With a serial number but no header, no header row is
                                    // written, cells in a column named GRANDTOTAL are left out,
                                    // and a GRANDTOTAL or AVAILABILITY cell stops the rest of the
                                    // row.
                                    if (isSrno)
                                    {
                                        if (!isColumnHeader)
                                        {
                                            if (oDS.Tables[j].Columns[y].ColumnName != "GRANDTOTAL")
                                            {
                                                String str = oDS.Tables[j].Rows[x][y].ToString();
                                                if ((str == "GRANDTOTAL") || (str == "AVAILABILITY"))
                                                { includeRow = true; }
                                                else
                                                {
                                                    sb.Append("<td >" + oDS.Tables[j].Rows[x][y].ToString() + "</td>");
                                                }
                                            }
                                        }
                                    }
                                    // Without a serial number, the "SL" column's cells are skipped
                                    // so the rows line up with the header written above.
                                    if (!isSrno)
                                    {
                                        if (isColumnHeader)
                                        {
                                            if (oDS.Tables[j].Columns[y].ColumnName != "SL")
                                            {
                                                sb.Append("<td >" + oDS.Tables[j].Rows[x][y].ToString() + "</td>");
                                            }
                                        }
                                    }
                                    if (!isSrno)
                                    {
                                        if (!isColumnHeader)
                                        {
                                            if (oDS.Tables[j].Columns[y].ColumnName != "SL")
                                            {
                                                if (oDS.Tables[j].Columns[y].ColumnName != "GRANDTOTAL")
                                                {
                                                    String str = oDS.Tables[j].Rows[x][y].ToString();
                                                    if ((str == "GRANDTOTAL") || (str == "AVAILABILITY"))
                                                    { includeRow = true; }
                                                    else
                                                    {
                                                        sb.Append("<td >" + oDS.Tables[j].Rows[x][y].ToString() + "</td>");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            sb.Append("</tr>");
                        }
                    }
                    sb.Append("</table>");
                    System.Web.HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
                }
            }
            catch (OdbcException ex)
            {
                export.WriteToLog("Export_Master_Excel Function", ex.ToString());
            }
            // sb is assigned at the start of the try block, so it is set whenever this return is
            // reached.
            return sb.ToString();
        }
        /// <summary>
        /// Releases one COM reference and swallows any error. GC.Collect in finally runs after
        /// every call, including failed ones.
        /// </summary>
        private static void releaseObject(object exbook)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(exbook);
                exbook = null;
            }
            catch (Exception)
            {

            }
            finally
            {
                GC.Collect();
            }
        }
        /// <summary>
        /// Opens the HTML file written by btnExport_Click in Excel and saves it under the same path
        /// in xlWorkbookNormal format. This turns the markup into a workbook, and any failure is
        /// only logged.
        /// </summary>
        public void SaveAsExcel(string strFilePath)
        {
            try
            {
                Excel.Application app = new Excel.Application();
                app.SheetsInNewWorkbook = 1; // Change the number of sheets in the new workbook

                // Open the workbook without specifying an output filename
                Excel.Workbook workbook = app.Workbooks.Open(strFilePath);

                app.DisplayAlerts = false;
                export.WriteToLog("NOCDetailsReport.aspx.cs :SaveAsExcel()", " Before Excel Saving");
                // Alerts are off, so saving over the path Excel just opened does not ask for
                // confirmation.
                workbook.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing,
                Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange,
                Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing,
                Type.Missing, Type.Missing);
                export.WriteToLog("NOCDetailsReport.aspx.cs :SaveAsExcel()", " After Excel Saving");
                app.DisplayAlerts = true;
                // Close all Excel Windows and release the com
                workbook.Close(true, strFilePath, Type.Missing);

                app.Workbooks.Close();
                app.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(workbook);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(app);
                workbook = null;
                app = null;
            }
            catch (Exception ex)
            {
                export.WriteToLog("NOCDetailsReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
                export.WriteToLog("NOCDetailsReport.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Builds the HTML written to the export file: company, report name, generation time and
        /// criteria lines, then a header row and one row per data row, with every value
        /// HTML-encoded.
        /// </summary>
        public string ConvertDataTableToHTML(DataTable dt, string reportName, string companyName)
        {
            StringBuilder sb = new StringBuilder();
            string cellValues = string.Empty;
            string colName = string.Empty;
            string dispCri = string.Empty;
            int colCount = 0;
            if (Session["NOCDetailsReportCriteria"] != null)
            {
                dispCri = (string)Session["NOCDetailsReportCriteria"];
            }
            // This removes SrNo from a copy, so the DataTable stored in the session keeps the
            // column for later exports of the same result.
            dt = dt.Copy();
            // The table must have a SrNo column, because DataColumnCollection.Remove throws
            // ArgumentException when the name is missing.
            dt.Columns.Remove("SrNo");
            dt.AcceptChanges();
            sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");
            sb.Append("<tr><b>" + HttpUtility.HtmlEncode(companyName) + "</b></tr>");
            sb.Append("<tr><b>" + HttpUtility.HtmlEncode(reportName) + "<b></tr>");
            sb.Append("<tr><b> Generated on " + DateTime.Now.ToString("dd-MMM-yyyy HH:mm:ss") + "<b></tr>");
            sb.Append("<tr>" + HttpUtility.HtmlEncode(dispCri) + " </tr>");


            sb.Append("<tr>");
            // colCount is 0, so every column gets a header cell. A name starting with a brace
            // pair, such as "{2}Total", is shown as "Total".
            for (int j = colCount; j < dt.Columns.Count; j++)
            {
                colName = dt.Columns[j].ColumnName;
                if (colName.Contains("{") && colName.Contains("}"))
                {
                    colName = colName.Remove(colName.IndexOf('{'), colName.IndexOf('}') + 1);
                }
                sb.Append("<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(colName) + "</td>");
            }
            sb.Append("</tr>");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                sb.Append("<tr>");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    cellValues = dt.Rows[i][j].ToString();
                    DateTime dateTime;
                    // Cells that parse as a date are written as they are. For all other cells, the
                    // "ZZZZZ:" marker is removed before encoding.
                    if (DateTime.TryParse(cellValues.Trim(), out dateTime))
                    {
                        sb.Append("<td>" + HttpUtility.HtmlEncode(cellValues) + " </td>");

                    }
                    else
                    {
                        if (dt.Rows[i][j].ToString().Contains("ZZZZZ:"))
                        {
                            sb.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString().Replace("ZZZZZ:", "")) + "</td>");
                        }
                        else
                        {
                            sb.Append("<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>");
                        }
                    }
                }
                sb.Append("</tr>");
            }

            sb.Append("</table>");
            return sb.ToString();
        }
        /// <summary>
        /// Renders the on-page report table. The last row gets the grand-total class, and any row
        /// whose claim-coordinator or commercial-owner reply is "NO" (any case) is shown in bold
        /// red. Those rows' indexes are saved for the Excel export.
        /// </summary>
        public string ConvertDataTableToHTMLReport(DataTable dt)
        {
            StringBuilder sb = new StringBuilder();
            string cellValues = string.Empty;
            string colName = string.Empty;
            string strWCStatus = string.Empty;
            string strCColwnerStatus = string.Empty;
            List<int> lstRowNo = new List<int>();
            sb.Append("<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">");

            sb.Append("<tr class=\"TableHeaderOfNOC\">");
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                colName = dt.Columns[j].ColumnName;
                if (colName.Contains("{") && colName.Contains("}"))
                {
                    colName = colName.Remove(colName.IndexOf('{'), colName.IndexOf('}') + 1);
                }
                sb.Append("<td>" + HttpUtility.HtmlEncode(colName) + "</td>");
            }
            sb.Append("</tr>");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strWCStatus = string.Empty;
                strCColwnerStatus = string.Empty;

                // The last row is styled as the grand total. With a single row, that row is the
                // one styled this way.
                if (i == (dt.Rows.Count - 1))
                {
                    sb.Append("<tr  class=\"TableCellGrandTotal\">");
                }
                else
                {
                    sb.Append("<tr  class=\"TableCell\">");
                }

                // Both reply columns must be present in the result. A missing column makes the
                // DataRow indexer throw, and btnGo_Click's catch logs it.
                strWCStatus = dt.Rows[i]["Reply by Claim Coordinator"].ToString();
                strCColwnerStatus = dt.Rows[i]["Reply by Commercial Owner"].ToString();
                if ((strWCStatus.ToUpper() == "NO" || strCColwnerStatus.ToUpper() == "NO"))
                {
                    lstRowNo.Add(i);
                }

                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Values are encoded before the marker check. HtmlEncode leaves "ZZZZZ:"
                    // unchanged, so the marker is still found and removed.
                    cellValues = HttpUtility.HtmlEncode(dt.Rows[i][j].ToString());

                    if (cellValues.Contains("ZZZZZ:"))
                    {
                        sb.Append("<td>" + cellValues.Replace("ZZZZZ:", "") + "</td>");
                    }
                    else if ((strWCStatus.ToUpper() == "NO" || strCColwnerStatus.ToUpper() == "NO"))
                    {
                        // In flagged rows, numbers stay right-aligned as in ordinary rows but take
                        // the red bold style.
                        if (!string.IsNullOrEmpty(cellValues) && double.TryParse(cellValues, out _))
                        {
                            sb.Append("<td style=\"background-color: White; font-weight: bold; color: Red;text-align:right;\">" + cellValues + "</td>");
                        }
                        else
                        {
                            sb.Append("<td style=\"background-color: White; font-weight: bold; color: Red;\">" + cellValues + "</td>");
                        }
                    }
                    else if (!string.IsNullOrEmpty(cellValues) && double.TryParse(cellValues, out _))
                    {
                        sb.Append("<td style=\"text-align:right\">" + cellValues + "</td>");
                    }
                    else
                    {
                        sb.Append("<td>" + cellValues + "</td>");
                    }

                }
                sb.Append("</tr>");
            }

            sb.Append("</table>");
            // GenerateExcelUsingExcelObject reads this list on the export postback to colour the
            // same rows red in the workbook.
            ViewState["lstRowNo"] = lstRowNo;
            return sb.ToString();
        }
        #endregion PageEvents
    }
}
