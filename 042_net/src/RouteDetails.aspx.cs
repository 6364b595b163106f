/*
 * Runs a pop-up page for adding, editing and deleting one route and the list of areas mapped to
 * it. On first load it turns the user's role XML file into a flat list of permission names that
 * enable the buttons, then loads the route row and its area IDs when an id is given. The working
 * area list is kept in ViewState as a comma-separated ID string ("TempUserArea"), which the add
 * and remove buttons change and the save button compares against the list as loaded ("OldAreas").
 * Save and delete run their SQL in one ODBC transaction each. On success they make the opener page
 * refresh itself and then close this window.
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
using System.Xml;
using System.Data.Odbc;
using System.Drawing;

public partial class RouteDetails : System.Web.UI.Page
{
    /// <summary>
    /// Shared helper whose FillDictionary and ReturnScaler run a query string against a connection
    /// string and return a DataSet or a scalar as text.
    /// </summary>
    GenClass objGen = new GenClass();
    Export exp = new Export();
    string RouteID = "";
    /// <summary>
    /// Comma-separated area IDs for the route, for example "3,5,7", built in Page_Load and reread
    /// from ViewState in btnUpdate_Click.
    /// </summary>
    String strMultipleAreaID = String.Empty;
    /// <summary>
    /// Text form of the route before editing, stored in ViewState and later joined with the new
    /// values for the audit log.
    /// </summary>
    String strValuesBeforeChanegs = String.Empty;
    String strValuesAfterChange = String.Empty;
    AreaTree areaObj = new AreaTree();
    string query = "";
    String strConn = "";
    String strSqlConn = "";
    string strLoginId = "";
    bool isLevel;
    DateTime datetime;
    /// <summary>
    /// Command reused by Page_Load for the route query; it is replaced with a new command for each
    /// area lookup.
    /// </summary>
    OdbcCommand cm = new OdbcCommand();
    /// <summary>
    /// Built from the ODBC connection string on every request, but only opened on a first load that
    /// has an id.
    /// </summary>
    OdbcConnection con;
    bool IsActive;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Page_Load reads the ODBC settings and login on every request, postbacks included, so
            // the fields are set before any button handler runs.
            strConn = ConfigurationSettings.AppSettings["connectionstring"];
            strSqlConn = ConfigurationSettings.AppSettings["SqlConnectionString"];
            strLoginId = (string)Session["LoginId"];

            con = new OdbcConnection(strConn);
            // Clearing the label matters because the button handlers use an empty errLabel to mean
            // success.
            errLabel.Text = "";


            if (!this.Page.IsPostBack)
            {
                txtName.Focus();
                this.ViewState["isLevel"] = null;
                // The role file is named after the login ID, for example a login "abc" reads
                // treeimgs\abcRoleAccess.XML under the site root. A missing file throws, and the
                // outer catch shows the error.
                XmlTextReader xreader = new XmlTextReader(HttpContext.Current.Server.MapPath("treeimgs\\" + (string)Session["LoginId"] + "RoleAccess.XML"));
                // Whitespace-only text nodes are skipped so that AddWithChildren adds only real
                // node values to lbNodes.
                xreader.WhitespaceHandling = WhitespaceHandling.None;
                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(xreader);
                xreader.Close();
                XmlNode xnod = xdoc.DocumentElement;
                AddWithChildren(xnod, 1);
                // Each permission name found in the role file enables its button. Add or Update
                // enables btnUpdate and Delete enables btnDelete, so a user with neither sees both
                // disabled.
                foreach (ListItem li in lbNodes.Items)
                {
                    switch (li.ToString())
                    {
                        case "Route - Add":
                        case "Route - Update":
                            btnUpdate.Enabled = true;
                            break;
                        case "Route - Delete":
                            btnDelete.Enabled = true;
                            break;
                    }
                }
                // Only an id that is exactly the empty string chooses add mode in the else branch;
                // any other value loads that route for editing.
                if (Request.QueryString["id"] != "")
                {
                    RouteID = Request.QueryString["id"];
                    con.Open();
                    cm.Connection = con;
                    Session["ErrorPosition"] = "Before SELECT Query";
                    // SqlText doubles single quotes so the id stays inside the quoted literal, for
                    // example 4'2 becomes 4''2.
                    cm.CommandText = "select Name, Alias, Active from RouteMaster where Id = '" + SqlText((string)Request.QueryString["id"]) + "'";
                    OdbcDataReader dr = cm.ExecuteReader();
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
                            // The cast needs a non-null bit column. A DBNull value makes it throw
                            // into the catch below, which logs the error and leaves chkActive as
                            // it was.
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
                        catch (Exception lx)
                        {
                            exp.WriteToLog("RouteDetails.aspx.cs :Page_Load while binding data to controls ", lx.Message);
                        }
                    }


                    // Reads every mapping row for the route. The loop below joins the RouteAreaID
                    // values with commas, so IDs 3, 5 and 7 give "3,5,7" and no rows give "".
                    DataSet ds = objGen.FillDictionary(strConn, "select  RouteID,RouteAreaID,InsertDate from RouteAreaMapping where RouteId = '" + SqlText((string)Request.QueryString["id"]) + "'");
                    if (ds.Tables.Count > 0)
                    {
                        strMultipleAreaID = ""; // init to empty string
                        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                        {
                            if (strMultipleAreaID != "")
                            {
                                strMultipleAreaID = strMultipleAreaID + "," + ds.Tables[0].Rows[i]["RouteAreaID"].ToString();
                            }
                            else
                            {
                                strMultipleAreaID = ds.Tables[0].Rows[i]["RouteAreaID"].ToString();
                            }
                        }
                    }
                    // The mapping rows themselves are kept in ViewState under "AreaIDToDelete".
                    this.ViewState["AreaIDToDelete"] = ds.Tables[0];
                    // The bool is formatted as True or False, so this text reads like
                    // RouteAreaID='3,5' and Name='X' and Alias='Y'and Active = 'True' for ID ='4'.
                    strValuesBeforeChanegs = "RouteAreaID='" + strMultipleAreaID + "'  and Name='" + txtName.Text + "' and  Alias='" + txtAlias.Text + "'and  Active = '" + IsActive + "' for ID ='" + RouteID + "' ";
                    this.ViewState["ValuesBeforeChanges"] = strValuesBeforeChanegs;
                    // Both keys start with the same list. "TempUserArea" changes as areas are
                    // added or removed, while "OldAreas" keeps the loaded list for the comparison
                    // in btnUpdate_Click.
                    this.ViewState["TempUserArea"] = strMultipleAreaID;
                    this.ViewState["OldAreas"] = strMultipleAreaID;
                    if (!string.IsNullOrEmpty(strMultipleAreaID))
                    {
                        try
                        {
                            string[] strarr = strMultipleAreaID.Split(new Char[] { ',' });
                            foreach (string str in strarr)
                            {
                                // The previous reader must be closed before the next command runs
                                // on the same connection, because ADO.NET allows only one open
                                // reader per connection.
                                dr.Close();
                                cm = new OdbcCommand();
                                cm.Connection = con;
                                // Each area ID is looked up separately to get its display name. A
                                // list item is added for each row returned, and an ID with no row
                                // adds nothing.
                                cm.CommandText = " select Area ,Areaid from AreaParentList where Areaid ='" + SqlText(str) + "'";
                                dr = cm.ExecuteReader();

                                while (dr.Read())
                                {
                                    ListItem lstItm = new ListItem();
                                    lstItm.Text = dr["Area"].ToString();
                                    lstItm.Value = dr["areaId"].ToString();
                                    lstArea.Items.Add(lstItm);
                                }
                            }
                        }
                        catch (Exception lx)
                        {
                            exp.WriteToLog("RouteDetails.aspx.cs :Page_Load while binding data to controls  in if(strMultipleAreaID) is blank or not  ", lx.Message);
                        }
                    }
                }

                else
                {
                    // Add mode relabels the save button, hides delete and starts with the route
                    // active.
                    btnUpdate.Text = "Add";
                    btnDelete.Visible = false;
                    chkActive.Checked = true;
                }

                this.ViewState["isLevel"] = isLevel;
            }

        }
        catch (Exception ex)
        {
            exp.WriteToLog("RouteDetails.aspx.cs :Page_Load", ex.Message);
            errLabel.Text = "Error while loading Route Master,Error : " + ex.Message;
        }
        finally
        {
            // Runs on every request. Closing a connection that was never opened causes no error,
            // so postbacks pass through here too.
            if (con != null)
                con.Close();
        }
    }

    /// <summary>
    /// Walks the XML tree depth-first. It adds the Value of each node that has one, which in
    /// practice is text content because element nodes have a null Value, so &lt;r&gt;&lt;p&gt;Route
    /// - Add&lt;/p&gt;&lt;/r&gt; adds "Route - Add". intLevel grows by one per level of depth.
    /// </summary>
    private void AddWithChildren(XmlNode xnod, int intLevel)
    {
        string str = new string(' ', 2 * intLevel);
        if (xnod.Value != null)
        {
            lbNodes.Items.Add(xnod.Value);
        }

        if (xnod.NodeType == XmlNodeType.Element)
        {
            XmlNamedNodeMap xAttrColl = xnod.Attributes;
            foreach (XmlNode attr in xAttrColl)
            {

            }
            if (xnod.HasChildNodes)
            {
                // Children are visited in document order through NextSibling, so lbNodes lists
                // permissions in the order they appear in the file.
                for (XmlNode subnod = xnod.FirstChild; subnod != null; subnod = subnod.NextSibling)
                {
                    AddWithChildren(subnod, intLevel + 1);
                }
            }
        }
    }

    /// <summary>
    /// Saves the route in three stages: duplicate checks, length and area checks, then the add or
    /// edit transaction. Each failed check writes errLabel and stops there, and the finally block
    /// closes the window only if errLabel is still empty.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        string sql = "";
        int newRouteID = 0;
        string[] strOldArr = null;
        bool blnExit = false;
        string strName = string.Empty;
        string strAlias = string.Empty;
        string AddQuery = string.Empty;
        int iCount = 0;
        string sqlCount = string.Empty;
        try
        {
            #region for duplicate id
            strName = txtName.Text;
            strAlias = txtAlias.Text;
            RouteID = Request.QueryString["id"];

            if (Request.QueryString["id"] != "")
            {
                // When editing, the route's own id is excluded so that saving an unchanged name
                // does not count as a duplicate.
                AddQuery = "select count(*) from routemaster where Name = '" + SqlText(strName) + "' and Id <> '" + SqlText(RouteID) + "'";
            }

            else
            {
                AddQuery = "select count(*) from routemaster where Name = '" + SqlText(strName) + "'";
            }            

            sqlCount = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], AddQuery);

            // ReturnScaler returns text. An empty result leaves iCount at 0, which counts as no
            // duplicate.
            if (sqlCount.Trim() != "")
            {
                iCount = Convert.ToInt32(sqlCount.Trim());
            }
            if (iCount > 0)
            {
                blnExit = true;
                errLabel.Text = "Route already exists";
            }
            else
            {
                // The alias is checked only when the name is free, so at most one duplicate
                // message is shown.
                if (Request.QueryString["id"] != "")
                {
                    AddQuery = "select count(*) from routemaster where Alias = '" + SqlText(strAlias) + "' and Id <> '" + SqlText(RouteID) + "'";
                }

                else
                {
                    AddQuery = "select count(*) from routemaster where Alias = '" + SqlText(strAlias) + "'";
                }

                sqlCount = objGen.ReturnScaler(ConfigurationSettings.AppSettings["ConnectionString"], AddQuery);

                if (sqlCount.Trim() != "")
                {
                    iCount = Convert.ToInt32(sqlCount.Trim());
                }
                if (iCount > 0)
                {
                    blnExit = true;
                    errLabel.Text = "Route Alias already exists";
                }
            }
            #endregion
            if (!blnExit)
            {
                // The area lists come from ViewState, so they reflect every add and remove click
                // since the page was first loaded.
                strMultipleAreaID = (string)this.ViewState["TempUserArea"];

                string oldarea = (string)this.ViewState["OldAreas"];
                if (!string.IsNullOrEmpty(oldarea))
                    strOldArr = oldarea.Split(new Char[] { ',' });
                #region Logic for Deleteting Old areas and inserting New ARes..
                string area = (string)this.ViewState["TempUserArea"];
                String[] Area = area.Split(new Char[] { ',' });
                string strAreasToDeleted = string.Empty;
                string strAreasNotToDeleted = string.Empty;
                // Compares the current and loaded lists. With OldAreas "3,5,7" and TempUserArea
                // "5,7,9", strAreasToDeleted becomes "9" (new areas to insert) and
                // strAreasNotToDeleted becomes "'3'" (removed areas, quoted for the IN clause).
                if (!string.IsNullOrEmpty(oldarea))
                {
                    foreach (String strDelArea in Area)
                    {
                        int index = Array.IndexOf(strOldArr, strDelArea);
                        if (index == -1)
                            strAreasToDeleted = strAreasToDeleted + strDelArea + ',';

                    }
                    foreach (String strExistingarea in strOldArr)
                    {
                        int index = Array.IndexOf(Area, strExistingarea);
                        if (index == -1)
                            strAreasNotToDeleted = strAreasNotToDeleted + "'" + SqlText(strExistingarea) + "'" + ',';

                    }
                }
                else
                {
                    // With no loaded areas, as in add mode, every current area counts as new.
                    foreach (String strNewArea in Area)
                        strAreasToDeleted = strAreasToDeleted + strNewArea + ',';
                }
                // The trailing comma left by the loops is trimmed, so "9," becomes "9" and "'3',"
                // becomes "'3'".
                strAreasToDeleted = strAreasToDeleted.TrimEnd(new Char[] { ',' });
                strAreasNotToDeleted = strAreasNotToDeleted.TrimEnd(new Char[] { ',' });

                // Fetches the original InsertDate of each removed area so its history row can
                // record when the mapping began.
                DataSet dsPrevInsertDateAreas = objGen.FillDictionary(strConn, "select RouteAreaID,InsertDate from RouteAreaMapping where RouteAreaID in(" + strAreasNotToDeleted + ") and RouteID='" + SqlText(RouteID) + "'");
                DataTable dtPrevInsertedDate = new DataTable();
                if (dsPrevInsertDateAreas.Tables.Count > 0)
                {
                    dtPrevInsertedDate = dsPrevInsertDateAreas.Tables[0];
                }
                dsPrevInsertDateAreas = null;
                #endregion
                errLabel.Text = "";

                // Both length checks run, so if both fields are too long the alias message
                // replaces the name message.
                if (txtName.Text.Length > 50)
                {
                    errLabel.ForeColor = System.Drawing.Color.Red;
                    errLabel.Text = "Route Name not more than 50 characters.";
                }
                if (txtAlias.Text.Length > 20)
                {
                    errLabel.ForeColor = System.Drawing.Color.Red;
                    errLabel.Text = "Route Alias not more than 20 characters.";
                }

                if (errLabel.Text == "")
                {
                    strMultipleAreaID = (string)this.ViewState["TempUserArea"];
                    // A route must keep at least one area. An empty list shows "Area can not be
                    // blank" and nothing is written.
                    if (!string.IsNullOrEmpty(strMultipleAreaID))
                    {
                        query = "";

                        //for Edit
                        if (Request.QueryString["id"] != "")
                        {
                            RouteID = Request.QueryString["id"];
                            //check For Active Check Box
                            if (chkActive.Checked == true)
                            {
                                IsActive = true;
                            }
                            else
                            {
                                IsActive = false;
                            }
                            query = "update RouteMaster set Name = ";
                            // Active gets 'True' or 'False' as a quoted string, which SQL Server
                            // converts to a bit column.
                            query = query + " '" + SqlText(txtName.Text) + "', Alias='" + SqlText(txtAlias.Text) + "', Active = '" + IsActive + "' ";
                            query = query + " , updatedOn=getdate(),UpdatedBy = '" + Session["UserId"] + "' ";
                            query = query + " WHERE ID ='" + SqlText(RouteID) + "'";
                            // Uses the same format as the text built in Page_Load, so the audit
                            // entry reads as a before-and-after pair.
                            strValuesAfterChange = "RouteAreaID='" + strMultipleAreaID + "' and Name='" + txtName.Text + "' and  Alias='" + txtAlias.Text + "'and  Active = '" + IsActive + "' for ID ='" + RouteID + "' ";
                            if (query != "")
                            {
                                OdbcConnection cnn = new OdbcConnection();
                                OdbcTransaction tr = null;
                                string[] strDeleteAreas = strAreasToDeleted.Split(new Char[] { ',' });
                                try
                                {
                                    cnn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                                    cnn.Open();
                                    // The route update, history inserts, mapping deletes and new
                                    // inserts all share this transaction, so a failure anywhere
                                    // rolls every step back.
                                    tr = cnn.BeginTransaction();
                                    OdbcCommand cmd = new OdbcCommand(query, cnn);
                                    cmd.Transaction = tr;
                                    cmd.ExecuteNonQuery();

                                    // For each removed area, a history row and the mapping delete
                                    // are sent as one batch separated by ";", so the history is
                                    // written just before the row goes.
                                    foreach (DataRow dr in dtPrevInsertedDate.Rows)
                                    {
                                        string sqlStmtHist = "insert into RouteAreaMappingHistory(RouteMasterID,RouteAreaID,InsertedBy," +
                    "FromDate,DeletedOn)values('" + SqlText(RouteID) + "','" + dr["RouteAreaID"] + "','" + Session["UserId"] +
                    "','" + dr["InsertDate"] + "',getdate() )";

                                        query = " Delete from RouteAreaMapping where RouteId ='" + SqlText(RouteID) + "' and RouteAreaID='" + dr["RouteAreaID"] + "' ";
                                        sqlStmtHist = sqlStmtHist + ";" + query;
                                        cmd = new OdbcCommand(sqlStmtHist, cnn);
                                        cmd.Transaction = tr;
                                        cmd.ExecuteNonQuery();
                                    }

                                    foreach (string str in strDeleteAreas)
                                    {
                                        // Splitting an empty string yields one empty entry, so
                                        // this check skips the insert when no new areas were
                                        // added.
                                        if (!string.IsNullOrEmpty(str))
                                        {
                                            sql = "insert RouteAreaMapping(RouteID,RouteAreaID,InsertDate,InsertedBy) values('" + SqlText(RouteID) + "','" + SqlText(str) + "',getdate(),'" + Session["UserId"] + "')";
                                            cmd = new OdbcCommand(sql, cnn);
                                            cmd.Transaction = tr;
                                            cmd.ExecuteNonQuery();
                                        }
                                    }
                                    tr.Commit();
                                }
                                catch (Exception lx)
                                {
                                    errLabel.Text = "Error while updating Route Master,Error : " + lx.Message;
                                    // Rollback in the catch undoes any statements already run.
                                    // errLabel is set first, so the window stays open with the
                                    // message.
                                    tr.Rollback();
                                    exp.WriteToLog("RouteDetails.aspx.cs :btnUpdate_Click while updating records to database", lx.Message);
                                }
                                finally
                                {
                                    cnn.Close();
                                }
                            }
                            strValuesAfterChange = (string)this.ViewState["ValuesBeforeChanges"] + " Changed to " + strValuesAfterChange;
                            // The audit entry is written only after a commit that raised no error.
                            if (errLabel.Text == "")
                                areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID,
                                    (string)Session["UserId"], strValuesAfterChange, DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        }
                        //for Add New Route
                        else
                        {
                            if (chkActive.Checked == true)
                            {
                                IsActive = true;
                            }
                            else
                            {
                                IsActive = false;
                            }
                            // The insert and SELECT SCOPE_IDENTITY() run as one batch, so
                            // ExecuteScalar returns the identity created by this insert. The
                            // values fill RouteMaster's columns by position, and the last two are
                            // null.
                            query = "insert into RouteMaster values('" + SqlText(txtName.Text) + "','" + SqlText(txtAlias.Text) + "','" + IsActive + "',getdate(),'" + Session["UserId"] + "',null,null)SELECT SCOPE_IDENTITY();";

                            string[] strArry = null;
                            strArry = strMultipleAreaID.Split(new Char[] { ',' });

                            if (query != "")
                            {
                                OdbcConnection cnn = new OdbcConnection();
                                OdbcTransaction tr = null;
                                try
                                {
                                    cnn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                                    cnn.Open();
                                    tr = cnn.BeginTransaction();
                                    OdbcCommand cmd = new OdbcCommand(query, cnn);
                                    cmd.Transaction = tr;
                                    Object returnValue = cmd.ExecuteScalar();

                                    // SCOPE_IDENTITY returns a numeric value, which is converted
                                    // to int for the mapping inserts.
                                    newRouteID = Convert.ToInt32(returnValue);

                                    // In add mode every listed area is inserted with the new route
                                    // ID, inside the same transaction as the route row.
                                    foreach (string str in strArry)
                                    {
                                        //For Insert
                                        sql = "insert RouteAreaMapping(RouteID,RouteAreaID,InsertDate,InsertedBy) values('" + newRouteID + "','" + SqlText(str) + "',getdate(),'" + Session["UserId"] + "')";
                                        cmd = new OdbcCommand(sql, cnn);
                                        cmd.Transaction = tr;
                                        cmd.ExecuteNonQuery();
                                    }
                                    tr.Commit();
                                    cmd.Dispose();
                                }
                                catch (Exception lx)
                                {
                                    errLabel.Text = "Error while creating Route Master,Error : " + lx.Message;
                                    tr.Rollback();
                                    exp.WriteToLog("RouteDetails.aspx.cs :btnUpdate_Click while Adding records to database", lx.Message);
                                }
                                finally
                                {
                                    cnn.Close();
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
            // An earlier, more specific message is kept. Only an unexpected error with an empty
            // label gets the generic text.
            if (errLabel.Text == "")
            {
                errLabel.Text = "Error while creating Route Master,Error : " + ex.Message;
            }
        }
        finally
        {
            // Success is judged only by an empty errLabel. The scripts click the opener's
            // btnSelectedRecord to refresh its list and then close this pop-up, and they run in
            // that order.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }

    protected void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the pop-up without saving and without refreshing the opener.
        Response.Write("<script language='javascript'> {self.window.close();} </script>");
    }
    /// <summary>
    /// Deletes the route row and all its area mappings in one transaction, so a failure in either
    /// statement removes neither.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        OdbcConnection cnn = new OdbcConnection();
        OdbcTransaction tr = null;
        try
        {
            RouteID = Request.QueryString["id"];
            query = "Delete RouteMaster where id ='" + SqlText(RouteID) + "'";
            string queryRouteArea = "Delete from  RouteAreaMapping where RouteId = '" + SqlText(RouteID) + "'";


            if (query != "")
            {
                cnn.ConnectionString = System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"];
                cnn.Open();
                tr = cnn.BeginTransaction();
                OdbcCommand cmd = new OdbcCommand(query, cnn);
                cmd.Transaction = tr;
                cmd.ExecuteNonQuery();

                OdbcCommand cmd1 = new OdbcCommand(queryRouteArea, cnn);
                cmd1.Transaction = tr;
                cmd1.ExecuteNonQuery();

                cmd.Dispose();
                cmd1.Dispose();
                // The commands are disposed before the commit, which still applies both deletes
                // because the transaction stays open on the connection.
                tr.Commit();
            }
        }
        catch (Exception ex)
        {
            tr.Rollback();
            exp.WriteToLog("RouteDetails.aspx.cs :btnDelete_Click", ex.Message);
            errLabel.Text = "Error while Deleting Route Master,Error : " + ex.Message;
        }
        finally
        {
            // Uses the same success rule as save. With an empty errLabel the opener refreshes and
            // the window closes, and on failure the message stays visible.
            if (errLabel.Text == "")
            {
                Response.Write("<script language='javascript' type='text/javascript'> {window.opener.document.getElementById('btnSelectedRecord').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.window.close(); }</script>");
            }
        }
    }
    /// <summary>
    /// Adds the area picked in the tree, whose name and ID arrive in txtAreaName and txtAreaID, to
    /// both the list box and the ViewState ID string. An ID already in the string is ignored, so
    /// with "3,5" adding 5 changes nothing and adding 9 gives "3,5,9".
    /// </summary>
    protected void btnAddArea_Click(object sender, EventArgs e)
    {
        string str = "";

        if (this.ViewState["TempUserArea"] != null)
            str = (string)this.ViewState["TempUserArea"];
        if (txtAreaName.Text != "")
        {
            ListItem lstItm = new ListItem();
            lstItm.Text = txtAreaName.Text;
            lstItm.Value = txtAreaID.Text;
            if (Array.IndexOf(str.Split(new Char[] { ',' }), lstItm.Value) == -1)
            {
                lstArea.Items.Add(lstItm);
                {
                    if (Array.IndexOf(str.Split(new Char[] { ',' }), lstItm.Value) == -1)
                    {


                        // The first ID is stored without a leading comma so that later Split calls
                        // yield only real IDs.
                        if (str == "")
                        {
                            str = lstItm.Value;
                        }
                        else
                        {
                            str = str + "," + lstItm.Value;
                        }

                        this.ViewState["TempUserArea"] = str;
                    }
                }
            }

            // The picker boxes are cleared whether or not the area was new, so the same pick
            // cannot be submitted twice by accident.
            txtAreaName.Text = "";
            txtAreaID.Text = "";
        }
        else
        {
            errLabel.Text = "Please Select Area from AreaTree";
        }
    }
    /// <summary>
    /// Removes the selected list-box area and rebuilds the ViewState string from the remaining IDs.
    /// For example "3,5,9" with 5 selected becomes "3,9". With nothing selected, neither the list
    /// box nor ViewState changes.
    /// </summary>
    protected void btnRemoveArea_Click(object sender, EventArgs e)
    {


        // The ?? guard covers a page where no area was ever loaded or added, so Split always has a
        // string to work on.
        string str = (string)this.ViewState["TempUserArea"] ?? "";
        string strAreaID = txtAreaID.Text;
        string[] strArry = str.Split(new Char[] { ',' });
        ListItem lstItm = new ListItem();
        str = "";
        if (lstArea.SelectedIndex != -1)
        {
            lstItm = lstArea.SelectedItem;

            lstArea.Items.Remove(lstItm);
            for (int i = 0; i < strArry.Length; i++)
            {

                if (!(strArry[i] == lstItm.Value))
                {
                    if (str == "")
                    {
                        // This check runs only when the first remaining ID is written. If the
                        // picker still holds the removed area, the picker boxes are cleared, with
                        // txtAreaName set to a single space.
                        if (strAreaID == lstItm.Value)
                        {
                            txtAreaID.Text = "";
                            txtAreaName.Text = " ";
                        }
                        str = strArry[i].ToString();
                    }
                    else
                    {
                        str = str + "," + strArry[i].ToString();
                    }
                }

            }
            this.ViewState["TempUserArea"] = str;

        }
    }

    /// <summary>
    /// Doubles each single quote so a value stays inside a quoted SQL literal, for example O'Neil
    /// becomes O''Neil. A null value becomes an empty string, so callers never need their own null
    /// check.
    /// </summary>
    private static string SqlText(string value)
    {
        return value == null ? "" : value.Replace("'", "''");
    }
}
