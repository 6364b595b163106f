/*
 * Lets a user stamp a sign-off time on selected distributors within an area. LoadDistributor lists
 * distributors under either the area given in txtAreaName/txtAreaID or the areas mapped to the
 * logged-in user. btnUpdate_Click collects the checked rows in iterateGrid and passes them to
 * UpdateDistributorMaster. That method writes the database server's current time into two tables
 * for each distributor, adds an audit entry, and reloads the grid. Session ErrorLocation and
 * ErrorPosition are updated as the work proceeds.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;

public partial class DistributorSignOff : System.Web.UI.Page
{
    private GenClass objGen = new GenClass();
    private string strQuery = string.Empty;
    private Export exp = new Export();
    private AreaTree areaObj = new AreaTree();
    /// <summary>
    /// Audit text for the distributor currently being updated, rebuilt on each pass of the update
    /// loop.
    /// </summary>
    private string valuesBeforeOperation = "";
    private string valuesAfterOperation = "";
    private string strLoginId = string.Empty;
    #region "PageLoad"
    protected void Page_Load(object sender, EventArgs e)
    {       
        // Read-only in the browser; LoadDistributor uses whether it is blank to choose where the
        // area comes from.
        txtAreaName.Attributes.Add("readonly", "readonly");
        if (!Page.IsPostBack)
        {
            // Link text comes from the label configured for AREA.
            MyLnkButton.Text = objGen.getLabelName("AREA");
        }
    }
    #endregion
    #region "btnFetchDist_Click"
    protected void btnFetchDist_Click(object sender, EventArgs e)
    {
        LoadDistributor();
    }
    #endregion
    #region "btnUpdate_Click"
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        iterateGrid();
    }
    #endregion
    #region "LoadDistributor"
    private void LoadDistributor()
    {
        string strAreaId = "";
        chkAllDistributor.Checked = false;
        DataSet objDs = new DataSet();
        strLoginId = (string)Session["LoginId"];
        if (txtAreaName.Text.Trim() == "")
        {
            strAreaId = (string)Session["UserAreaID"];
        }
        else
        {
            strAreaId = txtAreaID.Text;
        }
        
        // Sign-off date and time are stored separately and joined with a space for display.
        strQuery = "select distributorid as id,distributor as name,SignOffDate + ' ' + SignOffTime as SignOffDatetime from pdistributor,(";

        if (txtAreaName.Text.Trim() == "")
        {
            // With no area chosen, areas are taken from the user's mappings, and an area matches
            // when its AreaParentId contains a mapped area ID as a substring.
            strQuery = strQuery+ "select areaid from AreaParentList,(select UserAreaId from UserAreaMapping where UserId = '" + (strLoginId ?? "").Replace("'", "''") + "') as a where AreaParentId like '%' + a.UserAreaId + '%'";
        }
        else
        {
            // With an area chosen, areas whose AreaParentId contains that ID are listed, including
            // the area itself if its own list holds it.
            strQuery = strQuery +"select areaid from AreaParentList where AreaParentId like '%" + (strAreaId ?? "").Replace("'", "''") + "%'";
        }

        strQuery = strQuery+ ") as Area where pdistributor.AREAID = Area.Areaid order by distributor";

        objDs = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strQuery);
        grdDistributor.DataSource = objDs;
        grdDistributor.DataBind();
        // Updating and select-all are enabled only once a grid is loaded; btnReset_Click turns
        // them off again.
        btnUpdate.Enabled = true;
        chkAllDistributor.Visible = true;
    }
    #endregion
    #region "btnReset_Click"
    protected void btnReset_Click(object sender, EventArgs e)
    {
        grdDistributor.DataSource = null;
        grdDistributor.DataBind();
        txtAreaID.Text = "";
        txtAreaName.Text = "";
        btnUpdate.Enabled = false;
        chkAllDistributor.Visible = false;    
    }
    #endregion
    #region "iterateGrid"
    private void iterateGrid()
    {
        Session["ErrorLocation"] = "DistributorSignOff ASPX.CS, IterateGrid Function";
        Session["ErrorPosition"] = "Before OdbcConnection";
        Dictionary<string, string> dicDistributor = new Dictionary<string, string>();

        try
        {
         foreach (DataGridItem grdItem in grdDistributor.Items)
         {
            // Each grid row must contain controls named chkbox and lblID.
            CheckBox chkBox = (CheckBox)grdItem.FindControl("chkbox");
            Label lblID = (Label)grdItem.FindControl("lblID");

            if (chkBox.Checked)
            {
             
                    // Keyed by the trimmed distributor ID; the checkbox text value is not used by
                    // the update.
                    dicDistributor.Add(lblID.Text.Trim(), chkBox.Text.Trim());
                
            }

         }
         // Called even when nothing is checked, which just reloads the grid.
         UpdateDistributorMaster(dicDistributor);
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("DistributorSignOff ASPX.CS, IterateGrid Function", Ex.ToString());
        }
    }
    #endregion
    #region "UpdateDistributorMaster"
    private void UpdateDistributorMaster(Dictionary<string, string> DicDistributor)
    {
            string strUpdateQuery;
            OdbcConnection myOleDbConnection = new OdbcConnection(ConfigurationSettings.AppSettings["ConnectionString"].Trim());
        try
        {
            // One query gives the server time three ways: full datetime, the date in CONVERT style
            // 106 with spaces turned into hyphens, and the 24-hour time in style 108. Reading it
            // once gives every selected distributor the same stamp.
            strUpdateQuery = "select getdate(),REPLACE(REPLACE(CONVERT(VARCHAR,getdate(),106), ' ','-'), ',','') as DatePart,CONVERT(VARCHAR(10),Getdate(),108) as TimePart";
            DataSet objDs = objGen.FillCombo(ConfigurationSettings.AppSettings["ConnectionString"], "", strUpdateQuery);
            string SignOffDate = objDs.Tables[0].Rows[0][0].ToString();
            Convert.ToDateTime(SignOffDate);
            myOleDbConnection.Open();
            foreach (KeyValuePair<string, string> kvDistributor in DicDistributor)
            {
                Session["ErrorPosition"] = "Before Update Into distributormaster,SignOffDatetime column";
                try
                {
                    string strKey = kvDistributor.Key.Replace("'", "''");
                    // The datetime is rewritten as yyyy-MM-dd HH:mm:ss for the distributormaster
                    // column.
                    strUpdateQuery = "update distributormaster set SignOffDatetime = '" + Convert.ToDateTime(objDs.Tables[0].Rows[0][0].ToString()).ToString("yyyy-MM-dd HH:mm:ss") + "' where id='" + strKey + "'";
                   
                    valuesAfterOperation = "After Updated SignOffDatetime in distributormaster With ID=" + kvDistributor.Key + " and SignOffDatetime = " + objDs.Tables[0].Rows[0][0].ToString();
                    OdbcCommand myOleDbCommand1 = new OdbcCommand(strUpdateQuery, myOleDbConnection);
                    myOleDbCommand1.ExecuteNonQuery();
                    myOleDbCommand1.Dispose();
                    Session["ErrorPosition"] = "Before Update Into PDistributor,SignOffDate and SignOffTime";
                    // Columns 1 and 2 of the time query fill the separate date and time columns
                    // shown in the grid.
                    strUpdateQuery = "update PDistributor set SignOffDate = '" + objDs.Tables[0].Rows[0][1].ToString() + "',SignOffTime = '" + objDs.Tables[0].Rows[0][2].ToString() + "' where id='" + strKey + "'";
                    OdbcCommand myOleDbCommand2 = new OdbcCommand(strUpdateQuery, myOleDbConnection);
                    myOleDbCommand2.ExecuteNonQuery();
                    myOleDbCommand2.Dispose();
                    // The audit entry uses the web server's clock, unlike the database stamp written above.
                    areaObj.AddToAuditLog(ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], valuesAfterOperation, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));
                }
                catch (OdbcException Ex)
                {
                    exp.WriteToLog("DistributorSignOff ASPX.CS, IterateGrid Function", Ex.ToString());
                }
                
                
            }
            // Closed before the reload; the finally block covers paths that end in an exception.
            if (myOleDbConnection.State == ConnectionState.Open)
            {
                myOleDbConnection.Close();
            }
            // Reload shows the new times and unchecks the select-all box.
            LoadDistributor();
        }
        catch (OdbcException Ex)
        {
            exp.WriteToLog("DistributorSignOff ASPX.CS, IterateGrid Function", Ex.ToString());
        }
        finally
        {
            if (myOleDbConnection.State == ConnectionState.Open)
            {
                myOleDbConnection.Close();
            }
        }
    }
    #endregion
    #region chkAllDistributor_CheckedChanged
    /// <summary>
    /// Sets every row's checkbox to match the select-all box.
    /// </summary>
    protected void chkAllDistributor_CheckedChanged(object sender, EventArgs e)
    {
        if (chkAllDistributor.Checked)
        {
            foreach (DataGridItem grdItem in grdDistributor.Items)
            {
                CheckBox chkBox = (CheckBox)grdItem.FindControl("chkbox");
                chkBox.Checked = true;
            }
        }
        if (!chkAllDistributor.Checked)
        {
            foreach (DataGridItem grdItem in grdDistributor.Items)
            {
                CheckBox chkBox = (CheckBox)grdItem.FindControl("chkbox");
                chkBox.Checked = false;
            }
        }
    }
    #endregion
}
