/*
 * Lists each distributor's item links together with any promotion date range, filtered by
 * distributor and item code. On first load it fills a distributor dropdown limited to the user's
 * areas, with an "All" entry at index 0. Search builds the query, binds the paged grid and keeps
 * the dataset in session, where the three navigation handlers and the Excel export read it. Reset
 * and a distributor change clear the grid.
 */
using System;
using System.Web.UI;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web.UI.WebControls;
using Smile.net;

public partial class PromotionMaster : System.Web.UI.Page
{
    #region "Class variables and Variables initialization here"

    private Export exp = new Export();
    private GenClass genObj = new GenClass();
    private String query = String.Empty;
    /// <summary>
    /// Read from session state on every request; AreaId is not read again within this class.
    /// </summary>
    private String AreaId = String.Empty;
    private String UserId = String.Empty;
    private string ItemRCMName = string.Empty;
    private DataSet ds = new DataSet();

    /// <summary>
    /// Column count of the session dataset, stored in session state by each navigation handler.
    /// </summary>
    private int Colno;
    #endregion
    #region "Page Load event is called here"

    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Breadcrumbs in session state that record where the request was if an error occurs.
        Session["ErrorLocation"] = "Error in PromotionMaster.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {
            String connectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            UserId = (String)Session["UserId"];
            AreaId = (String)Session["UserAreaID"];
            // Labels, headers and the distributor list are set only once and are kept in view
            // state afterwards.
            if (!Page.IsPostBack)
            {

                #region "Setting labels"
                // Excel stays disabled until a search returns rows.
                btnExcel.Enabled = false;
                ItemRCMName = genObj.getLabelName("ITEM");
                // Drops the last two characters of the item label before appending " Code:".
                lblICode.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Code:";

                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");

                #endregion

                #region "Setting Filter Criteria"
                // The header texts depend on the grid columns at indexes 2 to 4 being distributor
                // name, item code and item name.
                dgItemLink.Columns[2].HeaderText = lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2) + " Name";
                dgItemLink.Columns[3].HeaderText = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Code";
                dgItemLink.Columns[4].HeaderText = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                dgCenterNav.Visible = false;
                // Selects distributors whose area has an AreaParentId containing any area id
                // mapped to the user, using a LIKE match on '%' + id + '%'.
                query = "select distributorid as id,distributor as contactperson from pdistributor,(select areaid as aid from AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + (UserId ?? "").Replace("'", "''") + "') as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea where pdistributor.AREAID = usermultiarea.aid  order by distributor";
                ds = genObj.FillCombo(connectionString, "DistributorMaster", query);
                ddlDistributor.DataSource = ds.Tables["DistributorMaster"];
                ddlDistributor.DataTextField = "ContactPerson";
                ddlDistributor.DataValueField = "Id";
                ddlDistributor.DataBind();
                Session["ErrorPosition"] = "After binding cmbDistributor";
                // The "All" entry at index 0 is why the search tests SelectedIndex > 0 to detect a
                // specific distributor.
                ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                // DataBind has already copied the rows into dropdown items, so the dataset is not
                // needed afterwards.
                ds.Dispose();
                navigatorSetting(false);
                #endregion

            }

        }

        catch (OdbcException Ex)
        {
            exp.WriteToLog("PromotionMaster.aspx.cs:In Page_Load() Function", Ex.ToString());
        }
    }
    #endregion

    #region "Button event is called here"

    protected void btSearch_Click(object sender, System.EventArgs e)
    {

        try
        {
            lblErrorMsg.Text = string.Empty;
            string strFilter = string.Empty;
            // A new search starts on the first page; otherwise a page index from the last result
            // could exceed the new result's pages.
            dgItemLink.CurrentPageIndex = 0;
            // The left join keeps item links with no promotion, whose dates come back null; style
            // 113 cut to 11 characters with spaces replaced gives a day-monthname-year text.
            query = "select Link.ID,distributor,Link.distributorid,code,name,replace(convert(char(11),fromdate,113),' ','-') as fromdate,replace(convert(char(11),ToDate,113),' ','-') as ToDate from " +
                    "(select itemlink.ID,itemlink.distributorid,distributor,code,name from itemlink,pdistributor where itemlink.distributorid = pdistributor.distributorid) as Link " +
                    "left join PromotionMaster on Link.code = PromotionMaster.DistProductCode " +
                    "and Link.distributorid = PromotionMaster.distributorid ";
            if (ddlDistributor.SelectedIndex > 0 || txtCode.Text.Trim() != string.Empty)
            {

                if (ddlDistributor.SelectedIndex > 0)
                {
                    strFilter = " where Link.DistributorId ='" + ddlDistributor.SelectedValue.Replace("'", "''") + "' ";
                }
                if (txtCode.Text.Trim() != string.Empty)
                {
                    // The first condition opens with "where" and any later one is joined with
                    // "and", so both filters together narrow the result.
                    if (strFilter == "")
                    {
                        strFilter = strFilter + " where code like '%" + txtCode.Text.Trim().Replace("'", "''") + "%' ";
                    }
                    else
                    {
                        strFilter = strFilter + " and code like '%" + txtCode.Text.Trim().Replace("'", "''") + "%' ";
                    }
                }
                if (strFilter != "")
                {
                    query = query + strFilter;
                }
            }

            query = query + " order by distributor,code";
            ds = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "DistributorMaster", query);
            dgItemLink.DataSource = ds;
            dgItemLink.DataBind();
            // Items counts only the rows on the current page, which is at least one whenever the
            // search found anything.
            if (dgItemLink.Items.Count > 0)
            {
                navigatorSetting(true);
                btnExcel.Enabled = true;
            }
            else
            {
                navigatorSetting(false);
            }
            // Saved for the navigation handlers and the Excel export, which rebind or export
            // without querying again.
            Session["PromotionData"] = ds;


        }
        catch (Exception ex)
        {
            exp.WriteToLog("PromotionMaster.aspx.cs:In btSearch_Click ", ex.ToString());
            // Cleared on failure so paging and export do not show an earlier result.
            Session["PromotionData"] = null;
            lblErrorMsg.Text = "Error while fetching data.";
        }
    }
    protected void btReset_Click(object sender, System.EventArgs e)
    {
        Session["PromotionData"] = null;
        ddlDistributor.SelectedIndex = 0;
        txtCode.Text = string.Empty;
        dgItemLink.DataSource = null;
        dgItemLink.DataBind();
        btnExcel.Enabled = false;
        navigatorSetting(false);
    }
    /// <summary>
    /// Exports the dataset kept by the last search, not a new query, with the active filters listed
    /// as the criteria text.
    /// </summary>
    protected void btnExcel_Click(object sender, System.EventArgs e)
    {
        try
        {
            string filename = (String)Session["UserName"] + "_PromotionMaster_" + Convert.ToString(System.DateTime.Parse(System.DateTime.Now.ToString())
                                  .ToString("yyyyMMMddhhmmss")) + ".xls";
            string strCriteria = string.Empty;
            // Compares against the "All" entry text to tell whether a specific distributor is
            // selected.
            if (ddlDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2))
            {
                strCriteria = lblDistributor.Text + " " + ddlDistributor.SelectedItem.ToString() + ", ";
            }
            if (txtCode.Text.Trim() != string.Empty)
            {
                strCriteria = strCriteria + lblICode.Text + " " + txtCode.Text.Trim() + ", ";
            }
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + filename);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";

            string sResult = exp.Export_Master_Excel((String)Session["CompName"], "Promotion Master", "", "", strCriteria, (DataSet)Session["PromotionData"], true, true);

            Response.Write(sResult);
            Response.End();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("PromotionMaster.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }
    #endregion

    #region"Private ccodes is used here"

    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion
    #region "Navigation event is called here"

    /// <summary>
    /// CommandArgument is unboxed as an int page index; the grid is rebound from the session
    /// dataset, and if none is stored reading Tables throws.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PromotionData"];

        Colno = ds.Tables[0].Columns.Count;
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

    #region "Dropdown event is called here"

    /// <summary>
    /// Clears the grid so results for the previous distributor are not shown until the next search.
    /// </summary>
    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        dgItemLink.DataSource = null;
        dgItemLink.DataBind();
    }

    #endregion
}
