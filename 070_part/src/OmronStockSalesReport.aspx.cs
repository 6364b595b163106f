/*
 * Builds a monthly stock-and-sales report page. The user narrows a region, state, city,
 * distributor and product cascade, then runs a stored procedure over one calendar month. Each
 * dropdown change handler opens a new ODBC connection into the shared con field, fills the next
 * list through NewFillCombo, and resets or disables the lists below it, so the lists must be
 * chosen top to bottom. The OK handler calls the procedure over a SQL Server connection, appends
 * two total rows and keeps the result in Session["dsReport"]. The grid pager handlers and the
 * export handler read back that session DataSet, so they only have data after OK has succeeded in
 * the same session.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Smile.net;
using System.Data.Odbc;
using System.IO;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using prjCommonUtility;
using System.Data.SqlClient;

public partial class OmronStockSalesReport : System.Web.UI.Page
{
    /// <summary>
    /// Shared by Page_Load and every cascade handler; each of them assigns a new connection here,
    /// opens it, and closes it in its own finally block.
    /// </summary>
    private OdbcConnection con;
    GenClass genObj = new GenClass();
    #region Variable_Declaration
    /// <summary>
    /// Receives the report DataSet that the pager handlers read back from session before rebinding
    /// the grid.
    /// </summary>
    DataSet oDS = new DataSet();
    DataTable dtCr;
    string query;
    /// <summary>
    /// Scratch holders reused by each handler: the DataSet returned by NewFillCombo and the one
    /// named table taken from it.
    /// </summary>
    DataSet dsCriteria;
    int NextMonth, FirstMonth;
    string connection;

    #endregion
    /// <summary>
    /// Used both for writing the log in every catch block and for building the Excel markup in
    /// Export_Click.
    /// </summary>
    Export exp = new Export();
    string strLoginId = "";
   
    string strAreaId = "";
    
    protected void Page_Load(object sender, EventArgs e)
    {
        // A direct cast of a missing session key yields null here rather than throwing.
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        // The pager controls are hidden on every request; btnOk_Click and the pager handlers show
        // them again after binding, because the handlers run after Page_Load.
        navigatorSetting(false);
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // A zero timeout lets Open wait without limit instead of failing after a fixed delay.
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand cmdfillCrit = new OdbcCommand();
            // The region list is loaded only on the first request; postbacks keep the bound items
            // and the user's selection in view state, and reloading here would reset that
            // selection.
            if (!Page.IsPostBack)
            {
                query = "";
                // Each region's AREAID becomes the value that ddlregion_SelectedIndexChanged binds
                // against AreaLevelMaster.cityid.
                query = "select AREAID, AREANAME from VW_AREATREE where LevelID = '0000000004'";
                cmdfillCrit = new OdbcCommand(query, con);
                dsCriteria = NewFillCombo("Region", cmdfillCrit);
                dtCr = dsCriteria.Tables["Region"];
                ddlregion.DataSource = dtCr;
                ddlregion.DataTextField = "AREANAME";
                ddlregion.DataValueField = "AREAID";
                ddlregion.DataBind();
                // Substring(0, Length) yields the whole label text, so a label of "Region" gives
                // the prompt "Select Region". btnOk_Click detects "no choice" by comparing against
                // exactly that literal, so the label text must stay in step with it.
                ddlregion.Items.Insert(0, "Select " + lblregion.Text.Substring(0, lblregion.Text.Length));
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged; the page still renders, and the region list may be empty.
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

        }
        
    }
    #region Web Form Designer generated code
    /// <summary>
    /// Wires the Export click and Load handlers through InitializeComponent before the base OnInit
    /// runs.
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
    ///        Required method for Designer support - do not modify
    ///        the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Loads the state list with the zones whose cityid equals the chosen region's AREAID, then
    /// resets city, distributor and product so that none keeps a choice made under the previous
    /// region.
    /// </summary>
    protected void ddlregion_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand cmdfillCrit = new OdbcCommand();
            // If the prompt item is chosen, its value equals its text because it was inserted as a
            // plain string, so the query matches no zone and the state list ends up holding only
            // its prompt.
            string ParentID = ddlregion.SelectedItem.Value;
            query = "";
            query = "select distinct zone, zoneid from AreaLevelMaster where cityid = ?  order by zone";
            cmdfillCrit = new OdbcCommand(query, con);
            // ODBC binds the ? placeholders by position, so the parameter name here has no effect
            // on binding, and the order of Add calls must follow the placeholders.
            cmdfillCrit.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = ParentID;
            dsCriteria = NewFillCombo("State", cmdfillCrit);
            dtCr = dsCriteria.Tables["State"];
            ddlstate.DataSource = dtCr;
            ddlstate.DataTextField = "zone";
            ddlstate.DataValueField = "zoneid";
            ddlstate.DataBind();
            ddlstate.Items.Insert(0, "Select " + lblstate.Text.Substring(0, lblstate.Text.Length));
            ddlstate.Enabled = true;
            // Nulling DataSource without rebinding, and clearing the selection, leave the old
            // items in place; the lower lists only stop being usable because they are disabled,
            // until a later handler binds them again.
            ddlcity.DataSource = null;
            ddlcity.ClearSelection();
            ddlcity.Enabled = false;
            ddlcity.SelectedIndex = -1;
            ddldistributor.DataSource = null;
            ddldistributor.ClearSelection();
            ddldistributor.Enabled = false;
            ddlproduct.DataSource = null;
            ddlproduct.ClearSelection();
            ddlproduct.Enabled = false;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :ddlregion_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

        }
    }
    /// <summary>
    /// Loads the city list with the subzones of the chosen zone and disables distributor and
    /// product until a city is picked.
    /// </summary>
    protected void ddlstate_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand cmdfillCrit = new OdbcCommand();
            string ParentID = ddlstate.SelectedItem.Value;
            query = "";
            query = "select distinct subzone, subzoneid from AreaLevelMaster where zoneid = ?  order by subzone";
            cmdfillCrit = new OdbcCommand(query, con);
            cmdfillCrit.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = ParentID;
            dsCriteria = NewFillCombo("City", cmdfillCrit);
            dtCr = dsCriteria.Tables["City"];
            ddlcity.DataSource = dtCr;
            ddlcity.DataTextField = "subzone";
            ddlcity.DataValueField = "subzoneid";
            ddlcity.DataBind();
            // Index 0 is the prompt and index 1 is "All". The value of "All" is its own text, and
            // ddlcity_SelectedIndexChanged, ddldistributor_SelectedIndexChanged and btnOk_Click
            // all branch on that literal.
            ddlcity.Items.Insert(0, "Select City");
            ddlcity.Items.Insert(1, "All");
            ddlcity.Enabled = true;
            ddldistributor.DataSource = null;
            ddldistributor.ClearSelection();
            ddldistributor.Enabled = false;
            ddlproduct.DataSource = null;
            ddlproduct.ClearSelection();
            ddlproduct.Enabled = false;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :ddlstate_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

        }
    }
    /// <summary>
    /// Loads both the distributor list and the product list, either for one subzone or, when "All"
    /// is chosen, for every subzone of the selected zone.
    /// </summary>
    protected void ddlcity_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand cmdfillCrit = new OdbcCommand();
            string ParentID = ddlcity.SelectedItem.Value;
            // The state's display text, not its id, becomes the product filter when all cities are
            // chosen.
            string parentSAreaId = ddlstate.SelectedItem.Text;
            query = "";
            if (ParentID != "All")
            {
                // For a single city, distributors are matched on areaid equal to the chosen
                // subzone id.
                query = "select distinct ERPCode,Distributor from pDistributor where areaid = ? order by distributor";
                cmdfillCrit = new OdbcCommand(query, con);
                cmdfillCrit.Parameters.Add(new OdbcParameter("areaid", OdbcType.VarChar)).Value = ParentID;
            }
            else
            {
                // For "All", distributors in any subzone of the chosen zone id are included, bound
                // through the state's value rather than its text.
                query = "select distinct ERPCode,Distributor from pDistributor where areaid in (select distinct subzoneid from AreaLevelMaster where zoneid = ?) order by distributor";
                cmdfillCrit = new OdbcCommand(query, con);
                cmdfillCrit.Parameters.Add(new OdbcParameter("zoneid", OdbcType.VarChar)).Value = ddlstate.SelectedItem.Value;
            }
                dsCriteria = NewFillCombo("Distributor", cmdfillCrit);
                dtCr = dsCriteria.Tables["Distributor"];
                ddldistributor.DataSource = dtCr;
                ddldistributor.DataTextField = "Distributor";
                ddldistributor.DataValueField = "ERPCode";
                ddldistributor.DataBind();
                // "All" is placed first and preselected; btnOk_Click turns a selected "All" into
                // an empty distributor filter.
                ddldistributor.Items.Insert(0, "All");
                ddldistributor.Enabled = true;
                ddldistributor.SelectedIndex = 0;
            
            if (ParentID != "All")
            {
                // Products are the items that occur in opening stock, other transactions,
                // purchases or sales for distributors whose Area matches the filter. Each
                // distributor's UnkItemId is excluded, and the UNIONs remove duplicate
                // distributor-item pairs before the distinct item list is taken.
                query = "select ItemId, Item from PItem where ItemId in (select distinct ItemId from " +
                "(select OPENINGSTOCK.distributorid, itemid from OPENINGSTOCK, PDistributor where OPENINGSTOCK.DistributorId= PDistributor.DistributorId " +
                 "and  openingstock.DistributorId in (select distributorid from pdistributor where Area = ?) and ItemId != PDistributor.UnkItemId " +
                "union " +
                "select OTHERTRANSACTION.distributorid,itemid from OTHERTRANSACTION, PDistributor " +
                "where OTHERTRANSACTION.DistributorId = PDistributor.DistributorId and OTHERTRANSACTION.distributorid in (select distributorid from pdistributor where Area = ?)  and ItemId != PDistributor.UnkItemId " +
                "union " +
                "select PURCHASES.distributorid,itemid from PURCHASES , PDistributor where PURCHASES.DistributorId = PDistributor.DistributorId " +
                "and PURCHASES.distributorid in (select distributorid from pdistributor where Area = ?)  and ItemId != PDistributor.UnkItemId " +
                "union " +
                "select SALES.distributorid,itemid from SALES , PDistributor where SALES.DistributorId = PDistributor.DistributorId " +
                "and SALES.distributorid in (select distributorid from pdistributor where Area = ?) and ItemId != PDistributor.UnkItemId) as Ids)";
            }
            else
            {
                // Identical to the branch above except that distributors are matched on the zone
                // column instead of Area.
                query = "select ItemId, Item from PItem where ItemId in (select distinct ItemId from " +
                "(select OPENINGSTOCK.distributorid, itemid from OPENINGSTOCK, PDistributor where OPENINGSTOCK.DistributorId= PDistributor.DistributorId " +
                 "and  openingstock.DistributorId in (select distributorid from pdistributor where zone = ?) and ItemId != PDistributor.UnkItemId " +
                "union " +
                "select OTHERTRANSACTION.distributorid,itemid from OTHERTRANSACTION, PDistributor " +
                "where OTHERTRANSACTION.DistributorId = PDistributor.DistributorId and OTHERTRANSACTION.distributorid in (select distributorid from pdistributor where zone = ?)  and ItemId != PDistributor.UnkItemId " +
                "union " +
                "select PURCHASES.distributorid,itemid from PURCHASES , PDistributor where PURCHASES.DistributorId = PDistributor.DistributorId " +
                "and PURCHASES.distributorid in (select distributorid from pdistributor where zone = ?)  and ItemId != PDistributor.UnkItemId " +
                "union " +
                "select SALES.distributorid,itemid from SALES , PDistributor where SALES.DistributorId = PDistributor.DistributorId " +
                "and SALES.distributorid in (select distributorid from pdistributor where zone = ?) and ItemId != PDistributor.UnkItemId) as Ids)";
            }

            // A new command replaces the distributor command, so none of that command's parameters
            // carry over.
            cmdfillCrit = new OdbcCommand(query, con);
            // With a city chosen, its text fills all four Area placeholders; with "All", the state
            // text fills the four zone placeholders instead.
            string itemFilter = (ParentID != "All") ? ddlcity.SelectedItem.Text : parentSAreaId;
            // One parameter per union branch, added in placeholder order; a count other than four
            // would leave placeholders unbound or overfilled.
            for (int i = 0; i < 4; i++)
            {
                cmdfillCrit.Parameters.Add(new OdbcParameter("Filter" + i, OdbcType.VarChar)).Value = itemFilter;
            }
            dsCriteria = NewFillCombo("PItem", cmdfillCrit);
            dtCr = dsCriteria.Tables["PItem"];
            ddlproduct.DataSource = dtCr;
            ddlproduct.DataTextField = "Item";
            ddlproduct.DataValueField = "ItemId";
            ddlproduct.DataBind();
            ddlproduct.Items.Insert(0, "All");
            // Selecting "All" here makes the default product choice "no product filter" in
            // btnOk_Click.
            ddlproduct.SelectedIndex = 0;
            ddlproduct.Enabled = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :ddlcity_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

        }
    }
    /// <summary>
    /// Reloads the product list when the distributor changes: for one distributor, its linked
    /// items; for "All", items with activity in the current city or zone.
    /// </summary>
    protected void ddldistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand cmdfillCrit = new OdbcCommand();
            string ParentID = String.Empty;
            // An empty list leaves ParentID empty, which is not "All", so the single-distributor
            // query runs with an empty ERP code and returns no items.
            if (ddldistributor.SelectedItem != null)
                ParentID = ddldistributor.SelectedItem.Value;
            query = "";
            if (ParentID != "All")
            {
                // The inner subquery uses =, so it must return at most one PDistributor row per
                // ERPCode, or the database raises an error that is then logged.
                query = "select ItemId, Item from PItem where ItemId in (select TargetId from ItemLink where DistributorId = (select distributorid from PDistributor where ERPCode = ?))";
            }
            else
            {
                query = "select ItemId, Item from PItem where ItemId in (select distinct ItemId from " +
                "(select OPENINGSTOCK.distributorid, itemid from OPENINGSTOCK, PDistributor where OPENINGSTOCK.DistributorId= PDistributor.DistributorId " +
                 "and openingstock.DistributorId in (select distributorid from pdistributor where Area = ?) and ItemId != PDistributor.UnkItemId " +
                "union " +
                "select OTHERTRANSACTION.distributorid,itemid from OTHERTRANSACTION, PDistributor " +
                "where OTHERTRANSACTION.DistributorId = PDistributor.DistributorId and OTHERTRANSACTION.distributorid in (select distributorid from pdistributor where Area = ?)  and ItemId != PDistributor.UnkItemId " +
                "union " +
                "select PURCHASES.distributorid,itemid from PURCHASES , PDistributor where PURCHASES.DistributorId = PDistributor.DistributorId " +
                "and PURCHASES.distributorid in (select distributorid from pdistributor where Area = ?)  and ItemId != PDistributor.UnkItemId " +
                "union " +
                "select SALES.distributorid,itemid from SALES , PDistributor where SALES.DistributorId = PDistributor.DistributorId " +
                "and SALES.distributorid in (select distributorid from pdistributor where Area = ?) and ItemId != PDistributor.UnkItemId) as Ids)";
            }
            // The command is built before the placeholder rewrite below, so that rewrite has to
            // assign CommandText as well as query.
            cmdfillCrit = new OdbcCommand(query, con);
            if (ParentID != "All")
            {
                cmdfillCrit.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = ParentID;
            }
            else
            {
                // The "All" product query repeats the area placeholder four times, once per union
                // branch, so four parameters with the city text, or the state text when every city
                // is chosen, are added in the same order.
                if (ddlcity.SelectedItem.Value == "All")
                    cmdfillCrit.CommandText = query = query.Replace("where Area = ?", "where zone = ?");
                string areaFilter = (ddlcity.SelectedItem.Value != "All") ? ddlcity.SelectedItem.Text : ddlstate.SelectedItem.Text;
                for (int i = 0; i < 4; i++)
                {
                    cmdfillCrit.Parameters.Add(new OdbcParameter("Area" + i, OdbcType.VarChar)).Value = areaFilter;
                }
            }
            dsCriteria = NewFillCombo("PItem", cmdfillCrit);
            dtCr = dsCriteria.Tables["PItem"];
            ddlproduct.DataSource = dtCr;
            ddlproduct.DataTextField = "Item";
            ddlproduct.DataValueField = "ItemId";
            ddlproduct.DataBind();
            ddlproduct.Items.Insert(0, "All");
            ddlproduct.Enabled = true;
        }
        catch (Exception ex)
        {
            // Entries logged from this handler carry the ddlcity_SelectedIndexChanged label.
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :ddlcity_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }

        }
    }
    /// <summary>
    /// Validates the cascade, builds comma-joined distributor and product filters, runs the report
    /// procedure for one month, appends a quantity-total row and a value-total row, then binds the
    /// grid and stores the result for paging and export.
    /// </summary>
    protected void btnOk_Click(object sender, EventArgs e)
    {
        SqlConnection cn = null;
        try
        {
            cn = new SqlConnection((ConfigurationSettings.AppSettings["SqlConnectionString"]));
            // The grid is hidden first, so an empty or failed run does not leave the previous
            // report on screen.
            dgItemGroup.Visible = false;
            cn.Open();
            DataSet oDSProResult = new DataSet();
            string parentRegion = ddlregion.SelectedItem.Text;
            string parentState = ddlstate.SelectedItem.Text;
            string parentCity = ddlcity.SelectedItem.Text;

            // Missing choices are detected by the prompt texts, not by index; the city prompt
            // "Select City" is the literal inserted by ddlstate_SelectedIndexChanged.
            if (parentCity.Equals("Select City") || parentState.Equals("Select State") || parentRegion.Equals("Select Region"))
            {
                // Only visibility changes here, so the message shows whatever text errmsg
                // currently holds.
                errmsg.Visible = true;
            }
            else
            {
                errmsg.Visible = false;
                string pERPCode = string.Empty;
                // Every selected item contributes its value; for example, codes A1 and B2 give
                // "A1,B2," before the trailing comma is trimmed.
                foreach (ListItem li in ddldistributor.Items)
                {
                    if (li.Selected)
                    {
                        pERPCode = pERPCode + li.Value + ",";
                    }
                }
                pERPCode = pERPCode.TrimEnd(',');
                // The whole filter becomes empty whenever the joined text contains "All", even if
                // other distributors were selected with it.
                if (pERPCode.Contains("All"))
                {
                    pERPCode = "";
                }
                string pItemId = string.Empty;

                foreach (ListItem li in ddlproduct.Items)
                {
                    if (li.Selected)
                    {
                        // Products are joined by their display text, not by ItemId, so the
                        // procedure receives item names.
                        pItemId = pItemId + li.Text + ",";
                    }
                }
                pItemId = pItemId.TrimEnd(',');
                if (pItemId.Contains("All"))
                {
                    pItemId = "";
                }
                // The period text is split on '-', giving the month first and the year second;
                // text with no dash or non-numeric parts throws, and the exception is caught and
                // logged below.
                string query = txtperiod.Text;
                int m = Convert.ToInt32(query.Split('-')[0]);
                int Y = Convert.ToInt32(query.Split('-')[1]);
                DateTime date = new DateTime(Y, m, 1);
                string fromdate = date.Date.ToString("MMM dd, yyyy");
                // The end date is the first day of the following month minus one day, so month 2
                // yields the 28th or 29th depending on the year.
                string toDate = date.AddMonths(1).AddDays(-1).ToString("MMM dd, yyyy");
                // Both dates are passed as formatted strings into SmallDateTime parameters, along
                // with state and city names as text.
                SqlCommand cmd = new SqlCommand("prOmronStockAndSalesReport", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add(new SqlParameter("@state", SqlDbType.VarChar)).Value = parentState;
                cmd.Parameters.Add(new SqlParameter("@city", SqlDbType.VarChar)).Value = parentCity; ;
                cmd.Parameters.Add(new SqlParameter("@ERPCode", SqlDbType.VarChar)).Value = pERPCode;
                cmd.Parameters.Add(new SqlParameter("@Item", SqlDbType.VarChar)).Value = pItemId;
                cmd.Parameters.Add(new SqlParameter("@fromdate", SqlDbType.SmallDateTime)).Value = fromdate;
                cmd.Parameters.Add(new SqlParameter("@todate", SqlDbType.SmallDateTime)).Value = toDate;
                cmd.Parameters.Add(new SqlParameter("@UOMId", SqlDbType.Int)).Value = 1;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                // A zero CommandTimeout lets the procedure run without a time limit.
                adapter.SelectCommand.CommandTimeout = 0;
                adapter.Fill(oDSProResult);

                int intIndex;
                DataRow dr;
                if (oDSProResult.Tables[0].Rows.Count >= 1)
                {
                    dr = oDSProResult.Tables[0].NewRow();
                    dr[0] = "Qty Total";
                    
                    dr[4] = Convert.ToDouble(oDSProResult.Tables[0].Compute("SUM(OpeningStock)", string.Empty));
                    dr[5] = Convert.ToDouble(oDSProResult.Tables[0].Compute("SUM(Purchase)", string.Empty));
                    dr[6] = Convert.ToDouble(oDSProResult.Tables[0].Compute("SUM(PurchaseFreeQty)", string.Empty));
                    dr[7] = Convert.ToDouble(oDSProResult.Tables[0].Compute("SUM(PurchaseReturnQty)", string.Empty));
                    dr[8] = Convert.ToDouble(oDSProResult.Tables[0].Compute("SUM(Total)", string.Empty));
                    dr[9] = Convert.ToDouble(oDSProResult.Tables[0].Compute("SUM(SalesQty)", string.Empty));
                    dr[10] = Convert.ToDouble(oDSProResult.Tables[0].Compute("SUM(SalesReturnQty)", string.Empty));
                    dr[11] = Convert.ToDouble(oDSProResult.Tables[0].Compute("SUM(SalesFreeQty)", string.Empty));
                    dr[12] = Convert.ToDouble(oDSProResult.Tables[0].Compute("SUM(ClosingQty)", string.Empty));
                    dr[13] = Convert.ToDouble(oDSProResult.Tables[0].Compute("SUM(ClosingValue)", string.Empty));
                    // Inserting at Select().Length, the current row count, appends the row at the
                    // end of the table.
                    oDSProResult.Tables[0].Rows.InsertAt(dr, oDSProResult.Tables[0].Select().Length);

                    double OpeningStockValue=0;
                    double PurchaseValue = 0;
                    double PurchaseFreeValue = 0;
                    double PurchaseReturnValue = 0;
                    double TotalValue = 0;
                    double SalesValue = 0;
                    double SalesReturnValue = 0;
                    double SalesFreeValue = 0;
                    double ClosingValue =0;
                    // The loop stops one short of Count, which skips the "Qty Total" row just
                    // appended; with 3 data rows plus the total, indexes 0 to 2 are processed.
                    for(intIndex=0;intIndex<oDSProResult.Tables[0].Rows.Count-1;intIndex++)
                    {
                        DataRow dataRow = oDSProResult.Tables[0].Rows[intIndex];
                        // Each value is column 3 times the quantity, summed over the rows; a row
                        // with 10 in column 3 and an opening stock of 5 adds 50.
                        OpeningStockValue+=Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[4]);
                        PurchaseValue+=Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[5]);
                        PurchaseFreeValue+=Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[6]);
                        PurchaseReturnValue+=Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[7]);
                        TotalValue+=Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[8]);
                        SalesValue+=Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[9]);
                        SalesReturnValue+=Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[10]);
                        SalesFreeValue+=Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[11]);
                        ClosingValue+=Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[12]);
                    }

                    dr = oDSProResult.Tables[0].NewRow();
                    dr[0] = "Qty Total Value";
                    dr[4] = OpeningStockValue;
                    dr[5] = PurchaseValue;
                    dr[6] = PurchaseFreeValue;
                    dr[7] = PurchaseReturnValue;
                    dr[8] = TotalValue;
                    dr[9] = SalesValue;
                    dr[10] = SalesReturnValue;
                    dr[11] = SalesFreeValue;
                    dr[12] = ClosingValue;
                    // This value row is appended after the quantity total, so both total rows are
                    // in the session copy and appear on the last grid page and in the export.
                    oDSProResult.Tables[0].Rows.InsertAt(dr, oDSProResult.Tables[0].Select().Length);      

                    dgItemGroup.DataSource = oDSProResult.Tables[0];
                    // Stored before binding so that the pager handlers and Export_Click can rebind
                    // or export the same table without calling the procedure again.
                    Session["dsReport"] = oDSProResult;
                    dgItemGroup.DataBind();
                    if (dgItemGroup.Items.Count > 0)
                        navigatorSetting(true);
                    dgItemGroup.Visible = true;
                    // Export is enabled only once a report with rows has been bound, since
                    // Export_Click reads Session["dsReport"].
                    Export.Enabled = true;
                }
                else
                {
                    // An empty result leaves the grid hidden and the previous session copy in
                    // place.
                    errmsg.Text = "No Data Found";
                    errmsg.Visible = true;
                }  
            }
        }
        catch (Exception ex)
        {
            // Any failure, including a bad period or a missing selection, is logged and leaves the
            // grid hidden.
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :btnOk_Click ", ex.ToString());
        }
        finally
        {
            // This closes the ODBC connection field and cn; on a request that only clicks OK the
            // field has just been opened and closed by Page_Load.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (cn != null)
            {
                cn.Dispose();
            }
        }

    }
    #region navigation
    /// <summary>
    /// Shows or hides all three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {

        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;

    }

    /// <summary>
    /// CommandArgument must hold a boxed int page index, or the cast throws. The whole session
    /// DataSet is rebound, so the grid shows its first table, including the two total rows.
    /// </summary>
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        dgItemGroup.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgItemGroup.DataSource = oDS;
        dgItemGroup.DataBind();
        navigatorSetting(true);
    }

    /// <summary>
    /// Same rebinding as the left pager: sets the page from the boxed int argument and rebinds the
    /// session DataSet.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgItemGroup.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgItemGroup.DataSource = oDS;
        dgItemGroup.DataBind();
        navigatorSetting(true);
    }

    /// <summary>
    /// Same rebinding as the left pager: sets the page from the boxed int argument and rebinds the
    /// session DataSet.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgItemGroup.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgItemGroup.DataSource = oDS;
        dgItemGroup.DataBind();
        navigatorSetting(true);
    }
    #endregion
    /// <summary>
    /// Fills a new DataSet from a command whose connection the caller has already opened, and
    /// writes progress markers to session so that the last ErrorPosition shows how far it got. An
    /// OdbcException is logged and an empty DataSet is returned, so the caller's Tables[name]
    /// lookup yields null and binds an empty list.
    /// </summary>
    public DataSet NewFillCombo(string tableName, System.Data.Odbc.OdbcCommand cmd)
    {
        DataSet oDS = new DataSet();
        try
        {
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            OdbcDataAdapter objDA = new OdbcDataAdapter(cmd);
            objDA.SelectCommand.CommandTimeout = 0;
            // An empty name lets the adapter use its default table name; the handlers always pass
            // a name and look the table up by it.
            if (tableName == "")
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                objDA.Fill(oDS);
            }
            else
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                objDA.Fill(oDS, tableName);
            }
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
           

        }
        catch (OdbcException Oe)
        {
           exp.WriteToLog("OmronStockSalesReport Class, FillCombo Function", Oe.ToString());
        }
        return oDS;
    }
    /// <summary>
    /// Writes the session report as Excel-style markup to a file beside the page, optionally
    /// converts it, and registers a startup script that opens the file in a new browser window.
    /// </summary>
    private void Export_Click(object sender, EventArgs e)
    {
        try
        {
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "OmronStockSalesReport Class, Export_Click Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "In Export_Click";
            exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() ", null);
             
            String CommonString = ""; string tab, filename, filepath, s;
            tab = "&nbsp;";
            // The name combines the session user name, a fixed tag and a timestamp to the second;
            // the hh format is 12-hour, so morning and evening exports at the same clock time get
            // the same name.
            filename = (string)Session["UserName"] + "_OmronSnSReport_" + (Convert.ToString(DateTime.Parse(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss"))) + ".xls";
            // MapPath resolves the bare file name against the current request's folder, which is
            // also where the relative URL in the popup script points.
            filepath = Server.MapPath(filename);
            // Any existing file is removed first because AppendText would otherwise add to it.
            if (System.IO.File.Exists(filepath))
            {
                System.IO.File.Delete(filepath);
            }
            exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() Path : ", filepath);

            StringWriter sw = new StringWriter();
            HtmlTextWriter htw = new HtmlTextWriter(sw);
            

            // The markup is built from the CompName setting, the heading for this page's file
            // name, and the stored report DataSet.
            CommonString = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"],genObj.getPageHeading(Path.GetFileName(Request.Path),1),"","","",(DataSet)Session["dsReport"],true,true);
           
            System.IO.StreamWriter SW;
            SW = System.IO.File.AppendText(filepath);
            SW.WriteLine(CommonString);
            SW.Close();

            System.Web.HttpContext.Current.Session["ErrorPosition"] = " Before Excel Generation ";
            exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() " , null);
            // Session["IsExcel"] must be set; if it is null, ToString throws an exception that the
            // OdbcException catch below does not handle.
            bool boolIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (boolIsExcel == true)
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] = " In IsExcel ";
                exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() " , null);
                genObj.SaveAsExcel(filepath);

            }
            // The popup opens the saved file by its relative name in a named window.
            s = "<script language=JavaScript>window.open('" + filename + "','OmronSnSReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

            // A startup script key is registered at most once per response, so a second
            // registration under "clientScript" is skipped.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] =" In ClientScript ";
                exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() " , null);
                ClientScript.RegisterStartupScript(this.GetType(), "clientScript", s);

            }

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Excel Generation";
        }
        catch (OdbcException Oe)
        {
            exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() " , Oe.ToString());
        }

    }
}
