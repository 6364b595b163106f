/*
 * Lists assets in a grid filtered by type, allocation status, state, city, sales representative
 * and QR code status, and lets the user tick rows and open a QR code generation page for them. On
 * first load it fills the asset type and state lists; choosing a state or city refills the city
 * and salesman lists with area column names read from the settings tables. btnGo_Click builds and
 * runs the main query and caches the resulting DataSet in Session["ds"], which paging and export
 * then read back. Generate collects the ticked row ids, and Export writes the cached table as an
 * HTML table into an .xls file for the browser to open.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class QRCodeInfo : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper whose ReturnScaler and FillCombo calls run the scalar and list queries used
    /// throughout the page.
    /// </summary>
    GenClass genClass = new GenClass();
    Export export = new Export();
    /// <summary>
    /// Static, so every page instance sees the same value; Page_Load reloads it from settings on
    /// every request, postbacks included.
    /// </summary>
    static public int intPageSize;
    private int Oldds;
    private int PageCount;

    /// <summary>
    /// Page fields start empty on each request because ASP.NET builds a new page instance per
    /// request, so appended where clauses do not carry over between postbacks.
    /// </summary>
    string strLoginId = string.Empty, strUserAreaId = string.Empty, strAssetName = string.Empty, strAssetAlias = string.Empty,
           strAssetType = string.Empty, strSqlQuery = string.Empty, strWhereClause = string.Empty, strControl = string.Empty,strQRCode=string.Empty;

    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil; null is returned unchanged.
    /// </summary>
    private static string EscapeSqlValue(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Disabling the button on click stops a second submit, and because a disabled button posts
        // nothing itself, the generated __doPostBack call raises the Click event instead.
        this.btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(this.btnGo, "").ToString());
      
        strLoginId = (string)Session["LoginId"];
        lblMessage.Text = "";
        strSqlQuery = "	select Name from settings where id ='QRCodePageSize'";
        // Page size comes from the settings row QRCodePageSize and is applied to the grid in
        // btnGo_Click.
        intPageSize = Convert.ToInt32(genClass.ReturnScaler(connectionString, strSqlQuery));
        if (!Page.IsPostBack)
        {
            // Lists are filled only on the first request; on postbacks their items and selection
            // come back from view state.
            this.fillDropdown();

            if (ddlAssetType.Items.Count > 1)
            {
                ListItem Li = new ListItem("Select AssetType", "");
                ddlAssetType.Items.Insert(0, Li);
            }
        }
    }

    private void fillDropdown()
    {
        // Asset types come from subgroupmaster rows of group ASSETTYPE, with Id as the value
        // posted back and used in the assettype filter.
        ddlAssetType.DataSource = genClass.FillCombo(connectionString,"", "select Id as Id,Name as name from subgroupmaster where groupid = 'ASSETTYPE' order by name");
        ddlAssetType.DataTextField = "Name";
        ddlAssetType.DataValueField = "Id";
        ddlAssetType.DataBind();
        if (ddlAssetType.Items.Count > 1)
        {
            // The string overload makes the item's value equal to its text, so this placeholder
            // posts back its own text as the value.
            ddlAssetType.Items.Insert(0, "Select AssetType");
        }
        
            // The state level's column name is read from the area level sequence named by the
            // AssetStateSequence setting and then used directly as a column of arealevelmaster.
            strControl = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
            // The level name serves both as a column and as a prefix of its id column; a level
            // named State would select StateID as Id and State as Name.
            ddlState.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strControl + "ID as Id," + strControl + " as Name from arealevelmaster am where " + strControl + " is not null order by " + strControl + "");
            ddlState.DataTextField = "Name";
            ddlState.DataValueField = "Id";
            ddlState.DataBind();
            if (ddlState.Items.Count > 1)
            {
                ddlState.Items.Insert(0, "Select State");
            }
            // City and salesman get only a placeholder here; they are filled by
            // ddlState_SelectedIndexChanged and ddlCity_SelectedIndexChanged.
            ddlCity.Items.Insert(0, "Select City");
            ddlSalesman.Items.Insert(0, "Select Sales Represantative");
       
    }


    #region Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.Load += new System.EventHandler(this.Page_Load);
        
    }

    #endregion

    /// <summary>
    /// Builds one SELECT from the status choice plus filter clauses, runs it, binds the grid and
    /// caches the DataSet in Session["ds"]; any exception is logged and the grid keeps whatever it
    /// had bound.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            dgAssetMaster.Visible = true;
            btnExport.Visible = true;
            OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            DataSet ds = new DataSet();

            string strControl = string.Empty;

            // The route column heading comes from reportcontrolmaster and is applied to grid
            // column index 2 after binding.
            strControl = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName from reportcontrolmaster where ControlId='ROUTE'");

            strAssetType = ddlAssetType.SelectedValue.ToString();

            // Status index 0 lists allocated assets, joined through allocation, customer, salesman
            // and area so party, route, area and allocation date can be shown.
            if (ddlStatus.SelectedIndex == 0)
            {
                strSqlQuery = "select distinct am.Id,pc.Party,pc.RouteName,AssetNo,AssetName,alm.State,alm.City,isnull(ads.salesman,'') as SalesRepresantative,REPLACE(CONVERT(CHAR(11), al.AllocatedDate, 106),' ','-') as AllocatedDate,REPLACE(CONVERT(CHAR(11), QRCodeGeneratedDate, 106),' ','-') as QRCodeGeneratedDate,pc.CustomerId,pc.LicenceNo," +
					   "AssetAlias, AssetManufacturer,AssetModelNo,	AssetSerialNo,	AssetBarCodeNo, REPLACE(CONVERT(CHAR(11), am.CreationDate, 106),' ','-') CreatedDate " +
                       "from assetmaster am, assetdetails ad,subgroupmaster sb,assetallocation al,pcustomer pc,customerdivisionsalesman ads,arealevelmaster alm " +
                       "where am.id=ad.assetid and  sb.id =am.assettype and am.id=al.assetid and al.allocatedToId=pc.userid and pc.customerid=ads.customerid and pc.areaid=alm.areaid and am.Id =al.AssetId and alm.State is not null and alm.City is not null";                       
            }
            // Status index 1 lists assets absent from assetallocation and returns blank literals
            // under the same column names, so the grid's bound columns still resolve.
            if (ddlStatus.SelectedIndex == 1)
            {
                strSqlQuery = "select distinct am.Id,'' as Party,'' as RouteName,AssetNo,AssetName,'' as State,'' as City,'' as SalesRepresantative,'' as AllocatedDate,'' as QRCodeGeneratedDate,'' as CustomerId,'' as LicenceNo," +
					   "AssetAlias, AssetManufacturer,AssetModelNo,	AssetSerialNo,	AssetBarCodeNo, REPLACE(CONVERT(CHAR(11), am.CreationDate, 106),' ','-') CreatedDate from assetmaster am, assetdetails ad,subgroupmaster sb where am.id=ad.assetid and  sb.id =am.assettype and am.ID not in (select AssetID from assetallocation)";
            }
            
            // Area and salesman filters are skipped for unallocated assets because that query has
            // no alm or ads alias to filter on.
            if (ddlState.SelectedIndex > 0 && ddlStatus.SelectedIndex != 1)
            {
                strWhereClause = strWhereClause + " and alm.stateid='" + EscapeSqlValue(ddlState.SelectedValue.ToString()) + "'";
            }
            if (ddlCity.SelectedIndex > 0 && ddlStatus.SelectedIndex != 1)
            {
                strWhereClause = strWhereClause + " and alm.cityid='" + EscapeSqlValue(ddlCity.SelectedValue.ToString()) + "'";
            }

            if (!string.IsNullOrEmpty(strAssetName))
            {
                strWhereClause = " and assetname like '%" + EscapeSqlValue(strAssetName) + "%'";
            }
            // An empty or "0" value means no asset type was chosen, so no type filter is added.
            if (strAssetType != "" && strAssetType != "0")
            {
                strWhereClause = strWhereClause + " and assettype ='" + EscapeSqlValue(strAssetType) + "'"; 
            }
            if (ddlSalesman.SelectedIndex > 0 && ddlStatus.SelectedIndex != 1)
            {
                strWhereClause = strWhereClause + " and ads.userid ='" + EscapeSqlValue(ddlSalesman.SelectedValue.ToString()) + "'"; 
            }

            // QR code index 1 keeps assets that already have a generation date and index 2 keeps
            // those that have none; index 0 adds no filter.
            if (ddlQRCode.SelectedIndex == 1)
            {
                strWhereClause += " and am.QRCodeGeneratedDate is not null";
            }
            if (ddlQRCode.SelectedIndex == 2)
            {
                strWhereClause += " and am.QRCodeGeneratedDate is null";
            }

            if (!string.IsNullOrEmpty(strWhereClause))
            {
                strSqlQuery = strSqlQuery + strWhereClause;
            }
            // Ordering by id keeps rows in a stable order across paging of the cached DataSet.
            strSqlQuery = strSqlQuery + " order by am.ID";

            dgAssetMaster.PageSize = intPageSize;
            OdbcDataAdapter da = new OdbcDataAdapter(strSqlQuery, conn);
            // A timeout of zero lets the query run with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);
            dgAssetMaster.DataSource = ds;
            dgAssetMaster.Columns[2].HeaderText = strControl.ToString();
            dgAssetMaster.DataBind();
            // The cached DataSet feeds paging, BindGrid and btnExport_Click, so it must be stored
            // after every search.
            Session["ds"] = dgAssetMaster.DataSource;

            // The Generate button appears only when the search returned rows; otherwise the
            // message label reports it.
            if (dgAssetMaster.Rows.Count != 0)
            {
                btnGenerate.Visible = true;
            }
            else
            {
                lblMessage.Text = "Records not found.";
            }

        }
        catch (Exception ex)
        {
            export.WriteToLog("AddNewUser.aspx.cs:Page_Load()", ex.ToString());
        }

    }

    /// <summary>
    /// Rebinds the grid from the DataSet cached by the last search without querying again.
    /// </summary>
    private void BindGrid()
    {
        this.dgAssetMaster.DataSource = (DataSet)Session["ds"];
        this.dgAssetMaster.DataBind();
    }

    /// <summary>
    /// Runs a smaller asset query filtered only by QR code status and asset type, then rebinds the
    /// grid and replaces the cached DataSet.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        DataSet ds = new DataSet();

        // These locals hide the page fields of the same names, so this handler starts from empty
        // clauses whatever other handlers have set.
        string strControl = string.Empty;
        string strCondition = string.Empty;
        string strAssetType = string.Empty;
        string strQRCode = string.Empty;
        string strSqlQuery = string.Empty;
        string strWhereClause = string.Empty;
        
        strAssetType = ddlAssetType.SelectedValue.ToString();
        strQRCode = ddlQRCode.SelectedItem.ToString();
       

        // The fourth column has no alias, so it reaches the grid and cache without a column name.
        strSqlQuery = "select distinct am.Id,AssetNo,AssetName,REPLACE(CONVERT(CHAR(15), QRCodeGeneratedDate, 106),' ','-') " +
                        "from assetmaster am,assetdetails ad ,subgroupmaster sb " +
                        "where am.id=ad.assetid and sb.id =am.assettype";


        if (ddlQRCode.SelectedIndex > 0)
        {
            // Index 1 keeps assets with a QR code date and index 2 those without; the clause is
            // assigned first so the type filter appends to it.
            strWhereClause = ddlQRCode.SelectedIndex == 1 ? " and am.QRCodeGeneratedDate is not null" : ddlQRCode.SelectedIndex == 2 ? " and am.QRCodeGeneratedDate is null" : "";
            
        }

        if (ddlAssetType.SelectedIndex > 0)
        {
            strWhereClause = strWhereClause + " and assettypeid ='" + EscapeSqlValue(strAssetType) + "'";
        }            

        if (!string.IsNullOrEmpty(strWhereClause))
        {
            strSqlQuery = strSqlQuery + strWhereClause;
        }

        OdbcDataAdapter da = new OdbcDataAdapter(strSqlQuery, conn);
        da.SelectCommand.CommandTimeout = 0;
        da.Fill(ds);
        dgAssetMaster.DataSource = ds;
        dgAssetMaster.DataBind();
        Session["ds"] = dgAssetMaster.DataSource;
    }

    /// <summary>
    /// Copies the header checkbox state to each row checkbox; GridView.Rows holds only the current
    /// page, so rows on other pages keep their state.
    /// </summary>
    protected void IsSelectAll_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox chkAll = ((CheckBox)dgAssetMaster.HeaderRow.FindControl("IsSelectAll")) as CheckBox;
        CheckBox chkEdit;
        foreach (GridViewRow gvrow in dgAssetMaster.Rows)
        {
            chkEdit = ((CheckBox)gvrow.FindControl("chkIsSelect")) as CheckBox;
            if (chkAll.Checked)
            {
                chkEdit.Checked = true;
            }
            else
            {
                chkEdit.Checked = false;
            }
        }
        // Checking the header shows Generate, while unchecking it leaves the button as it was.
        if (chkAll.Checked)
        {
            btnGenerate.Visible = true;
        }
    }
   
    /// <summary>
    /// Moves to the requested page and rebinds from the cached DataSet; with no cache the index
    /// changes but nothing is rebound.
    /// </summary>
    protected void dgAssetMaster_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        this.dgAssetMaster.PageIndex = e.NewPageIndex;
        DataSet ds = new DataSet();
        if (Session["ds"] != null)
        {
            ds = (DataSet)Session["ds"];
            dgAssetMaster.DataSource = ds;
            dgAssetMaster.DataBind();
        }           
    }

    /// <summary>
    /// First counts ticked rows so an empty selection only shows a message, then joins the hidden
    /// ids of ticked rows into a comma list for the QR code page.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string strUrl = string.Empty;
        string strId = string.Empty;
        int Count = 0;

        foreach (GridViewRow row in dgAssetMaster.Rows)
        {
            CheckBox chk = (CheckBox)row.FindControl("chkIsSelect") as CheckBox;
            if (chk.Checked)
            {
                Count++;
            }
        }

        if (Count > 0)
        {
            foreach (GridViewRow row in dgAssetMaster.Rows)
            {
                CheckBox chk = (CheckBox)row.FindControl("chkIsSelect") as CheckBox;
                if (chk.Checked)
                {
                    HiddenField Hid = row.FindControl("hfId") as HiddenField;

                    // Each id is URL encoded and any single quote becomes %27, since the URL is
                    // later placed inside a single-quoted JavaScript string.
                    strId = strId + "," + HttpUtility.UrlEncode(Hid.Value).Replace("'", "%27");
                }
            }
            // Count above zero guarantees at least one id, so dropping the leading comma always
            // works; ids 5 and 9 give ",5,9" and then "5,9".
            strId = strId.Substring(1);

            strUrl = "QRCodeGenerate.aspx?&AssetId=" + strId;

            String script = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=400,height=270');mywin.location.href='" + strUrl + "';mywin.focus()</script>";
            // The script is written straight into the response and opens QRCodeGenerate.aspx in a
            // new small window.
            Response.Write(script);
        }
        else
        {
            lblMessage.Text = "Please select Asset";
        }
    }

    /// <summary>
    /// Refills the city list for the chosen state, then refills the salesman list for customers
    /// whose area lies in that state.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strControl = string.Empty;
        string strCity = string.Empty;

        strControl = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
        strCity = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");
            // The city list selects the city level's id and name columns where the state level's
            // id column equals the chosen state.
            ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strCity + "Id as Id, " + strCity + " as Name from arealevelmaster where " + strControl + "ID='" + EscapeSqlValue(ddlState.SelectedValue.ToString()) + "' order by " + strCity + "");
            ddlCity.DataTextField = "Name";
            ddlCity.DataValueField = "Id";
            ddlCity.DataBind();
            // The placeholder text is built from the city level name, for example "Select City"
            // when that level is named City.
            ddlCity.Items.Insert(0, "Select " + strCity + "");

        strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";

        if (ddlState.SelectedIndex > 0)
        {
            // Only a real state choice adds a filter; with the placeholder selected every salesman
            // linked to a customer area is listed.
            strWhereClause = strWhereClause + " and alm." + strControl + "Id='" + EscapeSqlValue(ddlState.SelectedValue.ToString()) + "'";
        }

        if (!string.IsNullOrEmpty(strWhereClause))
        {
            strSqlQuery = strSqlQuery + strWhereClause;
        }
        ddlSalesman.DataSource = genClass.FillCombo(connectionString, "", strSqlQuery);
        ddlSalesman.DataTextField = "Name";
        ddlSalesman.DataValueField = "id";
        ddlSalesman.DataBind();
        // A placeholder is inserted only when more than one salesman was found, so a single
        // salesman is preselected.
        if (ddlSalesman.Items.Count > 1)
        {
            ddlSalesman.Items.Insert(0, "Select Sales Represantative");
        }
    }

    protected void ddlSalesman_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Refills the salesman list filtered by the chosen city and state, using the same level column
    /// names as the state handler.
    /// </summary>
    protected void ddlCity_SelectedIndexChanged(object sender, EventArgs e)
    {
        string strControl = string.Empty;
        string strCity = string.Empty;

        strControl = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
        strCity = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");

        strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";

        if (ddlCity.SelectedIndex > 0)
        {
            strWhereClause = strWhereClause + " and alm." + strCity + "Id='" + EscapeSqlValue(ddlCity.SelectedValue.ToString()) + "'";
        }
        if (ddlState.SelectedIndex > 0)
        {
            strWhereClause = strWhereClause + " and alm." + strControl + "Id='" + EscapeSqlValue(ddlState.SelectedValue.ToString()) + "'";
        }

        if (!string.IsNullOrEmpty(strWhereClause))
        {
            strSqlQuery = strSqlQuery + strWhereClause;
        }
        ddlSalesman.DataSource = genClass.FillCombo(connectionString, "", strSqlQuery);
        ddlSalesman.DataTextField = "Name";
        ddlSalesman.DataValueField = "id";
        ddlSalesman.DataBind();
        if (ddlSalesman.Items.Count > 1)
        {
            ddlSalesman.Items.Insert(0, "Select Sales Represantative");
        }
    }

    /// <summary>
    /// Looks only at the checkbox of the first grid row, and shows Generate when that box is
    /// checked.
    /// </summary>
    protected void chkIsSelect_CheckedChanged(object sender, EventArgs e)
    {
        GridViewRow headerRow = (GridViewRow)(this.dgAssetMaster.Rows[0]);
        CheckBox cBox = ((CheckBox)headerRow.FindControl("chkIsSelect")) as CheckBox;

        if (cBox.Checked)
        {
            btnGenerate.Visible = true;
            cBox.Checked = true;
        }
    }

    /// <summary>
    /// Exports the cached DataSet as an HTML table saved under an .xls name and opens it in a new
    /// window; nothing happens when no search has been cached.
    /// </summary>
    protected void btnExport_Click(object sender, EventArgs e)
    {
        GenClass newFile = new GenClass();                        
        DataSet ds = (DataSet)Session["ds"];
      

        string strReportSubHeader = string.Empty;

        if (ds != null)
        {

            string convertData = ConvertDataTableToHTML(ds.Tables[0]);
            string strReportname = "AssetInformation";
            string strfile = string.Empty;
            string filepath = string.Empty;
            string strScript = string.Empty;

            // The file name joins the user name, the report name and the current time with a
            // 12-hour hour field, making it unique per user and second.
            strfile = Session["UserName"] + "_" + strReportname + "_" +
                System.Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

            filepath = Server.MapPath(strfile);

            if (File.Exists(filepath))
            {
                // Deleting first makes the append below start a new file instead of adding to an
                // older one.
                File.Delete(filepath);
            }

            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);

            StreamWriter writer = File.AppendText(filepath);
            writer.WriteLine(convertData);
            writer.Close();
            // Session["IsExcel"] must be set, because ToString is called on it; when true the file
            // is additionally processed by SaveAsExcel.
            bool flag = Convert.ToBoolean(Session["IsExcel"].ToString());

            if (flag == true)
            {
                newFile.SaveAsExcel(filepath);
            }

            strScript = "<script language=JavaScript>window.open('" + strfile + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The script is registered under one key, so a second registration during the same
            // request is skipped.
            if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);

        }
    }

    /// <summary>
    /// Returns an HTML fragment: a bold title block stating the report name, the time and the
    /// active filters, followed by a bordered table with one header cell per column and one cell
    /// per value.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        string subhead = string.Empty;
        string strControl = string.Empty;
        string strCity = string.Empty;

        strControl = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
        strCity = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");


        // Index zero is the placeholder, so that filter is reported as All; otherwise the chosen
        // item's text is shown after the level name.
        if (ddlState.SelectedIndex == 0)
        {
            subhead = subhead + strControl + ": All, ";
        }
        else
        {
            subhead = subhead + strControl + ": " + ddlState.SelectedItem.ToString() + ", ";
        }

        if (ddlCity.SelectedIndex == 0)
        {
            subhead = subhead + strCity + ": All,";
        }
        else
        {
            subhead = subhead + strCity + ": " + ddlCity.SelectedItem.ToString() + ", ";
        }
        if (ddlSalesman.SelectedIndex == 0)
        {
            subhead = subhead + "Salesman Represantatice: All,";
        }
        else
        {
            subhead = subhead + "Salesman Represantatice: " + ddlSalesman.SelectedItem.ToString() + ",";
        }

        subhead = subhead + "QRCode: " + ddlQRCode.SelectedItem.ToString();


        int Column = dt.Columns.Count;

        //start head
        string html = "<table style=\"font:bold\">";
        html = html + "<tr><td colspan=\"" + Column + "\" align=\"center\">Report for QRCode Generation Information</td></tr>";
        html = html + "<tr><td colspan=\"" + Column + "\" align=\"center\">Generated on " + DateTime.Now.ToString() + "</td></tr>";
        // The filter summary, column names and cell values are HTML encoded so their text shows as
        // data in the exported table.
        html = html + "<tr><td colspan=\"" + Column + "\" align=\"center\">" + HttpUtility.HtmlEncode(subhead) + "</td></tr>";
        html += "</table>";

        html += "<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">";
        // rendering columns
        html += "<tr>";
        for (int j = 0; j < dt.Columns.Count; j++)
        {
            html = html + "<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + HttpUtility.HtmlEncode(dt.Columns[j].ColumnName) + "</td>";
        }
        html += "</tr>";
        // rendering rows

        for (int i = 0; i < dt.Rows.Count; i++)
        {
            html += "<tr>";
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                html = html + "<td>" + HttpUtility.HtmlEncode(dt.Rows[i][j].ToString()) + "</td>";
            }
            html += "</tr>";
        }
        html += "</table>";
        return html;
    }


}
