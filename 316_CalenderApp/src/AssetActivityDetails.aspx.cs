/*
 * Shows a paged grid of AssetActivityDetails rows whose activity is the ActivityMaster entry named
 * 'Firstlogin', each joined to the user's name and to the AssetMaster type found by IMEI, for
 * assets that have a UserId set. On the first request Page_Load runs the query, binds dgReportGrid
 * and stores the DataSet in Session["grdData"]. The three navigator handlers later read that
 * session copy back, set the page index from the button's command argument and rebind. They
 * therefore depend on Page_Load having stored the data, and the navigators are only made visible
 * when that first bind produced items.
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

public partial class AssetActivityDetails : System.Web.UI.Page
{
    #region Declaration
    
        OdbcConnection odbcConn;
        OdbcCommand odbcCmd;
        /// <summary>
        /// Read once per page instance; if the "ConnectionString" key is absent, the indexer yields
        /// null and ToString throws while the page is being constructed.
        /// </summary>
        string strConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"].ToString();
        string strCmmd = string.Empty;
        string strFirstLoginActivityId = string.Empty;
        DataSet ds;
        Export export = new Export();
        GenClass gen = new GenClass();
        /// <summary>
        /// Column count of the cached table, copied into Session["ColNo"] by every navigator
        /// handler.
        /// </summary>
        int Colno;
    #endregion
    
    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection myConnection = new OdbcConnection(strConnectionString);	

       if (!IsPostBack)
        {
            try
            {
                // Navigators are hidden first so they stay hidden when the query throws or returns
                // no rows.
                navigatorSetting(false);
                // The Id of the 'Firstlogin' activity is looked up first and appended to the query
                // text as the ActivityID filter.
                strFirstLoginActivityId = gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Firstlogin'");
                strCmmd = "select AssetActivityDetails.UserId,USERMASTER.Name,[AssetMaster].Type as AssetType,AssetActivityDetails.ImeiNo as IMEINO, AssetActivityDetails.DateTime AS FirstLogin from AssetActivityDetails,AssetMaster,usermaster where AssetActivityDetails.UserId=userMaster.id and AssetActivityDetails.ImeiNO=AssetMaster.imei and [AssetMaster].UserId is not null and AssetActivityDetails.ActivityID=" + strFirstLoginActivityId;
                ds = new DataSet();
                myConnection.Open();
                OdbcDataAdapter myCommand = new OdbcDataAdapter(strCmmd, myConnection);
                // A timeout of 0 makes the command wait without limit for the report query.
                myCommand.SelectCommand.CommandTimeout = 0;
                myCommand.Fill(ds);
                myConnection.Close();

                // With no rows, the grid is not bound, Session["grdData"] is not set and the
                // navigators stay hidden.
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
                    // The whole DataSet is cached so paging rebinds without going back to the
                    // database.
                    Session["grdData"] = ds;
                }
            }
            catch (Exception exc)
            {
                export.WriteToLog("In PageLoad of AssetActivityDetails page", exc.Message);
            }

        }
    }
    #region Function
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    #endregion
   
    #region Navigator_Button
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {


        // CommandArgument must hold an integer page index, e.g. "2" selects the third page; it is
        // set before DataBind so the bind renders that page.
        dgReportGrid.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);

        ds = (DataSet)Session["grdData"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();


    }
    /// <summary>
    /// Same steps as dgLeftNav_Command; only the button raising the command differs.
    /// </summary>
    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {


        dgReportGrid.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);

        ds = (DataSet)Session["grdData"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();


    }
    /// <summary>
    /// Same steps as dgLeftNav_Command; only the button raising the command differs.
    /// </summary>
    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {


        dgReportGrid.CurrentPageIndex = Convert.ToInt32(e.CommandArgument);

        ds = (DataSet)Session["grdData"];
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();


    }
    #endregion
}
