/*
 * Lets a user list and delete the links between distributors, distilleries and items. Page_Load
 * first checks the user's right to this page in CONTROLMASTER and CONTROLACCESSRIGHTS and sets
 * isAccessDenied when the right is missing. On the first request it fills the three filter
 * drop-downs and sets the grid's paging. A search, a page change or a delete rebuilds a filter
 * string in BindGrid and rebinds dgItem. Every event handler returns early when isAccessDenied is
 * set. A delete removes each checked row by its ids, then runs the search again from the first
 * page.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Smile.net;
using System.Data.Odbc;
using System.Configuration;

/// <summary>
/// The session login id in Session["LoginId"] drives both the access check and the area-based
/// restriction on which distributors are shown.
/// </summary>
public class DistributorItemLink : System.Web.UI.Page, IRequiresSessionState
{
    protected HtmlHead Head1;
    protected UserControl_RedirectToLogin ucId;
    protected Label lblDistName;
    protected DropDownList cmbDistributor;
    protected Label lblItem;
    protected DropDownList cmbItem;
    protected Label lblDistillery;
    protected DropDownList cmbDistillery;
    protected Button btSearch;
    protected Button btReset;
    protected LinkButton btnDelete;
    protected DataGrid dgItem;
    protected HtmlGenericControl DIV1;
    protected DataGridNavigator DataGridNavigator2;
    protected DataGridNavigator DataGridNavigator1;
    protected DataGridNavigator DataGridNavigator3;
    protected HtmlForm Form1;

    CDistributorItemLink dist = new CDistributorItemLink();
    Export exp = new Export();
    GenClass cmGen = new GenClass();
    AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Read once per page instance. A missing setting converts to false, which sends a failed
    /// access check to DynamicLogin.html instead of DefaultOkta.aspx.
    /// </summary>
    public bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

    OdbcConnection conn;

    OdbcConnection conUrl;
    OdbcCommand cm;
    OdbcCommand cmdUrl;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }
    #region  Web Form Designer generated code
    override protected void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    protected void ucId_Init(object sender, EventArgs e)
    {
        ucId.Redirect();
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        this.DataGridNavigator2.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator2_Command);
        this.DataGridNavigator1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.DataGridNavigator1_Command);
        this.DataGridNavigator3.Command += new CommandEventHandler(DataGridNavigator3_Command);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    /// <summary>
    /// Set only in Page_Load, and only when the user lacks the right for a URL that CONTROLMASTER
    /// knows. The click and navigator handlers test it because Redirect with false lets the page go
    /// on running.
    /// </summary>
    private bool isAccessDenied;
    private void Page_Load(object sender, System.EventArgs e)
    {
        //function for url

        string strUrl;
        string strSql;
        try
        {
            conUrl = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);

            strUrl = HttpContext.Current.Request.FilePath;

            if (conUrl.State == ConnectionState.Closed)
            {
                conUrl.Open();
            }

            // Returns a row only when the user has an access right on the first CONTROLMASTER
            // entry whose Url matches this page's path.
            strSql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

            cm = new OdbcCommand(strSql, conUrl);
            cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
            // The path is stored without slashes, so "/DistributorItemLink.aspx" is matched as
            // "DistributorItemLink.aspx".
            cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

            cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
            cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = strUrl.Replace("/", "");

            // Access is denied only when the user has no right and the page is registered. A page
            // missing from CONTROLMASTER is let through.
            if (cm.ExecuteScalar() == null)
            {
                if (cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false keeps the current thread running, and CompleteRequest ends the
                    // request after this page finishes. That is why the flag and the early return
                    // follow.
                    Response.Redirect("Menu.aspx", false);
                    this.Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
            }
            conUrl.Close();
            exp.WriteToLog("DistributorItemLink.aspx.cs :Page Load ", "");
        }
        catch (Exception ex)
        {
            if (IsOktaLogin)
            {
                Response.Redirect("DefaultOkta.aspx");

            }
            else
            {
                Response.Redirect("DynamicLogin.html");
            }
            exp.WriteToLog("DistributorItemLink.aspx.cs :Page Load ", ex.ToString());
        }

        string LoginId = (string)Session["LoginId"];

        // The drop-downs keep their items and selections in view state, so they are filled only on
        // the first request.
        if (!IsPostBack)
        {
            navigatorsettings(false);
            Session["ErrorLocation"] = "Error in DistributorItemLink.aspx.cs :Page_Load()";
            Session["ErrorPosition"] = "Before Select Distillery ";
            try
            {
                lblDistName.Text = cmGen.getLabelName("DISTRIBUTOR");
                lblItem.Text = cmGen.getLabelName("ITEM");

                // Drops the last two characters of the label text to build the column header, so a
                // 12-character label gives a 10-character header. A label shorter than two
                // characters makes Substring throw.
                dgItem.Columns[2].HeaderText = lblDistName.Text.Substring(0, lblDistName.Text.Length - 2);
                dgItem.Columns[4].HeaderText = lblItem.Text.Substring(0, lblItem.Text.Length - 2);

                cmbDistillery.DataSource = dist.Fill("select distillerymaster.id,usermaster.name from usermaster,distillerymaster where distillerymaster.userid=usermaster.id order by usermaster.name");
                cmbDistillery.DataTextField = "name";
                cmbDistillery.DataValueField = "id";
                cmbDistillery.DataBind();
                cmbDistillery.Items.Insert(0, "Select Distillery");

                Session["ErrorPosition"] = "Before Select Distributor ";
                // Lists only distributors in the user's areas. A distributor qualifies when its
                // area's AreaParentId contains any UserAreaId mapped to the login, matched with
                // LIKE '%id%'. Single quotes are doubled so the id stays inside the SQL literal.
                cmbDistributor.DataSource = dist.Fill("select DistributorId as Id,Distributor as Name from PDistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (LoginId ?? "").Replace("'", "''") + "') as a where AreaParentId like '%' + a.UserAreaId + '%' and PDistributor.AREAID = AreaParentList.Areaid ORDER BY NAME");
                cmbDistributor.DataTextField = "name";
                cmbDistributor.DataValueField = "id";
                cmbDistributor.DataBind();
                cmbDistributor.Items.Insert(0, "Select " + lblDistName.Text.Substring(0, lblDistName.Text.Length - 2));
                Session["ErrorPosition"] = "Before Select Item ";
                cmbItem.DataSource = dist.Fill("select PItem.Item name, PItem.ItemId id from PItem order by name");
                cmbItem.DataTextField = "name";
                cmbItem.DataValueField = "id";
                cmbItem.DataBind();
                cmbItem.Items.Insert(0, "Select " + lblItem.Text.Substring(0, lblItem.Text.Length - 2));

                // A missing or zero Session["RowCount"] converts to 0 and turns paging off. A
                // value of 20, for example, shows 20 rows per page.
                int RowCount = Convert.ToInt32(Session["RowCount"]);

                if (RowCount > 0)
                {
                    dgItem.AllowPaging = true;
                    dgItem.PageSize = RowCount;
                }
                else
                {
                    dgItem.AllowPaging = false;
                }

            }
            catch (OdbcException ex)
            {
                exp.WriteToLog("DistributorItemLink.aspx.cs :Page_Load()", ex.ToString());
            }

        }
    }

    /// <summary>
    /// Builds a string of " and ..." conditions and passes it to dist.FillGrid, which returns the
    /// grid's data source. Index 0 in each drop-down is the inserted "Select ..." entry, so it
    /// means no filter for that field.
    /// </summary>
    public void BindGrid()
    {
        String SQLString = "";
        // With no distributor chosen, the rows are limited to the same area-mapped distributors
        // that fill cmbDistributor in Page_Load.
        if (cmbDistributor.SelectedIndex != 0)
            SQLString = SQLString + " and distributoritemlink.distributorid='" + cmbDistributor.SelectedValue.Replace("'", "''") + "'";
        else
            SQLString = SQLString + " and PDistributor.DistributorId in (select distributorid from PDistributor,AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + ((string)Session["LoginId"] ?? "").Replace("'", "''") + "' ) as usermultiarea where AreaParentId like '%' + usermultiarea.UserAreaId + '%' and PDistributor.AREAID = AreaParentList.Areaid)";
        if (cmbDistillery.SelectedIndex != 0)
            SQLString = SQLString + " and distilleryid='" + cmbDistillery.SelectedValue.Replace("'", "''") + "'";
        if (cmbItem.SelectedIndex != 0)
            SQLString = SQLString + " and distributoritemlink.itemid='" + cmbItem.SelectedValue.Replace("'", "''") + "'";
        dgItem.DataSource = dist.FillGrid(SQLString);
        dgItem.DataBind();
    }

    /// <summary>
    /// Shows or hides all three pager controls together.
    /// </summary>
    public void navigatorsettings(bool Value)
    {
        this.DataGridNavigator1.Visible = Value;
        this.DataGridNavigator2.Visible = Value;
        this.DataGridNavigator3.Visible = Value;
    }

    private void btSearch_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // A new search always starts at page 0, so a page index left from an earlier, larger
        // result cannot point past the new last page.
        dgItem.CurrentPageIndex = 0;
        BindGrid();
        // The pagers are hidden when the grid shows no rows.
        if (dgItem.Items.Count == 0) { navigatorsettings(false); }
        else { navigatorsettings(true); }
    }

    #region DataGridNavigation

    private void DataGridNavigator1_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        // The navigator passes the target page index as an int in CommandArgument. The grid is
        // rebound with the same drop-down filters.
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
    }

    private void DataGridNavigator2_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
    }
    private void DataGridNavigator3_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        dgItem.CurrentPageIndex = (int)e.CommandArgument;
        BindGrid();
    }
    #endregion

    /// <summary>
    /// Each checked row is deleted by its own command, with no transaction around the loop. Rows
    /// deleted before a failure stay deleted.
    /// </summary>
    private void btnDelete_Click(object sender, System.EventArgs e)
    {
        if (isAccessDenied)
        {
            return;
        }
        String delString = "";
        OdbcConnection conn1 = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"]);
        conn1.Open();
        OdbcCommand cmd = new OdbcCommand();
        OdbcTransaction trans = null;
        cmd.Connection = conn1;
        // Only the rows of the current grid page are in Items, so only checked rows on the visible
        // page are deleted.
        foreach (DataGridItem gridrow in this.dgItem.Items)
        {
            CheckBox chkDelete = (CheckBox)gridrow.FindControl("chkDelete");
            if ((chkDelete != null) && (chkDelete.Checked == true))
            {
                Session["ErrorLocation"] = "Error in DistributorItemLink.aspx.cs :btnDelete_Click()";
                Session["ErrorPosition"] = "Before delete distributoritemlink";
                try
                {
                    // The finally block closes the connection after every row, so it is reopened
                    // here for each later checked row.
                    if (conn1.State != ConnectionState.Open) conn1.Open();
                    // Audit entries are written before and after each delete, using
                    // Session["UserId"] and a timestamp in MM/dd/yyyy HH:mm:ss format.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting DistributorItemLink", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                    delString = "delete distributoritemlink where distributorid=? and distilleryid=? and itemid=?";
                    cmd.CommandText = delString;
                    cmd.Parameters.Clear();
                    // Cells 5, 6 and 7 are taken to hold the distributor, distillery and item ids.
                    // Changing the grid's column order would delete the wrong keys.
                    cmd.Parameters.Add(new OdbcParameter("distributorid", OdbcType.VarChar)).Value = gridrow.Cells[5].Text;
                    cmd.Parameters.Add(new OdbcParameter("distilleryid", OdbcType.VarChar)).Value = gridrow.Cells[6].Text;
                    cmd.Parameters.Add(new OdbcParameter("itemid", OdbcType.VarChar)).Value = gridrow.Cells[7].Text;
                    cmd.ExecuteNonQuery();
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted DistributorItemLink", DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                catch (OdbcException ex)
                {
                    exp.WriteToLog("DistributorItemLink.aspx.cs :btnDelete_Click()", ex.ToString());
                    if (trans != null)
                    {
                        trans.Rollback();
                    }
                    Console.WriteLine(ex.Message.ToString());
                }
                finally
                {
                    if (conn1.State == ConnectionState.Open) conn1.Close();
                }
            }
        }
        // Rebinds the grid from page 0 so that deleted rows disappear and the pagers reflect the
        // new row count.
        btSearch_Click(sender, e);
    }
}
