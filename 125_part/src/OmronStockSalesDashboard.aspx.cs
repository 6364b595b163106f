/*
 * Serves a dashboard page where the user narrows a region, state, city and distributor through
 * chained drop-down lists, then loads stock and sales figures for one month from stored
 * procedures. Each list change opens an ODBC connection, fetches the children of the chosen parent
 * through NewFillCombo, binds them and disables the lists below it. The OK button fills a
 * distributor-level grid over a SQL Server connection, and a link inside that grid fills an
 * item-level grid for one distributor. Both results are kept in Session so the two export buttons,
 * which run on later postbacks, can write them to files and open them in the browser.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Data.Odbc;
using System.IO;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Excel=Microsoft.Office.Interop.Excel;

public partial class OmronStockSalesDashboard : System.Web.UI.Page
{
    GenClass genObj = new GenClass();
    Export exp = new Export();
    /// <summary>
    /// Set from Session on each load; not read anywhere else on this page.
    /// </summary>
    String strLoginId = "";
    OdbcConnection con;
    String strAreaId = "";
    /// <summary>
    /// Table most recently bound to a drop-down; each handler overwrites it.
    /// </summary>
    DataTable dtCr;
    /// <summary>
    /// Distributor-level result of the last search, with two columns removed; a page instance lives
    /// for one request only, so exports read the copy stored in Session["dsValues"].
    /// </summary>
    public DataSet objDsValues;
    /// <summary>
    /// Item-level result of the last link click, kept across postbacks through Session["dsQty"].
    /// </summary>
    public DataSet objDsQty;
    string query = "";    
    DataSet dsCriteria = new DataSet();
    int NextMonth;      
    int FirstMonth;
    /// <summary>
    /// Assigned in the list handlers but not used after that; btnOk_Click and lnkbtn_Click declare
    /// a local SqlConnection with the same name, which hides this field there.
    /// </summary>
    string connection;

    protected void Page_Load(object sender, EventArgs e)
    {
        

        strLoginId = (string)Session["LoginId"];        
        strAreaId = (string)Session["UserAreaID"];

        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            // A timeout of zero makes the open wait with no time limit.
            con.ConnectionTimeout = 0;
            con.Open();

            OdbcCommand cmd = new OdbcCommand();
            // Only the first request fills the region list; postbacks keep the items already on
            // the control, so the user's choice survives.
            if (!Page.IsPostBack)
            {
                query = "";
                // Region names and ids come from the area tree view, filtered to a single fixed
                // level id.
                query = "select AREAID, AREANAME from VW_AREATREE where LevelID = '0000000004'";
                cmd = new OdbcCommand(query, con);
                dsCriteria = NewFillCombo("Region", cmd);
                dtCr = dsCriteria.Tables["Region"];
                ddlregion.DataSource = dtCr;
                ddlregion.DataTextField = "AREANAME";
                ddlregion.DataValueField = "AREAID";
                ddlregion.DataBind();
                // Index 0 gets a placeholder whose text and value are both "Select " plus the
                // label's full text (Substring from 0 over the whole length returns the whole
                // string); btnOk_Click checks the selected text against such placeholders.
                ddlregion.Items.Insert(0, "Select " + lblregion.Text.Substring(0, lblregion.Text.Length));
            
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesDashboard.aspx.cs :Page_Load ", ex.ToString());
        }
        finally
        {
            // Closing in finally releases the connection whether the query succeeded or was logged
            // as a failure.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }          
        }
    }

    /// <summary>
    /// Handlers are wired before base.OnInit so the click and load events are attached before the
    /// page raises them.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);

    }

    private void InitializeComponent()
    {
        btnExcelValue.Click += new System.EventHandler(ExportValues_Click);
        btnExcelQty.Click += new System.EventHandler(ExportQty_Click);
        this.Load += new System.EventHandler(this.Page_Load);


    }

    /// <summary>
    /// Runs when the region changes: loads that region's states and disables the city and
    /// distributor lists until a state is picked again.
    /// </summary>
    protected void ddlregion_SelectedIndexChanged(Object sender, EventArgs e)
    {
        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];

            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            con.ConnectionTimeout = 0;
            con.Open();

            OdbcCommand cmd = new OdbcCommand();
            // The value is the region's AREAID, which is the parent id of its states in the tree
            // view.
            string strRegion = ddlregion.SelectedItem.Value;
            query = "";
            query = "select ChildName, AreaId from vw_AreaTreeView where ParentId = ?  order by ChildName";
            cmd = new OdbcCommand(query, con);
            // ODBC matches parameters to ? markers by position, not by name, so adding them in the
            // same order as the markers is what counts.
            cmd.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = strRegion;

            dsCriteria = NewFillCombo("State", cmd);
            dtCr = dsCriteria.Tables["State"];
            ddlstate.DataSource = dtCr;
            ddlstate.DataTextField = "ChildName";
            ddlstate.DataValueField = "AreaId";
            ddlstate.DataBind();
            ddlstate.Items.Insert(0, "Select " + lblstate.Text.Substring(0, lblstate.Text.Length));
            ddlstate.Enabled = true;
            // City and distributor selections are cleared and both lists are disabled, so a city
            // from the old region can't be submitted.
            ddlcity.DataSource = null;
            ddlcity.ClearSelection();
            ddlcity.Enabled = false;
            ddlcity.SelectedIndex = -1;
            ddldistributor.DataSource = null;
            ddldistributor.ClearSelection();
            ddldistributor.Enabled = false;
           
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesDashboard.aspx.cs :ddlregion_SelectedIndexChanged ", ex.ToString());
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
    /// Same pattern one level down: the chosen state's AreaId is the parent id of its cities.
    /// </summary>
    protected void ddlstate_SelectedIndexChanged(Object sender, EventArgs e)
    {
        

        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();

            OdbcCommand cmd = new OdbcCommand();
            string strstate = ddlstate.SelectedItem.Value;
         
            query = "";
            query = "select ChildName, AreaId from vw_AreaTreeView where ParentId = ?  order by ChildName";
            cmd = new OdbcCommand(query, con);
            cmd.Parameters.Add(new OdbcParameter("ParentId", OdbcType.VarChar)).Value = strstate;

            dsCriteria = NewFillCombo("City", cmd);
            dtCr = dsCriteria.Tables["City"];
            ddlcity.DataSource = dtCr;
            ddlcity.DataTextField = "ChildName";
            ddlcity.DataValueField = "AreaId";
            ddlcity.DataBind();
            ddlcity.Items.Insert(0, "Select " + lblcity.Text.Substring(0, lblcity.Text.Length));
            ddlcity.Enabled = true;

            // Clearing the distributor list here keeps it disabled until a city is chosen again.
            ddldistributor.DataSource = null;
            ddldistributor.ClearSelection();
            ddldistributor.Enabled = false;
          
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesDashboard.aspx.cs :ddlstate_SelectedIndexChanged ", ex.ToString());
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
    /// Loads the distributors for the chosen city; distinct removes repeated id and name pairs.
    /// </summary>
    protected void ddlcity_SelectedIndexChanged(Object sender, EventArgs e)
    {


        try
        {
            connection = ConfigurationSettings.AppSettings["SqlConnectionString"];
            con = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            con.ConnectionTimeout = 0;
            con.Open();

            OdbcCommand cmd = new OdbcCommand();
            string strcity = ddlcity.SelectedItem.Value;          

            query = "";
            query = "select distinct DistributorId,Distributor from pDistributor where areaid = ? order by distributor";
         
            cmd = new OdbcCommand(query, con);
            cmd.Parameters.Add(new OdbcParameter("areaid", OdbcType.VarChar)).Value =  strcity;


            dsCriteria = NewFillCombo("Distributor", cmd);
            dtCr = dsCriteria.Tables["Distributor"];
            ddldistributor.DataSource = dtCr;
            ddldistributor.DataTextField = "Distributor";
            ddldistributor.DataValueField = "DistributorId";
            ddldistributor.DataBind();
            // The first entry is "All", with text and value both "All"; if no distributor is
            // chosen, that string is what btnOk_Click passes as @distributor.
            ddldistributor.Items.Insert(0, "All");
            ddldistributor.Enabled = true;
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesDashboard.aspx.cs :ddlcity_SelectedIndexChanged ", ex.ToString());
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
    /// Checks that region, state and city are picked, runs the distributor-level procedure for the
    /// month typed in txtperiod, binds the result and stores it in Session for the value export.
    /// </summary>
    protected void btnOk_Click(Object sender, EventArgs e)
    {
        SqlConnection connection = null;


        try
        {
            // These Session keys record the last step reached, so a failure can be traced to the
            // stage it happened in.
            HttpContext.Current.Session["ErrorLocation"] = "";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";

            connection = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);

            // Hidden on every search; only lnkbtn_Click shows the item grid again.
            GridView1.Visible = false;
            connection.Open();
            DataSet ds = new DataSet();

            // Region and state are sent as their display text, while city is sent as its AreaId
            // value.
            string region = ddlregion.SelectedItem.Text;
            string stateid = ddlstate.SelectedItem.Text;
            string cityid = ddlcity.SelectedValue;
            // Any list left at its placeholder shows errmsg and skips the query.
            if (cityid.Equals("Select City") || stateid.Equals("Select State") || region.Equals("Select Region"))
            {
                errmsg.Visible = true;
            }
            else
            {
                errmsg.Visible = false;
                string distributorid = ddldistributor.SelectedValue;
                string period = txtperiod.Text;
                // The period must be month-year split by '-', for example "3-" followed by a
                // four-digit year; any other shape throws here and the catch logs it.
                int Month = Convert.ToInt32(period.Split('-')[0]);
                int Year = Convert.ToInt32(period.Split('-')[1]);
                DateTime dt = new DateTime(Year, Month, 1);
                string start_date = dt.Date.ToString("MMM dd, yyyy");
                // The end date is the last day of the month: the first of the next month minus one
                // day, so month 2 ends on the 29th in a leap year and on the 28th otherwise.
                string end_date = dt.AddMonths(1).AddDays(-1).ToString("MMM dd, yyyy");

                SqlCommand command = new SqlCommand("prOmronStockAndSalesDistCodeWise", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@region", System.Data.SqlDbType.VarChar)).Value = region;
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@state", System.Data.SqlDbType.VarChar)).Value = stateid;
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@cityid", System.Data.SqlDbType.VarChar)).Value = cityid;
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@distributor", System.Data.SqlDbType.VarChar)).Value = distributorid;
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@fromdate", System.Data.SqlDbType.SmallDateTime)).Value = start_date;
                command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@todate", System.Data.SqlDbType.SmallDateTime)).Value = end_date;

                HttpContext.Current.Session["ErrorLocation"] = "";
                HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
                SqlDataAdapter da = new SqlDataAdapter(command);
                // A command timeout of zero lets the procedure run with no time limit.
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
                // The procedure's first result set drives the grid; if it has no rows, "No Data
                // Found" is shown instead.
                if (ds.Tables[0].Rows.Count >= 1)
                {
                    dgDistItemOpeningStock.DataSource = ds.Tables[0];
                    dgDistItemOpeningStock.DataBind();
                    dgDistItemOpeningStock.Visible = true;
                    btnExcelValue.Visible = true;
                    btnExcelValue.Enabled = true;
                    objDsValues = ds;
                    // The columns are removed after binding, so the grid still shows them but the
                    // copy saved for export does not; Remove throws if either column is missing,
                    // and the catch logs that.
                    objDsValues.Tables[0].Columns.Remove("DistributorId");
                    objDsValues.Tables[0].Columns.Remove("Adjustment");
                    // The export button runs on a later postback with a new page instance, so the
                    // data must travel through Session.
                    Session["dsValues"] = objDsValues;
                }
                else
                {
                    dgDistItemOpeningStock.Visible = false;
                    GridView1.Visible = false;
                    errmsg.Text = "No Data Found";
                    errmsg.Visible = true;
             
                }

            }
        }
        catch (Exception ex)
        {
            // Any failure, including a bad period or missing column, is logged and the page
            // renders without new data.
            exp.WriteToLog("OmronStockSalesDashboard.aspx.cs :btnOk_Click ", ex.ToString());
        }
        finally
        {
            // con is the field last set by a list handler in this same request.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (connection != null)
            {
                connection.Close();
            }
        }
    }

    /// <summary>
    /// Handles a link in the distributor grid: reads the distributor id from the link's data-ID
    /// attribute, finds that distributor's ERPCode over ODBC, then loads item-level rows for the
    /// same month.
    /// </summary>
    protected void lnkbtn_Click(object sender, EventArgs e)
    {
        SqlConnection connection = null;
        OdbcConnection myConnection = null;


        try
        {
            connection = new SqlConnection(ConfigurationSettings.AppSettings["SqlConnectionString"]);
            connection.Open();
            DataSet ds = new DataSet();

            // The sender is the clicked link itself, so the id comes from that row's link.
            LinkButton linkB = (LinkButton)sender;

            string DistributorId = linkB.Attributes["data-ID"];
            string period = txtperiod.Text;
            // Uses the same month-year parsing and first-to-last-day range as btnOk_Click.
            int Month = Convert.ToInt32(period.Split('-')[0]);
            int Year = Convert.ToInt32(period.Split('-')[1]);
            DateTime dt = new DateTime(Year, Month, 1);
            string start_date = dt.Date.ToString("MMM dd, yyyy");
            string end_date = dt.AddMonths(1).AddDays(-1).ToString("MMM dd, yyyy");

            myConnection = new OdbcConnection();
            OdbcCommand myCommand = new OdbcCommand();
                               
            myConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
            myConnection.Open();
            string query1 = "select ERPCode from PDistributor where DistributorId = ?";
            myCommand = new OdbcCommand(query1, myConnection);
            myCommand.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = DistributorId;
            // If no distributor row matches, ExecuteScalar returns null and ToString throws; the
            // catch then logs it and no grid is shown.
            string ERPCode = myCommand.ExecuteScalar().ToString();

            SqlCommand command = new SqlCommand("prOmronStockAndSalesDistCodeWiseItemWise", connection);
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@ERPCode", System.Data.SqlDbType.VarChar)).Value = ERPCode;
            command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@fromdate", System.Data.SqlDbType.SmallDateTime)).Value = start_date;
            command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@todate", System.Data.SqlDbType.SmallDateTime)).Value = end_date;
            command.Parameters.Add(new System.Data.SqlClient.SqlParameter("@UOMId", System.Data.SqlDbType.Int)).Value = 1;
            SqlDataAdapter da = new SqlDataAdapter(command);
            da.SelectCommand.CommandTimeout = 0;
            da.Fill(ds);

            if (ds.Tables[0].Rows.Count >= 1)
            {
                GridView1.DataSource = ds.Tables[0];
                GridView1.DataBind();
                GridView1.Visible = true;
                btnExcelQty.Visible = true;
                btnExcelQty.Enabled = true;
                objDsQty = ds;
                // Only Adjustment is removed here, after binding, so the export copy lacks it
                // while the grid shows it.
                objDsQty.Tables[0].Columns.Remove("Adjustment");
                Session["dsQty"] = objDsQty;
            }
            else
            {
                GridView1.Visible = false;
                errmsg.Text = "No Data Found";
                errmsg.Visible = true;
            }            
           
        }
        catch (Exception ex)
        {
            exp.WriteToLog("OmronStockSalesDashboard.aspx.cs :btnOk_Click ", ex.ToString());
        }
        finally
        {
            // con is whatever the field holds in this request; the two local connections are
            // closed separately below.
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            if (connection != null)
            {
                connection.Close();
            }
            if (myConnection != null)
            {
                myConnection.Close();
            }
        }
    }   

    /// <summary>
    /// Fills a new DataSet from an already-built ODBC command, naming the table tableName so
    /// callers can read it back by that name. The command's connection must be open or openable;
    /// the caller owns it and closes it. An OdbcException is logged and an empty DataSet is
    /// returned, so the caller's table lookup finds no table; any other exception goes to the
    /// caller.
    /// </summary>
    public DataSet NewFillCombo(string tableName, OdbcCommand cmd)
    {
        DataSet objds = new DataSet();

        try
        {
            // Breadcrumbs in Session mark how far the fill got before a failure.
            HttpContext.Current.Session["ErrorLocation"] = "OmronStockSalesDashboard, NewFillCombo Function";
            HttpContext.Current.Session["ErrorPosition"] = "Before OdbcConnection";
            HttpContext.Current.Session["ErrorPosition"] = "After OdbcConnection";
            OdbcDataAdapter adapter = new OdbcDataAdapter(cmd);
            adapter.SelectCommand.CommandTimeout = 0;
            // An empty name fills the adapter's default table instead of a named one.
            if (tableName == "")
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For Blank TableName";
                adapter.Fill(objds);
            }
            else
            {
                HttpContext.Current.Session["ErrorPosition"] = "Before Filling DataSet For TableName";
                adapter.Fill(objds, tableName);
            }
            HttpContext.Current.Session["ErrorPosition"] = "After Filling DataSet";
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("OmronStockSalesDashboard, NewFillCombo Function",ex.ToString());
        }

        return objds;
    }

    /// <summary>
    /// Writes the stored distributor-level DataSet to a fixed file under the site folder and opens
    /// it in a new browser window. It relies on btnOk_Click having already put Session["dsValues"]
    /// there.
    /// </summary>
    private void ExportValues_Click(Object sender, EventArgs e)
    {
        string StrQry = "";
        string lStrFileName = string.Empty;

        string lStrPhysicalPath = string.Empty;
        string script = string.Empty;

        lStrFileName = "Omron SnS Value Report.xls";

        lStrPhysicalPath = Server.MapPath(lStrFileName);

        // The old file is deleted first because AppendText adds to an existing file; after the
        // delete it creates a new one.
        if (File.Exists(lStrPhysicalPath))
        {
            File.Delete(lStrPhysicalPath);
        }

        StringWriter sw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);


        // Builds the export text from the company name setting, the page heading, the criteria in
        // Session and the stored DataSet.
        StrQry = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], genObj.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["ItemGroupCriteria"], "", "", (DataSet)Session["dsValues"], true, true);

        // Closing the writer flushes the text to disk before SaveAsExcel reads the file.
        System.IO.StreamWriter SW = System.IO.File.AppendText(lStrPhysicalPath);
        SW.WriteLine(StrQry);
        SW.Close();


        genObj.SaveAsExcel(lStrPhysicalPath);
        // The script opens the file by its relative name, which matches the path mapped above.
        script = "<script language=JavaScript>window.open('" + lStrFileName + "','ItemGroupMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // Registering under a fixed key means a response carries at most one such script.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }

    /// <summary>
    /// Same steps as ExportValues_Click, but writes the item-level data stored by lnkbtn_Click in
    /// Session["dsQty"] to its own fixed file.
    /// </summary>
    private void ExportQty_Click(Object sender, EventArgs e)
    {
        string StrQry = "";
        string lStrFileName = string.Empty;

        string lStrPhysicalPath = string.Empty;
        string script = string.Empty;

        lStrFileName = "Omron SnS Qty Report.xls";

        lStrPhysicalPath = Server.MapPath(lStrFileName);

        // As in the value export, deleting first keeps AppendText from adding to the previous
        // contents.
        if (File.Exists(lStrPhysicalPath))
        {
            File.Delete(lStrPhysicalPath);
        }

        StringWriter sw = new StringWriter();
        HtmlTextWriter hw = new HtmlTextWriter(sw);


        StrQry = exp.Export_Master_Excel(ConfigurationSettings.AppSettings["CompName"], genObj.getPageHeading(Path.GetFileName(Request.Path), 1), (string)Session["ItemGroupCriteria"], "", "", (DataSet)Session["dsQty"], true, true);
        
        // The file is written and closed before SaveAsExcel works on it.
        System.IO.StreamWriter SW = System.IO.File.AppendText(lStrPhysicalPath);
        SW.WriteLine(StrQry);
        SW.Close();


        genObj.SaveAsExcel(lStrPhysicalPath);
        script = "<script language=JavaScript>window.open('" + lStrFileName + "','ItemGroupMaster','width=1010,height=710,top=0,left=0,toolbar=yes,scrollbars=yes,menubar=yes,location=center,resizable=yes,status=yes');</script>";

        // Uses the same script key as the value export, so only one window-open script is added to
        // a response.
        if (!ClientScript.IsStartupScriptRegistered("clientScript"))
        {
            ClientScript.RegisterStartupScript(this.GetType(), "clientScript", script);
        }
    }
   
   
}
