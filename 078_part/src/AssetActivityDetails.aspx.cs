/*
 * On the first request, this page looks up the id of the activity named 'Firstlogin' and loads
 * every asset activity row for that id. Each row is joined to its user and to an asset that has a
 * user set. The rows are bound to the grid, and the DataSet is kept in session under "grdData".
 * Later requests never query again. Each of the three navigator handlers takes a page index from
 * its command argument and rebinds the grid from that session copy, so paging only works after a
 * first load has stored it.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Smile.net;

public class AssetActivityDetails : System.Web.UI.Page
{
    protected DataGrid dgReportGrid;
    protected HtmlGenericControl DIV1;
    protected DataGridNavigator dgLeftNav;
    protected DataGridNavigator dgCenterNav;
    protected DataGridNavigator dgRightNav;
    protected HtmlForm form1;

    private OdbcConnection odbcConn;
    private OdbcCommand odbcCmd;
    private DataSet ds;
    private int Colno;

    string strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    string strCmmd = string.Empty;
    string strFirstLoginActivityId = String.Empty;
    Export export = new Export();
    GenClass gen = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection Conn = new OdbcConnection(strConnectionString);
        if (!IsPostBack)
        {
            try
            {
                // The navigators are hidden first, so they stay hidden when the query returns no
                // rows or throws. Only a successful bind turns them on.
                navigatorSetting(false);
                // The returned id text is appended to the query below as the ActivityID filter.
                strFirstLoginActivityId = gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Firstlogin'");

                strCmmd = "select AssetActivityDetails.UserId,USERMASTER.Name,[AssetMaster].Type as AssetType,AssetActivityDetails.ImeiNo as IMEINO, AssetActivityDetails.DateTime AS FirstLogin from AssetActivityDetails,AssetMaster,usermaster where AssetActivityDetails.UserId=userMaster.id and AssetActivityDetails.ImeiNO=AssetMaster.imei and [AssetMaster].UserId is not null and AssetActivityDetails.ActivityID=" + strFirstLoginActivityId;
               
                ds = new DataSet();
                Conn.Open();
                OdbcDataAdapter adp1 = new OdbcDataAdapter(strCmmd, Conn);
                // A timeout of 0 makes the query wait with no limit.
                adp1.SelectCommand.CommandTimeout = 0;
                adp1.Fill(ds);
                Conn.Close();
                // With no rows, the grid is not bound and nothing is stored in session. Since the
                // navigators stay hidden, their handlers cannot fire without data.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    dgReportGrid.DataSource = ds.Tables[0];
                    dgReportGrid.DataBind();
                    if (dgReportGrid.Items.Count != 0)
                    {
                        navigatorSetting(true);
                    }
                    else
                    {
                        navigatorSetting(false);
                    }
                    // The navigator handlers rebind from this session copy instead of reading the
                    // database again.
                    Session["grdData"] = ds;
                }
            }
            catch (Exception ex)
            {
                export.WriteToLog("In PageLoad of AssetActivityDetails page", ex.Message);
            }            
        }
    }
    /// <summary>
    /// All three navigators are switched together, so they are always either all visible or all
    /// hidden.
    /// </summary>
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }

    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // A DataGrid shows a new page only after it is rebound, so the index is set before the
        // DataBind below. The argument must be an int.
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["grdData"];
        // The first table's column count is kept in session under "ColNo".
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        // A DataSet is bound here, not the table used on first load. With no DataMember set, the
        // grid uses the first table, so the same rows are shown.
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["grdData"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        dgReportGrid.CurrentPageIndex = (int)e.CommandArgument;
        ds = (DataSet)Session["grdData"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
    }
}
