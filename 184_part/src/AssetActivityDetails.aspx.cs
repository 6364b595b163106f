/*
 * On first load, looks up the Id of the ActivityMaster row named 'Firstlogin' and reads every
 * AssetActivityDetails row with that activity, joined to its user and to the asset with the same
 * IMEI. The rows are bound to a paged grid and the DataSet is kept in session under "grdData". The
 * three navigator handlers each take a page index from the command argument and rebind from that
 * cached DataSet without querying again, so paging works only after Page_Load has stored it.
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
using System.Data.Common;


using System.Data.Odbc;
using System.Data.Common;

using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Configuration;
using System.Data.Odbc;
using System.Data;


public partial class AssetActivityDetails : System.Web.UI.Page
{
    private OdbcConnection odbcConn;
    private OdbcCommand odbcCmd;
    private DataSet ds;
    private int Colno;
    private String strConnectionString = ConfigurationSettings.AppSettings["ConnectionString"].ToString();
    private string strCmmd = string.Empty;
    private string strFirstLoginActivityId = string.Empty;
    private Export export = new Export();
    private GenClass gen = new GenClass();

    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection odbcConn = new OdbcConnection(strConnectionString);
        if (!IsPostBack)
        {
            try
            {
                // Navigators start hidden and are shown only when the grid binds at least one
                // item, so an empty result or a failed query leaves them off.
                navigatorSetting(false);
                // The Id is passed as the only ? parameter below; ODBC matches parameters by
                // position, so the "@ActivityId" name plays no part.
                strFirstLoginActivityId = gen.ReturnScaler(strConnectionString, "Select Id from ActivityMaster where Name='Firstlogin'");
                // Only assets whose AssetMaster.UserId is set are kept, and asset and activity
                // rows are matched on IMEI.
                strCmmd = "select AssetActivityDetails.UserId,USERMASTER.Name,[AssetMaster].Type as AssetType,AssetActivityDetails.ImeiNo as IMEINO, AssetActivityDetails.DateTime AS FirstLogin from AssetActivityDetails,AssetMaster,usermaster where AssetActivityDetails.UserId=userMaster.id and AssetActivityDetails.ImeiNO=AssetMaster.imei and [AssetMaster].UserId is not null and AssetActivityDetails.ActivityID=?";
                ds = new DataSet();

                odbcConn.Open();
                OdbcDataAdapter odbcDataAdapter = new OdbcDataAdapter(strCmmd, odbcConn);
                odbcDataAdapter.SelectCommand.Parameters.AddWithValue("@ActivityId", (object)strFirstLoginActivityId ?? DBNull.Value);
                // A timeout of 0 lets the fill run without a time limit.
                odbcDataAdapter.SelectCommand.CommandTimeout = 0;
                odbcDataAdapter.Fill(ds);
                odbcConn.Close();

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
                    
                   
                    // Cached so paging postbacks can rebind the whole table, which the grid needs
                    // to pick a page, without running the join again.
                    Session["grdData"] = ds;
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, and the page renders with whatever state was reached.
                export.WriteToLog("In PageLoad of AssetActivityDetails page", ex.Message);
            }
        }
    }
    private void navigatorSetting(bool bVal)
    {
        dgCenterNav.Visible = bVal;
        dgLeftNav.Visible = bVal;
        dgRightNav.Visible = bVal;
    }
    protected void dgLeftNav_Command(object sender, CommandEventArgs e)
    {
        // The argument must already be a boxed int; unboxing any other type throws
        // InvalidCastException.
        dgReportGrid.CurrentPageIndex = (Int32)e.CommandArgument;
        // Nothing is rebound if the session expired or no rows were loaded, because
        // grdData is then unset.
        ds = (DataSet)Session["grdData"];
        if (ds == null)
            return;
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        // Binding the DataSet shows its first table, the same one Page_Load bound.
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
        return;
    }

    protected void dgCenterNav_Command(object sender, CommandEventArgs e)
    {
        // Same steps as the left navigator, so the three controls differ only in the page index
        // they send.
        dgReportGrid.CurrentPageIndex = (Int32)e.CommandArgument;
        ds = (DataSet)Session["grdData"];
        if (ds == null)
            return;
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;

        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
        return;
    }

    protected void dgRightNav_Command(object sender, CommandEventArgs e)
    {
        // Same steps as the other two navigators.
        dgReportGrid.CurrentPageIndex = (Int32)e.CommandArgument;
        ds = (DataSet)Session["grdData"];
        if (ds == null)
            return;
        Colno = ds.Tables[0].Columns.Count;
        Session["ColNo"] = Colno;
        dgReportGrid.DataSource = ds;
        dgReportGrid.DataBind();
        return;
    }
}
