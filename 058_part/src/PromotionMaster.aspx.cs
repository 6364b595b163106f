/*
 * Lists item links with their promotion date ranges, filtered by distributor and item code, and
 * lets the user page through the results and export them to Excel. On first load, Page_Load sets
 * labels from configured names and fills the distributor list with distributors in the areas
 * mapped to the logged-in user. btSearch_Click runs the query and keeps the resulting DataSet in
 * Session["PromotionData"]. The three navigator handlers and btnExcel_Click read that session copy
 * instead of querying again, so they depend on a successful search having run first. Reset and a
 * failed search clear that copy.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

public partial class PromotionMaster : System.Web.UI.Page
{
    /// <summary>
    /// A new page instance is built for each request, so these fields hold values only within one
    /// request; anything needed across postbacks goes to the session.
    /// </summary>
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string query = string.Empty;
    string AreaId = string.Empty;
    string UserId = string.Empty;
    DataSet ds = new DataSet();
    int Colno;
    string ItemRCMName = string.Empty;

    #region Page Load
    protected void Page_Load(object sender, EventArgs e)
    {
        // Both session keys are overwritten as the load goes on, so ErrorPosition holds the last
        // step that was reached.
        Session["ErrorLocation"] = "Error in PromotionMaster.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {
            String ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
            UserId = (string)Session["UserId"];
            AreaId = (string)Session["UserAreaID"];

            // Labels, column headers and the distributor list are built only on the first request;
            // postbacks rely on view state to keep them.
            if (!this.Page.IsPostBack)
            {
                btnExcel.Enabled = false;
                ItemRCMName = genObj.getLabelName("ITEM");
                // Substring drops the last two characters of the configured label, so a label such
                // as "Item :" gives "Item Code:"; a label shorter than two characters throws here.
                lblICode.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Code:";
                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                // Columns 2, 3 and 4 are addressed by index, so they must match the column order
                // declared for dgItemLink.
                dgItemLink.Columns[2].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Name";
                dgItemLink.Columns[3].HeaderText = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Code";
                dgItemLink.Columns[4].HeaderText = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                dgCenterNav.Visible = false;

                // Selects distributors whose AREAID is among the areas whose AreaParentId contains
                // any area id mapped to the user; single quotes in the user id are doubled to keep
                // the literal intact.
                query = "select distributorid as id,distributor as contactperson from pdistributor,(select areaid as aid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (UserId ?? "").Replace("'", "''") + "') as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea where pdistributor.AREAID = usermultiarea.aid  order by distributor";
                ds = genObj.FillCombo(ConnectionString, "DistributorMaster", query);

                ddlDistributor.DataSource = ds.Tables["DistributorMaster"];
                ddlDistributor.DataTextField = "ContactPerson";
                ddlDistributor.DataValueField = "Id";
                ddlDistributor.DataBind();
                Session["ErrorPosition"] = "After binding cmbDistributor";
                // The "All" entry sits at index 0, so SelectedIndex 0 means no distributor filter
                // in the search, and the export compares the selected text with this same string.
                ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                ds.Dispose();

                navigatorSetting(false);
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged here; any other exception leaves the handler.
            exp.WriteToLog("PromotionMaster.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }
    #endregion

    #region Normal Events
    protected void btSearch_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMsg.Text = string.Empty;
            string whereClause = string.Empty;
            // Back to the first page, because the new result may have fewer pages than the one
            // shown before.
            dgItemLink.CurrentPageIndex = 0;
            // The left join keeps every item link even when it has no promotion, with null dates.
            // Style 113 cut to 11 characters gives day, month name and year, and the spaces are
            // then replaced by hyphens.
            query = "select Link.ID,distributor,Link.distributorid,code,name,replace(convert(char(11),fromdate,113),' ','-') as fromdate,replace(convert(char(11),ToDate,113),' ','-') as ToDate from " +
                    "(select itemlink.ID,itemlink.distributorid,distributor,code,name from itemlink,pdistributor where itemlink.distributorid = pdistributor.distributorid) " +
                    "as Link left join PromotionMaster on Link.code = PromotionMaster.DistProductCode and Link.distributorid = PromotionMaster.distributorid ";
            if (ddlDistributor.SelectedIndex > 0 || txtCode.Text.Trim() != string.Empty)
            {
                // The first filter present opens with "where" and the second with "and"; with both
                // set, the query ends " where Link.DistributorId ='X'  and code like '%AB%' ".
                if (ddlDistributor.SelectedIndex > 0)
                    whereClause = " where Link.DistributorId ='" + ddlDistributor.SelectedValue.Replace("'", "''") + "' ";
                if (txtCode.Text.Trim() != string.Empty)
                {
                    if (whereClause == "")
                    {
                        whereClause = whereClause + " where code like '%" + txtCode.Text.Trim().Replace("'", "''") + "%' ";
                    }
                    else
                        whereClause = whereClause + " and code like '%" + txtCode.Text.Trim().Replace("'", "''") + "%' ";
                }
                if (whereClause != "")
                    query = query + whereClause;
            }
            query = query + " order by distributor,code";
            ds = genObj.FillCombo(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", query);
            dgItemLink.DataSource = ds;
            dgItemLink.DataBind();
            // The navigator and the Excel button are enabled only when the search returned rows.
            if (dgItemLink.Items.Count > 0)
            {
                navigatorSetting(true);
                btnExcel.Enabled = true;
            }
            else
                navigatorSetting(false);
            // This session copy feeds paging and export, so they show exactly what this search
            // returned.
            Session["PromotionData"] = ds;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PromotionMaster.aspx.cs:In btSearch_Click ", ex.ToString());
            // Cleared on failure so paging and export cannot reuse an older result.
            Session["PromotionData"] = null;
            lblErrorMsg.Text = "Error while fetching data.";
        }
    }
    protected void btReset_Click(object sender, EventArgs e)
    {
        Session["PromotionData"] = null;
        ddlDistributor.SelectedIndex = 0;
        txtCode.Text = string.Empty;
        dgItemLink.DataSource = null;
        dgItemLink.DataBind();
        btnExcel.Enabled = false;
        navigatorSetting(false);
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            // The file name joins the user name, the page name and the current time; "hh" is the
            // 12-hour clock.
            string FileName = (string)Session["UserName"] + "_PromotionMaster_" + Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            string header = string.Empty;
            // The header lists each active filter followed by ", ", for example the distributor
            // label and name, then the code label and the typed code.
            if (ddlDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
                header = lblDistributor.Text + " " + ddlDistributor.SelectedItem.ToString() + ", ";
            if (txtCode.Text.Trim() != string.Empty)
                header = header + lblICode.Text + " " + txtCode.Text.Trim() + ", ";
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";
            // The string returned by Export_Master_Excel is written as the response body under the
            // attachment headers above; Response.End stops any further page output.
            string XlsPath = exp.Export_Master_Excel((string)Session["CompName"], "Promotion Master", "", "", header, (DataSet)Session["PromotionData"], true, true);
            Response.Write(XlsPath);
            Response.End();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PromotionMaster.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }
    #endregion

    #region Navigator
    /// <summary>
    /// Shows or hides all three navigator controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // CommandArgument must be a boxed int page index. The grid is rebound from the session
        // copy, so a null session entry throws when Tables is read.
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PromotionData"];
        Colno = ds.Tables[0].Columns.Count;
        // Stores the column count of the first result table under "ColNo".
        Session["ColNo"] = Colno;
        dgItemLink.DataSource = ds;
        dgItemLink.DataBind();
    }
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PromotionData"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgItemLink.DataSource = ds;
        dgItemLink.DataBind();
    }
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PromotionData"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgItemLink.DataSource = ds;
        dgItemLink.DataBind();
    }
    #endregion

    #region DropDown's Events
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only the grid is cleared; the session copy and the Excel button stay as the last search
        // left them.
        dgItemLink.DataSource = null;
        dgItemLink.DataBind();
    }
    #endregion
}
