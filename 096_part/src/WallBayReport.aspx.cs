/*
 * Builds a wall bay report page. On first load it fills the unit, state, financial-year and brand
 * selectors from database lookups; on search it runs the prWallBayReport stored procedure with the
 * chosen filters. Export_Master_WallBayReport turns the returned DataSet into an HTML table,
 * grouping columns named "prefix_suffix" under two-row headers and merging repeated values with
 * rowspans. The HTML is shown in Label2, and the DataSet and filter caption are kept in ViewState.
 * btExcel_Click reads only that ViewState, so a search has to succeed before an export can produce
 * a file.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;

public class WallBayReport : System.Web.UI.Page
{
    /// <summary>
    /// These controls are declared here rather than in a designer file, so their names must match
    /// the control IDs in the page markup for ASP.NET to wire them up.
    /// </summary>
    protected DropDownList ddlState;
    protected DropDownList ddlFyear;
    protected DropDownList ddlUOM;
    protected ListBox lstbrand;
    protected Button btSearch;
    protected Button btReset;
    protected ImageButton btExcel;
    protected Label lblErrorMsg;
    protected Label Label2;
    protected HtmlForm form1;

    /// <summary>
    /// Is false on every new page instance and is set true only by btExcel_Click, so the report
    /// title and "Generated on" rows appear in the exported file but not in the on-screen HTML.
    /// </summary>
    private bool IsHeader;

    /// <summary>
    /// Each request builds a new page instance, so these fields are reset on every postback; values
    /// that must survive between requests go into ViewState instead.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string strQuery = string.Empty;
    string strDefaultUOM = string.Empty;
    string str9LCaseUOM = string.Empty;
    string strWallBayBrands = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {           
            if (!this.Page.IsPostBack)
            {                
                // The lookups run only on the first request. Values selected on postbacks come
                // back through the controls' own state, and rebinding here would overwrite the
                // user's choices.
                strDefaultUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");
                if (strDefaultUOM == "")
                {
                    // Falls back to "0" when the settings row is missing or empty, so later code
                    // never works with an empty string.
                    strDefaultUOM = "0";
                }
                // Looks up the ID of the unit keyed '9LCASE'. It becomes the report's fixed output
                // unit below, or "0" when no such unit exists.
                str9LCaseUOM = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select ID from UOMMaster where UOMKey='9LCASE'");
                if (str9LCaseUOM == "")
                {
                    str9LCaseUOM = "0";
                }
                strWallBayBrands = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'WallBayBrands'");

                //Filling UOM
                strQuery = "select ID,UOMDescription as Name from UOMMaster where isQuantity = 1";

                // Only quantity units (isQuantity = 1) are offered. FillCombo's DataSet is bound
                // only when it holds at least one table.
                DataSet dscombo = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", strQuery);

                if (dscombo.Tables.Count > 0)
                {
                    ddlUOM.DataSource = dscombo;
                    ddlUOM.DataTextField = "Name";
                    ddlUOM.DataValueField = "ID";
                    ddlUOM.DataBind();

                    // Index 0 holds an entry whose text and value are both "ReportingUnit".
                    // btReset_Click relies on this index to tell whether a real unit is selected.
                    ddlUOM.Items.Insert(0, "ReportingUnit");

                    if (str9LCaseUOM != "")
                    {
                        // The chosen unit is also stored in ViewState so btReset_Click can restore
                        // it after the fields above have been reset on a postback.
                        ddlUOM.SelectedValue = str9LCaseUOM;
                        ViewState["UOM"] = str9LCaseUOM;
                    }
                    else
                    {
                        ddlUOM.SelectedValue = "0";
                        ViewState["UOM"] = "0";
                    }

                    // The list is disabled, so the user cannot change the unit. The search then
                    // sends whatever unit was selected here as @UOM.
                    ddlUOM.Enabled = false;
                }

                //Filling State
                strQuery = "select distinct StateId as Id,State as Name from AreaLevelMaster,Pcustomer where  AreaLevelMaster.AreaId = Pcustomer.AreaId and StateId is not Null order by State";

                // States are taken only from areas that have customers in Pcustomer, and rows with
                // a null StateId are excluded, so every listed state has an ID.
                DataSet dscombo1 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "State", strQuery);

                if (dscombo1.Tables.Count > 0)
                {
                    ddlState.DataSource = dscombo1;
                    ddlState.DataTextField = "Name";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    // btSearch_Click treats index 0, this "Select State" entry, as "no state
                    // filter" and passes an empty @State.
                    ddlState.Items.Insert(0, "Select State");
                    ddlState.SelectedValue = "0";
                }

                //Filling FYear
                strQuery = "select distinct FYear from Pdate order by FYear";

                DataSet dscombo2 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "FYear", strQuery);

                if (dscombo2.Tables.Count > 0)
                {
                    ddlFyear.DataSource = dscombo2;
                    ddlFyear.DataTextField = "FYear";
                    ddlFyear.DataValueField = "FYear";
                    ddlFyear.DataBind();
                    // Finds the financial year containing today by matching pdate.date against
                    // today's date formatted as two-digit day, three-letter month and four-digit
                    // year.
                    strQuery = "select Fyear from pdate where date='" + DateTime.Now.ToString("ddMMMyyyy") + "'";
                    strQuery = genObj.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    ddlFyear.SelectedValue = strQuery;

                    // Kept in ViewState so btReset_Click can restore the current financial year on
                    // a later postback.
                    ViewState["Fyear"] = strQuery;

                }

                //Filling Items
                strQuery = "select distinct BrandId as Id, Brand as Name from PItem,pdistributor where PItem.Itemid <> pdistributor.UnkItemId and divisionid is not null ";

                if (strWallBayBrands != "")
                {
                    // The WallBayBrands setting is inserted verbatim into an IN clause, so it has
                    // to hold a comma-separated list in SQL syntax. When it is empty, all matching
                    // brands are listed.
                    strQuery = strQuery + " and BrandId in (" + strWallBayBrands + ")";
                }

                // "order by 2" sorts by the second selected column, the brand name.
                strQuery = strQuery + " order by 2";

                DataSet dscombo3 = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "Brand", strQuery);

                if (dscombo3.Tables.Count > 0)
                {
                    lstbrand.DataSource = dscombo3;
                    lstbrand.DataTextField = "Name";
                    lstbrand.DataValueField = "Id";
                    lstbrand.DataBind();
                }
            }
        }
        catch (Exception ex)
        {
            // Any lookup failure is only logged. Controls that were not filled before the failure
            // stay empty and the page still renders.
            exp.WriteToLog("WallBayReport.aspx.cs:In Page_Load() Function", ex.ToString());
        }        
    }

    protected void btSearch_Click(object sender, EventArgs e)
    {
        string strcondition = string.Empty;
        string strWhereTitle = string.Empty;
        string strbrand = string.Empty;
        // Earlier results are cleared first, so a failed search leaves nothing stale for
        // btExcel_Click to export.
        ViewState["strWhereTitle"] = null;
        ViewState["dsResult"] = null;

        try
        {
            // Index 0 is the "Select State" placeholder inserted in Page_Load, so it maps to an
            // empty state filter and adds nothing to the caption.
            if (ddlState.SelectedIndex == 0)
            {
                strcondition = "";
            }
            else
            {
                strcondition = ddlState.SelectedValue;
                strWhereTitle = "State:" + ddlState.SelectedItem.Text;
            }

            foreach (ListItem li in lstbrand.Items)
            {
                if (li.Selected)
                {
                    // Each selected brand value is wrapped in single quotes with inner quotes
                    // doubled. For example, selecting values 3 and 7 builds "'3','7',".
                    strbrand = strbrand + "'" + li.Value.Replace("'", "''") + "',";
                }
            }

            if (strbrand.Length > 0)
            {
                // Drops the trailing comma, so "'3','7',"' becomes "'3','7'". When nothing is
                // selected the string stays empty and @Brands is sent as "".
                strbrand = strbrand.Substring(0, strbrand.Length - 1);
            }            

            // The caption always starts with a comma when no state is chosen, for example
            // ",Financial Year:X,Output In:Y". It is shown above the column headers only in the
            // exported file.
            strWhereTitle = strWhereTitle + ",Financial Year:" + ddlFyear.SelectedValue + ",Output In:" + ddlUOM.SelectedItem.Text;

            // QUOTED_IDENTIFIER is switched off in the same batch, just before the procedure call.
            // The filter values travel as parameters rather than as text in the batch.
            strQuery = @"SET QUOTED_IDENTIFIER OFF exec prWallBayReport @UserId, @State, @FYear, @UOM, @Brands";
            exp.WriteToLog("WallBayReport.aspx.cs:In btSearch_Click() Function", strQuery);

            DataSet ds1 = new DataSet();
            // This connection reads the "SqlConnectionString" setting, while the GenClass lookups
            // in Page_Load use the "ConnectionString" setting.
            using (SqlConnection sqlConn = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]))
            using (SqlCommand sqlCmd = new SqlCommand(strQuery, sqlConn))
            {
                // Convert.ToString turns a missing session value into an empty string rather than
                // null.
                sqlCmd.Parameters.AddWithValue("@UserId", Convert.ToString(Session["UserId"]));
                sqlCmd.Parameters.AddWithValue("@State", strcondition ?? "");
                sqlCmd.Parameters.AddWithValue("@FYear", ddlFyear.SelectedValue ?? "");
                sqlCmd.Parameters.AddWithValue("@UOM", ddlUOM.SelectedValue ?? "");
                sqlCmd.Parameters.AddWithValue("@Brands", strbrand ?? "");

                using (SqlDataAdapter sqlAdapter = new SqlDataAdapter(sqlCmd))
                {
                    sqlAdapter.Fill(ds1, "Report");
                }
            }
            // The report is rendered and saved only when the procedure returns at least one result
            // set. Export_Master_WallBayReport reads table 0 before it checks the table count.
            if (ds1.Tables.Count > 0)
            {
                // IsHeader is still false on this request, so the HTML for the label has only the
                // two header rows and the data rows.
                string head1 = Export_Master_WallBayReport("Wall Bay Report", "Wall Bay Report", "Wall Bay Report", strWhereTitle, "", ds1, true, true);
                Label2.Text = head1.ToString();
                btExcel.Enabled = true;

                ViewState["strWhereTitle"] = strWhereTitle;
                // The whole DataSet is serialized into the page's ViewState. The export button
                // reads it back from there instead of calling the procedure again.
                ViewState["dsResult"] = ds1;
            }
        }
        catch (Exception ex)
        {
            // On failure the error is only logged. Because ViewState was cleared at the start, no
            // earlier results remain for export.
            exp.WriteToLog("WallBayReport.aspx.cs:In btSearch_Click() Function", ex.ToString());
        }
    }

    protected void btReset_Click(object sender, EventArgs e)
    {
        try
        {
            ViewState["strWhereTitle"] = null;
            ViewState["dsResult"] = null;

            lstbrand.ClearSelection();
            ddlState.SelectedIndex = 0;
            // Restores the financial year that Page_Load stored for today. This relies on the
            // first request having stored it in ViewState.
            ddlFyear.SelectedValue = (string)ViewState["Fyear"];

            // The unit is restored only when something other than the "ReportingUnit" entry at
            // index 0 is selected.
            if (ddlUOM.SelectedIndex > 0)
            {
                ddlUOM.SelectedValue = (string)ViewState["UOM"];
            }
            // Disables export and clears the rendered report, matching the ViewState entries
            // cleared above.
            btExcel.Enabled = false;
            Label2.Text = string.Empty;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("WallBayReport.aspx.cs:In btReset_Click() Function", ex.ToString());
        }
    }

    /// <summary>
    /// Returns the report as an HTML table string. oDS must be non-null and hold at least one
    /// table, because table 0 is read first; otherwise the exception is logged and rethrown to the
    /// caller. Both callers in this page pass "Wall Bay Report" as the title and true for both
    /// flags.
    /// </summary>
    public string Export_Master_WallBayReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList arrTerritoryName = new ArrayList();
        ArrayList arrSecondSpecialColumn = new ArrayList();

        StringBuilder oStringBuilder = null;
        string columnValue = "";       

        // CName is cleared on entry, so the value passed by the caller has no effect on the
        // output.
        CName = "";

        // Records the current function and step in the session before each stage, so the session
        // shows how far rendering got if it fails.
        HttpContext.Current.Session["ErrorLocation"] = "WallBayReport, Export_Master_WallBayReport Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";

        #region Variables Declaration

        string strCurrentColumn_healderName = "";
        string strNextColumn_healderName = string.Empty;
        int colspan = 0;
        int span = 0;
        // rspan is the look-ahead offset used when comparing a row with the rows below it. dspan
        // is the rowspan written for a merged cell. Both start at 1 and are reset to 1 after each
        // use.
        int rspan = 1;
        int dspan = 1;

        #endregion

        try
        {
            // Collects the distinct prefixes (text before the first underscore) and the distinct
            // full names of every column that contains an underscore, checking each list by a
            // linear search before adding.
            for (int i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                string strColumnName = oDS.Tables[0].Columns[i].ColumnName.ToString();
                if (strColumnName.Contains("_"))
                {
                    bool isTerritoryNameExist = true;
                    bool issecondSpecialColNameExist = true;

                    // FirstString returns "" for a name that starts with "_", so such columns add
                    // an empty prefix.
                    string strFirstValueOfTheColumn = FirstString(strColumnName);
                    string strSecondSpecialColumnName = strColumnName;

                    if (arrTerritoryName.Count > 0)
                    {
                        for (int j = 0; j < arrTerritoryName.Count; j++)
                        {
                            string strArrTerritoryNameValue = (string)arrTerritoryName[j];
                            if (strArrTerritoryNameValue == strFirstValueOfTheColumn)
                            {
                                isTerritoryNameExist = false;
                                break;
                            }
                        }
                        if (isTerritoryNameExist == true)
                        {
                            arrTerritoryName.Add(strFirstValueOfTheColumn);
                        }
                    }
                    else if (arrTerritoryName.Count == 0)
                    {
                        arrTerritoryName.Add(strFirstValueOfTheColumn);
                    }
                    if (arrSecondSpecialColumn.Count > 0)
                    {
                        for (int j = 0; j < arrSecondSpecialColumn.Count; j++)
                        {
                            string strArrTColumnNameValue = (string)arrSecondSpecialColumn[j];
                            if (strArrTColumnNameValue == strSecondSpecialColumnName)
                            {
                                issecondSpecialColNameExist = false;
                                break;
                            }
                        }
                        if (issecondSpecialColNameExist == true)
                        {
                            arrSecondSpecialColumn.Add(strSecondSpecialColumnName);
                        }
                    }
                    else if (arrSecondSpecialColumn.Count == 0)
                    {
                        arrSecondSpecialColumn.Add(strSecondSpecialColumnName);
                    }
                }
            }

            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            oStringBuilder = new StringBuilder();

            if (oDS.Tables.Count > 0)
            {
                #region Building the HTML Code

                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

                //Header
                if (IsHeader == true)
                {
                    // Opens an outer table and adds the title and timestamp rows, each spanning as
                    // many columns as table 0 has.
                    oStringBuilder.Append("<table class='table'><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'>" + ReportTitle);
                    oStringBuilder.Append("</TD></tr>");
                    oStringBuilder.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> Generated on " + DateTime.Now.ToString());
                    oStringBuilder.Append("</TD></tr>");
                }

                // Each table in the DataSet gets its own header and data rows, but the header
                // cells are always built from table 0's columns.
                for (int iTable = 0; iTable < oDS.Tables.Count; iTable++)
                {
                    int colCount = oDS.Tables[iTable].Columns.Count;

                    //Column Header
                    if (isColumnHeader == true)
                    {
                        if (IsHeader == true)
                        {
                            // The filter caption row is written only for the exported file, since
                            // IsHeader is true only there.
                            oStringBuilder.Append("<tr><TD colspan=" + colCount + ">" + WC + "</tr>");
                        }

                        oStringBuilder.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                        oStringBuilder.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");

                        #region First Header Row

                        for (int iheader = 0; iheader < oDS.Tables[0].Columns.Count; iheader++)
                        {
                            strCurrentColumn_healderName = oDS.Tables[0].Columns[iheader].ColumnName.ToString().Trim();

                            // A column without an underscore gets a single header cell spanning
                            // both header rows.
                            if (strCurrentColumn_healderName.IndexOf("_") == -1)
                            {
                                oStringBuilder.Append("<td rowspan = " + 2 + ">" + strCurrentColumn_healderName + "</td>  ");
                            }
                            else
                            {
                                // Consecutive columns that share a prefix are merged into one
                                // first-row cell. For columns Brand, A_Qty, A_Val and B_Qty: A_Qty
                                // sets columnValue "A" with colspan 1; A_Val sees that the next
                                // prefix is "B", so it writes "A" with colspan 2; B_Qty has no
                                // next column (an empty name), so it writes "B" with colspan 1.
                                strNextColumn_healderName = iheader + 1 < oDS.Tables[0].Columns.Count ? oDS.Tables[0].Columns[iheader + 1].ColumnName.ToString().Trim() : string.Empty;
                                if (colspan == 0)
                                {
                                    if (strCurrentColumn_healderName.IndexOf("_") > 0)
                                    {
                                        // A column whose name starts with "_" fails this test, so
                                        // it keeps the previous columnValue and is counted into
                                        // that group.
                                        columnValue = strCurrentColumn_healderName.Substring(0, strCurrentColumn_healderName.IndexOf("_"));
                                    }
                                    colspan = colspan + 1;
                                    if (strNextColumn_healderName.IndexOf("_") == -1 || strNextColumn_healderName.Substring(0, strNextColumn_healderName.IndexOf("_")) != columnValue)
                                    {
                                        span = 1;
                                    }
                                }
                                else if (strNextColumn_healderName.IndexOf("_") == -1 || strNextColumn_healderName.Substring(0, strNextColumn_healderName.IndexOf("_")) != columnValue)
                                {
                                    span = 1;
                                    colspan = colspan + 1;
                                }
                                else
                                {
                                    colspan = colspan + 1;
                                }
                                if (span == 1)
                                {
                                    oStringBuilder.Append("<td align=\"center\" colspan = " + colspan + "> " + columnValue + "</td>  ");
                                    // Resets the counters after writing a group, so the next
                                    // underscore column starts a new group.
                                    colspan = 0;
                                    span = 0;
                                }
                            }
                        }

                        oStringBuilder.Append("</tr>");

                        #endregion
                        #region Second Header Row

                        oStringBuilder.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;color: black;background-color: white;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");

                        for (int iheader = 0; iheader < oDS.Tables[0].Columns.Count; iheader++)
                        {
                            strCurrentColumn_healderName = oDS.Tables[0].Columns[iheader].ColumnName.ToString().Trim();
                            // The second row holds the text after the first underscore, for
                            // example "Qty", "Val" and "Qty" in the example above. Columns without
                            // an underscore get no cell here because their first-row cell spans
                            // two rows.
                            if (strCurrentColumn_healderName.IndexOf("_") > 0)
                            {
                                oStringBuilder.Append("<td> " + strCurrentColumn_healderName.Substring(strCurrentColumn_healderName.IndexOf("_") + 1) + "</td>  ");

                            }
                        }
                        oStringBuilder.Append("</tr>");

                        #endregion
                    }
                    //Column Data
                    for (int iRecord = 0; iRecord <= oDS.Tables[iTable].Rows.Count - 1; iRecord++)
                    {
                        // Once a cell in this row equals "GRANDTOTAL" or "AVAILABILITY" in the
                        // branches further down, IsEmptyRow makes the row skip its remaining
                        // columns.
                        bool IsEmptyRow = false;
                        #region HTML FOR THE EXPORT EXCEL FILE

                        oStringBuilder.Append("<tr class='TableCell'>");
                        for (int iCol = 0; iCol <= oDS.Tables[iTable].Columns.Count - 1; iCol++)
                        {
                            if (IsEmptyRow == false)
                            {
                                #region Empty SubTotalCheck Row
                                string isSubTotalCheck = "";
                                // The subtotal column is read from the session only for titles
                                // containing "SALES SUMMARY". With this page's "Wall Bay Report"
                                // title, isSubTotalCheck stays empty.
                                if (ReportTitle.Contains("SALES SUMMARY")) //Sales Report
                                {
                                    String subtotalcolumn = (string)HttpContext.Current.Session["SalesSubTotal"];

                                    if (subtotalcolumn == null || subtotalcolumn == "")
                                    {
                                        isSubTotalCheck = "";
                                    }
                                    else
                                    {
                                        isSubTotalCheck = oDS.Tables[iTable].Rows[iRecord][subtotalcolumn].ToString();
                                    }
                                }
                                string currentRow = oDS.Tables[iTable].Rows[iRecord][iCol].ToString();
                                #endregion

                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        // Total markers are written as plain cells, without the
                                        // colon, brace or merge handling below.
                                        if (isSubTotalCheck == "SUBTOTAL" || currentRow == "SUBTOTAL" || currentRow == "GRANDTOTAL")
                                        {
                                            oStringBuilder.Append("<td>" + oDS.Tables[iTable].Rows[iRecord][iCol].ToString() + "</td>");
                                        }
                                        else if (oDS.Tables[iTable].Rows[iRecord][iCol].ToString().IndexOf(":") >= 0)
                                        {
                                            // A value containing a colon is written whole when its
                                            // first colon is at index 14 or 15, or when it has no
                                            // ":{". Otherwise only the text after the first colon
                                            // is kept, so "ab:{x" becomes "{x".
                                            if (oDS.Tables[iTable].Rows[iRecord][iCol].ToString().IndexOf(":") != 14 && oDS.Tables[iTable].Rows[iRecord][iCol].ToString().IndexOf(":") != 15)
                                            {
                                                if (!oDS.Tables[iTable].Rows[iRecord][iCol].ToString().Contains(":{"))
                                                {
                                                    oStringBuilder.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRecord][iCol].ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    oStringBuilder.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRecord][iCol].ToString().Substring(oDS.Tables[iTable].Rows[iRecord][iCol].ToString().IndexOf(":") + 1) + "</td>");
                                                }
                                            }
                                            else
                                            {
                                                oStringBuilder.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRecord][iCol].ToString() + "</td>");
                                            }
                                        }
                                        else if (oDS.Tables[iTable].Rows[iRecord][iCol].ToString().IndexOf("}") >= 0)
                                        {
                                            // A value with a brace but no colon keeps only the
                                            // text after its first "}", so "x}Name" becomes
                                            // "Name".
                                            oStringBuilder.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRecord][iCol].ToString().Substring(oDS.Tables[iTable].Rows[iRecord][iCol].ToString().IndexOf("}") + 1) + "</td>");
                                        }
                                        else
                                        {
                                            // Looks down from the current row while the next rows
                                            // have the same column-1 value and the same value in
                                            // this column. Column 0 is never merged. For column 1
                                            // with values X, X, Y, row 0 finds one match, so dspan
                                            // becomes 2.
                                            while (iRecord < oDS.Tables[iTable].Rows.Count - 1 && oDS.Tables[iTable].Rows.Count > iRecord + rspan && iCol > 0 &&
                                            (oDS.Tables[iTable].Rows[iRecord][1].ToString() == oDS.Tables[iTable].Rows[iRecord + rspan][1].ToString() && oDS.Tables[iTable].Rows[iRecord][iCol].ToString() == oDS.Tables[iTable].Rows[iRecord + rspan][iCol].ToString()))
                                            {
                                                //start Select Distinct Value Where Empty value added
                                                if (iRecord == 0)
                                                {
                                                    dspan++;
                                                }
                                                else if (iRecord > 0 && oDS.Tables[iTable].Rows[iRecord][1].ToString() != oDS.Tables[iTable].Rows[iRecord - 1][1].ToString())
                                                {
                                                    dspan++;
                                                }
                                                else if (iRecord > 0 && oDS.Tables[iTable].Rows[iRecord][1].ToString() == oDS.Tables[iTable].Rows[iRecord - 1][1].ToString() && oDS.Tables[iTable].Rows[iRecord][1].ToString() == oDS.Tables[iTable].Rows[iRecord + 1][1].ToString() && (iRecord + 2 >= oDS.Tables[iTable].Rows.Count || oDS.Tables[iTable].Rows[iRecord][1].ToString() != oDS.Tables[iTable].Rows[iRecord + 2][1].ToString()))
                                                {
                                                    dspan++;
                                                }
                                                rspan++;
                                                //end Select Distinct Value Where Empty value added
                                            }

                                            // A cell that repeats the previous row's column-1
                                            // value and its own column's value is treated as
                                            // covered by a rowspan written above, so no cell is
                                            // written. In the X, X, Y example, row 1 is skipped
                                            // this way.
                                            if (iRecord > 0 && iCol > 0 && oDS.Tables[iTable].Rows[iRecord][1].ToString() == oDS.Tables[iTable].Rows[iRecord - 1][1].ToString()
                                            && oDS.Tables[iTable].Rows[iRecord][iCol].ToString() == oDS.Tables[iTable].Rows[iRecord - 1][iCol].ToString())
                                            {
                                                if (iCol > 0 && dspan > 1)
                                                {
                                                    dspan = 1;
                                                    rspan = 1;
                                                }
                                                
                                            }
                                            else if (iCol > 0 && dspan > 1)
                                            {
                                                // Writes the merged cell once with the counted
                                                // rowspan. For X, X, Y this is a cell "X" spanning 2
                                                // rows, and row 2 then gets a plain cell "Y".
                                                oStringBuilder.Append("<td align=left rowspan= \"" + dspan + "\" >" + oDS.Tables[iTable].Rows[iRecord][iCol].ToString() + "</td>");
                                                dspan = 1;
                                                rspan = 1;
                                            }
                                            else
                                            {
                                                oStringBuilder.Append("<td align=left>" + oDS.Tables[iTable].Rows[iRecord][iCol].ToString() + "</td>");
                                            }
                                            // Resets the look-ahead offset when it moved but no
                                            // merged cell was written, so the next cell starts
                                            // comparing from the row directly below.
                                            if (rspan > 1 && iRecord < oDS.Tables[iTable].Rows.Count - 1 && iCol > 0)
                                            {
                                                rspan = 1;
                                            }
                                        }
                                    }
                                }
                                #region GENERATING DATA IN EXCEL FORMAT

                                // These three branches apply only when one or both flags are
                                // false. With both set to true, as this page passes them, every
                                // data cell comes from the branch above.
                                if (isSrno == true && isColumnHeader == false && oDS.Tables[iTable].Columns[iCol].ColumnName != "GRANDTOTAL")
                                {
                                    String stringData = oDS.Tables[iTable].Rows[iRecord][iCol].ToString();
                                    if (stringData == "GRANDTOTAL" || stringData == "AVAILABILITY")
                                    { IsEmptyRow = true; }
                                    else
                                    {
                                        oStringBuilder.Append("<td >" + oDS.Tables[iTable].Rows[iRecord][iCol].ToString() + "</td>");
                                    }
                                }



                                if (isSrno == false && isColumnHeader == true && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL")
                                {
                                    oStringBuilder.Append("<td >" + oDS.Tables[iTable].Rows[iRecord][iCol].ToString() + "</td>");
                                }

                                if (isSrno == false && isColumnHeader == false && oDS.Tables[iTable].Columns[iCol].ColumnName != "SL" && oDS.Tables[iTable].Columns[iCol].ColumnName != "GRANDTOTAL")
                                {
                                    String stringData = oDS.Tables[iTable].Rows[iRecord][iCol].ToString();
                                    if (stringData == "GRANDTOTAL" || stringData == "AVAILABILITY")
                                    { IsEmptyRow = true; }
                                    else
                                    {
                                        oStringBuilder.Append("<td >" + oDS.Tables[iTable].Rows[iRecord][iCol].ToString() + "</td>");
                                    }
                                }

                                #endregion
                            }
                        }
                        oStringBuilder.Append("</tr>");

                        #endregion
                    }
                }

                // Closes only the innermost open table. With IsHeader set, the outer table opened
                // for the title rows is left open in the string.
                oStringBuilder.Append("</table>");

                #endregion

                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }

        catch (Exception ex)
        {
            exp.WriteToLog("WallBayReport Export Excel Function", ex.ToString());
            // The exception is rethrown after logging, so the caller's catch decides what the user
            // sees.
            throw;
        }

        return oStringBuilder.ToString();
    }

    /// <summary>
    /// Returns the text before the first underscore when it appears after position 0; otherwise
    /// returns "". For example, "A_Qty" gives "A", while "_Qty" and "Brand" both give "".
    /// </summary>
    public static String FirstString(String name)
    {
        //Find the position of underscore.
        int result = name.IndexOf("_");

        //Check whether position returned is greater than 0.
        if (result > 0)
        {
            return name.Substring(0, result);
        }
        return "";
    }

    protected void btExcel_Click(object sender, ImageClickEventArgs e)
    {
        try
        {
            string strWhereTitle = string.Empty;
            strWhereTitle = (string)ViewState["strWhereTitle"];

            string strFolderPath = string.Empty;
            string strFilenameFormat = string.Empty;
            string strExtension = string.Empty;
            DataSet dsExcel = null;

            strExtension = "xls";
            // Uses the DataSet and caption saved by the last successful search. Without a search,
            // dsExcel is null and rendering throws, which leads to the error message below.
            dsExcel = (DataSet)ViewState["dsResult"];

            // The file name combines the session user name, the report name and a timestamp in the
            // yyyyMMMddhhmmss format with a 12-hour clock. For example, user "u1" produces a name
            // such as "u1_WallBayReport_<timestamp>.xls".
            strFilenameFormat = Session["UserName"] + "_" + "WallBayReport" + "_" + System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strExtension;
            strFolderPath = string.Empty;

            // MapPath resolves the bare file name relative to the current page's folder. That is
            // also the relative URL the browser opens below.
            strFolderPath = Server.MapPath(strFilenameFormat);

            if (File.Exists(strFolderPath))
            {
                // Deletes any file already at this path, because AppendText below would otherwise
                // add this report to its existing content.
                File.Delete(strFolderPath);
            }

            StringWriter stringWrite = new StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            // Set just before rendering, so the exported file includes the title, timestamp and
            // filter-caption rows that the on-screen version leaves out.
            IsHeader = true;

            string result = Export_Master_WallBayReport("Wall Bay Report", "Wall Bay Report", "Wall Bay Report", strWhereTitle, "", dsExcel, true, true);
            StreamWriter fileWriter = File.AppendText(strFolderPath);
            // The file contains the HTML table string, even though it is given an .xls extension.
            fileWriter.WriteLine(result);
            fileWriter.Close();

            // Requires Session["IsExcel"] to be set to "true" or "false"; if it is missing or
            // holds other text, the conversion throws and the catch shows the export error
            // message.
            bool ConvertIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (ConvertIsExcel == true)
            {
                genObj.SaveAsExcel(strFolderPath);
            }

            // Opens the saved file in a browser window named "WallBayReport" once the page has
            // loaded.
            string strScript = "<script language=JavaScript>" + "window.open('" + strFilenameFormat + "','WallBayReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');" + "</script>";
            // The key check ensures the script is added at most once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("WallBayReport.aspx.cs:In btnExcel_Click ", ex.ToString());
            // Any failure while exporting, from a missing search result to file or session errors,
            // is logged and shown to the user as one generic message.
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }
}
