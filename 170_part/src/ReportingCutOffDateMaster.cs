/*
 * Shows distributors' reporting cut-off dates in a pageable grid and exports them to a spreadsheet
 * file or a text download. Rows are limited to the areas mapped to the logged-in user. Page_Load
 * reads the login and page size from session, then walks a per-user role XML file into a list box
 * whose entries switch on the export buttons. A search runs a parameterized ODBC query and caches
 * the DataSet in session under "ds". The three navigators rebind from that cache and save page
 * state that btnSelectedRecord_Click reads back after querying again, and both exports read the
 * cached set rather than the database.
 */
using prjGridNavigator;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.Odbc;
using Smile.net;
using System.Collections.Generic;
using System.Xml;

public class ReportingCutOffDateMaster : System.Web.UI.Page
{
    /// <summary>
    /// Set again from the ConnectionString app setting on every request before any handler uses it.
    /// </summary>
    string strConn;

    Export exp = new Export();
    GenClass objGen = new GenClass();
    /// <summary>
    /// Scratch values used by the navigator handlers to compute Session["Pages"].
    /// </summary>
    int PageCount;
    int Oldds;
    string strLoginId;

    string strAreaId;

    protected HtmlHead Head1;
    protected Label lblName;
    protected TextBox txtName;
    protected Button btnSearch;
    protected Button btnReset;
    protected Button btnSelectedRecord;
    protected Button Export;
    protected Button Text;
    protected DataGrid dgReportingCutOffDate;
    protected HtmlGenericControl DIV1;
    protected Smile.net.DataGridNavigator dgLeftNav;
    protected Smile.net.DataGridNavigator dgCenterNav;
    protected Smile.net.DataGridNavigator dgRightNav;
    protected ListBox lbNodes;
    protected HtmlForm Form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        // The button disables itself on click and then posts back explicitly through the generated
        // postback reference, so a second click cannot submit the same action twice.
        btnSearch.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnSearch, ""));
        Export.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Export, ""));
        Text.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(Text, ""));
        btnReset.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnReset, ""));
        strConn = ConfigurationSettings.AppSettings["ConnectionString"];
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        // Convert.ToInt32 turns a missing session value into 0, and 0 or less turns paging off.
        int number = Convert.ToInt32(Session["RowCount"]);
        // These paging settings are applied only on the first request; the grid keeps them in view
        // state across postbacks.
        if (!Page.IsPostBack)
        {
            navigatorSetting(false);
            if (number > 0)
            {
                dgReportingCutOffDate.AllowPaging = true;
                dgReportingCutOffDate.PageSize = number;
            }
            else
            {
                dgReportingCutOffDate.AllowPaging = false;
            }
        }


        // The role file is named after the login ID and is loaded on every request, postbacks
        // included.
        XmlTextReader xmlreader = new XmlTextReader(HttpContext.Current.Server.MapPath(@"treeimgs\" + strLoginId + "RoleAccess.XML"));

        xmlreader.WhitespaceHandling = WhitespaceHandling.None;
        // With no resolver, external resources referenced by the XML are not fetched while
        // loading.
        xmlreader.XmlResolver = null;

        XmlDocument doc = new XmlDocument();

        doc.Load(xmlreader);

        xmlreader.Close();

        XmlNode root = doc.DocumentElement;

        AddWithChildren(root, 1);

        // Only these two exact entry texts change anything; any other entry is ignored.
        foreach (ListItem itm in lbNodes.Items)
        {
            switch (itm.ToString())
            {
                case "Group Firm Master - ExportToExcel":
                    Export.Enabled = true;
                    break;
                case "Group Firm Master - ExportToText":
                    Text.Enabled = true;
                    break;
            }
        }

    }
    /// <summary>
    /// Walks the tree depth-first in document order. Elements have a null Value, so only text-like
    /// nodes such as text, CDATA and comments add an item. For example, an Item element holding
    /// "Group Firm Master - ExportToExcel" adds that single string.
    /// </summary>
    void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string nodeValue = xnod.Value;

        if (nodeValue != null)
        {
            string itemText = nodeValue.ToString();

            lbNodes.Items.Add(itemText);
        }

        // Only elements are descended into; other node types end the recursion.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
                for (XmlNode kid = xnod.FirstChild;
                 kid != null;
                 kid = kid.NextSibling)
                {
                    AddWithChildren(kid, intLevel + 1);
                }
        }
    }


    protected void btnSearch_Click(object sender, EventArgs e)
    {
        // Clears the previous criteria text before GetFilterString is called with the same key,
        // which Export_Click reads.
        Session.Remove("GroupFirmCriteria");
        string str;
        // An empty name leaves out the distributor filter and its second parameter. In both
        // queries an area qualifies when its AreaParentId contains any of the user's mapped area
        // IDs as a substring. Date style 106 yields day, month name and year separated by spaces,
        // which REPLACE turns into hyphens.
        if (txtName.Text == "")
        {
            str = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,REPLACE(CONVERT(NVARCHAR,ReportingCutOffDate.InsertedDate, 106), ' ', '-') as InsertedDate " +
                " FROM ReportingCutOffDate, pdistributor " +
                " where ReportingCutOffDate.DistributorId= pdistributor.DistributorId and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')" +
                " ORDER by Distributor";
        }
        else
        {
            str = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,REPLACE(CONVERT(NVARCHAR,ReportingCutOffDate.InsertedDate, 106), ' ', '-') as InsertedDate" +
                " FROM ReportingCutOffDate, pdistributor " +
                " where ReportingCutOffDate.DistributorId= pdistributor.DistributorId and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')" +
                " and Distributor LIKE '%' + ? + '%' ORDER by Distributor ";
        }
        OdbcConnection conn = new OdbcConnection(strConn);
        try
        {
            DataSet ds = new DataSet();
            OdbcDataAdapter da = new OdbcDataAdapter(str, conn);
            // ODBC binds "?" markers by position and ignores the names, so the user ID must be
            // added before the distributor name. A null login is sent as an empty string.
            da.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? "");
            if (txtName.Text != "")
            {
                da.SelectCommand.Parameters.AddWithValue("@Distributor", txtName.Text);
            }
            conn.Open();
            // A timeout of 0 lets the command wait without a time limit.
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);

            dgReportingCutOffDate.DataSource = ds;
            dgReportingCutOffDate.DataBind();
            objGen.GetFilterString(txtName.Text, "", "GroupFirmCriteria");
            // Cached for the navigators and both exports, so paging and exporting do not query
            // again.
            Session["ds"] = ds;

            // Navigators and export buttons are shown only when the bound page has rows.
            if (dgReportingCutOffDate.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ReportingCutOffDateMaster.aspx.cs:In btnSearch_Click Function", ex.ToString());
        }
        finally
        {
            // Closes only a connection that actually opened, since Open itself can be the call
            // that failed.
            if (conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
        }

    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtName.Text = "";
        // Binding null empties the grid. Session["ds"] is left as it is, while navigatorSetting
        // hides the export buttons.
        dgReportingCutOffDate.DataSource = null;
        dgReportingCutOffDate.DataBind();
        navigatorSetting(false);
    }
    /// <summary>
    /// Runs the same search again and then tries to return to the page last viewed, using the
    /// index, page count and Pages values saved by the navigator handlers.
    /// </summary>
    protected void btnSelectedRecord_Click(object sender, EventArgs e)
    {
        Session["ErrorLocation"] = "Error in ItemClass.aspx.cs:In btnSelectedRecord_Click()";
        Session["ErrorPosition"] = "Before binding of grdItemClass";
        string str;
        if (txtName.Text == "")
        {
            str = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,REPLACE(CONVERT(NVARCHAR,ReportingCutOffDate.InsertedDate, 106), ' ', '-') as InsertedDate" +
                " FROM ReportingCutOffDate, pdistributor " +
                " where ReportingCutOffDate.DistributorId= pdistributor.DistributorId and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')" +
                " ORDER by Distributor";
        }
        else
        {
            str = "SELECT pdistributor.DistributorId as DistributorId,Distributor, REPLACE(CONVERT(NVARCHAR,CutOffDate, 106), ' ', '-') as CutOffDate,REPLACE(CONVERT(NVARCHAR,ReportingCutOffDate.InsertedDate, 106), ' ', '-') as InsertedDate" +
                " FROM ReportingCutOffDate, pdistributor " +
                " where ReportingCutOffDate.DistributorId= pdistributor.DistributorId and AreaId in (SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId = ?) as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%')" +
                " and Distributor LIKE '%' + ? + '%' ORDER by Distributor ";
        }
        try
        {
            DataSet ds = new DataSet();
            // Fill opens and closes the connection itself; the using block disposes it.
            using (OdbcConnection conn = new OdbcConnection(strConn))
            {
                OdbcDataAdapter da = new OdbcDataAdapter(str, conn);
                da.SelectCommand.Parameters.AddWithValue("@UserId", strLoginId ?? "");
                if (txtName.Text != "")
                {
                    da.SelectCommand.Parameters.AddWithValue("@Distributor", txtName.Text);
                }
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
            }
            dgReportingCutOffDate.DataSource = ds.Tables[0];
            Session["SessiondsSELECT"] = ds.Tables[0].Rows.Count;
            int intDSCount = Convert.ToInt32(Session["SessiondsSELECT"]);
            int PageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
            int PageCounter = Convert.ToInt32(Session["RowCount"]);
            int PageCount1 = Convert.ToInt32(Session["FavReportPgCount"]);
            int PageCount1dec = PageCount1 - 1;
            int intPalReminder;
            // With paging off the page size is 0, so the remainder is forced to 0 to avoid
            // dividing by zero.
            if (PageCounter == 0)
            {
                intPalReminder = 0;
            }
            else
            { intPalReminder = intDSCount % PageCounter; }
            int Pages = Convert.ToInt32(Session["Pages"]);
            // Fewer rows than one page: show page 0.
            if (intDSCount < PageCounter)
            {
                dgReportingCutOffDate.CurrentPageIndex = 0;
                dgReportingCutOffDate.DataBind();
            }
            else if (PageIndex < PageCount1dec)
            {
                dgReportingCutOffDate.CurrentPageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
                dgReportingCutOffDate.DataBind();
            }
            else if (intPalReminder == 0)
            {
                int intPage;
                intPage = PageIndex - 1;

                if (intPage < 0)
                {
                    dgReportingCutOffDate.CurrentPageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
                    dgReportingCutOffDate.DataBind();
                }
                else
                {
                    // A row count equal to the saved Pages product keeps the saved index.
                    if (intDSCount == Pages)
                    {

                        dgReportingCutOffDate.CurrentPageIndex = PageIndex;
                        dgReportingCutOffDate.DataBind();
                        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
                    }
                    else
                    {
                        dgReportingCutOffDate.CurrentPageIndex = PageIndex - 1;
                        dgReportingCutOffDate.DataBind();
                        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
                    }
                }
            }
            else
            {
                dgReportingCutOffDate.CurrentPageIndex = Convert.ToInt32(Session["FavReportPgIndex"]);
                dgReportingCutOffDate.DataBind();
            }
            if (dgReportingCutOffDate.Items.Count != 0)
            {
                navigatorSetting(true);
            }
            else
            {
                navigatorSetting(false);
            }
            Session["ds"] = ds;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("ReportingCutOffDateMaster.aspx.cs:In btnSelectedRecord_Click Function", ex.ToString());
        }
    }
    /// <summary>
    /// Shows or hides the three navigators and both export buttons as a group.
    /// </summary>
    private void navigatorSetting(Boolean bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }
    /// <summary>
    /// CommandArgument carries the target page index as an int. The grid is rebound from the cached
    /// set without a new query.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgReportingCutOffDate.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
        Session["FavReportPgCount"] = dgReportingCutOffDate.PageCount;

        Session["OldDataSet"] = dgReportingCutOffDate.Items.Count;
        PageCount = Convert.ToInt32(Session["FavReportMasterPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        // Pages is the page count times the items on the page just shown. For example, 3 pages
        // with 10 items gives 30, and btnSelectedRecord_Click compares this with the new row
        // count.
        Session["Pages"] = PageCount * Oldds;
    }
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportingCutOffDate.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
        Session["FavReportPgCount"] = dgReportingCutOffDate.PageCount;

        Session["OldDataSet"] = dgReportingCutOffDate.Items.Count;
        PageCount = Convert.ToInt32(Session["FavReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportingCutOffDate.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
        Session["FavReportPgIndex"] = dgReportingCutOffDate.CurrentPageIndex;
        Session["FavReportPgCount"] = dgReportingCutOffDate.PageCount;

        Session["OldDataSet"] = dgReportingCutOffDate.Items.Count;
        PageCount = Convert.ToInt32(Session["FavReportPgCount"]);
        Oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = PageCount * Oldds;
    }
    /// <summary>
    /// Binds the DataSet cached by the last search, so a search must have run in this session
    /// first.
    /// </summary>
    private void BindGrid()
    {
        dgReportingCutOffDate.DataSource = (DataSet)Session["ds"];
        dgReportingCutOffDate.DataBind();
    }
    protected void Export_Click(object sender, EventArgs e)
    {
        string heading1 = "ReportingCutOffDateMaster";
        string criterialine = "";

        string @ss = String.Empty;
        // Each export gets a new file name, so AppendText starts with an empty file.
        string fileName = "ReportingCutOffDateMaster_" + Guid.NewGuid().ToString("N") + ".xls";
        @ss = Server.MapPath(fileName);
        // The company name comes from app settings, and the criteria text saved by the last search
        // is passed along with the cached rows.
        criterialine = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], heading1, (string)Session["GroupFirmCriteria"], "", "", (DataSet)Session["ds"], true, true);
        StreamWriter w5 = File.AppendText(@ss);
        w5.WriteLine(criterialine);
        w5.Close();

        // Converts the written file only when the session's IsExcel flag is true.
        bool bool_IsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
        if (bool_IsExcel == true)
        {
            objGen.SaveAsExcel(@ss);
        }

        // Opens the generated file in a new window by its relative name; the script key lets it be
        // registered only once per response.
        String strScript = "<script language=JavaScript>window.open('" + fileName + "','ReportingCutOffDateMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        if (!this.ClientScript.IsStartupScriptRegistered("clientScript"))
        {

            this.ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }

    }
    protected void Text_Click(object sender, EventArgs e)
    {

        string strFilename;
        string Selection;
        string app_pat;
        app_pat = "ReportingCutOffDateMaster.txt";
        string heading = "ReportingCutOffDateMaster";
        Selection = "text";
        Export expTxt = new Export();

        // Clears any buffered output so that only the text export is sent, as a download named by
        // app_pat.
        Response.Clear();
        Response.AddHeader("content-disposition", "attachment;filename=" + app_pat);
        Response.Charset = "";
        Response.ContentType = "application/vnd." + Selection;
        strFilename = "";
        // Unlike the spreadsheet export, no criteria text is passed, only the heading and the
        // cached rows.
        strFilename = expTxt.Export_To_Text(ConfigurationSettings.AppSettings["CompName"], heading, "", "", "", (DataSet)Session["ds"], true, true);
        Response.Write(strFilename);
        // Ends the response right after the text so that no page markup is added to the download.
        Response.End();
        Export.Attributes.Add("onclick", "self.close()");
    }
}
