/*
 * A web page that lists price lists whose description contains a typed name, pages through the
 * results and exports them as an Excel download. Page_Load first checks whether the logged-in user
 * holds an access right for this page's URL. If the page is registered but the user has no right,
 * it redirects to the menu and sets a flag that every event handler checks before doing anything.
 * Search stores its DataSet in Session["PriceList"]. The three navigator handlers and Export read
 * that cached set back, so a search must have run in the session before paging or exporting.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlTypes;
using System.Globalization;
using System.Data.Odbc;

namespace pridaTia
{
    public class PriceListMaster : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlHead Head1;
        protected UserControl_RedirectToLogin ucId;
        protected Label lblLicenceType;
        protected TextBox txtName;
        protected Button btSearch;
        protected Button btReset;
        protected Button Export;
        protected DataGrid dgPriceList;
        protected Smile.net.DataGridNavigator dgLeftNav;
        protected Smile.net.DataGridNavigator dgCenterNav;
        protected Smile.net.DataGridNavigator dgRightNav;
        protected HtmlForm form1;

        Export exp = new Export();
        /// <summary>
        /// A missing setting converts to false. A value other than true or false throws when the
        /// page object is constructed.
        /// </summary>
        bool _IsOktaLogin = Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["IsOktaLogin"]);
        protected DefaultProfile Profile
        {
            get { return (DefaultProfile)Context.Profile; }
        }
        protected ASP.global_asax ApplicationInstance
        {
            get
            {
                return (ASP.global_asax)this.Context.ApplicationInstance;
            }
        }

        /// <summary>
        /// Runs at control Init, before Page_Load, and hands the login check to the user control.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {            
            ucId.Redirect();
        }

        #region "Page Level Variables"

        private int Colno;
        private GenClass genObj = new GenClass();
        private string query = string.Empty;
        private DataSet ds = new DataSet();
        private DataSet dsResult = new DataSet();

        OdbcConnection conUrl;
        OdbcCommand cmdUrl, cm;

        #endregion

        /// <summary>
        /// Set only by Page_Load. Postback event handlers run after Page_Load, so each one tests
        /// this flag and returns early.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                conUrl = new System.Data.Odbc.OdbcConnection(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"]);

                // Slashes are stripped before matching Url, so "/PriceListMaster.aspx" becomes
                // "PriceListMaster.aspx". A path under a folder such as
                // "/app/PriceListMaster.aspx" becomes "appPriceListMaster.aspx".
                string Url = System.Web.HttpContext.Current.Request.FilePath;

                if (conUrl.State.ToString() == "Closed")
                {
                    conUrl.Open();
                }
                // Returns a row only when the user has a rights row for the first CONTROLMASTER
                // entry with this Url.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and "
                    + "UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = Url.Replace("/", "");
                
                // Access is denied only when the page is registered in CONTROLMASTER and the user
                // lacks a right; a page with no CONTROLMASTER entry passes. Redirect(..., false)
                // plus CompleteRequest does not stop the page's later event handlers, which is why
                // isAccessDenied is set.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }
                
                conUrl.Close();               

                exp.WriteToLog("ItemSequence.aspx.cs :Page Load ", "");
            }
            catch (System.Exception ex)
            {
                // Any failure in the check, such as no LoginId in the session or a connection
                // error, sends the user to the login page chosen by the IsOktaLogin setting.
                if (_IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("ItemSequence.aspx.cs :Page Load ", ex.ToString());
            }
            // On first load the navigators stay hidden until a search returns rows.
            if (!(IsPostBack))
            {
                navigatorSetting(false);

            }
        }

        #region "User Defined Methods"

        private void navigatorSetting(bool bVal)
        {
            dgCenterNav.Visible = bVal;
            dgLeftNav.Visible = bVal;
            dgRightNav.Visible = bVal;
        }

        protected void dgLeftNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // CommandArgument must hold a boxed int page index. The grid rebinds from the cached
            // search result, so a missing Session["PriceList"] throws here. The same pattern
            // repeats in the other two navigator handlers.
            dgPriceList.CurrentPageIndex = (int)e.CommandArgument;
            ds = (DataSet)Session["PriceList"];
            Colno = ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgPriceList.DataSource = ds;
            dgPriceList.DataBind();
        }

        protected void dgCenterNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgPriceList.CurrentPageIndex = (int)e.CommandArgument;
            ds = (DataSet)Session["PriceList"];
            Colno = ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgPriceList.DataSource = ds;
            dgPriceList.DataBind();
            exp.WriteToLog("dgCenterNav_Command", "dgCenterNav_Command");
        }

        protected void dgRightNav_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            dgPriceList.CurrentPageIndex = (int)e.CommandArgument;
            ds = (DataSet)Session["PriceList"];
            Colno = ds.Tables[0].Columns.Count;
            Session["ColNo"] = Colno;
            dgPriceList.DataSource = ds;
            dgPriceList.DataBind();
            exp.WriteToLog("dgCenterNav_Command1", "dgCenterNav_Command1");
        }

        #endregion

        #region "ButtonClick Event"

        protected void btSearch_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
           
            // Returns to page 0 because the new result may have fewer pages than the old one. The
            // navigators are shown when the first page has items, but nothing here hides them
            // again.
            dgPriceList.CurrentPageIndex = 0;
            dgPriceList.DataSource = Search();
            dgPriceList.DataBind();
            if (dgPriceList.Items.Count > 0)
            {
                navigatorSetting(true);
            }
           
            // Export is enabled after any search, even one that returned zero rows.
            Export.Enabled = true;
        }

        protected void btReset_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // Clears the textbox and the grid only. Session["PriceList"] and navigator visibility
            // are left as they were, so Export still sends the last search result.
            txtName.Text = string.Empty;           
            dgPriceList.DataSource = null;
            dgPriceList.DataBind();
        }

        #endregion

        #region "Data Access"

        private DataSet Search()
        {
            // An empty or all-space name lists every row. For "O'Neil" the filter becomes like
            // '%O''Neil%', because quotes are doubled to keep the value inside the SQL literal.
            query = "select id,PriceListDescription as Name from pricelistmaster";
            if ((txtName.Text.Trim() != string.Empty) )
            {
                query = query + " where PriceListDescription like '%" + txtName.Text.Trim().Replace("'", "''") + "%'";
            }
            dsResult = genObj.FillCombo(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"], "", query);
            // Cached so paging and export can reuse the full result without querying again.
            Session["PriceList"] = dsResult;
            return dsResult;
        }
        #endregion
       
        protected void Export_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }

            string FileName = string.Empty;
            // These session entries are set before the export starts.
            Session["ErrorLocation"] = "Error in PriceListgMaster.aspx.cs :Export_Click()";
            Session["ErrorPosition"] = "Before Export_Click()";
            try
            {
                //To Export all pages                
                FileName = ((string)Session["UserName"]) + "_PriceListMaster_" + DateTime.Now.ToString("yyyyMMMddHHmmss", CultureInfo.InvariantCulture) + ".xls";
                // The file name joins the session user name, "_PriceListMaster_" and a
                // yyyyMMMddHHmmss timestamp. The invariant culture gives an English month
                // abbreviation. The header uses the untrimmed textbox text, for example "Name Like
                // abc".
                string strHeader = string.Empty;
                strHeader = strHeader + "Name" + " Like " + txtName.Text ;

                // Clearing first removes the buffered page output. The attachment header and Excel
                // content type then make the browser save the written text as an .xls file.
                Response.Clear();
                Response.AddHeader("content-disposition", "attachment;filename=" + FileName);
                Response.Charset = "";
                Response.ContentType = "application/ms-excel";
                // Exports every row of the cached search result, not only the grid's current page.
                string StrExpMessage = exp.Export_Master_Excel((string)Session["CompName"], "Price List Master",
                                "", "", strHeader, (DataSet)Session["PriceList"], true, true);

                Response.Write(StrExpMessage);
                // Ends the response so the page's normal HTML is not appended after the exported
                // content.
                Response.End();
            }
            catch (System.Exception Ex)
            {
                exp.WriteToLog("PriceListMaster.aspx.cs:In Export_Click ", Ex.ToString());
            }
        }

    }
}
