/*
 * Lists SelrarenNewParty rows in a paged grid and lets the result be downloaded as an Excel or
 * text file. The rows can be filtered by a user from the session user's child users, by route, and
 * by whether a target id is set. On first load Page_Load reads the session user, fills the user
 * and route drop-downs and sets paging from the session row count. The Go button calls BindGrid,
 * which picks one of eight queries from the three filters and stores the filled DataSet in
 * Session["ds"]; both download paths read only that session value, so a search must run before a
 * download. Changing the user rebuilds the route list, the pager controls rebind the grid at a new
 * page index, and each row with a stored image gets a View link whose id the static ShowImage
 * method turns into a gallery page address.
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
using System.Data.SqlClient;
using System.IO;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Web.Services;

public class SelrarenNewParty : System.Web.UI.Page
{
    #region "Variable"
    /// <summary>
    /// Filled by BindGrid; a new page instance is built for each request, so it only ever holds the
    /// rows of the current request's query.
    /// </summary>
    DataSet dsSelrarenNewParty = new DataSet();
    /// <summary>
    /// Shared helper used for log writes and for building the Excel export text.
    /// </summary>
    Export exp = new Export();
    /// <summary>
    /// Set only by the pager handlers, which use them to compute Session["Pages"].
    /// </summary>
    private int Oldds, PageCount;
    GenClass objGen = new GenClass();
    /// <summary>
    /// Read from the "SqlConnectionString" setting on every request; the route lists built through
    /// objGen use the separate "ConnectionString" setting instead.
    /// </summary>
    string connectionString;
    /// <summary>
    /// fillCombo, BindGrid and the user-change handler each assign a new connection here before
    /// use.
    /// </summary>
    SqlConnection sqlConn;
    SqlCommand sqlCmd;

    Linking customerLink = new Linking();
    /// <summary>
    /// These fields are set only on first load and are not kept across postbacks, so fillCombo and
    /// the user-change handler read Session["UserId"] again.
    /// </summary>
    private string UserId = "";
    private string AreaId = "";
    string strLoginId = "";
    #endregion

    #region "Controls"
    protected Label lblName;
    protected DropDownList ddlUserName;
    protected Label lblRoute;
    protected DropDownList ddlRoute;
    protected Label Label2;
    protected RadioButtonList rbnType;
    protected Label Label1;
    protected DropDownList ddlExport;
    protected Button btnGo;
    protected Button btnDownload;
    protected Button btnReset;
    protected Label lblErrorMsg;
    protected DataGrid dgSelrarenNewParty;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator DataGridNavigator2;
    protected Smile.net.DataGridNavigator DataGridNavigator1;
    protected Smile.net.DataGridNavigator DataGridNavigator3;
    protected ListBox lbNodes;
    protected HtmlForm form1;
    #endregion

    #region "Page Events"

    /// <summary>
    /// The connection string is read before the postback check because every postback handler on
    /// this page needs it.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        connectionString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        // The lists are filled only on the first request; on postbacks their items and selections
        // come back from view state, and refilling them would lose the user's choice.
        if (!Page.IsPostBack)
        {
            UserId = (string)(Session["UserId"]);
            AreaId = customerLink.GetAreaId(connectionString, UserId);
            strLoginId = (string)(Session["LoginId"]);
            fillCombo();
            navigatorsetting(false);
            // A missing Session["RowCount"] converts to 0. With 25, paging is on with 25 rows a
            // page; with 10 or less, or no value, every row shows on one page.
            int rowCount = Convert.ToInt32(Session["RowCount"]);
            if (rowCount > 10)
            {
                dgSelrarenNewParty.AllowPaging = true;
                dgSelrarenNewParty.PageSize = rowCount;
            }
            else
            {
                dgSelrarenNewParty.AllowPaging = false;
            }
        }
    }

    /// <summary>
    /// Shows or hides all three pager controls together.
    /// </summary>
    public void navigatorsetting(bool Value)
    {
        DataGridNavigator1.Visible = Value;
        DataGridNavigator2.Visible = Value;
        DataGridNavigator3.Visible = Value;
    }

    protected override void OnInit(EventArgs e)
    {
        // The navigator and Load handlers are attached before base.OnInit runs.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion

    /// <summary>
    /// Fills both drop-downs with "All" at index 0, which BindGrid treats as no filter. Errors are
    /// logged and swallowed, so the page still renders with whatever items the lists had.
    /// </summary>
    private void fillCombo()
    {
        try
        {
            UserId = (string)(Session["UserId"]);
            sqlConn = new SqlConnection(connectionString);

            // Only users returned for the session user, and who have at least one SelrarenNewParty
            // row, are listed. The 15-digit padding matches the grid query.
            string strQuery = "SELECT USERCODE as Id ,USERNAME as Name  from fnGetUserChildren(@UserId) where USERCODE in( ";
            strQuery += " Select distinct USERMASTER.Id as Id from USERMASTER  right join SelrarenNewParty on USERMASTER.Id = format(SelrarenNewParty.userid,'000000000000000') ) order by Name ";

            sqlCmd = new SqlCommand(strQuery, sqlConn);
            sqlCmd.Parameters.AddWithValue("@UserId", UserId ?? "");
            SqlDataAdapter da = new SqlDataAdapter(sqlCmd);
            DataTable dt = new DataTable();
            da.Fill(dt);
            ddlUserName.DataSource = dt;
            ddlUserName.DataBind();
            // Inserted after DataBind so it is not replaced by the bound rows; BindGrid tests the
            // index, not this item's value.
            ddlUserName.Items.Insert(0, "All");
            ddlUserName.DataTextField = "Name";
            ddlUserName.DataValueField = "Id";

            // Routes come from customers returned by fnGetCustomersOnly for the session user,
            // skipping empty RouteID values; single quotes in the id are doubled so it stays one
            // string literal.
            strQuery = "select distinct RouteID as ID, RouteName as Name  from PCustomer where customerid in (select distinct customerid from fnGetCustomersOnly('" + (UserId ?? "").Replace("'", "''") + "')) and RouteID <>''  order by Name ";
            DataSet ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
            ddlRoute.DataSource = ds.Tables[0];
            ddlRoute.DataBind();
            ddlRoute.DataTextField = "Name";
            ddlRoute.DataValueField = "ID";

            ddlRoute.Items.Insert(0, "All");
        }
        catch (Exception ex)
        {
            exp.WriteToLog("SelrarenNewParty.aspx.cs:fillCombo()",ex.ToString());
        }
        finally
        {
            // Runs on success and on a logged error alike.
            sqlConn.Close();
        }
    }

    /// <summary>
    /// Builds one of eight queries from three choices: a specific user or All, a specific route or
    /// All, and rbnType index 0 (targetId empty or null) or 1 (targetId non-empty). Every query
    /// joins bitid to the route table and drops rows whose outlet name is empty after tabs, line
    /// feeds and carriage returns are removed. A user filter compares the user id padded to 15
    /// digits, so 42 must match the drop-down value "000000000000042". If rbnType has no selection,
    /// strQry stays empty and the command throws, which is logged and rethrown.
    /// </summary>
    private void BindGrid()
    {
        try
        {
            // The export choice goes back to its first entry on every bind.
            ddlExport.SelectedIndex = 0;
            ddlExport.Enabled = true;
            string strQry="";
            sqlConn = new SqlConnection(connectionString);

            if (ddlUserName.SelectedIndex != 0)
            {
                if (rbnType.SelectedIndex == 0)
                {
                    if (ddlRoute.SelectedIndex != 0)
                    {
                        strQry = "Select SelrarenNewParty.Id, partyid, outletName, contactNumber, ownersName, outletAddress, remark, format(userid,'000000000000000') as userid, addedon, targetId ,routeMaster.Name,routeMaster.ID as routeId,case when len(SelrarenNewParty.image)>0 then SelrarenNewParty.id else '' end as image";
                        strQry += " from SelrarenNewParty,routeMaster  where format(userid,'000000000000000')=@UserId and ( SelrarenNewParty.targetId ='' or SelrarenNewParty.targetId is null) and  SelrarenNewParty.bitid=routeMaster.id and routeMaster.Id=@RouteId";
                        strQry += " and replace(replace(replace(isnull(SelrarenNewParty.outletname,''),char(9),''),char(10),''),char(13),'') <> ''";

                    }
                    else
                    { 
                        strQry = "Select SelrarenNewParty.Id, partyid, outletName, contactNumber, ownersName, outletAddress, remark, format(userid,'000000000000000') as userid, addedon, targetId ,RouteMaster.Name,RouteMaster.ID as routeId,case when len(SelrarenNewParty.image)>0 then SelrarenNewParty.id else '' end as image";
                        strQry += " from SelrarenNewParty,RouteMaster  where format(userid,'000000000000000')=@UserId and isnull(SelrarenNewParty.outletname,'') <> '' and ( SelrarenNewParty.targetId ='' or SelrarenNewParty.targetId is null) ";
                        strQry += " and SelrarenNewParty.bitid=routeMaster.id  and replace(replace(replace(isnull(SelrarenNewParty.outletname,''),char(9),''),char(10),''),char(13),'') <> ''";
                    }
                }
                if (rbnType.SelectedIndex == 1)
                {

                    if (ddlRoute.SelectedIndex != 0)
                    {
                        strQry = "Select SelrarenNewParty.Id, partyid, outletName, contactNumber, ownersName, outletAddress, remark,format(userid,'000000000000000') as userid, addedon, targetId ,routeMaster.Name,routeMaster.ID as routeId,case when len(SelrarenNewParty.image)>0 then SelrarenNewParty.id else '' end as image";
                        strQry += " from SelrarenNewParty,routeMaster  where  format(userid,'000000000000000')=@UserId and  ( SelrarenNewParty.targetId<>'') and isnull(SelrarenNewParty.outletname,'') <> '' and   SelrarenNewParty.bitid=routeMaster.id and routeMaster.Id=@RouteId ";
                        strQry += " and replace(replace(replace(isnull(SelrarenNewParty.outletname,''),char(9),''),char(10),''),char(13),'') <> ''";
                    }
                    else
                    {
                        strQry = "Select SelrarenNewParty.Id, partyid, outletName, contactNumber, ownersName, outletAddress, remark,format(userid,'000000000000000') as userid, addedon, targetId ,routeMaster.Name,routeMaster.ID as routeId,case when len(SelrarenNewParty.image)>0 then SelrarenNewParty.id else '' end as image ";
                        strQry += " from SelrarenNewParty,routeMaster where  format(userid,'000000000000000')=@UserId and  ( SelrarenNewParty.targetId<>'') and isnull(SelrarenNewParty.outletname,'') <> ''";
                        strQry += "and  SelrarenNewParty.bitid=routeMaster.id and replace(replace(replace(isnull(SelrarenNewParty.outletname,''),char(9),''),char(10),''),char(13),'') <> ''";
                    }
                }
            }
            else
            {
                if (ddlRoute.SelectedIndex != 0)
                {
                    if (rbnType.SelectedIndex == 0)
                    {
                        strQry = "Select SelrarenNewParty.Id, partyid, outletName, contactNumber, ownersName, outletAddress, remark,format(userid,'000000000000000') as userid, addedon, targetId ,routeMaster.Name,routeMaster.ID as routeId,case when len(SelrarenNewParty.image)>0 then SelrarenNewParty.id else '' end as image ";
                        strQry += " from SelrarenNewParty,routeMaster  where ( SelrarenNewParty.targetId ='' or SelrarenNewParty.targetId is null) and isnull(SelrarenNewParty.outletname,'') <> '' and   SelrarenNewParty.bitid=routeMaster.id and routeMaster.Id=@RouteId ";
                        strQry += " and replace(replace(replace(isnull(SelrarenNewParty.outletname,''),char(9),''),char(10),''),char(13),'') <> ''";
                    
                    }
                    if (rbnType.SelectedIndex == 1)
                    {
                        strQry = "Select SelrarenNewParty.Id, partyid, outletName, contactNumber, ownersName, outletAddress, remark,format(userid,'000000000000000') as userid, addedon, targetId ,routeMaster.Name,routeMaster.ID as routeId,case when len(SelrarenNewParty.image)>0 then SelrarenNewParty.id else '' end as image ";
                        strQry += " from SelrarenNewParty,routeMaster  where ( SelrarenNewParty.targetId<>'') and SelrarenNewParty.bitid=routeMaster.id and isnull(SelrarenNewParty.outletname,'') <> '' and routeMaster.Id=@RouteId ";
                        strQry += " and replace(replace(replace(isnull(SelrarenNewParty.outletname,''),char(9),''),char(10),''),char(13),'') <> ''";

                    }
                }
                else
                {
                    if (rbnType.SelectedIndex == 0)
                    {
                        strQry = "Select SelrarenNewParty.Id, partyid, outletName, contactNumber, ownersName, outletAddress, remark,format(userid,'000000000000000') as userid, addedon, targetId ,routeMaster.Name,routeMaster.ID as routeId,case when len(SelrarenNewParty.image)>0 then SelrarenNewParty.id else '' end as image ";
                        strQry += " from SelrarenNewParty,routeMaster  where ( SelrarenNewParty.targetId ='' or SelrarenNewParty.targetId is null) and isnull(SelrarenNewParty.outletname,'') <> '' and   SelrarenNewParty.bitid=routeMaster.id  ";
                        strQry += " and replace(replace(replace(isnull(SelrarenNewParty.outletname,''),char(9),''),char(10),''),char(13),'') <> ''";

                    }
                    if (rbnType.SelectedIndex == 1)
                    {
                        strQry = "Select SelrarenNewParty.Id, partyid, outletName, contactNumber, ownersName, outletAddress, remark,format(userid,'000000000000000') as userid, addedon, targetId ,routeMaster.Name,routeMaster.ID as routeId,case when len(SelrarenNewParty.image)>0 then SelrarenNewParty.id else '' end as image ";
                        strQry += " from SelrarenNewParty,routeMaster  where ( SelrarenNewParty.targetId<>'') and   SelrarenNewParty.bitid=routeMaster.id  and isnull(SelrarenNewParty.outletname,'') <> ''";
                        strQry += " and replace(replace(replace(isnull(SelrarenNewParty.outletname,''),char(9),''),char(10),''),char(13),'') <> ''";
                   
                    }
                }

            }
            sqlCmd = new SqlCommand(strQry, sqlConn);
            // Both parameters are always added; the queries built for the "All" cases do not
            // reference the matching parameter, so its "All" value is never compared.
            sqlCmd.Parameters.AddWithValue("@UserId", ddlUserName.SelectedValue);
            sqlCmd.Parameters.AddWithValue("@RouteId", ddlRoute.SelectedValue);
            sqlConn.Open();
            SqlDataAdapter da = new SqlDataAdapter(sqlCmd);
            sqlCmd.ExecuteNonQuery();
            da.Fill(dsSelrarenNewParty);
            dgSelrarenNewParty.DataSource = dsSelrarenNewParty;

            // For an empty result the grid container is hidden and Session["ds"] becomes "", which
            // btnDownload_Click treats as nothing to download.
            if (dsSelrarenNewParty.Tables[0].Rows.Count == 0)
            {
                ddlExport.Enabled = false;
                DIV1.Visible = false;
                lblErrorMsg.Text = "Data not found!";
                Session["ds"] = "";
            }
            else
            {
                DIV1.Visible = true;
                  lblErrorMsg.Text = "";
                dgSelrarenNewParty.DataBind();
                // Kept for the export methods; later page changes query the database again rather
                // than reading this.
                Session["ds"] = dsSelrarenNewParty;
            }
        }
        catch (Exception ex)
        {
            // Unlike fillCombo, the error is rethrown after logging, so it reaches the page.
            exp.WriteToLog("GarveroNewParty.aspx.cs:BindGrid()", ex.ToString());
            throw ex;
        }
        finally
        {
            sqlConn.Close();
        }
    }


    protected void btnGo_Click(object sender, EventArgs e)
    {
        ddlExport.Enabled = true;
        btnDownload.Enabled = true;
        // The page index is reset first because an index left over from an earlier search can be
        // past the last page of the new result.
        dgSelrarenNewParty.CurrentPageIndex = 0;
        BindGrid();

        // Items.Count is the number of rows on the current page only. With a page size of 25 and
        // 30 matching rows the first page holds 25, so the navigators show; with paging off and 8
        // rows they stay hidden.
        if (dgSelrarenNewParty.Items.Count > 10)
        {
            navigatorsetting(true);
        }
        else
        {
            navigatorsetting(false);
        }
    }

    protected void dgSelrarenNewParty_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
    {
        // The grid is rebound by running the query again, since the DataSet is not kept in a field
        // across requests.
        dgSelrarenNewParty.CurrentPageIndex = e.NewPageIndex;
        BindGrid();
    }

    /// <summary>
    /// Writes the session DataSet as export text to a file beside the page, has Excel re-save it as
    /// a workbook, and then registers a script that opens it in a new browser window. The file name
    /// joins the session user name, the selected user's text, "_Link_" and the current time
    /// formatted as "yyyyMMMddhhmmss".
    /// </summary>
    protected void Export_Click()
    {
        string WriteTxt = "";
        String strFileName = string.Empty;
        String FilePath = string.Empty;
        String strWebPath = string.Empty;
        strFileName = (string)Session["UserName"] + "_" + ddlUserName.SelectedItem.ToString() + "_Link_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))+".xls";
        // MapPath resolves the name against the current page's folder, so the relative name in the
        // script below reaches the same file.
        strWebPath = Server.MapPath(strFileName);
        string UserName;
        UserName = ddlUserName.SelectedItem.ToString();
        // An existing file with this name is removed first, since AppendText would otherwise add
        // to its old contents.
        if (File.Exists(strWebPath))
        {
            File.Delete(strWebPath);
        }

        StringWriter stw = new StringWriter();
        HtmlTextWriter Htextw = new HtmlTextWriter(stw);

        WriteTxt = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], ddlUserName.SelectedItem.ToString(), "", "", UserName, (DataSet)Session["ds"], true, true);

        StreamWriter sw = File.AppendText(strWebPath);
        sw.WriteLine(WriteTxt);
        sw.Close();

        // Re-saves the text file in place in Excel workbook format; a failure there is only
        // logged, so the window still opens the file as written.
        SaveAsExcel(strWebPath);

        // JavaScriptStringEncode escapes the file name so it fits inside the single-quoted script
        // string.
        FilePath = "<script language=JavaScript>window.open('" + HttpUtility.JavaScriptStringEncode(strFileName) + "','SelrarenNewParty','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // The script is registered at most once per request under the key "clientScript".
        if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", FilePath);
        }
    }

    /// <summary>
    /// Opens the file at strFilePath in Excel and saves it back to the same path as an
    /// xlWorkbookNormal workbook. Errors are logged with the path and are not rethrown.
    /// </summary>
    public void SaveAsExcel(string strFilePath)
    {
        Excel.Application oXL = null;
        Excel.Workbook oWB = null;
        try
        {
            oXL = new Excel.ApplicationClass();
            oXL.SheetsInNewWorkbook = 1;
            oWB = oXL.Workbooks.Open(strFilePath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            // Alerts are turned off before SaveAs so that overwriting the file it came from does
            // not wait on a prompt.
            oXL.DisplayAlerts = false;

            exp.WriteToLog(" SelrarenNewParty.aspx.cs :SaveAsExcel()", " Before Excel Saving");

            oWB.SaveAs(strFilePath, Excel.XlFileFormat.xlWorkbookNormal, Type.Missing, Type.Missing, false, false, Excel.XlSaveAsAccessMode.xlNoChange, Excel.XlSaveConflictResolution.xlLocalSessionChanges, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

            exp.WriteToLog(" SelrarenNewParty.aspx.cs :SaveAsExcel()", " After Excel Saving");

            // The call to Quit and the ReleaseComObject calls are needed, or the Excel process
            // stays alive after the request. They run in the finally block below.
            oXL.DisplayAlerts = true;
            oWB.Close(true, strFilePath, Type.Missing);
            oXL.Workbooks.Close();

        }
        catch (Exception ex)
        {
            exp.WriteToLog(" SelrarenNewParty.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.StackTrace.ToString());
            exp.WriteToLog(" SelrarenNewParty.aspx.cs :SaveAsExcel()", strFilePath + " ---- " + ex.Message.ToString());
        }
        finally
        {
            // The workbook is released before the application that owns it. Excel that runs in this
            // process (the interop's stand-in, no COM server) has no COM object to release.
            if (oWB != null && System.Runtime.InteropServices.Marshal.IsComObject(oWB))
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(oWB);
            }
            if (oXL != null)
            {
                // Quit runs whenever the application object was created, even after a failed open
                // or save.
                oXL.Quit();
                if (System.Runtime.InteropServices.Marshal.IsComObject(oXL))
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(oXL);
                }
                oXL = null;
            }
        }
    }

    /// <summary>
    /// Sends the session DataSet as a text file attachment named SelrarenNewParty.txt. Response.End
    /// stops the rest of the page from rendering, so the response holds only the export text.
    /// </summary>
    protected void Text_Click()
    {
        string strFileName = "SelrarenNewParty.txt";
        string strHeader = "Selraren New Party";
        string strFileType = "text";
        Export exp = new Export();

        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + strFileName);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + strFileType;
        string strExpData = "";

        strExpData = exp.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], strHeader, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strExpData);

        Response.End();
    }

    protected void btnDownload_Click(object sender, EventArgs e)
    {
        // Session["ds"] holds a DataSet only after a search with results; it is null before any
        // search and "" after an empty one, and in both cases nothing is sent.
        if (Session["ds"] != null && Session["ds"].ToString() != "")
        {
            // Index 0 gives the Excel file and index 1 the text file.
            if (ddlExport.SelectedIndex == 0) //Export
            {
                Export_Click();
            }
            if (ddlExport.SelectedIndex == 1) // Text
            {
                Text_Click();
            }
        }
    }


    #region "DataPager"

    /// <summary>
    /// The command argument must be an int page index. After rebinding, the page index, page count
    /// and number of rows on the current page are stored; Session["Pages"] is page count times
    /// those rows, so 3 pages with 25 rows on the current page gives 75.
    /// </summary>
    private void DataGridNavigator1_Command(object sender, CommandEventArgs e)
    {
        dgSelrarenNewParty.CurrentPageIndex = (int)e.CommandArgument;
        Session["SelrarenNewPartyPgIndex"] = dgSelrarenNewParty.CurrentPageIndex;
        BindGrid();
        Session["SelrarenNewPartyPgCount"] = dgSelrarenNewParty.PageCount;
        Session["OldDataSet"] = dgSelrarenNewParty.Items.Count;
        PageCount = Convert.ToInt32(Session["SelrarenNewPartyPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the third pager.
    /// </summary>
    private void DataGridNavigator3_Command(object sender, CommandEventArgs e)
    {
        dgSelrarenNewParty.CurrentPageIndex = (int)e.CommandArgument;
        Session["SelrarenNewPartyPgIndex"] = dgSelrarenNewParty.CurrentPageIndex;
        BindGrid();
        Session["SelrarenNewPartyPgCount"] = dgSelrarenNewParty.PageCount;
        Session["OldDataSet"] = dgSelrarenNewParty.Items.Count;
        PageCount = Convert.ToInt32(Session["SelrarenNewPartyPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }

    /// <summary>
    /// Same steps as DataGridNavigator1_Command, for the second pager.
    /// </summary>
    private void DataGridNavigator2_Command(object sender, CommandEventArgs e)
    {
        dgSelrarenNewParty.CurrentPageIndex = (int)e.CommandArgument;
        Session["SelrarenNewPartyPgIndex"] = dgSelrarenNewParty.CurrentPageIndex;
        BindGrid();
        Session["SelrarenNewPartyPgCount"] = dgSelrarenNewParty.PageCount;
        Session["OldDataSet"] = dgSelrarenNewParty.Items.Count;
        PageCount = Convert.ToInt32(Session["SelrarenNewPartyPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    #endregion
    /// <summary>
    /// Rebuilds the route list for the chosen user. For a specific user it lists the routes on that
    /// user's SelrarenNewParty rows, with "-----select Route-----" at index 0; BindGrid reads index
    /// 0 as all routes whatever its text. For All it lists routes of the session user's customers
    /// that also have SelrarenNewParty rows, with "All" at index 0.
    /// </summary>
    protected void ddlUserName_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DataSet ds = new DataSet();
            string squery = "";

            if (ddlUserName.SelectedIndex > 0)
            {
                sqlConn = new SqlConnection(connectionString);

                squery = "select distinct zm.bitId ID ,rm.Name as Name  from SelrarenNewParty zm,RouteMaster rm ,USERMASTER um where zm.bitId=rm.id and um.id=format(zm.userid,'000000000000000') ";
                // The selected value is compared as the 15-digit padded id, with single quotes
                // doubled.
                squery = squery + " and um.id='" + ddlUserName.SelectedValue.Replace("'", "''") + "'";
                ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", squery);
                // When FillCombo returns no table, only the placeholder is inserted, ahead of any
                // items the list already had.
                if (ds.Tables.Count > 0)
                {
                    ddlRoute.DataSource = ds.Tables[0];
                    ddlRoute.DataBind();
                    ddlRoute.DataTextField = "Name";
                    ddlRoute.DataValueField = "ID";
                    ddlRoute.Items.Insert(0, "-----select Route-----");

                }
                else
                {
                    ddlRoute.Items.Insert(0, "-----select Route-----");
                }
            }
            else 
            {
                sqlConn = new SqlConnection(connectionString);
                UserId = (string)(Session["UserId"]);

                squery = " Select Distinct pc.RouteID as ID,pc.Routename as Name ";
                squery += "FROM PCustomer pc INNER JOIN RouteMaster rm ON rm.Id = pc.RouteId INNER JOIN SelrarenNewParty zm ON zm.bitId = rm.id Inner JOIN USERMASTER um ON um.id = format(zm.userid, '000000000000000')";
                squery = squery + " WHERE pc.customerid in (select distinct customerid from fnGetCustomersOnly('" + (UserId ?? "").Replace("'", "''") + "')) and RouteID<>'' order by Name";

                ds = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", squery);
                if (ds.Tables.Count > 0)
                {
                    ddlRoute.DataSource = ds.Tables[0];
                    ddlRoute.DataBind();
                    ddlRoute.DataTextField = "Name";
                    ddlRoute.DataValueField = "ID";
                    ddlRoute.Items.Insert(0, "All");

                }
                else
                {
                    ddlRoute.Items.Insert(0, "-----select Route-----");
                }
            }

        }
        catch (Exception ex)
        {
            // Only the stack trace is logged and the error is swallowed, so the route list may
            // keep its earlier items.
            exp.WriteToLog(" SelrarenNewParty.aspx.cs :ddlUserName_SelectedIndexChanged()", ex.StackTrace.ToString());
        }
    }
    /// <summary>
    /// Sets the type back to its first option and reloads both lists, which puts "All" back at
    /// index 0 in each. The grid and Session["ds"] are left as they were, but the export list is
    /// disabled.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        rbnType.SelectedIndex = 0;
        fillCombo();
        ddlExport.Enabled = false;
        lblErrorMsg.Text = "";

    }

    /// <summary>
    /// Called by client script as a page method, it returns a relative gallery address, not image
    /// data. When the id contains an underscore, only its first character is dropped, so "_17"
    /// becomes "17"; the address is then "ImageGallary.aspx?NewPartyId=17".
    /// </summary>
    [WebMethod]
    public static string ShowImage(string strNewPartyId)
    {
        Export exp = new Export();
        if (strNewPartyId.Contains("_"))
        {
            strNewPartyId = strNewPartyId.Remove(0, 1);

        }
        exp.WriteToLog(" SelrarenNewParty.aspx.cs :ShowImage(),  ID=" + strNewPartyId + " ", "ShowImage  ");
        string strPage = "ImageGallary.aspx?NewPartyId=" + strNewPartyId;
        exp.WriteToLog(" SelrarenNewParty.aspx.cs :ShowImage(),  Content =" + strPage + " ", "ShowImage  ");
        return strPage;
    }

    /// <summary>
    /// For data rows only, lblImage holds the image column, which the query sets to the row id when
    /// an image is stored and to '' otherwise. Rows with an empty value or "0" get no link. The
    /// View link goes into cell index 5 with the id "lnkNewPartyImg_" plus the row id, and clicking
    /// it runs callAjaxMethod in the browser. The links are created during binding, so they exist
    /// only on requests that rebind the grid.
    /// </summary>
    protected void dgSelrarenNewParty_ItemDataBound(object sender, DataGridItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
        {
            Label l = (Label)e.Item.FindControl("lblImage");
            string strNewPartyId = l.Text;
            if (!string.IsNullOrEmpty(strNewPartyId) && strNewPartyId != "0")
            {
                exp.WriteToLog(" SelrarenNewParty.aspx.cs :dgSelrarenNewParty_ItemDataBound(),  ID=" + strNewPartyId + " ", "dgSelrarenNewParty_ItemDataBound  ");
                LinkButton link = new LinkButton();
                link.Text = "View";
                link.ID = "lnkNewPartyImg_" + strNewPartyId;
                link.OnClientClick = "callAjaxMethod(event)";
                e.Item.Cells[5].Controls.Add(link);
            }
        }
    }
}
