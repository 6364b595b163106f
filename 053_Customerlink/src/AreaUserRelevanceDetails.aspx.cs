/*
 * Serves a popup form that adds, changes or removes a row in AreaUserRelevance linking a sales rep
 * name to a region and a state. On the first request it reads two Settings rows to learn which
 * AreaLevelSequence level names act as region and state, keeps them in ViewState, and fills both
 * dropdowns from AreaLevelMaster. With an Id in the query string it also loads that row and
 * preselects its values. Insert and edit reject a duplicate name/region/state combination and
 * write before and after audit entries, while delete writes only a before entry; each handler
 * clicks the opener's btnGo and closes the popup on success.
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

public partial class AreaUserRelevanceDetails : System.Web.UI.Page
{
    /// <summary>
    /// Every query on this page uses this connection string from appSettings.
    /// </summary>
    string strCon = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
    string strRegionId = string.Empty;
    string strStateId = string.Empty;
    string strUserName = string.Empty;
    string strcommandText = string.Empty;
    string valuesBeforeOperation = string.Empty;
    string ValuesAfterOperation = string.Empty;
    /// <summary>
    /// These level names are spliced into SQL as column names. Page fields start empty on each
    /// request, so postback handlers reload them from ViewState.
    /// </summary>
    string regionToGet = string.Empty;
    string districtToGet = string.Empty;
    private GenClass genObj = new GenClass();
    private Export exp = new Export();
    private DataSet ds = new DataSet();
    private AreaTree areaObj = new AreaTree();

    /// <summary>
    /// Holds the AreaUserRelevance record id: taken from the query string on first load, and from
    /// ViewState in the edit and delete handlers.
    /// </summary>
    int ID;
    int rowUpdates;
    OdbcConnection connOdbc;
    OdbcCommand cmdOdbc;


    //********************************************
    //    Page Load
    //********************************************
    protected void Page_Load(object sender, EventArgs e)
    {
        OdbcConnection conn = new OdbcConnection(strCon);
        if (!IsPostBack)
        {
            
            // The inner query turns the Settings value into a SeqNo, and the matching LevelName
            // becomes a column prefix. For example, a LevelName of Zone makes the region list read
            // ZoneID and Zone from AreaLevelMaster.
            strcommandText = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceRegion')";
            regionToGet = genObj.ReturnScaler(strCon, strcommandText);
            // Both level names are stored here because fields do not survive a postback, and every
            // handler below reads them back from ViewState.
            ViewState["regionToGet"] = regionToGet;

            strcommandText = "select LevelName from AreaLevelSequence where SeqNo=(select Name from Settings where id='AreaUserRelevanceState')";
            districtToGet = genObj.ReturnScaler(strCon, strcommandText);
            ViewState["districtToGet"] = districtToGet;

            lblRegion.Text = "Region";
            lblState.Text = "State";

            btnInsert.Visible = true;
            btnEdit.Visible = false;
            btnDelete.Visible = false;

            // An Id in the query string puts the form in edit mode. A non-numeric Id makes
            // Convert.ToInt32 throw a FormatException, which the OdbcException handlers below do
            // not catch.
            if (!string.IsNullOrEmpty(Request.QueryString["Id"]))
            {
                ID = Convert.ToInt32(Request.QueryString["Id"]);
                // The ViewState copy is the one read back on this page, by btnEdit_Click and
                // btnDelete_Click.
                Session["idToEdit"] = ID;
                ViewState["idToEdit"] = ID;
            }

            if (string.IsNullOrEmpty(Request.QueryString["Id"]))
            {
               try
                {
                    btnInsert.Visible = true;
                    strcommandText = "select distinct "+regionToGet+"ID as ID,"+regionToGet+" as Name  from AreaLevelMaster";
                    ds = genObj.FillDictionary(strCon, strcommandText);
                    ddlRegion.DataSource = ds;
                    ddlRegion.DataValueField = "ID";
                    ddlRegion.DataTextField = "Name";
                    ddlRegion.DataBind();
                    // Index 0 is a placeholder. The handlers count a choice only when
                    // SelectedIndex > 0.
                    ddlRegion.Items.Insert(0, " Select Region");
                    ddlRegion.SelectedIndex = 0;

                    strcommandText = "select distinct "+districtToGet+" as ID,"+districtToGet+" as Name from AreaLevelMaster order by "+districtToGet+" ";
                    ds = genObj.FillDictionary(strCon, strcommandText);
                    ddlState.DataSource = ds;
                    ddlState.DataValueField = "ID";
                    ddlState.DataTextField = "Name";
                    ddlState.DataBind();
                    ddlState.Items.Insert(0, " Select State");
                    ddlState.SelectedIndex = 0;

                }
                catch (OdbcException ex)
                {
                    exp.WriteToLog("AreaUserRelevanceDetails.aspx.cs:Page_Load()", ex.ToString());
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
                    // This local DataSet hides the field ds for the rest of this block.
                    DataSet ds = new DataSet();

                    // get the values from database
                    strcommandText = "select SalesRepName ,RegionId,StateId from AreaUserRelevance where id='" + ID + "'";
                    conn.Open();
                    OdbcDataAdapter adp = new OdbcDataAdapter(strcommandText, conn);
                    adp.Fill(ds);
                    conn.Close();

                    // If no row matches the id, the three values stay empty, so the name box shows
                    // blank and the preselection below searches for an empty value.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        strRegionId = ds.Tables[0].Rows[0]["RegionId"].ToString();
                        strStateId = ds.Tables[0].Rows[0]["StateId"].ToString();
                        strUserName = ds.Tables[0].Rows[0]["SalesRepName"].ToString();
                    }

                    txtuser.Text = strUserName;
                    regionToGet = ViewState["regionToGet"].ToString();
                    districtToGet = ViewState["districtToGet"].ToString();
                    strcommandText = "select distinct "+regionToGet+"ID as ID,"+regionToGet+" as Name  from AreaLevelMaster order by "+regionToGet+" ";
                    ds = genObj.FillDictionary(strCon, strcommandText);
                    ddlRegion.DataSource = ds;
                    ddlRegion.DataValueField = "ID";
                    ddlRegion.DataTextField = "Name";
                    ddlRegion.DataBind();
                    ddlRegion.Items.Insert(0, " Select "+regionToGet);
                    // The stored RegionId must equal one of the ID values bound from
                    // AreaLevelMaster for the saved region to appear selected.
                    ddlRegion.SelectedValue = strRegionId;

                    string regionid = "0";
                    ddlState.Visible = true;
                    lblState.Visible = true;

                    // If a region is selected, states are filtered by <region>ID and keyed by
                    // <state>ID. Otherwise the unfiltered list is used, keyed by state name, as in
                    // insert mode.
                    regionid = ddlRegion.SelectedItem.Value.ToString();
                    if (ddlRegion.SelectedIndex > 0)
                    {
                        strcommandText = "select distinct "+districtToGet+"ID as ID,"+districtToGet+" as Name from AreaLevelMaster  where "+regionToGet+"ID='" + regionid + "'order by "+districtToGet+"";
                    }
                    else
                    {
                        strcommandText = "select distinct "+districtToGet+" as ID,"+districtToGet+" as Name from AreaLevelMaster  order by "+districtToGet+"";

                    }
                    ds = genObj.FillDictionary(strCon, strcommandText);
                    ddlState.DataSource = ds;
                    ddlState.DataValueField = "ID";
                    ddlState.DataTextField = "Name";
                    ddlState.DataBind();
                    ddlState.Items.Insert(0, " Select " + districtToGet);
                    // The stored StateId matches an item only when the list is keyed by <state>ID,
                    // which happens only on the filtered branch.
                    ddlState.SelectedValue = strStateId;
                    }
                catch (OdbcException ex)
                    {
                        exp.WriteToLog("AreaUserRelevanceDetails.aspx.cs:Page_Load()", ex.ToString());
                    }
            }//else
        }//if(!Ispostback)
    }//page load
    //*** End of Page Load
    
    protected void btnInsert_Click(object sender, EventArgs e)
    {
        try
        {
            int RowCount = 0;

            // Both dropdowns must be past their placeholder. The name box is not part of this
            // condition.
            if (ddlRegion.SelectedIndex > 0 && ddlState.SelectedIndex > 0)
            {
                //check for already exists
                strcommandText = "select count(SalesRepName) from AreaUserRelevance where RegionID='" + ddlRegion.SelectedItem.Value.Replace("'", "''") + "' and StateId='" + ddlState.SelectedItem.Value.Replace("'", "''") + "' and SalesRepName='" + txtuser.Text.Replace("'", "''") + "'";
                // Counts rows that already have this exact region, state and name. Single quotes
                // are doubled so the values stay inside their SQL literals. The same name may
                // still be saved under a different region or state.
                RowCount = Convert.ToInt32(genObj.ReturnScaler(strCon, strcommandText));
                if (RowCount < 1)
                {
                    strRegionId = ddlRegion.SelectedItem.Value;
                    strStateId = ddlState.SelectedItem.Value;
                    strUserName = txtuser.Text.ToString();

                    //Insert Audit Log Record
                    valuesBeforeOperation = "BEFORE CHANGES in AreaUserRelevance Record with Name='" + strUserName + "'RegionId='" + strRegionId + "' StateId='" + strStateId + "'";
                    // The "before" audit entry is written before the insert runs, so it exists
                    // even if the insert then throws.
                    Session["valuesBeforeOperation"] = valuesBeforeOperation;

                    // The "hh" format is a 12-hour clock with no AM/PM marker, so 14:05 and 02:05
                    // both log as 02:05:00.
                    areaObj.AddToAuditLog(strCon, Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    // insert the values into database
                    strcommandText = "insert into AreaUserRelevance(SalesRepName ,RegionId,StateId,InsertDate)"
                    + "values(?,?,?,getdate())";

                    // ODBC binds the ? markers by position, so the parameters must be added in
                    // column order; the @ names are not used for matching.
                    connOdbc = new OdbcConnection(strCon);
                    cmdOdbc = new OdbcCommand();
                    cmdOdbc.CommandText = strcommandText;
                    cmdOdbc.Parameters.AddWithValue("@SalesRepName", strUserName);
                    cmdOdbc.Parameters.AddWithValue("@RegionId", strRegionId);
                    cmdOdbc.Parameters.AddWithValue("@StateId", strStateId);
                    cmdOdbc.Connection = connOdbc;
                    connOdbc.Open();
                    RowCount = cmdOdbc.ExecuteNonQuery();
                    connOdbc.Close();

                    //Insert Audit Log Record
                    ValuesAfterOperation = "Values after Changes in AreaUserRelevance Record with Name='" + strUserName + "'RegionId='" + strRegionId + "' StateId='" + strStateId + "'";
                    Session["ValuesAfterOperation"] = ValuesAfterOperation;

                    // This "after" entry is written whether or not the insert affected a row.
                    areaObj.AddToAuditLog(strCon, Session.SessionID, (string)Session["UserId"], (string)Session["ValuesAfterOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                    // On success the emitted script clicks btnGo in the window that opened this
                    // popup, then closes the popup. Response.Write places these scripts ahead of
                    // the page markup.
                    if (RowCount > 0)
                    {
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
                    lblerr.Text = "User with Name= '" + HttpUtility.HtmlEncode(txtuser.Text) + "' are already exists,please enter another name ";
                }

                RowCount = 0;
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

    //********************************************
    //    Edit Button Click Event
    //*********************************************
    protected void btnEdit_Click(object sender, EventArgs e)
    {
        int RowCount = 0;
        try
        {
            // If ViewState has no id, Convert.ToInt32(null) gives 0, and the record lookup and
            // update then target Id 0.
            ID = Convert.ToInt32(ViewState["idToEdit"]);

            ////To update the Record
            connOdbc = new OdbcConnection(strCon);
            DataSet ds = new DataSet();

            // get the values from database
            strcommandText = "select SalesRepName ,RegionId,StateId from AreaUserRelevance where id='" + ID + "'";
            connOdbc.Open();
            OdbcDataAdapter adp = new OdbcDataAdapter(strcommandText, connOdbc);
            adp.Fill(ds);
            connOdbc.Close();

            // The current row is read first so the "before" audit entry records the stored values
            // rather than the edited ones.
            if (ds.Tables[0].Rows.Count > 0)
            {
                strRegionId = ds.Tables[0].Rows[0]["RegionId"].ToString();
                strStateId = ds.Tables[0].Rows[0]["StateId"].ToString();
                strUserName = ds.Tables[0].Rows[0]["SalesRepName"].ToString();
            }

            //check for already exists
            strcommandText = "select count(SalesRepName) from AreaUserRelevance where RegionID='" + ddlRegion.SelectedItem.Value.Replace("'", "''") + "' and StateId='" + ddlState.SelectedItem.Value.Replace("'", "''") + "' and SalesRepName='" + txtuser.Text.Replace("'", "''") + "' and Id<>'" + ID + "'";
            RowCount = Convert.ToInt32(genObj.ReturnScaler(strCon, strcommandText));
            if (RowCount < 1)
            {
                //Insert Audit Log Record
                valuesBeforeOperation = "BEFORE CHANGES in AreaUserRelevance Record with Name='" + strUserName + "'RegionId='" + strRegionId + "' StateId='" + strStateId + "' id='"+ID+"' ";
                Session["valuesBeforeOperation"] = valuesBeforeOperation;

                areaObj.AddToAuditLog(strCon, Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                // The fields are overwritten with the form values only after the "before" entry
                // has been logged from the stored values.
                strRegionId = ddlRegion.SelectedItem.Value;
                strStateId = ddlState.SelectedItem.Value;
                strUserName = txtuser.Text.ToString();

                // updating the record
                connOdbc = new OdbcConnection(strCon);
                cmdOdbc = new OdbcCommand();

                strcommandText = "Update AreaUserRelevance set SalesRepName=? ,RegionId=?,StateId=?,LastEditDatetime=getdate() where "
                + " Id=?";
                cmdOdbc.CommandText = strcommandText;
                cmdOdbc.Parameters.AddWithValue("@SalesRepName", strUserName);
                cmdOdbc.Parameters.AddWithValue("@RegionId", strRegionId);
                cmdOdbc.Parameters.AddWithValue("@StateId", strStateId);
                // Id is added last to match the final ? in the WHERE clause.
                cmdOdbc.Parameters.AddWithValue("@Id", ID);
                cmdOdbc.Connection = connOdbc;
                connOdbc.Open();
                rowUpdates = cmdOdbc.ExecuteNonQuery();
                connOdbc.Close();

                // Unlike insert, the "after" audit entry is written only when the update changed
                // at least one row.
                if (rowUpdates > 0)
                {
                    //Insert Audit Log Record
                    ValuesAfterOperation = "Values after Changes in AreaUserRelevance Record with Name='" + strUserName + "'RegionId='" + strRegionId + "' StateId='" + strStateId + "' id='"+ID+"' ";
                    Session["ValuesAfterOperation"] = ValuesAfterOperation;

                    areaObj.AddToAuditLog(strCon, Session.SessionID, (string)Session["UserId"], (string)Session["ValuesAfterOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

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
                lblerr.Text = "User with  Name '" + HttpUtility.HtmlEncode(txtuser.Text) + "' are already exists,please enter another name ";
            }
            RowCount = 0;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaUserRelevanceDetails.aspx.cs:btnEdit_Click()", ex.ToString());
        }
    }//btn edit click
    //*** End of Edit Button Click Event

    //********************************************
    //    Delete Button Click Event
    //*********************************************
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {
            ID = Convert.ToInt32(ViewState["idToEdit"]);
            connOdbc = new OdbcConnection(strCon);
            cmdOdbc = new OdbcCommand();

            //Insert Audit Log Record
            valuesBeforeOperation = "BEFORE Deleting Record in AreaUserRelevance Record with  Id='" + ID + "'";
            Session["valuesBeforeOperation"] = valuesBeforeOperation;

            areaObj.AddToAuditLog(strCon, Session.SessionID, (string)Session["UserId"], (string)Session["valuesBeforeOperation"], DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            strcommandText = "Delete from AreaUserRelevance  where  Id='" + ID + "'";

            cmdOdbc.CommandText = strcommandText;
            cmdOdbc.Connection = connOdbc;
            connOdbc.Open();
            rowUpdates = cmdOdbc.ExecuteNonQuery();
            connOdbc.Close();
            // The popup stays open with an error when no row had that Id, for example when it was
            // already removed.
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
    }//btn Delete click
    //**** End of Delete Button Click Event 


    protected void ddlRegion_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Both level names come back from ViewState, which Page_Load filled on the first
            // request.
            districtToGet = ViewState["districtToGet"].ToString();
            string regionid = ddlRegion.SelectedItem.Value;
            regionToGet = ViewState["regionToGet"].ToString();
            // Uses the same rule as edit-mode loading. A real region gives ID-keyed states
            // filtered to that region, while the placeholder gives every state keyed by name.
            if (ddlRegion.SelectedIndex > 0)
            {
                strcommandText = "select distinct "+districtToGet+"ID as ID,"+districtToGet+" as Name from AreaLevelMaster  where "+regionToGet+"ID='" + regionid + "'order by "+districtToGet+"";
            }
            else
            {
                strcommandText = "select distinct "+districtToGet+" as ID,"+districtToGet+" as Name from AreaLevelMaster  order by "+districtToGet+"";

            }
            regionid = ddlRegion.SelectedItem.Value.ToString();
            ds = genObj.FillDictionary(strCon, strcommandText);
            ddlState.DataSource = ds;
            ddlState.DataValueField = "ID";
            ddlState.DataTextField = "Name";
            ddlState.DataBind();
            ddlState.Items.Insert(0, " Select State ");
            // Resetting to the placeholder drops any earlier state choice. Insert then refuses to
            // save until a state is picked from the new list.
            ddlState.SelectedIndex = 0;
        }
        catch (OdbcException ex)
        {
            exp.WriteToLog("AreaUserRelevanceDetails.aspx.cs:ddlRegion_SelectedIndexChanged()", ex.ToString());
        }
    }

    /// <summary>
    /// Cancel only closes the popup; the opener's btnGo is not clicked, unlike after a successful
    /// save.
    /// </summary>
    protected void btnCancle_Click(object sender, EventArgs e)
    {
        Response.Write("<script language='javascript' type='text/javascript'> { self.close(); }</script>");
    }
}//End of Class
