/*
 * Lists each active product against each active distributor together with any matching promotion
 * dates, filtered by a chosen distributor and set of products. The user can page through the grid
 * or download it as an Excel file. Page_Load fills the distributor list, limited to the areas
 * mapped to the session user, and fills the product list. btSearch_Click builds the query, runs it
 * through the local FillCombo and keeps the result in Session["PromotionData"]. The paging
 * handlers and btnExcel_Click read that session copy instead of querying again, so a search must
 * run before they have data, and btReset_Click clears it.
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

public partial class ProductPromotionMaster : System.Web.UI.Page
{
    Export exp = new Export();
    GenClass genObj = new GenClass();
    string query = string.Empty;
    /// <summary>
    /// Column count of the cached result table, written to Session["ColNo"] on each page change.
    /// </summary>
    private int Colno;
    string AreaId = string.Empty, UserId = string.Empty;
    string ItemRCMName = string.Empty;
    /// <summary>
    /// Holds the latest query result for the current request only; it is not kept between
    /// postbacks, which is why the paging handlers reload it from session.
    /// </summary>
    DataSet ds = new DataSet();

    protected void Page_Load(object sender, EventArgs e)
    {
        // Breadcrumbs in session that name where the page was when something failed; FillCombo
        // overwrites them with its own positions.
        Session["ErrorLocation"] = "Error in ProductPromotionMaster.aspx.cs:In Page_Load()";
        Session["ErrorPosition"] = "Before defining the connectionstring";
        try
        {
            String ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            UserId = (string)Session["UserId"];
            AreaId = (string)Session["UserAreaID"];

            // Lists and labels are filled only on the first request; on postback view state keeps
            // them, and rebinding would lose the user's selections.
            if (!Page.IsPostBack)
            {
                btnExcel.Enabled = false;
                ItemRCMName = genObj.getLabelName("Product");
                // Drops the last two characters of the configured product label before adding its
                // own suffix; the grid headers below use the same trimming, so a label shorter
                // than two characters throws here.
                lblICode.Text = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name:";

                lblDistributor.Text = genObj.getLabelName("DISTRIBUTOR");
                dgItemLink.Columns[2].HeaderText = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Code";
                dgItemLink.Columns[3].HeaderText = ItemRCMName.Substring(0, ItemRCMName.Length - 2) + " Name";
                dgCenterNav.Visible = false;

                // Selects distributors in any area whose AreaParentId string contains one of the
                // user's mapped area ids (a LIKE substring match), so the user sees distributors
                // in the areas listed under each assigned area.
                query = "select distributorid as id,distributor as contactperson from pdistributor,(select areaid as aid from AreaParentList," +
                        "(select userareaid from UserAreaMapping where UserId = ?) as a where AreaParentId like  '%' + a.UserAreaId + '%') as usermultiarea " +
                        "where pdistributor.AREAID = usermultiarea.aid  order by distributor";
                OdbcCommand cmd = new OdbcCommand(query);
                cmd.Connection = new OdbcConnection(ConnectionString);
                // The user id is bound to the single ? placeholder; ODBC parameters are matched by
                // position, not by name.
                cmd.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = UserId;
                ds = FillCombo(ConnectionString, "DistributorMaster", cmd);
                ddlDistributor.DataSource = ds.Tables["DistributorMaster"];
                ddlDistributor.DataTextField = "ContactPerson";
                ddlDistributor.DataValueField = "Id";
                ddlDistributor.DataBind();
                Session["ErrorPosition"] = "After binding cmbDistributor";
                // The "All ..." entry at index 0 means SelectedIndex 0 applies no filter;
                // btSearch_Click relies on SelectedIndex > 0, and btnExcel_Click rebuilds this
                // exact text to detect it.
                ddlDistributor.Items.Insert(0, "All " + lblDistributor.Text.Substring(0, lblDistributor.Text.Length - 2));
                ds.Dispose();

                // Products come from GenClass.FillCombo with a plain SQL string, while the
                // distributor list goes through this page's own FillCombo with a parameterised
                // command.
                cboProduct.DataSource = genObj.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", "select ItemId,Item from dbo.PItem where IsActive=1 order by Item");
                cboProduct.DataTextField = "Item";
                cboProduct.DataValueField = "ItemId";
                cboProduct.DataBind();
                navigatorSetting(false);
            }
        }
        catch (OdbcException ex)
        {
            // Only ODBC errors are logged here; any other exception leaves the handler.
            exp.WriteToLog("ProductPromotionMaster.aspx.cs:In Page_Load() Function", ex.ToString());
        }
    }
    /// <summary>
    /// Builds a comma-separated list of the selected product ids with leading zeros removed. For
    /// example, selected values 000042 and 000107 give "42,107". With nothing selected it returns
    /// an empty string.
    /// </summary>
    protected string GetProductDropDownValues()
    {
        string values = string.Empty;
        string itemID = string.Empty;
        string deletedItems = string.Empty;
        foreach (ListItem li in cboProduct.Items)
        {
            int den = 0;
            if (li.Selected)
            {
                values = li.Value.ToString();
                char[] tempVar = new char[values.Length];
                tempVar = values.ToCharArray();

                // Counts the leading '0' characters and cuts them off at the first non-zero one.
                foreach (char a in tempVar)
                {
                    if (a == '0')
                    {
                        den = den + 1;
                    }
                    else
                    {
                        itemID = values.Substring(den);
                        break;
                    }

                }
                deletedItems = deletedItems + itemID + ",";
            }
        }
        // Removes the trailing comma left by the loop.
        if (deletedItems != "")
        {
            deletedItems = deletedItems.Substring(0, deletedItems.Length - 1);
        }
        return deletedItems;
    }
    protected void btSearch_Click(object sender, EventArgs e)
    {
        try
        {
            lblErrorMsg.Text = string.Empty;

            String ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
            
            string query2 = string.Empty;
            // Starting at page 0 keeps a new, possibly shorter result from being shown at a page
            // index it no longer has.
            dgItemLink.CurrentPageIndex = 0;
            // Pairs every active product with every active distributor, skipping items named
            // NEWPRODUCT_..., and left-joins PromotionMaster rows with IsDistributorPromotion = 0,
            // so pairs without a promotion still appear with empty dates. Style 113 cut to 11
            // characters, with spaces replaced, gives day, month and year joined by hyphens.
            query = " select distributor,MasterData.DistributorId,MasterData.ItemId as Code,MasterData.Item as Name,replace(convert(char(11),fromdate,113),' ','-') as fromdate,replace(convert(char(11), ToDate, 113), ' ', '-') as ToDate from(select pdistributor.distributorid, " +
                "distributor, Pitem.ItemId, Pitem.Item from Pitem, pdistributor where pitem.IsActive = 1 and PDistributor.IsActive = 1 and Pitem.Item not like 'NEWPRODUCT_%') as MasterData " +
                "left join PromotionMaster on MasterData.ItemId = PromotionMaster.DistProductCode and MasterData.distributorid = PromotionMaster.distributorid and IsDistributorPromotion = 0  ";

            string strCondition2 = GetProductDropDownValues();

            // The id list goes into the SQL text directly, so any character other than a digit or
            // comma aborts the search through the catch below.
            foreach (char ch in strCondition2)
            {
                if (!char.IsDigit(ch) && ch != ',')
                {
                    throw new ArgumentException("Invalid product selection.");
                }
            }

            // The first condition added starts with where and any later one with and; with no
            // distributor and no products selected, the query is unfiltered.
            if (ddlDistributor.SelectedIndex > 0 || strCondition2 != string.Empty)
            {
                if (ddlDistributor.SelectedIndex > 0)
                {
                    query2 = " where MasterData.DistributorId = ?";
                }
                if (strCondition2.Trim() != string.Empty)
                {
                    if (query2 == "")
                    {
                        query2 = query2 + " where MasterData.ItemId in( " + strCondition2 + ") ";
                    }
                    else
                    {
                        query2 = query2 + " and MasterData.ItemId in( " + strCondition2 + ") ";
                    }
                }
                if (query2 != "")
                {
                    query = query + query2;
                }
            }


            query = query + " order by MasterData.distributor";

            OdbcCommand cmd = new OdbcCommand(query);
            cmd.Connection = new OdbcConnection(ConnectionString);
            // Bound to the ? placeholder, which is present only when a distributor is selected.
            cmd.Parameters.Add(new OdbcParameter("Pdistributor.DistributorId", OdbcType.VarChar)).Value = ddlDistributor.SelectedValue;
            ds = FillCombo(ConnectionString, "DistributorMaster", cmd);
            dgItemLink.DataSource = ds;
            dgItemLink.DataBind();

            // Navigation and export are turned on only when the grid has rows.
            if (dgItemLink.Items.Count > 0)
            {
                navigatorSetting(true);
                btnExcel.Enabled = true;
            }
            else
            {
                navigatorSetting(false);
            }
            // Cached for paging and export, which rebind from this copy rather than querying
            // again.
            Session["PromotionData"] = ds;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ProductPromotionMaster.aspx.cs:In btSearch_Click ", ex.ToString());
            // Clearing the cache keeps export and paging from using the result of an earlier
            // search.
            Session["PromotionData"] = null;
            lblErrorMsg.Text = "Error while fetching data.";
        }
    }
    /// <summary>
    /// Returns the page to its starting state: both lists at index 0, an empty grid, and export and
    /// navigation turned off.
    /// </summary>
    protected void btReset_Click(object sender, EventArgs e)
    {
        Session["PromotionData"] = null;
        ddlDistributor.SelectedIndex = 0;
        cboProduct.SelectedIndex = 0;
        dgItemLink.DataSource = null;
        dgItemLink.DataBind();
        btnExcel.Enabled = false;
        navigatorSetting(false);
    }
    protected void btnExcel_Click(object sender, EventArgs e)
    {
        try
        {
            string InputValues = GetProductDropDownValues();

            // The file name combines the session user name with the current time formatted as
            // yyyyMMMddhhmmss, where hh is the 12-hour clock.
            string FileName = (string)Session["UserName"] + "_PromotionMaster_" + Convert.ToString(DateTime.Parse(System.DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";

            String strDetails = string.Empty;
            // A distributor line is written only for a specific distributor, recognised by
            // comparing with the "All ..." text inserted in Page_Load; the product ids listed are
            // the zero-stripped ones.
            if (ddlDistributor.SelectedItem.Text != "All " + lblDistributor.Text.Substring(0,lblDistributor.Text.Length - 2))
            {
                strDetails = lblDistributor.Text + " " + ddlDistributor.SelectedItem.ToString() + ", ";
            } 
            if (InputValues.Trim() != string.Empty)
            {
                strDetails = strDetails + lblICode.Text + " " + InputValues.Trim() + ", ";
            }

            // Buffered output is cleared so the response carries only the spreadsheet markup from
            // Export_Master_Excel, sent as an attachment.
            Response.Clear();
            Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
            Response.Charset = "";
            Response.ContentType = "application/ms-excel";
            // Exports the dataset cached by the last search.
            String strExcelData = exp.Export_Master_Excel((string)Session["CompName"], "Promotion Master", "", "", strDetails, (DataSet)Session["PromotionData"], true, true);
            Response.Write(strExcelData);
            // Response.End stops the page here so no page markup is appended to the file.
            Response.End();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("ProductPromotionMaster.aspx.cs:In btnExcel_Click ", ex.ToString());
            lblErrorMsg.Text = "Error while Exporting data.";
        }
    }

    #region Navigation Controller

    /// <summary>
    /// Shows or hides the three grid navigation controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Each navigation handler takes the target page from the command argument and rebinds the
        // cached search result. A null session copy, as after a reset or a failed search, makes
        // ds.Tables throw.
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PromotionData"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgItemLink.DataSource = ds;
        dgItemLink.DataBind();
    }

    protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        // Same steps as dgLeftNav_Command; the three handlers differ only in which control raises
        // them.
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PromotionData"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgItemLink.DataSource = ds;
        dgItemLink.DataBind();
    }

    protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        dgItemLink.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["PromotionData"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgItemLink.DataSource = ds;
        dgItemLink.DataBind();
    }

    #endregion

    protected void ddlDistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Empties the grid when the distributor changes so rows from the previous filter are not
        // shown; the session cache is left as it was.
        dgItemLink.DataSource = null;
        dgItemLink.DataBind();
    }

    #region Application Specific Functions
    /// <summary>
    /// Fills a DataSet from an already built OdbcCommand, into a table named tableName or, when
    /// tableName is empty, into the default table. On an OdbcException it logs the error and
    /// returns the empty or partly filled DataSet; other exceptions propagate to the caller.
    /// </summary>
    public DataSet FillCombo(string connectionString, string tableName, OdbcCommand odbcCommand)
    {

        DataSet dataSet = new DataSet();
        OdbcConnection con = new OdbcConnection(connectionString);

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            con.Open();
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            // The adapter runs the command on the command's own connection, which Fill opens and
            // closes itself when it is closed.
            OdbcDataAdapter dataAdapter = new OdbcDataAdapter(odbcCommand);
            // A CommandTimeout of 0 lets the query run with no time limit.
            dataAdapter.SelectCommand.CommandTimeout = 0;

            if (tableName == "")
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                dataAdapter.Fill(dataSet);
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                dataAdapter.Fill(dataSet, tableName);
            }
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
            con.Close();
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("GenClass Class, FillCombo Function", ex.ToString());
        }
        finally
        {
            // Closes con if an exception left it open.
            if (con.State == ConnectionState.Open)
                con.Close();
        }
        return dataSet;

    }
    #endregion
}
