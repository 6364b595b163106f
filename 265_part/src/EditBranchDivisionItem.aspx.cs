/*
 * Runs a popup page that edits or removes one row of branchdivisionitem, which links a branch, a
 * division and an item, and copies the chosen division's id, name and alias onto the item tables.
 * On a first request Page_Load reads the three ids from the query string and fills the labels and
 * the division dropdown. btUpdate_Click inserts a link when the branch and item have none.
 * Otherwise it saves the ids in session and writes a confirm form; that form posts txtVal back,
 * and Page_Load then sends it to Update (replace the link) or close. Every path that finishes
 * clicks a button on the opener window to refresh it and then closes the popup.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


/// <summary>
/// A new page instance serves each request, so every field below is filled again by Page_Load. Only
/// session values carry the ids across the confirm round-trip.
/// </summary>
public class EditBranchDivisionItem : System.Web.UI.Page
{
    /// <summary>
    /// Read from AppSettings on every Page_Load; every query in this page uses it except the audit
    /// writers, which read the setting themselves.
    /// </summary>
    private string connectionString;
    /// <summary>
    /// Scratch SQL text that each step overwrites before it runs a statement.
    /// </summary>
    private string query;

    /// <summary>
    /// BranchId, DivisionId and ItemId hold the link as it was when the page opened, with single
    /// quotes already doubled. btUpdate_Click takes the new division from the dropdown instead.
    /// </summary>
    private string BranchId;
    private string DivisionId;
    private string ItemId;
    /// <summary>
    /// Filled by LogEntry and btDelete_Click in the bracketed form the audit table stores, then
    /// passed to the five-argument audit writer.
    /// </summary>
    private string strOldValue;
    private string strNewValue;

    protected System.Web.UI.WebControls.Label lblBranchName;
    protected System.Web.UI.WebControls.Label lblBranch;
    protected System.Web.UI.WebControls.Label lblItemName;
    protected System.Web.UI.WebControls.Label lblItem;
    protected System.Web.UI.WebControls.Label lblDivision;
    protected System.Web.UI.WebControls.DropDownList cmbDivision;
    protected System.Web.UI.WebControls.Button btUpdate;
    protected System.Web.UI.WebControls.Button btDelete;
    protected System.Web.UI.WebControls.Button btCancel;
    protected System.Web.UI.WebControls.Label lblErrorMsg;
    protected System.Web.UI.HtmlControls.HtmlForm frmEditBranch;

    /// <summary>
    /// Helper instances: Branchdivitem runs the update, count and dataset queries, exp writes the
    /// error log, auditTrail writes session audit rows, and cmGen supplies label text and scalar
    /// results.
    /// </summary>
    BranchDivItem Branchdivitem = new BranchDivItem();
    Export exp = new Export();
    AreaTree auditTrail = new AreaTree();
    GenClass cmGen = new GenClass();

    /// <summary>
    /// Before/after grid for the audit trail. Row 0 holds BranchId and row 1 holds DivisionId;
    /// OldValue is set in Page_Load and NewValue in btUpdate_Click, and LogEntry compares the two.
    /// </summary>
    DataTable dtMasterInfo = new DataTable();
    #region Page Load Functionality
    
    private void Page_Load(object sender, System.EventArgs e)
    {
        string[] allRequestValues;
        // These session markers record where the page was for whatever error handler reads them;
        // later steps overwrite ErrorPosition as they pass.
        Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In btnSearch_Click()";
        Session["ErrorPosition"] = "Before creating the connection string";
        // GetValues returns null when no field named txtVal was posted. The confirm form written
        // by btUpdate_Click posts one, with "1" or "0".
        allRequestValues = Request.Form.GetValues("txtVal");

        // The columns are added on every request because dtMasterInfo is a new, empty table each
        // time.
        dtMasterInfo.Columns.Add("TableName");
        dtMasterInfo.Columns.Add("ColumnName");
        dtMasterInfo.Columns.Add("OldValue");
        dtMasterInfo.Columns.Add("NewValue");
        try
        {
            connectionString = ConfigurationSettings.AppSettings["ConnectionString"];


            if (allRequestValues != null)
            {
                // Confirm-form path: the ids come from the session values btUpdate_Click saved
                // just before it wrote the form. They were escaped then, so they are not escaped
                // again.
                BranchId = (string)Session["BranchId"];
                DivisionId = (string)Session["DivisionId"];
                ItemId = (string)Session["ItemId"];

                // "1" means the user accepted the overwrite. Any other value, including the "0"
                // sent on cancel, only closes the popup.
                if (allRequestValues[0] == "1")
                {
                    this.Update();
                }
                else
                {
                    this.close();
                }
            }
            else
            {
                // Query-string path. A missing parameter stays null, and null concatenates into
                // the SQL below as an empty string.
                BranchId = EscapeSql(Request.QueryString["BranchId"]);
                DivisionId = EscapeSql(Request.QueryString["DivisionId"]);
                ItemId = EscapeSql(Request.QueryString["ItemId"]);

            }


          
            // The old values are recorded on every request so btUpdate_Click can fill NewValue
            // against them in the same request.
            dtMasterInfo.Rows.Add("BranchDivisionItem", "BranchId", BranchId, "");
            dtMasterInfo.Rows.Add("BranchDivisionItem", "DivisionId", DivisionId, "");
           
            // Labels and the dropdown are filled only on the first request. On postbacks the
            // controls are not bound here, and the Update and close calls above have already run.
            if (!IsPostBack)
            {
                lblBranchName.Text = cmGen.getLabelName("BRANCH");
                lblItemName.Text = cmGen.getLabelName("ITEM");
                
                lblDivision.Text = cmGen.getLabelName("DIVISION");
            
                // ReturnScaler returns a single value, here the item's name, looked up through the
                // quoted ItemId.
                query = "select Item as Name from [dbo].[VW_PITEM] where ItemId='" + ItemId + "'";
                lblItem.Text = cmGen.ReturnScaler(connectionString, query);

                query = "select Name from subgroupmaster where id='" + BranchId + "' and groupid='BRANCH' ";
                lblBranch.Text = cmGen.ReturnScaler(connectionString, query);

                // Every division row feeds the dropdown: Name is shown and id is posted back as
                // the selected value.
                query = "select name,id from subgroupmaster where groupid='" + "DIVISION" + "'";
                
                cmbDivision.DataSource = Branchdivitem.FillDropDown(connectionString, query, "subgroupmaster");
                cmbDivision.DataTextField = "Name";
                cmbDivision.DataValueField = "id";
                cmbDivision.DataBind();

              
                // This must follow DataBind, so that the list already holds the item whose value
                // is the current division.
                cmbDivision.SelectedValue = DivisionId;
                

                Session["ErrorPosition"] = "After binding of the combo boxes";
            }
          
        }

        catch (System.Data.Odbc.OdbcException Odbcerr)
        {
            exp.WriteToLog("EditBranchDivisionItem Page_Load Function", Odbcerr.ToString());
        }
    }

    /// <summary>
    /// Doubles each single quote so the value can sit inside the quoted SQL literals; for example
    /// O'B becomes O''B. A null input returns null.
    /// </summary>
    private static string EscapeSql(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    #endregion

    #region To Update the Existing Data

    /// <summary>
    /// Replaces the branch/item link with the division chosen before the confirm round-trip, then
    /// puts that division on PITEM, PITEMCOMPETITION and, when flagged, DISTRIBUTORITEM, and closes
    /// the popup.
    /// </summary>
    public void Update()
    {
        Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In Update()";
        Session["ErrorPosition"] = "Before executing the query to delete and insert";
        // The division picked in the dropdown, saved raw in session by btUpdate_Click, so it is
        // escaped here.
        string strDivlsionId = EscapeSql((string)Session["DivisionId1"]);

        try
        {
            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting BranchDivisionItem", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            // Removes every link for this branch and item, whatever its division, so the insert
            // below leaves exactly one row for the pair.
            query = "delete branchdivisionitem where branchid='" + BranchId + "' and itemid='" + ItemId + "'";
            Branchdivitem.Update(connectionString, query);
           
            query = "delete branchdivisionitem where branchid='" + BranchId + "' and itemid='" + ItemId + "' and divisionid ='" + DivisionId + "'";
            Branchdivitem.Update(connectionString, query);

            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted BranchDivisionItem", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Inserting BranchDivisionItem", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            // The VALUES list depends on the table's column order: branch, division, item.
            query = "insert into branchdivisionitem values ('" + BranchId + "','" + strDivlsionId + "','" + ItemId + "')";



            Branchdivitem.Update(connectionString, query);

            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Inserted BranchDivisionItem", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

            // Fetches the new division's id, name and alias; the three UPDATEs below read columns
            // 0, 1 and 2 of the first row.
            query = "SELECT ID,NAME,ALIAS FROM SUBGROUPMASTER WHERE ID = '" + strDivlsionId + "'";
            DataSet ds = Branchdivitem.FillDropDown(connectionString, query, "SubGroupMaster");            

            query = "UPDATE PITEM SET DIVISIONID='" + ds.Tables[0].Rows[0][0].ToString() + "',DIVISION='" + ds.Tables[0].Rows[0][1].ToString() + "', DIVISIONALIAS='" + ds.Tables[0].Rows[0][2].ToString() + "' where ITEMID='" + ItemId + "'";
            Branchdivitem.Update(connectionString, query);
            // DISTRIBUTORITEM is changed only when the session flag's text is exactly "true".
            if (Session["flagIsDiffImport"].ToString() == "true")
            {
                query = "UPDATE DISTRIBUTORITEM SET DIVISIONID='" + ds.Tables[0].Rows[0][0].ToString() + "',DIVISION='" + ds.Tables[0].Rows[0][1].ToString() + "', DIVISIONALIAS='" + ds.Tables[0].Rows[0][2].ToString() + "' where ITEMID='" + ItemId + "'";
                Branchdivitem.Update(connectionString, query);
            }
            query = "UPDATE PITEMCOMPETITION SET DIVISIONID='" + ds.Tables[0].Rows[0][0].ToString() + "',DIVISION='" + ds.Tables[0].Rows[0][1].ToString() + "', DIVISIONALIAS='" + ds.Tables[0].Rows[0][2].ToString() + "' where ITEMID='" + ItemId + "'";
            Branchdivitem.Update(connectionString, query);
            if (Session["flagIsDiffImport"].ToString() == "true")
            {
                query = "UPDATE DISTRIBUTORITEM SET DIVISIONID='" + ds.Tables[0].Rows[0][0].ToString() + "',DIVISION='" + ds.Tables[0].Rows[0][1].ToString() + "', DIVISIONALIAS='" + ds.Tables[0].Rows[0][2].ToString() + "' where ITEMID='" + ItemId + "'";
                Branchdivitem.Update(connectionString, query);
            }
            // Clears the saved ids and writes the script that refreshes the opener and closes the
            // popup.
            this.close();
            Session["ErrorPosition"] = "After executing the query to delete and insert";

        }
        catch (System.Data.Odbc.OdbcException Odbcerr)
        {
            exp.WriteToLog("EditBranchDivisionItem Update Function", Odbcerr.ToString());
            WriteToSelsalixAuditLog("Logging Out for Branch Division Item Linking Update(existing Data) with Exception");
        }
    }
    #endregion

    #region To Close the Window and to Update the Grid according to the insertion or deletion
    /// <summary>
    /// Clears the ids kept for the confirm round-trip, then writes a script that clicks
    /// btnSelectedRecord in the opener to refresh its grid and closes this window.
    /// </summary>
    public void close()
    {
        Session["BranchId"] = null;
        Session["DivisionId"] = null;
        Session["ItemId"] = null;
        Session["Divisionid1"] = null;

        Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
    }
    #endregion

    #region Web Form Designer generated code
    /// <summary>
    /// Handlers are attached in InitializeComponent before base.OnInit, so the Load event and the
    /// button clicks reach this page's methods.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        //
        // CODEGEN: This call is required by the ASP.NET Web Form Designer.
        //
        InitializeComponent();
        base.OnInit(e);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
        this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
        this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
        this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
        this.Load += new System.EventHandler(this.Page_Load);

    }
    #endregion

    #region To Update into the Databse Table if the Record Does Not Exist
    /// <summary>
    /// Saves the dropdown's division for this branch and item. It inserts directly when the pair
    /// has no link; when any link already exists it asks for confirmation and defers the change to
    /// Update.
    /// </summary>
    private void btUpdate_Click(object sender, System.EventArgs e)
    {
        Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In btUpdate_Click()";
        Session["ErrorPosition"] = "Before executing the select and update query";

        try
        {
            // A missing BranchId parameter is null, and null is not equal to "", so only an empty
            // value skips the update.
            if (Request.QueryString["BranchId"] != "")
            {
                WriteToSelsalixAuditLog("Logging in for Branch Division Item  Update");
                // These locals hide the fields. BranchId and ItemId keep the loaded values, while
                // DivisionId is the new, escaped dropdown choice; this.DivisionId still holds the
                // original.
                string BranchId = this.BranchId;
                string DivisionId = EscapeSql(cmbDivision.SelectedValue);
                string ItemId = this.ItemId;

                // First checks whether the exact branch/division/item row already exists.
                query = "select count(*) from branchdivisionitem where branchid='" + BranchId + "'and itemid ='" + ItemId + "' and Divisionid='" + DivisionId + "'";
                int recordCount = Branchdivitem.GetCount(connectionString, query);
               

                Session["ErrorPosition"] = "After executing select count(*) from branchdivisionitem";

             
                if (recordCount == 0)
                {
                    // No exact row exists, so this counts links for the branch and item under any
                    // division.
                    query = "select count(*) from branchdivisionitem where branchid='" + BranchId + "'and itemid ='" + ItemId + "'";
                    recordCount = Branchdivitem.GetCount(connectionString, query);

                    Session["ErrorPosition"] = "After executing select count(*) from branchdivisionitem";

                    // The pair has no link at all, so the new one is inserted without asking.
                    if (recordCount == 0)
                    {
                        auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Updating BranchDivisionItem", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        query = "insert into branchdivisionitem values ('" + BranchId + "','" + DivisionId + "','" + ItemId + "')";

                      
                        Branchdivitem.Update(connectionString, query);

                        //Query to update in Pitem
                        query = "SELECT ID,NAME,ALIAS FROM SUBGROUPMASTER WHERE ID = '" + DivisionId + "'";
                        DataSet ds = Branchdivitem.FillDropDown(connectionString, query, "SubGroupMaster");

                        query = "UPDATE PITEM SET DIVISIONID='" + ds.Tables[0].Rows[0][0].ToString() + "',DIVISION='" + ds.Tables[0].Rows[0][1].ToString() + "', DIVISIONALIAS='" + ds.Tables[0].Rows[0][2].ToString() + "' where ITEMID='" + ItemId + "'";
                        Branchdivitem.Update(connectionString, query);

                        auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated BranchDivisionItem", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));

                        // DISTRIBUTORITEM follows PITEM only when the session flag's text is
                        // "true".
                        if (Session["flagIsDiffImport"].ToString() == "true")
                        {
                            query = "UPDATE DISTRIBUTORITEM SET DIVISIONID='" + ds.Tables[0].Rows[0][0].ToString() + "',DIVISION='" + ds.Tables[0].Rows[0][1].ToString() + "', DIVISIONALIAS='" + ds.Tables[0].Rows[0][2].ToString() + "' where ITEMID='" + ItemId + "'";
                            Branchdivitem.Update(connectionString, query);
                            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Updated DISTRIBUTORITEM", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
                        }
                        query = "UPDATE PITEMCOMPETITION SET DIVISIONID='" + ds.Tables[0].Rows[0][0].ToString() + "',DIVISION='" + ds.Tables[0].Rows[0][1].ToString() + "', DIVISIONALIAS='" + ds.Tables[0].Rows[0][2].ToString() + "' where ITEMID='" + ItemId + "'";
                        Branchdivitem.Update(connectionString, query);
                        if (Session["flagIsDiffImport"].ToString() == "true")
                        {
                            query = "UPDATE DISTRIBUTORITEM SET DIVISIONID='" + ds.Tables[0].Rows[0][0].ToString() + "',DIVISION='" + ds.Tables[0].Rows[0][1].ToString() + "', DIVISIONALIAS='" + ds.Tables[0].Rows[0][2].ToString() + "' where ITEMID='" + ItemId + "'";
                            Branchdivitem.Update(connectionString, query);
                        }

                        Session["ErrorPosition"] = "After executing update branchdivisionitem";
                        dtMasterInfo.Rows[0]["NewValue"] = BranchId;
                        dtMasterInfo.Rows[1]["NewValue"] = DivisionId;
                        WriteToSelsalixAuditLog("Logging out for Branch Division Item  Update");

                    }
                    else
                    {
                       
                        // A link with another division exists. This writes a separate form named
                        // frmEditBranch whose script sets txtVal to "1" or "0" from the confirm
                        // answer and posts it, so the next Page_Load calls Update or close.
                        String strConfirmValue = "<FORM NAME='frmEditBranch' method='post'>"
                                + "<INPUT TYPE='hidden' NAME='txtVal'>"
                                + "</FORM>"
                               + "<Script language=javascript>"
                                        + " mywin=window.confirm('Overwrite Existing Data');"
                                        + "if(mywin){"
                                        + "frmEditBranch.txtVal.value='1';"
                                        + "frmEditBranch.submit()"
                                        + "}"
                                        + "else"
                                        + "{"
                                        + "frmEditBranch.txtVal.value='0';"
                                        + "frmEditBranch.submit()"
                                        + "}"
                                + "</script>";
                        Response.Write(strConfirmValue);
                        // The form post is a new request, so the ids are saved in session for
                        // Page_Load and Update. Divisionid1 keeps the unescaped dropdown value,
                        // which Update escapes.
                        Session["BranchId"] = BranchId;
                        Session["DivisionId"] = this.DivisionId;
                        Session["ItemId"] = ItemId;
                        Session["Divisionid1"] = cmbDivision.SelectedValue;

                        dtMasterInfo.Rows[0]["NewValue"] = BranchId;
                        dtMasterInfo.Rows[1]["NewValue"] = DivisionId;
                    }

                }
                else
                {
                    // The exact link already exists; the same confirm round-trip is used.
                    String strConfirmValue = "<FORM NAME='frmEditBranch' method='post'>"
                                + "<INPUT TYPE='hidden' NAME='txtVal'>"
                                + "</FORM>"
                                  + "<Script language=javascript>"
                                        + " mywin=window.confirm('Overwrite Existing Data');"
                                        + "if(mywin){"
                                        + "frmEditBranch.txtVal.value='1';"
                                        + "frmEditBranch.submit();"
                                        + "}"
                                        + "else"
                                        + "{"
                                        + "frmEditBranch.txtVal.value='0';"
                                        + "frmEditBranch.submit(); "
                                        + "}"
                                + "</script>";
                    Response.Write(strConfirmValue);
                    Session["BranchId"] = BranchId;
                    Session["DivisionId"] = this.DivisionId;
                    Session["ItemId"] = ItemId;
                    Session["Divisionid1"] = cmbDivision.SelectedValue;

                    dtMasterInfo.Rows[0]["NewValue"] = BranchId;
                    dtMasterInfo.Rows[1]["NewValue"] = DivisionId;
                }
                // LogEntry logs only the columns whose new value differs. For example, if
                // DivisionId goes from D1 to D2 and BranchId is unchanged, only "DivisionId:D1"
                // and "DivisionId:D2" are written.
                this.LogEntry(this.dtMasterInfo, ItemId, "Update");
                WriteToSelsalixAuditLog("Logging out for Branch Division Item  Update");
            }
        }
        catch (System.Data.Odbc.OdbcException Odbcerr)
        {
            exp.WriteToLog("EditBranchDivisionItem btUpdate_Click Function", Odbcerr.ToString());
            WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Update with exception");
        }

    }
    #endregion

    #region To Delete the Record
    /// <summary>
    /// Deletes the exact branch/division/item link unless the division is still in use in
    /// customerdivisionsalesman. A blocked delete shows a message and leaves the popup open.
    /// </summary>
    private void btDelete_Click(object sender, System.EventArgs e)
    {
        lblErrorMsg.Text = "";
        string sMsg = "";
        Session["ErrorLocation"] = "Error in EditBranchDivisionItem.aspx.cs:In btDelete_Click()";
        Session["ErrorPosition"] = "Before executing the delete query";
        try
        {
            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Before Deleting BranchDivisionItem", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss"));
            
            // The count filters on DivisionId only, so a use under any branch or item blocks the
            // delete.
            query = "select COUNT(*) from customerdivisionsalesman where DivisionId = '" + DivisionId + "'";
            int recordCount = this.Branchdivitem.GetCount(this.connectionString, query);

            if (recordCount > 0)
            {
                sMsg = cmGen.getLabelName("SALESMAN");
                // Drops the last two characters of each label text; for a label such as "Division
                // :" this leaves "Division".
                sMsg = sMsg.Substring(0, sMsg.Length - 2);
                lblErrorMsg.Text = "Can't Delete Link as " + lblDivision.Text.Substring(0, lblDivision.Text.Length - 2) + " is assigned to " + sMsg;

            }
            else
            {
                WriteToSelsalixAuditLog("Logging in for Branch Division Item Linking Delete");
                query = "delete branchdivisionitem where branchid='" + BranchId + "' and divisionid='" + DivisionId + "' and itemid ='" + ItemId + "'";
                Branchdivitem.Update(this.connectionString, query);
                // Old-value text in the audit format, for example
                // "BranchDivisionItem_D_[BranchId:B1;Divisionid:D1]".
                strOldValue = "BranchDivisionItem_D_[BranchId:" + BranchId + ";Divisionid:" + DivisionId + "]";
                WriteToSelsalixAuditLog("", ItemId, this.strOldValue, "", "Delete");
                WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Delete");
            }

            // This row is written after either branch, blocked or not.
            auditTrail.AddToAuditLog(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], Session.SessionID, (string)Session["UserId"], "Deleted BranchDivisionItem", System.DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss")); 
            
            Session["ErrorPosition"] = "After executing delete branchdivisionitem";
           
        }
        catch (System.Data.Odbc.OdbcException Odbcerr)
        {
            exp.WriteToLog("EditBranchDivisionItem btDelete_Click Function", Odbcerr.ToString());
            WriteToSelsalixAuditLog("Logging out for Branch Division Item Linking Delete with Exception");
        }
        // The message stays empty on success and also after a caught ODBC error, so both cases
        // refresh the opener and close the popup.
        if (lblErrorMsg.Text == "")
        {
            Response.Write("<script language='javascript'> {window.opener.document.getElementById('btnSelectedRecord').click();self.window.close();} </script>");
        }
       
    }
    #endregion

    #region To Cancel the Table 
    /// <summary>
    /// Cancels without saving: it clears the saved ids and closes the popup the same way a finished
    /// update does.
    /// </summary>
    private void btCancel_Click(object sender, System.EventArgs e)
    {
        this.close();
    }
    #endregion

    #region For Audit Log Entry
    /// <summary>
    /// Private function to log all the Insert and Update operations
    /// </summary>
    private void LogEntry(DataTable MasterData, string MasterId, string strOperationType)
    {
        // Builds "BranchDivisionItem_U_[Col:old;...]" and the matching new-value text from rows
        // whose trimmed old and new values differ. The trailing ';' is then replaced by ']'. When
        // no row differs, both strings stay empty and nothing is written.
        strOldValue = "";
        strNewValue = "";
        for (int intCounter = 0; intCounter < MasterData.Rows.Count; intCounter++)
        {
            if (MasterData.Rows[intCounter]["OldValue"].ToString().Trim() != MasterData.Rows[intCounter]["NewValue"].ToString().Trim())
            {
                strOldValue += MasterData.Rows[intCounter]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[intCounter]["OldValue"].ToString().Trim() + ";";
                strNewValue += MasterData.Rows[intCounter]["ColumnName"].ToString().Trim() + ":" + MasterData.Rows[intCounter]["NewValue"].ToString().Trim() + ";";
            }
        }
        if (!string.IsNullOrEmpty(strOldValue))
        {
            strOldValue = "BranchDivisionItem_U_[" + strOldValue;
        }
        if (!string.IsNullOrEmpty(strNewValue))
        {
            strNewValue = "BranchDivisionItem_U_[" + strNewValue;
        }

        if (strOldValue.Length > 0)
        {
            strOldValue = strOldValue.Substring(0, strOldValue.Length - 1);
            strOldValue += "]";
        }
        if (strNewValue.Length > 0)
        {
            strNewValue = strNewValue.Substring(0, strNewValue.Length - 1);
            strNewValue += "]";
        }
        if (string.IsNullOrEmpty(strOldValue) && string.IsNullOrEmpty(strNewValue))
        {
            return;
        }
        this.WriteToSelsalixAuditLog("", MasterId, this.strOldValue, this.strNewValue, strOperationType);
    }
    /// <summary>
    /// Private function to log the operations
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription)
    {
        // Writes a row with only a description into a monthly audit table, creating that month's
        // table first if it is missing.
        string strSql = string.Empty;
        try
        {
            // Returns the table suffix: a four-digit year followed by a two-digit month, with
            // month 3 padded to 03.
            string strTableName = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strTblExists = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strTableName + "'");
            // A count of "0" means this month's table is missing, so the stored procedure is run
            // to create the monthly tables before the insert.
            if (strTblExists == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            strSql = "insert into SelsalixAuditLog_" + strTableName + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId)";
            // MasterId, OperationType and the before/after values are left empty in this overload.
            strSql += " values('" + Session["UserId"] + "','',getdate(),'" + System.IO.Path.GetFileName(Request.Path) + "','" + ChangeDescription + "','','','','" + Session["IPAddress"] + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        }
        catch (Exception Ex)
        {
            // Every exception is caught and logged, so a failed audit write never stops the
            // calling operation.
            exp.WriteToLog(System.IO.Path.GetFileName(Request.Path) + ".cs, WriteToSelsalixAuditLog function", Ex.ToString());
        }
    }
    /// <summary>
    /// Private fucntion to log the operations
    /// </summary>
    private void WriteToSelsalixAuditLog(string ChangeDescription, string MasterId, string OldValue, string NewValue, string OperationType)
    {
        // Same monthly-table lookup and creation as the one-argument overload, but this insert
        // also records MasterId, the operation type and the before/after texts built by LogEntry
        // or btDelete_Click.
        string strSql = string.Empty;
        try
        {
            string strTableName = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT CAST(YEAR(GetDate()) as char(4))  + '' + case when len(MONTH(GetDate())) = 2 then CAST(MONTH(GetDate()) as varchar) else LEFT('0' + CAST(MONTH(GetDate()) as varchar(2)),2) end");
            string strTblExists = cmGen.ReturnScaler(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], "SELECT count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME ='SelsalixAuditLog_" + strTableName + "'");
            if (strTblExists == "0")
            {
                strSql = "exec prCreateMonthWiseTables 'SelsalixAuditLog'";
                cmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
            }

            strSql = "insert into SelsalixAuditLog_" + strTableName + "(UserId,MasterId,ChangeDateTime,ControlName,ChangeDescription,OperationType,BeforeValue,AfterValue,IpAddress,SessionId)";
            strSql += " values('" + Session["UserId"] + "','" + MasterId + "',getdate(),'" + System.IO.Path.GetFileName(Request.Path) + "','" + ChangeDescription + "','" + OperationType + "','" + OldValue + "','" + NewValue + "','" + Session["IPAddress"] + "','" + Session.SessionID + "')";
            cmGen.ExecuteSQLQuery(System.Configuration.ConfigurationSettings.AppSettings["ConnectionString"], strSql);
        }
        catch (Exception Ex)
        {
            // Every exception is swallowed after logging, so audit failures never reach the
            // caller.
            exp.WriteToLog("DistributorDetails ASPX.CS, WriteToSelsalixAuditLog with Value function", Ex.ToString());
        }
    }

    #endregion
}
