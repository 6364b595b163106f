/*
 * Searches organization tree records by division, parent, level and name prefix, and shows them in
 * a paged grid. The first request fills the division list and hides the navigators and the Export
 * and Text buttons. Picking a division saves its id in Session["DivisionId"] and refills the
 * parent and level lists from it. The search builds a filtered query, binds the result and keeps
 * the table in Session["datatable"]. The three navigator handlers rebind that cached table when
 * the page changes, and Reset clears the filters and the grid.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Drawing.Imaging;
using Smile.net;


public class OrganizationLevel : System.Web.UI.Page
{
    protected Label lblDivision;
    protected DropDownList ddlDivision;
    protected Label lblParent;
    protected DropDownList ddlParent;
    protected Button btnSearch;
    protected Button btnOrgTree;
    protected Label Label1;
    protected TextBox txtName;
    protected Label lblLevel;
    protected DropDownList ddlLevel;
    protected Button btnReset;
    protected Button btnOrgLevel;
    protected Button btnSelectedRecord0;
    protected Button Export;
    protected Button Text;
    protected DataGrid grdOrganisationLevel;
    protected HtmlGenericControl DIV1;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected HtmlForm form1;

    Export exp = new Export();
    private string connectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!this.Page.IsPostBack)
            {
               
                // Nothing has been bound on the first request, so the controls that only make
                // sense with results start hidden.
                if (grdOrganisationLevel.DataSource == null)
                {
                    Export.Visible = false;
                    Text.Visible = false;
                    navigatorSetting(false);
                }
                OdbcConnection conn = new OdbcConnection(connectionString);
                OdbcCommand cmd = new OdbcCommand();
                string strQry = "select * from OrganizationLevel";
                DataTable tbDivision = GetData(strQry);
                ddlDivision.DataTextField = "Name";
                ddlDivision.DataValueField = "Id";
                ddlDivision.DataSource = tbDivision;
                ddlDivision.DataBind();
                // The placeholder sits at index 0 with value "0", and the search treats
                // SelectedIndex 0 as no division filter.
                ddlDivision.Items.Insert(0, new System.Web.UI.WebControls.ListItem("-----Select Division-----", "0"));
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("In Page Load Event Of OrganizationLevel.aspx", ex.Message);
        }
    }
    /// <summary>
    /// Builds the WHERE clause piece by piece. Each chosen filter adds "col=? and " and its
    /// parameter in the same order, because ODBC binds "?" markers by position, not by name.
    /// </summary>
    protected void btnSearch_Click(object sender, EventArgs e)
    {
        string queryTail = "";
        string str = "and ";
        OdbcConnection conn = new OdbcConnection(connectionString);
        OdbcCommand command = new OdbcCommand();
        // The base text ends in "Where " (six characters), which the last branch below strips when
        // no filter is added.
        string strQuery = "select distinct OT.ParentId,UMP.Name as ParentName ,OT.UserId ,UM.Name as ChildName," +
                          "Ol.Name as DIVISION,ol.ID,OLM.LevelName as ChildLevel,OT.DisplayOrder as DispOrder from OrganizationTree OT" +
                          " inner Join USERMASTER UM on OT.UserId=UM.Id inner join UserMaster UMP on OT.ParentId=UMP.Id" +
                          " inner join OrganizationLevel Ol on Ol.ID=OT.OrgId inner join OrganizationLevelMaster OLM on OT.OLMID=OLM.ID Where ";

        if (ddlDivision.SelectedIndex > 0)
        {
            strQuery += " OrgId=? " + str;
            command.Parameters.AddWithValue("@OrgId", ddlDivision.SelectedItem.Value);
            // queryTail keeps the last four characters, "and ", so the later branches can tell that the
            // clause ends in a dangling "and".
            queryTail = strQuery.Substring(strQuery.Length - 4);
        }

        if (ddlParent.SelectedIndex > 0)
        {
            strQuery += " ParentId=? " + str;
            command.Parameters.AddWithValue("@ParentId", ddlParent.SelectedItem.Value);
            queryTail = strQuery.Substring(strQuery.Length - 4);
        }
        if (ddlLevel.SelectedIndex > 0)
        {
            strQuery += "  SequenceNo=? " + str;
            command.Parameters.AddWithValue("@SequenceNo", ddlLevel.SelectedItem.Value);
            queryTail = strQuery.Substring(strQuery.Length - 4);
        }
        // The name filter is added last and has no trailing "and", so when it is present nothing
        // needs trimming. The "%" appended to the text makes LIKE match names that start with it.
        if (txtName.Text != "")
        {
            strQuery += " um.Name like ?  ";
            command.Parameters.AddWithValue("@Name", txtName.Text + "%");
        }
        else if (queryTail.Equals(str))
        {
            // At least one list filter was added but no name, so the trailing "and " is dropped.
            // With only a division chosen, "...Where  OrgId=? and " becomes "...Where  OrgId=? ".
            strQuery = strQuery.Remove(strQuery.Length - 4);
        }
        else if (strQuery.Substring(strQuery.Length - 6).ToString() == "Where ")
        {
            // No filter was chosen, so queryTail is still empty. The bare "Where " is removed and
            // the query returns every joined row.
            strQuery = strQuery.Remove(strQuery.Length - 6);
        }
        strQuery = strQuery + ' ' + "order by UM.Name";
        command.CommandText = strQuery;
        command.Connection = conn;
        // The adapter opens the connection for Fill and closes it afterwards, so conn is never
        // opened here.
        OdbcDataAdapter da = new OdbcDataAdapter(command);
        DataTable table = new DataTable();
        da.Fill(table);
        grdOrganisationLevel.DataSource = table;
        grdOrganisationLevel.DataBind();

        int fcount = ((DataTable)grdOrganisationLevel.DataSource).Rows.Count;
        // The navigators and export buttons appear only above ten rows: 11 rows shows them and 10
        // rows hides them.
        if (fcount > 10)
        {
            navigatorSetting(true);
        }
        else
        {
            navigatorSetting(false);
        }
        // The navigator handlers rebind from this cached table instead of querying again, so
        // paging shows the last search's rows even if the filters have changed since.
        Session["datatable"] = grdOrganisationLevel.DataSource;

    }

    /// <summary>
    /// Runs the query as plain text with no parameters and returns the filled table. On failure the
    /// error is logged and the table is still returned, holding whatever rows were read before the
    /// error, so callers get a table rather than an exception.
    /// </summary>
    public DataTable GetData(string query)
    {
        DataTable dt = new DataTable();
        try
        {
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                using (OdbcCommand cmd = new OdbcCommand(query))
                {
                    using (OdbcDataAdapter sda = new OdbcDataAdapter())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = conn;
                        sda.SelectCommand = cmd;
                        sda.Fill(dt);
                    }
                }
                return dt;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" OrganizationLevel.aspx.cs GetData() function", ex.ToString());
            return dt;
        }
    }

    /// <summary>
    /// Works like GetData(string) but binds one value to the query's "?" marker, sending a null
    /// value as DBNull.Value.
    /// </summary>
    private DataTable GetData(string query, object parameterValue)
    {
        DataTable dt = new DataTable();
        try
        {
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                using (OdbcCommand cmd = new OdbcCommand(query))
                {
                    using (OdbcDataAdapter sda = new OdbcDataAdapter())
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.Connection = conn;
                        // ODBC binds by position, so the name "@value" does not have to match
                        // anything in the query text.
                        cmd.Parameters.AddWithValue("@value", parameterValue ?? DBNull.Value);
                        sda.SelectCommand = cmd;
                        sda.Fill(dt);
                    }
                }
                return dt;
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog(" OrganizationLevel.aspx.cs GetData() function", ex.ToString());
            return dt;
        }
    }

    /// <summary>
    /// Both queries read the division id back from Session["DivisionId"] right after storing it.
    /// Parents are the distinct ParentId values in that division, ordered by name. Levels are its
    /// LevelName and SequenceNo rows, highest SequenceNo first.
    /// </summary>
    protected void ddlDivision_SelectedIndexChanged(object sender, EventArgs e)
    {
        Session["DivisionId"] = ddlDivision.SelectedItem.Value;
        string sqlQryParent = "select distinct OT.ParentId,UM.Name from OrganizationTree OT inner Join USERMASTER UM on OT.ParentId=UM.Id " +
         "where OrgId=? order by UM.Name";
        DataTable tbParent = GetData(sqlQryParent, Session["DivisionId"]);
        ddlParent.DataTextField = "Name";
        ddlParent.DataValueField = "ParentId";
        ddlParent.DataSource = tbParent;
        ddlParent.DataBind();
        // The placeholder is inserted after DataBind, which replaces the items, so it ends up at
        // index 0, where the search reads it as no parent filter.
        ddlParent.Items.Insert(0, new System.Web.UI.WebControls.ListItem("-----Select Parent-----", "0"));

        string sqlQryLevel = "select LevelName,SequenceNo from OrganizationLevelMaster where Olid=? order by sequenceNo desc";
        DataTable tbLevel = GetData(sqlQryLevel, Session["DivisionId"]);
        ddlLevel.DataTextField = "LevelName";
        ddlLevel.DataValueField = "SequenceNo";
        ddlLevel.DataSource = tbLevel;
        ddlLevel.DataBind();

        ddlLevel.Items.Insert(0, new System.Web.UI.WebControls.ListItem("----Select Level----", "0"));
       
    }

    /// <summary>
    /// Shows or hides the three navigators and the Export and Text buttons together.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {

        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
        Export.Visible = bVal;
        Text.Visible = bVal;
    }

    override protected void OnInit(EventArgs e)
    {
        // Handlers for the navigators, Load and btnOrgLevel are attached before the base class
        // raises Init.
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.dgLeftNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgLeftNav_Command);
        this.dgCenterNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgCenterNav_Command);
        this.dgRightNav.Command += new System.Web.UI.WebControls.CommandEventHandler(this.dgRightNav_Command);
        this.Load += new System.EventHandler(this.Page_Load);
        this.btnOrgLevel.Click += new System.EventHandler(this.btnOrgLevel_Click);
    }

    /// <summary>
    /// Moves the grid to the page index carried in the command argument and rebinds it from the
    /// table cached in Session["datatable"]. It then stores the page index, the page count and the
    /// row count of the shown page in session. Session["Pages"] gets page count times that row
    /// count: 3 pages with 10 rows on the current one gives 30.
    /// </summary>
    private void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in OrganizationLevel.aspx.cs:In dgCenterNav_Command()"; HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
        // The cast unboxes the argument, so it must hold an int; any other type throws
        // InvalidCastException.
        grdOrganisationLevel.CurrentPageIndex = (int)(e.CommandArgument);
        // If the cached table is missing, the cast yields null and the grid binds no rows.
        grdOrganisationLevel.DataSource = (DataTable)(Session["datatable"]);
        grdOrganisationLevel.DataBind();
        HttpContext.Current.Session["ErrorLocation"] = "Error in OrganizationLevel.aspx.cs:In dgCenterNav_Command()"; HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
        Session["AreaTreePgIndex"] = grdOrganisationLevel.CurrentPageIndex;
        Session["AreaTreePgCount"] = grdOrganisationLevel.PageCount;
        Session["OldDataSet"] = grdOrganisationLevel.Items.Count;
        int pgCnt = Convert.ToInt32(Session["AreaTreePgCount"]);
        int oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (pgCnt * oldds);
    }

    /// <summary>
    /// Mirrors dgCenterNav_Command for the right navigator, with the same page change, rebind and
    /// session values.
    /// </summary>
    private void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgRightNav_Command()"; HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
        grdOrganisationLevel.CurrentPageIndex = (int)(e.CommandArgument);
        grdOrganisationLevel.DataSource = (DataTable)(Session["datatable"]);
        grdOrganisationLevel.DataBind();
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgRightNav_Command()"; HttpContext.Current.Session["ErrorPosition"] = "After DataBind()";
        Session["AreaTreePgIndex"] = grdOrganisationLevel.CurrentPageIndex;
        Session["AreaTreePgCount"] = grdOrganisationLevel.PageCount;
        Session["OldDataSet"] = grdOrganisationLevel.Items.Count;
        int pgCnt = Convert.ToInt32(Session["AreaTreePgCount"]);
        int oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (pgCnt * oldds);
    }

    /// <summary>
    /// Mirrors dgCenterNav_Command for the left navigator, setting the ErrorPosition breadcrumb
    /// only before the rebind.
    /// </summary>
    private void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        HttpContext.Current.Session["ErrorLocation"] = "Error in AreaSplit.aspx.cs:In dgLeftNav_Command()"; HttpContext.Current.Session["ErrorPosition"] = "Before Search()";
        grdOrganisationLevel.CurrentPageIndex = (int)(e.CommandArgument);
        grdOrganisationLevel.DataSource = (DataTable)(Session["datatable"]);
        grdOrganisationLevel.DataBind();
        Session["AreaTreePgIndex"] = grdOrganisationLevel.CurrentPageIndex;
        Session["AreaTreePgCount"] = grdOrganisationLevel.PageCount;
        Session["OldDataSet"] = grdOrganisationLevel.Items.Count;
        int pgCnt = Convert.ToInt32(Session["AreaTreePgCount"]);
        int oldds = Convert.ToInt32(Session["OldDataSet"]);
        Session["Pages"] = (pgCnt * oldds);
    }

    /// <summary>
    /// Clears the name and drops the selection in all three lists, so each falls back to its first
    /// item, the placeholder. It also empties the grid but leaves Session["datatable"] as it was.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        txtName.Text = "";
        ddlParent.SelectedIndex = -1;
        ddlLevel.SelectedIndex = -1;
        ddlDivision.SelectedIndex = -1;
        grdOrganisationLevel.DataSource = null;
        grdOrganisationLevel.DataBind();
        navigatorSetting(false);
      }
    protected void btnOrgLevel_Click(object sender, EventArgs e)
    {
    }
}
