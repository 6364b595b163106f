/*
 * A report page that lets the user pick an area, salesman, distributor and brand, runs
 * prSalesDumpReport with those filters, shows the result in a paged grid and can export it as an
 * HTML table saved to a spreadsheet file. Page_Load fills the dropdowns on first load only.
 * btSearch_Click calls Search, which builds a readable criteria string, binds the grid and keeps
 * the DataSet and criteria in session. The three navigator handlers page through that stored
 * DataSet, and btnExcel_Click passes it with the criteria to Export_Master_ExcelSalesDump, so a
 * search must come first. Most handlers catch exceptions and write them to the log.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CLSalesForce_Export;
using System.Web.Services;
using System.Configuration;


public partial class SalesDumpComparison : System.Web.UI.Page
{
    
    #region Variables
    /// <summary>
    /// Brand-query WHERE clause built in fillCombo from Session["ItemClassificationCriteria"];
    /// stays empty when that criteria is empty.
    /// </summary>
    string strDivision = "";
    string connectionString;
    string query;
    string strLoginId;
    string strAreaId;
    /// <summary>
    /// Accumulated by Search as "label : value," pairs; a new page instance is created per request,
    /// so it starts empty on each search.
    /// </summary>
    string criteria = "";
    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Rows on the current grid page, used only to compute Session["Pages"] in the navigator
    /// handlers.
    /// </summary>
    int Oldds;
    int PageCount;
    /// <summary>
    /// Group names are checked against this when trimming column names at '~' in the export header
    /// loop.
    /// </summary>
    public string colGroup = "";
    /// <summary>
    /// Style strings for the export, each wrapped in double quotes by fetchExcelCss so it can
    /// follow style= directly.
    /// </summary>
    string excelHeader;
    string excelTitle;
    string excelTD;
    string excelTotal;
    string excelMainHeader;
    string excelTable;

    #endregion

    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
                // Fields do not survive postbacks, so the connection string and session ids are
                // read again on every request.
                connectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                strLoginId = (string)Session["LoginId"];
                strAreaId = (string)Session["UserAreaID"];

                // Dropdowns are filled only on the first request; on postback their items and
                // selections come from view state, and refilling would reset the user's choices.
                if (!Page.IsPostBack)
                {
                    txtAreaName.Attributes.Add("readonly", "readonly"); //To make the textbox as readonly.

                    // Later code strips the last two characters from these label texts, so each
                    // label must be at least two characters long or Substring throws.
                    lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                    lblBrand.Text = objGen.getLabelName("BRAND");
                    lblSalesman.Text = objGen.getLabelName("SALESMAN");

                    Session["ErrorLocation"] = "Error in DistrubutorDivision.aspx.cs :Page_Load()";
                    Session["ErrorPosition"] = "Before FillCombo()";

                    fillCombo();

                    // Navigators stay hidden until a search returns rows.
                    navigatorsetting(false);

                }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpComparison.aspx.cs :Page_Load()", ex.ToString());
        }

    }

    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in SalesDumpComparion.aspx.cs :fillCombo()";

        try
        {
            Session["ErrorPosition"] = "Before Distributor DropDownList";

            // Limits distributors to areas whose AreaParentId contains any of the user's mapped
            // area ids (LIKE '%id%'); each entry shows "distributor, area".
            ddlDistributor.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct distributorid,RTRIM(DISTRIBUTOR) + ', ' + AREA as distributor from pdistributor where areaid in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + SqlQuote((string)Session["LoginId"]) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by distributor");

            ddlDistributor.DataTextField = "distributor";
            ddlDistributor.DataValueField = "distributorId";
            ddlDistributor.DataBind();
            // The placeholder sits at index 0, which Search treats as no filter; for a label
            // "ABCDE" the entry reads "Select ABC".
            ddlDistributor.Items.Insert(0, "Select " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));

            
            // Session["ItemClassificationCriteria"] must exist, otherwise the
            // NullReferenceException is logged and the brand and salesman lists stay empty. Double
            // quotes become single quotes so the criteria's literals fit SQL syntax.
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                strDivision = " where " + (Session["ItemClassificationCriteria"].ToString()).Replace("\"", "'"); 
            }


            ddlBrand.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT distinct BRANDId as Id, BRAND as Name FROM Pitem " + strDivision + " order by name");
            ddlBrand.DataTextField = "Name";
            ddlBrand.DataValueField = "ID";
            ddlBrand.DataBind();
            ddlBrand.Items.Insert(0, "Select " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2));

            

            Session["ErrorPosition"] = "Before Fill  Salesman DropDownList";

            // Salesmen are users of type '2' among the login user's children returned by
            // fnGetUserChildren.
            query = "select name,id from usermaster where type='2' And id in (select usercode from fnGetUserChildren ('" + SqlQuote(strLoginId) + "')) ORDER BY Name";
            ddlSalesman.DataSource = objGen.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();
            ddlSalesman.Items.Insert(0, "Select " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2));
            
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpComparison.aspx.cs :fillCombo()", ex.ToString());
        }
    }
    protected void MyLnkButton_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SalesDumpComparion.aspx.cs :MyLnkButton_Click()";
        try
        {
            // Both area ids are URL-encoded so they survive as query-string values.
            String strLink = "ViewAreaTreeImage.aspx?parentName=SaleDumpComparison&Id=" + HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
            // Response.Write puts the script ahead of the page markup; the link is
            // JavaScript-encoded because it sits inside a single-quoted string.
            String strScript = "<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strLink) + "';mywin.focus();</script>";
            Response.Write(strScript);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SaleDumpComparion.aspx.cs :MyLnkButton_Click()", ex.ToString());
        }
    }
    protected void btSearch_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SalesDumpComparion.aspx.cs :btSearch_Click()";
        try
        {
            // Resets to the first page because a new result may have fewer pages than the old
            // index.
            dgReport.CurrentPageIndex = 0;
            Session["Data"] = null;
            Search();
            // Navigators are shown only when the first page of the new result has rows.
            if (dgReport.Items.Count > 0)
            {
                navigatorsetting(true);
            }
            else
            {
                navigatorsetting(false);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SaleDumpComparion.aspx.cs :btSearch_Click", ex.ToString());
        }

    }

    public void Search()
    {
        Session["ErrorLocation"] = "Error in SalesDumpComparion.aspx.cs :Search()";
        try
        {
            DataSet _dataSet = null;

            String strAreaName = string.Empty;
            String strUserID = string.Empty;
            String strDistributorID = string.Empty;
            String strBrandID = string.Empty;

            string strArea = "";

            strArea = objGen.getLabelName("AREA");
            // Same two-character trim as the dropdown labels.
            strArea = strArea.Substring(0, strArea.Length - 2);

            // Without a node picked from the area tree, the user's own area id is used and its
            // name is looked up in subgroupmaster for the criteria text.
            if (string.IsNullOrEmpty(Convert.ToString(txtAreaID.Text)))
            {
                strAreaName = strAreaId;

                String strSelect = string.Format("select Name from [dbo].subgroupmaster where id='{0}'", SqlQuote(strAreaName));
                String strResultAreaName = objGen.ReturnScaler(connectionString, strSelect);

                criteria = criteria + " " + strArea + " : " + strResultAreaName + ",";
            }
            else
            {
                strAreaName = Convert.ToString(txtAreaID.Text);

                criteria = criteria + " " + strArea + " : " + Convert.ToString(txtAreaName.Text) + ",";
            }

            // Index 0 is the placeholder; with no salesman picked the report runs for the login
            // user and the criteria shows Session["UserName"].
            if (ddlSalesman.SelectedIndex > 0)
            {
                strUserID = ddlSalesman.SelectedValue;

                criteria = criteria + " " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + " : " + ddlSalesman.SelectedItem.Text + ",";
            }
            else
            {
                strUserID = strLoginId;

                criteria = criteria + " " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + " : " + Convert.ToString(Session["UserName"]) + ",";
            }

            // Distributor and brand are passed as empty strings when not chosen and then do not
            // appear in the criteria text.
            if (ddlDistributor.SelectedIndex > 0)
            {
                strDistributorID = ddlDistributor.SelectedValue;

                criteria = criteria + " " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " : " + ddlDistributor.SelectedItem.Text + ",";
            }
            else
            {
                strDistributorID = "";
            }
            if (ddlBrand.SelectedIndex > 0)
            {
                strBrandID = ddlBrand.SelectedValue;
                criteria = criteria + " " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2) + " : " + ddlBrand.SelectedItem.Text + ",";
            }
            else
            {
                strBrandID = "";
            }

            // Area and salesman always add a pair, so there is a trailing comma to remove: " A :
            // N, S : X," becomes " A : N, S : X".
            criteria = criteria.Substring(0, criteria.Length - 1);

            // Read back by btnExcel_Click as the criteria row of the export.
            Session["Criteria"] = criteria;
            // Arguments go in the order user, area, brand, distributor, each with quotes doubled
            // by SqlQuote.
            String strQuery = string.Format("Exec prSalesDumpReport '{0}','{1}','{2}','{3}'", SqlQuote(strUserID), SqlQuote(strAreaName), SqlQuote(strBrandID), SqlQuote(strDistributorID));

            _dataSet = objGen.ExecuteSQL(connectionString, strQuery);

            dgReport.DataSource = _dataSet;
            dgReport.DataBind();
            // Kept in session because paging and export rebind or read it on later postbacks.
            Session["Data"] = _dataSet;

            // ColNo is read by btnExcel_Click. If the result has no table, the exception is logged
            // and the Excel button keeps its previous visibility.
            Session["ColNo"] = _dataSet.Tables[0].Columns.Count;

            if (_dataSet.Tables[0].Columns.Count > 0)
            {
                btnExcel.Visible = true;
            }
            else
            {
                btnExcel.Visible = false;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("SaleDumpComparion.aspx.cs :Search()", ex.ToString());
        }
    }

    protected void btReset_Click(object sender, System.EventArgs e)
    {
        try
        {

            btnExcel.Visible = false;

            // Index 0 selects each placeholder, meaning no filter.
            ddlDistributor.SelectedIndex = 0;
            ddlBrand.SelectedIndex = 0;
            ddlSalesman.SelectedIndex = 0;



            navigatorsetting(false);

            dgReport.DataSource = null;
            dgReport.DataBind();

            txtAreaID.Text = string.Empty;
            txtAreaName.Text = string.Empty;

            // Clears the stored result so paging and export have nothing left to use.
            Session["Data"] = null;


        }
        catch (Exception ex)
        {
            exp.WriteToLog("SaleDumpComparion.aspx.cs :btReset_Click()", ex.ToString());
        }

    }

    protected void DataGridNavigator2_Command1(Object sender, CommandEventArgs e)
    {
        // CommandArgument must be a boxed int page index. The grid has no source after a postback,
        // so it is rebound from Session["Data"]; after a reset that is null and the grid binds
        // empty.
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dgReport.DataSource = (System.Data.DataSet)Session["Data"];
        dgReport.DataBind();
        Session["SalesDumpPgIndex"] = dgReport.CurrentPageIndex;
        Session["SalesDumpDivPgCount"] = dgReport.PageCount;
        Session["OldDataSet"] = dgReport.Items.Count;

        PageCount = Convert.ToInt32(Session["SalesDumpDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Page count times rows on the current page: 4 pages with 10 rows gives 40, but the same 4
        // pages viewed at a last page of 3 rows gives 12.
        Session["Pages"] = PageCount * Oldds;
    }
    protected void DataGridNavigator3_Command2(Object sender, CommandEventArgs e)
    {
        // Same steps as DataGridNavigator2_Command1, for the second navigator.
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dgReport.DataSource = (System.Data.DataSet)Session["Data"];
        dgReport.DataBind();
        Session["SalesDumpPgIndex"] = dgReport.CurrentPageIndex;
        Session["SalesDumpDivPgCount"] = dgReport.PageCount;
        Session["OldDataSet"] = dgReport.Items.Count;

        PageCount = Convert.ToInt32(Session["SalesDumpDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    protected void DataGridNavigator1_Command1(Object sender, CommandEventArgs e)
    {
        // Same steps again, for the first navigator.
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dgReport.DataSource = (System.Data.DataSet)Session["Data"];
        dgReport.DataBind();
        Session["SalesDumpPgIndex"] = dgReport.CurrentPageIndex;
        Session["SalesDumpDivPgCount"] = dgReport.PageCount;
        Session["OldDataSet"] = dgReport.Items.Count;

        PageCount = Convert.ToInt32(Session["SalesDumpDivPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;

    }

    public void navigatorsetting(Boolean Value)
    {
        this.DataGridNavigator1.Visible = Value;
        this.DataGridNavigator2.Visible = Value;
        this.DataGridNavigator3.Visible = Value;

    }

    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        String strDatabaseFullPath = string.Empty;
        String strFullPath = string.Empty;
        String strFileExtension = string.Empty;
        Session["ErrorLocation"] = "Error in SalesDumpComparison.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";

        try
        {

            // Unboxing throws when Search has not stored ColNo; the catch below logs it.
            int noofColumn = ((int)Session["ColNo"]);

            // This local Export shadows the field of the same name.
            Export exp = new Export();
            strFileExtension = Convert.ToString(Session["ExcelFileExtension"]).ToLower();
            // File name is UserName, "_SalesDumpComparison_", a timestamp and the session's
            // extension in lower case; "hh" is a 12-hour clock with no AM/PM marker.
            strDatabaseFullPath = (string)Session["UserName"] + "_SalesDumpComparison_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + "." + strFileExtension;

            String strReportTitle = "Sales Dump Comparison";
            String strExcel = string.Empty;

            // Both flags true select the header rows and the isSrno == true cell formatting; the
            // company name passed here is cleared inside the method.
            strExcel = Export_Master_ExcelSalesDump(System.Configuration.ConfigurationSettings.AppSettings["CompName"], strReportTitle, "", "", (string)Session["Criteria"], (DataSet)Session["Data"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";

            // The relative name is mapped against the page's folder, and the same relative name is
            // opened in the browser below.
            strFullPath = Server.MapPath(strDatabaseFullPath);

            exp.AddExcelObject(strFullPath, strExcel, strFileExtension);

            String strScript = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(strDatabaseFullPath) + "','SaleDumpComparion','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key "clientScript" keeps the popup script from being registered twice in one
            // request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SaleDumpComparion.aspx.cs :btnExcel_Click()", ex.ToString());
        }

    }

    protected string Export_Master_ExcelSalesDump(String CName, String ReportTitle, String Control, String WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Must run first: it fills the style fields, and a null excelTable would make the next
        // lines throw.
        fetchExcelCss();
        StringBuilder sb = null;
        CName = "";

        try
        {
            DateTime dt;
            System.IO.StringWriter tw = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter hw = new System.Web.UI.HtmlTextWriter(tw);
            sb = new StringBuilder();

            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";

            // Opens an outer table and an inner title table; the title cell spans the column count
            // of the first table. The inner table is closed inside the loop only when
            // isColumnHeader is true.
            sb.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
            // Every table in the DataSet is written in turn, each with its own header and rows.
            for (int x = 0; x < oDS.Tables.Count; x++)
            {
                int colcnt = oDS.Tables[x].Columns.Count;
                if (isColumnHeader == true)
                {
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + colcnt + " style=" + excelTitle.ToString() + ">" + Criteria);
                    sb.Append("</TD></tr>");
                    sb.Append("<tr><TD colspan=" + colcnt + " style=" + excelTitle.ToString() + "> Generated On: " + DateTime.Now);
                    sb.Append("</TD></tr></table>");


                    sb.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");

                    // With rows present, an extra header row labels the fiscal years: the fourth
                    // column of the first row is parsed as a date and FYear is looked up for it in
                    // pdate. Characters from index 5 on label the six-column group and the first
                    // four the eight-column group, over a fixed 4 + 6 + 8 = 18 columns; an FYear
                    // shorter than five characters makes Substring throw.
                    if (oDS.Tables[x].Rows.Count > 0)
                    {
                    dt = DateTime.Parse(oDS.Tables[x].Rows[0][3].ToString());
                    query = "select FYear from pdate where date='" + dt.ToString("dd/MMM/yyyy") + "'";

                    string sampleView;
                    sampleView = objGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], query);

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");
                    sb.Append("<td colspan=4></td>");
                    sb.Append("<td colspan=6>FY " + sampleView.Substring(5).ToString() + "</td>");
                    sb.Append("<td colspan=8>FY " + sampleView.Substring(0, 4).ToString() + "</td>");
                    sb.Append("</tr>");
                    }

                    sb.Append("<tr style=" + excelHeader.ToString() + ">");

                    // One header cell per column, built from the column name.
                    for (int i = 0; i <= oDS.Tables[x].Columns.Count - 1; i++)
                    {
                        string colName = oDS.Tables[x].Columns[i].ColumnName.ToString();
                        int Leng = 0;
                        CLImport.TestMailImport obj = new CLImport.TestMailImport();
                        var strGroup = colGroup;
                        if(!(colName.Contains("-")) || !(colName.Contains("-")))
                        { 
                            if (strGroup != null)
                            {
                                // When colGroup names a brand or item grouping, a name containing
                                // '~' keeps only the text after the first '~'.
                                if ((strGroup.Contains("BRAND") || strGroup.Contains("BRANDALIAS") || strGroup.Contains("ITEMALIAS") || strGroup.Contains("ITEM")))
                                {
                                    if (colName.Contains("~"))
                                    {
                                        Leng = colName.IndexOf("~");
                                        string strResult = colName.Substring(Leng + 1);
                                        colName = strResult;
                                    }

                                }
                            }
                        }

                        if (isSrno == true)
                        {
                            if (isColumnHeader == true)
                            {

                                // The header is built from the raw column name, not from colName
                                // above.
                                string hdr = oDS.Tables[x].Columns[i].ColumnName.ToString();
                                int pos = 0;
                                if (hdr.IndexOf(":{") >= 0)
                                {
                                    string strReplace = "";
                                    // Each ":{...}" segment, from ":{" to the first '}' in the
                                    // name, becomes "-", and a leading "-" is dropped: "A:{x}B"
                                    // gives "A-B" and ":{1}X" gives "X". This assumes the first
                                    // '}' comes after the ':{'.
                                    while (hdr.IndexOf(":{") >= 0)
                                    {
                                        Leng = hdr.IndexOf("}");
                                        pos = hdr.IndexOf(":{");
                                        strReplace = hdr.Substring(pos, Leng + 1 - pos);
                                        hdr = hdr.Replace(strReplace, "-");
                                        if (hdr.IndexOf("-") == 0)
                                        {
                                            Leng = hdr.IndexOf("-");
                                            strReplace = hdr.Substring(Leng + 1);
                                            hdr = strReplace;
                                        }
                                    }
                                    // Every remaining ':' is then removed, one per pass.
                                    while (hdr.IndexOf(":") >= 0)
                                    {
                                        strReplace = hdr.Substring(hdr.IndexOf(":"), 1);
                                        strReplace = hdr.Replace(strReplace, "");
                                        hdr = strReplace;
                                    }
                                    sb.Append("<td> " + (hdr) + " </td>");
                                }
                                else if (hdr.ToString().Contains("}"))
                                {
                                    // Names with '}' but no ':{' keep the text from the first '}'
                                    // with braces removed: "{ab}Sales" gives "Sales".
                                    string result = hdr.Substring(hdr.IndexOf('}'), hdr.Length - hdr.IndexOf('}'));
                                    sb.Append("<td> " + result.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                }
                                else
                                {
                                    sb.Append("<td> " + hdr.ToString() + " </td>");
                                }

                            }
                        }

                        if (isSrno == false)
                        {
                            // Without serial numbers the raw names are written and the SL column
                            // is left out.
                            if (isColumnHeader == true && oDS.Tables[x].Columns[i].ColumnName != "SL")
                            {
                                sb.Append("<td> " + (oDS.Tables[x].Columns[i].ColumnName).ToString() + " </td>");
                            }
                        }

                    }
                    sb.Append("</tr>");

                }

                for (int j = 0; j <= oDS.Tables[x].Rows.Count - 1; j++)
                {
                    // Once set, no further cells of this row are written, although the row is
                    // still closed.
                    bool SkipRow = new bool();
                    SkipRow = false;
                    sb.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int i = 0; i <= oDS.Tables[x].Columns.Count - 1; i++)
                    {
                        if (SkipRow == false)
                        {
                            // Whole numbers and decimals both count as numeric and pick the
                            // numeric branches below.
                            Boolean isNum = IsNumeric(oDS.Tables[x].Rows[j][i].ToString());
                            string subtotal = "";

                            // Case-sensitive, so it does not match this page's own title "Sales
                            // Dump Comparison". Session["SalesSubTotal"] names the column whose
                            // value marks subtotal rows.
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                string strsubtotal = (string)HttpContext.Current.Session["SalesSubTotal"];

                                if (strsubtotal == null || strsubtotal == "")
                                {
                                    subtotal = "";
                                }
                                else
                                {
                                    subtotal = oDS.Tables[x].Rows[j][strsubtotal].ToString();
                                }
                            }

                            string rtab = oDS.Tables[x].Rows[j][i].ToString();

                            if (isSrno == true)
                            {
                                if (isColumnHeader == true)
                                {
                                    // rtab is the current cell, so in a row marked GRANDTOTAL only
                                    // the marking cell gets excelTotal unless the subtotal column
                                    // flags the whole row.
                                    if (subtotal == "SUBTOTAL" || rtab == "SUBTOTAL" || rtab == "GRANDTOTAL")
                                    {
                                        if (isNum == true)
                                        {
                                            // Decimals keep excelTotal as is; whole numbers have
                                            // the "mso-number-format:0\.00;" rule removed so they
                                            // show without two decimals. Text cells have "right"
                                            // turned into "left".
                                            if (oDS.Tables[x].Rows[j][i].ToString().Contains("."))
                                            {
                                                sb.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[x].Rows[j][i].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                sb.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + (oDS.Tables[x].Rows[j][i].ToString()) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            sb.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + (oDS.Tables[x].Rows[j][i].ToString()) + "</td>");
                                        }

                                    }
                                    else if (isNum == true)
                                    {
                                        // Numeric cells outside total rows are written unstyled,
                                        // with or without a decimal point.
                                        if (oDS.Tables[x].Rows[j][i].ToString().Contains("."))
                                        {
                                            sb.Append("<td >" + oDS.Tables[x].Rows[j][i].ToString() + "</td>");
                                        }
                                        else
                                        {
                                            sb.Append("<td >" + oDS.Tables[x].Rows[j][i].ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[x].Rows[j][i].ToString().IndexOf(":") >= 0)
                                    {
                                        // Values whose first ':' is at index 14 or 15 are written
                                        // unchanged; other values containing ":{" keep only the
                                        // text after the first ':', so "ab:{x}cd" gives "{x}cd".
                                        if (oDS.Tables[x].Rows[j][i].ToString().IndexOf(":") != 14 && oDS.Tables[x].Rows[j][i].ToString().IndexOf(":") != 15)
                                        {
                                            if (!oDS.Tables[x].Rows[j][i].ToString().Contains(":{"))
                                            {
                                                sb.Append("<td align=left>" + (oDS.Tables[x].Rows[j][i].ToString()).ToString() + "</td>");
                                            }
                                            else
                                            {

                                                sb.Append("<td align=left>" + (oDS.Tables[x].Rows[j][i].ToString()).Substring(oDS.Tables[x].Rows[j][i].ToString().IndexOf(":") + 1) + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            sb.Append("<td align=left>" + (oDS.Tables[x].Rows[j][i].ToString()).ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[x].Rows[j][i].ToString().IndexOf("}") >= 0)
                                    {
                                        // Keeps the text after the first '}': "{7}North" gives
                                        // "North".
                                        sb.Append("<td align=left>" + (oDS.Tables[x].Rows[j][i].ToString()).Substring(oDS.Tables[x].Rows[j][i].ToString().IndexOf("}") + 1) + "</td>");
                                    }

                                    else
                                    {
                                        sb.Append("<td align=left>" + (oDS.Tables[x].Rows[j][i].ToString()).ToString() + "</td>");
                                    }

                                }
                            }

                            // Without column headers, a cell equal to GRANDTOTAL or AVAILABILITY
                            // stops the rest of its row, and a column named GRANDTOTAL is left
                            // out; this page's call does not reach this branch.
                            if (isSrno == true && isColumnHeader == false && (oDS.Tables[x].Columns[i].ColumnName) != "GRANDTOTAL")
                            {
                                string rtab2 = oDS.Tables[x].Rows[j][i].ToString();

                                if (rtab2 == "GRANDTOTAL" || rtab2 == "AVAILABILITY")
                                {
                                    SkipRow = true;
                                }
                                else
                                {
                                    sb.Append("<td >" + oDS.Tables[x].Rows[j][i].ToString() + "</td>");
                                }
                            }

                            if (isSrno == false)
                            {
                                // Without serial numbers the SL column's cells are dropped,
                                // matching the header loop.
                                if (isColumnHeader == true && (oDS.Tables[x].Columns[i].ColumnName) != "SL")
                                {
                                    sb.Append("<td >" + oDS.Tables[x].Rows[j][i].ToString() + "</td>");
                                }
                            }

                            // Same row-stopping rule as above, also dropping the SL column.
                            if (isSrno == false && isColumnHeader == false && (oDS.Tables[x].Columns[i].ColumnName) != "SL" && (oDS.Tables[x].Columns[i].ColumnName) != "GRANDTOTAL")
                            {
                                string rtab1 = oDS.Tables[x].Rows[j][i].ToString();

                                if (rtab1 == "GRANDTOTAL" || rtab1 == "AVAILABILITY")
                                {
                                    SkipRow = true;
                                }
                                else
                                {
                                    sb.Append("<td >" + oDS.Tables[x].Rows[j][i].ToString() + "</td>");
                                }
                            }
                        }

                    }
                    // Closed even when SkipRow cut the row short.
                    sb.Append("</tr>");

                }

            }

            sb.Append("</table>");

        }

        catch (System.Data.Odbc.OdbcException OdbcErr)
        {
            // Only ODBC errors are caught here; any other exception reaches btnExcel_Click's
            // catch.
            exp.WriteToLog("Export_Master_Excel Function", OdbcErr.ToString());
        }

        // After a caught ODBC error, the markup built up to that point is returned.
        return sb.ToString();
    }

    protected void fetchExcelCss()
    {
        // A missing session key concatenates as empty, giving "\"\"" rather than null.
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }

    protected Boolean IsNumeric(String NDays)
    {
        bool blValue;
        int iValue;
        // Tries int first and falls back to double, using the current culture, so "12" and "12.5"
        // are numeric while "" and "abc" are not.
        blValue = int.TryParse(NDays, out iValue);

        if (blValue == false)
        {
            Double ddays;
            blValue = Double.TryParse(NDays, out ddays);
        }

        return blValue;
    }

    private static string SqlQuote(string value)
    {
        // Doubles single quotes so the value fits inside a quoted SQL literal ("a'b" gives
        // "a''b"); null stays null, which string.Format writes as empty.
        return value == null ? null : value.Replace("'", "''");
    }

}
