/*
 * Backs a popup page that creates a route in RouteMaster or edits an existing one, together with
 * its area list in RouteAreaMapping. Page_Load first checks the user's control rights for this
 * page's URL. On first load it then enables buttons from the user's role XML file and fills the
 * form and area list from the database, keeping the original and working area ID lists as
 * comma-separated strings in ViewState. btnAddArea_Click and btnRemoveArea_Click change only the
 * working list and the list box, and nothing reaches the database until btnUpdate_Click. That
 * handler checks name and alias uniqueness, in edit mode diffs the working list against the
 * original, and writes route and mapping changes inside one ODBC transaction. btnDelete_Click
 * removes the route and its mappings, and each successful save or delete refreshes the opener
 * window and closes the popup.
 */
using System;
using System.Configuration;
using System.Data;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Data.Odbc;
using System.Web.SessionState;
using System.Drawing;
using System.Text;

namespace pridaTia
{
    public partial class RouteDetails : System.Web.UI.Page
    {
        /// <summary>
        /// Logging helper; the page-load entry and the catch blocks below pass it a location tag
        /// and a message.
        /// </summary>
        Export exp = new Export();
        /// <summary>
        /// Route ID from the "id" query string; each handler reads it again because fields do not
        /// survive a postback.
        /// </summary>
        private string RouteID = "";
        /// <summary>
        /// Comma-separated RouteAreaID list, e.g. "4,9,12"; built from RouteAreaMapping on first
        /// load and later read back from ViewState["TempUserArea"].
        /// </summary>
        private string strMultipleAreaID = string.Empty;
        /// <summary>
        /// Audit text of the route before and after an edit; the before text is carried across the
        /// postback in ViewState["ValuesBefore"] and joined to the after text with " Changed to "
        /// when the audit entry is written.
        /// </summary>
        string strValuesBeforeChanegs = string.Empty;
        string strValuesAfterChange = string.Empty;
        /// <summary>
        /// Used in this page only to call AddToAuditLog after an edit commits.
        /// </summary>
        private AreaTree areaObj = new AreaTree();
        string query = "";
        string strConn = "";
        /// <summary>
        /// Chooses which login page the first catch in Page_Load redirects to; a missing key
        /// converts to false, while any text other than true or false makes the conversion throw
        /// when the page object is built.
        /// </summary>
        private bool IsOktaLogin = Convert.ToBoolean(ConfigurationManager.AppSettings["IsOktaLogin"]);
        /// <summary>
        /// Shared command field that Page_Load and btnUpdate_Click replace several times;
        /// NewMethodInclause adds its parameters to whatever command is stored here when it is
        /// called.
        /// </summary>
        OdbcCommand cm = new OdbcCommand();
        /// <summary>
        /// Adapter and data set used together in Page_Load to load the route's mapping rows;
        /// btnUpdate_Click replaces ds with its own data set.
        /// </summary>
        OdbcDataAdapter da = new OdbcDataAdapter();
        DataSet ds = new DataSet();
        private bool isLevel;
        /// <summary>
        /// Connection opened in Page_Load and btnUpdate_Click and closed in their finally blocks;
        /// the transactions use their own connections instead.
        /// </summary>
        private OdbcConnection con;
        /// <summary>
        /// Mirrors the Active bit column on load and the chkActive box on save.
        /// </summary>
        private bool IsActive;
        /// <summary>
        /// query1 and queryParam together build the parameterised IN (...) query for removed areas
        /// in btnUpdate_Click.
        /// </summary>
        private StringBuilder query1;
        private StringBuilder queryParam;

        protected void ucId_Init(object sender, System.EventArgs e)
        {
            // Runs during the control's Init stage, before Page_Load performs its rights check.
            ucId.Redirect();
        }

        /// <summary>
        /// Set when the rights check redirects to Menu.aspx; that redirect does not end the page's
        /// lifecycle, so postback event handlers still run and each of them returns at once when
        /// this flag is true.
        /// </summary>
        private bool isAccessDenied;
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {

                String Myconnection = ConfigurationManager.AppSettings["ConnectionString"];
                // Separate connection used only for the rights check; it is closed on both normal
                // exits of this try block.
                OdbcConnection Conn = new OdbcConnection(Myconnection);

                // FilePath is the page's virtual path; removing every slash gives the form
                // compared with CONTROLMASTER.Url, e.g. "/RouteDetails.aspx" becomes
                // "RouteDetails.aspx" and "/app/RouteDetails.aspx" becomes "appRouteDetails.aspx".
                string path = System.Web.HttpContext.Current.Request.FilePath;


                if (Conn.State == System.Data.ConnectionState.Closed)
                {
                    Conn.Open();
                }

                // Yields a row only when the logged-in user has a CONTROLACCESSRIGHTS entry for
                // the first CONTROLMASTER control whose Url equals this page's path.
                string sqlCheckCntrlRightsQry = "select CONTROLMASTER.* from CONTROLMASTER, CONTROLACCESSRIGHTS where CONTROLMASTER.Id = CONTROLACCESSRIGHTS.ControlId and UserId = ? and CONTROLACCESSRIGHTS.ControlId = (select top 1 Id from CONTROLMASTER where Url = ?)";

                cm = new OdbcCommand(sqlCheckCntrlRightsQry, Conn);

                // ODBC binds ? markers by position, so the parameters must be added in marker
                // order: UserId, then Url.
                cm.Parameters.Add(new OdbcParameter("UserId", OdbcType.VarChar)).Value = (string)Session["LoginId"];
                cm.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");

                OdbcCommand cmrecNotExisted = new OdbcCommand("select Id from CONTROLMASTER where Url = ?", Conn);

                cmrecNotExisted.Parameters.Add(new OdbcParameter("Url", OdbcType.VarChar)).Value = path.Replace("/", "");

                // Access is refused only when the user has no right and the page is registered; a
                // page with no CONTROLMASTER row is open to any user who reaches it.
                if ((cm.ExecuteScalar() == null) && (cmrecNotExisted.ExecuteScalar() != null))
                {
                    // Redirecting with false and calling CompleteRequest skips the rest of the
                    // request pipeline without aborting the thread, which is why isAccessDenied is
                    // needed to stop the button handlers.
                    Response.Redirect("Menu.aspx", false);
                    Context.ApplicationInstance.CompleteRequest();
                    isAccessDenied = true;
                    Conn.Close();
                    // Returning here skips the second try block, so the form is never filled for a
                    // refused user.
                    return;
                }

                Conn.Close();
                exp.WriteToLog("RouteDetails.aspx.cs :Page Load ", "");
            }
            catch (Exception ex)
            {
                // Any exception in the rights check, such as an unreachable database, sends the
                // user to one of two login pages depending on IsOktaLogin.
                if (IsOktaLogin)
                {
                    Response.Redirect("DefaultOkta.aspx");
                }
                else
                {
                    Response.Redirect("DynamicLogin.html");
                }
                exp.WriteToLog("RouteDetails.aspx.cs :Page Load ", ex.ToString());
            }

            try
            {
                // AppSettings keys are matched without regard to case, so this reads the same
                // ConnectionString setting used above.
                strConn = ConfigurationManager.AppSettings["connectionstring"];
                con = new OdbcConnection(strConn);
                // Cleared on every request because the save and delete handlers treat an empty
                // label as success in their finally blocks.
                errLabel.Text = "";
                // Everything below runs only on the first request; postbacks rely on control state
                // and ViewState to carry the form and area lists.
                if (!this.Page.IsPostBack)
                {
                    txtName.Focus();
                    ViewState["isLevel"] = null;
                    // Each user has a role file under treeimgs named LoginId plus
                    // "RoleAccess.XML", e.g. "user42RoleAccess.XML"; a missing file throws into
                    // the outer catch, which shows the error and leaves the form empty.
                    XmlTextReader reader = new XmlTextReader(System.Web.HttpContext.Current.Server.MapPath("treeimgs\\" + (string)Session["LoginId"] + "RoleAccess.XML"));
                    reader.WhitespaceHandling = WhitespaceHandling.None;
                    // With no resolver set, external references in the role file are not fetched
                    // while it is parsed.
                    reader.XmlResolver = null;
                    XmlDocument doc = new XmlDocument();
                    doc.Load(reader);
                    reader.Close();
                    XmlNode node;
                    node = doc.DocumentElement;
                    // Flattens every text value of the role document into lbNodes, so the loop
                    // below can treat each entry as a permission name.
                    AddWithChildren(node, 1);
                    foreach (ListItem li1 in lbNodes.Items)
                    {
                        // Matching is on exact text; "Route - Add" and "Route - Update" both
                        // enable the one Save button because it serves both modes, and any button
                        // not matched keeps the Enabled state from the markup.
                        switch (li1.ToString())
                        {
                            case "Route - Add": btnUpdate.Enabled = true;
                                break;
                            case "Route - Update": btnUpdate.Enabled = true;
                                break;
                            case "Route - Delete": btnDelete.Enabled = true;
                                break;
                        }
                    }
                    // Only an id that is present but empty (…?id=) selects add mode; an absent id
                    // yields null, which is not equal to "", so it takes this edit branch.
                    if (Request.QueryString["id"] != "")
                    {
                        RouteID = Request.QueryString["id"];
                        con.Open();
                        Session["ErrorPosition"] = "Before SELECT Query";
                        query = " select Name, Alias, Active from RouteMaster where Id = ? ";
                        cm = new OdbcCommand(query, con);
                        // The query string text is bound to an Int parameter, so a non-numeric id
                        // fails on execution and lands in the outer catch with its message shown.
                        cm.Parameters.Add(new OdbcParameter("Areaid", OdbcType.Int)).Value = Request.QueryString["id"];
                        OdbcDataReader dr;
                        dr = cm.ExecuteReader();
                        if (dr.Read())
                        {
                            try
                            {
                                if (dr["Name"] != DBNull.Value)
                                {
                                    txtName.Text = dr["Name"].ToString();
                                }
                                if (dr["Alias"] != DBNull.Value)
                                {
                                    txtAlias.Text = dr["Alias"].ToString();
                                }
                                // The direct cast needs a non-null bit value; a DBNull throws
                                // InvalidCastException, which the catch below logs, leaving
                                // chkActive unchanged and IsActive false.
                                IsActive = (bool)dr["Active"];
                                if (IsActive == true)
                                {
                                    chkActive.Checked = true;
                                }
                                else
                                {
                                    chkActive.Checked = false;
                                }

                            }
                            catch (Exception ex)
                            {
                                exp.WriteToLog("RouteDetails.aspx.cs :Page_Load while binding data to controls ", ex.Message);
                            }
                        }
                        dr.Close();

                        // Loads every mapping row of the route; only RouteAreaID is used to build
                        // the ID list below.
                        query = " select  RouteID,RouteAreaID,InsertDate from RouteAreaMapping where RouteId = ? ";
                        cm = new OdbcCommand(query, con);
                        cm.Parameters.Add(new OdbcParameter("RouteId", OdbcType.Int)).Value = Request.QueryString["id"];
                        da.SelectCommand = cm;
                        da.Fill(ds);
                        DataSet dsArea = new DataSet();
                        dsArea.Merge(ds);
                        if (dsArea.Tables.Count > 0)
                        {
                            strMultipleAreaID = "";
                            // Joins the IDs with commas, e.g. rows with RouteAreaID 4 and 9 give
                            // "4,9"; no rows leave the string empty.
                            for (int i = 0; i < dsArea.Tables[0].Rows.Count; i++)
                            {
                                if (strMultipleAreaID != "")
                                {
                                    strMultipleAreaID = strMultipleAreaID + "," + dsArea.Tables[0].Rows[i]["RouteAreaID"].ToString();
                                }
                                else
                                {
                                    strMultipleAreaID = dsArea.Tables[0].Rows[i]["RouteAreaID"].ToString();
                                }
                            }
                        }

                        ViewState["AreaIDToDelete"] = dsArea.Tables[0];
                        // Produces text such as RouteAreaID='4,9' and Name='North' and
                        // Alias='N'and  Active = 'True' for ID ='7'; the bool is written as True
                        // or False.
                        strValuesBeforeChanegs = "RouteAreaID='" + strMultipleAreaID + "' and Name='" + txtName.Text + "' and  Alias='" + txtAlias.Text + "'"
                            + "and  Active = '" + IsActive + "' for ID ='" + RouteID + "' ";
                        // TempUserArea is the working list changed by Add and Remove, while
                        // OldAreas keeps the list as loaded; btnUpdate_Click compares the two to
                        // find inserts and deletes.
                        ViewState["TempUserArea"] = strMultipleAreaID;
                        ViewState["OldAreas"] = strMultipleAreaID;
                        ViewState["ValuesBefore"] = strValuesBeforeChanegs;
                        if (!string.IsNullOrEmpty(strMultipleAreaID))
                        {
                            try
                            {
                                String[] arrarea = strMultipleAreaID.Split(',');
                                foreach (String strarea in arrarea)
                                {
                                    // One lookup per area ID; each matching AreaParentList row
                                    // becomes a list item with Area as text and Areaid as value. A
                                    // failure stops filling the remaining items, but TempUserArea
                                    // already holds every ID.
                                    query = " select Area ,Areaid from AreaParentList where Areaid = ? ";
                                    cm = new OdbcCommand(query, con);
                                    cm.Parameters.Add(new OdbcParameter("Areaid", OdbcType.VarChar)).Value = strarea;
                                    dr = cm.ExecuteReader();

                                    while (dr.Read())
                                    {
                                        ListItem lilistTemp = new ListItem();
                                        lilistTemp.Text = dr["Area"].ToString();
                                        lilistTemp.Value = dr["areaId"].ToString();
                                        lstArea.Items.Add(lilistTemp);
                                    }
                                    dr.Close();
                                }
                            }
                            catch (Exception er)
                            {
                                exp.WriteToLog("RouteDetails.aspx.cs :Page_Load while binding data to controls  in if(strMultipleAreaID) is blank or not  ", er.Message);
                            }
                        }
                    }

                    else
                    {
                        // Add mode: the same button inserts instead of updating, delete is hidden
                        // and a new route starts out active.
                        btnUpdate.Text = "Add";
                        btnDelete.Visible = false;
                        chkActive.Checked = true;
                    }


                    ViewState["isLevel"] = isLevel;
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("RouteDetails.aspx.cs :Page_Load", ex.Message);
                errLabel.Text = "Error while loading Route Master,Error : " + ex.Message;
            }
            finally
            {
                // Closing an OdbcConnection that was never opened is allowed, so this is valid on
                // both paths.
                if (con != null)
                    con.Close();
            }
        }

        private void AddWithChildren(XmlNode xnod, int intLevel)
        {
            // Element nodes have a null Value; only nodes such as text carry one, so
            // <Menu><Item>Route - Add</Item></Menu> adds just "Route - Add".
            string strValue = xnod.Value;
            if (strValue != null)
            {
                lbNodes.Items.Add(strValue);
            }
            // Recursion goes only through element nodes, visiting children depth first in document
            // order; intLevel grows by one per level but nothing else reads it.
            if (xnod.NodeType == XmlNodeType.Element)
            {
                XmlNamedNodeMap xnmMap = xnod.Attributes;
                foreach (XmlNode xn in xnmMap)
                {

                }
                if (xnod.HasChildNodes)
                {
                    XmlNode xn;
                    for (xn = xnod.FirstChild; xn != null; xn = xn.NextSibling)
                    {
                        AddWithChildren(xn, intLevel + 1);
                    }
                }
            }
        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string strAreaID = "";
            int ChildRouteID = 0;
            string[] strArrAreaID = null;
            bool Flag = false;
            string checkRouteName = string.Empty;
            string checkRouteAlias = string.Empty;
            string sql = string.Empty;
            int count = 0;
            string countN = string.Empty;
            try
            {
                checkRouteName = txtName.Text;
                checkRouteAlias = txtAlias.Text;
                // Read again because field values set in Page_Load are lost between requests.
                RouteID = Request.QueryString["id"];

                // In edit mode the route's own row is excluded, so saving an unchanged name does
                // not count as a clash; adding a route checks every row.
                if (Request.QueryString["id"] != "")
                {
                    sql = "SELECT COUNT(*) FROM routemaster WHERE Name = ? AND Id <> ?";
                }
                else
                {
                    sql = "SELECT COUNT(*) FROM routemaster WHERE Name = ?";
                }

                con.Open();
                OdbcCommand selectCommand = new OdbcCommand(sql, con);
                selectCommand.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = checkRouteName;

                // Added after Name so it binds to the second ? marker.
                if (Request.QueryString["id"] != "")
                {
                    selectCommand.Parameters.AddWithValue("Id", RouteID);
                }
                object result = selectCommand.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                {
                    countN = result.ToString();
                }

                // count stays 0 when the scalar comes back null or DBNull.
                if (!string.IsNullOrEmpty(countN))
                {
                    count = Convert.ToInt32(countN.Trim());
                }

                if (count > 0)
                {
                    Flag = true;
                    errLabel.Text = "Route already exists";
                }
                else
                {
                    // Alias is checked only when the name is free, using the same pattern as the
                    // name check.
                    if (Request.QueryString["id"] != "")
                    {
                        sql = "SELECT COUNT(*) FROM routemaster WHERE Alias = ? AND Id <> ?";
                    }
                    else
                    {
                        sql = "SELECT COUNT(*) FROM routemaster WHERE Alias = ?";
                    }
                    OdbcCommand selectCommand1 = new OdbcCommand(sql, con);
                    selectCommand1.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = checkRouteAlias;

                    if (Request.QueryString["id"] != "")
                    {
                        selectCommand1.Parameters.AddWithValue("Id", RouteID);
                    }
                    object result1 = selectCommand1.ExecuteScalar();
                    if (result1 != null && result != DBNull.Value)
                    {
                        countN = result1.ToString();
                    }

                    if (!string.IsNullOrEmpty(countN))
                    {
                        count = Convert.ToInt32(countN.Trim());
                    }
                    if (count > 0)
                    {
                        Flag = true;
                        errLabel.Text = "Route Alias already exists";
                    }
                }
                // Flag is true when a clash message is already in errLabel; nothing is saved, and
                // the non-empty label keeps the popup open.
                if (Flag == false)
                {
                    strMultipleAreaID = (string)ViewState["TempUserArea"];
                    String strarea = (string)ViewState["OldAreas"];

                    if (!string.IsNullOrEmpty(strarea))
                    {
                        strArrAreaID = strarea.Split(',');
                    }
                    // A null or empty working list splits into a single empty element.
                    string newareas = (string)ViewState["TempUserArea"] ?? "";
                    string[] arrayToCompareNew = newareas.Split(',');
                    string sPacksToInsert = string.Empty;
                    string sPacksToDelete = string.Empty;
                    // Example: OldAreas "4,9" and TempUserArea "9,12" give sPacksToInsert "12" and
                    // sPacksToDelete "'4'"; with no old areas every working entry is marked for
                    // insert.
                    if (!string.IsNullOrEmpty(strarea))
                    {
                        foreach (string ObjArea in arrayToCompareNew)
                        {
                            int i = Array.IndexOf(strArrAreaID, ObjArea);
                            if (i == -1)
                            {
                                sPacksToInsert += ObjArea + ',';
                            }
                        }

                        foreach (string objPack in strArrAreaID)
                        {
                            int i = Array.IndexOf(arrayToCompareNew, objPack);
                            if (i == -1)
                            {
                                sPacksToDelete += "'" + objPack + "'" + ',';

                            }
                        }
                    }
                    else
                    {
                        foreach (string ObjArea in arrayToCompareNew)
                        {
                            sPacksToInsert += ObjArea + ',';
                        }
                    }
                    sPacksToInsert = sPacksToInsert.TrimEnd(',');
                    sPacksToDelete = sPacksToDelete.TrimEnd(',');


                    DataTable dtReports = new DataTable();
                    // Only when areas were removed does it fetch those mapping rows, whose
                    // InsertDate values feed the history rows written in the transaction.
                    if (sPacksToDelete != "")
                    {
                        DataSet dsReports = new DataSet();
                        cm = new OdbcCommand();
                        // RouteID is added before NewMethodInclause runs so it binds to the first
                        // marker, RouteID= ?; the IN-list parameters follow in the same order as
                        // their markers.
                        cm.Parameters.Add(new OdbcParameter("RouteID", OdbcType.Int)).Value = RouteID;
                        query1 = new StringBuilder();
                        queryParam = new StringBuilder();
                        query1.Clear();
                        // The quotes are stripped again so each ID binds as a plain parameter
                        // value, e.g. "'4','5'" becomes "4,5" and then the array ["4","5"].
                        sPacksToDelete = sPacksToDelete.Replace("'", "");
                        string[] arrayToCompare = sPacksToDelete.Split(',');
                        NewMethodInclause(queryParam, arrayToCompare, "RouteAreaID", OdbcType.VarChar);
                        // For two IDs the finished text reads RouteID= ? and RouteAreaID in( ?,? )
                        // across three lines.
                        query1.AppendLine("SELECT RouteAreaID,InsertDate FROM RouteAreaMapping where RouteID= ? and RouteAreaID in(");
                        query1.AppendLine(queryParam.ToString().TrimEnd(','));
                        query1.AppendLine(") ");
                        cm.CommandText = query1.ToString();
                        cm.Connection = con;
                        OdbcDataAdapter ad = new OdbcDataAdapter(cm);
                        ds = new DataSet();
                        ad.Fill(ds);
                        dsReports.Merge(ds);
                        if (dsReports.Tables.Count > 0)
                        {
                            dtReports = dsReports.Tables[0];
                        }
                        dsReports = null;
                    }
                    // Empty table when no areas were removed, so the history and delete loop in
                    // the edit transaction does nothing.
                    DataTable copyDtTable = dtReports.Copy();

                    // Cleared so the length checks below decide alone; when both fields are too
                    // long, the alias message replaces the name message.
                    errLabel.Text = "";
                    if (txtName.Text.Length > 50)
                    {
                        errLabel.ForeColor = Color.Red;
                        errLabel.Text = "Route Name not more than 50 characters.";
                    }
                    if (txtAlias.Text.Length > 20)
                    {
                        errLabel.ForeColor = Color.Red;
                        errLabel.Text = "Route Alias not more than 20 characters.";
                    }
                    if (errLabel.Text == "")
                    {
                        strMultipleAreaID = (string)ViewState["TempUserArea"];
                        // An empty working list blocks both add and edit with the "Area can not be
                        // blank" message.
                        if (!string.IsNullOrEmpty(strMultipleAreaID))
                        {
                            if ((Request.QueryString["id"] != ""))
                            {
                                RouteID = Request.QueryString["id"];
                                query = "";
                                if (chkActive.Checked)
                                {
                                    IsActive = true;
                                }
                                else
                                {
                                    IsActive = false;
                                }
                                // updatedOn comes from the server's getdate(); the parameters
                                // below are added in marker order Name, Alias, Active, UpdatedBy,
                                // ID.
                                query = "update RouteMaster set Name =?,Alias=?,Active=?,updatedOn=getdate(),UpdatedBy=? WHERE ID=?";

                                strValuesAfterChange = "RouteAreaID='" + strMultipleAreaID + "' and Name='" + txtName.Text + "' and  Alias='" + txtAlias.Text + "'"
                            + "and  Active = '" + IsActive + "' for ID ='" + RouteID + "' ";


                                if (query != "")
                                {
                                    {
                                        // New connection used only for this transaction; every
                                        // command in the block must use it and have Transaction
                                        // set.
                                        OdbcConnection odbc = new OdbcConnection();
                                        OdbcTransaction Transaction = null;
                                        String[] arrarelatedrawmaterial = sPacksToInsert.Split(',');

                                        try
                                        {
                                            {
                                                odbc.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                                                odbc.Open();
                                                Transaction = odbc.BeginTransaction();
                                                OdbcCommand cmd = new OdbcCommand(query, odbc);
                                                cmd.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = txtName.Text;
                                                cmd.Parameters.Add(new OdbcParameter("Alias", OdbcType.VarChar)).Value = txtAlias.Text;
                                                cmd.Parameters.Add(new OdbcParameter("Active", OdbcType.Bit)).Value = IsActive;
                                                cmd.Parameters.Add(new OdbcParameter("UpdatedBy", OdbcType.VarChar)).Value = (string)Session["UserId"];
                                                cmd.Parameters.Add(new OdbcParameter("ID", OdbcType.Int)).Value = RouteID;
                                                cmd.Transaction = Transaction;
                                                cmd.ExecuteNonQuery();

                                                // For each removed mapping, a history row is written
                                                // first and the mapping deleted second, inside the
                                                // transaction. FromDate keeps the mapping's original
                                                // InsertDate and DeletedOn is set to the current
                                                // server time.
                                                foreach (DataRow dr1 in copyDtTable.Rows)
                                                {

                                                    try
                                                    {
                                                        string sql1 = "insert into RouteAreaMappingHistory(RouteMasterID,RouteAreaID,InsertedBy,FromDate,DeletedOn)values(?,?,?,?,getdate())";
                                                        OdbcCommand cmd1 = new OdbcCommand(sql1, odbc);
                                                        cmd1.Parameters.Add(new OdbcParameter("RouteMasterID", OdbcType.VarChar)).Value = RouteID;
                                                        cmd1.Parameters.Add(new OdbcParameter("RouteAreaID", OdbcType.VarChar)).Value = dr1["RouteAreaID"];
                                                        cmd1.Parameters.Add(new OdbcParameter("InsertedBy", OdbcType.VarChar)).Value = (string)Session["UserId"];
                                                        cmd1.Parameters.Add(new OdbcParameter("FromDate", OdbcType.DateTime)).Value = dr1["InsertDate"];
                                                        cmd1.Transaction = Transaction;
                                                        cmd1.ExecuteNonQuery();
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // Rethrows to the outer catch, which rolls back the
                                                        // route update along with every mapping change.
                                                        throw;
                                                    }
                                                    try
                                                    {
                                                        query = " Delete from RouteAreaMapping where RouteId = ? and RouteAreaID= ? ";
                                                        cm = new OdbcCommand(query, odbc);
                                                        cm.Parameters.Add(new OdbcParameter("RouteId", OdbcType.Int)).Value = RouteID;
                                                        cm.Parameters.Add(new OdbcParameter("RouteAreaID", OdbcType.VarChar)).Value = dr1["RouteAreaID"];
                                                        cm.Transaction = Transaction;
                                                        cm.ExecuteNonQuery();
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        throw;
                                                    }
                                                }
                                                foreach (String strMultipleQuery in arrarelatedrawmaterial)//***Inserts
                                                {
                                                    // Skips empty entries; when no areas were added, the
                                                    // empty insert string splits into [""].
                                                    if (!string.IsNullOrEmpty(strMultipleQuery))
                                                    {
                                                        sql = "insert RouteAreaMapping(RouteID,RouteAreaID,InsertDate,InsertedBy) values(?,?,getdate(),?)";
                                                        cm = new OdbcCommand(sql, odbc);
                                                        cm.Parameters.Add(new OdbcParameter("RouteID", OdbcType.Int)).Value = RouteID;
                                                        cm.Parameters.Add(new OdbcParameter("RouteAreaID", OdbcType.VarChar)).Value = strMultipleQuery;
                                                        cm.Parameters.Add(new OdbcParameter("InsertedBy", OdbcType.VarChar)).Value = (string)Session["UserId"];
                                                        cm.Transaction = Transaction;
                                                        cm.ExecuteNonQuery();
                                                    }
                                                }
                                                Transaction.Commit();
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Rolling back undoes the update and all mapping
                                            // changes; the error text also skips the audit entry
                                            // and keeps the popup open.
                                            Transaction.Rollback();
                                            exp.WriteToLog("RouteDetails.aspx.cs :btnUpdate_Click while updating records to database", ex.Message);
                                            errLabel.Text = "Error while updating Route Master,Error : " + ex.Message;
                                        }
                                        finally
                                        {

                                            odbc.Close();
                                        }
                                    }

                                }
                                strValuesBeforeChanegs = (string)ViewState["ValuesBefore"];
                                // An audit entry is written only for an edit that committed; its
                                // text is the before string, " Changed to ", then the after
                                // string, stamped with the server's local time as MM/dd/yyyy
                                // HH:mm:ss.
                                if (errLabel.Text == "")
                                {
                                    strValuesAfterChange = strValuesBeforeChanegs + " Changed to " + strValuesAfterChange;
                                    areaObj.AddToAuditLog(System.Configuration.ConfigurationManager.AppSettings["ConnectionString"],
   Session.SessionID, (string)Session["UserId"], strValuesAfterChange,
   System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")
   );
                                }

                            }
                            else
                            {

                                if (chkActive.Checked)
                                {
                                    IsActive = true;
                                }
                                else
                                {
                                    IsActive = false;
                                }

                                // Insert and SELECT SCOPE_IDENTITY() run as one batch so
                                // ExecuteScalar can return the new route's identity;
                                // Convert.ToInt32 converts the numeric value it returns.
                                query = "insert into RouteMaster(Name,Alias,Active,InsertDate,InsertedBy,UpdatedOn,UpdatedBy) values(?,?,?,getdate(),?,?,?)SELECT SCOPE_IDENTITY();";

                                // In add mode every working ID becomes a mapping; no diff is
                                // needed because the route has none yet.
                                String[] arrarelatedrawmaterial = strMultipleAreaID.Split(',');
                                if (query != "")//***Inserts
                                {

                                    OdbcConnection odbc = new OdbcConnection();
                                    OdbcTransaction Transaction = null;
                                    try
                                    {
                                        odbc.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                                        odbc.Open();
                                        Transaction = odbc.BeginTransaction();
                                        OdbcCommand cmd = new OdbcCommand(query, odbc);
                                        cmd.Parameters.Add(new OdbcParameter("Name", OdbcType.VarChar)).Value = txtName.Text;
                                        cmd.Parameters.Add(new OdbcParameter("Alias", OdbcType.VarChar)).Value = txtAlias.Text;
                                        cmd.Parameters.Add(new OdbcParameter("Active", OdbcType.Bit)).Value = IsActive;
                                        cmd.Parameters.Add(new OdbcParameter("InsertedBy", OdbcType.VarChar)).Value = (string)Session["UserId"];
                                        // A new route stores NULL for both UpdatedOn and
                                        // UpdatedBy.
                                        cmd.Parameters.Add(new OdbcParameter("UpdatedOn", OdbcType.VarChar)).Value = DBNull.Value;
                                        cmd.Parameters.Add(new OdbcParameter("UpdatedBy", OdbcType.VarChar)).Value = DBNull.Value;
                                        cmd.Transaction = Transaction;
                                        object RouteIds = cmd.ExecuteScalar();
                                        ChildRouteID = Convert.ToInt32(RouteIds);

                                        // Each mapping uses the identity returned by the insert,
                                        // so the route and its mappings commit or roll back
                                        // together.
                                        foreach (String strMultipleQuery in arrarelatedrawmaterial)//***Inserts
                                        {
                                            sql = "insert RouteAreaMapping(RouteID,RouteAreaID,InsertDate,InsertedBy) values(?,?,getdate(),?)";
                                            OdbcCommand cmdArea = new OdbcCommand(sql, odbc);
                                            cmdArea.Parameters.Add(new OdbcParameter("RouteID", OdbcType.Int)).Value = ChildRouteID;
                                            cmdArea.Parameters.Add(new OdbcParameter("RouteAreaID", OdbcType.VarChar)).Value = strMultipleQuery;
                                            cmdArea.Parameters.Add(new OdbcParameter("InsertedBy", OdbcType.VarChar)).Value = (string)Session["UserId"];
                                            cmdArea.Transaction = Transaction;
                                            cmdArea.ExecuteNonQuery();
                                            cmdArea.Dispose();
                                        }
                                        Transaction.Commit();
                                        cmd.Dispose();
                                    }
                                    catch (Exception ex)
                                    {
                                        // Rollback removes the new route and any mappings already
                                        // inserted; add mode writes no audit entry.
                                        Transaction.Rollback();
                                        exp.WriteToLog("RouteDetails.aspx.cs :btnUpdate_Click while Adding records to database", ex.Message);
                                        errLabel.Text = "Error while creating Route Master,Error : " + ex.Message;
                                    }
                                    finally
                                    {

                                        odbc.Close();
                                    }
                                }
                            }
                        }
                        else
                        {
                            errLabel.Text = "Area can not be blank";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exp.WriteToLog("RouteDetails.aspx.cs :btnUpdate_Click", ex.Message);
                // Keeps any more specific message set earlier instead of overwriting it.
                if (errLabel.Text == "")
                {
                    errLabel.Text = "Error while creating Route Master,Error : " + ex.Message;
                }
            }
            finally
            {
                if (con != null)
                    con.Close();

                // An empty label means success: the script clicks the opener's btnSelectedRecord
                // and closes the popup. The early access-denied return comes before the try, so
                // this block does not run then.
                if (errLabel.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            // Closes the popup without saving; area changes held only in ViewState are discarded
            // with it.
            Response.Write("<script language='javascript'> {self.window.close();} </script>");
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            OdbcConnection odbc = new OdbcConnection();
            OdbcTransaction Transaction = null;
            try
            {
                RouteID = Request.QueryString["id"];
                // The route row and all of its mappings are deleted in one transaction, so both go
                // or neither does; unlike an edit, no history rows are written here.
                query = "Delete RouteMaster where id = ?";
                string query1 = "Delete from  RouteAreaMapping where RouteId = ?";
                if (query != "")
                {
                    {
                        odbc.ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
                        odbc.Open();
                        Transaction = odbc.BeginTransaction();
                        OdbcCommand cmd = new OdbcCommand(query, odbc);
                        // ODBC binds by position; the "@RouteID" name only labels the single
                        // parameter each command needs.
                        cmd.Parameters.AddWithValue("@RouteID", RouteID);
                        cmd.Transaction = Transaction;
                        cmd.ExecuteNonQuery();

                        OdbcCommand cmd1 = new OdbcCommand(query1, odbc);
                        cmd1.Parameters.AddWithValue("@RouteID", RouteID);
                        cmd1.Transaction = Transaction;
                        cmd1.ExecuteNonQuery();


                        cmd.Dispose();
                        cmd1.Dispose();
                        Transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // Transaction is still null when opening the connection failed, so rollback is
                // attempted only if one was started.
                if (Transaction != null)
                {
                    Transaction.Rollback();
                }
                exp.WriteToLog("RouteDetails.aspx.cs :btnDelete_Click", ex.Message);
                errLabel.Text = "Error while Deleting Route Master,Error : " + ex.Message;
            }
            finally
            {
                odbc.Close();

                // Same success rule as the save handler: an empty label refreshes the opener and
                // closes the popup.
                if (errLabel.Text == "")
                {
                    Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                    Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
                }
            }

        }

        protected void btnAddArea_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            string TempUserAreaLocationTS = "";
            // The entry is null until Page_Load has stored a list, so the working list starts from
            // an empty string.
            if (ViewState["TempUserArea"] != null)
            {
                TempUserAreaLocationTS = (string)ViewState["TempUserArea"];
            }
            // txtAreaName and txtAreaID are expected to hold the chosen area; an empty name shows
            // the selection message instead.
            if (txtAreaName.Text != "")
            {
                ListItem liArea = new ListItem();
                liArea.Text = txtAreaName.Text;
                liArea.Value = txtAreaID.Text;
                // Duplicate check on the ID: with "4,9", adding 9 changes nothing, while adding 12
                // adds a list item and makes the list "4,9,12"; the text boxes are cleared in both
                // cases.
                if (Array.IndexOf(TempUserAreaLocationTS.Split(','), liArea.Value) == -1)
                {
                    lstArea.Items.Add(liArea);
                    if (Array.IndexOf(TempUserAreaLocationTS.Split(','), liArea.Value) == -1)
                    {
                        if (TempUserAreaLocationTS == "")
                        {
                            TempUserAreaLocationTS = liArea.Value;
                        }
                        else
                        {
                            TempUserAreaLocationTS = TempUserAreaLocationTS + "," + liArea.Value;
                        }

                        ViewState["TempUserArea"] = TempUserAreaLocationTS;
                    }
                }
                txtAreaName.Text = "";
                txtAreaID.Text = "";
            }
            else
            {
                errLabel.Text = "Please Select Area from AreaTree";
            }
        }

        protected void btnRemoveArea_Click(object sender, EventArgs e)
        {
            if (isAccessDenied)
            {
                return;
            }
            // A null list becomes "", which splits into one empty element.
            string TempRemoveString = (string)ViewState["TempUserArea"] ?? "";
            string LabelID = "";
            LabelID = txtAreaID.Text;
            string[] desstring = TempRemoveString.Split(',');
            TempRemoveString = "";

            // Without a selected item nothing changes, neither the list box nor ViewState.
            if (lstArea.SelectedIndex != -1)
            {
                ListItem li = lstArea.SelectedItem;
                lstArea.Items.Remove(li);
                // Rebuilds the list without the selected value, dropping every occurrence, e.g.
                // removing 9 from "4,9,12" gives "4,12".
                for (int i = 0; i < desstring.Length; i++)
                {
                    if (desstring[i] != li.Value)
                    {
                        if (TempRemoveString == "")
                        {
                            // The picker boxes are cleared when they still hold the removed area's
                            // ID; this check runs only while the first kept ID is being written.
                            if (LabelID == li.Value)
                            {
                                txtAreaID.Text = "";
                                txtAreaName.Text = " ";
                            }
                            TempRemoveString = desstring[i].ToString();
                        }
                        else
                        {
                            TempRemoveString = TempRemoveString + "," + desstring[i].ToString();
                        }

                    }
                }
                // Only ViewState changes here; the database is updated when Save is clicked.
                ViewState["TempUserArea"] = TempRemoveString;
            }
        }

        /// <summary>
        /// Appends one "?," per element and adds a matching parameter named obj plus its index
        /// (RouteAreaID0, RouteAreaID1, ...) to the shared cm field. The caller must assign cm and
        /// add the parameters for any earlier markers first, then trim the trailing comma; e.g.
        /// three IDs add "?,?,?," and three parameters.
        /// </summary>
        private void NewMethodInclause(StringBuilder queryParam, Object[] arr, string obj, OdbcType type)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                queryParam.Append("?,");
                cm.Parameters.Add(new OdbcParameter(obj + i, type)).Value = arr[i];
            }
        }
    }
}
