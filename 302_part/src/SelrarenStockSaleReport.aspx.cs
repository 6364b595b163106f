/*
 * Builds a stock and sale report page: the user picks a date range, cascading region, state, TM
 * and distributor filters limited to the areas mapped to the session user, the stock columns to
 * include, and whether to summarise. Filter lists are filled from SQL built as strings and run
 * through GenClass.FillCombo, and each selection change rebinds the lists below it. Generating
 * runs a stored procedure over ODBC with positional parameters and turns the returned tables into
 * an HTML table with two-level merged headers. It keeps the DataSet in session and the criteria
 * text in view state, and exporting rebuilds the HTML from those, writes it to a file under the
 * application and opens it in a new window.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data;
using System.IO;

using System.Data.SqlClient;
using System.Data.Odbc;

public partial class SelrarenStockSaleReport : System.Web.UI.Page
{
    /// <summary>
    /// Helpers used by every handler: genClass runs the list queries and the Excel save, and export
    /// writes the error log that each catch block uses.
    /// </summary>
    GenClass genClass = new GenClass();
    Export export = new Export();
    /// <summary>
    /// Set only in btnGenerate_Click so that its finally block can close the connection if it is
    /// still open.
    /// </summary>
    private OdbcConnection conn;

    /// <summary>
    /// ASP.NET builds a new page object for each request, so these fields start empty on every
    /// postback and hold values only within that request.
    /// </summary>
    string strUserId = string.Empty;
    string strExportExcel = string.Empty;
    string strQuery = string.Empty;
    string strExecStatement = string.Empty;
    string strFromDate = string.Empty;
    string strToDate = string.Empty;
    /// <summary>
    /// Human-readable summary of the chosen filters. It is built fresh in btnGenerate_Click and
    /// carried to btnExportToExcel_Click through ViewState["Criteria"].
    /// </summary>
    string strCriteria = string.Empty;
    string connectionString = string.Empty;
    /// <summary>
    /// Stays false while generating, so the on-screen table has no title rows. Export sets it to
    /// true so the file gets the title, criteria and timestamp rows.
    /// </summary>
    bool IsHeader;

    /// <summary>
    /// Doubles each single quote so the value cannot end the quoted SQL literal it is placed in;
    /// for example a'b becomes a''b. Null is returned unchanged.
    /// </summary>
    private static string SqlSafe(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Prefers the inner exception's message, so the log shows the underlying cause rather than the
    /// message of a wrapper exception.
    /// </summary>
    private static string ErrorText(Exception ex)
    {
        return ex.InnerException != null ? ex.InnerException.Message : ex.Message;
    }

    /// <summary>
    /// Reads the connection string on every request, because the field is reset for each new page
    /// object. List filling and column setup run only on the first GET and rely on view state after
    /// that.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
        string strCurrentDate = string.Empty, strCurrentDate1 = string.Empty;
        DataSet ds = new DataSet();
        ListItem listItem;
        DateTime currDate = DateTime.Now;

        // Both strings hold today in dd-MMM-yyyy form; the first is used only to take the month
        // and year part.
        strCurrentDate = currDate.ToString("dd-MMM-yyyy");
        strCurrentDate1 = DateTime.Now.ToString("dd-MMM-yyyy");

        if (!Page.IsPostBack)
        {
            // Requires a UserId in session; every area-limited query below is scoped to this user.
            strUserId = Session["UserId"].ToString();

            // In a dd-MMM-yyyy string, the 8 characters from index 3 are "MMM-yyyy", so the prefix
            // "01-" gives the first day of the current month.
            txtFromDate.Text = "01-" + strCurrentDate.Substring(3, 8); // From Date
            txtToDate.Text = strCurrentDate1; // To Date

            // Regions come from the user's mapped areas: an area qualifies when its AreaParentId
            // contains one of the user's UserAreaId values as a substring.
            strQuery = "SELECT DISTINCT ZoneId as ID,Zone as NAME FROM AREALEVELMASTER,AREAPARENTLIST,(select UserAreaId from UserAreaMapping where UserId = '" + SqlSafe(strUserId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%' and AREALEVELMASTER.AREAID = AREAPARENTLIST.AREAID order by Zone";
            ds = genClass.FillCombo(connectionString, "Region", strQuery);

            ddlRegion.DataSource = ds;
            ddlRegion.DataTextField = "NAME";
            ddlRegion.DataValueField = "ID";
            ddlRegion.DataBind();
            // The placeholder at index 0 is why every filter check in this page tests
            // SelectedIndex > 0.
            ddlRegion.Items.Insert(0, "Select Region");
            ddlRegion.SelectedIndex = 0;
            // Distributors are loaded before the TM list on the first load, so the TM filter in
            // LoadDistributor finds no selection yet.
            LoadDistributor();
            LoadUser();

            // Each item's value is the code passed to the stored procedure in the @Columns list;
            // the text is the label the user sees.
            listItem = new ListItem("Opening", "OPNG");
            chkLstColumns.Items.Add(listItem);

            listItem = new ListItem("Purchase", "RCPT");
            chkLstColumns.Items.Add(listItem);

            listItem = new ListItem("Sale", "ISSU");
            chkLstColumns.Items.Add(listItem);
            
            listItem = new ListItem("Closing", "CLSG");
            chkLstColumns.Items.Add(listItem);

            // All four columns start selected, and btReset_Click selects all four again.
            chkLstColumns.Items[0].Selected = true;
            chkLstColumns.Items[1].Selected = true;
            chkLstColumns.Items[2].Selected = true;
            chkLstColumns.Items[3].Selected = true;
        }
    }

    /// <summary>
    /// Rebinds states for the new region and then refreshes distributors and TMs, so the lists
    /// below the region follow the new choice.
    /// </summary>
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            strUserId = Convert.ToString(Session["UserId"]);
            // A chosen region narrows states to that zone. With the placeholder selected, the
            // query falls back to the states in all areas mapped to the user.
            if (ddlRegion.SelectedIndex > 0)
            {
                strQuery = "SELECT DISTINCT SubZoneId as ID,SubZone as NAME FROM AREALEVELMASTER where ZoneId ='" + SqlSafe(ddlRegion.SelectedValue) + "'";
            }
            else
            {
                strQuery = "SELECT DISTINCT SubZoneId as ID,SubZone as NAME FROM AREALEVELMASTER,AREAPARENTLIST,(select UserAreaId from UserAreaMapping where UserId = '" + SqlSafe(strUserId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%' and AREALEVELMASTER.AREAID = AREAPARENTLIST.AREAID order by SubZone";
            }
            DataSet ds = genClass.FillCombo(connectionString, "State", strQuery);

            ddlState.DataSource = ds;
            ddlState.DataTextField = "NAME";
            ddlState.DataValueField = "ID";
            ddlState.DataBind();
            ddlState.Items.Insert(0, "Select State");
            ddlState.SelectedIndex = 0;
            // LoadDistributor still sees the TM selection from before LoadUser rebinds the TM
            // list.
            LoadDistributor();
            LoadUser();
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelrarenStockSaleReport : ddlRegion_SelectedIndexChanged", ErrorText(ex));
            lblErrorMsg.Text = "Error while loading State.";
        }
    }

    /// <summary>
    /// Builds the distributor list from the user's mapped areas, then narrows it by whichever of
    /// region, state and TM are selected. WC collects the extra AND clauses, each of which applies
    /// only when its list is past the placeholder.
    /// </summary>
    protected void LoadDistributor()
    {
        string WC = string.Empty, strQry = string.Empty;
        strUserId = Session["UserId"].ToString();
        try
        {
            if (ddlRegion.SelectedIndex > 0)
            {
                WC = "  and PDistributor.ZoneId ='" + SqlSafe(ddlRegion.SelectedValue) + "'";
            }

            if (ddlState.SelectedIndex > 0)
            {
                WC = WC + "  and PDistributor.SubZoneId ='" + SqlSafe(ddlState.SelectedValue) + "'";
            }

            if (ddlTM.SelectedIndex > 0)
            {
                // TM filtering goes through DistributorDivisionsalesman, keeping only distributors
                // linked to the chosen user id.
                WC = WC + " and PDistributor.DistributorId in(select DistributorId from DistributorDivisionsalesman where UserId = '" + SqlSafe(ddlTM.SelectedValue.ToString()) + "')";
            }

            // The base query always limits distributors to the user's areas with the same
            // AreaParentId substring match used for regions. WC starts with "and", so it can be
            // added directly after this WHERE clause.
            strQry = "select distinct DistributorId as Id,distributor as Name from PDistributor  where AREAID IN (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = '" + SqlSafe(strUserId) + "') as usermultiarea where AREAPARENTLIST.AreaParentId like  '%' + usermultiarea.UserAreaId + '%') ";

            if (!string.IsNullOrEmpty(WC))
            {
                strQry = strQry + WC;
            }

            strQry = strQry + " order by distributor";

            // lstDistributor gets no placeholder item; every row it shows is a real distributor
            // that the user can select.
            lstDistributor.DataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQry);
            lstDistributor.DataTextField = "Name";
            lstDistributor.DataValueField = "Id";
            lstDistributor.DataBind();
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelrarenStockSaleReport : LoadDistributor", ErrorText(ex));
            lblErrorMsg.Text = "Error while loading Distributor.";
        }
    }

    /// <summary>
    /// Loads the TMs, meaning users linked to distributors through DistributorDivisionsalesman,
    /// narrowed by the selected region and state. Unlike LoadDistributor, it does not restrict the
    /// list to the session user's areas.
    /// </summary>
    private void LoadUser()
    {
        try
        {
            strQuery = "select distinct um.Id as id, um.Name as Name,Type from DistributorDivisionsalesman dds,Pdistributor pd,USERMASTER um where dds.DistributorId=pd.DistributorId and um.Id = dds.UserId";

            if (ddlRegion.SelectedIndex > 0)
            {
                strQuery = strQuery + " and pd.ZoneId='" + SqlSafe(ddlRegion.SelectedValue.ToString()) + "'";                
            }
            if (ddlState.SelectedIndex > 0)
            {
                strQuery = strQuery + " and pd.SubZoneId='" + SqlSafe(ddlState.SelectedValue.ToString()) + "'";               
            }
            strQuery = strQuery + " order by um.Name";
            ddlTM.DataSource = genClass.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlTM.DataTextField = "Name";
            ddlTM.DataValueField = "id";
            ddlTM.DataBind();
            // The "Select TM" placeholder is added only when at least two TMs are returned. With a
            // single TM that entry sits at index 0, so the SelectedIndex > 0 checks elsewhere
            // never use it as a filter.
            if (ddlTM.Items.Count > 1)
                ddlTM.Items.Insert(0, "Select TM");
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelrarenStockSaleReport : LoadUser", ErrorText(ex));
            lblErrorMsg.Text = "Error while loading User.";
        }
    }

    /// <summary>
    /// A state change refreshes the distributor and TM lists but leaves the region and state lists
    /// as they are.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        LoadDistributor();
        LoadUser();
    }

    /// <summary>
    /// A TM change narrows only the distributor list.
    /// </summary>
    protected void ddlTM_SelectedIndexChanged(object sender, EventArgs e)
    {
        LoadDistributor();
    }

    /// <summary>
    /// Collects the filters into the procedure's nine parameters and into the criteria text, runs
    /// the procedure, and shows the result as HTML. It then stores the DataSet and criteria for a
    /// later export.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string strUnCheckedCols = "";
        string strCheckedColsText = "";
        string strCheckedCols = "";

        string strState = string.Empty;
        string strRegion = string.Empty;
        string strTM = string.Empty;

        string strDistributor = string.Empty;
        string strDistributorT = string.Empty;

        int SummaryYN = 0;

        try
        {
            strUserId = Session["UserId"].ToString();
            lblErrorMsg.Text = string.Empty;

            strFromDate = txtFromDate.Text;
            strToDate = txtToDate.Text;

            // strCriteria starts empty on each request, so the summary is rebuilt from scratch
            // with a trailing ", " after each part.
            if (!string.IsNullOrEmpty(strFromDate))
                strCriteria = "From Date: " + strFromDate + ", ";

            if (!string.IsNullOrEmpty(strToDate))
                strCriteria = strCriteria + "To Date: " + strToDate + ", ";

            if (ddlRegion.SelectedIndex > 0)
            {
                strCriteria = strCriteria + "Region: " + ddlRegion.SelectedItem.Text + ", ";
                strRegion = ddlRegion.SelectedValue;
            }

            if (ddlState.SelectedIndex > 0)
            {
                strCriteria = strCriteria + "State: " + ddlState.SelectedItem.Text + ", ";
                strState = ddlState.SelectedValue;
            }

            if (ddlTM.SelectedIndex > 0)
            {
                strCriteria = strCriteria + "TM: " + ddlTM.SelectedItem.Text + ", ";
                strTM = ddlTM.SelectedValue;
            }

            // Selected distributors become a quoted, comma-separated list; for example, values A
            // and B give 'A','B' once the trailing comma is cut below. The display-text list keeps
            // its trailing comma.
            foreach (ListItem li in lstDistributor.Items)
            {
                if (li.Selected == true)
                {
                    strDistributor = strDistributor + "'" + li.Value + "',";
                    strDistributorT = strDistributorT + "'" + li.Text + "',";
                }
            }
            if (strDistributor.Length > 0)
            {
                strDistributor = strDistributor.Substring(0, strDistributor.Length - 1);
            }

            if (strDistributorT.Length > 0)
            {
                strCriteria = strCriteria + "Distributor: " + strDistributorT + " ";
            }
            
            if (ddlState.SelectedIndex > 0)
            {
                strState = ddlState.SelectedValue.ToString();
            }

            // Only the checked codes are sent, each followed by a comma; with all four checked
            // this gives OPNG,RCPT,ISSU,CLSG, and the trailing comma is not removed.
            foreach (ListItem li in chkLstColumns.Items)
            {
                if (li.Selected == false)
                {
                    strUnCheckedCols = strUnCheckedCols + li.Text + ",";
                }
                else
                {
                    strCheckedColsText = strCheckedColsText + li.Text + ",";
                    strCheckedCols = strCheckedCols + li.Value + ",";
                }
            }

            if (chkSummary.Checked == true)
            {
                SummaryYN = 1;
            }
            else
            {
                SummaryYN = 0;
            }

            // ODBC binds '?' placeholders by position, not by name, so the AddWithValue calls
            // below must stay in the same order as the procedure's parameters.
            strExecStatement = "set quoted_identifier off exec prSelrarenStockSaleReport ?,?,?,?,?,?,?,?,?";
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        DataSet ds = new DataSet();
        OdbcDataAdapter da = new OdbcDataAdapter(strExecStatement, conn);

        // A timeout of 0 lets the procedure run without an ADO.NET time limit.
        da.SelectCommand.CommandTimeout = 0;
        da.SelectCommand.Parameters.AddWithValue("@UserId", strUserId);
        da.SelectCommand.Parameters.AddWithValue("@FromDate", strFromDate);
        da.SelectCommand.Parameters.AddWithValue("@ToDate", strToDate);
        da.SelectCommand.Parameters.AddWithValue("@Region", strRegion);
        da.SelectCommand.Parameters.AddWithValue("@State", strState);
        da.SelectCommand.Parameters.AddWithValue("@TM", strTM);
        da.SelectCommand.Parameters.AddWithValue("@Distributor", strDistributor);
        da.SelectCommand.Parameters.AddWithValue("@Columns", strCheckedCols);
        da.SelectCommand.Parameters.AddWithValue("@SummaryYN", SummaryYN);
        // Fill opens the connection itself and closes it again when it started closed.
        da.Fill(ds);
        // A first table with an SRNo column and no rows means "No data found". This is checked
        // before the other row-count checks, which fall back to a generic error message.
        if (ds.Tables[0].Columns.Contains("SRNo") == true && ds.Tables[0].Rows.Count == 0)
        {
            lblErrorMsg.Text = "No data found";
        }
        else
        {
            if (ds != null)
            {
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    // The title given here is not shown, because IsHeader is still false during
                    // generation.
                    strExportExcel = CreateExportString("Daily Sales Update Report", "", strCriteria, ds, true, true, chkSummary.Checked);
                    lblTable.Text = strExportExcel;
                }
                else
                {
                    lblErrorMsg.Text = "Error While Generating Report";
                }
            }
            else
            {
                lblErrorMsg.Text = "Error While Generating Report";
            }
        }

        // The DataSet is saved even when it is empty, and the criteria go to view state, so the
        // export handler can rebuild the same output without querying again.
        Session["dsSelrarenStockSaleReport"] = ds;
        ViewState["Criteria"] = strCriteria;
        }
        catch (Exception ex)
        {
            lblErrorMsg.Text = "Error While Generating Report";
            export.WriteToLog("SelrarenStockSaleReport : btnGenerate_Click", ErrorText(ex));
        }
        finally
        {
            if (conn != null && conn.State == ConnectionState.Open)
                conn.Close();
        }
    }

    /// <summary>
    /// Puts the page back to its first-load state: it clears the stored DataSet, resets the dates
    /// to the first of the month through today, rebinds regions, distributors and TMs, and selects
    /// all columns again.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        string strCurrentDate = string.Empty, strCurrentDate1 = string.Empty;
        DataSet ds = new DataSet();
        DateTime currDate = DateTime.Now;

        strCurrentDate = currDate.ToString("dd-MMM-yyyy");
        strCurrentDate1 = DateTime.Now.ToString("dd-MMM-yyyy");

        try
        {
            // Clearing the stored DataSet makes a later export do nothing until the report is
            // generated again.
            Session["dsSelrarenStockSaleReport"] = null;

            strUserId = Session["UserId"].ToString();
            txtFromDate.Text = "01-" + strCurrentDate.Substring(3, 8); // From Date
            txtToDate.Text = strCurrentDate1; // To Date

            strQuery = "SELECT DISTINCT ZoneId as ID,Zone as NAME FROM AREALEVELMASTER,AREAPARENTLIST,(select UserAreaId from UserAreaMapping where UserId = '" + SqlSafe(strUserId) + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%' and AREALEVELMASTER.AREAID = AREAPARENTLIST.AREAID order by Zone";
            ds = genClass.FillCombo(connectionString, "Region", strQuery);

            ddlRegion.DataSource = ds;
            ddlRegion.DataTextField = "NAME";
            ddlRegion.DataValueField = "ID";
            ddlRegion.DataBind();
            ddlRegion.Items.Insert(0, "Select Region");
            ddlRegion.SelectedIndex = 0;
            LoadDistributor();
            LoadUser();
            ddlState.DataSource = null;
            ddlState.DataBind();

            chkLstColumns.Items[0].Selected = true;
            chkLstColumns.Items[1].Selected = true;
            chkLstColumns.Items[2].Selected = true;
            chkLstColumns.Items[3].Selected = true;
            lblErrorMsg.Text = "";
            lblTable.Text = "";
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelrarenStockSaleReport : btReset_Click", ErrorText(ex));
        }
    }

    /// <summary>
    /// Turns each table that has rows and more than one column into HTML rows and returns the
    /// markup as a string; tables after the first are separated by &lt;br/&gt;. WC is not read.
    /// Cells are written only when isSrno and isColumnHeader are both true, and both callers pass
    /// true for both. Rows must have "TM" and "Region" columns. Any exception is logged, and the
    /// markup built up to that point is still returned.
    /// </summary>
    public string CreateExportString(string ReportTitle, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno, bool isSummary)
    {
        ArrayList ColHead = new ArrayList();
        ArrayList ColHead1 = new ArrayList();
        StringBuilder sb = null;

        // These session keys record how far the method got, updated at its start, middle and end.
        HttpContext.Current.Session["ErrorLocation"] = "SelrarenStockSaleReport , CreateExportString Function";
        HttpContext.Current.Session["ErrorPosition"] = "CreateExportString, Begin";

        string strMerge = "";
        string strMerge1 = string.Empty;
        string FirstMerge = string.Empty;

        int MergeCount = 0, mergecnt2 = 0;
        int RowCnt1 = 1;
        int RowCnt = 1;

        DataTable oDT = new DataTable();

        try
        {
            StringWriter oSW = new StringWriter();
            HtmlTextWriter osHW = new HtmlTextWriter(oSW);

            sb = new StringBuilder();

            for (int k = 0; k < oDS.Tables.Count; k++)
            {
                if (sb.Length > 0) sb.Append("<br/>");
                oDT = oDS.Tables[k];
                if (oDT.Rows.Count > 0 && oDT.Columns.Count > 1)
                {
                    for (int d = 0; d <= oDT.Columns.Count - 1; d++)
                    {
                        string ColName = oDT.Columns[d].ColumnName.ToString();
                        // Only column names with an underscore are collected: ColHead gets the
                        // part before the first underscore, and ColHead1 gets the full name.
                        if (ColName.Contains("_"))
                        {
                            bool isDuplCol = true;
                            bool isDuplCol1 = true;
                            string first = FirstString(ColName);
                            string col1 = ColName;

                            if (ColHead.Count > 0)
                            {
                                for (int pl = 0; pl < ColHead.Count; pl++)
                                {
                                    string existing = (string)(ColHead[pl]);
                                    if (existing == first)
                                        isDuplCol = false;

                                    else
                                        isDuplCol = true;
                                }
                                if (isDuplCol == true)
                                {
                                    ColHead.Add(first);
                                }
                            }
                            else if (ColHead.Count == 0)
                            {
                                ColHead.Add(first);
                            }

                            if (ColHead1.Count > 0)
                            {
                                for (int pl = 0; pl < ColHead1.Count; pl++)
                                {
                                    string existing1 = (string)(ColHead1[pl]);
                                    if (existing1 == col1)
                                        isDuplCol1 = false;
                                    else
                                        isDuplCol1 = true;
                                }
                                if (isDuplCol1 == true)
                                {
                                    ColHead1.Add(col1);
                                }
                            }
                            else if (ColHead1.Count == 0)
                            {
                                ColHead1.Add(col1);
                            }
                        }
                    }

                    if (oDS.Tables.Count > 0)
                    {
                        HttpContext.Current.Session["ErrorPosition"] = "CreateExportString, After StringBuilder Object";

                        // Title, criteria and timestamp rows are added only when IsHeader is set,
                        // which happens on export. The criteria text is HTML-encoded.
                        if (IsHeader == true)
                        {
                            sb.Append("<table class='table'><table>");
                            sb.Append("<tr><td colspan=" + oDT.Columns.Count + " style='color: #003ce7;'> " + ReportTitle);
                            sb.Append("</td></tr>");
                            sb.Append("<br/>");
                            sb.Append("<tr><td colspan=" + oDT.Columns.Count + " style='color: #003ce7;'> " + HttpUtility.HtmlEncode(Criteria));
                            sb.Append("</td></tr>");
                            sb.Append("<br/>");
                            sb.Append("<tr><td colspan=" + oDT.Columns.Count + " style='color: #003ce7;'> Generated on " + DateTime.Now.ToString());
                            sb.Append("</td></tr>");
                            sb.Append("<br/>");
                        }

                        int j;
                        int i;

                        // The header takes two rows. A column named without an underscore spans
                        // both rows. Consecutive columns whose names share the part before the
                        // first underscore get one merged top cell, and the part after the
                        // underscore goes in the second row.
                        if (isColumnHeader == true)
                        {
                            sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\" style='z-index: -1; position: relative;'>");

                            sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            for (j = 0; j < oDT.Columns.Count; j++)
                            {
                                strMerge = oDT.Columns[j].ColumnName.ToString().Trim();
                                if (strMerge.IndexOf("_") == -1)
                                {
                                    sb.Append("<td style='padding:5px' rowspan = 2>" + HttpUtility.HtmlEncode(strMerge) + "</td>  ");
                                }
                                else
                                {
                                    // Each column looks ahead to the next column's name. After the
                                    // last column, "_" is used, whose empty prefix never matches,
                                    // so the last group is always closed.
                                    if (j < oDT.Columns.Count - 1)
                                    {
                                        strMerge1 = oDT.Columns[j + 1].ColumnName.ToString().Trim();
                                    }
                                    else
                                    {
                                        strMerge1 = "_";
                                    }

                                    // A new group begins when MergeCount is 0, and its prefix is
                                    // taken from the current column.
                                    if (MergeCount == 0 && strMerge.IndexOf("_") > 0)
                                    {
                                        FirstMerge = strMerge.Substring(0, strMerge.IndexOf("_"));
                                    }

                                    // Example with columns Region, Opening_Qty, Opening_Value,
                                    // Sale_Qty: Region spans two rows. Opening_Qty sees the same
                                    // prefix next, so MergeCount becomes 1. Opening_Value sees
                                    // Sale next, so the group closes as Opening with colspan 2.
                                    // Sale_Qty is last and closes as Sale with colspan 1. The
                                    // second row then reads Qty, Value, Qty.
                                    if (strMerge1.IndexOf("_") == -1 || (strMerge1.Substring(0, strMerge1.IndexOf("_")) != FirstMerge))
                                    {
                                        mergecnt2 = 1;
                                        MergeCount++;
                                    }
                                    else
                                    {
                                        MergeCount++;
                                    }

                                    if (mergecnt2 == 1)
                                    {
                                        sb.Append("<td  style='padding:5px' align=\"center\" colspan = " + MergeCount + "> " + HttpUtility.HtmlEncode(FirstMerge) + "</td>  ");
                                        MergeCount = 0;
                                        mergecnt2 = 0;
                                    }
                                }
                            }
                            sb.Append("</tr>");

                            sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            for (i = 0; i < oDT.Columns.Count; i++)
                            {
                                strMerge = oDT.Columns[i].ColumnName.ToString().Trim();
                                // Only columns with an underscore after the first character add a
                                // second-row cell, which matches the columns placed under merged
                                // headers above.
                                if (strMerge.IndexOf("_") > 0)
                                {
                                    sb.Append("<td  style='padding:5px'> " + HttpUtility.HtmlEncode(strMerge.Substring(strMerge.IndexOf("_") + 1)) + "</td>  ");
                                }
                            }
                            sb.Append("</tr>");
                        }

                        for (int l = 0; l <= oDT.Rows.Count - 1; l++)
                        {
                            bool BreakOut = false;

                            // When not in summary mode, a row whose TM value ends in "-SubTotal"
                            // gets the bold header style. In any mode, a row whose Region value
                            // ends in "GrandTotal" also gets it, and every other row uses the
                            // TableCell class.
                            if (isSummary == false && (oDT.Rows[l]["TM"].ToString().EndsWith("-SubTotal")))
                            {
                                sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                            }
                            else
                            {
                                if (oDT.Rows[l]["Region"].ToString().EndsWith("GrandTotal"))
                                {
                                    sb.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");
                                }
                                else
                                {
                                sb.Append("<tr class='TableCell'>");
                                }
                            }

                            for (int m = 0; m <= oDT.Columns.Count - 1; m++)
                            {
                                if (BreakOut == false)
                                {
                                    string strRow = oDT.Rows[l][m].ToString();

                                    if (isSrno == true)
                                    {
                                        if (isColumnHeader == true)
                                        {
                                            // A value that contains a colon is written whole,
                                            // except when its first colon is not at index 14 or 15
                                            // and it contains ":{". In that case only the text
                                            // after the first colon is shown.
                                            if (strRow.IndexOf(":") >= 0)
                                            {
                                                if (strRow.IndexOf(":") != 14 && strRow.IndexOf(":") != 15)
                                                {
                                                    if (!strRow.Contains(":{"))
                                                    {
                                                        sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strRow) + "</td>");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strRow.Substring(strRow.IndexOf(":") + 1)) + "</td>");
                                                    }
                                                }
                                                else sb.Append("<td  style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strRow) + "</td>");
                                            }
                                            else if (strRow.IndexOf("}") >= 0)
                                            {
                                                sb.Append("<td align=left  style='padding:5px'>" + HttpUtility.HtmlEncode(strRow.Substring(strRow.IndexOf("}") + 1)) + "</td>");
                                            }
                                            else
                                            {
                                                // For a plain value past the first column, this
                                                // counts how many of the following rows share both
                                                // column 1 and this column's value. Either branch
                                                // still writes one cell per row; the count decides
                                                // only whether RowCnt1 and RowCnt are reset to 1.
                                                while (l < oDT.Rows.Count - 1 && oDT.Rows.Count > l + RowCnt && m > 0
                                                    && oDT.Rows[l][1].ToString() == oDT.Rows[l + RowCnt][1].ToString()
                                                    && oDT.Rows[l][m].ToString() == oDT.Rows[l + RowCnt][m].ToString())
                                                {
                                                    if (l == 0)
                                                    {
                                                        RowCnt1++;
                                                    }
                                                    else if (l > 0 && oDT.Rows[l][1].ToString() != oDT.Rows[l - 1][1].ToString())
                                                    {
                                                        RowCnt1++;
                                                    }
                                                    RowCnt++;
                                                }

                                                if (m > 0 && RowCnt1 > 1)
                                                {
                                                    sb.Append("<td style='padding:5px' align=left rowspan= 1>" + HttpUtility.HtmlEncode(strRow) + "</td>");
                                                    RowCnt1 = 1;
                                                    RowCnt = 1;
                                                }
                                                else
                                                {
                                                    sb.Append("<td style='padding:5px' align=left>" + HttpUtility.HtmlEncode(strRow) + "</td>");
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            sb.Append("</tr>");
                        }

                        sb.Append("</table>");

                        HttpContext.Current.Session["ErrorPosition"] = "ECreateExportString, End";
                    }
                }
            }

        }

        catch (Exception ex)
        {
            export.WriteToLog("SelrarenStockSaleReport.aspx.cs:In CreateExportString() Function", ErrorText(ex));
        }
        return sb.ToString();
    }

    /// <summary>
    /// Returns the text before the first underscore. An empty string comes back when there is no
    /// underscore or when the name starts with one; for example, Opening_Qty gives Opening.
    /// </summary>
    public static string FirstString(string name)
    {
        int nameIndex = name.IndexOf("_");
        if (nameIndex > 0)
        {
            return name.Substring(0, nameIndex);
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Rebuilds the report HTML from the session DataSet and view-state criteria, writes it to a
    /// file in the application folder, optionally converts it with genClass.SaveAsExcel, and opens
    /// the file in a new window. Nothing happens if no report has been generated.
    /// </summary>
    protected void btnExportToExcel_Click(object sender, EventArgs e)
    {
        string fileNameWithoutPath = string.Empty, exportType = string.Empty;
        string exportString = string.Empty;
        DataSet ds = null;
        try
        {
            strCriteria = (string)ViewState["Criteria"];
            exportType = "xls";

            ds = (DataSet)Session["dsSelrarenStockSaleReport"];

            if (ds != null)
            {
                // The file name is the session UserName, the report name and the current time in
                // yyyyMMMddhhmmss format. The hh part is a 12-hour clock, so the same name can
                // come back twelve hours later, and the existing-file check below removes the
                // older file first.
                fileNameWithoutPath = (string)Session["UserName"] + "_SelrarenStockSaleReport_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + exportType;

                string fileNameWithPath = string.Empty;
                fileNameWithPath = Server.MapPath(fileNameWithoutPath);
                if (File.Exists(fileNameWithPath)) File.Delete(fileNameWithPath);

                StringWriter oSW = new StringWriter();
                HtmlTextWriter osHW = new HtmlTextWriter(oSW);
                // Setting this before CreateExportString adds the title, criteria and timestamp
                // rows that the on-screen table leaves out.
                IsHeader = true;
                
                if (ds.Tables.Count > 0)
                {
                    exportString = CreateExportString("Selraren Stock Sale Report", "", strCriteria, ds, true, true, chkSummary.Checked);
                }

                // AppendText would add to an existing file; the delete above makes sure each
                // export starts with an empty file.
                StreamWriter sw = File.AppendText(fileNameWithPath);
                sw.WriteLine(exportString);
                sw.Close();

                // Requires an IsExcel value in session that Convert.ToBoolean can read.
                bool IsExcel = System.Convert.ToBoolean(Session["IsExcel"].ToString());
                if (IsExcel)
                {
                    genClass.SaveAsExcel(fileNameWithPath);
                }

                // The browser opens the file through its relative name, so the file must sit where
                // the page's URL resolves it. The fixed window name reuses a single window for
                // repeated exports.
                string strWin = "<script language=JavaScript>window.open('" + fileNameWithoutPath + "','" + "SelrarenStockSaleReport" + "'," + "'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!ClientScript.IsStartupScriptRegistered("clientScript"))
                {
                    ClientScript.RegisterStartupScript(GetType(), "clientScript", strWin);
                }
            }
        }
        catch (Exception ex)
        {
            export.WriteToLog("SelrarenStockSaleReport : btnExportToExcel_Click", ErrorText(ex));
        }
    }

    /// <summary>
    /// Changing the summary option clears the shown table and message, because the displayed rows
    /// no longer match the chosen mode until the report is generated again.
    /// </summary>
    protected void chkSummary_CheckedChanged(object sender, EventArgs e)
    {
        lblErrorMsg.Text = "";
        lblTable.Text = "";
    }
}
