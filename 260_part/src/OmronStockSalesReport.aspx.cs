/*
 * Drives a cascading region, state, city, distributor and product filter over an ODBC connection,
 * then runs a stock and sales stored procedure on SQL Server for one month and shows the rows in a
 * paged grid. Each dropdown handler opens a new ODBC connection into the shared con field, fills
 * the next list through NewFillCombo, and disables the lists further down. btnOk_Click appends a
 * quantity-total row and a value-total row, then stores the DataSet in Session["dsReport"]. The
 * three pager handlers and Export_Click read the report back from that key, so they only show data
 * after a successful OK click in the same session.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using Smile.net;
using System.Data.SqlClient;

public partial class OmronStockSalesReport : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    /// <summary>
    /// Receives the report DataSet from Session["dsReport"] in the pager handlers.
    /// </summary>
    DataSet oDS = new DataSet();
    /// <summary>
    /// Every catch block logs through this object, and Export_Click also builds its Excel content
    /// with it.
    /// </summary>
    Export exp = new Export();

    string strLoginId = "";
    string strAreaId = "";

    /// <summary>
    /// Page_Load and each dropdown handler replace this connection and close it in their finally
    /// blocks. btnOk_Click's finally also checks it, relying on Page_Load having assigned it
    /// earlier in the same request.
    /// </summary>
    OdbcConnection con;
    DataTable dtCr;
    string query;
    DataSet dsCriteria;      //To fill the combo box
    int NextMonth, FirstMonth;
    String connection;

    /// <summary>
    /// Runs on every request and hides the pager controls each time; btnOk_Click and the pager
    /// handlers switch them back on after binding data.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];
        navigatorSetting(false);

        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            // A timeout of 0 makes the connection attempt wait without limit.
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand odbcCmd = new OdbcCommand();
            // The region list is filled only on first load, so a postback does not rebind it and
            // lose the user's chosen region.
            if (!this.Page.IsPostBack)
            {
                query = "";
                // Only rows at this one LevelID fill the region list, showing AREANAME and posting
                // AREAID as the value.
                query = "select AREAID, AREANAME from VW_AREATREE where LevelID = '0000000004'";
                odbcCmd = new OdbcCommand(query, con);
                dsCriteria = NewFillCombo("Region", odbcCmd);
                dtCr = dsCriteria.Tables["Region"];
                ddlregion.DataSource = dtCr;
                ddlregion.DataTextField = "AREANAME";
                ddlregion.DataValueField = "AREAID";
                ddlregion.DataBind();
                // Substring(0, Length) returns the whole label text, so a label of "Region" gives
                // the prompt "Select Region". btnOk_Click compares the selection against exactly
                // that text.
                ddlregion.Items.Insert(0, "Select " + lblregion.Text.Substring(0, lblregion.Text.Length));
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            // If Open() threw, the state is not Open and the close is skipped.
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// InitializeComponent runs before base.OnInit, so the Export click and Load handlers are
    /// attached before the Init event is raised.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
            InitializeComponent();
            base.OnInit(e);
    }
    private void InitializeComponent()
    {
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Load += new System.EventHandler(this.Page_Load);
    }
    /// <summary>
    /// Loads the states under the chosen region and disables the city, distributor and product
    /// lists until later choices refill them.
    /// </summary>
    protected void ddlregion_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand odbcCmd = new OdbcCommand();
            // The prompt item was inserted with text only, so its Value equals its text. Choosing
            // "Select Region" sends that string as ParentId and binds no states.
            string strregion = ddlregion.SelectedItem.Value;
            query = "";
            // ODBC binds ? placeholders by position, so the parameter name added below does not
            // affect matching.
            query = "select ChildName, AreaId from vw_AreaTreeView where ParentId = ?  order by ChildName";
            odbcCmd = new OdbcCommand(query, con);
            odbcCmd.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = strregion;
            dsCriteria = NewFillCombo("State", odbcCmd);
            dtCr = dsCriteria.Tables["State"];
            ddlstate.DataSource = dtCr;
            ddlstate.DataTextField = "ChildName";
            ddlstate.DataValueField = "AreaId";
            ddlstate.DataBind();
            ddlstate.Items.Insert(0, "Select " + lblstate.Text.Substring(0, lblstate.Text.Length));
            ddlstate.Enabled = true;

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
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Same pattern one level down: it fills cities under the chosen state, then disables the
    /// distributor and product lists.
    /// </summary>
    protected void ddlstate_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand odbcCmd = new OdbcCommand();

            string strstate = ddlstate.SelectedItem.Value;
            query = "";
            query = "select ChildName, AreaId from vw_AreaTreeView where ParentId = ?  order by ChildName";
            odbcCmd = new OdbcCommand(query, con);
            odbcCmd.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = strstate;
            dsCriteria = NewFillCombo("City", odbcCmd);
            dtCr = dsCriteria.Tables["City"];
            ddlcity.DataSource = dtCr;
            ddlcity.DataTextField = "ChildName";
            ddlcity.DataValueField = "AreaId";
            ddlcity.DataBind();
            ddlcity.Items.Insert(0, "Select " + lblcity.Text.Substring(0, lblcity.Text.Length));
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
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Fills the distributor list from the city's AreaId value, then fills the product list with
    /// every item that has opening stock, other transactions, purchases or sales for distributors
    /// in that city.
    /// </summary>
    protected void ddlcity_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand odbcCmd = new OdbcCommand();

            string city = ddlcity.SelectedItem.Value;
            query = "";
            query = "select distinct ERPCode,Distributor from pDistributor where areaid = ? order by distributor";
            odbcCmd = new OdbcCommand(query, con);
            odbcCmd.Parameters.Add(new OdbcParameter("areaid", OdbcType.VarChar)).Value = city;

            dsCriteria = NewFillCombo("Distributor", odbcCmd);
            dtCr = dsCriteria.Tables["Distributor"];
            ddldistributor.DataSource = dtCr;
            ddldistributor.DataTextField = "Distributor";
            ddldistributor.DataValueField = "ERPCode";
            ddldistributor.DataBind();
            // "All" goes first as both text and value. ddldistributor_SelectedIndexChanged and
            // btnOk_Click test for that exact string to mean no distributor filter.
            ddldistributor.Items.Insert(0, "All");
            ddldistributor.Enabled = true;

            // The union gathers distinct item ids across the four transaction tables and leaves
            // out each distributor's UnkItemId. The outer query maps those ids to item names.
            query = "select ItemId, Item from PItem where ItemId in (select distinct ItemId from (select OPENINGSTOCK.distributorid, itemid from OPENINGSTOCK, PDistributor where OPENINGSTOCK.DistributorId= PDistributor.DistributorId and  openingstock.DistributorId in (select distributorid from pdistributor where Area = ?) and ItemId != PDistributor.UnkItemId union select OTHERTRANSACTION.distributorid,itemid from OTHERTRANSACTION, PDistributor where OTHERTRANSACTION.DistributorId = PDistributor.DistributorId and OTHERTRANSACTION.distributorid in (select distributorid from pdistributor where Area = ?)  and ItemId != PDistributor.UnkItemId union select PURCHASES.distributorid,itemid from PURCHASES , PDistributor where PURCHASES.DistributorId = PDistributor.DistributorId and PURCHASES.distributorid in (select distributorid from pdistributor where Area = ?)  and ItemId != PDistributor.UnkItemId union select SALES.distributorid,itemid from SALES , PDistributor where SALES.DistributorId = PDistributor.DistributorId and SALES.distributorid in (select distributorid from pdistributor where Area = ?) and ItemId != PDistributor.UnkItemId) as Ids)";
            odbcCmd = new OdbcCommand(query, con);
            // The query has four positional placeholders, so the same value is added four times in
            // order. It binds the city's display text, not the AreaId value used for the
            // distributor query.
            for (int n = 0; n < 4; n++)
                odbcCmd.Parameters.Add(new OdbcParameter("Area" + n, OdbcType.VarChar)).Value = ddlcity.SelectedItem.Text;

            dsCriteria = NewFillCombo("PItem", odbcCmd);
            dtCr = dsCriteria.Tables["PItem"];
            ddlproduct.DataSource = dtCr;
            ddlproduct.DataTextField = "Item";
            ddlproduct.DataValueField = "ItemId";
            ddlproduct.DataBind();
            // Adds the "All" entry, which btnOk_Click turns into an empty product filter.
            ddlproduct.Items.Insert(0, "All");
            ddlproduct.Enabled = true;

        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :ddlcity_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Rebuilds the product list for the chosen distributor. The local named city actually holds
    /// the distributor's ERPCode value.
    /// </summary>
    protected void ddldistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();
            OdbcCommand odbcCmd = new OdbcCommand();

            string city = ddldistributor.SelectedItem.Value;
            query = "";
            if (city != "All")
            {
                // For a single distributor, products come from ItemLink targets of the distributor
                // whose ERPCode matches.
                query = "select ItemId, Item from PItem where ItemId in (select TargetId from ItemLink where DistributorId = (select distributorid from PDistributor where ERPCode = ?))";
            }
            else
            {
                // For "All", this is the same city-wide union used in
                // ddlcity_SelectedIndexChanged.
                query = "select ItemId, Item from PItem where ItemId in (select distinct ItemId from (select OPENINGSTOCK.distributorid, itemid from OPENINGSTOCK, PDistributor where OPENINGSTOCK.DistributorId= PDistributor.DistributorId and  openingstock.DistributorId in (select distributorid from pdistributor where Area = ?) and ItemId != PDistributor.UnkItemId union select OTHERTRANSACTION.distributorid,itemid from OTHERTRANSACTION, PDistributor where OTHERTRANSACTION.DistributorId = PDistributor.DistributorId and OTHERTRANSACTION.distributorid in (select distributorid from pdistributor where Area = ?)  and ItemId != PDistributor.UnkItemId union select PURCHASES.distributorid,itemid from PURCHASES , PDistributor where PURCHASES.DistributorId = PDistributor.DistributorId and PURCHASES.distributorid in (select distributorid from pdistributor where Area = ?)  and ItemId != PDistributor.UnkItemId union select SALES.distributorid,itemid from SALES , PDistributor where SALES.DistributorId = PDistributor.DistributorId and SALES.distributorid in (select distributorid from pdistributor where Area = ?) and ItemId != PDistributor.UnkItemId) as Ids)";
            }
            odbcCmd = new OdbcCommand(query, con);
            // The number of parameters must match the placeholders in the chosen query: one for
            // the ERPCode form and four for the city form.
            if (city != "All")
                odbcCmd.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = city;
            else
            {
                for (int n = 0; n < 4; n++)
                    odbcCmd.Parameters.Add(new OdbcParameter("Area" + n, OdbcType.VarChar)).Value = ddlcity.SelectedItem.Text;
            }

            dsCriteria = NewFillCombo("PItem", odbcCmd);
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
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :ddlcity_SelectedIndexChanged ", ex.ToString());
        }
        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }
    /// <summary>
    /// Checks that region, state and city are all chosen, runs the report procedure for the month
    /// in txtperiod, adds two total rows, then binds, caches and enables export.
    /// </summary>
    protected void btnOk_Click(object sender, EventArgs e)
    {
        SqlConnection thisConnection = null;
        try
        {
            thisConnection = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);

            // The grid is hidden first, so an empty result or an exception does not leave an
            // earlier report on screen.
            dgItemGroup.Visible = false;

            thisConnection.Open();
            DataSet myDS = new DataSet();

            String region = ddlregion.SelectedItem.Text;
            String state = ddlstate.SelectedItem.Text;
            String city = ddlcity.SelectedItem.Text;

            // These literals must match the prompts built from the label texts in Page_Load and
            // the dropdown handlers.
            if (city.Equals("Select City") || state.Equals("Select State") || region.Equals("Select Region"))
            {
                errmsg.Visible = true;
            }
            else
            {
                errmsg.Visible = false;

                // The distributor filter uses the ERPCode value, while the product filter uses the
                // item's display text. For each, "All" becomes an empty string.
                string strDist = ddldistributor.SelectedValue;
                if (strDist == "All")
                    strDist = "";

                string strprod = ddlproduct.SelectedItem.Text;
                if (strprod == "All")
                    strprod = "";

                string strPeriod = txtperiod.Text;
                // txtperiod must look like "M-yyyy". For example, "3-2023" gives month 3 and year
                // 2023. Text without a dash or with non-numeric parts throws, and the exception is
                // logged.
                int month = Convert.ToInt32(strPeriod.Split('-')[0]);
                int year = Convert.ToInt32(strPeriod.Split('-')[1]);

                DateTime nDate = new DateTime(year, month, 1);
                string strFromDate = nDate.Date.ToString("MMM dd, yyyy");
                // The end date is the first day of the next month minus one day. For "2-yyyy" that
                // is Feb 28, or Feb 29 in a leap year.
                string strToDate = nDate.AddMonths(1).AddDays(-1).ToString("MMM dd, yyyy");


                SqlCommand myCommand = new SqlCommand("prOmronStockAndSalesReport", thisConnection);

                myCommand.CommandType = CommandType.StoredProcedure;
                // pass stored procedure arguments into the first command object, 
                // using the named parameters identified earler in the sproc definition
                myCommand.Parameters.Add(new SqlParameter("@city", SqlDbType.VarChar)).Value = city;
                myCommand.Parameters.Add(new SqlParameter("@ERPCode", SqlDbType.VarChar)).Value = strDist;
                myCommand.Parameters.Add(new SqlParameter("@Item", SqlDbType.VarChar)).Value = strprod;
                myCommand.Parameters.Add(new SqlParameter("@fromdate", SqlDbType.SmallDateTime)).Value = strFromDate;
                myCommand.Parameters.Add(new SqlParameter("@todate", SqlDbType.SmallDateTime)).Value = strToDate;
                myCommand.Parameters.Add(new SqlParameter("@UOMId", SqlDbType.Int)).Value = 1;

                SqlDataAdapter custDA = new SqlDataAdapter(myCommand);
                // A CommandTimeout of 0 lets the procedure run without a time limit.
                custDA.SelectCommand.CommandTimeout = 0;
                custDA.Fill(myDS);



                // Only the first result table is used. Total rows are added only when it has at
                // least one row.
                if (myDS.Tables[0 ].Rows.Count >= 1)
                {
                    DataRow dr;
                    dr = myDS.Tables[0].NewRow();

                    dr[0] = "Qty Total";
                    dr[4] = Convert.ToDouble(myDS.Tables[0].Compute("SUM(OpeningStock)", string.Empty));
                    dr[5] = Convert.ToDouble(myDS.Tables[0].Compute("SUM(Purchase)", string.Empty));
                    dr[6] = Convert.ToDouble(myDS.Tables[0].Compute("SUM(PurchaseFreeQty)", string.Empty));
                    dr[7] = Convert.ToDouble(myDS.Tables[0].Compute("SUM(PurchaseReturnQty)", string.Empty));
                    dr[8] = Convert.ToDouble(myDS.Tables[0].Compute("SUM(Total)", string.Empty));
                    dr[9] = Convert.ToDouble(myDS.Tables[0].Compute("SUM(SalesQty)", string.Empty));
                    dr[10] = Convert.ToDouble(myDS.Tables[0].Compute("SUM(SalesReturnQty)", string.Empty));
                    dr[11] = Convert.ToDouble(myDS.Tables[0].Compute("SUM(SalesFreeQty)", string.Empty));
                    dr[12] = Convert.ToDouble(myDS.Tables[0].Compute("SUM(ClosingQty)", string.Empty));
                    dr[13] = Convert.ToDouble(myDS.Tables[0].Compute("SUM(ClosingValue)", string.Empty));
                    // Select().Length equals the current row count here, so the total row is
                    // appended at the end.
                    myDS.Tables[0].Rows.InsertAt(dr, myDS.Tables[0].Select().Length);

                    Double OpeningStockValue = 0;
                    Double PurchaseQtyTotalValue = 0;
                    Double PurchaseFreeQtyTotalValue = 0;
                    Double PurchaseRetQtyTotalValue = 0;
                    Double PurchaseTotalValue = 0;
                    Double SalesQtyTotalValue = 0;
                    Double SalesRetQtyTotalValue = 0;
                    Double SalesFreeQtyTotalValue = 0;
                    Double ClosingStockValue = 0;

                    // Count - 1 stops before the just-added "Qty Total" row. Each data row
                    // multiplies column 3 by quantity columns 4 to 12; for example, 10 in column 3
                    // and 5 in column 4 add 50 to OpeningStockValue.
                    for (int i = 0; i < myDS.Tables[0].Rows.Count - 1; i++)
                    {
                        DataRow row = myDS.Tables[0].Rows[i];

                        OpeningStockValue += Convert.ToDouble(row[3]) * Convert.ToDouble(row[4]);
                        PurchaseQtyTotalValue += Convert.ToDouble(row[3]) * Convert.ToDouble(row[5]);
                        PurchaseFreeQtyTotalValue += Convert.ToDouble(row[3]) * Convert.ToDouble(row[6]);
                        PurchaseRetQtyTotalValue += Convert.ToDouble(row[3]) * Convert.ToDouble(row[7]);
                        PurchaseTotalValue += Convert.ToDouble(row[3]) * Convert.ToDouble(row[8]);
                        SalesQtyTotalValue += Convert.ToDouble(row[3]) * Convert.ToDouble(row[9]);
                        SalesRetQtyTotalValue += Convert.ToDouble(row[3]) * Convert.ToDouble(row[10]);
                        SalesFreeQtyTotalValue += Convert.ToDouble(row[3]) * Convert.ToDouble(row[11]);
                        ClosingStockValue += Convert.ToDouble(row[3]) * Convert.ToDouble(row[12]);
                    }

                    // Column 13 is not set in this row, so it stays empty.
                    dr = myDS.Tables[0].NewRow();

                    dr[0] = "Qty Total Value";
                    dr[4] = OpeningStockValue;
                    dr[5] = PurchaseQtyTotalValue;
                    dr[6] = PurchaseFreeQtyTotalValue;
                    dr[7] = PurchaseRetQtyTotalValue;
                    dr[8] = PurchaseTotalValue;
                    dr[9] = SalesQtyTotalValue;
                    dr[10] = SalesRetQtyTotalValue;
                    dr[11] = SalesFreeQtyTotalValue;
                    dr[12] = ClosingStockValue;
                    // Appended after "Qty Total", so the value row is the last row.
                    myDS.Tables[0].Rows.InsertAt(dr, myDS.Tables[0].Select().Length);

                    dgItemGroup.DataSource = myDS.Tables[0];
                    // The whole DataSet, including both total rows, is cached for paging and for
                    // Export_Click.
                    Session["dsReport"] = myDS;

                    dgItemGroup.DataBind();
                    // The pager controls appear only when the bound grid has at least one item.
                    if (dgItemGroup.Items.Count > 0)
                    {
                        navigatorSetting(true);
                    }

                    dgItemGroup.Visible = true;
                    Export.Enabled = true;
                }
                else
                {
                    errmsg.Text = "No Data Found";
                    errmsg.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :btnOk_Click ", ex.ToString());
        }
        finally
        {
            if (thisConnection != null && thisConnection.State == System.Data.ConnectionState.Open)
            {
                thisConnection.Close();
            }
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }
    }

    /// <summary>
    /// Shows or hides the three pager controls together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Moves the grid to the page given by the command and rebinds from the cached report. The
    /// (int) cast requires CommandArgument to hold a boxed int.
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
    /// Same behaviour as the left pager: it reads the page index from the command and rebinds from
    /// Session["dsReport"].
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
    /// Same behaviour as the other two pager handlers.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgItemGroup.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgItemGroup.DataSource = oDS;
        dgItemGroup.DataBind();
        navigatorSetting(true);
    }

    /// <summary>
    /// Fills a new DataSet from a command whose connection the caller has already opened; Fill
    /// leaves that connection open for the caller's finally block. An empty tableName makes Fill
    /// use the default table name "Table".
    /// </summary>
    public DataSet NewFillCombo(string tableName, System.Data.Odbc.OdbcCommand cmd)
    {
        DataSet myDataSet = new DataSet();
        try
        {

            // These session keys record the last step reached, so the stored position tells how
            // far the fill got.
            System.Web.HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";


            System.Data.Odbc.OdbcDataAdapter myAdapter = new System.Data.Odbc.OdbcDataAdapter(cmd);
            myAdapter.SelectCommand.CommandTimeout = 0;
            if (tableName == "")
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                myAdapter.Fill(myDataSet);
            }
            else
            {
                System.Web.HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                myAdapter.Fill(myDataSet, tableName);
            }

            System.Web.HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException xe1)
        {
            exp.WriteToLog("OmronStockSalesReport Class, FillCombo Function", xe1.ToString());
        }
        return myDataSet;
    }

    /// <summary>
    /// Writes the cached report as an .xls file under the application folder and opens it in a new
    /// browser window.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        string priceval;
        string strFileName = string.Empty;
        string StrPath = string.Empty;
        string strScript;
        priceval = "";
        // The "N" format gives 32 hex digits without dashes, so each export gets a different file
        // name.
        strFileName = "Omron Stock & Sales Report " + Guid.NewGuid().ToString("N") + ".xls";
        StrPath = Server.MapPath(strFileName);

        // Each export gets its own file path, so AppendText starts an empty file.
        System.IO.StringWriter stringWrite = new System.IO.StringWriter();
        System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

        // The content combines the company name from config, the page heading for this page,
        // Session["ItemGroupCriteria"] and the cached report.
        priceval = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), (string)Session["ItemGroupCriteria"], "", "", (DataSet)Session["dsReport"], true, true);

        System.IO.StreamWriter sw1 = System.IO.File.AppendText(StrPath);
        sw1.WriteLine(priceval);
        sw1.Close();

        genObj.SaveAsExcel(StrPath);

        // The window opens the file by its relative name, which resolves beside this page because
        // MapPath was given that same name.
        strScript = "<script language=JavaScript>window.open('" + strFileName + "','ItemGroupMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
        // Registering under a fixed key keeps the open-window script from being added twice in one
        // response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", strScript);
        }
    }

}
