/*
 * Maintains one AreaUserRelevance row, which ties a sales rep name to a region and a state, in a
 * window opened by another page. On first view, Page_Load looks up which area-level columns stand
 * for region and state and keeps those names in view state. With no Id in the query string it
 * shows empty lists for an insert; with an Id it loads that row and preselects its values for an
 * edit or delete. Insert and edit refuse a name already held for the same region and state,
 * checked through CountUserRelevance. Each change writes audit text through AddToAuditLog and, on
 * success, clicks btnGo in the opener window and closes itself. Picking a region refills the state
 * list through FillStatesOfRegion.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Configuration;
using System.Data;


public partial class AreaUserRelevanceDetails : System.Web.UI.Page
{
    /// <summary>
    /// Connection string from the ConnectionString app setting, used by every query on this page.
    /// </summary>
    private string strCon = ConfigurationManager.AppSettings["ConnectionString"];
    /// <summary>
    /// A new page object is built for each request, so these fields only hold values within one
    /// request. Anything needed after a postback is kept in view state instead.
    /// </summary>
    private string strRegionId = string.Empty; private string strStateId = string.Empty; private string strUserName = string.Empty; private string strcommandText = string.Empty;
    private string valuesBeforeOperation = string.Empty; private string ValuesAfterOperation = string.Empty;
    /// <summary>
    /// Column-name stems for the region and state levels. They are spliced into the SQL as column
    /// names, with "ID" appended when the id column is wanted. They are read on first view and
    /// restored from view state by later handlers.
    /// </summary>
    string regionToGet = string.Empty; string districtToGet = string.Empty;
    GenClass genObj = new GenClass(); Export exp = new Export(); DataSet ds = new DataSet(); AreaTree areaObj = new AreaTree();
    /// <summary>
    /// ID is the AreaUserRelevance row being edited or deleted; rowUpdates is the row count from
    /// the last update or delete.
    /// </summary>
    private int ID; private int rowUpdates;

    /// <summary>
    /// Shared connection and command, replaced with new objects in each handler that uses them.
    /// </summary>
    OdbcConnection connOdbc; OdbcCommand cmdOdbc;
    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection conn = new OdbcConnection(strCon);

        // The level lookups and list filling run only on first view, not on postbacks.
        if (!(IsPostBack))
        {
            // The Settings row named AreaUserRelevanceRegion holds a sequence number. The
            // AreaLevelSequence row with that SeqNo gives the level name used as the region column
            // stem; the next lookup does the same for the state stem.
            strcommandText = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceRegion')";
            regionToGet = genObj.ReturnScaler(strCon, strcommandText);
            // Stored so the edit branch below and the region handler can rebuild their queries on
            // later requests.
            ViewState["regionToGet"] = regionToGet;
            strcommandText = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceState')";
            districtToGet = genObj.ReturnScaler(strCon, strcommandText);
            ViewState["districtToGet"] = districtToGet;

            lblRegion.Text = "Region";
            lblState.Text = "State";
            btnInsert.Visible = true;
            btnEdit.Visible = false;

            btnDelete.Visible = false;
            // An Id in the query string switches the page into edit/delete mode.
            if (!(string.IsNullOrEmpty(Request.QueryString["Id"])))
            {
                ID = Convert.ToInt32(Request.QueryString["Id"]);
                // Edit and delete read the record id from this page's view state, not from the
                // query string, so it must be stored while the page is first shown.
                Session["idToEdit"] = ID;
                ViewState["idToEdit"] = ID;
            }
            if ((string.IsNullOrEmpty(Request.QueryString["Id"])))
            {
                try
                {
                    btnInsert.Visible = true;

                    // The region list uses the "<stem>ID" column as its value and the stem column
                    // as its text. The placeholder inserted at index 0 means a real choice always
                    // has SelectedIndex greater than 0, which every handler tests.
                    strcommandText = "select distinct " + regionToGet + "ID as ID," + regionToGet + " as Name  from AreaLevelMaster";
                    ds = genObj.FillDictionary(strCon, strcommandText);
                    ddlRegion.DataSource = ds;
                    ddlRegion.DataValueField = "ID";
                    ddlRegion.DataTextField = "Name";
                    ddlRegion.DataBind();
                    ddlRegion.Items.Insert(0, " Select Region");
                    ddlRegion.SelectedIndex = 0;

                    // This unfiltered state list uses the state column itself as both value and
                    // text. The region-filtered list elsewhere uses the "<stem>ID" column as its
                    // value.
                    strcommandText = "select distinct " + districtToGet + " as ID," + districtToGet + " as Name from AreaLevelMaster order by " + districtToGet + " ";
                    ds = genObj.FillDictionary(strCon, strcommandText);
                    ddlState.DataSource = ds;
                    ddlState.DataValueField = "ID";
                    ddlState.DataTextField = "Name";
                    ddlState.DataBind();
                    ddlState.Items.Insert(0, " Select State");
                    ddlState.SelectedIndex = 0;

                }
                catch (OdbcException ex1)
                {
                    exp.WriteToLog("AreaUserRelevanceDetails.aspx.cs:Page_Load()", ex1.ToString());
                }
            }
            else
            {
                try
                {
                    btnInsert.Visible = false;
                    btnEdit.Visible = true;
                    btnDelete.Visible = true;
                    conn = new OdbcConnection(strCon);
                    DataSet Ds = new DataSet();
                    // Loads the stored name, region and state for ID. If no row matches, the three
                    // strings stay empty.
                    strcommandText = "select SalesRepName ,RegionId,StateId from AreaUserRelevance where id='" + ID + "'";
                    conn.Open();
                    OdbcDataAdapter adap = new OdbcDataAdapter(strcommandText, conn);
                    adap.Fill(Ds);
                    conn.Close();
                    if ((Ds.Tables[0].Rows.Count) > 0)
                    {

                        strRegionId = Ds.Tables[0].Rows[0]["RegionId"].ToString();
                        strStateId = Ds.Tables[0].Rows[0]["StateId"].ToString();


                        strUserName = Ds.Tables[0].Rows[0]["SalesRepName"].ToString();
                    }
                    txtuser.Text = strUserName;
                    
                    // Read back from view state, which was set earlier in this same request.
                    regionToGet = ViewState["regionToGet"].ToString();
                    districtToGet = ViewState["districtToGet"].ToString();

                    strcommandText = "select distinct " + regionToGet + "ID as ID," + regionToGet + " as Name  from AreaLevelMaster order by " + regionToGet + " ";
                    Ds = genObj.FillDictionary(strCon, strcommandText);
                    ddlRegion.DataSource = Ds;
                    ddlRegion.DataValueField = "ID";
                    ddlRegion.DataTextField = "Name";
                    ddlRegion.DataBind();
                    ddlRegion.Items.Insert(0, " Select " + regionToGet);
                    // Preselects the stored region. The placeholder here shows the level name
                    // instead of the fixed word "Region".
                    ddlRegion.SelectedValue = strRegionId;

                    string reg = "0";
                    ddlState.Visible = true;
                    lblState.Visible = true;
                    reg = ddlRegion.SelectedItem.Value.ToString();
                    // If the stored region matched a real item, only the states of that region are
                    // listed, with the region id bound as a parameter. Otherwise every state is
                    // listed.
                    if (ddlRegion.SelectedIndex > 0)
                    {
                        strcommandText = "select distinct " + districtToGet + "ID as ID," + districtToGet + " as Name from AreaLevelMaster  where " + regionToGet + "ID=? order by " + districtToGet + "";
                    }
                    else
                    {
                        strcommandText = "select distinct " + districtToGet + " as ID," + districtToGet + " as Name from AreaLevelMaster  order by " + districtToGet + "";

                    }
                    if (ddlRegion.SelectedIndex > 0)
                    {
                        Ds = FillStatesOfRegion(strcommandText, reg);
                    }
                    else
                    {
                        Ds = genObj.FillDictionary(strCon, strcommandText);
                    }
                    ddlState.DataSource = Ds;
                    ddlState.DataValueField = "ID";
                    ddlState.DataTextField = "Name";
                    ddlState.DataBind();
                    ddlState.Items.Insert(0, " Select " + districtToGet);
                    // Preselects the stored state in the rebuilt list.
                    ddlState.SelectedValue = strStateId;

                    
                }
                catch (OdbcException ex2)
                {
                    exp.WriteToLog("AreaUserRelevanceDetails.aspx.cs:Page_Load()", ex2.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Runs a query with one ? placeholder bound to regionId and returns the filled DataSet. ODBC
    /// binds parameters by position, so the name given is not matched against the SQL text. A null
    /// regionId is sent as an empty string. The connection is handed to Fill closed, so Fill opens
    /// and closes it. The using blocks dispose both the connection and the adapter.
    /// </summary>
    private DataSet FillStatesOfRegion(string commandText, string regionId)
    {
        DataSet dsStates = new DataSet();
        using (OdbcConnection connStates = new OdbcConnection(strCon))
        using (OdbcDataAdapter adapStates = new OdbcDataAdapter(commandText, connStates))
        {
            adapStates.SelectCommand.Parameters.AddWithValue("RegionID", regionId ?? string.Empty);
            adapStates.Fill(dsStates);
        }
        return dsStates;
    }

    /// <summary>
    /// Returns how many rows other than the one with id exceptId already hold this exact region,
    /// state and name; the insert and edit handlers go ahead only when it is 0.
    /// </summary>
    private int CountUserRelevance(string regionId, string stateId, string userName, int exceptId = 0)
    {
        // ODBC binds by position, so the four parameters must stay in the order of the ? marks:
        // region, state, name, then the excluded id.
        using (OdbcConnection connCount = new OdbcConnection(strCon))
        using (OdbcCommand cmdCount = new OdbcCommand("select count(SalesRepName) from AreaUserRelevance where RegionID=? and StateId=? and SalesRepName=? and Id<>?", connCount))
        {
            cmdCount.Parameters.AddWithValue("RegionID", regionId ?? string.Empty);
            cmdCount.Parameters.AddWithValue("StateId", stateId ?? string.Empty);
            cmdCount.Parameters.AddWithValue("SalesRepName", userName ?? string.Empty);
            // With the default 0 used by insert, every matching row is counted except one whose Id
            // is 0.
            cmdCount.Parameters.AddWithValue("Id", exceptId);
            connCount.Open();
            return Convert.ToInt32(cmdCount.ExecuteScalar());
        }
    }

    protected void btnInsert_Click(object sender, EventArgs e)
    {
        try
        {
            int row = 0;
            string strcommandText = string.Empty;
            // Both lists must be past their placeholders. The name box is not checked here.
            if ((ddlRegion.SelectedIndex > 0 && ddlState.SelectedIndex > 0 ))
            {
                // If a row already holds the chosen region, state and the same name, the count is
                // 1 and the insert is refused.
                row = CountUserRelevance(ddlRegion.SelectedItem.Value, ddlState.SelectedItem.Value, txtuser.Text);
                if (row < 1)
                {   
                            strRegionId = ddlRegion.SelectedItem.Value;
                            strStateId = ddlState.SelectedItem.Value;
                            strUserName = txtuser.Text.ToString();

                            // For an insert there is no earlier row, so the "before" audit text
                            // records the new values.
                            valuesBeforeOperation = "BEFORE CHANGES in AreaUserRelevance Record with Name='" + strUserName + "'RegionId='" + strRegionId + "' StateId='" + strStateId + "'";
                            Session["valuesBeforeOperation"] = valuesBeforeOperation;
                            areaObj.AddToAuditLog(strCon, Session.SessionID, Convert.ToString(Session["UserId"]), Convert.ToString(Session["valuesBeforeOperation"]), (DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")));
                            // InsertDate is filled by the database's getdate(), not by the web
                            // server clock.
                            strcommandText = "insert into AreaUserRelevance(SalesRepName ,RegionId,StateId,InsertDate)values(?,?,?,getdate())";
                            connOdbc = new OdbcConnection(strCon);
                    cmdOdbc = new OdbcCommand();
                    cmdOdbc.CommandText = strcommandText;
                    cmdOdbc.Parameters.AddWithValue("SalesRepName", strUserName);
                    cmdOdbc.Parameters.AddWithValue("RegionId", strRegionId);
                    cmdOdbc.Parameters.AddWithValue("StateId", strStateId);
                    cmdOdbc.Connection = connOdbc;
                    connOdbc.Open();
                    row = cmdOdbc.ExecuteNonQuery();
                    connOdbc.Close();

                    // The "after" audit entry is written whether or not the insert reported a
                    // changed row.
                    ValuesAfterOperation = "Values after Changes in AreaUserRelevance Record with Name='" + strUserName + "'RegionId='" + strRegionId + "' StateId='" + strStateId + "'";
                    Session["ValuesAfterOperation"] = ValuesAfterOperation;
                    areaObj.AddToAuditLog(strCon, Session.SessionID, Convert.ToString(Session["UserId"]), Convert.ToString(Session["ValuesAfterOperation"]), (DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")));
                    if (row > 0)
                    {
                          // On success, this clicks btnGo on the opener page and then closes this
                          // window.
                          Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnGo').click(); }</script>");
                          Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                    }
                    else
                    {
                        lblerr.Text = "some error to insert ";
                    }
                }
                else
                {
                    lblerr.Text = "User with Name= '" + txtuser.Text + "' are already exists,please enter another name ";
                }
                row = 0;
                
            }
            else
            {
                lblerr.Text = "please provide all information..";
            }
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaUserRelevanceDetails.aspx.cs:btnInsert_Click()", ex.ToString());
        }
    }
    protected void btnEdit_Click(object sender, EventArgs e)
    {
        int row = 0;
        try
        {


            // The id was saved in view state on first view. Convert.ToInt32 turns a missing entry
            // into 0.
            ID = Convert.ToInt32(ViewState["idToEdit"]);
            if (ddlRegion.SelectedIndex <= 0 || ddlState.SelectedIndex <= 0)
            {
                lblerr.Text = "please provide all information..";
                return;
            }

            connOdbc = new OdbcConnection(strCon);
            DataSet Ds = new DataSet();
            // Re-reads the row as it stands now so the "before" audit text shows the old values.
            // The list selections are not changed by this read.
            strcommandText = "select SalesRepName ,RegionId,StateId from AreaUserRelevance where id='" + ID + "'";
            connOdbc.Open();
            OdbcDataAdapter adap = new OdbcDataAdapter(strcommandText, connOdbc);
            adap.Fill(Ds);
            connOdbc.Close();
            if ((Ds.Tables[0].Rows.Count) > 0)
            {

                strRegionId = Ds.Tables[0].Rows[0]["RegionId"].ToString();
                strStateId = Ds.Tables[0].Rows[0]["StateId"].ToString();


                strUserName = Ds.Tables[0].Rows[0]["SalesRepName"].ToString();
            }
            // Passing ID leaves the edited row out of the count. For example, saving a row with
            // its values unchanged gives 0 and the update goes ahead.
            row = CountUserRelevance(ddlRegion.SelectedItem.Value, ddlState.SelectedItem.Value, txtuser.Text, ID);
            if (row < 1)
            {
                valuesBeforeOperation = "BEFORE CHANGES in AreaUserRelevance Record with Name='" + strUserName + "'RegionId='" + strRegionId + "' StateId='" + strStateId + "' id='" + ID + "' ";
                Session["valuesBeforeOperation"] = valuesBeforeOperation;
                areaObj.AddToAuditLog(strCon, Session.SessionID, Convert.ToString(Session["UserId"]), Convert.ToString(Session["valuesBeforeOperation"]), (DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")));
                
                     

                        // The new values come from the lists, both past their placeholder item here.
                        strRegionId = ddlRegion.SelectedItem.Value;
                        strStateId = ddlState.SelectedItem.Value;
                        strUserName = txtuser.Text.ToString();
                        connOdbc = new OdbcConnection(strCon);
                        cmdOdbc = new OdbcCommand();
                    
                   
                        // LastEditDatetime is set by the database's getdate().
                        strcommandText = "Update AreaUserRelevance set SalesRepName=? ,RegionId=?,StateId=?,LastEditDatetime=getdate() where " +
                                         " Id='" + ID + "'";
                       
                        cmdOdbc.CommandText = strcommandText;
                        cmdOdbc.Parameters.AddWithValue("SalesRepName", strUserName);
                        cmdOdbc.Parameters.AddWithValue("RegionId", strRegionId);
                        cmdOdbc.Parameters.AddWithValue("StateId", strStateId);
                        cmdOdbc.Connection = connOdbc;
                        connOdbc.Open();
                        rowUpdates = cmdOdbc.ExecuteNonQuery();
                        connOdbc.Close();
                        // The "after" audit entry and the closing scripts run only when the update
                        // changed at least one row.
                        if (rowUpdates > 0)
                        {

                            ValuesAfterOperation = "Values after Changes in AreaUserRelevance Record with Name='" + strUserName + "'RegionId='" + strRegionId + "' StateId='" + strStateId + "' id='" + ID + "' ";
                            Session["ValuesAfterOperation"] = ValuesAfterOperation;
                            areaObj.AddToAuditLog(strCon, Session.SessionID, Convert.ToString(Session["UserId"]), Convert.ToString(Session["ValuesAfterOperation"]), (DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")));
                            Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnGo').click(); }</script>");
                            Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
                        }

                        else
                        {
                            lblerr.Text = "Fail to update ..";
                        }
            }
            else
            {
                   lblerr.Text = "User with  Name '" + txtuser.Text + "' are already exists,please enter another name ";
            }
            row = 0;
        }
        
        
        catch (OdbcException ex)
        {
            
            exp.WriteToLog("AreaUserRelevanceDetails.aspx.cs:btnEdit_Click()", ex.ToString());
        }
    }
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {
            // Delete does not check the lists. Its audit text records only the id.
            ID = Convert.ToInt32(ViewState["idToEdit"]);
            connOdbc = new OdbcConnection(strCon);
            cmdOdbc = new OdbcCommand();
            valuesBeforeOperation = "BEFORE Deleting Record in AreaUserRelevance Record with  Id='" + ID + "'";
            Session["valuesBeforeOperation"] = valuesBeforeOperation;
            areaObj.AddToAuditLog(strCon, Session.SessionID, Convert.ToString(Session["UserId"]), Convert.ToString(Session["valuesBeforeOperation"]), (DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")));

            strcommandText = "Delete from AreaUserRelevance  where " +
                             " Id='" + ID + "'";
            cmdOdbc.CommandText = strcommandText;
            cmdOdbc.Connection = connOdbc;
            connOdbc.Open();
            rowUpdates = cmdOdbc.ExecuteNonQuery();
            connOdbc.Close();
            // Zero rows deleted, for example when the id no longer exists, shows an error and
            // leaves the window open.
            if (rowUpdates > 0)
            {
                Response.Write("<script language='javascript' type='text/javascript'> { window.opener.document.getElementById('btnGo').click(); }</script>");
                Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
            }
            else
            {
                lblerr.Text = "Fail to Delete ..";
            }
        }
        catch (OdbcException ex)
        {
            
            exp.WriteToLog("AreaUserRelevanceDetails.aspx.cs:btnDelete_Click()", ex.ToString());
        }
    }
    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The stems are restored from view state because fields start empty on each postback.
            districtToGet = ViewState["districtToGet"].ToString();
            string reg = ddlRegion.SelectedItem.Value;
            regionToGet = ViewState["regionToGet"].ToString();
            // A real region gives a query filtered by that region's id. The placeholder gives a
            // query listing all states, keyed by state name.
            if (ddlRegion.SelectedIndex > 0)
            {
                strcommandText = "select distinct "+districtToGet+"ID as ID,"+districtToGet+" as Name from AreaLevelMaster  where "+regionToGet+"ID=? order by " + districtToGet + "";
            }
            else
            {
                strcommandText = "select distinct " + districtToGet + " as ID," + districtToGet + " as Name from AreaLevelMaster  order by " + districtToGet + "";

            }
            reg = ddlRegion.SelectedItem.Value.ToString();
            if (ddlRegion.SelectedIndex > 0)
            {
                ds = FillStatesOfRegion(strcommandText, reg);
            }
            else
            {
                ds = genObj.FillDictionary(strCon, strcommandText);
            }
            ddlState.DataSource = ds;
            ddlState.DataValueField = "ID";
            ddlState.DataTextField = "Name";
            ddlState.DataBind();
            ddlState.Items.Insert(0, " Select State ");
            // The state list always returns to its placeholder, so a state must be chosen again
            // before saving.
            ddlState.SelectedIndex = 0;
        }
        catch (OdbcException ex)
        {
             exp.WriteToLog("AreaUserRelevanceDetails.aspx.cs:ddlRegion_SelectedIndexChanged()", ex.ToString());
        }
    }
    /// <summary>
    /// Closes the window without saving anything.
    /// </summary>
    protected void btnCancle_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
    }
}
