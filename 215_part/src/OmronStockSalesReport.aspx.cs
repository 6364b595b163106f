/*
 * Serves a stock and sales report page where the user narrows region, state, city, distributor and
 * product through cascading drop-down lists and then runs a report for one month. Each list change
 * opens an ODBC connection, fills the next list through NewFillCombo, and disables the lists below
 * it so choices stay consistent from top to bottom. The OK button calls a SQL Server stored
 * procedure, appends a quantity-total row and a weighted-total row, binds the result to the grid
 * and keeps it in Session["dsReport"]. The grid navigator handlers and Export_Click read that
 * session DataSet, so a report must be run before paging or exporting works.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Data.Odbc;
using Newtonsoft.Json;
using Smile.net;


public partial class OmronStockSalesReport : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Helper used by Export_Click for the page heading and for converting the written file to
    /// Excel.
    /// </summary>
    GenClass genObj = new GenClass();
    /// <summary>
    /// Receives the session report DataSet when a navigator handler rebinds the grid.
    /// </summary>
    DataSet oDS = new DataSet();
    /// <summary>
    /// Writes log entries and builds the export content; every catch block in this page reports
    /// through it.
    /// </summary>
    Export exp = new Export();
    private string strLoginId = "";
    private string strAreaId = "";
    /// <summary>
    /// Opened anew by Page_Load and by each list handler. btnOk_Click only closes it in its finally
    /// block and reads its State there, so it depends on Page_Load having assigned it earlier in
    /// the same request.
    /// </summary>
    private OdbcConnection con;
    /// <summary>
    /// dtCr, query and dsCriteria are scratch state reused by every list handler: the table bound
    /// to a list, the command text and the DataSet returned by NewFillCombo. Nothing carries over
    /// between requests, because the page object is rebuilt for each one.
    /// </summary>
    private DataTable dtCr;
    string query;

    DataSet dsCriteria = new DataSet();

    int NextMonth, FirstMonth;

    string connection;
    /// <summary>
    /// Runs on every request. It hides the grid navigator first, so only a handler that binds the
    /// report shows it again. The ODBC connection is opened on postbacks too. The region list is
    /// loaded only on the first request, and view state keeps its items afterwards.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        strLoginId = (string)Session["LoginId"];
        strAreaId = (string)Session["UserAreaID"];

        navigatorSetting(false);

        try
        {
            connection =   System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            // A ConnectionTimeout of zero makes the open wait without a time limit.
            con.ConnectionTimeout = 0;
            con.Open();

            OdbcCommand objOdbcCommand = new OdbcCommand();
            if (!this.Page.IsPostBack)
            {

                query = "";
                // Regions are the area-tree rows at one fixed level; the level code is compared as
                // text.
                query = " select AREAID, AREANAME from VW_AREATREE where LevelID = '0000000004'";
                objOdbcCommand = new OdbcCommand(query, con);
                dsCriteria = NewFillCombo("Region", objOdbcCommand);
                dtCr = dsCriteria.Tables["Region"];
                ddlregion.DataSource = dtCr;
                ddlregion.DataTextField = "AREANAME";
                ddlregion.DataValueField = "AREAID";
                ddlregion.DataBind();
                // Substring over the full length returns the whole label text, so the first item
                // reads "Select " plus the label. btnOk_Click compares against that exact text to
                // detect a region that was not chosen.
                ddlregion.Items.Insert(0, "Select " + lblregion.Text.Substring(0, lblregion.Text.Length));

            }
        }


        catch (Exception ex)
        {
            // Any failure, including a failed open, is only logged, so the page still renders with
            // whatever lists were already bound.
            exp.WriteToLog("OmronStockSalesReport.aspx.cs :Page_Load ", ex.ToString());
        }

        finally
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }

    }

    #region Web Form Designer generated code
    /// <summary>
    /// Attaches Export_Click and Page_Load through InitializeComponent before base.OnInit raises
    /// Init, so both handlers are in place before the page reaches its Load stage.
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
        this.Export.Click += new System.EventHandler(this.Export_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// First level of the cascade. It fills the state list with the zones whose cityid equals the
    /// chosen region's value, then disables city, distributor and product. Those lists may keep old
    /// items, but while disabled they post no stale choice until the level above them is chosen
    /// again.
    /// </summary>
    protected void ddlregion_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();

            OdbcCommand objOdbcCommand = new OdbcCommand();

            // The value is the AREAID bound in Page_Load. When the prompt item is selected, its
            // value is the prompt text itself, because Items.Insert with a string sets both text
            // and value, and the query then runs with that text.
            string strState = ddlregion.SelectedItem.Value;


            query = "";
            query = " select distinct zone, zoneid from AreaLevelMaster where cityid = ?  order by zone";

            objOdbcCommand = new OdbcCommand(query, con);
            // ODBC binds ? placeholders by position, not by name, so the parameter name is only a
            // label.
            objOdbcCommand.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = strState;

            dsCriteria = NewFillCombo("State", objOdbcCommand);
            dtCr = dsCriteria.Tables["State"];
            ddlstate.DataSource = dtCr;
            ddlstate.DataTextField = "zone";
            ddlstate.DataValueField = "zoneid";
            ddlstate.DataBind();
            ddlstate.Items.Insert(0, "Select " + lblstate.Text.Substring(0, lblstate.Text.Length));
            ddlstate.Enabled = true;

            // Setting DataSource to null and clearing the selection does not remove items already
            // bound; disabling the list is what blocks it until its parent is chosen.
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
    /// Second level of the cascade. It loads the sub-zones of the chosen zone into the city list
    /// and disables distributor and product, which leaves city as the next choice to make.
    /// </summary>
    protected void ddlstate_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();

            OdbcCommand objOdbcCommand = new OdbcCommand();

            string strState = ddlstate.SelectedItem.Value;


            query = "";
            query = " select distinct subzone, subzoneid from AreaLevelMaster where zoneid = ?  order by subzone";

            objOdbcCommand = new OdbcCommand(query, con);
            objOdbcCommand.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = strState;

            dsCriteria = NewFillCombo("City", objOdbcCommand);
            dtCr = dsCriteria.Tables["City"];
            ddlcity.DataSource = dtCr;
            ddlcity.DataTextField = "subzone";
            ddlcity.DataValueField = "subzoneid";
            ddlcity.DataBind();
            ddlcity.Items.Insert(0, "Select "+ lblcity.Text.Substring(0, lblcity.Text.Length));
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
    /// Third level of the cascade. It fills the distributors of the chosen city and the products
    /// that any of those distributors has moved, then enables both lists with "All" as the first
    /// item. The value of "All" is also "All", which ddldistributor_SelectedIndexChanged and
    /// btnOk_Click test for.
    /// </summary>
    protected void ddlcity_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();

            OdbcCommand objOdbcCommand = new OdbcCommand();

            // Holds the sub-zone id bound by ddlstate_SelectedIndexChanged.
            string strCity = ddlcity.SelectedItem.Value;


            query = "";
            // Distributors are matched on areaid using the city's id. The list value is ERPCode,
            // which is what the distributor handler and the stored procedure take.
            query = " select distinct ERPCode,Distributor from pDistributor where areaid = ? order by distributor";

            objOdbcCommand = new OdbcCommand(query, con);
            objOdbcCommand.Parameters.Add(new OdbcParameter("areaid", OdbcType.VarChar)).Value = strCity;

            dsCriteria = NewFillCombo("Distributor", objOdbcCommand);
            dtCr = dsCriteria.Tables["Distributor"];
            ddldistributor.DataSource = dtCr;
            ddldistributor.DataTextField = "Distributor";
            ddldistributor.DataValueField = "ERPCode";
            ddldistributor.DataBind();
            ddldistributor.Items.Insert(0, "All");

            ddldistributor.Enabled = true;


            // Builds the product list from every item found in opening stock, other transactions,
            // purchases or sales for distributors in this city, skipping each distributor's own
            // UnkItemId. UNION drops repeated distributor/item pairs, and DISTINCT collapses items
            // shared by several distributors.
            query = "select ItemId, Item from PItem where ItemId in ";
            query = query + "(select distinct ItemId from ";
            query = query + "(select OPENINGSTOCK.distributorid, itemid from OPENINGSTOCK, PDistributor ";
            query = query + "where OPENINGSTOCK.DistributorId= PDistributor.DistributorId ";
            query = query + " and  openingstock.DistributorId in ";
            query = query + "(select distributorid from pdistributor where Area = ?) ";
            query = query + "and ItemId != PDistributor.UnkItemId ";
            query = query + "union ";
            query = query + "select OTHERTRANSACTION.distributorid,itemid from OTHERTRANSACTION, PDistributor where ";
            query = query + "OTHERTRANSACTION.DistributorId = PDistributor.DistributorId ";
            query = query + "and OTHERTRANSACTION.distributorid in (select distributorid from pdistributor where Area = ?) ";
            query = query + "and ItemId != PDistributor.UnkItemId ";
            query = query + "union ";
            query = query + "select PURCHASES.distributorid,itemid from PURCHASES , PDistributor where ";
            query = query + "PURCHASES.DistributorId = PDistributor.DistributorId ";
            query = query + "and PURCHASES.distributorid in (select distributorid from pdistributor where Area = ?) ";
            query = query + "and ItemId != PDistributor.UnkItemId ";
            query = query + "union ";
            query = query + "select SALES.distributorid,itemid from SALES , PDistributor where SALES.DistributorId = PDistributor.DistributorId ";
            query = query + "and SALES.distributorid in (select distributorid from pdistributor where Area = ?) and ItemId != PDistributor.UnkItemId) as Ids)";

            objOdbcCommand = new OdbcCommand(query, con);
            // These subqueries match pdistributor.Area against the city's display text, not its
            // id, once per union branch. The four parameters must stay in the same order as the
            // four ? marks.
            objOdbcCommand.Parameters.Add(new OdbcParameter("Area1", OdbcType.VarChar)).Value = ddlcity.SelectedItem.Text;
            objOdbcCommand.Parameters.Add(new OdbcParameter("Area2", OdbcType.VarChar)).Value = ddlcity.SelectedItem.Text;
            objOdbcCommand.Parameters.Add(new OdbcParameter("Area3", OdbcType.VarChar)).Value = ddlcity.SelectedItem.Text;
            objOdbcCommand.Parameters.Add(new OdbcParameter("Area4", OdbcType.VarChar)).Value = ddlcity.SelectedItem.Text;
            dsCriteria = NewFillCombo("PItem", objOdbcCommand);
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
    /// Narrows the product list to one distributor, or widens it back to the whole city. For a
    /// specific ERPCode, the items are the targets linked to that distributor in ItemLink. For
    /// "All", the same four-branch city query used by ddlcity_SelectedIndexChanged is rebuilt.
    /// </summary>
    protected void ddldistributor_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            connection = System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();

            OdbcCommand objOdbcCommand = new OdbcCommand();

            string strDist = ddldistributor.SelectedItem.Value;


            query = "";
            if (strDist != "All")
            {
                query = " select ItemId, Item from PItem where ItemId in ";
                query = query + "(select TargetId from ItemLink where DistributorId = ";
                // The = comparison requires ERPCode to identify a single distributor row. A
                // database error here is caught below and logged, and the product list keeps its
                // previous contents.
                query = query + "(select distributorid from PDistributor where ERPCode = ?))";
            }

            else
            {
                query = "select ItemId, Item from PItem where ItemId in ";
                query = query + "(select distinct ItemId from ";
                query = query + "(select OPENINGSTOCK.distributorid, itemid from OPENINGSTOCK, PDistributor ";
                query = query + "where OPENINGSTOCK.DistributorId= PDistributor.DistributorId ";
                query = query + "and   openingstock.DistributorId in(select distributorid from pdistributor where Area = ?) ";
                query = query + "and ItemId != PDistributor.UnkItemId ";
                query = query + "union ";
                query = query + "select OTHERTRANSACTION.distributorid,itemid from OTHERTRANSACTION, PDistributor where ";
                query = query + "OTHERTRANSACTION.DistributorId = PDistributor.DistributorId ";
                query = query + "and OTHERTRANSACTION.distributorid in (select distributorid from pdistributor where Area = ?) ";
                query = query + " and ItemId != PDistributor.UnkItemId ";
                query = query + "union ";
                query = query + "select PURCHASES.distributorid,itemid from PURCHASES , PDistributor where ";
                query = query + "PURCHASES.DistributorId = PDistributor.DistributorId ";
                query = query + "and PURCHASES.distributorid in (select distributorid from pdistributor where Area = ?) ";
                query = query + " and ItemId != PDistributor.UnkItemId ";
                query = query + "union ";
                query = query + "select SALES.distributorid,itemid from SALES , PDistributor where SALES.DistributorId = PDistributor.DistributorId ";
                query = query + "and SALES.distributorid in (select distributorid from pdistributor where Area = ?) ";
                query = query + "and ItemId != PDistributor.UnkItemId) ";
                query = query + "as Ids)";
            }

            objOdbcCommand = new OdbcCommand(query, con);

            // The parameter set must match the query text built above: one ? in the ERPCode branch
            // and four in the city branch.
            if (strDist != "All")
            {
                objOdbcCommand.Parameters.Add(new OdbcParameter("ERPCode", OdbcType.VarChar)).Value = strDist;
            }
            else
            {
                objOdbcCommand.Parameters.Add(new OdbcParameter("Area1", OdbcType.VarChar)).Value = ddlcity.SelectedItem.Text;
                objOdbcCommand.Parameters.Add(new OdbcParameter("Area2", OdbcType.VarChar)).Value = ddlcity.SelectedItem.Text;
                objOdbcCommand.Parameters.Add(new OdbcParameter("Area3", OdbcType.VarChar)).Value = ddlcity.SelectedItem.Text;
                objOdbcCommand.Parameters.Add(new OdbcParameter("Area4", OdbcType.VarChar)).Value = ddlcity.SelectedItem.Text;
            }




            dsCriteria = NewFillCombo("PItem", objOdbcCommand);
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
    /// Runs the report for the chosen city, distributor, product and month, and binds it with two
    /// summary rows appended. The SQL connection belongs to this click alone; the ODBC field con is
    /// only closed here.
    /// </summary>
    protected void btnOk_Click(object sender, System.EventArgs e)
    {
        SqlConnection conn = null;
        try
        {
            conn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["SqlConnectionString"]);
            // Hidden up front, so the grid stays hidden when validation fails, when nothing is
            // found or when an error is logged.
            dgItemGroup.Visible = false;
            conn.Open();
            DataSet ds = new DataSet();

            string strregion = ddlregion.SelectedItem.Text;
            string strstate = ddlstate.SelectedItem.Text;
            string strcity = ddlcity.SelectedItem.Text;

            // Each prompt is "Select " plus its label text, so this check matches only while the
            // labels read Region, State and City. Distributor and product need no check, because
            // their "All" items mean no filter.
            if (strcity.Equals("Select City") || strstate.Equals("Select State") || strregion.Equals("Select Region"))
            {
                errmsg.Visible = true;
            }
            else
            {

                errmsg.Visible = false;


                // SelectedValue gives the ERPCode, and "All" becomes an empty string for the
                // procedure. The product filter below uses the item's display text, not its id.
                string strDist = ddldistributor.SelectedValue;

                if (strDist == "All")
                {
                    strDist = "";
                }




                string strproduct = ddlproduct.SelectedItem.Text;
                if (strproduct == "All")
                {
                    strproduct = "";
                }

                string period = txtperiod.Text;

                // txtperiod must hold month and year as "M-YYYY". A non-number or a missing part
                // throws here, and the catch block only logs it, so the grid stays hidden.
                int month = System.Convert.ToInt32(period.Split('-')[0]);
                int year = System.Convert.ToInt32(period.Split('-')[1]);
                DateTime dt = new DateTime(year, month, 1);


                string fromdate = dt.Date.ToString("MMM dd, yyyy");
                // The range covers the whole month. Adding one month and stepping back one day
                // gives the last day: month 2 of a leap year yields day 29, and month 4 yields day
                // 30.
                string todate = dt.AddMonths(1).AddDays(-1).ToString("MMM dd, yyyy");

                SqlCommand objCommand2 = new SqlCommand("prOmronStockAndSalesReport", conn);
                objCommand2.CommandType = CommandType.StoredProcedure;
                objCommand2.Parameters.Add(new SqlParameter("@city", SqlDbType.VarChar)).Value = strcity;
                objCommand2.Parameters.Add(new SqlParameter("@ERPCode", SqlDbType.VarChar)).Value = strDist;
                objCommand2.Parameters.Add(new SqlParameter("@Item", SqlDbType.VarChar)).Value = strproduct;
                objCommand2.Parameters.Add(new SqlParameter("@fromdate", SqlDbType.SmallDateTime)).Value = fromdate;
                objCommand2.Parameters.Add(new SqlParameter("@todate", SqlDbType.SmallDateTime)).Value = todate;
                objCommand2.Parameters.Add(new SqlParameter("@UOMId", SqlDbType.Int)).Value = 1; 

                SqlDataAdapter objAdapter = new SqlDataAdapter(objCommand2);
                // Zero removes the command time limit for the procedure call.
                objAdapter.SelectCommand.CommandTimeout = 0;

                objAdapter.Fill(ds);

                // The summary rows depend on the layout of the first result table. Column 0 takes
                // a label, column 3 is the per-row multiplier, and columns 4 to 13 take the named
                // sums in order.
                if (ds.Tables[0].Rows.Count >= 1)
                {
                    DataRow dRow = ds.Tables[0].NewRow();
                    dRow[0] = "Qty Total";
                    // Compute sums each column over the procedure's rows only. This row is added
                    // before the weighted loop, which therefore has to skip it.
                    dRow[4] = (Convert.ToDouble(ds.Tables[0].Compute("SUM(OpeningStock)", string.Empty)));
                    dRow[5] = (Convert.ToDouble(ds.Tables[0].Compute("SUM(Purchase)", string.Empty)));
                    dRow[6] = (Convert.ToDouble(ds.Tables[0].Compute("SUM(PurchaseFreeQty)", string.Empty)));

                    dRow[7] = (Convert.ToDouble(ds.Tables[0].Compute("SUM(PurchaseReturnQty)", string.Empty)));
                    dRow[8] = (Convert.ToDouble(ds.Tables[0].Compute("SUM(Total)", string.Empty)));
                    dRow[9] = (Convert.ToDouble(ds.Tables[0].Compute("SUM(SalesQty)", string.Empty)));
                    dRow[10] = (Convert.ToDouble(ds.Tables[0].Compute("SUM(SalesReturnQty)", string.Empty)));
                    dRow[11] = (Convert.ToDouble(ds.Tables[0].Compute("SUM(SalesFreeQty)", string.Empty)));
                    dRow[12] = (Convert.ToDouble(ds.Tables[0].Compute("SUM(ClosingQty)", string.Empty)));

                    dRow[13] = (Convert.ToDouble(ds.Tables[0].Compute("SUM(ClosingValue)", string.Empty)));
                    // Select() with no filter returns every current row, so the index equals the
                    // row count and the row lands at the end.
                    ds.Tables[0].Rows.InsertAt(dRow, ds.Tables[0].Select().Length);


                    double openingbalSum = 0.0;
                    double purchaseSum = 0.0;
                    double purchasefreeqtySum = 0.0;
                    double purchaseretqtysum = 0.0;
                    double TotalSum = 0.0;
                    double SoldSum = 0.0;
                    double salesreturnqtysum = 0.0;
                    double salesfreeqtySum = 0.0;
                    double closingqtysum = 0.0;


                    // Count - 1 leaves out the "Qty Total" row just appended: with 3 report rows
                    // the table now holds 4, and the loop visits indexes 0 to 2. Each quantity is
                    // weighted by column 3 of its row. For example, column 3 values of 2 and 5
                    // with opening stock of 10 and 4 give 2*10 + 5*4 = 40.
                    for (int i = 0; i < ds.Tables[0].Rows.Count - 1; i++)
                    {
                        DataRow dataRow = ds.Tables[0].Rows[i];

                        openingbalSum = openingbalSum + Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[4]);
                        purchaseSum = purchaseSum + Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[5]);
                        purchasefreeqtySum = purchasefreeqtySum + Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[6]);
                        purchaseretqtysum = purchaseretqtysum + Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[7]);

                        TotalSum = TotalSum + Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[8]);
                        SoldSum = SoldSum + Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[9]);
                        salesreturnqtysum = salesreturnqtysum + Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[10]);
                        salesfreeqtySum = salesfreeqtySum + Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[11]);
                        closingqtysum = closingqtysum + Convert.ToDouble(dataRow[3]) * Convert.ToDouble(dataRow[12]);

                    }

                    // The weighted row fills columns 4 to 12 only; column 13 gets no weighted sum
                    // and stays unset.
                    dRow = ds.Tables[0].NewRow();
                    dRow[0] = "Qty Total Value";
                    dRow[4] = (openingbalSum);
                    dRow[5] = (purchaseSum);
                    dRow[6] = (purchasefreeqtySum);
                    dRow[7] = (purchaseretqtysum);
                    dRow[8] = (TotalSum);
                    dRow[9] = (SoldSum);
                    dRow[10] = (salesreturnqtysum);
                    dRow[11] = (salesfreeqtySum);
                    dRow[12] = (closingqtysum);
                    ds.Tables[0].Rows.InsertAt(dRow, ds.Tables[0].Select().Length);


                    dgItemGroup.DataSource = ds.Tables[0];
                    // Stored in session so that the navigator handlers can rebind other pages and
                    // Export_Click can write the same data, summary rows included.
                    Session["dsReport"] = ds;
                    dgItemGroup.DataBind();
                    // Items.Count counts the rows on the current grid page, so the navigator shows
                    // only when that page has rows.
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
            // conn is still null if building it threw, which is why it is checked first. con is
            // the field Page_Load assigned on this request.
            if (conn != null && conn.State == System.Data.ConnectionState.Open)
            {
                conn.Close();
            }
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
            }
        }

    }


    #region Gridnavigator

    /// <summary>
    /// Shows or hides the three pager controls together. Page_Load hides them on every request, and
    /// each handler that binds the report shows them again.
    /// </summary>
    private void navigatorSetting(Boolean bVal)
    {
        this.dgCenterNav.Visible = bVal;
        this.dgLeftNav.Visible = bVal;
        this.dgRightNav.Visible = bVal;
    }

    /// <summary>
    /// Jumps to the page index in CommandArgument, which must hold a boxed int, and rebinds the
    /// session report. Binding a DataSet with no DataMember shows its first table, the same one
    /// btnOk_Click bound.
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
    /// Same steps as dgLeftNav_Command; only the control raising the command differs.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgItemGroup.CurrentPageIndex = (int)e.CommandArgument;
        oDS = (DataSet)Session["dsReport"];
        dgItemGroup.DataSource = oDS;
        dgItemGroup.DataBind();
        navigatorSetting(true);
    }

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
    /// Fills a DataSet from an ODBC command whose connection the caller has already opened, and
    /// returns it. With a table name the rows go into a table of that name; otherwise they go into
    /// the adapter's default table. The session ErrorLocation and ErrorPosition keys record the
    /// last step reached. An OdbcException is logged and the empty DataSet is returned, so a caller
    /// reading Tables[name] gets null; any other exception reaches the caller's catch.
    /// </summary>
    public DataSet NewFillCombo(string tableName, OdbcCommand cmd)
    {
        DataSet cmbDataSet = new DataSet();

        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "GenClass Class, FillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";

            OdbcDataAdapter myDataAdapter = new OdbcDataAdapter(cmd);
            // Zero removes the command time limit for the fill.
            myDataAdapter.SelectCommand.CommandTimeout = 0;

            if (tableName == "")
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                myDataAdapter.Fill(cmbDataSet);
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                myDataAdapter.Fill(cmbDataSet, tableName);
            }
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException odbcExc)
        {
            exp.WriteToLog("OmronStockSalesReport Class, FillCombo Function", odbcExc.ToString());
        }
        return cmbDataSet;
    }


    /// <summary>
    /// Writes the session report to a file named from the user name and a timestamp in the page's
    /// folder, converts it to Excel when the session asks for it, then opens it in a new browser
    /// window through a startup script. It needs a report from btnOk_Click in Session["dsReport"]
    /// and an IsExcel flag in session.
    /// </summary>
    private void Export_Click(object sender, System.EventArgs e)
    {
        try
        {
            HttpContext.Current.Session["ErrorLocation"] = "OmronStockSalesReport Class, Export_Click Function";
            HttpContext.Current.Session["ErrorPosition"] = "In Export_Click";
            exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() ", null);
            string strMailBodyContent = "";
            string strFileName = string.Empty;
            String strPath = string.Empty;
            string strScript = string.Empty;
            // The timestamp runs down to seconds. An existing file with the same name is deleted
            // below, so AppendText starts from an empty file.
            strFileName = (string)Session["UserName"] + "_OmronSnSReport_" + Convert.ToString(Convert.ToDateTime(DateTime.Now.ToString()).ToString("yyyyMMMddhhmmss")) + ".xls";
            strPath = Server.MapPath(strFileName);
            if (System.IO.File.Exists(strPath))
            {
                System.IO.File.Delete(strPath);
            }
            exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() Path : ", strPath);

            System.IO.StringWriter stringWrite = new System.IO.StringWriter();
            System.Web.UI.HtmlTextWriter htmlWrite = new HtmlTextWriter(stringWrite);

            // The whole export comes back as one string. The page heading is looked up from the
            // current request's file name.
            strMailBodyContent = exp.Export_Master_Excel(System.Configuration.ConfigurationSettings.AppSettings["CompName"], genObj.getPageHeading(System.IO.Path.GetFileName(Request.Path), 1), "", "", "", (DataSet)Session["dsReport"], true, true);

            System.IO.StreamWriter objStreamWriter;
            objStreamWriter = System.IO.File.AppendText(strPath);
            objStreamWriter.WriteLine(strMailBodyContent);
            objStreamWriter.Close();
            HttpContext.Current.Session["ErrorPosition"] = " Before Excel Generation ";
            exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() ", null);
            // Requires the IsExcel session key. Only OdbcException is caught below, so any other
            // error leaves this handler unhandled.
            bool blnIsExcel = Convert.ToBoolean(Session["IsExcel"].ToString());
            if (blnIsExcel)
            {
                HttpContext.Current.Session["ErrorPosition"] = " In IsExcel ";
                exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() ", null);
                genObj.SaveAsExcel(strPath);
            }
            // The script opens the file by its bare name, which the browser resolves against the
            // page's URL, the same folder where MapPath placed it.
            strScript = "<script language=JavaScript>window.open('" + strFileName + "','OmronSnSReport','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";
            // The key lets the script be registered only once per response.
            if (!ClientScript.IsStartupScriptRegistered("clientScript"))
            {
                HttpContext.Current.Session["ErrorPosition"] = " In ClientScript ";
                exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() ", null);
                ClientScript.RegisterStartupScript(GetType(), "clientScript", strScript);
            }
            HttpContext.Current.Session["ErrorPosition"] = "After Excel Generation";
        }
        catch (OdbcException odbcExc)
        {
            exp.WriteToLog(" OmronStockSalesReport.aspx.cs :Export_Click() ", odbcExc.ToString());
        }

    }


}
