/*
 * Wall bay report page. On first load it fills the state, financial-year, unit and brand selectors
 * from the database. The search button runs the prWallBayReport stored procedure with the chosen
 * filters, renders the result into Label2 as an HTML table, and keeps the DataSet and filter
 * caption in ViewState. The Excel button reads that ViewState data, renders the same table with
 * title rows (IsHeader), writes it to a file in the page's folder and opens it in a pop-up window.
 * Reset restores the selections saved in ViewState during the first load.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Text;

public class WallBayReport : System.Web.UI.Page
{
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
    /// IsHeader is false by default and only btExcel_Click sets it to true, so the title and
    /// timestamp rows appear in the exported file but not in the on-screen table.
    /// </summary>
    private bool IsHeader;

    private Export exp = new Export();
    private GenClass genObj = new GenClass();
    /// <summary>
    /// These fields live for one request only; they are filled in Page_Load's first-load branch and
    /// are empty on postbacks.
    /// </summary>
    string strQuery = String.Empty;
    string strDefaultUOM = String.Empty;
    string str9LCaseUOM = String.Empty;
    string strWallBayBrands = String.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        
        try
        {
            // Selectors are bound only on the first GET; postbacks keep their items and selections
            // through ViewState.
            if (!Page.IsPostBack)
            {
                strDefaultUOM = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'DefaultUOM'");

                // An empty scalar result becomes "0", so the code below has a value to compare and
                // select.
                if (strDefaultUOM == "")
                    strDefaultUOM = "0";

                str9LCaseUOM = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select ID from UOMMaster where UOMKey='9LCASE'");

                if (str9LCaseUOM == "")
                    str9LCaseUOM = "0";

                strWallBayBrands = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select Name from SETTINGS where Id= 'WallBayBrands'");

                strQuery = "select ID,UOMDescription as Name from UOMMaster where isQuantity = 1";
                DataSet dsUOM = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "UOMMaster", strQuery);
                if (dsUOM.Tables.Count > 0)
                {
                    ddlUOM.DataSource = dsUOM;
                    ddlUOM.DataTextField = "Name";
                    ddlUOM.DataValueField = "ID";
                    ddlUOM.DataBind();
                    // The placeholder item has "ReportingUnit" as both text and value and sits at
                    // index 0, above the bound units.
                    ddlUOM.Items.Insert(0, "ReportingUnit");
                    if (str9LCaseUOM != "")
                    {
                        // The 9LCASE unit is preselected and the list is then disabled, so users
                        // cannot change the unit; the value is kept in ViewState for
                        // btReset_Click. Setting SelectedValue to an id that is not in the list
                        // throws, and the catch below only logs it.
                        ddlUOM.SelectedValue = str9LCaseUOM;
                        ViewState["UOM"] = str9LCaseUOM;
                    }
                    else
                    {
                        ddlUOM.SelectedValue = "0";
                        ViewState["UOM"] = "0";
                    }
                    ddlUOM.Enabled = false;
                }
                
                
                strQuery = "select distinct StateId as Id,State as Name from AreaLevelMaster,Pcustomer where  AreaLevelMaster.AreaId = Pcustomer.AreaId and StateId is not Null order by State";
                DataSet dsState = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "State", strQuery);
                if (dsState.Tables.Count > 0)
                {
                    ddlState.DataSource = dsState;
                    ddlState.DataTextField = "Name";
                    ddlState.DataValueField = "ID";
                    ddlState.DataBind();
                    // Index 0, "Select State", means no state filter; btSearch_Click checks
                    // SelectedIndex for this.
                    ddlState.Items.Insert(0, "Select State");
                    ddlState.SelectedIndex = 0;
                }

                strQuery = "select distinct FYear from Pdate order by FYear";
                DataSet dsFyear = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "FYear", strQuery);
                if (dsFyear.Tables.Count > 0)
                {
                    ddlFyear.DataSource = dsFyear;
                    ddlFyear.DataTextField = "FYear";
                    ddlFyear.DataValueField = "FYear";
                    ddlFyear.DataBind();
                    // Looks up the financial year that contains today's date and preselects it.
                    // The date is formatted as day, three-letter month and four-digit year. The
                    // value is saved in ViewState for btReset_Click.
                    strQuery = "select Fyear from pdate where date='" + System.DateTime.Now.ToString("ddMMMyyyy") + "'";
                    strQuery = genObj.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strQuery);
                    ddlFyear.SelectedValue = strQuery;
                    ViewState["Fyear"] = strQuery;
                }


                // When the WallBayBrands setting is present, it is spliced verbatim into an IN
                // clause, so it must be a comma-separated list that is valid in SQL. "order by 2"
                // sorts by the brand name column.
                strQuery = "select distinct BrandId as Id, Brand as Name from PItem,pdistributor where PItem.Itemid <> pdistributor.UnkItemId and divisionid is not null ";
                if (strWallBayBrands != "")
                    strQuery = strQuery + " and BrandId in (" + strWallBayBrands + ")";
                strQuery += " order by 2";
                DataSet dsBrand = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Brand", strQuery);
                if (dsBrand.Tables.Count > 0)
                {
                    lstbrand.DataSource = dsBrand;
                    lstbrand.DataTextField = "Name";
                    lstbrand.DataValueField = "Id";
                    lstbrand.DataBind();

                }
            }
        }
        catch (Exception ex)
        {
            // Any failure is only logged; the page still renders with whatever selectors were
            // bound before it.
            exp.WriteToLog("WallBayReport.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }

    protected void btSearch_Click(object sender, EventArgs e)
    {
        string strState = string.Empty;
        string strWhereTitle = string.Empty;
        string strBrand = string.Empty;

        // Clearing the saved result first means a failed search leaves nothing for btExcel_Click
        // to export.
        ViewState["strWhereTitle"] = null;
        ViewState["dsResult"] = null;
        
        try
        {
            if (ddlState.SelectedIndex == 0)
            { 
                strState = "";
            }
            else
            {
                strState = ddlState.SelectedValue;
                strWhereTitle = "State:" + ddlState.SelectedItem.Text;
            }

            foreach (ListItem item in lstbrand.Items)
            {
                if (item.Selected)
                {

                    // Each selected brand value is quoted, with embedded apostrophes doubled. For
                    // example, selections A and B'C give 'A','B''C' once the trailing comma is
                    // removed below.
                    strBrand = strBrand + "'" + item.Value.Replace("'", "''") + "',";
                }
            }
            if (strBrand.Length > 0)
            {
                strBrand = strBrand.Substring(0, strBrand.Length - 1);
            }
            

            // With no state chosen the caption starts with a comma, e.g. ",Financial Year:X,Output
            // In:Y".
            strWhereTitle += ",Financial Year:" + ddlFyear.SelectedValue + ",Output In:" + ddlUOM.SelectedItem.Text;

            // Scalar parameters are wrapped in single quotes with apostrophes doubled.
            // QUOTED_IDENTIFIER OFF lets the brand list, which itself contains single quotes, be
            // passed as a double-quoted string literal, e.g. "'A','B'", with any embedded double
            // quotes doubled. The session user id is the first argument.
            strQuery = "SET QUOTED_IDENTIFIER OFF exec prWallBayReport '" + Convert.ToString(Session["UserId"]).Replace("'", "''") + "','" + strState.Replace("'", "''") + "','" + ddlFyear.SelectedValue.Replace("'", "''") + "','" + ddlUOM.SelectedValue.Replace("'", "''") + "',\"" + strBrand.Replace("\"", "\"\"") + "\"";
            // The full command text is logged before it runs.
            exp.WriteToLog("WallBayReport.aspx.cs:In btSearch_Click() Function", strQuery);
            DataSet dsReoprt = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "Report", strQuery);
            if (dsReoprt.Tables.Count > 0)
            {
                string strReport = Export_Master_WallBayReport("Wall Bay Report", "Wall Bay Report", "Wall Bay Report", strWhereTitle, "", dsReoprt, true, true);
                Label2.Text = strReport;
                btExcel.Enabled = true;
                ViewState["strWhereTitle"] = strWhereTitle;
                // The DataSet and caption are stored only after a result comes back; btExcel_Click
                // reads them from here later.
                ViewState["dsResult"] = dsReoprt;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("WallBayReport.aspx.cs:In btSearch_Click() Function", ex.ToString());
        }

    }

    /// <summary>
    /// Restores the defaults saved on first load and clears the stored result, which also disables
    /// export.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        ViewState["strWhereTitle"] = null;
        ViewState["dsResult"] = null;
        ddlState.SelectedIndex = 0;
        ddlFyear.SelectedValue = (string)ViewState["Fyear"];
        ddlUOM.SelectedValue = (string)ViewState["UOM"];
        btExcel.Enabled  = false;
        Label2.Text = string.Empty;
    }

    /// <summary>
    /// Builds an HTML table string from oDS. It writes a two-row header in which columns named
    /// prefix_suffix are grouped under a shared prefix cell, then one row per data row. How each
    /// cell is formatted depends on isSrno, isColumnHeader and markers in the cell text. Exceptions
    /// inside the try are logged rather than rethrown.
    /// </summary>
    public string Export_Master_WallBayReport(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        ArrayList ColHeader = new ArrayList();
        ArrayList Cols = new ArrayList();
        StringBuilder strHTML = null;
        CName = "";
        // Stage markers are written into the session as the method proceeds.
        HttpContext.Current.Session["ErrorLocation"] = "WallBayReport, Export_Master_WallBayReport Function";
        HttpContext.Current.Session["ErrorPosition"] = "Export_Master_WallBayReport, Begin";
        string strColumn = "";
        string new_var_test = string.Empty;
        int val = 0, val1 = 0;
        int rowspan = 1, rowspan1 = 1;
        try
        {
            int i;
            // Collects, without duplicates, the prefix before the first underscore (ColHeader) and
            // the full name (Cols) of every underscore column. For example, A_Q1 and A_Q2 give
            // ColHeader [A] and Cols [A_Q1, A_Q2].
            for (i = 0; i <= oDS.Tables[0].Columns.Count - 1; i++)
            {
                string CNam = oDS.Tables[0].Columns[i].ColumnName.ToString();
                if (CNam.Contains("_"))
                {
                    bool AddVerHed = true;
                    bool AddVerSub = true;
                    // FirstString returns "" when the underscore is at index 0, so a column named
                    // like _X adds an empty prefix.
                    string headeracl = FirstString(CNam);
                    string headersub = CNam;
                    if (ColHeader.Count > 0)
                    {
                        for (int h = 0; h < ColHeader.Count; h++)
                        {
                            string value = (string)ColHeader[h];
                            if (value == headeracl)
                            {
                                AddVerHed = false;
                            }
                        }
                        if (AddVerHed == true)
                        {
                            ColHeader.Add(headeracl);
                        }
                    }
                    else if (ColHeader.Count == 0)
                    {
                        ColHeader.Add(headeracl);
                    }
                    if (Cols.Count > 0)
                    {
                        for (int h = 0; h < Cols.Count; h++)
                        {
                            string value = (string)Cols[h];
                            if (value == headersub)
                            {
                                AddVerSub = false;
                            }
                        }
                        if (AddVerSub == true)
                        {
                            Cols.Add(headersub);
                        }
                    }
                    else if (Cols.Count == 0)
                    {
                        Cols.Add(headersub);
                    }

                }
            }

            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);
            strHTML = new StringBuilder();

            if (oDS.Tables.Count > 0)
            {
                HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
                
                // Title and generation-time rows are added only when IsHeader is set, which
                // happens in the Excel export.
                if (IsHeader == true)
                {
                    strHTML.Append("<table class='table'><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'>" + ReportTitle);
                    strHTML.Append("</TD></tr>");
                    strHTML.Append("<tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style='color: #003ce7;'> Generated on " + DateTime.Now.ToString());
                    strHTML.Append("</TD></tr>");
                }
                // Every table in oDS gets data rows, but the header cells always come from the
                // columns of Tables[0].
                for (int k = 0; k < oDS.Tables.Count; k++)
                {
                    int Count = oDS.Tables[k].Columns.Count;
                    if (isColumnHeader == true)
                    {
                        if (IsHeader == true)
                        {
                            strHTML.Append("<tr><TD colspan=" + Count + ">" + WC + "</tr>");
                        }
                        strHTML.Append("<table border=" + "\"1\"" + " cellspacing=" + "\"0\"" + " cellpadding=" +
                                            "\"3\"" + ">");
                        strHTML.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;font-weight: bold;color: black;background-color: #F7F9FB;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");


                        for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                        {
                            CName = oDS.Tables[0].Columns[j].ColumnName.ToString().Trim();
                            // Plain columns span both header rows. Underscore columns share one
                            // first-row cell per prefix and get their suffix in the second row.
                            if (CName.IndexOf("_") == -1)
                            {
                                strHTML.Append("<td rowspan = 2>" + CName + "</td>  ");
                            }
                            else
                            {
                                // new_var_test is the next column's name, or empty after the last
                                // column; it decides whether the current prefix group ends here.
                                new_var_test = (j + 1 < oDS.Tables[0].Columns.Count) ? oDS.Tables[0].Columns[j + 1].ColumnName.ToString().Trim() : string.Empty;
                                // val counts the columns in the current prefix group, and
                                // strColumn holds its prefix. The group's cell is written when the
                                // next column has no underscore or a different prefix. Trace for
                                // Region, A_Q1, A_Q2: Region gets rowspan 2; A_Q1 sets strColumn
                                // to A and val to 1; A_Q2 sees no next column, so val becomes 2
                                // and "A" is written with colspan 2.
                                if (val == 0)
                                {
                                    if (CName.IndexOf("_") > 0)
                                    {
                                        strColumn = CName.Substring(0, CName.IndexOf("_"));
                                    }
                                    val = val + 1;
                                }
                                else if ((new_var_test.IndexOf("_") == -1) || (new_var_test.Substring(0, new_var_test.IndexOf("_")) != strColumn))
                                {

                                    val1 = 1;
                                    val = val + 1;
                                }
                                else
                                {
                                    val = val + 1;
                                }
                                if (val1 == 1)
                                {
                                    strHTML.Append("<td align=" + "\"center\"" + " colspan = " + val + "> " + strColumn + "</td>  ");
                                    val = 0;
                                    val1 = 0;
                                }
                            }
                        }
                        strHTML.Append("</tr>");

                        strHTML.Append("<tr style='border-right: dimgray thin solid;border-top: dimgray thin solid;border-left: dimgray thin solid;border-bottom: darkgray thin solid;color: black;background-color: white;font-family:Helvetica,Arial,sans-serif;font-size: 12px;border: 1px solid #D8DDE6;'>");

                        for (int j = 0; j < oDS.Tables[0].Columns.Count; j++)
                        {
                            CName = oDS.Tables[0].Columns[j].ColumnName.ToString().Trim();
                            // The second header row holds the text after the first underscore,
                            // e.g. Q1 and Q2 in the trace above. Plain columns add nothing here
                            // because their first-row cells already span two rows.
                            if (CName.IndexOf("_") > 0)
                            {
                                strHTML.Append("<td> " + CName.Substring(CName.IndexOf("_") + 1) + "</td>  ");
                            }
                        }
                        strHTML.Append("</tr>");
                    }
                    for (int l = 0; l <= oDS.Tables[k].Rows.Count - 1; l++)
                    {
                        // Once a GRANDTOTAL or AVAILABILITY value sets glflag, the remaining cells
                        // of that row are suppressed.
                        bool glflag = false;
                        strHTML.Append("<tr class='TableCell'>");
                        for (int j = 0; j <= oDS.Tables[k].Columns.Count - 1; j++)
                        {
                            if (!(glflag))
                            {
                                string strval = "";
                                // Only titles containing SALES SUMMARY read the subtotal column
                                // named in the session. With the "Wall Bay Report" title used by
                                // this page's calls, strval stays empty.
                                if (ReportTitle.Contains("SALES SUMMARY"))
                                {
                                    string strsubtotal = (string)HttpContext.Current.Session["SalesSubTotal"];
                                    if (strsubtotal == null || strsubtotal == "")
                                    {
                                        strval = "";
                                    }
                                    else
                                    {
                                        strval = oDS.Tables[k].Rows[l][strsubtotal].ToString();
                                    }
                                }
                                string strGrand = oDS.Tables[k].Rows[l][j].ToString();
                                
                                if (isSrno == true)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        // SUBTOTAL and GRANDTOTAL marker cells are written
                                        // unchanged.
                                        if (strval == "SUBTOTAL" || strGrand == "SUBTOTAL" || strGrand == "GRANDTOTAL")
                                        {

                                            strHTML.Append("<td>" + oDS.Tables[k].Rows[l][j].ToString() + "</td>");
                                        }
                                        else if (oDS.Tables[k].Rows[l][j].ToString().IndexOf(":") >= 0)
                                        {
                                            // A cell whose first colon is not at index 14 or 15
                                            // and that contains ":{" loses everything up to that
                                            // colon, e.g. "k:{v}" is shown as "{v}". Other cells
                                            // with a colon are written whole.
                                            if (oDS.Tables[k].Rows[l][j].ToString().IndexOf(":") != 14 && oDS.Tables[k].Rows[l][j].ToString().IndexOf(":") != 15)
                                            {
                                                if (!oDS.Tables[k].Rows[l][j].ToString().Contains(":{"))
                                                {
                                                    strHTML.Append("<td align=" + "left" + ">" + oDS.Tables[k].Rows[l][j].ToString().ToString() + "</td>");
                                                }
                                                else
                                                {
                                                    strHTML.Append("<td align=" + "left" + ">" + oDS.Tables[k].Rows[l][j].ToString().Substring(oDS.Tables[k].Rows[l][j].ToString().IndexOf(":") + 1) + "</td>");

                                                }
                                            }
                                            else
                                            {
                                                strHTML.Append("<td align=" + "left" + ">" + oDS.Tables[k].Rows[l][j].ToString().ToString() + "</td>");
                                            }


                                        }
                                        else
                                        {
                                            // Text up to and including the first "}" is dropped,
                                            // e.g. "{3}North" is shown as "North".
                                            if (oDS.Tables[k].Rows[l][j].ToString().IndexOf("}") >= 0)
                                            {
                                                strHTML.Append("<td align=" + "left" + ">" + oDS.Tables[k].Rows[l][j].ToString().Substring(oDS.Tables[k].Rows[l][j].ToString().IndexOf("}") + 1) + "</td>");
                                            }
                                            else
                                            {
                                                // For j > 0 only, counts how many following rows
                                                // repeat both column 1 and this column's value, so
                                                // such a run becomes one cell with a rowspan.
                                                // rowspan1 is the look-ahead offset. rowspan grows
                                                // only on the first row, or where column 1 differs
                                                // from the previous row.
                                                while (l < (oDS.Tables[k].Rows.Count - 1) && (oDS.Tables[k].Rows.Count > l + rowspan1) && j > 0 && (oDS.Tables[k].Rows[l][1].ToString() == oDS.Tables[k].Rows[l + rowspan1][1].ToString()) && (oDS.Tables[k].Rows[l][j].ToString() == oDS.Tables[k].Rows[l + rowspan1][j].ToString()))
                                                {
                                                    if (l == 0)
                                                    {
                                                        rowspan += 1;
                                                    }
                                                    else if (l > 0 && oDS.Tables[k].Rows[l][1].ToString() != oDS.Tables[k].Rows[l - 1][1].ToString())
                                                    {
                                                        rowspan += 1;
                                                    }

                                                    rowspan1 += 1;
                                                }

                                                // A cell that matches the previous row in column 1
                                                // and in its own column is skipped, because the
                                                // earlier row's rowspan covers it. Trace with column
                                                // 1 values X, X, Y and column 2 values P, P, Q: row
                                                // 0 finds one match, writes P with rowspan 2 and
                                                // resets the counters; row 1 is skipped for column
                                                // 2; row 2 writes Q normally.
                                                if (!(l > 0 && j > 0 && (oDS.Tables[k].Rows[l][1].ToString() == oDS.Tables[k].Rows[l - 1][1].ToString()) && (oDS.Tables[k].Rows[l][j].ToString() == oDS.Tables[k].Rows[l - 1][j].ToString())))
                                                {
                                                    if (j > 0 && rowspan > 1)
                                                    {
                                                        strHTML.Append("<td align=left rowspan= " + "\"" + rowspan + "\"" + " >" + oDS.Tables[k].Rows[l][j].ToString().ToString() + "</td>");
                                                        // Both counters are reset only when a spanned cell
                                                        // is written; otherwise they carry over to later
                                                        // cells.
                                                        rowspan = 1;
                                                        rowspan1 = 1;
                                                    }
                                                    else
                                                    {
                                                        strHTML.Append("<td align=left>" + oDS.Tables[k].Rows[l][j].ToString().ToString() + "</td>");
                                                    }
                                                }


                                            }

                                        }
                                    }
                                }


                                // Without column headers, columns named GRANDTOTAL are left out,
                                // and a GRANDTOTAL or AVAILABILITY value ends the row's output.
                                if (isSrno == true && isColumnHeader == false)
                                {
                                    if (oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        string Grand = oDS.Tables[k].Rows[l][j].ToString();
                                        if (Grand == "GRANDTOTAL" || Grand == "AVAILABILITY")
                                        {
                                            glflag = true;
                                        }
                                        else
                                        {
                                            strHTML.Append("<td >" + oDS.Tables[k].Rows[l][j].ToString() + "</td>");
                                        }
                                    }
                                    
                                }
                                // With isSrno false, any column named SL is left out.
                                if (isSrno == false)
                                {
                                    if (isColumnHeader == true)
                                    {
                                        if (oDS.Tables[k].Columns[j].ColumnName != "SL")
                                        {
                                            strHTML.Append("<td >" + oDS.Tables[k].Rows[l][j].ToString() + "</td>");
                                        }
                                    }
                                }
                                if (isSrno == false && isColumnHeader == false)
                                {
                                    if (oDS.Tables[k].Columns[j].ColumnName != "SL" && oDS.Tables[k].Columns[j].ColumnName != "GRANDTOTAL")
                                    {
                                        string Grand = oDS.Tables[k].Rows[l][j].ToString();
                                        if (Grand == "GRANDTOTAL" || Grand == "AVAILABILITY")
                                        {
                                            glflag = true;
                                        }
                                        else
                                        {
                                            strHTML.Append("<td >" + oDS.Tables[k].Rows[l][j].ToString() + "</td>");
                                        }
                                    }
                                }
                            }

                        }
                        strHTML.Append("</tr>");
                    }
                }

                strHTML.Append("</table>");
                HttpContext.Current.Session["ErrorPosition"] = "Export Class, Export Master Excel Function, End";
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("WallBayReport Export Excel Function", ex.ToString());
        }
        // btSearch_Click puts the returned string into Label2, and btExcel_Click writes it to the
        // export file.
        return (strHTML.ToString());
    }
    private static string ToFileNamePart(string value)
    {
        // Null or empty input gives an empty name part.
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }
        char[] invalid = Path.GetInvalidFileNameChars();
        StringBuilder sb = new StringBuilder(value.Length);
        foreach (char c in value)
        {
            // Each character that is invalid in a file name becomes an underscore, e.g. a/b
            // becomes a_b.
            sb.Append(Array.IndexOf(invalid, c) >= 0 ? '_' : c);
        }
        return sb.ToString();
    }

    public static String FirstString(String name)
    {
        // Returns the text before the first underscore, e.g. Sales_Q1 gives Sales. No underscore,
        // or one at index 0, gives "".
        int count = name.IndexOf("_");
        if (count > 0)
        {
            return name.Substring(0, count);
        }
        return "";
    }

    protected void btExcel_Click(object sender, ImageClickEventArgs e)
    {
        try
        {

            string strWhereTitle = string.Empty;
            // Both values come from the last successful search. Without one, dsResult is null, the
            // export call throws, and the catch below shows the error label.
            strWhereTitle = (string)ViewState["strWhereTitle"];

            string strHead4 = string.Empty;
            string filepath = string.Empty;
            string extn = string.Empty;
            DataSet ds = null;
            extn = "xls";
            ds = (DataSet)ViewState["dsResult"];

            // The file name is the sanitized user name, then "_WallBayReport_", then a timestamp
            // down to the second with a 12-hour hh field. Two exports by the same user within the
            // same second therefore share a name, and the older file is deleted first.
            strHead4 = ToFileNamePart((string)Session["UserName"]) + "_WallBayReport_" + System.Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + extn;
            filepath = string.Empty;
            // MapPath resolves the bare name relative to the page's folder, so the pop-up can open
            // the file by that same relative name.
            filepath = Server.MapPath(strHead4);
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
            StringWriter sw = new StringWriter();
            HtmlTextWriter hw = new HtmlTextWriter(sw);
            // Turning IsHeader on makes the export include the title and generation-time rows.
            IsHeader = true;

            string strReport = Export_Master_WallBayReport("Wall Bay Report", "Wall Bay Report", "Wall Bay Report", strWhereTitle, "", ds, true, true);
            // AppendText creates a fresh file, because any earlier one at this path was deleted
            // above.
            StreamWriter qq = File.AppendText(filepath);
            qq.WriteLine(strReport);
            qq.Close();

            // Session["IsExcel"] must hold text that Convert.ToBoolean accepts, such as "True"; a
            // missing value throws and ends in the catch.
            Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (IsExcel == true)
            {
                genObj.SaveAsExcel(filepath);
            }
            string script = "<script language=JavaScript>window.open(" + "'" + strHead4 + "'" + "," + "'WallBayReport'" + "," + @"'width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The pop-up script is registered only once under this key for the response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
           
        }
        catch (Exception ex)
        {
            // Failures are logged and reported to the user through lblErrorMsg.
            exp.WriteToLog("WallBayReport.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }

}
