/*
 * Lists assets for QR code work, lets the user pick rows to send to a QR generation page, and
 * exports the listed rows as an HTML table saved with an .xls name. Page_Load first checks the
 * user's right to this page and sets isAccessDenied, which every event handler checks before doing
 * anything. btnGo_Click builds a filtered query, binds the grid and caches the DataSet in
 * Session["ds"]; paging and export then reuse that cached set instead of querying again. The state
 * drop-down fills the city and salesman lists, and the city drop-down refills the salesman list,
 * so the filters cascade.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.IO;


namespace pridaTia
{
    /// <summary>
    /// Implements IRequiresSessionState because the page reads Session["LoginId"],
    /// Session["UserName"] and Session["IsExcel"], and writes Session["ds"].
    /// </summary>
    public class QRCodeInfo : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected UserControl_RedirectToLogin ucId;
        protected DropDownList ddlState;
        protected DropDownList ddlCity;
        protected DropDownList ddlAssetType;
        protected DropDownList ddlStatus;
        protected DropDownList ddlSalesman;
        protected DropDownList ddlQRCode;
        protected Button btnGo;
        protected Button btnGenerate;
        protected ImageButton btnExport;
        protected Label lblMessage;
        protected GridView dgAssetMaster;
        protected HtmlGenericControl idQRCodelist;
        protected HtmlForm frmQRCodeInfo;

        private GenClass genClass = new GenClass();
        private Export export = new Export();
        private string strAssetName = string.Empty;
        private string strAssetType = string.Empty;
        /// <summary>
        /// Shared by Page_Load, btnGo_Click, ddlState_SelectedIndexChanged and
        /// ddlCity_SelectedIndexChanged; each of them assigns the field before running it as a
        /// query.
        /// </summary>
        private string strSqlQuery = string.Empty;
        private string strControl = string.Empty;
        /// <summary>
        /// Read once, when the page instance is created; other methods read the same setting again
        /// directly.
        /// </summary>
        private string connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// Static, so one value is shared by every request in the application domain; Page_Load
        /// rewrites it on each request before btnGo_Click uses it.
        /// </summary>
        private static int intPageSize;
        /// <summary>
        /// conUrl, cm and cmdUrl are used only by the access check in Page_Load.
        /// </summary>
        private OdbcConnection conUrl;
        private OdbcCommand cm;
        private OdbcCommand cmdUrl;

        private Export exp = new Export();
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Convert.ToBoolean returns false for a missing setting, so the fallback login target is
        /// DynamicLogin.html.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Defaults to false on each request. Load runs before postback event handlers, so a denial
        /// set here is visible to every handler below.
        /// </summary>
        private bool isAccessDenied;
        /// <summary>
        /// Access check first, then page-size lookup and, on first load only, the drop-down fill.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath is the virtual path, e.g. "/QRCodeInfo.aspx"; removing every "/" gives
                // "QRCodeInfo.aspx", which is matched against CONTROLMASTER.Url.
                string strAbsoPath = HttpContext.Current.Request.FilePath;
                if (conUrl.State == ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the logged-in user has an access-rights entry for the
                // control whose Url matches this page.
                String strSqlQuery = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strSqlQuery, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (String)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strAbsoPath.Replace("/", "");
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strAbsoPath.Replace("/", "");
                // ExecuteScalar returns null when no row comes back. Access is denied only when
                // the page is registered in CONTROLMASTER and the user has no right to it; a page
                // with no CONTROLMASTER row is open to everyone.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Redirect with false plus CompleteRequest avoids a ThreadAbortException. The
                    // page lifecycle still runs to the end, so the isAccessDenied flag is what
                    // keeps the postback handlers from acting.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    // Skips the page-size lookup and the drop-down fill for a denied user.
                    return;
                }
                conUrl.Close();
                exp.WriteToLog("QRCodeInfo.aspx.cs :Page Load ", "");               
            }
            catch (Exception ex)
            {
                // Any failure in the access check, including a closed or unreachable database,
                // sends the user to the login page chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("QRCodeInfo.aspx.cs :Page Load ", ex.ToString());
            }
            // The button disables itself in the browser to stop double submits. A disabled
            // button's own submit is not posted, so the postback reference script raises the
            // server Click event explicitly.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            lblMessage.Text = "";
            strSqlQuery = " select Name from settings where id ='QRCodePageSize'";
            // Runs on every request, outside the try block. Convert.ToInt32 turns a null string
            // into 0 and throws FormatException on non-numeric text.
            intPageSize = Convert.ToInt32(genClass.ReturnScaler(connectionString, strSqlQuery));
            // On postbacks the drop-down items come back from view state, so they are only filled
            // on the first load.
            if (!Page.IsPostBack)
            {
                fillDropdown();
                if (ddlAssetType.Items.Count > 1)
                {
                    ListItem item = new ListItem("Select AssetType", "");
                    ddlAssetType.Items.Insert(0, item);
                }
            }
        }
        /// <summary>
        /// Binds the asset type and state lists. City and salesman only get their placeholder here;
        /// the selection-changed handlers fill them later.
        /// </summary>
        private void fillDropdown()
        {
            ddlAssetType.DataSource = genClass.FillCombo(connectionString, "", "select Id as Id,Name as name from subgroupmaster where groupid = 'ASSETTYPE' order by name");
            ddlAssetType.DataTextField = "Name";
            ddlAssetType.DataValueField = "Id";
            ddlAssetType.DataBind();
            if (ddlAssetType.Items.Count > 1)
            {
                ddlAssetType.Items.Insert(0, "Select AssetType");
            }
            // The result is a column name, not a value: for a level name L, the state list selects
            // column LID as Id and column L as Name from arealevelmaster.
            strControl = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
            ddlState.DataSource = genClass.FillCombo(connectionString, "", "select distinct "+strControl +"ID as Id,"+strControl +" as Name from arealevelmaster am where "+strControl +" is not null order by "+strControl );
            ddlState.DataTextField = "Name";
            ddlState.DataValueField = "Id";
            ddlState.DataBind();
            if (ddlState.Items.Count > 1)
            {
                ddlState.Items.Insert(0, "Select State");
            }
            // The placeholders sit at index 0, which is why the filters test SelectedIndex > 0 to
            // detect a real choice.
            ddlCity.Items.Insert(0, "Select City");
            ddlSalesman.Items.Insert(0, "Select Sales Represantative");
        }
        override protected void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            // InitializeComponent runs before base.OnInit so the Click and Load handlers are
            // attached before the page raises its lifecycle events.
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

        /// <summary>
        /// Builds one of two base queries by status, appends optional filters, binds the grid and
        /// caches the result. Status index 0 lists allocated assets joined to customer, area and
        /// salesman. Status index 1 lists assets with no allocation row and returns empty strings
        /// under the same column names, so the grid columns bind either way.
        /// </summary>
        protected void btnGo_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            try
            {
                dgAssetMaster.Visible = true;
                btnExport.Visible = true;
                DataSet objDataSet = new DataSet();               
                string strRouteName = string.Empty;
                // This label replaces the header of grid column 2 (RouteName) after the query
                // runs.
                strRouteName = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select ControlName from reportcontrolmaster where ControlId='ROUTE'");
                OdbcCommand objCommand = new OdbcCommand();
                OdbcConnection objOdbcConnection = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
                strAssetType = ddlAssetType.SelectedValue.ToString();
                if (ddlStatus.SelectedIndex == 0)
                {
                    // Date style 106 yields "dd mon yyyy", which fits CHAR(11); REPLACE turns the
                    // spaces into dashes, giving a "dd-mon-yyyy" pattern.
                    strSqlQuery = "select distinct am.Id,pc.Party,pc.RouteName,am.AssetNo," +
                       "am.AssetName,alm.State,alm.City,isnull(ads.salesman,'') as SalesRepresantative,REPLACE(CONVERT(CHAR(11), al.AllocatedFromDate, 106),' ','-') as AllocatedDate," +
                      "REPLACE(CONVERT(CHAR(11), am.QRCodeGeneratedDate, 106),' ','-') as QRCodeGeneratedDate,pc.CustomerId,pc.LicenceNo,am.AssetAlias, am.AssetManufacturer,am.AssetModelNo, am.AssetSerialNo, am.AssetBarCodeNo, REPLACE(CONVERT(CHAR(11), am.CreationDate, 106),' ','-') CreatedDate," +
                      " Case When pc.CUSTOMERCLASS = 'Military' Then 'CSD' else 'Civil' end as [Civil/CSD], PWallBay.WallBayDescription as [WallBay Description] from assetmaster am left join PWallBay on am.id = PWallBay.AssetId , assetdetails ad,subgroupmaster sb,assetallocation al,pcustomer pc,customerdivisionsalesman ads,arealevelmaster alm" +
                      " where am.id=ad.assetid and  sb.id =am.assettype and am.id=al.assetid and al.allocatedToId=pc.userid and pc.customerid=ads.customerid and pc.areaid=alm.areaid and am.Id =al.AssetId and alm.State is not null and alm.City is not null";
                }
              
                if (ddlStatus.SelectedIndex == 1)
                {
                    strSqlQuery = "select distinct am.Id,'' as Party,'' as RouteName,am.AssetNo,"
                        + "am.AssetName,'' as State,'' as City,'' as SalesRepresantative,'' as AllocatedDate,"+"'' as QRCodeGeneratedDate,"+
                        "'' as CustomerId,'' as LicenceNo,am.AssetAlias, am.AssetManufacturer,am.AssetModelNo, am.AssetSerialNo, am.AssetBarCodeNo, REPLACE(CONVERT(CHAR(11), am.CreationDate, 106),' ','-') CreatedDate, " +
                        "'' as [Civil/CSD], PWallBay.WallBayDescription as [WallBay Description] from assetmaster am left join PWallBay on am.id = PWallBay.AssetId, assetdetails ad,subgroupmaster sb where am.id=ad.assetid and sb.id =am.assettype and am.ID not in (select AssetID from assetallocation)";   
                }


                // ODBC parameters are positional, so each AddWithValue must follow the same order
                // as the "?" markers appended to the text. The alm and ads filters are skipped for
                // status 1 because that query has no such aliases.
                if (ddlState.SelectedIndex > 0 && ddlStatus.SelectedIndex != 1)
                {
                    strSqlQuery += " and alm.stateid= ?";
                    objCommand .Parameters.AddWithValue ("?",ddlState.SelectedValue.ToString ());
                } if (ddlCity.SelectedIndex > 0 && ddlStatus.SelectedIndex != 1)
                {
                    strSqlQuery += " and alm.cityid = ?";
                    objCommand.Parameters.AddWithValue("?", ddlCity.SelectedValue.ToString());
                }
                if (!string.IsNullOrEmpty(strAssetName))
                {
                    strSqlQuery += " and am.assetname like ?";
                    objCommand.Parameters.AddWithValue("?", "%"+ddlCity.SelectedValue.ToString() +"%");
                }
                if (strAssetType != "" && strAssetType != "0")
                {
                    strSqlQuery += " and am.assettype = ?";
                    objCommand.Parameters.AddWithValue("?", strAssetType);
                }
                if (ddlSalesman.SelectedIndex > 0 && ddlStatus.SelectedIndex != 1)
                {
                    strSqlQuery += " and ads.userid = ?";
                    objCommand.Parameters.AddWithValue("?", ddlSalesman.SelectedValue.ToString());
                }
                // QR filter by index: 0 adds nothing, 1 keeps assets whose QR code has been
                // generated, and 2 keeps those whose code has not.
                if (ddlQRCode.SelectedIndex == 1)
                {
                    strSqlQuery += " and am.QRCodeGeneratedDate is not null";
                }
                if (ddlQRCode.SelectedIndex == 2)
                {
                    strSqlQuery += " and am.QRCodeGeneratedDate is null";
                }
                objCommand.Connection = objOdbcConnection;
                objCommand.CommandText = strSqlQuery;
                objOdbcConnection.Open();
                OdbcDataAdapter objOdbcDataAdapter = new OdbcDataAdapter(objCommand);
                // A CommandTimeout of 0 means the fill waits without a time limit.
                objOdbcDataAdapter.SelectCommand.CommandTimeout = 0;
                objOdbcDataAdapter.Fill(objDataSet);
                objOdbcConnection.Close();
                dgAssetMaster.PageSize = intPageSize;
                dgAssetMaster.DataSource = objDataSet;
                // Columns[2] refers to the grid's declared columns, so the grid must keep at least
                // three columns in that order.
                dgAssetMaster.Columns[2].HeaderText = strRouteName.ToString();
              
                dgAssetMaster.DataBind();
                // Cached so paging and export can rebind without querying again;
                // btnSelectedRecord_Click overwrites the same key.
                Session["ds"] = dgAssetMaster.DataSource;
                // Rows.Count counts only the rows on the current page, but it is zero only when
                // the result is empty.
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
        private void BindGrid()
        {
            #region BindGrid
            dgAssetMaster.DataSource = (DataSet)Session["ds"];
            dgAssetMaster.DataBind();
            #endregion
        }
        /// <summary>
        /// Runs a shorter listing query with an optional QR-date filter and an optional asset type
        /// filter. It rebinds the grid and replaces the cached Session["ds"]. Its fourth column has
        /// no alias.
        /// </summary>
        protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            DataSet objDataSet = new DataSet();
            string strAssetType = string.Empty;
            string strSortQuery = string.Empty;
            strAssetType = ddlAssetType.SelectedValue.ToString();
            strSortQuery = "select distinct am.Id,AssetNo,AssetName,REPLACE(CONVERT(CHAR(15), QRCodeGeneratedDate, 106),' ','-') from assetmaster am,assetdetails ad " +
                ",subgroupmaster sb where am.id=ad.assetid and sb.id =am.assettype";
            OdbcCommand objCommand = new OdbcCommand();
            OdbcConnection objOdbcConnection = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
            if (ddlQRCode.SelectedIndex > 0)
            {
                strSortQuery += ddlQRCode.SelectedIndex == 1 ? " and am.QRCodeGeneratedDate is not null" : " and am.QRCodeGeneratedDate is null";
            }
            // Only one "?" can be added here, so a single parameter matches the text.
            if (ddlAssetType.SelectedIndex > 0)
            {
                strSortQuery += " and assettypeid = ?";
                objCommand.Parameters.AddWithValue("?", strAssetType);
            }
            objOdbcConnection.Open();
            objCommand.CommandText = strSortQuery;
            objCommand.Connection = objOdbcConnection;
            OdbcDataAdapter objOdbcDataAdapter = new OdbcDataAdapter(objCommand);
            objOdbcDataAdapter.SelectCommand.CommandTimeout = 0;
            objOdbcDataAdapter.Fill(objDataSet);
            objOdbcConnection.Close();
            dgAssetMaster.DataSource = objDataSet;
            dgAssetMaster.DataBind();
            Session["ds"] = dgAssetMaster.DataSource;
        }

        /// <summary>
        /// Copies the header check box state to the row check box of each row on the current page.
        /// It shows the Generate button when checked and leaves its visibility unchanged when
        /// unchecked.
        /// </summary>
        protected void IsSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            CheckBox chk = (CheckBox)this.dgAssetMaster.HeaderRow.FindControl("IsSelectAll");
           
            CheckBox chkis;
            foreach (GridViewRow gvRow in dgAssetMaster.Rows)
            {
                chkis = (CheckBox)gvRow.FindControl("chkIsSelect");

                if (chk.Checked == true)
                {
                    chkis.Checked = true;
                }
                else
                {
                    chkis.Checked = false;
                }
            }
            if (chk.Checked == true)
            {
                btnGenerate.Visible = true;

            }
        }
        /// <summary>
        /// A grid whose DataSource is set in code keeps no data between postbacks, so the new page
        /// is bound from Session["ds"]. If the session value is gone, only PageIndex changes. Row
        /// check boxes are rebuilt by the rebind, so selections on other pages are not kept.
        /// </summary>
        protected void dgAssetMaster_PageIndexChanging(Object sender, GridViewPageEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgAssetMaster.PageIndex = e.NewPageIndex;
            System.Data.DataSet objDataSet = new DataSet();
            if (Session["ds"] != null)
            {
                objDataSet = (DataSet)Session["ds"];
                dgAssetMaster.DataSource = objDataSet;
                dgAssetMaster.DataBind();
            }            
        }
        /// <summary>
        /// Only rows on the current grid page are examined. The first loop counts checked rows; the
        /// second builds a comma list of their ids.
        /// </summary>
        protected void btnGenerate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strAssetId = string.Empty;
            string strSelectRecordId = string.Empty;
            int i = 0;
            CheckBox chkIsSelect;
            HiddenField hfId;
            foreach (GridViewRow gvRow in this.dgAssetMaster.Rows)
            {
                chkIsSelect = (CheckBox)gvRow.FindControl("chkIsSelect");
                if (chkIsSelect.Checked == true)
                {
                    i++;
                }
            }
            if (i > 0)
            {
                foreach (GridViewRow gvRow in this.dgAssetMaster.Rows)
                {
                     chkIsSelect = (CheckBox)gvRow.FindControl("chkIsSelect");
                    if (chkIsSelect.Checked == true)
                    {
                         hfId = (HiddenField)gvRow.FindControl("hfId");
                        // Each id is URL-encoded and prefixed with a comma. For ids 12 and 40 the
                        // string becomes ",12,40", and Substring(1) turns it into "12,40".
                        strSelectRecordId = strSelectRecordId + "," + HttpUtility.UrlEncode(hfId.Value);
                    }
                }
                strSelectRecordId = strSelectRecordId.Substring(1);
                strAssetId = "QRCodeGenerate.aspx?&AssetId=" + strSelectRecordId;
                // JavaScriptStringEncode keeps the URL intact inside the single-quoted script
                // string. Response.Write sends the script ahead of the page markup, and the script
                // opens QRCodeGenerate.aspx in a new window.
                string strScript = "<Script language=javascript>mywin=window.open('','_blank','status=no,location=center,scrollbars=1,top=200,left=200,width=400,height=270');mywin.location.href='" + HttpUtility.JavaScriptStringEncode(strAssetId) + "';mywin.focus()</script>";
                Response.Write(strScript);              
                
            }
            else{
                lblMessage.Text="Please select Asset";
                return;
            }
        }
        /// <summary>
        /// Fetches two level names (state and city columns), refills the city list for the chosen
        /// state, then refills the salesman list for that state.
        /// </summary>
        protected void ddlState_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strControl = string.Empty;
            string strControl1 = string.Empty;
            strControl = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
            strControl1 = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");
            DataSet objDataSet = new DataSet();
            OdbcConnection objOdbcConnection = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);            
            string strSqlQuery;
            OdbcCommand objCommand;
            OdbcDataAdapter objMyCommand;
            // The column names come from the level-name lookups; the state id is the only
            // parameter. With the placeholder chosen, the parameter is the text "Select State",
            // because Items.Insert with a string gives an item whose value equals its text.
            strSqlQuery = "select distinct " + strControl1 + "Id as Id, " + strControl1 + " as Name from arealevelmaster where " + strControl + "ID= ? order by " + strControl1;
            objOdbcConnection.Open();
            objCommand = new OdbcCommand(strSqlQuery, objOdbcConnection);
            objCommand.Parameters.AddWithValue("?", ddlState.SelectedValue.ToString());
            objMyCommand = new OdbcDataAdapter(objCommand);
            objMyCommand.Fill(objDataSet);
            objOdbcConnection.Close();
            ddlCity.DataSource = objDataSet;
            ddlCity.DataTextField = "Name";
            ddlCity.DataValueField = "Id";
            ddlCity.DataBind();
            ddlCity.Items.Insert(0, "Select " + strControl1 + "");
            // Assigns the field through this because a local strSqlQuery declared above shadows
            // it.
            this.strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";
            objCommand = new OdbcCommand();
            if (ddlState.SelectedIndex > 0)
            {
                this.strSqlQuery = this.strSqlQuery + " and alm." + strControl + "Id= ?";
                objCommand.Parameters.AddWithValue("?", ddlState.SelectedValue.ToString());
            }
            objCommand.CommandText = this.strSqlQuery;
            objCommand.Connection = objOdbcConnection;
            objCommand.CommandTimeout = 0;
            // The connection was closed after the city fill, so it is reopened for the salesman
            // query.
            if (objOdbcConnection.State == ConnectionState.Closed)
            {
                objOdbcConnection.Open();
            }
            objMyCommand = new OdbcDataAdapter(objCommand);
            objDataSet = new DataSet();
            objMyCommand.Fill(objDataSet);
            if (objOdbcConnection.State == ConnectionState.Open)
                objOdbcConnection.Close();
            ddlSalesman.DataSource = objDataSet;
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();
            // With zero or one salesman no placeholder is added. Index 0 is then a real salesman,
            // and btnGo_Click's > 0 test does not filter by it.
            if (ddlSalesman.Items.Count > 1)
            {
                ddlSalesman.Items.Insert(0, "Select Sales Represantative");
            }
        }
        /// <summary>
        /// Beyond the access check this handler does nothing; the salesman choice is read later by
        /// btnGo_Click.
        /// </summary>
        protected void ddlSalesman_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            
        }
        /// <summary>
        /// Refills the salesman list for the chosen city and state. Text order puts the city marker
        /// first, so the city parameter must be added before the state parameter.
        /// </summary>
        protected void ddlCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strControl = string.Empty;
            string strControl1 = string.Empty;
            strControl = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
            strControl1 = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");
            strSqlQuery = "select distinct cds.UserId as id, cds.Salesman as Name from customerdivisionsalesman cds,pcustomer pc,AreaLevelMaster alm where cds.CustomerId=pc.customerId and pc.AREAID=alm.AREAID";
            OdbcConnection objOdbcConnection = new OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);
            OdbcCommand objCommand = new OdbcCommand();
            if (ddlCity.SelectedIndex > 0)
            {
                strSqlQuery = strSqlQuery + " and alm." + strControl1 + "Id= ?";
                objCommand.Parameters.AddWithValue("?", ddlCity.SelectedValue.ToString());
            }
            if (ddlState.SelectedIndex > 0)
            {
                strSqlQuery = strSqlQuery + " and alm." + strControl + "Id= ?";
                objCommand.Parameters.AddWithValue("?", ddlState.SelectedValue.ToString());
            }
            objOdbcConnection.Open();
            objCommand.Connection = objOdbcConnection;
            objCommand.CommandText = strSqlQuery;
            OdbcDataAdapter objMyCommand = new OdbcDataAdapter(objCommand);
            DataSet objDataSet = new DataSet();
            objMyCommand.Fill(objDataSet);
            objOdbcConnection.Close();
            ddlSalesman.DataSource = objDataSet;
            ddlSalesman.DataTextField = "Name";
            ddlSalesman.DataValueField = "id";
            ddlSalesman.DataBind();
            if (ddlSalesman.Items.Count > 1)
            {
                ddlSalesman.Items.Insert(0, "Select Sales Represantative");
            }
        }
       
        protected void chkIsSelect_CheckedChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Always reads the check box in grid row 0, not the one that raised the event.
            GridViewRow gvRow = dgAssetMaster.Rows[0];
            CheckBox cb = (CheckBox)gvRow.FindControl("chkIsSelect");
            if (cb.Checked == true)
            {
                btnGenerate.Visible = true;
                cb.Checked = true;
            }
        }

        /// <summary>
        /// Writes the cached result as HTML to a server file named
        /// "&lt;UserName&gt;_AssetInformation_&lt;timestamp&gt;.xls" and opens it in a new window.
        /// The timestamp format "yyyyMMMddhhmmss" uses a 12-hour clock.
        /// </summary>
        protected void btnExport_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            GenClass genClass = new GenClass();
            DataSet objDataSet = (DataSet)Session["ds"];
            if (objDataSet != null)
            {
                string strHtml = ConvertDataTableToHTML(objDataSet.Tables[0]);
                string strFilePath = "AssetInformation";
                string path = (string)Session["UserName"] + "_" + strFilePath + "_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
                string jScript = string.Empty;
                string strfilePath = Server.MapPath(path);
                // A file with the same name is deleted first, so AppendText starts a new file
                // rather than adding to the old one.
                if (System.IO.File.Exists(strfilePath))
                {
                    System.IO.File.Delete(strfilePath);
                }
                System.IO.StreamWriter sw = System.IO.File.AppendText(strfilePath);
                //for Export to html               
                sw.WriteLine(strHtml);              
                sw.Close();
                // Session["IsExcel"] must hold text Convert.ToBoolean accepts; a missing value
                // throws at ToString.
                bool IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
                if (IsExcel)
                {
                    genClass.SaveAsExcel(strfilePath);
                }
                // The relative file name is opened from the browser, so the file must sit where
                // Server.MapPath placed it under the page's folder.
                jScript = "<script language=JavaScript>window.open('" + path + "','SecondaryAdvanced','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
                if (!(ClientScript.IsStartupScriptRegistered("clientScript")))
                    ClientScript.RegisterStartupScript(this.GetType(), "clientScript", jScript);
            }
        }
        /// <summary>
        /// Returns two HTML tables: a title block with the generation time and a filter summary,
        /// then a bordered grid with one header cell per column and one cell per value.
        /// </summary>
        public string ConvertDataTableToHTML(DataTable dt)
        {
            string strApprove = string.Empty;
            string strControl = string.Empty;
            string strControl1 = string.Empty;
            strControl = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetStateSequence' and settings.name=AreaLevelsequence.seqno");
            strControl1 = genClass.ReturnScaler(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "select AreaLevelsequence.levelname from settings,AreaLevelsequence where id = 'AssetCitySequence' and settings.name=AreaLevelsequence.seqno");
            // The summary reflects the drop-downs at export time, which can differ from the
            // filters used when the cached data was queried. Index 0 prints as "All".
            if (ddlState.SelectedIndex == 0)
            {
                strApprove = strApprove + strControl + ": All, ";
            }
            else
            {
                strApprove = strApprove + strControl + ": " + ddlState.SelectedItem.ToString() + ", ";
            }
            if (ddlCity.SelectedIndex == 0)
            {
                strApprove = strApprove + strControl1 + ": All,";
            }
            else
            {
                strApprove = strApprove + strControl1 + ": " + ddlCity.SelectedItem.ToString() + ", ";
            }
            if (ddlSalesman.SelectedIndex == 0)
            {
                strApprove = strApprove + "Salesman Represantatice: All,";
            }
            else
            {
                strApprove = strApprove + "Salesman Represantatice: " + ddlSalesman.SelectedItem.ToString() + ",";
            }
            // With no filters chosen the summary reads "L: All, M: All,Salesman Represantatice:
            // All,QRCode: <selected text>", where L and M are the state and city level names.
            strApprove = strApprove + "QRCode: " + ddlQRCode.SelectedItem.ToString();
            // The column count is used as colspan so the title rows span the full width of the
            // data table below.
            int intColumn = dt.Columns.Count;
            string strHtml = "<table style=\"font:bold\">";
            strHtml += "<tr><td colspan=\"" + intColumn + "\" align=\"center\">Report for QRCode Generation Information</td></tr>";
            //for report date
            strHtml += "<tr><td colspan=\"" + intColumn + "\" align=\"center\">Generated on " + DateTime.Now.ToString() + "</td></tr>";
            //for condition
            strHtml += "<tr><td colspan=\"" + intColumn + "\" align=\"center\">" + strApprove + "</td></tr>";
            strHtml += "</table>";
            strHtml += "<table class=\"table\"  border=\"1\" style=\"border-collapse: collapse;\">";
            strHtml += "<tr>";
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                strHtml += "<td  style=\"color:#464444;font-weight:bold;text-align:center;background-color:#C9E9FC;\">" + dt.Columns[j].ColumnName + "</td>";
            }

            strHtml += "</tr>";
            //Print table 
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                strHtml += "<tr>";
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Each cell is the value's ToString, so dates that were already formatted in
                    // SQL appear as text.
                    strHtml += "<td>" + dt.Rows[i][j].ToString() + "</td>";
                }
                strHtml += "</tr>";
            }
            strHtml += "</table>";
            return strHtml;
        }
    }
}
