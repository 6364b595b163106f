/*
 * Shows the comment history of one tracker entry in a grid, after checking that the logged-in user
 * may open this page. Page_Load first checks the request path against CONTROLMASTER and
 * CONTROLACCESSRIGHTS, sending refused users to Menu.aspx and failed checks to a login page. On
 * first load it reads the entry id from the query string and the tracker id from session, queries
 * that tracker's detail table and binds the rows, or shows a red message through ErrorMsg. The
 * cancel button sends a script that closes the browser window.
 */
using System;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

namespace pridaTia
{
    public partial class Comments : System.Web.UI.Page
    {
        GenClass objGen = new GenClass();
        Export exp = new Export();
        string query = string.Empty;
        protected string UserId = string.Empty;
        int TrackerIdId;
        int TrackerId;
        DataSet ds = new DataSet();

        protected OdbcConnection con;
        OdbcCommand cm;
        OdbcConnection conUrl;
        OdbcCommand cmdUrl;
        /// <summary>
        /// Convert.ToBoolean turns a missing setting (null) into false, which selects the
        /// DynamicLogin.html branch below.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        /// <summary>
        /// Set only on the access-denied path.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath excludes the query string; removing every slash turns "/Comments.aspx"
                // into "Comments.aspx", the value compared with CONTROLMASTER.Url.
                String AppRelativePath = HttpContext.Current.Request.FilePath;

                if (conUrl.State == System.Data.ConnectionState.Closed)
                {
                    conUrl.Open();
                }

                // Returns a row only when the session's LoginId has a rights record for the first
                // control whose Url matches this page.
                query = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId" +
                    " and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(query, conUrl);
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = AppRelativePath.Replace("/", "");

                // Tells whether this page is registered in CONTROLMASTER at all.
                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = AppRelativePath.Replace("/", "");

                // The user is let in when they hold rights or when the page is not registered;
                // only a registered page with no rights row for this user is refused. The second
                // query runs only when the first returns null.
                if (cm.ExecuteScalar() != null || cmdUrl.ExecuteScalar() == null)
                {
                    exp.WriteToLog("Comments.aspx.cs :Page Load ", "User have access rights");
                }
                else
                {
                    // Passing false keeps the thread alive and CompleteRequest skips the remaining
                    // pipeline events, so the return below skips the rest of Page_Load.
                    Response.Redirect("Menu.aspx", false);
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    exp.WriteToLog("Comments.aspx.cs :Page Load ", "User do not have access rights");
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }

                conUrl.Close();
                exp.WriteToLog("Comments.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // An exception during the check, such as a failed connection or query, sends the
                // user to a login page chosen by IsOktaLogin.
                if (IsOktaLogin == true)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("Comments.aspx.cs :Page Load ", ex.ToString());
            }

            try
            {
                Session["ErrorLocation"] = "Comments.aspx.cs, Page_Load Event";
                Session["ErrorPosition"] = "Before getting UserId from Session";
                UserId = (string)Session["UserId"];

                if (!IsPostBack)
                {
                    // Both values are required; if either is missing nothing is queried.
                    // Convert.ToInt32 throws on non-numeric text, and the catch below shows that
                    // message.
                    if (!string.IsNullOrEmpty(Request.QueryString["TrackerIdId"]) && Session["TrackerId"] != null)
                    {
                        TrackerIdId = Convert.ToInt32(Request.QueryString["TrackerIdId"]);
                        TrackerId = Convert.ToInt32(Convert.ToString(Session["TrackerId"]));

                        // The tracker id picks the table: with TrackerId 5 and TrackerIdId 12 this
                        // reads dbo.trackerDetails_5 where trackerid=5 and trackerid_id=12, newest
                        // first. Each row becomes one string of the form "[date time  name]
                        // comment".
                        query = string.Format(@"select concat('[',format(t.entrydatetime, 'dd-MMM-yyyy hh:mm:ss'),'  ',u.Name,']  ',t.comments) as Comments from dbo.trackerDetails_{0} t inner join dbo.USERMASTER u on t.UserId=u.Id where trackerid={1} and trackerid_id={2} order by entrydatetime desc",
                                                TrackerId, TrackerId, TrackerIdId);

                        Session["ErrorPosition"] = "Before getting data is ds";
                        ds = objGen.ExecuteSQL(ConfigurationManager.AppSettings["ConnectionString"], query);
                        Session["ErrorPosition"] = "After getting data is ds";

                        // A null result, no tables or zero rows all lead to the "no data" message
                        // instead of binding.
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                        {
                            grdComments.DataSource = ds.Tables[0];
                            grdComments.DataBind();
                        }
                        else
                        {
                            ErrorMsg("Sorry no data found.!");
                        }
                    }
                    else
                    {
                        ErrorMsg("Sorry invalid data.!");
                    }
                }
            }

            catch (Exception ex)
            {
                // Shows the short message on the page and logs the full exception.
                ErrorMsg(ex.Message.ToString());
                exp.WriteToLog("Comments.aspx.cs:Page_Load()", ex.ToString());
            }
        }

        /// <summary>
        /// Hooks Page_Load to the Load event before the base initialisation runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Null or empty text leaves the label unchanged, so an earlier message stays visible.
        /// </summary>
        protected void ErrorMsg(string value)
        {
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    lblMsg.Text = value;
                    lblMsg.ForeColor = System.Drawing.Color.Red;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("Comments.aspx.cs:ErrorMsg()", ex.ToString());
            }
        }

        protected void closeCurrentPage()
        {
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }

        /// <summary>
        /// Cancel only closes the window; nothing is saved.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            closeCurrentPage();
        }
    }
}
