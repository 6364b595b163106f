/*
 * Builds a sales dump comparison report. On first load it fills the distributor, brand and
 * salesman dropdowns, each limited to the logged-in user's scope. On search it runs
 * prSalesDumpReport with the chosen area, salesman, brand and distributor, then binds the result
 * to the grid. The DataSet, a readable criteria string and the column count are kept in Session;
 * the three pagers rebind from Session["Data"] and the Excel export reads all three, so Search
 * must succeed before either is used. The export turns the DataSet into HTML table markup using
 * styles held in Session, hands it to Export.AddExcelObject, and opens the file in a new window.
 */
using System;
using System.Data;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using CLImport;
using System.Data.Odbc;
public partial class SalesDumpComparison : System.Web.UI.Page
{
    #region "Declaration"
    /// <summary>
    /// Read again on every request in Page_Load, because fields on a page instance do not survive
    /// between requests.
    /// </summary>
    private String connectionString;
    private String query;
    private string strLoginId;
    private string strAreaId;
    /// <summary>
    /// Helper that supplies label captions and runs the lookup, scalar and DataSet queries used
    /// throughout.
    /// </summary>
    GenClass objGen = new GenClass();
    private String strDivision = "";
    /// <summary>
    /// Search adds one " label : value," piece per filter and then cuts the trailing comma; the
    /// field starts empty on each request.
    /// </summary>
    private String criteria = "";
    private Export exp = new Export();
    /// <summary>
    /// Only used to compute Session["Pages"] in the pager handlers.
    /// </summary>
    private int Oldds, PageCount;
    public string colGroup = "";// To check whether Column of Group
    # region "For cssExcel"
    /// <summary>
    /// Inline style strings wrapped in double quotes by fetchExcelCss; they stay null until that
    /// method runs at the start of each export.
    /// </summary>
    private string excelHeader = null;
    private string excelTitle = null;
    private string excelTD = null;
    private string excelTotal = null;
    private string excelMainHeader = null;
    private string excelTable = null;
    #endregion
    #endregion
    #region "Controls"
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label lblBrand;
    protected System.Web.UI.WebControls.DropDownList ddlBrand;
    protected System.Web.UI.WebControls.Label lblDistributor;
    protected System.Web.UI.WebControls.DropDownList ddlDistributor;
    protected System.Web.UI.WebControls.Label lblSalesman;
    protected System.Web.UI.WebControls.DropDownList ddlSalesman;
    protected System.Web.UI.WebControls.LinkButton MyLnkButton;
    protected System.Web.UI.WebControls.TextBox txtAreaName;
    protected System.Web.UI.WebControls.ListBox lbNodes;
    protected System.Web.UI.WebControls.TextBox txtAreaID;
    protected System.Web.UI.WebControls.Button btSearch;
    protected System.Web.UI.WebControls.Button btReset;
    protected System.Web.UI.WebControls.Button btnExcel;
    protected System.Web.UI.WebControls.DataGrid dgReport;
    protected System.Web.UI.HtmlControls.HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    #endregion
    #region "Page load Section"
    /// <summary>
    /// Session values are read on every request, but control setup runs only on the first GET; on
    /// postbacks the dropdown items are restored from view state. Any exception is logged and
    /// swallowed, so the page still renders.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            strLoginId = (string)Session["LoginId"];
            strAreaId = (string)Session["UserAreaID"];
            if (!this.Page.IsPostBack)
            {
                
                // Sets the browser-side readonly attribute so the area name can't be typed in;
                // txtAreaID and txtAreaName are read in Search and cleared on reset.
                txtAreaName.Attributes.Add("readonly", "readonly");
                // Later code calls Substring(0, Length - 2) on these captions to drop their last
                // two characters, so a caption shorter than two characters would throw.
                lblDistributor.Text = objGen.getLabelName("DISTRIBUTOR");
                lblBrand.Text = objGen.getLabelName("BRAND");
                lblSalesman.Text = objGen.getLabelName("SALESMAN");
                // Breadcrumbs kept in Session to record where a failure happened.
                Session["ErrorLocation"] = "Error in DistrubutorDivision.aspx.cs :Page_Load()";
                Session["ErrorPosition"] = "Before FillCombo()";
                fillCombo();
                // Pagers stay hidden until a search returns rows.
                navigatorsetting(false); 
            }
            }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpComparison.aspx.cs :Page_Load()", ex.ToString());
        }
    }

    /// <summary>
    /// Each dropdown is bound and then gets a "Select ..." prompt at index 0, which Search and
    /// reset treat as "no selection". The first failure skips the remaining dropdowns, because one
    /// catch covers them all.
    /// </summary>
    private void fillCombo()
    {
        Session["ErrorLocation"] = "Error in SalesDumpComparion.aspx.cs :fillCombo()";
        try
        {
            Session["ErrorPosition"] = "Before Distributor DropDownList";
            // Distributors are limited to areas whose AreaParentId contains any of the user's
            // mapped area ids, matched by LIKE '%id%'. The displayed text joins the right-trimmed
            // distributor name with its area, e.g. "ABC, North".
            ddlDistributor.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select distinct distributorid,RTRIM(DISTRIBUTOR) + ', ' + AREA as distributor from pdistributor where areaid in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + EscapeSql((string)Session["LoginId"]) + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by distributor");
            ddlDistributor.DataTextField = "distributor"; ddlDistributor.DataValueField = "distributorId"; ddlDistributor.DataBind();
            // Inserted after DataBind so the prompt sits at index 0; the Insert(int, string)
            // overload gives it the same text and value.
            ddlDistributor.Items.Insert(0, "Select " + (lblDistributor.Text).Substring(0, lblDistributor.Text.Length - 2));

            // ToString throws if this Session entry is missing. When it is non-empty it becomes a
            // WHERE clause on Pitem, with double quotes turned into single quotes.
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                strDivision = " where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
            }
            ddlBrand.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "SELECT distinct BRANDId as Id, BRAND as Name FROM Pitem " + strDivision + " order by name");
            ddlBrand.DataTextField = "Name"; ddlBrand.DataValueField = "ID"; ddlBrand.DataBind();
            ddlBrand.Items.Insert(0, "Select " + (lblBrand.Text).Substring(0, lblBrand.Text.Length - 2));


            Session["ErrorPosition"] = "Before Fill  Salesman DropDownList";
            // Only users of type '2' among the login user's children returned by fnGetUserChildren
            // are listed.
            query = "select name,id from usermaster where type='2' And id in (select usercode from fnGetUserChildren ('" + EscapeSql(strLoginId) + "')) ORDER BY Name";
            ddlSalesman.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
            ddlSalesman.DataTextField = "Name"; ddlSalesman.DataValueField = "id"; ddlSalesman.DataBind();
            ddlSalesman.Items.Insert(0, "Select " + (lblSalesman.Text).Substring(0, lblSalesman.Text.Length - 2));        
        
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SalesDumpComparison.aspx.cs :fillCombo()", ex.ToString());
        }
    }
    #endregion
    /// <summary>
    /// Doubles each single quote so the value can sit inside a single-quoted T-SQL literal, e.g.
    /// O'Neil becomes O''Neil. A null input gives null, which string concatenation then renders as
    /// empty.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }
    /// <summary>
    /// Writes a script straight into the response that opens the ViewAreaTreeImage window, passing
    /// the user's own area and the area currently picked. Each query value is URL-encoded, then the
    /// whole path is JavaScript-string-encoded for the single-quoted href. A missing
    /// Session["UserAreaID"] throws, and the error is logged.
    /// </summary>
    protected void MyLnkButton_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SalesDumpComparion.aspx.cs :MyLnkButton_Click()";
        try
        {
        string path = "ViewAreaTreeImage.aspx?parentName=SaleDumpComparison&Id="+ HttpUtility.UrlEncode(Session["UserAreaID"].ToString()) + "&AreaId=" + HttpUtility.UrlEncode(txtAreaID.Text);
        string strScpt="<Script language=javascript>mywin=window.open('','ViewAreaTreeImage','status=no,width=490,height=610,left=230,top=80'); mywin.location.href='"+HttpUtility.JavaScriptStringEncode(path)+"';mywin.focus();</script>";
             Response.Write(strScpt);
        }
        catch (Exception ex)
            {
                exp.WriteToLog("SaleDumpComparion.aspx.cs :MyLnkButton_Click()", ex.ToString());
            }
    }
    protected void btSearch_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in SalesDumpComparion.aspx.cs :btSearch_Click()";
        try
        {
            // Resets to page 0, since the old page index may not exist in the new result.
            dgReport.CurrentPageIndex = 0;
            // Cleared first so a failed search leaves no stale data for the pagers or the export.
            Session["Data"]=null;
            Search();
            // Items counts only the rows on the current page, so an empty result hides the pagers.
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
    /// <summary>
    /// Builds the filter values and the criteria text, runs the report procedure, binds the grid
    /// and caches the result for paging and export. With an area label of "Area", area name
    /// "North", no salesman picked, a salesman label of "Salesman" and a UserName of "Admin",
    /// criteria ends as " Area : North, Salesman : Admin".
    /// </summary>
    public void Search()
    {
        Session["ErrorLocation"] = "Error in SalesDumpComparion.aspx.cs :Search()";
        try
        {
            DataSet ds = null;
            string userAreaId = string.Empty;
            string userId = string.Empty;
            string subGroupId = string.Empty;
            string subGroupName = string.Empty;
            string areaName = string.Empty;
            String labelArea = string.Empty;
            
            labelArea = objGen.getLabelName("AREA");     
            labelArea = labelArea.Substring(0, labelArea.Length - 2);
            // No area picked: the user's own session area is used, and its name is looked up in
            // subgroupmaster for the criteria text.
            if(String.IsNullOrEmpty(Convert.ToString(txtAreaID.Text)))
            {
                userAreaId = strAreaId;                
                String sqlAreaName = String.Format("select Name from [dbo].subgroupmaster where id='{0}'", EscapeSql(userAreaId));
                areaName = objGen.ReturnScaler(connectionString, sqlAreaName);
                criteria = criteria + " " + labelArea + " : " + areaName + ",";
            }
            else
            {
                userAreaId = Convert.ToString(txtAreaID.Text);
                criteria = criteria + " " + labelArea + " : " + Convert.ToString(txtAreaName.Text) + ",";
            }
            // No salesman picked: the login user's id is passed, and the criteria shows
            // Session["UserName"].
            if (ddlSalesman.SelectedIndex > 0)
            {
                userId = ddlSalesman.SelectedValue;              
                criteria = criteria + " " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + " : " + ddlSalesman.SelectedItem.Text + ",";
            }
            else
            {
                userId = strLoginId;               
                criteria = criteria + " " + lblSalesman.Text.Substring(0, lblSalesman.Text.Length - 2) + " : " + Convert.ToString(Session["UserName"]) + ",";
            }
            // Distributor and brand are optional; with no choice an empty string is passed and
            // nothing is added to criteria.
            if (ddlDistributor.SelectedIndex > 0)
            {
                subGroupId = ddlDistributor.SelectedValue;               
                criteria = criteria + " " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " : " + ddlDistributor.SelectedItem.Text + ",";
            }
            else
            {
                subGroupId = "";
            }
            if (ddlBrand.SelectedIndex > 0)
            {
                subGroupName = ddlBrand.SelectedValue;                
                criteria = criteria + " " + lblBrand.Text.Substring(0, lblBrand.Text.Length - 2) + " : " + ddlBrand.SelectedItem.Text + ",";
            }
            else
            {
                subGroupName = "";
            }
            // The area and salesman blocks each add a piece in both of their branches, so criteria
            // always ends with a comma here.
            criteria = criteria.Substring(0, criteria.Length - 1);
            Session["Criteria"] = criteria;
            // Arguments go in the order user id, area id, brand id (held in subGroupName),
            // distributor id (held in subGroupId), each quoted and escaped.
            String query = string.Format("Exec prSalesDumpReport '{0}','{1}','{2}','{3}'", EscapeSql(userId), EscapeSql(userAreaId), EscapeSql(subGroupName), EscapeSql(subGroupId));
            ds = objGen.ExecuteSQL(connectionString, query);
            dgReport.DataSource = ds;
            dgReport.DataBind();
            Session["Data"] = ds;
            // btnExcel_Click reads this back with an int cast, so it must be set before any
            // export.
            Session["ColNo"] = ds.Tables[0].Columns.Count;
            // The export button is shown whenever the first table has columns, even if it has no
            // rows; a DataSet with no tables throws here, and the error is logged.
            if (ds.Tables[0].Columns.Count > 0)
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
    /// <summary>
    /// Puts every dropdown back on its prompt, hides the pagers and the export button, binds the
    /// grid to nothing and drops the cached data, so paging and export have nothing until the next
    /// search.
    /// </summary>
    protected void btReset_Click(object sender, System.EventArgs e)
    {
        try
        {
            btnExcel.Visible = false;
            ddlDistributor.SelectedIndex = 0;
            ddlBrand.SelectedIndex = 0;
            ddlSalesman.SelectedIndex = 0;
            navigatorsetting(false);
            dgReport.DataSource = null;
            dgReport.DataBind();
            txtAreaID.Text = string.Empty;
            txtAreaName.Text = string.Empty;
            Session["Data"] = null;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SaleDumpComparion.aspx.cs :btReset_Click()", ex.ToString());
        }
    }
   
    /// <summary>
    /// CommandArgument must be a boxed int page index. The grid is rebound from Session["Data"]
    /// because its data is not kept across postbacks. Session["Pages"] is the page count times the
    /// rows on the current page: 3 pages with 10 rows shown gives 30, but on a last page holding 4
    /// rows it gives 12.
    /// </summary>
    protected void DataGridNavigator2_Command1(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dgReport.DataSource = (DataSet)Session["Data"];
        dgReport.DataBind();
        Session["SalesDumpPgIndex"] = dgReport.CurrentPageIndex;
        Session["SalesDumpDivPgCount"] = dgReport.PageCount;
        Session["OldDataSet"] = dgReport.Items.Count;
        PageCount = System.Convert.ToInt32(Session["SalesDumpDivPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as DataGridNavigator2_Command1, for the third pager.
    /// </summary>
    protected void DataGridNavigator3_Command2(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dgReport.DataSource = (DataSet)Session["Data"];
        dgReport.DataBind();
        Session["SalesDumpPgIndex"] = dgReport.CurrentPageIndex;
        Session["SalesDumpDivPgCount"] = dgReport.PageCount;
        Session["OldDataSet"] = dgReport.Items.Count;

        PageCount = System.Convert.ToInt32(Session["SalesDumpDivPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Same steps as DataGridNavigator2_Command1, for the first pager.
    /// </summary>
    protected void DataGridNavigator1_Command1(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgReport.CurrentPageIndex = (int)e.CommandArgument;
        dgReport.DataSource = (DataSet)Session["Data"];
        dgReport.DataBind();
        Session["SalesDumpPgIndex"] = dgReport.CurrentPageIndex;
        Session["SalesDumpDivPgCount"] = dgReport.PageCount;
        Session["OldDataSet"] = dgReport.Items.Count;

        PageCount = System.Convert.ToInt32(Session["SalesDumpDivPgCount"]);
        Oldds = System.Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #region "Navigator Settings"
    /// <summary>
    /// Shows or hides all three pagers together.
    /// </summary>
    public void navigatorsetting(Boolean Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }
    #endregion 
    /// <summary>
    /// Writes the cached result to a file named from the user, the report and a timestamp, then
    /// registers a script that opens the file. If Search never succeeded, unboxing the null
    /// Session["ColNo"] throws, and the error is logged.
    /// </summary>
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        string path = string.Empty;
        string sexcel = string.Empty;
        string Ext = string.Empty;
        Session["ErrorLocation"] = "Error in SalesDumpComparison.aspx.cs :btnExcel_Click()";
        Session["ErrorPosition"] = "Before Export()";
        try
        {

            int ColNo = (int)Session["ColNo"];
            Export oS = new Export();
            Ext = (Convert.ToString(Session["ExcelFileExtension"])).ToLower();
            
            // The timestamp has a four-digit year, abbreviated month name, day, 12-hour hour,
            // minutes and seconds; the parse of Now.ToString() drops fractions of a second, and
            // the 12-hour clock gives morning and afternoon times the same hour digits.
            path = (string)Session["UserName"] + "_" + "SalesDumpComparison" + "_" + System.Convert.ToString((System.DateTime.Parse(System.DateTime.Now.ToString())).ToString("yyyyMMMddhhmmss")) + "." + Ext;

            string strRptName = "Sales Dump Comparison";
            sexcel = Export_Master_ExcelSalesDump(ConfigurationSettings.AppSettings["CompName"], strRptName, "", "", (string)Session["Criteria"], (DataSet)Session["Data"], true, true);
            Session["ErrorPosition"] = "After calling btnExcel_Click()";
            // The relative path is mapped to disk here and used unchanged as the URL in
            // window.open, so both refer to the same file beside this page.
            String Location = Server.MapPath(path);
            oS.AddExcelObject(Location, sexcel, Ext);
            String strScpt = "<script language=JavaScript>" +
                "window.open('" + path + "','SaleDumpComparion','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key means the script is registered at most once per request.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScpt);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SaleDumpComparion.aspx.cs :btnExcel_Click()", ex.ToString());
        }
     }
    /// <summary>
    /// Produces HTML markup for Excel. A header table holds a title row spanning the first table's
    /// column count, a criteria row and a generated-on row; a bordered table follows with an
    /// optional fiscal-year row, a caption row and the data rows. isSrno and isColumnHeader choose
    /// how captions and cells are cleaned; btnExcel_Click passes true for both.
    /// </summary>
    protected string Export_Master_ExcelSalesDump(string CName, string ReportTitle, string Control, string WC, string Criteria, DataSet oDS, bool isColumnHeader, bool isSrno)
    {
        // Must run first, so the style fields are filled before they are concatenated below.
        fetchExcelCss();
        StringBuilder _str = null;
        CName = "";
        try
        {
            StringWriter strWrite = new StringWriter();
            HtmlTextWriter strhtml = new System.Web.UI.HtmlTextWriter(strWrite);
            _str = new System.Text.StringBuilder();
            HttpContext.Current.Session["ErrorPosition"] = "Export Master Excel Function, After StringBuilder Object";
            // The title cell is left open here and closed by the header block inside the loop.
            _str.Append("<table style=" + excelTable.ToString() + "><table><tr><TD colspan=" + oDS.Tables[0].Columns.Count + " style=" + excelMainHeader.ToString() + ">" + ReportTitle);
            for (int i = 0; i < oDS.Tables.Count; i++)
            {
                int intCols = oDS.Tables[i].Columns.Count;
                if (isColumnHeader == true)
                {
                    _str.Append("</TD></tr>");
                    _str.Append("<tr><TD colspan=" + intCols + " style=" + excelTitle.ToString() + ">" + Criteria);
                    _str.Append("</TD></tr>");
                    _str.Append("<tr><TD colspan=" + intCols + " style=" + excelTitle.ToString() + "> Generated On: " + DateTime.Now);
                    _str.Append("</TD></tr></table>");
                    _str.Append("<table border=\"1\" cellspacing=\"0\" cellpadding=\"3\">");
                    // The fourth column (index 3) of the first row must parse as a date; its FYear
                    // is looked up in pdate with the date written as dd/MMM/yyyy.
                    if (oDS.Tables[i].Rows.Count > 0)
                    {
                        DateTime date =  DateTime.Parse(oDS.Tables[i].Rows[0][3].ToString());

                        query = "select FYear from pdate where date='" + date.ToString("dd/MMM/yyyy") + "'";                      
                        String year = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], query);
                    
                    _str.Append("<tr style=" + excelHeader.ToString() + ">");
                        // The group row spans 4 blank, then 6, then 8 columns, 18 in all, whatever
                        // the table's actual column count.
                        _str.Append("<td colspan=4></td>");
                        // Characters from index 5 on label the six-column group and the first four
                        // characters label the eight-column group; an FYear shorter than five
                        // characters throws.
                        _str.Append("<td colspan=6>FY " + year.Substring(5).ToString() + "</td>");
                        _str.Append("<td colspan=8>FY " + year.Substring(0, 4).ToString() + "</td>");                        
                    _str.Append("</tr>");
                    }
                    _str.Append("<tr style=" + excelHeader.ToString() + ">");
                    for (int j = 0; j <= oDS.Tables[i].Columns.Count - 1; j++)
                    {
                        string colCaption = oDS.Tables[i].Columns[j].ColumnName.ToString();
                        int str = 0;

                        TestMailImport render = new TestMailImport();
                        string groupData = colGroup;

                        if (colCaption.Contains("-") == false)
                        {

                            if (groupData != null)
                            {
                                if (groupData.Contains("BRAND") || groupData.Contains("BRANDALIAS") || groupData.Contains("ITEMALIAS") || groupData.Contains("ITEM"))
                                {

                                    if (colCaption.Contains("~"))
                                    {

                                        str = colCaption.IndexOf("~");
                                        string trimmedCaption = colCaption.Substring(str + 1);
                                        colCaption = trimmedCaption;

                                    }

                                }
                            }
                        }


                        if (isSrno == true)
                            if (isColumnHeader == true)
                            {
                                string _strColText = oDS.Tables[i].Columns[j].ColumnName.ToString();
                                int ind = 0;
                                // Each ":{...}" marker becomes "-", a leading "-" is dropped, then
                                // every colon is removed. "Sales:{X}Qty" becomes "Sales-Qty", and
                                // ":{X}Qty" becomes "-Qty" and then "Qty". The first "}" must come
                                // after ":{", or Substring gets a negative length and throws.
                                if (_strColText.IndexOf(":{") >= 0)
                                {
                                   
                                    string strtemp = "";
                                    while (_strColText.IndexOf(":{") >= 0)
                                    {
                                        str = _strColText.IndexOf("}");
                                        ind = _strColText.IndexOf(":{");
                                        strtemp = _strColText.Substring(ind, (str + 1) - ind); //substracting {IQV}				
                                        _strColText = _strColText.Replace(strtemp, "-");
                                        if (_strColText.IndexOf("-") == 0)
                                        {
                                            str = _strColText.IndexOf("-");
                                            strtemp = _strColText.Substring(str + 1);
                                            _strColText = strtemp;
                                        }
                                    }
                                    while (_strColText.IndexOf(":") >= 0)
                                    {
                                        strtemp = _strColText.Substring(_strColText.IndexOf(":"), 1);
                                        strtemp = _strColText.Replace(strtemp, "");
                                        _strColText = strtemp;
                                    }

                                    _str.Append("<td> " + _strColText + " </td>");
                                }
                                else if (_strColText.ToString().Contains("}"))
                                {
                                    string splitText = (_strColText.ToString()).Substring((_strColText.ToString()).IndexOf('}'), (_strColText.ToString()).Length - (_strColText.ToString()).IndexOf('}'));
                                    _str.Append("<td> " + splitText.ToString().Replace("}", "").Replace("{", "") + " </td>");
                                }
                                else
                                {
                                    _str.Append("<td> " + _strColText.ToString() + " </td>");
                                }
                            }
                        // Without serial numbers the raw names are written and any SL column is
                        // skipped.
                        if (isSrno == false)
                            if (isColumnHeader == true)                           
                                if (oDS.Tables[i].Columns[j].ColumnName != "SL")
                                {
                                    _str.Append("<td> " + oDS.Tables[i].Columns[j].ColumnName.ToString() + " </td>");
                                }
                    }
                    _str.Append("</tr>");
                }
                for (int j = 0; j <= oDS.Tables[i].Rows.Count - 1; j++)
                {
                    // Set once a cell reads GRANDTOTAL or AVAILABILITY in the header-less
                    // branches; the rest of that row's cells are skipped, though its tr is still
                    // opened and closed.
                    bool isDeleteRow = false;
                    _str.Append("<tr style = " + excelTD.ToString() + ">");
                    for (int k = 0; k <= oDS.Tables[i].Columns.Count - 1; k++)
                    {
                        if (isDeleteRow == false)
                        {
                            bool isNumber = IsNumeric(oDS.Tables[i].Rows[j][k].ToString());
                            string subTot = "";
                            // The check is case-sensitive, so the "Sales Dump Comparison" title
                            // passed by btnExcel_Click never matches and subTot stays empty.
                            if (ReportTitle.Contains("SALES SUMMARY"))
                            {
                                string subTotal = (string)HttpContext.Current.Session["SalesSubTotal"];
                                if (subTotal == null || subTotal == "")
                                {
                                    subTot = "";
                                }
                                else
                                {
                                    subTot = oDS.Tables[i].Rows[j][subTotal].ToString();
                                }
                            }
                            string currentTotal = oDS.Tables[i].Rows[j][k].ToString();
                            if (isSrno == true)
                                if (isColumnHeader == true)
                                {
                                    // Total rows use the total style: whole numbers have the 0.00
                                    // number format removed so they don't show decimals, and text
                                    // has "right" swapped for "left" in the style.
                                    if (subTot == "SUBTOTAL" || currentTotal == "SUBTOTAL" || currentTotal == "GRANDTOTAL")
                                    {
                                        if (isNumber == true)
                                        {
                                            if (oDS.Tables[i].Rows[j][k].ToString().Contains("."))
                                            {
                                                _str.Append("<td style=" + excelTotal.ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            }
                                            else
                                            {
                                                _str.Append("<td style=" + excelTotal.Replace("mso-number-format:0\\.00;", "").ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            }
                                        }
                                        else
                                        {
                                            _str.Append("<td style=" + excelTotal.Replace("right", "left").ToString() + ">" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                        }
                                    }
                                    else if (isNumber == true)
                                    {
                                        if (oDS.Tables[i].Rows[j][k].ToString().Contains("."))
                                        {                                           
                                            _str.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                        }
                                        else
                                        {                                            
                                            _str.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                        }
                                    }
                                    else if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") >= 0)
                                    {
                                        if (oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 14 && oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") != 15)
                                        {
                                            if (!(oDS.Tables[i].Rows[j][k].ToString().Contains(":{")))
                                                _str.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                            else
                                                _str.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring(oDS.Tables[i].Rows[j][k].ToString().IndexOf(":") + 1) + "</td>");
                                        }
                                        else
                                            _str.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                    }
                                    else if (oDS.Tables[i].Rows[j][k].ToString().IndexOf("}") >= 0)
                                    {
                                        _str.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString().Substring(oDS.Tables[i].Rows[j][k].ToString().IndexOf("}") + 1) + "</td>");
                                    }
                                    else
                                    {
                                         _str.Append("<td align=left>" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                    }
                                }
                              
                            // Without column headers, cells of a GRANDTOTAL column are skipped.
                            if (isSrno == true && isColumnHeader == false && oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                            {
                                string st;
                                st = oDS.Tables[i].Rows[j][k].ToString();
                                if (st == "GRANDTOTAL" || st == "AVAILABILITY" )
                                {
                                    isDeleteRow = true;
                                }
                                else
                                {
                                    _str.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                }
                            }
                            if (isSrno == false)
                                if (isColumnHeader == true)
                                    if (oDS.Tables[i].Columns[k].ColumnName != "SL")
                                    {
                                        _str.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                    }

                             // Same as the branch above, but SL columns are skipped as well.
                             if (isSrno == false && isColumnHeader == false)
                                    if (oDS.Tables[i].Columns[k].ColumnName != "SL" && oDS.Tables[i].Columns[k].ColumnName != "GRANDTOTAL")
                                    {
                                        string st;
                                        st = oDS.Tables[i].Rows[j][k].ToString();
                                        if (st == "GRANDTOTAL" || st=="AVAILABILITY")
                                        {
                                            isDeleteRow = true;
                                        }
                                        else
                                        {
                                            _str.Append("<td >" + oDS.Tables[i].Rows[j][k].ToString() + "</td>");
                                        }
                                    }
                        }
                    }
                    _str.Append("</tr>");
                }
            }
            _str.Append("</table>");
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("Export_Master_Excel Function", ex.ToString());
        }
        // On an OdbcException the markup built so far is returned; other exceptions reach the
        // catch in btnExcel_Click.
        return _str.ToString();
    }
    #region "For cssExcel"
    /// <summary>
    /// Wraps each style from Session in double quotes for use as an attribute value; a missing
    /// entry gives an empty quoted string.
    /// </summary>
    protected void fetchExcelCss()
    {
        excelHeader = "\"" + (string)HttpContext.Current.Session["excelHeader"] + "\"";
        excelTitle = "\"" + (string)HttpContext.Current.Session["excelTitle"] + "\"";
        excelTD = "\"" + (string)HttpContext.Current.Session["excelTD"] + "\"";
        excelTotal = "\"" + (string)HttpContext.Current.Session["excelTotal"] + "\"";
        excelMainHeader = "\"" + (string)HttpContext.Current.Session["excelMainHeader"] + "\"";
        excelTable = "\"" + (string)HttpContext.Current.Session["excelTable"] + "\"";
    }
    #endregion
    /// <summary>
    /// Tries an int parse first, then a double parse in the current culture: "12" and "12.50" pass,
    /// while "abc" and the empty string fail.
    /// </summary>
    protected  bool IsNumeric(string NDays)
    {
        int Days;
        bool isInt = int.TryParse(NDays, out Days);
        if (!isInt)
        {
            double Days2;
            isInt = Double.TryParse(NDays, out Days2);
        }
        return isInt;
    }
}
