/*
 * Lists assets with their allocation, area and salesman details, and lets the user open QR code
 * generation or an export for the ones they pick. Page_Load reads the grid page size on every
 * request and fills the asset type and state lists on first load. The state and city handlers
 * refill the city and salesman lists using area level column names read from the settings table.
 * btnGo_Click builds and runs the filtered query and keeps the DataSet in Session["ds"], which
 * paging, btnSelectedRecord_Click and btnExport_Click reuse. btnGenerate_Click passes the ids of
 * checked rows to QRCodeGenerate.aspx in a popup window.
 */
using System;
using System.Data;
using System.Configuration;
using System.Data.Odbc;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class QRCodeInfo : System.Web.UI.Page
{
    GenClass genClass = new GenClass();
    Export export = new Export();
    String strLoginId = string.Empty;
    String strUserAreaId = string.Empty;
    String strAssetName = string.Empty;
    String strAssetAlias = string.Empty;
    String strAssetType = string.Empty;
    String strSqlQuery = string.Empty;
    /// <summary>
    /// Collects " and ..." filter fragments that are appended to strSqlQuery. As an instance field
    /// it is empty at the start of every request, because ASP.NET creates a new page object per
    /// request.
    /// </summary>
    String strWhereClause = string.Empty;
    String strControl = string.Empty;
    String strQRCode = string.Empty;
    /// <summary>
    /// Other methods read the same "ConnectionString" app setting again directly instead of using
    /// this field.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
    /// <summary>
    /// Static, so one value is shared by every request and user of the application, and each
    /// Page_Load overwrites it.
    /// </summary>
    public static int intPageSize;
    private int Oldds;
    private int PageCount;

    protected void Page_Load(object sender, EventArgs e)
    {
        // A disabled input is not posted back, so the server would not see the click. The explicit
        // postback reference still raises btnGo's Click event after the browser disables the
        // button, which blocks double submits.
        btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
        strLoginId = (String)(Session["LoginId"]);
        lblMessage.Text = "";
        // The page size is the Name column of the settings row with id 'QRCodePageSize'.
        // Convert.ToInt32 throws if that value is not numeric.
        strSqlQuery = "	select Name from settings where id ='QRCodePageSize'";
        intPageSize = Convert.ToInt32(genClass.ReturnScaler(connectionString, strSqlQuery));       

        // On postbacks the list contents come back from view state, so they are filled only on the
        // first load.
        if (!IsPostBack)
        {
            fillDropdown();
            if (ddlAssetType.Items.Count > 1)
            {
                ListItem li = new ListItem("Select AssetType", "");
                // This prompt has an empty value, which the asset type check in btnGo_Click treats
                // as "no asset type filter".
                ddlAssetType.Items.Insert(0, li);
            }
        }
    }

    /// <summary>
    /// Doubles each single quote so a value can sit inside a quoted SQL literal, e.g. O'Neil
    /// becomes O''Neil. A null value is returned unchanged as null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    private void fillDropdown()
    {
        // Asset types come from subgroupmaster rows in the 'ASSETTYPE' group, with Id as the item
        // value and Name as the text.
        ddlAssetType.DataSource = genClass.FillCombo(connectionString, "", "select Id as Id,Name as name from subgroupmaster where groupid = 'ASSETTYPE' order by name");
        ddlAssetType.DataTextField = "Name";
        ddlAssetType.DataValueField = "Id";
        ddlAssetType.DataBind();

        // The prompt is added only when there are at least two real items, so a single asset type
        // stays selected by default.
        if (ddlAssetType.Items.Count > 1)
        {
            ddlAssetType.Items.Insert(0, "Select AssetType");
        }
        // strControl is an area level column name chosen by the 'AssetStateSequence' setting and
        // is spliced into SQL as an identifier. For example, if it returns State, the next query
        // selects StateID as Id and State as Name from arealevelmaster.
        strControl = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");

        ddlState.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strControl + "ID as Id," + strControl + " as Name from arealevelmaster am where " + strControl + " is not null order by " + strControl + "");
        ddlState.DataTextField = "Name";
        ddlState.DataValueField = "Id";
        ddlState.DataBind();

        if (ddlState.Items.Count > 1)
        {
            ddlState.Items.Insert(0, "Select State");
        }
        // City and salesman start with only a prompt and are filled by
        // ddlState_SelectedIndexChanged and ddlCity_SelectedIndexChanged.
        ddlCity.Items.Insert(0, "Select City");
        ddlSalesman.Items.Insert(0, "Select Sales Represantative");
        
    }
    #region Web Form Designer generated code

    /// <summary>
    /// InitializeComponent wires the Go click and the Load handler before base.OnInit runs.
    /// </summary>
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
        btnGo.Click += new System.EventHandler(this.btnGo_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    protected void btnGo_Click(object sender, EventArgs e)
    {
        try
        {
            dgAssetMaster.Visible = true;
            btnExport.Visible = true;
            OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            DataSet ds = new DataSet();
            String strShowAssetType=string.Empty;
            // The ControlName stored for 'ROUTE' becomes the header text of grid column index 2
            // after the query runs.
            strShowAssetType = genClass.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "select ControlName from reportcontrolmaster where ControlId='ROUTE'");

            strAssetType = ddlAssetType.SelectedValue.ToString();           

            // Status index 0 selects allocated assets, joined through assetallocation, pcustomer,
            // customerdivisionsalesman and arealevelmaster. Index 1 selects unallocated assets.
            // Both select lists use the same columns in the same order, so the grid and the export
            // see one layout.
            if (ddlStatus.SelectedIndex == 0)
            {
                // Dates use CONVERT style 106 (dd mon yyyy) with spaces replaced by hyphens,
                // giving dd-mon-yyyy. The left join to PWallBay keeps assets that have no wall bay
                // row. CUSTOMERCLASS 'Military' is shown as CSD and every other class as Civil.
                strSqlQuery = "select distinct am.Id,pc.Party,pc.RouteName,am.AssetNo,am.AssetName,alm.State,alm.City,isnull(ads.salesman,'') as SalesRepresantative,REPLACE(CONVERT(CHAR(11), al.AllocatedDate, 106),' ','-') as AllocatedDate,REPLACE(CONVERT(CHAR(11), am.QRCodeGeneratedDate, 106),' ','-') as QRCodeGeneratedDate,pc.CustomerId,pc.LicenceNo,am.AssetAlias, am.AssetManufacturer,am.AssetModelNo,	am.AssetSerialNo,	am.AssetBarCodeNo, REPLACE(CONVERT(CHAR(11), am.CreationDate, 106),' ','-') CreatedDate, Case When pc.CUSTOMERCLASS = 'Military' Then 'CSD' else 'Civil' end as [Civil/CSD], PWallBay.WallBayDescription as [WallBay Description] from assetmaster am left join PWallBay on am.id = PWallBay.AssetId , assetdetails ad,subgroupmaster sb,assetallocation al,pcustomer pc,customerdivisionsalesman ads,arealevelmaster alm where am.id=ad.assetid and  sb.id =am.assettype and am.id=al.assetid and al.allocatedToId=pc.userid and pc.customerid=ads.customerid and pc.areaid=alm.areaid and am.Id =al.AssetId and alm.State is not null and alm.City is not null";

            }

            if (ddlStatus.SelectedIndex == 1)
            {
                // Allocation columns are returned as empty strings, and NOT IN excludes every
                // asset id that appears in assetallocation.
                strSqlQuery = "select distinct am.Id,'' as Party,'' as RouteName,am.AssetNo,am.AssetName,'' as State,'' as City,'' as SalesRepresantative,'' as AllocatedDate,'' as QRCodeGeneratedDate,'' as CustomerId,'' as LicenceNo,am.AssetAlias, am.AssetManufacturer,am.AssetModelNo,	am.AssetSerialNo,	am.AssetBarCodeNo, REPLACE(CONVERT(CHAR(11), am.CreationDate, 106),' ','-') CreatedDate, '' as [Civil/CSD], PWallBay.WallBayDescription as [WallBay Description] from assetmaster am left join PWallBay on am.id = PWallBay.AssetId, assetdetails ad,subgroupmaster sb  where am.id=ad.assetid and  sb.id =am.assettype and am.ID not in (select AssetID from assetallocation)";

            }

            if (ddlState.SelectedIndex > 0)
            {
                strWhereClause = strWhereClause + " and alm.stateid='" + EscapeSql(ddlState.SelectedValue.ToString()) + "'";
            }
            if (ddlCity.SelectedIndex > 0)
            {
                strWhereClause = strWhereClause + " and alm.cityid='" + EscapeSql(ddlCity.SelectedValue.ToString()) + "'";
            }
            if (!string.IsNullOrEmpty(strAssetName))
            {
                strWhereClause = " and assetname like '%" + EscapeSql(strAssetName) + "%'";
            }
            if (strAssetType != "" && strAssetType != "0")
            {
                strWhereClause = strWhereClause + " and assettype ='" + EscapeSql(strAssetType) + "'";

            }
            if (ddlSalesman.SelectedIndex > 0)
            {
                strWhereClause = strWhereClause + " and ads.userid ='" + EscapeSql(ddlSalesman.SelectedValue.ToString()) + "'";
            }
            // ddlQRCode index 1 keeps assets that already have a generation date, index 2 keeps
            // those without one, and index 0 adds no filter.
            if (ddlQRCode.SelectedIndex == 1)
            {
                strWhereClause = strWhereClause + " and am.QRCodeGeneratedDate is not null";
            }
            if (ddlQRCode.SelectedIndex == 2)
            {
                strWhereClause = strWhereClause + " and am.QRCodeGeneratedDate is null";
            }

            if (!string.IsNullOrEmpty(strWhereClause))
            {
                strSqlQuery += strWhereClause;
            }

            dgAssetMaster.PageSize = intPageSize;
            OdbcDataAdapter da = new OdbcDataAdapter(strSqlQuery, conn);
            // A CommandTimeout of 0 makes the ODBC command wait with no time limit.
            da.SelectCommand.CommandTimeout = 0;
            // Fill opens the closed connection itself and closes it again after reading.
            da.Fill(ds);
            dgAssetMaster.DataSource = ds;
            dgAssetMaster.Columns[2].HeaderText = strShowAssetType.ToString();
            dgAssetMaster.DataBind();
            // Later postbacks use this stored DataSet for paging and export without running the
            // query again.
            Session["ds"] = dgAssetMaster.DataSource;

            // Rows.Count counts only the rows on the current grid page, but it is zero only when
            // the query returned nothing.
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
            // Exceptions are logged and not rethrown. The grid and export button have already been
            // made visible by then.
            export.WriteToLog("AddNewUser.aspx.cs:Page_Load()", ex.ToString());
        }

    }

    /// <summary>
    /// Rebinds the grid from the DataSet kept in Session["ds"].
    /// </summary>
    private void BindGrid()
    {
        dgAssetMaster.DataSource = (DataSet)Session["ds"];
        dgAssetMaster.DataBind();
    }

    /// <summary>
    /// Runs a narrower query into the same grid. Its locals hide the same-named fields, and it
    /// replaces Session["ds"] with the new result.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        OdbcConnection conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        DataSet ds = new DataSet();
        string strAssetType = string.Empty;
        string strQRCode = string.Empty;
        string strSqlQuery = string.Empty;
        string strWhereClause = string.Empty;

        strAssetType = ddlAssetType.SelectedValue.ToString();
        strQRCode = ddlQRCode.SelectedItem.ToString();

        strSqlQuery = "select distinct am.Id,AssetNo,AssetName,REPLACE(CONVERT(CHAR(15), QRCodeGeneratedDate, 106),' ','-') from assetmaster am,assetdetails ad ,subgroupmaster sb where am.id=ad.assetid and sb.id =am.assettype";

        if (ddlQRCode.SelectedIndex > 0)
        {
            // The text of the selected QR code item is used as a LIKE pattern on assetname.
            strWhereClause = " and assetname like '%" + EscapeSql(strQRCode) + "%'";
        }
        if (ddlAssetType.SelectedIndex > 0)
        {
            strWhereClause = strWhereClause + " and assettypeid ='" + EscapeSql(strAssetType) + "'";

        }

        if (!string.IsNullOrEmpty(strWhereClause))
        {
            strSqlQuery += strWhereClause;
        }

        OdbcDataAdapter da = new OdbcDataAdapter(strSqlQuery, conn);
        da.SelectCommand.CommandTimeout = 0;
        da.Fill(ds);
        dgAssetMaster.DataSource = ds;
        dgAssetMaster.DataBind();
        Session["ds"] = dgAssetMaster.DataSource;
    }

    /// <summary>
    /// Copies the header checkbox state to the row checkboxes. Only rows on the current grid page
    /// exist, so only those change.
    /// </summary>
    protected void IsSelectAll_CheckedChanged(object sender, EventArgs e)
    {
        CheckBox ChkBoxHeader = (CheckBox)dgAssetMaster.HeaderRow.FindControl("IsSelectAll");
        foreach (GridViewRow dgRow in dgAssetMaster.Rows)
        {

            CheckBox ChkBoxRows = (CheckBox)dgRow.FindControl("chkIsSelect");
            if (ChkBoxHeader.Checked == true)
            {
                ChkBoxRows.Checked = true;
            }
            else
            {
                ChkBoxRows.Checked = false;
            }
        }

        if (ChkBoxHeader.Checked == true)
        {
            // Unchecking the header leaves the Generate button's visibility as it was.
            btnGenerate.Visible = true;
        }
    }

    /// <summary>
    /// Paging rebinds from the stored DataSet. If the session no longer holds it, the page index
    /// changes but the grid is not rebound.
    /// </summary>
    protected void dgAssetMaster_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        dgAssetMaster.PageIndex = e.NewPageIndex;
        DataSet ds = new DataSet();
        if (Session["ds"] != null)
        {
            ds = (DataSet)(Session["ds"]);
            dgAssetMaster.DataSource = ds;
            dgAssetMaster.DataBind();
        }
    }

    /// <summary>
    /// Only rows on the current grid page are examined, because the GridView holds no controls for
    /// other pages.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        string url = string.Empty;
        string assetId = string.Empty;
        int CountRecord = 0;

        CheckBox ChkBoxRows;

        foreach (GridViewRow gvrow in dgAssetMaster.Rows)
        {

            ChkBoxRows = (CheckBox)gvrow.FindControl("chkIsSelect");
            if (ChkBoxRows.Checked)
            {
                CountRecord = CountRecord + 1;

            }
        }

        if (CountRecord > 0)
        {
            foreach (GridViewRow rows in dgAssetMaster.Rows)
            {

                ChkBoxRows = (CheckBox)rows.FindControl("chkIsSelect");
                if (ChkBoxRows.Checked)
                {
                    HiddenField hfId = (HiddenField)rows.FindControl("hfId");
                    // Each id is URL-encoded and prefixed with a comma. For ids 12 and 15 this
                    // builds ",12,15", and Substring(1) below trims it to "12,15". This runs only
                    // when at least one row is checked, so the string is never empty there.
                    assetId = assetId + "," + Uri.EscapeDataString(hfId.Value ?? string.Empty);

                }
            }
            assetId = assetId.Substring(1);
            url = "QRCodeGenerate.aspx?&AssetId=" + assetId;

            // JavaScriptStringEncode keeps the URL inside the single-quoted JavaScript string.
            // Response.Write sends the script ahead of the page markup, and it opens the popup
            // first and then sets its location.
            string script = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=400,height=270');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';mywin.focus()</script>";
            Response.Write(script);
        }

        else
        {
            lblMessage.Text = "Please select Asset";
        }
    }

    /// <summary>
    /// Reloads the state and city level column names, then refills the city list for the chosen
    /// state. The salesman list is rebuilt from customers whose area lies in that state.
    /// </summary>
    protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
    {
        String strControlCity = string.Empty;
        strControl = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
        strControlCity = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");

        ddlCity.DataSource = genClass.FillCombo(connectionString, "", "select distinct " + strControlCity + "Id as Id, " + strControlCity + " as Name from arealevelmaster where " + strControl + "ID='" + EscapeSql(ddlState.SelectedValue.ToString()) + "' order by " + strControlCity + "");

        ddlCity.DataTextField = "Name";
        ddlCity.DataValueField = "Id";
        ddlCity.DataBind();
        // The city prompt is always inserted and names the city level, e.g. "Select " followed by
        // the level name.
        ddlCity.Items.Insert(0, "Select " + strControlCity);


        strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";

        if (ddlState.SelectedIndex > 0)
        {
            // The state filter is added only when a real state is selected. With the prompt
            // selected, every salesman linked to a customer area is listed.
            strWhereClause = strWhereClause + " and alm." + strControl + "Id='" + EscapeSql(ddlState.SelectedValue.ToString()) + "'";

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

    protected void ddlSalesman_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Rebuilds the salesman list filtered by the selected city and, when one is chosen, the
    /// selected state. The city list itself is left unchanged.
    /// </summary>
    protected void ddlCity_SelectedIndexChanged(object sender, EventArgs e)
    {
        String strControlCity = string.Empty;
        strControl = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
        strControlCity = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");

        strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";

        if (ddlCity.SelectedIndex > 0)
        {
            strWhereClause = strWhereClause + " and alm." + strControlCity + "Id='" + EscapeSql(ddlCity.SelectedValue.ToString()) + "'";

        }
        if (ddlState.SelectedIndex > 0)
        {
            strWhereClause = strWhereClause + " and alm." + strControl + "Id='" + EscapeSql(ddlState.SelectedValue.ToString()) + "'";

        }
        if (!string.IsNullOrEmpty(strWhereClause))
        {
            strSqlQuery += strWhereClause;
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
    /// Only the checkbox in the first grid row is inspected, whichever row raised the event. The
    /// Generate button is shown when that box is checked.
    /// </summary>
    protected void chkIsSelect_CheckedChanged(object sender, EventArgs e)
    {
        GridViewRow dgRow = dgAssetMaster.Rows[0];
        CheckBox ChkBoxHeader = (CheckBox)dgRow.FindControl("chkIsSelect");
        if (ChkBoxHeader.Checked == true)
        {
            btnGenerate.Visible = true;
            ChkBoxHeader.Checked = true;

        }
    }
    protected void btnExport_Click(object sender, EventArgs e)
    {
        GenClass objcls = new GenClass();
        // The export uses the last DataSet stored by a search. Nothing happens if the session
        // holds none.
        DataSet ds = (DataSet)Session["ds"];
        string strReportName = string.Empty;
        if (ds != null)
        {
            string HTML = ConvertDataTableToHTML(ds.Tables[0]);
            strReportName = "AssetInformation";
            string p_Filename = string.Empty;
            string serverpath = string.Empty;
            string script = string.Empty;
            // The file name joins the session's UserName, the report name and the current time
            // formatted as yyyyMMMddhhmmss, with an .xls extension.
            p_Filename = (string)Session["UserName"] + "_" + strReportName + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            // MapPath resolves the relative name against the page's folder, so the file is written
            // inside the site and can be opened by URL.
            serverpath = Server.MapPath(p_Filename);
            if (File.Exists(serverpath))
            {
                // The old file is removed first, so AppendText below starts a new file instead of
                // adding to an existing one.
                File.Delete(serverpath);
            }
            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);
            StreamWriter sw;
            sw = File.AppendText(serverpath);
            sw.WriteLine(HTML);
            sw.Close();
            // Session["IsExcel"] decides whether GenClass.SaveAsExcel is applied to the written
            // file.
            Boolean IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());

            if (IsExcel == true)
            {
                objcls.SaveAsExcel(serverpath);
            }
            script = "<script language=JavaScript>window.open('" + p_Filename + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The fixed key lets the popup script be registered only once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
            }
        }

    }
    /// <summary>
    /// Builds the export as HTML. A title table spans all columns and shows the report name, the
    /// generation time and a summary of the chosen filters. It is followed by a bordered table with
    /// one header cell per column name and one row per data row.
    /// </summary>
    public string ConvertDataTableToHTML(DataTable dt)
    {
        string strControlName = string.Empty;
        string strControl = string.Empty;
        string strControlCity = string.Empty;

        {
            // The local strControl hides the field. The level names are read again so the summary
            // labels match the area levels in use.
            strControl = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
            strControlCity = genClass.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");
            if (ddlState.SelectedIndex == 0)
            {
                // The prompt item at index 0 is reported as "All". With level names State and City
                // and no selections, the summary starts "State: All, City: All,".
                strControlName = strControlName + strControl + ": All, ";
            }
            else
            {
                strControlName = strControlName + strControl + ": " + ddlState.SelectedItem.ToString() + ", ";
            }
            if (ddlCity.SelectedIndex == 0)
            {
                strControlName = strControlName + strControlCity + ": All,";
            }
            else
            {
                strControlName = strControlName + strControlCity + ": " + ddlCity.SelectedItem.ToString() + ", ";
            }
            if (ddlSalesman.SelectedIndex == 0)
            {
                strControlName = strControlName + "Salesman Represantatice: All,";
            }
            else
            {
                strControlName = strControlName + "Salesman Represantatice: " + ddlSalesman.SelectedItem.ToString() + ",";
            }

            strControlName = strControlName + "QRCode: " + ddlQRCode.SelectedItem.ToString();


            int columncount = dt.Columns.Count;
            string HTMLText = "<table style=\"font:bold\">";

            HTMLText = HTMLText + "<tr><td colspan=\"" + columncount + "\" align=\"center\">Report for QRCode Generation Information</td></tr>";
            HTMLText = HTMLText + "<tr><td colspan=\"" + columncount + "\" align=\"center\">Generated on " + System.DateTime.Now.ToString() + "</td></tr>";
            HTMLText = HTMLText + "<tr><td colspan=\"" + columncount + "\" align=\"center\">" + strControlName + "</td></tr>";
            HTMLText = HTMLText + "</table>";

            HTMLText = HTMLText + "<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">";
            HTMLText = HTMLText + "<tr>";
            for (int j = 0; j < dt.Columns.Count; j++)
            {

                HTMLText = HTMLText + "<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>";

            }
            HTMLText = HTMLText + "</tr>";
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                HTMLText = HTMLText + "<tr>";
                for (int j = 0; j < dt.Columns.Count; j++)
                {

                    // Each cell is written with the value's ToString, so a DBNull becomes an empty
                    // cell.
                    HTMLText = HTMLText + "<td>" + dt.Rows[i][j].ToString() + "</td>";

                }
                HTMLText = HTMLText + "</tr>";
            }
            HTMLText = HTMLText + "</table>";

            return HTMLText;
        }
    }
}
