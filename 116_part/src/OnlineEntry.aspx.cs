/*
 * Lets a user view, add, edit and delete manually keyed sales. In distributor mode
 * (Session["tertiarySale"] "0") these are rows of MANUALSALESENTRY mirrored into SALES; in
 * customer mode ("1") they are rows of RETAILSALES mirrored into RETAILSALES_Backup. Control flows
 * from rbSelection (mode and dealer list) through ddlDist (period, voucher switch, brand flag,
 * area id) and rbCriteria (party, brand or item filter) to btnGo, which validates the input and
 * calls LoadSales to fill grid gdv. The grid's footer row inserts, its edit row updates and its
 * delete command removes rows. Settings rows in DistributorFileTypeSettings or
 * CustomerFileTypeSettings decide which criteria, columns and quantity split apply. Page fields
 * are rebuilt on every request, so the criteria flags travel in ViewState and Session and
 * Page_Load restores them before any handler runs.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Data.Odbc;

public partial class OnlineEntry : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper. FillCombo supplies the data source for every query-built dropdown,
    /// ReturnScaler returns single values as strings, GetIntID is given the MAX(ID) query, and
    /// ExecuteSQLQuery runs the marker updates that follow a save. Every call passes the ODBC
    /// connection string.
    /// </summary>
    GenClass dmGen = new GenClass();
    /// <summary>
    /// Used only in Page_Load, where GetAreaId fills areaId from the session user id.
    /// </summary>
    Linking link = new Linking();
    SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
    /// <summary>
    /// One ODBC connection shared by all transactional writes. UpdateCustomer and gdv_RowCommand
    /// open it, begin TransactionOdbc on it, and close it after commit. InsertData, InsertSales,
    /// UpdateData and UpdateSales all build their commands on this instance, so call them only
    /// while it is open and the transaction is active.
    /// </summary>
    OdbcConnection ConnectionInsert = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
    /// <summary>
    /// Default textbox with empty Text. The insert, update and delete handlers replace it with the
    /// grid's txtVoucherNo control when the voucher switch in ViewState is on. While it stays this
    /// empty box, the insert path uses maxId as the voucher number and the update path keeps the
    /// row's old voucher number.
    /// </summary>
    TextBox VoucherNum = new TextBox();
    /// <summary>
    /// Voucher number settled on by the current insert, update or delete. gdv_RowCommand,
    /// UpdateCustomer and gdv_RowDeleting set it before they write to SALES.
    /// </summary>
    string VoucherNo = "";

    /// <summary>
    /// Receives one audit-log entry after each write step, and one each time btnGo_Click runs.
    /// </summary>
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Every catch block hands its exception and the SQL text in use to WriteToLog. Most handlers
    /// then carry on, so a logged failure usually looks to the user like an empty or unchanged
    /// result.
    /// </summary>
    Export exp = new Export();

    /// <summary>
    /// ODBC connection string. It is passed to GetAreaId and to UpdateData; the other ODBC work
    /// reads the same setting again.
    /// </summary>
    string connectionString = ConfigurationSettings.AppSettings["ConnectionString"];

    OdbcConnection conn;
    /// <summary>
    /// Shared SQL scratch text. Nearly every method overwrites it before running a command, and
    /// most catch blocks log its current value, so it always holds the text most recently assigned
    /// in this request.
    /// </summary>
    string Query;

    /// <summary>
    /// Item classification condition taken from Session, with double quotes turned into single
    /// quotes. When it is not empty, getItems and gdv_RowDataBound insert it as-is as a WHERE
    /// condition on PItem.
    /// </summary>
    string division;
    string areaId;
    /// <summary>
    /// userId selects the user's areas in rbSelection_SelectedIndexChanged and feeds GetAreaId.
    /// </summary>
    String userId;
    /// <summary>
    /// Both fields start from Session["UserAreaID"]. strAreaId is replaced by the distributor's
    /// AREAID in ddlDist_SelectedIndexChanged, which also stores it in Session["strAreaId"]. All
    /// item-list queries read it from Session because this field is reset on each request.
    /// </summary>
    string strAreaId;
    string strAreaId1;

    /// <summary>
    /// Period setting of the selected distributor. It stays 0 when the settings row is missing or
    /// its value is NULL, and that sends the page to daily entry.
    /// </summary>
    int cntPeriod;
    /// <summary>
    /// Holds what dmGen.GetIntID returns for the MAX(ID) query on MANUALSALESENTRY. gdv_RowCommand
    /// uses it as the Id of the inserted row and, when no voucher number was typed, as its voucher
    /// number.
    /// </summary>
    int maxId;
    /// <summary>
    /// chkParty, chkBrand and chkItem are 0/1 flags from CheckValidRBCriteria. On every load they
    /// enable or disable rbCriteria items 0 (party), 1 (brand) and 2 (item).
    /// </summary>
    int chkParty;
    int chkBrand;
    int chkItem;
    /// <summary>
    /// grdParty, grdBrand and grdItem record which rbCriteria option is chosen; at most one is 1.
    /// They are saved to ViewState and restored in Page_Load, and they drive customer and product
    /// resolution, the grid query branch and column hiding.
    /// </summary>
    int grdParty;
    int grdBrand;
    int grdItem;
    /// <summary>
    /// BRAND settings count stored by ddlDist_SelectedIndexChanged and kept in ViewState.
    /// gdv_RowDataBound reads it when it fills the edit-row item list.
    /// </summary>
    int itemBrand;
    /// <summary>
    /// The fields from party down to Voucher hold settings counts written by getHideColumnsTrue;
    /// brand is also set by LoadSales, BindData and OnPaging. Each nonzero count makes one gdv
    /// column visible.
    /// </summary>
    int party;
    int item;
    int sQty;
    int sQtyC;
    int fQty;
    int price;
    int brand;
    int chalanNo;
    int chalanDt;
    int Voucher;
    /// <summary>
    /// Result of the duplicate checks. Because it is a field, a failed check query returns whatever
    /// an earlier check in this request stored, or 0.
    /// </summary>
    int returnValue;

    /// <summary>
    /// Transaction on ConnectionInsert. It spans the MANUALSALESENTRY and SALES writes of a single
    /// insert or update so both commit or roll back together.
    /// </summary>
    OdbcTransaction TransactionOdbc;
    /// <summary>
    /// oldCustomerId and oldItemId are filled by ReadOldCustItem before an edit soft-deletes the
    /// row. UpdateSales uses them in its WHERE clause to find the SALES row that mirrors the old
    /// values.
    /// </summary>
    string oldCustomerId = "";
    string oldItemId = "";

    /// <summary>
    /// Runs on every request before the control event handlers. It reads session values, restores
    /// the criteria flags, hides panels on the first load, and recomputes which rbCriteria options
    /// are enabled for the distributor currently selected.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        string str = ConfigurationSettings.AppSettings["SqlConnectionString"];
        // Session["ItemClassificationCriteria"] must exist; calling ToString on a missing key
        // throws NullReferenceException before anything else on the page runs.
        division = Session["ItemClassificationCriteria"].ToString().Replace("\"", "'");
        userId = (string)Session["UserId"];
        strAreaId = (string)Session["UserAreaID"];
        strAreaId1 = (string)Session["UserAreaID"];
        areaId = link.GetAreaId(connectionString, userId);

        // Labels are cleared on every request, so a message shows only for the postback that set
        // it.
        errLabel.Text = "";
        errLbl.Text = "";

        // Fields are reset on each request, so the criteria flags come back from ViewState.
        // Convert.ToInt32(null) gives 0, so on a first visit all four are 0.
        grdParty = Convert.ToInt32(ViewState["grdParty"]);
        grdBrand = Convert.ToInt32(ViewState["grdBrand"]);
        grdItem = Convert.ToInt32(ViewState["grdItem"]);
        itemBrand = Convert.ToInt32(ViewState["itemBrand"]);

        // On the first GET only the mode selector is usable; rbSelection_SelectedIndexChanged
        // makes the other controls visible.
        if (!Page.IsPostBack)
        {
            allPanel.Visible = false;
            custPanel.Visible = false;
            monthPanel.Visible = false;
            pnlDaily.Visible = false;
            rbCriteria.Visible = false;
            lblDist.Visible = false;
            ddlDist.Visible = false;
            VoucherNum.Text = "";        
        }
        // Rerun on every request because ddlDist may have changed. On the first load ddlDist has
        // no selection, SelectedValue is "", every count is 0, and all three criteria options are
        // disabled.
        CheckValidRBCriteria();
        // rbCriteria item 0 (party) stays selectable only when the distributor has a Party
        // setting; items 1 (brand) and 2 (item) follow chkBrand and chkItem in the same way.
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
    /// Counts DistributorFileTypeSettings rows for module 1 and the selected distributor in which
    /// Party, Item and BRAND are set, and reduces each count to a 0/1 flag. Each query uses its own
    /// connection. A failed query is only logged and leaves its flag at the previous value, which
    /// is 0 on a fresh request.
    /// </summary>
    private void CheckValidRBCriteria()
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and Party = 'true'";
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand comm = new SqlCommand(Query, sqlcon))
                {
                    comm.CommandType = CommandType.Text;
                    chkParty = Convert.ToInt32(comm.ExecuteScalar());
                }
                sqlcon.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :CheckValidRBCriteria Query:" + Query, ex.ToString());
            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
        // Reduces the count to a flag: a count of 3 becomes 1, and 0 stays 0.
        if (chkParty == 0)
        {
            chkParty = 0;
        }
        else
        {
            chkParty = 1;
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and Item = 'true'";
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand comm = new SqlCommand(Query, sqlcon))
                {
                    comm.CommandType = CommandType.Text;
                    chkItem = Convert.ToInt32(comm.ExecuteScalar());
                }
                sqlcon.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :CheckValidRBCriteria Query:" + Query, ex.ToString());
            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
        // Same reduction for the Item count.
        if (chkItem == 0)
        {
            chkItem = 0;
        }
        else
        {
            chkItem = 1;
        }

        Query = "";
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and BRAND = 'true'";
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand comm = new SqlCommand(Query, sqlcon))
                {
                    comm.CommandType = CommandType.Text;
                    chkBrand = Convert.ToInt32(comm.ExecuteScalar());
                }
                sqlcon.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :CheckValidRBCriteria Query:" + Query, ex.ToString());
            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
        // Same reduction for the BRAND count.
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
    /// Binds ddlMonth to every month in PDate. It binds ddlYear to the years that share today's
    /// financial year (FYear in PDate), so only years in the current financial year can be chosen.
    /// Each list gets a prompt at index 0; btnGo_Click rejects that prompt by matching its text.
    /// </summary>
    void fillMonthYearCombo()
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        Query = "";
        // Month values are bound as DataValueField and MonthName as the text. Entry paths build
        // the voucher date from the text, so the names must be parseable by DateTime.Parse in the
        // server culture.
        Query = "select distinct [Month], MonthName from PDate order by [MONTH]";
        ddlMonth.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        ddlMonth.DataTextField = "MonthName";
        ddlMonth.DataValueField = "Month";
        ddlMonth.DataBind();
        ddlMonth.Items.Insert(0, "Select Month");

        string Fyear = "";
        object obj;
        Query = "";
        // Looks up the FYear of the current calendar month and year.
        Query = "select distinct FYear from pdate where MONTH = '" + System.DateTime.Now.Month + "' and YEAR = '" + System.DateTime.Now.Year + "'";
        using (SqlConnection SQLCon = new SqlConnection(SQLConnection))
        {
            try
            {
                if (SQLCon.State == 0)
                    SQLCon.Open();
                using (SqlCommand command = new SqlCommand(Query, SQLCon))
                {
                    command.CommandType = CommandType.Text;
                    // When no row matches, ExecuteScalar returns null, not DBNull, so this test
                    // passes and Convert.ToString(null) gives "". Only a NULL FYear value is
                    // skipped. The query is executed a second time for the conversion.
                    obj = command.ExecuteScalar();
                    if (obj != DBNull.Value)
                        Fyear = Convert.ToString(command.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :fillMonthYearCombo Query: " + Query, ex.ToString());
            }
            finally
            {
                if (SQLCon.State == ConnectionState.Open)
                    SQLCon.Close();
            }
        }  
                 
        Query = "";
        // With Fyear left "" the year list holds only PDate rows whose FYEAR is empty, and often
        // just the prompt.
        Query = "select distinct YEAR from PDate where FYEAR = '" + Fyear + "'";
        ddlYear.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        ddlYear.DataTextField = "YEAR";
        ddlYear.DataValueField = "YEAR";
        ddlYear.DataBind();
        ddlYear.Items.Insert(0, "Select YEAR");
    }
        
    /// <summary>
    /// Handles the choice of a distributor or customer. It picks monthly or daily date entry from
    /// the Period setting. In distributor mode it also stores the voucher switch, the brand flag
    /// and the area id, and resets the criteria so the user chooses again. Any exception is logged
    /// and the page simply keeps its current state.
    /// </summary>
    protected void ddlDist_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            errLabel.Text = "";
            lblNote.Text = "";
            lblWarning.Text = "";

            string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];

            // rbSelection index 0 is distributor mode, the same value that sets
            // Session["tertiarySale"] to "0".
            if (rbSelection.SelectedIndex.ToString() == "0")
            {
               
                // Uses the conn field, not a local variable, so the finally block at the end of
                // this method can close it on every exit path.
                conn = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
                conn.ConnectionTimeout = 0;
                conn.Open();
                OdbcCommand comm = new OdbcCommand("select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'", conn);
                object obj = comm.ExecuteScalar();
                // ExecuteScalar returns null when the distributor has no settings row. cntPeriod
                // then keeps 0 and the daily branch runs.
                if (obj != null && !(obj is DBNull))
                {
                    cntPeriod = int.Parse(comm.ExecuteScalar().ToString());
                }
                // A Period of 7 shows the month/year panel and fills its dropdowns. Any other
                // value shows the single date box and a note that the sale is entered for that
                // date.
                if (cntPeriod == 7)
                {
                    monthPanel.Visible = true;
                    txtInvoiceDate.Text = "";
                    pnlDaily.Visible = false;
                    fillMonthYearCombo();
                    lblNote.Text = "";
                    lblWarning.Text = "";
                }
                else
                {
                    monthPanel.Visible = false;
                    pnlDaily.Visible = true;
                    txtInvoiceDate.Text = "";
                    lblNote.Text = "You have to enter Sale for selected date.";
                    lblWarning.Text = "";
                }
                
                int CheckVouherFlas = 0;

                Query = "";
                // Counts settings rows with Voucher=1. The count goes to
                // ViewState["VoucherNoActive"]; later a value above 0 means the voucher number is
                // read from the grid's txtVoucherNo box instead of being derived.
                Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and  Voucher=1";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            CheckVouherFlas = Convert.ToInt32(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }

                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :ddlDist_SelectedIndexChanged Query: " + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open)
                            SQLConnection.Close();
                    }
                }
                ViewState["VoucherNoActive"] = CheckVouherFlas;

                Query = "";
                // BRAND count for this distributor. It is copied into ViewState with the other
                // flags below, so gdv_RowDataBound can read it on later requests.
                Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and BRAND = 'true'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            itemBrand = Convert.ToInt32(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :ddlDist_SelectedIndexChanged Query: " + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open)
                            SQLConnection.Close();
                    }
                }

                Query = "";
                // The distributor's AREAID goes into Session["strAreaId"], which every
                // area-filtered item query reads. If the distributor has no row,
                // Convert.ToString(null) gives "" and the LIKE '%%' test then matches every
                // non-null AreaParentId.
                Query = "select distinct AREAID from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            strAreaId = Convert.ToString(SQLcommand.ExecuteScalar());
                            Session["strAreaId"] = strAreaId;
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :ddlDist_SelectedIndexChanged Query: " + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }

                // Resets the criteria. The grd flags are zeroed and written back to ViewState so
                // Page_Load won't restore the filter chosen for the previous distributor.
                allPanel.Visible = false;
                custPanel.Visible = false;
                rbCriteria.Visible = true;
                rbCriteria.Items[0].Selected = false;
                rbCriteria.Items[1].Selected = false;
                rbCriteria.Items[2].Selected = false;
                txtCustHistory.Text = "";  
                hdfCustomerid.Value = "";
                ddlFill.Items.Clear();
                grdBrand = 0;
                grdItem = 0;
                grdParty = 0;
                ViewState["grdParty"] = grdParty;
                ViewState["grdBrand"] = grdBrand;
                ViewState["grdItem"] = grdItem;
                ViewState["itemBrand"] = itemBrand;
            }
            else
            {
                // Customer mode reads Period from CustomerFileTypeSettings through ReturnScaler
                // and compares it as the string "7". The voucher, brand and area settings are not
                // refreshed here.
                string period = string.Empty;
                Query = "";
                Query = "select Period from dbo.CustomerFileTypeSettings where ModuleType = 1 and CustomerId = '" + ddlDist.SelectedValue + "'";
                period = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                if (period == "7")
                {
                    monthPanel.Visible = true;
                    txtInvoiceDate.Text = "";
                    pnlDaily.Visible = false;
                    fillMonthYearCombo();
                }
                else
                {
                    monthPanel.Visible = false;
                    pnlDaily.Visible = true;
                    txtInvoiceDate.Text = "";
                }   
            }
            // Clears the grid so rows loaded for the previous selection can't be edited or deleted
            // under the new one.
            ClearGrid();
        }

        catch (Exception ex)
        {
            exp.WriteToLog("AddGroupFirmMaster.aspx.cs :ddlDist_SelectedIndexChanged Add Update Operation ", ex.ToString());
        }
        finally
        {
            // conn is null when the customer branch ran, hence the null check before closing.
            if (conn != null && conn.State == ConnectionState.Open) conn.Close(); 
        }
    }

    /// <summary>
    /// Turns the chosen criterion into flags. Index 0 shows the customer search panel. Index 1 or 2
    /// shows ddlFill filled with area-filtered items under the prompt "Select BRAND" or "Select
    /// ITEM". Exactly one of grdParty, grdBrand and grdItem ends as 1; choosing index 2, for
    /// example, leaves 0, 0, 1. All three are saved to ViewState for later requests.
    /// </summary>
    protected void rbCriteria_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Clears any customer or item chosen under the previous criterion, so it can't leak into
        // the new filter.
        txtCustHistory.Text = "";
        hdfCustomerid.Value = "";
        ddlFill.Items.Clear();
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
            if(Session["ItemClassificationCriteria"].ToString() != "") 
            {
                // Lists PItem rows in two groups: items linked in AreaItemRelevance to an area
                // whose AreaParentId contains the session area id, and items of the areas returned
                // by fnGetUserAreaParent for it. When a classification condition is set, it
                // narrows the list further.
                Query = "select distinct ItemId, Item from PItem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + @" and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
            }
            else
            {
                Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
            }

            ddlFill.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlFill.DataTextField = "Item";
            ddlFill.DataValueField = "ItemId";
            ddlFill.DataBind();
            // The prompt is inserted after DataBind so it stays at index 0. A ListItem built from
            // a string has Value equal to Text, so the prompt's value is "Select BRAND".
            ddlFill.Items.Insert(0, "Select BRAND");
            grdBrand = 1;
        }
        else
        {
            grdBrand = 0;
        }
        if (rbCriteria.SelectedIndex.ToString() == "2")
        {
            allPanel.Visible = true;
            custPanel.Visible = false;
            Query = "";
            if (Session["ItemClassificationCriteria"].ToString() != "")
            {
                Query = "select distinct ItemId, Item from PItem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + @" and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
            }
            else
            {
                // Same area-filtered PItem list as the brand option; only the prompt text differs.
                Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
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
        // Persists the flags, since Page_Load rebuilds the fields from ViewState on the next
        // request.
        ViewState["grdParty"] = grdParty;
        ViewState["grdBrand"] = grdBrand;
        ViewState["grdItem"] = grdItem;
        ClearGrid();
    }

    /// <summary>
    /// Fills gdv for the current criteria and then refills the footer item dropdown. The rows come
    /// from RetrieveData. An empty result still goes through FixGridHeader so the header and footer
    /// with the insert controls render. Column visibility is set before the dropdown is filled:
    /// getBrands when the BRAND count is exactly 1, getItems otherwise.
    /// </summary>
    private void LoadSales()
    {
        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        DataSet ds = RetrieveData();
        // Tables[0] exists only when the main query succeeded; RetrieveData returns an empty
        // DataSet if it failed.
        DataTable dataSource = ds.Tables[0];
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

        string TableName = "";
        string Field = "";
        string ParamCode = "";
        if ((string)Session["tertiarySale"] == "0")
        {
            TableName = "DistributorFileTypeSettings";
            Field = "DistributorId";
            ParamCode = ddlDist.SelectedValue;
        }
        if ((string)Session["tertiarySale"] == "1")
        {
            TableName = "CustomerFileTypeSettings";
            Field = "CustomerId";
            ParamCode = ddlDist.SelectedValue;
        }

        Query = "";
        // Counts BRAND settings in the distributor or customer settings table, whichever table the
        // current mode uses.
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and " + Field + " = '" + ddlDist.SelectedValue + "' and BRAND = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    brand = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :LoadSales Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        // Only a count of exactly 1 selects the brand prompt list. Both 0 and counts above 1 fall
        // to getItems.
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
    /// Builds and runs the grid's row query and returns the DataSet; BindData repeats the same
    /// steps and binds at once. It fixes the voucher date, takes a customer id from the party
    /// criterion, takes a product id from the item or brand criterion, reads the SaleType switch,
    /// and then picks one of four query shapes by which ids are set.
    /// </summary>
    private DataSet RetrieveData()
    {        
        int SaleType = 0;
        string item = "";
        string CustomerID = "";
        string Product = "";
        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string strVouchDt = "";

        string period = string.Empty;
        // Period is always read from DistributorFileTypeSettings here, even in customer mode.
        Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
        period = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        if (period == "7")
        {
            string strInvoiceMonth = "";
            // Builds "01-<month text>-<year text>", parses it in the server culture, and moves to
            // that month's last day; a 30-day month gives day 30. The "yyyy-MM-dd" form matches
            // convert(varchar(10),VoucherDate,120) in the row query.
            strInvoiceMonth = "01" + "-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            DateTime myDt = LastDayOfMonthFromDateTime(DateTime.Parse(strInvoiceMonth.ToString()));
            strVouchDt = myDt.ToString("yyyy-MM-dd");
        }
        else
        {
            // Daily mode: txtInvoiceDate must parse, or DateTime.Parse throws FormatException out
            // to the handler that called this.
            DateTime myDate = DateTime.Parse(txtInvoiceDate.Text);
            strVouchDt = myDate.ToString("yyyy-MM-dd");
        }

        // Party criterion. If no customer was picked in the search panel, the distributor's
        // UnkCustomerId is used instead.
        if (grdParty == 1)
        {
            string Party = hdfCustomerid.Value;
            if (Party.ToString() == "")
            {
                Query = "";
                Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            CustomerID = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
            else
            {
                // Keeps only the last 15 characters of the hidden field's value as the customer
                // id, so the value must be at least 15 characters long.
                CustomerID = Party.Substring(Party.Length - 15);
            }
        }

        // Item criterion. The product is the ddlFill value; an empty value falls back to the
        // distributor's UnkItemId.
        if (grdItem == 1)
        {
            Product = ddlFill.SelectedValue.ToString();
            if (Product.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
        }

        // Brand criterion. The ddlFill value becomes both item and Product; a non-empty item
        // selects the first query branch below. An empty value first tries a PItem lookup by
        // BRANDID with fixed Volume and ITEMSIZE, and then UnkItemId.
        if (grdBrand == 1)
        {
            Product = "";
            item = ddlFill.SelectedValue.ToString();
            Product = item.ToString();
            if (item.ToString() == "")
            {
                Query = "";
                Query = "select ItemId from pitem where BRANDID = '" + item.ToString() + "' and Volume = '9000' and ITEMSIZE = '9L'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
            if (Product.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
        }

        string TableName = "";
        string Field = "";
        string ParamCode = "";
        if ((string)Session["tertiarySale"] == "0")
        {
            TableName = "DistributorFileTypeSettings";
            Field = "DistributorId";
            ParamCode = ddlDist.SelectedValue;
        }
        if ((string)Session["tertiarySale"] == "1")
        {
            TableName = "CustomerFileTypeSettings";
            Field = "CustomerId";
            ParamCode = ddlDist.SelectedValue;
        }

        Query = "";
        // SaleType counts settings rows with QtyType '12' and SaleQuantity set. It is written into
        // the SQL CASE as a literal, so only a count of exactly 1 changes how SaleQuantityB is
        // computed.
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and QtyType = '12' and " + Field + " = '" + ParamCode + "' and SaleQuantity = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    SaleType = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData  Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }

        string strMainQuery = "";

        if ((string)Session["tertiarySale"] == "0")
        {
            // Branch order: a brand item first, then a customer id, then a product id, then every
            // active row for the date and distributor. The first and third branches filter the
            // same way, on M.ItemId = @ItemId.
            if (item.ToString() != "")
            {
                // Splits stored quantities for display. With SaleQuantity 41 and bpc 12,
                // SaleQuantityC is 3. SaleQuantityB is 5 (41 % 12) unless SaleType is 1, in which
                // case it is the full 41. Only rows with IsDelete 'false' are returned, ordered by
                // ID. ChalanDate is shown as style 106 with spaces replaced by dashes.
                strMainQuery = @"select M.ID, " +
                                "RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, " +
                                "i.ItemId, " +
                                "i.Item as Item, " +
                                "floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], " +
                                "case when " + SaleType + " = 1 " + "then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], " +
                                "M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, " +
                                "M.PriceToStockiest,M.VoucherNumber as Voucher " +
                                "from MANUALSALESENTRY M, PCustomer C, PItem I " +
                                "where convert(varchar(10),M.VoucherDate,120)  = @VouchDt and M.DistributorId = @DistId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = @ItemId ORDER BY M.ID ";
            }
            else if (CustomerID.ToString() != "")
            {
                strMainQuery = @"select M.ID, " +
                                "RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, " +
                                "i.ItemId, " +
                                "i.Item as Item, " +
                                "floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], " +
                                "case when " + SaleType + " = 1 " + "then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], " +
                                "M.FreeQuantity, M.ChalanNumber,REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, " +
                                "M.PriceToStockiest,M.VoucherNumber as Voucher " +
                                "from MANUALSALESENTRY M, PCustomer C, PItem I " +
                                "where convert(varchar(10),M.VoucherDate,120)  = @VouchDt and M.DistributorId = @DistId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.CustomerId = @CustId ORDER BY M.ID ";
            }
            else if (Product.ToString() != "")
            {
                strMainQuery = @"select M.ID, " +
                                "RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, " +
                                "i.ItemId, " +
                                "i.Item as Item, " +
                                "floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], " +
                                "case when " + SaleType + " = 1 " + "then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], " +
                                "M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, " +
                                "M.PriceToStockiest,M.VoucherNumber as Voucher " +
                                "from MANUALSALESENTRY M, PCustomer C, PItem I " +
                                "where convert(varchar(10),M.VoucherDate,120)  = @VouchDt and M.DistributorId = @DistId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = @ItemId ORDER BY M.ID";
            }
            else
            {
                strMainQuery = @"select M.ID, " +
                                "RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, " +
                                "i.ItemId, " +
                                "i.Item as Item, " +
                                "floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], " +
                                "case when " + SaleType + " = 1 " + "then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], " +
                                "M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, " +
                                "M.PriceToStockiest,M.VoucherNumber as Voucher " +
                                "from MANUALSALESENTRY M, PCustomer C, PItem I " +
                                "where convert(varchar(10),M.VoucherDate,120)  = @VouchDt and M.DistributorId = @DistId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ORDER BY M.ID ";
            }
        }
        if ((string)Session["tertiarySale"] == "1")
        {
            // Retail rows come from RETAILSALES. ID, FreeQuantity, ChalanNumber, ChalanDate and
            // PriceToStockiest are returned as empty strings so the grid's columns still bind.
            // @DistId is compared with M.CustomerId because in this mode ddlDist lists customers.
            strMainQuery = @"select '' ID, M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + SaleType + " = 1 " + "then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], '' FreeQuantity, '' ChalanNumber, '' ChalanDate, '' PriceToStockiest from RETAILSALES M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = @VouchDt and M.CustomerId = @DistId and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ";
        }

        DataSet dataSet = new DataSet();
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand comm = new SqlCommand(strMainQuery, SQLConnection))
                {
                    // All four parameters are added whatever the shape; each query text references
                    // only some of them and the rest are sent unused.
                    comm.Parameters.AddWithValue("@VouchDt", strVouchDt ?? "");
                    comm.Parameters.AddWithValue("@DistId", ddlDist.SelectedValue ?? "");
                    comm.Parameters.AddWithValue("@ItemId", Product ?? "");
                    comm.Parameters.AddWithValue("@CustId", CustomerID ?? "");
                    using (SqlDataAdapter adapter = new SqlDataAdapter(comm)) adapter.Fill(dataSet);
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :RetrieveData Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        return dataSet;
    }

    /// <summary>
    /// Gives an empty table one blank row so the GridView renders its header and footer. With an
    /// empty source the grid shows only the empty-data area, yet getItems, getBrands and
    /// gdv_RowCommand all look up controls in the footer row. The blank row is then hidden and its
    /// cells removed. The caller's table gains that row.
    /// </summary>
    private void FixGridHeader(DataTable dataSource)
    {
        dataSource.Rows.Add(dataSource.NewRow());
        gdv.DataSource = dataSource;
        gdv.DataBind();
        gdv.Rows[0].Visible = false;
        gdv.Rows[0].Controls.Clear();
    }

    /// <summary>
    /// Same criteria resolution and row query as RetrieveData, but it runs through GetData and
    /// binds gdv directly, then refills the footer item dropdown. Every handler that changes rows
    /// or edit state calls it so the grid matches the database: edit, cancel, update, delete,
    /// insert and paging.
    /// </summary>
    private void BindData()
    {
        int SaleType = 0;
        string CustomerID = "";
        string Product = "";
        string item = "";
        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string strVouchDt = "";

        // Both message labels are cleared here, so callers that report a result set errLabel after
        // calling BindData.
        errLbl.Text = "";
        errLabel.Text = "";

        string period = string.Empty;
        Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
        period = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        // Same date rule as RetrieveData: last day of the chosen month and year, or the daily
        // date, formatted as "yyyy-MM-dd".
        if (period == "7")
        {            
            string strInvoiceMonth = "";
            strInvoiceMonth = "01" + "-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            DateTime myDt = LastDayOfMonthFromDateTime(DateTime.Parse(strInvoiceMonth.ToString()));
            strVouchDt = myDt.ToString("yyyy-MM-dd");
        }
        else
        {
            DateTime myDate = DateTime.Parse(txtInvoiceDate.Text);
            strVouchDt = myDate.ToString("yyyy-MM-dd");
        }  

        if (grdParty == 1)
        {
            string Party = hdfCustomerid.Value;           

            if (Party.ToString() == "")
            {
                Query = "";
                Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            CustomerID = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
            else
            {
                // Only the last 15 characters of the hidden customer value are kept; the value
                // must be at least that long.
                CustomerID = Party.Substring(Party.Length - 15);
            }
        }

        if (grdItem == 1)
        {
            Product = ddlFill.SelectedValue.ToString();
            if (Product.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }

        }

        // Brand criterion overrides any product chosen above; the fallback chain is the same as in
        // RetrieveData.
        if (grdBrand == 1)
        {
            Product = "";
            item = ddlFill.SelectedValue.ToString();
            Product = item.ToString();
            if (item.ToString() == "")
            {
                Query = "";
                Query = "select ItemId from pitem where BRANDID = '" + item.ToString() + "' and Volume = '9000' and ITEMSIZE = '9L'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
            if (Product.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
        }

        string TableName = "";
        string Field = "";
        string ParamCode = "";
        if ((string)Session["tertiarySale"] == "0")
        {
            TableName = "DistributorFileTypeSettings";
            Field = "DistributorId";
            ParamCode = ddlDist.SelectedValue;
        }
        if ((string)Session["tertiarySale"] == "1")
        {
            TableName = "CustomerFileTypeSettings";
            Field = "CustomerId";
            ParamCode = ddlDist.SelectedValue;
        }

        Query = "";
        // SaleType is computed again for this bind and embedded in the CASE below.
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and QtyType = '12' and " + Field + " = '" + ddlDist.SelectedValue + "' and SaleQuantity = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    SaleType = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }

        string strMainQuery = "";
        if ((string)Session["tertiarySale"] == "0")
        {
            // Same four-way choice as RetrieveData: brand item, customer, product, or every active
            // row of the date.
            if (item.ToString() != "")
            {
                strMainQuery = @"select M.ID, " +
                                "RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, " +
                                "i.ItemId, " +
                                "i.Item as Item, " +
                                "floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], " +
                                "case when " + SaleType + " = 1 " + "then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], " +
                                "M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, " + 
                                "M.PriceToStockiest,M.VoucherNumber as Voucher " + 
                                "from MANUALSALESENTRY M, PCustomer C, PItem I " +
                                "where convert(varchar(10),M.VoucherDate,120)  = @VouchDt and M.DistributorId = @DistId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = @ItemId ORDER BY M.ID ";
            }
            else if (CustomerID.ToString() != "")
            {
                strMainQuery = @"select M.ID, " + 
                                "RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, " + 
                                "i.ItemId, " + 
                                "i.Item as Item, " +
                                "floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], " +
                                "case when " + SaleType + " = 1 " + "then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], " + 
                                "M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, " +
                                "M.PriceToStockiest,M.VoucherNumber as Voucher " + 
                                "from MANUALSALESENTRY M, PCustomer C, PItem I " +
                                "where convert(varchar(10),M.VoucherDate,120)  = @VouchDt and M.DistributorId = @DistId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.CustomerId = @CustId ORDER BY M.ID ";
            }
            else if (Product.ToString() != "")
            {
                strMainQuery = @"select M.ID, " +
                                "RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, " +
                                "i.ItemId, " +
                                "i.Item as Item, " +
                                "floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], " + 
                                "case when " + SaleType + " = 1 " + "then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], " + 
                                "M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, " + 
                                "M.PriceToStockiest,M.VoucherNumber as Voucher " + 
                                "from MANUALSALESENTRY M, PCustomer C, PItem I " +
                                "where convert(varchar(10),M.VoucherDate,120)  = @VouchDt and M.DistributorId = @DistId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId and M.ItemId = @ItemId ORDER BY M.ID";
            }
            else
            {
                strMainQuery = @"select M.ID, " + 
                                "RTRIM(PARTY)+','+ AREA + ',' +LICENCETYPE+ ',' +LICENCENO+ '_' + M.CustomerId as Customer, " + 
                                "i.ItemId, " + 
                                "i.Item as Item, " + 
                                "floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], " +
                                "case when " + SaleType + " = 1 " + "then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], " +
                                "M.FreeQuantity, M.ChalanNumber, REPLACE(RTRIM(LTRIM(CONVERT(CHAR(15), M.ChalanDate, 106))),' ','-') as ChalanDate, " +
                                "M.PriceToStockiest,M.VoucherNumber as Voucher " +
                                "from MANUALSALESENTRY M, PCustomer C, PItem I " +
                                "where convert(varchar(10),M.VoucherDate,120)  = @VouchDt and M.DistributorId = @DistId and m.IsDelete= 'false' and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ORDER BY M.ID ";
            }
        }
        if ((string)Session["tertiarySale"] == "1")
        {
            // Customer mode reads RETAILSALES, matching the customer in ddlDist through @DistId.
            strMainQuery = @"select '' ID, M.CustomerId as Customer, i.ItemId, i.Item as Item, floor(m.SaleQuantity / I.bpc) as [SaleQuantityC], case when " + SaleType + " = 1 " + "then m.SaleQuantity else floor(m.SaleQuantity % I.bpc) end as [SaleQuantityB], '' FreeQuantity, '' ChalanNumber, '' ChalanDate, '' PriceToStockiest from RETAILSALES M, PCustomer C, PItem I where convert(varchar(10),M.VoucherDate,120)  = @VouchDt and M.CustomerId = @DistId and C.CustomerId = M.CustomerId and i.ItemId = m.ItemId ";
        }
        // The command is created without a connection; GetData attaches one.
        SqlCommand cmd = new SqlCommand(strMainQuery);
        cmd.Parameters.AddWithValue("@VouchDt", strVouchDt ?? "");
        cmd.Parameters.AddWithValue("@DistId", ddlDist.SelectedValue ?? "");
        cmd.Parameters.AddWithValue("@ItemId", Product ?? "");
        cmd.Parameters.AddWithValue("@CustId", CustomerID ?? "");
        // GetData returns an empty table when its query fails, which then takes the empty-grid
        // path.
        DataTable dataSource = GetData(cmd);
        if (dataSource.Rows.Count == 0) FixGridHeader(dataSource);
        else { gdv.DataSource = dataSource; gdv.DataBind(); }
        Query = "";
        // DataBind rebuilt the footer and emptied its item dropdown, so the BRAND check runs again
        // to pick getBrands or getItems.
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and " + Field + " = '" + ddlDist.SelectedValue + "' and BRAND = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    brand = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :BindData  Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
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
    /// Attaches a new SqlConnection to cmd, fills a DataTable and returns it. On failure it logs
    /// the error with the command text and returns the table as it stands, so callers can't tell a
    /// failure from a query that found no rows.
    /// </summary>
    private DataTable GetData(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        SqlConnection SQLConnection = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
        try
        {
            SqlDataAdapter sda = new SqlDataAdapter();
            cmd.CommandType = CommandType.Text;
            cmd.Connection = SQLConnection;
            SQLConnection.Open();
            sda.SelectCommand = cmd;
            sda.Fill(dt);
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :GetData  Query:" + cmd.CommandText.ToString(), ex.ToString());
        }
        finally
        {
            if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
        }
        return dt;
    }

    /// <summary>
    /// BindData sets the data source. Setting PageIndex and binding again with that same source
    /// shows the requested page. That second DataBind rebuilds the footer, so the BRAND check is
    /// repeated to refill the footer item dropdown.
    /// </summary>
    protected void OnPaging(object sender, GridViewPageEventArgs e)
    {
        BindData();
        gdv.PageIndex = e.NewPageIndex;
        gdv.DataBind();

        string TableName = "";
        string Field = "";
        string ParamCode = "";
        if ((string)Session["tertiarySale"] == "0")
        {
            TableName = "DistributorFileTypeSettings";
            Field = "DistributorId";
            ParamCode = ddlDist.SelectedValue;
        }
        if ((string)Session["tertiarySale"] == "1")
        {
            TableName = "CustomerFileTypeSettings";
            Field = "CustomerId";
            ParamCode = ddlDist.SelectedValue;
        }

        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and " + Field + " = '" + ddlDist.SelectedValue + "' and BRAND = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    brand = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :OnPaging  Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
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
    /// Puts row e.NewEditIndex into edit mode and rebinds. It then disables every footer insert
    /// control, so no new row can be added while a row is being edited. The edited row's voucher
    /// box is disabled too, so the voucher number can't be changed during the edit.
    /// </summary>
    protected void EditCustomer(object sender, GridViewEditEventArgs e)
    {
        // EditIndex must be set before BindData so the grid renders that row with its edit
        // template and gdv_RowDataBound fills its item dropdown.
        gdv.EditIndex = e.NewEditIndex;
        BindData();
        
        Button ibtnFooter = (Button)gdv.FooterRow.FindControl("btnInsert");
        ibtnFooter.Enabled = false;

        TextBox txtFooterSaleQuantity = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantity");
        txtFooterSaleQuantity.Enabled = false;

        TextBox txtFooterSaleQuantityB = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantityB");
        txtFooterSaleQuantityB.Enabled = false;

        DropDownList ddlFooterItemName = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
        ddlFooterItemName.Enabled = false;

        TextBox txtFooterCustomerCode = (TextBox)gdv.FooterRow.FindControl("txtCustomerID");
        txtFooterCustomerCode.Enabled = false;

        TextBox txtFooterPriceToStockiest = (TextBox)gdv.FooterRow.FindControl("txtPriceToStockiest");
        txtFooterPriceToStockiest.Enabled = false;

        TextBox txtFooterVoucherNo = (TextBox)gdv.FooterRow.FindControl("txtVoucherNo");
        txtFooterVoucherNo.Enabled = false;

        TextBox txtFooterChalanNumber = (TextBox)gdv.FooterRow.FindControl("txtChalanNumber");
        txtFooterChalanNumber.Enabled = false;

        TextBox txtFooterChalanDate = (TextBox)gdv.FooterRow.FindControl("txtChalanDate");
        txtFooterChalanDate.Enabled = false;

        // The index is relative to the rows of the current page, as GridView reports it.
        GridViewRow rowEditVc = gdv.Rows[e.NewEditIndex];
        TextBox txtEditVCPriceToStockiest = (TextBox)rowEditVc.FindControl("txtVoucherNo");
        txtEditVCPriceToStockiest.Enabled = false;
    }

    /// <summary>
    /// EditIndex -1 leaves edit mode. BindData rebuilds the footer with its controls enabled again.
    /// </summary>
    protected void CancelEdit(object sender, GridViewCancelEditEventArgs e)
    {
        gdv.EditIndex = -1;
        BindData();
    }

    /// <summary>
    /// Saves an edited grid row. It resolves item and customer ids from the row, the criteria and
    /// the distributor's unknown-id fallbacks, turns the two quantity boxes into one quantity via
    /// bpc, and rejects exact duplicates. In distributor mode one ODBC transaction marks the old
    /// MANUALSALESENTRY row deleted, inserts a replacement with the same Id, and rewrites the
    /// matching SALES row. In customer mode it updates RETAILSALES and appends a RETAILSALES_Backup
    /// row.
    /// </summary>
    protected void UpdateCustomer(object sender, GridViewUpdateEventArgs e)
    {
        string CustomerID = "";
        string Product = "";
        string strFinalItem = "";
        string strVouchDt = "";
        string custCode = "";
        string itemCode = "";
        int bpc = 0;
        int SaleQty = 0;
        int freeQty = 0;
        Double price = 0.0;

        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string DistId = "";

        getBPCQty(ddlDist.SelectedValue);

        // The DataKeys value is the row's MANUALSALESENTRY ID. It is used both to find the old row
        // and as the Id of the replacement.
        string strSaleId = gdv.DataKeys[e.RowIndex].Value.ToString();

        GridViewRow row = gdv.Rows[e.RowIndex];
        TextBox txtGridSaleQuantity = (TextBox)row.FindControl("txtSaleQuantity");
        TextBox txtGridSaleQuantityB = (TextBox)row.FindControl("txtSaleQuantityB");
        DropDownList ddlGridItemName = (DropDownList)row.FindControl("cmbItemId");
        TextBox txtGrdCustomerId = (TextBox)row.FindControl("txtCustomerID");
        HiddenField hdfGridCustId = (HiddenField)row.FindControl("hdfGridCustomerId");

        // Fills in a blank quantity box: "2" and "" becomes "2" and "0". Two zeros are blanked so
        // the required-field test below rejects the row; a zero-quantity sale can't be saved this
        // way.
        if (txtGridSaleQuantityB.Text == "" && txtGridSaleQuantity.Text != "") { txtGridSaleQuantityB.Text = "0"; }
        else if (txtGridSaleQuantity.Text == "" && txtGridSaleQuantityB.Text != "") { txtGridSaleQuantity.Text = "0"; }
        else if (txtGridSaleQuantity.Text == "0" && txtGridSaleQuantityB.Text == "0")
        {
            txtGridSaleQuantity.Text = "";
            txtGridSaleQuantityB.Text = "";
        }

        // The prompt "Select Item" means no item was picked in the row, so the ddlFill value is
        // used. strFinalItem is only checked for emptiness below.
        if (ddlGridItemName.SelectedItem.ToString() == "Select Item")
        {
            strFinalItem = ddlFill.SelectedValue.ToString();
        }
        else
        {
            strFinalItem = ddlGridItemName.SelectedValue.ToString();
        }

        // An empty customer box in the row means the header search value is used, and then
        // UnkCustomerId. Otherwise the row's hidden customer id is used.
        if (txtGrdCustomerId.Text == "")
        {
            CustomerID = hdfCustomerid.Value;
            if (hdfCustomerid.Value == "")
            {
                Query = "";
                Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            CustomerID = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
        }
        else
        {
            CustomerID = hdfGridCustId.Value;
        }

        if (txtGridSaleQuantity.Text == "0" && txtGridSaleQuantityB.Text == "0")
        {
            txtGridSaleQuantity.Text = "";
            txtGridSaleQuantityB.Text = "";
        }

        // In customer mode the customer is always the entry selected in ddlDist, whatever the row
        // held.
        if ((string)Session["tertiarySale"] == "1")
        {
            CustomerID = ddlDist.SelectedValue;
        }

        // All four must be present to save. Otherwise the user sees "Please fill required fields."
        // and nothing is written.
        if (txtGridSaleQuantity.Text != "" && txtGridSaleQuantityB.Text != "" && strFinalItem.ToString() != "" && CustomerID.ToString() != "")
        {
            string distId = ddlDist.SelectedValue;

            string period = string.Empty;
            Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
            period = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
            // Update paths keep a time part ("yyyy-MM-dd HH:mm:ss"). The SQL conversions to
            // varchar(10) compare only the first ten characters, so the time is ignored in
            // matches.
            if (period == "7")
            {                
                string strInvoiceMonth = "";
                strInvoiceMonth = "01" + "-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
                DateTime myDt = LastDayOfMonthFromDateTime(DateTime.Parse(strInvoiceMonth.ToString()));
                strVouchDt = myDt.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                strVouchDt = (DateTime.Parse(txtInvoiceDate.Text)).ToString("yyyy-MM-dd HH:mm:ss");
            }

            TextBox txtFreeQuantity = (TextBox)gdv.Rows[e.RowIndex].FindControl("txtFreeQuantity");

            TextBox txtChalanNumber = (TextBox)gdv.Rows[e.RowIndex].FindControl("txtChalanNumber");
            TextBox txtChalanDate = (TextBox)gdv.Rows[e.RowIndex].FindControl("txtChalanDate");
            TextBox txtFooterPriceToStockiest = (TextBox)gdv.Rows[e.RowIndex].FindControl("txtPriceToStockiest");
            string chalanNo = txtChalanNumber.Text;
            string chalanDt = txtChalanDate.Text;

            // The customer id is resolved again for distributor mode. The party criterion uses the
            // header search value trimmed to its last 15 characters. Otherwise the row's hidden
            // field is trimmed the same way, and UnkCustomerId is used when it is empty.
            if ((string)Session["tertiarySale"] == "0")
            {
                if (grdParty == 1)
                {
                    string Party = hdfCustomerid.Value;
                    if (Party.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                        {
                            try
                            {
                                SQLConnection.Open();
                                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                                {
                                    SQLcommand.CommandType = CommandType.Text;
                                    CustomerID = Convert.ToString(SQLcommand.ExecuteScalar());
                                }
                                SQLConnection.Close();
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer Query:" + Query, ex.ToString());
                            }
                            finally
                            {
                                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                            }
                        }
                    }
                    else
                    {
                        CustomerID = Party.Substring(Party.Length - 15);
                    }
                }
                else
                {
                    string strGridCustomerID = ((HiddenField)row.FindControl("hdfGridCustomerId")).Value;
                    if (strGridCustomerID.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                        {
                            try
                            {
                                SQLConnection.Open();
                                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                                {
                                    SQLcommand.CommandType = CommandType.Text;
                                    CustomerID = Convert.ToString(SQLcommand.ExecuteScalar());
                                }
                                SQLConnection.Close();
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                            }
                            finally
                            {
                                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                            }
                        }
                    }
                    else
                    {
                        CustomerID = strGridCustomerID.Substring(strGridCustomerID.Length - 15);
                    }
                }
            }

            // Product comes from ddlFill under the item criterion. Otherwise it is the row
            // dropdown's Text, which is its selected value, and UnkItemId is used when that is
            // empty.
            if (grdItem == 1)
            {
                Product = ddlFill.SelectedValue.ToString();
                if (Product.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                    using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                    {
                        try
                        {
                            SQLConnection.Open();
                            using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                            {
                                SQLcommand.CommandType = CommandType.Text;
                                Product = Convert.ToString(SQLcommand.ExecuteScalar());
                            }
                            SQLConnection.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                        }
                    }
                }
            }
            else
            {
                Product = ((DropDownList)row.FindControl("cmbItemId")).Text;
                if (Product.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                    using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                    {
                        try
                        {
                            SQLConnection.Open();
                            using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                            {
                                SQLcommand.CommandType = CommandType.Text;
                                Product = Convert.ToString(SQLcommand.ExecuteScalar());
                            }
                            SQLConnection.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                        }
                    }
                }
            }

            // The brand criterion overrides both choices above, with the PItem brand lookup and
            // UnkItemId as fallbacks.
            if (grdBrand == 1)
            {
                Product = "";
                string item = ddlFill.SelectedValue.ToString();
                Product = item.ToString();
                if (item.ToString() == "")
                {
                    Query = "";
                    Query = "select ItemId from pitem where BRANDID = '" + item.ToString() + "' and Volume = '9000' and ITEMSIZE = '9L'";
                    using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                    {
                        try
                        {
                            SQLConnection.Open();
                            using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                            {
                                SQLcommand.CommandType = CommandType.Text;
                                Product = Convert.ToString(SQLcommand.ExecuteScalar());
                            }
                            SQLConnection.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                        }
                    }
                }
                if (Product.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                    using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                    {
                        try
                        {
                            SQLConnection.Open();
                            using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                            {
                                SQLcommand.CommandType = CommandType.Text;
                                Product = Convert.ToString(SQLcommand.ExecuteScalar());
                            }
                            SQLConnection.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                        }
                    }
                }
            }

            // An empty free quantity counts as 0. Non-numeric free-quantity or price text throws
            // FormatException out of the handler.
            if (txtFreeQuantity.Text == "")
            {
                freeQty = 0;
            }
            else
            {
                freeQty = Convert.ToInt32(txtFreeQuantity.Text);
            }

            if (txtFooterPriceToStockiest.Text == "")
            {
                price = 0.00;
            }
            else
            {
                price = Convert.ToDouble(txtFooterPriceToStockiest.Text);
            }

            string expiryDate = "";
            string lastEditDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string isupdate = "true";
            string delstatus = "false";
            string delDt = "";

            string updDelDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            Query = "";
            // bpc is the unit count per case for the product. A missing item gives
            // Convert.ToInt32(null) = 0, so only the second box counts toward the quantity.
            Query = "select bpc from PItem where ItemId = @ItemId ";
            using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
            {
                try
                {
                    SQLConnection.Open();
                    using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                    {
                        SQLcommand.CommandType = CommandType.Text;
                        SQLcommand.Parameters.AddWithValue("@ItemId", Product ?? "");
                        bpc = Convert.ToInt32(SQLcommand.ExecuteScalar());
                    }
                    SQLConnection.Close();
                }
                catch (Exception ex)
                {
                    exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer  Query:" + Query, ex.ToString());
                }
                finally
                {
                    if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                }
            }

            TextBox txtSaleQuantity = (TextBox)gdv.Rows[e.RowIndex].FindControl("txtSaleQuantity");
            TextBox txtSaleQuantityB = (TextBox)gdv.Rows[e.RowIndex].FindControl("txtSaleQuantityB");

            int saleQtyC = Convert.ToInt32(txtSaleQuantity.Text);
            int saleQtyB = Convert.ToInt32(txtSaleQuantityB.Text);

            // Example: 2 in the first box, 4 in the second, bpc 24: 2*24+4 = 52 stored as
            // SaleQuantity.
            SaleQty = (saleQtyC * bpc) + saleQtyB;

            if ((string)Session["tertiarySale"] == "0")
            {
                // The old voucher number must be read before UpdateData runs. This query requires
                // IsDelete 'false', so after the soft delete it would find nothing.
                VoucherNo = OldVoucherNo(strSaleId, isupdate, updDelDate);
                string VouchNo = "";
                // With the voucher switch on, the voucher number typed in the row is used.
                // Otherwise the row keeps its old voucher number.
                if (Convert.ToInt32(ViewState["VoucherNoActive"]) > 0)
                {
                    VoucherNum = (TextBox)gdv.Rows[e.RowIndex].FindControl("txtVoucherNo");
                    VouchNo = VoucherNum.Text;
                }
                else
                {
                    VouchNo = VoucherNo;
                }

                // All ten fields are compared with active rows, so saving a row that wasn't
                // changed matches the row itself and is reported as "Same record is available."
                int checkDuplicate = checkDuplicateEntry(distId, strVouchDt.ToString(), CustomerID.ToString(), Product.ToString(), SaleQty.ToString(), price, VouchNo, freeQty, chalanNo, chalanDt);

                if (checkDuplicate == 1)
                {
                    errLabel.ForeColor = System.Drawing.Color.Red;
                    errLabel.Text = "Same record is available.";
                }
                else
                {
                    try
                    {
                        // OldDistId and ReadOldCustItem capture the old row's distributor,
                        // customer and item before the soft delete; UpdateSales needs them to find
                        // the matching SALES row. These reads use their own SqlConnections,
                        // outside the ODBC transaction.
                        DistId = OldDistId(strSaleId, isupdate, updDelDate);
                        ReadOldCustItem(strSaleId);

                        // VoucherNum has non-empty Text only when the row's voucher box was
                        // swapped in above and filled.
                        if (VoucherNum.Text != "") { VouchNo = VoucherNum.Text; }
                        else { VouchNo = VoucherNo; }

                        // Order inside the transaction: soft-delete the old row, insert its
                        // replacement with the same Id, then rewrite SALES. The connection is
                        // opened here because all three helpers build commands on
                        // ConnectionInsert.
                        ConnectionInsert.Open();
                        TransactionOdbc = ConnectionInsert.BeginTransaction();

                        UpdateData(strSaleId.ToString(), lastEditDate.ToString(), isupdate.ToString(), updDelDate.ToString(), connectionString, TransactionOdbc);
                        gdv.EditIndex = -1;
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In UpdateCustomer() : Update MANUALSALESENTRY TABLE id=" + strSaleId.ToString() + ",LastEditDate=" + lastEditDate.ToString() + ",UpdateStatus=" + isupdate.ToString() + ",LastUpdateDate=" + updDelDate.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        // The replacement row reuses strSaleId as its Id, with delete status
                        // "false" and TransUpdateFlag false.
                        InsertData(strSaleId.ToString(), distId.ToString(), VouchNo, strVouchDt.ToString(), CustomerID, Product, SaleQty.ToString(), freeQty, chalanNo.ToString(), chalanDt.ToString(), custCode, itemCode, price, expiryDate.ToString(), lastEditDate.ToString(), delstatus.ToString(), delDt.ToString(), false, TransactionOdbc);
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In UpdateCustomer() : Insert MANUALSALESENTRY TABLE id=" + strSaleId.ToString() + ",distributorId=" + distId.ToString() + ",voucherNumber=" + strSaleId.ToString() + ",VoucherDate=" + strVouchDt.ToString() + ",CustomerId=" + CustomerID + ",ItemId=" + Product + ",SaleQuantity=" + SaleQty.ToString() + ",FreeQuantity=" + freeQty + ",ChalanNo=" + chalanNo.ToString() + ",ChalanDate=" + chalanDt.ToString() + ",CustomerCode=" + custCode.ToString() + ",ItemCode=" + itemCode.ToString() + ",PriceToStockiest=" + price + ",ExpiryDate=" + expiryDate.ToString() + ",LastEditDate=" + lastEditDate.ToString() + ",DeleteStatus=" + delstatus.ToString() + ",LastDeleteDate=" + delDt.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        // The SET values are the new ones. The WHERE uses VoucherNo (the old
                        // voucher), DistId (the old distributor) and the old customer and item
                        // captured above.
                        UpdateSales(distId.ToString(), VouchNo, VoucherNo, strVouchDt.ToString(), CustomerID, Product, SaleQty.ToString(), freeQty, chalanNo.ToString(), chalanDt.ToString(), custCode, itemCode, price, expiryDate.ToString(), lastEditDate.ToString(), TransactionOdbc, DistId);
                        gdv.EditIndex = -1;
                        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In UpdateCustomer() : Update SALES TABLE distributorId=" + distId.ToString() + ",voucherNumber=" + strSaleId.ToString() + ",VoucherDate=" + strVouchDt.ToString() + ",CustomerId=" + CustomerID + ",ItemId=" + Product + ",SaleQuantity=" + SaleQty.ToString() + ",FreeQuantity=" + freeQty + ",ChalanNo=" + chalanNo.ToString() + ",ChalanDate=" + chalanDt.ToString() + ",CustomerCode=" + custCode.ToString() + ",ItemCode=" + itemCode.ToString() + ",PriceToStockiest=" + price + ",ExpiryDate=" + expiryDate.ToString() + ",LastEditDate=" + lastEditDate.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                        // Commit comes before BindData so the refreshed grid shows the replacement
                        // row.
                        TransactionOdbc.Commit();
                        ConnectionInsert.Close();

                        BindData();
                        errLabel.ForeColor = System.Drawing.Color.Blue;
                        errLabel.Text = "Record saved successfully.";
                        // After a successful save, the distributor's TransferCode is stamped with
                        // the current time and the FileWiseHashCode row for today is inserted or
                        // touched.
                        Query = "Update distributormaster set TransferCode=convert(nvarchar, getdate(), 120) where Id = '" + ddlDist.SelectedValue + "'";
                        dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                        UpdateFileWiseHashCode();
                    }
                    catch (Exception ex)
                    {
                        // InsertData and UpdateSales rethrow their errors, so a failure in either
                        // one ends here and the transaction is rolled back. UpdateData logs its
                        // own errors and does not rethrow.
                        TransactionOdbc.Rollback();

                        exp.WriteToLog("OnlineEntry.aspx.cs :UpdateCustomer ", ex.ToString());
                        errLabel.ForeColor = System.Drawing.Color.Red;
                        errLabel.Text = "Error while Updating Record.";
                    }
                }

            }

            // Retail duplicate test: same customer, date, item and quantity. Any count of 1 or
            // more stops the save.
            if ((string)Session["tertiarySale"] == "1")
            {
                int checkDuplicate = checkDuplicateTertiaryEntry(distId, strVouchDt.ToString(), Product.ToString(), SaleQty.ToString());
                if (checkDuplicate >= 1)
                {
                    errLabel.ForeColor = System.Drawing.Color.Red;
                    errLabel.Text = "Same record is available.";
                    return;
                }

                // Rewrites RETAILSALES and then adds a new backup row carrying the new values.
                UpdateTertiaryData(distId.ToString(), strVouchDt.ToString(), Product.ToString(), SaleQty.ToString(), updDelDate.ToString());
                gdv.EditIndex = -1;
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : Update RETAILSALES TABLE distributorId=" + distId.ToString() + ",VoucherDate=" + strVouchDt.ToString() + ",ItemId=" + Product + ",SaleQuantity=" + SaleQty.ToString() + ",LastEditDate=" + lastEditDate.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                InsertTertiarySalesEntry(distId.ToString(), strVouchDt.ToString(), Product.ToString(), SaleQty.ToString(), lastEditDate.ToString());
                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : INSERT INTO RETAILSALES_Backup TABLE distributorId=" + distId.ToString() + ",VoucherDate=" + strVouchDt.ToString() + ",ItemId=" + Product + ",SaleQuantity=" + SaleQty.ToString() + ",LastEditDate=" + lastEditDate.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                BindData();
                errLabel.ForeColor = System.Drawing.Color.Blue;
                errLabel.Text = "Record Update successfully.";
            }
        }
        else
        {
            errLabel.ForeColor = System.Drawing.Color.Red;
            errLabel.Text = "Please fill required fields.";
        }
    }

    /// <summary>
    /// Sets item, quantity and edit date on every RETAILSALES_Backup row of the customer on the
    /// voucher date. Both date sides are cut to their first ten characters before comparing.
    /// </summary>
    private void UpdateTertiaryDataEntry(string distId, string vouchDt, string itemId, string sQty, string lstUpDt)
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = @"Update RETAILSALES_Backup set ItemId=@ItemId, SaleQuantity=@SaleQty, LastEditDate=@LastEditDate where CustomerID=@CustId and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@VouchDt,120) ";

        string strUpd_RetSales;
        strUpd_RetSales = Query;
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(strUpd_RetSales, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@ItemId", itemId ?? "");
                    command.Parameters.AddWithValue("@SaleQty", sQty ?? "");
                    command.Parameters.AddWithValue("@LastEditDate", lstUpDt ?? "");
                    command.Parameters.AddWithValue("@CustId", distId ?? "");
                    command.Parameters.AddWithValue("@VouchDt", vouchDt ?? "");
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :UpdateTertiaryDataEntry  Query:" + this.Query, ex.ToString());
            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
    }

    /// <summary>
    /// Sets item, quantity and edit date on RETAILSALES rows matched by customer and date alone.
    /// Every row of that customer on that date is rewritten, whatever item it had.
    /// </summary>
    private void UpdateTertiaryData(string distId, string vouchDt, string itemId, string sQty, string lstUpDt)
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = @"Update RETAILSALES set ItemId=@ItemId, SaleQuantity=@SaleQty, LastEditDate=@LastEditDate where CustomerID=@CustId and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@VouchDt,120) ";

        string strUpd_RetSales;

        string strUpdQry = Query;
        strUpd_RetSales = strUpdQry;

        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(strUpd_RetSales, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@ItemId", itemId ?? "");
                    command.Parameters.AddWithValue("@SaleQty", sQty ?? "");
                    command.Parameters.AddWithValue("@LastEditDate", lstUpDt ?? "");
                    command.Parameters.AddWithValue("@CustId", distId ?? "");
                    command.Parameters.AddWithValue("@VouchDt", vouchDt ?? "");
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :UpdateTertiaryData  Query:" + strUpdQry, ex.ToString());
            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
    }

    /// <summary>
    /// Returns the DistributorId of the row with this Id while it is still active (IsDelete and
    /// TransUpdateFlag both 'false'). With no match, ExecuteScalar gives null, the ToString call
    /// throws, the error is logged and "" is returned. isUpdt and delDt play no part in the query.
    /// </summary>
    private string OldDistId(string id, string isUpdt, string delDt)
    {
        String OldDist = "";
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string Query = @"Select DistributorId from MANUALSALESENTRY where  Id=@Id and IsDelete='false' and TransUpdateFlag='false' ";
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(Query, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@Id", id ?? "");
                    OldDist = command.ExecuteScalar().ToString();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :OldDistId Query :" + Query, ex.ToString());
            }
        }
        return OldDist;
    }

    /// <summary>
    /// Loads the old row's CustomerId and ItemId into fields for UpdateSales. Both are reset to ""
    /// first, so a missing or inactive row leaves them empty rather than holding a previous row's
    /// values.
    /// </summary>
    private void ReadOldCustItem(string id)
    {
        oldCustomerId = "";
        oldItemId = "";
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = @"Select CustomerId, ItemId from MANUALSALESENTRY where  Id=@Id and IsDelete='false' and TransUpdateFlag='false' ";
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(Query, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@Id", id ?? "");
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            oldCustomerId = Convert.ToString(reader[0]);
                            oldItemId = Convert.ToString(reader[1]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :ReadOldCustItem Query:" + Query, ex.ToString());
            }
        }
    }

    /// <summary>
    /// Returns the active row's VoucherNumber. It returns null when no row matches, and "" (after
    /// logging) when the value is NULL, because casting DBNull to String throws
    /// InvalidCastException.
    /// </summary>
    private string OldVoucherNo(string id, string isUpdt, string delDt)
    {
        String VNo = "";
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = @"Select VoucherNumber from MANUALSALESENTRY where  Id=@Id and IsDelete='false' and TransUpdateFlag='false' ";
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(Query, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@Id", id ?? "");
                    VNo = (String)command.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :OldVoucherNo Query:" + Query, ex.ToString());
            }
        }
        return VNo;
    }

    /// <summary>
    /// Soft-deletes the row inside the caller's transaction. It sets IsDelete to isUpdt ("true"
    /// from UpdateCustomer) and TransUpdateFlag to 'false', only where the ID is still active. The
    /// command runs on ConnectionInsert, so that connection must already be open with
    /// TransactionOdbc begun.
    /// </summary>
    private void UpdateData(string id, string lstEditDt, string isUpdt, string delDt, string connString, OdbcTransaction TransactionOdbc)
    {
        string strUpdQry = "Update MANUALSALESENTRY set IsDelete=?, TransUpdateFlag='false' where ID=? and IsDelete='false'";
        using (OdbcConnection conn = new OdbcConnection(connString))
        {
            try
            {
                using (OdbcCommand updCmd = new OdbcCommand(strUpdQry, ConnectionInsert))
                {
                    updCmd.Transaction = TransactionOdbc;
                    // ODBC parameters are positional: the first value fills IsDelete, the second
                    // the ID.
                    updCmd.Parameters.AddWithValue("?", isUpdt ?? "");
                    updCmd.Parameters.AddWithValue("?", id ?? "");
                    updCmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :UpdateData Query:" + strUpdQry, ex.ToString());
            }
        }
    }

    /// <summary>
    /// Rewrites the SALES row that mirrors the edited entry. The row is found by the current
    /// voucher date plus the old voucher number, distributor, customer and item. Errors are logged
    /// and rethrown wrapped, so UpdateCustomer rolls back the whole transaction. CommandTimeout 0
    /// lets the statement run without a time limit.
    /// </summary>
    private void UpdateSales(string distId, string vouchNo, string oldVouchNo, string vouchDt, string custId, string itemId, string sQty, int fQty, string chalanNo, string chalanDt, string custCode, string itemCode, double priceToStock, string expiryDt, string lstEditDt, OdbcTransaction TransactionOdbc, string oldDistId)
    {
        string strUpdSales = @"UPDATE SALES SET DistributorId=?, CustomerId=?,ItemId=?,SaleQuantity=?,FreeQuantity=?,
ChalanNumber=?, ChalanDate=?,CustomerCode=?,ItemCode=?,PriceToStockiest=?,ExpiryDate=?,LastEditDate=?,VoucherDate=?,VoucherNumber=? WHERE convert(varchar(10),VoucherDate,120)=convert(varchar(10),?,120) 
AND VoucherNumber=? AND DistributorId=? AND  CustomerId=? AND ItemId=? ";
        string strUpd_Sales;
        string strSaleUpd = strUpdSales;
        strUpd_Sales = strSaleUpd;
        try
        {
            using (OdbcCommand updCmd2 = new OdbcCommand(strUpd_Sales, ConnectionInsert))
            {
                updCmd2.Transaction = TransactionOdbc;
                updCmd2.CommandTimeout = 0;
                // Nineteen values in placeholder order. The first fourteen fill the SET list,
                // ending with VoucherDate and VoucherNumber. The last five fill the WHERE: date,
                // old voucher, old distributor, old customer, old item. Reordering either the SQL
                // or this array misaligns every column.
                foreach (object value in new object[] { distId, custId, itemId, sQty, fQty.ToString(), chalanNo, chalanDt, custCode, itemCode, priceToStock.ToString(), expiryDt, lstEditDt, vouchDt, vouchNo, vouchDt, oldVouchNo, oldDistId, oldCustomerId, oldItemId })
                    updCmd2.Parameters.AddWithValue("?", value ?? "");
                updCmd2.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateSales  Query:" + strSaleUpd, ex.ToString());
            throw new Exception("Error while Updating in SALES.", ex);
        }
    }

    /// <summary>
    /// Fills the item dropdown of the row being edited and preselects that row's ItemId. The
    /// customer box gets a client-side onclick that empties it, so the user can type a new search.
    /// </summary>
    protected void gdv_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = "";
        // RowState is a flag set. An alternating row in edit mode carries Alternate|Edit, so the
        // test masks the Edit bit instead of comparing for equality.
        if (e.Row.RowType == DataControlRowType.DataRow && (e.Row.RowState & DataControlRowState.Edit) > 0)
        {
            TextBox txtGrdcustName = (e.Row.FindControl("txtCustomerID")) as TextBox;
            txtGrdcustName.Attributes.Add("onclick", "this.value='';");

            DropDownList ddlItemId = (e.Row.FindControl("cmbItemId")) as DropDownList;
            // Whatever the itemBrand value, both branches bind the same area-filtered PItem list.
            if (itemBrand == 1)
            {
                ddlItemId.DataTextField = "Item";
                ddlItemId.DataValueField = "ItemId";
                if (division.ToString() != "")
                {
                    Query = "select distinct ItemId, Item from PItem where " + division.ToString() + @" and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
                }
                else
                {
                    Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
                }
                SqlCommand cmd = new SqlCommand(Query);
                ddlItemId.DataSource = GetData(cmd);
                ddlItemId.DataBind(); 
                DataRowView rowView = e.Row.DataItem as DataRowView;
                // DataItem is only available during data binding, which is why the current ItemId
                // is read here. The value must exist in the list just bound.
                ddlItemId.SelectedValue = rowView["ItemId"].ToString();
            }
            else
            {
                ddlItemId.DataTextField = "Item";
                ddlItemId.DataValueField = "ItemId";
                if (division.ToString() != "")
                {
                    Query = "select distinct ItemId, Item from PItem where " + division.ToString() + @" and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
                }
                else
                {
                    Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
                }
                SqlCommand cmd = new SqlCommand(Query);
                ddlItemId.DataSource = GetData(cmd);
                ddlItemId.DataBind();
                DataRowView rowView = e.Row.DataItem as DataRowView;
                ddlItemId.SelectedValue = rowView["ItemId"].ToString();
            }
        }
    }

    /// <summary>
    /// Fills the footer item dropdown with the area-filtered PItem list under the prompt "Select
    /// Item". gdv_RowCommand and UpdateCustomer test for that exact text. The footer row must
    /// already exist, so call this only after gdv has been bound.
    /// </summary>
    private void getItems()
    {
        string strItemQry = "";
        if (division.ToString() != "")
        {
            strItemQry = @"select distinct ItemId, Item from PItem where " + division.ToString() + @" and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
        }
        else
        {
            strItemQry = @"select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
        }
        DropDownList ddlItemId = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
        ddlItemId.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strItemQry);
        ddlItemId.DataValueField = "ItemId";
        ddlItemId.DataTextField = "Item";
        ddlItemId.DataBind();
        ddlItemId.Items.Insert(0, "Select Item");
    }

    /// <summary>
    /// Brand-mode version of getItems. It builds the same area-filtered PItem list, clears the
    /// footer dropdown first, and uses the prompt "Select BRAND".
    /// </summary>
    private void getBrands()
    {
        Query = "";
        if (Session["ItemClassificationCriteria"].ToString() != "")
        {
            Query = "select distinct ItemId, Item from PItem where " + Session["ItemClassificationCriteria"].ToString().Replace("\"", "'") + @" and ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
        }
        else
        {
            Query = "select distinct ItemId, Item from PItem where ItemId in(select itemid from AreaItemRelevance where AreaParentId like '%" + (string)Session["strAreaId"] + @"%' union select distinct itemid from AreaItemRelevance where areaid in (select areacode from fnGetUserAreaParent('" + (string)Session["strAreaId"] + @"'))) order by Item ";
        }
        DropDownList ddlItemId = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
        ddlItemId.Items.Clear();
        ddlItemId.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
        ddlItemId.DataTextField = "Item";
        ddlItemId.DataValueField = "ItemId";
        ddlItemId.DataBind();
        ddlItemId.Items.Insert(0, "Select BRAND");
    }

    /// <summary>
    /// Deletes a grid row. Distributor mode soft-deletes the MANUALSALESENTRY row, then removes the
    /// matching SALES row. Customer mode deletes RETAILSALES rows for customer, item and date and
    /// stamps DeleteDate on the matching backup rows. Each step uses its own connection and no
    /// transaction joins them. The grid is rebound at the end.
    /// </summary>
    protected void gdv_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {
        string strSaleId = gdv.DataKeys[e.RowIndex].Value.ToString();

        string strVouchDt = string.Empty;

        GridViewRow row = gdv.Rows[e.RowIndex];
        DropDownList dept = (DropDownList)row.FindControl("cmbItemId");
        string CustomerID = "";
        string Distributor = ddlDist.SelectedValue;
        string Product = "";
        // The row dropdown's Text is its selected value. It serves as the item id for the retail
        // delete.
        string strFinalItem = ((DropDownList)row.FindControl("cmbItemId")).Text;
        string strVouchNo = "";

        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string strPeriod = string.Empty;
        // Voucher date with a time part. The delete queries compare only its first ten characters.
        Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
        strPeriod = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        if (strPeriod == "7")
        {           
            string strInvoiceMonth = "";
            strInvoiceMonth = "01" + "-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
            DateTime myDt = LastDayOfMonthFromDateTime(DateTime.Parse(strInvoiceMonth.ToString()));
            strVouchDt = myDt.ToString("yyyy-MM-dd HH:mm:ss");
        }
        else
        {
            DateTime myDate = DateTime.Parse(txtInvoiceDate.Text);
            strVouchDt = myDate.ToString("yyyy-MM-dd HH:mm:ss");
        }


        string delDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        string isDelStatus = "true";
        string delDt = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
       
        if ((string)Session["tertiarySale"] == "0")
        {
            // Customer resolution is the same as in UpdateCustomer: header search value or the
            // row's hidden field, each trimmed to its last 15 characters, with UnkCustomerId as
            // fallback.
            if (grdParty == 1)
            {
                string Party = hdfCustomerid.Value;
                if (Party.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                    using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                    {
                        try
                        {
                            SQLConnection.Open();
                            using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                            {
                                SQLcommand.CommandType = CommandType.Text;
                                CustomerID = Convert.ToString(SQLcommand.ExecuteScalar());
                            }
                            SQLConnection.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting  Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                        }
                    }
                }
                else
                {
                    CustomerID = Party.Substring(Party.Length - 15);
                }
            }
            else
            {
                string strGridCustomerID = ((HiddenField)row.FindControl("hdfGridCustomerId")).Value;
                if (strGridCustomerID.ToString() == "")
                {
                    Query = "";
                    Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                    using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                    {
                        try
                        {
                            SQLConnection.Open();
                            using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                            {
                                SQLcommand.CommandType = CommandType.Text;
                                CustomerID = Convert.ToString(SQLcommand.ExecuteScalar());
                            }
                            SQLConnection.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                        }
                    }
                }
                else
                {
                    CustomerID = strGridCustomerID.Substring(strGridCustomerID.Length - 15);
                }
            }
        }
        // Product resolution is the same as in UpdateCustomer: ddlFill under the item criterion,
        // otherwise the row dropdown, then the brand override.
        if (grdItem == 1)
        {
            Product = ddlFill.SelectedValue.ToString();
            if (Product.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
        }
        else
        {
            Product = ((DropDownList)row.FindControl("cmbItemId")).Text;
            if (Product.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
        }
        if (grdBrand == 1)
        {
            Product = "";
            string item = ddlFill.SelectedValue.ToString();
            Product = item.ToString();
            if (item.ToString() == "")
            {
                Query = "";
                Query = "select ItemId from pitem where BRANDID = '" + item.ToString() + "' and Volume = '9000' and ITEMSIZE = '9L'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
            if (Product.ToString() == "")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowDeleting Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
        }

        if ((string)Session["tertiarySale"] == "0")
        {
            // The voucher number is read before DeleteData flips IsDelete, because OldVoucherNo
            // only finds active rows.
            strVouchNo = OldVoucherNo(strSaleId, isDelStatus, delDt);
            // The WHERE includes customer and item as well as ID, so the row is soft-deleted only
            // when the resolved ids equal the stored ones.
            DeleteData(strSaleId.ToString(), delDate.ToString(), isDelStatus.ToString(), delDt.ToString(), CustomerID, Product);
            gdv.EditIndex = -1;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowDeleting() : Update MANUALSALESENTRY TABLE id=" + strSaleId.ToString() + ",LastEditDate=" + delDate.ToString() + ",UpdateStatus=" + isDelStatus.ToString() + ",LastUpdateDate=" + delDt.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            // With the voucher switch on, the voucher typed in the row identifies the SALES row to
            // delete; otherwise the stored voucher number does.
            if (Convert.ToInt32(ViewState["VoucherNoActive"]) > 0)
            {
                VoucherNum = (TextBox)row.FindControl("txtVoucherNo");
                VoucherNo = VoucherNum.Text;
            }
            else
            {
                VoucherNo = strVouchNo;
            }
            DeleteSales(VoucherNo, Distributor.ToString(), strVouchDt.ToString(), CustomerID, Product);
            gdv.EditIndex = -1;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowDeleting() : Delete SALES TABLE from VoucherNumber=" + strSaleId.ToString() + ",VoucherDate=" + strVouchDt.ToString() + ",DistributorId=" + Distributor.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        }

        if ((string)Session["tertiarySale"] == "1")
        {
            // RETAILSALES rows are removed outright, while backup rows stay and only receive a
            // DeleteDate.
            DeleteTertiarySales(strFinalItem.ToString(), Distributor.ToString(), strVouchDt.ToString());
            gdv.EditIndex = -1;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowDeleting() : Delete RETAILSALES TABLE from VoucherDate=" + strVouchDt.ToString() + ",DistributorId=" + Distributor.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
            DeleteTertiarySalesEntry(delDt, strFinalItem.ToString(), Distributor.ToString(), strVouchDt.ToString());
            gdv.EditIndex = -1;
            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowDeleting() : Update RETAILSALES_Backup TABLE from VoucherDate=" + strVouchDt.ToString() + ",DistributorId=" + Distributor.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
        }

        BindData();
    }

    /// <summary>
    /// Stamps DeleteDate on RETAILSALES_Backup rows that match customer, item and voucher date
    /// (first ten characters), keeping them as history.
    /// </summary>
    private void DeleteTertiarySalesEntry(string delDate, string tertiaryItemId, string distId, string vouchDt)
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string Query = @"Update RETAILSALES_Backup set DeleteDate = @DeleteDate WHERE CustomerId = @CustId and ItemId= @ItemId and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@VouchDt,120)";

        string strRetSales;
        string strRetSale = Query;
        strRetSales = strRetSale;
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {

                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(strRetSales, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@DeleteDate", delDate ?? "");
                    command.Parameters.AddWithValue("@CustId", distId ?? "");
                    command.Parameters.AddWithValue("@ItemId", tertiaryItemId ?? "");
                    command.Parameters.AddWithValue("@VouchDt", vouchDt ?? "");
                    command.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :DeleteTertiarySalesEntry Query:" + strRetSale, ex.ToString());
            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
    }

    /// <summary>
    /// Physically deletes RETAILSALES rows for the customer, item and voucher date.
    /// </summary>
    private void DeleteTertiarySales(string tertiaryItemId, string distId, string vouchDt)
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string Query = @"Delete from RETAILSALES WHERE CustomerId = @CustId and ItemId= @ItemId and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@VouchDt,120)";

        string strRetSales;

        strRetSales = Query;

        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(strRetSales, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@CustId", distId ?? "");
                    command.Parameters.AddWithValue("@ItemId", tertiaryItemId ?? "");
                    command.Parameters.AddWithValue("@VouchDt", vouchDt ?? "");
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :DeleteTertiarySales Query:" + Query, ex.ToString());
            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
    }

    /// <summary>
    /// Physically deletes the SALES row that matches distributor, voucher date (first ten
    /// characters), voucher number, customer and item. Errors are only logged, so a failed delete
    /// leaves SALES unchanged while MANUALSALESENTRY has already been soft-deleted.
    /// </summary>
    private void DeleteSales(string vouchNo, string distId, string vouchDt, string CustomerID, string ItemId)
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string Query = @"Delete from SALES WHERE DistributorId = @DistId and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@VouchDt,120) 
AND VoucherNumber=@VouchNo and customerId =@CustId and ItemId =@ItemId";
        string strSales;

        string strSale = Query;
        strSales = strSale;
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(strSales, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@DistId", distId ?? "");
                    command.Parameters.AddWithValue("@VouchDt", vouchDt ?? "");
                    command.Parameters.AddWithValue("@VouchNo", vouchNo ?? "");
                    command.Parameters.AddWithValue("@CustId", CustomerID ?? "");
                    command.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                    command.ExecuteNonQuery();

                }
            }
            catch (Exception ex)
            {

                exp.WriteToLog("OnlineEntry.aspx.cs :DeleteSales Query:" + strSale, ex.ToString());

            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
    }

    /// <summary>
    /// Soft-deletes a MANUALSALESENTRY row. It sets LastEditDate, IsDelete (passed "true"),
    /// DeleteDate and TransUpdateFlag 'false' where the ID, customer and item match and the row is
    /// still active.
    /// </summary>
    private void DeleteData(string id, string lstEditDt, string isUpdt, string delDt, string CustomerID, string ItemId)
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string Query = @"Update MANUALSALESENTRY set LastEditDate=@LastEditDate,IsDelete=@IsDelete,DeleteDate=@DeleteDate, TransUpdateFlag='false' where ID=@Id and IsDelete='false' and customerId =@CustId and ItemId =@ItemId";
        string strUpd;
        string strUpdate = Query;
        strUpd = strUpdate;
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {

            try
            {
                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(strUpd, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@LastEditDate", lstEditDt ?? "");
                    command.Parameters.AddWithValue("@IsDelete", isUpdt ?? "");
                    command.Parameters.AddWithValue("@DeleteDate", delDt ?? "");
                    command.Parameters.AddWithValue("@Id", id ?? "");
                    command.Parameters.AddWithValue("@CustId", CustomerID ?? "");
                    command.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :DeleteData Query:" + strUpdate, ex.ToString());
            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
    }

    /// <summary>
    /// Returns the count of settings rows for selectedValue with QtyType '12' and SaleQuantity
    /// 'true', the same value RetrieveData calls SaleType. It returns 0 when the query fails. The
    /// table is chosen by mode.
    /// </summary>
    private int getBPCQty(string selectedValue)
    {
        string TableName = "";
        string Field = "";
        string ParamCode = "";
        if ((string)Session["tertiarySale"] == "0")
        {
            TableName = "DistributorFileTypeSettings";
            Field = "DistributorId";
            ParamCode = ddlDist.SelectedValue;
        }
        if ((string)Session["tertiarySale"] == "1")
        {
            TableName = "CustomerFileTypeSettings";
            Field = "CustomerId";
            ParamCode = ddlDist.SelectedValue;
        }

        int SaleType = 0;
        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and QtyType = '12' and " + Field + " = '" + selectedValue + "' and SaleQuantity = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    SaleType = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getBPCQty Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        return SaleType;
    }

    /// <summary>
    /// Handles the footer "Insert" command. It resolves customer and item, computes the quantity,
    /// and in distributor mode rejects duplicates, writes MANUALSALESENTRY and SALES in one ODBC
    /// transaction, and then moves the distributor's export and last-invoice markers. In customer
    /// mode it writes RETAILSALES and RETAILSALES_Backup. Other command names do nothing here.
    /// </summary>
    protected void gdv_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        string strChalanNo = "";
        string CustomerID = "";
        string Product = "";
        string strFinalItem = "";
        int bpc = 0;
        int SaleQty = 0;
        int freeQty = 0;
        Double price = 0.0;
        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];

        getBPCQty(ddlDist.SelectedValue);

        string period = string.Empty;

        string VouchNo = "";
        string strVouchDt = "";
        string custCode = "";
        string itemCode = "";

        string expiryDate = "";
        string lastEditDate = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        string delstatus = "false";
        string delDt = "";
         string ExportCode = string.Empty;
        string codeMDMID = string.Empty;

        if (e.CommandName.Equals("Insert"))
        {
            // ExportCode is read before the insert so the voucher date can be compared with it
            // after the commit.
            Query = "select ExportCode from dbo.DistributorMaster where Id = '" + ddlDist.SelectedValue + "'";
            ExportCode =dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            Query = "select TransferCode from dbo.DistributorMaster where Id = '" + ddlDist.SelectedValue + "'";
            string TransferCode = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            TextBox footerSaleQuentity = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantity");
            TextBox footerSaleQuentityB = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantityB");
            DropDownList footerItemName = (DropDownList)gdv.FooterRow.FindControl("cmbItemId");
            TextBox txtFooterCustomerCode = (TextBox)gdv.FooterRow.FindControl("txtCustomerID");
            HiddenField txtGridCustomerId = (HiddenField)gdv.FooterRow.FindControl("hdfGridCustomerId");

            // Blank-box handling is the same as in UpdateCustomer: one empty box becomes "0", and
            // two zeros are blanked so the row is rejected as incomplete.
            if (footerSaleQuentityB.Text == "" && footerSaleQuentity.Text != "") { footerSaleQuentityB.Text = "0"; }
            else if (footerSaleQuentity.Text == "" && footerSaleQuentityB.Text != "") { footerSaleQuentity.Text = "0"; }
            else if (footerSaleQuentity.Text == "0" && footerSaleQuentityB.Text == "0")
            {
                footerSaleQuentity.Text = "";
                footerSaleQuentityB.Text = "";
            }

            // With the item prompt still selected, the distributor's UnkItemId becomes the item.
            if (footerItemName.SelectedItem.ToString() == "Select Item")
            {
                Query = "";
                Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            Product = Convert.ToString(SQLcommand.ExecuteScalar());
                            strFinalItem = Product;
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
            }
            else
            {
                strFinalItem = footerItemName.SelectedValue.ToString();
            }
            
            // Empty customer box: use the header search value, then UnkCustomerId. Otherwise use
            // the footer's hidden customer id.
            if (txtFooterCustomerCode.Text == "")
            {                
                CustomerID = hdfCustomerid.Value;
                if (hdfCustomerid.Value == "")
                {
                    Query = "";
                    Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                    using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                    {
                        try
                        {
                            SQLConnection.Open();
                            using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                            {
                                SQLcommand.CommandType = CommandType.Text;
                                CustomerID = Convert.ToString(SQLcommand.ExecuteScalar());
                            }
                            SQLConnection.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                        }
                    }
                }
            }
            else
            {
                CustomerID = txtGridCustomerId.Value;
            }

            //For retail sale entries the customer is the selected dealer
            if ((string)Session["tertiarySale"] == "1")
            {
                CustomerID = ddlDist.SelectedValue;
            }

            // Requires both quantities, an item and a customer; otherwise shows "Please fill
            // required fields."
            if (footerSaleQuentity.Text != "" && footerSaleQuentityB.Text != "" && strFinalItem.ToString() != "" && CustomerID.ToString() != "")
            {
                Query = "";
                // maxId becomes both the new row's Id and, when no voucher number was typed, its
                // voucher number.
                Query = "select MAX(ID) from MANUALSALESENTRY";
                maxId = dmGen.GetIntID(ConfigurationSettings.AppSettings["ConnectionString"], Query, false);              
                string distId = ddlDist.SelectedValue;

                period = string.Empty;
                Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
                period = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                // Voucher date with a time part. It is the last day of the chosen month, or the
                // daily date.
                if (period == "7")
                {                    
                    string strInvoiceMonth = "";
                    strInvoiceMonth = "01" + "-" + ddlMonth.SelectedItem.ToString() + "-" + ddlYear.SelectedItem.ToString();
                    DateTime myDt = LastDayOfMonthFromDateTime(DateTime.Parse(strInvoiceMonth.ToString()));
                    strVouchDt = myDt.ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    strVouchDt = (DateTime.Parse(txtInvoiceDate.Text)).ToString("yyyy-MM-dd HH:mm:ss");

                }
                TextBox txtFreeQuantity = (TextBox)gdv.FooterRow.FindControl("txtFreeQuantity") as TextBox;
                TextBox txtChalanNumber = (TextBox)gdv.FooterRow.FindControl("txtChalanNumber") as TextBox;
                TextBox txtChalanDate = (TextBox)gdv.FooterRow.FindControl("txtChalanDate") as TextBox;
                TextBox txtFooterPriceToStockiest = (TextBox)gdv.FooterRow.FindControl("txtPriceToStockiest") as TextBox;

                // Swaps in the footer voucher box only when the voucher switch is on. Otherwise
                // VoucherNum keeps its empty default and the voucher falls back to maxId below.
                if (Convert.ToInt32(ViewState["VoucherNoActive"]) > 0)
                {
                    VoucherNum = (TextBox)gdv.FooterRow.FindControl("txtVoucherNo") as TextBox;
                }

                // VouchNo takes the chalan number text and strChalanNo the chalan date text. They
                // fill InsertData's and InsertSales' chalanNo and chalanDt arguments.
                VouchNo = txtChalanNumber.Text;
                strChalanNo = txtChalanDate.Text;

                if ((string)Session["tertiarySale"] == "0")
                {
                    // In this insert path the hidden customer values are used whole, not trimmed
                    // to their last 15 characters as in the update and delete paths.
                    if (grdParty == 1)
                    {
                        string Party = hdfCustomerid.Value;
                        if (Party.ToString() == "")
                        {
                            Query = "";
                            Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                            using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                            {
                                try
                                {
                                    SQLConnection.Open();
                                    using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                                    {
                                        SQLcommand.CommandType = CommandType.Text;
                                        CustomerID = Convert.ToString(SQLcommand.ExecuteScalar());
                                    }
                                    SQLConnection.Close();
                                }
                                catch (Exception ex)
                                {
                                    exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                                }
                                finally
                                {
                                    if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                                }
                            }
                        }
                        else
                        {
                            CustomerID = Party;
                        }
                    }
                    else
                    {
                        string strGridCustomerID = ((HiddenField)gdv.FooterRow.FindControl("hdfGridCustomerId")).Value;
                        if (strGridCustomerID.ToString() == "")
                        {
                            Query = "";
                            Query = "select UnkCustomerId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                            using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                            {
                                try
                                {
                                    SQLConnection.Open();
                                    using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                                    {
                                        SQLcommand.CommandType = CommandType.Text;
                                        CustomerID = Convert.ToString(SQLcommand.ExecuteScalar());
                                    }
                                    SQLConnection.Close();
                                }
                                catch (Exception ex)
                                {
                                    exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                                }
                                finally
                                {
                                    if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                                }
                            }
                        }
                        else
                        {
                            CustomerID = strGridCustomerID;
                        }
                    }
                }

                // Product from ddlFill under the item criterion. Otherwise it is the footer
                // dropdown's selected value, with UnkItemId when it is empty.
                if (grdItem == 1)
                {
                    Product = ddlFill.SelectedValue.ToString();
                    if (Product.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                        {
                            try
                            {
                                SQLConnection.Open();
                                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                                {
                                    SQLcommand.CommandType = CommandType.Text;
                                    Product = Convert.ToString(SQLcommand.ExecuteScalar());
                                }
                                SQLConnection.Close();
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                            }
                            finally
                            {
                                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                            }
                        }
                    }
                }
                else
                {
                    Product = ((DropDownList)gdv.FooterRow.FindControl("cmbItemId")).Text;
                    if (Product.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                        {
                            try
                            {
                                SQLConnection.Open();
                                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                                {
                                    SQLcommand.CommandType = CommandType.Text;
                                    Product = Convert.ToString(SQLcommand.ExecuteScalar());
                                }
                                SQLConnection.Close();
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                            }
                            finally
                            {
                                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                            }
                        }
                    }
                }

                // An unselected footer dropdown returns its prompt's value, "Select Item", because
                // a prompt inserted as a string has Value equal to Text. That value is replaced
                // with UnkItemId.
                if (Product.ToString() == "Select Item")
                {
                    Query = "";
                    Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                    using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                    {
                        try
                        {
                            SQLConnection.Open();
                            using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                            {
                                SQLcommand.CommandType = CommandType.Text;
                                Product = Convert.ToString(SQLcommand.ExecuteScalar());
                            }
                            SQLConnection.Close();
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                        }
                        finally
                        {
                            if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                        }
                    }
                }

                // The brand criterion overrides the item picked in the footer, with the PItem
                // brand lookup and UnkItemId as fallbacks.
                if (grdBrand == 1)
                {
                    Product = "";
                    string item = ddlFill.SelectedValue.ToString();
                    Product = item.ToString();
                    if (item.ToString() == "")
                    {
                        Query = "";
                        Query = "select ItemId from pitem where BRANDID = '" + item.ToString() + "' and Volume = '9000' and ITEMSIZE = '9L'";
                        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                        {
                            try
                            {
                                SQLConnection.Open();
                                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                                {
                                    SQLcommand.CommandType = CommandType.Text;
                                    Product = Convert.ToString(SQLcommand.ExecuteScalar());
                                }
                                SQLConnection.Close();
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                            }
                            finally
                            {
                                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                            }
                        }
                    }
                    if (Product.ToString() == "")
                    {
                        Query = "";
                        Query = "select UnkItemId from dbo.PDistributor where DistributorId = '" + ddlDist.SelectedValue + "'";
                        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                        {
                            try
                            {
                                SQLConnection.Open();
                                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                                {
                                    SQLcommand.CommandType = CommandType.Text;
                                    Product = Convert.ToString(SQLcommand.ExecuteScalar());
                                }
                                SQLConnection.Close();
                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                            }
                            finally
                            {
                                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                            }
                        }
                    }
                }

                // Empty free quantity counts as 0 and empty price as 0.00. Other non-numeric text
                // throws FormatException out of the handler.
                if (txtFreeQuantity.Text == "")
                {
                    freeQty = 0;
                }
                else
                {
                    freeQty = Convert.ToInt32(txtFreeQuantity.Text);
                }

                if (txtFooterPriceToStockiest.Text == "")
                {
                    price = 0.00;
                }
                else
                {
                    price = Convert.ToDouble(txtFooterPriceToStockiest.Text);
                }

                Query = "";
                // bpc for the product. A missing item gives 0, so only the second quantity box
                // counts.
                Query = "select bpc from PItem where ItemId = @ItemId ";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            SQLcommand.Parameters.AddWithValue("@ItemId", Product ?? "");
                            bpc = Convert.ToInt32(SQLcommand.ExecuteScalar());
                        }
                        SQLConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }
                Query = string.Empty;
                // Looks up the customer's MDMID, which is stored with the SALES row. No mapping
                // row gives "" through Convert.ToString(null).
                Query = "select MDMID from ZYLEMCUSTOMERMDMINTEGRATION where CustomerID = @CustomerID ";
                using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
                {
                    try
                    {
                        SQLConnection.Open();
                        using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                        {
                            SQLcommand.CommandType = CommandType.Text;
                            SQLcommand.Parameters.AddWithValue("@CustomerID", CustomerID ?? "");
                            codeMDMID = Convert.ToString(SQLcommand.ExecuteScalar());
                        }
                    }
                    catch (Exception ex)
                    {
                        exp.WriteToLog("OnlineEntry.aspx.cs :gdv_RowCommand Query:" + Query, ex.ToString());
                    }
                    finally
                    {
                        if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
                    }
                }

                TextBox txtSaleQuantity = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantity");
                TextBox txtSaleQuantityB = (TextBox)gdv.FooterRow.FindControl("txtSaleQuantityB");

                int saleQtyC = Convert.ToInt32(txtSaleQuantity.Text);
                int saleQtyB = Convert.ToInt32(txtSaleQuantityB.Text);

                // Example: 3 in the first box, 5 in the second, bpc 12: 3*12+5 = 41.
                SaleQty = (saleQtyC * bpc) + saleQtyB;

                if ((string)Session["tertiarySale"] == "0")
                {
                    // If no voucher number was typed, or the switch is off, the new row's Id
                    // doubles as voucher number; a maxId of 1500 gives voucher "1500".
                    if (VoucherNum.Text == "")
                    {
                        VoucherNo = maxId.ToString();
                    }
                    else
                    {
                        VoucherNo = VoucherNum.Text;
                    }

                    // Rejects the insert only when the count of identical active rows is exactly
                    // 1.
                    int checkDuplicate = checkDuplicateEntry(distId, strVouchDt.ToString(), CustomerID.ToString(), Product.ToString(), SaleQty.ToString(), price, VoucherNo, freeQty, VouchNo, strChalanNo);
                    if (checkDuplicate == 1)
                    {
                        errLabel.ForeColor = System.Drawing.Color.Red;
                        errLabel.Text = "Same record is available.";
                    }
                    else
                    {
                        try
                        {
                            // InsertData and InsertSales both rethrow. Either failure rolls back
                            // both tables and returns before the markers below change.
                            ConnectionInsert.Open();
                            TransactionOdbc = ConnectionInsert.BeginTransaction();


                            // The new MANUALSALESENTRY row gets Id maxId, delete status "false"
                            // and TransUpdateFlag false.
                            InsertData(maxId.ToString(), distId.ToString(), VoucherNo, strVouchDt.ToString(), CustomerID, Product, SaleQty.ToString(), freeQty, VouchNo.ToString(), strChalanNo.ToString(), custCode, itemCode, price, expiryDate.ToString(), lastEditDate.ToString(), delstatus.ToString(), delDt.ToString(), false, TransactionOdbc);
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : Insert MANUALSALESENTRY TABLE id=" + maxId.ToString() + ",distributorId=" + distId.ToString() + ",voucherNumber=" + maxId.ToString() + ",VoucherDate=" + strVouchDt.ToString() + ",CustomerId=" + CustomerID + ",ItemId=" + Product + ",SaleQuantity=" + SaleQty.ToString() + ",FreeQuantity=" + freeQty + ",ChalanNo=" + VouchNo.ToString() + ",ChalanDate=" + strChalanNo.ToString() + ",CustomerCode=" + custCode.ToString() + ",ItemCode=" + itemCode.ToString() + ",PriceToStockiest=" + price + ",ExpiryDate=" + expiryDate.ToString() + ",LastEditDate=" + lastEditDate.ToString() + ",DeleteStatus=" + delstatus.ToString() + ",LastDeleteDate=" + delDt.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            // The SALES copy carries the same values plus the MDMID looked up
                            // above.
                            InsertSales(distId.ToString(), VoucherNo, strVouchDt.ToString(), CustomerID, Product, SaleQty.ToString(), freeQty, VouchNo.ToString(), strChalanNo.ToString(), custCode, itemCode, price, expiryDate.ToString(), lastEditDate.ToString(), TransactionOdbc, codeMDMID);
                            areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : INSERT INTO SALES TABLE distributorId=" + distId.ToString() + ",voucherNumber=" + maxId.ToString() + ",VoucherDate=" + strVouchDt.ToString() + ",CustomerId=" + CustomerID + ",ItemId=" + Product + ",SaleQuantity=" + SaleQty.ToString() + ",FreeQuantity=" + freeQty + ",ChalanNo=" + VouchNo.ToString() + ",ChalanDate=" + strChalanNo.ToString() + ",CustomerCode=" + custCode.ToString() + ",ItemCode=" + itemCode.ToString() + ",PriceToStockiest=" + price + ",ExpiryDate=" + expiryDate.ToString() + ",LastEditDate=" + lastEditDate.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                            TransactionOdbc.Commit();
                            ConnectionInsert.Close();
                        }
                        catch (Exception ex)
                        {
                            TransactionOdbc.Rollback();
                            exp.WriteToLog("OnlineEntry.aspx.cs : gdv_RowCommand Query:" + Query, ex.ToString());
                            errLabel.ForeColor = System.Drawing.Color.Red;
                            errLabel.Text = "Error while Inseting Record.";
                            return;
                        }
                        try
                        {
                            // exportcode moves forward only when it is empty or older than this
                            // voucher date. It is set to the first ten characters ("yyyy-MM-dd"),
                            // and LastInvoiceDate takes the full timestamp. A back-dated entry
                            // only refreshes TransferCode. An ExportCode that won't parse throws
                            // and lands in the catch below.
                            if (ExportCode == "" || System.Convert.ToDateTime(strVouchDt) > System.Convert.ToDateTime(ExportCode))
                            {
                                Query = "Update distributormaster set exportcode = '" + strVouchDt.Substring(0,10) + "',TransferCode=convert(nvarchar, getdate(), 120) where Id = '" + ddlDist.SelectedValue + "'";                                    
                                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);

                                Query = "Update Pdistributor set LastInvoiceDate = '" + strVouchDt + "' where DistributorId = '" + ddlDist.SelectedValue + "'";
                                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                            }
                            else
                            {
                                Query = "Update distributormaster set TransferCode=convert(nvarchar, getdate(), 120) where Id = '" + ddlDist.SelectedValue + "'";
                                dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);
                            }

                            // Inserts or refreshes today's FileWiseHashCode row for the
                            // distributor.
                            UpdateFileWiseHashCode();   

                            BindData();
                            errLabel.ForeColor = System.Drawing.Color.Blue;
                            errLabel.Text = "Record inserted successfully.";
                        }
                        catch (Exception ex)
                        {
                            exp.WriteToLog("OnlineEntry.aspx.cs : gdv_RowCommand Query:" + Query, ex.ToString());
                            errLabel.ForeColor = System.Drawing.Color.Red;
                            errLabel.Text = "Error while updating Last Invoice and last upload date.";
                        }  
                            
                    }                        
                }
                // Retail insert: the duplicate test covers customer, date, item and quantity, and
                // any match stops the insert. Otherwise one row goes to RETAILSALES and one to its
                // backup.
                if ((string)Session["tertiarySale"] == "1")
                {
                    int checkDuplicate = checkDuplicateTertiaryEntry(distId, strVouchDt.ToString(), Product.ToString(), SaleQty.ToString());
                    if (checkDuplicate >= 1)
                    {
                        errLabel.ForeColor = System.Drawing.Color.Red;
                        errLabel.Text = "Same record is available.";
                        return;
                    }

                    InsertTertiarySales(distId.ToString(), strVouchDt.ToString(), Product.ToString(), SaleQty.ToString(), lastEditDate.ToString());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : INSERT INTO RETAILSALES TABLE distributorId=" + distId.ToString() + ",VoucherDate=" + strVouchDt.ToString() + ",ItemId=" + Product + ",SaleQuantity=" + SaleQty.ToString() + ",LastEditDate=" + lastEditDate.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    InsertTertiarySalesEntry(distId.ToString(), strVouchDt.ToString(), Product.ToString(), SaleQty.ToString(), lastEditDate.ToString());
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "In gdv_RowCommand() : INSERT INTO RETAILSALES_Backup TABLE distributorId=" + distId.ToString() + ",VoucherDate=" + strVouchDt.ToString() + ",ItemId=" + Product + ",SaleQuantity=" + SaleQty.ToString() + ",LastEditDate=" + lastEditDate.ToString(), System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    BindData();
                    errLabel.ForeColor = System.Drawing.Color.Blue;
                    errLabel.Text = "Record inserted successfully.";
                }
            }
            else
            {
                errLabel.ForeColor = System.Drawing.Color.Red;
                errLabel.Text = "Please fill required fields.";

            }
        }
    }

    /// <summary>
    /// Inserts a history row into RETAILSALES_Backup. VALUES has no column list, so the table's
    /// column order must be customer, voucher date, item, quantity, last edit date, delete date.
    /// DeleteDate is passed as an empty string.
    /// </summary>
    private void InsertTertiarySalesEntry(string distId, string vouchDt, string itemId, string sQty, string lstEditDt)
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];

        string Query = "Insert into RETAILSALES_Backup values(@DistId,@VouchDt,@ItemId,@SaleQty,@LastEditDate,@DeleteDate)";
        string strInsert_RetSales;

        string strInsert1_RetSales = Query;

        strInsert_RetSales = strInsert1_RetSales;
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(strInsert_RetSales, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@DistId", distId ?? "");
                    command.Parameters.AddWithValue("@VouchDt", vouchDt ?? "");
                    command.Parameters.AddWithValue("@ItemId", itemId ?? "");
                    command.Parameters.AddWithValue("@SaleQty", sQty ?? "");
                    command.Parameters.AddWithValue("@LastEditDate", lstEditDt ?? "");
                    command.Parameters.AddWithValue("@DeleteDate", "");
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :InsertTertiarySalesEntry Query:" + strInsert1_RetSales, ex.ToString());
            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
    }

    /// <summary>
    /// Inserts a RETAILSALES row by position: customer, voucher date, item, quantity, last edit
    /// date. A different column order in the table would misplace values.
    /// </summary>
    private void InsertTertiarySales(string distId, string vouchDt, string itemId, string sQty, string lstEditDt)
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        string Query = "Insert into RETAILSALES values(@DistId,@VouchDt,@ItemId,@SaleQty,@LastEditDate)";
        string strInsert_RetSales;

        string strInsert1_RetSales = Query;

        strInsert_RetSales = strInsert1_RetSales;
        using (SqlConnection sqlcon = new SqlConnection(SQLConnection))
        {
            try
            {
                sqlcon.Open();
                using (SqlCommand command = new SqlCommand(strInsert_RetSales, sqlcon))
                {
                    command.CommandTimeout = 0;
                    command.Parameters.AddWithValue("@DistId", distId ?? "");
                    command.Parameters.AddWithValue("@VouchDt", vouchDt ?? "");
                    command.Parameters.AddWithValue("@ItemId", itemId ?? "");
                    command.Parameters.AddWithValue("@SaleQty", sQty ?? "");
                    command.Parameters.AddWithValue("@LastEditDate", lstEditDt ?? "");
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :InsertTertiarySales Query:" + strInsert1_RetSales, ex.ToString());
            }
            finally
            {
                if (sqlcon.State == ConnectionState.Open) sqlcon.Close();
            }
        }
    }

    /// <summary>
    /// Counts RETAILSALES rows with the same customer, voucher date (first ten characters), item
    /// and quantity; callers treat any count of 1 or more as a duplicate. If the query fails, the
    /// returnValue field keeps its earlier value.
    /// </summary>
    private int checkDuplicateTertiaryEntry(string distId, string currDate, string ItemId, string saleQty)
    {
        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];

        Query = "";
        Query = "select COUNT(CustomerId) from dbo.RETAILSALES where CustomerId = @CustId and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@CurrDate,120) and ItemId = @ItemId and SaleQuantity = @SaleQty";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    SQLcommand.Parameters.AddWithValue("@CustId", distId ?? "");
                    SQLcommand.Parameters.AddWithValue("@CurrDate", currDate ?? "");
                    SQLcommand.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                    SQLcommand.Parameters.AddWithValue("@SaleQty", saleQty ?? "");
                    returnValue = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :checkDuplicateTertiaryEntry Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        return returnValue;
    }


    /// <summary>
    /// Inserts the SALES copy of a new entry inside the caller's transaction on ConnectionInsert.
    /// The sixteen positional values follow the column list, with txtBPC fixed at "1" and MDMID
    /// last. Errors are logged and rethrown so gdv_RowCommand rolls back.
    /// </summary>
    private void InsertSales(string distId, string vouchNo, string vouchDt, string custId, string itemId, string sQty, int fQty, string chalanNo, string chalanDt, string custCode, string itemCode, double priceToStock, string expiryDt, string lstEditDt, OdbcTransaction TransactionOdbc, string strMDMID)
    {
        string strInsSales = "Insert into SALES(DistributorId,VoucherNumber,VoucherDate,CustomerId,ItemId,SaleQuantity,FreeQuantity,ChalanNumber,ChalanDate,CustomerCode,ItemCode,PriceToStockiest,ExpiryDate,LastEditDate,txtBPC,MDMID) values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
        string strInsert_Sales;
        string strInsQryForSales = strInsSales;

        strInsert_Sales = strInsQryForSales;
        try
        {
            using (OdbcCommand updCmd1 = new OdbcCommand(strInsert_Sales, ConnectionInsert))
            {
                updCmd1.Transaction = TransactionOdbc;
                // The numbers are sent as text: fQty, and priceToStock formatted in the server's
                // culture.
                foreach (object value in new object[] { distId, vouchNo, vouchDt, custId, itemId, sQty, fQty.ToString(), chalanNo, chalanDt, custCode, itemCode, priceToStock.ToString(), expiryDt, lstEditDt, "1", strMDMID })
                    updCmd1.Parameters.AddWithValue("?", value ?? "");
                updCmd1.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :InsertSales Query " + strInsQryForSales, ex.ToString());
            throw new Exception("Error while Inserting in SALES.", ex);
        }
    }

    /// <summary>
    /// Inserts a MANUALSALESENTRY row inside the caller's transaction. The eighteen positional
    /// values follow the column list. transFlag.ToString() sends "False" or "True". Errors are
    /// logged and rethrown so the caller rolls back.
    /// </summary>
    private void InsertData(string id, string distId, string vouchNo, string vouchDt, string custId, string itemId, string sQty, int fQty, string chalanNo, string chalanDt, string custCode, string ItemCode, double priceToStock, string expiryDt, string lstEditDt, string isDel, string delDt, bool transFlag, OdbcTransaction TransactionOdbc)
    {
        string strInsQry1 = "Insert into MANUALSALESENTRY(Id,DistributorId,VoucherNumber,VoucherDate,CustomerId,ItemId,SaleQuantity,FreeQuantity,ChalanNumber,ChalanDate,CustomerCode,ItemCode,PriceToStockiest,ExpiryDate,LastEditDate,IsDelete,DeleteDate,TransUpdateFlag)" + "Values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";
        string strIns_Sales;

        strIns_Sales = strInsQry1;
        try
        {
            using (OdbcCommand updCmd1 = new OdbcCommand(strIns_Sales, ConnectionInsert))
            {
                updCmd1.Transaction = TransactionOdbc;
                foreach (object value in new object[] { id, distId, vouchNo, vouchDt, custId, itemId, sQty, fQty.ToString(), chalanNo, chalanDt, custCode, ItemCode, priceToStock.ToString(), expiryDt, lstEditDt, isDel, delDt, transFlag.ToString() })
                    updCmd1.Parameters.AddWithValue("?", value ?? "");
                updCmd1.ExecuteNonQuery();
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :InsertData Query:" + strInsQry1, ex.ToString());
            throw new Exception("Error while Inserting in MANUALSALESENTRY.", ex);
        }
    }

    /// <summary>
    /// Goes to the first day of the month, adds one month and steps back one day. Month 2 of a leap
    /// year gives day 29, and month 12 rolls into the next January and back to day 31.
    /// </summary>
    public DateTime LastDayOfMonthFromDateTime(DateTime dateTime)
    {
        DateTime firstDayOfTheMonth = new DateTime(dateTime.Year, dateTime.Month, 1);
        return firstDayOfTheMonth.AddMonths(1).AddDays(-1);
    }

    /// <summary>
    /// Validates the selection and loads the grid. Checks run in order: dealer chosen, month and
    /// year (Period 7) or a date (other periods), then a criterion with its value. The first
    /// failure sets errLbl and stops. For daily entry, a date earlier than the latest saved invoice
    /// of that month asks for confirmation instead of loading. Every click is written to the audit
    /// log.
    /// </summary>
    protected void btnGo_Click(object sender, EventArgs e)
    {
        errLbl.Text = "";

        string period = string.Empty;
        Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
        period = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

        bool valid = false;

        string maxInvDate = string.Empty;
        period = string.Empty;
        Query = "select Period from dbo.DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "'";
        period = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);
        if ((string)Session["tertiarySale"] == "0")
        {
            if (ddlDist.SelectedItem.ToString() == "Select Distributor")
            {
                errLbl.Text = "Please select Distributor";
            }
            else
            {
                if (period == "7" && ddlMonth.SelectedItem.ToString() == "Select Month")
                {
                    errLbl.Text = "Please select Month";
                }
                else
                {
                    if (period == "7" && ddlYear.SelectedItem.ToString() == "Select YEAR")
                    {
                        errLbl.Text = "Please select YEAR";
                    }
                    else
                    {
                        if (period != "7" && (txtInvoiceDate.Text == ""))
                        {
                            errLbl.Text = "Please select Invoice Date";
                        }
                        else
                        {
                            // SelectedIndex is -1 when no criterion is chosen.
                            int r = rbCriteria.SelectedIndex;
                            if (r.ToString() == "-1")
                            {
                                errLbl.Text = "Please search Customer/Brand/Item";
                            }
                            else
                            {
                                int i = rbCriteria.SelectedIndex;
                                if (i.ToString() == "0")
                                {
                                    // The party criterion needs a customer chosen in the search
                                    // panel, which fills hdfCustomerid.
                                    if (hdfCustomerid.Value == "")
                                    {
                                        errLbl.Text = "Please search Customer";
                                    }
                                    else
                                    {
                                        valid = true;
                                    }
                                }
                                else
                                {
                                    if (rbCriteria.SelectedIndex.ToString() == "1")
                                    {
                                        // The brand and item criteria reject their prompts by
                                        // exact text: "Select BRAND" and "Select ITEM".
                                        if (ddlFill.SelectedItem.ToString() == "Select BRAND")
                                        {
                                            errLbl.Text = "Please select BRAND";
                                        }
                                        else
                                        {
                                            valid = true;
                                        }
                                    }
                                    else if (rbCriteria.SelectedIndex.ToString() == "2")
                                    {
                                        if (ddlFill.SelectedItem.ToString() == "Select ITEM")
                                        {
                                            errLbl.Text = "Please select Select ITEM";
                                        }
                                        else
                                        {
                                            valid = true;
                                        }
                                    }
                                    else
                                    {
                                        valid = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Customer mode uses no criteria; a dealer and a date or month/year are enough.
        if ((string)Session["tertiarySale"] == "1")
        {
            if (ddlDist.SelectedItem.ToString() == "Select Customer")
            {
                errLbl.Text = "Please select Customer";
            }
            else
            {
                if (period == "7" && ddlMonth.SelectedItem.ToString() == "Select Month")
                {
                    errLbl.Text = "Please select Month";
                }
                else
                {
                    if (period == "7" && ddlYear.SelectedItem.ToString() == "Select YEAR")
                    {
                        errLbl.Text = "Please select YEAR";
                    }
                    else
                    {
                        if ((period != "7" && (txtInvoiceDate.Text == "")))
                        {
                            errLbl.Text = "Please select Invoice Date";
                        }
                        else
                        {
                            valid = true;
                        }
                    }
                }
            }
        }
        // The confirmation check applies only to daily entry with a date present.
        if (period != "7")
        {
            if ((txtInvoiceDate.Text != ""))
            {
                if (valid)
                {
                    lblWarning.Text = "";
                    string confirmValue = "";
                    maxInvDate = MaxInvoiceDate();
                    if (maxInvDate != "")
                    {
                        // Example: the latest saved invoice in that month is day 20 and the user
                        // chose day 12. A client Confirm script is registered and valid becomes
                        // false, so the grid isn't loaded now. btnProcessDaily_Click loads it
                        // later when hdfValue holds "Yes".
                        if (System.Convert.ToDateTime(maxInvDate) > System.Convert.ToDateTime(txtInvoiceDate.Text))
                        {
                            confirmValue = "Selected date is less than Max invoice date(" + maxInvDate + ") of selection. Do you want to continue ?";
                            System.Web.UI.ScriptManager.RegisterStartupScript(this.Page, this.GetType(), "ScriptRegistration", "Confirm('" + confirmValue + "');", true);
                            valid = false;

                        }
                        else
                        {
                            lblWarning.Text = "";
                        }
                    }
                }
            }
        }
        if (valid)
        {
            LoadSales();
        }

        // Written on every click, whether or not the input passed.
        areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Viewed OnlineEntry Report ", System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
    }

    /// <summary>
    /// Sets the visibility of gdv columns 0 to 8 from settings counts for the selected dealer.
    /// Column 0 follows Party, 1 follows Item and BRAND, 2 and 3 follow the QtyType '11' and '12'
    /// quantity settings, 4 FreeQuantity, 5 Voucher, 6 Chalan, 7 ChalanDate and 8 Price. A column
    /// whose criterion is active is hidden because every row would repeat the filtered value.
    /// </summary>
    private void getHideColumnsTrue()
    {
        string TableName = "";
        string Field = "";
        string ParamCode = "";
        if ((string)Session["tertiarySale"] == "0")
        {
            TableName = "DistributorFileTypeSettings";
            Field = "DistributorId";
            ParamCode = ddlDist.SelectedValue;
        }
        if ((string)Session["tertiarySale"] == "1")
        {
            TableName = "CustomerFileTypeSettings";
            Field = "CustomerId";
            ParamCode = ddlDist.SelectedValue;
        }

        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
        Query = "";
        // Party is always read from DistributorFileTypeSettings, even in customer mode.
        Query = "select count(DistributorId) from DistributorFileTypeSettings where ModuleType = 1 and DistributorId = '" + ddlDist.SelectedValue + "' and Party = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    party = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        // Column 0 is hidden when no Party setting exists, or when the party criterion already
        // limits the rows to one customer.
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
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and " + Field + " = '" + ParamCode + "' and Item = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    item = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        // First pass at column 1. When the BRAND count is nonzero, the brand block at the end
        // decides instead.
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
        // The QtyType '11' setting controls columns 2 and 3 together.
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and QtyType = '11' and " + Field + " = '" + ParamCode + "' and SaleQuantity = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    sQty = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }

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
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and QtyType = '12' and " + Field + " = '" + ParamCode + "' and SaleQuantity = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    sQtyC = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }

        // If the '11' setting is off, the '12' setting can still show column 2 alone. Example:
        // counts 0 and 1 give column 2 visible and column 3 hidden.
        if (sQty == 0)
        {
            if (sQtyC == 0)
            {
                gdv.Columns[2].Visible = false;
            }
            else
            {
                gdv.Columns[2].Visible = true;
            }
        }

        Query = "";
        Query = "";
        // Column 4 follows the FreeQuantity setting.
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and " + Field + " = '" + ParamCode + "' and FreeQuantity = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    fQty = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        if (fQty == 0)
        {
            gdv.Columns[4].Visible = false;
        }
        else
        {
            gdv.Columns[4].Visible = true;
        }
        Query = "";
        Query = "";
        // Column 5 follows the Voucher setting, the same switch kept in
        // ViewState["VoucherNoActive"].
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and " + Field + " = '" + ParamCode + "' and Voucher = '1'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    Voucher = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());

            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        if (Voucher == 0)
        {
            gdv.Columns[5].Visible = false;
        }
        else
        {
            gdv.Columns[5].Visible = true;
        }
        Query = "";
        Query = "";
        // Column 6 follows the Chalan setting.
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and " + Field + " = '" + ParamCode + "' and Chalan = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    chalanNo = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        if (chalanNo == 0)
        {
            gdv.Columns[6].Visible = false;
        }
        else
        {
            gdv.Columns[6].Visible = true;
        }
        Query = "";
        Query = "";
        // Column 7 follows the ChalanDate setting.
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and " + Field + " = '" + ParamCode + "' and ChalanDate = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    chalanDt = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        if (chalanDt == 0)
        {
            gdv.Columns[7].Visible = false;
        }
        else
        {
            gdv.Columns[7].Visible = true;
        }
        Query = "";
        Query = "";
        // Column 8 follows the Price setting.
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and " + Field + " = '" + ParamCode + "' and Price = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    price = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        if (price == 0)
        {
            gdv.Columns[8].Visible = false;
        }
        else
        {
            gdv.Columns[8].Visible = true;
        }
        Query = "";
        Query = "";
        Query = "select count(" + Field + ") from " + TableName + " where ModuleType = 1 and " + Field + " = '" + ParamCode + "' and BRAND = 'true'";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    brand = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :getHideColumnsTrue Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        // Final decision for column 1. With no BRAND setting the item rule above is repeated. With
        // BRAND set, the column is visible unless the brand criterion is active, whatever the Item
        // setting says.
        if (brand == 0)
        {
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
        }
        else
        {
            if (grdBrand == 1)
            {
                gdv.Columns[1].Visible = false;
            }
            else
            {
                gdv.Columns[1].Visible = true;
            }
        }
    }

    /// <summary>
    /// Returns the page to its first-load state: messages, search values, dealer list, criteria,
    /// grid, mode selection and panels are all reset. ddlDist must hold at least one item for
    /// SelectedIndex 0 to be valid.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        errLbl.Text = "";
        errLabel.Text = "";
        lblNote.Text = "";
        lblWarning.Text = "";

        txtCustHistory.Text = "";
        hdfCustomerid.Value = "";
        ddlFill.Items.Clear();
        ddlDist.SelectedIndex = 0;
        ddlDist.Visible = false;
        rbCriteria.Visible = false;
        rbCriteria.ClearSelection();
        ClearGrid();

        rbSelection.Items[0].Selected = false;
        rbSelection.Items[1].Selected = false;

        lblDist.Visible = false;
        allPanel.Visible = false;
        custPanel.Visible = false;
        monthPanel.Visible = false;
        pnlDaily.Visible = false;
    }

    /// <summary>
    /// Binding null empties gdv, and with no rows the footer insert controls disappear too, so
    /// nothing can be entered against a stale selection.
    /// </summary>
    private void ClearGrid()
    {
        gdv.DataSource = null;
        gdv.DataBind();
    }

    /// <summary>
    /// A new criterion value makes the shown rows stale, so the grid is cleared until Go is pressed
    /// again.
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
    /// Counts active MANUALSALESENTRY rows matching all ten fields; the date is compared on its
    /// first ten characters. Every value is sent as a string and SQL Server converts it for each
    /// column comparison. If the query fails, the returnValue field keeps its earlier value.
    /// </summary>
    private int checkDuplicateEntry(string distId, string currDate, string custId, string ItemId, string saleQty, double priceToStock, string VoucherNo, int freeQuant, string ChalanNo, string ChalanDate)
    {
        string strSQLConn = ConfigurationSettings.AppSettings["SqlConnectionString"];

        Query = "";
        Query = "select COUNT(Id) from dbo.MANUALSALESENTRY where DistributorId = @DistId and IsDelete = 'false' and convert(varchar(10),VoucherDate,120)=convert(varchar(10),@CurrDate,120) and CustomerId = @CustId and ItemId = @ItemId and SaleQuantity = @SaleQty and PriceToStockiest = @Price and VoucherNumber=@VoucherNo and FreeQuantity=@FreeQty and ChalanNumber=@ChalanNo and ChalanDate=@ChalanDate";
        using (SqlConnection SQLConnection = new SqlConnection(strSQLConn))
        {
            try
            {
                SQLConnection.Open();
                using (SqlCommand SQLcommand = new SqlCommand(Query, SQLConnection))
                {
                    SQLcommand.CommandType = CommandType.Text;
                    SQLcommand.Parameters.AddWithValue("@DistId", distId ?? "");
                    SQLcommand.Parameters.AddWithValue("@CurrDate", currDate ?? "");
                    SQLcommand.Parameters.AddWithValue("@CustId", custId ?? "");
                    SQLcommand.Parameters.AddWithValue("@ItemId", ItemId ?? "");
                    SQLcommand.Parameters.AddWithValue("@SaleQty", saleQty ?? "");
                    SQLcommand.Parameters.AddWithValue("@Price", priceToStock.ToString());
                    SQLcommand.Parameters.AddWithValue("@VoucherNo", VoucherNo ?? "");
                    SQLcommand.Parameters.AddWithValue("@FreeQty", freeQuant.ToString());
                    SQLcommand.Parameters.AddWithValue("@ChalanNo", ChalanNo ?? "");
                    SQLcommand.Parameters.AddWithValue("@ChalanDate", ChalanDate ?? "");
                    returnValue = Convert.ToInt32(SQLcommand.ExecuteScalar());
                }
                SQLConnection.Close();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("OnlineEntry.aspx.cs :checkDuplicateEntry Query:" + Query, ex.ToString());
            }
            finally
            {
                if (SQLConnection.State == ConnectionState.Open) SQLConnection.Close();
            }
        }
        return returnValue;
    }

    protected void btnProcessData_Click(object sender, EventArgs e)
    {
        string SQLConnection = ConfigurationSettings.AppSettings["SqlConnectionString"];
        SqlConnection SQLcon = new SqlConnection(SQLConnection);
        try
        {
            SQLcon.Open();
            SqlCommand SQLcommand = new SqlCommand("prNEWCHANGE_ManualSalesUpdates", SQLcon);
            SQLcommand.CommandType = CommandType.StoredProcedure;
            SQLcommand.CommandTimeout = 0;
            SqlParameter _spSuccessFlag = SQLcommand.Parameters.Add("@SuccessFlag", SqlDbType.NVarChar, 15);
            _spSuccessFlag.Direction = ParameterDirection.Output;
            SQLcommand.CommandTimeout = 0;

            SQLcommand.ExecuteNonQuery();
           
            if (_spSuccessFlag.Value.ToString() == "1")
            {
                errLbl.Text = "Transaction posting successful ";
                errLbl.ForeColor = System.Drawing.Color.Green;
            }
            else
            {
                errLbl.Text = "Transaction posting failed ";
            }

            SQLcon.Close();
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :btnProcessData_Click ", ex.ToString());
        }
        finally
        {
            if (SQLcon.State == ConnectionState.Open) SQLcon.Close();
        }
    }

    /// <summary>
    /// Switches between distributor mode (index 0) and customer mode (index 1) by writing
    /// Session["tertiarySale"], which every later query branch reads. It resets the criteria and
    /// the grid and refills ddlDist with the dealers of the chosen kind.
    /// </summary>
    protected void rbSelection_SelectedIndexChanged(object sender, EventArgs e)
    {
        int r = rbSelection.SelectedIndex;
        if (r.ToString() == "0")
        {
            Session["tertiarySale"] = "0";
            errLbl.Text = "";
            errLabel.Text = "";
            lblNote.Text = "";
            lblWarning.Text = "";
            txtCustHistory.Text = "";
            hdfCustomerid.Value = "";
            ddlFill.Items.Clear();
            lblDist.Visible = true;
            ddlDist.Visible = true;
            rbCriteria.Visible = false;
            monthPanel.Visible = false;
            pnlDaily.Visible = false;
            ClearGrid();
            lblDist.Text = "Distributor : ";
            Query = "";
            // Lists distributors that have a module-1 settings row and sit in any area whose
            // AreaParentList path contains one of the user's mapped areas, ordered by name.
            Query = "select Pdistributor.DistributorId as DistributorId,Distributor from DistributorFileTypeSettings join Pdistributor on ModuleType = 1 and PDistributor.DistributorId = DistributorFileTypeSettings.DistributorId and PDistributor.AREAID in(SELECT AreaId FROM AreaParentList ,(select userareaid from UserAreaMapping where UserId ='" + userId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by Distributor";
            ddlDist.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlDist.DataTextField = "Distributor";
            ddlDist.DataValueField = "DistributorId";
            ddlDist.DataBind();
            // The prompt goes in after DataBind so it stays first; btnGo_Click rejects it by its
            // text "Select Distributor".
            ddlDist.Items.Insert(0, "Select Distributor");
        }

        if (rbSelection.SelectedIndex.ToString() == "1")
        {
            Session["tertiarySale"] = "1";
            errLbl.Text = "";
            errLabel.Text = "";
            lblNote.Text = "";
            lblWarning.Text = "";
            txtCustHistory.Text = "";
            hdfCustomerid.Value = "";
            ddlFill.Items.Clear();
            lblDist.Visible = true;
            lblDist.Text = "Customer : ";
            ddlDist.Visible = true;
            rbCriteria.Visible = false;
            monthPanel.Visible = false;
            pnlDaily.Visible = false;
            ClearGrid();
            allPanel.Visible = false;
            custPanel.Visible = false;
            rbCriteria.Items[0].Selected = false;
            rbCriteria.Items[1].Selected = false;
            rbCriteria.Items[2].Selected = false;
            Query = "";
            // Same area rule for customers with a module-1 customer settings row, ordered by
            // CustomerId, with the prompt "Select Customer".
            Query = "select PCustomer.CustomerId as CustomerId,PCustomer.Party as Customer from CustomerFileTypeSettings join PCustomer on ModuleType = 1 and PCustomer.CustomerId = CustomerFileTypeSettings.CustomerId and PCustomer.AREAID in(SELECT AreaId FROM AreaParentList,(select userareaid from UserAreaMapping where UserId ='" + userId + "') as usermultiarea where AreaParentId like  '%' + usermultiarea.UserAreaId + '%') order by CustomerId";
            ddlDist.DataSource = dmGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", Query);
            ddlDist.DataTextField = "Customer";
            ddlDist.DataValueField = "CustomerId";
            ddlDist.DataBind();
            ddlDist.Items.Insert(0, "Select Customer");
        }
    }

    /// <summary>
    /// A new date makes the shown rows stale, so the grid is cleared.
    /// </summary>
    protected void txtInvoiceDate_TextChanged(object sender, EventArgs e)
    {
        ClearGrid();
    }

    /// <summary>
    /// Returns the latest voucher date in MANUALSALESENTRY for the distributor in the month and
    /// year of txtInvoiceDate, formatted as style 106 with dashes. It is narrowed by customer
    /// (criterion 0) or item (criterion 1 or 2). It returns "" when there are no rows or the query
    /// fails. txtInvoiceDate is parsed outside the try, so a bad date throws to btnGo_Click.
    /// </summary>
    string MaxInvoiceDate()
    {
        string result = string.Empty;
        DateTime invDt = System.Convert.ToDateTime(txtInvoiceDate.Text);
        try
        {
            Query = "";           
            // The rows are not filtered on IsDelete, so soft-deleted entries also count toward the
            // maximum.
            Query = "select replace(convert(NVARCHAR,  max(voucherdate), 106), ' ', '-') from manualsalesentry where distributorid=? and MONTH(voucherdate) = ? and YEAR(voucherdate) =?";
            string filterValue = null;
            if (rbCriteria.SelectedIndex.ToString() == "0")
            {
                Query = Query + "  and customerid=? ";
                filterValue = hdfCustomerid.Value;
            }
            else if (rbCriteria.SelectedIndex.ToString() == "1" || rbCriteria.SelectedIndex.ToString() == "2")
            {
                    Query = Query + "  and itemid=? ";
                    filterValue = ddlFill.SelectedValue;
            }
            using (OdbcConnection odbcCon = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]))
            using (OdbcCommand command = new OdbcCommand(Query, odbcCon))
            {
                // The ODBC placeholders are positional, so the order is fixed: distributor, month,
                // year, then the optional filter value.
                command.Parameters.AddWithValue("?", ddlDist.SelectedValue ?? "");
                command.Parameters.AddWithValue("?", invDt.Month.ToString());
                command.Parameters.AddWithValue("?", invDt.Year.ToString());
                if (filterValue != null)
                    command.Parameters.AddWithValue("?", filterValue);
                odbcCon.Open();
                result = Convert.ToString(command.ExecuteScalar());
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :MaxInvoiceDate Query:" + Query, ex.ToString());
        }

        return result;
    }

    /// <summary>
    /// Second step of the daily confirmation. The grid loads only when hdfValue holds "Yes"; any
    /// other value clears the grid and returns focus to the date box.
    /// </summary>
    protected void btnProcessDaily_Click(object sender, EventArgs e)
    {
        string hdfprocessValue = hdfValue.Value;
        if (hdfprocessValue == "Yes")
        {
            LoadSales();
        }
        else
        {
            ClearGrid();
            txtInvoiceDate.Focus();
        }

    }

    /// <summary>
    /// Builds the file name as the COMPANYALIAS setting, "_", the distributor's erpcode, then
    /// "_SALE.txt". It inserts a FileWiseHashCode row when none exists for the distributor with
    /// today's LastImportDate (compared as style 103 text), and otherwise updates that row's
    /// LastImportDate to now. Failures are only logged, and the sale already saved stays saved.
    /// </summary>
    private void UpdateFileWiseHashCode()
    {
        string CompanyAlias = string.Empty;
        string DistributerERPCode = string.Empty;
        string fileName = string.Empty;
        int chkCount = 0;

        try
        {
            Query = "select erpcode from pdistributor where distributorid='" + ddlDist.SelectedValue + "'";
            DistributerERPCode = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            Query = "select Name from settings where id='COMPANYALIAS'";
            CompanyAlias = dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query);

            fileName = CompanyAlias + "_" + DistributerERPCode + "_SALE.txt";

            Query = "select count(*) from FileWiseHashCode where distributorid='" + ddlDist.SelectedValue + "' and Convert(varchar,LastImportDate,103) = Convert(varchar,getdate(),103)";
            // ReturnScaler returns a string. Convert.ToInt32 throws on "", which lands in the
            // catch and skips the write.
            chkCount = Convert.ToInt32(dmGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], Query));

            if (chkCount == 0)
            {
                Query = "insert into FileWiseHashCode(filename,DistributorId,LastImportDate,FileType,MinDate,MaxDate,Approved,Rejected) values ('" + fileName + "','" + ddlDist.SelectedValue + "',convert(nvarchar, getdate(), 120),'IN',getdate(),getdate(),'1','0')";
            }
            else
            {
                Query = "Update FileWiseHashCode set LastImportDate =convert(nvarchar, getdate(), 120) where DistributorId = '" + ddlDist.SelectedValue + "' and Convert(varchar,LastImportDate,103) = Convert(varchar,getdate(),103)";
            }  
            
            dmGen.ExecuteSQLQuery(ConfigurationSettings.AppSettings["ConnectionString"], Query);            
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OnlineEntry.aspx.cs :UpdateFileWiseHashCode Query:" + Query, ex.ToString());
        }
    }
}
