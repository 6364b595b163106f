/*
 * Lets a user view and edit one distributor's manual sales rows for one month. Page_Load fills the
 * distributor list from areas whose AreaParentId contains the user's area id. Choosing a
 * distributor loads its settings and month/year choices, and the radio list picks a filter by
 * party, brand or item. The radio-list handler sets the static grdParty, grdBrand and grdItem
 * flags; RetrieveData, BindData, the insert and update handlers and getHideColumnsTrue all read
 * them to choose which customer or item id to filter on or store. Go loads MANUALSALESENTRY rows
 * dated on the last day of the chosen month into gdv, and the grid footer, edit and delete actions
 * write to MANUALSALESENTRY and SALES, each followed by an areaObj.AddToAuditLog call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Data.Odbc;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

/// <summary>
/// ASP.NET assigns each protected control field below from the markup control with the same ID, so
/// a field name has to keep matching its control's ID or the field stays null.
/// </summary>
public class OnlineEntry_old : System.Web.UI.Page
{
    protected HtmlHead Head1;
    protected ScriptManager Scriptmanager1;
    protected Label lblDist;
    protected DropDownList ddlDist;
    protected RadioButtonList rbCriteria;
    protected Label lblDt;
    protected DropDownList ddlMonth;
    protected DropDownList ddlYear;
    protected Panel monthPanel;
    protected DropDownList ddlFill;
    protected Panel allPanel;
    /// <summary>
    /// Customer search box. When it is not empty, the party filter and the insert and update
    /// handlers take its last 15 characters as the customer id.
    /// </summary>
    protected TextBox txtCustHistory;
    protected AjaxControlToolkit.AutoCompleteExtender AutoCompleteExtender3;
    /// <summary>
    /// Declared for the markup control of the same ID; no code in this class reads or writes it.
    /// </summary>
    protected HiddenField HiddenId;
    protected AjaxControlToolkit.TextBoxWatermarkExtender TextBoxWatermarkExtender1;
    protected HtmlGenericControl AutoComplete;
    protected Panel custPanel;
    protected Button btnGo;
    protected Button btnClear;
    /// <summary>
    /// Runs the stored procedure in btnProcessData_Click, separate from the grid workflow.
    /// </summary>
    protected Button btnProcessData;
    /// <summary>
    /// errLbl carries messages from the Go and process buttons; errLabel carries messages from grid
    /// insert and update. Page_Load clears both on every request, so a message lasts only for the
    /// request that set it.
    /// </summary>
    protected Label errLbl;
    protected Label errLabel;
    /// <summary>
    /// gdv's DataKeys hold the MANUALSALESENTRY ID of each row, and its footer row hosts the insert
    /// controls (cmbItemId, quantity, customer and price boxes) that several methods find by ID.
    /// </summary>
    protected GridView gdv;
    protected UpdatePanel UpdatePanel1;
    protected HtmlGenericControl dvGrid;
    protected HtmlGenericControl Div1;
    protected HtmlForm Form1;

    /// <summary>
    /// Helper objects created anew for each request. dmGen.FillCombo supplies the data sources
    /// bound to drop-down lists, link.GetAreaId resolves areaId, and areaObj.AddToAuditLog is
    /// called after each data change with a descriptive string.
    /// </summary>
    GenClass dmGen = new GenClass();
    Linking link = new Linking();
    SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    AreaTree areaObj = new AreaTree();

    /// <summary>
    /// ODBC connection opened in ddlDist_SelectedIndexChanged to read the distributor's Period
    /// setting.
    /// </summary>
    OdbcConnection conn;
    /// <summary>
    /// Query is a scratch string that almost every method overwrites before running a statement, so
    /// its value never carries over between methods. strAreaId starts as the session's UserAreaID
    /// and is replaced by the selected distributor's AREAID when the distributor changes.
    /// </summary>
    string Query, division, areaId, userId, strAreaId, strAreaId1;
    /// <summary>
    /// Period value read for the selected distributor. It starts at 0 on every request, so a null
    /// or DBNull result leaves it at 0 and hides the month panel.
    /// </summary>
    int cntPeriod;
    /// <summary>
    /// Next MANUALSALESENTRY Id, computed in gdv_RowCommand as MAX(Id) + 1.
    /// </summary>
    int maxId;
    /// <summary>
    /// Set by CheckValidRBCriteria to 0 or 1 on every request; they decide which radio options are
    /// enabled.
    /// </summary>
    int chkParty, chkBrand, chkItem;
    /// <summary>
    /// Being static, these flags are shared by every instance of the page in the process and keep
    /// their values between requests. The radio-list handler sets them, and at most one of them is
    /// 1 after it runs.
    /// </summary>
    static int grdParty, grdBrand, grdItem;
    /// <summary>
    /// Static count of the distributor's BRAND setting rows, set when the distributor changes and
    /// tested in gdv_RowDataBound.
    /// </summary>
    static int itemBrand;
    /// <summary>
    /// Raw row counts from DistributorFileTypeSettings used by getHideColumnsTrue to show or hide
    /// grid columns. They are tested only against 0, except brand, which LoadSales, BindData and
    /// OnPaging compare with exactly 1.
    /// </summary>
    int party, item, sQty, sQtyC, fQty, price, brand, chalanNo, chalanDt;
    /// <summary>
    /// Last count returned by checkDuplicateEntry.
    /// </summary>
    int returnValue;

    /// <summary>
    /// Runs on every request, before any control event handler. The criteria enabling at its end
    /// therefore reflects the distributor value as posted, before ddlDist_SelectedIndexChanged runs
    /// for that postback.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        string ConString = ConfigurationSettings.AppSettings["ConnectionString"];
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        // Session values are read on every request. division drives the ITEMTYPEID filter in the
        // item lists, and an empty division drops that filter.
        division = (string)Session["SelDevision"];
        userId = (string)Session["UserId"];
        strAreaId = (string)Session["UserAreaID"];
        strAreaId1 = (string)Session["UserAreaID"];
        // areaId scopes the distributor list through a substring match on AreaParentId.
        areaId = link.GetAreaId(ConString, userId);

        // Clearing both labels here means a message shows only on the request that produced it.
        errLabel.Text = "";
        errLbl.Text = "";
        // Only the first GET builds the distributor list. Postbacks keep the list and its
        // selection through view state.
        if (!Page.IsPostBack)
        {
            allPanel.Visible = false;
            custPanel.Visible = false;
            monthPanel.Visible = false;
            rbCriteria.Visible = false;

            Query = "";
            // A distributor is listed only if it has a DistributorFileTypeSettings row with
            // ModuleType 1 and its AREAID belongs to an area whose AreaParentId contains areaId
            // anywhere in the text, because of the leading and trailing % in the LIKE pattern.
            Query = "select Pdistributor.DistributorId as DistributorId,Distributor from DistributorFileTypeSettings join Pdistributor on ModuleType = 1 and PDistributor.DistributorId = DistributorFileTypeSettings.DistributorId and PDistributor.AREAID in(SELECT AreaId FROM AreaParentList where AreaParentId like ('%" + areaId + "%')) order by Distributor";
            ddlDist.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlDist.DataTextField = "Distributor";
            ddlDist.DataValueField = "DistributorId";
            ddlDist.DataBind();
            // The placeholder inserted as a plain string has value equal to its text, so
            // btnGo_Click detects "no distributor chosen" by comparing the item text with "Select
            // Distributor".
            ddlDist.Items.Insert(0, "Select Distributor");

            rbCriteria.Visible = true;
        }
        // On the first request ddlDist.SelectedValue is the placeholder text, so the settings
        // lookups run against that text rather than a real id.
        CheckValidRBCriteria();
        // Radio item 0 is the party filter, item 1 the brand filter and item 2 the item filter;
        // each is enabled only when the matching flag from CheckValidRBCriteria is 1.
        if (chkParty == 0)
        {
            rbCriteria.Items[0].Enabled = false;
        }
        else
        {
            rbCriteria.Items[0].Enabled = true;
        }

        if (chkBrand == 0)
        {
            rbCriteria.Items[1].Enabled = false;
        }
        else
        {
            rbCriteria.Items[1].Enabled = true;
        }

        if (chkItem == 0)
        {
            rbCriteria.Items[2].Enabled = false;
        }
        else
        {
            rbCriteria.Items[2].Enabled = true;
        }
    }

    /// <summary>
    /// Runs three COUNT queries against DistributorFileTypeSettings for the selected distributor
    /// with ModuleType 1. They check the Party, Item and BRAND columns for 'true', each on its own
    /// connection, and store the results in chkParty, chkItem and chkBrand.
    /// </summary>
    private void CheckValidRBCriteria()
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and Party = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                chkParty = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        // Normalizes the count to a flag: any positive count becomes 1. For example, 3 matching
        // rows give chkParty = 1, and no rows keep it at 0.
        if (chkParty == 0)
        {
            chkParty = 0;
        }
        else
        {
            chkParty = 1;
        }

        Query = "";
        // Same lookup for the Item column; the result drives radio item 2.
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and Item = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                chkItem = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        if (chkItem == 0)
        {
            chkItem = 0;
        }
        else
        {
            chkItem = 1;
        }

        Query = "";
        // Same lookup for the BRAND column; the result drives radio item 1.
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and BRAND = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                chkBrand = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        if (chkBrand == 0)
        {
            chkBrand = 0;
        }
        else
        {
            chkBrand = 1;
        }
    }

    /// <summary>
    /// Runs when the distributor changes. It decides whether month and year pickers appear,
    /// refreshes itemBrand and the distributor's area id, and resets every filter choice and the
    /// grid, so nothing from the previous distributor carries over.
    /// </summary>
    protected void ddlDist_SelectedIndexChanged(object sender, EventArgs e)
    {
        errLabel.Text = "";
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // ConnectionTimeout 0 tells the ODBC connection to wait without limit while opening.
        conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        conn.ConnectionTimeout = 0;
        conn.Open();

        // ODBC binds parameters by position to the ? marker, so the name given to AddWithValue is
        // not what matches it.
        OdbcCommand oDBCmd = new OdbcCommand("select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = ?", conn);
        oDBCmd.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
        object obj = oDBCmd.ExecuteScalar();
        // Only a non-null, non-DBNull Period is parsed; otherwise cntPeriod keeps its default 0.
        // int.Parse throws if the stored value is not integer text.
        if (obj != null && !(obj is DBNull))
        {
            cntPeriod = int.Parse(oDBCmd.ExecuteScalar().ToString());
        }

        string FYear;
        // Only a Period value of 7 shows and fills the month and year pickers; any other value
        // hides monthPanel and leaves those lists as they were.
        if (cntPeriod == 7)
        {
            monthPanel.Visible = true;

            Query = "";
            // Month numbers and names come from the distinct PDate rows. The list text is the
            // month name, which RetrieveData and the other handlers later parse as part of a date
            // string.
            Query = "select distinct [Month], MonthName from PDate order by [MONTH]";
            ddlMonth.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlMonth.DataTextField = "MonthName";
            ddlMonth.DataValueField = "Month";
            ddlMonth.DataBind();
            ddlMonth.Items.Insert(0, "Select Month");
            // Preselects the current month by its number as unpadded text, so the Month values in
            // PDate have to match that form. Setting SelectedValue to a value the list lacks
            // throws ArgumentOutOfRangeException.
            ddlMonth.SelectedValue = DateTime.Now.Month.ToString();

            FYear = "";
            Query = "";
            // Finds the FYear that PDate assigns to the current month and year; the year list
            // below is then limited to years in that FYear.
            Query = "select distinct FYear from pdate where MONTH = '" + DateTime.Now.Month + "' and YEAR = '" + DateTime.Now.Year + "'";
            using (SqlConnection CN = new SqlConnection(SQLConString))
            {
                if (CN.State == ConnectionState.Closed)
                    CN.Open();
                using (SqlCommand CMD = new SqlCommand(Query, CN))
                {
                    CMD.CommandType = CommandType.Text;
                    object obj1 = CMD.ExecuteScalar();
                    // When no PDate row matches, ExecuteScalar returns null rather than DBNull,
                    // and Convert.ToString(null) yields an empty string. FYear then stays empty
                    // and the year query matches FYEAR = ''.
                    if (obj1 != DBNull.Value)
                    {
                        FYear = Convert.ToString(CMD.ExecuteScalar());
                    }
                }
            }

            Query = "";
            // Every YEAR listed under the current FYear is offered, so a fiscal year that spans
            // two calendar years offers both.
            Query = "select distinct YEAR from PDate where FYEAR = '" + FYear + "'";
            ddlYear.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlYear.DataTextField = "YEAR";
            ddlYear.DataValueField = "YEAR";
            ddlYear.DataBind();
            ddlYear.Items.Insert(0, "Select YEAR");
            // Defaults the year to the current one; the same ArgumentOutOfRangeException rule
            // applies if it is missing from the list.
            ddlYear.SelectedValue = DateTime.Now.Year.ToString();
        }
        else
        {
            monthPanel.Visible = false;
        }

        Query = "";
        // Stores the raw BRAND settings count in the static itemBrand, which gdv_RowDataBound
        // tests against 1.
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and BRAND = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                itemBrand = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }

        Query = "";
        // The selected distributor's AREAID is kept in Session["strAreaId"]. Every item list on
        // this page reads it from there for its AreaItemRelevance filter, so it has to be set
        // before the brand or item criterion is used. No row gives an empty string.
        Query = "select distinct AREAID from dbo.PDistributor where DistributorId = @DistributorId";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                strAreaId = Convert.ToString(CMD.ExecuteScalar());
                Session["strAreaId"] = strAreaId;
            }
            CN.Close();
        }


        // Resets the criteria, search text, filter list and static flags, so the next Go starts
        // with no party, brand or item filter until the user picks one again.
        allPanel.Visible = false;
        custPanel.Visible = false;
        rbCriteria.Items[0].Selected = false;
        rbCriteria.Items[1].Selected = false;
        rbCriteria.Items[2].Selected = false;
        txtCustHistory.Text = "";
        ddlFill.Items.Clear();
        grdBrand = 0;
        grdItem = 0;
        grdParty = 0;

        ClearGrid();
    }

    /// <summary>
    /// Switches the filter mode. Index 0 shows the customer search panel, while indexes 1 and 2
    /// fill ddlFill with the same item list, differing only in the placeholder text that
    /// btnGo_Click checks. Each of the three tests sets its own static flag to 1 or 0, so at most
    /// one flag is 1 afterwards.
    /// </summary>
    protected void rbCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        txtCustHistory.Text = "";
        ddlFill.Items.Clear();
        // SelectedIndex is compared as text, so "0", "1" and "2" stand for the three radio items
        // and -1 (nothing selected) matches none of them.
        if (rbCriteria.SelectedIndex.ToString() == "0")
        {
            custPanel.Visible = true;
            allPanel.Visible = false;
            grdParty = 1;
        }
        else
        {
            grdParty = 0;
        }

        if (rbCriteria.SelectedIndex.ToString() == "1")
        {
            allPanel.Visible = true;
            custPanel.Visible = false;
            Query = "";

            // Session["SelDevision"].ToString() throws NullReferenceException when the session
            // value is missing. An empty division drops the ITEMTYPEID filter and lists items of
            // every type.
            if (!(Session["SelDevision"].ToString() == ""))
            {
                // An item qualifies when its AreaItemRelevance row has an AreaParentId containing
                // the distributor's area id, or when its area is one returned by
                // fnGetUserAreaParent for that id. The UNION removes items found both ways.
                Query = "select distinct ItemId, Item from PItem where ITEMTYPEID = '" + (Session["SelDevision"]) + "' and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
            }
            else
            {
                Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
            }

            ddlFill.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlFill.DataTextField = "Item";
            ddlFill.DataValueField = "ItemId";
            ddlFill.DataBind();
            // The placeholder's value equals its text, so ddlFill.SelectedValue is an empty string
            // only when the list has no items. btnGo_Click compares the selected text with "Select
            // BRAND" to reject the placeholder.
            ddlFill.Items.Insert(0, "Select BRAND");

            grdBrand = 1;
        }
        else
        {
            grdBrand = 0;
        }

        // Item mode loads exactly the same list as brand mode; only the placeholder "Select ITEM"
        // and the grdItem flag differ.
        if (rbCriteria.SelectedIndex.ToString() == "2")
        {
            allPanel.Visible = true;
            custPanel.Visible = false;
            Query = "";

            if (!(Session["SelDevision"].ToString() == ""))
            {
                Query = "select distinct ItemId, Item from PItem where ITEMTYPEID = '" + (Session["SelDevision"]) + "' and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
            }
            else
            {
                Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
            }

            ddlFill.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlFill.DataTextField = "Item";
            ddlFill.DataValueField = "ItemId";
            ddlFill.DataBind();
            ddlFill.Items.Insert(0, "Select ITEM");

            grdItem = 1;
        }
        else
        {
            grdItem = 0;
        }
        // The grid is emptied after every criterion change, so rows loaded under the old filter
        // are never shown beside the new one.
        ClearGrid();
    }

    /// <summary>
    /// Handles the Go button's load. It fetches rows through RetrieveData, binds them (padding an
    /// empty result so the footer insert row still renders), applies column visibility, then fills
    /// the footer cmbItemId list.
    /// </summary>
    private void LoadSales()
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        DataSet objDs = RetrieveData();
        DataTable dataSource = objDs.Tables[0];

        // A GridView bound to zero rows shows no header or footer, so FixGridHeader adds one
        // hidden blank row to keep the footer insert controls available.
        if (dataSource.Rows.Count == 0)
        {
            FixGridHeader(dataSource);
            getHideColumnsTrue();
        }
        else
        {
            gdv.DataSource = dataSource;
            gdv.DataBind();
            getHideColumnsTrue();
        }
        Query = "";
        // Only a BRAND count of exactly 1 picks getBrands. A count of 0, or any count above 1,
        // falls through to getItems.
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and BRAND = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                brand = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        if (brand == 1)
        {
            getBrands();
        }
        else
        {
            getItems();
        }
    }

    /// <summary>
    /// Builds and runs the month query for the selected distributor. The customer and item ids come
    /// from the static filter flags, with fallbacks to the distributor's UnkCustomerId and
    /// UnkItemId, and the method returns a DataSet whose first table feeds the grid.
    /// </summary>
    private DataSet RetrieveData()
    {
        int maxPoint = 0;
        string itemId = "";
        string itemIdDup = "";
        string custId = "";

        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Forms text like "01-<month name>-<year>" from the list texts. DateTime.Parse reads it
        // with the current culture, so month names have to be parseable in that culture.
        // SelectedItem is null, and this line throws, when a list has no items.
        string date1 = "01-" + (ddlMonth).SelectedItem.ToString() + "-" + (ddlYear).SelectedItem.ToString();
        // Every query on this page compares against this last-day-of-month string in yyyy-MM-dd
        // form; for a 30-day month it ends in day 30.
        string lDoM = LastDayOfMonthFromDateTime(DateTime.Parse(date1.ToString())).ToString("yyyy-MM-dd");

        // Party mode: an empty search box falls back to the distributor's UnkCustomerId, otherwise
        // the id is cut from the search text.
        if (grdParty == 1)
        {
            string cust = txtCustHistory.Text;
            if (cust.ToString() == "")
            {
                Query = "";
                Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = @DistributorId";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                        custId = Convert.ToString(CMD.ExecuteScalar());
                    }
                    CN.Close();
                }
            }
            else
            {
                // Takes the last 15 characters of the search text, so the chosen suggestion has to
                // end with the customer id. Text shorter than 15 characters makes Substring throw
                // ArgumentOutOfRangeException.
                custId = cust.Substring(cust.Length - 15);
            }
        }
        // Item mode uses the value selected in ddlFill; only an empty value, which occurs only
        // when the list has no items, falls back to UnkItemId.
        if (grdItem == 1)
        {
            // If the placeholder is selected, its value is its own text, and that text becomes
            // itemId here.
            itemId = (ddlFill).SelectedValue.ToString();
            if (itemId.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                        itemId = Convert.ToString(CMD.ExecuteScalar());
                    }
                    CN.Close();
                }
            }
        }
        // Brand mode overrides any itemId set above. itemIdDup keeps the raw selection, and when
        // it is not empty it picks the first SQL branch below.
        if (grdBrand == 1)
        {
            itemId = "";
            itemIdDup = (ddlFill).SelectedValue.ToString();
            itemId = itemIdDup.ToString();
            // With an empty selection, the item is looked up in pitem by BRANDID with Volume
            // '9000' and ITEMSIZE '9L'. If that also finds nothing, the distributor's UnkItemId is
            // used.
            if (itemIdDup.ToString() == "")
            {
                Query = "";
                Query = "select ItemId from pitem where BRANDID = @BrandId and Volume = '9000' and ITEMSIZE = '9L'";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        CMD.Parameters.AddWithValue("@BrandId", itemIdDup.ToString());
                        itemId = Convert.ToString(CMD.ExecuteScalar());
                    }
                    CN.Close();
                }
            }
            if (itemId.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                        itemId = Convert.ToString(CMD.ExecuteScalar());
                    }
                    CN.Close();
                }
            }
        }

        Query = "";
        // maxPoint counts settings rows with QtyType '12' and SaleQuantity 'true'. It is spliced
        // into the SQL as a literal number and changes how the quantity is split in the result
        // columns.
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and QtyType = '12' and DistributorId = @DistributorId and SaleQuantity = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                maxPoint = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }

        // Branch order decides the filter. A brand selection filters by item first; otherwise a
        // customer id filters by customer; otherwise an item id filters by item; with none of
        // them, every active row of the distributor for that month is returned.
        string SqlStatement = "";
        if (itemIdDup.ToString() != "")
        {
            // SaleQuantity is split using the item's bpc: SaleQuantityC = floor(q / bpc), and
            // SaleQuantityB is the remainder, unless maxPoint is exactly 1, in which case
            // SaleQuantityB holds the whole quantity. For example, q = 27 with bpc = 12 gives C =
            // 2 and B = 3, or C = 2 and B = 27 when maxPoint is 1.
            SqlStatement = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + maxPoint + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, M.ChalanDate, M.PriceToStockiest from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = @VoucherDate and M.DistributorId = @DistributorId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = @ItemId ORDER BY M.ID ";
        }
        else if (custId.ToString() != "")
        {
            SqlStatement = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + maxPoint + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, M.ChalanDate, M.PriceToStockiest from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = @VoucherDate and M.DistributorId = @DistributorId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.CustomerId = @CustomerId ORDER BY M.ID ";
        }
        else if (itemId.ToString() != "")
        {
            SqlStatement = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + maxPoint + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, M.ChalanDate, M.PriceToStockiest from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = @VoucherDate and M.DistributorId = @DistributorId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = @ItemId ORDER BY M.ID";
        }
        else
        {
            SqlStatement = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + maxPoint + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, M.ChalanDate, M.PriceToStockiest from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = @VoucherDate and M.DistributorId = @DistributorId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ORDER BY M.ID ";
        }
        DataSet data_Set = new DataSet();
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(SqlStatement, CN))
            {
                // All four parameters are added whatever statement was chosen; the chosen
                // statement uses only the ones it names. VoucherDate is matched against the
                // yyyy-mm-dd text that style 120 produces from the first 10 characters.
                CMD.Parameters.AddWithValue("@VoucherDate", lDoM);
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                CMD.Parameters.AddWithValue("@ItemId", itemId);
                CMD.Parameters.AddWithValue("@CustomerId", custId);
                SqlDataAdapter DataAdapt = new SqlDataAdapter(CMD);
                DataAdapt.Fill(data_Set);
            }
        }
        return data_Set;
    }

    /// <summary>
    /// Appends one blank row to the passed table, binds it, then hides that row and removes its
    /// cells. The grid renders its header and footer but shows no data. The caller's DataTable is
    /// changed by the added row.
    /// </summary>
    private void FixGridHeader(System.Data.DataTable dataSource)
    {
        dataSource.Rows.Add(dataSource.NewRow());

        gdv.DataSource = dataSource;
        gdv.DataBind();
        // The blank row is always at index 0 because the table was empty before the row was added.
        gdv.Rows[0].Visible = false;
        gdv.Rows[0].Controls.Clear();
    }

    /// <summary>
    /// Re-runs the month query with the same filter rules as RetrieveData and binds the result to
    /// gdv, then refills the footer item list. Paging, edit, cancel, update, insert and delete all
    /// call it. Unlike LoadSales, it does not pad an empty result and does not reapply column
    /// visibility.
    /// </summary>
    private void BindData()
    {
        int maxPoint = 0;
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string partyId = "";
        string itemId = "";
        string itemIdDup = "";
        errLbl.Text = "";
        errLabel.Text = "";

        // Same date rule as RetrieveData: the rows shown are those dated on the last day of the
        // selected month.
        string date1 = "01-" + (ddlMonth).SelectedItem.ToString() + "-" + (ddlYear).SelectedItem.ToString();
        string lDoM = LastDayOfMonthFromDateTime(DateTime.Parse(date1.ToString())).ToString("yyyy-MM-dd");

        if (grdParty == 1)
        {
            string cust = txtCustHistory.Text;
            if (cust.ToString() == "")
            {
                Query = "";
                Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = @DistributorId";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                        partyId = Convert.ToString(CMD.ExecuteScalar());
                    }
                    CN.Close();
                }
            }
            else
            {
                partyId = cust.Substring(cust.Length - 15);
            }
        }
        if (grdItem == 1)
        {
            itemId = (ddlFill).SelectedValue.ToString();
            if (itemId.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                        itemId = Convert.ToString(CMD.ExecuteScalar());
                    }
                    CN.Close();
                }
            }
        }
        if (grdBrand == 1)
        {
            itemId = "";
            itemIdDup = (ddlFill).SelectedValue.ToString();
            itemId = itemIdDup.ToString();
            if (itemIdDup.ToString() == "")
            {
                Query = "";
                Query = "select ItemId from pitem where BRANDID = @BrandId and Volume = '9000' and ITEMSIZE = '9L'";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        CMD.Parameters.AddWithValue("@BrandId", itemIdDup.ToString());
                        itemId = Convert.ToString(CMD.ExecuteScalar());
                    }
                    CN.Close();
                }
            }
            if (itemId.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                        itemId = Convert.ToString(CMD.ExecuteScalar());
                    }
                    CN.Close();
                }
            }
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and QtyType = '12' and DistributorId = @DistributorId and SaleQuantity = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                maxPoint = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }

        string SqlStatement = "";

        if (itemIdDup.ToString() != "")
        {
            SqlStatement = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + maxPoint + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, M.ChalanDate, M.PriceToStockiest from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = @VoucherDate and M.DistributorId = @DistributorId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = @ItemId ORDER BY M.ID ";
        }
        else if (partyId.ToString() != "")
        {
            SqlStatement = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + maxPoint + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, M.ChalanDate, M.PriceToStockiest from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = @VoucherDate and M.DistributorId = @DistributorId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.CustomerId = @CustomerId ORDER BY M.ID ";
        }
        else if (itemId.ToString() != "")
        {
            SqlStatement = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + maxPoint + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, M.ChalanDate, M.PriceToStockiest from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = @VoucherDate and M.DistributorId = @DistributorId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = @ItemId ORDER BY M.ID ";
        }
        else
        {
            SqlStatement = "select M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + maxPoint + " = 1 then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], M.FreeQuantity, M.ChalanNumber, M.ChalanDate, M.PriceToStockiest from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = @VoucherDate and M.DistributorId = @DistributorId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ORDER BY M.ID ";
        }
        // The command is built without a connection; GetData attaches one before filling.
        SqlCommand cmd = new SqlCommand(SqlStatement);
        cmd.Parameters.AddWithValue("@VoucherDate", lDoM);
        cmd.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
        cmd.Parameters.AddWithValue("@ItemId", itemId);
        cmd.Parameters.AddWithValue("@CustomerId", partyId);
        // Binding replaces the footer row, so the footer item list is filled again just below.
        gdv.DataSource = GetData(cmd);
        gdv.DataBind();


        // As in LoadSales, a BRAND count of exactly 1 fills the footer with getBrands; any other
        // count uses getItems.
        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and BRAND = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                brand = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        if (brand == 1)
        {
            getBrands();
        }
        else
        {
            getItems();
        }
    }

    /// <summary>
    /// Runs a caller-built command. It gives the command a new connection from SqlConnectionString,
    /// sets it to text, opens the connection and fills a new DataTable through SqlDataAdapter.
    /// BindData and gdv_RowDataBound both rely on it, and neither sets a connection itself.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        SqlDataAdapter sda = new SqlDataAdapter();
        cmd.CommandType = CommandType.Text;
        cmd.Connection = con;
        con.Open();
        sda.SelectCommand = cmd;
        sda.Fill(dt);
        return dt;
    }

    /// <summary>
    /// Rebinds the data, then switches to the new page and binds again so the grid renders that
    /// page.
    /// </summary>
    protected void OnPaging(object sender, GridViewPageEventArgs e)
    {
        BindData();
        // The second DataBind recreates the footer row and discards the item list BindData filled,
        // so the BRAND lookup below fills the footer list again.
        gdv.PageIndex = e.NewPageIndex;
        gdv.DataBind();

        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and BRAND = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                brand = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        if (brand == 1)
        {
            getBrands();
        }
        else
        {
            getItems();
        }
    }

    /// <summary>
    /// Puts the clicked row into edit mode and rebinds, then disables the footer insert controls so
    /// no new row can be entered while a row is being edited. Each FindControl result is used
    /// without a null check, so the footer template must contain all six controls.
    /// </summary>
    protected void EditCustomer(object sender, GridViewEditEventArgs e)
    {
        gdv.EditIndex = e.NewEditIndex;
        BindData();
        // FooterRow exists only after BindData has bound the grid; it is null while the grid has
        // no footer.
        Button btnInsert = (Button)gdv.FooterRow.FindControl("btnInsert");
        btnInsert.Enabled = false;
        TextBox txtSaleQuantity = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantity");
        txtSaleQuantity.Enabled = false;
        TextBox txtSaleQuantityB = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantityB");
        txtSaleQuantityB.Enabled = false;
        DropDownList cmbItemId = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
        cmbItemId.Enabled = false;
        TextBox txtCustomerID = (TextBox)gdv.FooterRow.FindControl("txtCustomerID");
        txtCustomerID.Enabled = false;
        TextBox txtPriceToStockiest = (TextBox)gdv.FooterRow.FindControl("txtPriceToStockiest");
        txtPriceToStockiest.Enabled = false;
    }

    /// <summary>
    /// An EditIndex of -1 leaves edit mode. The rebind recreates the footer, whose insert controls
    /// are then enabled as defined in markup.
    /// </summary>
    protected void CancelEdit(object sender, GridViewCancelEditEventArgs e)
    {
        gdv.EditIndex = -1;
        BindData();
    }

    /// <summary>
    /// Saves an edited grid row. It first normalizes and checks the quantity, item and customer
    /// inputs, and resolves the customer and item ids by the same flag rules as RetrieveData. After
    /// the duplicate check it flags the old MANUALSALESENTRY row, inserts a replacement under the
    /// same id, updates SALES, audit-logs each step and rebinds. These writes run on separate
    /// connections with no shared transaction, so a failure partway leaves the earlier writes in
    /// place.
    /// </summary>
    protected void UpdateCustomer(object sender, GridViewUpdateEventArgs e)
    {
        int total = 0;
        int sQty1 = 0;
        int qty = 0;
        int free1 = 0;
        double price = 0;
        string custId, itemId, itemIdDup, chalanNo, chalanDt;
        string custCode = "";
        string itemCode = "";
        string remarks = "";

        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        Query = "";
        // Counts settings rows with QtyType '12' and SaleQuantity 'true'; a count of exactly 1
        // changes how the quantity boxes are normalized below.
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and QtyType = '12' and DistributorId = @DistributorId and SaleQuantity = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                int count = Convert.ToInt32(CMD.ExecuteScalar());
                sQty1 = count;
            }
            CN.Close();
        }
        // The row's data key is its MANUALSALESENTRY ID; it is reused below as both the Id and the
        // VoucherNumber of the replacement row.
        string vouchno = gdv.DataKeys[e.RowIndex].Value.ToString();
        GridViewRow row = gdv.Rows[e.RowIndex];
        TextBox txtSaleQuantity1 = (TextBox)row.FindControl("txtSaleQuantity");
        TextBox txtSaleQuantityB1 = (TextBox)row.FindControl("txtSaleQuantityB");
        DropDownList cmbItemId1 = (DropDownList)row.FindControl("cmbItemId");
        TextBox txtCustomerId1 = (TextBox)row.FindControl("txtCustomerID");

        // With a count of exactly 1, the first quantity box is emptied. Otherwise one blank box
        // beside a filled one becomes "0", and two "0" boxes are both emptied, so a zero sale
        // fails the required-field check.
        if (sQty1 == 1)
        {
            txtSaleQuantity1.Text = "";
        }
        else if (txtSaleQuantityB1.Text == "" && txtSaleQuantity1.Text != "")
        {
            txtSaleQuantityB1.Text = "0";
        }
        else if (txtSaleQuantity1.Text == "" && txtSaleQuantityB1.Text != "")
        {
            txtSaleQuantity1.Text = "0";
        }
        else if (txtSaleQuantity1.Text == "0" && txtSaleQuantityB1.Text == "0")
        {
            txtSaleQuantity1.Text = "";
            txtSaleQuantityB1.Text = "";
        }

        // The placeholder "Select Item" in the row's list means "nothing chosen", so the
        // page-level ddlFill selection is used instead. This value only gates the required-field
        // check here; brand mode reassigns it later.
        if (cmbItemId1.SelectedItem.ToString() == "Select Item")
        {
            itemIdDup = (ddlFill).SelectedValue.ToString();
        }
        else
        {
            itemIdDup = cmbItemId1.SelectedValue.ToString();
        }
        // remarks only gates the required-field test. It holds the row's customer text, else the
        // search box text, else the distributor's UnkCustomerId.
        if (txtCustomerId1.Text == "")
        {
            remarks = txtCustHistory.Text;
            if (txtCustHistory.Text == "")
            {
                Query = "";
                Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = @DistributorId";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                        remarks = Convert.ToString(CMD.ExecuteScalar());
                    }
                    CN.Close();
                }
            }
        }
        else
        {
            remarks = txtCustomerId1.Text;
        }
        if (txtSaleQuantity1.Text == "0" && txtSaleQuantityB1.Text == "0")
        {
            txtSaleQuantity1.Text = "";
            txtSaleQuantityB1.Text = "";
        }

        // All four must be non-empty to save. Otherwise "Please fill required fields." is shown
        // and nothing is written.
        if (txtSaleQuantity1.Text != "" && txtSaleQuantityB1.Text != "" && itemIdDup.ToString() != "" && remarks.ToString() != "")
        {
            string distId = (ddlDist).SelectedValue;
            string date1 = "01-" + (ddlMonth).SelectedItem.ToString() + "-" + (ddlYear).SelectedItem.ToString();
            DateTime lDoM = LastDayOfMonthFromDateTime(DateTime.Parse(date1.ToString()));
            // The last day of the month formatted with a time part, which is always 00:00:00
            // because LastDayOfMonthFromDateTime returns midnight.
            string currDate = lDoM.ToString("yyyy-MM-dd HH:mm:ss");

            TextBox txtFreeQuantity = ((TextBox)row.FindControl("txtFreeQuantity") as TextBox);
            TextBox txtChalanNumber1 = ((TextBox)row.FindControl("txtChalanNumber") as TextBox);
            TextBox txtChalanDate1 = ((TextBox)row.FindControl("txtChalanDate") as TextBox);
            TextBox txtPriceToStockiest = ((TextBox)row.FindControl("txtPriceToStockiest") as TextBox);

            // Party mode takes the customer from the search box; any other mode takes it from the
            // edited row's customer box. Either way, empty text falls back to UnkCustomerId and
            // other text keeps its last 15 characters, which throws if it is shorter than 15.
            if (grdParty == 1)
            {
                string cust = txtCustHistory.Text;
                if (cust.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = @DistributorId";
                    using (SqlConnection CN = new SqlConnection(SQLConString))
                    {
                        CN.Open();
                        using (SqlCommand CMD = new SqlCommand(Query, CN))
                        {
                            CMD.CommandType = CommandType.Text;
                            CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                            custId = Convert.ToString(CMD.ExecuteScalar());
                        }
                        CN.Close();
                    }
                }
                else
                {
                    custId = cust.Substring(cust.Length - 15);
                }
            }
            else
            {
                string cust = (row.FindControl("txtCustomerID") as TextBox).Text;
                if (cust.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = @DistributorId";
                    using (SqlConnection CN = new SqlConnection(SQLConString))
                    {
                        CN.Open();
                        using (SqlCommand CMD = new SqlCommand(Query, CN))
                        {
                            CMD.CommandType = CommandType.Text;
                            CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                            custId = Convert.ToString(CMD.ExecuteScalar());
                        }
                        CN.Close();
                    }
                }
                else
                {
                    custId = cust.Substring(cust.Length - 15);
                }
            }
            // Item mode takes the item from ddlFill; other modes take the row's list, whose Text
            // property returns its selected value. Either source falls back to UnkItemId when
            // empty.
            if (grdItem == 1)
            {
                itemId = (ddlFill).SelectedValue.ToString();
                if (itemId.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                    using (SqlConnection CN = new SqlConnection(SQLConString))
                    {
                        CN.Open();
                        using (SqlCommand CMD = new SqlCommand(Query, CN))
                        {
                            CMD.CommandType = CommandType.Text;
                            CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                            itemId = Convert.ToString(CMD.ExecuteScalar());
                        }
                        CN.Close();
                    }
                }
            }
            else
            {
                itemId = (row.FindControl("cmbItemId") as DropDownList).Text;
                if (itemId.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                    using (SqlConnection CN = new SqlConnection(SQLConString))
                    {
                        CN.Open();
                        using (SqlCommand CMD = new SqlCommand(Query, CN))
                        {
                            CMD.CommandType = CommandType.Text;
                            CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                            itemId = Convert.ToString(CMD.ExecuteScalar());
                        }
                        CN.Close();
                    }
                }
            }
            // Brand mode overrides both item sources with the ddlFill selection, with the same
            // pitem and UnkItemId fallbacks as in RetrieveData.
            if (grdBrand == 1)
            {
                itemId = "";
                itemIdDup = (ddlFill).SelectedValue.ToString();
                itemId = itemIdDup.ToString();
                if (itemIdDup.ToString() == "")
                {
                    Query = "";
                    Query = "select ItemId from pitem where BRANDID = @BrandId and Volume = '9000' and ITEMSIZE = '9L'";
                    using (SqlConnection CN = new SqlConnection(SQLConString))
                    {
                        CN.Open();
                        using (SqlCommand CMD = new SqlCommand(Query, CN))
                        {
                            CMD.CommandType = CommandType.Text;
                            CMD.Parameters.AddWithValue("@BrandId", itemIdDup.ToString());
                            itemId = Convert.ToString(CMD.ExecuteScalar());
                        }
                        CN.Close();
                    }
                }
                if (itemId.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                    using (SqlConnection CN = new SqlConnection(SQLConString))
                    {
                        CN.Open();
                        using (SqlCommand CMD = new SqlCommand(Query, CN))
                        {
                            CMD.CommandType = CommandType.Text;
                            CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                            itemId = Convert.ToString(CMD.ExecuteScalar());
                        }
                        CN.Close();
                    }
                }
            }

            // A blank free quantity or price counts as 0. Non-numeric text makes Convert throw
            // FormatException, so the save stops before any write.
            if (txtFreeQuantity.Text == "")
            {
                free1 = 0;
            }
            else
            {
                free1 = Convert.ToInt32(txtFreeQuantity.Text);
            }
            if (txtPriceToStockiest.Text == "")
            {
                price = 0;
            }
            else
            {
                price = Convert.ToDouble(txtPriceToStockiest.Text);
            }

            chalanNo = "";
            chalanDt = "";
            string expiryDt = "";
            string lstEditDt = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string isUpdt = "true";
            string isDel = "false";
            string delDt = "";
            string updtDt = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            Query = "";
            // bpc of the resolved item converts the first quantity box into units. A missing item
            // gives a null scalar, which Convert.ToInt32 turns into 0.
            Query = "select bpc from PItem where ItemId = @ItemId ";
            using (SqlConnection CN = new SqlConnection(SQLConString))
            {
                CN.Open();
                using (SqlCommand CMD = new SqlCommand(Query, CN))
                {
                    CMD.CommandType = CommandType.Text;
                    CMD.Parameters.AddWithValue("@ItemId", itemId.ToString());
                    qty = Convert.ToInt32(CMD.ExecuteScalar());
                }
                CN.Close();
            }
            TextBox txtSaleQuantity2 = (TextBox)row.FindControl("txtSaleQuantity");
            TextBox txtSaleQuantityB2 = (TextBox)row.FindControl("txtSaleQuantityB");
            int sqty1 = Convert.ToInt32(txtSaleQuantity2.Text);
            int sqty2 = Convert.ToInt32(txtSaleQuantityB2.Text);
            // Combines both boxes into one stored quantity. For example, 2 in the first box and 5
            // in the second with bpc 12 give 2 × 12 + 5 = 29; if bpc is 0, only the second box
            // counts.
            total = (sqty1 * qty) + sqty2;

            // An active row with the same distributor, date, customer, item, total and price
            // blocks the save with "Same record is available." before anything is written.
            int checkDupEntry = checkDuplicateEntry(distId, currDate.ToString(), custId.ToString(), itemId.ToString(), total.ToString(), price);
            if (checkDupEntry == 1)
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = ("Same record is available.");
                return;
            }

            //updating
            UpdateData(vouchno.ToString(), lstEditDt.ToString(), isUpdt.ToString(), updtDt.ToString());
            // UpdateData has just flagged the edited row with IsDelete 'true'. Resetting the edit
            // index makes the final rebind show the grid in read mode.
            gdv.EditIndex = -1;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In UpdateCustomer() : Update MANUALSALESENTRY TABLE id=" + vouchno.ToString() + ",LastEditDate=" + lstEditDt.ToString() + ",UpdateStatus=" + isUpdt.ToString() + ",LastUpdateDate=" + updtDt.ToString(), DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // Inserts the replacement row under the old ID and voucher number with empty chalan,
            // code and date fields. The table then holds the flagged old row and the new active
            // row under the same ID.
            InsertData(vouchno.ToString(), distId.ToString(), vouchno.ToString(), currDate.ToString(), custId.ToString(), itemId.ToString(), total.ToString(), free1, chalanNo.ToString(), chalanDt.ToString(), custCode.ToString(), itemCode.ToString(), price, expiryDt.ToString(), lstEditDt.ToString(), isDel.ToString(), delDt.ToString(), false);
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In UpdateCustomer() : Insert MANUALSALESENTRY TABLE id=" + vouchno.ToString() + ",distributorId=" + distId.ToString() + ",voucherNumber=" + vouchno.ToString() + ",VoucherDate=" + currDate.ToString() + ",CustomerId=" + custId.ToString() + ",ItemId=" + itemId.ToString() + ",SaleQuantity=" + total.ToString() + ",FreeQuantity=" + free1 + ",ChalanNo=" + chalanNo.ToString() + ",ChalanDate=" + chalanDt.ToString() + ",CustomerCode=" + custCode.ToString() + ",ItemCode=" + itemCode.ToString() + ",PriceToStockiest=" + price + ",ExpiryDate=" + expiryDt.ToString() + ",LastEditDate=" + lstEditDt.ToString() + ",DeleteStatus=" + isDel.ToString() + ",LastDeleteDate=" + delDt.ToString(), DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // Updates the SALES row matched by voucher number and date part with the new values,
            // so SALES follows the replacement MANUALSALESENTRY row.
            UpdateSales(distId.ToString(), vouchno.ToString(), currDate.ToString(), custId.ToString(), itemId.ToString(), total.ToString(), free1, chalanNo.ToString(), chalanDt.ToString(), custCode.ToString(), itemCode.ToString(), price, expiryDt.ToString(), lstEditDt.ToString());
            gdv.EditIndex = -1;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In UpdateCustomer() : Update SALES TABLE distributorId=" + distId.ToString() + ",voucherNumber=" + vouchno.ToString() + ",VoucherDate=" + currDate.ToString() + ",CustomerId=" + custId.ToString() + ",ItemId=" + itemId.ToString() + ",SaleQuantity=" + total.ToString() + ",FreeQuantity=" + free1 + ",ChalanNo=" + chalanNo.ToString() + ",ChalanDate=" + chalanDt.ToString() + ",CustomerCode=" + custCode.ToString() + ",ItemCode=" + itemCode.ToString() + ",PriceToStockiest=" + price + ",ExpiryDate=" + expiryDt.ToString() + ",LastEditDate=" + lstEditDt.ToString(), DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // The rebind happens after all three writes so the grid shows the replacement row.
            BindData();
            errLabel.ForeColor = System.Drawing.Color.Blue;
            errLabel.Text = "Record saved successfully.";
        }
        else
        {
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = ("Please fill required fields.");
            return;
        }
    }

    /// <summary>
    /// Sets IsDelete to the given value and TransUpdateFlag to 'false' on the row with that ID. The
    /// IsDelete = 'false' condition means a row already flagged is left unchanged, so repeating the
    /// call changes nothing. Only id and isUpdt reach the SQL.
    /// </summary>
    private void UpdateData(string id, string lstEditDt, string isUpdt, string delDt)
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string query = "Update MANUALSALESENTRY set IsDelete=@IsDelete, TransUpdateFlag='false' where ID=@Id and IsDelete='false'";

        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(query, CN))
            {
                CMD.Parameters.AddWithValue("@IsDelete", isUpdt);
                CMD.Parameters.AddWithValue("@Id", id);
                CMD.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Overwrites the SALES row whose VoucherDate has the same yyyy-mm-dd part as vouchDt and whose
    /// VoucherNumber is vouchNo. All other columns are replaced with the passed values, including
    /// empty strings for the chalan, code and date fields.
    /// </summary>
    private void UpdateSales(string distId, string vouchNo, string vouchDt, string custId, string itemId, string sQty, int fQty, string chalanNo, string chalanDt, string custCode, string itemCode, double priceToStock, string expiryDt, string lstEditDt)
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string query = "UPDATE SALES SET DistributorId=@DistributorId, CustomerId=@CustomerId,ItemId=@ItemId,SaleQuantity=@SaleQuantity,FreeQuantity=@FreeQuantity,\r\nChalanNumber=@ChalanNumber, ChalanDate=@ChalanDate,CustomerCode=@CustomerCode,ItemCode=@ItemCode,PriceToStockiest=@PriceToStockiest,ExpiryDate=@ExpiryDate,LastEditDate=@LastEditDate WHERE convert(varchar(10),VoucherDate,120)=convert(varchar(10),@VoucherDate,120) \r\nAND VoucherNumber=@VoucherNumber ";

        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(query, CN))
            {
                CMD.Parameters.AddWithValue("@DistributorId", distId);
                CMD.Parameters.AddWithValue("@CustomerId", custId);
                CMD.Parameters.AddWithValue("@ItemId", itemId);
                CMD.Parameters.AddWithValue("@SaleQuantity", sQty);
                CMD.Parameters.AddWithValue("@FreeQuantity", fQty);
                CMD.Parameters.AddWithValue("@ChalanNumber", chalanNo);
                CMD.Parameters.AddWithValue("@ChalanDate", chalanDt);
                CMD.Parameters.AddWithValue("@CustomerCode", custCode);
                CMD.Parameters.AddWithValue("@ItemCode", itemCode);
                CMD.Parameters.AddWithValue("@PriceToStockiest", priceToStock);
                CMD.Parameters.AddWithValue("@ExpiryDate", expiryDt);
                CMD.Parameters.AddWithValue("@LastEditDate", lstEditDt);
                CMD.Parameters.AddWithValue("@VoucherDate", vouchDt);
                CMD.Parameters.AddWithValue("@VoucherNumber", vouchNo);
                CMD.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Fills the item list of a row that is being edited and preselects that row's current item. It
    /// also makes the row's customer box clear itself when clicked in the browser.
    /// </summary>
    protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlCommand cmd;
        string sCommandText = "";
        // RowState is a flag set, and an edited row can also carry the Alternate flag, so edit
        // mode is tested with a bitwise AND rather than equality.
        if (e.Row.RowType == DataControlRowType.DataRow && (e.Row.RowState & DataControlRowState.Edit) > 0)
        {
            TextBox txtCustomerId = (TextBox)e.Row.FindControl("txtCustomerID");
            // The onclick script empties the box on the client, so the user types a fresh customer
            // search and does not append to the bound text.
            txtCustomerId.Attributes.Add("onclick", "this.value='';");

            DropDownList ddlFillItems = (DropDownList)e.Row.FindControl("cmbItemId");
            // itemBrand is the static BRAND count set when the distributor changed; this block
            // runs when it is exactly 1.
            if (itemBrand == 1)
            {
                ddlFillItems.DataTextField = "Item";
                ddlFillItems.DataValueField = "ItemId";
                if (!(division.ToString() == ""))
                {
                    sCommandText = "select distinct ItemId, Item from PItem where ITEMTYPEID='" + (division.ToString()) + "' and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
                }
                else
                {
                    sCommandText = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
                }
                cmd = new SqlCommand(sCommandText);

                ddlFillItems.DataSource = GetData(cmd);
                ddlFillItems.DataBind();

                // The grid is bound to a DataTable, so each DataItem is a DataRowView holding the
                // row's ItemId. Setting SelectedValue to an id missing from the list throws
                // ArgumentOutOfRangeException.
                DataRowView rowView = e.Row.DataItem as DataRowView;
                ddlFillItems.SelectedValue = rowView["ItemId"].ToString();
            }

            else
            {
                ddlFillItems.DataTextField = "Item";
                ddlFillItems.DataValueField = "ItemId";
                if (!(division.ToString() == ""))
                {
                    sCommandText = "select distinct ItemId, Item from PItem where ITEMTYPEID='" + (division.ToString()) + "' and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
                }
                else
                {
                    sCommandText = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
                }
                cmd = new SqlCommand(sCommandText);

                ddlFillItems.DataSource = GetData(cmd);
                ddlFillItems.DataBind();

                DataRowView rowView = e.Row.DataItem as DataRowView;
                ddlFillItems.SelectedValue = rowView["ItemId"].ToString();
            }
        }
    }

    /// <summary>
    /// Fills the footer cmbItemId with the item list for the division and the distributor's area,
    /// taken from Session["strAreaId"]. The footer must exist, so it is called only after the grid
    /// is bound.
    /// </summary>
    private void getItems()
    {
        string sCommandText = "";
        if (!(division.ToString() == ""))
        {
            sCommandText = "select distinct ItemId, Item from PItem where ITEMTYPEID='" + (division.ToString()) + "' and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
        }
        else
        {
            sCommandText = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
        }

        DropDownList ddlFillitem = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
        ddlFillitem.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", sCommandText);
        ddlFillitem.DataValueField = "ItemId";
        ddlFillitem.DataTextField = "Item";
        ddlFillitem.DataBind();
        // UpdateCustomer and gdv_RowCommand both treat the text "Select Item" as no selection, so
        // this placeholder has to keep that exact text.
        ddlFillitem.Items.Insert(0, "Select Item");
    }

    /// <summary>
    /// Fills the footer cmbItemId with the same item query as getItems, after clearing any existing
    /// entries, and uses "Select BRAND" as the placeholder.
    /// </summary>
    private void getBrands()
    {
        Query = "";
        if (Session["SelDevision"].ToString() != "")
        {
            Query = "select distinct ItemId, Item from PItem where ITEMTYPEID='" + (division.ToString()) + "' and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
        }
        else
        {
            Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + "%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + "'))) order by Item ";
        }

        DropDownList ddlFillitem = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
        // Clearing first keeps items from an earlier fill on the same footer control from piling
        // up before the new binding.
        ddlFillitem.Items.Clear();
        ddlFillitem.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        ddlFillitem.DataTextField = "Item";
        ddlFillitem.DataValueField = "ItemId";
        ddlFillitem.DataBind();
        ddlFillitem.Items.Insert(0, "Select BRAND");
    }
    /// <summary>
    /// Removes a grid row. It flags the MANUALSALESENTRY row as deleted with edit and delete
    /// timestamps, deletes the matching SALES row, logs both steps and rebinds.
    /// </summary>
    protected void gdv_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        // The data key is the MANUALSALESENTRY ID. Inserts store the same number as the
        // VoucherNumber in both tables, so it also identifies the SALES row.
        string vouchNo = gdv.DataKeys[e.RowIndex].Value.ToString();
        GridViewRow row = gdv.Rows[e.RowIndex];

        string distId = (ddlDist).SelectedValue;
        string date1 = "01-" + (ddlMonth).SelectedItem.ToString() + "-" + (ddlYear).SelectedItem.ToString();
        string currDate;
        // SALES rows are matched on the date part of this last-day-of-month value, so the month
        // and year selection has to be unchanged since the rows were loaded.
        DateTime lDoM = LastDayOfMonthFromDateTime(DateTime.Parse(date1.ToString()));
        currDate = lDoM.ToString("yyyy-MM-dd HH:mm:ss");
        string lstEditDt;
        System.DateTime Date = System.DateTime.Now;
        lstEditDt = Date.ToString("yyyy-MM-dd HH:mm:ss");
        string isUpdt = "true";
        string delDt;
        System.DateTime cDate = System.DateTime.Now;
        delDt = cDate.ToString("yyyy-MM-dd HH:mm:ss");

        // isUpdt "true" becomes the new IsDelete value, and the current time becomes both
        // LastEditDate and DeleteDate.
        DeleteData(vouchNo.ToString(), lstEditDt.ToString(), isUpdt.ToString(), delDt.ToString());
        gdv.EditIndex = -1;
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowDeleting() : Update MANUALSALESENTRY TABLE id=" + vouchNo.ToString() + ",LastEditDate=" + lstEditDt.ToString() + ",UpdateStatus=" + isUpdt.ToString() + ",LastUpdateDate=" + delDt.ToString(), DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));


        DeleteSales(vouchNo.ToString(), distId.ToString(), currDate.ToString());
        gdv.EditIndex = -1;
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowDeleting() : Delete SALES TABLE from VoucherNumber=" + vouchNo.ToString() + ",VoucherDate=" + currDate.ToString() + ",DistributorId=" + distId.ToString(), DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
        // The rebind removes the flagged row from view, because the month query selects only
        // IsDelete = 'false'.
        BindData();
    }

    /// <summary>
    /// Deletes the SALES rows that match the distributor, the yyyy-mm-dd part of the voucher date
    /// and the voucher number.
    /// </summary>
    private void DeleteSales(string vouchNo, string distId, string vouchDt)
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string query = "Delete from SALES WHERE DistributorId = @DistributorId and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@VoucherDate,120) \r\nAND VoucherNumber=@VoucherNumber ";

        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(query, CN))
            {
                CMD.Parameters.AddWithValue("@DistributorId", distId);
                CMD.Parameters.AddWithValue("@VoucherDate", vouchDt);
                CMD.Parameters.AddWithValue("@VoucherNumber", vouchNo);
                CMD.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Sets LastEditDate, IsDelete and DeleteDate and resets TransUpdateFlag on the row with the
    /// given ID, but only while it is still active; the row stays in the table.
    /// </summary>
    private void DeleteData(string id, string lstEditDt, string isUpdt, string delDt)
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string query = "Update MANUALSALESENTRY set LastEditDate=@LastEditDate,IsDelete=@IsDelete,DeleteDate=@DeleteDate, TransUpdateFlag='false' where ID=@Id and IsDelete='false'";

        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(query, CN))
            {
                CMD.Parameters.AddWithValue("@LastEditDate", lstEditDt);
                CMD.Parameters.AddWithValue("@IsDelete", isUpdt);
                CMD.Parameters.AddWithValue("@DeleteDate", delDt);
                CMD.Parameters.AddWithValue("@Id", id);
                CMD.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// GridView raises RowCommand for every command button, so the maxPoint lookup runs on every
    /// command. Only the footer "Insert" command acts: it validates the footer inputs, assigns the
    /// next Id, resolves the customer and item ids, and after the duplicate check writes the row to
    /// MANUALSALESENTRY and SALES with audit entries.
    /// </summary>
    protected void gdv_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        string remarks = "";
        string custId = "";
        string itemId, itemIdDup;
        string custCode = "";
        string itemCode = "";
        string vouchNo, vouchDt;
        int total = 0;
        int maxPoint = 0;
        int free = 0;
        int qty = 0;
        int ins = 0;
        double price = 0;

        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and QtyType = '12' and DistributorId = @DistributorId and SaleQuantity = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                maxPoint = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        // Edit, Update and Delete buttons also reach this handler but fall through here; their own
        // grid events handle them.
        if (e.CommandName.Equals("Insert"))
        {
            TextBox txtSaleQuantity = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantity");
            TextBox txtSaleQuantityB = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantityB");
            DropDownList cmbItemId = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
            TextBox txtCustomerId1 = (TextBox)gdv.FooterRow.FindControl("txtCustomerID");

            //maintaining compulsion of entry of sqty
            if (maxPoint == 1)
            {
                // A maxPoint of exactly 1 empties the first quantity box; the other branches fill
                // a single blank box with "0" or empty two "0" boxes, as in UpdateCustomer.
                txtSaleQuantity.Text = "";
            }
            else if (txtSaleQuantityB.Text == "" && txtSaleQuantity.Text != "")
            {
                txtSaleQuantityB.Text = "0";
            }
            else if (txtSaleQuantity.Text == "" && txtSaleQuantityB.Text != "")
            {
                txtSaleQuantity.Text = "0";
            }
            else if (txtSaleQuantity.Text == "0" && txtSaleQuantityB.Text == "0")
            {
                txtSaleQuantity.Text = "";
                txtSaleQuantityB.Text = "";
            }

            // Choosing the footer placeholder falls back to the ddlFill selection for the
            // required-field test.
            if (cmbItemId.SelectedItem.ToString() == "Select Item")
            {
                itemIdDup = (ddlFill).SelectedValue.ToString();
            }
            else
            {
                itemIdDup = cmbItemId.SelectedValue.ToString();
            }
            // remarks takes the footer customer text, else the search box text, else the
            // distributor's UnkCustomerId. It only gates the required-field test below.
            if (txtCustomerId1.Text == "")
            {
                remarks = txtCustHistory.Text;
                if (txtCustHistory.Text == "")
                {
                    Query = "";
                    Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = @DistributorId";
                    using (SqlConnection CN = new SqlConnection(SQLConString))
                    {
                        CN.Open();
                        using (SqlCommand CMD = new SqlCommand(Query, CN))
                        {
                            CMD.CommandType = CommandType.Text;
                            CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                            remarks = Convert.ToString(CMD.ExecuteScalar());
                        }
                        CN.Close();
                    }
                }
            }
            else
            {
                remarks = txtCustomerId1.Text;
            }

            // When any of the four is empty, the insert is refused with "Please fill required
            // fields." before an id is assigned.
            if (txtSaleQuantity.Text != "" && txtSaleQuantityB.Text != "" && itemIdDup.ToString() != "" && remarks.ToString() != "")
            {
                Query = "";
                // The new Id is MAX(Id) + 1 over the whole table, deleted rows included. MAX over
                // an empty table returns DBNull, which gives Id 1; a current maximum of 41 gives
                // 42.
                Query = "SELECT MAX(Id) FROM DBO.MANUALSALESENTRY";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        object mid = CMD.ExecuteScalar();
                        if (mid != DBNull.Value)
                        {
                            maxId = Convert.ToInt32(CMD.ExecuteScalar());
                        }
                        else
                        {
                            maxId = 0;
                        }
                    }
                }
                if (maxId == 0)
                {
                    maxId = 1;
                }
                else
                {
                    maxId++;
                }
                string distId = (ddlDist).SelectedValue;
                // The new row is dated on the last day of the selected month, so it appears in the
                // month query for that month.
                string date1 = "01-" + (ddlMonth).SelectedItem.ToString() + "-" + (ddlYear).SelectedItem.ToString();

                DateTime lDoM = LastDayOfMonthFromDateTime(DateTime.Parse(date1.ToString()));
                string currDate = lDoM.ToString("yyyy-MM-dd HH:mm:ss");

                TextBox txtFreeQuantity = ((TextBox)gdv.FooterRow.FindControl("txtFreeQuantity") as TextBox);
                TextBox txtChalanNumber1 = ((TextBox)gdv.FooterRow.FindControl("txtChalanNumber") as TextBox);
                TextBox txtChalanDate1 = ((TextBox)gdv.FooterRow.FindControl("txtChalanDate") as TextBox);
                TextBox txtPriceToStockiest = ((TextBox)gdv.FooterRow.FindControl("txtPriceToStockiest") as TextBox);

                // Party mode reads the search box and other modes read the footer customer box.
                // Empty text falls back to UnkCustomerId; text longer than 25 characters keeps its
                // last 15 characters; shorter non-empty text sets ins to 1 and an error message.
                if (grdParty == 1)
                {
                    string cust = txtCustHistory.Text;
                    if (cust.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = @DistributorId";
                        using (SqlConnection CN = new SqlConnection(SQLConString))
                        {
                            CN.Open();
                            using (SqlCommand CMD = new SqlCommand(Query, CN))
                            {
                                CMD.CommandType = CommandType.Text;
                                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                                custId = Convert.ToString(CMD.ExecuteScalar());
                            }
                            CN.Close();
                        }
                    }
                    else if (cust.Length > 25)
                    {
                        // The length test comes first, so this Substring always has at least 26
                        // characters to cut from.
                        custId = cust.Substring(cust.Length - 15);
                    }
                    else
                    {
                        // The insert is not stopped here. ins = 1 makes the later branch replace
                        // this message with "Please select relevant Customer." and return before
                        // any write.
                        errLabel.ForeColor = System.Drawing.Color.Red;
                        errLabel.Text = ("Please fill Customer Name.");
                        ins = 1;
                    }
                }
                else
                {
                    string cust = (gdv.FooterRow.FindControl("txtCustomerID") as TextBox).Text;
                    if (cust.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = @DistributorId";
                        using (SqlConnection CN = new SqlConnection(SQLConString))
                        {
                            CN.Open();
                            using (SqlCommand CMD = new SqlCommand(Query, CN))
                            {
                                CMD.CommandType = CommandType.Text;
                                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                                custId = Convert.ToString(CMD.ExecuteScalar());
                            }
                            CN.Close();
                        }
                    }
                    else if (cust.Length > 25)
                    {
                        custId = cust.Substring(cust.Length - 15);
                    }
                    else
                    {
                        errLabel.ForeColor = System.Drawing.Color.Red;
                        errLabel.Text = ("Please fill Customer Name.");
                        ins = 1;
                    }
                }
                if (grdItem == 1)
                {
                    itemId = (ddlFill).SelectedValue.ToString();
                    if (itemId.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                        using (SqlConnection CN = new SqlConnection(SQLConString))
                        {
                            CN.Open();
                            using (SqlCommand CMD = new SqlCommand(Query, CN))
                            {
                                CMD.CommandType = CommandType.Text;
                                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                                itemId = Convert.ToString(CMD.ExecuteScalar());
                            }
                            CN.Close();
                        }
                    }
                }
                else
                {
                    // The footer list's Text returns its selected value, which for the placeholder
                    // is the text "Select Item".
                    itemId = (gdv.FooterRow.FindControl("cmbItemId") as DropDownList).Text;
                    if (itemId.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                        using (SqlConnection CN = new SqlConnection(SQLConString))
                        {
                            CN.Open();
                            using (SqlCommand CMD = new SqlCommand(Query, CN))
                            {
                                CMD.CommandType = CommandType.Text;
                                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                                itemId = Convert.ToString(CMD.ExecuteScalar());
                            }
                            CN.Close();
                        }
                    }
                }
                // Catches that placeholder value from either source and replaces it with the
                // distributor's UnkItemId, so a row is never stored with the placeholder as its
                // item id.
                if (itemId.ToString() == "Select Item")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                    using (SqlConnection CN = new SqlConnection(SQLConString))
                    {
                        CN.Open();
                        using (SqlCommand CMD = new SqlCommand(Query, CN))
                        {
                            CMD.CommandType = CommandType.Text;
                            CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                            itemId = Convert.ToString(CMD.ExecuteScalar());
                        }
                        CN.Close();
                    }
                }
                // Brand mode overrides the item chosen above with the ddlFill selection, with the
                // same pitem and UnkItemId fallbacks as in RetrieveData.
                if (grdBrand == 1)
                {
                    itemId = "";
                    itemIdDup = (ddlFill).SelectedValue.ToString();
                    itemId = itemIdDup.ToString();
                    if (itemIdDup.ToString() == "")
                    {
                        Query = "";
                        Query = "select ItemId from pitem where BRANDID = @BrandId and Volume = '9000' and ITEMSIZE = '9L'";
                        using (SqlConnection CN = new SqlConnection(SQLConString))
                        {
                            CN.Open();
                            using (SqlCommand CMD = new SqlCommand(Query, CN))
                            {
                                CMD.CommandType = CommandType.Text;
                                CMD.Parameters.AddWithValue("@BrandId", itemIdDup.ToString());
                                itemId = Convert.ToString(CMD.ExecuteScalar());
                            }
                            CN.Close();
                        }
                    }
                    if (itemId.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkItemId from dbo.PDistributor where DistributorId = @DistributorId";
                        using (SqlConnection CN = new SqlConnection(SQLConString))
                        {
                            CN.Open();
                            using (SqlCommand CMD = new SqlCommand(Query, CN))
                            {
                                CMD.CommandType = CommandType.Text;
                                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                                itemId = Convert.ToString(CMD.ExecuteScalar());
                            }
                            CN.Close();
                        }
                    }
                }

                if (txtFreeQuantity.Text == "")
                {
                    free = 0;
                }
                else
                {
                    free = Convert.ToInt32(txtFreeQuantity.Text);
                }
                if (txtPriceToStockiest.Text == "")
                {
                    price = 0;
                }
                else
                {
                    price = Convert.ToDouble(txtPriceToStockiest.Text);
                }
                // vouchNo and vouchDt are set empty and then passed as the chalan number and
                // chalan date. The voucher number actually stored is maxId.
                vouchNo = "";
                vouchDt = "";
                string expiryDt = "";
                string lstEditDt = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                string isDel = "false";
                string delDt = "";
                Query = "";
                Query = "select bpc from PItem where ItemId = @ItemId ";
                using (SqlConnection CN = new SqlConnection(SQLConString))
                {
                    CN.Open();
                    using (SqlCommand CMD = new SqlCommand(Query, CN))
                    {
                        CMD.CommandType = CommandType.Text;
                        CMD.Parameters.AddWithValue("@ItemId", itemId.ToString());
                        qty = Convert.ToInt32(CMD.ExecuteScalar());
                    }
                    CN.Close();
                }

                TextBox txtSaleQuantity1 = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantity");
                TextBox txtSaleQuantityB1 = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantityB");
                int sqty1 = Convert.ToInt32(txtSaleQuantity1.Text);
                int sqty2 = Convert.ToInt32(txtSaleQuantityB1.Text);
                // Total quantity is the first box × bpc plus the second box. For example, 3 and 4
                // with bpc 6 give 22. Non-numeric or empty boxes make Convert.ToInt32 throw here.
                total = (sqty1 * qty) + sqty2;

                int checkDupEntry = checkDuplicateEntry(distId, currDate.ToString(), custId.ToString(), itemId.ToString(), total.ToString(), price);
                // The duplicate check has already run, but its result matters only when the
                // customer was accepted.
                if (ins != 1)
                {
                    if (checkDupEntry == 1)
                    {
                        errLabel.ForeColor = System.Drawing.Color.Red;
                        errLabel.Text = ("Same record is available.");
                        return;
                    }

                    // Writes the row with maxId as both Id and VoucherNumber and TransUpdateFlag
                    // false. Later edits and deletes depend on that shared number to find the
                    // SALES row.
                    InsertData(maxId.ToString(), distId.ToString(), maxId.ToString(), currDate.ToString(), custId.ToString(), itemId.ToString(), total.ToString(), free, vouchNo.ToString(), vouchDt.ToString(), custCode.ToString(), itemCode.ToString(), price, expiryDt.ToString(), lstEditDt.ToString(), isDel.ToString(), delDt.ToString(), false);
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : Insert MANUALSALESENTRY TABLE id=" + maxId.ToString() + ",distributorId=" + distId.ToString() + ",voucherNumber=" + maxId.ToString() + ",VoucherDate=" + currDate.ToString() + ",CustomerId=" + custId.ToString() + ",ItemId=" + itemId.ToString() + ",SaleQuantity=" + total.ToString() + ",FreeQuantity=" + free + ",ChalanNo=" + vouchNo.ToString() + ",ChalanDate=" + vouchDt.ToString() + ",CustomerCode=" + custCode.ToString() + ",ItemCode=" + itemCode.ToString() + ",PriceToStockiest=" + price + ",ExpiryDate=" + expiryDt.ToString() + ",LastEditDate=" + lstEditDt.ToString() + ",DeleteStatus=" + isDel.ToString() + ",LastDeleteDate=" + delDt.ToString(), DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    // SALES gets the same distributor, voucher number, date and values, with Flag
                    // "1" set inside InsertSales.
                    InsertSales(distId.ToString(), maxId.ToString(), currDate.ToString(), custId.ToString(), itemId.ToString(), total.ToString(), free, vouchNo.ToString(), vouchDt.ToString(), custCode.ToString(), itemCode.ToString(), price, expiryDt.ToString(), lstEditDt.ToString());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : INSERT INTO SALES TABLE distributorId=" + distId.ToString() + ",voucherNumber=" + maxId.ToString() + ",VoucherDate=" + currDate.ToString() + ",CustomerId=" + custId.ToString() + ",ItemId=" + itemId.ToString() + ",SaleQuantity=" + total.ToString() + ",FreeQuantity=" + free + ",ChalanNo=" + vouchNo.ToString() + ",ChalanDate=" + vouchDt.ToString() + ",CustomerCode=" + custCode.ToString() + ",ItemCode=" + itemCode.ToString() + ",PriceToStockiest=" + price + ",ExpiryDate=" + expiryDt.ToString() + ",LastEditDate=" + lstEditDt.ToString(), DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    BindData();
                    errLabel.ForeColor = System.Drawing.Color.Blue;
                    errLabel.Text = "Record inserted successfully.";
                }
                else
                {
                    errLabel.ForeColor = System.Drawing.Color.Red;
                    errLabel.Text = ("Please select relevant Customer.");
                    return;
                }
            }
            else
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = ("Please fill required fields.");
                return;
            }
        }
    }

    /// <summary>
    /// Inserts one SALES row by column position. The VALUES list supplies 15 values in a fixed
    /// order, so it has to match the table's column order and count, and the Flag column always
    /// receives "1".
    /// </summary>
    private void InsertSales(string distId, string vouchNo, string vouchDt, string custId, string itemId, string sQty, int fQty, string chalanNo, string chalanDt, string custCode, string itemCode, double priceToStock, string expiryDt, string lstEditDt)
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string query = "Insert into SALES values(@DistributorId,@VoucherNumber,@VoucherDate,@CustomerId,@ItemId,@SaleQuantity,@FreeQuantity,@ChalanNumber,@ChalanDate,@CustomerCode,@ItemCode,@PriceToStockiest,@ExpiryDate,@LastEditDate,@Flag)";

        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(query, CN))
            {
                CMD.Parameters.AddWithValue("@DistributorId", distId);
                CMD.Parameters.AddWithValue("@VoucherNumber", vouchNo);
                CMD.Parameters.AddWithValue("@VoucherDate", vouchDt);
                CMD.Parameters.AddWithValue("@CustomerId", custId);
                CMD.Parameters.AddWithValue("@ItemId", itemId);
                CMD.Parameters.AddWithValue("@SaleQuantity", sQty);
                CMD.Parameters.AddWithValue("@FreeQuantity", fQty);
                CMD.Parameters.AddWithValue("@ChalanNumber", chalanNo);
                CMD.Parameters.AddWithValue("@ChalanDate", chalanDt);
                CMD.Parameters.AddWithValue("@CustomerCode", custCode);
                CMD.Parameters.AddWithValue("@ItemCode", itemCode);
                CMD.Parameters.AddWithValue("@PriceToStockiest", priceToStock);
                CMD.Parameters.AddWithValue("@ExpiryDate", expiryDt);
                CMD.Parameters.AddWithValue("@LastEditDate", lstEditDt);
                CMD.Parameters.AddWithValue("@Flag", "1");
                CMD.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Inserts one MANUALSALESENTRY row by column position with 18 values in a fixed order, which
    /// has to match the table's column order. UpdateCustomer and gdv_RowCommand both supply the Id,
    /// because the statement gives no column list.
    /// </summary>
    private void InsertData(string id, string distId, string vouchNo, string vouchDt, string custId, string itemId, string sQty, int fQty, string chalanNo, string chalanDt, string custCode, string ItemCode, double priceToStock, string expiryDt, string lstEditDt, string isDel, string delDt, bool transFlag)
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string query = "Insert into MANUALSALESENTRY values(@Id,@DistributorId,@VoucherNumber,@VoucherDate,@CustomerId,@ItemId,@SaleQuantity,@FreeQuantity,@ChalanNumber,@ChalanDate,@CustomerCode,@ItemCode,@PriceToStockiest,@ExpiryDate,@LastEditDate,@IsDelete,@DeleteDate,@TransUpdateFlag)";

        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(query, CN))
            {
                CMD.Parameters.AddWithValue("@Id", id);
                CMD.Parameters.AddWithValue("@DistributorId", distId);
                CMD.Parameters.AddWithValue("@VoucherNumber", vouchNo);
                CMD.Parameters.AddWithValue("@VoucherDate", vouchDt);
                CMD.Parameters.AddWithValue("@CustomerId", custId);
                CMD.Parameters.AddWithValue("@ItemId", itemId);
                CMD.Parameters.AddWithValue("@SaleQuantity", sQty);
                CMD.Parameters.AddWithValue("@FreeQuantity", fQty);
                CMD.Parameters.AddWithValue("@ChalanNumber", chalanNo);
                CMD.Parameters.AddWithValue("@ChalanDate", chalanDt);
                CMD.Parameters.AddWithValue("@CustomerCode", custCode);
                CMD.Parameters.AddWithValue("@ItemCode", ItemCode);
                CMD.Parameters.AddWithValue("@PriceToStockiest", priceToStock);
                CMD.Parameters.AddWithValue("@ExpiryDate", expiryDt);
                CMD.Parameters.AddWithValue("@LastEditDate", lstEditDt);
                CMD.Parameters.AddWithValue("@IsDelete", isDel);
                CMD.Parameters.AddWithValue("@DeleteDate", delDt);
                CMD.Parameters.AddWithValue("@TransUpdateFlag", transFlag);
                CMD.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Goes to the first day of the month, adds one month, then steps back one day. For example, a
    /// date in a 30-day month gives day 30, and February of a leap year gives day 29; the time of
    /// day is always midnight.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
        return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
    }

    /// <summary>
    /// Checks the selections in order (distributor, month, year, then the input for the chosen
    /// criterion) and calls LoadSales only when they pass. The first failing check puts its message
    /// in errLbl.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        errLbl.Text = "";
        // Placeholders are detected by their text, so these strings must match the texts inserted
        // when the lists are filled.
        if (ddlDist.SelectedItem.ToString() == "Select Distributor")
        {
            errLbl.Text = ("Please select Distributor");
        }
        else if (ddlMonth.SelectedItem.ToString() == "Select Month")
        {
            errLbl.Text = ("Please select Month");
        }
        else if (ddlYear.SelectedItem.ToString() == "Select YEAR")
        {
            errLbl.Text = ("Please select YEAR");
        }
        else if (rbCriteria.SelectedIndex.ToString() == "0")
        {
            if (txtCustHistory.Text == "")
            {
                errLbl.Text = ("Please search Customer");
            }
            else
            {
                LoadSales();
            }
        }
        else if (rbCriteria.SelectedIndex.ToString() == "1")
        {
            if (ddlFill.SelectedItem.ToString() == "Select BRAND")
            {
                errLbl.Text = ("Please select BRAND");
            }
            else
            {
                LoadSales();
            }
        }
        else if (rbCriteria.SelectedIndex.ToString() == "2")
        {
            if (ddlFill.SelectedItem.ToString() == "Select ITEM")
            {
                errLbl.Text = ("Please select Select ITEM");
            }
            else
            {
                LoadSales();
            }
        }
        else
        {
            // With no criterion selected, SelectedIndex is -1 and every active row of the
            // distributor for the month is loaded.
            LoadSales();
        }
        // The audit entry is written on every click, including when a validation message stopped
        // the load.
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Viewed OnlineEntry Report ", DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
    }

    /// <summary>
    /// Shows or hides grid columns 0 to 7 from the distributor's DistributorFileTypeSettings flags
    /// and the active filter. Column 1 is decided twice: first by the Item flag, then finally by
    /// the BRAND block at the end.
    /// </summary>
    private void getHideColumnsTrue()
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and Party = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                party = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        // Column 0 shows only when the Party flag is set and the grid is not already filtered to
        // one customer.
        if (party == 0)
        {
            gdv.Columns[0].Visible = false;
        }
        else
        {
            if (grdParty == 1)
            {
                gdv.Columns[0].Visible = false;
            }
            else
            {
                gdv.Columns[0].Visible = true;
            }
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and Item = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                item = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        // First pass for column 1: hidden when the Item flag is missing or the grid is filtered to
        // one item. The BRAND block at the end sets it again.
        if (item == 0)
        {
            gdv.Columns[1].Visible = false;
        }
        else
        {
            if (grdItem == 1)
            {
                gdv.Columns[1].Visible = false;
            }
            else
            {
                gdv.Columns[1].Visible = true;

            }
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and QtyType = '11' and DistributorId = @DistributorId and SaleQuantity = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                sQty = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        // The QtyType '11' count controls columns 2 and 3 together.
        if (sQty == 0)
        {
            gdv.Columns[2].Visible = false;
            gdv.Columns[3].Visible = false;
        }
        else
        {
            gdv.Columns[2].Visible = true;
            gdv.Columns[3].Visible = true;
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and QtyType = '12' and DistributorId = @DistributorId and SaleQuantity = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                sQtyC = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        // When the QtyType '11' count is 0, column 3 is shown again if the QtyType '12' count is
        // non-zero. For example, counts 0 and 1 hide column 2 and show column 3.
        if (sQty == 0)
        {
            if (sQtyC == 0)
            {
                gdv.Columns[3].Visible = false;
            }
            else
            {
                gdv.Columns[3].Visible = true;
            }
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and FreeQuantity = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                fQty = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        // Column 4 follows the FreeQuantity flag.
        if (fQty == 0)
        {
            gdv.Columns[4].Visible = false;
        }
        else
        {
            gdv.Columns[4].Visible = true;
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and Chalan = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                chalanNo = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        if (chalanNo == 0)
        {
            gdv.Columns[5].Visible = false;
        }
        else
        {
            gdv.Columns[5].Visible = false;
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and ChalanDate = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                chalanDt = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        if (chalanDt == 0)
        {
            gdv.Columns[6].Visible = false;
        }
        else
        {
            gdv.Columns[6].Visible = false;
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and Price = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                price = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        // Column 7 follows the Price flag; the count is stored in the page-level price field.
        if (price == 0)
        {
            gdv.Columns[7].Visible = false;
        }
        else
        {
            gdv.Columns[7].Visible = true;
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = @DistributorId and BRAND = 'true'";
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", ddlDist.SelectedValue);
                brand = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        // Final rule for column 1. Without the BRAND flag it repeats the Item rule; with the BRAND
        // flag it is shown unless the brand filter is active, whatever the Item flag says.
        if (brand == 0)
        {
            if (item == 0)
            {
                gdv.Columns[1].Visible = false;
            }
            else if (grdItem == 1)
            {
                gdv.Columns[1].Visible = false;
            }
            else
            {
                gdv.Columns[1].Visible = true;
            }
        }
        else if (grdBrand == 1)
        {
            gdv.Columns[1].Visible = false;

        }
        else
        {
            gdv.Columns[1].Visible = true;
        }
    }

    /// <summary>
    /// Resets the search text, filter list, distributor selection, radio selection, grid and
    /// panels, without changing the static filter flags.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        errLbl.Text = "";
        errLabel.Text = "";
        txtCustHistory.Text = "";

        ddlFill.Items.Clear();
        ddlDist.SelectedIndex = 0;
        rbCriteria.ClearSelection();
        ClearGrid();
        allPanel.Visible = false;
        custPanel.Visible = false;
        monthPanel.Visible = false;
    }

    /// <summary>
    /// Empties the grid. It runs a top-1 query for the current month to get a table with the grid's
    /// columns, then binds only the rows that match "1=-1", which is none.
    /// </summary>
    private void ClearGrid()
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string date1;
        System.DateTime Now = System.DateTime.Now;
        date1 = Now.ToString();
        string lDoM = LastDayOfMonthFromDateTime(DateTime.Parse(date1.ToString())).ToString("yyyy-MM-dd");
        string SqlStatement = "";

        // The date here comes from the current date, not from the chosen month and year; the rows
        // are discarded anyway.
        SqlStatement = "select top 1 M.ID, RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, i.ItemId, i.Item as Item, m.SaleQuantity, M.FreeQuantity, M.ChalanNumber, M.ChalanDate, M.CustomerCode, M.ItemCode, M.PriceToStockiest from MANUALSALESENTRY M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = '" + lDoM.ToString() + "' and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ORDER BY M.ID ";
        DataSet data_Set = new DataSet();
        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(SqlStatement, CN))
            {
                SqlDataAdapter DataAdapt = new SqlDataAdapter(CMD);
                DataAdapt.Fill(data_Set);
            }
        }
        System.Data.DataTable dataSource = data_Set.Tables[0];
        // DataTable.Select with a condition that is never true returns an empty row array, so the
        // grid binds with no data rows.
        gdv.DataSource = dataSource.Select("1=-1");
        gdv.DataBind();
    }
    /// <summary>
    /// Changing the filter, month or year empties the grid, so rows loaded for the previous choice
    /// are never shown beside the new choice.
    /// </summary>
    protected void ddlFill_SelectedIndexChanged(object sender, EventArgs e)
    {
        ClearGrid();
    }
    protected void ddlMonth_SelectedIndexChanged(object sender, EventArgs e)
    {
        ClearGrid();
    }
    protected void ddlYear_SelectedIndexChanged(object sender, EventArgs e)
    {
        ClearGrid();
    }
    /// <summary>
    /// Counts active MANUALSALESENTRY rows matching the distributor, the date part, the customer,
    /// the item, the sale quantity and the price. It returns the raw count, and callers act only on
    /// a count of exactly 1. Free quantity is not compared.
    /// </summary>
    private int checkDuplicateEntry(string distId, string currDate, string custId, string ItemId, string saleQty, double priceToStock)
    {
        string SQLConString = ConfigurationSettings.AppSettings["SqlConnectionString"];

        Query = "";
        // The date is matched as the yyyy-mm-dd text from style 120 on both sides, so the time
        // part of either value never matters.
        Query = "select COUNT(Id) from dbo.MANUALSALESENTRY where DistributorId = @DistributorId and IsDelete = 'false' and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@VoucherDate,120) and CustomerId = @CustomerId and ItemId = @ItemId and SaleQuantity = @SaleQuantity and PriceToStockiest = @PriceToStockiest ";

        using (SqlConnection CN = new SqlConnection(SQLConString))
        {
            CN.Open();
            using (SqlCommand CMD = new SqlCommand(Query, CN))
            {
                CMD.CommandType = CommandType.Text;
                CMD.Parameters.AddWithValue("@DistributorId", distId);
                CMD.Parameters.AddWithValue("@VoucherDate", currDate);
                CMD.Parameters.AddWithValue("@CustomerId", custId);
                CMD.Parameters.AddWithValue("@ItemId", ItemId);
                CMD.Parameters.AddWithValue("@SaleQuantity", saleQty);
                CMD.Parameters.AddWithValue("@PriceToStockiest", priceToStock);
                returnValue = Convert.ToInt32(CMD.ExecuteScalar());
            }
            CN.Close();
        }
        return returnValue;
    }
    protected void btnProcessData_Click(object sender, EventArgs e)
    {
        string cs = ConfigurationSettings.AppSettings["SqlConnectionString"];

        SqlConnection myConnection = new SqlConnection(cs);
        myConnection.Open();
        SqlCommand myCommand = new SqlCommand("prNEWCHANGE_ManualSalesUpdates", myConnection);
        myCommand.CommandType = CommandType.StoredProcedure;
        // CommandTimeout 0 lets the procedure run without a client-side time limit.
        myCommand.CommandTimeout = 0;
        SqlParameter parameter = myCommand.Parameters.Add("@SuccessFlag", SqlDbType.NVarChar, 15);
        parameter.Direction = ParameterDirection.Output;
        myCommand.ExecuteNonQuery();
        // Only the text "1" counts as success. A DBNull output prints as an empty string and
        // reports failure, and the failure message keeps the label's current color.
        if (parameter.Value.ToString() == "1")
        {
            errLbl.Text = ("Transaction posting successful ");
            errLbl.ForeColor = System.Drawing.Color.Green;
        }
        else
        {
            errLbl.Text = ("Transaction posting failed ");
        }
        myConnection.Close();
    }
}
