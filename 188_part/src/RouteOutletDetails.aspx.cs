/*
 * Backs a popup page that links outlets (customers) to a route. On first load it reads the user's
 * role-access XML, flattens its text values into lbNodes, and uses fixed entries there to show or
 * enable the update and delete buttons. It then fills the route and salesman dropdowns: the id
 * query value picks between an edit mode showing a single route and an add mode listing every
 * route. Picking a salesman fills gvEmp with that salesman's customers not yet on any route.
 * Update and delete walk the checked grid rows and run one statement per row, and on success make
 * the opener window refresh before closing this one.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;
using System.Xml;

public partial class RouteOutletDetails : System.Web.UI.Page
{
    GenClass objGen = new GenClass();
    Report rpt = new Report();
    Export exp = new Export();

    bool isLevel;
    DateTime datetime;
    OdbcConnection con;
    OdbcCommand cm = new OdbcCommand();
    /// <summary>
    /// query is reused as the SQL text for each step, and every handler resets it before building
    /// its own statement.
    /// </summary>
    string RouteOutletID = string.Empty, query = string.Empty;
    string strConn = string.Empty, strSqlConn = string.Empty;
    string strLoginId = string.Empty;
    /// <summary>
    /// Filled from the selected route and from each checked row's hidden CustomerId during update
    /// and delete.
    /// </summary>
    string RouteId = string.Empty, OutletId = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
            strLoginId = (string)Session["LoginId"];
            con = new OdbcConnection(strConn);
            con.Open();

            // Cleared on every request so that a message from an earlier postback does not linger.
            errLabel.Text = "";

            if (!Page.IsPostBack)
            {
                XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + (string)Session["LoginId"] + "" + "RoleAccess.XML"));
                reader.WhitespaceHandling = WhitespaceHandling.None;
                // With DTDs prohibited, a role file that carries a DOCTYPE fails to load and goes
                // to the catch.
                reader.DtdProcessing = DtdProcessing.Prohibit;

                XmlDocument doc = new XmlDocument();
                doc.Load(reader);
                reader.Close();

                XmlNode node = doc.DocumentElement;
                AddWithChildren(node, 1);

                // A missing id parameter reads as null, which also counts as non-empty here, so
                // only an explicit empty id= selects add mode.
                if (Request.QueryString["id"] != "")
                {
                    // In edit mode the loop runs in list order, so a later entry wins. If Add
                    // comes before Update, the button ends visible; if Update comes first, Add
                    // hides it again.
                    foreach (ListItem li in lbNodes.Items)
                    {
                        if (li.ToString() == "Route Outlet - Add")
                            btnUpdate.Visible = false;
                        if (li.ToString() == "Route Outlet - Update")
                        {
                            btnUpdate.Visible = true;
                            btnUpdate.Enabled = true;
                        }
                        if (li.ToString() == "Route Outlet - Delete")
                            btnDelete.Enabled = true;
                    }
                }
                else
                {
                    // In add mode, either the Add or the Update right enables the button, which is
                    // relabelled Add below.
                    foreach (ListItem li in lbNodes.Items)
                    {
                        if (li.ToString() == "Route Outlet - Add")
                            btnUpdate.Enabled = true;
                        if (li.ToString() == "Route Outlet - Update")
                            btnUpdate.Enabled = true;
                        if (li.ToString() == "Route Outlet - Delete")
                            btnDelete.Enabled = true;
                    }
                }

                if (Request.QueryString["id"] != "")
                {
                    RouteOutletID = Request.QueryString["id"];

                    Session["ErrorPosition"] = "Before SELECT Query";
                    query = "";
                    // The id value is matched against the route Id, so the dropdown holds only the
                    // route being edited.
                    query = "select Id, Name from RouteMaster where Id='" + EscapeSql(RouteOutletID) + "' order by Name";
                    ddlRoute.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    ddlRoute.DataTextField = "Name";
                    ddlRoute.DataValueField = "Id";
                    ddlRoute.DataBind();

                    lblExecutive.Text = objGen.getLabelName("SALESMAN");                    

                    query = "";
                    // Salesmen are limited to Type '2' users whose ids fnGetUserChildren returns
                    // for the current login.
                    query = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + EscapeSql((string)Session["LoginId"]) + "'))  order by Name";
                    ddlExecutive.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    ddlExecutive.DataTextField = "Name";
                    ddlExecutive.DataValueField = "Id";
                    ddlExecutive.DataBind();
                }
                else
                {
                    btnUpdate.Text = "Add";
                    btnDelete.Visible = false;
                    query = "";
                    query = "select Id, Name from RouteMaster order by Name";
                    ddlRoute.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    ddlRoute.DataTextField = "Name";
                    ddlRoute.DataValueField = "Id";
                    ddlRoute.DataBind();

                    lblExecutive.Text = objGen.getLabelName("SALESMAN");                    

                    query = "";
                    query = "select usermaster.name, usermaster.id from usermaster where usermaster.Type='2' and usermaster.id in (select usercode from fnGetUserChildren('" + EscapeSql((string)Session["LoginId"]) + "'))  order by Name";
                    ddlExecutive.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);
                    ddlExecutive.DataTextField = "Name";
                    ddlExecutive.DataValueField = "Id";
                    ddlExecutive.DataBind();
                }
            }
        }
        catch (Exception ex)
        {
            // Load errors are logged and shown on the page. The finally block closes con whether
            // or not the open succeeded.
            exp.WriteToLog("RouteOutletDetails.aspx.cs :Page_Load", ex.Message);
            errLabel.Text = "Error while loading RouteOutlet Master,Error : " + ex.Message;
        }
        finally
        {
            if (con != null)
                con.Close();
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
    /// becomes O''Neil. Null passes through and concatenates as an empty string.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Walks the XML tree depth-first, adding every node Value it meets to lbNodes in document
    /// order.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string strAttrs = xnod.Value;

        // Elements have a null Value, so the list items come from text, CDATA and comment nodes.
        if (strAttrs != null)
            lbNodes.Items.Add(strAttrs);

        // Only element children are walked. Attributes are not child nodes, so their values never
        // reach the list.
        if (xnod.NodeType == XmlNodeType.Element)
        {
            if (xnod.HasChildNodes)
            {
                for (XmlNode xnodWorking = xnod.FirstChild; xnodWorking != null; xnodWorking = xnodWorking.NextSibling)
                {
                    AddWithChildren(xnodWorking, intLevel + 1);
                }
            }
        }
    }

    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        try
        {
            errLabel.Text = "";

            //Update    
            if (errLabel.Text == "")
            {
                // Every checked outlet is linked to this one route; in edit mode the dropdown
                // holds only that route.
                RouteId = ddlRoute.SelectedValue.ToString();

                foreach (GridViewRow gRow in gvEmp.Rows)
                {
                    query = string.Empty;
                    CheckBox chk = (CheckBox)gRow.FindControl("chkSelect");
                    if (chk != null & chk.Checked)
                    {
                        // The hidden CustomerId field in each row carries the outlet id bound from
                        // the grid query.
                        HiddenField hdn = (HiddenField)gRow.FindControl("CustomerId");
                        OutletId = hdn.Value;

                        // Deleting the pair before inserting it means that saving an outlet
                        // already on this route leaves one row instead of two.
                        query = "delete RouteOutletMaster where RouteId = '" + EscapeSql(RouteId) + "' and OutletId = '" + EscapeSql(OutletId) + "'";

                        if (query != "")
                        {
                            // Each statement opens and closes its own connection with no shared
                            // transaction, so an error mid-loop keeps the rows already written and
                            // skips the rest.
                            OdbcConnection cnn = new OdbcConnection();
                            cnn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                            cnn.Open();
                            OdbcCommand cm = new OdbcCommand(query, cnn);
                            cm.ExecuteNonQuery();
                            cm.Dispose();
                            cnn.Close();
                        }

                        if (Request.QueryString["id"] != "")
                        {
                            // The two-value insert depends on RouteOutletMaster's column order
                            // being route first, then outlet.
                            query = "Insert into RouteOutletMaster values('" + EscapeSql(RouteId) + "','" + EscapeSql(OutletId.ToString()) + "')";
                            if (query != "")
                            {
                                OdbcConnection cnn = new OdbcConnection();
                                cnn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                                cnn.Open();
                                OdbcCommand cm = new OdbcCommand(query, cnn);
                                cm.ExecuteNonQuery();
                                cm.Dispose();
                                cnn.Close();
                            }
                        }
                        else
                        {
                            query = "Insert into RouteOutletMaster values('" + EscapeSql(RouteId) + "','" + EscapeSql(OutletId.ToString()) + "')";
                            if (query != "")
                            {
                                OdbcConnection cnn = new OdbcConnection();
                                cnn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                                cnn.Open();
                                OdbcCommand cm = new OdbcCommand(query, cnn);
                                cm.ExecuteNonQuery();
                                cm.Dispose();
                                cnn.Close();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Setting errLabel here makes the finally block skip closing the window, so the error
            // stays visible.
            exp.WriteToLog("RouteOutletDetails.aspx.cs :btnUpdate_Click", ex.Message);
            if (errLabel.Text == "")
                errLabel.Text = "Error while creating RouteOutlet Master,Error : " + ex.Message;
        }
        finally
        {
            if (errLabel.Text == "")
            {
                // On success, clicks btnSelectedRecord in the opener so that page reloads its
                // data, then closes this popup. The page therefore has to be opened from a window
                // that has that element.
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the popup without saving and without refreshing the opener.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }

    protected void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {
            // Uses the same checked-row walk as update, but only removes each route–outlet pair.
            RouteId = ddlRoute.SelectedValue.ToString();
            foreach (GridViewRow gRow in gvEmp.Rows)
            {
                query = string.Empty;
                CheckBox chk = (CheckBox)gRow.FindControl("chkSelect");
                if (chk != null & chk.Checked)
                {
                    HiddenField hdn = (HiddenField)gRow.FindControl("CustomerId");
                    OutletId = hdn.Value;
                    query = "delete RouteOutletMaster where RouteId = '" + EscapeSql(RouteId) + "' and OutletId = '" + EscapeSql(OutletId) + "'";
                    if (query != "")
                    {
                        OdbcConnection cnn = new OdbcConnection();
                        cnn.ConnectionString = ConfigurationSettings.AppSettings["ConnectionString"];
                        cnn.Open();
                        OdbcCommand cm = new OdbcCommand(query, cnn);
                        cm.ExecuteNonQuery();
                        cm.Dispose();
                        cnn.Close();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exp.WriteToLog("RouteOutletDetails.aspx.cs :btnDelete_Click", ex.Message);
            // The message keeps the finally block from closing the popup.
            errLabel.Text = "Error while Deleting RouteOutlet Master,Error : " + ex.Message;
        }
        finally
        {
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    protected void ddlExecutive_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            query = "";
            // Lists customers whose ParentIdList contains the chosen salesman id anywhere in its
            // text, excluding any customer already on a route. Each label joins four fields with
            // underscores, e.g. Shop_North_L1_123, and Approved is a constant 'false' column for
            // the grid.
            query = "select distinct PCustomer.CustomerId, Party + '_' + Area + '_' + LICENCETYPE + '_' + LICENCENO as Party, 'false' as Approved from PCustomer, CUSTOMERDIVISIONSALESMAN where CUSTOMERDIVISIONSALESMAN.ParentIdList like '%" + EscapeSql(ddlExecutive.SelectedValue.ToString()) + "%' and PCustomer.CustomerId = CUSTOMERDIVISIONSALESMAN.CustomerId and pcustomer.customerid not in (select outletId from RouteOutletMaster)  order by Party";
            gvEmp.DataSource = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", query);        
            gvEmp.DataBind();
        }
        catch (Exception ex)
        {
            // Errors are only logged; no message is shown and the grid keeps its previous rows.
            exp.WriteToLog("RouteOutletDetails.aspx.cs :ddlExecutive_SelectedIndexChanged", ex.Message);
        }
    }
}
