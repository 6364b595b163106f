/*
 * Code-behind for a popup page that links customer outlets to a route in RouteOutletMaster.
 * Page_Load first checks whether the session user has a right to this page's URL and redirects to
 * Menu.aspx if not. On the first request it then reads the user's role XML into lbNodes, uses
 * those entries to set the Update and Delete buttons, and fills the route and executive dropdowns.
 * Picking an executive fills gvEmp with outlets that are not yet on a route. Update and Delete
 * then write the checked rows for the selected route; on success the page clicks btnSelectedRecord
 * in the opener window and closes itself.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Odbc;
using System.Net.NetworkInformation;
using System.Configuration;
using System.Web.Security;
using System.Xml;
using System.IO.Ports;

namespace pridaTia
{
    public class RouteOutletDetails : System.Web.UI.Page
    {
        protected HtmlHead HEAD1;
        protected UserControl_RedirectToLogin ucId;
        protected ScriptManager Scriptmanager3;
        protected Label lblMode;
        protected Label lblRoute;
        protected DropDownList ddlRoute;
        protected Label lblExecutive;
        protected DropDownList ddlExecutive;
        protected GridView gvEmp;
        protected Label errLabel;
        protected Button btnUpdate;
        protected Button btnDelete;
        protected Button btnCancel;
        /// <summary>
        /// Holds the text values of the role XML in document order; entries such as "RouteOutlet -
        /// Update" decide which buttons are enabled.
        /// </summary>
        protected ListBox lbNodes;
        protected HtmlForm Form1;

        /// <summary>
        /// Opened in Page_Load and closed in its finally block; each query shown here opens its own
        /// connection instead.
        /// </summary>
        private OdbcConnection con;
        /// <summary>
        /// Finds whether the current page URL is registered in CONTROLMASTER, which decides whether
        /// the rights check applies at all.
        /// </summary>
        private OdbcCommand cmdUrl;
        /// <summary>
        /// Set when Page_Load redirects for lack of rights. Redirect(url, false) does not stop page
        /// processing, so the click and selection handlers still run on that postback and must test
        /// this flag and return.
        /// </summary>
        private bool isAccessDenied;
        private OdbcConnection conUrl;

        private GenClass objGen = new GenClass();
        Export exp = new Export();

        /// <summary>
        /// Route Id from the "id" query string; it is parsed as an int for the route lookup.
        /// </summary>
        private string RouteOutletID = string.Empty;
        /// <summary>
        /// Shared by all handlers and overwritten before each command, so it carries no state
        /// between them.
        /// </summary>
        private string query = string.Empty;
        private string strConn = string.Empty;
        /// <summary>
        /// RouteId and OutletId are reset for every checked grid row in the update and delete
        /// loops.
        /// </summary>
        private string RouteId = string.Empty;
        private string OutletId = string.Empty;
        OdbcCommand cm = new OdbcCommand();
        /// <summary>
        /// Convert.ToBoolean returns false for a missing key, so the plain login page is the
        /// default in the error path.
        /// </summary>
        bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);

        /// <summary>
        /// Runs during the user control's Init, which comes before Page_Load in the page lifecycle.
        /// </summary>
        protected void ucId_Init(object sender, EventArgs e)
        {
            ucId.Redirect();
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                conUrl = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                // FilePath has every slash removed before the lookup, so
                // "/RouteOutletDetails.aspx" is matched as "RouteOutletDetails.aspx".
                // CONTROLMASTER.Url must be stored in that slash-free form.
                var url = System.Web.HttpContext.Current.Request.FilePath;
                if (conUrl.State == System.Data.ConnectionState.Closed)
                    conUrl.Open();
                // Returns a row only when the user holds an access right on the first
                // CONTROLMASTER entry with this Url.
                String cs = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";
                cm = new OdbcCommand(cs, conUrl);
                // ODBC parameters are positional, so they must be added in the same order as the ?
                // placeholders: UserId, then Url.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

                cmdUrl = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", conUrl);
                cmdUrl.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = url.Replace("/", "");

                // ExecuteScalar gives null when there are no rows. Access is denied only when the
                // page is registered but the user has no right on it; a URL that is not in
                // CONTROLMASTER is let through.
                if (cm.ExecuteScalar() == null && cmdUrl.ExecuteScalar() != null)
                {
                    // Passing false avoids a thread abort. CompleteRequest skips the remaining
                    // pipeline events, and the return skips the data loading below.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    conUrl.Close();
                    return;
                }

                conUrl.Close();

                exp.WriteToLog("RouteOutletDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ee)
            {
                // Any failure during the rights check, such as a database error or an empty
                // session, sends the user to the login page chosen by IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("RouteOutletDetails.aspx.cs :Page Load ", ee.ToString());
            }
            try
            {
                // Second phase. Its errors are caught at the bottom of the method and shown in
                // errLabel, not redirected.
                strConn = ConfigurationManager.AppSettings["connectionstring"];
                con = new OdbcConnection(strConn);
                con.Open();
                errLabel.Text = "";

                // Setup runs only on the first request; on postbacks the dropdowns and buttons
                // keep their state from view state.
                if (!Page.IsPostBack)
                {
                    System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(System.Web.HttpContext.Current.Server.MapPath(@"treeimgs\" + Session["LoginId"] + "RoleAccess.XML"));
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    // With no resolver, the reader does not fetch external resources that the XML
                    // refers to.
                    reader.XmlResolver = null;
                    System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                    xmldoc.Load(reader);                                          // Loads the XML document.
                    reader.Close();
                    System.Xml.XmlNode mysitemap = xmldoc.DocumentElement;
                    // Flattens all text in the document into lbNodes, starting from the root
                    // element.
                    AddWithChildren(mysitemap, 1);

                    //  Check whether the QueryString is empty or not.
                    //
                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                    {
                        // Edit mode. "RouteOutlet - Add" hides btnUpdate, "Update" shows and
                        // enables it, and "Delete" enables btnDelete. Items are read in list
                        // order, so the later entry wins: with Add followed by Update, the button
                        // ends up visible.
                        foreach (ListItem myli in lbNodes.Items)
                        {
                            switch (myli.ToString())
                            {
                                case "RouteOutlet - Add":
                                    btnUpdate.Visible = false;

                                    break;
                                case "RouteOutlet - Update":
                                    btnUpdate.Visible = true;
                                    btnUpdate.Enabled = true;

                                    break;
                                case "RouteOutlet - Delete":
                                    btnDelete.Enabled = true;
                                    break;
                            }
                        }
                    }
                    else
                    {


                        // Add mode. Either the Add or the Update right enables btnUpdate; the
                        // Delete right enables btnDelete, but the button is hidden further down in
                        // this mode.
                        foreach (ListItem myli in lbNodes.Items)
                        {
                            switch (myli.ToString())
                            {
                                case "RouteOutlet - Add":
                                    btnUpdate.Enabled = true;

                                    break;
                                case "RouteOutlet - Update":
                                    btnUpdate.Enabled = true;

                                    break;
                                case "RouteOutlet - Delete":
                                    btnDelete.Enabled = true;
                                    break;
                            }
                        }
                    }


                    {
                        {

                            {

                                {
                                    // With an id, the route dropdown is limited to that one route,
                                    // so the user can only edit outlets on it.
                                    if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                                    {
                                        RouteOutletID = Request.QueryString["id"];
                                        // Session key naming the step being run when the query
                                        // started.
                                        Session["ErrorPosition"] = "Before SELECT Query";
                                        DataSet ds = new DataSet();

                                        try
                                        {
                                            query = "select Id, Name from RouteMaster where Id = ? order by Name";
                                            OdbcConnection cn = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"]);
                                            cn.Open();
                                            OdbcCommand cmd = new OdbcCommand(query, cn);
                                            // A non-numeric id makes int.Parse throw. The catch
                                            // below logs it and leaves ds without rows, so the
                                            // route dropdown gets no choices.
                                            cmd.Parameters.AddWithValue("?", int.Parse(RouteOutletID));
                                            // A timeout of zero lets the command wait without a
                                            // time limit.
                                            cmd.CommandTimeout = 0;
                                            OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                                            da.Fill(ds);
                                            cn.Close();
                                        }
                                        catch (Exception ex)
                                        {
                                            exp.WriteToLog("RouteOutletDetails.aspx.cs :page_laod", ex.Message);
                                        }
                                        ddlRoute.DataSource = ds;
                                        ddlRoute.DataTextField = "Name";
                                        ddlRoute.DataValueField = "Id";
                                        ddlRoute.DataBind();

                                        // Label caption comes from objGen.getLabelName rather than
                                        // being fixed in the markup.
                                        lblExecutive.Text = objGen.getLabelName("SALESMAN");
                                        DataSet ds1 = new DataSet();
                                        try
                                        {
                                            // Lists users of Type '2' whose id is among the
                                            // usercode values that fnGetUserChildren returns for
                                            // the logged-in user.
                                            query = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren(?))  order by Name";
                                            OdbcConnection cn1 = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"]);
                                            cn1.Open();
                                            OdbcCommand cmd1 = new OdbcCommand(query, cn1);
                                            cmd1.CommandTimeout = 0;
                                            cmd1.Parameters.AddWithValue("?", (string)Session["LoginId"]);
                                            OdbcDataAdapter da1 = new OdbcDataAdapter(cmd1);
                                            da1.Fill(ds1);
                                            cn1.Close();
                                        }
                                        catch (Exception ex)
                                        {
                                            exp.WriteToLog("RouteOutletDetails.aspx.cs :page_laod", ex.Message);
                                        }
                                        // Bound even when the query failed, in which case the
                                        // dropdown has no items and no outlets can be loaded.
                                        ddlExecutive.DataSource = ds1;
                                        ddlExecutive.DataTextField = "Name";
                                        ddlExecutive.DataValueField = "Id";
                                        ddlExecutive.DataBind();
                                    }
                                    else
                                    {
                                        // Add mode: the button caption becomes "Add", Delete is
                                        // hidden, and every route is offered.
                                        btnUpdate.Text = "Add";
                                        btnDelete.Visible = false;
                                        query = "";
                                        query = "select Id, Name from RouteMaster order by Name";

                                        // Routes are loaded through objGen.FillCombo instead of an
                                        // inline adapter, using the same ordering by Name.
                                        ddlRoute.DataSource = objGen.FillCombo(ConfigurationManager.AppSettings["ConnectionString"], "", query);
                                        ddlRoute.DataTextField = "Name";
                                        ddlRoute.DataValueField = "Id";
                                        ddlRoute.DataBind();

                                        lblExecutive.Text = objGen.getLabelName("SALESMAN");
                                        DataSet ds1 = new DataSet();
                                        try
                                        {
                                            // Same executive query as in edit mode, bound the same
                                            // way.
                                            query = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren(?))  order by Name";

                                            OdbcConnection cn1 = new OdbcConnection(ConfigurationManager.AppSettings["connectionstring"]);
                                            cn1.Open();
                                            OdbcCommand cmd1 = new OdbcCommand(query, cn1);
                                            cmd1.CommandTimeout = 0;
                                            cmd1.Parameters.AddWithValue("?", (string)Session["LoginId"]);
                                            OdbcDataAdapter da1 = new OdbcDataAdapter(cmd1);
                                            da1.Fill(ds1);
                                            cn1.Close();
                                        }
                                        catch (Exception ex)
                                        {
                                            exp.WriteToLog("RouteOutletDetails.aspx.cs :page_laod", ex.Message);
                                        }
                                        ddlExecutive.DataSource = ds1;
                                        ddlExecutive.DataTextField = "Name";
                                        ddlExecutive.DataValueField = "Id";
                                        ddlExecutive.DataBind();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("RouteOutletDetails.aspx.cs :page_laod", ex.Message);
                errLabel.Text = "Error while loading RouteOutlet Master,Error : " + ex.Message;
            }
            finally
            {
                if (con != null)
                    con.Close();
            }
        }


        //functions for XML..

        private void AddWithChildren(System.Xml.XmlNode xnod, int intLevel)
        {

            // Element nodes have a null Value, while text, CDATA and comment nodes carry their
            // content. So only the text inside elements reaches lbNodes.
            string strDataValue = xnod.Value;
            if (strDataValue != null)
            {
                lbNodes.Items.Add(strDataValue);
            }

            // Only element nodes are descended into, so recursion depth follows the element
            // nesting of the file.
            if (xnod.NodeType == System.Xml.XmlNodeType.Element)
            {
                System.Xml.XmlNamedNodeMap xmlAttrs = xnod.Attributes;
                foreach (System.Xml.XmlNode xnod1 in xmlAttrs)
                {
                    string strNodeValue = xnod1.Value;
                }

                //Call this function recursively based on the number of childnodes
                if (xnod.HasChildNodes)
                {
                    // Children are visited first to last, which keeps lbNodes in document order
                    // for the button loops in Page_Load.
                    for (System.Xml.XmlNode isub = xnod.FirstChild; isub != null; isub = isub.NextSibling)
                    {

                        AddWithChildren(isub, (intLevel + 1));
                    }
                }
            }
        }
        /// <summary>
        /// Saves each checked grid row as a (route, outlet) pair for the route chosen in ddlRoute.
        /// </summary>
        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
                return;
            try
            {
                errLabel.Text = "";


                {

                    if (errLabel.Text == "")
                    {
                        // A single route applies to all checked rows.
                        RouteId = ddlRoute.SelectedValue.ToString();
                        // Unchecked rows, and rows without a chkSelect control, are skipped.
                        foreach (GridViewRow gridrow in gvEmp.Rows)
                        {
                            query = string.Empty;
                            CheckBox ckSelect = (CheckBox)gridrow.FindControl("chkSelect");
                            if (ckSelect != null && ckSelect.Checked == true)
                            {
                                // The outlet id comes from each row's hidden CustomerId field.
                                HiddenField CustomerId = (HiddenField)gridrow.FindControl("CustomerId");
                                OutletId = CustomerId.Value;

                                // The existing pair is deleted before the insert, so saving the
                                // same outlet again leaves one row rather than two.
                                query = "delete RouteOutletMaster where RouteId =  ? and OutletId = ?";

                                if (query != "")
                                {
                                    OdbcConnection dbConn = new OdbcConnection();
                                    dbConn.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                                    dbConn.Open();
                                    OdbcCommand cmd = new OdbcCommand(query, dbConn);

                                    // Positional parameters: RouteId fills the first ?, OutletId
                                    // the second.
                                    cmd.Parameters.AddWithValue("?", RouteId);
                                    cmd.Parameters.AddWithValue("?", OutletId);

                                    cmd.ExecuteNonQuery();  // no result is returned.
                                    cmd.Dispose();
                                    // Each row opens and closes its own connection. No transaction
                                    // spans the rows, so if a later row fails, the rows already
                                    // written stay.
                                    dbConn.Close();
                                }



                                if (Request.QueryString["id"] != "")
                                {

                                    // Inserts by column position, so RouteOutletMaster's first two
                                    // columns must take RouteId then OutletId.
                                    query = "Insert into RouteOutletMaster values( ?,?)";

                                    if (query != "")
                                    {
                                        OdbcConnection dbConn = new OdbcConnection();
                                        dbConn.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                                        dbConn.Open();
                                        OdbcCommand cmd = new OdbcCommand(query, dbConn);

                                        cmd.Parameters.AddWithValue("?", RouteId);
                                        cmd.Parameters.AddWithValue("?", OutletId.ToString());
                                        cmd.ExecuteNonQuery();  // no result is returned.
                                        cmd.Dispose();
                                        dbConn.Close();
                                    }
                                }
                                else
                                {
                                    // Same positional insert as above.
                                    query = "Insert into RouteOutletMaster values(?,?)";
                                    if (query != "")
                                    {
                                        OdbcConnection dbConn = new OdbcConnection();
                                        dbConn.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                                        dbConn.Open();
                                        OdbcCommand cmd = new OdbcCommand(query, dbConn);

                                        cmd.Parameters.AddWithValue("?", RouteId);
                                        cmd.Parameters.AddWithValue("?", OutletId.ToString());
                                        cmd.ExecuteNonQuery();  // no result is returned.
                                        cmd.Dispose();
                                        dbConn.Close();
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The first error message is kept; the label is written only while it is still
                // empty.
                exp.WriteToLog("RouteOutletDetails.aspx.cs :btnUpdate_Click", ex.Message);
                if (errLabel.Text == "")
                    errLabel.Text = "Error while creating RouteOutlet Master,Error : " + ex.Message;
            }
            finally
            {
                // errLabel is cleared at the start of the click, so an empty label here means no
                // exception. The script then refreshes the opener through its btnSelectedRecord
                // button and closes the popup.
                if (errLabel.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");

                }

            }
        }
        /// <summary>
        /// Closes the popup without writing anything and without refreshing the opener.
        /// </summary>
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }
        /// <summary>
        /// Removes the selected route's link to each checked outlet, using the same row loop as the
        /// update but without re-inserting.
        /// </summary>
        protected void btnDelete_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
                return;
            try
            {
                // The route comes from the dropdown, so in edit mode it is the single route loaded
                // from the query string.
                RouteId = ddlRoute.SelectedValue.ToString();
                foreach (GridViewRow gridrow in gvEmp.Rows)
                {
                    query = string.Empty;
                    CheckBox ckSelect = (CheckBox)gridrow.FindControl("chkSelect");
                    if (ckSelect != null && ckSelect.Checked == true)
                    {
                        HiddenField CustomerId = (HiddenField)gridrow.FindControl("CustomerId");
                        OutletId = CustomerId.Value;

                        // Parameters bind by position: RouteId first, then OutletId. Each row runs
                        // on its own connection.
                        query = "delete RouteOutletMaster where RouteId = ? and OutletId = ?";

                        if (query != "")
                        {
                            OdbcConnection dbConn = new OdbcConnection();
                            dbConn.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                            dbConn.Open();
                            OdbcCommand cmd = new OdbcCommand(query, dbConn);
                            cmd.Parameters.AddWithValue("?", RouteId);
                            cmd.Parameters.AddWithValue("?", OutletId);
                            cmd.ExecuteNonQuery();  // no result is returned.
                            cmd.Dispose();
                            dbConn.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("RouteOutletDetails.aspx.cs :btnDelete_Click", ex.Message);
                // Setting the label here stops the finally block from closing the window, so the
                // user sees the error.
                errLabel.Text = "Error while Deleting RouteOutlet Master,Error : " + ex.Message;
            }
            finally
            {
                // Success path, the same as after an update: refresh the opener and close the
                // popup.
                if (errLabel.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }


        }
        /// <summary>
        /// Fills the outlet grid for the chosen executive; the grid's rows are what the update and
        /// delete loops work through.
        /// </summary>
        protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (isAccessDenied)
                return;
            try
            {
                DataSet ds = new DataSet();
                // Lists each customer once, with Party, Area, LICENCETYPE and LICENCENO joined by
                // underscores as its display name and a constant 'false' Approved column.
                // Customers already present in RouteOutletMaster for any route are left out.
                query = "select distinct PCustomer.CustomerId, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party, 'false' as Approved from PCustomer, CUSTOMERDIVISIONSALESMAN where CUSTOMERDIVISIONSALESMAN.ParentIdList like ? and PCustomer.CustomerId = CUSTOMERDIVISIONSALESMAN.CustomerId and pcustomer.customerid not in (select outletId from RouteOutletMaster)  order by Party";

                try
                {
                    OdbcConnection cn = new OdbcConnection(ConfigurationManager.AppSettings["ConnectionString"]);
                    cn.Open();
                    OdbcCommand cmd = new OdbcCommand(query, cn);
                    cmd.CommandTimeout = 0;
                    // A substring match on ParentIdList: executive id "12" gives "%12%", which
                    // also matches lists that hold "112" or "123".
                    cmd.Parameters.AddWithValue("?", "%" + ddlExecutive.SelectedValue.ToString() + "%");
                    OdbcDataAdapter da = new OdbcDataAdapter(cmd);
                    da.Fill(ds);
                    cn.Close();
                }
                catch (Exception ex)
                {
                    // A failed query is logged only, and the grid is bound to an empty DataSet, so
                    // it shows no rows.
                    exp.WriteToLog("RouteOutletDetails.aspx.cs :ddlExecutive_SelectedIndexChanged", ex.Message);
                }

                gvEmp.DataSource = ds;
                gvEmp.DataBind();
            }
            catch (Exception ex)
            {
                exp.WriteToLog("RouteOutletDetails.aspx.cs :ddlExecutive_SelectedIndexChanged", ex.Message);
            }
        }
    }
}
