/*
 * Lists report control records from the ReportControlMaster table through ODBC, filtered by a name
 * prefix, in a paged grid whose page size comes from Session["RowCount"]. Page_Load first checks
 * whether the logged-in user holds rights to this page's URL; if not, it redirects to the menu and
 * sets isAccessDenied, which each event handler tests before doing anything. The Go button runs a
 * fresh search from page 0 and caches the DataSet in Session["ds"]. The three navigator commands
 * rebind that cached set at a new page and store the page index, page count and a row product in
 * session. The selected-record button reruns the search and uses those stored values to choose
 * which page to show after the row count may have changed.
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

namespace seldaVel
{
    public partial class ReportControlMasterForm : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
    {
        #region "Variable/Objects Declaration"
        /// <summary>
        /// Query text for btnGo_Click only; GetWhereClause and btnSelectedRecord_Click declare
        /// their own local of the same name.
        /// </summary>
        string strQuery = "";
        CustomerClass cmCust = new CustomerClass();        
        Export exp = new Export();
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Oldds and PageCount are scratch values the navigator handlers read back from session to
        /// compute Session["Pages"].
        /// </summary>
        int Oldds;
        int PageCount;
        /// <summary>
        /// These three are used only inside Page_Load for the access-rights lookup.
        /// </summary>
        OdbcConnection conUrl;
        OdbcCommand cm;
        OdbcCommand cmdUrl;
        #endregion

        /// <summary>
        /// Runs at the ucId control's Init stage, before Page_Load.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {

            ucId.Redirect();
        }
        /// <summary>
        /// Starts false on each request and is set in Page_Load; Page_Load runs before postback
        /// event handlers, so each handler can return early when the check failed.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {

            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath with every "/" removed, so "/ReportControlMasterForm.aspx" becomes
                // "ReportControlMasterForm.aspx", is the key matched against CONTROLMASTER.Url.
                string Url = HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }
                // Returns a row only when the user in Session["LoginId"] has a CONTROLACCESSRIGHTS
                // entry for the first CONTROLMASTER id with this Url. ODBC parameters are
                // positional, so the order of the Add calls must match the order of the "?" marks.
                String strSql = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ?" + " and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(strSql, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
                // Access is granted when the user holds a right or when the page is not registered
                // in CONTROLMASTER at all; it is denied only for a registered page with no right
                // for this user.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("ReportControlMasterForm.aspx.cs :Page Load ", "user have access rights");
                }
                else
                {
                    exp.WriteToLog("ReportControlMasterForm.aspx.cs :Page Load ", "user doesnt have access rights");

                    // With false the response is not ended at once. CompleteRequest then skips the
                    // later pipeline stages, and the return below skips the rest of Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                conUrl.Close();
                
            }
            catch (Exception ex)
            {
                // Any failure during the check sends the user to the login page chosen by the
                // IsOktaLogin setting.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                   exp.WriteToLog("ReportControlMasterForm.aspx.cs :Page Load ", ex.ToString());
            }                        
            // Disabling the button on click blocks a double submit; a disabled button no longer
            // submits itself, so the postback reference raises the click postback explicitly.
            btnGo.Attributes.Add("onclick", "this.disabled=true;" + ClientScript.GetPostBackEventReference(btnGo, "").ToString());
            if (!Page.IsPostBack)
            {
                navigatorSetting(false);
                
                // Convert.ToInt32 of a missing session value gives 0, which turns paging off so
                // every row shows on one page.
                int records = Convert.ToInt32(Session["RowCount"]);
                if (records > 0)
                {
                    dgRptControl.AllowPaging = true;
                    dgRptControl.PageSize = records;
                }
                else
                {
                    dgRptControl.AllowPaging = false;
                }
                
            }
            
        }
        protected void btnGo_Click(object sender, EventArgs e)
        {
           if (isAccessDenied)
           {
               return;
           }
           OdbcCommand cmd;
           OdbcConnection conn = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"]);
           DataSet ds = new DataSet();
            // Prefix search: text "Rep" becomes the parameter "Rep%", matching names that start
            // with Rep.
            if (txtName.Text != "")
                {
                     strQuery = "select * from ReportControlMaster where ControlName Like ? order by controlname";
                    cmd = new OdbcCommand(strQuery, conn);
                    cmd.Parameters.Add(new OdbcParameter("ControlName", OdbcType.VarChar)).Value = txtName.Text + "%";

                }
            else
                {
                     strQuery = "select * from reportcontrolmaster order by controlname";
                    cmd = new OdbcCommand(strQuery, conn);
                }

            // A new result set starts at the first page, since the old index may lie past the new
            // page count.
            dgRptControl.CurrentPageIndex = 0;

            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
            // A timeout of 0 makes the fill wait without limit.
            da.SelectCommand.CommandTimeout = 0;

            
            da.Fill(ds);
            dgRptControl.DataSource = ds;
            dgRptControl.DataBind();
            

            if (dgRptControl.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);

            // Cached so the navigator handlers can page without querying again.
            Session["ds"] = ds;
            

           
        }        
      
         /// <summary>
         /// Shows or hides all three navigator controls together, so they appear only when the grid
         /// has rows.
         /// </summary>
         private void navigatorSetting(bool bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }

        /// <summary>
        /// Session["ds"] must already hold a DataSet from a search; the grid is rebound because a
        /// DataGrid does not keep its data source across postbacks.
        /// </summary>
        private void BindGrid()
        {
            dgRptControl.DataSource = (DataSet)Session["ds"];
            dgRptControl.DataBind();
        }
 
        
     
        protected void dgCenterNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            exp.WriteToLog("ReportControlMasterForm.aspx.cs :dgCenterNav_Command ", "dgCenterNav_Command");
            // CommandArgument must be a boxed int, or the cast throws.
            dgRptControl.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["CustMasterPgIndex"] = dgRptControl.CurrentPageIndex;
            Session["CustMasterPgCount"] = dgRptControl.PageCount;
            Session["OldDataSet"] = dgRptControl.Items.Count;
            PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            // Pages is page count times rows on the current page, e.g. 3 pages showing 10 rows
            // gives 30; HandleLastPageIndex compares the new row count with it.
            Session["Pages"] = (PageCount * Oldds);


        }

        /// <summary>
        /// Same steps as dgCenterNav_Command.
        /// </summary>
        protected void dgLeftNav_Command(Object sender, CommandEventArgs e)
        {
             if (isAccessDenied)
             {
                 return;
             }

             exp.WriteToLog("ReportControlMasterForm.aspx.cs :dgLeftNav_Command ", "dgLeftNav_Command");
            dgRptControl.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["CustMasterPgIndex"] = dgRptControl.CurrentPageIndex;
            Session["CustMasterPgCount"] = dgRptControl.PageCount;
            Session["OldDataSet"] = dgRptControl.Items.Count;
            PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount * Oldds);

        }

        /// <summary>
        /// Same steps as dgCenterNav_Command.
        /// </summary>
        protected void dgRightNav_Command(Object sender, CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            exp.WriteToLog("ReportControlMasterForm.aspx.cs :dgRightNav_Command ", "dgRightNav_Command");
            dgRptControl.CurrentPageIndex = (int)e.CommandArgument;
            BindGrid();
            Session["CustMasterPgIndex"] = dgRptControl.CurrentPageIndex;
            Session["CustMasterPgCount"] = dgRptControl.PageCount;
            Session["OldDataSet"] = dgRptControl.Items.Count;
            PageCount = Convert.ToInt32(Session["CustMasterPgCount"]);
            Oldds = Convert.ToInt32(Session["OldDataSet"]);
            Session["Pages"] = (PageCount * Oldds);

        }



        /// <summary>
        /// Returns the whole select statement, not a where clause alone; single quotes are doubled,
        /// so O'Neil becomes 'O''Neil%' inside the literal.
        /// </summary>
        private string GetWhereClause()
        {

            String strQuery = "";
            if (txtName.Text != "")
            {
                strQuery = "select * from ReportControlMaster where ControlName Like '" + txtName.Text.Replace("'", "''") + "%' order by controlname";
            }
            else
            {
                strQuery = "select * from reportcontrolmaster order by controlname";
            }


            return strQuery;
        }

        protected void btnSelectedRecord_Click(object sender, System.EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            // Reruns the current filter so the grid reflects rows added or removed since the last
            // bind.
            string strQuery = GetWhereClause();

            DataSet dsrecord = cmCust.Search(ConfigurationManager.AppSettings["ConnectionString"], strQuery);
            dgRptControl.DataSource = dsrecord;
            Session["SessiondsSELECT"] = dsrecord.Tables[0].Rows.Count;

            int dataset = Convert.ToInt32(Session["SessiondsSELECT"]);
            int currentpageindex = Convert.ToInt32(Session["CustMasterPgIndex"]);
            int pagesize = Convert.ToInt32(Session["RowCount"]);
            // Turned into the index of the last page: a page count of 3 gives 2.
            int totalpagecount = Convert.ToInt32(Session["CustMasterPgCount"]) - 1;
            int multiplication = Convert.ToInt32(Session["Pages"]);

            SetPageIndex(dataset, pagesize, currentpageindex, totalpagecount, multiplication);
            dgRptControl.DataBind();

            if (dgRptControl.Items.Count != 0)
                navigatorSetting(true);
            else
                navigatorSetting(false);

            // The query runs a second time here to refresh the cache the navigator handlers rebind
            // from.
            Session["ds"] = cmCust.Search(ConfigurationManager.AppSettings["ConnectionString"], strQuery);

        }

        /// <summary>
        /// Picks the page index for a reloaded result set and saves it back to
        /// Session["CustMasterPgIndex"].
        /// </summary>
        private void SetPageIndex(int dataset, int pageSize, int currentPageIndex, int totalPageCount, int multiplication)
        {
            // Fewer rows than one page all fit on page 0. With pageSize 0 this is never true and
            // the later branches decide.
            if (dataset < pageSize)
            {
                dgRptControl.CurrentPageIndex = 0;
            }
            else if ((currentPageIndex) < totalPageCount)
            {



                // Not yet on the last page, so the same page index still exists and is kept.
                dgRptControl.CurrentPageIndex = currentPageIndex;

            }
            else
            {
                // On the last page, the new row count may have left it empty.
                HandleLastPageIndex(dataset, pageSize, currentPageIndex, multiplication);

            }

            Session["CustMasterPgIndex"] = dgRptControl.CurrentPageIndex;
        }


        private void HandleLastPageIndex(int dataset, int pageSize, int currentPageIndex, int multiplication)
        {

            // Guards the modulo against a page size of 0.
            int rem = (pageSize == 0) ? 0 : dataset % pageSize;

            if (rem == 0)
            {


                // Example with pageSize 10 and Pages 30 from a full last page at index 2: 30 rows
                // keeps index 2; 20 rows differs from 30, so the index steps back to 1 because
                // page 2 would be empty. Index 0 never steps back.
                dgRptControl.CurrentPageIndex = dataset == multiplication || (currentPageIndex - 1) < 0 ? currentPageIndex : currentPageIndex - 1;

            }
            else
            {
                // A partly filled last page still has rows: 25 rows at index 2 leaves 5 on it.
                dgRptControl.CurrentPageIndex = currentPageIndex;



            }
        }
    }
}
